using System;
using System.IO;
using System.Linq;
using ADSyncService.AdSync;
using ADSyncService.Configuration;
using ADSyncService.Configuration.Service;
using Xunit;

namespace ADSyncService.Tests
{
    [Collection("registry")]
    public class SyncServerTests
    {
        private static readonly string Panel = Environment.GetEnvironmentVariable("ADSYNC_PANEL_DIR") + "/data/";

        [Fact]
        public void FirstCallRegistersTheClientAndASecondRunReusesIt()
        {
            ADSyncConfiguration.ClientID = Guid.Empty;
            var service = new AdSyncService(new SyncDataServiceFactory { UseRetryService = true });
            service.ProcessPendingOperations();
            var clientID = ADSyncConfiguration.ClientID;

            Assert.NotEqual(Guid.Empty, clientID);
            Assert.Contains(File.ReadAllLines(Panel + "clients.txt"), line => line.StartsWith(clientID.ToString()));
            new AdSyncService(new SyncDataServiceFactory { UseRetryService = true }).ProcessPendingOperations();
            Assert.Equal(clientID, ADSyncConfiguration.ClientID);
        }
    }
}
