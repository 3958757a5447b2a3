/*
 * Builds an Oracle connection string from the host, port, protocol, service and login settings in
 * its properties, then opens, closes and starts transactions on one OracleConnection created in
 * the constructor. Connect first calls SetConnection, which picks one of four string layouts from
 * the encryption and load-balance flags, and then opens the connection. BeginTrans hands the
 * transaction to the caller, who keeps using _OraCon for commands. Client errors while opening,
 * closing or starting a transaction are wrapped in an ExceptionError, whose constructor writes
 * them to the error log.
 */
using System;
using System.Data;
using System.Data.OracleClient;

namespace SysFrame.DB
{
    /// <summary>
    /// Oracle数据库操作类
    /// </summary>
    public class Oracle
    {
        /// <summary>
        /// HOST IP 地址
        /// </summary>
        public string _HOST
        {
            // Used as the host of the first ADDRESS in both layouts; _HOST2, _PORT2 and _PROTOCOL2
            // are read only when _UseBlance is true.
            get { return HOST; }
            set { HOST = value; }
        }

        /// <summary>
        /// HOST2 IP 地址
        /// </summary>
        public string _HOST2
        {
            get { return HOST2; }
            set { HOST2 = value; }
        }

        /// <summary>
        /// PORT 端口
        /// </summary>
        public string _PORT
        {
            get { return PORT; }
            set { PORT = value; }
        }

        /// <summary>
        /// PORT2 端口
        /// </summary>
        public string _PORT2
        {
            get { return PORT2; }
            set { PORT2 = value; }
        }

        /// <summary>
        /// PROTOCOL 协议
        /// </summary>
        public string _PROTOCOL
        {
            get { return PROTOCOL; }
            set { PROTOCOL = value; }
        }

        /// <summary>
        /// PROTOCOL2 协议
        /// </summary>
        public string _PROTOCOL2
        {
            get { return PROTOCOL2; }
            set { PROTOCOL2 = value; }
        }

        /// <summary>
        /// SID\SERVICE_NAME
        /// </summary>
        public string _SID
        {
            get { return SID; }
            set { SID = value; }

        }

        /// <summary>
        /// 数据库用户名
        /// </summary>
        public string _UserId
        {
            get { return UserId; }
            set { UserId = value; }
        }

        /// <summary>
        /// 数据库用户密码
        /// </summary>
        public string _Password
        {
            get { return Password; }
            set { Password = value; }
        }

        /// <summary>
        /// Pooling 产生系统控制内存中数据库队列状态 true-开启队列模式 false-关闭队列模式
        /// </summary>
        public string _Pooling
        {
            // Copied unchanged into the Pooling key of the connection string, so an empty value
            // gives Pooling=; in the string.
            get { return Pooling; }
            set { Pooling = value; }
        }

        /// <summary>
        /// 获取连接状态
        /// </summary>
        public ConnectionState ConnStatus
        {
            // Reads the live state of the client connection: Closed until Connect succeeds and
            // again after DisConnect.
            get { return this.OraCon.State; }
        }

        /// <summary>
        /// 密码是否加密
        /// </summary>
        public bool _UseEncript
        {
            get { return UseEncript; }
            set { UseEncript = value; }
        }

        /// <summary>
        /// 是否已启用负载均衡模式
        /// </summary>
        public bool _UseBlance
        {
            get { return UseBlance; }
            set { UseBlance = value; }
        }

        /// <summary>
        /// 数据库连接
        /// </summary>
        public OracleConnection _OraCon
        {
            get { return this.OraCon; }
        }

        /// <summary>
        /// All settings start as empty strings, so any left unset enter the connection string as
        /// empty values rather than failing here.
        /// </summary>
        private string PROTOCOL = "", HOST = "", PORT = "", PROTOCOL2 = "", HOST2 = "", PORT2 = "",
            UserId = "", Password = "", Pooling = "", SID = "";
        /// <summary>
        /// UseBlance starts false, so the single-address layout is built unless it is set.
        /// </summary>
        private bool UseEncript, UseBlance;
        private OracleConnection OraCon;
        
        /// <summary>
        /// Oracle数据库操作类
        /// </summary>
        public Oracle()
        {
            this.OraCon = new OracleConnection();
            // With encryption on by default, _Password must hold the encrypted form, which
            // SetConnection decrypts on every call; set _UseEncript to false to pass a plain
            // password.
            this.UseEncript = true;
        }

