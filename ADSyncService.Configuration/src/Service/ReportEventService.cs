namespace ADSyncService.Configuration.Service
{
    using ADSyncService.Configuration.SyncDataServiceProvider;

    /// <summary>
    /// Сервис отправки событий
    /// </summary>
    public class ReportEventService : IReportEventService
    {
        /// <summary>
        /// Сервис синхронизации
        /// </summary>
        private readonly ISyncDataService syncService;
        
        /// <summary>
        /// Инициализирует экземпляр класса сервиса для отправки события
        /// </summary>
        /// <param name="syncService">Сервис синхронизации</param>
        public ReportEventService(ISyncDataService syncService)
        {
            // The service is stored as given with no null check; a null shows up only when
            // ReportEvent is first called.
            this.syncService = syncService;
        }

        #region Implementation of IReportEventService

        /// <summary>
        /// Отправляет событие синхронизации
        /// </summary>
        /// <param name="request">Контракт запроса отправки события</param>
        /// <returns>Контракт ответа на запрос отправки события</returns>
        public ReportEventResponse ReportEvent(ReportEventRequest request)
        {
            // Passes the call straight through, so any retries or faults depend entirely on the
            // injected ISyncDataService.
            return this.syncService.ReportEvent(request);
        }

        #endregion

        /// <summary>
        /// Тестовый метод для доступа к каналу связи с сервисом через контракт ISyncDataService
        /// </summary>
        /// <returns>Канал связи с сервисом</returns>
        internal object GetChannel()
        {
            // Returns the injected service object itself, which may be a channel or a retry
            // wrapper, depending on how the factory created it.
            return this.syncService;
        }
    }
}
