/*
 * Exercises the OleDB wrapper built from the ini's HIS section. It covers connecting, querying,
 * affected-row counts and saving a changed DataTable back. It also covers tagging the session with
 * a staff code, reading the server time, the transaction status values and the ExceptionError
 * messages on failure.
 */
using System;
using System.Data;
using Xunit;

namespace SysFrame.Tests
{
    public class OleDBTests
    {
        public OleDBTests() => Db.Reset();

        [Fact]
        public void OleDB_FromIni_ConnectsQueriesUpdatesAndSaves()
        {
            OleDB db = new OleDB(Db.Ini, "HIS");
            db.ConnectOle();
            Assert.Equal(ConnectionState.Open, db.StatusHis);
            Assert.Equal(2, db.ExecuteUpdateDataCmd("insert into t_sysframe values (1, 'a'), (2, 'b')"));
            DataTable data = db.ExecuteSelectCmd("select id, name from t_sysframe order by id").Tables[0];
            data.Rows[0]["name"] = "changed";
            // Only the one edited row is written, so the count is 1 even though the table holds
            // two rows.
            Assert.Equal(1, db.HIS_SaveData(data, "select id, name from t_sysframe"));
            Assert.Equal("changed", Db.Exec(Db.His, "select name from t_sysframe where id = 1"));
            // Tagging the session must not break later saves, and the tag shows up as the
            // session's application_name.
            db.Set_Client_Info("S0007");
            data.Rows[1]["name"] = "after";
            Assert.Equal(1, db.HIS_SaveData(data, "select id, name from t_sysframe"));
            Assert.Equal("after", Db.Exec(Db.His, "select name from t_sysframe where id = 2"));
            Assert.Equal("S0007", db.ExecuteSelectCmd("select current_setting('application_name') ci from dual").Tables[0].Rows[0]["ci"]);
            Assert.Equal(DateTime.Now.ToString("yyyy"), db.GetSysDate("YYYY"));
            // Without a format, GetSysDate returns a DateTime, checked here to within a minute of
            // local time.
            Assert.InRange(db.GetSysDate(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            db.OleDisConnect();
            Assert.Equal(ConnectionState.Closed, db.StatusHis);
        }

        [Fact]
        public void Transactions_FollowTransStatus()
        {
            OleDB db = new OleDB(Db.Ini, "HIS");
            // A new instance reports Close before any transaction has begun.
            Assert.Equal(OleDB.OleTransStatus.Close, db._TransStatus);
            db.BeginOleTrans();
            Assert.Equal(OleDB.OleTransStatus.Begin, db._TransStatus);
            db.ExecuteUpdateDataCmd("insert into t_sysframe values (1, 'a')");
            // The insert is uncommitted, so a separate session sees nothing yet.
            Assert.Equal(0, Db.Count(1));
            db.RollbackOleTrans();
            Assert.Equal(OleDB.OleTransStatus.Rollback, db._TransStatus);
            Assert.Equal(0, Db.Count(1));

            db.BeginOleTrans(IsolationLevel.Serializable);
            Assert.Equal(IsolationLevel.Serializable, db.OleTransIsolationLevel);
            db.ExecuteUpdateDataCmd("insert into t_sysframe values (2, 'b')");
            db.CommitOleTrans();
            Assert.Equal(OleDB.OleTransStatus.Commit, db._TransStatus);
            Assert.Equal(1, Db.Count(2));
            // After the commit, the status stays Commit while later commands run and persist
            // outside any transaction.
            Assert.Equal(1, db.ExecuteUpdateDataCmd("insert into t_sysframe values (3, 'c')"));
            Assert.Equal(1, Db.Count(3));
        }

        [Fact]
        public void Failures_ThrowExceptionError()
        {
            // Port 1 is refused, and the message starts with the host that failed.
            Assert.StartsWith("连接数据库失败_OleDB - 127.0.0.1",
                Assert.Throws<ExceptionError>(() => new OleDB("127.0.0.1", "6VB0dk0IQqHgav3wkuVilQ==", "", "1", "TCP", "his", "his").ConnectOle()).Message);
            Assert.StartsWith("连接数据库失败_OleDB - 127.0.0.1",
                Assert.Throws<ExceptionError>(() => new OleDB(Db.Ini, "REFUSED").ConnectOle()).Message);
            OleDB db = new OleDB(Db.Ini, "HIS");
            Assert.Equal("执行查询失败(select * from no_such_table)",
                Assert.Throws<ExceptionError>(() => db.ExecuteSelectCmd("select * from no_such_table")).Message);
            // With no transaction begun, a commit raises ExceptionError.
            Assert.Equal("事务提交失败", Assert.Throws<ExceptionError>(() => db.CommitOleTrans()).Message);
        }
    }
}
