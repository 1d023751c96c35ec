/*
 * Contract for a directory change source with start and stop, saved sync state and change reads.
 */
using System.Collections.Generic;

namespace ADSyncService.ChangeDataProviders
{
    interface IChangeDataProvider
    {
        string[] DataSources { get; set; }

        bool IsStarted { get; }

        void Start();

        void Stop();

        void LoadState();

        void SaveState();

        void SkipChanges();

        ICollection<ObjectData> GetChanges(string[] propertiesToLoad);
    }
}
