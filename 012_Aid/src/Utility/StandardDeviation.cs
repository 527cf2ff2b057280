/*
 * Computes the population standard deviation, dividing by the element count; an empty array makes
 * LINQ Average throw InvalidOperationException.
 */
using System;
using System.Linq;

namespace Aid.Utility
{
    public class StandardDeviation
    {
        public static double CalcStandardDeviation(double[] array)
        {
            double average = array.Average();

            double sum = 0;

            foreach (double data in array)
            {
                sum += (data - average) * (data - average);
            }

            return Math.Sqrt(sum / array.Length);
        }
    }
}
