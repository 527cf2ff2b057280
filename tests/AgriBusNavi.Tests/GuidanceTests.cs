using Aid.Utility;
using Xunit;

namespace AgriBusNavi.Tests
{
    public class GuidanceTests
    {
        /// <summary>
        /// The filter as PositionAndAttitudeHandler sets it up: 100 particles of (heading, delta yaw).
        /// </summary>
        private static HeadingParticleFilter CreateHeadingFilter()
        {
            return new HeadingParticleFilter(100, new double[] { 360, 1 }, new double[] { 0, -1 }, new double[] { 10, 0.2 });
        }

        [Fact]
        public void ParticleFilterEstimatesHeadingFromSuccessivePositions()
        {
            var filter = CreateHeadingFilter();
            // A tractor driving at 2 m/s; the heading comes from each pair of positions, counted
            // anticlockwise from north as the guidance does.
            double x = 0, y = 0;
            for (int i = 0; i < 40; i++)
            {
                double nx = x - 2 * System.Math.Sin(300 * System.Math.PI / 180);
                double ny = y + 2 * System.Math.Cos(300 * System.Math.PI / 180);
                var heading = (float)((System.Math.Atan2(-(nx - x), ny - y) * 180 / System.Math.PI + 360) % 360);
                x = nx;
                y = ny;
                filter.Predict(0);
                filter.Weight(heading, 2.0f, heading);
                filter.Measure();
                filter.Resample();
                filter.Weight(heading, 2.0f, heading);
            }
            var result = filter.Measure().X[0];
            Assert.InRange(result, 290, 310);
        }

        [Fact]
        public void ParticleWeightsAllZeroAreSpreadEvenly()
        {
            var filter = CreateHeadingFilter();
            filter.Particles.ForEach(p => p.Weight = 0);
            filter.Normalize();
            Assert.All(filter.Particles, p => Assert.Equal(0.01, p.Weight, 9));
        }
    }
}
