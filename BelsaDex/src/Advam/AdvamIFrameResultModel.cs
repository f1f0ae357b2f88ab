/*
 * Carries the session ID of an iframe result and nothing else.
 */
namespace BelsaDex.Advam
{
	public class AdvamIFrameResultModel
	{
		public string SessionId { get; set; }
	}
}
