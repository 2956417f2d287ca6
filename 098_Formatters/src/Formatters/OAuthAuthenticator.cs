/*
 * Runs the HubSpot OAuth 2.0 implicit-grant flow and returns the resulting tokens. Authenticate
 * configures an OAuthClient with the client id, the authorization URL, the result messages and a
 * callback URL. The portal id and scope are added as extra request parameters.
 * OAuthHelper.ProcessOAuth then drives the exchange, and the expiry, access token and refresh
 * token are pushed as one output row. GetInfoXml describes these inputs and outputs, along with
 * shared timeout, proxy, firewall and certificate settings.
 */
namespace Formatters {
internal class OAuthAuthenticator : ICommand {
    /// <summary>
    /// Returns a fixed descriptor string. Its portalid, scope and callbackurl inputs and its three
    /// outputs use the same names that Authenticate reads and pushes, so renaming one side alone
    /// breaks the mapping.
    /// </summary>
    public string GetInfoXml() {
      LogBuilder sb = new LogBuilder();
      sb.AddRaw("<rsb:info desc='Authenticate to HubSpot. Gets the OAuth Token given the oauth client id and oauth client secret.'>");
      sb.AddRaw("<input name='oauth_client_id' desc='The consumer key for your Intuit Partner Platform app.'/>");
      sb.AddRaw("<input name='oauth_client_secret' desc='The consumer secret key for your Intuit Partner Platform app.'/>");
      sb.AddRaw("<input name='portalid' desc='The HubSpot PortalId you are authenticating to.' required='true'/>");
      sb.AddRaw("<input name='scope' desc='The scope or permissions you are requesting.'/>");
      sb.AddRaw("<input name='callbackurl' desc='The oauth callback url.' default='http://localhost'/>");
      sb.AddRaw("<output name='expiresin' desc='When the token will expire.'/>");
      sb.AddRaw("<output name='oauthaccesstoken' desc='The access token.'/>");
      sb.AddRaw("<output name='oauthrefreshtoken' desc='The refresh token.'/>");
      sb.AddRaw("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
      sb.AddRaw("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
      sb.AddRaw("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
      sb.AddRaw("<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>");
      sb.AddRaw("</rsb:info>");
      return sb.ToString();
    }

    public void Authenticate(ConnectionHandle context) {
      OAuthClient auth = new OAuthClient();
      // Protocol version and grant type are set before any other client setting.
      auth.SetProtocolVersion("2.0");
      auth.SetGrantType("implicit");
      auth.SetConsumerKey(context.Get("oauth_client_id"));
      // The portal id and scope go to the client under the keys portalId and scope. Note that
      // portalId differs in case from the portalid input read here.
      NameMap props = new NameMap();
      props.AddOrUpdate("portalId", context.Get("portalid"));
      props.AddOrUpdate("scope", context.Get("scope"));
      auth.SetNonOAuthReqParams(props);
      auth.SetRequestTokenURL("https://app.hubspot.com/auth/authenticate/");
      auth.SetSuccessMessage("HubSpot Authorization Successful!");
      auth.SetFailureMessage("HubSpot Authorization Failed!");
      // An unset or empty callbackurl falls back to the local host address, the same default the
      // descriptor advertises, so the callback is never left empty.
      if (!HttpUtil.IsUnset(context.Get("callbackurl"))) {
        auth.SetCallbackURL(context.Get("callbackurl"));
      } else {
        auth.SetCallbackURL("http://localhost");
      }
      // The token getters below are read only after this call returns.
      OAuthHelper.ProcessOAuth(auth, context, true, 1);
      // The expiry is concatenated onto an empty string so that its text form is what gets pushed.
      context.PushAttribute("expiresin", "" + auth.GetAccessTokenExpires());
      context.PushAttribute("oauthaccesstoken", auth.GetConsumerToken());
      // oauthrefreshtoken is filled from GetConsumerSecret after the flow, and oauthaccesstoken
      // from GetConsumerToken.
      context.PushAttribute("oauthrefreshtoken", auth.GetConsumerSecret());
      // The three attributes form a single row, which FinishPush closes.
      context.FinishPush();
    }
  }
}
