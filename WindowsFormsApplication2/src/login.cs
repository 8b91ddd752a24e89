/*
 * Prepares the environment and then checks credentials against a local Access database. When the
 * form loads, it reads a per-user Run registry value, stops a Windows service (or runs an install
 * batch if stopping fails), and starts the service again. It then creates the database file with
 * eight tables and seeds default rows, and tests any enabled MySQL or SQL Server settings stored
 * there. Clicking the button, or pressing Enter in the password box, looks up the typed user,
 * marks the user as logged in, hides this form and opens form1 for "admin" or Form3 for anyone
 * else as a modal dialog. Every step opens and closes its own connection to the same database
 * file.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using Microsoft.Win32;
using System.Management;
using System.Data.OleDb;
using ADODB;
using ADOX;
using System.Security.Permissions;
using System.Security.Principal;
using System.ServiceProcess;
using System.Data.SqlClient;
using MySql.Data.MySqlClient;

namespace WindowsFormsApplication2
{
    public partial class login : Form
    {
        /// <summary>
        /// Builds only the designer controls, leaving the user-name box empty.
        /// </summary>
        public login()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Prefills the user-name box. InitializeComponent must run first so that textBox1 exists.
        /// </summary>
        public login(string txtValue)
        {
            InitializeComponent();
            textBox1.Text = txtValue;
        }
        /// <summary>
        /// Runs once when the form first loads. The order matters: the service is stopped or
        /// installed before it is started, and the database file and tables must exist before the
        /// seeding inserts and the databaseinfo read further down.
        /// </summary>
        private void login_Load(object sender, EventArgs e)
        {

            // This outer try only reports registry errors to the console and lets loading
            // continue.
            try
            {
                string val = "pdu";
                string app = Application.ExecutablePath + " -S";
                // The key is opened with write access, so lacking that permission throws into the
                // catch below. A missing key returns null, and the GetValue call then throws the
                // same way.
                RegistryKey loKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run", true);
                if (loKey.GetValue(val) != null)
                {
                }
                else
                {
                    try
                    {
                    }
                    catch { }

                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("登錄檔寫入失敗:" + ex.Message);
            }

            // Any failure here counts as "needs installing", which runs the batch below. That
            // includes a service that does not exist and one that is already stopped, since Stop
            // throws when the service cannot be stopped.
            try
            {
                //stop service
                ServiceController service = new ServiceController("newPDUservice");
                // WaitForStatus throws a timeout exception if the service has not stopped within
                // 10 seconds, and that case also falls through to the install batch.
                TimeSpan timeout = TimeSpan.FromMilliseconds(10000);

                // Stop the service

                service.Stop();
                service.WaitForStatus(ServiceControllerStatus.Stopped, timeout);

            }
            catch
            {

                //install service 
                Process p = null;
                try
                {
                    // String.Format with a single argument and no placeholders returns the current
                    // directory unchanged. The batch file is expected there, and that folder need
                    // not be the executable's folder.
                    string path = String.Format(System.Environment.CurrentDirectory);//取得bat檔的絕對路徑
                    p = new Process();
                    p.StartInfo.WorkingDirectory = path;
                    p.StartInfo.FileName = "InstallService.bat";  //要進行批次操作的檔名
                    p.StartInfo.CreateNoWindow = false;
                    p.Start();      //檔案進行執行
                    // Blocks the UI thread until the batch finishes, so the start attempt below
                    // only runs after installation has completed.
                    p.WaitForExit();//等待它完成
                }
                catch (Exception)
                {

                }

            }

            // Tries to start the service whether it was stopped or freshly installed. Any failure,
            // including a service that still does not exist, is swallowed and loading continues.
            try
            {   // start service
                ServiceController service = new ServiceController("newPDUservice");
                TimeSpan timeout = TimeSpan.FromMilliseconds(10000);

                // Start the service
                service.Start();
                // Waits up to 10 seconds for the Running state. A timeout is swallowed like any
                // other error.
                service.WaitForStatus(ServiceControllerStatus.Running, timeout);
            }
            catch
            {
            }

            

            // Jet 4.0 connection string, used both for catalog creation and for the ADO connection
            // below.
            string db1 = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";

            ADOX.Catalog oCat = new ADOX.Catalog();
            // Create throws when the file already exists. The exception is swallowed, so on later
            // runs the existing file is simply opened below.
            try
            {
                //建立資料庫檔
                
                
                oCat.Create(db1);
            }
            catch
            { }
            ADODB.Connection accessconnection;
            accessconnection = new ADODB.Connection();
            // Opens with no user name or password and an unspecified connect option. Unlike
            // Create, this call is not guarded, so a missing or locked file throws out of Load.
            accessconnection.Open(db1, null, null, -1);
            // Binds the catalog to this file so that Tables.Append writes the tables into it.
            oCat.ActiveConnection = accessconnection;


            // These table definitions exist only in memory until they are appended to the catalog.
            ADOX.Table tblpduinfo = new ADOX.Table();
            ADOX.Table tbluserinfo = new ADOX.Table();
            ADOX.Table tbldatabase = new ADOX.Table();
            ADOX.Table tblstmp = new ADOX.Table();
            ADOX.Table tblevents = new ADOX.Table();
            ADOX.Table tblgroup = new ADOX.Table();
            ADOX.Table tblpduinfo2 = new ADOX.Table();
            ADOX.Table tblcommunitytype = new ADOX.Table();


            tblpduinfo.Name = "pduinfo";
            tbluserinfo.Name = "userinfo";
            tbldatabase.Name = "databaseinfo";
            tblstmp.Name = "stmp";
            tblevents.Name = "events";
            tblgroup.Name = "groupinfo";
            tblpduinfo2.Name = "pduinfo2";
            tblcommunitytype.Name = "communitytype";

            ADOX.Column PK_Id = new ADOX.Column();

            // Every column, including readings such as current, power and temperature, is created
            // as Unicode text of up to 50 characters.
            tblpduinfo.Columns.Append("ip", ADOX.DataTypeEnum.adVarWChar, 50);
            tblpduinfo.Columns.Append("pduname", ADOX.DataTypeEnum.adVarWChar,50);
            tblpduinfo.Columns.Append("pdu", ADOX.DataTypeEnum.adVarWChar,50);
            tblpduinfo.Columns.Append("mac", ADOX.DataTypeEnum.adVarWChar, 50);
            tblpduinfo.Columns.Append("description", ADOX.DataTypeEnum.adVarWChar,50);
            tblpduinfo.Columns.Append("groupname", ADOX.DataTypeEnum.adVarWChar,50);

            tblpduinfo.Columns.Append("allcurrent", ADOX.DataTypeEnum.adVarWChar, 50);
            tblpduinfo.Columns.Append("pdudate", ADOX.DataTypeEnum.adVarWChar, 50);
            tblpduinfo.Columns.Append("pdutime", ADOX.DataTypeEnum.adVarWChar, 50);
            tblpduinfo.Columns.Append("pducurrent", ADOX.DataTypeEnum.adVarWChar, 50);
            tblpduinfo.Columns.Append("pdukwh", ADOX.DataTypeEnum.adVarWChar, 50);
            tblpduinfo.Columns.Append("pduv", ADOX.DataTypeEnum.adVarWChar, 50);
            tblpduinfo.Columns.Append("pduva", ADOX.DataTypeEnum.adVarWChar, 50);
            tblpduinfo.Columns.Append("pdupf", ADOX.DataTypeEnum.adVarWChar, 50);
            tblpduinfo.Columns.Append("pdufreq", ADOX.DataTypeEnum.adVarWChar, 50);
            tblpduinfo.Columns.Append("pdutemp", ADOX.DataTypeEnum.adVarWChar, 50);
            tblpduinfo.Columns.Append("pduhumidity", ADOX.DataTypeEnum.adVarWChar, 50);




            tbluserinfo.Columns.Append("id", ADOX.DataTypeEnum.adVarWChar, 50);
            tbluserinfo.Columns.Append("userid", ADOX.DataTypeEnum.adVarWChar,50);
            tbluserinfo.Columns.Append("psw", ADOX.DataTypeEnum.adVarWChar,50);
            tbluserinfo.Columns.Append("groupname", ADOX.DataTypeEnum.adVarWChar, 50);
            // Long Unicode text (memo) column, so device lists can be longer than the 50-character
            // columns.
            tbluserinfo.Columns.Append("devicename", ADOX.DataTypeEnum.adLongVarWChar, 203);
            tbluserinfo.Columns.Append("statu", ADOX.DataTypeEnum.adVarWChar, 50);
            tbluserinfo.Columns.Append("permission", ADOX.DataTypeEnum.adVarWChar, 50);

            tbldatabase.Columns.Append("servername", ADOX.DataTypeEnum.adVarWChar,50);
            tbldatabase.Columns.Append("server", ADOX.DataTypeEnum.adVarWChar,50);
            tbldatabase.Columns.Append("databasename", ADOX.DataTypeEnum.adVarWChar, 50);
            tbldatabase.Columns.Append("userid", ADOX.DataTypeEnum.adVarWChar,50);
            tbldatabase.Columns.Append("psw", ADOX.DataTypeEnum.adVarWChar,50);
            tbldatabase.Columns.Append("statu", ADOX.DataTypeEnum.adVarWChar, 50);

            tblstmp.Columns.Append("server", ADOX.DataTypeEnum.adVarWChar, 50);
            tblstmp.Columns.Append("userid", ADOX.DataTypeEnum.adVarWChar,50);
            tblstmp.Columns.Append("psw", ADOX.DataTypeEnum.adVarWChar,50);
            tblstmp.Columns.Append("sender", ADOX.DataTypeEnum.adVarWChar,50);
            tblstmp.Columns.Append("email1", ADOX.DataTypeEnum.adVarWChar,50);
            tblstmp.Columns.Append("email2", ADOX.DataTypeEnum.adVarWChar,50);
            tblstmp.Columns.Append("email3", ADOX.DataTypeEnum.adVarWChar,50);
            tblstmp.Columns.Append("period", ADOX.DataTypeEnum.adVarWChar,50);
            tblstmp.Columns.Append("temperature", ADOX.DataTypeEnum.adVarWChar,50);

            // Column names are used as spelled here, so any query against this table must use
            // exactly the same spelling.
            tblevents.Columns.Append("hostnanme", ADOX.DataTypeEnum.adVarWChar,50);
            tblevents.Columns.Append("eventtime", ADOX.DataTypeEnum.adVarWChar,50);
            tblevents.Columns.Append("ip", ADOX.DataTypeEnum.adVarWChar,50);
            tblevents.Columns.Append("pdu", ADOX.DataTypeEnum.adVarWChar,50);
            tblevents.Columns.Append("event", ADOX.DataTypeEnum.adLongVarWChar,203);
            tblevents.Columns.Append("curent", ADOX.DataTypeEnum.adVarWChar,50);

            tblgroup.Columns.Append("groupname", ADOX.DataTypeEnum.adVarWChar,50);
            tblgroup.Columns.Append("grouptime", ADOX.DataTypeEnum.adVarWChar,50);
            tblgroup.Columns.Append("curent", ADOX.DataTypeEnum.adVarWChar,50);

            tblpduinfo2.Columns.Append("ip", ADOX.DataTypeEnum.adVarWChar, 50);
            tblpduinfo2.Columns.Append("pduname", ADOX.DataTypeEnum.adVarWChar,50);
            tblpduinfo2.Columns.Append("pdutime", ADOX.DataTypeEnum.adVarWChar,50);
            tblpduinfo2.Columns.Append("curent", ADOX.DataTypeEnum.adVarWChar,50);
            tblpduinfo2.Columns.Append("pdukw", ADOX.DataTypeEnum.adVarWChar,50);
            tblpduinfo2.Columns.Append("pdukwh", ADOX.DataTypeEnum.adVarWChar,50);
            tblpduinfo2.Columns.Append("pduv", ADOX.DataTypeEnum.adVarWChar,50);
            tblpduinfo2.Columns.Append("pdua", ADOX.DataTypeEnum.adVarWChar,50);
            tblpduinfo2.Columns.Append("pdupf", ADOX.DataTypeEnum.adVarWChar,50);

            tblcommunitytype.Columns.Append("ip", ADOX.DataTypeEnum.adVarWChar,50);
            tblcommunitytype.Columns.Append("communityname", ADOX.DataTypeEnum.adVarWChar,50);



            // On the first run every append succeeds. On later runs, appending pduinfo throws
            // because the table already exists, which jumps to the empty catch and skips all the
            // seeding inserts. Seeding therefore happens only when pduinfo was newly created.
            try
            {
                oCat.Tables.Append(tblpduinfo);
                oCat.Tables.Append(tbluserinfo);
                oCat.Tables.Append(tbldatabase);
                oCat.Tables.Append(tblstmp);
                oCat.Tables.Append(tblevents);
                oCat.Tables.Append(tblgroup);
                oCat.Tables.Append(tblpduinfo2);
                oCat.Tables.Append(tblcommunitytype);
                // Each insert below has its own try, so one failing insert does not stop the rest.
                // The connection is reopened and closed around each one.
                OleDbConnection myConn = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb");

                

                // Seeds the admin row with an empty groupname and statu '0'. The login query
                // matches only rows whose groupname is empty, so this is the row the admin signs
                // in with.
                string insert = "insert into userinfo(id,userid,psw,groupname,devicename,statu,permission) values ('1','admin','1234','','','0','')";
                try
                {
                    myConn.Open();
                    OleDbCommand cmd2 = new OleDbCommand(insert, myConn);
                    cmd2.ExecuteNonQuery();
                }
                catch (Exception)
                {
                    

                }
                finally
                {
                    myConn.Close();

                }

                // Second admin row with groupname 'group' and an empty password. Because the login
                // query filters on groupname='', this row is never matched at login.
                insert = "insert into userinfo(id,userid,psw,groupname,devicename,statu,permission) values ('1','admin','','group','','0','')";
                try
                {
                    myConn.Open();
                    OleDbCommand cmd2 = new OleDbCommand(insert, myConn);
                    cmd2.ExecuteNonQuery();
                }
                catch (Exception)
                {


                }
                finally
                {
                    myConn.Close();

                }



                // Default stmp settings with period '15' and temperature 'c'. This is the only
                // seeding insert whose failure is shown to the user.
                string insert2 = "insert into stmp(server,userid,psw,sender,email1,email2,email3,period,temperature) values ('','','','','','','','15','c' )";
                try
                {
                    myConn.Open();
                    OleDbCommand cmd2 = new OleDbCommand(insert2, myConn);
                    cmd2.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);

                }
                finally
                {
                    myConn.Close();

                }
                // Stores a databaseinfo row with statu '0', so the external-database check below
                // skips it until statu is set to '1'.
                insert2 = "insert into databaseinfo(servername,server,databasename,userid,psw,statu) values ('','','','','','0')";
                try
                {
                    myConn.Open();
                    OleDbCommand cmd2 = new OleDbCommand(insert2, myConn);
                    cmd2.ExecuteNonQuery();
                }
                catch (Exception)
                {

                }
                finally
                {
                    myConn.Close();

                }
            }
            catch (Exception)
            {

            }


            tblpduinfo = null;
            tbluserinfo = null;
            tbldatabase = null;
            tblstmp =  null;
            oCat = null;
            // Pumps pending window messages before the ADO connection is closed.
            Application.DoEvents();
            // The ADO connection is closed before the same file is reopened through OleDb.
            accessconnection.Close();
            



            OleDbConnection db = new OleDbConnection();
            db.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
            // Opened outside the try, so an open failure escapes Load instead of showing a
            // message.
            db.Open();
            
            try
            {

                
                OleDbCommand dbcommand = new OleDbCommand();
                dbcommand.CommandType = CommandType.Text;
                dbcommand.Connection = db;
                // Columns are read by position in the order they were created: 0 servername, 1
                // server, 2 databasename, 3 userid, 4 psw, 5 statu.
                dbcommand.CommandText = "SELECT* FROM databaseinfo ";
                OleDbDataReader dr = dbcommand.ExecuteReader();
                DataTable dt = new DataTable();
                //從DataReader內實例屬性FieldCount, 可知DataReader內欄位總數, 
                for (int cnter = 0; cnter < dr.FieldCount; cnter++)
                {
                    String label = dr.GetName(cnter);
                    dt.Columns.Add(label);
                }
                while (dr.Read())
                {
                    // Only rows with statu '1' are tested. Column 0 selects the driver, "mysql" or
                    // "mssql", and any other value is ignored.
                    if (dr[5].ToString() == "1")
                    {
                        if (dr[0].ToString() == "mysql")
                        {
                            try
                            {

                                //ConnectionString
                                string ConnectionString = "server=" + dr[1].ToString() + ";uid=" + dr[3].ToString() + ";pwd=" + dr[4].ToString() + ";database=" + dr[2].ToString() + "";
                                // Opening the connection is only a connectivity test; the
                                // connection and command are not kept.
                                MySqlConnection conn = new MySqlConnection(ConnectionString);
                                MySqlCommand commad = conn.CreateCommand();
                                conn.Open();
                            }
                            catch (Exception ex)
                            {
                                // On failure the user chooses. Yes opens databassetting without
                                // blocking and leaves this form open; No shows a farewell message
                                // and closes this login form.
                                DialogResult result = MessageBox.Show(ex.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                if (result == DialogResult.Yes)
                                {
                                    databassetting settings = new databassetting();
                                    settings.TopLevel = true;
                                    settings.Show();
                                }
                                if (result == DialogResult.No)
                                {
                                    MessageBox.Show("Good bye");
                                    Close();
                                }

                            }
                        }
                        // Builds the same key=value string as the MySQL branch, but passes it to
                        // SqlClient.
                        if (dr[0].ToString() == "mssql")
                        {
                            try
                            {
                                //ConnectionString
                                string ConnectionString = "server=" + dr[1].ToString() + ";uid=" + dr[3].ToString() + ";pwd=" + dr[4].ToString() + ";database=" + dr[2].ToString() + "";
                                SqlConnection conn = new SqlConnection(ConnectionString);
                                SqlCommand commad = conn.CreateCommand();
                                conn.Open();
                            }
                            catch (Exception ex)
                            {
                                DialogResult result = MessageBox.Show(ex.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                if (result == DialogResult.Yes)
                                {
                                    databassetting settings = new databassetting();
                                    settings.TopLevel = true;
                                    settings.Show();
                                }
                                if (result == DialogResult.No)
                                {
                                    MessageBox.Show("Good bye");
                                    Close();
                                }

                            }
                        }

                    }

                }

                

            }
            catch (Exception ex)
            {

                // Shows errors from reading databaseinfo itself, such as a missing table.
                MessageBox.Show(ex.Message);
            }




        }


        /// <summary>
        /// Looks up the typed user name and compares the stored password. On a match it records the
        /// login and opens the next form modally; if no row matches it reports an error.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {


            OleDbConnection db = new OleDbConnection();
            db.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
            db.Open();
            try
            {
                OleDbCommand dbcommand = new OleDbCommand();
                dbcommand.CommandType = CommandType.Text;
                dbcommand.Connection = db;
                // The ? placeholder is bound by position, so the "@userid" name below is ignored
                // by OleDb. The filter on groupname='' limits the lookup to rows with an empty
                // group name.
                dbcommand.CommandText = "SELECT userid,psw,permission FROM userinfo where userid= ? and groupname=''";
                dbcommand.Parameters.AddWithValue("@userid", textBox1.Text);
                OleDbDataReader dr = dbcommand.ExecuteReader();
                DataTable dt = new DataTable();
                //從DataReader內實例屬性FieldCount, 可知DataReader內欄位總數, 
                int i = dr.FieldCount;
                for (int cnter = 0; cnter < i; cnter++)
                {
                    String label = dr.GetName(cnter);
                    dt.Columns.Add(label);
                }
                bool loggedIn = false;
                // Each matching row is checked in turn. If several rows share the user id and an
                // empty groupname, every row whose password matches opens its own form, one after
                // another.
                while (dr.Read())
                {
                    String[] row = new String[i];
                    // The non-short-circuit & evaluates both comparisons and gives the same result
                    // as && here. The admin path is taken only when the typed name is exactly
                    // "admin" (case-sensitive). For example, "admin" with password "1234" against
                    // the seeded row opens form1.
                    if (textBox1.Text == dr[0].ToString() & textBox1.Text == "admin")
                    {
                        if (textBox2.Text == dr[1].ToString())
                        {
                            loggedIn = true;
                            form1 frm = new form1();
                            // form1 receives the user name, whereas Form3 below receives column 2,
                            // the permission value.
                            frm.TextBoxMsg = textBox1.Text;

                            OleDbConnection myConn = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb");
                            // Sets statu='1' on every row with this user id, including rows with a
                            // non-empty groupname.
                            string insert = "update userinfo set statu='1' where userid=?";
                            try
                            {
                                myConn.Open();
                                OleDbCommand cmd2 = new OleDbCommand(insert, myConn);
                                cmd2.Parameters.AddWithValue("@userid", textBox1.Text);
                                cmd2.ExecuteNonQuery();
                            }
                            catch (Exception ex)
                            {


                                MessageBox.Show(ex.Message);

                            }
                            finally
                            {
                                myConn.Close();

                            }



                            // The form is hidden before the modal dialog opens. Nothing shows it
                            // again after the dialog closes, and the dialog result is ignored.
                            this.Hide();

                            // ShowDialog blocks while the reader and connection are still open.
                            // The read loop resumes only after the dialog closes.
                            if (frm.ShowDialog() == DialogResult.OK)
                            {
                            }

                        }

                    }
                    else
                    {
                        // Non-admin path: the password comparison is ordinal and case-sensitive,
                        // the same as the admin path.
                        if (textBox2.Text == dr[1].ToString())
                        {
                            loggedIn = true;
                            Form3 frm = new Form3();
                            frm.TextBoxMsg = dr[2].ToString();
                            OleDbConnection myConn = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb");
                            string insert = "update userinfo set statu='1' where userid=?";
                            try
                            {
                                myConn.Open();
                                OleDbCommand cmd2 = new OleDbCommand(insert, myConn);
                                cmd2.Parameters.AddWithValue("@userid", textBox1.Text);
                                cmd2.ExecuteNonQuery();
                            }
                            catch (Exception ex)
                            {


                                MessageBox.Show(ex.Message);

                            }
                            finally
                            {
                                myConn.Close();

                            }
                            this.Hide();

                            if (frm.ShowDialog() == DialogResult.OK)
                            {
                            }

                        }



                    }

                }
                // The error appears only when no row matched both the user name and the password.
                if (!loggedIn)
                {
                    MessageBox.Show("username or password error");
                }
                // These cleanup calls run only when nothing inside the try has thrown.
                dr.Close();
                dbcommand.Dispose();
                db.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            
           
            
        }

        /// <summary>
        /// Pressing Enter in the password box runs the same login as the button. The KeyEventArgs
        /// is passed on as plain EventArgs, which button1_Click does not read.
        /// </summary>
        private void textBox2_KeyDown(object sender, KeyEventArgs e)
        {
            // Keys.Return has the same value as Keys.Enter.
            if (e.KeyCode == Keys.Return)
            {
                button1_Click(sender, e);
            }
        }
    }
}