        /// <summary>
        /// Only the password source and the number of addresses differ between the four branches.
        /// Example: with UseBlance false, PROTOCOL TCP, PORT 1521 and SID orcl, Data Source is a
        /// DESCRIPTION with one ADDRESS (PROTOCOL= TCP)(HOST= the HOST value)(PORT=1521) and
        /// CONNECT_DATA SERVICE_NAME = orcl.
        /// </summary>
        private void SetConnection()
        {
            string sConn="", MyPassWord;
            if (this.UseEncript)    //调用加密方法
            {
                // The decrypted text is used only inside the built string; the _Password property
                // keeps the encrypted value.
                MyPassWord = PublicGlobal.DecryptString(this._Password);
                if (this.UseBlance) // 启用负载均衡状态
                {
                    // Lists both addresses in one ADDRESS_LIST with LOAD_BALANCE and FAILOVER_MODE
                    // settings and SERVER=DEDICATED; the single-address layout below has none of
                    // these.
                    sConn = "Data Source=(DESCRIPTION=(ADDRESS_LIST=(ADDRESS=(PROTOCOL= "
                        + this._PROTOCOL + ")(HOST= " + this._HOST + ")(PORT=" + this._PORT + "))(ADDRESS=(PROTOCOL= "
                        + this._PROTOCOL2 + ")(HOST= " + this._HOST2 + ")(PORT=" + this._PORT2 + ")))"
                        + "(LOAD_BALANCE = yes)(CONNECT_DATA=(SERVER=DEDICATED)(SERVICE_NAME = " + this._SID
                        + ")(FAILOVER_MODE=(TYPE=SELECT)(METHOD=basic)))); User Id="
                        + this._UserId + ";Password=" + MyPassWord + ";Pooling=" + this._Pooling + ";";
                }
                else
                {
                    sConn = "Data Source=(DESCRIPTION=(ADDRESS_LIST=(ADDRESS=(PROTOCOL= "
                        + this._PROTOCOL + ")(HOST= " + this._HOST + ")(PORT=" + this._PORT + ")))"
                        + "(CONNECT_DATA=(SERVICE_NAME = " + this._SID + "))); User Id="
                        + this._UserId + ";Password=" + MyPassWord + ";Pooling=" + this._Pooling + ";";
                }
            }
            else    //不调用加密方法
            {

                if (this.UseBlance) // 启用负载均衡状态
                {
                    sConn = "Data Source=(DESCRIPTION=(ADDRESS_LIST=(ADDRESS=(PROTOCOL= "
                        + this._PROTOCOL + ")(HOST= " + this._HOST + ")(PORT=" + this._PORT + "))(ADDRESS=(PROTOCOL= "
                        + this._PROTOCOL2 + ")(HOST= " + this._HOST2 + ")(PORT=" + this._PORT2 + ")))"
                        + "(LOAD_BALANCE = yes)(CONNECT_DATA=(SERVER=DEDICATED)(SERVICE_NAME = " + this._SID
                        + ")(FAILOVER_MODE=(TYPE=SELECT)(METHOD=basic)))); User Id="
                        + this._UserId + ";Password=" + this._Password + ";Pooling=" + this._Pooling + ";";
                }
                else
                {
                    sConn = "Data Source=(DESCRIPTION=(ADDRESS_LIST=(ADDRESS=(PROTOCOL= "
                        + this._PROTOCOL + ")(HOST= " + this._HOST + ")(PORT=" + this._PORT + ")))"
                        + "(CONNECT_DATA=(SERVICE_NAME = " + this._SID + "))); User Id="
                        + this._UserId + ";Password=" + this._Password + ";Pooling=" + this._Pooling + ";";
                }
            }
            // ADO.NET connections do not accept a new connection string while open, so Connect is
            // meant for a closed connection; that error would come from here, outside Connect's
            // try block.
            this.OraCon.ConnectionString = sConn;
        }

        /// <summary>
        /// 连接数据库
        /// </summary>
        public void Connect()
        {
            this.SetConnection();
            try
            {
                this.OraCon.Open();
            }
            catch (ExceptionError ee)
            {
                // An ExceptionError is passed on as is, because building a new one would write a
                // second log entry.
                throw ee;
            }
            catch (Exception ex)
            {
                // The ExceptionError constructor logs this fixed message together with the inner
                // exception's full text.
                ExceptionError ee = new ExceptionError("数据库连接失败", ex);
                throw ee;
            }
        }

        /// <summary>
        /// 断开数据库连接
        /// </summary>
        public void DisConnect()
        {
            try
            {
                this.OraCon.Close();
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

        /// <summary>
        /// 开启事务
        /// </summary>
        /// <returns></returns>
        public OracleTransaction BeginTrans()
        {
            try
            {
                // The connection must already be open through Connect. The returned transaction is
                // not kept by this class, so the caller must attach it to its own commands and
                // commit or roll it back.
                return this.OraCon.BeginTransaction();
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
        }

        /// <summary>
        /// 以指定的事物的隔离级别开启事务
        /// </summary>
        /// <param name="isolationLevel">隔离级别 System.Data.IsolationLevel  </param>
        /// <returns></returns>
        public OracleTransaction BeginTrans(IsolationLevel isolationLevel)
        {
            try
            {
                // Passes the isolation level straight to the client; a level the client rejects
                // ends in the same wrapped error as above.
                return this.OraCon.BeginTransaction(isolationLevel);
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
        }
    }
}
