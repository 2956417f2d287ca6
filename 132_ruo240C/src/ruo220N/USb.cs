/*
 * A base for result readers over a token stream. With flag 1 the constructor drains leading tokens
 * into dah. It stops at a peeked row token, after a 172 token, or when the stream is empty. It
 * then builds the column array l, the value buffer X and the name-to-index map dag from the last
 * 129 metadata token. w reads one token id, gives subclasses the first chance through C and a, and
 * otherwise dispatches to the parsers. Row tokens 209 and 210 fill X. Values are read back through
 * N, which converts raw bytes with Y.
 */
using System;

namespace ruo220N
{
	internal abstract class USb
	{
		/// <summary>
		/// The token stream. Some parsers and all value conversions use it cast to USe.
		/// </summary>
		protected internal readonly Uek daf;
		/// <summary>
		/// Settings obtained from owner.rc(). Its k is passed as the TDS version everywhere.
		/// </summary>
		protected internal readonly UHn y;
		protected internal readonly Ult u;

		protected internal UwF l;
		protected internal object[] X;
		/// <summary>
		/// The running sum of counts from done-type tokens, returned by f().
		/// </summary>
		protected internal long m;
		protected internal nHt<string, int> dag;
		/// <summary>
		/// Non-row tokens collected by the constructor, returned by h().
		/// </summary>
		protected internal readonly RMS<UFi> dah;
		protected internal RMS<Uwc> L;

		private bool closed;
		/// <summary>
		/// Set by rT on cancel. rk implementations throw "The query was canceled." while it is set.
		/// </summary>
		protected internal bool t;

		public abstract bool rk();

		protected internal USb(Uek stream, Ult owner, int flags)
		{
			closed = false;
			this.t = false;
			daf = stream;
			y = owner.rc();
			u = owner;
			m = 0;
			// The owner gets yz(false) here and yz(true) when the stream ends or i closes the
			// reader.
			u.yz(false);
			dah = new RMS<UFi>();
			L = new RMS<Uwc>();

			// Only flag 1 pre-reads. With flags 0, as USV passes, l, X and dag stay null, so
			// column accessors cannot be used.
			if ((flags & 1) == 1)
			{
				UwY metadata = new UwY(new UFb[0]);
				do
				{
					// Oe only peeks. A row token ends the pre-read unparsed, so rk can parse it
					// later into X.
					if ((stream.Oe() == 209) || (stream.Oe() == 210))
					{
						break;
					}
					UFi p = this.w(stream, this.y.k);
					if (p == null)
					{
						// In a do-while loop, continue jumps to the Fe() condition, so an empty
						// stream still ends the loop.
						continue;
					}
					if (p.m == 129)
					{
						// Each 129 token replaces the previous one, so only the last 129 token
						// defines the columns.
						metadata = (UwY)p;
						continue;
					}
					else if (p.m == 165)
					{
						this.dah.Add(p);
					}
					else if (p.m == 164)
					{
						this.dah.Add(p);
					}
					else if (p.m == 170)
					{
						Uwi ti = (Uwi)p;
						this.dah.Add(ti);
					}
					else if (p.m == 253)
					{
						UwO too = (UwO)p;
						this.m += too.I;
						this.dah.Add(p);
					}
					else if (p.m == 229)
					{
						Uwg tg = (Uwg)p;
						this.dah.Add(tg);
					}
					else if (p.m == 172)
					{
						UOe tu = (UOe)p;
						this.dah.Add(tu);
						// A 172 token is stored and ends the pre-read, even if more data follows.
						break;
					}
					else if (p.m == 255)
					{
						Uwk tt = (Uwk)p;
						this.m += tt.deb;
						this.dah.Add(p);
					}
					else if (p.m == 254)
					{
						UFV ty = (UFV)p;
						this.m += ty.J;
						this.dah.Add(p);
					}
					else if (p.m == 227)
					{
						Uwp t2 = (Uwp)p;
						// Only environment change types 8, 9, 10 and 17 are forwarded and stored.
						// Other 227 tokens are dropped.
						if ((t2.K == 8) || (t2.K == 9) || (t2.K == 10) || (t2.K == 17))
						{
							if (t2.J == null)
							{
								owner.yM(0);
							}
							else
							{
								owner.yM(USF.Y((byte[])t2.J, 0));
							}
							this.dah.Add(t2);
						}
					}
				} while (stream.Fe());
				// If no 129 token arrived, metadata is still the UwY built from an empty UFb
				// array.
				this.l = new UwF(metadata.a);
				this.X = new object[this.l.D];
				this.dag = new nHt<string, int>();
				for (int i = 0; i < this.l.L.Length; i++)
				{
					UFb th = this.l.L[i];
					// Maps each column name Y to its index, so that x(string) can find the column.
					this.dag.E(th.Y, i);
				}
			}
		}

