using System;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using ADSyncService.AdSync;
using ADSyncService.Configuration;
using ADSyncService.Configuration.Service;
using Xunit;

namespace ADSyncService.Tests
{
    [Collection("registry")]
    public class PasswordSyncTests
    {
        private static void SetPassword(string account, string password)
        {
            TestDirectory.SambaTool(string.Format("user setpassword {0} --newpassword={1}", account, password));
        }

        private static void SendToIntake(string account, string password)
        {
            using (var pipe = new NamedPipeClientStream(".", "ADSyncPasswordSync", PipeDirection.Out))
            {
                pipe.Connect(5000);
                var message = Encoding.UTF8.GetBytes(account + "\n" + password);
                pipe.Write(message, 0, message.Length);
            }
        }

        [Fact]
        public void ChangedPasswordReachesTheServerAloneAndNowhereElse()
        {
            using (var directory = new TestDirectory())
            {
                var run = directory.Ou.Substring(5, 8);
                var user = directory.AddUser("pw" + run, directory.Ou, "pw@x");
                directory.AddUser("pwout" + run, directory.OuOutside, "pwout@x");
                ADSyncConfiguration.SetBaseOuDns(new[] { directory.Ou });
                ADSyncConfiguration.SetOption("PasswordSyncEnabled", "true");
                ADSyncConfiguration.SetOption("AdSyncEnabled", "false");
                ADSyncConfiguration.SetOption("LogPasswordEvents", "true");
                ADSyncConfiguration.SetOption("ClientEventLevel", "1");
                ADSyncConfiguration.PropertiesToSync = new[] { "mail" };
                SyncServerTests.UseStandIn();
                var service = new AdSyncService(new SyncDataServiceFactory { UseRetryService = true });
                Assert.True(service.StartTrackingChanges());
                try
                {
                    SetPassword("pw" + run, "Pw-" + run + "-1a");
                    SetPassword("pwout" + run, "Pw-" + run + "-2b");
                    SendToIntake("nobody" + run, "Pw-" + run + "-3c");
                    // The intake takes connections one by one; the last one's event says all are queued.
                    SyncServerTests.Received("events.txt", "Password received for nobody" + run);
                    service.ProcessChangedData();
                    service.SendData();
                    service.SaveState();
                }
                finally
                {
                    service.StopTrackingChanges();
                    ADSyncConfiguration.SetOption("PasswordSyncEnabled", "false");
                }

                var data = SyncServerTests.Received("data.txt", "password=Pw-" + run);
                var start = Array.FindLastIndex(data, Array.FindIndex(data, l => l.EndsWith(run + "-1a")), l => l.StartsWith("object "));
                Assert.Equal(new[] { "  distinguishedName=" + user, "  password=Pw-" + run + "-1a" },
                    data.Skip(start + 1).TakeWhile(l => l.StartsWith("  ")).OrderBy(l => l));
                Assert.DoesNotContain(data, l => l.EndsWith(run + "-2b") || l.EndsWith(run + "-3c"));
                Assert.Contains(SyncServerTests.Received("events.txt", "Can not find object with name: nobody" + run), l => l.Contains("nobody" + run));
                Assert.Contains(SyncServerTests.Received("events.txt", "Password sent for " + user), l => l.Contains("Password sent for " + user));
                Assert.DoesNotContain(Directory.GetFiles(".").Select(File.ReadAllText), text => text.Contains("Pw-" + run));
            }
        }
    }
}
