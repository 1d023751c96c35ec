using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration.Install;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using ADSyncService.ChangeDataProviders;
using UpdateManager;
using ADSyncService.Configuration;
using ADSyncService.Configuration.Service;
using ADSyncService.Configuration.SyncDataServiceProvider;

namespace ADSyncService.AdSync
{
	internal class AdSyncService
	{
		#region trace
		private static readonly TraceSwitch LogLevel =
			new TraceSwitch("ActiveDirectory.AdSync.AdSyncService", "Trace switch");
		#endregion

		private readonly ITracer Tracer;
		private readonly ISyncDataServiceFactory SyncServiceFactory;
		private readonly object Locker = new object();
		/// <summary>
		/// Used directly by full syncs, which cast its provider to AdChangeDataProvider, and also
		/// listed first in DataProviders for incremental change tracking.
		/// </summary>
		private readonly ChangeDataProviderContainer ADChangeDataProvider;
		private readonly ChangeDataProviderContainer[] DataProviders;
		/// <summary>
		/// IDs of operations queued to the thread pool and not yet reported back. Read and replaced
		/// only under Locker; ReportOperations swaps in a new list instead of mutating it.
		/// </summary>
		private List<int> PendingOperations = new List<int>();
		/// <summary>
		/// Filled from thread-pool workers and drained by ReportOperations, hence the synchronized
		/// wrappers; the drain also locks SyncRoot so the copy and Clear see the same set.
		/// </summary>
		private readonly Queue CompletedOperations = Queue.Synchronized(new Queue());
		private readonly Queue NotCompletedOperations = Queue.Synchronized(new Queue());
		private readonly SendDataHelper SendDataHelper;

		/// <summary>
		/// Registers this client with the sync server on first use and persists the returned ID.
		/// Holding Locker means concurrent callers cannot both register and end up with two IDs. A
		/// failed registration throws to the caller and leaves the stored ID empty, so the next
		/// read tries again.
		/// </summary>
		private Guid clientID
		{
			get
			{
				lock (Locker)
				{
					Tracer.TraceVerbose("clientID", "Loading from configuration");

					var result = ADSyncConfiguration.ClientID;
					if (result == Guid.Empty)
					{
						Tracer.TraceVerbose("clientID", "Registering");

						var service = this.SyncServiceFactory.GetService();
						try
						{
							var request = new RegisterClientRequest();
							request.clientInfo = new ClientInfo
							{
								Name = ADSyncConfiguration.GetClientName()
							};

							result = service.RegisterClient(request).RegisterClientResult;
						}
						finally
						{
							this.SyncServiceFactory.CloseChannel(service);
						}

						ADSyncConfiguration.ClientID = result;
					}

					Tracer.TraceVerbose("clientID", "Found");

					return result;
				}
			}
		}

		/// <summary>
		/// The update helper is configured and its saved state loaded once per process, before any
		/// instance exists, so UpdateService and SaveState can rely on it.
		/// </summary>
		static AdSyncService()
		{
			AdSyncService.InitUpdateHelper();
			UpdateHelper.LoadState();
		}

		public AdSyncService(ISyncDataServiceFactory syncServiceFactory)
		{
			var reportEventServiceFactory = new ReportEventServiceFactory(syncServiceFactory);
			this.Tracer = new Tracer(reportEventServiceFactory, LogLevel);
			this.SyncServiceFactory = syncServiceFactory;
			// Properties for AD tracking come from configuration and may trigger a server fetch
			// when none are stored; the password provider passes null because it takes no property
			// list.
			this.ADChangeDataProvider = new ChangeDataProviderContainer(
				new AdChangeDataProvider(reportEventServiceFactory),
				() => ADSyncConfiguration.AdSyncEnabled,
				() => this.GetPropertiesToLoad());
			this.DataProviders = new[] {
				ADChangeDataProvider,
				new ChangeDataProviderContainer(
					new AdChangePasswordProvider(reportEventServiceFactory),
					() => ADSyncConfiguration.PasswordSyncEnabled,
					() => null)
			};

			this.SendDataHelper = new SendDataHelper(this.Tracer, this.SyncServiceFactory);
		}

