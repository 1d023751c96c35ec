/*
 * Base for service factories that supplies a channel close which never throws to its caller.
 */
namespace ADSyncService.Configuration.Service
{
    using System.ServiceModel;
    using System.ServiceModel.Channels;

    public abstract class ServiceFactory<T> : IServiceFactory<T>
    {
        public abstract T GetService();

        public abstract T GetService(string userName, string password);

        public virtual void CloseChannel(object channel)
        {
            // Objects that are not channels are ignored.
            IChannel communicationChannel = channel as IChannel;
            if (communicationChannel != null)
            {
                try
                {
                    // Already closed channels are skipped; if Close fails, for example on a
                    // faulted channel, Abort releases it, and the outer catch swallows the
                    // rethrown error.
                    if (communicationChannel.State != CommunicationState.Closed)
                    {
                        try
                        {
                            communicationChannel.Close();
                        }
                        catch
                        {
                            communicationChannel.Abort();
                            throw;
                        }
                    }
                }
                catch
                {
                }
            }
        }
    }
}
