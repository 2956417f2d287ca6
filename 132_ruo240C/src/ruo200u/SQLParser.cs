/*
 * A stream of typed tokens is read from a WEb reader for a WWR command and turned into column
 * metadata, row cells and collected tokens. The constructor reads tokens until it meets code 129,
 * which carries the column set, or code 172, keeping selected tokens in dim and summing counts
 * into v, and then indexes column names. Later tokens are read through p(reader, state), which
 * lets a subclass claim a type code first and otherwise dispatches on the code. Row tokens fill
 * dil, which the S and p accessors convert per column type. dij.XA(false) is called on
 * construction and XA(true) when reading ends in XJ or on p().
 */
using System;
namespace ruo200u
{
	internal abstract class WFO
	{
		public abstract bool XJ();

		protected internal WFO(WEb reader, WWR command, bool skipMetadata)
		{
			closed = false;
			din = false;
			dih = reader;
			dii = command.oh();
			dij = command;
			v = 0L;
			dij.XA(false);
			dim = new uYH<WXp>();
			// With skipMetadata the constructor stops here, leaving dik, dil and M null, so K(),
			// S(index) and p(columnName) must not be used on such an instance; WFa is built this
			// way.
			if (skipMetadata)
			{
				return;
			}
			WbE sqlColumns = new WbE(new WXg[0]);
			// This is a do-while, so a token is read before og() is checked, and continue on a
			// null token jumps straight to that check.
			do
			{
				WXp token = p(reader, dii.K);
				if (token == null)
				{
					continue;
				}
				// Code 129 ends the loop with its column set, and 172 is kept and also ends it.
				// Codes 253, 255 and 254 add their counts to v, 170 and 229 are only kept, and
				// every other code is dropped.
				if (token.I == 129)
				{
					sqlColumns = (WbE)token;
					break;
				}
				if (token.I == 170)
				{
					Wbv sqlMessage = (Wbv)token;
					dim.Add(sqlMessage);
				}
				else
				{
					if (token.I == 253)
					{
						WbR sqlRow = (WbR)token;
						v += sqlRow.v;
						dim.Add(token);
					}
					else
					{
						if (token.I == 229)
						{
							Wbi sqlDA = (Wbi)token;
							dim.Add(sqlDA);
						}
						else
						{
							if (token.I == 172)
							{
								WiF sqlPI = (WiF)token;
								dim.Add(sqlPI);
								break;
							}
							else
							{
								if (token.I == 255)
								{
									Wbb sqlRPCRow = (Wbb)token;
									v += sqlRPCRow.F;
									dim.Add(token);
								}
								else
								{
									if (token.I == 254)
									{
										WXQ sqltblData = (WXQ)token;
										v += sqltblData.S;
										dim.Add(token);
									}
									else
									{
										if (token.I == 227)
										{
											WbH sqlDone = (WbH)token;
											// A 227 token is kept only when its M is 8, 9, 10 or
											// 17. It then sets the command's Xy from WXY.N over
											// its K bytes, or to 0 when K is null.
											bool flag = sqlDone.M == 8 || sqlDone.M == 9 || sqlDone.M == 10 || sqlDone.M == 17;
											if (flag)
											{
												if (sqlDone.K == null)
												{
													command.Xy(0L);
												}
												else
												{
													command.Xy(WXY.N((byte[])sqlDone.K, 0));
												}
												dim.Add(sqlDone);
											}
										}
									}
								}
							}
						}
					}
				}
			}
			while (reader.og());
			// If no 129 token arrived, sqlColumns is still the WbE built from an empty WXg array.
			dik = new WbY(sqlColumns.M);
			dil = new object[dik.T];
			M = new Fud<string, int>();
			// Each column name a is mapped to its position so that p(columnName) can find the
			// cell.
			for (int i = 0; i < dik.r.Length; i++)
			{
				WXg column = dik.r[i];
				M.c(column.a, i);
			}
		}

		protected internal WFO(WEb reader, WWR command) : this(reader, command, false)
		{
		}

		public long S()
		{
			return v;
		}

		/// <summary>
		/// After the first call, later calls return at once. If og() still reports pending input,
		/// Xr sets din and calls tn on the reader before XA(true).
		/// </summary>
		public void p()
		{
			if (closed)
			{
				return;
			}
			if (dih.og())
			{
				Xr();
			}
			dij.XA(true);
			closed = true;
		}

