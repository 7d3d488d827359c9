namespace easystat
{
    partial class Form1
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.label1 = new System.Windows.Forms.Label();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.fileLocationTbox = new System.Windows.Forms.TextBox();
            this.button2 = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.fileHeaderCb = new System.Windows.Forms.CheckBox();
            this.columnTable = new System.Windows.Forms.TableLayoutPanel();
            this.button3 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(97, 81);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(65, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "file type:";
            // 
            // comboBox1
            // 
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.Items.AddRange(new object[] {
            "csv"});
            this.comboBox1.Location = new System.Drawing.Point(212, 81);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(121, 20);
            this.comboBox1.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(99, 120);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(0, 12);
            this.label2.TabIndex = 2;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(99, 120);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(89, 12);
            this.label3.TabIndex = 3;
            this.label3.Text = "file location:";
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(340, 118);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(71, 23);
            this.button1.TabIndex = 4;
            this.button1.Text = "open file";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // fileLocationTbox
            // 
            this.fileLocationTbox.Location = new System.Drawing.Point(212, 120);
            this.fileLocationTbox.Name = "fileLocationTbox";
            this.fileLocationTbox.Size = new System.Drawing.Size(121, 21);
            this.fileLocationTbox.TabIndex = 5;
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(340, 81);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(75, 23);
            this.button2.TabIndex = 6;
            this.button2.Text = "excel?";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(99, 159);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(77, 12);
            this.label4.TabIndex = 7;
            this.label4.Text = "file header:";
            // 
            // fileHeaderCb
            // 
            this.fileHeaderCb.AutoSize = true;
            this.fileHeaderCb.Checked = true;
            this.fileHeaderCb.CheckState = System.Windows.Forms.CheckState.Checked;
            this.fileHeaderCb.Location = new System.Drawing.Point(212, 159);
            this.fileHeaderCb.Name = "fileHeaderCb";
            this.fileHeaderCb.Size = new System.Drawing.Size(15, 14);
            this.fileHeaderCb.TabIndex = 8;
            this.fileHeaderCb.UseVisualStyleBackColor = true;
            this.fileHeaderCb.CheckedChanged += new System.EventHandler(this.fileHeaderCb_CheckedChanged);
            // 
            // columnTable
            // 
            this.columnTable.AutoScroll = true;
            this.columnTable.AutoScrollMinSize = new System.Drawing.Size(300, 0);
            this.columnTable.AutoSize = true;
            this.columnTable.ColumnCount = 3;
            this.columnTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 39.16501F));
            this.columnTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 60.83499F));
            this.columnTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 197F));
            this.columnTable.Location = new System.Drawing.Point(99, 235);
            this.columnTable.MaximumSize = new System.Drawing.Size(0, 500);
            this.columnTable.MinimumSize = new System.Drawing.Size(300, 0);
            this.columnTable.Name = "columnTable";
            this.columnTable.RowCount = 1;
            this.columnTable.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.columnTable.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 84F));
            this.columnTable.Size = new System.Drawing.Size(300, 84);
            this.columnTable.TabIndex = 9;
            this.columnTable.Paint += new System.Windows.Forms.PaintEventHandler(this.columnTable_Paint);
            // 
            // button3
            // 
            this.button3.Location = new System.Drawing.Point(99, 193);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(175, 23);
            this.button3.TabIndex = 10;
            this.button3.Text = "save statistical results";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Controls.Add(this.button3);
            this.Controls.Add(this.columnTable);
            this.Controls.Add(this.fileHeaderCb);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.fileLocationTbox);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.comboBox1);
            this.Controls.Add(this.label1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Form1";
            this.Text = "easystat";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox comboBox1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.TextBox fileLocationTbox;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.CheckBox fileHeaderCb;
        private System.Windows.Forms.TableLayoutPanel columnTable;
        private System.Windows.Forms.Button button3;
    }
}
