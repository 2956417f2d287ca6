/*
 * Signs in to ADFS and returns a SAML assertion. The constructor requires a relying party and
 * reads the URL, user and password through `OeR`. `eb` uses the integrated `Negotiate` login when
 * both user and password are empty and the forms login otherwise. Both post to the
 * IdpInitiatedSignOn URL and extract the assertion with `Oem.T`, throwing `kR` when it is empty.
 */
using System.Data.Common;
using System.Net;
namespace dds240O
{
	internal class Oek : OeI
	{
		private readonly string user;
		private readonly string password;
		private readonly string url;
		private readonly string relyingParty;
		private readonly LIA opener;

		public Oek(LIA lQOpener, string relyingParty)
		{
			this.opener = lQOpener;
			this.relyingParty = relyingParty;
			if (jd.tP(relyingParty))
			{
				// This check runs before any credentials are read.
				throw new CF("[ADFS] Login failed: You must provide a relyingParty for authenticating with ADFS.");
			}

			OeR credentials = new OeR(lQOpener);
			url = credentials.n(OeC.wr);
			user = credentials.F();
			password = credentials.C();
		}

		public string eb(OOg pStatement)
		{
			// Only when both are empty. If just one is set, the forms login runs with the other
			// one empty.
			if (jd.tP(this.user) && jd.tP(this.password))
			{
				return IntegratedLogin();
			}

			return FormsLogin();
		}

		private string FormsLogin()
		{
			Oy lQConn = sL.ml(opener.jt());
			lQConn.g(null);
			lQConn.qs("application/x-www-form-urlencoded");
			lQConn.Cg(SignOnUrl());
			lQConn.qv(1);
			lQConn.qa(true);

			lQConn.hb().Add("Password");

			// do normal Logon post with user name and password
			OI lQIn = new OI(lQConn, false);
			lQIn.a("UserName", this.user);
			lQIn.a("Password", this.password);
			lQIn.a("AuthMethod", "FormsAuthentication");
			
			string lQHtml;
			try {
				lQHtml = new Os().s(lQIn);
			} finally {
				lQIn.m();	
			}

			// get the saml assertion
			string lQSaml = Oem.T(lQHtml);

			if (jd.tP(lQSaml))
			{
				throw new kR("", "Failed to parse SAML assertion response.");
			}

			return lQSaml;
		}

		private string IntegratedLogin()
		{
			Oy lQConn = sL.ml(opener.jt());
			lQConn.Cg(SignOnUrl());

			string lQHtml = Negotiate(lQConn);

			string lQSaml = Oem.T(lQHtml);

			if (jd.tP(lQSaml))
			{
				throw new kR("", "Failed to parse SAML assertion response.");
			}
			return lQSaml;
		}

		private string SignOnUrl()
		{
			// The relying party goes through `jd.tU` before being placed in `loginToRp`.
			return this.url +
			"/adfs/ls/IdpInitiatedSignOn.aspx?loginToRp=" + jd.tU(this.relyingParty); 
		}


		private string Negotiate(Oy pNQConn)
		{
			pNQConn.qv(1);

			// the Authorization request header will contain a Negotiate token.
			pNQConn.d("Negotiate");

			pNQConn.Cv("Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 10.0; WOW64; Trident/7.0; .NET4.0C; .NET4.0E)");

			// trigger SSPI
			pNQConn.qK("UsePlatformSecurityAPI=" + jd.tw(jd.Ws(opener.rD("UsePlatformSecurityAPI"), true)));
			pNQConn.qK("PreAuthenticate=true");

			// ~NT~ Prepare response
			OI lQIn = new OI(pNQConn, false);

			string lQHtml;
			try {
				lQHtml = new Os().Q(lQIn);
			} finally {
				lQIn.m();
			}

			return lQHtml;
		}
	}
}
