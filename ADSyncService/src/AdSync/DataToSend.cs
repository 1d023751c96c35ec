using System;
using System.Data;
using ADSyncService.ChangeDataProviders;

namespace ADSyncService.AdSync
{
    /// <summary>
    /// One queued item: the name/value rows of an object, sent alone when SeparateData is set.
    /// </summary>
    internal sealed class DataToSend
    {
        public DataTable Data { get; set; }

        public DateTime DateStamp { get; set; }

        public ObjectIdentity ObjectID { get; set; }

        public bool SeparateData { get; set; }

        public DateTime? SendErrorDate { get; set; }
    }
}
