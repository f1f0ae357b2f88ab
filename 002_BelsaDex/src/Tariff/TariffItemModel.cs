using System;

namespace BelsaDex.Tariff
{
    /// <summary>
    /// One priced stay of a tariff. Once chosen for a permit it carries the permit's start and end.
    /// </summary>
    public class TariffItemModel
    {
        public int? Id { get; set; }
        public int NumberOfMinutes { get; set; }
        /// <summary>
        /// False keeps the stay inside the slot it starts in.
        /// </summary>
        public bool CanRollOver { get; set; }
        public decimal Cost { get; set; }
        /// <summary>
        /// Longest stay, counted from the start of the whole permit when extending.
        /// </summary>
        public int? MaxCapMinutes { get; set; }
        public bool ValidTillMidnight { get; set; }
        public bool ExcludeFromExtend { get; set; }
        public int OnlyOncePerDay { get; set; }
        public int MinutesBetweenUse { get; set; }
        public int? Sequence { get; set; }

        public DateTime PermitStartTime { get; set; }
        public DateTime PermitEndTime { get; set; }

        public TariffItemModel Clone()
        {
            return (TariffItemModel)MemberwiseClone();
        }
    }
}
