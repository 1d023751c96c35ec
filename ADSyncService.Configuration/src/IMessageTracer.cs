/*
 * Declares the tracing contracts. IMessageTracer writes trace lines at four severities, exposes
 * IsTrace flags for each one and offers TraceMessage with an explicit condition. It also writes
 * EventLogMessage entries. IClientEventTracer reports exceptions and messages, with EventOptions
 * passed into ReportMessage. ITracer combines both contracts, so a single object can fill both
 * roles.
 */
using System;

namespace ADSyncService.Configuration
{
	/// <summary>
	/// None is the default value, 0. The two Force options are the only alternatives ReportMessage
	/// can receive.
	/// </summary>
	public enum EventOptions
	{
		None,
		ForceSendClient,
		ForceLogAndSend,
	}

	/// <summary>
	/// Levels compared with EventLogLevel and ClientEventLevel: a sink takes a message whose level
	/// is at or below its own.
	/// </summary>
	public enum ADSyncEventLogLevel
	{
		Error = 1,
		Warning = 2,
		Info = 3,
		Debug = 4,
	}

	public interface IMessageTracer
	{
		bool IsTraceVerbose { get; }
		bool IsTraceInfo { get; }
		bool IsTraceWarning { get; }
		bool IsTraceError { get; }
		void TraceMessage(bool condition, string name, string message, params object[] args);
		void WriteEventLogEntry(EventLogMessage message, params object[] args);
		void TraceError(string name, string message, params object[] args);
		void TraceWarning(string name, string message, params object[] args);
		void TraceInfo(string name, string message, params object[] args);
		void TraceVerbose(string name, string message, params object[] args);
	}

	public interface IClientEventTracer
	{
		void ReportException(string name, Exception ex, EventLogMessage message, params object[] args);
		void ReportMessage(string name, EventOptions options, EventLogMessage message, params object[] args);

	}

	public interface ITracer : IMessageTracer, IClientEventTracer
	{
	}
}
