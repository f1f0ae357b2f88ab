/*
 * Formats a bound DateTime as a short display date through ToShortStringDateApp, for one-way
 * bindings only.
 */
using System;
using System.Globalization;
using BelsaDex.Utilities;
using Xamarin.Forms;

namespace QuariTor.Converters
{
    /// <summary>
    /// The date a block ends on, e.g. "14 Jan 2027".
    /// </summary>
    public class BlockEndDateConverter : IValueConverter
    {
        /// <summary>
        /// Unboxing a null or non-DateTime value throws.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => ((DateTime)value).ToShortStringDateApp();

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
