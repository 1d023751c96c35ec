using System;
using System.IO;
using System.Linq;
using System.Threading;
using ADSyncService.AdSync;
using ADSyncService.ChangeDataProviders;
using ADSyncService.Configuration;
using ADSyncService.Configuration.Service;
using Xunit;

namespace ADSyncService.Tests
{
    /// <summary>
    /// The jobs that talk to the control panel stand-in (stubs/control-panel.sh), as the service's
    /// start creates them.
    /// </summary>
    [Collection("registry")]
    public class SyncServerTests
    {
        internal static readonly string Panel = Environment.GetEnvironmentVariable("ADSYNC_PANEL_DIR") + "/data/";

        internal static string[] Received(string file, string marker)
        {
            for (var i = 0; i < 100; i++)
            {
                var lines = File.Exists(Panel + file) ? File.ReadAllLines(Panel + file) : new string[0];
                if (lines.Any(l => l.Contains(marker))) return lines;
                Thread.Sleep(100);
            }
            return new string[0];
        }

        /// <summary>
        /// Points the client at the stand-in as stubs/settings.sh does, with no retries, and gives
        /// it a new client ID, the mark of this test's lines in the stand-in's files.
        /// </summary>
        internal static string UseStandIn()
        {
            var services = "https://localhost:" + Environment.GetEnvironmentVariable("ADSYNC_PANEL_PORT") + "/WebServices/";
            ADSyncConfiguration.SetOption("SyncDataService", services + "ADSyncDataService/SyncDataService.svc");
            ADSyncConfiguration.SetOption("UpdateService", services + "UpdateServer/UpdateService.svc");
            ADSyncConfiguration.SetOption("AuthUserName", Environment.GetEnvironmentVariable("ADSYNC_PANEL_USER"));
            ADSyncConfiguration.SetOption("AuthPassword", Environment.GetEnvironmentVariable("ADSYNC_PANEL_PASSWORD"));
            ADSyncConfiguration.SetOption("SyncServiceRetryCount", "0");
            ADSyncConfiguration.ClientID = Guid.NewGuid();
            return ADSyncConfiguration.ClientID.ToString();
        }

        private static AdSyncService NewService()
        {
            return new AdSyncService(new SyncDataServiceFactory { UseRetryService = true });
        }

        [Fact]
        public void FirstCallRegistersTheClientAndASecondRunReusesIt()
        {
            UseStandIn();
            ADSyncConfiguration.ClientID = Guid.Empty;
            File.WriteAllText(Panel + "operations.txt", "");
            NewService().ProcessPendingOperations();
            var clientID = ADSyncConfiguration.ClientID;

            Assert.NotEqual(Guid.Empty, clientID);
            Assert.Contains(Received("clients.txt", clientID.ToString()), line => line.StartsWith(clientID.ToString()));
            NewService().ProcessPendingOperations();
            Assert.Equal(clientID, ADSyncConfiguration.ClientID);
        }

        [Fact]
        public void ConfigurationGoesIntoTheRegistryAndPropertiesIntoMemory()
        {
            UseStandIn();
            var interval = new Random().Next(61000, 3600000);
            File.WriteAllLines(Panel + "configuration.txt", new[] { "ManagementIntervalMilliseconds=" + interval, "PropertiesToSync=mail,,cn" });
            ADSyncConfiguration.PropertiesToSync = null;
            Assert.True(NewService().UpdateConfiguration());

            ADSyncConfiguration.ClearCache();
            Assert.Equal(interval, ADSyncConfiguration.ManagementIntervalMilliseconds);
            Assert.Equal(new[] { "mail", "cn" }, ADSyncConfiguration.PropertiesToSync);
            Assert.Null(ADSyncConfiguration.GetOption<string>("PropertiesToSync", null));
        }

