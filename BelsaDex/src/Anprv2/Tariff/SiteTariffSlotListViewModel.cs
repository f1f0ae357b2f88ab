/*
 * Lists a site's tariff slots together with the site ID and the site tariff ID.
 */
using System.Collections.Generic;

namespace BelsaDex.Anprv2.Tariff
{
    public class SiteTariffSlotListViewModel : Anprv2ModelBase
    {       
        public int SiteId { get; set; }
        public List<SiteTariffSlotViewModel> ListOfSiteTariffSlots { get; set; }
        public int SiteTariffId { get; set; }
    }
}
