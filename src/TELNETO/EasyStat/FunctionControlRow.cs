using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Text;
using MathNet.Numerics.LinearAlgebra.Double;

namespace TELNETO.EasyStat
{
    /// <summary>
    /// Datová třída pro uchovávání vstupních parametrů
    /// </summary>
    internal class FunctionControlRow
    {
        #region Konstanty pro rozmisťování ovládacích prvků na formuláři

        /// <summary>
        /// Vzdálenost levého okraje
        /// </summary>
        private const int leftMargin = 8;

        /// <summary>
        /// Mezera za každým popiskem
        /// </summary>
        private const int labelMargin = 5;

        /// <summary>
        /// Mezera za každým ovládacím prvkem, popiskem a textovým polem
        /// </summary>
        private const int controlMargin = 20;

        /// <summary>
        /// Svislý odstup popisku od horního okraje prvku
        /// </summary>
        private const int labelTopMargin = 5;

        /// <summary>
        /// Svislý odstup textového pole od horního okraje prvku
        /// </summary>
        private const int textBoxTopMargin = 2;

        /// <summary>
        /// Vodorovná pozice odkazu na odstranění řádku
        /// </summary>
        private const int leftRemoveLinkLabel = 1100;

        #endregion

        /// <summary>
        /// Výška řádku
        /// </summary>
        private readonly int height;

        /// <summary>
        /// Kolekce všech prvků na formuláři
        /// </summary>
        private readonly Control.ControlCollection formControls;

        /// <summary>
        /// Kolekce ovládacích prvků na daném řádku
        /// </summary>
        private readonly List<Control> controls;

        /// <summary>
        /// Kolekce ovládacích prvků pro parametry
        /// </summary>
        private readonly List<Control> parameterControls;

        /// <summary>
        /// Slovník polí zpracovávaného souboru (pro vyplňování seznamu nabídek)
        /// </summary>
        private readonly Dictionary<int, string> fields;

        /// <summary>
        /// Vodorovná pozice pro další prvek
        /// </summary>
        private readonly int left;

        #region Ovládací prvky
        /// <summary>
        /// Popisek výpočetní funkce
        /// </summary>
        private readonly Label FunctionLabel;

        /// <summary>
        /// Nabídka výpočetních funkcí
        /// </summary>
        private readonly ComboBox FunctionComboBox;

        /// <summary>
        /// Popisek nabídky polí ukazatele
        /// </summary>
        private Label FieldLabel;

        /// <summary>
        /// Nabídka polí ukazatele
        /// </summary>
        private ComboBox FieldComboBox;

        /// <summary>
        /// Aktuální svislý odsazení prvků od horního okraje prvku
        /// </summary>
        private int topMargin;

        /// <summary>
        /// Popisek nabídky polí vah
        /// </summary>
        private Label WeightLabel;

        /// <summary>
        /// Nabídka polí vah
        /// </summary>
        private ComboBox WeightComboBox;

        /// <summary>
        /// Popisek nabídky polí pro jejich rozdělení do regionů
        /// </summary>
        private Label RegionLabel;

        /// <summary>
        /// Nabídka polí pro jejich rozdělení do regionů
        /// </summary>
        private ComboBox RegionComboBox;

        /// <summary>
        /// Popisek pole pro zadání meze pro koeficienty Jaccard a Dice
        /// </summary>
        private Label BoundaryLabel;

        /// <summary>
        /// Textové pole pro zadání meze pro koeficienty Jaccard a Dice
        /// </summary>
        private TextBox BoundaryTextBox;

        /// <summary>
        /// Zaškrtávací tlačítko - textová informace o datech
        /// </summary>
        private CheckBox DataInfo;

        /// <summary>
        /// Zaškrtávací tlačítko - jestli se k prázdným prvkům mají doplnit očekávané hodnoty
        /// </summary>
        private CheckBox Resampling;

        /// <summary>
        /// Popisek textového pole výstupního souboru 
        /// </summary>
        private Label OutputFileLabel;

        /// <summary>
        /// Textové pole výstupního souboru matice koeficientů Jaccard a Dice
        /// </summary>
        private TextBox OutputFileTextBox;

        /// <summary>
        /// Dialog výstupního souboru matice  koeficientů Jaccard a Dice
        /// </summary>
        private SaveFileDialog SaveOutputFileDialog;

        /// <summary>
        /// Tlačítko vyvolání dialogu výstupního souboru matice  koeficientů Jaccard a Dice
        /// </summary>
        private Button OutputFileButton;
        #endregion

        /// <summary>
        /// Mez pro koeficenty Jaccard a Dice
        /// </summary>
        private double? Boundary
        {
            // Each read parses the text anew and, on failure, shows a warning box, so every read
            // of an invalid value (in ValidateInput and again in Calculate) pops its own message.
            get
            {
                double boundary;
                // The text box exists only while Jaccard or Dice is selected; for other functions
                // the property falls through to the warning and returns null.
                if (this.BoundaryTextBox != null)
                {
                    // Both decimal separators are accepted. "1,5" and "1.5" both parse as 1.5
                    // under the invariant culture, whatever the system locale is.
                    string text = this.BoundaryTextBox.Text.Replace(",", ".");

                    // NumberStyles.Any also admits thousands separators, currency symbols and
                    // exponents. "1.0e1" therefore parses as 10.
                    if (double.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out boundary))
                    {
                        return boundary;
                    }
                }

                MessageBox.Show("Neplatná hodnota parametru Mez.", "Neplatná hodnota parametru", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                return null;
            }
        }

