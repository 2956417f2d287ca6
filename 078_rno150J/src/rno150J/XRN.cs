/*
 * Runs the QuickBooks OAuth authorization step and returns the resulting tokens as outputs. ht
 * checks for a client id and secret, configures an XRZ with success and failure page texts, and
 * calls XYF.d in one of two modes chosen by authmode. After that call it copies into J the tokens
 * from XRZ, a fixed expiry and, when present, the realmId. Unlike the other operations here, it
 * does not derive from XRU and opens no XYH itself. ea returns the descriptor text for these
 * inputs.
 */
using System;
using EvdeFen.Remote.SDK;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using System.ServiceProcess;
using EvdeFen.Remote.SDK.Util;

namespace rno150J
{
	class XRN : vb
	{
		public string ea()
		{
			XOW a = new XOW();
			a.CB("<rsb:info desc='Authenticate to QuickBooks Intuit Partner Platform services. Gets the OAuth Token given a the oauth client id and oauth client secret.'>");
			a.CB("<input name='auth_url' desc='The authorization url. for the service.' default='https://appcenter.intuit.com/Connect/Begin'/>");
			a.CB("<input name='verifier' desc='The verifier code. Only available for OAUTH v1.0.'/>");
			a.CB("<input name='token' desc='The request token. Only available for OAUTH v1.0.'/>");
			a.CB("<input name='secret_key' desc='The request token secret. Only available for OAUTH v1.0.'/>");
			a.CB("<input name='oauth_client_id' desc='The consumer key for your Intuit Partner Platform app.'/>");
			a.CB("<input name='oauth_client_secret' desc='The consumer secret key for your Intuit Partner Platform app.'/>");
			a.CB("<input name='authmode' desc='The mode to get auth request. If you choose the App mode, you do not need specify the verifier, token, secret_key both. It will launch your browser and auth your account. Only available for OAUTH v1.0.' values='App,Web' def='Web'/>");
			a.CB("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
			a.CB("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
			a.CB("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
			a.CB("<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>");
			a.CB("</rsb:info>");
			string result = a.ToString();
			return result;
		}
		public void ht(XqY J) {
			if (XUG.H()) {
				XUG.ie(J, null);
			}
			XRZ oaut = new XRZ(J);
			// Both the client id and the client secret are required in either mode; if either
			// check fails, the method stops before XYF.d is called.
			if ((XUG.DB(J.Bg("oauth_client_id")) || XUG.DB(J.Bg("oauth_client_secret"))))
			{
				throw new XUW("A OAuth Client ID and OAuth Client Secret must be specified.");
			}

			// authmode defaults to Web and is uppercased, so app, App and APP all select the
			// browser mode; any other value falls through to the Web branch.
			string text = XUG.Ci(J.Bg("authmode"), "Web").ToUpper();
			oaut.aK("QuickBooks Authorization Successful!");
			oaut.aE("QuickBooks Authorization Failed!");
			// callbackOrPin is always true here and is passed unchanged to both XYF.d calls.
			Boolean callbackOrPin = true;
			if (text.Equals("APP")) {
				// An empty callback is passed when callbackurl is not given, so oaut.z always
				// receives a value in App mode.
				if (!XUG.DB(J.Bg("callbackurl"))) {
					oaut.z(J.Bg("callbackurl"));
				} else {
					oaut.z("");
				}
				XYF.d(oaut, J, callbackOrPin, 1);
			} else {
				// Web mode needs an existing request token and its secret to be supplied as
				// inputs.
				if ((XUG.DB(J.Bg("token")) || XUG.DB(J.Bg("secret_key"))))
				{
					throw new XUW("A token/token_secret must be specified.");
				}

				XYF.d(oaut, J, callbackOrPin, 0);
			}

			// expiresin is always set to this fixed value; it is not read from oaut.
			long defaultexpireperiods = 15552000L;
			J.nh("expiresin", string.Concat(defaultexpireperiods));
			J.nh("oauthaccesstoken", oaut.LK());
			J.nh("oauthaccesstokensecret", oaut.Lp());
			// The refresh token output is filled from oaut.LK(), the same call that supplies
			// oauthaccesstoken.
			J.nh("oauthrefreshtoken", oaut.LK());
			// companyid is written only when realmId is among the values that oaut.Lf() holds.
			if (oaut.Lf().ContainsKey("realmId")) {
				J.nh("companyid", (string) oaut.Lf().j("realmId"));
			}

			// J.BL() is called once, after all the outputs are set.
			J.BL();
		}
	}
}
