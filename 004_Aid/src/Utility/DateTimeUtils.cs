/*
 * Truncates a DateTime to whole milliseconds, dropping sub-millisecond ticks but keeping Kind.
 */
using System;

namespace Aid.Utility
{
    public class DateTimeUtils
    {
        public static DateTime ToMilliSecondsPrecision(DateTime dt)
        {
            return new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second, dt.Millisecond, dt.Kind);
        }
    }

   
}