		private static void InitUpdateHelper()
		{
			UpdateHelper.InitConfiguration(new UpdateHelperConfig
			{
				LogLevel = AdSyncService.LogLevel,
				EventlogSource = ADSyncConfiguration.EventlogSource,
				EventLogLevel = ADSyncConfiguration.EventLogLevel,
				UpdateServiceURL = ADSyncConfiguration.UpdateService
			});
		}

		/// <summary>
		/// A full sync only queues data on SendDataHelper; sending happens later in SendData.
		/// SpecifiedObjects with null ObjectIDs, or an empty result, queues nothing and still counts as
		/// completed.
		/// </summary>
		private void ProcessFullSyncData(FullSyncOperation operation)
		{
			try
			{
				ICollection<ObjectData> fullData = null;
				switch (operation.SyncType)
				{
					case FullSyncType.AllObjects:
						fullData = ((AdChangeDataProvider)this.ADChangeDataProvider.Provider).GetData(operation.PropertiesToSync);
						break;
					case FullSyncType.SpecifiedObjects:
						if (operation.ObjectIDs != null)
						{
							fullData = ((AdChangeDataProvider)this.ADChangeDataProvider.Provider).GetData(
								operation.ObjectIDs, operation.PropertiesToSync);
						}

						break;
				}

				if ((fullData != null) && (fullData.Count > 0))
				{
					this.Tracer.TraceVerbose("ProcessFullSyncData", "Received Sync Requests: {0}.", fullData.Count);
					this.SendDataHelper.AddDataToSend(fullData);
				}
			}
			catch (Exception exception)
			{
				Tracer.TraceError("ProcessFullSyncData", "Exception: {0}", exception);
				// Rethrown so ProcessPendingOperation records the operation as not completed.
				throw;
			}
		}

		/// <summary>
		/// Runs on a thread-pool thread. Every operation ends in exactly one of the two report
		/// queues, including unknown types and failures, so it is eventually dropped from
		/// PendingOperations. A full sync while AD sync is disabled is reported as not completed.
		/// </summary>
		private void ProcessPendingOperation(Object pendingOperation)
		{
			var operation = (Operation)pendingOperation;
			var completed = false;
			try
			{
				if (operation is UpdateConfigurationOperation)
				{
					completed = this.UpdateConfiguration();
				}
				else if (operation is FullSyncOperation)
				{
					if (this.ADChangeDataProvider.IsEnabled())
					{
						this.ProcessFullSyncData((FullSyncOperation)operation);
						completed = true;
					}
				}
				else if (operation is UpdateServiceOperation)
				{
					this.UpdateService(true);
					completed = true;
				}
				else
				{
					this.Tracer.ReportMessage("ProcessPendingOperation", EventOptions.None,
						EventLogMessages.UnknownOperation,
						operation.GetType().Name, operation.OperationID);
				}
			}
			catch (Exception exception)
			{
				this.Tracer.ReportException("ProcessPendingOperation", exception, EventLogMessages.CannotProcessOperation,
					operation.GetType().Name, operation.OperationID);
			}

			if (completed)
			{
				// OperationID is nullable; .Value assumes the server always sets it, as
				// ProcessPendingOperations already does when queuing.
				CompletedOperations.Enqueue(operation.OperationID.Value);
			}
			else
			{
				NotCompletedOperations.Enqueue(operation.OperationID.Value);
			}
		}

