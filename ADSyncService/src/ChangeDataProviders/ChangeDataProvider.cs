using System.Collections.Generic;

namespace ADSyncService.ChangeDataProviders
{
    internal abstract class ChangeDataProvider : IChangeDataProvider
    {
        public string[] DataSources { get; set; }

        public bool IsStarted { get; protected set; }

        public abstract void Start();

        public abstract void Stop();

        public abstract void LoadState();

        public abstract void SaveState();

        public abstract void SkipChanges();

        public abstract ICollection<ObjectData> GetChanges(string[] propertiesToLoad);
    }
}
