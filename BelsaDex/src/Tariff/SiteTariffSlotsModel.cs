/*
 * Chooses the active tariff slot that covers a moment. Each slot has a weekday, a start and end
 * time of day, an overnight flag and an optional latest purchase time. A slot matches only when
 * the start test, the end test and the latest-purchase test all pass, and the first match in
 * SlotItems wins. The start test accepts the slot's own weekday, or, for overnight slots, the
 * early hours before EndTime on the following day.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelsaDex.Utilities;

namespace BelsaDex.Tariff
{
    public class SiteTariffSlotsModel
    {
        public List<SiteTariffSlotModel> SlotItems { get; set; }
 
        public SiteTariffSlotModel GetCalendarItemByDateTime(DateTime dateTime)
        {
            // The order of SlotItems decides between overlapping slots, and null is returned when
            // no slot matches.
            return SlotItems.FirstOrDefault(x => x.Active && IsDateTimeGreaterThanOrEqualToStartTime(x, dateTime) && IsDateTimeLessThanOrEqualToEndTime(x, dateTime) && LastPurchasedTimeIsCorrect(x, dateTime) );
        }

        /// <summary>
        /// For an overnight slot from 20:00 to 06:00 with a latest time of 23:00, a 22:00 purchase
        /// passes and 01:00 fails. With a latest time of 02:00, 22:00 and 01:00 pass but 03:00
        /// fails.
        /// </summary>
        private bool LastPurchasedTimeIsCorrect(SiteTariffSlotModel siteTariffSlotModel, DateTime dateTime)
        {
            if (!siteTariffSlotModel.LatestPurchaseTime.HasValue)
                return true;

            if (!siteTariffSlotModel.EndTimeIsNextDay)
                return dateTime.TimeOfDay <= siteTariffSlotModel.LatestPurchaseTime;

            var onNextDay = siteTariffSlotModel.LatestPurchaseTime.Value > siteTariffSlotModel.StartTime;


            if (dateTime.TimeOfDay < siteTariffSlotModel.StartTime)
            {
                if (onNextDay)
                    return false;

                else 
                    return dateTime.TimeOfDay <= siteTariffSlotModel.LatestPurchaseTime.Value;
            }
            else
            {
                if (!onNextDay)
                    return true;
                else
                    return dateTime.TimeOfDay <= siteTariffSlotModel.LatestPurchaseTime;
            }
        }

        bool IsDateTimeGreaterThanOrEqualToStartTime(SiteTariffSlotModel siteTariffSlotModel, DateTime dateTime)
        {
            var result = CheckCalenderItemForSameDayPermit(siteTariffSlotModel, dateTime);

            //Important, check today first because the permit is starting 
            //to take into account if the permit is for the day before ensure they are the same
            result = CheckCalenderItemForDayBeforePermit(result, siteTariffSlotModel, dateTime);
            return result;
        }

        

        bool CheckCalenderItemForSameDayPermit(SiteTariffSlotModel siteTariffSlotModel, DateTime dateTime)
        {
            if (siteTariffSlotModel.DayOfTheWeek != (int)dateTime.DayOfWeek)
                return false;
            
                if (dateTime.TimeOfDay >= siteTariffSlotModel.StartTime)
                    return true;
                else
                    //because the day that is relevant is the one befor i.e start is saturday but end time is 12/13
                    //so applies to the friday isnt in this case to a friday
                    if (siteTariffSlotModel.EndTimeIsNextDay && dateTime.TimeOfDay < siteTariffSlotModel.EndTime)
                        return true;
            

            return false;
        }

        public bool ValidateDayBeforePermit(SiteTariffSlotModel siteTariffSlot, DateTime dateTime)
        {
            if (siteTariffSlot.StartDayMustBeSameAsDayOfWeek)
                return false;

            // (day + 6) % 7 gives the previous weekday in DayOfWeek numbering, so Sunday 0 maps to
            // Saturday 6 and Monday 1 maps to Sunday 0.
            return siteTariffSlot.DayOfTheWeek == (((int)dateTime.DayOfWeek + 6) % 7);
        }

        /// <summary>
        /// Can only turn a false result into true. A Friday 22:00 to 02:00 slot matches Saturday
        /// 01:00 here, even though the same-day check rejected it.
        /// </summary>
        bool CheckCalenderItemForDayBeforePermit(bool currentResult, SiteTariffSlotModel siteTariffSlotModel, DateTime dateTime)
        {
            if (!ValidateDayBeforePermit(siteTariffSlotModel, dateTime))
                return currentResult;
            
            if (siteTariffSlotModel.EndTimeIsNextDay && siteTariffSlotModel.EndTime > dateTime.TimeOfDay)
                return true;

            return currentResult;
        }

        /// <summary>
        /// Overnight slots skip this test because their EndTime is applied in the early-hours
        /// branches of the start checks.
        /// </summary>
        bool IsDateTimeLessThanOrEqualToEndTime(SiteTariffSlotModel siteTariffSlotModel, DateTime dateTime)
        {
            if (siteTariffSlotModel.EndTimeIsNextDay)
                return true;

            return dateTime.TimeOfDay <= siteTariffSlotModel.EndTime;
        }
    }
}
