/*
 * Holds the fields posted when a vehicle is added in the permit flow, with VRN and VehicleType
 * required and lists of makes and colors alongside.
 */
using BelsaDex.Enums;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace BelsaDex.Portal
{
    public class AddVehicleModel : NewPermitModelbase
    {
        /// <summary>
        /// Nullable, so it can be left unset.
        /// </summary>
        public int? Id { get; set; }
        [Required(ErrorMessage="You must enter License Plate")]
        public string VRN { get; set; }
        public string Description { get; set; }
        public bool Active { get; set; }
        public bool ForcedAdd { get; set; }

        
        public string Color { get; set; }
        public string Make { get; set; }
        public List<string> ListOfMakes { get; set; }
        public List<string> ListOfColor { get; set; }
        [Required(ErrorMessage = "You must select a vehicle type")]
        public VehicleTypeEnum VehicleType { get; set; } = VehicleTypeEnum.Car;
    }
}
