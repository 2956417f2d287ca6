/*
 * Configures, and relays events for, a component built around one Fzu instance held in ddy. The
 * constructor loads ddy with defaults; each setter then forwards its value to ddy or to a
 * sub-object from ddy.uc() or ddy.bw(), turning any Vaw into ebH. The name-based setters n, q, tt
 * and ta match names case-insensitively and pass the matching integer code to their int
 * counterparts. The virtual callbacks pass each event to the Ot sink given at construction, when
 * there is one.
 */
using System;

namespace rcp240Y
{
	internal partial class CiX : Cii, Cit, Cim, Ks, IDisposable
	{
		public CiX () : this (null)
		{
		}

		public CiX (Ot eventSink) : this (eventSink, null)
		{
		}

		/// <summary>
		/// Both shorter constructors chain here; a null owner makes this instance the owner handed
		/// to Fzu.
		/// </summary>
		public CiX (Ot eventSink, object owner)
		{
			ddy = null;
			this.eventSink = null;

			this.eventSink = eventSink;

			// Defaults are applied in this order; a Vaw from any step is swallowed, so
			// construction completes but the later defaults are skipped.
			try {
				ddy = new Fzu (this, owner ?? this);
				ddy.q (Cmc.T ("+rk+ciq+aiA"));
				ddy.O (0);
				ddy.j (Cmc.T ("Cpk+ciH+aiA"));
				ddy.P (0);
				ddy.uA (0);
				ddy.E (Cmc.T ("Xpk+ciQ+aiA"));
				// ddy.b here, ddy.ej and ddy.tt below are the same settings that j, to and tY
				// change later.
				ddy.b (false);
				ddy.ej ("us-east-1");
				ddy.eP (Cmc.T ("zpk+ciZ+aiA"));
				ddy.XZ (0);
				ddy.tt (60);
			} catch (Vaw) {
			}
		}

		/// <summary>
		/// Disposes ddy once and clears it, so a second Dispose does nothing; after that, setters
		/// reaching ddy throw NullReferenceException, which the Vaw handlers do not catch.
		/// </summary>
		public void Dispose ()
		{
			if (ddy != null) {
				ddy.Dispose ();
				ddy = null;
			}
		}

		public void C (string value)
		{
			try {
				ddy.j (value);
			} catch (Vaw ex) {
				throw new ebH (ex);
			}
		}

		/// <summary>
		/// a, Y, b, L and E all write to the sub-object from ddy.uc(); a takes the code that n
		/// picks.
		/// </summary>
		public void a (int value)
		{
			try {
				ddy.uc ().T (value);
			} catch (Vaw ex) {
				throw new ebH (ex);
			}
		}

		/// <summary>
		/// Null input raises Vaw before ToUpper and, like an unknown name, reaches the caller as
		/// ebH.
		/// </summary>
		public void n (string value)
		{
			try {
				if (value == null) {
					throw new Vaw ("The Enum string value can\'t be null.");
				}

				string upperValue = value.ToUpper ();

				switch (upperValue) {
				case "NONE":
					{
						a (0);
						break;
					}

				case "TUNNEL":
					{
						a (1);
						break;
					}

				case "SOCKS4":
					{
						a (2);
						break;
					}

				case "SOCKS5":
					{
						a (3);
						break;
					}

				// SOCKS4A maps to 10, not to the next number; n("socks4a") upper-cases to SOCKS4A
				// and calls a(10).
				case "SOCKS4A":
					{
						a (10);
						break;
					}

				default:
					throw new Vaw ("The Enum string value \'" + value + "\' is invalid.");
				}
			} catch (Vaw ex) {
				throw new ebH (ex);
			}
		}

		public void Y (string value)
		{
			try {
				ddy.uc ().E (value);
			} catch (Vaw ex) {
				throw new ebH (ex);
			}
		}

		public void b (string value)
		{
			try {
				ddy.uc ().a (value);
			} catch (Vaw ex) {
				throw new ebH (ex);
			}
		}

		public void L (int value)
		{
			try {
				ddy.uc ().j (value);
			} catch (Vaw ex) {
				throw new ebH (ex);
			}
		}

		public void E (string value)
		{
			try {
				ddy.uc ().h (value);
			} catch (Vaw ex) {
				throw new ebH (ex);
			}
		}

		/// <summary>
		/// A getter with no Vaw handler, so any exception from ddy.k reaches the caller unchanged.
		/// </summary>
		public byte[] X ()
		{
			byte[] result = ddy.k ();

			return result;
		}

		public void S (byte[] value)
		{
			try {
				ddy.V (value);
			} catch (Vaw ex) {
				throw new ebH (ex);
			}
		}

		public void j (bool value)
		{
			try {
				ddy.b (value);
			} catch (Vaw ex) {
				throw new ebH (ex);
			}
		}

