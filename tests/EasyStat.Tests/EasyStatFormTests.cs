/*
 * Drives EasyStatForm end to end through controls found by name. Each test writes a small file
 * into its own temporary directory and clicks refresh to load it. It then adds function rows
 * through the add link, clicks calculate and reads the DataTable bound to the results grid.
 * Ui.WithDialogs answers each dialog a click opens, in order, so an unexpected message box fails
 * the test. The form is created and shown for each test, then disposed along with the directory.
 * Expected figures are worked by hand from Sample, mostly its Population and Income fields.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using TELNETO.EasyStat;
using Xunit;

namespace EasyStat.Tests
{
    public class EasyStatFormTests : IDisposable
    {
        /// <summary>
        /// Four data rows under one header row, with a decimal comma. Population sums to 1000 and
        /// Income to 86 (10.5 + 20.5 + 15 + 40), and the expected averages below come from these
        /// sums.
        /// </summary>
        private const string Sample = "Region;Population;Income;Area\n1;100;10,5;3\n1;200;20,5;4\n2;300;15;5\n2;400;40;6\n";

        // Field indices of Sample.
        private const int Region = 0;
        /// <summary>
        /// These indices are given to the field, weight and region combo boxes as SelectedValue.
        /// </summary>
        private const int Population = 1;
        private const int Income = 2;

        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets a fresh random directory;
        /// Dispose deletes it recursively together with every file the test wrote.
        /// </summary>
        private readonly string directory = Ui.TempDirectory();
        private readonly EasyStatForm form = new EasyStatForm();

        public EasyStatFormTests()
        {
            this.form.Show();
        }

        /// <summary>
        /// Disposes the form before removing the directory, so no control is left holding a path
        /// inside it.
        /// </summary>
        public void Dispose()
        {
            this.form.Dispose();
            Directory.Delete(this.directory, true);
        }

        [Fact]
        public void ProgramOpensTheWindow()
        {
            // Ui.Start invokes the assembly's entry point. Application.Run blocks until Start's
            // timer closes the first new visible form, and that form must be an EasyStatForm.
            Assert.IsType<EasyStatForm>(Ui.Start(typeof(EasyStatForm).Assembly));
        }

        [Fact]
        public void RefreshDetectsTheFormatAndShowsTheData()
        {
            this.Load(Sample);

            // With detection left on, refresh fills the three format boxes from the file: one
            // header row, ';' between fields and ',' as the decimal mark.
            Assert.Equal(new[] { "1", ";", "," }, new[] { "HeaderTextBox", "FieldSeparatorTextBox", "DecimalSeparatorTextBox" }.Select(this.TextOf));
            DataTable data = this.SourceData();
            Assert.Equal(new[] { "Region", "Population", "Income", "Area" }, data.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(4, data.Rows.Count);
            // 20.5 is the second data line's '20,5', read with the detected decimal comma and
            // stored as a double.
            Assert.Equal(20.5, data.Rows[1]["Income"]);
        }

        [Fact]
        public void RefreshWithoutDetectionUsesTheTypedFormat()
        {
            // Detection off: the typed format is used as it stands. With two header rows, the
            // first data line is joined to each header name with '_', and only three rows remain
            // as data.
            Ui.Find<CheckBox>(this.form, "autoCheckBox").Checked = false;
            this.SetText("HeaderTextBox", "2");
            this.SetText("FieldSeparatorTextBox", ";");
            this.SetText("DecimalSeparatorTextBox", ",");

            this.Load(Sample);

            DataTable data = this.SourceData();
            Assert.Equal(new[] { "Region_1", "Population_100", "Income_10,5", "Area_3" }, data.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(3, data.Rows.Count);
            // Row 0 is now the file's '1;200;20,5;4' line.
            Assert.Equal(20.5, data.Rows[0]["Income_10,5"]);
        }

        [Fact]
        public void TurningDetectionOffBeforeLoadingOffersCommaAndPoint()
        {
            // Detection is turned off while no file is loaded and no format has been typed.
            Ui.Find<CheckBox>(this.form, "autoCheckBox").Checked = false;

            this.Load("1.5,2\n3,4\n");

            // After loading, the boxes hold ',' and '.'. With these, the first field, named A
            // rather than taken from a header, reads '1.5' as 1.5.
            Assert.Equal(new[] { ",", "." }, new[] { "FieldSeparatorTextBox", "DecimalSeparatorTextBox" }.Select(this.TextOf));
            Assert.Equal(1.5, this.SourceData().Rows[0]["A"]);
        }

        [Fact]
        public void ARowAddedBeforeLoadingOffersTheLoadedFields()
        {
            // The row is added while no fields exist, and its field is picked only after Load, so
            // the field box must have been filled with the loaded fields.
            this.AddRow(Function.Average);
            this.Load(Sample);
            Ui.Find<ComboBox>(this.form, "FieldComboBox_0").SelectedValue = Population;

            // The average of 100, 200, 300 and 400 is 1000 / 4 = 250.
            Assert.Equal(250.0, Value(this.Calculate(), "Průměr", "Population"));
        }

        [Fact]
        public void RemovingARowRenumbersTheRowsAfterIt()
        {
            this.Load(Sample);
            this.AddRow(Function.Average, Population);
            this.AddRow(Function.LQ);
            this.AddRow(Function.Gini, Income);

            // Removes the middle one of three rows. The third row's controls must take the suffix
            // _1 and keep their function and field, and no _2 control may remain.
            Ui.Raise(this.form, "removeLinkLabel_LinkClicked", Ui.Find<LinkLabel>(this.form, "RemoveRow_1"));

            Assert.Equal(Function.Average, Ui.Find<ComboBox>(this.form, "FunctionComboBox_0").SelectedValue);
            Assert.Equal(Function.Gini, Ui.Find<ComboBox>(this.form, "FunctionComboBox_1").SelectedValue);
            Assert.Equal(Income, Ui.Find<ComboBox>(this.form, "FieldComboBox_1").SelectedValue);
            Assert.Single(this.form.Controls.Find("RemoveRow_1", true));
            Assert.Empty(this.form.Controls.Find("RemoveRow_2", true));
            // The LQ row is gone, so the calculation gives one result row for each remaining
            // function, in order.
            Assert.Equal(new[] { "Průměr", "Giniho koeficient" }, this.Calculate().Rows.Cast<DataRow>().Select(r => r[0]));
        }

        [Fact]
        public void ClearEmptiesTheDataAndRemovesTheRows()
        {
            this.Load(Sample);
            this.AddRow(Function.Average, Population);

            // Clearing must drop both the columns and the rows of the source table and delete the
            // controls of the function row.
            Ui.Click(this.form, "clearDataButton");

            Assert.Empty(this.SourceData().Columns);
            Assert.Empty(this.SourceData().Rows);
            Assert.Empty(this.form.Controls.Find("FunctionComboBox_0", true));
        }

        /// <summary>
        /// Worked from Sample. The Population average is 1000 / 4 = 250. Income weighted by
        /// Population is (1050 + 4100 + 4500 + 16000) / 1000 = 25.65, and a weight adds its field
        /// name in parentheses to the caption. A weight of -1 leaves the weight box untouched.
        /// </summary>
        [Theory]
        [InlineData(Function.Average, Population, -1, "Průměr", "Population", 250.0)]
        [InlineData(Function.Average, Income, Population, "Vážený průměr (Population)", "Income", 25.65)]
        [InlineData(Function.VariationCoefficient, Income, -1, "Variační koeficient", "Income", 0.523385)]
        [InlineData(Function.Gini, Income, -1, "Giniho koeficient", "Income", 0.273256)]
        [InlineData(Function.Theil, Income, -1, "Theilův koeficient", "Income", 0.127111)]
        public void CalculateGivesTheFunctionOfTheField(Function function, int field, int weight, string caption, string column, double expected)
        {
            this.Load(Sample);
            this.AddRow(function, field, weight);

            DataTable results = this.Calculate();

            // The precision of 6 compares after rounding to six decimals. One function row without
            // extras must give exactly one result row.
            Assert.Equal(expected, Value(results, caption, column), 6);
            Assert.Equal(1, results.Rows.Count);
        }

        [Fact]
        public void TheilWithWeightsAndRegionSplitsBetweenAndWithinGroups()
        {
            this.Load(Sample);
            // Theil of Income, weighted by Population and grouped by Region. The between-group and
            // within-group parts add up to the total within rounding: 0.025314 + 0.085347 =
            // 0.110661 against 0.110660. The between-group share is 0.025314 / 0.110660 = 22.875
            // percent.
            this.AddRow(Function.Theil, Income, Population, Region);

            DataTable results = this.Calculate();

            Assert.Equal(0.110660, Value(results, "Vážený Theilův koeficient (Population,Region)", "Income"), 6);
            Assert.Equal(0.025314, Value(results, "Mezi-skupinová složka (Population,Region)", "Income"), 6);
            Assert.Equal(22.875, Value(results, "Mezi-skupinová složka (%) (Population,Region)", "Income"), 3);
            Assert.Equal(0.085347, Value(results, "Vnitro-skupinová složka (Population,Region)", "Income"), 6);
            Assert.Equal(77.125, Value(results, "Vnitro-skupinová složka (%) (Population,Region)", "Income"), 3);
            // Without resampling, no Income_1 column is added.
            Assert.False(results.Columns.Contains("Income_1"));
        }

        [Fact]
        public void ResamplingAddsTheGapBesideTheBetweenGroupFigures()
        {
            this.Load(Sample);
            // The typed sample count must reach the form's private FileControl, which is read back
            // by reflection below.
            this.SetText("SamplesCountTextBox", "50");
            this.AddRow(Function.Theil, Income, Population, Region);
            Ui.Find<CheckBox>(this.form, "Resampling_0").Checked = true;

            DataTable results = this.Calculate();

            // The between-group figure itself is the same as without resampling. The gap figures
            // in Income_1 are only required to be non-negative.
            Assert.Equal(0.025314, Value(results, "Mezi-skupinová složka (Population,Region)", "Income"), 6);
            Assert.True(Value(results, "Mezi-skupinová složka (Population,Region)", "Income_1") >= 0);
            Assert.True(Value(results, "Mezi-skupinová složka (%) (Population,Region)", "Income_1") >= 0);
            // Only the between-group rows get an Income_1 value; the within-group row holds DBNull
            // there.
            Assert.Equal(DBNull.Value, results.Rows[RowOf(results, "Vnitro-skupinová složka (Population,Region)")]["Income_1"]);
            var fileControl = (FileControl)typeof(EasyStatForm).GetField("fileControl", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(this.form);
            Assert.Equal(50, fileControl.SamplesCount);
        }

        [Fact]
        public void LocationQuotientsFillOneGridRowPerDataRow()
        {
            this.Load(Sample);
            this.AddRow(Function.LQ);

            DataTable results = this.Calculate();

            // There is one grid row per data row, and its columns follow the fields in file order.
            // Worked first cell: data row one sums 1 + 100 + 10.5 + 3 = 114.5, Region sums 6, and
            // all values sum 1110. That gives (1 / 114.5) / (6 / 1110) = 1.6157. Only the first
            // two rows are checked.
            double[,] expected = { { 1.6157, 0.9694, 1.1836, 1.6157 }, { 0.8204, 0.9845, 1.1734, 1.0939 } };
            string[] columns = { "Region", "Region_1", "Region_2", "Region_3" };
            int first = RowOf(results, "Lokalizacni kvocient");
            // The four LQ rows must be the last rows of the results.
            Assert.Equal(4, results.Rows.Count - first);
            for (int r = 0; r < 2; r++)
            {
                for (int c = 0; c < columns.Length; c++)
                {
                    Assert.Equal(expected[r, c], (double)results.Rows[first + r][columns[c]], 4);
                }
            }
        }

        [Theory]
        [InlineData(Function.Jaccard, "Upravený Jaccardův koeficient", new[] { 0.5, 0.25, 1 / 3.0, 0, 0, 2 / 3.0 })]
        [InlineData(Function.Dice, "Upravený Diceho koeficient", new[] { 0.5, 1 / 3.0, 0.5, 0, 0, 2 / 3.0 })]
        public void SimilarityComparesEveryPairOfFields(Function function, string caption, double[] expected)
        {
            this.Load(Sample);
            this.AddRow(function);

            DataTable results = this.Calculate();

            int first = RowOf(results, caption);
            var pairs = Enumerable.Range(first, 6).Select(r => results.Rows[r]);
            Assert.Equal(new[] { "1,2", "1,3", "1,4", "2,3", "2,4", "3,4" }, pairs.Select(r => r["Region"] + "," + r["Region_1"]));
            Assert.Equal(expected, pairs.Select(r => (double)r["Region_2"]), new Rounded());
        }

        [Fact]
        public void SimilarityWithAFileWritesThePairsThere()
        {
            string output = Path.Combine(this.directory, "dice.csv");
            this.Load(Sample);
            this.AddRow(Function.Dice);
            // A path in the row's output box sends the pairs to that file instead of the grid, and
            // the caption then names the file after ' - '.
            this.SetText("OutputFileTextBox_0", output);

            DataTable results = this.Calculate();

            // Called only to assert that the caption row exists.
            RowOf(results, "Upravený Diceho koeficient - " + output);
            string[][] lines = File.ReadAllLines(output).Select(l => l.Split(',')).ToArray();
            Assert.Equal(new[] { "1,2", "1,3", "1,4", "2,3", "2,4", "3,4" }, lines.Select(l => l[0] + "," + l[1]));
            // The file's values are parsed with InvariantCulture, that is, with a decimal point.
            Assert.Equal(new[] { 0.5, 1 / 3.0, 0.5, 0, 0, 2 / 3.0 }, lines.Select(l => double.Parse(l[2], CultureInfo.InvariantCulture)), new Rounded());
        }

        [Fact]
        public void AnEmptyBoundaryIsRefusedAndNothingIsCalculated()
        {
            // One valid Average row and one Jaccard row whose boundary box is emptied.
            this.Load(Sample);
            this.AddRow(Function.Average, Population);
            this.AddRow(Function.Jaccard);
            this.SetText("BoundaryTextBox_1", "");
            var messages = new List<string>();

            // Exactly two message boxes must open, in this order. Each is answered OK and its text
            // is kept.
            Ui.WithDialogs(() => Ui.Click(this.form, "calculateButton"), Ui.ReadMessage(messages), Ui.ReadMessage(messages));

            Assert.Equal(new[] { "Neplatná hodnota parametru Mez.", "Mez je povinný údaj." + Environment.NewLine }, messages);
            // No results are bound at all, so the valid Average row is not calculated either.
            Assert.Null(Ui.Find<DataGridView>(this.form, "ResultsGridView").DataSource);
        }

        [Fact]
        public void ExportWritesTheResultsFollowedByTheFieldSeparator()
        {
            string output = Path.Combine(this.directory, "results.csv");
            this.Load(Sample);
            this.AddRow(Function.Average, Population);
            this.Calculate();

            // Export opens a save dialog, answered with the path. The file gets a header line and
            // then one line per result, with ';' after every cell. 250 is written with no decimal
            // part.
            Ui.WithDialogs(() => Ui.Click(this.form, "exportCSVButton"), Ui.ChooseFile(output));

            // The file is written in code page 1252, which holds no ů or ě.
            Encoding encoding = Encoding.GetEncoding(1252);
            string caption = encoding.GetString(encoding.GetBytes("Průměr"));
            Assert.Equal(new[] { "Funkce;Population;", caption + ";250;" }, File.ReadAllLines(output, encoding));
        }

        [Fact]
        public void ACommaSeparatedFileKeepsItsDecimalPointOnACommaCultureMachine()
        {
            string output = Path.Combine(this.directory, "results.csv");
            CultureInfo culture = CultureInfo.CurrentCulture;
            try
            {
                // The current culture's decimal mark is now a comma. The file is Sample with ','
                // turned into '.' and ';' into ',', so it is comma-separated with decimal points.
                CultureInfo.CurrentCulture = new CultureInfo("cs-CZ");
                this.Load(Sample.Replace(',', '.').Replace(';', ','));
                this.AddRow(Function.Average, Income);
                this.Calculate();
                Ui.WithDialogs(() => Ui.Click(this.form, "exportCSVButton"), Ui.ChooseFile(output));
            }
            finally
            {
                // Restored in finally, so a failing step does not leave later tests running under
                // cs-CZ.
                CultureInfo.CurrentCulture = culture;
            }

            Encoding encoding = Encoding.GetEncoding(1252);
            // The average Income of 86 / 4 = 21.5 must keep its decimal point, because the comma
            // already separates fields.
            Assert.Equal(new[] { "Funkce,Income,", encoding.GetString(encoding.GetBytes("Průměr")) + ",21.5," }, File.ReadAllLines(output, encoding));
        }

        /// <summary>
        /// Income holds 10,5, an empty cell, x and 40. Detaily counts them under the wording of
        /// the chosen option.
        /// </summary>
        [Theory]
        [InlineData(false, "0", "0", "0", 12.625)]
        [InlineData(true, "0", "0", "0", 25.25)]
        [InlineData(false, "20", "30", "0", 25.125)]
        [InlineData(false, "0", "0", "5", 15.125)]
        public void OptionsSkipOrReplaceEmptyNonNumericAndZeroCells(bool skip, string empty, string nonNumeric, string zero, double expected)
        {
            // Worked averages over Income's four cells. Replacing both by 0 gives (10.5 + 0 + 0 +
            // 40) / 4 = 12.625. Skipping gives 50.5 / 2 = 25.25. Replacing by 20 and 30 gives
            // 100.5 / 4 = 25.125. A zero replacement of 5 also changes the zeros that the empty
            // and x cells were turned into, so the result is 60.5 / 4 = 15.125.
            this.Load("Region;Population;Income;Area\n1;100;10,5;3\n1;200;;4\n2;300;x;5\n2;400;40;6\n");
            Ui.Find<RadioButton>(this.form, skip ? "emptyValuesSkipRadioButton" : "emptyvaluesReplaceRadioButton").Checked = true;
            Ui.Find<RadioButton>(this.form, skip ? "nonnumericValuesSkipRadioButton" : "nonnumericValuesReplaceRadioButton").Checked = true;
            this.SetText("emptyValuesReplacementTextBox", empty);
            this.SetText("nonnumericValuesReplacementTextBox", nonNumeric);
            this.SetText("ZeroReplaceTextBox", zero);
            this.AddRow(Function.Average, Income);
            // DataInfo_0 adds counting rows whose captions start with the function's caption.
            Ui.Find<CheckBox>(this.form, "DataInfo_0").Checked = true;

            DataTable results = this.Calculate();

            Assert.Equal(expected, Value(results, "Průměr", "Income"), 6);
            string word = skip ? "Vynechané" : "Nahrazené";
            // Two numeric cells in every case; only the word in the two captions below depends on
            // the chosen option.
            Assert.Equal(2, Value(results, "Průměr: Číselné hodnoty", "Income"));
            Assert.Equal(1, Value(results, "Průměr: " + word + " prázdné hodnoty", "Income"));
            Assert.Equal(1, Value(results, "Průměr: " + word + " nečíselné hodnoty", "Income"));
        }

        private void Load(string text)
        {
            // Every load writes the same data.csv, overwriting earlier data, and refresh is
            // expected to open no dialog.
            string path = Path.Combine(this.directory, "data.csv");
            File.WriteAllText(path, text);
            this.SetText("InputFileTextBox", path);
            Ui.WithDialogs(() => Ui.Click(this.form, "refreshButton"));
        }

        /// <summary>
        /// Adds a function row through the add link and picks its function and fields by index.
        /// </summary>
        private void AddRow(Function function, int field = -1, int weight = -1, int region = -1)
        {
            // The new row's number is the lowest of 0 to 99 that has no FunctionComboBox yet; the
            // controls are then looked up with that suffix.
            int index = Enumerable.Range(0, 100).First(i => this.form.Controls.Find("FunctionComboBox_" + i, true).Length == 0);
            Ui.Raise(this.form, "addLinkLabel_LinkClicked", Ui.Find<LinkLabel>(this.form, "AddLinkLabel"));
            Ui.Find<ComboBox>(this.form, "FunctionComboBox_" + index).SelectedValue = function;
            var choices = new[] { Tuple.Create("FieldComboBox_", field), Tuple.Create("WeightComboBox_", weight), Tuple.Create("RegionComboBox_", region) };
            // An index of -1 leaves that box at its default choice.
            foreach (var choice in choices.Where(c => c.Item2 >= 0))
            {
                Ui.Find<ComboBox>(this.form, choice.Item1 + index).SelectedValue = choice.Item2;
            }
        }

        private DataTable Calculate()
        {
            // Calculating must open no dialog. The results come back as the DataTable bound to the
            // grid.
            Ui.WithDialogs(() => Ui.Click(this.form, "calculateButton"));
            return (DataTable)Ui.Find<DataGridView>(this.form, "ResultsGridView").DataSource;
        }

        private DataTable SourceData()
        {
            return (DataTable)Ui.Find<DataGridView>(this.form, "Data").DataSource;
        }

        private string TextOf(string name)
        {
            return Ui.Find<TextBox>(this.form, name).Text;
        }

        private void SetText(string name, string text)
        {
            Ui.Find<TextBox>(this.form, name).Text = text;
        }

        private static int RowOf(DataTable results, string caption)
        {
            // Compares each row's first cell with the caption exactly, and the first match wins. A
            // missing caption fails with its name.
            int row = results.Rows.Cast<DataRow>().ToList().FindIndex(r => caption.Equals(r[0]));
            Assert.True(row >= 0, "no result row " + caption);
            return row;
        }

        private static double Value(DataTable results, string caption, string column)
        {
            // The cast throws if the cell holds DBNull.
            return (double)results.Rows[RowOf(results, caption)][column];
        }
    }
}
