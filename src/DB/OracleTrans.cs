/*
 * Wraps one Oracle transaction, supplied through the _Trans setter after construction, and exposes
 * its connection, its isolation level, commit and rollback. Commit and rollback rethrow an
 * ExceptionError as it is, and wrap any other exception in a new ExceptionError with a Chinese
 * message and the original exception as the inner one.
 */
using System;
using System.Data.OracleClient;
using SysFrame;

namespace SysFrame.DB
{
    /// <summary>
    ///  // 说明：该类是处理关于oracle数据库的各种操作
    /// </summary>
    public class OracleTrans
    {
        private OracleTransaction Trans;
        public OracleTransaction _Trans
        {
            get
            {
                return Trans;
            }
            set
            {
                Trans = value;
            }
        }

        /// <summary>
        /// Trans stays null until _Trans is assigned, so every member needs that assignment first.
        /// </summary>
        public OracleTrans()
        {
            this.Trans = null;

        }

        public OracleConnection OracleConn
        {
            get
            {
                // With no transaction assigned, this read fails with a null reference that is not
                // wrapped.
                return this.Trans.Connection;
            }
        }

        // 事务提交
        public void CommitTrans()
        {
            try
            {
                Trans.Commit();
            }
            catch (ExceptionError ee)
            {
                throw ee;
            }
            catch (Exception E)
            {
                // A null Trans also lands here, so it is reported as a commit failure.
                throw new ExceptionError("事务提交失败", E);
            }
        }
        // 事务回滚
        public void RollbackTrans()
        {
            try
            {
                Trans.Rollback();
                // Rollback disposes the transaction after undoing it, while CommitTrans does not
                // dispose it.
                Trans.Dispose();
            }
            catch (ExceptionError ee)
            {
                throw ee;
            }
            catch (Exception E)
            {
                throw new ExceptionError("事务回滚失败", E);
            }
        }


        // 事务设计
        public System.Data.IsolationLevel IsolationLevelTrans
        {
            get
            {
                return Trans.IsolationLevel;
            }


        }

    }

}
