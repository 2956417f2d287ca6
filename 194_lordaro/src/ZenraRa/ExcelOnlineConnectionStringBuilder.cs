using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Globalization;
using lordaro;

namespace ZenraRa {
  /// <summary>
  ///   ExcelOnlineConnectionStringBuilder Obejct designed for user
  ///     manipulation of EvdeFenOdbc.ExcelOnlineConnection.ConnectionString
  /// </summary>
  [TypeConverter(typeof(ExcelOnlineConnectionStringBuilderPropertySorter))]
  [DefaultProperty("AuthScheme")]
  public class ExcelOnlineConnectionStringBuilder : DbConnectionStringBuilder
  {
    /// <summary>
    /// Initializes a new instance of the ExcelOnlineConnectionStringBuilder class.
    /// </summary>
    public ExcelOnlineConnectionStringBuilder()
      : this("")
    { }

    /// <summary>
    /// Cached on first read of Keys and then never rebuilt for this instance, even when the
    /// ConnectionString setter later swaps in a new property manager.
    /// </summary>
    private ReadOnlyCollection<string> _validKeyWords = null;

    /// <summary>
    /// Created lazily by PropertyManagerInternal, and replaced whenever a non-empty connection
    /// string is assigned. Every typed property reads its value from here.
    /// </summary>
    private UK _platPropertyManager;
    private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;
    private Dictionary<string, string> _undocumentedProperties;
    /// <summary>
    /// Created lazily by UserInputProperties and dropped by Clear. SetValue adds an entry on every
    /// typed write, keyed by the whitespace-free lower-case form of the name.
    /// </summary>
    private VgJ _userInputProperties;

    /// <summary>
    /// Shared by every instance. It strips all whitespace from keys, so "Auth Scheme", "AuthScheme"
    /// and "Auth  Scheme" all become "authscheme" once lower-cased.
    /// </summary>
    private static Regex regex = new Regex("\\s+");

    /// <summary>
    /// Filled on first use from GetDefaultUndocumentedPropertyList. It holds lower-case keys
    /// without spaces. That is the same form TryGetValue and TrySetValue reduce incoming keys to,
    /// so lookups match.
    /// </summary>
    List<string> _providerUndocumentedPropertyList;

    /// <summary>
    /// Initializes a new instance of the ExcelOnlineConnectionStringBuilder class.
    /// </summary>
    /// <param name="connString">The DSN connection string.</param>
    public ExcelOnlineConnectionStringBuilder(string connString)
    {
      // Routed through the overriding ConnectionString setter. An empty string takes the
      // early-return path there and leaves the lazily created manager untouched.
      ConnectionString = connString;
    }

    #region Plat Implementation

    /// <summary>
    ///   UK object that stores all connection string members for ExcelOnlineConnectionStringBuilder
    /// </summary>
    [Browsable(false)]
    internal UK PropertyManagerInternal
    {
      // A missing manager is created on demand with a null argument, so typed properties work
      // before any connection string is parsed.
      get
      {
        if (_platPropertyManager == null)
        {
          _platPropertyManager = UK.y(null);
        }
        return _platPropertyManager;
      }
    }

    /// <summary>
    /// Retrieves the subset of the ODBC defined connection string that is used to
    /// identify an ODBC DSN or to make a DBconnection directly to the data source.
    /// </summary>
    public String ConnectionString
    {
      // Output order is fixed. First come the documented keys, in the order the Keys list holds
      // them. Then come the undocumented keys, in the order of the fixed list, and only those that
      // have a stored value.
      get
      {
        String tempString;
        ConnectionStringWriter builder = new ConnectionStringWriter();

        // Keys is computed once and cached, so the documented part of the output always follows
        // that cached order.
        foreach (string keyWord in Keys)
        {
          // TryGetValue strips whitespace as well as lower-casing, so a key with spaces is looked
          // up in its collapsed form. The original lower-cased spelling is still what gets written
          // out.
          string lowerKey = keyWord.ToLowerInvariant();
          object temp;
          // A key is emitted only when ShouldSerialize accepts it and TryGetValue finds it. The
          // indexer read that follows throws on a miss, so this guard keeps the getter from
          // throwing.
          if (ShouldSerialize(lowerKey) && TryGetValue(lowerKey, out temp))
            builder.g(lowerKey, this[lowerKey] == null ? null : Convert.ToString(this[lowerKey], CultureInfo.InvariantCulture));
        }
          // Undocumented keys never pass through base[] (TrySetValue keeps them only in
          // UndocumentedProperties). This loop is therefore the only way they reach the output
          // string.
          foreach (string keyWord in ProviderUndocumentedPropertyList)
          {
            string lowerKey = keyWord.ToLowerInvariant();
            // Keys from the list that were never set are skipped, so their absence is preserved
            // and no empty entries are emitted.
            if (UndocumentedProperties.ContainsKey(lowerKey))
              builder.g(lowerKey, (UndocumentedProperties)[lowerKey]);
          }
        tempString = builder.O();

        return tempString;
      }

      // The order below matters. The manager is replaced before the base setter runs, so the keys
      // that the base class re-applies through the overridden indexer land in the new manager.
      set
      {
        // A null or empty value goes straight to the base class. The current manager is not
        // rebuilt for the default platform here.
        if (String.IsNullOrEmpty(value))
        {
          base.ConnectionString = value;
          return;
        }
        // The manager is rebuilt for the platform named inside the text itself, and falls back to
        // "odbc" when none is named. Values set before this point are discarded along with the old
        // manager.
        _platPropertyManager = UK.y(GetPlatform(value));
        ConnectionStringReader temp = new ConnectionStringReader(value);
        ConnectionStringWriter sb = new ConnectionStringWriter();
        ConnectionStringPair prop;
        // Each parsed pair is copied into a fresh builder, so the base class receives
        // re-serialized text rather than the caller's raw string.
        for (; (prop = temp.b()) != null; )
          sb.g(prop.U, prop.A);
        
        // The base setter clears (through the overridden Clear) and then assigns each pair through
        // this[key]. Any keyword that TrySetValue rejects makes the whole assignment throw
        // ArgumentException.
        base.ConnectionString = sb.O();
      }
    }

