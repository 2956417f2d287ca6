/*
 * Obtains SharePoint app-only OAuth tokens. It takes the host from the URL input and requires a
 * client id and secret. It reads the realm and the resource client id from the server's
 * WWW-Authenticate challenge. It then configures an OAuthRequest against the access-control token
 * endpoint for that realm. The access token, refresh token and expiry are written as one output
 * row. GetRealm must run before the resource parameter is built, because it is the only place
 * resourceClientId is set.
 */
using System;
using System.Data.Common;
using System.Linq;

namespace SharePointConnector {
internal class OAuthAuthentication : ICommand {
/// <summary>
/// Set by GetRealm from the quoted client_id part of the challenge; it stays null if no such part
/// is found.
/// </summary>
private string resourceClientId;
public void Execute(IRequestContext request) {
string host = this.GetHostName(request.YY("url"));
string clientId = request.YY("OAuthClientId");
string clientSecret = request.YY("OAuthClientSecret");
string realm;
OAuthRequest oauth;
global::PropertyBag parameters;
bool flag = !ODataHelper.hY(host);
if (!flag) {
throw new FeedState("500", "Retrieving SharePoint host name failed.");
}
flag = !ODataHelper.hY(clientId) && !ODataHelper.hY(clientSecret);
if (!flag) {
throw new FeedState("500", "OAuthClientId and OAuthClientSecret must be specified for SharePointOAuth.");
}
realm = GetRealm(request, request.YY("url"));
flag = !ODataHelper.hY(realm);
if (!flag) {
throw new FeedState("500", "Retrieving SharePoint realm failed.");
}
oauth = OAuthRequest.cR(request);
oauth.jn("CLIENT");
// The OAuth client id is the app's client id joined to the realm, as clientId@realm.
oauth.B(clientId + "@" + realm);
oauth.L(clientSecret);
oauth.a(request.YY("CallbackUrl"));
OAuthRequest tokenRequest = oauth;
string format = tokenUrlFormat;
string[] parts = new string[1];
parts[0] = realm;
tokenRequest.H(ODataHelper.gg(format, parts));
parameters = new global::PropertyBag();
global::PropertyBag extraParameters = parameters;
string key = "resource";
parts = new string[5];
parts[0] = resourceClientId;
parts[1] = "/";
parts[2] = host;
parts[3] = "@";
parts[4] = realm;
// The resource parameter is resourceClientId/host@realm, for example id/host.example@realm.
extraParameters.S((object)key, (object)string.Concat(parts));
oauth.jL(parameters);
OAuthHelper.S(oauth, request, true, 0);
this.StoreTokens(request, oauth);
}
private string GetRealm(IRequestContext request, string url) {
PropertyBag settings = request.hP();
ODataHelper.Sc(request.hO(), settings, false);
HttpRequest httpRequest = new HttpRequest(settings, Capabilities.sg(request));
HttpExecutor executor = new HttpExecutor(httpRequest);
// Any exception from sending the Bearer request is swallowed so that the response headers can
// still be read afterwards.
try {
httpRequest.I("Bearer");
httpRequest.BI(url);
executor.G();
} catch (System.Exception) {
}
global::PropertyBag headers = executor.W();
PropertyEnumerator keys = headers.G();
string header = null;
string realm = null;
bool flag;
// Every header key is checked with Ko against "www-authenticate"; if several keys are accepted,
// the last one's value is used.
while (keys.gu()) {
string key = (string)keys.gA();
flag = !ODataHelper.Ko("www-authenticate", key);
if (!flag) {
header = (string)headers.S((object)key);
}
}
flag = ODataHelper.hY(header);
if (!flag) {
// The challenge is split on commas. A part starting with "Bearer realm=" (13 characters) gives the
// realm; one starting with "client_id=" (10 characters) gives the resource client id.
string[] parts = StringUtil.y(header, ",");
flag = parts == null || !(parts.Length > 0);
if (!flag) {
for (int index = 0; index < parts.Length; index++) {
string part = parts[index];
flag = !part.StartsWith("Bearer realm=");
if (!flag) {
realm = StringUtil.G(part, 13);
// A value that starts with a quote is cut with StringUtil.H from index 1 to Length-1, the span
// inside the quotes.
flag = !realm.StartsWith("\"");
if (!flag) {
realm = StringUtil.H(realm, 1, realm.Length - 1);
}
} else {
flag = !part.StartsWith("client_id=");
if (!flag) {
string value = StringUtil.G(part, 10);
flag = !value.StartsWith("\"");
if (!flag) {
resourceClientId = StringUtil.H(value, 1, value.Length - 1);
}
}
}
}
}
}
return realm;
}
private string GetHostName(string url) {
int schemeIndex = url.IndexOf("//");
int colonIndex, slashIndex;
string host;
bool flag = schemeIndex == -1;
if (!flag) {
colonIndex = url.IndexOf(':', schemeIndex + 2);
slashIndex = url.IndexOf('/', schemeIndex + 2);
flag = !(colonIndex == -1);
if (!flag) {
host = slashIndex == -1 ? StringUtil.G(url, schemeIndex + 2) : StringUtil.H(url, schemeIndex + 2, slashIndex);
} else {
host = StringUtil.H(url, schemeIndex + 2, slashIndex);
}
} else {
host = null;
}
return host;
}
private void StoreTokens(IRequestContext request, OAuthRequest oauth) {
request.bA("OAuthAccessToken", oauth.Ag());
// The refresh token and expires_in values are read by key from the bag returned by Ai().
request.bA("OAuthRefreshToken", (string)oauth.Ai().S((object)"refresh_token"));
request.bA("ExpiresIn", (string)oauth.Ai().S((object)"expires_in"));
request.hs();
}
public string GetDefaultOutput() {
string output = null;
return output;
}
private string tokenUrlFormat = "https://accounts.accesscontrol.windows.net/{0}/tokens/OAuth/2";
}
}
