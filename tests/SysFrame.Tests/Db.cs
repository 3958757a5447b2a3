using System;
using System.IO;
using Npgsql;
using Xunit;

// PublicDataBase shares one connection per section across the process, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SysFrame.Tests
{
    /// <summary>
    /// Direct access to the stand-in databases, to set up and check what the library did.
    /// </summary>
    internal static class Db
    {
        public const string His = "Host=127.0.0.1;Database=his;Username=his;Password=his";
        public const string Lajk = "Host=127.0.0.1;Database=db_lajk;Username=sa;Password=sa";
        public static readonly string Ini = AppContext.BaseDirectory + "yb_app.ini";

        static Db()
        {
            Exec(His, @"create table if not exists t_sysframe (id int primary key, name varchar(20));
                create schema if not exists pk_sysframe_test;
                create or replace function pk_sysframe_test.split(a numeric, inout b varchar, out c varchar)
                    language sql as $$ select b || '-' || a, (a * 2)::varchar $$;
                create or replace function pk_sysframe_test.twice(a numeric) returns numeric
                    language sql as $$ select a * 2 $$;");
        }

        public static object Exec(string connectionString, string sql, params object[] values)
        {
            using NpgsqlConnection conn = new NpgsqlConnection(connectionString);
            conn.Open();
            using NpgsqlCommand cmd = new NpgsqlCommand(sql, conn);
            foreach (object value in values)
                cmd.Parameters.Add(new NpgsqlParameter { Value = value });
            return cmd.ExecuteScalar();
        }

        /// <summary>
        /// How many rows of the test table hold the id, seen from a session of its own.
        /// </summary>
        public static long Count(int id) => (long)Exec(His, "select count(*) from t_sysframe where id = $1", id);

        public static void Reset() => Exec(His, "delete from t_sysframe");

        public static string ErrorLog() =>
            File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "ErrorLog", DateTime.Now.ToString("yyyyMMdd") + ".log"));
    }
}
