/*
 * Holds one shared log4net logger for the class, and passes messages and optional exceptions to it
 * at Info or Error level.
 */
using System;
using log4net;

namespace BRARARIO.Common
{
    /// <summary>
    /// The one log4net logger of the library; the caller's config file sets where it writes.
    /// </summary>
    public static class SILogUtil
    {
        private static readonly ILog _Log = log4net.LogManager.GetLogger(typeof(SILogUtil));

        /// <summary>
        /// Runs once, before the first use of the class, and loads the log4net settings from the
        /// application's configuration file.
        /// </summary>
        static SILogUtil()
        {
            log4net.Config.XmlConfigurator.Configure();
        }

        public static ILog Log4netInstance
        {
            get { return _Log; }
        }

        public static void Info(string message)
        {
            _Log.Info(message);
        }

        public static void Info(string message, Exception e)
        {
            _Log.Info(message, e);
        }

        public static void Error(string message)
        {
            _Log.Error(message);
        }

        public static void Error(string message, Exception e)
        {
            _Log.Error(message, e);
        }
    }
}
