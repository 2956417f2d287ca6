#pragma warning disable 1591

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.Common;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Data;
using System.Linq;
using System.Globalization;
using System.Data;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using SalesforceConnector;

namespace ZenraRa {
	/// <summary>
	/// A <see cref="DbConnectionStringBuilder"/> that describes the connection
	/// string parameters supported by the underlying provider.
	/// </summary>
	[DefaultProperty("AuthScheme")]
	[TypeConverterAttribute(typeof(SalesforceConnectionStringBuilderPropertySorter))]
	public class SalesforceConnectionStringBuilder : DbConnectionStringBuilder
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SalesforceConnectionStringBuilder"/> class.
		/// </summary>
		public SalesforceConnectionStringBuilder() : this(string.Empty) {}

		/// <summary>
		/// Initializes a new instance of the <see cref="SalesforceConnectionStringBuilder"/> class. The provided connection string provides the data for the instance's internal connection information.
		/// </summary>
		/// <param name="connString">The basic ODBC connection string.</param>
		/// <exception cref="ArgumentException">
		/// The supplied <paramref name="connString"/> is not valid.
		/// </exception>
		public SalesforceConnectionStringBuilder(string connString) { ConnectionString = connString; }

		/// <summary>
		/// A unified view of the object's properties as it comes from a variety of sources.
		/// </summary>
		[Browsable(false)]
		internal OptionNameTranslator PropertyManagerInternal 
		{
			// The translator is created on first use with a null platform. The ConnectionString
			// setter replaces it when a non-empty string is assigned.
			get
			{
				if (_platPropertyManager == null)
					_platPropertyManager = OptionNameTranslator.a(null);
				return _platPropertyManager;
			}
		}

		private OptionNameTranslator _platPropertyManager;
		private Dictionary<string, string> _undocumentedProperties;

		/// <summary>
		/// Get or set the ODBC compliant connection string.
		/// </summary>
		public string ConnectionString
		{
			// Documented keys are written first, in the order Keys returns them, and hidden
			// options follow in list order. A hidden option is written only when a value has been
			// stored for it.
			get
			{
				ConnectionStringWriter c = new ConnectionStringWriter();

				foreach (string key in this.Keys)
				{
					// Keys are written in lower case, so the output does not keep the casing of
					// the input.
					string lowerCaseKey = key.ToLowerInvariant();
					object value;
					// An entry is written only when ShouldSerialize accepts it and TryGetValue
					// finds it. Values are formatted with the invariant culture, so numbers do not
					// change with the machine locale.
					if (ShouldSerialize(lowerCaseKey) && TryGetValue(lowerCaseKey, out value))
						c.m(lowerCaseKey, this[lowerCaseKey] != null ? Convert.ToString(this[lowerCaseKey], CultureInfo.InvariantCulture) : null);
				}
				foreach (string key in ProviderUndocumentedPropertyList)
				{
					string lowerCaseKey = key.ToLowerInvariant();
					if (UndocumentedProperties.ContainsKey(lowerCaseKey))
						c.m(lowerCaseKey, UndocumentedProperties[lowerCaseKey]);
				}
				return c.G();
			}
			// The base ConnectionString setter calls this class's Clear and then its indexer once
			// per pair. Every key therefore passes through TrySetValue, and an unsupported keyword
			// throws ArgumentException from here.
			set
			{
				// A null or empty string goes straight to the base setter, and the translator is
				// not rebuilt from a platform here.
				if (string.IsNullOrEmpty(value))
					base.ConnectionString = value;
				else
				{
					// The translator is replaced before any pair is stored, so the pairs applied
					// below land in the instance built for this string's platform.
					_platPropertyManager = OptionNameTranslator.a(GetPlatform(value));
					// Each pair is read and written again, and the rewritten string is what the
					// base class parses.
					ConnectionStringReader p = new ConnectionStringReader(value);
					ConnectionStringWriter c = new ConnectionStringWriter();
					ConnectionStringPair kv;
					while((kv = p.V()) != null)
						c.m(kv.K, kv.Q);
					base.ConnectionString = c.G();
				}
			}
		}

