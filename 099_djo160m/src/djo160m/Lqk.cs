/*
 * Another token operation, this one with lower-case input names. Sb assembles its descriptor
 * fragment by fragment on an LNC. TI builds an Lqw directly from internalop through Lqw.QN and
 * passes it to Lqa.q in App or Web mode. Unlike Lqi, TI has no working attribute set, connection
 * merge or required-attribute check, and it writes no outputs itself. IsHttpContextAvailable
 * repeats the reflection lookup of the current HttpContext that refuses App mode inside a web
 * request.
 */
using System;
using System.IO;
using System.Data;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using EvdeFen.ODBCm;

namespace djo160m {
	internal class Lqk: Dk {

		public string Sb()
		{
			// Fragments are passed to NY in document order, opening rsb:info first and closing it
			// last. ToString then yields the returned text.
			LNC sb = new LNC();

			sb.NY("<rsb:info desc='For OAuth 1.0, exchange a request token for an access token. For OAuth 2.0, get an access token or get a new access token with the refresh token.'>");
			sb.NY("<ns prefix=oauth name=http://www.melmetro.com/ns?OauthOps/v1/>");
			sb.NY("<input name='" + "authmode"+"' desc='The OAuth authentication flow. OAuth 2.0 only. If you choose the App mode, this operation will launch your browser and prompt you to authenticate with your account credentials. Set this parameter to Web to authenticate a Web app.' def='App'/>");
			// access_token_url is the only input marked required='true' in this descriptor.
			sb.NY("<input name='" + "access_token_url"+"' required='true' desc='The URL to get the access token.'/>");
			sb.NY("<input name='" + "verifier"+"' desc='The verifier code.'/>");
			sb.NY("<input name='" + "version"+"' values='1.0,2.0' default='1.0' desc='The OAuth version.'/>");
			sb.NY("<input name='" + "client_id"+"' desc='The client Id.'/>");
			sb.NY("<input name='" + "client_secret"+"' desc='The client secret.'/>");
			sb.NY("<input name='" + "callback_url"+"' desc='The callback URL.' />");
			sb.NY("<input name='" + "other_options"+"' desc='Other options to control the behavior of OAuth.'/>");
			sb.NY("<input name='" + "authorize_url"+"' desc='The URL to allow user authorization.'/>");
			sb.NY("<input name='" + "token"+"' desc='The request token. OAuth 1.0 only.'/>");
			sb.NY("<input name='" + "token_secret"+"' desc='The request token secret. OAuth 1.0 only.'/>");
			sb.NY("<input name='" + "sign_method"+"' values='HMAC-SHA1,PLAINTEXT' default='HMAC-SHA1' desc='The signature method used to calculate the signature for OAuth 1.0.' />");
			sb.NY("<input name='" + "request_token_url"+"' desc='The request URL. Required for OAuth 1.0. OAuth 1.0 only.'/>");
			sb.NY("<input name='" + "cert"+"' desc='Path for the PFX personal certificate file. OAuth 1.0 only.' />");
			sb.NY("<input name='" + "cert_password"+"' desc='Personal certificate password. OAuth 1.0 only.' />");
			sb.NY("<input name='" + "grant_type"+"' values='Code,Password,Client,Refresh' default='Code' desc='Authorization grant type. OAuth 2.0 only.'/>");
			sb.NY("<input name='" + "post_data"+"' desc='The HTTP POST data.'/>");
			
			// The wildcard param:* input and output take the place of the OAuthParam:* names used
			// by Lqi.
			sb.NY("<input name='" + "param:*"+"' desc='Other parameters.'/>");
			sb.NY("<input name='"+"timeout"+"'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
			sb.NY("<input name='"+"proxy_server"+"'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='"+"proxy_auto"+"'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='"+"proxy_port"+"'        desc='Port number of the proxy server.' source='proxy_port' /><input name='"+"proxy_user"+"'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='"+"proxy_password"+"'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='"+"proxy_authscheme"+"'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='"+"proxy_authtoken"+"'   desc='The proxy authentication token.' /><input name='"+"proxy_ssltype"+"'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
			sb.NY("<input name='"+"firewall_server"+"'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='"+"firewall_port"+"'     desc='Port number of the firewall.' source='firewall_port' /><input name='"+"firewall_user"+"'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='"+"firewall_password"+"' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='"+"firewall_type"+"'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
			
			sb.NY("<input name=logfile desc='Specifies a file where the request and response XML are logged.'/>");

			
			sb.NY("<output name='" + "token"+"' desc='The access token.'/>");
			sb.NY("<output name='" + "token_secret"+"' desc='The access token secret.'/>");
			sb.NY("<output name='" + "param:*"+"' desc='Other parameters sent from the server.'/>");
			
			sb.NY("</rsb:info>");
			
			string info = sb.ToString();
			return info;
		}

		public void TI(LaM internalop)
		{
			// QN takes internalop itself, so the inputs reach the Lqw without the EE and CopyFrom
			// step or the LqS.P merge that Lqi performs.
			Lqw oauthbase = Lqw.QN(internalop);

			// The input is read as authmode. Upper-casing means App, app and APP all select App
			// mode, and any other result passes 0 to Lqa.q.
			string authMode = LFO.Sr((string)internalop.Ep("authmode"), "Web").ToUpper();
			if (authMode.Equals("APP"))
			{
				// As in Lqi, a current HttpContext makes App mode fail before Lqa.q runs.
				if (this.IsHttpContextAvailable())
				{
					throw new Law("OAuth", "HTTP context should be null when App mode is set.");
				}

				// The third argument is false here, where Lqi passes true. The fourth is 1 for App
				// and 0 for Web. Lqa.q is the last call in TI.
				Lqa.q(oauthbase, internalop, false, 1);
			}
			else 
			{
				Lqa.q(oauthbase, internalop, false, 0);
			}
		}

		/// <summary>
		/// See whether we can use/find the current HTTP context.  
		/// </summary>
		/// <returns></returns>
		private bool IsHttpContextAvailable()
		{
			// This is the same lookup as in Lqi. Any exception, including a null from
			// LoadWithPartialName or Type.GetType that is later dereferenced, yields false.
			try 
			{
				System.Reflection.Assembly assem = System.Reflection.Assembly.LoadWithPartialName("System.Web");
				byte[] token = assem.GetName().GetPublicKeyToken();
				
				StringBuilder publicKeyToken = new StringBuilder();

				for (int i = 0; i < token.Length; i++)
				{
					// Two lower-case hex digits per byte, so an 8-byte token gives 16 characters.
					publicKeyToken.Append(token[i].ToString("x2"));			
				}

				String httpContextTypeName = "System.Web.HttpContext, System.Web, Version="+Environment.Version.Major+"."+Environment.Version.Minor+".0.0, Culture=neutral, PublicKeyToken="+publicKeyToken.ToString();
				// Uses Major.Minor.0.0 of the running runtime, so Environment.Version 4.0.30319
				// gives 4.0.0.0.
				Type httpContextType = Type.GetType(httpContextTypeName);
				
				PropertyInfo pi = httpContextType.GetProperty("Current");

				object httpCurrent = pi.GetValue(null, null);

				// True only when the static Current property returned a non-null object.
				return httpCurrent!=null;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
