/*
 * Validates OAuth and proxy settings for three OAuth request handlers (WUi, WUz, WAq), fills in
 * defaults, and hands the result to WDR to run the token or authorization step. WAX builds
 * sign-in, token and admin-consent endpoint addresses from a cloud name, a tenant and a protocol
 * version. WAf's static constructor builds the connector's shared tables: function names, option
 * values in y, operation-name-to-type mappings in k, and date functions registered through MS.X.
 * WAW picks a result column layout, and WAk picks a result value, depending on the connection's
 * usebulkapi flag.
 */
using System;
using System.Reflection;
using System.Text;

namespace rfo200D
{
/// <summary>
/// Request handler that checks token-request options, applies defaults, and then passes the request
/// to WDR.A in one of two modes.
/// </summary>
internal class WUi : jM {
/// <summary>
/// Always returns an empty string.
/// </summary>
public string HP() {
string result ="";
return result;
}
/// <summary>
/// Every option check runs before WDj.cq builds the OAuth object, so a bad value throws DS and
/// nothing is built. Each check passes when Dz.CT accepts the value, or when Dz.ly matches it
/// against one of the listed literals.
/// </summary>
public void HM(fRY request) {
bool valid = !Dz.CT(request.eq("access_token_url"));
if (!valid) {
throw new DS("access_token_url is required");
}
valid = Dz.CT(request.eq("version")) || Dz.ly(request.eq("version"),"1.0") || Dz.ly(request.eq("version"),"2.0");
if (!valid) {
throw new DS("version should be set to one of these values: 1.0,2.0");
}
valid = Dz.CT(request.eq("sign_method")) || Dz.ly(request.eq("sign_method"),"HMAC-SHA1") || Dz.ly(request.eq("sign_method"),"PLAINTEXT");
if (!valid) {
throw new DS("sign_method should be set to one of these values: HMAC-SHA1,PLAINTEXT");
}
valid = Dz.CT(request.eq("grant_type")) || Dz.ly(request.eq("grant_type"),"CODE") || Dz.ly(request.eq("grant_type"),"PASSWORD") || Dz.ly(request.eq("grant_type"),"CLIENT") || Dz.ly(request.eq("grant_type"),"REFRESH");
if (!valid) {
throw new DS("grant_type should be set to one of these values: CODE,PASSWORD,CLIENT,REFRESH");
}
valid = Dz.CT(request.eq("proxy_auto")) || Dz.ly(request.eq("proxy_auto"),"TRUE") || Dz.ly(request.eq("proxy_auto"),"FALSE");
if (!valid) {
throw new DS("proxy_auto should be set to one of these values: TRUE,FALSE");
}
valid = Dz.CT(request.eq("")) || Dz.ly(request.eq(""),"BASIC") || Dz.ly(request.eq(""),"DIGEST") || Dz.ly(request.eq(""),"PROPRIETARY") || Dz.ly(request.eq(""),"NONE") || Dz.ly(request.eq(""),"NTLM") || Dz.ly(request.eq(""),"NEGOTIATE");
if (!valid) {
throw new DS("proxy_authscheme should be set to one of these values: BASIC,DIGEST,PROPRIETARY,NONE,NTLM,NEGOTIATE");
}
valid = Dz.CT(request.eq("proxy_ssltype")) || Dz.ly(request.eq("proxy_ssltype"),"AUTO") || Dz.ly(request.eq("proxy_ssltype"),"ALWAYS") || Dz.ly(request.eq("proxy_ssltype"),"NEVER") || Dz.ly(request.eq("proxy_ssltype"),"TUNNEL");
if (!valid) {
throw new DS("proxy_ssltype should be set to one of these values: AUTO, ALWAYS, NEVER, TUNNEL");
}
valid = Dz.CT(request.eq("firewall_type")) || Dz.ly(request.eq("firewall_type"),"NONE") || Dz.ly(request.eq("firewall_type"),"TUNNEL") || Dz.ly(request.eq("firewall_type"),"SOCKS4") || Dz.ly(request.eq("firewall_type"),"SOCKS5");
if (!valid) {
throw new DS("firewall_type should be set to one of these values: NONE,TUNNEL,SOCKS4,SOCKS5");
}
// Defaults are written to the oauth object, not back to the request: version 1.0, CODE, FALSE,
// BASIC, AUTO and NONE, each used only when Dz.CT flags the current value.
WDj oauth =WDj.cq(request);
valid = !Dz.CT(oauth.U());
if (!valid) {
oauth.U("1.0");
}
valid = !Dz.CT(oauth.Xt());
if (!valid) {
oauth.z("CODE");
}
valid = !Dz.CT(oauth.iv());
if (!valid) {
oauth.cU("FALSE");
}
valid = !Dz.CT(oauth.iL());
if (!valid) {
oauth.cH("BASIC");
}
valid = !Dz.CT(oauth.iY());
if (!valid) {
oauth.cJ("AUTO");
}
valid = !Dz.CT(oauth.iU());
if (!valid) {
oauth.cF("NONE");
}
// authmode falls back to APP through Dz.lq and is upper-cased, so "app" and "App" also select the
// APP branch.
string authMode =Dz.lq(request.eq("authmode"),"APP").ToUpper();
valid = !authMode.Equals("APP");
if (!valid) {
// In APP mode a live web request context is refused with gS. Otherwise WDR.A gets 1 as its last
// argument, and any other mode gets 0.
valid = !HasHttpContext();
if (!valid) {
throw new gS("OAuth","HTTP context should be null when App mode is set.");
}
WDR.A(oauth ,request ,false,1);
}
else {
WDR.A(oauth ,request ,false,0);
}
}
/// <summary>
/// Looks up the web framework's current request context by reflection, so the code needs no
/// compile-time reference to that assembly.
/// </summary>
private bool HasHttpContext() {
try {
// If the assembly cannot be loaded, the next call fails on a null reference, and the catch below
// turns that into false.
Assembly webAssembly =Assembly.LoadWithPartialName("System.Web");
byte[] publicKeyToken =webAssembly.GetName().GetPublicKeyToken();
System.Text.StringBuilder tokenText =new System.Text.StringBuilder();
int index =0;
while (index <publicKeyToken.Length) {
// Each token byte becomes two lowercase hex digits, for example 0x0A gives "0a" and 0xFF gives
// "ff".
tokenText.Append(publicKeyToken[index].ToString("x2"));
index++;
}
object[] parts=new object[]{"System.Web.HttpContext, System.Web, Version=",System.Environment.Version.Major,".",System.Environment.Version.Minor,".0.0, Culture=neutral, PublicKeyToken=",tokenText.ToString()
};
string typeName =string.Concat(parts);
Type contextType =Type.GetType(typeName);
PropertyInfo currentProperty =contextType.GetProperty("Current");
object context =currentProperty.GetValue(null ,null );
return (context) != (null );
}catch(Exception){
return false;
}
}
}

/// <summary>
/// Request handler that produces a user authorization URL and writes it, and any token, key and
/// OAuth parameters, back onto the request.
/// </summary>
internal class WUz : jM {
public string HP() {
string result ="";
return result;
}
public void HM(fRY request){
// All later checks and defaults read and write this settings object, after the values from
// request.dH() are passed into it.
fYC settings =request.dV();
settings.ec(request.dH());
bool valid =Dz.CT(settings.eu("OAuthVersion"))||Dz.ly(settings.eu("OAuthVersion"),"1.0")||Dz.ly(settings.eu("OAuthVersion"),"2.0");
if (!valid) {
throw new DS("OAuthVersion should be set to one of these values: 1.0,2.0");
}
// Unlike the version check above, an empty SignMethod is replaced with HMAC-SHA1 rather than left
// empty, and a set value must be one of the four literals.
valid =!Dz.CT(settings.eu("SignMethod"));
if (!valid) {
settings.bu("SignMethod","HMAC-SHA1");
}
else {
valid =Dz.CT(settings.eu("SignMethod"))||Dz.ly(settings.eu("SignMethod"),"HMAC-SHA1")||Dz.ly(settings.eu("SignMethod"),"HMAC-SHA256")||Dz.ly(settings.eu("SignMethod"),"RSA-SHA1")||Dz.ly(settings.eu("SignMethod"),"PLAINTEXT");
if (!valid) {
throw new DS("SignMethod should be set to one of these values: HMAC-SHA1,RSA-SHA1,PLAINTEXT");
}
}
valid =!Dz.CT(settings.eu("ResponseType"));
if (!valid) {
settings.bu("ResponseType","CODE");
}
else {
valid =Dz.CT(settings.eu("ResponseType"))||Dz.ly(settings.eu("ResponseType"),"CODE")||Dz.ly(settings.eu("ResponseType"),"IMPLICIT");
if (!valid) {
throw new gS("OAuth", "ResponseType should be set to one of these values: CODE,IMPLICIT");
}
}
valid =!Dz.CT(settings.eu("CallbackUrl"));
if (!valid) {
// An empty callback is replaced with a loopback address, and an empty timeout with 60 below.
settings.bu("CallbackUrl","http://127.0.0.1/");
}
valid =!Dz.CT(settings.eu("timeout"));
if (!valid) {
settings.bu("timeout","60");
}
valid =!Dz.CT(settings.eu("proxy_auto"));
if (!valid) {
settings.bu("proxy_auto","FALSE");
}
else {
valid =Dz.CT(settings.eu("proxy_auto"))||Dz.ly(settings.eu("proxy_auto"),"TRUE")||Dz.ly(settings.eu("proxy_auto"),"FALSE");
if (!valid) {
throw new DS("proxy_auto should be set to one of these values: TRUE,FALSE");
}
}
valid =!Dz.CT(settings.eu(""));
if (!valid) {
settings.bu("proxy_authscheme","BASIC");
}
else {
valid =Dz.CT(settings.eu(""))||Dz.ly(settings.eu(""),"BASIC")||Dz.ly(settings.eu(""),"DIGEST")||Dz.ly(settings.eu(""),"PROPRIETARY")||Dz.ly(settings.eu(""),"NONE")||Dz.ly(settings.eu(""),"NTLM")||Dz.ly(settings.eu(""),"NEGOTIATE");
if (!valid) {
throw new DS("proxy_authscheme should be set to one of these values: BASIC,DIGEST,PROPRIETARY,NONE,NTLM,NEGOTIATE");
}
}
valid =!Dz.CT(settings.eu("proxy_ssltype"));
if (!valid) {
settings.bu("proxy_ssltype","AUTO");
}
else {
valid =Dz.CT(settings.eu("proxy_ssltype"))||Dz.ly(settings.eu("proxy_ssltype"),"AUTO")||Dz.ly(settings.eu("proxy_ssltype"),"ALWAYS")||Dz.ly(settings.eu("proxy_ssltype"),"NEVER")||Dz.ly(settings.eu("proxy_ssltype"),"TUNNEL");
if (!valid) {
throw new DS("proxy_ssltype should be set to one of these values: AUTO, ALWAYS, NEVER, TUNNEL");
}
}
valid =!Dz.CT(settings.eu("firewall_type"));
if (!valid) {
settings.bu("firewall_type","NONE");
}
else {
valid =Dz.CT(settings.eu("firewall_type"))||Dz.ly(settings.eu("firewall_type"),"NONE")||Dz.ly(settings.eu("firewall_type"),"TUNNEL")||Dz.ly(settings.eu("firewall_type"),"SOCKS4")||Dz.ly(settings.eu("firewall_type"),"SOCKS5");
if (!valid) {
throw new DS("firewall_type should be set to one of these values: NONE,TUNNEL,SOCKS4,SOCKS5");
}
}
// Defaults are applied before WUp.n and WDR.s run, so both see the filled-in values. The
// required-attribute checks come after them.
WUp.n(request ,settings );
WDR.s(settings );
valid =!Dz.CT(settings.eu("OAuthAuthorizationUrl"));
if (!valid) {
throw new gS("OAuthOps", "The attribute OAuthAuthorizationUrl is required by GetUserAuthorizationURL.");
}
// Either key is enough to pass, OAuthClientId or client_id.
valid =!Dz.CT(settings.eu("OAuthClientId"))||!Dz.CT(settings.eu("client_id"));
if (!valid) {
throw new gS("OAuthOps", "The attribute OAuthClientId is required by GetUserAuthorizationURL.");
}
WDj oauth =WDj.cx(settings);
oauth.cL(request );
fjX oauthParams =oauth.Xd();
// Extra parameters come from settings entries matching OAuthParam:*. In the loop, a key already
// present there wins over the same key from the OAuth object.
fjX extraParams =Dz.hz(settings ,"OAuthParam:*");
fLp keys =oauthParams.R();
while (keys.uq()) {
// An empty collection is created only when there is at least one OAuth parameter to copy, so with
// no entries on either side nG gets whatever Dz.hz returned.
valid =(extraParams)==(null );
if (valid) {
extraParams =new fjX();
}
object key =keys.ua();
valid =!extraParams.ContainsKey(key);
if (valid) {
extraParams.X(key ,oauthParams.h(key ));
}
}
oauth.nG(extraParams );
// The third argument is true here, and the handler below passes false. The built URL is stored as
// the request's url output.
string url =WDR.I(oauth ,request ,true );
request.Mr("url",url );
// AuthToken and AuthKey are written only when Dz.CT returns false for them.
valid =Dz.CT(oauth.z());
if (!valid) {
request.Mr("AuthToken",oauth.z());
}
valid =Dz.CT(oauth.Xk());
if (!valid) {
request.Mr("AuthKey",oauth.Xk());
}
// Only OAuth 1.0 copies every parameter back onto the request under an OAuthParam: name.
valid =!settings.eu("OAuthVersion").Equals("1.0");
if (!valid) {
fLp names =oauth.Xd().R();
while (names.uq()) {
string name =(string)names.ua();
// A colon counts only after the first character, so ":x" keeps its name, while "a:b" is passed to
// fjR.X with the position just after the colon.
valid =name.IndexOf(':')>0;
if (valid) {
name =fjR.X(name ,name.IndexOf(':')+1);
}
request.Mr("OAuthParam:"+name ,(string)oauth.Xd().h(name ));
}
}
// Called last, after every output value has been written to the request.
request.dk();
}
}

/// <summary>
/// Request handler for the authorization step. It requires authorize_url and client_id, checks the
/// remaining options, and passes the request to WDR.I with false.
/// </summary>
internal class WAq : jM {
public string HP() {
string result ="";
return result;
}
public void HM(fRY request){
bool valid =!Dz.CT(request.eq("authorize_url"));
if (!valid) {
throw new DS("authorize_url is required");
}
valid =!Dz.CT(request.eq("client_id"));
if (!valid) {
throw new DS("client_id is required");
}
valid =Dz.CT(request.eq("version"))||Dz.ly(request.eq("version"),"1.0")||Dz.ly(request.eq("version"),"2.0");
if (!valid) {
throw new DS("version should be set to one of these values: 1.0,2.0");
}
valid =Dz.CT(request.eq("sign_method"))||Dz.ly(request.eq("sign_method"),"HMAC-SHA1")||Dz.ly(request.eq("sign_method"),"RSA-SHA1")||Dz.ly(request.eq("sign_method"),"PLAINTEXT");
if (!valid) {
throw new DS("sign_method should be set to one of these values: HMAC-SHA1,RSA-SHA1,PLAINTEXT");
}
// The accepted grant_type literals here are Code and Implicit, unlike the
// CODE/PASSWORD/CLIENT/REFRESH set in WUi.
valid =Dz.CT(request.eq("grant_type"))||Dz.ly(request.eq("grant_type"),"Code")||Dz.ly(request.eq("grant_type"),"Implicit");
if (!valid) {
throw new DS("grant_type should be set to one of these values: Code,Implicit");
}
valid =Dz.CT(request.eq("proxy_auto"))||Dz.ly(request.eq("proxy_auto"),"TRUE")||Dz.ly(request.eq("proxy_auto"),"FALSE");
if (!valid) {
throw new DS("proxy_auto should be set to one of these values: TRUE,FALSE");
}
valid =Dz.CT(request.eq("")) || Dz.ly(request.eq(""),"BASIC") || Dz.ly(request.eq(""),"DIGEST") || Dz.ly(request.eq(""),"PROPRIETARY") || Dz.ly(request.eq(""),"NONE") || Dz.ly(request.eq(""),"NTLM") || Dz.ly(request.eq(""),"NEGOTIATE");
if (!valid) {
throw new DS("proxy_authscheme should be set to one of these values: BASIC,DIGEST,PROPRIETARY,NONE,NTLM,NEGOTIATE");
}
valid =Dz.CT(request.eq("proxy_ssltype"))||Dz.ly(request.eq("proxy_ssltype"),"AUTO")||Dz.ly(request.eq("proxy_ssltype"),"ALWAYS")||Dz.ly(request.eq("proxy_ssltype"),"NEVER")||Dz.ly(request.eq("proxy_ssltype"),"TUNNEL");
if (!valid) {
throw new DS("proxy_ssltype should be set to one of these values: AUTO, ALWAYS, NEVER, TUNNEL");
}
valid =Dz.CT(request.eq("firewall_type"))||Dz.ly(request.eq("firewall_type"),"NONE")||Dz.ly(request.eq("firewall_type"),"TUNNEL")||Dz.ly(request.eq("firewall_type"),"SOCKS4")||Dz.ly(request.eq("firewall_type"),"SOCKS5");
if (!valid) {
throw new DS("firewall_type should be set to one of these values: NONE,TUNNEL,SOCKS4,SOCKS5");
}
// As in WUi, defaults go onto the oauth object only after every request value has passed its
// check.
WDj oauth =WDj.cq(request);
valid =!Dz.CT(oauth.U());
if (!valid) {
oauth.U("1.0");
}
valid =!Dz.CT(oauth.E());
if (!valid) {
oauth.U("");
}
valid =!Dz.CT(oauth.Xt());
if (!valid) {
oauth.z("CODE");
}
valid =!Dz.CT(oauth.iv());
if (!valid) {
oauth.cU("FALSE");
}
valid =!Dz.CT(oauth.iL());
if (!valid) {
oauth.cH("BASIC");
}
valid =!Dz.CT(oauth.iY());
if (!valid) {
oauth.cJ("AUTO");
}
valid =!Dz.CT(oauth.iU());
if (!valid) {
oauth.cF("NONE");
}
// The return value of WDR.I is not used here.
WDR.I(oauth ,request ,false );
}
}

/// <summary>
/// Builds sign-in endpoint addresses from a cloud name, an optional tenant and a protocol version
/// number.
/// </summary>
internal class WAX {
/// <summary>
/// Matches the exact upper-case names CHINA, GERMANY, USGOVT and USGOVTDOD, where the two US names
/// share one host. Any other name gets the default host, and a null cloud throws.
/// </summary>
private static string GetLoginHost(string cloud) {
string host ="https://login.microsoftonline.com/";
bool other =!cloud.Equals("CHINA");
if (!other) {
host ="https://login.chinacloudapi.cn/";
}
else {
other =!cloud.Equals("GERMANY");
if (!other) {
host ="https://login.microsoftonline.de/";
}
else {
other =!cloud.Equals("USGOVT");
if (!other) {
host ="https://login.microsoftonline.us/";
}
else {
other =!cloud.Equals("USGOVTDOD");
if (!other) {
host ="https://login.microsoftonline.us/";
}
}
}
}
return host ;
}
/// <summary>
/// Example: for cloud CHINA, tenant "abc" and version 2, the result is the China host followed by
/// "abc/oauth2/v2.0/authorize".
/// </summary>
public static string K(string cloud, string tenant, int version) {
string url =GetOAuthBaseUrl(cloud ,tenant ,version )+"authorize";
return url ;
}
public static string A(string cloud, string tenant, int version) {
string url =GetOAuthBaseUrl(cloud ,tenant ,version )+"token";
return url ;
}
/// <summary>
/// The tenant segment is added only when Dz.CT returns false for the tenant. The version segment is
/// added only for version 2, so version 1 or 0 gives host/tenant/oauth2/.
/// </summary>
private static string GetOAuthBaseUrl(string cloud, string tenant, int version) {
string url =GetLoginHost(cloud );
bool flag =!Dz.CT(tenant);
if (flag) {
url =url +tenant +"/";
}
url +="oauth2/";
flag =!(version ==2);
if (!flag) {
url +="v2.0/";
}
return url ;
}
/// <summary>
/// Same host, tenant and version rules as GetOAuthBaseUrl, but with no oauth2/ segment. Version 2
/// gives host/tenant/v2.0/adminconsent.
/// </summary>
public static string Y(string cloud, string tenant, int version) {
string url =GetLoginHost(cloud );
bool flag =!Dz.CT(tenant);
if (flag) {
url =url +tenant +"/";
}
flag =!(version ==2);
if (!flag) {
url +="v2.0/";
}
url =url +"adminconsent";
return url ;
}
}

/// <summary>
/// Static tables for the connector, all filled once by the static constructor.
/// </summary>
internal class WAf {
public static ffW<string, Type> k ;
public static ffW<string, Type> n ;
public static Xjv y ;
public static string[] v ;
public static string[] crc ;
/// <summary>
/// Builds a linked chain in which each UY is constructed with the connection and the previous link,
/// and returns the outermost one (NY).
/// </summary>
public static UY h(tL connection, XjR mode) {
UY chain ;
// Only mode XjR.R puts fWe between XkD and Mf. Any other mode links Mf straight to XkD.
bool full =(mode)==(XjR.R);
if (full) {
UY first =new Xkt(connection ,null );
UY second =new XkD(connection ,first );
UY third =new fWe(connection ,second );
UY fourth =new Mf(connection ,third );
UY last =new NY(connection ,fourth );
chain =last ;
}
else {
UY first =new Xkt(connection ,null );
UY second =new XkD(connection ,first );
UY fourth =new Mf(connection ,second );
UY last =new NY(connection ,fourth );
chain =last ;
}
return chain ;
}
/// <summary>
/// Sets n to null, unlike k and y, which are created here.
/// </summary>
static WAf() {
k = new ffW<string, Type>();
n = null ;
y = new Xjv();
// Holds 23 function names: CONVERTCURRENCY, the 13 names in crc, and the aggregate and label names
// after them.
string[] functions = new string[]{"CONVERTCURRENCY","CALENDAR_MONTH","CALENDAR_QUARTER","CALENDAR_YEAR","DAY_IN_MONTH","DAY_IN_WEEK","DAY_IN_YEAR","DAY_ONLY","FISCAL_MONTH","FISCAL_QUARTER","FISCAL_YEAR","HOUR_IN_DAY","WEEK_IN_MONTH","WEEK_IN_YEAR","SUM","AVG","MIN","MINDATE","MAX","COUNT","COUNT_DISTINCT","TOLABEL","DISTINCT"};
v = functions;
// The 13 date-part names. All but DAY_ONLY are also registered through MS.X below.
string[] dateFunctions = new string[]{"CALENDAR_MONTH","CALENDAR_QUARTER","CALENDAR_YEAR","DAY_IN_MONTH","DAY_IN_WEEK","DAY_IN_YEAR","DAY_ONLY","FISCAL_MONTH","FISCAL_QUARTER","FISCAL_YEAR","HOUR_IN_DAY","WEEK_IN_MONTH","WEEK_IN_YEAR"};
crc= dateFunctions;
// Each entry stores a value under a numeric XjL key. The values are flags, types, name lists,
// format strings or shared objects.
y.D((XjL)110, true);
y.D((XjL)46, typeof(WAW));
y.D((XjL)56, true);
y.D((XjL)76, new string[]{"SOQL","ExternalIdColumn","SFRealtionshipType","JobId","RecordType","ColumnDelimiter","FilterScope"});
y.D((XjL)140, "*");
y.D((XjL)52, true);
y.D((XjL)146, "User,Password");
y.D((XjL)36, new string[]{"CreateReportSchema.RSB"});
y.D((XjL)74, new string[]{"yyyy-MM-dd\'T\'HH:mm:ss.fffZ","yyyy-MM-dd\'T\'HH:mm:ss.fffzzz"});
y.D((XjL)118, true);
y.D((XjL)83, typeof(Wtt));
y.D((XjL)27, new string[]{"DisplayName=label","InternalName=internal","SalesforceType=sf_type"});
y.D((XjL)29, new string[]{"DisplayName=label","DisplayNamePlural=labelPlural","InternalName=internal","SupportGetDeleted=SupportGetDeleted"});
y.D((XjL)93, new string[]{"SystemModstamp","LastModifiedDate","CreatedDate","LoginTime"});
y.D((XjL)92, true);
y.D((XjL)45, true);
// Stores the same array instance as v, not a copy.
y.D((XjL)103, v );
y.D((XjL)1, true);
y.D((XjL)64, XUX.R("RightJoin,RemoveDistinctIfColumnUnique,UniqueAlias"));
y.D((XjL)117, true);
y.D((XjL)78, new WAk());
y.D((XjL)114, Mo.i);
y.D((XjL)80, typeof(WtA));
y.D((XjL)58, new string[]{"User"});
// A query template with ${TIME_CHECK_COLUMN} and ${TABLE} placeholders, using MINDATE from the
// function list.
y.D((XjL)88, "SELECT MINDATE(${TIME_CHECK_COLUMN}) AS [Min] FROM ${TABLE}");
y.D((XjL)138, true);
y.D((XjL)144, true);
// Maps each upper-case operation name to the type that handles it. The 21 entries here are the
// only contents of k.
k.K("MELMETRO.SALESFORCEADOOPS.CREATETABLE", typeof(WAL));
k.K("MELMETRO.SALESFORCEADOOPS.ALTERTABLE", typeof(WAA));
k.K("MELMETRO.SALESFORCEADOOPS.DROPTABLE", typeof(WAo));
k.K("MELMETRO.SALESFORCEADOOPS.EXECUTEOPERATION", typeof(WAM));
k.K("MELMETRO.SALESFORCEADOOPS.CREATESCHEMA", typeof(WAv));
k.K("MELMETRO.SALESFORCEADOOPS.LISTCOLUMNS", typeof(WAz));
k.K("MELMETRO.SALESFORCEADOOPS.TESTCONNECTION", typeof(Wtv));
k.K("MELMETRO.SALESFORCEADOOPS.SELECT", typeof(WtR));
k.K("MELMETRO.SALESFORCEADOOPS.ADD", typeof(WAD));
k.K("MELMETRO.SALESFORCEADOOPS.UPDATE", typeof(WtL));
k.K("MELMETRO.SALESFORCEADOOPS.GETDELETED", typeof(WAp));
k.K("MELMETRO.SALESFORCEADOOPS.DELETE", typeof(WAj));
k.K("MELMETRO.SALESFORCEADOOPS.LISTTABLES", typeof(Wtf));
k.K("MELMETRO.SALESFORCEADOOPS.UPLOADATTACHMENT", typeof(Wtj));
k.K("MELMETRO.SALESFORCEADOOPS.UPLOADDOCUMENT", typeof(Wte));
k.K("MELMETRO.SALESFORCEADOOPS.DOWNLOADATTACHMENT", typeof(WAe));
k.K("MELMETRO.SALESFORCEADOOPS.DOWNLOADDOCUMENT", typeof(WAC));
k.K("MELMETRO.SALESFORCEADOOPS.GETFORMULAS", typeof(WAh));
k.K("MELMETRO.SALESFORCEADOOPS.QUERYBATCH", typeof(WtW));
k.K("MELMETRO.SALESFORCEADOOPS.CREATEREPORTSCHEMA", typeof(WAY));
k.K("MELMETRO.SALESFORCEADOOPS.LISTINDEXES", typeof(WtX));
// Registers 12 date functions, all with the same numeric arguments 11, 1, 1 and false.
MS.X(new YC("CALENDAR_MONTH", 11, 1, 1, false));
MS.X(new YC("CALENDAR_QUARTER", 11, 1, 1, false));
MS.X(new YC("CALENDAR_YEAR", 11, 1, 1, false));
MS.X(new YC("DAY_IN_MONTH", 11, 1, 1, false));
MS.X(new YC("DAY_IN_WEEK", 11, 1, 1, false));
MS.X(new YC("DAY_IN_YEAR", 11, 1, 1, false));
MS.X(new YC("FISCAL_MONTH", 11, 1, 1, false));
MS.X(new YC("FISCAL_QUARTER", 11, 1, 1, false));
MS.X(new YC("FISCAL_YEAR", 11, 1, 1, false));
MS.X(new YC("HOUR_IN_DAY", 11, 1, 1, false));
MS.X(new YC("WEEK_IN_MONTH", 11, 1, 1, false));
MS.X(new YC("WEEK_IN_YEAR", 11, 1, 1, false));
}
}
/// <summary>
/// Chooses the result column layout for a connection. My must set the connection before bG is
/// called.
/// </summary>
internal sealed class WAW : pX, ML {
	private tL connection;
	/// <summary>
	/// With usebulkapi true (it defaults to false), the 5-column layout is returned. Otherwise the
	/// 2-column Status/Id layout is returned.
	/// </summary>
	public XjU[] bG() {
		XjU[] columns;
		// A null connection would fail here on the NG call, so My has to come first.
		bool useDefault =!((te)((object)connection)).NG("usebulkapi",false);
		if (!useDefault) {
			columns = bulkColumns;
		}
		else {
			columns = defaultColumns;
		}
		return columns ;
	}
	/// <summary>
	/// Stores the connection that later bG calls read.
	/// </summary>
	public void My(tL value) {
		connection =value ;
	}
	public tL by() {
		tL result =connection;
		return result ;
	}
	private static XjU[] bulkColumns ;
	private static XjU[] defaultColumns ;
	/// <summary>
	/// Both arrays are built once and shared, so every caller of bG gets the same array instance.
	/// </summary>
	static WAW() {
		XjU[] columns =new XjU[]{new XjU("AffectedRows",16,255),new XjU("BatchId",16,30),new XjU("JobId",16,30),new XjU("TableName",16,255),new XjU("Id",16,255)};
		bulkColumns = columns ;
		columns = new XjU[]{new XjU("Status",16,30),new XjU("Id",16,30)};
		defaultColumns = columns ;
	}
}

/// <summary>
/// Override that chooses a result value per statement, based on the connection's usebulkapi
/// setting.
/// </summary>
internal sealed class WAk : XqM {
public WAk()
:
base(XqM.e) {
}
/// <summary>
/// Returns XqM.t when bulk mode is on and the statement's query has no table, or a table that
/// SupportsBulkApi rejects.
/// </summary>
public override int qe(tL connection, Xet statement) {
bool noBulk =!XqM.F(connection.qH("usebulkapi"),false);
int result ;
if (!noBulk) {
Xtz query =statement.D();
bool hasTable =!(query.s()==null );
if (!hasTable) {
result =XqM.t;
}
else {
XRW table =query.s();
bool supported =SupportsBulkApi(table.I());
if (!supported) {
result =XqM.t;
}
else {
result =base.qe(connection ,statement );
}
}
}
else {
// When bulk mode is off, the base class decides.
result =base.qe(connection ,statement );
}
return result ;
}
private bool SupportsBulkApi(string tableName) {
bool result =false;
return result ;
}
}
}
