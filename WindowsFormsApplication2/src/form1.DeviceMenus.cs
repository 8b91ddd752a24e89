/*
 * Handles the tree view's context-menu actions for devices, PDUs and groups, and fills the group
 * status grid. Groups and their member devices live in the userinfo table of an Access database,
 * where each group row keeps its devices as one comma-separated list in the devicename column.
 * Every edit or remove path first stops threadpduinfo and both timers, then calls form1_Load once
 * the change or the dialog is done. The shared string level tells which kind of node is selected:
 * "0" for a group, "1" for a device and "2" for a PDU, as the error messages show. groupload reads
 * one unit's outlet currents through pduadd2 and pduadd, adds a grid row, and adds the unit's
 * current to the running total in label19.
 */
using System;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using System.Data;
using System.Data.OleDb;
using System.Management;
using MySql.Data.MySqlClient;
using SnmpSharpNet;
using System.ServiceProcess;


namespace WindowsFormsApplication2
{
    public partial class form1 :Form
    {
        /// <summary>
        /// Removes the selected device by rewriting its group's device list without it. The group
        /// row itself is kept, not deleted.
        /// </summary>
        private void removeSelectDeviceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (level == "1")
            {



                   DialogResult result = MessageBox.Show("Do you really wnat to delete :" + treeView1.SelectedNode.Text, "Device Delete Confirmation", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (result == DialogResult.Yes)
                {

                    // Polling is halted before the database changes. The same three steps open
                    // every edit and remove handler below.
                    if (threadpduinfo != null && threadpduinfo.IsAlive)
                    {
                        threadpduinfo.Abort();
                    }
                    this.timer1.Enabled = false;
                    this.timer2.Enabled = false;


                    string devicegroup = "";
                    OleDbConnection con = new OleDbConnection();
                    con.ConnectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\pdu.mdb";
                    con.Open();
                    try
                    {

                        OleDbCommand cmd = new OleDbCommand();
                        cmd.CommandType = CommandType.Text;

                        cmd.Connection = con;
                        // A device node's parent is its group node, so the parent's text selects
                        // the group row that holds the device list.
                        cmd.CommandText = "SELECT devicename FROM userinfo where  groupname= ?";
                        cmd.Parameters.AddWithValue("@groupname", treeView1.SelectedNode.Parent.Text);
                        OleDbDataReader dr = cmd.ExecuteReader();
                        System.Data.DataTable dt2 = new System.Data.DataTable();

                        int count = dr.FieldCount;

                        for (int i = 0; i < count; i++)
                        {
                            string columnName = dr.GetName(i);
                            dt2.Columns.Add(columnName);
                        }


                        // devicegroup is cleared for each row read. If a group had more than one
                        // row, only the list rebuilt from the last row would be written back. If
                        // no row matches, it stays "" and the update empties the group's list.
                        while (dr.Read())
                        {
                            devicegroup = "";

                            string[] dataTableCell = new string[count];

                            if (dr[0].ToString() != "")
                            {
                                string[] newdevicetable = dr[0].ToString().Split(',');

                                foreach (string devicename in newdevicetable)
                                {

                                    // Every entry equal to the device's address is dropped, so
                                    // duplicates all go at once. The address is the node's tooltip;
                                    // a device that did not answer has none and shows its address.
                                    // Removing the last device leaves an empty string, not a deleted row.
                                    if (devicename != (treeView1.SelectedNode.ToolTipText != "" ? treeView1.SelectedNode.ToolTipText : treeView1.SelectedNode.Text))
                                    {
                                        // The first kept entry starts the list, so the result has
                                        // no leading comma.
                                        if (devicegroup == "")
                                        {
                                            devicegroup = devicename;

                                        }
                                        else
                                        {
                                            devicegroup = devicegroup + "," + devicename;
                                        }



                                    }
                                }
                            }
                        }

                        dr.Close();
                        cmd.Dispose();
                        con.Close();
                    }
                    catch (Exception ex)
                    {

                        MessageBox.Show(ex.Message);
                        // Without the list the update would clear the group: reload instead.
                        form1_Load(sender, e);
                        return;
                    }

                    // The write uses a second connection, opened only after the read has finished
                    // without error.
                    OleDbConnection cn = new OleDbConnection(@"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\pdu.mdb");

                    string cm = "update userinfo set devicename=?  where groupname=?";
                    try
                    {
                        cn.Open();
                        OleDbCommand insertCommand = new OleDbCommand(cm, cn);
                        insertCommand.Parameters.AddWithValue("@devicename", devicegroup);
                        insertCommand.Parameters.AddWithValue("@groupname", treeView1.SelectedNode.Parent.Text);

                        insertCommand.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {

                        MessageBox.Show(ex.Message);

                    }
                    finally
                    {
                        cn.Close();

                        // The reload sits in finally, so the tree is rebuilt whether or not the
                        // update succeeded.
                        form1_Load(sender, e);


                    }

                }
                else if (result == DialogResult.No)
                {
                }
            }
            else
            {
                MessageBox.Show("Selection is not a Device");
                   
            }
        }

        /// <summary>
        /// Opens the PDU configuration dialog for a selected PDU node (level "2").
        /// </summary>
        private void editPDUConfigToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (level == "2"){
                if (threadpduinfo != null && threadpduinfo.IsAlive)
                {
                    threadpduinfo.Abort();
                }
                this.timer1.Enabled = false;
                this.timer2.Enabled = false;

                

                    deviceeditpdu form = new deviceeditpdu();
                    // The PDU's parent is the device node, whose tooltip carries its address. The
                    // PDU is passed as its 1-based position among its siblings, so the third child
                    // node is sent as "3".
                    form.TextBoxMsg = treeView1.SelectedNode.Parent.ToolTipText.ToString();
                    form.TextBoxMsg2 = (treeView1.SelectedNode.Index+1).ToString();
                form.TopLevel = true;

                form.Show();
                // Hooking FormClosed to form1_Load makes closing the dialog reload the main form.
                // form1_Load's (object, EventArgs) signature fits FormClosedEventHandler.
                form.FormClosed += new FormClosedEventHandler(form1_Load);
            }
            else { MessageBox.Show("Selection is not a PDU");
                
            }

        }

