/*
 * Enumerates eight medical-insurance types, numbered 0 to 7 in declaration order.
 */
namespace SysFrame
{
    /// <summary>
    /// 医保类型
    /// </summary>
    public enum YB_TYPE
    {
        FYNB,
        HM,
        HTB,
        HZYB,
        NB,
        XSYB,
        ZF,
        ZJSYB
    }
}
