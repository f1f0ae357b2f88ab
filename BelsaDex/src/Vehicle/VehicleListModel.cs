/*
 * Wraps a list of VehicleModel items with the ModelBase status fields.
 */
using System.Collections.Generic;

namespace BelsaDex.Vehicle
{
    public class VehicleListModel : ModelBase
    {
        public List<VehicleModel> ListOfVehicles { get; set; }
    }


}
