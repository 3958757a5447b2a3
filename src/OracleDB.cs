/*
 * Wraps one Oracle connection and one transaction holder. Connection settings come from an ini
 * section or from constructor arguments, and each ConnectOracle call copies them into the
 * SysFrame.DB.Oracle object. Most command methods first reconnect when the state is Broken or
 * Closed, then build a command on _OracleConn and attach the transaction BeginOracleTrans last
 * stored, so work between begin and commit or rollback shares it. An ExceptionError is rethrown as
 * it is; any other exception is wrapped in a new ExceptionError with a Chinese message. Procedure
 * calls take ProceduceParaType arrays, and output values are written back into the array.
 */
using System;
using System.Data;
using System.Data.OracleClient;
using SysFrame.DB;

namespace SysFrame
{
    /// <summary>
    /// 数据库操作类
    /// </summary>
    public class OracleDB
    {
        #region 对外提供的常量
        /// <summary>
        /// 数字
        /// </summary>
        public const string Number = "NUMBER";

        /// <summary>
        /// 可变长字符串
        /// </summary>
        public const string Varchar2 = "VARCHAR2";

        /// <summary>
        /// 固定长字符串
        /// </summary>
        public const string Char = "CHAR";

        /// <summary>
        /// 日期型
        /// </summary>
        public const string Date = "DATE";

        /// <summary>
        /// 大文本
        /// </summary>
        public const string Clob = "CLOB";

        /// <summary>
        /// 进
        /// </summary>
        public const string In = "IN";

        /// <summary>
        /// 出
        /// </summary>
        public const string Out = "OUT";

        /// <summary>
        /// 输入输出
        /// </summary>
        public const string InOut = "IN/OUT";

        /// <summary>
        /// 返回值
        /// </summary>
        public const string ReturnValue = "RetrunValue";
        #endregion


        #region 成员变量
        /// <summary>
        /// Holds the live connection and its state; every command method reads the connection
        /// through _OracleConn and the state through StatusHis, both of which come from this
        /// object.
        /// </summary>
        private SysFrame.DB.Oracle OracleConn = new SysFrame.DB.Oracle();
        /// <summary>
        /// Holds the transaction started by BeginOracleTrans; _OracleTrans hands it to every
        /// command built in this class except the one in HIS_SaveData.
        /// </summary>
        private SysFrame.DB.OracleTrans OracleTrans = new SysFrame.DB.OracleTrans();
        private string sIniFilePath = "";
        private string sSection = "";
        /// <summary>
        /// Returned by CurrentStaffCode until a Set_Client_Info call succeeds and replaces it.
        /// </summary>
        private string sCurrentStaffCode = "000HIS";
        #endregion

        #region 属性定义
        /// <summary>
        /// Exposes the provider connection held inside OracleConn, so code outside this class can
        /// build its own commands on the same session.
        /// </summary>
        public OracleConnection _OracleConn
        {
            get
            {
                return OracleConn._OraCon;
            }
        }

        public string CurrentStaffCode
        {
            get
            {
                return sCurrentStaffCode;
            }
        }

        private string HOST = "";
        public string _HOST
        {
            get
            {
                return HOST;
            }
            set
            {
                HOST = value;
            }
        }

        private string Password = "";
        public string _Password
        {
            get
            {
                return Password;
            }
            set
            {
                Password = value;
            }
        }

        private string Pooling = "";
        public string _Pooling
        {
            get
            {
                return Pooling;
            }
            set
            {
                Pooling = value;
            }
        }

        private string PORT = "";
        public string _PORT
        {
            get
            {
                return PORT;
            }
            set
            {
                PORT = value;
            }
        }

        private string PROTOCOL = "";
        public string _PROTOCOL
        {
            get
            {
                return PROTOCOL;
            }
            set
            {
                PROTOCOL = value;
            }
        }

