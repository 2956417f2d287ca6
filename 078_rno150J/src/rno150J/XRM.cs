/*
 * Produces the descriptor and the output for the step that builds a user authorization URL. ea
 * lists timeout, proxy, firewall, certificate, callback and client credential inputs, along with
 * the url, token and secret_key outputs. ht builds an XRZ from the same input, gets the URL from
 * XYF.T, requires a client ID and secret, and adds the three outputs before a single BL call.
 */
using System.Linq;

namespace rno150J
{
    class XRM : vb
    {
        /// <summary>
        /// The inputs declared here include the names that XRZ's constructor and ht read directly,
        /// such as oauth_client_id, oauth_client_secret and callbackurl.
        /// </summary>
        public string ea()
        {
            XOW sb = new XOW();
            // The output names declared here (token, secret_key) are the keys that ht
            // pushes.
            sb.CB("<rsb:info desc='Generate user authorization url. Only available for OAUTH v1.0.'>");
            sb.CB("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
            sb.CB("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
            sb.CB("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
            sb.CB("<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>");
            sb.CB("<input name='callbackurl' desc='For OAuth 1.0a compliance, The value you specify here will be used as the URL a user is redirected to should they approve your application&apos;s access to their account.' />");
            sb.CB("<input name='oauth_client_id' desc='The consumer key for your twitter app.'/>");
            sb.CB("<input name='oauth_client_secret' desc='The consumer secret key for your twitter app.'/>");

            sb.CB("<output name='url' desc='The URL used to be user authorization.'/>");
            sb.CB("<output name='token' desc='The request token.'/>");
            sb.CB("<output name='secret_key' desc='The request token secret.'/>");
            sb.CB("</rsb:info>");
            string ret = sb.ToString();

            return ret;
        }

        public void ht(XqY i)
        {
            XRZ a = new XRZ(i);
            // XYF.T runs before the credential check, so it is reached even when oauth_client_id
            // or oauth_client_secret is empty. The XUW is thrown only afterwards, and in that case
            // nothing is added to i.
            string url = XYF.T(a, i, true);

            if (XUG.DB(i.Bg("oauth_client_id")) || XUG.DB(i.Bg("oauth_client_secret"))) {
                throw new XUW("An OAuth Client ID and OAuth Client Secret must be specified.");
            }
            i.nh("url", url);
            // The token and secret are read from a after XYF.T returns, so they reflect whatever
            // that call left on a. Before that call, XRZ's constructor filled them from the token
            // and secret_key inputs unless authmode was APP.
            i.nh("token", a.LK());
            i.nh("secret_key", a.Lp());
            i.BL();
        }
    }
}
