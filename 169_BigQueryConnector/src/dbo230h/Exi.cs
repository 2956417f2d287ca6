/*
 * Writes parsed queries as SQL text in the bracketed identifier style of BigQuery legacy SQL.
 * Tables appear as [catalog:schema.name], derived tables get bracketed aliases, and string
 * literals are escaped with backslashes. EXPR, CAST and CONCAT are rewritten, and LOCATE is
 * refused. tn wraps a fresh Exi built from this.t in an Sfi made by Sfi.k("Sqlite"). When
 * clearClauses is set through O, tt resets three writer members after the base write.
 */
using System;
using System.Management;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Transactions;
using System.Security;
using System.Security.Cryptography;
using System.Web;
using System.Runtime.CompilerServices;

namespace dbo230h
{
	internal class Exi : Sjm
	{
		private bool clearClauses;
		
		private ExG expressionWriter;
		
		public Exi(Sfi dialect) : base(dialect)
		{
			SfP format = SfP.r;
			format.Y("[{0}]");
			format.G(true);
			this.fl(format);
			this.expressionWriter = new ExG(this, new EEj());
		}
		
		public override Sfi tn(YZ options)
		{
			Sfi result = this.tn("");
			return result;
		}
		
		public override Sfi tn(string name)
		{
			Sfi result = Sfi.k("Sqlite");
			Exi writer = new Exi(this.t);
			result.G((Sjm)writer);
			return result;
		}
		
		public void O(bool value)
		{
			this.clearClauses = value;
		}
		
		public override void tt(SOa query)
		{
			base.tt(query);
			bool flag = !this.clearClauses;
			if (!flag)
			{
				L.Y(0);
				this.S.Y(0);
				this.i.Y(0);
			}
		}
		
		protected internal override string tu(SOi table)
		{
			string text = base.tu(table);
			// Only subqueries and items where xY() holds get the AS [T()] suffix, and only when
			// xB() holds.
			bool flag = !table.nE() && !table.xY();
			string result;
			if (!flag)
			{
				result = text;
			}
			else
			{
				flag = table.xB();
				if (!flag)
				{
					result = text;
				}
				else
				{
					result = text + " AS [" + table.T() + "]";
				}
			}
			return result;
		}
		
		public override string xg(SOi table)
		{
			// Empty parts are skipped: catalog p, schema d and table t give [p:d.t], while schema
			// d and table t alone give [d.t].
			KKl builder = new KKl();
			builder.at("[");
			bool flag = aa.SZ(table.Y());
			if (!flag)
			{
				builder.at(table.Y());
				builder.at(":");
			}
			flag = aa.SZ(table.U());
			if (!flag)
			{
				builder.at(table.U());
				builder.at(".");
			}
			builder.at(table.Q());
			builder.at("]");
			string result = builder.ToString();
			return result;
		}
		
		public override string tZ(Sjx literal)
		{
			// Escaping applies only when literal.U() holds and cbp.B() does not; other cases use
			// the base writer.
			bool flag = !literal.U() || cbp.B();
			string result;
			if (!flag)
			{
				result = base.tZ(literal);
			}
			else
			{
				SjE value = literal.uw();
				flag = (value.k() != SjW.String);
				if (!flag)
				{
					string text = value.m("");
					KKl builder = new KKl("'");
					// Each backslash and single quote gets a backslash before it, so it's becomes
					// 'it\'s'.
					for (int i = 0; i < text.Length; i++)
					{
						char character = text[i];
						flag = (character != '\\' && character != '\'');
						if (!flag)
						{
							builder.at('\\');
						}
						builder.at(character);
					}
					builder.at("'");
					result = builder.ToString();
				}
				else
				{
					result = base.tZ(literal);
				}
			}
			return result;
		}
		
		public override string tM(SiZ function)
		{
			string text = function.A();
			bool flag = !KKa.O(text, "EXPR");
			string result;
			if (!flag)
			{
				result = this.expressionWriter.E(function);
			}
			else
			{
				flag = !KKa.O(text, "CAST");
				if (!flag)
				{
					KKl builder = new KKl();
					builder.at("(").at(text).at("(");
					builder.at(this.Oy(function.X().P(0))).at(" AS ");
					// The target type comes from the second argument's literal text. int and
					// bigint map to INT64 and real to FLOAT64, and any other name passes through,
					// so CAST(x AS real) becomes (CAST(x AS FLOAT64)).
					string typeName = function.X().P(1).uw().m("");
					flag = !aa.PV("int", typeName);
					if (!flag)
					{
						typeName = "INT64";
					}
					else
					{
						flag = !aa.PV("bigint", typeName);
						if (!flag)
						{
							typeName = "INT64";
						}
						else
						{
							flag = !aa.PV("real", typeName);
							if (!flag)
							{
								typeName = "FLOAT64";
							}
						}
					}
					builder.at(typeName).at("))");
					result = builder.ToString();
				}
				else
				{
					flag = !KKa.O(text, "LOCATE");
					if (!flag)
					{
						throw new System.Exception("It doesn't support the 'LOCATE' function in Legacy SQL, please configure the driver to use the Standard SQL.");
					}
					flag = !KKa.O(text, "CONCAT");
					if (!flag)
					{
						KKl builder = new KKl();
						builder.at(text).at("(");
						SfR<SiS> arguments = function.X();
						KKl parts = new KKl();
						for (int i = 0; i < arguments.B(); i++)
						{
							// A comma separator goes before every part except the first.
							flag = (parts.W() <= 0);
							if (!flag)
							{
								parts.at(", ");
							}
							// Non-literal arguments become CAST(... AS STRING), non-string
							// literals are written as their text in single quotes, and string
							// literals go through the base writer. For example, CONCAT(a, 1) gives
							// CONCAT(CAST(a AS STRING), '1').
							flag = !(arguments.P(i) is Sjx);
							if (!flag)
							{
								flag = (arguments.P(i).uw().k() == SjW.String);
								if (!flag)
								{
									parts.at("'").at(arguments.P(i).uw().m(null)).at("'");
								}
								else
								{
									parts.at(base.Oy(arguments.P(i)));
								}
							}
							else
							{
								parts.at("CAST(").at(base.Oy(arguments.P(i))).at(" AS STRING)");
							}
						}
						builder.at(parts.ToString()).at(")");
						result = builder.ToString();
					}
					else
					{
						result = base.tM(function);
					}
				}
			}
			return result;
		}
	}
}
