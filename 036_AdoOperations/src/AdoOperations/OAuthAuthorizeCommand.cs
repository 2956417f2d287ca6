/*
 * Runs the OAuth 2.0 flow against the Square token and authorize endpoints and reports the token
 * and its remaining lifetime. Execute configures the client from OAuthClient.pZ and picks a mode
 * from auth_mode. It then runs OAuthFlowHelper.c, and SetOAuthOutputs writes OAuthAccessToken,
 * ExpiresIn and OAuthRefreshToken before calling ta. HandleResponse is empty, so used as a result
 * handler this class adds no outputs.
 */
using System;

namespace AdoOperations
{
	internal class OAuthAuthorizeCommand : ICommand, IResultHandler {
		public void HandleResponse(CommandRequest request) {
		}

		public string GetDescription() {
			XmlBuilder builder = new XmlBuilder();
			builder.ab("<rsb:info desc='Get access token or get new access token by refresh token.'>");
			builder.ab("<input name='Scope' desc='The specific permissions request from the user.'/>");
			builder.ab("<input name='Extend_Access_Token' desc='Boolean indicating whether or not to automatically extend the access token. A client_id and client_secret must also be specified for this to work. Only available for OAUTH.' default='true'/>");
			builder.ab("<input name='AuthMode' desc='The mode to get auth request. If you choose the App mode. It will launch your browser and auth your account. Only available for OAUTH.' values='App,Web' def='Web'/>");
			builder.ab("<input name='verifier' desc='The verifier code.'/>");
			builder.ab("<input name='client_id' desc='The client id.'/>");
			builder.ab("<input name='client_secret' desc='The client secret'/>");
			builder.ab("<input name='callback_url' desc='The callback URL.'/>");
			builder.ab("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
			builder.ab("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
			builder.ab("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
			builder.ab("<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>");
			builder.ab("<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>");
			builder.ab("<input name=internalconfig#     desc='Sets a configuration setting on component.'/>");
			builder.ab("<output name='OAuthAccessToken' desc='The access token.'/>");
			builder.ab("<output name='ExpiresIn' desc='The remaining lifetime on the access token.'/>");
			builder.ab("</rsb:info>");
			return builder.ToString();
		}

		/// <summary>
		/// ExpiresIn is the whole seconds from now to expires_at, read from client.Sc(). The cast
		/// truncates, so 3599.7 becomes 3599, and an expiry already past gives a negative number.
		/// Both token outputs take client.T().
		/// </summary>
		public static void SetOAuthOutputs(CommandRequest request, OAuthClient client) {
			request.YE("OAuthAccessToken", client.T());
			string expiresAt = client.Sc().D("expires_at").ToString();

			DateTimeValue expires = DateTimeValue.r(expiresAt);
			DateTimeValue now = DateTimeValue.L();
			long seconds = (long)(expires.Lp() - now.Lp()).TotalSeconds;
			request.YE("ExpiresIn", seconds.ToString());

			request.YE("OAuthRefreshToken", client.T());
			request.ta();
		}

		public void Execute(CommandRequest request) {
			OAuthClient client = OAuthClient.pZ(request);

			client.H("2.0");

			client.A("https://connect.squareup.com/oauth2/token");
			client.x("https://connect.squareup.com/oauth2/authorize");

			client.pD("Square Authorization Successful!");
			client.pv("Square Authorization Failed!");

			string authMode = request.td("auth_mode").ToUpper();

			// Example: auth_mode "app" uppercases to "APP" and passes 1 to OAuthFlowHelper.c; an
			// empty value or any other text passes 0.
			if (!(StringUtil.Qp(authMode) || !authMode.Equals("APP"))) {
				//launch browser 
				OAuthFlowHelper.c(client, request, true, 1);
			} else {
				OAuthFlowHelper.c(client, request, true, 0);
			}

			SetOAuthOutputs(request, client);
		}
	}
}
