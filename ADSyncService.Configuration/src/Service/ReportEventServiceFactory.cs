/*
 * Builds report-event services as wrappers over channels from the sync data service factory, and
 * closes them by unwrapping back to the underlying channel.
 */
namespace ADSyncService.Configuration.Service
{
    using System.ServiceModel.Channels;

    public class ReportEventServiceFactory : ServiceFactory<IReportEventService>, IReportEventServiceFactory
    {
        private readonly ISyncDataServiceFactory syncServiceFactory;

        public ReportEventServiceFactory(ISyncDataServiceFactory syncServiceFactory)
        {
            this.syncServiceFactory = syncServiceFactory;
        }

        public override IReportEventService GetService()
        {
            return new ReportEventService(this.syncServiceFactory.GetService());
        }

        public override IReportEventService GetService(string userName, string password)
        {
            return new ReportEventService(this.syncServiceFactory.GetService(userName, password));
        }

        public override void CloseChannel(object channel)
        {
            ReportEventService eventService = channel as ReportEventService;
            if (eventService != null)
            {
                // A wrapper is not itself a channel, so its inner channel is what gets closed;
                // anything else goes straight to the base close.
                base.CloseChannel(eventService.GetChannel());
            }
            else
            {
                base.CloseChannel(channel);
            }
        }
    }
}
