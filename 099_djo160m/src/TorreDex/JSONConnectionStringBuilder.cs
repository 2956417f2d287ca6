/*
 * Holds the options of a JSON data connection as typed properties and keeps a text connection
 * string in step with them through the DbConnectionStringBuilder base dictionary. Each property
 * setter writes its backing field and then, through SetValue, a base dictionary entry named after
 * its display name. Reads go through the fields, while the ConnectionString text is rebuilt from
 * the dictionary. Keys that arrive through the indexer, including the pairs the base parser takes
 * out of a connection string, are stripped of whitespace and matched case-insensitively in
 * TrySetValue. TrySetValue converts the value and calls the matching setter, or, for names on a
 * configurable hidden list, stores the text in a separate dictionary. Clear and Remove reset
 * fields to the defaults the DefaultValue attributes declare, and an empty connection string is
 * replaced by one that sets only Offline.
 */
using TorreDex;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.Common;

namespace TorreDex
{
  /// <summary>
  /// Every option lives twice: once in a typed private field and once as text in the base
  /// dictionary. TryGetValue and the property getters read the field, and ConnectionString reads
  /// the dictionary. DefaultProperty makes a property grid select AutoCache first when it shows
  /// this builder.
  /// </summary>
  [TypeConverter(typeof(JSONConnectionStringBuilderPropertySorter))]
  [DefaultProperty("AutoCache")]
  public class JSONConnectionStringBuilder : DbConnectionStringBuilder
  {
    /// <summary>
    /// Passing an empty string sends construction through the default-string branch of
    /// ConnectionString, so a new builder starts out holding only the Offline entry.
    /// </summary>
    public JSONConnectionStringBuilder() : this("")
    {}

    /// <summary>
    /// Clear runs before the string is applied, so any option not named in connString reads back as
    /// its declared default instead of the type's zero value. Without it, a string property would
    /// read null and MapToWVarchar or ProxyAutoDetect would read false.
    /// </summary>
    public JSONConnectionStringBuilder(string connString)
    {
      // Clear also drops the hidden-option dictionary, so hidden values from nothing earlier can
      // leak in, even though this instance is new.
      Clear();
      // A null or empty argument is not parsed. The property setter swaps it for
      // GetDefaultConnectionString.
      ConnectionString = connString;
    }
    /// <summary>
    /// The text form of the options, kept by the base class. Setting it replaces the contents of
    /// the base dictionary with the parsed pairs.
    /// </summary>
    public string ConnectionString
    {
      get
      {
        // The text is built from base dictionary entries only, so hidden options stored by
        // TrySetValue never appear in it, and fields reset directly by Clear contribute nothing
        // until a setter runs.
        return base.ConnectionString;
      }
      set
      {
        // Empty input is treated the same as null. For example, "" becomes "Offline=False" while
        // Offline is false, so the text is never left blank by this setter.
        if (string.IsNullOrEmpty(value))
        {
          // The default string goes through the same base parser as any other value, so its single
          // pair reaches TrySetValue and sets Offline through its property like user input would.
          base.ConnectionString = GetDefaultConnectionString();
        }
        else
        {
          // The base parser splits the text into key/value pairs and assigns each one through the
          // overridden indexer. A keyword that TrySetValue rejects raises the ArgumentException
          // from InvalidKeyword, and a bad boolean raises FormatException.
          base.ConnectionString = value;
        }
      }
    }

    /// <summary>
    /// Builds the fallback connection string from the current Offline value and no other option.
    /// </summary>
    public string GetDefaultConnectionString()
    {
      // A bool formats as "True" or "False", so a fresh builder yields "Offline=False".
      // Convert.ToBoolean later reads that back without error because it parses either case.
      return string.Format("Offline={0}", Offline);
    }

