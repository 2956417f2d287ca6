/*
 * Completes MailChimp OAuth 2.0 authorization and writes the resulting tokens to the item. YG
 * fills a UPt with the version, result messages and token endpoint. In APP mode it reuses Ukg.g's
 * authorize settings and a redirect_uri, then calls UPP.I with mode 1. Otherwise it takes the
 * verifier, refresh token and callback from the item and calls UPP.I with mode 0. Afterwards it
 * copies expires_in from the response properties and sets the token outputs; Ra describes the
 * inputs and outputs.
 */
using System;

using dorvaTor.Mb160Q;
using dorvaTor;

namespace dorvaTor {
	internal class UkW : Ukg, FS {

		public void YG (Ugx item) {
			string strRefreshToken;

			UPt oauth = UPt.gg(item);

			// required data
			oauth.f("2.0");

			// call back for the app
			oauth.YE("MailChimp OAuth Get Authorization Successful!");
			oauth.YN("MailChimp OAuth Get Authorization Failed!");

			oauth.g("https://login.mailchimp.com/oauth2/token");

			// authmode defaults to Web and is uppercased, so any value other than app, in any
			// case, takes the web branch.
			string action = Uni.s(item.oD("authmode"), "Web").ToUpper();

			if (action.Equals("APP")) {
				// Called for its settings on oauth: the authorize endpoint, the callback, the code
				// response type and the optional state.
				Ukg.g(oauth, item);

				if (!Uni.MB(item.oD("redirect_uri"))) {
					oauth.r(item.oD("redirect_uri"));
				}
				else {
					// Without redirect_uri an empty string is set, replacing the callbackurl that
					// Ukg.g applied.
					oauth.r("");
				}

				UPP.I(oauth, item, true, 1);
			}
			else {

				// In web mode the authorization code is read directly from the verifier input.
				oauth.b(item.oD("verifier")); // get direct from verifier
				oauth.YI(item.oD("refreshToken"));

				oauth.r(item.oD("callbackurl"));

				UPP.I(oauth, item, true, 0);
			}

			// Read only after UPP.I has run in either branch.
			strRefreshToken = oauth.ii();

			UBn respProps = oauth.iU();
			// Keys are compared in lowercase, so EXPIRES_IN and expires_in both match, and the
			// lowercased key is then used for the lookup.
			if (respProps != null && respProps.d() > 0) {
				var respCols = respProps.r();
				while (respCols.oT()) {
					string strKey = (string) respCols.oB();
					strKey = strKey.ToLower();
					if (strKey.Equals("expires_in")) {
						item.VY("expires_in", (string)respProps.s(strKey)); // set ExpiresIn Value
					}
				}
			}

			// refresh_token and oauthtoken receive the same value from ii, and oS is called only
			// after both are set.
			item.VY("refresh_token", strRefreshToken);
			item.VY("oauthtoken", strRefreshToken); // Set oauth token
			item.oS();
		}

		public string Ra () {
			Ull sb = new Ull();

			// This description does not use UkU.W; it lists its own timeout, proxy, firewall and
			// logfile inputs without the token and multi-item inputs.
			sb.SU("<rsb:info desc='Authenticate to MailChimp.'>");
			sb.SU(UkU.I);
			sb.SU("<input name='verifier'            desc='The authorization code returned from the initial request. OAUTH v2 only.'/>");
			sb.SU("<input name='refreshToken'    desc='The refresh token returned from the initial request to get the access token. OAUTH v2 only.'/>");
			sb.SU("<input name='client_id'       desc='The client_id obtained during application registration. OAUTH v2 only.'/>");
			sb.SU("<input name='client_secret'   desc='The client secret obtained during application registration. OAUTH v2 only.'/>");
			sb.SU("<input name='callbackurl'    desc='The URI registered with the application. OAUTH v2 only.'/>");
			sb.SU("<input name='grant_type'      values='CODE,REFRESH' default='CODE' desc='Authorization grant type. OAUTH v2 only.' />");
			sb.SU("<input name='state'           desc='Indicates any state which may be useful to your application upon receipt of the response. OAUTH v2 only.'/>");
			sb.SU("<input name='authmode'        values='APP,WEB' def='WEB' desc='The mode to get auth request. If you choose the App mode. It will launch your browser and auth your account. Only available for OAUTH v2.0.' />");

			sb.SU("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
			sb.SU("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />"
				+ "<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />"
				+ "<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />"
				+ "<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />"
				+ "<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />"
				+ "<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />"
				+ "<input name='proxy_authtoken'   desc='The proxy authentication token.' />"
			  + "<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>"
			);
			sb.SU("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />"
				+ "<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />"
				+ "<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />"
				+ "<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />"
				+ "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>"
				);

			sb.SU("<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>");

			// output
			sb.SU("<output name=authtoken     desc='The authentication token returned from Google. This can be used in subsequent calls to other operations for this particular service.'/>");
			sb.SU("<output name=refresh_token desc='A token that may be used to obtain a new access token. OAUTH v2 only.'/>");
			sb.SU("<output name=expires_in    desc='The remaining lifetime on the access token. OAUTH v2 only.'/>");
			sb.SU("</rsb:info>");

			string ret = sb.ToString();
			return ret;
		}

	}
}
