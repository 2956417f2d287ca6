/*
 * R runs a generic OAuth token flow. v loads values from d into the string fields, J copies them
 * into q, and R then adds scope, grant type, auth mode and fej values. R checks the required URLs
 * and client credentials and ends with the virtual ly, where subclasses send q on. CuB and Cuv
 * call k before R.
 */
using System;
using cuu2d0;

namespace cao220y
{
	internal class Cui : CuD
	{			
		/// <summary>
		/// These fields carry values from v to R: o is the resource, H the tenant, r the callback
		/// URL, Y and q the client id and secret, e the grant type, b the version, and i, V, P and
		/// n the four token URLs.
		/// </summary>
		public string o = null;
		public string H = null;
		public string r = null;
		public string Y = null;
		public string q = null;
		public string e = null;
		public string b = null;
		public string i = null;
		public string V = null;
		public string P = null;
		public string n = null;
		
		protected internal virtual void v()
		{
			b = d.sn("OAuthVersion");
			i = d.sn("OAuthAuthorizationUrl");
			V = d.sn("OAuthAccessTokenUrl");
			P = d.sn("OAuthRequestTokenUrl");
			n = d.sn("OAuthRefreshTokenURL");
			
			string resource = d.sn("AzureResource");
			// AzureResource is read first, and AzureADResource only when tEv.Un flags it; the
			// tenant works the same way, and H stays null when both fail.
			if (tEv.Un(resource)) {
				resource = d.sn("AzureADResource");
			}
			o = resource;

			string tenant = d.sn("AzureTenant");
			if (tEv.Un(tenant)) {
				tenant = d.sn("AzureADTenant");
			}
			if (!tEv.Un(tenant))
				H = tenant;
			
			e = tEv.AD(base.q.UK("OAuthGrantType"),d.sn("OAuthGrantType"));
			Y = d.sn("oauthclientid");
			q = d.sn("oauthclientsecret");
			if (!tEv.Un(d.sn("CallbackUrl")))
			{
				r = d.sn("CallbackUrl");
			}
		}
		
		protected internal void J()
		{
			base.q.eG("version", b);
			base.q.eG("OAuthAuthorizationUrl", i);
			base.q.eG("OAuthAccessTokenUrl", V);

			// The resource, and after it the tenant, are written only when o passes the test; H
			// then replaces the b value already written under version.
			if (!tEv.Un(o))
			{
				base.q.eG("param:resource",o);
				if (!tEv.Un(H))
				{
					base.q.eG("version",H);
				}
			}
			base.q.eG("callbackurl", r);
			base.q.eG("oauthversion", b);
		}
		
		protected internal void R(sns context)
		{
			v();
			J();
			if (tEv.Un(base.q.UK("scope")) && !tEv.Un(d.sn("scope")))
			{
				base.q.eG("scope",d.sn("scope"));
			}
			// A context granttype overrides e before it is written, so the checks below see the
			// override.
			if (!tEv.Un(context.UV("granttype")))
			{
				e = context.UV("granttype");
			}
			base.q.eG("granttype", e);
			if (!tEv.Un(b))
			{
				if (b.Equals("1.0") && tEv.Un(P))
				{
					throw CRt.J("GetOAuthAccessToken", "The OAuthRequestTokenURL must be specified when using OAuth version 1.0.");
				}
			}
			if (tEv.Un(V))
			{
				throw CRt.J("GetOAuthAccessToken", "The OAuthAccessTokenURL must be specified.");
			}
			// Equals is case-sensitive, so only exactly "REFRESH" with a refresh URL puts that URL
			// in place of OAuthAccessTokenUrl.
			if ("REFRESH".Equals(e) && !tEv.Un(n))
			{
				base.q.eG("OAuthAccessTokenUrl",n);
			}
			if (!tEv.Ay(e, "PASSWORD") && (tEv.Un(Y) || tEv.Un(q)))
			{
				throw CRt.J("GetOAuthAccessToken", "The OAuthClientId and OAuthClientSecret values must be specified.");
			}
			
			if (!tEv.Un(context.UV("authmode")))
			{
				String authMode = context.UV("authmode");
				// Web in any casing becomes Web; any other authmode becomes App.
				if (authMode.ToLower().Equals("web"))
				{
					base.q.eG("authmode","Web");
				}
				else
				{
					base.q.eG("authmode","App");
				}
			}

			if (!tEv.Un(fej.UV("AuthToken")))
			{
				base.q.eG("AuthToken",fej.UV("AuthToken"));
			}

			if (!tEv.Un(fej.UV("AuthSecret")))
			{
				base.q.eG("AuthSecret",fej.UV("AuthSecret"));
			}

			if (!tEv.Un(fej.UV("CallbackUrl")))
			{
				base.q.eG("CallbackUrl",fej.UV("CallbackUrl"));
			}
			
			// ly runs last, so overrides see q fully filled; the base ly does nothing.
			ly();

		}

		protected internal virtual void ly()
		{
			
		}
	}
}