        private string PORT2 = "";
        public string _PORT2
        {
            get
            {
                return PORT2;
            }
            set
            {
                PORT2 = value;
            }
        }
        private string PROTOCOL2 = "";
        public string _PROTOCOL2
        {
            get
            {
                return PROTOCOL2;
            }
            set
            {
                PROTOCOL2 = value;
            }
        }

        private string HOST2 = "";
        public string _HOST2
        {
            get
            {
                return HOST2;
            }
            set
            {
                HOST2 = value;
            }
        }

        private string SID = "";
        public string _SID
        {
            get
            {
                return SID;
            }
            set
            {
                SID = value;
            }
        }

        private string UserId = "";
        public string _UserId
        {
            get
            {
                return UserId;
            }
            set
            {
                UserId = value;
            }
        }

        /// <summary>
        /// Forwarded straight to OracleConn instead of being copied in ConnectOracle like the other
        /// settings, so it takes effect on OracleConn as soon as it is set.
        /// </summary>
        public bool _UseEncript
        {
            get
            {
                return OracleConn._UseEncript;
            }
            set
            {
                OracleConn._UseEncript = value;
            }
        }

        
        #endregion

        #region 共有函数

        /// <summary>
        /// 带参构造函数
        /// </summary>
        /// <param name="IniFilePath">配置文件</param>
        /// <param name="Section">配置文件Section</param>
        public OracleDB(string IniFilePath, string Section)
        {
            // Resets every setting before the ini values are read, so a key missing from the
            // section yields the default given to ReadString below.
            InitPara();
            this.sIniFilePath = IniFilePath;
            this.sSection = Section;

            // HOST, Password, SID and UserId default to empty, Pooling to "false", PORT to "1521"
            // and PROTOCOL to "TCP" when the key is absent from the section.
            this._HOST = PublicGlobal.ReadString(this.sIniFilePath, Section, "HOST", "");
            this._Password = PublicGlobal.ReadString(this.sIniFilePath, Section, "Password", "");
            this._Pooling = PublicGlobal.ReadString(this.sIniFilePath, Section, "Pooling", "false");
            this._PORT = PublicGlobal.ReadString(this.sIniFilePath, Section, "PORT", "1521");
            this._PROTOCOL = PublicGlobal.ReadString(this.sIniFilePath, Section, "PROTOCOL", "TCP");
            this._SID = PublicGlobal.ReadString(this.sIniFilePath, Section, "SID", "");
            this._UserId = PublicGlobal.ReadString(this.sIniFilePath, Section, "UserId", "");

            // With HOST2 set, ConnectOracle connects through the load-balanced form over both
            // addresses.
            this._HOST2 = PublicGlobal.ReadString(this.sIniFilePath, Section, "HOST2", "");
            // PORT2 and PROTOCOL2 receive their defaults even when HOST2 is empty; they only
            // matter once HOST2 turns on balanced mode in ConnectOracle.
            this._PORT2 = PublicGlobal.ReadString(this.sIniFilePath, Section, "PORT2", "1521");
            this._PROTOCOL2 = PublicGlobal.ReadString(this.sIniFilePath, Section, "PROTOCOL2", "TCP");
        }

        /// <summary>
        /// 带参构造函数
        /// </summary>
        public OracleDB(string sHOST, string sPassword, string sPooling, string sPORT, string sPROTOCOL, string sSID, string sUserId, string sHOST2,  string sPORT2, string sPROTOCOL2)
        {
            // This constructor leaves sIniFilePath and sSection empty, so the section part of the
            // connect-failure message is empty for instances built this way.
            InitPara();

            this._HOST = sHOST;
            this._Password = sPassword;
            this._Pooling = sPooling;
            this._PORT = sPORT;
            this._PROTOCOL = sPROTOCOL;
            this._SID = sSID;
            this._UserId = sUserId;
            this._HOST2 = sHOST2;
            this._PORT2 = sPORT2;
            this._PROTOCOL2 = sPROTOCOL2;
        }

        /// <summary>
        /// 初始化参数
        /// </summary>