        [Fact]
        public void QueuedDataIsSentAndAFailedBatchIsRetriedThenDropped()
        {
            var factory = new SyncDataServiceFactory { UseRetryService = true };
            UseStandIn();
            ADSyncConfiguration.SetOption("RemoveErrorDataIntervalHours", "24");
            ADSyncConfiguration.SetOption("ClientEventLevel", "1");
            var helper = new SendDataHelper(new Tracer(new ReportEventServiceFactory(factory)), factory);
            Func<string, ObjectData> item = name => new ObjectData
            {
                ObjectID = new ObjectIdentity { ObjectID = Guid.NewGuid(), ObjectType = "user", DistinguishedName = "CN=" + name + ",DC=adsync,DC=test" },
                DateStamp = DateTime.UtcNow,
                Data = new[] { new AttributeData { Name = "mail", Value = new[] { name + "@x" } }, new AttributeData { Name = "cn", Value = new[] { name } } }
            };
            var sent = item("sent" + Guid.NewGuid().ToString("N"));
            var retried = item("retried" + Guid.NewGuid().ToString("N"));
            var dropped = item("dropped" + Guid.NewGuid().ToString("N"));

            helper.AddDataToSend(new[] { sent });
            helper.SendData();
            Assert.Contains("  mail=" + sent.Data.First().Value[0], Received("data.txt", sent.ObjectID.ObjectID.ToString()));

            ADSyncConfiguration.SetOption("AuthPassword", "wrong");
            helper.AddDataToSend(new[] { retried });
            helper.SendData();
            Assert.True(helper.HasDataToSend());
            Thread.Sleep(1000); // the failure's event report still signs in with the wrong password
            ADSyncConfiguration.SetOption("AuthPassword", Environment.GetEnvironmentVariable("ADSYNC_PANEL_PASSWORD"));
            helper.SendData();
            var lines = Received("data.txt", retried.ObjectID.ObjectID.ToString());
            Assert.Equal(2, lines.Count(l => l.Contains(retried.ObjectID.ObjectID.ToString())));
            Assert.False(helper.HasDataToSend());

            ADSyncConfiguration.SetOption("RemoveErrorDataIntervalHours", "0");
            ADSyncConfiguration.SetOption("AuthPassword", "wrong");
            helper.AddDataToSend(new[] { dropped });
            helper.SendData();
            Thread.Sleep(1000);
            ADSyncConfiguration.SetOption("AuthPassword", Environment.GetEnvironmentVariable("ADSYNC_PANEL_PASSWORD"));
            helper.SendData();
            ADSyncConfiguration.SetOption("RemoveErrorDataIntervalHours", "24");
            Assert.False(helper.HasDataToSend());
            Assert.Contains(Received("events.txt", "Error Data for " + dropped.ObjectID.DistinguishedName), l => l.Contains("is removed"));
            Assert.DoesNotContain(File.ReadAllLines(Panel + "data.txt"), l => l.Contains(dropped.ObjectID.ObjectID.ToString()));
        }

        [Fact]
        public void PendingOperationsRunOnceAndAreReported()
        {
            var first = new Random().Next(1000, 1000000) * 10;
            File.WriteAllLines(Panel + "configuration.txt", new[] { "AdSyncEnabled=true", "PropertiesToSync=mail" });
            File.WriteAllLines(Panel + "operations.txt", new[]
            {
                first + " FullSync AllObjects mail", (first + 1) + " FullSync SpecifiedObjects " + Guid.NewGuid() + " mail",
                (first + 2) + " UpdateConfiguration", (first + 3) + " UpdateService", (first + 4) + " Reboot"
            });
            ADSyncConfiguration.SetOption("AutoUpdateEnabled", "false");
            UseStandIn();
            // Set here, as the full syncs may run before the UpdateConfiguration operation applies it.
            ADSyncConfiguration.SetOption("AdSyncEnabled", "true");
            var service = NewService();

            service.ProcessPendingOperations();
            service.ProcessPendingOperations();
            Thread.Sleep(3000);
            service.ReportOperations();
            service.ProcessPendingOperations();
            Thread.Sleep(1000);
            service.ReportOperations();

            var reported = Received("reported.txt", "not-completed " + (first + 4));
            Assert.Equal(new[] { "completed " + first, "completed " + (first + 1), "completed " + (first + 2), "completed " + (first + 3), "not-completed " + (first + 4) },
                reported.Where(l => l.EndsWith(" " + ADSyncConfiguration.ClientID)).Select(l => l.Substring(0, l.LastIndexOf(' ')))
                    .Where(l => int.Parse(l.Split(' ')[1]) >= first && int.Parse(l.Split(' ')[1]) <= first + 4).OrderBy(l => l.Split(' ')[1]));
        }

