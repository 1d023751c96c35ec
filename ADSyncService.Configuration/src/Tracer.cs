/*
 * Routes diagnostic messages to up to three outputs: the trace listeners, the Windows event log
 * and the sync service. ClientEventTracer chooses the outputs for each message from its entry
 * type, the trace switch, the configured event levels and the caller's options. It sends service
 * events on the thread pool, so callers never wait on the network. MessageTracer formats text and
 * writes trace lines under a TraceSwitch, and Tracer is a MessageTracer that hands itself to a
 * ClientEventTracer, so client reports and plain tracing share one switch.
 */
namespace ADSyncService.Configuration
{
    using ADSyncService.Configuration.Service;
    using ADSyncService.Configuration.SyncDataServiceProvider;
    using System;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading;

    /// <summary>
    /// Used to send events from Azure AD Synchronization to the Sync service.
    /// </summary>
    public class ClientEventTracer : IClientEventTracer
    {
        private readonly IReportEventServiceFactory eventServiceFactory;

        private readonly IMessageTracer messageTracer;

        public ClientEventTracer(IReportEventServiceFactory eventServiceFactory, IMessageTracer messageTracer)
        {
            this.eventServiceFactory = eventServiceFactory;
            this.messageTracer = messageTracer;
        }

        /// <summary>
        /// The report runs on a thread-pool thread, so errors from the factory, the call or closing
        /// the channel are traced instead of reaching the caller; the finally closes the channel
        /// even when ReportEvent throws.
        /// </summary>
        private void SendClientEvent(EventLogEntryType type, string message)
        {
            ThreadPool.QueueUserWorkItem(
                state =>
                {
                    try
                    {
                        IReportEventService reportEventService = this.eventServiceFactory.GetService();
                        try
                        {
                            // The type is sent as the enum name, such as Warning, and the time
                            // stamp is UTC.
                            SyncEvent syncEvent = new SyncEvent
                            {
                                ClientID = ADSyncConfiguration.ClientID,
                                DateStamp = DateTime.UtcNow,
                                EventMessage = message,
                                EventType = type.ToString()
                            };

                            reportEventService.ReportEvent(new ReportEventRequest(syncEvent));
                        }
                        finally
                        {
                            this.eventServiceFactory.CloseChannel(reportEventService);
                        }
                    }
                    catch (Exception ex)
                    {
                        this.messageTracer.TraceError("SendClientEvent", "Exception: {0}", ex);
                    }
                });
        }

