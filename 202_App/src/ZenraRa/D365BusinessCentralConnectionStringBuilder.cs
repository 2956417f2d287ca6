using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Text.RegularExpressions;
using System.Collections.ObjectModel;
using System.Security.Permissions;
using System.Diagnostics;
using System.Globalization;
using System.Security.Principal;
using System.Security;
using System.Runtime.InteropServices;
using System.Transactions;
using System.Threading;
using ZenraRa;
using App.Interop;

namespace ZenraRa 
 {
	/// <summary>
	/// DefaultProperty makes AuthScheme the property a designer selects by default, and the
	/// class-level TypeConverter is the converter a designer uses for the builder as a whole.
	/// </summary>
	[
	DefaultProperty("AuthScheme"), 
	TypeConverter(typeof(D365BusinessCentralConnectionStringBuilderPropertySorter))
	]
	public class D365BusinessCentralConnectionStringBuilder : DbConnectionStringBuilder
	{
		/// <summary>
		/// Backs every typed property. PropertyManagerInternal builds it on first use with a null
		/// argument, and every non-empty ConnectionString assignment replaces it, so a reference
		/// obtained before such an assignment no longer reflects the builder.
		/// </summary>
		private PropertyManager _platPropertyManager = null;
		/// <summary>
		/// Holds values for keywords without a typed property (the fixed extra list and "_persist_"
		/// keys) as strings under their normalized lowercase key; Clear sets it to null and it is
		/// rebuilt on demand.
		/// </summary>
		private Dictionary<string, string> _undocumentedProperties = null;
		/// <summary>
		/// Receives every value written through SetValue, keyed by normalized name; Clear drops it,
		/// so only values set after the last clear are passed to a new store.
		/// </summary>
		private UserInputStore _userInputProperties = null; 
		/// <summary>
		/// Per-instance copy of the extra keyword list, filled on first use by
		/// ProviderUndocumentedPropertyList.
		/// </summary>
		private List<string> _providerUndocumentedPropertyList = null;
		/// <summary>
		/// Matches any run of whitespace. Every keyword lookup replaces these runs with nothing
		/// before lowercasing, so "Cache Tolerance", "CacheTolerance" and "cache tolerance" all
		/// become "cachetolerance".
		/// </summary>
		private static Regex regex = new Regex(@"\s+");
		/// <summary>
		/// Chains to the string constructor with an empty string, which takes the setter's empty
		/// branch and starts from a cleared builder.
		/// </summary>
		public D365BusinessCentralConnectionStringBuilder() : this("")
		{}

		/// <summary>
		/// Cached on the first read of Keys and never rebuilt, even when a later connection string
		/// swaps in a PropertyManager built for another platform.
		/// </summary>
		private System.Collections.ObjectModel.ReadOnlyCollection<string> _validKeyWords = null;
		private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;

			
		/// <summary>
		/// Field initializers, including those written below the parameterless constructor, run
		/// before this body, so the assignment already sees the comparer and the null caches.
		/// </summary>
		public D365BusinessCentralConnectionStringBuilder(string connString)
		{
			// Goes through this class's ConnectionString setter rather than the base one, so
			// platform detection and re-composition also happen at construction.
			ConnectionString = connString;
		}

		/// <summary>
		/// Browsable(false) keeps this accessor out of property grids; only the connection settings
		/// below are shown.
		/// </summary>
		[Browsable(false)] 
		internal PropertyManager PropertyManagerInternal
		{
			get
			{
				// The first access creates the instance through PropertyManager.m with a null
				// argument; only the ConnectionString setter passes a detected platform to m.
				if(_platPropertyManager == null)
				{
					_platPropertyManager = PropertyManager.m(null);
				}
				return _platPropertyManager;
			}
		}
		
		/// <summary>
		/// Reading builds a new string from the current state each time; writing re-parses and
		/// re-composes the text before handing it to the base class.
		/// </summary>
		public new string ConnectionString
		{
			get
			{
				XmlDataProvider.ConnectionStringComposer builder = new XmlDataProvider.ConnectionStringComposer();
				
				// Only keywords in the list that PropertyManagerInternal.o returned are considered
				// here; the extra keywords are appended by the second loop.
				foreach(string cur_key in Keys)
				{
					string curkey = cur_key.ToLowerInvariant();
					object defaultKeyVal;
					// A key is written only when ShouldSerialize accepts it and TryGetValue
					// resolves it; the out value is discarded and the indexer is read again, which
					// repeats the same lookup.
					if(ShouldSerialize(curkey) && TryGetValue(curkey, out defaultKeyVal))
					{
						// Non-null values are formatted with the invariant culture, so 16000 is
						// written as "16000" and true as "True" whatever the thread culture; null
						// is passed to the composer as null.
						builder.Append(curkey, this[curkey] == null ? null : Convert.ToString(this[curkey], System.Globalization.CultureInfo.InvariantCulture));
					}
				}
				// Walks the fixed list in its declared order rather than the dictionary, so only
				// listed extras are emitted and "_persist_" keys held in UndocumentedProperties
				// never appear in the result.
				foreach(string cur_key in ProviderUndocumentedPropertyList)
				{
					string curkey = cur_key.ToLowerInvariant();
					// A listed keyword is written only if a value was actually stored for it;
					// TryGetValue reports listed keywords as known even with a null value, but
					// that does not add them here.
					if(UndocumentedProperties.ContainsKey(curkey))
					{
						builder.Append(curkey, UndocumentedProperties[curkey]);
					}
				}
				return builder.GetConnectionString();
			}
			set
			{
				// Null and empty go straight to the base setter, which clears the builder through
				// the overridden Clear; the current PropertyManager is kept and has A called on it
				// rather than being replaced.
				if (string.IsNullOrEmpty(value))
				{
					base.ConnectionString = value;
				}
				else
				{
					// The platform has to be chosen before the base setter runs, because that
					// setter re-applies each pair through the overridden indexer and those writes
					// must reach the PropertyManager made for this platform. Without an
					// "EvdeFenApp" entry GetPlatform returns "odbc".
					_platPropertyManager = PropertyManager.m(GetPlatform(value));
					// The raw text is read pair by pair with the provider's reader and written
					// back through its composer, so the base class parses the composer's
					// rendering, not the caller's text.
					XmlDataProvider.ConnectionStringReader valueParser = new XmlDataProvider.ConnectionStringReader(value);
					XmlDataProvider.ConnectionStringComposer builder = new XmlDataProvider.ConnectionStringComposer();
					XmlDataProvider.ConnectionStringPair currVal;
					// GetNextPair returning null ends the loop; pairs are appended in the order
					// the reader returns them.
					while((currVal = valueParser.GetNextPair()) != null)
					{
						builder.Append(currVal.Left, currVal.Right);
					}
					// In DbConnectionStringBuilder this setter clears the builder and then assigns
					// each parsed pair through the indexer, so every keyword passes through
					// TrySetValue and an unrecognised one raises the InvalidKeyword exception.
					base.ConnectionString = builder.GetConnectionString();
				}
			}
		}
		
		/// <summary>
		/// Every typed property follows one pattern: the getter returns a PropertyManager member,
		/// and the setter writes that member first and then calls SetValue with the DisplayName
		/// text. Here the base dictionary gets "Access Key" and UserInputStore gets "accesskey".
		/// DefaultValue only informs designers and does not initialise the member.
		/// </summary>
		[Description("The access key used to authenticate to the Microsoft Dynamics 365 Business Central.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Authentication")]
		[DisplayName("Access Key")]
		public string AccessKey 
		{
			get
			{
				return PropertyManagerInternal.v;
			}
 			set
			{
				PropertyManagerInternal.v = value;
				SetValue("Access Key", value);
			}
		}
		
		/// <summary>
		/// CandidateValue lists the choices for the attached converter; this setter makes no check
		/// against that list and forwards any string to the PropertyManager as given.
		/// </summary>
		[Category("Authentication")]
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(D365BusinessCentralConnectionStringBuilderConverter))]
		[Description("Whether to use OAuth Authentication or Access Key Authentication when connecting to Business Central.")]
		[DefaultValue("AzureAD")]
		[DisplayName("Auth Scheme")]
		[CandidateValue("AccessKey,AzureAD,AzureServicePrincipal,AzureServicePrincipalCert,AzureMSI,NTLM,Negotiate")]
		public string AuthScheme 
		{
			get
			{
				return PropertyManagerInternal.k;
			}
 			set
			{
				PropertyManagerInternal.k = value;
				SetValue("Auth Scheme", value);
			}
		}
		
		/// <summary>
		/// Bool properties reach the base dictionary through Convert.ToString, so true is stored
		/// there as "True".
		/// </summary>
		[DefaultValue(false)]
		[DisplayName("Auto Cache")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Caching")]
		[Description("Specifies whether the content of tables targeted by SELECT queries is automatically cached to the specified cache database.")]
		public bool AutoCache 
		{
			get
			{
				return PropertyManagerInternal.w;
			}
 			set
			{
				PropertyManagerInternal.w = value;
				SetValue("Auto Cache", value);
			}
		}
		
		[Category("Azure Authentication")]
		[DisplayName("Azure Environment")]
		[Description("Specifies the Azure network environment to which you will connect. Must be the same network to which your Azure account was added.")]
		[DefaultValue("GLOBAL")]
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(D365BusinessCentralConnectionStringBuilderConverter))]
		[CandidateValue("GLOBAL,CHINA,USGOVT,USGOVTDOD")]
		public string AzureEnvironment 
		{
			get
			{
				return PropertyManagerInternal.d;
			}
 			set
			{
				PropertyManagerInternal.d = value;
				SetValue("Azure Environment", value);
			}
		}
		
		[Category("Azure Authentication")]
		[MyBrowsable]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Azure Tenant")]
		[Description("Identifies the Microsoft Dynamics 365 Business Central tenant being used to access data, either by name (for example, contoso.omnicrosoft.com) or ID. (Conditional).")]
		public string AzureTenant 
		{
			get
			{
				return PropertyManagerInternal.c;
			}
 			set
			{
				PropertyManagerInternal.c = value;
				SetValue("Azure Tenant", value);
			}
		}
		
		/// <summary>
		/// Int properties are stored in the base dictionary as text from Convert.ToString without a
		/// culture argument, unlike the ConnectionString getter, which formats with the invariant
		/// culture.
		/// </summary>
		[DisplayName("Batch Size")]
		[Description("Specifies the maximum number of rows included in each batch operation. Set to 0 to submit the entire batch as a single request.")]
		[Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(0)]
		public int BatchSize 
		{
			get
			{
				return PropertyManagerInternal.om;
			}
 			set
			{
				PropertyManagerInternal.om = value;
				SetValue("Batch Size", value);
			}
		}
		
		[Description("Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .")]
		[Category("Schema")]
		[DisplayName("Browsable Schemas")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string BrowsableSchemas 
		{
			get
			{
				return PropertyManagerInternal.s;
			}
 			set
			{
				PropertyManagerInternal.s = value;
				SetValue("Browsable Schemas", value);
			}
		}
		
		[Category("Caching")]
		[DisplayName("Cache Connection")]
		[Description("The connection string for the specified cache database.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string CacheConnection 
		{
			get
			{
				return PropertyManagerInternal.t;
			}
 			set
			{
				PropertyManagerInternal.t = value;
				SetValue("Cache Connection", value);
			}
		}
		
		[DisplayName("Cache Driver")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Caching")]
		[Description("The driver class of a JDBC driver. The specified driver is used to connect to the target database for all caching operations.")]
		[DefaultValue("")]
		public string CacheDriver 
		{
			get
			{
				return PropertyManagerInternal.h;
			}
 			set
			{
				PropertyManagerInternal.h = value;
				SetValue("Cache Driver", value);
			}
		}
		
		/// <summary>
		/// The default holds an environment-variable token; this class passes the text on as
		/// written and does not expand it. The Editor attribute gives designers a folder picker.
		/// </summary>
		[DefaultValue("%APPDATA%\\EvdeFen\\D365BusinessCentral Data Provider")]
		[Category("Caching")]
		[Editor(typeof(ZenraRa.FolderSelector), typeof(System.Drawing.Design.UITypeEditor))]
		[Description("Specifies the path to the cache when caching to a file.")]
		[DisplayName("Cache Location")]
		[RefreshProperties(RefreshProperties.All)]
		public string CacheLocation 
		{
			get
			{
				return PropertyManagerInternal.oq;
			}
 			set
			{
				PropertyManagerInternal.oq = value;
				SetValue("Cache Location", value);
			}
		}
		
		[RefreshProperties(RefreshProperties.All)]
		[Category("Caching")]
		[DisplayName("Cache Metadata")]
		[DefaultValue(false)]
		[Description("Determines whether the provider caches table metadata to a file-based cache database.")]
		public bool CacheMetadata 
		{
			get
			{
				return PropertyManagerInternal.C;
			}
 			set
			{
				PropertyManagerInternal.C = value;
				SetValue("Cache Metadata", value);
			}
		}
		
		[DisplayName("Cache Provider")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Caching")]
		[DefaultValue("")]
		[Description("The namespace of an ADO.NET provider. The specified provider is used as the target database for all caching operations.")]
		public string CacheProvider 
		{
			get
			{
				return PropertyManagerInternal.I;
			}
 			set
			{
				PropertyManagerInternal.I = value;
				SetValue("Cache Provider", value);
			}
		}
		
		[DisplayName("Cache Tolerance")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(600)]
		[Description("The tolerance, in seconds, for stale data in the specified cache database.")]
		[Category("Caching")]
		public int CacheTolerance 
		{
			get
			{
				return PropertyManagerInternal.J;
			}
 			set
			{
				PropertyManagerInternal.J = value;
				SetValue("Cache Tolerance", value);
			}
		}
		
		[DefaultValue("")]
		[Description("The URL users return to after authenticating to Microsoft Dynamics 365 Business Central via OAuth.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("OAuth")]
		[DisplayName("Callback URL")]
		public string CallbackURL 
		{
			get
			{
				return PropertyManagerInternal.n;
			}
 			set
			{
				PropertyManagerInternal.n = value;
				SetValue("Callback URL", value);
			}
		}
		
		[Category("Authentication")]
		[DisplayName("Company")]
		[RefreshProperties(RefreshProperties.All)]
		[MyBrowsable]
		[Description("The name of the Microsoft Dynamics 365 Business Central company.")]
		[DefaultValue("")]
		public string Company 
		{
			get
			{
				return PropertyManagerInternal.U;
			}
 			set
			{
				PropertyManagerInternal.U = value;
				SetValue("Company", value);
			}
		}
		
		[RefreshProperties(RefreshProperties.All)]
		[Description("This property is used for the Oracle Database Gateway for ODBC.")]
		[DefaultValue("")]
		[Category("")]
		[DisplayName("Default Domain")]
		public string DefaultDomain 
		{
			get
			{
				return PropertyManagerInternal.ox;
			}
 			set
			{
				PropertyManagerInternal.ox = value;
				SetValue("Default Domain", value);
			}
		}
		
		[DisplayName("Enable Atomic Batch Operations")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue(false)]
		[Description("Specifies whether or not batch Create, Update, and Delete (CUD) operations execute independently (if one request fails, the others in the batch continue to execute) or atomically (if one request fails, the whole batch operation fails).")]
		public bool EnableAtomicBatchOperations 
		{
			get
			{
				return PropertyManagerInternal.Y;
			}
 			set
			{
				PropertyManagerInternal.Y = value;
				SetValue("Enable Atomic Batch Operations", value);
			}
		}
		
		[Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("Whether to detect the foreign keys in ODBC.")]
		[DisplayName("Enable Foreign Key Detection")]
		[DefaultValue(false)]
		public bool EnableForeignKeyDetection 
		{
			get
			{
				return PropertyManagerInternal.g;
			}
 			set
			{
				PropertyManagerInternal.g = value;
				SetValue("Enable Foreign Key Detection", value);
			}
		}
		
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(D365BusinessCentralConnectionStringBuilderConverter))]
		[CandidateValue("CSProduction,CSTesting,WSProduction,WSTesting")]
		[DisplayName("Endpoint Type")]
		[Description("The type of endpoint the OrganizationUrl should resolve to.")]
		[DefaultValue("CSProduction")]
		[Category("")]
		public string EndpointType 
		{
			get
			{
				return PropertyManagerInternal.q;
			}
 			set
			{
				PropertyManagerInternal.q = value;
				SetValue("Endpoint Type", value);
			}
		}
		
		/// <summary>
		/// PasswordPropertyText only masks the value in a property grid; the setter still passes
		/// the same text to the PropertyManager, the base dictionary and UserInputStore like any
		/// other string.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[PasswordPropertyText(true)]
		[DisplayName("Firewall Password")]
		[DefaultValue("")]
		[Category("Firewall")]
		[Description("Specifies the password of the user account authenticating to a proxy-based firewall.")]
		public string FirewallPassword 
		{
			get
			{
				return PropertyManagerInternal.y;
			}
 			set
			{
				PropertyManagerInternal.y = value;
				SetValue("Firewall Password", value);
			}
		}
		
		[Description("Specifies the TCP port to be used for a proxy-based firewall.")]
		[DefaultValue(0)]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Firewall Port")]
		[Category("Firewall")]
		public int FirewallPort 
		{
			get
			{
				return PropertyManagerInternal.oy;
			}
 			set
			{
				PropertyManagerInternal.oy = value;
				SetValue("Firewall Port", value);
			}
		}
		
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Category("Firewall")]
		[DisplayName("Firewall Server")]
		[Description("Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources.")]
		public string FirewallServer 
		{
			get
			{
				return PropertyManagerInternal.px;
			}
 			set
			{
				PropertyManagerInternal.px = value;
				SetValue("Firewall Server", value);
			}
		}
		
		[Category("Firewall")]
		[CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
		[Description("Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall.")]
		[DisplayName("Firewall Type")]
		[DefaultValue("NONE")]
		[TypeConverter(typeof(D365BusinessCentralConnectionStringBuilderConverter))]
		[RefreshProperties(RefreshProperties.All)]
		public string FirewallType 
		{
			get
			{
				return PropertyManagerInternal.qe;
			}
 			set
			{
				PropertyManagerInternal.qe = value;
				SetValue("Firewall Type", value);
			}
		}
		
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Description("Identifies the user ID of the account authenticating to a proxy-based firewall.")]
		[DisplayName("Firewall User")]
		[Category("Firewall")]
		public string FirewallUser 
		{
			get
			{
				return PropertyManagerInternal.O;
			}
 			set
			{
				PropertyManagerInternal.O = value;
				SetValue("Firewall User", value);
			}
		}
		
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue(false)]
		[DisplayName("Include Dual Table")]
		[Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
		public bool IncludeDualTable 
		{
			get
			{
				return PropertyManagerInternal.qw;
			}
 			set
			{
				PropertyManagerInternal.qw = value;
				SetValue("Include Dual Table", value);
			}
		}
		
		[Category("")]
		[Description("Specifies whether the column listing should include navigation properties.")]
		[DefaultValue(false)]
		[DisplayName("Include Navigation Properties")]
		[RefreshProperties(RefreshProperties.All)]
		public bool IncludeNavigationProperties 
		{
			get
			{
				return PropertyManagerInternal.S;
			}
 			set
			{
				PropertyManagerInternal.S = value;
				SetValue("Include Navigation Properties", value);
			}
		}
		
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(D365BusinessCentralConnectionStringBuilderConverter))]
		[CandidateValue("OFF,REFRESH,GETANDREFRESH")]
		[DisplayName("Initiate OAuth")]
		[DefaultValue("GETANDREFRESH")]
		[Description("Specifies the process for obtaining or refreshing the OAuth access token, which maintains user access while an authenticated, authorized user is working.")]
		[Category("OAuth")]
		public string InitiateOAuth 
		{
			get
			{
				return PropertyManagerInternal.R;
			}
 			set
			{
				PropertyManagerInternal.R = value;
				SetValue("Initiate OAuth", value);
			}
		}
		
		[RefreshProperties(RefreshProperties.All)]
		[Description("The Kerberos Key Distribution Center (KDC) service used to authenticate the user.")]
		[DefaultValue("")]
		[DisplayName("Kerberos KDC")]
		[Category("Kerberos")]
		public string KerberosKDC 
		{
			get
			{
				return PropertyManagerInternal.B;
			}
 			set
			{
				PropertyManagerInternal.B = value;
				SetValue("Kerberos KDC", value);
			}
		}
		
		[Description("The Keytab file containing your pairs of Kerberos principals and encrypted keys.")]
		[Category("Kerberos")]
		[DisplayName("Kerberos Keytab File")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string KerberosKeytabFile 
		{
			get
			{
				return PropertyManagerInternal.L;
			}
 			set
			{
				PropertyManagerInternal.L = value;
				SetValue("Kerberos Keytab File", value);
			}
		}
		
		[DisplayName("Kerberos Realm")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Description("The Kerberos Realm used to authenticate the user.")]
		[Category("Kerberos")]
		public string KerberosRealm 
		{
			get
			{
				return PropertyManagerInternal.j;
			}
 			set
			{
				PropertyManagerInternal.j = value;
				SetValue("Kerberos Realm", value);
			}
		}
		
		[Description("The Kerberos KDC of the service.")]
		[DisplayName("Kerberos Service KDC")]
		[Category("Kerberos")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string KerberosServiceKDC 
		{
			get
			{
				return PropertyManagerInternal.qx;
			}
 			set
			{
				PropertyManagerInternal.qx = value;
				SetValue("Kerberos Service KDC", value);
			}
		}
		
		[Description("The Kerberos realm of the service.")]
		[Category("Kerberos")]
		[DisplayName("Kerberos Service Realm")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string KerberosServiceRealm 
		{
			get
			{
				return PropertyManagerInternal.wc;
			}
 			set
			{
				PropertyManagerInternal.wc = value;
				SetValue("Kerberos Service Realm", value);
			}
		}
		
		[DisplayName("Kerberos SPN")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The service principal name (SPN) for the Kerberos Domain Controller.")]
		[DefaultValue("")]
		[Category("Kerberos")]
		public string KerberosSPN 
		{
			get
			{
				return PropertyManagerInternal.f;
			}
 			set
			{
				PropertyManagerInternal.f = value;
				SetValue("Kerberos SPN", value);
			}
		}
		
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[DisplayName("Kerberos Ticket Cache")]
		[Description("The full file path to an MIT Kerberos credential cache file.")]
		[Category("Kerberos")]
		public string KerberosTicketCache 
		{
			get
			{
				return PropertyManagerInternal.wd;
			}
 			set
			{
				PropertyManagerInternal.wd = value;
				SetValue("Kerberos Ticket Cache", value);
			}
		}
		
		[Category("Kerberos")]
		[DisplayName("Kerberos User")]
		[DefaultValue("")]
		[Description("The principal name for the Kerberos Domain Controller. Used in the format host/user@realm.")]
		[RefreshProperties(RefreshProperties.All)]
		public string KerberosUser 
		{
			get
			{
				return PropertyManagerInternal.Z;
			}
 			set
			{
				PropertyManagerInternal.Z = value;
				SetValue("Kerberos User", value);
			}
		}
		
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[Description("The maximum length of a primary key column.")]
		[DefaultValue(255)]
		[DisplayName("Limit Key Size")]
		public int LimitKeySize 
		{
			get
			{
				return PropertyManagerInternal.wj;
			}
 			set
			{
				PropertyManagerInternal.wj = value;
				SetValue("Limit Key Size", value);
			}
		}
		
		[DefaultValue("%APPDATA%\\EvdeFen\\D365BusinessCentral Data Provider\\Schema")]
		[Editor(typeof(ZenraRa.FolderSelector), typeof(System.Drawing.Design.UITypeEditor))]
		[Description("Specifies the location of a directory containing schema files that define tables, views, and stored procedures. Depending on your service's requirements, this may be expressed as either an absolute path or a relative path.")]
		[Category("Schema")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Location")]
		public string Location 
		{
			get
			{
				return PropertyManagerInternal.kv;
			}
 			set
			{
				PropertyManagerInternal.kv = value;
				SetValue("Location", value);
			}
		}
		
		[DisplayName("Logfile")]
		[DefaultValue("")]
		[Category("Logging")]
		[RefreshProperties(RefreshProperties.All)]
		[Editor(typeof(ZenraRa.FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
		[Description("Specifes the file path to the log file where the provider records its activities, such as authentication, query execution, and connection details.")]
		public string Logfile 
		{
			get
			{
				return PropertyManagerInternal.kk;
			}
 			set
			{
				PropertyManagerInternal.kk = value;
				SetValue("Logfile", value);
			}
		}
		
		[DisplayName("Log Modules")]
		[DefaultValue("")]
		[Description("Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged.")]
		[Category("Logging")]
		[RefreshProperties(RefreshProperties.All)]
		public string LogModules 
		{
			get
			{
				return PropertyManagerInternal.kd;
			}
 			set
			{
				PropertyManagerInternal.kd = value;
				SetValue("Log Modules", value);
			}
		}
		
		[DisplayName("Map Bigint To Varchar")]
		[Category("")]
		[Description("This property controls whether or not the bigint type maps to SQL_VARCHAR instead of SQL_BIGINT. This property is false by default.")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool MapBigintToVarchar 
		{
			get
			{
				return PropertyManagerInternal.wq;
			}
 			set
			{
				PropertyManagerInternal.wq = value;
				SetValue("Map Bigint To Varchar", value);
			}
		}
		
		[DisplayName("Map To Int")]
		[Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. This property is false by default.")]
		[Category("")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool MapToInt 
		{
			get
			{
				return PropertyManagerInternal.F;
			}
 			set
			{
				PropertyManagerInternal.F = value;
				SetValue("Map To Int", value);
			}
		}
		
		/// <summary>
		/// Typed as string with a default of "-1", unlike the int-typed MaxRows and
		/// MaxLogFileCount, so this class does no numeric parsing and accepts any text.
		/// </summary>
		[Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
		[Category("")]
		[DisplayName("Map To Long Varchar")]
		[DefaultValue("-1")]
		[RefreshProperties(RefreshProperties.All)]
		public string MapToLongVarchar 
		{
			get
			{
				return PropertyManagerInternal.kc;
			}
 			set
			{
				PropertyManagerInternal.kc = value;
				SetValue("Map To Long Varchar", value);
			}
		}
		
		[Category("")]
		[Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. This property is set by default.")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Map To WVarchar")]
		[DefaultValue(true)]
		public bool MapToWVarchar 
		{
			get
			{
				return PropertyManagerInternal.T;
			}
 			set
			{
				PropertyManagerInternal.T = value;
				SetValue("Map To WVarchar", value);
			}
		}
		
		[Description("The maximum column size.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(16000)]
		[Category("")]
		[DisplayName("Maximum Column Size")]
		public int MaximumColumnSize 
		{
			get
			{
				return PropertyManagerInternal.wx;
			}
 			set
			{
				PropertyManagerInternal.wx = value;
				SetValue("Maximum Column Size", value);
			}
		}
		
		[Description("Specifies the maximum number of log files the provider retains. When the limit is reached, the oldest log file is deleted to make space for a new one.")]
		[Category("Logging")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Max Log File Count")]
		[DefaultValue(-1)]
		public int MaxLogFileCount 
		{
			get
			{
				return PropertyManagerInternal.xl;
			}
 			set
			{
				PropertyManagerInternal.xl = value;
				SetValue("Max Log File Count", value);
			}
		}
		
		[DisplayName("Max Log File Size")]
		[DefaultValue("100MB")]
		[Category("Logging")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("Specifies the maximum size of a single log file in bytes. For example, '10 MB'. When the file reaches the limit, the provider creates a new log file with the date and time appended to the name.")]
		public string MaxLogFileSize 
		{
			get
			{
				return PropertyManagerInternal.ks;
			}
 			set
			{
				PropertyManagerInternal.ks = value;
				SetValue("Max Log File Size", value);
			}
		}
		
		[Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("Specifies the maximum rows returned for queries without aggregation or GROUP BY.")]
		[DisplayName("Max Rows")]
		[DefaultValue(-1)]
		public int MaxRows 
		{
			get
			{
				return PropertyManagerInternal.xq;
			}
 			set
			{
				PropertyManagerInternal.xq = value;
				SetValue("Max Rows", value);
			}
		}
		
		[Description("Specifies the minimum size of an Edm.String column, expressed as a number of characters.  If the column size reported by Microsoft Dynamics 365 Business Central has a value lower than this value, the EvdeFen ADO.NET Provider for Microsoft Dynamics 365 Business Central overrides the service value with the one defined in the connection string.")]
		[Category("")]
		[DefaultValue(0)]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Minimum Column Size")]
		public int MinimumColumnSize 
		{
			get
			{
				return PropertyManagerInternal.yj;
			}
 			set
			{
				PropertyManagerInternal.yj = value;
				SetValue("Minimum Column Size", value);
			}
		}
		
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("OAuth Access Token")]
		[Description("A token received after authentication to the OAuth network, granting the user access.  The access token is used in place of the user's login ID and password, which stay on the server.")]
		[Category("OAuth")]
		public string OAuthAccessToken 
		{
			get
			{
				return PropertyManagerInternal.kt;
			}
 			set
			{
				PropertyManagerInternal.kt = value;
				SetValue("OAuth Access Token", value);
			}
		}
		
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("Specifies the client Id that was assigned the custom OAuth application was created. (Also known as the consumer key.) This ID registers the custom application with the OAuth authorization server.")]
		[DisplayName("OAuth Client Id")]
		[Category("OAuth")]
		public string OAuthClientId 
		{
			get
			{
				return PropertyManagerInternal.kh;
			}
 			set
			{
				PropertyManagerInternal.kh = value;
				SetValue("OAuth Client Id", value);
			}
		}
		
		[DefaultValue("")]
		[Description("Specifies the client secret that was assigned when the custom OAuth application was created. (Also known as the consumer secret ). This secret registers the custom application with the OAuth authorization server.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("OAuth")]
		[DisplayName("OAuth Client Secret")]
		public string OAuthClientSecret 
		{
			get
			{
				return PropertyManagerInternal.kX;
			}
 			set
			{
				PropertyManagerInternal.kX = value;
				SetValue("OAuth Client Secret", value);
			}
		}
		
		/// <summary>
		/// The getter copies the member into a local before returning it; the result is the same as
		/// a direct return.
		/// </summary>
		[DisplayName("OAuth Expires In")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("Specifies the duration in seconds, of an OAuth Access Token's lifetime. The token can be reissued to keep access alive as long as the user keeps working.")]
		[Category("OAuth")]
		public string OAuthExpiresIn 
		{
			get
			{
				string value = PropertyManagerInternal.kI;
				return value;
			}
 			set
			{
				PropertyManagerInternal.kI = value;
				SetValue("OAuth Expires In", value);
			}
		}
		
		[DisplayName("OAuth JWT Cert")]
		[DefaultValue("")]
		[Category("JWT OAuth")]
		[Description("The JWT Certificate store.")]
		[Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[RefreshProperties(RefreshProperties.All)]
		public string OAuthJWTCert 
		{
			get
			{
				return PropertyManagerInternal.kn;
			}
 			set
			{
				PropertyManagerInternal.kn = value;
				SetValue("OAuth JWT Cert", value);
			}
		}
		
		[DisplayName("OAuth JWT Cert Password")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The password for the OAuth JWT certificate used to access a certificate store that requires a password. If the certificate store does not require a password, leave this property blank.")]
		[PasswordPropertyText(true)]
		[DefaultValue("")]
		[Category("JWT OAuth")]
		public string OAuthJWTCertPassword 
		{
			get
			{
				return PropertyManagerInternal.kU;
			}
 			set
			{
				PropertyManagerInternal.kU = value;
				SetValue("OAuth JWT Cert Password", value);
			}
		}
		
		[DisplayName("OAuth JWT Cert Subject")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("JWT OAuth")]
		[DefaultValue("*")]
		[Description("The subject of the OAuth JWT certificate used to locate a matching certificate in the store. Supports partial matches and the wildcard '*' to select the first certificate.")]
		public string OAuthJWTCertSubject 
		{
			get
			{
				return PropertyManagerInternal.kA;
			}
 			set
			{
				PropertyManagerInternal.kA = value;
				SetValue("OAuth JWT Cert Subject", value);
			}
		}
		
		[CandidateValue("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB,BCFKSFILE,BCFKSBLOB")]
		[DefaultValue("USER")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("OAuth JWT Cert Type")]
		[TypeConverter(typeof(D365BusinessCentralConnectionStringBuilderConverter))]
		[Category("JWT OAuth")]
		[Description("The type of key store containing the JWT Certificate.")]
		public string OAuthJWTCertType 
		{
			get
			{
				return PropertyManagerInternal.kq;
			}
 			set
			{
				PropertyManagerInternal.kq = value;
				SetValue("OAuth JWT Cert Type", value);
			}
		}
		
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("OAuth Refresh Token")]
		[Category("OAuth")]
		[DefaultValue("")]
		[Description("Gets and refreshes the currently-active OAuth Access Token.")]
		public string OAuthRefreshToken 
		{
			get
			{
				return PropertyManagerInternal.ky;
			}
 			set
			{
				PropertyManagerInternal.ky = value;
				SetValue("OAuth Refresh Token", value);
			}
		}
		
		/// <summary>
		/// The "%DSN%" token in the default is passed on unchanged by this class; the Editor
		/// attribute gives designers a file picker.
		/// </summary>
		[DefaultValue("registry://%DSN%")]
		[Description("Specifies the location of the settings file where OAuth values are saved. Storing OAuth settings in a central location avoids the need for users to enter OAuth connection properties manually each time they log in. It also enables credentials to be shared across connections or processes.")]
		[DisplayName("OAuth Settings Location")]
		[RefreshProperties(RefreshProperties.All)]
		[Editor(typeof(ZenraRa.FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
		[Category("OAuth")]
		public string OAuthSettingsLocation 
		{
			get
			{
				return PropertyManagerInternal.km;
			}
 			set
			{
				PropertyManagerInternal.km = value;
				SetValue("OAuth Settings Location", value);
			}
		}
		
		[DisplayName("OAuth Token Timestamp")]
		[DefaultValue("")]
		[Description("Displays a Unix epoch timestamp in milliseconds that shows how long ago the current Access Token was created.")]
		[Category("OAuth")]
		[RefreshProperties(RefreshProperties.All)]
		public string OAuthTokenTimestamp 
		{
			get
			{
				return PropertyManagerInternal.kw;
			}
 			set
			{
				PropertyManagerInternal.kw = value;
				SetValue("OAuth Token Timestamp", value);
			}
		}
		
		[DefaultValue("")]
		[Category("OAuth")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("Specifies a verifier code returned from the OAuthAuthorizationURL . Used when authenticating to OAuth on a headless server, where a browser can't be launched. Requires both OAuthSettingsLocation and OAuthVerifier to be set.")]
		[DisplayName("OAuth Verifier")]
		public string OAuthVerifier 
		{
			get
			{
				return PropertyManagerInternal.kO;
			}
 			set
			{
				PropertyManagerInternal.kO = value;
				SetValue("OAuth Verifier", value);
			}
		}
		
		[DefaultValue(false)]
		[Category("Caching")]
		[DisplayName("Offline")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("Get the data from the specified cache database instead of live Microsoft Dynamics 365 Business Central data.")]
		public bool Offline 
		{
			get
			{
				return PropertyManagerInternal.i;
			}
 			set
			{
				PropertyManagerInternal.i = value;
				SetValue("Offline", value);
			}
		}
		
		[Category("Authentication")]
		[RefreshProperties(RefreshProperties.All)]
		[MyBrowsable]
		[Description("The URL to your Dynamics 365 organization, sometimes referred to as the resource.")]
		[DisplayName("Organization URL")]
		[DefaultValue("")]
		public string OrganizationURL 
		{
			get
			{
				return PropertyManagerInternal.kR;
			}
 			set
			{
				PropertyManagerInternal.kR = value;
				SetValue("Organization URL", value);
			}
		}
		
		/// <summary>
		/// Holds the whole list as one string; this class does not split it, so its entries never
		/// pass through TrySetValue or UndocumentedProperties.
		/// </summary>
		[Description("Specifies additional hidden properties for specific use cases. These are not required for typical provider functionality. Use a semicolon-separated list to define multiple properties.")]
		[DefaultValue("")]
		[DisplayName("Other")]
		[Category("")]
		[RefreshProperties(RefreshProperties.All)]
		public string Other 
		{
			get
			{
				return PropertyManagerInternal.kB;
			}
 			set
			{
				PropertyManagerInternal.kB = value;
				SetValue("Other", value);
			}
		}
		
		[Description("Specifies the maximum number of results to return from Microsoft Dynamics 365 Business Central, per page. This setting overrides the default page size set by the datasource, which is optimized for most use cases.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DisplayName("Pagesize")]
		[DefaultValue(5000)]
		public int Pagesize 
		{
			get
			{
				return PropertyManagerInternal.yo;
			}
 			set
			{
				PropertyManagerInternal.yo = value;
				SetValue("Pagesize", value);
			}
		}
		
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Authentication")]
		[PasswordPropertyText(true)]
		[DisplayName("Password")]
		[Description("Specifies the password of the authenticating user account.")]
		[MyBrowsable]
		public string Password 
		{
			get
			{
				return PropertyManagerInternal.kL;
			}
 			set
			{
				PropertyManagerInternal.kL = value;
				SetValue("Password", value);
			}
		}
		
		[DefaultValue("BASIC")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Proxy")]
		[CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
		[TypeConverter(typeof(D365BusinessCentralConnectionStringBuilderConverter))]
		[DisplayName("Proxy Auth Scheme")]
		[Description("Specifies the authentication method the provider uses when authenticating to the proxy server specified in the ProxyServer connection property.")]
		public string ProxyAuthScheme 
		{
			get
			{
				return PropertyManagerInternal.kj;
			}
 			set
			{
				PropertyManagerInternal.kj = value;
				SetValue("Proxy Auth Scheme", value);
			}
		}
		
		[Description("Specifies whether the provider checks your system proxy settings for existing proxy server configurations, rather than using a manually specified proxy server.")]
		[DisplayName("Proxy Auto Detect")]
		[DefaultValue(true)]
		[Category("Proxy")]
		[RefreshProperties(RefreshProperties.All)]
		public bool ProxyAutoDetect 
		{
			get
			{
				return PropertyManagerInternal.zn;
			}
 			set
			{
				PropertyManagerInternal.zn = value;
				SetValue("Proxy Auto Detect", value);
			}
		}
		
		[Category("Proxy")]
		[DisplayName("Proxy Exceptions")]
		[Description("A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the proxy server set in the ProxyServer connection property.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string ProxyExceptions 
		{
			get
			{
				return PropertyManagerInternal.kg;
			}
 			set
			{
				PropertyManagerInternal.kg = value;
				SetValue("Proxy Exceptions", value);
			}
		}
		
		[DefaultValue("")]
		[Category("Proxy")]
		[Description("The password associated with the user specified in the ProxyUser connection property.")]
		[DisplayName("Proxy Password")]
		[RefreshProperties(RefreshProperties.All)]
		[PasswordPropertyText(true)]
		public string ProxyPassword 
		{
			get
			{
				return PropertyManagerInternal.ke;
			}
 			set
			{
				PropertyManagerInternal.ke = value;
				SetValue("Proxy Password", value);
			}
		}
		
		[Category("Proxy")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The TCP port on your specified proxy server (set in the ProxyServer connection property) that has been reserved for routing HTTP traffic to and from the client.")]
		[DisplayName("Proxy Port")]
		[DefaultValue(80)]
		public int ProxyPort 
		{
			get
			{
				return PropertyManagerInternal.N;
			}
 			set
			{
				PropertyManagerInternal.N = value;
				SetValue("Proxy Port", value);
			}
		}
		
		[Category("Proxy")]
		[Description("The hostname or IP address of the proxy server that you want to route HTTP traffic through.")]
		[DefaultValue("")]
		[DisplayName("Proxy Server")]
		[RefreshProperties(RefreshProperties.All)]
		public string ProxyServer 
		{
			get
			{
				return PropertyManagerInternal.kf;
			}
 			set
			{
				PropertyManagerInternal.kf = value;
				SetValue("Proxy Server", value);
			}
		}
		
		[DefaultValue("AUTO")]
		[Description("The SSL type to use when connecting to the proxy server specified in the ProxyServer connection property.")]
		[RefreshProperties(RefreshProperties.All)]
		[CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
		[DisplayName("Proxy SSL Type")]
		[Category("Proxy")]
		[TypeConverter(typeof(D365BusinessCentralConnectionStringBuilderConverter))]
		public string ProxySSLType 
		{
			get
			{
				return PropertyManagerInternal.kp;
			}
 			set
			{
				PropertyManagerInternal.kp = value;
				SetValue("Proxy SSL Type", value);
			}
		}
		
		[Category("Proxy")]
		[Description("The username of a user account registered with the proxy server specified in the ProxyServer connection property.")]
		[DisplayName("Proxy User")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string ProxyUser 
		{
			get
			{
				return PropertyManagerInternal.kZ;
			}
 			set
			{
				PropertyManagerInternal.kZ = value;
				SetValue("Proxy User", value);
			}
		}
		
		[RefreshProperties(RefreshProperties.All)]
		[Description("Specifies the pseudocolumns to expose as table columns. Use the format 'TableName=ColumnName;TableName=ColumnName'. The default is an empty string, which disables this property.")]
		[DefaultValue("")]
		[Category("")]
		[DisplayName("Pseudo Columns")]
		public string PseudoColumns 
		{
			get
			{
				return PropertyManagerInternal.dv;
			}
 			set
			{
				PropertyManagerInternal.dv = value;
				SetValue("Pseudo Columns", value);
			}
		}
		
		[Category("")]
		[Description("Toggles read-only access to Microsoft Dynamics 365 Business Central from the provider.")]
		[DefaultValue(false)]
		[DisplayName("Readonly")]
		[RefreshProperties(RefreshProperties.All)]
		public bool Readonly 
		{
			get
			{
				return PropertyManagerInternal.E;
			}
 			set
			{
				PropertyManagerInternal.E = value;
				SetValue("Readonly", value);
			}
		}
		
		[Description("Specifies the runtime key for licensing the provider. If unset or invalid, the provider defaults to the standard licensing method. Use this property only in environments where the standard licensing method is unsupported or requires a runtime key.")]
		[Category("")]
		[DefaultValue("")]
		[DisplayName("RTK")]
		[RefreshProperties(RefreshProperties.All)]
		public string RTK 
		{
			get
			{
				string value = PropertyManagerInternal.dk;
				return value;
			}
 			set
			{
				PropertyManagerInternal.dk = value;
				SetValue("RTK", value);
			}
		}
		
		[Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[DefaultValue("")]
		[Category("SSL")]
		[Description("Specifies the certificate to be accepted from the server when connecting using TLS/SSL.")]
		[DisplayName("SSL Server Cert")]
		[RefreshProperties(RefreshProperties.All)]
		public string SSLServerCert 
		{
			get
			{
				return PropertyManagerInternal.dd;
			}
 			set
			{
				PropertyManagerInternal.dd = value;
				SetValue("SSL Server Cert", value);
			}
		}
		
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC .")]
		[Category("Schema")]
		[DisplayName("Tables")]
		public string Tables 
		{
			get
			{
				return PropertyManagerInternal.dc;
			}
 			set
			{
				PropertyManagerInternal.dc = value;
				SetValue("Tables", value);
			}
		}
		
		/// <summary>
		/// Stored as an int with no range check in this setter; 0 and negative values are passed
		/// through like any other.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(60)]
		[Category("")]
		[DisplayName("Timeout")]
		[Description("Specifies the maximum time, in seconds, that the provider waits for a server response before throwing a timeout error. The default is 60 seconds. Set to 0 to disable the timeout.")]
		public int Timeout 
		{
			get
			{
				return PropertyManagerInternal.aaa;
			}
 			set
			{
				PropertyManagerInternal.aaa = value;
				SetValue("Timeout", value);
			}
		}
		
		[Category("")]
		[Description("This property reports all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
		[DefaultValue(false)]
		[DisplayName("Upper Case Identifiers")]
		[RefreshProperties(RefreshProperties.All)]
		public bool UpperCaseIdentifiers 
		{
			get
			{
				return PropertyManagerInternal.aab;
			}
 			set
			{
				PropertyManagerInternal.aab = value;
				SetValue("Upper Case Identifiers", value);
			}
		}
		
		[Description("The username of the Dynamics 365 OnPremise account used to authenticate to the Microsoft Dynamics 365 Business Central server.")]
		[Category("Authentication")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("User")]
		[DefaultValue("")]
		public string User 
		{
			get
			{
				return PropertyManagerInternal.ds;
			}
 			set
			{
				PropertyManagerInternal.ds = value;
				SetValue("User", value);
			}
		}
		
		[Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("User Defined Views")]
		[Description("Specifies a filepath to a JSON configuration file defining custom views. The provider automatically detects and uses the views specified in this file.")]
		[DefaultValue("")]
		public string UserDefinedViews 
		{
			get
			{
				return PropertyManagerInternal.dt;
			}
 			set
			{
				PropertyManagerInternal.dt = value;
				SetValue("User Defined Views", value);
			}
		}
		
		[Description("A boolean indicating if a sandbox is being used. Set this to true if you have a sandbox name other than simply 'sandbox'.")]
		[DefaultValue(false)]
		[Category("Authentication")]
		[DisplayName("Use Sandbox")]
		[RefreshProperties(RefreshProperties.All)]
		public bool UseSandbox 
		{
			get
			{
				return PropertyManagerInternal.l;
			}
 			set
			{
				PropertyManagerInternal.l = value;
				SetValue("Use Sandbox", value);
			}
		}
		
		[DisplayName("Use Simple Names")]
		[Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(false)]
		[Description("Boolean determining if simple names should be used for the schema, table and column names.")]
		public bool UseSimpleNames 
		{
			get
			{
				return PropertyManagerInternal.a;
			}
 			set
			{
				PropertyManagerInternal.a = value;
				SetValue("Use Simple Names", value);
			}
		}
		
		/// <summary>
		/// Kept as a string with default "1"; the range in the description is not enforced by this
		/// setter.
		/// </summary>
		[DisplayName("Verbosity")]
		[Description("Specifies the verbosity level of the log file, which controls the amount of detail logged. Supported values range from 1 to 5.")]
		[DefaultValue("1")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Logging")]
		public string Verbosity 
		{
			get
			{
				return PropertyManagerInternal.dh;
			}
 			set
			{
				PropertyManagerInternal.dh = value;
				SetValue("Verbosity", value);
			}
		}
		
		[DisplayName("Views")]
		[Category("Schema")]
		[Description("Optional setting that restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC .")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string Views 
		{
			get
			{
				return PropertyManagerInternal.dX;
			}
 			set
			{
				PropertyManagerInternal.dX = value;
				SetValue("Views", value);
			}
		}
		
		
		/// <summary>
		/// Both directions use the normalizing helpers, so "Access Key" and "accesskey" reach the
		/// same setting. A keyword that the PropertyManager, the extra list and the "_persist_"
		/// prefix all fail to match throws ArgumentException.
		/// </summary>
		public override object this[string key]
		{
			get
			{
				object value = null;
				if(TryGetValue(key, out value))
				{
					return value;
				}
				// InvalidKeyword only builds the exception; it is thrown here.
				throw InvalidKeyword(key);
			}
			set
			{
				if (!TrySetValue(key, value))
				{
					throw InvalidKeyword(key);
				}
			}
		}
		/// <summary>
		/// Resets the base dictionary, calls A on the current PropertyManager and nulls both side
		/// stores, which are rebuilt empty on next use. The cached Keys, the chosen platform
		/// instance and the extra keyword list survive a Clear.
		/// </summary>
		public override void Clear()
		{
			base.Clear();
			// Reading PropertyManagerInternal here creates a default instance through m if none
			// exists yet, before A is called.
			PropertyManagerInternal.A();
			_undocumentedProperties = null;
			_userInputProperties = null;
		}
		public override ICollection Keys
		{
			get
			{
				if(_validKeyWords == null)
				{
					// Reading Keys before any connection string is set creates the default
					// PropertyManager, because o is called through PropertyManagerInternal.
					List<string> keys = PropertyManagerInternal.o();
					// The list is copied into a read-only collection, so callers cannot change the
					// cached keywords.
					_validKeyWords = new System.Collections.ObjectModel.ReadOnlyCollection<string>(keys.ToArray());	
				}
				return _validKeyWords;
			}
		}	
		/// <summary>
		/// A hidden key is dropped from UndocumentedProperties first and gives true. For any other key:
		/// The settings object is asked to remove the key only when the base dictionary actually
		/// held it. True is returned only when both removals succeed.
		/// </summary>
		public override bool Remove(string key)
		{
			// Extra keywords are matched in normalized form, so "Connect Timeout" removes
			// "connecttimeout"; success returns at once without touching the base dictionary or
			// the PropertyManager.
			if (UndocumentedProperties.Remove(regex.Replace(key, string.Empty).ToLowerInvariant()))
			{
				return true;
			}
			// The result of p serves as the base-dictionary key, the same lookup TrySetValue uses
			// before SetValue; when p returns null or empty, the caller's original spelling is
			// used instead.
			string displayName = PropertyManagerInternal.p(regex.Replace(key, string.Empty).ToLowerInvariant());
			key = string.IsNullOrEmpty(displayName) ? key : displayName;
			if(base.Remove(key) && PropertyManagerInternal.u(key))
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// The raw keyword goes to r without whitespace stripping or lowercasing, unlike
		/// TryGetValue. Only when r returns false does the base dictionary decide, and
		/// UndocumentedProperties is never consulted here.
		/// </summary>
		public override bool ContainsKey(string keyword)
		{
			if(PropertyManagerInternal.r(keyword))
			{
				return true;
			}
			return base.ContainsKey(keyword);
		}

		/// <summary>
		/// Picks the platform name out of a raw connection string before it is parsed. The result
		/// is "odbc" unless a "EvdeFenApp" entry is found. For
		/// "User=x;EvdeFenApp=excel;Offline=true" the entry text is "EvdeFenApp=excel" and the
		/// platform becomes "excel".
		/// </summary>
		private static string GetPlatform(string connString)
		{
			// Starts at "odbc" so every failed match below leaves that value.
			string platform = "odbc";
			// IndexOf(string) is case-sensitive, uses the current culture and finds only the first
			// occurrence; if that one is not followed by a space or '=', later occurrences are not
			// tried.
			int idx = connString.IndexOf("EvdeFenApp");
			int lenn = "EvdeFenApp".Length;
			// The bound check keeps the next-character read inside the string, so an "EvdeFenApp"
			// at the very end is ignored rather than read past the end.
			if (idx > -1 && idx + lenn < connString.Length && (connString[idx+lenn] == ' ' || connString[idx+lenn] == '='))
			{
				// The entry ends at the first ';' after the match with no regard for quoting, so a
				// quoted value containing ';' is cut there.
				int idx2 = connString.IndexOf(";", idx);
				string val = String.Empty;
				if(idx2 > -1)
				{
					val = connString.Substring(idx, idx2 - idx);
				}
				else
				{
					// With no following ';', the entry runs to the end of the string.
					val = connString.Substring(idx);
				}
				// Everything after the first '=' is taken as is, with no trimming. "EvdeFenApp=
				// excel" yields " excel", and "EvdeFenApp =excel" still yields "excel". An entry
				// ending in '=' leaves the platform at "odbc".
				int idx3 = val.IndexOf("=");
				if(idx3 > -1 && idx3 + 1 < val.Length)
				{
					platform = val.Substring(idx3+1);
				}
			}
			return platform;
		}

		/// <summary>
		/// Builds but does not throw the exception; the indexer throws it with the offending
		/// keyword in the message.
		/// </summary>
		private Exception InvalidKeyword(string keyword)
		{
			return new ArgumentException(App.Items.MessageFormatter.n("Keyword not supported: '{0}'", new object[] { keyword }));
		}

		/// <summary>
		/// Typed setters and TrySetValue both end here, so the base dictionary and UserInputStore
		/// receive every value written through either route.
		/// </summary>
		private void SetValue(string key, object value)
		{
			// The base dictionary gets the key exactly as given, with its spaces, and non-null
			// values become text through Convert.ToString under the current culture; null is
			// passed to the base indexer as null.
			base[key] = value == null ? null : Convert.ToString(value);
			string normalizedKey = regex.Replace(key, string.Empty).ToLowerInvariant();
			// The raw, unconverted value goes to UserInputProperties.d under the normalized key;
			// "Max Log File Size", for example, arrives as "maxlogfilesize".
			UserInputProperties.d(normalizedKey, value);
		}
		/// <summary>
		/// Lookup order is the PropertyManager first, then the fixed extra list, then the
		/// "_persist_" prefix. A listed or prefixed keyword counts as found even with nothing
		/// stored, so "_persist_x" that was never set returns true with a null value.
		/// </summary>
		public override bool TryGetValue(string key, out object value)
		{
			key = regex.Replace(key, string.Empty).ToLowerInvariant();
			value = null;
			// X receives the normalized key, so "OAuth Client Id" arrives as "oauthclientid".
			if(PropertyManagerInternal.X(key, out value))
			{
				return true;
			}
			// List.Contains compares ordinally and case-sensitively, which matches only because
			// the key was lowercased above.
			if(ProviderUndocumentedPropertyList.Contains(key))
			{
				if(UndocumentedProperties.ContainsKey(key))
				{
					value = UndocumentedProperties[key];
				}
				else
				{
					value = null;
				}
				return true;
			}
			else if(key.StartsWith("_persist_"))
			{
				value = UndocumentedProperties.ContainsKey(key) ? UndocumentedProperties[key] : null;
				return true;
			}
			
			// Anything else is unknown; the indexer turns this false into an ArgumentException.
			return false;
		}
	
		/// <summary>
		/// Created empty on first access, so callers never see null, even right after Clear.
		/// </summary>
		internal Dictionary<string, string> UndocumentedProperties
		{
			get
			{
				if(_undocumentedProperties == null)
				{
					_undocumentedProperties = new Dictionary<string, string>();
				}
				return _undocumentedProperties;
			}
		}
		
		/// <summary>
		/// Follows the same lazy pattern; after Clear the next SetValue starts a new store.
		/// </summary>
		internal UserInputStore UserInputProperties
		{
			get
			{
				if(_userInputProperties == null)
				{
					_userInputProperties = new UserInputStore();
				}
				return _userInputProperties;
			}
		}

		/// <summary>
		/// Built once per builder from the default list; this class never adds to it or removes
		/// from it.
		/// </summary>
		private List<string> ProviderUndocumentedPropertyList
		{
			get
			{
				if(_providerUndocumentedPropertyList == null)
				{
					_providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
				}
				return _providerUndocumentedPropertyList;
			}
		}
		
		/// <summary>
		/// Returns a new list on each call, so no instance can alter another's copy. Entries are
		/// lowercase and contain no whitespace, which matches keys after normalization; the dot in
		/// "serialization.format" survives normalization, so it matches too.
		/// </summary>
		private static List<string> GetDefaultUndocumentedPropertyList()
		{
			return new List<string>(new String[]{
				"allownormalizebitasbool",
				"allowreadonlycolumnsinupdate",
				"appendzerosuffixtodecimal",
				"booleanasbit",
				"booleancolumnsize",
				"cachecommandtimeout",
				"cachedbhaspoolingenabled",
				"cacheoptions",
				"cacheschema",
				"cachestatusconnection",
				"cachestatusprovider",
				"cachetransactionsize",
				"charset",
				"checkpromptmode",
				"class",
				"clientculture",
				"connecttimeout",
				"contentbidiformatstr",
				"convertdatetimetogmt",
				"culture",
				"customizeddefaultcatalogname",
				"customizeddefaultschemaname",
				"customizedlog",
				"database",
				"datestringformat",
				"datetimestringformat",
				"dbtable",
				"defaultbinarysize",
				"defaultcolumnsize",
				"defaultdecimalprecision",
				"defaultdecimalscale",
				"defaultlongvarcharcolumnsize",
				"defaulttimestampscale",
				"disabletelemetry",
				"driver",
				"driverconfigonly",
				"emptydatevalue",
				"enabledscripttypes",
				"enableexecspschemaonlyquery",
				"enableloosecriteriaevaluation",
				"enablemultipesyncs",
				"enablepowerbicriteriamodifier",
				"encalgo",
				"enciv",
				"enckey",
				"enckeylen",
				"excludeembeddedschemas",
				"executestoredprocforschema",
				"fetchsize",
				"hideconnectionstringinlog",
				"hidecustomerdatainexceptions",
				"hideproperties",
				"identifierquotestring",
				"ignoretypeerrors",
				"ignoretypes",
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
				"maxkeycolumnsize",
				"maxprecision",
				"maxthreads",
				"metadatabidiformatstr",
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
				"pli",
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
				"reportmetadataexceptions",
				"returncatalog",
				"returnschema",
				"returnviewsastables",
				"schemacacheduration",
				"scope",
				"selectmethod",
				"serialization.format",
				"setbigstringtryclob",
				"sqldbmsname",
				"sslcert",
				"supportaccesslinkedmode",
				"supportenhancedsql",
				"supportnativedatatype",
				"supportscatalogsintabledefinitions",
				"supportsschemasintabledefinitions",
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
				"webservertimeout",
			});
		}
		
		/// <summary>
		/// Counterpart of TryGetValue for writes: the PropertyManager is tried first, then the
		/// extra list and the "_persist_" prefix; a false result makes the indexer throw.
		/// </summary>
		private bool TrySetValue(string key, object value)
		{
			key = regex.Replace(key, string.Empty).ToLowerInvariant();
			
			// When u returns true for the normalized key and value, p has to supply the
			// base-dictionary key, and an empty result makes the whole call report failure.
			if(PropertyManagerInternal.u(key, value))
			{
				string canonicalKey = PropertyManagerInternal.p(key);
				if(string.IsNullOrEmpty(canonicalKey))
				{
					return false;
				}
				// Mirrors the value into the base dictionary and UserInputStore just as a typed
				// property setter would.
				SetValue(canonicalKey, value);
				return true;
			}
			else if (ProviderUndocumentedPropertyList.Contains(key) || key.StartsWith("_persist_"))
			{
				// Either branch leaves one entry per key, so a second assignment replaces the
				// first and the last value wins.
				if(UndocumentedProperties.ContainsKey(key))
				{
					// Convert.ToString on a null object returns an empty string, so assigning null
					// stores "" rather than removing the entry.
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