		protected internal USb(Uek stream, Ult owner)
			: this(stream, owner, 1)
		{
		}

		public long f()
		{
			long t = this.m;
			return t;
		}

		/// <summary>
		/// A second call returns at once. Cancellation through rT happens only while the stream
		/// still has data.
		/// </summary>
		public void i()
		{
			if (this.closed)
			{
				return;
			}

			if (this.daf.Fe())
			{
				this.rT();
			}

			this.u.yz(true);
			this.closed = true;
		}

		public UFb[] B()
		{
			UFb[] t = this.l.L;
			return t;
		}

		public object f(int columnIndex)
		{
			object t = this.N(columnIndex, false);
			return t;
		}

		public object x(string columnName)
		{
			object t;
			// An unknown column name gives null rather than an error.
			if (!this.dag.ContainsKey(columnName))
			{
				t = null;
			}
			else
			{
				t = this.f(this.dag.E(columnName));
			}
			return t;
		}

		/// <summary>
		/// Row parsers may store an Exception in a column slot, and reading that slot rethrows it.
		/// When isBuffered is true, the stored object comes back unconverted.
		/// </summary>
		public object N(int columnIndex, bool isBuffered)
		{
			object dataObj = this.X[columnIndex];
			if (dataObj is System.Exception)
			{
				throw (System.Exception)dataObj;
			}
			object t;
			if (isBuffered)
			{
				t = dataObj;
			}
			else
			{
				t = this.Y(dataObj, this.B()[columnIndex], isBuffered);
			}
			return t;
		}

		public RMS<UFi> h()
		{
			RMS<UFi> t = this.dah;
			return t;
		}

		/// <summary>
		/// The subclass hook C is checked before the switch, so a subclass can take over any token
		/// id, including ones the switch rejects.
		/// </summary>
		protected internal UFi w(Uek stream, long tdsVersion)
		{
			int tok;
			tok = stream.FV();
			UFi t = null;

			if (this.C(tok))
			{
				return this.a(stream, tok, tdsVersion);
			}

			switch (tok)
			{
				// These ids are known but rejected. They use the same message as unknown ids,
				// under the name "parseTokens".
				case 1:
				case 136:
				case 211:
				case 228:
					{
						String ts = "parseTokens", tt = "The token type {0} is not supported.";
						object[] tr = new object[1];
						tr[0] = tok;
						throw UYk.f(ts, tt, tr);
					}
				case 120:
					{
						// Token 120 is consumed with no parse and returns null, which the
						// constructor skips.
						break;
					}
				case 121:
					{
						t = UYa.f(stream, tdsVersion);
						break;
					}
				case 129:
					{
						t = UYa.Y((USe)this.daf, this.y.k, this.y.F, this.L, this.y.dbh);
						break;
					}
				case 164:
					{
						t = UYa.x(stream, this.y.k);
						break;
					}
				case 165:
					{
						t = UYa.i(stream, this.y.k);
						break;
					}
				case 255:
					{
						t = UYa.d((USe)this.daf, this.y.k);
						break;
					}
				case 254:
					{
						t = UYa.h((USe)this.daf, this.y.k);
						break;
					}
				case 210:
					{
						// Row tokens write into X against the columns of l, so the constructor
						// must have built l first.
						t = UHk.x(stream, this.l.L, this.X, this.y.k);
						break;
					}
				case 169:
					{
						t = UYa.L(stream, this.y.k);
						break;
					}
				case 209:
					{
						t = UHk.i(stream, this.l.L, this.X, tdsVersion);
						break;
					}
				case 253:
					{
						t = UYa.G((USe)stream, tdsVersion);
						break;
					}
				case 227:
					{
						t = UYa.C((USe)stream, tdsVersion);
						break;
					}
				case 170:
					{
						t = UYa.v(stream, tdsVersion);
						break;
					}
				case 171:
					{
						t = UYa.m((USe)stream, tdsVersion);
						break;
					}
				case 173:
					{
						t = UYa.B(stream, tdsVersion);
						break;
					}
				case 172:
					{
						t = UYa.K((USe)stream, tdsVersion);
						break;
					}
				case 237:
					{
						t = UYa.m((USe)stream);
						break;
					}
				case 226:
					{
						t = UYa.G((USe)stream);
						break;
					}
				default:
					{
						String ts = "parseToken", tt = "The token type {0} is not supported.";
						object[] tr = new object[1];
						tr[0] = tok;
						throw UYk.f(ts, tt, tr);
					}
			}
			return t;
		}

