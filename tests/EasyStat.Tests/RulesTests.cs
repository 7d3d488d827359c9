/*
 * Tests FileControl, which finds header rows, reads a delimited file into a typed DataTable and
 * hands out prepared columns, and also tests Calculations and Result, without opening any window.
 * Each file gets a random name in the test's own temporary directory, which is deleted on dispose.
 * Expected values are small cases worked by hand.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using TELNETO.EasyStat;
using Xunit;

namespace EasyStat.Tests
{
    /// <summary>
    /// The rules of FileControl and Calculations that EasyStat's jobs rest on.
    /// </summary>
    public class RulesTests : IDisposable
    {
        private readonly string directory = Ui.TempDirectory();

        public void Dispose()
        {
            Directory.Delete(this.directory, true);
        }

        [Fact]
        public void LeadingRowsWithMoreTextThanNumbersAreHeader()
        {
            var control = new FileControl(';', ',');

            // Rows one and two have more text cells than numbers and count as header. Row three,
            // 'x;2;3', has more numbers and ends the header, so the all-text row four stays data.
            // NumbersCount counts every numeric cell in the file: 1 + 2 + 0 + 3 = 6.
            control.AnalyseFile(this.Write("Name;Code;Size\nunit;kind;1\nx;2;3\ny;z;w\n4;5;6\n"), 100);

            Assert.Equal(2, control.HeaderRows);
            Assert.Equal(6, control.NumbersCount);

            var negative = new FileControl(';', ',');
            // Negative numbers with a decimal comma count as numbers, so only 'a;b' is header.
            negative.AnalyseFile(this.Write("a;b\n-1,5;-2,5\n3;4\n"), 100);
            Assert.Equal(1, negative.HeaderRows);
        }

        [Fact]
        public void DataTableNamesColumnsFromTheHeaderRowsAndNarrowsTheirTypes()
        {
            var control = new FileControl(';', ',') { HeaderRows = 2 };

            // With two header rows, names join their non-empty parts with '_', and an empty name
            // falls back to the column letter (C, D). A column becomes int when all its cells are
            // whole, double when any has a fraction, and otherwise string. The short last line
            // leaves D as DBNull.
            DataTable table = control.GetDataTable(this.Write("Region;Income;;\n2010;;x;\n1;10,5;a;7\n2;3;b\n"), 100, 1000);

            Assert.Equal(new[] { "Region_2010", "Income", "C_x", "D" }, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(new[] { typeof(int), typeof(double), typeof(string), typeof(int) }, table.Columns.Cast<DataColumn>().Select(c => c.DataType));
            Assert.Equal(new object[] { 2, 3.0, "b", DBNull.Value }, table.Rows[1].ItemArray);

            var repeated = new FileControl(';', ',') { HeaderRows = 1 };
            // A repeated name gets its column letter appended (x_B). ' 4 ' is read after trimming,
            // and '1,5' makes the whole x column double.
            table = repeated.GetDataTable(this.Write("x;x;y\n1,5;-3,5;1\n-3; 4 ;2\n"), 100, 1000);
            Assert.Equal(new[] { "x", "x_B", "y" }, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(new object[] { -3.0, 4.0, 2 }, table.Rows[1].ItemArray);

            var wide = new FileControl(',', '.');
            // Without header rows, fields are named by letter, and after Z the names go on as A1,
            // B1.
            wide.GetDataTable(this.Write(string.Join(",", Enumerable.Range(0, 28))), 100, 1000);
            Assert.Equal(new[] { "Z", "A1", "B1" }, new[] { 25, 26, 27 }.Select(c => wide.Fields[c]));
        }

        [Fact]
        public void SkippedCellsDropTheirRowFromEveryChosenColumn()
        {
            var control = new FileControl(';', '.') { SkipEmpty = true, SkipNonNumeric = true };
            string path = this.Write("a;b;c\n1;;3\n4;5;x\n7;8;9\n");
            // AnalyseFile runs first and finds the single header row; PrepareData then applies the
            // skip options.
            control.AnalyseFile(path, 100);

            control.PrepareData(control.GetDataTable(path, 100, 1000));

            // Asking for columns together drops every row with a skipped cell in any of them: data
            // row one lacks b, and data row two has x in c.
            Assert.Equal(new[] { new[] { 4.0, 7 }, new[] { 5.0, 8 } }, control.GetColums(0, 1));
            Assert.Equal(new[] { new[] { 1.0, 7 }, new[] { 3.0, 9 } }, control.GetColums(0, 2));
            Assert.Equal(new[] { 5.0, 8 }, control.GetColum(1));
            Assert.Equal(new[] { 1.0, 4, 7 }, control.GetColum(0));
        }

        [Fact]
        public void IndicesAreZeroForEqualValuesAndWeightsActAsRepeats()
        {
            double[] equal = { 3, 3, 3 };
            Assert.Equal(0, Calculations.Gini(equal), 12);
            Assert.Equal(0, Calculations.Theill(equal), 12);
            Assert.Equal(0, Calculations.VariationCoefficient(equal), 12);

            // 0.25 is the mean absolute difference over twice the mean. The ordered pairs (3,1)
            // and (1,3) differ by 2 and the equal pairs by 0, so (4 / 4) / (2 · 2) = 0.25.
            Assert.Equal(0.25, Calculations.Gini(new double[] { 3, 1 }), 12);

            double[] values = { 1, 2 };
            double[] weights = { 2, 1 };
            double[] repeated = { 1, 1, 2 };
            // Weights {2, 1} on {1, 2} must give exactly what {1, 1, 2} gives unweighted.
            Assert.Equal(Calculations.Gini(repeated), Calculations.Gini(values, weights), 12);
            Assert.Equal(Calculations.Theill(repeated), Calculations.Theill(values, weights), 12);
            Assert.Equal(Calculations.VariationCoefficient(repeated), Calculations.VariationCoefficient(values, weights), 12);
            Assert.Equal(Calculations.Average(repeated), Calculations.Average(values, weights), 12);
        }

        [Fact]
        public void DecompositionGroupsByRegionAndResamplingKeepsTheRegions()
        {
            double[] values = { 10.5, 20.5, 15, 40 };
            double[] weights = { 100, 200, 300, 400 };
            double[] regions = { 1, 1, 2, 2 };

            // With every value in its own region, the between-group part is the whole Theil index.
            // With one shared region it is 0, and resampling without weights gives 0 too.
            Assert.Equal(Calculations.Theill(values, weights), Calculations.TheillDecomposition(values, weights, new double[] { 1, 2, 3, 4 }), 12);
            Assert.Equal(0, Calculations.TheillDecomposition(values, weights, new double[] { 7, 7, 7, 7 }), 12);
            Assert.Equal(0, Calculations.TheillDecompositionResampling(values, null, new double[] { 7, 7, 7, 7 }, 5), 12);

            // Resampling must leave the caller's regions array as it was.
            Calculations.TheillDecompositionResampling(values, weights, regions, 5);
            Assert.Equal(new double[] { 1, 1, 2, 2 }, regions);
        }

        [Fact]
        public void LocationQuotientsKeepDataRowsAsRowsAndCountMissingValuesAsZero()
        {
            double[][] fields = { new[] { 1, 2, double.NaN }, new double[] { 1, 1, 1 } };

            double[,] lq = Calculations.LQ(fields);

            Assert.Equal(new[] { 3, 2 }, new[] { lq.GetLength(0), lq.GetLength(1) });
            // Read row by row, one row per data row. Worked: missing counts as 0, both fields sum
            // to 3 and the total is 6. Data row one sums to 2, so (1 / 2) / (3 / 6) = 1. Data row
            // two sums to 3, so (2 / 3) / (1 / 2) = 4/3 and (1 / 3) / (1 / 2) = 2/3. Data row
            // three sums to 1, giving 0 and 2.
            Assert.Equal(new[] { 1, 1, 4 / 3.0, 2 / 3.0, 0, 2 }, lq.Cast<double>(), new Rounded());
        }

        [Fact]
        public void ARowSummingToZeroMarksNoRegion()
        {
            double[][] fields = { new double[] { 2, 0, 0 }, new double[] { 0, 2, 0 } };

            // [2, 0] is the coefficient of the only pair. Data row three sums to zero and must not
            // count as shared, so the pair shares nothing and gives 0.
            Assert.Equal(0, Calculations.Jaccard(fields, 1.0, string.Empty)[2, 0]);
            Assert.Equal(0, Calculations.Dice(fields, 1.0, string.Empty)[2, 0]);
        }

        [Fact]
        public void AddRowAppendsARowToASingleColumnResult()
        {
            // On a one-column result, AddRow appends one value, so three rows become five.
            var result = new Result("row", "column", 0, new double[] { 1, 2, 3 });

            result.AddRow(4);
            result.AddRow(5);

            Assert.Equal(new[] { 1, 5 }, new[] { result.Columns, result.Rows });
            Assert.Equal(new double[] { 1, 2, 3, 4, 5 }, result.Data.Cast<double>());
        }

        [Fact]
        public void SimilarityOfMoreThanFortyFiveFieldsAsksForAFile()
        {
            Func<int, double[][]> fields = count => Enumerable.Range(1, count).Select(i => new double[] { i, 1 }).ToArray();

            // 45 fields give 45 · 44 / 2 = 990 pairs, each a column of three rows. 46 fields give
            // a single NaN cell instead of 1035 pairs.
            Assert.Equal(new[] { 3, 990 }, Shape(Calculations.Jaccard(fields(45), 1.0, string.Empty)));
            Assert.True(double.IsNaN(Calculations.Jaccard(fields(46), 1.0, string.Empty).Cast<double>().Single()));
            Assert.Equal(new[] { 3, 990 }, Shape(Calculations.Dice(fields(45), 1.0, string.Empty)));
            Assert.True(double.IsNaN(Calculations.Dice(fields(46), 1.0, string.Empty).Cast<double>().Single()));
        }

        private static int[] Shape(double[,] array)
        {
            return new[] { array.GetLength(0), array.GetLength(1) };
        }

        private string Write(string text)
        {
            // A random name on every call lets one test write several files.
            string path = Path.Combine(this.directory, Path.GetRandomFileName());
            File.WriteAllText(path, text);
            return path;
        }
    }
}
