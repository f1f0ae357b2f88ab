/*
 * A tariff with an ID, a description, an active flag and its list of items; Id is nullable, so it
 * may be unset.
 */
using System.Collections.Generic;

namespace BelsaDex.Anprv2.Tariff
{
    public class TariffViewModel : Anprv2ModelBase
    {
        public int? Id { get; set; }
        public string Description { get; set; }
        public bool Active { get; set; }
        public List<TariffItemViewModel> ListOfTariffItems { get; set; }
    }
}
