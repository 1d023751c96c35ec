using System;
using System.IO;
using System.Linq;
using ADSyncService.Configuration;
using Xunit;

namespace ADSyncService.Tests
{
    [Collection("registry")]
    public class ServiceLifecycleTests
    {
        private class Service : AdSyncWinService
        {
            public void Start() { this.OnStart(new string[0]); }

            public void End() { this.OnStop(); }
        }

        [Fact]
        public void StartedServiceSendsADirectoryChangeAndSavesItsStateOnStop()
        {
            using (var directory = new TestDirectory())
            {
                File.WriteAllLines(SyncServerTests.Panel + "configuration.txt", new[]
                {
                    "Enabled=true", "SyncEnabled=true", "AdSyncEnabled=true", "PasswordSyncEnabled=false", "BaseOuDn=" + directory.Ou, "PropertiesToSync=mail",
                    "SyncIntervalMilliseconds=500", "OperationsIntervalMilliseconds=60000", "ManagementIntervalMilliseconds=60000",
                    "ClientEventLevel=3", "EventLogLevel=1"
                });
                var clientID = SyncServerTests.UseStandIn();
                var service = new Service();
                service.Start();
                var user = directory.AddUser("svc" + directory.Ou.Substring(5, 8), directory.Ou, "svc@x");

                var data = SyncServerTests.Received("data.txt", "distinguishedName=" + user);
                service.End();

                Assert.Contains(data, l => l.Contains(user));
                Assert.True(File.Exists("SyncState.bin"));
                Assert.Contains(SyncServerTests.Received("events.txt", clientID + " Information Service stopped."), l => l.Contains(clientID + " Information Service stopped."));
                ADSyncConfiguration.SetOption("SyncIntervalMilliseconds", "5000");
            }
        }
    }
}
