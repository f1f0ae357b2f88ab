/*
 * Request that names, by SessionId alone, the iframe session to query.
 */
namespace BelsaDex.Advam
{
	public class AdvamIFrameSessionQueryRequestModel
	{
		public string SessionId { get; set; }
	}
}
