/*
 * Splits SQL text into statements. A lexer walks the input, and each statement's leading keyword
 * picks a rule object built on the same lexer. l collects every non-null statement and fails when
 * there are none; f parses only the first; D wraps raw text with no rule. p spreads a dotted name
 * over up to three fields.
 */
using System;

namespace rno150J
{
	internal class pXA
	{
		private string keyword;
		private string text;
		private YY rule;

		private pXA(string keyword, string text, YY rule)
		{
			this.keyword = keyword;
			this.text = text;
			this.rule = rule;
		}

		public string l()
		{
			return text;
		}

		public YY f()
		{
			return rule;
		}

		internal pXF D()
		{
			return (rule is pXF) ? ((pXF)rule) : null;
		}

		public static pXA[] l(string sql)
		{
			XFU<pXA> arrayList = new XFU<pXA>();
			MZ lexer = new MZ(sql);
			while (!lexer.Bj())
			{
				pXA statement = ParseStatement(lexer);
				if (statement != null)
				{
					arrayList.Add(statement);
				}
			}
			// ParseStatement returns null for some statements and l skips them, so input made only
			// of those fails here.
			if (arrayList.X() == 0)
			{
				throw lexer.H(DY.E("Empty statement.", new object[0]));
			}
			return arrayList.b(typeof(pXA));
		}

		public static pXA f(string sql)
		{
			MZ lexer = new MZ(sql);
			pXA statement = ParseStatement(lexer);
			if (statement == null)
			{
				throw lexer.H("Empty statement.");
			}
			return statement;
		}

		public static pXA D(string sql)
		{
			return new pXA(null, sql, null);
		}

		/// <summary>
		/// Uses only the last three entries from XUG.Cr: the last to v, the second last to O, the
		/// third last to j. Every entry but the last is unquoted, earlier entries are dropped, and
		/// an empty array leaves all three unset.
		/// </summary>
		public static pXl p(string name)
		{
			string[] array = XUG.Cr(name, ".");
			pXl resourceName = new pXl();
			if (array.Length >= 3)
			{
				resourceName.j = Unquote(array[array.Length - 3]);
				resourceName.O = Unquote(array[array.Length - 2]);
				resourceName.v = array[array.Length - 1];
			}
			else
			{
				if (array.Length >= 2)
				{
					resourceName.j = null;
					resourceName.O = Unquote(array[array.Length - 2]);
					resourceName.v = array[array.Length - 1];
				}
				else
				{
					if (array.Length >= 1)
					{
						resourceName.j = null;
						resourceName.O = null;
						resourceName.v = array[array.Length - 1];
					}
				}
			}
			return resourceName;
		}

		/// <summary>
		/// Trims, then checks the pairs in order; for the first pair whose opening char starts the
		/// value and whose closing char ends it, the range 1..Length-1 goes to XFY.E. Only one
		/// layer is handled.
		/// </summary>
		private static string Unquote(string value)
		{
			value = value.Trim();
			var array = new char[] { '[', ']', '"', '"', '\'', '\'', '`', '`' };
			for (int i = 0; i < array.Length; i += 2)
			{
				char opening = array[i];
				char closing = array[i + 1];
				if (value.StartsWith(opening + "") && value.EndsWith(closing + ""))
				{
					value = XFY.E(value, 1, value.Length - 1);
					break;
				}
			}
			return value;
		}

		/// <summary>
		/// A keyword outside SELECT, SET, DECLARE, UPDATE, INSERT, DELETE and EXEC still yields a
		/// statement, with an empty keyword and a null rule.
		/// </summary>
		private static pXA ParseStatement(MZ lexer)
		{
			YY ruleClass = null;
			string text = "";
			lexer.c();
			pXU.H(lexer);
			MS token = pXU.b(lexer);
			// When token.H() is true this returns null, which l skips and f reports as an empty
			// statement.
			if (token.H())
			{
				return null;
			}
			if (token.Equals("SELECT"))
			{
				ruleClass = new pXF(lexer);
				text = "SELECT";
			}
			else
			{
				if (token.Equals("SET"))
				{
					ruleClass = new pXT(lexer);
					text = "SET";
				}
				else
				{
					if (token.Equals("DECLARE"))
					{
						ruleClass = new pXb(lexer);
						text = "DECLARE";
					}
					else
					{
						if (token.Equals("UPDATE"))
						{
							ruleClass = new SX(lexer);
							text = "UPDATE";
						}
						else
						{
							if (token.Equals("INSERT"))
							{
								ruleClass = new MU(lexer);
								text = "INSERT";
							}
							else
							{
								if (token.Equals("DELETE"))
								{
									ruleClass = new MC(lexer);
									text = "DELETE";
								}
								else
								{
									if (token.Equals("EXEC"))
									{
										ruleClass = new MF(lexer);
										text = "EXEC";
									}
								}
							}
						}
					}
				}
			}
			// The matched keyword goes to keyword, and lexer.w()'s result goes to text, which l()
			// returns.
			return new pXA(text, lexer.w(), ruleClass);
		}

		public MF p()
		{
			return (rule as MF);
		}
	}
}
