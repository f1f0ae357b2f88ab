/*
 * Declares one method that returns the current UK date and time as a DateTime.
 */
using System;
namespace BelsaDex.Dependency
{
	public interface UkDateTimeNow
	{
		DateTime GetUkDateTimeNow();
	}
}
