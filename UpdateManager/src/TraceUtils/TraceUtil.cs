namespace TraceUtils
{
    using System.Diagnostics;

    /// <summary>
    /// Utility to log various messages
    /// </summary>
    public class TraceUtil
    {
        #region constants & data members
        /// <summary>
        /// Set trace switch using the switch value defined in the machine.config or the app.config:
        /// 
        /// Level switch value
        /// ------------------
        /// 0    Off
        /// 1    Error
        /// 2    Warning
        /// 3    Info
        /// 4    Verbose
        /// 
        /// If switch value is not found, the default value is 0:
        /// - Trace statements are written to VS output windows (debug trace listener) 
        ///   when the application is started directly by running Debug/bin/app.exe (not attached to debugger)
        /// - No trace messages when debugging (because default trace listener is disabled when 
        ///   application is attached to the debugger)
        ///   
        /// </summary>
        public static TraceSwitch LogLevel = new TraceSwitch("SetupHelper", "Trace switch");
        public static string EventlogSource = "SetupHelperService";
        public static int EventLogLevel = (int)TraceLevel.Error;

        /// <summary>
        /// Log a message to Windows event log
        /// </summary>
        /// <param name="message">message to be written into the log</param>
        public static void WriteEventLogEntry(string message, EventLogEntryType type)
        {
            EventLog.WriteEntry(TraceUtil.EventlogSource, message, type);
        }

        /// <summary>
        /// Write a message to trace listeners
        /// </summary>
        /// <param name="className">class where message was generated</param>
        /// <param name="message">message to be written into the trace listener</param>
        public static void TraceMessage(bool condition, string className, string name, string message)
        {
            className = (string.IsNullOrEmpty(className) ? className : className + " ");
            Trace.WriteLineIf(condition, string.Format("[{0}{1} {2}] {3}",
                className, name, System.DateTime.Now.ToString("MM/dd, HH:mm:ss"), message));
        }

        /// <summary>
        /// Write a message to trace listeners
        /// </summary>
        /// <param name="name">name of a location where message was generated</param>
        /// <param name="message">message to be written into the trace listener</param>
        public static void TraceMessage(bool condition, string name, string message)
        {
            TraceUtil.TraceMessage(condition, null, name, message);
        }

        /// <summary>
        /// Write a message to trace listeners
        /// </summary>
        /// <param name="message">message to be written into the trace listener</param>
        public static void TraceMessage(bool condition, string message)
        {
            Trace.WriteLineIf(condition, message);
        }

        /// <summary>
        /// Report a message
        /// </summary>
        /// <param name="name">name of a location where message was generated</param>
        /// <param name="logLevel">TraceSwitch</param>
        /// <param name="message">message to write</param>
        public static void ReportMessage(TraceSwitch logLevel, EventLogEntryType type, string name, string message)
        {
            bool condition = false;
            int level = (int) TraceLevel.Verbose;
            switch (type)
            {
                case EventLogEntryType.Error:   
                    condition = logLevel.TraceError;
                    level = (int) TraceLevel.Error;
                    break;
                case EventLogEntryType.Warning:
                    condition = logLevel.TraceWarning;
                    level = (int)TraceLevel.Warning;
                    break;
                case EventLogEntryType.Information:
                    condition = logLevel.TraceInfo;
                    level = (int)TraceLevel.Info;
                    break;
            }

            bool writeToEventLog = (TraceUtil.EventLogLevel >= level);

            TraceUtil.TraceMessage(condition, name, message);
            if (writeToEventLog)
            {
                TraceUtil.WriteEventLogEntry(message, type);
            }
        }
        #endregion
    }
}
