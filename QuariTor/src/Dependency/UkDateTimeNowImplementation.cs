using System;
using BelsaDex.Dependency;

namespace QuariTor.Dependency
{
    /// <summary>
    /// The time in the UK, whatever zone the phone is set to.
    /// </summary>
    public class UkDateTimeNowImplementation : UkDateTimeNow
    {
        public DateTime GetUkDateTimeNow()
        {
            return TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.UtcNow, "Europe/London");
        }
    }
}
