/*
 * Holds the settings for one connection in text buffers plus a few numbers and flags, and turns
 * them into one space-separated KEY=value connect string. Each text setting has a getter that
 * reads its buffer with gE and a setter that passes its value to the buffer's e and returns that
 * call's result. o builds the string from the getters. It chooses password or certificate logon,
 * then a fixed system number or message-server routing, and adds SNC keys only when they are
 * enabled. gy keeps the system number and its two-digit text in Q in step, and sD returns the
 * common fields to their defaults.
 */
using System;

namespace rys220G
{
	internal class HdJ
	{
		/// <summary>
		/// Number last passed to gy; Q holds the same value as text, padded to two digits.
		/// </summary>
		internal int dkh;

		/// <summary>
		/// Connection type, set through gM and starting at 0.
		/// </summary>
		internal int dki;

		private bool sncEnabled;

		/// <summary>
		/// SNC quality of protection; -1 means none was set, and o then leaves SNC_QOP out.
		/// </summary>
		private int sncQop;

		/// <summary>
		/// Length of str, used by the builders below to tell empty values from filled ones; ""
		/// gives 0.
		/// </summary>
		public int D(string str)
		{
			int length = str.Length;
			return length;
		}

		internal HgW k = new HgW();

		internal HgW j = new HgW();

		internal HgW t = new HgW();

		internal HgW dka = new HgW();

		internal HgW F = new HgW();

		internal HgW dkb = new HgW();

		internal HgW i = new HgW();

		/// <summary>
		/// dkc gets "EN" both in the constructor and in sD, and o writes it as LANG.
		/// </summary>
		internal HgW dkc = new HgW();

		internal HgW W = new HgW();

		internal HgW dkd = new HgW();

		internal HgW H = new HgW();

		internal HgW g = new HgW();

		internal HgW s = new HgW();

		internal HgW Y = new HgW();

		internal HgW dke = new HgW();

		internal HgW n = new HgW();

		internal HgW R = new HgW();

		internal HgW Q = new HgW();

		internal HgW dkf = new HgW();

		internal HgW l = new HgW();

		internal HgW dkg = new HgW();

		/// <summary>
		/// A fresh object has Q "00", dkc "EN", connection type 0 and SNC off with no quality of
		/// protection, so o already writes SYSNR=00 and LANG=EN.
		/// </summary>
		public HdJ()
		{
			this.gy(0);
			this.dkc.e("EN");
			this.dki = 0;
			this.sncEnabled = false;
			this.sncQop = -1;
		}

		public string T()
		{
			string text = this.k.gE();
			string result = text;
			return result;
		}

		public string r()
		{
			string text = this.j.gE();
			string result = text;
			return result;
		}

		public string f()
		{
			string text = this.t.gE();
			string result = text;
			return result;
		}

		public string X()
		{
			string text = this.dka.gE();
			string result = text;
			return result;
		}

		public string e()
		{
			string text = this.F.gE();
			string result = text;
			return result;
		}

		public string M()
		{
			string text = this.dkb.gE();
			string result = text;
			return result;
		}

		/// <summary>
		/// Returns the two-digit text that gy wrote into Q, which o sends as SYSNR.
		/// </summary>
		public string a()
		{
			string text = this.Q.gE();
			string result = text;
			return result;
		}

		public string C()
		{
			string text = this.i.gE();
			string result = text;
			return result;
		}

		public string I()
		{
			string text = this.dkc.gE();
			string result = text;
			return result;
		}

		public string D()
		{
			string text = this.W.gE();
			string result = text;
			return result;
		}

		public int V()
		{
			int num = this.dki;
			int result = num;
			return result;
		}

		public string G()
		{
			string text = this.dkd.gE();
			string result = text;
			return result;
		}

		public string U()
		{
			string text = this.g.gE();
			string result = text;
			return result;
		}

		public string p()
		{
			string text = this.s.gE();
			string result = text;
			return result;
		}

		public string o()
		{
			string text = this.Y.gE();
			string result = text;
			return result;
		}

		public string sT()
		{
			string text = this.dke.gE();
			string result = text;
			return result;
		}

		public string sr()
		{
			string text = this.n.gE();
			string result = text;
			return result;
		}

		public string sf()
		{
			string text = this.dkf.gE();
			string result = text;
			return result;
		}

		public string sX()
		{
			string text = this.dkg.gE();
			string result = text;
			return result;
		}

		public bool se()
		{
			bool result = this.sncEnabled;
			return result;
		}

		public int sM()
		{
			int result = this.sncQop;
			return result;
		}

