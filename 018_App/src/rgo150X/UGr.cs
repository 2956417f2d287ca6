/*
 * Produces an authtoken output by one of two routes, chosen by the client_id input. When oaa.EP
 * reports true for client_id, the token comes from U with the service input. Otherwise an ozv
 * built from c is set to version 2.0 with a token endpoint and filled, either by UGa.v in APP mode
 * or from the code, refreshToken and redirect_uri inputs. It is then passed to oze.W before its B
 * and Z results are read. Unlike the sibling operations, the class derives from UUp rather than
 * UUz. YG declares the inputs and the three outputs.
 */
using System;
using rsb.bsp.common;
using rsb.hrac.common;
using rsb.tun.common;
using rsb.ves.common;

namespace rgo150X
{
	internal class UGr : UUp, QU
    {
		public void Yr(oti c)
		{
			((opQ)this).R = c;
			string authToken;
			ozv oauth;
			string authMode;
            oiQ parameters;
            oiC keys;
            string pname;
           
			bool condition = oaa.Q();
			if (condition)
			{
				oaa.XJ(c, null);
			}
			// This test picks the route. The U branch writes only authtoken, while the ozv branch
			// can also write refresh_token and expires_in.
			condition = oaa.EP(c.ND("client_id"));
			if (condition)
			{
				authToken = U(c, c.ND("service"));
			}
			else
			{
				// All settings on oauth are applied before the oze.W call, and B and Z are read
				// only after it.
				oauth = ozv.gr(c);
				oauth.L("2.0");
				oauth.gW("Google OAuth Get Authorization Successful!");
				oauth.gJ("Google OAuth Get Authorization Failed!");
				oauth.e("https://accounts.google.com/o/oauth2/token");
				// The mode is upper-cased before comparing, so "app", "App" and "APP" all take the
				// APP branch. Any other result, including the "Web" handed to oaa.Xf, takes the
				// second branch.
				authMode = oaa.Xf(c.ND("authmode"), "Web").ToUpper();
				condition = authMode.Equals("APP");
				if (condition)
				{
					// In APP mode UGa.v receives both oauth and c, oauth.W gets an empty string,
					// and oze.W gets 1 as its last argument. The second branch passes 0 there
					// instead.
					UGa.v(oauth, c);
					oauth.W("");
					oze.W(oauth, c, true, 1);
				}
				else
				{
					// Here the code, refreshToken and redirect_uri inputs go to X, gB and W
					// respectively, each as whatever c.ND returns for that name.
					oauth.X(c.ND("code"));
					oauth.gB(c.ND("refreshToken"));
					oauth.W(c.ND("redirect_uri"));
					oze.W(oauth, c, true, 0);
				}
				authToken = oauth.B();
				parameters = oauth.Z();
				// The null check is evaluated first, so p() is never called on a null Z() result.
				// A zero count skips the key loop.
				condition = (parameters != null && parameters.p() > 0);
				if (condition)
				{
                    keys = parameters.d();
                    while (keys.Nm())
                    {
                        pname = (string)keys.NP();
                        // Names are lower-cased before comparing. Only refresh_token and
                        // expires_in are copied to c, and every other entry is skipped.
                        pname = pname.ToLower();
                        condition = pname.Equals("refresh_token");
                        if (condition)
                        {
                            // The value is cast to string, so a non-string value under this name
                            // throws InvalidCastException.
                            c.lG("refresh_token", (string)parameters.K(pname));
                        }
                        condition = pname.Equals("expires_in");
                        if (condition)
                        {
                            c.lG("expires_in", (string)parameters.K(pname));
                        }
                    }
				}
			}
			// authtoken is written on both routes, after any refresh_token and expires_in entries.
			c.lG("authtoken", authToken);
			c.lV("Google authentication", null);
		}
		/// <summary>
		/// Builds the descriptor from three UUp entries, the service and OAuth 2.0 inputs, the
		/// timeout, proxy, firewall and logfile inputs, and the authtoken, refresh_token and
		/// expires_in outputs that Yr writes.
		/// </summary>
		public string YG()
		{
			oyD info = new oyD();
			info.fS("<rsb:info desc='Authenticate to the Google Calendar service.'>");
			info.fS(UUp.W);
			info.fS(UUp.e);
			info.fS(UUp.t);
			info.fS("<input name=service          desc='The service identifier to authenticate with (i.e. blogger, cl (calendar), writely (docs), wise (spreadsheets) etc.). Refer to &apos;http://code.google.com/apis/base/faq_gdata.html#clientlogin&apos; for details. ClientLogin required parameter.'/>");
			info.fS("<input name='code'            desc='The authorization code returned from the initial request. OAUTH v2 only.'/>");
			info.fS("<input name='refreshToken'    desc='The refresh token returned from the initial request to get the access token. OAUTH v2 only.'/>");
			info.fS("<input name='client_id'       desc='The client_id obtained during application registration. OAUTH v2 only.'/>");
			info.fS("<input name='client_secret'   desc='The client secret obtained during application registration. OAUTH v2 only.'/>");
			info.fS("<input name='redirect_uri'    desc='The URI registered with the application. OAUTH v2 only.'/>");
			info.fS("<input name='grant_type'      values='CODE,REFRESH' default='CODE' desc='Authorization grant type. OAUTH v2 only.' />");
			info.fS("<input name='scope'           desc='Indicates the Google API access your application is requesting. Refer to: http://code.google.com/apis/gdata/faq.html#AuthScopes. OAUTH v2 only.'/>");
			info.fS("<input name='response_type'   values='CODE,TOKEN' default='CODE' desc='Determines if the Google OAuth 2.0 endpoint returns an authorization code. OAUTH v2 only.'/>");
			info.fS("<input name='state'           desc='Indicates any state which may be useful to your application upon receipt of the response. OAUTH v2 only.'/>");
			info.fS("<input name='access_type'     values='ONLINE,OFFLINE' default='ONLINE' desc='Indicates if your application needs to access a Google API when the user is not present at the browser. OAUTH v2 only.'/>");
			info.fS("<input name='approval_prompt' values='AUTO,FORCE' default='AUTO' desc='Indicates if the user should be re-prompted for consent. OAUTH v2 only.'/>");
			// The declared values APP and WEB line up with the upper-cased comparison in Yr, which
			// sends anything other than APP to the second branch.
			info.fS("<input name='authmode'        values='APP,WEB' def='WEB' desc='The mode to get auth request. If you choose the App mode. It will launch your browser and auth your account. Only available for OAUTH v2.0.' />");
			info.fS("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
			info.fS("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
			info.fS("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
			info.fS("<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>");
			info.fS("<output name=authtoken     desc='The authentication token returned from Google. This can be used in subsequent calls to other operations for this particular service.'/>");
			info.fS("<output name=refresh_token desc='A token that may be used to obtain a new access token. OAUTH v2 only.'/>");
			info.fS("<output name=expires_in    desc='The remaining lifetime on the access token. OAUTH v2 only.'/>");
			info.fS("</rsb:info>");
			return info.ToString();
		}
	}
}
