/*
 * Represents a purchased permit whose cost and time span are derived from its tariff items rather
 * than stored. Cost, StartTime and EndTime, and the display strings and ToString built on them,
 * are recomputed from Tariffs and ListOfServiceCharges on every read. ServiceCharge is a typed fee
 * line that is summed into Cost.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using BelsaDex.Enums;
using BelsaDex.Location;
using BelsaDex.Utilities;
using BelsaDex.Vehicle;
using BelsaDex.Permit;

namespace BelsaDex.Tariff
{
    public class PermitModel : ModelBase
    {
        public override string ToString()
        {
            return $"VRN:{VRN}," +
                   $"Start Time:{StartTime.ToShortStringAMPM()}," +
                   $"End Time:{EndTime.ToShortStringAMPM()}," +
                   $"Cost:{Cost}," +
                   $"Paid Date:{PaidDateTime}," +
                   $"SiteId:{SiteId}";
        }

        public int? CreditCardId { get; set; }
        public int? VehicleId { get; set; }
        public string VRN { get; set; }
        public int? SiteId { get; set; }
        public DateTime PaidDateTime { get; set; }

        /// <summary>
        /// Adds the tariff costs to the service charge costs, counting a null charge list as 0. For
        /// example, tariffs of 2.50 and 1.00 plus a 0.20 charge give 3.70.
        /// </summary>
        public decimal Cost => Tariffs.Sum(x => x.Cost) + (ListOfServiceCharges?.Sum(x => x.Cost) ?? 0m);

        /// <summary>
        /// Needs at least one tariff item: on an empty list First throws, and so do EndTime,
        /// ToString and the display properties.
        /// </summary>
        public DateTime StartTime => Tariffs.OrderBy(x => x.PermitStartTime).First().PermitStartTime;

        public DateTime EndTime => Tariffs.OrderByDescending(x => x.PermitEndTime).First().PermitEndTime;
        
        public Guid? PaymentReference { get; set; }
        public PermitStatusEnum PermitStatus { get; set; }
        public int? Id { get; set; }

        /// <summary>
        /// Stored separately from the computed StartTime and EndTime, which never read these
        /// values.
        /// </summary>
        public DateTime EndTimeFromDb { get; set; }
        public DateTime StartTimeFromDb { get; set; }
        public bool Active { get; set; }
        public string OriginalReceipt { get; set; }
        public string Receipt { get; set; }

        public string DisplayStartTimeApp => StartTime.ToShortStringTime() ?? "";
        public string DisplayStartDateApp => StartTime.ToShortStringDateApp() ?? "";

        public string DisplayEndTimeApp => EndTime.ToShortStringTime() ?? "";
        public string DisplayEndDateApp => EndTime.ToShortStringDateApp() ?? "";
        public string OverrideEmailForPermit { get; set; }

        public MaxStayModel MaxStayModel { get; set; }

        public List<TariffItemModel> Tariffs { get; set; } = new List<TariffItemModel>();

        public List<ServiceCharge> ListOfServiceCharges { get; set; } = new List<ServiceCharge>();
    }

    public class ServiceCharge
    {
        public ServiceChargeTypeEnum ServiceChargeType { get; set; }
        public decimal Cost { get; set; }
    }
}
