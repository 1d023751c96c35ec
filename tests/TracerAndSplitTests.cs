using System;
using System.Data;
using System.Linq;
using System.Threading;
using ADSyncService.AdSync;
using ADSyncService.ChangeDataProviders;
using ADSyncService.Configuration;
using Xunit;

namespace ADSyncService.Tests
{
    [Collection("registry")]
    public class TracerAndSplitTests
    {
        [Fact]
        public void ReportExceptionLeavesTheSharedMessageAsItWas()
        {
            var server = new FakeSyncDataService();
            var tracer = new Tracer(server);
            var message = new EventLogMessage { EventID = 1, Message = "Broke.", Type = System.Diagnostics.EventLogEntryType.Error };
            ADSyncConfiguration.SetOption("ClientEventLevel", "1");

            tracer.ReportException("Test", new Exception("first"), message);
            tracer.ReportException("Test", new Exception("second"), message);

            Assert.Equal("Broke.", message.Message);
            for (var i = 0; i < 100 && server.Events.Count < 2; i++) Thread.Sleep(50);
            var second = server.Events.Single(e => e.EventMessage.Contains("second"));
            Assert.DoesNotContain("first", second.EventMessage);
        }

        [Fact]
        public void FailedBatchIsSplitSoNameTravelsAlone()
        {
            var server = new FakeSyncDataService { Failure = new InvalidOperationException() };
            ADSyncConfiguration.SetOption("RemoveErrorDataIntervalHours", "24");
            var helper = new SendDataHelper(new Tracer(server), server);
            var id = new ObjectIdentity { ObjectID = Guid.NewGuid(), ObjectType = "user", DistinguishedName = "CN=a,DC=x" };
            helper.AddDataToSend(new[] { new ObjectData { ObjectID = id, DateStamp = DateTime.UtcNow, Data = new[] {
                new AttributeData { Name = "name", Value = new[] { "a" } },
                new AttributeData { Name = "mail", Value = new[] { "a@x" } } } } });

            helper.SendData();
            server.Failure = null;
            helper.SendData();

            var pieces = server.Batches.SelectMany(b => b)
                .Select(o => string.Join(",", o.Data.Rows.Cast<DataRow>().Select(r => (string)r["name"]).OrderBy(n => n)))
                .OrderBy(p => p).ToArray();
            Assert.Equal(new[] { "distinguishedName,mail", "distinguishedName,name" }, pieces);
        }
    }
}
