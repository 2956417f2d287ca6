/*
 * Exposes the Intacct provider's connection-string options as typed, attribute-annotated
 * properties on a DbConnectionStringBuilder. Each property keeps its value in a private field and
 * also writes it, as a string under a spaced keyword such as "Auto Cache", into the base keyword
 * store, which is what ConnectionString renders. Reads and writes through the indexer strip
 * whitespace from the key and compare it case-insensitively, then dispatch to the matching
 * property, so "AutoCache", "auto cache" and "Auto Cache" reach the same field. Clear and Remove
 * return fields to the values in their DefaultValue attributes. A separate list of lowercase
 * keywords lets TrySetValue accept extra options, which are held apart in UndocumentedProperties.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Generic;
using System.Security.Permissions;
using System.Data.Common;
using System.Drawing;
using System.Drawing.Design;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Windows.Forms;
using SelneVio;
using App.Labels;

namespace SelneVio.Intacct {
  /// <summary>
  /// A friendly class for exposing the Intacct provider's connectionstring properties.
  /// </summary>
  [TypeConverter(typeof(IntacctConnectionStringBuilderPropertySorter))]
  [DefaultProperty("User")]
  public class IntacctConnectionStringBuilder : DbConnectionStringBuilder {
      #region Constructors
      /// <summary>
      /// Passes an empty string on, which the ConnectionString setter replaces with
      /// GetDefaultConnectionString, so a new builder starts as "Offline=False" rather than empty.
      /// </summary>
      public IntacctConnectionStringBuilder()
      : this("") 
      {
      }
      /// <summary>
      /// Filled lazily by Keys with the 35 spaced keyword names and reused afterwards; Clear does
      /// not reset it, because the list is built only from constants.
      /// </summary>
      ReadOnlyCollection<string> _validKeyWords = null;
      /// <summary>
      /// Ordinal, case-insensitive comparer used for the named-keyword matches in Remove,
      /// TryGetValue and TrySetValue; "TIMEOUT" and "timeout" compare equal, and no culture rules
      /// apply.
      /// </summary>
      System.StringComparer _comparer = StringComparer.OrdinalIgnoreCase;
      /// <summary>
      /// Clear runs first so every field holds its declared default before the ConnectionString
      /// setter runs; on a null or empty argument, that setter reads Offline through
      /// GetDefaultConnectionString.
      /// </summary>
      public IntacctConnectionStringBuilder(string connString) {
        Clear();
        // Assigning through this class's ConnectionString property rather than
        // base.ConnectionString is what applies the empty-to-default substitution.
        ConnectionString = connString;
      }

      /// <summary>
      /// Declared with new, so it hides rather than overrides the base property: only callers
      /// holding an IntacctConnectionStringBuilder reference get the empty-to-default substitution,
      /// while a DbConnectionStringBuilder reference reaches the base setter directly. The base
      /// setter clears the builder through the Clear override and feeds each parsed keyword through
      /// the overridden indexer, so every pair lands in its typed field via TrySetValue.
      /// </summary>
      public new string ConnectionString { 
        get { return base.ConnectionString; }
        set { 
          // Null and "" both take the default path; a whitespace-only string does not, and it goes
          // to the base parser as given.
          if (String.IsNullOrEmpty(value)) { 
            // The default string is built before the base setter runs its own Clear, so it uses
            // the Offline value current at assignment: after Offline was set to true, assigning ""
            // yields "Offline=True", which then sets Offline back to true.
            base.ConnectionString = GetDefaultConnectionString(); 
          } else { 
            base.ConnectionString = value; 
          } 
        } 
      }

      /// <summary>
      /// Builds the fallback from the current Offline field; string.Format renders a bool as True
      /// or False, so right after Clear the result is "Offline=False".
      /// </summary>
      public string GetDefaultConnectionString() {
      
        return string.Format("Offline={0}",Offline);

      }
      #endregion

      #region Properties
      /// <summary>
      /// Every property below follows the same pattern: the getter returns the backing field, and
      /// the setter stores the typed value, then calls SetValue with the spaced keyword, so the
      /// field and the base store change together. Renaming a keyword here has to be matched in
      /// Keys, Remove, TryGetValue and TrySetValue, whose lowercase forms are this keyword with its
      /// spaces removed.
      /// </summary>
      bool _AutoCache;
            /// <summary>
            /// Every property carries RefreshProperties.All, so a property grid re-reads all values
            /// after any one of them is edited.
            /// </summary>
            [Description("The AutoCache property controls automatic caching of data.")]
            [DisplayName("Auto Cache")]
            [DefaultValue(false)]
            [RefreshProperties(RefreshProperties.All)]
            [Category("Caching")]
      public bool AutoCache {
        get { return _AutoCache; }
        set {
			_AutoCache = value;
			// For a bool, SetValue stores Convert.ToString's "True" or "False", so setting
			// AutoCache to true writes "Auto Cache=True" into the connection string.
			SetValue("Auto Cache", value);
        }
      }
      string _CacheConnection;
            [Category("Caching")]
            [DisplayName("Cache Connection")]
            [RefreshProperties(RefreshProperties.All)]
            [DefaultValue("")]
            [Description("The connection string for the cache database.")]
      public string CacheConnection {
        get { return _CacheConnection; }
        set {
			_CacheConnection = value;
			SetValue("Cache Connection", value);
        }
      }
      string _CacheLocation;
            [DisplayName("Cache Location")]
            [Category("Caching")]
            [Description("Specifies the path to the cache when caching to a file.")]
            [DefaultValue("")]
            [RefreshProperties(RefreshProperties.All)]
      public string CacheLocation {
        get { return _CacheLocation; }
        set {
			_CacheLocation = value;
			SetValue("Cache Location", value);
        }
      }
      bool _CacheMetadata;
            [RefreshProperties(RefreshProperties.All)]
            [DefaultValue(false)]
            [Description("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.")]
            [Category("Caching")]
            [DisplayName("Cache Metadata")]
      public bool CacheMetadata {
        get { return _CacheMetadata; }
        set {
			_CacheMetadata = value;
			SetValue("Cache Metadata", value);
        }
      }
      string _CacheProvider;
            [RefreshProperties(RefreshProperties.All)]
            [Category("Caching")]
            [DisplayName("Cache Provider")]
            [DefaultValue("")]
            [Description("The name of the provider to be used to cache data.")]
      public string CacheProvider {
        get { return _CacheProvider; }
        set {
			_CacheProvider = value;
			SetValue("Cache Provider", value);
        }
      }
      string _ClientID;
            [DisplayName("Client ID")]
            [RefreshProperties(RefreshProperties.All)]
            [DefaultValue("")]
            [Description("The Client ID of the distributed child company to access.")]
            [Category("")]
      public string ClientID {
        get { return _ClientID; }
        set {
			_ClientID = value;
			SetValue("Client ID", value);
        }
      }
      string _CompanyID;
            [RefreshProperties(RefreshProperties.All)]
            [Description("The Company ID of the user who is authenticating to Intacct.")]
            [DisplayName("Company ID")]
            [DefaultValue("")]
            [MyBrowsable]
            [Category("Authentication")]
      public string CompanyID {
        get { return _CompanyID; }
        set {
			_CompanyID = value;
			SetValue("Company ID", value);
        }
      }
      string _FirewallPassword;
            [PasswordPropertyText(true)]
            [RefreshProperties(RefreshProperties.All)]
            [Description("A password, if authentication is required to connect through a firewall.")]
            [DisplayName("Firewall Password")]
            [Category("Firewall")]
            [DefaultValue("")]
      public string FirewallPassword {
        get { return _FirewallPassword; }
        set {
			_FirewallPassword = value;
			SetValue("Firewall Password", value);
        }
      }
      string _FirewallPort;
            [DisplayName("Firewall Port")]
            [DefaultValue("")]
            [Description("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.")]
            [RefreshProperties(RefreshProperties.All)]
            [Category("Firewall")]
      public string FirewallPort {
        get { return _FirewallPort; }
        set {
			_FirewallPort = value;
			SetValue("Firewall Port", value);
        }
      }
      string _FirewallServer;
            [DefaultValue("")]
            [Category("Firewall")]
            [DisplayName("Firewall Server")]
            [RefreshProperties(RefreshProperties.All)]
            [Description("Specify a firewall name or IP address to authenticate requested connections, if necessary.")]
      public string FirewallServer {
        get { return _FirewallServer; }
        set {
			_FirewallServer = value;
			SetValue("Firewall Server", value);
        }
      }
      /// <summary>
      /// String-valued despite its listed choices: the setter stores whatever text it is given, and
      /// Clear and Remove reset it to "NONE" to match its DefaultValue.
      /// </summary>
      string _FirewallType;
            [Description("The type of firewall to connect through.")]
            [TypeConverter(typeof(IntacctConnectionStringBuilderConverter))]
            [CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
            [DisplayName("Firewall Type")]
            [DefaultValue("NONE")]
            [RefreshProperties(RefreshProperties.All)]
            [Category("Firewall")]
      public string FirewallType {
        get { return _FirewallType; }
        set {
			_FirewallType = value;
			SetValue("Firewall Type", value);
        }
      }
      string _FirewallUser;
            [RefreshProperties(RefreshProperties.All)]
            [Description("The user name to authenticate with the firewall.")]
            [Category("Firewall")]
            [DisplayName("Firewall User")]
            [DefaultValue("")]
      public string FirewallUser {
        get { return _FirewallUser; }
        set {
			_FirewallUser = value;
			SetValue("Firewall User", value);
        }
      }
      string _Location;
            [Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
            [Editor(typeof(FolderSelector), typeof(UITypeEditor))]
            [Category("Schema")]
            [RefreshProperties(RefreshProperties.All)]
            [DefaultValue("")]
            [DisplayName("Location")]
      public string Location {
        get { return _Location; }
        set {
			_Location = value;
			SetValue("Location", value);
        }
      }
      string _LocationID;
            [Category("")]
            [DefaultValue("")]
            [RefreshProperties(RefreshProperties.All)]
            [Description("The Location ID of the shared child company to access.")]
            [DisplayName("Location ID")]
      public string LocationID {
        get { return _LocationID; }
        set {
			_LocationID = value;
			SetValue("Location ID", value);
        }
      }
      string _Logfile;
            [Description("A path to the log file.")]
            [DefaultValue("")]
            [Editor(typeof(FileSelector), typeof(UITypeEditor))]
            [RefreshProperties(RefreshProperties.All)]
            [DisplayName("Logfile")]
            [Category("Logging")]
      public string Logfile {
        get { return _Logfile; }
        set {
			_Logfile = value;
			SetValue("Logfile", value);
        }
      }
      string _MaxLogFileSize;
            [Category("Logging")]
            [DefaultValue("")]
            [DisplayName("Max Log File Size")]
            [Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
            [RefreshProperties(RefreshProperties.All)]
      public string MaxLogFileSize {
        get { return _MaxLogFileSize; }
        set {
			_MaxLogFileSize = value;
			SetValue("Max Log File Size", value);
        }
      }
      /// <summary>
      /// Also read by GetDefaultConnectionString, so its value at that moment decides the fallback
      /// connection string.
      /// </summary>
      bool _Offline;
            [DisplayName("Offline")]
            [RefreshProperties(RefreshProperties.All)]
            [Description("Use offline mode to get the data from the cache instead of the live source.")]
            [Category("Caching")]
            [DefaultValue(false)]
      public bool Offline {
        get { return _Offline; }
        set {
			_Offline = value;
			SetValue("Offline", value);
        }
      }
      string _Other;
            [Description("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]
            [DisplayName("Other")]
            [RefreshProperties(RefreshProperties.All)]
            [DefaultValue("")]
            [Category("")]
      public string Other {
        get { return _Other; }
        set {
			_Other = value;
			SetValue("Other", value);
        }
      }
      string _Password;
            [DefaultValue("")]
            [PasswordPropertyText(true)]
            [Category("Authentication")]
            [DisplayName("Password")]
            [RefreshProperties(RefreshProperties.All)]
            [MyBrowsable]
            [Description("The password used to authenticate to Intacct.")]
      public string Password {
        get { return _Password; }
        set {
			_Password = value;
			SetValue("Password", value);
        }
      }
      string _ProxyAuthScheme;
            [TypeConverter(typeof(IntacctConnectionStringBuilderConverter))]
            [Description("The proxy server authorization scheme (default: BASIC).")]
            [DefaultValue("")]
            [Category("Proxy")]
            [DisplayName("Proxy Auth Scheme")]
            [RefreshProperties(RefreshProperties.All)]
            [CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
      public string ProxyAuthScheme {
        get { return _ProxyAuthScheme; }
        set {
			_ProxyAuthScheme = value;
			SetValue("Proxy Auth Scheme", value);
        }
      }
      /// <summary>
      /// The only bool whose default is true; Clear and Remove set this field back to true, while
      /// the other bool fields go back to false.
      /// </summary>
      bool _ProxyAutoDetect;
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
      string _ProxyPassword;
            [DisplayName("Proxy Password")]
            [Category("Proxy")]
            [RefreshProperties(RefreshProperties.All)]
            [DefaultValue("")]
            [PasswordPropertyText(true)]
            [Description("A password, if authenticating with a proxy server.")]
      public string ProxyPassword {
        get { return _ProxyPassword; }
        set {
			_ProxyPassword = value;
			SetValue("Proxy Password", value);
        }
      }
      string _ProxyPort;
            [Category("Proxy")]
            [Description("The TCP port for the proxy ProxyServer (default: 80).")]
            [DisplayName("Proxy Port")]
            [RefreshProperties(RefreshProperties.All)]
            [DefaultValue("")]
      public string ProxyPort {
        get { return _ProxyPort; }
        set {
			_ProxyPort = value;
			SetValue("Proxy Port", value);
        }
      }
      string _ProxyServer;
            [DefaultValue("")]
            [Description("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.")]
            [RefreshProperties(RefreshProperties.All)]
            [Category("Proxy")]
            [DisplayName("Proxy Server")]
      public string ProxyServer {
        get { return _ProxyServer; }
        set {
			_ProxyServer = value;
			SetValue("Proxy Server", value);
        }
      }
      string _ProxySSLType;
            [DisplayName("Proxy SSL Type")]
            [Description("The SSL type to use when connecting to the proxy server (default: AUTO).")]
            [RefreshProperties(RefreshProperties.All)]
            [TypeConverter(typeof(IntacctConnectionStringBuilderConverter))]
            [CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
            [Category("Proxy")]
            [DefaultValue("")]
      public string ProxySSLType {
        get { return _ProxySSLType; }
        set {
			_ProxySSLType = value;
			SetValue("Proxy SSL Type", value);
        }
      }
      string _ProxyUser;
            [DefaultValue("")]
            [RefreshProperties(RefreshProperties.All)]
            [DisplayName("Proxy User")]
            [Description("A user name, if authentication is to be used for the proxy.")]
            [Category("Proxy")]
      public string ProxyUser {
        get { return _ProxyUser; }
        set {
			_ProxyUser = value;
			SetValue("Proxy User", value);
        }
      }
      string _QueryCache;
            [RefreshProperties(RefreshProperties.All)]
            [DisplayName("Query Cache")]
            [DefaultValue("")]
            [Description("The time duration, in seconds, for which the in-memory cached data is reused.")]
            [Category("Caching")]
      public string QueryCache {
        get { return _QueryCache; }
        set {
			_QueryCache = value;
			SetValue("Query Cache", value);
        }
      }
      bool _Readonly;
            [DefaultValue(false)]
            [Description("You can use this property to enforce read-only access to Intacct from the provider.")]
            [RefreshProperties(RefreshProperties.All)]
            [Category("")]
            [DisplayName("Readonly")]
      public bool Readonly {
        get { return _Readonly; }
        set {
			_Readonly = value;
			SetValue("Readonly", value);
        }
      }
      string _SenderID;
            [RefreshProperties(RefreshProperties.All)]
            [DefaultValue("")]
            [Category("Authentication")]
            [MyBrowsable]
            [Description("The Web Services SenderID assigned to you by Intacct.")]
            [DisplayName("Sender ID")]
      public string SenderID {
        get { return _SenderID; }
        set {
			_SenderID = value;
			SetValue("Sender ID", value);
        }
      }
      string _SenderPassword;
            [Description("Your registered Web Services password.")]
            [RefreshProperties(RefreshProperties.All)]
            [PasswordPropertyText(true)]
            [DisplayName("Sender Password")]
            [DefaultValue("")]
            [Category("Authentication")]
            [MyBrowsable]
      public string SenderPassword {
        get { return _SenderPassword; }
        set {
			_SenderPassword = value;
			SetValue("Sender Password", value);
        }
      }
      string _SSLServerCert;
            [Description("The certificate to be accepted from the server when connecting using TLS/SSL.")]
            [Category("")]
            [DisplayName("SSL Server Cert")]
            [RefreshProperties(RefreshProperties.All)]
            [Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(UITypeEditor))]
            [DefaultValue("")]
      public string SSLServerCert {
        get { return _SSLServerCert; }
        set {
			_SSLServerCert = value;
			SetValue("SSL Server Cert", value);
        }
      }
      string _Tables;
            [Description("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.")]
            [DisplayName("Tables")]
            [Category("Schema")]
            [DefaultValue("")]
            [RefreshProperties(RefreshProperties.All)]
      public string Tables {
        get { return _Tables; }
        set {
			_Tables = value;
			SetValue("Tables", value);
        }
      }
      /// <summary>
      /// Held as a string, so TrySetValue stores any value through Convert.ToString (an int 30
      /// becomes "30"); the default "60" is restored by Clear and Remove.
      /// </summary>
      string _Timeout;
            [DefaultValue("60")]
            [DisplayName("Timeout")]
            [Category("")]
            [Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
            [RefreshProperties(RefreshProperties.All)]
      public string Timeout {
        get { return _Timeout; }
        set {
			_Timeout = value;
			SetValue("Timeout", value);
        }
      }
      string _User;
            [Category("Authentication")]
            [DisplayName("User")]
            [Description("The user who is authenticating to Intacct.")]
            [MyBrowsable]
            [DefaultValue("")]
            [RefreshProperties(RefreshProperties.All)]
      public string User {
        get { return _User; }
        set {
			_User = value;
			SetValue("User", value);
        }
      }
      /// <summary>
      /// Another string with a non-empty default, "1", which Clear and Remove restore.
      /// </summary>
      string _Verbosity;
            [Category("Logging")]
            [DefaultValue("1")]
            [RefreshProperties(RefreshProperties.All)]
            [DisplayName("Verbosity")]
            [Description("The verbosity level that determines the amount of detail included in the log file.")]
      public string Verbosity {
        get { return _Verbosity; }
        set {
			_Verbosity = value;
			SetValue("Verbosity", value);
        }
      }

      #region Indexer
      /// <summary>
      /// Replaces the base indexer so reads and writes go through the typed properties. The getter
      /// returns a boxed bool for bool options and a string otherwise, and both accessors throw
      /// ArgumentException "Keyword not supported: 'x'" for a key they do not recognize. A key
      /// accepted only into UndocumentedProperties can be set here but not read back, because
      /// TryGetValue checks the named options only.
      /// </summary>
      public override object this[string key] {
        get { 
			object value = null;
			if (TryGetValue(key, out value)) {
			  return value;
			}
			throw InvalidKeyword(key);
        }

        set {
			// A false from TrySetValue means the key matched neither a named option nor an entry
			// in ProviderUndocumentedPropertyList.
			if (!TrySetValue(key, value)) {
			  throw InvalidKeyword(key);
			}
		}
      }
      #endregion
      #endregion        

      /// <summary>
      /// Empties the base store first, then assigns each field directly rather than through its
      /// setter, so the defaults are not written back into the store and ConnectionString is empty
      /// afterwards. Each assigned value equals its property's DefaultValue. The base
      /// ConnectionString setter also calls this override before it parses, so these resets happen
      /// on every reassignment.
      /// </summary>
      public override void Clear () {
        base.Clear();
        _AutoCache = false;
        _CacheConnection = "";
        _CacheLocation = "";
        _CacheMetadata = false;
        _CacheProvider = "";
        _ClientID = "";
        _CompanyID = "";
        _FirewallPassword = "";
        _FirewallPort = "";
        _FirewallServer = "";
        _FirewallType = "NONE";
        _FirewallUser = "";
        _Location = "";
        _LocationID = "";
        _Logfile = "";
        _MaxLogFileSize = "";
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
        _SenderID = "";
        _SenderPassword = "";
        _SSLServerCert = "";
        _Tables = "";
        _Timeout = "60";
        _User = "";
        _Verbosity = "1";
        // Only the hidden-option values are dropped; UndocumentedProperties recreates an empty
        // dictionary on next use, and ProviderUndocumentedPropertyList, which decides which hidden
        // keys are accepted, is kept.
        _undocumentedProperties = null;
      }

      /// <summary>
      /// Returns only the 35 named options in their spaced display form; keys held in
      /// UndocumentedProperties are not listed. These spaced forms are the only spellings Remove
      /// recognizes.
      /// </summary>
      public override System.Collections.ICollection Keys { 
		get { 
			// Built on first read; the ReadOnlyCollection wrapper stops callers from adding or
			// removing keywords through the returned ICollection.
			if (_validKeyWords == null) {
			  List<String> kw = new List<String>();
			  kw.Add("Auto Cache");
			  kw.Add("Cache Connection");
			  kw.Add("Cache Location");
			  kw.Add("Cache Metadata");
			  kw.Add("Cache Provider");
			  kw.Add("Client ID");
			  kw.Add("Company ID");
			  kw.Add("Firewall Password");
			  kw.Add("Firewall Port");
			  kw.Add("Firewall Server");
			  kw.Add("Firewall Type");
			  kw.Add("Firewall User");
			  kw.Add("Location");
			  kw.Add("Location ID");
			  kw.Add("Logfile");
			  kw.Add("Max Log File Size");
			  kw.Add("Offline");
			  kw.Add("Other");
			  kw.Add("Password");
			  kw.Add("Proxy Auth Scheme");
			  kw.Add("Proxy Auto Detect");
			  kw.Add("Proxy Password");
			  kw.Add("Proxy Port");
			  kw.Add("Proxy Server");
			  kw.Add("Proxy SSL Type");
			  kw.Add("Proxy User");
			  kw.Add("Query Cache");
			  kw.Add("Readonly");
			  kw.Add("Sender ID");
			  kw.Add("Sender Password");
			  kw.Add("SSL Server Cert");
			  kw.Add("Tables");
			  kw.Add("Timeout");
			  kw.Add("User");
			  kw.Add("Verbosity");
			  _validKeyWords = new ReadOnlyCollection<string>(kw.ToArray());
			}
			return _validKeyWords;
		}	
      }


    /// <summary>
    /// Matches the key against the spaced keyword names without stripping whitespace, so
    /// Remove("auto cache") can succeed, but Remove("AutoCache") returns false even though
    /// TrySetValue accepts that spelling. When a branch succeeds, the field returns to its declared
    /// default so it stays in step with the now-absent store entry.
    /// </summary>
    public override bool Remove(string key) {
      // Because && short-circuits, base.Remove runs only for the matching name; if the keyword is
      // not in the store it returns false, the chain falls through the remaining names and the
      // method returns false with the field left as it is.
      if (0 == _comparer.Compare(key, "Auto Cache") && base.Remove(key)) { 
        _AutoCache = false;
        return true; 
      } else if (0 == _comparer.Compare(key, "Cache Connection") && base.Remove(key)) { 
        _CacheConnection = "";
        return true; 
      } else if (0 == _comparer.Compare(key, "Cache Location") && base.Remove(key)) { 
        _CacheLocation = "";
        return true; 
      } else if (0 == _comparer.Compare(key, "Cache Metadata") && base.Remove(key)) { 
        _CacheMetadata = false;
        return true; 
      } else if (0 == _comparer.Compare(key, "Cache Provider") && base.Remove(key)) { 
        _CacheProvider = "";
        return true; 
      } else if (0 == _comparer.Compare(key, "Client ID") && base.Remove(key)) { 
        _ClientID = "";
        return true; 
      } else if (0 == _comparer.Compare(key, "Company ID") && base.Remove(key)) { 
        _CompanyID = "";
        return true; 
      } else if (0 == _comparer.Compare(key, "Firewall Password") && base.Remove(key)) { 
        _FirewallPassword = "";
        return true; 
      } else if (0 == _comparer.Compare(key, "Firewall Port") && base.Remove(key)) { 
        _FirewallPort = "";
        return true; 
      } else if (0 == _comparer.Compare(key, "Firewall Server") && base.Remove(key)) { 
        _FirewallServer = "";
        return true; 
      } else if (0 == _comparer.Compare(key, "Firewall Type") && base.Remove(key)) { 
        _FirewallType = "NONE";
        return true; 
      } else if (0 == _comparer.Compare(key, "Firewall User") && base.Remove(key)) { 
        _FirewallUser = "";
        return true; 
      } else if (0 == _comparer.Compare(key, "Location") && base.Remove(key)) { 
        _Location = "";
        return true; 
      } else if (0 == _comparer.Compare(key, "Location ID") && base.Remove(key)) { 
        _LocationID = "";
        return true; 
      } else if (0 == _comparer.Compare(key, "Logfile") && base.Remove(key)) { 
        _Logfile = "";
        return true; 
      } else if (0 == _comparer.Compare(key, "Max Log File Size") && base.Remove(key)) { 
        _MaxLogFileSize = "";
        return true; 
      } else if (0 == _comparer.Compare(key, "Offline") && base.Remove(key)) { 
        _Offline = false;
        return true; 
      } else if (0 == _comparer.Compare(key, "Other") && base.Remove(key)) { 
        _Other = "";
        return true; 
      } else if (0 == _comparer.Compare(key, "Password") && base.Remove(key)) { 
        _Password = "";
        return true; 
      } else if (0 == _comparer.Compare(key, "Proxy Auth Scheme") && base.Remove(key)) { 
        _ProxyAuthScheme = "";
        return true; 
      } else if (0 == _comparer.Compare(key, "Proxy Auto Detect") && base.Remove(key)) { 
        _ProxyAutoDetect = true;
        return true; 
      } else if (0 == _comparer.Compare(key, "Proxy Password") && base.Remove(key)) { 
        _ProxyPassword = "";
        return true; 
      } else if (0 == _comparer.Compare(key, "Proxy Port") && base.Remove(key)) { 
        _ProxyPort = "";
        return true; 
      } else if (0 == _comparer.Compare(key, "Proxy Server") && base.Remove(key)) { 
        _ProxyServer = "";
        return true; 
      } else if (0 == _comparer.Compare(key, "Proxy SSL Type") && base.Remove(key)) { 
        _ProxySSLType = "";
        return true; 
      } else if (0 == _comparer.Compare(key, "Proxy User") && base.Remove(key)) { 
        _ProxyUser = "";
        return true; 
      } else if (0 == _comparer.Compare(key, "Query Cache") && base.Remove(key)) { 
        _QueryCache = "";
        return true; 
      } else if (0 == _comparer.Compare(key, "Readonly") && base.Remove(key)) { 
        _Readonly = false;
        return true; 
      } else if (0 == _comparer.Compare(key, "Sender ID") && base.Remove(key)) { 
        _SenderID = "";
        return true; 
      } else if (0 == _comparer.Compare(key, "Sender Password") && base.Remove(key)) { 
        _SenderPassword = "";
        return true; 
      } else if (0 == _comparer.Compare(key, "SSL Server Cert") && base.Remove(key)) { 
        _SSLServerCert = "";
        return true; 
      } else if (0 == _comparer.Compare(key, "Tables") && base.Remove(key)) { 
        _Tables = "";
        return true; 
      } else if (0 == _comparer.Compare(key, "Timeout") && base.Remove(key)) { 
        _Timeout = "60";
        return true; 
      } else if (0 == _comparer.Compare(key, "User") && base.Remove(key)) { 
        _User = "";
        return true; 
      } else if (0 == _comparer.Compare(key, "Verbosity") && base.Remove(key)) { 
        _Verbosity = "1";
        return true; 
      } else { 
        // Hidden options are not removable here; they are discarded only when Clear drops the
        // dictionary.
        return false; 
      }
    }

    /// <summary>
    /// Returns rather than throws the ArgumentException; both indexer accessors throw the result
    /// themselves.
    /// </summary>
    private Exception InvalidKeyword(string keyword){
      return new ArgumentException(string.Format("Keyword not supported: '{0}'",keyword));
    }

    /// <summary>
    /// base[key] binds to DbConnectionStringBuilder's own indexer, not the override, so the store
    /// is updated without re-entering TrySetValue; routing through this[key] would call the
    /// property setter again and recurse. Convert.ToString turns a null into "" and a bool into
    /// "True" or "False".
    /// </summary>
    private void SetValue(string key, object value) {
        base[key] = Convert.ToString(value);
    }

      /// <summary>
      /// Compares the space-free key case-insensitively with each lowercase option name in turn and
      /// returns the value from the property getter, not from the base store, so bool options come
      /// back as bool rather than as the stored string. With no match, value stays null and the
      /// result is false. A null key throws from Regex.Replace before any comparison.
      /// </summary>
      public override bool TryGetValue(string key, out object value) {
        // \s+ removes spaces, tabs and line breaks anywhere in the key, so "Max Log File Size"
        // becomes "MaxLogFileSize" and matches "maxlogfilesize".
        key = System.Text.RegularExpressions.Regex.Replace(key, @"\s+", string.Empty);

        value = null;
				if (0 == _comparer.Compare(key, "autocache")) {
					value = AutoCache;
					return true;
				} else if (0 == _comparer.Compare(key, "cacheconnection")) {
					value = CacheConnection;
					return true;
				} else if (0 == _comparer.Compare(key, "cachelocation")) {
					value = CacheLocation;
					return true;
				} else if (0 == _comparer.Compare(key, "cachemetadata")) {
					value = CacheMetadata;
					return true;
				} else if (0 == _comparer.Compare(key, "cacheprovider")) {
					value = CacheProvider;
					return true;
				} else if (0 == _comparer.Compare(key, "clientid")) {
					value = ClientID;
					return true;
				} else if (0 == _comparer.Compare(key, "companyid")) {
					value = CompanyID;
					return true;
				} else if (0 == _comparer.Compare(key, "firewallpassword")) {
					value = FirewallPassword;
					return true;
				} else if (0 == _comparer.Compare(key, "firewallport")) {
					value = FirewallPort;
					return true;
				} else if (0 == _comparer.Compare(key, "firewallserver")) {
					value = FirewallServer;
					return true;
				} else if (0 == _comparer.Compare(key, "firewalltype")) {
					value = FirewallType;
					return true;
				} else if (0 == _comparer.Compare(key, "firewalluser")) {
					value = FirewallUser;
					return true;
				} else if (0 == _comparer.Compare(key, "location")) {
					value = Location;
					return true;
				} else if (0 == _comparer.Compare(key, "locationid")) {
					value = LocationID;
					return true;
				} else if (0 == _comparer.Compare(key, "logfile")) {
					value = Logfile;
					return true;
				} else if (0 == _comparer.Compare(key, "maxlogfilesize")) {
					value = MaxLogFileSize;
					return true;
				} else if (0 == _comparer.Compare(key, "offline")) {
					value = Offline;
					return true;
				} else if (0 == _comparer.Compare(key, "other")) {
					value = Other;
					return true;
				} else if (0 == _comparer.Compare(key, "password")) {
					value = Password;
					return true;
				} else if (0 == _comparer.Compare(key, "proxyauthscheme")) {
					value = ProxyAuthScheme;
					return true;
				} else if (0 == _comparer.Compare(key, "proxyautodetect")) {
					value = ProxyAutoDetect;
					return true;
				} else if (0 == _comparer.Compare(key, "proxypassword")) {
					value = ProxyPassword;
					return true;
				} else if (0 == _comparer.Compare(key, "proxyport")) {
					value = ProxyPort;
					return true;
				} else if (0 == _comparer.Compare(key, "proxyserver")) {
					value = ProxyServer;
					return true;
				} else if (0 == _comparer.Compare(key, "proxyssltype")) {
					value = ProxySSLType;
					return true;
				} else if (0 == _comparer.Compare(key, "proxyuser")) {
					value = ProxyUser;
					return true;
				} else if (0 == _comparer.Compare(key, "querycache")) {
					value = QueryCache;
					return true;
				} else if (0 == _comparer.Compare(key, "readonly")) {
					value = Readonly;
					return true;
				} else if (0 == _comparer.Compare(key, "senderid")) {
					value = SenderID;
					return true;
				} else if (0 == _comparer.Compare(key, "senderpassword")) {
					value = SenderPassword;
					return true;
				} else if (0 == _comparer.Compare(key, "sslservercert")) {
					value = SSLServerCert;
					return true;
				} else if (0 == _comparer.Compare(key, "tables")) {
					value = Tables;
					return true;
				} else if (0 == _comparer.Compare(key, "timeout")) {
					value = Timeout;
					return true;
				} else if (0 == _comparer.Compare(key, "user")) {
					value = User;
					return true;
				} else if (0 == _comparer.Compare(key, "verbosity")) {
					value = Verbosity;
					return true;
				} else { 
					return false;
				}
      }

      /// <summary>
      /// Holds hidden options accepted by TrySetValue, keyed by the lowercase, space-free name;
      /// null until first use and set back to null by Clear.
      /// </summary>
      Dictionary<string, string> _undocumentedProperties;
      /// <summary>
      /// Creates the dictionary on first access, so callers get a non-null instance even right
      /// after Clear.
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
      /// Filled once per instance by the property below and not reset by Clear, so the accepted
      /// hidden keys reflect the setting as read on first use.
      /// </summary>
      List<string> _providerUndocumentedPropertyList;
      /// <summary>
      /// On first use, starts from the default list and appends each item that A yields for the
      /// "UndocumentedProperties" value with the "," argument. Each item is lowercased and stripped
      /// of whitespace first, so it has the same form as the key TrySetValue looks up; a null or
      /// empty value adds nothing. List.Contains compares ordinally and case-sensitively, which is
      /// why both sides are brought to lowercase. An item that repeats a default entry is simply
      /// appended and does not change lookups.
      /// </summary>
      private List<string> ProviderUndocumentedPropertyList {
        get {
          if (_providerUndocumentedPropertyList == null) { 
            _providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();

            string undocumentedPropertiesString = App.Items.ProviderSettings.p.U("UndocumentedProperties");
            if (!string.IsNullOrEmpty(undocumentedPropertiesString)) {
              foreach (string prop in App.Items.AttributeHelper.A(undocumentedPropertiesString, true, ",")) {
                string propString = System.Text.RegularExpressions.Regex.Replace(prop.ToLower(), @"\s+", string.Empty);
                _providerUndocumentedPropertyList.Add(propString);
              }
            }
          }
          return _providerUndocumentedPropertyList;
        }
      }

      /// <summary>
      /// Returns a new list on every call, so the entries ProviderUndocumentedPropertyList appends
      /// never alter another instance's list. The entries are already lowercase with no spaces, the
      /// form TrySetValue compares against.
      /// </summary>
      private static List<string> GetDefaultUndocumentedPropertyList() {
        var list = new List<string>(new string[] { 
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
          "verbosity"});
        return list;
      }

      /// <summary>
      /// Normalizes the key as TryGetValue does and also lowercases it invariantly, because the
      /// final fallback uses the case-sensitive List.Contains. Named options are assigned through
      /// their property setters, so each write also reaches the base store via SetValue. Bool
      /// options go through Convert.ToBoolean, which accepts "true" or "false" in any case, turns
      /// null into false and throws FormatException on other text such as "yes" or "1"; string
      /// options take Convert.ToString of whatever was passed.
      /// </summary>
      private bool TrySetValue(string key, object value) {
        key = System.Text.RegularExpressions.Regex.Replace(key, @"\s+", string.Empty).ToLowerInvariant();

        // Every comparison sees the space-free key, so the literals in this chain must contain no
        // spaces.
        if (0 == _comparer.Compare(key, "autocache")) { 
          // With key "Auto Cache" and value "True", the key becomes "autocache", this branch runs,
          // AutoCache becomes true, and the store gets "Auto Cache" = "True".
          AutoCache = Convert.ToBoolean(value);
          return true; 
        } else if (0 == _comparer.Compare(key, "cacheconnection")) { 
          CacheConnection = Convert.ToString(value);
          return true; 
        } else if (0 == _comparer.Compare(key, "cachelocation")) { 
          CacheLocation = Convert.ToString(value);
          return true; 
        } else if (0 == _comparer.Compare(key, "cachemetadata")) { 
          CacheMetadata = Convert.ToBoolean(value);
          return true; 
        } else if (0 == _comparer.Compare(key, "cacheprovider")) { 
          CacheProvider = Convert.ToString(value);
          return true; 
        } else if (0 == _comparer.Compare(key, "clientid")) { 
          ClientID = Convert.ToString(value);
          return true; 
        } else if (0 == _comparer.Compare(key, "companyid")) { 
          CompanyID = Convert.ToString(value);
          return true; 
        } else if (0 == _comparer.Compare(key, "firewallpassword")) { 
          FirewallPassword = Convert.ToString(value);
          return true; 
        } else if (0 == _comparer.Compare(key, "firewallport")) { 
          FirewallPort = Convert.ToString(value);
          return true; 
        } else if (0 == _comparer.Compare(key, "firewallserver")) { 
          FirewallServer = Convert.ToString(value);
          return true; 
        } else if (0 == _comparer.Compare(key, "firewalltype")) { 
          FirewallType = Convert.ToString(value);
          return true; 
        } else if (0 == _comparer.Compare(key, "firewalluser")) { 
          FirewallUser = Convert.ToString(value);
          return true; 
        } else if (0 == _comparer.Compare(key, "location")) { 
          Location = Convert.ToString(value);
          return true; 
        } else if (0 == _comparer.Compare(key, "locationid")) { 
          LocationID = Convert.ToString(value);
          return true; 
        } else if (0 == _comparer.Compare(key, "logfile")) { 
          Logfile = Convert.ToString(value);
          return true; 
        } else if (0 == _comparer.Compare(key, "maxlogfilesize")) { 
          MaxLogFileSize = Convert.ToString(value);
          return true; 
        } else if (0 == _comparer.Compare(key, "offline")) { 
          Offline = Convert.ToBoolean(value);
          return true; 
        } else if (0 == _comparer.Compare(key, "other")) { 
          Other = Convert.ToString(value);
          return true; 
        } else if (0 == _comparer.Compare(key, "password")) { 
          Password = Convert.ToString(value);
          return true; 
        } else if (0 == _comparer.Compare(key, "proxyauthscheme")) { 
          ProxyAuthScheme = Convert.ToString(value);
          return true; 
        } else if (0 == _comparer.Compare(key, "proxyautodetect")) { 
          ProxyAutoDetect = Convert.ToBoolean(value);
          return true; 
        } else if (0 == _comparer.Compare(key, "proxypassword")) { 
          ProxyPassword = Convert.ToString(value);
          return true; 
        } else if (0 == _comparer.Compare(key, "proxyport")) { 
          ProxyPort = Convert.ToString(value);
          return true; 
        } else if (0 == _comparer.Compare(key, "proxyserver")) { 
          ProxyServer = Convert.ToString(value);
          return true; 
        } else if (0 == _comparer.Compare(key, "proxyssltype")) { 
          ProxySSLType = Convert.ToString(value);
          return true; 
        } else if (0 == _comparer.Compare(key, "proxyuser")) { 
          ProxyUser = Convert.ToString(value);
          return true; 
        } else if (0 == _comparer.Compare(key, "querycache")) { 
          QueryCache = Convert.ToString(value);
          return true; 
        } else if (0 == _comparer.Compare(key, "readonly")) { 
          Readonly = Convert.ToBoolean(value);
          return true; 
        } else if (0 == _comparer.Compare(key, "senderid")) { 
          SenderID = Convert.ToString(value);
          return true; 
        } else if (0 == _comparer.Compare(key, "senderpassword")) { 
          SenderPassword = Convert.ToString(value);
          return true; 
        } else if (0 == _comparer.Compare(key, "sslservercert")) { 
          SSLServerCert = Convert.ToString(value);
          return true; 
        } else if (0 == _comparer.Compare(key, "tables")) { 
          Tables = Convert.ToString(value);
          return true; 
        } else if (0 == _comparer.Compare(key, "timeout")) { 
          Timeout = Convert.ToString(value);
          return true; 
        } else if (0 == _comparer.Compare(key, "user")) { 
          User = Convert.ToString(value);
          return true; 
        } else if (0 == _comparer.Compare(key, "verbosity")) { 
          Verbosity = Convert.ToString(value);
          return true; 
        } else if (ProviderUndocumentedPropertyList.Contains(key)) {
          // The same hidden option given twice, in one connection string or across two writes,
          // keeps the later value. These values are kept only in
          // this dictionary and are not written to the base store, so they do not appear in
          // ConnectionString.
          UndocumentedProperties[key] = Convert.ToString(value);
          return true;
        } else { 
          // Unknown keys return false, which the indexer setter turns into an ArgumentException,
          // so assigning a ConnectionString that contains such a key throws.
          return false; 
        }
      }
  }
}