        /// <summary>
        /// Parametr pro metodu ve třídě System.String pro rozdělení poledu více indexu dodaných pro parametr ValueField
        /// </summary>
        private readonly char[] indexSplit = new char[] { '~' };

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="index">Index řádku</param>
        /// <param name="topMargin">Svislý odstup budovaného prvku od horního okraje formuláře</param>
        /// <param name="height">Výška rádku</param>
        /// <param name="formControls">Kolekce ovládacích prvků formuláře</param>
        /// <param name="removeHandler">Obsluha události vyvolání odstranění řádku</param>
        /// <param name="functions">Slovník zobrazitelných názvů výpočetních funkcí</param>
        /// <param name="fields">Slovník názvů ukazatelů</param>
        public FunctionControlRow(int index, int topMargin, int height, Control.ControlCollection formControls, LinkLabelLinkClickedEventHandler removeHandler, Dictionary<Function, string> functions, Dictionary<int, string> fields)
        {
            // Index must be set before anything else, because the Suffix property and every later
            // layout step derive from it.
            this.Index = index;
            this.topMargin = topMargin;
            this.height = height;

            // The suffix makes control names unique per row. ChangeIndex later rewrites this same
            // "_n" part of each name.
            string suffix = "_" + index.ToString();
            // Rows stack vertically at fixed pitch. With topMargin 40, height 30 and index 2, this
            // row's top is 40 + 2·30 = 100.
            int top = topMargin + index * height;

            this.fields = fields;

            // The fixed controls start at the left margin. CreateLabel and CreateComboBox advance
            // this field by ref, so after the function combo it marks where the parameter controls
            // begin.
            this.left = leftMargin;

            this.formControls = formControls;

            this.controls = new List<Control>();
            this.parameterControls = new List<Control>();

            // The Create helpers add each new control to this.controls themselves. The loop below
            // relies on that to put the fixed controls on the form.
            this.FunctionLabel = this.CreateLabel("FunctionLabel", suffix, "Funkce", ref this.left, top + labelTopMargin, 43, 13);
            this.FunctionComboBox = this.CreateComboBox("FunctionComboBox", suffix, ref this.left, top, 140, 21, functions.ToList());

            // A local copy is passed by ref so that placing the remove link does not move
            // this.left, which the parameter controls still need.
            int odebratLabelLeftMargin = leftRemoveLinkLabel;
            // The link is stored in FieldLabel only until AddParameters runs. AddParameters
            // reassigns FieldLabel for functions that show a value field; the link itself stays in
            // this.controls.
            FieldLabel = this.CreateLinkLabel("RemoveRow", suffix, "Odebrat", ref odebratLabelLeftMargin, top + labelTopMargin, 49, 13, removeHandler);

            // Only the controls created so far (label, function combo, remove link) are added
            // here. Parameter controls are added to the form by AddParameters. Under Mono, adding
            // the function combo can already run its change handler, which appends parameter
            // controls to this.controls, so the count is taken before the loop.
            int fixedControlsCount = this.controls.Count;
            for (int i = 0; i < fixedControlsCount; i++)
            {
                formControls.Add(this.controls[i]);
            }

            // The function combo's change handler is attached after its DataSource is bound, so
            // the initial binding does not build parameters. This explicit call builds them for
            // the first function in the dictionary.
            this.AddParameters(functions.First().Key);

            // SetFields dereferences FieldComboBox unconditionally. It therefore depends on
            // AddParameters having created that combo, which happens for every function except LQ,
            // Jaccard and Dice.
            this.SetFields();
        }

        #region Metody vytvoření ovládacích prvků formuláře

        /// <summary>
        /// Vytvoření popisku
        /// </summary>
        /// <param name="name">Název</param>
        /// <param name="suffix">Přípona názvu (index řádku)</param>
        /// <param name="text">Text v popisku</param>
        /// <param name="left">Vodorovná pozice prvku na formuláři (na výstupu - vodorovná pozice pro další prvek)</param>
        /// <param name="top">Svislý odsazení od horního okraje formuláře</param>
        /// <param name="width">Šířka</param>
        /// <param name="height">Výška</param>
        /// <returns>Popisek</returns>
        private Label CreateLabel(string name, string suffix, string text, ref int left, int top, int width, int height)
        {
            Label label = new Label();
            label.Name = name + suffix;
            label.Text = text;
            label.Location = new Point(left, top);
            // With AutoSize on, the Size set next is only a starting value. Width is read after
            // that to advance the position.
            label.AutoSize = true;
            label.Size = new Size(width, height);

            this.controls.Add(label);

            // The caller's position moves past this label plus a small gap, so the paired input
            // sits right after its caption.
            left += label.Width + labelMargin;

            return label;
        }

        /// <summary>
        /// Vytvoření odkazu sobsluhou události
        /// </summary>
        /// <param name="name">Název</param>
        /// <param name="suffix">Přípona názvu (index řádku)</param>
        /// <param name="text">Text v popisku</param>
        /// <param name="left">Vodorovná pozice prvku na formuláři (na výstupu - vodorovná pozice pro další prvek)</param>
        /// <param name="top">Svislý odsazení od horního okraje formuláře</param>
        /// <param name="width">Šířka</param>
        /// <param name="height">Výška</param>
        /// <param name="removeHandler">Obsluha události vyvolání odstranění řádku</param>
        /// <returns>Popisek s odkazem</returns>
        private LinkLabel CreateLinkLabel(string name, string suffix, string text, ref int left, int top, int width, int height, LinkLabelLinkClickedEventHandler removeHandler)
        {
            LinkLabel label = new LinkLabel();
            label.Name = name + suffix;
            label.Text = text;
            label.Location = new Point(left, top);
            label.AutoSize = true;
            label.Size = new Size(width, height);
            // The handler comes from the owning form. This row only wires it up and never
            // unsubscribes it.
            label.LinkClicked += removeHandler;

            this.controls.Add(label);

            left += label.Width + labelMargin;

            return label;
        }

        /// <summary>
        /// Vytvoření nabídky
        /// </summary>
        /// <param name="name">Název</param>
        /// <param name="suffix">Přípona názvu (index řádku)</param>
        /// <param name="left">Vodorovná pozice prvku na formuláři (na výstupu - vodorovná pozice pro další prvek)</param>
        /// <param name="top">Svislý odsazení od horního okraje formuláře</param>
        /// <param name="width">Šířka</param>
        /// <param name="height">Výška</param>
        /// <param name="data">Zdroj dat - seznam položek nabídky</param>
        /// <param name="handler">Obsluha změny výběru</param>
        /// <returns>Nabídka</returns>
        private ComboBox CreateComboBox(string name, string suffix, ref int left, int top, int width, int height, List<KeyValuePair<int, string>> data = null, EventHandler handler = null)
        {
            ComboBox combo = new ComboBox();
            combo.Name = name + suffix;
            combo.Location = new Point(left, top);
            combo.Size = new Size(width, height);
            combo.FormattingEnabled = true;
            combo.DropDownStyle = ComboBoxStyle.DropDownList;

            // Value-field, weight and region combos are created without data. SetFields fills them
            // after AddParameters finishes.
            if (data != null)
            {
                combo.DataSource = data;
            }

            // Key and Value are the property names of KeyValuePair. SelectedValue therefore yields
            // the int key, which the ValueField, WeightField and RegionField getters cast
            // directly.
            combo.ValueMember = "Key";
            combo.DisplayMember = "Value";

            if (handler != null)
            {
                combo.SelectedIndexChanged += handler;
            }

            this.controls.Add(combo);

            left += combo.Width + controlMargin;

            return combo;
        }

