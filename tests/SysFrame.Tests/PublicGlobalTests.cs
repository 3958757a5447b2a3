/*
 * Checks two things from PublicGlobal. Get医保编码对应层 must give PriceCode层 for every YB_TYPE value.
 * Each ExceptionError constructor must set its level and write its message to the log that
 * Db.ErrorLog returns.
 */
using System;
using Xunit;

namespace SysFrame.Tests
{
    public class PublicGlobalTests
    {
        [Fact]
        public void Get医保编码对应层_IsPriceCode层ForEveryType()
        {
            foreach (YB_TYPE type in Enum.GetValues<YB_TYPE>())
                Assert.Equal(PublicGlobal.yb_医保编码对应层.PriceCode层, PublicGlobal.Get医保编码对应层(type));
        }

        [Fact]
        public void ExceptionError_EveryConstructorLogsItsMessage()
        {
            // A fresh GUID in each message keeps the Contains checks from matching log entries
            // left by earlier runs.
            string id = Guid.NewGuid().ToString("N");
            Exception inner = new InvalidOperationException("inner " + id);
            // Without a level argument the level is 最高级.
            Assert.Equal(ExceptionError.ExceptionLevel.最高级, new ExceptionError("one " + id)._Level);
            Assert.Equal(ExceptionError.ExceptionLevel.一级, new ExceptionError("two " + id, ExceptionError.ExceptionLevel.一级)._Level);
            Assert.Equal(ExceptionError.ExceptionLevel.最高级, new ExceptionError("three " + id, inner)._Level);
            ExceptionError four = new ExceptionError("four " + id, inner, ExceptionError.ExceptionLevel.一级);
            Assert.Equal(ExceptionError.ExceptionLevel.一级, four._Level);
            Assert.Same(inner, four.InnerException);
            new ExceptionError("", inner);
            new ExceptionError();

            string log = Db.ErrorLog();
            foreach (string message in new[] { "one ", "two " })
                Assert.Contains(message + id + Environment.NewLine, log);
            // A message with an inner exception is logged as the message, then the "\r\n --------
            // \r\n" separator, then the inner exception's text.
            foreach (string message in new[] { "three ", "four " })
                Assert.Contains(message + id + "\r\n -------- \r\n" + inner, log);
            // An empty message with an inner exception leaves only a space before the inner text.
            Assert.Contains(" " + inner + Environment.NewLine, log);
            Assert.Contains("SysFrame.ExceptionError: Exception of type 'SysFrame.ExceptionError' was thrown.", log);
        }
    }
}
