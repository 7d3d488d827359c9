using System;

namespace easystat
{
    class NumUtils
    {

        /// <summary>
        /// Returns true when double.Parse accepts the text under the current culture. Null, empty
        /// or non-numeric text returns false.
        /// </summary>
        public static Boolean isNumber(String numStr) {
            try {
                double.Parse(numStr);
                return true;
            } catch (Exception e) { 
                Console.WriteLine(e.Message);
            }
            return false;
        }

        /// <summary>
        /// Compares two fields by value when both are numbers, and as text otherwise: below zero
        /// when a comes first, above zero when b does.
        /// </summary>
        public static int compare(String a, String b) {
            if (isNumber(a) && isNumber(b)) {
                double x = double.Parse(a);
                double y = double.Parse(b);
                return x < y ? -1 : x > y ? 1 : 0;
            }
            return a.CompareTo(b);
        }
    }
}
