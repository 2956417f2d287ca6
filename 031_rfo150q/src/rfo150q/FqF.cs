/*
 * Runs the OAuth 2.0 authorization flow for Salesforce and writes the resulting tokens and
 * endpoint into the item's outputs. Gm configures the OAuth helper from the client inputs, picks
 * sandbox or production endpoints from the login URL, and runs the flow in web or app mode through
 * FzD.x. It then copies every returned parameter to the outputs, calls the identity URL from the
 * id parameter to find the enterprise server URL, and emits a single row with that URL and the
 * session lifetime.
 */
using System;
using System.Web;
using System.Xml.Xsl;
using System.Xml.XPath;
using melmetro;

namespace rfo150q
{
internal class FqF : Hs {
	/// <summary>
	/// Unlike the SOAP operations, this requires callbackurl, oauth_client_id and
	/// oauth_client_secret, and it reads no user or password.
	/// </summary>
	public string Pm() {
 			string info = "<rsb:info desc='Authenticate to Salesforce service. Gets the XAuth Token and Secret key associated with the User and Password provided.'><ns prefix='sf' name='http://www.melmetro.com/ns?SfOps/v1/'/><input name='callbackurl' desc='The callback url of the salesforce app, this must match the value in the Callback URL field in the remote access application definition exactly.' required='true'/><input name='oauth_client_id'     desc='The consumer key for your salesforce app.' required='true'/><input name='oauth_client_secret' desc='The consumer secret key for your salesforce app.' required='true'/><input name='scope'           desc='The specific permissions request from the user. Refer to: http://help.salesforce.com/help/doc/en/remoteaccess_oauth_scopes.htm'/><input name='state'           desc='Any value that you wish to be sent with the callback.'/><input name='api_version'     desc='The version of salesforce api.' default='29.0'/><input name='verifier'        desc='The verifier code.'/><input name='authmode'        desc='The mode to get auth request.' values='APP,WEB' def='APP'/><input name='sessiontimeout'  desc='The Session Timeout defined in the salesforce Security Controls in minutes.' values='15,30,60,120,240,480,720' default='120' /><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/></rsb:info>";
		return info;
	}

	public void Gm(FDX item) {
 			string loginUrl = item.WO("loginurl");
		Fzm oauth = Fzm.vJ(item);
		oauth.x(item.WO("oauth_client_id"));
		oauth.J(item.WO("oauth_client_secret"));
		oauth.T(item.WO("callbackurl"));
		oauth.M("2.0");
		// A login URL containing test.salesforce.com, in any letter case, selects the sandbox
		// endpoints; a blank or any other URL uses the production ones.
		if (FvE.Bj(loginUrl) == false && loginUrl.ToLower().Contains("test.salesforce.com")) {
			oauth.o("https://test.salesforce.com/services/oauth2/token");
			oauth.U("https://test.salesforce.com/services/oauth2/authorize");
		}
 else {
 			oauth.o("https://login.salesforce.com/services/oauth2/token");
			oauth.U("https://login.salesforce.com/services/oauth2/authorize");
		}
 		oauth.Gz("Salesforce Authorization Successful!");
		oauth.vo("Salesforce Authorization Failed!");
		// authmode defaults to App. web passes mode 0 to FzD.x; app also adds scope and state when
		// they are given and passes mode 1. Any other value runs no flow, and the parameters below
		// are then whatever the helper already holds.
		string authMode = FvE.RA(item.WO("authmode"), "App");
		if (FwG.h(authMode, "web")) {
			FzD.x(oauth, item, true, 0);
		}
 else {
 			if (FwG.h(authMode, "app")) {
				string scope = item.WO("scope");
				if (FvE.Bj(scope) == false) {
					oauth.Ct().V("scope", scope);
				}
				string state = item.WO("state");
				if (FvE.Bj(state) == false) {
					oauth.Ct().V("state", state);
				}
				FzD.x(oauth, item, true, 1);
			}
 		}
 		// Every returned parameter becomes an output of the same name, except refresh_token, which
 		// is written as oauthrefreshtoken.
 		FJw parameters = oauth.Ct();
		FJK keys = parameters.p();
		while (keys.Wr()) {
 			object key = keys.WH();
			if (key.ToString().ToLower().Equals("refresh_token")) {
				item.dO("oauthrefreshtoken", parameters.B(key).ToString());
			}
 else {
 				item.dO(key.ToString(), parameters.B(key).ToString());
			}
		}
		item.dO("oauthaccesstoken", oauth.D());
		Fzs http = new Fzs(item.We());
		try {
			// The access token is sent as an OAuth Authorization header to the URL found in the id
			// parameter.
			http.h("Authorization", "OAuth " + oauth.D());
			string response = http.w(parameters.B("id").ToString());
			HX json = new HX();
			json.J(true);
			json.B(response);
			// The enterprise endpoint is read from the urls object of the JSON reply.
			json.R("/json/urls/enterprise");
			string serverUrl = json.c();
			if (FvE.Bj(serverUrl) == false) {
				// A quoted value such as "x" is unwrapped to x; a value of length 2 or less is
				// left as it is.
				if (serverUrl.Length > 2 && serverUrl.StartsWith("\"") && serverUrl.EndsWith("\"")) {
					serverUrl = FwG.s(serverUrl, 1, serverUrl.Length - 1);
				}
				string apiVersion = item.WO("api_version");
				if (FvE.Bj(apiVersion)) {
					apiVersion = "29.0";
				}
				// The {version} placeholder is filled from api_version, or with 29.0 when that is
				// blank.
				serverUrl = serverUrl.Replace("{version}", apiVersion);
				item.dO("oauthserverurl", serverUrl);
			}
			// sessiontimeout is in minutes and ExpiresIn is in seconds, so the default of 120
			// gives 7200.
			int sessionTimeout = FvE.RC(item.WO("sessiontimeout"), 120);
			item.dO("ExpiresIn", FvE.BP(sessionTimeout*60));
			// One row is emitted for the whole flow.
			item.WP();
		}
		finally
		{
			// http.k() runs even when the identity call or the parsing fails.
			http.k();
		}
	}
}
}
