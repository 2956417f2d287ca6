/*
 * Builds and edits connection strings for an MSProject data provider by extending
 * DbConnectionStringBuilder with one typed property per supported keyword. Each property setter
 * stores the value in a private backing field and then writes it, converted to text, into the base
 * keyword dictionary through SetValue, so the field and the dictionary change together. Clear,
 * Remove and the DefaultValue attributes carry the same defaults, and Keys lists the same keyword
 * text the setters and Remove use. A new or renamed keyword therefore has to be updated in its
 * property, Keys, Remove and Clear together. The constructors reset every field through Clear
 * before the incoming string is applied, and two lazily built collections hold extra name/value
 * pairs and undocumented property names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data.Common;
using System.Drawing.Design;
namespace cos160I
{
  [ DefaultProperty ( "Url" ) , TypeConverter ( typeof ( ConnectionStringConverter ) ) ]
  internal partial class MsProjectConnectionStringBuilder : DbConnectionStringBuilder
  {
    /// <summary>
    /// Chains with an empty string, which SetConnectionString treats the same as null and replaces
    /// with the result of j().
    /// </summary>
    public MsProjectConnectionStringBuilder () : this ( "" ) { }
    /// <summary>
    /// Cached result of Keys, built on first access and never rebuilt because its contents are
    /// fixed.
    /// </summary>
    private ReadOnlyCollection < string > keyList = null ;
    /// <summary>
    /// Comparer used by Remove, so keyword matching there ignores case; for example "url", "URL"
    /// and "Url" all take the Url branch.
    /// </summary>
    private StringComparer keyComparer = StringComparer . OrdinalIgnoreCase ;
    /// <summary>
    /// Resets every backing field to its default before the string is applied, so properties whose
    /// keywords the string omits still read their defaults instead of null.
    /// </summary>
    public MsProjectConnectionStringBuilder ( string connectionString )
    {
      Clear ();
      SetConnectionString ( connectionString ) ;
    }
    /// <summary>
    /// Null and empty input both take the first branch; any other string is assigned to the base
    /// ConnectionString as given, and a parse failure there reaches the caller as the base class's
    /// exception.
    /// </summary>
    public void SetConnectionString ( string connectionString )
    {
      if ( string . IsNullOrEmpty ( connectionString ) == true )
      {
        ConnectionString = j () ;
      }
      else
      {
        ConnectionString = connectionString ;
      }
    }
    /// <summary>
    /// The DisplayName text doubles as the dictionary keyword: the setter passes the same text to
    /// SetValue, and the same text appears in Keys and Remove. RefreshProperties.All makes a
    /// property grid requery every property after this one changes.
    /// </summary>
    [ Category ( "Authentication" ) , Description ( "The cookie to use for authenticating to the online SharePoint server." ) , DefaultValue ( "" ) , RefreshProperties ( RefreshProperties . All ) , DisplayName ( "Auth Cookie" ) ]
    public string AuthCookie { get { return authCookie; } set { authCookie = value ; SetValue ( "Auth Cookie" , value ) ; } }
    private string authCookie ;
    /// <summary>
    /// Set to SHAREPOINTONLINE by Clear and by Remove, matching the DefaultValue attribute below.
    /// </summary>
    private string authScheme ;
    /// <summary>
    /// AllowedValuesAttribute lists the entries ValueListConverter is given to offer; the setter
    /// itself checks nothing, so any string is stored and written to the dictionary.
    /// </summary>
    [ DefaultValue ( "SHAREPOINTONLINE" ) , ConnectionRequiredAttribute , AllowedValuesAttribute ( "NONE,NTLM,BASIC,DIGEST,NEGOTIATE,SHAREPOINTONLINE" ) , Category ( "Authentication" ) , RefreshProperties ( RefreshProperties . All ) , Description ( "The scheme used for authentication. Accepted entries are NTLM, BASIC, DIGEST, NONE, NEGOTIATE, or SHAREPOINTONLINE." ) , TypeConverter ( typeof ( ValueListConverter ) ) , DisplayName ( "Auth Scheme" ) ]
    public string AuthScheme { get { return authScheme; } set { authScheme = value ; SetValue ( "Auth Scheme" , value ) ; } }
    /// <summary>
    /// Boolean properties reach the dictionary through Convert.ToString, so AutoCache = true stores
    /// the text "True" under "Auto Cache".
    /// </summary>
    [ Description ( "The AutoCache property controls automatic caching of data." ) , DefaultValue ( false ) , Category ( "Caching" ) , RefreshProperties ( RefreshProperties . All ) , DisplayName ( "Auto Cache" ) ]
    public bool AutoCache { get { return autoCache; } set { autoCache = value ; SetValue ( "Auto Cache" , value ) ; } }
    private bool autoCache ;
    private string cacheConnection ;
    private string cacheLocation ;
    /// <summary>
    /// Only stored; nothing in this class links it to CacheLocation or CacheMetadata, even though
    /// their descriptions relate them.
    /// </summary>
    [ DefaultValue ( "" ) , Description ( "The connection string for the cache database." ) , Category ( "Caching" ) , RefreshProperties ( RefreshProperties . All ) , DisplayName ( "Cache Connection" ) ]
    public string CacheConnection { get { return cacheConnection; } set { cacheConnection = value ; SetValue ( "Cache Connection" , value ) ; } }
    [ Category ( "Caching" ) , Description ( "Specifies the path to the cache when caching to a file." ) , DefaultValue ( "" ) , RefreshProperties ( RefreshProperties . All ) , DisplayName ( "Cache Location" ) ]
    public string CacheLocation { get { return cacheLocation; } set { cacheLocation = value ; SetValue ( "Cache Location" , value ) ; } }
    private bool cacheMetadata ;
    private string cacheProvider ;
    private string callbackUrl ;
    [ RefreshProperties ( RefreshProperties . All ) , Description ( "Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set." ) , DefaultValue ( false ) , Category ( "Caching" ) , DisplayName ( "Cache Metadata" ) ]
    public bool CacheMetadata { get { return cacheMetadata; } set { cacheMetadata = value ; SetValue ( "Cache Metadata" , value ) ; } }
    [ RefreshProperties ( RefreshProperties . All ) , Description ( "The name of the provider to be used to cache data." ) , Category ( "Caching" ) , DisplayName ( "Cache Provider" ) , DefaultValue ( "" ) ]
    public string CacheProvider { get { return cacheProvider; } set { cacheProvider = value ; SetValue ( "Cache Provider" , value ) ; } }
    /// <summary>
    /// The keyword spells URL in capitals, "Callback URL"; Remove still matches "callback url"
    /// because keyComparer ignores case.
    /// </summary>
    [ Category ( "OAuth" ) , DefaultValue ( "" ) , RefreshProperties ( RefreshProperties . All ) , DisplayName ( "Callback URL" ) , Description ( "The OAuth callback URL to return to when authenticating. This value must match the callback URL you specify in your app settings." ) ]
    public string CallbackUrl { get { return callbackUrl; } set { callbackUrl = value ; SetValue ( "Callback URL" , value ) ; } }
    private bool continueOnError ;
    [ DefaultValue ( false ) , DisplayName ( "Continue On Error" ) , Description ( "Whether or not to continue after encountering an error on a batch request." ) , RefreshProperties ( RefreshProperties . All ) , Category ( "Misc" ) ]
    public bool ContinueOnError { get { return continueOnError; } set { continueOnError = value ; SetValue ( "Continue On Error" , value ) ; } }
    private string customHeaders ;
    /// <summary>
    /// Header text is kept as one string, with no splitting or validation in this class.
    /// </summary>
    [ RefreshProperties ( RefreshProperties . All ) , DefaultValue ( "" ) , Category ( "Misc" ) , Description ( "Other headers as determined by the user (optional)." ) , DisplayName ( "Custom Headers" ) ]
    public string CustomHeaders { get { return customHeaders; } set { customHeaders = value ; SetValue ( "Custom Headers" , value ) ; } }
    private string customUrlParams ;
    [ Description ( "The custom query string to be included in the request." ) , DefaultValue ( "" ) , Category ( "Misc" ) , DisplayName ( "Custom Url Params" ) , RefreshProperties ( RefreshProperties . All ) ]
    public string CustomUrlParams { get { return customUrlParams; } set { customUrlParams = value ; SetValue ( "Custom Url Params" , value ) ; } }
    private string dataFormat ;
    private string firewallPassword ;
    [ RefreshProperties ( RefreshProperties . All ) , DefaultValue ( "" ) , AllowedValuesAttribute ( "ATOM,JSON" ) , Category ( "Misc" ) , TypeConverter ( typeof ( ValueListConverter ) ) , Description ( "The data format to retrieve data in. Select either ATOM or JSON." ) , DisplayName ( "Data Format" ) ]
    public string DataFormat { get { return dataFormat; } set { dataFormat = value ; SetValue ( "Data Format" , value ) ; } }
    /// <summary>
    /// PasswordPropertyText only masks the value in a property grid; the field and the base
    /// dictionary still hold the text as entered.
    /// </summary>
    [ RefreshProperties ( RefreshProperties . All ) , PasswordPropertyText ( true ) , DisplayName ( "Firewall Password" ) , Category ( "Firewall" ) , Description ( "A password, if authentication is required to connect through a firewall." ) , DefaultValue ( "" ) ]
    public string FirewallPassword { get { return firewallPassword; } set { firewallPassword = value ; SetValue ( "Firewall Password" , value ) ; } }
    private string firewallPort ;
    /// <summary>
    /// The port is kept as a string with no numeric parsing or range check here, so a value such as
    /// "abc" is accepted and written as is.
    /// </summary>
    [ RefreshProperties ( RefreshProperties . All ) , Description ( "The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details." ) , DefaultValue ( "" ) , DisplayName ( "Firewall Port" ) , Category ( "Firewall" ) ]
    public string FirewallPort { get { return firewallPort; } set { firewallPort = value ; SetValue ( "Firewall Port" , value ) ; } }
    private string firewallServer ;
    /// <summary>
    /// Firewall settings are independent fields; setting FirewallServer leaves FirewallType at its
    /// NONE default until that is set too.
    /// </summary>
    [ Description ( "Specify a firewall name or IP address to authenticate requested connections, if necessary." ) , DefaultValue ( "" ) , Category ( "Firewall" ) , DisplayName ( "Firewall Server" ) , RefreshProperties ( RefreshProperties . All ) ]
    public string FirewallServer { get { return firewallServer; } set { firewallServer = value ; SetValue ( "Firewall Server" , value ) ; } }
    private string firewallType ;
    /// <summary>
    /// Default NONE is restored by Clear and Remove, not the empty string most text properties fall
    /// back to.
    /// </summary>
    [ Description ( "The type of firewall to connect through." ) , DefaultValue ( "NONE" ) , AllowedValuesAttribute ( "NONE,TUNNEL,SOCKS4,SOCKS5" ) , Category ( "Firewall" ) , RefreshProperties ( RefreshProperties . All ) , DisplayName ( "Firewall Type" ) , TypeConverter ( typeof ( ValueListConverter ) ) ]
    public string FirewallType { get { return firewallType; } set { firewallType = value ; SetValue ( "Firewall Type" , value ) ; } }
    private string firewallUser ;
    [ DisplayName ( "Firewall User" ) , Category ( "Firewall" ) , RefreshProperties ( RefreshProperties . All ) , Description ( "The user name to authenticate with the firewall." ) , DefaultValue ( "" ) ]
    public string FirewallUser { get { return firewallUser; } set { firewallUser = value ; SetValue ( "Firewall User" , value ) ; } }
    private bool includeDualTable ;
    [ Description ( "Set this property to mock the Oracle DUAL table for better compatibility with Oracle database." ) , RefreshProperties ( RefreshProperties . All ) , DisplayName ( "Include Dual Table" ) , DefaultValue ( false ) , Category ( "" ) ]
    public bool IncludeDualTable { get { return includeDualTable; } set { includeDualTable = value ; SetValue ( "Include Dual Table" , value ) ; } }
    private string kerberosSpn ;
    [ RefreshProperties ( RefreshProperties . All ) , DefaultValue ( "" ) , Description ( "The service principal name for the Kerberos domain controller." ) , Category ( "Misc" ) , DisplayName ( "Kerberos SPN" ) ]
    public string KerberosSpn { get { return kerberosSpn; } set { kerberosSpn = value ; SetValue ( "Kerberos SPN" , value ) ; } }
    private string limitKeySize ;
    /// <summary>
    /// Numeric settings such as this one, MaximumColumnSize, MapToLongVarchar, Timeout and
    /// Verbosity are string-typed, so their defaults are the texts "255", "16000", "-1", "60" and
    /// "1", and no conversion to numbers happens in this class.
    /// </summary>
    [ Description ( "The maximum length of a primary key column." ) , Category ( "" ) , DefaultValue ( "255" ) , RefreshProperties ( RefreshProperties . All ) , DisplayName ( "Limit Key Size" ) ]
    public string LimitKeySize { get { return limitKeySize; } set { limitKeySize = value ; SetValue ( "Limit Key Size" , value ) ; } }
    private string location ;
    /// <summary>
    /// The Editor attribute attaches FolderPathEditor as the UITypeEditor a property grid opens for
    /// this value.
    /// </summary>
    [ DefaultValue ( "" ) , Editor ( typeof ( FolderPathEditor ) , typeof ( UITypeEditor ) ) , RefreshProperties ( RefreshProperties . All ) , Category ( "Schema" ) , Description ( "A path to the directory that contains the schema files defining tables, views, and stored procedures." ) , DisplayName ( "Location" ) ]
    public string Location { get { return location; } set { location = value ; SetValue ( "Location" , value ) ; } }
    private string logfile ;
    /// <summary>
    /// FilePathEditor is attached the same way Location attaches FolderPathEditor, for choosing a
    /// file instead of a folder.
    /// </summary>
    [ Description ( "A path to the log file." ) , Category ( "Logging" ) , RefreshProperties ( RefreshProperties . All ) , DisplayName ( "Logfile" ) , DefaultValue ( "" ) , Editor ( typeof ( FilePathEditor ) , typeof ( UITypeEditor ) ) ]
    public string Logfile { get { return logfile; } set { logfile = value ; SetValue ( "Logfile" , value ) ; } }
    [ Category ( "" ) , DisplayName ( "Map To Int" ) , DefaultValue ( false ) , Description ( "This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default." ) , RefreshProperties ( RefreshProperties . All ) ]
    public bool MapToInt { get { return mapToInt; } set { mapToInt = value ; SetValue ( "Map To Int" , value ) ; } }
    private bool mapToInt ;
    private string mapToLongVarchar ;
    [ DefaultValue ( "-1" ) , RefreshProperties ( RefreshProperties . All ) , Category ( "" ) , DisplayName ( "Map To Long Varchar" ) , Description ( "This property controls whether or not a column is returned as SQL_LONGVARCHAR." ) ]
    public string MapToLongVarchar { get { return mapToLongVarchar; } set { mapToLongVarchar = value ; SetValue ( "Map To Long Varchar" , value ) ; } }
    private bool mapToWVarchar ;
    /// <summary>
    /// One of the two boolean properties whose default is true, with ProxyAutoDetect; Clear and
    /// Remove set both back to true.
    /// </summary>
    [ DefaultValue ( true ) , Description ( "This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default." ) , Category ( "" ) , DisplayName ( "Map To WVarchar" ) , RefreshProperties ( RefreshProperties . All ) ]
    public bool MapToWVarchar { get { return mapToWVarchar; } set { mapToWVarchar = value ; SetValue ( "Map To WVarchar" , value ) ; } }
    private string maximumColumnSize ;
    [ Category ( "" ) , Description ( "The maximum column size." ) , DisplayName ( "Maximum Column Size" ) , RefreshProperties ( RefreshProperties . All ) , DefaultValue ( "16000" ) ]
    public string MaximumColumnSize { get { return maximumColumnSize; } set { maximumColumnSize = value ; SetValue ( "Maximum Column Size" , value ) ; } }
    private string maxLogFileSize ;
    [ Category ( "Logging" ) , DefaultValue ( "" ) , DisplayName ( "Max Log File Size" ) , RefreshProperties ( RefreshProperties . All ) , Description ( "A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end." ) ]
    public string MaxLogFileSize { get { return maxLogFileSize; } set { maxLogFileSize = value ; SetValue ( "Max Log File Size" , value ) ; } }
    private string oauthAccessTokenUrl ;
    /// <summary>
    /// The OAuth URL, id, secret, params and version properties are plain strings, and none of
    /// their setters cross-check one another or OAuthVersion.
    /// </summary>
    [ Category ( "OAuth" ) , Description ( "The URL to retrieve the OAuth access token from." ) , DefaultValue ( "" ) , RefreshProperties ( RefreshProperties . All ) , DisplayName ( "OAuth Access Token URL" ) ]
    public string OAuthAccessTokenUrl { get { return oauthAccessTokenUrl; } set { oauthAccessTokenUrl = value ; SetValue ( "OAuth Access Token URL" , value ) ; } }
    private string oauthAuthorizationUrl ;
    [ DefaultValue ( "" ) , Description ( "The authorization URL for the OAuth service." ) , Category ( "OAuth" ) , RefreshProperties ( RefreshProperties . All ) , DisplayName ( "OAuth Authorization URL" ) ]
    public string OAuthAuthorizationUrl { get { return oauthAuthorizationUrl; } set { oauthAuthorizationUrl = value ; SetValue ( "OAuth Authorization URL" , value ) ; } }
    private string oauthClientId ;
    [ DefaultValue ( "" ) , Category ( "OAuth" ) , Description ( "The client Id assigned when you register your application with an OAuth authorization server." ) , DisplayName ( "OAuth Client Id" ) , RefreshProperties ( RefreshProperties . All ) ]
    public string OAuthClientId { get { return oauthClientId; } set { oauthClientId = value ; SetValue ( "OAuth Client Id" , value ) ; } }
    [ DefaultValue ( "" ) , Category ( "OAuth" ) , RefreshProperties ( RefreshProperties . All ) , DisplayName ( "OAuth Client Secret" ) , Description ( "The client secret assigned when you register your application with an OAuth authorization server." ) ]
    public string OAuthClientSecret { get { return oauthClientSecret; } set { oauthClientSecret = value ; SetValue ( "OAuth Client Secret" , value ) ; } }
    private string oauthClientSecret ;
    private string oauthParams ;
    /// <summary>
    /// Held as one string; the comma-separated paramname=value format is not parsed in this class.
    /// </summary>
    [ RefreshProperties ( RefreshProperties . All ) , DefaultValue ( "" ) , Description ( "A comma-separated list of other parameters to submit in the request for the OAuth access token in the format paramname=value." ) , Category ( "OAuth" ) , DisplayName ( "OAuth Params" ) ]
    public string OAuthParams { get { return oauthParams; } set { oauthParams = value ; SetValue ( "OAuth Params" , value ) ; } }
    private string oauthRequestTokenUrl ;
    [ Category ( "OAuth" ) , RefreshProperties ( RefreshProperties . All ) , DisplayName ( "OAuth Request Token URL" ) , Description ( "The URL the service provides to retrieve request tokens from. Required in OAuth 1.0." ) , DefaultValue ( "" ) ]
    public string OAuthRequestTokenUrl { get { return oauthRequestTokenUrl; } set { oauthRequestTokenUrl = value ; SetValue ( "OAuth Request Token URL" , value ) ; } }
    private string oauthVersion ;
    [ Category ( "OAuth" ) , DefaultValue ( "" ) , DisplayName ( "OAuth Version" ) , AllowedValuesAttribute ( "1.0,2.0" ) , TypeConverter ( typeof ( ValueListConverter ) ) , RefreshProperties ( RefreshProperties . All ) , Description ( "The version of OAuth being used. Enter 1.0 or 2.0." ) ]
    public string OAuthVersion { get { return oauthVersion; } set { oauthVersion = value ; SetValue ( "OAuth Version" , value ) ; } }
    private string odataVersion ;
    [ RefreshProperties ( RefreshProperties . All ) , DisplayName ( "OData Version" ) , AllowedValuesAttribute ( "" ) , TypeConverter ( typeof ( ValueListConverter ) ) , Description ( "The version of OData to use. By default the provider will attempt to auto detect the version." ) , Category ( "Misc" ) , DefaultValue ( "AUTO" ) ]
    public string ODataVersion { get { return odataVersion; } set { odataVersion = value ; SetValue ( "OData Version" , value ) ; } }
    private bool offline ;
    /// <summary>
    /// A separate flag; setting it does not alter AutoCache or the cache location fields.
    /// </summary>
    [ DefaultValue ( false ) , RefreshProperties ( RefreshProperties . All ) , Description ( "Use offline mode to get the data from the cache instead of the live source." ) , Category ( "Caching" ) , DisplayName ( "Offline" ) ]
    public bool Offline { get { return offline; } set { offline = value ; SetValue ( "Offline" , value ) ; } }
    private string other ;
    /// <summary>
    /// Held as one string under the keyword "Other"; any parameters inside it are not split into
    /// separate keywords here.
    /// </summary>
    [ DefaultValue ( "" ) , Category ( "" ) , Description ( "The other parameters necessary to connect to a data source, such as username and password, when applicable." ) , DisplayName ( "Other" ) , RefreshProperties ( RefreshProperties . All ) ]
    public string Other { get { return other; } set { other = value ; SetValue ( "Other" , value ) ; } }
    private string password ;
    /// <summary>
    /// ConnectionRequiredAttribute marks this property and also AuthScheme, Url and User; its
    /// effect comes from that attribute, not from anything in this class.
    /// </summary>
    [ DefaultValue ( "" ) , ConnectionRequiredAttribute , Category ( "Authentication" ) , RefreshProperties ( RefreshProperties . All ) , PasswordPropertyText ( true ) , Description ( "The password used to authenticate to the MSProject site." ) , DisplayName ( "Password" ) ]
    public string Password { get { return password; } set { password = value ; SetValue ( "Password" , value ) ; } }
    private string proxyAuthScheme ;
    [ DefaultValue ( "" ) , TypeConverter ( typeof ( ValueListConverter ) ) , DisplayName ( "Proxy Auth Scheme" ) , AllowedValuesAttribute ( "BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY" ) , Description ( "The proxy server authorization scheme (default: BASIC)." ) , Category ( "Proxy" ) , RefreshProperties ( RefreshProperties . All ) ]
    public string ProxyAuthScheme { get { return proxyAuthScheme; } set { proxyAuthScheme = value ; SetValue ( "Proxy Auth Scheme" , value ) ; } }
    private bool proxyAutoDetect ;
    /// <summary>
    /// Restored to true by Clear and Remove, matching DefaultValue.
    /// </summary>
    [ Category ( "Proxy" ) , RefreshProperties ( RefreshProperties . All ) , DisplayName ( "Proxy Auto Detect" ) , DefaultValue ( true ) , Description ( "This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings." ) ]
    public bool ProxyAutoDetect { get { return proxyAutoDetect; } set { proxyAutoDetect = value ; SetValue ( "Proxy Auto Detect" , value ) ; } }
    private string proxyPassword ;
    [ DefaultValue ( "" ) , PasswordPropertyText ( true ) , Category ( "Proxy" ) , DisplayName ( "Proxy Password" ) , Description ( "A password, if authenticating with a proxy server." ) , RefreshProperties ( RefreshProperties . All ) ]
    public string ProxyPassword { get { return proxyPassword; } set { proxyPassword = value ; SetValue ( "Proxy Password" , value ) ; } }
    private string proxyPort ;
    /// <summary>
    /// Stored as text, as FirewallPort is, with no numeric check.
    /// </summary>
    [ Description ( "The TCP port for the proxy ProxyServer (default: 80)." ) , RefreshProperties ( RefreshProperties . All ) , DefaultValue ( "" ) , Category ( "Proxy" ) , DisplayName ( "Proxy Port" ) ]
    public string ProxyPort { get { return proxyPort; } set { proxyPort = value ; SetValue ( "Proxy Port" , value ) ; } }
    private string proxyServer ;
    [ Description ( "If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server." ) , DisplayName ( "Proxy Server" ) , DefaultValue ( "" ) , RefreshProperties ( RefreshProperties . All ) , Category ( "Proxy" ) ]
    public string ProxyServer { get { return proxyServer; } set { proxyServer = value ; SetValue ( "Proxy Server" , value ) ; } }
    private string proxySslType ;
    [ AllowedValuesAttribute ( "AUTO,ALWAYS,NEVER,TUNNEL" ) , Category ( "Proxy" ) , Description ( "The SSL type to use when connecting to the proxy server (default: AUTO)." ) , RefreshProperties ( RefreshProperties . All ) , TypeConverter ( typeof ( ValueListConverter ) ) , DisplayName ( "Proxy SSL Type" ) , DefaultValue ( "" ) ]
    public string ProxySslType { get { return proxySslType; } set { proxySslType = value ; SetValue ( "Proxy SSL Type" , value ) ; } }
    private string proxyUser ;
    [ DisplayName ( "Proxy User" ) , RefreshProperties ( RefreshProperties . All ) , DefaultValue ( "" ) , Description ( "A user name, if authentication is to be used for the proxy." ) , Category ( "Proxy" ) ]
    public string ProxyUser { get { return proxyUser; } set { proxyUser = value ; SetValue ( "Proxy User" , value ) ; } }
    private string pseudoColumns ;
    [ Description ( "Indicates whether or not to include pseudo columns as columns to the table." ) , DefaultValue ( "" ) , DisplayName ( "Pseudo Columns" ) , RefreshProperties ( RefreshProperties . All ) , Category ( "" ) ]
    public string PseudoColumns { get { return pseudoColumns; } set { pseudoColumns = value ; SetValue ( "Pseudo Columns" , value ) ; } }
    private string queryCache ;
    /// <summary>
    /// The duration is held as text and never parsed in this class.
    /// </summary>
    [ RefreshProperties ( RefreshProperties . All ) , Category ( "Caching" ) , Description ( "The time duration, in seconds, for which the in-memory cached data is reused." ) , DisplayName ( "Query Cache" ) , DefaultValue ( "" ) ]
    public string QueryCache { get { return queryCache; } set { queryCache = value ; SetValue ( "Query Cache" , value ) ; } }
    private bool readOnly ;
    /// <summary>
    /// The keyword is spelled "Readonly" in the setter, Keys and Remove while the property is
    /// ReadOnly; keyword lookups must use the dictionary spelling, though Remove ignores its case.
    /// </summary>
    [ DefaultValue ( false ) , Description ( "You can use this property to enforce read-only access to MSProject from the provider." ) , RefreshProperties ( RefreshProperties . All ) , DisplayName ( "Readonly" ) , Category ( "" ) ]
    public bool ReadOnly { get { return readOnly; } set { readOnly = value ; SetValue ( "Readonly" , value ) ; } }
    private string rtk ;
    /// <summary>
    /// The getter copies the field into a local first, which returns the same value as reading the
    /// field directly; the keyword is "RTK" in capitals.
    /// </summary>
    [ Category ( "" ) , Description ( "The runtime key used for licensing." ) , DefaultValue ( "" ) , DisplayName ( "RTK" ) , RefreshProperties ( RefreshProperties . All ) ]
    public string Rtk { get { string result = rtk ; return result ; } set { rtk = value ; SetValue ( "RTK" , value ) ; } }
    private string sslServerCert ;
    /// <summary>
    /// MultilineStringEditor lets a property grid edit the certificate text across several lines.
    /// </summary>
    [ RefreshProperties ( RefreshProperties . All ) , Editor ( typeof ( MultilineStringEditor ) , typeof ( UITypeEditor ) ) , DefaultValue ( "" ) , Description ( "The certificate to be accepted from the server when connecting using TLS/SSL." ) , Category ( "" ) , DisplayName ( "SSL Server Cert" ) ]
    public string SslServerCert { get { return sslServerCert; } set { sslServerCert = value ; SetValue ( "SSL Server Cert" , value ) ; } }
    private string tables ;
    /// <summary>
    /// Kept as one comma-separated string; it is not split into table names here.
    /// </summary>
    [ Description ( "Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC." ) , DisplayName ( "Tables" ) , Category ( "Schema" ) , RefreshProperties ( RefreshProperties . All ) , DefaultValue ( "" ) ]
    public string Tables { get { return tables; } set { tables = value ; SetValue ( "Tables" , value ) ; } }
    private string timeout ;
    /// <summary>
    /// Clear and Remove both restore the text "60", matching DefaultValue; changing the default
    /// means editing all three.
    /// </summary>
    [ DefaultValue ( "60" ) , RefreshProperties ( RefreshProperties . All ) , Category ( "" ) , DisplayName ( "Timeout" ) , Description ( "The value in seconds until the timeout error is thrown, canceling the operation." ) ]
    public string Timeout { get { return timeout; } set { timeout = value ; SetValue ( "Timeout" , value ) ; } }
    private bool upperCaseIdentifiers ;
    [ Description ( "Report all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway." ) , Category ( "" ) , DefaultValue ( false ) , DisplayName ( "Upper Case Identifiers" ) , RefreshProperties ( RefreshProperties . All ) ]
    public bool UpperCaseIdentifiers { get { return upperCaseIdentifiers; } set { upperCaseIdentifiers = value ; SetValue ( "Upper Case Identifiers" , value ) ; } }
    private string url ;
    /// <summary>
    /// The class's DefaultProperty, and one of the four ConnectionRequiredAttribute properties.
    /// </summary>
    [ ConnectionRequiredAttribute , RefreshProperties ( RefreshProperties . All ) , DisplayName ( "Url" ) , Category ( "Authentication" ) , Description ( "URL to the Organization root or the MSProject services file. For example, http://MySite/MyOrganization." ) , DefaultValue ( "" ) ]
    public string Url { get { return url; } set { url = value ; SetValue ( "Url" , value ) ; } }
    private string useEtags ;
    /// <summary>
    /// UseEtags and UseIdUrl are string-typed with defaults "False" and "True", the same texts
    /// Convert.ToString produces for the real boolean properties.
    /// </summary>
    [ DefaultValue ( "False" ) , Description ( "Whether or  not the OData source uses Etags." ) , DisplayName ( "Use Etags" ) , RefreshProperties ( RefreshProperties . All ) , Category ( "" ) ]
    public string UseEtags { get { return useEtags; } set { useEtags = value ; SetValue ( "Use Etags" , value ) ; } }
    private string useIdUrl ;
    [ RefreshProperties ( RefreshProperties . All ) , Category ( "" ) , Description ( "Boolean determining if the Id column representing the direct URL to a given entity will be displayed." ) , DisplayName ( "Use Id Url" ) , DefaultValue ( "True" ) ]
    public string UseIdUrl { get { return useIdUrl; } set { useIdUrl = value ; SetValue ( "Use Id Url" , value ) ; } }
    private string user ;
    /// <summary>
    /// Paired with Password; both carry ConnectionRequiredAttribute and are stored independently of
    /// each other.
    /// </summary>
    [ DefaultValue ( "" ) , ConnectionRequiredAttribute , RefreshProperties ( RefreshProperties . All ) , Category ( "Authentication" ) , Description ( "The user who is authenticating to the MSProject site." ) , DisplayName ( "User" ) ]
    public string User { get { return user; } set { user = value ; SetValue ( "User" , value ) ; } }
    private string verbosity ;
    [ Category ( "Logging" ) , DisplayName ( "Verbosity" ) , RefreshProperties ( RefreshProperties . All ) , Description ( "The verbosity level that determines the amount of detail included in the log file." ) , DefaultValue ( "1" ) ]
    public string Verbosity { get { return verbosity; } set { verbosity = value ; SetValue ( "Verbosity" , value ) ; } }
    /// <summary>
    /// Routes keyword access through this class's own lookup and store instead of the base
    /// dictionary alone.
    /// </summary>
    public override object this [ string keyword ]
    {
      get
      {
        // The getter asks TryGetValue for the keyword and returns the value only when that reports
        // success; otherwise an ArgumentException naming the keyword is thrown.
        object found = null ;
        if ( TryGetValue ( keyword , out found ) == true )
        {
          return found ;
        }
        throw KeywordNotSupported ( keyword ) ;
      }
      set
      {
        // The setter hands keyword and value to Q and treats a false result as an unsupported
        // keyword, throwing the same ArgumentException as the getter; the setter itself stores
        // nothing.
        if ( Q ( keyword , value ) == false )
        {
          throw KeywordNotSupported ( keyword ) ;
        }
      }
    }
    /// <summary>
    /// Empties the base dictionary and then puts every backing field back to the value its
    /// DefaultValue attribute names, so afterwards the typed properties read their defaults while
    /// the dictionary holds no keywords.
    /// </summary>
    public override void Clear ()
    {
      // Nothing below writes the defaults back into the dictionary, so the base ConnectionString
      // is empty after Clear even though fields such as authScheme and timeout are not.
      base . Clear () ;
      authCookie = "" ;
      authScheme = "SHAREPOINTONLINE" ;
      autoCache = false ;
      cacheConnection = "" ;
      cacheLocation = "" ;
      cacheMetadata = false ;
      cacheProvider = "" ;
      callbackUrl = "" ;
      continueOnError = false ;
      customHeaders = "" ;
      customUrlParams = "" ;
      dataFormat = "" ;
      firewallPassword = "" ;
      firewallPort = "" ;
      firewallServer = "" ;
      firewallType = "NONE" ;
      firewallUser = "" ;
      includeDualTable = false ;
      kerberosSpn = "" ;
      limitKeySize = "255" ;
      location = "" ;
      logfile = "" ;
      mapToInt = false ;
      mapToLongVarchar = "-1" ;
      mapToWVarchar = true ;
      maximumColumnSize = "16000" ;
      maxLogFileSize = "" ;
      oauthAccessTokenUrl = "" ;
      oauthAuthorizationUrl = "" ;
      oauthClientId = "" ;
      oauthClientSecret = "" ;
      oauthParams = "" ;
      oauthRequestTokenUrl = "" ;
      oauthVersion = "" ;
      odataVersion = "AUTO" ;
      offline = false ;
      other = "" ;
      password = "" ;
      proxyAuthScheme = "" ;
      proxyAutoDetect = true ;
      proxyPassword = "" ;
      proxyPort = "" ;
      proxyServer = "" ;
      proxySslType = "" ;
      proxyUser = "" ;
      pseudoColumns = "" ;
      queryCache = "" ;
      readOnly = false ;
      rtk = "" ;
      sslServerCert = "" ;
      tables = "" ;
      timeout = "60" ;
      upperCaseIdentifiers = false ;
      url = "" ;
      useEtags = "False" ;
      useIdUrl = "True" ;
      user = "" ;
      verbosity = "1" ;
      // Dropping the extra-property dictionary means the next GetExtraProperties call starts from
      // a fresh empty one; keyList and undocumentedProperties are left as they are.
      extraProperties = null ;
    }
    /// <summary>
    /// Returns the fixed list of every supported keyword whether or not it is currently set, unlike
    /// the base Keys, which lists only keywords present in the dictionary.
    /// </summary>
    public override ICollection Keys
    {
      get
      {
        // Built once on first access; the names must match the SetValue keywords exactly, since
        // callers pass them back to the indexer and to Remove.
        if ( keyList == null )
        {
          List < string > names = new List < string > () ;
          names . Add ( "Auth Cookie" ) ;
          names . Add ( "Auth Scheme" ) ;
          names . Add ( "Auto Cache" ) ;
          names . Add ( "Cache Connection" ) ;
          names . Add ( "Cache Location" ) ;
          names . Add ( "Cache Metadata" ) ;
          names . Add ( "Cache Provider" ) ;
          names . Add ( "Callback URL" ) ;
          names . Add ( "Continue On Error" ) ;
          names . Add ( "Custom Headers" ) ;
          names . Add ( "Custom Url Params" ) ;
          names . Add ( "Data Format" ) ;
          names . Add ( "Firewall Password" ) ;
          names . Add ( "Firewall Port" ) ;
          names . Add ( "Firewall Server" ) ;
          names . Add ( "Firewall Type" ) ;
          names . Add ( "Firewall User" ) ;
          names . Add ( "Include Dual Table" ) ;
          names . Add ( "Kerberos SPN" ) ;
          names . Add ( "Limit Key Size" ) ;
          names . Add ( "Location" ) ;
          names . Add ( "Logfile" ) ;
          names . Add ( "Map To Int" ) ;
          names . Add ( "Map To Long Varchar" ) ;
          names . Add ( "Map To WVarchar" ) ;
          names . Add ( "Maximum Column Size" ) ;
          names . Add ( "Max Log File Size" ) ;
          names . Add ( "OAuth Access Token URL" ) ;
          names . Add ( "OAuth Authorization URL" ) ;
          names . Add ( "OAuth Client Id" ) ;
          names . Add ( "OAuth Client Secret" ) ;
          names . Add ( "OAuth Params" ) ;
          names . Add ( "OAuth Request Token URL" ) ;
          names . Add ( "OAuth Version" ) ;
          names . Add ( "OData Version" ) ;
          names . Add ( "Offline" ) ;
          names . Add ( "Other" ) ;
          names . Add ( "Password" ) ;
          names . Add ( "Proxy Auth Scheme" ) ;
          names . Add ( "Proxy Auto Detect" ) ;
          names . Add ( "Proxy Password" ) ;
          names . Add ( "Proxy Port" ) ;
          names . Add ( "Proxy Server" ) ;
          names . Add ( "Proxy SSL Type" ) ;
          names . Add ( "Proxy User" ) ;
          names . Add ( "Pseudo Columns" ) ;
          names . Add ( "Query Cache" ) ;
          names . Add ( "Readonly" ) ;
          names . Add ( "RTK" ) ;
          names . Add ( "SSL Server Cert" ) ;
          names . Add ( "Tables" ) ;
          names . Add ( "Timeout" ) ;
          names . Add ( "Upper Case Identifiers" ) ;
          names . Add ( "Url" ) ;
          names . Add ( "Use Etags" ) ;
          names . Add ( "Use Id Url" ) ;
          names . Add ( "User" ) ;
          names . Add ( "Verbosity" ) ;
          // Wrapping the array in a ReadOnlyCollection keeps callers from changing the cached list
          // of 58 names.
          keyList = new ReadOnlyCollection < string > ( names . ToArray () ) ;
        }
        return keyList ;
      }
    }
    /// <summary>
    /// Checks the keyword against each supported name with keyComparer; on a match it removes the
    /// entry from the base dictionary and, only if that succeeds, resets the backing field to the
    /// default Clear uses and returns true.
    /// </summary>
    public override bool Remove ( string keyword )
    {
      // For example, Remove("auth cookie") matches here; if the keyword was set, base.Remove
      // succeeds, authCookie becomes empty and the method returns true.
      if ( keyComparer . Compare ( keyword , "Auth Cookie" ) == 0 )
      {
        // If the keyword matched but was never set, base.Remove returns false, the field is left
        // unchanged, and control falls through the remaining checks, none of which match, to the
        // final false.
        if ( base . Remove ( keyword ) == true )
        {
          authCookie = "" ;
          return true ;
        }
      }
      if ( keyComparer . Compare ( keyword , "Auth Scheme" ) == 0 )
      {
        if ( base . Remove ( keyword ) == true )
        {
          authScheme = "SHAREPOINTONLINE" ;
          return true ;
        }
      }
      if ( keyComparer . Compare ( keyword , "Auto Cache" ) == 0 )
      {
        if ( base . Remove ( keyword ) == true )
        {
          autoCache = false ;
          return true ;
        }
      }
      if ( keyComparer . Compare ( keyword , "Cache Connection" ) == 0 )
      {
        if ( base . Remove ( keyword ) == true )
        {
          cacheConnection = "" ;
          return true ;
        }
      }
      if ( keyComparer . Compare ( keyword , "Cache Location" ) == 0 )
      {
        if ( base . Remove ( keyword ) == true )
        {
          cacheLocation = "" ;
          return true ;
        }
      }
      if ( keyComparer . Compare ( keyword , "Cache Metadata" ) == 0 )
      {
        if ( base . Remove ( keyword ) == true )
        {
          cacheMetadata = false ;
          return true ;
        }
      }
      if ( keyComparer . Compare ( keyword , "Cache Provider" ) == 0 )
      {
        if ( base . Remove ( keyword ) == true )
        {
          cacheProvider = "" ;
          return true ;
        }
      }
      if ( keyComparer . Compare ( keyword , "Callback URL" ) == 0 )
      {
        if ( base . Remove ( keyword ) == true )
        {
          callbackUrl = "" ;
          return true ;
        }
      }
      if ( keyComparer . Compare ( keyword , "Continue On Error" ) == 0 )
      {
        if ( base . Remove ( keyword ) == true )
        {
          continueOnError = false ;
          return true ;
        }
      }
      if ( keyComparer . Compare ( keyword , "Custom Headers" ) == 0 )
      {
        if ( base . Remove ( keyword ) == true )
        {
          customHeaders = "" ;
          return true ;
        }
      }
      if ( keyComparer . Compare ( keyword , "Custom Url Params" ) == 0 )
      {
        if ( base . Remove ( keyword ) == true )
        {
          customUrlParams = "" ;
          return true ;
        }
      }
      if ( keyComparer . Compare ( keyword , "Data Format" ) == 0 )
      {
        if ( base . Remove ( keyword ) == true )
        {
          dataFormat = "" ;
          return true ;
        }
      }
      if ( keyComparer . Compare ( keyword , "Firewall Password" ) == 0 )
      {
        if ( base . Remove ( keyword ) == true )
        {
          firewallPassword = "" ;
          return true ;
        }
      }
      if ( keyComparer . Compare ( keyword , "Firewall Port" ) == 0 )
      {
        if ( base . Remove ( keyword ) == true )
        {
          firewallPort = "" ;
          return true ;
        }
      }
      if ( keyComparer . Compare ( keyword , "Firewall Server" ) == 0 )
      {
        if ( base . Remove ( keyword ) == true )
        {
          firewallServer = "" ;
          return true ;
        }
      }
      if ( keyComparer . Compare ( keyword , "Firewall Type" ) == 0 )
      {
        if ( base . Remove ( keyword ) == true )
        {
          // Reset to NONE, not to empty, so the field agrees with Clear.
          firewallType = "NONE" ;
          return true ;
        }
      }
      if ( keyComparer . Compare ( keyword , "Firewall User" ) == 0 )
      {
        if ( base . Remove ( keyword ) == true )
        {
          firewallUser = "" ;
          return true ;
        }
      }
      if ( keyComparer . Compare ( keyword , "Include Dual Table" ) == 0 )
      {
        if ( base . Remove ( keyword ) == true )
        {
          includeDualTable = false ;
          return true ;
        }
      }
      if ( keyComparer . Compare ( keyword , "Kerberos SPN" ) == 0 )
      {
        if ( base . Remove ( keyword ) == true )
        {
          kerberosSpn = "" ;
          return true ;
        }
      }
      if ( keyComparer . Compare ( keyword , "Limit Key Size" ) == 0 )
      {
        if ( base . Remove ( keyword ) == true )
        {
          limitKeySize = "255" ;
          return true ;
        }
      }
      if ( keyComparer . Compare ( keyword , "Location" ) == 0 )
      {
        if ( base . Remove ( keyword ) == true )
        {
          location = "" ;
          return true ;
        }
      }
      if ( keyComparer . Compare ( keyword , "Logfile" ) == 0 )
      {
        if ( base . Remove ( keyword ) == true )
        {
          logfile = "" ;
          return true ;
        }
      }
      if ( keyComparer . Compare ( keyword , "Map To Int" ) == 0 )
      {
        if ( base . Remove ( keyword ) == true )
        {
          mapToInt = false ;
          return true ;
        }
      }
      if ( keyComparer . Compare ( keyword , "Map To Long Varchar" ) == 0 )
      {
        if ( base . Remove ( keyword ) == true )
        {
          mapToLongVarchar = "-1" ;
          return true ;
        }
      }
      if ( keyComparer . Compare ( keyword , "Map To WVarchar" ) == 0 )
      {
        if ( base . Remove ( keyword ) == true )
        {
          // Reset to true, as in Clear, unlike the other boolean branches except Proxy Auto
          // Detect.
          mapToWVarchar = true ;
          return true ;
        }
      }
      if ( keyComparer . Compare ( keyword , "Maximum Column Size" ) == 0 )
      {
        if ( base . Remove ( keyword ) == true )
        {
          maximumColumnSize = "16000" ;
          return true ;
        }
      }
      if ( keyComparer . Compare ( keyword , "Max Log File Size" ) == 0 )
      {
        if ( base . Remove ( keyword ) == true )
        {
          maxLogFileSize = "" ;
          return true ;
        }
      }
      if ( keyComparer . Compare ( keyword , "OAuth Access Token URL" ) == 0 )
      {
        if ( base . Remove ( keyword ) == true )
        {
          oauthAccessTokenUrl = "" ;
          return true ;
        }
      }
      if ( keyComparer . Compare ( keyword , "OAuth Authorization URL" ) == 0 )
      {
        if ( base . Remove ( keyword ) == true )
        {
          oauthAuthorizationUrl = "" ;
          return true ;
        }
      }
      if ( keyComparer . Compare ( keyword , "OAuth Client Id" ) == 0 )
      {
        if ( base . Remove ( keyword ) == true )
        {
          oauthClientId = "" ;
          return true ;
        }
      }
      if ( keyComparer . Compare ( keyword , "OAuth Client Secret" ) == 0 )
      {
        if ( base . Remove ( keyword ) == true )
        {
          oauthClientSecret = "" ;
          return true ;
        }
      }
      if ( keyComparer . Compare ( keyword , "OAuth Params" ) == 0 )
      {
        if ( base . Remove ( keyword ) == true )
        {
          oauthParams = "" ;
          return true ;
        }
      }
      if ( keyComparer . Compare ( keyword , "OAuth Request Token URL" ) == 0 )
      {
        if ( base . Remove ( keyword ) == true )
        {
          oauthRequestTokenUrl = "" ;
          return true ;
        }
      }
      if ( keyComparer . Compare ( keyword , "OAuth Version" ) == 0 )
      {
        if ( base . Remove ( keyword ) == true )
        {
          oauthVersion = "" ;
          return true ;
        }
      }
      if ( keyComparer . Compare ( keyword , "OData Version" ) == 0 )
      {
        if ( base . Remove ( keyword ) == true )
        {
          odataVersion = "AUTO" ;
          return true ;
        }
      }
      if ( keyComparer . Compare ( keyword , "Offline" ) == 0 )
      {
        if ( base . Remove ( keyword ) == true )
        {
          offline = false ;
          return true ;
        }
      }
      if ( keyComparer . Compare ( keyword , "Other" ) == 0 )
      {
        if ( base . Remove ( keyword ) == true )
        {
          other = "" ;
          return true ;
        }
      }
      if ( keyComparer . Compare ( keyword , "Password" ) == 0 )
      {
        if ( base . Remove ( keyword ) == true )
        {
          password = "" ;
          return true ;
        }
      }
      if ( keyComparer . Compare ( keyword , "Proxy Auth Scheme" ) == 0 )
      {
        if ( base . Remove ( keyword ) == true )
        {
          proxyAuthScheme = "" ;
          return true ;
        }
      }
      if ( keyComparer . Compare ( keyword , "Proxy Auto Detect" ) == 0 )
      {
        if ( base . Remove ( keyword ) == true )
        {
          proxyAutoDetect = true ;
          return true ;
        }
      }
      if ( keyComparer . Compare ( keyword , "Proxy Password" ) == 0 )
      {
        if ( base . Remove ( keyword ) == true )
        {
          proxyPassword = "" ;
          return true ;
        }
      }
      if ( keyComparer . Compare ( keyword , "Proxy Port" ) == 0 )
      {
        if ( base . Remove ( keyword ) == true )
        {
          proxyPort = "" ;
          return true ;
        }
      }
      if ( keyComparer . Compare ( keyword , "Proxy Server" ) == 0 )
      {
        if ( base . Remove ( keyword ) == true )
        {
          proxyServer = "" ;
          return true ;
        }
      }
      if ( keyComparer . Compare ( keyword , "Proxy SSL Type" ) == 0 )
      {
        if ( base . Remove ( keyword ) == true )
        {
          proxySslType = "" ;
          return true ;
        }
      }
      if ( keyComparer . Compare ( keyword , "Proxy User" ) == 0 )
      {
        if ( base . Remove ( keyword ) == true )
        {
          proxyUser = "" ;
          return true ;
        }
      }
      if ( keyComparer . Compare ( keyword , "Pseudo Columns" ) == 0 )
      {
        if ( base . Remove ( keyword ) == true )
        {
          pseudoColumns = "" ;
          return true ;
        }
      }
      if ( keyComparer . Compare ( keyword , "Query Cache" ) == 0 )
      {
        if ( base . Remove ( keyword ) == true )
        {
          queryCache = "" ;
          return true ;
        }
      }
      if ( keyComparer . Compare ( keyword , "Readonly" ) == 0 )
      {
        if ( base . Remove ( keyword ) == true )
        {
          readOnly = false ;
          return true ;
        }
      }
      if ( keyComparer . Compare ( keyword , "RTK" ) == 0 )
      {
        if ( base . Remove ( keyword ) == true )
        {
          rtk = "" ;
          return true ;
        }
      }
      if ( keyComparer . Compare ( keyword , "SSL Server Cert" ) == 0 )
      {
        if ( base . Remove ( keyword ) == true )
        {
          sslServerCert = "" ;
          return true ;
        }
      }
      if ( keyComparer . Compare ( keyword , "Tables" ) == 0 )
      {
        if ( base . Remove ( keyword ) == true )
        {
          tables = "" ;
          return true ;
        }
      }
      if ( keyComparer . Compare ( keyword , "Timeout" ) == 0 )
      {
        if ( base . Remove ( keyword ) == true )
        {
          // Restores the text "60" rather than clearing the field, so Timeout reads its default
          // after removal.
          timeout = "60" ;
          return true ;
        }
      }
      if ( keyComparer . Compare ( keyword , "Upper Case Identifiers" ) == 0 )
      {
        if ( base . Remove ( keyword ) == true )
        {
          upperCaseIdentifiers = false ;
          return true ;
        }
      }
      if ( keyComparer . Compare ( keyword , "Url" ) == 0 )
      {
        if ( base . Remove ( keyword ) == true )
        {
          url = "" ;
          return true ;
        }
      }
      if ( keyComparer . Compare ( keyword , "Use Etags" ) == 0 )
      {
        if ( base . Remove ( keyword ) == true )
        {
          useEtags = "False" ;
          return true ;
        }
      }
      if ( keyComparer . Compare ( keyword , "Use Id Url" ) == 0 )
      {
        if ( base . Remove ( keyword ) == true )
        {
          useIdUrl = "True" ;
          return true ;
        }
      }
      if ( keyComparer . Compare ( keyword , "User" ) == 0 )
      {
        if ( base . Remove ( keyword ) == true )
        {
          user = "" ;
          return true ;
        }
      }
      if ( keyComparer . Compare ( keyword , "Verbosity" ) == 0 )
      {
        if ( base . Remove ( keyword ) == true )
        {
          verbosity = "1" ;
          return true ;
        }
      }
      // Reached for an unsupported keyword, which is never passed to base.Remove, and for a
      // supported keyword that was not set.
      return false ;
    }
    /// <summary>
    /// Builds but does not throw the exception; each caller throws it, so the stack trace starts at
    /// the indexer.
    /// </summary>
    private Exception KeywordNotSupported ( string keyword ) { return new ArgumentException ( string . Format ( "Keyword not supported: '{0}'" , keyword ) ) ; }
    /// <summary>
    /// Writes through base[keyword] rather than this[keyword], so property setters bypass the
    /// overridden indexer and Q; Convert.ToString turns booleans into "True" or "False".
    /// </summary>
    private void SetValue ( string keyword , object value ) { base [ keyword ] = Convert . ToString ( value ) ; }
    /// <summary>
    /// Additional name/value pairs, null until GetExtraProperties first runs and again after Clear;
    /// Remove does not touch it.
    /// </summary>
    private Dictionary < string , string > extraProperties ;
    /// <summary>
    /// Always returns a non-null dictionary, creating an empty one when needed; callers get the
    /// live instance, so entries they add stay until Clear. Its default comparer is case-sensitive,
    /// unlike the keyword matching in Remove.
    /// </summary>
    internal Dictionary < string , string > GetExtraProperties ()
    {
      if ( extraProperties == null )
      {
        extraProperties = new Dictionary < string , string > () ;
      }
      return extraProperties ;
    }
    /// <summary>
    /// Lowercase names without spaces, built once by GetUndocumentedProperties and never reset, not
    /// even by Clear.
    /// </summary>
    private List < string > undocumentedProperties ;
    /// <summary>
    /// Combines the fixed list from CreateUndocumentedProperties with names read from the
    /// UndocumentedProperties setting and caches the result on first call, so later changes to the
    /// setting are not seen.
    /// </summary>
    private List < string > GetUndocumentedProperties ()
    {
      if ( undocumentedProperties == null )
      {
        undocumentedProperties = CreateUndocumentedProperties () ;
        // A null or empty setting leaves only the fixed names.
        string setting = SettingsProvider . Current . GetValue ( "UndocumentedProperties" ) ;
        if ( string . IsNullOrEmpty ( setting ) == false )
        {
          // Splits the setting on commas through StringUtil.Split; each piece is then normalized
          // to the form the fixed names already have.
          string [ ] parts = StringUtil . Split ( setting , true , "," ) ;
          for ( int index = 0 ;
          index < parts . Length ;
          index ++ )
          {
            string part = parts [ index ] ;
            // Lowercasing and removing every run of whitespace makes entries comparable to the
            // fixed names; for example " Max Log Size " becomes "maxlogsize", which is then added
            // a second time because the List does not check for duplicates. ToLower uses the
            // current culture.
            string normalized = System . Text . RegularExpressions . Regex . Replace ( part . ToLower () , "\\s+" , string . Empty ) ;
            undocumentedProperties . Add ( normalized ) ;
          }
        }
      }
      return undocumentedProperties ;
    }
    /// <summary>
    /// Returns a new list on each call, so the caller can add to it without changing later results;
    /// every entry is already lowercase with no spaces.
    /// </summary>
    private static List < string > CreateUndocumentedProperties () { return new List < string > ( new string [] { "allowreadonlycolumnsinupdate" , "cachecommandtimeout" , "cachetransactionsize" , "clientculture" , "culture" , "defaultcolumnsize" , "enablemultiplesyncs" , "executestoredprocforschema" , "ignoretypes" , "initiateoauth" , "logfile" , "maxlogsize" , "maxprecision" , "oauthrefreshtoken" , "oauthsettingslocation" , "preloaddatalocation" , "replaceinvaliddateswithnull" , "replicateignoredeletederrors" , "replicateinterval" , "replicatestartdate" , "schemacacheduration" , "sslcert" , "supportaccesslinkedmode" , "timeout" , "verbosity" } ) ; }
  }
}
