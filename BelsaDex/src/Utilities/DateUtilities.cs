/*
 * Date helpers: business-day arithmetic in two styles, age from a birth date, five-minute
 * rounding, fixed-pattern text output, and readable remaining-time and duration strings. Business
 * days here exclude only Saturday and Sunday.
 */
using System;

namespace BelsaDex.Utilities
{
    public static class DateUtilities
    {
        /// <summary>
        /// First rolls baseDate onto a business day in the direction of travel, then steps one
        /// business day per count. From a Saturday, +1 rolls to Monday and returns Tuesday, while 0
        /// returns Monday.
        /// </summary>
        public static DateTime BusinessDay(DateTime baseDate, int businessDays)
        {
            bool before = businessDays < 0;

            baseDate = GetBusinessDay(baseDate, before);
            for (int x = 0; x < Math.Abs(businessDays); x++)
            {
                baseDate = GetBusinessDay((baseDate.AddDays(before ? -1 : 1)), before);
            }

            return baseDate;
        }

        static DateTime GetBusinessDay(DateTime baseDate, bool before = false)
        {
            while (!IsBusinessDay(baseDate))
            {
                baseDate = baseDate.AddDays(before ? -1 : 1);
            }

            return baseDate;
        }

        public static bool IsBusinessDay(DateTime date)
        {
            return !(date.DayOfWeek == DayOfWeek.Saturday
            || date.DayOfWeek == DayOfWeek.Sunday);
        }

        /// <summary>
        /// Subtracts the years, then takes one off when this year's birthday is still ahead of
        /// DateTime.Today, so someone whose birthday is tomorrow gets the lower age.
        /// </summary>
        public static int GetAge(DateTime dob)
        {
            var today = DateTime.Today;

            var age = today.Year - dob.Year;

            if (dob > today.AddYears(-age))
                age--;

            return age;
        }

        /// <summary>
        /// Rounds seconds since midnight to a multiple of 300, with ties going to even. So 10:02:29
        /// and 10:02:30 both give 10:00, 10:07:30 gives 10:10, and 23:58 rolls over to midnight of
        /// the next day.
        /// </summary>
        public static DateTime RoundTo5Minutes(DateTime d)
        {
            return d.Date.AddSeconds(Math.Round(d.TimeOfDay.TotalSeconds / 300.0) * 300);
        }

        /// <summary>
        /// Maps the weekday to an offset (Monday is 0 going forward, negative values going back)
        /// and adds two days for each weekend crossed. Friday +1 has offset 4, and (1+4)/5*2 = 2,
        /// so it moves 3 days to Monday. Monday -1 has offset -4, and (-1-4)/5*2 = -2, so it moves
        /// 3 days back to Friday.
        /// </summary>
        public static DateTime AddBusinessDays(this DateTime source, int businessDays)
        {
            var dayOfWeek = businessDays < 0
                                ? ((int)source.DayOfWeek - 12) % 7
                                : ((int)source.DayOfWeek + 6) % 7;

            // Sunday going forward (6) and Saturday going back (-6) shrink the count by one toward
            // zero. For example, Sunday +1 then moves 0 + (0+6)/5*2 = 2 days, to Tuesday.
            switch (dayOfWeek)
            {
                case 6:
                    businessDays--;
                    break;
                case -6:
                    businessDays++;
                    break;
            }

            return source.AddDays(businessDays + ((businessDays + dayOfWeek) / 5) * 2);
        }

        /// <summary>
        /// The / and : in these patterns are replaced by the current culture's date and time
        /// separators.
        /// </summary>
        public static string ToShortString(this DateTime d)
        {
            return d.ToString("dd/MM/yyyy HH:mm");
        }

        public static string ToShortStringWithSeconds(this DateTime d)
        {
            return d.ToString("dd/MM/yyyy HH:mm:ss");
        }

        public static string ToShortStringAMPM(this DateTime d)
        {
            return d.ToString("dd/MM/yyyy HH:mm");
        }

        public static string ToShortStringTime(this DateTime d)
        {
            return d.ToString("HH:mm");
        }
        public static string ToShortStringDateApp(this DateTime d)
        {
            return d.ToString("dd MMM yyyy");
        }

        /// <summary>
        /// Keeps the date and takes the span's hours, minutes and seconds as the new time. Any days
        /// or milliseconds in the span are dropped, so 1 day 02:30 gives 02:30, and the result has
        /// Kind Unspecified.
        /// </summary>
        public static DateTime GetDateTimeWithNewTimeStamp(this DateTime d, TimeSpan timeSpan)
        {
            return new DateTime(d.Year, d.Month, d.Day, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
        }

        /// <summary>
        /// Days appear only when positive. Hours and minutes use a singular unit only at exactly 1,
        /// so 1 day, 1 hour and 0 minutes reads "1 day 1 hour and 0 Minutes Remaining".
        /// </summary>
        public static string TimeRemaining(this DateTime startTime, DateTime endTime)
        {
            var diff = endTime - startTime;

            var toShow = "";

            if (diff.Days > 0)
                toShow += $"{diff.Days} day{(diff.Days > 1 ? "s" : "")} ";

            toShow += $"{diff.Hours} hour{(diff.Hours > 1 ? "s" : (diff.Hours == 0 ? "s" : ""))} and {diff.Minutes} Minute{(diff.Minutes > 1 ? "s" : (diff.Minutes == 0 ? "s" : ""))} Remaining";

            return toShow;
        }

        /// <summary>
        /// Compact form: 2 h 5 min gives "2h5m" and 2 h 0 min gives "2h", while any span with days
        /// shows every part, as in "1d0h0m".
        /// </summary>
        public static string TimeRemainingApp(this DateTime startTime, DateTime endTime)
        {
            var diff = endTime - startTime;

            var toShow = "";

            if (diff.Days > 0)
                toShow += $"{diff.Days}d{diff.Hours}h{diff.Minutes}m";
            else if(diff.Hours > 0)
                toShow += $"{diff.Hours}h{(diff.Minutes > 0 ? (diff.Minutes + "m") : "")}";
            else
                toShow += $"{diff.Minutes}m";

            return toShow;
        }

        /// <summary>
        /// Minutes are left out, so a span under an hour with no days returns an empty string, and
        /// 1 day 0 hours returns "1 day " with a trailing space.
        /// </summary>
        public static string Duration(this DateTime startTime, DateTime endTime)
        {
            var diff = endTime - startTime;

            var toShow = "";

            if (diff.Days > 0)
                toShow += $"{diff.Days} day{(diff.Days > 1 ? "s" : "")} ";

            if (diff.Hours > 0)
                toShow += $"{diff.Hours} hour{(diff.Hours > 1 ? "s" : (diff.Hours == 0 ? "s" : ""))}";

            return toShow;
        }

        /// <summary>
        /// Sets the time to 23:59:59 with zero milliseconds, and GetWithOneMoreSecond on that value
        /// lands on the next midnight.
        /// </summary>
        public static DateTime GetEndOfDayFromDateTime(this DateTime date)
        {
            return new DateTime(date.Year, date.Month, date.Day, 23, 59, 59);
        }

        public static DateTime GetWithOneMoreSecond(this DateTime date)
        {
            return date.AddSeconds(1);
        }
    }
}