        private void InitPara()
        {
            // Sets the ten connection settings to empty; both constructors then overwrite every
            // one of them.
            this.HOST = "";
            this.Password = "";
            this.Pooling = "";
            this.PORT = "";
            this.PROTOCOL = "";
            this.SID = "";
            this.UserId = "";
            this._HOST2 = "";
            this._PROTOCOL2 = "";
            this._PORT2 = "";
        }
        /// <summary>
        /// 连接数据库
        /// </summary>
        public void ConnectOracle()
        {
            //如果连接是打开状态则直接使用否则连接数据库,读取表信息			
            if (OracleConn.ConnStatus == ConnectionState.Open)
            {
                return;
            }

            // Closed falls through to the connect step. Broken is closed first and then
            // reconnected. Connecting, Executing and Fetching throw at once instead of waiting.
            switch (OracleConn.ConnStatus)
            {
                case ConnectionState.Broken:
                    try
                    {
                        // Closing a broken connection before reconnecting lets OracleConn.Connect
                        // start from a closed state; a failure to close stops the reconnect and is
                        // reported as the close error.
                        OracleDisConnect();
                    }
                    catch (ExceptionError e)
                    {
                        throw e;
                    }
                    catch (Exception e)
                    {
                        throw new ExceptionError("数据库关闭失败!", e);
                    }
                    break;
                case ConnectionState.Connecting:
                    throw new ExceptionError("数据库正在连接中,请稍候再试!");
                case ConnectionState.Executing:
                    throw new ExceptionError("数据库正在执行命令,请稍候再试!");
                case ConnectionState.Fetching:
                    throw new ExceptionError("数据库正在检索数据,请稍候再试!");
            }
            
            // The settings are copied on every connect, so changes made through the public
            // properties after construction apply at the next reconnect.
            OracleConn._HOST = this._HOST;
            OracleConn._Password = this._Password;
            OracleConn._Pooling = this._Pooling;
            OracleConn._PORT = this._PORT;
            OracleConn._PROTOCOL = this._PROTOCOL;
            OracleConn._SID = this._SID;
            OracleConn._UserId = this._UserId;
            OracleConn._HOST2 = this._HOST2;
            OracleConn._PORT2 = this._PORT2;
            OracleConn._PROTOCOL2 = this._PROTOCOL2;
            // Balanced mode is recalculated on every connect: a non-empty HOST2 turns it on, and
            // an empty or null one turns it off.
            OracleConn._UseBlance = !string.IsNullOrEmpty(this._HOST2);
            try
            {
                OracleConn.Connect();
            }
            catch (ExceptionError e)
            {
                //库连接失败
                throw e;
            }
            catch (Exception e)
            {
                //库连接失败
                ExceptionError v_Exception = new ExceptionError("连接数据库失败_OracleDB - " + this._HOST+" - "+sSection, e);
                // The message includes the host and the ini section name so the failing target can
                // be identified; any password is not included.
                throw v_Exception;
            }
        }

        /// <summary>
        /// 数据库断开
        /// </summary>
        public void OracleDisConnect()
        {
            try
            {
                // Returns quietly when already closed, so callers such as ConnectOracle may call
                // this in any state.
                if (OracleConn.ConnStatus == ConnectionState.Closed) { return; }
                OracleConn.DisConnect();
            }
            catch (ExceptionError e)
            {
                throw e;
            }
            catch (Exception e)
            {
                //库断开失败
                ExceptionError v_Exception = new ExceptionError("数据库断开失败", e);
                throw v_Exception;
            }
        }

        /// <summary>
        /// 返回当前Oracle的状态
        /// </summary>
        public ConnectionState StatusHis
        {
            get
            {
                return OracleConn.ConnStatus;
            }
        }

