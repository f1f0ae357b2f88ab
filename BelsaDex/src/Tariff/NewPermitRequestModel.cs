/*
 * Asks for a permit at a location between a start and an end time, optionally tied to a block, a
 * vehicle and a time type; StartTimeForBlock defaults to the UTC time of construction.
 */
using System;

namespace BelsaDex.Tariff
{
    public class NewPermitRequestModel : ModelBase
    {
        public int LocationId { get; set; }
        public DateTime StartDateTime { get; set; }
        public DateTime EndDateTime { get; set; }
        public int? SelectedBlockId { get; set; }
        public string VRN { get; set; }
        public int? VehicleId { get; set; }
        public int? TimeType { get; set; } = 0;
        public DateTime StartTimeForBlock { get; set; } = DateTime.UtcNow;
    }
}
