/*
 * Collects the inputs for buying or extending a permit: dates, the chosen location, vehicle and
 * card, block and time-type choices, and where the purchase came from. DataAnnotations attributes
 * validate the location, vehicle and CVV. Copy moves the chosen permit details onto another
 * instance, and ToString builds a log line.
 */
using BelsaDex.Enums;
using BelsaDex.Location;
using BelsaDex.Permit;
using BelsaDex.Vehicle;
using System;
using System.ComponentModel.DataAnnotations;

namespace BelsaDex
{
    public class NewPermitModelbase : ModelBase
    {
        public DateTime? PermitStartDate { get; set; }
        public DateTime? PermitEndDate { get; set; }

        /// <summary>
        /// Nullable, so a missing selection stays null, which Required then reports as a validation
        /// error.
        /// </summary>
        [Required]
        public int? SelectedLocationId { get; set; }

        [Required]
        public int? SelectedVehicleId { get; set; }

        public int? SelectedCreditCardId { get; set; }

        public LocationModel SelectedLocationModel { get; set; }
        public VehicleModel SelectedVehicleModel { get; set; }
        public int? PermitIdToExtend { get; set; }
        /// <summary>
        /// True whenever PermitIdToExtend has a value. It is independent of the IsForExtend flag
        /// inherited from ModelBase, which Copy does not transfer.
        /// </summary>
        public bool IsPermitExtension => PermitIdToExtend.HasValue;
        public AddSourceForPortal AddSourceForPortal { get; set; }

        /// <summary>
        /// With the Display name CVV and MinimumLength 3, the placeholders render as "The CVV must
        /// be at least 3 characters long."; values over 100 characters also fail with this message.
        /// </summary>
        [Required]
        [StringLength(100, ErrorMessage = "The {0} must be at least {2} characters long.", MinimumLength = 3)]
        [Display(Name = "CVV")]
        public string CVV { get; set; }


        public int? SavedPermitId { get; set; }

        public bool isFromPayByText { get; set; }


        public int? SelectedBlockId { get; set; }
        public int? TimeType { get; set; } = 0;
        /// <summary>
        /// Set to the UTC time at which the instance is constructed, not the time it is used.
        /// </summary>
        public DateTime StartTimeForBlock { get; set; } = DateTime.UtcNow;
        public MaxStayModel MaxStayModel { get; set; }

        public PurchasedFromEnum PurchasedFrom { get; set; }

        public string IFrameSessionId { get; set; }

        /// <summary>
        /// Assigns field by field onto destination and leaves CVV, SavedPermitId, isFromPayByText,
        /// AddSourceForPortal, IFrameSessionId and every ModelBase member except AddPhoneFee as
        /// they were. SelectedVehicleModel is assigned by reference, so both instances then share
        /// one VehicleModel.
        /// </summary>
        public void Copy(NewPermitModelbase destination)
        {
            destination.PermitStartDate = PermitStartDate;
            destination.PermitEndDate = PermitEndDate;
            destination.SelectedLocationId = SelectedLocationId;
            destination.SelectedVehicleId = SelectedVehicleId;
            destination.SelectedCreditCardId = SelectedCreditCardId;
            destination.SelectedLocationModel = SelectedLocationModel;
            destination.SelectedVehicleModel = SelectedVehicleModel;
            destination.PermitIdToExtend = PermitIdToExtend;
            destination.TimeType = TimeType;
            destination.StartTimeForBlock = StartTimeForBlock;
            destination.SelectedBlockId = SelectedBlockId;
            destination.AddPhoneFee = AddPhoneFee;
            destination.MaxStayModel = MaxStayModel;
            destination.PurchasedFrom = PurchasedFrom;
           
        }

        /// <summary>
        /// Text form for logs; the CVV is left out.
        /// </summary>
        public override string ToString()
        {
            return $"PermitStartDate:{PermitStartDate}," +
                   $"PermitEndDate: {PermitEndDate}," +
                   $"SelectedLocationId:{SelectedLocationId}," +
                   $"SelectedVehicleId:{SelectedVehicleId}," +
                   $"SelectedCreditCardId:{SelectedCreditCardId}," +
                   $"PermitIdToExtend:{PermitIdToExtend}";
        }
    }
}