        public void ReportMessage(string name, EventOptions options, EventLogMessage message, params object[] args)
        {
            try
            {
                bool messageTraceEnabled = false;
                // Entry types other than Error, Warning and Information keep the Debug level and
                // leave trace output off.
                int eventTypeLevel = (int)ADSyncEventLogLevel.Debug;
                switch (message.Type)
                {
                    case EventLogEntryType.Error:
                        messageTraceEnabled = this.messageTracer.IsTraceError;
                        eventTypeLevel = (int)ADSyncEventLogLevel.Error;
                        break;
                    case EventLogEntryType.Warning:
                        messageTraceEnabled = this.messageTracer.IsTraceWarning;
                        eventTypeLevel = (int)ADSyncEventLogLevel.Warning;
                        break;
                    case EventLogEntryType.Information:
                        messageTraceEnabled = this.messageTracer.IsTraceInfo;
                        eventTypeLevel = (int)ADSyncEventLogLevel.Info;
                        break;
                    default:
                        break;
                }

                // For a Warning, a client event goes out when the configured client level is at
                // least the Warning level, or when the options force sending; ForceSendClient
                // forces only sending, while ForceLogAndSend forces both sending and logging.
                bool sendClientEvent = ADSyncConfiguration.ClientEventLevel >= eventTypeLevel || options == EventOptions.ForceSendClient || options == EventOptions.ForceLogAndSend;
                bool logEvent = ADSyncConfiguration.EventLogLevel >= eventTypeLevel || options == EventOptions.ForceLogAndSend;

                // Formatting is skipped when no output wants the message.
                if (messageTraceEnabled || logEvent || sendClientEvent)
                {
                    string formattedMessage = MessageTracer.SafeFormat(message.Message, args);
                    if (messageTraceEnabled)
                    {
                        // The text is already formatted and the args are empty, so SafeFormat
                        // passes it through and braces in it cannot break formatting.
                        this.messageTracer.TraceMessage(messageTraceEnabled, name, formattedMessage, new object[] { });
                    }

                    if (logEvent)
                    {
                        // The event log path formats again from the original message and args.
                        this.messageTracer.WriteEventLogEntry(message, args);
                    }

                    if (sendClientEvent)
                    {
                        this.SendClientEvent(message.Type, formattedMessage);
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception text is passed with empty args, so it is written as is.
                this.messageTracer.TraceError("ReportMessage", ex.ToString(), new object[] { });
            }
        }

        public void ReportException(string name, Exception ex, EventLogMessage message, params object[] args)
        {
            // The exception text is appended to a copy, so the shared message keeps its text. "Sync
            // failed" becomes "Sync failed Exception: ...", and an empty message becomes "Exception: ...".
            message = new EventLogMessage { EventID = message.EventID, Type = message.Type, Message = (String.IsNullOrEmpty(message.Message) ? String.Empty : (message.Message + " ")) + String.Format("Exception: {0}", ex) };
            // An abort is reported as the OperationAborted message under the normal level rules,
            // with the full text only traced at error level; any other exception is logged and
            // sent regardless of levels.
            if (ex is ThreadAbortException)
            {
                this.ReportMessage(name, EventOptions.None, EventLogMessages.OperationAborted, name);
                this.messageTracer.TraceError(name, message.Message, args);
            }
            else
            {
                this.ReportMessage(name, EventOptions.ForceLogAndSend, message, args);
            }
        }
    }

    public class MessageTracer : IMessageTracer
    {
        /// <summary>
        /// Static switch named TraceUtil, used by the parameterless constructors when no switch is
        /// supplied.
        /// </summary>
        public static TraceSwitch logLevel = new TraceSwitch("TraceUtil", "Trace switch");

        private readonly TraceSwitch LogLevel;

        public bool IsTraceVerbose { get { return this.LogLevel.TraceVerbose; } }
        public bool IsTraceInfo { get { return this.LogLevel.TraceInfo; } }
        public bool IsTraceWarning {get { return this.LogLevel.TraceWarning; }}
        public bool IsTraceError { get { return this.LogLevel.TraceError; } }

        public MessageTracer(TraceSwitch logLevel)
        {
            this.LogLevel = logLevel;
        }

        public MessageTracer()
            : this(logLevel)
        {
        }

        public void WriteEventLogEntry(EventLogMessage message, params object[] args)
        {
            try
            {
                string formattedMessage = SafeFormat(message.Message, args);
                // Failures writing the entry are traced rather than thrown.
                EventLog.WriteEntry(ADSyncConfiguration.EventlogSource, formattedMessage, message.Type, message.EventID);
            }
            catch (Exception ex)
            {
                TraceError("WriteEventLogEntry", ex.ToString());
            }
        }

        public void TraceMessage(bool condition, string name, string message, params object[] args)
        {
            // Returns before formatting when the level is off, so disabled calls cost little.
            if (!condition)
            {
                return;
            }

            message = MessageTracer.SafeFormat(message, args);
            // Lines carry the local month/day and 24-hour time, with no year.
            Trace.WriteLine(String.Format("[{0} {1}] {2}", name, DateTime.Now.ToString("MM/dd, HH:mm:ss"), message));
        }

        public void TraceError(string name, string message, params object[] args)
        {
            // Each level helper passes the matching switch flag as the condition.
            this.TraceMessage(this.LogLevel.TraceError, name, message, args);
        }

        public void TraceWarning(string name, string message, params object[] args)
        {
            this.TraceMessage(this.LogLevel.TraceWarning, name, message, args);
        }

        public void TraceInfo(string name, string message, params object[] args)
        {
            this.TraceMessage(this.LogLevel.TraceInfo, name, message, args);
        }

        public void TraceVerbose(string name, string message, params object[] args)
        {
            this.TraceMessage(this.LogLevel.TraceVerbose, name, message, args);
        }

        /// <summary>
        /// With null or empty args the message comes back untouched, braces included; otherwise
        /// String.Format runs, so "Count {0}" with 5 gives "Count 5", and a bad pattern is traced
        /// and returned unformatted.
        /// </summary>
        public static string SafeFormat(string message, params object[] args)
        {
            if (args != null && args.Any())
            {
                try
                {
                    message = String.Format(message, args);
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(String.Format("Cannot format message '{0}', error: {1}", message, ex));
                }
            }

            return message;
        }
    }

    public class Tracer : MessageTracer, ITracer
    {
        private readonly IClientEventTracer clientEventTracer;

        public Tracer(IReportEventServiceFactory eventServiceFactory)
            : this(eventServiceFactory, MessageTracer.logLevel)
        {
        }

        public Tracer(IReportEventServiceFactory eventServiceFactory, TraceSwitch logLevel)
            : base(logLevel)
        {
            // Passes itself as the message tracer, so client events use this instance's switch and
            // event log writer.
            this.clientEventTracer = new ClientEventTracer(eventServiceFactory, this);
        }

        public void ReportException(string name, Exception ex, EventLogMessage message, params object[] args)
        {
            this.clientEventTracer.ReportException(name, ex, message, args);
        }

        public void ReportMessage(string name, EventOptions options, EventLogMessage message, params object[] args)
        {
            this.clientEventTracer.ReportMessage(name, options, message, args);
        }
    }

    /// <summary>
    /// Message is a composite format pattern filled from the args at output time, and EventID is
    /// the event log id.
    /// </summary>
    public class EventLogMessage
    {
        public System.Diagnostics.EventLogEntryType Type { get; set; }

        public string Message { get; set; }

        public int EventID { get; set; }
    }
}