        /// <summary>
        /// 开启事务
        /// </summary>
        public void BeginOracleTrans()
        {
            //如果oracle断开需要重连数据库
            if (StatusHis == ConnectionState.Broken || StatusHis == ConnectionState.Closed)
            {
                ConnectOracle();
            }
            try
            {
                // Reconnects first if needed, so a transaction can be opened right after a broken
                // connection. The transaction stored here is attached to each later command until
                // it is replaced by the next BeginOracleTrans.
                OracleTrans._Trans = OracleConn.BeginTrans();
            }
            catch (ExceptionError e)
            {
                throw e;
            }
            catch (Exception e)
            {
                ExceptionError v_Exception = new ExceptionError("事务开启失败", e);
                throw v_Exception;
            }
        }

        /// <summary>
        /// 开启事务
        /// </summary>
        /// <param name="isolationLevel"></param>
        public void BeginOracleTrans(IsolationLevel isolationLevel)
        {
            try
            {
                // Unlike the overload without arguments, this one does not check StatusHis or
                // reconnect before beginning the transaction.
                OracleTrans._Trans = OracleConn.BeginTrans(isolationLevel);
            }
            catch (ExceptionError e)
            {
                throw e;
            }
            catch (Exception e)
            {
                ExceptionError v_Exception = new ExceptionError("事务开启失败", e);
                throw v_Exception;
            }
        }

        /// <summary>
        /// 事务提交
        /// </summary>
        public void CommitOracleTrans()
        {
            try
            {
                // Commit and rollback both act on the transaction held by OracleTrans; what
                // happens to _Trans afterwards is decided in OracleTrans.
                OracleTrans.CommitTrans();
            }
            catch (ExceptionError e)
            {
                throw e;
            }
            catch (Exception e)
            {
                ExceptionError v_Exception = new ExceptionError("事务提交失败", e);
                throw v_Exception;
            }
        }

        /// <summary>
        /// 事务回滚
        /// </summary>
        public void RollbackOracleTrans()
        {
            try
            {
                OracleTrans.RollbackTrans();
            }
            catch (ExceptionError e)
            {
                throw e;
            }
            catch (Exception e)
            {
                ExceptionError v_Exception = new ExceptionError("事务回滚失败", e);
                throw v_Exception;
            }
        }

        /// <summary>
        /// 获得当前事务的状态
        /// </summary>
        public OracleTransaction _OracleTrans
        {
            get
            {
                return OracleTrans._Trans;
            }
        }

        /// <summary>
        /// 获得当前事务的级别
        /// </summary>
        public IsolationLevel GetOracleTransIsolationLevel()
        {
            // Reads the level from OracleTrans, which reflects the transaction it currently holds.
            return OracleTrans.IsolationLevelTrans;
        }

        /// <summary>
        /// 执行sql查询命令
        /// </summary>
        /// <param name="cmdOracle">查询语句</param>
        /// <returns>数据集</returns>
        public DataSet ExecuteSelectCmd(string cmdOracle)
        {
            //如果oracle断开需要重连数据库
            if (StatusHis == ConnectionState.Broken || StatusHis == ConnectionState.Closed)
            {
                ConnectOracle();
            }

            // The command runs on the shared connection and joins the current transaction, so
            // uncommitted changes made in this session are visible to the query.
            OracleDataAdapter adp = new OracleDataAdapter();
            OracleCommand cmd = new OracleCommand();
            cmd.Connection = _OracleConn;
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = cmdOracle;
            cmd.Transaction = _OracleTrans;

            DataSet ds = new DataSet();
            adp.SelectCommand = cmd;
            ds.Clear();

            try
            {
                // Fill opens no connection of its own here because the connection was opened
                // above; the rows land in a new, unnamed DataSet table.
                adp.Fill(ds);
            }
            catch (ExceptionError e)
            {
                throw e;
            }
            catch (Exception e)
            {
                // The SQL text is put into the message, so a failed statement can be seen in the
                // error without extra logging.
                ExceptionError v_Exception = new ExceptionError("执行查询失败(" + cmdOracle + ")", e);
                throw v_Exception;
            }
            finally
            {
                cmd.Dispose();
                adp.Dispose();
            }

            return ds;
        }

