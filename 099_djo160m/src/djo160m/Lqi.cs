/*
 * Exchanges or refreshes an OAuth access token. TI copies the caller's inputs onto a working
 * attribute set, merges connection settings through LqS.P, requires OAuthAccessTokenUrl, prepares
 * an Lqw and hands it to Lqa.q in App or Web mode. Afterwards the Lqw's token, secret and returned
 * parameters are written as outputs, with expires_in and refresh_token given their own output
 * names. App mode is refused when IsHttpContextAvailable finds a current HTTP context by
 * reflection.
 */
using System;
using System.IO;
using System.Data;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using EvdeFen.ODBCm;

namespace djo160m {
	internal class Lqi : Dk {
		internal static char[] Vk;

		/// <summary>
		/// Obtain information about this operation.
		/// </summary>
		/// <returns></returns>
		public string Sb()
		{
			string info = "<rsb:info desc='For OAuth 1.0, exchange a request token for an access token. For OAuth 2.0, get an access token or get a new access token with the refresh token.'><ns name=http://www.melmetro.com/ns?OauthOps/v2/><input name='" + "AuthMode" + "'                 desc='The OAuth authentication flow. OAuth 2.0 only. If you choose the App mode, this operation will launch your browser and prompt you to authenticate with your account credentials. Set this parameter to Web to authenticate a Web app.' def='APP'/><input name='" + "OAuthAccessTokenUrl" + "'      desc='The URL to get the access token.' /><input name='" + "Verifier" + "'                 desc='The verifier code.'/><input name='" + "OAuthVersion" + "'             desc='The OAuth version.'  values='1.0,2.0' default='1.0'/><input name='" + "OAuthClientId" + "'            desc='The client Id.'/><input name='" + "OAuthClientSecret" + "'        desc='The client secret.'/><input name='" + "OAuthRefreshToken" + "'        desc='A token that may be used to obtain a new access token.'/><input name='" + "CallbackUrl" + "'              desc='The callback URL.' /><input name='" + "OtherOptions" + "'             desc='Other options to control the behavior of OAuth.'/><input name='" + "OAuthParam:*" + "'             desc='Other parameters.'/><input name='" + "OAuthAuthorizationUrl" + "'    desc='The URL to allow user authorization.'/><input name='" + "OAuthAccessToken" + "'         desc='The request token. OAuth 1.0 only.'/><input name='" + "OAuthAccessTokenSecret" + "'   desc='The request token secret. OAuth 1.0 only.'/><input name='" + "SignMethod" + "'               desc='The signature method used to calculate the signature for OAuth 1.0.' values='HMAC-SHA1,PLAINTEXT' default='HMAC-SHA1' /><input name='" + "OAuthRequestTokenUrl" + "'     desc='The request URL. Required for OAuth 1.0. OAuth 1.0 only.'/><input name='" + "Cert" + "'                     desc='Path for the PFX personal certificate file. OAuth 1.0 only.' /><input name='" + "CertPassword" + "'             desc='Personal certificate password. OAuth 1.0 only.' /><input name='" + "GrantType" + "'                desc='Authorization grant type. OAuth 2.0 only.' values='CODE,PASSWORD,CLIENT,REFRESH' default='CODE' /><input name='" + "PostData" + "'                 desc='The HTTP POST data.'/><input name='" + "timeout" + "'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='" + "proxy_server" + "'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='" + "proxy_auto" + "'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='" + "proxy_port" + "'        desc='Port number of the proxy server.' source='proxy_port' /><input name='" + "proxy_user" + "'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='" + "proxy_password" + "'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='" + "proxy_authscheme" + "'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='" + "proxy_authtoken" + "'   desc='The proxy authentication token.' /><input name='" + "proxy_ssltype" + "'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='" + "firewall_server" + "'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='" + "firewall_port" + "'     desc='Port number of the firewall.' source='firewall_port' /><input name='" + "firewall_user" + "'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='" + "firewall_password" + "' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='" + "firewall_type" + "'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=logfile                   desc='Specifies a file where the request and response XML are logged.'/><output name='" + "OAuthAccessToken" + "'        desc='The access token.'/><output name='" + "OAuthTokenSecret" + "'        desc='The access token secret.'/><output name='" + "OAuthRefreshToken" + "'       desc='A token that may be used to obtain a new access token.'/><output name='" + "ExpiresIn" + "'               desc='The remaining lifetime on the access token.'/><output name='" + "OAuthParam:*" + "'            desc='Other parameters sent from the server.'/></rsb:info>";
			return info;
		}

