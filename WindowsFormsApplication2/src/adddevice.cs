/*
 * Two dialogs that add entries to the userinfo table of a local Access file: one adds a device
 * address to an existing group, the other creates a new group. The device dialog lists active
 * groups at load. On OK it queries the device over SNMP v1 and reads an outlet count from the
 * reply. It then checks that the address is in no group's device list, appends it to the chosen
 * group's list and records its community. Last, for each databaseinfo row, it writes one add event
 * per outlet: to the MySQL or SQL Server database the row names when its flag field is "1",
 * otherwise to the local events table. The group dialog takes the last userinfo row's id and
 * userid, rejects a name that matches an active group, and inserts a new active row.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using SnmpSharpNet;
using MySql.Data.MySqlClient;
namespace WindowsFormsApplication2
{
    /// <summary>
    /// Dialog that adds the address typed in txtIp to the group picked in listbox1, using the
    /// community typed in txtCommunity for both the device query and the stored record.
    /// </summary>
    public class deviceadddevice : System.Windows.Forms.Form
    {
        internal System.Windows.Forms.TextBox txtSyslogDest;
        internal System.Windows.Forms.Label Label5;
        internal System.Windows.Forms.TextBox txtTrapDest;
        internal System.Windows.Forms.Label Label4;
        /// <summary>
        /// Community string sent with the SNMP request; the same text is saved next to the address
        /// in communitytype.
        /// </summary>
        internal System.Windows.Forms.TextBox txtCommunity;
        internal System.Windows.Forms.Label Label3;
        /// <summary>
        /// Device address: parsed as the SNMP target, compared piece by piece against stored device
        /// lists, appended to the chosen group's list and used as the ip of every event row.
        /// </summary>
        internal System.Windows.Forms.TextBox txtIp;
        internal System.Windows.Forms.Label Label2;
        internal System.Windows.Forms.Label Label1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Button button1;
        /// <summary>
        /// Filled on load with active group names; its selection names the group whose device list
        /// is rewritten.
        /// </summary>
        internal System.Windows.Forms.ListBox listbox1;
        private System.ComponentModel.IContainer components = null;

        public deviceadddevice()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Fills listbox1 when the form opens, one item per userinfo row whose statu is '1' and
        /// whose groupname is not empty, so a group stored on several such rows is listed several
        /// times. Open sits before the try, so a database file that cannot be opened throws out of
        /// this handler instead of reaching the message box.
        /// </summary>
        private void deviceadddevice_Load(object sender, System.EventArgs e)
        {

            OleDbConnection myConnection = new OleDbConnection();
            //Provide the ConnectionString property with a valid connect string 
            myConnection.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;" + "Data Source=" + "C:\\pdu.mdb";
            //Open a connect to the Microsoft Access. Make sure the database is not used by other  
            myConnection.Open();
            // Failures after Open show the exception text and leave the list as filled so far.
            try
            {
                // Create an OleDbCommand object 
                OleDbCommand myCommand = new OleDbCommand();
                // Set database queries by connect an exists connection 
                myCommand.CommandType = System.Data.CommandType.Text;
                // Setting the connection to the database 
                myCommand.Connection = myConnection;
                // Select the names of the active groups 
                myCommand.CommandText = "SELECT groupname FROM userinfo where statu='1' AND groupname<>'' ";
                // Execute Query and return the result 
                OleDbDataReader myReader = myCommand.ExecuteReader();
                DataTable myTable = new DataTable();
                int i;
                //Create a list to receive the returned result 
                for (i = 0; i < myReader.FieldCount; i++)
                {
                    String schemaName = myReader.GetName(i);
                    myTable.Columns.Add(schemaName);
                }
                // Only column 0, the group name, is read; the raw field value is added and shown
                // through ToString, which is also how button1_Click reads the selection back.
                while (myReader.Read())
                {
                    listbox1.Items.Add(myReader[0]);
                   
                }

                //  Close the data and disconnect   
                myReader.Close();
                myCommand.Dispose();
                myConnection.Close();
            }
            catch (System.Exception Msg)
            {
                // Show error messages 
                MessageBox.Show(Msg.Message);
            }
        }

        /// <summary>
        /// Turns on the OK button, which the designer creates disabled, so a group has been chosen
        /// before button1_Click reads SelectedItem. Nothing in this form turns it back off.
        /// </summary>
        private void listbox1_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (listbox1.SelectedItem != null)
            {
                button1.Enabled = true;
            }
        }

        /// <summary>
        /// Adds the typed address to the selected group in a fixed order: an SNMP v1 Get that must
        /// return a reply before anything is written, a scan of the chosen group's list and then of
        /// every row's list for the address, the update of the group's list, the insert into
        /// communitytype, and the per-outlet event rows for each databaseinfo entry. A duplicate
        /// stops before any write; an empty community stops before any network call.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {

            // Becomes the comma-separated list written back to the chosen group; it stays empty
            // when the group query returns no rows.
            string deviceipstr="";
         
            string sql;
            string deviceInfo;
            // 1 means the address is new; either scan sets it to 2 when the address is already
            // listed, and 2 blocks every write below.
            int status = 1;
            // The request below is sent with the community typed in txtCommunity, which must not
            // be empty and is stored later.
            SnmpSharpNet.OctetString community = new SnmpSharpNet.OctetString(txtCommunity.Text);
            SnmpSharpNet.AgentParameters param = new SnmpSharpNet.AgentParameters(community);
            // Set SNMP version to 1 
            param.Version = SnmpVersion.Ver1;
            // Built from the raw text inside the try below, so a value that does not parse as an
            // address ends in its catch.
            SnmpSharpNet.UdpTarget target = null;
            // The reply is read by position, so VbList[1] is the second OID added here; swapping
            // these two Add calls would change which value is split into outlet fields.
            Pdu pdu = new Pdu(PduType.Get);
            pdu.VbList.Add("1.3.6.1.2.1.1.1.0");
            pdu.VbList.Add(".1.3.6.1.4.1.17420.1.2.5.0");
            // An empty community skips the request and every write and only shows the error box in
            // the else branch.
            if ((txtCommunity.Text != ""))
            {
                try
                {
                    IpAddress agent = new IpAddress(txtIp.Text);
                    // Port 161 is the standard SNMP agent port; the next two arguments are the
                    // SnmpSharpNet timeout in milliseconds and the retry count.
                    target = new SnmpSharpNet.UdpTarget((System.Net.IPAddress)agent, 161, 2000, 1);

                    // The cast to SnmpV1Packet matches param.Version being Ver1. A null result
                    // skips every step below and only disposes the target.
                    SnmpSharpNet.SnmpV1Packet result = (SnmpSharpNet.SnmpV1Packet)target.Request(pdu, param);
                    if (result != null)
                    {
                        // The second varbind is a comma-separated text whose first field is the
                        // outlet count. For "4,...", outletCount is 4 and four event rows are written
                        // later, for outlets 1 to 4.
                        deviceInfo = result.Pdu.VbList[1].Value.ToString();
                        string[] deviceInfoFields = deviceInfo.Split(',');

                        // A first field that is not a number makes int.Parse throw, which sends
                        // control to the outer catch before any database work.
                        int outletCount = int.Parse(deviceInfoFields[0]);
                        // This connection serves both scans and, after being closed and reopened,
                        // the databaseinfo read further down.
                        OleDbConnection myConnection = new OleDbConnection();
                        //Provide the ConnectionString property with a valid connect string 
                        myConnection.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;" + "Data Source=" + "C:\\pdu.mdb";
                        //Open a connect to the Microsoft Access. Make sure the database is not used by other  
                        myConnection.Open();
                        try
                        {
                            // Create an OleDbCommand object 
                            OleDbCommand myCommand = new OleDbCommand();
                            // Set database queries by connect an exists connection 
                            myCommand.CommandType = System.Data.CommandType.Text;
                            // Setting the connection to the database 
                            myCommand.Connection = myConnection;
                            // Select the devices of the chosen group 
                            myCommand.CommandText = "SELECT devicename FROM userinfo where groupname=?";
                            // OleDb binds ? markers by position, not by name, so the order of
                            // AddWithValue calls must follow the order of ? in the command text.
                            myCommand.Parameters.AddWithValue("?", listbox1.SelectedItem.ToString());
                            // Execute Query and return the result 
                            OleDbDataReader myReader = myCommand.ExecuteReader();
                            DataTable myTable = new DataTable();
                            int i;
                            //Create a list to receive the returned result 
                            for (i = 0; i < myReader.FieldCount; i++)
                            {
                                String schemaName = myReader.GetName(i);
                                myTable.Columns.Add(schemaName);
                            }
                            // Each row overwrites deviceipstr, so when the group has several rows
                            // only the last row's list, plus the new address, is kept. For a
                            // stored list "A,B" and a typed address "C" the result is "A,B,C"; for
                            // an empty stored list it is just "C".
                            while (myReader.Read())
                            {                               
                                deviceipstr = myReader[0].ToString();
                                char[] charSeparators = new char[] { ',' };
                                // The check is an exact, case-sensitive match on each
                                // comma-separated piece, so "A" matches neither "A " nor "AB".
                                string[] deviceIps = myReader[0].ToString().Split(charSeparators);
                                foreach (string r in deviceIps)
                                {
                                    if (r == txtIp.Text)
                                    {
                                        status = 2;
                                    }
                                }
                              
                                if (deviceipstr == "")
                                {
                                    deviceipstr = txtIp.Text;
                                }
                                else
                                {
                                    deviceipstr = deviceipstr + ',' + txtIp.Text;
                                }
                               
                              
                            }
                            myReader.Close();
                            myCommand.Dispose();
                           
                        }
                        catch (System.Exception Msg)
                        {
                            // Show error messages 
                            MessageBox.Show(Msg.Message);
                        }
                        // Scans devicename on every userinfo row, so an address already listed
                        // under any group, not only the chosen one, counts as a duplicate.
                        try
                        {
                            // Create an OleDbCommand object 
                            OleDbCommand myCommand = new OleDbCommand();
                            // Set database queries by connect an exists connection 
                            myCommand.CommandType = System.Data.CommandType.Text;
                            // Setting the connection to the database 
                            myCommand.Connection = myConnection;
                            myCommand.CommandText = "SELECT devicename FROM userinfo";
                            // Execute Query and return the result 
                            OleDbDataReader myReader = myCommand.ExecuteReader();
                            DataTable myTable = new DataTable();
                            int i;
                            //Create a list to receive the returned result 
                            for (i = 0; i < myReader.FieldCount; i++)
                            {
                                String schemaName = myReader.GetName(i);
                                myTable.Columns.Add(schemaName);
                            }
                            while (myReader.Read())
                            {
                                char[] charSeparators = new char[] { ',' };

                                string[] deviceIps = myReader[0].ToString().Split(charSeparators);

                                foreach (string r in deviceIps)
                                {
                                    if (r == txtIp.Text)
                                    {
                                        status = 2;
                                    }

                                }

                            }

                            //  Close the data and disconnect   
                            myReader.Close();
                            myCommand.Dispose();
                            // Closed here on success and reopened below for the databaseinfo read.
                            myConnection.Close();
                        }
                        catch (System.Exception Msg)
                        {
                            // Show error messages 
                            MessageBox.Show(Msg.Message);
                        }

                        // A duplicate shows the message, releases the SNMP target and returns, so
                        // no update, community or event row is written and the form stays open for
                        // another try.
                        if (status == 2)
                        {
                            MessageBox.Show(txtIp.Text + "is already existed!");
                            target.Dispose();
                            return;
                        }
                     
                            // One connection serves both writes; it is opened, closed in the
                            // finally and opened again for the second write.
                            OleDbConnection ConnectionAdd = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;" + "Data Source=" + "C:\\pdu.mdb");
                            #region update userinfo
                 
                                // Rewrites devicename on every row of the chosen group with the
                                // list built above, so all rows of that group end up holding the
                                // same list.
                                sql = "update userinfo set devicename=?"
                                    + "  where groupname=?";

                            try
                            {
                                //open Connection
                                ConnectionAdd.Open();
                                //Command
                                OleDbCommand myCommandAdd = new OleDbCommand(sql, ConnectionAdd);
                                // Bound in ? order: the new list first, then the group name.
                                myCommandAdd.Parameters.AddWithValue("?", deviceipstr);
                                myCommandAdd.Parameters.AddWithValue("?", listbox1.SelectedItem.ToString());
                                //Execute the command
                                myCommandAdd.ExecuteNonQuery();
                            }
                            catch (System.Exception Msg)
                            {
                                // Show error messages
                                MessageBox.Show(Msg.Message);
                            }
                            #endregion
                            finally
                            {
                                // Runs in the finally, so the communitytype insert is attempted
                                // even when the update failed.
                                ConnectionAdd.Close();

                                // Adds one communitytype row per completed check, pairing the
                                // address with the community used for the SNMP request.
                                sql = "insert into communitytype(ip,communityname) values (?,?)";
                               
                                try
                                {
                                    //open Connection
                                    ConnectionAdd.Open();
                                    //Command
                                    OleDbCommand myCommandAdd = new OleDbCommand(sql, ConnectionAdd);
                                    // Bound in ? order: address, then community.
                                    myCommandAdd.Parameters.AddWithValue("?", txtIp.Text);
                                    myCommandAdd.Parameters.AddWithValue("?", txtCommunity.Text);
                                    //Execute the command
                                    myCommandAdd.ExecuteNonQuery();
                                }
                                catch (System.Exception Msg)
                                {
                                    // Show error messages
                                    MessageBox.Show(Msg.Message);
                                }
                            }
                            // Reopens the connection closed after the second scan to read the
                            // event targets.
                            myConnection.Open();
                            try
                            {
                                // Create an OleDbCommand object 
                                OleDbCommand myCommand = new OleDbCommand();
                                // Set database queries by connect an exists connection 
                                myCommand.CommandType = System.Data.CommandType.Text;
                                // Setting the connection to the database 
                                myCommand.Connection = myConnection;
                                // Select the database settings 
                                myCommand.CommandText = "SELECT * FROM databaseinfo ";
                                // Execute Query and return the result 
                                OleDbDataReader myReader = myCommand.ExecuteReader();
                                DataTable myTable = new DataTable();
                                int i;
                                //Create a list to receive the returned result 
                                for (i = 0; i < myReader.FieldCount; i++)
                                {
                                    String schemaName = myReader.GetName(i);
                                    myTable.Columns.Add(schemaName);
                                }
                                // Each databaseinfo row is handled in turn. Fields are read by
                                // position: 5 is the flag, 0 the kind, and for the external kinds
                                // 1, 2, 3 and 4 supply server, database, uid and pwd. A row whose
                                // field 5 is not "1" sends its events to the local events table.
                                while (myReader.Read())
                                {
                                    if (myReader[5].ToString() == "1")
                                    {
                                        if (myReader[0].ToString() == "mysql")
                                        {
                                            try
                                            {

                                                // The connection string puts field 1 in server, 3 in
                                                // uid, 4 in pwd and 2 in database.
                                                String connstringsqlmysql = "server=" + myReader[1].ToString() + ";uid=" + myReader[3].ToString() + ";pwd=" + myReader[4].ToString() + ";database=" + myReader[2].ToString();
                                                //获得MySQL连接对象实例
                                                MySql.Data.MySqlClient.MySqlConnection conn = new MySql.Data.MySqlClient.MySqlConnection(connstringsqlmysql);
                                                //定义执行的命令
                                                MySql.Data.MySqlClient.MySqlCommand cmd = conn.CreateCommand();
                                                //打开数据库
                                                conn.Open();
                                                try
                                                {
                                                    // The count is re-parsed from the same field as
                                                    // outletCount. Outlets are numbered from 1 and the bound
                                                    // is inclusive.
                                                    for (int count = 1; count <= int.Parse(deviceInfoFields[0]); count++)
                                                    {
                                                        // Taken once per outlet and stored as text in
                                                        // yyyy/MM/dd HH:mm:ss form, so rows for one device
                                                        // can carry different seconds.
                                                        DateTime date1 = DateTime.Now;
                                                        cmd.CommandText = "insert into events(hostnanme,eventtime,ip,pdu,event,curent) values ('N/A',@eventtime,@ip,@pdu,'PDUService-add a new PDU','0')";
                                                        // The same command object is reused for every
                                                        // outlet, so the previous pass's parameters are
                                                        // cleared before the names are added again.
                                                        cmd.Parameters.Clear();
                                                        cmd.Parameters.AddWithValue("@eventtime", date1.ToString("yyyy/MM/dd HH:mm:ss"));
                                                        cmd.Parameters.AddWithValue("@ip", txtIp.Text);
                                                        // The pdu column receives the outlet number as text,
                                                        // counting from 1 up to the reported count.
                                                        cmd.Parameters.AddWithValue("@pdu", count.ToString());
                                                        cmd.ExecuteNonQuery();
                                                    }
                                                }
                                                catch (System.Exception)
                                                {
                                                    // A failed insert ends the loop for this target with
                                                    // no message; the remaining databaseinfo rows and
                                                    // later steps still run.
                                                    ;
                                                }




                                            }

                                            catch (System.Exception Msg)
                                            {
                                                // Show error messages
                                                DialogResult dr = MessageBox.Show(Msg.ToString() + "Do you want to modify database settings?", "Open database failed", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question);
                                                // Reached when building or opening the MySQL
                                                // connection fails: Yes opens the settings form, No
                                                // shows a farewell box and closes this form; any
                                                // other answer does neither.
                                                if (dr == DialogResult.Yes)
                                                {
                                                    databassetting settings = new databassetting();
                                                    // TopLevel gives the settings form its own window,
                                                    // and Show does not wait for it, so this handler
                                                    // keeps reading databaseinfo.
                                                    settings.TopLevel = true;
                                                    settings.Show();
                                                }

                                                if (dr == DialogResult.No)
                                                {
                                                    MessageBox.Show("Good bye");
                                                    // Close returns, and the handler continues with the
                                                    // next databaseinfo row and the steps after the
                                                    // loop.
                                                    this.Close();
                                                }
                                            }

                                        }
                                        else if (myReader[0].ToString() == "mssql")
                                        {
                                            try
                                            {

                                                String connstringsqlsql = "server=" + myReader[1].ToString() + ";uid=" + myReader[3].ToString() + ";pwd=" + myReader[4].ToString() + ";database=" + myReader[2].ToString();
                                                //获得MSSQL连接对象实例
                                                SqlConnection conn = new SqlConnection(connstringsqlsql);
                                                //定义执行的命令
                                                SqlCommand cmd = conn.CreateCommand();
                                                //打开数据库
                                                conn.Open();
                                                try
                                                {
                                                    // The count is parsed again from the first reply
                                                    // field on each loop test.
                                                    for (int count = 1; count <= int.Parse(deviceInfoFields[0]); count++)
                                                    {
                                                        DateTime date1 = DateTime.Now;
                                                        cmd.CommandText = "insert into events(hostnanme,eventtime,ip,pdu,event,curent) values ('N/A',@eventtime,@ip,@pdu,'PDUService-add a new PDU','0')";
                                                        cmd.Parameters.Clear();
                                                        cmd.Parameters.AddWithValue("@eventtime", date1.ToString("yyyy/MM/dd HH:mm:ss"));
                                                        cmd.Parameters.AddWithValue("@ip", txtIp.Text);
                                                        cmd.Parameters.AddWithValue("@pdu", count.ToString());
                                                        cmd.ExecuteNonQuery();
                                                    }
                                                }
                                                catch (System.Exception)
                                                {
                                                    ;
                                                }




                                            }
                                            catch (System.Exception Msg)
                                            {
                                                // Show error messages
                                                DialogResult dr = MessageBox.Show(Msg.ToString() + "Do you want to modify database settings?", "Open database failed", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question);
                                                // Same Yes/No handling as the MySQL branch.
                                                if (dr == DialogResult.Yes)
                                                {
                                                    databassetting settings = new databassetting();
                                                    settings.TopLevel = true;
                                                    settings.Show();
                                                }

                                                if (dr == DialogResult.No)
                                                {
                                                    MessageBox.Show("Good bye");
                                                    this.Close();
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Local fallback: for each outlet a fresh connection to
                                        // the Access file is opened, used for one insert and
                                        // closed in the finally, so a failed outlet does not stop
                                        // the next one.
                                        try
                                        {
                                            for (int count = 1; count <= int.Parse(deviceInfoFields[0]); count++)
                                            {
                                                DateTime date1 = DateTime.Now;
                                                OleDbConnection ConnectionEVENT = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;" + "Data Source=" + "C:\\pdu.mdb");
                                                string sqlEVENT = "insert into events(hostnanme,eventtime,ip,pdu,event,curent) values ('N/A',?,?,?,'PDUService-add a new PDU','0')";

                                                try
                                                {
                                                    //open Connection
                                                    ConnectionEVENT.Open();
                                                    //Command
                                                    OleDbCommand myCommandAdd = new OleDbCommand(sqlEVENT, ConnectionEVENT);
                                                    // Bound in the order of the ? markers: time,
                                                    // address, outlet number.
                                                    myCommandAdd.Parameters.AddWithValue("?", date1.ToString("yyyy/MM/dd HH:mm:ss"));
                                                    myCommandAdd.Parameters.AddWithValue("?", txtIp.Text);
                                                    myCommandAdd.Parameters.AddWithValue("?", count.ToString());
                                                    //Execute the command
                                                    myCommandAdd.ExecuteNonQuery();
                                                }
                                                catch (System.Exception)
                                                {
                                                    ;
                                                }
                                                finally
                                                {
                                                    ConnectionEVENT.Close();
                                                }

                                            }
                                        }
                                        catch (System.Exception)
                                        {
                                            ;
                                        }



                                    }



                                }

                            }

                    
                            catch (System.Exception Msg)
                            {
                                // Show error messages
                                MessageBox.Show(Msg.Message);
                            }

                            ConnectionAdd.Close();

                            // Reached after the event step even when individual writes failed,
                            // since those catch their own errors; the dialog closes once the add
                            // has been attempted.
                            this.Close();

                    }
                }
              
                catch (System.Exception)
                {
                    // Show error messages
                    MessageBox.Show("Cannot get Mac address from" + txtIp.Text);
                }

                // Releases the target on every path that falls through to here: a null reply, a
                // completed add, or an exception after the target was built.
                if (target != null)
                    target.Dispose();

            }
            else
            {
                MessageBox.Show("Community Error ");
            }
        }

        /// <summary>
        /// Cancel closes the dialog without writing anything.
        /// </summary>
        private void button2_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Disposes the designer container when called from code, then lets the base form release
        /// its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out the controls, with the syslog and trap boxes limited to 15
        /// characters and the OK button starting disabled. The Load, Click and SelectedIndexChanged
        /// handlers are attached here, so dropping one of those lines detaches that handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.txtSyslogDest = new System.Windows.Forms.TextBox();
            this.Label5 = new System.Windows.Forms.Label();
            this.txtTrapDest = new System.Windows.Forms.TextBox();
            this.Label4 = new System.Windows.Forms.Label();
            this.txtCommunity = new System.Windows.Forms.TextBox();
            this.Label3 = new System.Windows.Forms.Label();
            this.txtIp = new System.Windows.Forms.TextBox();
            this.Label2 = new System.Windows.Forms.Label();
            this.Label1 = new System.Windows.Forms.Label();
            this.button2 = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.listbox1 = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // txtSyslogDest
            // 
            this.txtSyslogDest.Location = new System.Drawing.Point(117, 335);
            this.txtSyslogDest.MaxLength = 15;
            this.txtSyslogDest.Name = "txtSyslogDest";
            this.txtSyslogDest.Size = new System.Drawing.Size(206, 23);
            this.txtSyslogDest.TabIndex = 21;
            // 
            // Label5
            // 
            this.Label5.AutoSize = true;
            this.Label5.Location = new System.Drawing.Point(36, 338);
            this.Label5.Name = "Label5";
            this.Label5.Size = new System.Drawing.Size(59, 15);
            this.Label5.TabIndex = 20;
            this.Label5.Text = "Syslog IP:";
            // 
            // txtTrapDest
            // 
            this.txtTrapDest.Location = new System.Drawing.Point(117, 295);
            this.txtTrapDest.MaxLength = 15;
            this.txtTrapDest.Name = "txtTrapDest";
            this.txtTrapDest.Size = new System.Drawing.Size(206, 23);
            this.txtTrapDest.TabIndex = 19;
            // 
            // Label4
            // 
            this.Label4.AutoSize = true;
            this.Label4.Location = new System.Drawing.Point(36, 298);
            this.Label4.Name = "Label4";
            this.Label4.Size = new System.Drawing.Size(48, 15);
            this.Label4.TabIndex = 18;
            this.Label4.Text = "Trap IP:";
            // 
            // txtCommunity
            // 
            this.txtCommunity.Location = new System.Drawing.Point(117, 248);
            this.txtCommunity.Name = "txtCommunity";
            this.txtCommunity.Size = new System.Drawing.Size(206, 23);
            this.txtCommunity.TabIndex = 17;
            // 
            // Label3
            // 
            this.Label3.AutoSize = true;
            this.Label3.Location = new System.Drawing.Point(36, 251);
            this.Label3.Name = "Label3";
            this.Label3.Size = new System.Drawing.Size(72, 15);
            this.Label3.TabIndex = 16;
            this.Label3.Text = "Community:";
            // 
            // txtIp
            // 
            this.txtIp.Location = new System.Drawing.Point(117, 198);
            this.txtIp.Name = "txtIp";
            this.txtIp.Size = new System.Drawing.Size(206, 23);
            this.txtIp.TabIndex = 15;
            // 
            // Label2
            // 
            this.Label2.AutoSize = true;
            this.Label2.Location = new System.Drawing.Point(36, 203);
            this.Label2.Name = "Label2";
            this.Label2.Size = new System.Drawing.Size(60, 15);
            this.Label2.TabIndex = 14;
            this.Label2.Text = "Device IP:";
            // 
            // Label1
            // 
            this.Label1.AutoSize = true;
            this.Label1.Location = new System.Drawing.Point(30, 17);
            this.Label1.Name = "Label1";
            this.Label1.Size = new System.Drawing.Size(86, 15);
            this.Label1.TabIndex = 12;
            this.Label1.Text = "Device Groups";
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(236, 392);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(87, 29);
            this.button2.TabIndex = 58;
            this.button2.Text = "cancel";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // button1
            // 
            this.button1.Enabled = false;
            this.button1.Location = new System.Drawing.Point(117, 392);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(87, 29);
            this.button1.TabIndex = 57;
            this.button1.Text = "ok";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // listbox1
            // 
            this.listbox1.FormattingEnabled = true;
            this.listbox1.ItemHeight = 15;
            this.listbox1.Location = new System.Drawing.Point(33, 46);
            this.listbox1.Name = "listbox1";
            this.listbox1.Size = new System.Drawing.Size(290, 139);
            this.listbox1.TabIndex = 13;
            this.listbox1.SelectedIndexChanged += new System.EventHandler(this.listbox1_SelectedIndexChanged);
            // 
            // deviceadddevice
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(374, 433);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.txtSyslogDest);
            this.Controls.Add(this.Label5);
            this.Controls.Add(this.txtTrapDest);
            this.Controls.Add(this.Label4);
            this.Controls.Add(this.txtCommunity);
            this.Controls.Add(this.Label3);
            this.Controls.Add(this.txtIp);
            this.Controls.Add(this.Label2);
            this.Controls.Add(this.listbox1);
            this.Controls.Add(this.Label1);
            this.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "deviceadddevice";
            this.Text = "Add Device";
            this.Load += new System.EventHandler(this.deviceadddevice_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }

    /// <summary>
    /// Dialog that creates a new active group row in userinfo with the name typed in txtGName.
    /// </summary>
    public class deviceadddevicegroup : System.Windows.Forms.Form
    {
        internal System.Windows.Forms.Label Label1;
        /// <summary>
        /// Name of the group to add; compared exactly against every active group name before the
        /// insert.
        /// </summary>
        internal System.Windows.Forms.TextBox txtGName;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Button button1;
        private System.ComponentModel.IContainer components = null;

        public deviceadddevicegroup()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs three steps in order: read every userinfo row to keep the last id and userid, check
        /// the typed name against active groups, then insert a new row only when no match was
        /// found. The first Open is outside any try, so a database that cannot be opened throws out
        /// of the handler.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {

            string groupName = "";
            string lastId = "";
            string username = "";
            // 1 lets the insert run; any matching active group sets it to 2.
            int status = 1;
            OleDbConnection myConnection = new OleDbConnection();
            //Provide the ConnectionString property with a valid connect string 
            myConnection.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;" + "Data Source=" + "C:\\pdu.mdb";
            //Open a connect to the Microsoft Access. Make sure the database is not used by other  
            myConnection.Open();
            try
            {
                // Create an OleDbCommand object 
                OleDbCommand myCommand = new OleDbCommand();
                // Set database queries by connect an exists connection 
                myCommand.CommandType = System.Data.CommandType.Text;
                // Setting the connection to the database 
                myCommand.Connection = myConnection;
                // Select the ids and user ids of all rows 
                myCommand.CommandText = "SELECT id,userid FROM userinfo ";
                // Execute Query and return the result 
                OleDbDataReader myReader = myCommand.ExecuteReader();
                DataTable myTable = new DataTable();
                int i;
                //Create a list to receive the returned result 
                for (i = 0; i < myReader.FieldCount; i++)
                {
                    String schemaName = myReader.GetName(i);
                    myTable.Columns.Add(schemaName);
                }
                // lastId and username end up holding the last row the reader returns, not the
                // maximum id.
                while (myReader.Read())
                {
                    lastId = (myReader[0]).ToString();
                    username = (myReader[1]).ToString();

                }

                //  Close the data and disconnect   
                myReader.Close();
                myCommand.Dispose();
                myConnection.Close();
            }
            catch (System.Exception Msg)
            {
                // Show error messages 
                MessageBox.Show(Msg.Message);
            }

            // Reopens the connection the first read closed.
            myConnection.Open();
            try
            {
                // Create an OleDbCommand object 
                OleDbCommand myCommand = new OleDbCommand();
                // Set database queries by connect an exists connection 
                myCommand.CommandType = System.Data.CommandType.Text;
                // Setting the connection to the database 
                myCommand.Connection = myConnection;
                // Select the names of the active groups 
                myCommand.CommandText = "SELECT groupname FROM userinfo where statu='1' ";
                // Execute Query and return the result 
                OleDbDataReader myReader = myCommand.ExecuteReader();
                DataTable myTable = new DataTable();
                int i;
                //Create a list to receive the returned result 
                for (i = 0; i < myReader.FieldCount; i++)
                {
                    String schemaName = myReader.GetName(i);
                    myTable.Columns.Add(schemaName);
                }
                // Unlike the device dialog's list, rows with an empty groupname are read too, so
                // an empty typed name matches them and is rejected when such a row exists.
                while (myReader.Read())
                {
                    groupName = (myReader[0]).ToString();

                    // Each matching row shows the message, so a name stored on three active rows
                    // shows it three times.
                    if (groupName == txtGName.Text)
                    {
                        MessageBox.Show(txtGName.Text + "is already existed!");
                        status = 2;
                    }

                }

                //  Close the data and disconnect   
                myReader.Close();
                myCommand.Dispose();
                myConnection.Close();
            }
            catch (System.Exception Msg)
            {
                // Show error messages 
                MessageBox.Show(Msg.Message);
            }

            // Insert only when no active group matched.
            if (status == 1)
            {
                groupName = txtGName.Text;
                OleDbConnection ConnectionAdd = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;" + "Data Source=" + "C:\\pdu.mdb");

                // The new id is the last read id plus one: a last id of 7 gives 8. With no rows,
                // lastId is "" and int.Parse throws outside any try.
                string sql = "insert into userinfo(id,userid,psw,groupname,devicename,statu,permission) values ('" + (int.Parse(lastId) + 1).ToString() + "',?,'',?,'','1','1')";
                // The new id is spliced into the text as a quoted literal, while userid and
                // groupname are bound by position to the two ? markers. The row gets an empty psw
                // and devicename, and '1' for statu and permission.
                try
                {
                    //open Connection
                    ConnectionAdd.Open();
                    //Command
                    OleDbCommand myCommandAdd = new OleDbCommand(sql, ConnectionAdd);
                    // username comes from the last row read, so the new group shares that row's
                    // userid.
                    myCommandAdd.Parameters.AddWithValue("?", username);
                    myCommandAdd.Parameters.AddWithValue("?", groupName);
                    //Execute the command
                    myCommandAdd.ExecuteNonQuery();
                }
                catch (System.Exception Msg)
                {
                    // Show error messages
                    MessageBox.Show(Msg.Message);
                }
                finally
                {
                    // The finally closes the dialog even when the insert failed, after its message
                    // box.
                    ConnectionAdd.Close();
                    this.Close();
                }
            }

        }

        /// <summary>
        /// Cancel closes the dialog without writing anything.
        /// </summary>
        private void button2_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Disposes the designer container when called from code, then lets the base form release
        /// its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the label, the name box and the two buttons and attaches their Click handlers;
        /// this form has no Load handler, so nothing is read until OK is pressed.
        /// </summary>
        private void InitializeComponent()
        {
            this.Label1 = new System.Windows.Forms.Label();
            this.txtGName = new System.Windows.Forms.TextBox();
            this.button2 = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // Label1
            // 
            this.Label1.AutoSize = true;
            this.Label1.Location = new System.Drawing.Point(14, 35);
            this.Label1.Name = "Label1";
            this.Label1.Size = new System.Drawing.Size(78, 15);
            this.Label1.TabIndex = 4;
            this.Label1.Text = "Group Name:";
            // 
            // txtGName
            // 
            this.txtGName.Location = new System.Drawing.Point(105, 35);
            this.txtGName.Name = "txtGName";
            this.txtGName.Size = new System.Drawing.Size(228, 23);
            this.txtGName.TabIndex = 3;
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(248, 90);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(87, 29);
            this.button2.TabIndex = 47;
            this.button2.Text = "cancel";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(141, 90);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(87, 29);
            this.button1.TabIndex = 46;
            this.button1.Text = "ok";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // deviceadddevicegroup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(350, 134);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.Label1);
            this.Controls.Add(this.txtGName);
            this.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "deviceadddevicegroup";
            this.Text = "Add Device Group";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