		/// <summary>
		/// A boolean indicating if you would like all inserts, updates, or deletes to fail in a request if even a single record fails.
		/// </summary>
		[Category(@"")]
		[DisplayName("All Or None")]
		[DescriptionAttribute("A boolean indicating if you would like all inserts, updates, or deletes to fail in a request if even a single record fails.")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		#pragma warning disable 1591

		public bool AllOrNone
		{
			get
			{
				// Each property getter reads from the translator. Each setter writes the
				// translator first, then calls SetValue with the same display name that appears in
				// the DisplayName attribute.
				return PropertyManagerInternal.F;
			}
			set
			{
				PropertyManagerInternal.F = value;
				// The display name passed to SetValue must match the DisplayName attribute, or the
				// base dictionary and the user-input record end up under a different key.
				this.SetValue("All Or None", value);
			}
		}
		/// <summary>
		/// The version of the Salesforce API used.
		/// </summary>
		[Category(@"Connection")]
		[DisplayName("API Version")]
		[DescriptionAttribute("The version of the Salesforce API used.")]
		[DefaultValue(@"62.0")]
		[RefreshProperties(RefreshProperties.All)]
		public string APIVersion
		{
			get
			{
				return PropertyManagerInternal.S;
			}
			set
			{
				PropertyManagerInternal.S = value;
				this.SetValue("API Version", value);
			}
		}
		/// <summary>
		/// Boolean indicating whether to include deleted and archived records with a standard SELECT query.
		/// </summary>
		[Category(@"")]
		[DisplayName("Archive Mode")]
		[DescriptionAttribute("Boolean indicating whether to include deleted and archived records with a standard SELECT query.")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool ArchiveMode
		{
			get
			{
				return PropertyManagerInternal.G;
			}
			set
			{
				PropertyManagerInternal.G = value;
				this.SetValue("Archive Mode", value);
			}
		}
		/// <summary>
		/// The type of authentication to use when connecting to Salesforce.
		/// </summary>
		[Category(@"Authentication")]
		[TypeConverterAttribute(typeof(SalesforceConnectionStringBuilderConverter))]
		[CandidateValue(@"Basic,OAuth,OAuthClient,OAuthPassword,OAuthJWT,OAuthPKCE,OneLogin,PingFederate,OKTA,ADFS,AzureAD")]
		[DisplayName("Auth Scheme")]
		[DescriptionAttribute("The type of authentication to use when connecting to Salesforce.")]
		[DefaultValue(@"OAuth")]
		[RefreshProperties(RefreshProperties.All)]
		public string AuthScheme
		{
			get
			{
				return PropertyManagerInternal.X;
			}
			set
			{
				PropertyManagerInternal.X = value;
				this.SetValue("Auth Scheme", value);
			}
		}
		/// <summary>
		/// Specifies whether the content of tables targeted by SELECT queries is automatically cached to the specified cache database.
		/// </summary>
		[Category(@"Caching")]
		[DisplayName("Auto Cache")]
		[DescriptionAttribute("Specifies whether the content of tables targeted by SELECT queries is automatically cached to the specified cache database.")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool AutoCache
		{
			get
			{
				return PropertyManagerInternal.U;
			}
			set
			{
				PropertyManagerInternal.U = value;
				this.SetValue("Auto Cache", value);
			}
		}
		/// <summary>
		/// Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .
		/// </summary>
		[Category(@"Schema")]
		[DisplayName("Browsable Schemas")]
		[DescriptionAttribute("Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .")]
		[DefaultValue(@"")]
		[RefreshProperties(RefreshProperties.All)]
		public string BrowsableSchemas
		{
			get
			{
				return PropertyManagerInternal.Y;
			}
			set
			{
				PropertyManagerInternal.Y = value;
				this.SetValue("Browsable Schemas", value);
			}
		}
		/// <summary>
		/// The concurrency mode for processing bulk rows with BULK API v1.
		/// </summary>
		[Category(@"BulkAPI")]
		[DisplayName("Bulk API Concurrency Mode")]
		[DescriptionAttribute("The concurrency mode for processing bulk rows with BULK API v1.")]
		[TypeConverterAttribute(typeof(SalesforceConnectionStringBuilderConverter))]
		[CandidateValue(@"Serial,Parallel")]
		[DefaultValue(@"Serial")]
		[RefreshProperties(RefreshProperties.All)]
		public string BulkAPIConcurrencyMode
		{
			get
			{
				return PropertyManagerInternal.ns;
			}
			set
			{
				PropertyManagerInternal.ns = value;
				this.SetValue("Bulk API Concurrency Mode", value);
			}
		}
		/// <summary>
		/// The version of the bulk API to use for processing queries.
		/// </summary>
		[Category(@"BulkAPI")]
		[DisplayName("Bulk API Version")]
		[DescriptionAttribute("The version of the bulk API to use for processing queries.")]
		[TypeConverterAttribute(typeof(SalesforceConnectionStringBuilderConverter))]
		[CandidateValue(@"v1,v2")]
		[DefaultValue(@"v1")]
		[RefreshProperties(RefreshProperties.All)]
		public string BulkAPIVersion
		{
			get
			{
				return PropertyManagerInternal.L;
			}
			set
			{
				PropertyManagerInternal.L = value;
				this.SetValue("Bulk API Version", value);
			}
		}
		/// <summary>
		/// The time interval in milliseconds between requests that check the availability of the bulk query response. The default value is 500 ms.
		/// </summary>
		[Category(@"BulkAPI")]
		[DisplayName("Bulk Polling Interval")]
		[DescriptionAttribute("The time interval in milliseconds between requests that check the availability of the bulk query response. The default value is 500 ms.")]
		[DefaultValue(@"500")]
		[RefreshProperties(RefreshProperties.All)]
		public string BulkPollingInterval
		{
			get
			{
				return PropertyManagerInternal.H;
			}
			set
			{
				PropertyManagerInternal.H = value;
				this.SetValue("Bulk Polling Interval", value);
			}
		}
		/// <summary>
		/// The timeout in minutes for which the provider will wait for a bulk query response. The default value is 25 minutes.
		/// </summary>
		[Category(@"BulkAPI")]
		[DisplayName("Bulk Query Timeout")]
		[DescriptionAttribute("The timeout in minutes for which the provider will wait for a bulk query response. The default value is 25 minutes.")]
		[DefaultValue(@"25")]
		[RefreshProperties(RefreshProperties.All)]
		public string BulkQueryTimeout
		{
			get
			{
				return PropertyManagerInternal.I;
			}
			set
			{
				PropertyManagerInternal.I = value;
				this.SetValue("Bulk Query Timeout", value);
			}
		}
		/// <summary>
		/// The max file size in MB allowed to be ingested by the Bulk API V2.
		/// </summary>
		[Category(@"BulkAPI")]
		[DisplayName("Bulk Upload Limit")]
		[DescriptionAttribute("The max file size in MB allowed to be ingested by the Bulk API V2.")]
		[DefaultValue(100)]
		[RefreshProperties(RefreshProperties.All)]
		public int BulkUploadLimit
		{
			get
			{
				return PropertyManagerInternal.nu;
			}
			set
			{
				PropertyManagerInternal.nu = value;
				this.SetValue("Bulk Upload Limit", value);
			}
		}
		/// <summary>
		/// The connection string for the specified cache database.
		/// </summary>
		[Category(@"Caching")]
		[DisplayName("Cache Connection")]
		[DescriptionAttribute("The connection string for the specified cache database.")]
		[DefaultValue(@"")]
		[RefreshProperties(RefreshProperties.All)]
		public string CacheConnection
		{
			get
			{
				return PropertyManagerInternal.A;
			}
			set
			{
				PropertyManagerInternal.A = value;
				this.SetValue("Cache Connection", value);
			}
		}
		/// <summary>
		/// The driver class of a JDBC driver. The specified driver is used to connect to the target database for all caching operations.
		/// </summary>
		[Category(@"Caching")]
		[DisplayName("Cache Driver")]
		[DescriptionAttribute("The driver class of a JDBC driver. The specified driver is used to connect to the target database for all caching operations.")]
		[DefaultValue(@"")]
		[RefreshProperties(RefreshProperties.All)]
		public string CacheDriver
		{
			get
			{
				return PropertyManagerInternal.c;
			}
			set
			{
				PropertyManagerInternal.c = value;
				this.SetValue("Cache Driver", value);
			}
		}
		/// <summary>
		/// Specifies the path to the cache when caching to a file.
		/// </summary>
		[Category(@"Caching")]
		[DisplayName("Cache Location")]
		[DescriptionAttribute("Specifies the path to the cache when caching to a file.")]
		[EditorAttribute(typeof(FolderSelector), typeof(System.Drawing.Design.UITypeEditor))]
		[DefaultValue(@"%APPDATA%\CData\Salesforce Data Provider")]
		[RefreshProperties(RefreshProperties.All)]
		public string CacheLocation
		{
			get
			{
				return PropertyManagerInternal.nv;
			}
			set
			{
				PropertyManagerInternal.nv = value;
				this.SetValue("Cache Location", value);
			}
		}
		/// <summary>
		/// Determines whether the provider caches table metadata to a file-based cache database.
		/// </summary>
		[Category(@"Caching")]
		[DisplayName("Cache Metadata")]
		[DescriptionAttribute("Determines whether the provider caches table metadata to a file-based cache database.")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool CacheMetadata
		{
			get
			{
				return PropertyManagerInternal.nx;
			}
			set
			{
				PropertyManagerInternal.nx = value;
				this.SetValue("Cache Metadata", value);
			}
		}
		/// <summary>
		/// The namespace of an ADO.NET provider. The specified provider is used as the target database for all caching operations.
		/// </summary>
		[Category(@"Caching")]
		[DisplayName("Cache Provider")]
		[DescriptionAttribute("The namespace of an ADO.NET provider. The specified provider is used as the target database for all caching operations.")]
		[DefaultValue(@"")]
		[RefreshProperties(RefreshProperties.All)]
		public string CacheProvider
		{
			get
			{
				return PropertyManagerInternal.t;
			}
			set
			{
				PropertyManagerInternal.t = value;
				this.SetValue("Cache Provider", value);
			}
		}
		/// <summary>
		/// The tolerance, in seconds, for stale data in the specified cache database.
		/// </summary>
		[Category(@"Caching")]
		[DisplayName("Cache Tolerance")]
		[DescriptionAttribute("The tolerance, in seconds, for stale data in the specified cache database.")]
		[DefaultValue(600)]
		[RefreshProperties(RefreshProperties.All)]
		public int CacheTolerance
		{
			get
			{
				return PropertyManagerInternal.p;
			}
			set
			{
				PropertyManagerInternal.p = value;
				this.SetValue("Cache Tolerance", value);
			}
		}
		/// <summary>
		/// The URL users return to after authenticating to Salesforce via OAuth.
		/// </summary>
		[Category(@"OAuth")]
		[DisplayName("Callback URL")]
		[DescriptionAttribute("The URL users return to after authenticating to Salesforce via OAuth.")]
		[DefaultValue(@"http://localhost:33333")]
		[RefreshProperties(RefreshProperties.All)]
		public string CallbackURL
		{
			get
			{
				return PropertyManagerInternal.ny;
			}
			set
			{
				PropertyManagerInternal.ny = value;
				this.SetValue("Callback URL", value);
			}
		}
		/// <summary>
		/// Whether you want to continue after a ALTER statement has failed.
		/// </summary>
		[Category(@"")]
		[DisplayName("Continue On Alter Exception")]
		[DescriptionAttribute("Whether you want to continue after a ALTER statement has failed.")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool ContinueOnAlterException
		{
			get
			{
				return PropertyManagerInternal.nz;
			}
			set
			{
				PropertyManagerInternal.nz = value;
				this.SetValue("Continue On Alter Exception", value);
			}
		}
		/// <summary>
		/// The location of the settings file where token retrieved with OKTA MFA is saved.
		/// </summary>
		[Category(@"Authentication")]
		[DisplayName("Credentials Location")]
		[DescriptionAttribute("The location of the settings file where token retrieved with OKTA MFA is saved.")]
		[EditorAttribute(typeof(FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
		[DefaultValue(@"%APPDATA%\CData\Salesforce Data Provider\CredentialsFile.txt")]
		[RefreshProperties(RefreshProperties.All)]
		public string CredentialsLocation
		{
			get
			{
				return PropertyManagerInternal.oe;
			}
			set
			{
				PropertyManagerInternal.oe = value;
				this.SetValue("Credentials Location", value);
			}
		}
		/// <summary>
		/// This property is used for the Oracle Database Gateway for ODBC.
		/// </summary>
		[Category(@"")]
		[DisplayName("Default Domain")]
		[DescriptionAttribute("This property is used for the Oracle Database Gateway for ODBC.")]
		[DefaultValue(@"")]
		[RefreshProperties(RefreshProperties.All)]
		public string DefaultDomain
		{
			get
			{
				return PropertyManagerInternal.v;
			}
			set
			{
				PropertyManagerInternal.v = value;
				this.SetValue("Default Domain", value);
			}
		}
		/// <summary>
		/// Whether to detect the foreign keys in ODBC.
		/// </summary>
		[Category(@"")]
		[DisplayName("Enable Foreign Key Detection")]
		[DescriptionAttribute("Whether to detect the foreign keys in ODBC.")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool EnableForeignKeyDetection
		{
			get
			{
				return PropertyManagerInternal.e;
			}
			set
			{
				PropertyManagerInternal.e = value;
				this.SetValue("Enable Foreign Key Detection", value);
			}
		}
		/// <summary>
		/// Boolean determining if the Salesforce record types / conceptual entities should be exposed as tables.
		/// </summary>
		[Category(@"")]
		[DisplayName("Expose Conceptual Entities")]
		[DescriptionAttribute("Boolean determining if the Salesforce record types / conceptual entities should be exposed as tables.")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool ExposeConceptualEntities
		{
			get
			{
				return PropertyManagerInternal.of;
			}
			set
			{
				PropertyManagerInternal.of = value;
				this.SetValue("Expose Conceptual Entities", value);
			}
		}
		/// <summary>
		/// Optional scope to limit the records returned from queries.
		/// </summary>
		[Category(@"")]
		[DisplayName("Filter Scope")]
		[DescriptionAttribute("Optional scope to limit the records returned from queries.")]
		[TypeConverterAttribute(typeof(SalesforceConnectionStringBuilderConverter))]
		[CandidateValue(@"None,Delegated,Everything,Mine,MineAndMyGroups,My_Territory,My_Team_Territory,Team")]
		[DefaultValue(@"None")]
		[RefreshProperties(RefreshProperties.All)]
		public string FilterScope
		{
			get
			{
				return PropertyManagerInternal.r;
			}
			set
			{
				PropertyManagerInternal.r = value;
				this.SetValue("Filter Scope", value);
			}
		}
		/// <summary>
		/// Specifies the password of the user account authenticating to a proxy-based firewall.
		/// </summary>
		[Category(@"Firewall")]
		[DisplayName("Firewall Password")]
		[DescriptionAttribute("Specifies the password of the user account authenticating to a proxy-based firewall.")]
		[PasswordPropertyTextAttribute(true)]
		[DefaultValue(@"")]
		[RefreshProperties(RefreshProperties.All)]
		public string FirewallPassword
		{
			get
			{
				return PropertyManagerInternal.d;
			}
			set
			{
				PropertyManagerInternal.d = value;
				this.SetValue("Firewall Password", value);
			}
		}
		/// <summary>
		/// Specifies the TCP port to be used for a proxy-based firewall.
		/// </summary>
		[Category(@"Firewall")]
		[DisplayName("Firewall Port")]
		[DescriptionAttribute("Specifies the TCP port to be used for a proxy-based firewall.")]
		[DefaultValue(0)]
		[RefreshProperties(RefreshProperties.All)]
		public int FirewallPort
		{
			get
			{
				return PropertyManagerInternal.oi;
			}
			set
			{
				PropertyManagerInternal.oi = value;
				this.SetValue("Firewall Port", value);
			}
		}
		/// <summary>
		/// Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources.
		/// </summary>
		[Category(@"Firewall")]
		[DisplayName("Firewall Server")]
		[DescriptionAttribute("Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources.")]
		[DefaultValue(@"")]
		[RefreshProperties(RefreshProperties.All)]
		public string FirewallServer
		{
			get
			{
				return PropertyManagerInternal.J;
			}
			set
			{
				PropertyManagerInternal.J = value;
				this.SetValue("Firewall Server", value);
			}
		}
		/// <summary>
		/// Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall.
		/// </summary>
		[Category(@"Firewall")]
		[DisplayName("Firewall Type")]
		[DescriptionAttribute("Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall.")]
		[TypeConverterAttribute(typeof(SalesforceConnectionStringBuilderConverter))]
		[CandidateValue(@"NONE,TUNNEL,SOCKS4,SOCKS5")]
		[DefaultValue(@"NONE")]
		[RefreshProperties(RefreshProperties.All)]
		public string FirewallType
		{
			get
			{
				return PropertyManagerInternal.u;
			}
			set
			{
				PropertyManagerInternal.u = value;
				this.SetValue("Firewall Type", value);
			}
		}
		/// <summary>
		/// Identifies the user ID of the account authenticating to a proxy-based firewall.
		/// </summary>
		[Category(@"Firewall")]
		[DisplayName("Firewall User")]
		[DescriptionAttribute("Identifies the user ID of the account authenticating to a proxy-based firewall.")]
		[DefaultValue(@"")]
		[RefreshProperties(RefreshProperties.All)]
		public string FirewallUser
		{
			get
			{
				return PropertyManagerInternal.ok;
			}
			set
			{
				PropertyManagerInternal.ok = value;
				this.SetValue("Firewall User", value);
			}
		}
		/// <summary>
		/// Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.
		/// </summary>
		[Category(@"")]
		[DisplayName("Include Dual Table")]
		[DescriptionAttribute("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool IncludeDualTable
		{
			get
			{
				return PropertyManagerInternal.b;
			}
			set
			{
				PropertyManagerInternal.b = value;
				this.SetValue("Include Dual Table", value);
			}
		}
		/// <summary>
		/// Set this property to a value other than NONE if you want to retrieve the descriptions for columns, tables or both of them from the Metadata API.
		/// </summary>
		[Category(@"")]
		[DisplayName("Include Metadata Description")]
		[DescriptionAttribute("Set this property to a value other than NONE if you want to retrieve the descriptions for columns, tables or both of them from the Metadata API.")]
		[TypeConverterAttribute(typeof(SalesforceConnectionStringBuilderConverter))]
		[CandidateValue(@"NONE,Columns,Tables,TablesAndColumns")]
		[DefaultValue(@"NONE")]
		[RefreshProperties(RefreshProperties.All)]
		public string IncludeMetadataDescription
		{
			get
			{
				return PropertyManagerInternal.Q;
			}
			set
			{
				PropertyManagerInternal.Q = value;
				this.SetValue("Include Metadata Description", value);
			}
		}
		/// <summary>
		/// Whether to expose Salesforce Reports as views.
		/// </summary>
		[Category(@"")]
		[DisplayName("Include Reports")]
		[DescriptionAttribute("Whether to expose Salesforce Reports as views.")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool IncludeReports
		{
			get
			{
				return PropertyManagerInternal.os;
			}
			set
			{
				PropertyManagerInternal.os = value;
				this.SetValue("Include Reports", value);
			}
		}
		/// <summary>
		/// Specifies the process for obtaining or refreshing the OAuth access token, which maintains user access while an authenticated, authorized user is working.
		/// </summary>
		[Category(@"OAuth")]
		[DisplayName("Initiate OAuth")]
		[DescriptionAttribute("Specifies the process for obtaining or refreshing the OAuth access token, which maintains user access while an authenticated, authorized user is working.")]
		[TypeConverterAttribute(typeof(SalesforceConnectionStringBuilderConverter))]
		[CandidateValue(@"OFF,REFRESH,GETANDREFRESH")]
		[DefaultValue(@"GETANDREFRESH")]
		[RefreshProperties(RefreshProperties.All)]
		public string InitiateOAuth
		{
			get
			{
				return PropertyManagerInternal.pe;
			}
			set
			{
				PropertyManagerInternal.pe = value;
				this.SetValue("Initiate OAuth", value);
			}
		}
		/// <summary>
		/// The maximum length of a primary key column.
		/// </summary>
		[Category(@"")]
		[DisplayName("Limit Key Size")]
		[DescriptionAttribute("The maximum length of a primary key column.")]
		[DefaultValue(255)]
		[RefreshProperties(RefreshProperties.All)]
		public int LimitKeySize
		{
			get
			{
				return PropertyManagerInternal.pi;
			}
			set
			{
				PropertyManagerInternal.pi = value;
				this.SetValue("Limit Key Size", value);
			}
		}
		/// <summary>
		/// Specifies the location of a directory containing schema files that define tables, views, and stored procedures. Depending on your service's requirements, this may be expressed as either an absolute path or a relative path.
		/// </summary>
		[Category(@"Schema")]
		[DisplayName("Location")]
		[DescriptionAttribute("Specifies the location of a directory containing schema files that define tables, views, and stored procedures. Depending on your service's requirements, this may be expressed as either an absolute path or a relative path.")]
		[EditorAttribute(typeof(FolderSelector), typeof(System.Drawing.Design.UITypeEditor))]
		[DefaultValue(@"%APPDATA%\CData\Salesforce Data Provider\Schema")]
		[RefreshProperties(RefreshProperties.All)]
		public string Location
		{
			get
			{
				return PropertyManagerInternal.pj;
			}
			set
			{
				PropertyManagerInternal.pj = value;
				this.SetValue("Location", value);
			}
		}
		/// <summary>
		/// Specifes the file path to the log file where the provider records its activities, such as authentication, query execution, and connection details.
		/// </summary>
		[Category(@"Logging")]
		[DisplayName("Logfile")]
		[DescriptionAttribute("Specifes the file path to the log file where the provider records its activities, such as authentication, query execution, and connection details.")]
		[EditorAttribute(typeof(FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
		[DefaultValue(@"")]
		[RefreshProperties(RefreshProperties.All)]
		public string Logfile
		{
			get
			{
				return PropertyManagerInternal.B;
			}
			set
			{
				PropertyManagerInternal.B = value;
				this.SetValue("Logfile", value);
			}
		}
		/// <summary>
		/// URL to the Salesforce server used for logging in.
		/// </summary>
		[Category(@"Connection")]
		[DisplayName("Login URL")]
		[DescriptionAttribute("URL to the Salesforce server used for logging in.")]
		[DefaultValue(@"")]
		[RefreshProperties(RefreshProperties.All)]
		public string LoginURL
		{
			get
			{
				return PropertyManagerInternal.o;
			}
			set
			{
				PropertyManagerInternal.o = value;
				this.SetValue("Login URL", value);
			}
		}
		/// <summary>
		/// Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged.
		/// </summary>
		[Category(@"Logging")]
		[DisplayName("Log Modules")]
		[DescriptionAttribute("Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged.")]
		[DefaultValue(@"")]
		[RefreshProperties(RefreshProperties.All)]
		public string LogModules
		{
			get
			{
				return PropertyManagerInternal.N;
			}
			set
			{
				PropertyManagerInternal.N = value;
				this.SetValue("Log Modules", value);
			}
		}
		/// <summary>
		/// This property controls whether or not the bigint type maps to SQL_VARCHAR instead of SQL_BIGINT. This property is false by default.
		/// </summary>
		[Category(@"")]
		[DisplayName("Map Bigint To Varchar")]
		[DescriptionAttribute("This property controls whether or not the bigint type maps to SQL_VARCHAR instead of SQL_BIGINT. This property is false by default.")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool MapBigintToVarchar
		{
			get
			{
				return PropertyManagerInternal.pl;
			}
			set
			{
				PropertyManagerInternal.pl = value;
				this.SetValue("Map Bigint To Varchar", value);
			}
		}
		/// <summary>
		/// This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. This property is false by default.
		/// </summary>
		[Category(@"")]
		[DisplayName("Map To Int")]
		[DescriptionAttribute("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. This property is false by default.")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool MapToInt
		{
			get
			{
				return PropertyManagerInternal.pn;
			}
			set
			{
				PropertyManagerInternal.pn = value;
				this.SetValue("Map To Int", value);
			}
		}
		/// <summary>
		/// This property controls whether or not a column is returned as SQL_LONGVARCHAR.
		/// </summary>
		[Category(@"")]
		[DisplayName("Map To Long Varchar")]
		[DescriptionAttribute("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
		[DefaultValue(@"-1")]
		[RefreshProperties(RefreshProperties.All)]
		public string MapToLongVarchar
		{
			get
			{
				return PropertyManagerInternal.z;
			}
			set
			{
				PropertyManagerInternal.z = value;
				this.SetValue("Map To Long Varchar", value);
			}
		}
		/// <summary>
		/// This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. This property is set by default.
		/// </summary>
		[Category(@"")]
		[DisplayName("Map To WVarchar")]
		[DescriptionAttribute("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. This property is set by default.")]
		[DefaultValue(true)]
		[RefreshProperties(RefreshProperties.All)]
		public bool MapToWVarchar
		{
			get
			{
				return PropertyManagerInternal.m;
			}
			set
			{
				PropertyManagerInternal.m = value;
				this.SetValue("Map To WVarchar", value);
			}
		}
		/// <summary>
		/// The maximum column size.
		/// </summary>
		[Category(@"")]
		[DisplayName("Maximum Column Size")]
		[DescriptionAttribute("The maximum column size.")]
		[DefaultValue(16000)]
		[RefreshProperties(RefreshProperties.All)]
		public int MaximumColumnSize
		{
			get
			{
				return PropertyManagerInternal.pq;
			}
			set
			{
				PropertyManagerInternal.pq = value;
				this.SetValue("Maximum Column Size", value);
			}
		}
		/// <summary>
		/// Specifies the maximum number of log files the provider retains. When the limit is reached, the oldest log file is deleted to make space for a new one.
		/// </summary>
		[Category(@"Logging")]
		[DisplayName("Max Log File Count")]
		[DescriptionAttribute("Specifies the maximum number of log files the provider retains. When the limit is reached, the oldest log file is deleted to make space for a new one.")]
		[DefaultValue(-1)]
		[RefreshProperties(RefreshProperties.All)]
		public int MaxLogFileCount
		{
			get
			{
				return PropertyManagerInternal.W;
			}
			set
			{
				PropertyManagerInternal.W = value;
				this.SetValue("Max Log File Count", value);
			}
		}
		/// <summary>
		/// Specifies the maximum size of a single log file in bytes. For example, '10 MB'. When the file reaches the limit, the provider creates a new log file with the date and time appended to the name.
		/// </summary>
		[Category(@"Logging")]
		[DisplayName("Max Log File Size")]
		[DescriptionAttribute("Specifies the maximum size of a single log file in bytes. For example, '10 MB'. When the file reaches the limit, the provider creates a new log file with the date and time appended to the name.")]
		[DefaultValue(@"100MB")]
		[RefreshProperties(RefreshProperties.All)]
		public string MaxLogFileSize
		{
			get
			{
				return PropertyManagerInternal.XS;
			}
			set
			{
				PropertyManagerInternal.XS = value;
				this.SetValue("Max Log File Size", value);
			}
		}
		/// <summary>
		/// Specifies the maximum rows returned for queries without aggregation or GROUP BY.
		/// </summary>
		[Category(@"")]
		[DisplayName("Max Rows")]
		[DescriptionAttribute("Specifies the maximum rows returned for queries without aggregation or GROUP BY.")]
		[DefaultValue(-1)]
		[RefreshProperties(RefreshProperties.All)]
		public int MaxRows
		{
			get
			{
				return PropertyManagerInternal.O;
			}
			set
			{
				PropertyManagerInternal.O = value;
				this.SetValue("Max Rows", value);
			}
		}
		/// <summary>
		/// A token received after authentication to the OAuth network, granting the user access.  The access token is used in place of the user's login ID and password, which stay on the server.
		/// </summary>
		[Category(@"OAuth")]
		[DisplayName("OAuth Access Token")]
		[DescriptionAttribute("A token received after authentication to the OAuth network, granting the user access.  The access token is used in place of the user's login ID and password, which stay on the server.")]
		[DefaultValue(@"")]
		[RefreshProperties(RefreshProperties.All)]
		public string OAuthAccessToken
		{
			get
			{
				return PropertyManagerInternal.XX;
			}
			set
			{
				PropertyManagerInternal.XX = value;
				this.SetValue("OAuth Access Token", value);
			}
		}
		/// <summary>
		/// The URL to retrieve the OAuth access token from.
		/// </summary>
		[Category(@"OAuth")]
		[DisplayName("OAuth Access Token URL")]
		[DescriptionAttribute("The URL to retrieve the OAuth access token from.")]
		[DefaultValue(@"")]
		[RefreshProperties(RefreshProperties.All)]
		public string OAuthAccessTokenURL
		{
			get
			{
				return PropertyManagerInternal.XY;
			}
			set
			{
				PropertyManagerInternal.XY = value;
				this.SetValue("OAuth Access Token URL", value);
			}
		}
		/// <summary>
		/// The authorization URL for the OAuth service.
		/// </summary>
		[Category(@"OAuth")]
		[DisplayName("OAuth Authorization URL")]
		[DescriptionAttribute("The authorization URL for the OAuth service.")]
		[DefaultValue(@"")]
		[RefreshProperties(RefreshProperties.All)]
		public string OAuthAuthorizationURL
		{
			get
			{
				return PropertyManagerInternal.XF;
			}
			set
			{
				PropertyManagerInternal.XF = value;
				this.SetValue("OAuth Authorization URL", value);
			}
		}
		/// <summary>
		/// Specifies the client Id that was assigned the custom OAuth application was created. (Also known as the consumer key.) This ID registers the custom application with the OAuth authorization server.
		/// </summary>
		[Category(@"OAuth")]
		[DisplayName("OAuth Client Id")]
		[DescriptionAttribute("Specifies the client Id that was assigned the custom OAuth application was created. (Also known as the consumer key.) This ID registers the custom application with the OAuth authorization server.")]
		[DefaultValue(@"")]
		[RefreshProperties(RefreshProperties.All)]
		public string OAuthClientId
		{
			get
			{
				return PropertyManagerInternal.XL;
			}
			set
			{
				PropertyManagerInternal.XL = value;
				this.SetValue("OAuth Client Id", value);
			}
		}
		/// <summary>
		/// Specifies the client secret that was assigned when the custom OAuth application was created. (Also known as the consumer secret ). This secret registers the custom application with the OAuth authorization server.
		/// </summary>
		[Category(@"OAuth")]
		[DisplayName("OAuth Client Secret")]
		[DescriptionAttribute("Specifies the client secret that was assigned when the custom OAuth application was created. (Also known as the consumer secret ). This secret registers the custom application with the OAuth authorization server.")]
		[DefaultValue(@"")]
		[RefreshProperties(RefreshProperties.All)]
		public string OAuthClientSecret
		{
			get
			{
				return PropertyManagerInternal.XH;
			}
			set
			{
				PropertyManagerInternal.XH = value;
				this.SetValue("OAuth Client Secret", value);
			}
		}
		/// <summary>
		/// Specifies the duration in seconds, of an OAuth Access Token's lifetime. The token can be reissued to keep access alive as long as the user keeps working.
		/// </summary>
		[Category(@"OAuth")]
		[DisplayName("OAuth Expires In")]
		[DescriptionAttribute("Specifies the duration in seconds, of an OAuth Access Token's lifetime. The token can be reissued to keep access alive as long as the user keeps working.")]
		[DefaultValue(@"")]
		[RefreshProperties(RefreshProperties.All)]
		public string OAuthExpiresIn
		{
			get
			{
				string value = PropertyManagerInternal.XI;
				return value;
			}
			set
			{
				PropertyManagerInternal.XI = value;
				this.SetValue("OAuth Expires In", value);
			}
		}
		/// <summary>
		/// Specifies the grant type for the chosen OAuth flow.  This value should be the same as the grant_type that was set during OAuth custom application creation.
		/// </summary>
		[Category(@"OAuth")]
		[DisplayName("OAuth Grant Type")]
		[DescriptionAttribute("Specifies the grant type for the chosen OAuth flow.  This value should be the same as the grant_type that was set during OAuth custom application creation.")]
		[TypeConverterAttribute(typeof(SalesforceConnectionStringBuilderConverter))]
		[CandidateValue(@"CODE,PASSWORD,CLIENT")]
		[DefaultValue(@"CODE")]
		[RefreshProperties(RefreshProperties.All)]
		public string OAuthGrantType
		{
			get
			{
				return PropertyManagerInternal.XA;
			}
			set
			{
				PropertyManagerInternal.XA = value;
				this.SetValue("OAuth Grant Type", value);
			}
		}
		/// <summary>
		/// The JWT Certificate store.
		/// </summary>
		[Category(@"JWT OAuth")]
		[DisplayName("OAuth JWT Cert")]
		[DescriptionAttribute("The JWT Certificate store.")]
		[EditorAttribute(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[DefaultValue(@"")]
		[RefreshProperties(RefreshProperties.All)]
		public string OAuthJWTCert
		{
			get
			{
				return PropertyManagerInternal.Xc;
			}
			set
			{
				PropertyManagerInternal.Xc = value;
				this.SetValue("OAuth JWT Cert", value);
			}
		}
		/// <summary>
		/// The password for the OAuth JWT certificate used to access a certificate store that requires a password. If the certificate store does not require a password, leave this property blank.
		/// </summary>
		[Category(@"JWT OAuth")]
		[DisplayName("OAuth JWT Cert Password")]
		[DescriptionAttribute("The password for the OAuth JWT certificate used to access a certificate store that requires a password. If the certificate store does not require a password, leave this property blank.")]
		[PasswordPropertyTextAttribute(true)]
		[DefaultValue(@"")]
		[RefreshProperties(RefreshProperties.All)]
		public string OAuthJWTCertPassword
		{
			get
			{
				return PropertyManagerInternal.Xw;
			}
			set
			{
				PropertyManagerInternal.Xw = value;
				this.SetValue("OAuth JWT Cert Password", value);
			}
		}
		/// <summary>
		/// The subject of the OAuth JWT certificate used to locate a matching certificate in the store. Supports partial matches and the wildcard '*' to select the first certificate.
		/// </summary>
		[Category(@"JWT OAuth")]
		[DisplayName("OAuth JWT Cert Subject")]
		[DescriptionAttribute("The subject of the OAuth JWT certificate used to locate a matching certificate in the store. Supports partial matches and the wildcard '*' to select the first certificate.")]
		[DefaultValue(@"*")]
		[RefreshProperties(RefreshProperties.All)]
		public string OAuthJWTCertSubject
		{
			get
			{
				return PropertyManagerInternal.Xt;
			}
			set
			{
				PropertyManagerInternal.Xt = value;
				this.SetValue("OAuth JWT Cert Subject", value);
			}
		}
		/// <summary>
		/// The type of key store containing the JWT Certificate.
		/// </summary>
		[Category(@"JWT OAuth")]
		[DisplayName("OAuth JWT Cert Type")]
		[DescriptionAttribute("The type of key store containing the JWT Certificate.")]
		[TypeConverterAttribute(typeof(SalesforceConnectionStringBuilderConverter))]
		[CandidateValue(@"USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB,BCFKSFILE,BCFKSBLOB")]
		[DefaultValue(@"PFXFILE")]
		[RefreshProperties(RefreshProperties.All)]
		public string OAuthJWTCertType
		{
			get
			{
				return PropertyManagerInternal.XK;
			}
			set
			{
				PropertyManagerInternal.XK = value;
				this.SetValue("OAuth JWT Cert Type", value);
			}
		}
		/// <summary>
		/// The issuer of the Java Web Token.
		/// </summary>
		[Category(@"JWT OAuth")]
		[DisplayName("OAuth JWT Issuer")]
		[DescriptionAttribute("The issuer of the Java Web Token.")]
		[DefaultValue(@"")]
		[RefreshProperties(RefreshProperties.All)]
		public string OAuthJWTIssuer
		{
			get
			{
				return PropertyManagerInternal.XM;
			}
			set
			{
				PropertyManagerInternal.XM = value;
				this.SetValue("OAuth JWT Issuer", value);
			}
		}
		/// <summary>
		/// The user subject for which the application is requesting delegated access.
		/// </summary>
		[Category(@"JWT OAuth")]
		[DisplayName("OAuth JWT Subject")]
		[DescriptionAttribute("The user subject for which the application is requesting delegated access.")]
		[DefaultValue(@"")]
		[RefreshProperties(RefreshProperties.All)]
		public string OAuthJWTSubject
		{
			get
			{
				return PropertyManagerInternal.Xv;
			}
			set
			{
				PropertyManagerInternal.Xv = value;
				this.SetValue("OAuth JWT Subject", value);
			}
		}
		/// <summary>
		/// Gets and refreshes the currently-active OAuth Access Token.
		/// </summary>
		[Category(@"OAuth")]
		[DisplayName("OAuth Refresh Token")]
		[DescriptionAttribute("Gets and refreshes the currently-active OAuth Access Token.")]
		[DefaultValue(@"")]
		[RefreshProperties(RefreshProperties.All)]
		public string OAuthRefreshToken
		{
			get
			{
				return PropertyManagerInternal.Xr;
			}
			set
			{
				PropertyManagerInternal.Xr = value;
				this.SetValue("OAuth Refresh Token", value);
			}
		}
		/// <summary>
		/// The server URL to use if authenticating with OAuth.
		/// </summary>
		[Category(@"OAuth")]
		[DisplayName("OAuth Server URL")]
		[DescriptionAttribute("The server URL to use if authenticating with OAuth.")]
		[DefaultValue(@"")]
		[RefreshProperties(RefreshProperties.All)]
		public string OAuthServerURL
		{
			get
			{
				return PropertyManagerInternal.Xd;
			}
			set
			{
				PropertyManagerInternal.Xd = value;
				this.SetValue("OAuth Server URL", value);
			}
		}
		/// <summary>
		/// Specifies the location of the settings file where OAuth values are saved. Storing OAuth settings in a central location avoids the need for users to enter OAuth connection properties manually each time they log in. It also enables credentials to be shared across connections or processes.
		/// </summary>
		[Category(@"OAuth")]
		[DisplayName("OAuth Settings Location")]
		[DescriptionAttribute("Specifies the location of the settings file where OAuth values are saved. Storing OAuth settings in a central location avoids the need for users to enter OAuth connection properties manually each time they log in. It also enables credentials to be shared across connections or processes.")]
		[EditorAttribute(typeof(FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
		[DefaultValue(@"registry://%DSN%")]
		[RefreshProperties(RefreshProperties.All)]
		public string OAuthSettingsLocation
		{
			get
			{
				return PropertyManagerInternal.XJ;
			}
			set
			{
				PropertyManagerInternal.XJ = value;
				this.SetValue("OAuth Settings Location", value);
			}
		}
		/// <summary>
		/// Displays a Unix epoch timestamp in milliseconds that shows how long ago the current Access Token was created.
		/// </summary>
		[Category(@"OAuth")]
		[DisplayName("OAuth Token Timestamp")]
		[DescriptionAttribute("Displays a Unix epoch timestamp in milliseconds that shows how long ago the current Access Token was created.")]
		[DefaultValue(@"")]
		[RefreshProperties(RefreshProperties.All)]
		public string OAuthTokenTimestamp
		{
			get
			{
				return PropertyManagerInternal.Xu;
			}
			set
			{
				PropertyManagerInternal.Xu = value;
				this.SetValue("OAuth Token Timestamp", value);
			}
		}
		/// <summary>
		/// Specifies a verifier code returned from the OAuthAuthorizationURL . Used when authenticating to OAuth on a headless server, where a browser can't be launched. Requires both OAuthSettingsLocation and OAuthVerifier to be set.
		/// </summary>
		[Category(@"OAuth")]
		[DisplayName("OAuth Verifier")]
		[DescriptionAttribute("Specifies a verifier code returned from the OAuthAuthorizationURL . Used when authenticating to OAuth on a headless server, where a browser can't be launched. Requires both OAuthSettingsLocation and OAuthVerifier to be set.")]
		[DefaultValue(@"")]
		[RefreshProperties(RefreshProperties.All)]
		public string OAuthVerifier
		{
			get
			{
				return PropertyManagerInternal.XP;
			}
			set
			{
				PropertyManagerInternal.XP = value;
				this.SetValue("OAuth Verifier", value);
			}
		}
		/// <summary>
		/// Get the data from the specified cache database instead of live Salesforce data.
		/// </summary>
		[Category(@"Caching")]
		[DisplayName("Offline")]
		[DescriptionAttribute("Get the data from the specified cache database instead of live Salesforce data.")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool Offline
		{
			get
			{
				return PropertyManagerInternal.ps;
			}
			set
			{
				PropertyManagerInternal.ps = value;
				this.SetValue("Offline", value);
			}
		}
		/// <summary>
		/// Specifies additional hidden properties for specific use cases. These are not required for typical provider functionality. Use a semicolon-separated list to define multiple properties.
		/// </summary>
		[Category(@"")]
		[DisplayName("Other")]
		[DescriptionAttribute("Specifies additional hidden properties for specific use cases. These are not required for typical provider functionality. Use a semicolon-separated list to define multiple properties.")]
		[DefaultValue(@"")]
		[RefreshProperties(RefreshProperties.All)]
		public string Other
		{
			get
			{
				return PropertyManagerInternal.XQ;
			}
			set
			{
				PropertyManagerInternal.XQ = value;
				this.SetValue("Other", value);
			}
		}
		/// <summary>
		/// Specifies the password of the authenticating user account.
		/// </summary>
		[Category(@"Authentication")]
		[DisplayName("Password")]
		[DescriptionAttribute("Specifies the password of the authenticating user account.")]
		[MyBrowsable]
		[PasswordPropertyTextAttribute(true)]
		[DefaultValue(@"")]
		[RefreshProperties(RefreshProperties.All)]
		public string Password
		{
			get
			{
				return PropertyManagerInternal.XE;
			}
			set
			{
				PropertyManagerInternal.XE = value;
				this.SetValue("Password", value);
			}
		}
		/// <summary>
		/// The PKCE code verifier generated from executing the GetOAuthAuthorizationUrl stored procedure for PKCE authentication schemes.
		/// </summary>
		[Category(@"OAuth")]
		[DisplayName("PKCE Verifier")]
		[DescriptionAttribute("The PKCE code verifier generated from executing the GetOAuthAuthorizationUrl stored procedure for PKCE authentication schemes.")]
		[DefaultValue(@"")]
		[RefreshProperties(RefreshProperties.All)]
		public string PKCEVerifier
		{
			get
			{
				return PropertyManagerInternal.XG;
			}
			set
			{
				PropertyManagerInternal.XG = value;
				this.SetValue("PKCE Verifier", value);
			}
		}
		/// <summary>
		/// Specifies the authentication method the provider uses when authenticating to the proxy server specified in the ProxyServer connection property.
		/// </summary>
		[Category(@"Proxy")]
		[DisplayName("Proxy Auth Scheme")]
		[DescriptionAttribute("Specifies the authentication method the provider uses when authenticating to the proxy server specified in the ProxyServer connection property.")]
		[TypeConverterAttribute(typeof(SalesforceConnectionStringBuilderConverter))]
		[CandidateValue(@"BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
		[DefaultValue(@"BASIC")]
		[RefreshProperties(RefreshProperties.All)]
		public string ProxyAuthScheme
		{
			get
			{
				return PropertyManagerInternal.XB;
			}
			set
			{
				PropertyManagerInternal.XB = value;
				this.SetValue("Proxy Auth Scheme", value);
			}
		}
		/// <summary>
		/// Specifies whether the provider checks your system proxy settings for existing proxy server configurations, rather than using a manually specified proxy server.
		/// </summary>
		[Category(@"Proxy")]
		[DisplayName("Proxy Auto Detect")]
		[DescriptionAttribute("Specifies whether the provider checks your system proxy settings for existing proxy server configurations, rather than using a manually specified proxy server.")]
		[DefaultValue(true)]
		[RefreshProperties(RefreshProperties.All)]
		public bool ProxyAutoDetect
		{
			get
			{
				return PropertyManagerInternal.px;
			}
			set
			{
				PropertyManagerInternal.px = value;
				this.SetValue("Proxy Auto Detect", value);
			}
		}
		/// <summary>
		/// A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the proxy server set in the ProxyServer connection property.
		/// </summary>
		[Category(@"Proxy")]
		[DisplayName("Proxy Exceptions")]
		[DescriptionAttribute("A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the proxy server set in the ProxyServer connection property.")]
		[DefaultValue(@"")]
		[RefreshProperties(RefreshProperties.All)]
		public string ProxyExceptions
		{
			get
			{
				return PropertyManagerInternal.Xo;
			}
			set
			{
				PropertyManagerInternal.Xo = value;
				this.SetValue("Proxy Exceptions", value);
			}
		}
		/// <summary>
		/// The password associated with the user specified in the ProxyUser connection property.
		/// </summary>
		[Category(@"Proxy")]
		[DisplayName("Proxy Password")]
		[DescriptionAttribute("The password associated with the user specified in the ProxyUser connection property.")]
		[PasswordPropertyTextAttribute(true)]
		[DefaultValue(@"")]
		[RefreshProperties(RefreshProperties.All)]
		public string ProxyPassword
		{
			get
			{
				return PropertyManagerInternal.XN;
			}
			set
			{
				PropertyManagerInternal.XN = value;
				this.SetValue("Proxy Password", value);
			}
		}
		/// <summary>
		/// The TCP port on your specified proxy server (set in the ProxyServer connection property) that has been reserved for routing HTTP traffic to and from the client.
		/// </summary>
		[Category(@"Proxy")]
		[DisplayName("Proxy Port")]
		[DescriptionAttribute("The TCP port on your specified proxy server (set in the ProxyServer connection property) that has been reserved for routing HTTP traffic to and from the client.")]
		[DefaultValue(80)]
		[RefreshProperties(RefreshProperties.All)]
		public int ProxyPort
		{
			get
			{
				return PropertyManagerInternal.V;
			}
			set
			{
				PropertyManagerInternal.V = value;
				this.SetValue("Proxy Port", value);
			}
		}
		/// <summary>
		/// The hostname or IP address of the proxy server that you want to route HTTP traffic through.
		/// </summary>
		[Category(@"Proxy")]
		[DisplayName("Proxy Server")]
		[DescriptionAttribute("The hostname or IP address of the proxy server that you want to route HTTP traffic through.")]
		[DefaultValue(@"")]
		[RefreshProperties(RefreshProperties.All)]
		public string ProxyServer
		{
			get
			{
				return PropertyManagerInternal.Xz;
			}
			set
			{
				PropertyManagerInternal.Xz = value;
				this.SetValue("Proxy Server", value);
			}
		}
		/// <summary>
		/// The SSL type to use when connecting to the proxy server specified in the ProxyServer connection property.
		/// </summary>
		[Category(@"Proxy")]
		[DisplayName("Proxy SSL Type")]
		[DescriptionAttribute("The SSL type to use when connecting to the proxy server specified in the ProxyServer connection property.")]
		[TypeConverterAttribute(typeof(SalesforceConnectionStringBuilderConverter))]
		[CandidateValue(@"AUTO,ALWAYS,NEVER,TUNNEL")]
		[DefaultValue(@"AUTO")]
		[RefreshProperties(RefreshProperties.All)]
		public string ProxySSLType
		{
			get
			{
				return PropertyManagerInternal.YS;
			}
			set
			{
				PropertyManagerInternal.YS = value;
				this.SetValue("Proxy SSL Type", value);
			}
		}
		/// <summary>
		/// The username of a user account registered with the proxy server specified in the ProxyServer connection property.
		/// </summary>
		[Category(@"Proxy")]
		[DisplayName("Proxy User")]
		[DescriptionAttribute("The username of a user account registered with the proxy server specified in the ProxyServer connection property.")]
		[DefaultValue(@"")]
		[RefreshProperties(RefreshProperties.All)]
		public string ProxyUser
		{
			get
			{
				return PropertyManagerInternal.YX;
			}
			set
			{
				PropertyManagerInternal.YX = value;
				this.SetValue("Proxy User", value);
			}
		}
		/// <summary>
		/// Specifies the pseudocolumns to expose as table columns. Use the format 'TableName=ColumnName;TableName=ColumnName'. The default is an empty string, which disables this property.
		/// </summary>
		[Category(@"")]
		[DisplayName("Pseudo Columns")]
		[DescriptionAttribute("Specifies the pseudocolumns to expose as table columns. Use the format 'TableName=ColumnName;TableName=ColumnName'. The default is an empty string, which disables this property.")]
		[DefaultValue(@"")]
		[RefreshProperties(RefreshProperties.All)]
		public string PseudoColumns
		{
			get
			{
				return PropertyManagerInternal.YY;
			}
			set
			{
				PropertyManagerInternal.YY = value;
				this.SetValue("Pseudo Columns", value);
			}
		}
		/// <summary>
		/// Whether to accept SOQL queries.
		/// </summary>
		[Category(@"")]
		[DisplayName("Query Passthrough")]
		[DescriptionAttribute("Whether to accept SOQL queries.")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool QueryPassthrough
		{
			get
			{
				return PropertyManagerInternal.T;
			}
			set
			{
				PropertyManagerInternal.T = value;
				this.SetValue("Query Passthrough", value);
			}
		}
		/// <summary>
		/// Toggles read-only access to Salesforce from the provider.
		/// </summary>
		[Category(@"")]
		[DisplayName("Readonly")]
		[DescriptionAttribute("Toggles read-only access to Salesforce from the provider.")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool Readonly
		{
			get
			{
				return PropertyManagerInternal.py;
			}
			set
			{
				PropertyManagerInternal.py = value;
				this.SetValue("Readonly", value);
			}
		}
		/// <summary>
		/// Specifies whether to remove the BOM character (char)0xfeff from the content.
		/// </summary>
		[Category(@"")]
		[DisplayName("Remove BOM Character")]
		[DescriptionAttribute("Specifies whether to remove the BOM character (char)0xfeff from the content.")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool RemoveBOMCharacter
		{
			get
			{
				return PropertyManagerInternal.R;
			}
			set
			{
				PropertyManagerInternal.R = value;
				this.SetValue("Remove BOM Character", value);
			}
		}
		/// <summary>
		/// Specifies whether to replace private use characters with a '?'.
		/// </summary>
		[Category(@"")]
		[DisplayName("Remove Private Char")]
		[DescriptionAttribute("Specifies whether to replace private use characters with a '?'.")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool RemovePrivateChar
		{
			get
			{
				return PropertyManagerInternal.y;
			}
			set
			{
				PropertyManagerInternal.y = value;
				this.SetValue("Remove Private Char", value);
			}
		}
		/// <summary>
		/// Specifies whether to replace invalid UTF8 characters with a '?'.
		/// </summary>
		[Category(@"")]
		[DisplayName("Replace Invalid UTF8 Chars")]
		[DescriptionAttribute("Specifies whether to replace invalid UTF8 characters with a '?'.")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool ReplaceInvalidUTF8Chars
		{
			get
			{
				return PropertyManagerInternal.pz;
			}
			set
			{
				PropertyManagerInternal.pz = value;
				this.SetValue("Replace Invalid UTF8 Chars", value);
			}
		}
		/// <summary>
		/// Whether to report the exact Salesforce length of picklist fields or report them with a length of 255.
		/// </summary>
		[Category(@"")]
		[DisplayName("Report Exact Picklist Length")]
		[DescriptionAttribute("Whether to report the exact Salesforce length of picklist fields or report them with a length of 255.")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool ReportExactPicklistLength
		{
			get
			{
				return PropertyManagerInternal.qb;
			}
			set
			{
				PropertyManagerInternal.qb = value;
				this.SetValue("Report Exact Picklist Length", value);
			}
		}
		/// <summary>
		/// Specifies the runtime key for licensing the provider. If unset or invalid, the provider defaults to the standard licensing method. Use this property only in environments where the standard licensing method is unsupported or requires a runtime key.
		/// </summary>
		[Category(@"")]
		[DisplayName("RTK")]
		[DescriptionAttribute("Specifies the runtime key for licensing the provider. If unset or invalid, the provider defaults to the standard licensing method. Use this property only in environments where the standard licensing method is unsupported or requires a runtime key.")]
		[DefaultValue(@"")]
		[RefreshProperties(RefreshProperties.All)]
		public string RTK
		{
			get
			{
				string value = PropertyManagerInternal.YF;
				return value;
			}
			set
			{
				PropertyManagerInternal.YF = value;
				this.SetValue("RTK", value);
			}
		}
		/// <summary>
		/// The security token used to authenticate access to the Salesforce account.
		/// </summary>
		[Category(@"Authentication")]
		[DisplayName("Security Token")]
		[DescriptionAttribute("The security token used to authenticate access to the Salesforce account.")]
		[MyBrowsable]
		[DefaultValue(@"")]
		[RefreshProperties(RefreshProperties.All)]
		public string SecurityToken
		{
			get
			{
				return PropertyManagerInternal.YL;
			}
			set
			{
				PropertyManagerInternal.YL = value;
				this.SetValue("Security Token", value);
			}
		}
		/// <summary>
		/// A boolean determining if server side aggregation should be used.
		/// </summary>
		[Category(@"")]
		[DisplayName("Server Side Aggregation")]
		[DescriptionAttribute("A boolean determining if server side aggregation should be used.")]
		[DefaultValue(true)]
		[RefreshProperties(RefreshProperties.All)]
		public bool ServerSideAggregation
		{
			get
			{
				return PropertyManagerInternal.qg;
			}
			set
			{
				PropertyManagerInternal.qg = value;
				this.SetValue("Server Side Aggregation", value);
			}
		}
		/// <summary>
		/// The time in minutes for which a Salesforce login session is reused.
		/// </summary>
		[Category(@"")]
		[DisplayName("Session Timeout")]
		[DescriptionAttribute("The time in minutes for which a Salesforce login session is reused.")]
		[DefaultValue(@"10")]
		[RefreshProperties(RefreshProperties.All)]
		public string SessionTimeout
		{
			get
			{
				return PropertyManagerInternal.YH;
			}
			set
			{
				PropertyManagerInternal.YH = value;
				this.SetValue("Session Timeout", value);
			}
		}
		/// <summary>
		/// Set to true if formula fields should be skipped when listing columns.
		/// </summary>
		[Category(@"")]
		[DisplayName("Skip Formula Fields")]
		[DescriptionAttribute("Set to true if formula fields should be skipped when listing columns.")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool SkipFormulaFields
		{
			get
			{
				return PropertyManagerInternal.qh;
			}
			set
			{
				PropertyManagerInternal.qh = value;
				this.SetValue("Skip Formula Fields", value);
			}
		}
		/// <summary>
		/// A comma seperated list of columns to skip translation on. Example: Table1.Col1, Col3, ... ;.
		/// </summary>
		[Category(@"")]
		[DisplayName("Skip Pick List Translation")]
		[DescriptionAttribute("A comma seperated list of columns to skip translation on. Example: Table1.Col1, Col3, ... ;.")]
		[DefaultValue(@"")]
		[RefreshProperties(RefreshProperties.All)]
		public string SkipPickListTranslation
		{
			get
			{
				return PropertyManagerInternal.YI;
			}
			set
			{
				PropertyManagerInternal.YI = value;
				this.SetValue("Skip Pick List Translation", value);
			}
		}
		/// <summary>
		/// Set to true to sort table columns instead of reporting them in the Salesforce order.
		/// </summary>
		[Category(@"")]
		[DisplayName("Sort Columns")]
		[DescriptionAttribute("Set to true to sort table columns instead of reporting them in the Salesforce order.")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool SortColumns
		{
			get
			{
				return PropertyManagerInternal.n;
			}
			set
			{
				PropertyManagerInternal.n = value;
				this.SetValue("Sort Columns", value);
			}
		}
		/// <summary>
		/// Specifies the certificate to be accepted from the server when connecting using TLS/SSL.
		/// </summary>
		[Category(@"SSL")]
		[DisplayName("SSL Server Cert")]
		[DescriptionAttribute("Specifies the certificate to be accepted from the server when connecting using TLS/SSL.")]
		[EditorAttribute(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[DefaultValue(@"")]
		[RefreshProperties(RefreshProperties.All)]
		public string SSLServerCert
		{
			get
			{
				return PropertyManagerInternal.YA;
			}
			set
			{
				PropertyManagerInternal.YA = value;
				this.SetValue("SSL Server Cert", value);
			}
		}
		/// <summary>
		/// The URL used for consuming the SAML response and exchanging it for service specific credentials.
		/// </summary>
		[Category(@"SSO")]
		[DisplayName("SSO Exchange Url")]
		[DescriptionAttribute("The URL used for consuming the SAML response and exchanging it for service specific credentials.")]
		[DefaultValue(@"")]
		[RefreshProperties(RefreshProperties.All)]
		public string SSOExchangeUrl
		{
			get
			{
				return PropertyManagerInternal.Yc;
			}
			set
			{
				PropertyManagerInternal.Yc = value;
				this.SetValue("SSO Exchange Url", value);
			}
		}
		/// <summary>
		/// The identity provider's login URL.
		/// </summary>
		[Category(@"SSO")]
		[DisplayName("SSO Login URL")]
		[DescriptionAttribute("The identity provider's login URL.")]
		[DefaultValue(@"")]
		[RefreshProperties(RefreshProperties.All)]
		public string SSOLoginURL
		{
			get
			{
				return PropertyManagerInternal.Yw;
			}
			set
			{
				PropertyManagerInternal.Yw = value;
				this.SetValue("SSO Login URL", value);
			}
		}
		/// <summary>
		/// Additional properties required to connect to the identity provider, formatted as a semicolon-separated list.
		/// </summary>
		[Category(@"SSO")]
		[DisplayName("SSO Properties")]
		[DescriptionAttribute("Additional properties required to connect to the identity provider, formatted as a semicolon-separated list.")]
		[DefaultValue(@"")]
		[RefreshProperties(RefreshProperties.All)]
		public string SSOProperties
		{
			get
			{
				return PropertyManagerInternal.Yt;
			}
			set
			{
				PropertyManagerInternal.Yt = value;
				this.SetValue("SSO Properties", value);
			}
		}
		/// <summary>
		/// Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC .
		/// </summary>
		[Category(@"Schema")]
		[DisplayName("Tables")]
		[DescriptionAttribute("Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC .")]
		[DefaultValue(@"")]
		[RefreshProperties(RefreshProperties.All)]
		public string Tables
		{
			get
			{
				return PropertyManagerInternal.YK;
			}
			set
			{
				PropertyManagerInternal.YK = value;
				this.SetValue("Tables", value);
			}
		}
		/// <summary>
		/// Specifies the maximum time, in seconds, that the provider waits for a server response before throwing a timeout error. The default is 60 seconds. Set to 0 to disable the timeout.
		/// </summary>
		[Category(@"")]
		[DisplayName("Timeout")]
		[DescriptionAttribute("Specifies the maximum time, in seconds, that the provider waits for a server response before throwing a timeout error. The default is 60 seconds. Set to 0 to disable the timeout.")]
		[DefaultValue(60)]
		[RefreshProperties(RefreshProperties.All)]
		public int Timeout
		{
			get
			{
				return PropertyManagerInternal.f;
			}
			set
			{
				PropertyManagerInternal.f = value;
				this.SetValue("Timeout", value);
			}
		}
		/// <summary>
		/// Whether to translate PickList fields into the language of the user.
		/// </summary>
		[Category(@"")]
		[DisplayName("Translate Pick List Fields")]
		[DescriptionAttribute("Whether to translate PickList fields into the language of the user.")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool TranslatePickListFields
		{
			get
			{
				return PropertyManagerInternal.qo;
			}
			set
			{
				PropertyManagerInternal.qo = value;
				this.SetValue("Translate Pick List Fields", value);
			}
		}
		/// <summary>
		/// This property reports all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.
		/// </summary>
		[Category(@"")]
		[DisplayName("Upper Case Identifiers")]
		[DescriptionAttribute("This property reports all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool UpperCaseIdentifiers
		{
			get
			{
				return PropertyManagerInternal.qz;
			}
			set
			{
				PropertyManagerInternal.qz = value;
				this.SetValue("Upper Case Identifiers", value);
			}
		}
		/// <summary>
		/// Whether to use the synchronous SOAP API or the asynchronous Bulk API.
		/// </summary>
		[Category(@"BulkAPI")]
		[DisplayName("Use Bulk API")]
		[DescriptionAttribute("Whether to use the synchronous SOAP API or the asynchronous Bulk API.")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool UseBulkAPI
		{
			get
			{
				return PropertyManagerInternal.ra;
			}
			set
			{
				PropertyManagerInternal.ra = value;
				this.SetValue("Use Bulk API", value);
			}
		}
		/// <summary>
		/// Boolean determining if the display names for the columns should be used instead of the API names.
		/// </summary>
		[Category(@"")]
		[DisplayName("Use Display Names")]
		[DescriptionAttribute("Boolean determining if the display names for the columns should be used instead of the API names.")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool UseDisplayNames
		{
			get
			{
				return PropertyManagerInternal.GF;
			}
			set
			{
				PropertyManagerInternal.GF = value;
				this.SetValue("Use Display Names", value);
			}
		}
		/// <summary>
		/// Specifies the user ID of the authenticating Salesforce user account.
		/// </summary>
		[Category(@"Authentication")]
		[DisplayName("User")]
		[DescriptionAttribute("Specifies the user ID of the authenticating Salesforce user account.")]
		[MyBrowsable]
		[DefaultValue(@"")]
		[RefreshProperties(RefreshProperties.All)]
		public string User
		{
			get
			{
				return PropertyManagerInternal.YM;
			}
			set
			{
				PropertyManagerInternal.YM = value;
				this.SetValue("User", value);
			}
		}
		/// <summary>
		/// Specifies a filepath to a JSON configuration file defining custom views. The provider automatically detects and uses the views specified in this file.
		/// </summary>
		[Category(@"")]
		[DisplayName("User Defined Views")]
		[DescriptionAttribute("Specifies a filepath to a JSON configuration file defining custom views. The provider automatically detects and uses the views specified in this file.")]
		[DefaultValue(@"")]
		[RefreshProperties(RefreshProperties.All)]
		public string UserDefinedViews
		{
			get
			{
				return PropertyManagerInternal.Yv;
			}
			set
			{
				PropertyManagerInternal.Yv = value;
				this.SetValue("User Defined Views", value);
			}
		}
		/// <summary>
		/// A boolean determining if the connection should be made to a Salesforce sandbox account.
		/// </summary>
		[Category(@"Authentication")]
		[DisplayName("Use Sandbox")]
		[DescriptionAttribute("A boolean determining if the connection should be made to a Salesforce sandbox account.")]
		[MyBrowsable]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool UseSandbox
		{
			get
			{
				return PropertyManagerInternal.GG;
			}
			set
			{
				PropertyManagerInternal.GG = value;
				this.SetValue("Use Sandbox", value);
			}
		}
		/// <summary>
		/// Whether to use the Salesforce Tooling API.
		/// </summary>
		[Category(@"ToolingAPI")]
		[DisplayName("Use Tooling API")]
		[DescriptionAttribute("Whether to use the Salesforce Tooling API.")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool UseToolingAPI
		{
			get
			{
				return PropertyManagerInternal.GU;
			}
			set
			{
				PropertyManagerInternal.GU = value;
				this.SetValue("Use Tooling API", value);
			}
		}
		/// <summary>
		/// Specifies the verbosity level of the log file, which controls the amount of detail logged. Supported values range from 1 to 5.
		/// </summary>
		[Category(@"Logging")]
		[DisplayName("Verbosity")]
		[DescriptionAttribute("Specifies the verbosity level of the log file, which controls the amount of detail logged. Supported values range from 1 to 5.")]
		[DefaultValue(@"1")]
		[RefreshProperties(RefreshProperties.All)]
		public string Verbosity
		{
			get
			{
				return PropertyManagerInternal.Yr;
			}
			set
			{
				PropertyManagerInternal.Yr = value;
				this.SetValue("Verbosity", value);
			}
		}
		/// <summary>
		/// Optional setting that restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC .
		/// </summary>
		[Category(@"Schema")]
		[DisplayName("Views")]
		[DescriptionAttribute("Optional setting that restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC .")]
		[DefaultValue(@"")]
		[RefreshProperties(RefreshProperties.All)]
		public string Views
		{
			get
			{
				return PropertyManagerInternal.Yd;
			}
			set
			{
				PropertyManagerInternal.Yd = value;
				this.SetValue("Views", value);
			}
		}
		/// <summary>
		/// Whether to wait for bulk results when using the asynchronous API. Only active when UseBulkAPI is true.
		/// </summary>
		[Category(@"BulkAPI")]
		[DisplayName("Wait For Bulk Results")]
		[DescriptionAttribute("Whether to wait for bulk results when using the asynchronous API. Only active when UseBulkAPI is true.")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool WaitForBulkResults
		{
			get
			{
				return PropertyManagerInternal.GX;
			}
			set
			{
				PropertyManagerInternal.GX = value;
				this.SetValue("Wait For Bulk Results", value);
			}
		}

		#pragma warning restore 1591

		/// <summary>
		/// Gets or sets the value associated with the specified key.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <returns>The value associated with the specified key.</returns>
		/// <exception cref="ArgumentException">
		/// The specified key is not supported.
		/// </exception>
		public override object this[string key]
		{
			// A missing key is not an ordinary result here: an unknown keyword throws
			// ArgumentException. A known but unset hidden option returns null.
			get
			{
				object value = null;
				if (TryGetValue(key, out value))
				{
					return value;
				}
				else
				{
					throw InvalidKeyword(key);
				}
			}
			// Assigning an unsupported keyword throws instead of being silently ignored.
			set 
			{
				if (!TrySetValue(key, value))
				{
					throw InvalidKeyword(key);
				}
			}
		}
		/// <summary>
		/// Removes all entries from the SalesforceConnectionStringBuilder instance.
		/// </summary>
		public override void Clear()
		{ 
			base.Clear();
			// The hidden-option and user-input stores are dropped rather than emptied. Their
			// properties rebuild them lazily on the next access.
			PropertyManagerInternal.h();
			_undocumentedProperties = null;
			_userInputProperties = null;
		}
        /// <summary>
        /// Shared by every lookup so that keys differing only in whitespace map to one entry.
        /// </summary>
        private static Regex regex = new Regex(@"\s+");
		/// <summary>
		/// Gets an <see cref="ICollection"/> containing the keys of the <see cref="SalesforceConnectionStringBuilder"/>.
		/// Note that this does not list undocumented connection strings.
		/// Use the Item property and indexer to include or remove undocumented connection settings.
		/// </summary>
		public override ICollection Keys
		{
			// The key list is built on first read and cached for the life of the instance.
			// Replacing the translator later, through ConnectionString or Clear, does not rebuild
			// it.
			get
			{
				if (_validKeyWords == null)
				{
					List<string> l = PropertyManagerInternal.M();
					_validKeyWords = new ReadOnlyCollection<string>(l.ToArray());
				}
				return _validKeyWords;
			}
		}
		private ReadOnlyCollection<string> _validKeyWords = null;
		/// <summary>
		/// This is a case-insensitive ordinal comparer.
		/// </summary>
		StringComparer _comparer = StringComparer.OrdinalIgnoreCase;
		/// <summary>
		/// Removes the entry with the specified key from the <see cref="SalesforceConnectionStringBuilder"/> instance.
		/// </summary>
		/// <param name="key">A string that contains the keyword of the entry to remove.</param>
		/// <returns>true if the keyword existed within the connection string and was removed; false
		/// if the keyword did not exist.</returns>
		public override bool Remove(string key)
		{
			if (UndocumentedProperties.Remove(regex.Replace(key, string.Empty).ToLowerInvariant()))
			{
				return true;
			}
			// Both stores must report the key for true. Because && short-circuits, the translator
			// is asked only when the base dictionary actually held the key.
			string displayName = PropertyManagerInternal.w(regex.Replace(key, string.Empty).ToLowerInvariant());
			key = string.IsNullOrEmpty(displayName) ? key : displayName;
			if (base.Remove(key) && PropertyManagerInternal.E(key))
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Determines whether the <see cref="SalesforceConnectionStringBuilder"/> contains a specific keyword.
		/// </summary>
		/// <param name="keyword">The key to locate within the <see cref="SalesforceConnectionStringBuilder"/>.</param>
		/// <returns>true if the <see cref="SalesforceConnectionStringBuilder"/> contains an entry with the specified keyword;
		/// otherwise, false.</returns> 
		public override bool ContainsKey(string keyword)
		{
			// The translator is asked first, and the base dictionary is checked only when the
			// translator does not report the key.
			if (PropertyManagerInternal.K(keyword))
			{
				return true;
			}
			return base.ContainsKey(keyword);
		}

		/// <summary>
		/// Finds which platform the translator is built for by reading the value of the first
		/// "EvdeFenApp" key in the raw string. The result is "odbc" when that key is absent or has
		/// no value. For example, in "User=a;EvdeFenApp=excel;Timeout=5", idx is 7 and the name is
		/// 11 characters long, so connString[18] is '='. The next ';' is at 24, so appKv is
		/// "EvdeFenApp=excel" and the result is "excel". The search is ordinal and case-sensitive,
		/// so "evdefenapp=excel" leaves the platform as "odbc".
		/// </summary>
		private static String GetPlatform(String connString)
		{
			String platform = "odbc";
			int idx = connString.IndexOf("EvdeFenApp");
			int len = "EvdeFenApp".Length;
			// The character right after the name must be ' ' or '=', so a longer key such as
			// "EvdeFenAppX=1" does not match. The idx + len bound keeps the index read inside the
			// string when the name ends the string.
			if (idx > -1 && idx + len < connString.Length && (connString[idx + len] == ' '
				|| connString[idx + len] == '='))
			{
				// The value runs up to the first ';' after the key, or to the end of the string
				// when no ';' follows.
				int last = connString.IndexOf(";", idx);
				string appKv = String.Empty;
				if (last > -1)
				{
					appKv = connString.Substring(idx, (last - idx));
				}
				else
				{
					appKv = connString.Substring(idx);
				}
				int eqIdx = appKv.IndexOf("=");
				// A value that is empty, as in "EvdeFenApp=;", falls back to "odbc". Everything
				// after the '=' is taken as is, so "EvdeFenApp = x" gives " x" with its leading
				// space.
				if (eqIdx > -1 && eqIdx + 1 < appKv.Length)
				{
					platform = appKv.Substring(eqIdx + 1);
				}
			}
			return platform;
		}

		/// <summary>
		/// The exception is returned rather than thrown, so callers write "throw
		/// InvalidKeyword(key)".
		/// </summary>
		private Exception InvalidKeyword(string keyword)
		{
			return new ArgumentException(MessageFormatter.G(@"Keyword not supported: '{0}'", new object[] { keyword }));
		}

		/// <summary>
		/// Writes the base dictionary under the key passed in, which every property setter passes
		/// as its display name. It then records the value under the whitespace-free lower-case
		/// name, so "Bulk API Version" becomes "bulkapiversion". A renamed display name changes
		/// both entries.
		/// </summary>
		private void SetValue(string key, object value)
		{
			// The base entry is a string produced by Convert.ToString with the current culture,
			// and null stays null.
			base[key] = value == null ? null : Convert.ToString(value);

			string canonicalKey = regex.Replace(key, string.Empty).ToLowerInvariant();
			UserInputProperties.B(canonicalKey, value);
		}

		/// <summary>
		/// Retrieves a value corresponding to the supplied key from this <see cref="SalesforceConnectionStringBuilder"/>.
		/// </summary>
		/// <param name="key">The key of the item to retrieve.</param>
		/// <param name="value">The value corresponding to the key.</param>
		/// <returns>true if <paramref name="key"/> was found within the connection string,
		/// otherwise false.</returns>
		/// <exception cref="ArgumentNullException">
		/// The <paramref name="key"/> is a null reference
		/// (<see langword="Nothing"/> in Visual Basic).
		/// </exception>
		public override bool TryGetValue(string key, out object value)
		{
			// Lookups ignore whitespace and case: "Auth Scheme", "authscheme" and "AUTH SCHEME"
			// all become "authscheme". A null key throws ArgumentNullException from Regex.Replace.
			key = regex.Replace(key, string.Empty).ToLowerInvariant();
			value = null;
			// Documented keys are checked first, so a documented name is never treated as a hidden
			// option.
			if (PropertyManagerInternal.j(key, out value))
			{
				return true;
			}
			else if (ProviderUndocumentedPropertyList.Contains(key))
			{
				if (UndocumentedProperties.ContainsKey(key))
				{
					value = UndocumentedProperties[key];
				}
				else
				{
					value = null;
				}
				return true;
			}
			else if (key.StartsWith("_persist_"))
			{
				value = UndocumentedProperties.ContainsKey(key) ? UndocumentedProperties[key] : null;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Created on first use, and set back to null by Clear. Keys are normalised lower-case
		/// names and values are strings.
		/// </summary>
		internal Dictionary<string, string> UndocumentedProperties
		{
			get 
			{
				if (_undocumentedProperties == null)
					_undocumentedProperties = new Dictionary<string, string>();
				return _undocumentedProperties; 
			}
		}

		private SalesforceConnector.PropertyCollection _userInputProperties;
		/// <summary>
		/// Created on first use and reset by Clear. It receives each value that SetValue stores,
		/// under its canonical key.
		/// </summary>
		internal SalesforceConnector.PropertyCollection UserInputProperties
		{
			get 
			{ 
				if (_userInputProperties == null)
					_userInputProperties = new SalesforceConnector.PropertyCollection();
				return _userInputProperties; 
			}
		}

		private List<string> _providerUndocumentedPropertyList;
		/// <summary>
		/// Built once per instance from the fixed list. Only names in this list, plus the
		/// "_persist_" prefix, are accepted outside the documented properties.
		/// </summary>
		private List<string> ProviderUndocumentedPropertyList 
		{
			get 
			{
				if (_providerUndocumentedPropertyList == null)
					_providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
				return _providerUndocumentedPropertyList; 
			}
		}

		/// <summary>
		/// Every entry must already be lower case and contain no spaces, because keys are
		/// normalised that way before they are looked up here.
		/// </summary>
		private static List<string> GetDefaultUndocumentedPropertyList()
		{
			List<string> undocumentedPropertyList = new List<string>(new string[] {
					"accesstoken",
					"aggregatecompoundfields",
					"aggregatecompoundfieldsformat",
					"allownormalizebitasbool",
					"allowreadonlycolumnsinupdate",
					"alwaysconvertcurrency",
					"alwaysnullable",
					"appendzerosuffixtodecimal",
					"batchsize",
					"booleanasbit",
					"booleancolumnsize",
					"bulkapicontenttype",
					"bulkpagesize",
					"cachecommandtimeout",
					"cachedbhaspoolingenabled",
					"cacheoptions",
					"cacheschema",
					"cachestatusconnection",
					"cachestatusprovider",
					"cachetransactionsize",
					"calloptionsclient",
					"charset",
					"checkpromptmode",
					"chunksize",
					"class",
					"clientculture",
					"connecttimeout",
					"contentbidiformatstr",
					"convertdatetimetogmt",
					"culture",
					"currencyfieldsasdouble",
					"customizeddefaultcatalogname",
					"customizeddefaultschemaname",
					"customizedlog",
					"database",
					"datestringformat",
					"datetimestringformat",
					"dbampbooleansasstrings",
					"dbampnumbersasdecimals",
					"dbtable",
					"defaultbinarysize",
					"defaultcolumnsize",
					"defaultdecimalprecision",
					"defaultdecimalscale",
					"defaultlongvarcharcolumnsize",
					"defaulttimestampscale",
					"disableisdbgenerated",
					"disabletelemetry",
					"driver",
					"driverconfigonly",
					"emptydatevalue",
					"emptyvaluebehavior",
					"enabledscripttypes",
					"enableexecspschemaonlyquery",
					"enableloosecriteriaevaluation",
					"enablemultipesyncs",
					"enableorderapi",
					"enablepkchunking",
					"enablepowerbicriteriamodifier",
					"encalgo",
					"enciv",
					"enckey",
					"enckeylen",
					"excludeembeddedschemas",
					"executestoredprocforschema",
					"exposenonqueryable",
					"fetchsize",
					"getlabelonly",
					"hideconnectionstringinlog",
					"hidecustomerdatainexceptions",
					"hideproperties",
					"identifierquotestring",
					"ignoretypeerrors",
					"ignoretypes",
					"includebinaryfieldvalues",
					"includesynonyms",
					"invariantdecimalstring",
					"jar",
					"javatruststorepassword",
					"javatruststorepath",
					"javatruststoreprovider",
					"javatruststoretype",
					"jdbcdriverclassname",
					"jdbcurl",
					"logprefix",
					"maxbinarysize",
					"maxformulaprecision",
					"maxkeycolumnsize",
					"maxprecision",
					"maxthreads",
					"metadatabidiformatstr",
					"metadataoverride",
					"metadatasources",
					"minimumdatetime",
					"oauthencryptkey",
					"oauthrefreshcontext",
					"odadriverclass",
					"odajndiname",
					"odapassword",
					"odapropertyconfigid",
					"odaurl",
					"odauser",
					"oemkey",
					"pagesize",
					"phantomtables",
					"pli",
					"precisionoverride",
					"preferreddateformats",
					"preferredtimeformats",
					"preloaddatalocation",
					"prompt",
					"providerpermissions",
					"pwd",
					"query",
					"querycache",
					"remarksreporting",
					"replaceinvaliddateswithnull",
					"replaceinvalidtypeswithnull",
					"replaceinvalidvalueswithnull",
					"replicateignoredeletederrors",
					"replicateinterval",
					"replicatestartdate",
					"reportbinarytype",
					"reportmetadataexceptions",
					"returncatalog",
					"returnschema",
					"returnviewsastables",
					"scaleoverride",
					"schemacacheduration",
					"scope",
					"selectmethod",
					"serialization.format",
					"setbigstringtryclob",
					"sortcolumnsnatural",
					"sqldbmsname",
					"sslcert",
					"ssotokenurl",
					"stripcustomsuffix",
					"supportaccesslinkedmode",
					"supportenhancedsql",
					"supportnativedatatype",
					"supportscatalogsintabledefinitions",
					"supportsschemasintabledefinitions",
					"temporarydirectory",
					"testpooledconnection",
					"throwskeynotfound",
					"timestringformat",
					"tokenstorecontext",
					"transactionasbatch",
					"uid",
					"url",
					"usecacheinaccesslinkedmode",
					"usecolumnlabelascolumnname",
					"useinternalsecurityapi",
					"useplatformsslvalidator",
					"useragent",
					"username",
					"userviewsschemaname",
					"validatestoredprocedureparameters",
					"webservertimeout"
				});
			return undocumentedPropertyList;
		}

		/// <summary>
		/// Uses the same key normalisation as TryGetValue. It returns false for any key that is
		/// neither documented nor hidden, and the indexer turns that into ArgumentException.
		/// </summary>
		private bool TrySetValue(string key, object value)
		{
			key = regex.Replace(key, string.Empty).ToLowerInvariant();
			if (PropertyManagerInternal.E(key, value))
			{
				// The key is mapped to another form before it is stored. When DataUtils.sg rejects
				// the mapped key, nothing further is stored and false is returned.
				string pKey = PropertyManagerInternal.w(key);
				if (DataUtils.sg(pKey))
				{
					return false;
				}
				else
				{
					SetValue(pKey, value);
					return true;
				}
			}
			else if (ProviderUndocumentedPropertyList.Contains(key) || key.StartsWith("_persist_"))
			{
				if (UndocumentedProperties.ContainsKey(key))
				{
					UndocumentedProperties[key] = Convert.ToString(value);
				}
				else
				{
					UndocumentedProperties.Add(key, Convert.ToString(value));
				}
				return true;
			}
			return false;
		}
	}
}

#pragma warning restore 1591
