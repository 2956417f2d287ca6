/*
 * Parses SQL text into statement objects, each paired with its own SQL text and a type label. B
 * parses one statement, and y parses a sequence until the input ends. Both rely on t, which
 * dispatches on the first keyword to a statement class, then resolves the table name against the
 * known schemas and the default schema. V exposes the schema of statements that carry one.
 */
using System;

namespace djo160V
{
	internal sealed class jsg
	{
		private string sql;

		private UT parsedStatement;

		/// <summary>
		/// Label set by t, such as SELECT or SHOW; it stays empty for statements built by jZw or
		/// jZB.
		/// </summary>
		private string statementType;

		/// <summary>
		/// The same object as parsedStatement; this public field is the one jsK reads.
		/// </summary>
		public UT d;

		private jsg(string sql, UT statement)
		{
			this.parsedStatement = statement;
			this.sql = sql;
			this.d = statement;
			this.statementType = "";
		}

		/// <summary>
		/// Returns a schema only for statements implementing jsF; others give null.
		/// </summary>
		public string V()
		{
			string str;
			if ((object)this.d is jsF)
			{
				str = ((jsF)this.d).Xf();
			}
			else
			{
				str = null;
			}
			return str;
		}

		public string H()
		{
			return this.sql;
		}

		public string R()
		{
			return this.statementType;
		}

		public static jsg B(string sql, string[] schemas, string defaultSchema)
		{
			jsg result;
			sV parser = new sV(sql);
			jsg statement = jsg.t(parser, schemas, defaultSchema);
			if (statement != null)
			{
				result = statement;
			}
			else
			{
				throw parser.l("Empty statement.");
			}
			return result;
		}

		private static jsg t(sV parser, string[] schemas, string defaultSchema)
		{
			jsg result;
			UT ut = null;
			string str = "";
			parser.P();
			sd token = jZA.I(parser);
			// t returns null when token.K() is true; B turns that into an Empty statement error,
			// while y skips it.
			if (token.K())
			{
				result = null;
			}
			else
			{
				if (token.Equals("SELECT"))
				{
					jZA.c(parser);
					token = parser.B();
					// A select list that starts with @ is parsed as a variable select, not as a
					// jsL query.
					if (!token.F.StartsWith("@"))
					{
						ut = new jsL(parser);
						str = "SELECT";
					}
					else
					{
						ut = new jZV(parser);
						str = "SELECT VARIABLE";
					}
				}
				else if (token.Equals("SHOW"))
				{
					ut = new jZj(parser);
					str = "SHOW";
				}
				else if (token.Equals("DESCRIBE") || token.Equals("DESC"))
				{
					ut = new jZT(parser);
					str = "DESCRIBE";
				}
				else if (token.Equals("SET"))
				{
					ut = new jZQ(parser);
					str = "SET";
				}
				else if (token.Equals("DELETE"))
				{
					ut = new jsZ(parser);
					str = "DELETE";
				}
				else if (token.Equals("INSERT"))
				{
					ut = new jsU(parser);
					str = "INSERT";
				}
				else if (token.Equals("UPDATE"))
				{
					ut = new jss(parser);
					str = "UPDATE";
				}
				else if (token.Equals("CALL"))
				{
					ut = new jZd(parser);
					str = "CALL";
				}
				else if (token.Equals("USE"))
				{
					ut = new jZi(parser);
					str = "USE";
				}
				else if (token.Equals("CACHE"))
				{
					ut = new Uj(parser);
					str = "CACHE";
				}
				else if (token.Equals("METAQUERY"))
				{
					ut = new UU(parser);
					str = "METAQUERY";
				}
				else if (token.Equals("MEMORYQUERY"))
				{
					ut = new UL(parser);
					str = "MEMORYQUERY";
				}
				else if (!token.Equals("LOADMEMORYQUERY"))
				{
					// Keywords accepted by jZA.j become a jZw built from the keyword text alone.
					// Anything else is tried as jZB, and any exception from it is swallowed, so
					// the Unrecognized keyword error is thrown instead.
					if (jZA.j(token))
					{
						ut = new jZw(token.F);
					}
					else
					{
						try
						{
							ut = new jZB(parser);
						}
						catch (Exception)
						{
						}
						if (ut == null)
						{
							object[] arguments = new object[1];
							arguments[0] = token.F;
							throw parser.l(jsA.y("Unrecognized keyword: '{0}'.", arguments));
						}
					}
				}
				else
				{
					ut = new Ug(parser);
					str = "LOADMEMORYQUERY";
				}
				// jZA.F returns the schema at index 0 and the table at index 1, and bbs keeps only
				// the table part. The schema is applied only when the statement has none yet, so a
				// schema set during parsing wins over the resolved one.
				string[] strArrays1 = jZA.F(ut.bbs, schemas, defaultSchema);
				ut.bbs = strArrays1[1];
				if ((object)ut is jsF)
				{
					string str1 = ((jsF)ut).Xf();
					if (str1 == null)
					{
						((jsF)ut).XX(strArrays1[0]);
					}
				}
				jsg statement = new jsg(parser.m(), ut)
				{
					statementType = str
				};
				result = statement;
			}
			return result;
		}

		public static jsg[] y(string sql, string[] schemas, string defaultSchema)
		{
			jsg[] result;
			sV parser = new sV(sql);
			jXM<jsg> statements = new jXM<jsg>();
			// Statements are parsed one after another, jZA.e runs after each, and null results are
			// dropped; input that yields no statement throws Empty statement.
			while (!parser.eO())
			{
				jsg statement = jsg.t(parser, schemas, defaultSchema);
				jZA.e(parser);
				if (statement != null)
				{
					statements.Add(statement);
				}
			}
			if (statements.c() != 0)
			{
				result = statements.j(typeof(jsg));
			}
			else
			{
				throw parser.l(jsA.y("Empty statement.", new object[0]));
			}
			return result;
		}
	}
}
