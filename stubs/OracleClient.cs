// Stand-in for System.Data.OracleClient (no registry serves it and no Oracle server can be had here):
// only the members that SysFrame, its tests and its example call, handing on to PostgreSQL through Stubs' core.
using System.Data;
using Stubs;

namespace System.Data.OracleClient
{
    public enum OracleType
    {
        Char,
        DateTime,
        Number,
        VarChar
    }

    public sealed class OracleConnection : StubConnection
    {
        public OracleTransaction BeginTransaction() => new OracleTransaction(this, Pg.BeginTransaction());

        public OracleTransaction BeginTransaction(IsolationLevel il) => new OracleTransaction(this, Pg.BeginTransaction(il));
    }

    public sealed class OracleTransaction : StubTransaction
    {
        internal OracleTransaction(OracleConnection connection, Npgsql.NpgsqlTransaction pg) : base(connection, pg) { }

        public OracleConnection Connection => (OracleConnection)Conn;
    }

    public sealed class OracleParameter : StubParameter
    {
        public OracleType OracleType { get; set; } = OracleType.VarChar;

        // bpchar is PostgreSQL's char of any length; its plain char holds one character.
        internal override string PgType => OracleType switch
        {
            OracleType.Number => "numeric",
            OracleType.Char => "bpchar",
            OracleType.DateTime => "timestamp",
            _ => "varchar"
        };
    }

    public sealed class OracleCommand : StubCommand
    {
        public OracleCommand() : this("", null) { }

        public OracleCommand(string cmdText, OracleConnection connection) : base(new StubParameterCollection(), cmdText, connection) { }
    }

    public sealed class OracleDataAdapter : StubDataAdapter { }

    public sealed class OracleCommandBuilder
    {
        private readonly OracleDataAdapter Adapter;

        public OracleCommandBuilder(OracleDataAdapter adapter) { Adapter = adapter; }

        public OracleCommand GetUpdateCommand() => new OracleCommand { Built = Adapter.BuildUpdate() };
    }
}
