/*
 * Describes a permit request for a tariff block at a location from a start date, carrying the
 * caller's ModelBase.
 */
using System;

namespace BelsaDex.Tariff
{
    public class NewPermitForBlock
    {
        public int LocationId { get; set; }
        public DateTime StartDate { get; set; }
        public int SiteTariffBlockId { get; set; }

        public ModelBase ModelBase { get; set; }
        public bool IsForParkByText { get; set; }
    }
}
