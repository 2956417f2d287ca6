using System;
using System.Collections.Generic;

using ConnectionProperties;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing.Design;
using System.Reflection.Emit;
using System.Security.Cryptography;
using System.IO;
using System.Linq;

using System.Data.Odbc;
using System.Data.Common;
using System.Runtime.InteropServices;

namespace ZenraRa {
  /// <summary>
  /// The sorter fixes the grid order, and HostURL is the property the grid selects first.
  /// </summary>
  [
  System.ComponentModel.TypeConverter(typeof(ZenraRa.OracleSalesCloudConnectionStringBuilderPropertySorter))
  , System.ComponentModel.DefaultProperty("HostURL")
  ]
  public class OracleSalesCloudConnectionStringBuilder : DbConnectionStringBuilder {
    /// <summary>
    /// Matches any run of whitespace. Lookups strip it so display names and keywords meet on one
    /// key, for example "Cache Location" becomes "cachelocation".
    /// </summary>
    private static System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"\s+");
    
    /// <summary>
    /// Created lazily with no platform by PropertyManagerInternal, and replaced by the
    /// ConnectionString setter with one built for the platform named in that string.
    /// </summary>
    private ProviderSettingsBase _platPropertyManager = null;

    /// <summary>
    /// Pass-through values keyed by lower-case names with no whitespace, stored as strings; created
    /// on first use.
    /// </summary>
    private Dictionary<string, string> _undocumentedProperties = null;

    /// <summary>
    /// Records each typed assignment under its normalized key; created on first use.
    /// </summary>
    private PropertyMap _userInputProperties = null;

    /// <summary>
    /// Filled on first use from GetDefaultUndocumentedPropertyList.
    /// </summary>
    List<string> _providerUndocumentedPropertyList = null;

    /// <summary>
    /// Filled on the first read of Keys and kept for the builder's lifetime.
    /// </summary>
    private ReadOnlyCollection<string> _validKeyWords = null;
    private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;

    /// <summary>
    /// An empty string takes the setter's plain branch, so no platform-specific manager exists
    /// until a property is touched.
    /// </summary>
    public OracleSalesCloudConnectionStringBuilder() : this("") {
    }
    public OracleSalesCloudConnectionStringBuilder(string connString) {
      
       
        // Runs the new ConnectionString setter below, not the base one, because a constructor call
        // binds to this class's member.
        this.ConnectionString = connString;
      
    }

    [System.ComponentModel.Browsable(false)]
    internal ProviderSettingsBase PropertyManagerInternal {
      get {
        // Lazy creation with a null platform, so reading or setting a property before any
        // connection string still has a manager to work with.
        if (_platPropertyManager == null) {
          _platPropertyManager = ProviderSettingsBase.Create(null);
        }
        return _platPropertyManager;
      }
    }

    

    /// <summary>
    /// Hides the base ConnectionString with new. Code holding a DbConnectionStringBuilder reference
    /// reaches the base property and bypasses both the getter and the setter here.
    /// </summary>
    public new string ConnectionString {
      get {
          XmlDataProvider.ConnectionStringComposer connectionStringBuilder = new XmlDataProvider.ConnectionStringComposer();
            // Walks the manager's setting names. Each is lower-cased invariantly, and TryGetValue
            // also strips whitespace before looking it up.
            foreach (string propertyName in Keys) {
             string lowerPropertyName = propertyName.ToLowerInvariant(); 
              object propertyValue;
              // A key is written only when ShouldSerialize accepts it and a value is found. Keys
              // the manager does not know are dropped here.
              if (ShouldSerialize(lowerPropertyName) && TryGetValue(lowerPropertyName, out propertyValue)) {
                // Invariant culture keeps numbers and booleans in one format whatever the
                // machine's culture; for example, true is written as "True". A null value is
                // passed on as null.
                connectionStringBuilder.Append(lowerPropertyName, this[lowerPropertyName] == null ? null : Convert.ToString(this[lowerPropertyName], System.Globalization.CultureInfo.InvariantCulture));
              }
            }
          // Pass-through keys go after the documented ones, in list order, and only if one was
          // assigned. Unassigned keys never appear.
          foreach (string propertyName in ProviderUndocumentedPropertyList)
          {
              string key = propertyName.ToLowerInvariant(); ;
              if (UndocumentedProperties.ContainsKey(key)) {
                 connectionStringBuilder.Append(key, UndocumentedProperties[key]);
              }
          }
            // The writer decides quoting and separators for the final string.
            return connectionStringBuilder.GetConnectionString();
      }
      set {
        // Null or empty goes straight to the base and leaves the current manager, including one
        // created lazily earlier, in place.
        if (string.IsNullOrEmpty(value)) {
          base.ConnectionString = value;
        } else {
        // The manager is rebuilt from the platform named in the string before parsing, so the new
        // settings are tied to that platform.
        _platPropertyManager = ProviderSettingsBase.Create(GetPlatform(value));
        XmlDataProvider.ConnectionStringReader connectionStringReader = new XmlDataProvider.ConnectionStringReader(value);
        XmlDataProvider.ConnectionStringComposer connectionStringBuilder = new XmlDataProvider.ConnectionStringComposer();
        // Each parsed keyword and token pair is copied unchanged into the writer, which produces a
        // normalized string.
        for (XmlDataProvider.ConnectionStringPair tokenizer; (tokenizer = connectionStringReader.GetNextPair()) != null; ) {
        connectionStringBuilder.Append(tokenizer.Left, tokenizer.Right);
        }
        // Only the base dictionary receives the parsed pairs; this step does not set the typed
        // properties or the manager's values.
        base.ConnectionString = connectionStringBuilder.GetConnectionString();
        }
      }
    }
  /// <summary>
/// Specifies whether the content of tables targeted by SELECT queries is automatically cached to the specified cache database.
/// </summary>
/// <category>Caching</category>
  [System.ComponentModel.Category("Caching")]

    
  /// <summary>
/// Specifies whether the content of tables targeted by SELECT queries is automatically cached to the specified cache database.
/// </summary>
  [System.ComponentModel.Description(@"Specifies whether the content of tables targeted by SELECT queries is automatically cached to the specified cache database.")]

    
  /// <summary>
/// Specifies whether the content of tables targeted by SELECT queries is automatically cached to the specified cache database.
/// </summary>
  [System.ComponentModel.RefreshProperties(RefreshProperties.All)]

    
  /// <summary>
/// Specifies whether the content of tables targeted by SELECT queries is automatically cached to the specified cache database.
/// </summary>
  [System.ComponentModel.DisplayName("Auto Cache")]

    
  /// <summary>
/// Specifies whether the content of tables targeted by SELECT queries is automatically cached to the specified cache database.
/// </summary>
  [System.ComponentModel.DefaultValue(false)]

    /// <summary>
    /// Specifies whether the content of tables targeted by SELECT queries is automatically cached to the specified cache database.
    /// </summary>
    public bool AutoCache {
      // Read from the manager's UseSsl member; the builder keeps no field of its own for this
      // value.
      get {
        return PropertyManagerInternal.UseSsl;
      }
      set {
        // The manager is written first. SetValue then records the value under the display key
        // "Auto Cache" in the base dictionary and in UserInputProperties.
        PropertyManagerInternal.UseSsl = value;
        SetValue("Auto Cache", value);
      }
    }
  /// <summary>
/// Specifies the maximum number of rows included in each batch operation. Set to 0 to submit the entire batch as a single request.
/// </summary>
  [System.ComponentModel.Category("")]

    
  /// <summary>
/// Specifies the maximum number of rows included in each batch operation. Set to 0 to submit the entire batch as a single request.
/// </summary>
  [System.ComponentModel.Description(@"Specifies the maximum number of rows included in each batch operation. Set to 0 to submit the entire batch as a single request.")]

    
  /// <summary>
/// Specifies the maximum number of rows included in each batch operation. Set to 0 to submit the entire batch as a single request.
/// </summary>
  [System.ComponentModel.RefreshProperties(RefreshProperties.All)]

    
  /// <summary>
/// Specifies the maximum number of rows included in each batch operation. Set to 0 to submit the entire batch as a single request.
/// </summary>
  [System.ComponentModel.DisplayName("Batch Size")]

    
  /// <summary>
/// Specifies the maximum number of rows included in each batch operation. Set to 0 to submit the entire batch as a single request.
/// </summary>
  [System.ComponentModel.DefaultValue(0)]

    /// <summary>
    /// Specifies the maximum number of rows included in each batch operation. Set to 0 to submit the entire batch as a single request.
    /// </summary>
    public int BatchSize {
      get {
        // Read from the manager's Port member.
        return PropertyManagerInternal.Port;
      }
      set {
        // Manager first, then SetValue records it under "Batch Size". Per its description, 0 sends
        // the whole batch in one request.
        PropertyManagerInternal.Port = value;
        SetValue("Batch Size", value);
      }
    }
  /// <summary>
/// Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .
/// </summary>
/// <category>Schema</category>
  [System.ComponentModel.Category("Schema")]

    
  /// <summary>
/// Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .
/// </summary>
  [System.ComponentModel.Description(@"Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .")]

    
  /// <summary>
/// Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .
/// </summary>
  [System.ComponentModel.RefreshProperties(RefreshProperties.All)]

    
  /// <summary>
/// Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .
/// </summary>
  [System.ComponentModel.DisplayName("Browsable Schemas")]

    
  /// <summary>
/// Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .
/// </summary>
  [System.ComponentModel.DefaultValue("")]

    /// <summary>
    /// Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .
    /// </summary>
    public string BrowsableSchemas {
      get {
        // Read from the manager's Server member; an empty string means no restriction on schemas.
        return PropertyManagerInternal.Server;
      }
      set {
        // Manager first, then SetValue records it under "Browsable Schemas".
        PropertyManagerInternal.Server = value;
        SetValue("Browsable Schemas", value);
      }
    }
  /// <summary>
/// The connection string for the specified cache database.
/// </summary>
  [System.ComponentModel.RefreshProperties(RefreshProperties.All)]

    
  /// <summary>
/// The connection string for the specified cache database.
/// </summary>
  [System.ComponentModel.DefaultValue("")]

    
  /// <summary>
/// The connection string for the specified cache database.
/// </summary>
  [System.ComponentModel.DisplayName("Cache Connection")]

    
  /// <summary>
/// The connection string for the specified cache database.
/// </summary>
  [System.ComponentModel.Category("Caching")]

    
  /// <summary>
/// The connection string for the specified cache database.
/// </summary>
  [System.ComponentModel.Description(@"The connection string for the specified cache database.")]

    /// <summary>
    /// The connection string for the specified cache database.
    /// </summary>
    public string CacheConnection {
      get {
        // Read from the manager's Database member.
        return PropertyManagerInternal.Database;
      }
      set {
        // Manager first, then SetValue records it under "Cache Connection".
        PropertyManagerInternal.Database = value;
        SetValue("Cache Connection", value);
      }
    }
  /// <summary>
/// The driver class of a JDBC driver. The specified driver is used to connect to the target database for all caching operations.
/// </summary>
/// <category>Caching</category>
  [System.ComponentModel.Category("Caching")]

    
  /// <summary>
/// The driver class of a JDBC driver. The specified driver is used to connect to the target database for all caching operations.
/// </summary>
  [System.ComponentModel.RefreshProperties(RefreshProperties.All)]

    
  /// <summary>
/// The driver class of a JDBC driver. The specified driver is used to connect to the target database for all caching operations.
/// </summary>
  [System.ComponentModel.Description(@"The driver class of a JDBC driver. The specified driver is used to connect to the target database for all caching operations.")]

    
  /// <summary>
/// The driver class of a JDBC driver. The specified driver is used to connect to the target database for all caching operations.
/// </summary>
  [System.ComponentModel.DisplayName("Cache Driver")]

    
  /// <summary>
/// The driver class of a JDBC driver. The specified driver is used to connect to the target database for all caching operations.
/// </summary>
  [System.ComponentModel.DefaultValue("")]

