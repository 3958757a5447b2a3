/*
 * Gathers shared helpers. ReadString pulls one value from an ini file, and DecryptString turns
 * Base64 AES-CBC ciphertext back into UTF-8 text with the key and vector held here. ErrorLog
 * appends timestamped lines to a per-day file, and GetStringByte counts a string's GBK bytes.
 * ErrorText is a shared static string that any caller can set or read.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace SysFrame
{
    /// <summary>
    /// 公共函数
    /// </summary>
    public static partial class PublicGlobal
    {
        /// <summary>
        /// 医保编码对应层
        /// </summary>
        public enum yb_医保编码对应层
        {
            /// <summary>
            /// 收费编码层
            /// </summary>
            PriceCode层
        }

        /// <summary>
        /// 错误说明
        /// </summary>
        public static string ErrorText = "";

        /// <summary>
        /// 密码解密的密钥(AES-128)
        /// </summary>
        private static readonly byte[] CryptKey = Encoding.ASCII.GetBytes("SysFrame.HIS.Key");

        /// <summary>
        /// 密码解密的初始向量
        /// </summary>
        private static readonly byte[] CryptIV = Encoding.ASCII.GetBytes("SysFrame.HIS.IV.");

        /// <summary>
        /// Serialises ErrorLog's directory creation and appends among the threads of this process,
        /// so lines from concurrent callers do not interleave.
        /// </summary>
        private static readonly object LogLock = new object();

        /// <summary>
        /// 读取ini配置文件(段名和键名不分大小写, 文件、段或键不存在时返回默认值)
        /// </summary>
        /// <param name="sFileName">配置文件</param>
        /// <param name="sSection">段名</param>
        /// <param name="sKey">键名</param>
        /// <param name="sDefault">默认值</param>
        /// <returns>键值</returns>
        public static string ReadString(string sFileName, string sSection, string sKey, string sDefault)
        {
            if (!File.Exists(sFileName))
                return sDefault;
            bool bInSection = false;
            // Scans line by line and returns at the first match. A key repeated in a section, or a
            // section repeated in the file, yields its first value, and keys that come before any
            // header never match.
            foreach (string sRawLine in File.ReadAllLines(sFileName))
            {
                string sLine = sRawLine.Trim();
                if (sLine.StartsWith("[") && sLine.EndsWith("]"))
                {
                    bInSection = string.Equals(sLine.Substring(1, sLine.Length - 2).Trim(), sSection, StringComparison.OrdinalIgnoreCase);
                    continue;
                }
                // iPos > 0 rejects lines with no '=' or with an empty key. Only the first '='
                // splits, so "a = b=c" under the right section gives "b=c".
                int iPos = sLine.IndexOf('=');
                if (bInSection && iPos > 0 && string.Equals(sLine.Substring(0, iPos).Trim(), sKey, StringComparison.OrdinalIgnoreCase))
                    return sLine.Substring(iPos + 1).Trim();
            }
            return sDefault;
        }

        /// <summary>
        /// 解密字符串(Base64编码的AES-128-CBC密文)
        /// </summary>
        /// <param name="sText">密文</param>
        /// <returns>明文</returns>
        public static string DecryptString(string sText)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = CryptKey;
                // Input that is not valid Base64, or whose padding does not check out after
                // decryption, throws instead of returning text.
                return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(sText), CryptIV, PaddingMode.PKCS7));
            }
        }

        /// <summary>
        /// 写错误日志(程序目录下ErrorLog\yyyyMMdd.log)
        /// </summary>
        /// <param name="sMessage">错误说明</param>
        public static void ErrorLog(string sMessage)
        {
            string sPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ErrorLog");
            lock (LogLock)
            {
                Directory.CreateDirectory(sPath);
                // The file name carries today's date, so entries roll into a new file each day,
                // and each line starts with the local time to the second.
                File.AppendAllText(Path.Combine(sPath, DateTime.Now.ToString("yyyyMMdd") + ".log"),
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + sMessage + Environment.NewLine);
            }
        }

        /// <summary>
        /// 取得字符串的字节长度(中文算2个字节)
        /// </summary>
        /// <param name="s">字符串</param>
        /// <returns>字节长度</returns>
        public static int GetStringByte(string s)
        {
            // On .NET Core, GBK can only be had after the code-pages provider is registered. ASCII
            // counts one byte and a Chinese character two, so "a中" gives 3.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            return Encoding.GetEncoding("GBK").GetByteCount(s);
        }
    }
}
