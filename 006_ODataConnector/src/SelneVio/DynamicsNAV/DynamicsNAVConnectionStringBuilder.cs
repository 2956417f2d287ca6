/*
 * Exposes 42 Dynamics NAV connection options as typed properties on top of
 * DbConnectionStringBuilder, and keeps each value in two places. A private field feeds the getter
 * and holds the default, and an entry in the base key/value store produces ConnectionString.
 * Property setters write both. The string indexer, which the base ConnectionString parser calls
 * for each pair, strips whitespace from the key, matches it ignoring case and routes it to the
 * matching property, so any spelling ends up stored under its spaced display name. Other keys are
 * accepted only when they are on the undocumented-property list, and those go into a side
 * dictionary instead. Clear and Remove restore field defaults.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.Common;
using System.Drawing.Design;
using System.Linq;
using System.Security;
using System.Web;
using System.IO;
using SelneVio;
using ODataConnector;

namespace SelneVio.DynamicsNAV {
  /// <summary>
  /// Dynamics NAV Connection String Builder is used to build a connection string to connect to Dynamics NAV.
  /// </summary>
  [DefaultProperty("Url")]
  [TypeConverter(typeof(DynamicsNAVConnectionStringBuilderPropertySorter))]
  public class DynamicsNAVConnectionStringBuilder : DbConnectionStringBuilder {

		/// <summary>
		/// Initializes a new instance of the <see cref="DynamicsNAVConnectionStringBuilder"/> class. 
		/// </summary>
  	public DynamicsNAVConnectionStringBuilder() : this("") { }

    /// <summary>
    /// Initializes a new instance of the <see cref="DynamicsNAVConnectionStringBuilder"/> class. Using the specified connection string
    /// </summary>
  	public DynamicsNAVConnectionStringBuilder(string connString) {
      // Puts every field at its default before any parsing, so a keyword missing from connString
      // reports that default rather than the null or false the fields start with.
      Clear();
      // Uses this class's ConnectionString, not the base one, so an empty or null argument is
      // replaced by the default string. The base setter then clears the builder again and assigns
      // each parsed pair through the overridden indexer. For example, the parameterless
      // constructor ends with Offline false and ConnectionString equal to "Offline=False".
      ConnectionString = connString;
    }
          /// <summary>
      /// The scheme used for authentication. Accepted entries are NTLM, BASIC, DIGEST, NONE, or NEGOTIATE.
      /// </summary>
      [MyBrowsable]
      [DefaultValue("NEGOTIATE")]
      [Description("The scheme used for authentication. Accepted entries are NTLM, BASIC, DIGEST, NONE, or NEGOTIATE.")]
      [RefreshProperties(RefreshProperties.All)]
      [TypeConverter(typeof(DynamicsNAVConnectionStringBuilderConverter))]
      [DisplayName("Auth Scheme")]
      [Category("Authentication")]
      [CandidateValue("NONE,NTLM,BASIC,DIGEST,NEGOTIATE")]
      public string AuthScheme {
          // Reads the field rather than the base store, so after Clear this returns NEGOTIATE even
          // though no "Auth Scheme" entry exists and the connection string does not mention it.
          get { return _AuthScheme; }
          set { 
            _AuthScheme = value;
            // Every property setter uses this order: field first, then SetValue under the spaced
            // display name. That name must match the entry in Keys and in Remove, and TryGetValue
            // and TrySetValue compare against the same name with its spaces removed. Assigning the
            // default explicitly still adds an entry, for example "Auth Scheme=NEGOTIATE".
            SetValue("Auth Scheme", value);
          }
      }
  
    /// <summary>
    /// The AutoCache property controls automatic caching of data.
    /// </summary>
    [Description("The AutoCache property controls automatic caching of data.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(false)]
    [Category("Caching")]
    [DisplayName("Auto Cache")]
    public bool AutoCache {
      get { return _AutoCache; }
      set {
        _AutoCache = value;
        // SetValue turns the bool into "True" or "False", which Convert.ToBoolean in TrySetValue
        // reads back when the connection string is parsed again.
        SetValue("Auto Cache", value);
      }
    }
        /// <summary>
      /// The connection string for the cache database.
      /// </summary>
      [RefreshProperties(RefreshProperties.All)]
      [DefaultValue("")]
      [Category("Caching")]
      [Description("The connection string for the cache database.")]
      [DisplayName("Cache Connection")]
      public string CacheConnection {
          get { return _CacheConnection; }
          set { 
            _CacheConnection = value;
            // Stored as given; nothing in this class checks that the text is itself a usable
            // connection string.
            SetValue("Cache Connection", value);
          }
      }
  
        /// <summary>
      /// Specifies the path to the cache when caching to a file.
      /// </summary>
      [DefaultValue("")]
      [RefreshProperties(RefreshProperties.All)]
      [DisplayName("Cache Location")]
      [Description("Specifies the path to the cache when caching to a file.")]
      [Category("Caching")]
      public string CacheLocation {
          get { return _CacheLocation; }
          set { 
            _CacheLocation = value;
            SetValue("Cache Location", value);
          }
      }
  
      /// <summary>
      /// Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.
      /// </summary>
      [Description("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.")]
      [RefreshProperties(RefreshProperties.All)]
      [DefaultValue(false)]
      [Category("Caching")]
      [DisplayName("Cache Metadata")]
      public bool CacheMetadata {
        get { return _CacheMetadata; }
        set {
          _CacheMetadata = value;
          SetValue("Cache Metadata", value);
        }
      }
  
        /// <summary>
      /// The company to submit queries against. For example, 'CRONUS Canada, Inc.'.
      /// </summary>
      [DefaultValue("")]
      [Category("Authentication")]
      [RefreshProperties(RefreshProperties.All)]
      [DisplayName("Company")]
      [Description("The company to submit queries against. For example, 'CRONUS Canada, Inc.'.")]
      public string Company {
          get { return _Company; }
          set { 
            _Company = value;
            SetValue("Company", value);
          }
      }
  
      /// <summary>
      /// Whether or not to continue after encountering an error on a batch request.
      /// </summary>
      [Description("Whether or not to continue after encountering an error on a batch request.")]
      [DisplayName("Continue On Error")]
      [RefreshProperties(RefreshProperties.All)]
      [DefaultValue(false)]
      [Category("Misc")]
      public bool ContinueOnError {
        get { return _ContinueOnError; }
        set {
          _ContinueOnError = value;
          SetValue("Continue On Error", value);
        }
      }
  
        /// <summary>
      /// Other headers as determined by the user (optional).
      /// </summary>
      [DefaultValue("")]
      [RefreshProperties(RefreshProperties.All)]
      [DisplayName("Custom Headers")]
      [Description("Other headers as determined by the user (optional).")]
      [Category("Misc")]
      public string CustomHeaders {
          get { return _CustomHeaders; }
          set { 
            _CustomHeaders = value;
            // Kept as one string; this class does not split it into separate headers.
            SetValue("Custom Headers", value);
          }
      }
  
        /// <summary>
      /// The custom query string to be included in the request.
      /// </summary>
      [RefreshProperties(RefreshProperties.All)]
      [DisplayName("Custom Url Params")]
      [Description("The custom query string to be included in the request.")]
      [Category("Misc")]
      [DefaultValue("")]
      public string CustomUrlParams {
          get { return _CustomUrlParams; }
          set { 
            _CustomUrlParams = value;
            // Stored as one string; no URL encoding or splitting happens in this class.
            SetValue("Custom Url Params", value);
          }
      }
  
      /// <summary>
      /// The data format to retrieve data in. Select either ATOM or JSON.
      /// </summary>
      [Description("The data format to retrieve data in. Select either ATOM or JSON.")]
      [CandidateValue("ATOM,JSON")]
      [Category("Misc")]
      [TypeConverter(typeof(DynamicsNAVConnectionStringBuilderConverter))]
      [RefreshProperties(RefreshProperties.All)]
      [DefaultValue("")]
      [DisplayName("Data Format")]
      public string DataFormat {
          get { return _DataFormat; }
          set { 
            _DataFormat = value;
            // Starts empty after Clear, not ATOM or JSON. The CandidateValue list does not
            // restrict what this setter stores.
            SetValue("Data Format", value);
          }
      }
  
      /// <summary>
      /// A password, if authentication is required to connect through a firewall.
      /// </summary>
      [RefreshProperties(RefreshProperties.All)]
      [Description("A password, if authentication is required to connect through a firewall.")]
      [PasswordPropertyText(true)]
      [DisplayName("Firewall Password")]
      [DefaultValue("")]
      [Category("Firewall")]
      public string FirewallPassword {
          get { return _FirewallPassword; }
          set { 
            _FirewallPassword = value;
            SetValue("Firewall Password", value);
          }
      }
  
        /// <summary>
      /// The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.
      /// </summary>
      [DefaultValue("")]
      [RefreshProperties(RefreshProperties.All)]
      [Description("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.")]
      [Category("Firewall")]
      [DisplayName("Firewall Port")]
      public string FirewallPort {
          get { return _FirewallPort; }
          set { 
            _FirewallPort = value;
            // Kept as text like the other ports. A value such as "abc" is stored without
            // complaint, because nothing here parses it as a number.
            SetValue("Firewall Port", value);
          }
      }
  
        /// <summary>
      /// Specify a firewall name or IP address to authenticate requested connections, if necessary.
      /// </summary>
      [DisplayName("Firewall Server")]
      [Description("Specify a firewall name or IP address to authenticate requested connections, if necessary.")]
      [Category("Firewall")]
      [RefreshProperties(RefreshProperties.All)]
      [DefaultValue("")]
      public string FirewallServer {
          get { return _FirewallServer; }
          set { 
            _FirewallServer = value;
            SetValue("Firewall Server", value);
          }
      }
  
      /// <summary>
      /// The type of firewall to connect through.
      /// </summary>
      [Category("Firewall")]
      [TypeConverter(typeof(DynamicsNAVConnectionStringBuilderConverter))]
      [DefaultValue("NONE")]
      [Description("The type of firewall to connect through.")]
      [DisplayName("Firewall Type")]
      [CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
      [RefreshProperties(RefreshProperties.All)]
      public string FirewallType {
          get { return _FirewallType; }
          set { 
            _FirewallType = value;
            // NONE is the value Clear and Remove restore, matching the DefaultValue attribute.
            // Other text is stored unchanged.
            SetValue("Firewall Type", value);
          }
      }
  
      /// <summary>
      /// The user name to authenticate with the firewall.
      /// </summary>
      [DisplayName("Firewall User")]
      [Description("The user name to authenticate with the firewall.")]
      [RefreshProperties(RefreshProperties.All)]
      [Category("Firewall")]
      [DefaultValue("")]
      public string FirewallUser {
          get { return _FirewallUser; }
          set { 
            _FirewallUser = value;
            SetValue("Firewall User", value);
          }
      }
  
      /// <summary>
      /// The service principal name for the Kerberos domain controller.
      /// </summary>
      [Description("The service principal name for the Kerberos domain controller.")]
      [DisplayName("Kerberos SPN")]
      [Category("Misc")]
      [RefreshProperties(RefreshProperties.All)]
      [DefaultValue("")]
      public string KerberosSPN {
          get { return _KerberosSPN; }
          set { 
            _KerberosSPN = value;
            SetValue("Kerberos SPN", value);
          }
      }
  
      /// <summary>
      /// A path to the directory that contains the schema files defining tables, views, and stored procedures.
      /// </summary>
      [Editor(typeof(FolderSelector), typeof(UITypeEditor))]
      [DefaultValue("")]
      [Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
      [DisplayName("Location")]
      [RefreshProperties(RefreshProperties.All)]
      [Category("Schema")]
      public string Location {
          get { return _Location; }
          set { 
            _Location = value;
            SetValue("Location", value);
          }
      }
  
      /// <summary>
      /// A path to the log file.
      /// </summary>
      [Category("Logging")]
      [Editor(typeof(FileSelector), typeof(UITypeEditor))]
      [Description("A path to the log file.")]
      [DefaultValue("")]
      [DisplayName("Logfile")]
      [RefreshProperties(RefreshProperties.All)]
      public string Logfile {
          get { return _Logfile; }
          set { 
            _Logfile = value;
            SetValue("Logfile", value);
          }
      }
  
        /// <summary>
      /// A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.
      /// </summary>
      [DisplayName("Max Log File Size")]
      [DefaultValue("")]
      [Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
      [RefreshProperties(RefreshProperties.All)]
      [Category("Logging")]
      public string MaxLogFileSize {
          get { return _MaxLogFileSize; }
          set { 
            _MaxLogFileSize = value;
            // Text such as "10MB" is stored as is; this class never converts it to a byte count.
            SetValue("Max Log File Size", value);
          }
      }
  
      /// <summary>
      /// The version of OData to use. By default the provider will attempt to autodetect the version.
      /// </summary>
      [DisplayName("OData Version")]
      [CandidateValue("AUTO,2.0,3.0,4.0")]
      [Category("Misc")]
      [Description("The version of OData to use. By default the provider will attempt to autodetect the version.")]
      [RefreshProperties(RefreshProperties.All)]
      [TypeConverter(typeof(DynamicsNAVConnectionStringBuilderConverter))]
      [DefaultValue("AUTO")]
      public string ODataVersion {
          get { return _ODataVersion; }
          set { 
            _ODataVersion = value;
            // AUTO is the reset value in Clear and Remove. The other candidate values are plain
            // strings and are not compared against anything here.
            SetValue("OData Version", value);
          }
      }
  
    /// <summary>
    /// Use offline mode to get the data from the cache instead of the live source.
    /// </summary>
    [DisplayName("Offline")]
    [Description("Use offline mode to get the data from the cache instead of the live source.")]
    [Category("Caching")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(false)]
    public bool Offline {
      get { return _Offline; }
      set {
        _Offline = value;
        // GetDefaultConnectionString reads this property, so its current value goes into the
        // string used when ConnectionString is set to empty.
        SetValue("Offline", value);
      }
    }
  
        /// <summary>
      /// The other parameters necessary to connect to a data source, such as username and password, when applicable.
      /// </summary>
      [Category("")]
      [DefaultValue("")]
      [RefreshProperties(RefreshProperties.All)]
      [Description("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]
      [DisplayName("Other")]
      public string Other {
          get { return _Other; }
          set { 
            _Other = value;
            // Holds further settings as one string under the single key "Other"; this class does
            // not parse it into separate keys.
            SetValue("Other", value);
          }
      }
  
      /// <summary>
      /// The password used to authenticate to the Dynamics NAV server.
      /// </summary>
      [MyBrowsable]
      [RefreshProperties(RefreshProperties.All)]
      [DisplayName("Password")]
      [DefaultValue("")]
      [Description("The password used to authenticate to the Dynamics NAV server.")]
      [PasswordPropertyText(true)]
      [Category("Authentication")]
      public string Password {
          get { return _Password; }
          set { 
            _Password = value;
            // As with the other password properties, PasswordPropertyText only affects how a
            // property grid shows the value. The setter still puts it into the base store, so it
            // appears as written in ConnectionString.
            SetValue("Password", value);
          }
      }
  
      /// <summary>
      /// The proxy server authorization scheme (default: BASIC).
      /// </summary>
      [TypeConverter(typeof(DynamicsNAVConnectionStringBuilderConverter))]
      [CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
      [DisplayName("Proxy Auth Scheme")]
      [Category("Proxy")]
      [RefreshProperties(RefreshProperties.All)]
      [Description("The proxy server authorization scheme (default: BASIC).")]
      [DefaultValue("")]
      public string ProxyAuthScheme {
          get { return _ProxyAuthScheme; }
          set { 
            _ProxyAuthScheme = value;
            // Clear and Remove reset this to an empty string, not to any of the candidate values.
            SetValue("Proxy Auth Scheme", value);
          }
      }
  
    /// <summary>
    /// This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.
    /// </summary>
    [DefaultValue(true)]
    [DisplayName("Proxy Auto Detect")]
    [Description("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.")]
    [Category("Proxy")]
    [RefreshProperties(RefreshProperties.All)]
    public bool ProxyAutoDetect {
      get { return _ProxyAutoDetect; }
      set {
        _ProxyAutoDetect = value;
        // The only bool property whose reset value is true. A connection string without this key
        // therefore still reads as true here.
        SetValue("Proxy Auto Detect", value);
      }
    }
  
      /// <summary>
      /// A password, if authenticating with a proxy server.
      /// </summary>
      [Description("A password, if authenticating with a proxy server.")]
      [RefreshProperties(RefreshProperties.All)]
      [PasswordPropertyText(true)]
      [DefaultValue("")]
      [Category("Proxy")]
      [DisplayName("Proxy Password")]
      public string ProxyPassword {
          get { return _ProxyPassword; }
          set { 
            _ProxyPassword = value;
            SetValue("Proxy Password", value);
          }
      }
  
      /// <summary>
      /// The TCP port for the proxy ProxyServer (default: 80).
      /// </summary>
      [Description("The TCP port for the proxy ProxyServer (default: 80).")]
      [DefaultValue("")]
      [DisplayName("Proxy Port")]
      [RefreshProperties(RefreshProperties.All)]
      [Category("Proxy")]
      public string ProxyPort {
          get { return _ProxyPort; }
          set { 
            _ProxyPort = value;
            // The reset value is an empty string; this class supplies no port number when none is
            // set.
            SetValue("Proxy Port", value);
          }
      }
  
      /// <summary>
      /// If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.
      /// </summary>
      [Category("Proxy")]
      [RefreshProperties(RefreshProperties.All)]
      [DisplayName("Proxy Server")]
      [DefaultValue("")]
      [Description("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.")]
      public string ProxyServer {
          get { return _ProxyServer; }
          set { 
            _ProxyServer = value;
            SetValue("Proxy Server", value);
          }
      }
  
      /// <summary>
      /// The SSL type to use when connecting to the proxy server (default: AUTO).
      /// </summary>
      [DisplayName("Proxy SSL Type")]
      [TypeConverter(typeof(DynamicsNAVConnectionStringBuilderConverter))]
      [Description("The SSL type to use when connecting to the proxy server (default: AUTO).")]
      [RefreshProperties(RefreshProperties.All)]
      [DefaultValue("")]
      [CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
      [Category("Proxy")]
      public string ProxySSLType {
          get { return _ProxySSLType; }
          set { 
            _ProxySSLType = value;
            SetValue("Proxy SSL Type", value);
          }
      }
  
      /// <summary>
      /// A user name, if authentication is to be used for the proxy.
      /// </summary>
      [RefreshProperties(RefreshProperties.All)]
      [DisplayName("Proxy User")]
      [Description("A user name, if authentication is to be used for the proxy.")]
      [DefaultValue("")]
      [Category("Proxy")]
      public string ProxyUser {
          get { return _ProxyUser; }
          set { 
            _ProxyUser = value;
            SetValue("Proxy User", value);
          }
      }
  
      /// <summary>
      /// The time duration, in seconds, for which the in-memory cached data is reused.
      /// </summary>
      [Category("Caching")]
      [RefreshProperties(RefreshProperties.All)]
      [Description("The time duration, in seconds, for which the in-memory cached data is reused.")]
      [DisplayName("Query Cache")]
      [DefaultValue("")]
      public string QueryCache {
          get { return _QueryCache; }
          set { 
            _QueryCache = value;
            // Kept as text; nothing here parses it as a number of seconds.
            SetValue("Query Cache", value);
          }
      }
  
    /// <summary>
    /// You can use this property to enforce read-only access to DynamicsNAV from the provider.
    /// </summary>
    [DisplayName("Readonly")]
    [Category("")]
    [DefaultValue(false)]
    [Description("You can use this property to enforce read-only access to DynamicsNAV from the provider.")]
    [RefreshProperties(RefreshProperties.All)]
    public bool Readonly {
      get { return _Readonly; }
      set {
        _Readonly = value;
        // Only records the flag; nothing in this class blocks any operation based on it.
        SetValue("Readonly", value);
      }
    }
  
      /// <summary>
      /// The instance of the Dynamics NAV server. For example, DynamicsNAV71.
      /// </summary>
      [DisplayName("Server Instance")]
      [DefaultValue("")]
      [Category("Authentication")]
      [RefreshProperties(RefreshProperties.All)]
      [Description("The instance of the Dynamics NAV server. For example, DynamicsNAV71.")]
      [MyBrowsable]
      public string ServerInstance {
          get { return _ServerInstance; }
          set { 
            _ServerInstance = value;
            SetValue("Server Instance", value);
          }
      }
  
      /// <summary>
      /// The certificate to be accepted from the server when connecting using SSL.
      /// </summary>
      [Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(UITypeEditor))]
      [DefaultValue("")]
      [RefreshProperties(RefreshProperties.All)]
      [DisplayName("SSL Cert")]
      [Description("The certificate to be accepted from the server when connecting using SSL.")]
      [Category("")]
      public string SSLCert {
          get { return _SSLCert; }
          set { 
            _SSLCert = value;
            SetValue("SSL Cert", value);
          }
      }
  
      /// <summary>
      /// Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.
      /// </summary>
      [Category("Schema")]
      [DefaultValue("")]
      [DisplayName("Tables")]
      [RefreshProperties(RefreshProperties.All)]
      [Description("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.")]
      public string Tables {
          get { return _Tables; }
          set { 
            _Tables = value;
            // The comma-separated list stays a single string; it is not split into table names
            // here.
            SetValue("Tables", value);
          }
      }
  
      /// <summary>
      /// Use this value to connect to a specific Tenant in a multi-tenant installation of DynamicsNAV.
      /// </summary>
      [RefreshProperties(RefreshProperties.All)]
      [DefaultValue("")]
      [Description("Use this value to connect to a specific Tenant in a multi-tenant installation of DynamicsNAV.")]
      [Category("")]
      [DisplayName("Tenant")]
      public string Tenant {
          get { return _Tenant; }
          set { 
            _Tenant = value;
            SetValue("Tenant", value);
          }
      }
  
        /// <summary>
      /// The value in seconds until the timeout error is thrown, canceling the operation.
      /// </summary>
      [Category("")]
      [DisplayName("Timeout")]
      [DefaultValue("60")]
      [Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
      [RefreshProperties(RefreshProperties.All)]
      public string Timeout {
          get { return _Timeout; }
          set { 
            _Timeout = value;
            // Kept as text, with "60" as the reset value. "timeout" is also in
            // GetDefaultUndocumentedPropertyList, but TrySetValue matches this property first, so
            // such a key always lands here.
            SetValue("Timeout", value);
          }
      }
  
      /// <summary>
      /// URL to the DynamicsNAV server organization root. For example, http://MyServer:7048.
      /// </summary>
      [Description("URL to the DynamicsNAV server organization root. For example, http://MyServer:7048.")]
      [Category("Authentication")]
      [DefaultValue("")]
      [MyBrowsable]
      [DisplayName("Url")]
      [RefreshProperties(RefreshProperties.All)]
      public string Url {
          get { return _Url; }
          set { 
            _Url = value;
            // The text is stored as given; nothing here validates it as a URI.
            SetValue("Url", value);
          }
      }
  
      /// <summary>
      /// Whether or  not the Dynamics NAV server uses Etags.
      /// </summary>
      [DefaultValue("True")]
      [RefreshProperties(RefreshProperties.All)]
      [DisplayName("Use Etags")]
      [Description("Whether or  not the Dynamics NAV server uses Etags.")]
      [Category("")]
      public string UseEtags {
          get { return _UseEtags; }
          set { 
            _UseEtags = value;
            // Declared as a string with default "True", unlike the bool properties. TrySetValue
            // stores any text through Convert.ToString, so "yes" is accepted, and the indexer
            // returns the string "True" rather than a boxed bool.
            SetValue("Use Etags", value);
          }
      }
  
        /// <summary>
      /// Boolean determining if the Id column representing the direct URL to a given entity will be displayed.
      /// </summary>
      [Category("")]
      [DefaultValue("True")]
      [Description("Boolean determining if the Id column representing the direct URL to a given entity will be displayed.")]
      [DisplayName("Use Id Url")]
      [RefreshProperties(RefreshProperties.All)]
      public string UseIdUrl {
          get { return _UseIdUrl; }
          set { 
            _UseIdUrl = value;
            // Same string handling as UseEtags: any text is stored, and the reset value is the
            // string "True".
            SetValue("Use Id Url", value);
          }
      }
  
      /// <summary>
      /// The user who is authenticating to the Dynamics NAV server.
      /// </summary>
      [DefaultValue("")]
      [MyBrowsable]
      [RefreshProperties(RefreshProperties.All)]
      [DisplayName("User")]
      [Category("Authentication")]
      [Description("The user who is authenticating to the Dynamics NAV server.")]
      public string User {
          get { return _User; }
          set { 
            _User = value;
            // TryGetValue and TrySetValue compare whole keys, so "user" selects only this property
            // and never "Use Id Url" or "Use Etags", whatever the order of the checks.
            SetValue("User", value);
          }
      }
  
      /// <summary>
      /// The verbosity level that determines the amount of detail included in the log file.
      /// </summary>
      [Description("The verbosity level that determines the amount of detail included in the log file.")]
      [RefreshProperties(RefreshProperties.All)]
      [DefaultValue("1")]
      [Category("Logging")]
      [DisplayName("Verbosity")]
      public string Verbosity {
          get { return _Verbosity; }
          set { 
            _Verbosity = value;
            // Kept as text with "1" as the reset value; no numeric range is enforced here.
            SetValue("Verbosity", value);
          }
      }
          /// <summary>
    /// Gets a list of supported keywords.
    /// </summary>
    /// <value>The keys.</value>
    public override System.Collections.ICollection Keys {
      get {
        // Built on first use and cached in _validKeyWords. The base Keys lists only entries that
        // have been set; this returns all 42 spaced names whether or not they appear in
        // ConnectionString. Undocumented keys are never included. Reading this[name] for each
        // returns the field values, defaults included.
        if (_validKeyWords == null) {
          List<string> keys = new List<string>();
          keys.Add("Auth Scheme");
          keys.Add("Auto Cache");
          keys.Add("Cache Connection");
          keys.Add("Cache Location");
          keys.Add("Cache Metadata");
          keys.Add("Company");
          keys.Add("Continue On Error");
          keys.Add("Custom Headers");
          keys.Add("Custom Url Params");
          keys.Add("Data Format");
          keys.Add("Firewall Password");
          keys.Add("Firewall Port");
          keys.Add("Firewall Server");
          keys.Add("Firewall Type");
          keys.Add("Firewall User");
          keys.Add("Kerberos SPN");
          keys.Add("Location");
          keys.Add("Logfile");
          keys.Add("Max Log File Size");
          keys.Add("OData Version");
          keys.Add("Offline");
          keys.Add("Other");
          keys.Add("Password");
          keys.Add("Proxy Auth Scheme");
          keys.Add("Proxy Auto Detect");
          keys.Add("Proxy Password");
          keys.Add("Proxy Port");
          keys.Add("Proxy Server");
          keys.Add("Proxy SSL Type");
          keys.Add("Proxy User");
          keys.Add("Query Cache");
          keys.Add("Readonly");
          keys.Add("Server Instance");
          keys.Add("SSL Cert");
          keys.Add("Tables");
          keys.Add("Tenant");
          keys.Add("Timeout");
          keys.Add("Url");
          keys.Add("Use Etags");
          keys.Add("Use Id Url");
          keys.Add("User");
          keys.Add("Verbosity");
          // Wrapping the array in a ReadOnlyCollection stops callers from adding to or changing
          // the cached list.
          _validKeyWords = new ReadOnlyCollection<string>( keys.ToArray() );
        }
        return _validKeyWords;
      }
    }
    
    /// <summary>
    /// Removes the entry with the specified key from the System.Data.Common.DbConnectionStringBuilder instance.
    /// </summary>
    public override bool Remove(string key) {
      // Each line matches the key ignoring case against the spaced name and only then calls
      // base.Remove. When that returns true, the field goes back to the same default Clear uses.
      // Whitespace is not stripped here, so "authscheme" matches nothing and returns false. If a
      // key matches but was never set, base.Remove returns false and the field is left as it is.
      // Example: after Timeout = "30", Remove("Timeout") drops the entry, sets _Timeout to "60"
      // and returns true.
      if (_comparer.Compare(key, "Auth Scheme") == 0 && base.Remove(key)) { _AuthScheme = "NEGOTIATE"; return true; }
      if (_comparer.Compare(key, "Auto Cache") == 0 && base.Remove(key)) { _AutoCache = false; return true; }
      if (_comparer.Compare(key, "Cache Connection") == 0 && base.Remove(key)) { _CacheConnection = ""; return true; }
      if (_comparer.Compare(key, "Cache Location") == 0 && base.Remove(key)) { _CacheLocation = ""; return true; }
      if (_comparer.Compare(key, "Cache Metadata") == 0 && base.Remove(key)) { _CacheMetadata = false; return true; }
      if (_comparer.Compare(key, "Company") == 0 && base.Remove(key)) { _Company = ""; return true; }
      if (_comparer.Compare(key, "Continue On Error") == 0 && base.Remove(key)) { _ContinueOnError = false; return true; }
      if (_comparer.Compare(key, "Custom Headers") == 0 && base.Remove(key)) { _CustomHeaders = ""; return true; }
      if (_comparer.Compare(key, "Custom Url Params") == 0 && base.Remove(key)) { _CustomUrlParams = ""; return true; }
      if (_comparer.Compare(key, "Data Format") == 0 && base.Remove(key)) { _DataFormat = ""; return true; }
      if (_comparer.Compare(key, "Firewall Password") == 0 && base.Remove(key)) { _FirewallPassword = ""; return true; }
      if (_comparer.Compare(key, "Firewall Port") == 0 && base.Remove(key)) { _FirewallPort = ""; return true; }
      if (_comparer.Compare(key, "Firewall Server") == 0 && base.Remove(key)) { _FirewallServer = ""; return true; }
      if (_comparer.Compare(key, "Firewall Type") == 0 && base.Remove(key)) { _FirewallType = "NONE"; return true; }
      if (_comparer.Compare(key, "Firewall User") == 0 && base.Remove(key)) { _FirewallUser = ""; return true; }
      if (_comparer.Compare(key, "Kerberos SPN") == 0 && base.Remove(key)) { _KerberosSPN = ""; return true; }
      if (_comparer.Compare(key, "Location") == 0 && base.Remove(key)) { _Location = ""; return true; }
      if (_comparer.Compare(key, "Logfile") == 0 && base.Remove(key)) { _Logfile = ""; return true; }
      if (_comparer.Compare(key, "Max Log File Size") == 0 && base.Remove(key)) { _MaxLogFileSize = ""; return true; }
      if (_comparer.Compare(key, "OData Version") == 0 && base.Remove(key)) { _ODataVersion = "AUTO"; return true; }
      if (_comparer.Compare(key, "Offline") == 0 && base.Remove(key)) { _Offline = false; return true; }
      if (_comparer.Compare(key, "Other") == 0 && base.Remove(key)) { _Other = ""; return true; }
      if (_comparer.Compare(key, "Password") == 0 && base.Remove(key)) { _Password = ""; return true; }
      if (_comparer.Compare(key, "Proxy Auth Scheme") == 0 && base.Remove(key)) { _ProxyAuthScheme = ""; return true; }
      if (_comparer.Compare(key, "Proxy Auto Detect") == 0 && base.Remove(key)) { _ProxyAutoDetect = true; return true; }
      if (_comparer.Compare(key, "Proxy Password") == 0 && base.Remove(key)) { _ProxyPassword = ""; return true; }
      if (_comparer.Compare(key, "Proxy Port") == 0 && base.Remove(key)) { _ProxyPort = ""; return true; }
      if (_comparer.Compare(key, "Proxy Server") == 0 && base.Remove(key)) { _ProxyServer = ""; return true; }
      if (_comparer.Compare(key, "Proxy SSL Type") == 0 && base.Remove(key)) { _ProxySSLType = ""; return true; }
      if (_comparer.Compare(key, "Proxy User") == 0 && base.Remove(key)) { _ProxyUser = ""; return true; }
      if (_comparer.Compare(key, "Query Cache") == 0 && base.Remove(key)) { _QueryCache = ""; return true; }
      if (_comparer.Compare(key, "Readonly") == 0 && base.Remove(key)) { _Readonly = false; return true; }
      if (_comparer.Compare(key, "Server Instance") == 0 && base.Remove(key)) { _ServerInstance = ""; return true; }
      if (_comparer.Compare(key, "SSL Cert") == 0 && base.Remove(key)) { _SSLCert = ""; return true; }
      if (_comparer.Compare(key, "Tables") == 0 && base.Remove(key)) { _Tables = ""; return true; }
      if (_comparer.Compare(key, "Tenant") == 0 && base.Remove(key)) { _Tenant = ""; return true; }
      if (_comparer.Compare(key, "Timeout") == 0 && base.Remove(key)) { _Timeout = "60"; return true; }
      if (_comparer.Compare(key, "Url") == 0 && base.Remove(key)) { _Url = ""; return true; }
      if (_comparer.Compare(key, "Use Etags") == 0 && base.Remove(key)) { _UseEtags = "True"; return true; }
      if (_comparer.Compare(key, "Use Id Url") == 0 && base.Remove(key)) { _UseIdUrl = "True"; return true; }
      if (_comparer.Compare(key, "User") == 0 && base.Remove(key)) { _User = ""; return true; }
      if (_comparer.Compare(key, "Verbosity") == 0 && base.Remove(key)) { _Verbosity = "1"; return true; }
      // Undocumented properties are not handled here, so removing one returns false and leaves it
      // in UndocumentedProperties.
      return false;
    }

    /// <summary>
    /// Builds but does not throw the exception, so callers write throw InvalidKeyword(key). The
    /// message shows the key as the caller spelled it, because TryGetValue and TrySetValue
    /// normalize only their own copy.
    /// </summary>
    private Exception InvalidKeyword(string keyword) {
      return new ArgumentException(String.Format("Keyword not supported: '{0}'", keyword));
    }
    private void SetValue(string key, object value) {
      // base[key] calls the base indexer directly, bypassing the override, so the value goes
      // straight into the base store without key normalization. Convert.ToString gives
      // "True"/"False" for bools and an empty string for null, so a null property value becomes an
      // empty entry while the field keeps null.
      base[key] = Convert.ToString(value);
    }
    /// <summary>
    /// Gets or sets the string associated with the specified key.
    /// </summary>
    /// <value>The object at the specified key.</value>
    public override object this[string key] {
      // Only the 42 named keys are readable. An undocumented key that TrySetValue accepted still
      // throws here, and its value can be reached only through UndocumentedProperties. Bool
      // properties come back boxed as bool: this["auto cache"] returns false, not "False".
      get {
        object value = null;
        if(TryGetValue(key, out value)) {
          return value;
        }
        throw InvalidKeyword(key);
      }
      set {
      // Assignment runs through the property setter, so this["authscheme"] = "NTLM" stores "Auth
      // Scheme=NTLM" in the base store. Keys that are unknown and not on the undocumented list
      // throw ArgumentException. A bool key given text such as "yes" throws from Convert.ToBoolean
      // before any state changes.
      if(!TrySetValue(key, value)) {
          throw InvalidKeyword(key);
      }
      }
    }
    
    /// <summary>
    /// Backing fields for the 42 properties. They hold the effective value, defaults included,
    /// while the base store has entries only for values that were set. Clear gives them their
    /// defaults.
    /// </summary>
    private string _AuthScheme;
    private bool _AutoCache;
    private string _CacheConnection;
    private string _CacheLocation;
    private bool _CacheMetadata;
    private string _Company;
    private bool _ContinueOnError;
    private string _CustomHeaders;
    private string _CustomUrlParams;
    private string _DataFormat;
    private string _FirewallPassword;
    private string _FirewallPort;
    private string _FirewallServer;
    private string _FirewallType;
    private string _FirewallUser;
    private string _KerberosSPN;
    private string _Location;
    private string _Logfile;
    private string _MaxLogFileSize;
    private string _ODataVersion;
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
    private string _QueryCache;
    private bool _Readonly;
    private string _ServerInstance;
    private string _SSLCert;
    private string _Tables;
    private string _Tenant;
    private string _Timeout;
    private string _Url;
    private string _UseEtags;
    private string _UseIdUrl;
    private string _User;
    private string _Verbosity;
    /// <summary>
    /// Created on first write through UndocumentedProperties and dropped again by Clear. Its values
    /// never enter the base store, so they do not appear in ConnectionString.
    /// </summary>
    private Dictionary<string, string> _undocumentedProperties;
    

    /// <summary>
    /// Clears and resets the connection string to its default values.
    /// </summary>
    public override void Clear() {
      // base.Clear empties the key/value store first, then the fields are reset to the same
      // defaults Remove uses. Because the base ConnectionString setter also calls this override,
      // parsing a new string resets every field before its pairs are applied.
      base.Clear();
      
                _AuthScheme = "NEGOTIATE";
              _AutoCache = false;
              _CacheConnection = "";
              _CacheLocation = "";
              _CacheMetadata = false;
              _Company = "";
              _ContinueOnError = false;
              _CustomHeaders = "";
              _CustomUrlParams = "";
              _DataFormat = "";
              _FirewallPassword = "";
              _FirewallPort = "";
              _FirewallServer = "";
              _FirewallType = "NONE";
              _FirewallUser = "";
              _KerberosSPN = "";
              _Location = "";
              _Logfile = "";
              _MaxLogFileSize = "";
              _ODataVersion = "AUTO";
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
              _QueryCache = "";
              _Readonly = false;
              _ServerInstance = "";
              _SSLCert = "";
              _Tables = "";
              _Tenant = "";
              _Timeout = "60";
              _Url = "";
              _UseEtags = "True";
              _UseIdUrl = "True";
              _User = "";
              _Verbosity = "1";
              
      // Drops undocumented values only. The cached list of accepted undocumented names in
      // _providerUndocumentedPropertyList is kept.
      _undocumentedProperties = null;
    }

    /// <summary>
    /// Retrieves a value corresponding to the supplied key from this System.Data.Common.DbConnectionStringBuilder.
    /// </summary>
    /// <param name="key">The key of the item to retrieve.</param>
    /// <param name="value">The value corresponding to the key</param>
    /// <returns></returns>
    public override bool TryGetValue(string key, out object value) {
      // Removes all whitespace, so "Auth Scheme", "AuthScheme" and "auth  scheme" all become one
      // form, which _comparer then matches against "authscheme" ignoring case. A null key makes
      // Regex.Replace throw ArgumentNullException.
      key = System.Text.RegularExpressions.Regex.Replace(key, @"\s+", String.Empty);
      value = null;
      // The first matching name returns its property value. That value comes from the field, so
      // unset keys report their defaults.
      if (_comparer.Compare(key, "authscheme") == 0) {
        value = AuthScheme;
        return true;
      }
      if (_comparer.Compare(key, "autocache") == 0) {
        value = AutoCache;
        return true;
      }
      if (_comparer.Compare(key, "cacheconnection") == 0) {
        value = CacheConnection;
        return true;
      }
      if (_comparer.Compare(key, "cachelocation") == 0) {
        value = CacheLocation;
        return true;
      }
      if (_comparer.Compare(key, "cachemetadata") == 0) {
        value = CacheMetadata;
        return true;
      }
      if (_comparer.Compare(key, "company") == 0) {
        value = Company;
        return true;
      }
      if (_comparer.Compare(key, "continueonerror") == 0) {
        value = ContinueOnError;
        return true;
      }
      if (_comparer.Compare(key, "customheaders") == 0) {
        value = CustomHeaders;
        return true;
      }
      if (_comparer.Compare(key, "customurlparams") == 0) {
        value = CustomUrlParams;
        return true;
      }
      if (_comparer.Compare(key, "dataformat") == 0) {
        value = DataFormat;
        return true;
      }
      if (_comparer.Compare(key, "firewallpassword") == 0) {
        value = FirewallPassword;
        return true;
      }
      if (_comparer.Compare(key, "firewallport") == 0) {
        value = FirewallPort;
        return true;
      }
      if (_comparer.Compare(key, "firewallserver") == 0) {
        value = FirewallServer;
        return true;
      }
      if (_comparer.Compare(key, "firewalltype") == 0) {
        value = FirewallType;
        return true;
      }
      if (_comparer.Compare(key, "firewalluser") == 0) {
        value = FirewallUser;
        return true;
      }
      if (_comparer.Compare(key, "kerberosspn") == 0) {
        value = KerberosSPN;
        return true;
      }
      if (_comparer.Compare(key, "location") == 0) {
        value = Location;
        return true;
      }
      if (_comparer.Compare(key, "logfile") == 0) {
        value = Logfile;
        return true;
      }
      if (_comparer.Compare(key, "maxlogfilesize") == 0) {
        value = MaxLogFileSize;
        return true;
      }
      if (_comparer.Compare(key, "odataversion") == 0) {
        value = ODataVersion;
        return true;
      }
      if (_comparer.Compare(key, "offline") == 0) {
        value = Offline;
        return true;
      }
      if (_comparer.Compare(key, "other") == 0) {
        value = Other;
        return true;
      }
      if (_comparer.Compare(key, "password") == 0) {
        value = Password;
        return true;
      }
      if (_comparer.Compare(key, "proxyauthscheme") == 0) {
        value = ProxyAuthScheme;
        return true;
      }
      if (_comparer.Compare(key, "proxyautodetect") == 0) {
        value = ProxyAutoDetect;
        return true;
      }
      if (_comparer.Compare(key, "proxypassword") == 0) {
        value = ProxyPassword;
        return true;
      }
      if (_comparer.Compare(key, "proxyport") == 0) {
        value = ProxyPort;
        return true;
      }
      if (_comparer.Compare(key, "proxyserver") == 0) {
        value = ProxyServer;
        return true;
      }
      if (_comparer.Compare(key, "proxyssltype") == 0) {
        value = ProxySSLType;
        return true;
      }
      if (_comparer.Compare(key, "proxyuser") == 0) {
        value = ProxyUser;
        return true;
      }
      if (_comparer.Compare(key, "querycache") == 0) {
        value = QueryCache;
        return true;
      }
      if (_comparer.Compare(key, "readonly") == 0) {
        value = Readonly;
        return true;
      }
      if (_comparer.Compare(key, "serverinstance") == 0) {
        value = ServerInstance;
        return true;
      }
      if (_comparer.Compare(key, "sslcert") == 0) {
        value = SSLCert;
        return true;
      }
      if (_comparer.Compare(key, "tables") == 0) {
        value = Tables;
        return true;
      }
      if (_comparer.Compare(key, "tenant") == 0) {
        value = Tenant;
        return true;
      }
      if (_comparer.Compare(key, "timeout") == 0) {
        value = Timeout;
        return true;
      }
      if (_comparer.Compare(key, "url") == 0) {
        value = Url;
        return true;
      }
      if (_comparer.Compare(key, "useetags") == 0) {
        value = UseEtags;
        return true;
      }
      if (_comparer.Compare(key, "useidurl") == 0) {
        value = UseIdUrl;
        return true;
      }
      if (_comparer.Compare(key, "user") == 0) {
        value = User;
        return true;
      }
      if (_comparer.Compare(key, "verbosity") == 0) {
        value = Verbosity;
        return true;
      }
      // Unknown keys and undocumented keys both end here, leaving value null.
      return false;
    }
    
    /// <summary>
    /// Created lazily so Clear can reset it just by nulling the field. Keys are the lowercased,
    /// space-free names that TrySetValue stores under.
    /// </summary>
    internal Dictionary<string, string> UndocumentedProperties {
      get {
        if (_undocumentedProperties == null)
          _undocumentedProperties = new Dictionary<string, string>();
        return _undocumentedProperties;
      }
    }

    private List<string> _providerUndocumentedPropertyList = null;
    /// <summary>
    /// Built once per instance and cached: the fixed defaults plus the names derived from what
    /// App.Items.ProviderSettings.p.U returns for "UndocumentedProperties". A later change to that
    /// setting is not seen by an existing builder.
    /// </summary>
    private List<string> ProviderUndocumentedPropertyList {
      get {
        if (_providerUndocumentedPropertyList == null) {
          _providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList(); // properties that have been already handled in the connector
          string undocumentedProperties = App.Items.ProviderSettings.p.U("UndocumentedProperties"); // undocumented property list
          // A null or empty result adds nothing, leaving only the defaults.
          if (!string.IsNullOrEmpty(undocumentedProperties)) {
            string[] values = App.Items.AttributeHelper.A(undocumentedProperties, true, ",");
            for (int i = 0; i < values.Length; ++i) {
              string val = values[i];
              // Lowercased and stripped of whitespace to match the form TrySetValue produces, so
              // an entry "Client Culture" matches a key "clientculture" or "CLIENT CULTURE". A
              // name already in the defaults is added again, which does not affect Contains.
              string key = System.Text.RegularExpressions.Regex.Replace(val.ToLower(), @"\s+", String.Empty);
              _providerUndocumentedPropertyList.Add(key);
            }
          }
        }
        return _providerUndocumentedPropertyList;
      }
    }
    /// <summary>
    /// Returns a new list on each call, so additions made in ProviderUndocumentedPropertyList never
    /// change this fixed set. The entries are already lowercased and space-free.
    /// </summary>
    private static List<string> GetDefaultUndocumentedPropertyList() {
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
        "supportaccesslinkedmode",
        "timeout"
      });
    }


    /// <summary>
    /// OrdinalIgnoreCase compares character codes without culture rules, so keyword matching does
    /// not depend on the current culture. Every keyword check in the class uses this comparer.
    /// </summary>
    private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;
    /// <summary>
    /// Cache for Keys; null until Keys is first read.
    /// </summary>
    private ReadOnlyCollection<string> _validKeyWords = null;

    private bool TrySetValue(string key, object value) {
      // Same whitespace stripping as TryGetValue, so both accept one key in any spacing and case.
      key = System.Text.RegularExpressions.Regex.Replace(key, @"\s+", String.Empty);
      if (_comparer.Compare(key, "authscheme") == 0) {
        // Assigning through the property rather than the field is what also writes the base entry
        // under the spaced name.
        AuthScheme = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "autocache") == 0) {
        // Convert.ToBoolean accepts a bool or the text "true"/"false" in any case, and null gives
        // false. Other text such as "1" or "yes" throws FormatException.
        AutoCache = Convert.ToBoolean(value);
        return true;
      }
      if (_comparer.Compare(key, "cacheconnection") == 0) {
        CacheConnection = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "cachelocation") == 0) {
        CacheLocation = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "cachemetadata") == 0) {
        CacheMetadata = Convert.ToBoolean(value);
        return true;
      }
      if (_comparer.Compare(key, "company") == 0) {
        Company = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "continueonerror") == 0) {
        ContinueOnError = Convert.ToBoolean(value);
        return true;
      }
      if (_comparer.Compare(key, "customheaders") == 0) {
        CustomHeaders = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "customurlparams") == 0) {
        CustomUrlParams = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "dataformat") == 0) {
        DataFormat = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "firewallpassword") == 0) {
        FirewallPassword = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "firewallport") == 0) {
        FirewallPort = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "firewallserver") == 0) {
        FirewallServer = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "firewalltype") == 0) {
        FirewallType = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "firewalluser") == 0) {
        FirewallUser = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "kerberosspn") == 0) {
        KerberosSPN = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "location") == 0) {
        Location = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "logfile") == 0) {
        Logfile = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "maxlogfilesize") == 0) {
        MaxLogFileSize = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "odataversion") == 0) {
        ODataVersion = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "offline") == 0) {
        Offline = Convert.ToBoolean(value);
        return true;
      }
      if (_comparer.Compare(key, "other") == 0) {
        Other = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "password") == 0) {
        Password = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "proxyauthscheme") == 0) {
        ProxyAuthScheme = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "proxyautodetect") == 0) {
        ProxyAutoDetect = Convert.ToBoolean(value);
        return true;
      }
      if (_comparer.Compare(key, "proxypassword") == 0) {
        ProxyPassword = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "proxyport") == 0) {
        ProxyPort = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "proxyserver") == 0) {
        ProxyServer = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "proxyssltype") == 0) {
        ProxySSLType = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "proxyuser") == 0) {
        ProxyUser = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "querycache") == 0) {
        QueryCache = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "readonly") == 0) {
        Readonly = Convert.ToBoolean(value);
        return true;
      }
      if (_comparer.Compare(key, "serverinstance") == 0) {
        ServerInstance = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "sslcert") == 0) {
        SSLCert = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "tables") == 0) {
        Tables = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "tenant") == 0) {
        Tenant = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "timeout") == 0) {
        Timeout = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "url") == 0) {
        Url = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "useetags") == 0) {
        UseEtags = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "useidurl") == 0) {
        UseIdUrl = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "user") == 0) {
        User = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "verbosity") == 0) {
        Verbosity = Convert.ToString(value);
        return true;
      }
      // Reached only when none of the 42 names matched. Lowercasing gives the same form as the
      // undocumented list, and the same form is used as the dictionary key. For example, "Client
      // Culture=de-DE" is stored under clientculture.
      key = key.ToLower();
      if (ProviderUndocumentedPropertyList.Contains(key)) { // property is one of the undocumented connection string properties names in the connector
        // A repeated key overwrites the earlier value.
        UndocumentedProperties[key] = Convert.ToString(value);
        return true;
      }
      // False makes the indexer throw ArgumentException through InvalidKeyword.
      return false;
    }
        /// <summary>
        /// Gets or sets the connection string. Setting a null or empty value applies the default connection string.
        /// </summary>
        /// <value>The connection string.</value>
        public string ConnectionString {
            // Returns the text the base builds from its store. Only keys that were set appear;
            // fields still at their defaults and undocumented properties are left out.
            get {
                return base.ConnectionString;
            }
            set {
                // This property is declared without override, so it hides the base one. Only calls
                // made through this class's type get the empty-string default; a
                // DbConnectionStringBuilder reference goes to the base setter directly.
                if (String.IsNullOrEmpty(value)) {
                    // GetDefaultConnectionString runs before the base setter clears anything, so
                    // the current Offline value carries over. With Offline true, assigning ""
                    // yields "Offline=True".
                    base.ConnectionString = GetDefaultConnectionString();
                } else
                  base.ConnectionString = value;
            }
        }

        /// <summary>
        /// Gets the default connection string.
        /// </summary>
        public string GetDefaultConnectionString()    {
          // String.Format writes the bool as "True" or "False", which the base parser passes on
          // and Convert.ToBoolean reads back.
          return String.Format("Offline={0}", Offline);
        }

    }
}
