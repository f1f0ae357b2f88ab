/*
 * Client kind, app or web, with None as the zero default.
 */
namespace BelsaDex.Enums
{
	public enum AppClientEnum
	{
		None = 0,
		App = 1,
		Web = 2
	}
}
