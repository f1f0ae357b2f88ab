/*
 * Prices stays with SiteTariffModel and looks up slots with SiteTariffSlotsModel. The sites come
 * from Site, which gives every day a day slot holding the given items and an overnight slot
 * holding one fixed item. Each test picks times around one Monday and checks the chosen item's
 * cost and permit end, or which slot a time falls in. Item and Site build new models on every
 * call, so a test that changes IsForExtend or LatestPurchaseTime affects only its own objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelsaDex.Anprv2.Tariff;
using BelsaDex.Tariff;
using Xunit;

namespace QuariTor.Tests
{
    public class TariffTests
    {
        /// <summary>
        /// 14 December 2026 falls on a Monday, so Monday plus 26 hours is Tuesday 02:00.
        /// </summary>
        static readonly DateTime Monday = new DateTime(2026, 12, 14);

        /// <summary>
        /// CanRollOver defaults to true, so in Site only the overnight item opts out.
        /// </summary>
        static TariffItemModel Item(int id, int minutes, decimal cost, bool canRollOver = true) =>
            new TariffItemModel { Id = id, NumberOfMinutes = minutes, Cost = cost, CanRollOver = canRollOver };

        // Every day: 08:00-18:00 by the hour, then 18:00-08:00 (next day) one overnight stay.
        static SiteTariffModel Site(params TariffItemModel[] dayItems)
        {
            var slots = new List<SiteTariffSlotModel>();
            for (var day = 0; day < 7; day++)
            {
                slots.Add(new SiteTariffSlotModel { Active = true, DayOfTheWeek = day, StartTime = TimeSpan.FromHours(8), EndTime = TimeSpan.FromHours(18),
                    Tariff = new TariffModel { ListOfTariffItems = dayItems.ToList() } });
                // The 900-minute item cannot roll over; the overnight test shows a stay there ends
                // at the slot's 08:00 end rather than 900 minutes after it starts.
                slots.Add(new SiteTariffSlotModel { Active = true, DayOfTheWeek = day, StartTime = TimeSpan.FromHours(18), EndTime = TimeSpan.FromHours(8), EndTimeIsNextDay = true,
                    Tariff = new TariffModel { ListOfTariffItems = { Item(9, 900, 3m, canRollOver: false) } } });
            }
            return new SiteTariffModel { SiteTariffSlotsModel = new SiteTariffSlotsModel { SlotItems = slots } };
        }

        [Fact]
        public void A_stay_is_priced_with_the_shortest_item_that_covers_it()
        {
            // Items of 60, 120 and 240 minutes. The 90-minute stay from 10:00 to 11:30 is too long
            // for the 60-minute item, so the 120-minute item at 2.5 is picked and the permit runs
            // from 10:00 to 12:00.
            var site = Site(Item(1, 60, 1.5m), Item(2, 120, 2.5m), Item(3, 240, 4m));

            var permit = new PermitModel();
            // The permit's cost and times come from the tariff items added to it.
            permit.Tariffs.Add(site.GetTariffItemByStartTimeEndTime(Monday.AddHours(10), Monday.AddHours(11.5)).TarrTariffItemModel);

            Assert.Equal(2.5m, permit.Cost);
            Assert.Equal(Monday.AddHours(10), permit.StartTime);
            Assert.Equal(Monday.AddHours(12), permit.EndTime);
        }

        [Fact]
        public void A_stay_longer_than_every_item_takes_the_longest_and_till_midnight_ends_the_day()
        {
            // A six-hour stay outlasts both items, so the longest one is used: 120 minutes from
            // 09:00 ends at 11:00.
            var longest = Site(Item(1, 60, 1.5m), Item(2, 120, 2.5m)).GetTariffItemByStartTimeEndTime(Monday.AddHours(9), Monday.AddHours(15)).TarrTariffItemModel;
            Assert.Equal((2.5m, Monday.AddHours(11)), (longest.Cost, longest.PermitEndTime));

            // Here the item valid till midnight is chosen over the 60-minute one, and its end is
            // 23:59:59 on the start day rather than a count of minutes.
            var midnight = Site(Item(1, 60, 1.5m), new TariffItemModel { Id = 2, ValidTillMidnight = true, Cost = 6m, CanRollOver = true })
                .GetTariffItemByStartTimeEndTime(Monday.AddHours(9), Monday.AddHours(15)).TarrTariffItemModel;
            Assert.Equal((6m, new DateTime(2026, 12, 14, 23, 59, 59)), (midnight.Cost, midnight.PermitEndTime));
        }

        [Fact]
        public void Overnight_slots_reach_back_to_the_day_before_and_hold_a_stay_to_their_end()
        {
            var site = Site(Item(1, 60, 1.5m));

            // 20:00 to 22:00 falls in Monday's overnight slot, whose item holds the permit until
            // 08:00 Tuesday.
            var evening = site.GetTariffItemByStartTimeEndTime(Monday.AddHours(20), Monday.AddHours(22));
            Assert.Equal(Monday.AddDays(1).AddHours(8), evening.TarrTariffItemModel.PermitEndTime);

            // Tuesday 02:00 belongs to Monday's overnight slot.
            var night = site.GetTariffItemByStartTimeEndTime(Monday.AddHours(26), Monday.AddHours(27));
            // The slot found starts Monday 18:00, so its calendar dates are anchored on the day
            // before the stay.
            Assert.Equal(Monday.AddHours(18), night.SiteTariffSlotModel.CalendarStartDateTime);
            // Monday plus 32 hours is Tuesday 08:00, the slot's end, and the cost is the overnight
            // item's 3.
            Assert.Equal(Monday.AddHours(32), night.TarrTariffItemModel.PermitEndTime);
            Assert.Equal(3m, night.TarrTariffItemModel.Cost);
        }

        [Fact]
        public void Slot_lookup_keeps_to_the_latest_purchase_time_and_same_day_rule()
        {
            var slot = new SiteTariffSlotModel { Active = true, DayOfTheWeek = (int)DayOfWeek.Monday, StartTime = TimeSpan.FromHours(18), EndTime = TimeSpan.FromHours(8),
                EndTimeIsNextDay = true, LatestPurchaseTime = TimeSpan.FromHours(23) };
            var slots = new SiteTariffSlotsModel { SlotItems = new List<SiteTariffSlotModel> { slot } };

            // 22:00 is inside the slot and before the 23:00 latest purchase time; 23:30 is past
            // that time.
            Assert.Same(slot, slots.GetCalendarItemByDateTime(Monday.AddHours(22)));
            Assert.Null(slots.GetCalendarItemByDateTime(Monday.AddHours(23.5)));
            // A latest time on the start day leaves nothing to buy after midnight.
            Assert.Null(slots.GetCalendarItemByDateTime(Monday.AddHours(26)));

            // With the latest purchase time cleared, Tuesday 02:00 matches the Monday overnight
            // slot.
            slot.LatestPurchaseTime = null;
            Assert.Same(slot, slots.GetCalendarItemByDateTime(Monday.AddHours(26)));
            // Requiring the start day to be the slot's weekday rejects Tuesday 02:00 again.
            slot.StartDayMustBeSameAsDayOfWeek = true;
            Assert.Null(slots.GetCalendarItemByDateTime(Monday.AddHours(26)));
        }

        [Fact]
        public void Items_excluded_from_extending_or_used_today_are_passed_over()
        {
            var start = Monday.AddHours(12);
            // Three 60-minute items: item 1 is free but excluded from extending and limited to
            // once a day, item 2 costs 1 and needs 60 minutes between uses, and item 3 costs 2
            // with no rule. Each case below rules out the cheapest item still left.
            var site = Site(new TariffItemModel { Id = 1, NumberOfMinutes = 60, Cost = 0m, ExcludeFromExtend = true, OnlyOncePerDay = 1, CanRollOver = true },
                new TariffItemModel { Id = 2, NumberOfMinutes = 60, Cost = 1m, MinutesBetweenUse = 60, CanRollOver = true },
                Item(3, 60, 2m));
            decimal Cost(List<SimpleTariffItemModel> used = null) =>
                site.GetTariffItemByStartTimeEndTime(start, start.AddHours(1), used).TarrTariffItemModel.Cost;

            Assert.Equal(0m, Cost());
            // Item 1 was used earlier today, so it is skipped and item 2 at 1 is chosen.
            Assert.Equal(1m, Cost(new List<SimpleTariffItemModel> { new SimpleTariffItemModel { TariffItemId = 1, EndDateTime = Monday.AddHours(9) } }));
            // Item 2 ended 30 minutes before the start, inside its 60-minute gap, so only item 3
            // at 2 remains.
            Assert.Equal(2m, Cost(new List<SimpleTariffItemModel>
            {
                new SimpleTariffItemModel { TariffItemId = 1, EndDateTime = Monday.AddHours(9) },
                new SimpleTariffItemModel { TariffItemId = 2, EndDateTime = start.AddMinutes(-30) }
            }));

            // As an extension with no history, item 1 is excluded and item 2 is the cheapest left.
            site.IsForExtend = true;
            Assert.Equal(1m, Cost());
        }

        [Fact]
        public void The_cap_counts_from_the_start_of_the_whole_permit()
        {
            // One 120-minute item capped at 180 minutes.
            var site = Site(new TariffItemModel { Id = 1, NumberOfMinutes = 120, Cost = 2m, MaxCapMinutes = 180, CanRollOver = true });

            // The last argument is the whole permit's start, 10:00. On its own the extension from
            // 12:00 would end at 14:00, but 180 minutes from 10:00 ends at 13:00, so the permit
            // stops there.
            var extension = site.GetTariffItemByStartTimeEndTime(Monday.AddHours(12), Monday.AddHours(14), null, Monday.AddHours(10));

            Assert.Equal(Monday.AddHours(13), extension.TarrTariffItemModel.PermitEndTime);
        }
    }
}
