/*
 * Checks an access-token request's query settings and runs the token step through Yht.y.
 * access_token_url is required and each option must match its listed choices, or nJ is thrown. A
 * YhM from YhM.Kv then gets defaults for its unset options. authmode picks the last argument to
 * Yht.y, 1 for APP and 0 otherwise, and APP mode is refused with Dg while an HTTP context exists.
 */
using System;
using System.Text;

namespace fu220A
{
	internal class YtY : QY
	{

		public string YO()
		{
			string toEmit = "";
			return toEmit;
		}

		public void eN(cra query)
		{

			if (pf.DY((string)query.ic("access_token_url")))
				throw new nJ("access_token_url is required");
			if (!pf.DY((string)query.ic("version")) && !pf.vH((string)query.ic("version"), "1.0") && !pf.vH((string)query.ic("version"), "2.0"))
				throw new nJ("version should be set to one of these values: 1.0,2.0");

			// Here sign_method allows only HMAC-SHA1 and PLAINTEXT, and grant_type has its own
			// four choices, unlike the authorization check in YtD.
			if (!pf.DY((string)query.ic("sign_method")) && !pf.vH((string)query.ic("sign_method"), "HMAC-SHA1") && !pf.vH((string)query.ic("sign_method"), "PLAINTEXT"))
				throw new nJ("sign_method should be set to one of these values: HMAC-SHA1,PLAINTEXT");

			if (!pf.DY((string)query.ic("grant_type")) && !pf.vH((string)query.ic("grant_type"), "CODE") && !pf.vH((string)query.ic("grant_type"), "PASSWORD") && !pf.vH((string)query.ic("grant_type"), "CLIENT") && !pf.vH((string)query.ic("grant_type"), "REFRESH"))
				throw new nJ("grant_type should be set to one of these values: CODE,PASSWORD,CLIENT,REFRESH");

			if (!pf.DY((string)query.ic("proxy_auto")) && !pf.vH((string)query.ic("proxy_auto"), "TRUE") && !pf.vH((string)query.ic("proxy_auto"), "FALSE"))
				throw new nJ("proxy_auto should be set to one of these values: TRUE,FALSE");

			if (!pf.DY((string)query.ic("")) && !pf.vH((string)query.ic(""), "BASIC") && !pf.vH((string)query.ic(""), "DIGEST") && !pf.vH((string)query.ic(""), "PROPRIETARY") && !pf.vH((string)query.ic(""), "NONE") && !pf.vH((string)query.ic(""), "NTLM") && !pf.vH((string)query.ic(""), "NEGOTIATE"))
				throw new nJ("proxy_authscheme should be set to one of these values: BASIC,DIGEST,PROPRIETARY,NONE,NTLM,NEGOTIATE");

			if (!pf.DY((string)query.ic("proxy_ssltype")) && !pf.vH((string)query.ic("proxy_ssltype"), "AUTO") && !pf.vH((string)query.ic("proxy_ssltype"), "ALWAYS") && !pf.vH((string)query.ic("proxy_ssltype"), "NEVER") && !pf.vH((string)query.ic("proxy_ssltype"), "TUNNEL"))
				throw new nJ("proxy_ssltype should be set to one of these values: AUTO, ALWAYS, NEVER, TUNNEL");

			if (!pf.DY((string)query.ic("firewall_type")) && !pf.vH((string)query.ic("firewall_type"), "NONE") && !pf.vH((string)query.ic("firewall_type"), "TUNNEL") && !pf.vH((string)query.ic("firewall_type"), "SOCKS4") && !pf.vH((string)query.ic("firewall_type"), "SOCKS5"))
				throw new nJ("firewall_type should be set to one of these values: NONE,TUNNEL,SOCKS4,SOCKS5");

			YhM OAuthData = YhM.Kv(query);
			if (pf.DY(OAuthData.q()))
				OAuthData.T("1.0");
			if (pf.DY(OAuthData.GL()))
				OAuthData.wK("CODE");
			if (pf.DY(OAuthData.Pw()))
				OAuthData.Km("FALSE");
			if (pf.DY(OAuthData.Ph()))
				OAuthData.Kw("BASIC");
			if (pf.DY(OAuthData.Po()))
				OAuthData.Kd("AUTO");
			if (pf.DY(OAuthData.Pm()))
				OAuthData.dy("NONE");

			// Because of the upper-casing, "app" and "App" also select APP mode.
			string authmode = pf.vb(query.ic("authmode"), "APP").ToUpper();
			if (authmode.Equals("APP"))
			{
				if (IsHttpContextAvailable())
				{
					throw new Dg("OAuth", "HTTP context should be null when App mode is set.");
				}
				Yht.y(OAuthData, query, false, 1);
			}
			else
			{
				Yht.y(OAuthData, query, false, 0);
			}
		}

		/// <summary>
		/// Looks up HttpContext.Current by reflection. The assembly-qualified name is built from
		/// the runtime's major and minor version and System.Web's public key token in lowercase
		/// hex; for example, runtime 4.0 gives Version=4.0.0.0. Any exception, such as System.Web
		/// or the type not being found, yields false.
		/// </summary>
		private bool IsHttpContextAvailable()
		{
			try
			{
				// Load the System.Web assembly.
				System.Reflection.Assembly asmSysWeb =
					System.Reflection.Assembly.LoadWithPartialName("System.Web");

				// Get the public key token.
				byte[] keyToken = asmSysWeb.GetName().GetPublicKeyToken();
				System.Text.StringBuilder keyTokenText = new System.Text.StringBuilder();
				for (int i = 0; i < keyToken.Length; i++)
				{
					// Each byte becomes two lowercase hex digits, so an 8-byte token yields 16
					// characters.
					keyTokenText.Append(keyToken[i].ToString("x2"));
				}

				// Get the type for HttpContext.
				string refToSysWeb = "System.Web.HttpContext, System.Web, Version=" +
					System.Environment.Version.Major + "." +
					System.Environment.Version.Minor +
					".0.0, Culture=neutral, PublicKeyToken=" + keyTokenText.ToString();

				// Get the HttpContext type.
				Type tpHttpContext = Type.GetType(refToSysWeb);
				// Get the Current property object.
				System.Reflection.PropertyInfo pCurrent =
					tpHttpContext.GetProperty("Current");

				// Pull out the HttpContext.Current value.
				object ctx = pCurrent.GetValue(null, null);
				// Returns true only when the static Current property gives a non-null context.
				return (ctx != null);
			}
			catch (Exception)
			{
			}
			return false;
		}
	}
}
