/*
 * Contract for fetching collected call Statistics and for clearing them.
 */
namespace ADSyncService.Configuration
{
	public interface ICallStatistics
	{
		Statistics GetStatistics();
		void ClearStatistics();
	}
}
