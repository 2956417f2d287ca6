/*
 * Builds the user authorization URL for OAuth. TI copies the caller's inputs onto a working
 * attribute set, merges connection settings through LqS.P, checks two required attributes,
 * prepares an Lqw from them and asks Lqa.M for the URL. The URL and any token and secret the Lqw
 * holds are written back as outputs. For version 1.0, each extra parameter is written as well, all
 * before the final internalop.EN call. Sb returns the fixed descriptor.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using EvdeFen.ODBCm;

namespace djo160m {
	internal class LqT : Dk {

		/// <summary>
		/// Obtain information about this operation.
		/// </summary>
		/// <returns></returns>
		public string Sb()
		{
			// Attribute names are concatenated as separate literals. They are the same keys TI
			// reads with GetAttr, such as OAuthAuthorizationUrl, OAuthClientId and OAuthVersion.
			string info = "<rsb:info desc='Generates the user authorization URL. OAuth 2.0 will not access the network in this operation.'><ns name=http://www.melmetro.com/ns?OauthOps/v2/><input name='" + "OAuthAuthorizationUrl" + "'  desc='The URL to allow user authorization.' /><input name='" + "OAuthClientId" + "'          desc='The client Id.' /><input name='" + "OAuthVersion" + "'           desc='The OAuth version.' values='1.0,2.0' default='1.0' /><input name='" + "CallbackUrl" + "'            desc='The callback URL.' default='http://127.0.0.1/' /><input name='" + "OAuthClientSecret" + "'      desc='The client secret. Required for OAuth 1.0.'/><input name='" + "OtherOptions" + "'           desc='Other options to control the behavior of OAuth.'/><input name='" + "OAuthParam:*" + "'           desc='Other parameters. OAuth 1.0 only.'/><input name='" + "OAuthRequestTokenUrl" + "'   desc='The request URL. Required for OAuth 1.0. OAuth 1.0 only.'/><input name='" + "SignMethod" + "'             desc='The signature method used to calculate the signature for OAuth 1.0.' values='HMAC-SHA1,RSA-SHA1,PLAINTEXT' default='HMAC-SHA1' /><input name='" + "Cert" + "'                   desc='Path for the personal certificate PFX file. OAuth 1.0 only.' /><input name='" + "CertPassword" + "'           desc='Personal certificate password. OAuth 1.0 only.' /><input name='" + "ResponseType" + "'           desc='The desired authorization grant type. OAuth 2.0 only.' values='CODE,IMPLICIT' default='CODE' /><input name='" + "timeout" + "'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='" + "proxy_server" + "'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='" + "proxy_auto" + "'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='" + "proxy_port" + "'        desc='Port number of the proxy server.' source='proxy_port' /><input name='" + "proxy_user" + "'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='" + "proxy_password" + "'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='" + "proxy_authscheme" + "'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='" + "proxy_authtoken" + "'   desc='The proxy authentication token.' /><input name='" + "proxy_ssltype" + "'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='" + "firewall_server" + "'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='" + "firewall_port" + "'     desc='Port number of the firewall.' source='firewall_port' /><input name='" + "firewall_user" + "'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='" + "firewall_password" + "' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='" + "firewall_type" + "'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=logfile                  desc='Specifies a file where the request and response XML are logged.'/><output name='" + "Url" + "'                   desc='The URL used to authorize the user.'/><output name='" + "OAuthAccessToken" + "'      desc='The request token. OAuth 1.0 only.'/><output name='" + "OAuthTokenSecret" + "'      desc='The request token secret. OAuth 1.0 only.'/><output name='" + "OAuthParam:*" + "'          desc='Other parameters sent from the server. OAuth 1.0 only.'/></rsb:info>";
			return info;
		}

		/// <summary>
		/// Execute the operation.
		/// </summary>
		/// <param name="internalop"></param>
		public void TI(LaM internalop)
		{
			// op receives the inputs through CopyFrom, and every later step reads and changes op
			// rather than EC.
			LHw op = internalop.EE();
			op.CopyFrom(internalop.EC());

			// The connection merge runs before the required-attribute checks, so an OAuthClientId
			// supplied only by the connection still passes them. Lqa.R then sees the merged op.
			LqS.P(internalop, op);
			Lqa.R(op);

			if (LFO.yR(op.GetAttr("OAuthAuthorizationUrl")))
			{
				// Either missing attribute stops the operation before any Lqw is built. The
				// message names GetUserAuthorizationURL.
				throw new Law("OAuthOps", "The attribute OAuthAuthorizationUrl is required by "+"GetUserAuthorizationURL"+".");
			}
			if (LFO.yR(op.GetAttr("OAuthClientId")))
			{
				throw new Law("OAuthOps", "The attribute OAuthClientId is required by "+"GetUserAuthorizationURL"+".");
			}

			// The Lqw is built from op and then given internalop and the OAuthParam:* values
			// gathered from op, in that order.
			Lqw oauthbase = Lqw.Qh(op);
			oauthbase.QO(internalop);
			oauthbase.Sa(LFO.Ia(op, "OAuthParam:*"));
			

			// The returned string becomes the url output; true is passed as the third argument.
			string user_authorization_url = Lqa.M(oauthbase, internalop, true);
			internalop.CT("url", user_authorization_url);

			// Token and secret outputs are written only when LFO.yR is false for the values from
			// Lv and LL.
			if (!LFO.yR(	oauthbase.Lv())) 
			{
				internalop.CT("OAuthAccessToken", oauthbase.Lv());
			}
			if (!LFO.yR(	oauthbase.LL())) 
			{
				internalop.CT("OAuthTokenSecret", oauthbase.LL());
			}

			// Only the exact string 1.0 takes this branch. 2.0, or a value such as 1, skips the
			// OAuthParam outputs.
			if (op.GetAttr("OAuthVersion").Equals("1.0")) 
			{
				LUC parameters = oauthbase.Lg().c();
				// The loop runs while Ew returns true and takes one key per pass from EJ. Each
				// key's value is looked up through Lg().a and written as OAuthParam: plus the key,
				// so oauth_callback_confirmed becomes OAuthParam:oauth_callback_confirmed.
				for(;parameters.Ew();) {
					string key = (string)parameters.EJ();
					internalop.CT("OAuthParam:"+key, (string)oauthbase.Lg().a(key));
				}
			}

			
			internalop.EN();
		}
	}
}
