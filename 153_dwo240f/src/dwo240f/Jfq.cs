/*
 * Checks raw context inputs for an authorization request, builds a JfC object from the context,
 * writes defaults into it and calls JfB.n. authorize_url and client_id are required. The other
 * inputs are compared against fixed lists only when LA.Gh returns false for them. JfB.n gets false
 * as its last argument, where JfA passes true, and its returned string is discarded here, so this
 * operation sets no output itself.
 */
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Web;
using MelmeTro;
using System.Web.UI;

namespace dwo240f
{
	internal class Jfq : MelmeTro.RSBOperation
	{
		public string Info()
		{
			string info = "";
			return info;
		}

		public void Exec(MelmeTro.RSBContext context)
		{
			// These two are the only inputs that throw when LA.Gh returns true for them.
			if (LA.Gh(context.GetInput("authorize_url")))
			{
				throw new EM("authorize_url is required");
			}
			if (LA.Gh(context.GetInput("client_id")))
			{
				throw new EM("client_id is required");
			}
			if (!LA.Gh(context.GetInput("version")) && !LA.NL(context.GetInput("version"), "1.0") && !LA.NL(context.GetInput("version"), "2.0"))
			{
				throw new EM("version should be set to one of these values: 1.0,2.0");
			}
			if (!LA.Gh(context.GetInput("sign_method")) && !LA.NL(context.GetInput("sign_method"), "HMAC-SHA1") && !LA.NL(context.GetInput("sign_method"), "RSA-SHA1") && !LA.NL(context.GetInput("sign_method"), "PLAINTEXT"))
			{
				throw new EM("sign_method should be set to one of these values: HMAC-SHA1,RSA-SHA1,PLAINTEXT");
			}
			// grant_type accepts only Code and Implicit here, unlike the CODE, PASSWORD, CLIENT
			// and REFRESH list checked by JfO.
			if (!LA.Gh(context.GetInput("grant_type")) && !LA.NL(context.GetInput("grant_type"), "Code") && !LA.NL(context.GetInput("grant_type"), "Implicit"))
			{
				throw new EM("grant_type should be set to one of these values: Code,Implicit");
			}
			if (!LA.Gh(context.GetInput("proxy_auto")) && !LA.NL(context.GetInput("proxy_auto"), "TRUE") && !LA.NL(context.GetInput("proxy_auto"), "FALSE"))
			{
				throw new EM("proxy_auto should be set to one of these values: TRUE,FALSE");
			}
			if (!LA.Gh(context.GetInput("proxy_authscheme")) && !LA.NL(context.GetInput("proxy_authscheme"), "BASIC") && !LA.NL(context.GetInput("proxy_authscheme"), "DIGEST") && !LA.NL(context.GetInput("proxy_authscheme"), "PROPRIETARY") && !LA.NL(context.GetInput("proxy_authscheme"), "NONE") && !LA.NL(context.GetInput("proxy_authscheme"), "NTLM") && !LA.NL(context.GetInput("proxy_authscheme"), "NEGOTIATE"))
			{
				throw new EM("proxy_authscheme should be set to one of these values: BASIC,DIGEST,PROPRIETARY,NONE,NTLM,NEGOTIATE");
			}
			if (!LA.Gh(context.GetInput("proxy_ssltype")) && !LA.NL(context.GetInput("proxy_ssltype"), "AUTO") && !LA.NL(context.GetInput("proxy_ssltype"), "ALWAYS") && !LA.NL(context.GetInput("proxy_ssltype"), "NEVER") && !LA.NL(context.GetInput("proxy_ssltype"), "TUNNEL"))
			{
				throw new EM("proxy_ssltype should be set to one of these values: AUTO, ALWAYS, NEVER, TUNNEL");
			}
			if (!LA.Gh(context.GetInput("firewall_type")) && !LA.NL(context.GetInput("firewall_type"), "NONE") && !LA.NL(context.GetInput("firewall_type"), "TUNNEL") && !LA.NL(context.GetInput("firewall_type"), "SOCKS4") && !LA.NL(context.GetInput("firewall_type"), "SOCKS5"))
			{
				throw new EM("firewall_type should be set to one of these values: NONE,TUNNEL,SOCKS4,SOCKS5");
			}
			// Defaults go onto the built object: each setter runs only when its paired getter
			// returns a value for which LA.Gh is true, so inputs checked above keep their values.
			JfC oauth = JfC.bM(context);
			if (LA.Gh(oauth.b()))
			{
				oauth.i("1.0");
			}
			if (LA.Gh(oauth.XX()))
			{
				oauth.i("");
			}
			if (LA.Gh(oauth.XE()))
			{
				oauth.JQ("CODE");
			}
			if (LA.Gh(oauth.FN()))
			{
				oauth.Eo("FALSE");
			}
			if (LA.Gh(oauth.Fh()))
			{
				oauth.Ea("BASIC");
			}
			if (LA.Gh(oauth.Fp()))
			{
				oauth.Ed("AUTO");
			}
			if (LA.Gh(oauth.FE()))
			{
				oauth.Ex("NONE");
			}
			// All defaults must be in place before this call, since it is the last step and
			// nothing is pushed afterwards.
			JfB.n(oauth, context, false);
		}
	}
}
