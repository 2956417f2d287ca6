/*
 * Wraps one XhW instance behind a flat set of virtual methods that read and write its settings,
 * its two single eLA entries and its eLA and eUe lists, and that start its operations. The
 * constructor builds the XhW with this object as its first argument and gives it a fixed set of
 * starting values. Every later member works through that same component field until Dispose clears
 * it. Most setters and action methods run inside try blocks that turn an htc into an XoQ carrying
 * it, while the plain getters call straight through with no wrapping. Three callback methods at
 * the end forward to an optional XLc listener fixed at construction.
 */
using System;

namespace rys250J
{
	/// <summary>
	/// Implements hgQ and IDisposable; each instance passes itself to the XhW it owns, and Dispose
	/// releases that XhW.
	/// </summary>
	internal class XLZ : hgQ, IDisposable
	{
		/// <summary>
		/// Chains to the one-argument constructor with a null sink, so the three relay methods at
		/// the end of the class do nothing for this instance.
		/// </summary>
		public XLZ() : this((XLc)null)
		{
		}

		/// <summary>
		/// Chains with a null source, which the main constructor replaces with this object when it
		/// builds the XhW.
		/// </summary>
		public XLZ(XLc sink) : this(sink, (object)null)
		{
		}
		
		/// <summary>
		/// Assigned once in the main constructor and set back to null by Dispose; every member
		/// below dereferences it without a null check.
		/// </summary>
		private XhW component = null;

		/// <summary>
		/// Optional receiver for the relay methods v, Ex and EQ; when it is null those calls are
		/// dropped. No member reassigns it after construction.
		/// </summary>
		private XLc listener = null;
		
		/// <summary>
		/// Main constructor: stores the sink first, then builds and configures the XhW.
		/// </summary>
		public XLZ(XLc sink, object source)
		{
			listener = sink;
			
			try
			{
				// The XhW receives this object as its first argument and, when no source was
				// given, this object again as its second; for example new XLZ(sink) ends up
				// calling new XhW(this, this).
				component = new XhW(this, source == null ? this : source);
				// The thirteen calls from here set starting values. Each can be changed later
				// through a public setter that calls the same XhW method: j(bool), s(String), d,
				// N(bool), q(bool), y(String), P(byte[]), fL, fw, fI, kL, kt and kw, in that
				// order.
				component.W(true);
				component.j("3DES");
				component.c(true);
				component.rr(false);
				component.ry(false);
				component.rL("");
				component.rc(new byte[0]);
				component.rb("");
				component.ru("");
				component.rF(true);
				component.rv("SHA256");
				component.rK(false);
				component.rg(false);
			}
			catch ( htc )
			{
			}
		}

		public void Dispose()
		{
			// Disposes the XhW at most once: the field is set to null afterwards, so a repeated
			// Dispose sees null and returns without doing anything.
			bool flag = component != null;
			if ( flag )
			{
				component.Dispose();
				component = null;
			}
		}

		/// <summary>
		/// Passes a new eLA built with no arguments to the XhW's q. The DLa, Bw and QC overloads
		/// below differ only in the arguments used to build that eLA.
		/// </summary>
		public virtual void T()
		{
			try
			{
				component.q(new eLA());
			}
			catch ( htc ex )
			{
				// XoQ is built with the caught htc as its argument, so callers see one exception
				// type. The same wrapping repeats in every try block below.
				throw new XoQ(ex);
			}
		}

