using System;
#if !CLOUD
using System.Windows.Forms;
#endif

namespace rvp220H
{
	internal sealed class dt : bj

	{
		public string y()
		{
			string ac = biu;
			return ac;
		}

		public void b(string ac)
		{
			biu = ac;
		}
		public void u(string ac)
		{
			biv = ac;
		}
		public void o(string ac)
		{
			w = ac;
		}
		public void r(string ac)
		{
			ac = ac.ToLower((System.Globalization.CultureInfo.InvariantCulture));
			if (ac.Equals(("bearer")))
			{
				bjf = 0;
			}
			else if (ac.Equals(("mac")))
			{
				bjf = 1;
			}
		}
		public string u()
		{
			switch (bjf)
			{
				case 0:
					return "Bearer";
				case 1:
					return "MAC";
				default:
					return "Unknown";
			}
		}

		public int b()
		{
			int ac = bji;
			return ac;
		}

		private void S(string ac)
		{
			if (!D((ac)))
			{
				bji = base.g(ac);
			}
		}

		public string e()
		{
			string ac = bjy;
			return ac;
		}

		public void g(string ac)
		{
			bjy = ac;
			string af = ac;

			SIt ai = null;
			try
			{
				SIX ak = new SIX((af));

				if (ak.D())
				{
					ai = new SIt((ak));
					byte[] am = new byte[ai.Lw()];
					ai.h((am), 0, am.Length);
					af = SCY.oe((am));
				}
				dS ap = new dS(null, new object());
				ap.S(true);
				ap.o(true);
				ap.Pg((af));
				string aq = D((ap), ("/json/private_key"));
				if (aq.Length > 0)
				{
					bjs = aq;
					X = 7;
					bjt = "";
					s = "*";
				}
				string @as = D((ap), ("/json/client_email"));
				if (@as.Length > 0)
				{
					bju = @as;
				}
			}
			catch (Exception)
			{
			}
			finally
			{
				if (ai != null)
				{
					try
					{
						ai.LX();
					}
					catch (Exception)
					{
					}
					ai = null;
				}
			}
		}

		public bool P()
		{
			bool ac = bkg;
			return ac;
		}

		public string I()
		{
			string ac = bjg;
			return ac;
		}

		public void l(string ac)
		{
			bjg = ac;
		}

		public string W()
		{
			string ac = R;
			return ac;
		}

		public void K(string ac)
		{
			R = ac;
		}

		private void C()
		{
			biu = "";
			biv = "";
			biw = "";
			bix = "";
			M = true;
			biz.Clear();
			w = "";
			bja = "";
			bjl = false;
			bjj = 0;
			bjk = 0;
			bjp.Clear();
			bjq.Clear();
			E = "https://www.googleapis.com/oauth2/v1/tokeninfo";
			Jc = "http://oauth.net/grant_type/device/1.0";
			bkk = true;
			bjs = "";
			X = 0;
			bjt = "";
			s = "*";
			v = "";
			bju = "";
			bjv = "";
			bjx = 3600;
			bjw = "RS256";
			bjr = "";
			bjz = 0;
			bka.S();
			bkb.S();
			bkc = "";
			N = "";
			bkd = "";
			bjm = 0;
			bjn = "";
			bjo = "";
			bkg = false;
			bkh = true;
			bkj = 0;
			JA = "";
		}

		private bool A(int ac)
		{
			bool af = (ac == bjm && (biy == 0 || biy == 3));
			return af;
		}

		private static bool D(string ac)
		{
			bool af = (ac == null || !(ac.Length > 0));
			return af;
		}

		private static bool P(string ac, string af)
		{
			bool ai;
			bool ak = !D((ac)) && !D((af));
			if (!ak)
			{
				ai = false;
			}
			else
			{
				ai = ac.ToLower((System.Globalization.CultureInfo.InvariantCulture)).Equals(af.ToLower((System.Globalization.CultureInfo.InvariantCulture)));
			}
			return ai;
		}

		private string H(string ac)
		{
			int af = this.b(ac, false);
			string ai;
			if (af < 0)
			{
				ai = "";
			}
			else
			{
				dW ak = (dW)biz.b(af);
				ai = ak.S();
			}
			return ai;
		}

		private int b(string ac, bool af)
		{
			ac = ac.ToLower((System.Globalization.CultureInfo.InvariantCulture));
			int am = -1;
			for (int ai = 0; ai < biz.A(); ai++)
			{
				dW ak = (dW)biz.b(ai);
				bool ap = (ak.K() != af || !ak.P().Equals(ac));
				if (!ap)
				{
					am = ai;
					break;
				}
			}
			return am;
		}
		private void d(string ac, string af, SCZ ai)
		{
			SIC ak = new SIC((ac), (af), false);
			while (ak.r())
				ai.n(ak.u());
		}

