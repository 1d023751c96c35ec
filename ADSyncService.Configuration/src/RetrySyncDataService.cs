/*
 * Wraps a sync data service factory so that each call gets a fresh service from getService, runs
 * the request, and always passes the service to closeService. Timeouts and communication errors
 * are retried with a doubling delay capped at ten seconds. Other errors, or running out of
 * retries, rethrow the exception. Calls, errors and retries are counted in a shared Statistics
 * object that GetStatistics copies and ClearStatistics replaces.
 */
using System;
using System.ServiceModel;
using System.Threading;

namespace ADSyncService.Configuration
{
	using SyncDataServiceProvider;

	public class RetrySyncDataService : ISyncDataService, ICallStatistics
	{
		readonly IMessageTracer tracer;
		readonly Func<ISyncDataService> getService;
		readonly Action<ISyncDataService> closeService;
		/// <summary>
		/// These retry settings can be changed after construction through UpdateConfiguration.
		/// </summary>
		int retryCount;
		TimeSpan retryInterval;
		Statistics statistics;

		/// <summary>
		/// Calls getService once to refuse wrapping another RetrySyncDataService, and closes that
		/// probe service in a finally block even when it throws.
		/// </summary>
		public RetrySyncDataService(Func<ISyncDataService> getService, Action<ISyncDataService> closeService, int retryCount, TimeSpan retryInterval, IMessageTracer tracer, Statistics initStats)
		{
			Guard.ArgumentNotNull(getService, "getService");
			Guard.ArgumentNotNull(closeService, "closeService");
			Guard.ArgumentNotNull(tracer, "tracer");

			this.tracer = tracer;

			var service = getService();
			try
			{
				if (service is RetrySyncDataService)
					throw new ArgumentException("service is of type RetrySyncDataService");
			}
			finally
			{
				closeService(service);
			}

			this.getService = getService;
			this.closeService = closeService;
			UpdateConfiguration(retryCount, retryInterval);

			if (initStats != null)
				statistics = (Statistics)initStats.Clone();
			else
				ClearStatistics();
		}

		/// <summary>
		/// Example with a 1000 ms interval: the delays before retries are 2000, 4000, 8000, 10000,
		/// 10000 ms and so on, so the configured interval itself is never slept. With retryCount
		/// 100, up to 101 attempts are made; with 0, the first failure is rethrown. Each failure is
		/// traced verbosely, and transient ones also as errors when verbose tracing is off, so a
		/// failure is not logged twice.
		/// </summary>
		R Execute<R>(Func<ISyncDataService, R> func, string name)
		{
			var retry = 0;
			var retryTime = (int)retryInterval.TotalMilliseconds;
			var maxStep = 10000;
			ISyncDataService service;
			R result;

			while (true)
			{
				service = getService();
				try
				{
					// Every attempt counts as a call, retries included.
					Interlocked.Increment(ref statistics.CallCount);

					result = func(service);
					break;
				}
				catch (ThreadAbortException) { throw; }
				catch (Exception ex)
				{
					tracer.TraceVerbose(string.Format("Retry {0}: {1}", retry, name), "Exception: {0}", ex);
					Interlocked.Increment(ref statistics.ErrorCount);
					if (retry >= retryCount)
					{
						throw;
					}
					else if (ex is TimeoutException || ex is CommunicationException)
					{
						if (!tracer.IsTraceVerbose)
							tracer.TraceError(string.Format("Retry {0}: {1}", retry, name), "Exception: {0}", ex);
					}
					else
					{
						throw;
					}
				}
				finally
				{
					// Runs after a success, after a retryable failure and while an exception is
					// being rethrown, so each service obtained is closed.
					closeService(service);
				}

				Interlocked.Increment(ref statistics.RetryCount);
				retry++;
				retryTime = Math.Min(maxStep, retryTime * 2);
				Thread.Sleep(retryTime);
			}

			return result;
		}

		public void UpdateConfiguration(int retryCount, TimeSpan retryInterval)
		{
			this.retryCount = retryCount;
			this.retryInterval = retryInterval;
		}

		#region ISyncDataService Members

		public ValidateCredentialsResponse ValidateCredentials(ValidateCredentialsRequest request)
		{
			return Execute(service => service.ValidateCredentials(request), "ValidateCredentials");
		}

		public RegisterClientResponse RegisterClient(RegisterClientRequest request)
		{
			return Execute(service => service.RegisterClient(request), "RegisterClient");
		}

		public GetConfigurationResponse GetConfiguration(GetConfigurationRequest request)
		{
			return Execute(service => service.GetConfiguration(request), "GetConfiguration");
		}

		public GetPendingOperationsResponse GetPendingOperations(GetPendingOperationsRequest request)
		{
			return Execute(service => service.GetPendingOperations(request), "GetPendingOperations");
		}

		public SetClientInformationResponse SetClientInformation(SetClientInformationRequest request)
		{
			return Execute(service => service.SetClientInformation(request), "SetClientInformation");
		}

		public ReportEventResponse ReportEvent(ReportEventRequest request)
		{
			return Execute(service => service.ReportEvent(request), "ReportEvent");
		}

		public ReportCompletedOperationsResponse ReportCompletedOperations(ReportCompletedOperationsRequest request)
		{
			return Execute(service => service.ReportCompletedOperations(request), "ReportCompletedOperations");
		}

		public ReportNotCompletedOperationsResponse ReportNotCompletedOperations(ReportNotCompletedOperationsRequest request)
		{
			return Execute(service => service.ReportNotCompletedOperations(request), "ReportNotCompletedOperations");
		}

		public void SynchronizeData(SyncData syncData)
		{
			// Returns a dummy null so this void call can reuse the generic Execute.
			Execute<string>(service => { service.SynchronizeData(syncData); return null; }, "SynchronizeData");
		}

		#endregion

		#region ICallStatistics Members

		/// <summary>
		/// Copies the counters into a new object. When CallCount has reached int.MaxValue, the
		/// counters are reset after the copy, so the next snapshot starts from zero with a new
		/// StartDate.
		/// </summary>
		public Statistics GetStatistics()
		{
			var ret = new Statistics
			{
				CallCount = statistics.CallCount,
				ErrorCount = statistics.ErrorCount,
				RetryCount = statistics.RetryCount,
				StartDate = statistics.StartDate
			};
			if (ret.CallCount == int.MaxValue)
				ClearStatistics();
			return ret;
		}

		/// <summary>
		/// Execute increments the counters of whichever object this field refers to at the moment
		/// of each Interlocked call.
		/// </summary>
		public void ClearStatistics()
		{
			statistics = new Statistics
			{
				StartDate = DateTime.UtcNow
			};
		}

		#endregion
	}
}