		/// <summary>
		/// Execute the operation.
		/// </summary>
		/// <param name="internalop"></param>
		public void TI(LaM internalop)
		{
			LHw op = internalop.EE();
			// Later steps read op, which receives the caller's inputs through CopyFrom.
			op.CopyFrom(internalop.EC());

			// Lqa.R runs on op after the connection values have been merged in.
			LqS.P(internalop, op);
			Lqa.R(op);

			if (LFO.yR(op.GetAttr("OAuthAccessTokenUrl")))
			{
				// This is the only required input here. Without it no Lqw is built and nothing
				// further runs.
				throw new Law("OAuthOps", "The attribute OAuthAccessTokenUrl is required by "+"GetAccessToken"+".");
			}

			// Built from op, then given internalop and the OAuth parameters taken from op.
			Lqw oauthbase = Lqw.Qh(op);
			oauthbase.QO(internalop);
			oauthbase.Sa(LFO.Ia(op, "oauthparam:*"));

			// The mode is upper-cased, so app, App and APP all select App mode. LFO.Sr gets Web as
			// its second argument, and any result other than APP, including WEB, takes the Web
			// branch.
			string authMode = LFO.Sr((string)internalop.Ep("AuthMode"), "Web").ToUpper();
			if (authMode.Equals("APP"))
			{
				// App mode is allowed only when no current HttpContext is found. Otherwise the
				// call fails before Lqa.q is reached.
				if (this.IsHttpContextAvailable())
				{
					throw new Law("OAuth", "HTTP context should be null when App mode is set.");
				}
				// The branches differ only in the fourth argument, 1 for App and 0 for Web. The
				// third argument is true in both.
				Lqa.q(oauthbase, internalop, true, 1);
			}
			else 
			{
				Lqa.q(oauthbase, internalop, true, 0);
			}

			// Outputs are read from oauthbase after Lqa.q, so they reflect what that call left in
			// it. Each is written only when LFO.yR is false for it.
			if (!LFO.yR(oauthbase.Lv()))
			{
				internalop.CT("OAuthAccessToken", oauthbase.Lv());
			}
			if (!LFO.yR(oauthbase.LL()))
			{
				internalop.CT("OAuthTokenSecret", oauthbase.LL());
			}

			LUC tokens = oauthbase.Lg().c();

			// Each returned key goes to exactly one output. LNw.G matches expires_in to ExpiresIn
			// and refresh_token to OAuthRefreshToken, and any other key, such as scope, becomes
			// OAuthParam:scope.
			for(;tokens.Ew();) {
				String key = (String)tokens.EJ();
				if (LNw.G(key, "expires_in"))
				{
					internalop.CT("ExpiresIn", (String)oauthbase.Lg().a(key));
				}
				else if (LNw.G(key, "refresh_token"))
				{
					internalop.CT("OAuthRefreshToken", (String)oauthbase.Lg().a(key));
				}
				else 
				{
					internalop.CT("OAuthParam:"+key, (String)oauthbase.Lg().a(key));
				}
			}

			internalop.EN();
		}

		/// <summary>
		/// See whether we can access the HTTP context.
		/// </summary>
		/// <returns></returns>
		private bool IsHttpContextAvailable()
		{
			// Any failure along the way is caught and reported as false, so the result is true
			// only when HttpContext.Current returned an object. Failures include System.Web not
			// loading or the type not resolving, followed by a null being dereferenced.
			try 
			{
				//try to get System.Web assembly using reflection
				System.Reflection.Assembly assem = System.Reflection.Assembly.LoadWithPartialName("System.Web");
				
				//get public key token
				byte[] token = assem.GetName().GetPublicKeyToken();
				
				StringBuilder publicKeyToken = new StringBuilder();

				for (int i = 0; i < token.Length; i++)
				{
					// Each token byte becomes two lower-case hex digits, so a byte of 10 gives 0a.
					// Together they form the PublicKeyToken text of the assembly-qualified name.
					publicKeyToken.Append(token[i].ToString("x2"));			
				}

				//get HttpContext type
				string httpContextTypeName = "System.Web.HttpContext, System.Web, Version="+System.Environment.Version.Major+"."+System.Environment.Version.Minor+".0.0, Culture=neutral, PublicKeyToken="+publicKeyToken.ToString();
				// The version part uses the running runtime's Major.Minor followed by .0.0, so
				// Environment.Version 4.0.30319 gives Version=4.0.0.0. Type.GetType returns null
				// when no such type resolves.
				Type httpContextType = Type.GetType(httpContextTypeName);
				
				//get Current property
				System.Reflection.PropertyInfo pi = httpContextType.GetProperty("Current");

				//get Current value
				object httpContextCurrentValue = pi.GetValue(null, null);

				// Current is a static property, hence the null target passed to GetValue.
				return httpContextCurrentValue!=null;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
