/*
 * Negates a bound bool in both directions, so a two-way binding can invert a flag.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace QuariTor.Converters
{
    /// <summary>
    /// Turns a bool around, both ways.
    /// </summary>
    public class NotConverter : IValueConverter
    {
        /// <summary>
        /// A null or non-bool value throws on unboxing.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !(bool)value;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => !(bool)value;
    }
}
