// Stand-in for Microsoft SQL Server (none can be had here): enough TDS 7.4 on 127.0.0.1:1433 for this program's
// System.Data.SqlClient under Mono: PRELOGIN without encryption, LOGIN7 (any user; the password given on the
// command line, if any), SQL batches and RPC sp_executesql with nvarchar and int parameters, answered with
// nvarchar result sets, row counts and ERROR tokens. The tables live in one SQLite file (Mono.Data.Sqlite); the
// T-SQL the code sends is rewritten for SQLite: TOP n -> LIMIT n (subqueries too), month(x) on 'yyyy/MM/dd ...'
// text, n/varchar(..) columns -> TEXT COLLATE NOCASE (case-insensitive like SQL Server's default collation).
//   mono MssqlServer.exe <sqlite file> [password]      serve on 127.0.0.1:1433
//   mono MssqlServer.exe <sqlite file> -e <file.sql>   run a T-SQL file (e.g. sql/mssql.sql) and exit
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Mono.Data.Sqlite;

namespace MssqlServer
{
    class Program
    {
        static readonly byte[] collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // SQL_Latin1_General_CP1_CI_AS
        static SqliteConnection db;
        static string password;

        static void Main(string[] args)
        {
            db = new SqliteConnection("Data Source=" + args[0]);
            db.Open();
            if (args.Length > 2 && args[1] == "-e")
            {
                Command(File.ReadAllText(args[2]), new Dictionary<string, object>()).ExecuteNonQuery();
                return;
            }
            password = args.Length > 1 ? args[1] : null;
            TcpListener listener = new TcpListener(IPAddress.Loopback, 1433);
            listener.Start();
            Console.WriteLine("MssqlServer: listening on 127.0.0.1:1433, data in " + args[0]);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        static void Serve(TcpClient client)
        {
            try
            {
                Stream s = client.GetStream();
                int type;
                byte[] m;
                while ((m = Read(s, out type)) != null)
                {
                    MemoryStream ms = new MemoryStream();
                    BinaryWriter w = new BinaryWriter(ms);
                    bool ok = true;
                    if (type == 0x12)
                        // PRELOGIN: VERSION 11.0 and ENCRYPTION 2 (not supported), then the terminator.
                        w.Write(new byte[] { 0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 0xFF, 11, 0, 0, 0, 0, 0, 2 });
                    else if (type == 0x10)
                        ok = Login(m, w);
                    else if (type == 0x01)
                        Run(Encoding.Unicode.GetString(m, U32(m, 0), m.Length - U32(m, 0)), new Dictionary<string, object>(), w, false);
                    else if (type == 0x03)
                        Rpc(m, w);
                    else
                        Done(w, 0xFD, 0x20, 0, 0); // attention
                    Write(s, ms.ToArray());
                    if (!ok)
                        break;
                }
            }
            catch (IOException)
            {
            }
            client.Close();
        }

        static bool Login(byte[] m, BinaryWriter w)
        {
            string user = Encoding.Unicode.GetString(m, U16(m, 40), U16(m, 42) * 2);
            byte[] p = new byte[U16(m, 46) * 2];
            for (int i = 0; i < p.Length; i++)
            {
                int b = m[U16(m, 44) + i] ^ 0xA5;
                p[i] = (byte)((b << 4 | b >> 4) & 0xFF);
            }
            if (password != null && Encoding.Unicode.GetString(p) != password)
            {
                Error(w, 18456, 14, "Login failed for user '" + user + "'.");
                Done(w, 0xFD, 0x02, 0, 0);
                return false;
            }
            // The database name from LOGIN7 is echoed back without any check. SQL Server would
            // refuse a login to a database that does not exist.
            string database = Encoding.Unicode.GetString(m, U16(m, 68), U16(m, 70) * 2);
            MemoryStream t = new MemoryStream();
            BinaryWriter b2 = new BinaryWriter(t);
            b2.Write((byte)1);
            BVarchar(b2, database);
            BVarchar(b2, "");
            Token(w, 0xE3, t.ToArray()); // ENVCHANGE database
            Token(w, 0xE3, new byte[] { 7, 5, 0x09, 0x04, 0xD0, 0x00, 0x34, 0 }); // ENVCHANGE collation
            t = new MemoryStream();
            b2 = new BinaryWriter(t);
            b2.Write(new byte[] { 1, 0x74, 0, 0, 4 }); // SQL_TSQL, TDS 7.4
            BVarchar(b2, "Microsoft SQL Server");
            b2.Write(new byte[] { 11, 0, 0, 0 });
            Token(w, 0xAD, t.ToArray()); // LOGINACK
            Done(w, 0xFD, 0, 0, 0);
            return true;
        }

        static void Rpc(byte[] m, BinaryWriter w)
        {
            int pos = U32(m, 0);
            int n = U16(m, pos);
            pos += 2;
            string proc = n == 0xFFFF ? (U16(m, pos) == 10 ? "sp_executesql" : "") : Encoding.Unicode.GetString(m, pos, n * 2);
            pos += (n == 0xFFFF ? 2 : n * 2) + 2;
            List<object> values = new List<object>();
            Dictionary<string, object> args = new Dictionary<string, object>();
            while (pos < m.Length)
            {
                string name = Encoding.Unicode.GetString(m, pos + 1, m[pos] * 2);
                pos += 1 + m[pos] * 2 + 1;
                byte type = m[pos++];
                object value = null;
                if (type == 0xE7 && U16(m, pos) != 0xFFFF)
                {
                    n = U16(m, pos + 7);
                    if (n != 0xFFFF)
                        value = Encoding.Unicode.GetString(m, pos + 9, n);
                    pos += 9 + (n == 0xFFFF ? 0 : n);
                }
                else if (type == 0x26)
                {
                    n = m[pos + 1];
                    if (n == 1)
                        value = (int)m[pos + 2];
                    else if (n == 2)
                        value = BitConverter.ToInt16(m, pos + 2);
                    else if (n == 4)
                        value = BitConverter.ToInt32(m, pos + 2);
                    else if (n == 8)
                        value = BitConverter.ToInt64(m, pos + 2);
                    pos += 2 + n;
                }
                else
                {
                    Error(w, 8016, 16, "The stand-in takes only nvarchar and int parameters (type 0x" + type.ToString("X2") + ").");
                    Done(w, 0xFE, 0x02, 0, 0);
                    return;
                }
                values.Add(value);
                // The first two values, the statement and its parameter declaration string, are
                // not bound. The declared types are ignored here, whereas SQL Server parses them.
                if (values.Count > 2)
                    args[name] = value;
            }
            if (!proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase) || values.Count < 1)
            {
                Error(w, 2812, 16, "Could not find stored procedure '" + proc + "'.");
                Done(w, 0xFE, 0x02, 0, 0);
                return;
            }
            Run((string)values[0], args, w, true);
        }

