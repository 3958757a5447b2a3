/*
 * Covers OracleDB built from the ini's HIS section. It checks opening and closing, the logged
 * failure on a refused address, connecting on the first query, error messages that carry the SQL,
 * and affected-row counts. It also checks transactions that commands join, session tagging by
 * staff code, saving edited rows, the server time, and both ExecuteProcedure forms with In, InOut,
 * Out and return values. Tests run on an emptied t_sysframe against functions in schema
 * pk_sysframe_test.
 */
using System;
using System.Data;
using Xunit;

namespace SysFrame.Tests
{
    public class OracleDBTests
    {
        public OracleDBTests() => Db.Reset();

        private static OracleDB His() => new OracleDB(Db.Ini, "HIS");

        [Fact]
        public void ConnectOracle_FromIni_OpensWithTheEncryptedPasswordAndCloses()
        {
            OracleDB db = His();
            db.ConnectOracle();
            Assert.Equal(ConnectionState.Open, db.StatusHis);
            db.OracleDisConnect();
            Assert.Equal(ConnectionState.Closed, db.StatusHis);
        }

        [Fact]
        public void ConnectOracle_Refused_ThrowsExceptionErrorAndLogsIt()
        {
            ExceptionError e = Assert.Throws<ExceptionError>(() => new OracleDB(Db.Ini, "REFUSED").ConnectOracle());
            Assert.Equal("数据库连接失败", e.Message);
            Assert.NotNull(e.InnerException);
            // The log entry holds the message, a separator framed by CRLF, and the inner
            // exception's full type name.
            Assert.Contains("数据库连接失败\r\n -------- \r\n" + e.InnerException.GetType().FullName, Db.ErrorLog());
        }

        [Fact]
        public void ExecuteSelectCmd_ReconnectsAndReturnsRows()
        {
            OracleDB db = His();
            // No ConnectOracle call comes first; the query opens the connection itself and leaves
            // it open.
            DataSet ds = db.ExecuteSelectCmd("select 'x' as dummy from dual");
            // The SQL names the column dummy but it is read as DUMMY, which works because
            // DataTable's column lookup falls back to a case-insensitive match.
            Assert.Equal("x", ds.Tables[0].Rows[0]["DUMMY"]);
            Assert.Equal(ConnectionState.Open, db.StatusHis);
        }

        [Fact]
        public void BadSql_ThrowsWithTheSqlInTheMessage()
        {
            OracleDB db = His();
            Assert.Equal("执行查询失败(select * from no_such_table)",
                Assert.Throws<ExceptionError>(() => db.ExecuteSelectCmd("select * from no_such_table")).Message);
            // Both messages embed the SQL text in parentheses, one wording for queries and one for
            // commands.
            Assert.Equal("执行命令失败(delete from no_such_table)",
                Assert.Throws<ExceptionError>(() => db.ExecuteUpdateDataCmd("delete from no_such_table")).Message);
        }

        [Fact]
        public void ExecuteUpdateDataCmd_ReturnsTheAffectedRows()
        {
            OracleDB db = His();
            Assert.Equal(2, db.ExecuteUpdateDataCmd("insert into t_sysframe values (1, 'a'), (2, 'b')"));
            // The update touches both inserted rows, so 2 comes back again.
            Assert.Equal(2, db.ExecuteUpdateDataCmd("update t_sysframe set name = 'c'"));
        }

        [Fact]
        public void Transactions_JoinCommandsAndEnd()
        {
            OracleDB db = His();
            db.BeginOracleTrans();
            // A transaction begun without a level reports ReadCommitted.
            Assert.Equal(IsolationLevel.ReadCommitted, db.GetOracleTransIsolationLevel());
            db.ExecuteUpdateDataCmd("insert into t_sysframe values (1, 'a')");
            // The wrapper's own select sees its uncommitted row, while Db.Count's separate session
            // does not.
            Assert.Equal(1, db.ExecuteSelectCmd("select * from t_sysframe").Tables[0].Rows.Count);
            Assert.Equal(0, Db.Count(1));
            db.RollbackOracleTrans();
            Assert.Equal(0, Db.Count(1));

            db.BeginOracleTrans(IsolationLevel.Serializable);
            Assert.Equal(IsolationLevel.Serializable, db.GetOracleTransIsolationLevel());
            db.ExecuteUpdateDataCmd("insert into t_sysframe values (2, 'b')");
            db.CommitOracleTrans();
            Assert.Equal(1, Db.Count(2));

            // The ended transaction is still held; commands go on working outside it.
            Assert.Equal(1, db.ExecuteUpdateDataCmd("insert into t_sysframe values (3, 'c')"));
            Assert.Equal(1, Db.Count(3));
        }

        [Fact]
        public void Set_Client_Info_TagsTheSession()
        {
            OracleDB db = His();
            // Before Set_Client_Info is called, the staff code reads 000HIS.
            Assert.Equal("000HIS", db.CurrentStaffCode);
            db.Set_Client_Info("S0042");
            Assert.Equal("S0042", db.CurrentStaffCode);
            // The tag is visible as the session's application_name, and the alias ci is read back
            // as CI.
            Assert.Equal("S0042", db.ExecuteSelectCmd("select current_setting('application_name') ci from dual").Tables[0].Rows[0]["CI"]);
        }

