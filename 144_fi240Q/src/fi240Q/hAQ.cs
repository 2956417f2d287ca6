/*
 * Configuration and event front end over an IKW instance held in dle. The constructor builds dle
 * with this object as its event sink and applies default settings. Each setter forwards to dle or
 * to one of its sub-objects, hO() or sa(), and rewraps an IUF as KQB. String setters map option
 * names, ignoring case, onto integer codes and pass them to the matching integer setter. The
 * virtual event methods forward every call to the sR listener given at construction.
 */
#pragma warning disable
using System;

namespace fi240Q
{
	internal partial class hAQ : hAU, hAW, hAP, ON, IDisposable
	{
		/// <summary>
		/// Receives forwarded events; it stays null when the parameterless constructor is used, and
		/// then every event method does nothing.
		/// </summary>
		private sR listener;

		public hAQ() : this(null)
		{
		}

		public hAQ(sR events) : this(events, null)
		{
		}

		public hAQ(sR events, object owner)
		{
			this.dle = null;
			this.listener = null;
			this.listener = events;
			// An IUF thrown while creating dle or applying the defaults below is caught and
			// ignored, so construction completes even in that case.
			try
			{
				// The second argument is this object unless a different owner is passed in.
				this.dle = new IKW(this, owner == null ? this : owner);
				this.dle.n("");
				this.dle.B(0);
				this.dle.A("");
				this.dle.Q(0);
				this.dle.rb(0);
				((CtI)this.dle).h("");
				this.dle.m(false);
				this.dle.tg("us-east-1");
				this.dle.tI("");
				this.dle.eC(0);
				this.dle.NX(60);
			}
			catch (IUF)
			{
			}
		}

		/// <summary>
		/// Releases dle once and clears the field, so a second call does nothing.
		/// </summary>
		public void Dispose()
		{
			if (this.dle != null)
			{
				this.dle.Dispose();
				this.dle = null;
			}
		}

		/// <summary>
		/// This setter and the ones that follow catch IUF from dle and rethrow it wrapped in KQB,
		/// so callers see only KQB for those failures.
		/// </summary>
		public void B(string value)
		{
			try
			{
				this.dle.A(value);
			}
			catch (IUF ex)
			{
				throw new KQB(ex);
			}
		}

		/// <summary>
		/// Writes to the hO() sub-object of dle; C, I, j and Q below also configure hO().
		/// </summary>
		public void F(int value)
		{
			try
			{
				this.dle.hO().I(value);
			}
			catch (IUF ex)
			{
				throw new KQB(ex);
			}
		}

		/// <summary>
		/// Maps a name to its code after ToUpper: NONE 0, TUNNEL 1, SOCKS4 2, SOCKS5 3, SOCKS4A 10;
		/// the code goes to F. A null or unknown name raises IUF, which is rethrown as KQB.
		/// </summary>
		public void h(string value)
		{
			try
			{
				if (value == null)
				{
					throw new IUF("The Enum string value can't be null.");
				}
				switch (value.ToUpper())
				{
					case "NONE":
					{
						this.F(0);
						break;
					}

					case "TUNNEL":
					{
						this.F(1);
						break;
					}

					case "SOCKS4":
					{
						this.F(2);
						break;
					}

					case "SOCKS5":
					{
						this.F(3);
						break;
					}

					case "SOCKS4A":
					{
						this.F(10);
						break;
					}

					default:
					{
						throw new IUF("The Enum string value '" + value + "' is invalid.");
					}
				}
			}
			catch (IUF ex)
			{
				throw new KQB(ex);
			}
		}

		public void C(string value)
		{
			try
			{
				this.dle.hO().C(value);
			}
			catch (IUF ex)
			{
				throw new KQB(ex);
			}
		}

		public void I(string value)
		{
			try
			{
				this.dle.hO().v(value);
			}
			catch (IUF ex)
			{
				throw new KQB(ex);
			}
		}

		public void j(int value)
		{
			try
			{
				this.dle.hO().w(value);
			}
			catch (IUF ex)
			{
				throw new KQB(ex);
			}
		}

		public void Q(string value)
		{
			try
			{
				this.dle.hO().p(value);
			}
			catch (IUF ex)
			{
				throw new KQB(ex);
			}
		}

		/// <summary>
		/// Returns dle.MMM() directly, without the IUF rewrapping that the setters use.
		/// </summary>
		public byte[] I()
		{
			return this.dle.MMM();
		}

		public void A(byte[] value)
		{
			try
			{
				this.dle.s(value);
			}
			catch (IUF ex)
			{
				throw new KQB(ex);
			}
		}

		public void e(bool value)
		{
			try
			{
				this.dle.m(value);
			}
			catch (IUF ex)
			{
				throw new KQB(ex);
			}
		}

