/*
 * Lets Apache Hive connection settings be read and written either as typed properties or as a
 * connection string. A PropertyManager holds the typed values, and the DbConnectionStringBuilder
 * base holds their text under display names such as "Async Query Timeout". Each typed setter
 * writes the manager first and then the base through SetValue. The indexer, TryGetValue and
 * TrySetValue strip whitespace and lower-case a key, try the manager, and then fall back to a
 * fixed list of hidden keys and to "_persist_" keys, which live only in UndocumentedProperties. A
 * non-empty ConnectionString replaces the manager with one for the platform named by an
 * "EvdeFenApp" entry, and reading ConnectionString rebuilds the text from the manager's values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.Common;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using System.Globalization;
using fi240Q;

using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;

namespace ZenraRa {
  /// <summary>
  /// DefaultProperty makes AuthScheme the property a designer selects first. The TypeConverter
  /// attribute makes designers ask ApacheHiveConnectionStringBuilderPropertySorter both for
  /// conversions and for the property list they show.
  /// </summary>
  [DefaultProperty("AuthScheme")]
  [TypeConverter(typeof(ApacheHiveConnectionStringBuilderPropertySorter))]
  public class ApacheHiveConnectionStringBuilder : DbConnectionStringBuilder {
    /// <summary>
    /// Holds every typed setting. It stays null until PropertyManagerInternal first reads it or
    /// until a non-empty ConnectionString is assigned. That assignment swaps in a new instance, and
    /// the values held by the old one are dropped with it.
    /// </summary>
    private PropertyManager _platPropertyManager;

    /// <summary>
    /// Delegates with an empty string, so the ConnectionString setter takes its early branch and no
    /// manager exists until a property or key is first touched.
    /// </summary>
    public ApacheHiveConnectionStringBuilder() : this("") {
    }

    /// <summary>
    /// A null or empty string only reaches the base. Any other string runs the full setter:
    /// platform detection, a new manager, and the rewritten copy handed to the base.
    /// </summary>
    public ApacheHiveConnectionStringBuilder(string connString) {
      ConnectionString = connString;
    }

    /// <summary>
    /// Browsable(false) keeps this out of a property grid. A manager created here gets no platform
    /// (null); only the ConnectionString setter creates one for a named platform.
    /// </summary>
    [Browsable(false)]
    internal PropertyManager PropertyManagerInternal {
      get {
        if (_platPropertyManager == null) {
          _platPropertyManager = PropertyManager.Create(null);
        }

        return _platPropertyManager;
      }
    }
    /// <summary>
    /// Declared without override or new, so it hides the base member. Code holding this object as a
    /// DbConnectionStringBuilder reads and writes the base version and bypasses both accessors
    /// below.
    /// </summary>
    public string ConnectionString {
      get {
        // The text is rebuilt on every read and is not cached, so it always reflects the current
        // manager values.
        ConnectionStringWriter lst = new ConnectionStringWriter();

        // Walks the manager's settable keywords, not the base's own keys. The output follows the
        // order of Keys, and an entry held only by the base is not written.
        foreach (string key in Keys) {
          string lowerKey = key.ToLowerInvariant();
          object value;
          // ShouldSerialize asks the base whether it holds the key, so only settings that were
          // actually set appear. The value is then read through this class's indexer, which goes
          // through TryGetValue and yields the manager's typed value rather than the base's text.
          if (ShouldSerialize(lowerKey) && TryGetValue(lowerKey, out value)) {
            // Formats with the invariant culture, so an int 300 or a bool true is written as "300"
            // or "True" whatever the thread culture. A null value is passed on as null. The
            // indexer is read twice here, and each read normalises the key again.
            lst.WM(lowerKey, this[lowerKey] == null ? null : Convert.ToString(this[lowerKey], CultureInfo.InvariantCulture));
          }
        }

        // Hidden keys follow in the order of the fixed list, and only those that hold a stored
        // value. Keys with the "_persist_" prefix are kept in UndocumentedProperties but are never
        // written here.
        foreach (string property in ProviderUndocumentedPropertyList) {
          string lowerkey = property.ToLowerInvariant();
          if (UndocumentedProperties.ContainsKey(lowerkey)) {
            lst.WM(lowerkey, UndocumentedProperties[lowerkey]);
          }
        }

        // The caller gets the writer's text. Within each group, the order of pairs comes from Keys
        // or from the hidden-key list, not from the order in which values were set.
        return lst.D();
      }
      set {
        // For null or empty input, the base gets the value directly and the current manager keeps
        // its values.
        if (String.IsNullOrEmpty(value)){
          base.ConnectionString = value; 
          return;
        } 
        // The manager is replaced before parsing, so a typed value set earlier is lost even when
        // the new string does not name its key. GetPlatform searches the raw text, not the parsed
        // pairs.
        _platPropertyManager = PropertyManager.Create(GetPlatform(value));

        // Each parsed pair is written back through ConnectionStringWriter, so the string handed to the base is ConnectionStringWriter's
        // form of the input, not the raw text.
        ConnectionStringReader parser = new ConnectionStringReader(value);
        // The reader yields pairs until it returns null. Each pair's t and W members go to the
        // writer in input order.
        ConnectionStringWriter lst = new ConnectionStringWriter();
        ConnectionStringPair pair;
        while ((pair = parser.e()) != null) {
          lst.WM(pair.t, pair.W);
        }

        // This setter gives the text only to the base and never writes the new manager itself.
        base.ConnectionString = lst.D();
      }
    }

    #region _Async Query Timeout_


    /// <summary>
    /// Pattern for every typed property below. The getter returns a manager field (here K). The
    /// setter stores the value in the manager and then calls SetValue, which writes text to the
    /// base under the display name. The base key is "Async Query Timeout" and the normalised key is
    /// "asyncquerytimeout". DefaultValue(300) only informs designers; the getter returns whatever
    /// the manager holds.
    /// </summary>
    [DisplayName("Async Query Timeout")]
    [Description("The timeout for asynchronous requests issued by the provider to download large result sets.")]
    [DefaultValue(300)]
    [RefreshProperties(RefreshProperties.All)]
    [Category("")]
    public int AsyncQueryTimeout {
      get {
        return PropertyManagerInternal.K;
      }
      set {
        // Runs before SetValue, so if this assignment throws, the base keeps its earlier text and
        // the user-input record is not touched.
        PropertyManagerInternal.K = value;
        // SetValue formats the int with Convert.ToString under the current culture. The
        // ConnectionString getter uses the invariant culture instead; for 300 both give "300".
        SetValue("Async Query Timeout", value);
      }
    }
    #endregion
    #region _Auth Scheme_


    /// <summary>
    /// The five CandidateValue entries and the converter are metadata for designers. Nothing in
    /// this setter compares the value with them, so any string reaches manager field l.
    /// RefreshProperties.All asks a property grid to re-read every property after this one changes.
    /// </summary>
    [DisplayName("Auth Scheme")]
    [Description("The authentication scheme used. Accepted entries are Plain, LDAP, NoSasl, and Kerberos.")]
    [TypeConverter(typeof(ApacheHiveConnectionStringBuilderConverter))]
    [DefaultValue("Anonymous")]
    [CandidateValue("Anonymous,Plain,LDAP,NoSasl,Kerberos")]
    [Category("Authentication")]
    [RefreshProperties(RefreshProperties.All)]
    public string AuthScheme {
      get {
        return PropertyManagerInternal.l;
      }
      set {
        PropertyManagerInternal.l = value;
        SetValue("Auth Scheme", value);
      }
    }
    #endregion
    #region _Auto Cache_


    /// <summary>
    /// A bool. SetValue writes "True" or "False" to the base under "Auto Cache", and the getter
    /// returns the boxed bool from manager field C.
    /// </summary>
    [DisplayName("Auto Cache")]
    [Description("Specifies whether the content of tables targeted by SELECT queries is automatically cached to the specified cache database.")]
    [DefaultValue(false)]
    [Category("Caching")]
    [RefreshProperties(RefreshProperties.All)]
    public bool AutoCache {
      get {
        return PropertyManagerInternal.C;
      }
      set {
        PropertyManagerInternal.C = value;
        SetValue("Auto Cache", value);
      }
    }
    #endregion
    #region _Batch Size_

    /// <summary>
    /// There is no range check in this setter: 0, negatives and int.MaxValue all go to manager
    /// field qh as given.
    /// </summary>
    [DisplayName("Batch Size")]
    [Description("Specifies the maximum number of rows included in each batch operation. Set to 0 to submit the entire batch as a single request.")]
    [DefaultValue(0)]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public int BatchSize {
      get {
        return PropertyManagerInternal.qh;
      }
      set {
        PropertyManagerInternal.qh = value;
        SetValue("Batch Size", value);
      }
    }
    #endregion
    #region _Browsable Schemas_

    /// <summary>
    /// A comma-separated list such as "SchemaA,SchemaB" is stored as one string. Nothing in this
    /// class splits or trims it, and its key normalises to "browsableschemas".
    /// </summary>
    [DisplayName("Browsable Schemas")]
    [Description("Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .")]
    [DefaultValue("")]
    [Category("Schema")]
    [RefreshProperties(RefreshProperties.All)]
    public string BrowsableSchemas {
      get {
        return PropertyManagerInternal.e;
      }
      set {
        PropertyManagerInternal.e = value;
        SetValue("Browsable Schemas", value);
      }
    }
    #endregion
    #region _Cache Connection_

    /// <summary>
    /// The value is itself a connection string. SetValue stores it as a single base value, and the
    /// ConnectionString getter reads it back from manager field R when rebuilding the text.
    /// </summary>
    [DisplayName("Cache Connection")]
    [Description("The connection string for the specified cache database.")]
    [DefaultValue("")]
    [Category("Caching")]
    [RefreshProperties(RefreshProperties.All)]
    public string CacheConnection {
      get {
        return PropertyManagerInternal.R;
      }
      set {
        PropertyManagerInternal.R = value;
        SetValue("Cache Connection", value);
      }
    }
    #endregion
    #region _Cache Driver_


    /// <summary>
    /// Through the indexer, "Cache Driver", "CacheDriver" and "cache driver" all normalise to
    /// "cachedriver" before the manager sees them.
    /// </summary>
    [DisplayName("Cache Driver")]
    [Description("The driver class of a JDBC driver. The specified driver is used to connect to the target database for all caching operations.")]
    [DefaultValue("")]
    [Category("Caching")]
    [RefreshProperties(RefreshProperties.All)]
    public string CacheDriver {
      get {
        return PropertyManagerInternal.j;
      }
      set {
        PropertyManagerInternal.j = value;
        SetValue("Cache Driver", value);
      }
    }
    #endregion
    #region _Cache Location_


    /// <summary>
    /// The Editor attribute gives a property grid a FolderSelector dialog. The default text keeps
    /// %APPDATA% unexpanded, and nothing in this class expands environment variables.
    /// </summary>
    [DisplayName("Cache Location")]
    [Description("Specifies the path to the cache when caching to a file.")]
    [DefaultValue("%APPDATA%\\EvdeFen\\ApacheHive Data Provider")]
    [Editor(typeof(FolderSelector), typeof(UITypeEditor))]
    [Category("Caching")]
    [RefreshProperties(RefreshProperties.All)]
    public string CacheLocation {
      get {
        return PropertyManagerInternal.u;
      }
      set {
        PropertyManagerInternal.u = value;
        SetValue("Cache Location", value);
      }
    }
    #endregion
    #region _Cache Metadata_

    /// <summary>
    /// Backed by manager field qj. As with every property here, a read before any set returns the
    /// manager's initial value, not the DefaultValue attribute.
    /// </summary>
    [DisplayName("Cache Metadata")]
    [Description("Determines whether the provider caches table metadata to a file-based cache database.")]
    [DefaultValue(false)]
    [Category("Caching")]
    [RefreshProperties(RefreshProperties.All)]
    public bool CacheMetadata {
      get {
        return PropertyManagerInternal.qj;
      }
      set {
        PropertyManagerInternal.qj = value;
        SetValue("Cache Metadata", value);
      }
    }
    #endregion
    #region _Cache Provider_


    /// <summary>
    /// Kept apart from CacheConnection and CacheDriver: each has its own manager field, and setting
    /// one leaves the others untouched in this class.
    /// </summary>
    [DisplayName("Cache Provider")]
    [Description("The namespace of an ADO.NET provider. The specified provider is used as the target database for all caching operations.")]
    [DefaultValue("")]
    [Category("Caching")]
    [RefreshProperties(RefreshProperties.All)]
    public string CacheProvider {
      get {
        return PropertyManagerInternal.i;
      }
      set {
        PropertyManagerInternal.i = value;
        SetValue("Cache Provider", value);
      }
    }
    #endregion
    #region _Cache Tolerance_

    /// <summary>
    /// A plain int count with no unit. For 600, the base gets "600" and the getter returns the int
    /// from manager field qm.
    /// </summary>
    [DisplayName("Cache Tolerance")]
    [Description("The tolerance, in seconds, for stale data in the specified cache database.")]
    [DefaultValue(600)]
    [Category("Caching")]
    [RefreshProperties(RefreshProperties.All)]
    public int CacheTolerance {
      get {
        return PropertyManagerInternal.qm;
      }
      set {
        PropertyManagerInternal.qm = value;
        SetValue("Cache Tolerance", value);
      }
    }
    #endregion
    #region _Database_

    /// <summary>
    /// Category only groups this in a designer. The key "Database" normalises to "database" with no
    /// whitespace to strip.
    /// </summary>
    [DisplayName("Database")]
    [Description("The name of the Hive database to use by default.")]
    [DefaultValue("")]
    [Category("Authentication")]
    [RefreshProperties(RefreshProperties.All)]
    public string Database {
      get {
        return PropertyManagerInternal.D;
      }
      set {
        PropertyManagerInternal.D = value;
        SetValue("Database", value);
      }
    }
    #endregion
    #region _Default Domain_

    /// <summary>
    /// Stored as "Default Domain" in the base and as "defaultdomain" in the user-input record. Both
    /// forms come from SetValue, which strips whitespace and lower-cases.
    /// </summary>
    [DisplayName("Default Domain")]
    [Description("This property is used for the Oracle Database Gateway for ODBC.")]
    [DefaultValue("")]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public string DefaultDomain {
      get {
        return PropertyManagerInternal.G;
      }
      set {
        PropertyManagerInternal.G = value;
        SetValue("Default Domain", value);
      }
    }
    #endregion
    #region _Enable Foreign Key Detection_

    /// <summary>
    /// The \s+ regex turns "Enable Foreign Key Detection" into "enableforeignkeydetection", the
    /// form that TryGetValue and TrySetValue pass to the manager.
    /// </summary>
    [DisplayName("Enable Foreign Key Detection")]
    [Description("Whether to detect the foreign keys in ODBC.")]
    [DefaultValue(false)]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public bool EnableForeignKeyDetection {
      get {
        return PropertyManagerInternal.N;
      }
      set {
        PropertyManagerInternal.N = value;
        SetValue("Enable Foreign Key Detection", value);
      }
    }
    #endregion
    #region _Enable XSRF_

    /// <summary>
    /// "Enable XSRF", "EnableXSRF" and "enable xsrf" all reach the same key, "enablexsrf", through
    /// the indexer.
    /// </summary>
    [DisplayName("Enable XSRF")]
    [Description("This option specifies whether to add the X-XSRF-Header filter to HiveServer2 HTTP mode.")]
    [DefaultValue(false)]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public bool EnableXSRF {
      get {
        return PropertyManagerInternal.P;
      }
      set {
        PropertyManagerInternal.P = value;
        SetValue("Enable XSRF", value);
      }
    }
    #endregion
    #region _Failover Hosts_

    /// <summary>
    /// The whole host list is one string in manager field s. Nothing in this class parses host or
    /// port parts out of it.
    /// </summary>
    [DisplayName("Failover Hosts")]
    [Description("This property allows you to specify a list of failover hosts in addition to the one configured in Server and Port .")]
    [DefaultValue("")]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public string FailoverHosts {
      get {
        return PropertyManagerInternal.s;
      }
      set {
        PropertyManagerInternal.s = value;
        SetValue("Failover Hosts", value);
      }
    }
    #endregion
    #region _Firewall Password_

    /// <summary>
    /// PasswordPropertyText only masks the value in a property grid. SetValue still writes the text
    /// to the base, and the ConnectionString getter includes it like any other set key.
    /// </summary>
    [DisplayName("Firewall Password")]
    [Description("Specifies the password of the user account authenticating to a proxy-based firewall.")]
    [DefaultValue("")]
    [PasswordPropertyText(true)]
    [Category("Firewall")]
    [RefreshProperties(RefreshProperties.All)]
    public string FirewallPassword {
      get {
        return PropertyManagerInternal.qn;
      }
      set {
        PropertyManagerInternal.qn = value;
        SetValue("Firewall Password", value);
      }
    }
    #endregion
    #region _Firewall Port_


    /// <summary>
    /// An int, whereas Port and SSHPort are strings. The value passes through Convert.ToString
    /// before reaching the base.
    /// </summary>
    [DisplayName("Firewall Port")]
    [Description("Specifies the TCP port to be used for a proxy-based firewall.")]
    [DefaultValue(0)]
    [Category("Firewall")]
    [RefreshProperties(RefreshProperties.All)]
    public int FirewallPort {
      get {
        return PropertyManagerInternal.U;
      }
      set {
        PropertyManagerInternal.U = value;
        SetValue("Firewall Port", value);
      }
    }
    #endregion
    #region _Firewall Server_

    /// <summary>
    /// One of five Firewall-category settings. Each is stored on its own, and this class does not
    /// require them to be set together.
    /// </summary>
    [DisplayName("Firewall Server")]
    [Description("Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources.")]
    [DefaultValue("")]
    [Category("Firewall")]
    [RefreshProperties(RefreshProperties.All)]
    public string FirewallServer {
      get {
        return PropertyManagerInternal.qs;
      }
      set {
        PropertyManagerInternal.qs = value;
        SetValue("Firewall Server", value);
      }
    }
    #endregion
    #region _Firewall Type_


    /// <summary>
    /// The four candidates are designer metadata only. Case is not checked here, so "socks5"
    /// reaches manager field a exactly as typed.
    /// </summary>
    [DisplayName("Firewall Type")]
    [Description("Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall.")]
    [TypeConverter(typeof(ApacheHiveConnectionStringBuilderConverter))]
    [DefaultValue("NONE")]
    [CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
    [Category("Firewall")]
    [RefreshProperties(RefreshProperties.All)]
    public string FirewallType {
      get {
        return PropertyManagerInternal.a;
      }
      set {
        PropertyManagerInternal.a = value;
        SetValue("Firewall Type", value);
      }
    }
    #endregion
    #region _Firewall User_

    /// <summary>
    /// Through the indexer, TrySetValue strips the space from "Firewall User" before asking the
    /// manager. This typed setter skips that path and writes field x directly.
    /// </summary>
    [DisplayName("Firewall User")]
    [Description("Identifies the user ID of the account authenticating to a proxy-based firewall.")]
    [DefaultValue("")]
    [Category("Firewall")]
    [RefreshProperties(RefreshProperties.All)]
    public string FirewallUser {
      get {
        return PropertyManagerInternal.x;
      }
      set {
        PropertyManagerInternal.x = value;
        SetValue("Firewall User", value);
      }
    }
    #endregion
    #region _HTTP Path_

    /// <summary>
    /// The designer default "cliservice" has no leading slash. The value is stored unchanged, so
    /// any slash a caller adds stays in the text.
    /// </summary>
    [DisplayName("HTTP Path")]
    [Description("The path component of the URL endpoint when using HTTP TransportMode.")]
    [DefaultValue("cliservice")]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public string HTTPPath {
      get {
        return PropertyManagerInternal.n;
      }
      set {
        PropertyManagerInternal.n = value;
        SetValue("HTTP Path", value);
      }
    }
    #endregion
    #region _Impersonation Proxy User_


    /// <summary>
    /// SetValue hands UserInputProperties the normalised key "impersonationproxyuser" together with
    /// the value as passed.
    /// </summary>
    [DisplayName("Impersonation Proxy User")]
    [Description("The proxy user of the Hive user impersonation.")]
    [DefaultValue("")]
    [Category("Authentication")]
    [RefreshProperties(RefreshProperties.All)]
    public string ImpersonationProxyUser {
      get {
        return PropertyManagerInternal.B;
      }
      set {
        PropertyManagerInternal.B = value;
        SetValue("Impersonation Proxy User", value);
      }
    }
    #endregion
    #region _Include Dual Table_

    /// <summary>
    /// Read through the indexer, this returns the boxed bool from manager field L, not the "True"
    /// or "False" text the base holds.
    /// </summary>
    [DisplayName("Include Dual Table")]
    [Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
    [DefaultValue(false)]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public bool IncludeDualTable {
      get {
        return PropertyManagerInternal.L;
      }
      set {
        PropertyManagerInternal.L = value;
        SetValue("Include Dual Table", value);
      }
    }
    #endregion
    #region _JGSS Principal As DB User_

    /// <summary>
    /// DefaultValue is true here. The setter does not consult UseJGSS, although the description
    /// ties the two together.
    /// </summary>
    [DisplayName("JGSS Principal As DB User")]
    [Description("Whether to use the Kerberos principal as the database username. Only applies when UseJGSS is enabled.")]
    [DefaultValue(true)]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public bool JGSSPrincipalAsDBUser {
      get {
        return PropertyManagerInternal.qu;
      }
      set {
        PropertyManagerInternal.qu = value;
        SetValue("JGSS Principal As DB User", value);
      }
    }
    #endregion
    #region _Kerberos KDC_

    /// <summary>
    /// Starts the Kerberos category. Each of its string settings maps to a separate manager field,
    /// here h.
    /// </summary>
    [DisplayName("Kerberos KDC")]
    [Description("The Kerberos Key Distribution Center (KDC) service used to authenticate the user.")]
    [DefaultValue("")]
    [Category("Kerberos")]
    [RefreshProperties(RefreshProperties.All)]
    public string KerberosKDC {
      get {
        return PropertyManagerInternal.h;
      }
      set {
        PropertyManagerInternal.h = value;
        SetValue("Kerberos KDC", value);
      }
    }
    #endregion
    #region _Kerberos Keytab File_

    /// <summary>
    /// A file path kept as text in manager field m. No Editor is attached, unlike Logfile, so a
    /// designer shows a plain text entry.
    /// </summary>
    [DisplayName("Kerberos Keytab File")]
    [Description("The Keytab file containing your pairs of Kerberos principals and encrypted keys.")]
    [DefaultValue("")]
    [Category("Kerberos")]
    [RefreshProperties(RefreshProperties.All)]
    public string KerberosKeytabFile {
      get {
        return PropertyManagerInternal.m;
      }
      set {
        PropertyManagerInternal.m = value;
        SetValue("Kerberos Keytab File", value);
      }
    }
    #endregion
    #region _Kerberos Realm_

    /// <summary>
    /// Manager field Q is separate from KerberosServiceRealm's field V, so the client and service
    /// realms are set independently.
    /// </summary>
    [DisplayName("Kerberos Realm")]
    [Description("The Kerberos Realm used to authenticate the user.")]
    [DefaultValue("")]
    [Category("Kerberos")]
    [RefreshProperties(RefreshProperties.All)]
    public string KerberosRealm {
      get {
        return PropertyManagerInternal.Q;
      }
      set {
        PropertyManagerInternal.Q = value;
        SetValue("Kerberos Realm", value);
      }
    }
    #endregion
    #region _Kerberos Service KDC_


    /// <summary>
    /// Stored in manager field qx, independent of KerberosKDC's field h.
    /// </summary>
    [DisplayName("Kerberos Service KDC")]
    [Description("The Kerberos KDC of the service.")]
    [DefaultValue("")]
    [Category("Kerberos")]
    [RefreshProperties(RefreshProperties.All)]
    public string KerberosServiceKDC {
      get {
        return PropertyManagerInternal.qx;
      }
      set {
        PropertyManagerInternal.qx = value;
        SetValue("Kerberos Service KDC", value);
      }
    }
    #endregion
    #region _Kerberos Service Realm_


    /// <summary>
    /// Normalises to "kerberosservicerealm". Through the indexer, the manager decides whether it
    /// accepts that key.
    /// </summary>
    [DisplayName("Kerberos Service Realm")]
    [Description("The Kerberos realm of the service.")]
    [DefaultValue("")]
    [Category("Kerberos")]
    [RefreshProperties(RefreshProperties.All)]
    public string KerberosServiceRealm {
      get {
        return PropertyManagerInternal.V;
      }
      set {
        PropertyManagerInternal.V = value;
        SetValue("Kerberos Service Realm", value);
      }
    }
    #endregion
    #region _Kerberos SPN_

    /// <summary>
    /// The SPN text goes to manager field qz unchanged. Nothing in this class checks its format.
    /// </summary>
    [DisplayName("Kerberos SPN")]
    [Description("The service principal name (SPN) for the Kerberos Domain Controller.")]
    [DefaultValue("")]
    [Category("Kerberos")]
    [RefreshProperties(RefreshProperties.All)]
    public string KerberosSPN {
      get {
        return PropertyManagerInternal.qz;
      }
      set {
        PropertyManagerInternal.qz = value;
        SetValue("Kerberos SPN", value);
      }
    }
    #endregion
    #region _Kerberos Ticket Cache_


    /// <summary>
    /// A path to a credential cache file, kept as text in manager field Y.
    /// </summary>
    [DisplayName("Kerberos Ticket Cache")]
    [Description("The full file path to an MIT Kerberos credential cache file.")]
    [DefaultValue("")]
    [Category("Kerberos")]
    [RefreshProperties(RefreshProperties.All)]
    public string KerberosTicketCache {
      get {
        return PropertyManagerInternal.Y;
      }
      set {
        PropertyManagerInternal.Y = value;
        SetValue("Kerberos Ticket Cache", value);
      }
    }
    #endregion
    #region _Kerberos User_


    /// <summary>
    /// The description gives the format host/user@realm. This setter does not check it, and the
    /// value goes to manager field w as passed.
    /// </summary>
    [DisplayName("Kerberos User")]
    [Description("The principal name for the Kerberos Domain Controller. Used in the format host/user@realm.")]
    [DefaultValue("")]
    [Category("Kerberos")]
    [RefreshProperties(RefreshProperties.All)]
    public string KerberosUser {
      get {
        return PropertyManagerInternal.w;
      }
      set {
        PropertyManagerInternal.w = value;
        SetValue("Kerberos User", value);
      }
    }
    #endregion
    #region _Limit Key Size_

    /// <summary>
    /// An int with designer default 255. Convert.ToString(255) gives "255" in the base, and the
    /// getter returns the int from manager field M.
    /// </summary>
    [DisplayName("Limit Key Size")]
    [Description("The maximum length of a primary key column.")]
    [DefaultValue(255)]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public int LimitKeySize {
      get {
        return PropertyManagerInternal.M;
      }
      set {
        PropertyManagerInternal.M = value;
        SetValue("Limit Key Size", value);
      }
    }
    #endregion
    #region _Location_


    /// <summary>
    /// Uses the same FolderSelector editor as CacheLocation. The attribute's default path ends in
    /// the Schema folder and is written with escaped backslashes.
    /// </summary>
    [DisplayName("Location")]
    [Description("Specifies the location of a directory containing schema files that define tables, views, and stored procedures. Depending on your service's requirements, this may be expressed as either an absolute path or a relative path.")]
    [DefaultValue("%APPDATA%\\EvdeFen\\ApacheHive Data Provider\\Schema")]
    [Editor(typeof(FolderSelector), typeof(UITypeEditor))]
    [Category("Schema")]
    [RefreshProperties(RefreshProperties.All)]
    public string Location {
      get {
        return PropertyManagerInternal.T;
      }
      set {
        PropertyManagerInternal.T = value;
        SetValue("Location", value);
      }
    }
    #endregion
    #region _Logfile_


    /// <summary>
    /// The FileSelector editor lets a designer pick a file rather than a folder. The chosen path is
    /// stored as given in manager field o.
    /// </summary>
    [DisplayName("Logfile")]
    [Description("Specifes the file path to the log file where the provider records its activities, such as authentication, query execution, and connection details.")]
    [DefaultValue("")]
    [Editor(typeof(FileSelector), typeof(UITypeEditor))]
    [Category("Logging")]
    [RefreshProperties(RefreshProperties.All)]
    public string Logfile {
      get {
        return PropertyManagerInternal.o;
      }
      set {
        PropertyManagerInternal.o = value;
        SetValue("Logfile", value);
      }
    }
    #endregion
    #region _Log Modules_

    /// <summary>
    /// The module list is one string in manager field z. Nothing in this class splits it at its
    /// semicolons.
    /// </summary>
    [DisplayName("Log Modules")]
    [Description("Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged.")]
    [DefaultValue("")]
    [Category("Logging")]
    [RefreshProperties(RefreshProperties.All)]
    public string LogModules {
      get {
        return PropertyManagerInternal.z;
      }
      set {
        PropertyManagerInternal.z = value;
        SetValue("Log Modules", value);
      }
    }
    #endregion
    #region _Map Bigint To Varchar_

    /// <summary>
    /// A bool in manager field rf, independent of MapToInt's field A. The two can be set in any
    /// combination here.
    /// </summary>
    [DisplayName("Map Bigint To Varchar")]
    [Description("This property controls whether or not the bigint type maps to SQL_VARCHAR instead of SQL_BIGINT. This property is false by default.")]
    [DefaultValue(false)]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public bool MapBigintToVarchar {
      get {
        return PropertyManagerInternal.rf;
      }
      set {
        PropertyManagerInternal.rf = value;
        SetValue("Map Bigint To Varchar", value);
      }
    }
    #endregion
    #region _Map To Int_

    /// <summary>
    /// Normalises to "maptoint". As a bool it is written to the base as "True" or "False".
    /// </summary>
    [DisplayName("Map To Int")]
    [Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. This property is false by default.")]
    [DefaultValue(false)]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public bool MapToInt {
      get {
        return PropertyManagerInternal.A;
      }
      set {
        PropertyManagerInternal.A = value;
        SetValue("Map To Int", value);
      }
    }
    #endregion
    #region _Map To Long Varchar_

    /// <summary>
    /// Typed as string with DefaultValue("-1"), so the designer default is text. No numeric parse
    /// happens here, and any string reaches manager field el.
    /// </summary>
    [DisplayName("Map To Long Varchar")]
    [Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
    [DefaultValue("-1")]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public string MapToLongVarchar {
      get {
        return PropertyManagerInternal.el;
      }
      set {
        PropertyManagerInternal.el = value;
        SetValue("Map To Long Varchar", value);
      }
    }
    #endregion
    #region _Map To WVarchar_

    /// <summary>
    /// DefaultValue is true, unlike the other Map settings.
    /// </summary>
    [DisplayName("Map To WVarchar")]
    [Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. This property is set by default.")]
    [DefaultValue(true)]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public bool MapToWVarchar {
      get {
        return PropertyManagerInternal.rq;
      }
      set {
        PropertyManagerInternal.rq = value;
        SetValue("Map To WVarchar", value);
      }
    }
    #endregion
    #region _Maximum Column Size_

    /// <summary>
    /// An int with designer default 16000. No bound is applied here, and the value goes to manager
    /// field rs as given.
    /// </summary>
    [DisplayName("Maximum Column Size")]
    [Description("The maximum column size.")]
    [DefaultValue(16000)]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public int MaximumColumnSize {
      get {
        return PropertyManagerInternal.rs;
      }
      set {
        PropertyManagerInternal.rs = value;
        SetValue("Maximum Column Size", value);
      }
    }
    #endregion
    #region _Max Log File Count_

    /// <summary>
    /// Designer default -1. The int is formatted by Convert.ToString under the current culture on
    /// its way to the base.
    /// </summary>
    [DisplayName("Max Log File Count")]
    [Description("Specifies the maximum number of log files the provider retains. When the limit is reached, the oldest log file is deleted to make space for a new one.")]
    [DefaultValue(-1)]
    [Category("Logging")]
    [RefreshProperties(RefreshProperties.All)]
    public int MaxLogFileCount {
      get {
        return PropertyManagerInternal.sk;
      }
      set {
        PropertyManagerInternal.sk = value;
        SetValue("Max Log File Count", value);
      }
    }
    #endregion
    #region _Max Log File Size_

    /// <summary>
    /// A size given as text such as "100MB" or "10 MB". The unit stays in the string; any parsing
    /// is left to the manager field ee.
    /// </summary>
    [DisplayName("Max Log File Size")]
    [Description("Specifies the maximum size of a single log file in bytes. For example, '10 MB'. When the file reaches the limit, the provider creates a new log file with the date and time appended to the name.")]
    [DefaultValue("100MB")]
    [Category("Logging")]
    [RefreshProperties(RefreshProperties.All)]
    public string MaxLogFileSize {
      get {
        return PropertyManagerInternal.ee;
      }
      set {
        PropertyManagerInternal.ee = value;
        SetValue("Max Log File Size", value);
      }
    }
    #endregion
    #region _Max Rows_

    /// <summary>
    /// An int with designer default -1. The setter passes any int, negative ones included, to
    /// manager field sz.
    /// </summary>
    [DisplayName("Max Rows")]
    [Description("Specifies the maximum rows returned for queries without aggregation or GROUP BY.")]
    [DefaultValue(-1)]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public int MaxRows {
      get {
        return PropertyManagerInternal.sz;
      }
      set {
        PropertyManagerInternal.sz = value;
        SetValue("Max Rows", value);
      }
    }
    #endregion
    #region _Offline_


    /// <summary>
    /// A bool in manager field vc. It is independent of AutoCache and the other Caching settings in
    /// this class.
    /// </summary>
    [DisplayName("Offline")]
    [Description("Get the data from the specified cache database instead of live Apache Hive data.")]
    [DefaultValue(false)]
    [Category("Caching")]
    [RefreshProperties(RefreshProperties.All)]
    public bool Offline {
      get {
        return PropertyManagerInternal.vc;
      }
      set {
        PropertyManagerInternal.vc = value;
        SetValue("Offline", value);
      }
    }
    #endregion
    #region _Other_


    /// <summary>
    /// Takes several settings packed into one string, stored as a single entry in manager field eR.
    /// It is separate from UndocumentedProperties, which the indexer fills one key at a time.
    /// </summary>
    [DisplayName("Other")]
    [Description("Specifies additional hidden properties for specific use cases. These are not required for typical provider functionality. Use a semicolon-separated list to define multiple properties.")]
    [DefaultValue("")]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public string Other {
      get {
        return PropertyManagerInternal.eR;
      }
      set {
        PropertyManagerInternal.eR = value;
        SetValue("Other", value);
      }
    }
    #endregion
    #region _Pagesize_

    /// <summary>
    /// The display name has no space. Both "Pagesize" and "Page Size" normalise to "pagesize"
    /// through the indexer.
    /// </summary>
    [DisplayName("Pagesize")]
    [Description("Specifies the maximum number of results to return from Apache Hive, per page. This setting overrides the default page size set by the datasource, which is optimized for most use cases.")]
    [DefaultValue(10000)]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public int Pagesize {
      get {
        return PropertyManagerInternal.vs;
      }
      set {
        PropertyManagerInternal.vs = value;
        SetValue("Pagesize", value);
      }
    }
    #endregion
    #region _Password_

    /// <summary>
    /// The hidden list also holds "pwd", "uid" and "username". Those reach UndocumentedProperties
    /// only when the manager's SetValue refuses them, so whether they affect this value depends on
    /// the manager.
    /// </summary>
    [DisplayName("Password")]
    [Description("The password used to authenticate with Hive.")]
    [DefaultValue("")]
    [PasswordPropertyText(true)]
    [Category("Authentication")]
    [RefreshProperties(RefreshProperties.All)]
    public string Password {
      get {
        return PropertyManagerInternal.ej;
      }
      set {
        PropertyManagerInternal.ej = value;
        SetValue("Password", value);
      }
    }
    #endregion
    #region _Port_

    /// <summary>
    /// Typed as string with designer default "10000", so a non-numeric port is not rejected here.
    /// MyBrowsable is also applied to Server and TransportMode.
    /// </summary>
    [DisplayName("Port")]
    [Description("The port for the connection to the HiveServer2 instance.")]
    [DefaultValue("10000")]
    [Category("Authentication")]
    [RefreshProperties(RefreshProperties.All)]
    [MyBrowsable]
    public string Port {
      get {
        return PropertyManagerInternal.eu;
      }
      set {
        PropertyManagerInternal.eu = value;
        SetValue("Port", value);
      }
    }
    #endregion
    #region _Protocol Version_

    /// <summary>
    /// Eleven candidates, "1" to "11", all held as strings. The setter passes any string to manager
    /// field ei.
    /// </summary>
    [DisplayName("Protocol Version")]
    [Description("The Protocol Version used to authenticate with Hive.")]
    [TypeConverter(typeof(ApacheHiveConnectionStringBuilderConverter))]
    [DefaultValue("1")]
    [CandidateValue("1,2,3,4,5,6,7,8,9,10,11")]
    [Category("Authentication")]
    [RefreshProperties(RefreshProperties.All)]
    public string ProtocolVersion {
      get {
        return PropertyManagerInternal.ei;
      }
      set {
        PropertyManagerInternal.ei = value;
        SetValue("Protocol Version", value);
      }
    }
    #endregion
    #region _Proxy Auth Scheme_

    /// <summary>
    /// Six candidates are listed for designers. The chosen text goes to manager field eD as passed.
    /// </summary>
    [DisplayName("Proxy Auth Scheme")]
    [Description("Specifies the authentication method the provider uses when authenticating to the proxy server specified in the ProxyServer connection property.")]
    [TypeConverter(typeof(ApacheHiveConnectionStringBuilderConverter))]
    [DefaultValue("BASIC")]
    [CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
    [Category("Proxy")]
    [RefreshProperties(RefreshProperties.All)]
    public string ProxyAuthScheme {
      get {
        return PropertyManagerInternal.eD;
      }
      set {
        PropertyManagerInternal.eD = value;
        SetValue("Proxy Auth Scheme", value);
      }
    }
    #endregion
    #region _Proxy Auto Detect_

    /// <summary>
    /// DefaultValue is true. It is stored apart from ProxyServer, and this class does not relate
    /// the two.
    /// </summary>
    [DisplayName("Proxy Auto Detect")]
    [Description("Specifies whether the provider checks your system proxy settings for existing proxy server configurations, rather than using a manually specified proxy server.")]
    [DefaultValue(true)]
    [Category("Proxy")]
    [RefreshProperties(RefreshProperties.All)]
    public bool ProxyAutoDetect {
      get {
        return PropertyManagerInternal.vx;
      }
      set {
        PropertyManagerInternal.vx = value;
        SetValue("Proxy Auto Detect", value);
      }
    }
    #endregion
    #region _Proxy Exceptions_

    /// <summary>
    /// The host list stays one string in manager field eG.
    /// </summary>
    [DisplayName("Proxy Exceptions")]
    [Description("A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the proxy server set in the ProxyServer connection property.")]
    [DefaultValue("")]
    [Category("Proxy")]
    [RefreshProperties(RefreshProperties.All)]
    public string ProxyExceptions {
      get {
        return PropertyManagerInternal.eG;
      }
      set {
        PropertyManagerInternal.eG = value;
        SetValue("Proxy Exceptions", value);
      }
    }
    #endregion
    #region _Proxy Password_

    /// <summary>
    /// Masked in a property grid by PasswordPropertyText, but written to the base and serialised
    /// like any other value.
    /// </summary>
    [DisplayName("Proxy Password")]
    [Description("The password associated with the user specified in the ProxyUser connection property.")]
    [DefaultValue("")]
    [PasswordPropertyText(true)]
    [Category("Proxy")]
    [RefreshProperties(RefreshProperties.All)]
    public string ProxyPassword {
      get {
        return PropertyManagerInternal.es;
      }
      set {
        PropertyManagerInternal.es = value;
        SetValue("Proxy Password", value);
      }
    }
    #endregion
    #region _Proxy Port_

    /// <summary>
    /// An int with designer default 80, converted by Convert.ToString before it is stored in the
    /// base.
    /// </summary>
    [DisplayName("Proxy Port")]
    [Description("The TCP port on your specified proxy server (set in the ProxyServer connection property) that has been reserved for routing HTTP traffic to and from the client.")]
    [DefaultValue(80)]
    [Category("Proxy")]
    [RefreshProperties(RefreshProperties.All)]
    public int ProxyPort {
      get {
        return PropertyManagerInternal.wi;
      }
      set {
        PropertyManagerInternal.wi = value;
        SetValue("Proxy Port", value);
      }
    }
    #endregion
    #region _Proxy Server_

    /// <summary>
    /// Host name or address as text in manager field eK, with no check in this setter.
    /// </summary>
    [DisplayName("Proxy Server")]
    [Description("The hostname or IP address of the proxy server that you want to route HTTP traffic through.")]
    [DefaultValue("")]
    [Category("Proxy")]
    [RefreshProperties(RefreshProperties.All)]
    public string ProxyServer {
      get {
        return PropertyManagerInternal.eK;
      }
      set {
        PropertyManagerInternal.eK = value;
        SetValue("Proxy Server", value);
      }
    }
    #endregion
    #region _Proxy SSL Type_

    /// <summary>
    /// Four candidates are listed for the converter. The setter does not check them.
    /// </summary>
    [DisplayName("Proxy SSL Type")]
    [Description("The SSL type to use when connecting to the proxy server specified in the ProxyServer connection property.")]
    [TypeConverter(typeof(ApacheHiveConnectionStringBuilderConverter))]
    [DefaultValue("AUTO")]
    [CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
    [Category("Proxy")]
    [RefreshProperties(RefreshProperties.All)]
    public string ProxySSLType {
      get {
        return PropertyManagerInternal.eP;
      }
      set {
        PropertyManagerInternal.eP = value;
        SetValue("Proxy SSL Type", value);
      }
    }
    #endregion
    #region _Proxy User_

    /// <summary>
    /// Normalises to "proxyuser". The typed setter writes manager field ea directly.
    /// </summary>
    [DisplayName("Proxy User")]
    [Description("The username of a user account registered with the proxy server specified in the ProxyServer connection property.")]
    [DefaultValue("")]
    [Category("Proxy")]
    [RefreshProperties(RefreshProperties.All)]
    public string ProxyUser {
      get {
        return PropertyManagerInternal.ea;
      }
      set {
        PropertyManagerInternal.ea = value;
        SetValue("Proxy User", value);
      }
    }
    #endregion
    #region _Pseudo Columns_

    /// <summary>
    /// The value itself contains '=' and ';', as in "TableName=ColumnName;TableName=ColumnName". It
    /// is still stored here as one string in manager field ex.
    /// </summary>
    [DisplayName("Pseudo Columns")]
    [Description("Specifies the pseudocolumns to expose as table columns. Use the format 'TableName=ColumnName;TableName=ColumnName'. The default is an empty string, which disables this property.")]
    [DefaultValue("")]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public string PseudoColumns {
      get {
        return PropertyManagerInternal.ex;
      }
      set {
        PropertyManagerInternal.ex = value;
        SetValue("Pseudo Columns", value);
      }
    }
    #endregion
    #region _Query Passthrough_


    /// <summary>
    /// A bool in manager field f, written as "True" or "False" to the base.
    /// </summary>
    [DisplayName("Query Passthrough")]
    [Description("This option passes the query to the Apache Hive server as is.")]
    [DefaultValue(false)]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public bool QueryPassthrough {
      get {
        return PropertyManagerInternal.f;
      }
      set {
        PropertyManagerInternal.f = value;
        SetValue("Query Passthrough", value);
      }
    }
    #endregion
    #region _Readonly_


    /// <summary>
    /// A bool in manager field xa. This class does not itself block any write when it is true.
    /// </summary>
    [DisplayName("Readonly")]
    [Description("Toggles read-only access to Apache Hive from the provider.")]
    [DefaultValue(false)]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public bool Readonly {
      get {
        return PropertyManagerInternal.xa;
      }
      set {
        PropertyManagerInternal.xa = value;
        SetValue("Readonly", value);
      }
    }
    #endregion
    #region _RTK_


    /// <summary>
    /// Normalises to "rtk". The getter below reads through a local and returns the same value a
    /// direct return would.
    /// </summary>
    [DisplayName("RTK")]
    [Description("Specifies the runtime key for licensing the provider. If unset or invalid, the provider defaults to the standard licensing method. Use this property only in environments where the standard licensing method is unsupported or requires a runtime key.")]
    [DefaultValue("")]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public string RTK {
      get {
        string val = PropertyManagerInternal.en;
        return val;
      }
      set {
        PropertyManagerInternal.en = value;
        SetValue("RTK", value);
      }
    }
    #endregion
    #region _Sasl Qop_

    /// <summary>
    /// The three candidates are lower-case, unlike most lists in this class. Any string still
    /// reaches manager field eB.
    /// </summary>
    [DisplayName("Sasl Qop")]
    [Description("Quality of protection for the SASL framework. The level of quality is negotiated between the client and server during authentication. Used by Kerberos authentication with TCP transport.")]
    [TypeConverter(typeof(ApacheHiveConnectionStringBuilderConverter))]
    [DefaultValue("auth")]
    [CandidateValue("auth,auth-int,auth-conf")]
    [Category("Authentication")]
    [RefreshProperties(RefreshProperties.All)]
    public string SaslQop {
      get {
        return PropertyManagerInternal.eB;
      }
      set {
        PropertyManagerInternal.eB = value;
        SetValue("Sasl Qop", value);
      }
    }
    #endregion
    #region _Server_


    /// <summary>
    /// The host text goes to manager field eh. It carries MyBrowsable, like Port and TransportMode.
    /// </summary>
    [DisplayName("Server")]
    [Description("The host name or IP address of the server hosting HiveServer2.")]
    [DefaultValue("")]
    [Category("Authentication")]
    [RefreshProperties(RefreshProperties.All)]
    [MyBrowsable]
    public string Server {
      get {
        return PropertyManagerInternal.eh;
      }
      set {
        PropertyManagerInternal.eh = value;
        SetValue("Server", value);
      }
    }
    #endregion
    #region _Server Configurations_

    /// <summary>
    /// A list of overrides held as one string in manager field em.
    /// </summary>
    [DisplayName("Server Configurations")]
    [Description("A list of server configuration variables to override the server defaults.")]
    [DefaultValue("")]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public string ServerConfigurations {
      get {
        return PropertyManagerInternal.em;
      }
      set {
        PropertyManagerInternal.em = value;
        SetValue("Server Configurations", value);
      }
    }
    #endregion
    #region _SSH Auth Mode_


    /// <summary>
    /// Three candidates: None, Password and Public_Key. The value is stored in manager field eQ
    /// without a check.
    /// </summary>
    [DisplayName("SSH Auth Mode")]
    [Description("The authentication method used when establishing an SSH Tunnel to the service.")]
    [TypeConverter(typeof(ApacheHiveConnectionStringBuilderConverter))]
    [DefaultValue("Password")]
    [CandidateValue("None,Password,Public_Key")]
    [Category("SSH")]
    [RefreshProperties(RefreshProperties.All)]
    public string SSHAuthMode {
      get {
        return PropertyManagerInternal.eQ;
      }
      set {
        PropertyManagerInternal.eQ = value;
        SetValue("SSH Auth Mode", value);
      }
    }
    #endregion
    #region _SSH Client Cert_


    /// <summary>
    /// MultilineStringEditor lets a designer enter multi-line text. The value is stored as one
    /// string in manager field eC.
    /// </summary>
    [DisplayName("SSH Client Cert")]
    [Description("A certificate to be used for authenticating the SSHUser.")]
    [DefaultValue("")]
    [Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
    [Category("SSH")]
    [RefreshProperties(RefreshProperties.All)]
    public string SSHClientCert {
      get {
        return PropertyManagerInternal.eC;
      }
      set {
        PropertyManagerInternal.eC = value;
        SetValue("SSH Client Cert", value);
      }
    }
    #endregion
    #region _SSH Client Cert Password_

    /// <summary>
    /// Masked in a designer only. The text is written to the base by SetValue.
    /// </summary>
    [DisplayName("SSH Client Cert Password")]
    [Description("The password of the SSHClientCert key if it has one.")]
    [DefaultValue("")]
    [PasswordPropertyText(true)]
    [Category("SSH")]
    [RefreshProperties(RefreshProperties.All)]
    public string SSHClientCertPassword {
      get {
        return PropertyManagerInternal.eV;
      }
      set {
        PropertyManagerInternal.eV = value;
        SetValue("SSH Client Cert Password", value);
      }
    }
    #endregion
    #region _SSH Client Cert Subject_


    /// <summary>
    /// Designer default "*". The subject text goes to manager field eF unchanged.
    /// </summary>
    [DisplayName("SSH Client Cert Subject")]
    [Description("The subject of the SSH client certificate.")]
    [DefaultValue("*")]
    [Category("SSH")]
    [RefreshProperties(RefreshProperties.All)]
    public string SSHClientCertSubject {
      get {
        return PropertyManagerInternal.eF;
      }
      set {
        PropertyManagerInternal.eF = value;
        SetValue("SSH Client Cert Subject", value);
      }
    }
    #endregion
    #region _SSH Client Cert Type_

    /// <summary>
    /// Twelve candidates, with designer default PEMKEY_FILE. The setter passes any string to
    /// manager field eY.
    /// </summary>
    [DisplayName("SSH Client Cert Type")]
    [Description("The type of SSHClientCert private key.")]
    [TypeConverter(typeof(ApacheHiveConnectionStringBuilderConverter))]
    [DefaultValue("PEMKEY_FILE")]
    [CandidateValue("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PPKFILE,PPKBLOB,XMLFILE,XMLBLOB")]
    [Category("SSH")]
    [RefreshProperties(RefreshProperties.All)]
    public string SSHClientCertType {
      get {
        return PropertyManagerInternal.eY;
      }
      set {
        PropertyManagerInternal.eY = value;
        SetValue("SSH Client Cert Type", value);
      }
    }
    #endregion
    #region _SSH Password_


    /// <summary>
    /// Kept in manager field ew and written to the base like the other passwords.
    /// </summary>
    [DisplayName("SSH Password")]
    [Description("The SSH password.")]
    [DefaultValue("")]
    [PasswordPropertyText(true)]
    [Category("SSH")]
    [RefreshProperties(RefreshProperties.All)]
    public string SSHPassword {
      get {
        return PropertyManagerInternal.ew;
      }
      set {
        PropertyManagerInternal.ew = value;
        SetValue("SSH Password", value);
      }
    }
    #endregion
    #region _SSH Port_


    /// <summary>
    /// A string with designer default "22", so no numeric check happens here.
    /// </summary>
    [DisplayName("SSH Port")]
    [Description("The SSH port.")]
    [DefaultValue("22")]
    [Category("SSH")]
    [RefreshProperties(RefreshProperties.All)]
    public string SSHPort {
      get {
        return PropertyManagerInternal.eT;
      }
      set {
        PropertyManagerInternal.eT = value;
        SetValue("SSH Port", value);
      }
    }
    #endregion
    #region _SSH Server_


    /// <summary>
    /// Host text for manager field eo, stored independently of UseSSH.
    /// </summary>
    [DisplayName("SSH Server")]
    [Description("The SSH server.")]
    [DefaultValue("")]
    [Category("SSH")]
    [RefreshProperties(RefreshProperties.All)]
    public string SSHServer {
      get {
        return PropertyManagerInternal.eo;
      }
      set {
        PropertyManagerInternal.eo = value;
        SetValue("SSH Server", value);
      }
    }
    #endregion
    #region _SSH Server Fingerprint_

    /// <summary>
    /// Fingerprint text is stored unchanged in manager field ez.
    /// </summary>
    [DisplayName("SSH Server Fingerprint")]
    [Description("The SSH server fingerprint.")]
    [DefaultValue("")]
    [Category("SSH")]
    [RefreshProperties(RefreshProperties.All)]
    public string SSHServerFingerprint {
      get {
        return PropertyManagerInternal.ez;
      }
      set {
        PropertyManagerInternal.ez = value;
        SetValue("SSH Server Fingerprint", value);
      }
    }
    #endregion
    #region _SSH User_


    /// <summary>
    /// Normalises to "sshuser". The value goes to manager field Rl.
    /// </summary>
    [DisplayName("SSH User")]
    [Description("The SSH user.")]
    [DefaultValue("")]
    [Category("SSH")]
    [RefreshProperties(RefreshProperties.All)]
    public string SSHUser {
      get {
        return PropertyManagerInternal.Rl;
      }
      set {
        PropertyManagerInternal.Rl = value;
        SetValue("SSH User", value);
      }
    }
    #endregion
    #region _SSL Client Cert_

    /// <summary>
    /// Like SSHClientCert, this uses the multi-line editor. It is a separate key from "sslcert" on
    /// the hidden list.
    /// </summary>
    [DisplayName("SSL Client Cert")]
    [Description("Specifies the TLS/SSL client certificate store for SSL Client Authentication (2-way SSL). This property works in conjunction with other SSL-related properties to establish a secure connection.")]
    [DefaultValue("")]
    [Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
    [Category("SSL")]
    [RefreshProperties(RefreshProperties.All)]
    public string SSLClientCert {
      get {
        return PropertyManagerInternal.Re;
      }
      set {
        PropertyManagerInternal.Re = value;
        SetValue("SSL Client Cert", value);
      }
    }
    #endregion
    #region _SSL Client Cert Password_


    /// <summary>
    /// Masked in a property grid, yet serialised as text like the others.
    /// </summary>
    [DisplayName("SSL Client Cert Password")]
    [Description("Specifes the password required to access the TLS/SSL client certificate store. Use this property if the selected certificate store type requires a password for access.")]
    [DefaultValue("")]
    [PasswordPropertyText(true)]
    [Category("SSL")]
    [RefreshProperties(RefreshProperties.All)]
    public string SSLClientCertPassword {
      get {
        return PropertyManagerInternal.RR;
      }
      set {
        PropertyManagerInternal.RR = value;
        SetValue("SSL Client Cert Password", value);
      }
    }
    #endregion
    #region _SSL Client Cert Subject_


    /// <summary>
    /// Designer default "*". The comma-separated subject is one string in manager field Rj.
    /// </summary>
    [DisplayName("SSL Client Cert Subject")]
    [Description("Specifes the subject of the TLS/SSL client certificate to locate it in the certificate store.  Use a comma-separated list of distinguished name fields, such as CN=www.server.com, C=US. The wildcard * selects the first certificate in the store.")]
    [DefaultValue("*")]
    [Category("SSL")]
    [RefreshProperties(RefreshProperties.All)]
    public string SSLClientCertSubject {
      get {
        return PropertyManagerInternal.Rj;
      }
      set {
        PropertyManagerInternal.Rj = value;
        SetValue("SSL Client Cert Subject", value);
      }
    }
    #endregion
    #region _SSL Client Cert Type_

    /// <summary>
    /// Eighteen candidates, six more than SSHClientCertType. Its designer default is USER rather
    /// than PEMKEY_FILE.
    /// </summary>
    [DisplayName("SSL Client Cert Type")]
    [Description("Specifies the type of key store containing the TLS/SSL client certificate for SSL Client Authentication. Choose from a variety of key store formats depending on your platform and certificate source.")]
    [TypeConverter(typeof(ApacheHiveConnectionStringBuilderConverter))]
    [DefaultValue("USER")]
    [CandidateValue("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB,BCFKSFILE,BCFKSBLOB")]
    [Category("SSL")]
    [RefreshProperties(RefreshProperties.All)]
    public string SSLClientCertType {
      get {
        return PropertyManagerInternal.Ru;
      }
      set {
        PropertyManagerInternal.Ru = value;
        SetValue("SSL Client Cert Type", value);
      }
    }
    #endregion
    #region _SSL Server Cert_

    /// <summary>
    /// Multi-line certificate text, stored in manager field Ri.
    /// </summary>
    [DisplayName("SSL Server Cert")]
    [Description("Specifies the certificate to be accepted from the server when connecting using TLS/SSL.")]
    [DefaultValue("")]
    [Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
    [Category("SSL")]
    [RefreshProperties(RefreshProperties.All)]
    public string SSLServerCert {
      get {
        return PropertyManagerInternal.Ri;
      }
      set {
        PropertyManagerInternal.Ri = value;
        SetValue("SSL Server Cert", value);
      }
    }
    #endregion
    #region _Tables_

    /// <summary>
    /// A comma-separated table list stored as one string. Nothing here splits it.
    /// </summary>
    [DisplayName("Tables")]
    [Description("Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC .")]
    [DefaultValue("")]
    [Category("Schema")]
    [RefreshProperties(RefreshProperties.All)]
    public string Tables {
      get {
        return PropertyManagerInternal.RD;
      }
      set {
        PropertyManagerInternal.RD = value;
        SetValue("Tables", value);
      }
    }
    #endregion
    #region _Timeout_


    /// <summary>
    /// An int with designer default 60. Zero and negative values pass to manager field xb
    /// unchecked.
    /// </summary>
    [DisplayName("Timeout")]
    [Description("Specifies the maximum time, in seconds, that the provider waits for a server response before throwing a timeout error. The default is 60 seconds. Set to 0 to disable the timeout.")]
    [DefaultValue(60)]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public int Timeout {
      get {
        return PropertyManagerInternal.xb;
      }
      set {
        PropertyManagerInternal.xb = value;
        SetValue("Timeout", value);
      }
    }
    #endregion
    #region _Transport Mode_


    /// <summary>
    /// Two candidates, BINARY and HTTP. HTTPPath is a separate setting that this setter does not
    /// touch.
    /// </summary>
    [DisplayName("Transport Mode")]
    [Description("The transport mode to use to communicate with the Hive server. Accepted entries are BINARY and HTTP.")]
    [TypeConverter(typeof(ApacheHiveConnectionStringBuilderConverter))]
    [DefaultValue("BINARY")]
    [CandidateValue("BINARY,HTTP")]
    [Category("Authentication")]
    [RefreshProperties(RefreshProperties.All)]
    [MyBrowsable]
    public string TransportMode {
      get {
        return PropertyManagerInternal.RG;
      }
      set {
        PropertyManagerInternal.RG = value;
        SetValue("Transport Mode", value);
      }
    }
    #endregion
    #region _Upper Case Identifiers_

    /// <summary>
    /// A bool in manager field k. The setter changes no other property.
    /// </summary>
    [DisplayName("Upper Case Identifiers")]
    [Description("This property reports all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
    [DefaultValue(false)]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public bool UpperCaseIdentifiers {
      get {
        return PropertyManagerInternal.k;
      }
      set {
        PropertyManagerInternal.k = value;
        SetValue("Upper Case Identifiers", value);
      }
    }
    #endregion
    #region _Use Desc Table Query_


    /// <summary>
    /// Normalises to "usedesctablequery" and is stored in manager field xc.
    /// </summary>
    [DisplayName("Use Desc Table Query")]
    [Description("This option specifies whether the columns will be retrieved using a DESC TABLE query or the GetColumns Thrift API.")]
    [DefaultValue(false)]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public bool UseDescTableQuery {
      get {
        return PropertyManagerInternal.xc;
      }
      set {
        PropertyManagerInternal.xc = value;
        SetValue("Use Desc Table Query", value);
      }
    }
    #endregion
    #region _Use JGSS_


    /// <summary>
    /// A bool in manager field xf. JGSSPrincipalAsDBUser is stored separately and not changed here.
    /// </summary>
    [DisplayName("Use JGSS")]
    [Description("Specify whether to use native Java Kerberos Authentication (JGSS) for Kerberos Authentication.")]
    [DefaultValue(false)]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public bool UseJGSS {
      get {
        return PropertyManagerInternal.xf;
      }
      set {
        PropertyManagerInternal.xf = value;
        SetValue("Use JGSS", value);
      }
    }
    #endregion
    #region _User_

    /// <summary>
    /// The hidden list's "uid" and "username" are different keys, reaching UndocumentedProperties
    /// only when the manager refuses them.
    /// </summary>
    [DisplayName("User")]
    [Description("The username used to authenticate with Hive.")]
    [DefaultValue("")]
    [Category("Authentication")]
    [RefreshProperties(RefreshProperties.All)]
    public string User {
      get {
        return PropertyManagerInternal.Rs;
      }
      set {
        PropertyManagerInternal.Rs = value;
        SetValue("User", value);
      }
    }
    #endregion
    #region _User Defined Views_

    /// <summary>
    /// A file path kept as text in manager field RK. This class does not open or check the file.
    /// </summary>
    [DisplayName("User Defined Views")]
    [Description("Specifies a filepath to a JSON configuration file defining custom views. The provider automatically detects and uses the views specified in this file.")]
    [DefaultValue("")]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public string UserDefinedViews {
      get {
        return PropertyManagerInternal.RK;
      }
      set {
        PropertyManagerInternal.RK = value;
        SetValue("User Defined Views", value);
      }
    }
    #endregion
    #region _Use Show Databases Query_


    /// <summary>
    /// A bool in manager field xg, independent of UseShowTablesQuery.
    /// </summary>
    [DisplayName("Use Show Databases Query")]
    [Description("This option specifies whether the schemas will be retrieved using a SHOW DATABASES query or the GetSchemas Thrift API.")]
    [DefaultValue(false)]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public bool UseShowDatabasesQuery {
      get {
        return PropertyManagerInternal.xg;
      }
      set {
        PropertyManagerInternal.xg = value;
        SetValue("Use Show Databases Query", value);
      }
    }
    #endregion
    #region _Use Show Tables Query_


    /// <summary>
    /// A bool in manager field xi, independent of UseShowDatabasesQuery.
    /// </summary>
    [DisplayName("Use Show Tables Query")]
    [Description("This option specifies whether the tables will be retrieved using a SHOW TABLES query or the GetTables Thrift API.")]
    [DefaultValue(false)]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public bool UseShowTablesQuery {
      get {
        return PropertyManagerInternal.xi;
      }
      set {
        PropertyManagerInternal.xi = value;
        SetValue("Use Show Tables Query", value);
      }
    }
    #endregion
    #region _Use SSH_

    /// <summary>
    /// Turning this on does not fill any SSH setting. Each of those is set on its own.
    /// </summary>
    [DisplayName("Use SSH")]
    [Description("Whether to tunnel the Apache Hive connection over SSH. Use SSH.")]
    [DefaultValue(false)]
    [Category("SSH")]
    [RefreshProperties(RefreshProperties.All)]
    public bool UseSSH {
      get {
        return PropertyManagerInternal.X;
      }
      set {
        PropertyManagerInternal.X = value;
        SetValue("Use SSH", value);
      }
    }
    #endregion
    #region _Use SSL_

    /// <summary>
    /// A bool in manager field xk, stored apart from the SSL certificate settings.
    /// </summary>
    [DisplayName("Use SSL")]
    [Description("Specifies whether to use SSL Encryption when connecting to Hive.")]
    [DefaultValue(false)]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public bool UseSSL {
      get {
        return PropertyManagerInternal.xk;
      }
      set {
        PropertyManagerInternal.xk = value;
        SetValue("Use SSL", value);
      }
    }
    #endregion
    #region _Use Zookeeper Discovery_


    /// <summary>
    /// Normalises to "usezookeeperdiscovery". The hidden keys "hasdiscoveryfromzookeeper" and
    /// "zookeepertimeout" are separate entries.
    /// </summary>
    [DisplayName("Use Zookeeper Discovery")]
    [Description("Specifies whether to use ZooKeeper Service Discovery.")]
    [DefaultValue(false)]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public bool UseZookeeperDiscovery {
      get {
        return PropertyManagerInternal.xl;
      }
      set {
        PropertyManagerInternal.xl = value;
        SetValue("Use Zookeeper Discovery", value);
      }
    }
    #endregion
    #region _Verbosity_

    /// <summary>
    /// A string with designer default "1". No range check is made here, and the text goes to
    /// manager field RP.
    /// </summary>
    [DisplayName("Verbosity")]
    [Description("Specifies the verbosity level of the log file, which controls the amount of detail logged. Supported values range from 1 to 5.")]
    [DefaultValue("1")]
    [Category("Logging")]
    [RefreshProperties(RefreshProperties.All)]
    public string Verbosity {
      get {
        return PropertyManagerInternal.RP;
      }
      set {
        PropertyManagerInternal.RP = value;
        SetValue("Verbosity", value);
      }
    }
    #endregion
    #region _Views_

    /// <summary>
    /// A comma-separated view list stored as one string in manager field Ra.
    /// </summary>
    [DisplayName("Views")]
    [Description("Optional setting that restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC .")]
    [DefaultValue("")]
    [Category("Schema")]
    [RefreshProperties(RefreshProperties.All)]
    public string Views {
      get {
        return PropertyManagerInternal.Ra;
      }
      set {
        PropertyManagerInternal.Ra = value;
        SetValue("Views", value);
      }
    }
    #endregion
    #region _Zookeeper Namespace_

    /// <summary>
    /// Namespace text for manager field Rx, stored as the last of the typed properties.
    /// </summary>
    [DisplayName("Zookeeper Namespace")]
    [Description("The namespace configured on ZooKeeper for the Hive Server 2 znodes.")]
    [DefaultValue("")]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    public string ZookeeperNamespace {
      get {
        return PropertyManagerInternal.Rx;
      }
      set {
        PropertyManagerInternal.Rx = value;
        SetValue("Zookeeper Namespace", value);
      }
    }
    #endregion

    /// <summary>
    /// Both accessors go through the normalising TryGetValue and TrySetValue, so "Use SSL" and
    /// "usessl" address the same setting. An unknown key throws ArgumentException.
    /// </summary>
    public override object this[string keyword] {
      get {
        object value = null;
        // Hidden-list and "_persist_" keys make TryGetValue succeed even when unset. In that case
        // the getter returns null rather than throwing.
        if (TryGetValue(keyword, out value)) {
          return value;
        }
        else {
          throw InvalidKeyword(keyword);
        }
      }
      set {
        // TrySetValue can return false after the manager already took the value, when jF.oI holds.
        // The exception is then thrown with the manager changed but not the base.
        if (!TrySetValue(keyword, value)) {
          throw InvalidKeyword(keyword);
        }
      }
    }

    /// <summary>
    /// Empties the base first, then the manager's values. Both dictionaries are dropped and come
    /// back empty on next use. The manager instance and the cached Keys list are kept.
    /// </summary>
    public override void Clear() {
      base.Clear();
      PropertyManagerInternal.Clear();
      _undocumentedProperties = null;
      _userInputProperties = null;
    }

    /// <summary>
    /// Filled on the first read of Keys and never rebuilt. Later manager replacements by the
    /// ConnectionString setter leave this list as it was.
    /// </summary>
    private ReadOnlyCollection<string> _validKeyWords = null;
    public override ICollection Keys {
      get {
        if (_validKeyWords == null) {
          // The list is copied into an array, so later changes to the manager's list do not show
          // through the read-only wrapper.
          List<string> keywords = PropertyManagerInternal.GetSettableKeywords();
          _validKeyWords = new ReadOnlyCollection<string>(keywords.ToArray());
        }
        return _validKeyWords;
      }
    }

    /// <summary>
    /// A hidden key is dropped from UndocumentedProperties first and gives true. For any other key:
    /// Returns true only when both the base entry and the manager's value were removed. Because of
    /// short-circuiting, the manager is not asked when the base has no entry for the key.
    /// </summary>
    public override bool Remove(string key) {
      // Normalises first: "Char Set" becomes "charset", the form in which hidden keys are stored.
      if (UndocumentedProperties.Remove(regex.Replace(key, string.Empty).ToLowerInvariant())) {
        return true;
      }
      // Maps the normalised key back to the manager's own keyword. When that is null or empty, the
      // caller's raw key is used instead.
      string displayName = PropertyManagerInternal.GetProperKeyword(regex.Replace(key, string.Empty).ToLowerInvariant());
      key = string.IsNullOrEmpty(displayName) ? key : displayName;
      // When the base entry is removed but the manager returns false, the entry stays gone from
      // the base and the method returns false.
      if (base.Remove(key) && PropertyManagerInternal.RemoveValue(key)) {
        return true;
      }
      return false;
    }

    private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;
    /// <summary>
    /// Asks the manager with the keyword as given, without the whitespace stripping TryGetValue
    /// applies. A known keyword is reported present even when no value was set.
    /// </summary>
    public override bool ContainsKey(string keyword) {
      if (PropertyManagerInternal.IsValidKeyword(keyword)) {
        return true;
      }
      // Hidden-list and "_persist_" keys count only if the base holds them, which TrySetValue
      // never arranges for them.
      return base.ContainsKey(keyword);
    }

    /// <summary>
    /// Finds the platform name carried by a "EvdeFenApp" entry in a raw connection string, and
    /// returns "odbc" when there is none. For example, "Server=h;EvdeFenApp=excel;User=u" gives
    /// "excel", and "Server=h" gives "odbc". The match is case-sensitive and can also hit the text
    /// inside another key or value, because the string is searched as a whole and not parsed into
    /// pairs.
    /// </summary>
    private static string GetPlatform(string connString) {
      string defaultPlatformValue = "odbc";
      // Only the first occurrence is examined. If it fails the space-or-'=' test below, a later
      // entry is not searched for. The caller has already ruled out null.
      int index = connString.IndexOf("EvdeFenApp");
      int evdefenAppLength = "EvdeFenApp".Length;

      // The word must be followed by a space or '='. This keeps a longer word that merely starts
      // with "EvdeFenApp" from matching. If the word ends the string, there is no value and the
      // default is returned.
      if (index <= -1 || (index + evdefenAppLength) >= connString.Length ||
          (connString[index + evdefenAppLength] != ' ' && connString[index + evdefenAppLength] != '=')) {
        return defaultPlatformValue;
      }

      // get index of the nearest semicolon (index of end of token)
      int indexOfSemiColon = connString.IndexOf(";", index);
      // The token runs from the keyword to the next ';', or to the end of the string. For
      // "EvdeFenApp=excel;User=u" the token is "EvdeFenApp=excel".
      string evdefenAppToken = String.Empty;

      if (indexOfSemiColon > -1) {
        // For "Server=h;EvdeFenApp=excel;User=u", index is 9 and the ';' is at 25, so Substring(9,
        // 16) gives "EvdeFenApp=excel".
        evdefenAppToken = connString.Substring(index, indexOfSemiColon - index);
      }
      else {
        // EvdeFenApp is at end of the connection string.
        evdefenAppToken = connString.Substring(index);
      }

      // get the next '=' index
      int indexOfEquals = evdefenAppToken.IndexOf("=");
      // An empty value, as in "EvdeFenApp=", keeps "odbc". The value is taken as written: it is
      // not trimmed or lower-cased, so "EvdeFenApp = x" yields " x".
      if (indexOfEquals > -1 && indexOfEquals + 1 < evdefenAppToken.Length) {
        // Uses the first '=' in the token. In "EvdeFenApp=excel", '=' is at 10 and Substring(11)
        // gives "excel"; "EvdeFenApp=a=b" gives "a=b".
        defaultPlatformValue = evdefenAppToken.Substring(indexOfEquals + 1);
      }

      return defaultPlatformValue;
    }

    /// <summary>
    /// Builds the exception without throwing it; both indexer accessors throw it. The message
    /// quotes the keyword as the caller wrote it, before normalisation.
    /// </summary>
    private Exception InvalidKeyword(string keyword) {
      return new ArgumentException(String.Format("Keyword not supported: '{0}'", keyword));
    }

    /// <summary>
    /// Takes a display or manager keyword such as "Use SSL". Writing through base[key] calls the
    /// base indexer directly rather than this class's override, so TrySetValue and the manager are
    /// not run a second time.
    /// </summary>
    private void SetValue(string key, object value) {
      base[key] = value == null ? null : Convert.ToString(value);
      // "Use SSL" becomes "usessl". That form goes to UserInputProperties with the original
      // object, not its text.
      string normalizedKeyword = ApacheHiveConnectionStringBuilder.regex.Replace(key, string.Empty).ToLowerInvariant();
      UserInputProperties.L(normalizedKeyword, value);
    }

    /// <summary>
    /// Matches any run of whitespace. After ToLowerInvariant, "Async  Query Timeout" and
    /// "AsyncQueryTimeout" both become "asyncquerytimeout". One instance serves every builder.
    /// </summary>
    private static Regex regex = new Regex(@"\s+");
    public override bool TryGetValue(string key, out object value) {
      key = ApacheHiveConnectionStringBuilder.regex.Replace(key, string.Empty).ToLowerInvariant();
      value = null;
      // The manager is asked first. A key it knows never falls through to the hidden list, even if
      // the list also names it.
      if (PropertyManagerInternal.TryGetValue(key, out value)) {
        return true;
      }
      else if (ProviderUndocumentedPropertyList.Contains(key)) {
        if(UndocumentedProperties.ContainsKey(key)) {
          value = UndocumentedProperties[key];
        } else {
          value = null;
        }
        return true;
      }
      else if (key.StartsWith("_persist_"))
      {
        // The prefix test runs on the lowered, whitespace-free key, so "_Persist_ X" counts and is
        // looked up as "_persist_x".
        value = UndocumentedProperties.ContainsKey(key) ? UndocumentedProperties[key] : null;
        return true;
      }
      return false;
    }

    private Dictionary<string, string> _undocumentedProperties;

    /// <summary>
    /// The dictionary uses the default case-sensitive comparer. Every caller in this class
    /// lower-cases keys first, so "CharSet" and "charset" share one entry.
    /// </summary>
    internal Dictionary<string, string> UndocumentedProperties {
      get {
        if (_undocumentedProperties == null) {
          _undocumentedProperties = new Dictionary<string, string>();
        }
        return _undocumentedProperties;
      }
    }

    private hdF _userInputProperties;

    /// <summary>
    /// Created on first use and set back to null by Clear. SetValue is its only writer in this
    /// class.
    /// </summary>
    internal hdF UserInputProperties {
      get {
        if (_userInputProperties == null) {
          _userInputProperties = new hdF();
        }
        return _userInputProperties;
      }
    }

    private List<string> _providerUndocumentedPropertyList;

    /// <summary>
    /// Built once per instance from the fixed list. Every lookup compares exact strings, so callers
    /// must pass normalised keys.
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
    /// Returns a new list on each call. All entries are lower-case without whitespace, matching
    /// normalised keys. "serialization.format" keeps its dot, because normalisation removes only
    /// whitespace.
    /// </summary>
    private static List<string> GetDefaultUndocumentedPropertyList() {
      return new List<string>(new string[] {
      "allownormalizebitasbool",
      "allowreadonlycolumnsinupdate",
      "appendzerosuffixtodecimal",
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
      "datestringformat",
      "datetimestringformat",
      "dbtable",
      "defaultbinarysize",
      "defaultcolumnsize",
      "defaultdecimalprecision",
      "defaultdecimalscale",
      "defaultlongvarcharcolumnsize",
      "defaulttimestampscale",
      "detectview",
      "disabletelemetry",
      "driver",
      "driverconfigonly",
      "emptydatevalue",
      "enabledscripttypes",
      "enableexecspschemaonlyquery",
      "enableloosecriteriaevaluation",
      "enablemultipesyncs",
      "enablepowerbicriteriamodifier",
      "enableprimarykeys",
      "encalgo",
      "enciv",
      "enckey",
      "enckeylen",
      "excludeembeddedschemas",
      "executestoredprocforschema",
      "fetchsize",
      "hasdiscoveryfromzookeeper",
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
      "kerberosintermediatekdchosts",
      "kerberosintermediatekdcports",
      "kerberosintermediaterealms",
      "kerberosusetcp",
      "logprefix",
      "maxbinarysize",
      "maxkeycolumnsize",
      "maxprecision",
      "maxsqllength",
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
      "resultqueuesize",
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
      "useinsertselectsyntax",
      "useinternalsecurityapi",
      "useplatformsslvalidator",
      "useragent",
      "username",
      "userviewsschemaname",
      "validatestoredprocedureparameters",
      "webservertimeout",
      "zookeepertimeout"
      });
    }

    /// <summary>
    /// This uses the same key normalisation as TryGetValue. A value the property manager accepts is
    /// stored under the manager's own name for the key. A name on the undocumented list or with the
    /// "_persist_" prefix is stored as text, and a repeated set overwrites the earlier one. Any
    /// other key returns false, and the indexer turns that into an ArgumentException.
    /// </summary>
    private bool TrySetValue(string key, object value) {
      // Same normalisation as TryGetValue: "Use SSL" becomes "usessl".
      key = ApacheHiveConnectionStringBuilder.regex.Replace(key, string.Empty).ToLowerInvariant();
      // The manager is tried first, so a key it accepts never lands in UndocumentedProperties.
      if (PropertyManagerInternal.SetValue(key, value)) {
        // The manager's own spelling of the key becomes the base key used by SetValue.
        string normalizedkey = PropertyManagerInternal.GetProperKeyword(key);
        // When jF.oI(normalizedkey) is true, false is returned after the manager has already taken
        // the value. The base and the user-input record are then left unchanged.
        if (jF.oI(normalizedkey)) {
          return false;
        }
        // Only the private SetValue runs here, not a typed property setter, so the manager is not
        // written twice.
        SetValue(normalizedkey, value);
        return true;
      }

      else if (ProviderUndocumentedPropertyList.Contains(key) || key.StartsWith("_persist_")) {
        if(UndocumentedProperties.ContainsKey(key)) {
          // Convert.ToString turns null into an empty string, so setting a hidden key to null
          // stores "" instead of removing it. Remove is the way to drop such a key.
          UndocumentedProperties[key] = Convert.ToString(value);
        } else {
          UndocumentedProperties.Add(key, Convert.ToString(value));
        }
        return true;
      }
      else {
        return false;
      }
    }
  }
}
