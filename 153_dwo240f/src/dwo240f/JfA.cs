/*
 * Checks and defaults a set of OAuth and proxy attributes on an item, then builds a user
 * authorization URL and writes it to the context output. Exec fills a new item from the input
 * item, checks each listed attribute against its allowed values and writes defaults where LA.Gh
 * returns true. Then it runs JfB.Q and JfB.c on the item. Unless JfB.c returns true, it requires
 * an authorization URL and a client id, builds a JfC object from the item and gets the URL from
 * JfB.n. It outputs the URL, tokens, the PKCE verifier and, for version 1.0, extra response values
 * before pushing the item.
 */
using System;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Web;
using MelmeTro;
using System.Web.UI;

namespace dwo240f
{
	internal class JfA : MelmeTro.RSBOperation
	{
		public string Info()
		{
			string info = "";
			return info;
		}

		public void Exec(MelmeTro.RSBContext context)
		{
			RSBItem item = context.CreateItem();
			// All checks and defaults below act on the item created here from the context, not on
			// the input item read by CopyFrom.
			item.CopyFrom(context.GetInputItem());
			// OAuthVersion gets no default: a value for which LA.Gh returns true passes unchecked,
			// and any other value must be matched by LA.NL against 1.0 or 2.0, else EM is thrown.
			if (!LA.Gh(item.GetAttr("OAuthVersion")) && !LA.NL(item.GetAttr("OAuthVersion"), "1.0") && !LA.NL(item.GetAttr("OAuthVersion"), "2.0"))
			{
				throw new EM("OAuthVersion should be set to one of these values: 1.0,2.0");
			}
			// JfV.t runs after the version check but before any default below, so it sees
			// SignMethod, timeout and the proxy settings as supplied.
			JfV.t(context, item);
			// Each block below follows one pattern: when LA.Gh returns true for the attribute it
			// gets a fixed default, otherwise a value that LA.NL matches against none of the
			// listed ones throws. The repeated !LA.Gh test in the else branch always holds there.
			if (LA.Gh(item.GetAttr("SignMethod")))
			{
				item.SetAttr("SignMethod", "HMAC-SHA1");
			}
			else if (!LA.Gh(item.GetAttr("SignMethod")) && !LA.NL(item.GetAttr("SignMethod"), "HMAC-SHA1") && !LA.NL(item.GetAttr("SignMethod"), "HMAC-SHA256") && !LA.NL(item.GetAttr("SignMethod"), "RSA-SHA1") && !LA.NL(item.GetAttr("SignMethod"), "PLAINTEXT"))
			{
				throw new EM("SignMethod should be set to one of these values: HMAC-SHA1,RSA-SHA1,PLAINTEXT");
			}
			if (LA.Gh(item.GetAttr("ResponseType")))
			{
				item.SetAttr("ResponseType", "CODE");
			}
			else if (!LA.Gh(item.GetAttr("ResponseType")) && !LA.NL(item.GetAttr("ResponseType"), "CODE") && !LA.NL(item.GetAttr("ResponseType"), "IMPLICIT"))
			{
				// ResponseType failures throw RSBException tagged "OAuth" rather than EM like the
				// neighbouring checks.
				throw new RSBException("OAuth", "ResponseType should be set to one of these values: CODE,IMPLICIT");
			}
			// CallbackUrl and timeout get defaults but no value check, so any other supplied value
			// passes through unchanged.
			if (LA.Gh(item.GetAttr("CallbackUrl")))
			{
				item.SetAttr("CallbackUrl", "http://127.0.0.1/");
			}
			if (LA.Gh(item.GetAttr("timeout")))
			{
				item.SetAttr("timeout", "60");
			}
			if (LA.Gh(item.GetAttr("proxy_auto")))
			{
				item.SetAttr("proxy_auto", "FALSE");
			}
			else if (!LA.Gh(item.GetAttr("proxy_auto")) && !LA.NL(item.GetAttr("proxy_auto"), "TRUE") && !LA.NL(item.GetAttr("proxy_auto"), "FALSE"))
			{
				throw new EM("proxy_auto should be set to one of these values: TRUE,FALSE");
			}
			if (LA.Gh(item.GetAttr("proxy_authscheme")))
			{
				item.SetAttr("proxy_authscheme", "BASIC");
			}
			else if (!LA.Gh(item.GetAttr("proxy_authscheme")) && !LA.NL(item.GetAttr("proxy_authscheme"), "BASIC") && !LA.NL(item.GetAttr("proxy_authscheme"), "DIGEST") && !LA.NL(item.GetAttr("proxy_authscheme"), "PROPRIETARY") && !LA.NL(item.GetAttr("proxy_authscheme"), "NONE") && !LA.NL(item.GetAttr("proxy_authscheme"), "NTLM") && !LA.NL(item.GetAttr("proxy_authscheme"), "NEGOTIATE"))
			{
				throw new EM("proxy_authscheme should be set to one of these values: BASIC,DIGEST,PROPRIETARY,NONE,NTLM,NEGOTIATE");
			}
			if (LA.Gh(item.GetAttr("proxy_ssltype")))
			{
				item.SetAttr("proxy_ssltype", "AUTO");
			}
			else if (!LA.Gh(item.GetAttr("proxy_ssltype")) && !LA.NL(item.GetAttr("proxy_ssltype"), "AUTO") && !LA.NL(item.GetAttr("proxy_ssltype"), "ALWAYS") && !LA.NL(item.GetAttr("proxy_ssltype"), "NEVER") && !LA.NL(item.GetAttr("proxy_ssltype"), "TUNNEL"))
			{
				throw new EM("proxy_ssltype should be set to one of these values: AUTO, ALWAYS, NEVER, TUNNEL");
			}
			if (LA.Gh(item.GetAttr("firewall_type")))
			{
				item.SetAttr("firewall_type", "NONE");
			}
			else if (!LA.Gh(item.GetAttr("firewall_type")) && !LA.NL(item.GetAttr("firewall_type"), "NONE") && !LA.NL(item.GetAttr("firewall_type"), "TUNNEL") && !LA.NL(item.GetAttr("firewall_type"), "SOCKS4") && !LA.NL(item.GetAttr("firewall_type"), "SOCKS5"))
			{
				throw new EM("firewall_type should be set to one of these values: NONE,TUNNEL,SOCKS4,SOCKS5");
			}
			// JfB.Q and JfB.c see the item only after every default is in place; when JfB.c
			// returns true, Exec ends here without output or PushItem.
			JfB.Q(item);
			bool isCustomFlow = JfB.c(item);
			if (!isCustomFlow)
			{
				if (LA.Gh(item.GetAttr("OAuthAuthorizationUrl")))
				{
					throw new RSBException("OAuthOps", "The attribute OAuthAuthorizationUrl is required by GetUserAuthorizationURL.");
				}
				// This throws only when LA.Gh returns true for both names, so either OAuthClientId
				// or client_id satisfies the check.
				if (LA.Gh(item.GetAttr("OAuthClientId")) && LA.Gh(item.GetAttr("client_id")))
				{
					throw new RSBException("OAuthOps", "The attribute OAuthClientId is required by GetUserAuthorizationURL.");
				}
				// bE, the PKCE flag and JfV.l are all applied to the object before JfB.n is asked
				// for the URL.
				JfC oauth = JfC.bk(item);
				oauth.bE(context);
				// usePkce comes from LA.LS with false as its second argument; when true, it sets
				// Jx before the URL is built and later adds PKCEVerifier from XA to the output.
				bool usePkce = LA.LS(item.GetAttr("UsePKCE"), false);
				if (usePkce)
				{
					oauth.Jx(true);
				}
				JfV.l(oauth, item);
				string url = JfB.n(oauth, context, true);
				context.SetOutput("url", url);
				// AuthToken is output only when OAuthVersion is not exactly "2.0" by a
				// case-sensitive string.Equals; AuthKey has no version condition.
				if (!LA.Gh(oauth.XL()) && !item.GetAttr("OAuthVersion").Equals("2.0"))
				{
					context.SetOutput("AuthToken", oauth.XL());
				}
				if (!LA.Gh(oauth.XF()))
				{
					context.SetOutput("AuthKey", oauth.XF());
				}
				if (usePkce)
				{
					context.SetOutput("PKCEVerifier", oauth.XA());
				}
				// Extra values from XM go to the output only for version "1.0" and when JfV.v
				// returns true.
				if (item.GetAttr("OAuthVersion").Equals("1.0") && JfV.v(context))
				{
					JAN keys = oauth.XM().H();
					while (keys.Tq())
					{
						string key = (string)keys.TA();
						// A key with a colon after its first character is passed to JqD.H with the
						// index just past the first colon, e.g. "x:y" gives 2; a key starting with
						// a colon has IndexOf 0 and is left as is.
						if (key.IndexOf(':') > 0)
						{
							key = JqD.H(key, key.IndexOf(':') + 1);
						}
						JfV.U(context, key, (string)oauth.XM().S(key));
					}
				}
				// PushItem runs only on this non-custom path.
				context.PushItem();
			}
		}
	}
}
