/*
 * Reads a delimited text file into a DataTable with an inferred type per column, then into a
 * column-major matrix of doubles. AnalyseFile samples the first lines to count numeric cells and
 * the leading text-heavy rows that become HeaderRows. GetDataTable re-reads the file through
 * GetInputData, which separates the header rows, names the columns and picks int, double or string
 * for each. PrepareData needs the Fields and InputData from that call and converts every cell
 * through GetValue under the skip and replace settings. GetColum, GetColums and GetMatrix then
 * read Data.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace TELNETO.EasyStat
{
    public class FileControl
    {
        /// <summary>
        /// Windows-1252 code page for GetInputData; AnalyseFile reads with the StreamReader default
        /// encoding instead.
        /// </summary>
        private const int WIN_1252_CP = 1252;

        private readonly static char[] columnsIndices = "ABCDEFGHIJKLMNOPQRSTUVWXYZ".ToArray();
        /// <summary>
        /// Always 26, the divisor GetColumnName uses to split an index into a letter and a round
        /// number.
        /// </summary>
        private readonly int columnsIndicesCount;

        public char FieldSeparator { get; set; }

        public char DecimalSeperator { get; set; }

        public bool SkipEmpty { get; set; }
        public bool SkipNonNumeric { get; set; }

        /// <summary>
        /// GetValue uses these for empty or unparseable cells when the matching Skip flag is false;
        /// otherwise the cell becomes NaN.
        /// </summary>
        public double ReplaceEmpty { get; set; }
        public double ReplaceNonNumeric { get; set; }

        /// <summary>
        /// Put in place of every 0 that GetValue yields; 0.0 turns the substitution off.
        /// </summary>
        public double ReplaceZero { get; set; }

        public int SamplesCount { get; set; }

        /// <summary>
        /// Numeric cells seen by AnalyseFile, header rows included.
        /// </summary>
        public int NumbersCount { get; private set; }

        /// <summary>
        /// Number of leading lines that GetInputData treats as header text; AnalyseFile adds to it,
        /// and it can also be set directly.
        /// </summary>
        public int HeaderRows { get; set; }

        public int MaxColumns { get; private set; }
        public int MaxRows { get; private set; }

        /// <summary>
        /// Maps a column index to its name, with one entry per cell of the widest line.
        /// </summary>
        public Dictionary<int, string> Fields { get; private set; }

        public DataInfo[] ColumsDataInfo { get; private set; }

        /// <summary>
        /// Data rows without header rows, split but untyped; cells that failed int parsing already
        /// have DecimalSeperator replaced by '.'.
        /// </summary>
        public List<string[]> InputData { get; private set; }

        public Type[] Types { get; private set; }

        public int MaxRowCells { get; private set; }

        /// <summary>
        /// Column-major: Data[c][r] is column c of data row r, with NaN in skipped cells.
        /// </summary>
        public double[][] Data { get; private set; }

        public FileControl(char fieldSeparator, char decimalSeparator)
        {
            this.columnsIndicesCount = columnsIndices.Count();

            FieldSeparator = fieldSeparator;
            DecimalSeperator = decimalSeparator;
            SkipEmpty = false;
            ReplaceEmpty = 0.0;
            SkipNonNumeric = false;
            ReplaceNonNumeric = 0.0;
            ReplaceZero = 0.0;
            SamplesCount = 0;
            NumbersCount = 0;
            HeaderRows = 0;
            MaxColumns = 0;
        }

        public void AnalyseFile(string fileName, int maxRows)
        {
            List<string[]> rows = new List<string[]>();
            string line;
            int rowsSize = 0;
            int rowsCount = 0;
            using (StreamReader reader = new StreamReader(fileName))
            {
                while ((line = reader.ReadLine()) != null && rowsCount < maxRows)
                {
                    // Split ignores quotes, so every separator character starts a new cell, and an
                    // empty line gives one empty cell.
                    string[] rowData = line.Split(FieldSeparator);
                    rowsSize = Math.Max(rowsSize, rowData.Length);
                    rows.Add(rowData);
                    rowsCount++;
                }
            }

            
            Type[][] rowDataTypes = new Type[rows.Count][];
            for(int r = 0; r < rows.Count; r++)
            {
                rowDataTypes[r] = new Type[rows[r].Length];
                for(int i = 0; i < rows[r].Length; i++)
                {
                    int intValue;
                    double doubleValue;
                    // int is tried first with the current culture; only the cells that fail get
                    // the separator swap, and the swap stays in the local rows.
                    if (!int.TryParse(rows[r][i], out intValue))
                    {
                        // test if the value is double or string
                        rows[r][i] = rows[r][i].Replace(this.DecimalSeperator, '.');
                        // Float takes signs, exponents and padding but no thousands separators,
                        // so "-1.5" counts as double and a row of negative decimals is data.
                        if (!double.TryParse(rows[r][i], NumberStyles.Float, CultureInfo.InvariantCulture, out doubleValue))
                        {
                            rowDataTypes[r][i] = typeof(string);
                        }
                        else
                        {
                            rowDataTypes[r][i] = typeof(double);
                        }
                    }
                    else
                    {
                        rowDataTypes[r][i] = typeof(int);
                    }
                }
                
            }

            // A row counts as a header when its text cells outnumber its numeric cells and no data
            // row came before it. Example: "Name;Age;Score" has 3 text cells and 0 numbers, so it
            // is a header; "Bob;30;1,5" has 1 and 2, so data starts there and later text-heavy
            // rows stay data. A tie counts as data.
            bool dataStarted = false;
            for (int r = 0; r < rowDataTypes.Length; r++)
            {
                Dictionary<Type, int> counter = new Dictionary<Type, int>();
                counter.Add(typeof(string), 0);
                counter.Add(typeof(int), 0);
                counter.Add(typeof(double), 0);
                for (int i = 0; i < rowDataTypes[r].Length; i++ )
                {
                    counter[rowDataTypes[r][i]]++;                   
                }

                NumbersCount += counter[typeof(int)] + counter[typeof(double)];

                if (counter[typeof(string)] > counter[typeof(int)] + counter[typeof(double)] && !dataStarted)
                {
                    HeaderRows += 1;
                }
                else
                {
                    dataStarted = true;
                }
            }
        }

        /// <summary>
        /// Re-reads the whole file and builds at most maxColumns columns and maxRows data rows,
        /// typed by GetInputData; header rows never become table rows.
        /// </summary>
        public DataTable GetDataTable(string fileName, int maxColumns, int maxRows)
        {
            GetInputData(fileName);

            int maxA = Math.Min(maxColumns, MaxRowCells);
            int maxR = Math.Min(maxRows, InputData.Count);

            DataTable table = new DataTable();
            for (int c = 0; c < maxA; c++)
            {
                DataColumn column = new DataColumn();
                column.ColumnName = Fields[c];
                column.Caption = column.ColumnName;
                column.DataType = Types[c];
                table.Columns.Add(column);
            }

            for (int r = 0; r < maxR; r++)
            {
                DataRow row = table.NewRow();
                
                // A row shorter than the table leaves its remaining cells at the DBNull default.
                int maxCell = Math.Min(InputData[r].Length, maxA);
                for (int c = 0; c < maxCell; c++)
                {
                    if (table.Columns[c].DataType == typeof(int))
                    {
                        // Types[c] stays int only if every data cell in the column passed
                        // int.TryParse, so this parse and the double one below match the checks in
                        // GetInputData. Float also takes the signs and padding that int.TryParse
                        // accepts.
                        row[c] = int.Parse(InputData[r][c]);
                    }
                    else if (table.Columns[c].DataType == typeof(double))
                    {
                        // GetInputData already turned DecimalSeperator into '.', so the invariant
                        // culture reads these cells; cells that look like ints in a double column
                        // parse as well.
                        row[c] = double.Parse(InputData[r][c], NumberStyles.Float, CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        // Text keeps the '.' swap, so "a,b" shows as "a.b" when ',' is the decimal
                        // separator.
                        row[c] = InputData[r][c];
                    }
                }
                table.Rows.Add(row);
            }

            return table;
        }
        
        /// <summary>
        /// Rebuilds InputData, MaxRowCells, Fields and Types from scratch on each call.
        /// </summary>
        private void GetInputData(string fileName)
        {
            string line;
            int rowCount = 0;
            List<string[]> headerRows = new List<string[]>();
            InputData = new List<string[]>();
            MaxRowCells = 0;
            using (StreamReader reader = new StreamReader(fileName, Encoding.GetEncoding(WIN_1252_CP)))
            {
                while ((line = reader.ReadLine()) != null)
                {                  
                    string[] cells = line.Split(FieldSeparator);
                    MaxRowCells = System.Math.Max(MaxRowCells, cells.Length);

                    // The first HeaderRows lines only give names; if HeaderRows exceeds the line
                    // count, InputData stays empty.
                    if (rowCount < HeaderRows)
                    {
                        headerRows.Add(cells);
                    }
                    else
                    {
                        InputData.Add(cells);
                    }

                    rowCount++;
                }
            }

            Fields = new Dictionary<int, string>();
            for (int i = 0; i < MaxRowCells; i++)
            {
                Fields.Add(i, GetColumnName(i, this.columnsIndicesCount));
            }

            // The first header row replaces a name, later rows add "_" and their text, and blank
            // cells change nothing. Example: lines "Sales;Cost" and "EU;US" give "Sales_EU" and
            // "Cost_US"; a blank first-row cell above "US" gives "B_US".
            for (int i = 0; i < headerRows.Count; i++)
            {
                for (int j = 0; j < headerRows[i].Length; j++)
                {
                    if (headerRows[i][j].Trim() == string.Empty)
                    {
                        continue;
                    }
                    if (i > 0)
                    {
                        Fields[j] += "_" + headerRows[i][j];
                    }
                    else
                    {
                        Fields[j] = headerRows[i][j];
                    }
                }
            }

            // A name that an earlier column already has gets this column's letter name appended,
            // so two "Name" columns give "Name" and "Name_B", and the table can hold both.
            for (int i = 1; i < MaxRowCells; i++)
            {
                // The comparison is exact and uses the earlier names as already renamed.
                if (Enumerable.Range(0, i).Any(k => Fields[k] == Fields[i]))
                {
                    Fields[i] += "_" + GetColumnName(i, this.columnsIndicesCount);
                }
            }

            // Each column starts as int and can only widen: a non-int number moves it to double,
            // and a non-number moves it to string for good. Example: "1", "2,5", "x" go int,
            // double, string. An empty cell fails both parses, so one blank makes a column string;
            // a column that no data row reaches stays int.
            Types = new Type[MaxRowCells];
            for (int i = 0; i < MaxRowCells; i++)
            {
                Types[i] = typeof(int);
            }

            for (int r = 0; r < InputData.Count; r++)
            {
                int maxCell = Math.Min(InputData[r].Length, MaxRowCells);
                for (int c = 0; c < maxCell; c++)
                {
                    int intValue;
                    double doubleValue;
                    if (!int.TryParse(InputData[r][c], out intValue))
                    {
                        // test if the value is double or string
                        InputData[r][c] = InputData[r][c].Replace(this.DecimalSeperator, '.');
                        if (!double.TryParse(InputData[r][c], NumberStyles.Float, CultureInfo.InvariantCulture, out doubleValue))
                        {
                            Types[c] = typeof(string);
                        }
                        else if(Types[c] == typeof(int))
                        {
                            Types[c] = typeof(double);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Converts all of InputData, not just the table's extent; table cells are used where they
        /// exist and raw InputData cells fill in the rest.
        /// </summary>
        public void PrepareData(DataTable table)
        {
            int maxCols = this.Fields.Count;
            int maxRows = this.InputData.Count;
            int dataCols = table.Columns.Count;
            int dataRows = table.Rows.Count;
            double[][] data = new double[maxCols][];
            // DataInfo is a struct, so GetValue's ColumsDataInfo[c].X++ updates the array element
            // in place; each call starts from new, zeroed tallies.
            ColumsDataInfo = new DataInfo[maxCols];

            for (int i = 0; i < maxCols; i++)
            {
                data[i] = new double[maxRows];
                ColumsDataInfo[i] = new DataInfo();
                ColumsDataInfo[i].NonNumericIndex = new HashSet<int>();
            }

            for (int r = 0; r < maxRows; r++)
            {
                for (int c = 0; c < MaxRowCells; c++)
                {
                    if (r < dataRows && c < dataCols)
                    {
                        // ToString of DBNull is empty, so short rows in the table are handled as
                        // empty values. Numbers are written with a point, as GetValue reads them,
                        // whatever the machine's culture.
                        data[c][r] = GetValue(Convert.ToString(table.Rows[r][c], CultureInfo.InvariantCulture).Trim(), r, c);                        
                    }
                    else
                    {
                        // Raw cells are not trimmed, so a lone space counts as non-numeric here,
                        // while the table path trims it to empty.
                        data[c][r] = GetValue(c < InputData[r].Length ? InputData[r][c] : string.Empty, r, c);
                    }
                }
            }
            this.MaxRows = maxRows;
            this.Data = data;
        }

        /// <summary>
        /// Turns one cell into a double and updates column c's tallies; NonNumericIndex records
        /// skipped rows for both empty and non-numeric cells.
        /// </summary>
        private double GetValue(string value, int r, int c)
        {
            double doubleValue;
            if (value == string.Empty)
            {
                if (SkipEmpty)
                {
                    doubleValue = double.NaN;
                    ColumsDataInfo[c].NonNumericIndex.Add(r);
                }
                else
                {
                    doubleValue = ReplaceEmpty;
                }
                ColumsDataInfo[c].EmptyValues++;
            }
            else
            {
                value = value.Replace(this.DecimalSeperator, '.');
                // NumberStyles.Any also accepts thousands separators and exponents, so with '.' as
                // the decimal separator "1,234" reads as 1234.
                if (double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out doubleValue))
                {
                    ColumsDataInfo[c].NumericalValues++;
                }
                else
                {
                    if (SkipNonNumeric)
                    {
                        doubleValue = double.NaN;
                        ColumsDataInfo[c].NonNumericIndex.Add(r);
                    }
                    else
                    {
                        doubleValue = ReplaceNonNumeric;
                    }
                    ColumsDataInfo[c].NonNumericValues++;
                }
            }

            // Runs after the replacements above, so with ReplaceEmpty 0 and ReplaceZero 0.5 an
            // empty cell becomes 0.5; NaN never equals 0, so skipped cells stay NaN.
            if (ReplaceZero != 0.0 && doubleValue == 0.0)
            {
                doubleValue = ReplaceZero;
            }

            return doubleValue;
        }

        private static string GetColumnName(int c, int count)
        {
            // With count 26: c 0 gives "A", 25 gives "Z", 26 gives "A1" and 53 gives "B2".
            int i = c / count;
            int j = c % count;
            string number = string.Empty;
            if (i > 0)
            {
                number = i.ToString();
            }
            return string.Format("{0}{1}", columnsIndices[j], number);
        }

        /// <summary>
        /// Parses with the current culture; text that does not parse, null included, sets the
        /// replacement to 0.
        /// </summary>
        internal void SetEmptyBehavior(bool skip, string replaceValue)
        {
            SkipEmpty = skip;

            double tmp;
            if (double.TryParse(replaceValue, out tmp))
            {
                ReplaceEmpty = tmp;
            }
            else
            {
                ReplaceEmpty = 0.0;
            }

        }

        internal void SetNonNumericBehavior(bool skip, string replaceValue)
        {
            SkipNonNumeric = skip;

            double tmp;
            if (double.TryParse(replaceValue, out tmp))
            {
                ReplaceNonNumeric = tmp;
            }
            else
            {
                ReplaceNonNumeric = 0.0;
            }

        }

        /// <summary>
        /// Zero or unparseable input stores 0.0, which GetValue reads as no zero replacement.
        /// </summary>
        internal void SetZeroReplacement(string replaceValue)
        {
            double value = 0.0;
            if (double.TryParse(replaceValue, out value) && value != 0.0)
            {
                this.ReplaceZero = value;
            }
            else
            {
                this.ReplaceZero = 0.0;
            }
        }

        /// <summary>
        /// Unparseable input leaves SamplesCount unchanged.
        /// </summary>
        internal void SetSamplesCount(string value)
        {
            int tmp = 0;
            if (int.TryParse(value, out tmp))
            {
                this.SamplesCount = tmp;
            }
        }

        /// <summary>
        /// With no marked rows this returns the Data array itself; otherwise a new array without
        /// the NaN values.
        /// </summary>
        internal double[] GetColum(int column)
        {
            if (this.ColumsDataInfo[column].NonNumericIndex.Count > 0)
            {
                return this.Data[column].Where(t => !double.IsNaN(t)).ToArray();
            }
            return this.Data[column];
        }

        /// <summary>
        /// Keeps a row only when none of the requested columns marked it as skipped, so the arrays
        /// stay aligned. Example: asking for columns 0 and 2 when column 2 skipped row 5 drops row
        /// 5 from both.
        /// </summary>
        internal double[][] GetColums(params int[] columns)
        {
            List<double>[] columnList = new List<double>[columns.Length];
            for (int i = 0; i < columnList.Length; i++)
            {
                columnList[i] = new List<double>();
            }

            for (int r = 0; r < this.MaxRows; r++)
            {
                bool isNaN = false;
                for (int c = 0; c < columns.Length; c++)
                {
                    isNaN = isNaN || this.ColumsDataInfo[columns[c]].NonNumericIndex.Contains(r);
                }

                if (!isNaN)
                {
                    for (int i = 0; i < columnList.Length; i++)
                    {
                        columnList[i].Add(this.Data[columns[i]][r]);
                    }
                }
            }

            double[][] result = new double[columnList.Length][];
            for (int i = 0; i < columnList.Length; i++)
            {
                result[i] = columnList[i].ToArray();
            }

            return result;
        }

        /// <summary>
        /// Returns Data itself, column-major, with NaN left in skipped cells.
        /// </summary>
        internal double[][] GetMatrix()
        {
            return this.Data;
        }
    }
}