    /// <summary>
    /// The driver class of a JDBC driver. The specified driver is used to connect to the target database for all caching operations.
    /// </summary>
    public string CacheDriver {
      get {
        // Read from the manager's User member.
        return PropertyManagerInternal.User;
      }
      set {
        // Manager first, then SetValue records it under "Cache Driver".
        PropertyManagerInternal.User = value;
        SetValue("Cache Driver", value);
      }
    }
  /// <summary>
/// Specifies the path to the cache when caching to a file.
/// </summary>
/// <category>Caching</category>
  [System.ComponentModel.Category("Caching")]

    
  /// <summary>
/// Specifies the path to the cache when caching to a file.
/// </summary>
  [System.ComponentModel.Description(@"Specifies the path to the cache when caching to a file.")]

    
  /// <summary>
/// Specifies the path to the cache when caching to a file.
/// </summary>
  [System.ComponentModel.RefreshProperties(RefreshProperties.All)]
  [System.ComponentModel.Editor(typeof(FolderSelector), typeof(UITypeEditor))]
    
  /// <summary>
/// Specifies the path to the cache when caching to a file.
/// </summary>
  [System.ComponentModel.DefaultValue(@"%APPDATA%\EvdeFen\OracleSalesCloud Data Provider")]

    
  /// <summary>
/// Specifies the path to the cache when caching to a file.
/// </summary>
  [System.ComponentModel.DisplayName("Cache Location")]

    /// <summary>
    /// Specifies the path to the cache when caching to a file.
    /// </summary>
    public string CacheLocation {
      get {
        // Read from the manager's Password member. The DefaultValue keeps %APPDATA% unexpanded, so
        // the grid compares against the literal text.
        return PropertyManagerInternal.Password;
      }
      set {
        // Manager first, then SetValue records it under "Cache Location".
        PropertyManagerInternal.Password = value;
        SetValue("Cache Location", value);
      }
    }
  /// <summary>
/// Determines whether the provider caches table metadata to a file-based cache database.
/// </summary>
/// <category>Caching</category>
  [System.ComponentModel.Category("Caching")]

    
  /// <summary>
/// Determines whether the provider caches table metadata to a file-based cache database.
/// </summary>
  [System.ComponentModel.RefreshProperties(RefreshProperties.All)]

    
  /// <summary>
/// Determines whether the provider caches table metadata to a file-based cache database.
/// </summary>
  [System.ComponentModel.DefaultValue(false)]

    
  /// <summary>
/// Determines whether the provider caches table metadata to a file-based cache database.
/// </summary>
  [System.ComponentModel.Description(@"Determines whether the provider caches table metadata to a file-based cache database.")]

    
  /// <summary>
/// Determines whether the provider caches table metadata to a file-based cache database.
/// </summary>
  [System.ComponentModel.DisplayName("Cache Metadata")]

    /// <summary>
    /// Determines whether the provider caches table metadata to a file-based cache database.
    /// </summary>
    public bool CacheMetadata {
      get {
        // Read from the manager's Pooling member.
        return PropertyManagerInternal.Pooling;
      }
      set {
        // Manager first, then SetValue records it under "Cache Metadata".
        PropertyManagerInternal.Pooling = value;
        SetValue("Cache Metadata", value);
      }
    }
  /// <summary>
/// The namespace of an ADO.NET provider. The specified provider is used as the target database for all caching operations.
/// </summary>
/// <category>Caching</category>
  [System.ComponentModel.Category("Caching")]

    
  /// <summary>
/// The namespace of an ADO.NET provider. The specified provider is used as the target database for all caching operations.
/// </summary>
  [System.ComponentModel.Description(@"The namespace of an ADO.NET provider. The specified provider is used as the target database for all caching operations.")]

    
  /// <summary>
/// The namespace of an ADO.NET provider. The specified provider is used as the target database for all caching operations.
/// </summary>
  [System.ComponentModel.RefreshProperties(RefreshProperties.All)]

    
  /// <summary>
/// The namespace of an ADO.NET provider. The specified provider is used as the target database for all caching operations.
/// </summary>
  [System.ComponentModel.DefaultValue("")]

    
  /// <summary>
/// The namespace of an ADO.NET provider. The specified provider is used as the target database for all caching operations.
/// </summary>
  [System.ComponentModel.DisplayName("Cache Provider")]

    /// <summary>
    /// The namespace of an ADO.NET provider. The specified provider is used as the target database for all caching operations.
    /// </summary>
    public string CacheProvider {
      get {
        // Read from the manager's Schema member.
        return PropertyManagerInternal.Schema;
      }
      set {
        // Manager first, then SetValue records it under "Cache Provider".
        PropertyManagerInternal.Schema = value;
        SetValue("Cache Provider", value);
      }
    }
  /// <summary>
/// The tolerance, in seconds, for stale data in the specified cache database.
/// </summary>
/// <category>Caching</category>
  [System.ComponentModel.Category("Caching")]

    
  /// <summary>
/// The tolerance, in seconds, for stale data in the specified cache database.
/// </summary>
  [System.ComponentModel.Description(@"The tolerance, in seconds, for stale data in the specified cache database.")]

    
  /// <summary>
/// The tolerance, in seconds, for stale data in the specified cache database.
/// </summary>
  [System.ComponentModel.RefreshProperties(RefreshProperties.All)]

    
  /// <summary>
/// The tolerance, in seconds, for stale data in the specified cache database.
/// </summary>
  [System.ComponentModel.DefaultValue(600)]

    
  /// <summary>
/// The tolerance, in seconds, for stale data in the specified cache database.
/// </summary>
  [System.ComponentModel.DisplayName("Cache Tolerance")]

    /// <summary>
    /// The tolerance, in seconds, for stale data in the specified cache database.
    /// </summary>
    public int CacheTolerance {
      get {
        // Read from the manager's Timeout member; the value is in seconds, with a declared default
        // of 600, which is ten minutes.
        return PropertyManagerInternal.Timeout;
      }
      set {
        // Manager first, then SetValue records it under "Cache Tolerance".
        PropertyManagerInternal.Timeout = value;
        SetValue("Cache Tolerance", value);
      }
    }
  /// <summary>
/// This property is used for the Oracle Database Gateway for ODBC.
/// </summary>
  [System.ComponentModel.Category("")]

    
  /// <summary>
/// This property is used for the Oracle Database Gateway for ODBC.
/// </summary>
  [System.ComponentModel.RefreshProperties(RefreshProperties.All)]

    
  /// <summary>
/// This property is used for the Oracle Database Gateway for ODBC.
/// </summary>
  [System.ComponentModel.Description(@"This property is used for the Oracle Database Gateway for ODBC.")]

    
  /// <summary>
/// This property is used for the Oracle Database Gateway for ODBC.
/// </summary>
  [System.ComponentModel.DefaultValue("")]

    
  /// <summary>
/// This property is used for the Oracle Database Gateway for ODBC.
/// </summary>
  [System.ComponentModel.DisplayName("Default Domain")]

    /// <summary>
    /// This property is used for the Oracle Database Gateway for ODBC.
    /// </summary>
    public string DefaultDomain {
      get {
        // Read from the manager's ApiVersion member.
        return PropertyManagerInternal.ApiVersion;
      }
      set {
        // Manager first, then SetValue records it under "Default Domain".
        PropertyManagerInternal.ApiVersion = value;
        SetValue("Default Domain", value);
      }
    }
  /// <summary>
/// Whether to detect the foreign keys in ODBC.
/// </summary>
  [System.ComponentModel.Category("")]

    
  /// <summary>
/// Whether to detect the foreign keys in ODBC.
/// </summary>
  [System.ComponentModel.RefreshProperties(RefreshProperties.All)]

    
  /// <summary>
/// Whether to detect the foreign keys in ODBC.
/// </summary>
  [System.ComponentModel.Description(@"Whether to detect the foreign keys in ODBC.")]

    
  /// <summary>
/// Whether to detect the foreign keys in ODBC.
/// </summary>
  [System.ComponentModel.DisplayName("Enable Foreign Key Detection")]

    
  /// <summary>
/// Whether to detect the foreign keys in ODBC.
/// </summary>
  [System.ComponentModel.DefaultValue(false)]

    /// <summary>
    /// Whether to detect the foreign keys in ODBC.
    /// </summary>
    public bool EnableForeignKeyDetection {
      get {
        // Read from the manager's Verbose member.
        return PropertyManagerInternal.Verbose;
      }
      set {
        // Manager first, then SetValue records it under "Enable Foreign Key Detection".
        PropertyManagerInternal.Verbose = value;
        SetValue("Enable Foreign Key Detection", value);
      }
    }
  /// <summary>
/// Determines whether the driver will leave the fields URL parameter blank when doing SELECT * queries.
/// </summary>
  [System.ComponentModel.Category("")]

    
  /// <summary>
/// Determines whether the driver will leave the fields URL parameter blank when doing SELECT * queries.
/// </summary>
  [System.ComponentModel.DisplayName("Expand Fields")]

    
  /// <summary>
/// Determines whether the driver will leave the fields URL parameter blank when doing SELECT * queries.
/// </summary>
  [System.ComponentModel.Description(@"Determines whether the driver will leave the fields URL parameter blank when doing SELECT * queries.")]

    
  /// <summary>
/// Determines whether the driver will leave the fields URL parameter blank when doing SELECT * queries.
/// </summary>
  [System.ComponentModel.RefreshProperties(RefreshProperties.All)]

    
  /// <summary>
/// Determines whether the driver will leave the fields URL parameter blank when doing SELECT * queries.
/// </summary>
  [System.ComponentModel.DefaultValue(true)]

    /// <summary>
    /// Determines whether the driver will leave the fields URL parameter blank when doing SELECT * queries.
    /// </summary>
    public bool ExpandFields {
      get {
        // Read from the manager's Logging member; the declared default is true.
        return PropertyManagerInternal.Logging;
      }
      set {
        // Manager first, then SetValue records it under "Expand Fields".
        PropertyManagerInternal.Logging = value;
        SetValue("Expand Fields", value);
      }
    }
  /// <summary>
/// Specifies the password of the user account authenticating to a proxy-based firewall.
/// </summary>
/// <category>Firewall</category>
  [System.ComponentModel.Category("Firewall")]

    
  /// <summary>
/// Specifies the password of the user account authenticating to a proxy-based firewall.
/// </summary>
  [System.ComponentModel.Description(@"Specifies the password of the user account authenticating to a proxy-based firewall.")]

    
  /// <summary>
/// Specifies the password of the user account authenticating to a proxy-based firewall.
/// </summary>
  [System.ComponentModel.DisplayName("Firewall Password")]

    
  /// <summary>
/// Specifies the password of the user account authenticating to a proxy-based firewall.
/// </summary>
  [System.ComponentModel.DefaultValue("")]

    
  /// <summary>
/// Specifies the password of the user account authenticating to a proxy-based firewall.
/// </summary>
  [System.ComponentModel.RefreshProperties(RefreshProperties.All)]

    
  /// <summary>
/// Specifies the password of the user account authenticating to a proxy-based firewall.
/// </summary>
  [PasswordPropertyText(true)]

    /// <summary>
    /// Specifies the password of the user account authenticating to a proxy-based firewall.
    /// </summary>
    public string FirewallPassword {
      get {
        // Read from the manager's LogFile member. PasswordPropertyText only masks the text in the
        // grid; the value is still written in plain form to the connection string.
        return PropertyManagerInternal.LogFile;
      }
      set {
        // Manager first, then SetValue records it under "Firewall Password".
        PropertyManagerInternal.LogFile = value;
        SetValue("Firewall Password", value);
      }
    }
  /// <summary>
/// Specifies the TCP port to be used for a proxy-based firewall.
/// </summary>
/// <category>Firewall</category>
  [System.ComponentModel.Category("Firewall")]

    
  /// <summary>
/// Specifies the TCP port to be used for a proxy-based firewall.
/// </summary>
  [System.ComponentModel.RefreshProperties(RefreshProperties.All)]

    
  /// <summary>
/// Specifies the TCP port to be used for a proxy-based firewall.
/// </summary>
  [System.ComponentModel.DefaultValue(0)]

    
  /// <summary>
/// Specifies the TCP port to be used for a proxy-based firewall.
/// </summary>
  [System.ComponentModel.DisplayName("Firewall Port")]

    
  /// <summary>
/// Specifies the TCP port to be used for a proxy-based firewall.
/// </summary>
  [System.ComponentModel.Description(@"Specifies the TCP port to be used for a proxy-based firewall.")]

