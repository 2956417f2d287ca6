/*
 * Builds and runs calls to stored functions and procedures. The static factories resolve a schema
 * and name against the overloads that the connection's u returns, and choose the first overload
 * whose parameters account for the supplied arguments. They then write either "CALL" (kind
 * PROCEDURE) or "SELECT * FROM", with a quoted, schema-qualified name and the argument values. The
 * resulting Jof or Jok holds the SQL text, the cursor column flags and the result mode. L(int)
 * runs that SQL, turns each cursor name it returns into a FETCH statement and runs those in its
 * place.
 */
using System;

namespace frp200W
{
	internal abstract class Jod
	{
		/// <summary>
		/// Orders parameters by u() in ascending order, so cursor flags follow that order.
		/// </summary>
		public sealed class Ab : System.Collections.Generic.IComparer<UdH>
		{
			public int Compare(UdH c, UdH e)
			{
				int i = c.u() - e.u();
				return i;
			}
		}
		/// <summary>
		/// w() returns the negation of this flag.
		/// </summary>
		private bool noDirectResult;
		private bool hasCursors;
		private UTl parsedStatement;
		private string sql;
		private JxR connection;
		/// <summary>
		/// One entry per result column; a nonzero entry marks a column whose string value names a
		/// cursor to fetch.
		/// </summary>
		private int[] cursorFlags;
		protected internal Jod(JxR c, string e, bool i, bool j, int[] l)
		{
			this.connection = c;
			this.sql = e;
			this.noDirectResult = i;
			this.hasCursors = j;
			this.cursorFlags = l;
		}
		/// <summary>
		/// Parses the SQL once with a new JbE and caches the result; b() calls it on first use.
		/// </summary>
		private void g()
		{
			bool c = this.parsedStatement == null;
			if (!c)
			{
				return;
			}
			this.parsedStatement = UTl.g(this.sql, new JbE());
		}
		/// <summary>
		/// Converts an argument value according to its kind from Q(): oh via H(false), a DateTime
		/// under dS wrapped in lo (other dS values via I(null)), GF via L(0.0), b as null, BH via
		/// F(null), and any other kind as the raw r(). A null parameter or null value gives null.
		/// </summary>
		private static object r(UWP c)
		{
			UWx e;
			object i;
			object j;
			bool l = c == null || c.r() == null;
			if (!l)
			{
				e = c.Q();
				if (e == UWx.oh)
				{
					j = c.H(false);
				}
				else if (e == UWx.dS)
				{
					i = c.r();
					if (i is System.DateTime)
					{
						j = new lo((System.DateTime)i);
					}
					else
					{
						j = c.I(null);
					}
				}
				else if (e == UWx.GF)
				{
					j = c.L(0.0);
				}
				else if (e == UWx.b)
				{
					j = null;
				}
				else if (e == UWx.BH)
				{
					j = c.F(null);
				}
				else
				{
					j = c.r();
				}
			}
			else
			{
				j = null;
			}
			return j;
		}
		/// <summary>
		/// Sorts the output-side parameters by u() and sets 1 at each sorted position marked
		/// "iscursor": three such parameters with only the second marked give {0,1,0}.
		/// </summary>
		private static int[] u(Uxx<UdH> c)
		{
			int[] flags = new int[c.dv()];
			UdH[] array = (UdH[])c.r(typeof(UdH));
			System.Array.Sort<UdH>(array, new Jod.Ab());
			int num = 0;
			UdH[] array2 = array;
			for (int l = 0; l < array2.Length; l++)
			{
				UdH udH = array2[l];
				bool isCursor = udH.OG("iscursor") != null;
				if (isCursor)
				{
					flags[num] = 1;
				}
				num++;
			}
			int[] m = flags;
			return m;
		}
		public static Jod H(JxR c, Uoy e, UdT i)
		{
			string text = e.V();
			string r = e.dW().r();
			PUT<UdS, UdH[]> pUT = new PUT<UdS, UdH[]>();
			UdS[] array = c.u(r, text, pUT);
			bool flag = array == null || array.Length == 0;
			if (flag)
			{
				throw new System.Exception("Unknown stored function/procedure " + text);
			}
			UoP<Uoo> uoP = e.dS();
			UdS udS = null;
			UoP<Uoo> uoP2 = new UoP<Uoo>();
			bool flag2 = false;
			int[] array2 = null;
			UdS[] array3 = array;
			for (int l = 0; l < array3.Length; l++)
			{
				UdS udS2 = array3[l];
				uoP2 = new UoP<Uoo>();
				UdH[] array4 = pUT.p(udS2);
				Uxx<UdH> uxx = new Uxx<UdH>();
				bool flag3 = false;
				bool isRecord = udS2.OG("isrecord") != null;
				UdH[] array5 = array4;
				for (int i2 = 0; i2 < array5.Length; i2++)
				{
					UdH udH = array5[i2];
					int num = udH.x();
					// Directions 2 and 4 are collected as output-side parameters for building
					// cursor flags.
					bool flag4 = num == 2 || num == 4;
					if (flag4)
					{
						uxx.Add(udH);
					}
					// Any parameter marked "iscursor" makes the overload cursor-returning.
					bool flag5 = udH.OG("iscursor") != null;
					if (flag5)
					{
						flag3 = true;
					}
					bool flag6 = num != 1 && num != 2;
					if (!flag6)
					{
						string text2 = udH.D();
						bool flag7 = bV.KL(text2, "returnValue");
						if (!flag7)
						{
							bool flag8 = text2.StartsWith("$");
							if (flag8)
							{
								text2 = text2.Substring(1);
							}
							Uox<Uoo> uox = uoP.m();
							try
							{
								while (uox.MoveNext())
								{
									Uoo uoo = uox.Current;
									string text3 = uoo.w();
									bool flag9 = text3.StartsWith("@");
									if (flag9)
									{
										text3 = text3.Substring(1);
									}
									bool flag10 = bV.KL(text3, text2);
									if (flag10)
									{
										uoP2.Add(uoo);
										break;
									}
								}
							}
							finally
							{
								if (uox != null)
								{
									((System.IDisposable)uox).Dispose();
								}
							}
						}
					}
				}
				// The first overload whose matched count equals the supplied count wins; later
				// overloads are not examined.
				bool flag11 = uoP2.F() == uoP.F();
				if (flag11)
				{
					udS = udS2;
					flag2 = flag3;
					bool flag12 = isRecord && flag3 && uxx.dv() > 0;
					if (flag12)
					{
						array2 = Jod.u(uxx);
					}
					break;
				}
			}
			bool flag13 = udS == null;
			if (flag13)
			{
				throw new System.Exception("Unknown stored function/procedure signature." + text);
			}
			// A cursor-returning overload without record-style flags gets {1}, which marks only
			// the first result column as a cursor.
			bool flag14 = array2 == null && flag2;
			if (flag14)
			{
				array2 = new int[]
				{
					1
				};
			}
			bool text4 = bV.KL(udS.b(), "PROCEDURE");
			string text5 = udS.OG("nsOid");
			string[] array6 = Jod.n(text5, r, c);
			// Only overloads whose b() compares as "PROCEDURE" are called with CALL; every other
			// kind is selected from as a table function.
			PHR pHR = new PHR(text4 ? "CALL " : "SELECT * FROM ");
			bool flag15 = array6 != null;
			if (flag15)
			{
				string[] array7 = array6;
				for (int l = 0; l < array7.Length; l++)
				{
					string value = array7[l];
					// Each schema part is quoted and followed by a dot, e.g. schema s and name f
					// give "s"."f"(.
					pHR.vR("\"").vR(value).vR("\".");
				}
			}
			pHR.vR("\"").vR(text).vR("\"(");
			Uxx<object> uxx2 = new Uxx<object>();
			Uox<Uoo> uox2 = uoP2.m();
			try
			{
				while (uox2.MoveNext())
				{
					Uoo uoo2 = uox2.Current;
					bool flag16 = uoo2 == null;
					if (flag16)
					{
						throw new System.Exception("Unknown stored function/procedure signature." + text);
					}
					// An argument with no kJ() contributes a null value.
					UWP param = (uoo2.kJ() == null) ? null : uoo2.kJ().kT();
					object value2 = Jod.r(param);
					uxx2.Add(value2);
				}
			}
			finally
			{
				if (uox2 != null)
				{
					((System.IDisposable)uox2).Dispose();
				}
			}
			// JJQ.n writes the collected values into the text, given "'", "''" and ',' as its text
			// arguments.
			JJQ.n(c, pHR, uxx2, "'", "''", ',');
			pHR.vR(")");
			bool flag17 = i != null;
			if (flag17)
			{
				i.Clear();
			}
			// Jof receives flag2 as both noDirectResult and hasCursors.
			return new Jof(c, pHR.ToString(), flag2, array2);
		}
		/// <summary>
		/// Without a parameter collection, the qualified name is used as-is in a Jok; otherwise K
		/// resolves the overload.
		/// </summary>
		public static Jod Y(JxR c, Uon e, UdT i)
		{
			UTf uTf = e.dW();
			bool flag = i == null;
			Jod result;
			if (flag)
			{
				result = new Jok(c, Jod.H(uTf.r(), uTf.V()), true, false, null);
			}
			else
			{
				result = Jod.K(uTf.r(), uTf.V(), i, c);
			}
			return result;
		}
		/// <summary>
		/// Text already in call form returns null. Other text is parsed as "SELECT * FROM " plus
		/// the name to extract schema and name, and a parse error (q set) is reported as an unknown
		/// procedure.
		/// </summary>
		public static Jod L(JxR c, string e, UdT i)
		{
			e = e.Trim();
			bool flag = Jod.V(e);
			Jod result;
			if (flag)
			{
				result = null;
			}
			else
			{
				bool flag2 = i == null;
				if (flag2)
				{
					result = new Jok(c, e, true, false, null);
				}
				else
				{
					UTl uTl = UTl.I("SELECT * FROM " + e);
					bool flag3 = uTl.q != null;
					if (flag3)
					{
						throw new System.Exception("Unknown stored function/procedure " + e);
					}
					UTf uTf = uTl.a().dW();
					result = Jod.K(uTf.r(), uTf.V(), i, c);
				}
			}
			return result;
		}
		/// <summary>
		/// True when the text ends with ")" and its first "(" is at index 2 or later: "ab(1)" gives
		/// true, while "f(1)", with "(" at index 1, gives false.
		/// </summary>
		private static bool V(string c)
		{
			bool endsWithParen = c.EndsWith(")");
			bool hasOpenParen = c.IndexOf("(") > 1;
			bool e = endsWithParen && hasOpenParen;
			return e;
		}
		/// <summary>
		/// Quotes the name and prefixes the quoted schema unless bV.yb(c) holds: ("s","f") gives
		/// "s"."f".
		/// </summary>
		private static string H(string c, string e)
		{
			string text = "\"" + e + "\"";
			bool flag = bV.yb(c);
			string result;
			if (flag)
			{
				result = text;
			}
			else
			{
				result = "\"" + c + "\"." + text;
			}
			return result;
		}
		/// <summary>
		/// Works like H, but over Udc parameters. num counts parameters whose names, after "@" is
		/// removed, are blank or "\"\"", and num2 counts those with u() of 1.
		/// </summary>
		private static Jod K(string c, string e, UdT i, JxR j)
		{
			PUT<UdS, UdH[]> pUT = new PUT<UdS, UdH[]>();
			UdS[] array = j.u(c, e, pUT);
			bool flag = array == null || array.Length == 0;
			if (flag)
			{
				throw new System.Exception("Unknown stored function/procedure " + Jod.H(c, e));
			}
			UdT udT = new UdT();
			UdS udS = null;
			bool flag2 = false;
			int num = 0;
			int num2 = 0;
			Uox<Udc> uox = i.m();
			try
			{
				while (uox.MoveNext())
				{
					Udc udc = uox.Current;
					string text = udc.L();
					bool flag3 = text.StartsWith("@");
					if (flag3)
					{
						text = text.Substring(1);
					}
					// Unnamed parameters are counted so that an all-unnamed list can be bound by
					// position.
					bool flag4 = !bV.yb(text) && !bV.KL(text, "\"\"");
					if (!flag4)
					{
						num++;
					}
					bool flag5 = udc.u() == 1;
					if (flag5)
					{
						num2++;
					}
				}
			}
			finally
			{
				if (uox != null)
				{
					((System.IDisposable)uox).Dispose();
				}
			}
			// When every parameter is unnamed, the overload's input parameters are only counted,
			// and the caller's collection is bound in its original order.
			bool flag6 = num == i.F();
			int[] array2 = null;
			UdS[] array3 = array;
			int num3 = 0;
			while (num3 < array3.Length)
			{
				UdS udS2 = array3[num3];
				UdH[] array4 = pUT.p(udS2);
				int num4 = 0;
				Uxx<UdH> uxx = new Uxx<UdH>();
				bool flag7 = false;
				bool isRecord = udS2.OG("isrecord") != null;
				UdH[] array5 = array4;
				for (int l = 0; l < array5.Length; l++)
				{
					UdH udH = array5[l];
					int num5 = udH.x();
					bool flag8 = num5 == 2 || num5 == 4;
					if (flag8)
					{
						uxx.Add(udH);
					}
					bool flag9 = udH.OG("iscursor") != null;
					if (flag9)
					{
						flag7 = true;
					}
					bool flag10 = num5 != 1 && num5 != 2;
					if (!flag10)
					{
						string text2 = udH.D();
						bool flag11 = bV.KL(text2, "returnValue");
						if (!flag11)
						{
							bool flag12 = flag6;
							if (flag12)
							{
								num4++;
							}
							else
							{
								bool flag13 = text2.StartsWith("$");
								if (flag13)
								{
									text2 = text2.Substring(1);
								}
								Uox<Udc> uox2 = i.m();
								try
								{
									while (uox2.MoveNext())
									{
										Udc udc = uox2.Current;
										string text3 = udc.L();
										bool flag14 = text3.StartsWith("@");
										if (flag14)
										{
											text3 = text3.Substring(1);
										}
										bool flag15 = bV.KL(text3, text2);
										if (flag15)
										{
											udT.Add(udc);
											num4++;
											break;
										}
									}
								}
								finally
								{
									if (uox2 != null)
									{
										((System.IDisposable)uox2).Dispose();
									}
								}
							}
						}
					}
				}
				// Parameters with u() of 1 are excluded from the count to match: 3 supplied with
				// one such parameter need 2 matches.
				bool flag16 = num4 == i.F() - num2;
				if (flag16)
				{
					udS = udS2;
					flag2 = flag7;
					bool flag17 = flag6;
					if (flag17)
					{
						udT = i;
					}
					bool flag18 = isRecord && flag7 && uxx.dv() > 0;
					if (flag18)
					{
						array2 = Jod.u(uxx);
					}
					break;
				}
				// Matches from a rejected overload are discarded so they cannot leak into the next
				// one.
				udT.Clear();
				num3++;
			}
			bool flag19 = udS == null;
			if (flag19)
			{
				throw new System.Exception("Unknown stored function/procedure signature." + Jod.H(c, e));
			}
			bool flag20 = array2 == null && flag2;
			if (flag20)
			{
				array2 = new int[]
				{
					1
				};
			}
			bool text4 = bV.KL(udS.b(), "PROCEDURE");
			string text5 = udS.OG("nsOid");
			string[] array6 = Jod.n(text5, c, j);
			PHR pHR = new PHR(text4 ? "CALL " : "SELECT * FROM ");
			bool flag21 = array6 != null;
			if (flag21)
			{
				string[] array7 = array6;
				for (int l = 0; l < array7.Length; l++)
				{
					string value = array7[l];
					pHR.vR("\"").vR(value).vR("\".");
				}
			}
			pHR.vR("\"").vR(e).vR("\"(");
			Uxx<object> uxx2 = new Uxx<object>();
			Uox<Udc> uox3 = udT.m();
			try
			{
				while (uox3.MoveNext())
				{
					Udc udc2 = uox3.Current;
					bool flag22 = udc2 == null;
					if (flag22)
					{
						throw new System.Exception("Unknown stored function/procedure signature." + Jod.H(c, e));
					}
					object value2 = udc2.I();
					uxx2.Add(value2);
				}
			}
			finally
			{
				if (uox3 != null)
				{
					((System.IDisposable)uox3).Dispose();
				}
			}
			JJQ.n(j, pHR, uxx2, "'", "''", ',');
			pHR.vR(")");
			// The caller's parameters are emptied, since their values are now part of the SQL
			// text.
			i.Clear();
			return new Jok(j, pHR.ToString(), true, flag2, array2);
		}
		/// <summary>
		/// With no schema, returns null so the name stays unqualified; otherwise the schema names
		/// come from Il for the namespace id, falling back to the given schema alone.
		/// </summary>
		private static string[] n(string c, string e, JxR i)
		{
			bool flag = bV.yb(e);
			string[] result;
			if (flag)
			{
				result = null;
			}
			else
			{
				string[] array = i.Il(c);
				bool flag2 = array != null;
				if (flag2)
				{
					result = array;
				}
				else
				{
					result = new string[]
					{
						e
					};
				}
			}
			return result;
		}
		public UTl b()
		{
			bool flag = this.parsedStatement == null;
			if (flag)
			{
				this.g();
			}
			return this.parsedStatement;
		}
		public bool w()
		{
			return !this.noDirectResult;
		}
		public bool Y()
		{
			return this.hasCursors;
		}
		/// <summary>
		/// Fetch size: 8 gives "FORWARD 1", 2 gives "FORWARD 0", and anything else gives "ALL".
		/// </summary>
		public TE L(int c)
		{
			string text = (c == 8) ? "FORWARD 1" : ((c == 2) ? "FORWARD 0" : "ALL");
			TE result;
			try
			{
				// bg() comes before execution and bW() is called on any exception before it is
				// rethrown.
				this.connection.bg();
				TE tE = this.connection.IX(this.sql);
				PHR pHR = new PHR();
				// Every returned row is read, and each flagged column whose value is a string adds
				// one FETCH statement.
				while (tE.JP())
				{
					for (int l = 0; l < this.cursorFlags.Length; l++)
					{
						bool flag = this.cursorFlags[l] != 0;
						if (flag)
						{
							object cursorName = tE.yC(l);
							bool flag2 = cursorName is string;
							if (flag2)
							{
								pHR.vR("FETCH ").vR(text).vR(" IN \"").vR(cursorName).vR("\";\n");
							}
						}
					}
				}
				// When no FETCH text was produced, the original SQL is executed a second time
				// through Y.
				tE = this.connection.Y(this.connection, (pHR.F() == 0) ? this.sql : pHR.ToString(), null, 0, true, false);
				result = tE;
			}
			catch (System.Exception ex)
			{
				this.connection.bW();
				throw ex;
			}
			return result;
		}
	}
}
