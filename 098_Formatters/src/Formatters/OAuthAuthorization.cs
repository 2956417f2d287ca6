/*
 * Describes and performs the first step of a HubSpot OAuth authorization. GetAuthorizationInfo
 * returns an rsb:info text that lists inputs and outputs. GenerateAuthorizationUrl reads five of
 * those inputs from a ConnectionHandle and builds the authorization URL from them. The input names
 * it reads must stay in step with the names declared in the info text.
 */
namespace Formatters {
internal class OAuthAuthorization : ICommand {
public string GetAuthorizationInfo() {
// The strings go to the builder's xa in this order, and its ToString result is returned. New input
// or output elements belong between the opening and closing rsb:info strings so that they stay
// inside that element.
LogBuilder builder = new LogBuilder();
builder.xa("<rsb:info desc='Generate user authorization url. Only available for OAUTH v1.0.'>");
builder.xa("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
builder.xa("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
builder.xa("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
builder.xa("<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>");

// These five required inputs are exactly the names that GenerateAuthorizationUrl reads through
// context.bV. Renaming one here means renaming it there as well.
builder.xa("<input name='callbackurl' desc='For OAuth 1.0a compliance, The value you specify here will be used as the URL a user is redirected to should they approve your application&apos;s access to their account.' required='true' />");
builder.xa("<input name='portalid' desc='The HubSpot PortalId you are authenticating to.' required='true'/>");
builder.xa("<input name='scope' desc='The scope or permissions you are requesting.' required='true'/>");
builder.xa("<input name='oauth_client_id' desc='The consumer key for your twitter app.' required='true'/>");
builder.xa("<input name='oauth_client_secret' desc='The consumer secret key for your twitter app.'  required='true'/>");
// This output name matches the key that GenerateAuthorizationUrl passes to context.ny.
builder.xa("<output name='url' desc='The URL used to be user authorization.'/>");
builder.xa("<output name='token' desc='The request token.'/>");
builder.xa("<output name='secret_key' desc='The request token secret.'/>");

builder.xa("</rsb:info>");
string info = builder.ToString();
return info;
}

public void GenerateAuthorizationUrl(ConnectionHandle context) {
// The base ends in a question mark. The first parameter is therefore appended without an
// ampersand, and each later one begins with one.
string url = "https://app.hubspot.com/auth/authenticate/?";
// Each input value goes through HttpUtil.Ts before it is appended. Query names differ from input
// names: oauth_client_id goes out as client_id, callbackurl as redirect_uri and portalid as
// portalId. The result has the shape
// ...?client_id=…&client_secret=…&redirect_uri=…&portalId=…&scope=….
url = url + "client_id=" + HttpUtil.Ts(context.bV("oauth_client_id"));
url = url + "&client_secret=" + HttpUtil.Ts(context.bV("oauth_client_secret"));
url = url + "&redirect_uri=" + HttpUtil.Ts(context.bV("callbackurl"));
url = url + "&portalId=" + HttpUtil.Ts(context.bV("portalid"));
url = url + "&scope=" + HttpUtil.Ts(context.bV("scope"));
// The URL is handed to the context under the name url, which is the declared output. bx is called
// last, after that hand-over.
context.ny("url", url);
context.bx();
}
}
}
