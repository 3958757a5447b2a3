/*
 * Checks the low-level Oracle connection class. It connects with an encrypted or a plain password,
 * and it fails over from a dead first address to a second one when load balancing is on. It also
 * checks that OracleTrans rolls back, commits and reports its isolation level. Each test starts
 * from an emptied t_sysframe.
 */
using System.Data;
using System.Data.OracleClient;
using SysFrame.DB;
using Xunit;

namespace SysFrame.Tests
{
    public class DBOracleTests
    {
        public DBOracleTests() => Db.Reset();

        /// <summary>
        /// encrypted pairs the Base64 password with _UseEncript; otherwise the plain password is
        /// used and encryption stays off.
        /// </summary>
        private static Oracle Conn(string port, bool encrypted) => new Oracle
        {
            _HOST = "127.0.0.1", _PORT = port, _PROTOCOL = "TCP", _SID = "his", _UserId = "his",
            _Password = encrypted ? "6VF7zw8OJrBrko8mdbMchA==" : "his", _UseEncript = encrypted
        };

        [Fact]
        public void Connect_WithEncryptedOrPlainPassword()
        {
            Oracle encrypted = Conn("5432", true);
            encrypted.Connect();
            Assert.Equal(ConnectionState.Open, encrypted.ConnStatus);
            encrypted.DisConnect();
            Assert.Equal(ConnectionState.Closed, encrypted.ConnStatus);
            Oracle plain = Conn("5432", false);
            plain.Connect();
            Assert.Equal(ConnectionState.Open, plain.ConnStatus);
        }

        [Fact]
        public void LoadBalanced_FailsOverToTheSecondAddress()
        {
            // Port 1 refuses connections, so the open can only succeed through the second address.
            Oracle balanced = Conn("1", true);
            balanced._UseBlance = true;
            balanced._HOST2 = "127.0.0.1";
            balanced._PORT2 = "5432";
            balanced._PROTOCOL2 = "TCP";
            balanced.Connect();
            Assert.Equal(ConnectionState.Open, balanced.ConnStatus);
            Assert.Contains("(LOAD_BALANCE = yes)", balanced._OraCon.ConnectionString);
            balanced.DisConnect();
            // Reconnecting with a plain password must still build the load-balanced descriptor.
            balanced._UseEncript = false;
            balanced._Password = "his";
            balanced.Connect();
            Assert.Contains("(LOAD_BALANCE = yes)", balanced._OraCon.ConnectionString);

            OracleDB fromIni = new OracleDB(Db.Ini, "BALANCE");
            fromIni.ConnectOracle();
            Assert.Equal(ConnectionState.Open, fromIni.StatusHis);
        }

        [Fact]
        public void OracleTrans_RollsBackCommitsAndReportsItsLevel()
        {
            Oracle conn = Conn("5432", true);
            conn.Connect();
            OracleTrans trans = new OracleTrans { _Trans = conn.BeginTrans() };
            Assert.Same(conn._OraCon, trans.OracleConn);
            Assert.Equal(IsolationLevel.ReadCommitted, trans.IsolationLevelTrans);
            // The command joins the transaction through _Trans, so the rollback below discards its
            // insert.
            new OracleCommand("insert into t_sysframe values (1, 'a')", conn._OraCon) { Transaction = trans._Trans }.ExecuteNonQuery();
            trans.RollbackTrans();
            // Db.Count looks from a separate session, so it sees only committed rows.
            Assert.Equal(0, Db.Count(1));

            trans._Trans = conn.BeginTrans(IsolationLevel.Serializable);
            Assert.Equal(IsolationLevel.Serializable, trans.IsolationLevelTrans);
            new OracleCommand("insert into t_sysframe values (1, 'a')", conn._OraCon) { Transaction = trans._Trans }.ExecuteNonQuery();
            trans.CommitTrans();
            Assert.Equal(1, Db.Count(1));
            // Committing a transaction that has already been committed raises ExceptionError with
            // this message.
            Assert.Equal("事务提交失败", Assert.Throws<ExceptionError>(() => trans.CommitTrans()).Message);
        }
    }
}
