/*
 * Tests the shared connection objects on PublicDataBase and the ratio lookup PublicGlobal.getzfbl.
 * The first test sets a staff code on DB_CON.ORACLE before connecting _HisConn. It then checks
 * that the code is fixed at connect time and reaches the server session. It also checks that each
 * other connection is a separate object that reports Open after one query. The ratio tests seed
 * one yb_zfbl row and then check the returned value and the error text for each kind of bad input.
 */
using System.Data;
using DB;
using Xunit;

namespace SysFrame.Tests
{
    public class PublicDataBaseTests
    {
        /// <summary>
        /// The trailing "on conflict do nothing" lets every test seed the same row again without
        /// failing on the duplicate key.
        /// </summary>
        private const string Zfbl = "insert into yb_zfbl values ('1', 'T-ITEM', '11', 0.2) on conflict do nothing";

        [Fact]
        public void Connections_AreSharedPerSectionAndHisIsTaggedOnce()
        {
            DB_CON.ORACLE.StaffCode = "S1001";
            PublicDataBase._HisConn.ConnectOracle();
            Assert.Equal("S1001", PublicDataBase._HisConn.CurrentStaffCode);
            // Changing the staff code after the connection is open must not retag it, so the next
            // assert still expects S1001.
            DB_CON.ORACLE.StaffCode = "S1002";
            Assert.Equal("S1001", PublicDataBase._HisConn.CurrentStaffCode);
            // Reading application_name back from the server shows that the tag reached the
            // database session, not just the C# property.
            Assert.Equal("S1001", PublicDataBase._HisConn.ExecuteSelectCmd("select current_setting('application_name') ci from dual").Tables[0].Rows[0]["ci"]);

            // Each of these must be a different object from _HisConn and must report Open after
            // its first query.
            foreach (OracleDB db in new[] { PublicDataBase._OldHisConn, PublicDataBase._ZjsybConn, PublicDataBase._XsybConn, PublicDataBase._NbConn })
            {
                Assert.NotSame(PublicDataBase._HisConn, db);
                db.ExecuteSelectCmd("select 1 from dual");
                Assert.Equal(ConnectionState.Open, db.StatusHis);
            }
            Assert.Same(PublicDataBase._ZjsybConn, PublicDataBase._ZjsybConn);
            PublicDataBase._HisOleDB.ExecuteSelectCmd("select 1 from dual");
            Assert.Equal(ConnectionState.Open, PublicDataBase._HisOleDB.StatusHis);
        }

        [Fact]
        public void Getzfbl_GivesTheItemsRatio()
        {
            Db.Exec(Db.His, Zfbl);
            Assert.Equal(0.2m, PublicGlobal.getzfbl("1", "T-ITEM", "11", "3", "1", "0", "J01"));
        }

        [Fact]
        public void Getzfbl_EachNegativeCodeThrowsItsOwnMessage()
        {
            Db.Exec(Db.His, Zfbl);
            // texts[i] belongs to argument position i, so blanking argument i must yield texts[i].
            string[] texts = { "第一个参数不合法", "第二个参数不合法", "第三个参数不合法", "第四个参数不合法", "第五个参数不合法", "第六个参数不合法", "第七个参数不合法" };
            for (int i = 0; i < 7; i++)
            {
                // Each pass rebuilds a valid argument array, so only one argument is blank at a
                // time.
                string[] args = { "1", "T-ITEM", "11", "3", "1", "0", "J01" };
                args[i] = "";
                ExceptionError e = Assert.Throws<ExceptionError>(() => PublicGlobal.getzfbl(args[0], args[1], args[2], args[3], args[4], args[5], args[6]));
                // The message is a fixed prefix followed by the same text that is stored in
                // PublicGlobal.ErrorText.
                Assert.Equal("执行取得自付比例过程失败！" + texts[i], e.Message);
                Assert.Equal(texts[i], PublicGlobal.ErrorText);
            }
            // An unknown item code takes the same path, with "无此项目" after the prefix.
            Assert.Equal("执行取得自付比例过程失败！无此项目",
                Assert.Throws<ExceptionError>(() => PublicGlobal.getzfbl("1", "NO-ITEM", "11", "3", "1", "0", "J01")).Message);
        }
    }
}
