/*
 * Runs SQL Server stored procedures and text queries over one SqlConnection whose connection
 * string is passed in or read from the DB_LAJK section of app.ini in the program directory. Each
 * method opens the connection only when its state is Closed. Readers close it when the caller
 * closes them; the other methods close it before returning. Failure handling differs by method:
 * GetDataSet and both RunSql overloads return null, GetEffect, GetDataReader and GetObjectByRunSQL
 * rethrow, and GetZfbl and GetYbXe report through their ERROR output.
 */
using System;
using System.Data.SqlClient;
using System.Data;

namespace SysFrame
{
    /// <summary>
    /// 数据库连接类
    /// </summary>
    public class SqlClass
    {
        /// <summary>
        /// 连接
        /// </summary>
        protected SqlConnection  Connection;
        
        /// <summary>
        /// 连接字符串
        /// </summary>
        protected  string  connectionstring;

        /// <summary>
        /// 默认构造函数(连接字符串取自程序目录下app.ini的DB_LAJK段ConnectionString)
        /// </summary>
        public SqlClass()
        {
            // An ini file without this key gives an empty connection string, and the failure then
            // shows up only at the first Open.
            connectionstring = PublicGlobal.ReadString(AppDomain.CurrentDomain.BaseDirectory + "app.ini", "DB_LAJK", "ConnectionString", "");

            Connection = new SqlConnection(connectionstring);
        }

        /// <summary>
        /// 带参构造函数
        /// </summary>
        /// <param name="connstring">链接字符串</param>
        public SqlClass(string connstring)
        {
            connectionstring=connstring;
            
            Connection = new SqlConnection(connectionstring);
        }

        /// <summary>
        /// 获取SqlConnection对象
        /// </summary>
        public SqlConnection _sqlConn
        {
            get
            {
                // Rebuilds the connection from app.ini only if the field is null; otherwise the
                // existing connection is returned in whatever state it is in.
                if (Connection == null)
                {
                    connectionstring = PublicGlobal.ReadString(AppDomain.CurrentDomain.BaseDirectory + "app.ini", "DB_LAJK", "ConnectionString", "");

                    Connection = new SqlConnection(connectionstring);
                }
                return Connection;
            }
        }

        /// <summary>
        /// 构建存储过程命令
        /// </summary>
        /// <param name="storedProcName">存储过程名称或Sql命令</param>
        /// <param name="parameters">SqlParameter数组</param>
        private SqlCommand BuilderQueryCommand(string storedProcName,SqlParameter[] parameters)
        {
            // The command type is always StoredProcedure, so storedProcName is executed as a
            // procedure name; the name is trimmed before use.
            SqlCommand cmd=new SqlCommand();
            cmd.Connection=Connection;
            cmd.CommandText = storedProcName.Trim();
            cmd.CommandType = System.Data.CommandType.StoredProcedure;

            if (parameters != null)
            {
                foreach (SqlParameter parameter in parameters)
                {
                    cmd.Parameters.Add(parameter);
                }
            }
            return cmd;

        }

