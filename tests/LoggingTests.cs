/*
 * Checks that the logging helpers reach log4net and the Windows event log. Logged returns every
 * event the MemoryAppender has gathered so far. Events pile up across tests, so each test either
 * tags its messages with a GUID or skips the events that existed before its call.
 */
using System;
using System.Diagnostics;
using System.Linq;
using BRARARIO.Common;
using log4net.Appender;
using log4net.Core;
using Xunit;

namespace BRARARIO.Common.Tests
{
    // tests/App.config routes the root logger to the MemoryAppender "Memory".
    public class LoggingTests
    {
        private static LoggingEvent[] Logged()
        {
            // The discarded read of Log4netInstance is done only for its side effect on SILogUtil
            // before its assembly's repository is searched. First throws if no appender is named
            // Memory.
            _ = SILogUtil.Log4netInstance;
            MemoryAppender memory = (MemoryAppender)log4net.LogManager.GetRepository(typeof(SILogUtil).Assembly)
                .GetAppenders().First(a => a.Name == "Memory");
            return memory.GetEvents();
        }

        [Fact]
        public void LogManagerAndLog4NetReachTheConfiguredAppender()
        {
            string tag = Guid.NewGuid().ToString();
            InvalidOperationException error = new InvalidOperationException("bed missing");
            LogManager.LogError("billing failed " + tag, error);
            Log4Net.Log4net.Warn("ward note " + tag);

            LoggingEvent[] events = Logged();

            // The error event must carry the same exception object, not only its message.
            Assert.Contains(events, e => e.Level == Level.Error && e.RenderedMessage == "billing failed " + tag && e.ExceptionObject == error);
            Assert.Contains(events, e => e.Level == Level.Warn && e.RenderedMessage == "ward note " + tag);
        }

        [Fact]
        public void GetInParaLogsAMalformedStringAndReturnsNull()
        {
            // Counted first, so only events logged by this call are searched.
            int before = Logged().Length;

            // "EmpCode" has no = sign. GetInPara is expected to return null instead of throwing.
            Assert.Null(LoginHelper.GetInPara("EmpCode#DepartCode=0300"));

            LoggingEvent logged = Logged().Skip(before).First(e => e.Level == Level.Error);
            // The logged text starts with the default IndexOutOfRangeException message and names
            // GetInPara.
            Assert.StartsWith(new IndexOutOfRangeException().Message, logged.RenderedMessage);
            Assert.Contains("GetInPara", logged.RenderedMessage);
        }

        [Fact]
        public void WriteLogLeavesAnEventLogEntryUnderTheCallersSource()
        {
            string message = "transfer failed " + Guid.NewGuid();

            ErrHandler.ErrHandler.WriteLog(new ApplicationException(message), "ErrHandler", EventLogEntryType.Error, "AccountController");
            // A null exception must not throw.
            ErrHandler.ErrHandler.WriteLog((Exception)null, "ErrHandler", EventLogEntryType.Error, "AccountController");

            // Single fails if the GUID-tagged entry is missing or was written twice.
            EventLogEntry entry = new EventLog("ErrHandler").Entries.Cast<EventLogEntry>().Single(e => e.Message.StartsWith(message));
            Assert.Equal("AccountController", entry.Source);
            Assert.Equal(EventLogEntryType.Error, entry.EntryType);
            Assert.StartsWith(message, entry.Message);
        }
    }
}
