/*
 * Builds and parses connection strings for a data provider, and exposes each setting as a typed
 * property with property-grid metadata. Each typed property keeps its live value in a ProviderBase
 * instance reached through PropertyManagerInternal. Its setter also writes the text into the base
 * DbConnectionStringBuilder dictionary under a display name, and into a user-input map under a
 * lowercase, whitespace-free name. Assigning ConnectionString picks a platform from the raw text
 * and replaces the ProviderBase with one for that platform. The base class then clears the builder
 * and feeds each pair back through the indexer into TrySetValue. Names unknown to ProviderBase are
 * kept as plain strings only when they are on a fixed hidden-name list or start with "_persist_";
 * any other name makes the indexer throw ArgumentException.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data.Common;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Web;
using System.Text;
using System.Text.RegularExpressions;
using System.Drawing.Design;
using System.Globalization;
using System.ComponentModel.Design;
using DataProviderCore;

namespace ZenraRa {
  /// <summary>
  /// Property-grid metadata for the whole type: AuthScheme is the property selected by default, and
  /// TypeConverter attaches a converter for the type. Every public setting below follows one
  /// pattern. Its getter reads a ProviderBase member whose name differs from the setting's. Its
  /// setter writes that member and then calls SetValue with the display name, so the typed value,
  /// the base dictionary entry and the user-input entry change together.
  /// </summary>
  [DefaultProperty("AuthScheme")]
  [TypeConverter(typeof(ExcelServicesConnectionStringBuilderPropertySorter))]
  public class ExcelServicesConnectionStringBuilder : DbConnectionStringBuilder {
    /// <summary>
    /// Chains with an empty string, which takes the empty branch of the ConnectionString setter.
    /// The base builder is cleared, that runs the Clear override, and the first use of
    /// PropertyManagerInternal there creates a ProviderBase with no platform.
    /// </summary>
    public ExcelServicesConnectionStringBuilder() : this("") { }

    public ExcelServicesConnectionStringBuilder(string connString)
    {
      // Non-empty text is parsed at once through the ConnectionString setter, so an unknown
      // keyword surfaces from this constructor as an ArgumentException raised by the indexer.
      ConnectionString = connString;
    }

    /// <summary>
    /// Created on first use so the typed properties work before any text names a platform. Each
    /// non-empty ConnectionString assignment replaces this instance, and the new one is filled only
    /// from the assigned text.
    /// </summary>
    [Browsable(false)]
    internal ProviderBase PropertyManagerInternal {
      get {
        if (_platPropertyManager == null) {
          // A null platform is passed here, while the ConnectionString setter passes the name
          // found by GetPlatform, which falls back to "odbc".
          _platPropertyManager = ProviderBase.Create(null);
        }
        return _platPropertyManager;
      }
    }

    /// <summary>
    /// Declared with new, so it hides rather than overrides the base property: code that holds the
    /// builder typed as DbConnectionStringBuilder reads and writes the base implementation instead
    /// of this one.
    /// </summary>
    public new string ConnectionString {
      get {
        // The text is rebuilt on every read rather than taken from the base class. First come the
        // keys reported by Keys that have a base dictionary entry, then the hidden-list names that
        // have a stored value, in list order.
        ConnectionStringWriter connStringBuilder = new ConnectionStringWriter();
        foreach (string item in Keys) {
          // ShouldSerialize finds a base entry whatever the case of this lowercased name, because
          // the base dictionary compares keys case-insensitively; TryGetValue also strips
          // whitespace before asking ProviderBase.
          string lower = item.ToLowerInvariant();
          object value;

          // A setting with no base dictionary entry is skipped, and entries appear there only
          // through SetValue, so settings never assigned are not written out. The value is read
          // again through the indexer and converted with the invariant culture: true becomes
          // "True" and 600 becomes "600".
          if (ShouldSerialize(lower) && TryGetValue(lower, out value)) {
            connStringBuilder.Set(lower, this[lower] == null ? null : Convert.ToString(this[lower], CultureInfo.InvariantCulture));
          }
        }

        // Hidden settings are appended after the known keys. Names that start with "_persist_" are
        // not on this list, so they stay in UndocumentedProperties but are not emitted by this
        // loop.
        foreach (string item in ProviderUndocumentedPropertyList) {
          string lower = item.ToLowerInvariant();
          if (UndocumentedProperties.ContainsKey(lower)) {
            connStringBuilder.Set(lower, UndocumentedProperties[lower]);
          }
        }

        // Nothing is cached, so each read repeats both walks and builds a new string.
        return connStringBuilder.Build();
      }
      set {
        // Null or empty text only clears the builder. The base setter runs the Clear override,
        // which resets the current ProviderBase instead of replacing it, so its platform is kept.
        if (string.IsNullOrEmpty(value))
          base.ConnectionString = value;
        else {
          // The platform has to be chosen before any pair is stored, because the base assignment
          // below sends every pair through TrySetValue into this new ProviderBase. For
          // "User=a;File=b" no platform keyword is found, so "odbc" is used.
          _platPropertyManager = ProviderBase.Create(GetPlatform(value));

          // The raw text is read pair by pair and rewritten through a fresh writer, so the base
          // class receives the writer's form of the text rather than the caller's; pairs go to Set
          // in source order.
          ConnectionStringReader connParser = new ConnectionStringReader(value);
          ConnectionStringWriter connStringBuilder = new ConnectionStringWriter();

          ConnectionStringPair connKeyValue;
          // Next returns null once no pair is left, which ends the loop.
          while ((connKeyValue = connParser.Next()) != null) {
            connStringBuilder.Set(connKeyValue.Key, connKeyValue.Value);
          }
          // The base setter clears the builder, which runs the Clear override and empties the
          // hidden settings and the user-input map. It then assigns each parsed pair through the
          // indexer, so a name rejected by TrySetValue throws ArgumentException out of this
          // assignment.
          base.ConnectionString = connStringBuilder.Build();
        }
      }
    }

    /// <summary>
    /// DefaultValue is designer metadata only and does not set the starting value; that comes from
    /// the ProviderBase member the getter reads. The CandidateValue entries are not checked by the
    /// setter, which passes any string on. SetValue files the text as "Auth Scheme" in the base
    /// dictionary and as "authscheme" in the user-input map.
    /// </summary>
    [DisplayName("Auth Scheme")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("NTLM")]
    [Description("The scheme used for authentication. Accepted entries are NTLM,Basic,Digest,Forms,None,Negotiate,ADFS.")]
    [TypeConverter(typeof(ExcelServicesConnectionStringBuilderConverter))]
    [CandidateValue("NTLM,Basic,Digest,Forms,None,Negotiate,ADFS")]
    [Category("Authentication")]
    
    public string AuthScheme {
      get { return PropertyManagerInternal.HostName; }
      // The ProviderBase member is written before SetValue, so if that write throws, the base
      // dictionary and the user-input map keep their earlier text.
      set {
        PropertyManagerInternal.HostName = value;
        SetValue("Auth Scheme", value);
      }
    }
    
    /// <summary>
    /// A bool reaches the base dictionary through Convert.ToString, so true is stored there as
    /// "True" and is written back out in that form.
    /// </summary>
    [DisplayName("Auto Cache")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(false)]
    [Description("Specifies whether the content of tables targeted by SELECT queries is automatically cached to the specified cache database.")]
    [Category("Caching")]
    
    public bool AutoCache {
      get { return PropertyManagerInternal.UseSsl; }
      set {
        PropertyManagerInternal.UseSsl = value;
        SetValue("Auto Cache", value);
      }
    }
    
    /// <summary>
    /// The description gives 0 the meaning of one request for the whole batch; the setter takes any
    /// int, negatives included, without a range check.
    /// </summary>
    [DisplayName("Batch Size")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(0)]
    [Description("Specifies the maximum number of rows included in each batch operation. Set to 0 to submit the entire batch as a single request.")]
    [Category("")]
    
    public int BatchSize {
      get { return PropertyManagerInternal.PortNumber; }
      set {
        PropertyManagerInternal.PortNumber = value;
        SetValue("Batch Size", value);
      }
    }
    
    /// <summary>
    /// Comma-separated text such as "SchemaA,SchemaB,SchemaC" is kept as one string; nothing here
    /// splits it into schema names.
    /// </summary>
    [DisplayName("Browsable Schemas")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .")]
    [Category("Schema")]
    
    public string BrowsableSchemas {
      get { return PropertyManagerInternal.UserName; }
      set {
        PropertyManagerInternal.UserName = value;
        SetValue("Browsable Schemas", value);
      }
    }
    
    /// <summary>
    /// Holds a whole nested connection string as a single value. When ConnectionString is read, the
    /// writer receives it through one Set call like any other setting.
    /// </summary>
    [DisplayName("Cache Connection")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("The connection string for the specified cache database.")]
    [Category("Caching")]
    
    public string CacheConnection {
      get { return PropertyManagerInternal.Password; }
      set {
        PropertyManagerInternal.Password = value;
        SetValue("Cache Connection", value);
      }
    }
    
    /// <summary>
    /// The driver class name is stored as text only; nothing in this builder loads or checks the
    /// class.
    /// </summary>
    [DisplayName("Cache Driver")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("The driver class of a JDBC driver. The specified driver is used to connect to the target database for all caching operations.")]
    [Category("Caching")]
    
    public string CacheDriver {
      get { return PropertyManagerInternal.DatabaseName; }
      set {
        PropertyManagerInternal.DatabaseName = value;
        SetValue("Cache Driver", value);
      }
    }
    
    /// <summary>
    /// The %APPDATA% in the default is literal text, and nothing in this builder expands
    /// environment variables. Editor attaches FolderSelector as the grid's editor for this value.
    /// </summary>
    [DisplayName("Cache Location")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("%APPDATA%\\EvdeFen\\Microsoft SharePoint Excel Data Provider")]
    [Description("Specifies the path to the cache when caching to a file.")]
    [Editor(typeof(FolderSelector), typeof(UITypeEditor))]
    [Category("Caching")]
    
    public string CacheLocation {
      get { return PropertyManagerInternal.Schema; }
      set {
        PropertyManagerInternal.Schema = value;
        SetValue("Cache Location", value);
      }
    }
    
    /// <summary>
    /// Set true, the getter returns whatever the ProviderBase member holds, so a later
    /// ConnectionString assignment that omits this setting yields that new instance's value
    /// instead.
    /// </summary>
    [DisplayName("Cache Metadata")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(false)]
    [Description("Determines whether the provider caches table metadata to a file-based cache database.")]
    [Category("Caching")]
    
    public bool CacheMetadata {
      get { return PropertyManagerInternal.UseWindowsAuth; }
      set {
        PropertyManagerInternal.UseWindowsAuth = value;
        SetValue("Cache Metadata", value);
      }
    }
    
    /// <summary>
    /// The provider namespace is stored as text; this builder does not check that such a provider
    /// is installed.
    /// </summary>
    [DisplayName("Cache Provider")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("The namespace of an ADO.NET provider. The specified provider is used as the target database for all caching operations.")]
    [Category("Caching")]
    
    public string CacheProvider {
      get { return PropertyManagerInternal.ProxyHost; }
      set {
        PropertyManagerInternal.ProxyHost = value;
        SetValue("Cache Provider", value);
      }
    }
    
    /// <summary>
    /// The tolerance is in seconds, per the description: the designer default of 600 allows ten
    /// minutes of staleness.
    /// </summary>
    [DisplayName("Cache Tolerance")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(600)]
    [Description("The tolerance, in seconds, for stale data in the specified cache database.")]
    [Category("Caching")]
    
    public int CacheTolerance {
      get { return PropertyManagerInternal.ProxyPort; }
      set {
        PropertyManagerInternal.ProxyPort = value;
        SetValue("Cache Tolerance", value);
      }
    }
    
    /// <summary>
    /// A plain string passed through unchanged; an empty string is stored as an empty entry rather
    /// than removing the setting.
    /// </summary>
    [DisplayName("Default Domain")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("This property is used for the Oracle Database Gateway for ODBC.")]
    [Category("")]
    
    public string DefaultDomain {
      get { return PropertyManagerInternal.ProxyUser; }
      set {
        PropertyManagerInternal.ProxyUser = value;
        SetValue("Default Domain", value);
      }
    }
    
    /// <summary>
    /// The table definitions are kept as one string and are not parsed by this builder.
    /// </summary>
    [DisplayName("Define Tables")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("Define the tables within a spreadsheet.")]
    [Category("Connection")]
    
    public string DefineTables {
      get { return PropertyManagerInternal.ProxyPassword; }
      set {
        PropertyManagerInternal.ProxyPassword = value;
        SetValue("Define Tables", value);
      }
    }
    
    [DisplayName("Enable Foreign Key Detection")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(false)]
    [Description("Whether to detect the foreign keys in ODBC.")]
    [Category("")]
    
    public bool EnableForeignKeyDetection {
      get { return PropertyManagerInternal.AutoCommit; }
      set {
        PropertyManagerInternal.AutoCommit = value;
        SetValue("Enable Foreign Key Detection", value);
      }
    }
    
    /// <summary>
    /// With Folder and Library, this names the workbook to open. The setter does not check that the
    /// file exists, and the value is forwarded even when it is empty.
    /// </summary>
    [DisplayName("File")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("The name of the Excel file to which to connect.")]
    [MyBrowsable]
    [Category("Connection")]
    
    public string File {
      get { return PropertyManagerInternal.Charset; }
      set {
        PropertyManagerInternal.Charset = value;
        SetValue("File", value);
      }
    }
    
    /// <summary>
    /// PasswordPropertyText masks the value in the property grid only. The text is still stored in
    /// the base dictionary and appears in the ConnectionString getter's output.
    /// </summary>
    [DisplayName("Firewall Password")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("Specifies the password of the user account authenticating to a proxy-based firewall.")]
    [PasswordPropertyText(true)]
    [Category("Firewall")]
    
    public string FirewallPassword {
      get { return PropertyManagerInternal.Locale; }
      set {
        PropertyManagerInternal.Locale = value;
        SetValue("Firewall Password", value);
      }
    }
    
    /// <summary>
    /// Designer default 0. The setter takes any int, so a value outside the TCP port range 0 to
    /// 65535 is not rejected here.
    /// </summary>
    [DisplayName("Firewall Port")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(0)]
    [Description("Specifies the TCP port to be used for a proxy-based firewall.")]
    [Category("Firewall")]
    
    public int FirewallPort {
      get { return PropertyManagerInternal.TimeoutSeconds; }
      set {
        PropertyManagerInternal.TimeoutSeconds = value;
        SetValue("Firewall Port", value);
      }
    }
    
    [DisplayName("Firewall Server")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources.")]
    [Category("Firewall")]
    
    public string FirewallServer {
      get { return PropertyManagerInternal.Culture; }
      set {
        PropertyManagerInternal.Culture = value;
        SetValue("Firewall Server", value);
      }
    }
    
    /// <summary>
    /// CandidateValue lists NONE, TUNNEL, SOCKS4 and SOCKS5, but the setter stores any text
    /// unchanged, including a different case such as "socks5".
    /// </summary>
    [DisplayName("Firewall Type")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("NONE")]
    [Description("Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall.")]
    [TypeConverter(typeof(ExcelServicesConnectionStringBuilderConverter))]
    [CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
    [Category("Firewall")]
    
    public string FirewallType {
      get { return PropertyManagerInternal.Filter; }
      set {
        PropertyManagerInternal.Filter = value;
        SetValue("Firewall Type", value);
      }
    }
    
    [DisplayName("Firewall User")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("Identifies the user ID of the account authenticating to a proxy-based firewall.")]
    [Category("Firewall")]
    
    public string FirewallUser {
      get { return PropertyManagerInternal.Sort; }
      set {
        PropertyManagerInternal.Sort = value;
        SetValue("Firewall User", value);
      }
    }
    
    /// <summary>
    /// Paired with File through the description; the two settings are stored separately and are not
    /// joined into a path here.
    /// </summary>
    [DisplayName("Folder")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("The folder containing the workbook specified by the File property.")]
    [Category("Connection")]
    
    public string Folder {
      get { return PropertyManagerInternal.Table; }
      set {
        PropertyManagerInternal.Table = value;
        SetValue("Folder", value);
      }
    }
    
    /// <summary>
    /// Defaults to true in the metadata, so the first row is taken as column names unless this is
    /// set to false.
    /// </summary>
    [DisplayName("Header")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(true)]
    [Description("Indicates whether the first row should be used as a column header when using the REST API.")]
    [Category("Connection")]
    
    public bool Header {
      get { return PropertyManagerInternal.ReadOnlyMode; }
      set {
        PropertyManagerInternal.ReadOnlyMode = value;
        SetValue("Header", value);
      }
    }
    
    [DisplayName("Ignore Calc Error")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(true)]
    [Description("Indicates whether to ignore errors that occurred during the calculation.")]
    [Category("Connection")]
    
    public bool IgnoreCalcError {
      get { return PropertyManagerInternal.CacheEnabled; }
      set {
        PropertyManagerInternal.CacheEnabled = value;
        SetValue("Ignore Calc Error", value);
      }
    }
    
    /// <summary>
    /// Another bool setting; the base dictionary receives "True" or "False" through the
    /// current-culture conversion in SetValue.
    /// </summary>
    [DisplayName("Include Dual Table")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(false)]
    [Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
    [Category("")]
    
    public bool IncludeDualTable {
      get { return PropertyManagerInternal.Verbose; }
      set {
        PropertyManagerInternal.Verbose = value;
        SetValue("Include Dual Table", value);
      }
    }
    
    [DisplayName("Include Navigation Parent Columns")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(true)]
    [Description("Indicates if navigation parent columns should be included on navigation views.")]
    [Category("")]
    
    public bool IncludeNavigationParentColumns {
      get { return PropertyManagerInternal.Logging; }
      set {
        PropertyManagerInternal.Logging = value;
        SetValue("Include Navigation Parent Columns", value);
      }
    }
    
    /// <summary>
    /// The Kerberos settings in this group are each plain strings passed through to their
    /// ProviderBase member; none is validated or combined with another here.
    /// </summary>
    [DisplayName("Kerberos KDC")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("The Kerberos Key Distribution Center (KDC) service used to authenticate the user.")]
    [Category("Kerberos")]
    
    public string KerberosKDC {
      get { return PropertyManagerInternal.LogPath; }
      set {
        PropertyManagerInternal.LogPath = value;
        SetValue("Kerberos KDC", value);
      }
    }
    
    [DisplayName("Kerberos Keytab File")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("The Keytab file containing your pairs of Kerberos principals and encrypted keys.")]
    [Category("Kerberos")]
    
    public string KerberosKeytabFile {
      get { return PropertyManagerInternal.Catalog; }
      set {
        PropertyManagerInternal.Catalog = value;
        SetValue("Kerberos Keytab File", value);
      }
    }
    
    [DisplayName("Kerberos Realm")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("The Kerberos Realm used to authenticate the user.")]
    [Category("Kerberos")]
    
    public string KerberosRealm {
      get { return PropertyManagerInternal.Domain; }
      set {
        PropertyManagerInternal.Domain = value;
        SetValue("Kerberos Realm", value);
      }
    }
    
    [DisplayName("Kerberos Service KDC")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("The Kerberos KDC of the service.")]
    [Category("Kerberos")]
    
    public string KerberosServiceKDC {
      get { return PropertyManagerInternal.Realm; }
      set {
        PropertyManagerInternal.Realm = value;
        SetValue("Kerberos Service KDC", value);
      }
    }
    
    [DisplayName("Kerberos Service Realm")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("The Kerberos realm of the service.")]
    [Category("Kerberos")]
    
    public string KerberosServiceRealm {
      get { return PropertyManagerInternal.Token; }
      set {
        PropertyManagerInternal.Token = value;
        SetValue("Kerberos Service Realm", value);
      }
    }
    
    [DisplayName("Kerberos SPN")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("The service principal name (SPN) for the Kerberos Domain Controller.")]
    [Category("Kerberos")]
    
    public string KerberosSPN {
      get { return PropertyManagerInternal.ApiKey; }
      set {
        PropertyManagerInternal.ApiKey = value;
        SetValue("Kerberos SPN", value);
      }
    }
    
    [DisplayName("Kerberos Ticket Cache")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("The full file path to an MIT Kerberos credential cache file.")]
    [Category("Kerberos")]
    
    public string KerberosTicketCache {
      get { return PropertyManagerInternal.Endpoint; }
      set {
        PropertyManagerInternal.Endpoint = value;
        SetValue("Kerberos Ticket Cache", value);
      }
    }
    
    /// <summary>
    /// The description gives the format host/user@realm; the setter does not parse or check that
    /// shape.
    /// </summary>
    [DisplayName("Kerberos User")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("The principal name for the Kerberos Domain Controller. Used in the format host/user@realm.")]
    [Category("Kerberos")]
    
    public string KerberosUser {
      get { return PropertyManagerInternal.Region; }
      set {
        PropertyManagerInternal.Region = value;
        SetValue("Kerberos User", value);
      }
    }

    /// <summary>
    /// Stored as text; an empty value is kept as an empty entry in the base dictionary.
    /// </summary>
    [DisplayName("Library")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("The Document Library to which to connect.")]
    [Category("Connection")]
    
    public string Library {
      get { return PropertyManagerInternal.Tenant; }
      set {
        PropertyManagerInternal.Tenant = value;
        SetValue("Library", value);
      }
    }
    
    /// <summary>
    /// The designer default is 255 characters for a key column; any int is accepted, including 0
    /// and negatives.
    /// </summary>
    [DisplayName("Limit Key Size")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(255)]
    [Description("The maximum length of a primary key column.")]
    [Category("")]
    
    public int LimitKeySize {
      get { return PropertyManagerInternal.RetryCount; }
      set {
        PropertyManagerInternal.RetryCount = value;
        SetValue("Limit Key Size", value);
      }
    }
    
    /// <summary>
    /// The default path is literal text containing %APPDATA%. The description allows an absolute or
    /// a relative path, and nothing here resolves either form.
    /// </summary>
    [DisplayName("Location")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("%APPDATA%\\EvdeFen\\Microsoft SharePoint Excel Data Provider\\Schema")]
    [Description("Specifies the location of a directory containing schema files that define tables, views, and stored procedures. Depending on your service's requirements, this may be expressed as either an absolute path or a relative path.")]
    [Editor(typeof(FolderSelector), typeof(UITypeEditor))]
    [Category("Schema")]
    
    public string Location {
      get { return PropertyManagerInternal.Alias; }
      set {
        PropertyManagerInternal.Alias = value;
        SetValue("Location", value);
      }
    }
    
    /// <summary>
    /// Editor attaches FileSelector as the grid's editor; the path is stored as typed and nothing
    /// here creates or checks the file.
    /// </summary>
    [DisplayName("Logfile")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("Specifes the file path to the log file where the provider records its activities, such as authentication, query execution, and connection details.")]
    [Editor(typeof(FileSelector), typeof(UITypeEditor))]
    [Category("Logging")]
    
    public string Logfile {
      get { return PropertyManagerInternal.Label; }
      set {
        PropertyManagerInternal.Label = value;
        SetValue("Logfile", value);
      }
    }
    
    /// <summary>
    /// A semicolon-separated module list is held as one string; an empty string leaves it empty
    /// here, and the description says all modules are then logged.
    /// </summary>
    [DisplayName("Log Modules")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged.")]
    [Category("Logging")]
    
    public string LogModules {
      get { return PropertyManagerInternal.Description; }
      set {
        PropertyManagerInternal.Description = value;
        SetValue("Log Modules", value);
      }
    }
    
    [DisplayName("Map Bigint To Varchar")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(false)]
    [Description("This property controls whether or not the bigint type maps to SQL_VARCHAR instead of SQL_BIGINT. This property is false by default.")]
    [Category("")]
    
    public bool MapBigintToVarchar {
      get { return PropertyManagerInternal.Strict; }
      set {
        PropertyManagerInternal.Strict = value;
        SetValue("Map Bigint To Varchar", value);
      }
    }
    
    [DisplayName("Map To Int")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(false)]
    [Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. This property is false by default.")]
    [Category("")]
    
    public bool MapToInt {
      get { return PropertyManagerInternal.Compress; }
      set {
        PropertyManagerInternal.Compress = value;
        SetValue("Map To Int", value);
      }
    }
    
    [DisplayName("Map To Long Varchar")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("-1")]
    [Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
    [Category("")]
    
    public string MapToLongVarchar {
      get { return PropertyManagerInternal.Encoding; }
      set {
        PropertyManagerInternal.Encoding = value;
        SetValue("Map To Long Varchar", value);
      }
    }
    
    [DisplayName("Map To WVarchar")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(true)]
    [Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. This property is set by default.")]
    [Category("")]
    
    public bool MapToWVarchar {
      get { return PropertyManagerInternal.Pooling; }
      set {
        PropertyManagerInternal.Pooling = value;
        SetValue("Map To WVarchar", value);
      }
    }
    
    [DisplayName("Maximum Column Size")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(16000)]
    [Description("The maximum column size.")]
    [Category("")]
    
    public int MaximumColumnSize {
      get { return PropertyManagerInternal.PoolSize; }
      set {
        PropertyManagerInternal.PoolSize = value;
        SetValue("Maximum Column Size", value);
      }
    }
    
    /// <summary>
    /// An int with designer default -1; the setter takes any value without a check.
    /// </summary>
    [DisplayName("Max Log File Count")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(-1)]
    [Description("Specifies the maximum number of log files the provider retains. When the limit is reached, the oldest log file is deleted to make space for a new one.")]
    [Category("Logging")]
    
    public int MaxLogFileCount {
      get { return PropertyManagerInternal.MaxRows; }
      set {
        PropertyManagerInternal.MaxRows = value;
        SetValue("Max Log File Count", value);
      }
    }
    
    /// <summary>
    /// A size string such as "100MB" or "10 MB" is kept as text; no parsing into bytes happens
    /// here, so any text is accepted.
    /// </summary>
    [DisplayName("Max Log File Size")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("100MB")]
    [Description("Specifies the maximum size of a single log file in bytes. For example, '10 MB'. When the file reaches the limit, the provider creates a new log file with the date and time appended to the name.")]
    [Category("Logging")]
    
    public string MaxLogFileSize {
      get { return PropertyManagerInternal.Query; }
      set {
        PropertyManagerInternal.Query = value;
        SetValue("Max Log File Size", value);
      }
    }
    
    /// <summary>
    /// Typed as string although it holds a row count: the default "-1" is text, and a value such as
    /// "abc" is stored without complaint.
    /// </summary>
    [DisplayName("Max Rows")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("-1")]
    [Description("Limits the number of rows returned rows when no aggregation or group by is used in the query. This helps avoid performance issues at design time.")]
    [Category("Connection")]
    
    public string MaxRows {
      get { return PropertyManagerInternal.Prefix; }
      set {
        PropertyManagerInternal.Prefix = value;
        SetValue("Max Rows", value);
      }
    }
    
    [DisplayName("Offline")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(false)]
    [Description("Get the data from the specified cache database instead of live Excel Services data.")]
    [Category("Caching")]
    
    public bool Offline {
      get { return PropertyManagerInternal.Trace; }
      set {
        PropertyManagerInternal.Trace = value;
        SetValue("Offline", value);
      }
    }
    
    /// <summary>
    /// The semicolon-separated list is a single value to this builder. It is not split into
    /// separate settings, so its inner names never pass through TrySetValue.
    /// </summary>
    [DisplayName("Other")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("Specifies additional hidden properties for specific use cases. These are not required for typical provider functionality. Use a semicolon-separated list to define multiple properties.")]
    [Category("")]
    
    public string Other {
      get { return PropertyManagerInternal.Scope; }
      set {
        PropertyManagerInternal.Scope = value;
        SetValue("Other", value);
      }
    }
    
    /// <summary>
    /// Masked in the grid by PasswordPropertyText, yet stored in plain text in the base dictionary
    /// and emitted by the ConnectionString getter like any other setting.
    /// </summary>
    [DisplayName("Password")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("The password of the account used to authenticate to the server.")]
    [PasswordPropertyText(true)]
    [MyBrowsable]
    [Category("Authentication")]
    
    public string Password {
      get { return PropertyManagerInternal.Mode; }
      set {
        PropertyManagerInternal.Mode = value;
        SetValue("Password", value);
      }
    }
    
    /// <summary>
    /// CandidateValue offers BASIC, DIGEST, NONE, NEGOTIATE, NTLM and PROPRIETARY; the setter does
    /// not compare the value against that list.
    /// </summary>
    [DisplayName("Proxy Auth Scheme")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("BASIC")]
    [Description("Specifies the authentication method the provider uses when authenticating to the proxy server specified in the ProxyServer connection property.")]
    [TypeConverter(typeof(ExcelServicesConnectionStringBuilderConverter))]
    [CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
    [Category("Proxy")]
    
    public string ProxyAuthScheme {
      get { return PropertyManagerInternal.Version; }
      set {
        PropertyManagerInternal.Version = value;
        SetValue("Proxy Auth Scheme", value);
      }
    }
    
    [DisplayName("Proxy Auto Detect")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(true)]
    [Description("Specifies whether the provider checks your system proxy settings for existing proxy server configurations, rather than using a manually specified proxy server.")]
    [Category("Proxy")]
    
    public bool ProxyAutoDetect {
      get { return PropertyManagerInternal.Secure; }
      set {
        PropertyManagerInternal.Secure = value;
        SetValue("Proxy Auto Detect", value);
      }
    }
    
    [DisplayName("Proxy Exceptions")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the proxy server set in the ProxyServer connection property.")]
    [Category("Proxy")]
    
    public string ProxyExceptions {
      get { return PropertyManagerInternal.Referrer; }
      set {
        PropertyManagerInternal.Referrer = value;
        SetValue("Proxy Exceptions", value);
      }
    }
    
    [DisplayName("Proxy Password")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("The password associated with the user specified in the ProxyUser connection property.")]
    [PasswordPropertyText(true)]
    [Category("Proxy")]
    
    public string ProxyPassword {
      get { return PropertyManagerInternal.Origin; }
      set {
        PropertyManagerInternal.Origin = value;
        SetValue("Proxy Password", value);
      }
    }
    
    /// <summary>
    /// Designer default 80. The int goes into the base dictionary as text, so 8080 is stored as
    /// "8080".
    /// </summary>
    [DisplayName("Proxy Port")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(80)]
    [Description("The TCP port on your specified proxy server (set in the ProxyServer connection property) that has been reserved for routing HTTP traffic to and from the client.")]
    [Category("Proxy")]
    
    public int ProxyPort {
      get { return PropertyManagerInternal.BatchSize; }
      set {
        PropertyManagerInternal.BatchSize = value;
        SetValue("Proxy Port", value);
      }
    }
    
    [DisplayName("Proxy Server")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("The hostname or IP address of the proxy server that you want to route HTTP traffic through.")]
    [Category("Proxy")]
    
    public string ProxyServer {
      get { return PropertyManagerInternal.Path; }
      set {
        PropertyManagerInternal.Path = value;
        SetValue("Proxy Server", value);
      }
    }
    
    /// <summary>
    /// The four candidate values are not enforced; the text reaches ProviderBase exactly as given.
    /// </summary>
    [DisplayName("Proxy SSL Type")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("AUTO")]
    [Description("The SSL type to use when connecting to the proxy server specified in the ProxyServer connection property.")]
    [TypeConverter(typeof(ExcelServicesConnectionStringBuilderConverter))]
    [CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
    [Category("Proxy")]
    
    public string ProxySSLType {
      get { return PropertyManagerInternal.Route; }
      set {
        PropertyManagerInternal.Route = value;
        SetValue("Proxy SSL Type", value);
      }
    }
    
    [DisplayName("Proxy User")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("The username of a user account registered with the proxy server specified in the ProxyServer connection property.")]
    [Category("Proxy")]
    
    public string ProxyUser {
      get { return PropertyManagerInternal.Header; }
      set {
        PropertyManagerInternal.Header = value;
        SetValue("Proxy User", value);
      }
    }
    
    /// <summary>
    /// Expected in the form "TableName=ColumnName;TableName=ColumnName", but it is stored as one
    /// string and its inner '=' and ';' are not interpreted here.
    /// </summary>
    [DisplayName("Pseudo Columns")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("Specifies the pseudocolumns to expose as table columns. Use the format 'TableName=ColumnName;TableName=ColumnName'. The default is an empty string, which disables this property.")]
    [Category("")]
    
    public string PseudoColumns {
      get { return PropertyManagerInternal.Cookie; }
      set {
        PropertyManagerInternal.Cookie = value;
        SetValue("Pseudo Columns", value);
      }
    }
    
    /// <summary>
    /// The scan depth defaults to 50 rows in the metadata; 0 or a negative value is accepted by the
    /// setter.
    /// </summary>
    [DisplayName("Row Scan Depth")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(50)]
    [Description("The maximum number of rows to scan to look for the columns available in a table.")]
    [Category("")]
    
    public int RowScanDepth {
      get { return PropertyManagerInternal.Attempts; }
      set {
        PropertyManagerInternal.Attempts = value;
        SetValue("Row Scan Depth", value);
      }
    }
    
    [DisplayName("RTK")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("Specifies the runtime key for licensing the provider. If unset or invalid, the provider defaults to the standard licensing method. Use this property only in environments where the standard licensing method is unsupported or requires a runtime key.")]
    [Category("")]
    
    public string RTK {
      get { return PropertyManagerInternal.Signature; }
      set {
        PropertyManagerInternal.Signature = value;
        SetValue("RTK", value);
      }
    }
    
    /// <summary>
    /// The candidate values contain a space, and that space stays in the stored value: only key
    /// names lose their whitespace, never values.
    /// </summary>
    [DisplayName("Share Point Version")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("SharePoint 2013")]
    [Description("The version of the SharePoint server to which you are connecting.")]
    [TypeConverter(typeof(ExcelServicesConnectionStringBuilderConverter))]
    [CandidateValue("SharePoint 2013,SharePoint 2010")]
    [MyBrowsable]
    [Category("Authentication")]
    
    public string SharePointVersion {
      get { return PropertyManagerInternal.Salt; }
      set {
        PropertyManagerInternal.Salt = value;
        SetValue("Share Point Version", value);
      }
    }
    
    /// <summary>
    /// Applies when UseRESTAPI is true, per the description. Setting it does not change UseRESTAPI.
    /// </summary>
    [DisplayName("Show Empty Rows")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(true)]
    [Description("Indicates whether or not the empty rows should be pushed when UseRESTAPI = true.")]
    [Category("")]
    
    public bool ShowEmptyRows {
      get { return PropertyManagerInternal.Enabled; }
      set {
        PropertyManagerInternal.Enabled = value;
        SetValue("Show Empty Rows", value);
      }
    }
    
    /// <summary>
    /// MultilineStringEditor lets a multi-line certificate be entered in the grid, and the line
    /// breaks are kept in the stored string.
    /// </summary>
    [DisplayName("SSL Server Cert")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("Specifies the certificate to be accepted from the server when connecting using TLS/SSL.")]
    [Editor(typeof (MultilineStringEditor), typeof (UITypeEditor))]
    [Category("SSL")]
    
    public string SSLServerCert {
      get { return PropertyManagerInternal.Template; }
      set {
        PropertyManagerInternal.Template = value;
        SetValue("SSL Server Cert", value);
      }
    }
    
    [DisplayName("SSO Domain")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("The domain of the user when using single sign-on (SSO).")]
    [Category("SSO")]
    
    public string SSODomain {
      get { return PropertyManagerInternal.Format; }
      set {
        PropertyManagerInternal.Format = value;
        SetValue("SSO Domain", value);
      }
    }
    
    [DisplayName("SSO Login URL")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("The identity provider's login URL.")]
    [Category("SSO")]
    
    public string SSOLoginURL {
      get { return PropertyManagerInternal.Separator; }
      set {
        PropertyManagerInternal.Separator = value;
        SetValue("SSO Login URL", value);
      }
    }
    
    [DisplayName("SSO Properties")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("Additional properties required to connect to the identity provider, formatted as a semicolon-separated list.")]
    [Category("SSO")]
    
    public string SSOProperties {
      get { return PropertyManagerInternal.Delimiter; }
      set {
        PropertyManagerInternal.Delimiter = value;
        SetValue("SSO Properties", value);
      }
    }
    
    [DisplayName("STSURL")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("The URL of the security token service (STS) when using Single Sign On (SSO).")]
    [Category("Authentication")]
    
    public string STSURL {
      get { return PropertyManagerInternal.Quote; }
      set {
        PropertyManagerInternal.Quote = value;
        SetValue("STSURL", value);
      }
    }
    
    [DisplayName("Tables")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC .")]
    [Category("Schema")]
    
    public string Tables {
      get { return PropertyManagerInternal.Escape; }
      set {
        PropertyManagerInternal.Escape = value;
        SetValue("Tables", value);
      }
    }
    
    /// <summary>
    /// Seconds, default 60, and 0 disables the timeout per the description; negative values are not
    /// rejected by the setter.
    /// </summary>
    [DisplayName("Timeout")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(60)]
    [Description("Specifies the maximum time, in seconds, that the provider waits for a server response before throwing a timeout error. The default is 60 seconds. Set to 0 to disable the timeout.")]
    [Category("")]
    
    public int Timeout {
      get { return PropertyManagerInternal.Limit; }
      set {
        PropertyManagerInternal.Limit = value;
        SetValue("Timeout", value);
      }
    }
    
    [DisplayName("Type Detection Scheme")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("RowScan")]
    [Description("Determines how to determine the data type of columns.")]
    [TypeConverter(typeof(ExcelServicesConnectionStringBuilderConverter))]
    [CandidateValue("None,RowScan")]
    [Category("Connection")]
    
    public string TypeDetectionScheme {
      get { return PropertyManagerInternal.Offset; }
      set {
        PropertyManagerInternal.Offset = value;
        SetValue("Type Detection Scheme", value);
      }
    }
    
    [DisplayName("Upper Case Identifiers")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(false)]
    [Description("This property reports all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
    [Category("")]
    
    public bool UpperCaseIdentifiers {
      get { return PropertyManagerInternal.Indexed; }
      set {
        PropertyManagerInternal.Indexed = value;
        SetValue("Upper Case Identifiers", value);
      }
    }
    
    [DisplayName("URL")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("The base URL for a site or site collection.")]
    [MyBrowsable]
    [Category("Authentication")]
    
    public string URL {
      get { return PropertyManagerInternal.Collation; }
      set {
        PropertyManagerInternal.Collation = value;
        SetValue("URL", value);
      }
    }
    
    [DisplayName("Use NTLMV1")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(false)]
    [Description("Determines whether the driver will attempt to connect with NTLMv1 or NTLMv2 (default).")]
    [Category("Authentication")]
    
    public bool UseNTLMV1 {
      get { return PropertyManagerInternal.Readable; }
      set {
        PropertyManagerInternal.Readable = value;
        SetValue("Use NTLMV1", value);
      }
    }
    
    [DisplayName("User")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("The username of the account used to authenticate to the server.")]
    [MyBrowsable]
    [Category("Authentication")]
    
    public string User {
      get { return PropertyManagerInternal.Sheet; }
      set {
        PropertyManagerInternal.Sheet = value;
        SetValue("User", value);
      }
    }
    
    [DisplayName("User Defined Views")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("Specifies a filepath to a JSON configuration file defining custom views. The provider automatically detects and uses the views specified in this file.")]
    [Category("")]
    
    public string UserDefinedViews {
      get { return PropertyManagerInternal.Range; }
      set {
        PropertyManagerInternal.Range = value;
        SetValue("User Defined Views", value);
      }
    }
    
    /// <summary>
    /// Header and ShowEmptyRows are described as depending on this flag, but the setter here
    /// changes only this one setting.
    /// </summary>
    [DisplayName("Use RESTAPI")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(true)]
    [Description("Whether or not the REST API is used for retrieving data.")]
    [Category("Connection")]
    
    public bool UseRESTAPI {
      get { return PropertyManagerInternal.Flagged; }
      set {
        PropertyManagerInternal.Flagged = value;
        SetValue("Use RESTAPI", value);
      }
    }
    
    /// <summary>
    /// A string even though the description gives levels 1 to 5; "9" or "high" would be stored
    /// without a range check.
    /// </summary>
    [DisplayName("Verbosity")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("1")]
    [Description("Specifies the verbosity level of the log file, which controls the amount of detail logged. Supported values range from 1 to 5.")]
    [Category("Logging")]
    
    public string Verbosity {
      get { return PropertyManagerInternal.Owner; }
      set {
        PropertyManagerInternal.Owner = value;
        SetValue("Verbosity", value);
      }
    }
    
    [DisplayName("Views")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("Optional setting that restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC .")]
    [Category("Schema")]
    
    public string Views {
      get { return PropertyManagerInternal.Group; }
      set {
        PropertyManagerInternal.Group = value;
        SetValue("Views", value);
      }
    }
    
    /// <summary>
    /// Every lookup and assignment by name goes through TryGetValue or TrySetValue, so names are
    /// matched after whitespace is stripped and the text is lowercased. "Auth Scheme", "AuthScheme"
    /// and "auth scheme" all reach the same setting.
    /// </summary>
    public override object this[string key] {
      get {
        object value = null;
        // A hidden-list name or a "_persist_" name with nothing stored still succeeds here and
        // returns null instead of throwing.
        if (TryGetValue(key, out value)) {
          return value;
        }
        else {
          throw InvalidKeyword(key);
        }
      }
      set {
        // TrySetValue returns false for names unknown to ProviderBase that are neither on the
        // hidden list nor start with "_persist_".
        if (!TrySetValue(key, value)) {
          throw InvalidKeyword(key);
        }
      }
    }

    /// <summary>
    /// Resets the ProviderBase values and drops the hidden settings and the user input map. The
    /// base dictionary is cleared too; the ProviderBase instance and the cached Keys are left in
    /// place.
    /// </summary>
    public override void Clear() {
      // This runs at the start of every base ConnectionString assignment, so the hidden settings
      // and user-input entries afterwards hold only what the latest text supplies.
      base.Clear();
      // Reset acts on the current instance; if none exists yet, this access creates one with no
      // platform.
      PropertyManagerInternal.Reset();
      _undocumentedProperties = null;
      _userInputProperties = null;
    }

    public override ICollection Keys {
      get {
        // Built once from the ProviderBase present at first use. A later ConnectionString
        // assignment that picks another platform does not rebuild this collection.
        if (_validKeyWords == null) {
          List<string> keyWords = PropertyManagerInternal.GetKeys();
          _validKeyWords = new ReadOnlyCollection<string>(keyWords.ToArray());
        }
        return _validKeyWords;
      }
    }

    public override bool Remove(string key) {
      // Hidden settings are tried first, using the same normalized form that TrySetValue stored,
      // so "Use ETags" removes the entry "useetags".
      if (UndocumentedProperties.Remove(regex.Replace(key, string.Empty).ToLowerInvariant())) {
        return true;
      }
      // Returns true only when the base builder removed the key and the ProviderBase recognises
      // it; IsKnown then puts that setting back to its default. The base entry is removed even
      // when the method then returns false.
      string displayName = PropertyManagerInternal.GetSetting(regex.Replace(key, string.Empty).ToLowerInvariant());
      // GetSetting maps the normalized name back to the name under which the base entry was
      // written. When it yields nothing, the caller's text is tried as given.
      key = string.IsNullOrEmpty(displayName) ? key : displayName;
      if (base.Remove(key) && PropertyManagerInternal.IsKnown(key)) {
        return true;
      }
      return false;
    }

    public override bool ContainsKey(string keyword) {
      // The keyword is passed as given, without whitespace stripping. Hidden settings live only in
      // UndocumentedProperties, which this method does not consult.
      if (PropertyManagerInternal.Exists(keyword)) {
        return true;
      }
      return base.ContainsKey(keyword);
    }

    /// <summary>
    /// Finds the platform name in raw settings text, defaulting to "odbc". For example,
    /// "User=a;EvdeFenApp=excel;File=b" gives "excel".
    /// </summary>
    private static string GetPlatform(string connString) {
      // Used when the platform keyword is absent, is not followed by a space or '=', or has no
      // value.
      string platName = "odbc";

      const string KEYWORD = "EvdeFenApp";
      // The search is case-sensitive and looks only at the first occurrence, so a lowercase
      // spelling of the keyword leaves the default in place.
      int keyIndex = connString.IndexOf(KEYWORD);
      int keyLength = KEYWORD.Length;
      // The keyword must be followed directly by a space or '=', so a longer name that only starts
      // with it is skipped. A keyword at the very end of the text, with nothing after it, also
      // keeps the default.
      if (keyIndex > -1 && ((keyIndex + keyLength < connString.Length) && (connString[keyIndex + keyLength] == ' ' || connString[keyIndex + keyLength] == '='))) {
        // The pair ends at the first ';' after the keyword, or at the end of the text when there
        // is none; quoting is not considered when choosing the cut.
        int colonIndex = connString.IndexOf(";", keyIndex);
        string extractedValue = String.Empty;
        if (colonIndex > -1) {
          extractedValue = connString.Substring(keyIndex, colonIndex - keyIndex);
        } else {
          extractedValue = connString.Substring(keyIndex);
        }

        int equalIndex = extractedValue.IndexOf("=");
        // If nothing follows '=', for example "EvdeFenApp=;", the default stays. The value is not
        // trimmed, so "EvdeFenApp= excel" gives " excel", and a space before '=' still works
        // because the search is for the first '='.
        if (equalIndex > -1 && (equalIndex + 1 < extractedValue.Length)) {
          // With the 10-character keyword followed by "=excel", '=' sits at index 10 of the
          // extracted pair and the value starts at index 11, giving "excel".
          platName = extractedValue.Substring(equalIndex + 1);
        }
      }
      return platName;
    }
                    
    private Exception InvalidKeyword(string keyword) {
      // The message has one placeholder, filled with the keyword exactly as the caller passed it,
      // before any normalizing.
      return new ArgumentException(ErrorFactory.Format("Keyword not supported: '{0}'", new object[] { keyword }));
    }

    private void SetValue(string key, object value) {
      // Calls the base indexer directly, bypassing the override, so no normalizing or ProviderBase
      // store happens here; callers pass display names such as "Cache Tolerance". Convert.ToString
      // without a culture uses the current culture, unlike the invariant conversion in the
      // ConnectionString getter.
      base[key] = (value == null) ? null : Convert.ToString(value);

      // "Cache Tolerance" becomes "cachetolerance" in the user-input map, the same form that
      // TryGetValue and TrySetValue use.
      string lowerCaseNormalizedKey = regex.Replace(key, string.Empty).ToLowerInvariant();
      UserInputProperties.Set(lowerCaseNormalizedKey, value);
    }

    public override bool TryGetValue(string key, out object value) {
      // Whitespace is removed anywhere in the name, not only at the ends: " Max Rows " and
      // "MaxRows" both become "maxrows".
      key = regex.Replace(key, string.Empty).ToLowerInvariant();
      value = null;
      // ProviderBase answers first, so a name it knows is never looked up among the hidden
      // settings.
      if (PropertyManagerInternal.TryGetValue(key, out value)) {
        return true;
      } else if (ProviderUndocumentedPropertyList.Contains(key)) {
        if (UndocumentedProperties.ContainsKey(key)) {
          value = UndocumentedProperties[key];
        } else {
          value = null;
        }
        return true;
      } else {
        // A "_persist_" name is accepted on lookup.
        if (key.StartsWith("_persist_")) {
          // As with hidden-list names, an unset "_persist_" name returns true with a null value.
          value = UndocumentedProperties.ContainsKey(key) ? UndocumentedProperties[key] : null;
          return true;
        }
        return false;
      }
    }

    /// <summary>
    /// Created on first use and dropped by Clear. Keys are normalized lowercase names, and the
    /// dictionary compares them ordinally, so only a normalized name finds an entry.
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
    /// Created on first use and dropped by Clear; SetValue is its only writer in this class.
    /// </summary>
    internal NameMap UserInputProperties {
      get {
        if (_userInputProperties == null)
          _userInputProperties = new NameMap();
        return _userInputProperties;
      }
    }

    /// <summary>
    /// Filled once per instance from GetDefaultUndocumentedPropertyList and never changed
    /// afterwards by this class.
    /// </summary>
    private List<string> ProviderUndocumentedPropertyList {
      get {
        if (_providerUndocumentedPropertyList == null) {
          _providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
        }
        return _providerUndocumentedPropertyList;
      }
    }

    private static List<string> GetDefaultUndocumentedPropertyList() {
      // Each entry is already in normalized form, lowercase with no whitespace, so it equals a key
      // after TrySetValue's normalizing. "serialization.format" keeps its dot, because only
      // whitespace is removed. Contains scans this list linearly.
      return new List<string>() { "allownormalizebitasbool"
                      , "allowreadonlycolumnsinupdate"
                      , "appendzerosuffixtodecimal"
                      , "bindonnavigations"
                      , "booleanasbit"
                      , "booleancolumnsize"
                      , "cachecommandtimeout"
                      , "cachedbhaspoolingenabled"
                      , "cacheoptions"
                      , "cacheschema"
                      , "cachestatusconnection"
                      , "cachestatusprovider"
                      , "cachetransactionsize"
                      , "charset"
                      , "checkpromptmode"
                      , "class"
                      , "clientculture"
                      , "columnsize"
                      , "connecttimeout"
                      , "contentbidiformatstr"
                      , "convertdatetimetogmt"
                      , "culture"
                      , "customizeddefaultcatalogname"
                      , "customizeddefaultschemaname"
                      , "customizedlog"
                      , "database"
                      , "dataformat"
                      , "datestringformat"
                      , "datetimestringformat"
                      , "dbtable"
                      , "defaultbinarysize"
                      , "defaultcolumnsize"
                      , "defaultdecimalprecision"
                      , "defaultdecimalscale"
                      , "defaultlongvarcharcolumnsize"
                      , "defaulttimestampscale"
                      , "disabletelemetry"
                      , "driver"
                      , "driverconfigonly"
                      , "emptydatevalue"
                      , "enabledscripttypes"
                      , "enableexecspschemaonlyquery"
                      , "enableloosecriteriaevaluation"
                      , "enablemultipesyncs"
                      , "enablepowerbicriteriamodifier"
                      , "encalgo"
                      , "enciv"
                      , "enckey"
                      , "enckeylen"
                      , "excludeembeddedschemas"
                      , "executestoredprocforschema"
                      , "fetchsize"
                      , "hideconnectionstringinlog"
                      , "hidecustomerdatainexceptions"
                      , "hideproperties"
                      , "identifierquotestring"
                      , "ignoretypeerrors"
                      , "ignoretypes"
                      , "includederivedcolumns"
                      , "includelinkedcolumns"
                      , "includenavigationkeys"
                      , "includesynonyms"
                      , "invariantdecimalstring"
                      , "jar"
                      , "javatruststorepassword"
                      , "javatruststorepath"
                      , "javatruststoreprovider"
                      , "javatruststoretype"
                      , "jdbcdriverclassname"
                      , "jdbcurl"
                      , "logprefix"
                      , "maxbinarysize"
                      , "maxkeycolumnsize"
                      , "maxprecision"
                      , "maxthreads"
                      , "metadatabidiformatstr"
                      , "metadatasources"
                      , "minimumcolumnsize"
                      , "minimumdatetime"
                      , "navigationpropertiesasviews"
                      , "oauthencryptkey"
                      , "odadriverclass"
                      , "odajndiname"
                      , "odapassword"
                      , "odapropertyconfigid"
                      , "odaurl"
                      , "odauser"
                      , "oemkey"
                      , "onlybindonnavigations"
                      , "pli"
                      , "preferreddateformats"
                      , "preferredtimeformats"
                      , "preloaddatalocation"
                      , "prompt"
                      , "providerpermissions"
                      , "pwd"
                      , "query"
                      , "querycache"
                      , "readonly"
                      , "remarksreporting"
                      , "replaceinvaliddateswithnull"
                      , "replaceinvalidtypeswithnull"
                      , "replaceinvalidvalueswithnull"
                      , "replicateignoredeletederrors"
                      , "replicateinterval"
                      , "replicatestartdate"
                      , "reportmetadataexceptions"
                      , "returncatalog"
                      , "returnschema"
                      , "returnviewsastables"
                      , "schemacacheduration"
                      , "selectmethod"
                      , "serialization.format"
                      , "setbigstringtryclob"
                      , "sqldbmsname"
                      , "sslcert"
                      , "ssopassword"
                      , "ssoprovider"
                      , "ssouser"
                      , "storedproceduresasviews"
                      , "supportaccesslinkedmode"
                      , "supportenhancedsql"
                      , "supportnativedatatype"
                      , "supportsbinds"
                      , "supportscatalogsintabledefinitions"
                      , "supportsexpand"
                      , "supportsschemasintabledefinitions"
                      , "testpooledconnection"
                      , "throwskeynotfound"
                      , "timestringformat"
                      , "transactionasbatch"
                      , "uid"
                      , "usecacheinaccesslinkedmode"
                      , "usecolumnlabelascolumnname"
                      , "useetags"
                      , "useidurl"
                      , "useinternalsecurityapi"
                      , "useplatformsslvalidator"
                      , "useragent"
                      , "username"
                      , "userviewsschemaname"
                      , "validatestoredprocedureparameters"
                      , "webservertimeout" 
                      };
    }

    /// <summary>
    /// Assignment order: the ProviderBase first, then the hidden-name list and "_persist_" names.
    /// Any other name is rejected and nothing is stored.
    /// </summary>
    private bool TrySetValue(string key, object value) {
      // "Row Scan Depth" becomes "rowscandepth" before ProviderBase sees it.
      key = regex.Replace(key, string.Empty).ToLowerInvariant();

      if (PropertyManagerInternal.Store(key, value)) {
        string originalKey = PropertyManagerInternal.GetSetting(key);
        // When Store accepts the value but GetSetting yields no name, false is returned, so the
        // indexer throws ArgumentException; whatever Store put into ProviderBase stays there.
        if (StringUtil.IsNullOrEmpty(originalKey)) {
          return false;
        }
        // SetValue gets the name from GetSetting, the same lookup Remove uses. A base entry
        // written here is therefore the one Remove later deletes.
        SetValue(originalKey, value);
        return true;
      } else if (ProviderUndocumentedPropertyList.Contains(key) || key.StartsWith("_persist_")) {
        if (UndocumentedProperties.ContainsKey(key)) {
          UndocumentedProperties[key] = Convert.ToString(value);
        } else {
          UndocumentedProperties.Add(key, Convert.ToString(value));
        }
        return true;
      }
      return false;
    }

    /// <summary>
    /// Cache behind Keys; once set, it is kept for the life of the builder, across Clear calls.
    /// </summary>
    private ReadOnlyCollection<string> _validKeyWords = null;
    private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;
    /// <summary>
    /// Created by PropertyManagerInternal on first use and replaced by each non-empty
    /// ConnectionString assignment.
    /// </summary>
    private ProviderBase _platPropertyManager;
    private Dictionary<string, string> _undocumentedProperties = null;
    private NameMap _userInputProperties = null;
    private List<string> _providerUndocumentedPropertyList = null;
    /// <summary>
    /// Shared by all instances; it matches any run of whitespace, which is removed to normalize
    /// names before any lookup or store.
    /// </summary>
    private static Regex regex = new Regex(@"\s+");

  }
}
