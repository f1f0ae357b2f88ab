using System;
using BelsaDex.Utilities;

namespace BelsaDex.Permit
{
	/// <summary>
	/// Result of checking a requested stay against the site's maximum stay. ErrorFound means the
	/// stay was cut: OrigEndDate is then the end the maximum allows. ValidPark is false when no
	/// time at all is left today.
	/// </summary>
	public class MaxStayModel
	{
		public bool ErrorFound { get; set; }
		public bool ValidPark { get; set; }
		public int MaxStayMinutes { get; set; }
		public DateTime OrigEndDate { get; set; }

		public override string ToString()
		{
			var maxStay = $"The maximum stay at this location is {DateTime.MinValue.TimeRemainingApp(DateTime.MinValue.AddMinutes(MaxStayMinutes))}";
			return ValidPark
				? $"{maxStay}. Your permit will end at {OrigEndDate.ToShortString()}."
				: $"{maxStay}, and it has already been used today.";
		}
	}
}
