// Stand-in for System.Data.SqlClient (SQL Server can't be had here, and a server speaking its protocol would
// outgrow SqlClass): only the members that SysFrame, its tests and its example call, handing on to PostgreSQL
// through Stubs' core.
using System.Data;
using Npgsql;
using Stubs;

namespace System.Data.SqlClient
{
    public sealed class SqlConnection : StubConnection
    {
        public SqlConnection(string connectionString) { ConnectionString = connectionString; }

        public SqlTransaction BeginTransaction() => new SqlTransaction(this, Pg.BeginTransaction());
    }

    public sealed class SqlTransaction : StubTransaction
    {
        internal SqlTransaction(SqlConnection connection, NpgsqlTransaction pg) : base(connection, pg) { }
    }

    public sealed class SqlParameter : StubParameter
    {
        public SqlParameter(string parameterName, object value)
        {
            ParameterName = parameterName;
            Value = value;
        }

        public SqlParameter(string parameterName, SqlDbType dbType, int size)
        {
            ParameterName = parameterName;
            SqlDbType = dbType;
            Size = size;
        }

        public SqlDbType SqlDbType { get; set; } = SqlDbType.NVarChar;
    }

    public sealed class SqlParameterCollection : StubParameterCollection
    {
        public SqlParameter Add(string parameterName, SqlDbType sqlDbType, int size)
        {
            SqlParameter parameter = new SqlParameter(parameterName, sqlDbType, size);
            Add(parameter);
            return parameter;
        }
    }

    public sealed class SqlCommand : StubCommand
    {
        public SqlCommand() : this("", null) { }

        public SqlCommand(string cmdText, SqlConnection connection) : base(new SqlParameterCollection(), cmdText, connection) { }

        public new SqlParameterCollection Parameters => (SqlParameterCollection)base.Parameters;

        public SqlDataReader ExecuteReader(CommandBehavior behavior) => new SqlDataReader(ToPg().ExecuteReader(behavior));
    }

    /// <summary>
    /// Closing it closes the connection too when the command ran with CommandBehavior.CloseConnection.
    /// </summary>
    public sealed class SqlDataReader : IDisposable
    {
        private readonly NpgsqlDataReader Pg;

        internal SqlDataReader(NpgsqlDataReader pg) { Pg = pg; }

        public object this[string name] => Pg[name];

        public bool Read() => Pg.Read();

        public void Close() => Pg.Close();

        public void Dispose() => Pg.Dispose();
    }

    public sealed class SqlDataAdapter : StubDataAdapter { }
}
