/*
 * Validates authorization-request inputs read from sysOps, requiring authorize_url and client_id.
 * It builds a WNe from sysOps, fills unset values on it and passes it to WNW.G. The string WNW.G
 * returns is discarded here, unlike in WLL, which stores it as url. No output is written to
 * sysOps.
 */
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;

namespace alviNor
{
	internal class WLi : LP
	{
		
		public string Uy()
		{
			string dom = "";
			return dom;
		}
		public void Ug(WWY sysOps)
		{
			// Only authorize_url and client_id are required; every other check lets a value that
			// passes sR.TV through.
			if (sR.TV(sysOps.dd("authorize_url")))
			{
				throw new CF("authorize_url is required");
			}
			if (sR.TV(sysOps.dd("client_id")))
			{
				throw new CF("client_id is required");
			}
			if (!(sR.TV(sysOps.dd("version")) || sR.Rj(sysOps.dd("version"), "1.0") || sR.Rj(sysOps.dd("version"), "2.0")))
			{
				throw new CF("version should be set to one of these values: 1.0,2.0");
			}
			if (!(sR.TV(sysOps.dd("sign_method")) || sR.Rj(sysOps.dd("sign_method"), "HMAC-SHA1") || sR.Rj(sysOps.dd("sign_method"), "RSA-SHA1") || sR.Rj(sysOps.dd("sign_method"), "PLAINTEXT")))
			{
				throw new CF("sign_method should be set to one of these values: HMAC-SHA1,RSA-SHA1,PLAINTEXT");
			}
			// grant_type here accepts Code and Implicit, in mixed case, rather than the token
			// grant names used in WLN.
			if (!(sR.TV(sysOps.dd("grant_type")) || sR.Rj(sysOps.dd("grant_type"), "Code") || sR.Rj(sysOps.dd("grant_type"), "Implicit")))
			{
				throw new CF("grant_type should be set to one of these values: Code,Implicit");
			}
			if (!(sR.TV(sysOps.dd("proxy_auto")) || sR.Rj(sysOps.dd("proxy_auto"), "TRUE") || sR.Rj(sysOps.dd("proxy_auto"), "FALSE")))
			{
				throw new CF("proxy_auto should be set to one of these values: TRUE,FALSE");
			}
			if (!(sR.TV(sysOps.dd("proxy_authscheme")) || sR.Rj(sysOps.dd("proxy_authscheme"), "BASIC") || sR.Rj(sysOps.dd("proxy_authscheme"), "DIGEST") || sR.Rj(sysOps.dd("proxy_authscheme"), "PROPRIETARY") || sR.Rj(sysOps.dd("proxy_authscheme"), "NONE") || sR.Rj(sysOps.dd("proxy_authscheme"), "NTLM") || sR.Rj(sysOps.dd("proxy_authscheme"), "NEGOTIATE")))
			{
				throw new CF("proxy_authscheme should be set to one of these values: BASIC,DIGEST,PROPRIETARY,NONE,NTLM,NEGOTIATE");
			}
			if (!(sR.TV(sysOps.dd("proxy_ssltype")) || sR.Rj(sysOps.dd("proxy_ssltype"), "AUTO") || sR.Rj(sysOps.dd("proxy_ssltype"), "ALWAYS") || sR.Rj(sysOps.dd("proxy_ssltype"), "NEVER") || sR.Rj(sysOps.dd("proxy_ssltype"), "TUNNEL")))
			{
				throw new CF("proxy_ssltype should be set to one of these values: AUTO, ALWAYS, NEVER, TUNNEL");
			}
			if (!(sR.TV(sysOps.dd("firewall_type")) || sR.Rj(sysOps.dd("firewall_type"), "NONE") || sR.Rj(sysOps.dd("firewall_type"), "TUNNEL") || sR.Rj(sysOps.dd("firewall_type"), "SOCKS4") || sR.Rj(sysOps.dd("firewall_type"), "SOCKS5")))
			{
				throw new CF("firewall_type should be set to one of these values: NONE,TUNNEL,SOCKS4,SOCKS5");
			}
			// The defaults follow WLN's token-request path, with one added check on p.j().
			WNe p = WNe.Yw(sysOps);
			if (sR.TV(p.C()))
			{
				p.x("1.0");
			}
			if (sR.TV(p.j()))
			{
				p.x("");
			}
			if (sR.TV(p.Po()))
			{
				p.eT("CODE");
			}
			if (sR.TV(p.Tk()))
			{
				p.SL("FALSE");
			}
			if (sR.TV(p.TY()))
			{
				p.Sg("BASIC");
			}
			if (sR.TV(p.Tf()))
			{
				p.SU("AUTO");
			}
			if (sR.TV(p.Ti()))
			{
				p.SI("NONE");
			}
			// The third argument is false, as in WLN's call to WNW.k.
			WNW.G(p, sysOps, false);
		}
	}
}
