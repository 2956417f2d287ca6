/*
 * Builds and parses connection strings for a data provider, exposing each keyword as its own
 * property that a property grid can edit. Each property keeps its value twice: in a private field
 * that the getter returns, and as text in the base class dictionary under its display-name
 * keyword, which is what ConnectionString is built from. Clear and Remove put the fields back to
 * the same defaults the DefaultValue attributes declare. The indexer routes keyword access through
 * TryGetValue and o. Keys reports the whole fixed keyword list, and a lazily built lowercase list
 * of further property names combines built-in entries with a configured setting.
 */
using System;using System.Collections;using System.Collections.Generic;using System.Collections.ObjectModel;using System.Configuration;using System.Data;using System.Data.Common;using System.Data.Odbc;using System.Reflection;using System.Text;using System.Text.RegularExpressions;using System.Runtime.InteropServices;using System.ComponentModel;using System.ComponentModel.Design;using System.Drawing;using System.Drawing.Design;using System.IO;using System.Windows.Forms;using System.Windows.Forms.Design;using System.Xml.Serialization;namespace App.Web{
[TypeConverter(typeof(ConnectionStringConverter))]
[DefaultProperty("Username")]
partial class ProviderConnectionStringBuilder:System.Data.Common.DbConnectionStringBuilder{
/// <summary>
/// Backing fields for the public properties. Getters return these directly, never the dictionary
/// text, so a bool field keeps its typed value while the dictionary holds its string form. Clear
/// gives each field its declared default before any keyword is applied.
/// </summary>
bool autoCache;
string cacheConnection;
string cacheLocation;
bool cacheMetadata;
string cacheProvider;
string callbackUrl;
string firewallPassword;
string firewallPort;
string firewallServer;
string firewallType;
string firewallUser;
bool includeDualTable;
string limitKeySize;
string location;
string logfile;
bool mapToInt;
string mapToLongVarchar;
bool mapToWVarchar;
string maximumColumnSize;
string maxLogFileSize;
string oauthClientId;
string oauthClientSecret;
bool offline;
string other;
string password;
string proxyAuthScheme;
bool proxyAutoDetect;
string proxyPassword;
string proxyPort;
string proxyServer;
string proxySslType;
string proxyUser;
string pseudoColumns;
string queryCache;
bool readOnly;
string runtimeKey;
string signature;
string sslServerCert;
string tables;
string timeout;
bool upperCaseIdentifiers;
string username;
bool useSandbox;
string verbosity;

/// <summary>
/// Extra name/value pairs handed out by GetCustomValues. This is null until first asked for and is
/// set back to null by Clear, so a cleared builder starts with no custom pairs.
/// </summary>
System.Collections.Generic.Dictionary<string, string> customValues;
/// <summary>
/// Cached result of GetUndocumentedProperties. It is built once per instance and, unlike
/// customValues, is left alone by Clear, so the configured setting is read only on the first call.
/// </summary>
System.Collections.Generic.List<string> undocumentedProperties;
/// <summary>
/// Cache for the Keys list. It is filled on first read and kept for the life of the instance.
/// </summary>
ReadOnlyCollection<string> keys=null;
/// <summary>
/// Case-insensitive ordinal comparison used by Remove, so "timeout" and "TIMEOUT" both match the
/// "Timeout" keyword.
/// </summary>
StringComparer comparer=StringComparer.OrdinalIgnoreCase;

/// <summary>
/// Chains to the string constructor with an empty string, which ApplyConnectionString treats as
/// absent and replaces with the result of C.
/// </summary>
public ProviderConnectionStringBuilder()
:
this("")
{
}

/// <summary>
/// Clear runs first so each field holds its default before keywords from the string are applied;
/// keywords the string omits keep those defaults.
/// </summary>
public ProviderConnectionStringBuilder(string connectionString){

Clear();
ApplyConnectionString(connectionString);
}

/// <summary>
/// Assigning ConnectionString makes the DbConnectionStringBuilder base parse the text and pass each
/// parsed keyword/value pair to this class's indexer. Each keyword with a value therefore goes
/// through o, and an unsupported one raises the ArgumentException from KeywordNotSupported.
/// </summary>
public void ApplyConnectionString(string connectionString){

// Null and empty input are treated alike: both fall back to the string returned by C rather than
// leaving the builder empty.
if(String.IsNullOrEmpty(connectionString)){

ConnectionString=this.C();
}else{

ConnectionString=connectionString;
}
}


/// <summary>
/// Every property follows the same pattern. The setter writes the backing field first and then
/// stores the value under its display-name keyword in the base dictionary. The field and the
/// dictionary entry must stay in step, because Remove and Clear reset both the fields and the dictionary.
/// RefreshProperties.All makes a property grid reread every property after any single edit.
/// </summary>
[Category("Caching")]
[DefaultValue(false)]
[DisplayName("Auto Cache")]
[Description("The AutoCache property controls automatic caching of data.")]
[RefreshProperties(RefreshProperties.All)]
public bool AutoCache{
get{

 return autoCache;
}
set{
autoCache=value;
// SetValue turns the bool into text, so the stored entry reads "True" or "False". For example,
// AutoCache=true yields Auto Cache=True in the dictionary.
SetValue("Auto Cache",value);
}
}


/// <summary>
/// Each DefaultValue attribute gives the same value that Clear and Remove write into the field.
/// When changing a default, all three places must change together, or a property grid will treat a
/// freshly cleared value as non-default.
/// </summary>
[DefaultValue("")]
[DisplayName("Cache Connection")]
[RefreshProperties(RefreshProperties.All)]
[Description("The connection string for the cache database.")]
[Category("Caching")]
public string CacheConnection{
get{

 return cacheConnection;
}
set{
cacheConnection=value;
SetValue("Cache Connection",value);
}
}



[DisplayName("Cache Location")]
[Category("Caching")]
[Description("Specifies the path to the cache when caching to a file.")]
[DefaultValue("")]
[RefreshProperties(RefreshProperties.All)]
public string CacheLocation{
get{

 return cacheLocation;
}
set{
cacheLocation=value;
SetValue("Cache Location",value);
}
}


[DefaultValue(false)]
[RefreshProperties(RefreshProperties.All)]
[Description("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.")]
[Category("Caching")]
[DisplayName("Cache Metadata")]
public bool CacheMetadata{
get{

 return cacheMetadata;
}
set{
cacheMetadata=value;
SetValue("Cache Metadata",value);
}
}


[Category("Caching")]
[RefreshProperties(RefreshProperties.All)]
[DefaultValue("")]
[DisplayName("Cache Provider")]
[Description("The name of the provider to be used to cache data.")]
public string CacheProvider{
get{

 return cacheProvider;
}
set{
cacheProvider=value;
SetValue("Cache Provider",value);
}
}


[DefaultValue("")]
[RefreshProperties(RefreshProperties.All)]
[DisplayName("Callback URL")]
[Category("OAuth")]
[Description("The OAuth callback URL to return to when authenticating. This value must match the callback URL you specify in your app settings.")]
public string CallbackUrl{
get{

 return callbackUrl;
}
set{
callbackUrl=value;
SetValue("Callback URL",value);
}
}



/// <summary>
/// PasswordPropertyText makes a property grid mask the value on screen. The text is still stored as
/// given in the dictionary and appears in ConnectionString.
/// </summary>
[Description("A password, if authentication is required to connect through a firewall.")]
[DisplayName("Firewall Password")]
[Category("Firewall")]
[RefreshProperties(RefreshProperties.All)]
[PasswordPropertyText(true)]
[DefaultValue("")]
public string FirewallPassword{
get{

 return firewallPassword;
}
set{
firewallPassword=value;
SetValue("Firewall Password",value);
}
}


[RefreshProperties(RefreshProperties.All)]
[Description("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.")]
[DefaultValue("")]
[Category("Firewall")]
[DisplayName("Firewall Port")]
public string FirewallPort{
get{

 return firewallPort;
}
set{
firewallPort=value;
SetValue("Firewall Port",value);
}
}



[RefreshProperties(RefreshProperties.All)]
[DisplayName("Firewall Server")]
[Description("Specify a firewall name or IP address to authenticate requested connections, if necessary.")]
[Category("Firewall")]
[DefaultValue("")]
public string FirewallServer{
get{

 return firewallServer;
}
set{
firewallServer=value;
SetValue("Firewall Server",value);
}
}


/// <summary>
/// Unlike most string keywords here, the default is the text NONE rather than an empty string, and
/// both Clear and Remove restore NONE.
/// </summary>
[DisplayName("Firewall Type")]
[DefaultValue("NONE")]
[AllowedValues("NONE,TUNNEL,SOCKS4,SOCKS5")]
[Category("Firewall")]
[RefreshProperties(RefreshProperties.All)]
[Description("The type of firewall to connect through.")]
[TypeConverter(typeof(ValueListConverter))]
public string FirewallType{
get{

 return firewallType;
}
set{
firewallType=value;
SetValue("Firewall Type",value);
}
}



[DefaultValue("")]
[Description("The user name to authenticate with the firewall.")]
[Category("Firewall")]
[DisplayName("Firewall User")]
[RefreshProperties(RefreshProperties.All)]
public string FirewallUser{
get{

 return firewallUser;
}
set{
firewallUser=value;
SetValue("Firewall User",value);
}
}


[DisplayName("Include Dual Table")]
[DefaultValue(false)]
[Category("")]
[Description("Set this property to mock the Oracle DUAL table for better compatibility with Oracle database.")]
[RefreshProperties(RefreshProperties.All)]
public bool IncludeDualTable{
get{

 return includeDualTable;
}
set{
includeDualTable=value;
SetValue("Include Dual Table",value);
}
}



[Description("The maximum length of a primary key column.")]
[DefaultValue("255")]
[Category("")]
[DisplayName("Limit Key Size")]
[RefreshProperties(RefreshProperties.All)]
public string LimitKeySize{
get{

 return limitKeySize;
}
set{
limitKeySize=value;
SetValue("Limit Key Size",value);
}
}


/// <summary>
/// The Editor attribute makes a property grid open SchemaPathEditor for this value instead of plain
/// text entry; the stored value is still just the path string.
/// </summary>
[RefreshProperties(RefreshProperties.All)]
[DefaultValue("")]
[Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
[Editor(typeof(SchemaPathEditor),typeof(System.Drawing.Design.UITypeEditor))]
[DisplayName("Location")]
[Category("Schema")]
public string Location{
get{

 return location;
}
set{
location=value;
SetValue("Location",value);
}
}




[DefaultValue("")]
[DisplayName("Logfile")]
[Category("Logging")]
[RefreshProperties(RefreshProperties.All)]
[Editor(typeof(LogFilePathEditor),typeof(System.Drawing.Design.UITypeEditor))]
[Description("A path to the log file.")]
public string Logfile{
get{

 return logfile;
}
set{
logfile=value;
SetValue("Logfile",value);
}
}


[Category("")]
[RefreshProperties(RefreshProperties.All)]
[Description("This property controls whether or not the long type maps to SQL_INTEGER instead of SQL_BIGINT. It is false by default.")]
[DefaultValue(false)]
[DisplayName("Map To Int")]
public bool MapToInt{
get{

 return mapToInt;
}
set{
mapToInt=value;
SetValue("Map To Int",value);
}
}


[Description("This property controls whether or not a column is returned as SQL_LONGVARCHAR.")]
[Category("")]
[DisplayName("Map To Long Varchar")]
[RefreshProperties(RefreshProperties.All)]
[DefaultValue("-1")]
public string MapToLongVarchar{
get{

 return mapToLongVarchar;
}
set{
mapToLongVarchar=value;
SetValue("Map To Long Varchar",value);
}
}


[Category("")]
[RefreshProperties(RefreshProperties.All)]
[DefaultValue(true)]
[Description("This property controls whether or not string types map to SQL_WVARCHAR instead of SQL_VARCHAR. It is set by default.")]
[DisplayName("Map To WVarchar")]
public bool MapToWVarchar{
get{

 return mapToWVarchar;
}
set{
mapToWVarchar=value;
SetValue("Map To WVarchar",value);
}
}


[RefreshProperties(RefreshProperties.All)]
[DefaultValue("16000")]
[Description("The maximum column size.")]
[Category("")]
[DisplayName("Maximum Column Size")]
public string MaximumColumnSize{
get{

 return maximumColumnSize;
}
set{
maximumColumnSize=value;
SetValue("Maximum Column Size",value);
}
}



[Category("Logging")]
[DefaultValue("")]
[Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
[DisplayName("Max Log File Size")]
[RefreshProperties(RefreshProperties.All)]
public string MaxLogFileSize{
get{

 return maxLogFileSize;
}
set{
maxLogFileSize=value;
SetValue("Max Log File Size",value);
}
}



[DefaultValue("")]
[Description("The client Id assigned when you register your application with an OAuth authorization server.")]
[Category("OAuth")]
[DisplayName("OAuth Client Id")]
[RefreshProperties(RefreshProperties.All)]
public string OAuthClientId{
get{

 return oauthClientId;
}
set{
oauthClientId=value;
SetValue("OAuth Client Id",value);
}
}


[Category("OAuth")]
[RefreshProperties(RefreshProperties.All)]
[Description("The client secret assigned when you register your application with an OAuth authorization server.")]
[DisplayName("OAuth Client Secret")]
[DefaultValue("")]
public string OAuthClientSecret{
get{

 return oauthClientSecret;
}
set{
oauthClientSecret=value;
SetValue("OAuth Client Secret",value);
}
}


[RefreshProperties(RefreshProperties.All)]
[DefaultValue(false)]
[Category("Caching")]
[DisplayName("Offline")]
[Description("Use offline mode to get the data from the cache instead of the live source.")]
public bool Offline{
get{

 return offline;
}
set{
offline=value;
SetValue("Offline",value);
}
}


[DefaultValue("")]
[Description("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]
[DisplayName("Other")]
[Category("")]
[RefreshProperties(RefreshProperties.All)]
public string Other{
get{

 return other;
}
set{
other=value;
SetValue("Other",value);
}
}


/// <summary>
/// The default here is the text "false", not an empty string. Clear and Remove restore that same
/// text, as they do for Signature and Username.
/// </summary>
[DefaultValue("false")]
[RefreshProperties(RefreshProperties.All)]
[Category("Authentication")]
[Description("The password required to use the Classic API.")]
[DisplayName("Password")]
[PasswordPropertyText(true)]
public string Password{
get{

 return password;
}
set{
password=value;
SetValue("Password",value);
}
}



[DefaultValue("")]
[Category("Proxy")]
[DisplayName("Proxy Auth Scheme")]
[AllowedValues("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
[Description("The proxy server authorization scheme (default: BASIC).")]
[TypeConverter(typeof(ValueListConverter))]
[RefreshProperties(RefreshProperties.All)]
public string ProxyAuthScheme{
get{

 return proxyAuthScheme;
}
set{
proxyAuthScheme=value;
SetValue("Proxy Auth Scheme",value);
}
}


[Description("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.")]
[DisplayName("Proxy Auto Detect")]
[RefreshProperties(RefreshProperties.All)]
[Category("Proxy")]
[DefaultValue(true)]
public bool ProxyAutoDetect{
get{

 return proxyAutoDetect;
}
set{
proxyAutoDetect=value;
SetValue("Proxy Auto Detect",value);
}
}


[PasswordPropertyText(true)]
[DefaultValue("")]
[Description("A password, if authenticating with a proxy server.")]
[Category("Proxy")]
[DisplayName("Proxy Password")]
[RefreshProperties(RefreshProperties.All)]
public string ProxyPassword{
get{

 return proxyPassword;
}
set{
proxyPassword=value;
SetValue("Proxy Password",value);
}
}


[DisplayName("Proxy Port")]
[DefaultValue("")]
[Description("The TCP port for the proxy ProxyServer (default: 80).")]
[RefreshProperties(RefreshProperties.All)]
[Category("Proxy")]
public string ProxyPort{
get{

 return proxyPort;
}
set{
proxyPort=value;
SetValue("Proxy Port",value);
}
}


[DefaultValue("")]
[Category("Proxy")]
[RefreshProperties(RefreshProperties.All)]
[Description("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.")]
[DisplayName("Proxy Server")]
public string ProxyServer{
get{

 return proxyServer;
}
set{
proxyServer=value;
SetValue("Proxy Server",value);
}
}



[DefaultValue("")]
[DisplayName("Proxy SSL Type")]
[TypeConverter(typeof(ValueListConverter))]
[AllowedValues("AUTO,ALWAYS,NEVER,TUNNEL")]
[Description("The SSL type to use when connecting to the proxy server (default: AUTO).")]
[Category("Proxy")]
[RefreshProperties(RefreshProperties.All)]
public string ProxySslType{
get{

 return proxySslType;
}
set{
proxySslType=value;
SetValue("Proxy SSL Type",value);
}
}



[RefreshProperties(RefreshProperties.All)]
[Category("Proxy")]
[DefaultValue("")]
[Description("A user name, if authentication is to be used for the proxy.")]
[DisplayName("Proxy User")]
public string ProxyUser{
get{

 return proxyUser;
}
set{
proxyUser=value;
SetValue("Proxy User",value);
}
}


[Description("Indicates whether or not to include pseudo columns as columns to the table.")]
[DefaultValue("")]
[RefreshProperties(RefreshProperties.All)]
[Category("")]
[DisplayName("Pseudo Columns")]
public string PseudoColumns{
get{

 return pseudoColumns;
}
set{
pseudoColumns=value;
SetValue("Pseudo Columns",value);
}
}



[DisplayName("Query Cache")]
[Category("Caching")]
[DefaultValue("")]
[RefreshProperties(RefreshProperties.All)]
[Description("The time duration, in seconds, for which the in-memory cached data is reused.")]
public string QueryCache{
get{

 return queryCache;
}
set{
queryCache=value;
SetValue("Query Cache",value);
}
}


/// <summary>
/// The keyword is spelled "Readonly", which differs from the property name, so the indexer, Keys
/// and Remove all use that spelling.
/// </summary>
[RefreshProperties(RefreshProperties.All)]
[DefaultValue(false)]
[Description("You can use this property to enforce read-only access to PayPal from the provider.")]
[DisplayName("Readonly")]
[Category("")]
public bool ReadOnly{
get{

 return readOnly;
}
set{
readOnly=value;
SetValue("Readonly",value);
}
}


/// <summary>
/// The property is RuntimeKey but its keyword is "RTK", so a connection string or a Remove call
/// must use RTK to reach this value.
/// </summary>
[DefaultValue("")]
[DisplayName("RTK")]
[Category("")]
[RefreshProperties(RefreshProperties.All)]
[Description("The runtime key used for licensing.")]
public string RuntimeKey{
get{

 return runtimeKey;
}
set{
runtimeKey=value;
SetValue("RTK",value);
}
}



[Category("Authentication")]
[RefreshProperties(RefreshProperties.All)]
[DefaultValue("false")]
[Description("The signature required to use the Classic API.")]
[DisplayName("Signature")]
public string Signature{
get{

 return signature;
}
set{
signature=value;
SetValue("Signature",value);
}
}


/// <summary>
/// MultilineStringEditor lets a property grid edit this value across several lines, so the stored
/// text can contain line breaks.
/// </summary>
[DisplayName("SSL Server Cert")]
[DefaultValue("")]
[Editor(typeof(MultilineStringEditor),typeof(System.Drawing.Design.UITypeEditor))]
[Category("")]
[Description("The certificate to be accepted from the server when connecting using TLS/SSL.")]
[RefreshProperties(RefreshProperties.All)]
public string SslServerCert{
get{

 return sslServerCert;
}
set{
sslServerCert=value;
SetValue("SSL Server Cert",value);
}
}


[Category("Schema")]
[DisplayName("Tables")]
[DefaultValue("")]
[RefreshProperties(RefreshProperties.All)]
[Description("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.")]
public string Tables{
get{

 return tables;
}
set{
tables=value;
SetValue("Tables",value);
}
}


[Category("")]
[Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
[DisplayName("Timeout")]
[RefreshProperties(RefreshProperties.All)]
[DefaultValue("60")]
public string Timeout{
get{

 return timeout;
}
set{
timeout=value;
SetValue("Timeout",value);
}
}


[RefreshProperties(RefreshProperties.All)]
[DefaultValue(false)]
[DisplayName("Upper Case Identifiers")]
[Description("Report all identifiers in uppercase. This is the default for Oracle databases and thus allows better integration with Oracle tools such as the Oracle Database Gateway.")]
[Category("")]
public bool UpperCaseIdentifiers{
get{

 return upperCaseIdentifiers;
}
set{
upperCaseIdentifiers=value;
SetValue("Upper Case Identifiers",value);
}
}


[DefaultValue("false")]
[DisplayName("Username")]
[Category("Authentication")]
[Description("The username required to use the Classic API.")]
[RefreshProperties(RefreshProperties.All)]
public string Username{
get{

 return username;
}
set{
username=value;
SetValue("Username",value);
}
}


[Description("A boolean indicating if you are using a Sandbox account.")]
[DefaultValue(false)]
[DisplayName("Use Sandbox")]
[RefreshProperties(RefreshProperties.All)]
[Category("Authentication")]
public bool UseSandbox{
get{

 return useSandbox;
}
set{
useSandbox=value;
SetValue("Use Sandbox",value);
}
}


[Category("Logging")]
[DefaultValue("1")]
[RefreshProperties(RefreshProperties.All)]
[Description("The verbosity level that determines the amount of detail included in the log file.")]
[DisplayName("Verbosity")]
public string Verbosity{
get{

 return verbosity;
}
set{
verbosity=value;
SetValue("Verbosity",value);
}
}


/// <summary>
/// Keyword access by name. Reads go through TryGetValue and writes go through o, and either one
/// answering false becomes the ArgumentException from KeywordNotSupported, so an unknown keyword
/// throws instead of returning null.
/// </summary>
public override object this[string keyword]{
get{

object result=null;

if(TryGetValue(keyword,out result)){
 return result;
}else{

throw KeywordNotSupported(keyword);
}
}
set{

// The base ConnectionString setter uses this indexer for each parsed pair, so a false from o here
// makes applying a whole connection string fail with the offending keyword named in the message.
if(!o(keyword,value)){
throw KeywordNotSupported(keyword);
}
}
}





/// <summary>
/// Empties the base dictionary, then resets every field to the same defaults Remove uses. The
/// defaults are not written into the dictionary, so afterwards the getters report defaults while
/// ConnectionString is empty; only keywords set later appear in the text.
/// </summary>
public override void Clear(){
// The base ConnectionString setter calls this override before applying parsed pairs, so every
// field reset below also happens on each full reassignment of the connection string.
base.Clear();

autoCache=false;
cacheConnection="";
cacheLocation="";
cacheMetadata=false;
cacheProvider="";
callbackUrl="";
firewallPassword="";
firewallPort="";
firewallServer="";
firewallType="NONE";
firewallUser="";
includeDualTable=false;
limitKeySize="255";
location="";
logfile="";
mapToInt=false;
mapToLongVarchar="-1";
mapToWVarchar=true;
maximumColumnSize="16000";
maxLogFileSize="";
oauthClientId="";
oauthClientSecret="";
offline=false;
other="";
password="false";
proxyAuthScheme="";
proxyAutoDetect=true;
proxyPassword="";
proxyPort="";
proxyServer="";
proxySslType="";
proxyUser="";
pseudoColumns="";
queryCache="";
readOnly=false;
runtimeKey="";
signature="false";
sslServerCert="";
tables="";
timeout="60";
upperCaseIdentifiers=false;
username="false";
useSandbox=false;
verbosity="1";

// Dropping the reference rather than emptying the dictionary means a dictionary handed out earlier
// by GetCustomValues keeps its entries but is no longer the one this builder returns.
customValues=null;
}



/// <summary>
/// Unlike the base class, which lists only keywords currently present, this returns the full fixed
/// list of supported keywords whether or not they have been set, in the same order as the
/// properties. The names are the display names, the same strings SetValue writes.
/// </summary>
public override System.Collections.ICollection Keys{get{

if(keys==null){

var names=new List<string>();
names.Add("Auto Cache");
names.Add("Cache Connection");
names.Add("Cache Location");
names.Add("Cache Metadata");
names.Add("Cache Provider");
names.Add("Callback URL");
names.Add("Firewall Password");
names.Add("Firewall Port");
names.Add("Firewall Server");
names.Add("Firewall Type");
names.Add("Firewall User");
names.Add("Include Dual Table");
names.Add("Limit Key Size");
names.Add("Location");
names.Add("Logfile");
names.Add("Map To Int");
names.Add("Map To Long Varchar");
names.Add("Map To WVarchar");
names.Add("Maximum Column Size");
names.Add("Max Log File Size");
names.Add("OAuth Client Id");
names.Add("OAuth Client Secret");
names.Add("Offline");
names.Add("Other");
names.Add("Password");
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
names.Add("Signature");
names.Add("SSL Server Cert");
names.Add("Tables");
names.Add("Timeout");
names.Add("Upper Case Identifiers");
names.Add("Username");
names.Add("Use Sandbox");
names.Add("Verbosity");
// The list is wrapped as read-only so callers cannot add or remove names from the cached list that
// later reads share.
keys=new ReadOnlyCollection<string>(names.ToArray());
}return keys;
} }





/// <summary>
/// Matches the keyword case-insensitively against each supported name in turn. A match counts only
/// when base.Remove also succeeds, that is, when the keyword was actually present; then the field
/// returns to its default and the method returns true. For example, after Timeout="30",
/// Remove("timeout") deletes the entry, sets timeout to "60" and returns true. A second call finds
/// no entry, falls through every test and returns false. Unknown keywords never reach base.Remove.
/// </summary>
public override bool Remove(string keyword){

if(comparer.Compare(keyword,"Auto Cache")==0&&base.Remove(keyword)){

autoCache=false;
return true;
}if(comparer.Compare(keyword,"Cache Connection")==0&&base.Remove(keyword)){

cacheConnection="";
return true;
}if(comparer.Compare(keyword,"Cache Location")==0&&base.Remove(keyword)){

cacheLocation="";
return true;
}if(comparer.Compare(keyword,"Cache Metadata")==0&&base.Remove(keyword)){

cacheMetadata=false;
return true;
}if(comparer.Compare(keyword,"Cache Provider")==0&&base.Remove(keyword)){

cacheProvider="";
return true;
}if(comparer.Compare(keyword,"Callback URL")==0&&base.Remove(keyword)){

callbackUrl="";
return true;
}if(comparer.Compare(keyword,"Firewall Password")==0&&base.Remove(keyword)){

firewallPassword="";
return true;
}if(comparer.Compare(keyword,"Firewall Port")==0&&base.Remove(keyword)){

firewallPort="";
return true;
}if(comparer.Compare(keyword,"Firewall Server")==0&&base.Remove(keyword)){

firewallServer="";
return true;
}if(comparer.Compare(keyword,"Firewall Type")==0&&base.Remove(keyword)){

firewallType="NONE";
return true;
}if(comparer.Compare(keyword,"Firewall User")==0&&base.Remove(keyword)){

firewallUser="";
return true;
}if(comparer.Compare(keyword,"Include Dual Table")==0&&base.Remove(keyword)){

includeDualTable=false;
return true;
}if(comparer.Compare(keyword,"Limit Key Size")==0&&base.Remove(keyword)){

limitKeySize="255";
return true;
}if(comparer.Compare(keyword,"Location")==0&&base.Remove(keyword)){

location="";
return true;
}if(comparer.Compare(keyword,"Logfile")==0&&base.Remove(keyword)){

logfile="";
return true;
}if(comparer.Compare(keyword,"Map To Int")==0&&base.Remove(keyword)){

mapToInt=false;
return true;
}if(comparer.Compare(keyword,"Map To Long Varchar")==0&&base.Remove(keyword)){

mapToLongVarchar="-1";
return true;
}if(comparer.Compare(keyword,"Map To WVarchar")==0&&base.Remove(keyword)){

mapToWVarchar=true;
return true;
}if(comparer.Compare(keyword,"Maximum Column Size")==0&&base.Remove(keyword)){

maximumColumnSize="16000";
return true;
}if(comparer.Compare(keyword,"Max Log File Size")==0&&base.Remove(keyword)){

maxLogFileSize="";
return true;
}if(comparer.Compare(keyword,"OAuth Client Id")==0&&base.Remove(keyword)){

oauthClientId="";
return true;
}if(comparer.Compare(keyword,"OAuth Client Secret")==0&&base.Remove(keyword)){

oauthClientSecret="";
return true;
}if(comparer.Compare(keyword,"Offline")==0&&base.Remove(keyword)){

offline=false;
return true;
}if(comparer.Compare(keyword,"Other")==0&&base.Remove(keyword)){

other="";
return true;
}if(comparer.Compare(keyword,"Password")==0&&base.Remove(keyword)){

password="false";
return true;
}if(comparer.Compare(keyword,"Proxy Auth Scheme")==0&&base.Remove(keyword)){

proxyAuthScheme="";
return true;
}if(comparer.Compare(keyword,"Proxy Auto Detect")==0&&base.Remove(keyword)){

proxyAutoDetect=true;
return true;
}if(comparer.Compare(keyword,"Proxy Password")==0&&base.Remove(keyword)){

proxyPassword="";
return true;
}if(comparer.Compare(keyword,"Proxy Port")==0&&base.Remove(keyword)){

proxyPort="";
return true;
}if(comparer.Compare(keyword,"Proxy Server")==0&&base.Remove(keyword)){

proxyServer="";
return true;
}if(comparer.Compare(keyword,"Proxy SSL Type")==0&&base.Remove(keyword)){

proxySslType="";
return true;
}if(comparer.Compare(keyword,"Proxy User")==0&&base.Remove(keyword)){

proxyUser="";
return true;
}if(comparer.Compare(keyword,"Pseudo Columns")==0&&base.Remove(keyword)){

pseudoColumns="";
return true;
}if(comparer.Compare(keyword,"Query Cache")==0&&base.Remove(keyword)){

queryCache="";
return true;
}if(comparer.Compare(keyword,"Readonly")==0&&base.Remove(keyword)){

readOnly=false;
return true;
}if(comparer.Compare(keyword,"RTK")==0&&base.Remove(keyword)){

runtimeKey="";
return true;
}if(comparer.Compare(keyword,"Signature")==0&&base.Remove(keyword)){

signature="false";
return true;
}if(comparer.Compare(keyword,"SSL Server Cert")==0&&base.Remove(keyword)){

sslServerCert="";
return true;
}if(comparer.Compare(keyword,"Tables")==0&&base.Remove(keyword)){

tables="";
return true;
}if(comparer.Compare(keyword,"Timeout")==0&&base.Remove(keyword)){

timeout="60";
return true;
}if(comparer.Compare(keyword,"Upper Case Identifiers")==0&&base.Remove(keyword)){

upperCaseIdentifiers=false;
return true;
}if(comparer.Compare(keyword,"Username")==0&&base.Remove(keyword)){

username="false";
return true;
}if(comparer.Compare(keyword,"Use Sandbox")==0&&base.Remove(keyword)){

useSandbox=false;
return true;
}if(comparer.Compare(keyword,"Verbosity")==0&&base.Remove(keyword)){

verbosity="1";
return true;
}return false;
}


/// <summary>
/// Builds the exception for an unsupported keyword but does not throw it; callers throw it
/// themselves. The message template takes the keyword in its {0} slot and is passed with it to
/// MessageFormatter.n.
/// </summary>
System.Exception KeywordNotSupported(string keyword){

return new ArgumentException(App.Items.MessageFormatter.n("Keyword not supported: '{0}'",keyword));
}

/// <summary>
/// Writes through base[keyword], the DbConnectionStringBuilder indexer, not this class's override,
/// so property setters never pass through o. Convert.ToString turns booleans into "True" or "False"
/// and a null string into an empty one. Setting a property to null therefore still leaves its
/// keyword in the dictionary, with an empty value.
/// </summary>
void SetValue(string keyword,object value){base[keyword]=Convert.ToString(value);}


/// <summary>
/// Creates an empty dictionary on first use and then returns that same one on every call until
/// Clear drops it, so changes made through the returned reference are kept by the builder.
/// </summary>
internal System.Collections.Generic.Dictionary<string,string> GetCustomValues(){

if(customValues==null){

customValues=new System.Collections.Generic.Dictionary<string,string>();
}return customValues;
}

/// <summary>
/// Builds the list once: the built-in names first, then any names from the UndocumentedProperties
/// setting, each normalized to lowercase with whitespace removed so it matches the built-in form.
/// Duplicates are not removed, so a configured name that is already built in appears twice.
/// </summary>
System.Collections.Generic.List<string> GetUndocumentedProperties(){

if(undocumentedProperties==null){

undocumentedProperties=GetDefaultUndocumentedProperties();
// An unset or empty setting leaves the list with just the built-in names.
var configured=App.Items.ProviderSettings.p.U("UndocumentedProperties");
if(!string.IsNullOrEmpty(configured)){

string[] parts=App.Items.AttributeHelper.A(configured,true,",");
for(
int index=0;index<parts.Length;index++){
var part =parts[index];
// For example, a configured part " Cache Command Timeout " becomes "cachecommandtimeout": ToLower
// runs first, and the regex then strips every run of whitespace, including the inner spaces.
var normalized =Regex.Replace(part.ToLower(),@"\s+",string.Empty);
undocumentedProperties.Add(normalized);
}}}return undocumentedProperties;
}




/// <summary>
/// Returns a new list on each call, so names appended from configuration go only into this
/// instance's copy and never into a shared list. The entries are already lowercase with no spaces,
/// the same form GetUndocumentedProperties gives configured names.
/// </summary>
static System.Collections.Generic.List<string> GetDefaultUndocumentedProperties(){

return new System.Collections.Generic.List<string>(new[]{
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
"verbosity",
});}
}
}
