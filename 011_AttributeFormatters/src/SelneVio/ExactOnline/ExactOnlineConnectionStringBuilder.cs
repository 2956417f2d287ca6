/*
 * Builds and parses connection strings for an Exact Online provider, exposing each of the
 * thirty-two documented keywords as a typed property that a property grid can edit. Every property
 * setter updates a private backing field and also writes the text form into the base
 * DbConnectionStringBuilder dictionary. The field answers reads, and the dictionary produces
 * ConnectionString. Parsing goes the other way: the base ConnectionString setter hands each pair
 * to the indexer, which normalises the key in TrySetValue and calls the matching property setter.
 * Clear and Remove restore backing-field defaults. Keys outside the documented set are accepted
 * only if they appear in a lazily built list of undocumented names, and their values are kept in a
 * separate dictionary that never reaches the connection string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Globalization;
using System.ComponentModel;
using System.Text.RegularExpressions;
using AttributeFormatters;

namespace SelneVio.ExactOnline {
  /// <summary>
  /// DefaultProperty makes Division the property that a property grid selects when it first shows
  /// this builder.
  /// </summary>
  [TypeConverter(typeof(ExactOnlineConnectionStringBuilderPropertySorter))]
  [DefaultProperty("Division")]
  public class ExactOnlineConnectionStringBuilder : DbConnectionStringBuilder {
      /// <summary>
      /// Backing fields, one per documented keyword. AutoCache, CacheMetadata, Offline,
      /// ProxyAutoDetect and Readonly are bool; every other setting is kept as a string, including
      /// numeric ones such as Timeout and Verbosity. Clear assigns every field, so none is null
      /// after construction unless a setter is later given null.
      /// </summary>
      bool _AutoCache;
      String _CacheConnection;
      String _CacheLocation;
      bool _CacheMetadata;
      String _Division;
      String _FirewallPassword;
      String _FirewallPort;
      String _FirewallServer;
      String _FirewallType;
      String _FirewallUser;
      String _Location;
      String _Logfile;
      String _MaxLogFileSize;
      String _OAuthCallbackURL;
      String _OAuthClientId;
      String _OAuthClientSecret;
      bool _Offline;
      String _Other;
      String _ProxyAuthScheme;
      bool _ProxyAutoDetect;
      String _ProxyPassword;
      String _ProxyPort;
      String _ProxyServer;
      String _ProxySSLType;
      String _ProxyUser;
      String _QueryCache;
      bool _Readonly;
      String _Region;
      String _SSLCert;
      String _Tables;
      String _Timeout;
      String _Verbosity;


      /// <summary>
      /// The documented keywords in their spaced display form. This is also the key each property
      /// setter writes into the base dictionary, so it is the form that appears in
      /// ConnectionString. Its thirty-two entries match the thirty-two backing fields and the
      /// branches in TryGetValue, TrySetValue and Remove, so adding a keyword needs an entry in
      /// each of those places.
      /// </summary>
      static readonly ReadOnlyCollection<string> _validKeyWords = new List<string>(new string[]{"Auto Cache","Cache Connection","Cache Location","Cache Metadata","Division","Firewall Password","Firewall Port","Firewall Server","Firewall Type","Firewall User","Location","Logfile","Max Log File Size","OAuth Callback URL","OAuth Client Id","OAuth Client Secret","Offline","Other","Proxy Auth Scheme","Proxy Auto Detect","Proxy Password","Proxy Port","Proxy Server","Proxy SSL Type","Proxy User","Query Cache","Readonly","Region","SSL Cert","Tables","Timeout","Verbosity",}).AsReadOnly();
      /// <summary>
      /// Case-insensitive ordinal comparison used by every key check; Compare returns 0 on a match,
      /// so "DIVISION" and "division" both select Division. It does not ignore spaces, which is why
      /// TryGetValue and TrySetValue strip whitespace first while Remove compares against the
      /// spaced names.
      /// </summary>
      static readonly System.StringComparer _comparer = System.StringComparer.OrdinalIgnoreCase;

      
      /// <summary>
      /// Values for accepted undocumented keys, keyed by the lowercased, space-free name. The field
      /// is null until first use through UndocumentedProperties and is set back to null by Clear.
      /// These values are never written to the base dictionary, so they do not appear in
      /// ConnectionString.
      /// </summary>
      Dictionary<string, string> _undocumentedProperties;
      /// <summary>
      /// Cache of the undocumented names that TrySetValue accepts. It is built on first access and
      /// kept for the life of the instance; Clear does not reset it.
      /// </summary>
      List<string> _providerUndocumentedPropertyList;

      /// <summary>
      /// An empty string makes the ConnectionString setter fall back to GetDefaultConnectionString,
      /// so a new builder starts as "Offline=False".
      /// </summary>
      public ExactOnlineConnectionStringBuilder() : this("") { }
      
      /// <summary>
      /// Clear runs first so every backing field holds its default before any pair of connString
      /// reaches the property setters.
      /// </summary>
      public ExactOnlineConnectionStringBuilder(string connString) {
          Clear();
          ConnectionString = connString;
      }

      /// <summary>
      /// Hides the base property so that an empty or null value is replaced with the default string
      /// rather than producing an empty connection string. The base setter parses the text and
      /// passes each pair through this class's indexer. An unsupported keyword therefore raises the
      /// ArgumentException built by InvalidKeyword.
      /// </summary>
      public new string ConnectionString {
          get { 
            return base.ConnectionString;
          }
          set {
            if (string.IsNullOrEmpty(value)) {
                // GetDefaultConnectionString is evaluated before the base setter clears anything,
                // so it uses the current Offline value. For example, after Offline = true,
                // assigning "" yields "Offline=True", and parsing that pair sets Offline back to
                // true.
                base.ConnectionString = GetDefaultConnectionString();    
            } else {
                base.ConnectionString = value;
            }
            
          }
      }

      /// <summary>
      /// String.Format turns the bool into "True" or "False"; the result is the only pair in a
      /// default connection string.
      /// </summary>
      public string GetDefaultConnectionString() {
          return String.Format("Offline={0}", Offline);
      }

      [DisplayName("Auto Cache")]
      [DefaultValue(false)]
      [Category("Caching")]
      [Description("The AutoCache property controls automatic caching of data.")]
      [RefreshProperties(RefreshProperties.All)]
          public bool AutoCache { 
            get { return _AutoCache; }
            set { 
              // Every setter follows the same two steps. The field keeps the typed value that the
              // getter and TryGetValue return, and SetValue writes its text form under the spaced
              // keyword so that ConnectionString reflects it. Skipping SetValue would leave
              // ConnectionString out of step with the property.
              _AutoCache = value;
              // A bool is stored as "True" or "False"; TrySetValue reads it back with
              // Convert.ToBoolean when the string is parsed again.
              SetValue("Auto Cache", value);
            }
          }

      [DisplayName("Cache Connection")]
      [Category("Caching")]
      [DefaultValue("")]
      [RefreshProperties(RefreshProperties.All)]
      [Description("The connection string for the cache database.")]
          public string CacheConnection { 
            get { return _CacheConnection; }
            set { 
              _CacheConnection = value;
              SetValue("Cache Connection", value);
            }
          }

      [Category("Caching")]
      [RefreshProperties(RefreshProperties.All)]
      [Description("Specifies the path to the cache when caching to a file.")]
      [DefaultValue("")]
      [DisplayName("Cache Location")]
          public string CacheLocation { 
            get { return _CacheLocation; }
            set { 
              _CacheLocation = value;
              SetValue("Cache Location", value);
            }
          }

      [Category("Caching")]
      [DefaultValue(false)]
      [Description("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.")]
      [RefreshProperties(RefreshProperties.All)]
      [DisplayName("Cache Metadata")]
          public bool CacheMetadata { 
            get { return _CacheMetadata; }
            set { 
              _CacheMetadata = value;
              SetValue("Cache Metadata", value);
            }
          }

      [Category("Authentication")]
      [DefaultValue("")]
      [DisplayName("Division")]
      [RefreshProperties(RefreshProperties.All)]
      [Description("The Division associated with the Exact Online administration.")]
          public string Division { 
            get { return _Division; }
            set { 
              _Division = value;
              SetValue("Division", value);
            }
          }

      /// <summary>
      /// PasswordPropertyText asks a property grid to mask the value on screen. The text itself is
      /// still written as given to the base dictionary and so to ConnectionString.
      /// </summary>
      [DefaultValue("")]
      [PasswordPropertyText(true)]
      [RefreshProperties(RefreshProperties.All)]
      [Description("A password, if authentication is required to connect through a firewall.")]
      [Category("Firewall")]
      [DisplayName("Firewall Password")]
          public string FirewallPassword { 
            get { return _FirewallPassword; }
            set { 
              _FirewallPassword = value;
              SetValue("Firewall Password", value);
            }
          }

      [Description("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.")]
      [DefaultValue("")]
      [Category("Firewall")]
      [RefreshProperties(RefreshProperties.All)]
      [DisplayName("Firewall Port")]
          public string FirewallPort { 
            get { return _FirewallPort; }
            set { 
              _FirewallPort = value;
              SetValue("Firewall Port", value);
            }
          }

      [Category("Firewall")]
      [DisplayName("Firewall Server")]
      [DefaultValue("")]
      [Description("Specify a firewall name or IP address to authenticate requested connections, if necessary.")]
      [RefreshProperties(RefreshProperties.All)]
          public string FirewallServer { 
            get { return _FirewallServer; }
            set { 
              _FirewallServer = value;
              SetValue("Firewall Server", value);
            }
          }

      /// <summary>
      /// The candidate list is a single comma-separated string used with the custom converter. The
      /// setter does not check the value against it, so any text assigned is stored as given.
      /// </summary>
      [CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
      [Category("Firewall")]
      [DisplayName("Firewall Type")]
      [TypeConverter(typeof(ExactOnlineConnectionStringBuilderConverter))]
      [RefreshProperties(RefreshProperties.All)]
      [Description("The type of firewall to connect through.")]
      [DefaultValue("NONE")]
          public string FirewallType { 
            get { return _FirewallType; }
            set { 
              _FirewallType = value;
              SetValue("Firewall Type", value);
            }
          }

      [Category("Firewall")]
      [RefreshProperties(RefreshProperties.All)]
      [DefaultValue("")]
      [Description("The user name to authenticate with the firewall.")]
      [DisplayName("Firewall User")]
          public string FirewallUser { 
            get { return _FirewallUser; }
            set { 
              _FirewallUser = value;
              SetValue("Firewall User", value);
            }
          }

      /// <summary>
      /// The folder editor only changes how a designer picks the path; the setter stores whatever
      /// string it receives.
      /// </summary>
      [DefaultValue("")]
      [Category("Schema")]
      [Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
      [DisplayName("Location")]
      [RefreshProperties(RefreshProperties.All)]
      [Editor(typeof(FolderSelector), typeof(System.Drawing.Design.UITypeEditor))]
          public string Location { 
            get { return _Location; }
            set { 
              _Location = value;
              SetValue("Location", value);
            }
          }

      [RefreshProperties(RefreshProperties.All)]
      [DisplayName("Logfile")]
      [Category("Logging")]
      [Description("A path to the log file.")]
      [DefaultValue("")]
      [Editor(typeof(FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
          public string Logfile { 
            get { return _Logfile; }
            set { 
              _Logfile = value;
              SetValue("Logfile", value);
            }
          }

      [DisplayName("Max Log File Size")]
      [Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
      [RefreshProperties(RefreshProperties.All)]
      [Category("Logging")]
      [DefaultValue("")]
          public string MaxLogFileSize { 
            get { return _MaxLogFileSize; }
            set { 
              _MaxLogFileSize = value;
              SetValue("Max Log File Size", value);
            }
          }

      [Description("The OAuth callback URL to return to when authenticating. Set this property to the Return URL of the authenticating Exact Online application.")]
      [DisplayName("OAuth Callback URL")]
      [DefaultValue("")]
      [RefreshProperties(RefreshProperties.All)]
      [Category("OAuth")]
          public string OAuthCallbackURL { 
            get { return _OAuthCallbackURL; }
            set { 
              _OAuthCallbackURL = value;
              SetValue("OAuth Callback URL", value);
            }
          }

      [Category("OAuth")]
      [DefaultValue("")]
      [Description("The client Id assigned when you register your application with an OAuth authorization server.")]
      [DisplayName("OAuth Client Id")]
      [RefreshProperties(RefreshProperties.All)]
          public string OAuthClientId { 
            get { return _OAuthClientId; }
            set { 
              _OAuthClientId = value;
              SetValue("OAuth Client Id", value);
            }
          }

      [DefaultValue("")]
      [RefreshProperties(RefreshProperties.All)]
      [Category("OAuth")]
      [Description("The client secret assigned when you register your application with an OAuth authorization server.")]
      [DisplayName("OAuth Client Secret")]
          public string OAuthClientSecret { 
            get { return _OAuthClientSecret; }
            set { 
              _OAuthClientSecret = value;
              SetValue("OAuth Client Secret", value);
            }
          }

      /// <summary>
      /// Offline is the one keyword that GetDefaultConnectionString puts into the default
      /// connection string.
      /// </summary>
      [DisplayName("Offline")]
      [Category("Caching")]
      [RefreshProperties(RefreshProperties.All)]
      [DefaultValue(false)]
      [Description("Use offline mode to get the data from the cache instead of the live source.")]
          public bool Offline { 
            get { return _Offline; }
            set { 
              _Offline = value;
              SetValue("Offline", value);
            }
          }

      /// <summary>
      /// The whole text is stored under the single keyword "Other"; nothing in this class splits it
      /// into separate keywords.
      /// </summary>
      [DefaultValue("")]
      [Description("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]
      [DisplayName("Other")]
      [RefreshProperties(RefreshProperties.All)]
      [Category("")]
          public string Other { 
            get { return _Other; }
            set { 
              _Other = value;
              SetValue("Other", value);
            }
          }

      [RefreshProperties(RefreshProperties.All)]
      [Category("Proxy")]
      [Description("The proxy server authorization scheme (default: BASIC).")]
      [DisplayName("Proxy Auth Scheme")]
      [TypeConverter(typeof(ExactOnlineConnectionStringBuilderConverter))]
      [CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
      [DefaultValue("")]
          public string ProxyAuthScheme { 
            get { return _ProxyAuthScheme; }
            set { 
              _ProxyAuthScheme = value;
              SetValue("Proxy Auth Scheme", value);
            }
          }

      /// <summary>
      /// Unlike the other switches, this one defaults to true. A cleared builder therefore reports
      /// ProxyAutoDetect as true even though the base dictionary holds no "Proxy Auto Detect"
      /// entry.
      /// </summary>
      [DisplayName("Proxy Auto Detect")]
      [Description("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.")]
      [Category("Proxy")]
      [RefreshProperties(RefreshProperties.All)]
      [DefaultValue(true)]
          public bool ProxyAutoDetect { 
            get { return _ProxyAutoDetect; }
            set { 
              _ProxyAutoDetect = value;
              SetValue("Proxy Auto Detect", value);
            }
          }

      [Category("Proxy")]
      [PasswordPropertyText(true)]
      [Description("A password, if authenticating with a proxy server.")]
      [DefaultValue("")]
      [DisplayName("Proxy Password")]
      [RefreshProperties(RefreshProperties.All)]
          public string ProxyPassword { 
            get { return _ProxyPassword; }
            set { 
              _ProxyPassword = value;
              SetValue("Proxy Password", value);
            }
          }

      /// <summary>
      /// Kept as text, so a value that is not a number is stored as given.
      /// </summary>
      [Description("The TCP port for the proxy ProxyServer (default: 80).")]
      [DisplayName("Proxy Port")]
      [DefaultValue("")]
      [Category("Proxy")]
      [RefreshProperties(RefreshProperties.All)]
          public string ProxyPort { 
            get { return _ProxyPort; }
            set { 
              _ProxyPort = value;
              SetValue("Proxy Port", value);
            }
          }

      [DefaultValue("")]
      [Description("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.")]
      [Category("Proxy")]
      [DisplayName("Proxy Server")]
      [RefreshProperties(RefreshProperties.All)]
          public string ProxyServer { 
            get { return _ProxyServer; }
            set { 
              _ProxyServer = value;
              SetValue("Proxy Server", value);
            }
          }

      [RefreshProperties(RefreshProperties.All)]
      [DefaultValue("")]
      [TypeConverter(typeof(ExactOnlineConnectionStringBuilderConverter))]
      [CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
      [Description("The SSL type to use when connecting to the proxy server (default: AUTO).")]
      [Category("Proxy")]
      [DisplayName("Proxy SSL Type")]
          public string ProxySSLType { 
            get { return _ProxySSLType; }
            set { 
              _ProxySSLType = value;
              SetValue("Proxy SSL Type", value);
            }
          }

      [Category("Proxy")]
      [RefreshProperties(RefreshProperties.All)]
      [Description("A user name, if authentication is to be used for the proxy.")]
      [DisplayName("Proxy User")]
      [DefaultValue("")]
          public string ProxyUser { 
            get { return _ProxyUser; }
            set { 
              _ProxyUser = value;
              SetValue("Proxy User", value);
            }
          }

      /// <summary>
      /// A string, so the number of seconds is neither parsed nor range-checked here.
      /// </summary>
      [Description("The time duration, in seconds, for which the in-memory cached data is reused.")]
      [RefreshProperties(RefreshProperties.All)]
      [Category("Caching")]
      [DisplayName("Query Cache")]
      [DefaultValue("")]
          public string QueryCache { 
            get { return _QueryCache; }
            set { 
              _QueryCache = value;
              SetValue("Query Cache", value);
            }
          }

      [Category("")]
      [DisplayName("Readonly")]
      [RefreshProperties(RefreshProperties.All)]
      [Description("You can use this property to enforce read-only access to Exact Online from the provider.")]
      [DefaultValue(false)]
          public bool Readonly { 
            get { return _Readonly; }
            set { 
              _Readonly = value;
              SetValue("Readonly", value);
            }
          }

      /// <summary>
      /// The default "United States" is one of the five candidate names; as with the other string
      /// settings, any text assigned is kept as given.
      /// </summary>
      [Description("The region of the Exact Online server to which you are connecting.")]
      [DefaultValue("United States")]
      [CandidateValue("Belgium,Germany,The Netherlands,United Kingdom,United States")]
      [DisplayName("Region")]
      [Category("Authentication")]
      [MyBrowsable]
      [TypeConverter(typeof(ExactOnlineConnectionStringBuilderConverter))]
      [RefreshProperties(RefreshProperties.All)]
          public string Region { 
            get { return _Region; }
            set { 
              _Region = value;
              SetValue("Region", value);
            }
          }

      [RefreshProperties(RefreshProperties.All)]
      [Category("")]
      [DefaultValue("")]
      [Editor("System.ComponentModel.Design.MultilineStringEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03F5F7f11d50a3a", typeof(System.Drawing.Design.UITypeEditor))]
      [DisplayName("SSL Cert")]
      [Description("The certificate to be accepted from the server when connecting using SSL.")]
          public string SSLCert { 
            get { return _SSLCert; }
            set { 
              _SSLCert = value;
              SetValue("SSL Cert", value);
            }
          }

      /// <summary>
      /// The comma-separated list is stored as one string; this class does not split it.
      /// </summary>
      [DefaultValue("")]
      [Description("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.")]
      [Category("Schema")]
      [RefreshProperties(RefreshProperties.All)]
      [DisplayName("Tables")]
          public string Tables { 
            get { return _Tables; }
            set { 
              _Tables = value;
              SetValue("Tables", value);
            }
          }

      /// <summary>
      /// Kept as a string, so "60" is stored and returned as text, not as an integer.
      /// </summary>
      [Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
      [RefreshProperties(RefreshProperties.All)]
      [Category("")]
      [DisplayName("Timeout")]
      [DefaultValue("60")]
          public string Timeout { 
            get { return _Timeout; }
            set { 
              _Timeout = value;
              SetValue("Timeout", value);
            }
          }

      [Description("The verbosity level that determines the amount of detail included in the log file.")]
      [DisplayName("Verbosity")]
      [RefreshProperties(RefreshProperties.All)]
      [Category("Logging")]
      [DefaultValue("1")]
          public string Verbosity { 
            get { return _Verbosity; }
            set { 
              _Verbosity = value;
              SetValue("Verbosity", value);
            }
          }

      /// <summary>
      /// Indexer used both by callers and by the base ConnectionString parser. Reads go through
      /// TryGetValue and return the typed value, so this["Offline"] gives a boxed bool, not the
      /// stored text. Writes go through TrySetValue, and a keyword that it does not accept becomes
      /// an ArgumentException.
      /// </summary>
      public override object this[string key] {
            get {
              object value = null;
              // On a miss, value stays null and the getter throws rather than returning null.
              if(TryGetValue(key, out value)) {
                return value;
              }

              throw InvalidKeyword(key);
            }
            set {
              if(! TrySetValue(key, value)) {
                  throw InvalidKeyword(key);
              }
            }
      }

      /// <summary>
      /// This override clears the base dictionary and resets the backing fields and the
      /// undocumented values. Each default here must match
      /// the DefaultValue attribute of its property and the value restored in Remove. Otherwise the
      /// property grid shows a changed value as non-default, or a removed key reverts to a
      /// different value.
      /// </summary>
      public override void Clear() {
            // base.Clear empties the key/value dictionary, so ConnectionString is empty until a
            // setter or the indexer writes again.
            base.Clear();
            _AutoCache = false;
            _CacheConnection = "";
            _CacheLocation = "";
            _CacheMetadata = false;
            _Division = "";
            _FirewallPassword = "";
            _FirewallPort = "";
            _FirewallServer = "";
            _FirewallType = "NONE";
            _FirewallUser = "";
            _Location = "";
            _Logfile = "";
            _MaxLogFileSize = "";
            _OAuthCallbackURL = "";
            _OAuthClientId = "";
            _OAuthClientSecret = "";
            _Offline = false;
            _Other = "";
            _ProxyAuthScheme = "";
            _ProxyAutoDetect = true;
            _ProxyPassword = "";
            _ProxyPort = "";
            _ProxyServer = "";
            _ProxySSLType = "";
            _ProxyUser = "";
            _QueryCache = "";
            _Readonly = false;
            _Region = "United States";
            _SSLCert = "";
            _Tables = "";
            _Timeout = "60";
            _Verbosity = "1";
            
        // Dropping the dictionary discards every undocumented value; the next
        // UndocumentedProperties access creates an empty one. The cached list of accepted
        // undocumented names is left in place.
        _undocumentedProperties = null;
      }

      /// <summary>
      /// Always returns the full keyword list, not only the keys that currently hold a value.
      /// </summary>
      public override System.Collections.ICollection Keys {
        get {
          return _validKeyWords;
        }
      }

      public override bool Remove(String key) {
        // Matching is case-insensitive but needs the spaced name, so Remove("max log file size")
        // works while Remove("MaxLogFileSize") returns false. The field is reset only when
        // base.Remove finds the key. For a documented keyword that was never set, the field is
        // left unchanged and the method falls through to return false.
        if(_comparer.Compare(key, "Auto Cache") == 0 && base.Remove(key)) {
          _AutoCache = false;
          return true;
        }
        if(_comparer.Compare(key, "Cache Connection") == 0 && base.Remove(key)) {
          _CacheConnection = "";
          return true;
        }
        if(_comparer.Compare(key, "Cache Location") == 0 && base.Remove(key)) {
          _CacheLocation = "";
          return true;
        }
        if(_comparer.Compare(key, "Cache Metadata") == 0 && base.Remove(key)) {
          _CacheMetadata = false;
          return true;
        }
        if(_comparer.Compare(key, "Division") == 0 && base.Remove(key)) {
          _Division = "";
          return true;
        }
        if(_comparer.Compare(key, "Firewall Password") == 0 && base.Remove(key)) {
          _FirewallPassword = "";
          return true;
        }
        if(_comparer.Compare(key, "Firewall Port") == 0 && base.Remove(key)) {
          _FirewallPort = "";
          return true;
        }
        if(_comparer.Compare(key, "Firewall Server") == 0 && base.Remove(key)) {
          _FirewallServer = "";
          return true;
        }
        // Firewall Type, Proxy Auto Detect, Region, Timeout and Verbosity are the keys whose
        // removal restores a non-empty or true value rather than "" or false.
        if(_comparer.Compare(key, "Firewall Type") == 0 && base.Remove(key)) {
          _FirewallType = "NONE";
          return true;
        }
        if(_comparer.Compare(key, "Firewall User") == 0 && base.Remove(key)) {
          _FirewallUser = "";
          return true;
        }
        if(_comparer.Compare(key, "Location") == 0 && base.Remove(key)) {
          _Location = "";
          return true;
        }
        if(_comparer.Compare(key, "Logfile") == 0 && base.Remove(key)) {
          _Logfile = "";
          return true;
        }
        if(_comparer.Compare(key, "Max Log File Size") == 0 && base.Remove(key)) {
          _MaxLogFileSize = "";
          return true;
        }
        if(_comparer.Compare(key, "OAuth Callback URL") == 0 && base.Remove(key)) {
          _OAuthCallbackURL = "";
          return true;
        }
        if(_comparer.Compare(key, "OAuth Client Id") == 0 && base.Remove(key)) {
          _OAuthClientId = "";
          return true;
        }
        if(_comparer.Compare(key, "OAuth Client Secret") == 0 && base.Remove(key)) {
          _OAuthClientSecret = "";
          return true;
        }
        if(_comparer.Compare(key, "Offline") == 0 && base.Remove(key)) {
          _Offline = false;
          return true;
        }
        if(_comparer.Compare(key, "Other") == 0 && base.Remove(key)) {
          _Other = "";
          return true;
        }
        if(_comparer.Compare(key, "Proxy Auth Scheme") == 0 && base.Remove(key)) {
          _ProxyAuthScheme = "";
          return true;
        }
        if(_comparer.Compare(key, "Proxy Auto Detect") == 0 && base.Remove(key)) {
          _ProxyAutoDetect = true;
          return true;
        }
        if(_comparer.Compare(key, "Proxy Password") == 0 && base.Remove(key)) {
          _ProxyPassword = "";
          return true;
        }
        if(_comparer.Compare(key, "Proxy Port") == 0 && base.Remove(key)) {
          _ProxyPort = "";
          return true;
        }
        if(_comparer.Compare(key, "Proxy Server") == 0 && base.Remove(key)) {
          _ProxyServer = "";
          return true;
        }
        if(_comparer.Compare(key, "Proxy SSL Type") == 0 && base.Remove(key)) {
          _ProxySSLType = "";
          return true;
        }
        if(_comparer.Compare(key, "Proxy User") == 0 && base.Remove(key)) {
          _ProxyUser = "";
          return true;
        }
        if(_comparer.Compare(key, "Query Cache") == 0 && base.Remove(key)) {
          _QueryCache = "";
          return true;
        }
        if(_comparer.Compare(key, "Readonly") == 0 && base.Remove(key)) {
          _Readonly = false;
          return true;
        }
        if(_comparer.Compare(key, "Region") == 0 && base.Remove(key)) {
          _Region = "United States";
          return true;
        }
        if(_comparer.Compare(key, "SSL Cert") == 0 && base.Remove(key)) {
          _SSLCert = "";
          return true;
        }
        if(_comparer.Compare(key, "Tables") == 0 && base.Remove(key)) {
          _Tables = "";
          return true;
        }
        if(_comparer.Compare(key, "Timeout") == 0 && base.Remove(key)) {
          _Timeout = "60";
          return true;
        }
        if(_comparer.Compare(key, "Verbosity") == 0 && base.Remove(key)) {
          _Verbosity = "1";
          return true;
        }
        // Reached for any key that is unknown, written without its spaces, or not currently in the
        // base dictionary. Undocumented values are never removed by this method.
        return false;
      }
      
      /// <summary>
      /// Builds the exception but does not throw it; both indexer accessors do the throwing. The
      /// message holds the key as the caller passed it, spaces included, because TryGetValue and
      /// TrySetValue normalise only their own copy of the parameter.
      /// </summary>
      Exception InvalidKeyword(string keyword) {
        return new ArgumentException(string.Format(CultureInfo.CurrentCulture, "Keyword not supported: '{0}'", keyword));
      }

      /// <summary>
      /// Writes through the base indexer using the spaced keyword. Convert.ToString gives "True" or
      /// "False" for bools and turns a null object into an empty string. A property set to null
      /// therefore appears in the dictionary as an empty value while its field stays null.
      /// </summary>
      void SetValue(string key, object value) {
          base[key] = Convert.ToString(value);
      }

      /// <summary>
      /// Whitespace is removed from the key before matching, so "Proxy SSL Type", "ProxySSLType"
      /// and "proxy ssl type" all reach the ProxySSLType branch. Each branch returns the property
      /// getter's value, so bool settings come back boxed as bool. A null key makes Regex.Replace
      /// throw ArgumentNullException before any check runs.
      /// </summary>
      public override bool TryGetValue(string key, out object value) {
        key = Regex.Replace(key, @"\s+", string.Empty);
        value = null;
        if(_comparer.Compare(key, "autocache") == 0) {
          value = AutoCache;
          return true;
        }
        if(_comparer.Compare(key, "cacheconnection") == 0) {
          value = CacheConnection;
          return true;
        }
        if(_comparer.Compare(key, "cachelocation") == 0) {
          value = CacheLocation;
          return true;
        }
        if(_comparer.Compare(key, "cachemetadata") == 0) {
          value = CacheMetadata;
          return true;
        }
        if(_comparer.Compare(key, "division") == 0) {
          value = Division;
          return true;
        }
        if(_comparer.Compare(key, "firewallpassword") == 0) {
          value = FirewallPassword;
          return true;
        }
        if(_comparer.Compare(key, "firewallport") == 0) {
          value = FirewallPort;
          return true;
        }
        if(_comparer.Compare(key, "firewallserver") == 0) {
          value = FirewallServer;
          return true;
        }
        if(_comparer.Compare(key, "firewalltype") == 0) {
          value = FirewallType;
          return true;
        }
        if(_comparer.Compare(key, "firewalluser") == 0) {
          value = FirewallUser;
          return true;
        }
        if(_comparer.Compare(key, "location") == 0) {
          value = Location;
          return true;
        }
        if(_comparer.Compare(key, "logfile") == 0) {
          value = Logfile;
          return true;
        }
        if(_comparer.Compare(key, "maxlogfilesize") == 0) {
          value = MaxLogFileSize;
          return true;
        }
        if(_comparer.Compare(key, "oauthcallbackurl") == 0) {
          value = OAuthCallbackURL;
          return true;
        }
        if(_comparer.Compare(key, "oauthclientid") == 0) {
          value = OAuthClientId;
          return true;
        }
        if(_comparer.Compare(key, "oauthclientsecret") == 0) {
          value = OAuthClientSecret;
          return true;
        }
        if(_comparer.Compare(key, "offline") == 0) {
          value = Offline;
          return true;
        }
        if(_comparer.Compare(key, "other") == 0) {
          value = Other;
          return true;
        }
        if(_comparer.Compare(key, "proxyauthscheme") == 0) {
          value = ProxyAuthScheme;
          return true;
        }
        if(_comparer.Compare(key, "proxyautodetect") == 0) {
          value = ProxyAutoDetect;
          return true;
        }
        if(_comparer.Compare(key, "proxypassword") == 0) {
          value = ProxyPassword;
          return true;
        }
        if(_comparer.Compare(key, "proxyport") == 0) {
          value = ProxyPort;
          return true;
        }
        if(_comparer.Compare(key, "proxyserver") == 0) {
          value = ProxyServer;
          return true;
        }
        if(_comparer.Compare(key, "proxyssltype") == 0) {
          value = ProxySSLType;
          return true;
        }
        if(_comparer.Compare(key, "proxyuser") == 0) {
          value = ProxyUser;
          return true;
        }
        if(_comparer.Compare(key, "querycache") == 0) {
          value = QueryCache;
          return true;
        }
        if(_comparer.Compare(key, "readonly") == 0) {
          value = Readonly;
          return true;
        }
        if(_comparer.Compare(key, "region") == 0) {
          value = Region;
          return true;
        }
        if(_comparer.Compare(key, "sslcert") == 0) {
          value = SSLCert;
          return true;
        }
        if(_comparer.Compare(key, "tables") == 0) {
          value = Tables;
          return true;
        }
        if(_comparer.Compare(key, "timeout") == 0) {
          value = Timeout;
          return true;
        }
        if(_comparer.Compare(key, "verbosity") == 0) {
          value = Verbosity;
          return true;
        }
        // Undocumented keys are not looked up here, so this returns false for them even when
        // TrySetValue has stored a value.
        return false;
      }

      /// <summary>
      /// Creates the dictionary on demand, so callers never see null, even right after Clear. Keys
      /// are the normalised names that TrySetValue writes, for example "cachecommandtimeout".
      /// </summary>
      internal Dictionary<string, string> UndocumentedProperties {
          get {
              if (_undocumentedProperties == null)
                  _undocumentedProperties = new Dictionary<string, string>();
              return _undocumentedProperties;
          }
      }

      /// <summary>
      /// Built once per instance: the fixed default names come first, followed by any names taken
      /// from the string that App.Items.ProviderSettings.p.U returns for "UndocumentedProperties".
      /// </summary>
      List<string> ProviderUndocumentedPropertyList {
          get {
              if (_providerUndocumentedPropertyList == null) {
                  // A fresh list for each instance, so the additions below never change the
                  // defaults handed to other builders.
                  _providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
                  
                  string AdditionalProperties = App.Items.ProviderSettings.p.U("UndocumentedProperties");
                  // A null or empty string adds nothing and leaves only the twenty-two defaults.
                  if (!String.IsNullOrEmpty(AdditionalProperties)) {
                      foreach (string feature in App.Items.AttributeHelper.A(AdditionalProperties, true, ",")) {
                          // Each name is lowercased and stripped of whitespace to match the form
                          // TrySetValue produces; for example, " Cache Command Timeout" becomes
                          // "cachecommandtimeout".
                          string _propname = Regex.Replace(feature.ToLower(), @"\s+", String.Empty);
                          // Duplicates are added as given; Contains still matches, so they make no
                          // difference to lookup.
                          _providerUndocumentedPropertyList.Add(_propname);
                      }
                  }
              }
              return _providerUndocumentedPropertyList;
          }
      }

      /// <summary>
      /// The array size 22 must equal the number of names in the initialiser, or the code does not
      /// compile. Names are stored lowercase without spaces because they are compared against
      /// normalised keys. Note that "maxlogsize" is a different name from the documented
      /// "maxlogfilesize".
      /// </summary>
      static List<string> GetDefaultUndocumentedPropertyList() {
          return new List<string>(new string[22] {"allowreadonlycolumnsinupdate","cachecommandtimeout","cachetransactionsize","clientculture","culture","defaultcolumnsize","enablemultiplesyncs","executestoredprocforschema","ignoretypes","initiateoauth","maxlogsize","maxprecision","oauthrefreshtoken","oauthsettingslocation","preloaddatalocation","replaceinvaliddateswithnull","replicateignoredeletederrors","replicateinterval","replicatestartdate","schemacacheduration","supportaccesslinkedmode","timeout",});
      }

      /// <summary>
      /// Maps a keyword to its property setter, so assigning through the indexer also updates the
      /// base dictionary. Returns false only when the key is neither documented nor in the
      /// undocumented list.
      /// </summary>
      bool TrySetValue(string key, object value) {
        // Whitespace is removed and the key lowercased, so the undocumented lookup further down
        // matches in any case, as the documented checks do.
        key = Regex.Replace(key, @"\s+", string.Empty).ToLowerInvariant();
        if(_comparer.Compare(key, "autocache") == 0) {
          // Bool settings use Convert.ToBoolean. The strings "true" and "False" work in any case,
          // and null gives false. Text such as "1" or "yes" throws FormatException rather than
          // returning false.
          AutoCache = Convert.ToBoolean(value);
          return true;
        }
        if(_comparer.Compare(key, "cacheconnection") == 0) {
          // Convert.ToString turns a null value into an empty string, so a string property set
          // through a key is never null.
          CacheConnection = Convert.ToString(value);
          return true;
        }
        if(_comparer.Compare(key, "cachelocation") == 0) {
          CacheLocation = Convert.ToString(value);
          return true;
        }
        if(_comparer.Compare(key, "cachemetadata") == 0) {
          CacheMetadata = Convert.ToBoolean(value);
          return true;
        }
        if(_comparer.Compare(key, "division") == 0) {
          Division = Convert.ToString(value);
          return true;
        }
        if(_comparer.Compare(key, "firewallpassword") == 0) {
          FirewallPassword = Convert.ToString(value);
          return true;
        }
        if(_comparer.Compare(key, "firewallport") == 0) {
          FirewallPort = Convert.ToString(value);
          return true;
        }
        if(_comparer.Compare(key, "firewallserver") == 0) {
          FirewallServer = Convert.ToString(value);
          return true;
        }
        if(_comparer.Compare(key, "firewalltype") == 0) {
          FirewallType = Convert.ToString(value);
          return true;
        }
        if(_comparer.Compare(key, "firewalluser") == 0) {
          FirewallUser = Convert.ToString(value);
          return true;
        }
        if(_comparer.Compare(key, "location") == 0) {
          Location = Convert.ToString(value);
          return true;
        }
        if(_comparer.Compare(key, "logfile") == 0) {
          Logfile = Convert.ToString(value);
          return true;
        }
        if(_comparer.Compare(key, "maxlogfilesize") == 0) {
          MaxLogFileSize = Convert.ToString(value);
          return true;
        }
        if(_comparer.Compare(key, "oauthcallbackurl") == 0) {
          OAuthCallbackURL = Convert.ToString(value);
          return true;
        }
        if(_comparer.Compare(key, "oauthclientid") == 0) {
          OAuthClientId = Convert.ToString(value);
          return true;
        }
        if(_comparer.Compare(key, "oauthclientsecret") == 0) {
          OAuthClientSecret = Convert.ToString(value);
          return true;
        }
        if(_comparer.Compare(key, "offline") == 0) {
          Offline = Convert.ToBoolean(value);
          return true;
        }
        if(_comparer.Compare(key, "other") == 0) {
          Other = Convert.ToString(value);
          return true;
        }
        if(_comparer.Compare(key, "proxyauthscheme") == 0) {
          ProxyAuthScheme = Convert.ToString(value);
          return true;
        }
        if(_comparer.Compare(key, "proxyautodetect") == 0) {
          ProxyAutoDetect = Convert.ToBoolean(value);
          return true;
        }
        if(_comparer.Compare(key, "proxypassword") == 0) {
          ProxyPassword = Convert.ToString(value);
          return true;
        }
        if(_comparer.Compare(key, "proxyport") == 0) {
          ProxyPort = Convert.ToString(value);
          return true;
        }
        if(_comparer.Compare(key, "proxyserver") == 0) {
          ProxyServer = Convert.ToString(value);
          return true;
        }
        if(_comparer.Compare(key, "proxyssltype") == 0) {
          ProxySSLType = Convert.ToString(value);
          return true;
        }
        if(_comparer.Compare(key, "proxyuser") == 0) {
          ProxyUser = Convert.ToString(value);
          return true;
        }
        if(_comparer.Compare(key, "querycache") == 0) {
          QueryCache = Convert.ToString(value);
          return true;
        }
        if(_comparer.Compare(key, "readonly") == 0) {
          Readonly = Convert.ToBoolean(value);
          return true;
        }
        if(_comparer.Compare(key, "region") == 0) {
          Region = Convert.ToString(value);
          return true;
        }
        if(_comparer.Compare(key, "sslcert") == 0) {
          SSLCert = Convert.ToString(value);
          return true;
        }
        if(_comparer.Compare(key, "tables") == 0) {
          Tables = Convert.ToString(value);
          return true;
        }
        // This check runs before the undocumented list, so the "timeout" entry in that list is
        // never reached; every timeout value goes to the Timeout property.
        if(_comparer.Compare(key, "timeout") == 0) {
          Timeout = Convert.ToString(value);
          return true;
        }
        if(_comparer.Compare(key, "verbosity") == 0) {
          Verbosity = Convert.ToString(value);
          return true;
        }
            
        // The list entries are lowercase, like the key, so "cachecommandtimeout" and
        // "CacheCommandTimeout" are both accepted.
        if(ProviderUndocumentedPropertyList.Contains(key)) {
            // The key stored is the lowercased, space-free form, and a later value for the same
            // name overwrites the earlier one.
            UndocumentedProperties[key] = Convert.ToString(value);
            return true;
        }
        // Returning false makes the indexer setter throw, which in turn stops parsing of any
        // connection string that contains an unknown keyword.
        return false;
      }
  }
}
