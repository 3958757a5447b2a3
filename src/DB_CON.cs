namespace DB
{
    /// <summary>
    /// 数据库连接信息
    /// </summary>
    public static class DB_CON
    {
        /// <summary>
        /// Oracle连接信息
        /// </summary>
        public static class ORACLE
        {
            /// <summary>
            /// 当前登录工号, 由调用程序设置
            /// </summary>
            public static string StaffCode = "";
        }
    }
}
