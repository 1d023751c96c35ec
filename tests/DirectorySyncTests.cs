using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using ADSyncService.AdSync;
using ADSyncService.ChangeDataProviders;
using ADSyncService.Configuration;
using ADSyncService.Configuration.SyncDataServiceProvider;
using Novell.Directory.Ldap;
using Xunit;

namespace ADSyncService.Tests
{
    [Collection("registry")]
    public class DirectorySyncTests
    {
        /// <summary>
        /// Merges every batch and clears them, so the next call sees only what was sent since. A
        /// later value for the same name overwrites an earlier one.
        /// </summary>
        private static Dictionary<string, Dictionary<string, string>> Sent(FakeSyncDataService server)
        {
            // Rows by object ID; an object's pieces are merged.
            var result = new Dictionary<string, Dictionary<string, string>>();
            foreach (var item in server.Batches.SelectMany(b => b))
            {
                if (!result.ContainsKey(item.ObjectID)) result[item.ObjectID] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (DataRow row in item.Data.Rows) result[item.ObjectID][(string)row["name"]] = row["value"] as string;
            }
            server.Batches.Clear();
            return result;
        }

        private static string Guid(TestDirectory directory, string dn)
        {
            // The cast reinterprets Novell's sbyte[] as byte[] with the same bits.
            return new Guid((byte[])(Array)directory.Connection.Read(dn, new[] { "objectGUID" }).getAttribute("objectGUID").ByteValue).ToString();
        }

        [Fact]
        public void DirectoryChangesBecomeObjectDataAndResumeFromTheCookie()
        {
            using (var directory = new TestDirectory())
            {
                ADSyncConfiguration.SetOption("AdSyncEnabled", "true");
                ADSyncConfiguration.SetOption("PasswordSyncEnabled", "false");
                ADSyncConfiguration.SetBaseOuDns(new[] { directory.Ou });
                ADSyncConfiguration.PropertiesToSync = new[] { "mail", "whenCreated", "password" };
                // Substring(5, 8) needs Ou to be at least 13 characters long.
                var moved = directory.AddUser("mover" + directory.Ou.Substring(5, 8), directory.OuOutside, "m@x");
                var leaver = directory.AddUser("leaver" + directory.Ou.Substring(5, 8), directory.Ou, "l@x");
                var child = directory.AddOu("OU=child," + directory.Ou);
                var inChild = directory.AddUser("kid" + directory.Ou.Substring(5, 8), child, "k@x");
                var server = new FakeSyncDataService();
                var service = new AdSyncService(server);

                Assert.True(service.StartTrackingChanges());
                // Objects made before tracking starts are not sent, and neither is outsider, which
                // lies outside the OU. That leaves three: added, leaver's new mail and moved,
                // which came into the OU.
                Assert.True(File.Exists("SyncState.bin"));

                var added = directory.AddUser("new" + directory.Ou.Substring(5, 8), directory.Ou, "n@x");
                var outsider = directory.AddUser("outsider" + directory.Ou.Substring(5, 8), directory.OuOutside, "o@x");
                directory.SetMail(leaver, "l2@x");
                moved = directory.Move(moved, moved.Split(',')[0], directory.Ou);
                service.ProcessChangedData();
                service.SendData();
                var sent = Sent(server);

                Assert.Equal(3, sent.Count);
                Assert.Equal("n@x", sent[Guid(directory, added)]["mail"]);
                Assert.True(sent[Guid(directory, added)].ContainsKey("whenCreated"));
                // password is listed in PropertiesToSync but not sent while PasswordSyncEnabled is
                // false.
                Assert.False(sent[Guid(directory, added)].ContainsKey("password"));
                // A changed object sends only the changed attribute plus its distinguishedName.
                Assert.Equal(new[] { "distinguishedName", "mail" }, sent[Guid(directory, leaver)].Keys.OrderBy(k => k));
                Assert.Equal("m@x", sent[Guid(directory, moved)]["mail"]);
                Assert.Equal(moved, sent[Guid(directory, moved)]["distinguishedName"]);

                service.StopTrackingChanges();
                // The new service resumes from SyncState.bin, so the changes already sent do not
                // come back.
                service = new AdSyncService(server);
                service.StartTrackingChanges();
                // The GUIDs are read before the move and the delete, since afterwards these DNs no
                // longer lead to the objects.
                var leaverGuid = Guid(directory, leaver);
                var addedGuid = Guid(directory, added);
                directory.Move(leaver, leaver.Split(',')[0], directory.OuOutside);
                directory.Move(child, "OU=renamed", directory.Ou);
                directory.Connection.Delete(added);
                directory.Connection.Delete(outsider);
                service.ProcessChangedData();
                service.SendData();
                sent = Sent(server);

                Assert.Equal(3, sent.Count);
                Assert.Equal("True", sent[leaverGuid]["isMovedOut"]);
                Assert.Equal("True", sent[addedGuid]["isDeleted"]);
                // Renaming the child OU gives a row for the user inside it, carrying its new DN.
                Assert.Equal(inChild.Replace("OU=child", "OU=renamed"), sent[Guid(directory, inChild.Replace("OU=child", "OU=renamed"))]["distinguishedName"]);

                var provider = new AdChangeDataProvider(server) { DataSources = new[] { directory.Ou } };
                var all = provider.GetData(new[] { "mail", "password" });
                // Only moved and inChild remain under the OU, now that leaver has moved out and
                // added is deleted.
                Assert.Equal(2, all.Count);
                Assert.All(all, o => Assert.Equal(new[] { "distinguishedname", "mail" }, o.Data.Select(a => a.Name.ToLowerInvariant()).OrderBy(n => n)));
                var one = provider.GetData(new[] { Guid(directory, moved) }, new[] { "mail" });
                Assert.Equal("m@x", one.Single().Data.Single(a => a.Name == "mail").Value[0]);
            }
        }

        [Fact]
        public void ChangeOfAnObjectThatCannotBeReadIsSentOnceItCanBe()
        {
            using (var directory = new TestDirectory())
            {
                ADSyncConfiguration.SetOption("AdSyncEnabled", "true");
                ADSyncConfiguration.SetOption("PasswordSyncEnabled", "false");
                ADSyncConfiguration.SetBaseOuDns(new[] { directory.Ou });
                ADSyncConfiguration.PropertiesToSync = new[] { "mail" };
                var user = directory.AddUser("hidden" + directory.Ou.Substring(5, 8), directory.Ou, "h@x");
                var descriptor = directory.Connection.Read(user, new[] { "nTSecurityDescriptor" }).getAttribute("nTSecurityDescriptor");
                var server = new FakeSyncDataService();
                var service = new AdSyncService(server);
                Assert.True(service.StartTrackingChanges());

                // For now the bind account may not read the user's objectGUID, so binding the user
                // fails, while DirSync still returns the change.
                TestDirectory.SambaTool("dsacl set --objectdn=" + user + " --sddl=(OD;;RP;bf9679e7-0de6-11d0-a285-00aa003049e2;;LA)");
                directory.SetMail(user, "h2@x");
                service.ProcessChangedData();
                service.SendData();
                // The unreadable change is not sent, but it is kept: it goes out on the next pass
                // once the restored descriptor makes the user readable.
                Assert.Empty(Sent(server));

                directory.Connection.Modify(user, new LdapModification(LdapModification.REPLACE, descriptor));
                service.ProcessChangedData();
                service.SendData();
                Assert.Equal("h2@x", Sent(server)[Guid(directory, user)]["mail"]);
            }
        }
    }
}