		/// <summary>
		/// W, d, k, G, u, tC and tr write to the sub-object from ddy.bw(); W takes the codes that q
		/// picks.
		/// </summary>
		public void W (int value)
		{
			try {
				ddy.bw ().T (value);
			} catch (Vaw ex) {
				throw new ebH (ex);
			}
		}

		/// <summary>
		/// Names map to 0 through 5 in case order, matched after ToUpper, so "ntlm" and "NTLM" both
		/// give W(4).
		/// </summary>
		public void q (string value)
		{
			try {
				if (value == null) {
					throw new Vaw ("The Enum string value can\'t be null.");
				}

				switch (value.ToUpper ()) {
				case "BASIC":
					{
						W (0);
						break;
					}

				case "DIGEST":
					{
						W (1);
						break;
					}

				case "PROPRIETARY":
					{
						W (2);
						break;
					}

				case "NONE":
					{
						W (3);
						break;
					}

				case "NTLM":
					{
						W (4);
						break;
					}

				case "NEGOTIATE":
					{
						W (5);
						break;
					}

				default:
					throw new Vaw ("The Enum string value \'" + value + "\' is invalid.");
				}
			} catch (Vaw ex) {
				throw new ebH (ex);
			}
		}

		public void d (bool value)
		{
			try {
				ddy.bw ().n (value);
			} catch (Vaw ex) {
				throw new ebH (ex);
			}
		}

		public void k (string value)
		{
			try {
				ddy.bw ().q (value);
			} catch (Vaw ex) {
				throw new ebH (ex);
			}
		}

		public void G (int value)
		{
			try {
				ddy.bw ().Y (value);
			} catch (Vaw ex) {
				throw new ebH (ex);
			}
		}

		public void u (string value)
		{
			try {
				ddy.bw ().I (value);
			} catch (Vaw ex) {
				throw new ebH (ex);
			}
		}

		public void tC (int value)
		{
			try {
				ddy.bw ().L (value);
			} catch (Vaw ex) {
				throw new ebH (ex);
			}
		}

		/// <summary>
		/// AUTOMATIC, ALWAYS, NEVER and TUNNEL become 0 to 3 for tC; null or any other name ends as
		/// ebH.
		/// </summary>
		public void tt (string value)
		{
			try {
				if (value == null) {
					throw new Vaw ("The Enum string value can\'t be null.");
				}

				string upperValue = value.ToUpper ();

				switch (upperValue) {
				case "AUTOMATIC":
					{
						this.tC (0);
						break;
					}

				case "ALWAYS":
					{
						this.tC (1);
						break;
					}

				case "NEVER":
					{
						this.tC (2);
						break;
					}

				case "TUNNEL":
					{
						this.tC (3);
						break;
					}

				default:
					throw new Vaw ("The Enum string value \'" + value + "\' is invalid.");
				}
			} catch (Vaw ex) {
				throw new ebH (ex);
			}
		}

		public void tr (string value)
		{
			try {
				ddy.bw ().E (value);
			} catch (Vaw ex) {
				throw new ebH (ex);
			}
		}

		/// <summary>
		/// Replaces the value the constructor gave ddy.ej.
		/// </summary>
		public void to (string value)
		{
			try {
				ddy.ej (value);
			} catch (Vaw ex) {
				throw new ebH (ex);
			}
		}

		public void tf (int value)
		{
			try {
				ddy.Ak (value);
			} catch (Vaw ex) {
				throw new ebH (ex);
			}
		}

		/// <summary>
		/// Names map to tf codes 0 through 12 in case order; CUSTOM alone maps to 255.
		/// </summary>
		public void ta (string value)
		{
			try {
				if (value == null) {
					throw new Vaw ("The Enum string value can\'t be null.");
				}

				switch (value.ToUpper ()) {
				case "AMAZON_S3":
					{
						tf (0);
						break;
					}

				case "DIGITAL_OCEAN":
					{
						tf (1);
						break;
					}

				case "GOOGLE_STORAGE":
					{
						tf (2);
						break;
					}

				case "WASABI":
					{
						tf (3);
						break;
					}

				case "BACKBLAZE_B2":
					{
						tf (4);
						break;
					}

				case "HUAWEI":
					{
						tf (5);
						break;
					}

				case "ALIBABA":
					{
						tf (6);
						break;
					}

				case "IBM":
					{
						tf (7);
						break;
					}

				case "ORACLE":
					{
						tf (8);
						break;
					}

				case "LINODE":
					{
						tf (9);
						break;
					}

				case "CLOUDFLARE_R2":
					{
						tf (10);
						break;
					}

				case "SEAGATE_LYVE_CLOUD":
					{
						tf (11);
						break;
					}

				case "OORT_DSS":
					{
						tf (12);
						break;
					}

				case "CUSTOM":
					{
						tf (255);
						break;
					}

				default:
					throw new Vaw ("The Enum string value \'" + value + "\' is invalid.");
				}
			} catch (Vaw ex) {
				throw new ebH (ex);
			}
		}

