// Stand-in for ADOX and ADODB as used with the Access (Jet OLE DB 4.0) engine: the catalog calls login.cs
// makes to create C:\pdu.mdb, whose data is kept in SQLite (see OleDb.cs). Every column is TEXT and
// compares case-insensitively like Jet text; adVarWChar keeps Jet's size limit. Appending a table that
// already exists throws, as ADOX does.
using System.Collections.Generic;
using System.Data.OleDb;

namespace ADODB
{
    public class Connection
    {
        internal OleDbConnection connection;

        public void Open(string ConnectionString, string UserID, string Password, int Options)
        {
            connection = new OleDbConnection(ConnectionString);
            connection.Open();
        }

        public void Close()
        {
            connection.Close();
        }
    }
}

namespace ADOX
{
    public enum DataTypeEnum
    {
        adVarWChar = 202,
        adLongVarWChar = 203
    }

    public class Column
    {
    }

    public class Columns
    {
        internal List<string> definitions = new List<string>();

        public void Append(string Item, DataTypeEnum Type, int DefinedSize)
        {
            string name = "[" + Item + "]";
            definitions.Add(name + " TEXT COLLATE NOCASE"
                + (Type == DataTypeEnum.adVarWChar ? " CHECK(length(" + name + ")<=" + DefinedSize + ")" : ""));
        }
    }

    public class Table
    {
        public Table()
        {
            Columns = new Columns();
        }

        public string Name { get; set; }
        public Columns Columns { get; private set; }
    }

    public class Tables
    {
        Catalog catalog;

        internal Tables(Catalog catalog)
        {
            this.catalog = catalog;
        }

        public void Append(Table Item)
        {
            OleDbConnection connection = ((ADODB.Connection)catalog.ActiveConnection).connection;
            new OleDbCommand("CREATE TABLE [" + Item.Name + "] (" + string.Join(", ", Item.Columns.definitions) + ")", connection).ExecuteNonQuery();
        }
    }

    public class Catalog
    {
        public Catalog()
        {
            Tables = new Tables(this);
        }

        public object ActiveConnection { get; set; }
        public Tables Tables { get; private set; }

        public void Create(string ConnectionString)
        {
            OleDbConnection connection = new OleDbConnection(ConnectionString);
            connection.Open(true);
            connection.Close();
        }
    }
}
