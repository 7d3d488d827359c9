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
    }
}