        /// <summary>
        /// 执行其他命令(insert into...， delete from...)
        /// </summary>
        /// <param name="cmdOracle">命令语句</param>
        /// <returns>影响的行数</returns>
        public int ExecuteUpdateDataCmd(string cmdOracle)
        {
            //如果oracle断开需要重连数据库
            if (StatusHis == ConnectionState.Broken || StatusHis == ConnectionState.Closed)
            {
                ConnectOracle();
            }

            OracleCommand cmd = new OracleCommand();
            cmd.Connection = _OracleConn;
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = cmdOracle;
            cmd.Transaction = _OracleTrans;            

            try
            {
                // Returns the row count reported by ExecuteNonQuery; the command is disposed in
                // finally whether it succeeds or fails.
                return cmd.ExecuteNonQuery();
            }
            catch (ExceptionError e)
            {
                throw e;
            }
            catch (Exception e)
            {
                ExceptionError v_Exception = new ExceptionError("执行命令失败(" + cmdOracle + ")", e);
                throw v_Exception;
            }
            finally
            {
                cmd.Dispose();
            }
        }

        /// <summary>
        /// 设置client_info信息，用于设置当前工号
        /// </summary>
        /// <param name="ClientUser">当前工号</param>
        public void Set_Client_Info(string ClientUser)
        {
            //如果oracle断开需要重连数据库
            if (StatusHis == ConnectionState.Broken || StatusHis == ConnectionState.Closed)
            {
                ConnectOracle();
            }

            OracleDataAdapter adp = new OracleDataAdapter();
            OracleCommand cmd = new OracleCommand();
            cmd.Connection = _OracleConn;
            cmd.CommandType = CommandType.StoredProcedure;
            // Runs the standard DBMS_APPLICATION_INFO.SET_CLIENT_INFO procedure, which sets the
            // client-info value of this database session to the given code.
            cmd.CommandText = "sys.dbms_application_info.set_client_info";
            cmd.Transaction = _OracleTrans;
            OracleParameter InParam = new OracleParameter();
            InParam.Value = ClientUser;
            InParam.OracleType = OracleType.VarChar;
            InParam.Direction = ParameterDirection.Input;
            InParam.ParameterName = "CLIENT_INFO";
            cmd.Parameters.Add(InParam);

            try
            {
                cmd.ExecuteNonQuery();
            }
            catch (ExceptionError e)
            {
                throw e;
            }
            catch (Exception e)
            {
                ExceptionError v_Exception = new ExceptionError("执行命令失败(" + cmd.CommandText + ")", e);
                throw v_Exception;
            }

            // Updated only after the call succeeds, so a failed call leaves CurrentStaffCode at
            // its previous value.
            sCurrentStaffCode = ClientUser;
        }

        /// <summary>
        /// 执行His更新语句(非过程)
        /// </summary>
        /// <param name="data">数据集</param>
        /// <param name="sSql">sql语句:Select * From senders</param>
        /// <returns>受影响行数</returns>
        public int HIS_SaveData(DataTable data, string sSql)
        {
            OracleCommand cmd = new OracleCommand(sSql, _OracleConn);
            OracleDataAdapter dapt = new OracleDataAdapter();
            dapt.SelectCommand = cmd;
            // The command builder derives the update statement from sSql, so sSql must select a
            // single table together with its key columns; the update runs on the shared connection
            // with no reconnect step and no transaction attached.
            OracleCommandBuilder bldr = new OracleCommandBuilder(dapt);
            dapt.UpdateCommand = bldr.GetUpdateCommand();
            int i = 0;
            try
            {
                // Update sends the changed rows of data and returns the number of rows it reports
                // as updated.
                i = dapt.Update(data);
            }
            catch (ExceptionError e)
            {
                throw e;
            }
            catch (Exception e)
            {
                ExceptionError v_Exception = new ExceptionError("更新数据失败", e);
                throw v_Exception;
            }
            return i;
        }

