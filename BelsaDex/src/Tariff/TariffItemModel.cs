using System;
using BelsaDex.Anprv2.Tariff;

namespace BelsaDex.Tariff
{
    /// <summary>
    /// One priced stay of a tariff. Once chosen for a permit it carries the permit's start and end.
    /// </summary>
    public class TariffItemModel : TariffItemViewModel
    {
        public DateTime PermitStartTime { get; set; }
        public DateTime PermitEndTime { get; set; }

        public TariffItemModel Clone()
        {
            return (TariffItemModel)MemberwiseClone();
        }
    }
}
