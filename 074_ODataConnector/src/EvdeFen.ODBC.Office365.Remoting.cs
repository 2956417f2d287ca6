/*
 * Holds the connection settings for an OData source as a DbConnectionStringBuilder. Each setting
 * lives twice: as a typed backing field, and as a string in the base keyword store under its
 * display name. Every property setter writes its field and then mirrors the value through
 * SetBaseValue, so ConnectionString reflects it. Clear and Remove reset fields to the same
 * defaults named in the DefaultValue attributes. Construction clears to defaults first, then
 * applies the given connection string or, when it is empty, the result of a(). Keys exposes a
 * fixed list of display names, and two lazily built lists serve other code: a metadata dictionary
 * and a list of normalized property names.
 */
namespace ODataConnector {
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Text.RegularExpressions;
using System.Drawing.Design;
[TypeConverter(typeof(SortedPropertiesConverter)),
DefaultProperty("Url")]
internal partial class ODataConnectionStringBuilder : System.Data.Common.DbConnectionStringBuilder {
/// <summary>
/// Backing fields, one per public setting below. Each holds the typed value while the base store
/// holds its string form. Their starting values come from Clear, which the constructor calls, not
/// from field initializers.
/// </summary>
private string authScheme;
private bool autoCache;
private string cacheConnection;
private string cacheLocation;
private bool cacheMetadata;
private string cacheProvider;
private bool continueOnError;
private string customHeaders;
private string customUrlParams;
private string dataFormat;
private string firewallPassword;
private string firewallPort;
private string firewallServer;
private string firewallType;
private string firewallUser;
private bool includeDualTable;
private string kerberosSpn;
private string limitKeySize;
private string location;
private string logfile;
private bool mapToInt;
private string mapToLongVarchar;
private bool mapToWVarchar;
private string maximumColumnSize;
private string maxLogFileSize;
private string oauthAccessTokenUrl;
private string oauthAuthorizationUrl;
private string oauthCallbackUrl;
private string oauthClientId;
private string oauthClientSecret;
private string oauthParams;
private string oauthVersion;
private string odataVersion;
private bool offline;
private string other;
private string proxyAuthScheme;
private bool proxyAutoDetect;
private string proxyPassword;
private string proxyPort;
private string proxyServer;
private string proxySslType;
private string proxyUser;
private string pseudoColumns;
private string queryCache;
private bool isReadonly;
private string rtk;
private string sslServerCert;
private string tables;
private string timeout;
private bool upperCaseIdentifiers;
private string url;
private string useEtags;
private string useIdUrl;
private string verbosity;
/// <summary>
/// Created on the first GetMetadataCache call and set to null by Clear, so clearing the builder
/// discards any cached entries. Remove leaves it untouched.
/// </summary>
private Dictionary<string,string> metadataCache;
/// <summary>
/// Filled once by GetUndocumentedProperties. Clear does not reset it, so the list built for this
/// builder survives Clear and later connection strings.
/// </summary>
private List<string> undocumentedProperties;
/// <summary>
/// Null means the list has not been built yet. Keys builds it on first read and returns the same
/// instance afterwards.
/// </summary>
private ReadOnlyCollection<string> keyNames = null;
/// <summary>
/// Used by Remove, so keyword matching there ignores case with ordinal rules. For example, "auth
/// scheme" and "AUTH SCHEME" both match "Auth Scheme".
/// </summary>
private StringComparer keyComparer = StringComparer.OrdinalIgnoreCase;
/// <summary>
/// An empty string takes ApplyConnectionString's empty branch, so a new default builder starts from
/// the result of a() rather than from nothing.
/// </summary>
public ODataConnectionStringBuilder() :
this("") {
}
/// <summary>
/// Clear runs first so every backing field holds its default before any keyword is applied.
/// Keywords absent from the string keep those defaults.
/// </summary>
public ODataConnectionStringBuilder(string connectionString) {
this.Clear();
this.ApplyConnectionString(connectionString);
}
/// <summary>
/// Assigning ConnectionString goes through the DbConnectionStringBuilder setter, which parses the
/// string into keyword/value pairs and assigns each through this class's indexer. Each accepted
/// keyword therefore reaches V.
/// </summary>
public void ApplyConnectionString(string connectionString) {
// Null and empty are treated alike: both apply the result of a() instead of an empty connection
// string.
if (String.IsNullOrEmpty(connectionString)) {
this.ConnectionString = this.a();
}
else {
// Non-empty input is applied as given. If V returns false for one of its keywords, the indexer
// throws ArgumentException during this assignment.
this.ConnectionString = connectionString;
}
}
/// <summary>
/// The DisplayName text doubles as the keyword written to the base store and listed by Keys.
/// Renaming it means changing the setter's SetBaseValue call, Keys and Remove together, or the
/// typed field and the connection string drift apart.
/// </summary>
[DisplayName("Auth Scheme"),
DefaultValue("NONE"),
Category("Authentication"),
Description("The scheme used for authentication. Accepted entries are NTLM, BASIC, DIGEST, NONE, NEGOTIATE, SHAREPOINTONLINE, or KERBEROSDELEGATION."),
RefreshProperties(RefreshProperties.All),
TypeConverter(typeof(DelimitedValuesConverter)),
ValueList("NONE,NTLM,BASIC,DIGEST,NEGOTIATE,SHAREPOINTONLINE,KERBEROSDELEGATION"),
PropertyMarker]
public string AuthScheme {
get {
return this.authScheme;
}
// Field first, then the base store, so both the typed getter and ConnectionString see the new
// value. A null value leaves the field null, but SetBaseValue stores an empty string for it.
set {
this.authScheme = value;
this.SetBaseValue("Auth Scheme", value);
}
}
[DisplayName("Auto Cache"),
DefaultValue(false),
Category("Caching"),
Description("The AutoCache property controls automatic caching of data."),
RefreshProperties(RefreshProperties.All)]
public bool AutoCache {
get {
return this.autoCache;
}
// For a bool, SetBaseValue stores the text "True" or "False". Setting AutoCache to true therefore
// puts Auto Cache=True into ConnectionString.
set {
this.autoCache = value;
this.SetBaseValue("Auto Cache", value);
}
}
[DisplayName("Cache Connection"),
DefaultValue(""),
Category("Caching"),
Description("The connection string for the cache database."),
RefreshProperties(RefreshProperties.All)]
public string CacheConnection {
get {
return this.cacheConnection;
}
set {
this.cacheConnection = value;
this.SetBaseValue("Cache Connection", value);
}
}
[DisplayName("Cache Location"),
DefaultValue(""),
Category("Caching"),
Description("Specifies the path to the cache when caching to a file."),
RefreshProperties(RefreshProperties.All)]
public string CacheLocation {
get {
return this.cacheLocation;
}
set {
this.cacheLocation = value;
this.SetBaseValue("Cache Location", value);
}
}
[DisplayName("Cache Metadata"),
DefaultValue(false),
Category("Caching"),
Description("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set."),
RefreshProperties(RefreshProperties.All)]
public bool CacheMetadata {
get {
return this.cacheMetadata;
}
set {
this.cacheMetadata = value;
this.SetBaseValue("Cache Metadata", value);
}
}
[DisplayName("Cache Provider"),
DefaultValue(""),
Category("Caching"),
Description("The name of the provider to be used to cache data."),
RefreshProperties(RefreshProperties.All)]
public string CacheProvider {
get {
return this.cacheProvider;
}
set {
this.cacheProvider = value;
this.SetBaseValue("Cache Provider", value);
}
}
[DisplayName("Continue On Error"),
DefaultValue(false),
Category("Misc"),
Description("Whether or not to continue after encountering an error on a batch request."),
RefreshProperties(RefreshProperties.All)]
public bool ContinueOnError {
get {
return this.continueOnError;
}
set {
this.continueOnError = value;
this.SetBaseValue("Continue On Error", value);
}
}
[DisplayName("Custom Headers"),
DefaultValue(""),
Category("Misc"),
Description("Other headers as determined by the user (optional)."),
RefreshProperties(RefreshProperties.All)]
public string CustomHeaders {
get {
return this.customHeaders;
}
set {
this.customHeaders = value;
this.SetBaseValue("Custom Headers", value);
}
}
[DisplayName("Custom Url Params"),
DefaultValue(""),
Category("Misc"),
Description("The custom query string to be included in the request."),
RefreshProperties(RefreshProperties.All)]
public string CustomUrlParams {
get {
return this.customUrlParams;
}
set {
this.customUrlParams = value;
this.SetBaseValue("Custom Url Params", value);
}
}
[DisplayName("Data Format"),
DefaultValue(""),
ValueList("ATOM,JSON"),
Category("Misc"),
Description("The data format to retrieve data in. Select either ATOM or JSON."),
RefreshProperties(RefreshProperties.All),
TypeConverter(typeof(DelimitedValuesConverter))]
public string DataFormat {
get {
return this.dataFormat;
}
set {
this.dataFormat = value;
this.SetBaseValue("Data Format", value);
}
}
/// <summary>
/// PasswordPropertyText(true) makes property grids mask this value; it is still stored as plain
/// text in the field and in ConnectionString.
/// </summary>
[DisplayName("Firewall Password"),
DefaultValue(""),
Category("Firewall"),
Description("A password, if authentication is required to connect through a firewall."),
PasswordPropertyText(true),
RefreshProperties(RefreshProperties.All)]
public string FirewallPassword {
get {
return this.firewallPassword;
}
set {
// The argument is already a string, so Convert.ToString returns it unchanged and the field holds
// exactly what was passed, null included.
this.firewallPassword = Convert.ToString(value);
this.SetBaseValue("Firewall Password", value);
}
}
[DisplayName("Firewall Port"),
DefaultValue(""),
Category("Firewall"),
Description("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details."),
RefreshProperties(RefreshProperties.All)]
public string FirewallPort {
get {
return this.firewallPort;
}
set {
this.firewallPort = value;
this.SetBaseValue("Firewall Port", value);
}
}
[DisplayName("Firewall Server"),
DefaultValue(""),
Category("Firewall"),
Description("Specify a firewall name or IP address to authenticate requested connections, if necessary."),
RefreshProperties(RefreshProperties.All)]
public string FirewallServer {
get {
return this.firewallServer;
}
set {
this.firewallServer = value;
this.SetBaseValue("Firewall Server", value);
}
}
[DisplayName("Firewall Type"),
DefaultValue("NONE"),
ValueList("NONE,TUNNEL,SOCKS4,SOCKS5"),
Category("Firewall"),
Description("The type of firewall to connect through."),
RefreshProperties(RefreshProperties.All),
TypeConverter(typeof(DelimitedValuesConverter))]
public string FirewallType {
get {
return this.firewallType;
}
set {
this.firewallType = value;
this.SetBaseValue("Firewall Type", value);
}
}
[DisplayName("Firewall User"),
DefaultValue(""),
Category("Firewall"),
Description("The user name to authenticate with the firewall."),
RefreshProperties(RefreshProperties.All)]
public string FirewallUser {
get {
return this.firewallUser;
}
set {
this.firewallUser = value;
this.SetBaseValue("Firewall User", value);
}
}
[DisplayName("Include Dual Table"),
DefaultValue(false),
Category(""),
Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database."),
RefreshProperties(RefreshProperties.All)]
public bool IncludeDualTable {
get {
return this.includeDualTable;
}
set {
this.includeDualTable = value;
this.SetBaseValue("Include Dual Table", value);
}
}
[DisplayName("Kerberos SPN"),
DefaultValue(""),
Category("Misc"),
Description("The service principal name for the Kerberos domain controller."),
RefreshProperties(RefreshProperties.All)]
public string KerberosSpn {
get {
return this.kerberosSpn;
}
set {
this.kerberosSpn = value;
this.SetBaseValue("Kerberos SPN", value);
}
}
/// <summary>
/// Numeric settings such as this one are kept as strings. Nothing here checks that "255" or any
/// replacement parses as a number.
/// </summary>
[DisplayName("Limit Key Size"),
DefaultValue("255"),
Category(""),
Description("The maximum length of a primary key column."),
RefreshProperties(RefreshProperties.All)]
public string LimitKeySize {
get {
return this.limitKeySize;
}
set {
this.limitKeySize = value;
this.SetBaseValue("Limit Key Size", value);
}
}
/// <summary>
/// The Editor attribute makes designers open FolderNameEditor for this value instead of a plain
/// text box.
/// </summary>
[DisplayName("Location"),
DefaultValue(""),
Editor(typeof(FolderNameEditor), typeof(UITypeEditor)),
Category("Schema"),
Description("A path to the directory that contains the schema files defining tables, views, and stored procedures."),
RefreshProperties(RefreshProperties.All)]
public string Location {
get {
return this.location;
}
set {
this.location = value;
this.SetBaseValue("Location", value);
}
}
[DisplayName("Logfile"),
DefaultValue(""),
Editor(typeof(FileNameEditor), typeof(UITypeEditor)),
Category("Logging"),
Description("A path to the log file."),
RefreshProperties(RefreshProperties.All)]
public string Logfile {
get {
return this.logfile;
}
set {
this.logfile = value;
this.SetBaseValue("Logfile", value);
}
}
[DisplayName("Map To Int"),
DefaultValue(false),
Category(""),
Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default."),
RefreshProperties(RefreshProperties.All)]
public bool MapToInt {
get {
return this.mapToInt;
}
set {
this.mapToInt = value;
this.SetBaseValue("Map To Int", value);
}
}
[DisplayName("Map To Long Varchar"),
DefaultValue("-1"),
Category(""),
Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR."),
RefreshProperties(RefreshProperties.All)]
public string MapToLongVarchar {
get {
return this.mapToLongVarchar;
}
set {
this.mapToLongVarchar = value;
this.SetBaseValue("Map To Long Varchar", value);
}
}
/// <summary>
/// One of only two bool settings whose default is true, the other being ProxyAutoDetect. Clear and
/// Remove reset it to true, not false.
/// </summary>
[DisplayName("Map To WVarchar"),
DefaultValue(true),
Category(""),
Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default."),
RefreshProperties(RefreshProperties.All)]
public bool MapToWVarchar {
get {
return this.mapToWVarchar;
}
set {
this.mapToWVarchar = value;
this.SetBaseValue("Map To WVarchar", value);
}
}
[DisplayName("Maximum Column Size"),
DefaultValue("16000"),
Category(""),
Description("The maximum column size."),
RefreshProperties(RefreshProperties.All)]
public string MaximumColumnSize {
get {
return this.maximumColumnSize;
}
set {
this.maximumColumnSize = value;
this.SetBaseValue("Maximum Column Size", value);
}
}
[DisplayName("Max Log File Size"),
DefaultValue(""),
Category("Logging"),
Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end."),
RefreshProperties(RefreshProperties.All)]
public string MaxLogFileSize {
get {
return this.maxLogFileSize;
}
set {
this.maxLogFileSize = value;
this.SetBaseValue("Max Log File Size", value);
}
}
[DisplayName("OAuth Access Token URL"),
DefaultValue(""),
Category("OAuth"),
Description("The Microsoft Azure AD Access Token endpoint."),
RefreshProperties(RefreshProperties.All)]
public string OAuthAccessTokenUrl {
get {
return this.oauthAccessTokenUrl;
}
set {
this.oauthAccessTokenUrl = value;
this.SetBaseValue("OAuth Access Token URL", value);
}
}
[DisplayName("OAuth Authorization URL"),
DefaultValue(""),
Category("OAuth"),
Description("The Azure AD Authorization endpoint, where you log into Office 365 to grant permissions to the provider."),
RefreshProperties(RefreshProperties.All)]
public string OAuthAuthorizationUrl {
get {
return this.oauthAuthorizationUrl;
}
set {
this.oauthAuthorizationUrl = value;
this.SetBaseValue("OAuth Authorization URL", value);
}
}
[DisplayName("OAuth Callback URL"),
DefaultValue(""),
Category("OAuth"),
Description("The OAuth callback URL to return to when authenticating."),
RefreshProperties(RefreshProperties.All),
PropertyMarker]
public string OAuthCallbackUrl {
get {
return this.oauthCallbackUrl;
}
set {
this.oauthCallbackUrl = value;
this.SetBaseValue("OAuth Callback URL", value);
}
}
[DisplayName("OAuth Client Id"),
DefaultValue(""),
Category("OAuth"),
Description("The client Id assigned when you register your application with an OAuth authorization server."),
RefreshProperties(RefreshProperties.All)]
public string OAuthClientId {
get {
return this.oauthClientId;
}
set {
this.oauthClientId = value;
this.SetBaseValue("OAuth Client Id", value);
}
}
[DisplayName("OAuth Client Secret"),
DefaultValue(""),
Category("OAuth"),
Description("The client secret assigned when you register your application with an OAuth authorization server."),
RefreshProperties(RefreshProperties.All)]
public string OAuthClientSecret {
get {
return this.oauthClientSecret;
}
set {
this.oauthClientSecret = value;
this.SetBaseValue("OAuth Client Secret", value);
}
}
[DisplayName("OAuth Params"),
DefaultValue(""),
Category("OAuth"),
Description("A comma-separated list of other parameters to submit in the request for the OAuth access token in the format paramname=value."),
RefreshProperties(RefreshProperties.All)]
public string OAuthParams {
get {
return this.oauthParams;
}
set {
this.oauthParams = value;
this.SetBaseValue("OAuth Params", value);
}
}
[DisplayName("OAuth Version"),
DefaultValue("2.0"),
ValueList("1.0,2.0"),
Category("OAuth"),
Description("The version of OAuth being used. Azure AD uses OAuth 2.0. Set this to 2.0."),
RefreshProperties(RefreshProperties.All),
TypeConverter(typeof(DelimitedValuesConverter))]
public string OAuthVersion {
get {
return this.oauthVersion;
}
set {
this.oauthVersion = value;
this.SetBaseValue("OAuth Version", value);
}
}
/// <summary>
/// Defaults to the text "AUTO" rather than a version number. Clear and Remove restore that same
/// text.
/// </summary>
[DisplayName("OData Version"),
DefaultValue("AUTO"),
ValueList(""),
Category("Misc"),
Description("The version of OData to use. By default the provider will attempt to autodetect the version."),
RefreshProperties(RefreshProperties.All),
TypeConverter(typeof(DelimitedValuesConverter))]
public string ODataVersion {
get {
return this.odataVersion;
}
set {
this.odataVersion = value;
this.SetBaseValue("OData Version", value);
}
}
[DisplayName("Offline"),
DefaultValue(false),
Category("Caching"),
Description("Use offline mode to get the data from the cache instead of the live source."),
RefreshProperties(RefreshProperties.All)]
public bool Offline {
get {
return this.offline;
}
set {
this.offline = value;
this.SetBaseValue("Offline", value);
}
}
[DisplayName("Other"),
DefaultValue(""),
Category(""),
Description("The other parameters necessary to connect to a data source, such as username and password, when applicable."),
RefreshProperties(RefreshProperties.All)]
public string Other {
get {
return this.other;
}
set {
this.other = value;
this.SetBaseValue("Other", value);
}
}
[DisplayName("Proxy Auth Scheme"),
DefaultValue(""),
ValueList("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY"),
Category("Proxy"),
Description("The proxy server authorization scheme (default: BASIC)."),
RefreshProperties(RefreshProperties.All),
TypeConverter(typeof(DelimitedValuesConverter))]
public string ProxyAuthScheme {
get {
return this.proxyAuthScheme;
}
set {
this.proxyAuthScheme = value;
this.SetBaseValue("Proxy Auth Scheme", value);
}
}
[DisplayName("Proxy Auto Detect"),
DefaultValue(true),
Category("Proxy"),
Description("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings."),
RefreshProperties(RefreshProperties.All)]
public bool ProxyAutoDetect {
get {
return this.proxyAutoDetect;
}
// Clear sets this back to true, but because Clear also empties the base store, the true default
// does not appear in ConnectionString until this setter runs.
set {
this.proxyAutoDetect = value;
this.SetBaseValue("Proxy Auto Detect", value);
}
}
[DisplayName("Proxy Password"),
DefaultValue(""),
Category("Proxy"),
Description("A password, if authenticating with a proxy server."),
PasswordPropertyText(true),
RefreshProperties(RefreshProperties.All)]
public string ProxyPassword {
get {
return this.proxyPassword;
}
set {
this.proxyPassword = Convert.ToString(value);
this.SetBaseValue("Proxy Password", value);
}
}
[DisplayName("Proxy Port"),
DefaultValue(""),
Category("Proxy"),
Description("The TCP port for the proxy ProxyServer (default: 80)."),
RefreshProperties(RefreshProperties.All)]
public string ProxyPort {
get {
return this.proxyPort;
}
set {
this.proxyPort = value;
this.SetBaseValue("Proxy Port", value);
}
}
[DisplayName("Proxy Server"),
DefaultValue(""),
Category("Proxy"),
Description("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server."),
RefreshProperties(RefreshProperties.All)]
public string ProxyServer {
get {
return this.proxyServer;
}
set {
this.proxyServer = value;
this.SetBaseValue("Proxy Server", value);
}
}
[DisplayName("Proxy SSL Type"),
DefaultValue(""),
ValueList("AUTO,ALWAYS,NEVER,TUNNEL"),
Category("Proxy"),
Description("The SSL type to use when connecting to the proxy server (default: AUTO)."),
RefreshProperties(RefreshProperties.All),
TypeConverter(typeof(DelimitedValuesConverter))]
public string ProxySslType {
get {
return this.proxySslType;
}
set {
this.proxySslType = value;
this.SetBaseValue("Proxy SSL Type", value);
}
}
[DisplayName("Proxy User"),
DefaultValue(""),
Category("Proxy"),
Description("A user name, if authentication is to be used for the proxy."),
RefreshProperties(RefreshProperties.All)]
public string ProxyUser {
get {
return this.proxyUser;
}
set {
this.proxyUser = value;
this.SetBaseValue("Proxy User", value);
}
}
[DisplayName("Pseudo Columns"),
DefaultValue(""),
Category(""),
Description("Indicates whether or not to include pseudo columns as columns to the table."),
RefreshProperties(RefreshProperties.All)]
public string PseudoColumns {
get {
return this.pseudoColumns;
}
set {
this.pseudoColumns = value;
this.SetBaseValue("Pseudo Columns", value);
}
}
[DisplayName("Query Cache"),
DefaultValue(""),
Category("Caching"),
Description("The time duration, in seconds, for which the in-memory cached data is reused."),
RefreshProperties(RefreshProperties.All)]
public string QueryCache {
get {
return this.queryCache;
}
set {
this.queryCache = value;
this.SetBaseValue("Query Cache", value);
}
}
[DisplayName("Readonly"),
DefaultValue(false),
Category(""),
Description("You can use this property to enforce read-only access to Office 365 from the provider."),
RefreshProperties(RefreshProperties.All)]
public bool Readonly {
get {
return this.isReadonly;
}
set {
this.isReadonly = value;
this.SetBaseValue("Readonly", value);
}
}
[DisplayName("RTK"),
DefaultValue(""),
Category(""),
Description("The runtime key used for licensing."),
RefreshProperties(RefreshProperties.All)]
public string Rtk {
get {
return this.rtk;
}
set {
this.rtk = value;
this.SetBaseValue("RTK", value);
}
}
/// <summary>
/// MultilineStringEditor lets a designer enter multi-line text, which a certificate value may need.
/// </summary>
[DisplayName("SSL Server Cert"),
DefaultValue(""),
Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(UITypeEditor)),
Category(""),
Description("The certificate to be accepted from the server when connecting using TLS/SSL."),
RefreshProperties(RefreshProperties.All)]
public string SslServerCert {
get {
return this.sslServerCert;
}
set {
this.sslServerCert = value;
this.SetBaseValue("SSL Server Cert", value);
}
}
[DisplayName("Tables"),
DefaultValue(""),
Category("Schema"),
Description("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC."),
RefreshProperties(RefreshProperties.All)]
public string Tables {
get {
return this.tables;
}
set {
this.tables = value;
this.SetBaseValue("Tables", value);
}
}
[DisplayName("Timeout"),
DefaultValue("60"),
Category(""),
Description("The value in seconds until the timeout error is thrown, canceling the operation."),
RefreshProperties(RefreshProperties.All)]
public string Timeout {
get {
return this.timeout;
}
set {
this.timeout = value;
this.SetBaseValue("Timeout", value);
}
}
[DisplayName("Upper Case Identifiers"),
DefaultValue(false),
Category(""),
Description("Report all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway."),
RefreshProperties(RefreshProperties.All)]
public bool UpperCaseIdentifiers {
get {
return this.upperCaseIdentifiers;
}
set {
this.upperCaseIdentifiers = value;
this.SetBaseValue("Upper Case Identifiers", value);
}
}
/// <summary>
/// The class's DefaultProperty attribute names this property, so a property grid selects it first.
/// </summary>
[DisplayName("Url"),
DefaultValue(""),
Category("Authentication"),
Description("The Microsoft Graph API endpoint."),
RefreshProperties(RefreshProperties.All),
PropertyMarker]
public string Url {
get {
return this.url;
}
set {
this.url = value;
this.SetBaseValue("Url", value);
}
}
/// <summary>
/// UseEtags and UseIdUrl read as booleans but are string properties defaulting to "True". That is
/// the same text SetBaseValue writes for a bool true.
/// </summary>
[DisplayName("Use Etags"),
DefaultValue("True"),
Category(""),
Description("Whether or  not the OData source uses Etags."),
RefreshProperties(RefreshProperties.All)]
public string UseEtags {
get {
return this.useEtags;
}
set {
this.useEtags = value;
this.SetBaseValue("Use Etags", value);
}
}
[DisplayName("Use Id Url"),
DefaultValue("True"),
Category(""),
Description("Boolean determining if the Id column representing the direct URL to a given entity will be displayed."),
RefreshProperties(RefreshProperties.All)]
public string UseIdUrl {
get {
return this.useIdUrl;
}
set {
this.useIdUrl = value;
this.SetBaseValue("Use Id Url", value);
}
}
[DisplayName("Verbosity"),
DefaultValue("1"),
Category("Logging"),
Description("The verbosity level that determines the amount of detail included in the log file."),
RefreshProperties(RefreshProperties.All)]
public string Verbosity {
get {
return this.verbosity;
}
set {
this.verbosity = value;
this.SetBaseValue("Verbosity", value);
}
}
/// <summary>
/// Both directions reject unsupported keywords with the ArgumentException from
/// CreateKeywordNotSupportedException. Unlike Remove, the indexer never fails silently.
/// </summary>
public override object this[string keyword] {
get {
object result = null;
// When TryGetValue returns false, the caller gets the exception rather than a null result.
if (!this.TryGetValue(keyword, out result)) {
throw this.CreateKeywordNotSupportedException(keyword);
}
return result;
}
set {
// A false result from V turns the assignment into an exception instead of ignoring the keyword.
if (!this.V(keyword, value)) {
throw this.CreateKeywordNotSupportedException(keyword);
}
}
}
/// <summary>
/// base.Clear empties the keyword store first. The fields are then reset directly, without
/// SetBaseValue, so ConnectionString is empty afterwards even though getters report defaults such
/// as Timeout "60". These values must stay equal to the DefaultValue attributes and to the resets
/// in Remove.
/// </summary>
public override void Clear() {
base.Clear();
this.authScheme = "NONE";
this.autoCache = false;
this.cacheConnection = "";
this.cacheLocation = "";
this.cacheMetadata = false;
this.cacheProvider = "";
this.continueOnError = false;
this.customHeaders = "";
this.customUrlParams = "";
this.dataFormat = "";
this.firewallPassword = "";
this.firewallPort = "";
this.firewallServer = "";
this.firewallType = "NONE";
this.firewallUser = "";
this.includeDualTable = false;
this.kerberosSpn = "";
this.limitKeySize = "255";
this.location = "";
this.logfile = "";
this.mapToInt = false;
this.mapToLongVarchar = "-1";
this.mapToWVarchar = true;
this.maximumColumnSize = "16000";
this.maxLogFileSize = "";
this.oauthAccessTokenUrl = "";
this.oauthAuthorizationUrl = "";
this.oauthCallbackUrl = "";
this.oauthClientId = "";
this.oauthClientSecret = "";
this.oauthParams = "";
this.oauthVersion = "2.0";
this.odataVersion = "AUTO";
this.offline = false;
this.other = "";
this.proxyAuthScheme = "";
this.proxyAutoDetect = true;
this.proxyPassword = "";
this.proxyPort = "";
this.proxyServer = "";
this.proxySslType = "";
this.proxyUser = "";
this.pseudoColumns = "";
this.queryCache = "";
this.isReadonly = false;
this.rtk = "";
this.sslServerCert = "";
this.tables = "";
this.timeout = "60";
this.upperCaseIdentifiers = false;
this.url = "";
this.useEtags = "True";
this.useIdUrl = "True";
this.verbosity = "1";
// Dropping the dictionary means the next GetMetadataCache call hands out a fresh, empty one.
this.metadataCache = null;
}
/// <summary>
/// Returns all 54 display names in a fixed order, whether or not each has an entry in the base
/// store. The list is built on first access and reused.
/// </summary>
public override ICollection Keys {
get {
if (this.keyNames == null) {
List<string> names = new List<string>();
names.Add("Auth Scheme");
names.Add("Auto Cache");
names.Add("Cache Connection");
names.Add("Cache Location");
names.Add("Cache Metadata");
names.Add("Cache Provider");
names.Add("Continue On Error");
names.Add("Custom Headers");
names.Add("Custom Url Params");
names.Add("Data Format");
names.Add("Firewall Password");
names.Add("Firewall Port");
names.Add("Firewall Server");
names.Add("Firewall Type");
names.Add("Firewall User");
names.Add("Include Dual Table");
names.Add("Kerberos SPN");
names.Add("Limit Key Size");
names.Add("Location");
names.Add("Logfile");
names.Add("Map To Int");
names.Add("Map To Long Varchar");
names.Add("Map To WVarchar");
names.Add("Maximum Column Size");
names.Add("Max Log File Size");
names.Add("OAuth Access Token URL");
names.Add("OAuth Authorization URL");
names.Add("OAuth Callback URL");
names.Add("OAuth Client Id");
names.Add("OAuth Client Secret");
names.Add("OAuth Params");
names.Add("OAuth Version");
names.Add("OData Version");
names.Add("Offline");
names.Add("Other");
names.Add("Proxy Auth Scheme");
names.Add("Proxy Auto Detect");
names.Add("Proxy Password");
names.Add("Proxy Port");
names.Add("Proxy Server");
names.Add("Proxy SSL Type");
names.Add("Proxy User");
names.Add("Pseudo Columns");
names.Add("Query Cache");
names.Add("Readonly");
names.Add("RTK");
names.Add("SSL Server Cert");
names.Add("Tables");
names.Add("Timeout");
names.Add("Upper Case Identifiers");
names.Add("Url");
names.Add("Use Etags");
names.Add("Use Id Url");
names.Add("Verbosity");
// The names are copied into an array and wrapped read-only, so callers cannot change the cached
// list.
this.keyNames = new ReadOnlyCollection<string>(names.ToArray());
}
return this.keyNames;
}
}
/// <summary>
/// Each branch first compares the keyword case-insensitively, then asks the base store to drop it.
/// Only when both succeed is the field reset to its default and true returned. Unknown keywords do
/// not throw here.
/// </summary>
public override bool Remove(string keyword) {
// For "auth scheme" after AuthScheme was set, the comparison matches, base.Remove succeeds, the
// field returns to "NONE" and the method returns true.
if (this.keyComparer.Compare(keyword, "Auth Scheme") == 0 && base.Remove(keyword)) {
this.authScheme = "NONE";
return true;
}
if (this.keyComparer.Compare(keyword, "Auto Cache") == 0 && base.Remove(keyword)) {
this.autoCache = false;
return true;
}
if (this.keyComparer.Compare(keyword, "Cache Connection") == 0 && base.Remove(keyword)) {
this.cacheConnection = "";
return true;
}
if (this.keyComparer.Compare(keyword, "Cache Location") == 0 && base.Remove(keyword)) {
this.cacheLocation = "";
return true;
}
if (this.keyComparer.Compare(keyword, "Cache Metadata") == 0 && base.Remove(keyword)) {
this.cacheMetadata = false;
return true;
}
if (this.keyComparer.Compare(keyword, "Cache Provider") == 0 && base.Remove(keyword)) {
this.cacheProvider = "";
return true;
}
if (this.keyComparer.Compare(keyword, "Continue On Error") == 0 && base.Remove(keyword)) {
this.continueOnError = false;
return true;
}
if (this.keyComparer.Compare(keyword, "Custom Headers") == 0 && base.Remove(keyword)) {
this.customHeaders = "";
return true;
}
if (this.keyComparer.Compare(keyword, "Custom Url Params") == 0 && base.Remove(keyword)) {
this.customUrlParams = "";
return true;
}
if (this.keyComparer.Compare(keyword, "Data Format") == 0 && base.Remove(keyword)) {
this.dataFormat = "";
return true;
}
if (this.keyComparer.Compare(keyword, "Firewall Password") == 0 && base.Remove(keyword)) {
this.firewallPassword = "";
return true;
}
if (this.keyComparer.Compare(keyword, "Firewall Port") == 0 && base.Remove(keyword)) {
this.firewallPort = "";
return true;
}
if (this.keyComparer.Compare(keyword, "Firewall Server") == 0 && base.Remove(keyword)) {
this.firewallServer = "";
return true;
}
if (this.keyComparer.Compare(keyword, "Firewall Type") == 0 && base.Remove(keyword)) {
this.firewallType = "NONE";
return true;
}
if (this.keyComparer.Compare(keyword, "Firewall User") == 0 && base.Remove(keyword)) {
this.firewallUser = "";
return true;
}
if (this.keyComparer.Compare(keyword, "Include Dual Table") == 0 && base.Remove(keyword)) {
this.includeDualTable = false;
return true;
}
if (this.keyComparer.Compare(keyword, "Kerberos SPN") == 0 && base.Remove(keyword)) {
this.kerberosSpn = "";
return true;
}
if (this.keyComparer.Compare(keyword, "Limit Key Size") == 0 && base.Remove(keyword)) {
this.limitKeySize = "255";
return true;
}
if (this.keyComparer.Compare(keyword, "Location") == 0 && base.Remove(keyword)) {
this.location = "";
return true;
}
if (this.keyComparer.Compare(keyword, "Logfile") == 0 && base.Remove(keyword)) {
this.logfile = "";
return true;
}
if (this.keyComparer.Compare(keyword, "Map To Int") == 0 && base.Remove(keyword)) {
this.mapToInt = false;
return true;
}
if (this.keyComparer.Compare(keyword, "Map To Long Varchar") == 0 && base.Remove(keyword)) {
this.mapToLongVarchar = "-1";
return true;
}
if (this.keyComparer.Compare(keyword, "Map To WVarchar") == 0 && base.Remove(keyword)) {
this.mapToWVarchar = true;
return true;
}
if (this.keyComparer.Compare(keyword, "Maximum Column Size") == 0 && base.Remove(keyword)) {
this.maximumColumnSize = "16000";
return true;
}
if (this.keyComparer.Compare(keyword, "Max Log File Size") == 0 && base.Remove(keyword)) {
this.maxLogFileSize = "";
return true;
}
if (this.keyComparer.Compare(keyword, "OAuth Access Token URL") == 0 && base.Remove(keyword)) {
this.oauthAccessTokenUrl = "";
return true;
}
if (this.keyComparer.Compare(keyword, "OAuth Authorization URL") == 0 && base.Remove(keyword)) {
this.oauthAuthorizationUrl = "";
return true;
}
if (this.keyComparer.Compare(keyword, "OAuth Callback URL") == 0 && base.Remove(keyword)) {
this.oauthCallbackUrl = "";
return true;
}
if (this.keyComparer.Compare(keyword, "OAuth Client Id") == 0 && base.Remove(keyword)) {
this.oauthClientId = "";
return true;
}
if (this.keyComparer.Compare(keyword, "OAuth Client Secret") == 0 && base.Remove(keyword)) {
this.oauthClientSecret = "";
return true;
}
if (this.keyComparer.Compare(keyword, "OAuth Params") == 0 && base.Remove(keyword)) {
this.oauthParams = "";
return true;
}
if (this.keyComparer.Compare(keyword, "OAuth Version") == 0 && base.Remove(keyword)) {
this.oauthVersion = "2.0";
return true;
}
if (this.keyComparer.Compare(keyword, "OData Version") == 0 && base.Remove(keyword)) {
this.odataVersion = "AUTO";
return true;
}
if (this.keyComparer.Compare(keyword, "Offline") == 0 && base.Remove(keyword)) {
this.offline = false;
return true;
}
if (this.keyComparer.Compare(keyword, "Other") == 0 && base.Remove(keyword)) {
this.other = "";
return true;
}
if (this.keyComparer.Compare(keyword, "Proxy Auth Scheme") == 0 && base.Remove(keyword)) {
this.proxyAuthScheme = "";
return true;
}
if (this.keyComparer.Compare(keyword, "Proxy Auto Detect") == 0 && base.Remove(keyword)) {
this.proxyAutoDetect = true;
return true;
}
if (this.keyComparer.Compare(keyword, "Proxy Password") == 0 && base.Remove(keyword)) {
this.proxyPassword = "";
return true;
}
if (this.keyComparer.Compare(keyword, "Proxy Port") == 0 && base.Remove(keyword)) {
this.proxyPort = "";
return true;
}
if (this.keyComparer.Compare(keyword, "Proxy Server") == 0 && base.Remove(keyword)) {
this.proxyServer = "";
return true;
}
if (this.keyComparer.Compare(keyword, "Proxy SSL Type") == 0 && base.Remove(keyword)) {
this.proxySslType = "";
return true;
}
if (this.keyComparer.Compare(keyword, "Proxy User") == 0 && base.Remove(keyword)) {
this.proxyUser = "";
return true;
}
if (this.keyComparer.Compare(keyword, "Pseudo Columns") == 0 && base.Remove(keyword)) {
this.pseudoColumns = "";
return true;
}
if (this.keyComparer.Compare(keyword, "Query Cache") == 0 && base.Remove(keyword)) {
this.queryCache = "";
return true;
}
if (this.keyComparer.Compare(keyword, "Readonly") == 0 && base.Remove(keyword)) {
this.isReadonly = false;
return true;
}
if (this.keyComparer.Compare(keyword, "RTK") == 0 && base.Remove(keyword)) {
this.rtk = "";
return true;
}
if (this.keyComparer.Compare(keyword, "SSL Server Cert") == 0 && base.Remove(keyword)) {
this.sslServerCert = "";
return true;
}
if (this.keyComparer.Compare(keyword, "Tables") == 0 && base.Remove(keyword)) {
this.tables = "";
return true;
}
// Example: Remove("TIMEOUT") after Timeout was set resets the field to "60". If Timeout had no
// entry, base.Remove returns false, every later comparison fails, and the method returns false
// with the field unchanged.
if (this.keyComparer.Compare(keyword, "Timeout") == 0 && base.Remove(keyword)) {
this.timeout = "60";
return true;
}
if (this.keyComparer.Compare(keyword, "Upper Case Identifiers") == 0 && base.Remove(keyword)) {
this.upperCaseIdentifiers = false;
return true;
}
if (this.keyComparer.Compare(keyword, "Url") == 0 && base.Remove(keyword)) {
this.url = "";
return true;
}
if (this.keyComparer.Compare(keyword, "Use Etags") == 0 && base.Remove(keyword)) {
this.useEtags = "True";
return true;
}
if (this.keyComparer.Compare(keyword, "Use Id Url") == 0 && base.Remove(keyword)) {
this.useIdUrl = "True";
return true;
}
if (this.keyComparer.Compare(keyword, "Verbosity") == 0 && base.Remove(keyword)) {
this.verbosity = "1";
return true;
}
// Reached for unknown keywords and for known keywords that had no entry in the base store. In both
// cases no field is touched.
return false;
}
/// <summary>
/// Used only by the indexer. The message template and the keyword go to MessageFormatter.n, and its
/// result becomes the ArgumentException message.
/// </summary>
private Exception CreateKeywordNotSupportedException(String keyword) {
string format = "Keyword not supported: '{0}'";
object[] args = new object[1];
args[0] = keyword;
return new System.ArgumentException(App.Items.MessageFormatter.n(format, args));
}
/// <summary>
/// Writes through the base indexer explicitly, bypassing this class's overridden indexer and V, so
/// property setters never throw for their own keywords. Convert.ToString on an object turns null
/// into "" and true into "True".
/// </summary>
private void SetBaseValue(String keyword, object value) {
base[keyword] = Convert.ToString(value);
}
/// <summary>
/// Hands back the same dictionary on every call until Clear drops it, so all callers share and
/// modify one instance.
/// </summary>
internal Dictionary<string,string> GetMetadataCache() {
if (this.metadataCache == null) {
this.metadataCache = new Dictionary<string,string>();
}
return this.metadataCache;
}
/// <summary>
/// Built at most once per builder, starting from a fresh copy of the defaults. Any extra names
/// follow, normalized the same way as the defaults. A name already among the defaults is added a
/// second time, because a List keeps duplicates.
/// </summary>
private List<string> GetUndocumentedProperties() {
if (this.undocumentedProperties == null) {
this.undocumentedProperties = GetDefaultUndocumentedProperties();
// When this setting comes back null or empty, the list stays at the 25 defaults.
string configured = App.Items.ProviderSettings.p.U("UndocumentedProperties");
if (!String.IsNullOrEmpty(configured)) {
string[] names = App.Items.AttributeHelper.A(configured, true, ",");
foreach (string name in names) {
// Lowercases and strips every run of whitespace to match the stored form. For example, "Max Log
// Size" becomes "maxlogsize" and " Timeout " becomes "timeout".
string normalized = Regex.Replace(name.ToLower(), "\\s+", String.Empty);
this.undocumentedProperties.Add(normalized);
}
}
}
return this.undocumentedProperties;
}
/// <summary>
/// Returns a new list on every call, so additions made in GetUndocumentedProperties never reach a
/// shared instance. The 25 entries are already normalized: lowercase with no spaces.
/// </summary>
private static List<string> GetDefaultUndocumentedProperties() {
string[] names = new string[25];
names[0] = "allowreadonlycolumnsinupdate";
names[1] = "cachecommandtimeout";
names[2] = "cachetransactionsize";
names[3] = "clientculture";
names[4] = "culture";
names[5] = "defaultcolumnsize";
names[6] = "enablemultiplesyncs";
names[7] = "executestoredprocforschema";
names[8] = "ignoretypes";
names[9] = "initiateoauth";
names[10] = "logfile";
names[11] = "maxlogsize";
names[12] = "maxprecision";
names[13] = "oauthrefreshtoken";
names[14] = "oauthsettingslocation";
names[15] = "preloaddatalocation";
names[16] = "replaceinvaliddateswithnull";
names[17] = "replicateignoredeletederrors";
names[18] = "replicateinterval";
names[19] = "replicatestartdate";
names[20] = "schemacacheduration";
names[21] = "sslcert";
names[22] = "supportaccesslinkedmode";
names[23] = "timeout";
names[24] = "verbosity";
return new List<string>(names);
}
}
}