		public string sa()
		{
			string text = this.H.gE();
			string result = text;
			return result;
		}

		public string sC()
		{
			string text = this.R.gE();
			string result = text;
			return result;
		}

		public int p(string value)
		{
			int result = this.k.e(value);
			return result;
		}

		public int C(string value)
		{
			int result = this.j.e(value);
			return result;
		}

		public int L(string value)
		{
			int result = this.t.e(value);
			return result;
		}

		public int K(string value)
		{
			int result = this.dka.e(value);
			return result;
		}

		public int M(string value)
		{
			int result = this.F.e(value);
			return result;
		}

		public int N(string value)
		{
			int result = this.dkb.e(value);
			return result;
		}

		public int b(string value)
		{
			int result = this.i.e(value);
			return result;
		}

		public int h(string value)
		{
			int result = this.dkc.e(value);
			return result;
		}

		public int gD(string value)
		{
			int result = this.W.e(value);
			return result;
		}

		public int gg(string value)
		{
			int result = this.dkd.e(value);
			return result;
		}

		public int gi(string value)
		{
			int result = this.g.e(value);
			return result;
		}

		public int gp(string value)
		{
			int result = this.s.e(value);
			return result;
		}

		/// <summary>
		/// Turns the SNC block in o on or off; always returns 0.
		/// </summary>
		public int gR(bool value)
		{
			this.sncEnabled = value;
			int result = 0;
			return result;
		}

		/// <summary>
		/// Stores the SNC quality of protection; -1 keeps SNC_QOP out of the connect string. Always
		/// returns 0.
		/// </summary>
		public int gC(int value)
		{
			this.sncQop = value;
			int result = 0;
			return result;
		}

		public int gL(string value)
		{
			int result = this.Y.e(value);
			return result;
		}

		public int gQ(string value)
		{
			int result = this.dke.e(value);
			return result;
		}

		public int gW(string value)
		{
			int result = this.n.e(value);
			return result;
		}

		public int gK(string value)
		{
			int result = this.H.e(value);
			return result;
		}

		public int gJ(string value)
		{
			int result = this.R.e(value);
			return result;
		}

		public int gt(string value)
		{
			int result = this.dkf.e(value);
			return result;
		}

		public int gE(string value)
		{
			int result = this.dkg.e(value);
			return result;
		}

		/// <summary>
		/// Produces the certificate text for X509CERT from dkf. If HdW.EK yields any bytes, HdW.q
		/// turns them back into text; otherwise the stored text is used as it is.
		/// </summary>
		public string sI()
		{
			string text = "";
			byte[] array = HdW.EK(this.dkf.gE());
			bool flag = array.Length > 0;
			string text2;
			if (flag)
			{
				text = HdW.q(array);
			}
			else
			{
				text = this.dkf.gE();
			}
			// When both PEM markers are found, PbT.j gets the position just past the BEGIN marker
			// and the position one before the END marker, so both markers fall outside that range.
			string value = "-----BEGIN CERTIFICATE-----";
			string value2 = "-----END CERTIFICATE-----";
			int num = text.IndexOf(value);
			int num2 = text.IndexOf(value2) - 1;
			flag = (num >= 0 && num2 >= 0);
			if (flag)
			{
				text = PbT.j(text, num + value.Length, num2);
			}
			// \r\n is replaced before a lone \r so that each Windows line ending becomes one \n,
			// not two; "A\r\nB\rC" becomes "A\nB\nC".
			text2 = text.Replace("\r\n", "\n").Replace("\r", "\n");
			return text2;
		}

		/// <summary>
		/// Stores value and rebuilds Q as "0" for values up to 9, followed by the number. So 5
		/// gives "05", and 12 gives "12". Always returns 0.
		/// </summary>
		public int gy(int value)
		{
			int result = 0;
			this.dkh = value;
			this.Q.e(this.dkh > 9 ? "" : "0");
			this.Q.U(this.dkh);
			int num = result;
			return num;
		}

		/// <summary>
		/// Only values above 4 are rejected, with HdA code 817; an accepted value is stored and 0
		/// is returned.
		/// </summary>
		public int gM(int value)
		{
			int result;
			bool flag = value > 4;
			if (flag)
			{
				throw new HdA(817, "Invalid connection type value.");
			}
			this.dki = value;
			result = 0;
			return result;
		}

