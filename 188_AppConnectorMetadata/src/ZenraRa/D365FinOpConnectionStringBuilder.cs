/*
 * Keeps connection options as typed properties and stores a text copy of each explicitly set
 * option in the base DbConnectionStringBuilder dictionary, so that reading ConnectionString emits
 * only the options that were set. Each property setter writes its private field and calls SetValue
 * with the spaced display name. The indexer, TryGetValue and TrySetValue strip whitespace and
 * lowercase the keyword, then route to those same properties, so any spacing or case reaches the
 * same option. Keywords without a property are accepted only if they are in the fixed undocumented
 * list or start with _persist_, and they live in a separate, lazily created dictionary. Clear
 * resets everything and Remove undoes one option, so the defaults written in Clear, in Remove and
 * in the DefaultValue attributes must stay in step.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing.Design;
using System.Text.RegularExpressions;
using System.Windows.Forms.Design;
using System.Data.Common;

namespace ZenraRa
{
    /// <summary>
    /// Every value has two stores: the private field that the getter returns, and the base
    /// dictionary entry that SetValue writes under the display name. Getters read the field even
    /// when no dictionary entry exists, so an option that was never set still reports its default
    /// while staying out of ConnectionString. The DisplayName, Category, Description and
    /// DefaultValue attributes on each property feed a property grid.
    /// </summary>
    [TypeConverter(typeof(D365FinOpConnectionStringBuilderPropertySorter))]
	[System.ComponentModel.DefaultProperty("AuthScheme")]
	public class D365FinOpConnectionStringBuilder : System.Data.Common.DbConnectionStringBuilder {

		/// <summary>
		/// Chains to the string constructor with an empty string. That string takes the
		/// null-or-empty branch of the ConnectionString setter, so every option is left at its
		/// Clear default.
		/// </summary>
		public D365FinOpConnectionStringBuilder() : this("") { }

		/// <summary>
		/// Clear must run first because the option fields have no initialisers and would otherwise
		/// start as null, false or zero, and the getters would report those values instead of the
		/// defaults. Assigning ConnectionString afterwards applies connString on top of those
		/// defaults.
		/// </summary>
		public D365FinOpConnectionStringBuilder(string connString) { Clear(); ConnectionString = connString; }

		/// <summary>
		/// Works in two directions. Reading rebuilds text from the current property values and the
		/// undocumented entries. Writing parses text into pairs, recomposes it and hands the result
		/// to the base setter.
		/// </summary>
		public string ConnectionString {
			get {
				// Built fresh on every read from current property values, never from stored text.
				// A value set through a property and the same value set through the indexer
				// therefore produce the same output.
				XmlDataProvider.ConnectionStringComposer newConnStr = new XmlDataProvider.ConnectionStringComposer();

				// Keys yields the display names in the fixed order of its list, so the output
				// order follows that list, not the order in which options were set. For example,
				// setting Timeout and then Auth Scheme still emits auth scheme before timeout.
				foreach (string key in Keys) {
					// Lowercasing keeps the space, so the key handed to the composer is, for
					// example, auth scheme rather than AuthScheme or Auth Scheme.
					string mixedKey = key.ToLowerInvariant();
					//Check that the key is in both lists
					if (ShouldSerialize(mixedKey) && TryGetValue(mixedKey, out _)) {
						// ShouldSerialize is true only for keys present in the base dictionary,
						// which only SetValue fills, so options never assigned are skipped even
						// though TryGetValue would report their defaults. The value is read back
						// through the indexer and formatted with the invariant culture: bools
						// appear as True or False and ints as plain digits, so a MaxRows of 250
						// becomes 250. A string property assigned null directly is passed on as
						// null.
						newConnStr.Append(mixedKey, (this[mixedKey] == null) ? null : Convert.ToString(this[mixedKey], System.Globalization.CultureInfo.InvariantCulture));
					}
				}
				// Undocumented options follow in the order of the default list, and only those
				// stored in UndocumentedProperties are written. Keys held there only because they
				// start with _persist_ are not in that list, so this getter does not write them.
				foreach (string mixedKey in ProviderUndocumentedPropertyList) {
					// List entries must match the form TrySetValue stores, which is lowercase with
					// no spaces, or the ContainsKey test below never succeeds.
					string key = mixedKey.ToLowerInvariant();
					if (UndocumentedProperties.ContainsKey(key)) {
						// These values are the strings TrySetValue stored, so a null assigned
						// through the indexer arrives here as an empty string.
						newConnStr.Append(key, UndocumentedProperties[key]);
					}
				}
				// Nothing in this getter quotes or escapes values; the text is whatever the
				// composer renders from the appended pairs.
				return newConnStr.GetConnectionString();
			  }
			  // Setting replaces the whole option set, not only the options named in value: the
			  // base setter clears the builder first, so any option absent from value returns to
			  // its default.
			  set {
				// With null or empty input nothing is parsed. The base setter clears the builder,
				// and through the Clear override that also resets every field and drops the
				// undocumented entries.
				if (string.IsNullOrEmpty(value)) {
				  base.ConnectionString = value;
				} else {
				  // The reader receives the raw text and yields its key/value pairs one at a time.
				  XmlDataProvider.ConnectionStringReader parser = new XmlDataProvider.ConnectionStringReader(value);
				  // Pairs are appended unchanged into a fresh composer, so the base class parses
				  // the composer's rendering of the input rather than the input itself.
				  XmlDataProvider.ConnectionStringComposer sb = new XmlDataProvider.ConnectionStringComposer();

					XmlDataProvider.ConnectionStringPair current;
					// The assignment inside the condition reads one pair per pass, and the loop
					// stops at the first null pair.
					while ((current = parser.GetNextPair()) != null) {
						sb.Append(current.Left, current.Right);
					}
					// The base setter parses this string and assigns each pair through the
					// overridden indexer, so every key goes through TrySetValue. Unknown keys
					// raise ArgumentException from InvalidKeyword, and bool or int options are
					// converted; for example, max rows=250 sets MaxRows to 250.
					base.ConnectionString = sb.GetConnectionString();
				}
			}
		}

		#region "Authentication"

		/// <summary>
		/// These are backing fields for the options, and their starting values come from Clear, not
		/// from initialisers. Several fields declared here back properties in other regions, such
		/// as _Edition, _DefaultDomain and the OAuth fields.
		/// </summary>
		private string _ADFSServer;
		private string _AuthScheme;
		private string _AzureEnvironment;
		private string _AzureTenant;
		private string _DefaultDomain;
		private string _Edition;
		private string _InitiateOAuth;
		private string _OAuthAccessToken;
		private string _OAuthClientId;
		private string _OAuthClientSecret;
		private string _OAuthExpiresIn;
		private string _OAuthGrantType;
		private string _OAuthRefreshToken;
		private string _OAuthSettingsLocation;
		private string _OAuthTokenTimestamp;
		private string _OAuthVerifier;
		private string _OrganizationURL;

		/// <summary>
		/// The ADFS Server used for authentication.
		/// </summary>
		[DisplayName("ADFS Server"), Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Description("The ADFS Server used for authentication.")]
		public string ADFSServer {
		  get {
		   return _ADFSServer;
		  }
		  set {
			   _ADFSServer = value;
			   // SetValue records the option under its display name, which is what makes it appear
			   // in ConnectionString. Assigning the default value still records it, and only
			   // Remove or Clear takes it out again.
			   SetValue("ADFS Server", value);
			}
		}
		/// <summary>
		/// The type of authentication to use when connecting to Dynamics 365 Finance and Operations.
		/// </summary>
		[Description("The type of authentication to use when connecting to Dynamics 365 Finance and Operations.")]
		[CandidateValue("AzureAD,AzureMSI")]
		[TypeConverter(typeof(D365FinOpConnectionStringBuilderConverter))]
		[Category("Authentication")]
		[DefaultValue("AzureAD")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Auth Scheme")]
		public string AuthScheme {
		  get {
		   return _AuthScheme;
		  }
		  set {
			   // The candidate list on the attribute is not checked by this setter. Any string is
			   // stored and serialised as given, so AuthScheme = "Other" puts auth scheme with the
			   // value Other into ConnectionString.
			   _AuthScheme = value;
			   SetValue("Auth Scheme", value);
			}
		}
		/// <summary>
		/// The Azure Environment to use when establishing a connection.
		/// </summary>
		[Description("The Azure Environment to use when establishing a connection.")]
		[TypeConverter(typeof(D365FinOpConnectionStringBuilderConverter))]
		[DefaultValue("GLOBAL")]
		[RefreshProperties(RefreshProperties.All)]
		[CandidateValue("GLOBAL,CHINA,GERMANY,USGOVT")]
		[DisplayName("Azure Environment"), Category("")]
		public string AzureEnvironment {
		  get {
		   return _AzureEnvironment;
		  }
		  set {
			   // The value keeps the caller's casing; nothing in this class maps global to GLOBAL
			   // or checks it against the candidates.
			   _AzureEnvironment = value;
			   SetValue("Azure Environment", value);
			}
		}
		/// <summary>
		/// The Microsoft Online tenant being used to access data. If not specified, your default tentant will be used.
		/// </summary>
		[MyBrowsable, DisplayName("Azure Tenant"), Category("Azure Authentication")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Description("The Microsoft Online tenant being used to access data. If not specified, your default tentant will be used.")]
		public string AzureTenant {
		  get {
		   return _AzureTenant;
		  }
		  set {
			   // An empty tenant is still a stored value: once assigned, even as "", the option is
			   // recorded and emitted.
			   _AzureTenant = value;
			   SetValue("Azure Tenant", value);
			}
		}
		/// <summary>
		/// The URL to your Dynamics 365 organization. For instance, https://abc123.cloudax.dynamics.com/.
		/// </summary>
		[Description("The URL to your Dynamics 365 organization. For instance, https://abc123.cloudax.dynamics.com/.")]
		[MyBrowsable, Category("Authentication")]
		[DefaultValue("")]
		[DisplayName("Organization URL")]
		[RefreshProperties(RefreshProperties.All)]
		public string OrganizationURL {
		  get {
		   return _OrganizationURL;
		  }
		  set {
			   // No format check is made; the URL text, with or without a trailing slash, is
			   // stored exactly as given.
			   _OrganizationURL = value;
			   SetValue("Organization URL", value);
			}
		}
		#endregion //Authentication Properties

		#region "Caching"

		/// <summary>
		/// Caching option fields. _CacheTolerance is the only int among them and so the only one
		/// TrySetValue parses with Convert.ToInt32.
		/// </summary>
		private bool _AutoCache;
		private string _CacheConnection;
		private string _CacheLocation;
		private bool _CacheMetadata;
		private string _CacheProvider;
		private int _CacheTolerance;
		private bool _Offline;

		/// <summary>
		/// Automatically caches the results of SELECT queries into a cache database specified by either CacheLocation or both of CacheConnection and CacheProvider .
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(false)]
		[Category("Caching")]
		[DisplayName("Auto Cache")]
		[Description("Automatically caches the results of SELECT queries into a cache database specified by either CacheLocation or both of CacheConnection and CacheProvider .")]
		public bool AutoCache {
		  get {
		   return _AutoCache;
		  }
		  set {
			   // SetValue turns the bool into the text True or False for the base dictionary,
			   // while this getter keeps returning the typed field.
			   _AutoCache = value;
			   SetValue("Auto Cache", value);
			}
		}
		/// <summary>
		/// The connection string for the cache database. This property is always used in conjunction with CacheProvider . Setting both properties will override the value set for CacheLocation for caching data.
		/// </summary>
		[Description("The connection string for the cache database. This property is always used in conjunction with CacheProvider . Setting both properties will override the value set for CacheLocation for caching data.")]
		[Category("Caching")]
		[DisplayName("Cache Connection")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string CacheConnection {
		  get {
		   return _CacheConnection;
		  }
		  set {
			   // A nested connection string is stored whole as one value; no quoting or splitting
			   // happens at this point.
			   _CacheConnection = value;
			   SetValue("Cache Connection", value);
			}
		}
		/// <summary>
		/// Specifies the path to the cache when caching to a file.
		/// </summary>
		[Editor(typeof(FolderSelector), typeof(UITypeEditor))]
		[DefaultValue("%APPDATA%\\EvdeFen\\D365FinOp Data Provider")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("Specifies the path to the cache when caching to a file.")]
		[Category("Caching")]
		[DisplayName("Cache Location")]
		public string CacheLocation {
		  get {
		   return _CacheLocation;
		  }
		  set {
			   // The %APPDATA% token is kept literally; nothing in this class expands environment
			   // variables in the path.
			   _CacheLocation = value;
			   SetValue("Cache Location", value);
			}
		}
		/// <summary>
		/// This property determines whether or not to cache the table metadata to a file store.
		/// </summary>
		[DefaultValue(false)]
		[Description("This property determines whether or not to cache the table metadata to a file store.")]
		[Category("Caching")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Cache Metadata")]
		public bool CacheMetadata {
		  get {
		   return _CacheMetadata;
		  }
		  set {
			   _CacheMetadata = value;
			   SetValue("Cache Metadata", value);
			}
		}
		/// <summary>
		/// The name of the provider to be used to cache data.
		/// </summary>
		[DisplayName("Cache Provider")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Description("The name of the provider to be used to cache data.")]
		[Category("Caching")]
		public string CacheProvider {
		  get {
		   return _CacheProvider;
		  }
		  set {
			   _CacheProvider = value;
			   SetValue("Cache Provider", value);
			}
		}
		/// <summary>
		/// The tolerance for stale data in the cache specified in seconds when using AutoCache .
		/// </summary>
		[Category("Caching")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(600)]
		[DisplayName("Cache Tolerance")]
		[Description("The tolerance for stale data in the cache specified in seconds when using AutoCache .")]
		public int CacheTolerance {
		  get {
		   return _CacheTolerance;
		  }
		  set {
			   // Ints go into the base dictionary via Convert.ToString without a culture argument.
			   // The ConnectionString getter reformats from the field with the invariant culture,
			   // so the emitted text does not depend on that stored copy.
			   _CacheTolerance = value;
			   SetValue("Cache Tolerance", value);
			}
		}
		/// <summary>
		/// Use offline mode to get the data from the cache instead of the live source.
		/// </summary>
		[Description("Use offline mode to get the data from the cache instead of the live source.")]
		[Category("Caching")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Offline")]
		public bool Offline {
		  get {
		   return _Offline;
		  }
		  set {
			   _Offline = value;
			   SetValue("Offline", value);
			}
		}
		#endregion //Caching Properties

		#region "Firewall"

		/// <summary>
		/// Firewall option fields. _FirewallPort is an int defaulting to 0, the rest are strings,
		/// and _FirewallType defaults to NONE.
		/// </summary>
		private string _FirewallPassword;
		private int _FirewallPort;
		private string _FirewallServer;
		private string _FirewallType;
		private string _FirewallUser;

		/// <summary>
		/// A password used to authenticate to a proxy-based firewall.
		/// </summary>
		[Category("Firewall")]
		[DisplayName("Firewall Password")]
		[PasswordPropertyText(true)]
		[Description("A password used to authenticate to a proxy-based firewall.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string FirewallPassword {
		  get {
		   return _FirewallPassword;
		  }
		  set {
			   _FirewallPassword = value;
			   SetValue("Firewall Password", value);
			}
		}
		/// <summary>
		/// The TCP port for a proxy-based firewall.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[Description("The TCP port for a proxy-based firewall.")]
		[Category("Firewall")]
		[DisplayName("Firewall Port")]
		[DefaultValue(0)]
		public int FirewallPort {
		  get {
		   return _FirewallPort;
		  }
		  set {
			   // Zero, the default, is accepted like any other int, and no range is enforced, so a
			   // negative or out-of-range port is stored as given.
			   _FirewallPort = value;
			   SetValue("Firewall Port", value);
			}
		}
		/// <summary>
		/// The name or IP address of a proxy-based firewall.
		/// </summary>
		[DisplayName("Firewall Server")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The name or IP address of a proxy-based firewall.")]
		[DefaultValue("")]
		[Category("Firewall")]
		public string FirewallServer {
		  get {
		   return _FirewallServer;
		  }
		  set {
			   _FirewallServer = value;
			   SetValue("Firewall Server", value);
			}
		}
		/// <summary>
		/// The protocol used by a proxy-based firewall.
		/// </summary>
		[TypeConverter(typeof(D365FinOpConnectionStringBuilderConverter))]
		[CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
		[DefaultValue("NONE")]
		[Category("Firewall")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Firewall Type")]
		[Description("The protocol used by a proxy-based firewall.")]
		public string FirewallType {
		  get {
		   return _FirewallType;
		  }
		  set {
			   _FirewallType = value;
			   SetValue("Firewall Type", value);
			}
		}
		/// <summary>
		/// The user name to use to authenticate with a proxy-based firewall.
		/// </summary>
		[Category("Firewall")]
		[DisplayName("Firewall User")]
		[Description("The user name to use to authenticate with a proxy-based firewall.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string FirewallUser {
		  get {
		   return _FirewallUser;
		  }
		  set {
			   _FirewallUser = value;
			   SetValue("Firewall User", value);
			}
		}
		#endregion //Firewall Properties

		#region "Logging"

		/// <summary>
		/// Logging option fields. _MaxLogFileSize is text such as 100MB, while _MaxLogFileCount is
		/// an int defaulting to -1.
		/// </summary>
		private string _Logfile;
		private string _LogModules;
		private string _MaxLogFileSize;
		private int _MaxLogFileCount;
		private string _Verbosity;

		/// <summary>
		/// A filepath which designates the name and location of the log file.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[Description("A filepath which designates the name and location of the log file.")]
		[Category("Logging")]
		[DefaultValue("")]
		[Editor(typeof(FileSelector), typeof(UITypeEditor))]
		[DisplayName("Logfile")]
		public string Logfile {
		  get {
		   return _Logfile;
		  }
		  set {
			   _Logfile = value;
			   SetValue("Logfile", value);
			}
		}
		/// <summary>
		/// Core modules to be included in the log file.
		/// </summary>
		[DisplayName("Log Modules")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Logging")]
		[Description("Core modules to be included in the log file.")]
		[DefaultValue("")]
		public string LogModules {
		  get {
		   return _LogModules;
		  }
		  set {
			   _LogModules = value;
			   SetValue("Log Modules", value);
			}
		}
		/// <summary>
		/// A string specifying the maximum size in bytes for a log file (for example, 10 MB). When the limit is hit, a new log is created in the same folder with the date and time appended to the end.
		/// </summary>
		[DisplayName("Max Log File Size")]
		[Category("Logging")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("A string specifying the maximum size in bytes for a log file (for example, 10 MB). When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
		[DefaultValue("100MB")]
		public string MaxLogFileSize {
		  get {
		   return _MaxLogFileSize;
		  }
		  set {
			   // Held as a string, so a value like 100MB keeps its unit suffix; nothing in this
			   // class parses the size.
			   _MaxLogFileSize = value;
			   SetValue("Max Log File Size", value);
			}
		}
		/// <summary>
		/// A string specifying the maximum file count of log files. When the limit is hit, a new log is created in the same folder with the date and time appended to the end and the oldest log file will be deleted.
		/// </summary>
		[DefaultValue(-1)]
		[Category("Logging")]
		[DisplayName("Max Log File Count")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("A string specifying the maximum file count of log files. When the limit is hit, a new log is created in the same folder with the date and time appended to the end and the oldest log file will be deleted.")]
		public int MaxLogFileCount {
		  get {
		   return _MaxLogFileCount;
		  }
		  set {
			   // Unlike MaxLogFileSize this is an int. Through the indexer a string such as 5 is
			   // parsed by Convert.ToInt32, while 5MB throws FormatException.
			   _MaxLogFileCount = value;
			   SetValue("Max Log File Count", value);
			}
		}
		/// <summary>
		/// The verbosity level that determines the amount of detail included in the log file.
		/// </summary>
		[Description("The verbosity level that determines the amount of detail included in the log file.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Logging")]
		[DisplayName("Verbosity")]
		[DefaultValue("1")]
		public string Verbosity {
		  get {
		   return _Verbosity;
		  }
		  set {
			   // Verbosity is a string, so TrySetValue stores any text, and its default is the
			   // string 1, not a number.
			   _Verbosity = value;
			   SetValue("Verbosity", value);
			}
		}
		#endregion //Logging Properties

		#region "Misc"

		/// <summary>
		/// Miscellaneous option fields. The ints among them, _LimitKeySize, _MaximumColumnSize,
		/// _MaxRows and _Timeout, get their defaults 255, 16000, -1 and 60 from Clear.
		/// </summary>
		private bool _CrossCompany;
		private bool _EnableForeignKeyDetection;
		private bool _IncludeDualTable;
		private bool _IncludeNavigationProperties;
		private int _LimitKeySize;
		private bool _MapToInt;
		private string _MapToLongVarchar;
		private bool _MapToWVarchar;
		private int _MaximumColumnSize;
		private int _MaxRows;
		private string _Other;
		private string _PseudoColumns;
		private bool _Readonly;
		private string _RTK;
		private bool _SupportEnhancedSQL;
		private int _Timeout;
		private bool _UpperCaseIdentifiers;
		private bool _UseClientSidePaging;
		private bool _UseDynamicStoredProcedures;

		/// <summary>
		/// Whether to pull data for all companies or just the user's default company.
		/// </summary>
		[MyBrowsable]
		[RefreshProperties(RefreshProperties.All)]
		[Description("Whether to pull data for all companies or just the user's default company.")]
		[DefaultValue(false)]
		[Category("")]
		[DisplayName("Cross Company")]
		public bool CrossCompany {
		  get {
		   return _CrossCompany;
		  }
		  set {
			   _CrossCompany = value;
			   SetValue("Cross Company", value);
			}
		}
		/// <summary>
		/// This property is used for the Oracle Database Gateway for ODBC.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[Description("This property is used for the Oracle Database Gateway for ODBC.")]
		[DefaultValue("")]
		[DisplayName("Default Domain")]
		[Category("")]
		public string DefaultDomain {
		  get {
		   return _DefaultDomain;
		  }
		  set {
			   _DefaultDomain = value;
			   SetValue("Default Domain", value);
			}
		}
		/// <summary>
		/// The edition of Dynamics 365 Finance and Operations being used.
		/// </summary>
		[Description("The edition of Dynamics 365 Finance and Operations being used.")]
		[CandidateValue("Online,OnPremise")]
		[Category("")]
		[DisplayName("Edition")]
		[TypeConverter(typeof(D365FinOpConnectionStringBuilderConverter))]
		[DefaultValue("Online")]
		[RefreshProperties(RefreshProperties.All)]
		public string Edition {
		  get {
		   return _Edition;
		  }
		  set {
			   _Edition = value;
			   SetValue("Edition", value);
			}
		}
		/// <summary>
		/// Whether to detect the foreign keys in ODBC.
		/// </summary>
		[Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(false)]
		[Description("Whether to detect the foreign keys in ODBC.")]
		[DisplayName("Enable Foreign Key Detection")]
		public bool EnableForeignKeyDetection {
		  get {
		   return _EnableForeignKeyDetection;
		  }
		  set {
			   _EnableForeignKeyDetection = value;
			   SetValue("Enable Foreign Key Detection", value);
			}
		}
		/// <summary>
		/// Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.
		/// </summary>
		[DisplayName("Include Dual Table")]
		[Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
		[DefaultValue(false)]
		[Category("Misc")]
		[RefreshProperties(RefreshProperties.All)]
		public bool IncludeDualTable {
		  get {
		   return _IncludeDualTable;
		  }
		  set {
			   _IncludeDualTable = value;
			   SetValue("Include Dual Table", value);
			}
		}
		/// <summary>
		/// A boolean indicating if navigation properties should be included in the column listing.
		/// </summary>
		[Category("Misc")]
		[Description("A boolean indicating if navigation properties should be included in the column listing.")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Include Navigation Properties")]
		[DefaultValue(false)]
		public bool IncludeNavigationProperties {
		  get {
		   return _IncludeNavigationProperties;
		  }
		  set {
			   _IncludeNavigationProperties = value;
			   SetValue("Include Navigation Properties", value);
			}
		}
		/// <summary>
		/// The maximum length of a primary key column.
		/// </summary>
		[Category("Misc")]
		[Description("The maximum length of a primary key column.")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Limit Key Size")]
		[DefaultValue(255)]
		public int LimitKeySize {
		  get {
		   return _LimitKeySize;
		  }
		  set {
			   _LimitKeySize = value;
			   SetValue("Limit Key Size", value);
			}
		}
		/// <summary>
		/// This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. This property is false by default.
		/// </summary>
		[DefaultValue(false)]
		[Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. This property is false by default.")]
		[Category("Misc")]
		[DisplayName("Map To Int")]
		[RefreshProperties(RefreshProperties.All)]
		public bool MapToInt {
		  get {
		   return _MapToInt;
		  }
		  set {
			   _MapToInt = value;
			   SetValue("Map To Int", value);
			}
		}
		/// <summary>
		/// This property controls whether or not a column is returned as SQL_LONGVARCHAR.
		/// </summary>
		[DefaultValue("-1")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
		[DisplayName("Map To Long Varchar")]
		[Category("Misc")]
		public string MapToLongVarchar {
		  get {
		   return _MapToLongVarchar;
		  }
		  set {
			   // Kept as a string with the text default -1, so it can hold non-numeric text;
			   // TrySetValue does no integer parse for this option.
			   _MapToLongVarchar = value;
			   SetValue("Map To Long Varchar", value);
			}
		}
		/// <summary>
		/// This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. This property is set by default.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(true)]
		[DisplayName("Map To WVarchar")]
		[Category("Misc")]
		[Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. This property is set by default.")]
		public bool MapToWVarchar {
		  get {
		   return _MapToWVarchar;
		  }
		  set {
			   // This is one of the options whose default is true. Clear and Remove set the field
			   // to true without a base dictionary entry, so it reads true but is not emitted
			   // until assigned.
			   _MapToWVarchar = value;
			   SetValue("Map To WVarchar", value);
			}
		}
		/// <summary>
		/// The maximum column size.
		/// </summary>
		[Description("The maximum column size.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(16000)]
		[Category("Misc")]
		[DisplayName("Maximum Column Size")]
		public int MaximumColumnSize {
		  get {
		   return _MaximumColumnSize;
		  }
		  set {
			   _MaximumColumnSize = value;
			   SetValue("Maximum Column Size", value);
			}
		}
		/// <summary>
		/// Limits the number of rows returned rows when no aggregation or group by is used in the query. This helps avoid performance issues at design time.
		/// </summary>
		[DisplayName("Max Rows")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(-1)]
		[Category("Misc")]
		[Description("Limits the number of rows returned rows when no aggregation or group by is used in the query. This helps avoid performance issues at design time.")]
		public int MaxRows {
		  get {
		   return _MaxRows;
		  }
		  set {
			   // -1 is the default, and no range check is made, so any int, including 0, is stored
			   // and emitted once set.
			   _MaxRows = value;
			   SetValue("Max Rows", value);
			}
		}
		/// <summary>
		/// These hidden properties are used only in specific use cases.
		/// </summary>
		[Description("These hidden properties are used only in specific use cases.")]
		[DisplayName("Other")]
		[Category("Misc")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string Other {
		  get {
		   return _Other;
		  }
		  set {
			   // Stored as one opaque string. This class does not split it into further options,
			   // and its content never reaches UndocumentedProperties.
			   _Other = value;
			   SetValue("Other", value);
			}
		}
		/// <summary>
		/// This property indicates whether or not to include pseudo columns as columns to the table.
		/// </summary>
		[DefaultValue("")]
		[Description("This property indicates whether or not to include pseudo columns as columns to the table.")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Misc")]
		[DisplayName("Pseudo Columns")]
		public string PseudoColumns {
		  get {
		   return _PseudoColumns;
		  }
		  set {
			   _PseudoColumns = value;
			   SetValue("Pseudo Columns", value);
			}
		}
		/// <summary>
		/// You can use this property to enforce read-only access to Dynamics 365 Finance and Operations from the provider.
		/// </summary>
		[DisplayName("Readonly")]
		[DefaultValue(false)]
		[Category("Misc")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("You can use this property to enforce read-only access to Dynamics 365 Finance and Operations from the provider.")]
		public bool Readonly {
		  get {
		   return _Readonly;
		  }
		  set {
			   _Readonly = value;
			   SetValue("Readonly", value);
			}
		}
		/// <summary>
		/// The runtime key used for licensing.
		/// </summary>
		[DisplayName("RTK")]
		[Description("The runtime key used for licensing.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Category("Misc")]
		public string RTK {
		  get {
		   // Returns the field through a local copy; the result is the same as reading _RTK
		   // directly.
		   string _data = _RTK;
		   return _data;
		  }
		  set {
			   _RTK = value;
			   SetValue("RTK", value);
			}
		}
		/// <summary>
		/// This property enhances SQL functionality beyond what can be supported through the API directly, by enabling in-memory client-side processing.
		/// </summary>
		[Category("Misc")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(true)]
		[DisplayName("Support Enhanced SQL")]
		[Description("This property enhances SQL functionality beyond what can be supported through the API directly, by enabling in-memory client-side processing.")]
		public bool SupportEnhancedSQL {
		  get {
		   return _SupportEnhancedSQL;
		  }
		  set {
			   _SupportEnhancedSQL = value;
			   SetValue("Support Enhanced SQL", value);
			}
		}
		/// <summary>
		/// The value in seconds until the timeout error is thrown, canceling the operation.
		/// </summary>
		[DefaultValue(60)]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Misc")]
		[Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
		[DisplayName("Timeout")]
		public int Timeout {
		  get {
		   return _Timeout;
		  }
		  set {
			   // TrySetValue parses text for this option with Convert.ToInt32, so 60 works while
			   // the text 60.5 throws FormatException.
			   _Timeout = value;
			   SetValue("Timeout", value);
			}
		}
		/// <summary>
		/// This property reports all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.
		/// </summary>
		[Category("Misc")]
		[DefaultValue(false)]
		[DisplayName("Upper Case Identifiers")]
		[Description("This property reports all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
		[RefreshProperties(RefreshProperties.All)]
		public bool UpperCaseIdentifiers {
		  get {
		   return _UpperCaseIdentifiers;
		  }
		  set {
			   _UpperCaseIdentifiers = value;
			   SetValue("Upper Case Identifiers", value);
			}
		}
		/// <summary>
		/// Whether or  not the EvdeFen ADO.NET Provider for Dynamics 365 Finance and Operations should use multiple threads with client side paging.
		/// </summary>
		[Category("")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(true)]
		[Description("Whether or  not the EvdeFen ADO.NET Provider for Dynamics 365 Finance and Operations should use multiple threads with client side paging.")]
		[DisplayName("Use Client Side Paging")]
		public bool UseClientSidePaging {
		  get {
		   return _UseClientSidePaging;
		  }
		  set {
			   _UseClientSidePaging = value;
			   SetValue("Use Client Side Paging", value);
			}
		}
		/// <summary>
		/// A boolean indicating if dynamic stored procedures should be exposed.
		/// </summary>
		[Description("A boolean indicating if dynamic stored procedures should be exposed.")]
		[DefaultValue(false)]
		[DisplayName("Use Dynamic Stored Procedures")]
		[Category("")]
		[RefreshProperties(RefreshProperties.All)]
		public bool UseDynamicStoredProcedures {
		  get {
		   return _UseDynamicStoredProcedures;
		  }
		  set {
			   _UseDynamicStoredProcedures = value;
			   SetValue("Use Dynamic Stored Procedures", value);
			}
		}
		#endregion //Misc Properties

		#region "OAuth"

		/// <summary>
		/// Only _CallbackURL is declared here; the other OAuth fields sit with the authentication
		/// fields near the top of the class.
		/// </summary>
		private string _CallbackURL;

		/// <summary>
		/// The OAuth callback URL to return to when authenticating. This value must match the callback URL you specify in your app settings.
		/// </summary>
		[Category("OAuth")]
		[DisplayName("Callback URL")]
		[Description("The OAuth callback URL to return to when authenticating. This value must match the callback URL you specify in your app settings.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string CallbackURL {
		  get {
		   return _CallbackURL;
		  }
		  set {
			   _CallbackURL = value;
			   SetValue("Callback URL", value);
			}
		}

		[DefaultValue("OFF")]
		[DisplayName("Initiate OAuth")]
		[Category("OAuth")]
		[CandidateValue("OFF,GETANDREFRESH,REFRESH")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("Set this property to initiate the process to obtain or refresh the OAuth access token when you connect.")]
		[TypeConverter(typeof(D365FinOpConnectionStringBuilderConverter))]
		public string InitiateOAuth {
		  get {
		   return _InitiateOAuth;
		  }
		  set {
			   // Values outside OFF, GETANDREFRESH and REFRESH are stored as given; the candidate
			   // list constrains nothing in this setter.
			   _InitiateOAuth = value;
			   SetValue("Initiate OAuth", value);
			}
		}
		/// <summary>
		/// The access token for connecting using OAuth.
		/// </summary>
		[DisplayName("OAuth Access Token")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The access token for connecting using OAuth.")]
		[Category("OAuth")]
		public string OAuthAccessToken {
		  get {
		   return _OAuthAccessToken;
		  }
		  set {
			   _OAuthAccessToken = value;
			   SetValue("OAuth Access Token", value);
			}
		}
		/// <summary>
		/// The client ID assigned when you register your application with an OAuth authorization server.
		/// </summary>
		[DisplayName("OAuth Client Id")]
		[Category("OAuth")]
		[Description("The client ID assigned when you register your application with an OAuth authorization server.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string OAuthClientId {
		  get {
		   return _OAuthClientId;
		  }
		  set {
			   _OAuthClientId = value;
			   SetValue("OAuth Client Id", value);
			}
		}
		/// <summary>
		/// The client secret assigned when you register your application with an OAuth authorization server.
		/// </summary>
		[DisplayName("OAuth Client Secret")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Description("The client secret assigned when you register your application with an OAuth authorization server.")]
		[Category("OAuth")]
		public string OAuthClientSecret {
		  get {
		   return _OAuthClientSecret;
		  }
		  set {
			   _OAuthClientSecret = value;
			   SetValue("OAuth Client Secret", value);
			}
		}
		/// <summary>
		/// The lifetime in seconds of the OAuth AccessToken.
		/// </summary>
		[DisplayName("OAuth Expires In")]
		[Category("OAuth")]
		[Description("The lifetime in seconds of the OAuth AccessToken.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string OAuthExpiresIn {
		  get {
		   string _data = _OAuthExpiresIn;
		   return _data;
		  }
		  set {
			   _OAuthExpiresIn = value;
			   SetValue("OAuth Expires In", value);
			}
		}
		/// <summary>
		/// The grant type for the OAuth flow.
		/// </summary>
		[DefaultValue("CODE")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("OAuth")]
		[TypeConverter(typeof(D365FinOpConnectionStringBuilderConverter))]
		[Description("The grant type for the OAuth flow.")]
		[DisplayName("OAuth Grant Type")]
		[CandidateValue("CODE,CLIENT,PASSWORD")]
		public string OAuthGrantType {
		  get {
		   return _OAuthGrantType;
		  }
		  set {
			   _OAuthGrantType = value;
			   SetValue("OAuth Grant Type", value);
			}
		}
		/// <summary>
		/// The OAuth refresh token for the corresponding OAuth access token.
		/// </summary>
		[Description("The OAuth refresh token for the corresponding OAuth access token.")]
		[Category("OAuth")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("OAuth Refresh Token")]
		public string OAuthRefreshToken {
		  get {
		   return _OAuthRefreshToken;
		  }
		  set {
			   _OAuthRefreshToken = value;
			   SetValue("OAuth Refresh Token", value);
			}
		}
		/// <summary>
		/// The location of the settings file where OAuth values are saved when InitiateOAuth is set to GETANDREFRESH or REFRESH. Alternatively, this can be held in memory by specifying a value starting with memory://.
		/// </summary>
		[DisplayName("OAuth Settings Location")]
		[RefreshProperties(RefreshProperties.All)]
		[Editor(typeof(FileSelector), typeof(UITypeEditor))]
		[DefaultValue("%APPDATA%\\EvdeFen\\D365FinOp Data Provider\\OAuthSettings.txt")]
		[Description("The location of the settings file where OAuth values are saved when InitiateOAuth is set to GETANDREFRESH or REFRESH. Alternatively, this can be held in memory by specifying a value starting with memory://.")]
		[Category("OAuth")]
		public string OAuthSettingsLocation {
		  get {
		   return _OAuthSettingsLocation;
		  }
		  set {
			   _OAuthSettingsLocation = value;
			   SetValue("OAuth Settings Location", value);
			}
		}
		/// <summary>
		/// The Unix epoch timestamp in milliseconds when the current Access Token was created.
		/// </summary>
		[DisplayName("OAuth Token Timestamp")]
		[Category("OAuth")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The Unix epoch timestamp in milliseconds when the current Access Token was created.")]
		[DefaultValue("")]
		public string OAuthTokenTimestamp {
		  get {
		   return _OAuthTokenTimestamp;
		  }
		  set {
			   // Kept as text, so a millisecond count is never checked for being numeric before it
			   // is stored and emitted.
			   _OAuthTokenTimestamp = value;
			   SetValue("OAuth Token Timestamp", value);
			}
		}
		/// <summary>
		/// The verifier code returned from the OAuth authorization URL.
		/// </summary>
		[DisplayName("OAuth Verifier")]
		[Description("The verifier code returned from the OAuth authorization URL.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Category("OAuth")]
		public string OAuthVerifier {
		  get {
		   return _OAuthVerifier;
		  }
		  set {
			   _OAuthVerifier = value;
			   SetValue("OAuth Verifier", value);
			}
		}
		#endregion //OAuth Properties

		#region "Proxy"

		/// <summary>
		/// Proxy option fields. _ProxyAutoDetect defaults to true and _ProxyPort to 80, unlike the
		/// firewall equivalents, which default to 0 and empty.
		/// </summary>
		private string _ProxyAuthScheme;
		private bool _ProxyAutoDetect;
		private string _ProxyExceptions;
		private string _ProxyPassword;
		private int _ProxyPort;
		private string _ProxyServer;
		private string _ProxySSLType;
		private string _ProxyUser;

		/// <summary>
		/// The authentication type to use to authenticate to the ProxyServer proxy.
		/// </summary>
		[Description("The authentication type to use to authenticate to the ProxyServer proxy.")]
		[Category("Proxy")]
		[DefaultValue("BASIC")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Proxy Auth Scheme")]
		[CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
		[TypeConverter(typeof(D365FinOpConnectionStringBuilderConverter))]
		public string ProxyAuthScheme {
		  get {
		   return _ProxyAuthScheme;
		  }
		  set {
			   _ProxyAuthScheme = value;
			   SetValue("Proxy Auth Scheme", value);
			}
		}
		/// <summary>
		/// This indicates whether to use the system proxy settings or not. This takes precedence over other proxy settings, so you'll need to set ProxyAutoDetect to FALSE in order use custom proxy settings.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(true)]
		[Category("Proxy")]
		[Description("This indicates whether to use the system proxy settings or not. This takes precedence over other proxy settings, so you'll need to set ProxyAutoDetect to FALSE in order use custom proxy settings.")]
		[DisplayName("Proxy Auto Detect")]
		public bool ProxyAutoDetect {
		  get {
		   return _ProxyAutoDetect;
		  }
		  set {
			   // The default true appears in the DefaultValue attribute, in Clear and in Remove;
			   // all three must change together for reset and default reporting to agree.
			   _ProxyAutoDetect = value;
			   SetValue("Proxy Auto Detect", value);
			}
		}
		/// <summary>
		/// A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the ProxyServer .
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[DisplayName("Proxy Exceptions")]
		[Description("A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the ProxyServer .")]
		[Category("Proxy")]
		public string ProxyExceptions {
		  get {
		   return _ProxyExceptions;
		  }
		  set {
			   _ProxyExceptions = value;
			   SetValue("Proxy Exceptions", value);
			}
		}
		/// <summary>
		/// A password to be used to authenticate to the ProxyServer proxy.
		/// </summary>
		[Category("Proxy")]
		[DisplayName("Proxy Password")]
		[RefreshProperties(RefreshProperties.All)]
		[PasswordPropertyText(true)]
		[DefaultValue("")]
		[Description("A password to be used to authenticate to the ProxyServer proxy.")]
		public string ProxyPassword {
		  get {
		   return _ProxyPassword;
		  }
		  set {
			   _ProxyPassword = value;
			   SetValue("Proxy Password", value);
			}
		}
		/// <summary>
		/// The TCP port the ProxyServer proxy is running on.
		/// </summary>
		[DisplayName("Proxy Port")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Proxy")]
		[DefaultValue(80)]
		[Description("The TCP port the ProxyServer proxy is running on.")]
		public int ProxyPort {
		  get {
		   return _ProxyPort;
		  }
		  set {
			   // Clear and Remove write 80 into the field without recording it, so a fresh builder
			   // reads 80 here but emits no proxy port.
			   _ProxyPort = value;
			   SetValue("Proxy Port", value);
			}
		}
		/// <summary>
		/// The hostname or IP address of a proxy to route HTTP traffic through.
		/// </summary>
		[DefaultValue("")]
		[DisplayName("Proxy Server")]
		[Description("The hostname or IP address of a proxy to route HTTP traffic through.")]
		[Category("Proxy")]
		[RefreshProperties(RefreshProperties.All)]
		public string ProxyServer {
		  get {
		   return _ProxyServer;
		  }
		  set {
			   _ProxyServer = value;
			   SetValue("Proxy Server", value);
			}
		}
		/// <summary>
		/// The SSL type to use when connecting to the ProxyServer proxy.
		/// </summary>
		[Category("Proxy")]
		[DisplayName("Proxy SSL Type")]
		[CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
		[TypeConverter(typeof(D365FinOpConnectionStringBuilderConverter))]
		[Description("The SSL type to use when connecting to the ProxyServer proxy.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("AUTO")]
		public string ProxySSLType {
		  get {
		   return _ProxySSLType;
		  }
		  set {
			   _ProxySSLType = value;
			   SetValue("Proxy SSL Type", value);
			}
		}
		/// <summary>
		/// A user name to be used to authenticate to the ProxyServer proxy.
		/// </summary>
		[Category("Proxy")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("Proxy User")]
		[Description("A user name to be used to authenticate to the ProxyServer proxy.")]
		public string ProxyUser {
		  get {
		   return _ProxyUser;
		  }
		  set {
			   _ProxyUser = value;
			   SetValue("Proxy User", value);
			}
		}
		#endregion //Proxy Properties

		#region "Schema"

		/// <summary>
		/// Schema option fields. _Location has a path default, and _Tables and _Views default to
		/// empty.
		/// </summary>
		private string _Location;
		private string _Tables;
		private string _Views;

		/// <summary>
		/// A path to the directory that contains the schema files defining tables, views, and stored procedures.
		/// </summary>
		[Category("Schema")]
		[RefreshProperties(RefreshProperties.All)]
		[Editor(typeof(FolderSelector), typeof(UITypeEditor))]
		[Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
		[DisplayName("Location")]
		[DefaultValue("%APPDATA%\\EvdeFen\\D365FinOp Data Provider\\Schema")]
		public string Location {
		  get {
		   return _Location;
		  }
		  set {
			   _Location = value;
			   SetValue("Location", value);
			}
		}
		/// <summary>
		/// This property restricts the tables reported to a subset of the available tables. For example, Tables=TableA,TableB,TableC.
		/// </summary>
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("This property restricts the tables reported to a subset of the available tables. For example, Tables=TableA,TableB,TableC.")]
		[Category("Schema")]
		[DisplayName("Tables")]
		public string Tables {
		  get {
		   return _Tables;
		  }
		  set {
			   // The comma-separated list is kept whole; TryGetValue and the ConnectionString
			   // getter return it unsplit.
			   _Tables = value;
			   SetValue("Tables", value);
			}
		}
		/// <summary>
		/// Restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[Description("Restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC.")]
		[Category("Schema")]
		[DisplayName("Views")]
		[DefaultValue("")]
		public string Views {
		  get {
		   return _Views;
		  }
		  set {
			   _Views = value;
			   SetValue("Views", value);
			}
		}
		#endregion //Schema Properties

		#region "SSL"

		private string _SSLServerCert;

		/// <summary>
		/// The certificate to be accepted from the server when connecting using TLS/SSL.
		/// </summary>
		[Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(UITypeEditor))]
		[DefaultValue("")]
		[Category("SSL")]
		[DisplayName("SSL Server Cert")]
		[Description("The certificate to be accepted from the server when connecting using TLS/SSL.")]
		[RefreshProperties(RefreshProperties.All)]
		public string SSLServerCert {
		  get {
		   return _SSLServerCert;
		  }
		  set {
			   // Multi-line certificate text is stored as is, and its line breaks pass into the
			   // base dictionary unchanged.
			   _SSLServerCert = value;
			   SetValue("SSL Server Cert", value);
			}
		}
		#endregion //SSL Properties

		/// <summary>
		/// Holds values for keys that have no typed property, stored under the normalised key
		/// (lowercase, no spaces). It is created on first use and dropped by Clear.
		/// </summary>
		private Dictionary<string, string> _undocumentedProperties;
		/// <summary>
		/// Per-instance cache of the allowed undocumented key names. It is built once from
		/// GetDefaultUndocumentedPropertyList and is not reset by Clear.
		/// </summary>
		private List<string> _providerUndocumentedPropertyList;

		/// <summary>
		/// Reads and writes go through TryGetValue and TrySetValue, so the keyword may use any
		/// spacing and case: this["maxrows"], this["Max Rows"] and this["MAX ROWS"] reach the same
		/// property.
		/// </summary>
		public override object this[string key] {
			get {
			  object value = null;
			  // A known key returns true even if never set, so reading gives the field default
			  // instead of throwing. Typed options come back boxed as bool or int, and listed
			  // undocumented keys with no value come back as null.
			  if (TryGetValue(key, out value)) {
				return value;
			  } else {
				// Thrown only for keys that are not typed options, not in the undocumented list
				// and not prefixed with _persist_.
				throw InvalidKeyword(key);
			  }
			}
			set {
				// TrySetValue can also throw on its own: Convert.ToBoolean and Convert.ToInt32
				// raise FormatException for text such as yes or 1.5, and that exception passes
				// through unchanged.
				if (!TrySetValue(key, value)) {
				  throw InvalidKeyword(key);
				}
			}
		}

		/// <summary>
		/// Empties the base dictionary and resets each field to the same default that its
		/// DefaultValue attribute and Remove use. Afterwards the ConnectionString getter appends no
		/// typed option.
		/// </summary>
		public override void Clear() {
			// base.Clear runs first so the dictionary is empty before defaults are written. The
			// fields are then assigned directly rather than through the properties; going through
			// the setters would call SetValue, record every default, and make every option appear
			// in ConnectionString.
			base.Clear();
			_ADFSServer = "";
			_AuthScheme = "AzureAD";
			_AutoCache = false;
			_AzureEnvironment = "GLOBAL";
			_AzureTenant = "";
			_CacheConnection = "";
			_CacheLocation = @"%APPDATA%\EvdeFen\D365FinOp Data Provider";
			_CacheMetadata = false;
			_CacheProvider = "";
			_CacheTolerance = 600;
			_CallbackURL = "";
			_CrossCompany = false;
			_DefaultDomain = "";
			_Edition = "Online";
			_EnableForeignKeyDetection = false;
			_FirewallPassword = "";
			_FirewallPort = 0;
			_FirewallServer = "";
			_FirewallType = "NONE";
			_FirewallUser = "";
			_IncludeDualTable = false;
			_IncludeNavigationProperties = false;
			_InitiateOAuth = "OFF";
			_LimitKeySize = 255;
			_Location = @"%APPDATA%\EvdeFen\D365FinOp Data Provider\Schema";
			_Logfile = "";
			_LogModules = "";
			_MapToInt = false;
			_MapToLongVarchar = "-1";
			_MapToWVarchar = true;
			_MaximumColumnSize = 16000;
			_MaxLogFileCount = -1;
			_MaxLogFileSize = "100MB";
			_MaxRows = -1;
			_OAuthAccessToken = "";
			_OAuthClientId = "";
			_OAuthClientSecret = "";
			_OAuthExpiresIn = "";
			_OAuthGrantType = "CODE";
			_OAuthRefreshToken = "";
			_OAuthSettingsLocation = @"%APPDATA%\EvdeFen\D365FinOp Data Provider\OAuthSettings.txt";
			_OAuthTokenTimestamp = "";
			_OAuthVerifier = "";
			_Offline = false;
			_OrganizationURL = "";
			_Other = "";
			_ProxyAuthScheme = "BASIC";
			_ProxyAutoDetect = true;
			_ProxyExceptions = "";
			_ProxyPassword = "";
			_ProxyPort = 80;
			_ProxyServer = "";
			_ProxySSLType = "AUTO";
			_ProxyUser = "";
			_PseudoColumns = "";
			_Readonly = false;
			_RTK = "";
			_SSLServerCert = "";
			_SupportEnhancedSQL = true;
			_Tables = "";
			_Timeout = 60;
			_UpperCaseIdentifiers = false;
			_UseClientSidePaging = true;
			_UseDynamicStoredProcedures = false;
			_Verbosity = "1";
			_Views = "";
			// Dropping the dictionary removes the undocumented and _persist_ values, and
			// UndocumentedProperties creates a new empty one on next access. The allowed-name list
			// is left as it is.
			_undocumentedProperties = null;
		}
		/// <summary>
		/// Filled lazily by Keys and reused afterwards; wrapping it as read-only means callers
		/// cannot add keywords through it.
		/// </summary>
		private ReadOnlyCollection<string> _validKeyWords = null;
		/// <summary>
		/// Static and shared by all instances. Remove, TryGetValue and TrySetValue use it to delete
		/// every whitespace run, so Auth Scheme, Auth  Scheme and AuthScheme all normalise to
		/// authscheme.
		/// </summary>
		private static Regex regex = new Regex(@"\s+");//match whitespaces
		/// <summary>
		/// An ordinal, case-insensitive comparer for the keyword chains; culture plays no part, so
		/// matching is the same under every system locale.
		/// </summary>
		private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;
		/// <summary>
		/// Lists only the typed options, by display name; undocumented and _persist_ keys are never
		/// included, even when set. The ConnectionString getter relies on this list for both which
		/// options it checks and the order in which it writes them.
		/// </summary>
		public override ICollection Keys {
			get {
			  // The list is built on the first call and fixed from then on, so later calls return
			  // the same collection.
			  if (_validKeyWords == null) {
				List<string> tempKeys = new List<string>();
				tempKeys.Add("ADFS Server");
				tempKeys.Add("Auth Scheme");
				tempKeys.Add("Auto Cache");
				tempKeys.Add("Azure Environment");
				tempKeys.Add("Azure Tenant");
				tempKeys.Add("Cache Connection");
				tempKeys.Add("Cache Location");
				tempKeys.Add("Cache Metadata");
				tempKeys.Add("Cache Provider");
				tempKeys.Add("Cache Tolerance");
				tempKeys.Add("Callback URL");
				tempKeys.Add("Cross Company");
				tempKeys.Add("Default Domain");
				tempKeys.Add("Edition");
				tempKeys.Add("Enable Foreign Key Detection");
				tempKeys.Add("Firewall Password");
				tempKeys.Add("Firewall Port");
				tempKeys.Add("Firewall Server");
				tempKeys.Add("Firewall Type");
				tempKeys.Add("Firewall User");
				tempKeys.Add("Include Dual Table");
				tempKeys.Add("Include Navigation Properties");
				tempKeys.Add("Initiate OAuth");
				tempKeys.Add("Limit Key Size");
				tempKeys.Add("Location");
				tempKeys.Add("Logfile");
				tempKeys.Add("Log Modules");
				tempKeys.Add("Map To Int");
				tempKeys.Add("Map To Long Varchar");
				tempKeys.Add("Map To WVarchar");
				tempKeys.Add("Maximum Column Size");
				tempKeys.Add("Max Log File Count");
				tempKeys.Add("Max Log File Size");
				tempKeys.Add("Max Rows");
				tempKeys.Add("OAuth Access Token");
				tempKeys.Add("OAuth Client Id");
				tempKeys.Add("OAuth Client Secret");
				tempKeys.Add("OAuth Expires In");
				tempKeys.Add("OAuth Grant Type");
				tempKeys.Add("OAuth Refresh Token");
				tempKeys.Add("OAuth Settings Location");
				tempKeys.Add("OAuth Token Timestamp");
				tempKeys.Add("OAuth Verifier");
				tempKeys.Add("Offline");
				tempKeys.Add("Organization URL");
				tempKeys.Add("Other");
				tempKeys.Add("Proxy Auth Scheme");
				tempKeys.Add("Proxy Auto Detect");
				tempKeys.Add("Proxy Exceptions");
				tempKeys.Add("Proxy Password");
				tempKeys.Add("Proxy Port");
				tempKeys.Add("Proxy Server");
				tempKeys.Add("Proxy SSL Type");
				tempKeys.Add("Proxy User");
				tempKeys.Add("Pseudo Columns");
				tempKeys.Add("Readonly");
				tempKeys.Add("RTK");
				tempKeys.Add("SSL Server Cert");
				tempKeys.Add("Support Enhanced SQL");
				tempKeys.Add("Tables");
				tempKeys.Add("Timeout");
				tempKeys.Add("Upper Case Identifiers");
				tempKeys.Add("Use Client Side Paging");
				tempKeys.Add("Use Dynamic Stored Procedures");
				tempKeys.Add("Verbosity");
				tempKeys.Add("Views");

				// The array copy inside a ReadOnlyCollection is what later calls return, so the
				// temporary list is not kept.
				_validKeyWords = new ReadOnlyCollection<string>(tempKeys.ToArray());
			}
			return _validKeyWords;
		  }
		}

		/// <summary>
		/// A hidden key is dropped from UndocumentedProperties first and gives true. For any other key:
		/// Removes an explicitly set option and restores its field default. Only the spaced display
		/// name matches: "Max Rows" is removed, but "MaxRows" returns false.
		/// </summary>
		public override bool Remove(string key) {
			// The normalised form is checked first, so Remove("Batch Size") or
			// Remove("_persist_x") drops a stored undocumented value and returns true without
			// touching the typed options. The dictionary is created here if it does not yet exist.
			if (UndocumentedProperties.Remove(regex.Replace(key, string.Empty).ToLowerInvariant())) {
				return true;
			}
			// Each branch needs both a name match and a successful base.Remove. When the option
			// was never set, base.Remove is false and evaluation falls through to the final else,
			// so Remove("Timeout") on a fresh builder returns false and leaves the field alone.
			// The comparer ignores case, so "ADFS SERVER" also matches.
			if (_comparer.Compare(key, "ADFS Server") == 0 && base.Remove(key)) {
				// Writing the default back keeps the field consistent with Clear and with the
				// DefaultValue attribute on ADFSServer.
				_ADFSServer = "";
			} else if (_comparer.Compare(key, "Auth Scheme") == 0 && base.Remove(key)) {
				_AuthScheme = "AzureAD";
			} else if (_comparer.Compare(key, "Auto Cache") == 0 && base.Remove(key)) {
				_AutoCache = false;
			} else if (_comparer.Compare(key, "Azure Environment") == 0 && base.Remove(key)) {
				_AzureEnvironment = "GLOBAL";
			} else if (_comparer.Compare(key, "Azure Tenant") == 0 && base.Remove(key)) {
				_AzureTenant = "";
			} else if (_comparer.Compare(key, "Cache Connection") == 0 && base.Remove(key)) {
				_CacheConnection = "";
			} else if (_comparer.Compare(key, "Cache Location") == 0 && base.Remove(key)) {
				// This path must match Clear and the CacheLocation DefaultValue exactly; the
				// verbatim string here and the escaped string in the attribute denote the same
				// text.
				_CacheLocation = @"%APPDATA%\EvdeFen\D365FinOp Data Provider";
			} else if (_comparer.Compare(key, "Cache Metadata") == 0 && base.Remove(key)) {
				_CacheMetadata = false;
			} else if (_comparer.Compare(key, "Cache Provider") == 0 && base.Remove(key)) {
				_CacheProvider = "";
			} else if (_comparer.Compare(key, "Cache Tolerance") == 0 && base.Remove(key)) {
				_CacheTolerance = 600;
			} else if (_comparer.Compare(key, "Callback URL") == 0 && base.Remove(key)) {
				_CallbackURL = "";
			} else if (_comparer.Compare(key, "Cross Company") == 0 && base.Remove(key)) {
				_CrossCompany = false;
			} else if (_comparer.Compare(key, "Default Domain") == 0 && base.Remove(key)) {
				_DefaultDomain = "";
			} else if (_comparer.Compare(key, "Edition") == 0 && base.Remove(key)) {
				_Edition = "Online";
			} else if (_comparer.Compare(key, "Enable Foreign Key Detection") == 0 && base.Remove(key)) {
				_EnableForeignKeyDetection = false;
			} else if (_comparer.Compare(key, "Firewall Password") == 0 && base.Remove(key)) {
				_FirewallPassword = "";
			} else if (_comparer.Compare(key, "Firewall Port") == 0 && base.Remove(key)) {
				_FirewallPort = 0;
			} else if (_comparer.Compare(key, "Firewall Server") == 0 && base.Remove(key)) {
				_FirewallServer = "";
			} else if (_comparer.Compare(key, "Firewall Type") == 0 && base.Remove(key)) {
				_FirewallType = "NONE";
			} else if (_comparer.Compare(key, "Firewall User") == 0 && base.Remove(key)) {
				_FirewallUser = "";
			} else if (_comparer.Compare(key, "Include Dual Table") == 0 && base.Remove(key)) {
				_IncludeDualTable = false;
			} else if (_comparer.Compare(key, "Include Navigation Properties") == 0 && base.Remove(key)) {
				_IncludeNavigationProperties = false;
			} else if (_comparer.Compare(key, "Initiate OAuth") == 0 && base.Remove(key)) {
				_InitiateOAuth = "OFF";
			} else if (_comparer.Compare(key, "Limit Key Size") == 0 && base.Remove(key)) {
				_LimitKeySize = 255;
			} else if (_comparer.Compare(key, "Location") == 0 && base.Remove(key)) {
				_Location = @"%APPDATA%\EvdeFen\D365FinOp Data Provider\Schema";
			} else if (_comparer.Compare(key, "Logfile") == 0 && base.Remove(key)) {
				_Logfile = "";
			} else if (_comparer.Compare(key, "Log Modules") == 0 && base.Remove(key)) {
				_LogModules = "";
			} else if (_comparer.Compare(key, "Map To Int") == 0 && base.Remove(key)) {
				_MapToInt = false;
			} else if (_comparer.Compare(key, "Map To Long Varchar") == 0 && base.Remove(key)) {
				_MapToLongVarchar = "-1";
			} else if (_comparer.Compare(key, "Map To WVarchar") == 0 && base.Remove(key)) {
				// Defaults that are true, like this one, are restored as true, not as the bool
				// zero value.
				_MapToWVarchar = true;
			} else if (_comparer.Compare(key, "Maximum Column Size") == 0 && base.Remove(key)) {
				_MaximumColumnSize = 16000;
			} else if (_comparer.Compare(key, "Max Log File Count") == 0 && base.Remove(key)) {
				_MaxLogFileCount = -1;
			} else if (_comparer.Compare(key, "Max Log File Size") == 0 && base.Remove(key)) {
				_MaxLogFileSize = "100MB";
			} else if (_comparer.Compare(key, "Max Rows") == 0 && base.Remove(key)) {
				// Restores -1, the same value Clear writes and the DefaultValue attribute
				// declares.
				_MaxRows = -1;
			} else if (_comparer.Compare(key, "OAuth Access Token") == 0 && base.Remove(key)) {
				_OAuthAccessToken = "";
			} else if (_comparer.Compare(key, "OAuth Client Id") == 0 && base.Remove(key)) {
				_OAuthClientId = "";
			} else if (_comparer.Compare(key, "OAuth Client Secret") == 0 && base.Remove(key)) {
				_OAuthClientSecret = "";
			} else if (_comparer.Compare(key, "OAuth Expires In") == 0 && base.Remove(key)) {
				_OAuthExpiresIn = "";
			} else if (_comparer.Compare(key, "OAuth Grant Type") == 0 && base.Remove(key)) {
				_OAuthGrantType = "CODE";
			} else if (_comparer.Compare(key, "OAuth Refresh Token") == 0 && base.Remove(key)) {
				_OAuthRefreshToken = "";
			} else if (_comparer.Compare(key, "OAuth Settings Location") == 0 && base.Remove(key)) {
				_OAuthSettingsLocation = @"%APPDATA%\EvdeFen\D365FinOp Data Provider\OAuthSettings.txt";
			} else if (_comparer.Compare(key, "OAuth Token Timestamp") == 0 && base.Remove(key)) {
				_OAuthTokenTimestamp = "";
			} else if (_comparer.Compare(key, "OAuth Verifier") == 0 && base.Remove(key)) {
				_OAuthVerifier = "";
			} else if (_comparer.Compare(key, "Offline") == 0 && base.Remove(key)) {
				_Offline = false;
			} else if (_comparer.Compare(key, "Organization URL") == 0 && base.Remove(key)) {
				_OrganizationURL = "";
			} else if (_comparer.Compare(key, "Other") == 0 && base.Remove(key)) {
				_Other = "";
			} else if (_comparer.Compare(key, "Proxy Auth Scheme") == 0 && base.Remove(key)) {
				_ProxyAuthScheme = "BASIC";
			} else if (_comparer.Compare(key, "Proxy Auto Detect") == 0 && base.Remove(key)) {
				_ProxyAutoDetect = true;
			} else if (_comparer.Compare(key, "Proxy Exceptions") == 0 && base.Remove(key)) {
				_ProxyExceptions = "";
			} else if (_comparer.Compare(key, "Proxy Password") == 0 && base.Remove(key)) {
				_ProxyPassword = "";
			} else if (_comparer.Compare(key, "Proxy Port") == 0 && base.Remove(key)) {
				_ProxyPort = 80;
			} else if (_comparer.Compare(key, "Proxy Server") == 0 && base.Remove(key)) {
				_ProxyServer = "";
			} else if (_comparer.Compare(key, "Proxy SSL Type") == 0 && base.Remove(key)) {
				_ProxySSLType = "AUTO";
			} else if (_comparer.Compare(key, "Proxy User") == 0 && base.Remove(key)) {
				_ProxyUser = "";
			} else if (_comparer.Compare(key, "Pseudo Columns") == 0 && base.Remove(key)) {
				_PseudoColumns = "";
			} else if (_comparer.Compare(key, "Readonly") == 0 && base.Remove(key)) {
				_Readonly = false;
			} else if (_comparer.Compare(key, "RTK") == 0 && base.Remove(key)) {
				_RTK = "";
			} else if (_comparer.Compare(key, "SSL Server Cert") == 0 && base.Remove(key)) {
				_SSLServerCert = "";
			} else if (_comparer.Compare(key, "Support Enhanced SQL") == 0 && base.Remove(key)) {
				_SupportEnhancedSQL = true;
			} else if (_comparer.Compare(key, "Tables") == 0 && base.Remove(key)) {
				_Tables = "";
			} else if (_comparer.Compare(key, "Timeout") == 0 && base.Remove(key)) {
				_Timeout = 60;
			} else if (_comparer.Compare(key, "Upper Case Identifiers") == 0 && base.Remove(key)) {
				_UpperCaseIdentifiers = false;
			} else if (_comparer.Compare(key, "Use Client Side Paging") == 0 && base.Remove(key)) {
				_UseClientSidePaging = true;
			} else if (_comparer.Compare(key, "Use Dynamic Stored Procedures") == 0 && base.Remove(key)) {
				_UseDynamicStoredProcedures = false;
			} else if (_comparer.Compare(key, "Verbosity") == 0 && base.Remove(key)) {
				_Verbosity = "1";
			} else if (_comparer.Compare(key, "Views") == 0 && base.Remove(key)) {
				_Views = "";
			} else { return false; }
			// True means a stored value was dropped: the field now holds its default, and
			// ConnectionString no longer emits the option.
			return true;
		}

		/// <summary>
		/// Answers whether a keyword is recognised, not whether it holds a value: every typed
		/// option matches in compact or spaced form, ignoring case, even on a fresh builder.
		/// Whitespace is not stripped here, so Auth  Scheme with two spaces misses these tests
		/// although TryGetValue accepts it.
		/// </summary>
		public override bool ContainsKey(string keyword) {
			if (_comparer.Compare(keyword, "ADFSServer") == 0 || _comparer.Compare(keyword, "ADFS Server") == 0) {
				return true;
			}
			if (_comparer.Compare(keyword, "AuthScheme") == 0 || _comparer.Compare(keyword, "Auth Scheme") == 0) {
				return true;
			}
			if (_comparer.Compare(keyword, "AutoCache") == 0 || _comparer.Compare(keyword, "Auto Cache") == 0) {
				return true;
			}
			if (_comparer.Compare(keyword, "AzureEnvironment") == 0 || _comparer.Compare(keyword, "Azure Environment") == 0) {
				return true;
			}
			if (_comparer.Compare(keyword, "AzureTenant") == 0 || _comparer.Compare(keyword, "Azure Tenant") == 0) {
				return true;
			}
			if (_comparer.Compare(keyword, "CacheConnection") == 0 || _comparer.Compare(keyword, "Cache Connection") == 0) {
				return true;
			}
			if (_comparer.Compare(keyword, "CacheLocation") == 0 || _comparer.Compare(keyword, "Cache Location") == 0) {
				return true;
			}
			if (_comparer.Compare(keyword, "CacheMetadata") == 0 || _comparer.Compare(keyword, "Cache Metadata") == 0) {
				return true;
			}
			if (_comparer.Compare(keyword, "CacheProvider") == 0 || _comparer.Compare(keyword, "Cache Provider") == 0) {
				return true;
			}
			if (_comparer.Compare(keyword, "CacheTolerance") == 0 || _comparer.Compare(keyword, "Cache Tolerance") == 0) {
				return true;
			}
			if (_comparer.Compare(keyword, "CallbackURL") == 0 || _comparer.Compare(keyword, "Callback URL") == 0) {
				return true;
			}
			if (_comparer.Compare(keyword, "CrossCompany") == 0 || _comparer.Compare(keyword, "Cross Company") == 0) {
				return true;
			}
			if (_comparer.Compare(keyword, "DefaultDomain") == 0 || _comparer.Compare(keyword, "Default Domain") == 0) {
				return true;
			}
			// Edition has no space in its display name, so both tests compare the same string and
			// the first alone decides.
			if (_comparer.Compare(keyword, "Edition") == 0 || _comparer.Compare(keyword, "Edition") == 0) {
				return true;
			}
			if (_comparer.Compare(keyword, "EnableForeignKeyDetection") == 0 || _comparer.Compare(keyword, "Enable Foreign Key Detection") == 0) {
				return true;
			}
			if (_comparer.Compare(keyword, "FirewallPassword") == 0 || _comparer.Compare(keyword, "Firewall Password") == 0) {
				return true;
			}
			if (_comparer.Compare(keyword, "FirewallPort") == 0 || _comparer.Compare(keyword, "Firewall Port") == 0) {
				return true;
			}
			if (_comparer.Compare(keyword, "FirewallServer") == 0 || _comparer.Compare(keyword, "Firewall Server") == 0) {
				return true;
			}
			if (_comparer.Compare(keyword, "FirewallType") == 0 || _comparer.Compare(keyword, "Firewall Type") == 0) {
				return true;
			}
			if (_comparer.Compare(keyword, "FirewallUser") == 0 || _comparer.Compare(keyword, "Firewall User") == 0) {
				return true;
			}
			if (_comparer.Compare(keyword, "IncludeDualTable") == 0 || _comparer.Compare(keyword, "Include Dual Table") == 0) {
				return true;
			}
			if (_comparer.Compare(keyword, "IncludeNavigationProperties") == 0 || _comparer.Compare(keyword, "Include Navigation Properties") == 0) {
				return true;
			}
			if (_comparer.Compare(keyword, "InitiateOAuth") == 0 || _comparer.Compare(keyword, "Initiate OAuth") == 0) {
				return true;
			}
			if (_comparer.Compare(keyword, "LimitKeySize") == 0 || _comparer.Compare(keyword, "Limit Key Size") == 0) {
				return true;
			}
			if (_comparer.Compare(keyword, "Location") == 0 || _comparer.Compare(keyword, "Location") == 0) {
				return true;
			}
			if (_comparer.Compare(keyword, "Logfile") == 0 || _comparer.Compare(keyword, "Logfile") == 0) {
				return true;
			}
			if (_comparer.Compare(keyword, "LogModules") == 0 || _comparer.Compare(keyword, "Log Modules") == 0) {
				return true;
			}
			if (_comparer.Compare(keyword, "MapToInt") == 0 || _comparer.Compare(keyword, "Map To Int") == 0) {
				return true;
			}
			if (_comparer.Compare(keyword, "MapToLongVarchar") == 0 || _comparer.Compare(keyword, "Map To Long Varchar") == 0) {
				return true;
			}
			if (_comparer.Compare(keyword, "MapToWVarchar") == 0 || _comparer.Compare(keyword, "Map To WVarchar") == 0) {
				return true;
			}
			if (_comparer.Compare(keyword, "MaximumColumnSize") == 0 || _comparer.Compare(keyword, "Maximum Column Size") == 0) {
				return true;
			}
			if (_comparer.Compare(keyword, "MaxLogFileCount") == 0 || _comparer.Compare(keyword, "Max Log File Count") == 0) {
				return true;
			}
			if (_comparer.Compare(keyword, "MaxLogFileSize") == 0 || _comparer.Compare(keyword, "Max Log File Size") == 0) {
				return true;
			}
			if (_comparer.Compare(keyword, "MaxRows") == 0 || _comparer.Compare(keyword, "Max Rows") == 0) {
				return true;
			}
			if (_comparer.Compare(keyword, "OAuthAccessToken") == 0 || _comparer.Compare(keyword, "OAuth Access Token") == 0) {
				return true;
			}
			if (_comparer.Compare(keyword, "OAuthClientId") == 0 || _comparer.Compare(keyword, "OAuth Client Id") == 0) {
				return true;
			}
			if (_comparer.Compare(keyword, "OAuthClientSecret") == 0 || _comparer.Compare(keyword, "OAuth Client Secret") == 0) {
				return true;
			}
			if (_comparer.Compare(keyword, "OAuthExpiresIn") == 0 || _comparer.Compare(keyword, "OAuth Expires In") == 0) {
				return true;
			}
			if (_comparer.Compare(keyword, "OAuthGrantType") == 0 || _comparer.Compare(keyword, "OAuth Grant Type") == 0) {
				return true;
			}
			if (_comparer.Compare(keyword, "OAuthRefreshToken") == 0 || _comparer.Compare(keyword, "OAuth Refresh Token") == 0) {
				return true;
			}
			if (_comparer.Compare(keyword, "OAuthSettingsLocation") == 0 || _comparer.Compare(keyword, "OAuth Settings Location") == 0) {
				return true;
			}
			if (_comparer.Compare(keyword, "OAuthTokenTimestamp") == 0 || _comparer.Compare(keyword, "OAuth Token Timestamp") == 0) {
				return true;
			}
			if (_comparer.Compare(keyword, "OAuthVerifier") == 0 || _comparer.Compare(keyword, "OAuth Verifier") == 0) {
				return true;
			}
			if (_comparer.Compare(keyword, "Offline") == 0 || _comparer.Compare(keyword, "Offline") == 0) {
				return true;
			}
			if (_comparer.Compare(keyword, "OrganizationURL") == 0 || _comparer.Compare(keyword, "Organization URL") == 0) {
				return true;
			}
			if (_comparer.Compare(keyword, "Other") == 0 || _comparer.Compare(keyword, "Other") == 0) {
				return true;
			}
			if (_comparer.Compare(keyword, "ProxyAuthScheme") == 0 || _comparer.Compare(keyword, "Proxy Auth Scheme") == 0) {
				return true;
			}
			if (_comparer.Compare(keyword, "ProxyAutoDetect") == 0 || _comparer.Compare(keyword, "Proxy Auto Detect") == 0) {
				return true;
			}
			if (_comparer.Compare(keyword, "ProxyExceptions") == 0 || _comparer.Compare(keyword, "Proxy Exceptions") == 0) {
				return true;
			}
			if (_comparer.Compare(keyword, "ProxyPassword") == 0 || _comparer.Compare(keyword, "Proxy Password") == 0) {
				return true;
			}
			if (_comparer.Compare(keyword, "ProxyPort") == 0 || _comparer.Compare(keyword, "Proxy Port") == 0) {
				return true;
			}
			if (_comparer.Compare(keyword, "ProxyServer") == 0 || _comparer.Compare(keyword, "Proxy Server") == 0) {
				return true;
			}
			if (_comparer.Compare(keyword, "ProxySSLType") == 0 || _comparer.Compare(keyword, "Proxy SSL Type") == 0) {
				return true;
			}
			if (_comparer.Compare(keyword, "ProxyUser") == 0 || _comparer.Compare(keyword, "Proxy User") == 0) {
				return true;
			}
			if (_comparer.Compare(keyword, "PseudoColumns") == 0 || _comparer.Compare(keyword, "Pseudo Columns") == 0) {
				return true;
			}
			if (_comparer.Compare(keyword, "Readonly") == 0 || _comparer.Compare(keyword, "Readonly") == 0) {
				return true;
			}
			if (_comparer.Compare(keyword, "RTK") == 0 || _comparer.Compare(keyword, "RTK") == 0) {
				return true;
			}
			if (_comparer.Compare(keyword, "SSLServerCert") == 0 || _comparer.Compare(keyword, "SSL Server Cert") == 0) {
				return true;
			}
			if (_comparer.Compare(keyword, "SupportEnhancedSQL") == 0 || _comparer.Compare(keyword, "Support Enhanced SQL") == 0) {
				return true;
			}
			if (_comparer.Compare(keyword, "Tables") == 0 || _comparer.Compare(keyword, "Tables") == 0) {
				return true;
			}
			if (_comparer.Compare(keyword, "Timeout") == 0 || _comparer.Compare(keyword, "Timeout") == 0) {
				return true;
			}
			if (_comparer.Compare(keyword, "UpperCaseIdentifiers") == 0 || _comparer.Compare(keyword, "Upper Case Identifiers") == 0) {
				return true;
			}
			if (_comparer.Compare(keyword, "UseClientSidePaging") == 0 || _comparer.Compare(keyword, "Use Client Side Paging") == 0) {
				return true;
			}
			if (_comparer.Compare(keyword, "UseDynamicStoredProcedures") == 0 || _comparer.Compare(keyword, "Use Dynamic Stored Procedures") == 0) {
				return true;
			}
			if (_comparer.Compare(keyword, "Verbosity") == 0 || _comparer.Compare(keyword, "Verbosity") == 0) {
				return true;
			}
			if (_comparer.Compare(keyword, "Views") == 0 || _comparer.Compare(keyword, "Views") == 0) {
				return true;
			}
		  // Undocumented and _persist_ keys are not matched above, and they live in
		  // UndocumentedProperties rather than in the base dictionary this falls back to.
		  // ContainsKey("batchsize") is therefore false even after this["batchsize"] was set.
		  return base.ContainsKey(keyword);
		}

		/// <summary>
		/// This only creates the exception; the indexer throws it. The keyword appears as the
		/// caller passed it, before whitespace stripping, for example Keyword not supported: 'Bad
		/// Key'.
		/// </summary>
		private Exception InvalidKeyword(string keyword) {
			return new ArgumentException(string.Format(System.Globalization.CultureInfo.CurrentCulture, "Keyword not supported: '{0}'", keyword));
		}

		/// <summary>
		/// Writes through base[key] explicitly, so the value lands in the base dictionary under the
		/// display name. Calling this[key] instead would re-enter TrySetValue, then the property
		/// setter, then SetValue again without end. Non-null values become text via
		/// Convert.ToString, so false becomes False and 600 becomes 600.
		/// </summary>
		private void SetValue(string key, object value) {
			base[key] = (value == null) ? null : Convert.ToString(value);
		}

		public override bool TryGetValue(string key, out object value) {
			// Normalises before matching by removing whitespace and lowercasing, so Cache
			// Tolerance and CACHETOLERANCE both become cachetolerance. A null key makes
			// regex.Replace throw ArgumentNullException.
			key = regex.Replace(key, string.Empty).ToLowerInvariant();
			// Set up front so that every false result comes with null.
			value = null;
			if (_comparer.Compare(key, "adfsserver") == 0) {
			  // Values come from the properties, not from the base dictionary, so an option that
			  // was never set still returns its default and true.
			  value = this.ADFSServer;
			  return true;
			}
			if (_comparer.Compare(key, "authscheme") == 0) {
			  value = this.AuthScheme;
			  return true;
			}
			if (_comparer.Compare(key, "autocache") == 0) {
			  // Bool and int options are returned boxed in their own type; callers wanting text
			  // must convert them, as the ConnectionString getter does with the invariant culture.
			  value = this.AutoCache;
			  return true;
			}
			if (_comparer.Compare(key, "azureenvironment") == 0) {
			  value = this.AzureEnvironment;
			  return true;
			}
			if (_comparer.Compare(key, "azuretenant") == 0) {
			  value = this.AzureTenant;
			  return true;
			}
			if (_comparer.Compare(key, "cacheconnection") == 0) {
			  value = this.CacheConnection;
			  return true;
			}
			if (_comparer.Compare(key, "cachelocation") == 0) {
			  value = this.CacheLocation;
			  return true;
			}
			if (_comparer.Compare(key, "cachemetadata") == 0) {
			  value = this.CacheMetadata;
			  return true;
			}
			if (_comparer.Compare(key, "cacheprovider") == 0) {
			  value = this.CacheProvider;
			  return true;
			}
			if (_comparer.Compare(key, "cachetolerance") == 0) {
			  value = this.CacheTolerance;
			  return true;
			}
			if (_comparer.Compare(key, "callbackurl") == 0) {
			  value = this.CallbackURL;
			  return true;
			}
			if (_comparer.Compare(key, "crosscompany") == 0) {
			  value = this.CrossCompany;
			  return true;
			}
			if (_comparer.Compare(key, "defaultdomain") == 0) {
			  value = this.DefaultDomain;
			  return true;
			}
			if (_comparer.Compare(key, "edition") == 0) {
			  value = this.Edition;
			  return true;
			}
			if (_comparer.Compare(key, "enableforeignkeydetection") == 0) {
			  value = this.EnableForeignKeyDetection;
			  return true;
			}
			if (_comparer.Compare(key, "firewallpassword") == 0) {
			  value = this.FirewallPassword;
			  return true;
			}
			if (_comparer.Compare(key, "firewallport") == 0) {
			  value = this.FirewallPort;
			  return true;
			}
			if (_comparer.Compare(key, "firewallserver") == 0) {
			  value = this.FirewallServer;
			  return true;
			}
			if (_comparer.Compare(key, "firewalltype") == 0) {
			  value = this.FirewallType;
			  return true;
			}
			if (_comparer.Compare(key, "firewalluser") == 0) {
			  value = this.FirewallUser;
			  return true;
			}
			if (_comparer.Compare(key, "includedualtable") == 0) {
			  value = this.IncludeDualTable;
			  return true;
			}
			if (_comparer.Compare(key, "includenavigationproperties") == 0) {
			  value = this.IncludeNavigationProperties;
			  return true;
			}
			if (_comparer.Compare(key, "initiateoauth") == 0) {
			  value = this.InitiateOAuth;
			  return true;
			}
			if (_comparer.Compare(key, "limitkeysize") == 0) {
			  value = this.LimitKeySize;
			  return true;
			}
			if (_comparer.Compare(key, "location") == 0) {
			  value = this.Location;
			  return true;
			}
			if (_comparer.Compare(key, "logfile") == 0) {
			  value = this.Logfile;
			  return true;
			}
			if (_comparer.Compare(key, "logmodules") == 0) {
			  value = this.LogModules;
			  return true;
			}
			if (_comparer.Compare(key, "maptoint") == 0) {
			  value = this.MapToInt;
			  return true;
			}
			if (_comparer.Compare(key, "maptolongvarchar") == 0) {
			  value = this.MapToLongVarchar;
			  return true;
			}
			if (_comparer.Compare(key, "maptowvarchar") == 0) {
			  value = this.MapToWVarchar;
			  return true;
			}
			if (_comparer.Compare(key, "maximumcolumnsize") == 0) {
			  value = this.MaximumColumnSize;
			  return true;
			}
			if (_comparer.Compare(key, "maxlogfilecount") == 0) {
			  value = this.MaxLogFileCount;
			  return true;
			}
			if (_comparer.Compare(key, "maxlogfilesize") == 0) {
			  value = this.MaxLogFileSize;
			  return true;
			}
			if (_comparer.Compare(key, "maxrows") == 0) {
			  // For example, TryGetValue("Max Rows", out v) on a fresh builder gives v as -1 boxed
			  // as int and returns true.
			  value = this.MaxRows;
			  return true;
			}
			if (_comparer.Compare(key, "oauthaccesstoken") == 0) {
			  value = this.OAuthAccessToken;
			  return true;
			}
			if (_comparer.Compare(key, "oauthclientid") == 0) {
			  value = this.OAuthClientId;
			  return true;
			}
			if (_comparer.Compare(key, "oauthclientsecret") == 0) {
			  value = this.OAuthClientSecret;
			  return true;
			}
			if (_comparer.Compare(key, "oauthexpiresin") == 0) {
			  value = this.OAuthExpiresIn;
			  return true;
			}
			if (_comparer.Compare(key, "oauthgranttype") == 0) {
			  value = this.OAuthGrantType;
			  return true;
			}
			if (_comparer.Compare(key, "oauthrefreshtoken") == 0) {
			  value = this.OAuthRefreshToken;
			  return true;
			}
			if (_comparer.Compare(key, "oauthsettingslocation") == 0) {
			  value = this.OAuthSettingsLocation;
			  return true;
			}
			if (_comparer.Compare(key, "oauthtokentimestamp") == 0) {
			  value = this.OAuthTokenTimestamp;
			  return true;
			}
			if (_comparer.Compare(key, "oauthverifier") == 0) {
			  value = this.OAuthVerifier;
			  return true;
			}
			if (_comparer.Compare(key, "offline") == 0) {
			  value = this.Offline;
			  return true;
			}
			if (_comparer.Compare(key, "organizationurl") == 0) {
			  value = this.OrganizationURL;
			  return true;
			}
			if (_comparer.Compare(key, "other") == 0) {
			  value = this.Other;
			  return true;
			}
			if (_comparer.Compare(key, "proxyauthscheme") == 0) {
			  value = this.ProxyAuthScheme;
			  return true;
			}
			if (_comparer.Compare(key, "proxyautodetect") == 0) {
			  value = this.ProxyAutoDetect;
			  return true;
			}
			if (_comparer.Compare(key, "proxyexceptions") == 0) {
			  value = this.ProxyExceptions;
			  return true;
			}
			if (_comparer.Compare(key, "proxypassword") == 0) {
			  value = this.ProxyPassword;
			  return true;
			}
			if (_comparer.Compare(key, "proxyport") == 0) {
			  value = this.ProxyPort;
			  return true;
			}
			if (_comparer.Compare(key, "proxyserver") == 0) {
			  value = this.ProxyServer;
			  return true;
			}
			if (_comparer.Compare(key, "proxyssltype") == 0) {
			  value = this.ProxySSLType;
			  return true;
			}
			if (_comparer.Compare(key, "proxyuser") == 0) {
			  value = this.ProxyUser;
			  return true;
			}
			if (_comparer.Compare(key, "pseudocolumns") == 0) {
			  value = this.PseudoColumns;
			  return true;
			}
			if (_comparer.Compare(key, "readonly") == 0) {
			  value = this.Readonly;
			  return true;
			}
			if (_comparer.Compare(key, "rtk") == 0) {
			  value = this.RTK;
			  return true;
			}
			if (_comparer.Compare(key, "sslservercert") == 0) {
			  value = this.SSLServerCert;
			  return true;
			}
			if (_comparer.Compare(key, "supportenhancedsql") == 0) {
			  value = this.SupportEnhancedSQL;
			  return true;
			}
			if (_comparer.Compare(key, "tables") == 0) {
			  value = this.Tables;
			  return true;
			}
			if (_comparer.Compare(key, "timeout") == 0) {
			  value = this.Timeout;
			  return true;
			}
			if (_comparer.Compare(key, "uppercaseidentifiers") == 0) {
			  value = this.UpperCaseIdentifiers;
			  return true;
			}
			if (_comparer.Compare(key, "useclientsidepaging") == 0) {
			  value = this.UseClientSidePaging;
			  return true;
			}
			if (_comparer.Compare(key, "usedynamicstoredprocedures") == 0) {
			  value = this.UseDynamicStoredProcedures;
			  return true;
			}
			if (_comparer.Compare(key, "verbosity") == 0) {
			  value = this.Verbosity;
			  return true;
			}
			if (_comparer.Compare(key, "views") == 0) {
			  value = this.Views;
			  return true;
			}
			// Listed undocumented names count as known even when unset, returning true with null,
			// so null here means the option was not provided.
			if (ProviderUndocumentedPropertyList.Contains(key)) {
				if (UndocumentedProperties.ContainsKey(key)) {
					value = UndocumentedProperties[key];
				} else {
					value = null;
				}
				return true;
			} else if (key.StartsWith("_persist_")) {
				value = UndocumentedProperties.ContainsKey(key) ? UndocumentedProperties[key] : null;
				return true;
			}
			// This is the only path on which the indexer getter sees false and throws.
			return false;
		}

		/// <summary>
		/// Being internal, this dictionary can be reached from elsewhere in the assembly. Entries
		/// added that way skip TrySetValue's normalisation, so a key must already be lowercase with
		/// no spaces to be found by TryGetValue, and must also be in the default list to be written
		/// by ConnectionString.
		/// </summary>
		internal Dictionary<string, string> UndocumentedProperties {
			get {
				// Created on demand, including after Clear set it to null, so reading this
				// property never yields null.
				if (_undocumentedProperties == null) {
					_undocumentedProperties = new Dictionary<string, string>();
				}
				return _undocumentedProperties;
			}
		}

		/// <summary>
		/// Matching against this list uses List.Contains, which is case-sensitive; it works only
		/// because callers pass the normalised lowercase key.
		/// </summary>
		private List<string> ProviderUndocumentedPropertyList {
			get {
				if (_providerUndocumentedPropertyList == null) {
					_providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
				}
				return _providerUndocumentedPropertyList;
			}
		}

		/// <summary>
		/// Returns a new list on each call. Names must be lowercase without spaces to match
		/// normalised keys, and their order sets the order in which undocumented options appear in
		/// ConnectionString.
		/// </summary>
		private static List<string> GetDefaultUndocumentedPropertyList() {
			return new List<string>(new string[] {"allowloadlocalinfile",
					 "allowlocalinfile",
					 "allowreadonlycolumnsinupdate",
					 "batchsize",
					 "booleanasbit",
					 "booleancolumnsize",
					 "cachecommandtimeout",
					 "cachedriver",
					 "cacheoptions",
					 "cacheschema",
					 "cachestatusconnection",
					 "cachestatusprovider",
					 "cachetransactionsize",
					 "charset",
					 "checkpromptmode",
					 "class",
					 "clientculture",
					 "connectionlifetime",
					 "connectonopen",
					 "connecttimeout",
					 "contentbidiformatstr",
					 "convertdatetimetogmt",
					 "culture",
					 "database",
					 "datestringformat",
					 "datetimestringformat",
					 "defaultcolumnsize",
					 "defaultdecimalprecision",
					 "defaultdecimalscale",
					 "defaulttimestampscale",
					 "directquerylimit",
					 "disabletelemetry",
					 "driver",
					 "emptydatevalue",
					 "enableloosecriteriaevaluation",
					 "enablemultipesyncs",
					 "enablepowerbicriteriamodifier",
					 "encalgo",
					 "enciv",
					 "enckey",
					 "enckeylen",
					 "excludeembeddedschemas",
					 "executestoredprocforschema",
					 "hideconnectionstringinlog",
					 "hideproperties",
					 "ignoretypeerrors",
					 "ignoretypes",
					 "includesynonyms",
					 "jar",
					 "jdbcdriverclassname",
					 "jdbcurl",
					 "logprefix",
					 "maxkeycolumnsize",
					 "maxprecision",
					 "maxthreads",
					 "metadatabidiformatstr",
					 "minimumdatetime",
					 "oauthencryptkey",
					 "oauthtokenleasetime",
					 "odadriverclass",
					 "odajndiname",
					 "odapassword",
					 "odapropertyconfigid",
					 "odaurl",
					 "odauser",
					 "oemkey",
					 "password",
					 "poolidletimeout",
					 "poolmaxsize",
					 "poolminsize",
					 "poolwaittime",
					 "preferreddateformats",
					 "preloaddatalocation",
					 "prompt",
					 "providerpermissions",
					 "pwd",
					 "querycache",
					 "remarksreporting",
					 "replaceinvaliddateswithnull",
					 "replaceinvalidtypeswithnull",
					 "replicateignoredeletederrors",
					 "replicateinterval",
					 "replicatestartdate",
					 "returncatalog",
					 "returnschema",
					 "returnviewsastables",
					 "schemacacheduration",
					 "scope",
					 "selectmethod",
					 "setbigstringtryclob",
					 "sslcert",
					 "supportaccesslinkedmode",
					 "supportscatalogsintabledefinitions",
					 "supportsgetonpkfilter",
					 "supportsschemasintabledefinitions",
					 "tenant",
					 "throwskeynotfound",
					 "timestringformat",
					 "transactionasbatch",
					 "uid",
					 "url",
					 "usecacheinaccesslinkedmode",
					 "useconnectionpooling",
					 "useinternalsecurityapi",
					 "user",
					 "userdefinedviews",
					 "username",
					 "userviewsschemaname",
					 "validatestoredprocedureparameters"});
		}

		private bool TrySetValue(string key, object value) {
			// Uses the same normalisation as TryGetValue, so the set and get paths accept exactly
			// the same keywords.
			key = regex.Replace(key, string.Empty).ToLowerInvariant();
			if (_comparer.Compare(key, "adfsserver") == 0) {
				// Convert.ToString on a null object gives an empty string, so this["ADFS Server"]
				// = null stores "" rather than null.
				this.ADFSServer = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "authscheme") == 0) {
				this.AuthScheme = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "autocache") == 0) {
				// Convert.ToBoolean accepts bools, numbers and the strings True or False in any
				// case. Text such as yes or 1 throws FormatException, and null gives false.
				this.AutoCache = Convert.ToBoolean(value);
				return true;
			}
			if (_comparer.Compare(key, "azureenvironment") == 0) {
				this.AzureEnvironment = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "azuretenant") == 0) {
				this.AzureTenant = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "cacheconnection") == 0) {
				this.CacheConnection = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "cachelocation") == 0) {
				this.CacheLocation = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "cachemetadata") == 0) {
				this.CacheMetadata = Convert.ToBoolean(value);
				return true;
			}
			if (_comparer.Compare(key, "cacheprovider") == 0) {
				this.CacheProvider = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "cachetolerance") == 0) {
				// Convert.ToInt32 parses text with the current culture and throws FormatException
				// for bad text or OverflowException for values too large, such as 3000000000; null
				// gives 0.
				this.CacheTolerance = Convert.ToInt32(value);
				return true;
			}
			if (_comparer.Compare(key, "callbackurl") == 0) {
				this.CallbackURL = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "crosscompany") == 0) {
				this.CrossCompany = Convert.ToBoolean(value);
				return true;
			}
			if (_comparer.Compare(key, "defaultdomain") == 0) {
				this.DefaultDomain = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "edition") == 0) {
				// Strings are stored as given; this path does not check candidate lists, so
				// edition=Cloud is accepted.
				this.Edition = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "enableforeignkeydetection") == 0) {
				this.EnableForeignKeyDetection = Convert.ToBoolean(value);
				return true;
			}
			if (_comparer.Compare(key, "firewallpassword") == 0) {
				this.FirewallPassword = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "firewallport") == 0) {
				this.FirewallPort = Convert.ToInt32(value);
				return true;
			}
			if (_comparer.Compare(key, "firewallserver") == 0) {
				this.FirewallServer = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "firewalltype") == 0) {
				this.FirewallType = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "firewalluser") == 0) {
				this.FirewallUser = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "includedualtable") == 0) {
				this.IncludeDualTable = Convert.ToBoolean(value);
				return true;
			}
			if (_comparer.Compare(key, "includenavigationproperties") == 0) {
				this.IncludeNavigationProperties = Convert.ToBoolean(value);
				return true;
			}
			if (_comparer.Compare(key, "initiateoauth") == 0) {
				this.InitiateOAuth = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "limitkeysize") == 0) {
				this.LimitKeySize = Convert.ToInt32(value);
				return true;
			}
			if (_comparer.Compare(key, "location") == 0) {
				this.Location = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "logfile") == 0) {
				this.Logfile = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "logmodules") == 0) {
				this.LogModules = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "maptoint") == 0) {
				this.MapToInt = Convert.ToBoolean(value);
				return true;
			}
			if (_comparer.Compare(key, "maptolongvarchar") == 0) {
				this.MapToLongVarchar = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "maptowvarchar") == 0) {
				this.MapToWVarchar = Convert.ToBoolean(value);
				return true;
			}
			if (_comparer.Compare(key, "maximumcolumnsize") == 0) {
				this.MaximumColumnSize = Convert.ToInt32(value);
				return true;
			}
			if (_comparer.Compare(key, "maxlogfilecount") == 0) {
				this.MaxLogFileCount = Convert.ToInt32(value);
				return true;
			}
			if (_comparer.Compare(key, "maxlogfilesize") == 0) {
				this.MaxLogFileSize = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "maxrows") == 0) {
				// Example: this["max rows"] = "250" normalises to maxrows and sets MaxRows to 250.
				// SetValue then stores "250" under Max Rows, after which ConnectionString includes
				// the max rows option.
				this.MaxRows = Convert.ToInt32(value);
				return true;
			}
			if (_comparer.Compare(key, "oauthaccesstoken") == 0) {
				this.OAuthAccessToken = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "oauthclientid") == 0) {
				this.OAuthClientId = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "oauthclientsecret") == 0) {
				this.OAuthClientSecret = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "oauthexpiresin") == 0) {
				this.OAuthExpiresIn = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "oauthgranttype") == 0) {
				this.OAuthGrantType = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "oauthrefreshtoken") == 0) {
				this.OAuthRefreshToken = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "oauthsettingslocation") == 0) {
				this.OAuthSettingsLocation = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "oauthtokentimestamp") == 0) {
				this.OAuthTokenTimestamp = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "oauthverifier") == 0) {
				this.OAuthVerifier = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "offline") == 0) {
				this.Offline = Convert.ToBoolean(value);
				return true;
			}
			if (_comparer.Compare(key, "organizationurl") == 0) {
				this.OrganizationURL = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "other") == 0) {
				this.Other = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "proxyauthscheme") == 0) {
				this.ProxyAuthScheme = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "proxyautodetect") == 0) {
				this.ProxyAutoDetect = Convert.ToBoolean(value);
				return true;
			}
			if (_comparer.Compare(key, "proxyexceptions") == 0) {
				this.ProxyExceptions = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "proxypassword") == 0) {
				this.ProxyPassword = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "proxyport") == 0) {
				this.ProxyPort = Convert.ToInt32(value);
				return true;
			}
			if (_comparer.Compare(key, "proxyserver") == 0) {
				this.ProxyServer = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "proxyssltype") == 0) {
				this.ProxySSLType = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "proxyuser") == 0) {
				this.ProxyUser = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "pseudocolumns") == 0) {
				this.PseudoColumns = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "readonly") == 0) {
				this.Readonly = Convert.ToBoolean(value);
				return true;
			}
			if (_comparer.Compare(key, "rtk") == 0) {
				this.RTK = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "sslservercert") == 0) {
				this.SSLServerCert = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "supportenhancedsql") == 0) {
				this.SupportEnhancedSQL = Convert.ToBoolean(value);
				return true;
			}
			if (_comparer.Compare(key, "tables") == 0) {
				this.Tables = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "timeout") == 0) {
				this.Timeout = Convert.ToInt32(value);
				return true;
			}
			if (_comparer.Compare(key, "uppercaseidentifiers") == 0) {
				this.UpperCaseIdentifiers = Convert.ToBoolean(value);
				return true;
			}
			if (_comparer.Compare(key, "useclientsidepaging") == 0) {
				this.UseClientSidePaging = Convert.ToBoolean(value);
				return true;
			}
			if (_comparer.Compare(key, "usedynamicstoredprocedures") == 0) {
				this.UseDynamicStoredProcedures = Convert.ToBoolean(value);
				return true;
			}
			if (_comparer.Compare(key, "verbosity") == 0) {
				this.Verbosity = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "views") == 0) {
				this.Views = Convert.ToString(value);
				return true;
			}
			// Undocumented keys are accepted only from the fixed list or with the _persist_
			// prefix. Both kinds are stored under the normalised key, and a later set replaces the
			// earlier value; for example, this["Batch Size"] = 500 stores "500" under batchsize.
			if (ProviderUndocumentedPropertyList.Contains(key) || key.StartsWith("_persist_")) {
				if (UndocumentedProperties.ContainsKey(key)) {
					UndocumentedProperties[key] = Convert.ToString(value);
				} else {
					UndocumentedProperties.Add(key, Convert.ToString(value));
				}
				return true;
			}
			// Returning false makes the indexer throw ArgumentException, and no option has been
			// changed by that point.
			return false;
		}
	}
}
