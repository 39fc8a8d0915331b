/*
 * Obsolete static logging facade. Log and LogInfo forward to SILogUtil.Info, and each LogError
 * overload forwards to SILogUtil.Error.
 */
namespace BRARARIO.Common
{
    using System;

    public class LogManager
    {
        /// <summary>
        /// The private constructor keeps the class from being instantiated, since every member is
        /// static.
        /// </summary>
        [Obsolete("此方法已过时，请使用SILogUtil替换")]
        private LogManager()
        {
        }

        [Obsolete("此方法已过时，请使用SILogUtil替换")]
        public static void Log(string tag, string message)
        {
            // The tag argument is dropped, so only the message is passed on.
            SILogUtil.Info(message);
        }

        [Obsolete("此方法已过时，请使用SILogUtil.Error替换")]
        public static void LogError(Exception e)
        {
            SILogUtil.Error(string.Empty, e);
        }

        [Obsolete("此方法已过时，请使用SILogUtil.Error替换")]
        public static void LogError(string errormsg)
        {
            SILogUtil.Error(errormsg, null);
        }

        [Obsolete("此方法已过时，请使用SILogUtil.Error替换")]
        public static void LogError(string msg, Exception e)
        {
            SILogUtil.Error(msg, e);
        }

        [Obsolete("此方法已过时，请使用SILogUtil.Info替换")]
        public static void LogInfo(string msg)
        {
            SILogUtil.Info(msg, null);
        }
    }
}
