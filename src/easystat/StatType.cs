/*
 * Statistic names that serve both as combo box text and as the values stored and compared per
 * column.
 */
namespace easystat
{
    class StatType
    {
        public static string sum = "summation";
        public static string count = "count";
        public static string distinctCount = "distinct count";
        public static string avg = "average";
        public static string min= "minimum";
        public static string max = "maximum";
    }
}
