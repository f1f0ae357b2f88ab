/*
 * Where a portal add request came from; values start at 1, so default 0 names no member.
 */
namespace BelsaDex.Enums
{
	public enum AddSourceForPortal
	{
		NewPermit = 1,
		AccountSettings = 2,
		DefaultSettings = 3,
		Forced = 4,
		GuestPortal = 5
	}
}