        /// <summary>
        /// 转义sql字符串中的单引号
        /// </summary>
        private static string QuoteSql(string sValue)
        {
            // Doubles each single quote so the value stays inside a SQL string literal; for
            // example O'Neil becomes O''Neil. Null gives an empty string.
            return sValue == null ? "" : sValue.Replace("'", "''");
        }

        /// <summary>
        /// 获取数据库当前系统时间
        /// </summary>
        /// <param name="sFormat">时间格式</param>
        /// <returns>时间字符串</returns>
        public string GetSysDate(string sFormat)
        {
            string sResult = "-1";

            // The format is put into to_char as a quoted literal and the result is read from the
            // sDate column of the single row that the dual table returns.
            DataSet ds = this.ExecuteSelectCmd("select to_char(sysdate,'" + QuoteSql(sFormat) + "') sDate from dual");
            if (ds != null)
            {
                // "-1" is returned when the DataSet has no table; otherwise the first row's sDate
                // value is returned as text.
                if (ds.Tables.Count != 0)
                {
                    sResult = ds.Tables[0].Rows[0]["sDate"].ToString();
                }
            }
            return sResult;
        }

        /// <summary>
        /// 获取数据库当前系统时间
        /// </summary>
        public DateTime GetSysDate()
        {
            // The fixed format produces text like YYYY-MM-DD HH24:MI:SS, which Convert.ToDateTime
            // then parses into a DateTime.
            return Convert.ToDateTime(GetSysDate("YYYY-MM-DD HH24:MI:SS"));
        }



        #endregion


        #region 执行过程专用

        /// <summary>
        /// 过程定义参数类型
        /// </summary>
        public struct ProceduceParaType
        {
            /// <summary>
            /// 过程参数
            /// </summary>
            public object OBJ;

            /// <summary>
            /// 数据类型
            /// </summary>
            public string DataType;

            /// <summary>
            /// 参数输入类型(IN,OUT,IN/OUT)
            /// </summary>
            public string InOut;

            /// <summary>
            /// 参数名
            /// </summary>
            public string ParameterName;

            /// <summary>
            /// 字符串，中文则*2
            /// </summary>
            public int Size;
        }

        /// <summary>
        /// 执行过程
        /// </summary>
        /// <param name="sProFullName">过程全称(如Pk_test.proc_test)</param>
        /// <param name="para">过程类型的数组</param>
        public void ExecuteProcedure(string sProFullName, ref ProceduceParaType[] para)
        {
            //如果oracle断开需要重连数据库
            if (StatusHis == ConnectionState.Broken || StatusHis == ConnectionState.Closed)
            {
                ConnectOracle();
            }

            int i;

            OracleCommand cmd = new OracleCommand();
            cmd.Connection = _OracleConn;
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Transaction = _OracleTrans;            
            cmd.CommandText = sProFullName;
            cmd.Parameters.Clear();

            // One provider parameter is built per array element in array order. Each binds by
            // ParameterName, so the names must match the procedure's parameters, and Size is
            // passed on exactly as the caller set it.
            OracleParameter[] Parameter = new OracleParameter[para.Length];

            for (i = 0; i < para.Length; i++)
            {
                Parameter[i] = new OracleParameter();
                Parameter[i].ParameterName = para[i].ParameterName;

                // An InOut code outside the four constants becomes an Output parameter.
                switch (para[i].InOut)
                {
                    case SysFrame.OracleDB.In:
                        Parameter[i].Direction = ParameterDirection.Input;
                        break;
                    case SysFrame.OracleDB.Out:
                        Parameter[i].Direction = ParameterDirection.Output;
                        break;
                    case SysFrame.OracleDB.InOut:
                        Parameter[i].Direction = ParameterDirection.InputOutput;
                        break;
                    case SysFrame.OracleDB.ReturnValue:
                        Parameter[i].Direction = ParameterDirection.ReturnValue;
                        break;
                    default:
                        Parameter[i].Direction = ParameterDirection.Output;
                        break;
                }

                // Any type code other than the four handled here, Clob included, is bound as
                // VarChar.
                switch (para[i].DataType)
                {
                    case SysFrame.OracleDB.Number:
                        Parameter[i].OracleType = OracleType.Number;
                        break;
                    case SysFrame.OracleDB.Varchar2:
                        Parameter[i].OracleType = OracleType.VarChar;
                        break;
                    case SysFrame.OracleDB.Char:
                        Parameter[i].OracleType = OracleType.Char;
                        break;
                    case SysFrame.OracleDB.Date:
                        Parameter[i].OracleType = OracleType.DateTime;
                        break;
                    default:
                        Parameter[i].OracleType = OracleType.VarChar;
                        break;
                }

                // OBJ is sent as the value even for output parameters, where the provider ignores
                // it on the way in.
                Parameter[i].Value = para[i].OBJ;
                Parameter[i].Size = para[i].Size;
                cmd.Parameters.Add(Parameter[i]);

            }

            try
            {
                cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                ExceptionError v_Exception = new ExceptionError("执行过程" + sProFullName + "过程失败！", e);
                throw v_Exception;
            }

            // Only Out, InOut and ReturnValue elements receive the values the procedure returned;
            // In elements keep what the caller passed. Because the elements are structs, they are
            // written back by index into the caller's array.
            for (i = 0; i < para.Length; i++)
            {
                if (para[i].InOut == OracleDB.Out
                    || para[i].InOut == OracleDB.InOut
                    || para[i].InOut == OracleDB.ReturnValue)
                {
                    para[i].OBJ = Parameter[i].Value;
                }
            }
            cmd.Dispose();
        }

