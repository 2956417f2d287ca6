/*
 * Abstract holder for connection and query options. It has a large set of protected internal
 * fields and an abstract API for reading, setting, listing and resetting options by name, and for
 * applying a ColumnEncodings schema. The base constructor sets KeyComparer to ordinal ignore-case
 * for subclasses that match option names. Create returns a DirectoryConnectionSettings for any
 * name.
 */
namespace QueryRewriting {
	using System;
	using System.Diagnostics;
	using System.Collections.Generic;

	internal abstract class ProviderOptionsBase {
		/// <summary>
		/// Because these fields are protected internal, any code in the assembly can assign them
		/// directly, bypassing SetOption and anything it checks.
		/// </summary>
		protected internal string ServerName;
		protected internal bool UseSsl;
		protected internal string Database;
		protected internal int Port;
		protected internal string UserName;
		protected internal string Password;
		protected internal string Domain;
		protected internal string BaseDn;
		protected internal bool UseWindowsAuth;
		protected internal string Schema;
		protected internal int Timeout;
		protected internal bool Pooling;
		protected internal string Locale;
		protected internal bool Verbose;
		protected internal bool Logging;
		protected internal string LogFile;
		protected internal int MaxPoolSize;
		protected internal string ProxyServer;
		protected internal string ProxyUser;
		protected internal string ProxyPassword;
		protected internal bool UseProxy;
		protected internal bool ReadOnly;
		protected internal bool CacheEnabled;
		protected internal bool EnableCacheWrites;
		protected internal bool IncludeDeleted;
		protected internal string Filter;
		protected internal int PageSize;
		protected internal string SearchScope;
		protected internal string Referral;
		protected internal string Language;
		protected internal bool Paging;
		protected internal bool Sorting;
		protected internal int SortTimeout;
		protected internal bool Trace;
		protected internal int RetryCount;
		protected internal int RetryDelay;
		protected internal string Culture;
		protected internal int ConnectTimeout;
		protected internal bool Compression;
		protected internal string CertificatePath;
		protected internal string CertificatePassword;
		protected internal string AuthScheme;
		protected internal string Realm;
		protected internal bool Secure;
		protected internal string Proxy;
		protected internal string ClientId;
		protected internal string ClientSecret;
		protected internal string TokenUrl;
		protected internal string Scope;
		protected internal string Tenant;
		protected internal int MaxRows;
		protected internal bool Anonymous;
		protected internal bool Signing;
		protected internal string ServerCertificate;
		protected internal string CustomHeader;
		protected internal bool Strict;
		protected internal string DataSource;
		protected internal string Catalog;

		/// <summary>
		/// Assigned in the constructor, so it is non-null for every instance unless a subclass
		/// replaces it.
		/// </summary>
		protected StringComparer KeyComparer;

		protected ProviderOptionsBase() {
			this.KeyComparer = StringComparer.OrdinalIgnoreCase;
		}
		public abstract void Reset();
		public abstract bool IsOptionSet(string name);
		public abstract List<String> GetOptionNames();
		public abstract bool ContainsOption(string name);
		public abstract bool TryGetOption(string name, out Object value);
		public abstract bool SetOption(string name, Object value);
		public abstract String GetOption(string name);
		public abstract void ApplySchema(ColumnEncodings encodings);

		/// <summary>
		/// Every call returns a new DirectoryConnectionSettings, whatever name is passed. The
		/// declared return type stays the abstract base, so callers see only the abstract API.
		/// </summary>
		public static ProviderOptionsBase Create(string name) {
			ProviderOptionsBase settings = new DirectoryConnectionSettings();
			return settings;
		}
	}
}
