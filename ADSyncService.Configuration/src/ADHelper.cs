/*
 * Builds paged DirectorySearcher objects, escapes DN slashes and LDAP filter characters, and
 * reduces DN lists to a minimal scope. The overloads that take no page size or root read their
 * defaults from ADSyncConfiguration, which may read the registry or query RootDSE.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;
using System.Text;

namespace ADSyncService.Configuration
{
	public static class ADHelper
	{
		public static DirectorySearcher CreateDirectorySearcher(string searchRoot, string searchFilter)
		{
			return CreateDirectorySearcher(searchRoot, searchFilter, ADSyncConfiguration.DirectorySearcherPageSize);
		}

		/// <summary>
		/// The caller owns the returned searcher, and disposing it is what releases the
		/// DirectoryEntry through the Disposed handler.
		/// </summary>
		public static DirectorySearcher CreateDirectorySearcher(string searchRoot, string searchFilter, int pageSize)
		{
			var directoryEntry = new DirectoryEntry((searchRoot ?? ADSyncConfiguration.GetDefaultDomainSearchRoot()));
			var searcher = new DirectorySearcher(directoryEntry)
			{
				Filter = searchFilter,
				PageSize = pageSize
			};
			// The searcher disposes only a search root it made itself.
			searcher.Disposed += (sender, e) => directoryEntry.Dispose();

			return searcher;
		}

		/// <summary>
		/// Example: "OU=A/B,DC=x" becomes "OU=A\/B,DC=x", and GetDNFromLdapPath turns it back.
		/// </summary>
		public static string GetLdapPathFromDN(string dn)
		{
			return dn.Replace("/", @"\/");
		}

		public static string GetDNFromLdapPath(string ldapPath)
		{
			return ldapPath.Replace(@"\/", "/");
		}

		/// <summary>
		/// Each of the five special characters becomes a backslash plus its two-digit hex code, so
		/// "a*(b)" gives "a\2a\28b\29". The backslash is escaped too, so escaping twice turns "\2a"
		/// into "\5c2a".
		/// </summary>
		public static string EscapeLdapSearchFilter(string searchFilter)
		{
			var fixedSearchFilter = new StringBuilder();
			for (var i = 0; i < searchFilter.Length; i++)
			{
				var c = searchFilter[i];

				switch (c)
				{
					case '*':
						fixedSearchFilter.Append(@"\2a");
						break;
					case '(':
						fixedSearchFilter.Append(@"\28");
						break;
					case ')':
						fixedSearchFilter.Append(@"\29");
						break;
					case '\0':
						fixedSearchFilter.Append(@"\00");
						break;
					case '\\':
						fixedSearchFilter.Append(@"\5c");
						break;
					default:
						fixedSearchFilter.Append(c);
						break;
				}
			}
			return fixedSearchFilter.ToString();
		}

		/// <summary>
		/// Removes duplicates without regard to case, then drops each DN that ends with a different
		/// DN in the list. Example: ["OU=B,OU=A,DC=x", "OU=A,DC=x", "ou=a,dc=x"] gives
		/// ["OU=A,DC=x"].
		/// </summary>
		public static string[] OptimizeSyncScope(IEnumerable<string> dns)
		{
			var scope = dns.Distinct(StringComparer.InvariantCultureIgnoreCase).ToArray();
			return scope.Where(dn => !scope.Any(sc => dn.EndsWith(sc, StringComparison.InvariantCultureIgnoreCase) && !dn.Equals(sc, StringComparison.InvariantCultureIgnoreCase))).ToArray();
		}
	}
}