		/// <summary>
		/// Builds the eLA from the string as given; strings need no copy because they are
		/// immutable.
		/// </summary>
		public virtual void DLa(String value)
		{
			try
			{
				component.q(new eLA(value));
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		public virtual void DLa(byte[] value)
		{
			try
			{
				// The clone means later edits to the caller's buffer do not reach the eLA; a null
				// array stays null.
				component.q(new eLA((value != null ? (byte[])value.Clone() : null)));
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}
		
		/// <summary>
		/// Four-argument form with a store given as a string; cert and both password strings pass
		/// through unchanged.
		/// </summary>
		public virtual void Bw(int cert, String store, String storePassword, String pwd)
		{
			try
			{
				component.q(new eLA(cert, store, storePassword, pwd));
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}
		
		/// <summary>
		/// Same as the string-store Bw, with alias passed as a fifth argument to the eLA
		/// constructor.
		/// </summary>
		public virtual void QC(int cert, String store, String storePassword, String pwd, String alias)
		{
			try
			{
				component.q(new eLA(cert, store, storePassword, pwd, alias));
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}
		
		public virtual void Bw(int cert, String store, String storePassword, byte[] pwd)
		{
			try
			{
				// Only the byte-array pwd is cloned, because the other arguments are immutable
				// strings or an int.
				component.q(new eLA(cert, store, storePassword, (pwd != null ? (byte[])pwd.Clone() : null)));
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}
		
		public virtual void Bw(int cert, byte[] store, String storePassword, String pwd)
		{
			try
			{
				// The store buffer is cloned, so a caller who reuses one buffer for several calls
				// does not change the entries already built from it.
				component.q(new eLA(cert, (store != null ? (byte[])store.Clone() : null), storePassword, pwd));
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}
		
		public virtual void QC(int cert, byte[] store, String storePassword, String pwd, String alias)
		{
			try
			{
				component.q(new eLA(cert, (store != null ? (byte[])store.Clone() : null), storePassword, pwd, alias));
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}
		
		public virtual void Bw(int cert, byte[] store, String storePassword, byte[] pwd)
		{
			try
			{
				// Both arrays are cloned independently, and each null check is separate, so either
				// one may be null on its own.
				component.q(new eLA(cert, (store != null ? (byte[])store.Clone() : null), storePassword, (pwd != null ? (byte[])pwd.Clone() : null)));
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		/// <summary>
		/// Returns true when T() gives no eLA. Check this before calling the getters below, which
		/// dereference T() without a null check and would then throw NullReferenceException instead
		/// of XoQ.
		/// </summary>
		public virtual bool N()
		{
			try
			{
				return component.T() == null;
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		/// <summary>
		/// The getters from here to uz each read one field of the T() entry. Each call asks for T()
		/// again rather than keeping a reference, so if that entry is replaced between calls the
		/// new one is read.
		/// </summary>
		public virtual String W()
		{
			String result = component.T().eD();
			return result;
		}

		public virtual String X()
		{
			String result = component.T().eI();
			return result;
		}

		public virtual String G()
		{
			String result = component.T().eF();
			return result;
		}

		public virtual String q()
		{
			String result = component.T().VB();
			return result;
		}

		public virtual String M()
		{
			String result = component.T().Vz();
			return result;
		}

		public virtual String e()
		{
			String result = component.T().te();
			return result;
		}

		public virtual String z()
		{
			String result = component.T().VY();
			return result;
		}

		public virtual String uT()
		{
			String result = component.T().VL();
			return result;
		}

		/// <summary>
		/// Boolean field of the same T() entry, read with no exception wrapping.
		/// </summary>
		public virtual bool uN()
		{
			bool result = component.T().Vt();
			return result;
		}

		public virtual String uW()
		{
			String result = component.T().VV();
			return result;
		}

		public virtual String uX()
		{
			String result = component.T().Vu();
			return result;
		}

		public virtual String uG()
		{
			String result = component.T().Vg();
			return result;
		}

		/// <summary>
		/// Integer field of the T() entry; any exception passes through unwrapped, because there is
		/// no try here.
		/// </summary>
		public virtual int uq()
		{
			int result = component.T().Vq();
			return result;
		}

		public virtual String uM()
		{
			String result = component.T().Vx();
			return result;
		}

		public virtual String ue()
		{
			String result = component.T().VP();
			return result;
		}

		public virtual byte[] uz()
		{
			// No clone is added in this method; the array is returned as F() supplies it.
			byte[] result = component.T().F();
			return result;
		}

		public virtual void DLB(byte[] value)
		{
			try
			{
				// Setter form of F; the clone keeps the stored bytes independent of the caller's
				// array.
				component.T().F((value != null ? (byte[])value.Clone() : null));
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		public virtual void T(byte[] value, int offset, int length)
		{
			try
			{
				// Sub-range form: XYn.q receives the buffer, offset and length, and its result is
				// what F stores. Any htc it throws reaches the caller as XoQ.
				component.T().F(XYn.q(value, offset, length));
			}
			catch ( htc ex2 )
			{
				throw new XoQ(ex2);
			}
		}

		public virtual void DLB(String value)
		{
			try
			{
				// String form: XYn.nHa turns the string into the byte array stored through F.
				component.T().F(XYn.nHa(value));
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		public virtual String Tf()
		{
			String result = component.T().z();
			return result;
		}

		public virtual void h(String value)
		{
			try
			{
				component.T().s(value);
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		public virtual int Tu()
		{
			// The raw number of the store type; TT turns it into a name.
			int result = component.T().eY();
			return result;
		}

		/// <summary>
		/// Maps the number from Tu to its name. For example, 2 gives "PFXFILE", 23 gives "PKCS11"
		/// and 99 gives "AUTO". Values 24 to 98, negatives and any other unlisted number reach the
		/// default branch.
		/// </summary>
		public virtual String TT()
		{
			try
			{
				int storeType = Tu();
				switch ( storeType )
				{
				case 0:
					return "USER";
				case 1:
					return "MACHINE";
				case 2:
					return "PFXFILE";
				case 3:
					return "PFXBLOB";
				case 4:
					return "JKSFILE";
				case 5:
					return "JKSBLOB";
				case 6:
					return "PEMKEY_FILE";
				case 7:
					return "PEMKEY_BLOB";
				case 8:
					return "PUBLIC_KEY_FILE";
				case 9:
					return "PUBLIC_KEY_BLOB";
				case 10:
					return "SSHPUBLIC_KEY_BLOB";
				case 11:
					return "P7BFILE";
				case 12:
					return "P7BBLOB";
				case 13:
					return "SSHPUBLIC_KEY_FILE";
				case 14:
					return "PPKFILE";
				case 15:
					return "PPKBLOB";
				case 16:
					return "XMLFILE";
				case 17:
					return "XMLBLOB";
				case 18:
					return "JWKFILE";
				case 19:
					return "JWKBLOB";
				case 20:
					return "SECURITY_KEY";
				case 21:
					return "BCFKSFILE";
				case 22:
					return "BCFKSBLOB";
				case 23:
					return "PKCS11";
				case 99:
					return "AUTO";
				default:
					// This htc is thrown inside the try, so the catch below rethrows it as XoQ,
					// the same as any failure from Tu.
					throw new htc("The Enum value '" + storeType + "' is invalid.");
				}
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		/// <summary>
		/// The number is passed to r without any check in this method; only the string overload
		/// limits its input to the listed names.
		/// </summary>
		public virtual void DLC(int storeType)
		{
			try
			{
				component.T().r(storeType);
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		/// <summary>
		/// Name-to-number counterpart of TT. ToUpper makes matching case-insensitive, so "pfxfile"
		/// sets 2. Null or an unknown name throws htc, which is rethrown as XoQ.
		/// </summary>
		public virtual void DLC(String value)
		{
			try
			{
				bool flag = value == null;
				if ( flag )
				{
					// Null is rejected before ToUpper is called, because calling it on null would
					// throw NullReferenceException, which the htc catch does not handle.
					throw new htc("The Enum string value can't be null.");
				}
				// ToUpper with no argument uses the current culture's casing rules.
				switch ( value.ToUpper() )
				{
				case "USER":
					DLC(0);
					break;
				case "MACHINE":
					DLC(1);
					break;
				case "PFXFILE":
					DLC(2);
					break;
				case "PFXBLOB":
					DLC(3);
					break;
				case "JKSFILE":
					DLC(4);
					break;
				case "JKSBLOB":
					DLC(5);
					break;
				case "PEMKEY_FILE":
					DLC(6);
					break;
				case "PEMKEY_BLOB":
					DLC(7);
					break;
				case "PUBLIC_KEY_FILE":
					DLC(8);
					break;
				case "PUBLIC_KEY_BLOB":
					DLC(9);
					break;
				case "SSHPUBLIC_KEY_BLOB":
					DLC(10);
					break;
				case "P7BFILE":
					DLC(11);
					break;
				case "P7BBLOB":
					DLC(12);
					break;
				case "SSHPUBLIC_KEY_FILE":
					DLC(13);
					break;
				case "PPKFILE":
					DLC(14);
					break;
				case "PPKBLOB":
					DLC(15);
					break;
				case "XMLFILE":
					DLC(16);
					break;
				case "XMLBLOB":
					DLC(17);
					break;
				case "JWKFILE":
					DLC(18);
					break;
				case "JWKBLOB":
					DLC(19);
					break;
				case "SECURITY_KEY":
					DLC(20);
					break;
				case "BCFKSFILE":
					DLC(21);
					break;
				case "BCFKSBLOB":
					DLC(22);
					break;
				case "PKCS11":
					DLC(23);
					break;
				// AUTO maps to 99, outside the run 0 to 23, matching case 99 in TT.
				case "AUTO":
					DLC(99);
					break;
				default:
					throw new htc("The Enum string value '" + value + "' is invalid.");
				}
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		/// <summary>
		/// The getters Ta through TI read more fields of the T() entry, with no wrapping.
		/// </summary>
		public virtual String Ta()
		{
			String result = component.T().en();
			return result;
		}

		public virtual String TN()
		{
			String result = component.T().Vk();
			return result;
		}

		public virtual String Tp()
		{
			String result = component.T().VW();
			return result;
		}

		public virtual String TW()
		{
			String result = component.T().Va();
			return result;
		}

		public virtual String Tv()
		{
			String result = component.T().VR();
			return result;
		}

		public virtual int TB()
		{
			int result = component.T().VF();
			return result;
		}

		public virtual String To()
		{
			String result = component.T().Vo();
			return result;
		}

		public virtual String TI()
		{
			String result = component.T().eB();
			return result;
		}

		public virtual void k(String value)
		{
			try
			{
				// Writes the T() entry through G; an htc becomes XoQ.
				component.T().G(value);
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		public virtual byte[] TK()
		{
			// The array from et is returned as is; this method adds no clone.
			byte[] result = component.T().et();
			return result;
		}

		public virtual void DLm(byte[] value)
		{
			try
			{
				// Clones before storing through P, as DLB does for F.
				component.T().P((value != null ? (byte[])value.Clone() : null));
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		public virtual void s(byte[] value, int offset, int length)
		{
			try
			{
				// The range form uses XYn.q exactly as the F range setter above does.
				component.T().P(XYn.q(value, offset, length));
			}
			catch ( htc ex2 )
			{
				throw new XoQ(ex2);
			}
		}

		public virtual void DLm(String value)
		{
			try
			{
				// The string is converted through XYn.nHa before P stores it.
				component.T().P(XYn.nHa(value));
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		/// <summary>
		/// Top-level XhW settings begin here. Each getter is paired with the setter after it: TS
		/// reads AB and j(bool) writes W, which the constructor set to true.
		/// </summary>
		public virtual bool TS()
		{
			bool result = component.AB();
			return result;
		}

		public virtual void j(bool value)
		{
			try
			{
				component.W(value);
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		public virtual String TJ()
		{
			String result = component.Ak();
			return result;
		}

		public virtual void s(String value)
		{
			try
			{
				// Calls the same j that the constructor used to set "3DES", so this replaces that
				// starting value.
				component.j(value);
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		public virtual bool TD()
		{
			bool result = component.Ad();
			return result;
		}

		/// <summary>
		/// d writes c, which the constructor set to true.
		/// </summary>
		public virtual void d(bool value)
		{
			try
			{
				component.c(value);
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		public virtual bool TL()
		{
			bool result = component.Av();
			return result;
		}

		/// <summary>
		/// N(bool) writes rr, which the constructor set to false.
		/// </summary>
		public virtual void N(bool value)
		{
			try
			{
				component.rr(value);
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		public virtual bool TX()
		{
			bool result = component.AG();
			return result;
		}

		/// <summary>
		/// q(bool) writes ry, which the constructor also set to false.
		/// </summary>
		public virtual void q(bool value)
		{
			try
			{
				component.ry(value);
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		public virtual String TC()
		{
			String result = component.kf();
			return result;
		}

		/// <summary>
		/// y writes rL, which starts as the empty string given by the constructor.
		/// </summary>
		public virtual void y(String value)
		{
			try
			{
				component.rL(value);
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		public virtual byte[] TY()
		{
			byte[] result = component.kZ();
			return result;
		}

		/// <summary>
		/// Writes rc, whose starting value is the empty array from the constructor.
		/// </summary>
		public virtual void P(byte[] value)
		{
			try
			{
				component.rc(value);
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		public virtual void l(byte[] value, int offset, int length)
		{
			try
			{
				// The range form builds the array with XYn.q before passing it to rc.
				component.rc(XYn.q(value, offset, length));
			}
			catch ( htc ex2 )
			{
				throw new XoQ(ex2);
			}
		}

		public virtual void z(String value)
		{
			try
			{
				// Text form: XWL.T converts the string with component.SY() as its second argument,
				// and its result is stored through rc.
				component.rc(XWL.T(value, component.SY()));
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		public virtual String fh(int index)
		{
			// Reads element index of the AQ() list cast to eUe. There is no try here, so an
			// out-of-range index or a failed cast passes through unchanged.
			String result = ((eUe)component.AQ()[index]).G();
			return result;
		}

		/// <summary>
		/// Writes the same AQ() element through k; only an htc is wrapped, so a cast failure
		/// escapes as InvalidCastException.
		/// </summary>
		public virtual void l(int index, String value)
		{
			try
			{
				((eUe)component.AQ()[index]).k(value);
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		public virtual String ff(int index)
		{
			String result = ((eUe)component.AQ()[index]).V();
			return result;
		}

		/// <summary>
		/// Writes the AQ() element through c; the second string field read by ff.
		/// </summary>
		public virtual void G(int index, String value)
		{
			try
			{
				((eUe)component.AQ()[index]).c(value);
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		/// <summary>
		/// TG reads Am; fL writes rb, which the constructor set to the empty string.
		/// </summary>
		public virtual String TG()
		{
			String result = component.Am();
			return result;
		}

		public virtual void fL(String value)
		{
			try
			{
				component.rb(value);
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		public virtual String TR()
		{
			String result = component.Aw();
			return result;
		}

		/// <summary>
		/// ft writes rp, a method the constructor does not call, so its starting value comes from
		/// XhW alone.
		/// </summary>
		public virtual void ft(String value)
		{
			try
			{
				component.rp(value);
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		public virtual String Tq()
		{
			String result = component.dB();
			return result;
		}

		/// <summary>
		/// fw writes ru, which the constructor set to the empty string.
		/// </summary>
		public virtual void fw(String value)
		{
			try
			{
				component.ru(value);
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		/// <summary>
		/// TH reads dA; no member here writes it.
		/// </summary>
		public virtual byte[] TH()
		{
			byte[] result = component.dA();
			return result;
		}

		/// <summary>
		/// Same accessor pattern as fh through G(int, String), over the Ar() list instead of AQ().
		/// </summary>
		public virtual String fo(int index)
		{
			String result = ((eUe)component.Ar()[index]).G();
			return result;
		}

		public virtual void s(int index, String value)
		{
			try
			{
				((eUe)component.Ar()[index]).k(value);
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		public virtual String fk(int index)
		{
			String result = ((eUe)component.Ar()[index]).V();
			return result;
		}

		public virtual void e(int index, String value)
		{
			try
			{
				((eUe)component.Ar()[index]).c(value);
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		/// <summary>
		/// TM reads AI; no member here writes it.
		/// </summary>
		public virtual String TM()
		{
			String result = component.AI();
			return result;
		}

		/// <summary>
		/// Te reads Al; fI writes rF, which the constructor set to true.
		/// </summary>
		public virtual bool Te()
		{
			bool result = component.Al();
			return result;
		}

		public virtual void fI(bool value)
		{
			try
			{
				component.rF(value);
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		/// <summary>
		/// Indexed readers over AE(): each casts element index to eLA and calls the same accessor
		/// that the T() getters use. For example, fE(0) reads eD of the first element, just as W
		/// reads eD of T().
		/// </summary>
		public virtual String fE(int index)
		{
			String result = ((eLA)component.AE()[index]).eD();
			return result;
		}

		public virtual String fj(int index)
		{
			String result = ((eLA)component.AE()[index]).eI();
			return result;
		}

		public virtual String fx(int index)
		{
			String result = ((eLA)component.AE()[index]).eF();
			return result;
		}

		public virtual String fs(int index)
		{
			String result = ((eLA)component.AE()[index]).VB();
			return result;
		}

		public virtual String fC(int index)
		{
			String result = ((eLA)component.AE()[index]).Vz();
			return result;
		}

		public virtual String fB(int index)
		{
			String result = ((eLA)component.AE()[index]).te();
			return result;
		}

		public virtual String fd(int index)
		{
			String result = ((eLA)component.AE()[index]).VY();
			return result;
		}

		public virtual String fN(int index)
		{
			String result = ((eLA)component.AE()[index]).VL();
			return result;
		}

		public virtual bool fR(int index)
		{
			bool result = ((eLA)component.AE()[index]).Vt();
			return result;
		}

		public virtual String fv(int index)
		{
			String result = ((eLA)component.AE()[index]).VV();
			return result;
		}

		public virtual String fm(int index)
		{
			String result = ((eLA)component.AE()[index]).Vu();
			return result;
		}

		public virtual String fq(int index)
		{
			String result = ((eLA)component.AE()[index]).Vg();
			return result;
		}

		public virtual int fu(int index)
		{
			int result = ((eLA)component.AE()[index]).Vq();
			return result;
		}

		public virtual String fa(int index)
		{
			String result = ((eLA)component.AE()[index]).Vx();
			return result;
		}

		public virtual String fy(int index)
		{
			String result = ((eLA)component.AE()[index]).VP();
			return result;
		}

		public virtual byte[] fg(int index)
		{
			byte[] result = ((eLA)component.AE()[index]).F();
			return result;
		}

		/// <summary>
		/// Text view of an element's F bytes: XWL.G converts them using the same component.SY()
		/// argument that z(String) passes to XWL.T.
		/// </summary>
		public virtual String fP(int index)
		{
			try
			{
				return XWL.G(((eLA)component.AE()[index]).F(), component.SY());
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		/// <summary>
		/// Clones the array before F stores it on the list element, so the element does not share
		/// the caller's buffer.
		/// </summary>
		public virtual void SY(int index, byte[] value)
		{
			try
			{
				((eLA)component.AE()[index]).F((value != null ? (byte[])value.Clone() : null));
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		/// <summary>
		/// Range form for a list element; XYn.q builds the array before F receives it.
		/// </summary>
		public virtual void d(int index, byte[] value, int offset, int length)
		{
			try
			{
				((eLA)component.AE()[index]).F(XYn.q(value, offset, length));
			}
			catch ( htc ex2 )
			{
				throw new XoQ(ex2);
			}
		}

		/// <summary>
		/// String form for a list element, converted through XYn.nHa.
		/// </summary>
		public virtual void SY(int index, String value)
		{
			try
			{
				((eLA)component.AE()[index]).F(XYn.nHa(value));
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		public virtual String fz(int index)
		{
			String result = ((eLA)component.AE()[index]).z();
			return result;
		}

		/// <summary>
		/// Writes the element's field through s, the one read by fz.
		/// </summary>
		public virtual void c(int index, String value)
		{
			try
			{
				((eLA)component.AE()[index]).s(value);
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		/// <summary>
		/// Raw store-type number of the element; list elements have no name mapping like TT.
		/// </summary>
		public virtual int Lh(int index)
		{
			int result = ((eLA)component.AE()[index]).eY();
			return result;
		}

		/// <summary>
		/// Stores storeType on the element without checking it, and there is no name-based overload
		/// for list elements.
		/// </summary>
		public virtual void y(int index, int storeType)
		{
			try
			{
				((eLA)component.AE()[index]).r(storeType);
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		public virtual String Lk(int index)
		{
			String result = ((eLA)component.AE()[index]).en();
			return result;
		}

		public virtual String Lj(int index)
		{
			String result = ((eLA)component.AE()[index]).Vk();
			return result;
		}

		public virtual String Ls(int index)
		{
			String result = ((eLA)component.AE()[index]).VW();
			return result;
		}

		public virtual String Ld(int index)
		{
			String result = ((eLA)component.AE()[index]).Va();
			return result;
		}

		public virtual String LN(int index)
		{
			String result = ((eLA)component.AE()[index]).VR();
			return result;
		}

		public virtual int Lq(int index)
		{
			int result = ((eLA)component.AE()[index]).VF();
			return result;
		}

		public virtual String Ly(int index)
		{
			String result = ((eLA)component.AE()[index]).Vo();
			return result;
		}

		public virtual String LP(int index)
		{
			String result = ((eLA)component.AE()[index]).eB();
			return result;
		}

		/// <summary>
		/// Writes the element through G, the same call that k(String) makes on T().
		/// </summary>
		public virtual void P(int index, String value)
		{
			try
			{
				((eLA)component.AE()[index]).G(value);
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		public virtual byte[] Lz(int index)
		{
			byte[] result = ((eLA)component.AE()[index]).et();
			return result;
		}

		/// <summary>
		/// Text view of the element's et bytes, converted by XWL.G with component.SY().
		/// </summary>
		public virtual String th(int index)
		{
			try
			{
				return XWL.G(((eLA)component.AE()[index]).et(), component.SY());
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		/// <summary>
		/// Clones before P stores the array on the element.
		/// </summary>
		public virtual void SS(int index, byte[] value)
		{
			try
			{
				((eLA)component.AE()[index]).P((value != null ? (byte[])value.Clone() : null));
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		public virtual void k(int index, byte[] value, int offset, int length)
		{
			try
			{
				((eLA)component.AE()[index]).P(XYn.q(value, offset, length));
			}
			catch ( htc ex2 )
			{
				throw new XoQ(ex2);
			}
		}

		public virtual void SS(int index, String value)
		{
			try
			{
				((eLA)component.AE()[index]).P(XYn.nHa(value));
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		/// <summary>
		/// Counterpart of T() for the second single entry: builds an eLA and passes it to i instead
		/// of q. The DLH, BE and Qm overloads repeat the argument handling of DLa, Bw and QC.
		/// </summary>
		public virtual void Tz()
		{
			try
			{
				component.i(new eLA());
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		public virtual void DLH(String value)
		{
			try
			{
				component.i(new eLA(value));
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		public virtual void DLH(byte[] value)
		{
			try
			{
				// The clone keeps this eLA independent of the caller's array; a null array stays
				// null.
				component.i(new eLA((value != null ? (byte[])value.Clone() : null)));
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}
		
		public virtual void BE(int cert, String store, String storePassword, String pwd)
		{
			try
			{
				component.i(new eLA(cert, store, storePassword, pwd));
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}
		
		public virtual void Qm(int cert, String store, String storePassword, String pwd, String alias)
		{
			try
			{
				component.i(new eLA(cert, store, storePassword, pwd, alias));
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}
		
		public virtual void BE(int cert, String store, String storePassword, byte[] pwd)
		{
			try
			{
				// As in the Bw variant, only the byte-array pwd is cloned.
				component.i(new eLA(cert, store, storePassword, (pwd != null ? (byte[])pwd.Clone() : null)));
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}
		
		public virtual void BE(int cert, byte[] store, String storePassword, String pwd)
		{
			try
			{
				component.i(new eLA(cert, (store != null ? (byte[])store.Clone() : null), storePassword, pwd));
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}
		
		public virtual void Qm(int cert, byte[] store, String storePassword, String pwd, String alias)
		{
			try
			{
				component.i(new eLA(cert, (store != null ? (byte[])store.Clone() : null), storePassword, pwd, alias));
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}
		
		public virtual void BE(int cert, byte[] store, String storePassword, byte[] pwd)
		{
			try
			{
				// Clones store and pwd separately, so either may be null.
				component.i(new eLA(cert, (store != null ? (byte[])store.Clone() : null), storePassword, (pwd != null ? (byte[])pwd.Clone() : null)));
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		/// <summary>
		/// True when P() has no entry. The getters aN through NY call P() with no null check, so
		/// check this first.
		/// </summary>
		public virtual bool aT()
		{
			try
			{
				return component.P() == null;
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		/// <summary>
		/// Same field set as W onward, read from P() instead of T().
		/// </summary>
		public virtual String aN()
		{
			String result = component.P().eD();
			return result;
		}

		public virtual String aW()
		{
			String result = component.P().eI();
			return result;
		}

		public virtual String aX()
		{
			String result = component.P().eF();
			return result;
		}

		public virtual String aG()
		{
			String result = component.P().VB();
			return result;
		}

		public virtual String aq()
		{
			String result = component.P().Vz();
			return result;
		}

		public virtual String aM()
		{
			String result = component.P().te();
			return result;
		}

		public virtual String ae()
		{
			String result = component.P().VY();
			return result;
		}

		public virtual String az()
		{
			String result = component.P().VL();
			return result;
		}

		public virtual bool Nf()
		{
			bool result = component.P().Vt();
			return result;
		}

		public virtual String Nu()
		{
			String result = component.P().VV();
			return result;
		}

		public virtual String NT()
		{
			String result = component.P().Vu();
			return result;
		}

		public virtual String Na()
		{
			String result = component.P().Vg();
			return result;
		}

		public virtual int NN()
		{
			int result = component.P().Vq();
			return result;
		}

		public virtual String Np()
		{
			String result = component.P().Vx();
			return result;
		}

		public virtual String NW()
		{
			String result = component.P().VP();
			return result;
		}

		public virtual byte[] Nv()
		{
			byte[] result = component.P().F();
			return result;
		}

		public virtual void DLg(byte[] value)
		{
			try
			{
				// Clones before F stores the bytes on the P() entry.
				component.P().F((value != null ? (byte[])value.Clone() : null));
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		public virtual void b(byte[] value, int offset, int length)
		{
			try
			{
				// Range form through XYn.q for the P() entry.
				component.P().F(XYn.q(value, offset, length));
			}
			catch ( htc ex2 )
			{
				throw new XoQ(ex2);
			}
		}

		public virtual void DLg(String value)
		{
			try
			{
				// String form through XYn.nHa for the P() entry.
				component.P().F(XYn.nHa(value));
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		public virtual String NB()
		{
			String result = component.P().z();
			return result;
		}

		public virtual void tk(String value)
		{
			try
			{
				component.P().s(value);
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		public virtual int No()
		{
			int result = component.P().eY();
			return result;
		}

		/// <summary>
		/// Applies TT's mapping to No(); for example 7 gives "PEMKEY_BLOB". Unlisted numbers throw
		/// htc and are rethrown as XoQ.
		/// </summary>
		public virtual String NI()
		{
			try
			{
				int storeType = No();
				switch ( storeType )
				{
				case 0:
					return "USER";
				case 1:
					return "MACHINE";
				case 2:
					return "PFXFILE";
				case 3:
					return "PFXBLOB";
				case 4:
					return "JKSFILE";
				case 5:
					return "JKSBLOB";
				case 6:
					return "PEMKEY_FILE";
				case 7:
					return "PEMKEY_BLOB";
				case 8:
					return "PUBLIC_KEY_FILE";
				case 9:
					return "PUBLIC_KEY_BLOB";
				case 10:
					return "SSHPUBLIC_KEY_BLOB";
				case 11:
					return "P7BFILE";
				case 12:
					return "P7BBLOB";
				case 13:
					return "SSHPUBLIC_KEY_FILE";
				case 14:
					return "PPKFILE";
				case 15:
					return "PPKBLOB";
				case 16:
					return "XMLFILE";
				case 17:
					return "XMLBLOB";
				case 18:
					return "JWKFILE";
				case 19:
					return "JWKBLOB";
				case 20:
					return "SECURITY_KEY";
				case 21:
					return "BCFKSFILE";
				case 22:
					return "BCFKSBLOB";
				case 23:
					return "PKCS11";
				case 99:
					return "AUTO";
				default:
					throw new htc("The Enum value '" + storeType + "' is invalid.");
				}
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		/// <summary>
		/// Passes storeType to r on P() with no check in this method.
		/// </summary>
		public virtual void DLL(int storeType)
		{
			try
			{
				component.P().r(storeType);
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		/// <summary>
		/// Name-to-number counterpart of NI, matching case-insensitively like DLC(String) but
		/// writing through DLL(int).
		/// </summary>
		public virtual void DLL(String value)
		{
			try
			{
				bool flag = value == null;
				if ( flag )
				{
					// Rejected before ToUpper, which would otherwise throw outside the htc catch.
					throw new htc("The Enum string value can't be null.");
				}
				switch ( value.ToUpper() )
				{
				case "USER":
					DLL(0);
					break;
				case "MACHINE":
					DLL(1);
					break;
				case "PFXFILE":
					DLL(2);
					break;
				case "PFXBLOB":
					DLL(3);
					break;
				case "JKSFILE":
					DLL(4);
					break;
				case "JKSBLOB":
					DLL(5);
					break;
				case "PEMKEY_FILE":
					DLL(6);
					break;
				case "PEMKEY_BLOB":
					DLL(7);
					break;
				case "PUBLIC_KEY_FILE":
					DLL(8);
					break;
				case "PUBLIC_KEY_BLOB":
					DLL(9);
					break;
				case "SSHPUBLIC_KEY_BLOB":
					DLL(10);
					break;
				case "P7BFILE":
					DLL(11);
					break;
				case "P7BBLOB":
					DLL(12);
					break;
				case "SSHPUBLIC_KEY_FILE":
					DLL(13);
					break;
				case "PPKFILE":
					DLL(14);
					break;
				case "PPKBLOB":
					DLL(15);
					break;
				case "XMLFILE":
					DLL(16);
					break;
				case "XMLBLOB":
					DLL(17);
					break;
				case "JWKFILE":
					DLL(18);
					break;
				case "JWKBLOB":
					DLL(19);
					break;
				case "SECURITY_KEY":
					DLL(20);
					break;
				case "BCFKSFILE":
					DLL(21);
					break;
				case "BCFKSBLOB":
					DLL(22);
					break;
				case "PKCS11":
					DLL(23);
					break;
				case "AUTO":
					DLL(99);
					break;
				default:
					throw new htc("The Enum string value '" + value + "' is invalid.");
				}
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		public virtual String NK()
		{
			String result = component.P().en();
			return result;
		}

		public virtual String NS()
		{
			String result = component.P().Vk();
			return result;
		}

		public virtual String NJ()
		{
			String result = component.P().VW();
			return result;
		}

		public virtual String ND()
		{
			String result = component.P().Va();
			return result;
		}

		public virtual String NL()
		{
			String result = component.P().VR();
			return result;
		}

		public virtual int NX()
		{
			int result = component.P().VF();
			return result;
		}

		public virtual String NC()
		{
			String result = component.P().Vo();
			return result;
		}

		public virtual String NY()
		{
			String result = component.P().eB();
			return result;
		}

		/// <summary>
		/// Writes the P() entry through G, matching k(String) for T().
		/// </summary>
		public virtual void tj(String value)
		{
			try
			{
				component.P().G(value);
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		public virtual byte[] NG()
		{
			byte[] result = component.P().et();
			return result;
		}

		public virtual void DLI(byte[] value)
		{
			try
			{
				// Clones before P() stores the array through P.
				component.P().P((value != null ? (byte[])value.Clone() : null));
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		public virtual void h(byte[] value, int offset, int length)
		{
			try
			{
				component.P().P(XYn.q(value, offset, length));
			}
			catch ( htc ex2 )
			{
				throw new XoQ(ex2);
			}
		}

		public virtual void DLI(String value)
		{
			try
			{
				component.P().P(XYn.nHa(value));
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		/// <summary>
		/// Indexed readers and writers over AU(), matching the AE() set from fE onward in both
		/// order and behaviour.
		/// </summary>
		public virtual String ts(int index)
		{
			String result = ((eLA)component.AU()[index]).eD();
			return result;
		}

		public virtual String td(int index)
		{
			String result = ((eLA)component.AU()[index]).eI();
			return result;
		}

		public virtual String tN(int index)
		{
			String result = ((eLA)component.AU()[index]).eF();
			return result;
		}

		public virtual String tq(int index)
		{
			String result = ((eLA)component.AU()[index]).VB();
			return result;
		}

		public virtual String ty(int index)
		{
			String result = ((eLA)component.AU()[index]).Vz();
			return result;
		}

		public virtual String tP(int index)
		{
			String result = ((eLA)component.AU()[index]).te();
			return result;
		}

		public virtual String tz(int index)
		{
			String result = ((eLA)component.AU()[index]).VY();
			return result;
		}

		public virtual String wh(int index)
		{
			String result = ((eLA)component.AU()[index]).VL();
			return result;
		}

		public virtual bool wk(int index)
		{
			bool result = ((eLA)component.AU()[index]).Vt();
			return result;
		}

		public virtual String wj(int index)
		{
			String result = ((eLA)component.AU()[index]).VV();
			return result;
		}

		public virtual String ws(int index)
		{
			String result = ((eLA)component.AU()[index]).Vu();
			return result;
		}

		public virtual String wd(int index)
		{
			String result = ((eLA)component.AU()[index]).Vg();
			return result;
		}

		public virtual int wN(int index)
		{
			int result = ((eLA)component.AU()[index]).Vq();
			return result;
		}

		public virtual String wq(int index)
		{
			String result = ((eLA)component.AU()[index]).Vx();
			return result;
		}

		public virtual String wy(int index)
		{
			String result = ((eLA)component.AU()[index]).VP();
			return result;
		}

		public virtual byte[] wP(int index)
		{
			byte[] result = ((eLA)component.AU()[index]).F();
			return result;
		}

		/// <summary>
		/// Text view of an AU() element's F bytes through XWL.G with component.SY().
		/// </summary>
		public virtual String wz(int index)
		{
			try
			{
				return XWL.G(((eLA)component.AU()[index]).F(), component.SY());
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		/// <summary>
		/// Clones before storing into the AU() element.
		/// </summary>
		public virtual void SR(int index, byte[] value)
		{
			try
			{
				((eLA)component.AU()[index]).F((value != null ? (byte[])value.Clone() : null));
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		public virtual void V(int index, byte[] value, int offset, int length)
		{
			try
			{
				((eLA)component.AU()[index]).F(XYn.q(value, offset, length));
			}
			catch ( htc ex2 )
			{
				throw new XoQ(ex2);
			}
		}

		public virtual void SR(int index, String value)
		{
			try
			{
				((eLA)component.AU()[index]).F(XYn.nHa(value));
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		public virtual String oh(int index)
		{
			String result = ((eLA)component.AU()[index]).z();
			return result;
		}

		public virtual void i(int index, String value)
		{
			try
			{
				((eLA)component.AU()[index]).s(value);
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		public virtual int ok(int index)
		{
			int result = ((eLA)component.AU()[index]).eY();
			return result;
		}

		/// <summary>
		/// Stores storeType on the AU() element without checking it.
		/// </summary>
		public virtual void j(int index, int storeType)
		{
			try
			{
				((eLA)component.AU()[index]).r(storeType);
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		public virtual String oj(int index)
		{
			String result = ((eLA)component.AU()[index]).en();
			return result;
		}

		public virtual String os(int index)
		{
			String result = ((eLA)component.AU()[index]).Vk();
			return result;
		}

		public virtual String od(int index)
		{
			String result = ((eLA)component.AU()[index]).VW();
			return result;
		}

		public virtual String oN(int index)
		{
			String result = ((eLA)component.AU()[index]).Va();
			return result;
		}

		public virtual String oq(int index)
		{
			String result = ((eLA)component.AU()[index]).VR();
			return result;
		}

		public virtual int oy(int index)
		{
			int result = ((eLA)component.AU()[index]).VF();
			return result;
		}

		public virtual String oP(int index)
		{
			String result = ((eLA)component.AU()[index]).Vo();
			return result;
		}

		public virtual String oz(int index)
		{
			String result = ((eLA)component.AU()[index]).eB();
			return result;
		}

		public virtual void A(int index, String value)
		{
			try
			{
				((eLA)component.AU()[index]).G(value);
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		public virtual byte[] kh(int index)
		{
			byte[] result = ((eLA)component.AU()[index]).et();
			return result;
		}

		/// <summary>
		/// Text view of an AU() element's et bytes, converted like th does for AE().
		/// </summary>
		public virtual String kf(int index)
		{
			try
			{
				return XWL.G(((eLA)component.AU()[index]).et(), component.SY());
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		/// <summary>
		/// Clones before P stores the bytes on the AU() element.
		/// </summary>
		public virtual void Sp(int index, byte[] value)
		{
			try
			{
				((eLA)component.AU()[index]).P((value != null ? (byte[])value.Clone() : null));
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		public virtual void N(int index, byte[] value, int offset, int length)
		{
			try
			{
				((eLA)component.AU()[index]).P(XYn.q(value, offset, length));
			}
			catch ( htc ex2 )
			{
				throw new XoQ(ex2);
			}
		}

		public virtual void Sp(int index, String value)
		{
			try
			{
				((eLA)component.AU()[index]).P(XYn.nHa(value));
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		/// <summary>
		/// NR reads Ah; kL writes rv, which the constructor set to "SHA256".
		/// </summary>
		public virtual String NR()
		{
			String result = component.Ah();
			return result;
		}

		public virtual void kL(String value)
		{
			try
			{
				component.rv(value);
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		/// <summary>
		/// Nq reads Af; kt writes rK, which the constructor set to false.
		/// </summary>
		public virtual bool Nq()
		{
			bool result = component.Af();
			return result;
		}

		public virtual void kt(bool value)
		{
			try
			{
				component.rK(value);
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		/// <summary>
		/// NH reads Ac; kw writes rg, which the constructor set to false.
		/// </summary>
		public virtual bool NH()
		{
			bool result = component.Ac();
			return result;
		}

		public virtual void kw(bool value)
		{
			try
			{
				component.rg(value);
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		/// <summary>
		/// Passes value straight to b; an htc becomes XoQ.
		/// </summary>
		public virtual void ko(byte[] value)
		{
			try
			{
				component.b(value);
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		/// <summary>
		/// NM, Ne and kk return whatever the XhW method returns, with htc wrapped into XoQ.
		/// </summary>
		public virtual bool NM()
		{
			try
			{
				return component.k();
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		public virtual bool Ne()
		{
			try
			{
				return component.A();
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		/// <summary>
		/// Returns nfK's string for value unchanged.
		/// </summary>
		public virtual String kk(String value)
		{
			try
			{
				return component.nfK(value);
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		/// <summary>
		/// The parameterless actions Nz through pe each call one XhW method with no arguments. This
		/// class checks no state or call order before them, so they run with whatever settings and
		/// entries were set beforehand.
		/// </summary>
		public virtual void Nz()
		{
			try
			{
				component.r();
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		public virtual void pT()
		{
			try
			{
				component.U();
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		public virtual void pN()
		{
			try
			{
				component.d();
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		public virtual void pW()
		{
			try
			{
				component.kv();
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		public virtual void pX()
		{
			try
			{
				component.kG();
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		public virtual void pG()
		{
			try
			{
				component.h();
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		public virtual void kI(System.IO.Stream stream)
		{
			try
			{
				// The Stream is cast to eLm; any other Stream throws InvalidCastException, which
				// escapes the htc catch unwrapped.
				component.y((eLm)stream);
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		public virtual void kE(System.IO.Stream stream)
		{
			try
			{
				// Same cast rule as kI, with the stream passed to F instead of y.
				component.F((eLm)stream);
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		public virtual void pq()
		{
			try
			{
				component.G();
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		public virtual void pM()
		{
			try
			{
				component.l();
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		public virtual void pe()
		{
			try
			{
				component.N();
			}
			catch ( htc ex )
			{
				throw new XoQ(ex);
			}
		}

		/// <summary>
		/// Relay: forwards code and alias to the listener's Y, and does nothing when no listener
		/// was given.
		/// </summary>
		public virtual void v(int code, String alias)
		{
			bool flag = listener != null;
			if ( flag )
			{
				listener.Y(code, alias);
			}
		}

		/// <summary>
		/// Four-string relay to the listener's other Y overload; dropped when the listener is null.
		/// </summary>
		public virtual void Ex(String kind, String text, String password, String options)
		{
			bool flag = listener != null;
			if ( flag )
			{
				listener.Y(kind, text, password, options);
			}
		}

		/// <summary>
		/// Forwards to the listener's e, passing the hash array without copying it; dropped when
		/// the listener is null.
		/// </summary>
		public virtual void EQ(String kind, String text, String password, byte[] hash)
		{
			bool flag = listener != null;
			if ( flag )
			{
				listener.e(kind, text, password, hash);
			}
		}
	}
}
