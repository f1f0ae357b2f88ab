/*
 * Holds one parking permit's data and turns its times and cost into display text for screens. Most
 * text properties are recomputed on every read. They compare StartTime and EndTime with the local
 * clock, the UTC clock or a caller-supplied UkNow, then pass the results to DateUtilities and
 * DoubleUtility formatters. Null results become empty text. Setting UkNow is the only step that
 * raises PropertyChanged, and it announces RemainingTimeTextApp, so a bound view refreshes
 * whenever a caller pushes a new clock value.
 */
using System;
using System.ComponentModel;
using BelsaDex.Annotations;
using BelsaDex.Enums;
using BelsaDex.Utilities;

namespace BelsaDex.Tariff
{
    public class PermitDisplayModel : ModelBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing value for UkNow. It stays default(DateTime) until first set, and a live permit's
        /// RemainingTimeTextApp counts from that default.
        /// </summary>
        private DateTime _ukNow;
        public decimal Cost { get; set; }
        public string LocationCode { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public string VRN { get; set; }
        public string LocationName { get; set; }
        public int PermitId { get; set; }
        public bool Extendable { get; set; }
        public bool Refundable { get; set; }
        public bool Expandable { get; set; }
        /// <summary>
        /// New instances start included in exports, so a caller must clear this flag to leave a
        /// permit out.
        /// </summary>
        public bool IncludeInExport { get; set; } = true;
        public int? FirstTransactionId { get; set; }
        public VehicleTypeEnum VehicleType { get; set; }

        public string DisplayTitle
        {
            get
            {
                // A start later than the local clock means the permit is paid for but has not
                // begun.
                if (StartTime > DateTime.Now)
                {
                    return "Pre Paid Parking Details";
                }
                return "Time Remaining";
            }
        }

        public bool IsLive
        {
            get
            {
                // A start exactly equal to now already counts as live, which mirrors the strict
                // comparison in DisplayTitle.
                return StartTime <= DateTime.Now;
            }
        }

        public string RemainingTimeText
        {
            get
            {
                // Measures against the UTC clock, unlike the local-clock checks used by the other
                // properties.
                return DateUtilities.TimeRemaining(DateTime.UtcNow, EndTime);
            }
        }

        public string RemainingTimeTextApp
        {
            get
            {
                // A live permit counts down from the pushed UkNow. A future permit shows its whole
                // span, so a 10:00 to 12:00 permit always gives two hours whatever the clock says.
                if (IsLive)
                {
                    return DateUtilities.TimeRemainingApp(UkNow, EndTime);
                }
                return DateUtilities.TimeRemainingApp(StartTime, EndTime);
            }
        }

        /// <summary>
        /// Works like the live branch of RemainingTimeTextApp but takes the caller's time, skips
        /// the IsLive check and raises no notification.
        /// </summary>
        public string RemainingTimeTextAppUk(DateTime dateTime)
        {
            return DateUtilities.TimeRemainingApp(dateTime, EndTime);
        }

        public decimal? Latitude { get; set; }
        public decimal? Longitude { get; set; }

        public string DisplayForStartTime
        {
            get
            {
                return DateUtilities.ToShortStringAMPM(StartTime) ?? "";
            }
        }
        public string DisplayForEndTime
        {
            get
            {
                return DateUtilities.ToShortStringAMPM(EndTime) ?? "";
            }
        }
        public string DisplayForPaidDate
        {
            get
            {
                return DateUtilities.ToShortStringAMPM(PaidDate) ?? "";
            }
        }
        public string DisplayForCost
        {
            get
            {
                return DoubleUtility.DecimalAsString(Cost) ?? "";
            }
        }

        public string DisplayStartTimeApp
        {
            get
            {
                return DateUtilities.ToShortStringTime(StartTime) ?? "";
            }
        }

        public string DisplayStartDateApp
        {
            get
            {
                return DateUtilities.ToShortStringDateApp(StartTime) ?? "";
            }
        }

        public string DisplayEndTimeApp
        {
            get
            {
                return DateUtilities.ToShortStringTime(EndTime) ?? "";
            }
        }

        public string DisplayEndDateApp
        {
            get
            {
                return DateUtilities.ToShortStringDateApp(EndTime) ?? "";
            }
        }

        public bool ShowInHistory
        {
            get
            {
                // True only after EndTime has passed on the local clock, so a permit ending
                // exactly now is not yet history.
                return EndTime < DateTime.Now;
            }
        }

        public string CreditCardsUsed { get; set; }

        public int LocationId { get; set; }
        
        public DateTime PaidDate { get; set; }
        
        public DateTime UkNow
        {
            get { return _ukNow; }
            set 
            { 
                _ukNow = value;
                // Only RemainingTimeTextApp is announced, and UkNow itself raises no change
                // notification.
                OnPropertyChanged(nameof(RemainingTimeTextApp));
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // With no subscribers this does nothing. When no name is passed, CallerMemberName
            // fills in the name of the calling member.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