		/// <summary>
		/// Takes a snapshot of the queue, reports it, and only then removes those IDs from
		/// PendingOperations. Until that removal, a repeated server offer of the same operation is
		/// ignored.
		/// </summary>
		private void ReportOperations(Queue operations, bool isCompleted)
		{
			try
			{
				if (operations.Count > 0)
				{
					var service = this.SyncServiceFactory.GetService();
					try
					{
						//получает список
						int[] operationIDs;
						lock (operations.SyncRoot)
						{
							// Copying and clearing under SyncRoot keeps IDs enqueued by workers at
							// this moment from being lost between the two steps.
							operationIDs = operations.Cast<int>().ToArray();
							operations.Clear();
						}

						var reportedOps = string.Join(", ", operationIDs.Select(o => o.ToString()).ToArray());
						try
						{
							if (isCompleted)
							{
								this.Tracer.TraceVerbose("ReportOperations", "Operations {0} completed", reportedOps);
								service.ReportCompletedOperations(new ReportCompletedOperationsRequest(this.clientID, operationIDs));
							}
							else
							{
								this.Tracer.TraceVerbose("ReportOperations", "Operations {0} not completed", reportedOps);
								service.ReportNotCompletedOperations(new ReportNotCompletedOperationsRequest(this.clientID, operationIDs));
							}

							lock (Locker)
							{
								this.PendingOperations = this.PendingOperations.Except(operationIDs).ToList();
							}
						}
						catch (Exception)
						{
							// On a failed report the IDs go back into the queue for the next cycle
							// and stay in PendingOperations, so they are neither rerun nor
							// forgotten.
							Array.ForEach(operationIDs, operationID => operations.Enqueue(operationID));
							throw;
						}
					}
					finally
					{
						this.SyncServiceFactory.CloseChannel(service);
					}
				}
			}
			catch (Exception exception)
			{
				if (isCompleted)
				{
					this.Tracer.ReportException("ReportCompletedOperations", exception, EventLogMessages.Error);
				}
				else
				{
					this.Tracer.ReportException("ReportNotCompletedOperations", exception, EventLogMessages.Error);
				}
			}
		}

		/// <summary>
		/// Applies every option the server returns. PropertiesToSync is stored as a comma-separated
		/// list with empty entries dropped, e.g. "mail,,cn" becomes ["mail","cn"]; other keys go
		/// through SetOption unchanged. A null PropertiesToSync value would throw on Split.
		/// </summary>
		private void UpdateClientConfiguration()
		{
			var service = this.SyncServiceFactory.GetService();
			try
			{
				this.Tracer.TraceVerbose("UpdateClientConfiguration", "Calling GetConfiguration");
				var options = service.GetConfiguration(new GetConfigurationRequest(this.clientID)).GetConfigurationResult;

				this.Tracer.TraceVerbose("UpdateClientConfiguration", "Updating configuration");
				foreach (var entry in options)
				{
					this.Tracer.TraceVerbose("UpdateConfiguration", "Config option {0}: {1}", entry.Key, entry.Value ?? "null");
					if (entry.Key.Equals("PropertiesToSync", StringComparison.InvariantCultureIgnoreCase))
					{
						ADSyncConfiguration.PropertiesToSync = entry.Value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
					}
					else
					{
						ADSyncConfiguration.SetOption(entry.Key, entry.Value);
					}
				}

				this.Tracer.TraceVerbose("UpdateConfiguration", "SyncDataService: {0}", ADSyncConfiguration.SyncDataService);
				Tracer.TraceVerbose("UpdateConfiguration", "UpdateService: {0}", ADSyncConfiguration.UpdateService);
			}
			catch (Exception exception)
			{
				this.Tracer.TraceError("UpdateClientConfiguration", "Exception: {0}", exception);
				throw;
			}
			finally
			{
				this.SyncServiceFactory.CloseChannel(service);
			}
		}

		private string[] GetPropertiesToLoad()
		{
			// An empty list counts as missing, so tracking can trigger a server round-trip on
			// every call while the server returns no properties.
			if (ADSyncConfiguration.PropertiesToSync == null || !ADSyncConfiguration.PropertiesToSync.Any())
			{
				this.UpdateClientConfiguration();
			}

			return ADSyncConfiguration.PropertiesToSync;
		}

