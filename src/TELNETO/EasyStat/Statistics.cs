using System;
using System.Collections.Generic;
using System.Linq;

namespace TELNETO.EasyStat
{
    /// <summary>
    /// The program's own statistics. This name hides MathNet's Statistics inside the namespace, so
    /// Mean hands on to MathNet's. Unweighted forms take every weight as 1.
    /// </summary>
    internal static class Statistics
    {
        public static double Mean(IEnumerable<double> values)
        {
            return MathNet.Numerics.Statistics.Statistics.Mean(values);
        }

        /// <summary>
        /// Σw·x / Σw.
        /// </summary>
        public static double WeightedMean(IEnumerable<double> values, double[] weights)
        {
            return values.Zip(weights, (x, w) => w * x).Sum() / weights.Sum();
        }

        public static double VariationCoefficient(double[] values)
        {
            return WeightedVariationCoefficient(values, values.Select(x => 1.0).ToArray());
        }

        /// <summary>
        /// The weighted standard deviation, in population form (divided by Σw), over the weighted
        /// mean.
        /// </summary>
        public static double WeightedVariationCoefficient(double[] values, double[] weights)
        {
            double mean = WeightedMean(values, weights);
            double variance = values.Zip(weights, (x, w) => w * (x - mean) * (x - mean)).Sum() / weights.Sum();
            return Math.Sqrt(variance) / mean;
        }

        /// <summary>
        /// The running sums: {1, 2, 3} gives {1, 3, 6}.
        /// </summary>
        public static double[] Cumulative(IEnumerable<double> values)
        {
            double sum = 0.0;
            return values.Select(x => sum += x).ToArray();
        }
    }
}
