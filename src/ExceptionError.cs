/*
 * An exception type that writes itself to the error log as soon as it is constructed and carries a
 * severity level beside the message and inner exception. Each constructor calls
 * PublicGlobal.ErrorLog, so creating one, even without throwing it, adds a log entry.
 */
using System;

namespace SysFrame
{
    /// <summary>
    /// 异常错误日志类
    /// </summary>
    public class ExceptionError : Exception
    {
        /// <summary>
        /// 异常错误等级
        /// </summary>
        public enum ExceptionLevel
        {
            /// <summary>
            /// 最高级
            /// </summary>
            最高级 = 0,

            /// <summary>
            /// 一级
            /// </summary>
            一级 = 1
        }

        /// <summary>
        /// 异常错误等级
        /// </summary>
        public ExceptionLevel _Level
        {
            get { return this.Level; }
        }
        /// <summary>
        /// Defaults to the highest level, which the constructors without a level argument keep.
        /// </summary>
        private ExceptionLevel Level = ExceptionLevel.最高级;

        /// <summary>
        /// 异常错误类构造函数
        /// </summary>
        public ExceptionError()
            : base()
        {
            // Nothing has been set yet, so the logged text is only the exception type with the
            // framework's default message.
            PublicGlobal.ErrorLog(base.ToString());
        }

        /// <summary>
        /// 异常错误类构造函数
        /// </summary>
        /// <param name="sMessage">错误说明</param>
        public ExceptionError(string sMessage)
            : base(sMessage)
        {
            PublicGlobal.ErrorLog(sMessage);
            this.Level = ExceptionLevel.最高级;
        }

        /// <summary>
        /// 异常错误类构造函数
        /// </summary>
        /// <param name="sMessage">错误说明</param>
        /// <param name="level">异常级别</param>
        public ExceptionError(string sMessage, ExceptionLevel level)
            : base(sMessage)
        {
            PublicGlobal.ErrorLog(sMessage);
            this.Level = level;
        }

        /// <summary>
        /// 异常错误类构造函数
        /// </summary>
        /// <param name="sMessage">用户错误说明</param>
        /// <param name="e">系统错误信息</param>
        public ExceptionError(string sMessage, Exception e)
            : base(sMessage, e)
        {
            // The log gets the message, a separator line and the inner exception's full ToString
            // with its stack; an empty or null message logs only the inner text. The inner
            // exception must not be null, since its ToString is called first.
            string sErrInfo = e.ToString();
            if (!string.IsNullOrEmpty(sMessage))
                PublicGlobal.ErrorLog(sMessage + "\r\n -------- \r\n" + sErrInfo);
            else
                PublicGlobal.ErrorLog(sErrInfo);
            this.Level = ExceptionLevel.最高级;
        }

        /// <summary>
        /// 异常错误类构造函数
        /// </summary>
        /// <param name="sMessage">用户错误说明</param>
        /// <param name="e">系统错误信息</param>
        /// <param name="level">异常级别</param>
        public ExceptionError(string sMessage, Exception e, ExceptionLevel level)
            : base(sMessage, e)
        {
            string sErrInfo = e.ToString();
            if (!string.IsNullOrEmpty(sMessage))
                PublicGlobal.ErrorLog(sMessage + "\r\n -------- \r\n" + sErrInfo);
            else
                PublicGlobal.ErrorLog(sErrInfo);
            this.Level = level;
        }

        /// <summary>
        /// 重写ToString方法
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Both overrides only pass through to Exception, so the text and Message are those of
            // the base class.
            return base.ToString();
        }

        public override string Message
        {
            get
            {
                return base.Message;
            }
        }

    }
}