        [Fact]
        public void ClientInformationCarriesConfigurationHostAndStatistics()
        {
            var clientID = UseStandIn();
            var service = NewService();
            service.SendInformation();

            var lines = Received("information.txt", clientID + " Stats=").Where(l => l.StartsWith(clientID)).ToArray();
            Assert.Contains(lines, l => l.StartsWith(clientID + " Stats=Call: "));
            Assert.Contains(lines, l => l == clientID + " DomainName=adsync.test");
            Assert.Contains(lines, l => l == clientID + " ClientName=" + System.Net.Dns.GetHostName());
            Assert.Contains(lines, l => l == clientID + " SyncServiceRetryCount=0");
        }

        [Fact]
        public void EventsReachTheServerAndTheEventLogByLevelAndAWrongPasswordIsRetriedThenGivenUp()
        {
            var factory = new SyncDataServiceFactory { UseRetryService = true };
            UseStandIn();
            var tracer = new Tracer(new ReportEventServiceFactory(factory));
            var marker = Guid.NewGuid().ToString("N");
            ADSyncConfiguration.SetOption("ClientEventLevel", "2");
            ADSyncConfiguration.SetOption("EventLogLevel", "3");

            tracer.ReportMessage("Test", EventOptions.None, new EventLogMessage { EventID = 11002, Message = "warning {0}", Type = System.Diagnostics.EventLogEntryType.Warning }, marker);
            tracer.ReportMessage("Test", EventOptions.None, new EventLogMessage { EventID = 11002, Message = "info {0}", Type = System.Diagnostics.EventLogEntryType.Information }, marker);

            Assert.Contains(Received("events.txt", "warning " + marker), l => l.Contains("Warning warning " + marker));
            Thread.Sleep(500);
            Assert.DoesNotContain(File.ReadAllLines(Panel + "events.txt"), l => l.Contains("info " + marker));
            var log = Environment.GetEnvironmentVariable("MONO_EVENTLOG_TYPE").Substring("local:".Length);
            Assert.Contains(Directory.GetFiles(log, "*.log", SearchOption.AllDirectories), f => File.ReadAllText(f).Contains("info " + marker));
            ADSyncConfiguration.SetOption("ClientEventLevel", "1");
            ADSyncConfiguration.SetOption("EventLogLevel", "1");

            ADSyncConfiguration.SetOption("AuthPassword", "wrong");
            ADSyncConfiguration.SetOption("SyncServiceRetryCount", "1");
            ADSyncConfiguration.SetOption("SyncServiceRetryIntervalMilliseconds", "1");
            var retrying = factory.GetService();
            var before = ((ICallStatistics)retrying).GetStatistics();
            Assert.ThrowsAny<System.ServiceModel.CommunicationException>(() => retrying.ValidateCredentials(new ADSyncService.Configuration.SyncDataServiceProvider.ValidateCredentialsRequest()));
            var after = ((ICallStatistics)factory.GetService()).GetStatistics();
            Assert.Equal(before.RetryCount + 1, after.RetryCount);
            Assert.Equal(before.ErrorCount + 2, after.ErrorCount);
            ADSyncConfiguration.SetOption("SyncServiceRetryCount", "0");
            ADSyncConfiguration.SetOption("AuthPassword", Environment.GetEnvironmentVariable("ADSYNC_PANEL_PASSWORD"));
        }
    }
}
