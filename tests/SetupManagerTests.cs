extern alias standin;
using System;
using System.IO;
using Microsoft.Win32;
using SetupManager;
using Xunit;
using ServiceControllerStatus = standin::System.ServiceProcess.ServiceControllerStatus;

namespace ADSyncService.Tests
{
    [Collection("registry")]
    public class SetupManagerTests
    {
        [Fact]
        public void StopsRunsThePackageAndStartsTheService()
        {
            var work = Path.Combine(Path.GetTempPath(), "adsync-setup-test");
            Directory.CreateDirectory(work);
            var exe = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(SetupManagerTests).Assembly.Location), "../../../../ADSyncService/bin/Debug/net48/ADSyncService.exe"));
            Registry.SetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\ADSyncSetupTest", "ImagePath", string.Format(
                "env MONO_PATH={0} ADSYNC_BIND_USER={1} ADSYNC_BIND_PASSWORD={2} mono-service -l:{3}/service.lock -d:{3} {4}",
                Environment.GetEnvironmentVariable("ADSYNC_WCF_CLIENT"), Environment.GetEnvironmentVariable("ADSYNC_BIND_USER"),
                Environment.GetEnvironmentVariable("ADSYNC_BIND_PASSWORD"), work, exe));
            var package = Path.Combine(work, "update.msi");
            File.WriteAllBytes(package, new byte[] { 0xd0, 0xcf, 0x11, 0xe0, 0xa1, 0xb1, 0x1a, 0xe1, 0 });

            var service = SetupHelper.GetWinService("ADSyncSetupTest");
            Assert.True(SetupHelper.StartWinService(service, 60000));
            Assert.Equal(ServiceControllerStatus.Running, service.Status);
            Assert.True(SetupHelper.StopWinService(service, 90000));
            Assert.Equal(ServiceControllerStatus.Stopped, service.Status);
            Assert.Equal(0, SetupHelper.RunMsiUpdate(package));
            Assert.True(SetupHelper.StartWinService(service, 60000));
            Assert.True(SetupHelper.StopWinService(service, 90000));
        }

        [Fact]
        public void MissingServiceAndPackageAreReported()
        {
            Assert.Null(SetupHelper.GetWinService("NoSuchService"));
            // msiexec's 1619 (the package cannot be opened) as a Unix exit status keeps its low byte.
            Assert.Equal(1619 & 0xff, SetupHelper.RunMsiUpdate("/nonexistent/update.msi"));
        }
    }
}