    /// <summary>
    /// The scheme used for authentication. Accepted entries are NTLM, BASIC, DIGEST, NONE, or KERBEROSDELEGATION.
    /// </summary>
    [Description("The scheme used for authentication. Accepted entries are NTLM, BASIC, DIGEST, NONE, or KERBEROSDELEGATION.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Connection")]
    [DefaultValue("NONE")]
    [DisplayName("Auth Scheme")]
    public string AuthScheme
    {
      // The getter returns the field, which Clear sets to "NONE". The base dictionary has no "Auth
      // Scheme" entry until the setter has run once.
      get
      {
        return _AuthScheme;
      }
      set
      { 
        // Every property setter follows the same two-step pattern. The field feeds typed reads and
        // TryGetValue, and the dictionary entry written next feeds the ConnectionString text.
        // Dropping either step would leave one of the two views stale.
        _AuthScheme = value;
        // The key is the display name with its space, so the text gains "Auth Scheme=NTLM" after
        // AuthScheme = "NTLM". Remove must be called with that spaced spelling to undo it.
        SetValue("Auth Scheme", value);
      }
    }
    /// <summary>
    /// The AutoCache property controls automatic caching of data.
    /// </summary>
    [Description("The AutoCache property controls automatic caching of data.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Caching")]
    [DefaultValue(false)]
    [DisplayName("Auto Cache")]
    public bool AutoCache
    {
      get
      {
        // The value is returned as a bool. Through the indexer it comes back boxed, not as the
        // "True"/"False" text stored in the base dictionary.
        return _AutoCache;
      }
      set
      { 
        _AutoCache = value;
        // SetValue turns the bool into "True" or "False", and that is the text the connection
        // string shows for this option.
        SetValue("Auto Cache", value);
      }
    }
    /// <summary>
    /// The connection string for the cache database.
    /// </summary>
    [Description("The connection string for the cache database.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Caching")]
    [DefaultValue("")]
    [DisplayName("Cache Connection")]
    public string CacheConnection
    {
      get
      {
        return _CacheConnection;
      }
      set
      { 
        // Stored verbatim as a single value. If it holds its own semicolons or equals signs, the
        // base builder quotes it when it produces the ConnectionString text, so it survives a
        // round trip as one entry.
        _CacheConnection = value;
        SetValue("Cache Connection", value);
      }
    }
    /// <summary>
    /// Specifies the path to the cache when caching to a file.
    /// </summary>
    [Description("Specifies the path to the cache when caching to a file.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Caching")]
    [DefaultValue("")]
    [DisplayName("Cache Location")]
    public string CacheLocation
    {
      get
      {
        return _CacheLocation;
      }
      set
      { 
        // Any path text is accepted. The setter neither checks that it exists nor normalizes it.
        _CacheLocation = value;
        SetValue("Cache Location", value);
      }
    }
    /// <summary>
    /// Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.
    /// </summary>
    [Description("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Caching")]
    [DefaultValue(false)]
    [DisplayName("Cache Metadata")]
    public bool CacheMetadata
    {
      get
      {
        return _CacheMetadata;
      }
      set
      { 
        // Like the other bool options, a later Convert.ToBoolean on the stored text accepts only
        // "true" or "false" in any case.
        _CacheMetadata = value;
        SetValue("Cache Metadata", value);
      }
    }
    /// <summary>
    /// The name of the provider to be used to cache data.
    /// </summary>
    [Description("The name of the provider to be used to cache data.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Caching")]
    [DefaultValue("")]
    [DisplayName("Cache Provider")]
    public string CacheProvider
    {
      get
      {
        return _CacheProvider;
      }
      set
      { 
        // A free-form string. No list of allowed provider names is checked here.
        _CacheProvider = value;
        SetValue("Cache Provider", value);
      }
    }
    /// <summary>
    /// The OAuth callback URL to return to when authenticating. This value must match the callback URL you specify in your app settings.
    /// </summary>
    [Description("The OAuth callback URL to return to when authenticating. This value must match the callback URL you specify in your app settings.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("OAuth")]
    [DefaultValue("")]
    [DisplayName("Callback URL")]
    public string CallbackURL
    {
      get
      {
        return _CallbackURL;
      }
      set
      { 
        // The setter does no URL parsing; malformed text is stored as given.
        _CallbackURL = value;
        SetValue("Callback URL", value);
      }
    }
    /// <summary>
    /// A password, if authentication is required to connect through a firewall.
    /// </summary>
    [Description("A password, if authentication is required to connect through a firewall.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Firewall")]
    [PasswordPropertyText(true)]
    [DefaultValue("")]
    [DisplayName("Firewall Password")]
    public string FirewallPassword
    {
      get
      {
        return _FirewallPassword;
      }
      // PasswordPropertyText only masks the value in a property grid. SetValue still writes it as
      // plain text into the base dictionary, so it appears in the ConnectionString text.
      set
      { 
        _FirewallPassword = value;
        SetValue("Firewall Password", value);
      }
    }
    /// <summary>
    /// The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.
    /// </summary>
    [Description("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Firewall")]
    [DefaultValue("")]
    [DisplayName("Firewall Port")]
    public string FirewallPort
    {
      get
      {
        return _FirewallPort;
      }
      // The port is kept as a string and never parsed here, so "abc" is stored as readily as
      // "8080".
      set
      { 
        _FirewallPort = value;
        SetValue("Firewall Port", value);
      }
    }
    /// <summary>
    /// Specify a firewall name or IP address to authenticate requested connections, if necessary.
    /// </summary>
    [Description("Specify a firewall name or IP address to authenticate requested connections, if necessary.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Firewall")]
    [DefaultValue("")]
    [DisplayName("Firewall Server")]
    public string FirewallServer
    {
      get
      {
        return _FirewallServer;
      }
      set
      { 
        // Stored as given, with no check on host name or address format.
        _FirewallServer = value;
        SetValue("Firewall Server", value);
      }
    }
    /// <summary>
    /// The type of firewall to connect through.
    /// </summary>
    [Description("The type of firewall to connect through.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Firewall")]
    [TypeConverter(typeof(JSONConnectionStringBuilderConverter))]
    [DefaultValue("NONE")]
    [CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
    [DisplayName("Firewall Type")]
    public string FirewallType
    {
      get
      {
        return _FirewallType;
      }
      // The candidate list on the attribute guides editors only. This setter stores any string,
      // and Clear and Remove put back "NONE".
      set
      { 
        _FirewallType = value;
        SetValue("Firewall Type", value);
      }
    }
    /// <summary>
    /// The user name to authenticate with the firewall.
    /// </summary>
    [Description("The user name to authenticate with the firewall.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Firewall")]
    [DefaultValue("")]
    [DisplayName("Firewall User")]
    public string FirewallUser
    {
      get
      {
        return _FirewallUser;
      }
      set
      { 
        // Free text, written to the base dictionary under "Firewall User".
        _FirewallUser = value;
        SetValue("Firewall User", value);
      }
    }
    /// <summary>
    /// Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.
    /// </summary>
    [Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("")]
    [DefaultValue(false)]
    [DisplayName("Include Dual Table")]
    public bool IncludeDualTable
    {
      get
      {
        return _IncludeDualTable;
      }
      set
      { 
        // A bool option whose default, false, is restored by both Clear and Remove.
        _IncludeDualTable = value;
        SetValue("Include Dual Table", value);
      }
    }
    /// <summary>
    /// The maximum length of a primary key column.
    /// </summary>
    [Description("The maximum length of a primary key column.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("")]
    [DefaultValue("255")]
    [DisplayName("Limit Key Size")]
    public string LimitKeySize
    {
      get
      {
        return _LimitKeySize;
      }
      set
      { 
        // Numeric in meaning but held as text. Clear, Remove and the DefaultValue attribute all
        // use "255", so these three must change together.
        _LimitKeySize = value;
        SetValue("Limit Key Size", value);
      }
    }
    /// <summary>
    /// A path to the directory that contains the schema files defining tables, views, and stored procedures.
    /// </summary>
    [Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Schema")]
    [MyBrowsable]
    [Editor(typeof(FolderSelector), typeof(System.Drawing.Design.UITypeEditor))]
    [DefaultValue("")]
    [DisplayName("Location")]
    public string Location
    {
      get
      {
        return _Location;
      }
      set
      { 
        // The FolderSelector editor lets a property grid pick a folder, but code can set any
        // string, and nothing here checks that the folder exists.
        _Location = value;
        SetValue("Location", value);
      }
    }
    /// <summary>
    /// A path to the log file.
    /// </summary>
    [Description("A path to the log file.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Logging")]
    [Editor(typeof(FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
    [DefaultValue("")]
    [DisplayName("Logfile")]
    public string Logfile
    {
      get
      {
        return _Logfile;
      }
      set
      { 
        // The same key, "logfile", also appears on the default hidden list. TrySetValue matches
        // this typed property first.
        _Logfile = value;
        SetValue("Logfile", value);
      }
    }
    /// <summary>
    /// This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default.
    /// </summary>
    [Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("")]
    [DefaultValue(false)]
    [DisplayName("Map To Int")]
    public bool MapToInt
    {
      get
      {
        return _MapToInt;
      }
      set
      { 
        // Defaults to false in Clear, Remove and the DefaultValue attribute alike.
        _MapToInt = value;
        SetValue("Map To Int", value);
      }
    }
    /// <summary>
    /// This property controls whether or not a column is returned as SQL_LONGVARCHAR.
    /// </summary>
    [Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("")]
    [DefaultValue("-1")]
    [DisplayName("Map To Long Varchar")]
    public string MapToLongVarchar
    {
      get
      {
        return _MapToLongVarchar;
      }
      set
      { 
        // Held as text with the default "-1", which Clear and Remove both restore. No numeric
        // parsing happens in this class.
        _MapToLongVarchar = value;
        SetValue("Map To Long Varchar", value);
      }
    }
    /// <summary>
    /// This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default.
    /// </summary>
    [Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("")]
    [DefaultValue(true)]
    [DisplayName("Map To WVarchar")]
    public bool MapToWVarchar
    {
      get
      {
        return _MapToWVarchar;
      }
      set
      { 
        // One of the bool options whose default is true. Clear and Remove reset it to true, so a
        // removal does not mean false.
        _MapToWVarchar = value;
        SetValue("Map To WVarchar", value);
      }
    }
    /// <summary>
    /// The maximum column size.
    /// </summary>
    [Description("The maximum column size.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("")]
    [DefaultValue("16000")]
    [DisplayName("Maximum Column Size")]
    public string MaximumColumnSize
    {
      get
      {
        return _MaximumColumnSize;
      }
      set
      { 
        // The default "16000" is repeated in Clear, Remove and the DefaultValue attribute.
        _MaximumColumnSize = value;
        SetValue("Maximum Column Size", value);
      }
    }
    /// <summary>
    /// A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.
    /// </summary>
    [Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Logging")]
    [DefaultValue("")]
    [DisplayName("Max Log File Size")]
    public string MaxLogFileSize
    {
      get
      {
        return _MaxLogFileSize;
      }
      set
      { 
        // Stored as written, for example "10MB". No size parsing happens in this class.
        _MaxLogFileSize = value;
        SetValue("Max Log File Size", value);
      }
    }
    /// <summary>
    /// The client Id assigned when you register your application with an OAuth authorization server.
    /// </summary>
    [Description("The client Id assigned when you register your application with an OAuth authorization server.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("OAuth")]
    [DefaultValue("")]
    [DisplayName("OAuth Client Id")]
    public string OAuthClientId
    {
      get
      {
        return _OAuthClientId;
      }
      set
      { 
        // Plain text, written to the base dictionary under "OAuth Client Id".
        _OAuthClientId = value;
        SetValue("OAuth Client Id", value);
      }
    }
    /// <summary>
    /// The client secret assigned when you register your application with an OAuth authorization server.
    /// </summary>
    [Description("The client secret assigned when you register your application with an OAuth authorization server.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("OAuth")]
    [DefaultValue("")]
    [DisplayName("OAuth Client Secret")]
    public string OAuthClientSecret
    {
      get
      {
        return _OAuthClientSecret;
      }
      set
      { 
        // Not masked by PasswordPropertyText, unlike the password options, so a property grid
        // shows it as ordinary text.
        _OAuthClientSecret = value;
        SetValue("OAuth Client Secret", value);
      }
    }
    /// <summary>
    /// Use offline mode to get the data from the cache instead of the live source.
    /// </summary>
    [Description("Use offline mode to get the data from the cache instead of the live source.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Caching")]
    [DefaultValue(false)]
    [DisplayName("Offline")]
    public bool Offline
    {
      get
      {
        // This is the field GetDefaultConnectionString formats, so it decides what an empty
        // connection string turns into.
        return _Offline;
      }
      set
      { 
        // The field is written before SetValue, so the stored text and a later
        // GetDefaultConnectionString call agree.
        _Offline = value;
        SetValue("Offline", value);
      }
    }
    /// <summary>
    /// The other parameters necessary to connect to a data source, such as username and password, when applicable.
    /// </summary>
    [Description("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("")]
    [DefaultValue("")]
    [DisplayName("Other")]
    public string Other
    {
      get
      {
        return _Other;
      }
      set
      { 
        // The whole value is kept as one string, even when it holds several name=value parts. The
        // base builder quotes it when it produces the text so it stays a single entry.
        _Other = value;
        SetValue("Other", value);
      }
    }
    /// <summary>
    /// The password used to connect to a remote data source using HTTP.
    /// </summary>
    [Description("The password used to connect to a remote data source using HTTP.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Connection")]
    [PasswordPropertyText(true)]
    [DefaultValue("")]
    [DisplayName("Password")]
    public string Password
    {
      get
      {
        return _Password;
      }
      set
      { 
        // Masked in a property grid only. The text still goes to the base dictionary and into
        // ConnectionString.
        _Password = value;
        SetValue("Password", value);
      }
    }
    /// <summary>
    /// The proxy server authorization scheme (default: BASIC).
    /// </summary>
    [Description("The proxy server authorization scheme (default: BASIC).")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Proxy")]
    [TypeConverter(typeof(JSONConnectionStringBuilderConverter))]
    [DefaultValue("")]
    [CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
    [DisplayName("Proxy Auth Scheme")]
    public string ProxyAuthScheme
    {
      get
      {
        return _ProxyAuthScheme;
      }
      set
      { 
        // The candidate list includes BASIC, but the default here is an empty string in Clear,
        // Remove and the DefaultValue attribute.
        _ProxyAuthScheme = value;
        SetValue("Proxy Auth Scheme", value);
      }
    }
    /// <summary>
    /// This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.
    /// </summary>
    [Description("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Proxy")]
    [DefaultValue(true)]
    [DisplayName("Proxy Auto Detect")]
    public bool ProxyAutoDetect
    {
      get
      {
        return _ProxyAutoDetect;
      }
      set
      { 
        // Defaults to true, and Clear and Remove both restore true.
        _ProxyAutoDetect = value;
        SetValue("Proxy Auto Detect", value);
      }
    }
    /// <summary>
    /// A password, if authenticating with a proxy server.
    /// </summary>
    [Description("A password, if authenticating with a proxy server.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Proxy")]
    [PasswordPropertyText(true)]
    [DefaultValue("")]
    [DisplayName("Proxy Password")]
    public string ProxyPassword
    {
      get
      {
        return _ProxyPassword;
      }
      set
      { 
        // Masked in a property grid, but stored as plain text in the base dictionary like the
        // other options.
        _ProxyPassword = value;
        SetValue("Proxy Password", value);
      }
    }
    /// <summary>
    /// The TCP port for the proxy ProxyServer (default: 80).
    /// </summary>
    [Description("The TCP port for the proxy ProxyServer (default: 80).")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Proxy")]
    [DefaultValue("")]
    [DisplayName("Proxy Port")]
    public string ProxyPort
    {
      get
      {
        return _ProxyPort;
      }
      set
      { 
        // A string whose default is empty. No port number is parsed or filled in here.
        _ProxyPort = value;
        SetValue("Proxy Port", value);
      }
    }
    /// <summary>
    /// If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.
    /// </summary>
    [Description("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Proxy")]
    [DefaultValue("")]
    [DisplayName("Proxy Server")]
    public string ProxyServer
    {
      get
      {
        return _ProxyServer;
      }
      set
      { 
        // Free text, written under "Proxy Server".
        _ProxyServer = value;
        SetValue("Proxy Server", value);
      }
    }
    /// <summary>
    /// The SSL type to use when connecting to the proxy server (default: AUTO).
    /// </summary>
    [Description("The SSL type to use when connecting to the proxy server (default: AUTO).")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Proxy")]
    [TypeConverter(typeof(JSONConnectionStringBuilderConverter))]
    [DefaultValue("")]
    [CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
    [DisplayName("Proxy SSL Type")]
    public string ProxySSLType
    {
      get
      {
        return _ProxySSLType;
      }
      set
      { 
        // Restricted to the candidate list only by the editor's converter. Code may store any
        // string here.
        _ProxySSLType = value;
        SetValue("Proxy SSL Type", value);
      }
    }
    /// <summary>
    /// A user name, if authentication is to be used for the proxy.
    /// </summary>
    [Description("A user name, if authentication is to be used for the proxy.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Proxy")]
    [DefaultValue("")]
    [DisplayName("Proxy User")]
    public string ProxyUser
    {
      get
      {
        return _ProxyUser;
      }
      set
      { 
        // Free text, written under "Proxy User".
        _ProxyUser = value;
        SetValue("Proxy User", value);
      }
    }
    /// <summary>
    /// Indicates whether or not to include pseudo columns as columns to the table.
    /// </summary>
    [Description("Indicates whether or not to include pseudo columns as columns to the table.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("")]
    [DefaultValue("")]
    [DisplayName("Pseudo Columns")]
    public string PseudoColumns
    {
      get
      {
        return _PseudoColumns;
      }
      set
      { 
        // Held as an unparsed string whose default is empty.
        _PseudoColumns = value;
        SetValue("Pseudo Columns", value);
      }
    }
    /// <summary>
    /// The time duration, in seconds, for which the in-memory cached data is reused.
    /// </summary>
    [Description("The time duration, in seconds, for which the in-memory cached data is reused.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Caching")]
    [DefaultValue("")]
    [DisplayName("Query Cache")]
    public string QueryCache
    {
      get
      {
        return _QueryCache;
      }
      set
      { 
        // A duration in seconds, kept as text. Nothing in this class converts it to a number.
        _QueryCache = value;
        SetValue("Query Cache", value);
      }
    }
    /// <summary>
    /// You can use this property to enforce read-only access to JSON from the provider.
    /// </summary>
    [Description("You can use this property to enforce read-only access to JSON from the provider.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("")]
    [DefaultValue(false)]
    [DisplayName("Readonly")]
    public bool Readonly
    {
      get
      {
        return _Readonly;
      }
      set
      { 
        // Bool option whose default, false, is restored by Clear and Remove.
        _Readonly = value;
        SetValue("Readonly", value);
      }
    }
    /// <summary>
    /// The runtime key used for licensing.
    /// </summary>
    [Description("The runtime key used for licensing.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("")]
    [DefaultValue("")]
    [DisplayName("RTK")]
    public string RTK
    {
      get
      {
        return _RTK;
      }
      set
      { 
        // Stored and reset to an empty string like the other free-text options.
        _RTK = value;
        SetValue("RTK", value);
      }
    }
    /// <summary>
    /// The certificate to be accepted from the server when connecting using TLS/SSL.
    /// </summary>
    [Description("The certificate to be accepted from the server when connecting using TLS/SSL.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("")]
    [Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [DefaultValue("")]
    [DisplayName("SSL Server Cert")]
    public string SSLServerCert
    {
      get
      {
        return _SSLServerCert;
      }
      set
      { 
        // The multiline editor allows line breaks, and they are kept in the stored value.
        _SSLServerCert = value;
        SetValue("SSL Server Cert", value);
      }
    }
    /// <summary>
    /// Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.
    /// </summary>
    [Description("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Schema")]
    [DefaultValue("")]
    [DisplayName("Tables")]
    public string Tables
    {
      get
      {
        return _Tables;
      }
      set
      { 
        // The comma-separated list is kept as one string and is not split in this class.
        _Tables = value;
        SetValue("Tables", value);
      }
    }
    /// <summary>
    /// The value in seconds until the timeout error is thrown, canceling the operation.
    /// </summary>
    [Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("")]
    [DefaultValue("60")]
    [DisplayName("Timeout")]
    public string Timeout
    {
      get
      {
        return _Timeout;
      }
      set
      { 
        // Kept as text with the default "60", which Clear and Remove both restore.
        _Timeout = value;
        SetValue("Timeout", value);
      }
    }
    /// <summary>
    /// Report all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.
    /// </summary>
    [Description("Report all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("")]
    [DefaultValue(false)]
    [DisplayName("Upper Case Identifiers")]
    public bool UpperCaseIdentifiers
    {
      get
      {
        return _UpperCaseIdentifiers;
      }
      set
      { 
        // Bool option whose default is false.
        _UpperCaseIdentifiers = value;
        SetValue("Upper Case Identifiers", value);
      }
    }
    /// <summary>
    /// The Uniform Resource Identifier (URI) of the JSON resource.
    /// </summary>
    [Description("The Uniform Resource Identifier (URI) of the JSON resource.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Connection")]
    [DefaultValue("")]
    [DisplayName("URI")]
    public string URI
    {
      get
      {
        return _URI;
      }
      set
      { 
        // The setter does not validate the URI; any string is stored.
        _URI = value;
        SetValue("URI", value);
      }
    }
    /// <summary>
    /// The username that will be used to connect to a remote data source using HTTP.
    /// </summary>
    [Description("The username that will be used to connect to a remote data source using HTTP.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Connection")]
    [DefaultValue("")]
    [DisplayName("User")]
    public string User
    {
      get
      {
        return _User;
      }
      set
      { 
        // Written under the key "User". TrySetValue reaches it through the normalized key "user".
        _User = value;
        SetValue("User", value);
      }
    }
    /// <summary>
    /// The verbosity level that determines the amount of detail included in the log file.
    /// </summary>
    [Description("The verbosity level that determines the amount of detail included in the log file.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Logging")]
    [DefaultValue("1")]
    [DisplayName("Verbosity")]
    public string Verbosity
    {
      get
      {
        return _Verbosity;
      }
      set
      { 
        // Kept as text with the default "1", restored by Clear and Remove.
        _Verbosity = value;
        SetValue("Verbosity", value);
      }
    }
    /// <summary>
    /// Backing fields for the typed properties. Every one is set by Clear, so none is null or unset
    /// after construction.
    /// </summary>
    private string _AuthScheme;
    private bool _AutoCache;
    private string _CacheConnection;
    private string _CacheLocation;
    private bool _CacheMetadata;
    private string _CacheProvider;
    private string _CallbackURL;
    private string _FirewallPassword;
    private string _FirewallPort;
    private string _FirewallServer;
    private string _FirewallType;
    private string _FirewallUser;
    private bool _IncludeDualTable;
    private string _LimitKeySize;
    private string _Location;
    private string _Logfile;
    private bool _MapToInt;
    private string _MapToLongVarchar;
    private bool _MapToWVarchar;
    private string _MaximumColumnSize;
    private string _MaxLogFileSize;
    private string _OAuthClientId;
    private string _OAuthClientSecret;
    private bool _Offline;
    private string _Other;
    private string _Password;
    private string _ProxyAuthScheme;
    private bool _ProxyAutoDetect;
    private string _ProxyPassword;
    private string _ProxyPort;
    private string _ProxyServer;
    private string _ProxySSLType;
    private string _ProxyUser;
    private string _PseudoColumns;
    private string _QueryCache;
    private bool _Readonly;
    private string _RTK;
    private string _SSLServerCert;
    private string _Tables;
    private string _Timeout;
    private bool _UpperCaseIdentifiers;
    private string _URI;
    private string _User;
    private string _Verbosity;
    /// <summary>
    /// Stays null until Keys is first read, then caches the keyword list for the life of the
    /// instance.
    /// </summary>
    ReadOnlyCollection<string> _validKeyWords = null;
    /// <summary>
    /// OrdinalIgnoreCase makes every keyword match in Remove, TryGetValue and TrySetValue
    /// case-insensitive and independent of the current culture.
    /// </summary>
    StringComparer _comparer = StringComparer.OrdinalIgnoreCase;

    /// <summary>
    /// Indexer used both by callers and by the base connection-string parser. Unknown keys raise
    /// the ArgumentException from InvalidKeyword instead of being stored silently.
    /// </summary>
    public override object this[string key]
    {
      get
      {
        // TryGetValue hands back the typed field value, so a bool option comes back as a boxed
        // bool.
        object value = null;
        // Keys are matched with their whitespace removed, so "Proxy Port" and "ProxyPort" both
        // read the same field. Values kept in the hidden-option dictionary are not looked up here.
        if (TryGetValue(key, out value))
        {
          return value;
        }
        else
          throw InvalidKeyword(key);
      }
      set
      {
        // TrySetValue returns false only when the key matches neither a typed option nor the
        // hidden list. A conversion failure inside it is thrown as its own exception, not turned
        // into this ArgumentException.
        if (!TrySetValue(key, value))
          throw InvalidKeyword(key);
      }
    }

    /// <summary>
    /// Resets the whole builder to its declared defaults.
    /// </summary>
    public override void Clear()
    {
      // The base call empties the dictionary. The field assignments below bypass SetValue, so
      // after Clear the ConnectionString text is empty even though each property reads its
      // default.
      base.Clear();
      // The typed fields, the extra-option dictionary and the base dictionary entries are all reset
      // here.
      _AuthScheme = "NONE";
      // These reset values must match both the DefaultValue attributes and the values restored in
      // Remove. If one of the three drifts, a property grid marks untouched options as changed.
      _AutoCache = false;
      _CacheConnection = "";
      _CacheLocation = "";
      _CacheMetadata = false;
      _CacheProvider = "";
      _CallbackURL = "";
      _FirewallPassword = "";
      _FirewallPort = "";
      _FirewallServer = "";
      _FirewallType = "NONE";
      _FirewallUser = "";
      _IncludeDualTable = false;
      _LimitKeySize = "255";
      _Location = "";
      _Logfile = "";
      _MapToInt = false;
      _MapToLongVarchar = "-1";
      _MapToWVarchar = true;
      _MaximumColumnSize = "16000";
      _MaxLogFileSize = "";
      _OAuthClientId = "";
      _OAuthClientSecret = "";
      _Offline = false;
      _Other = "";
      _Password = "";
      _ProxyAuthScheme = "";
      _ProxyAutoDetect = true;
      _ProxyPassword = "";
      _ProxyPort = "";
      _ProxyServer = "";
      _ProxySSLType = "";
      _ProxyUser = "";
      _PseudoColumns = "";
      _QueryCache = "";
      _Readonly = false;
      _RTK = "";
      _SSLServerCert = "";
      _Tables = "";
      _Timeout = "60";
      _UpperCaseIdentifiers = false;
      _URI = "";
      _User = "";
      _Verbosity = "1";
      // The hidden-option values are dropped and recreated empty on next access. The cached list
      // of allowed hidden names is kept.
      _undocumentedProperties = null;
    }
    /// <summary>
    /// Lists the 44 typed keywords by display name, in the same order as the fields. Hidden options
    /// are not included.
    /// </summary>
    public override System.Collections.ICollection Keys
    {
      get
      {
        // The list is built on first access only, and later calls return the same instance.
        if (_validKeyWords == null)
        {
          List<string> key_list = new List<string>();
          key_list.Add("Auth Scheme");
          key_list.Add("Auto Cache");
          key_list.Add("Cache Connection");
          key_list.Add("Cache Location");
          key_list.Add("Cache Metadata");
          key_list.Add("Cache Provider");
          key_list.Add("Callback URL");
          key_list.Add("Firewall Password");
          key_list.Add("Firewall Port");
          key_list.Add("Firewall Server");
          key_list.Add("Firewall Type");
          key_list.Add("Firewall User");
          key_list.Add("Include Dual Table");
          key_list.Add("Limit Key Size");
          key_list.Add("Location");
          key_list.Add("Logfile");
          key_list.Add("Map To Int");
          key_list.Add("Map To Long Varchar");
          key_list.Add("Map To WVarchar");
          key_list.Add("Maximum Column Size");
          key_list.Add("Max Log File Size");
          key_list.Add("OAuth Client Id");
          key_list.Add("OAuth Client Secret");
          key_list.Add("Offline");
          key_list.Add("Other");
          key_list.Add("Password");
          key_list.Add("Proxy Auth Scheme");
          key_list.Add("Proxy Auto Detect");
          key_list.Add("Proxy Password");
          key_list.Add("Proxy Port");
          key_list.Add("Proxy Server");
          key_list.Add("Proxy SSL Type");
          key_list.Add("Proxy User");
          key_list.Add("Pseudo Columns");
          key_list.Add("Query Cache");
          key_list.Add("Readonly");
          key_list.Add("RTK");
          key_list.Add("SSL Server Cert");
          key_list.Add("Tables");
          key_list.Add("Timeout");
          key_list.Add("Upper Case Identifiers");
          key_list.Add("URI");
          key_list.Add("User");
          key_list.Add("Verbosity");
          // Wrapping the array in a ReadOnlyCollection stops callers from adding or removing
          // keywords through this view.
          _validKeyWords = new ReadOnlyCollection<string>(key_list.ToArray());
        }
        return _validKeyWords;
      }
    }

    /// <summary>
    /// Unlike TryGetValue, this compares the key with its spaces intact. "Auth Scheme" or "auth
    /// scheme" matches, but "AuthScheme" falls through to false. Hidden options cannot be removed
    /// here.
    /// </summary>
    public override bool Remove(string key)
    {
      if (_comparer.Compare(key, "Auth Scheme") == 0)
      {
        // The field is reset only when the base dictionary actually held the key. After Clear
        // nothing is stored, so Remove("Auth Scheme") returns false and the field keeps its
        // default.
        if (base.Remove(key))
        {
          // Resets to the same "NONE" that Clear uses, so a removed option reads like one never
          // set.
          _AuthScheme = "NONE";
          return true;
        }
      }
      else if (_comparer.Compare(key, "Auto Cache") == 0)
      {
        if (base.Remove(key))
        {
          _AutoCache = false;
          return true;
        }
      }
      else if (_comparer.Compare(key, "Cache Connection") == 0)
      {
        if (base.Remove(key))
        {
          _CacheConnection = "";
          return true;
        }
      }
      else if (_comparer.Compare(key, "Cache Location") == 0)
      {
        if (base.Remove(key))
        {
          _CacheLocation = "";
          return true;
        }
      }
      else if (_comparer.Compare(key, "Cache Metadata") == 0)
      {
        if (base.Remove(key))
        {
          _CacheMetadata = false;
          return true;
        }
      }
      else if (_comparer.Compare(key, "Cache Provider") == 0)
      {
        if (base.Remove(key))
        {
          _CacheProvider = "";
          return true;
        }
      }
      else if (_comparer.Compare(key, "Callback URL") == 0)
      {
        if (base.Remove(key))
        {
          _CallbackURL = "";
          return true;
        }
      }
      else if (_comparer.Compare(key, "Firewall Password") == 0)
      {
        if (base.Remove(key))
        {
          _FirewallPassword = "";
          return true;
        }
      }
      else if (_comparer.Compare(key, "Firewall Port") == 0)
      {
        if (base.Remove(key))
        {
          _FirewallPort = "";
          return true;
        }
      }
      else if (_comparer.Compare(key, "Firewall Server") == 0)
      {
        if (base.Remove(key))
        {
          _FirewallServer = "";
          return true;
        }
      }
      else if (_comparer.Compare(key, "Firewall Type") == 0)
      {
        if (base.Remove(key))
        {
          // Resets to "NONE", matching Clear and the DefaultValue attribute.
          _FirewallType = "NONE";
          return true;
        }
      }
      else if (_comparer.Compare(key, "Firewall User") == 0)
      {
        if (base.Remove(key))
        {
          _FirewallUser = "";
          return true;
        }
      }
      else if (_comparer.Compare(key, "Include Dual Table") == 0)
      {
        if (base.Remove(key))
        {
          _IncludeDualTable = false;
          return true;
        }
      }
      else if (_comparer.Compare(key, "Limit Key Size") == 0)
      {
        if (base.Remove(key))
        {
          _LimitKeySize = "255";
          return true;
        }
      }
      else if (_comparer.Compare(key, "Location") == 0)
      {
        if (base.Remove(key))
        {
          _Location = "";
          return true;
        }
      }
      else if (_comparer.Compare(key, "Logfile") == 0)
      {
        if (base.Remove(key))
        {
          _Logfile = "";
          return true;
        }
      }
      else if (_comparer.Compare(key, "Map To Int") == 0)
      {
        if (base.Remove(key))
        {
          _MapToInt = false;
          return true;
        }
      }
      else if (_comparer.Compare(key, "Map To Long Varchar") == 0)
      {
        if (base.Remove(key))
        {
          _MapToLongVarchar = "-1";
          return true;
        }
      }
      else if (_comparer.Compare(key, "Map To WVarchar") == 0)
      {
        if (base.Remove(key))
        {
          // Resets to true, not false, in line with its declared default.
          _MapToWVarchar = true;
          return true;
        }
      }
      else if (_comparer.Compare(key, "Maximum Column Size") == 0)
      {
        if (base.Remove(key))
        {
          _MaximumColumnSize = "16000";
          return true;
        }
      }
      else if (_comparer.Compare(key, "Max Log File Size") == 0)
      {
        if (base.Remove(key))
        {
          _MaxLogFileSize = "";
          return true;
        }
      }
      else if (_comparer.Compare(key, "OAuth Client Id") == 0)
      {
        if (base.Remove(key))
        {
          _OAuthClientId = "";
          return true;
        }
      }
      else if (_comparer.Compare(key, "OAuth Client Secret") == 0)
      {
        if (base.Remove(key))
        {
          _OAuthClientSecret = "";
          return true;
        }
      }
      else if (_comparer.Compare(key, "Offline") == 0)
      {
        if (base.Remove(key))
        {
          _Offline = false;
          return true;
        }
      }
      else if (_comparer.Compare(key, "Other") == 0)
      {
        if (base.Remove(key))
        {
          _Other = "";
          return true;
        }
      }
      else if (_comparer.Compare(key, "Password") == 0)
      {
        if (base.Remove(key))
        {
          _Password = "";
          return true;
        }
      }
      else if (_comparer.Compare(key, "Proxy Auth Scheme") == 0)
      {
        if (base.Remove(key))
        {
          _ProxyAuthScheme = "";
          return true;
        }
      }
      else if (_comparer.Compare(key, "Proxy Auto Detect") == 0)
      {
        if (base.Remove(key))
        {
          // Resets to true, matching Clear.
          _ProxyAutoDetect = true;
          return true;
        }
      }
      else if (_comparer.Compare(key, "Proxy Password") == 0)
      {
        if (base.Remove(key))
        {
          _ProxyPassword = "";
          return true;
        }
      }
      else if (_comparer.Compare(key, "Proxy Port") == 0)
      {
        if (base.Remove(key))
        {
          _ProxyPort = "";
          return true;
        }
      }
      else if (_comparer.Compare(key, "Proxy Server") == 0)
      {
        if (base.Remove(key))
        {
          _ProxyServer = "";
          return true;
        }
      }
      else if (_comparer.Compare(key, "Proxy SSL Type") == 0)
      {
        if (base.Remove(key))
        {
          _ProxySSLType = "";
          return true;
        }
      }
      else if (_comparer.Compare(key, "Proxy User") == 0)
      {
        if (base.Remove(key))
        {
          _ProxyUser = "";
          return true;
        }
      }
      else if (_comparer.Compare(key, "Pseudo Columns") == 0)
      {
        if (base.Remove(key))
        {
          _PseudoColumns = "";
          return true;
        }
      }
      else if (_comparer.Compare(key, "Query Cache") == 0)
      {
        if (base.Remove(key))
        {
          _QueryCache = "";
          return true;
        }
      }
      else if (_comparer.Compare(key, "Readonly") == 0)
      {
        if (base.Remove(key))
        {
          _Readonly = false;
          return true;
        }
      }
      else if (_comparer.Compare(key, "RTK") == 0)
      {
        if (base.Remove(key))
        {
          _RTK = "";
          return true;
        }
      }
      else if (_comparer.Compare(key, "SSL Server Cert") == 0)
      {
        if (base.Remove(key))
        {
          _SSLServerCert = "";
          return true;
        }
      }
      else if (_comparer.Compare(key, "Tables") == 0)
      {
        if (base.Remove(key))
        {
          _Tables = "";
          return true;
        }
      }
      else if (_comparer.Compare(key, "Timeout") == 0)
      {
        if (base.Remove(key))
        {
          // Resets to the text "60", matching Clear.
          _Timeout = "60";
          return true;
        }
      }
      else if (_comparer.Compare(key, "Upper Case Identifiers") == 0)
      {
        if (base.Remove(key))
        {
          _UpperCaseIdentifiers = false;
          return true;
        }
      }
      else if (_comparer.Compare(key, "URI") == 0)
      {
        if (base.Remove(key))
        {
          _URI = "";
          return true;
        }
      }
      else if (_comparer.Compare(key, "User") == 0)
      {
        if (base.Remove(key))
        {
          _User = "";
          return true;
        }
      }
      else if (_comparer.Compare(key, "Verbosity") == 0)
      {
        if (base.Remove(key))
        {
          // Resets to "1", matching Clear and the DefaultValue attribute.
          _Verbosity = "1";
          return true;
        }
      }
      // Reached for an unknown key, for a known key written without its spaces, or when the key
      // was not in the base dictionary.
      return false;
    }

    /// <summary>
    /// Only builds the exception; the indexer throws it. For the key "Foo" the message reads
    /// "Keyword not supported: 'Foo'".
    /// </summary>
    private System.Exception InvalidKeyword(string keyword)
    {
      return new ArgumentException("Keyword not supported: '" + keyword + "'");
    }
    /// <summary>
    /// Everything stored in the base dictionary is text. Convert.ToString turns true into "True",
    /// and a null value into an empty string.
    /// </summary>
    private void SetValue(string key, object value)
    {
      base[key] = Convert.ToString(value);
    }
    /// <summary>
    /// Whitespace is stripped but case is kept, since the comparer ignores case. For example,
    /// "Proxy SSL Type" becomes "ProxySSLType", which matches "proxyssltype". The pattern \s+ also
    /// removes tabs and line breaks.
    /// </summary>
    public override bool TryGetValue(string key, out object value)
    {
      key = System.Text.RegularExpressions.Regex.Replace(key, @"\s+", string.Empty);
      // Left null when no branch matches, so a false result always pairs with a null value.
      value = null;
      if (_comparer.Compare(key, "authscheme") == 0)
      {
        // Reads the field, not the base dictionary. The two agree because every setter writes
        // both.
        value = AuthScheme;
        return true;
      }
      else if (_comparer.Compare(key, "autocache") == 0)
      {
        // Returned as a boxed bool, not as the "True"/"False" text the dictionary holds.
        value = AutoCache;
        return true;
      }
      else if (_comparer.Compare(key, "cacheconnection") == 0)
      {
        value = CacheConnection;
        return true;
      }
      else if (_comparer.Compare(key, "cachelocation") == 0)
      {
        value = CacheLocation;
        return true;
      }
      else if (_comparer.Compare(key, "cachemetadata") == 0)
      {
        value = CacheMetadata;
        return true;
      }
      else if (_comparer.Compare(key, "cacheprovider") == 0)
      {
        value = CacheProvider;
        return true;
      }
      else if (_comparer.Compare(key, "callbackurl") == 0)
      {
        value = CallbackURL;
        return true;
      }
      else if (_comparer.Compare(key, "firewallpassword") == 0)
      {
        value = FirewallPassword;
        return true;
      }
      else if (_comparer.Compare(key, "firewallport") == 0)
      {
        value = FirewallPort;
        return true;
      }
      else if (_comparer.Compare(key, "firewallserver") == 0)
      {
        value = FirewallServer;
        return true;
      }
      else if (_comparer.Compare(key, "firewalltype") == 0)
      {
        value = FirewallType;
        return true;
      }
      else if (_comparer.Compare(key, "firewalluser") == 0)
      {
        value = FirewallUser;
        return true;
      }
      else if (_comparer.Compare(key, "includedualtable") == 0)
      {
        value = IncludeDualTable;
        return true;
      }
      else if (_comparer.Compare(key, "limitkeysize") == 0)
      {
        value = LimitKeySize;
        return true;
      }
      else if (_comparer.Compare(key, "location") == 0)
      {
        value = Location;
        return true;
      }
      else if (_comparer.Compare(key, "logfile") == 0)
      {
        value = Logfile;
        return true;
      }
      else if (_comparer.Compare(key, "maptoint") == 0)
      {
        value = MapToInt;
        return true;
      }
      else if (_comparer.Compare(key, "maptolongvarchar") == 0)
      {
        value = MapToLongVarchar;
        return true;
      }
      else if (_comparer.Compare(key, "maptowvarchar") == 0)
      {
        value = MapToWVarchar;
        return true;
      }
      else if (_comparer.Compare(key, "maximumcolumnsize") == 0)
      {
        value = MaximumColumnSize;
        return true;
      }
      else if (_comparer.Compare(key, "maxlogfilesize") == 0)
      {
        value = MaxLogFileSize;
        return true;
      }
      else if (_comparer.Compare(key, "oauthclientid") == 0)
      {
        value = OAuthClientId;
        return true;
      }
      else if (_comparer.Compare(key, "oauthclientsecret") == 0)
      {
        value = OAuthClientSecret;
        return true;
      }
      else if (_comparer.Compare(key, "offline") == 0)
      {
        value = Offline;
        return true;
      }
      else if (_comparer.Compare(key, "other") == 0)
      {
        value = Other;
        return true;
      }
      else if (_comparer.Compare(key, "password") == 0)
      {
        value = Password;
        return true;
      }
      else if (_comparer.Compare(key, "proxyauthscheme") == 0)
      {
        value = ProxyAuthScheme;
        return true;
      }
      else if (_comparer.Compare(key, "proxyautodetect") == 0)
      {
        value = ProxyAutoDetect;
        return true;
      }
      else if (_comparer.Compare(key, "proxypassword") == 0)
      {
        value = ProxyPassword;
        return true;
      }
      else if (_comparer.Compare(key, "proxyport") == 0)
      {
        value = ProxyPort;
        return true;
      }
      else if (_comparer.Compare(key, "proxyserver") == 0)
      {
        value = ProxyServer;
        return true;
      }
      else if (_comparer.Compare(key, "proxyssltype") == 0)
      {
        value = ProxySSLType;
        return true;
      }
      else if (_comparer.Compare(key, "proxyuser") == 0)
      {
        value = ProxyUser;
        return true;
      }
      else if (_comparer.Compare(key, "pseudocolumns") == 0)
      {
        value = PseudoColumns;
        return true;
      }
      else if (_comparer.Compare(key, "querycache") == 0)
      {
        value = QueryCache;
        return true;
      }
      else if (_comparer.Compare(key, "readonly") == 0)
      {
        value = Readonly;
        return true;
      }
      else if (_comparer.Compare(key, "rtk") == 0)
      {
        value = RTK;
        return true;
      }
      else if (_comparer.Compare(key, "sslservercert") == 0)
      {
        value = SSLServerCert;
        return true;
      }
      else if (_comparer.Compare(key, "tables") == 0)
      {
        value = Tables;
        return true;
      }
      else if (_comparer.Compare(key, "timeout") == 0)
      {
        value = Timeout;
        return true;
      }
      else if (_comparer.Compare(key, "uppercaseidentifiers") == 0)
      {
        value = UpperCaseIdentifiers;
        return true;
      }
      else if (_comparer.Compare(key, "uri") == 0)
      {
        value = URI;
        return true;
      }
      else if (_comparer.Compare(key, "user") == 0)
      {
        value = User;
        return true;
      }
      else if (_comparer.Compare(key, "verbosity") == 0)
      {
        value = Verbosity;
        return true;
      }
      // Only the typed options are consulted, so a key stored in the hidden-option dictionary
      // yields false here.
      return false;
    }
    /// <summary>
    /// Holds hidden option values keyed by their lowercased, spaceless names. Clear sets it to
    /// null.
    /// </summary>
    Dictionary<string,string> _undocumentedProperties;
    /// <summary>
    /// Creates the dictionary on first access, so callers never see null even right after Clear.
    /// </summary>
    internal Dictionary<string,string> UndocumentedProperties
    {
    	get
    	{
    		if (_undocumentedProperties == null)
    		{
    			_undocumentedProperties = new Dictionary<string,string>();
    		}
    		return _undocumentedProperties;
    	}
    }
    /// <summary>
    /// Cache of the hidden keyword names allowed by TrySetValue. It is built once per instance and
    /// Clear does not reset it.
    /// </summary>
    List<string> _providerUndocumentedPropertyList;
    private List<string> ProviderUndocumentedPropertyList
    {
    	get
    	{
    		// The built-in names are loaded first, then names from application settings are
    		// appended to them.
    		if (_providerUndocumentedPropertyList == null)
    		{
    			_providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
    			// Reads a comma-separated list from the application's settings file, so
    			// deployments can allow extra hidden keywords without a code change.
    			string udp = Properties.Settings.Default.UndocumentedProperties;
    			if (!string.IsNullOrEmpty(udp))
    			{
    				// RemoveEmptyEntries drops the empty pieces between consecutive commas, such
    				// as the middle of "a,,b".
    				string[] undocumentedPropertyArray = udp.Split(new string[] {","}, StringSplitOptions.RemoveEmptyEntries);
    				for (int i = 0; i < undocumentedPropertyArray.Length; i++)
    				{
    					string s = undocumentedPropertyArray[i];
    					// Names are normalized the same way TrySetValue normalizes keys. For
    					// example, "Max Precision" becomes "maxprecision", so the ordinal Contains
    					// lookup can match.
    					string trimmed = System.Text.RegularExpressions.Regex.Replace(s.ToLower(), @"\s+", string.Empty);
    					_providerUndocumentedPropertyList.Add(trimmed);
    				}
    			}
    		}
    		return _providerUndocumentedPropertyList;
    	}
    }
    /// <summary>
    /// Returns a new list on each call, so additions from settings never change later calls.
    /// Entries must stay lowercase and spaceless, because List.Contains compares case-sensitively.
    /// </summary>
    private static List<string> GetDefaultUndocumentedPropertyList()
    {
      return new List<string>(new string[] {
    "allowreadonlycolumnsinupdate",
    "cachecommandtimeout",
    "cachetransactionsize",
    "clientculture",
    "culture",
    "defaultcolumnsize",
    "enablemultiplesyncs",
    "executestoredprocforschema",
    "ignoretypes",
    "initiateoauth",
    "logfile",
    "maxlogsize",
    "maxprecision",
    "oauthrefreshtoken",
    "oauthsettingslocation",
    "preloaddatalocation",
    "replaceinvaliddateswithnull",
    "replicateignoredeletederrors",
    "replicateinterval",
    "replicatestartdate",
    "schemacacheduration",
    "sslcert",
    "supportaccesslinkedmode",
    "timeout",
    "verbosity"
      });
    }

    /// <summary>
    /// Routes a keyword to its typed setter or to the hidden-option store. It returns true on a
    /// match and false when the key is unknown.
    /// </summary>
    private bool TrySetValue(string key, object value)
    {
      // remove white spaces.
      key = System.Text.RegularExpressions.Regex.Replace(key, @"\s+", string.Empty).ToLowerInvariant();
      // After normalization, "Auto Cache" becomes "autocache". The lowercasing matters for the
      // hidden-list lookup, since these comparisons already ignore case.
      if (_comparer.Compare(key, "authscheme") == 0)
      {
        // Convert.ToString turns a null value into an empty string, so string options never become
        // null through this path.
        AuthScheme = Convert.ToString(value);
        return true;
      }
      else if (_comparer.Compare(key, "autocache") == 0)
      {
        // Convert.ToBoolean accepts a bool or the text "true"/"false" in any case. "1" or "yes"
        // throws FormatException out of the indexer, and null becomes false.
        AutoCache = Convert.ToBoolean(value);
        return true;
      }
      else if (_comparer.Compare(key, "cacheconnection") == 0)
      {
        CacheConnection = Convert.ToString(value);
        return true;
      }
      else if (_comparer.Compare(key, "cachelocation") == 0)
      {
        CacheLocation = Convert.ToString(value);
        return true;
      }
      else if (_comparer.Compare(key, "cachemetadata") == 0)
      {
        CacheMetadata = Convert.ToBoolean(value);
        return true;
      }
      else if (_comparer.Compare(key, "cacheprovider") == 0)
      {
        CacheProvider = Convert.ToString(value);
        return true;
      }
      else if (_comparer.Compare(key, "callbackurl") == 0)
      {
        CallbackURL = Convert.ToString(value);
        return true;
      }
      else if (_comparer.Compare(key, "firewallpassword") == 0)
      {
        FirewallPassword = Convert.ToString(value);
        return true;
      }
      else if (_comparer.Compare(key, "firewallport") == 0)
      {
        FirewallPort = Convert.ToString(value);
        return true;
      }
      else if (_comparer.Compare(key, "firewallserver") == 0)
      {
        FirewallServer = Convert.ToString(value);
        return true;
      }
      else if (_comparer.Compare(key, "firewalltype") == 0)
      {
        FirewallType = Convert.ToString(value);
        return true;
      }
      else if (_comparer.Compare(key, "firewalluser") == 0)
      {
        FirewallUser = Convert.ToString(value);
        return true;
      }
      else if (_comparer.Compare(key, "includedualtable") == 0)
      {
        IncludeDualTable = Convert.ToBoolean(value);
        return true;
      }
      else if (_comparer.Compare(key, "limitkeysize") == 0)
      {
        LimitKeySize = Convert.ToString(value);
        return true;
      }
      else if (_comparer.Compare(key, "location") == 0)
      {
        Location = Convert.ToString(value);
        return true;
      }
      else if (_comparer.Compare(key, "logfile") == 0)
      {
        Logfile = Convert.ToString(value);
        return true;
      }
      else if (_comparer.Compare(key, "maptoint") == 0)
      {
        MapToInt = Convert.ToBoolean(value);
        return true;
      }
      else if (_comparer.Compare(key, "maptolongvarchar") == 0)
      {
        MapToLongVarchar = Convert.ToString(value);
        return true;
      }
      else if (_comparer.Compare(key, "maptowvarchar") == 0)
      {
        MapToWVarchar = Convert.ToBoolean(value);
        return true;
      }
      else if (_comparer.Compare(key, "maximumcolumnsize") == 0)
      {
        MaximumColumnSize = Convert.ToString(value);
        return true;
      }
      else if (_comparer.Compare(key, "maxlogfilesize") == 0)
      {
        MaxLogFileSize = Convert.ToString(value);
        return true;
      }
      else if (_comparer.Compare(key, "oauthclientid") == 0)
      {
        OAuthClientId = Convert.ToString(value);
        return true;
      }
      else if (_comparer.Compare(key, "oauthclientsecret") == 0)
      {
        OAuthClientSecret = Convert.ToString(value);
        return true;
      }
      else if (_comparer.Compare(key, "offline") == 0)
      {
        // Also reached while the default string "Offline=False" is parsed during construction.
        Offline = Convert.ToBoolean(value);
        return true;
      }
      else if (_comparer.Compare(key, "other") == 0)
      {
        Other = Convert.ToString(value);
        return true;
      }
      else if (_comparer.Compare(key, "password") == 0)
      {
        Password = Convert.ToString(value);
        return true;
      }
      else if (_comparer.Compare(key, "proxyauthscheme") == 0)
      {
        ProxyAuthScheme = Convert.ToString(value);
        return true;
      }
      else if (_comparer.Compare(key, "proxyautodetect") == 0)
      {
        // "False" here turns the option off; any other text than true or false throws.
        ProxyAutoDetect = Convert.ToBoolean(value);
        return true;
      }
      else if (_comparer.Compare(key, "proxypassword") == 0)
      {
        ProxyPassword = Convert.ToString(value);
        return true;
      }
      else if (_comparer.Compare(key, "proxyport") == 0)
      {
        ProxyPort = Convert.ToString(value);
        return true;
      }
      else if (_comparer.Compare(key, "proxyserver") == 0)
      {
        ProxyServer = Convert.ToString(value);
        return true;
      }
      else if (_comparer.Compare(key, "proxyssltype") == 0)
      {
        ProxySSLType = Convert.ToString(value);
        return true;
      }
      else if (_comparer.Compare(key, "proxyuser") == 0)
      {
        ProxyUser = Convert.ToString(value);
        return true;
      }
      else if (_comparer.Compare(key, "pseudocolumns") == 0)
      {
        PseudoColumns = Convert.ToString(value);
        return true;
      }
      else if (_comparer.Compare(key, "querycache") == 0)
      {
        QueryCache = Convert.ToString(value);
        return true;
      }
      else if (_comparer.Compare(key, "readonly") == 0)
      {
        Readonly = Convert.ToBoolean(value);
        return true;
      }
      else if (_comparer.Compare(key, "rtk") == 0)
      {
        RTK = Convert.ToString(value);
        return true;
      }
      else if (_comparer.Compare(key, "sslservercert") == 0)
      {
        SSLServerCert = Convert.ToString(value);
        return true;
      }
      else if (_comparer.Compare(key, "tables") == 0)
      {
        Tables = Convert.ToString(value);
        return true;
      }
      else if (_comparer.Compare(key, "timeout") == 0)
      {
        Timeout = Convert.ToString(value);
        return true;
      }
      else if (_comparer.Compare(key, "uppercaseidentifiers") == 0)
      {
        UpperCaseIdentifiers = Convert.ToBoolean(value);
        return true;
      }
      else if (_comparer.Compare(key, "uri") == 0)
      {
        URI = Convert.ToString(value);
        return true;
      }
      else if (_comparer.Compare(key, "user") == 0)
      {
        User = Convert.ToString(value);
        return true;
      }
      else if (_comparer.Compare(key, "verbosity") == 0)
      {
        Verbosity = Convert.ToString(value);
        // Matched here before the hidden-list check, so the "verbosity" entry on that list never
        // receives a value.
        return true;
      }
      else if (ProviderUndocumentedPropertyList.Contains(key))
      {
        // The key is lowercased before the lookup in the hidden list, so "maxprecision" and
        // "MaxPrecision" are both accepted, and a repeated key keeps the later value.
        UndocumentedProperties[key] = Convert.ToString(value);
        // The hidden value goes only into the separate dictionary, never through SetValue, so it
        // is absent from the ConnectionString text and from TryGetValue.
        return true;
      }
      // An unrecognized keyword lands here, and the indexer turns it into an ArgumentException. A
      // connection string that carries such a keyword therefore fails to apply.
      return false;
    }
  }
}
