/*
 * Computes inequality measures (mean, coefficient of variation, Gini, Theil and its between-region
 * part) and pairwise similarity between the columns of a data table. For similarity, each inner
 * array becomes a matrix column with non-finite entries set to zero, then it is rescaled to
 * location quotients, thresholded into bit sets, and scored pair by pair from bit counts. Pair
 * scores go either to a text file or into a returned three-row matrix, which is replaced by a
 * single NaN once there are 1000 or more pairs. The only shared state is the static random
 * generator used by the resampling shuffle.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using MathNet.Numerics.LinearAlgebra.Double;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.Statistics;

namespace TELNETO.EasyStat
{
    internal static class Calculations
    {
        #region Basic statistics

        public static double Average(double[] values, double[] weights = null)
        {
            return weights != null
                ? Statistics.WeightedMean(values, weights)
                : Statistics.Mean(values);
        }

        public static double VariationCoefficient(double[] values, double[] weights = null)
        {
            return weights != null
                ? Statistics.WeightedVariationCoefficient(values, weights)
                : Statistics.VariationCoefficient(values);
        }

        #endregion

        #region Indices

        /// <summary>
        /// Sorts value and weight pairs by value, descending, and sums cross products of cumulative
        /// value shares and cumulative weight shares. Example with values {1,3} and no weights:
        /// sorted {3,1}, value shares give cumulative {0.75,1}, weight shares give {0.5,1}, and
        /// 0.75*1 - 1*0.5 = 0.25.
        /// </summary>
        public static double Gini(double[] valuesData, double[] weightsData = null)
        {
            var values = new DenseVector(valuesData);
            var weights = weightsData == null
                ? DenseVector.Create(values.Count, 1.0)
                : new DenseVector(weightsData);

            // Zipping before sorting keeps each weight with its value; the sequence is lazy and is
            // sorted again on each of the two enumerations below, with the same result both times.
            var ordered = values.Zip(weights, Tuple.Create).OrderByDescending(x => x.Item1);

            values = (DenseVector) ordered.ToList().ConvertAll(x => x.Item1).ToArray();
            weights = (DenseVector) ordered.ToList().ConvertAll(x => x.Item2).ToArray();

            var products = new DenseVector(values.Count);

            values.PointwiseMultiply(weights, products);

            // Normalize(1.0) divides by the sum of absolute values, so each vector becomes shares
            // summing to 1 and its cumulative sum ends at 1.
            products = (DenseVector) products.Normalize(1.0);
            weights = (DenseVector) weights.Normalize(1.0);

            products = (DenseVector) Statistics.Cumulative(products);
            weights = (DenseVector) Statistics.Cumulative(weights);

            var result = new DenseVector(values.Count - 1);

            for (var i = 0; i < result.Count; i++)
                result[i] = products[i] * weights[i + 1] - products[i + 1]*weights[i];

            return result.Sum();
        }

        /// <summary>
        /// Theil T index: the sum of weight share * (x/mean) * ln(x/mean). For {1,3} with equal
        /// weights the mean is 2 and 0.25*ln 0.5 + 0.75*ln 1.5 ≈ 0.131. A zero value yields 0 *
        /// -Infinity, which is NaN.
        /// </summary>
        public static double Theill(double[] valuesData, double[] weightsData = null)
        {
            var values = new DenseVector(valuesData);
            var weights = weightsData == null
                ? DenseVector.Create(values.Count, 1.0)
                : new DenseVector(weightsData);

            // The weighted mean is unaffected by the scale of the weights, so taking it before
            // normalizing gives the same mean.
            var mean = weightsData == null
                ? Statistics.Mean(values)
                : Statistics.WeightedMean(values, (double[]) weights);

            weights = (DenseVector) weights.Normalize(1.0);

            var estimate = new DenseVector(values.Count);

            for (var i = 0; i < estimate.Count; i++)
                estimate[i] = weights[i]*values[i]/mean*Math.Log(values[i]/mean);

            var result = estimate.Sum();

            return result;
        }

        #endregion

        #region Similarities

        private static double[,] Double2Matrix(double value)
        {
            var result = new double[1, 1];
            result[0, 0] = value;
            return result;
        }

        /// <summary>
        /// Each inner array becomes one column, so the row count comes from the first array and the
        /// others must have that length; NaN and infinities become 0.
        /// </summary>
        private static DenseMatrix GetDenseMatrix(double[][] data)
        {
            var result = new DenseMatrix(data[0].Count(), data.Count());

            for (var i = 0; i < data.Count(); i++)
            {
                var tmp = data[i].Select(x => double.IsNaN(x) || double.IsInfinity(x) ? 0 : x).ToArray();
                result.SetColumn(i, tmp);
            }

            return result;
        }

        #endregion

        #region LQ scheme

        public static double[,] LQ(double[][] data)
        {
            var lq = MatrixLQ(GetDenseMatrix(data));
            return lq.ToArray();
        }

        #endregion

        #region Jaccard similarity

        /// <summary>
        /// Sets are compared by Jaccard score, the size of the intersection over the size of the
        /// union; two empty sets give 0/0, which is NaN.
        /// </summary>
        public static double[,] Jaccard(double[][] data, double boundary, string fileName)
        {
            double[,] result = null;

            var matrixBitArray = Matrix2BitArray(MatrixLQ(GetDenseMatrix(data)), boundary);
            var rowsCount = matrixBitArray.Count();
            // Number of unordered pairs: 45 columns give 990 pairs and are returned, 46 give 1035
            // and fall through to the NaN result.
            var comparisons = rowsCount * (rowsCount - 1) / 2;

            // When a file name is given, lines of "i,j,score" with 1-based indices are written and
            // only a 1x1 zero matrix is returned.
            if (fileName != string.Empty)
            {
                var file2Write = new StreamWriter(fileName);

                for (var i = 0; i < matrixBitArray.Count(); i++)
                {
                    // BitArray.And and Or change the instance they are called on, so the copy
                    // keeps matrixBitArray[i] intact for later pairs.
                    for (var j = i + 1; j < matrixBitArray.Count(); j++)
                        file2Write.WriteLine(string.Format("{0},{1},{2}", i + 1, j + 1, (double) BitArrayGetCardinality(new BitArray(matrixBitArray[i]).And(matrixBitArray[j]))/
                                                                                                 BitArrayGetCardinality(new BitArray(matrixBitArray[i]).Or(matrixBitArray[j]))));
                }

                file2Write.Close();

                result = new double[1,1];
            }
            else if (comparisons < 1000)
            {
                // Row 0 holds i, row 1 holds j, row 2 holds the score, with one column per pair in
                // the order (1,2), (1,3) … (2,3).
                result = new double[3, comparisons];

                var counter = 0;
                for (var i = 0; i < matrixBitArray.Count(); i++)
                {
                    for (var j = i+1; j < matrixBitArray.Count(); j++)
                    {
                        result[0, counter] = i + 1;
                        result[1, counter] = j + 1;
                        result[2, counter] = (double)BitArrayGetCardinality(new BitArray(matrixBitArray[i]).And(matrixBitArray[j])) /
                                             BitArrayGetCardinality(new BitArray(matrixBitArray[i]).Or(matrixBitArray[j]));

                        counter++;
                    }
                }
            }
            else
                result = new[,] { { double.NaN } };

            return result;
        }

        public static double[,] Dice(double[][] data, double boundary, string filename)
        {
            double[,] result = null;

            var matrix = MatrixLQ(GetDenseMatrix(data));

            var matrixBitArray = Matrix2BitArray(matrix, boundary);
            var rowsCount = matrixBitArray.Count();

            var comparisons = rowsCount*(rowsCount - 1)/2;

            if (filename != string.Empty)
            {
                var file2Write = new StreamWriter(filename);
                for (var i = 0; i < matrixBitArray.Count(); i++)
                {
                    for (var j = i + 1; j < matrixBitArray.Count(); j++)
                    {
                        double den = BitArrayGetCardinality(new BitArray(matrixBitArray[i]).And(matrixBitArray[j]));
                        // The smaller of the two ratios is the intersection over the larger set:
                        // with |A|=4, |B|=2 and an intersection of 2 this is min(0.5, 1) = 0.5.
                        file2Write.WriteLine(string.Format("{0},{1},{2}", i + 1, j + 1, Math.Min(den/BitArrayGetCardinality(matrixBitArray[i]), den/BitArrayGetCardinality(matrixBitArray[j]))));
                    }
                }

                file2Write.Close();

                result = new double[1, 1];
            }
            else if (comparisons < 1000)
            {
                result = new double[3, comparisons];

                var counter = 0;
                for (var i = 0; i < matrixBitArray.Count(); i++)
                {
                    for (var j = i + 1; j < matrixBitArray.Count(); j++)
                    {
                        result[0, counter] = i + 1;
                        result[1, counter] = j + 1;
                        double den = BitArrayGetCardinality(new BitArray(matrixBitArray[i]).And(matrixBitArray[j]));
                        result[2, counter] = Math.Min(den/BitArrayGetCardinality(matrixBitArray[i]), den/BitArrayGetCardinality(matrixBitArray[j]));

                        counter++;
                    }
                }
            }
            else
                result = new[,] { { double.NaN } };

            return result;
        }

        #endregion

        #region Decomposition

        /// <summary>
        /// Groups observations by exact region code and replaces each group by its weighted mean
        /// value and total weight, so the Theil index over groups measures only differences between
        /// regions. Zip stops at the shortest of the three arrays.
        /// </summary>
        public static double TheillDecomposition(double[] valuesData, double[] weightsData, double[] regionsData)
        {
            var values = new DenseVector(valuesData);
            var weights = weightsData == null
                ? DenseVector.Create(values.Count, 1.0)
                : new DenseVector(weightsData);
            var regions = new DenseVector(regionsData);

            var ordered = values.Zip(weights, (x, y) => Tuple.Create(x, y)).Zip(regions, (x, y) => Tuple.Create(x.Item1, x.Item2, y)).GroupBy(x => x.Item3);

            // GroupBy is enumerated twice here, and both passes yield groups in order of first
            // appearance, so the means and weight totals stay aligned.
            values = (DenseVector) ordered.ToList().ConvertAll(x => Statistics.WeightedMean(x.Select(y => y.Item1), x.Select(y => y.Item2).ToArray())).ToArray();
            weights = (DenseVector) ordered.ToList().ConvertAll(x => x.Sum(y => y.Item2)).ToArray();

            var result = Theill((double[]) values, (double[]) weights);

            return result;
        }

        private static readonly Random _random = new Random();

        /// <summary>
        /// Fisher–Yates shuffle in place: position i-1 is swapped with a random index from 0 to
        /// i-1, working down to index 1.
        /// </summary>
        private static void Shuffle<T>(T[] array)
        {
            for (var i = array.Length; i > 1; i--)
            {
                var j = _random.Next(i);

                var value = array[j];
                array[j] = array[i - 1];
                array[i - 1] = value;
            }
        }

        /// <summary>
        /// Averages the between-region Theil over random relabellings of regions. The clone leaves
        /// the caller's array untouched; each sample shuffles the previous permutation, which is
        /// why the lazy Select must run in order, and ToArray forces this. A samplesCount of 0
        /// makes Average throw on the empty sequence.
        /// </summary>
        public static double TheillDecompositionResampling(double[] valuesData, double[] weightsData, double[] regionsData, int samplesCount)
        {
            var regionsDataTmp = (double[]) regionsData.Clone();

            var results = Enumerable.Range(0, samplesCount).Select(i =>
                {
                    Shuffle(regionsDataTmp);

                    return TheillDecomposition(valuesData, weightsData, regionsDataTmp);
                }).ToArray();

            return results.Average();
        }

        #endregion

        #region LinearAlgebra extensions

        /// <summary>
        /// Location quotient: entry / column sum divided by row sum / grand total. For columns
        /// (2,0) and (2,4), the row sums are 4 and 4 and the total is 8, giving (2, 0) and (0.667,
        /// 1.333). A zero row or column sum produces NaN or infinity.
        /// </summary>
        private static DenseMatrix MatrixLQ(DenseMatrix m)
        {
            var columnsSum = m.EnumerateColumnsIndexed().Select(tuple => tuple.Item2.Sum()).ToArray();

            var rowSum = m.EnumerateRowsIndexed().Select(tuple => tuple.Item2.Sum()).ToArray();

            var allSum = rowSum.Sum();

            var normData = m.EnumerateIndexed().Select(t => t.Item3/columnsSum[t.Item2]/(rowSum[t.Item1]/allSum));

            // EnumerateIndexed walks a dense matrix column by column, the order in which the
            // constructor takes its data.
            var result = new DenseMatrix(m.RowCount, m.ColumnCount, normData.ToArray());
            return result;
        }

        /// <summary>
        /// The int[] constructor packs each int into 32 bits, so row k maps to bit 32*k and the
        /// other bits stay clear; intersections, unions and counts still see one bit per row. NaN
        /// never exceeds the boundary.
        /// </summary>
        private static BitArray[] Matrix2BitArray(DenseMatrix m, double boundary)
        {
            return m.EnumerateColumnsIndexed().Select(t => new BitArray(t.Item2.Select(x => x > boundary ? 1 : 0).ToArray())).ToArray();
        }

        private static int BitArrayGetCardinality(BitArray bitArray)
        {
            // Count >> 5 plus one int covers every bit; for a count of 64 this gives three ints,
            // with the last left zero.
            var uints = new int[(bitArray.Count >> 5) + 1];
            bitArray.CopyTo(uints, 0);
            var count = 0;

            // fix for not truncated bits in last integer that may have been set to true with SetAll()
            uints[uints.Length - 1] &= ~(-1 << (bitArray.Count%32));

            for (var i = 0; i < uints.Length; i++)
            {
                // magic (http://graphics.stanford.edu/~seander/bithacks.html#CountBitsSetParallel)
                uint unsignedValue = (uint)uints[i];
                // Bits are summed in 2-bit fields, then in 4-bit fields, then in bytes;
                // multiplying by 0x1010101 adds all four byte counts into the top byte, which the
                // shift by 24 extracts.
                uint tmp = unsignedValue - ((unsignedValue >> 1) & 0x55555555);
                tmp =  (tmp & 0x33333333) + ((tmp >> 2) & 0x33333333);
                tmp = (((tmp + (tmp >> 4)) & 0xF0F0F0F) * 0x1010101) >> 24;

                count += (int) tmp;
            }

            return count;
        }

        #endregion
    }
}
