// Stand-in for System.Data.OleDb (served, but it works on Windows only, and MSDAORA and Oracle can't be had here):
// only the members that SysFrame, its tests and its example call, handing on to PostgreSQL through Stubs' core.
using System.Data;
using Stubs;

namespace System.Data.OleDb
{
    public enum OleDbType
    {
        VarChar
    }

    public sealed class OleDbConnection : StubConnection
    {
        public OleDbTransaction BeginTransaction() => new OleDbTransaction(this, Pg.BeginTransaction());

        public OleDbTransaction BeginTransaction(IsolationLevel isolationLevel) => new OleDbTransaction(this, Pg.BeginTransaction(isolationLevel));
    }

    public sealed class OleDbTransaction : StubTransaction
    {
        internal OleDbTransaction(OleDbConnection connection, Npgsql.NpgsqlTransaction pg) : base(connection, pg) { }
    }

    public sealed class OleDbParameter : StubParameter
    {
        public OleDbType OleDbType { get; set; } = OleDbType.VarChar;
    }

    public sealed class OleDbCommand : StubCommand
    {
        public OleDbCommand() : base(new StubParameterCollection(), "", null) { }
    }

    public sealed class OleDbDataAdapter : StubDataAdapter
    {
        public OleDbDataAdapter(OleDbCommand selectCommand) { SelectCommand = selectCommand; }
    }

    public sealed class OleDbCommandBuilder
    {
        private readonly OleDbDataAdapter Adapter;

        public OleDbCommandBuilder(OleDbDataAdapter adapter) { Adapter = adapter; }

        public OleDbCommand GetUpdateCommand() => new OleDbCommand { Built = Adapter.BuildUpdate() };
    }
}
