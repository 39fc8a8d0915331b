using System;
using System.Diagnostics;
using System.Text;

namespace BRARARIO.Common.ErrHandler
{
    public class ErrHandler
    {

        /// <summary>
        /// 將例外錯誤訊息寫到Windows Event Log
        /// </summary>
        /// <param name="ex">例外錯誤</param>
        /// <param name="LogName">Log Name</param>
        /// <param name="ErrorType">Log Type</param>
        /// <param name="ClassName">Callerr ClassName</param>
        public static void WriteLog(Exception ex, string LogName, EventLogEntryType ErrorType, string ClassName)
        {
            // Logging failures are swallowed so a broken event log never throws back into the
            // caller's own error handling; a null ex also ends up here silently.
            try
            {
                StringBuilder errmsg = new StringBuilder();
                errmsg.AppendLine(ex.Message);
                errmsg.AppendLine(ex.StackTrace);

                // ClassName becomes the event source; if that source is not yet registered,
                // creating it needs admin rights, and any failure is dropped by the catch.
                using (EventLog logEvent = new EventLog(LogName, Environment.MachineName, ClassName))
                {
                    logEvent.WriteEntry(errmsg.ToString(), ErrorType);
                }
            }
            catch
            {
                //DO Nothing
            }
        }

        /// <summary>
        /// 將錯誤訊息寫到Windows Event Log
        /// </summary>
        /// <param name="Message">錯誤訊息</param>
        /// <param name="LogName">Log Name</param>
        /// <param name="ErrorType">Log Type</param>
        /// <param name="ClassName">Callerr ClassName</param>
        public static void WriteLog(string Message, string LogName, EventLogEntryType ErrorType, string ClassName)
        {
            // Same silent-failure rule as the exception overload: nothing is rethrown.
            try
            {
                using (EventLog logEvent = new EventLog(LogName, Environment.MachineName, ClassName))
                {
                    logEvent.WriteEntry(Message, ErrorType);
                }
            }
            catch
            {
                //DO Nothing
            }
        }
    }
}
