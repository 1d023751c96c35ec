using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Threading;
using ADSyncService.AdSync;
using ADSyncService.Configuration;
using ADSyncService.Configuration.Service;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.CSharp;
using UpdateManager;
using Xunit;

namespace ADSyncService.Tests
{
    /// <summary>
    /// Auto-update against the update service of the control panel stand-in.
    /// </summary>
    [Collection("registry")]
    public class UpdateTests : IDisposable
    {
        private static readonly string Updates = SyncServerTests.Panel + "updates/YOUR-X86-APP-ID/";
        private readonly string work = Path.Combine(Path.GetTempPath(), "adsync-update-" + Guid.NewGuid().ToString("N"));
        private readonly string clientID;

        public UpdateTests()
        {
            if (Directory.Exists(Updates)) Directory.Delete(Updates, true);
            Directory.CreateDirectory(this.work);
            this.clientID = SyncServerTests.UseStandIn();
            ADSyncConfiguration.SetOption("AutoUpdateEnabled", "true");
            ADSyncConfiguration.SetOption("UpdateLocalTime", "00:00:00");
            ADSyncConfiguration.SetOption("UpdateLocalPeriod", "23:59:59");
        }

        public void Dispose()
        {
            Directory.Delete(Updates, true);
            ADSyncConfiguration.SetOption("AutoUpdateEnabled", "false");
        }

        /// <summary>
        /// Publishes a version whose zip holds an UpdateADSync.exe that writes "ran" into the work folder.
        /// </summary>
        private string Publish(string version, bool automatic, bool restart, bool withUpdater = true, bool withZip = true)
        {
            var folder = Directory.CreateDirectory(Updates + version).FullName;
            var content = Directory.CreateDirectory(Path.Combine(this.work, "zip" + version)).FullName;
            File.WriteAllText(Path.Combine(content, "readme.txt"), version);
            if (withUpdater)
            {
                var compiled = new CSharpCodeProvider().CompileAssemblyFromSource(
                    new CompilerParameters { GenerateExecutable = true, OutputAssembly = Path.Combine(content, "UpdateADSync.exe") },
                    "class P { static void Main() { System.IO.File.WriteAllText(@\"" + this.work + "/ran\", System.Environment.CurrentDirectory); } }");
                Assert.False(compiled.Errors.HasErrors);
            }
            if (withZip) new FastZip().CreateZip(Path.Combine(folder, "update.zip"), content, false, null);
            if (automatic) File.WriteAllText(Path.Combine(folder, "automatic"), "");
            if (restart) File.WriteAllText(Path.Combine(folder, "restart-required"), "");
            return folder;
        }

        private static string[] Asked()
        {
            var file = SyncServerTests.Panel + "updates.txt";
            return File.Exists(file) ? File.ReadAllLines(file) : new string[0];
        }

        private static AdSyncService NewService()
        {
            return new AdSyncService(new SyncDataServiceFactory { UseRetryService = true });
        }

        [Fact]
        public void UpdateInTheWindowIsDownloadedRunReportedAndCleanedUp()
        {
            this.Publish("1.0.1", true, false);
            this.Publish("1.0.2", false, true);
            var service = NewService();

            service.UpdateService(false);
            for (var i = 0; i < 100 && !File.Exists(Path.Combine(this.work, "ran")); i++) Thread.Sleep(100);
            var updateFolder = File.ReadAllText(Path.Combine(this.work, "ran"));
            Assert.True(File.Exists(Path.Combine(updateFolder, "readme.txt")));
            Assert.Equal("1.0.1", File.ReadAllText(Path.Combine(updateFolder, "readme.txt")));
            Assert.Contains(SyncServerTests.Received("events.txt", this.clientID + " Information Update started."), l => l.Contains(this.clientID + " Information Update started."));

            UpdateHelper.SaveState();
            Assert.Contains(updateFolder, File.ReadAllText("UpdateState.bin"));

            File.Delete(Path.Combine(this.work, "ran"));
            service.UpdateService(true);
            for (var i = 0; i < 100 && !File.Exists(Path.Combine(this.work, "ran")); i++) Thread.Sleep(100);
            Assert.Equal("1.0.2", File.ReadAllText(Path.Combine(File.ReadAllText(Path.Combine(this.work, "ran")), "readme.txt")));
            Assert.False(Directory.Exists(updateFolder));
            Assert.Contains(SyncServerTests.Received("events.txt", this.clientID + " Information Update started. Restart is required."), l => l.Contains(this.clientID + " Information Update started. Restart"));

            // The same update downloaded once more in this session.
            string message;
            Assert.True(UpdateHelper.DownloadUpdate(new UpdateManager.UpdateServiceReference.AppUpdateID { UpdateID = "YOUR-X86-APP-ID/1.0.2" }, out message), message);
            UpdateHelper.CleanUpUpdates();
            UpdateHelper.SaveState();
            Assert.False(File.Exists("UpdateState.bin"));
        }

        [Fact]
        public void NothingIsAskedOutsideTheWindowOrWhenDisabledAndNothingNewerIsNotDownloaded()
        {
            var service = NewService();
            var asked = Asked().Length;
            ADSyncConfiguration.SetOption("UpdateLocalPeriod", "00:00:00");
            ADSyncConfiguration.SetOption("UpdateLocalTime", "23:59:59");
            service.UpdateService(false);
            ADSyncConfiguration.SetOption("UpdateLocalTime", "00:00:00");
            ADSyncConfiguration.SetOption("UpdateLocalPeriod", "23:59:59");
            ADSyncConfiguration.SetOption("AutoUpdateEnabled", "false");
            service.UpdateService(false);
            Assert.Equal(asked, Asked().Length);

            this.Publish("1.0.0", true, false);
            service.UpdateService(true);
            Assert.Equal(new[] { "asked YOUR-X86-APP-ID 1.0.0.0" }, Asked().Skip(asked));
        }

        [Fact]
        public void FailedDownloadAndUpdateThatCannotStartAreReported()
        {
            var service = NewService();
            this.Publish("1.0.3", false, false, withZip: false);
            service.UpdateService(true);
            Assert.Contains(SyncServerTests.Received("events.txt", this.clientID + " Error Cannot download update"), l => l.Contains(this.clientID + " Error Cannot download update"));

            Directory.Delete(Updates + "1.0.3", true);
            this.Publish("1.0.4", false, false, withUpdater: false);
            var temp = Directory.GetDirectories(Path.GetTempPath()).Length;
            service.UpdateService(true);
            Assert.Contains(SyncServerTests.Received("events.txt", this.clientID + " Error Cannot start update"), l => l.Contains(this.clientID + " Error Cannot start update"));
            Assert.Equal(temp, Directory.GetDirectories(Path.GetTempPath()).Length);
        }
    }
}