		/// <summary>
		/// Providers are started in array order; a failure stops the loop, leaving earlier
		/// providers running, and returns false. Already started providers are left as they are.
		/// </summary>
		public bool StartTrackingChanges()
		{
			try
			{
				foreach (var provider in this.DataProviders)
				{
					this.Tracer.TraceVerbose("StartTrackingChanges", "Starting {0} provider ...", provider.ProviderName);
					if (!provider.Provider.IsStarted)
					{
						provider.Provider.Start();
						this.Tracer.TraceVerbose("StartTrackingChanges", "{0} provider started.", provider.ProviderName);
					}
					else
					{
						this.Tracer.TraceVerbose("StartTrackingChanges", "{0} provider is already started.", provider.ProviderName);
					}
				}

				return true;
			}
			catch (Exception exception)
			{
				this.Tracer.ReportException("StartTrackingChanges", exception, EventLogMessages.CannotStartTracking);
				return false;
			}
		}

		public void StopTrackingChanges()
		{
			try
			{
				foreach (var provider in this.DataProviders)
				{
					this.Tracer.TraceVerbose("StopTrackingChanges", "Stopping {0} provider ...", provider.ProviderName);
					if (provider.Provider.IsStarted)
					{
						provider.Provider.Stop();
						this.Tracer.TraceVerbose("StopTrackingChanges", "{0} provider stopped.", provider.ProviderName);
					}
					else
					{
						this.Tracer.TraceVerbose("StopTrackingChanges", "{0} provider is not started.", provider.ProviderName);
					}
				}
			}
			catch (Exception exception)
			{
				this.Tracer.ReportException("StopTrackingChanges", exception, EventLogMessages.Error);
			}
		}

		public void ProcessChangedData()
		{
			try
			{
				foreach (var provider in this.DataProviders)
				{
					try
					{
						// Data sources are refreshed every pass so configuration changes from the
						// server take effect without a restart.
						provider.Provider.DataSources = ADSyncConfiguration.GetDataSources();

						if (provider.IsEnabled())
						{
							var changesData = provider.Provider.GetChanges(provider.PropertiesToLoad());
							if (changesData.Count > 0)
							{
								this.Tracer.TraceVerbose("ProcessChangedData", "Provider {0} received Sync Requests: {1}.",
									provider.ProviderName, changesData.Count);
								this.SendDataHelper.AddDataToSend(changesData);
							}
						}
						else
						{
							this.Tracer.TraceVerbose("ProcessChangedData", "Provider {0} disabled.", provider.ProviderName);
							// A disabled provider still advances past its changes, so enabling it
							// later does not replay changes made while it was off.
							provider.Provider.SkipChanges();
						}
					}
					catch (Exception exception)
					{
						this.Tracer.ReportException("ProcessChangedData", exception, EventLogMessages.ErrorInProvider, provider.ProviderName);
					}
				}
			}
			catch (Exception exception)
			{
				this.Tracer.ReportException("ProcessChangedData", exception, EventLogMessages.Error);
			}
		}

		public void ClearSendData()
		{
			try
			{
				this.SendDataHelper.ClearSendData();
			}
			catch (Exception exception)
			{
				this.Tracer.ReportException("ClearSendData", exception, EventLogMessages.Error);
			}
		}

		public void SendData()
		{
			try
			{
				this.SendDataHelper.SendData();
			}
			catch (Exception exception)
			{
				this.Tracer.ReportException("SendData", exception, EventLogMessages.CannotSendData);
			}
		}

		public void SaveState()
		{
			try
			{
				//Вероятно, сохранить состояние провайдеров можно только если отправлены данные на сервер
				if (!this.SendDataHelper.HasDataToSend())
				{
					// Provider state is saved only once nothing is waiting to be sent, so unsent
					// changes are read again after a restart instead of being lost. Update state
					// is saved regardless.
					foreach (var provider in this.DataProviders)
					{
						try
						{
							provider.Provider.SaveState();
						}
						catch (Exception exception)
						{
							this.Tracer.ReportException("SaveState", exception, EventLogMessages.ErrorInProvider, provider.ProviderName);
						}
					}
				}

				UpdateHelper.SaveState();
			}
			catch (Exception exception)
			{
				this.Tracer.ReportException("SaveState", exception, EventLogMessages.Error);
			}
		}

