/*
 * Looks up a self-pay ratio by calling the database procedure OraFGetZfbl through the shared
 * PublicDataBase._ZjsybConn connection with seven string inputs, and maps an insurance type to a
 * code-mapping layer. getzfbl turns a negative procedure result into a message stored in ErrorText
 * and throws an ExceptionError, and it wraps any other failure in an ExceptionError as well.
 * Get医保编码对应层 yields the same layer for every type.
 */
using System;
using static SysFrame.OracleDB;

namespace SysFrame{
	public static partial class PublicGlobal
	{
		/// <summary>
		/// 取得自付比例标志, 类型ZF
		/// </summary>
		/// <param name="sLbbz">类别标志</param>
		/// <param name="sXmdm">项目代码, 即医院代码ID</param>
		/// <param name="sDylb">担保类别</param>
		/// <param name="sYydj">医院等级</param>
		/// <param name="sJzlx">就诊类型</param>
		/// <param name="sDfff">单方方法</param>
		/// <param name="sJbbm">疾病编码</param>
		/// <returns>返回自付比例</returns>
		public static decimal getzfbl(string sLbbz, string sXmdm,string sDylb,string sYydj ,string  sJzlx, string sDfff,string sJbbm)
		{
			// There is one slot per argument, filled below in the same order as the method's
			// parameters, each as an input Varchar2, so adding a procedure argument means growing
			// this array and the fills together.
			OracleDB.ProceduceParaType[] paras={new OracleDB.ProceduceParaType()
                                               ,new OracleDB.ProceduceParaType()
                                               ,new OracleDB.ProceduceParaType()
                                               ,new OracleDB.ProceduceParaType()
                                               ,new OracleDB.ProceduceParaType()
                                               ,new OracleDB.ProceduceParaType()
                                               ,new OracleDB.ProceduceParaType()}  ;

            paras[0].OBJ = sLbbz;
            paras[0].DataType = Varchar2;
            paras[0].InOut = In;

            paras[1].OBJ = sXmdm;
            paras[1].DataType = Varchar2;
            paras[1].InOut = In;

            paras[2].OBJ = sDylb;
            paras[2].DataType = Varchar2;
            paras[2].InOut = In;

            paras[3].OBJ = sYydj;
            paras[3].DataType = Varchar2;
            paras[3].InOut = In;

            paras[4].OBJ = sJzlx;
            paras[4].DataType = Varchar2;
            paras[4].InOut = In;

            paras[5].OBJ = sDfff;
            paras[5].DataType = Varchar2;
            paras[5].InOut = In;

            paras[6].OBJ = sJbbm;
            paras[6].DataType = Varchar2;
            paras[6].InOut = In;

            // ExecuteProcedure fills this through ref. If it comes back null, the ToString call
            // below throws inside the try and surfaces as a wrapped ExceptionError.
            object ReturnValue=null;
            try
            {
                PublicDataBase._ZjsybConn.ExecuteProcedure(string.Empty, string.Empty, "OraFGetZfbl"
                                                            , ref paras, ref ReturnValue);

                // The result is parsed through its string form, so a non-numeric value also ends
                // in the generic catch. Only negatives are errors: -11 to -17 name the invalid
                // argument by position, so -13 means the third argument (sDylb) was rejected. -22
                // means no such item, -1 an unexpected error, and any other negative, such as -5,
                // falls to the unknown-error text.
                if(Convert.ToDecimal(ReturnValue.ToString())<0)
                {
                    if(Convert.ToDecimal(ReturnValue.ToString())==-11)
                        ErrorText="第一个参数不合法";
                    else if(Convert.ToDecimal(ReturnValue.ToString())==-12)
                        ErrorText="第二个参数不合法";
                    else if(Convert.ToDecimal(ReturnValue.ToString())==-13)
                        ErrorText="第三个参数不合法";
                    else if(Convert.ToDecimal(ReturnValue.ToString())==-14)
                        ErrorText="第四个参数不合法";
                    else if(Convert.ToDecimal(ReturnValue.ToString())==-15)
                        ErrorText="第五个参数不合法";
                    else if(Convert.ToDecimal(ReturnValue.ToString())==-16)
                        ErrorText="第六个参数不合法";
                    else if(Convert.ToDecimal(ReturnValue.ToString())==-17)
                        ErrorText="第七个参数不合法";
                    else if(Convert.ToDecimal(ReturnValue.ToString())==-22)
                        ErrorText="无此项目";
                    else if(Convert.ToDecimal(ReturnValue.ToString())==-1)
                        ErrorText="异常错误";
                    else
                        ErrorText="未知错误";
							
                    // The first catch clause below catches this and rethrows it unchanged, so the
                    // general handler does not wrap it a second time.
                    throw(new ExceptionError("执行取得自付比例过程失败！"+ErrorText));
                }
						
            }
            catch(ExceptionError e)
            {throw e;}
            catch(Exception e)
            {throw(new ExceptionError("执行取得自付比例过程失败！",e));}
            // Reached only when the result is zero or positive, so a returned "0.2" gives 0.2m.
            return Convert.ToDecimal(ReturnValue.ToString());		
        }
        /// <summary>
        /// Every listed YB_TYPE and the default branch return PriceCode层, so callers get the same
        /// layer whatever YbType is.
        /// </summary>
        public static yb_医保编码对应层 Get医保编码对应层(YB_TYPE YbType)
        {
            switch (YbType)
            {
                case YB_TYPE.FYNB:
                    return SysFrame.PublicGlobal.yb_医保编码对应层.PriceCode层;
                case YB_TYPE.HM:
                    return SysFrame.PublicGlobal.yb_医保编码对应层.PriceCode层;
                case YB_TYPE.HTB:
                    return SysFrame.PublicGlobal.yb_医保编码对应层.PriceCode层;
                case YB_TYPE.HZYB:
                    return SysFrame.PublicGlobal.yb_医保编码对应层.PriceCode层;
                case YB_TYPE.NB:
                    return SysFrame.PublicGlobal.yb_医保编码对应层.PriceCode层;
                case YB_TYPE.XSYB:
                    return SysFrame.PublicGlobal.yb_医保编码对应层.PriceCode层;
                case YB_TYPE.ZF:
                    return SysFrame.PublicGlobal.yb_医保编码对应层.PriceCode层;
                case YB_TYPE.ZJSYB:
                    return SysFrame.PublicGlobal.yb_医保编码对应层.PriceCode层;
                default:
                    return SysFrame.PublicGlobal.yb_医保编码对应层.PriceCode层;
            }
        }
	}
}
