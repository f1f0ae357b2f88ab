/*
 * Input for starting a hosted payment session: an amount with its text form, a stored card's pan
 * ID, a reference and a return setting, both with defaults.
 */
using System;
using BelsaDex.Utilities;

namespace BelsaDex.Advam
{
	public class AdvamWebBankSessionInitParams
	{
		public decimal Amount { get; set; }
		public string PanId { get; set; }

		/// <summary>
		/// Two fixed decimals in the current culture: 12.5 becomes "12.50" and 3 becomes "3.00".
		/// </summary>
		public string AmountStr => Amount.ToString("0.00");

		/// <summary>
		/// This default is built when each instance is created, from the local clock rather than
		/// UTC.
		/// </summary>
		public string Reference { get; set; } = $"Rallator Payment - {DateTime.Now.ToShortStringAMPM()}";
		/// <summary>
		/// The default packs a return target and comma-separated settings into one string.
		/// </summary>
		public string ReturnuRL { get; set; } = $"http://localhost:63011/api/AdvamWrapper/IFramePaymentReturn,DisplayCCLogo=true,DisplayCCLogo=true,Uid=123";
	}
}
