using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data.OleDb;
using MySql.Data.MySqlClient;


namespace PDUService
{
    public partial class Service1
    {
        /// <summary>
        /// The per-device logger that loadallip starts for every device that answers, with
        /// "ip,group" as its argument. It writes one pduinfo row for the device and one pduinfo2
        /// row for every outlet or load, named as the tree names its nodes (the windows'
        /// pduload): .2.2.9.n on a metering PDU, .1.2.9.n.20.0 otherwise, for n up to
        /// the count in .1.2.5.0, plus one "ATS PDU" row on an ATS. Scales follow the device
        /// views (pduinfothread, treeView1_AfterSelect); a reading that is missing or not a number is "N/A".
        /// pdudate and pdutime both hold the same yyyy/MM/dd HH:mm:ss stamp.
        /// </summary>
        private void loadapp(object o)
        {
            try
            {
                string[] arg = o.ToString().Split(new char[] { ',' }, 2);
                string ip = arg[0];
                string group = arg[1];
                string time = System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");

                List<string[]> loads = new List<string[]>();
                string[] count = pduadd(".1.3.6.1.4.1.17420.1.2.5.0", ip).Split(',');
                int outlets = 0;
                int.TryParse(count[0], out outlets);
                if (pduadd(".1.3.6.1.4.1.17420.2.2.9.1", ip) != "N/A")
                {
                    // Metering PDU: kW, kWh, V, A and PF per load.
                    for (int n = 1; n <= outlets; n++)
                    {
                        string load = ".1.3.6.1.4.1.17420.2.3." + n;
                        string current = pduvalue(pduadd(load + ".2", ip), 100);
                        loads.Add(new string[] { ip, pduadd(".1.3.6.1.4.1.17420.2.2.9." + n, ip), time, current,
                            pduvalue(pduadd(load + ".5", ip), 100000), pduvalue(pduadd(load + ".8", ip), 1000),
                            pduvalue(pduadd(load + ".1", ip), 100), current, pduvalue(pduadd(load + ".4", ip), 100) });
                    }
                }
                else
                {
                    // Outlet PDU: only the current, from the .1.2.6.0 list in tenths.
                    string[] currents = pduadd(".1.3.6.1.4.1.17420.1.2.6.0", ip).Split(',');
                    for (int n = 1; n <= outlets; n++)
                    {
                        string current = pduvalue(n <= currents.Length ? currents[n - 1] : "N/A", 10);
                        loads.Add(new string[] { ip, pduadd(".1.3.6.1.4.1.17420.1.2.9." + n + ".20.0", ip), time, current,
                            "N/A", "N/A", "N/A", current, "N/A" });
                    }
                }
                // allcurrent is the sum of the outlet or load currents; pducurrent is the device's
                // current (.1.3.7.0), or that sum where the device does not report it, as the
                // admin window's pduinfothread does. An ATS also gets the "ATS PDU" row with the device's current.
                float allcurrent = 0;
                foreach (string[] load in loads)
                {
                    float f;
                    if (float.TryParse(load[3], out f))
                    {
                        allcurrent = allcurrent + f;
                    }
                }
                string pducurrent = pduvalue(pduadd(".1.3.6.1.4.1.17420.1.3.7.0", ip), 100);
                if (pduadd(".1.3.6.1.4.1.17420.1.2.10.7.0", ip) != "N/A")
                {
                    loads.Add(new string[] { ip, "ATS PDU", time, pducurrent, "N/A", "N/A", "N/A", pducurrent, "N/A" });
                }
                if (pducurrent == "N/A")
                {
                    pducurrent = allcurrent.ToString();
                }
                string description = pduadd(".1.3.6.1.2.1.1.1.0", ip);
                if (description.Length > 50)
                {
                    // The column holds 50 characters.
                    description = description.Substring(0, 50);
                }

                List<string[]> device = new List<string[]>();
                device.Add(new string[] { ip, pduadd(".1.3.6.1.2.1.1.5.0", ip), pduadd(".1.3.6.1.4.1.17420.1.2.4.0", ip),
                    pduadd(".1.3.6.1.4.1.17420.1.2.3.0", ip), description, group, allcurrent.ToString(), time, time, pducurrent,
                    pduvalue(pduadd(".1.3.6.1.4.1.17420.1.3.6.0", ip), 1000), pduvalue(pduadd(".1.3.6.1.4.1.17420.1.3.1.0", ip), 100),
                    pduvalue(pduadd(".1.3.6.1.4.1.17420.1.3.5.0", ip), 100), pduvalue(pduadd(".1.3.6.1.4.1.17420.1.3.3.0", ip), 100),
                    pduvalue(pduadd(".1.3.6.1.4.1.17420.1.3.2.0", ip), 100), pduvalue(pduadd(".1.3.6.1.4.1.17420.1.2.7.0", ip), 1),
                    pduvalue(pduadd(".1.3.6.1.4.1.17420.1.2.8.0", ip), 1) });

                savepdudatabase("pduinfo", new string[] { "ip", "pduname", "pdu", "mac", "description", "groupname", "allcurrent", "pdudate", "pdutime",
                    "pducurrent", "pdukwh", "pduv", "pduva", "pdupf", "pdufreq", "pdutemp", "pduhumidity" }, device);
                savepdudatabase("pduinfo2", new string[] { "ip", "pduname", "pdutime", "curent", "pdukw", "pdukwh", "pduv", "pdua", "pdupf" }, loads);
            }
            catch (Exception e)
            {
                Exception ea = e;
            }
        }