		/// <summary>
		/// s, x, OB, OF, Oh, OC and Oj write to the sa() sub-object rather than hO().
		/// </summary>
		public void s(int value)
		{
			try
			{
				this.dle.sa().k(value);
			}
			catch (IUF ex)
			{
				throw new KQB(ex);
			}
		}

		/// <summary>
		/// Name-to-code mapping for s that ignores case: for example 'ntlm' becomes NTLM and sends
		/// 4. A null or unrecognised name ends in KQB.
		/// </summary>
		public void L(string value)
		{
			try
			{
				if (value == null)
				{
					throw new IUF("The Enum string value can't be null.");
				}
				switch (value.ToUpper())
				{
					case "BASIC":
					{
						this.s(0);
						break;
					}

					case "DIGEST":
					{
						this.s(1);
						break;
					}

					case "PROPRIETARY":
					{
						this.s(2);
						break;
					}

					case "NONE":
					{
						this.s(3);
						break;
					}

					case "NTLM":
					{
						this.s(4);
						break;
					}

					case "NEGOTIATE":
					{
						this.s(5);
						break;
					}

					default:
					{
						throw new IUF("The Enum string value '" + value + "' is invalid.");
					}
				}
			}
			catch (IUF ex)
			{
				throw new KQB(ex);
			}
		}

		public void x(bool value)
		{
			try
			{
				this.dle.sa().y(value);
			}
			catch (IUF ex)
			{
				throw new KQB(ex);
			}
		}

		public void OB(string value)
		{
			try
			{
				this.dle.sa().h(value);
			}
			catch (IUF ex)
			{
				throw new KQB(ex);
			}
		}

		public void OF(int value)
		{
			try
			{
				this.dle.sa().B(value);
			}
			catch (IUF ex)
			{
				throw new KQB(ex);
			}
		}

		public void Oh(string value)
		{
			try
			{
				this.dle.sa().A(value);
			}
			catch (IUF ex)
			{
				throw new KQB(ex);
			}
		}

		public void OC(int value)
		{
			try
			{
				this.dle.sa().T(value);
			}
			catch (IUF ex)
			{
				throw new KQB(ex);
			}
		}

		/// <summary>
		/// AUTOMATIC 0, ALWAYS 1, NEVER 2 and TUNNEL 3 go to OC; any other name, or null, ends in
		/// KQB.
		/// </summary>
		public void OI(string value)
		{
			try
			{
				if (value == null)
				{
					throw new IUF("The Enum string value can't be null.");
				}
				switch (value.ToUpper())
				{
					case "AUTOMATIC":
					{
						this.OC(0);
						break;
					}

					case "ALWAYS":
					{
						this.OC(1);
						break;
					}

					case "NEVER":
					{
						this.OC(2);
						break;
					}

					case "TUNNEL":
					{
						this.OC(3);
						break;
					}

					default:
					{
						throw new IUF("The Enum string value '" + value + "' is invalid.");
					}
				}
			}
			catch (IUF ex)
			{
				throw new KQB(ex);
			}
		}

		public void Oj(string value)
		{
			try
			{
				this.dle.sa().o(value);
			}
			catch (IUF ex)
			{
				throw new KQB(ex);
			}
		}

		/// <summary>
		/// Replaces the default region string that the constructor passed to tg.
		/// </summary>
		public void OQ(string value)
		{
			try
			{
				this.dle.tg(value);
			}
			catch (IUF ex)
			{
				throw new KQB(ex);
			}
		}

		public void OA(int value)
		{
			try
			{
				this.dle.WA(value);
			}
			catch (IUF ex)
			{
				throw new KQB(ex);
			}
		}

		/// <summary>
		/// Codes run from 0 to 12 in the order of the cases, and CUSTOM maps to 255; matching
		/// ignores case, so 'custom' sends 255 to OA.
		/// </summary>
		public void Oe(string value)
		{
			try
			{
				if (value == null)
				{
					throw new IUF("The Enum string value can't be null.");
				}
				switch (value.ToUpper())
				{
					case "AMAZON_S3":
					{
						this.OA(0);
						break;
					}

					case "DIGITAL_OCEAN":
					{
						this.OA(1);
						break;
					}

					case "GOOGLE_STORAGE":
					{
						this.OA(2);
						break;
					}

					case "WASABI":
					{
						this.OA(3);
						break;
					}

					case "BACKBLAZE_B2":
					{
						this.OA(4);
						break;
					}

					case "HUAWEI":
					{
						this.OA(5);
						break;
					}

					case "ALIBABA":
					{
						this.OA(6);
						break;
					}

					case "IBM":
					{
						this.OA(7);
						break;
					}

					case "ORACLE":
					{
						this.OA(8);
						break;
					}

					case "LINODE":
					{
						this.OA(9);
						break;
					}

					case "CLOUDFLARE_R2":
					{
						this.OA(10);
						break;
					}

					case "SEAGATE_LYVE_CLOUD":
					{
						this.OA(11);
						break;
					}

					case "OORT_DSS":
					{
						this.OA(12);
						break;
					}

					case "CUSTOM":
					{
						this.OA(255);
						break;
					}

					default:
					{
						throw new IUF("The Enum string value '" + value + "' is invalid.");
					}
				}
			}
			catch (IUF ex)
			{
				throw new KQB(ex);
			}
		}