        /// <summary>
        /// 执行Sql语句
        /// </summary>
        /// <param name="storedProcName">存储过程名称或Sql命令</param>
        /// <param name="parameters">SqlParameter数组</param>
        public SqlDataReader GetDataReader(string storedProcName, SqlParameter[] parameters)
        {
            SqlDataReader dataReader;

            SqlCommand cmd = BuilderQueryCommand(storedProcName, parameters);

            // Only the Closed state triggers Open; a connection left open by another call is
            // reused as it is.
            if (Connection.State == ConnectionState.Closed)
            {
                Connection.Open();
            }

            // Closing the reader also closes the connection, so the caller must close or dispose
            // it to release the connection; without a reader the connection is closed here.
            try
            {
                dataReader = cmd.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch
            {
                Connection.Close();
                throw;
            }
            
            return dataReader;
        }

       
        /// <summary>
        /// 从存储过程中返回影响的记录数 
        /// </summary>
        /// <param name="storedProcName">存储过程名称或Sql命令</param>
        /// <param name="parameters">SqlParameter数组</param>
        public int GetEffect(string storedProcName, SqlParameter[] parameters)
        {
            // Opens the connection, runs the procedure inside its own SqlTransaction and returns
            // the affected-row count reported by ExecuteNonQuery.
            int effect = 0;

            try
            {
                if (Connection.State == ConnectionState.Closed)
                {
                    Connection.Open();
                }

                // The procedure's changes are committed only if it finishes without error; on an
                // error they are rolled back and the exception reaches the caller.
                SqlTransaction TExecuteSql = Connection.BeginTransaction();
                try
                {
                    SqlCommand cmd = BuilderQueryCommand(storedProcName, parameters);
                    cmd.Transaction = TExecuteSql;
                    effect = cmd.ExecuteNonQuery();
                    TExecuteSql.Commit();
                    Connection.Close();
                    return effect;
                }
                catch (Exception ex)
                {
                    if (TExecuteSql != null)
                    {
                        TExecuteSql.Rollback();
                        throw;
                    }
                    throw ex;
                }
                finally
                {
                    if (TExecuteSql != null)
                    {
                        TExecuteSql.Dispose();
                    }
                    // Closes the connection whether the procedure succeeded or failed, so each
                    // GetEffect call leaves it closed.
                    Connection.Close();
                }
            }
            catch (Exception )
            {
                throw;
            }


        }

        /// <summary>
        /// 返回ProcName的结果集
        /// </summary>
        /// <param name="ProcName">存储过程名称</param>
        /// <param name="parameters">SqlParameter的数组</param>
        /// <param name="tableName">表名</param>
        public DataSet GetDataSet(string ProcName, SqlParameter[] parameters, string tableName)
        {

            try
            {
                // Results go into a DataSet table named tableName. Any error, including a failure
                // to open, gives null, so callers must check for null instead of catching
                // exceptions.
                DataSet Ds = new DataSet();
                if (Connection.State == ConnectionState.Closed)
                {
                    Connection.Open();
                }

                SqlDataAdapter adapter = new SqlDataAdapter();
                adapter.SelectCommand = BuilderQueryCommand(ProcName, parameters);
                adapter.Fill(Ds, tableName);
                return Ds;
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                Connection.Close();
            }
        }
        
        /// <summary>
        /// 根据strSql  tableName获得dataset
        /// </summary>
        /// <param name="strSql">Sql语句</param>
        /// <param name="tableName">表名</param>
        public DataSet RunSql(string strSql,string tableName)
        {
            try
            {
                // Same flow as GetDataSet, except that strSql runs as command text rather than as
                // a procedure.
                DataSet Ds = new DataSet();
                if (Connection.State == ConnectionState.Closed)
                {
                    Connection.Open();
                }
                SqlDataAdapter adapter = new SqlDataAdapter();
                adapter.SelectCommand = new SqlCommand(strSql, Connection);
                adapter.Fill(Ds, tableName);
                return Ds;
            }
           catch
            {
                return null;
            }
           finally
            {
               Connection.Close();
            }

        }
        /// <summary>
        /// 执行sql语句并返回SqlDataReader
        /// </summary>
        public SqlDataReader RunSql(string strsql)
        {
            if (Connection.State == ConnectionState.Closed)
            {
                Connection.Open();
            }
			try
			{
                SqlCommand sqlc = new SqlCommand(strsql, Connection);
                // The reader owns the connection through CloseConnection; on failure the
                // connection is closed and null is returned instead of an exception.
                return sqlc.ExecuteReader(CommandBehavior.CloseConnection);
			}
			catch
			{
                Connection.Close();
				return null;
			}
        }
        /// <summary>
        /// 执行sql语句并返回首行首列
        /// </summary>
        public object GetObjectByRunSQL(string strsql)
        {
            if (Connection.State == ConnectionState.Closed)
            {
                Connection.Open();
            }
            object obj=null;
            try
            {
                SqlCommand sqlc = new SqlCommand(strsql, Connection);
                // ExecuteScalar gives the first column of the first row, or null when the query
                // returns no rows; the connection is closed afterwards in every case.
                obj = sqlc.ExecuteScalar();
                Connection.Close();
                return obj;
            }
            catch
            {
                Connection.Close();
                throw;
            }
            finally
            {
                Connection.Close();
            }            
        }


        /// <summary>
        /// 获取政府补贴金额(老)
        /// </summary>
        public void GetZfbl(string LBBZ, string XMBH, string DYLB, string YYDJ, string JZLX, string FFBZ, string JBBM, out string ERROR, out decimal Result)
        {
            // Starts from Result -1 and an empty ERROR, so a failure before the output is parsed
            // leaves Result at -1.
            ERROR = "";
            Result = -1;
            try
            {
                SqlCommand CMD = new SqlCommand();
                if (Connection.State == ConnectionState.Closed)
                {
                    Connection.Open();
                }
                CMD.Connection = Connection;
                CMD.CommandText = "ORAPGETZFBL";
                CMD.CommandType = CommandType.StoredProcedure;
                // The seven inputs are VarChar(50). The procedure writes @error, up to 100
                // characters, and @result, which comes back as text.
                CMD.Parameters.Add("@lbbz", SqlDbType.VarChar, 50).Value = LBBZ;
                CMD.Parameters.Add("@xmbh", SqlDbType.VarChar, 50).Value = XMBH;
                CMD.Parameters.Add("@dylb", SqlDbType.VarChar, 50).Value = DYLB;
                CMD.Parameters.Add("@yydj", SqlDbType.VarChar, 50).Value = YYDJ;
                CMD.Parameters.Add("@jzlx", SqlDbType.VarChar, 50).Value = JZLX;
                CMD.Parameters.Add("@ffbz", SqlDbType.VarChar, 50).Value = FFBZ;
                CMD.Parameters.Add("@jbbm", SqlDbType.VarChar, 50).Value = JBBM;
                CMD.Parameters.Add("@error", SqlDbType.VarChar, 100).Value = System.DBNull.Value;
                CMD.Parameters.Add("@result", SqlDbType.VarChar, 50).Value = System.DBNull.Value;
                CMD.Parameters["@error"].Direction = System.Data.ParameterDirection.Output;
                CMD.Parameters["@result"].Direction = System.Data.ParameterDirection.Output;
                CMD.ExecuteScalar();
                string tempResult = CMD.Parameters["@result"].Value.ToString();
                // A result of "-1" marks a failure reported by the procedure, and its @error text
                // goes to ERROR; any other value is taken as the amount, for example "12.5" gives
                // Result 12.5.
                if (tempResult == "-1")
                {
                    ERROR = CMD.Parameters["@error"].Value.ToString();
                }
                Result = decimal.Parse(tempResult);
            }
            catch (Exception ex1)
            {
                // Exceptions, including a result that does not parse as a decimal, are appended to
                // ERROR instead of being thrown, so callers must inspect ERROR.
                ERROR = ERROR + ex1.Message;
            }
            finally
            {
                Connection.Close();
            }
        }
        /// <summary>
        /// 获取医保限额(老)
        /// </summary>
        public void GetYbXe(string sJzlx, string sDylb, string sLbbz, string sXmdm, string Yydj, out string ERROR, out decimal Result)
        {
            // Same flow as GetZfbl, but it calls OraPGetDjxe with five inputs instead of seven.
            ERROR = "";
            Result = -1;
            try
            {
                SqlCommand CMD = new SqlCommand();
                if (Connection.State == ConnectionState.Closed)
                {
                    Connection.Open();
                }
                CMD.Connection = Connection;
                CMD.CommandText = "OraPGetDjxe";
                CMD.CommandType = CommandType.StoredProcedure;
                CMD.Parameters.Add("@lbbz", SqlDbType.VarChar, 50).Value = sLbbz;
                CMD.Parameters.Add("@Xmbh", SqlDbType.VarChar, 50).Value = sXmdm;
                CMD.Parameters.Add("@Dylb", SqlDbType.VarChar, 50).Value = sDylb;
                CMD.Parameters.Add("@Yydj", SqlDbType.VarChar, 50).Value = Yydj;
                CMD.Parameters.Add("@Jzlx", SqlDbType.VarChar, 50).Value = sJzlx;
                CMD.Parameters.Add("@error", SqlDbType.VarChar, 100).Value = System.DBNull.Value;
                CMD.Parameters.Add("@result", SqlDbType.VarChar, 50).Value = System.DBNull.Value;
                CMD.Parameters["@error"].Direction = System.Data.ParameterDirection.Output;
                CMD.Parameters["@result"].Direction = System.Data.ParameterDirection.Output;
                CMD.ExecuteScalar();
                string tempResult = CMD.Parameters["@result"].Value.ToString();
                // As in GetZfbl, "-1" copies the procedure's @error text into ERROR, while any
                // other value is parsed as the amount.
                if (tempResult == "-1")
                {
                    ERROR = CMD.Parameters["@error"].Value.ToString();
                }
                Result = decimal.Parse(tempResult);
            }
            catch (Exception ex1)
            {
                ERROR = ERROR + ex1.Message;
            }
            finally
            {
                Connection.Close();
            }
        }
 
   
    }
}
