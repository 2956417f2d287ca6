/*
 * Builds a user authorization URL. It validates or defaults the OAuth and connection settings from
 * sysOps. Unless WNW.V(config) is true, it then requires an authorization URL and a client id and
 * gets the URL from WNW.G using a WNe built from config. The URL, any token and key, a PKCE
 * verifier and, for OAuth 1.0, extra response values go to sysOps before XU is called.
 */
using System;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;

namespace alviNor
{
	internal class WLL : LP
	{
		
		public string Uy()
		{
			string dom = "";
			return dom;
		}
		public void Ug(WWY sysOps)
		{
			WFQ config = sysOps.Xb();
			config.Wp(sysOps.XA());
			// OAuthVersion is checked here before WLg.V runs, whereas WLH calls WLg.V first.
			if (!(sR.TV(config.Wy("OAuthVersion")) || sR.Rj(config.Wy("OAuthVersion"), "1.0") || sR.Rj(config.Wy("OAuthVersion"), "2.0")))
			{
				throw new CF("OAuthVersion should be set to one of these values: 1.0,2.0");
			}
			WLg.V(sysOps, config);
			if (sR.TV(config.Wy("SignMethod")))
			{
				config.tH("SignMethod", "HMAC-SHA1");
			}
			else if (!(sR.TV(config.Wy("SignMethod")) || sR.Rj(config.Wy("SignMethod"), "HMAC-SHA1") || sR.Rj(config.Wy("SignMethod"), "HMAC-SHA256") || sR.Rj(config.Wy("SignMethod"), "RSA-SHA1") || sR.Rj(config.Wy("SignMethod"), "PLAINTEXT")))
			{
				throw new CF("SignMethod should be set to one of these values: HMAC-SHA1,RSA-SHA1,PLAINTEXT");
			}
			if (sR.TV(config.Wy("ResponseType")))
			{
				config.tH("ResponseType", "CODE");
			}
			else if (!(sR.TV(config.Wy("ResponseType")) || sR.Rj(config.Wy("ResponseType"), "CODE") || sR.Rj(config.Wy("ResponseType"), "IMPLICIT")))
			{
				throw new Mu("OAuth", "ResponseType should be set to one of these values: CODE,IMPLICIT");
			}
			// CallbackUrl falls back to a loopback address when it passes sR.TV.
			if (sR.TV(config.Wy("CallbackUrl")))
			{
				config.tH("CallbackUrl", "http://127.0.0.1/");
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
			WNW.u(config);
			bool val = WNW.V(config);
			// When val is true nothing more happens: no URL is built, no output is written and XU
			// is not called.
			if (!val)
			{
				if (sR.TV(config.Wy("OAuthAuthorizationUrl")))
				{
					throw new Mu("OAuthOps", "The attribute OAuthAuthorizationUrl is required by GetUserAuthorizationURL.");
				}
				// Throws only when OAuthClientId and client_id both pass sR.TV; either one is
				// enough.
				if (!(!sR.TV(config.Wy("OAuthClientId")) || !sR.TV(config.Wy("client_id"))))
				{
					throw new Mu("OAuthOps", "The attribute OAuthClientId is required by GetUserAuthorizationURL.");
				}
				WNe p = WNe.Yb(config);
				p.Yp(sysOps);
				// usePkce is read once and reused below to decide whether p.PN() is written out as
				// PKCEVerifier.
				bool usePkce = sR.RY(config.Wy("UsePKCE"), false);
				if (usePkce)
				{
					p.eM(true);
				}
				WLg.h(p, config);
				string url = WNW.G(p, sysOps, true);
				sysOps.tN("url", url);
				// AuthToken is written only for a version other than 2.0 and only when p.PH()
				// fails sR.TV; AuthKey has no version check.
				if (!(sR.TV(p.PH()) || config.Wy("OAuthVersion").Equals("2.0")))
				{
					sysOps.tN("AuthToken", p.PH());
				}
				if (!sR.TV(p.PP()))
				{
					sysOps.tN("AuthKey", p.PP());
				}
				if (usePkce)
				{
					sysOps.tN("PKCEVerifier", p.PN());
				}
				if (config.Wy("OAuthVersion").Equals("1.0") && WLg.I(sysOps))
				{
					WMj keys = p.PQ().u();
					while (keys.Mv())
					{
						string key = (string) keys.MN();
						// A key with a colon after its first character is cut at the colon's index
						// plus one, so "ns:name" passes 3 to WeA.k. A colon at index 0 is left
						// alone. The cut key is also the one looked up in p.PQ().
						if (key.IndexOf(':') > 0)
						{
							key = WeA.k(key, key.IndexOf(':') + 1);
						}
						WLg.e(sysOps, key, (string) p.PQ().e(key));
					}
				}
				sysOps.XU();
			}
		}
	}
}
