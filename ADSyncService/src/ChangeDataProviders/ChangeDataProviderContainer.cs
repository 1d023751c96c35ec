using System;

namespace ADSyncService.ChangeDataProviders
{
    /// <summary>
    /// A provider with the settings that switch it on and choose the properties it loads.
    /// </summary>
    internal sealed class ChangeDataProviderContainer
    {
        private readonly Func<bool> isEnabled;
        private readonly Func<string[]> propertiesToLoad;

        public ChangeDataProviderContainer(IChangeDataProvider provider, Func<bool> isEnabled, Func<string[]> propertiesToLoad)
        {
            this.Provider = provider;
            this.isEnabled = isEnabled;
            this.propertiesToLoad = propertiesToLoad;
        }

        public IChangeDataProvider Provider { get; private set; }

        public string ProviderName
        {
            get { return this.Provider.GetType().Name; }
        }

        public bool IsEnabled()
        {
            return this.isEnabled();
        }

        public string[] PropertiesToLoad()
        {
            return this.propertiesToLoad();
        }
    }
}
