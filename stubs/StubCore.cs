// Stand-in core, shared by the stand-ins for System.Data.OracleClient, System.Data.OleDb and
// System.Data.SqlClient (no Oracle, OLE DB provider or SQL Server can be had here): connections,
// commands, parameters, transactions and data adapters that hand on to PostgreSQL through Npgsql.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using Npgsql;

namespace Stubs
{
    /// <summary>
    /// A provider's connection: its connection string names one or more addresses, tried in order until one opens.
    /// </summary>
    public class StubConnection
    {
        internal NpgsqlConnection Pg;

        public string ConnectionString { get; set; }

        public ConnectionState State => Pg == null ? ConnectionState.Closed : Pg.State;

        public void Open()
        {
            Exception last = new InvalidOperationException("No data source in the connection string.");
            foreach (string target in Targets(ConnectionString))
            {
                NpgsqlConnection pg = new NpgsqlConnection(target);
                try
                {
                    pg.Open();
                    Pg = pg;
                    return;
                }
                catch (Exception e)
                {
                    pg.Dispose();
                    last = e;
                }
            }
            throw last;
        }

        public void Close() => Pg?.Close();

        /// <summary>
        /// Npgsql connection strings for the addresses of an Oracle descriptor (HOST, PORT, SERVICE_NAME)
        /// or of a SQL Server data source (host[,port] and Initial Catalog); empty values count as unset.
        /// </summary>
        internal static IEnumerable<string> Targets(string connectionString)
        {
            Dictionary<string, string> keys = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string part in (connectionString ?? "").Split(';'))
            {
                int eq = part.IndexOf('=');
                if (eq > 0 && part.Substring(eq + 1).Trim() != "")
                    keys[part.Substring(0, eq).Trim()] = part.Substring(eq + 1).Trim();
            }
            string source = keys.GetValueOrDefault("Data Source", "");
            List<(string Host, string Port, string Database)> addresses = new List<(string, string, string)>();
            if (source.StartsWith("("))
            {
                string service = Regex.Match(source, @"SERVICE_NAME\s*=\s*([^)\s]+)", RegexOptions.IgnoreCase).Groups[1].Value;
                foreach (Match m in Regex.Matches(source, @"\(HOST\s*=\s*([^)\s]+)\)\s*\(PORT\s*=\s*([^)\s]+)\)", RegexOptions.IgnoreCase))
                    addresses.Add((m.Groups[1].Value, m.Groups[2].Value, service));
            }
            else if (source != "")
            {
                string[] hostPort = source.Split(',');
                addresses.Add((hostPort[0].Trim(), hostPort.Length > 1 ? hostPort[1].Trim() : "5432", keys.GetValueOrDefault("Initial Catalog")));
            }
            foreach ((string host, string port, string database) in addresses)
            {
                NpgsqlConnectionStringBuilder pg = new NpgsqlConnectionStringBuilder
                {
                    Host = host,
                    Port = int.Parse(port),
                    Database = database,
                    Username = keys.GetValueOrDefault("User Id"),
                    Password = keys.GetValueOrDefault("Password")
                };
                if (keys.TryGetValue("Pooling", out string pooling))
                    pg.Pooling = bool.Parse(pooling);
                yield return pg.ConnectionString;
            }
        }
    }

    /// <summary>
    /// A provider's transaction over the PostgreSQL session's own.
    /// </summary>
    public class StubTransaction : IDisposable
    {
        internal readonly NpgsqlTransaction Pg;
        internal readonly StubConnection Conn;

        internal StubTransaction(StubConnection connection, NpgsqlTransaction pg)
        {
            Conn = connection;
            Pg = pg;
        }

        public IsolationLevel IsolationLevel => Pg.IsolationLevel;

        public void Commit() => Pg.Commit();

        public void Rollback() => Pg.Rollback();

        public void Dispose() => Pg.Dispose();
    }

    /// <summary>
    /// A provider's parameter; a leading @ or : of its name is dropped when it is handed on.
    /// </summary>
    public class StubParameter
    {
        public string ParameterName { get; set; } = "";
        public ParameterDirection Direction { get; set; } = ParameterDirection.Input;
        public object Value { get; set; }
        public int Size { get; set; }

        internal string Name => ParameterName.TrimStart('@', ':');

        /// <summary>
        /// The PostgreSQL type that a procedure's argument is cast to, as a provider converts a value to its declared type; null keeps the value's own.
        /// </summary>
        internal virtual string PgType => null;
    }

    public class StubParameterCollection : List<StubParameter>
    {
        public StubParameter this[string name] =>
            this.First(p => string.Equals(p.Name, name.TrimStart('@', ':'), StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// A provider's command. Text runs as written; a stored procedure runs as
    /// select * from [package.]name(arg => value, ...), its In and InOut parameters passed by name and cast to their declared type,
    /// its Out and InOut parameters taking the result column of their own name and a ReturnValue the routine's result.
    /// PostgreSQL runs every command of a session inside its open transaction, so a command whose
    /// transaction has ended runs outside it.
    /// </summary>
    public class StubCommand : IDisposable
    {
        internal NpgsqlCommand Built;

        protected StubCommand(StubParameterCollection parameters, string commandText, StubConnection connection)
        {
            Parameters = parameters;
            CommandText = commandText;
            Connection = connection;
        }

        public string CommandText { get; set; }
        public CommandType CommandType { get; set; } = CommandType.Text;
        public StubConnection Connection { get; set; }
        public StubTransaction Transaction { get; set; }
        public StubParameterCollection Parameters { get; }

        internal NpgsqlCommand ToPg()
        {
            NpgsqlCommand pg = Built ?? new NpgsqlCommand(CommandText);
            if (Connection != null)
                pg.Connection = Connection.Pg;
            if (Built == null && CommandType == CommandType.StoredProcedure)
            {
                // PostgreSQL has no packages: owner.package.procedure is called as package.procedure.
                string[] parts = CommandText.Trim().Split('.');
                List<string> args = new List<string>();
                foreach (StubParameter p in Parameters.Where(p => p.Direction == ParameterDirection.Input || p.Direction == ParameterDirection.InputOutput))
                {
                    pg.Parameters.Add(new NpgsqlParameter { Value = p.Value ?? DBNull.Value });
                    args.Add(p.Name + " => $" + pg.Parameters.Count + (p.PgType == null ? "" : "::" + p.PgType));
                }
                pg.CommandText = "select * from " + string.Join(".", parts.Skip(Math.Max(0, parts.Length - 2)))
                    + "(" + string.Join(", ", args) + ")";
            }
            return pg;
        }

        /// <summary>
        /// Runs a stored procedure and copies its outputs back; gives its first result value, and in
        /// count the row count the routine returns as a lone integer, else -1.
        /// </summary>
        private object RunProcedure(out int count)
        {
            count = -1;
            using NpgsqlDataReader r = ToPg().ExecuteReader();
            if (!r.Read())
                return null;
            if (r.FieldCount == 1 && (r.GetDataTypeName(0) == "integer" || r.GetDataTypeName(0) == "bigint"))
                count = Convert.ToInt32(r.GetValue(0));
            foreach (StubParameter p in Parameters)
            {
                if (p.Direction == ParameterDirection.ReturnValue)
                    p.Value = r.GetValue(0);
                else if (p.Direction != ParameterDirection.Input)
                    p.Value = r.GetValue(r.GetOrdinal(p.Name));
            }
            return r.GetDataTypeName(0) == "void" ? null : r.GetValue(0);
        }

        public int ExecuteNonQuery()
        {
            if (CommandType != CommandType.StoredProcedure)
                return ToPg().ExecuteNonQuery();
            RunProcedure(out int count);
            return count;
        }

        public object ExecuteScalar()
        {
            if (CommandType != CommandType.StoredProcedure)
                return ToPg().ExecuteScalar();
            return RunProcedure(out _);
        }

        public void Dispose() => Built?.Dispose();
    }

    /// <summary>
    /// A provider's data adapter: Fill and Update hand on to NpgsqlDataAdapter.
    /// </summary>
    public class StubDataAdapter : IDisposable
    {
        public StubCommand SelectCommand { get; set; }
        public StubCommand UpdateCommand { get; set; }

        /// <summary>
        /// Nothing to release: each Fill and Update makes its own NpgsqlDataAdapter.
        /// </summary>
        public void Dispose() { }

        public int Fill(DataSet dataSet) => new NpgsqlDataAdapter(SelectCommand.ToPg()).Fill(dataSet);

        public int Fill(DataSet dataSet, string srcTable) => new NpgsqlDataAdapter(SelectCommand.ToPg()).Fill(dataSet, srcTable);

        public int Update(DataTable dataTable)
        {
            NpgsqlDataAdapter pg = new NpgsqlDataAdapter(SelectCommand.ToPg());
            if (UpdateCommand != null)
            {
                pg.UpdateCommand = UpdateCommand.ToPg();
                pg.UpdateCommand.Connection ??= pg.SelectCommand.Connection;
            }
            return pg.Update(dataTable);
        }

        /// <summary>
        /// The UPDATE that NpgsqlCommandBuilder derives from the select command.
        /// </summary>
        internal NpgsqlCommand BuildUpdate() => new NpgsqlCommandBuilder(new NpgsqlDataAdapter(SelectCommand.ToPg())).GetUpdateCommand();
    }
}
