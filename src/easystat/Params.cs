/*
 * Static settings shared across the form: separator, header flag, file path, and stat flag and
 * type lists indexed by column.
 */
using System;
using System.Collections.Generic;

namespace easystat
{
    class Params
    {
        public static string columnSeparator = ",";
        public static Boolean fileHeader = true;
        public static List<Boolean> columnIsstat = new List<Boolean>();
        public static List<String> columnStattype = new List<String>();
        public static String fileLocation;
    }
}