        static void Run(string sql, Dictionary<string, object> args, BinaryWriter w, bool rpc)
        {
            int status = 0;
            try
            {
                // Requests from all connections run one at a time under this lock. SQL Server runs
                // sessions concurrently.
                lock (db)
                {
                    SqliteCommand c = Command(sql, args);
                    SqliteDataReader r = c.ExecuteReader();
                    do
                    {
                        if (r.FieldCount == 0)
                            continue;
                        // SQL Server reports each column's real type. Here every value, numbers
                        // included, reaches the client as text.
                        w.Write((byte)0x81); // COLMETADATA: every column nvarchar(4000)
                        w.Write((ushort)r.FieldCount);
                        for (int i = 0; i < r.FieldCount; i++)
                        {
                            w.Write(0);
                            w.Write((ushort)1);
                            w.Write((byte)0xE7);
                            w.Write((ushort)8000);
                            w.Write(collation);
                            BVarchar(w, r.GetName(i));
                        }
                        long rows = 0;
                        while (r.Read())
                        {
                            w.Write((byte)0xD1); // ROW
                            for (int i = 0; i < r.FieldCount; i++)
                            {
                                if (r.IsDBNull(i))
                                {
                                    w.Write((ushort)0xFFFF);
                                    continue;
                                }
                                byte[] v = Encoding.Unicode.GetBytes(Convert.ToString(r.GetValue(i), CultureInfo.InvariantCulture));
                                w.Write((ushort)v.Length);
                                w.Write(v);
                            }
                            rows++;
                        }
                        Done(w, rpc ? 0xFF : 0xFD, 0x11, 0xC1, rows);
                    }
                    while (r.NextResult());
                    r.Close();
                    // The verb comes from the first word of the whole batch only. A batch of
                    // several statements therefore gets at most one row-count token, unlike SQL
                    // Server, which reports a count for each statement.
                    string verb = sql.TrimStart().Split(' ')[0].ToLowerInvariant();
                    int command = verb == "insert" ? 0xC3 : verb == "delete" ? 0xC4 : verb == "update" ? 0xC5 : 0;
                    if (command != 0)
                        Done(w, rpc ? 0xFF : 0xFD, 0x11, command, r.RecordsAffected);
                    c.Dispose();
                }
            }
            catch (Exception e)
            {
                // Every failure is reported as error 50000, severity 16, with SQLite's message.
                // SQL Server would send its own error number.
                Error(w, 50000, 16, e.Message);
                status = 0x02;
            }
            if (rpc)
            {
                w.Write((byte)0x79); // RETURNSTATUS
                w.Write(0);
                Done(w, 0xFE, status, 0xE0, 0);
            }
            else
                Done(w, 0xFD, status, 0, 0);
        }

