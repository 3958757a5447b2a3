/*
 * Holds shared database handles for the whole application, each built from an ini file in the
 * application base directory and a section name. Most read yb_app.ini, while the OLDHIS handle
 * reads app.ini. Each getter rebuilds its handle only if the field is null. _HisConn also sets the
 * Oracle client info once, on the first read that finds the connection open, using the staff code
 * or a fixed fallback.
 */
using System;
using System.Data;

using System.Data.OracleClient;
using System.Data.OleDb;

using DB;
/// <summary>
/// 全局变量
/// </summary>
namespace SysFrame
{
    public static class PublicDataBase
    {/// <summary>
     /// HIS数据库连接
     /// </summary>
        /// 
        private static bool IsSetUser = false;
        /// <summary>
        /// These fields are created when the class is first used, so their constructors run before
        /// any getter.
        /// </summary>
        private static OracleDB HisConn = new OracleDB(AppDomain.CurrentDomain.BaseDirectory + "yb_app.ini", "HIS");
        private static OleDB HisOleDB = new OleDB(AppDomain.CurrentDomain.BaseDirectory + "yb_app.ini", "HIS");
        private static OracleDB OldHisConn = new OracleDB(AppDomain.CurrentDomain.BaseDirectory + "app.ini", "OLDHIS");
        private static OracleDB ZjsybConn = new OracleDB(AppDomain.CurrentDomain.BaseDirectory + "yb_app.ini", "ZJSYB");
        private static OracleDB XsybConn = new OracleDB(AppDomain.CurrentDomain.BaseDirectory + "yb_app.ini", "XSYB");
        /// <summary>
        /// Uses the same ini file and HIS section as HisConn but is a separate instance, and its
        /// getter skips the client-info step.
        /// </summary>
        private static OracleDB NbConn = new OracleDB(AppDomain.CurrentDomain.BaseDirectory + "yb_app.ini", "HIS");
        public static OracleDB _HisConn
        {
            get
            {
                if (HisConn == null)
                    HisConn = new OracleDB(AppDomain.CurrentDomain.BaseDirectory + "yb_app.ini", "HIS");

                // While the connection is not open, each read tests this again; once the flag is
                // set, later reads skip it.
                if (!IsSetUser && HisConn.StatusHis == ConnectionState.Open)
                {
                    try
                    {
                        HisConn.Set_Client_Info(DB_CON.ORACLE.StaffCode);
                    }
                    catch
                    {
                        // Any failure to read the staff code or to set it falls back to this fixed
                        // value; if this call also throws, the exception propagates and IsSetUser
                        // stays false, so the next open read tries again.
                        HisConn.Set_Client_Info("SHJ");
                    }

                    IsSetUser = true;
                }

                return HisConn;
            }
        }

        public static OleDB _HisOleDB
        {
            get
            {
                if (HisOleDB == null)
                    HisOleDB = new OleDB(AppDomain.CurrentDomain.BaseDirectory + "yb_app.ini", "HIS");
                return HisOleDB;
            }
        }

        /// <summary>
        /// 原始HIS数据库连接
        /// </summary>
        public static OracleDB _OldHisConn
        {
            get
            {
                if (OldHisConn == null)
                    OldHisConn = new OracleDB(AppDomain.CurrentDomain.BaseDirectory + "app.ini", "OLDHIS");
                return OldHisConn;
            }
        }



        /// <summary>
        /// ZJSYB数据库连接
        /// </summary>
        public static OracleDB _ZjsybConn
        {

            get
            {
                if (ZjsybConn == null)
                    ZjsybConn = new OracleDB(AppDomain.CurrentDomain.BaseDirectory + "yb_app.ini", "ZJSYB");
                return ZjsybConn;
            }

        }


        /// <summary>
        /// XSYB数据库连接
        /// </summary>
        public static OracleDB _XsybConn
        {

            get
            {
                if (XsybConn == null)
                    XsybConn = new OracleDB(AppDomain.CurrentDomain.BaseDirectory + "yb_app.ini", "XSYB");
                return XsybConn;
            }

        }

        /// <summary>
        /// NB数据库连接
        /// </summary>
        public static OracleDB _NbConn
        {

            get
            {
                if (NbConn == null)
                    NbConn = new OracleDB(AppDomain.CurrentDomain.BaseDirectory + "yb_app.ini", "HIS");
                return NbConn;
            }

        }
    }
}
