using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Reflection;
using Xamarin.Forms;

namespace QuariTor.Converters
{
    /// <summary>
    /// The name a vehicle type is shown with, from its Display description.
    /// </summary>
    public class VehicleTypeToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value?.GetType().GetField(value.ToString())?.GetCustomAttribute<DisplayAttribute>()?.Description ?? value?.ToString();

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
