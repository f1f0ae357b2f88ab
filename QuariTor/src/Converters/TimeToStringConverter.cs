using System;
using System.Globalization;
using Xamarin.Forms;

namespace QuariTor.Converters
{
    /// <summary>
    /// A time of day as HH:mm, e.g. 9:05 gives "09:05". The text is only shown, so nothing is
    /// written back to the time, which keeps its seconds.
    /// </summary>
    public class TimeToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => ((TimeSpan)value).ToString(@"hh\:mm");

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Binding.DoNothing;
    }
}
