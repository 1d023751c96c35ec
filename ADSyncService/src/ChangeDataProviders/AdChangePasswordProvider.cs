using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.DirectoryServices;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Threading;
using ADSyncService.Configuration;
using ADSyncService.Configuration.Service;

namespace ADSyncService.ChangeDataProviders
{
    /// <summary>
    /// Takes password changes from the domain controller's password filter through a named pipe:
    /// one connection per change, the account name on the first line and the password after it.
    /// Passwords stay in memory only.
    /// </summary>
    internal sealed class AdChangePasswordProvider : ChangeDataProvider
    {
        private const string PipeName = "ADSyncPasswordSync";
        private static readonly TraceSwitch logLevel = new TraceSwitch("ActiveDirectory.AdSync.AdChangePasswordProvider", "Trace switch");
        private static readonly AdProviderHelper AdProviderHelper = new AdProviderHelper();
        private readonly ITracer tracer;
        private readonly List<KeyValuePair<string, string>> passwords = new List<KeyValuePair<string, string>>();
        private Thread listener;
        private volatile bool stopping;

        public AdChangePasswordProvider(IReportEventServiceFactory eventServiceFactory)
        {
            this.tracer = new Tracer(eventServiceFactory, logLevel);
        }

        public override void Start()
        {
            this.stopping = false;
            this.listener = new Thread(this.Listen) { IsBackground = true, Name = PipeName };
            this.listener.Start();
            this.IsStarted = true;
        }

        public override void Stop()
        {
            try
            {
                this.stopping = true;
                // A connection of its own wakes the listener from WaitForConnection.
                using (var client = new NamedPipeClientStream(".", PipeName, PipeDirection.Out))
                {
                    client.Connect(5000);
                }

                this.listener.Join();
            }
            catch (Exception e)
            {
                this.tracer.ReportException("Stop", e, EventLogMessages.CannotStopPasswordRpc);
            }

            this.IsStarted = false;
        }

        private void Listen()
        {
            while (!this.stopping)
            {
                try
                {
                    // One server for all connections: on Unix, disposing it closes the listening
                    // socket, and a client already queued on it would be lost.
                    using (var server = new NamedPipeServerStream(PipeName, PipeDirection.In, 1))
                    {
                        while (!this.stopping)
                        {
                            server.WaitForConnection();
                            if (this.stopping)
                            {
                                break;
                            }

                            using (var reader = new StreamReader(server, System.Text.Encoding.UTF8, true, 1024, true))
                            {
                                this.Receive(reader.ReadLine(), reader.ReadToEnd());
                            }

                            server.Disconnect();
                        }
                    }
                }
                catch (Exception e)
                {
                    this.tracer.TraceError("Listen", "Exception: {0}", e);
                }
            }
        }

        private void Receive(string accountName, string password)
        {
            this.tracer.ReportMessage("Receive", ADSyncConfiguration.LogPasswordEvents ? EventOptions.ForceLogAndSend : EventOptions.None,
                EventLogMessages.PasswordReceived, accountName);
            if (string.IsNullOrEmpty(password))
            {
                this.tracer.ReportMessage("Receive", EventOptions.None, EventLogMessages.CannotGetPassword, accountName);
                return;
            }

            try
            {
                lock (this.passwords)
                {
                    this.passwords.Add(new KeyValuePair<string, string>(accountName, password));
                }
            }
            catch (Exception e)
            {
                this.tracer.ReportException("Receive", e, EventLogMessages.CannotQueuePassword, accountName);
            }
        }

        public override void LoadState()
        {
        }

        public override void SaveState()
        {
        }

        public override void SkipChanges()
        {
            lock (this.passwords)
            {
                this.passwords.Clear();
            }
        }

        public override ICollection<ObjectData> GetChanges(string[] propertiesToLoad)
        {
            KeyValuePair<string, string>[] changes;
            lock (this.passwords)
            {
                changes = this.passwords.ToArray();
                this.passwords.Clear();
            }

            var res = new List<ObjectData>();
            foreach (var change in changes)
            {
                try
                {
                    ObjectIdentity identity = null;
                    using (DirectorySearcher searcher = ADHelper.CreateDirectorySearcher(null, "(sAMAccountName=" + ADHelper.EscapeLdapSearchFilter(change.Key) + ")"))
                    using (SearchResultCollection results = searcher.FindAll())
                    {
                        foreach (SearchResult sr in results)
                        {
                            using (DirectoryEntry de = sr.GetDirectoryEntry())
                            {
                                identity = AdProviderHelper.GetObjectIdentity(de);
                            }
                        }
                    }

                    if (identity == null)
                    {
                        this.tracer.ReportMessage("GetChanges", EventOptions.None, EventLogMessages.CannotFindObjectByName, change.Key);
                        continue;
                    }

                    if (!AdProviderHelper.IsDNInScope(identity.DistinguishedName, DataSources) || !AdProviderHelper.IsAllowedObjectType(identity.ObjectType))
                    {
                        this.tracer.TraceVerbose("GetChanges", "Ignored: {0}, SchemaClassName {1}", identity.DistinguishedName, identity.ObjectType);
                        continue;
                    }

                    res.Add(new ObjectData
                    {
                        ObjectID = identity,
                        DateStamp = DateTime.UtcNow,
                        Data = new[] { new AttributeData { Name = "password", Value = new[] { change.Value } } }
                    });
                }
                catch (Exception e)
                {
                    this.tracer.ReportException("GetChanges", e, EventLogMessages.CannotGetObject, change.Key);
                }
            }

            return res;
        }
    }
}
