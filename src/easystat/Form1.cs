/*
 * Lets the user pick a delimited file, mark which columns are counted, choose a statistic for
 * each, and save per-group results as CSV. buildColumns fills the shared Params lists, one entry
 * per column, from the file's first two lines. The check box and combo box handlers then update
 * those lists through the column index kept in each control's Tag. The save handler groups data
 * lines by the values of unmarked columns and accumulates stats in one Hashtable per group, plus a
 * second table of row counts for averages. It then writes a header from getStatHeader and one line
 * per group.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace easystat
{
    public partial class Form1 : Form
    {
        public Form1()
        {
            InitializeComponent();

        }

        private void fileLocation_Changed(object sender, FileSystemEventArgs e)
        {
      
        }

        /// <summary>
        /// buildColumns runs even when the dialog is cancelled, so it rebuilds from the previous
        /// location, or from empty lines when no file was ever chosen.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            OpenFileDialog op = new OpenFileDialog();
            op.Title = "open your statistics data file.";
            if (op.ShowDialog(this) == DialogResult.OK)
            {
                Params.fileLocation = op.FileName;
                fileLocationTbox.Text = op.FileName;
            }
            Console.WriteLine(Params.fileLocation);
            buildColumns();
        }

        /// <summary>
        /// Rebuilds the table and both Params lists from scratch. The second line decides which
        /// columns start counted, since a numeric field means counted. The first line decides how
        /// many rows and labels appear. With separator ',', a second line 'a,3,x' gives flags
        /// [false,true,false] and types [sum,sum,sum].
        /// </summary>
        public void buildColumns()
        {
            columnTable.Controls.Clear();
            columnTable.RowCount = 0;
            columnTable.RowStyles.Clear();
            // The lists are cleared so their indices match the current file, which drops any
            // earlier choices.
            Params.columnIsstat.Clear();
            Params.columnStattype.Clear();

            char[] separators = Params.columnSeparator.ToCharArray();

            string dataLine = FileUtil.getSecondLine(Params.fileLocation);
            string[] secondLine = dataLine.Split(separators);
            int i = 0;
            foreach (string datastr in secondLine)
            {
                // Only one line is tested; with a header present it is the first data row.
                if (NumUtils.isNumber(datastr)) {
                    Params.columnIsstat.Add(true);
                } 
                else {
                    Params.columnIsstat.Add(false);
                }
                // Every column gets sum, marked or not, so the types list always has one entry per
                // flag.
                Params.columnStattype.Add(StatType.sum);
                i++;
            }
            string firstLine = FileUtil.getFirstLine(Params.fileLocation);
            string[] columnNames = firstLine.Split(separators);
            for (int j=0;j< columnNames.Length;j++) {
                string lableStr = "column:";
                // Without a header the first line is data, so labels fall back to 1-based
                // positions such as column:1, column:2.
                if (Params.fileHeader) {
                    string columnName = columnNames[j];
                    lableStr = lableStr + columnName;
                } else{
                    lableStr = lableStr+ (j+1);
                }
                Label textLable = new Label();
                textLable.Text = lableStr;
                columnTable.Controls.Add(textLable,0,j);
                CheckBox isStatCB = new CheckBox();
                isStatCB.Checked = false;
                isStatCB.Text = "counted";
                // The row index in Tag lets the handler find both the matching flag and the type
                // cell in this row.
                isStatCB.Tag = j;
                // The handler is attached before Checked is set below, so auto-checking a numeric
                // column fires it and adds the type combo box.
                isStatCB.CheckedChanged += new EventHandler(IsStatCB_CheckStateChanged);
                // The first line may split into more fields than the second; rows past the end of
                // the flags list stay unchecked.
                if ((j + 1) <= Params.columnIsstat.Count) { 
                    if (Params.columnIsstat[j])
                    {
                        isStatCB.Checked = true;
                    }
                }
                columnTable.Controls.Add(isStatCB, 1, j);
            }

        }

        /// <summary>
        /// Keeps the flag for the box's row in step with its state. Checking adds a type combo box
        /// at cell (2,row) and unchecking removes it.
        /// </summary>
        private void IsStatCB_CheckStateChanged(Object sender, EventArgs e) {
           
            CheckBox cb =(CheckBox) sender;
            int columnIndex= (int)cb.Tag;
            if (cb.CheckState.ToString() == CheckState.Checked.ToString())
            {
                ComboBox combox = new ComboBox();
                combox.Tag = columnIndex;
                combox.Items.Add(StatType.sum);
                combox.Items.Add(StatType.count);
                combox.Items.Add(StatType.distinctCount);
                combox.Items.Add(StatType.avg);
                combox.Items.Add(StatType.min);
                combox.Items.Add(StatType.max);
                // The handler is attached before the index is set, so the stored type becomes the
                // sum that the box shows, also when the column is checked again.
                combox.SelectedIndexChanged+=new EventHandler(StatType_SelectedIndexChanged);
                combox.SelectedIndex = 0;
                columnTable.Controls.Add(combox, 2, columnIndex);
                Params.columnIsstat[columnIndex] = true;
            } else { 
                // Removes whatever control sits in the type cell of this row.
                Control c = columnTable.GetControlFromPosition(2,columnIndex);
                columnTable.Controls.Remove(c);
                Params.columnIsstat[columnIndex] = false;
            }
        }

        /// <summary>
        /// Stores the chosen text, one of the StatType strings, under the column index held in the
        /// box's Tag.
        /// </summary>
        private void StatType_SelectedIndexChanged(object sender, EventArgs e) {
            ComboBox combox = (ComboBox) sender;
            string type = (string) combox.SelectedItem;
            int index = (int) combox.Tag;
            Params.columnStattype[index] = type;
        }

        private void button2_Click(object sender, EventArgs e)
        {
            // Only shows a hint; the form reads delimited text, so a workbook has to be saved as
            // CSV first.
            MessageBox.Show("please save to csv file in excel.");
        }

        /// <summary>
        /// Changing the header flag rebuilds every row, so counted flags and chosen types go back
        /// to their defaults.
        /// </summary>
        private void fileHeaderCb_CheckedChanged(object sender, EventArgs e)
        {
            Params.fileHeader = fileHeaderCb.Checked;
            Console.WriteLine(Params.fileHeader);
            buildColumns();
        }

        /// <summary>
        /// Reads the whole file, groups data lines by their unmarked-column values and keeps one
        /// Hashtable per group, keyed by column index. statResult2 keeps per-group row counts for
        /// averages. The loops index fields and flags by the same position, so each data line is
        /// expected to split into as many fields as columnIsstat has entries.
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {
            Hashtable statResult = new Hashtable();
            Hashtable statResult2 = new Hashtable();
            // Without a chosen file nothing is read or written.
            if (Params.fileLocation == null) { 
                return;
            }
            // The reader stays open through the whole export and is closed by the outer finally.
            var sr = new StreamReader(Params.fileLocation);
            try
            {
                String line="";
                int index = 0;
                while ((line = sr.ReadLine()) != null)
                {
                    index++;
                    //read the header first,ignore
                    if (Params.fileHeader == true && index == 1)
                    {
                        //pass
                    }
                    else { 
                        //make the line key
                        char[] separators = Params.columnSeparator.ToCharArray();
                        string[] datas = line.Split(separators);
                        string lineKey = "";
                        for (int i = 0; i < datas.Length; i++)
                        {
                            // Unmarked columns form the group key, each value followed by a comma.
                            // With only column 1 counted, 'a,3,x' gives the key 'a,x,'.
                            if (Params.columnIsstat[i] == false)
                            {
                                lineKey = lineKey + datas[i] + ",";
                            }
                        }
                        Console.WriteLine(lineKey);
                        // Walks every column position once per line, for key columns as well as
                        // counted ones.
                        for (int i = 0; i < Params.columnIsstat.Count; i++)
                        {
                            string statType = Params.columnStattype[i];
                            // For a new key only column 0 takes the init branch, which creates and
                            // registers the group. Columns 1 onward then find the key and start
                            // their entries through the 'not yet present' branches below.
                            if (statResult.Contains(lineKey))
                            {   // exisit line key in hashtable
                                if (Params.columnIsstat[i])
                                { //the column need to stat
                                    Hashtable lineStat = (Hashtable)statResult[lineKey];
                                    Hashtable lineStat2 = (Hashtable)statResult2[lineKey];
                                    if (StatType.sum.Equals(statType))
                                    {
                                        // Counted fields are parsed as double, so a non-numeric
                                        // value throws here and the save stops after the reader is
                                        // closed.
                                        double sum = double.Parse(datas[i]);
                                        if (lineStat.Contains(i) != true)
                                        {
                                            lineStat.Add(i, sum);
                                        }
                                        else
                                        {
                                            // The stored value may be the text from the init
                                            // branch or a double, so it is reparsed from its
                                            // string form.
                                            sum = double.Parse(lineStat[i].ToString()) + sum;
                                            lineStat[i] = sum;
                                        }
                                    }
                                    else if (StatType.count.Equals(statType))
                                    {
                                        if (lineStat.Contains(i) != true)
                                        {
                                            // Starts at 1 for the row that creates the entry; each
                                            // later row adds 1, so three rows give 3.
                                            lineStat.Add(i, 1);
                                        }
                                        else
                                        {
                                            long count = long.Parse(lineStat[i].ToString()) + 1;
                                            lineStat[i] = count;
                                        }
                                    }
                                    else if (StatType.min.Equals(statType))
                                    {
                                        // Minimum and maximum keep the raw field text, so the
                                        // output shows the winning value exactly as it appeared in
                                        // the file.
                                        string min = datas[i];
                                        if (lineStat.Contains(i) != true)
                                        {
                                            lineStat.Add(i, min);
                                        }
                                        else
                                        {
                                            string hashMin = lineStat[i].ToString();
                                            // Numbers are compared by value, so 10 is not below 9.
                                            if (NumUtils.compare(min, hashMin) < 0) {
                                                lineStat[i] = min;
                                            }
                                        }
                                    }
                                    else if (StatType.max.Equals(statType))
                                    {
                                        string max = datas[i];
                                        if (lineStat.Contains(i) != true)
                                        {
                                            lineStat.Add(i, max);
                                        }
                                        else
                                        {
                                            string hashMax = lineStat[i].ToString();
                                            if (NumUtils.compare(max, hashMax) > 0)
                                            {
                                                lineStat[i] = max;
                                            }
                                        }
                                    }
                                    else if (StatType.avg.Equals(statType))
                                    {
                                        // The running total goes here and the row count into
                                        // statResult2; the output divides them, so 2 and 4 give 6
                                        // / 2 = 3.
                                        double avg = double.Parse(datas[i]);
                                        if (lineStat.Contains(i) != true)
                                        {
                                            lineStat.Add(i, avg);
                                        }
                                        else
                                        {
                                            avg = double.Parse(lineStat[i].ToString()) + avg;
                                            lineStat[i] = avg;
                                        }
                                        if (lineStat2.Contains(i) != true)
                                        {
                                            lineStat2.Add(i, 1);
                                        }
                                        else
                                        {
                                            long count = long.Parse(lineStat2[i].ToString()) + 1;
                                            lineStat2[i] = count;
                                        }
                                    }
                                    else if (StatType.distinctCount.Equals(statType))
                                    {
                                        string value = datas[i];

                                        if (lineStat.Contains(i) != true)
                                        {
                                            // The group keeps a set of the distinct texts seen,
                                            // and only its size is written out. Values are
                                            // compared as exact strings, so '1' and '1.0' count as
                                            // two.
                                            HashSet<string> hashSet = new HashSet<string>();
                                            if (!hashSet.Contains(value)) { 
                                                hashSet.Add(value);
                                            }
                                            lineStat.Add(i, hashSet);
                                        }
                                        else
                                        {
                                            HashSet<string> hashSet = (HashSet<string>) lineStat[i];
                                            if (!hashSet.Contains(value))
                                            {
                                                hashSet.Add(value);
                                            }
                                        }
                                    }

                                }

                            } else {// not exisit line key in hashtable
                                    // init 
                                string data = datas[i];
                                // Fresh tables for the new group; ht2 stays empty unless the
                                // column is averaged.
                                Hashtable ht = new Hashtable();
                                Hashtable ht2 = new Hashtable();
                                if (Params.columnIsstat[i] == false) {
                                    // An unmarked column is part of the key and holds no stat.
                                } else if (StatType.count.Equals(statType)) {
                                    ht.Add(i, 1);
                                } else if (StatType.avg.Equals(statType)){
                                    // Kept as text and parsed when the next row adds to it or when
                                    // the average is printed.
                                    ht.Add(i, data);
                                    ht2.Add(i, 1);
                                } else if (StatType.distinctCount.Equals(statType))
                                {
                                    HashSet<string> hs = new HashSet<string>();
                                    hs.Add(data);
                                    ht.Add(i, hs);
                                }
                                else{
                                    // Sum, minimum and maximum all start from the raw field text.
                                    ht.Add(i, data);
                                }
                                // Both tables get the key together, which the existing-key branch
                                // relies on when it fetches the count table.
                                statResult.Add(lineKey, ht);
                                statResult2.Add(lineKey, ht2);
                            }
                        }
                    }
                }
                // Console dump in the Hashtable's own order, writing index:value pairs for each
                // group.
                foreach (DictionaryEntry de in statResult) {
                    string k = de.Key.ToString();
                    Hashtable v = (Hashtable)de.Value;
                    string statResultStr = "";
                    foreach (object v2 in v.Keys)
                    {
                        // A HashSet value marks a distinct count, which is reported by its size.
                        if (v[v2].GetType().IsAssignableFrom(typeof(HashSet<string>)))
                        {
                            HashSet<string> hs = (HashSet<String>)v[v2];
                            statResultStr = statResultStr + v2 + ":" + hs.Count + ",";
                        }
                        else {
                            int i = (int)v2;
                            string statType = Params.columnStattype[i];
                            if (StatType.avg.Equals(statType))
                            {
                                Hashtable v2_count = (Hashtable)statResult2[k];
                                // An average is printed only when a row count was recorded for
                                // that column.
                                if (v2_count != null && v2_count.Count > 0 && v2_count.Contains(v2))
                                {
                                    double sum = double.Parse(v[v2].ToString());
                                    long count = long.Parse(v2_count[v2].ToString());
                                    statResultStr = statResultStr + v2 + ":" + sum / count + ",";
                                }
                            }
                            else
                            {
                                statResultStr = statResultStr + v2 + ":" + v[v2] + ",";
                            }
                        }
                        
                    }
                    Console.WriteLine("statResult=" + k + statResultStr);
                }
                //export stat file.
                SaveFileDialog op2 = new SaveFileDialog();
                op2.RestoreDirectory = true;
                op2.Title = "select the statistics result file.";
                op2.Filter = "csv files(*.csv)|";
                // Cancelling here skips the export; the console dump has already run.
                if (op2.ShowDialog() == DialogResult.OK)
                {
                    string exportFileLocation = op2.FileName;
                    // The extension is added unless the name already ends in it.
                    if (!exportFileLocation.EndsWith(".csv", StringComparison.OrdinalIgnoreCase)) {
                        exportFileLocation = exportFileLocation + ".csv";
                    }
                    Console.WriteLine(exportFileLocation);
                    //export stat data
                    FileStream fs = new FileStream(exportFileLocation, FileMode.Create);
                    // The FileStream above truncates any existing file; writer and stream are both
                    // closed in the finally below.
                    StreamWriter sw = new StreamWriter(fs);
                    try { 
                        //write header
                        string header = getStatHeader(statResult,statResult2);
                        // Lines end with a bare newline character.
                        sw.Write(header + "\n");
                        // The header and every data line list the stored columns in index
                        // order, so they line up when every group yields the same indices. A
                        // Hashtable's own key order can change when a value is replaced.
                        foreach (DictionaryEntry de in statResult)
                        {
                            string k = de.Key.ToString();
                            Hashtable v = (Hashtable)de.Value;
                            string statResultStr = "";
                            foreach (int v2 in v.Keys.Cast<int>().OrderBy(x => x))
                            {
                                if (v[v2].GetType().IsAssignableFrom(typeof(HashSet<string>)))
                                {
                                    HashSet<string> hs = (HashSet<String>)v[v2];
                                    statResultStr = statResultStr + hs.Count + ",";
                                }
                                else {
                                    string statType = Params.columnStattype[v2];
                                    if (StatType.avg.Equals(statType))
                                    {
                                        Hashtable v2_count = (Hashtable)statResult2[k];
                                        if (v2_count != null && v2_count.Count > 0 && v2_count.Contains(v2))
                                        {
                                            double sum = double.Parse(v[v2].ToString());
                                            long count = long.Parse(v2_count[v2].ToString());
                                            statResultStr = statResultStr + sum / count + ",";
                                        }
                                    }
                                    else
                                    {
                                        statResultStr = statResultStr + v[v2] + ",";
                                    }
                                }
                                
                            }
                            // The key already ends with a comma, so it joins the stats directly.
                            // Each output line ends with a trailing comma, as in 'a,x,12,'.
                            sw.Write(k + statResultStr + "\n");
                        }
                    }
                    finally
                    {
                        sw.Close();
                        fs.Close();
                    }
                    MessageBox.Show("stat result save success to filepath "+ exportFileLocation);
                }
               
            }
            finally
            {
                sr.Close();
            }
        }

        /// <summary>
        /// Builds the output header from the names of unmarked columns in file order, then the
        /// names of the stat columns in one group, sorted by index. Names come from the first line
        /// even when fileHeader is false, so then the first data row supplies them.
        /// </summary>
        public String getStatHeader(Hashtable statResult, Hashtable statResult2) { 
            string firstLine = FileUtil.getFirstLine(Params.fileLocation);
            char[] separators = Params.columnSeparator.ToCharArray();
            string[] headers = firstLine.Split(separators);
            
            string exportFileHeader = "";
            for (int i = 0; i < Params.columnIsstat.Count; i++)
            {
                if (Params.columnIsstat[i] == false) { 
                    exportFileHeader = exportFileHeader + headers[i] + ",";
                }
            }
            Hashtable statTypes = null;
            // Only the first group is read for the stat column names.
            foreach (DictionaryEntry sst in statResult)
            {
                statTypes = (Hashtable) sst.Value;
                break;
            }
            if (statTypes != null) {
                foreach (int key in statTypes.Keys.Cast<int>().OrderBy(x => x))
                {
                    exportFileHeader = exportFileHeader + headers[key] + ",";
                }
            }
            else {
                // Reached only when statResult has no entries.
                foreach (DictionaryEntry sst in statResult2)
                {
                    statTypes = (Hashtable)sst.Value;
                    break;
                }
                if (statTypes != null)
                {
                    foreach (int key in statTypes.Keys)
                    {
                        exportFileHeader = exportFileHeader + headers[key] + ",";
                    }
                }
            }
            
            // The header also ends with a trailing comma, like the data lines.
            return exportFileHeader;

        }

        private void columnTable_Paint(object sender, PaintEventArgs e)
        {

        }
    }
}