		private static string D(dS ac, string af)
		{
			try
			{
				if (ac.Pa((af)))
				{
					ac.Pn((af));
					return ac.vM();
				}
			}
			catch (Exception)
			{
			}
			return "";
		}

		private string K()
		{
			string ac;
			if (P((bjw), ("RS256")))
			{
				ac = "RSA-SHA256";
			}
			else
			{
				ac = bjw;
			}
			return ac;
		}

		private void F(string ac)
		{
			if (P((ac), ("RSA-SHA256")))
			{
				bjw = "RS256";
			}
			else
			{
				bjw = ac;
			}
		}

		private void W(string ac)
		{
			int af = bka.y(("resource"));
			if (af > -1)
			{
				bkb.A(af, ac);
			}
			else
			{
				bka.n(("resource"));
				bkb.n((ac));
			}
		}

		private string S()
		{
			int ac = bka.y(("resource"));
			string af;
			if (ac > -1)
			{
				af = bkb.u(ac);
			}
			else
			{
				af = "";
			}
			return af;
		}

		public void k(int ac, string af, string ai, string ak, string am, string ap, string[] aq, string[] @as, long[] aw, long[] ax)
		{
		}

		public void J(int ac, string af, string ai, string ak, string am, string ap, string aq, string @as, long aw, long ax)
		{
		}
		public override void ij()
		{
			this.C();
			this.Dx(bC.c);
			base.LU(4);
		}
		public override void iw()
		{
			bjl = true;
			base.iw();
		}

		public void n()
		{
			bjq.Clear();
			bjp.Clear();
			to ac = null;
			try
			{
				this.Dx(bC.c);
				this.Ds((E + "?" + ("access_token") + "=" + this.y()));
				base.LU(1);
			}
			catch (to af)
			{
				ac = af;
			}
			string ai = ain.q((base.CF()));
			if (ac != null && D((ai)))
			{
				throw ac;
			}
			string ak = "";
			ai = ai.Trim();
			if (ai.StartsWith(("{"), StringComparison.Ordinal))
			{
				this.bje.I();
				this.bje.S(true);
				this.bje.o(true);
				this.bje.Pg((ai));
				this.bje.Pn((("/")));
				dl am = this.bje.Q.J();
				while (am != null)
				{
					string ap = am.g().ToLower((System.Globalization.CultureInfo.InvariantCulture));
					string aq = am.Nd();
					if (ap.Equals(("error")))
					{
						ak = aq;
					}
					bjp.Add((ap));
					bjq.Add((aq));
					am = am.C();
				}
			}
			else
			{
				throw new to(811, "Unexpected response: " + ai);
			}
			if (ac != null)
			{
				throw new to(ac.D(), ak);
			}
		}