    /// <summary>
    ///   Get or set Allow Formula based on connection string property "Allow Formula"
    /// </summary>
    /// <remarks>
    ///   <para><b>Allow Formula</b> is a bool.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is True.</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("")]
    [Description("Whether or not to treat values starting with an equals (=) sign as formulas during inserts and updates.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [DefaultValue(true)]
    [DisplayName("Allow Formula")]

    public bool AllowFormula {
      // The same pattern applies to every typed property below. The getter reads only the manager,
      // while the setter writes the manager first and then the base dictionary through SetValue,
      // keeping the two in step. The string passed to SetValue must match the DisplayName, because
      // TrySetValue relies on whitespace-insensitive matching of the same name.
      get {
        return PropertyManagerInternal.A;
      }
        
      set {
        // The manager is written before SetValue. If the manager rejects the value by throwing,
        // the base dictionary and the user-input record are left unchanged.
        PropertyManagerInternal.A = value;
        SetValue("Allow Formula", value);
      }
    }
    /// <summary>
    ///   Get or set AuthScheme based on connection string property "Auth Scheme"
    /// </summary>
    /// <remarks>
    ///   <para><b>AuthScheme</b> is a string.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is AzureAD.</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("Authentication")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [TypeConverter(typeof(ExcelOnlineConnectionStringBuilderConverter))]
    [Description("Specifies the type of authentication to use when connecting to Microsoft Excel Online. If this property is left blank, the default authentication is used.")]
    [CandidateValue("AzureAD,AzureMSI,AzureServicePrincipal,AzureServicePrincipalCert")]
    [DefaultValue("AzureAD")]
    [DisplayName("Auth Scheme")]

    public string AuthScheme {
      get {
        return PropertyManagerInternal.yt;
      }
        
      set {
        PropertyManagerInternal.yt = value;
        SetValue("Auth Scheme", value);
      }
    }
    /// <summary>
    ///   Get or set AutoCache based on connection string property "Auto Cache"
    /// </summary>
    /// <remarks>
    ///   <para><b>AutoCache</b> is a bool.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is False.</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("Caching")]
    [Description("Specifies whether the content of tables targeted by SELECT queries is automatically cached to the specified cache database.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [DefaultValue(false)]
    [DisplayName("Auto Cache")]

    public bool AutoCache {
      get {
        return PropertyManagerInternal.g;
      }
        
      set {
        PropertyManagerInternal.g = value;
        SetValue("Auto Cache", value);
      }
    }
    /// <summary>
    ///   Get or set AzureEnvironment based on connection string property "Azure Environment"
    /// </summary>
    /// <remarks>
    ///   <para><b>AzureEnvironment</b> is a string.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is GLOBAL.</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("Azure Authentication")]
    [Description("Specifies the Azure network environment to which you will connect. Must be the same network to which your Azure account was added.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [TypeConverter(typeof(ExcelOnlineConnectionStringBuilderConverter))]
    [CandidateValue("GLOBAL,CHINA,USGOVT,USGOVTDOD")]
    [DefaultValue("GLOBAL")]
    [DisplayName("Azure Environment")]

    public string AzureEnvironment {
      get {
        return PropertyManagerInternal.W;
      }
        
      set {
        PropertyManagerInternal.W = value;
        SetValue("Azure Environment", value);
      }
    }
    /// <summary>
    ///   Get or set AzureTenant based on connection string property "Azure Tenant"
    /// </summary>
    /// <remarks>
    ///   <para><b>AzureTenant</b> is a string.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is .</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("Azure Authentication")]
    [MyBrowsable]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [Description("Identifies the Microsoft Excel Online tenant being used to access data, either by name (for example, contoso.omnicrosoft.com) or ID. (Conditional).")]
    [DefaultValue("")]
    [DisplayName("Azure Tenant")]

    public string AzureTenant {
      get {
        return PropertyManagerInternal.G;
      }
        
      set {
        PropertyManagerInternal.G = value;
        SetValue("Azure Tenant", value);
      }
    }
    /// <summary>
    ///   Get or set BatchSize based on connection string property "Batch Size"
    /// </summary>
    /// <remarks>
    ///   <para><b>BatchSize</b> is a int.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is 0.</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("")]
    [Description("Specifies the maximum number of rows included in each batch operation. Set to 0 to submit the entire batch as a single request.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [DefaultValue(0)]
    [DisplayName("Batch Size")]

    public int BatchSize {
      get {
        return PropertyManagerInternal.M;
      }
        
      set {
        PropertyManagerInternal.M = value;
        SetValue("Batch Size", value);
      }
    }
    /// <summary>
    ///   Get or set BrowsableSchemas based on connection string property "Browsable Schemas"
    /// </summary>
    /// <remarks>
    ///   <para><b>BrowsableSchemas</b> is a string.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is .</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Description("Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .")]
    [Category("Schema")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [DefaultValue("")]
    [DisplayName("Browsable Schemas")]

    public string BrowsableSchemas {
      get {
        return PropertyManagerInternal.yv;
      }
        
      set {
        PropertyManagerInternal.yv = value;
        SetValue("Browsable Schemas", value);
      }
    }
    /// <summary>
    ///   Get or set CacheConnection based on connection string property "Cache Connection"
    /// </summary>
    /// <remarks>
    ///   <para><b>CacheConnection</b> is a string.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is .</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Description("The connection string for the specified cache database.")]
    [Category("Caching")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [DefaultValue("")]
    [DisplayName("Cache Connection")]

    public string CacheConnection {
      get {
        return PropertyManagerInternal.r;
      }
        
      set {
        PropertyManagerInternal.r = value;
        SetValue("Cache Connection", value);
      }
    }
    /// <summary>
    ///   Get or set CacheDriver based on connection string property "Cache Driver"
    /// </summary>
    /// <remarks>
    ///   <para><b>CacheDriver</b> is a string.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is .</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("Caching")]
    [Description("The driver class of a JDBC driver. The specified driver is used to connect to the target database for all caching operations.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [DefaultValue("")]
    [DisplayName("Cache Driver")]

    public string CacheDriver {
      get {
        return PropertyManagerInternal.f;
      }
        
      set {
        PropertyManagerInternal.f = value;
        SetValue("Cache Driver", value);
      }
    }
    /// <summary>
    ///   Get or set CacheLocation based on connection string property "Cache Location"
    /// </summary>
    /// <remarks>
    ///   <para><b>CacheLocation</b> is a string.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is %APPDATA%\CData\ExcelOnline Data Provider.</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("Caching")]
    [Description("Specifies the path to the cache when caching to a file.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [Editor(typeof(FolderSelector), typeof(UITypeEditor))]
    [DefaultValue("%APPDATA%\\EvdeFen\\ExcelOnline Data Provider")]
    [DisplayName("Cache Location")]

    public string CacheLocation {
      get {
        return PropertyManagerInternal.x;
      }
        
      set {
        PropertyManagerInternal.x = value;
        SetValue("Cache Location", value);
      }
    }
    /// <summary>
    ///   Get or set CacheMetadata based on connection string property "Cache Metadata"
    /// </summary>
    /// <remarks>
    ///   <para><b>CacheMetadata</b> is a bool.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is False.</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("Caching")]
    [Description("Determines whether the provider caches table metadata to a file-based cache database.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [DefaultValue(false)]
    [DisplayName("Cache Metadata")]

    public bool CacheMetadata {
      get {
        return PropertyManagerInternal.J;
      }
        
      set {
        PropertyManagerInternal.J = value;
        SetValue("Cache Metadata", value);
      }
    }
    /// <summary>
    ///   Get or set CacheProvider based on connection string property "Cache Provider"
    /// </summary>
    /// <remarks>
    ///   <para><b>CacheProvider</b> is a string.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is .</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("Caching")]
    [Description("The namespace of an ADO.NET provider. The specified provider is used as the target database for all caching operations.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [DefaultValue("")]
    [DisplayName("Cache Provider")]

    public string CacheProvider {
      get {
        return PropertyManagerInternal.L;
      }
        
      set {
        PropertyManagerInternal.L = value;
        SetValue("Cache Provider", value);
      }
    }
    /// <summary>
    ///   Get or set CacheTolerance based on connection string property "Cache Tolerance"
    /// </summary>
    /// <remarks>
    ///   <para><b>CacheTolerance</b> is a int.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is 600.</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("Caching")]
    [Description("The tolerance, in seconds, for stale data in the specified cache database.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [DefaultValue(600)]
    [DisplayName("Cache Tolerance")]

    public int CacheTolerance {
      get {
        return PropertyManagerInternal.yx;
      }
        
      set {
        PropertyManagerInternal.yx = value;
        SetValue("Cache Tolerance", value);
      }
    }
    /// <summary>
    ///   Get or set CallbackURL based on connection string property "Callback URL"
    /// </summary>
    /// <remarks>
    ///   <para><b>CallbackURL</b> is a string.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is .</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("OAuth")]
    [Description("The URL users return to after authenticating to Microsoft Excel Online via OAuth.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [DefaultValue("")]
    [DisplayName("Callback URL")]

    public string CallbackURL {
      get {
        return PropertyManagerInternal.V;
      }
        
      set {
        PropertyManagerInternal.V = value;
        SetValue("Callback URL", value);
      }
    }
    /// <summary>
    ///   Get or set DefaultDomain based on connection string property "Default Domain"
    /// </summary>
    /// <remarks>
    ///   <para><b>DefaultDomain</b> is a string.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is .</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("")]
    [Description("This property is used for the Oracle Database Gateway for ODBC.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [DefaultValue("")]
    [DisplayName("Default Domain")]

    public string DefaultDomain {
      get {
        return PropertyManagerInternal.p;
      }
        
      set {
        PropertyManagerInternal.p = value;
        SetValue("Default Domain", value);
      }
    }
    /// <summary>
    ///   Get or set DefineTables based on connection string property "Define Tables"
    /// </summary>
    /// <remarks>
    ///   <para><b>DefineTables</b> is a string.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is .</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("Connection")]
    [DefaultValue("")]
    [Description("Assign table names to ranges.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [DisplayName("Define Tables")]

    public string DefineTables {
      get {
        return PropertyManagerInternal.c;
      }
        
      set {
        PropertyManagerInternal.c = value;
        SetValue("Define Tables", value);
      }
    }
    /// <summary>
    ///   Get or set Drive based on connection string property "Drive"
    /// </summary>
    /// <remarks>
    ///   <para><b>Drive</b> is a string.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is .</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("Connection")]
    [DefaultValue("")]
    [Description("The Id of the drive.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [DisplayName("Drive")]

    public string Drive {
      get {
        return PropertyManagerInternal.j;
      }
        
      set {
        PropertyManagerInternal.j = value;
        SetValue("Drive", value);
      }
    }
    /// <summary>
    ///   Get or set EnableForeignKeyDetection based on connection string property "Enable Foreign Key Detection"
    /// </summary>
    /// <remarks>
    ///   <para><b>EnableForeignKeyDetection</b> is a bool.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is False.</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("")]
    [Description("Whether to detect the foreign keys in ODBC.")]
    [DefaultValue(false)]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [DisplayName("Enable Foreign Key Detection")]

    public bool EnableForeignKeyDetection {
      get {
        return PropertyManagerInternal.yz;
      }
        
      set {
        PropertyManagerInternal.yz = value;
        SetValue("Enable Foreign Key Detection", value);
      }
    }
    /// <summary>
    ///   Get or set FirewallPassword based on connection string property "Firewall Password"
    /// </summary>
    /// <remarks>
    ///   <para><b>FirewallPassword</b> is a string.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is .</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("Firewall")]
    [Description("Specifies the password of the user account authenticating to a proxy-based firewall.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [PasswordPropertyText(true)]
    [DefaultValue("")]
    [DisplayName("Firewall Password")]

    public string FirewallPassword {
      get {
        return PropertyManagerInternal.b;
      }
        
      set {
        PropertyManagerInternal.b = value;
        SetValue("Firewall Password", value);
      }
    }
    /// <summary>
    ///   Get or set FirewallPort based on connection string property "Firewall Port"
    /// </summary>
    /// <remarks>
    ///   <para><b>FirewallPort</b> is a int.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is 0.</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("Firewall")]
    [Description("Specifies the TCP port to be used for a proxy-based firewall.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [DefaultValue(0)]
    [DisplayName("Firewall Port")]

    public int FirewallPort {
      get {
        return PropertyManagerInternal.l;
      }
        
      set {
        PropertyManagerInternal.l = value;
        SetValue("Firewall Port", value);
      }
    }
    /// <summary>
    ///   Get or set FirewallServer based on connection string property "Firewall Server"
    /// </summary>
    /// <remarks>
    ///   <para><b>FirewallServer</b> is a string.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is .</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("Firewall")]
    [Description("Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [DefaultValue("")]
    [DisplayName("Firewall Server")]

    public string FirewallServer {
      get {
        return PropertyManagerInternal.a;
      }
        
      set {
        PropertyManagerInternal.a = value;
        SetValue("Firewall Server", value);
      }
    }
    /// <summary>
    ///   Get or set FirewallType based on connection string property "Firewall Type"
    /// </summary>
    /// <remarks>
    ///   <para><b>FirewallType</b> is a string.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is NONE.</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("Firewall")]
    [Description("Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [TypeConverter(typeof(ExcelOnlineConnectionStringBuilderConverter))]
    [CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
    [DefaultValue("NONE")]
    [DisplayName("Firewall Type")]

    public string FirewallType {
      get {
        return PropertyManagerInternal.H;
      }
        
      set {
        PropertyManagerInternal.H = value;
        SetValue("Firewall Type", value);
      }
    }
    /// <summary>
    ///   Get or set FirewallUser based on connection string property "Firewall User"
    /// </summary>
    /// <remarks>
    ///   <para><b>FirewallUser</b> is a string.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is .</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("Firewall")]
    [Description("Identifies the user ID of the account authenticating to a proxy-based firewall.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [DefaultValue("")]
    [DisplayName("Firewall User")]

    public string FirewallUser {
      get {
        return PropertyManagerInternal.T;
      }
        
      set {
        PropertyManagerInternal.T = value;
        SetValue("Firewall User", value);
      }
    }
    /// <summary>
    ///   Get or set Header based on connection string property "Header"
    /// </summary>
    /// <remarks>
    ///   <para><b>Header</b> is a bool.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is True.</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("")]
    [Description("Indicates whether or not the provider should detect column names from the first row.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [DefaultValue(true)]
    [DisplayName("Header")]

    public bool Header {
      get {
        return PropertyManagerInternal.h;
      }
        
      set {
        PropertyManagerInternal.h = value;
        SetValue("Header", value);
      }
    }
    /// <summary>
    ///   Get or set IncludeDualTable based on connection string property "Include Dual Table"
    /// </summary>
    /// <remarks>
    ///   <para><b>IncludeDualTable</b> is a bool.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is False.</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("")]
    [Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [DefaultValue(false)]
    [DisplayName("Include Dual Table")]

    public bool IncludeDualTable {
      get {
        return PropertyManagerInternal.q;
      }
        
      set {
        PropertyManagerInternal.q = value;
        SetValue("Include Dual Table", value);
      }
    }
    /// <summary>
    ///   Get or set IncludeSharePointSites based on connection string property "Include Share Point Sites"
    /// </summary>
    /// <remarks>
    ///   <para><b>IncludeSharePointSites</b> is a bool.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is False.</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("Connection")]
    [Description("Whether to retrieve drives for all SharePoint sites when querying Drives view. If 'true' the provider will retrieve all Site IDs recursively and for each of them issue a separate call to get their drives. Therefore, be aware that setting this property to 'true' may decrease performance for the Drives view. Note that the SharePointAccessToken or OAuthJWTCert connection property must be specified to query the SharePointSites view and other views if IncludeSharePointSites is set to 'true' when using the CLIENT OAuthGrantType or the AzureServicePrincipal AuthScheme.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [DefaultValue(false)]
    [DisplayName("Include Share Point Sites")]

    public bool IncludeSharePointSites {
      get {
        return PropertyManagerInternal.s;
      }
        
      set {
        PropertyManagerInternal.s = value;
        SetValue("Include Share Point Sites", value);
      }
    }
    /// <summary>
    ///   Get or set InitiateOAuth based on connection string property "Initiate OAuth"
    /// </summary>
    /// <remarks>
    ///   <para><b>InitiateOAuth</b> is a string.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is GETANDREFRESH.</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("OAuth")]
    [Description("Specifies the process for obtaining or refreshing the OAuth access token, which maintains user access while an authenticated, authorized user is working.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [TypeConverter(typeof(ExcelOnlineConnectionStringBuilderConverter))]
    [CandidateValue("OFF,REFRESH,GETANDREFRESH")]
    [DefaultValue("GETANDREFRESH")]
    [DisplayName("Initiate OAuth")]

    public string InitiateOAuth {
      get {
        return PropertyManagerInternal.za;
      }
        
      set {
        PropertyManagerInternal.za = value;
        SetValue("Initiate OAuth", value);
      }
    }
    /// <summary>
    ///   Get or set LimitKeySize based on connection string property "Limit Key Size"
    /// </summary>
    /// <remarks>
    ///   <para><b>LimitKeySize</b> is a int.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is 255.</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("")]
    [Description("The maximum length of a primary key column.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [DefaultValue(255)]
    [DisplayName("Limit Key Size")]

    public int LimitKeySize {
      get {
        return PropertyManagerInternal.zb;
      }
        
      set {
        PropertyManagerInternal.zb = value;
        SetValue("Limit Key Size", value);
      }
    }
    /// <summary>
    ///   Get or set Location based on connection string property "Location"
    /// </summary>
    /// <remarks>
    ///   <para><b>Location</b> is a string.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is %APPDATA%\CData\ExcelOnline Data Provider\Schema.</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("Schema")]
    [Description("Specifies the location of a directory containing schema files that define tables, views, and stored procedures. Depending on your service's requirements, this may be expressed as either an absolute path or a relative path.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [Editor(typeof(FolderSelector), typeof(UITypeEditor))]
    [DefaultValue("%APPDATA%\\EvdeFen\\ExcelOnline Data Provider\\Schema")]
    [DisplayName("Location")]

    public string Location {
      get {
        return PropertyManagerInternal.o;
      }
        
      set {
        PropertyManagerInternal.o = value;
        SetValue("Location", value);
      }
    }
    /// <summary>
    ///   Get or set Logfile based on connection string property "Logfile"
    /// </summary>
    /// <remarks>
    ///   <para><b>Logfile</b> is a string.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is .</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("Logging")]
    [Description("Specifes the file path to the log file where the provider records its activities, such as authentication, query execution, and connection details.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [Editor(typeof(FileSelector), typeof(UITypeEditor))]
    [DefaultValue("")]
    [DisplayName("Logfile")]

    public string Logfile {
      get {
        return PropertyManagerInternal.i;
      }
        
      set {
        PropertyManagerInternal.i = value;
        SetValue("Logfile", value);
      }
    }
    /// <summary>
    ///   Get or set LogModules based on connection string property "Log Modules"
    /// </summary>
    /// <remarks>
    ///   <para><b>LogModules</b> is a string.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is .</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("Logging")]
    [Description("Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [DefaultValue("")]
    [DisplayName("Log Modules")]

    public string LogModules {
      get {
        return PropertyManagerInternal.u;
      }
        
      set {
        PropertyManagerInternal.u = value;
        SetValue("Log Modules", value);
      }
    }
    /// <summary>
    ///   Get or set MapBigintToVarchar based on connection string property "Map Bigint To Varchar"
    /// </summary>
    /// <remarks>
    ///   <para><b>MapBigintToVarchar</b> is a bool.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is False.</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("")]
    [Description("This property controls whether or not the bigint type maps to SQL_VARCHAR instead of SQL_BIGINT. This property is false by default.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [DefaultValue(false)]
    [DisplayName("Map Bigint To Varchar")]

    public bool MapBigintToVarchar {
      get {
        return PropertyManagerInternal.Y;
      }
        
      set {
        PropertyManagerInternal.Y = value;
        SetValue("Map Bigint To Varchar", value);
      }
    }
    /// <summary>
    ///   Get or set MapToInt based on connection string property "Map To Int"
    /// </summary>
    /// <remarks>
    ///   <para><b>MapToInt</b> is a bool.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is False.</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("")]
    [Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. This property is false by default.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [DefaultValue(false)]
    [DisplayName("Map To Int")]

    public bool MapToInt {
      get {
        return PropertyManagerInternal.N;
      }
        
      set {
        PropertyManagerInternal.N = value;
        SetValue("Map To Int", value);
      }
    }
    /// <summary>
    ///   Get or set MapToLongVarchar based on connection string property "Map To Long Varchar"
    /// </summary>
    /// <remarks>
    ///   <para><b>MapToLongVarchar</b> is a string.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is -1.</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("")]
    [Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [DefaultValue("-1")]
    [DisplayName("Map To Long Varchar")]

    public string MapToLongVarchar {
      // This is a string, not an int, although its default "-1" looks numeric. The text is stored
      // and emitted as given.
      get {
        return PropertyManagerInternal.zc;
      }
        
      set {
        PropertyManagerInternal.zc = value;
        SetValue("Map To Long Varchar", value);
      }
    }
    /// <summary>
    ///   Get or set MapToWVarchar based on connection string property "Map To WVarchar"
    /// </summary>
    /// <remarks>
    ///   <para><b>MapToWVarchar</b> is a bool.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is True.</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("")]
    [Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. This property is set by default.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [DefaultValue(true)]
    [DisplayName("Map To WVarchar")]

    public bool MapToWVarchar {
      get {
        return PropertyManagerInternal.zh;
      }
        
      set {
        PropertyManagerInternal.zh = value;
        SetValue("Map To WVarchar", value);
      }
    }
    /// <summary>
    ///   Get or set MaximumColumnSize based on connection string property "Maximum Column Size"
    /// </summary>
    /// <remarks>
    ///   <para><b>MaximumColumnSize</b> is a int.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is 16000.</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("")]
    [Description("The maximum column size.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [DefaultValue(16000)]
    [DisplayName("Maximum Column Size")]

    public int MaximumColumnSize {
      get {
        return PropertyManagerInternal.e;
      }
        
      set {
        PropertyManagerInternal.e = value;
        SetValue("Maximum Column Size", value);
      }
    }
    /// <summary>
    ///   Get or set MaxLogFileCount based on connection string property "Max Log File Count"
    /// </summary>
    /// <remarks>
    ///   <para><b>MaxLogFileCount</b> is a int.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is -1.</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("Logging")]
    [Description("Specifies the maximum number of log files the provider retains. When the limit is reached, the oldest log file is deleted to make space for a new one.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [DefaultValue(-1)]
    [DisplayName("Max Log File Count")]

    public int MaxLogFileCount {
      get {
        return PropertyManagerInternal.k;
      }
        
      set {
        PropertyManagerInternal.k = value;
        SetValue("Max Log File Count", value);
      }
    }
    /// <summary>
    ///   Get or set MaxLogFileSize based on connection string property "Max Log File Size"
    /// </summary>
    /// <remarks>
    ///   <para><b>MaxLogFileSize</b> is a string.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is 100MB.</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("Logging")]
    [Description("Specifies the maximum size of a single log file in bytes. For example, '10 MB'. When the file reaches the limit, the provider creates a new log file with the date and time appended to the name.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [DefaultValue("100MB")]
    [DisplayName("Max Log File Size")]

    public string MaxLogFileSize {
      get {
        return PropertyManagerInternal.d;
      }
        
      set {
        PropertyManagerInternal.d = value;
        SetValue("Max Log File Size", value);
      }
    }
    /// <summary>
    ///   Get or set MaxRows based on connection string property "Max Rows"
    /// </summary>
    /// <remarks>
    ///   <para><b>MaxRows</b> is a int.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is -1.</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("")]
    [Description("Specifies the maximum rows returned for queries without aggregation or GROUP BY.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [DefaultValue(-1)]
    [DisplayName("Max Rows")]

    public int MaxRows {
      get {
        return PropertyManagerInternal.F;
      }
        
      set {
        PropertyManagerInternal.F = value;
        SetValue("Max Rows", value);
      }
    }
    /// <summary>
    ///   Get or set OAuthAccessToken based on connection string property "OAuth Access Token"
    /// </summary>
    /// <remarks>
    ///   <para><b>OAuthAccessToken</b> is a string.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is .</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("OAuth")]
    [Description("A token received after authentication to the OAuth network, granting the user access.  The access token is used in place of the user's login ID and password, which stay on the server.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [MyBrowsable]
    [DefaultValue("")]
    [DisplayName("OAuth Access Token")]

    public string OAuthAccessToken {
      get {
        return PropertyManagerInternal.zi;
      }
        
      set {
        PropertyManagerInternal.zi = value;
        SetValue("OAuth Access Token", value);
      }
    }
    /// <summary>
    ///   Get or set OAuthClientId based on connection string property "OAuth Client Id"
    /// </summary>
    /// <remarks>
    ///   <para><b>OAuthClientId</b> is a string.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is .</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("OAuth")]
    [Description("Specifies the client Id that was assigned the custom OAuth application was created. (Also known as the consumer key.) This ID registers the custom application with the OAuth authorization server.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [DefaultValue("")]
    [DisplayName("OAuth Client Id")]

    public string OAuthClientId {
      get {
        return PropertyManagerInternal.Q;
      }
        
      set {
        PropertyManagerInternal.Q = value;
        SetValue("OAuth Client Id", value);
      }
    }
    /// <summary>
    ///   Get or set OAuthClientSecret based on connection string property "OAuth Client Secret"
    /// </summary>
    /// <remarks>
    ///   <para><b>OAuthClientSecret</b> is a string.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is .</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("OAuth")]
    [Description("Specifies the client secret that was assigned when the custom OAuth application was created. (Also known as the consumer secret ). This secret registers the custom application with the OAuth authorization server.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [DefaultValue("")]
    [DisplayName("OAuth Client Secret")]

    public string OAuthClientSecret {
      get {
        return PropertyManagerInternal.zj;
      }
        
      set {
        PropertyManagerInternal.zj = value;
        SetValue("OAuth Client Secret", value);
      }
    }
    /// <summary>
    ///   Get or set OAuthExpiresIn based on connection string property "OAuth Expires In"
    /// </summary>
    /// <remarks>
    ///   <para><b>OAuthExpiresIn</b> is a string.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is .</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("OAuth")]
    [Description("Specifies the duration in seconds, of an OAuth Access Token's lifetime. The token can be reissued to keep access alive as long as the user keeps working.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [DefaultValue("")]
    [DisplayName("OAuth Expires In")]

    public string OAuthExpiresIn {
      get {
        string ret = PropertyManagerInternal.z;
        return ret;
      }
        
      set {
        PropertyManagerInternal.z = value;
        SetValue("OAuth Expires In", value);
      }
    }
    /// <summary>
    ///   Get or set OAuthGrantType based on connection string property "OAuth Grant Type"
    /// </summary>
    /// <remarks>
    ///   <para><b>OAuthGrantType</b> is a string.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is CODE.</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("OAuth")]
    [Description("Specifies the grant type for the chosen OAuth flow.  This value should be the same as the grant_type that was set during OAuth custom application creation.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [TypeConverter(typeof(ExcelOnlineConnectionStringBuilderConverter))]
    [CandidateValue("CODE,CLIENT,PASSWORD")]
    [DefaultValue("CODE")]
    [DisplayName("OAuth Grant Type")]

    public string OAuthGrantType {
      get {
        return PropertyManagerInternal.Wy;
      }
        
      set {
        PropertyManagerInternal.Wy = value;
        SetValue("OAuth Grant Type", value);
      }
    }
    /// <summary>
    ///   Get or set OAuthJWTCert based on connection string property "OAuth JWT Cert"
    /// </summary>
    /// <remarks>
    ///   <para><b>OAuthJWTCert</b> is a string.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is .</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("JWT OAuth")]
    [Description("The JWT Certificate store.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(UITypeEditor))]
    [DefaultValue("")]
    [DisplayName("OAuth JWT Cert")]

    public string OAuthJWTCert {
      get {
        return PropertyManagerInternal.WW;
      }
        
      set {
        PropertyManagerInternal.WW = value;
        SetValue("OAuth JWT Cert", value);
      }
    }
    /// <summary>
    ///   Get or set OAuthJWTCertPassword based on connection string property "OAuth JWT Cert Password"
    /// </summary>
    /// <remarks>
    ///   <para><b>OAuthJWTCertPassword</b> is a string.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is .</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("JWT OAuth")]
    [Description("The password for the OAuth JWT certificate used to access a certificate store that requires a password. If the certificate store does not require a password, leave this property blank.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [PasswordPropertyText(true)]
    [DefaultValue("")]
    [DisplayName("OAuth JWT Cert Password")]

    public string OAuthJWTCertPassword {
      get {
        return PropertyManagerInternal.WG;
      }
        
      set {
        PropertyManagerInternal.WG = value;
        SetValue("OAuth JWT Cert Password", value);
      }
    }
    /// <summary>
    ///   Get or set OAuthJWTCertSubject based on connection string property "OAuth JWT Cert Subject"
    /// </summary>
    /// <remarks>
    ///   <para><b>OAuthJWTCertSubject</b> is a string.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is *.</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("JWT OAuth")]
    [Description("The subject of the OAuth JWT certificate used to locate a matching certificate in the store. Supports partial matches and the wildcard '*' to select the first certificate.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [DefaultValue("*")]
    [DisplayName("OAuth JWT Cert Subject")]

    public string OAuthJWTCertSubject {
      get {
        return PropertyManagerInternal.WE;
      }
        
      set {
        PropertyManagerInternal.WE = value;
        SetValue("OAuth JWT Cert Subject", value);
      }
    }
    /// <summary>
    ///   Get or set OAuthJWTCertType based on connection string property "OAuth JWT Cert Type"
    /// </summary>
    /// <remarks>
    ///   <para><b>OAuthJWTCertType</b> is a string.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is USER.</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("JWT OAuth")]
    [Description("The type of key store containing the JWT Certificate.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [TypeConverter(typeof(ExcelOnlineConnectionStringBuilderConverter))]
    [CandidateValue("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB,BCFKSFILE,BCFKSBLOB")]
    [DefaultValue("USER")]
    [DisplayName("OAuth JWT Cert Type")]

    public string OAuthJWTCertType {
      get {
        return PropertyManagerInternal.Wr;
      }
        
      set {
        PropertyManagerInternal.Wr = value;
        SetValue("OAuth JWT Cert Type", value);
      }
    }
    /// <summary>
    ///   Get or set OAuthJWTIssuer based on connection string property "OAuth JWT Issuer"
    /// </summary>
    /// <remarks>
    ///   <para><b>OAuthJWTIssuer</b> is a string.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is .</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("JWT OAuth")]
    [Description("The issuer of the Java Web Token.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [DefaultValue("")]
    [DisplayName("OAuth JWT Issuer")]

    public string OAuthJWTIssuer {
      get {
        return PropertyManagerInternal.Wf;
      }
        
      set {
        PropertyManagerInternal.Wf = value;
        SetValue("OAuth JWT Issuer", value);
      }
    }
    /// <summary>
    ///   Get or set OAuthJWTSubject based on connection string property "OAuth JWT Subject"
    /// </summary>
    /// <remarks>
    ///   <para><b>OAuthJWTSubject</b> is a string.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is .</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("JWT OAuth")]
    [Description("The user subject for which the application is requesting delegated access.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [DefaultValue("")]
    [DisplayName("OAuth JWT Subject")]

    public string OAuthJWTSubject {
      get {
        return PropertyManagerInternal.Wx;
      }
        
      set {
        PropertyManagerInternal.Wx = value;
        SetValue("OAuth JWT Subject", value);
      }
    }
    /// <summary>
    ///   Get or set OAuthRefreshToken based on connection string property "OAuth Refresh Token"
    /// </summary>
    /// <remarks>
    ///   <para><b>OAuthRefreshToken</b> is a string.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is .</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("OAuth")]
    [Description("Gets and refreshes the currently-active OAuth Access Token.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [DefaultValue("")]
    [DisplayName("OAuth Refresh Token")]

    public string OAuthRefreshToken {
      get {
        return PropertyManagerInternal.WL;
      }
        
      set {
        PropertyManagerInternal.WL = value;
        SetValue("OAuth Refresh Token", value);
      }
    }
    /// <summary>
    ///   Get or set OAuthSettingsLocation based on connection string property "OAuth Settings Location"
    /// </summary>
    /// <remarks>
    ///   <para><b>OAuthSettingsLocation</b> is a string.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is registry://%DSN%.</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("OAuth")]
    [Description("Specifies the location of the settings file where OAuth values are saved. Storing OAuth settings in a central location avoids the need for users to enter OAuth connection properties manually each time they log in. It also enables credentials to be shared across connections or processes.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [Editor(typeof(FileSelector), typeof(UITypeEditor))]
    [DefaultValue(@"registry://%DSN%")]
    [DisplayName("OAuth Settings Location")]

    public string OAuthSettingsLocation {
      get {
        return PropertyManagerInternal.WV;
      }
        
      set {
        PropertyManagerInternal.WV = value;
        SetValue("OAuth Settings Location", value);
      }
    }
    /// <summary>
    ///   Get or set OAuthTokenTimestamp based on connection string property "OAuth Token Timestamp"
    /// </summary>
    /// <remarks>
    ///   <para><b>OAuthTokenTimestamp</b> is a string.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is .</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("OAuth")]
    [Description("Displays a Unix epoch timestamp in milliseconds that shows how long ago the current Access Token was created.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [DefaultValue("")]
    [DisplayName("OAuth Token Timestamp")]

    public string OAuthTokenTimestamp {
      get {
        return PropertyManagerInternal.Wp;
      }
        
      set {
        PropertyManagerInternal.Wp = value;
        SetValue("OAuth Token Timestamp", value);
      }
    }
    /// <summary>
    ///   Get or set OAuthVerifier based on connection string property "OAuth Verifier"
    /// </summary>
    /// <remarks>
    ///   <para><b>OAuthVerifier</b> is a string.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is .</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("OAuth")]
    [Description("Specifies a verifier code returned from the OAuthAuthorizationURL . Used when authenticating to OAuth on a headless server, where a browser can't be launched. Requires both OAuthSettingsLocation and OAuthVerifier to be set.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [DefaultValue("")]
    [DisplayName("OAuth Verifier")]

    public string OAuthVerifier {
      get {
        return PropertyManagerInternal.Wc;
      }
        
      set {
        PropertyManagerInternal.Wc = value;
        SetValue("OAuth Verifier", value);
      }
    }
    /// <summary>
    ///   Get or set Offline based on connection string property "Offline"
    /// </summary>
    /// <remarks>
    ///   <para><b>Offline</b> is a bool.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is False.</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("Caching")]
    [Description("Get the data from the specified cache database instead of live Microsoft Excel Online data.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [DefaultValue(false)]
    [DisplayName("Offline")]

    public bool Offline {
      get {
        return PropertyManagerInternal.zk;
      }
        
      set {
        PropertyManagerInternal.zk = value;
        SetValue("Offline", value);
      }
    }
    /// <summary>
    ///   Get or set Other based on connection string property "Other"
    /// </summary>
    /// <remarks>
    ///   <para><b>Other</b> is a string.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is .</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("")]
    [Description("Specifies additional hidden properties for specific use cases. These are not required for typical provider functionality. Use a semicolon-separated list to define multiple properties.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [DefaultValue("")]
    [DisplayName("Other")]

    public string Other {
      get {
        return PropertyManagerInternal.Wj;
      }
        
      set {
        PropertyManagerInternal.Wj = value;
        SetValue("Other", value);
      }
    }
    /// <summary>
    ///   Get or set Pagesize based on connection string property "Pagesize"
    /// </summary>
    /// <remarks>
    ///   <para><b>Pagesize</b> is a int.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is -1.</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("")]
    [Description("The maximum number of results to return per page from Microsoft Excel Online when UsePagination is True.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [DefaultValue(-1)]
    [DisplayName("Pagesize")]

    public int Pagesize {
      get {
        return PropertyManagerInternal.zn;
      }
        
      set {
        PropertyManagerInternal.zn = value;
        SetValue("Pagesize", value);
      }
    }
    /// <summary>
    ///   Get or set ProxyAuthScheme based on connection string property "Proxy Auth Scheme"
    /// </summary>
    /// <remarks>
    ///   <para><b>ProxyAuthScheme</b> is a string.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is BASIC.</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("Proxy")]
    [Description("Specifies the authentication method the provider uses when authenticating to the proxy server specified in the ProxyServer connection property.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [TypeConverter(typeof(ExcelOnlineConnectionStringBuilderConverter))]
    [CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
    [DefaultValue("BASIC")]
    [DisplayName("Proxy Auth Scheme")]

    public string ProxyAuthScheme {
      get {
        return PropertyManagerInternal.Wb;
      }
        
      set {
        PropertyManagerInternal.Wb = value;
        SetValue("Proxy Auth Scheme", value);
      }
    }
    /// <summary>
    ///   Get or set ProxyAutoDetect based on connection string property "Proxy Auto Detect"
    /// </summary>
    /// <remarks>
    ///   <para><b>ProxyAutoDetect</b> is a bool.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is True.</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("Proxy")]
    [Description("Specifies whether the provider checks your system proxy settings for existing proxy server configurations, rather than using a manually specified proxy server.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [DefaultValue(true)]
    [DisplayName("Proxy Auto Detect")]

    public bool ProxyAutoDetect {
      get {
        return PropertyManagerInternal.zo;
      }
        
      set {
        PropertyManagerInternal.zo = value;
        SetValue("Proxy Auto Detect", value);
      }
    }
    /// <summary>
    ///   Get or set ProxyExceptions based on connection string property "Proxy Exceptions"
    /// </summary>
    /// <remarks>
    ///   <para><b>ProxyExceptions</b> is a string.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is .</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("Proxy")]
    [Description("A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the proxy server set in the ProxyServer connection property.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [DefaultValue("")]
    [DisplayName("Proxy Exceptions")]

    public string ProxyExceptions {
      get {
        return PropertyManagerInternal.Wa;
      }
        
      set {
        PropertyManagerInternal.Wa = value;
        SetValue("Proxy Exceptions", value);
      }
    }
    /// <summary>
    ///   Get or set ProxyPassword based on connection string property "Proxy Password"
    /// </summary>
    /// <remarks>
    ///   <para><b>ProxyPassword</b> is a string.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is .</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("Proxy")]
    [Description("The password associated with the user specified in the ProxyUser connection property.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [PasswordPropertyText(true)]
    [DefaultValue("")]
    [DisplayName("Proxy Password")]

    public string ProxyPassword {
      get {
        return PropertyManagerInternal.WH;
      }
        
      set {
        PropertyManagerInternal.WH = value;
        SetValue("Proxy Password", value);
      }
    }
    /// <summary>
    ///   Get or set ProxyPort based on connection string property "Proxy Port"
    /// </summary>
    /// <remarks>
    ///   <para><b>ProxyPort</b> is a int.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is 80.</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("Proxy")]
    [Description("The TCP port on your specified proxy server (set in the ProxyServer connection property) that has been reserved for routing HTTP traffic to and from the client.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [DefaultValue(80)]
    [DisplayName("Proxy Port")]

    public int ProxyPort {
      get {
        return PropertyManagerInternal.v;
      }
        
      set {
        PropertyManagerInternal.v = value;
        SetValue("Proxy Port", value);
      }
    }
    /// <summary>
    ///   Get or set ProxyServer based on connection string property "Proxy Server"
    /// </summary>
    /// <remarks>
    ///   <para><b>ProxyServer</b> is a string.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is .</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("Proxy")]
    [Description("The hostname or IP address of the proxy server that you want to route HTTP traffic through.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [DefaultValue("")]
    [DisplayName("Proxy Server")]

    public string ProxyServer {
      get {
        return PropertyManagerInternal.WT;
      }
        
      set {
        PropertyManagerInternal.WT = value;
        SetValue("Proxy Server", value);
      }
    }
    /// <summary>
    ///   Get or set ProxySSLType based on connection string property "Proxy SSL Type"
    /// </summary>
    /// <remarks>
    ///   <para><b>ProxySSLType</b> is a string.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is AUTO.</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("Proxy")]
    [Description("The SSL type to use when connecting to the proxy server specified in the ProxyServer connection property.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [TypeConverter(typeof(ExcelOnlineConnectionStringBuilderConverter))]
    [CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
    [DefaultValue("AUTO")]
    [DisplayName("Proxy SSL Type")]

    public string ProxySSLType {
      get {
        return PropertyManagerInternal.Wm;
      }
        
      set {
        PropertyManagerInternal.Wm = value;
        SetValue("Proxy SSL Type", value);
      }
    }
    /// <summary>
    ///   Get or set ProxyUser based on connection string property "Proxy User"
    /// </summary>
    /// <remarks>
    ///   <para><b>ProxyUser</b> is a string.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is .</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("Proxy")]
    [Description("The username of a user account registered with the proxy server specified in the ProxyServer connection property.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [DefaultValue("")]
    [DisplayName("Proxy User")]

    public string ProxyUser {
      get {
        return PropertyManagerInternal.Wo;
      }
        
      set {
        PropertyManagerInternal.Wo = value;
        SetValue("Proxy User", value);
      }
    }
    /// <summary>
    ///   Get or set PseudoColumns based on connection string property "Pseudo Columns"
    /// </summary>
    /// <remarks>
    ///   <para><b>PseudoColumns</b> is a string.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is .</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("")]
    [Description("Specifies the pseudocolumns to expose as table columns. Use the format 'TableName=ColumnName;TableName=ColumnName'. The default is an empty string, which disables this property.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [DefaultValue("")]
    [DisplayName("Pseudo Columns")]

    public string PseudoColumns {
      get {
        return PropertyManagerInternal.Wi;
      }
        
      set {
        PropertyManagerInternal.Wi = value;
        SetValue("Pseudo Columns", value);
      }
    }
    /// <summary>
    ///   Get or set Readonly based on connection string property "Readonly"
    /// </summary>
    /// <remarks>
    ///   <para><b>Readonly</b> is a bool.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is False.</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("")]
    [Description("Toggles read-only access to Microsoft Excel Online from the provider.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [DefaultValue(false)]
    [DisplayName("Readonly")]

    public bool Readonly {
      get {
        return PropertyManagerInternal.zq;
      }
        
      set {
        PropertyManagerInternal.zq = value;
        SetValue("Readonly", value);
      }
    }
    /// <summary>
    ///   Get or set RowScanDepth based on connection string property "Row Scan Depth"
    /// </summary>
    /// <remarks>
    ///   <para><b>RowScanDepth</b> is a int.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is 50.</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("")]
    [Description("The maximum number of rows to scan to look for the columns available in a table.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [DefaultValue(50)]
    [DisplayName("Row Scan Depth")]

    public int RowScanDepth {
      get {
        return PropertyManagerInternal.zr;
      }
        
      set {
        PropertyManagerInternal.zr = value;
        SetValue("Row Scan Depth", value);
      }
    }
    /// <summary>
    ///   Get or set RTK based on connection string property "RTK"
    /// </summary>
    /// <remarks>
    ///   <para><b>RTK</b> is a string.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is .</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("")]
    [Description("Specifies the runtime key for licensing the provider. If unset or invalid, the provider defaults to the standard licensing method. Use this property only in environments where the standard licensing method is unsupported or requires a runtime key.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [DefaultValue("")]
    [DisplayName("RTK")]

    public string RTK {
      get {
        string ret = PropertyManagerInternal.Wu;
        return ret;
      }
        
      set {
        PropertyManagerInternal.Wu = value;
        SetValue("RTK", value);
      }
    }
    /// <summary>
    ///   Get or set SharepointURL based on connection string property "Sharepoint URL"
    /// </summary>
    /// <remarks>
    ///   <para><b>SharepointURL</b> is a string.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is .</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("")]
    [Description("The base URL of your Sharepoint Server.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [DefaultValue("")]
    [DisplayName("Sharepoint URL")]

    public string SharepointURL {
      get {
        return PropertyManagerInternal.Wn;
      }
        
      set {
        PropertyManagerInternal.Wn = value;
        SetValue("Sharepoint URL", value);
      }
    }
    /// <summary>
    ///   Get or set ShowSharedDocuments based on connection string property "Show Shared Documents"
    /// </summary>
    /// <remarks>
    ///   <para><b>ShowSharedDocuments</b> is a bool.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is False.</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("")]
    [Description("Whether or not to show shared documents.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [DefaultValue(false)]
    [DisplayName("Show Shared Documents")]

    public bool ShowSharedDocuments {
      get {
        return PropertyManagerInternal.zs;
      }
        
      set {
        PropertyManagerInternal.zs = value;
        SetValue("Show Shared Documents", value);
      }
    }
    /// <summary>
    ///   Get or set SSLServerCert based on connection string property "SSL Server Cert"
    /// </summary>
    /// <remarks>
    ///   <para><b>SSLServerCert</b> is a string.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is .</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("SSL")]
    [Description("Specifies the certificate to be accepted from the server when connecting using TLS/SSL.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(UITypeEditor))]
    [DefaultValue("")]
    [DisplayName("SSL Server Cert")]

    public string SSLServerCert {
      get {
        return PropertyManagerInternal.Wd;
      }
        
      set {
        PropertyManagerInternal.Wd = value;
        SetValue("SSL Server Cert", value);
      }
    }
    /// <summary>
    ///   Get or set State based on connection string property "State"
    /// </summary>
    /// <remarks>
    ///   <para><b>State</b> is a string.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is .</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("OAuth")]
    [Description("Optional value for representing extra OAuth state information.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [PasswordPropertyText(true)]
    [DefaultValue("")]
    [DisplayName("State")]

    public string State {
      get {
        return PropertyManagerInternal.WS;
      }
        
      set {
        PropertyManagerInternal.WS = value;
        SetValue("State", value);
      }
    }
    /// <summary>
    ///   Get or set Tables based on connection string property "Tables"
    /// </summary>
    /// <remarks>
    ///   <para><b>Tables</b> is a string.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is .</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("Schema")]
    [Description("Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC .")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [DefaultValue("")]
    [DisplayName("Tables")]

    public string Tables {
      get {
        return PropertyManagerInternal.WQ;
      }
        
      set {
        PropertyManagerInternal.WQ = value;
        SetValue("Tables", value);
      }
    }
    /// <summary>
    ///   Get or set Timeout based on connection string property "Timeout"
    /// </summary>
    /// <remarks>
    ///   <para><b>Timeout</b> is a int.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is 60.</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("")]
    [Description("Specifies the maximum time, in seconds, that the provider waits for a server response before throwing a timeout error. The default is 60 seconds. Set to 0 to disable the timeout.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [DefaultValue(60)]
    [DisplayName("Timeout")]

    public int Timeout {
      get {
        return PropertyManagerInternal.zt;
      }
        
      set {
        PropertyManagerInternal.zt = value;
        SetValue("Timeout", value);
      }
    }
    /// <summary>
    ///   Get or set TypeDetectionScheme based on connection string property "Type Detection Scheme"
    /// </summary>
    /// <remarks>
    ///   <para><b>TypeDetectionScheme</b> is a string.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is RowScan.</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("")]
    [Description("Determines the method for identifying the data types of columns.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [TypeConverter(typeof(ExcelOnlineConnectionStringBuilderConverter))]
    [CandidateValue("None,RowScan,ColumnFormat")]
    [DefaultValue("RowScan")]
    [DisplayName("Type Detection Scheme")]

    public string TypeDetectionScheme {
      get {
        return PropertyManagerInternal.Wk;
      }
        
      set {
        PropertyManagerInternal.Wk = value;
        SetValue("Type Detection Scheme", value);
      }
    }
    /// <summary>
    ///   Get or set UpperCaseIdentifiers based on connection string property "Upper Case Identifiers"
    /// </summary>
    /// <remarks>
    ///   <para><b>UpperCaseIdentifiers</b> is a bool.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is False.</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("")]
    [Description("This property reports all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [DefaultValue(false)]
    [DisplayName("Upper Case Identifiers")]

    public bool UpperCaseIdentifiers {
      get {
        return PropertyManagerInternal.zu;
      }
        
      set {
        PropertyManagerInternal.zu = value;
        SetValue("Upper Case Identifiers", value);
      }
    }
    /// <summary>
    ///   Get or set UsePagination based on connection string property "Use Pagination"
    /// </summary>
    /// <remarks>
    ///   <para><b>UsePagination</b> is a bool.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is False.</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("")]
    [Description("Whether or  not the EvdeFen ADO.NET Provider for Microsoft Excel Online should use client side paging.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [DefaultValue(false)]
    [DisplayName("Use Pagination")]

    public bool UsePagination {
      get {
        return PropertyManagerInternal.zv;
      }
        
      set {
        PropertyManagerInternal.zv = value;
        SetValue("Use Pagination", value);
      }
    }
    /// <summary>
    ///   Get or set UserDefinedViews based on connection string property "User Defined Views"
    /// </summary>
    /// <remarks>
    ///   <para><b>UserDefinedViews</b> is a string.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is .</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("")]
    [Description("Specifies a filepath to a JSON configuration file defining custom views. The provider automatically detects and uses the views specified in this file.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [DefaultValue("")]
    [DisplayName("User Defined Views")]

    public string UserDefinedViews {
      get {
        return PropertyManagerInternal.Wz;
      }
        
      set {
        PropertyManagerInternal.Wz = value;
        SetValue("User Defined Views", value);
      }
    }
    /// <summary>
    ///   Get or set UseSandbox based on connection string property "Use Sandbox"
    /// </summary>
    /// <remarks>
    ///   <para><b>UseSandbox</b> is a bool.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is False.</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("Authentication")]
    [Description("A boolean indicating if you are using a sandbox account. The provider makes requests to the production environment by default.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [DefaultValue(false)]
    [DisplayName("Use Sandbox")]

    public bool UseSandbox {
      get {
        return PropertyManagerInternal.w;
      }
        
      set {
        PropertyManagerInternal.w = value;
        SetValue("Use Sandbox", value);
      }
    }
    /// <summary>
    ///   Get or set UseSearchAPI based on connection string property "Use Search API"
    /// </summary>
    /// <remarks>
    ///   <para><b>UseSearchAPI</b> is a bool.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is True.</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("")]
    [Description("Specifies whether the EvdeFen ADO.NET Provider for Microsoft Excel Online should use the /search(q='.xls') endpoint to locate and retrieve workbook files. When set to true (default) , the driver performs a targeted search to list only workbook files, improving efficiency in large directories. If set to false, all items are listed using the /children endpoint, and workbook files are filtered client-side.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [DefaultValue(true)]
    [DisplayName("Use Search API")]

    public bool UseSearchAPI {
      get {
        return PropertyManagerInternal.zw;
      }
        
      set {
        PropertyManagerInternal.zw = value;
        SetValue("Use Search API", value);
      }
    }
    /// <summary>
    ///   Get or set UseSimpleNames based on connection string property "Use Simple Names"
    /// </summary>
    /// <remarks>
    ///   <para><b>UseSimpleNames</b> is a bool.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is False.</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("")]
    [Description("Boolean determining if simple names should be used for tables and columns.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [DefaultValue(false)]
    [DisplayName("Use Simple Names")]

    public bool UseSimpleNames {
      get {
        return PropertyManagerInternal.zx;
      }
        
      set {
        PropertyManagerInternal.zx = value;
        SetValue("Use Simple Names", value);
      }
    }
    /// <summary>
    ///   Get or set ValueInputOption based on connection string property "Value Input Option"
    /// </summary>
    /// <remarks>
    ///   <para><b>ValueInputOption</b> is a string.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is UserEntered.</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("")]
    [Description("Determines how the provider parses values the user submits to Microsoft Excel Online.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [TypeConverter(typeof(ExcelOnlineConnectionStringBuilderConverter))]
    [CandidateValue("UserEntered,Raw")]
    [DefaultValue("UserEntered")]
    [DisplayName("Value Input Option")]

    public string ValueInputOption {
      get {
        return PropertyManagerInternal.Gy;
      }
        
      set {
        PropertyManagerInternal.Gy = value;
        SetValue("Value Input Option", value);
      }
    }
    /// <summary>
    ///   Get or set ValueRenderOption based on connection string property "Value Render Option"
    /// </summary>
    /// <remarks>
    ///   <para><b>ValueRenderOption</b> is a string.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is FormattedValue.</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("")]
    [Description("Determines how the provider renders values in the output.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [TypeConverter(typeof(ExcelOnlineConnectionStringBuilderConverter))]
    [CandidateValue("FormattedValue,UnformattedValue,Formula")]
    [DefaultValue("FormattedValue")]
    [DisplayName("Value Render Option")]

    public string ValueRenderOption {
      get {
        return PropertyManagerInternal.GW;
      }
        
      set {
        PropertyManagerInternal.GW = value;
        SetValue("Value Render Option", value);
      }
    }
    /// <summary>
    ///   Get or set Verbosity based on connection string property "Verbosity"
    /// </summary>
    /// <remarks>
    ///   <para><b>Verbosity</b> is a string.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is 1.</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("Logging")]
    [Description("Specifies the verbosity level of the log file, which controls the amount of detail logged. Supported values range from 1 to 5.")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [DefaultValue("1")]
    [DisplayName("Verbosity")]

    public string Verbosity {
      // This is a string property. "1" is text, and the documented 1 to 5 range is not checked
      // here.
      get {
        return PropertyManagerInternal.GG;
      }
        
      set {
        PropertyManagerInternal.GG = value;
        SetValue("Verbosity", value);
      }
    }
    /// <summary>
    ///   Get or set Views based on connection string property "Views"
    /// </summary>
    /// <remarks>
    ///   <para><b>Views</b> is a string.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is .</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("Schema")]
    [Description("Optional setting that restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC .")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [DefaultValue("")]
    [DisplayName("Views")]

    public string Views {
      get {
        return PropertyManagerInternal.GE;
      }
        
      set {
        PropertyManagerInternal.GE = value;
        SetValue("Views", value);
      }
    }
    /// <summary>
    ///   Get or set Workbook based on connection string property "Workbook"
    /// </summary>
    /// <remarks>
    ///   <para><b>Workbook</b> is a string.</para>
    ///   <para>It has max size of 0.</para>
    ///   <para>The default value is .</para>
    ///   <para>This member supports the .NET Framework infrastructure and is not intended to be used directly from your code.</para>
    /// </remarks>
    [Category("Connection")]
    [Description("The name or Id of the workbook.")]
    [DefaultValue("")]
    [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
    [DisplayName("Workbook")]

    public string Workbook {
      get {
        return PropertyManagerInternal.Gr;
      }
        
      set {
        PropertyManagerInternal.Gr = value;
        SetValue("Workbook", value);
      }
    }

    /// <summary>
    /// Gets or sets the value associated with the specified key.
    /// </summary>
    /// <param name="key">The key of the item to get or set.</param>
    /// <returns>The value of the item with the specified key.</returns>
    public override object this[string key]
    {
      get
      {
        // Reads go through TryGetValue, so keys are matched after whitespace removal and
        // lower-casing. "Max Rows", "maxrows" and "MAXROWS" all resolve to the same entry.
        object temp = null;
        if (TryGetValue(key, out temp))
        {
          // An undocumented key that is known but never set still counts as found and returns null
          // here instead of throwing.
          return temp;
        }
        else
          throw InvalidKeyword(key);
      }
      set
      {
        // TrySetValue returns false both for unknown keys and for documented keys refused by the
        // check on their display-cased name. Either case surfaces as the same ArgumentException.
        if (!TrySetValue(key, value))
          throw InvalidKeyword(key);
      }
    }

    /// <summary>
    /// Clears the contents of the instance.
    /// </summary>
    public override void Clear()
    {
      base.Clear();
      // Only this class's stores are reset. The manager is kept but reset in place, and the two
      // dictionaries are dropped so they are recreated empty on next access.
      PropertyManagerInternal.S();
      _undocumentedProperties = null;
      _userInputProperties = null;
    }

    /// <summary>
    /// Gets an System.Collections.ICollection that contains the keys in the ExcelOnlineConnectionStringBuilder.
    /// </summary>
    /// <returns>An System.Collections.ICollection that contains the keys in the ExcelOnlineConnectionStringBuilder object.</returns>
    public override ICollection Keys
    {
      get
      {
        // This is built once from whichever manager exists at first access. A later platform
        // change in the ConnectionString setter does not rebuild this list.
        if (_validKeyWords == null)
        {
          List<string> tempKeyWordImage = PropertyManagerInternal.E();
          // The list is copied into an array, so later changes to the manager's list do not show
          // through, and callers cannot modify the collection.
          _validKeyWords = new ReadOnlyCollection<string>(tempKeyWordImage.ToArray());
        }

        return _validKeyWords;
      }
    }

    /// <summary>
    /// Removes the entry with the specified key from the ExcelOnlineConnectionStringBuilder.
    /// </summary>
    /// <param name="key">The key of the key/value pair to be removed from the connection string in this ExcelOnlineConnectionStringBuilder.</param>
    /// <returns>true if the key existed within the connection string and was removed; false if the key did not exist.</returns>
    public override bool Remove(string key)
    {
      if (UndocumentedProperties.Remove(regex.Replace(key, string.Empty).ToLowerInvariant()))
      {
        return true;
      }
      // Both stores must succeed. The manager removal runs only when the base removal succeeded,
      // so a key present only in the manager is not removed from it and the method returns false.
      string displayName = PropertyManagerInternal.B(regex.Replace(key, string.Empty).ToLowerInvariant());
      key = string.IsNullOrEmpty(displayName) ? key : displayName;
      if (base.Remove(key) && PropertyManagerInternal.R(key))
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Indicates whether the specified key exists in this butlder.
    /// </summary>
    /// <param name="keyword">The key to locate in the System.Data.Common.DbConnectionStringBuilder.</param>
    /// <returns>true if the key exists in thebuilder; otherwise false.</returns>
    public override bool ContainsKey(string keyword)
    {
      // The manager is asked first. Documented keywords count as present even when they were never
      // assigned and the base dictionary has no entry for them.
      if (PropertyManagerInternal.m(keyword))
      {
        return true;
      }

      return base.ContainsKey(keyword);
    }

    /// <summary>
    /// The platform name is taken from the text after the marker's "=" up to the next ";". For
    /// example, "EvdeFenApp=excel;Workbook=x" yields "excel". The lookup uses
    /// String.IndexOf(string), which is case-sensitive and culture-sensitive, so other casings of
    /// the marker fall back to "odbc".
    /// </summary>
    private static string GetPlatform(string connString)
    {
      string provider = "odbc";

      int start = connString.IndexOf("EvdeFenApp");
      int length = "EvdeFenApp".Length;
      // The character after the marker must be a space or "=", so a longer key that merely begins
      // with the marker is not taken for it. A marker at the very end of the text also fails this
      // test and yields "odbc".
      if (start > -1 && start + length < connString.Length && (connString[start + length] == ' ' || connString[start + length] == '='))
      {
        // The search for ";" starts at the marker, so a semicolon earlier in the string does not
        // cut this value short.
        int end = connString.IndexOf(";", start);
        string platformString = string.Empty;
        if (end > -1)
        {
          platformString = connString.Substring(start, end - start);
        }
        else
        {
          platformString = connString.Substring(start);
        }
        // With "EvdeFenApp = excel" the result is " excel". Spaces after "=" are kept, because
        // only the text before "=" is skipped and nothing is trimmed.
        int equalIndex = platformString.IndexOf("=");
        // An "=" with nothing after it, as in "EvdeFenApp=;", keeps the "odbc" default instead of
        // returning an empty platform.
        if (equalIndex > -1 && (equalIndex + 1) < platformString.Length) { provider = platformString.Substring(equalIndex + 1); }
      }

      return provider;
    }

    private Exception InvalidKeyword(string keyword)
    {
      // The message matches the wording DbConnectionStringBuilder uses for unsupported keywords,
      // so callers see a familiar ArgumentException.
      return new ArgumentException(MessageFormatter.h("Keyword not supported: '{0}'", new object[] { keyword }));
    }

    private void SetValue(string key, object value)
    {
      // The value is stored as text via Convert.ToString with the current culture. A null value
      // becomes a null entry rather than the string "".
      base[key] = value == null ? null : Convert.ToString(value);
      // The user-input record uses the whitespace-free lower-case key, for example "Proxy Port"
      // becomes "proxyport". It holds the original object rather than its string form.
      string cleanKey = regex.Replace(key, string.Empty).ToLowerInvariant();
      UserInputProperties.s(cleanKey, value);
    }

    /// <summary>
    /// Retrieves a value corresponding to the supplied key from this ExcelOnlineConnectionStringBuilder.
    /// </summary>
    /// <param name="key">The key of the item to retrieve.</param>
    /// <param name="value">The value corresponding to the key.</param>
    /// <returns>true if keyword was found within the connection string, false otherwise.</returns>
    public override bool TryGetValue(string key, out object value)
    {
      // Normalization happens before any lookup, so callers may pass the spaced display name or
      // the collapsed keyword interchangeably.
      key = regex.Replace(key, string.Empty).ToLowerInvariant();
      value = null;
      // Documented keywords take priority. A name that is both documented and in the undocumented
      // list is always answered from the manager.
      if (PropertyManagerInternal.n(key, out value))
      {
        return true;
      }
      else if (ProviderUndocumentedPropertyList.Contains(key))
      {
        if (UndocumentedProperties.ContainsKey(key))
        {
          value = UndocumentedProperties[key];
        }
        else
          value = null;

        return true;
      }
      else if (key.StartsWith("_persist_"))
      {
        value = UndocumentedProperties.ContainsKey(key) ? UndocumentedProperties[key] : null;
        return true;
      }

      return false;
    }

    /// <summary>
    /// Dictionary that holds Provider members that are not part of the documented connection string format.
    /// </summary>
    internal Dictionary<string, string> UndocumentedProperties
    {
      get
      {
        // The dictionary is created on demand because Clear sets the field to null. Its comparer
        // is the default, which is case-sensitive, so keys must already be lower-cased on entry.
        // Both TryGetValue and TrySetValue lower-case keys before use.
        if (_undocumentedProperties == null)
        {
          _undocumentedProperties = new Dictionary<string, string>();
        }
        return _undocumentedProperties;
      }
    }

    /// <summary>
    /// Dictionary of all values user has manually entered.
    /// </summary>
    internal VgJ UserInputProperties
    {
      get
      {
        // The store is recreated empty after Clear, so the record of typed writes starts over.
        if (_userInputProperties == null)
        {
          _userInputProperties = new VgJ();
        }
        return _userInputProperties;
      }
    }

    private List<string> ProviderUndocumentedPropertyList
    {
      get
      {
        // Each instance gets its own copy of the list, so changes to one builder's list do not
        // affect another.
        if (_providerUndocumentedPropertyList == null)
        {
          _providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
        }
        return _providerUndocumentedPropertyList;
      }
    }
    /// <summary>
    /// The entries must be lower-case with no spaces, because incoming keys are reduced to that
    /// form before Contains is called. An entry with upper-case letters or spaces would never
    /// match. The order here is the order in which these keys are written out by the
    /// ConnectionString getter.
    /// </summary>
    private static List<string> GetDefaultUndocumentedPropertyList()
    {
      List<string> providerDefinedParamaters = new List<string>(new string[] {
        "allownormalizebitasbool", "allowreadonlycolumnsinupdate", "appendzerosuffixtodecimal", "booleanasbit", "booleancolumnsize",
        "cachecommandtimeout", "cachedbhaspoolingenabled", "cacheoptions", "cacheschema", "cachestatusconnection",
        "cachestatusprovider", "cachetransactionsize", "charset", "checkpromptmode", "class",
        "clientculture", "connecttimeout", "contentbidiformatstr", "convertdatetimetogmt", "culture",
        "customizeddefaultcatalogname", "customizeddefaultschemaname", "customizedlog", "database", "datestringformat",
        "datetimestringformat", "dbtable", "defaultbinarysize", "defaultcolumnsize", "defaultdecimalprecision",
        "defaultdecimalscale", "defaultlongvarcharcolumnsize", "defaulttimestampscale", "disabletelemetry", "driver",
        "driverconfigonly", "emptydatevalue", "enabledscripttypes", "enableexecspschemaonlyquery", "enableloosecriteriaevaluation",
        "enablemultipesyncs", "enablepowerbicriteriamodifier", "encalgo", "enciv", "enckey",
        "enckeylen", "excludeembeddedschemas", "executestoredprocforschema", "fetchsize", "hideconnectionstringinlog",
        "hidecustomerdatainexceptions", "hideproperties", "identifierquotestring", "ignoretypeerrors", "ignoretypes",
        "ignoreworksheetserrors", "includesynonyms", "invariantdecimalstring", "jar", "javatruststorepassword",
        "javatruststorepath", "javatruststoreprovider", "javatruststoretype", "jdbcdriverclassname", "jdbcurl",
        "logprefix", "maxbinarysize", "maxkeycolumnsize", "maxprecision", "maxthreads",
        "metadatabidiformatstr", "metadatasources", "minimumdatetime", "oauthencryptkey", "oauthrefreshcontext",
        "odadriverclass", "odajndiname", "odapassword", "odapropertyconfigid", "odaurl",
        "odauser", "oemkey", "password", "pli", "preferreddateformats",
        "preferredtimeformats", "preloaddatalocation", "prompt", "providerpermissions", "pwd",
        "query", "querycache", "remarksreporting", "replaceinvaliddateswithnull", "replaceinvalidtypeswithnull",
        "replaceinvalidvalueswithnull", "replicateignoredeletederrors", "replicateinterval", "replicatestartdate", "reportmetadataexceptions",
        "returncatalog", "returnschema", "returnviewsastables", "schemacacheduration", "scope",
        "selectmethod", "serialization.format", "setbigstringtryclob", "sharepointaccesstoken", "showexternalshareddocuments",
        "sqldbmsname", "sslcert", "supportaccesslinkedmode", "supportenhancedsql", "supportnativedatatype",
        "supportscatalogsintabledefinitions", "supportsschemasintabledefinitions", "testpooledconnection", "throwskeynotfound", "timestringformat",
        "tokenstorecontext", "transactionasbatch", "uid", "url", "usecacheinaccesslinkedmode",
        "usecolumnlabelascolumnname", "useinternalsecurityapi", "useplatformsslvalidator", "user", "useragent",
        "username", "userviewsschemaname", "validatestoredprocedureparameters", "webservertimeout", "workbookid"
      });
      return providerDefinedParamaters;
    }
    
    private bool TrySetValue(string key, object value)
    {
      // This is the same normalization as TryGetValue, so "Proxy User" and "proxyuser" update the
      // same entry.
      key = regex.Replace(key, string.Empty).ToLowerInvariant();
      // The manager decides whether the key is documented and takes the value. A true result means
      // the manager already holds the new value before the checks below.
      if (PropertyManagerInternal.R(key, value))
      {
        // The manager supplies the key in its display spelling. That spelling, not the normalized
        // one, becomes the key written to the base dictionary.
        string upperCaseKey = PropertyManagerInternal.B(key);
        // When this check on the display-cased key succeeds, the value is refused and false is
        // returned. This happens after the manager has already accepted the value, and the indexer
        // then throws.
        if (dN.mo(upperCaseKey))
          return false;

        // This mirrors the typed setters: the base dictionary and the user-input record are
        // updated under the display name.
        SetValue(upperCaseKey, value);
        return true;
      }
      else if (ProviderUndocumentedPropertyList.Contains(key) || key.StartsWith("_persist_"))
      {
        // Undocumented values are kept only as strings in UndocumentedProperties and never enter
        // the base dictionary. Setting the same key again overwrites the old value instead of
        // adding a duplicate.
        if (UndocumentedProperties.ContainsKey(key))
          UndocumentedProperties[key] = Convert.ToString(value);
        else
          UndocumentedProperties.Add(key, Convert.ToString(value));
        return true;
      }

      // Anything else is unknown. The indexer turns this false into an ArgumentException, and so
      // does ConnectionString assignment, since it goes through the indexer.
      return false;
    }

    #endregion
    }
  }
