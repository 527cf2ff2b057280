/*
 * Provides a basic particle filter with a fixed number of particles. Each particle holds Dimension
 * values and a weight, and starts with values drawn uniformly between the lower and upper bounds.
 * Predict adds uniform noise, Normalize scales the weights to sum to 1, Measure returns the
 * weighted mean in Result, and Resample redraws particles in proportion to their weights.
 * LastParticles is a snapshot buffer that Resample copies from, so it never reads a particle it
 * has already overwritten. Subclasses override Predict, Normalize and Measure for their own state
 * layout.
 */
using System;
using System.Collections.Generic;

namespace Aid.Utility
{
    public class ParticleFilterBase
    {
        public List<ParticleFilterElement> Particles = new List<ParticleFilterElement>();
        public List<ParticleFilterElement> LastParticles = new List<ParticleFilterElement>();
        /// <summary>
        /// Holds the running total of the weights, filled by Resample for its search.
        /// </summary>
        protected double[] _AccWeight;
        protected Random _Random = new Random();
        /// <summary>
        /// Scratch space for the noise drawn in one prediction step, one entry per dimension.
        /// </summary>
        protected double[] _Noise;
        public ParticleFilterElement Result { get; set; }
        public int NumOfParticles { get; private set; }
        public int Dimension { get; private set; }
        public double[] Upper { get; private set; }
        public double[] Lower { get; private set; }
        /// <summary>
        /// Half-widths of the uniform noise: each step draws from minus Noise[i] to plus Noise[i].
        /// </summary>
        public double[] Noise { get; private set; }

        /// <summary>
        /// Only the first dim entries of upper, lower and noise are copied, so each array must hold
        /// at least that many. Result, the bounds and the snapshot buffer are all sized from dim.
        /// </summary>
        public ParticleFilterBase(int num, int dim, double[] upper, double[] lower, double[] noise)
        {
            this.NumOfParticles = num;
            this.Dimension = dim;
            this.Result = new ParticleFilterElement(this.Dimension);
            _Noise = new double[this.Dimension];
            this.Upper = new double[this.Dimension];
            this.Lower = new double[this.Dimension];
            this.Noise = new double[this.Dimension];
            for (int i = 0; i < this.Dimension; i++)
            {
                this.Upper[i] = upper[i];
                this.Lower[i] = lower[i];
                this.Noise[i] = noise[i];
            }
            _AccWeight = new double[this.NumOfParticles];
            for (int i = 0; i < this.NumOfParticles; i++)
            {
                var p = new ParticleFilterElement(this.Dimension);
                for (int j = 0; j < this.Dimension; j++)
                {
                    // 上下と空間を均等に持つよう変更 2014.12.27
                    p.X[j] = (int)(this._Random.NextDouble() * (upper[j] - lower[j]) + lower[j]);
                }
                p.Weight = 1.0 / this.NumOfParticles;
                Particles.Add(p);
                var lp = new ParticleFilterElement(this.Dimension);
                LastParticles.Add(lp);
            }
        }

        public void Resample()
        {
            double sum = 0.0;
            // For example, weights 0.2, 0.5 and 0.3 give running totals of 0.2, 0.7 and 1.0.
            for (int i = 0; i < this.NumOfParticles; i++)
            {
                sum += this.Particles[i].Weight;
                this._AccWeight[i] = sum;
            }
            for (int i = 0; i < this.NumOfParticles; i++)
            {
                LastParticles[i].OverwriteWith(this.Particles[i]);
            }
            for (int i = 0; i < this.NumOfParticles; i++)
            {
                // A random value picks the first index whose running total reaches it. With the
                // totals above, 0.65 selects index 1. If the weights sum to less than the drawn
                // value, no index matches and the particle keeps its values and weight.
                double rnd = this._Random.NextDouble();
                for (int j = 0; j < this.NumOfParticles; j++)
                {
                    if (rnd <= this._AccWeight[j])
                    {
                        for (int k = 0; k < this.Dimension; k++)
                        {
                            this.Particles[i].X[k] = this.LastParticles[j].X[k];
                        }
                        // Resampled particles get a weight of zero, so a weighting step has to run
                        // before Normalize or Measure gives meaningful results.
                        this.Particles[i].Weight = 0.0;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Reads indices 0 to 3 directly, so it needs Dimension to be at least 4. It treats X[2]
        /// and X[3] as per-step increments added to X[0] and X[1], then clamps every value to its
        /// bounds.
        /// </summary>
        public virtual void Predict()
        {
            for (int i = 0; i < this.NumOfParticles; i++)
            {
                this._Noise[0] = this._Random.NextDouble() * (this.Noise[0] * 2) - this.Noise[0]; 
                this._Noise[1] = this._Random.NextDouble() * (this.Noise[1] * 2) - this.Noise[1];
                this._Noise[2] = this._Random.NextDouble() * (this.Noise[2] * 2) - this.Noise[2];
                this._Noise[3] = this._Random.NextDouble() * (this.Noise[3] * 2) - this.Noise[3];

                this.Particles[i].X[0] = this.Particles[i].X[0] + this.Particles[i].X[2] + this._Noise[0];
                this.Particles[i].X[1] = this.Particles[i].X[1] + this.Particles[i].X[3] + this._Noise[1];
                this.Particles[i].X[2] = this.Particles[i].X[2] + this._Noise[2];
                this.Particles[i].X[3] = this.Particles[i].X[3] + this._Noise[3];

                for (int j = 0; j < this.Dimension; j++)
                {
                    if (this.Particles[i].X[j] < this.Lower[j])
                    {
                        this.Particles[i].X[j] = this.Lower[j];
                    }
                    else if (this.Particles[i].X[j] > this.Upper[j])
                    {
                        this.Particles[i].X[j] = this.Upper[j];
                    }
                }
            }
        }

        public virtual void Normalize()
        {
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

        /// <summary>
        /// This is a weighted mean only when the weights sum to 1, which Normalize ensures.
        /// </summary>
        public virtual ParticleFilterElement Measure()
        {
            this.Result.Clear();
            for (int i = 0; i < this.NumOfParticles; i++)
            {
                for (int j = 0; j < this.Dimension; j++)
                {
                    this.Result.X[j] = this.Result.X[j] + this.Particles[i].X[j] * this.Particles[i].Weight;
                }
            }
            return this.Result;
        }

    }
}
