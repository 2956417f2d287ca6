/*
 * Turns a generic SQL model into Snowflake text and recognizes Snowflake staging statements. WH
 * reads PUT and GET into RYW and RYi nodes and keeps COPY, REMOVE, RM, LIST and stage CREATE/DESC
 * statements as RYs text; Wk later renders any RYQ node back to SQL through its yH. Column DDL
 * from WU and Wp goes through FormatType, which maps names through the shared static typeMap and
 * takes NUMBER precision from FormatNumberPrecision. Oversized lengths are capped and reported in
 * the instance's warnings list.
 */
using owo240q;
using System;
using System.Data.Common;

namespace owo240q
{
	/*========================================================================
	 *  This class implements a Snowflake Dialect.
	 *=======================================================================*/
	internal class RYX : aT
	{
		/// <summary>
		/// Keys are upper-case and every lookup upper-cases the type first, so "int" and "INT" both
		/// become NUMBER; a type missing from the map is only upper-cased.
		/// </summary>
		private static msi<string, string> typeMap = null;      	   //	Maps platform types to Snowflake types.
		static RYX()
		{
			if (null == typeMap)
			{
				typeMap = new msi<string, string>();

				// All integer-like types collapse to NUMBER here; their precision comes back later
				// from the original column.t in FormatNumberPrecision.
				typeMap.P("BYTE", "NUMBER");
				typeMap.P("TINYINT", "NUMBER");
				typeMap.P("SMALLINT", "NUMBER");
				typeMap.P("SHORT", "NUMBER");
				typeMap.P("INT", "NUMBER");
				typeMap.P("INTEGER", "NUMBER");
				typeMap.P("LONG", "NUMBER");
				typeMap.P("BIGINT", "NUMBER");
				typeMap.P("DECIMAL", "NUMBER");
				typeMap.P("NUMERIC", "NUMBER");
				typeMap.P("DOUBLE", "FLOAT");
				typeMap.P("BIT", "BOOLEAN");
				typeMap.P("TIMESTAMP", "TIMESTAMP");
				typeMap.P("DATE", "DATE");
				typeMap.P("TIME", "TIME");
				typeMap.P("TEXT", "VARCHAR");

				// OBJECT, ARRAY and UUID are stored as VARCHAR; FormatType gives UUID a fixed
				// length of 40.
				typeMap.P("VARIANT", "VARIANT");
				typeMap.P("OBJECT", "VARCHAR");
				typeMap.P("ARRAY", "VARCHAR");
				typeMap.P("BOOL", "BOOLEAN");
				typeMap.P("UUID", "VARCHAR");
			}
		}

		/*====================================================================
		 *	This method converts a dialect-dependent QUERY expression tree node 
		 *	to a SQL string for this dialect.
		 *===================================================================*/
		public override string Wk(eYR node)
		{
			// Only staging-command nodes render here; any other node yields null.
			if (node is RYQ)
			{
				return ((RYQ)node).yH();
			}

			return null;
		}

		/*====================================================================
		 *	This method parses a SQL 'cmd' string into a dialect-specific 
		 *	QUERY expression tree.

		 *  For example, PUT and GET statements are parsed into RYW and RYi objects,
		 *  while COPY, REMOVE, LIST and stage statements are kept as SQL text.
		 *	
		 *===================================================================*/
		public override eYR WH(mBa parser)
		{
			eYR command = null;

			mBk token = parser.q();

			// Each recognized command takes all remaining text from parser.X() and then advances
			// the parser by that length, so the whole statement is consumed in one step.
			if (JQ.IM(token.cqu, "PUT"))
			{
				command = new RYW(null, parser.X());
				parser.T(parser.X().Length);
			}
			else if (JQ.IM(token.cqu, "GET"))
			{
				command = new RYi(null, parser.X());
				parser.T(parser.X().Length);
			}
			else if (JQ.IM(token.cqu, "COPY") ||
				     JQ.IM(token.cqu, "REMOVE") ||
				     JQ.IM(token.cqu, "RM") ||
				     JQ.IM(token.cqu, "LIST"))
			{
				command = new RYs(parser.X(), null);
				parser.T(parser.X().Length);
			}
			else if (JQ.IM(token.cqu, "CREATE") ||
				     JQ.IM(token.cqu, "DESC") ||
				     JQ.IM(token.cqu, "DESCRIBE"))
			{
				// Three tokens are taken so that STAGE can sit second or third, e.g. "DESC STAGE
				// s" or "CREATE TEMPORARY STAGE s"; if neither holds, command stays null.
				mBk[] tokens = parser.u(3);

				if (JQ.IM(tokens[1].cqu, "STAGE") || JQ.IM(tokens[2].cqu, "STAGE"))
				{
					command = new RYs(parser.X(), null);
					parser.T(parser.X().Length);
				}
			}

			// Null tells the caller that the statement is not a Snowflake staging command.
			return command;
		}

