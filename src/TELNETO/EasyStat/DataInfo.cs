/*
 * Per-column cell tallies filled by FileControl.GetValue, plus the rows it turned into NaN.
 */
using System.Collections.Generic;

namespace TELNETO.EasyStat
{
    public struct DataInfo
    {
        public int NumericalValues { get; set; }
        public int EmptyValues { get; set; }
        public int NonNumericValues { get; set; }
        public HashSet<int> NonNumericIndex { get; set; }
    }
}
