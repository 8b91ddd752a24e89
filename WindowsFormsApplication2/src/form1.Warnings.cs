/*
 * Sends a warning e-mail about a PDU address and records that event in a database. sendwaring
 * builds an SMTP message with up to three recipients and an HTML body holding the PDU IP.
 * evendatabase reads settings rows from the local Jet file C:\pdu.mdb and, for each row, inserts
 * the event into a MySQL or SQL Server events table or back into the Jet file. The two methods
 * share no state, and most failures are reported in message boxes rather than thrown to the
 * caller.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.IO.Ports;
using System.Net;
using System.Net.Sockets;
using System.Data.OleDb;
using MySql.Data.MySqlClient;
using System.Data.SqlClient;
using System.Net.Mail;
using System.ServiceProcess;
using Microsoft.Win32;


namespace WindowsFormsApplication2
{
    public partial class form1 : Form
{  
        private void sendwaring(string pduip, string smtpserver, string smtpuser, string smtppassword, string smtpsender, string smtpmail1, string smtpmail2, string smtpmail3,string mailmessage)
        {
            try {
                // Mail is attempted only when a server name is given; the checks throughout
                // compare against the empty string, so a blank field means "not set".
                if (smtpserver != "")
                    {
                       
                      
                        SmtpClient smtpClient = new SmtpClient(smtpserver);
                        // Credentials are attached only when both user and password are non-empty;
                        // otherwise the client sends without authentication.
                        if (smtpuser != "" & smtppassword != "")
                        {  smtpClient.Credentials = new System.Net.NetworkCredential(smtpuser, smtppassword);   }
                        // The body carries only the PDU IP, while the caller's message text
                        // becomes the subject.
                        string htmlString = @"PDU IP: "+ pduip ;
                        MailMessage mail = new MailMessage();
                        mail.From = new MailAddress(smtpsender);
                        // Each recipient slot is added only if non-empty, so a mail has zero to
                        // three recipients; for example, only smtpmail1 filled gives exactly one.
                        if (smtpmail1 != "")
                        { mail.To.Add(smtpmail1); }
                        if (smtpmail2 != "")
                        { mail.To.Add(smtpmail2); }
                        if (smtpmail3 != "")
                        {mail.To.Add(smtpmail3);}
                        mail.Subject = mailmessage;
                        // The text is attached only as an HTML alternate view with no explicit
                        // encoding, and mail.Body itself is left unset.
                        AlternateView htmlView = AlternateView.CreateAlternateViewFromString(htmlString, null, "text/html");
                        mail.AlternateViews.Add(htmlView);
                        // Only errors from Send are caught and shown here; an exception from
                        // building the client, sender address or recipients is not caught, because
                        // the outer finally is empty, and it propagates to the caller.
                        try
                        {
                            smtpClient.Send(mail);
                        }
                        catch (Exception ex) {MessageBox.Show(ex.Message); }
                    }
                    }
            finally { }
                
            
        }
        private void evendatabase(string pduip, string message)
        {
            OleDbConnection myOn =new OleDbConnection();
            myOn.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
            // The settings connection is opened outside the try, so a failure to open the Jet file
            // leaves the method as an exception instead of a message box.
            myOn.Open();
            try
            {
                OleDbCommand cmd = new OleDbCommand("SELECT * FROM databaseinfo ");
                cmd.CommandType = System.Data.CommandType.Text;
                cmd.Connection = myOn;
                OleDbDataReader rd = cmd.ExecuteReader();
                DataTable dt = new DataTable();
                for (int i = 0; i < rd.FieldCount; i ++)
                {
                    string name = rd.GetName(i);
                    dt.Columns.Add(name);
                }
                // Rows are handled independently, so the event can be written more than once; one
                // enabled mysql row plus one disabled row gives one MySQL insert and one Jet
                // insert.
                while (rd.Read())
                {
                    // Each row of databaseinfo is read by position: 0 is the server type, 1 the
                    // host, 2 the database name, 3 the user, 4 the password, and 5 an enabled
                    // flag. Only a value of exactly "1" with the type "mysql" or "mssql" sends the
                    // event to an external server; every other row writes it to the local Jet file.
                    if (rd[5].ToString() == "1" && (rd[0].ToString() == "mysql" || rd[0].ToString() == "mssql"))
                    {
                        if (rd[0].ToString() == "mysql")
                        {
                            try
                            {
                                // The connection string is joined from row fields 1, 3, 4 and 2 in
                                // that order, as server, uid, pwd and database.
                                string connStr = "server=" + rd[1].ToString() + ";uid=" + rd[3].ToString() + ";pwd=" + rd[4].ToString() + ";database=" + rd[2].ToString();
                                MySqlConnection conn = new MySqlConnection(connStr);
                                MySqlCommand cmd1 = conn.CreateCommand();
                                // Open runs before the inner try, so a connection failure reaches
                                // the outer catch and its settings prompt, not the inner message
                                // box.
                                conn.Open();
                                try
                                {
                                    DateTime dtime = DateTime.Now;
                                    // hostnanme is fixed to 'N/A' and pdu and curent to empty
                                    // strings; only the time, IP and event text are parameters,
                                    // and null inputs become empty strings.
                                    cmd1.CommandText = "insert into events(hostnanme,eventtime,ip,pdu,event,curent) values ('N/A',@eventtime,@ip,'',@event,'')";
                                    // The time is stored as text using a 24-hour, zero-padded
                                    // year/month/day and time layout.
                                    cmd1.Parameters.AddWithValue("@eventtime", dtime.ToString("yyyy/MM/dd HH:mm:ss"));
                                    cmd1.Parameters.AddWithValue("@ip", pduip ?? "");
                                    cmd1.Parameters.AddWithValue("@event", message ?? "");
                                    cmd1.ExecuteNonQuery();
                                }
                                catch (Exception e)
                                {
                                    MessageBox.Show(e.Message);
                                }
                                finally
                                {
                                    conn.Close();
                                }

                            }
                            catch (Exception t)
                            {
                                // This handler catches only failures that occur while building or
                                // opening the connection. Errors raised by the insert itself are
                                // shown by the inner catch, not by this dialog.
                                DialogResult result = MessageBox.Show(t.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                // Yes opens the settings form without waiting for it, and No
                                // closes this form; in both cases the reader loop goes on with any
                                // remaining rows.
                                if (result == DialogResult.Yes)
                                {
                                    databassetting frm = new databassetting();
                                    frm.TopLevel = true;
                                    frm.Show();
                                }
                                if (result == DialogResult.No)
                                {
                                    MessageBox.Show("Good bye");
                                    this.Close();
                                }
                            }
                        }
                        else if (rd[0].ToString() == "mssql")
                        {
                            try
                            {
                                // This branch mirrors the MySQL one using SqlClient, whose named @
                                // parameters match the placeholders in the command text.
                                string connStr = "server=" + rd[1].ToString() + ";uid=" + rd[3].ToString() + ";pwd=" + rd[4].ToString() + ";database=" + rd[2].ToString();
                                SqlConnection myConnection = new SqlConnection(connStr);
                                SqlCommand myCommand2 = myConnection.CreateCommand();
                                myConnection.Open();
                                try
                                {
                                    DateTime dtime = DateTime.Now;
                                    myCommand2.CommandText = "insert into events(hostnanme,eventtime,ip,pdu,event,curent) values ('N/A',@eventtime,@ip,'',@event,'')";
                                    myCommand2.Parameters.AddWithValue("@eventtime", dtime.ToString("yyyy/MM/dd HH:mm:ss"));
                                    myCommand2.Parameters.AddWithValue("@ip", pduip ?? "");
                                    myCommand2.Parameters.AddWithValue("@event", message ?? "");
                                    myCommand2.ExecuteNonQuery();
                                }
                                catch (Exception e)
                                {
                                    MessageBox.Show(e.Message);
                                }
                                finally
                                {
                                    myConnection.Close();
                                }

                            }
                            catch (Exception t)
                            {
                                DialogResult result = MessageBox.Show(t.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                if (result == DialogResult.Yes)
                                {
                                    databassetting frm = new databassetting();
                                    frm.TopLevel = true;
                                    frm.Show();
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
                        // OleDb binds ? placeholders by position, not by name, so the three
                        // AddWithValue calls below must stay in the column order eventtime, ip,
                        // event.
                        string insr = "insert into events(hostnanme,eventtime,ip,pdu,event,curent) values ('N/A',?,?,'',?,'')";
                        // A separate connection to the same Jet file is opened for each row while
                        // the settings reader on myOn is still open.
                        OleDbConnection conn = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb");
                        try
                        {
                            conn.Open();
                            OleDbCommand cm_ins = new OleDbCommand(insr, conn);
                            cm_ins.Parameters.AddWithValue("?", DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));
                            cm_ins.Parameters.AddWithValue("?", pduip ?? "");
                            cm_ins.Parameters.AddWithValue("?", message ?? "");
                            cm_ins.ExecuteNonQuery();
                        }
                        catch (Exception e1)
                        {
                            MessageBox.Show(e1.Message);
                        }
                        finally
                        {
                            conn.Close();
                        }
                    }
                }
            }
            catch (Exception e2)
            {
                // Reader failures land here, such as a missing databaseinfo table or a row with
                // fewer than six columns, which makes rd[5] throw; the loop stops at that row.
                MessageBox.Show(e2.Message);
            }
            // The settings connection is closed after the loop or after the outer catch.
            myOn.Close();
        }

    }
}
