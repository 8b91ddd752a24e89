/*
 * Pages the event log backward and refreshes a device-status summary on a timer, alongside small
 * window, tray, link and menu handlers. The page handler reads the backend choice from the
 * databaseinfo table in the local Jet file C:\pdu.mdb. It then queries events from MySQL, SQL
 * Server or that same Jet file and binds them to dataGridView5, with page2 holding the current
 * page and comboBox3 the page size. The timer tick walks named groups in userinfo, starts a
 * sendemail thread per device IP, and tallies each IP into the normal, warning, critical and
 * unreachable labels from the shared per-IP state dictionaries.
 */
using System;
using System.IO.Ports;
using System.IO.Pipes;
using System.Windows.Forms;
using SnmpSharpNet;
using System.Timers;
using Timer = System.Timers.Timer;
using System.Data;
using System.Data.OleDb;
using Microsoft.Win32;
using System.Threading;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Management;
using System.ServiceProcess;
using MySql.Data;
using MySql.Data.MySqlClient;
using System.Net;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;

namespace WindowsFormsApplication2
{
	public partial class Form3 : Form
	{
		/// <summary>
		/// Moves the event grid back one page. Nothing loads while page2 is 1 or below. Otherwise
		/// page2 is decremented first and the query is built for the new page, so the shown number
		/// and the grid stay in step.
		/// </summary>
		private void button15_Click(object sender, EventArgs e)
		{
			Cursor.Current = Cursors.WaitCursor;
			// With devicename empty only the wait cursor is shown and nothing loads.
			if (devicename != "")
			{
				label38.Text = "Hotname:         " + deviceid;
				OleDbConnection oleDbConnection = new OleDbConnection();
				oleDbConnection.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
				oleDbConnection.Open();
				try
				{
					OleDbCommand oleDbCommand = new OleDbCommand();
					oleDbCommand.CommandType = CommandType.Text;
					oleDbCommand.Connection = oleDbConnection;
					// Sorting statu descending puts a row marked "1" ahead of the others, which
					// matters because the loop below only handles the first row it reads.
					oleDbCommand.CommandText = "Select * from databaseinfo ORDER BY statu DESC";
					OleDbDataReader oleDbDataReader = oleDbCommand.ExecuteReader();
					DataTable dataTable = new DataTable();
					int fieldCount = oleDbDataReader.FieldCount;
					for (int i = 0; i < fieldCount; i++)
					{
						string name = oleDbDataReader.GetName(i);
						dataTable.Columns.Add(name);
					}
					while (oleDbDataReader.Read())
					{
						// Columns of databaseinfo as used here: 0 backend kind ("mysql" or
						// "mssql"), 1 server, 2 database name, 3 user id, 4 password, 5 active
						// flag.
						if (oleDbDataReader[5].ToString() == "1")
						{
							if (oleDbDataReader[0].ToString() == "mysql")
							{
								if (int.Parse(page2.Text) > 1)
								{
									// The default query is the first page, LIMIT n with no offset,
									// kept when the decremented page is 1.
									string selectQuery = "Select eventtime,ip,pdu,event from events ORDER BY eventtime DESC LIMIT " + comboBox3.SelectedItem.ToString();
									page2.Text = (int.Parse(page2.Text) - 1).ToString();
									if (page2.Text == "1")
									{
									}
									else
									{
										// Offset is page size times (the new page minus one). With
										// 10 per page and page2 now 3 this gives "LIMIT 20,10",
										// newest first as the first page.
										selectQuery = "Select  eventtime,ip,pdu,event from events ORDER BY eventtime DESC LIMIT " + (int.Parse(comboBox3.SelectedItem.ToString()) * (int.Parse(page2.Text) - 1)).ToString() + "," + comboBox3.SelectedItem.ToString();
									}
									try
									{
										string connectionString = "server=" + oleDbDataReader[1].ToString() + ";uid=" + oleDbDataReader[3].ToString() + ";pwd=" + oleDbDataReader[4].ToString() + ";database=" + oleDbDataReader[2].ToString();
										MySqlConnection mySqlConnection = new MySqlConnection(connectionString);
										MySqlCommand mySqlCommand = mySqlConnection.CreateCommand();
										mySqlConnection.Open();
										MySqlDataAdapter mySqlDataAdapter = new MySqlDataAdapter(selectQuery, mySqlConnection);
										DataTable dataTable2 = new DataTable("log");
										mySqlDataAdapter.Fill(dataTable2);
										mySqlConnection.Close();
										// Binding replaces the grid's columns with the table's
										// four, so headers and widths are set again after every
										// load.
										dataGridView5.DataSource = dataTable2;
										dataGridView5.Columns[0].HeaderText = "Time";
										dataGridView5.Columns[1].HeaderText = "IP";
										dataGridView5.Columns[2].HeaderText = "PDU";
										dataGridView5.Columns[3].HeaderText = "Evevt";
										dataGridView5.Columns[0].Width = 220;
										dataGridView5.Columns[1].Width = 160;
										dataGridView5.Columns[2].Width = 100;
										dataGridView5.Columns[3].Width = 430;
										// Leaves the row loop at once; the reader and the Jet
										// connection are closed after it.
										break;
									}
									catch (Exception ex)
									{
										// Yes opens the database settings window and leaves this
										// form open; No shows a farewell box and closes this form.
										DialogResult dialogResult = MessageBox.Show(ex.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
										if (dialogResult == DialogResult.Yes)
										{
											databassetting databassetting = new databassetting();
											databassetting.TopLevel = true;
											databassetting.Show();
										}
										if (dialogResult == DialogResult.No)
										{
											MessageBox.Show("Good bye");
											Close();
										}
										break;
									}
								}
								break;
							}
							if (oleDbDataReader[0].ToString() == "mssql")
							{
								if (int.Parse(page2.Text) > 1)
								{
									// TOP n alone is the first page. For later pages the NOT IN
									// form excludes the newer rows by eventtime, so a row sharing
									// an eventtime with an excluded row is left out as well.
									string selectQuery = "Select TOP " + comboBox3.SelectedItem.ToString() + " eventtime,ip,pdu,event from events ORDER BY eventtime DESC";
									page2.Text = (int.Parse(page2.Text) - 1).ToString();
									if (page2.Text != "1")
									{
										// SQL Server here pages with TOP and NOT IN, skipping the
										// first rows taken newest first, as the first page. With 10
										// per page and page2 now 3, the subquery takes TOP 20.
										selectQuery = "Select TOP " + comboBox3.SelectedItem.ToString() + " eventtime,ip,pdu,event from events  where [eventtime]NOT IN (Select TOP " + (int.Parse(comboBox3.SelectedItem.ToString()) * (int.Parse(page2.Text) - 1)).ToString() + " [eventtime] from events  ORDER BY [eventtime] DESC) ORDER BY [eventtime] DESC";
									}
									try
									{
										string connectionString = "server=" + oleDbDataReader[1].ToString() + ";uid=" + oleDbDataReader[3].ToString() + ";pwd=" + oleDbDataReader[4].ToString() + ";database=" + oleDbDataReader[2].ToString();
										SqlConnection sqlConnection = new SqlConnection(connectionString);
										SqlCommand sqlCommand = sqlConnection.CreateCommand();
										sqlConnection.Open();
										SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(selectQuery, sqlConnection);
										DataTable dataTable3 = new DataTable("log");
										sqlDataAdapter.Fill(dataTable3);
										sqlConnection.Close();
										dataGridView5.DataSource = dataTable3;
										dataGridView5.Columns[0].HeaderText = "Time";
										dataGridView5.Columns[1].HeaderText = "IP";
										dataGridView5.Columns[2].HeaderText = "PDU";
										dataGridView5.Columns[3].HeaderText = "Evevt";
										dataGridView5.Columns[0].Width = 220;
										dataGridView5.Columns[1].Width = 160;
										dataGridView5.Columns[2].Width = 100;
										dataGridView5.Columns[3].Width = 430;
									}
									catch (Exception ex3)
									{
										DialogResult dialogResult2 = MessageBox.Show(ex3.ToString() + "Do you want to modify database settings?", "Open database failed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
										if (dialogResult2 == DialogResult.Yes)
										{
											databassetting databassetting2 = new databassetting();
											databassetting2.TopLevel = true;
											databassetting2.Show();
										}
										if (dialogResult2 == DialogResult.No)
										{
											MessageBox.Show("Good bye");
											Close();
										}
									}
								}
							}
							// A row marked "1" with a kind other than mysql or mssql also ends
							// here, with nothing loaded and page2 unchanged.
							break;
						}
						// Reached for a row not marked "1" (no row is active), and the events are
						// then read from the local Jet file.
						if (int.Parse(page2.Text) > 1)
						{
							string connectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
							string selectQuery = "Select TOP " + comboBox3.SelectedItem.ToString() + " eventtime,ip,pdu,event from events ORDER BY eventtime DESC";
							page2.Text = (int.Parse(page2.Text) - 1).ToString();
							if (page2.Text == "1")
							{
							}
							else
							{
								// Same TOP and NOT IN paging as the SQL Server branch, run against
								// the local events table.
								selectQuery = "Select TOP " + comboBox3.SelectedItem.ToString() + " eventtime,ip,pdu,event from events where [eventtime]NOT IN (Select TOP " + (int.Parse(comboBox3.SelectedItem.ToString()) * (int.Parse(page2.Text) - 1)).ToString() + " [eventtime] from events  ORDER BY [eventtime] DESC) ORDER BY [eventtime] DESC";
							}
							OleDbConnection selectConnection = new OleDbConnection(connectionString);
							OleDbCommand oleDbCommand2 = new OleDbCommand(selectQuery, selectConnection);
							selectConnection.Open();
							oleDbCommand2.CommandType = CommandType.Text;
							OleDbDataAdapter oleDbDataAdapter = new OleDbDataAdapter(oleDbCommand2);
							DataTable dataTable2 = new DataTable();
							oleDbDataAdapter.Fill(dataTable2);
							selectConnection.Close();
							dataGridView5.DataSource = dataTable2;
							dataGridView5.Columns[0].HeaderText = "Time";
							dataGridView5.Columns[1].HeaderText = "IP";
							dataGridView5.Columns[2].HeaderText = "PDU";
							dataGridView5.Columns[3].HeaderText = "Evevt";
							dataGridView5.Columns[0].Width = 220;
							dataGridView5.Columns[1].Width = 160;
							dataGridView5.Columns[2].Width = 100;
							dataGridView5.Columns[3].Width = 430;
						}
						// The first row, the active one if any, loads and moves the page once.
						break;
					}
					oleDbDataReader.Close();
					oleDbConnection.Close();
				}
				catch (Exception ex2)
				{
					// Errors from the Jet lookup or the local events query end up here as a plain
					// message; remote-backend errors get their own prompt above.
					MessageBox.Show(ex2.Message);
				}
			}
		}

		/// <summary>
		/// Closing this form ends the whole application, not just this window.
		/// </summary>
		private void form1_FormClosed(object sender, FormClosedEventArgs e)
		{
			Application.Exit();
		}

		private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			linkLabel1.LinkVisited = true;
			System.Diagnostics.Process.Start("http://" + linkLabel1.Text);
		}

		/// <summary>
		/// Rebuilds the status counts from zero on every tick, polling each device of each named,
		/// active group and starting one background thread per device.
		/// </summary>
		private void timer2_Tick(object sender, EventArgs e)
		{
			// Drops finished threads, so the list holds only polls still running from this or
			// earlier ticks.
			statusthreads.RemoveAll(statusthread => !statusthread.IsAlive);
			// Keeps the previous tick's total before the labels reset. With 3 normal, 1 warning
			// and 0 critical shown, sumstatu becomes 4; unreachable is not part of the sum.
			sumstatu = int.Parse(normal.Text) + int.Parse(warninglable.Text) + int.Parse(criticallable.Text);
			criticallable.Text = "0";
			warninglable.Text = "0";
			normal.Text = "0";
			// alljj numbers devices across all groups, and num2 counts unreachable IPs for the
			// label written after the loop.
			alljj = 0;
			num1 = 0;
			num2 = 0;
			unreachable.Text = "0";
			OleDbConnection oleDbConnection = new OleDbConnection();
			oleDbConnection.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
			oleDbConnection.Open();
			try
			{
				// indexnum starts at 1 and counts named groups, matching tree node indexnum; node
				// 0 is reset alongside every group's node.
				indexnum = 1;
				OleDbCommand oleDbCommand = new OleDbCommand();
				oleDbCommand.CommandType = CommandType.Text;
				oleDbCommand.Connection = oleDbConnection;
				oleDbCommand.CommandText = "SELECT groupname,devicename FROM userinfo where statu = '1' ";
				OleDbDataReader oleDbDataReader = oleDbCommand.ExecuteReader();
				new DataTable();
				int fieldCount = oleDbDataReader.FieldCount;
				for (int i = 0; i < fieldCount; i++)
				{
					oleDbDataReader.GetName(i);
				}
				while (oleDbDataReader.Read())
				{
					string groupname = oleDbDataReader[0].ToString();
					string devicename = oleDbDataReader[1].ToString();
					// Rows without a group name are skipped and do not advance indexnum, while a
					// named group with no devices still does.
					if (groupname != "")
					{
						if (devicename != "")
						{
							// devicename holds a comma list of IPs. indexjj is each IP's position
							// within this group.
							string[] ipaddress = devicename.Split(',');
							indexjj = 0;
							foreach (string ip in ipaddress)
							{
								num3 = 0;
								num4 = 0;
								try
								{
									// Add throws ArgumentException for a key already present. The
									// catch means "normal" is seeded only for an IP seen for the
									// first time, and states stored on earlier ticks are kept.
									eventtemp.Add(ip, "normal");
									eventtemp2.Add(ip, "normal");
									eventhumidity.Add(ip, "normal");
									eventhumidity2.Add(ip, "normal");
									eventcurrent.Add(ip, "normal");
									eventpercurrent.Add(ip, "normal");
								}
								catch (ArgumentException)
								{
								}
								OctetString community = new OctetString("public");
								AgentParameters agentParameters = new AgentParameters(community);
								agentParameters.Version = SnmpVersion.Ver1;
								IpAddress peerIp = new IpAddress(ip);
								UdpTarget udpTarget = new UdpTarget((IPAddress)peerIp, 161, 500, 0);
								Pdu pdu = new Pdu(PduType.Get);
								pdu.VbList.Add("1.3.6.1.2.1.1.1.0");
								try
								{
									// Resets the root node and this group's node to image 0 before
									// polling; the warning test below reads node 0's image back.
									treeView1.Nodes[0].ImageIndex = 0;
									treeView1.Nodes[indexnum].ImageIndex = 0;
									treeView1.Nodes[0].SelectedImageIndex = 0;
									treeView1.Nodes[indexnum].SelectedImageIndex = 0;
									ParameterizedThreadStart start = sendemail;
									Thread statusthread = new Thread(start);
									// The thread gets one comma-joined string: ip, group index,
									// position in group, position overall. For the first device of
									// group 2, after three earlier devices, the tail is ",2,0,3".
									statusthread.Start(ip + "," + indexnum.ToString() + "," + indexjj.ToString() + "," + alljj.ToString());
									statusthreads.Add(statusthread);
								}
								catch (Exception)
								{
								}
								// Each IP lands in at most one bucket, tested in order. It is
								// unreachable only when pduadd2 reports "iperror" and none of the
								// four checked states has left normal. Next, any overload is
								// critical, then any warning, upper or lower counts as a warning,
								// and last comes normal.
								if (pduadd2("1.3.6.1.2.1.1.1.0", ip) == "iperror" && eventtemp[ip] == "normal" && eventtemp2[ip] == "normal" && eventhumidity[ip] == "normal" && eventcurrent[ip] == "normal")
								{
									num2++;
								}
								else if (eventcurrent[ip] == "overload" || eventpercurrent[ip] == "overload")
								{
									criticallable.Text = (int.Parse(criticallable.Text) + 1).ToString();
								}
								else if (eventpercurrent[ip] == "warning" || eventcurrent[ip] == "warning" || eventtemp[ip] == "upper" || eventtemp2[ip] == "upper" || eventtemp[ip] == "lower" || eventtemp2[ip] == "lower" || eventhumidity[ip] == "upper" || eventhumidity2[ip] == "upper" || eventhumidity[ip] == "lower" || eventhumidity2[ip] == "lower")
								{
									// A warning is not counted while node 0 shows image 3.
									if (treeView1.Nodes[0].ImageIndex != 3 && treeView1.Nodes[0].SelectedImageIndex != 3)
									{
										warninglable.Text = (int.Parse(warninglable.Text) + 1).ToString();
									}
								}
								else if (eventpercurrent[ip] == "normal" || eventcurrent[ip] == "normal" || eventtemp[ip] == "normal" || eventtemp2[ip] == "normal" || eventhumidity[ip] == "normal" || eventhumidity2[ip] == "normal")
								{
									normal.Text = (int.Parse(normal.Text) + 1).ToString();
								}
								indexjj++;
								alljj++;
							}
						}
						indexnum++;
					}
				}
				// Unreachable is written once here, while the other labels were raised in place
				// during the loop.
				unreachable.Text = num2.ToString();
				oleDbDataReader.Close();
				oleDbCommand.Dispose();
				oleDbConnection.Close();
			}
			catch (Exception ex3)
			{
				// Any failure stops the tick partway, so the labels can show partial counts until
				// the next tick.
				MessageBox.Show(ex3.Message);
			}
		}

		/// <summary>
		/// Brings the form back from the tray. A minimized window is shown and restored, and it is
		/// then activated and focused either way.
		/// </summary>
		private void notifyIcon1_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			if (base.WindowState == FormWindowState.Minimized)
			{
				base.Show();
				base.WindowState = FormWindowState.Normal;
			}
			Activate();
			Focus();
		}

		private void form1_FormClosing(object sender, FormClosingEventArgs e)
		{
		}

		/// <summary>
		/// Quits the whole application from the menu, minimizing the window first.
		/// </summary>
		private void exitToolStripMenuItem1_Click(object sender, EventArgs e)
		{
			base.WindowState = FormWindowState.Minimized;
			Application.Exit();
		}

		private void contextMenuStrip4_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
		}

		private void removePerOutletDataLogToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Opens removiepo as a separate top-level form; this handler does not wait for it to
			// close.
			removiepo removiepo = new removiepo();
			removiepo.TopLevel = true;
			removiepo.Show();
		}

		/// <summary>
		/// Standard designer disposal: components are freed only on an explicit dispose, and the
		/// base Form then cleans up.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
