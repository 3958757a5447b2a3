/*
 * Holds one error message, an empty string by default, set through the constructor or the
 * _ErrorText property.
 */
namespace SysFrame
{
    /// <summary>
    /// 返回结果
    /// </summary> 
    public class Error
    {
        //存储值的方法  
        private string ErrorText = "";
        public string _ErrorText
        {
            get { return ErrorText; }
            set { ErrorText = value; }
        }

        public Error(string sErrText)
        {
            _ErrorText = sErrText;
        }

        public Error()
        {

        }


    }
}