		protected internal override string Z(SCg ac)
		{
			int af;
			int ai;
			if (ac.l(("AuthorizationURL")))
			{
				if (ac.o())
				{
					return bix;
				}
				bix = ac.n();
				M = D((bix));
			}
			else if (ac.l(("WebServerHost")))
			{
				if (ac.o())
				{
					return bjd;
				}
				bjd = ac.n();
			}
			else if (ac.l(("ReUseWebServer")))
			{
				if (ac.o())
				{
					return string.Concat((object)bjc);
				}
				bjc = ac.P();
			}
			else if (ac.l(("AuthorizationTokenType")))
			{
				if (ac.o())
				{
					return this.u();
				}
				r(ac.n());
			}
			else if (ac.l(("WebServerResponse")))
			{
				if (ac.o())
				{
					return this.I();
				}
				this.l(ac.n());
			}
			else if (ac.l(("WebServerFailedResponse")))
			{
				if (ac.o())
				{
					return this.W();
				}
				this.K(ac.n());
			}
			else if (ac.l(("PollingInterval")))
			{
				if (ac.o())
				{
					return string.Concat((object)bjh);
				}
				bjh = ac.V();
			}
			else if (ac.l(("BrowserResponseTimeout")))
			{
				if (ac.o())
				{
					return string.Concat((object)bjj);
				}
				bjj = ac.V();
			}
			else if (ac.l(("DeviceUserCode")) && ac.o())
			{
				return this.H(("user_code"));
			}
			else if (ac.l(("TokenInfoURL")))
			{
				if (ac.o())
				{
					return E ?? "";
				}
				E = ac.F();
			}
			else if (ac.l(("ValidateToken")))
			{
				n();
			}
			else if (ac.l(("TokenInfoFieldCount")))
			{
				if (ac.o())
				{
					return string.Concat((object)bjp.A());
				}
			}
			else if (ac.l(("TokenInfoFieldName")))
			{
				if (ac.o())
				{
					return string.Concat(bjp.b(ac.H()));
				}
			}
			else if (ac.l(("TokenInfoFieldValue")))
			{
				if (ac.o())
				{
					return string.Concat(bjq.b(ac.H()));
				}
			}
			else if (ac.l(("JWTCertStoreType")))
			{
				if (ac.o())
				{
					return string.Concat((object)X);
				}
				X = ac.V();
			}
			else if (ac.l(("JWTCertStore")))
			{
				if (ac.o())
				{
					return bjs;
				}
				bjs = ac.n();
			}
			else if (ac.l(("JWTCertStorePassword")))
			{
				if (ac.o())
				{
					return bjt;
				}
				bjt = ac.n();
			}
			else if (ac.l(("JWTCertSubject")))
			{
				if (ac.o())
				{
					return s;
				}
				s = ac.n();
			}
			else if (ac.l(("JWTIssuer")))
			{
				if (ac.o())
				{
					return bju;
				}
				bju = ac.n();
			}
			else if (ac.l(("JWTAudience")))
			{
				if (ac.o())
				{
					return bjv;
				}
				bjv = ac.n();
			}
			else if (ac.l(("JWTSubject")))
			{
				if (ac.o())
				{
					return this.v;
				}
				v = ac.n();
			}
			else if (ac.l(("JWTSignatureAlgorithm")))
			{
				if (ac.o())
				{
					return this.K();
				}
				F(ac.n());
			}
			else if (ac.l(("JWTValidityTime")))
			{
				if (ac.o())
				{
					return string.Concat((object)bjx);
				}
				bjx = ac.V();
			}
			else if (ac.l(((""))))
			{
				if (ac.o())
				{
					return this.e();
				}
				g(ac.n());
			}
			else if (ac.l(("JWTServiceProvider")))
			{
				if (ac.o())
				{
					return string.Concat((object)bjz);
				}
				bjz = ac.V();
			}
			else if (ac.l(("FormVarCount")))
			{
				if (ac.o())
				{
					return string.Concat((object)bka.l());
				}
				af = ac.V();
				bka.D(af);
				bkb.D(af);
			}
			else if (ac.l(("FormVarValue")))
			{
				ai = ac.H();
				if (ai >= bkb.l())
				{
					return "";
				}
				if (ac.o())
				{
					return bkb.u(ai);
				}
				bkb.A(ai, ac.n());
				return "";
			}
			else if (ac.l(("FormVarName")))
			{
				ai = ac.H();
				if (ai >= bka.l())
				{
					return "";
				}
				if (ac.o())
				{
					return bka.u(ai);
				}
				bka.A(ai, ac.n());
				return "";
			}
			else if (ac.l(("Office365Resource")))
			{
				if (ac.o())
				{
					return this.S();
				}
				W(ac.n());
				return "";
			}
			else if (ac.l(("Office365ServiceCapability")))
			{
				if (ac.o())
				{
					return bkc;
				}
				bkc = ac.n();
				return "";
			}
			else if (ac.l(("Office365ServiceAPIVersion")))
			{
				if (ac.o())
				{
					return N;
				}
				N = ac.n();
				return "";
			}
			else if (ac.l(("Office365ServiceEndpoint")))
			{
				if (ac.o())
				{
					return bkd;
				}
				return "";
			}
			else if (ac.l(("IncludeEmptyRedirectURI")))
			{
				if (ac.o())
				{
					return bkf ? "True" : "False";
				}
				bkf = ac.P();
			}
			else if (ac.l(("AccessTokenExp")) && ac.o())
			{
				return string.Concat((object)this.b());
			}
			else if (ac.l(("AuthMethod")))
			{
				if (ac.o())
				{
					return string.Concat((object)bki);
				}
				bki = ac.V();
			}
			else if (ac.l(("CodeChallengeMethod")))
			{
				if (ac.o())
				{
					return string.Concat((object)bkj);
				}
				bkj = ac.V();
			}
			else if (ac.l(("DeviceGrantType")))
			{
				if (ac.o())
				{
					return Jc;
				}
				Jc = ac.n();
			}
			else if (ac.l(("CreateNoWindow")))
			{
				if (ac.o())
				{
					return string.Concat((object)bkk);
				}
				bkk = ac.P();
			}
			else if (ac.l(("Microsoft365AdminConsentTenant")) && ac.o())
			{
				return z;
			}
			else if (ac.l(("Microsoft365AdminConsentError")) && ac.o())
			{
				return Jk;
			}
			else if (ac.l(("Microsoft365AdminConsentErrorDesc")) && ac.o())
			{
				return JJ;
			}
			else if (ac.l(("Username")) || ac.l(("PasswordGrantUsername")))
			{
				if (ac.o())
				{
					return Q;
				}
				Q = ac.F();
			}
			else
			{
				return base.Z(ac);
			}
			return "";
		}
		internal override void @if(int ac)
		{
			try
			{
				base.@if(ac);
			}
			finally
			{
				if ((object)SCr.e() == (object)aiv && !bjb.D())
				{
					bjb.A();
				}
			}
		}

