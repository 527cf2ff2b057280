namespace Aid.Utility
{
    /// <summary>
    /// Reset からの経過時間を数え、指定の間隔が過ぎたかどうかを返すタイマーです。
    /// </summary>
    public class CountUpTimer
    {
        /// <summary>
        /// 間隔 [ms]
        /// </summary>
        public int Interval { get; set; }

        private ulong StartTimerCount { get; set; } = TimerCountUtility.TimerCount;

        public CountUpTimer(int interval)
        {
            this.Interval = interval;
        }

        /// <summary>
        /// Reset から Interval ミリ秒以上過ぎたかどうか
        /// </summary>
        public bool Fired => (ulong)this.Interval <= TimerCountUtility.TimerCount - this.StartTimerCount;

        public void Reset()
        {
            this.StartTimerCount = TimerCountUtility.TimerCount;
        }
    }
}