		/*====================================================================
		 *	This method returns an ecc object that describes the syntax for this dialect.
		 *===================================================================*/
		public override ecc WV()
		{
			ecc syntax = RYu.V;

			return syntax;
		}


		public override string Wj(mBp table)
		{

			// A table named dual is returned as is, with no qualifier and no NBJ.X applied.
			if (JQ.IM(table.v(), "dual"))
			{
				return table.v();
			}

			// Builds the name from whichever of P(), i() and v() are present, each passed through
			// NBJ.X and joined by dots, e.g. P()="db", i()=null, v()="t" gives two parts joined by
			// one dot.
			Ruv name = new Ruv();

			if (null != table.P())
			{
				name.xe(NBJ.X(table.P()));
			}

			if (null != table.i())
			{
				if (name.a() > 0)
				{
					name.xe(".");
				}

				name.xe(NBJ.X(table.i()));
			}

			if (!JQ.Wx(table.v()))
			{
				if (name.a() > 0)
				{
					name.xe(".");
				}

				name.xe(NBJ.X(table.v()));
			}

			return name.ToString();
		}

		public override string WU(ehY action)
		{
			if (action is ecm)
			{
				ecm alter = (ecm)action;

				// An ecm is handled only for ALTER, and an ehz below only for CREATE; any other
				// case returns null.
				if (alter.i() != eYm.ALTER)
				{
					return null;
				}

				Ruv sql = new Ruv();

				sql.xe(" ALTER COLUMN ");

				eYi<eYv> columns = alter.v();

				for (int i = 0; i < columns.R(); ++i)
				{
					eYv column = columns.J(i);

					if (i > 0)
					{
						sql.xe(", ");
					}

					// Each extra setting repeats the column name after a comma, e.g. "c NUMBER(10,
					// 0), c SET DEFAULT 0, c SET NOT NULL".
					sql.xe(RYu.V.P(column.w)).xe(" ").xe(this.FormatType(column));

					if (!JQ.Wx(column.o))
					{
						sql.xe(", ").xe(RYu.V.P(column.w));
						sql.xe(" SET DEFAULT ").xe(column.o);
					}

					if (!column.cnz)
					{
						sql.xe(", ").xe(RYu.V.P(column.w)).xe(" SET NOT NULL");
					}
				}

				return sql.ToString();
			}
			else if (action is ehz)
			{
				ehz add = (ehz)action;

				if (add.i() != eYm.CREATE)
				{
					return null;
				}

				Ruv sql = new Ruv();

				sql.xe(" ADD COLUMN ");

				eYi<eYv> columns = add.v();

				for (int i = 0; i < columns.R(); ++i)
				{
					eYv column = columns.J(i);

					if (i > 0)
					{
						sql.xe(", ");
					}

					// Each clause after the type ends with a space, so an ADD item can end with a
					// trailing space.
					sql.xe(RYu.V.P(column.w)).xe(" ").xe(this.FormatType(column));

					if (!JQ.Wx(column.o))
					{
						sql.xe(" DEFAULT ").xe(column.o).xe(" ");
					}

					if (!JQ.Wx(column.g))
					{
						sql.xe(column.g).xe(" ");
					}

					if (!column.cnz)
					{
						sql.xe("NOT NULL").xe(" ");
					}

					if (column.l)
					{
						sql.xe("UNIQUE").xe(" ");
					}

					if (column.coa)
					{
						sql.xe("PRIMARY KEY").xe(" ");
					}
				}

				return sql.ToString();
			}

			return null;
		}