        static SqliteCommand Command(string sql, Dictionary<string, object> args)
        {
            sql = Regex.Replace(sql, @"\bn?varchar\s*\(\s*(\d+|max)\s*\)", "TEXT COLLATE NOCASE", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bmonth\s*\(([^()]*)\)", "CAST(substr($1,6,2) AS INTEGER)", RegexOptions.IgnoreCase);
            Match top;
            while ((top = Regex.Match(sql, @"\bselect\s+top\s+(\d+)\s*", RegexOptions.IgnoreCase)).Success)
            {
                // LIMIT goes at the end of this SELECT: the end of the text or the ')' closing its subquery.
                int end = top.Index, depth = 0;
                while (end < sql.Length && depth >= 0)
                {
                    if (sql[end] == '(') depth++;
                    else if (sql[end] == ')') depth--;
                    end++;
                }
                if (depth < 0) end--;
                sql = sql.Substring(0, top.Index) + "SELECT " + sql.Substring(top.Index + top.Length, end - top.Index - top.Length)
                    + " LIMIT " + top.Groups[1].Value + sql.Substring(end);
            }
            SqliteCommand c = db.CreateCommand();
            c.CommandText = sql;
            foreach (KeyValuePair<string, object> a in args)
                if (Regex.IsMatch(sql, a.Key + @"\b", RegexOptions.IgnoreCase))
                    c.Parameters.AddWithValue(a.Key, a.Value ?? DBNull.Value);
            return c;
        }

        static void Error(BinaryWriter w, int number, byte severity, string message)
        {
            MemoryStream t = new MemoryStream();
            BinaryWriter b = new BinaryWriter(t);
            b.Write(number);
            b.Write((byte)1);
            b.Write(severity);
            b.Write((ushort)message.Length);
            b.Write(Encoding.Unicode.GetBytes(message));
            BVarchar(b, "MssqlServer");
            BVarchar(b, "");
            b.Write(1);
            Token(w, 0xAA, t.ToArray());
        }

        static void Done(BinaryWriter w, int token, int status, int command, long rows)
        {
            w.Write((byte)token);
            w.Write((ushort)status);
            w.Write((ushort)command);
            w.Write(rows);
        }

        static void Token(BinaryWriter w, byte token, byte[] body)
        {
            w.Write(token);
            w.Write((ushort)body.Length);
            w.Write(body);
        }

        static void BVarchar(BinaryWriter w, string s)
        {
            w.Write((byte)s.Length);
            w.Write(Encoding.Unicode.GetBytes(s));
        }

        static int U16(byte[] m, int i)
        {
            return m[i] | m[i + 1] << 8;
        }

        static int U32(byte[] m, int i)
        {
            return U16(m, i) | U16(m, i + 2) << 16;
        }

        // A TDS message: 8-byte packet headers (type, status 1 = last, big-endian length), bodies joined.
        static byte[] Read(Stream s, out int type)
        {
            MemoryStream body = new MemoryStream();
            byte[] h = new byte[8];
            type = 0;
            do
            {
                if (!Fill(s, h))
                    return null;
                type = h[0];
                byte[] b = new byte[(h[2] << 8 | h[3]) - 8];
                if (!Fill(s, b))
                    return null;
                body.Write(b, 0, b.Length);
            }
            while ((h[1] & 1) == 0);
            return body.ToArray();
        }

        static bool Fill(Stream s, byte[] b)
        {
            for (int n = 0, got; n < b.Length; n += got)
                if ((got = s.Read(b, n, b.Length - n)) <= 0)
                    return false;
            return true;
        }

        static void Write(Stream s, byte[] m)
        {
            int id = 1;
            for (int at = 0; at < m.Length || at == 0; at += 4088)
            {
                int n = Math.Min(4088, m.Length - at);
                byte[] p = new byte[8 + n];
                p[0] = 4;
                p[1] = (byte)(at + n == m.Length ? 1 : 0);
                p[2] = (byte)((8 + n) >> 8);
                p[3] = (byte)(8 + n);
                p[6] = (byte)id++;
                Array.Copy(m, at, p, 8, n);
                s.Write(p, 0, p.Length);
                if (n == 0)
                    break;
            }
        }
    }
}
