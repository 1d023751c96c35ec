/*
 * Reads Active Directory changes through the DirSync control and turns each changed object into
 * ObjectData for the sync service. A DirSync cookie marks how far changes have been read, and most
 * code shares it under cookieLocker. LoadState reads the cookie from SyncState.bin. When that file
 * is absent, LoadState runs SkipChanges to get a current cookie without reporting existing
 * objects. SaveState writes the cookie only while saveDirSyncCookie is set. GetChanges sorts each
 * DirSync result through GetChangeType, converts attributes through GetAttributeData and
 * GetAttributeValue, and moves the cookie on only after the whole result set was read. The GetData
 * overloads read current object data either by searching under each data source DN or by binding
 * to object GUIDs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using ADSyncService.Configuration;
using ADSyncService.Configuration.Service;
using ActiveDs;
using System.Runtime.CompilerServices;

namespace ADSyncService.ChangeDataProviders
{
    internal sealed class AdChangeDataProvider : ChangeDataProvider
    {
        /// <summary>
        /// A relative name, so the file is resolved against the process's current working
        /// directory.
        /// </summary>
        private const string syncStateFileName = "SyncState.bin";
        private static readonly TraceSwitch logLevel = new System.Diagnostics.TraceSwitch("ActiveDirectory.AdSync.AdChangeDataProvider", "Trace switch");
        readonly ITracer tracer;
        private static readonly object staticLocker = new object();
        /// <summary>
        /// Attributes whose values are byte arrays turned into GUID strings by GetAttributeValue.
        /// </summary>
        private static readonly string[] GuidProperties = new string[] { "objectguid", "parentguid", "msexchmailboxguid" };
        /// <summary>
        /// Attributes that GetAttributeValue formats as UTC strings in the "u" pattern.
        /// </summary>
        private static readonly string[] DateTimeStringProperties = new string[] { "whenCreated", "whenChanged" };
        /// <summary>
        /// Guards dirSyncCookie and saveDirSyncCookie across LoadState, SaveState, SkipChanges,
        /// GetChanges and CreateDirSyncDirectorySearcher.
        /// </summary>
        private object cookieLocker = new object();
        /// <summary>
        /// Set when the in-memory cookie should reach the file; SaveState clears it after a
        /// successful write.
        /// </summary>
        private bool saveDirSyncCookie;
        /// <summary>
        /// Opaque DirSync cookie; while it is null, a DirSync search starts from the beginning of
        /// the directory's change history.
        /// </summary>
        private byte[] dirSyncCookie;
        private static readonly AdProviderHelper AdProviderHelper = new AdProviderHelper();

        public AdChangeDataProvider(IReportEventServiceFactory eventServiceFactory)
        {
            this.tracer = new Tracer(eventServiceFactory, logLevel);
        }

        /// <summary>
        /// Does nothing when a cookie is already in memory, so repeated calls neither reread the
        /// file nor repeat the initial skip.
        /// </summary>
        public override void LoadState()
        {
            lock (this.cookieLocker)
            {
                if (this.dirSyncCookie == null)
                {
                    if (File.Exists(syncStateFileName))
                    {
                        this.tracer.TraceVerbose("LoadState", "Loading cookie from file: {0}", syncStateFileName);

                        BinaryFormatter formatter = new BinaryFormatter();
                        // The binder rejects every serialized type except byte[] with a
                        // SerializationException, which leaves LoadState uncaught.
                        formatter.Binder = new ByteArrayOnlyBinder();
                        using (FileStream s = new FileStream(syncStateFileName, FileMode.Open))
                        {
                            this.dirSyncCookie = (byte[])formatter.Deserialize(s);
                        }

                        this.tracer.TraceVerbose("LoadState", "Cookie loaded.");
                    }
                    else
                    {
                        this.tracer.TraceVerbose("LoadState", "Starting full sync.");

                        // SkipChanges reads all pending changes and keeps only the resulting
                        // cookie, so the first run reports no existing objects; if it fails it
                        // only reports the error, the cookie stays null and the SaveState below
                        // writes nothing.
                        SkipChanges();

                        this.tracer.TraceVerbose("LoadState", "Full sync complete.");

                        // Forces the write so the next start reads the file instead of running the
                        // skip again.
                        this.saveDirSyncCookie = true;
                        this.SaveState();
                    }
                }
            }
        }

        public override void SaveState()
        {
            lock (this.cookieLocker)
            {
                // Writes only when a cookie exists and is marked for saving; FileMode.Create
                // replaces an existing file.
                if (this.dirSyncCookie != null && this.saveDirSyncCookie)
                {
                    this.tracer.TraceVerbose("SaveState", "Saving cookie in the file: {0}", syncStateFileName);

                    BinaryFormatter formatter = new BinaryFormatter();
                    using (FileStream s = new FileStream(syncStateFileName, FileMode.Create))
                    {
                        formatter.Serialize(s, this.dirSyncCookie);
                    }
                    // Cleared only after Serialize returns; if writing throws, the flag stays set
                    // and the exception leaves SaveState.
                    this.saveDirSyncCookie = false;

                    this.tracer.TraceVerbose("SaveState", "Cookie saved.");
                }
                else
                {
                    this.tracer.TraceVerbose("SaveState", "Skipping. cookie is {0}, saveDirSyncCookie is {1}", this.dirSyncCookie != null ? "not null" : "null", this.saveDirSyncCookie);
                }
            }
        }

        /// <summary>
        /// Moves the cookie to the current end of the change stream without producing ObjectData.
        /// </summary>
        public override void SkipChanges()
        {
            try
            {
                using (DirectorySearcher dirSearcher = CreateDirSyncDirectorySearcher())
                {
                    dirSearcher.Filter = "(objectClass=skipChanges)";
                    using (SearchResultCollection srCollection = dirSearcher.FindAll())
                    {
                        // The results are enumerated but unused, so the paged search runs to
                        // completion before the cookie is read.
                        foreach (SearchResult sr in srCollection)
                        {
                        }
                    }

                    lock (this.cookieLocker)
                    {
                        this.dirSyncCookie = dirSearcher.DirectorySynchronization.GetDirectorySynchronizationCookie();
                    }
                }
            }
            catch (Exception e)
            {
                // On failure the cookie keeps its previous value.
                this.tracer.ReportException("SkipChanges", e, EventLogMessages.ADError);
            }
        }

        /// <summary>
        /// A null argument throws before the try block; any later failure is reported and yields an
        /// empty list rather than an exception.
        /// </summary>
        public override ICollection<ObjectData> GetChanges(string[] propertiesToLoad)
        {
            if (propertiesToLoad == null)
            {
                throw new ArgumentNullException("propertiesToLoad");
            }

            List<ObjectData> res = new List<ObjectData>();
            try
            {
                // Drops any "password" entry, matched case-insensitively, before attributes are
                // read.
                propertiesToLoad = FilterOutPassword(propertiesToLoad).ToArray();

                // One timestamp shared by every ObjectData in this batch.
                DateTime changedDate = DateTime.UtcNow;

                using (DirectorySearcher dirSearcher = CreateDirSyncDirectorySearcher())
                {
                    using (SearchResultCollection srCollection = dirSearcher.FindAll())
                    {
                        // Records whether DirSync returned anything; only then is the new cookie
                        // marked for saving, so an empty poll does not rewrite the file.
                        bool resultRead = false;
                        try
                        {
                            foreach (SearchResult sr in srCollection)
                            {
                                resultRead = true;
                                try
                                {
                                    this.tracer.TraceVerbose("GetChanges", "Ad sync request: {0}", sr.Path);
                                    ObjectIdentity uniqueId;
                                    // GetChangeType also fills uniqueId, which stays a placeholder
                                    // for ignored results.
                                    ChangeType changeType = this.GetChangeType(sr, out uniqueId);
                                    if (changeType == ChangeType.Ignore)
                                    {
                                        continue;
                                    }

                                    if (this.tracer.IsTraceVerbose)
                                    {
                                        this.tracer.TraceVerbose("GetChanges", "ChangeType: {0}", changeType.ToString());
                                        // In verbose mode every returned attribute is converted
                                        // only so that it is traced; the result is discarded.
                                        this.GetAttributeData(sr.Properties, sr.Properties.PropertyNames.Cast<string>().ToArray(), false);
                                    }

                                    ObjectData odc = new ObjectData()
                                    {
                                        ObjectID = uniqueId,
                                        DateStamp = changedDate
                                    };


                                    switch (changeType)
                                    {
                                        // A deletion carries only the isDeleted marker, not object
                                        // attributes.
                                        case ChangeType.Deleted:
                                            {
                                                // deleted
                                                odc.Data = GetDeletedAttributeData();
                                                break;
                                            }
                                        // A renamed container in scope: the objects found by a
                                        // search under its new DN are added with only
                                        // distinguishedname, so descendants report their changed
                                        // DNs; odc itself is not added.
                                        case ChangeType.OURenamed:
                                            {
                                                ICollection<ObjectData> v = GetData(new string[] { "distinguishedname" }, uniqueId.DistinguishedName);
                                                res.AddRange(v);
                                                continue;
                                            }
                                        // A moved-in result lacks whencreated, so the object is
                                        // bound and its requested properties are reloaded, with
                                        // missing ones added as null.
                                        case ChangeType.MovedIn:
                                            {
                                                using (DirectoryEntry de = sr.GetDirectoryEntry())
                                                {
                                                    odc = this.GetDataFromAdObject(de, changedDate, propertiesToLoad);
                                                }
                                            }
                                            break;
                                        case ChangeType.MovedOut:
                                            {
                                                odc.Data = GetMovedOutAttributeData();
                                                break;
                                            }
                                        // Only attributes that DirSync returned are kept. If only
                                        // distinguishedname remains, none of the requested
                                        // attributes changed and the result is skipped. For
                                        // example, with {mail, distinguishedname} requested and
                                        // only description changed, the intersection is
                                        // {distinguishedname}.
                                        case ChangeType.Valid:
                                            {
                                                odc.Data = GetAttributeData(sr.Properties, propertiesToLoad, false);
                                                if (odc.Data.Count() == 1)
                                                {
                                                    if (odc.Data.Any(a => a.Name.Equals("distinguishedname", StringComparison.InvariantCultureIgnoreCase)))
                                                    {
                                                        this.tracer.TraceVerbose("GetChanges", "Ignored: {0}, no valid changed props", sr.Path);
                                                        continue;
                                                    }

                                                }
                                                break;
                                            }
                                        default:
                                            {
                                                // Ignore never reaches this switch because it
                                                // continues above.
                                                throw new NotSupportedException(String.Format("Not supported change type: {0}", changeType.ToString()));
                                            }
                                    }
                                    res.Add(odc);
                                }
                                catch (Exception e)
                                {
                                    // Ends the enumeration, so the cookie stays before this object.
                                    this.tracer.ReportException("GetChanges", e, EventLogMessages.CannotGetObject, sr.Path);
                                    // The outer catch below also empties res, so no part of a
                                    // batch is returned while the cookie still points before it.
                                    throw;
                                }
                            }
                        }
                        catch
                        {
                            // Empties the partial batch before rethrowing to the catch at the
                            // method's end, which then returns the empty list.
                            res.Clear();
                            throw;
                        }

                        lock (this.cookieLocker)
                        {
                            // Reached only after every result was enumerated without error.
                            this.dirSyncCookie = dirSearcher.DirectorySynchronization.GetDirectorySynchronizationCookie();
                            // The |= keeps a pending save from an earlier call even when this call
                            // read nothing.
                            this.saveDirSyncCookie |= resultRead;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions stop here; the caller sees an empty result and the cookie has not
                // moved.
                this.tracer.ReportException("GetChanges", e, EventLogMessages.ADError);
            }

            return res;
        }

        public override void Start()
        {
            // Loads or initializes the cookie before the provider is marked started.
            this.LoadState();
            this.IsStarted = true;
        }

        public override void Stop()
        {
            // Forces a write at shutdown even if nothing changed since the last save, as long as a
            // cookie exists.
            this.saveDirSyncCookie = true;
            this.SaveState();
            this.IsStarted = false;
        }

        /// <summary>
        /// Runs one subtree search per entry in DataSources and concatenates the results.
        /// </summary>
        public ICollection<ObjectData> GetData(string[] propertiesToLoad)
        {
            List<ObjectData> res = new List<ObjectData>();
            try
            {
                foreach (string dataSource in DataSources)
                {
                    // Errors inside one data source are reported by the private overload and yield
                    // nothing for it, so the remaining sources still run.
                    res.AddRange(GetData(propertiesToLoad, dataSource));
                }
            }
            catch (Exception e)
            {
                // Objects gathered from earlier data sources are still returned after a failure
                // here.
                this.tracer.ReportException("GetData", e, EventLogMessages.ADError);
            }

            return res;
        }

        /// <summary>
        /// Retrieves objects with specified object IDs
        /// </summary>
        /// <returns>Data of the objects found in scope; objects that cannot be found are skipped</returns>
        public ICollection<ObjectData> GetData(string[] objectIDs, string[] propertiesToLoad)
        {
            List<ObjectData> res = new List<ObjectData>();

            try
            {
                // A null list becomes empty, password is dropped and distinguishedname is appended
                // once, case-insensitively. For example, {"mail", "Password", "DistinguishedName"}
                // becomes {"mail", "DistinguishedName"}.
                propertiesToLoad = propertiesToLoad ?? new string[] { };
                propertiesToLoad = AddRequiredProps(FilterOutPassword(propertiesToLoad)).ToArray();

                DateTime changedDate = DateTime.UtcNow;


                foreach (string objectID in objectIDs)
                {
                    // Binds by GUID on the configured server, so each entry must be a GUID in
                    // string form.
                    string path = string.Format(@"LDAP://{0}/<GUID={1}>", ADSyncConfiguration.GetLdapServerBinding(), objectID);
                    try
                    {
                        using (DirectoryEntry de = new DirectoryEntry(path))
                        {
                            // The DN decides scope; objects outside every data source are skipped
                            // rather than returned.
                            var dn = de.Properties["distinguishedname"][0] as string;
                            if (!AdProviderHelper.IsDNInScope(dn, DataSources))
                            {
                                this.tracer.TraceVerbose("GetData", "Ignored: {0}", de.Path);
                                continue;
                            }

                            if (!AdProviderHelper.IsAllowedObjectType(de.SchemaClassName))
                            {
                                this.tracer.TraceVerbose("GetData", "Ignored: path {0}, SchemaClassName {1}", de.Path, de.SchemaClassName);
                                continue;
                            }
                            ObjectData odc = GetDataFromAdObject(de, changedDate, propertiesToLoad);
                            res.Add(odc);
                        }
                    }
                    catch (Exception e)
                    {
                        // A failure for one ID, such as an object that cannot be bound, is
                        // reported and skipped so the other IDs are still read.
                        this.tracer.ReportException("GetData", e, EventLogMessages.CannotGetObject, path);
                    }
                }
            }
            catch (Exception e)
            {
                this.tracer.ReportException("GetData", e, EventLogMessages.ADError);
            }

            return res;
        }

        private ICollection<ObjectData> GetData(string[] propertiesToLoad, string dataSourceDN)
        {
            List<ObjectData> res = new List<ObjectData>();
            string path = null;
            try
            {
                // Converts the data source DN to path form and prefixes the configured server
                // binding.
                string sp = ADHelper.GetLdapPathFromDN(dataSourceDN);
                path = string.Format("LDAP://{0}/{1}", ADSyncConfiguration.GetLdapServerBinding(), sp);

                propertiesToLoad = propertiesToLoad ?? new string[] { };
                propertiesToLoad = AddRequiredProps(FilterOutPassword(propertiesToLoad)).ToArray();

                DateTime changedDate = DateTime.UtcNow;
                // The searcher applies the configured SearchFilter and loads only the requested
                // properties.
                using (DirectorySearcher dirSearcher = CreateSearchDirectorySearcher(path, propertiesToLoad))
                {
                    using (SearchResultCollection srCollection = dirSearcher.FindAll())
                    {
                        foreach (SearchResult sr in srCollection)
                        {
                            try
                            {
                                ObjectIdentity oi;
                                // Each result is bound only to get its identity and object type.
                                using (DirectoryEntry de = sr.GetDirectoryEntry())
                                {
                                    oi = AdProviderHelper.GetObjectIdentity(de);
                                }

                                // Objects whose type is not allowed are skipped.
                                if (!AdProviderHelper.IsAllowedObjectType(oi.ObjectType))
                                {
                                    this.tracer.TraceVerbose("GetData", "Ignored: path {0}, SchemaClassName {1}", sr.Path, oi.ObjectType);
                                    continue;
                                }

                                var odc = new ObjectData()
                                {
                                    ObjectID = oi,
                                    DateStamp = changedDate,
                                    Data = GetAttributeData(sr.Properties, propertiesToLoad, true)
                                };
                                res.Add(odc);
                            }
                            catch (Exception e)
                            {
                                this.tracer.ReportException("GetData", e, EventLogMessages.CannotGetObject, sr.Path);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The path is still null if building it failed, so the DN identifies the source in
                // the report.
                this.tracer.ReportException("GetData", e, EventLogMessages.CannotGetObjectsInPath, path ?? dataSourceDN);
            }

            return res;
        }

        private AttributeData[] GetDeletedAttributeData()
        {
            // Marker payload: one attribute with the single value "True".
            return new AttributeData[] { new AttributeData { Name = "isDeleted", Value = new string[] { "True" } } };
        }

        private AttributeData[] GetMovedOutAttributeData()
        {
            return new AttributeData[] { new AttributeData { Name = "isMovedOut", Value = new string[] { "True" } } };
        }

        /// <summary>
        /// The checks run in a fixed order: out-of-scope deletions, other out-of-scope results,
        /// deletions, container renames, disallowed types, then moves. Each check assumes the cases
        /// before it are already excluded.
        /// </summary>
        private ChangeType GetChangeType(SearchResult searchResult, out ObjectIdentity objectID)
        {
            // Placeholder identity returned with Ignore.
            objectID = new ObjectIdentity { ObjectType = "unknown", DistinguishedName = string.Empty };

            bool isDeleted = searchResult.Properties.Contains("isDeleted") && Convert.ToBoolean(searchResult.Properties["isDeleted"][0]);
            // A result that is not deleted and carries parentguid without whencreated counts as
            // moved.
            bool isMovedOut = !isDeleted && searchResult.Properties.Contains("parentguid") && !searchResult.Properties.Contains("whencreated");
            // Scope is judged by the object's current DN.
            bool inScope = AdProviderHelper.IsDNInScope(ADHelper.GetDNFromLdapPath(searchResult.Path), DataSources);
            bool ignore = false;

            if (isDeleted)
            {
                string lastKnownParent = searchResult.Properties.Contains("lastknownparent") && searchResult.Properties["lastknownparent"].Count > 0 ? searchResult.Properties["lastknownparent"][0].ToString() : null;
                // A deletion with no lastknownparent is kept; otherwise it is kept only if the
                // last parent lies within a data source.
                bool deleteInScope = string.IsNullOrEmpty(lastKnownParent) || AdProviderHelper.IsDNInScope(lastKnownParent, DataSources);
                ignore = !deleteInScope;
                if (ignore)
                {
                    this.tracer.TraceVerbose("GetChanges", "Ignored: {0}, lastknownparent: {1}", searchResult.Path, lastKnownParent);
                    return ChangeType.Ignore;
                }
            }

            // Moved results pass even when out of scope, so an object that left every data source
            // can still be reported as MovedOut.
            ignore = !isDeleted && !isMovedOut && !inScope;
            if (ignore)
            {
                this.tracer.TraceVerbose("GetChanges", "Ignored: {0}", searchResult.Path);
                return ChangeType.Ignore;
            }

            if (isDeleted)
            {
                // Deleted results are not bound; the identity has only the GUID, with an empty DN
                // and type "unknown".
                objectID.ObjectID = new Guid((byte[])searchResult.Properties["objectGuid"][0]);

                return ChangeType.Deleted;
            }

            try
            {
                using (DirectoryEntry de = searchResult.GetDirectoryEntry())
                {
                    objectID = AdProviderHelper.GetObjectIdentity(de);
                }
            }
            catch (Exception e)
            {
                this.tracer.TraceError("GetChanges", "Cannot get SchemaClassName for {0}: {1}", searchResult.Path, e);
                // Rethrown so GetChanges abandons the whole batch and the cookie does not move.
                throw;
            }

            // A moved container still in scope counts as a rename. This is checked before the type
            // filter, so containers are handled even when their type is not an allowed sync type.
            bool isOURenamed = isMovedOut && inScope && (objectID.ObjectType.Equals("organizationalUnit", StringComparison.InvariantCultureIgnoreCase) ||
                           objectID.ObjectType.Equals("container", StringComparison.InvariantCultureIgnoreCase));

            if (isOURenamed)
            {
                return ChangeType.OURenamed;
            }

            ignore = !AdProviderHelper.IsAllowedObjectType(objectID.ObjectType);
            if (ignore)
            {
                this.tracer.TraceVerbose("GetChanges", "Ignored: path {0}, SchemaClassName {1}", searchResult.Path, objectID.ObjectType);
                return ChangeType.Ignore;
            }

            if (isMovedOut)
            {
                // For example, a moved object of an allowed type whose new DN lies outside every
                // data source gives MovedOut; inside a data source it gives MovedIn.
                return inScope ? ChangeType.MovedIn : ChangeType.MovedOut;
            }

            return ChangeType.Valid;
        }

        private ObjectData GetDataFromAdObject(DirectoryEntry adObject, DateTime lastChangedDate, string[] propertiesToLoad)
        {
            // Loads just the listed properties into the entry's cache before they are read.
            adObject.RefreshCache(propertiesToLoad);

            ObjectData odc = new ObjectData()
            {
                ObjectID = AdProviderHelper.GetObjectIdentity(adObject),
                DateStamp = lastChangedDate,
                Data = GetAttributeData(adObject.Properties, propertiesToLoad, true)
            };

            return odc;
        }

        private List<AttributeData> GetAttributeData(IDictionary attributesCollection, string[] attributesToLoad, bool addNotFoundAttributes)
        {
            // Get AD props
            string[] existAttributes = attributesCollection.Keys.Cast<string>().Intersect(attributesToLoad, StringComparer.InvariantCultureIgnoreCase).ToArray();
            if (this.tracer.IsTraceVerbose)
            {
                this.tracer.TraceVerbose("GetObjectData", "attributesToLoad: {0}",
                string.Join(", ", attributesToLoad));
                this.tracer.TraceVerbose("GetObjectData", "existAttributes: {0}",
                string.Join(", ", existAttributes));
            }

            List<AttributeData> retData = new List<AttributeData>();

            foreach (string attributeName in existAttributes)
            {
                this.tracer.TraceVerbose("GetObjectData", "Found: {0}", attributeName);

                ICollection values = (ICollection)attributesCollection[attributeName];
                // Multi-valued attributes keep every value, each converted by GetAttributeValue.
                if (values.Count > 0)
                {
                    try
                    {
                        string[] stringValues = values.Cast<object>().Select<object, string>(v =>
                        {
                            var val = GetAttributeValue(attributeName, v);
                            this.tracer.TraceVerbose("GetObjectData", "value: {0}", val);
                            return val;
                        }).ToArray();
                        retData.Add(new AttributeData { Name = attributeName, Value = stringValues });
                    }
                    catch (Exception e)
                    {
                        // An attribute whose conversion fails is left out; the other attributes
                        // are still returned.
                        this.tracer.ReportException("GetObjectData", e, EventLogMessages.CannotGetAttributeValue, attributeName);
                    }
                }
                else
                {
                    // Add empty attribute value
                    this.tracer.TraceVerbose("GetObjectData", "value is empty");
                    // An empty value list is sent as one null value.
                    retData.Add(new AttributeData { Name = attributeName, Value = new string[] { null } });
                }
            }

            if (addNotFoundAttributes)
            {
                // Requested attributes absent from the collection also get a single null value.
                string[] notExistAttributes = attributesToLoad.Except(existAttributes, StringComparer.InvariantCultureIgnoreCase).ToArray();
                foreach (string attributeName in notExistAttributes)
                {
                    this.tracer.TraceVerbose("GetObjectData", "Not found: {0}", attributeName);

                    retData.Add(new AttributeData { Name = attributeName, Value = new string[] { null } });
                }
            }
            return retData;
        }

        /// <summary>
        /// Conversions are tried in order: GUID names, date names, large integers, byte arrays,
        /// then ToString.
        /// </summary>
        private string GetAttributeValue(string attributeName, object value)
        {
            if (GuidProperties.Contains(attributeName, StringComparer.InvariantCultureIgnoreCase))
            {
                // A value that is not a byte array throws here, and GetAttributeData then drops
                // that attribute.
                return new Guid((byte[])value).ToString();
            }

            if (DateTimeStringProperties.Contains(attributeName, StringComparer.InvariantCultureIgnoreCase))
            {
                DateTime valueDate = value is DateTime ? (DateTime)value : Convert.ToDateTime(value.ToString());
                // SpecifyKind marks the value as UTC without shifting it, so the following
                // ToUniversalTime leaves it unchanged and the "u" pattern gives "yyyy-MM-dd
                // HH:mm:ssZ".
                valueDate = DateTime.SpecifyKind(valueDate, DateTimeKind.Utc);
                valueDate = valueDate.ToUniversalTime();
                return valueDate.ToString("u", CultureInfo.InvariantCulture);

            }

            IADsLargeInteger largeInt = value as IADsLargeInteger;
            if (largeInt != null)
            {
                // The low half is cast to uint so it is not sign-extended. For example, HighPart 1
                // with LowPart -1 gives 4294967296 + 4294967295 = 8589934591.
                long longValue = ((long)largeInt.HighPart << 32) + (uint)largeInt.LowPart;

                // Zero, negative values and values at or beyond the file time of
                // DateTime.MaxValue, such as Int64.MaxValue, become "0".
                if (longValue <= 0 || longValue >= DateTime.MaxValue.ToFileTime())
                {
                    return "0";
                }

                return longValue.ToString();
            }

            byte[] arrayValue = value as byte[];
            if (arrayValue != null)
            {
                // Other binary values are sent as Base64.
                return Convert.ToBase64String(arrayValue);
            }

            return value.ToString();
        }

        private IEnumerable<string> FilterOutPassword(IEnumerable<string> propertiesToLoad)
        {
            // Case-insensitive, so "Password" is also removed.
            return propertiesToLoad.Where(p => !p.Equals("password", StringComparison.InvariantCultureIgnoreCase));
        }

        private IEnumerable<string> AddRequiredProps(IEnumerable<string> propertiesToLoad)
        {
            // Distinct keeps the first spelling, so a caller's "DistinguishedName" stays and the
            // appended one is dropped.
            return propertiesToLoad.Concat(new string[] { "distinguishedname" }).Distinct(StringComparer.InvariantCultureIgnoreCase);
        }

        private DirectorySearcher CreateDirSyncDirectorySearcher()
        {
            DirectorySearcher searcher = ADHelper.CreateDirectorySearcher(null, null);

            lock (this.cookieLocker)
            {
                // ParentsFirst returns parents before their children, and PublicDataOnly leaves
                // out secret data. The cookie is read under the same lock that its writers use.
                searcher.DirectorySynchronization = new DirectorySynchronization(DirectorySynchronizationOptions.ParentsFirst | DirectorySynchronizationOptions.PublicDataOnly, this.dirSyncCookie);
            }

            return searcher;
        }

        private static DirectorySearcher CreateSearchDirectorySearcher(string searchRoot, string[] propertiesToLoad)
        {
            DirectorySearcher searcher = ADHelper.CreateDirectorySearcher(searchRoot, ADSyncConfiguration.SearchFilter);

            if (propertiesToLoad != null)
            {
                try
                {
                    searcher.PropertiesToLoad.AddRange(propertiesToLoad);
                }
                catch
                {
                    // Disposed here because the caller never receives the searcher when adding
                    // properties throws.
                    searcher.Dispose();
                    throw;
                }
            }

            return searcher;
        }

        private sealed class ByteArrayOnlyBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // Only byte[] is accepted; any other type name ends deserialization with an
                // exception.
                if (typeName == typeof(byte[]).FullName)
                {
                    return typeof(byte[]);
                }

                throw new SerializationException(string.Format("Unexpected type in sync state: {0}", typeName));
            }
        }

        /// <summary>
        /// Results of GetChangeType; GetChanges skips Ignore and handles each other value in its
        /// switch.
        /// </summary>
        private enum ChangeType
        {
            Deleted,
            MovedOut,
            MovedIn,
            Ignore,
            Valid,
            OURenamed
        }
    }
}
