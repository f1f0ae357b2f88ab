/*
 * Identifies the vehicle to delete, alongside the ModelBase user and status fields.
 */
namespace BelsaDex.Vehicle
{
    public class DeleteVehicleModel : ModelBase
    {
        public int VehicleId { get; set; }
    }
}
