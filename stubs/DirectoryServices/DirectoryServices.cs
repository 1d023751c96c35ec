// Stand-in for the parts of System.DirectoryServices the project calls, which Mono's assembly
// lacks (DirectorySynchronization) or leaves unimplemented, over Mono's Novell.Directory.Ldap.
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using Novell.Directory.Ldap;
using Novell.Directory.Ldap.Asn1;

namespace System.DirectoryServices
{
	[Flags]
	public enum DirectorySynchronizationOptions : long
	{
		None = 0,
		ObjectSecurity = 0x1,
		ParentsFirst = 0x800,
		PublicDataOnly = 0x2000,
		IncrementalValues = 0x80000000,
	}

	/// <summary>
	/// The DirSync control (1.2.840.113556.1.4.841): options and cookie in, the new cookie out.
	/// </summary>
	public class DirectorySynchronization
	{
		private const string DirSyncOid = "1.2.840.113556.1.4.841";
		private readonly DirectorySynchronizationOptions option;
		private byte[] cookie;

		public DirectorySynchronization(DirectorySynchronizationOptions option, byte[] cookie)
		{
			this.option = option;
			this.cookie = cookie == null ? null : (byte[])cookie.Clone();
		}

		public byte[] GetDirectorySynchronizationCookie()
		{
			return this.cookie == null ? null : (byte[])this.cookie.Clone();
		}

		internal LdapControl GetControl()
		{
			var value = new Asn1Sequence(3);
			value.add(new Asn1Integer((int)(long)this.option));
			value.add(new Asn1Integer(int.MaxValue));
			value.add(new Asn1OctetString(this.cookie == null ? new sbyte[0] : (sbyte[])(Array)this.cookie));
			var stream = new MemoryStream();
			value.encode(new LBEREncoder(), stream);
			return new LdapControl(DirSyncOid, true, (sbyte[])(Array)stream.ToArray());
		}

		internal void TakeCookie(LdapControl[] responseControls)
		{
			var control = (responseControls ?? new LdapControl[0]).FirstOrDefault(c => c.ID == DirSyncOid);
			if (control != null)
			{
				var value = (Asn1Sequence)new LBERDecoder().decode(control.getValue());
				var newCookie = ((Asn1OctetString)value.get_Renamed(2)).byteValue();
				this.cookie = new byte[newCookie.Length];
				Buffer.BlockCopy(newCookie, 0, this.cookie, 0, newCookie.Length);
			}
		}
	}

	public class DirectoryEntry : IDisposable
	{
		private readonly LdapPath ldapPath;

		public DirectoryEntry(string path)
		{
			this.Path = path;
			this.ldapPath = LdapPath.Parse(path);
			this.Properties = new PropertyCollection(this);
		}

		public string Path { get; private set; }

		public PropertyCollection Properties { get; private set; }

		internal LdapPath LdapPath
		{
			get { return this.ldapPath; }
		}

		/// <summary>
		/// The most specific objectClass.
		/// </summary>
		public string SchemaClassName
		{
			get
			{
				var classes = this.Properties["objectClass"];
				return classes.Count == 0 ? null : (string)classes[classes.Count - 1];
			}
		}

		public Guid Guid
		{
			get { return new Guid((byte[])this.Properties["objectGUID"].Value); }
		}

		public void RefreshCache(string[] propertyNames)
		{
			this.Load(propertyNames);
		}

		internal void Load(string[] propertyNames)
		{
			var connection = Ldap.Connect(this.ldapPath);
			LdapControl[] controls;
			var entries = Ldap.Search(connection, this.ldapPath.DN, LdapConnection.SCOPE_BASE, null, propertyNames, null, out controls);
			foreach (var name in propertyNames)
			{
				this.Properties.Set(name, new object[0]);
			}

			foreach (var entry in entries)
			{
				foreach (LdapAttribute attribute in entry.getAttributeSet())
				{
					this.Properties.Set(attribute.Name, Ldap.GetValues(connection, attribute, true));
				}
			}
		}

		/// <summary>
		/// Empty in this stub, where the real Dispose releases the entry's binding.
		/// </summary>
		public void Dispose()
		{
		}
	}

	/// <summary>
	/// A DirectoryEntry's values by property name; a property not yet read is read on first use.
	/// </summary>
	public class PropertyCollection : DictionaryBase
	{
		private readonly DirectoryEntry entry;
		private readonly HashSet<string> read = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

		internal PropertyCollection(DirectoryEntry entry)
		{
			this.entry = entry;
		}

		public PropertyValueCollection this[string propertyName]
		{
			get
			{
				if (!this.read.Contains(propertyName))
				{
					this.entry.Load(new[] { propertyName });
				}

				return (PropertyValueCollection)this.Dictionary[propertyName.ToLowerInvariant()] ?? new PropertyValueCollection(new object[0]);
			}
		}