		public override string Wp(eYv column)
		{

			// A column with an empty type produces no definition and the method returns null.
			if (!JQ.Wx(column.t))
			{
				Ruv sql = new Ruv();

				sql.xe(NBJ.X(column.w)).xe(" ");

				sql.xe(this.FormatType(column));

				if (!column.cnz)
				{
					sql.xe(" NOT NULL");
				}

				// When column.g is set, IDENTITY is added only if the mapped type is NUMBER, e.g.
				// "bigint" qualifies but "varchar" does not; column.g itself is not written,
				// unlike in the ADD COLUMN path.
				if (!JQ.Wx(column.g))
				{
					string type = column.t;

					if (typeMap.ContainsKey(type.ToUpper()))
					{
						type = typeMap.i(type.ToUpper());
					}
					else
					{
						type = type.ToUpper();
					}

					if (JQ.IM(type, "NUMBER"))
					{
						sql.xe(" ").xe("IDENTITY");
					}
				}

				if (!column.o.Equals(""))
				{
					sql.xe(" DEFAULT ").xe(column.o);
				}

				if (column.l)
				{
					sql.xe(" UNIQUE");
				}

				return sql.ToString();
			}

			return null;
		}

		
		//	This method generates the PRIMARY KEY constraint for the key columns.
		public override string WZ(eYi<eYv> columns)
		{
			Ruv keys = new Ruv();

			eYD<eYv> iterator = columns.w();

			try
			{
				while (iterator.MoveNext())
				{
					eYv column = iterator.get_Current();

					// Key names are joined with commas first; the prefix is inserted at position 0
					// afterwards, giving e.g. "PRIMARY KEY(a, b)".
					if (column.coa) // is PRIMARY KEY?
					{
						if (keys.a() > 0)
						{
							keys.xe(", ");
						}

						keys.xe(NBJ.X(column.w));
					}
				}
			}
			finally
			{
				if (iterator != null)
				{
					((IDisposable)iterator).Dispose();
				}
			}

			if (keys.a() > 0)
			{
				keys.HI(0, "PRIMARY KEY(");
				keys.xe(")");

				return keys.ToString();
			}
			else
			{
				// With no key columns the base dialect decides the result.
				return base.WZ(columns);
			}
		}

		
		//	This method returns a column from a platform agnostic tree in a dialect-specific format.
		public override eYv Ws(mBa parser)
		{
			mBk token = parser.q();

			// Constraint lines are not columns, so null is returned before meY.ww reads them.
			if (token.R("PRIMARY") || token.R("CONSTRAINT"))
			{
				return null;
			}
			eYv column = meY.ww(parser, null);

			// STRING and TEXT are stored as VARCHAR on the column itself.
			if (JQ.IM(column.t, "STRING") || JQ.IM(column.t, "TEXT"))
			{
				column.t = "VARCHAR";
			}

			return column;
		}

		
		public override string Wg(eYO expression)
		{
			if (!(expression is eYu))
			{
				return null;
			}

			eYu call = (eYu)expression;

			// COUNT_BIG is rebuilt as COUNT with the same arguments and call.w(), then written by
			// an eYJ writer for this dialect; every other function returns null.
			if (JQ.IM("COUNT_BIG", call.T()))
			{
				eYJ writer = eYJ.E(this);

				eYu count = new eYu("COUNT", call.q(), call.w());

				return writer.AG(count);
			}

			return null;
		}

		//	This method returns the name of 's' with its double quotes escaped for delimited column and/or table names.
		public override string WB(eYf identifier)
		{
			string name = NBJ.X(this.Ad(identifier.b(), "\"", "\""));

			return name;
		}

		
		//	This method escapes the double quote characters in 's'.
		public override string Ad(string value, string open, string close)
		{
			if (JQ.Wx(value))
			{
				return value;
			}

			// Returns the value unchanged when open or close is a non-null empty string; otherwise
			// only the double quote is doubled, whatever open and close hold.
			if (!((null == open || open.Length != 0) && (null == close || 0 != close.Length)))
			{
				return value;
			}

			Ruv result = new Ruv();

			for (int i = 0; i < value.Length; ++i)
			{
				char c = value[i];

				// Doubling the quote turns a"b into a""b.
				if (c == '"')
				{
					result.xe('"');
				}
				result.xe(c);
			}

			return result.ToString();
		}

