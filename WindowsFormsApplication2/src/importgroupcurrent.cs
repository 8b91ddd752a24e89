/*
 * Builds a parameterized query over the groupinfo table from the chosen group and date mode, runs
 * it through logstore.Select, and passes the result with the typed path to logstore.WriteCsv. At
 * load the group box is filled from the active rows of userinfo read through logstore.Local.
 * Export then reads the controls afresh on each click. A confirmation with the row count follows
 * only a non-null table and a successful write.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace WindowsFormsApplication2
{
    /// <summary>
    /// Export Group Current Summary to CSV: writes the chosen group's groupinfo rows ("All Device": all
    /// groups) of a month (any year) or of a range of days to a CSV file, from the store that
    /// databaseinfo selects.
    /// </summary>
    public class importgroupcurrent : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// Starts with the "All Device" entry from the designer, and group names are appended after
        /// it at load; typed text is used as it stands.
        /// </summary>
        private System.Windows.Forms.ComboBox comboBox1;
        private System.Windows.Forms.RadioButton radioButton1;
        private System.Windows.Forms.DateTimePicker dateTimePicker1;
        private System.Windows.Forms.RadioButton radioButton2;
        private System.Windows.Forms.DateTimePicker dateTimePicker2;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.DateTimePicker dateTimePicker3;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        private System.ComponentModel.IContainer components = null;

        public importgroupcurrent()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Lists the active groups after "All Device".
        /// </summary>
        private void importgroupcurrent_Load(object sender, EventArgs e)
        {
            // Each active userinfo row names a device, so one group can appear on many rows; only
            // column 0, groupname, is read.
            foreach (DataRow r in logstore.Local("SELECT groupname,devicename FROM userinfo where statu='1'").Rows)
            {
                // Blank names are dropped, and the Contains check keeps one entry per group; a
                // group literally named "All Device" is never added, since the seeded entry
                // already matches.
                if (r[0].ToString() != "" && !comboBox1.Items.Contains(r[0].ToString()))
                {
                    comboBox1.Items.Add(r[0].ToString());
                }
            }
        }

        /// <summary>
        /// Month mode compares month(grouptime); a range runs from the start day 00:00:00 to the end day 23:59:59.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            string sql = "SELECT * FROM groupinfo WHERE ";
            List<object> values = new List<object>();
            // Choosing "All Device" drops the group condition, so rows of every group are
            // exported.
            if (comboBox1.Text != "All Device")
            {
                sql += "groupname = ? AND ";
                values.Add(comboBox1.Text);
            }
            if (radioButton1.Checked)
            {
                // Picking 3 on the spinner binds 3, so groupinfo rows from March of every stored
                // year match.
                sql += "month(grouptime) = ?";
                values.Add(dateTimePicker1.Value.Month);
            }
            else
            {
                sql += "grouptime BETWEEN ? AND ?";
                values.Add(dateTimePicker2.Value.ToString("yyyy/MM/dd") + " 00:00:00");
                // Ending at 23:59:59 rather than at midnight keeps rows stamped later on the end
                // day inside the range.
                values.Add(dateTimePicker3.Value.ToString("yyyy/MM/dd") + " 23:59:59");
            }
            DataTable rows = logstore.Select(sql + " ORDER BY grouptime", values.ToArray());
            // The null check short-circuits, so a failed select skips both the write and the
            // message.
            if (rows != null && logstore.WriteCsv(rows, textBox1.Text))
            {
                MessageBox.Show(rows.Rows.Count + " records exported to " + textBox1.Text);
            }
        }

        /// <summary>
        /// Picks the file; the path stays editable in the box.
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {
            logstore.ChooseFile(textBox1);
        }

        private void button2_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.radioButton1 = new System.Windows.Forms.RadioButton();
            this.dateTimePicker1 = new System.Windows.Forms.DateTimePicker();
            this.radioButton2 = new System.Windows.Forms.RadioButton();
            this.dateTimePicker2 = new System.Windows.Forms.DateTimePicker();
            this.label2 = new System.Windows.Forms.Label();
            this.dateTimePicker3 = new System.Windows.Forms.DateTimePicker();
            this.label3 = new System.Windows.Forms.Label();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.button3 = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(14, 18);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(60, 15);
            this.label1.TabIndex = 0;
            this.label1.Text = "Group:";
            // 
            // comboBox1
            // 
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.Items.AddRange(new object[] {
            "All Device"});
            this.comboBox1.Location = new System.Drawing.Point(105, 15);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(228, 23);
            this.comboBox1.TabIndex = 1;
            this.comboBox1.Text = "All Device";
            // 
            // radioButton1
            // 
            this.radioButton1.AutoSize = true;
            this.radioButton1.Location = new System.Drawing.Point(14, 48);
            this.radioButton1.Name = "radioButton1";
            this.radioButton1.Size = new System.Drawing.Size(80, 19);
            this.radioButton1.TabIndex = 2;
            this.radioButton1.Text = "Month:";
            this.radioButton1.UseVisualStyleBackColor = true;
            // 
            // dateTimePicker1
            // 
            this.dateTimePicker1.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dateTimePicker1.CustomFormat = "MM";
            this.dateTimePicker1.ShowUpDown = true;
            this.dateTimePicker1.Location = new System.Drawing.Point(105, 47);
            this.dateTimePicker1.Name = "dateTimePicker1";
            this.dateTimePicker1.Size = new System.Drawing.Size(60, 23);
            this.dateTimePicker1.TabIndex = 3;
            // 
            // radioButton2
            // 
            this.radioButton2.AutoSize = true;
            this.radioButton2.Checked = true;
            this.radioButton2.Location = new System.Drawing.Point(14, 80);
            this.radioButton2.Name = "radioButton2";
            this.radioButton2.Size = new System.Drawing.Size(80, 19);
            this.radioButton2.TabIndex = 4;
            this.radioButton2.TabStop = true;
            this.radioButton2.Text = "From:";
            this.radioButton2.UseVisualStyleBackColor = true;
            // 
            // dateTimePicker2
            // 
            this.dateTimePicker2.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dateTimePicker2.CustomFormat = "yyyy/MM/dd";
            this.dateTimePicker2.Location = new System.Drawing.Point(105, 79);
            this.dateTimePicker2.Name = "dateTimePicker2";
            this.dateTimePicker2.Size = new System.Drawing.Size(100, 23);
            this.dateTimePicker2.TabIndex = 5;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(211, 82);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(22, 15);
            this.label2.TabIndex = 6;
            this.label2.Text = "To:";
            // 
            // dateTimePicker3
            // 
            this.dateTimePicker3.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dateTimePicker3.CustomFormat = "yyyy/MM/dd";
            this.dateTimePicker3.Location = new System.Drawing.Point(233, 79);
            this.dateTimePicker3.Name = "dateTimePicker3";
            this.dateTimePicker3.Size = new System.Drawing.Size(100, 23);
            this.dateTimePicker3.TabIndex = 7;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(14, 114);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(30, 15);
            this.label3.TabIndex = 8;
            this.label3.Text = "File:";
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(105, 111);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(190, 23);
            this.textBox1.TabIndex = 9;
            // 
            // button3
            // 
            this.button3.Location = new System.Drawing.Point(301, 110);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(32, 29);
            this.button3.TabIndex = 10;
            this.button3.Text = "...";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(141, 153);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(87, 29);
            this.button1.TabIndex = 11;
            this.button1.Text = "export";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(246, 153);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(87, 29);
            this.button2.TabIndex = 12;
            this.button2.Text = "cancel";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // importgroupcurrent
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(350, 197);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.button3);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.dateTimePicker3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.dateTimePicker2);
            this.Controls.Add(this.radioButton2);
            this.Controls.Add(this.dateTimePicker1);
            this.Controls.Add(this.radioButton1);
            this.Controls.Add(this.comboBox1);
            this.Controls.Add(this.label1);
            this.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "importgroupcurrent";
            this.Text = "Export Group Current Summary to CSV";
            this.Load += new System.EventHandler(this.importgroupcurrent_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
