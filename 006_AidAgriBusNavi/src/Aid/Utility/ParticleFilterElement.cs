/*
 * Holds one particle: a fixed-length value array and a weight. Clear and OverwriteWith change the
 * values in place, so an array reference taken earlier stays current.
 */
using System;

namespace Aid.Utility
{
    public class ParticleFilterElement
    {
        public ParticleFilterElement(int dim)
        {
            this.X = new double[dim];
            this.Clear();
        }

        public void OverwriteWith(ParticleFilterElement p)
        {
            // Copying between particles of different dimensions throws, and nothing is copied.
            if (this.X.Length != p.X.Length)
                throw new ArgumentException();
            for (int i = 0; i < this.X.Length; i++)
            {
                this.X[i] = p.X[i];
            }
            this.Weight = p.Weight;
        }

        public void Clear()
        {
            this.Weight = 0.0;
            for (int i = 0; i < this.X.Length; i++)
            {
                this.X[i] = 0;
            }
        }

        /// <summary>
        /// 値。例えば、X[0]がロボットの方向、X[1]がロボットの速度であるとする。
        /// </summary>
        public double[] X { get; private set; }
        public double Weight { get; set; }
    }
}