		/// <summary>
		/// Os and o both hand a new CxB to NS, built either from one string or from a kind and
		/// three strings.
		/// </summary>
		public void Os(string value)
		{
			try
			{
				this.dle.NS(new CxB(value));
			}
			catch (IUF ex)
			{
				throw new KQB(ex);
			}
		}

		public void o(int kind, string first, string second, string third)
		{
			try
			{
				this.dle.NS(new CxB(kind, first, second, third));
			}
			catch (IUF ex)
			{
				throw new KQB(ex);
			}
		}

		/// <summary>
		/// Overrides the 60 that the constructor set through the same NX call.
		/// </summary>
		public void OL(int value)
		{
			try
			{
				this.dle.NX(value);
			}
			catch (IUF ex)
			{
				throw new KQB(ex);
			}
		}

		/// <summary>
		/// Ox and o return strings from dle; an IUF becomes KQB here as it does in the setters.
		/// </summary>
		public string Ox(string value)
		{
			try
			{
				return this.dle.NP(value);
			}
			catch (IUF ex)
			{
				throw new KQB(ex);
			}
		}

		public void FB(string value)
		{
			try
			{
				this.dle.te(value);
			}
			catch (IUF ex)
			{
				throw new KQB(ex);
			}
		}

		public string o()
		{
			try
			{
				return this.dle.MMS();
			}
			catch (IUF ex)
			{
				throw new KQB(ex);
			}
		}

		public void FO(string value)
		{
			try
			{
				this.dle.WB(value);
			}
			catch (IUF ex)
			{
				throw new KQB(ex);
			}
		}

		/// <summary>
		/// Each event method below forwards its arguments unchanged to the matching listener method
		/// and is skipped when no listener was given. Because the methods are virtual, a subclass
		/// can override them instead of supplying a listener.
		/// </summary>
		public virtual void JO(string arg1, string arg2, string arg3, string arg4)
		{
			if (this.listener != null)
			{
				this.listener.Ml(arg1, arg2, arg3, arg4);
			}
		}

		public virtual void f(int arg1)
		{
			if (this.listener != null)
			{
				this.listener.Ef(arg1);
			}
		}

		public virtual void P(int arg1, string arg2)
		{
			if (this.listener != null)
			{
				this.listener.qb(arg1, arg2);
			}
		}

		public virtual void dd(int arg1, int arg2, bool[] arg3)
		{
			if (this.listener != null)
			{
				this.listener.Jt(arg1, arg2, arg3);
			}
		}

		public virtual void fP(string arg1, string arg2)
		{
			if (this.listener != null)
			{
				this.listener.qt(arg1, arg2);
			}
		}

		public virtual void dW(int arg1, string arg2, string arg3)
		{
			if (this.listener != null)
			{
				this.listener.JY(arg1, arg2, arg3);
			}
		}

		public virtual void fU(string arg1, string arg2)
		{
			if (this.listener != null)
			{
				this.listener.qY(arg1, arg2);
			}
		}

		public virtual void M(string arg1, string arg2, string arg3, long arg4, string arg5, string arg6, string arg7, string arg8, string arg9, bool arg10, bool arg11)
		{
			if (this.listener != null)
			{
				this.listener.c(arg1, arg2, arg3, arg4, arg5, arg6, arg7, arg8, arg9, arg10, arg11);
			}
		}

		public virtual void q(int arg1, string arg2, string arg3, long arg4, string arg5, string arg6, string arg7)
		{
			if (this.listener != null)
			{
				this.listener.J(arg1, arg2, arg3, arg4, arg5, arg6, arg7);
			}
		}

		public virtual void ff(string arg1, string arg2)
		{
			if (this.listener != null)
			{
				this.listener.qV(arg1, arg2);
			}
		}

		public virtual void JR(int arg1, long arg2, long arg3, int arg4)
		{
			if (this.listener != null)
			{
				this.listener.MP(arg1, arg2, arg3, arg4);
			}
		}

		public virtual void c(byte[] arg1, string arg2, string arg3, string arg4, bool[] arg5)
		{
			if (this.listener != null)
			{
				this.listener.Y(arg1, arg2, arg3, arg4, arg5);
			}
		}

		public virtual void l(string arg1)
		{
			if (this.listener != null)
			{
				this.listener.EX(arg1);
			}
		}

		public virtual void X(int arg1)
		{
			if (this.listener != null)
			{
				this.listener.Eb(arg1);
			}
		}

		public virtual void M(int arg1, long arg2, int arg3, byte[] arg4)
		{
			if (this.listener != null)
			{
				this.listener.MU(arg1, arg2, arg3, arg4);
			}
		}
	}
}