		public WXg[] K()
		{
			return dik.r;
		}

		public object S(int index)
		{
			return S(index, false);
		}

		/// <summary>
		/// An unknown name returns null, the same result a null cell gives, so callers cannot tell
		/// the two apart here.
		/// </summary>
		public object p(string columnName)
		{
			if (!M.ContainsKey(columnName))
			{
				return null;
			}
			return S(M.M(columnName));
		}

		/// <summary>
		/// A cell holding an Exception is rethrown when read, so a failure stored for one column
		/// surfaces only when that column is accessed. Other cells go through p(value, column,
		/// raw).
		/// </summary>
		public object S(int index, bool raw)
		{
			object fxyData = dil[index];
			if (fxyData is Exception ex1)
			{
				throw ex1;
			}
			object obj = p(fxyData, K()[index], raw);
			return obj;
		}

		public uYH<WXp> F()
		{
			return dim;
		}

		/// <summary>
		/// K(tokenType) lets a subclass take any code before the switch. The base K always returns
		/// false and the base S returns null.
		/// </summary>
		protected internal WXp p(WEb reader, long state)
		{
			int tokenType = reader.oQ();
			WXp token = null;
			if (K(tokenType))
			{
				return S(reader, tokenType, state);
			}
			switch (tokenType)
			{
				// These codes, and any code not in the switch, throw through WRn.x. Code 120
				// yields a null token, which the constructor skips.
				case 1:
				case 136:
				case 164:
				case 165:
				case 211:
				case 228:
					throw WRn.x("parseTokens", "The token type {0} is not supported.", new object[] { tokenType });
				case 120:
					break;
				case 121:
					token = WRl.S((WER)reader, state);
					break;
				case 129:
					token = WRl.O(dih, dii.K);
					break;
				case 253:
					token = WRl.e(reader, state);
					break;
				case 227:
					token = WRl.D(reader, state);
					break;
				case 170:
					token = WRl.i(reader, state);
					break;
				case 171:
					token = WRl.G(reader, state);
					break;
				case 173:
					token = WRl.x(reader, state);
					break;
				case 172:
					token = WRl.p((WER)reader, state);
					break;
				case 237:
					token = WRl.K((WER)reader);
					break;
				case 226:
					token = WRl.N((WER)reader);
					break;
				case 255:
					token = WRl.F((WER)dih, dii.K);
					break;
				case 254:
					token = WRl.N((WER)dih, dii.K);
					break;
				// Codes 210 and 209 write into dil using dik.r, so they depend on the column set
				// having been parsed already.
				case 210:
					token = WYM.v(reader, dik.r, dil, dii.K);
					break;
				case 169:
					token = WRl.K((WER)reader, dii.K);
					break;
				case 209:
					token = WYM.c(reader, dik.r, dil, state);
					break;
				default:
					throw WRn.x("parseToken", "The token type {0} is not supported.", new object[] { tokenType });
			}
			return token;
		}

		protected internal virtual bool K(int tokenType)
		{
			bool result = false;
			return result;
		}

		protected internal virtual WXp S(WEb reader, int tokenType, long state)
		{
			WXp token = null;
			return token;
		}

		protected internal virtual void Xr()
		{
			din = true;
			dih.tn();
		}

