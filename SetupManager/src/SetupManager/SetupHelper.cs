/*
 * Controls Windows services and runs a silent MSI install. Callers get a controller from
 * GetWinService, which gives null for an unknown name, and pass it to StartWinService or
 * StopWinService. Both first let any pending transition settle through WaitForNonPending, and both
 * report a timeout as false instead of an exception. RunMsiUpdate stands apart and blocks until
 * msiexec exits.
 */
using System;
using System.ServiceProcess;
using System.Threading;
using System.Diagnostics;

namespace SetupManager
{
    public static class SetupHelper
    {
        /// <summary>
        /// Matches every status whose name ends in Pending. It sleeps the full timeout even if the
        /// service settles sooner, checks once more, and throws the TimeoutException the callers
        /// catch.
        /// </summary>
        private static void WaitForNonPending(ServiceController service, int timeoutMilliseconds)
        {
            if (service.Status.ToString().EndsWith("Pending"))
            {
                // give the service a chance to complete whatever it is doing
                Thread.Sleep(timeoutMilliseconds);
                // refresh just in case it has moved out of the pending state
                service.Refresh();
                if (service.Status.ToString().EndsWith("Pending"))
                {
                    throw new System.ServiceProcess.TimeoutException();
                }
            }
        }
        public static ServiceController GetWinService(string serviceName)
        {
            try
            {
                ServiceController service = new ServiceController(serviceName);
                // Reading ServiceName makes the controller look the service up, so a missing
                // service fails here rather than on later use.
                _ = service.ServiceName;
                return service;
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }

        public static bool StartWinService(ServiceController service, int timeoutMilliseconds)
        {
            try
            {
                // A caller can wait up to twice the timeout: with 5000 ms, 5 s asleep while
                // pending plus 5 s in WaitForStatus. Only timeouts give false; other exceptions
                // from Start propagate.
                WaitForNonPending(service, timeoutMilliseconds);
                if (service.Status != ServiceControllerStatus.Running)
                {
                    TimeSpan timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds);
                    service.Start();
                    // wait for the service to start
                    service.WaitForStatus(ServiceControllerStatus.Running, timeout);
                    service.Refresh();
                }

            }
            catch (System.ServiceProcess.TimeoutException)
            {
                return false;
            }
            return true;
        }

        public static bool StopWinService(ServiceController service, int timeoutMilliseconds)
        {
            try
            {
                WaitForNonPending(service, timeoutMilliseconds);
                if (service.Status != ServiceControllerStatus.Stopped)
                {
                    TimeSpan timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds);
                    service.Stop();
                    service.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
                    service.Refresh();
                }

            }
            catch (System.ServiceProcess.TimeoutException)
            {
                return false;
            }
            return true;
        }
        public static int RunMsiUpdate(string msiName)
        {
            
            // Quotes the path so names with spaces survive; /qn runs with no UI and /norestart
            // stops the installer from rebooting.
            ProcessStartInfo msiProcInfo = new ProcessStartInfo()
            {
                Arguments = String.Format("/i \"{0}\" /qn /norestart", msiName),
                CreateNoWindow = true,
                FileName = "msiexec",
                WindowStyle = ProcessWindowStyle.Hidden
            };

            using (Process msiProc = System.Diagnostics.Process.Start(msiProcInfo))
            {
                msiProc.WaitForExit();

                return msiProc.ExitCode;
            }
        }

    }
}