        /// <summary>
        /// 执行HIS命令(查询出来类型)
        /// </summary>
        /// <param name="sUser">队则为空</param>
        /// <param name="sPackageName">过程包名，如无则为""</param>
        /// <param name="sProName">过程名称</param>
        /// <param name="para">参数类型引用（参数结构）</param>
        public void ExecuteProcedure(string sUser, string sPackageName, string sProName, ref ProceduceParaType[] para, ref object vReturn)
        {
            string sSql = "";
            DataSet ds;
            ExceptionError v_Exception;

            
            
            // Looks up the procedure's argument names in V_ARGUMENTS in position order. An empty
            // sUser or sPackageName drops that filter, giving four query forms; a null one counts
            // as a value here, not as empty.
            if (sPackageName == "")
            {
                if (sUser == "")
                {
                    sSql = "select distinct object_name,package_name,argument_name,data_type,in_out,POSITION from V_ARGUMENTS where object_name = '" + QuoteSql(sProName) + "' and argument_name is not null order by position";
                }
                else
                {
                    sSql = "select distinct object_name,package_name,argument_name,data_type,in_out,POSITION from V_ARGUMENTS where object_name = '" + QuoteSql(sProName) + "' and user_name = '" + QuoteSql(sUser) + "' and argument_name is not null order by position";
                }
            }
            else
            {
                if (sUser == "")
                {
                    sSql = "select distinct object_name,package_name,argument_name,data_type,in_out,POSITION from V_ARGUMENTS where object_name = '" + QuoteSql(sProName) + "' and package_name = '" + QuoteSql(sPackageName) + "' and argument_name is not null order by position";
                }
                else
                {
                    sSql = "select distinct object_name,package_name,argument_name,data_type,in_out,POSITION from V_ARGUMENTS where object_name = '" + QuoteSql(sProName) + "' and user_name = '" + QuoteSql(sUser) + "' and package_name = '" + QuoteSql(sPackageName) + "' and argument_name is not null order by position";
                }
            }

            // Each row of the result supplies the name of one parameter. Row i is paired with
            // para[i], so the caller's array must follow the procedure's argument positions.
            ds = ExecuteSelectCmd(sSql);
            if (ds == null)
            {
                v_Exception = new ExceptionError("查找过程名称失败,语句为:" + sSql);
                throw v_Exception;
            }

            //如果oracle断开需要重连数据库
            if (StatusHis == ConnectionState.Broken || StatusHis == ConnectionState.Closed)
            {
                ConnectOracle();
            }

            int i;

            OracleCommand cmd = new OracleCommand();
            cmd.Connection = _OracleConn;
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Transaction = _OracleTrans;
            // The call name is made from the parts that are present; for example sUser "" with
            // sPackageName "PK_A" and sProName "P_B" gives "PK_A.P_B".
            if (string.IsNullOrEmpty(sPackageName))
            {
                if (string.IsNullOrEmpty(sUser))
                {
                    cmd.CommandText = sProName;
                }
                else
                {
                    cmd.CommandText =  sUser + "." + sProName;
                }
            }
            else
            {
                if (string.IsNullOrEmpty(sUser))
                {
                    cmd.CommandText = sPackageName + "." + sProName;
                }
                else
                {
                    cmd.CommandText = sUser + "." + sPackageName + "." + sProName;
                }

            }
            // The number of parameters is the number of looked-up arguments, not para.Length.
            OracleParameter[] Parameter = new OracleParameter[ds.Tables[0].Rows.Count];
            cmd.Parameters.Clear();

            for (i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                Parameter[i] = new OracleParameter();
                Parameter[i].ParameterName = ds.Tables[0].Rows[i]["ARGUMENT_NAME"].ToString();

                // Direction and type come from the caller's array, not from the looked-up in_out
                // and data_type columns; the return value gets its own parameter below.
                switch (para[i].InOut)
                {
                    case In:
                        Parameter[i].Direction = ParameterDirection.Input;
                        break;
                    case Out:
                        Parameter[i].Direction = ParameterDirection.Output;
                        break;
                    case InOut:
                        Parameter[i].Direction = ParameterDirection.InputOutput;
                        break;
                    default:
                        Parameter[i].Direction = ParameterDirection.Output;
                        break;
                }

                switch (para[i].DataType)
                {
                    case Number:
                        Parameter[i].OracleType = OracleType.Number;
                        break;
                    case Varchar2:
                        Parameter[i].OracleType = OracleType.VarChar;
                        break;
                    case Char:
                        Parameter[i].OracleType = OracleType.Char;
                        break;
                    case Date:
                        Parameter[i].OracleType = OracleType.DateTime;
                        break;
                    default:
                        Parameter[i].OracleType = OracleType.VarChar;
                        break;
                }

                Parameter[i].Value = para[i].OBJ;
                // Size is the byte length of the value with a floor of 100, e.g. a 30-byte value
                // gets 100 and a 250-byte one gets 250; a null OBJ counts as empty.
                int len = PublicGlobal.GetStringByte(Convert.ToString(para[i].OBJ));
                if (len <= 100) len = 100;
                Parameter[i].Size = len;
                cmd.Parameters.Add(Parameter[i]);
            }
            // The unnamed return parameter is added after the named ones with a size of 100; its
            // value goes to vReturn once the call succeeds.
            OracleParameter ReturnParameter = new OracleParameter();
            ReturnParameter.Direction = ParameterDirection.ReturnValue;
            ReturnParameter.Size = 100;
            cmd.Parameters.Add(ReturnParameter);

            try
            {
                cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                cmd.Dispose();
                v_Exception = new ExceptionError("执行过程" + sPackageName + "." + sProName + "过程失败！", e);
                throw v_Exception;
            }

            // Copies back only Out and InOut values; a ReturnValue code in para is bound as Output
            // above and is not copied here, since the function result arrives through vReturn.
            for (i = 0; i < para.Length; i++)
            {
                if (para[i].InOut == OracleDB.Out || para[i].InOut == OracleDB.InOut)
                {
                    para[i].OBJ = Parameter[i].Value;
                }
            }
            vReturn = ReturnParameter.Value;
            cmd.Parameters.Clear();
            cmd.Dispose();
        }

        #endregion
    }
}
