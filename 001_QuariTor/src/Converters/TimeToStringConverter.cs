using System;
using System.Globalization;
using Xamarin.Forms;

namespace QuariTor.Converters
{
    /// <summary>
    /// A time of day as HH:mm, e.g. 9:05 gives "09:05".
    /// </summary>
    public class TimeToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => ((TimeSpan)value).ToString(@"hh\:mm");

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => TimeSpan.Parse((string)value);
    }
}
