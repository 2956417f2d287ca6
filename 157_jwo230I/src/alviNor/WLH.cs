/*
 * Validates and defaults the OAuth and connection settings taken from sysOps, runs a token request
 * through WNe and WNW, and copies the token values back onto sysOps. A setting that passes sR.TV
 * gets a default; any other value must match its listed values or a CF is thrown. A WNe built from
 * config is topped up from sysOps inputs. Then WNW.V or WNW.k is chosen from the WNW.V(config)
 * result, the auth mode and the grant type. Outputs are written with tN, and sysOps.XU runs last.
 */
using System;
using System.Reflection;
using System.Text;
using System.Data;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Web;

namespace alviNor
{
	internal class WLH : LP
	{
		
		public string Uy()
		{
			string dom = "";
			return dom;
		}
		public void Ug(WWY sysOps)
		{
			WFQ config = sysOps.Xb();
			sR.KX(sysOps.XA(), config, false);
			WLg.V(sysOps, config);
			bool val;
			WNe p;
			string grantType;
			string key;
			WMj keys;
			// OAuthVersion is only checked, never defaulted.
			if (!sR.TV(config.Wy("OAuthVersion")))
			{
				if (!(sR.Rj(config.Wy("OAuthVersion"), "1.0") || sR.Rj(config.Wy("OAuthVersion"), "2.0")))
				{
					throw new CF("OAuthVersion should be set to one of these values: 1.0,2.0");
				}
			}
			if (sR.TV(config.Wy("SignMethod")))
			{
				config.tH("SignMethod", "HMAC-SHA1");
			}
			else if (!(sR.TV(config.Wy("SignMethod")) || sR.Rj(config.Wy("SignMethod"), "HMAC-SHA1") || sR.Rj(config.Wy("SignMethod"), "HMAC-SHA256") || sR.Rj(config.Wy("SignMethod"), "RSA-SHA1") || sR.Rj(config.Wy("SignMethod"), "PLAINTEXT")))
			{
				throw new CF("SignMethod should be set to one of these values: HMAC-SHA1,PLAINTEXT");
			}
			// GrantType gets no default here; the separate granttype key is defaulted to CODE
			// further down.
			if (!(sR.TV(config.Wy("GrantType")) || sR.Rj(config.Wy("GrantType"), "CODE") || sR.Rj(config.Wy("GrantType"), "PASSWORD") || sR.Rj(config.Wy("GrantType"), "CLIENT") || sR.Rj(config.Wy("GrantType"), "REFRESH") || sR.Rj(config.Wy("GrantType"), "SAML_1")))
			{
				throw new CF("GrantType should be set to one of these values: CODE,PASSWORD,CLIENT,REFRESH, SAML_1");
			}
			if (sR.TV(config.Wy("timeout")))
			{
				config.tH("timeout", "60");
			}
			if (sR.TV(config.Wy("proxy_auto")))
			{
				config.tH("proxy_auto", "FALSE");
			}
			else if (!(sR.TV(config.Wy("proxy_auto")) || sR.Rj(config.Wy("proxy_auto"), "TRUE") || sR.Rj(config.Wy("proxy_auto"), "FALSE")))
			{
				throw new CF("proxy_auto should be set to one of these values: TRUE,FALSE");
			}
			if (sR.TV(config.Wy("proxy_authscheme")))
			{
				config.tH("proxy_authscheme", "BASIC");
			}
			else if (!(sR.TV(config.Wy("proxy_authscheme")) || sR.Rj(config.Wy("proxy_authscheme"), "BASIC") || sR.Rj(config.Wy("proxy_authscheme"), "DIGEST") || sR.Rj(config.Wy("proxy_authscheme"), "PROPRIETARY") || sR.Rj(config.Wy("proxy_authscheme"), "NONE") || sR.Rj(config.Wy("proxy_authscheme"), "NTLM") || sR.Rj(config.Wy("proxy_authscheme"), "NEGOTIATE")))
			{
				throw new CF("proxy_authscheme should be set to one of these values: BASIC,DIGEST,PROPRIETARY,NONE,NTLM,NEGOTIATE");
			}
			if (sR.TV(config.Wy("proxy_ssltype")))
			{
				config.tH("proxy_ssltype", "AUTO");
			}
			else if (!(sR.TV(config.Wy("proxy_ssltype")) || sR.Rj(config.Wy("proxy_ssltype"), "AUTO") || sR.Rj(config.Wy("proxy_ssltype"), "ALWAYS") || sR.Rj(config.Wy("proxy_ssltype"), "NEVER") || sR.Rj(config.Wy("proxy_ssltype"), "TUNNEL")))
			{
				throw new CF("proxy_ssltype should be set to one of these values: AUTO, ALWAYS, NEVER, TUNNEL");
			}
			if (sR.TV(config.Wy("firewall_type")))
			{
				config.tH("firewall_type", "NONE");
			}
			else if (!(sR.TV(config.Wy("firewall_type")) || sR.Rj(config.Wy("firewall_type"), "NONE") || sR.Rj(config.Wy("firewall_type"), "TUNNEL") || sR.Rj(config.Wy("firewall_type"), "SOCKS4") || sR.Rj(config.Wy("firewall_type"), "SOCKS5")))
			{
				throw new CF("firewall_type should be set to one of these values: NONE,TUNNEL,SOCKS4,SOCKS5");
			}
			if (sR.TV(config.Wy("granttype")))
			{
				config.tH("granttype", "CODE");
			}
			// The defaults are written before config reaches WNW.u and WNW.V, so both calls see
			// them; val picks the WNW call below.
			WNW.u(config);
			val = WNW.V(config);
			if (sR.TV(config.Wy("OAuthAccessTokenUrl")))
			{
				throw new CF("The attribute OAuthAccessTokenUrl is required by GetAccessToken.");
			}
			p = WNe.Yb(config);
			// A sysOps input fills p only where p's own value passes sR.TV and the input does not,
			// so a value already on p wins.
			if (!(!sR.TV(p.PH()) || sR.TV(sysOps.dd("authtoken"))))
			{
				p.eb(sysOps.dd("authtoken"));
			}
			if (!(!sR.TV(p.PP()) || sR.TV(sysOps.dd("authkey"))))
			{
				p.ep(sysOps.dd("authkey"));
			}
			if (!(!sR.TV(p.m()) || sR.TV(sysOps.dd("oauthverifier"))))
			{
				p.eb(sysOps.dd("oauthverifier"));
			}
			p.Yp(sysOps);
			WLg.h(p, config);
			grantType = p.Po();
			// A client grant with both p.x() and p.Tm() passing sR.TV flags p with
			// useBasicAuthToGetToken before any WNW call.
			if (WeA.o(grantType, "client") && sR.TV(p.x()) && sR.TV(p.Tm()))
			{
				p.SA("useBasicAuthToGetToken");
			}
			if (sR.Rj(grantType, "refresh"))
			{
				string refreshUrl = sR.RL(config.Wy("OAuthRefreshTokenURL"), p.T());
				p.e(refreshUrl);
			}
			string authMode = sR.RL(sysOps.dd("AuthMode"), "APP").ToUpper();
			// PKCE is never turned on for a refresh grant, even when UsePKCE is set.
			bool usePkce = sR.RY(config.Wy("UsePKCE"), false) && !sR.Rj(grantType, "refresh");
			if (usePkce)
			{
				p.eM(true);
				string pkceVerifier = config.Wy("PKCEVerifier");
				// In WEB mode a verifier is required; in any other mode one is passed to p only if
				// supplied.
				if (authMode.Equals("WEB"))
				{
					if (sR.TV(pkceVerifier))
					{
						throw new CF("PKCEVerifier is required when getting access tokens with UsePKCE=true");
					}
					else
					{
						p.eA(pkceVerifier);
					}
				}
				else if (!sR.TV(pkceVerifier))
				{
					p.eA(pkceVerifier);
				}
			}
			// Example: val false, AuthMode "app" and grant PASSWORD give authMode "APP". The grant
			// is not client, and password skips the HTTP-context check, so WNW.k gets 1. WEB mode
			// or a client grant falls to the last branch with 0.
			if (val)
			{
				WNW.V(p, sysOps, true);
			}
			else if (authMode.Equals("APP") && !WeA.o(grantType, "client"))
			{
				if (!WeA.o(grantType, "password") && IsHttpContextPresent())
				{
					throw new Mu("OAuth", "HTTP context should be null when App mode is set.");
				}
				WNW.k(p, sysOps, true, 1);
			}
			else
			{
				WNW.k(p, sysOps, true, 0);
			}
			if (!sR.TV(p.PH()))
			{
				sysOps.tN("OAuthAccessToken",  p.PH());
			}
			if (!sR.TV(p.PP()))
			{
				sysOps.tN("OAuthAccessTokenSecret",  p.PP());
			}
			// Every key in p.PQ() is visited. expires_in and refresh_token get fixed output names,
			// and any other key goes to WLg.e only when WLg.I(sysOps) holds.
			keys = p.PQ().u();
			while (keys.Mv())
			{
				key = (string) keys.MN();
				if (WeA.o(key, "expires_in"))
				{
					sysOps.tN("ExpiresIn",  (string) p.PQ().e(key));
				}
				else if (WeA.o(key, "refresh_token"))
				{
					sysOps.tN("OAuthRefreshToken",  (string) p.PQ().e(key));
				}
				else if (WLg.I(sysOps))
				{
					WLg.e(sysOps, key, (string) p.PQ().e(key));
				}
			}
			// XU follows all outputs; an exception earlier in the method skips it.
			sysOps.XU();
		}
		/// <summary>
		/// Reads System.Web.HttpContext.Current by reflection and reports whether it is non-null.
		/// The type name uses System.Web's public key token, as two lowercase hex digits per byte,
		/// and the runtime's major.minor version plus ".0.0"; a 4.0.x runtime gives
		/// Version=4.0.0.0. Any failure, including GetType returning null, lands in the catch and
		/// yields false.
		/// </summary>
		private bool IsHttpContextPresent()
		{
			try
			{
				Assembly value = Assembly.LoadWithPartialName("System.Web");
				byte[] key = value.GetName().GetPublicKeyToken();
				StringBuilder keyStr = new StringBuilder();
				for (int n = 0; n < key.Length; n++)
				{
					keyStr.Append(key[n].ToString("x2"));
				}
				string typeStrVal = "System.Web.HttpContext, System.Web, Version=" + System.Environment.Version.Major + "." + System.Environment.Version.Minor + ".0.0, Culture=neutral, PublicKeyToken=" + keyStr.ToString();
				Type type = Type.GetType(typeStrVal);
				PropertyInfo piVal = type.GetProperty("Current");
				object contextVal = piVal.GetValue(null, null);
				return contextVal != null;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
