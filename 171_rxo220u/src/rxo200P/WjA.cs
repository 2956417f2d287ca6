/*
 * Completes Box OAuth authorization. g prepares a WLq client for an authorization-code exchange.
 * DD then either configures a JWT assertion grant or runs the code flow in app or user mode
 * through WLj. r writes the access token, expiry and, outside JWT mode, the refresh token as one
 * output row.
 */
using System;

namespace rxo200P
{
	internal class WjA : qL, WV
	{
		private bool useJwt = false;

		public static void r(iVj request, WLq oauth, bool skipRefreshToken)
		{
			request.Rv("OAuthAccessToken", oauth.YS());
			string value = oauth.YM().t("expires_in").ToString();
			request.Rv("ExpiresIn", value ?? "");
			// DD passes useJwt here, so JWT logins emit no OAuthRefreshToken.
			if (!skipRefreshToken)
			{
				request.Rv("OAuthRefreshToken", oauth.YM().t("refresh_token").ToString());
			}
			request.KP();
		}

		public WLq g(iVj request)
		{
			WLq oauth = WLq.AA(request);
			request.Ky();
			oauth.V("2.0");
			oauth.HX("authorization_code");
			oauth.XW("Box Authorization Successful!");
			oauth.XV("Box Authorization Failed!");
			return oauth;
		}

		public void DD(iVj request)
		{
			iBq settings = request.KR();
			LF.XC(request.Ky(), settings, false);
			WLq oauth = this.g(request);
			// Admin impersonation mode adds the "gcm" scope to the token request.
			if (LF.CY(request.Lu("ImpersonateUserMode"), "ADMIN"))
			{
				oauth.YM().t("scope", "gcm");
			}
			this.useJwt = LF.Cf(request.Lu("oauth_use_jwt"), false);
			// JWT mode signs with RS256 using the certificate store inputs. The assertion claims
			// carry the subject type and a fresh jti from LF.J(), and the header carries the
			// public key id as kid.
			if (this.useJwt)
			{
				oauth.HU(true);
				oauth.XG(30);
				oauth.X("https://api.box.com/oauth2/token");
				oauth.Xe(request.Lu("jwt_cert_store_password"));
				oauth.XA(request.Lu("jwt_cert_store_type"));
				oauth.Xi(request.Lu("jwt_cert_subject"));
				oauth.Ho(true);
				oauth.Hp(request.Lu("client_id"));
				oauth.Hd("https://api.box.com/oauth2/token");
				iPF claims = new iPF();
				iPF headers = new iPF();
				claims.t("box_sub_type", request.Lu("OAuthJWTSubjectType"));
				claims.t("jti", LF.J());
				headers.t("kid", request.Lu("OAuthJWTPublicKeyId"));
				oauth.Ht(claims);
				oauth.Hl(headers);
				oauth.HF(request.Lu("jwt_subject"));
				oauth.XH(request.Lu("jwt_cert_store"));
				oauth.Hn("RS256");
				WLj.J(oauth, request, true);
			}
			else
			{
				// authmode must be non-null, since ToUpper runs before the emptiness check. "app"
				// in any case selects mode 1; everything else selects mode 0.
				string authMode = request.Lu("authmode").ToUpper();
				bool isApp = !LF.Sk(authMode) && authMode.Equals("APP");
				if (isApp)
				{
					WLj.X(oauth, request, true, 1);
				}
				else
				{
					WLj.X(oauth, request, true, 0);
				}
			}
			WjA.r(request, oauth, this.useJwt);
		}

		public string Dx()
		{
			string result = null;
			return result;
		}

		public void Hy(ked<iBq> rows)
		{
		}

		public void Hw(iVj request)
		{
		}
	}
}
