// Stand-in for the Access (Jet OLE DB 4.0) engine: the System.Data.OleDb classes the PDU Manager calls,
// keeping the data in SQLite through Mono.Data.Sqlite (Mono's own OleDb classes throw NotImplementedException).
// "Data Source=C:\pdu.mdb" is the file $JET_DRIVES/C/pdu.mdb (JET_DRIVES defaults to the home folder).
// The Access SQL the code sends is rewritten for SQLite: TOP n -> LIMIT n (with the rows that tie with the
// n-th where an ORDER BY follows), month(x) on 'yyyy/MM/dd ...'
// text, and ? parameters bound by position in the order added (names ignored).
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public class OleDbConnection
    {
        internal SqliteConnection sqlite;

        public OleDbConnection()
        {
        }

        public OleDbConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public string ConnectionString { get; set; }

        public void Open()
        {
            Open(false);
        }

        // create: make a new file (ADOX Catalog.Create); otherwise the file must exist, as with Jet.
        internal void Open(bool create)
        {
            if (sqlite != null)
                throw new InvalidOperationException("The connection is already open.");
            Match source = Regex.Match(ConnectionString ?? "", @"Data Source\s*=\s*([^;]*)", RegexOptions.IgnoreCase);
            string name = source.Groups[1].Value.Trim();
            string file = name;
            Match drive = Regex.Match(name, @"^([A-Za-z]):[\\/]*(.*)$");
            if (drive.Success)
            {
                string root = Environment.GetEnvironmentVariable("JET_DRIVES");
                if (string.IsNullOrEmpty(root))
                    root = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                file = Path.Combine(root, drive.Groups[1].Value.ToUpperInvariant(), drive.Groups[2].Value.Replace('\\', '/'));
            }
            if (create)
            {
                if (File.Exists(file))
                    throw new InvalidOperationException("Database already exists.");
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
            }
            else if (!File.Exists(file))
                throw new FileNotFoundException("Could not find file '" + name + "'.", name);
            // WAL lets readers stay open while other connections (threads, the service) write.
            SqliteConnection c = new SqliteConnection("Data Source=" + file + ";Version=3;Journal Mode=WAL");
            c.Open();
            using (SqliteCommand pragma = c.CreateCommand())
            {
                pragma.CommandText = "PRAGMA busy_timeout=30000";
                pragma.ExecuteNonQuery();
            }
            sqlite = c;
        }

        public void Close()
        {
            if (sqlite != null)
                sqlite.Dispose();
            sqlite = null;
        }
    }

    public class OleDbParameterCollection
    {
        internal List<string> names = new List<string>();
        internal List<object> values = new List<object>();

        public void AddWithValue(string parameterName, object value)
        {
            names.Add(parameterName);
            values.Add(value);
        }
    }

    public class OleDbCommand
    {
        public OleDbCommand()
        {
            Parameters = new OleDbParameterCollection();
        }

        public OleDbCommand(string cmdText) : this()
        {
            CommandText = cmdText;
        }

        public OleDbCommand(string cmdText, OleDbConnection connection) : this(cmdText)
        {
            Connection = connection;
        }

        public string CommandText { get; set; }
        public CommandType CommandType { get; set; }
        public OleDbConnection Connection { get; set; }
        public OleDbParameterCollection Parameters { get; private set; }

        public OleDbDataReader ExecuteReader()
        {
            return new OleDbDataReader(Build().ExecuteReader());
        }

        public int ExecuteNonQuery()
        {
            using (SqliteCommand c = Build())
                return c.ExecuteNonQuery();
        }

        public void Dispose()
        {
        }

        internal SqliteCommand Build()
        {
            if (Connection == null || Connection.sqlite == null)
                throw new InvalidOperationException("The command needs an open and available Connection.");
            string sql = Regex.Replace(CommandText, @"\bmonth\s*\(([^()]*)\)", "CAST(substr($1,6,2) AS INTEGER)", RegexOptions.IgnoreCase);
            SqliteCommand c = Connection.sqlite.CreateCommand();
            StringBuilder text = new StringBuilder();
            bool quoted = false;
            int n = 0;
            foreach (char ch in sql)
            {
                if (ch == '\'') quoted = !quoted;
                if (ch != '?' || quoted)
                {
                    text.Append(ch);
                    continue;
                }
                if (n >= Parameters.values.Count)
                    throw new InvalidOperationException("No value given for one or more required parameters.");
                if (Parameters.values[n] == null)
                    throw new InvalidOperationException("Parameter " + Parameters.names[n] + " has no default value.");
                text.Append("@p" + n);
                c.Parameters.Add(new SqliteParameter("@p" + n, Parameters.values[n]));
                n++;
            }
            // Parameters first: a TOP with ORDER BY below repeats its FROM part, and each copy of a
            // parameter binds the same value.
            sql = text.ToString();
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
                string body = sql.Substring(top.Index + top.Length, end - top.Index - top.Length);
                string limit = top.Groups[1].Value;
                // As in Access, TOP n with an ORDER BY keeps every row that ties with the n-th: the
                // limit is the count of rows ranked n or better. FROM and ORDER BY are found outside
                // the parentheses of subqueries.
                StringBuilder outer = new StringBuilder(body);
                depth = 0;
                for (int i = 0; i < outer.Length; i++)
                {
                    if (body[i] == '(') depth++;
                    if (depth > 0) outer[i] = ' ';
                    if (body[i] == ')') depth--;
                }
                Match order = Regex.Match(outer.ToString(), @"\border\s+by\b", RegexOptions.IgnoreCase | RegexOptions.RightToLeft);
                Match from = Regex.Match(outer.ToString(), @"\bfrom\b", RegexOptions.IgnoreCase);
                if (order.Success && from.Success && from.Index < order.Index)
                    limit = "(SELECT COUNT(*) FROM (SELECT RANK() OVER (ORDER BY " + body.Substring(order.Index + order.Length)
                        + ") AS jet_rank " + body.Substring(from.Index, order.Index - from.Index) + ") WHERE jet_rank <= " + limit + ")";
                sql = sql.Substring(0, top.Index) + "SELECT " + body + " LIMIT " + limit + sql.Substring(end);
            }
            c.CommandText = sql;
            return c;
        }
    }

    public class OleDbDataReader
    {
        SqliteDataReader reader;

        internal OleDbDataReader(SqliteDataReader reader)
        {
            this.reader = reader;
        }

        public int FieldCount { get { return reader.FieldCount; } }

        public object this[int i] { get { return reader.GetValue(i); } }

        public string GetName(int i)
        {
            return reader.GetName(i);
        }

        public bool Read()
        {
            return reader.Read();
        }

        public void Close()
        {
            reader.Close();
        }
    }

    public class OleDbDataAdapter
    {
        OleDbCommand command;

        public OleDbDataAdapter(OleDbCommand selectCommand)
        {
            command = selectCommand;
        }

        public int Fill(DataTable dataTable)
        {
            int rows = 0;
            using (SqliteDataReader r = command.Build().ExecuteReader())
            {
                for (int i = 0; i < r.FieldCount; i++)
                    if (!dataTable.Columns.Contains(r.GetName(i)))
                        dataTable.Columns.Add(r.GetName(i), r.GetFieldType(i));
                while (r.Read())
                {
                    DataRow row = dataTable.NewRow();
                    for (int i = 0; i < r.FieldCount; i++)
                        row[r.GetName(i)] = r.GetValue(i);
                    dataTable.Rows.Add(row);
                    rows++;
                }
            }
            return rows;
        }
    }
}
