using System;
using System.Diagnostics;
using System.IO;
using Novell.Directory.Ldap;

namespace ADSyncService.Tests
{
    /// <summary>
    /// Makes changes in the Samba domain controller (stubs/samba-dc.sh) and a work folder for a test.
    /// </summary>
    internal sealed class TestDirectory : IDisposable
    {
        public const string NamingContext = "DC=adsync,DC=test";
        public readonly LdapConnection Connection = new LdapConnection();
        public readonly string Ou;
        public readonly string OuOutside;
        private readonly string previousDirectory = Environment.CurrentDirectory;

        public TestDirectory()
        {
            this.Connection.Connect("127.0.0.1", 389);
            this.Connection.Bind(LdapConnection.Ldap_V3, Environment.GetEnvironmentVariable("ADSYNC_BIND_USER"), Environment.GetEnvironmentVariable("ADSYNC_BIND_PASSWORD"));
            var run = Guid.NewGuid().ToString("N").Substring(0, 8);
            this.Ou = this.AddOu("OU=in" + run + "," + NamingContext);
            this.OuOutside = this.AddOu("OU=out" + run + "," + NamingContext);
            var work = Path.Combine(Path.GetTempPath(), "adsync-test-" + run);
            Directory.CreateDirectory(work);
            Environment.CurrentDirectory = work;
        }

        /// <summary>
        /// Runs samba-tool against the domain controller as Administrator.
        /// </summary>
        public static void SambaTool(string arguments)
        {
            var samba = Process.Start(new ProcessStartInfo("samba-tool", string.Format("{0} -H ldap://127.0.0.1 -U Administrator%{1}",
                arguments, Environment.GetEnvironmentVariable("ADSYNC_BIND_PASSWORD"))) { UseShellExecute = false, RedirectStandardOutput = true });
            samba.StandardOutput.ReadToEnd();
            samba.WaitForExit();
            Xunit.Assert.Equal(0, samba.ExitCode);
        }

        public string AddOu(string dn)
        {
            var attributes = new LdapAttributeSet();
            attributes.Add(new LdapAttribute("objectClass", "organizationalUnit"));
            this.Connection.Add(new LdapEntry(dn, attributes));
            return dn;
        }

        public string AddUser(string name, string parent, string mail)
        {
            var attributes = new LdapAttributeSet();
            attributes.Add(new LdapAttribute("objectClass", "user"));
            attributes.Add(new LdapAttribute("sAMAccountName", name));
            attributes.Add(new LdapAttribute("mail", mail));
            var dn = "CN=" + name + "," + parent;
            this.Connection.Add(new LdapEntry(dn, attributes));
            return dn;
        }

        public void SetMail(string dn, string mail)
        {
            this.Connection.Modify(dn, new LdapModification(LdapModification.REPLACE, new LdapAttribute("mail", mail)));
        }

        public string Move(string dn, string newRdn, string newParent)
        {
            this.Connection.Rename(dn, newRdn, newParent, true);
            return newRdn + "," + newParent;
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = this.previousDirectory;
            this.Connection.Disconnect();
        }
    }
}
