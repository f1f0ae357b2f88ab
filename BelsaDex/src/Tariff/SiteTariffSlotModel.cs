using System;

namespace BelsaDex.Tariff
{
    /// <summary>
    /// A window of a day of the week with its tariff. An overnight window ends on the next day.
    /// </summary>
    public class SiteTariffSlotModel
    {
        public bool Active { get; set; }
        public int DayOfTheWeek { get; set; }
        public TimeSpan StartTime { get; set; }
        public TimeSpan EndTime { get; set; }
        public bool EndTimeIsNextDay { get; set; }
        /// <summary>
        /// Last time of day a stay may be bought in this slot; null allows any time.
        /// </summary>
        public TimeSpan? LatestPurchaseTime { get; set; }
        public bool StartDayMustBeSameAsDayOfWeek { get; set; }
        public TariffModel Tariff { get; set; }

        /// <summary>
        /// Dates of the slot around a permit, set by SetCalendarDatesForPermit.
        /// </summary>
        public DateTime CalendarStartDateTime { get; set; }
        public DateTime CalendarEndDateTime { get; set; }

        /// <summary>
        /// Places the slot on the calendar around the permit start. An overnight slot entered after
        /// midnight began the day before. Example: 18:00 to 08:00 with a start on Tuesday 02:00
        /// runs from Monday 18:00 to Tuesday 08:00.
        /// </summary>
        public void SetCalendarDatesForPermit(DateTime permitStartTime)
        {
            var startDay = permitStartTime.Date;
            if (EndTimeIsNextDay && permitStartTime.TimeOfDay < StartTime)
                startDay = startDay.AddDays(-1);

            CalendarStartDateTime = startDay + StartTime;
            CalendarEndDateTime = startDay.AddDays(EndTimeIsNextDay ? 1 : 0) + EndTime;
        }
    }
}
