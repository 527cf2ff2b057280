using System.Diagnostics;

namespace Aid.Utility
{
    public static class TimerCountUtility
    {
        /// <summary>
        /// Converts stopwatch ticks to milliseconds (TimerCount) and to 100 ns units
        /// (TimerCountTicks); whole seconds and the remainder are scaled separately, in long.
        /// </summary>
        public static ulong TimerCount => Scale(Stopwatch.GetTimestamp(), Stopwatch.Frequency, 1000);
        public static ulong TimerCountTicks => Scale(Stopwatch.GetTimestamp(), Stopwatch.Frequency, 10000);

        private static ulong Scale(long timestamp, long frequency, long factor)
        {
            return (ulong)(timestamp / frequency * factor + timestamp % frequency * factor / frequency);
        }
    }
}
