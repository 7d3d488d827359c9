/*
 * Loads a delimited text file into a grid, lets the user add rows of statistical functions,
 * computes them and shows or exports the results table. ReadInput picks or builds a FileControl
 * parser, fills the source table and the field dictionary, then refreshes every function row's
 * field choices. Calculate passes the options-tab settings to that parser, validates the function
 * rows, collects their Result blocks and lays them out in one DataTable keyed by column and row
 * caption. SetWidths and SetHeights place the sizable controls from the form's size on
 * construction, on resize and whenever a function row is added or removed. WriteCSV exports the
 * last table Calculate built.
 */
namespace TELNETO.EasyStat
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Windows.Forms;

    public class EasyStatForm : Form
    {
        /// <summary>
        /// Vertical step in pixels per function row; the add link moves by it and the source grid
        /// shrinks by it for each row beyond the first.
        /// </summary>
        private const int functionRowHeight = 25;
        /// <summary>
        /// Passed to each new FunctionControlRow as its top position.
        /// </summary>
        private const int functionTopMargin = 490;
        /// <summary>
        /// Default column and row limits for the source view; they are restored into the option
        /// boxes whenever those boxes hold no integer, and viewColums is also the second argument
        /// to AnalyseFile during detection.
        /// </summary>
        private const int viewColums = 100;
        private const int viewRows = 1000;
        /// <summary>
        /// Code page used to encode the exported CSV.
        /// </summary>
        private const int WIN_1252_CP = 1252;

        private IContainer components;
        private TextBox InputFileTextBox;
        private OpenFileDialog OpenInputFileDialog;
        private Button inputFilebutton;
        private DataGridView Data;
        private LinkLabel AddLinkLabel;
        private TabControl mainTabControl;
        private TabPage inputTab;
        private TabPage outputTab;
        private DataGridView ResultsGridView;
        private Button clearDataButton;
        private Button refreshButton;
        private Label fileLabel;
        private Button exportCSVButton;
        private Button exportExcelbutton;
        private SaveFileDialog saveCSVFileDialog;
        private Button calculateButton;
        private TabPage optionsTab;
        private Label sourceDataViewRowsLabel;
        private TextBox sourceDataViewRowsTextBox;
        private Label sourceDataViewColumnsLabel;
        private TextBox sourceDataViewColumnsTextBox;
        private Label sourceDataViewLabel;
        private CheckBox autoCheckBox;
        private Label HeaderRowsLabel;
        private TextBox DecimalSeparatorTextBox;
        private Label HeaderLabel;
        private TextBox FieldSeparatorTextBox;
        private TextBox HeaderTextBox;
        private Label FieldSeparatorLabel;
        private Label DecimalSeparatorLabel;
        private Label emptyValuesLabel;
        private Panel panel2;
        private TextBox nonnumericValuesReplacementTextBox;
        private RadioButton nonnumericValuesReplaceRadioButton;
        private RadioButton nonnumericValuesSkipRadioButton;
        private Label nonnumericValueslabel;
        private Panel panel1;
        private TextBox emptyValuesReplacementTextBox;
        private RadioButton emptyvaluesReplaceRadioButton;
        private RadioButton emptyValuesSkipRadioButton;
        private TextBox ZeroReplaceTextBox;
        private Label label1;
        private TextBox SamplesCountTextBox;
        private Label label2;

        private readonly char[] indexSplit = new char[] { '~' };
        /// <summary>
        /// Kept equal to functionRows.Count by the add, remove and clear handlers; SetHeights uses
        /// it for its layout offsets.
        /// </summary>
        private int functionRowsCount;
        private List<FunctionControlRow> functionRows;
        /// <summary>
        /// One delegate instance handed to every row, so each row's remove link ends up in
        /// removeLinkLabel_LinkClicked.
        /// </summary>
        private LinkLabelLinkClickedEventHandler removeEventHandler;
        /// <summary>
        /// Maps each Function value to its Czech display name; it is built before any row exists
        /// and passed to each new row.
        /// </summary>
        private Dictionary<Function, string> functions;
        private string fileName;
        /// <summary>
        /// Parser chosen by the last ReadInput; it stays null until a file is read, and Calculate
        /// does nothing while it is null.
        /// </summary>
        private FileControl fileControl;
        /// <summary>
        /// The same instance is passed to every new row; ReadInput clears and refills it in place
        /// rather than assigning a new dictionary.
        /// </summary>
        private Dictionary<int, string> fields;

        // source datatable
        private DataTable table;
        // result datatable
        private DataTable resultTable;

        public EasyStatForm()
        {
            // Mono's auto-scaling raises Resize inside InitializeComponent, and its handler walks
            // functionRows, so the list exists first.
            this.functionRows = new List<FunctionControlRow>();
            InitializeComponent();
            this.functionRowsCount = 0;
            this.removeEventHandler = new LinkLabelLinkClickedEventHandler(this.removeLinkLabel_LinkClicked);
            this.fields = new Dictionary<int, string>();

            // The constants overwrite the designer's text, so the defaults live in one place.
            this.sourceDataViewColumnsTextBox.Text = viewColums.ToString();
            this.sourceDataViewRowsTextBox.Text = viewRows.ToString();

            // Called with null arguments because neither handler reads its parameters; this makes
            // the replacement boxes' Enabled state match the initial radio selection.
            this.emptyValuesRadioButton_CheckedChanged(null, null);
            this.nonnumericValuesRadioButton_CheckedChanged(null, null);

            // FunctionsDefinition must run before any row can be added, since rows receive the
            // functions dictionary.
            this.FunctionsDefinition();
            this.SetWidths();
            this.SetHeights();
        }

        /// <summary>
        /// Header row count typed in manual mode; empty or non-integer text gives 0.
        /// </summary>
        public int HeaderRowsCount
        {
            get
            {
                int result;
                if (int.TryParse(this.HeaderTextBox.Text, out result))
                {
                    return result;
                }
                return 0;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the input, results and options tabs and wires their event handlers; SetWidths and
        /// SetHeights later override the positions and sizes given here for the controls that
        /// follow the form's size.
        /// </summary>
        private void InitializeComponent()
        {
            this.InputFileTextBox = new TextBox();
            this.OpenInputFileDialog = new OpenFileDialog();
            this.inputFilebutton = new Button();
            this.Data = new DataGridView();
            this.AddLinkLabel = new LinkLabel();
            this.mainTabControl = new TabControl();
            this.inputTab = new TabPage();
            this.calculateButton = new Button();
            this.fileLabel = new Label();
            this.refreshButton = new Button();
            this.clearDataButton = new Button();
            this.outputTab = new TabPage();
            this.exportExcelbutton = new Button();
            this.exportCSVButton = new Button();
            this.ResultsGridView = new DataGridView();
            this.optionsTab = new TabPage();
            this.panel2 = new Panel();
            this.nonnumericValuesReplacementTextBox = new TextBox();
            this.nonnumericValuesReplaceRadioButton = new RadioButton();
            this.nonnumericValuesSkipRadioButton = new RadioButton();
            this.nonnumericValueslabel = new Label();
            this.panel1 = new Panel();
            this.emptyValuesReplacementTextBox = new TextBox();
            this.emptyvaluesReplaceRadioButton = new RadioButton();
            this.emptyValuesSkipRadioButton = new RadioButton();
            this.emptyValuesLabel = new Label();
            this.sourceDataViewRowsLabel = new Label();
            this.sourceDataViewRowsTextBox = new TextBox();
            this.sourceDataViewColumnsLabel = new Label();
            this.sourceDataViewColumnsTextBox = new TextBox();
            this.sourceDataViewLabel = new Label();
            this.autoCheckBox = new CheckBox();
            this.HeaderRowsLabel = new Label();
            this.DecimalSeparatorTextBox = new TextBox();
            this.HeaderLabel = new Label();
            this.FieldSeparatorTextBox = new TextBox();
            this.HeaderTextBox = new TextBox();
            this.FieldSeparatorLabel = new Label();
            this.DecimalSeparatorLabel = new Label();
            this.saveCSVFileDialog = new SaveFileDialog();
            this.label1 = new Label();
            this.ZeroReplaceTextBox = new TextBox();
            this.SamplesCountTextBox = new TextBox();
            this.label2 = new Label();
            ((ISupportInitialize)this.Data).BeginInit();
            this.mainTabControl.SuspendLayout();
            this.inputTab.SuspendLayout();
            this.outputTab.SuspendLayout();
            ((ISupportInitialize)this.ResultsGridView).BeginInit();
            this.optionsTab.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // InputFileTextBox
            // 
            this.InputFileTextBox.Location = new Point(55, 6);
            this.InputFileTextBox.Name = "InputFileTextBox";
            this.InputFileTextBox.Size = new Size(364, 20);
            this.InputFileTextBox.TabIndex = 0;
            // 
            // OpenInputFileDialog
            // 
            this.OpenInputFileDialog.InitialDirectory = "D:\\Development\\Source\\TELNETO\\Projects\\EasyStat\\EasyStat\\TestData";
            // 
            // inputFilebutton
            // 
            this.inputFilebutton.Location = new Point(425, 4);
            this.inputFilebutton.Name = "inputFilebutton";
            this.inputFilebutton.Size = new Size(31, 23);
            this.inputFilebutton.TabIndex = 1;
            this.inputFilebutton.Text = "...";
            this.inputFilebutton.UseVisualStyleBackColor = true;
            this.inputFilebutton.Click += new EventHandler(this.inputFilebutton_Click);
            // 
            // Data
            // 
            this.Data.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.Data.Location = new Point(3, 33);
            this.Data.Name = "Data";
            this.Data.Size = new Size(615, 448);
            this.Data.TabIndex = 10;
            // 
            // AddLinkLabel
            // 
            this.AddLinkLabel.AutoSize = true;
            this.AddLinkLabel.Location = new Point(8, 492);
            this.AddLinkLabel.Name = "AddLinkLabel";
            this.AddLinkLabel.Size = new Size(76, 13);
            this.AddLinkLabel.TabIndex = 13;
            this.AddLinkLabel.TabStop = true;
            this.AddLinkLabel.Text = "Přidat výpočet";
            this.AddLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.addLinkLabel_LinkClicked);
            // 
            // mainTabControl
            // 
            this.mainTabControl.Controls.Add(this.inputTab);
            this.mainTabControl.Controls.Add(this.outputTab);
            this.mainTabControl.Controls.Add(this.optionsTab);
            this.mainTabControl.Dock = DockStyle.Fill;
            this.mainTabControl.Location = new Point(0, 0);
            this.mainTabControl.Name = "mainTabControl";
            this.mainTabControl.SelectedIndex = 0;
            this.mainTabControl.Size = new Size(813, 566);
            this.mainTabControl.TabIndex = 14;
            // 
            // inputTab
            // 
            this.inputTab.BackColor = SystemColors.Control;
            this.inputTab.Controls.Add(this.calculateButton);
            this.inputTab.Controls.Add(this.AddLinkLabel);
            this.inputTab.Controls.Add(this.fileLabel);
            this.inputTab.Controls.Add(this.refreshButton);
            this.inputTab.Controls.Add(this.clearDataButton);
            this.inputTab.Controls.Add(this.InputFileTextBox);
            this.inputTab.Controls.Add(this.inputFilebutton);
            this.inputTab.Controls.Add(this.Data);
            this.inputTab.Location = new Point(4, 22);
            this.inputTab.Name = "inputTab";
            this.inputTab.Padding = new Padding(3);
            this.inputTab.Size = new Size(805, 540);
            this.inputTab.TabIndex = 0;
            this.inputTab.Text = "Vstupní data";
            // 
            // calculateButton
            // 
            this.calculateButton.BackColor = Color.FromArgb(128, 255, 128);
            this.calculateButton.Location = new Point(722, 482);
            this.calculateButton.Name = "calculateButton";
            this.calculateButton.Size = new Size(75, 23);
            this.calculateButton.TabIndex = 18;
            this.calculateButton.Text = "Vypočítat";
            this.calculateButton.UseVisualStyleBackColor = false;
            this.calculateButton.Click += new EventHandler(this.calculateButton_Click);
            // 
            // fileLabel
            // 
            this.fileLabel.AutoSize = true;
            this.fileLabel.Location = new Point(8, 9);
            this.fileLabel.Name = "fileLabel";
            this.fileLabel.Size = new Size(41, 13);
            this.fileLabel.TabIndex = 16;
            this.fileLabel.Text = "Soubor";
            // 
            // refreshButton
            // 
            this.refreshButton.Location = new Point(462, 4);
            this.refreshButton.Name = "refreshButton";
            this.refreshButton.Size = new Size(75, 23);
            this.refreshButton.TabIndex = 15;
            this.refreshButton.Text = "Obnovit";
            this.refreshButton.UseVisualStyleBackColor = true;
            this.refreshButton.Click += new EventHandler(this.refreshButton_Click);
            // 
            // clearDataButton
            // 
            this.clearDataButton.Location = new Point(543, 4);
            this.clearDataButton.Name = "clearDataButton";
            this.clearDataButton.Size = new Size(75, 23);
            this.clearDataButton.TabIndex = 14;
            this.clearDataButton.Text = "Vyčistit";
            this.clearDataButton.UseVisualStyleBackColor = true;
            this.clearDataButton.Click += new EventHandler(this.clearDataButton_Click);
            // 
            // outputTab
            // 
            this.outputTab.BackColor = SystemColors.Control;
            this.outputTab.Controls.Add(this.exportExcelbutton);
            this.outputTab.Controls.Add(this.exportCSVButton);
            this.outputTab.Controls.Add(this.ResultsGridView);
            this.outputTab.Location = new Point(4, 22);
            this.outputTab.Name = "outputTab";
            this.outputTab.Padding = new Padding(3);
            this.outputTab.Size = new Size(805, 540);
            this.outputTab.TabIndex = 1;
            this.outputTab.Text = "Výsledky";
            this.outputTab.Enter += new EventHandler(this.outputTab_Enter);
            // 
            // exportExcelbutton
            // 
            this.exportExcelbutton.Location = new Point(132, 6);
            this.exportExcelbutton.Name = "exportExcelbutton";
            this.exportExcelbutton.Size = new Size(120, 23);
            this.exportExcelbutton.TabIndex = 2;
            this.exportExcelbutton.Text = "Exportovat do Excelu";
            this.exportExcelbutton.UseVisualStyleBackColor = true;
            this.exportExcelbutton.Visible = false;
            this.exportExcelbutton.Click += new EventHandler(this.exportExcelbutton_Click);
            // 
            // exportCSVButton
            // 
            this.exportCSVButton.Location = new Point(6, 6);
            this.exportCSVButton.Name = "exportCSVButton";
            this.exportCSVButton.Size = new Size(120, 23);
            this.exportCSVButton.TabIndex = 1;
            this.exportCSVButton.Text = "Exportovat do CSV";
            this.exportCSVButton.UseVisualStyleBackColor = true;
            this.exportCSVButton.Click += new EventHandler(this.exportCSVButton_Click);
            // 
            // ResultsGridView
            // 
            this.ResultsGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.ResultsGridView.Location = new Point(8, 35);
            this.ResultsGridView.Name = "ResultsGridView";
            this.ResultsGridView.Size = new Size(789, 497);
            this.ResultsGridView.TabIndex = 0;
            // 
            // optionsTab
            // 
            this.optionsTab.BackColor = SystemColors.Control;
            this.optionsTab.Controls.Add(this.SamplesCountTextBox);
            this.optionsTab.Controls.Add(this.label2);
            this.optionsTab.Controls.Add(this.ZeroReplaceTextBox);
            this.optionsTab.Controls.Add(this.label1);
            this.optionsTab.Controls.Add(this.panel2);
            this.optionsTab.Controls.Add(this.nonnumericValueslabel);
            this.optionsTab.Controls.Add(this.panel1);
            this.optionsTab.Controls.Add(this.emptyValuesLabel);
            this.optionsTab.Controls.Add(this.sourceDataViewRowsLabel);
            this.optionsTab.Controls.Add(this.sourceDataViewRowsTextBox);
            this.optionsTab.Controls.Add(this.sourceDataViewColumnsLabel);
            this.optionsTab.Controls.Add(this.sourceDataViewColumnsTextBox);
            this.optionsTab.Controls.Add(this.sourceDataViewLabel);
            this.optionsTab.Controls.Add(this.autoCheckBox);
            this.optionsTab.Controls.Add(this.HeaderRowsLabel);
            this.optionsTab.Controls.Add(this.DecimalSeparatorTextBox);
            this.optionsTab.Controls.Add(this.HeaderLabel);
            this.optionsTab.Controls.Add(this.FieldSeparatorTextBox);
            this.optionsTab.Controls.Add(this.HeaderTextBox);
            this.optionsTab.Controls.Add(this.FieldSeparatorLabel);
            this.optionsTab.Controls.Add(this.DecimalSeparatorLabel);
            this.optionsTab.Location = new Point(4, 22);
            this.optionsTab.Name = "optionsTab";
            this.optionsTab.Padding = new Padding(3);
            this.optionsTab.Size = new Size(805, 540);
            this.optionsTab.TabIndex = 2;
            this.optionsTab.Text = "Nastavení";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.nonnumericValuesReplacementTextBox);
            this.panel2.Controls.Add(this.nonnumericValuesReplaceRadioButton);
            this.panel2.Controls.Add(this.nonnumericValuesSkipRadioButton);
            this.panel2.Location = new Point(150, 137);
            this.panel2.Name = "panel2";
            this.panel2.Size = new Size(175, 51);
            this.panel2.TabIndex = 34;
            // 
            // nonnumericValuesReplacementTextBox
            // 
            this.nonnumericValuesReplacementTextBox.Enabled = false;
            this.nonnumericValuesReplacementTextBox.Location = new Point(116, 25);
            this.nonnumericValuesReplacementTextBox.Name = "nonnumericValuesReplacementTextBox";
            this.nonnumericValuesReplacementTextBox.Size = new Size(49, 20);
            this.nonnumericValuesReplacementTextBox.TabIndex = 33;
            this.nonnumericValuesReplacementTextBox.Text = "0";
            this.nonnumericValuesReplacementTextBox.TextAlign = HorizontalAlignment.Right;
            // 
            // nonnumericValuesReplaceRadioButton
            // 
            this.nonnumericValuesReplaceRadioButton.AutoSize = true;
            this.nonnumericValuesReplaceRadioButton.Checked = true;
            this.nonnumericValuesReplaceRadioButton.Location = new Point(3, 26);
            this.nonnumericValuesReplaceRadioButton.Name = "nonnumericValuesReplaceRadioButton";
            this.nonnumericValuesReplaceRadioButton.Size = new Size(107, 17);
            this.nonnumericValuesReplaceRadioButton.TabIndex = 34;
            this.nonnumericValuesReplaceRadioButton.TabStop = true;
            this.nonnumericValuesReplaceRadioButton.Text = "Naradit hodnotou";
            this.nonnumericValuesReplaceRadioButton.UseVisualStyleBackColor = true;
            this.nonnumericValuesReplaceRadioButton.CheckedChanged += new EventHandler(this.nonnumericValuesRadioButton_CheckedChanged);
            // 
            // nonnumericValuesSkipRadioButton
            // 
            this.nonnumericValuesSkipRadioButton.AutoSize = true;
            this.nonnumericValuesSkipRadioButton.Location = new Point(3, 3);
            this.nonnumericValuesSkipRadioButton.Name = "nonnumericValuesSkipRadioButton";
            this.nonnumericValuesSkipRadioButton.Size = new Size(70, 17);
            this.nonnumericValuesSkipRadioButton.TabIndex = 33;
            this.nonnumericValuesSkipRadioButton.Text = "Vynechat";
            this.nonnumericValuesSkipRadioButton.UseVisualStyleBackColor = true;
            this.nonnumericValuesSkipRadioButton.CheckedChanged += new EventHandler(this.nonnumericValuesRadioButton_CheckedChanged);
            // 
            // nonnumericValueslabel
            // 
            this.nonnumericValueslabel.AutoSize = true;
            this.nonnumericValueslabel.Location = new Point(8, 142);
            this.nonnumericValueslabel.Name = "nonnumericValueslabel";
            this.nonnumericValueslabel.Size = new Size(100, 13);
            this.nonnumericValueslabel.TabIndex = 33;
            this.nonnumericValueslabel.Text = "Nečíselné hodnoty:";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.emptyValuesReplacementTextBox);
            this.panel1.Controls.Add(this.emptyvaluesReplaceRadioButton);
            this.panel1.Controls.Add(this.emptyValuesSkipRadioButton);
            this.panel1.Location = new Point(150, 74);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(175, 51);
            this.panel1.TabIndex = 32;
            // 
            // emptyValuesReplacementTextBox
            // 
            this.emptyValuesReplacementTextBox.Enabled = false;
            this.emptyValuesReplacementTextBox.Location = new Point(116, 25);
            this.emptyValuesReplacementTextBox.Name = "emptyValuesReplacementTextBox";
            this.emptyValuesReplacementTextBox.Size = new Size(49, 20);
            this.emptyValuesReplacementTextBox.TabIndex = 33;
            this.emptyValuesReplacementTextBox.Text = "0";
            this.emptyValuesReplacementTextBox.TextAlign = HorizontalAlignment.Right;
            // 
            // emptyvaluesReplaceRadioButton
            // 
            this.emptyvaluesReplaceRadioButton.AutoSize = true;
            this.emptyvaluesReplaceRadioButton.Checked = true;
            this.emptyvaluesReplaceRadioButton.Location = new Point(3, 26);
            this.emptyvaluesReplaceRadioButton.Name = "emptyvaluesReplaceRadioButton";
            this.emptyvaluesReplaceRadioButton.Size = new Size(107, 17);
            this.emptyvaluesReplaceRadioButton.TabIndex = 34;
            this.emptyvaluesReplaceRadioButton.TabStop = true;
            this.emptyvaluesReplaceRadioButton.Text = "Naradit hodnotou";
            this.emptyvaluesReplaceRadioButton.UseVisualStyleBackColor = true;
            this.emptyvaluesReplaceRadioButton.CheckedChanged += new EventHandler(this.emptyValuesRadioButton_CheckedChanged);
            // 
            // emptyValuesSkipRadioButton
            // 
            this.emptyValuesSkipRadioButton.AutoSize = true;
            this.emptyValuesSkipRadioButton.Location = new Point(3, 3);
            this.emptyValuesSkipRadioButton.Name = "emptyValuesSkipRadioButton";
            this.emptyValuesSkipRadioButton.Size = new Size(70, 17);
            this.emptyValuesSkipRadioButton.TabIndex = 33;
            this.emptyValuesSkipRadioButton.Text = "Vynechat";
            this.emptyValuesSkipRadioButton.UseVisualStyleBackColor = true;
            this.emptyValuesSkipRadioButton.CheckedChanged += new EventHandler(this.emptyValuesRadioButton_CheckedChanged);
            // 
            // emptyValuesLabel
            // 
            this.emptyValuesLabel.AutoSize = true;
            this.emptyValuesLabel.Location = new Point(8, 79);
            this.emptyValuesLabel.Name = "emptyValuesLabel";
            this.emptyValuesLabel.Size = new Size(108, 13);
            this.emptyValuesLabel.TabIndex = 31;
            this.emptyValuesLabel.Text = "Nevyplněné hodnoty:";
            // 
            // sourceDataViewRowsLabel
            // 
            this.sourceDataViewRowsLabel.AutoSize = true;
            this.sourceDataViewRowsLabel.Location = new Point(348, 46);
            this.sourceDataViewRowsLabel.Name = "sourceDataViewRowsLabel";
            this.sourceDataViewRowsLabel.Size = new Size(35, 13);
            this.sourceDataViewRowsLabel.TabIndex = 30;
            this.sourceDataViewRowsLabel.Text = "řádků";
            // 
            // sourceDataViewRowsTextBox
            // 
            this.sourceDataViewRowsTextBox.Location = new Point(280, 43);
            this.sourceDataViewRowsTextBox.Name = "sourceDataViewRowsTextBox";
            this.sourceDataViewRowsTextBox.Size = new Size(62, 20);
            this.sourceDataViewRowsTextBox.TabIndex = 29;
            this.sourceDataViewRowsTextBox.Text = "1000";
            this.sourceDataViewRowsTextBox.TextAlign = HorizontalAlignment.Right;
            // 
            // sourceDataViewColumnsLabel
            // 
            this.sourceDataViewColumnsLabel.AutoSize = true;
            this.sourceDataViewColumnsLabel.Location = new Point(218, 46);
            this.sourceDataViewColumnsLabel.Name = "sourceDataViewColumnsLabel";
            this.sourceDataViewColumnsLabel.Size = new Size(44, 13);
            this.sourceDataViewColumnsLabel.TabIndex = 28;
            this.sourceDataViewColumnsLabel.Text = "sloupců";
            // 
            // sourceDataViewColumnsTextBox
            // 
            this.sourceDataViewColumnsTextBox.Location = new Point(150, 43);
            this.sourceDataViewColumnsTextBox.Name = "sourceDataViewColumnsTextBox";
            this.sourceDataViewColumnsTextBox.Size = new Size(62, 20);
            this.sourceDataViewColumnsTextBox.TabIndex = 27;
            this.sourceDataViewColumnsTextBox.Text = "100";
            this.sourceDataViewColumnsTextBox.TextAlign = HorizontalAlignment.Right;
            // 
            // sourceDataViewLabel
            // 
            this.sourceDataViewLabel.AutoSize = true;
            this.sourceDataViewLabel.Location = new Point(8, 46);
            this.sourceDataViewLabel.Name = "sourceDataViewLabel";
            this.sourceDataViewLabel.Size = new Size(131, 13);
            this.sourceDataViewLabel.TabIndex = 26;
            this.sourceDataViewLabel.Text = "Zobrazení zdrojových dat:";
            // 
            // autoCheckBox
            // 
            this.autoCheckBox.AutoSize = true;
            this.autoCheckBox.Checked = true;
            this.autoCheckBox.CheckState = CheckState.Checked;
            this.autoCheckBox.Location = new Point(8, 15);
            this.autoCheckBox.Name = "autoCheckBox";
            this.autoCheckBox.Size = new Size(182, 17);
            this.autoCheckBox.TabIndex = 25;
            this.autoCheckBox.Text = "Automaticky zjistit formát souboru";
            this.autoCheckBox.UseVisualStyleBackColor = true;
            this.autoCheckBox.CheckedChanged += new EventHandler(this.autoCheckBox_CheckedChanged);
            // 
            // HeaderRowsLabel
            // 
            this.HeaderRowsLabel.AutoSize = true;
            this.HeaderRowsLabel.Location = new Point(290, 16);
            this.HeaderRowsLabel.Name = "HeaderRowsLabel";
            this.HeaderRowsLabel.Size = new Size(35, 13);
            this.HeaderRowsLabel.TabIndex = 24;
            this.HeaderRowsLabel.Text = "řádků";
            // 
            // DecimalSeparatorTextBox
            // 
            this.DecimalSeparatorTextBox.Enabled = false;
            this.DecimalSeparatorTextBox.Location = new Point(587, 13);
            this.DecimalSeparatorTextBox.Name = "DecimalSeparatorTextBox";
            this.DecimalSeparatorTextBox.Size = new Size(28, 20);
            this.DecimalSeparatorTextBox.TabIndex = 20;
            // 
            // HeaderLabel
            // 
            this.HeaderLabel.AutoSize = true;
            this.HeaderLabel.Location = new Point(206, 16);
            this.HeaderLabel.Name = "HeaderLabel";
            this.HeaderLabel.Size = new Size(44, 13);
            this.HeaderLabel.TabIndex = 23;
            this.HeaderLabel.Text = "Záhlaví";
            // 
            // FieldSeparatorTextBox
            // 
            this.FieldSeparatorTextBox.Enabled = false;
            this.FieldSeparatorTextBox.Location = new Point(428, 13);
            this.FieldSeparatorTextBox.Name = "FieldSeparatorTextBox";
            this.FieldSeparatorTextBox.Size = new Size(28, 20);
            this.FieldSeparatorTextBox.TabIndex = 18;
            // 
            // HeaderTextBox
            // 
            this.HeaderTextBox.Enabled = false;
            this.HeaderTextBox.Location = new Point(256, 13);
            this.HeaderTextBox.Name = "HeaderTextBox";
            this.HeaderTextBox.Size = new Size(28, 20);
            this.HeaderTextBox.TabIndex = 22;
            // 
            // FieldSeparatorLabel
            // 
            this.FieldSeparatorLabel.AutoSize = true;
            this.FieldSeparatorLabel.Location = new Point(342, 16);
            this.FieldSeparatorLabel.Name = "FieldSeparatorLabel";
            this.FieldSeparatorLabel.Size = new Size(80, 13);
            this.FieldSeparatorLabel.TabIndex = 19;
            this.FieldSeparatorLabel.Text = "Oddělovač polí";
            // 
            // DecimalSeparatorLabel
            // 
            this.DecimalSeparatorLabel.AutoSize = true;
            this.DecimalSeparatorLabel.Location = new Point(474, 16);
            this.DecimalSeparatorLabel.Name = "DecimalSeparatorLabel";
            this.DecimalSeparatorLabel.Size = new Size(107, 13);
            this.DecimalSeparatorLabel.TabIndex = 21;
            this.DecimalSeparatorLabel.Text = "Desetinný oddělovač";
            // 
            // saveCSVFileDialog
            // 
            this.saveCSVFileDialog.DefaultExt = "csv";
            this.saveCSVFileDialog.Filter = "CSV soubory|*.csv|Všechny soubory|*.*";
            this.saveCSVFileDialog.SupportMultiDottedExtensions = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(8, 212);
            this.label1.Name = "label1";
            this.label1.Size = new Size(59, 13);
            this.label1.TabIndex = 35;
            this.label1.Text = "Nahradit 0:";
            // 
            // ZeroReplaceTextBox
            // 
            this.ZeroReplaceTextBox.Location = new Point(153, 209);
            this.ZeroReplaceTextBox.Name = "ZeroReplaceTextBox";
            this.ZeroReplaceTextBox.Size = new Size(70, 20);
            this.ZeroReplaceTextBox.TabIndex = 35;
            this.ZeroReplaceTextBox.Text = "0";
            this.ZeroReplaceTextBox.TextAlign = HorizontalAlignment.Right;
            // 
            // SamplesCountTextBox
            // 
            this.SamplesCountTextBox.Location = new Point(153, 239);
            this.SamplesCountTextBox.Name = "SamplesCountTextBox";
            this.SamplesCountTextBox.Size = new Size(70, 20);
            this.SamplesCountTextBox.TabIndex = 37;
            this.SamplesCountTextBox.Text = "1000";
            this.SamplesCountTextBox.TextAlign = HorizontalAlignment.Right;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(8, 242);
            this.label2.Name = "label2";
            this.label2.Size = new Size(73, 13);
            this.label2.TabIndex = 36;
            this.label2.Text = "Počet vzorků:";
            // 
            // EasyStatForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(813, 566);
            this.Controls.Add(this.mainTabControl);
            this.MinimumSize = new Size(829, 400);
            this.Name = "EasyStatForm";
            this.Text = "EasyStat";
            this.Resize += new EventHandler(this.easyStatForm_Resize);
            ((ISupportInitialize)this.Data).EndInit();
            this.mainTabControl.ResumeLayout(false);
            this.inputTab.ResumeLayout(false);
            this.inputTab.PerformLayout();
            this.outputTab.ResumeLayout(false);
            ((ISupportInitialize)this.ResultsGridView).EndInit();
            this.optionsTab.ResumeLayout(false);
            this.optionsTab.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Both layout passes run on every resize, so the control positions always follow the
        /// current form size.
        /// </summary>
        private void easyStatForm_Resize(object sender, EventArgs e)
        {
            this.SetWidths();
            this.SetHeights();
        }

        /// <summary>
        /// The file is read only when the dialog returns OK with a non-empty path.
        /// </summary>
        private void inputFilebutton_Click(object sender, EventArgs e)
        {
            DialogResult result = this.OpenInputFileDialog.ShowDialog();
            if (result == DialogResult.OK)
            {
                this.InputFileTextBox.Text = this.OpenInputFileDialog.FileName;
                if (this.InputFileTextBox.Text != string.Empty)
                {
                    this.ReadInput();
                }
            }
        }

        /// <summary>
        /// Re-reads the current path with the current options, for example after separators are
        /// changed in manual mode.
        /// </summary>
        private void refreshButton_Click(object sender, EventArgs e)
        {
            if (this.InputFileTextBox.Text != string.Empty)
            {
                this.ReadInput();
            }
        }

        /// <summary>
        /// The source table is emptied in place and rebound. Each function row is then removed from
        /// the front of the list, as many times as functionRowsCount says; with three rows, index 0
        /// is removed three times.
        /// </summary>
        private void clearDataButton_Click(object sender, EventArgs e)
        {
            if (this.table != null)
            {
                this.table.Clear();
                this.table.Columns.Clear();
            }
            this.Data.DataSource = this.table;

            for (int i = 0; i < this.functionRowsCount; i++)
            {
                FunctionControlRow r = this.functionRows[0];
                this.functionRows.RemoveAt(0);
                r.Dispose();
            }
            // SetHeights then recomputes AddLinkLabel.Top from the form height, so the link's
            // final position comes from there.
            this.AddLinkLabel.Top -= functionRowHeight * this.functionRowsCount;
            this.functionRowsCount = 0;
            this.SetHeights();
        }

        private void addLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The row takes the current count as its index, then the count increases.
            // removeLinkLabel_LinkClicked later expects the remove link's Name to hold this index
            // after an underscore.
            FunctionControlRow row = new FunctionControlRow(this.functionRowsCount++, functionTopMargin, functionRowHeight, this.inputTab.Controls, this.removeEventHandler, this.functions, this.fields);
            this.functionRows.Add(row);
            this.AddLinkLabel.Top += functionRowHeight;
            this.SetHeights();
        }

        /// <summary>
        /// The index comes from the link name, e.g. "x_2" gives 2, and is used directly as a list
        /// position. That only holds while positions and row indexes stay in step, which is why
        /// rows after the removed one are shifted down: rows 0,1,2,3 minus row 1 become 0,1,2.
        /// </summary>
        private void removeLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            LinkLabel ll = (LinkLabel)sender;
            int index = int.Parse(ll.Name.Split('_')[1]);
            FunctionControlRow row = this.functionRows[index];
            this.functionRows.RemoveAt(index);
            row.Dispose();
            foreach (FunctionControlRow r in this.functionRows.Where(t => t.Index > index))
            {
                r.ChangeIndex(-1);
            }
            this.AddLinkLabel.Top -= functionRowHeight;
            this.functionRowsCount--;
            this.SetHeights();
        }

        /// <summary>
        /// The results tab is selected even when Calculate returns early, so it may show earlier
        /// results.
        /// </summary>
        private void calculateButton_Click(object sender, EventArgs e)
        {
            this.Calculate();
            this.mainTabControl.SelectTab(this.outputTab);
        }

        private void outputTab_Enter(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Export happens only when the save dialog returns OK.
        /// </summary>
        private void exportCSVButton_Click(object sender, EventArgs e)
        {
            DialogResult result = this.saveCSVFileDialog.ShowDialog();
            if (result == DialogResult.OK)
            {
                this.WriteCSV(this.saveCSVFileDialog.FileName);
            }
        }

        private void exportExcelbutton_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The manual format boxes are editable only while automatic detection is off. Turning it
        /// off with an empty separator box fills in the first detected pair, "," and ".", so a
        /// separator is always available to ReadInput.
        /// </summary>
        private void autoCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            bool active = !((CheckBox)sender).Checked;
            this.HeaderTextBox.Enabled = active;
            this.FieldSeparatorTextBox.Enabled = active;
            this.DecimalSeparatorTextBox.Enabled = active;
            if (active && this.FieldSeparatorTextBox.Text == string.Empty)
            {
                this.FieldSeparatorTextBox.Text = ",";
            }
            if (active && this.DecimalSeparatorTextBox.Text == string.Empty)
            {
                this.DecimalSeparatorTextBox.Text = ".";
            }
        }

        /// <summary>
        /// Skip disables the replacement box. Replace enables it and puts "0" into a blank box, so
        /// a replacement value is always present when replacing.
        /// </summary>
        private void emptyValuesRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            if (this.emptyValuesSkipRadioButton.Checked)
            {
                this.emptyValuesReplacementTextBox.Enabled = false;
            }
            else
            {
                this.emptyValuesReplacementTextBox.Enabled = true;
                if (this.emptyValuesReplacementTextBox.Text.Trim() == string.Empty)
                {
                    this.emptyValuesReplacementTextBox.Text = "0";
                }
            }
        }

        /// <summary>
        /// Same rule as for empty values, applied to the non-numeric options.
        /// </summary>
        private void nonnumericValuesRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            if (this.nonnumericValuesSkipRadioButton.Checked)
            {
                this.nonnumericValuesReplacementTextBox.Enabled = false;
            }
            else
            {
                this.nonnumericValuesReplacementTextBox.Enabled = true;
                if (this.nonnumericValuesReplacementTextBox.Text.Trim() == string.Empty)
                {
                    this.nonnumericValuesReplacementTextBox.Text = "0";
                }
            }
        }

        /// <summary>
        /// Display names for the functions offered in each row's choice list.
        /// </summary>
        private void FunctionsDefinition()
        {
            this.functions = new Dictionary<Function, string>();
            this.functions.Add(Function.Average, "Průměr");
            this.functions.Add(Function.VariationCoefficient, "Variační koeficient");
            this.functions.Add(Function.Gini, "Giniho koeficient");
            this.functions.Add(Function.Theil, "Theilův koeficient");
            this.functions.Add(Function.LQ, "Lokalizační kvocient");
            this.functions.Add(Function.Jaccard, "Upravený Jaccardův index");
            this.functions.Add(Function.Dice, "Upravený Diceho index");
        }

        private void ReadInput()
        {
            this.fileName = this.InputFileTextBox.Text;
            if (this.autoCheckBox.Checked)
            {
                // Nine candidate separator pairs. A comma decimal separator is paired only with
                // field separators other than a comma.
                List<FileControl> fileControls = new List<FileControl>();
                fileControls.Add(new FileControl(',', '.'));
                fileControls.Add(new FileControl(';', '.'));
                fileControls.Add(new FileControl('\t', '.'));
                fileControls.Add(new FileControl(' ', '.'));
                fileControls.Add(new FileControl('|', '.'));
                fileControls.Add(new FileControl(';', ','));
                fileControls.Add(new FileControl('\t', ','));
                fileControls.Add(new FileControl(' ', ','));
                fileControls.Add(new FileControl('|', ','));

                foreach (FileControl testFileControl in fileControls)
                {
                    // Every candidate analyses the file before any comparison; the selection below
                    // uses the NumbersCount each one reports.
                    testFileControl.AnalyseFile(this.fileName, viewColums);
                }

                int numbersCount = 0;
                this.fileControl = null;
                foreach (FileControl testFileControl in fileControls)
                {
                    // A strict comparison, so on a tie the earlier candidate in the list wins: if
                    // ",/." and ";/." both report 120 numbers, the comma pair is kept. A candidate
                    // reporting zero is never chosen.
                    if (testFileControl.NumbersCount > numbersCount)
                    {
                        numbersCount = testFileControl.NumbersCount;
                        this.fileControl = testFileControl;
                    }
                }

                // If no candidate found any number, fileControl stays null, as on first load, and
                // the method returns below.
                if (this.fileControl != null)
                {
                    // The detected format is written back to the option boxes, so manual mode and
                    // CSV export use the same separators.
                    this.HeaderTextBox.Text = this.fileControl.HeaderRows.ToString();
                    this.FieldSeparatorTextBox.Text = this.fileControl.FieldSeparator.ToString();
                    this.DecimalSeparatorTextBox.Text = this.fileControl.DecimalSeperator.ToString();
                }
            }
            else
            {
                // Only the first character of each separator box is used.
                this.fileControl = new FileControl(this.FieldSeparatorTextBox.Text[0], this.DecimalSeparatorTextBox.Text[0]);
                this.fileControl.HeaderRows = this.HeaderRowsCount;
            }

            if (this.fileControl == null)
            {
                return;
            }

            // The options-tab settings are passed to the parser before the table is built.
            this.fileControl.SetEmptyBehavior(this.emptyValuesSkipRadioButton.Checked, this.emptyValuesReplacementTextBox.Text);
            this.fileControl.SetNonNumericBehavior(this.nonnumericValuesSkipRadioButton.Checked, this.nonnumericValuesReplacementTextBox.Text);
            this.fileControl.SetZeroReplacement(this.ZeroReplaceTextBox.Text);
            this.fileControl.SetSamplesCount(this.SamplesCountTextBox.Text);

            // The previous table is emptied before the new one replaces it as the grid's data
            // source.
            if (this.table != null)
            {
                this.table.Clear();
                this.table.Columns.Clear();
            }
            // GetViewColums and GetViewRows reset a non-integer box to its default before
            // returning.
            this.table = this.fileControl.GetDataTable(this.fileName, this.GetViewColums(), this.GetViewRows());
            this.Data.DataSource = this.table;

            // The field list, which the function rows share, is refilled from the newly read file,
            // and function rows are refreshed at the end so their field choices match.
            this.fields.Clear();
            foreach (KeyValuePair<int, string> field in this.fileControl.Fields)
            {
                this.fields.Add(field.Key, field.Value);
            }

            // Row header width grows with the row count: 50 rows give 50, 150 give 55, 1000 give
            // 60.
            int i = 1;
            if (this.table.Rows.Count < 99)
            {
                this.Data.RowHeadersWidth = 50;
            }
            else if (this.table.Rows.Count < 999)
            {
                this.Data.RowHeadersWidth = 55;
            }
            else
            {
                this.Data.RowHeadersWidth = 60;
            }
            // Row headers are numbered from 1 in grid order.
            foreach (DataGridViewRow r in this.Data.Rows)
            {
                r.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleRight;
                r.HeaderCell.Value = (i++).ToString();
            }

            foreach (FunctionControlRow r in this.functionRows)
            {
                r.SetFields();
            }
        }

        /// <summary>
        /// Settings are passed again here because the options may have changed since the file was
        /// read; PrepareData then receives the current source table.
        /// </summary>
        private void Calculate()
        {
            if (this.fileControl != null && this.fields != null)
            {
                this.fileControl.SetEmptyBehavior(this.emptyValuesSkipRadioButton.Checked, this.emptyValuesReplacementTextBox.Text);
                this.fileControl.SetNonNumericBehavior(this.nonnumericValuesSkipRadioButton.Checked, this.nonnumericValuesReplacementTextBox.Text);
                this.fileControl.SetZeroReplacement(this.ZeroReplaceTextBox.Text);
                this.fileControl.SetSamplesCount(this.SamplesCountTextBox.Text);
                this.fileControl.PrepareData(this.table);

                List<Result> resultsList = new List<Result>();
                bool correct = true;
                // Once one row fails, && short-circuits and the later rows' ValidateInput is not
                // called. Any failure returns before the results grid is touched.
                foreach (FunctionControlRow r in this.functionRows)
                {
                    correct = correct && r.ValidateInput();
                }
                if (!correct)
                {
                    return;
                }

                foreach (FunctionControlRow r in this.functionRows)
                {
                    List<Result> result = r.Calculate(this.fileControl);
                    resultsList.AddRange(result);
                }

                // Each distinct ColumCaption gets a block of columns as wide as the widest Result
                // with that caption, and each RowCaption gets a block of rows as tall as the
                // tallest. Results are visited in Field order.
                Dictionary<string, int> colPatialFields = new Dictionary<string, int>();
                Dictionary<string, int> colPatialRowCaption = new Dictionary<string, int>();
                Dictionary<string, int> colPatialOffsets = new Dictionary<string, int>();
                Dictionary<string, int> colPatialRowOffsets = new Dictionary<string, int>();
                foreach (Result r in resultsList.OrderBy(x => x.Field))
                {
                    if (!colPatialFields.ContainsKey(r.ColumCaption))
                    {
                        colPatialFields.Add(r.ColumCaption, 0);
                    }
                    if (!colPatialRowCaption.ContainsKey(r.RowCaption))
                    {
                        colPatialRowCaption.Add(r.RowCaption, 0);
                    }
                    colPatialFields[r.ColumCaption] = Math.Max(colPatialFields[r.ColumCaption], r.Columns);
                    colPatialRowCaption[r.RowCaption] = Math.Max(colPatialRowCaption[r.RowCaption], r.Rows);
                }

                // Offsets are running sums of the block sizes, in the order the dictionary
                // enumerates its keys: captions A of width 2 and B of width 3 give offsets A=0,
                // B=2.
                int patial = 0;
                foreach (var pair in colPatialFields)
                {
                    colPatialOffsets.Add(pair.Key, patial);
                    patial += pair.Value;
                }

                patial = 0;
                foreach (var pair in colPatialRowCaption)
                {
                    colPatialRowOffsets.Add(pair.Key, patial);
                    patial += pair.Value;
                }

                this.ResultsGridView.DataSource = new DataTable();

                // After the row loop, patial holds the sum of all row block heights, which is the
                // table's row count.
                int tableRows = patial;

                DataTable t = new DataTable();
                // Column 0 holds the row captions, so every data column index is shifted by one
                // below.
                t.Columns.Add(new DataColumn("Funkce", typeof(string)));
                foreach (var pair in colPatialOffsets)
                {
                    t.Columns.Add(new DataColumn(pair.Key, typeof(double)));
                    // A caption block of width 3 named "X" becomes columns "X", "X_1", "X_2".
                    for (int i = 1; i < colPatialFields[pair.Key]; i++)
                    {
                        DataColumn c = new DataColumn(string.Format("{0}_{1}", pair.Key, i), typeof(double));
                        t.Columns.Add(c);
                    }
                }
                for (int i = 0; i < tableRows; i++)
                {
                    DataRow r = t.NewRow();
                    t.Rows.Add(r);
                }
                // A row caption is written only into the first row of its block.
                foreach (var pair in colPatialRowOffsets)
                {
                    t.Rows[pair.Value][0] = pair.Key;
                }

                foreach (Result r in resultsList.OrderBy(x => x.Field))
                {
                    for (int rr = 0; rr < r.Rows; rr++)
                    {
                        for (int c = 0; c < r.Columns; c++)
                        {
                            int row = colPatialRowOffsets[r.RowCaption] + rr;
                            int col = colPatialOffsets[r.ColumCaption] + c + 1;
                            // Result.Data is indexed column first, then row.
                            t.Rows[row][col] = r.Data[c, rr];
                        }
                    }
                }
                this.ResultsGridView.DataSource = t;
                this.resultTable = t;
                this.ResultsGridView.Columns[0].Width = 150;
            }
        }

        /// <summary>
        /// Returns the typed row limit, or resets the box and returns the default when the text is
        /// not an integer.
        /// </summary>
        private int GetViewRows()
        {
            int result;
            if (int.TryParse(this.sourceDataViewRowsTextBox.Text, out result))
            {
                return result;
            }
            else
            {
                this.sourceDataViewRowsTextBox.Text = viewRows.ToString();
                return viewRows;
            }
        }

        private int GetViewColums()
        {
            int result;
            if (int.TryParse(this.sourceDataViewColumnsTextBox.Text, out result))
            {
                return result;
            }
            else
            {
                this.sourceDataViewColumnsTextBox.Text = viewColums.ToString();
                return viewColums;
            }
        }

        /// <summary>
        /// Positions are fixed offsets from the form width. At the minimum width of 829, the file
        /// box is 547 wide and the source grid is 798 wide.
        /// </summary>
        private void SetWidths()
        {
            this.InputFileTextBox.Width = this.Width - 282;
            this.inputFilebutton.Left = this.Width - 221;
            this.refreshButton.Left = this.Width - 184;
            this.clearDataButton.Left = this.Width - 103;
            this.calculateButton.Left = this.Width - 103;

            this.Data.Width = this.Width - 31;
            this.ResultsGridView.Width = this.Width - 40;
            foreach (FunctionControlRow r in this.functionRows)
            {
                r.SetRemoveLeft(this.Width - 70);
            }
        }

        /// <summary>
        /// For a height of 600 with three rows: the source grid becomes 600-156-50=394, SetTop
        /// receives 436, the add link moves to 513 and the calculate button to 509.
        /// </summary>
        private void SetHeights()
        {
            this.Data.Height = (this.Height - 156 - (functionRowHeight * Math.Max(0, this.functionRowsCount - 1)));
            this.ResultsGridView.Height = this.Height - 107;
            foreach (FunctionControlRow r in this.functionRows)
            {
                r.SetTop(this.Height - 114 - (functionRowHeight * Math.Max(0, this.functionRowsCount - 1)));
                r.SetRemoveLeft(this.Width - 70);
            }
            // The add link and calculate button drop by one row step as soon as at least one row
            // exists.
            this.AddLinkLabel.Top = this.Height - 112 + (functionRowHeight * (this.functionRowsCount > 0 ? 1 : 0));
            this.calculateButton.Top = this.Height - 116 + (functionRowHeight * (this.functionRowsCount > 0 ? 1 : 0));
        }

        private void WriteCSV(string fileName)
        {
            if (this.resultTable != null)
            {
                // The results are written with code page 1252. Headers and numbers are separated
                // by the field separator shown on the options tab, and each value, including the
                // last one in a row, is followed by that separator. Numbers take the decimal
                // separator shown there, whatever the machine's culture.
                using (StreamWriter sw = new StreamWriter(fileName, false, Encoding.GetEncoding(WIN_1252_CP)))
                {
                    for (int c = 0; c < this.resultTable.Columns.Count; c++)
                    {
                        sw.Write(this.resultTable.Columns[c].Caption);
                        sw.Write(this.FieldSeparatorTextBox.Text);
                    }
                    sw.WriteLine();
                    for (int r = 0; r < this.resultTable.Rows.Count; r++)
                    {
                        for (int c = 0; c < this.resultTable.Columns.Count; c++)
                        {
                            object value = this.resultTable.Rows[r][c];
                            // Doubles are formatted with the invariant culture and their "." is
                            // replaced by the options-tab decimal separator, so 1.5 becomes "1,5"
                            // when that box holds ",". Other values, such as row captions, are
                            // written as objects.
                            sw.Write(value is double ? ((double)value).ToString(CultureInfo.InvariantCulture).Replace(".", this.DecimalSeparatorTextBox.Text) : value);
                            sw.Write(this.FieldSeparatorTextBox.Text);
                        }
                        sw.WriteLine();
                    }
                    sw.Flush();
                }
            }
        }
    }
}
