/*
 * Assembles a message from a preamble (WHL), a delivery header (WFq), a service header (WHj), a
 * Wyd signer/encryptor, a dsF body and a WHI attachment container. Most setters just forward a
 * value to one or two of these parts. The constructor configures the parts and then calls md() to
 * put them all in their starting state. me() and mG() pick their result by rnifVersion and throw
 * if it is outside 0..1.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using dds240O;

namespace dds240O
{
	internal sealed class WHW : OzF
	{
		private WHL preamble = null;
		private WFq deliveryHeader = null;
		private WHj serviceHeader = null;
		private Wyd smime = null;
		private dsF mime = null;
		private WHI attachments = null;
		private byte[] content = Ozk.I;
		/// <summary>
		/// This default of 2 does not survive construction, because md(), called from the
		/// constructor, runs k(0) first.
		/// </summary>
		private int encryptionType = 2;
		private string customValue = "";
		private string outputDirectory = "";
		private bool primaryOption = false;
		private bool prependCrLf = false;
		private int rnifVersion = 1;
		private byte[] legacyContent = Ozk.I;
		private bool defaultOnOption = true;
		private bool secondaryOption = false;
		private bool tertiaryOption = false;
		private string resultText = "";
		public WHW(object context) : base(context)
		{
			serviceHeader = new WHj(context);
			deliveryHeader = new WFq(context);
			preamble = new WHL(context);
			smime = new Wyd(null, context);
			smime.Z(true);
			smime.a("sha-256");
			mime = new dsF(null, context);
			mime.d(true);
			attachments = new WHI(context);
			attachments.d(true);
			// An exception from md() does not stop construction; md() can be called again later to
			// reset the object.
			try
			{
				md();
			}
			catch (Exception)
			{
			}
		}
		public dRs m()
		{
			dRs retVal = serviceHeader.v();
			return retVal;
		}
		public bool l()
		{
			bool retVal = primaryOption;
			return retVal;
		}
		public void B(bool Value)
		{
			primaryOption = Value;
		}
		public bool B()
		{
			bool retVal = preamble.i();
			return retVal;
		}
		/// <summary>
		/// One switch sets the same flag on the preamble, the service header and the delivery
		/// header; B() reads back only the preamble's value.
		/// </summary>
		public void g(bool Value)
		{
			preamble.P(Value);
			serviceHeader.v(Value);
			deliveryHeader.x(Value);
		}
		private int GetRnifVersion()
		{
			// Validation happens before the read, so callers never get a version outside 0..1.
			CheckRnifVersion();
			int retVal = rnifVersion;
			return retVal;
		}
		public bool d()
		{
			bool retVal = secondaryOption;
			return retVal;
		}
		public void U(bool Value)
		{
			secondaryOption = Value;
		}
		public bool w()
		{
			bool retVal = tertiaryOption;
			return retVal;
		}
		public void E(bool Value)
		{
			tertiaryOption = Value;
		}
		public string R()
		{
			string retVal = smime.Q();
			return retVal;
		}
		public bool o()
		{
			bool retVal = smime.U();
			return retVal;
		}
		public void o(bool Value)
		{
			smime.v(Value);
		}
		public byte[] T()
		{
			// Never returns null: a null content field comes back as Ozk.I.
			byte[] retVal = (content == null) ? Ozk.I : content;
			return retVal;
		}
		public string s()
		{
			string retVal = serviceHeader.l();
			return retVal;
		}
		public string Q()
		{
			string retVal = serviceHeader.T();
			return retVal;
		}
		public string x()
		{
			string retVal = serviceHeader.s();
			return retVal;
		}
		public string n()
		{
			string retVal = serviceHeader.w();
			return retVal;
		}
		public string Z()
		{
			string retVal = serviceHeader.Z();
			return retVal;
		}
		public string mj()
		{
			string retVal = serviceHeader.KU();
			return retVal;
		}
		public string mm()
		{
			string retVal = serviceHeader.C();
			return retVal;
		}
		public string mK()
		{
			string retVal = serviceHeader.o();
			return retVal;
		}
		public void m(string strValue)
		{
			customValue = strValue;
		}
		public void k(int iValue)
		{
			// Accepts only 0, 1 or 2. For example, 3 or -1 throws WIk 3004 and keeps the previous
			// type.
			if ((iValue < 0) || (iValue >= 3))
				throw new WIk(3004, "Invalid encryption type value.");
			encryptionType = iValue;
		}
		public void R(string strValue)
		{
			smime.w(strValue);
		}
		public void n(dmI Value)
		{
			// Replaces the whole list, which then holds just this item, or nothing when Value is
			// null.
			smime.E().Clear();
			if (Value != null)
				smime.E().Add(Value);
		}
		public void a(dmI Value)
		{
			// null passes straight through to smime.k. A non-null value must report ta() true,
			// otherwise WIk 10223 is thrown and nothing is set.
			if (Value != null && !Value.ta())
			{
				throw new WIk(10223,"Certificate must have a private key.");
			}
			smime.k(Value);
		}
		public void w(dmI Value)
		{
			smime.P(Value);
		}
		public void Y(string strValue)
		{
			smime.a(strValue);
		}
		public void F(string strValue)
		{
			// Values for which IWz.Dg is true are skipped, leaving the preamble untouched; h and
			// tY follow the same rule for their headers.
			if (!IWz.Dg(strValue))
				preamble.Y(strValue, true);
		}
		public void C(string strValue)
		{
			preamble.Q(strValue);
		}
		public void s(string strValue)
		{
			preamble.m(strValue);
		}
		public void h(string strValue)
		{
			if (!IWz.Dg(strValue))
				deliveryHeader.Y(strValue, true);
		}
		public byte[] me()
		{
			// rnifVersion 0 returns legacyContent and 1 returns the dsF output; any other value
			// throws in CheckRnifVersion before either is read.
			byte[] retVal = (GetRnifVersion() == 0) ? legacyContent : mime.tv();
			return retVal;
		}
		public string mG()
		{
			// Only rnifVersion 1 yields the dsF text; 0 gives an empty string.
			string retVal = (GetRnifVersion() == 1) ? mime.tQ() : "";
			return retVal;
		}
		public void tB(string s)
		{
			// The same value goes to the delivery header and becomes the preamble's DateTimeStamp.
			deliveryHeader.Q(s);
			preamble.k(s);
		}
		public void tg(string s)
		{
			deliveryHeader.F(s);
			serviceHeader.mS(s);
		}
		public void tU(string s)
		{
			serviceHeader.mf(s);
		}
		public void tE(string s)
		{
			serviceHeader.mB(s);
		}
		public void to(string s)
		{
			serviceHeader.mg(s);
		}
		public void tm(string s)
		{
			deliveryHeader.B(s);
		}
		public void tk(string s)
		{
			deliveryHeader.l(s);
			serviceHeader.mX(s);
		}
		public void tR(string s)
		{
			serviceHeader.mn(s);
		}
		public void tn(string s)
		{
			deliveryHeader.a(s);
		}
		public void ta(string s)
		{
			deliveryHeader.Y(s);
			serviceHeader.w(s);
		}
		public void tw(bool s)
		{
			deliveryHeader.g(s);
		}
		public void tY(string s)
		{
			if (!IWz.Dg(s))
				serviceHeader.Y(s, true);
		}
		public void tF(bool s)
		{
			serviceHeader.mT(s);
		}
		public void tC(string s)
		{
			serviceHeader.mm(s);
		}
		public void ts(string s)
		{
			serviceHeader.mw(s);
		}
		public void th(string s)
		{
			serviceHeader.mQ(s);
		}
		public void gB(string s)
		{
			serviceHeader.Q(s);
		}
		public void gt(bool s)
		{
			serviceHeader.my(s);
		}
		public void gg(string s)
		{
			serviceHeader.mk(s);
		}
		public void gV(string s)
		{
			serviceHeader.md(s);
		}
		public void gL(string s)
		{
			serviceHeader.d(s);
		}
		public void gj(string s)
		{
			serviceHeader.C(s);
		}
		public void gU(bool s)
		{
			serviceHeader.h(s);
		}
		public void gD(string s)
		{
			serviceHeader.P(s);
		}
		public void gE(string s)
		{
			serviceHeader.J(s);
		}
		public void go(string s)
		{
			serviceHeader.E(s);
		}
		public void gm(string s)
		{
			serviceHeader.n(s);
		}
		public void gk(string s)
		{
			serviceHeader.B(s);
		}
		public void gR(string s)
		{
			serviceHeader.g(s);
		}
		public void gp(int s)
		{
			// The value goes to the service header and also becomes the preamble usage code, where
			// 0 writes Test and 1 writes Production.
			serviceHeader.mC(s);
			preamble.x(s);
		}
		public void gn(string s)
		{
			serviceHeader.mA(s);
		}
		public void ga(string s)
		{
			serviceHeader.mh(s);
		}
		public void gq(string s)
		{
			serviceHeader.mr(s);
		}
		public void gI(string s)
		{
			serviceHeader.mu(s);
		}
		public void gw(string s)
		{
			serviceHeader.mL(s);
		}
		public void gY(bool s)
		{
			serviceHeader.mP(s);
		}
		public void gF(string s)
		{
			serviceHeader.mE(s);
		}
		public void gC(string s)
		{
			serviceHeader.mO(s);
		}
		public void gs(string s)
		{
			serviceHeader.mI(s);
		}
		public void gh(string s)
		{
			serviceHeader.mv(s);
		}
		public void gX(string s)
		{
			serviceHeader.mz(s);
		}
		public void gz(string s)
		{
			serviceHeader.wT(s);
		}
		public string ml()
		{
			string retVal = serviceHeader.P();
			return retVal;
		}
		public void VB(string s)
		{
			deliveryHeader.v(s);
			serviceHeader.k(s);
		}
		public bool mB()
		{
			bool retVal = defaultOnOption;
			return retVal;
		}
		public void Vg(bool s)
		{
			defaultOnOption = s;
		}
		public string mf()
		{
			string retVal = resultText;
			return retVal;
		}
		private void CheckRnifVersion()
		{
			if ((rnifVersion < 0) || (rnifVersion >= 2))
				throw new WIk(3004, "Invalid RNIF version value.");
		}

		protected internal override string Gc(IWP val)
		{
			string retVal;
			// Only the PrependMessageWithCRLF setting is handled here. When val.a() is true the
			// current flag is returned as text; otherwise the flag is set from val.R() and an
			// empty string is returned. Every other name goes to the base class.
			if (val.F("PrependMessageWithCRLF"))
			{
				if (val.a())
				{
					retVal = prependCrLf.ToString();
				}
				else
				{
					prependCrLf = val.R();
					retVal = "";
				}
			}
			else
			{
				retVal = base.Gc(val);
			}
			return retVal;
		}
		public void VU(string s)
		{
			// A path ending in / or \ is kept as it is; any other path gets a backslash appended,
			// so "out" becomes "out\". A null path becomes a lone "\".
			if (s != null && (s.EndsWith("/", StringComparison.Ordinal) || s.EndsWith("\\", StringComparison.Ordinal)))
			{
				outputDirectory = s;
			}
			else
			{
				outputDirectory = s + "\\";
			}
		}
		public string mc()
		{
			string retVal = outputDirectory;
			return retVal;
		}
		public void md()
		{
			// Reset order: the encryption type goes back to 0, then l() runs on the body and
			// attachments and o() on smime. Next, the three certificate settings are passed null,
			// the header parts get ppy(), and the service header list and resultText are emptied.
			k(0);
			mime.l();
			attachments.l();
			smime.o();
			a(null);
			w((dmI)null);
			n((dmI)null);
			preamble.ppy();
			deliveryHeader.ppy();
			serviceHeader.ppy();
			serviceHeader.v().Clear();
			resultText = "";
		}
	}
}