		/// <summary>
		/// tn and F both give ddy.cx a new FtR, built from one string or from a type and three
		/// strings.
		/// </summary>
		public void tn (string value)
		{
			try {
				ddy.cx (new FtR (value));
			} catch (Vaw ex) {
				throw new ebH (ex);
			}
		}

		public void F (int type, string first, string second, string third)
		{
			try {
				ddy.cx (new FtR (type, first, second, third));
			} catch (Vaw ex) {
				throw new ebH (ex);
			}
		}

		/// <summary>
		/// Overrides the 60 passed to ddy.tt in the constructor.
		/// </summary>
		public void tY (int value)
		{
			try {
				ddy.tt (value);
			} catch (Vaw ex) {
				throw new ebH (ex);
			}
		}

		/// <summary>
		/// Returns what ddy.ti gives for the value; h below likewise returns ddy.fz.
		/// </summary>
		public string ti (string value)
		{
			try {
				return ddy.ti (value);
			} catch (Vaw ex) {
				throw new ebH (ex);
			}
		}

		public void tb (string value)
		{
			try {
				ddy.AO (value);
			} catch (Vaw ex) {
				throw new ebH (ex);
			}
		}

		public string h ()
		{
			try {
				return ddy.fz ();
			} catch (Vaw ex) {
				throw new ebH (ex);
			}
		}

		public void tv (string value)
		{
			try {
				ddy.AS (value);
			} catch (Vaw ex) {
				throw new ebH (ex);
			}
		}

		/// <summary>
		/// This and each callback after it pass their arguments unchanged to the matching Ot
		/// method, or drop the event when no sink was given; being virtual, a subclass can override
		/// them.
		/// </summary>
		public virtual void pi (string c, string f, string g, string i)
		{
			if (this.eventSink != null) {
				this.eventSink.De (c, f, g, i);
			}
		}

		public virtual void m (int c)
		{
			if (this.eventSink != null) {
				this.eventSink.Bm (c);
			}
		}

		public virtual void A (int c, string f)
		{
			if (this.eventSink != null) {
				this.eventSink.rK (c, f);
			}
		}

		public virtual void wr (int c, int f, bool[] g)
		{
			if (this.eventSink != null) {
				this.eventSink.pQ (c, f, g);
			}
		}

		public virtual void mB (string c, string f)
		{
			if (this.eventSink != null) {
				this.eventSink.rQ (c, f);
			}
		}

		public virtual void wp (int c, string f, string g)
		{
			if (this.eventSink != null) {
				this.eventSink.pH (c, f, g);
			}
		}

		public virtual void me (string c, string f)
		{
			if (this.eventSink != null) {
				this.eventSink.rH (c, f);
			}
		}

		public virtual void D (string c, string f, string g, long i, string o, string p, string s, string t, string v, bool w, bool ac)
		{
			if (this.eventSink != null) {
				this.eventSink.x (c, f, g, i, o, p, s, t, v, w, ac);
			}
		}

		public virtual void r (int c, string f, string g, long i, string o, string p, string s)
		{
			if (this.eventSink != null) {
				this.eventSink.p (c, f, g, i, o, p, s);
			}
		}

		public virtual void mA (string c, string f)
		{
			if (this.eventSink != null) {
				this.eventSink.rg (c, f);
			}
		}

		public virtual void po (int c, long f, long g, int i)
		{
			if (this.eventSink != null) {
				this.eventSink.DA (c, f, g, i);
			}
		}

		public virtual void x (byte[] c, string f, string g, string i, bool[] o)
		{
			if (this.eventSink != null) {
				this.eventSink.v (c, f, g, i, o);
			}
		}

		public virtual void e (string c)
		{
			if (this.eventSink != null) {
				this.eventSink.BK (c);
			}
		}

		public virtual void K (int c)
		{
			if (this.eventSink != null) {
				this.eventSink.BQ (c);
			}
		}

		public virtual void D (int c, long f, int g, byte[] i)
		{
			if (this.eventSink != null) {
				this.eventSink.Df (c, f, g, i);
			}
		}

		private Ot eventSink;
	}

	/// <summary>
	/// Its parameterless constructor chains to CiX(), leaving no sink; the other casts an Oi to Ot
	/// and passes it on as the sink.
	/// </summary>
	[Obsolete]
	internal class CiO : CiX
	{
		[Obsolete]
		public CiO ()
		{
		}

		[Obsolete]
		public CiO (Oi eventSink) : base ((Ot)eventSink)
		{
		}
	}
}
