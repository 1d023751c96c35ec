/*
 * Defines the fixed catalogue of event log messages the service can write. Each entry is a shared
 * EventLogMessage that pairs a numeric EventID, a message text and an EventLogEntryType severity.
 * The tracer interfaces accept an EventLogMessage together with params arguments, which go with
 * texts that have numbered composite-format slots such as {0} and {1}. The IDs are grouped by
 * their hundreds digit into functional areas, and no ID appears twice in the class.
 */
using System;
using System.Diagnostics;

namespace ADSyncService.Configuration
{
	/// <summary>
	/// The static readonly fields are created once, when the class is first initialised, and all
	/// callers share them. To add a message, add a field with an unused EventID inside the hundred
	/// that matches its area.
	/// </summary>
	public static class EventLogMessages
	{
		/// <summary>
		/// The 110xx group holds general messages. OperationAborted takes the operation name in {0}
		/// and is only a Warning, because its text says the operation will be retried. Error has no
		/// slot.
		/// </summary>
		public static readonly EventLogMessage OperationAborted = new EventLogMessage { EventID = 11001, Message = "'{0}' operation was aborted and will be retried.", Type = EventLogEntryType.Warning };
		public static readonly EventLogMessage Error = new EventLogMessage { EventID = 11002, Message = "Error.", Type = EventLogEntryType.Error };
		
		/// <summary>
		/// The 111xx group covers password handling. Every entry except CannotStopPasswordRpc takes
		/// one slot, which holds an object or account name according to its text.
		/// </summary>
		public static readonly EventLogMessage PasswordReceived = new EventLogMessage { EventID = 11101, Message = "Password received for {0}", Type = EventLogEntryType.Information };
		public static readonly EventLogMessage PasswordSent = new EventLogMessage { EventID = 11102, Message = "Password sent for {0}", Type = EventLogEntryType.Information };
		public static readonly EventLogMessage CannotQueuePassword = new EventLogMessage { EventID = 11103, Message = "Failed to enqueue password change request for '{0}'", Type = EventLogEntryType.Error };
		public static readonly EventLogMessage CannotGetPassword = new EventLogMessage { EventID = 11104, Message = "Cannot get password for object with name {0}", Type = EventLogEntryType.Error };
		public static readonly EventLogMessage CannotStopPasswordRpc = new EventLogMessage { EventID = 11105, Message = "PasswordSync RPC Server failed to stop.", Type = EventLogEntryType.Error };
		public static readonly EventLogMessage CannotFindObjectByName = new EventLogMessage { EventID = 11106, Message = "Can not find object with name: {0}", Type = EventLogEntryType.Error };
		
		/// <summary>
		/// The 112xx group covers reading objects and sending their data. CannotSendData and
		/// ADError have no slot, and each of the other entries takes exactly one.
		/// </summary>
		public static readonly EventLogMessage CannotSendObjectData = new EventLogMessage { EventID = 11201, Message = "Cannot send object data {0}", Type = EventLogEntryType.Error };
		public static readonly EventLogMessage CannotSendData = new EventLogMessage { EventID = 11202, Message = "Cannot send data.", Type = EventLogEntryType.Error};
		public static readonly EventLogMessage ADError = new EventLogMessage { EventID = 11203, Message = "AD error.", Type = EventLogEntryType.Error };
		public static readonly EventLogMessage CannotGetObject = new EventLogMessage { EventID = 11204, Message = "Cannot get {0} object.", Type = EventLogEntryType.Error };
		public static readonly EventLogMessage CannotGetAttributeValue = new EventLogMessage { EventID = 11205, Message = "Cannot get object data for {0} attribute.", Type = EventLogEntryType.Error };
		public static readonly EventLogMessage CannotGetObjectsInPath = new EventLogMessage { EventID = 11206, Message = "Cannot get objects in {0}", Type = EventLogEntryType.Error };
		public static readonly EventLogMessage ErrorInProvider = new EventLogMessage { EventID = 11207, Message = "Exception in provider {0}", Type = EventLogEntryType.Error };
		public static readonly EventLogMessage ErrorDataIsRemoved = new EventLogMessage { EventID = 11208, Message = "Error Data for {0} object is removed.", Type = EventLogEntryType.Error };

