using System;
using System.Reflection;
using ADSyncService.ChangeDataProviders;
using ADSyncService.Configuration;
using Xunit;

namespace ADSyncService.Tests
{
    /// <summary>
    /// These tests set ADSyncConfiguration's options, so they share one collection and never run in
    /// parallel with each other.
    /// </summary>
    [Collection("registry")]
    public class DirectoryRuleTests
    {
        private class LargeInteger : ActiveDs.IADsLargeInteger
        {
            public int HighPart { get; set; }
            public int LowPart { get; set; }
        }

        [Fact]
        public void AttributeValuesAreConvertedByKind()
        {
            var provider = new AdChangeDataProvider(new FakeSyncDataService());
            // GetAttributeValue is private and found by name, so renaming it makes GetMethod
            // return null and the test fail at run time.
            var convert = typeof(AdChangeDataProvider).GetMethod("GetAttributeValue", BindingFlags.NonPublic | BindingFlags.Instance);
            Func<string, object, string> value = (name, v) => (string)convert.Invoke(provider, new[] { name, v });
            var guid = Guid.NewGuid();

            Assert.Equal(guid.ToString(), value("objectGUID", guid.ToByteArray()));
            // A DateTime of Unspecified kind comes out as if it were UTC, with a "Z".
            Assert.Equal("2020-01-02 03:04:05Z", value("whenCreated", new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Unspecified)));
            // LowPart is taken as unsigned: (1 << 32) + 0xFFFFFFFF = 8589934591.
            Assert.Equal("8589934591", value("pwdLastSet", new LargeInteger { HighPart = 1, LowPart = -1 }));
            // The two parts make long.MaxValue, which is expected to come out as "0".
            Assert.Equal("0", value("accountExpires", new LargeInteger { HighPart = int.MaxValue, LowPart = -1 }));
            Assert.Equal("AQI=", value("objectSid", new byte[] { 1, 2 }));
            Assert.Equal("512", value("userAccountControl", 512));
        }

        [Fact]
        public void SyncScopeDropsDuplicatesAndNestedDns()
        {
            // "dc=X" repeats "DC=x" with a different case, and "OU=a,DC=x" lies under "DC=x", so
            // both are dropped.
            Assert.Equal(new[] { "DC=x", "OU=b,DC=y" }, ADHelper.OptimizeSyncScope(new[] { "OU=a,DC=x", "DC=x", "dc=X", "OU=b,DC=y" }));
        }

        [Fact]
        public void DataSourcesAddTheDomainControllersUnlessCovered()
        {
            ADSyncConfiguration.SetOption("SyncDomainControllers", "true");
            ADSyncConfiguration.SetBaseOuDns(new[] { "OU=a,DC=adsync,DC=test", "OU=b,OU=a,DC=adsync,DC=test" });
            // "OU=b,OU=a" lies under "OU=a" and is dropped. The Domain Controllers OU is added
            // because no base DN covers it; with the domain root as base, it is covered.
            Assert.Equal(new[] { "OU=a,DC=adsync,DC=test", "OU=Domain Controllers,DC=adsync,DC=test" }, ADSyncConfiguration.GetDataSources());

            ADSyncConfiguration.SetBaseOuDns(new[] { "DC=adsync,DC=test" });
            Assert.Equal(new[] { "DC=adsync,DC=test" }, ADSyncConfiguration.GetDataSources());
        }
    }
}
