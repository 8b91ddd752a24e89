/*
 * Reports a PDU alarm in two ways: by SMTP email, and as a row in the events table of each
 * configured database. sendwaring sends a message whose subject is the caller's text and whose
 * HTML body is the PDU IP, to up to three recipients. evendatabase reads the databaseinfo table
 * from a local Access file and, for each row, inserts into MySQL, SQL Server or the Access file
 * itself. Most failures are shown in message boxes rather than returned or rethrown. A failed
 * database connection asks whether to open the databassetting form or close this form.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Data.SqlClient;
using SnmpSharpNet;
using System.Net;
using System.Net.Mail;

namespace WindowsFormsApplication2
        {
            public partial class Form3 : Form
            {
                /// <summary>
                /// Does nothing when smtpserver is empty. Errors from building the sender or
                /// recipient addresses fall outside the try around Send, so they reach the caller.
                /// </summary>
                void sendwaring(string pduip, string smtpserver, string smtpuser, string smtppassword, string smtpsender, string smtpmail1, string smtpmail2, string smtpmail3, string mailmessage)
                {
                    if (smtpserver != "")
                    {

                        SmtpClient smtpClient = new SmtpClient(smtpserver);
                        // Both user and password must be non-empty before credentials are set;
                        // otherwise the client keeps its default credentials. The single &
                        // evaluates both sides, with the same result as &&.
                        if(smtpuser!=""&smtppassword!="")
                        {
                            smtpClient.Credentials = new NetworkCredential(smtpuser, smtppassword);
                        }
   

                        // The body carries only the PDU IP; the caller's text goes in the subject.
                        string msgBody = "PDU IP: " + pduip;

                        MailMessage message = new MailMessage();
                        message.From = new MailAddress(smtpsender);
                        // Each recipient slot is optional and empty ones are skipped, so the
                        // message has between zero and three To addresses.
                        if (smtpmail1 != "")
                        { message.To.Add(smtpmail1); }
                        if (smtpmail2 != "")
                        { message.To.Add(smtpmail2); }
                        if (smtpmail3 != "")
                        { message.To.Add(smtpmail3); }


                        message.Subject = mailmessage;

                        // The content is supplied only as a text/html alternate view with no
                        // explicit encoding; message.Body itself stays unset.
                        AlternateView htmlView = AlternateView.CreateAlternateViewFromString(msgBody, null, "text/html"); message.AlternateViews.Add(htmlView);
                        // A failed send, including one for a message with no recipients, is shown
                        // in a message box and the caller carries on.
                        try
                        { smtpClient.Send(message); }
                        catch (Exception ex)
                        { MessageBox.Show(ex.Message); }

                    }
                }
                /// <summary>
                /// Writes one event row for pduip into every database listed in the local
                /// databaseinfo table whose column 5 is "1" and column 0 "mysql" or "mssql", and into
                /// the local file for any other row. Several rows produce several inserts.
                /// </summary>
                void evendatabase(string pduip,string message)
                {
                    
                    // The fixed local Access file holds both databaseinfo and, for non-server
                    // rows, the events table. Open sits before the try, so an open failure reaches
                    // the caller.
                    System.Data.OleDb.OleDbConnection myole = new System.Data.OleDb.OleDbConnection();
                    myole.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
                    myole.Open();
                    try
                    {
                        System.Data.OleDb.OleDbCommand myOleDbCommand = new System.Data.OleDb.OleDbCommand();
                        myOleDbCommand.CommandType = System.Data.CommandType.Text;

                        myOleDbCommand.Connection = myole;
                        myOleDbCommand.CommandText = "SELECT * FROM databaseinfo ";

                        // The reader keeps myole busy for the whole loop, which is why the Access
                        // branch opens a separate connection to the same file for its insert.
                        System.Data.OleDb.OleDbDataReader myOleDbDataReader = myOleDbCommand.ExecuteReader();

                        System.Data.DataTable myDataTable = new System.Data.DataTable();
                        for (int i = 0; i < myOleDbDataReader.FieldCount; i++)
                        {
                            String fName = myOleDbDataReader.GetName(i);
                            myDataTable.Columns.Add(fName);
                        }
                        // Each row is handled on its own: insert failures are caught per row and
                        // the loop moves on. An error from the reader itself jumps to the outer
                        // catch and ends the loop.
                        while (myOleDbDataReader.Read())
                        {
                            // Columns are read by position: 0 type, 1 server, 2 database name, 3
                            // user, 4 password, 5 enabled flag.
                            // The type match is exact and case-sensitive; any value other than
                            // "mysql" or "mssql" falls through to the local Access file.
                            if (myOleDbDataReader[5].ToString() == "1" && (myOleDbDataReader[0].ToString() == "mysql" || myOleDbDataReader[0].ToString() == "mssql"))
                            {

                            if (myOleDbDataReader[0].ToString() == "mysql")
                            {
                                try
                                {
                                    // The stored columns are concatenated as they are. For
                                    // example, a row ("mysql", "dbhost", "pdu", "root", "pw", "1")
                                    // gives "server=dbhost;uid=root;pwd=pw;database=pdu".
                                    String conStr = "server=" + myOleDbDataReader[1].ToString() + ";uid=" + myOleDbDataReader[3].ToString() + ";pwd=" + myOleDbDataReader[4].ToString() + ";database=" + myOleDbDataReader[2].ToString();

                                    MySql.Data.MySqlClient.MySqlConnection conn1 = new MySql.Data.MySqlClient.MySqlConnection(conStr);
                                    MySql.Data.MySqlClient.MySqlCommand cmd1 = conn1.CreateCommand();
                                    conn1.Open();
                                    // The inner try covers only the insert, so insert errors get a
                                    // plain message. Errors from building or opening the
                                    // connection reach the outer catch, which offers the settings
                                    // prompt.
                                    try
                                    {
                                        DateTime myDateTime = System.DateTime.Now;
                                        // hostnanme is fixed to 'N/A', and pdu and curent get
                                        // empty strings. Only the time, IP and message vary.
                                        cmd1.CommandText = "insert into events(hostnanme,eventtime,ip,pdu,event,curent) values ('N/A',@eventtime,@ip,'',@event,'')";
                                        // The time is local and sent as text. The '/' in the
                                        // format is replaced by the current culture's date
                                        // separator, so the stored text can differ by locale.
                                        cmd1.Parameters.AddWithValue("@eventtime", myDateTime.ToString("yyyy/MM/dd HH:mm:ss"));
                                        cmd1.Parameters.AddWithValue("@ip", pduip);
                                        cmd1.Parameters.AddWithValue("@event", message);
                                        cmd1.ExecuteNonQuery();
                                    }
                                    catch (Exception ex)
                                    { MessageBox.Show(ex.Message); }
                                    finally
                                    { conn1.Close(); }

                                }
                                catch (Exception ex)
                                {
                                    // Yes opens databassetting non-modally, and this method keeps
                                    // processing the remaining rows.
                                    DialogResult result = MessageBox.Show(ex.ToString() +"Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                    if (result == DialogResult.Yes)
                                    {
                                        databassetting databaseform = new databassetting();
                                        databaseform.TopLevel = true;
                                        databaseform.Show();
                                    }
                                    if (result == DialogResult.No)
                                    {
                                        MessageBox.Show("Good bye");
                                        // Close returns to this method, so the loop still
                                        // continues over the remaining rows after the form is
                                        // asked to close.
                                        this.Close();
                                    }
                                }
                            }
                            else if (myOleDbDataReader[0].ToString() == "mssql")
                            {
                                        try
                                        {
                                            // Same column layout and connection string shape as
                                            // the MySQL branch, passed to SqlConnection.
                                            String conStr = "server=" + myOleDbDataReader[1].ToString() + ";uid=" + myOleDbDataReader[3].ToString() + ";pwd=" + myOleDbDataReader[4].ToString() + ";database=" + myOleDbDataReader[2].ToString();

                                            System.Data.SqlClient.SqlConnection conn1 = new System.Data.SqlClient.SqlConnection(conStr);
                                            System.Data.SqlClient.SqlCommand cmd1 = conn1.CreateCommand();
                                            conn1.Open();
                                            try
                                            {
                                                DateTime myDateTime = System.DateTime.Now;
                                                // Same insert and column names as the MySQL branch,
                                                // here with SqlClient named parameters.
                                                cmd1.CommandText = "insert into events(hostnanme,eventtime,ip,pdu,event,curent) values ('N/A',@eventtime,@ip,'',@event,'')";
                                                cmd1.Parameters.AddWithValue("@eventtime", myDateTime.ToString("yyyy/MM/dd HH:mm:ss"));
                                                cmd1.Parameters.AddWithValue("@ip", pduip);
                                                cmd1.Parameters.AddWithValue("@event", message);
                                                cmd1.ExecuteNonQuery();
                                            }
                                            catch (Exception ex)
                                            { MessageBox.Show(ex.Message); }
                                            finally
                                            { conn1.Close(); }

                                        }
                                        catch (Exception ex)
                                        {
                                            // Same prompt and choices as the MySQL branch when the
                                            // SQL Server connection cannot be built or opened.
                                            DialogResult result = MessageBox.Show(ex.ToString()+"Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                            if (result == DialogResult.Yes)
                                            {
                                                databassetting databaseform = new databassetting();
                                                databaseform.TopLevel = true;
                                                databaseform.Show();
                                            }
                                            if (result == DialogResult.No)
                                            {
                                                MessageBox.Show("Good bye");
                                                this.Close();
                                            }
                                        }
                                    
                            }
                            }
                            else
                            {
                                // This outer try silences anything thrown while creating the
                                // connection. Open and insert errors are handled by the inner
                                // catch instead.
                                try
                                    {
                                        DateTime myDateTime = System.DateTime.Now;
                                        // OleDb binds the ? placeholders by position and ignores
                                        // parameter names, so the three AddWithValue calls must
                                        // stay in time, IP, event order.
                                        string sql = "insert into events(hostnanme,eventtime,ip,pdu,event,curent) values ('N/A',?,?,'',?,'')";
                                        // A new connection is opened for each such row, separate
                                        // from myole, which is still holding the reader.
                                        System.Data.OleDb.OleDbConnection conn = new System.Data.OleDb.OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb");
                                        try
                                        {
                                            conn.Open();
                                            System.Data.OleDb.OleDbCommand cmd = new System.Data.OleDb.OleDbCommand(sql, conn);
                                            cmd.Parameters.AddWithValue("@eventtime", myDateTime.ToString("yyyy/MM/dd HH:mm:ss"));
                                            cmd.Parameters.AddWithValue("@ip", pduip);
                                            cmd.Parameters.AddWithValue("@event", message);
                                            cmd.ExecuteNonQuery();
                                        }
                                        catch (Exception ex) 
                                        { MessageBox.Show(ex.Message); }
                                        finally
                                        {
                                           // Closed in finally so each row's connection is
                                           // released even when the insert fails.
                                           conn.Close();
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Reached only for failures outside the per-row handlers, such as the
                        // databaseinfo query or reading the rows.
                        MessageBox.Show(ex.Message);
                    }
                    // Reached after the loop ends normally or after the outer catch.
                    myole.Close();
                }
            }
        }
