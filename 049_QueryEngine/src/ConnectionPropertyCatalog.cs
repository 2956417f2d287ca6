using System;

namespace QueryEngine
{
  using System.Web;
  
  /// <summary>
  /// Supplies the connection-setting catalog for this provider as one flat string table that tools
  /// read to build connection dialogs and to check connection strings. The class keeps no state.
  /// Every call returns the same content, so the table is the only thing to edit when a setting is
  /// added, removed or changed. The table has no record count or schema of its own. Every reader
  /// depends on the fixed record layout described on the method below, so a change to that layout
  /// has to be made in the readers at the same time.
  /// </summary>
  internal sealed class ConnectionPropertyCatalog : ProviderSettingsBase
  {
    /// <summary>
    /// Returns every setting as consecutive records of exactly 19 strings, always in this field
    /// order: Name, Shortname, Type, Default, Values, Description, Is Hidden, Category, Is
    /// Required, Value Serialized, Display Order, Sample Index, Hierarchy, Parent, Supported
    /// Products, Column Name, Predecessor Overrides, Other Metadata, Hierarchy Parent. There is no
    /// separator or key between records. Field k of record n is found at index n * 19 + k. For
    /// example, IncludeMessage is the third record (n = 2), so it starts at index 38 and its Type
    /// "bool" is at index 40. Adding, dropping or reordering a single string shifts every later
    /// record, and readers then take each field from the wrong slot with no error. The array length
    /// must stay a multiple of 19.
    /// </summary>
    public override string[] GetPropertyMetadata()
    {
      return new []
      {
        "AuthScheme", /* Name */
        "Auth Scheme", /* Shortname */
        "string", /* Type */
        "Auto", /* Default */
        "Basic,Auto,OAuth,OAuthJWT,GCPInstanceAccount", /* Values */
        "The type of authentication to use when connecting to Gmail.", /* Description */
        "false", /* Is Hidden */
        "Authentication", /* Category */
        "true", /* Is Required */
        "", /* Value Serialized */
        "1", /* Display Order */
        "1", /* Sample Index */
        "Schema=REST,IMAP", /* Hierarchy */
        "", /* Parent */
        "ASTERIABASIC", /* Supported Products */
        "AuthScheme", /* Column Name */
        "RequiredBasic", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "BrowsableSchemas", /* Name */
        "Browsable Schemas", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "This property restricts the schemas reported to a subset of the available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC.", /* Description */
        "false", /* Is Hidden */
        "Schema", /* Category */
        "true", /* Is Required */
        "", /* Value Serialized */
        "2", /* Display Order */
        "35", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "BrowsableSchemas", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "IncludeMessage", /* Name */
        "Include Message", /* Shortname */
        "bool", /* Type */
        "false", /* Default */
        "", /* Values */
        "Whether to include message body content and attachment data or not.", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "true", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "99", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "IncludeMessage", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "IsHTML", /* Name */
        "Is HTML", /* Shortname */
        "bool", /* Type */
        "true", /* Default */
        "", /* Values */
        "Determines whether the MesssageBody is HTML or plain-text.", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "true", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "99", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "IsHTML", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "KeepAlive", /* Name */
        "Keep Alive", /* Shortname */
        "bool", /* Type */
        "true", /* Default */
        "", /* Values */
        "The IMAP connection should be kept alive when this value is true.", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "true", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "99", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "KeepAlive", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "ListMailboxes", /* Name */
        "List Mailboxes", /* Shortname */
        "string", /* Type */
        "All", /* Default */
        "All,Subscribed", /* Values */
        "Whether to list all mailboxes or just the subscribed IMAP mailboxes.", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "true", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "99", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "ListMailboxes", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "MaxItems", /* Name */
        "Max Items", /* Shortname */
        "string", /* Type */
        "100", /* Default */
        "", /* Values */
        "Maximum number of items to return.", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "true", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "99", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "MaxItems", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "MaxRows", /* Name */
        "Max Rows", /* Shortname */
        "int", /* Type */
        "-1", /* Default */
        "", /* Values */
        "Limits the number of rows returned rows when no aggregation or group by is used in the query. This helps avoid performance issues at design time.", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "true", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "99", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "MaxRows", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "MessageCharset", /* Name */
        "Message Charset", /* Shortname */
        "string", /* Type */
        "UTF-8", /* Default */
        "", /* Values */
        "Specifies the session character set for decoding character data transferred from the IMAP server.", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "true", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "99", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "MessageCharset", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "OAuthClientId", /* Name */
        "OAuth Client Id", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "The client Id assigned when you register your application with an OAuth authorization server.", /* Description */
        "true", /* Is Hidden */
        "OAuth", /* Category */
        "true", /* Is Required */
        "", /* Value Serialized */
        "3", /* Display Order */
        "10", /* Sample Index */
        "AuthScheme=OAuth", /* Hierarchy */
        "", /* Parent */
        "OAUTHFIELD  ASTERIABASIC", /* Supported Products */
        "OAuthClientId", /* Column Name */
        "RequiredBasic", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "OAuthClientSecret", /* Name */
        "OAuth Client Secret", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "The client secret assigned when you register your application with an OAuth authorization server.", /* Description */
        "true", /* Is Hidden */
        "OAuth", /* Category */
        "true", /* Is Required */
        "SENSITIVE", /* Value Serialized */
        "4", /* Display Order */
        "10", /* Sample Index */
        "AuthScheme=OAuth", /* Hierarchy */
        "", /* Parent */
        "OAUTHFIELD  ASTERIABASIC", /* Supported Products */
        "OAuthClientSecret", /* Column Name */
        "RequiredBasic", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "Password", /* Name */
        "Password", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "The password used to authenticate the user.", /* Description */
        "true", /* Is Hidden */
        "Authentication", /* Category */
        "true", /* Is Required */
        "PASSWORD", /* Value Serialized */
        "6", /* Display Order */
        "1", /* Sample Index */
        "AuthScheme=Basic", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "Password", /* Column Name */
        "RequiredBasic", /* Predecessor Overrides */
        "", /* Other Metadata */
        "true" /* Hierarchy Parent */,

        "PeekMode", /* Name */
        "Peek Mode", /* Shortname */
        "bool", /* Type */
        "false", /* Default */
        "", /* Values */
        "When true PEEK is added to all FETCH commands sent to IMAP. Used to avoid setting the /Seen flag.", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "true", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "99", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "PeekMode", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "PseudoColumns", /* Name */
        "Pseudo Columns", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "This property indicates whether or not to include pseudo columns as columns to the table.", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "true", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "99", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "PseudoColumns", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "QueryFullDetails", /* Name */
        "Query Full Details", /* Shortname */
        "bool", /* Type */
        "true", /* Default */
        "", /* Values */
        "Determines whether to include full details of messages.", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "true", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "99", /* Sample Index */
        "Schema=REST", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "QueryFullDetails", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "Schema", /* Name */
        "Schema", /* Shortname */
        "string", /* Type */
        "REST", /* Default */
        "IMAP,REST", /* Values */
        "Used to specify what Gmail Api to use, either REST (default) or IMAP.", /* Description */
        "true", /* Is Hidden */
        "Authentication", /* Category */
        "true", /* Is Required */
        "", /* Value Serialized */
        "2", /* Display Order */
        "1", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "Schema", /* Column Name */
        "RequiredBasic", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "Scope", /* Name */
        "Scope", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "A specific scope that the user requires the access token.", /* Description */
        "true", /* Is Hidden */
        "OAuth", /* Category */
        "true", /* Is Required */
        "", /* Value Serialized */
        "16", /* Display Order */
        "10", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "Scope", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "SSLServerCert", /* Name */
        "SSL Server Cert", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "The certificate to be accepted from the server when connecting using TLS/SSL.", /* Description */
        "false", /* Is Hidden */
        "SSL", /* Category */
        "true", /* Is Required */
        "", /* Value Serialized */
        "11", /* Display Order */
        "20", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "MULTILINE", /* Supported Products */
        "SSLServerCert", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "Timeout", /* Name */
        "Timeout", /* Shortname */
        "int", /* Type */
        "60", /* Default */
        "", /* Values */
        "The value in seconds until the timeout error is thrown, canceling the operation.", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "true", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "99", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "ASTERIABASIC", /* Supported Products */
        "Timeout", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "UIDMode", /* Name */
        "UID Mode", /* Shortname */
        "bool", /* Type */
        "false", /* Default */
        "", /* Values */
        "If true, permanent message Ids are used instead of the default temporary Ids.", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "true", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "99", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "UIDMode", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "UseConnectionPooling", /* Name */
        "Use Connection Pooling", /* Shortname */
        "bool", /* Type */
        "False", /* Default */
        "", /* Values */
        "This property enables connection pooling.", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "true", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "99", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "ASTERIABASIC", /* Supported Products */
        "UseConnectionPooling", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "User", /* Name */
        "User", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "The Gmail user account used to authenticate.", /* Description */
        "true", /* Is Hidden */
        "Authentication", /* Category */
        "true", /* Is Required */
        "", /* Value Serialized */
        "5", /* Display Order */
        "1", /* Sample Index */
        "Schema=IMAP", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "User", /* Column Name */
        "RequiredBasic", /* Predecessor Overrides */
        "", /* Other Metadata */
        "true" /* Hierarchy Parent */,

        "UserDefinedViews", /* Name */
        "User Defined Views", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "A filepath pointing to the JSON configuration file containing your custom views.", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "true", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "UserDefinedViews", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "Verbosity", /* Name */
        "Verbosity", /* Shortname */
        "string", /* Type */
        "1", /* Default */
        "", /* Values */
        "The verbosity level that determines the amount of detail included in the log file.", /* Description */
        "false", /* Is Hidden */
        "Logging", /* Category */
        "true", /* Is Required */
        "", /* Value Serialized */
        "5", /* Display Order */
        "30", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "Verbosity", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "AutoCache", /* Name */
        "Auto Cache", /* Shortname */
        "bool", /* Type */
        "false", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "Caching", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "1", /* Display Order */
        "40", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "AutoCache", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "BatchSize", /* Name */
        "Batch Size", /* Shortname */
        "int", /* Type */
        "0", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "99", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "BatchSize", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "CacheConnection", /* Name */
        "Cache Connection", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "Caching", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "5", /* Display Order */
        "40", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "CacheConnection", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "CacheLocation", /* Name */
        "Cache Location", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "Caching", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "10", /* Display Order */
        "40", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "FOLDERSELECTOR", /* Supported Products */
        "CacheLocation", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "CacheMetadata", /* Name */
        "Cache Metadata", /* Shortname */
        "bool", /* Type */
        "false", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "Caching", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "20", /* Display Order */
        "40", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "CacheMetadata", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "CacheProvider", /* Name */
        "Cache Provider", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "Caching", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "2", /* Display Order */
        "40", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "CacheProvider", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "CacheTolerance", /* Name */
        "Cache Tolerance", /* Shortname */
        "int", /* Type */
        "600", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "Caching", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "15", /* Display Order */
        "40", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "CacheTolerance", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "CallbackURL", /* Name */
        "Callback URL", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "OAuth", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "15", /* Display Order */
        "10", /* Sample Index */
        "AuthScheme=OAuth,OAuth2,AzureAD", /* Hierarchy */
        "", /* Parent */
        "ASTERIABASIC", /* Supported Products */
        "CallbackURL", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "FirewallPassword", /* Name */
        "Firewall Password", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "Firewall", /* Category */
        "false", /* Is Required */
        "PASSWORD", /* Value Serialized */
        "5", /* Display Order */
        "25", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "FirewallPassword", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "FirewallPort", /* Name */
        "Firewall Port", /* Shortname */
        "int", /* Type */
        "0", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "Firewall", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "3", /* Display Order */
        "25", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "FirewallPort", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "FirewallServer", /* Name */
        "Firewall Server", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "Firewall", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "2", /* Display Order */
        "25", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "FirewallServer", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "FirewallType", /* Name */
        "Firewall Type", /* Shortname */
        "string", /* Type */
        "NONE", /* Default */
        "NONE,TUNNEL,SOCKS4,SOCKS5", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "Firewall", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "1", /* Display Order */
        "25", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "FirewallType", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "FirewallUser", /* Name */
        "Firewall User", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "Firewall", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "4", /* Display Order */
        "25", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "FirewallUser", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "InitiateOAuth", /* Name */
        "Initiate OAuth", /* Shortname */
        "string", /* Type */
        "OFF", /* Default */
        "OFF,GETANDREFRESH,REFRESH", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "OAuth", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "1", /* Display Order */
        "10", /* Sample Index */
        "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal", /* Hierarchy */
        "", /* Parent */
        "ASTERIABASIC", /* Supported Products */
        "InitiateOAuth", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "Location", /* Name */
        "Location", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "Schema", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "1", /* Display Order */
        "35", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "DEFAULT FOLDERSELECTOR", /* Supported Products */
        "Location", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "Logfile", /* Name */
        "Logfile", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "Logging", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "1", /* Display Order */
        "30", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "FILESELECTOR", /* Supported Products */
        "Logfile", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "LogModules", /* Name */
        "Log Modules", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "Logging", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "6", /* Display Order */
        "30", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "LogModules", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "MaxLogFileCount", /* Name */
        "Max Log File Count", /* Shortname */
        "int", /* Type */
        "-1", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "Logging", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "11", /* Display Order */
        "30", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "MaxLogFileCount", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "MaxLogFileSize", /* Name */
        "Max Log File Size", /* Shortname */
        "string", /* Type */
        "100MB", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "Logging", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "10", /* Display Order */
        "30", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "MaxLogFileSize", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "OAuthAccessToken", /* Name */
        "OAuth Access Token", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "OAuth", /* Category */
        "false", /* Is Required */
        "SENSITIVE", /* Value Serialized */
        "5", /* Display Order */
        "10", /* Sample Index */
        "InitiateOAuth=REFRESH,OFF", /* Hierarchy */
        "true", /* Parent */
        "OAUTHREQ", /* Supported Products */
        "OAuthAccessToken", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "false" /* Hierarchy Parent */,

        "OAuthExpiresIn", /* Name */
        "OAuth Expires In", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "OAuth", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "37", /* Display Order */
        "10", /* Sample Index */
        "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal", /* Hierarchy */
        "true", /* Parent */
        "", /* Supported Products */
        "OAuthExpiresIn", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "false" /* Hierarchy Parent */,

        "OAuthJWTCert", /* Name */
        "OAuth JWT Cert", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "JWT OAuth", /* Category */
        "false", /* Is Required */
        "SENSITIVE", /* Value Serialized */
        "1", /* Display Order */
        "11", /* Sample Index */
        "AuthScheme=OAuthJWT,AzureServicePrincipal", /* Hierarchy */
        "", /* Parent */
        "MULTILINE", /* Supported Products */
        "OAuthJWTCert", /* Column Name */
        "RequiredBasic", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "OAuthJWTCertPassword", /* Name */
        "OAuth JWT Cert Password", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "JWT OAuth", /* Category */
        "false", /* Is Required */
        "PASSWORD", /* Value Serialized */
        "3", /* Display Order */
        "11", /* Sample Index */
        "AuthScheme=OAuthJWT", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "OAuthJWTCertPassword", /* Column Name */
        "UnrequiredBasic", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "OAuthJWTCertSubject", /* Name */
        "OAuth JWT Cert Subject", /* Shortname */
        "string", /* Type */
        "*", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "JWT OAuth", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "4", /* Display Order */
        "11", /* Sample Index */
        "AuthScheme=OAuthJWT", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "OAuthJWTCertSubject", /* Column Name */
        "UnrequiredBasic", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "OAuthJWTCertType", /* Name */
        "OAuth JWT Cert Type", /* Shortname */
        "string", /* Type */
        "USER", /* Default */
        "USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB,GOOGLEJSON,GOOGLEJSONBLOB", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "JWT OAuth", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "2", /* Display Order */
        "11", /* Sample Index */
        "AuthScheme=OAuthJWT,AzureServicePrincipal", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "OAuthJWTCertType", /* Column Name */
        "RequiredBasic", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "OAuthJWTIssuer", /* Name */
        "OAuth JWT Issuer", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "JWT OAuth", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "5", /* Display Order */
        "11", /* Sample Index */
        "AuthScheme=OAuthJWT", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "OAuthJWTIssuer", /* Column Name */
        "UnrequiredBasic", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "OAuthJWTSubject", /* Name */
        "OAuth JWT Subject", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "JWT OAuth", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "6", /* Display Order */
        "11", /* Sample Index */
        "AuthScheme=OAuthJWT", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "OAuthJWTSubject", /* Column Name */
        "UnrequiredBasic", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "OAuthRefreshToken", /* Name */
        "OAuth Refresh Token", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "OAuth", /* Category */
        "false", /* Is Required */
        "SENSITIVE", /* Value Serialized */
        "36", /* Display Order */
        "10", /* Sample Index */
        "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal", /* Hierarchy */
        "true", /* Parent */
        "", /* Supported Products */
        "OAuthRefreshToken", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "false" /* Hierarchy Parent */,

        "OAuthSettingsLocation", /* Name */
        "OAuth Settings Location", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "OAuth", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "10", /* Display Order */
        "10", /* Sample Index */
        "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal", /* Hierarchy */
        "", /* Parent */
        "ASTERIABASIC FILESELECTOR", /* Supported Products */
        "OAuthSettingsLocation", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "OAuthTokenTimestamp", /* Name */
        "OAuth Token Timestamp", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "OAuth", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "40", /* Display Order */
        "10", /* Sample Index */
        "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal", /* Hierarchy */
        "true", /* Parent */
        "", /* Supported Products */
        "OAuthTokenTimestamp", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "OAuthVerifier", /* Name */
        "OAuth Verifier", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "OAuth", /* Category */
        "false", /* Is Required */
        "SENSITIVE", /* Value Serialized */
        "30", /* Display Order */
        "10", /* Sample Index */
        "AuthScheme=OAuth,OAuth2,OAuthJWT,AzureAD,AzureServicePrincipal", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "OAuthVerifier", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "false" /* Hierarchy Parent */,

        "Offline", /* Name */
        "Offline", /* Shortname */
        "bool", /* Type */
        "false", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "Caching", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "16", /* Display Order */
        "40", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "Offline", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "Other", /* Name */
        "Other", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "99", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "Other", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "PoolIdleTimeout", /* Name */
        "Pool Idle Timeout", /* Shortname */
        "int", /* Type */
        "60", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "99", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "PoolIdleTimeout", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "PoolMaxSize", /* Name */
        "Pool Max Size", /* Shortname */
        "int", /* Type */
        "100", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "99", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "PoolMaxSize", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "PoolMinSize", /* Name */
        "Pool Min Size", /* Shortname */
        "int", /* Type */
        "1", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "99", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "PoolMinSize", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "PoolWaitTime", /* Name */
        "Pool Wait Time", /* Shortname */
        "int", /* Type */
        "60", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "99", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "PoolWaitTime", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "ProxyAuthScheme", /* Name */
        "Proxy Auth Scheme", /* Shortname */
        "string", /* Type */
        "BASIC", /* Default */
        "BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "Proxy", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "4", /* Display Order */
        "26", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "ProxyAuthScheme", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "ProxyAutoDetect", /* Name */
        "Proxy Auto Detect", /* Shortname */
        "bool", /* Type */
        "True", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "Proxy", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "1", /* Display Order */
        "26", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "ProxyAutoDetect", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "ProxyExceptions", /* Name */
        "Proxy Exceptions", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "Proxy", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "10", /* Display Order */
        "26", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "ProxyExceptions", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "ProxyPassword", /* Name */
        "Proxy Password", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "Proxy", /* Category */
        "false", /* Is Required */
        "PASSWORD", /* Value Serialized */
        "6", /* Display Order */
        "26", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "ProxyPassword", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "ProxyPort", /* Name */
        "Proxy Port", /* Shortname */
        "int", /* Type */
        "80", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "Proxy", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "3", /* Display Order */
        "26", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "ProxyPort", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "ProxyServer", /* Name */
        "Proxy Server", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "Proxy", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "2", /* Display Order */
        "26", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "ProxyServer", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "ProxySSLType", /* Name */
        "Proxy SSL Type", /* Shortname */
        "string", /* Type */
        "AUTO", /* Default */
        "AUTO,ALWAYS,NEVER,TUNNEL", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "Proxy", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "7", /* Display Order */
        "26", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "ProxySSLType", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "ProxyUser", /* Name */
        "Proxy User", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "Proxy", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "5", /* Display Order */
        "26", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "ProxyUser", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "Readonly", /* Name */
        "Readonly", /* Shortname */
        "bool", /* Type */
        "false", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "99", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "Readonly", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "RTK", /* Name */
        "RTK", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "99", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "RTK", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "Tables", /* Name */
        "Tables", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "Schema", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "3", /* Display Order */
        "35", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "Tables", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "Views", /* Name */
        "Views", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "Schema", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "4", /* Display Order */
        "35", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "Views", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "AllowLoadLocalInfile", /* Name */
        "Allow Load Local Infile", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "AllowLoadLocalInfile", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "AllowLocalInfile", /* Name */
        "Allow Local Infile", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "AllowLocalInfile", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "AllowNormalizeBitAsBool", /* Name */
        "Allow Normalize Bit As Bool", /* Shortname */
        "bool", /* Type */
        "false", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "AllowNormalizeBitAsBool", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "AllowReadOnlyColumnsInUpdate", /* Name */
        "Allow Read Only Columns In Update", /* Shortname */
        "bool", /* Type */
        "false", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "AllowReadOnlyColumnsInUpdate", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "AppendZeroSuffixToDecimal", /* Name */
        "Append Zero Suffix To Decimal", /* Shortname */
        "bool", /* Type */
        "True", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "AppendZeroSuffixToDecimal", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "AutoDecodeHeaders", /* Name */
        "Auto Decode Headers", /* Shortname */
        "bool", /* Type */
        "true", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "99", /* Sample Index */
        "Schema=IMAP", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "AutoDecodeHeaders", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "BooleanAsBit", /* Name */
        "Boolean As Bit", /* Shortname */
        "bool", /* Type */
        "True", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "BooleanAsBit", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "BooleanColumnSize", /* Name */
        "Boolean Column Size", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "BooleanColumnSize", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "CacheCommandTimeout", /* Name */
        "Cache Command Timeout", /* Shortname */
        "string", /* Type */
        "300", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "Caching", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "50", /* Display Order */
        "40", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "CacheCommandTimeout", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "CacheDbHasPoolingEnabled", /* Name */
        "Cache Db Has Pooling Enabled", /* Shortname */
        "bool", /* Type */
        "false", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "CacheDbHasPoolingEnabled", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "CacheOptions", /* Name */
        "Cache Options", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "Caching", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "53", /* Display Order */
        "40", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "CacheOptions", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "CacheSchema", /* Name */
        "Cache Schema", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "Caching", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "25", /* Display Order */
        "40", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "CacheSchema", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "CacheStatusConnection", /* Name */
        "Cache Status Connection", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "Caching", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "54", /* Display Order */
        "40", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "CacheStatusConnection", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "CacheStatusProvider", /* Name */
        "Cache Status Provider", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "Caching", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "55", /* Display Order */
        "40", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "CacheStatusProvider", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "CacheTransactionSize", /* Name */
        "Cache Transaction Size", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "Caching", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "56", /* Display Order */
        "40", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "CacheTransactionSize", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "Charset", /* Name */
        "Charset", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "Charset", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "CheckPromptMode", /* Name */
        "Check Prompt Mode", /* Shortname */
        "bool", /* Type */
        "True", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "CheckPromptMode", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "Class", /* Name */
        "Class", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "Class", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "ClientCulture", /* Name */
        "Client Culture", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "ClientCulture", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "ConnectTimeout", /* Name */
        "Connect Timeout", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "ConnectTimeout", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "ContentBidiFormatStr", /* Name */
        "Content Bidi Format Str", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "ContentBidiFormatStr", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "ConvertDatetimeToGMT", /* Name */
        "Convert Datetime To GMT", /* Shortname */
        "bool", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "ConvertDatetimeToGMT", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "Culture", /* Name */
        "Culture", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "Culture", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "CustomizedDefaultSchemaName", /* Name */
        "Customized Default Schema Name", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "CustomizedDefaultSchemaName", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "CustomizedLog", /* Name */
        "Customized Log", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "CustomizedLog", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "Database", /* Name */
        "Database", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "Database", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "DateStringFormat", /* Name */
        "Date String Format", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "DateStringFormat", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "DateTimeStringFormat", /* Name */
        "Date Time String Format", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "DateTimeStringFormat", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "DbTable", /* Name */
        "Db Table", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "Spark", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "1", /* Display Order */
        "51", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "DbTable", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "DefaultColumnSize", /* Name */
        "Default Column Size", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "DefaultColumnSize", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "DefaultDecimalPrecision", /* Name */
        "Default Decimal Precision", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "DefaultDecimalPrecision", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "DefaultDecimalScale", /* Name */
        "Default Decimal Scale", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "DefaultDecimalScale", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "DefaultLongVarcharColumnSize", /* Name */
        "Default Long Varchar Column Size", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "DefaultLongVarcharColumnSize", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "DefaultTimestampScale", /* Name */
        "Default Timestamp Scale", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "DefaultTimestampScale", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "DisableTelemetry", /* Name */
        "Disable Telemetry", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "DisableTelemetry", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "Driver", /* Name */
        "Driver", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "Driver", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "DriverConfigOnly", /* Name */
        "Driver Config Only", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "DriverConfigOnly", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "EmptyDateValue", /* Name */
        "Empty Date Value", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "EmptyDateValue", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "EnabledScriptTypes", /* Name */
        "Enabled Script Types", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "99", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "EnabledScriptTypes", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "EnableLooseCriteriaEvaluation", /* Name */
        "Enable Loose Criteria Evaluation", /* Shortname */
        "bool", /* Type */
        "false", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "EnableLooseCriteriaEvaluation", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "EnableMultipeSyncs", /* Name */
        "Enable Multipe Syncs", /* Shortname */
        "bool", /* Type */
        "false", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "EnableMultipeSyncs", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "EnablePowerBICriteriaModifier", /* Name */
        "Enable Power BI Criteria Modifier", /* Shortname */
        "bool", /* Type */
        "false", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "EnablePowerBICriteriaModifier", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "EncAlgo", /* Name */
        "Enc Algo", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "EncAlgo", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "EncIV", /* Name */
        "Enc IV", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "EncIV", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "EncKey", /* Name */
        "Enc Key", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "EncKey", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "EncKeyLen", /* Name */
        "Enc Key Len", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "EncKeyLen", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "ExcludeEmbeddedSchemas", /* Name */
        "Exclude Embedded Schemas", /* Shortname */
        "string", /* Type */
        "False", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "ExcludeEmbeddedSchemas", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "ExecuteStoredProcForSchema", /* Name */
        "Execute Stored Proc For Schema", /* Shortname */
        "string", /* Type */
        "True", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "ExecuteStoredProcForSchema", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "FetchSize", /* Name */
        "Fetch Size", /* Shortname */
        "int", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "Spark", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "3", /* Display Order */
        "51", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "FetchSize", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "HideConnectionStringInLog", /* Name */
        "Hide Connection String In Log", /* Shortname */
        "bool", /* Type */
        "false", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "HideConnectionStringInLog", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "HideCustomerDataInExceptions", /* Name */
        "Hide Customer Data In Exceptions", /* Shortname */
        "bool", /* Type */
        "false", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "HideCustomerDataInExceptions", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "HideProperties", /* Name */
        "Hide Properties", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "99", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "HideProperties", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "IdentifierQuoteString", /* Name */
        "Identifier Quote String", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "IdentifierQuoteString", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "IgnoreTypeErrors", /* Name */
        "Ignore Type Errors", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "IgnoreTypeErrors", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "IgnoreTypes", /* Name */
        "Ignore Types", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "IgnoreTypes", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "IncludeSynonyms", /* Name */
        "Include Synonyms", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "IncludeSynonyms", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "InvariantDecimalString", /* Name */
        "Invariant Decimal String", /* Shortname */
        "bool", /* Type */
        "False", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "InvariantDecimalString", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "Jar", /* Name */
        "Jar", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "Jar", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "JdbcDriverClassName", /* Name */
        "Jdbc Driver Class Name", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "JdbcDriverClassName", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "JdbcURL", /* Name */
        "Jdbc URL", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "JdbcURL", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "LogPrefix", /* Name */
        "Log Prefix", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "Logging", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "20", /* Display Order */
        "30", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "LogPrefix", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "MaxKeyColumnSize", /* Name */
        "Max Key Column Size", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "MaxKeyColumnSize", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "MaxPrecision", /* Name */
        "Max Precision", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "MaxPrecision", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "MaxThreads", /* Name */
        "Max Threads", /* Shortname */
        "string", /* Type */
        "5", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "MaxThreads", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "MetadataBidiFormatStr", /* Name */
        "Metadata Bidi Format Str", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "MetadataBidiFormatStr", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "MinimumDateTime", /* Name */
        "Minimum Date Time", /* Shortname */
        "bool", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "MinimumDateTime", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "OAuthEncryptKey", /* Name */
        "OAuth Encrypt Key", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "OAuth", /* Category */
        "false", /* Is Required */
        "SENSITIVE", /* Value Serialized */
        "60", /* Display Order */
        "10", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "OAuthEncryptKey", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "OdaDriverClass", /* Name */
        "Oda Driver Class", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "OdaDriverClass", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "OdaJndiName", /* Name */
        "Oda Jndi Name", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "OdaJndiName", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "OdaPassword", /* Name */
        "Oda Password", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "PASSWORD", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "OdaPassword", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "OdaPropertyConfigId", /* Name */
        "Oda Property Config Id", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "OdaPropertyConfigId", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "OdaURL", /* Name */
        "Oda URL", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "OdaURL", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "OdaUser", /* Name */
        "Oda User", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "OdaUser", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "OEMKey", /* Name */
        "OEM Key", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "SENSITIVE", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "OEMKey", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "OrganizeAttachmentsInSubfolders", /* Name */
        "Organize Attachments In Subfolders", /* Shortname */
        "bool", /* Type */
        "true", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "99", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "OrganizeAttachmentsInSubfolders", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "PLI", /* Name */
        "PLI", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "SENSITIVE", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "PLI", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "PreferredDateFormats", /* Name */
        "Preferred Date Formats", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "PreferredDateFormats", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "PreloadDataLocation", /* Name */
        "Preload Data Location", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "FILESELECTOR", /* Supported Products */
        "PreloadDataLocation", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "Prompt", /* Name */
        "Prompt", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "Prompt", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "ProviderPermissions", /* Name */
        "Provider Permissions", /* Shortname */
        "string", /* Type */
        "All", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "ProviderPermissions", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "PWD", /* Name */
        "PWD", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "PASSWORD", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "PWD", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "Query", /* Name */
        "Query", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "Spark", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "2", /* Display Order */
        "51", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "Query", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "QueryCache", /* Name */
        "Query Cache", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "Caching", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "57", /* Display Order */
        "40", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "QueryCache", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "RecordToFile", /* Name */
        "Record To File", /* Shortname */
        "bool", /* Type */
        "true", /* Default */
        "", /* Values */
        "", /* Description */
        "true", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "99", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "RecordToFile", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "RemarksReporting", /* Name */
        "Remarks Reporting", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "RemarksReporting", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "ReplaceInvalidDatesWithNull", /* Name */
        "Replace Invalid Dates With Null", /* Shortname */
        "bool", /* Type */
        "false", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "ReplaceInvalidDatesWithNull", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "ReplaceInvalidTypesWithNull", /* Name */
        "Replace Invalid Types With Null", /* Shortname */
        "bool", /* Type */
        "false", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "ReplaceInvalidTypesWithNull", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "ReplicateIgnoreDeletedErrors", /* Name */
        "Replicate Ignore Deleted Errors", /* Shortname */
        "bool", /* Type */
        "false", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "Caching", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "58", /* Display Order */
        "40", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "ReplicateIgnoreDeletedErrors", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "ReplicateInterval", /* Name */
        "Replicate Interval", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "Caching", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "59", /* Display Order */
        "40", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "ReplicateInterval", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "ReplicateStartDate", /* Name */
        "Replicate Start Date", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "Caching", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "60", /* Display Order */
        "40", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "ReplicateStartDate", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "ReportMetadataExceptions", /* Name */
        "Report Metadata Exceptions", /* Shortname */
        "bool", /* Type */
        "False", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "ReportMetadataExceptions", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "ReturnCatalog", /* Name */
        "Return Catalog", /* Shortname */
        "bool", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "ReturnCatalog", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "ReturnSchema", /* Name */
        "Return Schema", /* Shortname */
        "bool", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "ReturnSchema", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "ReturnViewsAsTables", /* Name */
        "Return Views As Tables", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "ReturnViewsAsTables", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "SchemaCacheDuration", /* Name */
        "Schema Cache Duration", /* Shortname */
        "string", /* Type */
        "3600", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "SchemaCacheDuration", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "SelectMethod", /* Name */
        "Select Method", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "SelectMethod", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "SetBigStringTryClob", /* Name */
        "Set Big String Try Clob", /* Shortname */
        "bool", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "SetBigStringTryClob", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "SQLDBMSName", /* Name */
        "SQLDBMS Name", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "SQLDBMSName", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "SSLCert", /* Name */
        "SSL Cert", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "MULTILINE", /* Supported Products */
        "SSLCert", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "SupportAccessLinkedMode", /* Name */
        "Support Access Linked Mode", /* Shortname */
        "bool", /* Type */
        "True", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "SupportAccessLinkedMode", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "SupportEnhancedSQL", /* Name */
        "Support Enhanced SQL", /* Shortname */
        "bool", /* Type */
        "true", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "99", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "SupportEnhancedSQL", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "SupportNativeDataType", /* Name */
        "Support Native Data Type", /* Shortname */
        "bool", /* Type */
        "False", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "SupportNativeDataType", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "SupportsCatalogsInTableDefinitions", /* Name */
        "Supports Catalogs In Table Definitions", /* Shortname */
        "bool", /* Type */
        "False", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "SupportsCatalogsInTableDefinitions", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "SupportsSchemasInTableDefinitions", /* Name */
        "Supports Schemas In Table Definitions", /* Shortname */
        "bool", /* Type */
        "False", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "SupportsSchemasInTableDefinitions", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "TestPooledConnection", /* Name */
        "Test Pooled Connection", /* Shortname */
        "bool", /* Type */
        "false", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "99", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "TestPooledConnection", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "ThrowsKeyNotFound", /* Name */
        "Throws Key Not Found", /* Shortname */
        "bool", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "ThrowsKeyNotFound", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "TimeStringFormat", /* Name */
        "Time String Format", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "TimeStringFormat", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "TransactionAsBatch", /* Name */
        "Transaction As Batch", /* Shortname */
        "bool", /* Type */
        "false", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "TransactionAsBatch", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "UID", /* Name */
        "UID", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "UID", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "URL", /* Name */
        "URL", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "Authentication", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "1", /* Display Order */
        "1", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "URL", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "UseCacheInAccessLinkedMode", /* Name */
        "Use Cache In Access Linked Mode", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "UseCacheInAccessLinkedMode", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "UseColumnLabelAsColumnName", /* Name */
        "Use Column Label As Column Name", /* Shortname */
        "bool", /* Type */
        "false", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "UseColumnLabelAsColumnName", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "UseInternalSecurityAPI", /* Name */
        "Use Internal Security API", /* Shortname */
        "bool", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "UseInternalSecurityAPI", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "UseManagedSecurityAPI", /* Name */
        "Use Managed Security API", /* Shortname */
        "bool", /* Type */
        "true", /* Default */
        "", /* Values */
        "", /* Description */
        "true", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "99", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "UseManagedSecurityAPI", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "UserAgent", /* Name */
        "User Agent", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "UserAgent", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "Username", /* Name */
        "Username", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "Username", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "UserViewsSchemaName", /* Name */
        "User Views Schema Name", /* Shortname */
        "string", /* Type */
        "", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "UserViewsSchemaName", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */,

        "ValidateStoredProcedureParameters", /* Name */
        "Validate Stored Procedure Parameters", /* Shortname */
        "string", /* Type */
        "False", /* Default */
        "", /* Values */
        "", /* Description */
        "false", /* Is Hidden */
        "", /* Category */
        "false", /* Is Required */
        "", /* Value Serialized */
        "", /* Display Order */
        "", /* Sample Index */
        "", /* Hierarchy */
        "", /* Parent */
        "", /* Supported Products */
        "ValidateStoredProcedureParameters", /* Column Name */
        "", /* Predecessor Overrides */
        "", /* Other Metadata */
        "" /* Hierarchy Parent */
      };
    }
  }
}
