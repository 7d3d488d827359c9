/*
 * Tests Form1, a second window that opens a comma-separated file, lists its fields in the
 * columnTable grid and saves a grouped summary. Each test resets the static Params and opens the
 * file through button1's dialog. It then may change the per-field boxes, saves through button3,
 * and reads the written file back. Fields whose counted box is unchecked form the group key, and
 * counted fields are folded by the type in their combo box.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using easystat;
using Xunit;

namespace EasyStat.Tests
{
    public class Form1Tests : IDisposable
    {
        /// <summary>
        /// Grouped by city and kind, A,x has the rows (1, 10) and (4, 100), which sum to 5 and 110.
        /// </summary>
        private const string Sales = "city,kind,sales,qty\nA,x,1,10\nA,y,2,20\nB,x,5,9\nA,x,4,100\n";

        private readonly string directory = Ui.TempDirectory();
        private readonly Form1 form;

        public Form1Tests()
        {
            // Params is static: each window starts as the program's first one does.
            Params.fileHeader = true;
            Params.fileLocation = null;
            this.form = new Form1();
            this.form.Show();
        }

        public void Dispose()
        {
            this.form.Dispose();
            Directory.Delete(this.directory, true);
        }

        [Fact]
        public void ProgramOpensTheWindow()
        {
            Assert.IsType<Form1>(Ui.Start(typeof(Form1).Assembly));
        }

        [Fact]
        public void OpenFileListsTheFieldsAndChecksTheNumericOnes()
        {
            string path = this.Open(Sales);

            Assert.Equal(path, Ui.Find<TextBox>(this.form, "fileLocationTbox").Text);
            Assert.Equal(new[] { "column:city", "column:kind", "column:sales", "column:qty" }, this.Labels(4));
            // Cell takes the column first: there is no fifth field row.
            Assert.Null(this.Cell(0, 4));
            // Column 1 holds a 'counted' check box for every field, checked only for the numeric
            // ones. Column 2 has a fold-type box, defaulting to summation, only on numeric fields.
            Assert.All(Enumerable.Range(0, 4), j => Assert.Equal("counted", this.Cell(1, j).Text));
            Assert.Equal(new[] { false, false, true, true }, Enumerable.Range(0, 4).Select(j => ((CheckBox)this.Cell(1, j)).Checked));
            Assert.Null(this.Cell(2, 0));
            Assert.Null(this.Cell(2, 1));
            Assert.Equal("summation", ((ComboBox)this.Cell(2, 2)).SelectedItem);
            Assert.Equal("summation", ((ComboBox)this.Cell(2, 3)).SelectedItem);
        }

        [Fact]
        public void UncheckingFileHeaderNumbersTheRows()
        {
            this.Open(Sales);

            // Unchecking the header box renames the fields by their number.
            Ui.Find<CheckBox>(this.form, "fileHeaderCb").Checked = false;

            Assert.Equal(new[] { "column:1", "column:2", "column:3", "column:4" }, this.Labels(4));
        }

        [Fact]
        public void SaveGroupsByTheUnmarkedFieldsAndSumsTheMarkedOnes()
        {
            this.Open(Sales);

            string[] header;
            // Two key fields: city and kind.
            var groups = this.Save(2, out header);

            Assert.Equal(new[] { "city", "kind", "sales", "qty" }, header);
            Assert.Equal(new[] { "A,x", "A,y", "B,x" }, groups.Keys.OrderBy(x => x));
            Assert.Equal(new[] { "5", "110" }, Values(groups["A,x"], "sales", "qty"));
            Assert.Equal(new[] { "2", "20" }, Values(groups["A,y"], "sales", "qty"));
            Assert.Equal(new[] { "5", "9" }, Values(groups["B,x"], "sales", "qty"));
        }

        [Fact]
        public void SaveFoldsEachFieldByTheTypeChosenInItsBox()
        {
            // Worked folds for group A. n1 counts 3 rows. n2 has 3, 3, 1, which is 2 distinct
            // values. n3 averages to (2 + 4 + 9) / 3 = 5. The minimum of n4's 9, 6, 10 is 6, and
            // the maximum of n5's 3, 8, 10 is 10. Group B has one row, so its count and distinct
            // count are 1.
            this.Open("id,n1,n2,n3,n4,n5\nA,1,3,2,9,3\nA,2,3,4,6,8\nB,5,5,5,5,5\nA,4,1,9,10,10\n");
            string[] types = { "count", "distinct count", "average", "minimum", "maximum" };
            for (int j = 1; j <= types.Length; j++)
            {
                ((ComboBox)this.Cell(2, j)).SelectedItem = types[j - 1];
            }

            string[] header;
            var groups = this.Save(1, out header);

            Assert.Equal(new[] { "3", "2", "5", "6", "10" }, Values(groups["A"], "n1", "n2", "n3", "n4", "n5"));
            Assert.Equal(new[] { "1", "1", "5", "5", "5" }, Values(groups["B"], "n1", "n2", "n3", "n4", "n5"));
        }

        [Fact]
        public void SaveWithNoFileOpenedAsksNothing()
        {
            // No answers are given, so any dialog opening fails the test.
            Ui.WithDialogs(() => Ui.Click(this.form, "button3"));
        }

        [Fact]
        public void ExcelShowsItsMessage()
        {
            var messages = new List<string>();

            Ui.WithDialogs(() => Ui.Click(this.form, "button2"), Ui.ReadMessage(messages));

            Assert.Equal(new[] { "please save to csv file in excel." }, messages);
        }

        private string Open(string text)
        {
            string path = Path.Combine(this.directory, "data.csv");
            File.WriteAllText(path, text);
            Ui.WithDialogs(() => Ui.Click(this.form, "button1"), Ui.ChooseFile(path));
            return path;
        }

        /// <summary>
        /// Saves through the dialogs and reads the file back: its header, and each group's line as
        /// a map from column name to value, keyed by the group's fields.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> Save(int keyFields, out string[] header)
        {
            string output = Path.Combine(this.directory, "stats.csv");
            var messages = new List<string>();
            // Saving opens a save dialog and then a success message that names the path.
            Ui.WithDialogs(() => Ui.Click(this.form, "button3"), Ui.ChooseFile(output), Ui.ReadMessage(messages));
            Assert.Equal(new[] { "stat result save success to filepath " + output }, messages);

            string[] lines = File.ReadAllLines(output);
            // Trailing commas are trimmed before splitting.
            string[] names = lines[0].TrimEnd(',').Split(',');
            header = names;
            // The first keyFields values, joined by commas, key the group, and a repeated key
            // makes ToDictionary throw. Each line must have as many values as the header.
            return lines.Skip(1).Select(line => line.TrimEnd(',').Split(',')).ToDictionary(
                values => string.Join(",", values.Take(keyFields)),
                values =>
                {
                    Assert.Equal(names.Length, values.Length);
                    return names.Zip(values, Tuple.Create).ToDictionary(x => x.Item1, x => x.Item2);
                });
        }

        private static string[] Values(Dictionary<string, string> group, params string[] names)
        {
            return names.Select(n => group[n]).ToArray();
        }

        private Control Cell(int column, int row)
        {
            // GetControlFromPosition gives null for an empty cell, which the tests use to check
            // that a field has no box.
            return Ui.Find<TableLayoutPanel>(this.form, "columnTable").GetControlFromPosition(column, row);
        }

        private IEnumerable<string> Labels(int count)
        {
            return Enumerable.Range(0, count).Select(j => this.Cell(0, j).Text);
        }
    }
}
