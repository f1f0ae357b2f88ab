using System;
using System.Collections.Generic;
using System.Linq;
using BelsaDex.Anprv2.Tariff;
using BelsaDex.Utilities;

namespace BelsaDex.Tariff
{
    /// <summary>
    /// The priced stays a tariff slot sells.
    /// </summary>
    public class TariffModel
    {
        public int? Id { get; set; }
        public string Description { get; set; }
        public List<TariffItemModel> ListOfTariffItems { get; set; } = new List<TariffItemModel>();

        /// <summary>
        /// Items that may be sold at this start: not excluded from an extension, not used today
        /// when only once a day is allowed, and not used within their minutes between use.
        /// Ordered by Sequence, then by length.
        /// </summary>
        public IEnumerable<TariffItemModel> GetAvailableItems(DateTime startTime, bool isForExtend, List<SimpleTariffItemModel> listOfTariffItemsUsedToday)
        {
            var usedToday = listOfTariffItemsUsedToday ?? new List<SimpleTariffItemModel>();

            return ListOfTariffItems
                .Where(x => !(isForExtend && x.ExcludeFromExtend))
                .Where(x => x.OnlyOncePerDay == 0 || usedToday.All(u => u.TariffItemId != x.Id))
                .Where(x => usedToday.All(u => u.TariffItemId != x.Id || u.EndDateTime.AddMinutes(x.MinutesBetweenUse) <= startTime))
                .OrderBy(x => x.Sequence ?? int.MaxValue)
                .ThenBy(x => x.NumberOfMinutes);
        }

        /// <summary>
        /// Prices a stay of the given minutes with the first available item that covers it, else
        /// the longest one. The end is the start plus the item's minutes, or the end of the day when
        /// valid till midnight, held to the slot's end unless the item can roll over into the next
        /// slot, and to the item's cap counted from the start of the whole permit (the extended one
        /// when extending). Returns null when no item is available.
        /// </summary>
        public TariffItemModel GetTariffByDuration(int minutes, SiteTariffSlotModel siteTariffSlotModel, DateTime startTime, bool isForExtend, List<SimpleTariffItemModel> listOfTariffItemsUsedToday, DateTime? entirePermitStarTime)
        {
            var items = GetAvailableItems(startTime, isForExtend, listOfTariffItemsUsedToday).ToList();

            var item = items.FirstOrDefault(x => EndTime(x, startTime) >= startTime.AddMinutes(minutes))
                       ?? items.OrderByDescending(x => EndTime(x, startTime)).FirstOrDefault();
            if (item == null)
                return null;

            var endTime = EndTime(item, startTime);

            if (!item.CanRollOver && endTime > siteTariffSlotModel.CalendarEndDateTime)
                endTime = siteTariffSlotModel.CalendarEndDateTime;

            if (item.MaxCapMinutes.HasValue)
            {
                var cap = (entirePermitStarTime ?? startTime).AddMinutes(item.MaxCapMinutes.Value);
                if (endTime > cap)
                    endTime = cap;
            }

            item = item.Clone();
            item.PermitStartTime = startTime;
            item.PermitEndTime = endTime;
            return item;
        }

        static DateTime EndTime(TariffItemModel item, DateTime startTime)
        {
            return item.ValidTillMidnight ? startTime.GetEndOfDayFromDateTime() : startTime.AddMinutes(item.NumberOfMinutes);
        }
    }
}
