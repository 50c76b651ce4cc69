/*
 * Writes one error line to standard error, prefixed with the local time to the millisecond and the
 * word ERROR.
 */
using System;

namespace RVS.Utils
{
    /// <summary>
    /// 日志
    /// </summary>
    public static class LogHelper
    {
        /// <summary>
        /// 写一行带时间的错误日志到标准错误
        /// </summary>
        public static void Error(object message)
        {
            Console.Error.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " ERROR " + message);
        }
    }
}
