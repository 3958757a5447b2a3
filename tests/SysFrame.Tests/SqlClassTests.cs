/*
 * Exercises SqlClass against three PostgreSQL functions that the constructor creates.
 * p_sqlclass_add inserts a row and returns its row count. p_sqlclass_fail inserts a row and then
 * raises. p_sqlclass_list returns the rows whose id is at or above a bound. The tests call these
 * by name with SqlParameter arrays and check results, rollback, which methods throw and which
 * return null, and that _sqlConn is Closed afterwards. GetZfbl and GetYbXe are checked for their
 * out values against a seeded yb_xm row.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Xunit;

namespace SysFrame.Tests
{
    public class SqlClassTests
    {
        private const string Lajk = "Data Source=127.0.0.1,5432;Initial Catalog=db_lajk;User ID=sa;Password=sa";

        public SqlClassTests()
        {
            // xUnit builds a new instance for each test, so this runs before every test. The
            // delete makes Rows() start at 0, and "create or replace" together with "on conflict
            // do nothing" make the setup safe to repeat.
            Db.Exec(Db.Lajk, @"create table if not exists t_sqlclass (id int primary key, name varchar(20));
                delete from t_sqlclass;
                insert into yb_xm values ('1', 'T-ITEM', '11', 0.3, 120.5) on conflict do nothing;
                create or replace function p_sqlclass_add(new_id int, new_name varchar) returns integer language plpgsql as $$
                declare n integer;
                begin
                    insert into t_sqlclass values (new_id, new_name);
                    get diagnostics n = row_count;
                    return n;
                end $$;
                create or replace function p_sqlclass_fail(new_id int) returns integer language plpgsql as $$
                begin
                    insert into t_sqlclass values (new_id, 'lost');
                    raise exception 'p_sqlclass_fail';
                end $$;
                create or replace function p_sqlclass_list(min_id int) returns setof t_sqlclass language sql as $$
                    select * from t_sqlclass where id >= min_id order by id $$;");
        }

        /// <summary>
        /// The parameter names are "@" plus the function's argument names new_id and new_name.
        /// </summary>
        private static SqlParameter[] Row(int id, string name) => new[] { new SqlParameter("@new_id", id), new SqlParameter("@new_name", name) };

        private static long Rows() => (long)Db.Exec(Db.Lajk, "select count(*) from t_sqlclass");

        [Fact]
        public void Procedures_CommitAndReadBack()
        {
            SqlClass sql = new SqlClass(Lajk);
            Assert.Equal(1, sql.GetEffect("p_sqlclass_add", Row(1, "a")));
            Assert.Equal(1, sql.GetEffect("p_sqlclass_add", Row(2, "b")));
            Assert.Equal(2, Rows());

            using (SqlDataReader reader = sql.GetDataReader("p_sqlclass_list", new[] { new SqlParameter("@min_id", 2) }))
            {
                Assert.True(reader.Read());
                Assert.Equal("b", reader["name"]);
                // Closing the reader must also close the connection SqlClass opened for it.
                Assert.False(reader.Read());
                reader.Close();
                Assert.Equal(ConnectionState.Closed, sql._sqlConn.State);
            }
            // A bound of 1 returns both rows, and the third argument names the DataTable inside
            // the DataSet.
            DataSet ds = sql.GetDataSet("p_sqlclass_list", new[] { new SqlParameter("@min_id", 1) }, "items");
            Assert.Equal(2, ds.Tables["items"].Rows.Count);
            Assert.Equal(ConnectionState.Closed, sql._sqlConn.State);
        }

        [Fact]
        public void Sql_RunsAsWritten()
        {
            SqlClass sql = new SqlClass();
            sql.GetEffect("p_sqlclass_add", Row(1, "a"));
            Assert.Equal("a", sql.RunSql("select name from t_sqlclass", "names").Tables["names"].Rows[0]["name"]);
            using (SqlDataReader reader = sql.RunSql("select name from t_sqlclass"))
            {
                Assert.True(reader.Read());
                Assert.Equal("a", reader["name"]);
            }
            Assert.Equal(1L, sql.GetObjectByRunSQL("select count(*) from t_sqlclass"));
            Assert.Equal(ConnectionState.Closed, sql._sqlConn.State);
        }

        [Fact]
        public void Failures_RollBackThrowOrGiveNull()
        {
            SqlClass sql = new SqlClass(Lajk);
            // p_sqlclass_fail inserts id 9 before raising, so a count of 0 afterwards shows the
            // insert was rolled back. The exception message carries the raised text.
            Assert.Contains("p_sqlclass_fail", Assert.ThrowsAny<Exception>(() => sql.GetEffect("p_sqlclass_fail", new[] { new SqlParameter("@new_id", 9) })).Message);
            Assert.Equal(0, Rows());
            // Nothing listens on port 1, so a failed connect must throw rather than return a
            // value.
            Assert.ThrowsAny<Exception>(() => new SqlClass("Data Source=127.0.0.1,1;Initial Catalog=db_lajk").GetEffect("p_sqlclass_add", Row(1, "a")));
            // GetDataSet and both RunSql overloads give null on failure, while GetEffect and
            // GetObjectByRunSQL throw.
            Assert.Null(sql.GetDataSet("p_no_such_procedure", null, "items"));
            Assert.Null(sql.RunSql("select * from no_such_table", "items"));
            Assert.Null(sql.RunSql("select * from no_such_table"));
            Assert.ThrowsAny<Exception>(() => sql.GetObjectByRunSQL("select * from no_such_table"));
            Assert.Equal(ConnectionState.Closed, sql._sqlConn.State);
        }

        [Fact]
        public void GetZfblAndGetYbXe_ReadTheProceduresOutputs()
        {
            SqlClass sql = new SqlClass(Lajk);
            // On success error is empty and result is the ratio column of the seeded yb_xm row
            // (0.3). GetYbXe takes the item code fourth and yields the 120.5 column.
            sql.GetZfbl("1", "T-ITEM", "11", "3", "1", "0", "J01", out string error, out decimal result);
            Assert.Equal(("", 0.3m), (error, result));
            sql.GetYbXe("1", "11", "1", "T-ITEM", "3", out error, out result);
            Assert.Equal(("", 120.5m), (error, result));
        }

        [Fact]
        public void GetZfblAndGetYbXe_FillErrorOnFailure()
        {
            SqlClass sql = new SqlClass(Lajk);
            // An unknown item gives error "无此项目" with result -1 from both methods.
            sql.GetZfbl("1", "NO-ITEM", "11", "3", "1", "0", "J01", out string error, out decimal result);
            Assert.Equal(("无此项目", -1m), (error, result));
            sql.GetYbXe("1", "11", "1", "NO-ITEM", "3", out error, out result);
            Assert.Equal(("无此项目", -1m), (error, result));

            // Calls against the his catalog must return -1, and the error text must name
            // orapgetzfbl or orapgetdjxe.
            SqlClass noProcedures = new SqlClass("Data Source=127.0.0.1,5432;Initial Catalog=his;User ID=sa;Password=sa");
            noProcedures.GetZfbl("1", "T-ITEM", "11", "3", "1", "0", "J01", out error, out result);
            Assert.Equal(-1m, result);
            Assert.Contains("orapgetzfbl", error);
            noProcedures.GetYbXe("1", "11", "1", "T-ITEM", "3", out error, out result);
            Assert.Equal(-1m, result);
            Assert.Contains("orapgetdjxe", error);
        }
    }
}
