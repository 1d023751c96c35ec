/*
 * Writes messages to trace listeners and, when they are severe enough, to the Windows event log
 * under one shared source. ReportMessage routes by entry type, picking a TraceSwitch flag and a
 * numeric level, then calls TraceMessage and WriteEventLogEntry.
 */
using System;
using System.Diagnostics;

namespace TraceUtils {
  public class TraceUtil
  {
      public static TraceSwitch LogLevel = new TraceSwitch("SetupHelper", "Trace switch");
      public static string EventlogSource = "SetupHelperService";
      /// <summary>
      /// Lower numbers are more severe here; with the default Error (1), ReportMessage sends only
      /// errors to the event log.
      /// </summary>
      public static int EventLogLevel = (int)EventLogEntryType.Error;

      public static void WriteEventLogEntry(string message, EventLogEntryType type)
      {
          EventLog.WriteEntry(EventlogSource, message, type);
      }


      public static void TraceMessage(bool condition, string className, string name, string message)
      {
          // Adds a separator only after a non-empty class name, giving "[Svc Start <time>] msg" or
          // "[Start <time>] msg".
          className = !string.IsNullOrEmpty(className) ? className + " " : className;
          Trace.WriteLineIf(condition, String.Format("[{0}{1} {2}] {3}", className, name, DateTime.Now.ToString("MM/dd, HH:mm:ss"), message));
      }

      public static void TraceMessage(bool condition, string name, string message)
      {
          TraceUtil.TraceMessage(condition, null, name, message);
      }

      public static void TraceMessage(bool condition, string message)
      {
          Trace.WriteLineIf(condition, message);
      }

      public static void ReportMessage(TraceSwitch logLevel, EventLogEntryType type, string name, string message)
      {
          bool traceLevel = false;
          int eventLogLevel = (int)EventLogEntryType.Information;

          switch (type)
          {
              case EventLogEntryType.Error:
                  traceLevel = logLevel.TraceError;
                  eventLogLevel = (int)EventLogEntryType.Error;
                  break;
              case EventLogEntryType.Warning:
                  traceLevel = logLevel.TraceWarning;
                  eventLogLevel = (int)EventLogEntryType.Warning;
                  break;
              case EventLogEntryType.Information:
                  traceLevel = logLevel.TraceInfo;
                  eventLogLevel = (int)TraceLevel.Info;
                  break;
          }
          // Information uses TraceLevel.Info, value 3, so it is logged once EventLogLevel is 3 or
          // more; other entry types keep level 4 and are never traced.
          bool doEventLog = EventLogLevel >= eventLogLevel;
          TraceUtil.TraceMessage(traceLevel, name, message);
          if(doEventLog)
              TraceUtil.WriteEventLogEntry(message, type);
      }
  }
}
