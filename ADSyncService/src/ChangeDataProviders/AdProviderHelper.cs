using System;
using System.DirectoryServices;
using System.Linq;
using ADSyncService.Configuration;

namespace ADSyncService.ChangeDataProviders
{
    internal sealed class AdProviderHelper
    {
        public ObjectIdentity GetObjectIdentity(DirectoryEntry entry)
        {
            return new ObjectIdentity
            {
                ObjectID = entry.Guid,
                ObjectType = entry.SchemaClassName,
                DistinguishedName = entry.Properties["distinguishedName"].Value as string
            };
        }

        public bool IsAllowedObjectType(string objectType)
        {
            return ADSyncConfiguration.SchemaClassName.Split('|').Contains(objectType, StringComparer.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// A plain suffix match on the text, as ADHelper.OptimizeSyncScope compares DNs.
        /// </summary>
        public bool IsDNInScope(string dn, string[] scopes)
        {
            return dn != null && scopes != null && scopes.Any(scope => dn.EndsWith(scope, StringComparison.InvariantCultureIgnoreCase));
        }
    }
}
