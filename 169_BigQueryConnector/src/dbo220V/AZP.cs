/*
 * Writes queries as text in a bracket-quoted dialect: identifiers go in square brackets, tables as
 * [project:dataset.table], and string literals use backslash escapes. It overrides the base
 * writer's hooks for table references, aliases, literals and function calls. CAST types are mapped
 * to INT64 or FLOAT64, CONCAT arguments are cast to strings, LOCATE is rejected, and EXPR calls go
 * to the aZR formatter built in the constructor. After l(true), Pi clears three base members once
 * the base pass is done.
 */
using System;

namespace dbo220V
{
	internal class aZp : wvn
	{
		/// <summary>
		/// Set through l; when true, Pi resets cdv, R and cdw after the base writes the query.
		/// </summary>
		private bool resetClauses;

		private aZR expressionFormatter;

		public aZp(wtx parent) : base(parent)
		{
			wtg settings = wtg.cbh;
			// Sets the identifier pattern so that a name n is written as [n].
			settings.lB("[{0}]");
			settings.N(true);
			this.hi(settings);
			expressionFormatter = new aZR(this, new ann());
		}

		public override wtx Pd(be source)
		{
			wtx result = this.Pd("");
			return result;
		}

		public override wtx Pd(string name)
		{
			wtx result = wtx.D("Sqlite");
			// Each call returns a new writer that shares this writer's x but not its resetClauses
			// setting.
			aZp writer = new aZp(this.x);
			result.U(writer);
			return result;
		}

		public void l(bool value)
		{
			this.resetClauses = value;
		}

		public override void Pi(wji query)
		{
			base.Pi(query);
			if (!this.resetClauses)
			{
				return;
			}
			this.cdv.S(0);
			this.R.S(0);
			this.cdw.S(0);
		}

		protected internal override string Ps(wjq table)
		{
			string str = base.Ps(table);
			string result;
			// Subqueries and tables for which ll(), lf() or lg() holds keep the base text; the
			// others get y() as a bracketed alias, so a table aliased o ends in " AS [o]".
			if (table.ll() || table.lf())
			{
				result = str;
			}
			else if (table.lg())
			{
				result = str;
			}
			else
			{
				result = string.Concat(str, " AS [", table.y(), "]");
			}
			return result;
		}

		public override string hF(wjq table)
		{
			kop builder = new kop();
			builder.nC("[");
			// An empty part is left out together with its separator: l "p", f "d" and U "t" give
			// [p:d.t], and an empty l gives [d.t].
			if (!Uv.QK(table.l()))
			{
				builder.nC(table.l());
				builder.nC(":");
			}
			if (!Uv.QK(table.f()))
			{
				builder.nC(table.f());
				builder.nC(".");
			}
			builder.nC(table.U());
			builder.nC("]");
			string str = builder.ToString();
			return str;
		}

		public override string hL(wvF literal)
		{
			string str;
			if (literal.c() && !O.D())
			{
				str = base.hL(literal);
			}
			else
			{
				wvl value = literal.dV();
				if (value.k() == wvU.String)
				{
					string text = value.N("");
					kop builder = new kop("'");
					for (int i = 0; i < text.Length; i++)
					{
						char chr = text[i];
						// Backslashes and single quotes get a leading backslash, so it's becomes
						// 'it\'s' and a\b becomes 'a\\b'.
						if ((chr == '\\' ? true : chr == '\''))
						{
							builder.nC('\\');
						}
						builder.nC(chr);
					}
					builder.nC("'");
					str = builder.ToString();
				}
				else
				{
					str = base.hL(literal);
				}
			}
			return str;
		}

		public override string PK(wRs function)
		{
			string str;
			string name = function.x();
			if (koq.r(name, "EXPR"))
			{
				str = this.expressionFormatter.M(function);
			}
			else if (koq.r(name, "CAST"))
			{
				kop builder = new kop();
				// The output takes the form (CAST(expr AS type)), including an extra outer pair of
				// parentheses.
				builder.nC("(").nC(name).nC("(");
				builder.nC(Gi(function.j().PP(0))).nC(" AS ");
				string typeName = function.j().PP(1).dV().N("");
				// int and bigint both become INT64 and real becomes FLOAT64; any other type name
				// is written unchanged.
				if (!Uv.CF("int", typeName))
				{
					if (!Uv.CF("bigint", typeName))
					{
						if (Uv.CF("real", typeName))
						{
							typeName = "FLOAT64";
						}
					}
					else
					{
						typeName = "INT64";
					}
				}
				else
				{
					typeName = "INT64";
				}
				builder.nC(typeName).nC("))");
				str = builder.ToString();
			}
			else if (koq.r(name, "LOCATE"))
			{
				throw new Exception("It doesn't support the 'LOCATE' function in Legacy SQL, please configure the driver to use the Standard SQL.");
			}
			else if (!koq.r(name, "CONCAT"))
			{
				str = base.PK(function);
			}
			else
			{
				kop builder = new kop();
				builder.nC(name).nC("(");
				wbw<wbl> arguments = function.j();
				kop argumentList = new kop();
				for (int j = 0; j < arguments.p(); j++)
				{
					// A separator is added once argumentList already holds text, so it goes before
					// every argument except the first.
					if (argumentList.v() > 0)
					{
						argumentList.nC(", ");
					}
					// Non-literal arguments are cast to STRING, non-string literals are quoted as
					// text, and string literals are written as they are; for example, CONCAT(a, 5,
					// 'x') becomes CONCAT(CAST(a AS STRING), '5', 'x').
					if (!(arguments.PP(j) is wvF))
					{
						argumentList.nC("CAST(").nC(base.Gi(arguments.PP(j))).nC(" AS STRING)");
					}
					else if (arguments.PP(j).dV().k() != wvU.String)
					{
						argumentList.nC("'").nC(arguments.PP(j).dV().N(null)).nC("'");
					}
					else
					{
						argumentList.nC(base.Gi(arguments.PP(j)));
					}
				}
				builder.nC(argumentList.ToString()).nC(")");
				str = builder.ToString();
			}
			return str;
		}
	}
}
