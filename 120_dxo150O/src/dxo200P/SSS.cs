/*
 * Runs Xero authorization and writes the resulting tokens back onto the connection. vM rejects
 * PRIVATE apps and sends OAUTH2 and PKCE to the OAuth2 flow. Every other value, including an unset
 * one, takes the OAuth1 flow. Each flow configures SMI and runs it through SMw.OU, in app mode or
 * web mode taken from "authmode". Any failure becomes an XeroOpsAuth error that carries the OAuth
 * error text when one is available.
 */
using System;
namespace dxo200P
{
	internal class SSS : DD
	{
		public string vH()
		{
			string result = "";
			return result;
		}

		private void AuthorizeOAuth1(RGR connection)
		{
			SMI oauth = SMI.iZ(connection);
			oauth.L("1.0");
			oauth.ii("Xero Authorization Successful!");
			oauth.io("Xero Authorization Failed!");
			oauth.i("https://api.xero.com/oauth/AccessToken");
			oauth.o("https://api.xero.com/oauth/RequestToken");
			oauth.Q(connection.wU("OAuthClientId"));
			oauth.Tv(connection.wU("OAuthClientSecret"));
			// Only PARTNER apps sign with a certificate, so the certificate store settings are
			// passed on only in that case.
			if (Fe.hW(connection.wU("XeroAppAuthentication"), "PARTNER"))
			{
				oauth.TG(1);
				oauth.ov(connection.wU("CertificateStore"));
				oauth.oi(connection.wU("CertificateStorePassword"));
				oauth.oT(connection.wU("CertificateStoreType"));
				oauth.oo(connection.wU("CertificateSubject"));
			}
			string authMode = Fe.hD(connection.wU("authmode"), "Web").ToUpper();
			string authorizeUrl = "https://api.xero.com/oauth/Authorize";
			if (authMode.Equals("APP"))
			{
				// The payroll scopes are added to the authorize URL only in app mode with schema
				// PAYROLLAUS; web mode uses the plain URL.
				if (Fe.hC(connection.wU("schema"), "PAYROLLAUS"))
				{
					authorizeUrl += "?scope=payroll.employees,payroll.leaveapplications,payroll.payitems,payroll.payrollcalendars,payroll.payruns,payroll.superfunds,payroll.settings,payroll.timesheets,payroll.payslip";
				}
				oauth.C(authorizeUrl);
				// App mode always uses a localhost callback and ignores CallbackURL; web mode
				// below uses CallbackURL instead.
				oauth.Ti("http://localhost/");
				try
				{
					SMw.OU(oauth, connection, true, 1);
				}
				catch (Exception ex)
				{
					string oauthError = oauth.LQ();
					if (Fe.Dq(oauthError))
					{
						throw new vx("XeroOpsAuth", Fe.aY(ex));
					}
					throw new vx("XeroOpsAuth", "Failure during OAuth: " + oauthError);
				}
			}
			else
			{
				oauth.C(authorizeUrl);
				// AuthToken and AuthKey take priority; OAuthAccessToken and OAuthAccessTokenSecret
				// are used only when those are empty.
				string accessToken = Fe.Dq(connection.wU("AuthToken")) ? connection.wU("OAuthAccessToken") : connection.wU("AuthToken");
				oauth.To(accessToken);
				string accessTokenSecret = Fe.Dq(connection.wU("AuthKey")) ? connection.wU("OAuthAccessTokenSecret") : connection.wU("AuthKey");
				oauth.TN(accessTokenSecret);
				oauth.iG(connection.wU("OAuthRefreshToken"));
				oauth.Ti(connection.wU("CallbackURL"));
				oauth.m(connection.wU("Verifier"));
				try
				{
					SMw.OU(oauth, connection, true, 0);
				}
				catch (Exception ex)
				{
					string oauthError = oauth.LQ();
					if (Fe.Dq(oauthError))
					{
						throw new vx("XeroOpsAuth", Fe.aY(ex));
					}
					throw new vx("XeroOpsAuth", "Failure during OAuth: " + oauthError);
				}
			}
			string token = oauth.z();
			RlP parameters = oauth.LP();
			if (parameters != null && parameters.B() > 0)
			{
				Rlc enumerator = parameters.m();
				while (enumerator.UO())
				{
					string name = (string)enumerator.Uj();
					// Names are lowercased before matching. Only these three response parameters
					// are copied, onto OAuthRefreshToken, ExpiresIn and XeroMUID.
					name = name.ToLower();
					if (name.Equals("oauth_session_handle"))
					{
						connection.Fb("OAuthRefreshToken", (string)parameters.Y(name));
					}
					if (name.Equals("oauth_expires_in"))
					{
						connection.Fb("ExpiresIn", (string)parameters.Y(name));
					}
					if (name.Equals("xero_org_muid"))
					{
						connection.Fb("XeroMUID", (string)parameters.Y(name));
					}
				}
			}
			connection.Fb("OAuthAccessToken", token);
			connection.Fb("OAuthAccessTokenSecret", oauth.LX());
			connection.FH("Xero authentication", null);
		}

