namespace ADSyncService.Configuration.Service
{
    using System;
    using System.Net;
    using System.ServiceModel;
    using System.Threading;

    using ADSyncService.Configuration.SyncDataServiceProvider;

    /// <summary>
    /// Фабрика сервиса получения данных
    /// </summary>
    public class SyncDataServiceFactory : ServiceFactory<ISyncDataService>, ISyncDataServiceFactory
    {
        /// <summary>
        /// Object for lock
        /// </summary>
        private static readonly object StaticLocker = new object();

        /// <summary>
        /// Фабрика службы синхронизации данных
        /// </summary>
        private static ChannelFactory<ISyncDataService> SyncDataFactory;

        /// <summary>
        /// Сервис обращения к службе синхронизации данных с повторными попытками
        /// </summary>
        private static RetrySyncDataService DataService;

        /// <summary>
        /// Трассировщик сообщений сервиса синхронизации
        /// </summary>
        private static readonly MessageTracer tracer = new MessageTracer();

        /// <summary>
        /// Признак необходимости использования сервиса с поддержкой повторных попыток вызова
        /// </summary>
        public bool UseRetryService { get; set; }
        
        /// <summary>
        /// Инициализирует экземпляр класса
        /// </summary>
        public SyncDataServiceFactory()
        {
            // Off by default, so GetService returns plain channels until the caller enables the
            // retry layer.
            this.UseRetryService = false;
        }

        /// <summary>
        /// Проверяет/обновляет фабрику службы получения данных, возвращает встроена ли была новая фабрика
        /// </summary>
        /// <param name="syncDataServiceURL">URL службы получения данных</param>
        /// <param name="userName">Имя пользователя</param>
        /// <param name="password">Пароль</param>
        /// <param name="establishSecurityContext">Указывает следует ли использовать контекст сессии безопасности при установлении защиты транспорта</param>
        /// <returns>Признак была ли обновлена фабрика</returns>
        private bool UpdateSyncDataServiceFactory(string syncDataServiceURL, string userName, string password, bool establishSecurityContext)
        {
            // Strings are checked as character sequences, so null or empty credentials or URL
            // throw before the shared factory is touched.
            Guard.ArgumentNotNullOrEmpty(userName, "userName");
            Guard.ArgumentNotNullOrEmpty(password, "password");
            Guard.ArgumentNotNullOrEmpty(syncDataServiceURL, "syncDataServiceURL");

            // A missing factory forces a rebuild; otherwise the factory is rebuilt only when the
            // URL, user name or password differ.
            bool updated = SyncDataFactory == null;
            while (true)
            {
                try
                {
                    if (!updated)
                    {
                        // URL and user name compare case-insensitively and the password compares
                        // ordinally, so a change in password case alone also forces a rebuild.
                        updated |= !SyncDataFactory.Endpoint.Address.Uri.AbsoluteUri.Equals(syncDataServiceURL, StringComparison.InvariantCultureIgnoreCase) ||
                                   !SyncDataFactory.Credentials.UserName.UserName.Equals(userName, StringComparison.InvariantCultureIgnoreCase) ||
                                   !SyncDataFactory.Credentials.UserName.Password.Equals(password, StringComparison.Ordinal);
                    }

                    if (updated)
                    {
                        SyncDataFactory = new ChannelFactory<ISyncDataService>(new WSHttpBinding
                            {
                                Name = "WSHttpBinding_ISyncDataService",
                                MaxBufferPoolSize = Int32.MaxValue,
                                MaxReceivedMessageSize = Int32.MaxValue,
                                ReaderQuotas =
                                    {
                                        MaxDepth = 32
                                    },
                                ReliableSession = { Enabled = false },
                                Security =
                                    {
                                        Mode = SecurityMode.TransportWithMessageCredential,
                                            //// http://msdn.microsoft.com/en-us/library/system.servicemodel.httpclientcredentialtype.aspx протокол совместной рабооты (взаимодействия) между доверенными лицами
                                        Transport = { ClientCredentialType = HttpClientCredentialType.None },
                                            //// http://msdn.microsoft.com/en-us/library/system.servicemodel.messagecredentialtype.aspx тип учетных данных клиента, который ожидается на службе
                                        Message =
                                            {
                                                ClientCredentialType = MessageCredentialType.UserName,
                                                EstablishSecurityContext = establishSecurityContext
                                            }
                                    }
                            }, new EndpointAddress(syncDataServiceURL));

                        // Credentials must exist before the user name and password are assigned;
                        // this loop waits in 100 ms steps and never times out.
                        while (SyncDataFactory.Credentials == null)
                        {
                            Thread.Sleep(100);
                        }
                        SyncDataFactory.Credentials.UserName.UserName = userName;
                        SyncDataFactory.Credentials.UserName.Password = password;

                        // Credentials are set before Open because a ChannelFactory's credentials
                        // become read-only once it is opened.
                        SyncDataFactory.Open();

                        // Установка прокси
                        if (WebRequest.DefaultWebProxy != null)
                        {
                            // Applies to the process-wide default proxy, so it affects every
                            // WebRequest in the process, not only this channel.
                            WebRequest.DefaultWebProxy.Credentials = CredentialCache.DefaultCredentials;
                        }
                    }

                    break;
                }
                catch (NullReferenceException)
                {
                    // A NullReferenceException while reading the old factory's address or
                    // credentials marks it for rebuild; the loop retries every 100 ms with no
                    // upper limit.
                    updated = true;
                    Thread.Sleep(100);
                }
            }

            return updated;
        }

