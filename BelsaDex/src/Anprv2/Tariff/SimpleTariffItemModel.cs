/*
 * Minimal tariff item data: its ID, per-day and spacing limits as integers, whether it comes from
 * an existing permit, and an end time.
 */
using System;

namespace BelsaDex.Anprv2.Tariff
{
	public class SimpleTariffItemModel
	{
		public int TariffItemId { get; set; }

		public int OnlyOncePerDay { get; set; }
		public int NumberOfMinutesBetweenUse { get; set; }
		public bool FromExistingPermit { get; set; }

		public DateTime EndDateTime { get; set; }
	}
}
