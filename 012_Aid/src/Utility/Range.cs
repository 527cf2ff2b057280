/*
 * Closed numeric interval whose constructor rejects High below Low, with tests for containment and
 * for where another interval lies relative to this one.
 */
namespace Aid.Utility
{
    public class Range
    {
        public double Low { get; set; }
        public double High { get; set; }

        public Range(double low, double high)
        {
            if (high < low)
                throw new System.ArgumentException();

            this.Low = low;
            this.High = high;
        }

        public bool Contains(Range range)
        {
            // Shared endpoints count as contained, so a range contains itself.
            if (this.Low <= range.Low && range.High <= this.High)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Classifies the argument against this range. ContainedIn means the argument extends past
        /// this range on both sides; Contains means it lies inside. Touching counts as overlap:
        /// with this range at [10,20], [5,10] gives LowerSideOverlapped and [21,30] gives
        /// HigherSideIsolated.
        /// </summary>
        public Range.OverwrapStatus GetOverwrapStatus(Range range)
        {
            if (range.Low < this.Low)
            {
                if (range.High < this.Low)
                    return Range.OverwrapStatus.LowerSideIsolated;
                else if (range.High <= this.High)
                    return Range.OverwrapStatus.LowerSideOverlapped;
                else
                    return Range.OverwrapStatus.ContainedIn;
            }
            else if (range.Low <= this.High)
            {
                if (range.High <= this.High)
                    return Range.OverwrapStatus.Contains;
                else
                    return Range.OverwrapStatus.HigherSideOverlapped;
            }
            else
                return Range.OverwrapStatus.HigherSideIsolated;
        }

        public enum OverwrapStatus
        {
            LowerSideIsolated = -2,
            LowerSideOverlapped = -1,
            ContainedIn = 0,
            Contains = 1,
            HigherSideOverlapped = 2,
            HigherSideIsolated = 3
        }
    }
}