		/// <summary>
		/// The 113xx group uses two slots. For example, CannotProcessOperation with the arguments
		/// "Add" and "user1" would read "Cannot process Add user1.". UnknownOperation is logged as
		/// a Warning, not an Error.
		/// </summary>
		public static readonly EventLogMessage CannotProcessOperation = new EventLogMessage { EventID = 11301, Message = "Cannot process {0} {1}.", Type = EventLogEntryType.Error };
		public static readonly EventLogMessage UnknownOperation = new EventLogMessage { EventID = 11302, Message = "Unknown operation: {0} {1}", Type = EventLogEntryType.Warning };
		
		/// <summary>
		/// The 114xx group covers updates. The two update messages without slots are Information,
		/// and the two failure messages put the error text in {0}.
		/// </summary>
		public static readonly EventLogMessage UpdateStarted = new EventLogMessage { EventID = 11401, Message = "Update started.", Type = EventLogEntryType.Information };
		public static readonly EventLogMessage UpdateStartedRestartRequired = new EventLogMessage { EventID = 11402, Message = "Update started. Restart is required.", Type = EventLogEntryType.Information };
		public static readonly EventLogMessage CannotStartUpdate = new EventLogMessage { EventID = 11403, Message = "Cannot start update, error: {0}", Type = EventLogEntryType.Error };
		public static readonly EventLogMessage CannotDownloadUpdate = new EventLogMessage { EventID = 11404, Message = "Cannot download update, error: {0}", Type = EventLogEntryType.Error };
		
		/// <summary>
		/// The 115xx group covers service setup. Failing to set delayed autostart or failure
		/// options is only a Warning. Both PasswordFilter failure texts take two slots, separated
		/// by a carriage return and line feed, so the second argument starts on its own line.
		/// </summary>
		public static readonly EventLogMessage CannotSetDelayedAutostart = new EventLogMessage { EventID = 11501, Message = "Cannot set DelayedAutostart: {0}", Type = EventLogEntryType.Warning };
		public static readonly EventLogMessage CannotSetFailureOptions = new EventLogMessage { EventID = 11502, Message = "Cannot set failure options: {0}", Type = EventLogEntryType.Warning };
		public static readonly EventLogMessage PasswordFilterRemoved = new EventLogMessage { EventID = 11503, Message = "Successfully unregistered 'PasswordFilter' notification package.", Type = EventLogEntryType.Information };
		public static readonly EventLogMessage CannotRemovePasswordFilter = new EventLogMessage { EventID = 11504, Message = "Failed to un-register 'PasswordFilter' notification package: {0} \r\n {1}", Type = EventLogEntryType.Error };
		public static readonly EventLogMessage PasswordFilterAdded = new EventLogMessage { EventID = 11505, Message = "Successfully registered 'PasswordFilter' notification package.", Type = EventLogEntryType.Information };
		public static readonly EventLogMessage CannotAddPasswordFilter = new EventLogMessage { EventID = 11506, Message = "Failed to register 'PasswordFilter' notification package: {0} \r\n {1}", Type = EventLogEntryType.Error };

		/// <summary>
		/// The 116xx group covers the service lifecycle. CannotStartService has two slots,
		/// CannotStartTracking has none, and the other three are plain Information texts.
		/// </summary>
		public static readonly EventLogMessage CannotStartService = new EventLogMessage { EventID = 11601, Message = "Cannot start service {0} time: {1}", Type = EventLogEntryType.Error };
		public static readonly EventLogMessage CannotStartTracking = new EventLogMessage { EventID = 11602, Message = "Cannot start tracking changes.", Type = EventLogEntryType.Error };
		public static readonly EventLogMessage ServiceInitialized = new EventLogMessage { EventID = 11603, Message = "Service initialized.", Type = EventLogEntryType.Information };
		public static readonly EventLogMessage ServiceStarted = new EventLogMessage { EventID = 11604, Message = "Service started.", Type = EventLogEntryType.Information };
		public static readonly EventLogMessage ServiceStopped = new EventLogMessage { EventID = 11605, Message = "Service stopped.", Type = EventLogEntryType.Information };
	}
}
