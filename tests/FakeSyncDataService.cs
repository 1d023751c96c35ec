using System;
using System.Collections.Generic;
using ADSyncService.Configuration.Service;
using ADSyncService.Configuration.SyncDataServiceProvider;

namespace ADSyncService.Tests
{
    /// <summary>
    /// Records the calls the client makes; SynchronizeData throws Failure while it is set.
    /// </summary>
    internal class FakeSyncDataService : ISyncDataService, ISyncDataServiceFactory, IReportEventServiceFactory, IReportEventService
    {
        /// <summary>
        /// Calls counts every SynchronizeData attempt, failed ones included, while Batches holds
        /// only the batches that succeeded.
        /// </summary>
        public Exception Failure;
        public int Calls;
        public readonly List<SyncDataObject[]> Batches = new List<SyncDataObject[]>();
        public readonly List<SyncEvent> Events = new List<SyncEvent>();

        /// <summary>
        /// Every factory method returns this same instance, and the credentials are ignored.
        /// </summary>
        public ISyncDataService GetService() { return this; }
        public ISyncDataService GetService(string userName, string password) { return this; }
        IReportEventService IServiceFactory<IReportEventService>.GetService() { return this; }
        IReportEventService IServiceFactory<IReportEventService>.GetService(string userName, string password) { return this; }
        public void CloseChannel(object channel) { }

        /// <summary>
        /// Operations the tests do not expect throw, so a test that reaches one of them fails.
        /// </summary>
        public ValidateCredentialsResponse ValidateCredentials(ValidateCredentialsRequest request) { throw new NotSupportedException(); }
        public RegisterClientResponse RegisterClient(RegisterClientRequest request) { throw new NotSupportedException(); }
        public GetConfigurationResponse GetConfiguration(GetConfigurationRequest request) { throw new NotSupportedException(); }
        public GetPendingOperationsResponse GetPendingOperations(GetPendingOperationsRequest request) { throw new NotSupportedException(); }
        public SetClientInformationResponse SetClientInformation(SetClientInformationRequest request) { throw new NotSupportedException(); }
        public ReportCompletedOperationsResponse ReportCompletedOperations(ReportCompletedOperationsRequest request) { throw new NotSupportedException(); }
        public ReportNotCompletedOperationsResponse ReportNotCompletedOperations(ReportNotCompletedOperationsRequest request) { throw new NotSupportedException(); }

        public ReportEventResponse ReportEvent(ReportEventRequest request)
        {
            // Events is locked on add; Batches and Calls are not.
            lock (this.Events)
            {
                this.Events.Add(request.syncEvent);
            }
            return new ReportEventResponse();
        }

        public void SynchronizeData(SyncData syncData)
        {
            this.Calls++;
            if (this.Failure != null)
            {
                throw this.Failure;
            }
            this.Batches.Add(syncData.DataObjects);
        }
    }
}