        /// <summary>
        /// Opens the group editor for a group node (level "0"), passing the group's name.
        /// </summary>
        private void editGroupToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (level == "0")
            {
                if (threadpduinfo != null && threadpduinfo.IsAlive)
                {
                    threadpduinfo.Abort();
                }
                this.timer1.Enabled = false;
                this.timer2.Enabled = false;
                // The "All Device" node cannot be edited. That path still calls form1_Load, just
                // like every other path after the timers are stopped.
                if (treeView1.SelectedNode.Text != "All Device")
                {
                    
                    deviceeditgroup form = new deviceeditgroup();
                    form.TopLevel = true;
                    form.TextBoxMsg = treeView1.SelectedNode.Text;
                    
                    form.Show();
                    form.FormClosed += new FormClosedEventHandler(form1_Load);
                }
                else { MessageBox.Show("All device can not edit");
                    form1_Load(sender, e);
                }
            }
            else
            { MessageBox.Show("Selection is not a Group");
                
            }
        }

        /// <summary>
        /// Deletes every userinfo row with the selected group's name, which removes the group
        /// together with its device list.
        /// </summary>
        private void removeDeviceGroupToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (level == "0")
            {

                    DialogResult result = MessageBox.Show("Do you really want to delet “Group” including all PDU " + treeView1.SelectedNode.Text, " Group Delete Confirmation", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (result == DialogResult.Yes)
                {
                    if (threadpduinfo != null && threadpduinfo.IsAlive)
                    {
                        threadpduinfo.Abort();
                    }
                    this.timer1.Enabled = false;
                    this.timer2.Enabled = false;


                    OleDbConnection cn = new OleDbConnection(@"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\pdu.mdb");
                    string cm = "DELETE FROM  userinfo where groupname=? ";
                    try
                    {
                        cn.Open();
                        OleDbCommand insertCommand = new OleDbCommand(cm, cn);
                        insertCommand.Parameters.AddWithValue("@groupname", treeView1.SelectedNode.Text);

                        insertCommand.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {

                        MessageBox.Show(ex.Message);

                    }
                    finally
                    {
                        cn.Close();
                        
                        form1_Load(sender,e);
                    }

                }
                else if (result == DialogResult.No)
                {
                }

            }
            else
            {
                MessageBox.Show("Selection is not a Group");
                
            }


        }

        /// <summary>
        /// The *1 handlers and the short-named handlers serve a second set of menu items. They
        /// forward to the main handlers, so both menus act the same.
        /// </summary>
        private void addDeviceGroupToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            addDeviceGroupToolStripMenuItem_Click(sender, e);
        }

