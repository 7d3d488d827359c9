/*
 * Reads the first or second line of a text file, for building the column rows and the output
 * header. Both helpers return an empty string when the path is null or the file has too few lines.
 * Each closes its reader in finally, also when it returns from inside the read loop.
 */
using System;
using System.Windows.Forms;
using System.IO;
using static System.Net.Mime.MediaTypeNames;

namespace easystat
{
    class FileUtil
    {
        
        public static String getFirstLine(String filepath)
        {
            if (filepath == null)
            {
                return "";
            }
            var sr = new StreamReader(filepath);
            try
            {
                String line;
                while ((line = sr.ReadLine()) != null)
                {
                    return line;
                }
            }
            finally
            {
                sr.Close();
            }
            return "";
        }

        public static String getSecondLine(String filepath)
        {
            if (filepath == null)
            {
                return "";
            }
            var sr = new StreamReader(filepath);
            try
            {
                String line;
                // Lines are counted from 1, so the second ReadLine result is the one returned.
                int index = 1;
                while ((line = sr.ReadLine()) != null)
                {
                    if (index == 2) { 
                        return line;
                    }
                    index++;
                }
            }
            finally
            {
                sr.Close();
            }
            return "";
        }


    }
}