        /// <summary>
        /// A reading divided by its scale, or "N/A" when the reading is not a number.
        /// </summary>
        private static string pduvalue(string value, float scale)
        {
            float f;
            if (float.TryParse(value, out f))
            {
                return (f / scale).ToString();
            }
            return "N/A";
        }

        /// <summary>
        /// Inserts the rows into the table, routed as savegroupdatabase routes: for every
        /// databaseinfo row, an enabled "mysql" or "mssql" row writes to that server, a row that
        /// is not enabled writes to the local Access file. Values go as parameters.
        /// </summary>
        private void savepdudatabase(string table, string[] columns, List<string[]> rows)
        {
            List<string[]> targets = new List<string[]>();
            OleDbConnection conn = new OleDbConnection();
            conn.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb";
            try
            {
                conn.Open();
                OleDbCommand cmd = new OleDbCommand("SELECT * FROM databaseinfo ", conn);
                OleDbDataReader dr = cmd.ExecuteReader();
                while (dr.Read())
                {
                    targets.Add(new string[] { dr[0].ToString(), dr[1].ToString(), dr[2].ToString(), dr[3].ToString(), dr[4].ToString(), dr[5].ToString() });
                }
                dr.Close();
            }
            catch (Exception e)
            {
                Exception ea = e;
            }
            conn.Close();

            string names = string.Join(",", columns);
            foreach (string[] target in targets)
            {
                string strcon = "server=" + target[1] + ";uid=" + target[3] + ";pwd=" + target[4] + ";database=" + target[2] + "";
                string sql = "insert into " + table + "(" + names + ") values (@" + string.Join(",@", columns) + ")";
                if (target[5] == "1")
                {
                    if (target[0] == "mysql")
                    {
                        MySqlConnection mysqlconn = new MySqlConnection(strcon);
                        try
                        {
                            mysqlconn.Open();
                            foreach (string[] row in rows)
                            {
                                MySqlCommand command = new MySqlCommand(sql, mysqlconn);
                                for (int i = 0; i < columns.Length; i++)
                                {
                                    command.Parameters.AddWithValue("@" + columns[i], row[i]);
                                }
                                command.ExecuteNonQuery();
                            }
                        }
                        catch (Exception ez)
                        {
                            Exception aa = ez;
                        }
                        finally
                        {
                            mysqlconn.Close();
                        }
                    }
                    else if (target[0] == "mssql")
                    {
                        SqlConnection sqlconn = new SqlConnection(strcon);
                        try
                        {
                            sqlconn.Open();
                            foreach (string[] row in rows)
                            {
                                SqlCommand command = new SqlCommand(sql, sqlconn);
                                for (int i = 0; i < columns.Length; i++)
                                {
                                    command.Parameters.AddWithValue("@" + columns[i], row[i]);
                                }
                                command.ExecuteNonQuery();
                            }
                        }
                        catch (Exception ez)
                        {
                            Exception aa = ez;
                        }
                        finally
                        {
                            sqlconn.Close();
                        }
                    }
                }
                else
                {
                    // OleDb binds ? by position, in the order the values are added.
                    string mdbsql = System.Text.RegularExpressions.Regex.Replace(sql, "@\\w+", "?");
                    OleDbConnection mdbconn = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\pdu.mdb");
                    try
                    {
                        mdbconn.Open();
                        foreach (string[] row in rows)
                        {
                            OleDbCommand command = new OleDbCommand(mdbsql, mdbconn);
                            for (int i = 0; i < columns.Length; i++)
                            {
                                command.Parameters.AddWithValue("@" + columns[i], row[i]);
                            }
                            command.ExecuteNonQuery();
                        }
                    }
                    catch (Exception ex)
                    {
                        Exception ez = ex;
                    }
                    finally
                    {
                        mdbconn.Close();
                    }
                }
            }
        }
    }
}