		public void SkipChangedData()
		{
			try
			{
				foreach (var provider in this.DataProviders)
				{
					try
					{
						provider.Provider.DataSources = ADSyncConfiguration.GetDataSources();
						this.Tracer.TraceVerbose("SkipChangedData", "Skipping changes for {0} provider.", provider.ProviderName);
						provider.Provider.SkipChanges();
					}
					catch (Exception exception)
					{
						this.Tracer.ReportException("SkipChangedData", exception, EventLogMessages.ErrorInProvider, provider.ProviderName);
					}
				}
			}
			catch (Exception exception)
			{
				this.Tracer.ReportException("SkipChangedData", exception, EventLogMessages.Error);
			}
		}

		public void ProcessPendingOperations()
		{
			try
			{
				var service = this.SyncServiceFactory.GetService();
				try
				{
					// Reading clientID here may itself register the client on first run.
					var response = service.GetPendingOperations(new GetPendingOperationsRequest(this.clientID));
					var operations = response.GetPendingOperationsResult;
					if (operations.Length > 0)
					{
						this.Tracer.TraceVerbose("ProcessPendingOperations", "Received {0} operations", operations.Length);
						Array.ForEach(operations, operation =>
						{
							lock (Locker)
							{
								// Check and add happen under one lock so an operation the server
								// offers again before it is reported is not run twice.
								if (!PendingOperations.Contains(operation.OperationID.Value))
								{
									ThreadPool.QueueUserWorkItem(ProcessPendingOperation, operation);
									PendingOperations.Add(operation.OperationID.Value);
									this.Tracer.TraceVerbose("ProcessPendingOperations", "Operation {0} queued", operation.GetType().Name);
								}
								else
								{
									this.Tracer.TraceVerbose("ProcessPendingOperations", "Operation {0} found in queue", operation.GetType().Name);
								}
							}
						});
					}
				}
				finally
				{
					this.SyncServiceFactory.CloseChannel(service);
				}
			}
			catch (Exception exception)
			{
				this.Tracer.ReportException("ProcessPendingOperations", exception, EventLogMessages.Error);
			}
		}

		/// <summary>
		/// Completed operations are reported before not-completed ones; each queue fails
		/// independently.
		/// </summary>
		public void ReportOperations()
		{
			this.ReportOperations(CompletedOperations, true);
			this.ReportOperations(NotCompletedOperations, false);
		}

		public bool UpdateConfiguration()
		{
			try
			{
				this.Tracer.TraceVerbose("UpdateConfiguration", "Calling UpdateClientConfiguration");
				this.UpdateClientConfiguration();

				this.Tracer.TraceVerbose("UpdateConfiguration", "Calling InitUpdateHelper");
				// Re-initialized because the update service URL and event log level may have
				// changed with the new configuration.
				AdSyncService.InitUpdateHelper();

				return true;
			}
			catch (Exception exception)
			{
				this.Tracer.ReportException("UpdateConfiguration", exception, EventLogMessages.Error);
				return false;
			}
		}

		public void SendInformation()
		{
			try
			{
				var service = this.SyncServiceFactory.GetService();
				try
				{
					var process = Process.GetCurrentProcess();
					var info = ADSyncConfiguration.GetAllValues();
					// Overwrites any BaseOuDn value from configuration; the keys added below use
					// Add, which throws if configuration already holds that key, and the whole
					// report is then skipped.
					info["BaseOuDn"] = ADSyncConfiguration.GetDataSourcesString();
					info.Add("ClientName", ADSyncConfiguration.GetClientName());
					info.Add("DomainName", ADSyncConfiguration.GetDomainName());
					info.Add("DefaultNamingContext", ADSyncConfiguration.GetDefaultNamingContext());
					info.Add("LdapServerBinding", ADSyncConfiguration.GetLdapServerBinding());
					info.Add("AdSyncVersion", ADSyncConfiguration.AdSyncVersion.ToString());
					info.Add("OSVersion", ADSyncConfiguration.OSVersion);
					info.Add("CLRVersion", ADSyncConfiguration.CLRVersion.ToString());
					info.Add("CultureName", ADSyncConfiguration.CultureName);
					info.Add("WorkingSet64", process.WorkingSet64.ToString());


					// Call statistics are included only when the channel implementation exposes
					// them.
					ICallStatistics statService = service as ICallStatistics;
					if (statService != null)
					{
						Statistics statistics = statService.GetStatistics();

						string text = String.Format("Call: {0}, Retry: {1}, Error: {2}, Start: {3}",
							statistics.CallCount,
							statistics.RetryCount,
							statistics.ErrorCount,
							statistics.StartDate.ToString("G", DateTimeFormatInfo.InvariantInfo));

						info.Add("Stats", text);
					}


					this.Tracer.TraceVerbose("SendInformation", "Sending information");
					service.SetClientInformation(new SetClientInformationRequest(this.clientID, info));
				}
				finally
				{
					this.SyncServiceFactory.CloseChannel(service);
				}
			}
			catch (Exception exception)
			{
				this.Tracer.ReportException("SendInformation", exception, EventLogMessages.Error);
			}
		}