        /// <summary>
        /// Vytvoření nabídky výpočetních funkcí
        /// </summary>
        /// <param name="name">Název</param>
        /// <param name="suffix">Přípona názvu (index řádku)</param>
        /// <param name="left">Vodorovná pozice prvku na formuláři (na výstupu - vodorovná pozice pro další prvek)</param>
        /// <param name="top">Svislý odsazení od horního okraje formuláře</param>
        /// <param name="width">Šířka</param>
        /// <param name="height">Výška</param>
        /// <param name="functions">Zdroj dat - seznam položek nabídky</param>
        /// <returns>Nabídka</returns>
        private ComboBox CreateComboBox(string name, string suffix, ref int left, int top, int width, int height, List<KeyValuePair<Function, string>> functions)
        {
            ComboBox combo = new ComboBox();
            combo.Name = name + suffix;
            combo.Location = new Point(left, top);
            combo.Size = new Size(width, height);
            combo.FormattingEnabled = true;
            combo.DropDownStyle = ComboBoxStyle.DropDownList;
            // DataSource is bound before the handler is attached, so binding the list does not
            // fire FunctionComboBox_SelectedIndexChanged while the row is still being built.
            combo.DataSource = functions;
            combo.ValueMember = "Key";
            combo.DisplayMember = "Value";

            // Changing the selected function rebuilds the parameter controls for this row.
            combo.SelectedIndexChanged += this.FunctionComboBox_SelectedIndexChanged;

            this.controls.Add(combo);

            left += combo.Width + controlMargin;

            return combo;
        }

        /// <summary>
        /// Vytvoření textového pole
        /// </summary>
        /// <param name="name">Název</param>
        /// <param name="suffix">Přípona názvu (index řádku)</param>
        /// <param name="left">Vodorovná pozice prvku na formuláři (na výstupu - vodorovná pozice pro další prvek)</param>
        /// <param name="top">Svislý odsazení od horního okraje formuláře</param>
        /// <param name="width">Šířka</param>
        /// <param name="height">Výška</param>
        /// <param name="alignment">Zarovnání textu</param>
        /// <returns>Textové pole</returns>
        private TextBox CreateTextBox(string name, string suffix, ref int left, int top, int width, int height, HorizontalAlignment alignment = HorizontalAlignment.Left)
        {
            TextBox textBox = new TextBox
            {
                Name = name + suffix,
                Location = new Point(left, top + textBoxTopMargin),
                Size = new System.Drawing.Size(width, height),
                TextAlign = alignment
            };

            this.controls.Add(textBox);

            left += textBox.Width + controlMargin;

            return textBox;
        }

        /// <summary>
        /// Vytvoření zaškrtávacího tlačítka
        /// </summary>
        /// <param name="name">Název</param>
        /// <param name="suffix">Přípona názvu (index řádku)</param>
        /// <param name="text">Text zaškrtávacího tlačítka</param>
        /// <param name="left">Vodorovná pozice prvku na formuláři (na výstupu - vodorovná pozice pro další prvek)</param>
        /// <param name="top">Svislý odsazení od horního okraje formuláře</param>
        /// <param name="width">Šířka</param>
        /// <returns>Zaškrtávací tlačítko</returns>
        private CheckBox CreateCheckBox(string name, string suffix, string text, ref int left, int top, int width)
        {
            CheckBox checkbox = new CheckBox
            {
                Name = name + suffix,
                Text = text,
                Location = new Point(left, top),
                Width = width
            };

            this.controls.Add(checkbox);

            left += checkbox.Width + controlMargin;

            return checkbox;
        }

        /// <summary>
        /// Vytvoření tlačítka
        /// </summary>
        /// <param name="name">Název</param>
        /// <param name="suffix">Přípona názvu (index řádku)</param>
        /// <param name="text"> Text tlačítka</param>
        /// <param name="left">Vodorovná pozice prvku na formuláři (na výstupu - vodorovná pozice pro další prvek)</param>
        /// <param name="top">Svislý odsazení od horního okraje formuláře</param>
        /// <param name="width">Šířka</param>
        /// <param name="height">Výška</param>
        /// <returns>Tlačítko</returns>
        private Button CreateButton(string name, string suffix, string text, ref int left, int top, int width, int height)
        {
            Button button = new Button
            {
                Name = name + suffix,
                Text = text,
                Location = new Point(left - 15, top),
                AutoSize = true,
                Size = new System.Drawing.Size(width, height)
            };

            // The advance uses the button's width after AutoSize has been applied, not the width
            // of 10 that was passed in.
            left += button.Width + controlMargin;
            this.controls.Add(button);
            return button;
        }

        /// <summary>
        /// Vytvoření dialogu pro výstupní soubor
        /// </summary>
        /// <param name="name">Název</param>
        /// <param name="suffix">Přípona názvu (index řádku)</param>
        /// <returns>Dialog pro výstupní soubor</returns>
        private SaveFileDialog CreateSaveFileDialog(string name, string suffix)
        {
            // The dialog is not added to this.controls, so ChangeIndex and SetTop do not reach it.
            // AddParameters and Dispose dispose it themselves.
            SaveFileDialog saveFileDialog = new SaveFileDialog
            {
                FileName = string.Empty,
                Filter = "CSV soubory|*.csv|Všechny soubory|*.*",
                DefaultExt = "csv",
                SupportMultiDottedExtensions = true,
            };
            return saveFileDialog;
        }
        #endregion

        #region Metody rozhraní
        /// <summary>
        /// Index řádku
        /// </summary>
        public int Index
        {
            get;
            private set;
        }
        
