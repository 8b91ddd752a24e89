/*
 * Lets the user view and edit the connection settings kept in the databaseinfo table of the Access
 * file C:\pdu.mdb. On load, the form copies the databaseinfo rows into the engine list, text boxes
 * and check box. The ok button writes the current control values back with one parameterized
 * update and then closes the form; cancel closes it with nothing written. Each handler opens its
 * own Jet connection and closes it in finally, so no connection is shared between them.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Drawing;
using System.Windows.Forms;

namespace WindowsFormsApplication2
{
    /// <summary>
    /// Database Setting: shows and saves the local databaseinfo row. Every reader takes it by
    /// position: [0] servername ("mysql" or "mssql"), [1] server, [2] databasename, [3] userid,
    /// [4] psw, [5] statu ("1" = log tables in that server, otherwise C:\pdu.mdb).
    /// </summary>
    public class databassetting : System.Windows.Forms.Form
    {
        internal System.Windows.Forms.Label Label1;
        internal System.Windows.Forms.Label Label2;
        internal System.Windows.Forms.Label Label3;
        internal System.Windows.Forms.Label Label4;
        internal System.Windows.Forms.Label Label5;
        internal System.Windows.Forms.ComboBox comboBox1;
        internal System.Windows.Forms.TextBox txtServer;
        internal System.Windows.Forms.TextBox txtDatabase;
        internal System.Windows.Forms.TextBox txtUser;
        internal System.Windows.Forms.TextBox txtPsw;
        internal System.Windows.Forms.CheckBox checkBox1;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        /// <summary>
        /// Nothing in this form adds to this container, so it stays null and Dispose skips it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public databassetting()
        {
            // Creates the controls and wires the Load and Click handlers, so the controls exist
            // before any handler reads or fills them.
            InitializeComponent();
        }

        /// <summary>
        /// Fills the boxes from databaseinfo, by position as every reader does. If there are
        /// several rows, the last one wins. An engine other than "mysql" or "mssql" (the seed
        /// has "") leaves the combo empty.
        /// </summary>
        private void databassetting_Load(object sender, EventArgs e)
        {
            OleDbConnection conn = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb");
            try
            {
                conn.Open();
                OleDbCommand cmd = new OleDbCommand("SELECT * FROM databaseinfo", conn);
                OleDbDataReader dr = cmd.ExecuteReader();
                while (dr.Read())
                {
                    // IndexOf needs an exact text match: "mssql" gives index 1, while "MySQL"
                    // gives -1, which clears the selection.
                    comboBox1.SelectedIndex = comboBox1.Items.IndexOf(dr[0].ToString());
                    txtServer.Text = dr[1].ToString();
                    txtDatabase.Text = dr[2].ToString();
                    txtUser.Text = dr[3].ToString();
                    txtPsw.Text = dr[4].ToString();
                    // Only the exact text "1" ticks the box; "0", "" or a null field leave it
                    // clear.
                    checkBox1.Checked = dr[5].ToString() == "1";
                }
                dr.Close();
            }
            catch (Exception ex)
            {
                // If reading fails partway, the form still opens, showing whatever fields were
                // filled before the error.
                MessageBox.Show(ex.Message);
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Saves the boxes into the databaseinfo row and closes.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            OleDbConnection conn = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb");
            // With no WHERE clause, the update writes these values to every row of databaseinfo.
            string update = "update databaseinfo set servername=?,server=?,databasename=?,userid=?,psw=?,statu=?";
            try
            {
                conn.Open();
                OleDbCommand cmd = new OleDbCommand(update, conn);
                // Positional binding, in the order of the SET list.
                cmd.Parameters.AddWithValue("?", comboBox1.Text);
                cmd.Parameters.AddWithValue("?", txtServer.Text);
                cmd.Parameters.AddWithValue("?", txtDatabase.Text);
                cmd.Parameters.AddWithValue("?", txtUser.Text);
                cmd.Parameters.AddWithValue("?", txtPsw.Text);
                // Saved as the text "1" or "0", the same form Load compares against.
                cmd.Parameters.AddWithValue("?", checkBox1.Checked ? "1" : "0");
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                // Returning here keeps the form open so the values can be corrected; finally still
                // closes the connection first.
                return;
            }
            finally
            {
                conn.Close();
            }
            // Reached only after the update has run without throwing.
            this.Close();
        }

        /// <summary>
        /// Cancel closes without writing.
        /// </summary>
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
            this.Label1 = new System.Windows.Forms.Label();
            this.Label2 = new System.Windows.Forms.Label();
            this.Label3 = new System.Windows.Forms.Label();
            this.Label4 = new System.Windows.Forms.Label();
            this.Label5 = new System.Windows.Forms.Label();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.txtServer = new System.Windows.Forms.TextBox();
            this.txtDatabase = new System.Windows.Forms.TextBox();
            this.txtUser = new System.Windows.Forms.TextBox();
            this.txtPsw = new System.Windows.Forms.TextBox();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // Label1
            // 
            this.Label1.AutoSize = true;
            this.Label1.Location = new System.Drawing.Point(14, 18);
            this.Label1.Name = "Label1";
            this.Label1.Size = new System.Drawing.Size(48, 15);
            this.Label1.TabIndex = 0;
            this.Label1.Text = "Engine:";
            // 
            // comboBox1
            // 
            this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox1.Items.AddRange(new object[] {
            "mysql",
            "mssql"});
            this.comboBox1.Location = new System.Drawing.Point(120, 15);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(120, 23);
            this.comboBox1.TabIndex = 1;
            // 
            // Label2
            // 
            this.Label2.AutoSize = true;
            this.Label2.Location = new System.Drawing.Point(14, 48);
            this.Label2.Name = "Label2";
            this.Label2.Size = new System.Drawing.Size(44, 15);
            this.Label2.TabIndex = 2;
            this.Label2.Text = "Server:";
            // 
            // txtServer
            // 
            this.txtServer.Location = new System.Drawing.Point(120, 45);
            this.txtServer.Name = "txtServer";
            this.txtServer.Size = new System.Drawing.Size(228, 23);
            this.txtServer.TabIndex = 3;
            // 
            // Label3
            // 
            this.Label3.AutoSize = true;
            this.Label3.Location = new System.Drawing.Point(14, 78);
            this.Label3.Name = "Label3";
            this.Label3.Size = new System.Drawing.Size(62, 15);
            this.Label3.TabIndex = 4;
            this.Label3.Text = "Database:";
            // 
            // txtDatabase
            // 
            this.txtDatabase.Location = new System.Drawing.Point(120, 75);
            this.txtDatabase.Name = "txtDatabase";
            this.txtDatabase.Size = new System.Drawing.Size(228, 23);
            this.txtDatabase.TabIndex = 5;
            // 
            // Label4
            // 
            this.Label4.AutoSize = true;
            this.Label4.Location = new System.Drawing.Point(14, 108);
            this.Label4.Name = "Label4";
            this.Label4.Size = new System.Drawing.Size(70, 15);
            this.Label4.TabIndex = 6;
            this.Label4.Text = "User Name:";
            // 
            // txtUser
            // 
            this.txtUser.Location = new System.Drawing.Point(120, 105);
            this.txtUser.Name = "txtUser";
            this.txtUser.Size = new System.Drawing.Size(228, 23);
            this.txtUser.TabIndex = 7;
            // 
            // Label5
            // 
            this.Label5.AutoSize = true;
            this.Label5.Location = new System.Drawing.Point(14, 138);
            this.Label5.Name = "Label5";
            this.Label5.Size = new System.Drawing.Size(62, 15);
            this.Label5.TabIndex = 8;
            this.Label5.Text = "Password:";
            // 
            // txtPsw
            // 
            this.txtPsw.Location = new System.Drawing.Point(120, 135);
            this.txtPsw.Name = "txtPsw";
            this.txtPsw.PasswordChar = '*';
            this.txtPsw.Size = new System.Drawing.Size(228, 23);
            this.txtPsw.TabIndex = 9;
            // 
            // checkBox1
            // 
            this.checkBox1.AutoSize = true;
            this.checkBox1.Location = new System.Drawing.Point(120, 167);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new System.Drawing.Size(200, 19);
            this.checkBox1.TabIndex = 10;
            this.checkBox1.Text = "Use this database for logs";
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(154, 205);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(87, 29);
            this.button1.TabIndex = 11;
            this.button1.Text = "ok";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(261, 205);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(87, 29);
            this.button2.TabIndex = 12;
            this.button2.Text = "cancel";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // databassetting
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(365, 250);
            this.Controls.Add(this.Label1);
            this.Controls.Add(this.comboBox1);
            this.Controls.Add(this.Label2);
            this.Controls.Add(this.txtServer);
            this.Controls.Add(this.Label3);
            this.Controls.Add(this.txtDatabase);
            this.Controls.Add(this.Label4);
            this.Controls.Add(this.txtUser);
            this.Controls.Add(this.Label5);
            this.Controls.Add(this.txtPsw);
            this.Controls.Add(this.checkBox1);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.button2);
            this.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "databassetting";
            this.Text = "Database Setting";
            this.Load += new System.EventHandler(this.databassetting_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
