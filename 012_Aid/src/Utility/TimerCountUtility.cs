using System.Diagnostics;

namespace Aid.Utility
{
    public static class TimerCountUtility
    {
        /// <summary>
        /// Converts stopwatch ticks to milliseconds (TimerCount) and to 100 ns units
        /// (TimerCountTicks); the multiply happens before the divide, in long.
        /// </summary>
        public static ulong TimerCount => (ulong)(Stopwatch.GetTimestamp() * 1000) / (ulong)Stopwatch.Frequency;
        public static ulong TimerCountTicks => (ulong)(Stopwatch.GetTimestamp() * 10000) / (ulong)Stopwatch.Frequency;
    }
}
