using System;
using System.Diagnostics;
using System.ServiceProcess;
using System.Threading;
using ADSyncService.AdSync;
using ADSyncService.Configuration;
using ADSyncService.Configuration.Service;

namespace ADSyncService
{
	/// <summary>
	/// The Windows service: starts change tracking and runs the sync, operations and management
	/// passes on their configured intervals.
	/// </summary>
	internal class AdSyncWinService : ServiceBase
	{
		private static readonly TraceSwitch LogLevel =
			new TraceSwitch("ActiveDirectory.AdSync.AdSyncWinService", "Trace switch");

		private ITracer Tracer;
		private AdSyncService AdSyncService;
		private TimedPass[] Passes = new TimedPass[0];

		public AdSyncWinService()
		{
			this.ServiceName = "ADSync";
		}

		protected override void OnStart(string[] args)
		{
			var syncServiceFactory = new SyncDataServiceFactory { UseRetryService = true };
			this.Tracer = new Tracer(new ReportEventServiceFactory(syncServiceFactory), LogLevel);
			try
			{
				this.AdSyncService = new AdSyncService(syncServiceFactory);
				this.Tracer.ReportMessage("OnStart", EventOptions.None, EventLogMessages.ServiceInitialized);

				this.AdSyncService.UpdateConfiguration();
				this.AdSyncService.StartTrackingChanges();
				this.Passes = new[]
				{
					new TimedPass("Sync", this.SyncPass, () => ADSyncConfiguration.SyncIntervalMilliseconds, this.Tracer),
					new TimedPass("Operations", this.OperationsPass, () => ADSyncConfiguration.OperationsIntervalMilliseconds, this.Tracer),
					new TimedPass("Management", this.ManagementPass, () => ADSyncConfiguration.ManagementIntervalMilliseconds, this.Tracer)
				};

				this.Tracer.ReportMessage("OnStart", EventOptions.None, EventLogMessages.ServiceStarted);
			}
			catch (Exception exception)
			{
				this.Tracer.ReportException("OnStart", exception, EventLogMessages.CannotStartService, this.ServiceName, DateTime.Now);
				throw;
			}
		}

		protected override void OnStop()
		{
			Array.ForEach(this.Passes, pass => pass.Stop());
			this.AdSyncService.StopTrackingChanges();
			this.AdSyncService.SaveState();
			this.Tracer.ReportMessage("OnStop", EventOptions.None, EventLogMessages.ServiceStopped);
		}

		private void SyncPass()
		{
			if (ADSyncConfiguration.ClientEnabled && ADSyncConfiguration.SyncEnabled)
			{
				this.AdSyncService.ProcessChangedData();
				this.AdSyncService.SendData();
			}
			else
			{
				this.AdSyncService.SkipChangedData();
				this.AdSyncService.ClearSendData();
			}

			this.AdSyncService.SaveState();
		}

		private void OperationsPass()
		{
			this.AdSyncService.ProcessPendingOperations();
			this.AdSyncService.ReportOperations();
		}

		private void ManagementPass()
		{
			this.AdSyncService.UpdateConfiguration();
			this.AdSyncService.SendInformation();
			this.AdSyncService.UpdateService(false);
		}

		/// <summary>
		/// A one-shot timer set again after each run, so a pass never overlaps itself and reads
		/// its interval anew each time.
		/// </summary>
		private sealed class TimedPass
		{
			private readonly string name;
			private readonly Action action;
			private readonly Func<int> interval;
			private readonly ITracer tracer;
			private readonly object running = new object();
			private readonly Timer timer;
			private bool stopped;

			public TimedPass(string name, Action action, Func<int> interval, ITracer tracer)
			{
				this.name = name;
				this.action = action;
				this.interval = interval;
				this.tracer = tracer;
				this.timer = new Timer(this.Run, null, interval(), Timeout.Infinite);
			}

			private void Run(object state)
			{
				lock (this.running)
				{
					if (this.stopped)
					{
						return;
					}

					try
					{
						this.action();
					}
					catch (Exception exception)
					{
						this.tracer.ReportException(this.name, exception, EventLogMessages.Error);
					}

					this.timer.Change(this.interval(), Timeout.Infinite);
				}
			}

			/// <summary>
			/// Waits for a run in progress to end.
			/// </summary>
			public void Stop()
			{
				lock (this.running)
				{
					this.stopped = true;
					this.timer.Dispose();
				}
			}
		}
	}
}
