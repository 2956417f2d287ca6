/*
 * Exposes the connection settings of an Exchange data provider as a DbConnectionStringBuilder
 * whose values live in a belmelia.PropertyManager store rather than only in the base dictionary.
 * Each setting property reads one field of PropertyManagerInternal. On write it sets that field
 * and then mirrors the value through SetValue into the base dictionary, under its display name,
 * and into UserInputProperties, under a whitespace-free lowercase key. String-keyed access through
 * the indexer uses TryGetValue and TrySetValue. These normalize the key, try the typed store
 * first, and fall back to UndocumentedProperties only for names in a fixed list or with a
 * "_persist_" prefix. Assigning ConnectionString picks a new store from the "EvdeFenApp" entry
 * before the pairs are applied, and reading it rebuilds the text from Keys and the fixed list.
 */
namespace ZenraRa
{
/// <summary>
/// Platform is named as the default property, so a property grid showing this builder selects it
/// first; the class-level TypeConverter supplies the property descriptors that designers work from.
/// </summary>
[System.ComponentModel.DefaultProperty("Platform")]
[System.ComponentModel.TypeConverterAttribute(typeof(ExchangeConnectionStringBuilderPropertySorter))]
public class ExchangeConnectionStringBuilder : System.Data.Common.DbConnectionStringBuilder
{
	/// <summary>
	/// Matches each run of whitespace. Every key is passed through Replace with an empty string and
	/// then ToLowerInvariant, so "Auth Scheme", "AUTH  SCHEME" and "authscheme" all normalize to
	/// "authscheme". The single static instance is shared by all builders.
	/// </summary>
	private readonly static System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("\\s+");
	/// <summary>
	/// The typed settings store. PropertyManagerInternal creates it lazily with a null platform,
	/// and the ConnectionString setter replaces it with one built for the platform that GetPlatform
	/// extracts. Clear resets it in place through P() but keeps the same object.
	/// </summary>
	private belmelia.PropertyManager _platPropertyManager;
	/// <summary>
	/// Holds values for keys the typed store rejects, keyed by the normalized name. Only names in
	/// ProviderUndocumentedPropertyList or starting with "_persist_" are ever added. It is created
	/// on first use and dropped by Clear, and its values are never mirrored into the base
	/// dictionary.
	/// </summary>
	private System.Collections.Generic.Dictionary<string, string> _undocumentedProperties;
	/// <summary>
	/// Receives every value written through SetValue under its normalized key, in its original
	/// object form rather than the string form given to the base dictionary; created on first use
	/// and dropped by Clear.
	/// </summary>
	private belmelia.QOF _userInputProperties;
	/// <summary>
	/// Built once from GetDefaultUndocumentedPropertyList on first access and kept for the life of
	/// the instance; Clear does not reset it.
	/// </summary>
	private System.Collections.Generic.List<string> _providerUndocumentedPropertyList;

	/// <summary>
	/// Chains to the string constructor with an empty string, which takes the early-return path in
	/// the ConnectionString setter. As a result no store exists until PropertyManagerInternal is
	/// first read, and that store is built with a null platform.
	/// </summary>
	public ExchangeConnectionStringBuilder()
		: this("")
	{
	}
	
	/// <summary>
	/// Cache for Keys, filled on the first read from whichever store is current at that moment; a
	/// later ConnectionString assignment that swaps the store does not rebuild it.
	/// </summary>
	private System.Collections.ObjectModel.ReadOnlyCollection<string> _validKeyWords = null;
	private System.StringComparer _comparer = System.StringComparer.OrdinalIgnoreCase;

	/// <summary>
	/// Routes the text through the ConnectionString setter declared in this class, so a non-empty
	/// string selects the platform store before its pairs are applied.
	/// </summary>
	public ExchangeConnectionStringBuilder(string connString)
	{
		// this.ConnectionString resolves to the property declared here, which hides the base one,
		// so the platform selection step runs during construction.
		this.ConnectionString = connString;
	}

#region standard Feature Properties handling
	/// <summary>
	/// Hidden from designers so the store object itself never appears as an editable setting.
	/// </summary>
	[System.ComponentModel.Browsable(false)]
	internal belmelia.PropertyManager PropertyManagerInternal
	{
		get
		{
			// A null field means no non-empty ConnectionString has been assigned yet. The store is
			// then built with a null argument, not with the "odbc" fallback that GetPlatform
			// returns when the text lacks an "EvdeFenApp" entry.
			if ((_platPropertyManager == null))
			{
				_platPropertyManager = belmelia.PropertyManager.w(null);
			}
			return (_platPropertyManager);
		}
	}

	/// <summary>
	/// Declared without override, so it hides the base property: code that holds this object as a
	/// DbConnectionStringBuilder reaches the base implementation and skips both the platform
	/// selection and the rebuilding done here.
	/// </summary>
	public string ConnectionString
	{
		get
		{
			// The result is composed afresh on every read from the store and
			// UndocumentedProperties, not returned from the text last assigned.
			XmlDataProvider.ConnectionStringComposer builder = new XmlDataProvider.ConnectionStringComposer();
			// Keys is the cached keyword list from the typed store. A keyword adds an entry only
			// when the base builder reports it should be serialized and TryGetValue also finds it.
			foreach (string keyName in this.Keys)
			{
				// Only lowercased, not stripped of whitespace; TryGetValue and the indexer strip
				// whitespace themselves, so both forms resolve the same keyword.
				string normalizedKeyName = keyName.ToLowerInvariant();
				object value;
				if ((this.ShouldSerialize(normalizedKeyName) && this.TryGetValue(normalizedKeyName, out value)))
				{
					// The indexer repeats the TryGetValue lookup to fetch the value. Formatting
					// uses the invariant culture, so a bool becomes "True" and an int such as 600
					// becomes "600". A null value is appended as null, and the composer decides
					// what that produces.
					builder.Append(normalizedKeyName, ((this[normalizedKeyName] == null) ? null : System.Convert.ToString(this[normalizedKeyName], System.Globalization.CultureInfo.InvariantCulture)));
				}
			}
			// Only keys named in the fixed list are emitted. Other entries in
			// UndocumentedProperties, such as "_persist_" keys, are not written out.
			foreach (string keyName in this.ProviderUndocumentedPropertyList)
			{
				// List entries are already lowercase, so this changes nothing for them; it keeps
				// the key in the same form TrySetValue used when storing.
				string normalizedKeyName = keyName.ToLowerInvariant();
				// A listed name that was never assigned produces no entry, even though TryGetValue
				// reports it as a valid keyword.
				if (this.UndocumentedProperties.ContainsKey(normalizedKeyName))
				{
					builder.Append(normalizedKeyName, this.UndocumentedProperties[normalizedKeyName]);
				}
			}
			// Keywords come first, in Keys order, followed by undocumented names in list order.
			return (builder.GetConnectionString());
		}
		set
		{
			// Null or empty text skips platform selection and parsing; the current store object is
			// kept and the value goes straight to the base builder.
			if (string.IsNullOrEmpty(value))
			{
				base.ConnectionString = value;
				return;
			}
			// The platform is read from the raw text before any normalization, so the entry is
			// found only when written exactly as "EvdeFenApp"; otherwise the store is built for
			// "odbc". The store must be swapped before the pairs are applied so that they land in
			// the store for the selected platform instead of the old one.
			this._platPropertyManager = belmelia.PropertyManager.w(ExchangeConnectionStringBuilder.GetPlatform(value));
			// Reader and composer make a round trip: every pair read is appended unchanged, so the
			// base builder receives the text in the composer's format rather than the caller's
			// original layout.
			XmlDataProvider.ConnectionStringReader parsedProperties = new XmlDataProvider.ConnectionStringReader(value);
			XmlDataProvider.ConnectionStringComposer builder = new XmlDataProvider.ConnectionStringComposer();
			XmlDataProvider.ConnectionStringPair parsedProperty;
			// GetNextPair returns null once no pairs remain, which ends the loop; an input with no
			// pairs yields the composer's empty result.
			while ((parsedProperty = parsedProperties.GetNextPair()) != null)
			{
				builder.Append(parsedProperty.Left, parsedProperty.Right);
			}
			// The base builder parses this text and applies each pair through the overridden
			// indexer, so an unknown key surfaces as the ArgumentException built by
			// InvalidKeyword.
			base.ConnectionString = builder.GetConnectionString();
		}
	}

	

	/// <summary>
	/// Here and on every setting below, DefaultValue only tells designers which value counts as
	/// unchanged for reset and serialization; the value the getter returns at first is whatever the
	/// store field holds.
	/// </summary>
	[System.ComponentModel.Description("Control whether you want to always retrieve Table Dependencies (Foreign Keys). Setting this to TRUE might slow down queries and increase amount of calls made.")]
	[System.ComponentModel.DefaultValue(false)]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.Category("")]
	[System.ComponentModel.DisplayName("Always Request Table Dependencies")]
	public bool AlwaysRequestTableDependencies
	{
		get
		{
			// The getter never consults the base dictionary, so it reports the store's value even
			// when no base entry was ever written for this setting.
			return (this.PropertyManagerInternal.t);
		}
		set
		{
			// The store must be written first: SetValue only mirrors the value into the base
			// dictionary and UserInputProperties and never touches the store, so without this line
			// the getter would stay stale.
			this.PropertyManagerInternal.t = value;
			// The display name with spaces becomes the base-dictionary key; SetValue derives the
			// key "alwaysrequesttabledependencies" for UserInputProperties from it.
			this.SetValue("Always Request Table Dependencies", value);
		}
	}

