/*
 * Walks through the library from start to end. It sets the staff code and opens the shared HIS
 * connection, then prints the server time and the session's staff code. Inside a transaction it
 * writes and reads back a self-pay ratio row, and it looks that ratio up through
 * PublicGlobal.getzfbl. Last, it reads the same row over the OleDB connection and stores and looks
 * up a ratio through SqlClass on a second database.
 */
using System;
using System.Data;
using DB;
using SysFrame;

// SysFrame的示例: 通过PublicDataBase取得连接(yb_app.ini与app.ini在程序目录下)
DB_CON.ORACLE.StaffCode = "S0001";
PublicDataBase._HisConn.ConnectOracle();
// 连接已打开, 再取连接时标记当前工号
OracleDB his = PublicDataBase._HisConn;
Console.WriteLine("数据库时间: " + his.GetSysDate("YYYY-MM-DD HH24:MI:SS"));
Console.WriteLine("当前工号: " + his.CurrentStaffCode);

// 在事务中写入一个项目的自付比例并读回
his.BeginOracleTrans();
// Deleting first leaves exactly one EX-001 row however often the example runs.
his.ExecuteUpdateDataCmd("delete from yb_zfbl where xmdm = 'EX-001'");
his.ExecuteUpdateDataCmd("insert into yb_zfbl (lbbz, xmdm, dylb, zfbl) values ('1', 'EX-001', '11', 0.15)");
DataRow row = his.ExecuteSelectCmd("select xmdm, zfbl from yb_zfbl where xmdm = 'EX-001'").Tables[0].Rows[0];
Console.WriteLine("事务中读回: " + row["xmdm"] + " " + row["zfbl"]);
his.CommitOracleTrans();

Console.WriteLine("自付比例: " + PublicGlobal.getzfbl("1", "EX-001", "11", "3", "1", "0", "J01"));
try
{
    // No EX-404 row is ever written, and the catch below takes the ExceptionError raised for the
    // missing item.
    PublicGlobal.getzfbl("1", "EX-404", "11", "3", "1", "0", "J01");
}
catch (ExceptionError e)
{
    Console.WriteLine("不存在的项目: " + e.Message);
}

row = PublicDataBase._HisOleDB.ExecuteSelectCmd("select xmdm, zfbl from yb_zfbl where xmdm = 'EX-001'").Tables[0].Rows[0];
Console.WriteLine("OleDB读取: " + row["xmdm"] + " " + row["zfbl"]);

// SQL Server(db_lajk)中的自付比例
SqlClass lajk = new SqlClass("Data Source=127.0.0.1,5432;Initial Catalog=db_lajk;User ID=sa;Password=sa");
lajk.GetObjectByRunSQL("delete from yb_xm where xmbh = 'EX-001'; insert into yb_xm (lbbz, xmbh, dylb, zfbl, xe) values ('1', 'EX-001', '11', 0.25, 80)");
lajk.GetZfbl("1", "EX-001", "11", "3", "1", "0", "J01", out string error, out decimal result);
Console.WriteLine("SqlClass.GetZfbl: Result=" + result + " ERROR=" + error);
// error and result are out parameters, so this call overwrites both before they are printed again.
lajk.GetZfbl("1", "EX-404", "11", "3", "1", "0", "J01", out error, out result);
Console.WriteLine("SqlClass.GetZfbl: Result=" + result + " ERROR=" + error);
