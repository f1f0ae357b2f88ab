/*
 * RoundedMinutes rounds a double to the nearest int, with ties going to even. DecimalAsString
 * always writes two decimals with a dot separator, so 5 gives "5.00".
 */
using System;
using System.Globalization;

namespace BelsaDex.Utilities
{
    public static class DoubleUtility
    {
        public static int RoundedMinutes(this double d)
        {
            return (int)Math.Round(d);
        }

        public static string DecimalAsString(this Decimal d)
        {
            return d.ToString("0.00", CultureInfo.InvariantCulture);
        }
    }
}
