/*
 * Exposes a CSV provider's connection settings as typed, designer-friendly properties on a
 * DbConnectionStringBuilder subclass. Each property keeps its value in a private backing field,
 * and its setter also passes the value to SetValue under a key that is spelled exactly like the
 * property's DisplayName. The getter reads only the field, while the keyword store is fed only
 * through the setter. Component-model attributes control how a property grid groups, labels,
 * masks, edits, refreshes and resets each setting. Setters can run in any order, since each one
 * touches only its own field and its own key.
 */
using System;
using System.ComponentModel;
using System.Data.Common;
using ZenraRa;

namespace ZenraRa
{
  public partial class CSVConnectionStringBuilder : System.Data.Common.DbConnectionStringBuilder
  {
    #region DirectoryRetrievalDepth
    /// <summary>
    /// The default is the string "-1" because the property is a string. A designer compares
    /// DefaultValue with the current value through Equals, so a typed -1 would never equal the text
    /// "-1", and the setting would always appear changed.
    /// </summary>
    [Description("Limit the subfolders recursively scanned when IncludeSubdirectories is enabled.")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Directory Retrieval Depth")]
    [Category("")]
    [DefaultValue("-1")]
    public string DirectoryRetrievalDepth
    {
      // Reads the backing field, not the base class's key/value store. The getter therefore
      // reports what was last written through this setter or directly to the field, not a value
      // placed through the indexer.
      get
      {
        return _DirectoryRetrievalDepth;
      }
      set
      {
        // The field is assigned before SetValue runs. If SetValue throws, the getter already
        // returns the new value even though the key/value store may still hold the old one.
        _DirectoryRetrievalDepth = value;
        // The key must match the DisplayName above character for character, including spaces.
        // Renaming one without the other splits the designer label from the key that SetValue
        // stores.
        SetValue("Directory Retrieval Depth", value);
      }
    }


    #endregion // DirectoryRetrievalDepth

    #region ExcludeFileExtensions
    /// <summary>
    /// The default is false, which is also the CLR default for bool. A backing field left
    /// uninitialized therefore agrees with the designer default, so the property grid does not show
    /// it as modified.
    /// </summary>
    [Description("Set to true if file extensions should be excluded from table names.")]
    [DisplayName("Exclude File Extensions")]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(false)]
    public bool ExcludeFileExtensions
    {
      get
      {
        return _ExcludeFileExtensions;
      }
      set
      {
        _ExcludeFileExtensions = value;
        // The bool itself, not its text, is handed to SetValue. Any conversion to the string
        // written into the connection string happens inside SetValue.
        SetValue("Exclude File Extensions", value);
      }
    }


    #endregion // ExcludeFileExtensions

    #region ExcludeFiles
    /// <summary>
    /// Holds a comma-separated list as a single string. The setter neither splits nor validates it,
    /// so spacing and case are stored exactly as given.
    /// </summary>
    [Category("")]
    [DisplayName("Exclude Files")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("Comma-separated list of file extensions to exclude from the set of the files modeled as tables.")]
    public string ExcludeFiles
    {
      get
      {
        return _ExcludeFiles;
      }
      set
      {
        _ExcludeFiles = value;
        SetValue("Exclude Files", value);
      }
    }


    #endregion // ExcludeFiles

    #region ExtendedProperties
    /// <summary>
    /// Unlike the general-purpose settings, this one sits in the "Data Formatting" category, next
    /// to the text-parsing options. The value is kept as one opaque string.
    /// </summary>
    [Description("The Microsoft Jet OLE DB 4.0-compatible extended properties for text files.")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Extended Properties")]
    [DefaultValue("")]
    [Category("Data Formatting")]
    public string ExtendedProperties
    {
      get
      {
        return _ExtendedProperties;
      }
      set
      {
        _ExtendedProperties = value;
        // The whole extended-properties string goes to SetValue under a single key. Any parsing of
        // its inner parts happens elsewhere.
        SetValue("Extended Properties", value);
      }
    }


    #endregion // ExtendedProperties

    #region FirewallPassword
    /// <summary>
    /// PasswordPropertyText(true) only makes a property grid draw the value with mask characters.
    /// The setter below still stores and forwards the plain text unchanged.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Description("A password used to authenticate to a proxy-based firewall.")]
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
      set
      {
        _FirewallPassword = value;
        SetValue("Firewall Password", value);
      }
    }


