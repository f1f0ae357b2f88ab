/*
 * Declares a long and a short alert, each taking only the message text.
 */
namespace BelsaDex.ToastMessages
{
	public interface IMessage
	{
		void LongAlert(string message);
		void ShortAlert(string message);
	}
}
