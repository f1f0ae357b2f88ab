/*
 * Works out which tariff applies to a stay at a site. It picks the calendar slot that covers the
 * start time, then asks that slot's tariff for the item matching the stay length in minutes,
 * passing along the extension flag and the items already used that day. TarrifCalendarModel
 * returns the chosen slot and tariff item together.
 */
using System;
using System.Collections.Generic;
using BelsaDex.Utilities;

namespace BelsaDex.Tariff
{
    public class SiteTariffModel
    {
        public int SiteId { get; set; }
        public SiteTariffSlotsModel SiteTariffSlotsModel { get; set; }

        public int? Id { get; set; }

        public bool IsForExtend { get; set; }

        public TarrifCalendarModel GetTariffItemByStartTimeEndTime(DateTime starTime, DateTime endTime, List<Anprv2.Tariff.SimpleTariffItemModel> listOfTariffItemsUsedToday = null, DateTime? entirePermitStarTime = null  )
        {
            var result = new TarrifCalendarModel();

            //work out which set of tariffs they will use..this is by day and the time of start
            var tarrifCalendarItem = SiteTariffSlotsModel.GetCalendarItemByDateTime(starTime);

            // Needs a slot matching starTime: GetCalendarItemByDateTime returns null when none
            // matches, and this call then throws. It runs before the duration lookup, which
            // receives the same slot.
            tarrifCalendarItem.SetCalendarDatesForPermit(starTime);

            // Rounds to whole minutes, with ties going to the even number, so 90.5 minutes becomes
            // 90 and 90.6 becomes 91.
            int minutes = DoubleUtility.RoundedMinutes((endTime-  (starTime)).TotalMinutes);

            var tar = tarrifCalendarItem.Tariff.GetTariffByDuration(minutes, tarrifCalendarItem, starTime, IsForExtend, listOfTariffItemsUsedToday, entirePermitStarTime ).Clone();

            result.SiteTariffSlotModel = tarrifCalendarItem;
            result.TarrTariffItemModel = tar;

            return result;
        }
    }

    public class TarrifCalendarModel
    {
        public TariffItemModel TarrTariffItemModel { get; set; }
        public SiteTariffSlotModel SiteTariffSlotModel { get; set; }
    }
}