        /// <summary>
        /// Zobrazitelný název výpočetní funkce
        /// </summary>
        public Function Function
        {
            get
            {
                // The cast assumes the combo is bound to KeyValuePair<Function, string>.
                // SelectedValue is null before binding completes, which makes this cast throw.
                return (Function)this.FunctionComboBox.SelectedValue;
            }
        }

        /// <summary>
        /// Číslo pole pro výpočet
        /// </summary>
        public int ValueField
        {
            get
            {
                // The value-field combo exists only for functions that show it, and a disposed
                // earlier combo may still be referenced by the field. The check goes by the
                // current row's name in parameterControls.
                if (this.parameterControls.Any(x => x.Name == "FieldComboBox" + this.Suffix))
                {
                    return (int)this.FieldComboBox.SelectedValue;
                }

                // Zero is returned when the function has no value field, so Calculate then uses
                // column 0's name as the result label.
                return 0;
            }
        }

        /// <summary>
        /// Číslo pole s vahami
        /// </summary>
        public int WeightField
        {
            get
            {
                // When "Nevážený" is chosen, this returns -1, and Calculate treats any negative
                // value as unweighted.
                return (int)this.WeightComboBox.SelectedValue;
            }
        }

        /// <summary>
        /// Číslo pole s regionem
        /// </summary>
        public int RegionField
        {
            get
            {
                // When "Nezahrnovat" is chosen, this returns -1, and Calculate then skips the
                // decomposition.
                return (int)this.RegionComboBox.SelectedValue;
            }
        }

        /// <summary>
        /// Název výstupního souboru
        /// </summary>
        public string OutputFileName
        {
            get
            {
                return this.OutputFileTextBox.Text;
            }
        }

        /// <summary>
        /// Přípona názvu (index řádku)
        /// </summary>
        public string Suffix
        {
            get
            {
                return "_" + this.Index.ToString();
            }
        }

        /// <summary>
        /// Nastavení polí v nabídkách k výběru
        /// </summary>
        internal void SetFields()
        {
            // The dictionary is copied to a list because a DataSource needs an IList. Its order
            // follows the dictionary's enumeration.
            List<KeyValuePair<int, string>> values = fields.ToList();

            // Each combo gets its own list. Binding one list to several combos on the same form
            // would make them share a currency manager and move their selections together.
            this.FieldComboBox.DataSource = Clone(values);

            if (this.WeightComboBox != null)
            {
                // -1 is the sentinel for no weight. It is prepended, so it becomes the default
                // selection.
                this.WeightComboBox.DataSource = this.Clone(values, new KeyValuePair<int, string>(-1, "Nevážený"));
            }

            if (this.RegionComboBox != null)
            {
                // -1 is the sentinel for no region grouping. It is prepended, so it becomes the
                // default selection.
                this.RegionComboBox.DataSource = this.Clone(values, new KeyValuePair<int, string>(-1, "Nezahrnovat"));
            }
        }

        /// <summary>
        /// Zaměna indexu řádku - při odstranění jiného řádku
        /// </summary>
        /// <param name="delta">Přírůstek indexu</param>
        internal void ChangeIndex(int delta)
        {
            string oldSuffix = "_" + this.Index.ToString();
            // With delta -1, a row at index 3 moves to 2 and its names change from "_3" to "_2".
            this.Index += delta;
            string newSuffix = "_" + this.Index.ToString();

            // The new top follows the same rule as in the constructor, so the row moves up by one
            // row height for each step of delta.
            int top = this.topMargin + this.Index * this.height;

            foreach (Control control in this.controls)
            {
                // Labels, including the LinkLabel, are offset downward. All other controls, text
                // boxes included, go to the row top.
                int topOffset = 0;

                if (control is Label)
                {
                    topOffset = labelTopMargin;
                }

                control.Top = top + topOffset;

                // Replace acts on every occurrence of the old suffix in the name, not just its
                // end.
                control.Name = control.Name.Replace(oldSuffix, newSuffix);
            }
        }

        /// <summary>
        /// Výpočet funkce v prvku řádku výpočtů
        /// </summary>
        /// <param name="data">Vstupní data</param>
        /// <param name="descriptions">Popisy výsledků</param>
        /// <returns>Seznam výsledků</returns>
        internal List<double[,]> Calculate(double[][] data, List<string> descriptions)
        {
            List<double[,]> results = new List<double[,]>();

            Function function = this.Function;

            return results;
        }

        /// <summary>
        /// Výpočet funkce v prvku řádku výpočtů

