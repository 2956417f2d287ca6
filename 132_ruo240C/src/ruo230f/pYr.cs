/*
 * Base for readers that walk a token stream dzv tied to a connection dzx. The constructor marks
 * the connection with qX(false). When bit 1 of f is set, it consumes tokens up to the first row or
 * return value, keeps them in V, and builds the column metadata, the value array R and the
 * name-to-index map eaf. Subclasses drive mG, which reads tokens through h; row tokens fill R, and
 * l, C and d read from it, with e decoding raw bytes by column type. Closing or exhausting the
 * stream sets qX(true).
 */
using System;

namespace ruo230f
{
	internal abstract class pYr
	{
		protected internal readonly ptt dzv;

		protected internal readonly pNd p;

		protected internal readonly piL dzx;

		protected internal pht dzy;

		protected internal object[] R;

		/// <summary>
		/// Total of affected rows; -1 means no done token has given a count yet.
		/// </summary>
		protected internal long eab;

		protected internal dYw<string, int> eaf;

		protected internal readonly XYX<prc> V;

		protected internal XYX<phz> r;

		private bool closed;

		/// <summary>
		/// Set once mo has issued a cancel; both subclasses' mG throw when it is set.
		/// </summary>
		protected internal bool Q;

		public abstract bool mG();

		protected internal pYr(ptt b, piL c, int f)
		{
			this.closed = false;
			this.Q = false;
			this.dzv = b;
			this.p = c.mD();
			this.dzx = c;
			this.eab = -1L;
			this.dzx.qX(false);
			this.V = new XYX<prc>();
			this.r = new XYX<phz>();
			// The two-argument constructor passes 1, so only callers passing 0, such as pYh, skip
			// this header read.
			bool readMetadata = (f & 1) == 1;
			if (readMetadata)
			{
				pha metadata = new pha(new prd[0]);
				do
				{
					// jD only peeks, which leaves the row token unconsumed for mG.
					if (b.jD() == 209 || b.jD() == 210)
					{
						break;
					}
					prc token = this.h(b, this.p.d);
					// Type 120 parses to null and is skipped here.
					if (token == null)
					{
						continue;
					}
					if (129 == token.h)
					{
						metadata = (pha)token;
					}
					else if (165 == token.h)
					{
						this.V.Add(token);
					}
					else if (164 == token.h)
					{
						this.V.Add(token);
					}
					else if (170 == token.h)
					{
						poX error = (poX)token;
						this.V.Add(error);
					}
					else if (253 == token.h)
					{
						phh done = (phh)token;
						if (phh.P(done.h))
						{
							// A count is added only when phh.P accepts the status, with the same
							// -1-to-0 reset used in mG.
							this.eab = ((this.eab < 0L) ? 0L : this.eab) + done.egx;
						}
						this.V.Add(token);
					}
					else if (229 == token.h)
					{
						phV tokenItem = (phV)token;
						this.V.Add(tokenItem);
					}
					else if (172 == token.h)
					{
						pot returnItem = (pot)token;
						this.V.Add(returnItem);
						// A return-value token ends the header read even if more tokens follow.
						break;
					}
					else if (121 == token.h)
					{
						poU statusItem = (poU)token;
						this.V.Add(statusItem);
					}
					else if (255 == token.h)
					{
						pho doneInProc = (pho)token;
						if (phh.P(doneInProc.v))
						{
							this.eab = ((this.eab < 0L) ? 0L : this.eab) + doneInProc.h;
						}
						this.V.Add(token);
					}
					else if (254 == token.h)
					{
						prp doneProc = (prp)token;
						if (phh.P(doneProc.r))
						{
							this.eab = ((this.eab < 0L) ? 0L : this.eab) + doneProc.L;
						}
						this.V.Add(token);
					}
					else if (227 == token.h)
					{
						poc envChange = (poc)token;
						// Environment changes of other types are parsed but neither applied nor
						// kept in V.
						bool isTransactionChange = envChange.s == 8 || envChange.s == 9 || envChange.s == 10 || envChange.s == 17;
						if (isTransactionChange)
						{
							if (envChange.h == null)
							{
								c.qK(0L);
							}
							else
							{
								c.qK(pYe.F((byte[])envChange.h, 0));
							}
							this.V.Add(envChange);
						}
					}
				}
				while (b.iv());
				// If no metadata token arrived, the empty default gives zero columns and an empty
				// R.
				this.dzy = new pht(metadata.p);
				this.R = new object[this.dzy.L];
				this.eaf = new dYw<string, int>();
				int index = 0;
				while (index < this.dzy.l.Length)
				{
					prd column = this.dzy.l[index];
					this.eaf.M(column.efu, index);
					index++;
				}
			}
		}

		protected internal pYr(ptt b, piL c) : this(b, c, 1)
		{
		}

		public long k()
		{
			long result = this.eab;
			return result;
		}

		/// <summary>
		/// Repeated calls do nothing. If unread data remains, mo cancels it before the connection
		/// is marked done.
		/// </summary>
		public void l()
		{
			if (!this.closed)
			{
				if (this.dzv.iv())
				{
					this.mo();
				}
				this.dzx.qX(true);
				this.closed = true;
			}
		}

		public prd[] M()
		{
			prd[] result = this.dzy.l;
			return result;
		}

		public object l(int b)
		{
			object result = this.d(b, false);
			return result;
		}

