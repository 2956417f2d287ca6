/*
 * Builds a fixed table of keyed settings and answers lookups against it. Each entry holds a
 * numeric key from LLY, a category from LLh and a boxed default value. Many values are bitmasks
 * made the same way: a helper gathers a list of names, from a comma-separated configuration
 * string, from option flags or from a hard-coded fallback. ContainsName then tests each known
 * name, and the helper ORs in that name's bit. The constructor computes every value once, so an
 * existing instance does not see later changes to the sources it reads. The internal static
 * methods that take FRa build further masks or a Y/N flag from named options, and their results
 * are not stored in the table.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace rvp220Y
{
	internal sealed class LLm
	{
		/// <summary>
		/// Kept in insertion order, which is also the order v searches. AddEntry creates it on
		/// first use, so after construction it is never null.
		/// </summary>
		private List<LLt> entries;

		/// <summary>
		/// Adds the entries one by one. Every GT entry holds the string "Y" or "N", while ZQY and
		/// XYH entries hold numbers. The helper calls here read LSI.R, FUU and FUj at this moment,
		/// and the results are stored as plain values.
		/// </summary>
		public LLm()
		{
			AddEntry(LLY.XR, LLh.TJo, (object)FUj.dhd);
			AddEntry(LLY.c, LLh.XYH, (object)0);
			AddEntry(LLY.t, LLh.ZQY, (object)0);
			AddEntry(LLY.bM, LLh.ZQY, (object)0);
			AddEntry(LLY.gR, LLh.ZQY, (object)0);
			AddEntry(LLY.Sb, LLh.ZQY, (object)0);
			AddEntry(LLY.Qh, LLh.ZQY, (object)0);
			AddEntry(LLY.Nq, LLh.ZQY, (object)0);
			AddEntry(LLY.zM, LLh.TJo, FUj.n);
			AddEntry(LLY.ob, LLh.TJo, FUj.a);
			AddEntry(LLY.h, LLh.TJo, FUj.t);
			AddEntry(LLY.CS, LLh.ZQY, (object)0);
			AddEntry(LLY.nI, LLh.ZQY, (object)0);
			AddEntry(LLY.De, LLh.ZQY, (object)1);
			AddEntry(LLY.g, LLh.ZQY, (object)0);
			AddEntry(LLY.qv, LLh.XYH, (object)0);
			AddEntry(LLY.vE, LLh.ZQY, (object)15);
			AddEntry(LLY.KR, LLh.ZQY, (object)0);
			AddEntry(LLY.J, LLh.ZQY, (object)0);
			AddEntry(LLY.xl, LLh.ZQY, (object)0);
			AddEntry(LLY.qI, LLh.ZQY, (object)0);
			AddEntry(LLY.KM, LLh.XYH, (object)0);
			AddEntry(LLY.Mg, LLh.XYH, (object)0);
			AddEntry(LLY.bW, LLh.ZQY, (object)1);
			AddEntry(LLY.uy, LLh.TJo, FUj.r);
			AddEntry(LLY.mu, LLh.ZQY, (object)2);
			AddEntry(LLY.C, LLh.ZQY, (object)3);
			AddEntry(LLY.po, LLh.TJo, "N");
			AddEntry(LLY.vX, LLh.TJo, "\\");
			AddEntry(LLY.ie, LLh.ZQY, (object)0);
			AddEntry(LLY.lY, LLh.ZQY, (object)0);
			AddEntry(LLY.AY, LLh.TJo, "N");
			AddEntry(LLY.pH, LLh.TJo, "N");
			AddEntry(LLY.Ii, LLh.ZQY, (object)0);
			AddEntry(LLY.VY, LLh.TJo, "");
			AddEntry(LLY.wH, LLh.XYH, (object)0);
			AddEntry(LLY.AK, LLh.XYH, (object)2);
			AddEntry(LLY.Lx, LLh.XYH, (object)2);
			AddEntry(LLY.Fx, LLh.ZQY, (object)0);
			AddEntry(LLY.X, LLh.TJo, "N");
			AddEntry(LLY.r, LLh.TJo, "N");
			AddEntry(LLY.js, LLh.TJo, "N");
			AddEntry(LLY.Fk, LLh.TJo, "N");
			AddEntry(LLY.VZ, LLh.XYH, (object)4);
			AddEntry(LLY.pv, LLh.ZQY, (object)1);
			AddEntry(LLY.mD, LLh.ZQY, (object)15);
			AddEntry(LLY.bq, LLh.ZQY, (object)0);
			AddEntry(LLY.MH, LLh.ZQY, (object)39403);
			AddEntry(LLY.Ev, LLh.XYH, (object)1);
			AddEntry(LLY.vJ, LLh.TJo, ".");
			AddEntry(LLY.cG, LLh.GT, "Y");
			AddEntry(LLY.XD, LLh.XYH, (object)2);
			AddEntry(LLY.aB, LLh.ZQY, (object)0);
			AddEntry(LLY.vt, LLh.ZQY, (object)0);
			AddEntry(LLY.Yv, LLh.ZQY, (object)0);
			AddEntry(LLY.aU, LLh.ZQY, (object)0);
			AddEntry(LLY.UL, LLh.ZQY, (object)0);
			AddEntry(LLY.YS, LLh.ZQY, (object)1);
			AddEntry(LLY.gw, LLh.ZQY, (object)0);
			AddEntry(LLY.xK, LLh.ZQY, (object)0);
			AddEntry(LLY.pB, LLh.ZQY, (object)0);
			AddEntry(LLY.qu, LLh.ZQY, (object)0);
			AddEntry(LLY.RM, LLh.ZQY, (object)0);
			AddEntry(LLY.Wz, LLh.ZQY, (object)0);
			AddEntry(LLY.Jd, LLh.ZQY, (object)0);
			AddEntry(LLY.EK, LLh.ZQY, (object)1);
			AddEntry(LLY.hJ, LLh.ZQY, (object)0);
			AddEntry(LLY.bd, LLh.ZQY, (object)1);
			AddEntry(LLY.KH, LLh.GT, "N");
			AddEntry(LLY.tP, LLh.XYH, (object)4);
			AddEntry(LLY.Bi, LLh.ZQY, (object)0);
			AddEntry(LLY.Sp, LLh.ZQY, (object)7);
			AddEntry(LLY.ll, LLh.GT, "N");
			AddEntry(LLY.uH, LLh.TJo, "");
			AddEntry(LLY.yD, LLh.GT, "Y");
			AddEntry(LLY.tR, LLh.XYH, (object)1);
			AddEntry(LLY.pO, LLh.ZQY, (object)1);
			// The only numeric default boxed as a long rather than an int, so code that reads this
			// entry must unbox it as long.
			AddEntry(LLY.WT, LLh.ZQY, 7L);
			AddEntry(LLY.GK, LLh.GT, "Y");
			AddEntry(LLY.EC, LLh.GT, "Y");
			AddEntry(LLY.cI, LLh.GT, "Y");
			AddEntry(LLY.IJ, LLh.XYH, (object)4);
			AddEntry(LLY.fw, LLh.TJo, "$");
			// Gives 0 without "union", 1 with it, and 3 when "unionall" is also present.
			AddEntry(LLY.vw, LLh.ZQY, (object)GetUnionSupport());
			AddEntry(LLY.QJ, LLh.ZQY, (object)0);
			AddEntry(LLY.IT, LLh.ZQY, (object)0);
			AddEntry(LLY.DE, LLh.XYH, (object)0);
			AddEntry(LLY.Ui, LLh.XYH, (object)0);
			AddEntry(LLY.YE, LLh.XYH, (object)0);
			AddEntry(LLY.ZI, LLh.XYH, (object)0);
			AddEntry(LLY.WO, LLh.XYH, (object)0);
			AddEntry(LLY.Yw, LLh.XYH, (object)0);
			AddEntry(LLY.CY, LLh.XYH, (object)0);
			AddEntry(LLY.UI, LLh.ZQY, (object)0);
			AddEntry(LLY.PX, LLh.XYH, (object)0);
			AddEntry(LLY.Go, LLh.ZQY, (object)0);
			AddEntry(LLY.wx, LLh.TJo, "N");
			AddEntry(LLY.KI, LLh.ZQY, (object)0);
			AddEntry(LLY.Ck, LLh.XYH, (object)0);
			AddEntry(LLY.OP, LLh.XYH, (object)0);
			AddEntry(LLY.RA, LLh.ZQY, (object)2);
			AddEntry(LLY.qp, LLh.ZQY, (object)GetNumericFunctions());
			AddEntry(LLY.AV, LLh.ZQY, (object)GetStringFunctions());
			AddEntry(LLY.CT, LLh.ZQY, (object)GetSystemFunctions());
			// Both this key and the next get the same constant mask, 0x1FF (511), with all nine
			// interval bits set.
			AddEntry(LLY.os, LLh.ZQY, (object)GetAllIntervals());
			AddEntry(LLY.tE, LLh.ZQY, (object)GetAllIntervals());
			AddEntry(LLY.zp, LLh.ZQY, (object)GetTimeDateFunctions());
			AddEntry(LLY.GA, LLh.ZQY, (object)0);
			AddEntry(LLY.zP, LLh.XYH, (object)1);
			AddEntry(LLY.FJ, LLh.XYH, (object)1);
			AddEntry(LLY.cp, LLh.ZQY, (object)1);
			AddEntry(LLY.mP, LLh.ZQY, (object)0);
			AddEntry(LLY.XK, LLh.ZQY, (object)1);
			AddEntry(LLY.ip, LLh.ZQY, (object)0);
			AddEntry(LLY.w, LLh.ZQY, GetSql92DatetimeFunctions());
			AddEntry(LLY.E, LLh.ZQY, (object)0);
			AddEntry(LLY.jc, LLh.ZQY, (object)0);
			AddEntry(LLY.Ow, LLh.ZQY, (object)0);
			AddEntry(LLY.MD, LLh.ZQY, GetSql92NumericValueFunctions());
			AddEntry(LLY.th, LLh.ZQY, GetSql92Predicates());
			AddEntry(LLY.Xa, LLh.ZQY, (object)858);
			AddEntry(LLY.ff, LLh.ZQY, (object)0);
			AddEntry(LLY.En, LLh.ZQY, (object)0);
			AddEntry(LLY.Pi, LLh.ZQY, GetSql92StringFunctions());
			AddEntry(LLY.aZ, LLh.ZQY, GetSql92ValueExpressions());
			AddEntry(LLY.xz, LLh.ZQY, (object)0);
		}

		/// <summary>
		/// Does a linear search, comparing each entry's A() with the key's integer value. It
		/// returns the first match, so if a key were added twice the earlier entry would win. It
		/// returns null when the key is absent.
		/// </summary>
		public LLt v(LLY key)
		{
			if (entries != null)
			{
				for (int i = 0; i < entries.Count; i++)
				{
					LLt entry = entries[i];
					if (entry.A() == (int)key)
					{
						return entry;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// The key is stored as its integer value, which is the form v compares against.
		/// </summary>
		private void AddEntry(LLY key, LLh type, object value)
		{
			if (entries == null)
			{
				entries = new List<LLt>();
			}
			entries.Add(new LLt((int)key, type, value));
		}

		/// <summary>
		/// Builds a mask from the aggregate options. With "aggs" the six names give bits 0x01
		/// through 0x20, so 0x3F. "aggsfull" is checked separately and ORs in all of those plus
		/// 0x40, so it gives 0x7F whether or not "aggs" is set. With neither option the empty array
		/// leaves 0.
		/// </summary>
		internal static int X(FRa options)
		{
			string[] array = new string[0];
			if (options.Va("aggs"))
			{
				array = new string[6] { "AVG", "COUNT", "MAX", "MIN", "SUM", "DISTINCT" };
			}
			int num = 0;
			if (ContainsName(array, "AVG"))
			{
				num |= 1;
			}
			if (ContainsName(array, "COUNT"))
			{
				num |= 2;
			}
			if (ContainsName(array, "MAX"))
			{
				num |= 4;
			}
			if (ContainsName(array, "MIN"))
			{
				num |= 8;
			}
			if (ContainsName(array, "SUM"))
			{
				num |= 0x10;
			}
			if (ContainsName(array, "DISTINCT"))
			{
				num |= 0x20;
			}
			if (options.Va("aggsfull"))
			{
				num |= 1;
				num |= 2;
				num |= 4;
				num |= 8;
				num |= 0x10;
				num |= 0x20;
				num |= 0x40;
			}
			return num;
		}

		/// <summary>
		/// Builds a mask from the group-by options. The list is filled only when "groupby" is set.
		/// NO_RELATION and EQUALS_SELECT exclude each other, and COLLATE may be added alongside
		/// either. For example, groupby with groupbycollate gives EQUALS_SELECT and COLLATE, so 1|4
		/// = 5. Adding groupbynorelation gives NO_RELATION and COLLATE, so 3|4 = 7.
		/// </summary>
		internal static int p(FRa options)
		{
			ArrayList arrayList = new ArrayList();
			if (options.Va("groupby"))
			{
				if (options.Va("groupbynorelation"))
				{
					arrayList.Add("NO_RELATION");
				}
				else
				{
					arrayList.Add("EQUALS_SELECT");
				}
				if (options.Va("groupbycollate"))
				{
					arrayList.Add("COLLATE");
				}
			}
			string[] array = (string[])arrayList.ToArray(typeof(string));
			int num = 0;
			if (ContainsName(array, "COLLATE"))
			{
				num |= 4;
			}
			if (ContainsName(array, "CONTAINS_SELECT"))
			{
				num |= 2;
			}
			if (ContainsName(array, "EQUALS_SELECT"))
			{
				num |= 1;
			}
			if (ContainsName(array, "NO_RELATION"))
			{
				// This ORs in 3, so it sets both the 1 and 2 bits rather than a bit of its own.
				num |= 3;
			}
			return num;
		}

		/// <summary>
		/// "joins" is tested first. When both options are set, the shorter list wins because of the
		/// else-if. With "joins" the mask is 1|2|4|0x20 = 0x27. With only "joinsfull" it also gets
		/// 0x10 and 0x40, giving 0x77.
		/// </summary>
		internal static int g(FRa options)
		{
			string[] array = new string[0];
			if (options.Va("joins"))
			{
				array = new string[4] { "LEFT", "RIGHT", "FULL", "INNER" };
			}
			else if (options.Va("joinsfull"))
			{
				array = new string[6] { "LEFT", "RIGHT", "FULL", "INNER", "NOT_ORDERED", "ALL_COMPARISON_OPS" };
			}
			int num = 0;
			if (ContainsName(array, "LEFT"))
			{
				num |= 1;
			}
			if (ContainsName(array, "RIGHT"))
			{
				num |= 2;
			}
			if (ContainsName(array, "FULL"))
			{
				num |= 4;
			}
			if (ContainsName(array, "INNER"))
			{
				num |= 0x20;
			}
			if (ContainsName(array, "NESTED"))
			{
				num |= 8;
			}
			if (ContainsName(array, "NOT_ORDERED"))
			{
				num |= 0x10;
			}
			if (ContainsName(array, "ALL_COMPARISON_OPS"))
			{
				num |= 0x40;
			}
			return num;
		}

		/// <summary>
		/// "subqueries" takes precedence over "subqueriesfull" through the else-if. The short list
		/// gives 1|2|4 = 7. The full list adds 0x10 and 8, giving 0x1F.
		/// </summary>
		internal static int E(FRa options)
		{
			string[] array = new string[0];
			if (options.Va("subqueries"))
			{
				array = new string[3] { "COMPARISON", "EXISTS", "IN" };
			}
			else if (options.Va("subqueriesfull"))
			{
				array = new string[5] { "COMPARISON", "EXISTS", "IN", "CORRELATED_SUBQUERIES", "QUANTIFIED" };
			}
			int num = 0;
			if (ContainsName(array, "CORRELATED_SUBQUERIES"))
			{
				num |= 0x10;
			}
			if (ContainsName(array, "COMPARISON"))
			{
				num |= 1;
			}
			if (ContainsName(array, "EXISTS"))
			{
				num |= 2;
			}
			if (ContainsName(array, "IN"))
			{
				num |= 4;
			}
			if (ContainsName(array, "QUANTIFIED"))
			{
				num |= 8;
			}
			return num;
		}

		/// <summary>
		/// The "unionall" test sits inside the "union" branch, so "unionall" alone still yields 0.
		/// </summary>
		private static int GetUnionSupport()
		{
			int num = 0;
			if (FUj.v("union"))
			{
				num |= 1;
				if (FUj.v("unionall"))
				{
					num |= 2;
				}
			}
			else
			{
				num = 0;
			}
			return num;
		}

		/// <summary>
		/// A non-empty configured string replaces the fallback list entirely rather than adding to
		/// it. For the 14-name fallback, OR-ing CONCAT 1, LEFT 4, LTRIM 8, LOCATE 0x20, LCASE 0x40,
		/// REPLACE 0x100, RIGHT 0x200, RTRIM 0x400, SUBSTRING 0x800, UCASE 0x1000, ASCII 0x2000,
		/// CHAR 0x4000, SOUNDEX 0x20000 and SPACE 0x40000 gives 0x67F6D. Names the code does not
		/// test are ignored.
		/// </summary>
		private static int GetStringFunctions()
		{
			string[] array;
			string text = LSI.R.q((SFC)130);
			if (!string.IsNullOrEmpty(text))
			{
				array = FtU.Er(text, ",");
			}
			else
			{
				array = new string[14]
				{
					"CONCAT", "LEFT", "LTRIM", "LOCATE", "LCASE", "REPLACE", "RIGHT", "RTRIM", "SUBSTRING", "UCASE",
					"ASCII", "CHAR", "SOUNDEX", "SPACE"
				};
			}
			int num = 0;
			if (ContainsName(array, "CONCAT"))
			{
				num |= 1;
			}
			if (ContainsName(array, "INSERT"))
			{
				num |= 2;
			}
			if (ContainsName(array, "LEFT"))
			{
				num |= 4;
			}
			if (ContainsName(array, "LTRIM"))
			{
				num |= 8;
			}
			if (ContainsName(array, "LENGTH"))
			{
				num |= 0x10;
			}
			if (ContainsName(array, "LOCATE"))
			{
				num |= 0x20;
			}
			if (ContainsName(array, "LCASE"))
			{
				num |= 0x40;
			}
			if (ContainsName(array, "REPEAT"))
			{
				num |= 0x80;
			}
			if (ContainsName(array, "REPLACE"))
			{
				num |= 0x100;
			}
			if (ContainsName(array, "RIGHT"))
			{
				num |= 0x200;
			}
			if (ContainsName(array, "RTRIM"))
			{
				num |= 0x400;
			}
			if (ContainsName(array, "SUBSTRING"))
			{
				num |= 0x800;
			}
			if (ContainsName(array, "UCASE"))
			{
				num |= 0x1000;
			}
			if (ContainsName(array, "ASCII"))
			{
				num |= 0x2000;
			}
			if (ContainsName(array, "CHAR"))
			{
				num |= 0x4000;
			}
			if (ContainsName(array, "DIFFERENCE"))
			{
				num |= 0x8000;
			}
			if (ContainsName(array, "LOCATE_2"))
			{
				num |= 0x10000;
			}
			if (ContainsName(array, "SOUNDEX"))
			{
				num |= 0x20000;
			}
			if (ContainsName(array, "SPACE"))
			{
				num |= 0x40000;
			}
			if (ContainsName(array, "BIT_LENGTH"))
			{
				num |= 0x80000;
			}
			if (ContainsName(array, "CHAR_LENGTH"))
			{
				num |= 0x100000;
			}
			if (ContainsName(array, "CHARACTER_LENGTH"))
			{
				num |= 0x200000;
			}
			if (ContainsName(array, "OCTET_LENGTH"))
			{
				num |= 0x400000;
			}
			if (ContainsName(array, "POSITION"))
			{
				num |= 0x800000;
			}
			return num;
		}

		/// <summary>
		/// The fallback is empty, so without a configured string the mask is 0. Only USERNAME,
		/// DATABASE and IFNULL can set bits, as 1, 2 and 4.
		/// </summary>
		private static int GetSystemFunctions()
		{
			string[] array;
			string text = LSI.R.q((SFC)150);
			if (!string.IsNullOrEmpty(text))
			{
				array = FtU.Er(text, ",");
			}
			else
			{
				array = new string[0];
			}
			int num = 0;
			if (ContainsName(array, "USERNAME"))
			{
				num |= 1;
			}
			if (ContainsName(array, "DATABASE"))
			{
				num |= 2;
			}
			if (ContainsName(array, "IFNULL"))
			{
				num |= 4;
			}
			return num;
		}

		/// <summary>
		/// The 23 fallback names fill bits 0x1 through 0x400000 in order, so the fallback mask is
		/// 0x7FFFFF. TRUNCATE, bit 0x800000, can only come from a configured string.
		/// </summary>
		private static int GetNumericFunctions()
		{
			string[] array;
			string text = LSI.R.q((SFC)72);
			if (!string.IsNullOrEmpty(text))
			{
				array = FtU.Er(text, ",");
			}
			else
			{
				array = new string[23]
				{
					"ABS", "ACOS", "ASIN", "ATAN", "ATAN2", "CEILING", "COS", "COT", "EXP", "FLOOR",
					"LOG", "MOD", "SIGN", "SIN", "SQRT", "TAN", "PI", "RAND", "DEGREES", "LOG10",
					"POWER", "RADIANS", "ROUND"
				};
			}
			int num = 0;
			if (ContainsName(array, "ABS"))
			{
				num |= 1;
			}
			if (ContainsName(array, "ACOS"))
			{
				num |= 2;
			}
			if (ContainsName(array, "ASIN"))
			{
				num |= 4;
			}
			if (ContainsName(array, "ATAN"))
			{
				num |= 8;
			}
			if (ContainsName(array, "ATAN2"))
			{
				num |= 0x10;
			}
			if (ContainsName(array, "CEILING"))
			{
				num |= 0x20;
			}
			if (ContainsName(array, "COS"))
			{
				num |= 0x40;
			}
			if (ContainsName(array, "COT"))
			{
				num |= 0x80;
			}
			if (ContainsName(array, "EXP"))
			{
				num |= 0x100;
			}
			if (ContainsName(array, "FLOOR"))
			{
				num |= 0x200;
			}
			if (ContainsName(array, "LOG"))
			{
				num |= 0x400;
			}
			if (ContainsName(array, "MOD"))
			{
				num |= 0x800;
			}
			if (ContainsName(array, "SIGN"))
			{
				num |= 0x1000;
			}
			if (ContainsName(array, "SIN"))
			{
				num |= 0x2000;
			}
			if (ContainsName(array, "SQRT"))
			{
				num |= 0x4000;
			}
			if (ContainsName(array, "TAN"))
			{
				num |= 0x8000;
			}
			if (ContainsName(array, "PI"))
			{
				num |= 0x10000;
			}
			if (ContainsName(array, "RAND"))
			{
				num |= 0x20000;
			}
			if (ContainsName(array, "DEGREES"))
			{
				num |= 0x40000;
			}
			if (ContainsName(array, "LOG10"))
			{
				num |= 0x80000;
			}
			if (ContainsName(array, "POWER"))
			{
				num |= 0x100000;
			}
			if (ContainsName(array, "RADIANS"))
			{
				num |= 0x200000;
			}
			if (ContainsName(array, "ROUND"))
			{
				num |= 0x400000;
			}
			if (ContainsName(array, "TRUNCATE"))
			{
				num |= 0x800000;
			}
			return num;
		}

		/// <summary>
		/// The 12 fallback names give 4|8|0x10|0x20|0x40|0x80|0x100 = 0x1FC, plus
		/// 0x400|0x800|0x1000|0x2000|0x4000. The total is 0x7DFC. NOW, CURDATE, CURTIME and the
		/// remaining names need a configured string.
		/// </summary>
		private static int GetTimeDateFunctions()
		{
			int num = 0;
			string[] array;
			string text = LSI.R.q((SFC)152);
			if (!string.IsNullOrEmpty(text))
			{
				array = FtU.Er(text, ",");
			}
			else
			{
				string[] array2 = new string[12]
				{
					"DAYOFMONTH", "DAYOFWEEK", "DAYOFYEAR", "MONTH", "QUARTER", "WEEK", "YEAR", "HOUR", "MINUTE", "SECOND",
					"TIMESTAMPADD", "TIMESTAMPDIFF"
				};
				array = array2;
			}
			if (ContainsName(array, "NOW"))
			{
				num |= 1;
			}
			if (ContainsName(array, "CURDATE"))
			{
				num |= 2;
			}
			if (ContainsName(array, "DAYOFMONTH"))
			{
				num |= 4;
			}
			if (ContainsName(array, "DAYOFWEEK"))
			{
				num |= 8;
			}
			if (ContainsName(array, "DAYOFYEAR"))
			{
				num |= 0x10;
			}
			if (ContainsName(array, "MONTH"))
			{
				num |= 0x20;
			}
			if (ContainsName(array, "QUARTER"))
			{
				num |= 0x40;
			}
			if (ContainsName(array, "WEEK"))
			{
				num |= 0x80;
			}
			if (ContainsName(array, "YEAR"))
			{
				num |= 0x100;
			}
			if (ContainsName(array, "CURTIME"))
			{
				num |= 0x200;
			}
			if (ContainsName(array, "HOUR"))
			{
				num |= 0x400;
			}
			if (ContainsName(array, "MINUTE"))
			{
				num |= 0x800;
			}
			if (ContainsName(array, "SECOND"))
			{
				num |= 0x1000;
			}
			if (ContainsName(array, "TIMESTAMPADD"))
			{
				num |= 0x2000;
			}
			if (ContainsName(array, "TIMESTAMPDIFF"))
			{
				num |= 0x4000;
			}
			if (ContainsName(array, "DAYNAME"))
			{
				num |= 0x8000;
			}
			if (ContainsName(array, "MONTHNAME"))
			{
				num |= 0x10000;
			}
			if (ContainsName(array, "CURRENT_DATE"))
			{
				num |= 0x20000;
			}
			if (ContainsName(array, "CURRENT_TIME"))
			{
				num |= 0x40000;
			}
			if (ContainsName(array, "CURRENT_TIMESTAMP"))
			{
				num |= 0x80000;
			}
			if (ContainsName(array, "EXTRACT"))
			{
				num |= 0x100000;
			}
			return num;
		}

		/// <summary>
		/// Unlike the other helpers, this matches through a dictionary keyed on the trimmed,
		/// upper-cased text, so spacing and letter case in FUU.t()'s entries do not matter and
		/// duplicates collapse. A null or empty array gives 0. For example, " in " and "like" give
		/// 0x400|0x200 = 0x600.
		/// </summary>
		private static int GetSql92Predicates()
		{
			int num = 0;
			string[] array = FUU.t();
			Dictionary<string, bool> dictionary = new Dictionary<string, bool>();
			if (array != null && array.Length > 0)
			{
				string[] array2 = array;
				foreach (string text in array2)
				{
					string key = text.Trim().ToUpper();
					if (!dictionary.ContainsKey(key))
					{
						dictionary.Add(key, true);
					}
				}
			}
			// Any one of the four ordering operators is enough to set the shared 0x800 bit, and
			// the next test works the same way for the equality operators.
			if (dictionary.ContainsKey(">") || dictionary.ContainsKey("<") || dictionary.ContainsKey(">=") || dictionary.ContainsKey("<="))
			{
				num |= 0x800;
			}
			if (dictionary.ContainsKey("<>") || dictionary.ContainsKey("!=") || dictionary.ContainsKey("="))
			{
				num |= 0x1000;
			}
			if (dictionary.ContainsKey("EXISTS") || dictionary.ContainsKey("NOT EXISTS"))
			{
				num |= 1;
			}
			if (dictionary.ContainsKey("IN") || dictionary.ContainsKey("NOT IN"))
			{
				num |= 0x400;
			}
			if (dictionary.ContainsKey("IS NOT NULL"))
			{
				num |= 2;
			}
			if (dictionary.ContainsKey("IS NULL"))
			{
				num |= 4;
			}
			if (dictionary.ContainsKey("LIKE") || dictionary.ContainsKey("NOT LIKE"))
			{
				num |= 0x200;
			}
			if (dictionary.ContainsKey("ANY") || dictionary.ContainsKey("ALL"))
			{
				num |= 0x2000;
			}
			return num;
		}

		/// <summary>
		/// The list is fixed, so this always returns 1|2 = 3. The COALESCE and NULLIF tests cannot
		/// match it.
		/// </summary>
		private static int GetSql92ValueExpressions()
		{
			int num = 0;
			string[] array = new string[2] { "CASE", "CAST" };
			if (ContainsName(array, "CASE"))
			{
				num |= 1;
			}
			if (ContainsName(array, "CAST"))
			{
				num |= 2;
			}
			if (ContainsName(array, "COALESCE"))
			{
				num |= 4;
			}
			if (ContainsName(array, "NULLIF"))
			{
				num |= 8;
			}
			return num;
		}

		/// <summary>
		/// The fixed list gives LOWER 2 | UPPER 4 = 6. TRIM and TRIM_BOTH both map to 0x20.
		/// </summary>
		private static int GetSql92StringFunctions()
		{
			int num = 0;
			string[] array = new string[2] { "LOWER", "UPPER" };
			if (ContainsName(array, "CONVERT"))
			{
				num |= 1;
			}
			if (ContainsName(array, "LOWER"))
			{
				num |= 2;
			}
			if (ContainsName(array, "UPPER"))
			{
				num |= 4;
			}
			if (ContainsName(array, "SUBSTRING"))
			{
				num |= 8;
			}
			if (ContainsName(array, "TRANSLATE"))
			{
				num |= 0x10;
			}
			if (ContainsName(array, "TRIM"))
			{
				num |= 0x20;
			}
			if (ContainsName(array, "TRIM_BOTH"))
			{
				num |= 0x20;
			}
			if (ContainsName(array, "TRIM_LEADING"))
			{
				num |= 0x40;
			}
			if (ContainsName(array, "TRIM_TRAILING"))
			{
				num |= 0x80;
			}
			return num;
		}

		/// <summary>
		/// The fixed list gives CURRENT_DATE 1 | CURRENT_TIMESTAMP 4 = 5.
		/// </summary>
		private static int GetSql92DatetimeFunctions()
		{
			int num = 0;
			string[] array = new string[2] { "CURRENT_DATE", "CURRENT_TIMESTAMP" };
			if (ContainsName(array, "CURRENT_DATE"))
			{
				num |= 1;
			}
			if (ContainsName(array, "CURRENT_TIME"))
			{
				num |= 2;
			}
			if (ContainsName(array, "CURRENT_TIMESTAMP"))
			{
				num |= 4;
			}
			return num;
		}

		/// <summary>
		/// The fixed list gives CHAR_LENGTH 2 | OCTET_LENGTH 0x10 = 0x12.
		/// </summary>
		private static int GetSql92NumericValueFunctions()
		{
			int num = 0;
			string[] array = new string[2] { "CHAR_LENGTH", "OCTET_LENGTH" };
			if (ContainsName(array, "BIT_LENGTH"))
			{
				num |= 1;
			}
			if (ContainsName(array, "CHAR_LENGTH"))
			{
				num |= 2;
			}
			if (ContainsName(array, "CHARACTER_LENGTH"))
			{
				num |= 4;
			}
			if (ContainsName(array, "EXTRACT"))
			{
				num |= 8;
			}
			if (ContainsName(array, "OCTET_LENGTH"))
			{
				num |= 0x10;
			}
			if (ContainsName(array, "POSITION"))
			{
				num |= 0x20;
			}
			return num;
		}

		/// <summary>
		/// Sets all nine bits from 0x1 to 0x100, giving 0x1FF (511).
		/// </summary>
		private static int GetAllIntervals()
		{
			int num = 0;
			num |= 1;
			num |= 2;
			num |= 4;
			num |= 8;
			num |= 0x10;
			num |= 0x20;
			num |= 0x40;
			num |= 0x80;
			return num | 0x100;
		}

		/// <summary>
		/// Returns "Y" if either "limit" or "top" is set, and "N" otherwise. This is the same Y/N
		/// string form the GT entries use.
		/// </summary>
		internal static string d(FRa options)
		{
			bool flag = options.Va("limit") || options.Va("top");
			return flag ? "Y" : "N";
		}

		/// <summary>
		/// Stops at the first name for which FtU.Pg holds. An empty array gives false, which is how
		/// an unset option or an empty fallback leaves a mask at 0.
		/// </summary>
		private static bool ContainsName(string[] names, string name)
		{
			string[] array = names;
			foreach (string a in array)
			{
				if (FtU.Pg(a, name))
				{
					return true;
				}
			}
			return false;
		}
	}
}