        private void addToolStripMenuItem_Click(object sender, EventArgs e)
        {
            addDeviceToolStripMenuItem_Click(sender, e);
        }

        private void editToolStripMenuItem_Click(object sender, EventArgs e)
        {
            editDeviceToolStripMenuItem_Click(sender, e);
        }

        private void removeSelectDeviceToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            removeSelectDeviceToolStripMenuItem_Click(sender, e);
        }

        private void editGroupToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            editGroupToolStripMenuItem_Click(sender, e);

        }

        private void removeDeviceGroupToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            removeDeviceGroupToolStripMenuItem_Click( sender,  e);
            
        }

        /// <summary>
        /// Both update items refresh by running form1_Load again.
        /// </summary>
        private void updateDeviceInformationToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            form1_Load(sender, e);

        }

        private void updateDeviceIanformationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            form1_Load(sender, e);
        }

        private void addDeviceToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            addDeviceToolStripMenuItem_Click( sender,  e);
        }

        private void tabPage1_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// These handlers do not check Checked, so they also run when their button is unchecked.
        /// Each one sets every picker in its group, which keeps exactly the chosen pickers enabled:
        /// radioButton1 enables only picker 1.
        /// </summary>
        private void radioButton1_CheckedChanged(object sender, EventArgs e)
        {
            dateTimePicker1.Enabled = true;
            dateTimePicker2.Enabled = false;
            dateTimePicker3.Enabled = false;
            dateTimePicker4.Enabled = false;
        }
        /// <summary>
        /// Adds one grid row for the unit at ip and adds its current in amperes to label19, which
        /// must already hold a number. Which of three reading methods is used depends on which OIDs
        /// answer "N/A". The sentinel "iperror" from the outlet-count query marks the unit as
        /// unreachable.
        /// </summary>
        private void groupload(string ip)
        {

            string unitCurrent = "0";

            // The outlet count is the first comma-separated field of this reply and is parsed in
            // each reachable branch except the last.
            string totaloutlets = pduadd2(".1.3.6.1.4.1.17420.1.2.5.0", ip);

            if (totaloutlets != "iperror")
            {

                // Both OIDs are queried here, since & does not short-circuit. When both answer
                // "N/A", all outlet currents come from one comma-separated reply, in tenths of an
                // ampere.
                if (pduadd2(".1.3.6.1.4.1.17420.1.2.10.7.0", ip) == "N/A" & pduadd2(".1.3.6.1.4.1.17420.2.2.9.1", ip) == "N/A")
                {


                    string[] countFields = totaloutlets.Split(',');
                    // int.Parse throws if the first field is not a whole number. A count of 0
                    // skips both loops, so unitCurrent stays "0".
                    int outletCount = int.Parse(countFields[0]);
                    string[] currentFields = pduadd2(".1.3.6.1.4.1.17420.1.2.6.0", ip).Split(',');

                    Pdu pdu = new Pdu(PduType.Get);
                    string[] currents = new string[outletCount];
                    // Copies only the first outletCount fields. If the reply has fewer fields
                    // than the count, the index goes out of range.
                    for (int i = 0; i <= outletCount - 1; i++)
                    {
                        currents[i] = currentFields[i];

                    }

                    DataGridViewRowCollection tableRow = dataGridView3.Rows;
                    unitCurrent = "0";
                    // Example: fields "12,5" with outletCount 2 add 1.2 and 0.5, so unitCurrent
                    // ends as 1.7 and label19 grows by 1.7.
                    for (int i = 1; i <= outletCount; i++)
                    {
                        label19.Text = (float.Parse(label19.Text) + (float.Parse(currents[i - 1]) / 10)).ToString();
                        // unitCurrent holds only this unit's sum, while label19 keeps the total
                        // over every call. The float goes through a string on each step, so it is
                        // formatted with the current culture.
                        unitCurrent = (float.Parse(unitCurrent) + (float.Parse(currents[i - 1]) / 10)).ToString();
                    }


                    // Row columns: status icon, the unit's sysDescr (the standard MIB-II OID
                    // .1.3.6.1.2.1.1.1.0), address, status text and the summed current.
                    tableRow.Add(WindowsFormsApplication2.Properties.Resources.normal, pduadd(".1.3.6.1.2.1.1.1.0", ip), ip, " Normal", unitCurrent);



                }

                else if (pduadd2(".1.3.6.1.4.1.17420.2.2.9.1", ip) != "N/A" & pduadd2(".1.3.6.1.4.1.17420.2.2.9.1", ip) != "iperror")
                {
                    string[] countFields = totaloutlets.Split(',');

                    int outletCount = int.Parse(countFields[0]);
                    Pdu pdu = new Pdu(PduType.Get);
                    string[] currents = new string[outletCount];
                    for (int i = 1; i <= outletCount; i++)
                    {
                        string current = "0";

                        string reading = pduadd(".1.3.6.1.4.1.17420.2.3." + i + ".2", ip);
                        // An outlet that answers "N/A" counts as 0, so one silent outlet does not
                        // stop the sum.
                        if (reading != "N/A")
                        {
                            current = reading;
                        }

                        currents[i - 1] = current;

                    }

                    DataGridViewRowCollection tableRow = dataGridView3.Rows;
                    unitCurrent = "0";
                    for (int i = 1; i <= outletCount; i++)
                    {
                        // This method reports in hundredths of an ampere. A reading of "250" adds
                        // 2.5 to the row and to label19.
                        label19.Text = (float.Parse(label19.Text) + (float.Parse(currents[i - 1]) / 100)).ToString();
                        unitCurrent = (float.Parse(unitCurrent) + (float.Parse(currents[i - 1]) / 100)).ToString();
                    }


                    tableRow.Add(WindowsFormsApplication2.Properties.Resources.normal, pduadd(".1.3.6.1.2.1.1.1.0", ip), ip, " Normal", unitCurrent);
                }

                else
                {
                    // The fallback branch reads one unit-level total instead of per-outlet values,
                    // also in hundredths, so "1234" is shown as 12.34.
                    unitCurrent = "0";
                    DataGridViewRowCollection tableRow = dataGridView3.Rows;
                    unitCurrent = pduadd(".1.3.6.1.4.1.17420.1.3.7.0", ip);
                    tableRow.Add(WindowsFormsApplication2.Properties.Resources.normal, pduadd(".1.3.6.1.2.1.1.1.0", ip), ip, " Normal", (float.Parse(unitCurrent) / 100).ToString());

                    label19.Text = (float.Parse(label19.Text) + (float.Parse(unitCurrent) / 100)).ToString();

                }

            }
            else
            {
                // An unreachable unit gets a row with "Null" fields and adds nothing to label19.
                DataGridViewRowCollection tableRow = dataGridView3.Rows;
                tableRow.Add(WindowsFormsApplication2.Properties.Resources.unreachable, "Null", ip, " Unreachable", "Null");



            }



        }

        /// <summary>
        /// Picker 7 works alone, and pickers 5 and 6 are enabled together. radioButton5 and
        /// radioButton4 switch between the two.
        /// </summary>
        private void radioButton5_CheckedChanged(object sender, EventArgs e)
        {
            dateTimePicker7.Enabled = true;
            dateTimePicker6.Enabled = false;
            dateTimePicker5.Enabled = false;
        }

        private void radioButton4_CheckedChanged(object sender, EventArgs e)
        {
            dateTimePicker7.Enabled = false;
            dateTimePicker6.Enabled = true;
            dateTimePicker5.Enabled = true;

        }

        /// <summary>
        /// radioButton2 enables only picker 2. radioButton3 enables pickers 3 and 4 together.
        /// </summary>
        private void radioButton2_CheckedChanged(object sender, EventArgs e)
        {
            dateTimePicker1.Enabled = false;
            dateTimePicker2.Enabled = true;
            dateTimePicker3.Enabled = false;
            dateTimePicker4.Enabled = false;

        }

        private void radioButton3_CheckedChanged(object sender, EventArgs e)
        {
            dateTimePicker1.Enabled = false;
            dateTimePicker2.Enabled = false;
            dateTimePicker3.Enabled = true ;
            dateTimePicker4.Enabled = true;

        }

        private void tabPage3_Click(object sender, EventArgs e)
        {

        }
    }

}
