/*
 * Configures OAuth and sign-in settings for SharePoint connections. The static J checks the url,
 * then picks on-premise setup in dpT or ConfigureOnline, which reuses or obtains an SSO cookie, or
 * else chooses the OAuth scope and endpoint settings. Ei builds OAuth settings from the base,
 * marks secret request and response fields as sensitive, and through b prefixes each scope with
 * the site URL. N decides whether offline_access is added.
 */
using System;

namespace obdevan
{
	internal class dIv : dNJ
	{
		// Protected Members
		protected internal string N = "AuthURL";

		// Constructors
		public dIv() {}

		public dIv(string authProperty)
		{
			N = authProperty;
		}

		// Helper Methods
		public override UKX Ei(Uqm context)
		{
			UKX settings = base.Ei(context);
			settings.oq("useEvdeFenCallback", "true");
			// Client secret, code and refresh token join the sensitive URL parameters; access and
			// refresh tokens are marked sensitive in responses.
			this.h(settings, "client_secret,code,refresh_token");
			n(settings, "access_token,refresh_token");
			settings.oq("oauthendpointversion", "2.0");
			// b runs last so it works on the scope left by the base settings.
			this.b(settings, context);
			return settings;
		}

		public void b(UKX settings, Uqm context)
		{
			pN connection = (pN)context.Po("connection");
			string siteUrl = Lc.MB(connection.gP("URL"), true);
			Uhg scopes = new Uhg();
			if (!Lc.hh(settings.PP("scope")))
			{
				string[] parts = Lc.aw(settings.PP("scope"), true, ' ');
				for (int index = 0; index < parts.Length; index++)
				{
					scopes.FT(siteUrl).FT("/").FT(parts[index]);
					if (index != parts.Length - 1)
					{
						scopes.FT(" ");
					}
				}
			}
			else
			{
				settings.oq("scope", siteUrl + "/AllSites.Manage");
			}
			// AuthURL and AccessToken get offline_access appended, AdminAuthURL gets the prefixed
			// scopes alone, and any other N leaves scope as it was.
			if (Lc.Mx(N, "AuthURL") || Lc.Mx(N, "AccessToken"))
			{
				settings.oq("scope", scopes + " offline_access");
			}
			else if (Lc.Mx(N, "AdminAuthURL"))
			{
				settings.oq("scope", scopes.ToString());
			}
		}

		public void n(UKX settings, string attributes)
		{
			settings.oq("encodingsensitiveattributes", "true");
			settings.oq("sensitiveresponseattributes", attributes);
		}

		public void h(UKX settings, string parameters)
		{
			string current = settings.PP("sensitiveurlparams");
			settings.oq("encodingsensitivepostdata", "true");
			// Appends to any existing list with a comma, e.g. 'a' plus 'b,c' gives 'a,b,c'; an
			// empty or missing list takes the parameters alone.
			current += string.IsNullOrEmpty(current) ? parameters : "," + parameters;
			settings.oq("sensitiveurlparams", current);
		}

		public override string LE()
		{
			string result = "YOUR_OAUTH_CLIENT_ID";
			return result;
		}

		public override string LF()
		{
			string result = "YOUR_OAUTH_CLIENT_SECRET";
			return result;
		}

		// Exposed Static Methods
		public static void J(pN connection, Uqm context, UKX settings)
		{
			// A url is required, or a 500 error is thrown; the edition has its spaces removed
			// before it is compared and stored.
			if (Lc.hh(settings.PP("url")))
			{
				throw dvg.I("500", "The URL is required");
			}
			string edition = connection.gP("sharepointedition").Replace(" ", "");
			settings.oq("edition", edition);
			if (Lc.Mx(edition, "SharepointOnPremise"))
			{
				dpT.e(context, settings, connection);
			}
			else
			{
				ConfigureOnline(connection, context, settings);
			}
		}

		// Internal Static Methods
		private static void ConfigureOnline(pN connection, Uqm context, UKX settings)
		{
			// With SSO, a cookie already in _ssoCookie is reused as the Cookie header; otherwise
			// dpJ logs in, its cookie becomes the header and is saved on the connection, and a
			// failed save is rethrown as Om 500.
			if (dpT.b(connection))
			{
				settings.oq("UseSSO", "true");
				if (!Lc.hh(connection.gP("_ssoCookie")))
				{
					if (!Lc.hh(connection.gP("SSODomain")))
					{
						settings.oq("SSODomain", connection.gP("SSODomain"));
					}
					settings.oq("siteurl", settings.PP("url"));
					settings.oq("SSOLoginUrl", connection.gP("SSOLoginUrl"));
					settings.oq("SSOProperties", connection.gP("SSOProperties"));
					dpJ login = new dpJ();
					login.G(context, settings);
					settings.oq("header:name", "Cookie");
					settings.oq("header:value", login.dmk);
					try
					{
						connection.WA("_ssoCookie", login.dmk);
					}
					catch (Exception ex)
					{
						throw new Om("500", Lc.XD(ex));
					}
				}
				else
				{
					settings.oq("header:name", "Cookie");
					settings.oq("header:value", connection.gP("_ssoCookie"));
				}
			}
			else
			{
				string authScheme = settings.PP("");
				bool isOAuth = Lc.MS(new string[] {"OAUTH", "AzureAD"}, "OAUTH");
				bool isJwt = Lc.Mx(authScheme, "OAUTHJWT");
				bool isServicePrincipal = Lc.Mx(authScheme, "AzureServicePrincipal");
				string grantType = connection.gP("oauthgranttype");
				string scope = connection.gP("scope");
				// Online connections without SSO need one of the OAuth-style schemes; anything
				// else stops with error 300.
				if (!(isOAuth || isJwt || isServicePrincipal || Lc.Mx(authScheme, "SharepointOauth"))) {
					throw new Om("300", "To connect to Sharepoint Online using the REST schema AuthScheme should be set to OAuth, SharePointOAuth, AzureServicePrincipal or OAuthJWT.");
				}
				// AzureServicePrincipal with a CLIENT grant type throws when the connection
				// property read here is empty.
				if (isServicePrincipal && Lc.hh(connection.gP("")) && Lc.Mx(grantType, "CLIENT"))
				{
					throw new Om("300", "Please provide OAuthJWTCert and OAuthJWTCertType connection properties while using AzureAD App for Client Credentials");
				}
				// Scope is filled only when settings have none: the connection's scope unless
				// empty or NONE, else .default for JWT, service principal or client grant, else
				// AllSites.Manage; b later prefixes it with the site URL.
				if (Lc.hh(settings.PP("scope")))
				{
					if (!Lc.hh(scope) && !Lc.Mx(scope, "NONE") && Lc.hh(settings.PP("scope")))
					{
						settings.oq("scope", connection.gP("scope"));
					}
					else if (isJwt || isServicePrincipal || Lc.Mx(grantType, "CLIENT"))
					{
						settings.oq("scope", ".default");
					}
					else
					{
						settings.oq("scope", "AllSites.Manage");
					}
				}
				// dpd.I is set from the connection through Lc.MU with the dpd.q value as the
				// alternative; authscheme NONE and version 2.0 follow for the OAuth flow.
				settings.oq(dpd.I, Lc.MU(connection.gP(dpd.I), connection.gP(dpd.q)));
				settings.oq("authscheme", "NONE");
				settings.oq("version", "2.0");
			}
		}
	}
}