		private void F()
		{
			lock (aip)
			{
				SCr.l(aip);
				while (!bjb.D())
				{
					SCr.m(aip, 20);
				}
				SCr.l(aip);
			}
		}

		internal void o(string ac, string af)
		{
			string ai;
			string ak;
			if (!(aiv != null && (object)SCr.e() != (object)aiv))
			{
				ai = af;
				ak = "";
				int am = af.IndexOf(("?"), StringComparison.Ordinal);
				if (am > 0)
				{
					ai = SCY.F((af), 0, am);
					ak = SCY.Ts((af), am + 1);
				}
				bool ap = false;
				SCZ aq = new SCZ();
				this.d((ak), ("&"), aq);
				if (biy == 6)
				{
					SCZ @as = new SCZ();
					for (int aw = 0; aw < aq.l(); aw++)
					{
						@as.S();
						this.d((aq.u(aw)), ("="), @as);
						if (@as.l() != 2)
						{
							continue;
						}
						@as.A(1, SCY.r((3), @as.u(1)));
						string ax = @as.u(0).ToLower((System.Globalization.CultureInfo.InvariantCulture));
						if (ax.Equals(("tenant")))
						{
							z = @as.u(1);
							continue;
						}
						if (ax.Equals(("admin_consent")))
						{
							ap = SCY.TE(@as.u(1), ("true"));
							bke = ap;
							continue;
						}
						if (ax.Equals(("error")))
						{
							Jk = @as.u(1);
							continue;
						}
						if (!ax.Equals(("error_description")))
						{
							continue;
						}
						JJ = @as.u(1);
					}
				}
				else
				{
					if (A(1))
					{
						if (this.P())
						{
							if (!ai.Equals(("/nsoftwareURLFragmentResolver")))
							{
								string ay = "<!DOCTYPE html>\n<html lang=\"en\">\n    <HEAD>\n      <script>\n          window.onload = function(e) {\n              var url = window.location.href\n              var pos = url.indexOf('#')\n              var para = url.substring(pos + 1)\n              var getUrl = '" + (G.Nl() ? ("https://") : ("http://")) + G.Li() + ":" + G.LL() + "/nsoftwareURLFragmentResolver?' + para\n              var http = new(this.XMLHttpRequest || ActiveXObject)('MSXML2.XMLHTTP.3.0');\n              http.open('GET', getUrl, true);\n              http.send(null);\n          }\n      </script>\n    </HEAD>\n    <body><h3 style='color:green;margin:30px'>OAuth Get Authorization Successful!</h3></body>\n</HTML>";
								string az = string.Concat(("HTTP/1.1 200 OK\r\nContent-Length: "), ay.Length) + (("\r\nContent-Type: text/html\r\n"));
								az = string.Concat((az), ("\r\n")) + (ay);
								this.G.e((ac), SCY.oG((az)));
								return;
							}
							ai = "/";
						}
						SCZ @as = new SCZ();
						for (int aw = 0; aw < aq.l(); aw++)
						{
							@as.S();
							this.d((aq.u(aw)), ("="), @as);
							if (@as.l() != 2)
							{
								continue;
							}
							@as.A(1, SCY.r((3), @as.u(1)));
							this.biz.Add((object)(new dW(@as.u(0), @as.u(1), false)));
							string ax = @as.u(0).ToLower((System.Globalization.CultureInfo.InvariantCulture));
							if (ax.Equals(("access_token")))
							{
								this.b(@as.u(1));
								ap = true;
								continue;
							}
							if (ax.Equals(("refresh_token")))
							{
								this.o(@as.u(1));
								continue;
							}
							if (ax.Equals(("token_type")))
							{
								this.r(@as.u(1));
								continue;
							}
							if (ax.Equals(("expires_in")))
							{
								this.S(@as.u(1));
								continue;
							}
							if (!ax.Equals(("code")))
							{
								continue;
							}
							this.u(@as.u(1));
						}
					}
					else
					{
						SCZ @as = new SCZ();
						for (int aw = 0; aw < aq.l(); aw++)
						{
							@as.S();
							this.d((aq.u(aw)), ("="), @as);
							if (@as.l() != 2 || !P((@as.u(0)), ("code")))
							{
								continue;
							}
							this.biv = SCY.r((3), @as.u(1));
							ap = true;
							break;
						}
					}
				}
				bool bc = false;
				if (ai != null && !ai.Equals(("/")))
				{
					bc = true;
				}
				string[] ca = new string[]
				{
					("Content-Type: text/html\r\n")
				};
				string[] bf = ca.Clone() as string[];
				ca = new string[]
				{
					ap ? this.bjg : this.R
				};
				string[] bk = ca.Clone() as string[];
				if (bc)
				{
					bf[0] = ("HTTP/1.1 404 Not Found\r\nConnection: Close\r\n");
					bk[0] = ("Not Found");
				}
				this.P(ai, ak, bf, bk);
				string bw = bf[0];
				if (!bw.StartsWith(("HTTP/"), StringComparison.Ordinal))
				{
					bw = ("HTTP/1.1 200 OK\r\n") + (bw);
				}
				if (!bw.EndsWith(("\r\n"), StringComparison.Ordinal))
				{
					bw += "\r\n";
				}
				if (bw.IndexOf(("Content-Length"), StringComparison.Ordinal) < 0)
				{
					object cd = bw;
					bw = string.Concat(cd, ("Content-Length: "), bk[0].Length, (("\r\n")));
				}
				bw  += ("\r\n") +(bk[0]);
				this.G.e((ac), SCY.oY((bw)));
				this.G.H(ac);
				if (!bc)
				{
					this.G.J(false);
					((hv)this.G).J();
				}
			}
			else
			{
				bjb.u(ac, af);
				this.F();
			}
		}

