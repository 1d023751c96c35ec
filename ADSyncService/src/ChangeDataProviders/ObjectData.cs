using System;
using System.Collections.Generic;

namespace ADSyncService.ChangeDataProviders
{
    internal sealed class ObjectIdentity
    {
        public Guid ObjectID { get; set; }

        public string ObjectType { get; set; }

        public string DistinguishedName { get; set; }

        public string GetDNOrID()
        {
            return string.IsNullOrEmpty(this.DistinguishedName) ? this.ObjectID.ToString() : this.DistinguishedName;
        }
    }

    internal sealed class AttributeData
    {
        public string Name { get; set; }

        public string[] Value { get; set; }
    }

    internal sealed class ObjectData
    {
        public ObjectIdentity ObjectID { get; set; }

        public DateTime DateStamp { get; set; }

        public ICollection<AttributeData> Data { get; set; }
    }
}
