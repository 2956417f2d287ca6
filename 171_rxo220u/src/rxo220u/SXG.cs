using System;
using System.Data.SqlTypes;
using System.Data.Common; 
using System.Xml.XPath;
using System.Linq;


namespace rxo220u {
	/// <summary>
	/// Exchanges the authorization code returned from GetOAuthAuthorizationURL for an OAuthAccessToken.
	/// </summary>
	/// <remarks>
	/// <para>
	///  GetOAuthAccessToken must be called after the authorization process is completed.
	///  This is the final step toward obtaining an OAuthAccessToken and OAuthRefreshToken, as it includes the VerifyCode returned from the authorization process.
	///  GetOAuthAccessToken processes the VerifyCode.
	/// </para>
	/// </remarks>
	internal class SXG:fV, Sn {
		///  <summary>
		///  Writes the tokens obtained from the OAuth exchange to the output.
		///  </summary>
		public static void x(cef c, SlV d, bool e) {
			c.aa("OAuthAccessToken", d.Dn());
			// The expiry is read with ToString on the value U returns, so "ExpiresIn" is empty
			// only when that string comes back null.
			string f = d.ii().U("expires_in").ToString();
			c.aa("ExpiresIn", f==null?"":f);

			// Persist the refresh token.
			if (!e)
				c.aa("OAuthRefreshToken",  d.ii().U("refresh_token").ToString());

			c.FL();
		}

		private bool jwtflow = false;

		public SlV b(cef c){
			  SlV f = SlV.Up(c);
			  cOA dc = c.JQ();
			  f.E("2.0");

			  f.d("authorization_code");

			  // This will be displayed upon successful authorization attempt.
			  f.mv("Box Authorization Successful!");

			  // This will be displayed upon failed authorization attempt.
			  f.mz("Box Authorization Failed!");

			  return f;
		}


		public void HQ(cef c) {
			cOA cc = c.JZ();
			pO.KK(c.JQ(), cc, false);

			SlV f = b(c);

			string impersonateUserMode = c.kc("ImpersonateUserMode");
			if (pO.QN(impersonateUserMode, "ADMIN")) {
				f.ii().E("scope", "gcm");
			}

			jwtflow = pO.QH(c.kc("oauth_use_jwt"), false);

			if (jwtflow) {
				f.mL(true);
				// The assertion lifetime is kept at 30 seconds, under the 60-second maximum the
				// service accepts for a JWT.
				f.mn(30); // JWT tokens are only valid for a maximum of 60 seconds https://developer.box.com/guides/authentication/jwt/jwt-setup/
				f.R("https://api.box.com/oauth2/token");
				f.mp(c.kc("jwt_cert_store_password"));
				f.mg(c.kc("jwt_cert_store_type"));
				f.md(c.kc("jwt_cert_subject"));
				f.mj(true);
				f.mt(c.kc("client_id"));
				f.mb("https://api.box.com/oauth2/token");
				cut f2 = new cut();
				cut f3 = new cut();

				f2.E("box_sub_type", pO.Qf(c.kc("OAuthJWTSubjectType"), ""));
				// A fresh jti from pO.w is set on every call so each assertion carries its own
				// identifier.
				f2.E("jti", pO.w());
				f3.E("kid", pO.Qf(c.kc("OAuthJWTPublicKeyId"), ""));

				f.mA(f2);
				f.my(f3);

				f.mx(c.kc("jwt_subject"));
				f.mq(c.kc("jwt_cert_store"));
				f.mo("RS256");

				SlB.C(f, c, true);

			} else {
				// ToUpper is called on the value directly, so this line needs authmode to be
				// non-null.
				string conn_auth_mode = c.kc("authmode").ToUpper();
				// Any auth mode other than "APP", including an empty one, takes the web flow; only
				// "APP" uses the native flow.
				if (pO.YF(conn_auth_mode) || !conn_auth_mode.Equals("APP")) {
					SlB.O(f, c, true, OAuthType.Web);
				} else {
					SlB.O(f, c, true, OAuthType.Native);
				}
			}
			// Runs after either flow has filled f, with jwtflow deciding whether a refresh token
			// is written.
			x(c, f, jwtflow);
		}

		public string yg() {
			string op=null;
			return op;
		}

		public void ss(JQl<cOA> items)
		{
		}

		public void sL(cef c)
		{
		}
	}

}