		public void P(string ac, string af, string[] ai, string[] ak)
		{
			if (this.j != null)
			{
				this.j.m((ac), (af), ai, ak);
			}
		}
		public void W(string[] ac, string[] af)
		{
			if (this.j != null)
			{
				this.j.I(ac, af);
			}
		}
		public override void t(int ac, string af)
		{
			if (this.j != null)
			{
				this.j.m((ac), (af));
			}
		}
		public override void U(string ac, int af, string ai, string ak)
		{
			if (this.j != null)
			{
				this.j.Q((ac), (af), (ai));
			}
		}
		public override void h(string ac, bool[] af)
		{
			if (this.j != null)
			{
				this.j.e((ac), af);
			}
		}
		public override void a(int ac, string af)
		{
			base.a((ac), (af));
			if (this.j != null)
			{
				this.j.x((ac), (af));
			}
		}
		public override void c(string ac, string af)
		{
			if (this.j != null)
			{
				this.j.J((ac), af);
			}
		}
		public override void i(string ac, string af, string ai, string ak, string am, bool ap)
		{
			if (this.j != null)
			{
				this.j.w((ac), (af), (ai), (ak), (am), ap);
			}
		}
		public override void ij(int ac)
		{
			if (ac == 1)
			{
				if (this.j != null)
				{
					this.j.G((ac));
				}
			}
		}
		public override void f(int ac, long af, int ai, byte[] ak)
		{
			if (ac == 1)
			{
				if (this.j != null)
				{
					this.j.l((ac), af, (ai), (ak));
				}
			}
		}
		public override void @is(int ac)
		{
			if (ac == 1)
			{
				if (this.j != null)
				{
					this.j.v((ac));
				}
			}
		}
		public override void U(int ac, string af)
		{
			if (this.j != null)
			{
				this.j.S((ac), (af));
			}
		}
		public override void p(string ac, int af, string ai)
		{
			if (this.j != null)
			{
				this.j.o((ac), (af), (ai));
			}
		}
		public override void f(int ac, string af, string ai)
		{
			if (this.j != null)
			{
				this.j.u((ac), (af), (ai));
			}
		}

		private sealed class hl
		{
			public hl()
			{
			}
		}
	}
}