        [Fact]
        public void HIS_SaveData_WritesTheChangedRowsBack()
        {
            OracleDB db = His();
            db.ExecuteUpdateDataCmd("insert into t_sysframe values (1, 'a'), (2, 'b')");
            DataTable data = db.ExecuteSelectCmd("select id, name from t_sysframe order by id").Tables[0];
            data.Rows[1]["name"] = "changed";
            // Only the edited second row is written back, hence 1.
            Assert.Equal(1, db.HIS_SaveData(data, "select id, name from t_sysframe"));
            Assert.Equal("changed", Db.Exec(Db.His, "select name from t_sysframe where id = 2"));
        }

        [Fact]
        public void GetSysDate_GivesTheServerTime()
        {
            OracleDB db = His();
            Assert.Equal(DateTime.Now.ToString("yyyy"), db.GetSysDate("YYYY"));
            Assert.InRange(db.GetSysDate(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ExecuteProcedure_ByName_HandsOutputsAndTheReturnValueBack()
        {
            OracleDB db = His();
            // split takes a numeric a, an inout varchar b and an out varchar c, and returns b ||
            // '-' || a and a * 2. With a = 21 and b = "x", b becomes "x-21" and c becomes "42".
            OracleDB.ProceduceParaType[] para =
            {
                new OracleDB.ProceduceParaType { ParameterName = "a", OBJ = 21m, DataType = OracleDB.Number, InOut = OracleDB.In },
                new OracleDB.ProceduceParaType { ParameterName = "b", OBJ = "x", DataType = OracleDB.Varchar2, InOut = OracleDB.InOut, Size = 50 },
                new OracleDB.ProceduceParaType { ParameterName = "c", DataType = OracleDB.Varchar2, InOut = OracleDB.Out, Size = 50 }
            };
            // A three-part owner.package.procedure name is accepted here.
            db.ExecuteProcedure("his.pk_sysframe_test.split", ref para);
            // The In slot keeps its 21m; only the InOut and Out slots are overwritten.
            Assert.Equal(new object[] { 21m, "x-21", "42" }, new[] { para[0].OBJ, para[1].OBJ, para[2].OBJ });

            OracleDB.ProceduceParaType[] twice =
            {
                new OracleDB.ProceduceParaType { ParameterName = "a", OBJ = 4m, DataType = OracleDB.Number, InOut = OracleDB.In },
                new OracleDB.ProceduceParaType { InOut = OracleDB.ReturnValue, DataType = OracleDB.Number }
            };
            db.ExecuteProcedure("pk_sysframe_test.twice", ref twice);
            Assert.Equal(8m, twice[1].OBJ);
        }

        [Fact]
        public void ExecuteProcedure_ByUserAndPackage_TakesArgumentNamesFromV_ARGUMENTS()
        {
            OracleDB db = His();
            // These slots carry no ParameterName, so the argument names must come from
            // V_ARGUMENTS, as the test's name says. The text "5" in a Number slot still gives b =
            // "y-5" and c = "10".
            OracleDB.ProceduceParaType[] para =
            {
                new OracleDB.ProceduceParaType { OBJ = "5", DataType = OracleDB.Number, InOut = OracleDB.In },
                new OracleDB.ProceduceParaType { OBJ = "y", DataType = OracleDB.Varchar2, InOut = OracleDB.InOut },
                new OracleDB.ProceduceParaType { DataType = OracleDB.Varchar2, InOut = OracleDB.Out }
            };
            object vReturn = null;
            // Owner and package are passed upper-case, while the function's schema and name were
            // created lower-case.
            db.ExecuteProcedure("HIS", "PK_SYSFRAME_TEST", "SPLIT", ref para, ref vReturn);
            Assert.Equal(new object[] { "y-5", "10" }, new[] { para[1].OBJ, para[2].OBJ });

            OracleDB.ProceduceParaType[] twice = { new OracleDB.ProceduceParaType { OBJ = "7", DataType = OracleDB.Number, InOut = OracleDB.In } };
            // With an empty owner and a function that returns a value, the result lands in
            // vReturn: 7 * 2 = 14.
            db.ExecuteProcedure("", "pk_sysframe_test", "twice", ref twice, ref vReturn);
            Assert.Equal(14m, vReturn);
        }

        [Fact]
        public void ExecuteProcedure_Failing_ThrowsExceptionError()
        {
            OracleDB db = His();
            // A non-numeric text for the numeric argument makes the call fail.
            OracleDB.ProceduceParaType[] para = { new OracleDB.ProceduceParaType { ParameterName = "a", OBJ = "not a number", InOut = OracleDB.In } };
            Assert.Equal("执行过程pk_sysframe_test.twice过程失败！",
                Assert.Throws<ExceptionError>(() => db.ExecuteProcedure("pk_sysframe_test.twice", ref para)).Message);
            object vReturn = null;
            // The package-and-name overload reports the same message, with the empty owner leaving
            // just package.name in it.
            Assert.Equal("执行过程pk_sysframe_test.twice过程失败！",
                Assert.Throws<ExceptionError>(() => db.ExecuteProcedure("", "pk_sysframe_test", "twice", ref para, ref vReturn)).Message);
        }
    }
}
