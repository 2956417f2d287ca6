/*
 * Authenticates to SharePoint and passes the resulting security cookie and expiry back to the
 * context. Connect checks the user, password and site URL, or only the site URL when usesso is on.
 * It then takes the on-premise ADFS path when the edition value matches SharePointOnPremise and
 * the online path otherwise. Both paths return a cookie-and-expiry pair, which SaveCookie hands
 * back. An SSL handshake failure is rethrown as AuthenticationException, and any other
 * MetadataException passes through unchanged.
 */
using System;
using System.Data;
using System.Data.SqlTypes;
using System.Data.OleDb;
using System.Web.UI;
using System.Web;
using System.Security.Cryptography;
using Microsoft.Win32;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Data.Common;

namespace DataProviderCore 
 
{
	internal class SharePointAuthenticator2
		: IBatchVisitor,IAuthenticator
	{
		private ConverterContext settings;
		private TraceWriter log;
		/// <summary>
		/// Matched as a substring of the MetadataException message in Connect.
		/// </summary>
		private static readonly string SslHandshakeError = "Cannot conclude ssl handshake.";
		public string GetDialect()
		{
			string l = "";
			return l;
		}
		
		public void Connect(ConverterContext ha)
		{
			settings = ha; 
			log = ((ProviderConnectionCore)settings.Ko("connection")).vn();

			string b = ha.KK("user");
			string e = ha.KK("password");
			string g = ha.KK("siteurl");
			string i = StringUtil.dG(ha.KK("edition"), " ", "");
			bool j = StringUtil.oh(ha.KK("usesso"), false);
			// Without SSO, this test fails with a message that asks for user, password and site
			// URL; with SSO it passes, and the next test requires only the site URL.
			bool m = j || (!StringUtil.xf(b) && !StringUtil.xf(e) && !StringUtil.xf(g));
			if (!(m)) 
			{
				throw ErrorFactory.D("SharePoint Exception", "The user, password, or site URL cannot be empty.");
			}
			m = !(j) || !StringUtil.xf(g);
			if (!(m)) 
			{
				throw ErrorFactory.D("SharePoint Exception", "The site URL cannot be empty.");
			}
			string[] k = null;
			try 
			{
				m = !(StringUtil.ov("SharePointOnPremise", i));
				if (!(m)) 
				{
					k = this.GetPremiseCookies(ha, b, e, g);
				}
				else 
				{
					k = this.GetOnlineCookies(ha, b, e, g, j);
				}
			}
			catch (MetadataException a) 
			{
				// Only a message that contains the SSL handshake text is wrapped in
				// AuthenticationException, and the match is case-sensitive.
				m = !(a.i().Contains(SslHandshakeError));
				if (!(m)) 
				{
					throw new AuthenticationException(a);
				}
				else 
				{
					throw;
				}
			}
			this.SaveCookie(ha, k[0], k[1]);
		}
		private string[] GetOnlineCookies(ConverterContext a, string b, string p, string p0, bool i)
		{
			RequestBuilder c = new RequestBuilder(this);
			AuthSetup.C(a, c);
			c.L(b);
			c.D(p0);
			c.e("SPOnlineAuth=true");
			c.C(p);
			string j = a.KK("stsURL");
			bool e = StringUtil.xf(j);
			if (!(e)) 
			{
				c.e("SPOnlineSTS=" + j);
			}
			e = !(i);
			if (!(e)) 
			{
				c.e("SPOnlineSSO=true");
				c.e("FollowRedirects=1");
				// The scheme value is read under an empty key and lowercased. Negotiate or
				// kerberos selects ADFS scheme 5, and anything else, including an absent value,
				// selects 4.
				string g = !(StringUtil.xf(a.KK(""))) ? a.KK("").ToLower() : "none";
				e = !(g.Equals("negotiate")) && !(g.Equals("kerberos"));
				if (!(e)) 
				{
					c.e("SPOnlineADFSAuthScheme=5");
				}
				else 
				{
					c.e("SPOnlineADFSAuthScheme=4");
				}
			}
			bool k = StringUtil.oh(a.KK("usesystemsspi"), false);
			e = !(k);
			if (!(e)) 
			{
				c.e("UseSystemSSPI=True");
			}
			// Logging is best effort: any exception here is swallowed, so a logging failure cannot
			// stop authentication.
			try 
			{
				string o = a.KK("logfile");
				e = StringUtil.xf(o);
				if (!e) 
				{
					string q = c.e("RecordToString");
					e = StringUtil.xf(q);
					if (!e) 
					{
						string s = a.KK("ConnectionId");
						log.l(2, TraceFactory.v.wK(s), StringUtil.@in(q) + "\r\n");
					}
				}
			}
			catch (System.Exception)
			{
			}
			// Returned in cookie-then-expiry order, which Connect relies on when it calls
			// SaveCookie with k[0] and k[1].
			string[] u = new string[] { c.e("SPOnlineSecurityCookies"), c.e("SPOnlineSecurityExpires") };
			return u;
		}

		private string[] GetPremiseCookies(ConverterContext a, string b, string p, string p0)
		{
			string c = a.KK("SSOProperties");
			string j = null;
			try 
			{
				ConnectionStringReader d = new ConnectionStringReader(c);
				ConnectionStringPair e = d.D();
				// The first pair keyed URNAddress or RelyingParty wins, and any later ones are
				// ignored.
				while(e != null)
				{
					bool i = StringUtil.ov("URNAddress", e.D) || StringUtil.ov("RelyingParty", e.D);
					if (i) 
					{
						j = e.c;
						break;
					}
					e = d.D();
				}
			}
			catch (System.Exception g) 
			{
				throw new MetadataException("SharePoint Exception", StringUtil.iH(g), g);
			}
			XmlNodeBuilder k = a.dv();
			k.cb(a.dw());
			k.Jh("authscheme", "NONE");
			string l = a.KK("SSOLoginUrl");
			bool m = !(StringUtil.xf(l));
			if (!(m)) 
			{
				throw new MetadataException("SharePoint Exception", "The SSOLoginUrl must be specified to use SharePoint premise ADFS Authentication.");
			}
			// j stays null when no such pair exists, and this check turns that into an error.
			m = !(StringUtil.xf(j));
			if (!(m)) 
			{
				throw new MetadataException("SharePoint Exception", "The RelyingParty must be specified to use SharePoint premise ADFS Authentication.");
			}
			string[] o = SamlAuthenticator.S(b, p, p0, k, l, j, DbTypeConverter.mp(a));
			return o;
		}

		private void SaveCookie(ConverterContext a, string b, string p)
		{
			a.bZ("cookie", b);
			bool e = !(StringUtil.xf(p));
			if (!(e)) 
			{
				a.bZ("expires", "");
			}
			else 
			{
				// The xO value is integer-divided by 60, so 7200 gives "120" and 59 gives "0"; an
				// empty expiry is stored as "".
				DateTimeValue g = DateTimeValue.k(p);
				long i = g.xO();
				a.bZ("expires", (i / 60).ToString());
			}
			a.dF();
		}
		public void OnStatus(string b)
		{
			
		}
		public void OnLog(int b, string d)
		{
			
		}
		public void OnEvent(int b, string d, string p, string p0)
		{
			
		}
	}
}