		/// <summary>
		/// Clears the identity, routing and logon buffers, sets Q back to "00" through gy(0) and
		/// dkc back to "EN". W, Y, dke, n, dkf, l and dkg keep their contents. The connection type
		/// and SNC settings are also kept.
		/// </summary>
		public int sD()
		{
			this.k.gx();
			this.j.gx();
			this.t.gx();
			this.dka.gx();
			this.F.gx();
			this.dkb.gx();
			this.gy(0);
			this.i.gx();
			this.dkd.gx();
			this.H.gx();
			this.g.gx();
			this.s.gx();
			this.dkc.e("EN");
			this.R.gx();
			int result = 0;
			return result;
		}

		/// <summary>
		/// Appends " name=value" with an integer; unlike U it writes even when the value is 0.
		/// </summary>
		private int G(HgW builder, string name, int value)
		{
			int result = 0;
			builder.b(' ');
			builder.q(name);
			builder.b('=');
			builder.U(value);
			int num = result;
			return num;
		}

		private int V(HgW builder, string name, string value)
		{
			int result = this.U(builder, name, value, false);
			return result;
		}

		/// <summary>
		/// Appends " name=value" only for a non-empty value, so unset keys drop out of the connect
		/// string. With quoted true the value is wrapped in double quotes, so GROUP with grp1 gives
		/// GROUP="grp1".
		/// </summary>
		private int U(HgW builder, string name, string value, bool quoted)
		{
			int result = 0;
			bool flag = this.D(value) == 0;
			int result2;
			if (flag)
			{
				result2 = 0;
			}
			else
			{
				builder.b(' ');
				builder.q(name);
				builder.b('=');
				flag = quoted;
				if (flag)
				{
					builder.b('"');
				}
				builder.q(value);
				flag = quoted;
				if (flag)
				{
					builder.b('"');
				}
				result2 = result;
			}
			return result2;
		}

		/// <summary>
		/// Builds the connect string without asking for a ticket, so the ticket stored in R is sent
		/// if there is one.
		/// </summary>
		public int gA(HgW builder)
		{
			int result = this.o(builder, false);
			return result;
		}

		/// <summary>
		/// Clears builder and writes TYPE=3 and then each non-empty setting. Every pair brings its
		/// own leading space, so client 800 and language EN give "TYPE=3  CLIENT=800 LANG=EN" with
		/// two spaces after TYPE=3.
		/// </summary>
		public int o(HgW builder, bool getTicket)
		{
			int result = 0;
			builder.gx();
			builder.e("TYPE=3 ");
			this.V(builder, "CLIENT", this.T());
			this.V(builder, "LANG", this.I());
			this.V(builder, "DEST", this.r());
			this.V(builder, "GWHOST", this.f());
			this.V(builder, "GWSERV", this.X());
			this.V(builder, "ASHOST", this.e());
			// Without a certificate in dkf, logon uses USER and PASSWD plus either a ticket
			// request (GETSSO2=1) or the ticket from sC. With a certificate, only X509CERT from sI
			// is written instead.
			bool flag = this.D(this.sf()) == 0;
			if (flag)
			{
				this.V(builder, "USER", this.C());
				this.V(builder, "PASSWD", this.M());
				flag = getTicket;
				if (flag)
				{
					this.V(builder, "GETSSO2", "1");
				}
				else
				{
					this.V(builder, "MYSAPSSO2", this.sC());
				}
			}
			else
			{
				this.V(builder, "X509CERT", this.sI());
			}
			// Without a message-server host in dkd, SYSNR from Q selects the system. Otherwise
			// MSHOST, R3NAME, the quoted GROUP and MSSERV are written, and SYSNR is left out.
			flag = this.D(this.G()) == 0;
			if (flag)
			{
				this.V(builder, "SYSNR", this.a());
			}
			else
			{
				this.V(builder, "MSHOST", this.G());
				this.V(builder, "R3NAME", this.p());
				this.U(builder, "GROUP", this.U(), true);
				this.V(builder, "MSSERV", this.sa());
			}
			// SNC_MODE is always written as 1 when SNC is on. SNC_QOP is added only for a value
			// other than -1. The three name keys are quoted and skipped when empty.
			flag = this.se();
			if (flag)
			{
				this.G(builder, "SNC_MODE", 1);
				flag = (this.sM() != -1);
				if (flag)
				{
					this.G(builder, "SNC_QOP", this.sM());
				}
				this.U(builder, "SNC_MYNAME", this.o(), true);
				this.U(builder, "SNC_PARTNERNAME", this.sT(), true);
				this.U(builder, "SNC_LIB", this.sr(), true);
			}
			int num = result;
			return num;
		}
	}
}
