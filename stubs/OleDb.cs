// Stand-in for the System.Data.OleDb members the program calls, compiled into the program on
// non-Windows builds only (Mono's OleDb throws NotImplementedException). The work is handed to a
// SQLite file through Mono.Data.Sqlite; the connection string's Data Source names the file.
// OleDb binds parameters by position, so each @Name or [@Name] placeholder becomes ? in order.
using System.Collections.Generic;
using System.Data.Common;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public class OleDbException : DbException
    {
        public OleDbException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }

    public class OleDbConnection : IDisposable
    {
        internal readonly SqliteConnection Sqlite;

        public OleDbConnection(string connectionString)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = connectionString;
            string file = ((string)builder["Data Source"]).Replace('\\', '/');
            Sqlite = new SqliteConnection("Data Source=" + file);
        }

        public ConnectionState State
        {
            get { return Sqlite.State; }
        }

        public void Open()
        {
            try
            {
                Sqlite.Open();
            }
            catch (SqliteException ex)
            {
                throw new OleDbException(ex.Message, ex);
            }
        }

        public void Close()
        {
            Sqlite.Close();
        }

        public void Dispose()
        {
            Sqlite.Dispose();
        }
    }

    public class OleDbParameterCollection
    {
        internal readonly List<object> Values = new List<object>();

        public void AddWithValue(string parameterName, object value)
        {
            Values.Add(value);
        }
    }

    public class OleDbCommand
    {
        private readonly string _commandText;
        private readonly OleDbConnection _connection;

        /// <summary>
        /// This stub leaves Parameters null and sets no connection. In System.Data.OleDb,
        /// Parameters is an empty collection.
        /// </summary>
        public OleDbCommand()
        {
        }

        public OleDbCommand(string cmdText, OleDbConnection connection)
        {
            _commandText = cmdText;
            _connection = connection;
            Parameters = new OleDbParameterCollection();
        }

        public OleDbParameterCollection Parameters { get; private set; }

        public int ExecuteNonQuery()
        {
            using (SqliteCommand command = Build())
            {
                return Run(command.ExecuteNonQuery);
            }
        }

        /// <summary>
        /// This stub reads every row into a DataTable before it returns. An OleDb reader streams
        /// rows from the open connection.
        /// </summary>
        public DbDataReader ExecuteReader()
        {
            DataTable table = new DataTable();
            using (SqliteCommand command = Build())
            {
                Run(() => { table.Load(command.ExecuteReader()); return 0; });
            }
            return table.CreateDataReader();
        }

        private static int Run(Func<int> action)
        {
            try
            {
                return action();
            }
            catch (SqliteException ex)
            {
                throw new OleDbException(ex.Message, ex);
            }
        }

        private SqliteCommand Build()
        {
            if (_connection == null) throw new InvalidOperationException("The command has no connection.");
            // Text between single quotes is a string literal and is kept as it is.
            StringBuilder sql = new StringBuilder();
            string[] parts = _commandText.Split('\'');
            for (int i = 0; i < parts.Length; i++)
            {
                if (i > 0) sql.Append('\'');
                sql.Append(i % 2 == 0 ? Regex.Replace(parts[i], @"\[?@\w+\]?", "?") : parts[i]);
            }
            SqliteCommand command = new SqliteCommand(sql.ToString(), _connection.Sqlite);
            foreach (object value in Parameters.Values)
            {
                SqliteParameter parameter = new SqliteParameter();
                parameter.Value = value is ulong ? (object)Convert.ToInt64(value) : value;
                command.Parameters.Add(parameter);
            }
            return command;
        }
    }
}
