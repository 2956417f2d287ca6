/*
 * SQL writer that renders query trees in bracket-quoted form: table names become
 * [project:dataset.table], string literals are escaped with backslashes, and EXPR, CAST, LOCATE
 * and CONCAT get special handling before SqlWriterBase takes over. The constructor installs the
 * options and a BigQueryFunctionTranslator that receives this writer, and EXPR calls are rendered
 * through that translator. The flag set by SetLegacySql changes only what ResetState does.
 * CreateSource and CreateSqliteSource hand out a Sqlite dialect whose writer is a fresh
 * BigQueryDialect2.
 */
using System;
using System.CodeDom.Compiler;
using System.Configuration.Provider;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.IO.Compression;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Json;
using System.Runtime.Versioning;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Web;
using System.Windows.Forms;
using System.Xml.Serialization;
using BigQueryConnector;
using ZU;
using mj;
using rp;
using rq;
using z;

namespace BigQueryConnector
{
	internal class BigQueryDialect2 : SqlWriterBase
	{
		private bool useLegacySql;

		private BigQueryFunctionTranslator functionTranslator;

		/// <summary>
		/// The "[{0}]" format matches the bracket form that QuoteIdentifier and GetSelectItemSql
		/// build by hand.
		/// </summary>
		public BigQueryDialect2(SqlDialect dialect) : base(dialect)
		{
			SqlBuilderOptions options = SqlBuilderOptions.B;
			options.m("[{0}]");
			options.h(true);
			this.nk(options);
			this.functionTranslator = new BigQueryFunctionTranslator(this, new BigQueryDialect());
		}

		/// <summary>
		/// The database argument is not used; every call yields a new dialect through
		/// CreateSqliteSource("").
		/// </summary>
		public override SqlDialect CreateSource(NullDatabase database)
		{
			SqlDialect result = this.CreateSqliteSource("");
			return result;
		}

		/// <summary>
		/// The name argument is ignored. The new writer is built from this writer's cgq and starts
		/// with useLegacySql false, so SetLegacySql must be called on it again if needed.
		/// </summary>
		public override SqlDialect CreateSqliteSource(string name)
		{
			SqlDialect dialect = SqlDialect.G("Sqlite");
			BigQueryDialect2 writer = new BigQueryDialect2(this.cgq);
			dialect.Q(writer);
			SqlDialect result = dialect;
			return result;
		}

		public void SetLegacySql(bool value)
		{
			this.useLegacySql = value;
		}

		/// <summary>
		/// The three m(0) calls run after base.ResetState, so they come after whatever the base
		/// reset does to l, Y and cgx.
		/// </summary>
		public override void ResetState(QueryNode node)
		{
			base.ResetState(node);
			bool flag = this.useLegacySql;
			if (flag)
			{
				this.l.m(0);
				this.Y.m(0);
				this.cgx.m(0);
			}
		}

		/// <summary>
		/// Appends " AS [alias]" only when neither J() nor GS() holds and GK() does; base text T
		/// with y() returning x gives T AS [x].
		/// </summary>
		protected internal override string GetSelectItemSql(DatasetReference table)
		{
			string text = base.GetSelectItemSql(table);
			bool flag = table.J() || table.GS();
			string result;
			if (flag)
			{
				result = text;
			}
			else
			{
				flag = !table.GK();
				if (flag)
				{
					result = text;
				}
				else
				{
					result = text + " AS [" + table.y() + "]";
				}
			}
			return result;
		}

		/// <summary>
		/// Empty parts are left out together with their separators: G "p", D "d" and v "t" give
		/// "[p:d.t]", an empty G gives "[d.t]", and both empty give "[t]".
		/// </summary>
		public override string QuoteIdentifier(DatasetReference table)
		{
			IndentBuilder builder = new IndentBuilder();
			builder.YH("[");
			bool flag = !StringUtils.bJ(table.G());
			if (flag)
			{
				builder.YH(table.G());
				builder.YH(":");
			}
			flag = !StringUtils.bJ(table.D());
			if (flag)
			{
				builder.YH(table.D());
				builder.YH(".");
			}
			builder.YH(table.v());
			builder.YH("]");
			string result = builder.ToString();
			return result;
		}

