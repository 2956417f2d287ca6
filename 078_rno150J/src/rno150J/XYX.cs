/*
 * Renews an access token with a GET to the reconnect endpoint and passes the new token, its secret
 * and an expiresin value to d.nh, then calls d.BL. ht wraps r so that any failure comes out as an
 * XUW, and afterwards calls req.f() unless req.S() returns true. r sets expiresin before the
 * response is parsed, then reads the token and secret from fixed paths. If that fails, r looks for
 * an error message under two response roots and otherwise uses the raw response.
 */
using System;

namespace rno150J {
	/// <summary>
	/// Represents an operation that renews the Access Token via the /Reconnect endpoint
	/// </summary>
	internal class XYX : XRU, vb {
		
		public XYX() {
		}

		/// <summary>
		/// Executes the request
		/// </summary>
		/// <param name="cfg"></param>
		public void ht(XqY cfg)
		{
            this.d = cfg;
			XYH req = new XYH(this.d.Bn());
			try {
				r(req);
			}
			catch (Exception ex) {
				// Any exception, including the XUW thrown by r, is rewrapped through XUG.Wx, so
				// callers of ht only see XUW.
				throw new XUW(XUG.Wx(ex));
			}
			finally {
				// This runs after success and failure alike; req.f() is called only when req.S()
				// returns false.
				bool tempB = req.S();
				if (!tempB)
				{
					req.f();
				}

			}
		}

		/// <summary>
		/// Executes the request
		/// </summary>
		/// <param name="req"></param>
		private void r(XYH req)
		{
			string tempStr = "";
			this.K(true);
			string endPointStr = "https://appcenter.intuit.com/api/v1/connection/reconnect";
			// The response text is kept in tempStr because the error path below falls back to it.
			tempStr = u(req, "GET", endPointStr, new XFA(), this.d.Bg("qbedition"), "");
			// 31104000 / 2 gives 15552000. It is passed to nh before the response is checked, so
			// expiresin is set even when the renewal then fails.
			long langTime = 31104000L / 2;
            this.d.nh("expiresin", langTime.ToString());

            vX tempXs = new vX();
			try {
				tempXs.vM(tempStr);
				// An exception while reading either the token path or the secret path lands in the
				// catch below, which turns it into an XUW with whatever error text can be found.
				tempXs.Q("/ReconnectResponse/OAuthToken");
                this.d.nh("oauthaccesstoken", tempXs.X());
				tempXs.Q("/ReconnectResponse/OAuthTokenSecret");
                this.d.nh("oauthaccesstokensecret", tempXs.X());
                this.d.BL();
			} catch (Exception ex)
			{
				
				string tempEx = "";
				// Each lookup is tried on its own and its failure ignored. A message under
				// /PlatformResponse replaces one found under /ReconnectResponse, and if XUG.DB
				// flags the result the raw response text is used.
				try {
					tempXs.Q("/ReconnectResponse/ErrorMessage/");
					tempEx = tempXs.X();
				}
				catch (Exception eex) {
				}

				try {
					tempXs.Q("/PlatformResponse/ErrorMessage/");
					tempEx = tempXs.X();
				}
				catch (Exception eex) {
				}

				if (XUG.DB(tempEx))
				{
					tempEx = tempStr;
				}

				throw new XUW("Invalid response or error detected when attempting to renew the Access Token: " + tempEx);
			}

		}

		/// <summary>
		/// Returns the operation info.
		/// </summary>
		/// <returns></returns>
		public string ea()
		{
			XOW sb = new XOW();
			// The outputs listed here match the three names r passes to nh: oauthaccesstoken,
			// oauthaccesstokensecret and expiresin.
			sb.CB("<rsb:info desc='Renews an access token. This will effectively make a request to get a new access token which will replace one that will expire soon. The Access Token used in this request will stop working on a successful response.'>");
			sb.CB(XRU.a);
			sb.CB(XRU.t);
			sb.CB(XRU.n);
			sb.CB(XRU.h);
			sb.CB(XRU.e);
			sb.CB("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
			sb.CB("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
            sb.CB("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
            sb.CB("<output name='oauthaccesstoken' desc='The new access token.'/>");
            sb.CB("<output name='oauthaccesstokensecret' desc='The new access token secret.'/>");
            sb.CB("<output name='expiresin' desc='When the new token expires.'/>");
			sb.CB("</rsb:info>");
			string data = sb.ToString();
			return data;
		}

	}

}