    #endregion // FirewallPassword

    #region FirewallPort
    /// <summary>
    /// The default is 0, the CLR default for int, so a fresh field matches the designer default.
    /// The setter accepts any int, including negative values and values above 65535.
    /// </summary>
    [Category("Firewall")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Firewall Port")]
    [DefaultValue(0)]
    [Description("The TCP port for a proxy-based firewall.")]
    public int FirewallPort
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


    #endregion // FirewallPort

    #region FirewallServer
    /// <summary>
    /// Holds a host name or address as free text, and nothing here resolves or checks it.
    /// </summary>
    [DisplayName("Firewall Server")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Firewall")]
    [DefaultValue("")]
    [Description("The name or IP address of a proxy-based firewall.")]
    public string FirewallServer
    {
      get
      {
        return _FirewallServer;
      }
      set
      {
        _FirewallServer = value;
        SetValue("Firewall Server", value);
      }
    }


    #endregion // FirewallServer

    #region FirewallType
    /// <summary>
    /// CandidateValue lists four choices separated by commas, and the default "NONE" is one of
    /// them. The setter does not check new values against that list, so any string is stored and
    /// forwarded as given.
    /// </summary>
    [DefaultValue("NONE")]
    [Description("The protocol used by a proxy-based firewall.")]
    [DisplayName("Firewall Type")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Firewall")]
    [TypeConverter(typeof(CSVConnectionStringBuilderConverter))]
    [CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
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


    #endregion // FirewallType

    #region FirewallUser
    [Category("Firewall")]
    [DisplayName("Firewall User")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The user name to use to authenticate with a proxy-based firewall.")]
    [DefaultValue("")]
    public string FirewallUser
    {
      get
      {
        return _FirewallUser;
      }
      set
      {
        _FirewallUser = value;
        SetValue("Firewall User", value);
      }
    }


    #endregion // FirewallUser

    #region FMT
    /// <summary>
    /// The DisplayName and the key are both the bare abbreviation, so the connection-string keyword
    /// is "FMT" rather than a spaced phrase.
    /// </summary>
    [Category("Data Formatting")]
    [Description("The format to be used to parse all text files.")]
    [DisplayName("FMT")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("CsvDelimited")]
    public string FMT
    {
      get
      {
        return _FMT;
      }
      set
      {
        _FMT = value;
        SetValue("FMT", value);
      }
    }


    #endregion // FMT

    #region GenerateSchemaFiles
    /// <summary>
    /// The default "Never" is one of the four candidates in the list. As with the other
    /// CandidateValue properties, the setter stores the text without matching it against that list.
    /// </summary>
    [DisplayName("Generate Schema Files")]
    [CandidateValue("Never,OnUse,OnStart,OnCreate")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("")]
    [DefaultValue("Never")]
    [TypeConverter(typeof(CSVConnectionStringBuilderConverter))]
    [Description("Indicates the user preference as to when schemas should be generated and saved.")]
    public string GenerateSchemaFiles
    {
      get
      {
        return _GenerateSchemaFiles;
      }
      set
      {
        _GenerateSchemaFiles = value;
        // The string goes to SetValue exactly as assigned. A misspelled choice is therefore
        // recorded as-is and not rejected here.
        SetValue("Generate Schema Files", value);
      }
    }


    #endregion // GenerateSchemaFiles

    #region IgnoreBlankRows
    /// <summary>
    /// Like the other "Data Formatting" flags, this one is a bool whose DefaultValue of false
    /// matches an uninitialized field.
    /// </summary>
    [DisplayName("Ignore Blank Rows")]
    [Description("Indicates whether to skip the empty rows.")]
    [Category("Data Formatting")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(false)]
    public bool IgnoreBlankRows
    {
      get
      {
        return _IgnoreBlankRows;
      }
      set
      {
        _IgnoreBlankRows = value;
        SetValue("Ignore Blank Rows", value);
      }
    }


    #endregion // IgnoreBlankRows

    #region IgnoreIncompleteRows
    /// <summary>
    /// This flag is independent of IgnoreBlankRows. Each keeps its own field and key, so setting
    /// one never changes the other.
    /// </summary>
    [DisplayName("Ignore Incomplete Rows")]
    [DefaultValue(false)]
    [Category("Data Formatting")]
    [Description("Indicates whether to ignore incomplete rows.")]
    [RefreshProperties(RefreshProperties.All)]
    public bool IgnoreIncompleteRows
    {
      get
      {
        return _IgnoreIncompleteRows;
      }
      set
      {
        _IgnoreIncompleteRows = value;
        SetValue("Ignore Incomplete Rows", value);
      }
    }


    #endregion // IgnoreIncompleteRows

    #region IncludeColumnHeaders
    /// <summary>
    /// The DefaultValue of true differs from the CLR default of false. The backing field must start
    /// as true for a new builder to match the designer default; otherwise the property grid would
    /// report it as modified.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(true)]
    [DisplayName("Include Column Headers")]
    [Category("Data Formatting")]
    [Description("Whether to get column names from the first line of the specified files.")]
    public bool IncludeColumnHeaders
    {
      get
      {
        return _IncludeColumnHeaders;
      }
      set
      {
        _IncludeColumnHeaders = value;
        SetValue("Include Column Headers", value);
      }
    }


    #endregion // IncludeColumnHeaders

    #region IncludeDropboxTeamResources
    /// <summary>
    /// The default is false and the setting is stored as a bool. Nothing in this setter connects it
    /// to the other settings.
    /// </summary>
    [DisplayName("Include Dropbox Team Resources")]
    [Description("Indicates if you want to include Dropbox team files and folders.")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(false)]
    [Category("")]
    public bool IncludeDropboxTeamResources
    {
      get
      {
        return _IncludeDropboxTeamResources;
      }
      set
      {
        _IncludeDropboxTeamResources = value;
        SetValue("Include Dropbox Team Resources", value);
      }
    }


    #endregion // IncludeDropboxTeamResources

    #region IncludeEmptyHeaders
    /// <summary>
    /// The default is false and the setting is stored like the other bool flags. Its key is
    /// "Include Empty Headers".
    /// </summary>
    [DisplayName("Include Empty Headers")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Data Formatting")]
    [DefaultValue(false)]
    [Description("Whether to include empty value for a column name within column header.")]
    public bool IncludeEmptyHeaders
    {
      get
      {
        return _IncludeEmptyHeaders;
      }
      set
      {
        _IncludeEmptyHeaders = value;
        SetValue("Include Empty Headers", value);
      }
    }


    #endregion // IncludeEmptyHeaders

    #region IncludeFiles
    /// <summary>
    /// The default "CSV,TXT,TAB" holds three comma-separated entries in one string. The setter
    /// keeps them as a single string and does not split them into a list.
    /// </summary>
    [Category("")]
    [DisplayName("Include Files")]
    [Description("Comma-separated list of file extensions to include into the set of the files modeled as tables.")]
    [DefaultValue("CSV,TXT,TAB")]
    [RefreshProperties(RefreshProperties.All)]
    public string IncludeFiles
    {
      get
      {
        return _IncludeFiles;
      }
      set
      {
        _IncludeFiles = value;
        SetValue("Include Files", value);
      }
    }


    #endregion // IncludeFiles

    #region IncludeSubdirectories
    /// <summary>
    /// The default is false. DirectoryRetrievalDepth is stored separately, so changing this flag
    /// leaves the depth value untouched.
    /// </summary>
    [DisplayName("Include Subdirectories")]
    [Description("Whether to read files from nested folders. In the case of a name collision, table names are prefixed by the underscore-separated folder names.")]
    [Category("")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(false)]
    public bool IncludeSubdirectories
    {
      get
      {
        return _IncludeSubdirectories;
      }
      set
      {
        _IncludeSubdirectories = value;
        SetValue("Include Subdirectories", value);
      }
    }


    #endregion // IncludeSubdirectories

    #region InitiateOAuth
    /// <summary>
    /// The default "OFF" is the first of the three candidates. Because the value is a string, case
    /// and spelling are passed on exactly as typed.
    /// </summary>
    [DisplayName("Initiate OAuth")]
    [RefreshProperties(RefreshProperties.All)]
    [TypeConverter(typeof(CSVConnectionStringBuilderConverter))]
    [Description("Set this property to initiate the process to obtain or refresh the OAuth access token when you connect.")]
    [DefaultValue("OFF")]
    [CandidateValue("OFF,GETANDREFRESH,REFRESH")]
    [Category("OAuth")]
    public string InitiateOAuth
    {
      get
      {
        return _InitiateOAuth;
      }
      set
      {
        _InitiateOAuth = value;
        SetValue("Initiate OAuth", value);
      }
    }


    #endregion // InitiateOAuth

    #region InsertMode
    /// <summary>
    /// The default "SingleFile" is one of the two listed modes. The setter accepts any text, so a
    /// value outside the list reaches SetValue unchanged.
    /// </summary>
    [TypeConverter(typeof(CSVConnectionStringBuilderConverter))]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Insert Mode")]
    [Category("")]
    [DefaultValue("SingleFile")]
    [CandidateValue("FilePerBatch,SingleFile")]
    [Description("Specifies the mode for inserting data into CSV files.")]
    public string InsertMode
    {
      get
      {
        return _InsertMode;
      }
      set
      {
        _InsertMode = value;
        SetValue("Insert Mode", value);
      }
    }


    #endregion // InsertMode

    #region KerberosKDC
    /// <summary>
    /// This property and the five Kerberos properties that follow it are plain strings with empty
    /// defaults. None of them is validated or cross-checked here.
    /// </summary>
    [Description("The Kerberos Key Distribution Center (KDC) service used to authenticate the user.")]
    [DisplayName("Kerberos KDC")]
    [DefaultValue("")]
    [Category("Kerberos")]
    [RefreshProperties(RefreshProperties.All)]
    public string KerberosKDC
    {
      get
      {
        return _KerberosKDC;
      }
      set
      {
        _KerberosKDC = value;
        SetValue("Kerberos KDC", value);
      }
    }


    #endregion // KerberosKDC

    #region KerberosKeytabFile
    /// <summary>
    /// Stores a file path as text. The setter does not check whether the file exists.
    /// </summary>
    [Category("Kerberos")]
    [DisplayName("Kerberos Keytab File")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The Keytab file containing your pairs of Kerberos principals and encrypted keys.")]
    public string KerberosKeytabFile
    {
      get
      {
        return _KerberosKeytabFile;
      }
      set
      {
        _KerberosKeytabFile = value;
        SetValue("Kerberos Keytab File", value);
      }
    }


    #endregion // KerberosKeytabFile

    #region KerberosRealm
    [DisplayName("Kerberos Realm")]
    [Description("The Kerberos Realm used to authenticate the user.")]
    [Category("Kerberos")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    public string KerberosRealm
    {
      get
      {
        return _KerberosRealm;
      }
      set
      {
        _KerberosRealm = value;
        SetValue("Kerberos Realm", value);
      }
    }


    #endregion // KerberosRealm

    #region KerberosServiceKDC
    /// <summary>
    /// The service-side KDC and realm are kept in fields separate from the user-side KerberosKDC
    /// and KerberosRealm, so each pair can be set independently.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [DisplayName("Kerberos Service KDC")]
    [Description("The Kerberos KDC of the service.")]
    [Category("Kerberos")]
    public string KerberosServiceKDC
    {
      get
      {
        return _KerberosServiceKDC;
      }
      set
      {
        _KerberosServiceKDC = value;
        SetValue("Kerberos Service KDC", value);
      }
    }


    #endregion // KerberosServiceKDC

    #region KerberosServiceRealm
    [Category("Kerberos")]
    [DisplayName("Kerberos Service Realm")]
    [Description("The Kerberos realm of the service.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string KerberosServiceRealm
    {
      get
      {
        return _KerberosServiceRealm;
      }
      set
      {
        _KerberosServiceRealm = value;
        SetValue("Kerberos Service Realm", value);
      }
    }


    #endregion // KerberosServiceRealm

    #region KerberosSPN
    [DisplayName("Kerberos SPN")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Kerberos")]
    [DefaultValue("")]
    [Description("The service principal name (SPN) for the Kerberos Domain Controller.")]
    public string KerberosSPN
    {
      get
      {
        return _KerberosSPN;
      }
      set
      {
        _KerberosSPN = value;
        SetValue("Kerberos SPN", value);
      }
    }


    #endregion // KerberosSPN

    #region KerberosTicketCache
    /// <summary>
    /// Holds a full file path as text. No editor attribute is attached, unlike Location and
    /// Logfile, so the designer edits it as a plain string.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Category("Kerberos")]
    [DisplayName("Kerberos Ticket Cache")]
    [Description("The full file path to an MIT Kerberos credential cache file.")]
    public string KerberosTicketCache
    {
      get
      {
        return _KerberosTicketCache;
      }
      set
      {
        _KerberosTicketCache = value;
        SetValue("Kerberos Ticket Cache", value);
      }
    }


    #endregion // KerberosTicketCache

    #region Location
    /// <summary>
    /// The default begins with the %APPDATA% token, and the C# "\\" escapes each yield one
    /// backslash at run time. The setter stores the text without expanding the environment
    /// variable.
    /// </summary>
    [DisplayName("Location")]
    [RefreshProperties(RefreshProperties.All)]
    [Editor(typeof(FolderSelector), typeof(System.Drawing.Design.UITypeEditor))]
    [Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
    [DefaultValue("%APPDATA%\\EvdeFen\\CSV Data Provider\\Schema")]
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


    #endregion // Location

    #region Logfile
    /// <summary>
    /// FileSelector is registered as this property's UITypeEditor, parallel to the FolderSelector
    /// on Location.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [Editor(typeof(FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
    [DefaultValue("")]
    [Category("Logging")]
    [Description("A filepath which designates the name and location of the log file.")]
    [DisplayName("Logfile")]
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


    #endregion // Logfile

    #region LogModules
    /// <summary>
    /// Holds the module list as one string, with an empty default. Nothing here parses it.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [DisplayName("Log Modules")]
    [Description("Core modules to be included in the log file.")]
    [Category("Logging")]
    public string LogModules
    {
      get
      {
        return _LogModules;
      }
      set
      {
        _LogModules = value;
        SetValue("Log Modules", value);
      }
    }


    #endregion // LogModules

    #region MaxCellLength
    /// <summary>
    /// The default is -1, so the backing field must be initialized to -1 to match the designer
    /// default. The setter stores any int, so values such as -5 or 0 are forwarded unchanged.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(-1)]
    [DisplayName("Max Cell Length")]
    [Category("Data Formatting")]
    [Description("Max length a cell can hold, after passing this number the cell content will get truncated. If value is -1 then we don't limit the cell content length.")]
    public int MaxCellLength
    {
      get
      {
        return _MaxCellLength;
      }
      set
      {
        _MaxCellLength = value;
        SetValue("Max Cell Length", value);
      }
    }


    #endregion // MaxCellLength

    #region MaximumColumnSize
    /// <summary>
    /// The default of 16000 is nonzero, so a new builder matches it only if the field starts at
    /// 16000 and not at the CLR default of 0.
    /// </summary>
    [DisplayName("Maximum Column Size")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(16000)]
    [Category("")]
    [Description("The maximum column size.")]
    public int MaximumColumnSize
    {
      get
      {
        return _MaximumColumnSize;
      }
      set
      {
        _MaximumColumnSize = value;
        SetValue("Maximum Column Size", value);
      }
    }


    #endregion // MaximumColumnSize

    #region MaxLogFileCount
    /// <summary>
    /// The default is -1, and this property is typed as int. The setter passes the number itself to
    /// SetValue.
    /// </summary>
    [DisplayName("Max Log File Count")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Logging")]
    [Description("A string specifying the maximum file count of log files.")]
    [DefaultValue(-1)]
    public int MaxLogFileCount
    {
      get
      {
        return _MaxLogFileCount;
      }
      set
      {
        _MaxLogFileCount = value;
        SetValue("Max Log File Count", value);
      }
    }


    #endregion // MaxLogFileCount

    #region MaxLogFileSize
    /// <summary>
    /// The size is kept as text with a unit suffix, such as the default "100MB". The setter does
    /// not parse the suffix or the number before storing it.
    /// </summary>
    [DisplayName("Max Log File Size")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("A string specifying the maximum size in bytes for a log file (for example, 10 MB).")]
    [Category("Logging")]
    [DefaultValue("100MB")]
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


    #endregion // MaxLogFileSize

    #region MaxRows
    /// <summary>
    /// The default is -1. Like the other int settings, it is written through without range checks,
    /// so any int, including 0, is stored.
    /// </summary>
    [DisplayName("Max Rows")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("")]
    [DefaultValue(-1)]
    [Description("Limits the number of rows returned rows when no aggregation or group by is used in the query. This helps avoid performance issues at design time.")]
    public int MaxRows
    {
      get
      {
        return _MaxRows;
      }
      set
      {
        _MaxRows = value;
        SetValue("Max Rows", value);
      }
    }


    #endregion // MaxRows

    #region MetadataDiscoveryURI
    /// <summary>
    /// The value is stored as a string and is not parsed as a URI here, so malformed text is
    /// accepted.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Category("Schema")]
    [DisplayName("Metadata Discovery URI")]
    [Description("Used together with AggregateFiles , this property specifies a specific file to read the schema of the AggregatedFiles result set.")]
    public string MetadataDiscoveryURI
    {
      get
      {
        return _MetadataDiscoveryURI;
      }
      set
      {
        _MetadataDiscoveryURI = value;
        SetValue("Metadata Discovery URI", value);
      }
    }


    #endregion // MetadataDiscoveryURI

    #region MFASerialNumber
    /// <summary>
    /// The MyBrowsable marker appears only on the two properties in the "AWS Authentication"
    /// category. The setter behaves like every other string setter here.
    /// </summary>
    [DisplayName("MFA Serial Number")]
    [RefreshProperties(RefreshProperties.All)]
    [MyBrowsable]
    [Description("The serial number of the MFA device if one is being used.")]
    [DefaultValue("")]
    [Category("AWS Authentication")]
    public string MFASerialNumber
    {
      get
      {
        return _MFASerialNumber;
      }
      set
      {
        _MFASerialNumber = value;
        SetValue("MFA Serial Number", value);
      }
    }


    #endregion // MFASerialNumber

    #region MFAToken
    [Category("AWS Authentication")]
    [DisplayName("MFA Token")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [MyBrowsable]
    [Description("The temporary token available from your MFA device.")]
    public string MFAToken
    {
      get
      {
        return _MFAToken;
      }
      set
      {
        _MFAToken = value;
        SetValue("MFA Token", value);
      }
    }


    #endregion // MFAToken

    #region NullValues
    /// <summary>
    /// The comma-separated list is kept whole in one string. For example, "NA,-" is stored and
    /// forwarded as that single text, not as two items.
    /// </summary>
    [DisplayName("Null Values")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Data Formatting")]
    [Description("A comma separated list which will be replaced with nulls if there are found in the CSV file.")]
    [DefaultValue("")]
    public string NullValues
    {
      get
      {
        return _NullValues;
      }
      set
      {
        _NullValues = value;
        SetValue("Null Values", value);
      }
    }


    #endregion // NullValues

    #region OAuthAccessToken
    /// <summary>
    /// The access token and its secret each have their own field and key. Assigning one never
    /// clears or changes the other.
    /// </summary>
    [DisplayName("OAuth Access Token")]
    [DefaultValue("")]
    [Category("OAuth")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The access token for connecting using OAuth.")]
    public string OAuthAccessToken
    {
      get
      {
        return _OAuthAccessToken;
      }
      set
      {
        _OAuthAccessToken = value;
        SetValue("OAuth Access Token", value);
      }
    }


    #endregion // OAuthAccessToken

    #region OAuthAccessTokenSecret
    [DisplayName("OAuth Access Token Secret")]
    [Description("The OAuth access token secret for connecting using OAuth.")]
    [Category("OAuth")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string OAuthAccessTokenSecret
    {
      get
      {
        return _OAuthAccessTokenSecret;
      }
      set
      {
        _OAuthAccessTokenSecret = value;
        SetValue("OAuth Access Token Secret", value);
      }
    }


    #endregion // OAuthAccessTokenSecret

    #region OAuthAccessTokenURL
    [Description("The URL to retrieve the OAuth access token from.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("OAuth Access Token URL")]
    [Category("OAuth")]
    public string OAuthAccessTokenURL
    {
      get
      {
        return _OAuthAccessTokenURL;
      }
      set
      {
        _OAuthAccessTokenURL = value;
        SetValue("OAuth Access Token URL", value);
      }
    }


    #endregion // OAuthAccessTokenURL

    #region OAuthAuthorizationURL
    [DisplayName("OAuth Authorization URL")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The authorization URL for the OAuth service.")]
    [DefaultValue("")]
    [Category("OAuth")]
    public string OAuthAuthorizationURL
    {
      get
      {
        return _OAuthAuthorizationURL;
      }
      set
      {
        _OAuthAuthorizationURL = value;
        SetValue("OAuth Authorization URL", value);
      }
    }


    #endregion // OAuthAuthorizationURL

    #region OAuthClientId
    [Category("OAuth")]
    [DisplayName("OAuth Client Id")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("The client Id assigned when you register your application with an OAuth authorization server.")]
    public string OAuthClientId
    {
      get
      {
        return _OAuthClientId;
      }
      set
      {
        _OAuthClientId = value;
        SetValue("OAuth Client Id", value);
      }
    }


    #endregion // OAuthClientId

    #region OAuthClientSecret
    [Category("OAuth")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The client secret assigned when you register your application with an OAuth authorization server.")]
    [DisplayName("OAuth Client Secret")]
    [DefaultValue("")]
    public string OAuthClientSecret
    {
      get
      {
        return _OAuthClientSecret;
      }
      set
      {
        _OAuthClientSecret = value;
        SetValue("OAuth Client Secret", value);
      }
    }


    #endregion // OAuthClientSecret

    #region OAuthExpiresIn
    /// <summary>
    /// The lifetime is held as a string, not a number, so the empty default is distinct from a
    /// value of "0".
    /// </summary>
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("OAuth")]
    [Description("The lifetime in seconds of the OAuth AccessToken.")]
    [DisplayName("OAuth Expires In")]
    public string OAuthExpiresIn
    {
      get
      {
        // The local copy returns the same reference as the field, so this getter behaves exactly
        // like a direct return.
        var value  = _OAuthExpiresIn;
        return value;
      }
      set
      {
        _OAuthExpiresIn = value;
        SetValue("OAuth Expires In", value);
      }
    }


    #endregion // OAuthExpiresIn

    #region OAuthGrantType
    /// <summary>
    /// The default "CODE" is the first of the three candidates. Like the other candidate lists, it
    /// is not enforced by this setter.
    /// </summary>
    [Category("OAuth")]
    [TypeConverter(typeof(CSVConnectionStringBuilderConverter))]
    [DefaultValue("CODE")]
    [CandidateValue("CODE,CLIENT,PASSWORD")]
    [DisplayName("OAuth Grant Type")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The grant type for the OAuth flow.")]
    public string OAuthGrantType
    {
      get
      {
        var value  = _OAuthGrantType;
        return value;
      }
      set
      {
        _OAuthGrantType = value;
        SetValue("OAuth Grant Type", value);
      }
    }


    #endregion // OAuthGrantType

    #region OAuthIncludeCallbackURL
    /// <summary>
    /// The DefaultValue of true means the backing field must start as true for a new builder to
    /// match the designer default, as with IncludeColumnHeaders.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("OAuth Include Callback URL")]
    [DefaultValue(true)]
    [Description("Whether to include the callback URL in an access token request.")]
    [Category("OAuth")]
    public bool OAuthIncludeCallbackURL
    {
      get
      {
        return _OAuthIncludeCallbackURL;
      }
      set
      {
        _OAuthIncludeCallbackURL = value;
        SetValue("OAuth Include Callback URL", value);
      }
    }


    #endregion // OAuthIncludeCallbackURL

    #region OAuthJWTCert
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Category("JWT OAuth")]
    [DisplayName("OAuth JWT Cert")]
    [Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [Description("The JWT Certificate store.")]
    public string OAuthJWTCert
    {
      get
      {
        return _OAuthJWTCert;
      }
      set
      {
        _OAuthJWTCert = value;
        SetValue("OAuth JWT Cert", value);
      }
    }


    #endregion // OAuthJWTCert

    #region OAuthJWTCertPassword
    /// <summary>
    /// The mask applies only to display. The password is stored in the field and passed to SetValue
    /// as plain text, as with FirewallPassword.
    /// </summary>
    [PasswordPropertyText(true)]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("JWT OAuth")]
    [DisplayName("OAuth JWT Cert Password")]
    [Description("The password for the OAuth JWT certificate.")]
    public string OAuthJWTCertPassword
    {
      get
      {
        return _OAuthJWTCertPassword;
      }
      set
      {
        _OAuthJWTCertPassword = value;
        SetValue("OAuth JWT Cert Password", value);
      }
    }


    #endregion // OAuthJWTCertPassword

    #region OAuthJWTCertSubject
    /// <summary>
    /// The default is the literal "*". It is stored and passed to SetValue as given, with no
    /// interpretation here.
    /// </summary>
    [DefaultValue("*")]
    [Category("JWT OAuth")]
    [Description("The subject of the OAuth JWT certificate.")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("OAuth JWT Cert Subject")]
    public string OAuthJWTCertSubject
    {
      get
      {
        return _OAuthJWTCertSubject;
      }
      set
      {
        _OAuthJWTCertSubject = value;
        // This is the last setter in the partial class, and it follows the same pattern as the
        // rest: assign the field, then report the value under the DisplayName key.
        SetValue("OAuth JWT Cert Subject", value);
      }
    }


    #endregion // OAuthJWTCertSubject
  }
}
