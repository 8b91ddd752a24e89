/*
 * Edits the mail and logging settings kept in the stmp table of an Access database at a fixed
 * path. On load the form copies the stmp fields into its text boxes and temperature radio buttons.
 * OK checks the period, writes every field back with one positional-parameter update, and closes
 * only when that write succeeds. Cancel closes without touching the table. Each handler opens its
 * own connection and closes it in a finally block, so no connection stays open while the form is
 * shown.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Drawing;
using System.Windows.Forms;

namespace WindowsFormsApplication2
{
    /// <summary>
    /// General Setting: shows and saves the single stmp row (mail server, login, sender, three
    /// recipients, logging period in minutes, temperature unit "c" or "f"). The caller re-reads the
    /// period through form1_Load when this form closes.
    /// </summary>
    public class generalsetting : System.Windows.Forms.Form
    {
        internal System.Windows.Forms.Label Label1;
        internal System.Windows.Forms.Label Label2;
        internal System.Windows.Forms.Label Label3;
        internal System.Windows.Forms.Label Label4;
        internal System.Windows.Forms.Label Label5;
        internal System.Windows.Forms.Label Label6;
        internal System.Windows.Forms.Label Label7;
        internal System.Windows.Forms.Label Label8;
        internal System.Windows.Forms.Label Label9;
        internal System.Windows.Forms.TextBox txtServer;
        internal System.Windows.Forms.TextBox txtUser;
        internal System.Windows.Forms.TextBox txtPsw;
        internal System.Windows.Forms.TextBox txtSender;
        internal System.Windows.Forms.TextBox txtEmail1;
        internal System.Windows.Forms.TextBox txtEmail2;
        internal System.Windows.Forms.TextBox txtEmail3;
        internal System.Windows.Forms.TextBox txtPeriod;
        /// <summary>
        /// radioC starts checked in the designer, so Celsius is shown when stmp has no rows or its
        /// temperature is anything but "f".
        /// </summary>
        internal System.Windows.Forms.RadioButton radioC;
        internal System.Windows.Forms.RadioButton radioF;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        private System.ComponentModel.IContainer components = null;

        public generalsetting()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fills the boxes from stmp. If there are several rows, the last one wins, as for the
        /// readers of period and temperature.
        /// </summary>
        private void generalsetting_Load(object sender, EventArgs e)
        {
            // The same connection string appears in button1_Click, so a change to the database
            // path must be made in both places.
            OleDbConnection conn = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb");
            try
            {
                conn.Open();
                OleDbCommand cmd = new OleDbCommand("SELECT server,userid,psw,sender,email1,email2,email3,period,temperature FROM stmp", conn);
                OleDbDataReader dr = cmd.ExecuteReader();
                // On an empty table the loop never runs, so the boxes stay blank and the designer
                // defaults remain.
                while (dr.Read())
                {
                    txtServer.Text = dr[0].ToString();
                    txtUser.Text = dr[1].ToString();
                    txtPsw.Text = dr[2].ToString();
                    txtSender.Text = dr[3].ToString();
                    txtEmail1.Text = dr[4].ToString();
                    txtEmail2.Text = dr[5].ToString();
                    txtEmail3.Text = dr[6].ToString();
                    txtPeriod.Text = dr[7].ToString();
                    // Readers test == "f"; anything else is Celsius.
                    if (dr[8].ToString() == "f")
                    {
                        radioF.Checked = true;
                    }
                    else
                    {
                        radioC.Checked = true;
                    }
                }
                dr.Close();
            }
            catch (Exception ex)
            {
                // On a failure the form stays open showing whatever fields were filled before the
                // error.
                MessageBox.Show(ex.Message);
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Saves the boxes into the stmp row and closes. The period must be a whole number of
        /// minutes, 0 or more (0 stops logging), because form1_Load does int.Parse(period).
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            int period;
            // int.TryParse accepts surrounding spaces and a sign but rejects blanks, decimals and
            // values above int.MaxValue. For example, " 15 " gives 15 and passes, "1.5" fails the
            // parse, and "-1" parses but fails period < 0.
            if (!int.TryParse(txtPeriod.Text, out period) || period < 0)
            {
                MessageBox.Show("Period must be a whole number of minutes (0 stops logging).");
                return;
            }

            OleDbConnection conn = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb");
            // The statement has no WHERE clause, so every stmp row receives these values. On an
            // empty table nothing is written, yet the form still closes.
            string update = "update stmp set server=?,userid=?,psw=?,sender=?,email1=?,email2=?,email3=?,period=?,temperature=?";
            try
            {
                conn.Open();
                OleDbCommand cmd = new OleDbCommand(update, conn);
                // Positional binding, in the order of the SET list.
                cmd.Parameters.AddWithValue("?", txtServer.Text);
                cmd.Parameters.AddWithValue("?", txtUser.Text);
                cmd.Parameters.AddWithValue("?", txtPsw.Text);
                cmd.Parameters.AddWithValue("?", txtSender.Text);
                cmd.Parameters.AddWithValue("?", txtEmail1.Text);
                cmd.Parameters.AddWithValue("?", txtEmail2.Text);
                cmd.Parameters.AddWithValue("?", txtEmail3.Text);
                // The stored text comes from the parsed number, so " 007" is saved as "7".
                cmd.Parameters.AddWithValue("?", period.ToString());
                // Only "f" or "c" is ever written, which matches the single == "f" test on load.
                cmd.Parameters.AddWithValue("?", radioF.Checked ? "f" : "c");
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                // This return skips this.Close so the user can correct the fields and retry; the
                // finally block still closes the connection.
                return;
            }
            finally
            {
                conn.Close();
            }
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

        /// <summary>
        /// The Load and both Click handlers are attached here, so removing these lines silently
        /// disconnects the reading and saving. TabIndex follows the label and box pairs from top to
        /// bottom.
        /// </summary>
        private void InitializeComponent()
        {
            this.Label1 = new System.Windows.Forms.Label();
            this.Label2 = new System.Windows.Forms.Label();
            this.Label3 = new System.Windows.Forms.Label();
            this.Label4 = new System.Windows.Forms.Label();
            this.Label5 = new System.Windows.Forms.Label();
            this.Label6 = new System.Windows.Forms.Label();
            this.Label7 = new System.Windows.Forms.Label();
            this.Label8 = new System.Windows.Forms.Label();
            this.Label9 = new System.Windows.Forms.Label();
            this.txtServer = new System.Windows.Forms.TextBox();
            this.txtUser = new System.Windows.Forms.TextBox();
            this.txtPsw = new System.Windows.Forms.TextBox();
            this.txtSender = new System.Windows.Forms.TextBox();
            this.txtEmail1 = new System.Windows.Forms.TextBox();
            this.txtEmail2 = new System.Windows.Forms.TextBox();
            this.txtEmail3 = new System.Windows.Forms.TextBox();
            this.txtPeriod = new System.Windows.Forms.TextBox();
            this.radioC = new System.Windows.Forms.RadioButton();
            this.radioF = new System.Windows.Forms.RadioButton();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // Label1
            // 
            this.Label1.AutoSize = true;
            this.Label1.Location = new System.Drawing.Point(14, 18);
            this.Label1.Name = "Label1";
            this.Label1.Size = new System.Drawing.Size(80, 15);
            this.Label1.TabIndex = 0;
            this.Label1.Text = "SMTP Server:";
            // 
            // txtServer
            // 
            this.txtServer.Location = new System.Drawing.Point(150, 15);
            this.txtServer.Name = "txtServer";
            this.txtServer.Size = new System.Drawing.Size(228, 23);
            this.txtServer.TabIndex = 1;
            // 
            // Label2
            // 
            this.Label2.AutoSize = true;
            this.Label2.Location = new System.Drawing.Point(14, 48);
            this.Label2.Name = "Label2";
            this.Label2.Size = new System.Drawing.Size(64, 15);
            this.Label2.TabIndex = 2;
            this.Label2.Text = "User Name:";
            // 
            // txtUser
            // 
            this.txtUser.Location = new System.Drawing.Point(150, 45);
            this.txtUser.Name = "txtUser";
            this.txtUser.Size = new System.Drawing.Size(228, 23);
            this.txtUser.TabIndex = 3;
            // 
            // Label3
            // 
            this.Label3.AutoSize = true;
            this.Label3.Location = new System.Drawing.Point(14, 78);
            this.Label3.Name = "Label3";
            this.Label3.Size = new System.Drawing.Size(62, 15);
            this.Label3.TabIndex = 4;
            this.Label3.Text = "Password:";
            // 
            // txtPsw
            // 
            this.txtPsw.Location = new System.Drawing.Point(150, 75);
            this.txtPsw.Name = "txtPsw";
            this.txtPsw.PasswordChar = '*';
            this.txtPsw.Size = new System.Drawing.Size(228, 23);
            this.txtPsw.TabIndex = 5;
            // 
            // Label4
            // 
            this.Label4.AutoSize = true;
            this.Label4.Location = new System.Drawing.Point(14, 108);
            this.Label4.Name = "Label4";
            this.Label4.Size = new System.Drawing.Size(46, 15);
            this.Label4.TabIndex = 6;
            this.Label4.Text = "Sender:";
            // 
            // txtSender
            // 
            this.txtSender.Location = new System.Drawing.Point(150, 105);
            this.txtSender.Name = "txtSender";
            this.txtSender.Size = new System.Drawing.Size(228, 23);
            this.txtSender.TabIndex = 7;
            // 
            // Label5
            // 
            this.Label5.AutoSize = true;
            this.Label5.Location = new System.Drawing.Point(14, 138);
            this.Label5.Name = "Label5";
            this.Label5.Size = new System.Drawing.Size(68, 15);
            this.Label5.TabIndex = 8;
            this.Label5.Text = "Recipient 1:";
            // 
            // txtEmail1
            // 
            this.txtEmail1.Location = new System.Drawing.Point(150, 135);
            this.txtEmail1.Name = "txtEmail1";
            this.txtEmail1.Size = new System.Drawing.Size(228, 23);
            this.txtEmail1.TabIndex = 9;
            // 
            // Label6
            // 
            this.Label6.AutoSize = true;
            this.Label6.Location = new System.Drawing.Point(14, 168);
            this.Label6.Name = "Label6";
            this.Label6.Size = new System.Drawing.Size(68, 15);
            this.Label6.TabIndex = 10;
            this.Label6.Text = "Recipient 2:";
            // 
            // txtEmail2
            // 
            this.txtEmail2.Location = new System.Drawing.Point(150, 165);
            this.txtEmail2.Name = "txtEmail2";
            this.txtEmail2.Size = new System.Drawing.Size(228, 23);
            this.txtEmail2.TabIndex = 11;
            // 
            // Label7
            // 
            this.Label7.AutoSize = true;
            this.Label7.Location = new System.Drawing.Point(14, 198);
            this.Label7.Name = "Label7";
            this.Label7.Size = new System.Drawing.Size(68, 15);
            this.Label7.TabIndex = 12;
            this.Label7.Text = "Recipient 3:";
            // 
            // txtEmail3
            // 
            this.txtEmail3.Location = new System.Drawing.Point(150, 195);
            this.txtEmail3.Name = "txtEmail3";
            this.txtEmail3.Size = new System.Drawing.Size(228, 23);
            this.txtEmail3.TabIndex = 13;
            // 
            // Label8
            // 
            this.Label8.AutoSize = true;
            this.Label8.Location = new System.Drawing.Point(14, 228);
            this.Label8.Name = "Label8";
            this.Label8.Size = new System.Drawing.Size(130, 15);
            this.Label8.TabIndex = 14;
            this.Label8.Text = "Log Period (minutes):";
            // 
            // txtPeriod
            // 
            this.txtPeriod.Location = new System.Drawing.Point(150, 225);
            this.txtPeriod.Name = "txtPeriod";
            this.txtPeriod.Size = new System.Drawing.Size(80, 23);
            this.txtPeriod.TabIndex = 15;
            // 
            // Label9
            // 
            this.Label9.AutoSize = true;
            this.Label9.Location = new System.Drawing.Point(14, 258);
            this.Label9.Name = "Label9";
            this.Label9.Size = new System.Drawing.Size(80, 15);
            this.Label9.TabIndex = 16;
            this.Label9.Text = "Temperature:";
            // 
            // radioC
            // 
            this.radioC.AutoSize = true;
            this.radioC.Checked = true;
            this.radioC.Location = new System.Drawing.Point(150, 256);
            this.radioC.Name = "radioC";
            this.radioC.Size = new System.Drawing.Size(60, 19);
            this.radioC.TabIndex = 17;
            this.radioC.TabStop = true;
            this.radioC.Text = "°C";
            // 
            // radioF
            // 
            this.radioF.AutoSize = true;
            this.radioF.Location = new System.Drawing.Point(220, 256);
            this.radioF.Name = "radioF";
            this.radioF.Size = new System.Drawing.Size(60, 19);
            this.radioF.TabIndex = 18;
            this.radioF.Text = "°F";
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(184, 295);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(87, 29);
            this.button1.TabIndex = 19;
            this.button1.Text = "ok";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(291, 295);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(87, 29);
            this.button2.TabIndex = 20;
            this.button2.Text = "cancel";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // generalsetting
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(395, 340);
            this.Controls.Add(this.Label1);
            this.Controls.Add(this.txtServer);
            this.Controls.Add(this.Label2);
            this.Controls.Add(this.txtUser);
            this.Controls.Add(this.Label3);
            this.Controls.Add(this.txtPsw);
            this.Controls.Add(this.Label4);
            this.Controls.Add(this.txtSender);
            this.Controls.Add(this.Label5);
            this.Controls.Add(this.txtEmail1);
            this.Controls.Add(this.Label6);
            this.Controls.Add(this.txtEmail2);
            this.Controls.Add(this.Label7);
            this.Controls.Add(this.txtEmail3);
            this.Controls.Add(this.Label8);
            this.Controls.Add(this.txtPeriod);
            this.Controls.Add(this.Label9);
            this.Controls.Add(this.radioC);
            this.Controls.Add(this.radioF);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.button2);
            this.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "generalsetting";
            this.Text = "General Setting";
            this.Load += new System.EventHandler(this.generalsetting_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