		protected internal virtual bool C(int tokenType)
		{
			bool t = false;
			return t;
		}

		protected internal virtual UFi a(Uek stream, int tokenType, long tdsVersion)
		{
			UFi t = null;
			return t;
		}

		protected internal virtual void rT()
		{
			this.t = true;
			daf.OO();
		}

		/// <summary>
		/// Dispatches on the type code col.y.dfb. The value starts at offset d, and string types
		/// span Q minus d bytes. For example, d of 4 and Q of 10 decodes 6 bytes. Null values and
		/// type codes not listed pass through unchanged.
		/// </summary>
		protected internal virtual object Y(object data1, UFb col, bool isBuffered)
		{
			int n = col.d;
			int n2 = col.Q;
			if (data1 != null)
			{
				switch (col.y.dfb)
				{
					case 35:
					case 175:
					case 167:
						// Character types are decoded only when not buffered.
						if (!isBuffered)
						{
							data1 = col.y.dfc.f((byte[])data1, n, (n2 - n));
						}
						break;
					case 99:
					case 231:
					case 239:
					case 241:
						if (!isBuffered)
						{
							data1 = USF.m((byte[])data1, n, (n2 - n), UYH.J);
						}
						break;
					case 40:
						data1 = this.daf.Z((byte[])data1, n);
						break;
					case 58:
						data1 = this.daf.cb((byte[])data1, n, this.y.k);
						break;
					case 61:
						data1 = this.daf.cE((byte[])data1, n, this.y.k);
						break;
					case 111:
						// Type 111 uses cb for a 4-byte value and cE for any other length.
						if ((n2 - n) == 4)
						{
							data1 = this.daf.cb((byte[])data1, n, this.y.k);
						}
						else
						{
							data1 = this.daf.cE((byte[])data1, n, this.y.k);
						}
						break;
					case 42:
						data1 = this.daf.pA((byte[])data1, n, col.y.J, -1);
						break;
					case 41:
						data1 = this.daf.cw((byte[])data1, n, col.y.J);
						break;
					case 43:
						// Type 43 reads a two-byte value at Q minus 2 from the data. When Jk
						// matches "LOCAL" under Sc.Cf, it goes through X with true instead of pA.
						if (Sc.Cf(y.Jk, "LOCAL"))
						{
							data1 = this.daf.X((byte[])data1, n, col.y.J, USF.t((byte[])data1, (n2 - 2)), true);
						}
						else
						{
							data1 = this.daf.pA((byte[])data1, n, col.y.J, USF.t((byte[])data1, (n2 - 2)));
						}
						break;
					case 36:
						data1 = this.daf.Cm((byte[])data1, n);
						break;
				}
			}
			object t = data1;
			return t;
		}

		/// <summary>
		/// Rethrows a stored exception first, then reads the column through daf.ci from offset d
		/// using the column's J.
		/// </summary>
		protected internal virtual object B(int columnIndex)
		{
			object dataObj = this.X[columnIndex];
			if (dataObj is System.Exception)
			{
				throw (System.Exception)dataObj;
			}
			UFb col = this.B()[columnIndex];
			object aa = this.daf.ci((byte[])dataObj, col.d, col.y.J);
			return aa;
		}
	}
}
