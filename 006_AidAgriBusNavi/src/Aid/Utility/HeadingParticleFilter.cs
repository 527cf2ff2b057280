/*
 * Tracks a heading in degrees with a two-value particle filter. X[0] is the heading and X[1] is
 * the step applied to it in each prediction. Predict moves each particle by the negated gyro
 * offset plus uniform noise. Weight scores each particle against the GPS heading, scaled by speed,
 * and against the gyro heading, then normalizes. Measure gives a weighted average that handles the
 * wrap at 360. Resample, from the base class, sets the weights to zero, so Weight must run between
 * Resample and Measure.
 */
using System;
using System.Linq;

namespace Aid.Utility
{
    public class HeadingParticleFilter : ParticleFilterBase
    {
        public HeadingParticleFilter(int num, double[] upper, double[] lower, double[] noise) :
            base(num, 2, upper, lower, noise)
        {

        }

        public void Predict(float headingOffsetFromGyro)
        {
            for (int i = 0; i < this.NumOfParticles; i++)
            {
                this._Noise[0] = this._Random.NextDouble() * (this.Noise[0] * 2) - this.Noise[0];
                this._Noise[1] = this._Random.NextDouble() * (this.Noise[1] * 2) - this.Noise[1];


                // X[1] is replaced by the new step, not added to. It is clamped only after it has
                // moved X[0], so the heading uses the unclamped step.
                this.Particles[i].X[1] = -headingOffsetFromGyro + this._Noise[1];
                this.Particles[i].X[0] = this.Particles[i].X[0] + this.Particles[i].X[1] + this._Noise[0];
                //  Headingを 0 <= Heading < 360　の範囲で修正
                this.Particles[i].X[0] = (this.Particles[i].X[0] + 360) % 360; 

                if (this.Particles[i].X[1] < this.Lower[1])
                {
                    this.Particles[i].X[1] = this.Lower[1];
                }
                else if (this.Particles[i].X[1] > this.Upper[1])
                {
                    this.Particles[i].X[1] = this.Upper[1];
                }
            }
        }

        /// <summary>
        /// Weighting
        /// </summary>
        /// <param name="gpsHeading">0-359.9</param>
        /// <param name="gpsVelocity">actual velocity</param>
        /// <param name="gyroHeading">0-359.9</param>
        public void Weight(float gpsHeading, float gpsVelocity, float gyroHeading)
        {
            // Heading differences are wrapped into -180 to 180. For example, particle 350 against
            // GPS 10 gives 340, which becomes -20.
            for (int i = 0; i < this.NumOfParticles; i++)
            {
                // GPSのHeadingとの差分。絶対値が180を超える場合は360を足し引きする。
                double difGps = (this.Particles[i].X[0] - gpsHeading) % 360;
                difGps = (180 < Math.Abs(difGps)) ? difGps - Math.Sign(difGps) * 360 : difGps;
                // The GPS score is positive only within 10 degrees. For example, a difference of 2
                // at speed 5 gives 8*5/10*2 = 8, and anything beyond 10 degrees falls to the 0.01
                // floor.
                double weightByGps = (10 - Math.Abs(difGps)) * gpsVelocity / 10 * 2;
                weightByGps = Math.Max(weightByGps, 0.01);

                // Gyroとの差分。
                double difGyro = (this.Particles[i].X[0] - gyroHeading) % 360;
                difGyro = (180 < Math.Abs(difGyro)) ? difGyro - Math.Sign(difGyro) * 360 : difGyro;
                double weightByGyro = (180 - Math.Abs(difGyro)) / 180;
                weightByGyro = Math.Max(weightByGyro, 0.01);

                // Speed multiplies the GPS score a second time, so at speed 0 only the gyro score
                // counts. For example, a 90-degree gyro difference scores 0.5.
                this.Particles[i].Weight = gpsVelocity * weightByGps + weightByGyro;
            }
            this.Normalize();
        }

        public override void Normalize()
        {
            // If the weights sum to zero or less, every particle gets an equal weight of 1/N.
            // Otherwise each weight is divided by the sum, so the weights total 1.
            double sum = 0.0;
            for (int i = 0; i < this.NumOfParticles; i++)
            {
                sum += this.Particles[i].Weight;
            }
            if (sum <= 0.0)
            {
                for (int i = 0; i < this.NumOfParticles; i++)
                {
                    this.Particles[i].Weight = 1.0 / NumOfParticles;
                }
            }
            else
            {
                for (int i = 0; i < this.NumOfParticles; i++)
                {
                    this.Particles[i].Weight = this.Particles[i].Weight / sum;
                }
            }

        }

        public override ParticleFilterElement Measure()
        {
            this.Result.Clear();
            // Each heading is unwrapped relative to particle 0 before averaging. For example, 359
            // and 1 at weight 0.5 each become 359 and 361, which average to 360 and wrap to 0,
            // where a plain average would give 180.
            double headingCenter = this.Particles[0].X[0];
            for (int i = 0; i < this.NumOfParticles; i++)
            {
                double dif = (this.Particles[i].X[0] - headingCenter) % 360;
                dif = (180 < Math.Abs(dif)) ? dif - Math.Sign(dif) * 360 : dif;
                this.Result.X[0] = this.Result.X[0] + (headingCenter + dif) * this.Particles[i].Weight;
                this.Result.X[1] = this.Result.X[1] + this.Particles[i].X[1] * this.Particles[i].Weight;
            }
            this.Result.X[0] = (this.Result.X[0] + 360) % 360;
            return this.Result;
        }

    }
}