		/// <summary>
		/// Null values come back unchanged. raw matters only for the 35/167/175 and 99/231/239/241
		/// groups: every other listed type is converted regardless, and unlisted types pass
		/// through. The byte span runs from column.I to column.M; for example, I = 2 and M = 10
		/// gives length 8.
		/// </summary>
		protected internal virtual object p(object value, WXg column, bool raw)
		{
			if (value != null)
			{
				switch (column.R.dnm)
				{
					case 35:
					case 167:
					case 175:
						if (!raw)
						{
							value = column.R.dno.D((byte[])value, column.I, column.M - column.I);
						}
						break;
					case 99:
					case 231:
					case 239:
					case 241:
						if (!raw)
						{
							value = WXY.S((byte[])value, column.I, column.M - column.I, WRX.l);
						}
						break;
					case 40:
						value = dih.bI((byte[])value, column.I);
						break;
					case 58:
						value = dih.j((byte[])value, column.I, dii.K);
						break;
					case 61:
						value = dih.K((byte[])value, column.I, dii.K);
						break;
					// Code 111 picks j when the span is exactly 4 bytes and K otherwise.
					case 111:
						if (column.M - column.I == 4)
						{
							value = dih.j((byte[])value, column.I, dii.K);
						}
						else
						{
							value = dih.K((byte[])value, column.I, dii.K);
						}
						break;
					case 42:
						value = dih.v((byte[])value, column.I, column.R.dnq, -1);
						break;
					case 41:
						value = dih.H((byte[])value, column.I, column.R.dnq);
						break;
					// Code 43 passes an extra value that WXY.M reads at offset column.M - 2.
					case 43:
						value = dih.v((byte[])value, column.I, column.R.dnq, WXY.M((byte[])value, column.M - 2));
						break;
					case 36:
						value = dih.bb((byte[])value, column.I);
						break;
				}
			}
			return value;
		}

		protected internal readonly WEb dih;
		protected internal readonly WYY dii;
		protected internal readonly WWR dij;
		protected internal WbY dik;
		/// <summary>
		/// dil holds the cells of the current row, indexed like dik.r; a cell may hold an Exception
		/// in place of a value.
		/// </summary>
		protected internal object[] dil;
		/// <summary>
		/// v is the running sum of counts from 253, 255 and 254 tokens, returned by S().
		/// </summary>
		protected internal long v;
		protected internal Fud<string, int> M;
		protected internal readonly uYH<WXp> dim;
		private bool closed;
		/// <summary>
		/// din is set by Xr; XJ throws once it is true.
		/// </summary>
		protected internal bool din;
	}
	internal sealed class WFa : WFO
	{
		public int S()
		{
			return rowCount;
		}

		/// <summary>
		/// Returns true while more results are flagged or a non-empty message has been captured.
		/// </summary>
		public bool p()
		{
			return hasMore || (message != null && message.Length > 0);
		}

		public string K()
		{
			return message;
		}

		/// <summary>
		/// Reads tokens until a 253 or 254 token, where it returns true, or until og() is false,
		/// where it calls XA(true) and returns false. Tokens 255 and 170 only update rowCount and
		/// message along the way.
		/// </summary>
		public override bool XJ()
		{
			if (din)
			{
				throw WRn.x(null, "The query was canceled.", new object[0]);
			}
			while (dih.og())
			{
				WXp token = p(dih, dii.K);
				if (token.I == 227)
				{
					WbH sqlDone = (WbH)token;
					bool flag = sqlDone.M == 8 || sqlDone.M == 9 || sqlDone.M == 10 || sqlDone.M == 17;
					if (flag)
					{
						if (sqlDone.K == null)
						{
							dij.Xy(0L);
						}
						else
						{
							dij.Xy(WXY.N((byte[])sqlDone.K, 0));
						}
					}
				}
				else
				{
					if (token.I == 253)
					{
						WbR sqlRow = (WbR)token;
						v += sqlRow.v;
						// Bit 2 of H flags more results. H = 3 gives 3 & 2 = 2, so hasMore is set
						// and rowCount is left alone; H = 1 clears hasMore and stores v as
						// rowCount.
						bool flag = (sqlRow.H & 2) != 0;
						if (flag)
						{
							hasMore = true;
						}
						else
						{
							hasMore = false;
							rowCount = (int)sqlRow.v;
						}
						return true;
					}
					else
					{
						if (token.I == 254)
						{
							WXQ sqlTblData = (WXQ)token;
							hasMore = (sqlTblData.P & 2) != 0;
							return true;
						}
						else
						{
							if (token.I == 255)
							{
								Wbb sqlRPCRow = (Wbb)token;
								v += sqlRPCRow.F;
								rowCount = (int)sqlRPCRow.F;
							}
							else
							{
								if (token.I == 170)
								{
									Wbv sqlMessage = (Wbv)token;
									message = sqlMessage.o;
								}
							}
						}
					}
				}
			}
			dij.XA(true);
			return false;
		}
		protected internal WFa(WEb reader, WWR command) : base(reader, command, true)
		{
		}
		private int rowCount;
		private string message;
		private bool hasMore = false;
	}
}
