/*
 * Holds a vehicle's registration, type, make, colour and description, with validation messages for
 * a missing VRN or type and computed labels for display.
 */
using BelsaDex.Enums;
using System.ComponentModel.DataAnnotations;

namespace BelsaDex.Vehicle
{
    public class VehicleModel : ModelBase
    {
        public int? Id { get; set; }
        [Required(ErrorMessage = "You must enter VRN")]
        public string VRN { get; set; }
        [Required(ErrorMessage = "You must select a vehicle type")]
        public VehicleTypeEnum VehicleType { get; set; }

        public string Make { get; set; }

        public string Color { get; set; }

        public bool Active { get; set; }

        /// <summary>
        /// The colour is appended only after a make. VRN AB1 with Ford and Red gives "AB1- Ford,
        /// Red", while an empty make gives just "AB1" even if a colour is set.
        /// </summary>
        public string FullVrn => VRN + (string.IsNullOrEmpty(Make)  ? "" : ("- " + Make) + (string.IsNullOrEmpty(Color) ? "" : (", " + Color) ));

        public string Description { get; set; }

        public string DescriptionForApp => string.IsNullOrEmpty(Description) ? "No Description" : Description ;
    }
}
