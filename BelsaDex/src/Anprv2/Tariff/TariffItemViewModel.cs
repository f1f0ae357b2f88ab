/*
 * One tariff line: its duration in minutes, cost, rollover and cap options, midnight validity,
 * exclusion from extension, usage limits and position.
 */
namespace BelsaDex.Anprv2.Tariff
{
    public class TariffItemViewModel
    {
        /// <summary>
        /// Id, MaxCapMinutes and Sequence are nullable, so each may be absent; the remaining values
        /// default to zero or false.
        /// </summary>
        public int? Id { get; set; }
        public int NumberOfMinutes { get; set; }
        public bool CanRollOver { get; set; }
        public decimal Cost { get; set; }
        public int? MaxCapMinutes { get; set; }
        public bool ValidTillMidnight { get; set; }
        public bool ExcludeFromExtend { get; set; }
        public int OnlyOncePerDay { get; set; }
        public int MinutesBetweenUse { get; set; }
        public int? Sequence { get; set; }
    }
}