		/// <summary>
		/// Returns null for an unknown column name instead of throwing.
		/// </summary>
		public object C(string b)
		{
			object result;
			if (!this.eaf.ContainsKey(b))
			{
				result = null;
			}
			else
			{
				result = this.l(this.eaf.g(b));
			}
			return result;
		}

		/// <summary>
		/// An exception stored in R for this column is thrown when the column is read. With c true
		/// the stored value is returned as is; otherwise e decodes it, and it receives false as f.
		/// </summary>
		public object d(int b, bool c)
		{
			object value = this.R[b];
			if (value is Exception)
			{
				throw (Exception)value;
			}
			object result;
			if (c)
			{
				result = value;
			}
			else
			{
				result = this.e(value, this.M()[b], c);
			}
			return result;
		}

		public XYX<prc> x()
		{
			XYX<prc> result = this.V;
			return result;
		}

		/// <summary>
		/// Subclasses get the first chance through B and A, but the base B always declines. Types
		/// 129, 254 and 255 are read from dzv rather than from b.
		/// </summary>
		protected internal prc h(ptt b, long c)
		{
			int tokenType = b.iS();
			if (this.B(tokenType))
			{
				return this.A(b, tokenType, c);
			}
			prc token = null;
			switch (tokenType)
			{
			case 1:
			case 136:
			case 211:
			case 228:
			{
				string methodName = "parseTokens";
				string message = "The token type {0} is not supported.";
				object[] args = new object[]
				{
					tokenType
				};
				throw prh.M(methodName, message, args);
			}
			case 34:
				token = phX.k((pYL)b);
				break;
			case 120:
				break;
			case 121:
				token = phX.M((pYL)b, c);
				break;
			case 129:
				token = phX.s((pYL)this.dzv, this.p.d, this.p.ebt, this.r, this.p.ebs);
				break;
			case 164:
				token = phX.P(b, this.p.d);
				break;
			case 165:
				token = phX.s((pYL)b, this.p.d);
				break;
			case 169:
				token = phX.V(b, this.p.d);
				break;
			case 170:
				token = phX.w((pYL)b, c);
				break;
			case 171:
				token = phX.A((pYL)b, c);
				break;
			case 172:
				token = phX.O((pYL)b, c);
				break;
			case 173:
				token = phX.g((pYL)b, c);
				break;
			case 209:
				token = pNa.V(b, this.dzy.l, this.R, c);
				break;
			case 210:
				token = pNa.B(b, this.dzy.l, this.R, this.p.d);
				break;
			case 226:
				token = phX.g((pYL)b);
				break;
			case 227:
				token = phX.Q((pYL)b, c);
				break;
			case 237:
				token = phX.O((pYL)b);
				break;
			case 253:
				token = phX.U(b, c);
				break;
			case 254:
				token = phX.F((pYL)this.dzv, this.p.d);
				break;
			case 255:
				token = phX.e((pYL)this.dzv, this.p.d);
				break;
			default:
			{
				string methodName = "parseToken";
				string message = "The token type {0} is not supported.";
				object[] args = new object[]
				{
					tokenType
				};
				throw prh.M(methodName, message, args);
			}
			}
			return token;
		}

		protected internal virtual bool B(int b)
		{
			bool result = false;
			return result;
		}

		protected internal virtual prc A(ptt b, int c, long f)
		{
			prc result = null;
			return result;
		}

		protected internal virtual void mo()
		{
			this.Q = true;
			this.dzv.jS();
		}

		protected internal virtual object e(object b, prd c, bool f)
		{
			// y and W are the column's start and end offsets in the raw array, so a value spans W
			// minus y bytes.
			int start = c.y;
			int end = c.W;
			if (b != null)
			{
				switch (c.J.eiy)
				{
				case 35:
				case 167:
				case 175:
					if (!f)
					{
						b = c.J.ejf.F((byte[])b, start, end - start);
					}
					break;
				case 99:
				case 231:
				case 239:
				case 241:
					if (!f)
					{
						b = pYe.t((byte[])b, start, end - start, prY.x);
					}
					break;
				case 36:
					b = this.dzv.ts((byte[])b, start);
					break;
				case 40:
					b = this.dzv.te((byte[])b, start);
					break;
				case 41:
					b = this.dzv.SS((byte[])b, start, c.J.X);
					break;
				case 42:
					b = this.dzv.Q((byte[])b, start, c.J.X, -1);
					break;
				// The value pYe.U reads at end - 2 goes in as an extra argument; when p.vc matches
				// LOCAL, the V overload with true is used instead of Q.
				case 43:
					if (qr.cj(this.p.vc, "LOCAL"))
					{
						b = this.dzv.V((byte[])b, start, c.J.X, pYe.U((byte[])b, end - 2), true);
					}
					else
					{
						b = this.dzv.Q((byte[])b, start, c.J.X, pYe.U((byte[])b, end - 2));
					}
					break;
				case 58:
				case 61:
				case 111:
					b = this.dzv.B((byte[])b, c.y, c.W, this.p.d);
					break;
				}
			}
			return b;
		}

		/// <summary>
		/// Decodes column b with dzv.SL from its start offset and J.X, without the type switch in
		/// e.
		/// </summary>
		protected internal virtual object e(int b)
		{
			object value = this.R[b];
			if (value is Exception)
			{
				throw (Exception)value;
			}
			prd column = this.M()[b];
			object result = this.dzv.SL((byte[])value, column.y, column.J.X);
			return result;
		}
	}
}
