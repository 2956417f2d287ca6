/*
 * Builds and reads connection strings whose settings cover PowerShell remoting, SSH, firewall,
 * caching, schema and logging options, on top of DbConnectionStringBuilder's key/value storage.
 * The 35 named settings each have a typed backing field. Each property setter stores the field and
 * then writes the setting's text form into the base dictionary under a spaced display name through
 * SetValue. The indexer reads through TryGetValue and writes through TrySetValue, which match keys
 * after stripping whitespace and ignoring case. Clear and Remove restore the defaults that the
 * DefaultValue attributes declare. On write, any other key is accepted only if it is on a
 * lowercase allow-list, and its value goes to a separate dictionary that is not part of
 * ConnectionString.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.Common;
using System.Text.RegularExpressions;
using SelneVio.PowerShell;

namespace SelneVio.PowerShell
{
  /// <summary>
  /// DefaultProperty makes ASPNetImpersonation the entry a property grid selects first, and the
  /// TypeConverter attribute names the converter the grid uses for the whole object. The base class
  /// supplies the dictionary that SetValue fills, and ConnectionString is formatted from the keys
  /// in that dictionary.
  /// </summary>
  [TypeConverter(typeof(PowerShellConnectionStringBuilderPropertySorter))]
  [DefaultProperty("ASPNetImpersonation")]
  public class PowerShellConnectionStringBuilder : DbConnectionStringBuilder
  {
    /// <summary>
    /// A backing field holds the typed value that its property and TryGetValue return, including
    /// the default assigned by Clear. The base dictionary gets an entry only when a setter runs, so
    /// the field can carry a default that ConnectionString never shows.
    /// </summary>
    private bool _ASPNetImpersonation;
    private bool _AutoCache;
    private string _CacheConnection;
    private string _CacheLocation;
    private bool _CacheMetadata;
    private bool _ExecuteQuery;
    private string _FirewallAutoDetect;
    private string _FirewallHost;
    private string _FireWallPassword;
    private string _FirewallPort;
    private string _FirewallType;
    private string _FireWallUser;
    private string _Host;
    private string _Location;
    private string _Logfile;
    private string _MaxLogFileSize;
    private bool _Offline;
    private string _Other;
    private string _Password;
    private string _Port;
    private string _Protocol;
    private string _QueryCache;
    private bool _Readonly;
    private string _ScriptLocation;
    private string _SSHAcceptServerKey;
    private string _SSHAuthMode;
    private string _SSHCertStore;
    private string _SSHCertStorePassword;
    private string _SSHCertStoreType;
    private string _SSHCertSubject;
    private string _SSHCompressionAlgorithms;
    private string _Tables;
    private string _Timeout;
    private string _User;
    private string _Verbosity;
    /// <summary>
    /// Holds values for keys found only on the allow-list, keyed by the lowercased, whitespace-free
    /// name. UndocumentedProperties creates it on first use and Clear sets it back to null, so
    /// reassigning the connection string throws away earlier entries.
    /// </summary>
    private Dictionary<string, string> _undocumentedProperties;
    /// <summary>
    /// Caches the allow-list of extra keys: the built-in names plus any read from application
    /// settings. It is built once per instance on first access, and Clear does not reset it.
    /// </summary>
    private List<string> _providerUndocumentedPropertyList;
    internal static byte[] RawBytes;

    /// <summary>
    /// Passes an empty string, which the ConnectionString setter replaces with the default
    /// "Offline=False", so a new builder starts with that single pair.
    /// </summary>
    public PowerShellConnectionStringBuilder() : this("")
    {
    }

    /// <summary>
    /// Caches the keyword collection returned by Keys. It is built on the first call and reused for
    /// the life of the instance.
    /// </summary>
    private ReadOnlyCollection<string> _validKeyWords = null;
    /// <summary>
    /// One comparer serves every key test in Remove, TryGetValue and TrySetValue. It is ordinal and
    /// case-insensitive, so "HOST" matches "host" and culture-specific casing rules play no part.
    /// </summary>
    private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;

    public PowerShellConnectionStringBuilder(string connString) 
    {
      // Sets every backing field to its default first, so the properties have defined values and
      // GetDefaultConnectionString can read Offline before any pair has been applied.
      Clear();
      // Assigns through this class's own ConnectionString, so null or empty input takes the
      // default-string path. A non-empty string goes to the base class, which parses the pairs and
      // feeds each one back through the overridden indexer.
      ConnectionString = connString;
    }

    /// <summary>
    /// Declared without override, this property hides the base member. Only calls made through this
    /// type get the empty-input default; code that holds a DbConnectionStringBuilder reference goes
    /// straight to the base setter.
    /// </summary>
    public string ConnectionString
    {
      get
      {
        return base.ConnectionString;
      }
      set
      {
        // Null and empty count the same here. A string of only spaces is not empty, so it goes to
        // the base setter unchanged.
        bool flag1 = !string.IsNullOrEmpty(value);
        if (!flag1)
        {
          // Empty input keeps only the current Offline value. Worked case: with Offline true, the
          // default string is "Offline=True". The base setter resets the fields through Clear and
          // then reapplies Offline, so Offline stays true, every other setting returns to its
          // default, and ConnectionString reads "Offline=True".
          base.ConnectionString = GetDefaultConnectionString();
        }
        else
        {
          // Worked case: "Host=srv1;Port=5985" becomes this["Host"] = "srv1" and this["Port"] =
          // "5985". TrySetValue routes each pair to its property, and the property writes the
          // dictionary back under the display names "Host" and "Port".
          base.ConnectionString = value;
        }
      }
    }

    /// <summary>
    /// Formats the current Offline flag with bool's text form, "True" or "False", so a fresh
    /// builder produces "Offline=False". Because it reads the live flag, the result changes after
    /// Offline is set.
    /// </summary>
    public string GetDefaultConnectionString()
    {
      return string.Format("Offline={0}", Offline);
    }

    /// <summary>
    /// RefreshProperties.All tells a property grid to re-read every property after this one
    /// changes; every setting in this class declares it. A grid also compares the value with
    /// DefaultValue to decide whether to show it as changed and what Reset restores, so false here
    /// must match what Clear and Remove assign.
    /// </summary>
    [DisplayName("ASP Net Impersonation")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(false)]
    [Description("Indicates whether or not to allow ASP.NET impersonation.")]
    [Category("Authentication")]
    public bool ASPNetImpersonation
    {
      get
      {
        return _ASPNetImpersonation;
      }
      set
      {
        // The field is written first and the dictionary second. The getter and TryGetValue read
        // the field, while ConnectionString is built from the dictionary, so both must be updated.
        // Setting false writes "False" under "ASP Net Impersonation"; it does not remove the key.
        _ASPNetImpersonation = value;
        SetValue("ASP Net Impersonation", value);
      }
    }

    /// <summary>
    /// When this flag arrives through the indexer it is parsed by Convert.ToBoolean. A connection
    /// string with "Auto Cache=TRUE" therefore works, while "Auto Cache=1" or "yes" raises
    /// FormatException instead of giving false.
    /// </summary>
    [Category("Caching")]
    [DisplayName("Auto Cache")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(false)]
    [Description("The AutoCache property controls automatic caching of data.")]
    public bool AutoCache
    {
      get
      {
        return _AutoCache;
      }
      set
      {
        _AutoCache = value;
        // The dictionary key is the spaced name "Auto Cache". TryGetValue and TrySetValue also
        // accept "AutoCache" because they strip whitespace, but Remove compares against the spaced
        // name only.
        SetValue("Auto Cache", value);
      }
    }

    /// <summary>
    /// A nested connection string is held here as a single opaque value; this class neither parses
    /// nor validates it. The empty default is restored by Clear and Remove.
    /// </summary>
    [Description("The connection string for the cache database.")]
    [DefaultValue("")]
    [Category("Caching")]
    [DisplayName("Cache Connection")]
    [RefreshProperties(RefreshProperties.All)]
    public string CacheConnection
    {
      get
      {
        return _CacheConnection;
      }
      set
      {
        // Assigning null directly leaves null in the field, while SetValue writes Convert.ToString
        // of it, an empty string, into the dictionary. Through the indexer the value is converted
        // before the property is set, so the field gets the empty string too.
        _CacheConnection = value;
        SetValue("Cache Connection", value);
      }
    }

    /// <summary>
    /// The cache path is kept as text. Nothing here checks that the path exists or is well formed.
    /// </summary>
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Caching")]
    [DisplayName("Cache Location")]
    [Description("Specifies the path to the cache when caching to a file.")]
    public string CacheLocation
    {
      get
      {
        return _CacheLocation;
      }
      set
      {
        _CacheLocation = value;
        SetValue("Cache Location", value);
      }
    }

    /// <summary>
    /// Like the other bool settings, this reaches the dictionary as "True" or "False", while
    /// TryGetValue returns it boxed as a bool.
    /// </summary>
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Caching")]
    [DisplayName("Cache Metadata")]
    [Description("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.")]
    public bool CacheMetadata
    {
      get
      {
        return _CacheMetadata;
      }
      set
      {
        _CacheMetadata = value;
        SetValue("Cache Metadata", value);
      }
    }

    /// <summary>
    /// TryGetValue hands back the field, so this["Execute Query"] yields a boxed bool, while
    /// ConnectionString spells the same setting as text.
    /// </summary>
    [Category("Data")]
    [DisplayName("Execute Query")]
    [Description("If true, the resulting data will be loaded into a temp database and the query will be executed against the database. Enables the use of additional SQL keywords such as WHERE, ORDER BY, and LIMIT.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(false)]
    public bool ExecuteQuery
    {
      get
      {
        return _ExecuteQuery;
      }
      set
      {
        _ExecuteQuery = value;
        SetValue("Execute Query", value);
      }
    }

    /// <summary>
    /// This one is text, not a bool like the other flags, and its default is the text "true".
    /// TrySetValue applies Convert.ToString to whatever arrives, so a value such as "maybe" is
    /// stored without being parsed.
    /// </summary>
    [DisplayName("Firewall Auto Detect")]
    [Description("If true, Provider automatically detects and uses firewall system settings.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("SSH and Firewall")]
    [DefaultValue("true")]
    public string FirewallAutoDetect
    {
      get
      {
        return _FirewallAutoDetect;
      }
      set
      {
        _FirewallAutoDetect = value;
        // The display name "Firewall Auto Detect" becomes "FirewallAutoDetect" once whitespace is
        // stripped, and that is the form indexer lookups compare against.
        SetValue("Firewall Auto Detect", value);
      }
    }

    /// <summary>
    /// The optional firewall host is kept as text with an empty default. No address or name format
    /// is checked.
    /// </summary>
    [Category("SSH and Firewall")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("This field contains the name or IP address of the firewall (optional). If the Host property is set, the requested connections will be authenticated through the specified firewall.")]
    [DisplayName("Firewall Host")]
    public string FirewallHost
    {
      get
      {
        return _FirewallHost;
      }
      set
      {
        _FirewallHost = value;
        SetValue("Firewall Host", value);
      }
    }

    /// <summary>
    /// PasswordPropertyText only masks the value in a property grid. SetValue still writes the
    /// plain text into the dictionary, so the password appears in ConnectionString like any other
    /// key that has been set.
    /// </summary>
    [Category("SSH and Firewall")]
    [DisplayName("Fire Wall Password")]
    [RefreshProperties(RefreshProperties.All)]
    [PasswordPropertyText(true)]
    [DefaultValue("")]
    [Description("This field contains a password if authentication is to be used when connecting through the firewall.")]
    public string FireWallPassword
    {
      get
      {
        return _FireWallPassword;
      }
      set
      {
        _FireWallPassword = value;
        // The display name spells "Fire Wall" as two words. Through the indexer both "Fire Wall
        // Password" and "FirewallPassword" reach this setter once whitespace is removed, but
        // Remove accepts only the spaced form.
        SetValue("Fire Wall Password", value);
      }
    }

    /// <summary>
    /// The firewall port is text with an empty default; no numeric or range check happens here.
    /// </summary>
    [Description("This field contains the TCP port for the firewall host. See the description of the Host field for details.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Category("SSH and Firewall")]
    [DisplayName("Firewall Port")]
    public string FirewallPort
    {
      get
      {
        return _FirewallPort;
      }
      set
      {
        _FirewallPort = value;
        SetValue("Firewall Port", value);
      }
    }

    /// <summary>
    /// CandidateValue lists the text choices None, Tunnel, SOCKS4 and SOCKS5, and a custom
    /// TypeConverter is attached for the grid. The setter does not check the value against that
    /// list, so any string assigned in code or through a connection string is stored as given.
    /// </summary>
    [DefaultValue("None")]
    [Description("This field determines the type of firewall to connect through.")]
    [DisplayName("Firewall Type")]
    [CandidateValue("None,Tunnel,SOCKS4,SOCKS5")]
    [TypeConverter(typeof(PowerShellConnectionStringBuilderConverter))]
    [Category("SSH and Firewall")]
    [RefreshProperties(RefreshProperties.All)]
    public string FirewallType
    {
      get
      {
        return _FirewallType;
      }
      set
      {
        _FirewallType = value;
        SetValue("Firewall Type", value);
      }
    }

    /// <summary>
    /// The default is empty. As with FireWallPassword, the spaced "Fire Wall User" name is the only
    /// form that Remove recognises.
    /// </summary>
    [DisplayName("Fire Wall User")]
    [DefaultValue("")]
    [Category("SSH and Firewall")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("This field contains a username if authentication is to be used when connecting through a firewall.")]
    public string FireWallUser
    {
      get
      {
        return _FireWallUser;
      }
      set
      {
        _FireWallUser = value;
        SetValue("Fire Wall User", value);
      }
    }

    /// <summary>
    /// Host is one of the few text settings with a non-empty default, "localhost". That default
    /// lives only in the field until a setter runs, so a fresh builder reports Host as "localhost"
    /// while ConnectionString has no Host entry.
    /// </summary>
    [Description("The host where the command should be executed.")]
    [DefaultValue("localhost")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Remoting")]
    [DisplayName("Host")]
    public string Host
    {
      get
      {
        return _Host;
      }
      set
      {
        _Host = value;
        SetValue("Host", value);
      }
    }

    /// <summary>
    /// EditorAttribute attaches the FolderSelector type as the design-time editor. At run time the
    /// value is plain text and no directory check is made.
    /// </summary>
    [DefaultValue("")]
    [DisplayName("Location")]
    [Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
    [RefreshProperties(RefreshProperties.All)]
    [Editor(typeof(FolderSelector), typeof(System.Drawing.Design.UITypeEditor))]
    [Category("Schema")]
    public string Location
    {
      get
      {
        return _Location;
      }
      set
      {
        _Location = value;
        SetValue("Location", value);
      }
    }

    /// <summary>
    /// EditorAttribute attaches the FileSelector type as the design-time editor. The stored path is
    /// not checked here.
    /// </summary>
    [DisplayName("Logfile")]
    [Category("Logging")]
    [Description("A path to the log file.")]
    [RefreshProperties(RefreshProperties.All)]
    [Editor(typeof(FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
    [DefaultValue("")]
    public string Logfile
    {
      get
      {
        return _Logfile;
      }
      set
      {
        _Logfile = value;
        SetValue("Logfile", value);
      }
    }

    /// <summary>
    /// The size stays unparsed text, so a form such as "10MB" passes through unchanged. This key is
    /// separate from "maxlogsize" on the built-in allow-list, which is handled as an undocumented
    /// value.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
    [DefaultValue("")]
    [Category("Logging")]
    [DisplayName("Max Log File Size")]
    public string MaxLogFileSize
    {
      get
      {
        return _MaxLogFileSize;
      }
      set
      {
        _MaxLogFileSize = value;
        SetValue("Max Log File Size", value);
      }
    }

    /// <summary>
    /// This is the only setting read when the default connection string is built, so it is the one
    /// value that survives assigning null or empty to ConnectionString.
    /// </summary>
    [DisplayName("Offline")]
    [Category("Caching")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    [Description("Use offline mode to get the data from the cache instead of the live source.")]
    public bool Offline
    {
      get
      {
        return _Offline;
      }
      set
      {
        _Offline = value;
        SetValue("Offline", value);
      }
    }

    /// <summary>
    /// Free-form text is stored as one value and is not split into further keys. Its category is
    /// the empty string.
    /// </summary>
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [DisplayName("Other")]
    [Description("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]
    public string Other
    {
      get
      {
        return _Other;
      }
      set
      {
        _Other = value;
        SetValue("Other", value);
      }
    }

    /// <summary>
    /// A property grid masks the value through PasswordPropertyText, but the field and the
    /// dictionary keep it as plain text.
    /// </summary>
    [Description("The password to use when connecting to a remote Windows PowerShell session.")]
    [DisplayName("Password")]
    [Category("Authentication")]
    [RefreshProperties(RefreshProperties.All)]
    [PasswordPropertyText(true)]
    [DefaultValue("")]
    public string Password
    {
      get
      {
        return _Password;
      }
      set
      {
        _Password = value;
        SetValue("Password", value);
      }
    }

    /// <summary>
    /// The default "22" is text and matches both the field default in Clear and the value Remove
    /// restores. There is no numeric check, so a port such as "abc" is stored as given.
    /// </summary>
    [DisplayName("Port")]
    [DefaultValue("22")]
    [Description("The TCP port number to use for remote connections.")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Remoting")]
    public string Port
    {
      get
      {
        return _Port;
      }
      set
      {
        _Port = value;
        SetValue("Port", value);
      }
    }

    /// <summary>
    /// CandidateValue offers None and SSH. As with FirewallType, the setter stores any string
    /// without checking it against that list.
    /// </summary>
    [Category("Remoting")]
    [Description("The protocol to use for executing remote commands.")]
    [CandidateValue("None,SSH")]
    [DefaultValue("None")]
    [TypeConverter(typeof(PowerShellConnectionStringBuilderConverter))]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Protocol")]
    public string Protocol
    {
      get
      {
        return _Protocol;
      }
      set
      {
        _Protocol = value;
        SetValue("Protocol", value);
      }
    }

    /// <summary>
    /// The value is text rather than a number. It is empty by default and is not parsed here.
    /// </summary>
    [Description("The time duration, in seconds, for which the in-memory cached data is reused.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Query Cache")]
    [Category("Caching")]
    public string QueryCache
    {
      get
      {
        return _QueryCache;
      }
      set
      {
        _QueryCache = value;
        SetValue("Query Cache", value);
      }
    }

    /// <summary>
    /// A bool flag. Through the indexer, "true" and "false" parse in any letter case and a null
    /// value converts to false.
    /// </summary>
    [DefaultValue(false)]
    [Description("You can use this property to enforce read-only access to PowerShell from the Provider.")]
    [Category("")]
    [DisplayName("Readonly")]
    [RefreshProperties(RefreshProperties.All)]
    public bool Readonly
    {
      get
      {
        return _Readonly;
      }
      set
      {
        _Readonly = value;
        SetValue("Readonly", value);
      }
    }

    /// <summary>
    /// The default path keeps %PUBLIC% unexpanded, and nothing in this class expands environment
    /// variables, so the text is stored and returned exactly as written. Clear and Remove repeat
    /// the same literal, which must stay identical to this DefaultValue.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [MyBrowsable]
    [Description("A folder containing appropriately annotated PowerShell scripts.")]
    [DisplayName("Script Location")]
    [DefaultValue("%PUBLIC%\\Documents\\EvdeFen PowerShell Scripts")]
    [Category("Data")]
    public string ScriptLocation
    {
      get
      {
        return _ScriptLocation;
      }
      set
      {
        _ScriptLocation = value;
        SetValue("Script Location", value);
      }
    }

    /// <summary>
    /// The default is "ANY". The value is stored as given, with no check of its form.
    /// </summary>
    [Category("SSH and Firewall")]
    [DefaultValue("ANY")]
    [Description("Controls which SSH server host key is accepted during the connection.")]
    [DisplayName("SSH Accept Server Key")]
    [RefreshProperties(RefreshProperties.All)]
    public string SSHAcceptServerKey
    {
      get
      {
        return _SSHAcceptServerKey;
      }
      set
      {
        _SSHAcceptServerKey = value;
        SetValue("SSH Accept Server Key", value);
      }
    }

    /// <summary>
    /// The default is "password" in lower case. The value is not matched against any list here.
    /// </summary>
    [Description("The SSH authentication method.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("password")]
    [Category("SSH and Firewall")]
    [DisplayName("SSH Auth Mode")]
    public string SSHAuthMode
    {
      get
      {
        return _SSHAuthMode;
      }
      set
      {
        _SSHAuthMode = value;
        SetValue("SSH Auth Mode", value);
      }
    }

    /// <summary>
    /// The certificate store name is kept as text with an empty default.
    /// </summary>
    [DisplayName("SSH Cert Store")]
    [Description("The name of the certificate store for the client certificate.")]
    [DefaultValue("")]
    [Category("SSH and Firewall")]
    [RefreshProperties(RefreshProperties.All)]
    public string SSHCertStore
    {
      get
      {
        return _SSHCertStore;
      }
      set
      {
        _SSHCertStore = value;
        SetValue("SSH Cert Store", value);
      }
    }

    /// <summary>
    /// The masking from PasswordPropertyText affects only the property grid. The value is written
    /// to the dictionary in plain text like any other setting.
    /// </summary>
    [DisplayName("SSH Cert Store Password")]
    [Category("SSH and Firewall")]
    [DefaultValue("")]
    [PasswordPropertyText(true)]
    [Description("If the certificate store is of a type that requires a password, this property is used to specify that password in order to open the certificate store.")]
    [RefreshProperties(RefreshProperties.All)]
    public string SSHCertStorePassword
    {
      get
      {
        return _SSHCertStorePassword;
      }
      set
      {
        _SSHCertStorePassword = value;
        SetValue("SSH Cert Store Password", value);
      }
    }

    /// <summary>
    /// The default is "User". Any other store type text is accepted unchanged.
    /// </summary>
    [Description("The type of certificate store for this certificate.")]
    [DefaultValue("User")]
    [Category("SSH and Firewall")]
    [DisplayName("SSH Cert Store Type")]
    [RefreshProperties(RefreshProperties.All)]
    public string SSHCertStoreType
    {
      get
      {
        return _SSHCertStoreType;
      }
      set
      {
        _SSHCertStoreType = value;
        SetValue("SSH Cert Store Type", value);
      }
    }

    /// <summary>
    /// The subject text is stored as given. An empty value is the default and is restored by Clear
    /// and Remove.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("SSH Cert Subject")]
    [DefaultValue("")]
    [Description("The distinguished name of the owner of the certificate used for client authentication.")]
    [Category("SSH and Firewall")]
    public string SSHCertSubject
    {
      get
      {
        return _SSHCertSubject;
      }
      set
      {
        _SSHCertSubject = value;
        SetValue("SSH Cert Subject", value);
      }
    }

    /// <summary>
    /// The comma-separated list is kept as one string with the default "zlib,none". This class does
    /// not split or check the entries.
    /// </summary>
    [Description("A comma-separated list containing all allowable compression algorithms.")]
    [DisplayName("SSH Compression Algorithms")]
    [Category("SSH and Firewall")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("zlib,none")]
    public string SSHCompressionAlgorithms
    {
      get
      {
        return _SSHCompressionAlgorithms;
      }
      set
      {
        _SSHCompressionAlgorithms = value;
        SetValue("SSH Compression Algorithms", value);
      }
    }

    /// <summary>
    /// The comma-separated table list is stored as one value and is not split here; its default is
    /// empty.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Category("Schema")]
    [DefaultValue("")]
    [Description("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.")]
    [DisplayName("Tables")]
    public string Tables
    {
      get
      {
        return _Tables;
      }
      set
      {
        _Tables = value;
        SetValue("Tables", value);
      }
    }

    /// <summary>
    /// Seconds are kept as text with the default "15". Because TrySetValue tests the named settings
    /// before the allow-list, a key spelled "Timeout" in any casing or spacing always lands on this
    /// property.
    /// </summary>
    [Category("")]
    [DefaultValue("15")]
    [DisplayName("Timeout")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The timeout period in seconds.")]
    public string Timeout
    {
      get
      {
        return _Timeout;
      }
      set
      {
        _Timeout = value;
        SetValue("Timeout", value);
      }
    }

    /// <summary>
    /// The user name is text with an empty default. It is written to the dictionary under the
    /// display name "User".
    /// </summary>
    [DisplayName("User")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Authentication")]
    [Description("The username to use when connecting to a remote Windows PowerShell session.")]
    [DefaultValue("")]
    public string User
    {
      get
      {
        return _User;
      }
      set
      {
        _User = value;
        SetValue("User", value);
      }
    }

    /// <summary>
    /// The default "1" is text, and levels are not validated here.
    /// </summary>
    [Description("The verbosity level that determines the amount of detail included in the log file.")]
    [DefaultValue("1")]
    [Category("Logging")]
    [DisplayName("Verbosity")]
    [RefreshProperties(RefreshProperties.All)]
    public string Verbosity
    {
      get
      {
        return _Verbosity;
      }
      set
      {
        _Verbosity = value;
        SetValue("Verbosity", value);
      }
    }

    /// <summary>
    /// Gives public key/value access. Reads go through TryGetValue and writes through TrySetValue,
    /// and both ignore whitespace and letter case, so this["cache location"] and
    /// this["CacheLocation"] address the same setting.
    /// </summary>
    public override object this[string key]
    {
      get
      {
        object found;
        // Only the 35 named settings can be read. A key stored through the allow-list is kept in
        // UndocumentedProperties, so reading it back through this getter throws.
        bool flag1 = !TryGetValue(key, out found);
        object result;
        if (!flag1)
        {
          // The value returned is the boxed field: a bool for the flag settings and a string for
          // the rest, never the text held in the dictionary.
          result = found;
        }
        else
        {
          // An unknown key throws ArgumentException instead of returning null.
          throw InvalidKeyword(key);
        }
        return result;
      }
      set
      {
        // False means the key is neither a named setting nor on the allow-list. A value that fails
        // to convert, such as "yes" for a flag, throws FormatException inside TrySetValue before
        // this check is reached.
        bool flag1 = TrySetValue(key, value);
        if (!flag1)
        {
          // This is how an unsupported keyword inside a string assigned to ConnectionString gets
          // reported, because the base class applies each pair through this setter.
          throw InvalidKeyword(key);
        }
      }
    }

    /// <summary>
    /// Resets every field to its default and drops the undocumented values. The base dictionary is
    /// cleared as well.
    /// </summary>
    public override void Clear()
    {
      // After this call ConnectionString is empty until some setter writes a key. The field
      // defaults below are not copied into the dictionary.
      base.Clear();
      // Each default below must match the DefaultValue attribute on its property and the value
      // that the matching Remove branch restores.
      _ASPNetImpersonation = false;
      _AutoCache = false;
      _CacheConnection = "";
      _CacheLocation = "";
      _CacheMetadata = false;
      _ExecuteQuery = false;
      // FirewallAutoDetect is text, so its default is the string "true", not a bool.
      _FirewallAutoDetect = "true";
      _FirewallHost = "";
      _FireWallPassword = "";
      _FirewallPort = "";
      _FirewallType = "None";
      _FireWallUser = "";
      // Host and Port are the text settings with non-empty defaults; a fresh builder reports them
      // without listing them in ConnectionString.
      _Host = "localhost";
      _Location = "";
      _Logfile = "";
      _MaxLogFileSize = "";
      _Offline = false;
      _Other = "";
      _Password = "";
      _Port = "22";
      _Protocol = "None";
      _QueryCache = "";
      _Readonly = false;
      // As a verbatim string, the backslashes are literal, which makes it equal to the escaped
      // DefaultValue text on ScriptLocation.
      _ScriptLocation = @"%PUBLIC%\Documents\EvdeFen PowerShell Scripts";
      _SSHAcceptServerKey = "ANY";
      _SSHAuthMode = "password";
      _SSHCertStore = "";
      _SSHCertStorePassword = "";
      _SSHCertStoreType = "User";
      _SSHCertSubject = "";
      _SSHCompressionAlgorithms = "zlib,none";
      _Tables = "";
      _Timeout = "15";
      _User = "";
      _Verbosity = "1";
      // Only the value dictionary is dropped. The cached allow-list and the Keys collection
      // survive, and the next access to UndocumentedProperties builds a fresh empty dictionary.
      _undocumentedProperties = null;
    }

    /// <summary>
    /// Returns all 35 supported display names whether or not they have been set. Extra keys
    /// accepted through the allow-list are never included.
    /// </summary>
    public override ICollection Keys
    {
      get
      {
        // The list is built once and cached. Wrapping it in a ReadOnlyCollection stops callers
        // from editing the cached list through the returned collection.
        bool flag1 = _validKeyWords == null;
        if (flag1)
        {
          List<string> list = new List<string>();

          list.Add("ASP Net Impersonation");
          list.Add("Auto Cache");
          list.Add("Cache Connection");
          list.Add("Cache Location");
          list.Add("Cache Metadata");
          list.Add("Execute Query");
          list.Add("Firewall Auto Detect");
          list.Add("Firewall Host");
          list.Add("Fire Wall Password");
          list.Add("Firewall Port");
          list.Add("Firewall Type");
          list.Add("Fire Wall User");
          list.Add("Host");
          list.Add("Location");
          list.Add("Logfile");
          list.Add("Max Log File Size");
          list.Add("Offline");
          list.Add("Other");
          list.Add("Password");
          list.Add("Port");
          list.Add("Protocol");
          list.Add("Query Cache");
          list.Add("Readonly");
          list.Add("Script Location");
          list.Add("SSH Accept Server Key");
          list.Add("SSH Auth Mode");
          list.Add("SSH Cert Store");
          list.Add("SSH Cert Store Password");
          list.Add("SSH Cert Store Type");
          list.Add("SSH Cert Subject");
          list.Add("SSH Compression Algorithms");
          list.Add("Tables");
          list.Add("Timeout");
          list.Add("User");
          list.Add("Verbosity");

          // The names must be exactly the display names SetValue writes. A property added
          // elsewhere but not here will be missing from Keys.
          _validKeyWords = new ReadOnlyCollection<string>(list.ToArray());
        }
        ICollection result = _validKeyWords;
        return result;
      }
    }

    /// <summary>
    /// Removes one setting from the dictionary and restores its field default. The key is compared,
    /// ignoring case, with the spaced display name only, so Remove("Cache Location") succeeds but
    /// Remove("CacheLocation") returns false, unlike the indexer. Extra keys from the allow-list
    /// are never removed here.
    /// </summary>
    public override bool Remove(string key)
    {
      bool result;
      // Both tests must pass: the name must match and the base dictionary must hold the key. If
      // the key was never set, base.Remove returns false, the chain moves on to later names that
      // cannot match, and the result is false with the field untouched.
      bool flag1 = !(_comparer.Compare(key, "ASP Net Impersonation") != 0) && base.Remove(key);
      if (flag1)
      {
        _ASPNetImpersonation = false;
        result = true;
      }
      else
      {
        // Each later branch follows the same pattern, so the order only decides which name is
        // tested first. No two display names are equal, so at most one branch can match.
        bool flag2 = !(_comparer.Compare(key, "Auto Cache") != 0) && base.Remove(key);
        if (flag2)
        {
          _AutoCache = false;
          result = true;
        }
        else
        {
          bool flag3 = !(_comparer.Compare(key, "Cache Connection") != 0) && base.Remove(key);
          if (flag3)
          {
            _CacheConnection = "";
            result = true;
          }
          else
          {
            bool flag4 = !(_comparer.Compare(key, "Cache Location") != 0) && base.Remove(key);
            if (flag4)
            {
              _CacheLocation = "";
              result = true;
            }
            else
            {
              bool flag5 = !(_comparer.Compare(key, "Cache Metadata") != 0) && base.Remove(key);
              if (flag5)
              {
                _CacheMetadata = false;
                result = true;
              }
              else
              {
                bool flag6 = !(_comparer.Compare(key, "Execute Query") != 0) && base.Remove(key);
                if (flag6)
                {
                  _ExecuteQuery = false;
                  result = true;
                }
                else
                {
                  // FirewallAutoDetect returns to its text default "true", not to an empty string.
                  bool flag7 = !(_comparer.Compare(key, "Firewall Auto Detect") != 0) && base.Remove(key);
                  if (flag7)
                  {
                    _FirewallAutoDetect = "true";
                    result = true;
                  }
                  else
                  {
                    bool flag8 = !(_comparer.Compare(key, "Firewall Host") != 0) && base.Remove(key);
                    if (flag8)
                    {
                      _FirewallHost = "";
                      result = true;
                    }
                    else
                    {
                      // Only the spaced name "Fire Wall Password" matches here; "Firewall
                      // Password" does not.
                      bool flag9 = !(_comparer.Compare(key, "Fire Wall Password") != 0) && base.Remove(key);
                      if (flag9)
                      {
                        _FireWallPassword = "";
                        result = true;
                      }
                      else
                      {
                        bool flag10 = !(_comparer.Compare(key, "Firewall Port") != 0) && base.Remove(key);
                        if (flag10)
                        {
                          _FirewallPort = "";
                          result = true;
                        }
                        else
                        {
                          bool flag11 = !(_comparer.Compare(key, "Firewall Type") != 0) && base.Remove(key);
                          if (flag11)
                          {
                            _FirewallType = "None";
                            result = true;
                          }
                          else
                          {
                            bool flag12 = !(_comparer.Compare(key, "Fire Wall User") != 0) && base.Remove(key);
                            if (flag12)
                            {
                              _FireWallUser = "";
                              result = true;
                            }
                            else
                            {
                              // Host goes back to "localhost" rather than empty, matching Clear.
                              bool flag13 = !(_comparer.Compare(key, "Host") != 0) && base.Remove(key);
                              if (flag13)
                              {
                                _Host = "localhost";
                                result = true;
                              }
                              else
                              {
                                bool flag14 = !(_comparer.Compare(key, "Location") != 0) && base.Remove(key);
                                if (flag14)
                                {
                                  _Location = "";
                                  result = true;
                                }
                                else
                                {
                                  bool flag15 = !(_comparer.Compare(key, "Logfile") != 0) && base.Remove(key);
                                  if (flag15)
                                  {
                                    _Logfile = "";
                                    result = true;
                                  }
                                  else
                                  {
                                    bool flag16 = !(_comparer.Compare(key, "Max Log File Size") != 0) && base.Remove(key);
                                    if (flag16)
                                    {
                                      _MaxLogFileSize = "";
                                      result = true;
                                    }
                                    else
                                    {
                                      bool flag17 = !(_comparer.Compare(key, "Offline") != 0) && base.Remove(key);
                                      if (flag17)
                                      {
                                        _Offline = false;
                                        result = true;
                                      }
                                      else
                                      {
                                        bool flag18 = !(_comparer.Compare(key, "Other") != 0) && base.Remove(key);
                                        if (flag18)
                                        {
                                          _Other = "";
                                          result = true;
                                        }
                                        else
                                        {
                                          bool flag19 = !(_comparer.Compare(key, "Password") != 0) && base.Remove(key);
                                          if (flag19)
                                          {
                                            _Password = "";
                                            result = true;
                                          }
                                          else
                                          {
                                            // Port returns to the text "22", the same value Clear
                                            // assigns.
                                            bool flag20 = !(_comparer.Compare(key, "Port") != 0) && base.Remove(key);
                                            if (flag20)
                                            {
                                              _Port = "22";
                                              result = true;
                                            }
                                            else
                                            {
                                              bool flag21 = !(_comparer.Compare(key, "Protocol") != 0) && base.Remove(key);
                                              if (flag21)
                                              {
                                                _Protocol = "None";
                                                result = true;
                                              }
                                              else
                                              {
                                                bool flag22 = !(_comparer.Compare(key, "Query Cache") != 0) && base.Remove(key);
                                                if (flag22)
                                                {
                                                  _QueryCache = "";
                                                  result = true;
                                                }
                                                else
                                                {
                                                  bool flag23 = !(_comparer.Compare(key, "Readonly") != 0) && base.Remove(key);
                                                  if (flag23)
                                                  {
                                                    _Readonly = false;
                                                    result = true;
                                                  }
                                                  else
                                                  {
                                                    bool flag24 = !(_comparer.Compare(key, "Script Location") != 0) && base.Remove(key);
                                                    if (flag24)
                                                    {
                                                      // This literal must stay identical to the one in
                                                      // Clear and the DefaultValue on ScriptLocation.
                                                      _ScriptLocation = @"%PUBLIC%\Documents\EvdeFen PowerShell Scripts";
                                                      result = true;
                                                    }
                                                    else
                                                    {
                                                      bool flag25 = !(_comparer.Compare(key, "SSH Accept Server Key") != 0) && base.Remove(key);
                                                      if (flag25)
                                                      {
                                                        _SSHAcceptServerKey = "ANY";
                                                        result = true;
                                                      }
                                                      else
                                                      {
                                                        bool flag26 = !(_comparer.Compare(key, "SSH Auth Mode") != 0) && base.Remove(key);
                                                        if (flag26)
                                                        {
                                                          _SSHAuthMode = "password";
                                                          result = true;
                                                        }
                                                        else
                                                        {
                                                          bool flag27 = !(_comparer.Compare(key, "SSH Cert Store") != 0) && base.Remove(key);
                                                          if (flag27)
                                                          {
                                                            _SSHCertStore = "";
                                                            result = true;
                                                          }
                                                          else
                                                          {
                                                            bool flag28 = !(_comparer.Compare(key, "SSH Cert Store Password") != 0) && base.Remove(key);
                                                            if (flag28)
                                                            {
                                                              _SSHCertStorePassword = "";
                                                              result = true;
                                                            }
                                                            else
                                                            {
                                                              bool flag29 = !(_comparer.Compare(key, "SSH Cert Store Type") != 0) && base.Remove(key);
                                                              if (flag29)
                                                              {
                                                                _SSHCertStoreType = "User";
                                                                result = true;
                                                              }
                                                              else
                                                              {
                                                                bool flag30 = !(_comparer.Compare(key, "SSH Cert Subject") != 0) && base.Remove(key);
                                                                if (flag30)
                                                                {
                                                                  _SSHCertSubject = "";
                                                                  result = true;
                                                                }
                                                                else
                                                                {
                                                                  bool flag31 = !(_comparer.Compare(key, "SSH Compression Algorithms") != 0) && base.Remove(key);
                                                                  if (flag31)
                                                                  {
                                                                    _SSHCompressionAlgorithms = "zlib,none";
                                                                    result = true;
                                                                  }
                                                                  else
                                                                  {
                                                                    bool flag32 = !(_comparer.Compare(key, "Tables") != 0) && base.Remove(key);
                                                                    if (flag32)
                                                                    {
                                                                      _Tables = "";
                                                                      result = true;
                                                                    }
                                                                    else
                                                                    {
                                                                      bool flag33 = !(_comparer.Compare(key, "Timeout") != 0) && base.Remove(key);
                                                                      if (flag33)
                                                                      {
                                                                        _Timeout = "15";
                                                                        result = true;
                                                                      }
                                                                      else
                                                                      {
                                                                        bool flag34 = !(_comparer.Compare(key, "User") != 0) && base.Remove(key);
                                                                        if (flag34)
                                                                        {
                                                                          _User = "";
                                                                          result = true;
                                                                        }
                                                                        else
                                                                        {
                                                                          bool flag35 = !(_comparer.Compare(key, "Verbosity") != 0) && base.Remove(key);
                                                                          if (flag35)
                                                                          {
                                                                            _Verbosity = "1";
                                                                            result = true;
                                                                          }
                                                                          else
                                                                          {
                                                                            // Reached when no display name matched, or when one
                                                                            // matched but the dictionary did not hold it. A null
                                                                            // key also ends here, because the comparer orders
                                                                            // null before any string instead of throwing.
                                                                            result = false;
                                                                          }
                                                                        }
                                                                      }
                                                                    }
                                                                  }
                                                                }
                                                              }
                                                            }
                                                          }
                                                        }
                                                      }
                                                    }
                                                  }
                                                }
                                              }
                                            }
                                          }
                                        }
                                      }
                                    }
                                  }
                                }
                              }
                            }
                          }
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Builds the exception but does not throw it, so each caller writes throw itself and the
    /// compiler sees that the path ends. The message quotes the key as the caller passed it, before
    /// any whitespace stripping.
    /// </summary>
    private Exception InvalidKeyword(string keyword)
    {
      Exception result = new ArgumentException(String.Format("Keyword not supported: '{0}'", keyword));
      return result;
    }

    /// <summary>
    /// Stores the text form of a setting in the base dictionary under its display name.
    /// Convert.ToString turns bools into "True" or "False" and null into an empty string, so a key
    /// is always written, never removed.
    /// </summary>
    private void SetValue(string key, object value)
    {
      // Calling base[key] matters here. Assigning this[key] would reach the override, then go back
      // through TrySetValue and the property setter into SetValue again, recursing without end.
      base[key] = Convert.ToString(value);
    }

    /// <summary>
    /// Maps a key to one of the 35 named settings and returns the field value. Matching strips
    /// every whitespace run and then compares ignoring case, so "Fire Wall User", "firewalluser"
    /// and "FIREWALL USER" all reach the same branch. The allow-list is not consulted, and a value
    /// comes back even when the setting was never written to the dictionary.
    /// </summary>
    public override bool TryGetValue(string key, out object value)
    {
      // The \s+ pattern removes spaces, tabs and line breaks anywhere in the key, so " Auto  Cache
      // " becomes "AutoCache". A null key makes Regex.Replace throw ArgumentNullException, so this
      // method does not return false for null.
      key = System.Text.RegularExpressions.Regex.Replace(key, @"\s+", string.Empty);
      // The out value is cleared first so that it is null on the false path.
      value = null;
      bool result;
      // The comparer ignores case, so the key needs no lowercasing here.
      bool flag1 = _comparer.Compare(key, "aspnetimpersonation") == 0;
      if (flag1)
      {
        // Bool settings come back boxed as bool, which callers must unbox, not as the
        // "True"/"False" text held in the dictionary.
        value = ASPNetImpersonation;
        result = true;
      }
      else
      {
        bool flag2 = _comparer.Compare(key, "autocache") == 0;
        if (flag2)
        {
          value = AutoCache;
          result = true;
        }
        else
        {
          bool flag3 = _comparer.Compare(key, "cacheconnection") == 0;
          if (flag3)
          {
            value = CacheConnection;
            result = true;
          }
          else
          {
            bool flag4 = _comparer.Compare(key, "cachelocation") == 0;
            if (flag4)
            {
              value = CacheLocation;
              result = true;
            }
            else
            {
              bool flag5 = _comparer.Compare(key, "cachemetadata") == 0;
              if (flag5)
              {
                value = CacheMetadata;
                result = true;
              }
              else
              {
                bool flag6 = _comparer.Compare(key, "executequery") == 0;
                if (flag6)
                {
                  value = ExecuteQuery;
                  result = true;
                }
                else
                {
                  bool flag7 = _comparer.Compare(key, "firewallautodetect") == 0;
                  if (flag7)
                  {
                    // This returns text, unlike the neighbouring flag branches, because the
                    // setting is stored as a string.
                    value = FirewallAutoDetect;
                    result = true;
                  }
                  else
                  {
                    bool flag8 = _comparer.Compare(key, "firewallhost") == 0;
                    if (flag8)
                    {
                      value = FirewallHost;
                      result = true;
                    }
                    else
                    {
                      bool flag9 = _comparer.Compare(key, "firewallpassword") == 0;
                      if (flag9)
                      {
                        // The target "firewallpassword" still matches the property's two-word
                        // "Fire Wall" display name once its space is removed.
                        value = FireWallPassword;
                        result = true;
                      }
                      else
                      {
                        bool flag10 = _comparer.Compare(key, "firewallport") == 0;
                        if (flag10)
                        {
                          value = FirewallPort;
                          result = true;
                        }
                        else
                        {
                          bool flag11 = _comparer.Compare(key, "firewalltype") == 0;
                          if (flag11)
                          {
                            value = FirewallType;
                            result = true;
                          }
                          else
                          {
                            bool flag12 = _comparer.Compare(key, "firewalluser") == 0;
                            if (flag12)
                            {
                              value = FireWallUser;
                              result = true;
                            }
                            else
                            {
                              bool flag13 = _comparer.Compare(key, "host") == 0;
                              if (flag13)
                              {
                                // On a fresh builder this returns "localhost", although
                                // ConnectionString has no Host key yet.
                                value = Host;
                                result = true;
                              }
                              else
                              {
                                bool flag14 = _comparer.Compare(key, "location") == 0;
                                if (flag14)
                                {
                                  value = Location;
                                  result = true;
                                }
                                else
                                {
                                  bool flag15 = _comparer.Compare(key, "logfile") == 0;
                                  if (flag15)
                                  {
                                    value = Logfile;
                                    result = true;
                                  }
                                  else
                                  {
                                    bool flag16 = _comparer.Compare(key, "maxlogfilesize") == 0;
                                    if (flag16)
                                    {
                                      value = MaxLogFileSize;
                                      result = true;
                                    }
                                    else
                                    {
                                      bool flag17 = _comparer.Compare(key, "offline") == 0;
                                      if (flag17)
                                      {
                                        // This is the same field GetDefaultConnectionString
                                        // formats, so the value read here is the one an empty
                                        // connection string would keep.
                                        value = Offline;
                                        result = true;
                                      }
                                      else
                                      {
                                        bool flag18 = _comparer.Compare(key, "other") == 0;
                                        if (flag18)
                                        {
                                          value = Other;
                                          result = true;
                                        }
                                        else
                                        {
                                          bool flag19 = _comparer.Compare(key, "password") == 0;
                                          if (flag19)
                                          {
                                            value = Password;
                                            result = true;
                                          }
                                          else
                                          {
                                            bool flag20 = _comparer.Compare(key, "port") == 0;
                                            if (flag20)
                                            {
                                              value = Port;
                                              result = true;
                                            }
                                            else
                                            {
                                              bool flag21 = _comparer.Compare(key, "protocol") == 0;
                                              if (flag21)
                                              {
                                                value = Protocol;
                                                result = true;
                                              }
                                              else
                                              {
                                                bool flag22 = _comparer.Compare(key, "querycache") == 0;
                                                if (flag22)
                                                {
                                                  value = QueryCache;
                                                  result = true;
                                                }
                                                else
                                                {
                                                  bool flag23 = _comparer.Compare(key, "readonly") == 0;
                                                  if (flag23)
                                                  {
                                                    value = Readonly;
                                                    result = true;
                                                  }
                                                  else
                                                  {
                                                    bool flag24 = _comparer.Compare(key, "scriptlocation") == 0;
                                                    if (flag24)
                                                    {
                                                      value = ScriptLocation;
                                                      result = true;
                                                    }
                                                    else
                                                    {
                                                      bool flag25 = _comparer.Compare(key, "sshacceptserverkey") == 0;
                                                      if (flag25)
                                                      {
                                                        value = SSHAcceptServerKey;
                                                        result = true;
                                                      }
                                                      else
                                                      {
                                                        bool flag26 = _comparer.Compare(key, "sshauthmode") == 0;
                                                        if (flag26)
                                                        {
                                                          value = SSHAuthMode;
                                                          result = true;
                                                        }
                                                        else
                                                        {
                                                          bool flag27 = _comparer.Compare(key, "sshcertstore") == 0;
                                                          if (flag27)
                                                          {
                                                            value = SSHCertStore;
                                                            result = true;
                                                          }
                                                          else
                                                          {
                                                            bool flag28 = _comparer.Compare(key, "sshcertstorepassword") == 0;
                                                            if (flag28)
                                                            {
                                                              value = SSHCertStorePassword;
                                                              result = true;
                                                            }
                                                            else
                                                            {
                                                              bool flag29 = _comparer.Compare(key, "sshcertstoretype") == 0;
                                                              if (flag29)
                                                              {
                                                                value = SSHCertStoreType;
                                                                result = true;
                                                              }
                                                              else
                                                              {
                                                                bool flag30 = _comparer.Compare(key, "sshcertsubject") == 0;
                                                                if (flag30)
                                                                {
                                                                  value = SSHCertSubject;
                                                                  result = true;
                                                                }
                                                                else
                                                                {
                                                                  bool flag31 = _comparer.Compare(key, "sshcompressionalgorithms") == 0;
                                                                  if (flag31)
                                                                  {
                                                                    value = SSHCompressionAlgorithms;
                                                                    result = true;
                                                                  }
                                                                  else
                                                                  {
                                                                    bool flag32 = _comparer.Compare(key, "tables") == 0;
                                                                    if (flag32)
                                                                    {
                                                                      value = Tables;
                                                                      result = true;
                                                                    }
                                                                    else
                                                                    {
                                                                      bool flag33 = _comparer.Compare(key, "timeout") == 0;
                                                                      if (flag33)
                                                                      {
                                                                        value = Timeout;
                                                                        result = true;
                                                                      }
                                                                      else
                                                                      {
                                                                        bool flag34 = _comparer.Compare(key, "user") == 0;
                                                                        if (flag34)
                                                                        {
                                                                          value = User;
                                                                          result = true;
                                                                        }
                                                                        else
                                                                        {
                                                                          bool flag35 = _comparer.Compare(key, "verbosity") == 0;
                                                                          if (flag35)
                                                                          {
                                                                            value = Verbosity;
                                                                            result = true;
                                                                          }
                                                                          else
                                                                          {
                                                                            // No named setting matched, so value stays null and
                                                                            // the method returns false; the indexer getter turns
                                                                            // that into ArgumentException.
                                                                            result = false;
                                                                          }
                                                                        }
                                                                      }
                                                                    }
                                                                  }
                                                                }
                                                              }
                                                            }
                                                          }
                                                        }
                                                      }
                                                    }
                                                  }
                                                }
                                              }
                                            }
                                          }
                                        }
                                      }
                                    }
                                  }
                                }
                              }
                            }
                          }
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Holds allow-listed keys that have no property, created on first access. Internal access
    /// gives code in the same assembly a way to read these values, which ConnectionString, Keys and
    /// the indexer getter do not expose.
    /// </summary>
    internal Dictionary<string, string> UndocumentedProperties
    {
      get
      {
        bool flag1 = _undocumentedProperties == null;
        if (flag1)
        {
          // The dictionary is created here rather than in Clear, which sets the field back to
          // null, so the first access after Clear sees an empty dictionary.
          _undocumentedProperties = new Dictionary<string, string>();
        }
        return _undocumentedProperties;
      }
    }

    /// <summary>
    /// This is the allow-list of extra keys that TrySetValue accepts. It combines the built-in
    /// names with a comma-separated application setting named "UndocumentedProperties". It is built
    /// on first use and then kept, so later configuration changes do not reach an existing builder.
    /// </summary>
    private List<string> ProviderUndocumentedPropertyList
    {
      get
      {
        bool flag1 = _providerUndocumentedPropertyList == null;
        if (flag1)
        {
          // The list starts from a fresh copy of the defaults, so names appended from
          // configuration stay private to this instance.
          _providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
          // A missing configuration key yields null, which the next test treats the same as an
          // empty value, leaving only the built-in names.
          string text1 = System.Configuration.ConfigurationSettings.AppSettings["UndocumentedProperties"];
          flag1 = !string.IsNullOrEmpty(text1);
          if (flag1)
          {
            // RemoveEmptyEntries drops only zero-length pieces. "Foo Bar,,Baz" gives "Foo Bar" and
            // "Baz", while a piece made only of spaces survives the split and becomes an empty
            // name after stripping.
            string[] array1 = text1.Split(new[]{ ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string text2 in array1)
            {
              // Names are normalised like TrySetValue keys so that List.Contains, which is
              // case-sensitive, can match: "Foo Bar" is stored as "foobar". ToLower here follows
              // the current culture, while TrySetValue lowercases with the invariant culture.
              // Duplicates are not removed, and they do not affect Contains.
              string text3 = System.Text.RegularExpressions.Regex.Replace(text2.ToLower(), @"\s+", string.Empty);
              _providerUndocumentedPropertyList.Add(text3);
            }
          }
        }
        return _providerUndocumentedPropertyList;
      }
    }

    /// <summary>
    /// Returns a new list on every call. The built-in names are already lowercase and free of
    /// spaces, so they match the normalised keys that TrySetValue produces.
    /// </summary>
    private static List<string> GetDefaultUndocumentedPropertyList()
    {
      return new List<string>(new[]{ "allowreadonlycolumnsinupdate", "cachecommandtimeout", "cachetransactionsize", "clientculture", "culture", "defaultcolumnsize", "enablemultiplesyncs", "executestoredprocforschema", "ignoretypes", "initiateoauth", "maxlogsize", "maxprecision", "oauthrefreshtoken", "oauthsettingslocation", "preloaddatalocation", "replaceinvaliddateswithnull", "replicateignoredeletederrors", "replicateinterval", "replicatestartdate", "schemacacheduration", "supportaccesslinkedmode", "timeout" });
    }

    /// <summary>
    /// Applies one key/value pair. A named setting is converted and set through its property, whose
    /// setter also writes the dictionary. Otherwise an allow-listed key is stored in
    /// UndocumentedProperties, and anything else returns false. Bool settings use
    /// Convert.ToBoolean; every other setting uses Convert.ToString, which turns null into an empty
    /// string.
    /// </summary>
    private bool TrySetValue(string key, object value)
    {
      // "SSH Auth Mode" becomes "sshauthmode" here. A null key throws ArgumentNullException from
      // Regex.Replace instead of returning false.
      key = System.Text.RegularExpressions.Regex.Replace(key, @"\s+", string.Empty).ToLowerInvariant();
      bool result;
      bool flag1 = _comparer.Compare(key, "aspnetimpersonation") == 0;
      if (flag1)
      {
        // Convert.ToBoolean accepts "true" or "false" in any letter case and numbers such as 1 or
        // 0, and turns null into false. Text such as "yes" or "1" throws FormatException, which
        // leaves the previous value in place because the property is never assigned.
        ASPNetImpersonation = Convert.ToBoolean(value);
        result = true;
      }
      else
      {
        bool flag2 = _comparer.Compare(key, "autocache") == 0;
        if (flag2)
        {
          AutoCache = Convert.ToBoolean(value);
          result = true;
        }
        else
        {
          bool flag3 = _comparer.Compare(key, "cacheconnection") == 0;
          if (flag3)
          {
            // Going through the property rather than the field is what writes the dictionary entry
            // under "Cache Connection". Setting only the field would leave ConnectionString out of
            // step.
            CacheConnection = Convert.ToString(value);
            result = true;
          }
          else
          {
            bool flag4 = _comparer.Compare(key, "cachelocation") == 0;
            if (flag4)
            {
              CacheLocation = Convert.ToString(value);
              result = true;
            }
            else
            {
              bool flag5 = _comparer.Compare(key, "cachemetadata") == 0;
              if (flag5)
              {
                CacheMetadata = Convert.ToBoolean(value);
                result = true;
              }
              else
              {
                bool flag6 = _comparer.Compare(key, "executequery") == 0;
                if (flag6)
                {
                  ExecuteQuery = Convert.ToBoolean(value);
                  result = true;
                }
                else
                {
                  bool flag7 = _comparer.Compare(key, "firewallautodetect") == 0;
                  if (flag7)
                  {
                    // The value is text, so anything is kept: this["Firewall Auto Detect"] = "no"
                    // stores "no" without parsing it.
                    FirewallAutoDetect = Convert.ToString(value);
                    result = true;
                  }
                  else
                  {
                    bool flag8 = _comparer.Compare(key, "firewallhost") == 0;
                    if (flag8)
                    {
                      FirewallHost = Convert.ToString(value);
                      result = true;
                    }
                    else
                    {
                      bool flag9 = _comparer.Compare(key, "firewallpassword") == 0;
                      if (flag9)
                      {
                        FireWallPassword = Convert.ToString(value);
                        result = true;
                      }
                      else
                      {
                        bool flag10 = _comparer.Compare(key, "firewallport") == 0;
                        if (flag10)
                        {
                          FirewallPort = Convert.ToString(value);
                          result = true;
                        }
                        else
                        {
                          bool flag11 = _comparer.Compare(key, "firewalltype") == 0;
                          if (flag11)
                          {
                            FirewallType = Convert.ToString(value);
                            result = true;
                          }
                          else
                          {
                            bool flag12 = _comparer.Compare(key, "firewalluser") == 0;
                            if (flag12)
                            {
                              FireWallUser = Convert.ToString(value);
                              result = true;
                            }
                            else
                            {
                              bool flag13 = _comparer.Compare(key, "host") == 0;
                              if (flag13)
                              {
                                Host = Convert.ToString(value);
                                result = true;
                              }
                              else
                              {
                                bool flag14 = _comparer.Compare(key, "location") == 0;
                                if (flag14)
                                {
                                  Location = Convert.ToString(value);
                                  result = true;
                                }
                                else
                                {
                                  bool flag15 = _comparer.Compare(key, "logfile") == 0;
                                  if (flag15)
                                  {
                                    Logfile = Convert.ToString(value);
                                    result = true;
                                  }
                                  else
                                  {
                                    bool flag16 = _comparer.Compare(key, "maxlogfilesize") == 0;
                                    if (flag16)
                                    {
                                      MaxLogFileSize = Convert.ToString(value);
                                      result = true;
                                    }
                                    else
                                    {
                                      bool flag17 = _comparer.Compare(key, "offline") == 0;
                                      if (flag17)
                                      {
                                        // Worked case: this["offline"] = "TRUE" sets Offline to
                                        // true and writes "True" under "Offline", so
                                        // ConnectionString then contains "Offline=True".
                                        Offline = Convert.ToBoolean(value);
                                        result = true;
                                      }
                                      else
                                      {
                                        bool flag18 = _comparer.Compare(key, "other") == 0;
                                        if (flag18)
                                        {
                                          Other = Convert.ToString(value);
                                          result = true;
                                        }
                                        else
                                        {
                                          bool flag19 = _comparer.Compare(key, "password") == 0;
                                          if (flag19)
                                          {
                                            Password = Convert.ToString(value);
                                            // The value is converted to text and stored in plain
                                            // form, both in the field and in the dictionary.
                                            result = true;
                                          }
                                          else
                                          {
                                            bool flag20 = _comparer.Compare(key, "port") == 0;
                                            if (flag20)
                                            {
                                              // Port stays text: this["port"] = 5985 passed as an
                                              // int is stored as "5985".
                                              Port = Convert.ToString(value);
                                              result = true;
                                            }
                                            else
                                            {
                                              bool flag21 = _comparer.Compare(key, "protocol") == 0;
                                              if (flag21)
                                              {
                                                Protocol = Convert.ToString(value);
                                                result = true;
                                              }
                                              else
                                              {
                                                bool flag22 = _comparer.Compare(key, "querycache") == 0;
                                                if (flag22)
                                                {
                                                  QueryCache = Convert.ToString(value);
                                                  result = true;
                                                }
                                                else
                                                {
                                                  bool flag23 = _comparer.Compare(key, "readonly") == 0;
                                                  if (flag23)
                                                  {
                                                    Readonly = Convert.ToBoolean(value);
                                                    result = true;
                                                  }
                                                  else
                                                  {
                                                    bool flag24 = _comparer.Compare(key, "scriptlocation") == 0;
                                                    if (flag24)
                                                    {
                                                      ScriptLocation = Convert.ToString(value);
                                                      result = true;
                                                    }
                                                    else
                                                    {
                                                      bool flag25 = _comparer.Compare(key, "sshacceptserverkey") == 0;
                                                      if (flag25)
                                                      {
                                                        SSHAcceptServerKey = Convert.ToString(value);
                                                        result = true;
                                                      }
                                                      else
                                                      {
                                                        bool flag26 = _comparer.Compare(key, "sshauthmode") == 0;
                                                        if (flag26)
                                                        {
                                                          SSHAuthMode = Convert.ToString(value);
                                                          result = true;
                                                        }
                                                        else
                                                        {
                                                          bool flag27 = _comparer.Compare(key, "sshcertstore") == 0;
                                                          if (flag27)
                                                          {
                                                            SSHCertStore = Convert.ToString(value);
                                                            result = true;
                                                          }
                                                          else
                                                          {
                                                            bool flag28 = _comparer.Compare(key, "sshcertstorepassword") == 0;
                                                            if (flag28)
                                                            {
                                                              SSHCertStorePassword = Convert.ToString(value);
                                                              result = true;
                                                            }
                                                            else
                                                            {
                                                              bool flag29 = _comparer.Compare(key, "sshcertstoretype") == 0;
                                                              if (flag29)
                                                              {
                                                                SSHCertStoreType = Convert.ToString(value);
                                                                result = true;
                                                              }
                                                              else
                                                              {
                                                                bool flag30 = _comparer.Compare(key, "sshcertsubject") == 0;
                                                                if (flag30)
                                                                {
                                                                  SSHCertSubject = Convert.ToString(value);
                                                                  result = true;
                                                                }
                                                                else
                                                                {
                                                                  bool flag31 = _comparer.Compare(key, "sshcompressionalgorithms") == 0;
                                                                  if (flag31)
                                                                  {
                                                                    SSHCompressionAlgorithms = Convert.ToString(value);
                                                                    result = true;
                                                                  }
                                                                  else
                                                                  {
                                                                    bool flag32 = _comparer.Compare(key, "tables") == 0;
                                                                    if (flag32)
                                                                    {
                                                                      Tables = Convert.ToString(value);
                                                                      result = true;
                                                                    }
                                                                    else
                                                                    {
                                                                      bool flag33 = _comparer.Compare(key, "timeout") == 0;
                                                                      if (flag33)
                                                                      {
                                                                        // Because this branch comes before the allow-list
                                                                        // test, "Timeout" in any spelling is handled by the
                                                                        // property and not stored in UndocumentedProperties.
                                                                        Timeout = Convert.ToString(value);
                                                                        result = true;
                                                                      }
                                                                      else
                                                                      {
                                                                        bool flag34 = _comparer.Compare(key, "user") == 0;
                                                                        if (flag34)
                                                                        {
                                                                          User = Convert.ToString(value);
                                                                          result = true;
                                                                        }
                                                                        else
                                                                        {
                                                                          bool flag35 = _comparer.Compare(key, "verbosity") == 0;
                                                                          if (flag35)
                                                                          {
                                                                            // This is the last named setting. Only keys that
                                                                            // none of the 35 branches matched reach the
                                                                            // allow-list below.
                                                                            Verbosity = Convert.ToString(value);
                                                                            result = true;
                                                                          }
                                                                          else
                                                                          {
                                                                            // At this point the key
                                                                            // has had its
                                                                            // whitespace stripped
                                                                            // and has been
                                                                            // lowercased, so
                                                                            // "ClientCulture" and
                                                                            // "clientculture" both
                                                                            // match the stored
                                                                            // "clientculture".
                                                                            bool flag36 = ProviderUndocumentedPropertyList.Contains(key);
                                                                            // The first test here builds the cached allow-list,
                                                                            // which may read application configuration.
                                                                            if (flag36)
                                                                            {
                                                                              // The value is stored only in
                                                                              // UndocumentedProperties, as text. The base
                                                                              // dictionary is not touched, so it does not appear
                                                                              // in ConnectionString, and a repeated key overwrites
                                                                              // the earlier value.
                                                                              UndocumentedProperties[key] = Convert.ToString(value);
                                                                              result = true;
                                                                            }
                                                                            else
                                                                            {
                                                                              // For an unknown key nothing is stored, and the
                                                                              // indexer setter reports it as ArgumentException.
                                                                              result = false;
                                                                            }
                                                                          }
                                                                        }
                                                                      }
                                                                    }
                                                                  }
                                                                }
                                                              }
                                                            }
                                                          }
                                                        }
                                                      }
                                                    }
                                                  }
                                                }
                                              }
                                            }
                                          }
                                        }
                                      }
                                    }
                                  }
                                }
                              }
                            }
                          }
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }
      return result;
    }
  }
}
