/*
 * Implements a connection string builder for 38 named options, each kept both in a typed backing
 * field and, as text, in the base key/value dictionary. Every property setter first writes its
 * field and then calls SetValue, which stores the string form under the option's spaced display
 * name, so the string the base class builds contains each option assigned through a property.
 * Getters and TryGetValue read only the fields, which Clear and Remove reset to their defaults.
 * The indexer strips whitespace from a key, matches it case-insensitively, and routes writes
 * through the same setters after converting the value to bool or string. A name outside the 38 is
 * accepted only if it appears in a lazily built list of extra option names, and its value is then
 * kept in a separate dictionary rather than the base one. Component model attributes tell a
 * property grid how to group, mask, edit and reset each option.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using System.ComponentModel.Design;
using System.Collections.ObjectModel;

namespace SelneVio.Xero {
  #region ConnectionStringBuilder

  /// <summary>
  /// Designers read these class-level attributes: the TypeConverter supplies the property list a
  /// grid shows for this type, and DefaultProperty picks Xero App Authentication as the property
  /// selected first.
  /// </summary>
  [TypeConverter(typeof(XeroConnectionStringBuilderPropertySorter))]
  [DefaultProperty("XeroAppAuthentication")]
public class XeroConnectionStringBuilder : DbConnectionStringBuilder {
    
    #region Construction

    /// <summary>
    /// Delegates to the string constructor with an empty string, so a new builder starts from the
    /// default string "Offline=False" rather than an empty one.
    /// </summary>
    public XeroConnectionStringBuilder() : this("") {
    }

        /// <summary>
        /// Caches the 38 display names that Keys returns. It is filled on first read and then
        /// reused, and Clear leaves it alone because the names do not depend on any option value.
        /// </summary>
        ReadOnlyCollection<string> _validKeyWords = null;
        /// <summary>
        /// Every name comparison in Remove, TryGetValue and TrySetValue uses this ordinal,
        /// case-insensitive comparer, so "OFFLINE" and "Offline" match. It does not ignore spaces,
        /// which is why TryGetValue and TrySetValue strip whitespace before comparing.
        /// </summary>
        readonly StringComparer _comparer = StringComparer.OrdinalIgnoreCase;

    /// <summary>
    /// The initializers for _validKeyWords and _comparer run before this body, so the comparer
    /// exists before any setter or lookup can run.
    /// </summary>
    public XeroConnectionStringBuilder(string connString) {
        // Clear runs first so every backing field holds its declared default before the string is
        // applied. Options missing from connString then read back as those defaults.
        Clear();

        // Assigns through this class's ConnectionString rather than the base one, so a null or
        // empty argument is replaced by the default string.
        this.ConnectionString = connString;
    }

    /// <summary>
    /// This property hides the base ConnectionString instead of overriding it. The substitution for
    /// empty input therefore applies only when the builder is used through a
    /// XeroConnectionStringBuilder reference; a DbConnectionStringBuilder reference calls the base
    /// setter directly.
    /// </summary>
    public string ConnectionString {
      get { 
        // Returns the text the base class builds from its dictionary. That dictionary holds the
        // keys written into it, not the defaults that Clear or Remove put back into the fields.
        return base.ConnectionString;
      }
        set {
            // Null and empty input both select the default. Example: with Offline false, assigning
            // null stores "Offline=False", so this path never leaves the builder with an empty
            // string.
            if (string.IsNullOrEmpty(value)) {
                base.ConnectionString = GetDefaultConnectionString();
            } else {
                base.ConnectionString = value;
            }
        }
    }

    /// <summary>
    /// Formats the current Offline field, which string.Format renders as "True" or "False". After
    /// Clear the result is "Offline=False"; once Offline is set to true it becomes "Offline=True".
    /// </summary>
    public string GetDefaultConnectionString() {
        return string.Format("Offline={0}", Offline);
    }

    #endregion

    #region Properties


    /// <summary>
    /// Each option follows the same attribute pattern. Category groups it in a property grid,
    /// DisplayName matches the key SetValue writes into the base dictionary, DefaultValue is what
    /// the grid compares against to mark a value as changed, and RefreshProperties.All makes the
    /// grid requery every property after an edit.
    /// </summary>
    [DefaultValue(false)]
      [Category("Caching")]
      [RefreshProperties(RefreshProperties.All)]
      [Description("The AutoCache property controls automatic caching of data.")]
      [DisplayName("Auto Cache")]
    public bool AutoCache {
      get {
        // Getters return the backing field and never read the base dictionary, so an option absent
        // from the connection string still reads as its field default.
        return _AutoCache;
      }
        set {
            // The field is written before SetValue so the field and the dictionary agree. SetValue
            // converts the bool, so AutoCache = true stores the text "True" under "Auto Cache".
            _AutoCache = value;
            SetValue("Auto Cache", value);
        }
    }
      /// <summary>
      /// Clear and Remove reset this field to false, the same value its DefaultValue attribute
      /// declares.
      /// </summary>
      private bool _AutoCache;

      [Category("Caching")]
      [RefreshProperties(RefreshProperties.All)]
      [Description("The connection string for the cache database.")]
      [DisplayName("Cache Connection")]
      [DefaultValue("")]
    public string CacheConnection {
      get {
        return _CacheConnection;
      }
        set {
            // Assigning null directly leaves the field null, while the dictionary receives an
            // empty string from Convert.ToString. Through the indexer the value is converted
            // first, so both end up empty.
            _CacheConnection = value;
            SetValue("Cache Connection", value);
        }
    }
      private string _CacheConnection;

      [Category("Caching")]
      [RefreshProperties(RefreshProperties.All)]
      [Description("Specifies the path to the cache when caching to a file.")]
      [DisplayName("Cache Location")]
      [DefaultValue("")]
    public string CacheLocation {
      get {
        return _CacheLocation;
      }
        set {
            _CacheLocation = value;
            SetValue("Cache Location", value);
        }
    }
      private string _CacheLocation;

      /// <summary>
      /// A bool option that defaults to false; through the indexer its value must convert with
      /// Convert.ToBoolean.
      /// </summary>
      [Category("Caching")]
      [DefaultValue(false)]
      [RefreshProperties(RefreshProperties.All)]
      [Description("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.")]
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
      private bool _CacheMetadata;

      [Category("OAuth")]
      [DefaultValue("")]
      [RefreshProperties(RefreshProperties.All)]
      [Description("The certificate store used with Xero Private Application authentication.")]
      [DisplayName("Certificate Store")]
    public string CertificateStore {
      get {
        return _CertificateStore;
      }
        set {
            _CertificateStore = value;
            SetValue("Certificate Store", value);
        }
    }
      private string _CertificateStore;

      /// <summary>
      /// PasswordPropertyText makes a property grid mask this value on screen. The text itself is
      /// kept unmasked in the field and in the base dictionary, so it is part of the built
      /// connection string.
      /// </summary>
      [Category("OAuth")]
      [DefaultValue("")]
      [RefreshProperties(RefreshProperties.All)]
      [Description("The password of the certificate store used with Xero Private Application authentication.")]
      [DisplayName("Certificate Store Password")]
      [PasswordPropertyText(true)]
    public string CertificateStorePassword {
      get {
        return _CertificateStorePassword;
      }
        set {
            _CertificateStorePassword = value;
            SetValue("Certificate Store Password", value);
        }
    }
      private string _CertificateStorePassword;

      /// <summary>
      /// CandidateValue supplies the allowed choices as one comma-separated string for the
      /// converter named beside it. No setter in this class checks an assigned value against that
      /// list, so any text is stored as given.
      /// </summary>
      [Category("OAuth")]
      [TypeConverter(typeof(XeroConnectionStringBuilderConverter))]
        [CandidateValue(@"USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_BLOB,P7BFILE,SSHPUBLIC_KEY_FILE,PPKFILE,XMLFILE,XMLBLOB")]
      [DefaultValue("User")]
      [RefreshProperties(RefreshProperties.All)]
      [Description("The type of certificate store used with Xero Private Application authentication.")]
      [DisplayName("Certificate Store Type")]
    public string CertificateStoreType {
      get {
        return _CertificateStoreType;
      }
        set {
            _CertificateStoreType = value;
            SetValue("Certificate Store Type", value);
        }
    }
      private string _CertificateStoreType;

      /// <summary>
      /// The subject text is stored verbatim; this class does not look up or parse any certificate.
      /// </summary>
      [Category("OAuth")]
      [DefaultValue("")]
      [RefreshProperties(RefreshProperties.All)]
      [Description("The subject of the certificate used with Xero Private Application authentication.")]
      [DisplayName("Certificate Subject")]
    public string CertificateSubject {
      get {
        return _CertificateSubject;
      }
        set {
            _CertificateSubject = value;
            SetValue("Certificate Subject", value);
        }
    }
      private string _CertificateSubject;

      [Category("Firewall")]
      [DefaultValue("")]
      [RefreshProperties(RefreshProperties.All)]
      [Description("A password, if authentication is required to connect through a firewall.")]
      [DisplayName("Firewall Password")]
      [PasswordPropertyText(true)]
    public string FirewallPassword {
      get {
        return _FirewallPassword;
      }
        set {
            _FirewallPassword = value;
            SetValue("Firewall Password", value);
        }
    }
      private string _FirewallPassword;

      /// <summary>
      /// Ports are kept as strings, so a value such as "1080" is stored unparsed and non-numeric
      /// text is accepted here as well.
      /// </summary>
      [Category("Firewall")]
      [DefaultValue("")]
      [RefreshProperties(RefreshProperties.All)]
      [Description("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.")]
      [DisplayName("Firewall Port")]
    public string FirewallPort {
      get {
        return _FirewallPort;
      }
        set {
            _FirewallPort = value;
            SetValue("Firewall Port", value);
        }
    }
      private string _FirewallPort;

      [Category("Firewall")]
      [DefaultValue("")]
      [RefreshProperties(RefreshProperties.All)]
      [Description("Specify a firewall name or IP address to authenticate requested connections, if necessary.")]
      [DisplayName("Firewall Server")]
    public string FirewallServer {
      get {
        return _FirewallServer;
      }
        set {
            _FirewallServer = value;
            SetValue("Firewall Server", value);
        }
    }
      private string _FirewallServer;

      /// <summary>
      /// Clear and Remove both restore "NONE", matching the DefaultValue, so a reset firewall type
      /// reads back as NONE rather than an empty string.
      /// </summary>
      [Category("Firewall")]
      [TypeConverter(typeof(XeroConnectionStringBuilderConverter))]
        [CandidateValue(@"NONE,TUNNEL,SOCKS4,SOCKS5")]
      [DefaultValue("NONE")]
      [RefreshProperties(RefreshProperties.All)]
      [Description("The type of firewall to connect through.")]
      [DisplayName("Firewall Type")]
    public string FirewallType {
      get {
        return _FirewallType;
      }
        set {
            _FirewallType = value;
            SetValue("Firewall Type", value);
        }
    }
      private string _FirewallType;

      [Category("Firewall")]
      [DefaultValue("")]
      [RefreshProperties(RefreshProperties.All)]
      [Description("The user name to authenticate with the firewall.")]
      [DisplayName("Firewall User")]
    public string FirewallUser {
      get {
        return _FirewallUser;
      }
        set {
            _FirewallUser = value;
            SetValue("Firewall User", value);
        }
    }
      private string _FirewallUser;

      /// <summary>
      /// Although its candidates are True and False, this option is a string. TrySetValue therefore
      /// stores Convert.ToString of the input and accepts any text, whereas bool options such as
      /// Offline go through Convert.ToBoolean and throw on text like "yes".
      /// </summary>
      [Category("")]
      [TypeConverter(typeof(XeroConnectionStringBuilderConverter))]
        [CandidateValue("True,False")]
      [DefaultValue("False")]
      [RefreshProperties(RefreshProperties.All)]
      [Description("Set this property to include archived records.")]
      [DisplayName("Include Archived")]
    public string IncludeArchived {
      get {
        return _IncludeArchived;
      }
        set {
            _IncludeArchived = value;
            SetValue("Include Archived", value);
        }
    }
      private string _IncludeArchived;

      /// <summary>
      /// The Editor attribute attaches the FolderSelector UI editor for use in a property grid; the
      /// setter stores the chosen path unchanged.
      /// </summary>
      [Category("Schema")]
      [DefaultValue("")]
      [RefreshProperties(RefreshProperties.All)]
      [Editor(typeof(FolderSelector), typeof(UITypeEditor))]
      [Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
      [DisplayName("Location")]
    public string Location {
      get {
        return _Location;
      }
        set {
            _Location = value;
            SetValue("Location", value);
        }
    }
      private string _Location;

      /// <summary>
      /// FileSelector is the grid editor for this path; the setter stores the path without checking
      /// that the file exists.
      /// </summary>
      [Category("Logging")]
      [DefaultValue("")]
      [RefreshProperties(RefreshProperties.All)]
      [Editor(typeof(FileSelector), typeof(UITypeEditor))]
      [Description("A path to the log file.")]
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
      private string _Logfile;

      /// <summary>
      /// The size text, for example "10MB", is stored verbatim. No unit parsing happens in this
      /// class.
      /// </summary>
      [Category("Logging")]
      [DefaultValue("")]
      [RefreshProperties(RefreshProperties.All)]
      [Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
      [DisplayName("Max Log File Size")]
    public string MaxLogFileSize {
      get {
        return _MaxLogFileSize;
      }
        set {
            _MaxLogFileSize = value;
            SetValue("Max Log File Size", value);
        }
    }
      private string _MaxLogFileSize;

      /// <summary>
      /// Tokens and secrets in this group are plain strings held in the field and copied as text
      /// into the base dictionary by their setters.
      /// </summary>
      [Category("OAuth")]
      [DefaultValue("")]
      [RefreshProperties(RefreshProperties.All)]
      [Description("The OAuth access token of the authenticated account.")]
      [DisplayName("OAuth Access Token")]
    public string OAuthAccessToken {
      get {
        return _OAuthAccessToken;
      }
        set {
            _OAuthAccessToken = value;
            SetValue("OAuth Access Token", value);
        }
    }
      private string _OAuthAccessToken;

      [Category("OAuth")]
      [DefaultValue("")]
      [RefreshProperties(RefreshProperties.All)]
      [Description("The OAuth access token secret of the authenticated account.")]
      [DisplayName("OAuth Access Token Secret")]
    public string OAuthAccessTokenSecret {
      get {
        return _OAuthAccessTokenSecret;
      }
        set {
            _OAuthAccessTokenSecret = value;
            SetValue("OAuth Access Token Secret", value);
        }
    }
      private string _OAuthAccessTokenSecret;

      [Category("OAuth")]
      [DefaultValue("")]
      [RefreshProperties(RefreshProperties.All)]
      [Description("The client Id assigned when you register your application with an OAuth authorization server.")]
      [DisplayName("OAuth Client Id")]
    public string OAuthClientId {
      get {
        return _OAuthClientId;
      }
        set {
            _OAuthClientId = value;
            SetValue("OAuth Client Id", value);
        }
    }
      private string _OAuthClientId;

      [Category("OAuth")]
      [DefaultValue("")]
      [RefreshProperties(RefreshProperties.All)]
      [Description("The client secret assigned when you register your application with an OAuth authorization server.")]
      [DisplayName("OAuth Client Secret")]
    public string OAuthClientSecret {
      get {
        return _OAuthClientSecret;
      }
        set {
            _OAuthClientSecret = value;
            SetValue("OAuth Client Secret", value);
        }
    }
      private string _OAuthClientSecret;

      /// <summary>
      /// Offline is the only option GetDefaultConnectionString reads, so its field value determines
      /// the string produced when an empty connection string is assigned.
      /// </summary>
      [Category("Caching")]
      [DefaultValue(false)]
      [RefreshProperties(RefreshProperties.All)]
      [Description("Use offline mode to get the data from the cache instead of the live source.")]
      [DisplayName("Offline")]
    public bool Offline {
      get {
        return _Offline;
      }
        set {
            _Offline = value;
            // Example: Offline = true stores "True" under "Offline", and
            // GetDefaultConnectionString will then return "Offline=True".
            SetValue("Offline", value);
        }
    }
      private bool _Offline;

      /// <summary>
      /// Holds further name=value text as one string option. This class does not parse it, and it
      /// is stored under "Other" like any other option.
      /// </summary>
      [Category("")]
      [DefaultValue("")]
      [RefreshProperties(RefreshProperties.All)]
      [Description("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]
      [DisplayName("Other")]
    public string Other {
      get {
        return _Other;
      }
        set {
            _Other = value;
            SetValue("Other", value);
        }
    }
      private string _Other;

      /// <summary>
      /// Clear and Remove restore an empty string here, not one of the listed candidates.
      /// </summary>
      [Category("Proxy")]
      [DefaultValue("")]
        [CandidateValue(@"BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
      [TypeConverter(typeof(XeroConnectionStringBuilderConverter))]
      [RefreshProperties(RefreshProperties.All)]
      [Description("The proxy server authorization scheme (default: BASIC).")]
      [DisplayName("Proxy Auth Scheme")]
    public string ProxyAuthScheme {
      get {
        return _ProxyAuthScheme;
      }
        set {
            _ProxyAuthScheme = value;
            SetValue("Proxy Auth Scheme", value);
        }
    }
      private string _ProxyAuthScheme;

      /// <summary>
      /// One of two bool options that default to true. Clear and Remove restore true, so removing
      /// the key leaves the getter returning true rather than false.
      /// </summary>
      [Category("Proxy")]
      [DefaultValue(true)]
      [RefreshProperties(RefreshProperties.All)]
      [Description("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.")]
      [DisplayName("Proxy Auto Detect")]
    public bool ProxyAutoDetect {
      get {
        return _ProxyAutoDetect;
      }
        set {
            _ProxyAutoDetect = value;
            SetValue("Proxy Auto Detect", value);
        }
    }
      private bool _ProxyAutoDetect;

      [Category("Proxy")]
      [DefaultValue("")]
      [RefreshProperties(RefreshProperties.All)]
      [Description("A password, if authenticating with a proxy server.")]
      [DisplayName("Proxy Password")]
      [PasswordPropertyText(true)]
    public string ProxyPassword {
      get {
        return _ProxyPassword;
      }
        set {
            _ProxyPassword = value;
            SetValue("Proxy Password", value);
        }
    }
      private string _ProxyPassword;

      [Category("Proxy")]
      [DefaultValue("")]
      [RefreshProperties(RefreshProperties.All)]
      [Description("The TCP port for the proxy ProxyServer (default: 80).")]
      [DisplayName("Proxy Port")]
    public string ProxyPort {
      get {
        return _ProxyPort;
      }
        set {
            _ProxyPort = value;
            SetValue("Proxy Port", value);
        }
    }
      private string _ProxyPort;

      [Category("Proxy")]
      [DefaultValue("")]
      [RefreshProperties(RefreshProperties.All)]
      [Description("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.")]
      [DisplayName("Proxy Server")]
    public string ProxyServer {
      get {
        return _ProxyServer;
      }
        set {
            _ProxyServer = value;
            SetValue("Proxy Server", value);
        }
    }
      private string _ProxyServer;

      /// <summary>
      /// Like ProxyAuthScheme, this option resets to an empty string, and the setter does not check
      /// the candidate list.
      /// </summary>
      [Category("Proxy")]
      [DefaultValue("")]
      [TypeConverter(typeof(XeroConnectionStringBuilderConverter))]
        [CandidateValue(@"AUTO,ALWAYS,NEVER,TUNNEL")]
      [RefreshProperties(RefreshProperties.All)]
      [Description("The SSL type to use when connecting to the proxy server (default: AUTO).")]
      [DisplayName("Proxy SSL Type")]
    public string ProxySSLType {
      get {
        return _ProxySSLType;
      }
        set {
            _ProxySSLType = value;
            SetValue("Proxy SSL Type", value);
        }
    }
      private string _ProxySSLType;

      [Category("Proxy")]
      [DefaultValue("")]
      [RefreshProperties(RefreshProperties.All)]
      [Description("A user name, if authentication is to be used for the proxy.")]
      [DisplayName("Proxy User")]
    public string ProxyUser {
      get {
        return _ProxyUser;
      }
        set {
            _ProxyUser = value;
            SetValue("Proxy User", value);
        }
    }
      private string _ProxyUser;

      /// <summary>
      /// The duration in seconds is kept as text, for example "300", and is not parsed here.
      /// </summary>
      [Category("Caching")]
      [DefaultValue("")]
      [RefreshProperties(RefreshProperties.All)]
      [Description("The time duration, in seconds, for which the in-memory cached data is reused.")]
      [DisplayName("Query Cache")]
    public string QueryCache {
      get {
        return _QueryCache;
      }
        set {
            _QueryCache = value;
            SetValue("Query Cache", value);
        }
    }
      private string _QueryCache;

      [Category("")]
      [DefaultValue(false)]
      [RefreshProperties(RefreshProperties.All)]
      [Description("You can use this property to enforce read-only access to Xero from the provider.")]
      [DisplayName("Readonly")]
    public bool Readonly {
      get {
        return _Readonly;
      }
        set {
            _Readonly = value;
            SetValue("Readonly", value);
        }
    }
      private bool _Readonly;

      /// <summary>
      /// MultilineStringEditor lets a property grid edit this value as multi-line text; the setter
      /// stores the text unchanged.
      /// </summary>
      [Category("")]
      [DefaultValue("")]
      [RefreshProperties(RefreshProperties.All)]
      [Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
      [Description("The certificate to be accepted from the server when connecting using SSL.")]
      [DisplayName("SSL Cert")]
    public string SSLCert {
      get {
        return _SSLCert;
      }
        set {
            _SSLCert = value;
            SetValue("SSL Cert", value);
        }
    }
      private string _SSLCert;

      /// <summary>
      /// The second bool option whose default is true; Clear and Remove both restore true.
      /// </summary>
      [Category("Data")]
      [DefaultValue(true)]
      [RefreshProperties(RefreshProperties.All)]
      [Description("If the property is set to true, handle SQL queries using a temporary database.")]
      [DisplayName("Support Enhanced SQL")]
    public bool SupportEnhancedSQL {
      get {
        return _SupportEnhancedSQL;
      }
        set {
            _SupportEnhancedSQL = value;
            SetValue("Support Enhanced SQL", value);
        }
    }
      private bool _SupportEnhancedSQL;

      /// <summary>
      /// Stored as one comma-separated string exactly as given, for example "TableA,TableB". This
      /// class neither splits nor validates it.
      /// </summary>
      [Category("Schema")]
      [DefaultValue("")]
      [RefreshProperties(RefreshProperties.All)]
      [Description("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.")]
      [DisplayName("Tables")]
    public string Tables {
      get {
        return _Tables;
      }
        set {
            _Tables = value;
            SetValue("Tables", value);
        }
    }
      private string _Tables;

      /// <summary>
      /// Timeout is a string with default "60". A number passed through the indexer, such as 30,
      /// becomes "30" through Convert.ToString.
      /// </summary>
      [Category("")]
      [DefaultValue("60")]
      [RefreshProperties(RefreshProperties.All)]
      [Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
      [DisplayName("Timeout")]
    public string Timeout {
      get {
        return _Timeout;
      }
        set {
            _Timeout = value;
            SetValue("Timeout", value);
        }
    }
      private string _Timeout;

      /// <summary>
      /// The default "1" is held as a string, and Clear and Remove restore the same "1".
      /// </summary>
      [Category("Logging")]
      [DefaultValue("1")]
      [RefreshProperties(RefreshProperties.All)]
      [Description("The verbosity level that determines the amount of detail included in the log file.")]
      [DisplayName("Verbosity")]
    public string Verbosity {
      get {
        return _Verbosity;
      }
        set {
            _Verbosity = value;
            SetValue("Verbosity", value);
        }
    }
      private string _Verbosity;

      /// <summary>
      /// This is the DefaultProperty named on the class. Its default "PUBLIC" is also the value
      /// Clear and Remove restore.
      /// </summary>
      [Category("OAuth")]
      [DefaultValue("PUBLIC")]
      [TypeConverter(typeof(XeroConnectionStringBuilderConverter))]
        [CandidateValue(@"PUBLIC,PRIVATE,PARTNER")]
      [RefreshProperties(RefreshProperties.All)]
      [Description("The application authentication type you wish to use to connect to Xero.")]
      [DisplayName("Xero App Authentication")]
    public string XeroAppAuthentication {
      get {
        return _XeroAppAuthentication;
      }
        set {
            _XeroAppAuthentication = value;
            SetValue("Xero App Authentication", value);
        }
    }
      private string _XeroAppAuthentication;
    #endregion

    
    /// <summary>
    /// Holds extra options accepted by TrySetValue, keyed by the lowercase name with whitespace
    /// removed. It stays null until first accessed through UndocumentedProperties, and Clear sets
    /// it back to null.
    /// </summary>
    Dictionary<string, string> _undocumentedProperties;
    /// <summary>
    /// A lazily built list of normalized names that TrySetValue may accept beyond the documented
    /// options. Unlike the dictionary above, Clear does not reset it.
    /// </summary>
    List<string> _providerUndocumentedPropertyList;
    
    /// <summary>
    /// The string-keyed entry point. Reads go through TryGetValue and writes through TrySetValue,
    /// and either path throws ArgumentException for a name it does not recognize.
    /// </summary>
    public override object this[string key] {
        get {
            object value = null;
            // The value returned is typed, read from the backing fields: a bool for options such
            // as Offline and a string for the rest.
            if (TryGetValue(key, out value)) {
                return value;
            } else {
                // TryGetValue does not look up extra options stored by TrySetValue, so reading one
                // of them by name throws here even after it was set.
                throw InvalidKeyword(key);
            }
        }
        set {
            // Example: this["proxy port"] = 8080 strips the key to "proxyport", sets ProxyPort to
            // "8080", and SetValue stores "8080" under "Proxy Port".
            bool success = TrySetValue(key, value);
            if (!success) {
                    throw InvalidKeyword(key);
            }
        }
    }
    
    /// <summary>
    /// The base dictionary is cleared and the backing fields and the extra-option map are reset
    /// here, each field to the same default its DefaultValue attribute declares. The values
    /// restored here, in Remove and in the
    /// attributes must stay identical, or the editor will show a reset option as changed.
    /// </summary>
    public override void Clear() {
        // base.Clear empties the key/value dictionary first. The field resets below do not call
        // the setters, so nothing is written back and the dictionary stays empty until a setter or
        // ConnectionString runs.
        base.Clear();
        _AutoCache = false;
        _CacheConnection = "";
        _CacheLocation = "";
        _CacheMetadata = false;
        _CertificateStore = "";
        _CertificateStorePassword = "";
        _CertificateStoreType = "User";
        _CertificateSubject = "";
        _FirewallPassword = "";
        _FirewallPort = "";
        _FirewallServer = "";
        _FirewallType = "NONE";
        _FirewallUser = "";
        _IncludeArchived = "False";
        _Location = "";
        _Logfile = "";
        _MaxLogFileSize = "";
        _OAuthAccessToken = "";
        _OAuthAccessTokenSecret = "";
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
        _SSLCert = "";
        _SupportEnhancedSQL = true;
        _Tables = "";
        _Timeout = "60";
        _Verbosity = "1";
        _XeroAppAuthentication = "PUBLIC";

        // Dropping the dictionary discards every extra option; UndocumentedProperties creates an
        // empty one on next access. The list of accepted extra names is kept.
        _undocumentedProperties = null;
    }

    /// <summary>
    /// Lists only the 38 documented display names, spaced as SetValue writes them, whether or not
    /// each is currently set. Extra option names are not included.
    /// </summary>
    public override ICollection Keys {
            get {
                // The list is built once per instance on first read and reused after that.
                if(_validKeyWords == null) {
                        List<string> keys = new List<string>();
                        keys.Add("Auto Cache");
                        keys.Add("Cache Connection");
                        keys.Add("Cache Location");
                        keys.Add("Cache Metadata");
                        keys.Add("Certificate Store");
                        keys.Add("Certificate Store Password");
                        keys.Add("Certificate Store Type");
                        keys.Add("Certificate Subject");
                        keys.Add("Firewall Password");
                        keys.Add("Firewall Port");
                        keys.Add("Firewall Server");
                        keys.Add("Firewall Type");
                        keys.Add("Firewall User");
                        keys.Add("Include Archived");
                        keys.Add("Location");
                        keys.Add("Logfile");
                        keys.Add("Max Log File Size");
                        keys.Add("OAuth Access Token");
                        keys.Add("OAuth Access Token Secret");
                        keys.Add("OAuth Client Id");
                        keys.Add("OAuth Client Secret");
                        keys.Add("Offline");
                        keys.Add("Other");
                        keys.Add("Proxy Auth Scheme");
                        keys.Add("Proxy Auto Detect");
                        keys.Add("Proxy Password");
                        keys.Add("Proxy Port");
                        keys.Add("Proxy Server");
                        keys.Add("Proxy SSL Type");
                        keys.Add("Proxy User");
                        keys.Add("Query Cache");
                        keys.Add("Readonly");
                        keys.Add("SSL Cert");
                        keys.Add("Support Enhanced SQL");
                        keys.Add("Tables");
                        keys.Add("Timeout");
                        keys.Add("Verbosity");
                        keys.Add("Xero App Authentication");
                    // The ReadOnlyCollection wrapper stops callers from adding or removing names
                    // through the returned collection.
                    _validKeyWords = new ReadOnlyCollection<string>(keys.ToArray());
                }
                return _validKeyWords; 
            }
        }
        
        /// <summary>
        /// Matches the key against the spaced display names case-insensitively but without
        /// stripping whitespace. Remove("Proxy Port") therefore works while Remove("ProxyPort")
        /// returns false, even though TryGetValue and TrySetValue accept both forms.
        /// </summary>
        public override bool Remove(string key) {
            if (_comparer.Compare(key, "Auto Cache") == 0) {
                // The field is reset only when the base dictionary actually held the key. If
                // base.Remove returns false, the field keeps its value and the later checks fall
                // through to the final false.
                if(base.Remove(key)) {
                    _AutoCache = false;
                    return true;
                }
            }
            if (_comparer.Compare(key, "Cache Connection") == 0) {
                if(base.Remove(key)) {
                    _CacheConnection = "";
                    return true;
                }
            }
            if (_comparer.Compare(key, "Cache Location") == 0) {
                if(base.Remove(key)) {
                    _CacheLocation = "";
                    return true;
                }
            }
            if (_comparer.Compare(key, "Cache Metadata") == 0) {
                if(base.Remove(key)) {
                    _CacheMetadata = false;
                    return true;
                }
            }
            if (_comparer.Compare(key, "Certificate Store") == 0) {
                if(base.Remove(key)) {
                    _CertificateStore = "";
                    return true;
                }
            }
            if (_comparer.Compare(key, "Certificate Store Password") == 0) {
                if(base.Remove(key)) {
                    _CertificateStorePassword = "";
                    return true;
                }
            }
            if (_comparer.Compare(key, "Certificate Store Type") == 0) {
                if(base.Remove(key)) {
                    _CertificateStoreType = "User";
                    return true;
                }
            }
            if (_comparer.Compare(key, "Certificate Subject") == 0) {
                if(base.Remove(key)) {
                    _CertificateSubject = "";
                    return true;
                }
            }
            if (_comparer.Compare(key, "Firewall Password") == 0) {
                if(base.Remove(key)) {
                    _FirewallPassword = "";
                    return true;
                }
            }
            if (_comparer.Compare(key, "Firewall Port") == 0) {
                if(base.Remove(key)) {
                    _FirewallPort = "";
                    return true;
                }
            }
            if (_comparer.Compare(key, "Firewall Server") == 0) {
                if(base.Remove(key)) {
                    _FirewallServer = "";
                    return true;
                }
            }
            if (_comparer.Compare(key, "Firewall Type") == 0) {
                if(base.Remove(key)) {
                    _FirewallType = "NONE";
                    return true;
                }
            }
            if (_comparer.Compare(key, "Firewall User") == 0) {
                if(base.Remove(key)) {
                    _FirewallUser = "";
                    return true;
                }
            }
            if (_comparer.Compare(key, "Include Archived") == 0) {
                if(base.Remove(key)) {
                    _IncludeArchived = "False";
                    return true;
                }
            }
            if (_comparer.Compare(key, "Location") == 0) {
                if(base.Remove(key)) {
                    _Location = "";
                    return true;
                }
            }
            if (_comparer.Compare(key, "Logfile") == 0) {
                if(base.Remove(key)) {
                    _Logfile = "";
                    return true;
                }
            }
            if (_comparer.Compare(key, "Max Log File Size") == 0) {
                if(base.Remove(key)) {
                    _MaxLogFileSize = "";
                    return true;
                }
            }
            if (_comparer.Compare(key, "OAuth Access Token") == 0) {
                if(base.Remove(key)) {
                    _OAuthAccessToken = "";
                    return true;
                }
            }
            if (_comparer.Compare(key, "OAuth Access Token Secret") == 0) {
                if(base.Remove(key)) {
                    _OAuthAccessTokenSecret = "";
                    return true;
                }
            }
            if (_comparer.Compare(key, "OAuth Client Id") == 0) {
                if(base.Remove(key)) {
                    _OAuthClientId = "";
                    return true;
                }
            }
            if (_comparer.Compare(key, "OAuth Client Secret") == 0) {
                if(base.Remove(key)) {
                    _OAuthClientSecret = "";
                    return true;
                }
            }
            if (_comparer.Compare(key, "Offline") == 0) {
                if(base.Remove(key)) {
                    _Offline = false;
                    return true;
                }
            }
            if (_comparer.Compare(key, "Other") == 0) {
                if(base.Remove(key)) {
                    _Other = "";
                    return true;
                }
            }
            if (_comparer.Compare(key, "Proxy Auth Scheme") == 0) {
                if(base.Remove(key)) {
                    _ProxyAuthScheme = "";
                    return true;
                }
            }
            if (_comparer.Compare(key, "Proxy Auto Detect") == 0) {
                if(base.Remove(key)) {
                    _ProxyAutoDetect = true;
                    return true;
                }
            }
            if (_comparer.Compare(key, "Proxy Password") == 0) {
                if(base.Remove(key)) {
                    _ProxyPassword = "";
                    return true;
                }
            }
            if (_comparer.Compare(key, "Proxy Port") == 0) {
                if(base.Remove(key)) {
                    _ProxyPort = "";
                    return true;
                }
            }
            if (_comparer.Compare(key, "Proxy Server") == 0) {
                if(base.Remove(key)) {
                    _ProxyServer = "";
                    return true;
                }
            }
            if (_comparer.Compare(key, "Proxy SSL Type") == 0) {
                if(base.Remove(key)) {
                    _ProxySSLType = "";
                    return true;
                }
            }
            if (_comparer.Compare(key, "Proxy User") == 0) {
                if(base.Remove(key)) {
                    _ProxyUser = "";
                    return true;
                }
            }
            if (_comparer.Compare(key, "Query Cache") == 0) {
                if(base.Remove(key)) {
                    _QueryCache = "";
                    return true;
                }
            }
            if (_comparer.Compare(key, "Readonly") == 0) {
                if(base.Remove(key)) {
                    _Readonly = false;
                    return true;
                }
            }
            if (_comparer.Compare(key, "SSL Cert") == 0) {
                if(base.Remove(key)) {
                    _SSLCert = "";
                    return true;
                }
            }
            if (_comparer.Compare(key, "Support Enhanced SQL") == 0) {
                if(base.Remove(key)) {
                    _SupportEnhancedSQL = true;
                    return true;
                }
            }
            if (_comparer.Compare(key, "Tables") == 0) {
                if(base.Remove(key)) {
                    _Tables = "";
                    return true;
                }
            }
            if (_comparer.Compare(key, "Timeout") == 0) {
                if(base.Remove(key)) {
                    _Timeout = "60";
                    return true;
                }
            }
            if (_comparer.Compare(key, "Verbosity") == 0) {
                if(base.Remove(key)) {
                    _Verbosity = "1";
                    return true;
                }
            }
            if (_comparer.Compare(key, "Xero App Authentication") == 0) {
                if(base.Remove(key)) {
                    _XeroAppAuthentication = "PUBLIC";
                    return true;
                }
            }
            // Reached for an unknown name, for an extra option name (Remove does not handle
            // those), or when the named key was absent. No field changes in any of these cases.
            return false;
        }

        /// <summary>
        /// Builds the exception but does not throw it; callers write throw InvalidKeyword(key), so
        /// the message shows the keyword as the caller gave it, before whitespace stripping.
        /// </summary>
        private Exception InvalidKeyword(string keyword) {
            return new ArgumentException(string.Format("Keyword not supported: '{0}'", keyword));
        }
        
        private void SetValue(string key, object value) {
          // Every value reaches the base dictionary as text: bools become "True" or "False", and
          // null becomes an empty string through Convert.ToString.
          base[key] = Convert.ToString(value);
        }

        /// <summary>
        /// Overrides the base lookup and answers from the backing fields instead of the base
        /// dictionary. Any of the 38 names reports a value even when unset, and false is returned
        /// only for other names.
        /// </summary>
        public override bool TryGetValue(string key, out object value) {
            // Removing all whitespace lets "Auto Cache", "AutoCache" and "auto  cache" all match
            // "autocache". A null key makes Regex.Replace throw ArgumentNullException.
            key = Regex.Replace(key, "\\s+", String.Empty);
        // The out parameter must be assigned before any return, so an unknown name returns false
        // with value set to null.
        value = null;
          // The checks run in sequence and the first match returns. Because the 38 normalized
          // names are distinct, the order affects only how many comparisons run, not the result.
          if (_comparer.Compare(key, "autocache") == 0) {
                value = this.AutoCache;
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
          if (_comparer.Compare(key, "certificatestore") == 0) {
                value = this.CertificateStore;
                return true;
          } 
          if (_comparer.Compare(key, "certificatestorepassword") == 0) {
                value = this.CertificateStorePassword;
                return true;
          } 
          if (_comparer.Compare(key, "certificatestoretype") == 0) {
                value = this.CertificateStoreType;
                return true;
          } 
          if (_comparer.Compare(key, "certificatesubject") == 0) {
                value = this.CertificateSubject;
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
          if (_comparer.Compare(key, "includearchived") == 0) {
                value = this.IncludeArchived;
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
          if (_comparer.Compare(key, "maxlogfilesize") == 0) {
                value = this.MaxLogFileSize;
                return true;
          } 
          if (_comparer.Compare(key, "oauthaccesstoken") == 0) {
                value = this.OAuthAccessToken;
                return true;
          } 
          if (_comparer.Compare(key, "oauthaccesstokensecret") == 0) {
                value = this.OAuthAccessTokenSecret;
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
          if (_comparer.Compare(key, "offline") == 0) {
                value = this.Offline;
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
          if (_comparer.Compare(key, "querycache") == 0) {
                value = this.QueryCache;
                return true;
          } 
          if (_comparer.Compare(key, "readonly") == 0) {
                value = this.Readonly;
                return true;
          } 
          if (_comparer.Compare(key, "sslcert") == 0) {
                value = this.SSLCert;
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
          if (_comparer.Compare(key, "verbosity") == 0) {
                value = this.Verbosity;
                return true;
          } 
          if (_comparer.Compare(key, "xeroappauthentication") == 0) {
                value = this.XeroAppAuthentication;
                return true;
          } 
            return false;
        }

        /// <summary>
        /// Creates the extra-option dictionary on demand, so Clear can drop it by nulling the field
        /// while callers still get a non-null dictionary.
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
        /// Built on first use from the fixed defaults plus any names taken from the provider
        /// settings, then cached on the instance. A settings change made afterwards does not reach
        /// a builder that has already built its list.
        /// </summary>
        private List<string> ProviderUndocumentedPropertyList {
            get {
                if (_providerUndocumentedPropertyList == null) {
                    // GetDefaultUndocumentedPropertyList returns a new list, so the Add calls
                    // below extend only this instance's copy.
                    _providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();

                    string undocumentedPropertiesString = App.Items.ProviderSettings.p.U("UndocumentedProperties");
                    // Only a non-empty result is processed; null or empty leaves the list with
                    // just the defaults.
                    if (!String.IsNullOrEmpty(undocumentedPropertiesString)) {
                        string[] undocumentedProperties = App.Items.AttributeHelper.A(undocumentedPropertiesString, true, ",");
                        for (int i = 0; i < undocumentedProperties.Length; i++) {
                            string undocumentedProperty = undocumentedProperties[i];
                            // Each entry is normalized like the keys in TrySetValue: lowercased,
                            // with every whitespace run removed. " Cache Command Timeout" becomes
                            // "cachecommandtimeout", which List.Contains can then match exactly. A
                            // name that repeats a default is added again, which does not change
                            // what Contains returns.
                            string normalizedProperty = Regex.Replace(undocumentedProperty.ToLower(), "\\s+", String.Empty);
                            _providerUndocumentedPropertyList.Add(normalizedProperty);
                        }
                    }
                }
                return _providerUndocumentedPropertyList;
            }
        }

        /// <summary>
        /// Returns a new mutable list on each call. Every entry is already lowercase and contains
        /// no spaces, so each compares equal to a key normalized by TrySetValue.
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
        /// Backs the indexer setter. It normalizes the key and assigns through the matching
        /// property, so SetValue also runs; otherwise it checks the extra-option list. It returns
        /// false only when neither recognizes the name, and conversion exceptions propagate instead
        /// of producing false.
        /// </summary>
        private bool TrySetValue(string key, object value) {
            // Whitespace is removed and the result lowercased with invariant rules. The lowercase
            // form is what the extra-option dictionary stores and what List.Contains needs,
            // because Contains compares case-sensitively.
            key = Regex.Replace(key, "\\s+", String.Empty).ToLowerInvariant();

          if (_comparer.Compare(key, "autocache") == 0) {
                // Convert.ToBoolean accepts a bool or the strings "True" and "False" in any case,
                // returns false for null, and throws FormatException for text such as "yes" or
                // "1". When it throws, the field is left unchanged and the exception leaves
                // through the indexer.
                this.AutoCache = Convert.ToBoolean(value);
                return true;
          } 
          if (_comparer.Compare(key, "cacheconnection") == 0) {
                // Convert.ToString turns null into an empty string and numbers into text formatted
                // with the current culture, so every string option receives a non-null value on
                // this path.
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
          if (_comparer.Compare(key, "certificatestore") == 0) {
                this.CertificateStore = Convert.ToString(value);
                return true;
          } 
          if (_comparer.Compare(key, "certificatestorepassword") == 0) {
                this.CertificateStorePassword = Convert.ToString(value);
                return true;
          } 
          if (_comparer.Compare(key, "certificatestoretype") == 0) {
                this.CertificateStoreType = Convert.ToString(value);
                return true;
          } 
          if (_comparer.Compare(key, "certificatesubject") == 0) {
                this.CertificateSubject = Convert.ToString(value);
                return true;
          } 
          if (_comparer.Compare(key, "firewallpassword") == 0) {
                this.FirewallPassword = Convert.ToString(value);
                return true;
          } 
          if (_comparer.Compare(key, "firewallport") == 0) {
                this.FirewallPort = Convert.ToString(value);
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
          if (_comparer.Compare(key, "includearchived") == 0) {
                this.IncludeArchived = Convert.ToString(value);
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
          if (_comparer.Compare(key, "maxlogfilesize") == 0) {
                this.MaxLogFileSize = Convert.ToString(value);
                return true;
          } 
          if (_comparer.Compare(key, "oauthaccesstoken") == 0) {
                this.OAuthAccessToken = Convert.ToString(value);
                return true;
          } 
          if (_comparer.Compare(key, "oauthaccesstokensecret") == 0) {
                this.OAuthAccessTokenSecret = Convert.ToString(value);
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
          if (_comparer.Compare(key, "offline") == 0) {
                this.Offline = Convert.ToBoolean(value);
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
          if (_comparer.Compare(key, "proxypassword") == 0) {
                this.ProxyPassword = Convert.ToString(value);
                return true;
          } 
          if (_comparer.Compare(key, "proxyport") == 0) {
                this.ProxyPort = Convert.ToString(value);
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
          if (_comparer.Compare(key, "querycache") == 0) {
                this.QueryCache = Convert.ToString(value);
                return true;
          } 
          if (_comparer.Compare(key, "readonly") == 0) {
                this.Readonly = Convert.ToBoolean(value);
                return true;
          } 
          if (_comparer.Compare(key, "sslcert") == 0) {
                this.SSLCert = Convert.ToString(value);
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
                this.Timeout = Convert.ToString(value);
                return true;
          } 
          if (_comparer.Compare(key, "verbosity") == 0) {
                this.Verbosity = Convert.ToString(value);
                return true;
          } 
          if (_comparer.Compare(key, "xeroappauthentication") == 0) {
                this.XeroAppAuthentication = Convert.ToString(value);
                return true;
          } 

            // The check is a List.Contains on the whitespace-stripped, lowercased key.
            if (ProviderUndocumentedPropertyList.Contains(key)) {
                // Setting one extra option twice keeps the later value.
                UndocumentedProperties[key] = Convert.ToString(value);
                // Returning true makes the indexer accept the option without error. The value is
                // written only to the extra-option dictionary, not through SetValue, so it does
                // not enter the base dictionary here and Keys does not list it.
                return true;
            }

            // Reached for a name that is neither documented nor in the extra list; the indexer
            // turns this into the "Keyword not supported" ArgumentException.
            return false;
        }

    }

  #endregion
}
