using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using ADSyncService.AdSync;
using ADSyncService.ChangeDataProviders;
using ADSyncService.Configuration;
using Xunit;

namespace ADSyncService.Tests
{
    [Collection("registry")]
    public class ServiceRuleTests
    {
        private class RecordingTracer : MessageTracer, IMessageTracer
        {
            public readonly List<EventLogMessage> Logged = new List<EventLogMessage>();

            public RecordingTracer() : base(new TraceSwitch("test", "test", "Off")) { }

            public new void WriteEventLogEntry(EventLogMessage message, params object[] args) { this.Logged.Add(message); }
        }

        [Fact]
        public void RetryLayerRetriesOnlyTimeoutsAndCommunicationFaultsThenGivesUp()
        {
            var server = new FakeSyncDataService();
            var data = new ADSyncService.Configuration.SyncDataServiceProvider.SyncData();
            var clearFailure = true;
            var retry = new RetrySyncDataService(() => server, s => { if (clearFailure) server.Failure = null; }, 2, TimeSpan.FromMilliseconds(1), new MessageTracer(), null);

            server.Failure = new TimeoutException();
            retry.SynchronizeData(data);
            Assert.Equal(2, server.Calls);

            clearFailure = false;
            server.Failure = new CommunicationException();
            Assert.Throws<CommunicationException>(() => retry.SynchronizeData(data));
            Assert.Equal(5, server.Calls);

            server.Failure = new InvalidOperationException();
            Assert.Throws<InvalidOperationException>(() => retry.SynchronizeData(data));
            Assert.Equal(6, server.Calls);

            var statistics = retry.GetStatistics();
            Assert.Equal(6, statistics.CallCount);
            Assert.Equal(3, statistics.RetryCount);
            Assert.Equal(5, statistics.ErrorCount);
        }

        [Fact]
        public void BatchesStayUnderTheRowLimitAndSeparatePropertiesTravelAlone()
        {
            ADSyncConfiguration.SetOption("MaxSendObjectProperties", "5");
            var server = new FakeSyncDataService();
            var helper = new SendDataHelper(new Tracer(server), server);
            var start = DateTime.UtcNow;
            helper.AddDataToSend(Enumerable.Range(0, 3).Select(i => new ObjectData
            {
                ObjectID = new ObjectIdentity { ObjectID = Guid.NewGuid(), ObjectType = "user", DistinguishedName = "CN=u" + i },
                DateStamp = start.AddSeconds(i),
                Data = new[] { new AttributeData { Name = "mail", Value = new[] { "m" + i } } }
                    .Concat(i == 2 ? new[] { new AttributeData { Name = "userCertificate", Value = new[] { "c" } } } : new AttributeData[0]).ToArray()
            }).ToArray());

            helper.SendData();
            ADSyncConfiguration.SetOption("MaxSendObjectProperties", "200");

            Assert.Equal(new[] { 2, 1, 1 }, server.Batches.Select(b => b.Length));
            Assert.Equal(new[] { "distinguishedName", "userCertificate" }, server.Batches[1][0].Data.Rows.Cast<DataRow>().Select(r => (string)r["name"]));
        }

        [Fact]
        public void ClientEventsFollowTheLevelsUnlessForced()
        {
            var server = new FakeSyncDataService();
            var messages = new RecordingTracer();
            var events = new ClientEventTracer(server, messages);
            Func<EventLogEntryType, string, EventLogMessage> message = (type, text) => new EventLogMessage { EventID = 1, Type = type, Message = text };
            ADSyncConfiguration.SetOption("ClientEventLevel", "2");
            ADSyncConfiguration.SetOption("EventLogLevel", "1");

            events.ReportMessage("t", EventOptions.None, message(EventLogEntryType.Error, "error"));
            events.ReportMessage("t", EventOptions.None, message(EventLogEntryType.Warning, "warning"));
            events.ReportMessage("t", EventOptions.None, message(EventLogEntryType.Information, "info"));
            events.ReportMessage("t", EventOptions.ForceSendClient, message(EventLogEntryType.Information, "forced-send"));
            events.ReportMessage("t", EventOptions.ForceLogAndSend, message(EventLogEntryType.Information, "forced-both"));
            ADSyncConfiguration.SetOption("ClientEventLevel", "1");

            for (var i = 0; i < 50 && server.Events.Count < 4; i++) Thread.Sleep(50);
            Thread.Sleep(200);
            Assert.Equal(new[] { "error", "forced-both", "forced-send", "warning" }, server.Events.Select(e => e.EventMessage).OrderBy(m => m));
            Assert.Equal(new[] { "error", "forced-both" }, messages.Logged.Select(m => m.Message));
        }
    }
}
