/*
 * Checks and defaults an item built from the input, then obtains an OAuth access token and writes
 * the token, secret, expiry, refresh token and other response values to the output. The item goes
 * through LA.bP, JfV.t, checks and defaults, and then becomes a JfC object. That object takes
 * fallback values from context inputs before bE and JfV.l run on it. Grant type and AuthMode then
 * pick JfB.G for a custom flow, JfB.d with 1, or JfB.d with 0. The XM response entries are mapped
 * to outputs before PushItem.
 */
using System;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Web;
using System.Linq;
using MelmeTro;
using System.Web.UI;
using System.Reflection;

namespace dwo240f
{
	internal class JfW : MelmeTro.RSBOperation
	{
		public string Info()
		{
			string info = "";
			return info;
		}

		public void Exec(MelmeTro.RSBContext context)
		{
			MelmeTro.RSBItem item = context.CreateItem();
			LA.bP(context.GetInputItem(), item, false);

			// Unlike JfA, JfV.t runs here before any check or default.
			JfV.t(context, item);

			if (!LA.Gh(item.GetAttr("OAuthVersion")) && !LA.NL(item.GetAttr("OAuthVersion"), "1.0") && !LA.NL(item.GetAttr("OAuthVersion"), "2.0"))
				throw new EM("OAuthVersion should be set to one of these values: 1.0,2.0");

			if (LA.Gh(item.GetAttr("SignMethod"))) {
				item.SetAttr("SignMethod", "HMAC-SHA1");
			} else if (!LA.Gh(item.GetAttr("SignMethod")) && !LA.NL(item.GetAttr("SignMethod"), "HMAC-SHA1") && !LA.NL(item.GetAttr("SignMethod"), "HMAC-SHA256") && !LA.NL(item.GetAttr("SignMethod"), "RSA-SHA1") && !LA.NL(item.GetAttr("SignMethod"), "PLAINTEXT")) {
				throw new EM("SignMethod should be set to one of these values: HMAC-SHA1,PLAINTEXT");
			}

			// GrantType accepts SAML_1 besides the values JfO allows for grant_type, and it gets
			// no default here.
			if (!LA.Gh(item.GetAttr("GrantType")) && !LA.NL(item.GetAttr("GrantType"), "CODE") && !LA.NL(item.GetAttr("GrantType"), "PASSWORD") && !LA.NL(item.GetAttr("GrantType"), "CLIENT") && !LA.NL(item.GetAttr("GrantType"), "REFRESH") && !LA.NL(item.GetAttr("GrantType"), "SAML_1"))
				throw new EM("GrantType should be set to one of these values: CODE,PASSWORD,CLIENT,REFRESH, SAML_1");

			// Like the blocks after it, this sets a default when LA.Gh returns true for the
			// attribute; the blocks with a list otherwise throw EM for a value LA.NL matches
			// against none of the listed ones.
			if (LA.Gh(item.GetAttr("timeout")))
				item.SetAttr("timeout", "60");

			if (LA.Gh(item.GetAttr("proxy_auto"))) {
				item.SetAttr("proxy_auto", "FALSE");
			} else if (!LA.Gh(item.GetAttr("proxy_auto")) && !LA.NL(item.GetAttr("proxy_auto"), "TRUE") && !LA.NL(item.GetAttr("proxy_auto"), "FALSE")) {
				throw new EM("proxy_auto should be set to one of these values: TRUE,FALSE");
			}

			if (LA.Gh(item.GetAttr("proxy_authscheme"))) {
				item.SetAttr("proxy_authscheme", "BASIC");
			} else if (!LA.Gh(item.GetAttr("proxy_authscheme")) && !LA.NL(item.GetAttr("proxy_authscheme"), "BASIC") && !LA.NL(item.GetAttr("proxy_authscheme"), "DIGEST") && !LA.NL(item.GetAttr("proxy_authscheme"), "PROPRIETARY") && !LA.NL(item.GetAttr("proxy_authscheme"), "NONE") && !LA.NL(item.GetAttr("proxy_authscheme"), "NTLM") && !LA.NL(item.GetAttr("proxy_authscheme"), "NEGOTIATE")) {
				throw new EM("proxy_authscheme should be set to one of these values: BASIC,DIGEST,PROPRIETARY,NONE,NTLM,NEGOTIATE");
			}

			if (LA.Gh(item.GetAttr("proxy_ssltype"))) {
				item.SetAttr("proxy_ssltype", "AUTO");
			} else if (!LA.Gh(item.GetAttr("proxy_ssltype")) && !LA.NL(item.GetAttr("proxy_ssltype"), "AUTO") && !LA.NL(item.GetAttr("proxy_ssltype"), "ALWAYS") && !LA.NL(item.GetAttr("proxy_ssltype"), "NEVER") && !LA.NL(item.GetAttr("proxy_ssltype"), "TUNNEL")) {
				throw new EM("proxy_ssltype should be set to one of these values: AUTO, ALWAYS, NEVER, TUNNEL");
			}

			if (LA.Gh(item.GetAttr("firewall_type"))) {
				item.SetAttr("firewall_type", "NONE");
			} else if (!LA.Gh(item.GetAttr("firewall_type")) && !LA.NL(item.GetAttr("firewall_type"), "NONE") && !LA.NL(item.GetAttr("firewall_type"), "TUNNEL") && !LA.NL(item.GetAttr("firewall_type"), "SOCKS4") && !LA.NL(item.GetAttr("firewall_type"), "SOCKS5")) {
				throw new EM("firewall_type should be set to one of these values: NONE,TUNNEL,SOCKS4,SOCKS5");
			}

			if (LA.Gh(item.GetAttr("granttype")))
				item.SetAttr("granttype", "CODE");

			JfB.Q(item);

			// isCustomFlow is computed before the token URL check but used only at the final
			// branch, so a custom flow still needs OAuthAccessTokenUrl.
			bool isCustomFlow = JfB.c(item);

			if (LA.Gh(item.GetAttr("OAuthAccessTokenUrl")))
				throw new EM("The attribute OAuthAccessTokenUrl is required by GetAccessToken.");

			JfC oauth = JfC.bk(item);

			// The authtoken, authkey and oauthverifier inputs are applied only where the getter
			// tested first returns a value for which LA.Gh is true and the input is not, so values
			// already taken from the item are kept.
			if (LA.Gh(oauth.XL()) && !LA.Gh(context.GetInput("authtoken")))
				oauth.z(context.GetInput("authtoken"));

			if (LA.Gh(oauth.XF()) && !LA.Gh(context.GetInput("authkey")))
				oauth.JU(context.GetInput("authkey"));

			if (LA.Gh(oauth.j()) && !LA.Gh(context.GetInput("oauthverifier")))
				oauth.z(context.GetInput("oauthverifier"));

			// bE and JfV.l run after these fallbacks, so they see the merged values.
			oauth.bE(context);

			JfV.l(oauth, item);

			string grantType = oauth.XE();

			// For a grant type JqD.t matches with "client", and when LA.Gh returns true for both K
			// and FI, ka receives "useBasicAuthToGetToken".
			if (JqD.t(grantType, "client") && LA.Gh(oauth.K()) && LA.Gh(oauth.FI()))
				oauth.ka("useBasicAuthToGetToken");

			if (LA.NL(grantType, "refresh")) {
				// The OAuthRefreshTokenURL attribute goes to LA.LU with oauth.Q() as second
				// argument, and the result is passed to U.
				string refreshUrl = LA.LU(item.GetAttr("OAuthRefreshTokenURL"), oauth.Q());
				oauth.U(refreshUrl);
			}

			string authMode = LA.LU(context.GetInput("AuthMode"), "APP").ToUpper();

			// PKCE is never enabled when LA.NL matches the grant type with "refresh". In WEB mode
			// a verifier is required and EM is thrown without one; in other modes one is applied
			// only if present.
			bool usePkce = (LA.LS(item.GetAttr("UsePKCE"), false) && !LA.NL(grantType, "refresh"));
			if (usePkce) {
				oauth.Jx(true);
				string pkceVerifier = item.GetAttr("PKCEVerifier");
				if (authMode.Equals("WEB")) {
					if (LA.Gh(pkceVerifier))
						throw new EM("PKCEVerifier is required when getting access tokens with UsePKCE=true");
					oauth.Ji(pkceVerifier);
				} else {
					if (!LA.Gh(pkceVerifier))
						oauth.Ji(pkceVerifier);
				}
			}

			// A custom flow wins over AuthMode. In APP mode a client grant still goes to JfB.d
			// with 0, and a password grant skips the HTTP-context check but still passes 1.
			if (isCustomFlow) {
				JfB.G(oauth, context, true);
			} else if (authMode.Equals("APP") && !JqD.t(grantType, "client")) {
				if (!JqD.t(grantType, "password") && IsHttpContextAvailable())
					throw new RSBException("OAuth", "HTTP context should be null when App mode is set.");
				JfB.d(oauth, context, true, 1);
			} else {
				JfB.d(oauth, context, true, 0);
			}

			// Token and secret are output only when LA.Gh returns false for them.
			if (!LA.Gh(oauth.XL()))
				context.SetOutput("OAuthAccessToken", oauth.XL());

			if (!LA.Gh(oauth.XF()))
				context.SetOutput("OAuthAccessTokenSecret", oauth.XF());

			// Keys matched by JqD.t with expires_in and refresh_token get named outputs; every
			// other key is written through JfV.U only when JfV.v returns true.
			JAN keys = oauth.XM().H();

			while (keys.Tq()) {
				string key = (string)keys.TA();

				if (JqD.t(key, "expires_in")) {
					context.SetOutput("ExpiresIn", (string)oauth.XM().S(key));
				} else if (JqD.t(key, "refresh_token")) {
					context.SetOutput("OAuthRefreshToken", (string)oauth.XM().S(key));
				} else if (JfV.v(context)) {
					JfV.U(context, key, (string)oauth.XM().S(key));
				}
			}

			// PushItem runs on every path that did not throw, including the custom flow.
			context.PushItem();
		}

		private bool IsHttpContextAvailable()
		{
			try {
				Assembly webAssembly = Assembly.LoadWithPartialName("System.Web");
				byte[] tokenBytes = webAssembly.GetName().GetPublicKeyToken();
				StringBuilder token = new StringBuilder();

				for (int index = 0; index < tokenBytes.Length; index++) {
					token.Append(tokenBytes[index].ToString("x2"));
				}

				string typeName = "System.Web.HttpContext, System.Web, Version=" + Environment.Version.Major + "." + Environment.Version.Minor + ".0.0, Culture=neutral, PublicKeyToken=" + token.ToString();

				Type t = Type.GetType(typeName);

				PropertyInfo p = t.GetProperty("Current");
				object current = p.GetValue(null, null);

				return current != null;
			} catch (Exception) { }

			return false;
		}
	}
}
