/*
 * Maps a bound card type number to the image file name of its brand logo, with a generic card icon
 * as the fallback.
 */
using System;
using System.Globalization;
using QuariTor.Helpers;
using Xamarin.Forms;

namespace QuariTor.Converters
{
    /// <summary>
    /// The brand logo of a CardTypeId (a CardTypeValidation value); a plain card when unknown.
    /// </summary>
    public class CardTypeToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed int, such as CardTypeId; it is cast to CardTypeValidation,
            // so Unknown and any number outside the three brands fall to the default icon.
            switch ((CardTypeValidation)(int)value)
            {
                case CardTypeValidation.VISA:
                    return "if_visa_362302.png";
                case CardTypeValidation.MasterCard:
                    return "if_master_card_362324.png";
                case CardTypeValidation.Maestro:
                    return "if_maestro_2_362364.png";
                default:
                    return "ic_credit_card_black_24dp.png";
            }
        }

        /// <summary>
        /// One-way only; writing back throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
