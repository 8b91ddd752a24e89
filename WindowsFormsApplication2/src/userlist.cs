/*
 * Manages login accounts kept in userinfo beside the device-group rows, and tells them apart by an
 * empty groupname in every query. loadusers fills users and listBox1 in the same row order, so a
 * list index maps straight to a row. Each change handler writes to the database and then calls
 * loadusers to rebuild both. The text boxes show the selected row, but Change and Delete act on
 * that row's userid, not on the name box.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Drawing;
using System.Windows.Forms;

namespace WindowsFormsApplication2
{
    /// <summary>
    /// User List: the login accounts, i.e. the userinfo rows with an empty groupname. Rows with a
    /// groupname are device groups and are never touched here. Permission "1" lets a user edit
    /// devices in Form3 (userstatu); anything else is view only.
    /// </summary>
    public class userlist : System.Windows.Forms.Form
    {
        internal System.Windows.Forms.ListBox listBox1;
        internal System.Windows.Forms.Label Label1;
        internal System.Windows.Forms.Label Label2;
        internal System.Windows.Forms.TextBox txtUser;
        internal System.Windows.Forms.TextBox txtPsw;
        internal System.Windows.Forms.CheckBox chkPermission;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.Button button4;
        private System.ComponentModel.IContainer components = null;
        // The accounts shown in listBox1, in the same order.
        private DataTable users = new DataTable();

        public userlist()
        {
            InitializeComponent();
        }

        private void userlist_Load(object sender, EventArgs e)
        {
            loadusers();
        }

        /// <summary>
        /// Reads the account rows into users and lists their user names.
        /// </summary>
        private void loadusers()
        {
            // A fresh table drops the old rows and columns. The list is cleared along with it, so
            // indexes stay aligned with rows.
            users = new DataTable();
            listBox1.Items.Clear();
            OleDbConnection conn = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb");
            try
            {
                conn.Open();
                OleDbCommand cmd = new OleDbCommand("SELECT userid,psw,permission FROM userinfo where groupname=''", conn);
                OleDbDataAdapter da = new OleDbDataAdapter(cmd);
                // After a failed fill, users holds only what was read, and the list shows just
                // those names.
                da.Fill(users);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                conn.Close();
            }
            foreach (DataRow row in users.Rows)
            {
                listBox1.Items.Add(row[0].ToString());
            }
        }

        /// <summary>
        /// Shows the selected account in the boxes.
        /// </summary>
        private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // With nothing selected the index is -1, and the boxes keep their text.
            if (listBox1.SelectedIndex < 0)
            {
                return;
            }
            DataRow row = users.Rows[listBox1.SelectedIndex];
            txtUser.Text = row[0].ToString();
            txtPsw.Text = row[1].ToString();
            // Only the exact text "1" ticks the box; any other stored value shows as view only.
            chkPermission.Checked = row[2].ToString() == "1";
        }

        /// <summary>
        /// Add: refuses an empty name or a name that already has an account, then inserts an
        /// account row with the next numeric id (deviceadddevicegroup does int.Parse on ids).
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            if (txtUser.Text == "")
            {
                MessageBox.Show("Please enter a user name.");
                return;
            }

            bool exists = false;
            int id = 0;
            OleDbConnection conn = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb");
            try
            {
                conn.Open();
                // Only account rows count as duplicates, so a group row with the same userid does
                // not block the name.
                OleDbCommand cmd = new OleDbCommand("SELECT userid FROM userinfo where userid=? and groupname=''", conn);
                cmd.Parameters.AddWithValue("?", txtUser.Text);
                OleDbDataReader dr = cmd.ExecuteReader();
                while (dr.Read())
                {
                    exists = true;
                }
                dr.Close();

                // The new id is the highest id plus one.
                cmd = new OleDbCommand("SELECT id FROM userinfo", conn);
                dr = cmd.ExecuteReader();
                while (dr.Read())
                {
                    // Ids are read from every row, accounts and groups alike, so the new id is
                    // above all of them: ids 3, 7 and 5 give 8, and an empty table gives 1.
                    int rowid = int.Parse(dr[0].ToString());
                    if (rowid > id)
                    {
                        id = rowid;
                    }
                }
                dr.Close();

                // This check comes before any write, so a duplicate adds nothing. The return still
                // passes through finally but skips the reload.
                if (exists)
                {
                    MessageBox.Show(txtUser.Text + " is already existed!");
                    return;
                }

                // New accounts get statu '0' and an empty groupname and devicename. OLE DB binds
                // the four ? marks by position, so the parameter order must match.
                cmd = new OleDbCommand("insert into userinfo(id,userid,psw,groupname,devicename,statu,permission) values (?,?,?,'','','0',?)", conn);
                cmd.Parameters.AddWithValue("?", (id + 1).ToString());
                cmd.Parameters.AddWithValue("?", txtUser.Text);
                cmd.Parameters.AddWithValue("?", txtPsw.Text);
                cmd.Parameters.AddWithValue("?", chkPermission.Checked ? "1" : "0");
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                conn.Close();
            }
            loadusers();
        }

        /// <summary>
        /// Change: writes the password and permission boxes to the account selected in the list.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            if (listBox1.SelectedIndex < 0)
            {
                MessageBox.Show("Please select a user.");
                return;
            }
            // The key comes from the loaded row, so text typed in txtUser is ignored and cannot
            // rename the account.
            string userid = users.Rows[listBox1.SelectedIndex][0].ToString();
            OleDbConnection conn = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb");
            try
            {
                conn.Open();
                OleDbCommand cmd = new OleDbCommand("update userinfo set psw=?,permission=? where userid=? and groupname=''", conn);
                cmd.Parameters.AddWithValue("?", txtPsw.Text);
                cmd.Parameters.AddWithValue("?", chkPermission.Checked ? "1" : "0");
                cmd.Parameters.AddWithValue("?", userid);
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                conn.Close();
            }
            loadusers();
        }

        /// <summary>
        /// Delete: removes the account selected in the list. Group rows owned by the same userid
        /// stay.
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {
            if (listBox1.SelectedIndex < 0)
            {
                MessageBox.Show("Please select a user.");
                return;
            }
            string userid = users.Rows[listBox1.SelectedIndex][0].ToString();
            OleDbConnection conn = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb");
            try
            {
                conn.Open();
                OleDbCommand cmd = new OleDbCommand("delete from userinfo where userid=? and groupname=''", conn);
                cmd.Parameters.AddWithValue("?", userid);
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                conn.Close();
            }
            // The boxes are cleared because the reloaded list has no selection to fill them from.
            txtUser.Text = "";
            txtPsw.Text = "";
            chkPermission.Checked = false;
            loadusers();
        }

        private void button4_Click(object sender, EventArgs e)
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
        /// txtPsw masks its input with '*'. The SelectedIndexChanged wiring here is what fills the
        /// boxes when a name is picked.
        /// </summary>
        private void InitializeComponent()
        {
            this.listBox1 = new System.Windows.Forms.ListBox();
            this.Label1 = new System.Windows.Forms.Label();
            this.Label2 = new System.Windows.Forms.Label();
            this.txtUser = new System.Windows.Forms.TextBox();
            this.txtPsw = new System.Windows.Forms.TextBox();
            this.chkPermission = new System.Windows.Forms.CheckBox();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.button3 = new System.Windows.Forms.Button();
            this.button4 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // listBox1
            // 
            this.listBox1.ItemHeight = 15;
            this.listBox1.Location = new System.Drawing.Point(14, 15);
            this.listBox1.Name = "listBox1";
            this.listBox1.Size = new System.Drawing.Size(160, 199);
            this.listBox1.TabIndex = 0;
            this.listBox1.SelectedIndexChanged += new System.EventHandler(this.listBox1_SelectedIndexChanged);
            // 
            // Label1
            // 
            this.Label1.AutoSize = true;
            this.Label1.Location = new System.Drawing.Point(190, 18);
            this.Label1.Name = "Label1";
            this.Label1.Size = new System.Drawing.Size(70, 15);
            this.Label1.TabIndex = 1;
            this.Label1.Text = "User Name:";
            // 
            // txtUser
            // 
            this.txtUser.Location = new System.Drawing.Point(270, 15);
            this.txtUser.Name = "txtUser";
            this.txtUser.Size = new System.Drawing.Size(160, 23);
            this.txtUser.TabIndex = 2;
            // 
            // Label2
            // 
            this.Label2.AutoSize = true;
            this.Label2.Location = new System.Drawing.Point(190, 48);
            this.Label2.Name = "Label2";
            this.Label2.Size = new System.Drawing.Size(62, 15);
            this.Label2.TabIndex = 3;
            this.Label2.Text = "Password:";
            // 
            // txtPsw
            // 
            this.txtPsw.Location = new System.Drawing.Point(270, 45);
            this.txtPsw.Name = "txtPsw";
            this.txtPsw.PasswordChar = '*';
            this.txtPsw.Size = new System.Drawing.Size(160, 23);
            this.txtPsw.TabIndex = 4;
            // 
            // chkPermission
            // 
            this.chkPermission.AutoSize = true;
            this.chkPermission.Location = new System.Drawing.Point(270, 77);
            this.chkPermission.Name = "chkPermission";
            this.chkPermission.Size = new System.Drawing.Size(120, 19);
            this.chkPermission.TabIndex = 5;
            this.chkPermission.Text = "Can edit devices";
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(190, 115);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 29);
            this.button1.TabIndex = 6;
            this.button1.Text = "Add";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(273, 115);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(75, 29);
            this.button2.TabIndex = 7;
            this.button2.Text = "Change";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // button3
            // 
            this.button3.Location = new System.Drawing.Point(356, 115);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(75, 29);
            this.button3.TabIndex = 8;
            this.button3.Text = "Delete";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // button4
            // 
            this.button4.Location = new System.Drawing.Point(356, 185);
            this.button4.Name = "button4";
            this.button4.Size = new System.Drawing.Size(75, 29);
            this.button4.TabIndex = 9;
            this.button4.Text = "close";
            this.button4.UseVisualStyleBackColor = true;
            this.button4.Click += new System.EventHandler(this.button4_Click);
            // 
            // userlist
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(445, 230);
            this.Controls.Add(this.listBox1);
            this.Controls.Add(this.Label1);
            this.Controls.Add(this.txtUser);
            this.Controls.Add(this.Label2);
            this.Controls.Add(this.txtPsw);
            this.Controls.Add(this.chkPermission);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button3);
            this.Controls.Add(this.button4);
            this.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "userlist";
            this.Text = "User List";
            this.Load += new System.EventHandler(this.userlist_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
