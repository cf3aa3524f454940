/*
 * Writes messages to the Windows event log under a source name and entry type that start with
 * fixed defaults and can be changed only through write-only setters. GetLog hands out one lazily
 * created shared instance, though the public constructor still allows separate ones.
 */
using System;
using System.Diagnostics;

namespace Printer
{
    public class Log
    {
        private String eventSourceName;		// 日志服务的来源(应该通过Management创建)
        private EventLogEntryType eventLogType;     // 日志的类型
        private static Log log;

        public static Log GetLog()
        {
            if (log == null)
            {
                log= new Log();
            }
            return log;
        }

        public Log()
        {
            this.eventSourceName = "ECookBookService.Printer";
            this.eventLogType = EventLogEntryType.Information;

        }

        public String EventSourceName
        {
            set { this.eventSourceName = value; }
        }

        public EventLogEntryType EventLogType
        {
            set { this.eventLogType = value; }
        }

        public void LogEvent(String message)
        {
            // Creating a source needs administrative rights; it is registered once under the
            // Application log so that this and later WriteEntry calls can find it.
            if (!EventLog.SourceExists(this.eventSourceName))
            {
                EventLog.CreateEventSource(this.eventSourceName, "Application");
            }
            EventLog.WriteEntry(this.eventSourceName, message, this.eventLogType);
        }
    }
}