    /// <summary>
    /// Specifies the TCP port to be used for a proxy-based firewall.
    /// </summary>
    public int FirewallPort {
      get {
        // Read from the manager's MaxRows member.
        return PropertyManagerInternal.MaxRows;
      }
      set {
        // Manager first, then SetValue records it under "Firewall Port".
        PropertyManagerInternal.MaxRows = value;
        SetValue("Firewall Port", value);
      }
    }
  /// <summary>
/// Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources.
/// </summary>
/// <category>Firewall</category>
  [System.ComponentModel.Category("Firewall")]

    
  /// <summary>
/// Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources.
/// </summary>
  [System.ComponentModel.Description(@"Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources.")]

    
  /// <summary>
/// Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources.
/// </summary>
  [System.ComponentModel.RefreshProperties(RefreshProperties.All)]

    
  /// <summary>
/// Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources.
/// </summary>
  [System.ComponentModel.DisplayName("Firewall Server")]

    
  /// <summary>
/// Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources.
/// </summary>
  [System.ComponentModel.DefaultValue("")]

    /// <summary>
    /// Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources.
    /// </summary>
    public string FirewallServer {
      get {
        // Read from the manager's Culture member.
        return PropertyManagerInternal.Culture;
      }
      set {
        // Manager first, then SetValue records it under "Firewall Server".
        PropertyManagerInternal.Culture = value;
        SetValue("Firewall Server", value);
      }
    }
    /// <summary>
    /// CandidateValue lists the choices the converter offers. The setter below still takes any
    /// string.
    /// </summary>
    [CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
  /// <summary>
/// Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall.
/// </summary>
/// <category>Firewall</category>
  [System.ComponentModel.Category("Firewall")]

    
  /// <summary>
/// Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall.
/// </summary>
  [System.ComponentModel.Description(@"Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall.")]

    
  /// <summary>
/// Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall.
/// </summary>
  [System.ComponentModel.RefreshProperties(RefreshProperties.All)]

    
  /// <summary>
/// Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall.
/// </summary>
  [System.ComponentModel.TypeConverter(typeof(ZenraRa.OracleSalesCloudConnectionStringBuilderConverter))]

    
  /// <summary>
/// Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall.
/// </summary>
  [System.ComponentModel.DisplayName("Firewall Type")]

    
  /// <summary>
/// Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall.
/// </summary>
  [System.ComponentModel.DefaultValue("NONE")]

    /// <summary>
    /// Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall.
    /// </summary>
    public string FirewallType {
      get {
        // Read from the manager's Domain member; the default is "NONE".
        return PropertyManagerInternal.Domain;
      }
      set {
        // Manager first, then SetValue records it under "Firewall Type".
        PropertyManagerInternal.Domain = value;
        SetValue("Firewall Type", value);
      }
    }
  /// <summary>
/// Identifies the user ID of the account authenticating to a proxy-based firewall.
/// </summary>
/// <category>Firewall</category>
  [System.ComponentModel.Category("Firewall")]

    
  /// <summary>
/// Identifies the user ID of the account authenticating to a proxy-based firewall.
/// </summary>
  [System.ComponentModel.Description(@"Identifies the user ID of the account authenticating to a proxy-based firewall.")]

    
  /// <summary>
/// Identifies the user ID of the account authenticating to a proxy-based firewall.
/// </summary>
  [System.ComponentModel.RefreshProperties(RefreshProperties.All)]

    
  /// <summary>
/// Identifies the user ID of the account authenticating to a proxy-based firewall.
/// </summary>
  [System.ComponentModel.DisplayName("Firewall User")]

    
  /// <summary>
/// Identifies the user ID of the account authenticating to a proxy-based firewall.
/// </summary>
  [System.ComponentModel.DefaultValue("")]

    /// <summary>
    /// Identifies the user ID of the account authenticating to a proxy-based firewall.
    /// </summary>
    public string FirewallUser {
      get {
        // Read from the manager's ProxyHost member.
        return PropertyManagerInternal.ProxyHost;
      }
      set {
        // Manager first, then SetValue records it under "Firewall User".
        PropertyManagerInternal.ProxyHost = value;
        SetValue("Firewall User", value);
      }
    }
    /// <summary>
    /// The converter offers these four choices; the setter still takes any string.
    /// </summary>
    [CandidateValue("Never,OnUse,OnStart,OnCreate")]
  /// <summary>
/// Indicates the user preference as to when schemas should be generated and saved.
/// </summary>
  [System.ComponentModel.Category("")]

    
  /// <summary>
/// Indicates the user preference as to when schemas should be generated and saved.
/// </summary>
  [System.ComponentModel.Description(@"Indicates the user preference as to when schemas should be generated and saved.")]

    
  /// <summary>
/// Indicates the user preference as to when schemas should be generated and saved.
/// </summary>
  [System.ComponentModel.RefreshProperties(RefreshProperties.All)]

    
  /// <summary>
/// Indicates the user preference as to when schemas should be generated and saved.
/// </summary>
  [System.ComponentModel.TypeConverter(typeof(ZenraRa.OracleSalesCloudConnectionStringBuilderConverter))]

    
  /// <summary>
/// Indicates the user preference as to when schemas should be generated and saved.
/// </summary>
  [System.ComponentModel.DefaultValue("Never")]

    
  /// <summary>
/// Indicates the user preference as to when schemas should be generated and saved.
/// </summary>
  [System.ComponentModel.DisplayName("Generate Schema Files")]

    /// <summary>
    /// Indicates the user preference as to when schemas should be generated and saved.
    /// </summary>
    public string GenerateSchemaFiles {
      get {
        // Read from the manager's ProxyUser member; the default is "Never".
        return PropertyManagerInternal.ProxyUser;
      }
      set {
        // Manager first, then SetValue records it under "Generate Schema Files".
        PropertyManagerInternal.ProxyUser = value;
        SetValue("Generate Schema Files", value);
      }
    }
  /// <summary>
/// The URL to the Oracle Sales server used for logging in.
/// </summary>
/// <category>Authentication</category>
    [MyBrowsable(), System.ComponentModel.CategoryAttribute("Authentication")]

    
  /// <summary>
/// The URL to the Oracle Sales server used for logging in.
/// </summary>
  [System.ComponentModel.RefreshProperties(RefreshProperties.All)]

    
  /// <summary>
/// The URL to the Oracle Sales server used for logging in.
/// </summary>
  [System.ComponentModel.Description(@"The URL to the Oracle Sales server used for logging in.")]

    
  /// <summary>
/// The URL to the Oracle Sales server used for logging in.
/// </summary>
  [System.ComponentModel.DisplayName("Host URL")]

    
  /// <summary>
/// The URL to the Oracle Sales server used for logging in.
/// </summary>
  [System.ComponentModel.DefaultValue("")]

    /// <summary>
    /// The URL to the Oracle Sales server used for logging in.
    /// </summary>
    public string HostURL {
      get {
        // Read from the manager's ProxyPassword member. This is the grid's default property.
        return PropertyManagerInternal.ProxyPassword;
      }
      set {
        // Manager first, then SetValue records it under "Host URL", which normalizes to "hosturl".
        PropertyManagerInternal.ProxyPassword = value;
        SetValue("Host URL", value);
      }
    }
  /// <summary>
/// Specifies whether custom fields must be dynamically retrieved for existing tables. With this property set to false only standard columns will be displayed for a given table.
/// </summary>
/// <category>Connection</category>
  [System.ComponentModel.Category("Connection")]

    
  /// <summary>
/// Specifies whether custom fields must be dynamically retrieved for existing tables. With this property set to false only standard columns will be displayed for a given table.
/// </summary>
  [System.ComponentModel.Description(@"Specifies whether custom fields must be dynamically retrieved for existing tables. With this property set to false only standard columns will be displayed for a given table.")]

    
  /// <summary>
/// Specifies whether custom fields must be dynamically retrieved for existing tables. With this property set to false only standard columns will be displayed for a given table.
/// </summary>
  [System.ComponentModel.RefreshProperties(RefreshProperties.All)]

    
  /// <summary>
/// Specifies whether custom fields must be dynamically retrieved for existing tables. With this property set to false only standard columns will be displayed for a given table.
/// </summary>
  [System.ComponentModel.DisplayName("Include Custom Fields")]

    
  /// <summary>
/// Specifies whether custom fields must be dynamically retrieved for existing tables. With this property set to false only standard columns will be displayed for a given table.
/// </summary>
  [System.ComponentModel.DefaultValue(true)]

    /// <summary>
    /// Specifies whether custom fields must be dynamically retrieved for existing tables. With this property set to false only standard columns will be displayed for a given table.
    /// </summary>
    public bool IncludeCustomFields {
      get {
        // Read from the manager's ProxyEnabled member; the declared default is true.
        return PropertyManagerInternal.ProxyEnabled;
      }
      set {
        // Manager first, then SetValue records it under "Include Custom Fields".
        PropertyManagerInternal.ProxyEnabled = value;
        SetValue("Include Custom Fields", value);
      }
    }
  /// <summary>
/// Specifies whether custom objects must be dynamically retrieved or not. Custom tables will not be displayed unless this property is set to true.
/// </summary>
/// <category>Connection</category>
  [System.ComponentModel.Category("Connection")]

    
  /// <summary>
/// Specifies whether custom objects must be dynamically retrieved or not. Custom tables will not be displayed unless this property is set to true.
/// </summary>
  [System.ComponentModel.Description(@"Specifies whether custom objects must be dynamically retrieved or not. Custom tables will not be displayed unless this property is set to true.")]

    
  /// <summary>
/// Specifies whether custom objects must be dynamically retrieved or not. Custom tables will not be displayed unless this property is set to true.
/// </summary>
  [System.ComponentModel.RefreshProperties(RefreshProperties.All)]

    
  /// <summary>
/// Specifies whether custom objects must be dynamically retrieved or not. Custom tables will not be displayed unless this property is set to true.
/// </summary>
  [System.ComponentModel.DisplayName("Include Custom Objects")]

    
  /// <summary>
/// Specifies whether custom objects must be dynamically retrieved or not. Custom tables will not be displayed unless this property is set to true.
/// </summary>
  [System.ComponentModel.DefaultValue(false)]

    /// <summary>
    /// Specifies whether custom objects must be dynamically retrieved or not. Custom tables will not be displayed unless this property is set to true.
    /// </summary>
    public bool IncludeCustomObjects {
      get {
        // Read from the manager's UseCache member.
        return PropertyManagerInternal.UseCache;
      }
      set {
        // Manager first, then SetValue records it under "Include Custom Objects".
        PropertyManagerInternal.UseCache = value;
        SetValue("Include Custom Objects", value);
      }
    }
  /// <summary>
/// Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.
/// </summary>
  [System.ComponentModel.Category("")]

    
  /// <summary>
/// Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.
/// </summary>
  [System.ComponentModel.DisplayName("Include Dual Table")]

    
  /// <summary>
/// Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.
/// </summary>
  [System.ComponentModel.DefaultValue(false)]

    
  /// <summary>
/// Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.
/// </summary>
  [System.ComponentModel.Description(@"Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]

    
  /// <summary>
/// Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.
/// </summary>
  [System.ComponentModel.RefreshProperties(RefreshProperties.All)]

    /// <summary>
    /// Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.
    /// </summary>
    public bool IncludeDualTable {
      get {
        // Read from the manager's ReadOnly member.
        return PropertyManagerInternal.ReadOnly;
      }
      set {
        // Manager first, then SetValue records it under "Include Dual Table".
        PropertyManagerInternal.ReadOnly = value;
        SetValue("Include Dual Table", value);
      }
    }
  /// <summary>
/// The maximum length of a primary key column.
/// </summary>
  [System.ComponentModel.Category("")]

    
  /// <summary>
/// The maximum length of a primary key column.
/// </summary>
  [System.ComponentModel.Description(@"The maximum length of a primary key column.")]

    
  /// <summary>
/// The maximum length of a primary key column.
/// </summary>
  [System.ComponentModel.RefreshProperties(RefreshProperties.All)]

    
  /// <summary>
/// The maximum length of a primary key column.
/// </summary>
  [System.ComponentModel.DisplayName("Limit Key Size")]

    
  /// <summary>
/// The maximum length of a primary key column.
/// </summary>
  [System.ComponentModel.DefaultValue(255)]

    /// <summary>
    /// The maximum length of a primary key column.
    /// </summary>
    public int LimitKeySize {
      get {
        // Read from the manager's CacheTimeout member; the declared default is 255.
        return PropertyManagerInternal.CacheTimeout;
      }
      set {
        // Manager first, then SetValue records it under "Limit Key Size".
        PropertyManagerInternal.CacheTimeout = value;
        SetValue("Limit Key Size", value);
      }
    }
  /// <summary>
/// Specifies the location of a directory containing schema files that define tables, views, and stored procedures. Depending on your service's requirements, this may be expressed as either an absolute path or a relative path.
/// </summary>
/// <category>Schema</category>
  [System.ComponentModel.Category("Schema")]

    
  /// <summary>
/// Specifies the location of a directory containing schema files that define tables, views, and stored procedures. Depending on your service's requirements, this may be expressed as either an absolute path or a relative path.
/// </summary>
  [System.ComponentModel.Description(@"Specifies the location of a directory containing schema files that define tables, views, and stored procedures. Depending on your service's requirements, this may be expressed as either an absolute path or a relative path.")]

    
  /// <summary>
/// Specifies the location of a directory containing schema files that define tables, views, and stored procedures. Depending on your service's requirements, this may be expressed as either an absolute path or a relative path.
/// </summary>
  [System.ComponentModel.RefreshProperties(RefreshProperties.All)]

    
  /// <summary>
/// Specifies the location of a directory containing schema files that define tables, views, and stored procedures. Depending on your service's requirements, this may be expressed as either an absolute path or a relative path.
/// </summary>
  [System.ComponentModel.DisplayName("Location")]

    
  /// <summary>
/// Specifies the location of a directory containing schema files that define tables, views, and stored procedures. Depending on your service's requirements, this may be expressed as either an absolute path or a relative path.
/// </summary>
  [System.ComponentModel.DefaultValue(@"%APPDATA%\EvdeFen\OracleSalesCloud Data Provider\Schema")]

    
  /// <summary>
/// Specifies the location of a directory containing schema files that define tables, views, and stored procedures. Depending on your service's requirements, this may be expressed as either an absolute path or a relative path.
/// </summary>
  [System.ComponentModel.Editor(typeof(FolderSelector), typeof(UITypeEditor))]

    /// <summary>
    /// Specifies the location of a directory containing schema files that define tables, views, and stored procedures. Depending on your service's requirements, this may be expressed as either an absolute path or a relative path.
    /// </summary>
    public string Location {
      get {
        // Read from the manager's CachePath member. The default path is kept unexpanded.
        return PropertyManagerInternal.CachePath;
      }
      set {
        // Manager first, then SetValue records it under "Location".
        PropertyManagerInternal.CachePath = value;
        SetValue("Location", value);
      }
    }
  /// <summary>
/// Specifes the file path to the log file.
/// </summary>
/// <category>Logging</category>
  [System.ComponentModel.Category("Logging")]

    
  /// <summary>
/// Specifes the file path to the log file.
/// </summary>
  [System.ComponentModel.Description(@"Specifes the file path to the log file where the provider records its activities, such as authentication, query execution, and connection details.")]

    
  /// <summary>
/// Specifes the file path to the log file.
/// </summary>
  [System.ComponentModel.RefreshProperties(RefreshProperties.All)]

    
  /// <summary>
/// Specifes the file path to the log file.
/// </summary>
  [System.ComponentModel.Editor(typeof(FileSelector), typeof(UITypeEditor))]

    
  /// <summary>
/// Specifes the file path to the log file.
/// </summary>
  [System.ComponentModel.DefaultValue("")]

    
  /// <summary>
/// Specifes the file path to the log file.
/// </summary>
  [System.ComponentModel.DisplayName("Logfile")]

    /// <summary>
    /// Specifes the file path to the log file.
    /// </summary>
    public string Logfile {
      get {
        // Read from the manager's Locale member.
        return PropertyManagerInternal.Locale;
      }
      set {
        // Manager first, then SetValue records it under "Logfile".
        PropertyManagerInternal.Locale = value;
        SetValue("Logfile", value);
      }
    }
  /// <summary>
/// Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged.
/// </summary>
/// <category>Logging</category>
  [System.ComponentModel.Category("Logging")]

    
  /// <summary>
/// Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged.
/// </summary>
  [System.ComponentModel.Description(@"Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged.")]

    
  /// <summary>
/// Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged.
/// </summary>
  [System.ComponentModel.RefreshProperties(RefreshProperties.All)]

    
  /// <summary>
/// Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged.
/// </summary>
  [System.ComponentModel.DisplayName("Log Modules")]

    
  /// <summary>
/// Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged.
/// </summary>
  [System.ComponentModel.DefaultValue("")]

    /// <summary>
    /// Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged.
    /// </summary>
    public string LogModules {
      get {
        // Read from the manager's Token member; an empty string means every module is logged.
        return PropertyManagerInternal.Token;
      }
      set {
        // Manager first, then SetValue records it under "Log Modules".
        PropertyManagerInternal.Token = value;
        SetValue("Log Modules", value);
      }
    }
  /// <summary>
/// This property controls whether or not the bigint type maps to SQL_VARCHAR instead of SQL_BIGINT. This property is false by default.
/// </summary>
  [System.ComponentModel.Category("")]

    
  /// <summary>
/// This property controls whether or not the bigint type maps to SQL_VARCHAR instead of SQL_BIGINT. This property is false by default.
/// </summary>
  [System.ComponentModel.RefreshProperties(RefreshProperties.All)]

    
  /// <summary>
/// This property controls whether or not the bigint type maps to SQL_VARCHAR instead of SQL_BIGINT. This property is false by default.
/// </summary>
  [System.ComponentModel.DefaultValue(false)]

    
  /// <summary>
/// This property controls whether or not the bigint type maps to SQL_VARCHAR instead of SQL_BIGINT. This property is false by default.
/// </summary>
  [System.ComponentModel.Description(@"This property controls whether or not the bigint type maps to SQL_VARCHAR instead of SQL_BIGINT. This property is false by default.")]

    
  /// <summary>
/// This property controls whether or not the bigint type maps to SQL_VARCHAR instead of SQL_BIGINT. This property is false by default.
/// </summary>
  [System.ComponentModel.DisplayName("Map Bigint To Varchar")]

    /// <summary>
    /// This property controls whether or not the bigint type maps to SQL_VARCHAR instead of SQL_BIGINT. This property is false by default.
    /// </summary>
    public bool MapBigintToVarchar {
      get {
        // Read from the manager's Compress member.
        return PropertyManagerInternal.Compress;
      }
      set {
        // Manager first, then SetValue records it under "Map Bigint To Varchar".
        PropertyManagerInternal.Compress = value;
        SetValue("Map Bigint To Varchar", value);
      }
    }
  /// <summary>
/// This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. This property is false by default.
/// </summary>
  [System.ComponentModel.Category("")]

    
  /// <summary>
/// This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. This property is false by default.
/// </summary>
  [System.ComponentModel.RefreshProperties(RefreshProperties.All)]

    
  /// <summary>
/// This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. This property is false by default.
/// </summary>
  [System.ComponentModel.DefaultValue(false)]

    
  /// <summary>
/// This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. This property is false by default.
/// </summary>
  [System.ComponentModel.Description(@"This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. This property is false by default.")]

    
  /// <summary>
/// This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. This property is false by default.
/// </summary>
  [System.ComponentModel.DisplayName("Map To Int")]

    /// <summary>
    /// This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. This property is false by default.
    /// </summary>
    public bool MapToInt {
      get {
        // Read from the manager's Trace member.
        return PropertyManagerInternal.Trace;
      }
      set {
        // Manager first, then SetValue records it under "Map To Int".
        PropertyManagerInternal.Trace = value;
        SetValue("Map To Int", value);
      }
    }
  /// <summary>
/// This property controls whether or not a column is returned as SQL_LONGVARCHAR.
/// </summary>
  [System.ComponentModel.Category("")]

    
  /// <summary>
/// This property controls whether or not a column is returned as SQL_LONGVARCHAR.
/// </summary>
  [System.ComponentModel.DisplayName("Map To Long Varchar")]

    
  /// <summary>
/// This property controls whether or not a column is returned as SQL_LONGVARCHAR.
/// </summary>
  [System.ComponentModel.DefaultValue("-1")]

    
  /// <summary>
/// This property controls whether or not a column is returned as SQL_LONGVARCHAR.
/// </summary>
  [System.ComponentModel.RefreshProperties(RefreshProperties.All)]

    
  /// <summary>
/// This property controls whether or not a column is returned as SQL_LONGVARCHAR.
/// </summary>
  [System.ComponentModel.Description(@"This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]

    /// <summary>
    /// This property controls whether or not a column is returned as SQL_LONGVARCHAR.
    /// </summary>
    public string MapToLongVarchar {
      get {
        // Read from the manager's TraceFile member. The value is a string even though its default,
        // "-1", looks numeric.
        return PropertyManagerInternal.TraceFile;
      }
      set {
        // Manager first, then SetValue records it under "Map To Long Varchar".
        PropertyManagerInternal.TraceFile = value;
        SetValue("Map To Long Varchar", value);
      }
    }
  /// <summary>
/// This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. This property is set by default.
/// </summary>
  [System.ComponentModel.Category("")]

    
  /// <summary>
/// This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. This property is set by default.
/// </summary>
  [System.ComponentModel.DisplayName("Map To WVarchar")]

    
  /// <summary>
/// This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. This property is set by default.
/// </summary>
  [System.ComponentModel.Description(@"This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. This property is set by default.")]

    
  /// <summary>
/// This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. This property is set by default.
/// </summary>
  [System.ComponentModel.RefreshProperties(RefreshProperties.All)]

    
  /// <summary>
/// This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. This property is set by default.
/// </summary>
  [System.ComponentModel.DefaultValue(true)]

    /// <summary>
    /// This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. This property is set by default.
    /// </summary>
    public bool MapToWVarchar {
      get {
        // Read from the manager's SkipSchema member; the declared default is true.
        return PropertyManagerInternal.SkipSchema;
      }
      set {
        // Manager first, then SetValue records it under "Map To WVarchar".
        PropertyManagerInternal.SkipSchema = value;
        SetValue("Map To WVarchar", value);
      }
    }
  /// <summary>
/// The maximum column size.
/// </summary>
  [System.ComponentModel.Category("")]

    
  /// <summary>
/// The maximum column size.
/// </summary>
  [System.ComponentModel.RefreshProperties(RefreshProperties.All)]

    
  /// <summary>
/// The maximum column size.
/// </summary>
  [System.ComponentModel.DefaultValue(16000)]

    
  /// <summary>
/// The maximum column size.
/// </summary>
  [System.ComponentModel.DisplayName("Maximum Column Size")]

    
  /// <summary>
/// The maximum column size.
/// </summary>
  [System.ComponentModel.Description(@"The maximum column size.")]

    /// <summary>
    /// The maximum column size.
    /// </summary>
    public int MaximumColumnSize {
      get {
        // Read from the manager's PageSize member; the declared default is 16000.
        return PropertyManagerInternal.PageSize;
      }
      set {
        // Manager first, then SetValue records it under "Maximum Column Size".
        PropertyManagerInternal.PageSize = value;
        SetValue("Maximum Column Size", value);
      }
    }
  /// <summary>
/// Specifies the maximum number of log files the provider retains. When the limit is reached, the oldest log file is deleted to make space for a new one.
/// </summary>
/// <category>Logging</category>
  [System.ComponentModel.Category("Logging")]

    
  /// <summary>
/// Specifies the maximum number of log files the provider retains. When the limit is reached, the oldest log file is deleted to make space for a new one.
/// </summary>
  [System.ComponentModel.Description(@"Specifies the maximum number of log files the provider retains. When the limit is reached, the oldest log file is deleted to make space for a new one.")]

    
  /// <summary>
/// Specifies the maximum number of log files the provider retains. When the limit is reached, the oldest log file is deleted to make space for a new one.
/// </summary>
  [System.ComponentModel.RefreshProperties(RefreshProperties.All)]

    
  /// <summary>
/// Specifies the maximum number of log files the provider retains. When the limit is reached, the oldest log file is deleted to make space for a new one.
/// </summary>
  [System.ComponentModel.DisplayName("Max Log File Count")]

    
  /// <summary>
/// Specifies the maximum number of log files the provider retains. When the limit is reached, the oldest log file is deleted to make space for a new one.
/// </summary>
  [System.ComponentModel.DefaultValue(-1)]

    /// <summary>
    /// Specifies the maximum number of log files the provider retains. When the limit is reached, the oldest log file is deleted to make space for a new one.
    /// </summary>
    public int MaxLogFileCount {
      get {
        // Read from the manager's RetryCount member; the declared default is -1.
        return PropertyManagerInternal.RetryCount;
      }
      set {
        // Manager first, then SetValue records it under "Max Log File Count".
        PropertyManagerInternal.RetryCount = value;
        SetValue("Max Log File Count", value);
      }
    }
  /// <summary>
/// Specifies the maximum size of a single log file in bytes. For example, '10 MB'. When the file reaches the limit, the provider creates a new log file with the date and time appended to the name.
/// </summary>
/// <category>Logging</category>
  [System.ComponentModel.Category("Logging")]

    
  /// <summary>
/// Specifies the maximum size of a single log file in bytes. For example, '10 MB'. When the file reaches the limit, the provider creates a new log file with the date and time appended to the name.
/// </summary>
  [System.ComponentModel.Description(@"Specifies the maximum size of a single log file in bytes. For example, '10 MB'. When the file reaches the limit, the provider creates a new log file with the date and time appended to the name.")]

    
  /// <summary>
/// Specifies the maximum size of a single log file in bytes. For example, '10 MB'. When the file reaches the limit, the provider creates a new log file with the date and time appended to the name.
/// </summary>
  [System.ComponentModel.DefaultValue("100MB")]

    
  /// <summary>
/// Specifies the maximum size of a single log file in bytes. For example, '10 MB'. When the file reaches the limit, the provider creates a new log file with the date and time appended to the name.
/// </summary>
  [System.ComponentModel.RefreshProperties(RefreshProperties.All)]

    
  /// <summary>
/// Specifies the maximum size of a single log file in bytes. For example, '10 MB'. When the file reaches the limit, the provider creates a new log file with the date and time appended to the name.
/// </summary>
  [System.ComponentModel.DisplayName("Max Log File Size")]

    /// <summary>
    /// Specifies the maximum size of a single log file in bytes. For example, '10 MB'. When the file reaches the limit, the provider creates a new log file with the date and time appended to the name.
    /// </summary>
    public string MaxLogFileSize {
      get {
        // Read from the manager's Endpoint member. Sizes are kept as text with a unit, such as
        // "100MB", not as a byte count.
        return PropertyManagerInternal.Endpoint;
      }
      set {
        // Manager first, then SetValue records it under "Max Log File Size".
        PropertyManagerInternal.Endpoint = value;
        SetValue("Max Log File Size", value);
      }
    }
  /// <summary>
/// Specifies the maximum rows returned for queries without aggregation or GROUP BY.
/// </summary>
  [System.ComponentModel.Category("")]

    
  /// <summary>
/// Specifies the maximum rows returned for queries without aggregation or GROUP BY.
/// </summary>
  [System.ComponentModel.DisplayName("Max Rows")]

    
  /// <summary>
/// Specifies the maximum rows returned for queries without aggregation or GROUP BY.
/// </summary>
  [System.ComponentModel.RefreshProperties(RefreshProperties.All)]

    
  /// <summary>
/// Specifies the maximum rows returned for queries without aggregation or GROUP BY.
/// </summary>
  [System.ComponentModel.DefaultValue(-1)]

    
  /// <summary>
/// Specifies the maximum rows returned for queries without aggregation or GROUP BY.
/// </summary>
  [System.ComponentModel.Description(@"Specifies the maximum rows returned for queries without aggregation or GROUP BY.")]

    /// <summary>
    /// Specifies the maximum rows returned for queries without aggregation or GROUP BY.
    /// </summary>
    public int MaxRows {
      get {
        // Read from the manager's Attempts member; the declared default is -1. This property is
        // not in the sorter's list, so it is shown after the ordered ones.
        return PropertyManagerInternal.Attempts;
      }
      set {
        // Manager first, then SetValue records it under "Max Rows".
        PropertyManagerInternal.Attempts = value;
        SetValue("Max Rows", value);
      }
    }
  /// <summary>
/// Get the data from the specified cache database instead of live Oracle Sales data.
/// </summary>
/// <category>Caching</category>
  [System.ComponentModel.Category("Caching")]

    
  /// <summary>
/// Get the data from the specified cache database instead of live Oracle Sales data.
/// </summary>
  [System.ComponentModel.Description(@"Get the data from the specified cache database instead of live Oracle Sales data.")]

    
  /// <summary>
/// Get the data from the specified cache database instead of live Oracle Sales data.
/// </summary>
  [System.ComponentModel.RefreshProperties(RefreshProperties.All)]

    
  /// <summary>
/// Get the data from the specified cache database instead of live Oracle Sales data.
/// </summary>
  [System.ComponentModel.DefaultValue(false)]

    
  /// <summary>
/// Get the data from the specified cache database instead of live Oracle Sales data.
/// </summary>
  [System.ComponentModel.DisplayName("Offline")]

    /// <summary>
    /// Get the data from the specified cache database instead of live Oracle Sales data.
    /// </summary>
    public bool Offline {
      get {
        // Read from the manager's IncludeDeleted member.
        return PropertyManagerInternal.IncludeDeleted;
      }
      set {
        // Manager first, then SetValue records it under "Offline".
        PropertyManagerInternal.IncludeDeleted = value;
        SetValue("Offline", value);
      }
    }
  /// <summary>
/// Specifies additional hidden properties for specific use cases. These are not required for typical provider functionality. Use a semicolon-separated list to define multiple properties.
/// </summary>
  [System.ComponentModel.Category("")]

    
  /// <summary>
/// Specifies additional hidden properties for specific use cases. These are not required for typical provider functionality. Use a semicolon-separated list to define multiple properties.
/// </summary>
  [System.ComponentModel.RefreshProperties(RefreshProperties.All)]

    
  /// <summary>
/// Specifies additional hidden properties for specific use cases. These are not required for typical provider functionality. Use a semicolon-separated list to define multiple properties.
/// </summary>
  [System.ComponentModel.Description(@"Specifies additional hidden properties for specific use cases. These are not required for typical provider functionality. Use a semicolon-separated list to define multiple properties.")]

    
  /// <summary>
/// Specifies additional hidden properties for specific use cases. These are not required for typical provider functionality. Use a semicolon-separated list to define multiple properties.
/// </summary>
  [System.ComponentModel.DefaultValue("")]

    
  /// <summary>
/// Specifies additional hidden properties for specific use cases. These are not required for typical provider functionality. Use a semicolon-separated list to define multiple properties.
/// </summary>
  [System.ComponentModel.DisplayName("Other")]

    /// <summary>
    /// Specifies additional hidden properties for specific use cases. These are not required for typical provider functionality. Use a semicolon-separated list to define multiple properties.
    /// </summary>
    public string Other {
      get {
        // Read from the manager's OrderBy member. The value is kept as one string; this builder
        // does not split it at its semicolons.
        return PropertyManagerInternal.OrderBy;
      }
      set {
        // Manager first, then SetValue records it under "Other".
        PropertyManagerInternal.OrderBy = value;
        SetValue("Other", value);
      }
    }
  /// <summary>
/// Specifies the maximum number of results to return from Oracle Sales, per page. This setting overrides the default page size set by the datasource, which is optimized for most use cases.
/// </summary>
  [System.ComponentModel.Category("")]

    
  /// <summary>
/// Specifies the maximum number of results to return from Oracle Sales, per page. This setting overrides the default page size set by the datasource, which is optimized for most use cases.
/// </summary>
  [System.ComponentModel.Description(@"Specifies the maximum number of results to return from Oracle Sales, per page. This setting overrides the default page size set by the datasource, which is optimized for most use cases.")]

    
  /// <summary>
/// Specifies the maximum number of results to return from Oracle Sales, per page. This setting overrides the default page size set by the datasource, which is optimized for most use cases.
/// </summary>
  [System.ComponentModel.RefreshProperties(RefreshProperties.All)]

    
  /// <summary>
/// Specifies the maximum number of results to return from Oracle Sales, per page. This setting overrides the default page size set by the datasource, which is optimized for most use cases.
/// </summary>
  [System.ComponentModel.DisplayName("Pagesize")]

    
  /// <summary>
/// Specifies the maximum number of results to return from Oracle Sales, per page. This setting overrides the default page size set by the datasource, which is optimized for most use cases.
/// </summary>
  [System.ComponentModel.DefaultValue(100)]

    /// <summary>
    /// Specifies the maximum number of results to return from Oracle Sales, per page. This setting overrides the default page size set by the datasource, which is optimized for most use cases.
    /// </summary>
    public int Pagesize {
      get {
        // Read from the manager's BatchSize member; the declared default is 100.
        return PropertyManagerInternal.BatchSize;
      }
      set {
        // Manager first, then SetValue records it under "Pagesize".
        PropertyManagerInternal.BatchSize = value;
        SetValue("Pagesize", value);
      }
    }
  /// <summary>
/// Specifies the password of the authenticating user account.
/// </summary>
/// <category>Authentication</category>
    [MyBrowsable(), PasswordPropertyText(true), System.ComponentModel.CategoryAttribute("Authentication")]

    
  /// <summary>
/// Specifies the password of the authenticating user account.
/// </summary>
  [System.ComponentModel.Description(@"Specifies the password of the authenticating user account.")]
    
  /// <summary>
/// Specifies the password of the authenticating user account.
/// </summary>
  [System.ComponentModel.RefreshProperties(RefreshProperties.All)]

    
  /// <summary>
/// Specifies the password of the authenticating user account.
/// </summary>
  [System.ComponentModel.DisplayName("Password")]

    
  /// <summary>
/// Specifies the password of the authenticating user account.
/// </summary>
  [System.ComponentModel.DefaultValue("")]

    /// <summary>
    /// Specifies the password of the authenticating user account.
    /// </summary>
    public string Password {
      get {
        // Read from the manager's Filter member. The grid masks it, but the connection string
        // carries it as plain text.
        return PropertyManagerInternal.Filter;
      }
      set {
        // Manager first, then SetValue records it under "Password".
        PropertyManagerInternal.Filter = value;
        SetValue("Password", value);
      }
    }
    /// <summary>
    /// The converter offers these six schemes; the setter still takes any string.
    /// </summary>
    [CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
  /// <summary>
/// Specifies the authentication method the provider uses when authenticating to the proxy server specified in the ProxyServer connection property.
/// </summary>
/// <category>Proxy</category>
  [System.ComponentModel.Category("Proxy")]
    
  /// <summary>
/// Specifies the authentication method the provider uses when authenticating to the proxy server specified in the ProxyServer connection property.
/// </summary>
  [System.ComponentModel.RefreshProperties(RefreshProperties.All)]

    
  /// <summary>
/// Specifies the authentication method the provider uses when authenticating to the proxy server specified in the ProxyServer connection property.
/// </summary>
  [System.ComponentModel.TypeConverter(typeof(ZenraRa.OracleSalesCloudConnectionStringBuilderConverter))]

    
  /// <summary>
/// Specifies the authentication method the provider uses when authenticating to the proxy server specified in the ProxyServer connection property.
/// </summary>
  [System.ComponentModel.DefaultValue("BASIC")]

    
  /// <summary>
/// Specifies the authentication method the provider uses when authenticating to the proxy server specified in the ProxyServer connection property.
/// </summary>
  [System.ComponentModel.DisplayName("Proxy Auth Scheme")]

    
  /// <summary>
/// Specifies the authentication method the provider uses when authenticating to the proxy server specified in the ProxyServer connection property.
/// </summary>
  [System.ComponentModel.Description(@"Specifies the authentication method the provider uses when authenticating to the proxy server specified in the ProxyServer connection property.")]

    /// <summary>
    /// Specifies the authentication method the provider uses when authenticating to the proxy server specified in the ProxyServer connection property.
    /// </summary>
    public string ProxyAuthScheme {
      get {
        // Read from the manager's Certificate member; the default is "BASIC".
        return PropertyManagerInternal.Certificate;
      }
      set {
        // Manager first, then SetValue records it under "Proxy Auth Scheme".
        PropertyManagerInternal.Certificate = value;
        SetValue("Proxy Auth Scheme", value);
      }
    }
  /// <summary>
/// Specifies whether the provider checks your system proxy settings for existing proxy server configurations, rather than using a manually specified proxy server.
/// </summary>
/// <category>Proxy</category>
  [System.ComponentModel.Category("Proxy")]

    
  /// <summary>
/// Specifies whether the provider checks your system proxy settings for existing proxy server configurations, rather than using a manually specified proxy server.
/// </summary>
  [System.ComponentModel.Description(@"Specifies whether the provider checks your system proxy settings for existing proxy server configurations, rather than using a manually specified proxy server.")]

    
  /// <summary>
/// Specifies whether the provider checks your system proxy settings for existing proxy server configurations, rather than using a manually specified proxy server.
/// </summary>
  [System.ComponentModel.RefreshProperties(RefreshProperties.All)]

    
  /// <summary>
/// Specifies whether the provider checks your system proxy settings for existing proxy server configurations, rather than using a manually specified proxy server.
/// </summary>
  [System.ComponentModel.DisplayName("Proxy Auto Detect")]

    
  /// <summary>
/// Specifies whether the provider checks your system proxy settings for existing proxy server configurations, rather than using a manually specified proxy server.
/// </summary>
  [System.ComponentModel.DefaultValue(true)]

    /// <summary>
    /// Specifies whether the provider checks your system proxy settings for existing proxy server configurations, rather than using a manually specified proxy server.
    /// </summary>
    public bool ProxyAutoDetect {
      get {
        // Read from the manager's Encrypt member; the declared default is true.
        return PropertyManagerInternal.Encrypt;
      }
      set {
        // Manager first, then SetValue records it under "Proxy Auto Detect".
        PropertyManagerInternal.Encrypt = value;
        SetValue("Proxy Auto Detect", value);
      }
    }
  /// <summary>
/// A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the proxy server set in the ProxyServer connection property.
/// </summary>
/// <category>Proxy</category>
  [System.ComponentModel.Category("Proxy")]

    
  /// <summary>
/// A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the proxy server set in the ProxyServer connection property.
/// </summary>
  [System.ComponentModel.Description(@"A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the proxy server set in the ProxyServer connection property.")]

    
  /// <summary>
/// A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the proxy server set in the ProxyServer connection property.
/// </summary>
  [System.ComponentModel.RefreshProperties(RefreshProperties.All)]

    
  /// <summary>
/// A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the proxy server set in the ProxyServer connection property.
/// </summary>
  [System.ComponentModel.DefaultValue("")]

    
  /// <summary>
/// A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the proxy server set in the ProxyServer connection property.
/// </summary>
  [System.ComponentModel.DisplayName("Proxy Exceptions")]

    /// <summary>
    /// A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the proxy server set in the ProxyServer connection property.
    /// </summary>
    public string ProxyExceptions {
      get {
        // Read from the manager's KeyFile member. The semicolon-separated list stays one string
        // here.
        return PropertyManagerInternal.KeyFile;
      }
      set {
        // Manager first, then SetValue records it under "Proxy Exceptions".
        PropertyManagerInternal.KeyFile = value;
        SetValue("Proxy Exceptions", value);
      }
    }
  /// <summary>
/// The password associated with the user specified in the ProxyUser connection property.
/// </summary>
/// <category>Proxy</category>
  [System.ComponentModel.Category("Proxy")]

    
  /// <summary>
/// The password associated with the user specified in the ProxyUser connection property.
/// </summary>
  [System.ComponentModel.Description(@"The password associated with the user specified in the ProxyUser connection property.")]
  [System.ComponentModel.PasswordPropertyText(true)]
    
  /// <summary>
/// The password associated with the user specified in the ProxyUser connection property.
/// </summary>
  [System.ComponentModel.RefreshProperties(RefreshProperties.All)]

    
  /// <summary>
/// The password associated with the user specified in the ProxyUser connection property.
/// </summary>
  [System.ComponentModel.DefaultValue("")]

    
  /// <summary>
/// The password associated with the user specified in the ProxyUser connection property.
/// </summary>
  [System.ComponentModel.DisplayName("Proxy Password")]

    /// <summary>
    /// The password associated with the user specified in the ProxyUser connection property.
    /// </summary>
    public string ProxyPassword {
      get {
        // Read from the manager's Realm member. It is masked in the grid only.
        return PropertyManagerInternal.Realm;
      }
      set {
        // Manager first, then SetValue records it under "Proxy Password".
        PropertyManagerInternal.Realm = value;
        SetValue("Proxy Password", value);
      }
    }
  /// <summary>
/// The TCP port on your specified proxy server (set in the ProxyServer connection property) that has been reserved for routing HTTP traffic to and from the client.
/// </summary>
/// <category>Proxy</category>
  [System.ComponentModel.Category("Proxy")]

    
  /// <summary>
/// The TCP port on your specified proxy server (set in the ProxyServer connection property) that has been reserved for routing HTTP traffic to and from the client.
/// </summary>
  [System.ComponentModel.DisplayName("Proxy Port")]

    
  /// <summary>
/// The TCP port on your specified proxy server (set in the ProxyServer connection property) that has been reserved for routing HTTP traffic to and from the client.
/// </summary>
  [System.ComponentModel.RefreshProperties(RefreshProperties.All)]

    
  /// <summary>
/// The TCP port on your specified proxy server (set in the ProxyServer connection property) that has been reserved for routing HTTP traffic to and from the client.
/// </summary>
  [System.ComponentModel.DefaultValue(80)]

    
  /// <summary>
/// The TCP port on your specified proxy server (set in the ProxyServer connection property) that has been reserved for routing HTTP traffic to and from the client.
/// </summary>
  [System.ComponentModel.Description(@"The TCP port on your specified proxy server (set in the ProxyServer connection property) that has been reserved for routing HTTP traffic to and from the client.")]

    /// <summary>
    /// The TCP port on your specified proxy server (set in the ProxyServer connection property) that has been reserved for routing HTTP traffic to and from the client.
    /// </summary>
    public int ProxyPort {
      get {
        // Read from the manager's LockTimeout member; the declared default is 80.
        return PropertyManagerInternal.LockTimeout;
      }
      set {
        // Manager first, then SetValue records it under "Proxy Port".
        PropertyManagerInternal.LockTimeout = value;
        SetValue("Proxy Port", value);
      }
    }
  /// <summary>
/// The hostname or IP address of the proxy server that you want to route HTTP traffic through.
/// </summary>
/// <category>Proxy</category>
  [System.ComponentModel.Category("Proxy")]

    
  /// <summary>
/// The hostname or IP address of the proxy server that you want to route HTTP traffic through.
/// </summary>
  [System.ComponentModel.RefreshProperties(RefreshProperties.All)]

    
  /// <summary>
/// The hostname or IP address of the proxy server that you want to route HTTP traffic through.
/// </summary>
  [System.ComponentModel.DisplayName("Proxy Server")]

    
  /// <summary>
/// The hostname or IP address of the proxy server that you want to route HTTP traffic through.
/// </summary>
  [System.ComponentModel.DefaultValue("")]

    
  /// <summary>
/// The hostname or IP address of the proxy server that you want to route HTTP traffic through.
/// </summary>
  [System.ComponentModel.Description(@"The hostname or IP address of the proxy server that you want to route HTTP traffic through.")]

    /// <summary>
    /// The hostname or IP address of the proxy server that you want to route HTTP traffic through.
    /// </summary>
    public string ProxyServer {
      get {
        // Read from the manager's Scope member.
        return PropertyManagerInternal.Scope;
      }
      set {
        // Manager first, then SetValue records it under "Proxy Server".
        PropertyManagerInternal.Scope = value;
        SetValue("Proxy Server", value);
      }
    }
    /// <summary>
    /// The converter offers these four choices; the setter still takes any string.
    /// </summary>
    [CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
  /// <summary>
/// The SSL type to use when connecting to the proxy server specified in the ProxyServer connection property.
/// </summary>
/// <category>Proxy</category>
  [System.ComponentModel.Category("Proxy")]

    
  /// <summary>
/// The SSL type to use when connecting to the proxy server specified in the ProxyServer connection property.
/// </summary>
  [System.ComponentModel.Description(@"The SSL type to use when connecting to the proxy server specified in the ProxyServer connection property.")]

    
  /// <summary>
/// The SSL type to use when connecting to the proxy server specified in the ProxyServer connection property.
/// </summary>
  [System.ComponentModel.RefreshProperties(RefreshProperties.All)]

    
  /// <summary>
/// The SSL type to use when connecting to the proxy server specified in the ProxyServer connection property.
/// </summary>
  [System.ComponentModel.TypeConverter(typeof(ZenraRa.OracleSalesCloudConnectionStringBuilderConverter))]

    
  /// <summary>
/// The SSL type to use when connecting to the proxy server specified in the ProxyServer connection property.
/// </summary>
  [System.ComponentModel.DefaultValue("AUTO")]

    
  /// <summary>
/// The SSL type to use when connecting to the proxy server specified in the ProxyServer connection property.
/// </summary>
  [System.ComponentModel.DisplayName("Proxy SSL Type")]

    /// <summary>
    /// The SSL type to use when connecting to the proxy server specified in the ProxyServer connection property.
    /// </summary>
    public string ProxySSLType {
      get {
        // Read from the manager's Tenant member; the default is "AUTO".
        return PropertyManagerInternal.Tenant;
      }
      set {
        // Manager first, then SetValue records it under "Proxy SSL Type", which normalizes to
        // "proxyssltype".
        PropertyManagerInternal.Tenant = value;
        SetValue("Proxy SSL Type", value);
      }
    }
  /// <summary>
/// The username of a user account registered with the proxy server specified in the ProxyServer connection property.
/// </summary>
/// <category>Proxy</category>
  [System.ComponentModel.Category("Proxy")]

    
  /// <summary>
/// The username of a user account registered with the proxy server specified in the ProxyServer connection property.
/// </summary>
  [System.ComponentModel.Description(@"The username of a user account registered with the proxy server specified in the ProxyServer connection property.")]

    
  /// <summary>
/// The username of a user account registered with the proxy server specified in the ProxyServer connection property.
/// </summary>
  [System.ComponentModel.RefreshProperties(RefreshProperties.All)]

    
  /// <summary>
/// The username of a user account registered with the proxy server specified in the ProxyServer connection property.
/// </summary>
  [System.ComponentModel.DefaultValue("")]

    
  /// <summary>
/// The username of a user account registered with the proxy server specified in the ProxyServer connection property.
/// </summary>
  [System.ComponentModel.DisplayName("Proxy User")]

    /// <summary>
    /// The username of a user account registered with the proxy server specified in the ProxyServer connection property.
    /// </summary>
    public string ProxyUser {
      get {
        // Read from the manager's ClientId member.
        return PropertyManagerInternal.ClientId;
      }
      set {
        // Manager first, then SetValue records it under "Proxy User".
        PropertyManagerInternal.ClientId = value;
        SetValue("Proxy User", value);
      }
    }
  /// <summary>
/// Specifies the pseudocolumns to expose as table columns. Use the format 'TableName=ColumnName;TableName=ColumnName'. The default is an empty string, which disables this property.
/// </summary>
  [System.ComponentModel.Category("")]

    
  /// <summary>
/// Specifies the pseudocolumns to expose as table columns. Use the format 'TableName=ColumnName;TableName=ColumnName'. The default is an empty string, which disables this property.
/// </summary>
  [System.ComponentModel.RefreshProperties(RefreshProperties.All)]

    
  /// <summary>
/// Specifies the pseudocolumns to expose as table columns. Use the format 'TableName=ColumnName;TableName=ColumnName'. The default is an empty string, which disables this property.
/// </summary>
  [System.ComponentModel.DefaultValue("")]

    
  /// <summary>
/// Specifies the pseudocolumns to expose as table columns. Use the format 'TableName=ColumnName;TableName=ColumnName'. The default is an empty string, which disables this property.
/// </summary>
  [System.ComponentModel.DisplayName("Pseudo Columns")]

    
  /// <summary>
/// Specifies the pseudocolumns to expose as table columns. Use the format 'TableName=ColumnName;TableName=ColumnName'. The default is an empty string, which disables this property.
/// </summary>
  [System.ComponentModel.Description(@"Specifies the pseudocolumns to expose as table columns. Use the format 'TableName=ColumnName;TableName=ColumnName'. The default is an empty string, which disables this property.")]

    /// <summary>
    /// Specifies the pseudocolumns to expose as table columns. Use the format 'TableName=ColumnName;TableName=ColumnName'. The default is an empty string, which disables this property.
    /// </summary>
    public string PseudoColumns {
      get {
        // Read from the manager's ClientSecret member; an empty string turns the feature off.
        return PropertyManagerInternal.ClientSecret;
      }
      set {
        // Manager first, then SetValue records it under "Pseudo Columns".
        PropertyManagerInternal.ClientSecret = value;
        SetValue("Pseudo Columns", value);
      }
    }
  /// <summary>
/// Toggles read-only access to Oracle Sales from the provider.
/// </summary>
  [System.ComponentModel.Category("")]

    
  /// <summary>
/// Toggles read-only access to Oracle Sales from the provider.
/// </summary>
  [System.ComponentModel.RefreshProperties(RefreshProperties.All)]

    
  /// <summary>
/// Toggles read-only access to Oracle Sales from the provider.
/// </summary>
  [System.ComponentModel.DisplayName("Readonly")]

    
  /// <summary>
/// Toggles read-only access to Oracle Sales from the provider.
/// </summary>
  [System.ComponentModel.DefaultValue(false)]

    
  /// <summary>
/// Toggles read-only access to Oracle Sales from the provider.
/// </summary>
  [System.ComponentModel.Description(@"Toggles read-only access to Oracle Sales from the provider.")]

    /// <summary>
    /// Toggles read-only access to Oracle Sales from the provider.
    /// </summary>
    public bool Readonly {
      get {
        // Read from the manager's AllowInsecure member.
        return PropertyManagerInternal.AllowInsecure;
      }
      set {
        // Manager first, then SetValue records it under "Readonly". The sorter's list spells the
        // name "ReadOnly", which does not match this property name.
        PropertyManagerInternal.AllowInsecure = value;
        SetValue("Readonly", value);
      }
    }
  /// <summary>
/// Specifies the runtime key for licensing the provider. If unset or invalid, the provider defaults to the standard licensing method. Use this property only in environments where the standard licensing method is unsupported or requires a runtime key.
/// </summary>
  [System.ComponentModel.Category("")]

    
  /// <summary>
/// Specifies the runtime key for licensing the provider. If unset or invalid, the provider defaults to the standard licensing method. Use this property only in environments where the standard licensing method is unsupported or requires a runtime key.
/// </summary>
  [System.ComponentModel.Description(@"Specifies the runtime key for licensing the provider. If unset or invalid, the provider defaults to the standard licensing method. Use this property only in environments where the standard licensing method is unsupported or requires a runtime key.")]

    
  /// <summary>
/// Specifies the runtime key for licensing the provider. If unset or invalid, the provider defaults to the standard licensing method. Use this property only in environments where the standard licensing method is unsupported or requires a runtime key.
/// </summary>
  [System.ComponentModel.RefreshProperties(RefreshProperties.All)]

    
  /// <summary>
/// Specifies the runtime key for licensing the provider. If unset or invalid, the provider defaults to the standard licensing method. Use this property only in environments where the standard licensing method is unsupported or requires a runtime key.
/// </summary>
  [System.ComponentModel.DefaultValue("")]
  [System.ComponentModel.DisplayName("RTK")]

    /// <summary>
    /// Specifies the runtime key for licensing the provider. If unset or invalid, the provider defaults to the standard licensing method. Use this property only in environments where the standard licensing method is unsupported or requires a runtime key.
    /// </summary>
    public string RTK {
      get {
        // Read from the manager's Region member.
        var value = PropertyManagerInternal.Region;
        return value;
      }
      set {
        // Manager first, then SetValue records it under "RTK".
        PropertyManagerInternal.Region = value;
        SetValue("RTK", value);
      }
    }
  /// <summary>
/// Specifies the certificate to be accepted from the server when connecting using TLS/SSL.
/// </summary>
/// <category>SSL</category>
  [System.ComponentModel.Category("SSL")]

    
  /// <summary>
/// Specifies the certificate to be accepted from the server when connecting using TLS/SSL.
/// </summary>
  [System.ComponentModel.Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(UITypeEditor))]
    
  /// <summary>
/// Specifies the certificate to be accepted from the server when connecting using TLS/SSL.
/// </summary>
  [System.ComponentModel.Description(@"Specifies the certificate to be accepted from the server when connecting using TLS/SSL.")]

    
  /// <summary>
/// Specifies the certificate to be accepted from the server when connecting using TLS/SSL.
/// </summary>
  [System.ComponentModel.RefreshProperties(RefreshProperties.All)]

    
  /// <summary>
/// Specifies the certificate to be accepted from the server when connecting using TLS/SSL.
/// </summary>
  [System.ComponentModel.DisplayName("SSL Server Cert")]

    
  /// <summary>
/// Specifies the certificate to be accepted from the server when connecting using TLS/SSL.
/// </summary>
  [System.ComponentModel.DefaultValue("")]

    /// <summary>
    /// Specifies the certificate to be accepted from the server when connecting using TLS/SSL.
    /// </summary>
    public string SSLServerCert {
      get {
        // Read from the manager's Instance member. A multiline editor is used because certificate
        // text spans several lines.
        return PropertyManagerInternal.Instance;
      }
      set {
        // Manager first, then SetValue records it under "SSL Server Cert". This property is not in
        // the sorter's list, so it is shown after the ordered ones.
        PropertyManagerInternal.Instance = value;
        SetValue("SSL Server Cert", value);
      }
    }
  /// <summary>
/// Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC .
/// </summary>
/// <category>Schema</category>
  [System.ComponentModel.Category("Schema")]

    
  /// <summary>
/// Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC .
/// </summary>
  [System.ComponentModel.Description(@"Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC .")]

    
  /// <summary>
/// Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC .
/// </summary>
  [System.ComponentModel.RefreshProperties(RefreshProperties.All)]

    
  /// <summary>
/// Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC .
/// </summary>
  [System.ComponentModel.DisplayName("Tables")]

    
  /// <summary>
/// Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC .
/// </summary>
  [System.ComponentModel.DefaultValue("")]

    /// <summary>
    /// Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC .
    /// </summary>
    public string Tables {
      get {
        // Read from the manager's Service member; an empty string means no restriction on tables.
        return PropertyManagerInternal.Service;
      }
      set {
        // Manager first, then SetValue records it under "Tables".
        PropertyManagerInternal.Service = value;
        SetValue("Tables", value);
      }
    }
  /// <summary>
/// Specifies the maximum time, in seconds, that the provider waits for a server response before throwing a timeout error. The default is 60 seconds. Set to 0 to disable the timeout.
/// </summary>
  [System.ComponentModel.Category("")]

    
  /// <summary>
/// Specifies the maximum time, in seconds, that the provider waits for a server response before throwing a timeout error. The default is 60 seconds. Set to 0 to disable the timeout.
/// </summary>
  [System.ComponentModel.RefreshProperties(RefreshProperties.All)]

    
  /// <summary>
/// Specifies the maximum time, in seconds, that the provider waits for a server response before throwing a timeout error. The default is 60 seconds. Set to 0 to disable the timeout.
/// </summary>
  [System.ComponentModel.DefaultValue(60)]

    
  /// <summary>
/// Specifies the maximum time, in seconds, that the provider waits for a server response before throwing a timeout error. The default is 60 seconds. Set to 0 to disable the timeout.
/// </summary>
  [System.ComponentModel.DisplayName("Timeout")]

    
  /// <summary>
/// Specifies the maximum time, in seconds, that the provider waits for a server response before throwing a timeout error. The default is 60 seconds. Set to 0 to disable the timeout.
/// </summary>
  [System.ComponentModel.Description(@"Specifies the maximum time, in seconds, that the provider waits for a server response before throwing a timeout error. The default is 60 seconds. Set to 0 to disable the timeout.")]

    /// <summary>
    /// Specifies the maximum time, in seconds, that the provider waits for a server response before throwing a timeout error. The default is 60 seconds. Set to 0 to disable the timeout.
    /// </summary>
    public int Timeout {
      get {
        // Read from the manager's Threads member; the value is in seconds, and the declared
        // default is 60.
        return PropertyManagerInternal.Threads;
      }
      set {
        // Manager first, then SetValue records it under "Timeout". Per its description, 0 disables
        // the timeout.
        PropertyManagerInternal.Threads = value;
        SetValue("Timeout", value);
      }
    }
  /// <summary>
/// This property reports all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.
/// </summary>
  [System.ComponentModel.Category("")]

    
  /// <summary>
/// This property reports all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.
/// </summary>
  [System.ComponentModel.Description(@"This property reports all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]

    
  /// <summary>
/// This property reports all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.
/// </summary>
  [System.ComponentModel.RefreshProperties(RefreshProperties.All)]

    
  /// <summary>
/// This property reports all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.
/// </summary>
  [System.ComponentModel.DefaultValue(false)]

    
  /// <summary>
/// This property reports all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.
/// </summary>
  [System.ComponentModel.DisplayName("Upper Case Identifiers")]

    /// <summary>
    /// This property reports all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.
    /// </summary>
    public bool UpperCaseIdentifiers {
      get {
        // Read from the manager's Debug member.
        return PropertyManagerInternal.Debug;
      }
      set {
        // Manager first, then SetValue records it under "Upper Case Identifiers".
        PropertyManagerInternal.Debug = value;
        SetValue("Upper Case Identifiers", value);
      }
    }
  /// <summary>
/// Specifies a filepath to a JSON configuration file defining custom views. The provider automatically detects and uses the views specified in this file.
/// </summary>
  [System.ComponentModel.Category("")]

    
  /// <summary>
/// Specifies a filepath to a JSON configuration file defining custom views. The provider automatically detects and uses the views specified in this file.
/// </summary>
  [System.ComponentModel.Description(@"Specifies a filepath to a JSON configuration file defining custom views. The provider automatically detects and uses the views specified in this file.")]

    
  /// <summary>
/// Specifies a filepath to a JSON configuration file defining custom views. The provider automatically detects and uses the views specified in this file.
/// </summary>
  [System.ComponentModel.DefaultValue("")]

    
  /// <summary>
/// Specifies a filepath to a JSON configuration file defining custom views. The provider automatically detects and uses the views specified in this file.
/// </summary>
  [System.ComponentModel.DisplayName("User Defined Views")]

    
  /// <summary>
/// Specifies a filepath to a JSON configuration file defining custom views. The provider automatically detects and uses the views specified in this file.
/// </summary>
  [System.ComponentModel.RefreshProperties(RefreshProperties.All)]

    /// <summary>
    /// Specifies a filepath to a JSON configuration file defining custom views. The provider automatically detects and uses the views specified in this file.
    /// </summary>
    public string UserDefinedViews {
      get {
        // Read from the manager's Prefix member.
        return PropertyManagerInternal.Prefix;
      }
      set {
        // Manager first, then SetValue records it under "User Defined Views".
        PropertyManagerInternal.Prefix = value;
        SetValue("User Defined Views", value);
      }
    }
  /// <summary>
/// The username of the Oracle Sales account used to authenticate to the server.
/// </summary>
/// <category>Authentication</category>
    [MyBrowsable(), System.ComponentModel.Category("Authentication")]
  [System.ComponentModel.DisplayName("Username")]
  [System.ComponentModel.DefaultValue("")]
  [System.ComponentModel.Description(@"The username of the Oracle Sales account used to authenticate to the server.")]
  [System.ComponentModel.RefreshProperties(RefreshProperties.All)]

    /// <summary>
    /// The username of the Oracle Sales account used to authenticate to the server.
    /// </summary>
    public string Username {
      get {
        // Read from the manager's Suffix member.
        return PropertyManagerInternal.Suffix;
      }
      set {
        // Manager first, then SetValue records it under "Username".
        PropertyManagerInternal.Suffix = value;
        SetValue("Username", value);
      }
    }
  /// <summary>
/// Specifies the verbosity level of the log file, which controls the amount of detail logged. Supported values range from 1 to 5.
/// </summary>
/// <category>Logging</category>
  [System.ComponentModel.Category("Logging")]

    
  /// <summary>
/// Specifies the verbosity level of the log file, which controls the amount of detail logged. Supported values range from 1 to 5.
/// </summary>
  [System.ComponentModel.Description(@"Specifies the verbosity level of the log file, which controls the amount of detail logged. Supported values range from 1 to 5.")]

    
  /// <summary>
/// Specifies the verbosity level of the log file, which controls the amount of detail logged. Supported values range from 1 to 5.
/// </summary>
  [System.ComponentModel.RefreshProperties(RefreshProperties.All)]

    
  /// <summary>
/// Specifies the verbosity level of the log file, which controls the amount of detail logged. Supported values range from 1 to 5.
/// </summary>
  [System.ComponentModel.DisplayName("Verbosity")]

    
  /// <summary>
/// Specifies the verbosity level of the log file, which controls the amount of detail logged. Supported values range from 1 to 5.
/// </summary>
  [System.ComponentModel.DefaultValue("1")]

    /// <summary>
    /// Specifies the verbosity level of the log file, which controls the amount of detail logged. Supported values range from 1 to 5.
    /// </summary>
    public string Verbosity {
      get {
        // Read from the manager's Host member. The level is a string such as "1", so a range of 1
        // to 5 is not checked here.
        return PropertyManagerInternal.Host;
      }
      set {
        // Manager first, then SetValue records it under "Verbosity".
        PropertyManagerInternal.Host = value;
        SetValue("Verbosity", value);
      }
    }
  /// <summary>
/// Optional setting that restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC .
/// </summary>
/// <category>Schema</category>
  [System.ComponentModel.Category("Schema")]

    
  /// <summary>
/// Optional setting that restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC .
/// </summary>
  [System.ComponentModel.Description(@"Optional setting that restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC .")]

    
  /// <summary>
/// Optional setting that restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC .
/// </summary>
  [System.ComponentModel.RefreshProperties(RefreshProperties.All)]

    
  /// <summary>
/// Optional setting that restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC .
/// </summary>
  [System.ComponentModel.DefaultValue("")]

    
  /// <summary>
/// Optional setting that restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC .
/// </summary>
  [System.ComponentModel.DisplayName("Views")]

    /// <summary>
    /// Optional setting that restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC .
    /// </summary>
    public string Views {
      get {
        // Read from the manager's Url member; an empty string means no restriction on views.
        return PropertyManagerInternal.Url;
      }
      set {
        // Manager first, then SetValue records it under "Views".
        PropertyManagerInternal.Url = value;
        SetValue("Views", value);
      }
    }
    
    /// <summary>
    /// Unlike a plain dictionary, both get and set throw ArgumentException for a keyword that
    /// neither the manager nor the pass-through list accepts.
    /// </summary>
    public override object this[string key] {
      get {
        object value = null;
        // TryGetValue normalizes the key, so "Cache Location", "cachelocation" and "CACHE
        // LOCATION" all read the same setting.
        if(TryGetValue(key, out value)) {
          return value;
        }
        throw InvalidKeyword(key);
      }
      set {
        // TrySetValue returns false for unknown keys, and also when the manager accepts a key but
        // reports no display name for it.
        if(!TrySetValue(key, value)) {
          throw InvalidKeyword(key);
        }
      }
    }
    /// <summary>
    /// Resets the manager's state and drops the pass-through and user-input maps; both maps come
    /// back empty on their next access.
    /// </summary>
    public override void Clear() {
      base.Clear();
      PropertyManagerInternal.Disconnect();
      _undocumentedProperties = null;
      _userInputProperties = null;
    }

    /// <summary>
    /// Keywords come from the manager and are cached on the first read. The connection string
    /// getter walks exactly this list.
    /// </summary>
    public override System.Collections.ICollection Keys {
      get {
        if (_validKeyWords == null) {
          var validKeywords = PropertyManagerInternal.GetSettingNames();
          _validKeyWords = new ReadOnlyCollection<string>(validKeywords.ToArray());
        }
        return _validKeyWords;
      }
    }
    public override bool Remove(string key) {
      if (UndocumentedProperties.Remove(regex.Replace(key, string.Empty).ToLowerInvariant())) {
        return true;
      }
      string displayName = PropertyManagerInternal.GetSetting(regex.Replace(key, string.Empty).ToLowerInvariant());
      key = string.IsNullOrEmpty(displayName) ? key : displayName;
      if (base.Remove(key) && PropertyManagerInternal.HasSetting(key)) { 
        return true;
      }
      return false;
    }
    public override bool ContainsKey(string keyword) {
      if (PropertyManagerInternal.RemoveSetting(keyword)) {
        return true;
      }
      return base.ContainsKey(keyword);
    }

    

    /// <summary>
    /// Chooses the platform for the setting manager from a "EvdeFenApp=value" pair; the default is
    /// "odbc". For example, "EvdeFenApp=excel;User=a" gives "excel". The match is case-sensitive.
    /// </summary>
    private static string GetPlatform(string connString) {
      string platform = "odbc";
      int indexOfUserAgent = connString.IndexOf("EvdeFenApp");
      int lengthOfUserAgent = "EvdeFenApp".Length;
      // The name must be followed by a space or '=', so "EvdeFenAppX=1" is ignored. The bounds
      // check stops a name at the very end of the string from indexing past it.
      if (indexOfUserAgent > -1 && indexOfUserAgent + lengthOfUserAgent < connString.Length && (connString[indexOfUserAgent + lengthOfUserAgent] == ' ' || connString[indexOfUserAgent + lengthOfUserAgent] == '=')) {
        int indexOfNextSection = connString.IndexOf(";", indexOfUserAgent);
        string userAgentValue = string.Empty;
        if (indexOfNextSection > -1) {
          // Takes everything up to the next ';'. With no ';', the pair runs to the end of the
          // string.
          userAgentValue = connString.Substring(indexOfUserAgent, indexOfNextSection - indexOfUserAgent);
        } else {
          userAgentValue = connString.Substring(indexOfUserAgent);
        }
        int indexOfEquals = userAgentValue.IndexOf("=");
        // "EvdeFenApp=" with nothing after '=' keeps "odbc". Spaces after '=' are not trimmed, so
        // "EvdeFenApp = x" gives " x".
        if (indexOfEquals > -1 && indexOfEquals + 1 < userAgentValue.Length) {
          platform = userAgentValue.Substring(indexOfEquals + 1);
        }
      }
      return platform;
    }

    /// <summary>
    /// Builds, but does not throw, the exception; callers throw it so the stack trace starts at the
    /// indexer.
    /// </summary>
    private Exception InvalidKeyword(string keyword) {
      return new ArgumentException(App.Items.MessageFormatter.n("Keyword not supported: '{0}'", keyword));
    }
    private void SetValue(string key, object value) {
      // The base dictionary stores the value as text under the display name, for example "Max Log
      // File Size". This Convert.ToString uses the current culture.
      base[key] = (value == null) ? null : Convert.ToString(value);
      // The user-input key drops all whitespace and is lower-cased, so "Max Log File Size" becomes
      // "maxlogfilesize".
      string keyInternal = regex.Replace(key, string.Empty).ToLowerInvariant();
      UserInputProperties.Add(keyInternal, value);
    }
    /// <summary>
    /// Lookup order: the manager's settings first, then the pass-through list, then any key
    /// starting with "_persist_". The key is normalized the same way as in SetValue.
    /// </summary>
    public override bool TryGetValue(string key, out object value) {
      key = regex.Replace(key, string.Empty).ToLowerInvariant();
      value = null;
      if (PropertyManagerInternal.TryGetSetting(key, out value)) {
        return true;
      } else if(ProviderUndocumentedPropertyList.Contains(key)) {
        if(UndocumentedProperties.ContainsKey(key)) {
          value = UndocumentedProperties[key];
        } else {
          value = null;
        }
        return true;
      } else if(key.StartsWith("_persist_")) {
        value = UndocumentedProperties.ContainsKey(key) ? UndocumentedProperties[key] : null;
        return true;
      }
      return false;
    }
    /// <summary>
    /// Created on first access. Clear sets the field back to null, and the next access starts an
    /// empty map.
    /// </summary>
    internal Dictionary<string, string> UndocumentedProperties {
      get {
        if (_undocumentedProperties == null) {
          _undocumentedProperties = new Dictionary<string, string>();
        }
        return _undocumentedProperties;
      }
    }
    /// <summary>
    /// Created on first access. Clear resets it the same way.
    /// </summary>
    internal PropertyMap UserInputProperties {
      get {
        if (_userInputProperties == null) {
          _userInputProperties = new PropertyMap();
        }
        return _userInputProperties;
      }
    }
    
  /// <summary>
  /// Filled on first use and never rebuilt, so one list serves the builder's lifetime.
  /// </summary>
  List<string> ProviderUndocumentedPropertyList {
      get {
        if (_providerUndocumentedPropertyList == null) {
          _providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
        }
        return _providerUndocumentedPropertyList;
      }
    }

    /// <summary>
    /// Keys accepted without typed properties. Entries must be lower-case with no whitespace,
    /// because lookups normalize before Contains; a mixed-case entry would never match. The regex
    /// removes only whitespace, so the dot in "serialization.format" stays.
    /// </summary>
    private static List<string> GetDefaultUndocumentedPropertyList() {
      return new List<string>() { 
          "allownormalizebitasbool",
          "allowreadonlycolumnsinupdate",
          "appendzerosuffixtodecimal",
          "applicationtype",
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
          "transactionasbatch",
          "uid",
          "url",
          "usecacheinaccesslinkedmode",
          "usecolumnlabelascolumnname",
          "useinternalsecurityapi",
          "useplatformsslvalidator",
          "user",
          "useragent",
          "userviewsschemaname",
          "validatestoredprocedureparameters",
          "webservertimeout"
        };
    }
    /// <summary>
    /// The key is normalized first, so "Proxy Port" and "proxyport" name the same setting.
    /// </summary>
    private bool TrySetValue(string key, object value) {
      key = regex.Replace(key, string.Empty).ToLowerInvariant();
      // The manager gets the first chance. A key it accepts is recorded in the base dictionary
      // under the display name it reports, not under the normalized key.
      if (this.PropertyManagerInternal.SetSetting(key, value)) {
        var originalKey = this.PropertyManagerInternal.GetSetting(key);
        // A key the manager accepts but cannot name is reported as not set, and the indexer then
        // throws.
        if(PropertyNameValidator.IsNullOrEmpty(originalKey)) { 
          return false;
        }
        SetValue(originalKey, value);
        return true;
      } else if(ProviderUndocumentedPropertyList.Contains(key) || key.StartsWith("_persist_"))  {
        if(UndocumentedProperties.ContainsKey(key)) {
          UndocumentedProperties[key] = Convert.ToString(value);
        } else {
          UndocumentedProperties.Add(key, Convert.ToString(value));
        }
        return true;
      }
      return false;
    }  }
}