        /// <summary>
        /// Возвращает ссылку на реализацию сервиса получения данных
        /// </summary>
        /// <param name="syncDataServiceURL">URL службы получения данных</param>
        /// <param name="userName">Имя пользователя</param>
        /// <param name="password">Пароль</param>
        /// <param name="useSecurityContext">Указывает использовать контекст безопасности в сессии</param>
        /// <param name="useRetryService">Указывает использовать сервис для повторных попыток</param>
        /// <returns>Сервис получения данных</returns>
        private ISyncDataService GetSyncDataService(string syncDataServiceURL, string userName, string password, bool useSecurityContext, bool useRetryService)
        {
            // The factory and retry service are static and shared by all instances, so checking
            // and replacing them must happen under one lock.
            lock (StaticLocker)
            {
                /** Always use GetService to retrieve the service. You may be using an outdated connection! */
                var updated = UpdateSyncDataServiceFactory(syncDataServiceURL, userName, password, useSecurityContext);

                if (useRetryService)
                {
                    if ((DataService == null) || updated)
                    {
                        // Statistics from the previous retry service carry over into the
                        // replacement, so counters survive a factory rebuild.
                        var oldStat = DataService != null ? DataService.GetStatistics() : null;

                        DataService = new RetrySyncDataService(
                            () =>
                            {
                                // The delegate reads the static field at call time, so it always
                                // uses the factory current at that moment rather than the one
                                // captured when the service was built.
                                return SyncDataFactory.CreateChannel();
                            }, this.CloseChannel, ADSyncConfiguration.SyncServiceRetryCount, TimeSpan.FromMilliseconds(ADSyncConfiguration.SyncServiceRetryIntervalMilliseconds), tracer, oldStat);
                    }
                    else
                    {
                        // If the factory is unchanged, the existing retry service is kept and only
                        // its retry count and interval are refreshed from configuration.
                        DataService.UpdateConfiguration(ADSyncConfiguration.SyncServiceRetryCount, TimeSpan.FromMilliseconds(ADSyncConfiguration.SyncServiceRetryIntervalMilliseconds));
                    }

                    return DataService;
                }

                // Without the retry layer, every call returns a new channel from the shared
                // factory.
                return SyncDataFactory.CreateChannel();
            }
        }

        /// <summary>
        /// Возвращает ссылку на реализацию сервиса получения данных
        /// </summary>
        /// <param name="userName">Имя пользователя</param>
        /// <param name="password">Пароль</param>
        /// <param name="useRetryService">Указывает использовать сервис для повторных попыток</param>
        /// <returns>Сервис получения данных</returns>
        private ISyncDataService GetSyncDataService(string userName, string password, bool useRetryService)
        {
            return this.GetSyncDataService(ADSyncConfiguration.SyncDataService, userName, password, ADSyncConfiguration.UseSecurityContext, useRetryService);
        }

        #region Implementation of IServiceFactory<TService>

        /// <summary>
        /// Возвращает ссылку на реализацию сервиса получения данных
        /// </summary>
        /// <returns>Сервис получения данных</returns>
        public override ISyncDataService GetService()
        {
            return this.GetSyncDataService(ADSyncConfiguration.AuthUserName, ADSyncConfiguration.AuthPassword, this.UseRetryService);
        }

        /// <summary>
        /// Возвращает ссылку на реализацию сервиса получения данных
        /// </summary>
        /// <returns>Сервис получения данных</returns>
        /// <param name="userName">Имя пользователя</param>
        /// <param name="password">Пароль</param>
        public override ISyncDataService GetService(string userName, string password)
        {
            return this.GetSyncDataService(userName, password, this.UseRetryService);
        }

        #endregion
    }
}