        /// </summary>
        /// <param name="control">Prvek ovládání zdrojového souboru</param>
        /// <returns>List<Result></returns>
        internal List<Result> Calculate(FileControl control)
        {
            List<Result> results = new List<Result>();
            // The value field is read once, even for functions that ignore it, so the column name
            // keyed by the returned index must exist in control.Fields.
            string fieldName = control.Fields[this.ValueField];

            switch (this.Function)
            {
                case Function.Average:
                    // Weight is optional. A negative index (the -1 "Nevážený" entry) selects the
                    // unweighted variant.
                    if (this.WeightField >= 0)
                    {
                        string text = "Vážený průměr";

                        string description = string.Format("{0} ({1})", text, control.Fields[this.WeightField]);

                        // The columns come back in the order requested: data[0] holds values and
                        // data[1] holds weights.
                        double[][] data = control.GetColums(this.ValueField, this.WeightField);

                        double average = Calculations.Average(data[0], data[1]);

                        results.Add(new Result(description, fieldName, this.ValueField, average));

                        if (this.DataInfo.Checked)
                        {
                            // The value column's info is reported under both labels, but the
                            // second call takes the row counts from the weight column.
                            this.GetDataInfo(control, results, text, this.ValueField, this.ValueField);

                            this.GetDataInfo(control, results, text + " Váhy", this.ValueField, this.WeightField);
                        }
                    }
                    else
                    {
                        string text = "Průměr";
                        double value = Calculations.Average(control.GetColum(this.ValueField));

                        results.Add(new Result(text, fieldName, this.ValueField, value));

                        if (this.DataInfo.Checked)
                        {
                            this.GetDataInfo(control, results, text, this.ValueField, this.ValueField);
                        }
                    }

                    break;

                case Function.VariationCoefficient:
                    if (this.WeightField >= 0)
                    {
                        string text = "Vážený variační koeficient";

                        string description = string.Format("{0} ({1})", text, control.Fields[this.WeightField]);

                        double[][] data = control.GetColums(this.ValueField, this.WeightField);

                        double value = Calculations.VariationCoefficient(data[0], data[1]);

                        results.Add(new Result(description, fieldName, this.ValueField, value));

                        if (this.DataInfo.Checked)
                        {
                            this.GetDataInfo(control, results, text, this.ValueField, this.ValueField);
                            this.GetDataInfo(control, results, text + " Váhy", this.ValueField, this.WeightField);
                        }
                    }
                    else
                    {
                        string text = "Variační koeficient";
                        double value = Calculations.VariationCoefficient(control.GetColum(this.ValueField));

                        results.Add(new Result(text, fieldName, this.ValueField, value));

                        if (this.DataInfo.Checked)
                        {
                            this.GetDataInfo(control, results, text, this.ValueField, this.ValueField);
                        }
                    }

                    break;

                case Function.Gini:
                    if (this.WeightField >= 0)
                    {
                        string text = "Vážený Giniho koeficient";

                        string description = string.Format("{0} ({1})", text, control.Fields[this.WeightField]);

                        double[][] data = control.GetColums(this.ValueField, this.WeightField);

                        double value = Calculations.Gini(data[0], data[1]);

                        results.Add(new Result(description, fieldName, this.ValueField, value));

                        if (this.DataInfo.Checked)
                        {
                            this.GetDataInfo(control, results, text, this.ValueField, this.ValueField);
                            this.GetDataInfo(control, results, text + " Váhy", this.ValueField, this.WeightField);
                        }
                    }
                    else
                    {
                        string text = "Giniho koeficient";
                        double value = Calculations.Gini(control.GetColum(this.ValueField));

                        results.Add(new Result(text, fieldName, this.ValueField, value));

                        if (this.DataInfo.Checked)
                        {
                            this.GetDataInfo(control, results, text, this.ValueField, this.ValueField);
                        }
                    }

                    break;

                case Function.Theil:

                    // The four entries are: between-group part, its share of the total in percent,
                    // within-group part (total minus between), and its share in percent. With t =
                    // 0.5 and d = 0.2 the result is [0.2, 40, 0.3, 60]. A total of zero makes the
                    // percentages divide by zero.
                    Func<double, double, double[]> addResult = (t, d) => new double[] { d, (d / t) * 100, t - d, ((t - d) / t) * 100 };

                    if (this.WeightField >= 0)
                    {
                        // váha je zadána

                        if (this.RegionField >= 0)
                        {
                            // region je zadán -> rozklad na vnitrní a mezi skupinovou složku

                            string text = "Vážený Theilův koeficient";

                            string description = string.Format("{0} ({1},{2})", text, control.Fields[this.WeightField], control.Fields[this.RegionField]);

                            // With three columns requested, data[2] is the region column used for
                            // grouping.
                            double[][] data = control.GetColums(this.ValueField, this.WeightField, this.RegionField);

                            double theill = Calculations.Theill(data[0], data[1]);
                            double theillDecomposition = Calculations.TheillDecomposition(data[0], data[1], data[2]);

                            results.Add(new Result(description, fieldName, this.ValueField, theill));
                            // The decomposition results are computed before resampling so that
                            // both variants can be compared element by element.
                            double[] theillDecompositionResults = addResult(theill, theillDecomposition);

                            if (Resampling.Checked)
                            {
                                double theillDecompositionResampling = Calculations.TheillDecompositionResampling(data[0], data[1], data[2], control.SamplesCount);
                                double[] theillDecompositionResamplingResult = addResult(theill, theillDecompositionResampling);

                                // Each entry is the absolute gap between the plain and the
                                // resampled decomposition. Only the first two gaps (between part
                                // and its percentage) are reported.
                                double[] resampligResults = theillDecompositionResults.Zip(theillDecompositionResamplingResult, (x, y) => Math.Abs(x - y)).ToArray();

                                results.Add(new Result(string.Format("Mezi-skupinová složka ({0},{1})", control.Fields[this.WeightField], control.Fields[this.RegionField]), fieldName, this.ValueField, new double[] { theillDecompositionResults[0], resampligResults[0] }, false));
                                results.Add(new Result(string.Format("Mezi-skupinová složka (%) ({0},{1})", control.Fields[this.WeightField], control.Fields[this.RegionField]), fieldName, this.ValueField, new double[] { theillDecompositionResults[1], resampligResults[1] }, false));
                            }
                            else
                            {
                                results.Add(new Result(string.Format("Mezi-skupinová složka ({0},{1})", control.Fields[this.WeightField], control.Fields[this.RegionField]), fieldName, this.ValueField, new double[] { theillDecompositionResults[0] }, false));
                                results.Add(new Result(string.Format("Mezi-skupinová složka (%) ({0},{1})", control.Fields[this.WeightField], control.Fields[this.RegionField]), fieldName, this.ValueField, new double[] { theillDecompositionResults[1] }, false));
                            }

                            // Within-group results never carry a resampling gap, whether or not
                            // resampling is on.
                            results.Add(new Result(string.Format("Vnitro-skupinová složka ({0},{1})", control.Fields[this.WeightField], control.Fields[this.RegionField]), fieldName, this.ValueField, new double[] { theillDecompositionResults[2] }, false));
                            results.Add(new Result(string.Format("Vnitro-skupinová složka (%) ({0},{1})", control.Fields[this.WeightField], control.Fields[this.RegionField]), fieldName, this.ValueField, new double[] { theillDecompositionResults[3] }, false));

                            if (this.DataInfo.Checked)
                            {
                                this.GetDataInfo(control, results, text, this.ValueField, this.ValueField);
                                this.GetDataInfo(control, results, text + " Váhy", this.ValueField, this.WeightField);
                                this.GetDataInfo(control, results, text + " Region", this.ValueField, this.RegionField);
                            }
                        }
                        else
                        {
                            string text = "Vážený Theilův koeficient";

                            string description = string.Format("{0} ({1})", text, control.Fields[this.WeightField]);

                            double[][] data = control.GetColums(this.ValueField, this.WeightField);

                            double value = Calculations.Theill(data[0], data[1]);

                            results.Add(new Result(description, fieldName, this.ValueField, value));

                            if (this.DataInfo.Checked)
                            {
                                this.GetDataInfo(control, results, text, this.ValueField, this.ValueField);
                                this.GetDataInfo(control, results, text + " Váhy", this.ValueField, this.WeightField);
                            }
                        }
                    }
                    else
                    {
                        // váha není zadána

                        if (this.RegionField >= 0)
                        {
                            string text = "Theilův koeficient";

                            string description = string.Format("{0} (-,{1})", text, control.Fields[this.RegionField]);

                            double[][] data = control.GetColums(this.ValueField, this.RegionField);

                            // A null weight array selects the unweighted form of the Theil
                            // calculation.
                            double theill = Calculations.Theill(data[0], null);
                            double theillDecomposition = Calculations.TheillDecomposition(data[0], null, data[1]);

                            double[] theillDecompositionResults = addResult(theill, theillDecomposition);

                            results.Add(new Result(description, fieldName, this.ValueField, theill));
                            if (Resampling.Checked)
                            {
                                double theillDecompositionResampling = Calculations.TheillDecompositionResampling(data[0], null, data[1], control.SamplesCount);
                                double[] theillDecompositionResamplingResult = addResult(theill, theillDecompositionResampling);

                                double[] resampligResults = theillDecompositionResults.Zip(theillDecompositionResamplingResult, (x, y) => Math.Abs(x - y)).ToArray();

                                results.Add(new Result(string.Format("Mezi-skupinová složka (-,{0})", control.Fields[this.RegionField]), fieldName, this.ValueField, new double[] { theillDecompositionResults[0], resampligResults[0] }, false));
                                results.Add(new Result(string.Format("Mezi-skupinová složka (%) (-,{0})", control.Fields[this.RegionField]), fieldName, this.ValueField, new double[] { theillDecompositionResults[1], resampligResults[1] }, false));
                            }
                            else
                            {
                                results.Add(new Result(string.Format("Mezi-skupinová složka (-,{0})", control.Fields[this.RegionField]), fieldName, this.ValueField, new double[] { theillDecompositionResults[0] }, false));
                                results.Add(new Result(string.Format("Mezi-skupinová složka (%) (-,{0})", control.Fields[this.RegionField]), fieldName, this.ValueField, new double[] { theillDecompositionResults[1] }, false));
                            }

                            results.Add(new Result(string.Format("Vnitro-skupinová složka (-,{0})", control.Fields[this.RegionField]), fieldName, this.ValueField, new double[] { theillDecompositionResults[2] }, false));
                            results.Add(new Result(string.Format("Vnitro-skupinová složka (%) (-,{0})", control.Fields[this.RegionField]), fieldName, this.ValueField, new double[] { theillDecompositionResults[3] }, false));

                            if (this.DataInfo.Checked)
                            {
                                this.GetDataInfo(control, results, text, this.ValueField, this.ValueField);
                                this.GetDataInfo(control, results, text + " Region", this.ValueField, this.RegionField);
                            }
                        }
                        else
                        {
                            string text = "Theilův koeficient";

                            double[] data = control.GetColum(this.ValueField);

                            double value = Calculations.Theill(data, null);

                            results.Add(new Result(text, fieldName, this.ValueField, value));

                            if (this.DataInfo.Checked)
                            {
                                this.GetDataInfo(control, results, text, this.ValueField, this.ValueField);
                            }
                        }
                    }

                    break;

                case Function.LQ:

                    // LQ uses the whole matrix from the file control, so the value and weight
                    // selections play no part here.
                    double[,] lq = Calculations.LQ(control.GetMatrix());

                    results.Add(new Result("Lokalizacni kvocient", fieldName, this.ValueField, lq, false));
                    break;

                case Function.Jaccard:
                    try
                    {
                        // When no file is named, the result label keeps no file suffix.
                        string fileText = string.Empty;
                        string outputFilename = this.OutputFileName.Trim();

                        // The cast throws if Boundary is null, so ValidateInput must succeed
                        // first. The getter parses the text again here.
                        double[,] jaccard = Calculations.Jaccard(control.GetMatrix(), (double)this.Boundary, outputFilename);
                        // A 1×1 NaN matrix together with an empty file name is taken as the signal
                        // that there are too many rows for on-screen output. With a file name
                        // given, the same shape is reported as a normal result.
                        if (jaccard.GetLength(0) == 1 && jaccard.GetLength(1) == 1 && double.IsNaN(jaccard[0, 0]) && outputFilename == string.Empty)
                        {
                            results.Add(new Result("Upravený Jaccardův koeficient - počet řádků přesáhl 1000, použijte výstup do souboru", fieldName, this.ValueField, jaccard, true));
                        }
                        else
                        {
                            if (outputFilename != string.Empty) fileText = " - " + outputFilename;
                            results.Add(new Result("Upravený Jaccardův koeficient" + fileText, fieldName, this.ValueField, jaccard, true));
                        }
                    }
                    catch (OutOfMemoryException)
                    {
                        results.Add(new Result("Upravený Jaccardův koeficient - nedostatek paměti!", fieldName, this.ValueField, 0D));
                    }

                    break;

                case Function.Dice:
                    try
                    {
                        string fileText = string.Empty;
                        string outputFilename = this.OutputFileName.Trim();

                        double[,] dice = Calculations.Dice(control.GetMatrix(), (double)this.Boundary, outputFilename);

                        if (dice.GetLength(0) == 1 && dice.GetLength(1) == 1 && double.IsNaN(dice[0, 0]) && outputFilename == string.Empty)
                        {
                            results.Add(new Result("Upravený Diceho koeficient - počet řádků přesáhl 1000, použijte výstup do souboru", fieldName, this.ValueField, dice, true));
                        }
                        else
                        {
                            if (outputFilename != string.Empty) fileText = " - " + outputFilename;
                            results.Add(new Result("Upravený Diceho koeficient" + fileText, fieldName, this.ValueField, dice, true));
                        }
                    }
                    catch (OutOfMemoryException)
                    {
                        results.Add(new Result("Upravený Diceho koeficient - nedostatek paměti!", fieldName, this.ValueField, 0D));
                    }

                    break;

                #region Testovací funkce Vector a Matrix Test
                case Function.VectorTest:
                    double[] vector = control.GetColum(this.ValueField);
                    results.Add(new Result("Vectorovy test", fieldName, this.ValueField, vector, true));
                    break;

                case Function.MatrixTest:
                    double[][] matrix = control.GetMatrix();

                    // The dense matrix is sized with rows = length of the first inner array and
                    // columns = number of inner arrays. For example, 3 arrays of 5 values give a
                    // 5×3 matrix, with each inner array becoming one column.
                    var denseMatrix = new DenseMatrix(matrix[0].Count(), matrix.Count());

                    for (int i = 0; i < matrix.Count(); i++)
                    {
                        denseMatrix.SetColumn(i, matrix[i]);
                    }

                    results.Add(new Result("Maticový test", fieldName, this.ValueField, denseMatrix.ToArray(), false));
                    break;
                #endregion
            }

            return results;
        }