		/// <summary>
		/// Uses base quoting when literal.y() holds and cgs.h() does not, or when the literal kind
		/// is not String.
		/// </summary>
		public override string QuoteStringLiteral(Literal literal)
		{
			bool flag = literal.y() && !this.cgs.h();
			string result;
			if (flag)
			{
				result = base.QuoteStringLiteral(literal);
			}
			else
			{
				LiteralData data = literal.iY();
				flag = (data.D() != LiteralKind.String);
				if (flag)
				{
					result = base.QuoteStringLiteral(literal);
				}
				else
				{
					string text = data.v("");
					IndentBuilder builder = new IndentBuilder("'");
					// Each backslash and single quote gets a backslash in front, so O'Brien
					// becomes 'O\'Brien' and a\b becomes 'a\\b'.
					for (int i = 0; i < text.Length; i++)
					{
						char c = text[i];
						flag = (c == '\\' || c == '\'');
						if (flag)
						{
							builder.YH('\\');
						}
						builder.YH(c);
					}
					builder.YH("'");
					result = builder.ToString();
				}
			}
			return result;
		}

		/// <summary>
		/// Names are tested in a fixed order: EXPR, CAST, LOCATE, CONCAT, then base translation.
		/// </summary>
		public override string TranslateFunction(Bar function)
		{
			string text = function.p();
			bool flag = StringHelper.I(text, "EXPR");
			string result;
			if (flag)
			{
				result = this.functionTranslator.RenderExpr(function);
			}
			else
			{
				flag = StringHelper.I(text, "CAST");
				if (flag)
				{
					// The result has an extra pair of parentheses, for example "(CAST(<a> AS
					// INT64))". The type is the v("") text of the second argument: int and bigint
					// become INT64, real becomes FLOAT64, and any other type text is written
					// unchanged.
					IndentBuilder builder = new IndentBuilder();
					builder.YH("(").YH(text).YH("(");
					builder.YH(this.bY(function.h().D(0))).YH(" AS ");
					string text2 = function.h().D(1).iY().v("");
					flag = StringUtils.BY("int", text2);
					if (flag)
					{
						text2 = "INT64";
					}
					else
					{
						flag = StringUtils.BY("bigint", text2);
						if (flag)
						{
							text2 = "INT64";
						}
						else
						{
							flag = StringUtils.BY("real", text2);
							if (flag)
							{
								text2 = "FLOAT64";
							}
						}
					}
					builder.YH(text2).YH("))");
					result = builder.ToString();
				}
				else
				{
					flag = StringHelper.I(text, "LOCATE");
					if (flag)
					{
						// LOCATE is rejected with an exception instead of being translated.
						throw new Exception("It doesn't support the 'LOCATE' function in Legacy SQL, please configure the driver to use the Standard SQL.");
					}
					flag = StringHelper.I(text, "CONCAT");
					if (flag)
					{
						IndentBuilder builder = new IndentBuilder();
						builder.YH(text).YH("(");
						ExpressionList<ConditionOperand> arguments = function.h();
						IndentBuilder argumentText = new IndentBuilder();
						// Literals that are not of String kind are written as their v(null) text
						// between single quotes, string literals go through base.bY, and every
						// other argument is wrapped in CAST(... AS STRING). CONCAT(col, 1)
						// therefore renders with CAST(<col> AS STRING) first and the quoted
						// literal second.
						for (int i = 0; i < arguments.t(); i++)
						{
							// ", " is written before an argument once argumentText.p() is already
							// positive.
							flag = (argumentText.p() > 0);
							if (flag)
							{
								argumentText.YH(", ");
							}
							flag = (arguments.D(i) is Literal);
							if (flag)
							{
								flag = (arguments.D(i).iY().D() != LiteralKind.String);
								if (flag)
								{
									argumentText.YH("'").YH(arguments.D(i).iY().v(null)).YH("'");
								}
								else
								{
									argumentText.YH(base.bY(arguments.D(i)));
								}
							}
							else
							{
								argumentText.YH("CAST(").YH(base.bY(arguments.D(i))).YH(" AS STRING)");
							}
						}
						builder.YH(argumentText.ToString()).YH(")");
						result = builder.ToString();
					}
					else
					{
						result = base.TranslateFunction(function);
					}
				}
			}
			return result;
		}
	}
}