	/// <summary>
	/// CandidateValue and the converter offer a fixed list of choices in designers; nothing in this
	/// setter compares the value against that list.
	/// </summary>
	[System.ComponentModel.Category("Authentication")]
	[System.ComponentModel.TypeConverterAttribute(typeof(ExchangeConnectionStringBuilderConverter))]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.Description("The scheme used for authentication. Accepted entries are NTLM, Basic, Digest, None, Negotiate, OAuth, AzureAD, AzureServicePrincipal and AzureMSI.")]
	[System.ComponentModel.DisplayName("Auth Scheme")]
	[System.ComponentModel.DefaultValue("Basic")]
	[CandidateValue("OAuth,AzureAD,AzureMSI,AzureServicePrincipal,AzureServicePrincipalCert,NTLM,Digest,Negotiate,Basic,NONE")]
	public string AuthScheme
	{
		get
		{
			return (this.PropertyManagerInternal.aao);
		}
		set
		{
			// The value reaches the store exactly as given; any casing or spelling of the scheme
			// is passed through unchanged here.
			this.PropertyManagerInternal.aao = value;
			this.SetValue("Auth Scheme", value);
		}
	}

	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.DisplayName("Auto Cache")]
	[System.ComponentModel.Category("Caching")]
	[System.ComponentModel.Description("Specifies whether the content of tables targeted by SELECT queries is automatically cached to the specified cache database.")]
	[System.ComponentModel.DefaultValue(false)]
	public bool AutoCache
	{
		get
		{
			return (this.PropertyManagerInternal.L);
		}
		set
		{
			this.PropertyManagerInternal.L = value;
			// SetValue turns the bool into "True" or "False" for the base dictionary, while
			// UserInputProperties receives the boxed bool.
			this.SetValue("Auto Cache", value);
		}
	}

	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.DefaultValue("")]
	[System.ComponentModel.Category("Azure Authentication")]
	[System.ComponentModel.DisplayName("Azure Tenant")]
	[MyBrowsable()]
	[System.ComponentModel.Description("Identifies the Microsoft Exchange tenant being used to access data, either by name (for example, contoso.omnicrosoft.com) or ID. (Conditional).")]
	public string AzureTenant
	{
		get
		{
			return (this.PropertyManagerInternal.aap);
		}
		set
		{
			// An empty string is stored as given; only null is passed on to the base dictionary as
			// null by SetValue.
			this.PropertyManagerInternal.aap = value;
			this.SetValue("Azure Tenant", value);
		}
	}

	[System.ComponentModel.DefaultValue(0)]
	[System.ComponentModel.DisplayName("Batch Size")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.Description("Specifies the maximum number of rows included in each batch operation. Set to 0 to submit the entire batch as a single request.")]
	[System.ComponentModel.Category("")]
	public int BatchSize
	{
		get
		{
			// Reading an int setting goes straight to the store field, with no parsing from the
			// base dictionary's string form.
			return (this.PropertyManagerInternal.j);
		}
		set
		{
			// 0 is a normal value here and is mirrored as "0"; no range check happens in this
			// setter, so negative sizes also pass through.
			this.PropertyManagerInternal.j = value;
			this.SetValue("Batch Size", value);
		}
	}

	[System.ComponentModel.TypeConverterAttribute(typeof(ExchangeConnectionStringBuilderConverter))]
	[System.ComponentModel.Category("")]
	[CandidateValue("Best,HTML,Text")]
	[System.ComponentModel.DefaultValue("Best")]
	[System.ComponentModel.Description("The BodyType element identifies how the body text is formatted in the response.")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.DisplayName("Body Type")]
	public string BodyType
	{
		get
		{
			return (this.PropertyManagerInternal.aaq);
		}
		set
		{
			this.PropertyManagerInternal.aaq = value;
			this.SetValue("Body Type", value);
		}
	}

	[System.ComponentModel.DefaultValue("")]
	[System.ComponentModel.DisplayName("Browsable Schemas")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.Description("Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .")]
	[System.ComponentModel.Category("Schema")]
	public string BrowsableSchemas
	{
		get
		{
			// The comma-separated list is kept as one string; no splitting or trimming happens in
			// this class.
			return (this.PropertyManagerInternal.W);
		}
		set
		{
			this.PropertyManagerInternal.W = value;
			this.SetValue("Browsable Schemas", value);
		}
	}

	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.Description("The connection string for the specified cache database.")]
	[System.ComponentModel.Category("Caching")]
	[System.ComponentModel.DisplayName("Cache Connection")]
	[System.ComponentModel.DefaultValue("")]
	public string CacheConnection
	{
		get
		{
			return (this.PropertyManagerInternal.R);
		}
		set
		{
			this.PropertyManagerInternal.R = value;
			this.SetValue("Cache Connection", value);
		}
	}

	[System.ComponentModel.DisplayName("Cache Driver")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.Description("The driver class of a JDBC driver. The specified driver is used to connect to the target database for all caching operations.")]
	[System.ComponentModel.DefaultValue("")]
	[System.ComponentModel.Category("Caching")]
	public string CacheDriver
	{
		get
		{
			return (this.PropertyManagerInternal.e);
		}
		set
		{
			this.PropertyManagerInternal.e = value;
			this.SetValue("Cache Driver", value);
		}
	}

	/// <summary>
	/// The Editor attribute attaches a folder picker for designers. The "%APPDATA%" text in the
	/// default is not expanded anywhere in this class; values are stored as given.
	/// </summary>
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.Description("Specifies the path to the cache when caching to a file.")]
	[System.ComponentModel.DisplayName("Cache Location")]
	[System.ComponentModel.Category("Caching")]
	[System.ComponentModel.Editor(typeof(FolderSelector), typeof(System.Drawing.Design.UITypeEditor))]
	[System.ComponentModel.DefaultValue("%APPDATA%\\EvdeFen\\Exchange Data Provider")]
	public string CacheLocation
	{
		get
		{
			return (this.PropertyManagerInternal.O);
		}
		set
		{
			this.PropertyManagerInternal.O = value;
			this.SetValue("Cache Location", value);
		}
	}

	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.Category("Caching")]
	[System.ComponentModel.Description("Determines whether the provider caches table metadata to a file-based cache database.")]
	[System.ComponentModel.DefaultValue(false)]
	[System.ComponentModel.DisplayName("Cache Metadata")]
	public bool CacheMetadata
	{
		get
		{
			return (this.PropertyManagerInternal.aar);
		}
		set
		{
			this.PropertyManagerInternal.aar = value;
			this.SetValue("Cache Metadata", value);
		}
	}

	[System.ComponentModel.Description("The namespace of an ADO.NET provider. The specified provider is used as the target database for all caching operations.")]
	[System.ComponentModel.Category("Caching")]
	[System.ComponentModel.DisplayName("Cache Provider")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.DefaultValue("")]
	public string CacheProvider
	{
		get
		{
			return (this.PropertyManagerInternal.n);
		}
		set
		{
			this.PropertyManagerInternal.n = value;
			// Stored as given; whether the namespace names a real provider is not checked here.
			this.SetValue("Cache Provider", value);
		}
	}

	[System.ComponentModel.DisplayName("Cache Tolerance")]
	[System.ComponentModel.Description("The tolerance, in seconds, for stale data in the specified cache database.")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.DefaultValue(600)]
	[System.ComponentModel.Category("Caching")]
	public int CacheTolerance
	{
		// CacheTolerance, like the other int settings, is formatted with the invariant culture
		// when ConnectionString is read, but with the current culture by SetValue.
		get
		{
			return (this.PropertyManagerInternal.A);
		}
		set
		{
			this.PropertyManagerInternal.A = value;
			this.SetValue("Cache Tolerance", value);
		}
	}

	[System.ComponentModel.DefaultValue("")]
	[System.ComponentModel.Category("OAuth")]
	[System.ComponentModel.Description("The URL users return to after authenticating to Microsoft Exchange via OAuth.")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.DisplayName("Callback URL")]
	public string CallbackURL
	{
		get
		{
			return (this.PropertyManagerInternal.b);
		}
		set
		{
			this.PropertyManagerInternal.b = value;
			this.SetValue("Callback URL", value);
		}
	}

	/// <summary>
	/// The multiline editor lets designers enter several lines; line breaks are kept in the value
	/// handed to the store and base dictionary, and the composer decides how they appear in
	/// ConnectionString.
	/// </summary>
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.DisplayName("Custom Headers")]
	[System.ComponentModel.Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
	[System.ComponentModel.DefaultValue("")]
	[System.ComponentModel.Description("Specifies additional HTTP headers to append to the request headers created from other properties, such as ContentType and From. Use this property to customize requests for specialized or nonstandard APIs.")]
	[System.ComponentModel.Category("")]
	public string CustomHeaders
	{
		get
		{
			return (this.PropertyManagerInternal.aas);
		}
		set
		{
			this.PropertyManagerInternal.aas = value;
			this.SetValue("Custom Headers", value);
		}
	}

	[System.ComponentModel.DisplayName("Default Domain")]
	[System.ComponentModel.Description("This property is used for the Oracle Database Gateway for ODBC.")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.Category("")]
	[System.ComponentModel.DefaultValue("")]
	public string DefaultDomain
	{
		get
		{
			return (this.PropertyManagerInternal.aat);
		}
		set
		{
			this.PropertyManagerInternal.aat = value;
			this.SetValue("Default Domain", value);
		}
	}

	/// <summary>
	/// Typed as string although it holds a depth number, so a value such as "5" or "abc" is stored
	/// and serialized as given without numeric checks in this class.
	/// </summary>
	[System.ComponentModel.DisplayName("Directory Retrieval Depth")]
	[System.ComponentModel.Description("Depth level of folder to query Folders and Items.")]
	[System.ComponentModel.Category("")]
	[System.ComponentModel.DefaultValue("5")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	public string DirectoryRetrievalDepth
	{
		get
		{
			return (this.PropertyManagerInternal.m);
		}
		set
		{
			this.PropertyManagerInternal.m = value;
			this.SetValue("Directory Retrieval Depth", value);
		}
	}

	[System.ComponentModel.Description("Control whether you want to disable server-side filtering. By default this property is set to False, and server-side filtering is attempted for all columns/tables.")]
	[System.ComponentModel.Category("")]
	[System.ComponentModel.DefaultValue(false)]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.DisplayName("Disable Server Side Filtering")]
	public bool DisableServerSideFiltering
	{
		get
		{
			return (this.PropertyManagerInternal.aau);
		}
		set
		{
			this.PropertyManagerInternal.aau = value;
			this.SetValue("Disable Server Side Filtering", value);
		}
	}

	[System.ComponentModel.DisplayName("Enable Foreign Key Detection")]
	[System.ComponentModel.Description("Whether to detect the foreign keys in ODBC.")]
	[System.ComponentModel.DefaultValue(false)]
	[System.ComponentModel.Category("")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	public bool EnableForeignKeyDetection
	{
		get
		{
			return (this.PropertyManagerInternal.aav);
		}
		set
		{
			this.PropertyManagerInternal.aav = value;
			this.SetValue("Enable Foreign Key Detection", value);
		}
	}

	/// <summary>
	/// PasswordPropertyText only masks the value in property grids. The ConnectionString getter
	/// applies no filtering of its own to masked settings, and SetValue copies the plain value into
	/// UserInputProperties.
	/// </summary>
	[System.ComponentModel.DefaultValue("")]
	[System.ComponentModel.PasswordPropertyText(true)]
	[System.ComponentModel.Category("Firewall")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.DisplayName("Firewall Password")]
	[System.ComponentModel.Description("Specifies the password of the user account authenticating to a proxy-based firewall.")]
	public string FirewallPassword
	{
		get
		{
			return (this.PropertyManagerInternal.Q);
		}
		set
		{
			this.PropertyManagerInternal.Q = value;
			this.SetValue("Firewall Password", value);
		}
	}

	[System.ComponentModel.Category("Firewall")]
	[System.ComponentModel.DisplayName("Firewall Port")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.Description("Specifies the TCP port to be used for a proxy-based firewall.")]
	[System.ComponentModel.DefaultValue(0)]
	public int FirewallPort
	{
		get
		{
			// Ports are plain ints here; 0 and out-of-range numbers pass through without a check.
			return (this.PropertyManagerInternal.aaw);
		}
		set
		{
			this.PropertyManagerInternal.aaw = value;
			this.SetValue("Firewall Port", value);
		}
	}

	[System.ComponentModel.DisplayName("Firewall Server")]
	[System.ComponentModel.Description("Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources.")]
	[System.ComponentModel.Category("Firewall")]
	[System.ComponentModel.DefaultValue("")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	public string FirewallServer
	{
		get
		{
			return (this.PropertyManagerInternal.c);
		}
		set
		{
			this.PropertyManagerInternal.c = value;
			this.SetValue("Firewall Server", value);
		}
	}

	/// <summary>
	/// Default and candidates are uppercase; the setter writes whatever casing the caller uses.
	/// </summary>
	[System.ComponentModel.Category("Firewall")]
	[System.ComponentModel.DisplayName("Firewall Type")]
	[CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.TypeConverterAttribute(typeof(ExchangeConnectionStringBuilderConverter))]
	[System.ComponentModel.Description("Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall.")]
	[System.ComponentModel.DefaultValue("NONE")]
	public string FirewallType
	{
		get
		{
			return (this.PropertyManagerInternal.D);
		}
		set
		{
			this.PropertyManagerInternal.D = value;
			this.SetValue("Firewall Type", value);
		}
	}

	[System.ComponentModel.DefaultValue("")]
	[System.ComponentModel.Category("Firewall")]
	[System.ComponentModel.DisplayName("Firewall User")]
	[System.ComponentModel.Description("Identifies the user ID of the account authenticating to a proxy-based firewall.")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	public string FirewallUser
	{
		get
		{
			return (this.PropertyManagerInternal.F);
		}
		set
		{
			this.PropertyManagerInternal.F = value;
			this.SetValue("Firewall User", value);
		}
	}

	[System.ComponentModel.DefaultValue("")]
	[System.ComponentModel.Category("")]
	[System.ComponentModel.DisplayName("Group Id")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.Description("Specify this GroupId in order to access the OneNote documents for this group.")]
	public string GroupId
	{
		get
		{
			return (this.PropertyManagerInternal.aax);
		}
		set
		{
			// Like every setter here, writes the store field and the two mirrors in a fixed order:
			// store, base dictionary, then UserInputProperties.
			this.PropertyManagerInternal.aax = value;
			this.SetValue("Group Id", value);
		}
	}

	[System.ComponentModel.Category("")]
	[System.ComponentModel.DisplayName("Impersonation Type")]
	[System.ComponentModel.TypeConverterAttribute(typeof(ExchangeConnectionStringBuilderConverter))]
	[CandidateValue("PrincipalName,SID,PrimarySmtpAddress,SmtpAddress")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.DefaultValue("PrincipalName")]
	[System.ComponentModel.Description("The type of identifier to use with impersonation while sending requests to the Exchange site.")]
	public string ImpersonationType
	{
		get
		{
			return (this.PropertyManagerInternal.K);
		}
		set
		{
			this.PropertyManagerInternal.K = value;
			this.SetValue("Impersonation Type", value);
		}
	}

	[System.ComponentModel.DisplayName("Impersonation User")]
	[System.ComponentModel.DefaultValue("")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.Description("The user to impersonate while sending requests to the Exchange site.")]
	[System.ComponentModel.Category("")]
	public string ImpersonationUser
	{
		get
		{
			return (this.PropertyManagerInternal.H);
		}
		set
		{
			this.PropertyManagerInternal.H = value;
			this.SetValue("Impersonation User", value);
		}
	}

	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.Category("")]
	[System.ComponentModel.DefaultValue(false)]
	[System.ComponentModel.Description("A boolean indicating if additional content should be retrieved.")]
	[System.ComponentModel.DisplayName("Include Content")]
	public bool IncludeContent
	{
		get
		{
			return (this.PropertyManagerInternal.aay);
		}
		set
		{
			this.PropertyManagerInternal.aay = value;
			this.SetValue("Include Content", value);
		}
	}

	[System.ComponentModel.Category("")]
	[System.ComponentModel.Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
	[System.ComponentModel.DefaultValue(false)]
	[System.ComponentModel.DisplayName("Include Dual Table")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	public bool IncludeDualTable
	{
		get
		{
			return (this.PropertyManagerInternal.aaz);
		}
		set
		{
			this.PropertyManagerInternal.aaz = value;
			this.SetValue("Include Dual Table", value);
		}
	}

	/// <summary>
	/// The converter and candidate list guide designers only; the store receives any string
	/// assigned here.
	/// </summary>
	[System.ComponentModel.DefaultValue("GETANDREFRESH")]
	[CandidateValue("OFF,REFRESH,GETANDREFRESH")]
	[System.ComponentModel.Description("Specifies the process for obtaining or refreshing the OAuth access token, which maintains user access while an authenticated, authorized user is working.")]
	[System.ComponentModel.Category("OAuth")]
	[System.ComponentModel.DisplayName("Initiate OAuth")]
	[System.ComponentModel.TypeConverterAttribute(typeof(ExchangeConnectionStringBuilderConverter))]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	public string InitiateOAuth
	{
		get
		{
			return (this.PropertyManagerInternal.s);
		}
		set
		{
			this.PropertyManagerInternal.s = value;
			this.SetValue("Initiate OAuth", value);
		}
	}

	[System.ComponentModel.DisplayName("Kerberos KDC")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[MyBrowsable()]
	[System.ComponentModel.Category("Kerberos")]
	[System.ComponentModel.DefaultValue("")]
	[System.ComponentModel.Description("The Kerberos Key Distribution Center (KDC) service used to authenticate the user.")]
	public string KerberosKDC
	{
		get
		{
			// Kerberos settings follow the same pattern: the getter reads a single store field, so
			// clearing the base entry through Remove does not by itself change what it returns.
			return (this.PropertyManagerInternal.X);
		}
		set
		{
			this.PropertyManagerInternal.X = value;
			this.SetValue("Kerberos KDC", value);
		}
	}

	[System.ComponentModel.Description("The Keytab file containing your pairs of Kerberos principals and encrypted keys.")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[MyBrowsable()]
	[System.ComponentModel.DisplayName("Kerberos Keytab File")]
	[System.ComponentModel.DefaultValue("")]
	[System.ComponentModel.Category("Kerberos")]
	public string KerberosKeytabFile
	{
		get
		{
			return (this.PropertyManagerInternal.aba);
		}
		set
		{
			this.PropertyManagerInternal.aba = value;
			this.SetValue("Kerberos Keytab File", value);
		}
	}

	[System.ComponentModel.Description("The Kerberos Realm used to authenticate the user.")]
	[System.ComponentModel.DefaultValue("")]
	[System.ComponentModel.DisplayName("Kerberos Realm")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.Category("Kerberos")]
	public string KerberosRealm
	{
		get
		{
			return (this.PropertyManagerInternal.Y);
		}
		set
		{
			this.PropertyManagerInternal.Y = value;
			this.SetValue("Kerberos Realm", value);
		}
	}

	[System.ComponentModel.DisplayName("Kerberos Service KDC")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.Category("Kerberos")]
	[System.ComponentModel.Description("The Kerberos KDC of the service.")]
	[System.ComponentModel.DefaultValue("")]
	public string KerberosServiceKDC
	{
		get
		{
			return (this.PropertyManagerInternal.G);
		}
		set
		{
			this.PropertyManagerInternal.G = value;
			this.SetValue("Kerberos Service KDC", value);
		}
	}

	[System.ComponentModel.Category("Kerberos")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.Description("The Kerberos realm of the service.")]
	[System.ComponentModel.DefaultValue("")]
	[System.ComponentModel.DisplayName("Kerberos Service Realm")]
	public string KerberosServiceRealm
	{
		get
		{
			return (this.PropertyManagerInternal.u);
		}
		set
		{
			this.PropertyManagerInternal.u = value;
			this.SetValue("Kerberos Service Realm", value);
		}
	}

	[MyBrowsable()]
	[System.ComponentModel.DefaultValue("")]
	[System.ComponentModel.Category("Kerberos")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.DisplayName("Kerberos SPN")]
	[System.ComponentModel.Description("The service principal name (SPN) for the Kerberos Domain Controller.")]
	public string KerberosSPN
	{
		get
		{
			return (this.PropertyManagerInternal.Z);
		}
		set
		{
			this.PropertyManagerInternal.Z = value;
			this.SetValue("Kerberos SPN", value);
		}
	}

	[System.ComponentModel.DefaultValue("")]
	[System.ComponentModel.Category("Kerberos")]
	[System.ComponentModel.DisplayName("Kerberos Ticket Cache")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.Description("The full file path to an MIT Kerberos credential cache file.")]
	public string KerberosTicketCache
	{
		get
		{
			// A file path is stored as a plain string; the existence of the file is not checked in
			// this class.
			return (this.PropertyManagerInternal.Lt);
		}
		set
		{
			this.PropertyManagerInternal.Lt = value;
			this.SetValue("Kerberos Ticket Cache", value);
		}
	}

	[System.ComponentModel.DisplayName("Kerberos User")]
	[System.ComponentModel.DefaultValue("")]
	[MyBrowsable()]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.Category("Kerberos")]
	[System.ComponentModel.Description("The principal name for the Kerberos Domain Controller. Used in the format host/user@realm.")]
	public string KerberosUser
	{
		get
		{
			return (this.PropertyManagerInternal.LL);
		}
		set
		{
			this.PropertyManagerInternal.LL = value;
			this.SetValue("Kerberos User", value);
		}
	}

	[System.ComponentModel.Description("The maximum length of a primary key column.")]
	[System.ComponentModel.Category("")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.DisplayName("Limit Key Size")]
	[System.ComponentModel.DefaultValue(255)]
	public int LimitKeySize
	{
		get
		{
			// An int setting with no bounds enforced in this accessor; 0 or a negative value is
			// stored and mirrored like any other.
			return (this.PropertyManagerInternal.abb);
		}
		set
		{
			this.PropertyManagerInternal.abb = value;
			this.SetValue("Limit Key Size", value);
		}
	}

	[System.ComponentModel.Description("Specifies the location of a directory containing schema files that define tables, views, and stored procedures. Depending on your service's requirements, this may be expressed as either an absolute path or a relative path.")]
	[System.ComponentModel.Category("Schema")]
	[System.ComponentModel.DisplayName("Location")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.Editor(typeof(FolderSelector), typeof(System.Drawing.Design.UITypeEditor))]
	[System.ComponentModel.DefaultValue("%APPDATA%\\EvdeFen\\Exchange Data Provider\\Schema")]
	public string Location
	{
		get
		{
			// Like CacheLocation, the default contains an environment variable reference that this
			// class never expands.
			return (this.PropertyManagerInternal.LP);
		}
		set
		{
			this.PropertyManagerInternal.LP = value;
			this.SetValue("Location", value);
		}
	}

	[System.ComponentModel.Category("Logging")]
	[System.ComponentModel.DisplayName("Logfile")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.Description("Specifes the file path to the log file where the provider records its activities, such as authentication, query execution, and connection details.")]
	[System.ComponentModel.DefaultValue("")]
	[System.ComponentModel.Editor(typeof(FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
	public string Logfile
	{
		get
		{
			// The FileSelector editor lets designers pick a file; the chosen path is stored
			// unchanged.
			return (this.PropertyManagerInternal.LW);
		}
		set
		{
			this.PropertyManagerInternal.LW = value;
			this.SetValue("Logfile", value);
		}
	}

	[System.ComponentModel.Category("Logging")]
	[System.ComponentModel.DefaultValue("")]
	[System.ComponentModel.Description("Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged.")]
	[System.ComponentModel.DisplayName("Log Modules")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	public string LogModules
	{
		get
		{
			return (this.PropertyManagerInternal.LR);
		}
		set
		{
			this.PropertyManagerInternal.LR = value;
			this.SetValue("Log Modules", value);
		}
	}

	[System.ComponentModel.Category("")]
	[System.ComponentModel.Description("This property controls whether or not the bigint type maps to SQL_VARCHAR instead of SQL_BIGINT. This property is false by default.")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.DisplayName("Map Bigint To Varchar")]
	[System.ComponentModel.DefaultValue(false)]
	public bool MapBigintToVarchar
	{
		get
		{
			return (this.PropertyManagerInternal.abc);
		}
		set
		{
			this.PropertyManagerInternal.abc = value;
			this.SetValue("Map Bigint To Varchar", value);
		}
	}

	[System.ComponentModel.DisplayName("Map To Int")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.Category("")]
	[System.ComponentModel.DefaultValue(false)]
	[System.ComponentModel.Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. This property is false by default.")]
	public bool MapToInt
	{
		get
		{
			return (this.PropertyManagerInternal.abd);
		}
		set
		{
			this.PropertyManagerInternal.abd = value;
			this.SetValue("Map To Int", value);
		}
	}

	[System.ComponentModel.DisplayName("Map To Long Varchar")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.Category("")]
	[System.ComponentModel.DefaultValue("-1")]
	[System.ComponentModel.Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
	public string MapToLongVarchar
	{
		get
		{
			// Typed as string with a default of "-1", so the value is treated as text throughout
			// this class and never converted to a number.
			return (this.PropertyManagerInternal.Le);
		}
		set
		{
			this.PropertyManagerInternal.Le = value;
			this.SetValue("Map To Long Varchar", value);
		}
	}

	[System.ComponentModel.DefaultValue(true)]
	[System.ComponentModel.Category("")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. This property is set by default.")]
	[System.ComponentModel.DisplayName("Map To WVarchar")]
	public bool MapToWVarchar
	{
		get
		{
			return (this.PropertyManagerInternal.abe);
		}
		set
		{
			this.PropertyManagerInternal.abe = value;
			this.SetValue("Map To WVarchar", value);
		}
	}

	[System.ComponentModel.Category("")]
	[System.ComponentModel.DisplayName("Maximum Column Size")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.Description("The maximum column size.")]
	[System.ComponentModel.DefaultValue(16000)]
	public int MaximumColumnSize
	{
		get
		{
			return (this.PropertyManagerInternal.abf);
		}
		set
		{
			this.PropertyManagerInternal.abf = value;
			this.SetValue("Maximum Column Size", value);
		}
	}

	[System.ComponentModel.Category("Logging")]
	[System.ComponentModel.DisplayName("Max Log File Count")]
	[System.ComponentModel.Description("Specifies the maximum number of log files the provider retains. When the limit is reached, the oldest log file is deleted to make space for a new one.")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.DefaultValue(-1)]
	public int MaxLogFileCount
	{
		get
		{
			// A negative count such as -1 is a valid value for this accessor and is mirrored as
			// "-1".
			return (this.PropertyManagerInternal.g);
		}
		set
		{
			this.PropertyManagerInternal.g = value;
			this.SetValue("Max Log File Count", value);
		}
	}

	[System.ComponentModel.DisplayName("Max Log File Size")]
	[System.ComponentModel.Description("Specifies the maximum size of a single log file in bytes. For example, '10 MB'. When the file reaches the limit, the provider creates a new log file with the date and time appended to the name.")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.DefaultValue("100MB")]
	[System.ComponentModel.Category("Logging")]
	public string MaxLogFileSize
	{
		get
		{
			// Size text such as "100MB" or "10 MB" is kept as a string; any parsing of units
			// happens outside this class.
			return (this.PropertyManagerInternal.LO);
		}
		set
		{
			this.PropertyManagerInternal.LO = value;
			this.SetValue("Max Log File Size", value);
		}
	}

	[System.ComponentModel.DisplayName("Max Rows")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.Category("")]
	[System.ComponentModel.DefaultValue(-1)]
	[System.ComponentModel.Description("Specifies the maximum rows returned for queries without aggregation or GROUP BY.")]
	public int MaxRows
	{
		get
		{
			return (this.PropertyManagerInternal.l);
		}
		set
		{
			this.PropertyManagerInternal.l = value;
			this.SetValue("Max Rows", value);
		}
	}

	[System.ComponentModel.Description("A token received after authentication to the OAuth network, granting the user access.  The access token is used in place of the user's login ID and password, which stay on the server.")]
	[System.ComponentModel.DisplayName("OAuth Access Token")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.DefaultValue("")]
	[System.ComponentModel.Category("OAuth")]
	public string OAuthAccessToken
	{
		get
		{
			// Token values are mirrored into UserInputProperties under "oauthaccesstoken" and
			// become part of the base dictionary like any other setting.
			return (this.PropertyManagerInternal.Ln);
		}
		set
		{
			this.PropertyManagerInternal.Ln = value;
			this.SetValue("OAuth Access Token", value);
		}
	}

	[System.ComponentModel.Description("Specifies the client Id that was assigned the custom OAuth application was created. (Also known as the consumer key.) This ID registers the custom application with the OAuth authorization server.")]
	[System.ComponentModel.Category("OAuth")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.DefaultValue("")]
	[System.ComponentModel.DisplayName("OAuth Client Id")]
	public string OAuthClientId
	{
		get
		{
			return (this.PropertyManagerInternal.Lb);
		}
		set
		{
			this.PropertyManagerInternal.Lb = value;
			this.SetValue("OAuth Client Id", value);
		}
	}

	[System.ComponentModel.DefaultValue("")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.Category("OAuth")]
	[System.ComponentModel.Description("Specifies the client secret that was assigned when the custom OAuth application was created. (Also known as the consumer secret ). This secret registers the custom application with the OAuth authorization server.")]
	[System.ComponentModel.DisplayName("OAuth Client Secret")]
	public string OAuthClientSecret
	{
		get
		{
			// Masked in neither the grid nor the composed text: this property carries no
			// PasswordPropertyText attribute.
			return (this.PropertyManagerInternal.LJ);
		}
		set
		{
			this.PropertyManagerInternal.LJ = value;
			this.SetValue("OAuth Client Secret", value);
		}
	}

	[System.ComponentModel.DisplayName("OAuth Expires In")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.DefaultValue("")]
	[System.ComponentModel.Description("Specifies the duration in seconds, of an OAuth Access Token's lifetime. The token can be reissued to keep access alive as long as the user keeps working.")]
	[System.ComponentModel.Category("OAuth")]
	public string OAuthExpiresIn
	{
		get
		{
			return (this.PropertyManagerInternal.LI);
		}
		set
		{
			this.PropertyManagerInternal.LI = value;
			this.SetValue("OAuth Expires In", value);
		}
	}

	[System.ComponentModel.Description("Specifies the grant type for the chosen OAuth flow.  This value should be the same as the grant_type that was set during OAuth custom application creation.")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.TypeConverterAttribute(typeof(ExchangeConnectionStringBuilderConverter))]
	[System.ComponentModel.DefaultValue("CODE")]
	[System.ComponentModel.DisplayName("OAuth Grant Type")]
	[System.ComponentModel.Category("OAuth")]
	[CandidateValue("CODE,CLIENT,PASSWORD")]
	public string OAuthGrantType
	{
		get
		{
			return (this.PropertyManagerInternal.Lm);
		}
		set
		{
			this.PropertyManagerInternal.Lm = value;
			this.SetValue("OAuth Grant Type", value);
		}
	}

	[System.ComponentModel.DisplayName("OAuth JWT Cert")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.DefaultValue("")]
	[System.ComponentModel.Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
	[System.ComponentModel.Description("The JWT Certificate store.")]
	[System.ComponentModel.Category("JWT OAuth")]
	public string OAuthJWTCert
	{
		get
		{
			// The multiline editor allows a certificate body to be pasted; whether the text is a
			// path or a blob is decided outside this class.
			return (this.PropertyManagerInternal.LQ);
		}
		set
		{
			this.PropertyManagerInternal.LQ = value;
			this.SetValue("OAuth JWT Cert", value);
		}
	}

	[System.ComponentModel.PasswordPropertyText(true)]
	[System.ComponentModel.DisplayName("OAuth JWT Cert Password")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.Category("JWT OAuth")]
	[System.ComponentModel.Description("The password for the OAuth JWT certificate used to access a certificate store that requires a password. If the certificate store does not require a password, leave this property blank.")]
	[System.ComponentModel.DefaultValue("")]
	public string OAuthJWTCertPassword
	{
		get
		{
			return (this.PropertyManagerInternal.Lc);
		}
		set
		{
			// Masked in property grids by PasswordPropertyText, but otherwise handled like every
			// other string setting.
			this.PropertyManagerInternal.Lc = value;
			this.SetValue("OAuth JWT Cert Password", value);
		}
	}

	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.Description("The subject of the OAuth JWT certificate used to locate a matching certificate in the store. Supports partial matches and the wildcard '*' to select the first certificate.")]
	[System.ComponentModel.Category("JWT OAuth")]
	[System.ComponentModel.DefaultValue("*")]
	[System.ComponentModel.DisplayName("OAuth JWT Cert Subject")]
	public string OAuthJWTCertSubject
	{
		get
		{
			return (this.PropertyManagerInternal.LD);
		}
		set
		{
			this.PropertyManagerInternal.LD = value;
			this.SetValue("OAuth JWT Cert Subject", value);
		}
	}

	[System.ComponentModel.TypeConverterAttribute(typeof(ExchangeConnectionStringBuilderConverter))]
	[System.ComponentModel.Description("The type of key store containing the JWT Certificate.")]
	[System.ComponentModel.DefaultValue("USER")]
	[System.ComponentModel.Category("JWT OAuth")]
	[CandidateValue("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB,BCFKSFILE,BCFKSBLOB")]
	[System.ComponentModel.DisplayName("OAuth JWT Cert Type")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	public string OAuthJWTCertType
	{
		get
		{
			return (this.PropertyManagerInternal.LF);
		}
		set
		{
			// The long candidate list is shown by the converter; no check against it happens here.
			this.PropertyManagerInternal.LF = value;
			this.SetValue("OAuth JWT Cert Type", value);
		}
	}

	[System.ComponentModel.DisplayName("OAuth Refresh Token")]
	[System.ComponentModel.Category("OAuth")]
	[System.ComponentModel.DefaultValue("")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.Description("Gets and refreshes the currently-active OAuth Access Token.")]
	public string OAuthRefreshToken
	{
		get
		{
			return (this.PropertyManagerInternal.Lv);
		}
		set
		{
			this.PropertyManagerInternal.Lv = value;
			this.SetValue("OAuth Refresh Token", value);
		}
	}

	[System.ComponentModel.Category("OAuth")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.DisplayName("OAuth Settings Location")]
	[System.ComponentModel.DefaultValue("registry://%DSN%")]
	[System.ComponentModel.Editor(typeof(FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
	[System.ComponentModel.Description("Specifies the location of the settings file where OAuth values are saved. Storing OAuth settings in a central location avoids the need for users to enter OAuth connection properties manually each time they log in. It also enables credentials to be shared across connections or processes.")]
	public string OAuthSettingsLocation
	{
		get
		{
			// The "%DSN%" placeholder in the default is not resolved in this class.
			return (this.PropertyManagerInternal.LK);
		}
		set
		{
			this.PropertyManagerInternal.LK = value;
			this.SetValue("OAuth Settings Location", value);
		}
	}

	[System.ComponentModel.DefaultValue("")]
	[System.ComponentModel.Category("OAuth")]
	[System.ComponentModel.DisplayName("OAuth Token Timestamp")]
	[System.ComponentModel.Description("Displays a Unix epoch timestamp in milliseconds that shows how long ago the current Access Token was created.")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	public string OAuthTokenTimestamp
	{
		get
		{
			return (this.PropertyManagerInternal.LH);
		}
		set
		{
			this.PropertyManagerInternal.LH = value;
			this.SetValue("OAuth Token Timestamp", value);
		}
	}

	[System.ComponentModel.Category("OAuth")]
	[System.ComponentModel.DefaultValue("")]
	[System.ComponentModel.Description("Specifies a verifier code returned from the OAuthAuthorizationURL . Used when authenticating to OAuth on a headless server, where a browser can't be launched. Requires both OAuthSettingsLocation and OAuthVerifier to be set.")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.DisplayName("OAuth Verifier")]
	public string OAuthVerifier
	{
		get
		{
			return (this.PropertyManagerInternal.Ls);
		}
		set
		{
			this.PropertyManagerInternal.Ls = value;
			this.SetValue("OAuth Verifier", value);
		}
	}

	[System.ComponentModel.Category("Authentication")]
	[System.ComponentModel.Description("The Office365 Environment to use when establishing a connection.")]
	[System.ComponentModel.DisplayName("Office365 Environment")]
	[CandidateValue("GLOBAL,CHINA,USGOVTGCC,USGOVTDOD")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.DefaultValue("GLOBAL")]
	[System.ComponentModel.TypeConverterAttribute(typeof(ExchangeConnectionStringBuilderConverter))]
	public string Office365Environment
	{
		get
		{
			return (this.PropertyManagerInternal.LX);
		}
		set
		{
			this.PropertyManagerInternal.LX = value;
			this.SetValue("Office365 Environment", value);
		}
	}

	[System.ComponentModel.DisplayName("Offline")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.Description("Get the data from the specified cache database instead of live Microsoft Exchange data.")]
	[System.ComponentModel.DefaultValue(false)]
	[System.ComponentModel.Category("Caching")]
	public bool Offline
	{
		get
		{
			return (this.PropertyManagerInternal.abg);
		}
		set
		{
			this.PropertyManagerInternal.abg = value;
			this.SetValue("Offline", value);
		}
	}

	[System.ComponentModel.DisplayName("Other")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.Description("Specifies additional hidden properties for specific use cases. These are not required for typical provider functionality. Use a semicolon-separated list to define multiple properties.")]
	[System.ComponentModel.Category("")]
	[System.ComponentModel.DefaultValue("")]
	public string Other
	{
		get
		{
			// Holds a semicolon-separated list as one string; its parts are not split out into
			// UndocumentedProperties or the store by this accessor.
			return (this.PropertyManagerInternal.LA);
		}
		set
		{
			this.PropertyManagerInternal.LA = value;
			this.SetValue("Other", value);
		}
	}

	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.DisplayName("Pagesize")]
	[System.ComponentModel.Category("")]
	[System.ComponentModel.DefaultValue(1000)]
	[System.ComponentModel.Description("Specifies the maximum number of results to return from Microsoft Exchange, per page. This setting overrides the default page size set by the datasource, which is optimized for most use cases.")]
	public int Pagesize
	{
		get
		{
			return (this.PropertyManagerInternal.M);
		}
		set
		{
			// No lower bound is enforced here, so 0 or a negative page size is stored as given.
			this.PropertyManagerInternal.M = value;
			this.SetValue("Pagesize", value);
		}
	}

	[MyBrowsable()]
	[System.ComponentModel.PasswordPropertyText(true)]
	[System.ComponentModel.DefaultValue("")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.DisplayName("Password")]
	[System.ComponentModel.Description("The password used to authenticate to the Exchange site.")]
	[System.ComponentModel.Category("Authentication")]
	public string Password
	{
		get
		{
			return (this.PropertyManagerInternal.LY);
		}
		set
		{
			this.PropertyManagerInternal.LY = value;
			// SetValue copies the plain password into UserInputProperties under the key
			// "password".
			this.SetValue("Password", value);
		}
	}

	/// <summary>
	/// The value set here does not change the object from PropertyManagerInternal. Only a
	/// ConnectionString assignment chooses the store, using GetPlatform, which reads the
	/// "EvdeFenApp" entry rather than this property.
	/// </summary>
	[System.ComponentModel.Category("Authentication")]
	[System.ComponentModel.DefaultValue("Exchange_Online")]
	[System.ComponentModel.DisplayName("Platform")]
	[System.ComponentModel.Description("The Platform associated with the Exchange server.")]
	[CandidateValue("Exchange2007,Exchange2007_SP1,Exchange2010,Exchange2010_SP1,Exchange2010_SP2,Exchange2013,Exchange2013_SP1,Exchange_Online")]
	[System.ComponentModel.TypeConverterAttribute(typeof(ExchangeConnectionStringBuilderConverter))]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	public string Platform
	{
		get
		{
			return (this.PropertyManagerInternal.LG);
		}
		set
		{
			// Only the LG field changes; the store object built by the ConnectionString setter
			// stays the same.
			this.PropertyManagerInternal.LG = value;
			this.SetValue("Platform", value);
		}
	}

	[System.ComponentModel.TypeConverterAttribute(typeof(ExchangeConnectionStringBuilderConverter))]
	[CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
	[System.ComponentModel.DefaultValue("BASIC")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.Description("Specifies the authentication method the provider uses when authenticating to the proxy server specified in the ProxyServer connection property.")]
	[System.ComponentModel.Category("Proxy")]
	[System.ComponentModel.DisplayName("Proxy Auth Scheme")]
	public string ProxyAuthScheme
	{
		get
		{
			return (this.PropertyManagerInternal.Lu);
		}
		set
		{
			this.PropertyManagerInternal.Lu = value;
			this.SetValue("Proxy Auth Scheme", value);
		}
	}

	[System.ComponentModel.Category("Proxy")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.DisplayName("Proxy Auto Detect")]
	[System.ComponentModel.Description("Specifies whether the provider checks your system proxy settings for existing proxy server configurations, rather than using a manually specified proxy server.")]
	[System.ComponentModel.DefaultValue(true)]
	public bool ProxyAutoDetect
	{
		get
		{
			return (this.PropertyManagerInternal.abh);
		}
		set
		{
			// Defaults to true in designers; SetValue mirrors false as "False".
			this.PropertyManagerInternal.abh = value;
			this.SetValue("Proxy Auto Detect", value);
		}
	}

	[System.ComponentModel.DisplayName("Proxy Exceptions")]
	[System.ComponentModel.Description("A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the proxy server set in the ProxyServer connection property.")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.Category("Proxy")]
	[System.ComponentModel.DefaultValue("")]
	public string ProxyExceptions
	{
		get
		{
			return (this.PropertyManagerInternal.LZ);
		}
		set
		{
			this.PropertyManagerInternal.LZ = value;
			this.SetValue("Proxy Exceptions", value);
		}
	}

	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.PasswordPropertyText(true)]
	[System.ComponentModel.Description("The password associated with the user specified in the ProxyUser connection property.")]
	[System.ComponentModel.DefaultValue("")]
	[System.ComponentModel.Category("Proxy")]
	[System.ComponentModel.DisplayName("Proxy Password")]
	public string ProxyPassword
	{
		get
		{
			return (this.PropertyManagerInternal.Pt);
		}
		set
		{
			this.PropertyManagerInternal.Pt = value;
			this.SetValue("Proxy Password", value);
		}
	}

	[System.ComponentModel.Category("Proxy")]
	[System.ComponentModel.DefaultValue(80)]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.DisplayName("Proxy Port")]
	[System.ComponentModel.Description("The TCP port on your specified proxy server (set in the ProxyServer connection property) that has been reserved for routing HTTP traffic to and from the client.")]
	public int ProxyPort
	{
		get
		{
			return (this.PropertyManagerInternal.abi);
		}
		set
		{
			// Stored as an int with no range check; the designer default of 80 is not applied by
			// this setter.
			this.PropertyManagerInternal.abi = value;
			this.SetValue("Proxy Port", value);
		}
	}

	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.DefaultValue("")]
	[System.ComponentModel.Category("Proxy")]
	[System.ComponentModel.Description("The hostname or IP address of the proxy server that you want to route HTTP traffic through.")]
	[System.ComponentModel.DisplayName("Proxy Server")]
	public string ProxyServer
	{
		get
		{
			return (this.PropertyManagerInternal.PL);
		}
		set
		{
			this.PropertyManagerInternal.PL = value;
			this.SetValue("Proxy Server", value);
		}
	}

	[System.ComponentModel.Description("The SSL type to use when connecting to the proxy server specified in the ProxyServer connection property.")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.TypeConverterAttribute(typeof(ExchangeConnectionStringBuilderConverter))]
	[System.ComponentModel.Category("Proxy")]
	[CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
	[System.ComponentModel.DefaultValue("AUTO")]
	[System.ComponentModel.DisplayName("Proxy SSL Type")]
	public string ProxySSLType
	{
		get
		{
			return (this.PropertyManagerInternal.PP);
		}
		set
		{
			this.PropertyManagerInternal.PP = value;
			this.SetValue("Proxy SSL Type", value);
		}
	}

	[System.ComponentModel.DisplayName("Proxy User")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.Category("Proxy")]
	[System.ComponentModel.DefaultValue("")]
	[System.ComponentModel.Description("The username of a user account registered with the proxy server specified in the ProxyServer connection property.")]
	public string ProxyUser
	{
		get
		{
			return (this.PropertyManagerInternal.PW);
		}
		set
		{
			this.PropertyManagerInternal.PW = value;
			this.SetValue("Proxy User", value);
		}
	}

	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.DefaultValue("")]
	[System.ComponentModel.Category("")]
	[System.ComponentModel.DisplayName("Pseudo Columns")]
	[System.ComponentModel.Description("Specifies the pseudocolumns to expose as table columns. Use the format 'TableName=ColumnName;TableName=ColumnName'. The default is an empty string, which disables this property.")]
	public string PseudoColumns
	{
		get
		{
			// The "TableName=ColumnName;..." text stays a single string; no parsing happens here.
			return (this.PropertyManagerInternal.PR);
		}
		set
		{
			this.PropertyManagerInternal.PR = value;
			this.SetValue("Pseudo Columns", value);
		}
	}

	[System.ComponentModel.Description("Toggles read-only access to Microsoft Exchange from the provider.")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.DefaultValue(false)]
	[System.ComponentModel.DisplayName("Readonly")]
	[System.ComponentModel.Category("")]
	public bool Readonly
	{
		get
		{
			return (this.PropertyManagerInternal.abj);
		}
		set
		{
			this.PropertyManagerInternal.abj = value;
			this.SetValue("Readonly", value);
		}
	}

	[System.ComponentModel.DisplayName("RTK")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.DefaultValue("")]
	[System.ComponentModel.Description("Specifies the runtime key for licensing the provider. If unset or invalid, the provider defaults to the standard licensing method. Use this property only in environments where the standard licensing method is unsupported or requires a runtime key.")]
	[System.ComponentModel.Category("")]
	public string RTK
	{
		get
		{
			return (this.PropertyManagerInternal.Pe);
		}
		set
		{
			// The runtime key goes to the store and both mirrors as given; an invalid value is not
			// rejected in this class.
			this.PropertyManagerInternal.Pe = value;
			this.SetValue("RTK", value);
		}
	}

	[System.ComponentModel.Description("Specify the Microsoft Exchange schema.")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[CandidateValue("EWS,MSGraph")]
	[System.ComponentModel.TypeConverterAttribute(typeof(ExchangeConnectionStringBuilderConverter))]
	[MyBrowsable()]
	[System.ComponentModel.DefaultValue("EWS")]
	[System.ComponentModel.DisplayName("Schema")]
	[System.ComponentModel.Category("Authentication")]
	public string Schema
	{
		get
		{
			// Candidate values are limited to two entries in designers only; the getter returns
			// whatever the store field holds.
			return (this.PropertyManagerInternal.PO);
		}
		set
		{
			this.PropertyManagerInternal.PO = value;
			this.SetValue("Schema", value);
		}
	}

	[System.ComponentModel.DisplayName("Server")]
	[System.ComponentModel.DefaultValue("")]
	[System.ComponentModel.Category("Authentication")]
	[System.ComponentModel.Description("The address of the Exchange server to which you are connecting.")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	public string Server
	{
		get
		{
			return (this.PropertyManagerInternal.Pn);
		}
		set
		{
			this.PropertyManagerInternal.Pn = value;
			this.SetValue("Server", value);
		}
	}

	[System.ComponentModel.DefaultValue("")]
	[System.ComponentModel.Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
	[System.ComponentModel.DisplayName("SSL Server Cert")]
	[System.ComponentModel.Description("Specifies the certificate to be accepted from the server when connecting using TLS/SSL.")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.Category("SSL")]
	public string SSLServerCert
	{
		get
		{
			// The certificate text is passed through unchanged, including any line breaks from the
			// multiline editor.
			return (this.PropertyManagerInternal.Pb);
		}
		set
		{
			this.PropertyManagerInternal.Pb = value;
			this.SetValue("SSL Server Cert", value);
		}
	}

	[System.ComponentModel.DefaultValue("")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.DisplayName("Tables")]
	[System.ComponentModel.Description("Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC .")]
	[System.ComponentModel.Category("Schema")]
	public string Tables
	{
		get
		{
			return (this.PropertyManagerInternal.PJ);
		}
		set
		{
			this.PropertyManagerInternal.PJ = value;
			this.SetValue("Tables", value);
		}
	}

	[System.ComponentModel.DisplayName("Timeout")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.Category("")]
	[System.ComponentModel.Description("Specifies the maximum time, in seconds, that the provider waits for a server response before throwing a timeout error. The default is 60 seconds. Set to 0 to disable the timeout.")]
	[System.ComponentModel.DefaultValue(60)]
	public int Timeout
	{
		get
		{
			return (this.PropertyManagerInternal.h);
		}
		set
		{
			// 0 is accepted like any other int here; what it means is decided outside this class.
			this.PropertyManagerInternal.h = value;
			this.SetValue("Timeout", value);
		}
	}

	[System.ComponentModel.Description("This property reports all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
	[System.ComponentModel.Category("")]
	[System.ComponentModel.DefaultValue(false)]
	[System.ComponentModel.DisplayName("Upper Case Identifiers")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	public bool UpperCaseIdentifiers
	{
		get
		{
			return (this.PropertyManagerInternal.abk);
		}
		set
		{
			this.PropertyManagerInternal.abk = value;
			this.SetValue("Upper Case Identifiers", value);
		}
	}

	[System.ComponentModel.DefaultValue(false)]
	[System.ComponentModel.Description("A boolean indicating whether to use either the in-place archive or the default mailbox.")]
	[System.ComponentModel.Category("")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.DisplayName("Use Inplace Archive")]
	public bool UseInplaceArchive
	{
		get
		{
			return (this.PropertyManagerInternal.abl);
		}
		set
		{
			this.PropertyManagerInternal.abl = value;
			this.SetValue("Use Inplace Archive", value);
		}
	}

	[System.ComponentModel.Category("Authentication")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.Description("The user who is authenticating to the Exchange site.")]
	[MyBrowsable()]
	[System.ComponentModel.DefaultValue("")]
	[System.ComponentModel.DisplayName("User")]
	public string User
	{
		get
		{
			// The user name is mirrored under "user" in UserInputProperties and "User" in the base
			// dictionary.
			return (this.PropertyManagerInternal.PI);
		}
		set
		{
			this.PropertyManagerInternal.PI = value;
			this.SetValue("User", value);
		}
	}

	[System.ComponentModel.Description("Specifies a filepath to a JSON configuration file defining custom views. The provider automatically detects and uses the views specified in this file.")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.DisplayName("User Defined Views")]
	[System.ComponentModel.Category("")]
	[System.ComponentModel.DefaultValue("")]
	public string UserDefinedViews
	{
		get
		{
			return (this.PropertyManagerInternal.Pm);
		}
		set
		{
			this.PropertyManagerInternal.Pm = value;
			this.SetValue("User Defined Views", value);
		}
	}

	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.DefaultValue("")]
	[System.ComponentModel.DisplayName("User Id")]
	[System.ComponentModel.Category("OAuth")]
	[System.ComponentModel.Description("Specify this UserId in order to access Outlook resources for a specific user. Required when OAuthGrantType is set to 'CLIENT'.")]
	public string UserId
	{
		get
		{
			return (this.PropertyManagerInternal.PQ);
		}
		set
		{
			this.PropertyManagerInternal.PQ = value;
			this.SetValue("User Id", value);
		}
	}

	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.Description("Specifies the verbosity level of the log file, which controls the amount of detail logged. Supported values range from 1 to 5.")]
	[System.ComponentModel.Category("Logging")]
	[System.ComponentModel.DefaultValue("1")]
	[System.ComponentModel.DisplayName("Verbosity")]
	public string Verbosity
	{
		get
		{
			// Typed as string, so a verbosity outside 1 to 5 is still stored; no range check
			// happens in this class.
			return (this.PropertyManagerInternal.Pc);
		}
		set
		{
			this.PropertyManagerInternal.Pc = value;
			this.SetValue("Verbosity", value);
		}
	}

	[System.ComponentModel.Description("Optional setting that restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC .")]
	[System.ComponentModel.Category("Schema")]
	[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
	[System.ComponentModel.DisplayName("Views")]
	[System.ComponentModel.DefaultValue("")]
	public string Views
	{
		get
		{
			return (this.PropertyManagerInternal.PD);
		}
		set
		{
			// As with the other setters, the store field is written before SetValue so that the
			// getter and the mirrors agree.
			this.PropertyManagerInternal.PD = value;
			this.SetValue("Views", value);
		}
	}
	#endregion
	/// <summary>
	/// String-keyed access reads from the store and UndocumentedProperties, not from the base
	/// dictionary, so results match the typed properties rather than the last text parsed.
	/// </summary>
	public override object this[string key]
	{
		get
		{
			// Any spelling that normalizes to a known key works, so this["Max Rows"] and
			// this["maxrows"] read the same value.
			object value = null;
			if (TryGetValue(key, out value))
			{
				// A listed undocumented name or a "_persist_" key returns null here when nothing
				// was stored, rather than throwing.
				return (value);
			}
			// The message quotes the key exactly as the caller wrote it, before normalization.
			throw InvalidKeyword(key);
		}
		set
		{
			// A false result from TrySetValue covers two cases. The key may be unknown, or the
			// resolved name may be empty.
			if (!TrySetValue(key, value))
			{
				throw InvalidKeyword(key);
			}
		}
	}

	/// <summary>
	/// The base dictionary is cleared here, as are the typed store through P() and the two lazily
	/// created collections. The Keys cache is also kept.
	/// </summary>
	public override void Clear()
	{
		base.Clear();
		// Reading PropertyManagerInternal creates a store with a null platform if none exists yet;
		// an existing store is reset in place, so the platform picked by the last ConnectionString
		// assignment survives Clear.
		this.PropertyManagerInternal.P();
		// Setting the field to null makes the lazy getter build an empty dictionary on next use,
		// dropping every undocumented and "_persist_" value.
		_undocumentedProperties = null;
		_userInputProperties = null;
	}

	public override System.Collections.ICollection Keys
	{
		get
		{
			if ((_validKeyWords == null))
			{
				// v() supplies the keyword list from whichever store is current on this first
				// read.
				System.Collections.Generic.List<string> validKeyWordsList = this.PropertyManagerInternal.v();
				// ToArray copies the list, so later changes to the list returned by v() do not
				// show in the cached collection, which is also read-only to callers.
				_validKeyWords = new System.Collections.ObjectModel.ReadOnlyCollection<string>(validKeyWordsList.ToArray());
			}
			return (_validKeyWords);
		}
	}

	/// <summary>
	/// A hidden key is dropped from UndocumentedProperties first and gives true. For any other key:
	/// Because &amp;&amp; short-circuits, T(key) runs only when the base dictionary held the key.
	/// The result is true only when both removals succeed.
	/// </summary>
	public override bool Remove(string key)
	{
		// The key is normalized first, so Remove("Char Set") looks up "charset"; Dictionary.Remove
		// returns false when the key is absent, which moves on to the typed path.
		if (UndocumentedProperties.Remove(regex.Replace(key, string.Empty).ToLowerInvariant()))
		{
			return true;
		}
		// a() maps the normalized key to the name TrySetValue would have used as the
		// base-dictionary key.
		string displayName = PropertyManagerInternal.a(regex.Replace(key, string.Empty).ToLowerInvariant());
		// An empty or null result from a() leaves the caller's key unchanged for the base removal.
		key = string.IsNullOrEmpty(displayName) ? key : displayName;
		if (base.Remove(key) && PropertyManagerInternal.T(key))
		{
			return (true);
		}
		// False can mean the key was never in the base dictionary, or that T(key) returned false
		// after base.Remove had already taken the entry out. UserInputProperties is not touched in
		// either case.
		return (false);
	}

	public override bool ContainsKey(string keyword)
	{
		// The keyword goes to I() as given, without the whitespace and case normalization used
		// elsewhere. Values held only in UndocumentedProperties do not make this return true by
		// themselves.
		if ((this.PropertyManagerInternal.I(keyword) == true))
		{
			return (true);
		}
		// Falls back to the base dictionary, which holds the display names written by SetValue.
		return (base.ContainsKey(keyword));
	}

	/// <summary>
	/// Reads the value of the "EvdeFenApp" entry and falls back to "odbc". For example,
	/// "EvdeFenApp=abc;User=x" finds the name at index 0 and ';' at 15, cuts out
	/// "EvdeFenApp=abc", finds '=' at 11 and returns "abc".
	/// </summary>
	private static string GetPlatform(string connString)
	{
		// Returned when the entry is missing or malformed; the ConnectionString setter then builds
		// the store for "odbc".
		string platformStr = "odbc";
		// IndexOf(string) is case-sensitive and only the first occurrence is examined, so
		// "EvdeFenAppX=1;EvdeFenApp=abc" finds index 0, sees 'X' after the name and returns
		// "odbc"; "evdefenapp=abc" is not found at all.
		int index = connString.IndexOf("EvdeFenApp");
		int appNameLength = "EvdeFenApp".Length;
		// The character after the name must exist and be a space or '='. A string ending in the
		// bare name, such as "x;EvdeFenApp", fails the length check because index 2 plus 10 equals
		// the length 12.
		if (((index > -1) && (((index + appNameLength) < connString.Length) && ((connString[(index + appNameLength)] == ' ') || (connString[(index + appNameLength)] == '=')))))
		{
			// The search for ';' starts at the name, so only this entry is cut out; without a
			// later ';' the entry runs to the end of the text.
			int values = connString.IndexOf(";", index);
			string value = string.Empty;
			if ((values > -1))
			{
				value = connString.Substring(index, (values - index));
			}
			else
			{
				value = connString.Substring(index);
			}
			// The first '=' in the cut-out entry separates name from value. The value is not
			// trimmed, so "EvdeFenApp=abc ;x" yields "abc " with its trailing space.
			int end = value.IndexOf("=");
			// An entry with no '=' or with nothing after it keeps "odbc". With a space before '=',
			// as in "EvdeFenApp = abc", the result keeps the leading space and is " abc".
			if (((end > -1) && ((end + 1) < value.Length)))
			{
				// Everything after the first '=' is kept, including any further '=' characters or
				// quotes, so "EvdeFenApp='abc'" yields "'abc'".
				platformStr = value.Substring((end + 1));
			}
		}
		return (platformStr);
	}

	private System.Exception InvalidKeyword(string keyword)
	{
		// Builds the exception without throwing it; callers write throw InvalidKeyword(key)
		// themselves.
		return (new System.ArgumentException(App.Items.MessageFormatter.n("Keyword not supported: \'{0}\'", new object[] {keyword})));
	}

	private void SetValue(string key, object value)
	{
		// The key is used exactly as given, so typed setters store under their display name.
		// Convert.ToString is called without a culture, so the current culture applies, unlike the
		// invariant formatting in the ConnectionString getter; null is kept as null instead of
		// becoming an empty string.
		base[key] = ((value == null) ? null : System.Convert.ToString(value));
		// For example, "Cache Tolerance" becomes "cachetolerance".
		var normalKey = ExchangeConnectionStringBuilder.regex.Replace(key, string.Empty).ToLowerInvariant();
		// The unconverted value is recorded, so UserInputProperties sees an int or bool where the
		// base dictionary holds a string. SetValue never writes the store; callers do that before
		// calling it.
		this.UserInputProperties.F(normalKey, value);
	}

	public override bool TryGetValue(string key, out object value)
	{
		// Normalization happens once here, so "Proxy Port", "PROXYPORT" and "proxyport" are the
		// same lookup.
		key = ExchangeConnectionStringBuilder.regex.Replace(key, string.Empty).ToLowerInvariant();
		value = null;
		// The typed store answers first and its out value is returned as is; undocumented names
		// are reached only when J() declines the key.
		if (PropertyManagerInternal.J(key, out value))
		{
			return (true);
		}
		// A listed name counts as a valid keyword even with no value stored. The method then
		// returns true with null, which the indexer passes back instead of throwing.
		if (this.ProviderUndocumentedPropertyList.Contains(key))
		{
			if (this.UndocumentedProperties.ContainsKey(key))
			{
				value = this.UndocumentedProperties[key];
			}
			else
			{
				value = null;
			}
			return (true);
		}
		// A "_persist_" key is accepted on read.
		if (key.StartsWith("_persist_"))
		{
			// The prefix is tested on the normalized key, so "_PERSIST_ A" is looked up as
			// "_persist_a".
			value = this.UndocumentedProperties.ContainsKey(key) ? this.UndocumentedProperties[key] : null;
			return (true);
		}
		// value is still null here; the indexer turns this false into the keyword exception.
		return (false);
	}

	/// <summary>
	/// Uses the default case-sensitive comparer. Lookups here work because every path in this class
	/// lowercases the key and strips its whitespace before using the dictionary.
	/// </summary>
	internal System.Collections.Generic.Dictionary<string, string> UndocumentedProperties
	{
		get
		{
			if ((_undocumentedProperties == null))
			{
				_undocumentedProperties = new System.Collections.Generic.Dictionary<string, string>();
			}
			return (_undocumentedProperties);
		}
	}

	internal belmelia.QOF UserInputProperties
	{
		get
		{
			// A fresh QOF is created after construction or after Clear has dropped the old one, so
			// values recorded earlier are not carried over.
			if ((_userInputProperties == null))
			{
				_userInputProperties = new belmelia.QOF();
			}
			return (_userInputProperties);
		}
	}

	/// <summary>
	/// Contains on this list is a linear, case-sensitive search, which matches only because callers
	/// pass normalized keys.
	/// </summary>
	private System.Collections.Generic.List<string> ProviderUndocumentedPropertyList
	{
		get
		{
			if ((_providerUndocumentedPropertyList == null))
			{
				_providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
			}
			return (_providerUndocumentedPropertyList);
		}
	}

	private static System.Collections.Generic.List<string> GetDefaultUndocumentedPropertyList()
	{
		// Each call builds a new list. Entries must stay lowercase and free of whitespace, the
		// form the normalization produces, or Contains will never match them;
		// "serialization.format" keeps its dot because only whitespace is stripped.
		return (new System.Collections.Generic.List<string>(new string[] {"allownormalizebitasbool", "allowreadonlycolumnsinupdate", "appendzerosuffixtodecimal", "booleanasbit", "booleancolumnsize", "cachecommandtimeout", "cachedbhaspoolingenabled", "cacheoptions", "cacheschema", "cachestatusconnection", "cachestatusprovider", "cachetransactionsize", "charset", "checkpromptmode", "class", "clientculture", "connecttimeout", "contentbidiformatstr", "convertdatetimetogmt", "culture", "customizeddefaultcatalogname", "customizeddefaultschemaname", "customizedlog", "database", "datestringformat", "datetimestringformat", "dbtable", "defaultbinarysize", "defaultcolumnsize", "defaultdecimalprecision", "defaultdecimalscale", "defaultlongvarcharcolumnsize", "defaulttimestampscale", "disabletelemetry", "driver", "driverconfigonly", "emptydatevalue", "enabledscripttypes", "enableexecspschemaonlyquery", "enableloosecriteriaevaluation", "enablemultipesyncs", "enablepowerbicriteriamodifier", "encalgo", "enciv", "enckey", "enckeylen", "excludeembeddedschemas", "executestoredprocforschema", "fetchsize", "hideconnectionstringinlog", "hidecustomerdatainexceptions", "hideproperties", "identifierquotestring", "ignoretypeerrors", "ignoretypes", "includesynonyms", "invariantdecimalstring", "jar", "javatruststorepassword", "javatruststorepath", "javatruststoreprovider", "javatruststoretype", "jdbcdriverclassname", "jdbcurl", "logprefix", "maxbinarysize", "maxkeycolumnsize", "maxprecision", "maxthreads", "metadatabidiformatstr", "metadatasources", "minimumdatetime", "oauthencryptkey", "oauthrefreshcontext", "odadriverclass", "odajndiname", "odapassword", "odapropertyconfigid", "odaurl", "odauser", "oemkey", "pli", "preferreddateformats", "preferredtimeformats", "preloaddatalocation", "prompt", "providerpermissions", "pwd", "query", "querycache", "remarksreporting", "replaceinvaliddateswithnull", "replaceinvalidtypeswithnull", "replaceinvalidvalueswithnull", "replicateignoredeletederrors", "replicateinterval", "replicatestartdate", "reportmetadataexceptions", "returncatalog", "returnschema", "returnviewsastables", "schemacacheduration", "scope", "selectmethod", "serialization.format", "setbigstringtryclob", "sqldbmsname", "sslcert", "supportaccesslinkedmode", "supportenhancedsql", "supportnativedatatype", "supportscatalogsintabledefinitions", "supportsschemasintabledefinitions", "tenant", "testpooledconnection", "throwskeynotfound", "timestringformat", "tokenstorecontext", "transactionasbatch", "uid", "url", "usecacheinaccesslinkedmode", "usecolumnlabelascolumnname", "useinternalsecurityapi", "useplatformsslvalidator", "useragent", "username", "userviewsschemaname", "validatestoredprocedureparameters", "webservertimeout"}));
	}

	/// <summary>
	/// The typed store is tried first. Only keys it rejects fall through to the undocumented list
	/// and the "_persist_" prefix, as in TryGetValue, and anything else fails.
	/// </summary>
	private bool TrySetValue(string key, object value)
	{
		// The same normalization as TryGetValue, so reads and writes agree on the key.
		key = ExchangeConnectionStringBuilder.regex.Replace(key, string.Empty).ToLowerInvariant();
		// The key and value go to the store's T first; a true result means the store accepted the
		// key, and nothing is written to UndocumentedProperties.
		if (PropertyManagerInternal.T(key, value))
		{
			// a() yields the name used as the base-dictionary key, so SetValue mirrors the value
			// under the same name a typed setter would use.
			string normalKey = PropertyManagerInternal.a(key);
			if (string.IsNullOrEmpty(normalKey))
			{
				// An empty name fails the whole call and makes the indexer throw, even though T
				// already received the value.
				return (false);
			}
			this.SetValue(normalKey, value);
			return (true);
		}
		// The fallback for keys the store rejects accepts only listed names and "_persist_" keys,
		// as TryGetValue does on read.
		if (this.ProviderUndocumentedPropertyList.Contains(key) || key.StartsWith("_persist_"))
		{
			if (this.UndocumentedProperties.ContainsKey(key))
			{
				// An existing entry is overwritten, so a key appears at most once.
				// Convert.ToString turns null into an empty string here, unlike SetValue, which
				// keeps null.
				this.UndocumentedProperties[key] = System.Convert.ToString(value);
			}
			else
			{
				// New keys are added in string form; these values are not mirrored into the base
				// dictionary or UserInputProperties.
				this.UndocumentedProperties.Add(key, System.Convert.ToString(value));
			}
			return (true);
		}
		// Nothing is stored anywhere for an unknown key; the indexer setter turns this false into
		// the keyword exception.
		return (false);
	}
}
}
