/*
 * Fills an OAuth parameter node from a connection through a chain: AddOAuthParameters calls
 * AddTokenParameters, which ends by calling AddClientParameters, which ends by calling
 * AddJwtParameters. Access token, refresh token, scope and callback URL prefer a value already on
 * the node over the connection option. Most other settings are copied from the connection only
 * when non-empty. When neither a custom client id nor a secret is configured, embedded credentials
 * are decrypted on first use and cached back onto the connection, so the connection is written to
 * as well as read.
 */
using System;
namespace QueryEngine {
/// <summary>
/// The static class to operate OAuthParams object.
/// </summary>
internal class OAuthParameters {
#region Methods
/// <summary>
/// A public mutable static, so changing it alters the callback URL that every later
/// AddOAuthParameters call falls back to.
/// </summary>
public static string DefaultCallbackUrl = "http://localhost:33333";

/// <summary>
/// Initialize OAuthParams values from a specified connection object.
/// </summary>
public static void AddOAuthParameters(IResultSource connection, IDocumentNode parameters, string embeddedClientId, string embeddedClientSecret) {
AddTokenParameters(connection, parameters, embeddedClientId, embeddedClientSecret, DefaultCallbackUrl);
}
/// <summary>
/// Initialize OAuthParams values from a specified connection object.
/// </summary>
public static void AddTokenParameters(IResultSource connection, IDocumentNode parameters, string embeddedClientId, string embeddedClientSecret, string defaultCallbackUrl) {
// The node's own OAuthAccessToken wins and the connection option is the fallback; if both are
// empty, token is left unchanged.
bool isEmpty = StringUtil.IsNullOrEmpty(parameters.GetAttribute("OAuthAccessToken")); 
if (!isEmpty) { 
parameters.SetAttribute("token", parameters.GetAttribute("OAuthAccessToken")); 
}
else { 
isEmpty = StringUtil.IsNullOrEmpty(connection.GetOptionString("OAuthAccessToken")); 
if (!isEmpty) { 
parameters.SetAttribute("token", connection.GetOptionString("OAuthAccessToken")); 
}
}
// Same precedence for the refresh token: node first, then connection, otherwise unchanged.
isEmpty = StringUtil.IsNullOrEmpty(parameters.GetAttribute("OAuthRefreshToken")); 
if (!isEmpty) { 
parameters.SetAttribute("refresh_token", parameters.GetAttribute("OAuthRefreshToken")); 
}
else { 
isEmpty = StringUtil.IsNullOrEmpty(connection.GetOptionString("OAuthRefreshToken")); 
if (!isEmpty) { 
parameters.SetAttribute("refresh_token", connection.GetOptionString("OAuthRefreshToken")); 
}
}
// Always overwrites version, whatever the node held before.
parameters.SetAttribute("version", "2.0");
AddClientParameters(connection, parameters, embeddedClientId, embeddedClientSecret, defaultCallbackUrl);
}
/// <summary>
/// Initialize OAuthParams values from a specified connection object.
/// </summary>
public static void AddClientParameters(IResultSource connection, IDocumentNode parameters, string embeddedClientId, string embeddedClientSecret, string defaultCallbackUrl) {
// Scope is copied only when the node has none and the connection has one.
bool skip = !StringUtil.IsNullOrEmpty(parameters.GetAttribute("scope")) || StringUtil.IsNullOrEmpty(connection.GetOptionString("scope")); 
if (!skip) { 
parameters.SetAttribute("scope", connection.GetOptionString("scope")); 
}
// argument passed through connection is higher priority than persisted values.
skip = StringUtil.IsNullOrEmpty(connection.GetOptionString("OAuthLaunchBrowserCmd")); 
if (!skip) { 
parameters.SetAttribute("launch_browser_cmd", connection.GetOptionString("OAuthLaunchBrowserCmd")); 
}
// callback_url always ends up set: node CallbackUrl, else connection CallbackUrl, else
// defaultCallbackUrl; with neither set and the call coming from AddOAuthParameters, it becomes
// DefaultCallbackUrl.
skip = StringUtil.IsNullOrEmpty(parameters.GetAttribute("CallbackUrl")); 
if (!skip) { 
parameters.SetAttribute("callback_url", parameters.GetAttribute("CallbackUrl")); 
}
else { 
skip = StringUtil.IsNullOrEmpty(connection.GetOptionString("CallbackUrl")); 
if (!skip) { 
parameters.SetAttribute("callback_url", connection.GetOptionString("CallbackUrl")); 
}
else { 
parameters.SetAttribute("callback_url", defaultCallbackUrl); 
}
}
skip = StringUtil.IsNullOrEmpty(connection.GetOptionString("oauthclientid")); 
if (!skip) { 
parameters.SetAttribute("client_id", connection.GetOptionString("oauthclientid")); 
}
skip = StringUtil.IsNullOrEmpty(connection.GetOptionString("oauthclientsecret")); 
if (!skip) { 
parameters.SetAttribute("client_secret", connection.GetOptionString("oauthclientsecret")); 
}
// The embedded-credential branch runs only when both oauthclientid and oauthclientsecret are
// empty.
skip = !StringUtil.IsNullOrEmpty(connection.GetOptionString("oauthclientid")) || !StringUtil.IsNullOrEmpty(connection.GetOptionString("oauthclientsecret")); 
if (!skip) { 
// Throws when EvdeFenApp equals "CloudHub" (any case) unless UseEvdeFenCallback is true.
skip = !StringUtil.EqualsIgnoreCase(connection.GetOptionString("EvdeFenApp"), "CloudHub") || StringUtil.ToBoolean(parameters.GetAttribute("UseEvdeFenCallback"), false); 
if (!skip) { 
throw new CdcException("OAuthException", "Custom OAuth credentials must be specified."); 
}

string storedClientId = connection.GetOptionString("_embedded_clientid"); 
string storedClientSecret = connection.GetOptionString("_embedded_clientsecret"); 
byte[] key = new byte[] {
0, 0, 0, 0, 0, 0, 0 
}; 

string clientId = ""; 
string clientSecret = ""; 
skip = StringUtil.IsNullOrEmpty(embeddedClientId); 
if (!skip) { 
// Decryption runs only when an embedded id is supplied and nothing is cached; once cached, later
// embedded arguments are ignored and the stored pair is reused.
skip = !StringUtil.IsNullOrEmpty(storedClientId); 
if (!skip) { 
try { 
clientId = StringUtil.BytesToString(SymmetricCipher.Decrypt(StringUtil.BytesToString(key), embeddedClientId)); 
skip = StringUtil.IsNullOrEmpty(embeddedClientSecret); 
if (!skip) { 
// Without an embedded secret, an empty secret is cached alongside the id.
clientSecret = StringUtil.BytesToString(SymmetricCipher.Decrypt(StringUtil.BytesToString(key), embeddedClientSecret)); 
}
connection.SetOption("_embedded_clientid", clientId); 
connection.SetOption("_embedded_clientsecret", clientSecret); 
} catch(System.Exception ex) { 
// Any decryption failure becomes a CdcException with an empty code and the original message.
throw new CdcException("", StringUtil.GetMessage(ex)); 
}
} else { 
clientId = storedClientId; 
clientSecret = storedClientSecret; 
}
}
// With no embedded id, both are set to empty strings, overwriting nothing useful but still marking
// the node as IsEvdeFenOAuth.
parameters.SetAttribute("client_id", clientId); 
parameters.SetAttribute("client_secret", clientSecret); 
parameters.SetAttribute("IsEvdeFenOAuth", "true"); 
skip = !StringUtil.ToBoolean(parameters.GetAttribute("UseEvdeFenCallback"), false); 
// The caller's callback URL is moved into state and callback_url is replaced by the fixed
// redirect.
if (!skip) { 
parameters.SetAttribute("state", parameters.GetAttribute("callback_url")); 
parameters.SetAttribute("callback_url", "https://oauth.vendor.example/oauth/"); 
}
} else { 
// With custom credentials, a CloudHub app still goes through the fixed redirect, whatever
// UseEvdeFenCallback says.
skip = !StringUtil.EqualsIgnoreCase(connection.GetOptionString("EvdeFenApp"), "CloudHub"); 
if (!skip) { 
parameters.SetAttribute("IsEvdeFenOAuth", "true"); 
parameters.SetAttribute("state", parameters.GetAttribute("callback_url")); 
parameters.SetAttribute("callback_url", "https://oauth.vendor.example/oauth/"); 
}
}
skip = StringUtil.IsNullOrEmpty(connection.GetOptionString("")); 
if (!skip) { 
parameters.SetAttribute("authscheme", connection.GetOptionString("")); 
}
AddJwtParameters(connection, parameters);
}
/// <summary>
/// Initialize OAuthParams values from a specified connection object.
/// </summary>
public static void AddJwtParameters(IResultSource connection, IDocumentNode parameters) {
// oauth_use_jwt copied here may be overwritten with "true" by the scheme check below.
bool skip = StringUtil.IsNullOrEmpty(connection.GetOptionString("oauthusejwt")); 
if (!skip) { 
parameters.SetAttribute("oauth_use_jwt", connection.GetOptionString("oauthusejwt")); 
}
skip = StringUtil.IsNullOrEmpty(connection.GetOptionString("OAuthJWTIssuer")); 
if (!skip) { 
parameters.SetAttribute("jwt_issuer", connection.GetOptionString("OAuthJWTIssuer")); 
}
skip = StringUtil.IsNullOrEmpty(connection.GetOptionString("OAuthJWTSubject")); 
if (!skip) { 
parameters.SetAttribute("jwt_subject", connection.GetOptionString("OAuthJWTSubject")); 
}
skip = StringUtil.IsNullOrEmpty(connection.GetOptionString("OAuthJWTValidityTime")); 
if (!skip) { 
parameters.SetAttribute("jwt_validity_time", connection.GetOptionString("OAuthJWTValidityTime")); 
}
skip = StringUtil.IsNullOrEmpty(connection.GetOptionString("OAuthJWTCertType")); 
if (!skip) { 
parameters.SetAttribute("jwt_cert_store_type", connection.GetOptionString("OAuthJWTCertType")); 
}
string certStore = connection.GetOptionString("OAuthJWTCert"); 
skip = StringUtil.IsNullOrEmpty(certStore); 
if (!skip) { 
parameters.SetAttribute("jwt_cert_store", certStore); 
}
string authScheme = connection.GetOptionString(""); 
// Comparisons ignore case: OAuthJWT, or auto with a certificate store, enables both JWT flags; for
// example auto with no store skips both branches and sets nothing.
skip = !StringUtil.EqualsIgnoreCase(authScheme, "OAuthJWT") && (!StringUtil.EqualsIgnoreCase(authScheme, "auto") || StringUtil.IsNullOrEmpty(certStore)); 
if (!skip) { 
parameters.SetAttribute("oauth_use_jwt", "true"); 
parameters.SetAttribute("oauth_use_jwt_cert_store", "true"); 
} else { 
// AzureServicePrincipal with a store sets only the store flag, leaving oauth_use_jwt as copied
// above.
skip = !StringUtil.EqualsIgnoreCase(authScheme, "AzureServicePrincipal") || StringUtil.IsNullOrEmpty(certStore); 
if (!skip) { 
parameters.SetAttribute("oauth_use_jwt_cert_store", "true"); 
}
}
// Password and certificate subject are copied independently of the scheme checks.
skip = StringUtil.IsNullOrEmpty(connection.GetOptionString("OAuthJWTCertPassword")); 
if (!skip) { 
parameters.SetAttribute("jwt_cert_store_password", connection.GetOptionString("OAuthJWTCertPassword")); 
}
skip = StringUtil.IsNullOrEmpty(connection.GetOptionString("OAuthJWTCertSubject")); 
if (!skip) { 
parameters.SetAttribute("jwt_cert_subject", connection.GetOptionString("OAuthJWTCertSubject")); 
}
}
#endregion
}
}
