/*
 * Base for OAuth commands. It reads OAuth settings from the connection into fields, writes them
 * into the parameter set N, checks them and then hands off to a hook. k drives the order: i loads
 * the fields, b copies them, the checks follow, and lz runs last so a derived class sees the
 * finished parameters.
 */
using System;
namespace belmelia
{
	/// <summary>Provides base functionality for OAuth performed commands.</summary>
	internal class QYr : QFF
	{
		/// <summary>
		/// These fields are filled by i and read by b and k; i leaves x and N unchanged when the
		/// tenant or callback is empty.
		/// </summary>
		public string R = null;
		public string x = null;
		public string N = null;
		public string w = null;
		public string d = null;
		public string s = null;
		public string L = null;
		public string E = null;
		public string G = null;
		public string p = null;
		public string Q = null;
		/// <summary>Gets authentication parameters saved in the connection.</summary>
		protected internal virtual void i()
		{
			L = dsu.aI("OAuthVersion");
			E = dsu.aI("OAuthAuthorizationUrl");
			G = dsu.aI("OAuthAccessTokenUrl");
			p = dsu.aI("OAuthRequestTokenUrl");
			Q = dsu.aI("OAuthRefreshTokenURL");
			string resource = dsu.aI("AzureResource");
			// AzureADResource is read only when rH.Le is true for AzureResource, and the tenant
			// uses the same fallback.
			bool empty = !rH.Le(resource);
			if (!empty)
			{
				resource = dsu.aI("AzureADResource");
			}
			R = resource;
			string tenant = dsu.aI("AzureTenant");
			empty = !rH.Le(tenant);
			if (!empty)
			{
				tenant = dsu.aI("AzureADTenant");
			}
			empty = rH.Le(tenant);
			if (!empty)
			{
				x = tenant;
			}
			// A grant type in the parameters takes precedence over the connection setting.
			s = rH.Do(base.N.BI("OAuthGrantType"), dsu.aI("OAuthGrantType"));
			w = dsu.aI("oauthclientid");
			d = dsu.aI("oauthclientsecret");
			empty = rH.Le(dsu.aI("CallbackUrl"));
			if (!empty)
			{
				N = dsu.aI("CallbackUrl");
			}
		}

		/// <summary>Performs basic setup for the command.</summary>
		protected internal void b()
		{
			base.N.gx("version", L);
			base.N.gx("OAuthAuthorizationUrl", E);
			base.N.gx("OAuthAccessTokenUrl", G);
			bool empty = rH.Le(R);
			if (!empty)
			{
				base.N.gx("param:resource", R);
				empty = rH.Le(x);
				if (!empty)
				{
					base.N.gx("version", x);
				}
			}
			base.N.gx("callbackurl", N);
			base.N.gx("oauthversion", L);
		}

		/// <summary>Performs extra work for the command to initialize and process the command.</summary>
		/// <param name="context">The execution context.</param>
		/// <exception cref="OW">The OAuthRequestTokenURL was not specified when using OAuth version 1.0 or the OAuthAccessTokenURL was not specified.</exception>
		protected internal void k(QQU context)
		{
			i();
			b();
			bool flag = !rH.Le(base.N.BI("scope")) || rH.Le(dsu.aI("scope"));
			if (!flag)
			{
				base.N.gx("scope", dsu.aI("scope"));
			}
			flag = rH.Le(context.OO("granttype"));
			if (!flag)
			{
				s = context.OO("granttype");
			}
			base.N.gx("granttype", s);
			flag = rH.Le(L);
			if (!flag)
			{
				// With OAuth version 1.0 a request token URL is required.
				flag = !L.Equals("1.0") || !rH.Le(p);
				if (!flag)
				{
					throw QzQ.D("GetOAuthAccessToken", "The OAuthRequestTokenURL must be specified when using OAuth version 1.0.", new object[0]);
				}
			}
			flag = !rH.Le(G);
			if (!flag)
			{
				throw QzQ.D("GetOAuthAccessToken", "The OAuthAccessTokenURL must be specified.", new object[0]);
			}
			// This is an exact, case-sensitive match: only "REFRESH" with a refresh URL set points
			// the access token URL at that refresh URL.
			flag = !"REFRESH".Equals(s) || rH.Le(Q);
			if (!flag)
			{
				base.N.gx("OAuthAccessTokenUrl", Q);
			}
			// PASSWORD grants skip this check, while every other grant needs both a client id and
			// a client secret.
			flag = rH.Dm(s, "PASSWORD") || !rH.Le(w) && !rH.Le(d);
			if (!flag)
			{
				throw QzQ.D("GetOAuthAccessToken", "The OAuthClientId and OAuthClientSecret values must be specified.", new object[0]);
			}
			flag = rH.Le(context.OO("authmode"));
			if (!flag)
			{
				string authMode = context.OO("authmode");
				// Any casing of "web" becomes Web, and every other non-empty authmode becomes App.
				flag = !authMode.ToLower().Equals("web");
				if (!flag)
				{
					base.N.gx("authmode", "Web");
				}
				else
				{
					base.N.gx("authmode", "App");
				}
			}
			// AuthToken, AuthSecret and CallbackUrl from dsn are copied into N only when present.
			flag = rH.Le(dsn.OO("AuthToken"));
			if (!flag)
			{
				base.N.gx("AuthToken", dsn.OO("AuthToken"));
			}
			flag = rH.Le(dsn.OO("AuthSecret"));
			if (!flag)
			{
				base.N.gx("AuthSecret", dsn.OO("AuthSecret"));
			}
			flag = rH.Le(dsn.OO("CallbackUrl"));
			if (!flag)
			{
				base.N.gx("CallbackUrl", dsn.OO("CallbackUrl"));
			}
			this.lz();
		}

		/// <summary>Sets any authorization properties in the connection.</summary>
		protected internal virtual void lz()
		{
		}
	}
}