        /// <summary>
        /// Validace vstupních parametrů
        /// </summary>
        /// <returns>true - parametry jsou v pořádku; false - vstupní parametry nejsou v pořádku</returns>
        internal bool ValidateInput()
        {
            StringBuilder messages = new StringBuilder();

            switch (this.Function)
            {
                case Function.Jaccard:
                case Function.Dice:
                    // Boundary shows its own warning when the text does not parse, so an invalid
                    // value produces that message in addition to this one.
                    if (this.Boundary == null)
                    {
                        // povinný parametr Mez, není zadán
                        messages.AppendLine("Mez je povinný údaj.");
                    }
                    break;

                // ostatní funkce netřebují přídavné parametry
                case Function.LQ:
                    break;
            }

            // All collected messages are shown in one box, and any message makes the row invalid.
            if (messages.Length > 0)
            {
                MessageBox.Show(messages.ToString(), "Chybné parametry", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Přidání bodů do seznamu výsledků v dané struktuře
        /// </summary>
        /// <param name="control">Prvek ovládání zdrojového souboru</param>
        /// <param name="results">Seznam výsledků</param>
        /// <param name="insertBefore">Popis výsledku</param>
        /// <param name="field">Index ukazatele, pro nějž je aktuální výsledek</param>
        /// <param name="column">Index sloupce ukazatele, pro nějž je aktuální výsledek</param>
        private void GetDataInfo(FileControl control, List<Result> results, string insertBefore, int field, int column)
        {
            string pocatek = insertBefore + ": ";

            // field decides which name labels the result, and column decides whose row counts are
            // reported. The two may differ, as for weight and region info.
            results.Add(new Result(pocatek + "Číselné hodnoty", control.Fields[field], field, control.ColumsDataInfo[column].NumericalValues));
            // The wording follows the file control's setting: empty cells are either skipped or
            // replaced.
            results.Add(new Result(pocatek + (control.SkipEmpty ? "Vynechané" : "Nahrazené") + " prázdné hodnoty", control.Fields[field], field, control.ColumsDataInfo[column].EmptyValues));
            results.Add(new Result(pocatek + (control.SkipNonNumeric ? "Vynechané" : "Nahrazené") + " nečíselné hodnoty", control.Fields[field], field, control.ColumsDataInfo[column].NonNumericValues));
        }

        /// <summary>
        /// Převod vektoru do matice
        /// </summary>
        /// <param name="array">Matice pro doplnění</param>
        /// <param name="value">Vektor pro převod do matice</param>
        private void AddVector(List<double[,]> array, double[] value)
        {
            // The vector becomes a single-column matrix. Length 4 gives a 4×1 matrix.
            double[,] result = new double[value.Length, 1];

            for (int i = 0; i < value.Length; i++)
            {
                result[i, 0] = value[i];
            }

            array.Add(result);
        }

        /// <summary>
        /// Zrušení všech ovládacích prvků za účelem jejich smazání
        /// </summary>
        internal void Dispose()
        {
            // Disposing a control also removes it from its parent, so this takes the whole row off
            // the form.
            for (int i = 0; i < this.controls.Count; i++)
            {
                this.controls[i].Dispose();
            }
            this.SaveOutputFileDialog?.Dispose();
        }
        #endregion

        /// <summary>
        /// Obsluha události změny výpočetní funkce
        /// </summary>
        private void FunctionComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The parameters are rebuilt before SetFields, because SetFields fills the newly
            // created combos and needs FieldComboBox to exist.
            AddParameters(this.Function);
            SetFields();
        }

        /// <summary>
        /// Přidání ovládacích prvků v závislosti na výpočetní funkci
        /// </summary>
        /// <param name="function">Výpočetní funkce</param>
        private void AddParameters(Function function)
        {
            // Every rebuild starts at the position right after the function combo, so parameter
            // controls always start at the same x.
            int left = this.left;

            // Earlier parameter controls are disposed, which also removes them from the form,
            // and dropped from the row's controls before new ones are created in their place.
            for (int i = 0; i < this.parameterControls.Count; i++)
            {
                this.parameterControls[i].Dispose();
                this.controls.Remove(this.parameterControls[i]);
            }

            this.parameterControls.Clear();

            int top = this.topMargin + this.Index * this.height;

            // LQ, Jaccard and Dice work on the whole matrix, so they get no value-field selector.
            if ((function != Function.LQ) && (function != Function.Jaccard) && (function != Function.Dice))
            {
                this.FieldLabel = this.CreateLabel("FieldLabel", this.Suffix, "Ukazatel", ref left, top + labelTopMargin, 49, 13);
                this.parameterControls.Add(this.FieldLabel);
                this.FieldComboBox = this.CreateComboBox("FieldComboBox", this.Suffix, ref left, top, 121, 21);
                this.parameterControls.Add(this.FieldComboBox);
            }

            if ((function == Function.Average) || (function == Function.VariationCoefficient) || (function == Function.Gini) || (function == Function.Theil))
            {
                this.WeightLabel = this.CreateLabel("WeightLabel", this.Suffix, "Váhy", ref left, top + labelTopMargin, 34, 13);
                this.parameterControls.Add(this.WeightLabel);
                this.WeightComboBox = this.CreateComboBox("WeightComboBox", this.Suffix, ref left, top, 121, 21);
                this.parameterControls.Add(this.WeightComboBox);
            }

            if (function == Function.Theil)
            {
                this.RegionLabel = this.CreateLabel("RegionLabel", this.Suffix, "Region", ref left, top + labelTopMargin, 40, 13);
                this.parameterControls.Add(this.RegionLabel);
                this.RegionComboBox = this.CreateComboBox("RegionComboBox", this.Suffix, ref left, top, 121, 21);
                this.parameterControls.Add(this.RegionComboBox);
            }

            if ((function == Function.Jaccard) || (function == Function.Dice))
            {
                this.BoundaryLabel = this.CreateLabel("BoundaryLabel", this.Suffix, "Mez", ref left, top + labelTopMargin, 27, 13);
                this.parameterControls.Add(this.BoundaryLabel);
                this.BoundaryTextBox = this.CreateTextBox("BoundaryTextBox", this.Suffix, ref left, top, 50, 21, HorizontalAlignment.Left);
                // The default value uses a comma separator. The Boundary getter converts it to
                // "1.0" before parsing.
                this.BoundaryTextBox.Text = "1,0";
                this.parameterControls.Add(this.BoundaryTextBox);

                this.OutputFileLabel = this.CreateLabel("OutputFileLabel", this.Suffix, "Soubor", ref left, top + labelTopMargin, 40, 13);
                this.parameterControls.Add(this.OutputFileLabel);
                this.OutputFileTextBox = this.CreateTextBox("OutputFileTextBox", this.Suffix, ref left, top, 100, 21, HorizontalAlignment.Right);
                this.parameterControls.Add(this.OutputFileTextBox);
                // A fresh dialog is created on every rebuild, and the previous one is disposed.
                this.SaveOutputFileDialog?.Dispose();
                this.SaveOutputFileDialog = this.CreateSaveFileDialog("SaveOutputFileDialog", this.Suffix);
                this.OutputFileButton = this.CreateButton("OutputFileButton", this.Suffix, "...", ref left, top, 10, 21);
                this.OutputFileButton.Click += OutputFileButton_Click;
                this.parameterControls.Add(this.OutputFileButton);
            }

            if (function == Function.Theil)
            {
                this.Resampling = this.CreateCheckBox("Resampling", this.Suffix, "Převzorkování", ref left, top, 100);
                this.Resampling.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
                this.parameterControls.Add(this.Resampling);
            }

            if ((function == Function.Average) || (function == Function.VariationCoefficient) || (function == Function.Gini) || (function == Function.Theil))
            {
                this.DataInfo = this.CreateCheckBox("DataInfo", this.Suffix, "Detaily", ref left, top, 60);
                this.DataInfo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
                this.parameterControls.Add(this.DataInfo);
            }

            // Parameter controls are added to the form only after all of them exist. They are also
            // already in this.controls through the Create helpers.
            for (int i = 0; i < this.parameterControls.Count; i++)
            {
                this.formControls.Add(this.parameterControls[i]);
            }
        }

        /// <summary>
        /// Vyrobení kopie prvků výčtu
        /// </summary>
        /// <param name="values">Výčet</param>
        /// <returns>Kopie výčtu</returns>
        private List<KeyValuePair<int, string>> Clone(List<KeyValuePair<int, string>> values)
        {
            List<KeyValuePair<int, string>> clone = new List<KeyValuePair<int, string>>();

            for (int i = 0; i < values.Count; i++)
            {
                // KeyValuePair is a struct, so copying the items gives a separate list with no
                // shared state.
                clone.Add(values[i]);
            }

            return clone;
        }

        /// <summary>
        /// Vyrobení kopie prvků výčtu s předřaděním jedné hodnoty
        /// </summary>
        /// <param name="values">Výčet</param>
        /// <param name="first">Předřazená hodnota</param>
        /// <returns>Kopie výčtu</returns>
        private List<KeyValuePair<int, string>> Clone(List<KeyValuePair<int, string>> values, KeyValuePair<int, string> first)
        {
            List<KeyValuePair<int, string>> clone = new List<KeyValuePair<int, string>>();

            // The prepended item takes index 0, so it is the selection right after binding.
            clone.Add(first);

            for (int i = 0; i < values.Count; i++)
            {
                clone.Add(values[i]);
            }

            return clone;
        }

        /// <summary>
        /// Obsluha události vyvolání dialogu pro výstupní soubor
        /// </summary>
        private void OutputFileButton_Click(object sender, EventArgs e)
        {
            // The dialog exists only once Jaccard or Dice has been selected at least once.
            if (this.SaveOutputFileDialog != null)
            {
                DialogResult result = this.SaveOutputFileDialog.ShowDialog();

                if (result == DialogResult.OK)
                {
                    // Only the text is updated. The path is read again from the text box when
                    // Calculate runs.
                    this.OutputFileTextBox.Text = this.SaveOutputFileDialog.FileName;
                }
            }
        }

        /// <summary>
        /// Nastavení svislého odsazení - zadává se do metody při umisťování popisku nad tabulku výsledků
        /// </summary>
        /// <param name="topMargin">Svislé odsazení řádku od horního okraje</param>
        internal void SetTop(int topMargin)
        {
            // The stored margin is kept so that later ChangeIndex and AddParameters calls use the
            // new offset.
            this.topMargin = topMargin;
            int top = topMargin + this.Index * this.height;

            foreach (Control control in this.controls)
            {
                int topOffset = 0;

                if (control is Label)
                {
                    topOffset = labelTopMargin;
                }
                else if (control is TextBox)
                {
                    // Text boxes get their small offset here, matching CreateTextBox.
                    topOffset = textBoxTopMargin;
                }

                control.Top = top + topOffset;
            }
        }

        /// <summary>
        /// Nastavení počátku odkazu pro odstranění všech řádků - provádí hlavní formulář, který udržuje informaci o aktuální šířce okna formuláře
        /// </summary>
        /// <param name="left">Vodorovné odsazení odkazu na odstranění řádku od levého okraje</param>
        internal void SetRemoveLeft(int left)
        {
            foreach (Control control in this.controls)
            {
                if (control is LinkLabel)
                {
                    // The remove link is found by the "RemoveRow" part of its name, which
                    // ChangeIndex keeps while it rewrites the suffix.
                    if (control.Name.Contains("RemoveRow"))
                    {
                        control.Left = left;
                    }
                }
            }
        }
    }
}