		public void UpdateService(bool force)
		{
			try
			{
				// Locked so cleanup does not overlap another UpdateService call, such as a forced
				// update from a pending operation running alongside the scheduled check.
				lock (Locker)
				{
					UpdateHelper.CleanUpUpdates();
				}

				if (!force)
				{
					if (!ADSyncConfiguration.AutoUpdateEnabled)
					{
						this.Tracer.TraceVerbose("UpdateService", "AutoUpdate is disabled");
						return;
					}

					// The scheduled update runs only inside the local window [UpdateLocalTime,
					// UpdateLocalTime + UpdateLocalPeriod]; e.g. 02:00 with a 1h period allows
					// 02:00–03:00. A window past midnight never matches times after 00:00, because
					// TimeOfDay wraps.
					if ((DateTime.Now.TimeOfDay < ADSyncConfiguration.UpdateLocalTime) ||
						(DateTime.Now.TimeOfDay > (ADSyncConfiguration.UpdateLocalTime + ADSyncConfiguration.UpdateLocalPeriod)))
					{
						this.Tracer.TraceVerbose("UpdateService", "Update skipped");
						return;
					}
				}

				var version = new UpdateManager.UpdateServiceReference.ApplicationVersion
				{
					AppID = ADSyncConfiguration.OSVersion.ToLowerInvariant().Contains("amd64") ?
						"YOUR-X64-APP-ID" :
						"YOUR-X86-APP-ID",
					Version = ADSyncConfiguration.AdSyncVersion.ToString()
				};
				string error;
				var updateInfo = UpdateHelper.GetUpdateInformation(version, !force, out error);

				if (updateInfo != null)
				{
					if (UpdateHelper.DownloadUpdate(updateInfo.UpdateID, out error))
					{
						if (UpdateHelper.RunUpdate(updateInfo.UpdateID, "UpdateADSync.exe", out error))
						{
							var message = updateInfo.RestartRequired ?
								EventLogMessages.UpdateStartedRestartRequired :
								EventLogMessages.UpdateStarted;

							this.Tracer.ReportMessage("UpdateService", EventOptions.ForceSendClient, message);
						}
						else
						{
							this.Tracer.ReportMessage("UpdateService", EventOptions.ForceSendClient,
								EventLogMessages.CannotStartUpdate, error ?? string.Empty);

							// A downloaded update that fails to start is removed; a failed
							// download leaves nothing to clean here.
							UpdateHelper.CleanUpUpdate(updateInfo.UpdateID);
						}
					}
					else
					{
						this.Tracer.ReportMessage("UpdateService", EventOptions.ForceSendClient,
							EventLogMessages.CannotDownloadUpdate, error ?? string.Empty);
					}
				}
				else
				{
					this.Tracer.TraceVerbose("UpdateService", "No update for '{0}', version '{1}', error: {2}",
						version.AppID, version.Version, error ?? string.Empty);
				}
			}
			catch (Exception exception)
			{
				this.Tracer.ReportException("UpdateService", exception, EventLogMessages.Error);
			}
		}
	}
}
