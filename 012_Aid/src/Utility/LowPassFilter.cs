/*
 * Smooths a stream of values by exponential blending with weight Ratio, and keeps matching running
 * averages of the value and its square. The first SetNewValue after construction or Clear seeds
 * all three from that value through Reset, and later calls blend. With the default Ratio of 1.0
 * each new value fully replaces the old one, so no smoothing happens.
 */
namespace Aid.Utility
{
    public class LowPassFilter
    {
        public const double DefaultRatio = 1.0d;

        public bool Valid
        {
            get;
            private set;
        }

        public double FilteredValue
        {
            get;
            private set;
        }

        public double Ratio { get; set; } = DefaultRatio;

        public double Average
        {
            get; private set;
        }

        public double SquaredAverage
        {
            get; private set;
        }

        /// <summary>
        /// Mean of squares minus square of mean, from the blended averages.
        /// </summary>
        public double Valiance => SquaredAverage - Average * Average;

        public void Clear(bool clearValue)
        {
            if (clearValue)
            {
                this.FilteredValue = 0.0d;
                this.Average = 0.0d;
                this.SquaredAverage = 0.0d;
            }
            else
            {
                // These kept values are visible only until the next SetNewValue, which calls Reset
                // because Valid is now false.
                this.Average = this.FilteredValue;
                this.SquaredAverage = this.FilteredValue * this.FilteredValue;
            }

            this.Valid = false;
        }

        public void Reset(double val)
        {
            this.FilteredValue = val;
            this.Average = val;
            this.SquaredAverage = val * val;

            this.Valid = true;
        }

        public double SetNewValue(double val)
        {
            if (this.Valid == false)
            {
                this.Reset(val);
            }
            else
            {
                // Note this blends the old average by (1 - Ratio) and the new value by
                // Ratio, so with Ratio 0.5, Average 10 and val 20 the result is 15.
                this.Average = this.Average * (1.0d - this.Ratio) + val * this.Ratio;
                this.SquaredAverage = this.SquaredAverage * (1.0d - this.Ratio) + (val * val) * this.Ratio;
            }

            // Example: Ratio 0.25, FilteredValue 8 and val 12 give th 4 and a new FilteredValue of
            // 9; right after Reset th is 0.
            double th = val - this.FilteredValue;
            this.FilteredValue += th * this.Ratio;

            return this.FilteredValue;
        }
    }
}