		private string FormatType(eYv column)
		{
			string type = column.t;

			// This writes column.y, so the column object keeps the length 40 after the call.
			if (JQ.IM(type, "UUID")) // doesn't include a length
			{
				column.y = "40";
			}

			// The length is read from column.y with 0 given as the default, and 0 means no length
			// is written for VARCHAR or BINARY.
			int length = JQ.AB(column.y, 0);

			if (typeMap.ContainsKey(type.ToUpper()))
			{
				type = typeMap.i(type.ToUpper());
			}
			else
			{
				type = type.ToUpper();
			}

			Ruv sql = new Ruv();

			sql.xe(type);

			// A VARCHAR length above 16777216 is capped with a warning, e.g. 20000000 gives
			// VARCHAR(16777216).
			if (type.Equals("VARCHAR"))
			{
				if (length > 0)
				{
					if (length <= 16777216)
					{
						sql.xe("(").xe(column.y).xe(")");
					}
					else
					{
						sql.xe("(").xe(16777216).xe(")");

						this.warnings.Add(JQ.Wg("Creating column '{0}' failed due to limitations in Snowflake. The specified size is '{1}', but the maximum size in Snowflake is '{2}'.", column.w, length + "", 16777216 + ""));
					}
				}
			}
			else if (type.Equals("CHAR"))
			{
				// CHAR writes column.y as given, with no cap and no check for a positive length.
				sql.xe("(").xe(column.y).xe(")");
			}
			else if (type.Equals("BINARY"))
			{
				// BINARY follows the same pattern as VARCHAR with a cap of 8388608.
				if (length > 0)
				{
					if (length <= 8388608)
					{
						sql.xe("(").xe(column.y).xe(")");
					}
					else
					{
						sql.xe("(").xe(8388608).xe(")");

						this.warnings.Add(JQ.Wg("Creating column '{0}' failed due to limitations in Snowflake. The specified size is '{1}', but the maximum size in Snowflake is '{2}'.", column.w, length + "", 8388608 + ""));
					}
				}
			}
			else if (type.Equals("NUMBER"))
			{
				// Precision is chosen from the original column.t, since type now holds the mapped
				// name NUMBER.
				sql.xe(this.FormatNumberPrecision(column));
			}

			return sql.ToString();
		}

		private string FormatNumberPrecision(eYv column)
		{
			if (JQ.IM(column.t, "TINYINT") || JQ.IM(column.t, "BYTE"))
			{
				return "(3, 0)";
			}
			else if (JQ.IM(column.t, "SMALLINT"))
			{
				return "(5, 0)";
			}
			else if (JQ.IM(column.t, "INT") || JQ.IM(column.t, "INTEGER"))
			{
				return "(10, 0)";
			}
			else if (JQ.IM(column.t, "BIGINT") || JQ.IM(column.t, "LONG"))
			{
				// BIGINT or LONG with a length above 19 falls through to the general path, e.g.
				// length 25 gives "(25)".
				if (JQ.AB(column.y, 0) <= 19)
				{
					return "(19, 0)";
				}
			}

			Ruv sql = new Ruv();
			int length = JQ.AB(column.y, 0);

			sql.xe("(");

			if (length > 0)
			{
				sql.xe(column.y);
			}
			else
			{
				// With no positive length, precision 38 is used, e.g. NUMERIC with no size gives
				// "(38)".
				sql.xe("38"); // assume the potential value of the largest numeric type (DECIMAL)
			}

			if (!JQ.Wx(column.C))
			{
				// Scale is joined with a comma and no space, e.g. length 12 and scale 2 give
				// "(12,2)".
				sql.xe(",").xe(column.C);
			}

			sql.xe(")");

			return sql.ToString();
		}

		/// <summary>
		/// Warnings build up on the instance across calls; nothing in this class clears them.
		/// </summary>
		private epX<string> warnings = new epX<string>();
	}
}
