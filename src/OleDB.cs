/*
 * Opens an Oracle database through the OleDb MSDAORA provider and runs text queries, updates, a
 * stored procedure call and DataTable saves. It uses one connection and one command that live as
 * long as the object. Settings come either from a section of an ini file or straight from
 * constructor arguments, and ConnectOle builds the connection string from them. The query, update
 * and client-info methods open the connection on demand when it is closed or broken, then point
 * the shared command at the current SQL. A transaction started by BeginOleTrans is held in
 * OleTrans, and commands join it only while TransStatus reads Begin, until a commit or rollback
 * changes it.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace SysFrame
{
    /// <summary>
    /// OleDB数据库操作类
    /// </summary>
    public class OleDB
    {
        #region 变量定义
        /// <summary>
        /// OleDB数据库连接
        /// </summary>
        public OleDbConnection _OleCon
        {
            get { return this.OleCon; }
        }
        /// <summary>
        /// The connection and the command below are created once and reused by every method.
        /// Each method sets the command's text and type, clears its parameters and, while a
        /// transaction is open, attaches it before it runs.
        /// </summary>
        private OleDbConnection OleCon = new OleDbConnection();
        /// <summary>
        /// OleDB数据库操作命令
        /// </summary>
        private OleDbCommand OleCmd = new OleDbCommand();

        /// <summary>
        /// OleDB 事务
        /// </summary>
        private OleDbTransaction OleTrans;

        /// <summary>
        /// 事务相应，Begin - 开启事务， Close - 未开启事务，Rollback - 事务回滚， Commit - 事务提交
        /// </summary>
        private OleTransStatus TransStatus = OleTransStatus.Close;

        /// <summary>
        /// HIS 事务
        /// </summary>
        public OleDbTransaction _OleTrans
        {
            // Null until the first BeginOleTrans succeeds; after a commit or rollback it still
            // returns the finished transaction.
            get { return this.OleTrans; }
        }

        /// <summary>
        /// HIS 事务相应
        /// </summary>
        public OleTransStatus _TransStatus
        {
            // Starts as Close. It becomes Begin only after a transaction opens, and Commit or
            // Rollback only after those calls succeed; nothing in this class sets it back to
            // Close.
            get { return TransStatus; }
        }

        /// <summary>
        /// Ole事务隔离级别
        /// </summary>
        public IsolationLevel OleTransIsolationLevel
        {
            // Reads through OleTrans, so it throws a NullReferenceException before any transaction
            // has been started.
            get { return OleTrans.IsolationLevel; }
        }

        /// <summary>
        /// Ole连接状态
        /// </summary>
        public ConnectionState StatusHis
        {
            get { return this.OleCon.State; }
        }

        /// <summary>
        /// Kept after construction but read only by the ini constructor.
        /// </summary>
        private string sIniFilePath = "";
        private string sSection = "";


        /// <summary>
        ///事务相应，Begin - 开启事务， Close - 未开启事务，Rollback - 事务回滚， Commit - 事务提交
        /// </summary>
        public enum OleTransStatus
        {
            /// <summary>
            /// 开启事务
            /// </summary>
            Begin = 0,
            /// <summary>
            /// 事务提交
            /// </summary>
            Commit = 1,
            /// <summary>
            /// 事务回滚
            /// </summary>
            Rollback = 2,
            /// <summary>
            /// 事务关闭
            /// </summary>
            Close = 3
        }

        #region HIS连接的ini文件参数
        /// <summary>
        /// 主机名
        /// </summary>
        public string _HOST
        {
            get { return HOST; }
            set { HOST = value; }
        }
        private string HOST;

        /// <summary>
        /// 数据库用户密码
        /// </summary>
        public string _Password
        {
            get { return Password; }
            set { Password = value; }
        }
        private string Password;

        /// <summary>
        /// Pooling 产生系统控制内存中数据库队列状态 true-开启队列模式 false-关闭队列模式
        /// </summary>
        public string _Pooling
        {
            get { return Pooling; }
            set { Pooling = value; }
        }
        private string Pooling;

        /// <summary>
        /// HIS端口号
        /// </summary>
        public string _PORT
        {
            get { return PORT; }
            set { PORT = value; }
        }
        private string PORT;

        /// <summary>
        /// 协议
        /// </summary>
        public string _PROTOCOL
        {
            get { return PROTOCOL; }
            set { PROTOCOL = value; }
        }
        private string PROTOCOL;

        /// <summary>
        /// HIS系统名
        /// </summary>
        public string _SID
        {
            get { return SID; }
            set { SID = value; }
        }
        private string SID;

        /// <summary>
        /// 数据库用户名
        /// </summary>
        public string _UserId
        {
            get { return UserId; }
            set { UserId = value; }
        }
        private string UserId;

        /// <summary>
        /// Both constructors set this to true, so the false initializer never holds for a
        /// constructed object.
        /// </summary>
        private bool UseEncript = false;
        /// <summary>
        /// 是否加密
        /// </summary>
        public bool _UseEncript
        {
            get { return UseEncript; }
            set { UseEncript = value; }

        }
        #endregion
        #endregion

        #region 构造函数
        /// <summary>
        /// OleDB数据库操作构造函数
        /// </summary>
        /// <param name="IniFilePath">初始化文件路径</param>
        /// <param name="Section">配置段名</param>
        public OleDB(string IniFilePath, string Section)
        {
            // Clears the strings first; the ReadString calls below then replace each one.
            InitPara();
            this.sIniFilePath = IniFilePath;
            this.sSection = Section;
            // All keys are read from the given section. Missing keys fall back to these defaults,
            // for example PORT 1521, PROTOCOL TCP, SID and UserId his, and Pooling false.
            this._HOST = PublicGlobal.ReadString(this.sIniFilePath, this.sSection, "HOST", "");
            this._Password = PublicGlobal.ReadString(this.sIniFilePath, this.sSection, "Password", "");
            this._Pooling = PublicGlobal.ReadString(this.sIniFilePath, this.sSection, "Pooling", "false");
            this._PORT = PublicGlobal.ReadString(this.sIniFilePath, this.sSection, "PORT", "1521");
            this._PROTOCOL = PublicGlobal.ReadString(this.sIniFilePath, this.sSection, "PROTOCOL", "TCP");
            this._SID = PublicGlobal.ReadString(this.sIniFilePath, this.sSection, "SID", "his");
            this._UserId = PublicGlobal.ReadString(this.sIniFilePath, this.sSection, "UserId", "his");
            // Passwords read from the ini file are therefore treated as encrypted and decrypted in
            // ConnectOle.
            this.UseEncript = true;
        }

        /// <summary>
        /// OleDB数据库操作构造函数
        /// </summary>
        public OleDB(string sHOST, string sPassword, string sPooling, string sPORT, string sPROTOCOL, string sSID, string sUserId)
        {
            // Unlike the ini constructor, no defaults are applied: a null argument stays null and
            // enters the connection string as empty text.
            InitPara();
            this._HOST = sHOST;
            this._Password = sPassword;
            this._Pooling = sPooling;
            this._PORT = sPORT;
            this._PROTOCOL = sPROTOCOL;
            this._SID = sSID;
            this._UserId = sUserId;
            // The password argument is likewise expected in encrypted form unless _UseEncript is
            // set false before connecting.
            this.UseEncript = true;
        }

        /// <summary>
        /// 初始化参数变量
        /// </summary>
        private void InitPara()
        {
            this.HOST = "";
            this.Password = "";
            this.Pooling = "";
            this.PORT = "";
            this.PROTOCOL = "";
            this.SID = "";
            this.UserId = "";
        }

        #endregion

        /// <summary>
        /// 连接Ole数据库
        /// </summary>
        public void ConnectOle()
        {
            // Only Open returns early. Closed falls straight through to building the string,
            // Broken is closed first and then rebuilt, and the three busy states throw without
            // touching the connection.
            if (OleCon.State == ConnectionState.Open)   //当前已开启
                return;
            else if(OleCon.State == ConnectionState.Broken) // 当前处理断开状态
            {
                try
                {
                    OleDisConnect();    //先断开再重连
                }
                catch (ExceptionError ee)
                {
                    throw ee;
                }
                catch (Exception ex)
                {
                    // A failure while closing a broken connection stops the reconnect with this
                    // wrapped error.
                    throw new ExceptionError("数据库关闭失败!", ex);
                }
            }
            else if(OleCon.State==ConnectionState.Connecting)
                throw new ExceptionError("数据库正在连接中,请稍候再试!");
            else if (OleCon.State == ConnectionState.Executing)
                throw new ExceptionError("数据库正在执行命令,请稍候再试!");
            else if (OleCon.State == ConnectionState.Fetching)
                throw new ExceptionError("数据库正在检索数据,请稍候再试!");

            string sConnectOle = "";
            string sConnectInfo = "";
            // Example: PROTOCOL TCP, PORT 1521 and SID his give
            // (DESCRIPTION=(ADDRESS_LIST=(ADDRESS=(PROTOCOL= TCP)(HOST= the HOST
            // value)(PORT=1521)))(CONNECT_DATA=(SERVICE_NAME = his))), passed whole as the Data
            // Source value.
            sConnectInfo = "(DESCRIPTION=(ADDRESS_LIST=(ADDRESS=(PROTOCOL= "
                    + this._PROTOCOL + ")(HOST= " + this._HOST + ")(PORT=" + this._PORT + ")))"
                    + "(CONNECT_DATA=(SERVICE_NAME = " + this._SID + ")))";
            if (this.UseEncript)     //调用加密方法
            {
                // DecryptString runs on every connect, and the stored _Password keeps the
                // encrypted text.
                string MyPassWord = PublicGlobal.DecryptString(this._Password);
                sConnectOle = "Provider=MSDAORA;Password=" + MyPassWord
                    + ";User ID=" + this._UserId + ";Data Source=" + sConnectInfo + ";Persist Security Info=True";
            }
            else    //不调用加密方法
            {

                sConnectOle = "Provider=MSDAORA;Password=" + this._Password
                    + ";User ID=" + this._UserId + ";Data Source=" + sConnectInfo + ";Persist Security Info=True";
            }
            OleCon.ConnectionString = sConnectOle;
            try
            {
                OleCon.Open();
            }
            catch (ExceptionError ee)
            {
                throw ee;
            }
            catch (Exception ex)
            {
                // The host is added to the logged message, so a failed connect names the server it
                // tried.
                ExceptionError ee = new ExceptionError("连接数据库失败_OleDB - " + this._HOST, ex);
                throw ee;
            }
        }

        /// <summary>
        /// 断开Ole数据库连接
        /// </summary>
        public void OleDisConnect()
        {
            try
            {
                // Returning on Closed makes repeated disconnects harmless and lets ConnectOle
                // close a Broken connection before reconnecting.
                if (OleCon.State == ConnectionState.Closed)	//关闭则退出
                    return;
                OleCon.Close();
            }
            catch (ExceptionError ee)
            {
                throw ee;
            }
            catch (Exception ex)
            {
                ExceptionError ee = new ExceptionError("数据库断开失败", ex);
                throw ee;
            }
        }

        #region 事务处理
        /// <summary>
        /// 开启HIS事务
        /// </summary>
        public void BeginOleTrans()
        {
            // Opens the connection on demand, so a transaction can be started before any query.
            // The isolation-level overload below has no such step and needs an open connection.
            if (StatusHis == ConnectionState.Closed
                || StatusHis == ConnectionState.Broken)
                ConnectOle();
            try
            {
                OleTrans = OleCon.BeginTransaction();
            }
            catch (ExceptionError ee)
            {
                throw ee;
            }
            catch (Exception ex)
            {
                ExceptionError ee = new ExceptionError("事务开启失败", ex);
                throw ee;
            }
            // Set only after BeginTransaction succeeds, so a failed start leaves the previous
            // status unchanged.
            TransStatus = OleTransStatus.Begin;
        }

        /// <summary>
        /// 开启OleDB事务 并指定事务隔离级别
        /// </summary>
        /// <param name="isolationLevel">指定隔离级别</param>
        public void BeginOleTrans(IsolationLevel isolationLevel)
        {
            try
            {
                OleTrans = OleCon.BeginTransaction(isolationLevel);
            }
            catch (ExceptionError ee)
            {
                throw ee;
            }
            catch (Exception ex)
            {
                ExceptionError ee = new ExceptionError("事务开启失败", ex);
                throw ee;
            }
            TransStatus = OleTransStatus.Begin;
        }

        /// <summary>
        ///提交OleDB事务
        /// </summary>
        public void CommitOleTrans()
        {
            try
            {
                // When no transaction was started, OleTrans is null; the resulting error is raised
                // inside the try and wrapped like any other.
                OleTrans.Commit();
            }
            catch (ExceptionError ee)
            {
                throw ee;
            }
            catch (Exception ex)
            {
                ExceptionError ee = new ExceptionError("事务提交失败", ex);
                throw ee;
            }
            // Once the status leaves Begin, the Execute methods stop assigning OleTrans to the
            // shared command.
            TransStatus = OleTransStatus.Commit;
        }

        /// <summary>
        /// 回滚OleDB事务
        /// </summary>
        public void RollbackOleTrans()
        {
            try
            {
                OleTrans.Rollback();
            }
            catch (ExceptionError ee)
            {
                throw ee;
            }
            catch (Exception ex)
            {
                ExceptionError ee = new ExceptionError("事务回滚失败", ex);
                throw ee;
            }
            // As with commit, a failure throws before this line and leaves TransStatus at Begin.
            TransStatus = OleTransStatus.Rollback;
        }
        #endregion

        /// <summary>
        /// 执行Ole查询命令
        /// </summary>
        /// <param name="cmdOle"></param>
        /// <returns></returns>
        public DataSet ExecuteSelectCmd(string cmdOle)
        {
            // Opens on demand, so the first query on a new object also connects.
            if (StatusHis == ConnectionState.Closed
               || StatusHis == ConnectionState.Broken)
                ConnectOle();
            OleCmd.Connection = OleCon;
            OleCmd.CommandText = cmdOle;
            OleCmd.CommandType = CommandType.Text;
            // Clearing removes the parameter left by Set_Client_Info, which would otherwise be
            // sent with this text command.
            OleCmd.Parameters.Clear();
            if (TransStatus == OleTransStatus.Begin)
                OleCmd.Transaction = OleTrans;
            // The adapter runs the shared command, and Fill adds one DataTable per result set, so
            // a single select lands in ds.Tables[0].
            OleDbDataAdapter oleda = new OleDbDataAdapter(OleCmd);
            DataSet ds = new DataSet();
            ds.Clear();
            try
            {
                oleda.Fill(ds);
            }
            catch (ExceptionError ee)
            {
                throw ee;
            }
            catch (Exception ex)
            {
                // The failing SQL text is put into the message and therefore into the log.
                ExceptionError ee = new ExceptionError("执行查询失败(" + cmdOle + ")", ex);
                throw ee;
            }
            return ds;
        }

        /// <summary>
        ///  执行Ole命令
        /// </summary>
        /// <param name="cmdOle"></param>
        public int ExecuteUpdateDataCmd(string cmdOle)
        {
            if (StatusHis == ConnectionState.Closed
                || StatusHis == ConnectionState.Broken)
                ConnectOle();
            OleCmd.CommandText = cmdOle;
            OleCmd.Connection = OleCon;
            if (TransStatus == OleTransStatus.Begin)
                OleCmd.Transaction = OleTrans;
            OleCmd.CommandType = CommandType.Text;
            OleCmd.Parameters.Clear();

            try
            {
                // Returns the affected-row count that the provider reports for the statement.
                return OleCmd.ExecuteNonQuery();
            }
            catch (ExceptionError ee)
            {
                throw ee;
            }
            catch (Exception ex)
            {
                ExceptionError ee = new ExceptionError("执行命令失败(" + cmdOle + ")", ex);
                throw ee;
            }
        }

        /// <summary>
        /// 设置HIS客户标识信息
        /// </summary>
        /// <param name="ClientUser">客户机户名</param>
        public void Set_Client_Info(string ClientUser)
        {
            if (StatusHis == ConnectionState.Closed
                || StatusHis == ConnectionState.Broken)
                ConnectOle();
            // Runs the Oracle procedure with CommandType StoredProcedure on the shared command.
            // The other methods set CommandType back to Text and clear the parameters before they run.
            OleCmd.CommandText = "sys.dbms_application_info.set_client_info";
            OleCmd.Connection = OleCon;
            OleCmd.CommandType = CommandType.StoredProcedure;
            if (TransStatus == OleTransStatus.Begin)
                OleCmd.Transaction = OleTrans;
            // OleDb passes parameters by position, so this single value fills the procedure's
            // first argument.
            OleDbParameter paraClientInfo = new OleDbParameter();
            paraClientInfo.Value = ClientUser;
            paraClientInfo.OleDbType = OleDbType.VarChar;
            paraClientInfo.Direction = ParameterDirection.Input;
            paraClientInfo.ParameterName = "CLIENT_INFO";

            OleCmd.Parameters.Clear();
            OleCmd.Parameters.Add(paraClientInfo);

            try
            {
                OleCmd.ExecuteNonQuery();
            }
            catch (ExceptionError ee)
            {
                throw ee;
            }
            catch (Exception ex)
            {
                ExceptionError ee = new ExceptionError("执行命令失败(" + OleCmd.CommandText, ex);
                throw ee;
            }
        }

        /// <summary>
        /// 保存数据记录集
        /// </summary>
        /// <param name="data">数据集</param>
        /// <param name="sSql">Sql语句</param>
        public int HIS_SaveData(DataTable data, string sSql)
        {
            // Unlike the other command methods, this one does not call ConnectOle. sSql must be a
            // select over the one table to update, because the command builder derives the update
            // statement from it.
            OleCmd.CommandText = sSql;
            OleCmd.Connection = OleCon;
            OleCmd.CommandType = CommandType.Text;
            OleCmd.Parameters.Clear();
            if (TransStatus == OleTransStatus.Begin)
                OleCmd.Transaction = OleTrans;
            OleDbDataAdapter da = new OleDbDataAdapter(OleCmd);
            OleDbCommandBuilder odcb = new OleDbCommandBuilder(da);
            // GetUpdateCommand returns a separate command object, so the transaction is set on it
            // again; setting it on OleCmd alone would not reach it.
            da.UpdateCommand = odcb.GetUpdateCommand();
            if (TransStatus == OleTransStatus.Begin)
                da.UpdateCommand.Transaction = OleTrans;
            int iRow = 0;
            try
            {
                // Update sends each modified row of data through the update command and returns
                // how many rows it changed.
                iRow = da.Update(data);
            }
            catch (ExceptionError ee)
            {
                throw ee;
            }
            catch (Exception ex)
            {
                ExceptionError ee = new ExceptionError("更新数据失败", ex);
                throw ee;
            }
            return iRow;
        }

        /// <summary>
        /// 返回OleDB库指定格式数据库时间
        /// </summary>
        /// <param name="sFormat"> 输出格式 如： “YYYY-MM-DD HH:mm:ss”	</param>
        /// <returns></returns>
        public String GetSysDate(string sFormat)
        {
            string dbTime = "-1";
            // Single quotes in the format are doubled so it stays inside the SQL literal, and a
            // null format becomes an empty one. Example: YYYY-MM-DD yields select
            // to_char(sysdate,'YYYY-MM-DD') sDate from dual.
            DataSet ds = ExecuteSelectCmd("select to_char(sysdate,'" + (sFormat == null ? "" : sFormat.Replace("'", "''")) + "') sDate from dual");
            if (ds != null)
            {
                if (ds.Tables.Count > 0)
                    dbTime = ds.Tables[0].Rows[0]["sDate"].ToString();
            }
            // The result stays -1 only when the query returns no table; otherwise it is the sDate
            // column of the first row.
            return dbTime;
        }

        /// <summary>
        /// 返回Ole库数据库时间
        /// </summary>
        /// <returns></returns>
        public DateTime GetSysDate()
        {
            // HH24 gives a 24-hour time, and Convert.ToDateTime parses the returned text with the
            // current culture.
            return System.Convert.ToDateTime(GetSysDate("YYYY-MM-DD HH24:MI:SS"));
        }
    }
}
