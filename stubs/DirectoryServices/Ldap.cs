// Part of the System.DirectoryServices stand-in (Mono's lacks DirSync and Domain): the LDAP
// connection, ADsPath parsing and the conversion of values by their schema syntax, over Mono's
// Novell.Directory.Ldap. The bind account comes from ADSYNC_BIND_USER and ADSYNC_BIND_PASSWORD;
// it stands in for the service account's Windows login on a domain controller.
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using Novell.Directory.Ldap;

namespace System.DirectoryServices
{
	/// <summary>
	/// LDAP://host:port/DN (with "\/" escapes), LDAP://host:port/RootDSE or LDAP://host:port/&lt;GUID=...&gt;.
	/// </summary>
	internal sealed class LdapPath
	{
		public string Host = "localhost";
		public int Port = 389;
		public string DN = string.Empty;

		public static LdapPath Parse(string path)
		{
			const string prefix = "LDAP://";
			if (path == null || !path.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
			{
				throw new ArgumentException("Not an LDAP path: " + path, "path");
			}

			var result = new LdapPath();
			var rest = path.Substring(prefix.Length);
			var slash = rest.IndexOf('/');
			var server = slash < 0 ? rest : rest.Substring(0, slash);
			var colon = server.LastIndexOf(':');
			result.Host = colon < 0 ? server : server.Substring(0, colon);
			if (colon >= 0)
			{
				result.Port = int.Parse(server.Substring(colon + 1), CultureInfo.InvariantCulture);
			}

			result.DN = slash < 0 ? string.Empty : rest.Substring(slash + 1).Replace(@"\/", "/");
			if (result.DN.Equals("RootDSE", StringComparison.OrdinalIgnoreCase))
			{
				result.DN = string.Empty;
			}

			return result;
		}

		public string ToPath(string dn)
		{
			return string.Format(CultureInfo.InvariantCulture, "LDAP://{0}:{1}/{2}", this.Host, this.Port, dn.Replace("/", @"\/"));
		}
	}

	internal static class Ldap
	{
		private static readonly object SchemaLocker = new object();
		private static Dictionary<string, string> syntaxes;

		private static readonly Dictionary<string, LdapConnection> Connections = new Dictionary<string, LdapConnection>();

		/// <summary>
		/// One open connection per server, shared: Novell's Disconnect aborts its reader thread,
		/// and thread aborts crash Mono now and then.
		/// </summary>
		public static LdapConnection Connect(LdapPath path)
		{
			lock (Connections)
			{
				LdapConnection connection;
				var server = path.Host + ":" + path.Port;
				if (!Connections.TryGetValue(server, out connection) || !connection.Connected)
				{
					connection = new LdapConnection();
					connection.Connect(path.Host, path.Port);
					connection.Bind(LdapConnection.Ldap_V3, Environment.GetEnvironmentVariable("ADSYNC_BIND_USER") ?? string.Empty,
						Environment.GetEnvironmentVariable("ADSYNC_BIND_PASSWORD") ?? string.Empty);
					Connections[server] = connection;
				}

				return connection;
			}
		}

		public static List<LdapEntry> Search(LdapConnection connection, string baseDN, int scope, string filter, string[] attributes, LdapSearchConstraints constraints, out LdapControl[] responseControls)
		{
			lock (connection)
			{
				return Search(connection.Search(baseDN, scope, filter ?? "(objectClass=*)", attributes, false, constraints ?? connection.SearchConstraints), scope, out responseControls);
			}
		}

		private static List<LdapEntry> Search(LdapSearchResults results, int scope, out LdapControl[] responseControls)
		{
			var entries = new List<LdapEntry>();
			// A base search of an object that does not exist gives no entries here, so
			// RefreshCache leaves its properties empty, where the real DirectoryEntry throws.
			try
			{
				while (results.hasMore())
				{
					try
					{
						entries.Add(results.next());
					}
					catch (LdapReferralException)
					{
						// A continuation reference to another partition; not followed.
					}
				}
			}
			catch (LdapException e) when (e.ResultCode == LdapException.NO_SUCH_OBJECT && scope == LdapConnection.SCOPE_BASE)
			{
			}

			responseControls = results.ResponseControls;
			return entries;
		}

		/// <summary>
		/// The attribute's syntax OID, read once from the subschema entry.
		/// </summary>
		private static string GetSyntax(LdapConnection connection, string attributeName)
		{
			lock (SchemaLocker)
			{
				if (syntaxes == null)
				{
					LdapControl[] controls;
					var rootDSE = Search(connection, string.Empty, LdapConnection.SCOPE_BASE, null, new[] { "subschemaSubentry" }, null, out controls)[0];
					var schema = Search(connection, rootDSE.getAttribute("subschemaSubentry").StringValue, LdapConnection.SCOPE_BASE, null, new[] { "attributeTypes" }, null, out controls)[0];
					var found = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
					var definition = new Regex(@"NAME '([^']+)'.*?SYNTAX '?([0-9.]+)");
					foreach (string type in schema.getAttribute("attributeTypes").StringValueArray)
					{
						var match = definition.Match(type);
						if (match.Success)
						{
							found[match.Groups[1].Value] = match.Groups[2].Value;
						}
					}

					syntaxes = found;
				}

				string syntax;
				return syntaxes.TryGetValue(attributeName, out syntax) ? syntax : null;
			}
		}

		/// <summary>
		/// Values as .NET gives them; large integers are long from a search and IADsLargeInteger
		/// from a DirectoryEntry.
		/// </summary>
		public static object[] GetValues(LdapConnection connection, LdapAttribute attribute, bool largeIntegerAsCom)
		{
			var syntax = GetSyntax(connection, attribute.Name);
			var raw = attribute.ByteValueArray;
			var values = new object[raw.Length];
			for (var i = 0; i < raw.Length; i++)
			{
				var bytes = new byte[raw[i].Length];
				Buffer.BlockCopy(raw[i], 0, bytes, 0, bytes.Length);
				var text = Text.Encoding.UTF8.GetString(bytes);
				switch (syntax)
				{
					case "1.3.6.1.4.1.1466.115.121.1.40":
					case "1.3.6.1.4.1.1466.115.121.1.5":
					case "1.2.840.113556.1.4.907":
						values[i] = bytes;
						break;
					case "1.3.6.1.4.1.1466.115.121.1.24":
					case "1.3.6.1.4.1.1466.115.121.1.53":
						values[i] = DateTime.ParseExact(text, new[] { "yyyyMMddHHmmss.0Z", "yyyyMMddHHmmssZ", "yyMMddHHmmssZ" }, CultureInfo.InvariantCulture,
							DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
						break;
					case "1.2.840.113556.1.4.906":
						var number = long.Parse(text, CultureInfo.InvariantCulture);
						values[i] = largeIntegerAsCom ? (object)new LargeInteger { HighPart = (int)(number >> 32), LowPart = (int)number } : number;
						break;
					case "1.3.6.1.4.1.1466.115.121.1.7":
						values[i] = text.Equals("TRUE", StringComparison.OrdinalIgnoreCase);
						break;
					case "1.3.6.1.4.1.1466.115.121.1.27":
						values[i] = int.Parse(text, CultureInfo.InvariantCulture);
						break;
					default:
						values[i] = text;
						break;
				}
			}

			return values;
		}

		private sealed class LargeInteger : ActiveDs.IADsLargeInteger
		{
			public int HighPart { get; set; }
			public int LowPart { get; set; }
		}
	}
}