		internal void Set(string propertyName, object[] values)
		{
			this.read.Add(propertyName);
			if (values.Length > 0)
			{
				this.Dictionary[propertyName.ToLowerInvariant()] = new PropertyValueCollection(values);
			}
			else
			{
				this.Dictionary.Remove(propertyName.ToLowerInvariant());
			}
		}
	}

	public class PropertyValueCollection : ReadOnlyCollectionBase
	{
		internal PropertyValueCollection(object[] values)
		{
			this.InnerList.AddRange(values);
		}

		public object this[int index]
		{
			get { return this.InnerList[index]; }
		}

		public object Value
		{
			get { return this.Count == 0 ? null : this.Count == 1 ? this.InnerList[0] : this.InnerList.ToArray(); }
		}
	}

	public class DirectorySearcher : ComponentModel.Component
	{
		public DirectorySearcher(DirectoryEntry searchRoot)
		{
			this.SearchRoot = searchRoot;
			this.PropertiesToLoad = new StringCollection();
		}

		public DirectoryEntry SearchRoot { get; set; }

		public string Filter { get; set; }

		/// <summary>
		/// Stored but never used in this stub, while the real searcher pages the search with it.
		/// </summary>
		public int PageSize { get; set; }

		public StringCollection PropertiesToLoad { get; private set; }

		public DirectorySynchronization DirectorySynchronization { get; set; }

		public SearchResultCollection FindAll()
		{
			var path = this.SearchRoot.LdapPath;
			var connection = Ldap.Connect(path);
			LdapSearchConstraints constraints = null;
			if (this.DirectorySynchronization != null)
			{
				constraints = new LdapSearchConstraints(connection.SearchConstraints);
				constraints.setControls(this.DirectorySynchronization.GetControl());
			}

			var attributes = this.PropertiesToLoad.Count == 0 ? null : this.PropertiesToLoad.Cast<string>().ToArray();
			LdapControl[] responseControls;
			var entries = Ldap.Search(connection, path.DN, LdapConnection.SCOPE_SUB, this.Filter, attributes, constraints, out responseControls);
			var results = entries.Select(entry => new SearchResult(path.ToPath(entry.DN),
				entry.getAttributeSet().Cast<LdapAttribute>().ToDictionary(a => a.Name, a => Ldap.GetValues(connection, a, false)))).ToList();
			if (this.DirectorySynchronization != null)
			{
				this.DirectorySynchronization.TakeCookie(responseControls);
			}

			return new SearchResultCollection(results);
		}
	}

	public class SearchResultCollection : ReadOnlyCollectionBase, IDisposable
	{
		internal SearchResultCollection(IEnumerable<SearchResult> results)
		{
			this.InnerList.AddRange(results.ToArray());
		}

		public void Dispose()
		{
		}
	}

	public class SearchResult
	{
		internal SearchResult(string path, Dictionary<string, object[]> values)
		{
			this.Path = path;
			this.Properties = new ResultPropertyCollection(values);
		}

		public string Path { get; private set; }

		public ResultPropertyCollection Properties { get; private set; }

		public DirectoryEntry GetDirectoryEntry()
		{
			return new DirectoryEntry(this.Path);
		}
	}

	/// <summary>
	/// A search result's values by property name; names ignore case and are kept in lower case.
	/// </summary>
	public class ResultPropertyCollection : DictionaryBase
	{
		internal ResultPropertyCollection(Dictionary<string, object[]> values)
		{
			foreach (var pair in values)
			{
				this.Dictionary[pair.Key.ToLowerInvariant()] = new ResultPropertyValueCollection(pair.Value);
			}
		}

		public ResultPropertyValueCollection this[string name]
		{
			get { return (ResultPropertyValueCollection)this.Dictionary[name.ToLowerInvariant()] ?? new ResultPropertyValueCollection(new object[0]); }
		}

		public ICollection PropertyNames
		{
			get { return this.Dictionary.Keys; }
		}

		public bool Contains(string propertyName)
		{
			return this.Dictionary.Contains(propertyName.ToLowerInvariant());
		}
	}

	public class ResultPropertyValueCollection : ReadOnlyCollectionBase
	{
		internal ResultPropertyValueCollection(object[] values)
		{
			this.InnerList.AddRange(values);
		}

		public object this[int index]
		{
			get { return this.InnerList[index]; }
		}
	}
}

namespace System.DirectoryServices.ActiveDirectory
{
	public class Domain : IDisposable
	{
		public string Name { get; private set; }

		/// <summary>
		/// The domain the local domain controller serves, by the DNS name of its naming context.
		/// </summary>
		public static Domain GetComputerDomain()
		{
			// This stub asks the RootDSE of localhost, while the real method finds the domain the
			// computer is joined to and throws when there is none.
			using (var rootDSE = new DirectoryEntry("LDAP://localhost:389/RootDSE"))
			{
				var namingContext = (string)rootDSE.Properties["defaultNamingContext"].Value;
				return new Domain { Name = string.Join(".", namingContext.Split(',').Select(part => part.Substring(part.IndexOf('=') + 1)).ToArray()) };
			}
		}

		public void Dispose()
		{
		}
	}
}
