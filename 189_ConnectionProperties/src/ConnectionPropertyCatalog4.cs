/*
 * Supplies a fixed catalog of connection-string property metadata as one flat array of strings.
 * The class is used through its static Instance field. GetProperties builds a private array from a
 * literal on its first call and returns that same array on every later call. Each property fills
 * 19 consecutive strings, so a consumer walks the array in steps of 19 to read a property's name,
 * display name, type, default, allowed values, description, category and further markers. All
 * values stay as text, including numbers and booleans; nothing here parses, checks or looks them
 * up.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.ComponentModel;
using System.Net;
using System.Net.Security;
using System.IO;
using System.Resources;
using System.Text;
using System.Threading;
using System.Security.Authentication;
using System.Security.Authentication.ExtendedProtection;
using System.Web;
using System.Linq;

namespace ConnectionProperties {
  /// <summary>
  /// Sealed subclass of PropertyCatalogBase whose only own members are the shared instance, the
  /// cached array and its getter. Offsets 12 to 18 of a record hold sparser data. Offset 12 holds a
  /// condition in AuthenticationString: "AuthScheme=JWT,LDAP,SPNEGO,BROWSER,TDNEGO", which names
  /// another property and a value list. Offset 14 carries markers such as FOLDERSELECTOR, DEFAULT
  /// FOLDERSELECTOR, FILESELECTOR, MULTILINE or ASTERIABASIC. Offset 15 repeats the property name.
  /// Offset 16 is RequiredBasic for AuthenticationString, AuthScheme, DataSource, Password and
  /// User, and UnRequiredBasic for Database and Port. Offset 18 is "true" for Password and User.
  /// </summary>
  internal sealed class ConnectionPropertyCatalog4 : PropertyCatalogBase {
    /// <summary>
    /// Shared instance created during type initialization. Callers get the table through
    /// Instance.GetProperties(). Because the cache lives in this object's properties field, going
    /// through this one object lets callers share a single built array instead of each new instance
    /// building its own.
    /// </summary>
    public static ConnectionPropertyCatalog4 Instance = new ConnectionPropertyCatalog4();

    /// <summary>
    /// Cache for the table: null until the first GetProperties call, then the flat array. Record i
    /// starts at index 19*i, and its field k sits at 19*i+k. For example, Account fills indexes
    /// 0–18 and AccountString starts at 19, so "Account String" is at 20. Offsets 0–5 hold: the
    /// property name; a spaced display form of it; a type of "string", "bool" or "int"; the default
    /// value as text; a comma-separated list of allowed values (FirewallType has
    /// "NONE,TUNNEL,SOCKS4,SOCKS5"); and the description.
    /// </summary>
    private string[] properties;
    /// <summary>
    /// Returns the catalog, building it on the first call and serving the cached array afterwards.
    /// It takes no input, and after the first call it does no work beyond the null test. Every call
    /// returns the same array object, so a change a caller makes to an element is seen by all later
    /// callers of this instance. The result is not null, because the branch assigns a new array
    /// before the return and no shown code sets the field back to null.
    /// </summary>
    public string[] GetProperties() {
      // This null test keeps the large literal from being rebuilt; without it, each call would
      // allocate a fresh array holding every record string. The field starts null in each new
      // instance, so the first call on an instance takes this branch.
      if (properties == null) {
        // Offset 6 is "true" on AuthScheme, DataSource, DisableAutoCommitInBatch, Password and
        // User. Offset 7 is a category name such as Authentication, Caching, Connection, Firewall,
        // Logging, Schema, OAuth or Spark, or is empty. Offset 8 is "true" in the run from Account
        // through Views and "false" from AllowNormalizeBitAsBool onward, where descriptions are
        // empty. Offset 9 is PASSWORD or SENSITIVE on entries such as Password, FirewallPassword,
        // OAuthEncryptKey and SSLCert. Offset 10 numbers entries inside a category: Firewall runs
        // from FirewallType at 1 to FirewallPassword at 5. Offset 11 repeats per category (Caching
        // 40, Firewall 25, Logging 30, Schema 35) and is 99 on many uncategorized entries.
        properties = new string[]{
          "Account","Account","string","","","Specifies an account string to override the default account string defined for the Teradata Database user.","false","Authentication","true","","10","1","","","","Account","","","",
          "AccountString","Account String","string","","","Identifies an individual user account and is associated with a specific User Id.","false","Authentication","true","","12","1","",
          "","","AccountString","","","","AuthenticationString","Authentication String","string","","","AuthenticationString enables support for mechanisms that require additional authentication information.","false","Authentication","true","","2","1",
          "AuthScheme=JWT,LDAP,SPNEGO,BROWSER,TDNEGO","","","AuthenticationString","RequiredBasic","","","AuthScheme","Auth Scheme","string","TD2","TD2,LDAP","Specifies the Logon Mechanism, which determines the connection's authentication and encryption capabilities.","true","Authentication","true","","4","1",
          "","","","AuthScheme","RequiredBasic","","","AutoCache","Auto Cache","bool","false","","Specifies whether the content of tables targeted by SELECT queries is automatically cached to the specified cache database.","false","Caching","true","","1","40","",
          "","","AutoCache","","","","BatchSize","Batch Size","int","0","","Specifies the maximum number of rows included in each batch operation. Set to 0 to submit the entire batch as a single request.","false","","true","","","99","","",
          "","BatchSize","","","","BrowsableSchemas","Browsable Schemas","string","","","Optional setting that restricts the schemas reported to a subset of all available schemas. For example, BrowsableSchemas=SchemaA,SchemaB,SchemaC .","false","Schema","true","","2","35",
          "","","","BrowsableSchemas","","","","CacheConnection","Cache Connection","string","","","The connection string for the specified cache database.","false","Caching","true","","5","40","",
          "","","CacheConnection","","","","CacheLocation","Cache Location","string","%APPDATA%\\EvdeFen\\Teradata Data Provider","","Specifies the path to the cache when caching to a file.","false","Caching","true","","10","40",
          "","","FOLDERSELECTOR","CacheLocation","","","","CacheMetadata","Cache Metadata","bool","false","","Determines whether the provider caches table metadata to a file-based cache database.","false","Caching","true","","20","40","",
          "","","CacheMetadata","","","","CacheProvider","Cache Provider","string","","","The namespace of an ADO.NET provider. The specified provider is used as the target database for all caching operations.","false","Caching","true","","2","40","",
          "","","CacheProvider","","","","CacheTolerance","Cache Tolerance","int","600","","The tolerance, in seconds, for stale data in the specified cache database.","false","Caching","true","","15","40","",
          "","","CacheTolerance","","","","CommandTimeout","Command Timeout","int","30","","The timeout before the command is aborted and the transaction rolled back.","false","","true","","","99","","",
          "","CommandTimeout","","","","ConnectionLifeTime","Connection Life Time","int","0","","Specifies the maximum lifetime of a connection in seconds. When the specified time elapses, the provider closes the connection. Set to 0 or leave empty for no time limit.","false","","true","","","99","","",
          "","ConnectionLifeTime","","","","ConnectionPooling","Connection Pooling","bool","true","","Enables or disables connection pooling.","false","Connection","true","","4","2","",
          "","","ConnectionPooling","","","","ConnectionPoolingTimeout","Connection Pooling Timeout","int","60","","Specifies the time a connection may stay idle inside the pool.","false","Connection","true","","5","2","",
          "","","ConnectionPoolingTimeout","","","","ConnectionTimeout","Connection Timeout","int","20","","Specifies the time in seconds to wait for a Teradata session to be opened or established.","false","Connection","true","","3","2","",
          "","","ConnectionTimeout","","","","ConnectMaxRetryCount","Connect Max Retry Count","int","200","","The maximum number of reattempts before the connection will fail.","false","Connection","true","","6","2","",
          "","","ConnectMaxRetryCount","","","","Database","Database","string","","","The database selected as the default database when a Teradata connection is opened.","false","Authentication","true","","7","1","",
          "","","Database","UnRequiredBasic","","","DataEncryption","Data Encryption","bool","false","","Enables or disables session-level encryption. Default: false.","false","","true","","","99","","",
          "","DataEncryption","","","","DataIntegrity","Data Integrity","bool","false","","Enables or disables session-level integrity. Default: false.","false","","true","","","99","","",
          "","DataIntegrity","","","","DataSource","Data Source","string","","","The Teradata server name or, equivalently, the DBC Name or TDPID.","true","Authentication","true","","3","1",
          "","","","DataSource","RequiredBasic","","","DataSourceDnsEntries","Data Source Dns Entries","string","","","The number of entries defined in DNS for the DataSource .","false","","true","","","99","","",
          "","DataSourceDnsEntries","","","","DisableAutoCommitInBatch","Disable Auto Commit In Batch","bool","False","","Specifies whether or not disable the autocommit when executing the batch operation.","true","","true","","","99","","",
          "","DisableAutoCommitInBatch","","","","EnableDateTimeOffset","Enable Date Time Offset","bool","true","","Enables and disables the mapping of TIMESTAMP WITH ZONE to DateTimeOffset. Default: true.","false","","true","","","99","","",
          "","EnableDateTimeOffset","","","","EnableTdDateTime","Enable Td Date Time","bool","true","","Enables and disables mapping date-time types to provider-specific types. Default: true.","false","","true","","","99","","",
          "","EnableTdDateTime","","","","EnableTdDecimal","Enable Td Decimal","bool","true","","Enables and disables mapping of Decimal(18) to the TdDecimal provider-specific type.","false","","true","","","99","","",
          "","EnableTdDecimal","","","","FirewallPassword","Firewall Password","string","","","Specifies the password of the user account authenticating to a proxy-based firewall.","false","Firewall","true","PASSWORD","5","25","",
          "","","FirewallPassword","","","","FirewallPort","Firewall Port","int","0","","Specifies the TCP port to be used for a proxy-based firewall.","false","Firewall","true","","3","25","",
          "","","FirewallPort","","","","FirewallServer","Firewall Server","string","","","Identifies the IP address, DNS name, or host name of a proxy used to traverse a firewall and relay user queries to network resources.","false","Firewall","true","","2","25","",
          "","","FirewallServer","","","","FirewallType","Firewall Type","string","NONE","NONE,TUNNEL,SOCKS4,SOCKS5","Specifies the protocol the provider uses to tunnel traffic through a proxy-based firewall.","false","Firewall","true","","1","25","",
          "","","FirewallType","","","","FirewallUser","Firewall User","string","","","Identifies the user ID of the account authenticating to a proxy-based firewall.","false","Firewall","true","","4","25","",
          "","","FirewallUser","","","","HttpsPort","Https Port","string","","","Connects to the database on the Transmission Control Protocol/Internet Protocol (TCP/IP) port specified for HTTPS/TLS connections.","false","","true","","","99","","",
          "","HttpsPort","","","","IntegatedSecurity","Integated Security","string","","","Set this to true to use Single Sign On.","false","Authentication","true","","13","1","",
          "","","IntegatedSecurity","","","","Location","Location","string","%APPDATA%\\EvdeFen\\Teradata Data Provider\\Schema","","Specifies the location of a directory containing schema files that define tables, views, and stored procedures. Depending on your service's requirements, this may be expressed as either an absolute path or a relative path.","false","Schema","true","","1","35",
          "","","DEFAULT FOLDERSELECTOR","Location","","","","Logfile","Logfile","string","","","Specifes the file path to the log file where the provider records its activities, such as authentication, query execution, and connection details.","false","Logging","true","","1","30","",
          "","FILESELECTOR","Logfile","","","","LogModules","Log Modules","string","","","Specifies the core modules to include in the log file. Use a semicolon-separated list of module names. By default, all modules are logged.","false","Logging","true","","6","30","",
          "","","LogModules","","","","MaxDecimalPrecision","Max Decimal Precision","string","","","Used to set the maximum precision of a decimal that can be retrieved from Teradata.","false","","true","","","99","","",
          "","MaxDecimalPrecision","","","","MaxLogFileCount","Max Log File Count","int","-1","","Specifies the maximum number of log files the provider retains. When the limit is reached, the oldest log file is deleted to make space for a new one.","false","Logging","true","","11","30","",
          "","","MaxLogFileCount","","","","MaxLogFileSize","Max Log File Size","string","100MB","","Specifies the maximum size of a single log file in bytes. For example, '10 MB'. When the file reaches the limit, the provider creates a new log file with the date and time appended to the name.","false","Logging","true","","10","30","",
          "","","MaxLogFileSize","","","","MaxRows","Max Rows","int","-1","","Specifies the maximum rows returned for queries without aggregation or GROUP BY.","false","","true","","","99","","",
          "","MaxRows","","","","NodeDownTimeout","Node Down Timeout","int","900","","(Obsolete) the number of seconds that must elapse before a connection attempt is made to a node previously marked as unavailable.","false","","true","","","99","","",
          "","NodeDownTimeout","","","","Offline","Offline","bool","false","","Get the data from the specified cache database instead of live Teradata data.","false","Caching","true","","16","40","",
          "","","Offline","","","","Other","Other","string","","","Specifies additional hidden properties for specific use cases. These are not required for typical provider functionality. Use a semicolon-separated list to define multiple properties.","false","","true","","","99","","",
          "","Other","","","","Password","Password","string","","","Specifies the password of the authenticating user account.","true","Authentication","true","PASSWORD","6","1","",
          "","","Password","RequiredBasic","","true","PersistSecurityInfo","Persist Security Info","bool","false","","Set this to true to persist sensitive authentication information (false by default).","false","","true","","","99","","",
          "","PersistSecurityInfo","","","","PoolIdleTimeout","Pool Idle Timeout","int","60","","Specifies the maximum idle time, in seconds, that a connection can remain in the pool before being closed.","false","","true","","","99","","",
          "","PoolIdleTimeout","","","","PoolMaxSize","Pool Max Size","int","100","","Specifies the maximum number of connections allowed in the connection pool. The default value is 100. Set to 0 or a negative value to disable pooling.","false","","true","","","99","","",
          "","PoolMaxSize","","","","PoolMinSize","Pool Min Size","int","1","","Specifies the minimum number of connections maintained in the connection pool. The default value is 1.","false","","true","","","99","","",
          "","PoolMinSize","","","","PoolWaitTime","Pool Wait Time","int","60","","Specifies the maximum number of seconds a connection request waits for an available connection in the pool. If the wait exceeds this time, an error is returned. The default is 60 seconds.","false","","true","","","99","","",
          "","PoolWaitTime","","","","Port","Port","string","1025","","Connects to the Teradata Database on the TCP/IP port specified. The default Teradata Database port is 1025.","false","Authentication","true","","8","1","",
          "","","Port","UnRequiredBasic","","","ProfileName","Profile Name","string","","","Specifies the profile name to access supported properties from the application configuration file.","false","","true","","","99","","",
          "","ProfileName","","","","QueryBand","Query Band","string","","","Gets or sets the Query Bands that are to be defined at the connection level.","false","","true","","","99","","",
          "","QueryBand","","","","QueryPassthrough","Query Passthrough","bool","true","","This option passes the query to the Teradata server as is.","false","","true","","","99","","",
          "","QueryPassthrough","","","","ReadAhead","Read Ahead","bool","true","","Enables additional buffering of results, while the current buffer is consumed by an application. True by default.","false","","true","","","99","","",
          "","ReadAhead","","","","Readonly","Readonly","bool","false","","Toggles read-only access to Teradata from the provider.","false","","true","","","99","","",
          "","Readonly","","","","Recovery","Recovery","string","","","Sets Recoverable Network Protocol (RNP) and Redrive properties used during a network error or database failure.","false","","true","","","99","","",
          "","Recovery","","","","RecoveryCommandTimeoutOverride","Recovery Command Timeout Override","bool","true","","Enables a RecoveryTimeout value to be supplied during reconnection for commands that contain a finite CommandTimeout . True by default.","false","","true","","","99","","",
          "","RecoveryCommandTimeoutOverride","","","","RecoveryIntervalFactor","Recovery Interval Factor","int","2","","This represents the adjustment in the recovery interval period from the preceding interval period. The factor is an additive factor in seconds (2 by default).","false","","true","","","99","","",
          "","RecoveryIntervalFactor","","","","RecoveryMaximumInterval","Recovery Maximum Interval","int","32","","This represents the maximum interval time in seconds to wait while attempting to reconnect to the database.","false","","true","","","99","","",
          "","RecoveryMaximumInterval","","","","RecoveryStartInterval","Recovery Start Interval","int","2","","The starting time interval (in seconds) after which an attempt to retry a reconnection is performed.","false","","true","","","99","","",
          "","RecoveryStartInterval","","","","RecoveryTimeout","Recovery Timeout","int","1200","","Recovery timeout in seconds used to re-establish a connection.","false","","true","","","99","","",
          "","RecoveryTimeout","","","","ResponseBufferSize","Response Buffer Size","int","65000","","Gets and sets the initial size of the internal communication data buffers.","false","","true","","","99","","",
          "","ResponseBufferSize","","","","RestrictToDefaultDatabase","Restrict To Default Database","bool","false","","Set this to true to restrict schema queries invoking GetSchema to the default database (false by default).","false","","true","","","99","","",
          "","RestrictToDefaultDatabase","","","","RTK","RTK","string","","","Specifies the runtime key for licensing the provider. If unset or invalid, the provider defaults to the standard licensing method. Use this property only in environments where the standard licensing method is unsupported or requires a runtime key.","false","","true","","","99","","",
          "","RTK","","","","SessionCharacterSet","Session Character Set","string","","","Gets or sets the character encoding (Text.Encoding) for the connection.","false","","true","","","99","","",
          "","SessionCharacterSet","","","","SessionMode","Session Mode","string","","","Specifies the session mode on a Teradata Database V2R2.0 or later system. The selected mode applies for the duration of the session.","false","","true","","","99","","",
          "","SessionMode","","","","SslCa","Ssl Ca","string","","","Specifies the file name of a PEM file that contains Certificate Authority (CA) certificates for use with SSLMODE=VERIFY-CA or VERIFY-FULL.","false","","true","","","99","","",
          "","SslCa","","","","SslCaPath","Ssl Ca Path","string","","","Specifies a directory of PEM files that contain Certificate Authority (CA) certificates for use with SSLMODE=VERIFY-CA or VERIFY-FULL.","false","","true","","","99","","",
          "","SslCaPath","","","","SslMode","Ssl Mode","string","","DISABLE,ALLOW,PREFER,REQUIRE,VERIFY-CA,VERIFY-FULL,","Specifies the mode for connections to the database.","false","","true","","","99","","",
          "","SslMode","","","","SslProtocol","Ssl Protocol","string","","","Specifies the TLS protocol for HTTPS/TLS connections.","false","","true","","","99","","",
          "","SslProtocol","","","","Tables","Tables","string","","","Optional setting that restricts the tables reported to a subset of all available tables. For example, Tables=TableA,TableB,TableC .","false","Schema","true","","3","35",
          "","","","Tables","","","","Timeout","Timeout","int","60","","Specifies the maximum time, in seconds, that the provider waits for a server response before throwing a timeout error. The default is 60 seconds. Set to 0 to disable the timeout.","false","","true","","","99","","",
          "ASTERIABASIC","Timeout","","","","UpperCaseIdentifiers","Upper Case Identifiers","bool","false","","This property reports all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.","false","","true","","","99","",
          "","","UpperCaseIdentifiers","","","","UseConnectionPooling","Use Connection Pooling","bool","False","","Enables the connection pooling feature, which allows the provider to reuse existing connections instead of creating new ones for each request.","false","","true","","","99","","",
          "ASTERIABASIC","UseConnectionPooling","","","","UseEnhancedSchemaTable","Use Enhanced Schema Table","bool","true","","Gets or sets a Boolean value that indicates whether the GetSchemaTable method returns additional result set metadata (default: true).","false","","true","","","99","","",
          "","UseEnhancedSchemaTable","","","","User","User","string","","","Specifies the user ID of the authenticating Teradata user account.","true","Authentication","true","","5","1","",
          "","","User","RequiredBasic","","true","UseXViews","Use XViews","string","","","Specifies which Data Dictionary views should be queried to return result sets from DatabaseMetaData methods.","false","","true","","","99","","",
          "","UseXViews","","","","Verbosity","Verbosity","string","1","","Specifies the verbosity level of the log file, which controls the amount of detail logged. Supported values range from 1 to 5.","false","Logging","true","","5","30","",
          "","","Verbosity","","","","Views","Views","string","","","Optional setting that restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC .","false","Schema","true","","4","35","",
          "","","Views","","","","AllowNormalizeBitAsBool","Allow Normalize Bit As Bool","bool","false","","","false","","false","","","","","","","AllowNormalizeBitAsBool","","","",
          "AllowReadOnlyColumnsInUpdate","Allow Read Only Columns In Update","bool","false","","","false","","false","","","","","","","AllowReadOnlyColumnsInUpdate","","","","AppendZeroSuffixToDecimal","Append Zero Suffix To Decimal","bool","True","","","false","","false","","","","","","","AppendZeroSuffixToDecimal","","","",
          "AuthenticationMechanism","Authentication Mechanism","string","","TD2,BROWSER,JWT,KRB5,LDAP,TDNEGO,","","false","Authentication","false","","1","1","","","","AuthenticationMechanism","","","","BooleanAsBit","Boolean As Bit","bool","True","","","false","","false","","","","","","","BooleanAsBit","","","",
          "BooleanColumnSize","Boolean Column Size","string","","","","false","","false","","","","","","","BooleanColumnSize","","","","CacheCommandTimeout","Cache Command Timeout","string","300","","","false","Caching","false","","50","40","","","","CacheCommandTimeout","","","",
          "CacheDbHasPoolingEnabled","Cache Db Has Pooling Enabled","bool","false","","","false","","false","","","","","","","CacheDbHasPoolingEnabled","","","","CacheOptions","Cache Options","string","","","","false","Caching","false","","53","40","","","","CacheOptions","","","",
          "CacheSchema","Cache Schema","string","","","","false","Caching","false","","25","40","","","","CacheSchema","","","","CacheStatusConnection","Cache Status Connection","string","","","","false","Caching","false","","54","40","","","","CacheStatusConnection","","","",
          "CacheStatusProvider","Cache Status Provider","string","","","","false","Caching","false","","55","40","","","","CacheStatusProvider","","","","CacheTransactionSize","Cache Transaction Size","string","","","","false","Caching","false","","56","40","","","","CacheTransactionSize","","","",
          "CheckPromptMode","Check Prompt Mode","bool","True","","","false","","false","","","","","","","CheckPromptMode","","","","Class","Class","string","","","","false","","false","","","","","","","Class","","","",
          "ClientCulture","Client Culture","string","","","","false","","false","","","","","","","ClientCulture","","","","ConnectTimeout","Connect Timeout","string","","","","false","","false","","","","","","","ConnectTimeout","","","",
          "ContentBidiFormatStr","Content Bidi Format Str","string","","","","false","","false","","","","","","","ContentBidiFormatStr","","","","ConvertDatetimeToGMT","Convert Datetime To GMT","bool","","","","false","","false","","","","","","","ConvertDatetimeToGMT","","","",
          "Culture","Culture","string","","","","false","","false","","","","","","","Culture","","","","CustomizedDefaultCatalogName","Customized Default Catalog Name","string","","","","false","","false","","","","","","","CustomizedDefaultCatalogName","","","",
          "CustomizedDefaultSchemaName","Customized Default Schema Name","string","","","","false","","false","","","","","","","CustomizedDefaultSchemaName","","","","CustomizedLog","Customized Log","string","","","","false","","false","","","","","","","CustomizedLog","","","",
          "DateStringFormat","Date String Format","string","","","","false","","false","","","","","","","DateStringFormat","","","","DateTimeStringFormat","Date Time String Format","string","","","","false","","false","","","","","","","DateTimeStringFormat","","","",
          "DbTable","Db Table","string","","","","false","Spark","false","","1","51","","","","DbTable","","","","DefaultBinarySize","Default Binary Size","string","","","","false","","false","","","","","","","DefaultBinarySize","","","",
          "DefaultColumnSize","Default Column Size","string","","","","false","","false","","","","","","","DefaultColumnSize","","","","DefaultDecimalPrecision","Default Decimal Precision","string","","","","false","","false","","","","","","","DefaultDecimalPrecision","","","",
          "DefaultDecimalScale","Default Decimal Scale","string","","","","false","","false","","","","","","","DefaultDecimalScale","","","","DefaultLongVarcharColumnSize","Default Long Varchar Column Size","string","","","","false","","false","","","","","","","DefaultLongVarcharColumnSize","","","",
          "DefaultTimestampScale","Default Timestamp Scale","string","","","","false","","false","","","","","","","DefaultTimestampScale","","","","DisableTelemetry","Disable Telemetry","string","","","","false","","false","","","","","","","DisableTelemetry","","","",
          "Driver","Driver","string","","","","false","","false","","","","","","","Driver","","","","DriverConfigOnly","Driver Config Only","string","","","","false","","false","","","","","","","DriverConfigOnly","","","",
          "EmptyDateValue","Empty Date Value","string","","","","false","","false","","","","","","","EmptyDateValue","","","","EnabledScriptTypes","Enabled Script Types","string","","","","false","","false","","","99","","","","EnabledScriptTypes","","","",
          "EnableExecSpSchemaOnlyQuery","Enable Exec Sp Schema Only Query","bool","false","","","false","","false","","","","","","","EnableExecSpSchemaOnlyQuery","","","","EnableLooseCriteriaEvaluation","Enable Loose Criteria Evaluation","bool","false","","","false","","false","","","","","","","EnableLooseCriteriaEvaluation","","","",
          "EnableMultipeSyncs","Enable Multipe Syncs","bool","false","","","false","","false","","","","","","","EnableMultipeSyncs","","","","EnablePowerBICriteriaModifier","Enable Power BI Criteria Modifier","bool","false","","","false","","false","","","","","","","EnablePowerBICriteriaModifier","","","",
          "EncAlgo","Enc Algo","string","","","","false","","false","","","","","","","EncAlgo","","","","EncIV","Enc IV","string","","","","false","","false","","","","","","","EncIV","","","",
          "EncKey","Enc Key","string","","","","false","","false","","","","","","","EncKey","","","","EncKeyLen","Enc Key Len","string","","","","false","","false","","","","","","","EncKeyLen","","","",
          "ExcludeEmbeddedSchemas","Exclude Embedded Schemas","bool","False","","","false","","false","","","","","","","ExcludeEmbeddedSchemas","","","","ExecuteStoredProcForSchema","Execute Stored Proc For Schema","bool","True","","","false","","false","","","","","","","ExecuteStoredProcForSchema","","","",
          "FetchSize","Fetch Size","int","","","","false","Spark","false","","3","51","","","","FetchSize","","","","HideConnectionStringInLog","Hide Connection String In Log","bool","false","","","false","","false","","","","","","","HideConnectionStringInLog","","","",
          "HideCustomerDataInExceptions","Hide Customer Data In Exceptions","bool","false","","","false","","false","","","","","","","HideCustomerDataInExceptions","","","","HideProperties","Hide Properties","string","","","","false","","false","","","99","","","","HideProperties","","","",
          "IdentifierQuoteString","Identifier Quote String","string","","","","false","","false","","","","","","","IdentifierQuoteString","","","","IgnoreTypeErrors","Ignore Type Errors","string","","","","false","","false","","","","","","","IgnoreTypeErrors","","","",
          "IgnoreTypes","Ignore Types","string","","","","false","","false","","","","","","","IgnoreTypes","","","","IncludeSynonyms","Include Synonyms","string","","","","false","","false","","","","","","","IncludeSynonyms","","","",
          "InvariantDecimalString","Invariant Decimal String","bool","False","","","false","","false","","","","","","","InvariantDecimalString","","","","Jar","Jar","string","","","","false","","false","","","","","","","Jar","","","",
          "JavaTrustStorePassword","Java Trust Store Password","string","","","","false","","false","","","","","","","JavaTrustStorePassword","","","","JavaTrustStorePath","Java Trust Store Path","string","","","","false","","false","","","","","","","JavaTrustStorePath","","","",
          "JavaTrustStoreProvider","Java Trust Store Provider","string","","","","false","","false","","","","","","","JavaTrustStoreProvider","","","","JavaTrustStoreType","Java Trust Store Type","string","","","","false","","false","","","","","","","JavaTrustStoreType","","","",
          "JdbcDriverClassName","Jdbc Driver Class Name","string","","","","false","","false","","","","","","","JdbcDriverClassName","","","","JdbcURL","Jdbc URL","string","","","","false","","false","","","","","","","JdbcURL","","","",
          "LogMech","Log Mech","string","","TD2,BROWSER,JWT,KRB5,LDAP,TDNEGO,","","false","","false","","","99","","","","LogMech","","","","LogPrefix","Log Prefix","string","","","","false","Logging","false","","20","30","","","","LogPrefix","","","",
          "MaxBinarySize","Max Binary Size","string","","","","false","","false","","","","","","","MaxBinarySize","","","","MaxKeyColumnSize","Max Key Column Size","string","","","","false","","false","","","","","","","MaxKeyColumnSize","","","",
          "MaxPrecision","Max Precision","string","","","","false","","false","","","","","","","MaxPrecision","","","","MaxThreads","Max Threads","string","5","","","false","","false","","","","","","","MaxThreads","","","",
          "MetadataBidiFormatStr","Metadata Bidi Format Str","string","","","","false","","false","","","","","","","MetadataBidiFormatStr","","","","MetadataSources","Metadata Sources","string","ALL","ALL,User","","false","","false","","","","","","","MetadataSources","","","",
          "MinimumDateTime","Minimum Date Time","bool","","","","false","","false","","","","","","","MinimumDateTime","","","","NullByteReplacementCharacter","Null Byte Replacement Character","string","","","","false","","false","","","","","","","NullByteReplacementCharacter","","","",
          "OAuthEncryptKey","OAuth Encrypt Key","string","","","","false","OAuth","false","SENSITIVE","60","10","","","","OAuthEncryptKey","","","","OdaDriverClass","Oda Driver Class","string","","","","false","","false","","","","","","","OdaDriverClass","","","",
          "OdaJndiName","Oda Jndi Name","string","","","","false","","false","","","","","","","OdaJndiName","","","","OdaPassword","Oda Password","string","","","","false","","false","PASSWORD","","","","","","OdaPassword","","","","OdaPropertyConfigId","Oda Property Config Id","string","","","","false","","false","","","","","","","OdaPropertyConfigId","","","",
          "OdaURL","Oda URL","string","","","","false","","false","","","","","","","OdaURL","","","","OdaUser","Oda User","string","","","","false","","false","","","","","","","OdaUser","","","",
          "OEMKey","OEM Key","string","","","","false","","false","SENSITIVE","","","","","","OEMKey","","","","PLI","PLI","string","","","","false","","false","SENSITIVE","","","","","","PLI","","","",
          "PreferredDateFormats","Preferred Date Formats","string","","","","false","","false","","","","","","","PreferredDateFormats","","","","PreferredTimeFormats","Preferred Time Formats","string","","","","false","","false","","","","","","","PreferredTimeFormats","","","",
          "PreloadDataLocation","Preload Data Location","string","","","","false","","false","","","","","","FILESELECTOR","PreloadDataLocation","","","","Prompt","Prompt","string","","","","false","","false","","","","","","","Prompt","","","",
          "ProviderPermissions","Provider Permissions","string","All","","","false","","false","","","","","","","ProviderPermissions","","","","PWD","PWD","string","","","","false","","false","PASSWORD","","","","","","PWD","","","",
          "Query","Query","string","","","","false","Spark","false","","2","51","","","","Query","","","","QueryCache","Query Cache","string","","","","false","Caching","false","","57","40","","","","QueryCache","","","",
          "RemarksReporting","Remarks Reporting","string","","","","false","","false","","","","","","","RemarksReporting","","","","ReplaceInvalidDatesWithNull","Replace Invalid Dates With Null","bool","false","","","false","","false","","","","","","","ReplaceInvalidDatesWithNull","","","",
          "ReplaceInvalidTypesWithNull","Replace Invalid Types With Null","bool","false","","","false","","false","","","","","","","ReplaceInvalidTypesWithNull","","","","ReplaceInvalidValuesWithNull","Replace Invalid Values With Null","bool","false","","","false","","false","","","","","","","ReplaceInvalidValuesWithNull","","","",
          "ReplicateIgnoreDeletedErrors","Replicate Ignore Deleted Errors","bool","false","","","false","Caching","false","","58","40","","","","ReplicateIgnoreDeletedErrors","","","","ReplicateInterval","Replicate Interval","string","","","","false","Caching","false","","59","40","","","","ReplicateInterval","","","",
          "ReplicateStartDate","Replicate Start Date","string","","","","false","Caching","false","","60","40","","","","ReplicateStartDate","","","","ReportMetadataExceptions","Report Metadata Exceptions","bool","False","","","false","","false","","","","","","","ReportMetadataExceptions","","","",
          "ReturnCatalog","Return Catalog","bool","","","","false","","false","","","","","","","ReturnCatalog","","","","ReturnSchema","Return Schema","bool","","","","false","","false","","","","","","","ReturnSchema","","","",
          "ReturnViewsAsTables","Return Views As Tables","string","","","","false","","false","","","","","","","ReturnViewsAsTables","","","","SchemaCacheDuration","Schema Cache Duration","string","3600","","","false","","false","","","","","","","SchemaCacheDuration","","","",
          "SelectMethod","Select Method","string","","","","false","","false","","","","","","","SelectMethod","","","","Serialization.Format","Serialization.Format","string","","","","false","Spark","false","","4","51","","","","Serialization.Format","","","",
          "SetBigStringTryClob","Set Big String Try Clob","bool","","","","false","","false","","","","","","","SetBigStringTryClob","","","","SQLDBMSName","SQLDBMS Name","string","","","","false","","false","","","","","","","SQLDBMSName","","","",
          "SSLCert","SSL Cert","string","","","","false","","false","SENSITIVE","","","","","MULTILINE","SSLCert","","","","SupportAccessLinkedMode","Support Access Linked Mode","bool","True","","","false","","false","","","","","","","SupportAccessLinkedMode","","","",
          "SupportEnhancedSQL","Support Enhanced SQL","bool","true","","","false","","false","","","99","","","","SupportEnhancedSQL","","","",
          "SupportNativeDataType","Support Native Data Type","bool","False","","","false","","false","","","","","","","SupportNativeDataType","","","","SupportsCatalogsInTableDefinitions","Supports Catalogs In Table Definitions","bool","False","","","false","","false","","","","","","","SupportsCatalogsInTableDefinitions","","","",
          "SupportsSchemasInTableDefinitions","Supports Schemas In Table Definitions","bool","False","","","false","","false","","","","","","","SupportsSchemasInTableDefinitions","","","","TestPooledConnection","Test Pooled Connection","bool","false","","","false","","false","","","99","","","","TestPooledConnection","","","",
          "ThrowsKeyNotFound","Throws Key Not Found","bool","","","","false","","false","","","","","","","ThrowsKeyNotFound","","","","TimeStringFormat","Time String Format","string","","","","false","","false","","","","","","","TimeStringFormat","","","",
          "TransactionAsBatch","Transaction As Batch","bool","false","","","false","","false","","","","","","","TransactionAsBatch","","","","UID","UID","string","","","","false","","false","","","","","","","UID","","","",
          "URL","URL","string","","","","false","Authentication","false","","1","1","","","","URL","","","","UseCacheInAccessLinkedMode","Use Cache In Access Linked Mode","string","","","","false","","false","","","","","","","UseCacheInAccessLinkedMode","","","",
          "UseColumnLabelAsColumnName","Use Column Label As Column Name","bool","false","","","false","","false","","","","","","","UseColumnLabelAsColumnName","","","","UseInternalSecurityAPI","Use Internal Security API","bool","","","","false","","false","","","","","","","UseInternalSecurityAPI","","","",
          "UsePlatformSSLValidator","Use Platform SSL Validator","bool","","","","false","","false","","","","","","","UsePlatformSSLValidator","","","","Username","Username","string","","","","false","","false","","","","","","","Username","","","",
          "ValidateStoredProcedureParameters","Validate Stored Procedure Parameters","bool","False","","","false","","false","","","","","","","ValidateStoredProcedureParameters","","","","WebServerTimeout","Web Server Timeout","int","120","","","false","OAuth","false","","","","","","","WebServerTimeout","","",""
        };
      }
      // Hands back the cached reference, not a copy, so record i's field k is read as array[19*i +
      // k]. Defaults keep their raw text. CacheLocation's default begins with the unexpanded token
      // %APPDATA%. MaxLogFileSize's "100MB" carries a unit. MaxRows and MaxLogFileCount default to
      // the text "-1". Boolean defaults appear as "true", "True" or "False". SslMode's list ends
      // with a comma, so splitting "DISABLE,ALLOW,PREFER,REQUIRE,VERIFY-CA,VERIFY-FULL," on commas
      // gives seven items, the last one empty.
      return properties;
    }
  }
}
