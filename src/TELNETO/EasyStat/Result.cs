/*
 * Holds a captioned block of doubles tagged with an integer field, stored in a 2D array whose
 * first dimension counts columns and whose second counts rows, as Rows and Columns read it. The
 * constructors build that array from a scalar, a 1D array or a 2D array, and AddRow grows a
 * single-column result by one row through ResizeArray.
 */
using System;
using System.Linq;

namespace TELNETO.EasyStat
{
    public class Result
    {
        // Creates a new single cell Result using a double value
        public Result(string rowCaption, string columnCaption, int field, double value)
        {
            this.RowCaption = rowCaption;
            this.ColumCaption = columnCaption;
            this.Field = field;

            // A 1x1 array, so Rows and Columns both return 1.
            this.Data = new double[1, 1];
            this.Data[0,0] = value;
        }

        // Creates a new Result using a single dimension double array
        public Result(string rowCaption, string columnCaption, int field, double[] values, bool column = true)
        {
            this.RowCaption = rowCaption;
            this.ColumCaption = columnCaption;
            this.Field = field;

            // With column true, three values become Data[1, 3], one column of three rows;
            // otherwise Data[3, 1], three columns in one row.
            if (column)
            {
                this.Data = new double[1, values.Length];

                for (int i = 0; i < values.Length; i++)
                {
                    this.Data[0, i] = values[i];
                }
            }
            else
            {
                this.Data = new double[values.Length, 1];

                for (int i = 0; i < values.Length; i++)
                {
                    this.Data[i, 0] = values[i];
                }
            }
        }

        // Creates a new Result using a previously created double array, transposing it if needed
        public Result(string rowCaption, string columnCaption, int field, double[,] values, bool transposition = true)
        {
            this.RowCaption = rowCaption;
            this.ColumCaption = columnCaption;
            this.Field = field;

			// When transposition is true the caller's array reference is stored as is, so later
			// changes to it show through Data; otherwise a swapped copy is built, turning [2, 3]
			// into [3, 2].
			if (transposition)
			{
				this.Data = values;
			}
			else
			{
				this.Data = new double[values.GetLength(1), values.GetLength(0)];

				for (int c = 0; c < values.GetLength(1); c++)
				{
					for (int r = 0; r < values.GetLength(0); r++)
					{
						this.Data[c, r] = values[r, c];
					}
				}
			}

        }

        public void AddRow(double value)
        {
            // Dimension 0 counts columns, so only a result with at most one column passes.
            if (this.Data.GetLength(0) > 1)
                throw new ArgumentException(string.Format("Cannot add a single cell row to the result with more than one column."));

            // The copy keeps every existing value because the target is equal along dimension 0
            // and one larger along dimension 1.
            this.Data = ResizeArray(this.Data, this.Data.GetLength(0), this.Data.GetLength(1) + 1);
            // Data[1, 3] becomes Data[1, 4], and the value lands in the new last cell Data[0, 3].
            this.Data[0, this.Data.GetLength(1) - 1] = value;

        }
        public int Field { get; set; }
        public string RowCaption { get; set; }
        public string ColumCaption { get; set; }
        public double[,] Data { get; set; }
        public int Rows { get { return Data.GetLength(1); } }
        public int Columns { get { return Data.GetLength(0); } }

        // Resizes a 2D matrix keeping the previous elements
        private static T[,] ResizeArray<T>(T[,] original, int rows, int columns)
        {
            // Only the overlap of both sizes is copied, so growing leaves new cells at default(T)
            // and shrinking drops values beyond the new bounds.
            var newArray = new T[rows, columns];

            int minRows = Math.Min(rows, original.GetLength(0));
            int minCols = Math.Min(columns, original.GetLength(1));

            for (int i = 0; i < minRows; i++)
            {
                for (int j = 0; j < minCols; j++)
                {
                    newArray[i, j] = original[i, j];
                }
            }

            return newArray;
        }
    }
}
