using System;
using System.Globalization;
using BelsaDex.Location;
using Xamarin.Forms;

namespace QuariTor.Converters
{
    /// <summary>
    /// A location by its display name; empty when none is chosen.
    /// </summary>
    public class LocationToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => (value as LocationModel)?.DisplayName ?? "";

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