		private void AuthorizeOAuth2(RGR connection, bool usePkce)
		{
			string refreshToken = connection.wU("OAuthRefreshToken");
			string clientId = connection.wU("OAuthClientId");
			string clientSecret = connection.wU("OAuthClientSecret");
			SMI oauth = SMI.iZ(connection);
			oauth.L("2.0");
			oauth.ii("Xero Authorization Successful!");
			oauth.io("Xero Authorization Failed!");
			oauth.i("https://identity.xero.com/connect/token");
			oauth.Q(clientId);
			oauth.Tv(clientSecret);
			oauth.C("https://login.xero.com/identity/connect/authorize");
			string authMode = Fe.hD(connection.wU("authmode"), "Web").ToUpper();
			RlP tokenHeaders = oauth.Ln();
			// The token request carries client credentials as a Basic header built from
			// "clientId:clientSecret".
			tokenHeaders.C("Authorization", "Basic " + Fe.Ur(clientId + ":" + clientSecret));
			oauth.Ty(tokenHeaders);
			// Unless grant_type is "refresh", an authorization-code flow is set up; "refresh"
			// instead exchanges OAuthRefreshToken.
			if (!Fe.hW(connection.wU("grant_type"), "refresh"))
			{
				oauth.Tm("code");
				if (authMode.Equals("APP"))
				{
					RlP authorizeParameters = oauth.LP();
					authorizeParameters.C("scope", SSG.i(connection));
					oauth.TR(authorizeParameters);
				}
				oauth.Tk(usePkce);
				oauth.Ta("SHA256");
				if (usePkce)
				{
					if (authMode.Equals("WEB"))
					{
						oauth.TP(connection.wU("PKCEVerifier"));
					}
					// FixedPKCENonce is applied after PKCEVerifier, so when both are set the fixed
					// nonce is the one used.
					string fixedNonce = connection.wU("FixedPKCENonce");
					if (!Fe.Dq(fixedNonce))
					{
						oauth.TP(fixedNonce);
					}
				}
			}
			else
			{
				oauth.Tm("refresh");
			}
			string accessToken = Fe.Dq(connection.wU("AuthToken")) ? connection.wU("OAuthAccessToken") : connection.wU("AuthToken");
			oauth.To(accessToken);
			oauth.iG(refreshToken);
			oauth.Ti(connection.wU("CallbackURL"));
			oauth.m(connection.wU("Verifier"));
			try
			{
				// Only "WEB" selects flow mode 0; any other authmode, such as "APP", uses 1.
				int flowMode = authMode.Equals("WEB") ? 0 : 1;
				SMw.OU(oauth, connection, true, flowMode);
			}
			catch (Exception ex)
			{
				string oauthError = oauth.LQ();
				if (Fe.Dq(oauthError))
				{
					throw new vx("XeroOpsAuth", Fe.aY(ex));
				}
				throw new vx("XeroOpsAuth", "Failure during OAuth: " + oauthError);
			}
			string token = oauth.z();
			RlP responseParameters = oauth.LP();
			// ExpiresIn and OAuthRefreshToken are updated only when the response includes them, so
			// a refresh without a new refresh token keeps the old one.
			if (responseParameters != null)
			{
				if (responseParameters.ContainsKey("expires_in"))
				{
					connection.Fb("ExpiresIn", (string)responseParameters.Y("expires_in"));
				}
				if (responseParameters.ContainsKey("refresh_token"))
				{
					connection.Fb("OAuthRefreshToken", (string)responseParameters.Y("refresh_token"));
				}
			}
			connection.Fb("OAuthAccessToken", token);
			connection.FH("Xero authentication", null);
		}

		public void vM(RGR connection)
		{
			if (Fe.Q())
			{
				Fe.Bh(connection, null);
			}
			string authType = connection.wU("XeroAppAuthentication");
			if (Fe.hW(authType, "PRIVATE"))
			{
				throw new vx("OAuthGetAuthorizationURL", "PRIVATE applications do not need to fetch access tokens");
			}
			if (Fe.hW(authType, "OAUTH2") || Fe.hW(authType, "PKCE"))
			{
				this.AuthorizeOAuth2(connection, Fe.hW(authType, "PKCE"));
				return;
			}
			this.AuthorizeOAuth1(connection);
		}
	}
}
