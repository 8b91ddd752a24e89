/*
 * Renames a device group. TextBoxMsg puts the current name into lblOldName and txtGName, and
 * button1_Click later reads the old name back from that label, so the label is the only record of
 * which group is being edited. On ok, the new name is checked against userinfo rows whose statu is
 * '1', userinfo is rewritten in C:\pdu.mdb, and then the same old and new pair is passed to
 * logstore for groupinfo and pduinfo.
 */
using System;
using System.Windows.Forms;
using System.Data.OleDb;
namespace WindowsFormsApplication2
{
    /// <summary>
    /// Dialog that renames a group: every userinfo row of the group in C:\pdu.mdb, and the group's
    /// history rows (groupinfo, pduinfo) in the store chosen in databaseinfo. The new name is
    /// checked as deviceadddevicegroup checks a new group's name.
    /// </summary>
    public class deviceeditgroup : System.Windows.Forms.Form
    {
        internal System.Windows.Forms.Label Label1;
        internal System.Windows.Forms.Label lblOldName;
        internal System.Windows.Forms.Label Label2;
        internal System.Windows.Forms.TextBox txtGName;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Button button1;
        private System.ComponentModel.IContainer components = null;

        public deviceeditgroup()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The group's current name. Must be set before the form is shown; it also prefills the
        /// new-name box.
        /// </summary>
        public string TextBoxMsg
        {
            get
            {
                return lblOldName.Text;
            }
            set
            {
                lblOldName.Text = value;
                txtGName.Text = value;
            }
        }

        /// <summary>
        /// Refuses a name already used by an active group, as deviceadddevicegroup does (the
        /// dialog stays open); otherwise renames the group and closes.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            // Both names are compared exactly as typed, with no trimming, so a trailing space
            // makes a different name both here and in the scan below.
            string oldName = lblOldName.Text;
            string newName = txtGName.Text;
            // Returning here also stops the scan below from matching the group's own name when
            // that group is active.
            if (newName == oldName)
            {
                this.Close();
                return;
            }
            OleDbConnection myConnection = new OleDbConnection();
            myConnection.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;" + "Data Source=" + "C:\\pdu.mdb";
            try
            {
                // Open is inside the try, so a missing or locked file is shown by the catch, and
                // the return there skips the log-store step.
                myConnection.Open();
                // Same check as deviceadddevicegroup: the names of the active groups
                OleDbCommand myCommand = new OleDbCommand("SELECT groupname FROM userinfo where statu='1' ", myConnection);
                OleDbDataReader myReader = myCommand.ExecuteReader();
                while (myReader.Read())
                {
                    // The C# == comparison is case-sensitive, whatever collation the database
                    // uses.
                    if (myReader[0].ToString() == newName)
                    {
                        myReader.Close();
                        MessageBox.Show(newName + "is already existed!");
                        return;
                    }
                }
                myReader.Close();

                // Every row of the group carries its name
                OleDbCommand myCommandAdd = new OleDbCommand("update userinfo set groupname=? where groupname=?", myConnection);
                // Jet binds "?" by position. The first value fills SET and the second fills WHERE,
                // so swapping these two lines would change which name is written and which is
                // matched.
                myCommandAdd.Parameters.AddWithValue("?", newName);
                myCommandAdd.Parameters.AddWithValue("?", oldName);
                // Every row carrying the old name is renamed, whatever its statu. The affected-row
                // count is not checked, so a run that matches zero rows still goes on to the log
                // store.
                myCommandAdd.ExecuteNonQuery();
            }
            catch (System.Exception Msg)
            {
                MessageBox.Show(Msg.Message);
                // Returning here skips both log-store updates, so the history is renamed only
                // after the userinfo step succeeds.
                return;
            }
            finally
            {
                myConnection.Close();
            }

            // The group's history follows the new name in the active log store
            try
            {
                // pduinfo is updated only when the groupinfo call returns zero or more.
                if (logstore.Execute("update groupinfo set groupname=? where groupname=?", newName, oldName) >= 0)
                {
                    logstore.Execute("update pduinfo set groupname=? where groupname=?", newName, oldName);
                }
            }
            catch (System.Exception Msg)
            {
                // The userinfo rename is already written when this runs. Nothing is undone, and
                // the dialog still closes.
                MessageBox.Show(Msg.Message);
            }
            this.Close();
        }

        /// <summary>
        /// Cancel closes without writing.
        /// </summary>
        private void button2_Click(object sender, System.EventArgs e)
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
        /// Wires ok to button1_Click and cancel to button2_Click. txtGName is limited to 50
        /// characters.
        /// </summary>
        private void InitializeComponent()
        {
            this.Label1 = new System.Windows.Forms.Label();
            this.lblOldName = new System.Windows.Forms.Label();
            this.Label2 = new System.Windows.Forms.Label();
            this.txtGName = new System.Windows.Forms.TextBox();
            this.button2 = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // Label1
            // 
            this.Label1.AutoSize = true;
            this.Label1.Location = new System.Drawing.Point(14, 20);
            this.Label1.Name = "Label1";
            this.Label1.Size = new System.Drawing.Size(78, 15);
            this.Label1.TabIndex = 0;
            this.Label1.Text = "Group Name:";
            // 
            // lblOldName
            // 
            this.lblOldName.AutoSize = true;
            this.lblOldName.Location = new System.Drawing.Point(105, 20);
            this.lblOldName.Name = "lblOldName";
            this.lblOldName.Size = new System.Drawing.Size(0, 15);
            this.lblOldName.TabIndex = 1;
            // 
            // Label2
            // 
            this.Label2.AutoSize = true;
            this.Label2.Location = new System.Drawing.Point(14, 55);
            this.Label2.Name = "Label2";
            this.Label2.Size = new System.Drawing.Size(67, 15);
            this.Label2.TabIndex = 2;
            this.Label2.Text = "New Name:";
            // 
            // txtGName
            // 
            this.txtGName.Location = new System.Drawing.Point(105, 52);
            this.txtGName.MaxLength = 50;
            this.txtGName.Name = "txtGName";
            this.txtGName.Size = new System.Drawing.Size(228, 23);
            this.txtGName.TabIndex = 3;
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(248, 100);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(87, 29);
            this.button2.TabIndex = 5;
            this.button2.Text = "cancel";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(141, 100);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(87, 29);
            this.button1.TabIndex = 4;
            this.button1.Text = "ok";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // deviceeditgroup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(350, 144);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.Label1);
            this.Controls.Add(this.lblOldName);
            this.Controls.Add(this.Label2);
            this.Controls.Add(this.txtGName);
            this.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "deviceeditgroup";
            this.Text = "Edit Group";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
