/*
 * Builds and parses connection strings for a Xero data provider. Each typed value is kept in three
 * places: a typed settings object, a string copy in the base DbConnectionStringBuilder dictionary
 * under a display name such as "Auto Cache", and a raw copy in a side collection keyed by the
 * whitespace-free lowercase name. Keys the settings object does not know are accepted only if they
 * are in a fixed whitelist or start with "_persist_", and they live in a separate string
 * dictionary. Key-based reads and writes go through TryGetValue and TrySetValue, which normalize
 * the key and then ask the settings object before the whitelist. Assigning ConnectionString picks
 * a platform from an "EvdeFenApp" item, creates a fresh settings object for it, and replays the
 * pairs through the base builder; reading ConnectionString rebuilds the string from Keys and the
 * stored whitelisted extras.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Data.Odbc;
using System.Data.Common;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
namespace ZenraRa
{
/// <summary>
/// The values that count are held in the settings object returned by PropertyManagerInternal; the
/// base dictionary holds only string copies under display names. DefaultProperty makes a property
/// grid select AuthScheme first.
/// </summary>
[DefaultProperty("AuthScheme")] [TypeConverter(typeof(XeroConnectionStringBuilderPropertySorter))] public class XeroConnectionStringBuilder : DbConnectionStringBuilder
		{
/// <summary>
/// Typed settings for the current platform. They are created lazily with a null platform, or
/// replaced whenever a non-empty ConnectionString is assigned, so values set on an earlier object
/// do not carry over to the new one.
/// </summary>
private ProviderSettings.SettingsBase _platPropertyManager;
/// <summary>
/// Values for whitelisted and "_persist_" keys, stored as strings under whitespace-free lowercase
/// keys. Clear sets this to null and the lazy getter recreates it on next access.
/// </summary>
private Dictionary<string, string> _undocumentedProperties;
/// <summary>
/// Records what the typed setters and TrySetValue received, under the normalized key and before any
/// string conversion. Clear drops it too.
/// </summary>
private ProviderSettings.HeaderCollection _userInputProperties;
/// <summary>
/// Cached whitelist of extra keys, filled once from GetDefaultUndocumentedPropertyList on first
/// use.
/// </summary>
private List<string> _providerUndocumentedPropertyList;
			/// <summary>
			/// Passes an empty string so the ConnectionString setter takes its reset branch instead
			/// of parsing anything.
			/// </summary>
			public XeroConnectionStringBuilder() :this("")
			{
			}

			/// <summary>
			/// Cache for Keys. It is built from the settings object that exists at the first call
			/// and is not refreshed when the ConnectionString setter swaps that object or when
			/// Clear runs.
			/// </summary>
			private ReadOnlyCollection<string> _validKeyWords = null;
private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;

			/// <summary>
			/// All parsing happens in the ConnectionString setter, so null or "" leaves the same
			/// state as the parameterless constructor.
			/// </summary>
			public XeroConnectionStringBuilder(string connString)
			{
				ConnectionString = connString;
			}

			/// <summary>
			/// Hidden from property grids. The null-platform creation covers the case where no
			/// non-empty connection string has been assigned yet; once one is assigned, the setter
			/// has already placed a platform-specific object in the field.
			/// </summary>
			[Browsable(false)]
			internal ProviderSettings.SettingsBase PropertyManagerInternal
			{
				get
				{
					if (_platPropertyManager == null)
						_platPropertyManager = ProviderSettings.SettingsBase.Create(null);

					return _platPropertyManager;
				}
			}

			/// <summary>
			/// This declares its own ConnectionString. The getter composes a new string on every
			/// call instead of returning the assigned text, so the order follows Keys and then the
			/// whitelist, not the order of the input.
			/// </summary>
			public string ConnectionString
			{
				get
				{
					// Each Append adds one key and value; nothing is produced until
					// GetConnectionString runs at the end.
					var builder = new XmlDataProvider.ConnectionStringComposer();
					string lowercaseKey;
object value;

					foreach (string key in Keys)
					{
						// Display names are lowercased but keep their spaces, so "Auto Cache" is
						// emitted as "auto cache". TryGetValue and the indexer strip the spaces
						// themselves during lookup.
						lowercaseKey = key.ToLowerInvariant();
						// ShouldSerialize comes from the base builder and limits output to keys
						// written into the base dictionary, which happens only through SetValue.
						// Settings left at their defaults are therefore omitted. TryGetValue then
						// confirms that the key resolves.
						if (ShouldSerialize(lowercaseKey) && TryGetValue(lowercaseKey, out value))
						{
							// The indexer is read twice here, and each read repeats the lookup. A
							// null value is passed on as null; anything else is formatted with the
							// invariant culture, so true gives "True" and 600 gives "600" on any
							// locale.
							builder.Append(lowercaseKey, this[lowercaseKey] == null ? null : Convert.ToString(this[lowercaseKey], System.Globalization.CultureInfo.InvariantCulture));
						}
					}

					// Extras appear in the fixed whitelist order, and only if they are present in
					// UndocumentedProperties. Keys stored only because they start with "_persist_"
					// are not in the list, so they never appear in the composed string.
					foreach (var key in ProviderUndocumentedPropertyList)
					{
						lowercaseKey = key.ToLowerInvariant();
						if (this.UndocumentedProperties.ContainsKey(lowercaseKey))
						{
							builder.Append(lowercaseKey, this.UndocumentedProperties[lowercaseKey]);
						}
					}
					return builder.GetConnectionString();
		
				}
				set
				{
					// The base setter clears the builder, and the overridden Clear then resets the
					// settings object and drops both side stores.
					if (string.IsNullOrEmpty(value)) //empty connectionstring reset all values to their default.
						base.ConnectionString = value;
					else
					{
// The new settings object is created before any pair is assigned, so every key assigned below
// lands in the object for this platform and not in the previous one.
_platPropertyManager = ProviderSettings.SettingsBase.Create(GetPlatform(value));
// The parser yields one pair per ReadNextPair call and returns null when none remain, which ends
// the loop below.
var parser = new QueryEngine.ConnectionStringParser(value);
var builder = new XmlDataProvider.ConnectionStringComposer();
QueryEngine.ConnectionSettings parserItem;

                    
					// Each parsed pair is re-appended to a composer, so base.ConnectionString
					// receives text in the composer's format rather than the raw input.
					while ((parserItem = parser.ReadNextPair()) != null)
					{
					    builder.Append(parserItem.Value, parserItem.Description);
					}

					// On DbConnectionStringBuilder this setter reparses the string, calls the
					// overridden Clear, and assigns each pair through the overridden indexer.
					// Every key therefore passes through TrySetValue, and one unknown key makes
					// the assignment throw ArgumentException.
					base.ConnectionString = builder.GetConnectionString();

				}
			}
		}

		/// <summary>
		/// Every typed property below follows this pattern. The getter reads only the settings
		/// object. The setter writes the settings object first and then calls SetValue with the
		/// display name. CandidateValue lists the choices for the grid; the setter itself does not
		/// check the value against that list.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)] [Description("The type of authentication to use when connecting to Xero.")] [DisplayName("Auth Scheme")] [Category("Authentication")] [DefaultValue("PKCE")] [CandidateValue("OAuth,PKCE,OAuthClient")] [TypeConverter(typeof(XeroConnectionStringBuilderConverter))]
        [MyBrowsable]
		public string AuthScheme
		{
			get { return PropertyManagerInternal.AuthScheme; }
			set
			{
				// The settings object is updated first. If its setter throws, SetValue is never
				// reached, and the base dictionary and UserInputProperties keep their old values.
				PropertyManagerInternal.AuthScheme = value;
				// TrySetValue and Remove use the name from GetPropertyName as the base dictionary
				// key. The literal here is expected to equal that name; otherwise the base
				// dictionary would hold two entries for one setting.
				SetValue("Auth Scheme", value);
			}
		}

		/// <summary>
		/// Example: setting true leaves true in the settings object, "True" under "Auto Cache" in
		/// the base dictionary (Convert.ToString, current culture), and true under "autocache" in
		/// UserInputProperties. DefaultValue only informs the grid; the getter returns whatever the
		/// settings object holds.
		/// </summary>
		[DefaultValue(false)] [DisplayName("Auto Cache")] [Category("Caching")] [Description("Specifies whether the content of tables targeted by SELECT queries is automatically cached to the specified cache database.")] [RefreshProperties(RefreshProperties.All)]
		public bool AutoCache
		{
			get { return PropertyManagerInternal.AutoCache; }
			set
			{
				PropertyManagerInternal.AutoCache = value;
				SetValue("Auto Cache", value);
			}
		}

		[Description("Set this property to true automatically include extra details on BankTransfers, ContactGroups, ExpenseClaims, ExpenseClaimPayments, ExpenseClaimReceipts and Receipts.")] [DefaultValue(false)] [Category("")] [RefreshProperties(RefreshProperties.All)] [DisplayName("Auto Expand Details")]
		public bool AutoExpandDetails
		{
			get { return PropertyManagerInternal.AutoExpandDetails; }
			set
			{
				PropertyManagerInternal.AutoExpandDetails = value;
				SetValue("Auto Expand Details", value);
			}
		}

		/// <summary>
		/// The int is boxed on its way to SetValue, so 250 is stored as "250" in the base
		/// dictionary. No range check happens here; negative numbers reach the settings object
		/// unchanged.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)] [DefaultValue(0)] [DisplayName("Batch Size")] [Category("")] [Description("Specifies the maximum number of rows included in each batch operation. Set to 0 to submit the entire batch as a single request.")]
		public int BatchSize
		{
			get { return PropertyManagerInternal.BatchSize; }
			set
			{
				PropertyManagerInternal.BatchSize = value;
				SetValue("Batch Size", value);
			}
		}

		/// <summary>
		/// The comma-separated list is stored as one string. This class does not split it into
		/// entries.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)] [Description("Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .")] [Category("Schema")] [DisplayName("Browsable Schemas")] [DefaultValue("")]
		public string BrowsableSchemas
		{
			get { return PropertyManagerInternal.BrowsableSchemas; }
			set
			{
				PropertyManagerInternal.BrowsableSchemas = value;
				SetValue("Browsable Schemas", value);
			}
		}

		[Description("The connection string for the specified cache database.")] [Category("Caching")] [DefaultValue("")] [DisplayName("Cache Connection")] [RefreshProperties(RefreshProperties.All)]
		public string CacheConnection
		{
			get { return PropertyManagerInternal.CacheConnection; }
			set
			{
				PropertyManagerInternal.CacheConnection = value;
				SetValue("Cache Connection", value);
			}
		}

		[RefreshProperties(RefreshProperties.All)] [DefaultValue("")] [Category("Caching")] [DisplayName("Cache Driver")] [Description("The driver class of a JDBC driver. The specified driver is used to connect to the target database for all caching operations.")]
		public string CacheDriver
		{
			get { return PropertyManagerInternal.CacheDriver; }
			set
			{
				PropertyManagerInternal.CacheDriver = value;
				SetValue("Cache Driver", value);
			}
		}

		/// <summary>
		/// The Editor attribute only chooses a folder picker for the grid. The text, including any
		/// %APPDATA% token, is handed to the settings object without expansion by this class.
		/// </summary>
		[Category("Caching")] [DefaultValue(@"%APPDATA%\CData\Xero Data Provider")] [Description("Specifies the path to the cache when caching to a file.")] [Editor(typeof(FolderSelector), typeof(UITypeEditor))] [DisplayName("Cache Location")] [RefreshProperties(RefreshProperties.All)]
		public string CacheLocation
		{
			get { return PropertyManagerInternal.CacheLocation; }
			set
			{
				PropertyManagerInternal.CacheLocation = value;
				SetValue("Cache Location", value);
			}
		}

		[Category("Caching")] [Description("Determines whether the provider caches table metadata to a file-based cache database.")] [RefreshProperties(RefreshProperties.All)] [DefaultValue(false)] [DisplayName("Cache Metadata")]
		public bool CacheMetadata
		{
			get { return PropertyManagerInternal.CacheMetadata; }
			set
			{
				PropertyManagerInternal.CacheMetadata = value;
				SetValue("Cache Metadata", value);
			}
		}

		[DefaultValue("")] [DisplayName("Cache Provider")] [Description("The namespace of an ADO.NET provider. The specified provider is used as the target database for all caching operations.")] [RefreshProperties(RefreshProperties.All)] [Category("Caching")]
		public string CacheProvider
		{
			get { return PropertyManagerInternal.CacheProvider; }
			set
			{
				PropertyManagerInternal.CacheProvider = value;
				SetValue("Cache Provider", value);
			}
		}

		/// <summary>
		/// Zero and negative numbers pass straight through. Only the settings object could reject
		/// them.
		/// </summary>
		[DisplayName("Cache Tolerance")] [RefreshProperties(RefreshProperties.All)] [DefaultValue(600)] [Category("Caching")] [Description("The tolerance, in seconds, for stale data in the specified cache database.")]
		public int CacheTolerance
		{
			get { return PropertyManagerInternal.CacheTolerance; }
			set
			{
				PropertyManagerInternal.CacheTolerance = value;
				SetValue("Cache Tolerance", value);
			}
		}

		/// <summary>
		/// The URL is kept as plain text. This class does not parse it or check the port.
		/// </summary>
		[Category("OAuth")] [DefaultValue("http://localhost:33333")] [RefreshProperties(RefreshProperties.All)] [DisplayName("Callback URL")] [Description("The URL users return to after authenticating to Xero via OAuth.")]
		public string CallbackURL
		{
			get { return PropertyManagerInternal.CallbackURL; }
			set
			{
				PropertyManagerInternal.CallbackURL = value;
				SetValue("Callback URL", value);
			}
		}

		[RefreshProperties(RefreshProperties.All)] [Description("This property is used for the Oracle Database Gateway for ODBC.")] [DisplayName("Default Domain")] [DefaultValue("")] [Category("")]
		public string DefaultDomain
		{
			get { return PropertyManagerInternal.DefaultDomain; }
			set
			{
				PropertyManagerInternal.DefaultDomain = value;
				SetValue("Default Domain", value);
			}
		}

		[Description("Whether to detect the foreign keys in ODBC.")] [DisplayName("Enable Foreign Key Detection")] [Category("")] [RefreshProperties(RefreshProperties.All)] [DefaultValue(false)]
		public bool EnableForeignKeyDetection
		{
			get { return PropertyManagerInternal.EnableForeignKeyDetection; }
			set
			{
				PropertyManagerInternal.EnableForeignKeyDetection = value;
				SetValue("Enable Foreign Key Detection", value);
			}
		}

		/// <summary>
		/// PasswordPropertyText masks the value in a property grid only. The base dictionary still
		/// holds it as plain text, and the ConnectionString getter emits it like any other key that
		/// has been set.
		/// </summary>
		[PasswordPropertyText(true)] [DefaultValue("")] [RefreshProperties(RefreshProperties.All)] [Category("Firewall")] [DisplayName("Firewall Password")] [Description("Specifies the password of the user account authenticating to a proxy-based firewall.")]
		public string FirewallPassword
		{
			get { return PropertyManagerInternal.FirewallPassword; }
			set
			{
				PropertyManagerInternal.FirewallPassword = value;
				SetValue("Firewall Password", value);
			}
		}

		/// <summary>
		/// An int port with no bounds check here. 0 is stored as "0" and then emitted when the
		/// connection string is composed.
		/// </summary>
		[DisplayName("Firewall Port")] [Category("Firewall")] [DefaultValue(0)] [RefreshProperties(RefreshProperties.All)] [Description("Specifies the TCP port to be used for a proxy-based firewall.")]
		public int FirewallPort
		{
			get { return PropertyManagerInternal.FirewallPort; }
			set
			{
				PropertyManagerInternal.FirewallPort = value;
				SetValue("Firewall Port", value);
			}
		}

		[RefreshProperties(RefreshProperties.All)] [DefaultValue("")] [DisplayName("Firewall Server")] [Description("Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources.")] [Category("Firewall")]
		public string FirewallServer
		{
			get { return PropertyManagerInternal.FirewallServer; }
			set
			{
				PropertyManagerInternal.FirewallServer = value;
				SetValue("Firewall Server", value);
			}
		}

		/// <summary>
		/// As with AuthScheme, the candidate list serves the grid; any other text is passed to the
		/// settings object unchanged.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)] [CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")] [DefaultValue("NONE")] [DisplayName("Firewall Type")] [Description("Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall.")] [TypeConverter(typeof(XeroConnectionStringBuilderConverter))] [Category("Firewall")]
		public string FirewallType
		{
			get { return PropertyManagerInternal.FirewallType; }
			set
			{
				PropertyManagerInternal.FirewallType = value;
				SetValue("Firewall Type", value);
			}
		}

		[RefreshProperties(RefreshProperties.All)] [DisplayName("Firewall User")] [Description("Identifies the user ID of the account authenticating to a proxy-based firewall.")] [DefaultValue("")] [Category("Firewall")]
		public string FirewallUser
		{
			get { return PropertyManagerInternal.FirewallUser; }
			set
			{
				PropertyManagerInternal.FirewallUser = value;
				SetValue("Firewall User", value);
			}
		}

		[RefreshProperties(RefreshProperties.All)] [DefaultValue(false)] [DisplayName("Include Archived")] [Category("")] [Description("Set this property to include archived records.")]
		public bool IncludeArchived
		{
			get { return PropertyManagerInternal.IncludeArchived; }
			set
			{
				PropertyManagerInternal.IncludeArchived = value;
				SetValue("Include Archived", value);
			}
		}

		[RefreshProperties(RefreshProperties.All)] [DefaultValue(false)] [DisplayName("Include Dual Table")] [Category("")] [Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
		public bool IncludeDualTable
		{
			get { return PropertyManagerInternal.IncludeDualTable; }
			set
			{
				PropertyManagerInternal.IncludeDualTable = value;
				SetValue("Include Dual Table", value);
			}
		}

		[RefreshProperties(RefreshProperties.All)] [CandidateValue("OFF,REFRESH,GETANDREFRESH")] [Description("Specifies the process for obtaining or refreshing the OAuth access token, which maintains user access while an authenticated, authorized user is working.")] [DisplayName("Initiate OAuth")] [TypeConverter(typeof(XeroConnectionStringBuilderConverter))] [DefaultValue("GETANDREFRESH")] [Category("OAuth")]
		public string InitiateOAuth
		{
			get { return PropertyManagerInternal.InitiateOAuth; }
			set
			{
				PropertyManagerInternal.InitiateOAuth = value;
				SetValue("Initiate OAuth", value);
			}
		}

		[Description("The maximum length of a primary key column.")] [DefaultValue(255)] [DisplayName("Limit Key Size")] [RefreshProperties(RefreshProperties.All)] [Category("")]
		public int LimitKeySize
		{
			get { return PropertyManagerInternal.LimitKeySize; }
			set
			{
				PropertyManagerInternal.LimitKeySize = value;
				SetValue("Limit Key Size", value);
			}
		}

		/// <summary>
		/// Relative and absolute paths are both stored verbatim. Resolving them is left to whatever
		/// reads the settings object.
		/// </summary>
		[Editor(typeof(FolderSelector), typeof(UITypeEditor))] [RefreshProperties(RefreshProperties.All)] [DefaultValue(@"%APPDATA%\CData\Xero Data Provider\Schema")] [DisplayName("Location")] [Category("Schema")] [Description("Specifies the location of a directory containing schema files that define tables, views, and stored procedures. Depending on your service's requirements, this may be expressed as either an absolute path or a relative path.")]
		public string Location
		{
			get { return PropertyManagerInternal.Location; }
			set
			{
				PropertyManagerInternal.Location = value;
				SetValue("Location", value);
			}
		}

		[RefreshProperties(RefreshProperties.All)] [Editor(typeof(FileSelector), typeof(UITypeEditor))] [Description("Specifes the file path to the log file where the provider records its activities, such as authentication, query execution, and connection details.")] [DefaultValue("")] [Category("Logging")] [DisplayName("Logfile")]
		public string Logfile
		{
			get { return PropertyManagerInternal.Logfile; }
			set
			{
				PropertyManagerInternal.Logfile = value;
				SetValue("Logfile", value);
			}
		}

		[RefreshProperties(RefreshProperties.All)] [Description("Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged.")] [DisplayName("Log Modules")] [DefaultValue("")] [Category("Logging")]
		public string LogModules
		{
			get { return PropertyManagerInternal.LogModules; }
			set
			{
				PropertyManagerInternal.LogModules = value;
				SetValue("Log Modules", value);
			}
		}

		[RefreshProperties(RefreshProperties.All)] [DefaultValue(false)] [Description("This property controls whether or not the bigint type maps to SQL_VARCHAR instead of SQL_BIGINT. This property is false by default.")] [DisplayName("Map Bigint To Varchar")] [Category("")]
		public bool MapBigintToVarchar
		{
			get { return PropertyManagerInternal.MapBigintToVarchar; }
			set
			{
				PropertyManagerInternal.MapBigintToVarchar = value;
				SetValue("Map Bigint To Varchar", value);
			}
		}

		[RefreshProperties(RefreshProperties.All)] [DefaultValue(false)] [DisplayName("Map To Int")] [Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. This property is false by default.")] [Category("")]
		public bool MapToInt
		{
			get { return PropertyManagerInternal.MapToInt; }
			set
			{
				PropertyManagerInternal.MapToInt = value;
				SetValue("Map To Int", value);
			}
		}

		/// <summary>
		/// Typed as string even though the default is numeric text. The value is passed through
		/// without parsing.
		/// </summary>
		[Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")] [RefreshProperties(RefreshProperties.All)] [Category("")] [DisplayName("Map To Long Varchar")] [DefaultValue("-1")]
		public string MapToLongVarchar
		{
			get { return PropertyManagerInternal.MapToLongVarchar; }
			set
			{
				PropertyManagerInternal.MapToLongVarchar = value;
				SetValue("Map To Long Varchar", value);
			}
		}

		[RefreshProperties(RefreshProperties.All)] [Category("")] [Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. This property is set by default.")] [DisplayName("Map To WVarchar")] [DefaultValue(true)]
		public bool MapToWVarchar
		{
			get { return PropertyManagerInternal.MapToWVarchar; }
			set
			{
				PropertyManagerInternal.MapToWVarchar = value;
				SetValue("Map To WVarchar", value);
			}
		}

		[RefreshProperties(RefreshProperties.All)] [DisplayName("Maximum Column Size")] [Description("The maximum column size.")] [DefaultValue(16000)] [Category("")]
		public int MaximumColumnSize
		{
			get { return PropertyManagerInternal.MaximumColumnSize; }
			set
			{
				PropertyManagerInternal.MaximumColumnSize = value;
				SetValue("Maximum Column Size", value);
			}
		}

		[Category("Logging")] [DisplayName("Max Log File Count")] [Description("Specifies the maximum number of log files the provider retains. When the limit is reached, the oldest log file is deleted to make space for a new one.")] [DefaultValue(-1)] [RefreshProperties(RefreshProperties.All)]
		public int MaxLogFileCount
		{
			get { return PropertyManagerInternal.MaxLogFileCount; }
			set
			{
				PropertyManagerInternal.MaxLogFileCount = value;
				SetValue("Max Log File Count", value);
			}
		}

		/// <summary>
		/// Kept as text such as "100MB". No size parsing happens in this class.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)] [DefaultValue("100MB")] [Description("Specifies the maximum size of a single log file in bytes. For example, '10 MB'. When the file reaches the limit, the provider creates a new log file with the date and time appended to the name.")] [Category("Logging")] [DisplayName("Max Log File Size")]
		public string MaxLogFileSize
		{
			get { return PropertyManagerInternal.MaxLogFileSize; }
			set
			{
				PropertyManagerInternal.MaxLogFileSize = value;
				SetValue("Max Log File Size", value);
			}
		}

		/// <summary>
		/// Like the other int settings, the value is stored as given; the meaning of particular
		/// numbers is left to the settings object.
		/// </summary>
		[DisplayName("Max Rows")] [RefreshProperties(RefreshProperties.All)] [Description("Specifies the maximum rows returned for queries without aggregation or GROUP BY.")] [DefaultValue(-1)] [Category("")]
		public int MaxRows
		{
			get { return PropertyManagerInternal.MaxRows; }
			set
			{
				PropertyManagerInternal.MaxRows = value;
				SetValue("Max Rows", value);
			}
		}

		/// <summary>
		/// Tokens are stored in the base dictionary as plain text and appear in the composed
		/// ConnectionString once set.
		/// </summary>
		[Category("OAuth")] [DisplayName("OAuth Access Token")] [RefreshProperties(RefreshProperties.All)] [DefaultValue("")] [Description("A token received after authentication to the OAuth network, granting the user access.  The access token is used in place of the user's login ID and password, which stay on the server.")]
		public string OAuthAccessToken
		{
			get { return PropertyManagerInternal.OAuthAccessToken; }
			set
			{
				PropertyManagerInternal.OAuthAccessToken = value;
				SetValue("OAuth Access Token", value);
			}
		}

		[Category("OAuth")] [RefreshProperties(RefreshProperties.All)] [Description("Specifies the client Id that was assigned the custom OAuth application was created. (Also known as the consumer key.) This ID registers the custom application with the OAuth authorization server.")] [DefaultValue("")] [DisplayName("OAuth Client Id")]
		public string OAuthClientId
		{
			get { return PropertyManagerInternal.OAuthClientId; }
			set
			{
				PropertyManagerInternal.OAuthClientId = value;
				SetValue("OAuth Client Id", value);
			}
		}

		[DefaultValue("")] [Category("OAuth")] [Description("Specifies the client secret that was assigned when the custom OAuth application was created. (Also known as the consumer secret ). This secret registers the custom application with the OAuth authorization server.")] [RefreshProperties(RefreshProperties.All)] [DisplayName("OAuth Client Secret")]
		public string OAuthClientSecret
		{
			get { return PropertyManagerInternal.OAuthClientSecret; }
			set
			{
				PropertyManagerInternal.OAuthClientSecret = value;
				SetValue("OAuth Client Secret", value);
			}
		}

		[DisplayName("OAuth Expires In")] [Category("OAuth")] [DefaultValue("")] [RefreshProperties(RefreshProperties.All)] [Description("Specifies the duration in seconds, of an OAuth Access Token's lifetime. The token can be reissued to keep access alive as long as the user keeps working.")]
		public string OAuthExpiresIn
		{
			get { return PropertyManagerInternal.OAuthExpiresIn; }
			set
			{
				PropertyManagerInternal.OAuthExpiresIn = value;
				SetValue("OAuth Expires In", value);
			}
		}

		[DisplayName("OAuth Refresh Token")] [Description("Gets and refreshes the currently-active OAuth Access Token.")] [Category("OAuth")] [RefreshProperties(RefreshProperties.All)] [DefaultValue("")]
		public string OAuthRefreshToken
		{
			get { return PropertyManagerInternal.OAuthRefreshToken; }
			set
			{
				PropertyManagerInternal.OAuthRefreshToken = value;
				SetValue("OAuth Refresh Token", value);
			}
		}

		/// <summary>
		/// The FileSelector editor affects the grid only. A value holding a %DSN% token is stored
		/// as typed.
		/// </summary>
		[Description("Specifies the location of the settings file where OAuth values are saved. Storing OAuth settings in a central location avoids the need for users to enter OAuth connection properties manually each time they log in. It also enables credentials to be shared across connections or processes.")] [DisplayName("OAuth Settings Location")] [Category("OAuth")] [Editor(typeof(FileSelector), typeof(UITypeEditor))] [DefaultValue("registry://%DSN%")] [RefreshProperties(RefreshProperties.All)]
		public string OAuthSettingsLocation
		{
			get { return PropertyManagerInternal.OAuthSettingsLocation; }
			set
			{
				PropertyManagerInternal.OAuthSettingsLocation = value;
				SetValue("OAuth Settings Location", value);
			}
		}

		[Description("Displays a Unix epoch timestamp in milliseconds that shows how long ago the current Access Token was created.")] [DefaultValue("")] [RefreshProperties(RefreshProperties.All)] [Category("OAuth")] [DisplayName("OAuth Token Timestamp")]
		public string OAuthTokenTimestamp
		{
			get { return PropertyManagerInternal.OAuthTokenTimestamp; }
			set
			{
				PropertyManagerInternal.OAuthTokenTimestamp = value;
				SetValue("OAuth Token Timestamp", value);
			}
		}

		[DefaultValue("")] [RefreshProperties(RefreshProperties.All)] [DisplayName("OAuth Verifier")] [Category("OAuth")] [Description("Specifies a verifier code returned from the OAuthAuthorizationURL . Used when authenticating to OAuth on a headless server, where a browser can't be launched. Requires both OAuthSettingsLocation and OAuthVerifier to be set.")]
		public string OAuthVerifier
		{
			get { return PropertyManagerInternal.OAuthVerifier; }
			set
			{
				PropertyManagerInternal.OAuthVerifier = value;
				SetValue("OAuth Verifier", value);
			}
		}

		[RefreshProperties(RefreshProperties.All)] [DefaultValue(false)] [DisplayName("Offline")] [Category("Caching")] [Description("Get the data from the specified cache database instead of live Xero data.")]
		public bool Offline
		{
			get { return PropertyManagerInternal.Offline; }
			set
			{
				PropertyManagerInternal.Offline = value;
				SetValue("Offline", value);
			}
		}

		/// <summary>
		/// Stored as a single string. This class does not split its semicolon-separated content
		/// into separate keys, so entries inside it are not checked against the whitelist.
		/// </summary>
		[Category("")] [DefaultValue("")] [Description("Specifies additional hidden properties for specific use cases. These are not required for typical provider functionality. Use a semicolon-separated list to define multiple properties.")] [RefreshProperties(RefreshProperties.All)] [DisplayName("Other")]
		public string Other
		{
			get { return PropertyManagerInternal.Other; }
			set
			{
				PropertyManagerInternal.Other = value;
				SetValue("Other", value);
			}
		}

		/// <summary>
		/// Example: 500 gives "500" under "Pagesize". Both the display name and the normalized key
		/// lack a space, so they differ only in case.
		/// </summary>
		[Category("")] [Description("The maximum number of results to return per page from Xero.")] [DefaultValue(100)] [DisplayName("Pagesize")] [RefreshProperties(RefreshProperties.All)]
		public int Pagesize
		{
			get { return PropertyManagerInternal.Pagesize; }
			set
			{
				PropertyManagerInternal.Pagesize = value;
				SetValue("Pagesize", value);
			}
		}

		[Category("Proxy")] [TypeConverter(typeof(XeroConnectionStringBuilderConverter))] [Description("Specifies the authentication method the provider uses when authenticating to the proxy server specified in the ProxyServer connection property.")] [DefaultValue("BASIC")] [CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")] [DisplayName("Proxy Auth Scheme")] [RefreshProperties(RefreshProperties.All)]
		public string ProxyAuthScheme
		{
			get { return PropertyManagerInternal.ProxyAuthScheme; }
			set
			{
				PropertyManagerInternal.ProxyAuthScheme = value;
				SetValue("Proxy Auth Scheme", value);
			}
		}

		/// <summary>
		/// DefaultValue(true) is grid metadata only. Until the setter runs, the getter returns
		/// whatever the settings object starts with.
		/// </summary>
		[DisplayName("Proxy Auto Detect")] [RefreshProperties(RefreshProperties.All)] [Category("Proxy")] [DefaultValue(true)] [Description("Specifies whether the provider checks your system proxy settings for existing proxy server configurations, rather than using a manually specified proxy server.")]
		public bool ProxyAutoDetect
		{
			get { return PropertyManagerInternal.ProxyAutoDetect; }
			set
			{
				PropertyManagerInternal.ProxyAutoDetect = value;
				SetValue("Proxy Auto Detect", value);
			}
		}

		[DisplayName("Proxy Exceptions")] [RefreshProperties(RefreshProperties.All)] [Description("A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the proxy server set in the ProxyServer connection property.")] [Category("Proxy")] [DefaultValue("")]
		public string ProxyExceptions
		{
			get { return PropertyManagerInternal.ProxyExceptions; }
			set
			{
				PropertyManagerInternal.ProxyExceptions = value;
				SetValue("Proxy Exceptions", value);
			}
		}

		[Category("Proxy")] [RefreshProperties(RefreshProperties.All)] [DefaultValue("")] [DisplayName("Proxy Password")] [Description("The password associated with the user specified in the ProxyUser connection property.")] [PasswordPropertyText(true)]
		public string ProxyPassword
		{
			get { return PropertyManagerInternal.ProxyPassword; }
			set
			{
				PropertyManagerInternal.ProxyPassword = value;
				SetValue("Proxy Password", value);
			}
		}

		[Description("The TCP port on your specified proxy server (set in the ProxyServer connection property) that has been reserved for routing HTTP traffic to and from the client.")] [Category("Proxy")] [DisplayName("Proxy Port")] [DefaultValue(80)] [RefreshProperties(RefreshProperties.All)]
		public int ProxyPort
		{
			get { return PropertyManagerInternal.ProxyPort; }
			set
			{
				PropertyManagerInternal.ProxyPort = value;
				SetValue("Proxy Port", value);
			}
		}

		[RefreshProperties(RefreshProperties.All)] [Description("The hostname or IP address of the proxy server that you want to route HTTP traffic through.")] [DisplayName("Proxy Server")] [Category("Proxy")] [DefaultValue("")]
		public string ProxyServer
		{
			get { return PropertyManagerInternal.ProxyServer; }
			set
			{
				PropertyManagerInternal.ProxyServer = value;
				SetValue("Proxy Server", value);
			}
		}

		[Description("The SSL type to use when connecting to the proxy server specified in the ProxyServer connection property.")] [RefreshProperties(RefreshProperties.All)] [TypeConverter(typeof(XeroConnectionStringBuilderConverter))] [CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")] [Category("Proxy")] [DefaultValue("AUTO")] [DisplayName("Proxy SSL Type")]
		public string ProxySSLType
		{
			get { return PropertyManagerInternal.ProxySSLType; }
			set
			{
				PropertyManagerInternal.ProxySSLType = value;
				SetValue("Proxy SSL Type", value);
			}
		}

		[Description("The username of a user account registered with the proxy server specified in the ProxyServer connection property.")] [Category("Proxy")] [DisplayName("Proxy User")] [RefreshProperties(RefreshProperties.All)] [DefaultValue("")]
		public string ProxyUser
		{
			get { return PropertyManagerInternal.ProxyUser; }
			set
			{
				PropertyManagerInternal.ProxyUser = value;
				SetValue("Proxy User", value);
			}
		}

		[DisplayName("Pseudo Columns")] [RefreshProperties(RefreshProperties.All)] [DefaultValue("")] [Category("")] [Description("Specifies the pseudocolumns to expose as table columns. Use the format 'TableName=ColumnName;TableName=ColumnName'. The default is an empty string, which disables this property.")]
		public string PseudoColumns
		{
			get { return PropertyManagerInternal.PseudoColumns; }
			set
			{
				PropertyManagerInternal.PseudoColumns = value;
				SetValue("Pseudo Columns", value);
			}
		}

		[Category("")] [DisplayName("Readonly")] [RefreshProperties(RefreshProperties.All)] [Description("Toggles read-only access to Xero from the provider.")] [DefaultValue(false)]
		public bool Readonly
		{
			get { return PropertyManagerInternal.Readonly; }
			set
			{
				PropertyManagerInternal.Readonly = value;
				SetValue("Readonly", value);
			}
		}

		[DisplayName("Retry Daily Limit")] [RefreshProperties(RefreshProperties.All)] [Category("")] [DefaultValue(false)] [Description("Whether to wait when Xero reports that the provider has hit its daily limit.")]
		public bool RetryDailyLimit
		{
			get { return PropertyManagerInternal.RetryDailyLimit; }
			set
			{
				PropertyManagerInternal.RetryDailyLimit = value;
				SetValue("Retry Daily Limit", value);
			}
		}

		/// <summary>
		/// A string even though it holds a millisecond count. Non-numeric text is not rejected
		/// here.
		/// </summary>
		[DefaultValue("10000")] [DisplayName("Retry Wait Time")] [Description("How long to wait when a request hits the Xero API limit, in milliseconds.")] [Category("")] [RefreshProperties(RefreshProperties.All)]
		public string RetryWaitTime
		{
			get { return PropertyManagerInternal.RetryWaitTime; }
			set
			{
				PropertyManagerInternal.RetryWaitTime = value;
				SetValue("Retry Wait Time", value);
			}
		}

		[Category("")] [DisplayName("RTK")] [DefaultValue("")] [RefreshProperties(RefreshProperties.All)] [Description("Specifies the runtime key for licensing the provider. If unset or invalid, the provider defaults to the standard licensing method. Use this property only in environments where the standard licensing method is unsupported or requires a runtime key.")]
		public string RTK
		{
			get { return PropertyManagerInternal.RTK; }
			set
			{
				PropertyManagerInternal.RTK = value;
				SetValue("RTK", value);
			}
		}

		[DefaultValue("ACCOUNTING")] [Description("The Xero API you want to access as a database schema.")]
        [MyBrowsable]
		[TypeConverter(typeof(XeroConnectionStringBuilderConverter))] [CandidateValue("ACCOUNTING,ASSETS,PAYROLLAUS,FILES,PROJECTS")] [RefreshProperties(RefreshProperties.All)] [DisplayName("Schema")] [Category("Authentication")]
		public string Schema
		{
			get { return PropertyManagerInternal.Schema; }
			set
			{
				PropertyManagerInternal.Schema = value;
				SetValue("Schema", value);
			}
		}

		[RefreshProperties(RefreshProperties.All)] [DefaultValue("")] [DisplayName("Scope")] [Description("This determines the scopes that the OAuth application requests from Xero.")] [Category("OAuth")]
		public string Scope
		{
			get { return PropertyManagerInternal.Scope; }
			set
			{
				PropertyManagerInternal.Scope = value;
				SetValue("Scope", value);
			}
		}

		/// <summary>
		/// The multiline editor lets the value contain line breaks. They are stored unchanged in
		/// both copies.
		/// </summary>
		[Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))] [DisplayName("SSL Server Cert")] [Category("SSL")] [RefreshProperties(RefreshProperties.All)] [DefaultValue("")] [Description("Specifies the certificate to be accepted from the server when connecting using TLS/SSL.")]
		public string SSLServerCert
		{
			get { return PropertyManagerInternal.SSLServerCert; }
			set
			{
				PropertyManagerInternal.SSLServerCert = value;
				SetValue("SSL Server Cert", value);
			}
		}

		[DefaultValue("")] [DisplayName("Tables")] [RefreshProperties(RefreshProperties.All)] [Category("Schema")] [Description("Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC .")]
		public string Tables
		{
			get { return PropertyManagerInternal.Tables; }
			set
			{
				PropertyManagerInternal.Tables = value;
				SetValue("Tables", value);
			}
		}

		/// <summary>
		/// A name or an ID goes into the same string; this class does not tell them apart.
		/// </summary>
		[DefaultValue("")] [DisplayName("Tenant")] [Description("Sets the Xero organization to connect to. Can be a name or tenant ID.")] [Category("Authentication")] [RefreshProperties(RefreshProperties.All)]
		public string Tenant
		{
			get { return PropertyManagerInternal.Tenant; }
			set
			{
				PropertyManagerInternal.Tenant = value;
				SetValue("Tenant", value);
			}
		}

		/// <summary>
		/// 0 is stored like any other number; no special case exists here.
		/// </summary>
		[Description("Specifies the maximum time, in seconds, that the provider waits for a server response before throwing a timeout error. The default is 60 seconds. Set to 0 to disable the timeout.")] [RefreshProperties(RefreshProperties.All)] [DisplayName("Timeout")] [DefaultValue(60)] [Category("")]
		public int Timeout
		{
			get { return PropertyManagerInternal.Timeout; }
			set
			{
				PropertyManagerInternal.Timeout = value;
				SetValue("Timeout", value);
			}
		}

		[Description("This property reports all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")] [DisplayName("Upper Case Identifiers")] [Category("")] [RefreshProperties(RefreshProperties.All)] [DefaultValue(false)]
		public bool UpperCaseIdentifiers
		{
			get { return PropertyManagerInternal.UpperCaseIdentifiers; }
			set
			{
				PropertyManagerInternal.UpperCaseIdentifiers = value;
				SetValue("Upper Case Identifiers", value);
			}
		}

		[RefreshProperties(RefreshProperties.All)] [DefaultValue(false)] [Category("")] [Description("When set to true, this property causes the provider to only push optimized filters to the Xero API. This will ensure stability of queries when querying endpoints with High Volume Thresholds. See Xero API Limits for more info.")] [DisplayName("Use Optimized Filters Only")]
		public bool UseOptimizedFiltersOnly
		{
			get { return PropertyManagerInternal.UseOptimizedFiltersOnly; }
			set
			{
				PropertyManagerInternal.UseOptimizedFiltersOnly = value;
				SetValue("Use Optimized Filters Only", value);
			}
		}

		[DefaultValue("")] [RefreshProperties(RefreshProperties.All)] [DisplayName("User Defined Views")] [Description("Specifies a filepath to a JSON configuration file defining custom views. The provider automatically detects and uses the views specified in this file.")] [Category("")]
		public string UserDefinedViews
		{
			get { return PropertyManagerInternal.UserDefinedViews; }
			set
			{
				PropertyManagerInternal.UserDefinedViews = value;
				SetValue("User Defined Views", value);
			}
		}

		/// <summary>
		/// Text such as "3" is stored as given. Nothing in this class enforces the range stated in
		/// the description.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)] [DisplayName("Verbosity")] [DefaultValue("1")] [Description("Specifies the verbosity level of the log file, which controls the amount of detail logged. Supported values range from 1 to 5.")] [Category("Logging")]
		public string Verbosity
		{
			get { return PropertyManagerInternal.Verbosity; }
			set
			{
				PropertyManagerInternal.Verbosity = value;
				SetValue("Verbosity", value);
			}
		}

		[DefaultValue("")] [Description("Optional setting that restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC .")] [DisplayName("Views")] [RefreshProperties(RefreshProperties.All)] [Category("Schema")]
		public string Views
		{
			get { return PropertyManagerInternal.Views; }
			set
			{
				PropertyManagerInternal.Views = value;
				SetValue("Views", value);
			}
		}

		/// <summary>
		/// Keys are normalized inside TryGetValue and TrySetValue, so "Cache Tolerance",
		/// "cachetolerance" and "CACHE  TOLERANCE" all reach the same entry.
		/// </summary>
		public override object this[string key]
		{
			get
			{
				object value = null;
				// A whitelisted or "_persist_" key that was never set still counts as found, so
				// the indexer returns null for it instead of throwing.
				if (TryGetValue(key, out value))
				{
				    return value;
				}
				else
				{
				    // InvalidKeyword only builds the exception; it is thrown here.
				    throw InvalidKeyword(key);
				}
			}
			set
			{
				// When the base ConnectionString setter replays pairs through this indexer, a
				// refused key throws here and aborts that whole assignment.
				var k = TrySetValue(key, value);
				if(!k)
					throw InvalidKeyword(key);
			}
		}

		/// <summary>
		/// Resets the typed settings and drops both side stores. The base dictionary is cleared
		/// too, and the cached keyword list is kept.
		/// </summary>
		public override void Clear()
		{
			// The settings object is reset in place, not recreated, so a platform chosen earlier
			// by the ConnectionString setter is not re-derived here.
			base.Clear();
			PropertyManagerInternal.Reset();
			// Setting the fields to null, instead of emptying them, lets the lazy getters build
			// fresh instances on next use.
			_undocumentedProperties = null;
			_userInputProperties = null;

		}
		
        /// <summary>
        /// Lists only names from the settings object. Whitelisted and "_persist_" keys are never
        /// included, even when they hold values.
        /// </summary>
        public override ICollection Keys
        {
			get
			{
				if (_validKeyWords == null)
				{
					// The array is wrapped in a ReadOnlyCollection, so callers cannot change the
					// cached list through this property.
					var props = PropertyManagerInternal.GetPropertyNames();
					_validKeyWords = new ReadOnlyCollection<string>(props.ToArray());
				}

				return _validKeyWords;
			}
		}

		/// <summary>
		/// A hidden key is dropped from UndocumentedProperties first and gives true. For any other key:
		/// Returns true only when the key is present in the base dictionary and the settings object
		/// also removes it. The settings object is asked only if the base removal succeeded.
		/// </summary>
		public override bool Remove(string key)
		{
			// Example: "Auth Token" normalizes to "authtoken". If that key is stored, it is
			// removed and true is returned without touching the settings object or the base
			// dictionary.
			if (UndocumentedProperties.Remove(regex.Replace(key, string.Empty).ToLowerInvariant()))
			{
				return true;
			}
			// Maps the normalized key back to the display name used in the base dictionary. When
			// no name comes back, the caller's key is used as given.
			string displayName = PropertyManagerInternal.GetPropertyName(regex.Replace(key, string.Empty).ToLowerInvariant());
			key = string.IsNullOrEmpty(displayName) ? key : displayName;
			// UserInputProperties keeps its entry for a removed key; only Clear drops it.
			if (base.Remove(key) && PropertyManagerInternal.RemoveProperty(key))
			{
			    return true;
			}

				return false;
		
        }

		/// <summary>
		/// The keyword is passed raw, without the whitespace stripping and lowercasing that
		/// TryGetValue applies. The base fallback matches display names case-insensitively. Keys
		/// held only in UndocumentedProperties are not reported here.
		/// </summary>
		public override bool ContainsKey(string keyword)
		{
			if (PropertyManagerInternal.ContainsProperty(keyword))
				return true;

			return base.ContainsKey(keyword);
		}


		/// <summary>
		/// Uses some simple logic to determine the platform.
		/// Will detect if the connection string contains the EvdeFenApp= property and return its value.
		/// 
		/// In all other cases it will return the odbc platform
		/// </summary>
		/// <param name="connString">connection string to inspect</param>
		/// <returns>platform string, the EvdeFenApp value or odbc</returns>
		private static string GetPlatform(string connString)
		{
			// The platform used when no usable EvdeFenApp value is found.
			string retVal = "odbc";

			// The search is ordinal and case-sensitive, and only the first occurrence counts. A
			// lowercase "evdefenapp" is not detected.
			var cndAppIndex = connString.IndexOf("EvdeFenApp");
			// Used both to find the character after the name and to keep that index in range.
			var cndAppLength = "EvdeFenApp".Length;

			// At least one character must follow the name. A string that ends exactly with
			// "EvdeFenApp" yields "odbc".
			if (cndAppIndex > -1 && cndAppIndex + cndAppLength < connString.Length)
			{
				// Only a space or '=' may follow the name, so "EvdeFenAppX=1" is not taken as the
				// item and the result stays "odbc".
				if (connString[cndAppIndex + cndAppLength] == ' ' || 
				    connString[cndAppIndex + cndAppLength] == '=')
				{
						// The item ends at the next ';' or at the end of the string. Example:
						// "EvdeFenApp=excel;Schema=X" gives the item "EvdeFenApp=excel".
						var end = connString.IndexOf(";", cndAppIndex);
						var item = string.Empty;
						if (end > -1)
						{
							// end can't be before cndAppIndex because the ';' search starts at the
							// name itself, so the length passed to Substring is never negative.
							item = connString.Substring(cndAppIndex, end - cndAppIndex);
						}
						else
						{
							item = connString.Substring(cndAppIndex);
						}

						// Everything after the first '=' is the platform. "EvdeFenApp=excel"
						// gives "excel". Spaces between the name and '=' are skipped this way, but
						// spaces after '=' are kept.
						var valueIndex = item.IndexOf("=");
						// An empty value, as in "EvdeFenApp=;", leaves the "odbc" default in
						// place.
						if (valueIndex > -1 && valueIndex + 1 < item.Length)
						{
							// Trailing spaces before the ';' are kept as well. For example,
							// "EvdeFenApp=excel ;" gives "excel ".
							retVal = item.Substring(valueIndex + 1);
						}
				}
			}

			return retVal;
		}

		/// <summary>
		/// Returns the exception without throwing it. The indexer getter and setter throw it, and
		/// the rejected keyword is part of the message.
		/// </summary>
		private Exception InvalidKeyword(string keyword)
		{
			return new ArgumentException(App.Items.MessageFormatter.n("Keyword not supported: '{0}'", keyword));
		}

		/// <summary>
		/// Writes two copies under different keys. The base dictionary gets the display name and a
		/// string from Convert.ToString in the current culture. UserInputProperties gets the
		/// normalized name and the original object. Example: ("Cache Tolerance", 600) stores "600"
		/// under "Cache Tolerance" and 600 under "cachetolerance".
		/// </summary>
		private void SetValue(string key, object value)
		{
			base[key] = value == null ? null : Convert.ToString(value);
			var lowercaseInvariantKey = regex.Replace(key, string.Empty).ToLowerInvariant();
			this.UserInputProperties.Set(lowercaseInvariantKey, value);
		}
		
		/// <summary>
		/// Matches each run of whitespace. Every key-based entry point removes those runs before
		/// lowercasing, so "Proxy  Port" and "proxyport" are the same key. The field is static, so
		/// all instances share one Regex.
		/// </summary>
		private static System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"\s+");
        public override bool TryGetValue(string key, out object value)
        {
		    // A null key makes Regex.Replace throw ArgumentNullException before any lookup is
		    // tried.
		    key = regex.Replace(key, string.Empty).ToLowerInvariant();

			value = null;
			// Typed settings come first. A key that the settings object knows is never looked up
			// in the whitelist or the side dictionary.
			if (PropertyManagerInternal.TryGetProperty(key, out value))
			{
				return true;
			}

			// Whitelisted keys report success even when unset, with value null.
			if (this.ProviderUndocumentedPropertyList.Contains(key))
			{
				{
					if (this.UndocumentedProperties.ContainsKey(key))
						value = this.UndocumentedProperties[key];
					else
						value = null;
				}
				;

                return true;
			}

			// The prefix is tested after lowercasing, so "_PERSIST_Token" qualifies as well. Any
			// such key is accepted, with null when nothing is stored.
			if (key.StartsWith("_persist_"))
			{
			    value = this.UndocumentedProperties.ContainsKey(key) ? this.UndocumentedProperties[key] : null;
                return true;
			}

			// This is the only failing path, and the indexer turns it into ArgumentException.
			return false;
		}

		/// <summary>
		/// Uses the default ordinal, case-sensitive comparer. Callers must pass lowercase,
		/// whitespace-free keys to match entries written by TrySetValue.
		/// </summary>
		internal Dictionary<string, string> UndocumentedProperties
		{
			get
			{
				if (_undocumentedProperties == null)
				{
					_undocumentedProperties = new Dictionary<string, string>();
				}

				return _undocumentedProperties;
			}
		}

		/// <summary>
		/// Created on first use and set back to null by Clear, so it only reflects values set since
		/// the last reset.
		/// </summary>
		internal ProviderSettings.HeaderCollection UserInputProperties
		{
			get
			{
				if (_userInputProperties == null)
				{
					_userInputProperties = new ProviderSettings.HeaderCollection();
				}

				return _userInputProperties;
			}
		}

		/// <summary>
		/// Built once per instance and searched with List.Contains, a linear, ordinal,
		/// case-sensitive scan.
		/// </summary>
		private List<string> ProviderUndocumentedPropertyList
		{
			get
			{
				if (_providerUndocumentedPropertyList == null)
				{
					_providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
				}

				return _providerUndocumentedPropertyList;
			}
		}

		/// <summary>
		/// Each call returns a new list, so one instance's cache is separate from another's. Every
		/// entry is lowercase and has no whitespace, which matches keys after normalization; an
		/// entry containing a space could never be found.
		/// </summary>
		private static List<string> GetDefaultUndocumentedPropertyList()
		{
			return new List<string>(new string[]
				{
					"allownormalizebitasbool",
					"allowreadonlycolumnsinupdate",
					"appendzerosuffixtodecimal",
					"authtoken",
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
					"fixedmimedelimiter",
					"fixedpkcenonce",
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
					"password",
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
					"unitdp",
					"url",
					"usecacheinaccesslinkedmode",
					"usecolumnlabelascolumnname",
					"useinternalsecurityapi",
					"useplatformsslvalidator",
					"user",
					"useragent",
					"username",
					"userviewsschemaname",
					"validatestoredprocedureparameters",
					"validatetenantid",
					"webservertimeout",
					"xeroappauthentication"
				});
		}
 
        /// <summary>
        /// Typed settings first, then whitelisted hidden keys and "_persist_" keys. Anything else
        /// is refused and makes the indexer throw.
        /// </summary>
        private bool TrySetValue(string key, object value)
        {
            // Uses the same normalization as TryGetValue, so a set and a later get agree on the
            // key.
            key = regex.Replace(key, string.Empty).ToLowerInvariant();

            // TrySetProperty both tests and stores. A true result means the settings object
            // already holds the new value before SetValue runs.
            if (PropertyManagerInternal.TrySetProperty(key, value))
            {
				// Maps the normalized key back to its display name so the base dictionary uses the
				// same key the typed setters pass to SetValue. With no name, the method returns
				// false and the indexer throws, even though TrySetProperty has already returned
				// true.
				var realPropertyName = PropertyManagerInternal.GetPropertyName(key);
                if (string.IsNullOrEmpty(realPropertyName))
                    return false;

                // SetValue is called directly rather than through the typed property, so the
                // settings object is not written a second time.
                SetValue(realPropertyName, value);
                return true;

            }else if (ProviderUndocumentedPropertyList.Contains(key) || key.StartsWith("_persist_"))
            {
                // Values are stored as strings. Convert.ToString turns null into an empty string
                // and true into "True" in the current culture. A second assignment to the same key
                // replaces the first.
                if (this.UndocumentedProperties.ContainsKey(key))
                    this.UndocumentedProperties[key] = Convert.ToString(value);
                else
                    this.UndocumentedProperties.Add(key, Convert.ToString(value));

                return true;
            }

            // Any key that is neither a known setting, whitelisted, nor "_persist_"-prefixed is
            // refused here.
            return false;
        }
	}}
