/*
 * Serves the service's settings as static properties. Each property reads through GetOption, which
 * tries an in-memory cache, then the registry loader, then a built-in default. SetOption writes to
 * the registry and then to the cache. Values read from the registry never enter the cache; only
 * SetOption and GetParameterFromCache fill it. The class also finds the LDAP server binding, the
 * default naming context and the domain name, keeping the last two in static fields. It also keeps
 * the stored base OU list normalized with ADHelper.OptimizeSyncScope.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;

namespace ADSyncService.Configuration
{
	using SyncDataServiceProvider;

	public static class ADSyncConfiguration
	{
		const string appRegistryKey = @"SOFTWARE\LanleLin\ADSyncSvc";
		const string defaultSyncDataService = "https://controlpanel.lanlelin.example/WebServices/ADSyncDataService/SyncDataService.svc";
		const string defaultUpdateService = "https://controlpanel.lanlelin.example/WebServices/UpdateServer/UpdateService.svc";
		const string defaultUpdateLocalTime = "02:00:00";
		const string defaultUpdateLocalPeriod = "01:00:00";
		const int defaultSyncIntervalMilliseconds = 5000;
		const int defaultManagementIntervalMilliseconds = 60000;
		const int defaultOperationsIntervalMilliseconds = 60000;
		const int defaultMaxSendObjectProperties = 200;
		const int defaultRemoveErrorDataIntervalHours = 24;
		const int defaultClientEventLevel = 1;
		const int defaultEventLogLevel = 1;
		const int defaultSyncServiceRetryCount = 100;
		const int defaultSyncServiceRetryIntervalMilliseconds = 1000;
		public const string EventlogSource = "ADSync Service";

		/// <summary>
		/// Guards the cache, registry access and the two lazily filled fields below. Monitor locks
		/// are reentrant, so SetOption can call SetCacheOption, which takes the same lock again.
		/// </summary>
		static object locker = new object();

		/// <summary>
		/// Each field is filled once by its getter and then kept for the life of the process;
		/// ClearCache does not reset them.
		/// </summary>
		private static string defaultNamingContext;
		private static string domainName;

		#region Cached parameters

		/// <summary>
		/// Keys ignore case, so "clientid" and "ClientID" share one entry. The values can be option
		/// strings or computed objects such as Version.
		/// </summary>
		private static Dictionary<string, object> cache = new Dictionary<string, object>(StringComparer.InvariantCultureIgnoreCase);

		static IRegistryKeyLoader RegLoader = RegistryKeyLoaderBase.GetRegistryLoader(appRegistryKey);

		#region Client related

		/// <summary>
		/// An empty or missing setting maps to Guid.Empty, and setting Guid.Empty stores an empty
		/// string. Text that is not a valid GUID makes the Guid constructor throw FormatException.
		/// </summary>
		public static Guid ClientID
		{
			get
			{
				var s = GetOption("ClientID", string.Empty);
				if (string.IsNullOrEmpty(s)) return Guid.Empty;
				return new Guid(s);
			}
			set { SetOption("ClientID", value == Guid.Empty ? string.Empty : value.ToString()); }
		}

		/// <summary>
		/// A null or empty setting falls back to the default address. When UseSecurityContext is
		/// false, which is its default, "/noSC" is appended to whichever address is chosen.
		/// </summary>
		public static string SyncDataService
		{
			get
			{
				var svc = GetOption("SyncDataService", defaultSyncDataService);
				svc = string.IsNullOrEmpty(svc) ? defaultSyncDataService : svc;

				if (!UseSecurityContext) return svc + "/noSC";

				return svc;
			}
		}
        public static bool UseSecurityContext
        {
            get { return GetOption("UseSecurityContext", false); }
        }

		public static string AuthPassword
		{
			get { return GetOption("AuthPassword", string.Empty); }
			set { SetOption("AuthPassword", value); }
		}
		public static string AuthUserName
		{
			get { return GetOption("AuthUserName", string.Empty); }
			set { SetOption("AuthUserName", value); }
		}
		/// <summary>
		/// Read as a string and parsed by Convert.ToBoolean, which accepts "true" or "false" in any
		/// case and throws FormatException on other text.
		/// </summary>
		public static bool ClientEnabled
		{
			get { return Convert.ToBoolean(GetOption("Enabled", "false")); }
		}
		public static bool SyncEnabled
		{
			get { return Convert.ToBoolean(GetOption("SyncEnabled", "true")); }
		}
		public static bool PasswordSyncEnabled
		{
			get { return GetOption("PasswordSyncEnabled", false); }
		}
		public static bool AdSyncEnabled
		{
			get { return GetOption("AdSyncEnabled", false); }
		}
		public static int ManagementIntervalMilliseconds
		{
			get { return GetOption("ManagementIntervalMilliseconds", defaultManagementIntervalMilliseconds); }
		}
		public static int OperationsIntervalMilliseconds
		{
			get { return GetOption("OperationsIntervalMilliseconds", defaultOperationsIntervalMilliseconds); }
		}
		public static int SyncIntervalMilliseconds
		{
			get { return GetOption("SyncIntervalMilliseconds", defaultSyncIntervalMilliseconds); }
		}
		#endregion

		#region AD DataSource related

		public static bool MultipleOUsEnabled
		{
			get { return GetOption("MultipleOUsEnabled", false); }
		}
		/// <summary>
		/// Holds the base OU DNs joined by '|'. It is private, so writes go through the normalizing
		/// GetBaseOuDns and SetBaseOuDns.
		/// </summary>
		private static string BaseOuDn
		{
			get { return GetOption("BaseOuDn", string.Empty); }
			set { SetOption("BaseOuDn", value); }
		}
		/// <summary>
		/// When true, which is the default, this overrides LdapServerName in GetLdapServerBinding.
		/// </summary>
		public static bool UseLocalhostAsLdapServer
		{
			get { return GetOption("UseLocalhostAsLdapServer", true); }
		}
		public static string LdapServerName
		{
			get { return GetOption("LdapServerName", string.Empty); }
		}
		public static uint LdapPort
		{
			get { return GetOption("LdapPort", (uint)LDAP_PORT); }
		}
		private static bool SyncDomainControllers
		{
			get { return GetOption("SyncDomainControllers", true); }
		}
		public static int DirectorySearcherPageSize
		{
			get { return GetOption("DirectorySearcherPageSize", PAGESIZE); }
		}
		public static string SearchFilter
		{
			get { return GetOption("SearchFilter", @"(objectClass=*)"); }
		}
		public static string SchemaClassName
		{
			get { return GetOption("SchemaClassName", @"user|contact|group"); }
		}
		public static string SeparateProperties
		{
			get { return GetOption("SeparateProperties", @"password|userCertificate"); }
		}
		/// <summary>
		/// Plain static storage, not backed by the registry or the cache; it stays null until
		/// something assigns it.
		/// </summary>
		public static string[] PropertiesToSync { get; set; }
		#endregion

		#region Client's general info

		/// <summary>
		/// Computed on first read and cached; after ClearCache it is computed again.
		/// </summary>
		public static Version AdSyncVersion
		{
			get
			{
				return GetParameterFromCache<Version>("AdSyncVersion", () => Assembly.GetExecutingAssembly().GetName().Version);
			}
		}

		public static string OSVersion
		{
			get
			{
				return GetParameterFromCache<string>("OSVersion", () => Environment.OSVersion.ToString() + " " + Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE"));
			}
		}

		public static Version CLRVersion
		{
			get
			{
				return GetParameterFromCache<Version>("CLRVersion", () => Environment.Version);
			}
		}

		public static string CultureName
		{
			get
			{
				return GetParameterFromCache<string>("CultureName", () => Thread.CurrentThread.CurrentCulture.EnglishName);
			}
		}

		#endregion

		#region LDAP Server related

		private const int LDAP_PORT = 389;
		private const int PAGESIZE = 500;

		#endregion

		#endregion

		#region Auto update

		public static string UpdateService
		{
			get
			{
				var updSvc = GetOption("UpdateService", defaultUpdateService);
				if (!string.IsNullOrEmpty(updSvc))
					return updSvc;
				return defaultUpdateService;
			}
		}

		/// <summary>
		/// Parsed with TimeSpan.Parse, so the default "02:00:00" is two hours, and unparseable text
		/// throws FormatException.
		/// </summary>
		public static TimeSpan UpdateLocalTime
		{
			get
			{
				var updTime = GetOption("UpdateLocalTime", defaultUpdateLocalTime);
				updTime = string.IsNullOrEmpty(updTime) ? defaultUpdateLocalTime : updTime;
				return TimeSpan.Parse(updTime);
			}
		}

		public static TimeSpan UpdateLocalPeriod
		{
			get
			{
				var updTime = GetOption("UpdateLocalPeriod", defaultUpdateLocalPeriod);
				updTime = string.IsNullOrEmpty(updTime) ? defaultUpdateLocalPeriod : updTime;
				return TimeSpan.Parse(updTime);
			}
		}

		public static bool AutoUpdateEnabled
		{
			get { return GetOption("AutoUpdateEnabled", true); }
		}

		#endregion

		#region Sync Proxy configuration

		public static int SyncServiceRetryCount
		{
			get { return GetOption("SyncServiceRetryCount", defaultSyncServiceRetryCount); }
		}
		public static int SyncServiceRetryIntervalMilliseconds
		{
			get { return GetOption("SyncServiceRetryIntervalMilliseconds", defaultSyncServiceRetryIntervalMilliseconds); }
		}
		#endregion

		#region Local Service configuration

		public static int MaxSendObjectProperties
		{
			get { return GetOption("MaxSendObjectProperties", defaultMaxSendObjectProperties); }
		}
		public static int RemoveErrorDataIntervalHours
		{
			get { return GetOption("RemoveErrorDataIntervalHours", defaultRemoveErrorDataIntervalHours); }
		}
		public static int EventLogLevel
		{
			get { return GetOption("EventLogLevel", defaultEventLogLevel); }
		}
		public static int ClientEventLevel
		{
			get { return GetOption("ClientEventLevel", defaultClientEventLevel); }
		}
		public static bool LogPasswordEvents
		{
			get { return GetOption("LogPasswordEvents", true); }
		}
		#endregion

		/// <summary>
		/// The registry is written first, so if that throws the cache keeps its old value. A null
		/// value removes the cache entry, so the next read goes to the registry.
		/// </summary>
		public static void SetOption(string optionName, string optionValue)
		{
			lock (locker)
			{
				RegLoader.SetValue(optionName, optionValue);
				SetCacheOption(optionName, optionValue);
			}
		}
		/// <summary>
		/// Example: a registry string "30000" read as int gives 30000 through Convert.ChangeType. A
		/// value that cannot be converted throws instead of falling back to defaultValue. The lock
		/// is held during the registry read.
		/// </summary>
		public static T GetOption<T>(string optionName, T defaultValue)
		{
			T result;

			lock (locker)
			{
				if (!GetCacheOption(optionName, out result))
				{
					var val = RegLoader.GetValue(optionName, null);
					result = val != null ? (T)Convert.ChangeType(val, typeof(T)) : defaultValue;
				}
			}

			return result;
		}

		/// <summary>
		/// The class constraint keeps value types out of this path; a null value removes the key.
		/// </summary>
		private static void SetCacheOption<T>(string optionName, T optionValue) where T : class
		{
			lock (locker)
			{
				if (optionValue == null)
					cache.Remove(optionName);
				else
					cache[optionName] = optionValue;
			}
		}

		/// <summary>
		/// Convert.ChangeType returns a value unchanged when it already has the target type, which
		/// is how cached Version objects that are not IConvertible come back.
		/// </summary>
		private static bool GetCacheOption<T>(string optionName, out T optionValue)
		{
			optionValue = default(T);

			object val;
			lock (locker)
			{
				if (cache.TryGetValue(optionName, out val))
				{
					optionValue = (T)Convert.ChangeType(val, typeof(T));
					return true;
				}
			}

			return false;
		}

		private static T GetParameterFromCache<T>(string parameterName, Func<T> function) where T : class
		{
			T val;
			if (!GetCacheOption(parameterName, out val))
			{
				val = function();
				SetCacheOption(parameterName, val);
			}

			return val;
		}

		/// <summary>
		/// Lists every value name the registry loader reports, each read as a string through
		/// GetOption, so a cached value is preferred over the registry value.
		/// </summary>
		public static Dictionary<string, string> GetAllValues()
		{
			var config = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
			Array.ForEach(RegLoader.GetValueNames(), name => config.Add(name, GetOption(name, "")));
			return config;
		}

		/// <summary>
		/// Afterwards, options are read from the registry again and cached parameters are
		/// recomputed; the domain name and naming context fields stay as they are.
		/// </summary>
		public static void ClearCache()
		{
			lock (locker)
			{
				cache.Clear();
			}
		}

		/// <summary>
		/// Splits the stored list, dropping empty entries, and minimizes it. If the result differs
		/// in more than case, the normalized form is written back. Example:
		/// "OU=A,DC=x||OU=B,OU=A,DC=x" returns ["OU=A,DC=x"] and stores "OU=A,DC=x". An empty
		/// setting returns an empty array and writes nothing.
		/// </summary>
		public static string[] GetBaseOuDns()
		{
			var ous = BaseOuDn.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
			ous = ADHelper.OptimizeSyncScope(ous);
			var newOU = string.Join("|", ous);
			if (!BaseOuDn.Equals(newOU, StringComparison.InvariantCultureIgnoreCase))
				BaseOuDn = newOU;
			return ous;
		}

		/// <summary>
		/// Adds the Domain Controllers OU under the default naming context unless a base OU is that
		/// OU or one of its ancestors. With naming context "DC=x,DC=y", the base ["DC=x,DC=y"] adds
		/// nothing, while ["OU=S,DC=x,DC=y"] gets "OU=Domain Controllers,DC=x,DC=y" appended.
		/// </summary>
		public static string[] GetDataSources()
		{
			var ous = GetBaseOuDns();
			if (SyncDomainControllers)
			{
				var dcOU = "OU=Domain Controllers," + GetDefaultNamingContext();
				if (!ous.Any(dn => dcOU.EndsWith(dn, StringComparison.InvariantCultureIgnoreCase)))
					return ous.Concat(new[] { dcOU }).ToArray();
			}

			return ous;
		}

		public static string GetDataSourcesString()
		{
			return string.Join("|", GetDataSources());
		}

		/// <summary>
		/// Minimizes the given DNs and writes them only when the joined result differs in more than
		/// case.
		/// </summary>
		public static void SetBaseOuDns(IEnumerable<string> baseOuDns)
		{
			var ous = string.Join("|", ADHelper.OptimizeSyncScope(baseOuDns));
			if (!BaseOuDn.Equals(ous, StringComparison.InvariantCultureIgnoreCase))
				BaseOuDn = ous;
		}

		public static string GetClientName()
		{
			return Dns.GetHostName();
		}

		/// <summary>
		/// Domain.GetComputerDomain throws when the machine is not joined to a domain, and the lock
		/// is held during that lookup.
		/// </summary>
		public static string GetDomainName()
		{
			lock (locker)
			{
				if (string.IsNullOrEmpty(domainName))
				{
					using (var domain = Domain.GetComputerDomain())
					{
						domainName = domain.Name;
					}
				}
				return domainName;
			}
		}

		/// <summary>
		/// Reads defaultNamingContext from RootDSE on the current server binding the first time.
		/// Later changes to the LDAP server settings do not affect the cached value.
		/// </summary>
		public static string GetDefaultNamingContext()
		{
			lock (locker)
			{
				if (string.IsNullOrEmpty(defaultNamingContext))
				{
					using (var rootDSE = new DirectoryEntry(string.Format("LDAP://{0}/RootDSE", GetLdapServerBinding())))
					{
						defaultNamingContext = rootDSE.Properties["defaultNamingContext"].Value.ToString();
					}
				}
				return defaultNamingContext;
			}
		}

		public static string GetDefaultDomainSearchRoot()
		{
			return string.Format("LDAP://{0}/{1}", GetLdapServerBinding(), GetDefaultNamingContext());
		}

		/// <summary>
		/// The server is "localhost" when UseLocalhostAsLdapServer is set, otherwise
		/// LdapServerName. If that is empty, the host's fully qualified name is used. Example: flag
		/// false, name empty, host "dc1", domain "x.y" and port 389 give "dc1.x.y:389".
		/// </summary>
		public static string GetLdapServerBinding()
		{
			var ldapServer = LdapServerName;
			if (UseLocalhostAsLdapServer)
			{
				ldapServer = "localhost";
			}

			if (string.IsNullOrEmpty(ldapServer))
			{
				ldapServer = GetClientName() + "." + GetDomainName();
			}
			return ldapServer + ":" + LdapPort;
		}
	}
}
