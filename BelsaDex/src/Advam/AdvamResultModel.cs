/*
 * Pairs a session ID and status text with an error; Success is true only when Error is blank,
 * whatever Status says.
 */
namespace BelsaDex.Advam
{
	public class AdvamResultModel
	{
		public string SessionId { get; set; }
		public bool Success => string.IsNullOrWhiteSpace(Error);
		public string Status { get; set; }
		public string Error { get; set; }
	}
}
