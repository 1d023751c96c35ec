using System.ServiceProcess;

namespace ADSyncService
{
	internal static class Program
	{
		private static void Main()
		{
			ServiceBase.Run(new AdSyncWinService());
		}
	}
}
