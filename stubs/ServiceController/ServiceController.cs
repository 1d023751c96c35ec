// Stand-in for System.ServiceProcess.ServiceController (Mono's throws NotImplementedException),
// with only what SetupManager calls. A service is installed where Windows keeps it:
// HKLM\SYSTEM\CurrentControlSet\Services\NAME, whose ImagePath is the command line that runs it
// under mono-service with a lock file (-l:LOCK). Start runs that command, Stop sends SIGTERM to the
// pid in the lock file, and the status comes from that process.
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Win32;

namespace System.ServiceProcess
{
	public enum ServiceControllerStatus
	{
		Stopped = 1,
		StartPending = 2,
		StopPending = 3,
		Running = 4,
		ContinuePending = 5,
		PausePending = 6,
		Paused = 7,
	}

	public class TimeoutException : SystemException
	{
		public TimeoutException()
		{
		}

		public TimeoutException(string message) : base(message)
		{
		}
	}

	public class ServiceController
	{
		private readonly string name;
		private ServiceControllerStatus? pending;

		public ServiceController(string name)
		{
			this.name = name;
		}

		public string ServiceName
		{
			get
			{
				var imagePath = this.ImagePath;
				return this.name;
			}
		}

		public ServiceControllerStatus Status
		{
			get
			{
				var running = this.RunningProcessId().HasValue;
				if (this.pending == ServiceControllerStatus.StartPending && !running)
				{
					return ServiceControllerStatus.StartPending;
				}

				if (this.pending == ServiceControllerStatus.StopPending && running)
				{
					return ServiceControllerStatus.StopPending;
				}

				this.pending = null;
				return running ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped;
			}
		}

		private string ImagePath
		{
			get
			{
				using (var key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\" + this.name))
				{
					var imagePath = key == null ? null : key.GetValue("ImagePath") as string;
					if (imagePath == null)
					{
						throw new InvalidOperationException(string.Format("Service {0} was not found on computer '.'.", this.name));
					}

					return imagePath;
				}
			}
		}

		private string LockFile
		{
			get { return Regex.Match(this.ImagePath, @"-l:(\S+)").Groups[1].Value; }
		}

		private int? RunningProcessId()
		{
			int pid;
			if (!File.Exists(this.LockFile) || !int.TryParse(File.ReadAllText(this.LockFile).Trim(), out pid))
			{
				return null;
			}

			try
			{
				return Process.GetProcessById(pid).HasExited ? (int?)null : pid;
			}
			catch (ArgumentException)
			{
				return null;
			}
		}

		public void Refresh()
		{
		}

		public void Start()
		{
			if (this.Status != ServiceControllerStatus.Stopped)
			{
				throw new InvalidOperationException(string.Format("Cannot start service {0} on computer '.'.", this.name));
			}

			// mono-service does not start while a stale lock file is left.
			File.Delete(this.LockFile);
			Process.Start(new ProcessStartInfo("/bin/sh", "-c \"" + this.ImagePath + "\"") { UseShellExecute = false }).WaitForExit();
			this.pending = ServiceControllerStatus.StartPending;
		}

		public void Stop()
		{
			var pid = this.RunningProcessId();
			if (!pid.HasValue)
			{
				throw new InvalidOperationException(string.Format("Cannot stop {0} service on computer '.'.", this.name));
			}

			Process.Start(new ProcessStartInfo("kill", "-TERM " + pid.Value) { UseShellExecute = false }).WaitForExit();
			this.pending = ServiceControllerStatus.StopPending;
		}

		public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
		{
			var end = DateTime.UtcNow + timeout;
			while (this.Status != desiredStatus)
			{
				if (DateTime.UtcNow >= end)
				{
					throw new TimeoutException("Time out has expired and the operation has not been completed.");
				}

				Thread.Sleep(250);
			}
		}
	}
}
