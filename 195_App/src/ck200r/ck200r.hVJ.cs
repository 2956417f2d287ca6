/*
 * Parses and formats column definitions from an hOt token stream. ParseColumnDefinition resolves
 * the name, then calls ParseDataType and stores its first two arguments in bwv and L.
 * FormatColumnDefinition later passes those same fields to FormatDataType as length and scale.
 * FormatColumnList joins formatted items inside "-(...)".
 */
using System;
namespace ck200r
{
	internal class DialectUtilities
	{
		/// <summary>
		/// With no typeNames, the first token's text becomes the type. Otherwise it must match a
		/// listed name, or the method throws.
		/// </summary>
		public static DataTypeSpec ParseDataType(hOt tokens, string[] typeNames)
		{
			hOO token = tokens.t();
			string typeName = null;
			if (typeNames == null)
			{
				typeName = token.byr;
			}
			else
			{
				hOO nextToken = tokens.L();
				string singleWordMatch = null;
				string twoWordMatch = null;
				int i = 0;
				while (i < typeNames.Length)
				{
					string candidate = typeNames[i];
					// A candidate with a space after its first character is tested against this
					// token and the next, joined by one space. Such a hit breaks the loop at once,
					// while single-word hits keep overwriting, so the last one listed wins.
					if (candidate.IndexOf(" ") > 0)
					{
						if (Vb.UN(candidate, token.byr + " " + nextToken.byr))
						{
							twoWordMatch = candidate;
							tokens.t();
							break;
						}
					}
					else
					{
						if (Vb.UN(token.byr, candidate))
						{
							singleWordMatch = candidate;
						}
					}
					i++;
				}
				if (twoWordMatch != null || singleWordMatch != null)
				{
					// When both kinds hit, the two-word name is chosen.
					typeName = ((twoWordMatch != null) ? twoWordMatch : singleWordMatch);
				}
			}
			DataTypeSpec result;
			if (typeName != null)
			{
				hOO current = tokens.L();
				hab<string> arguments = new hab<string>();
				if (current.P("("))
				{
					tokens.t();
					// Tokens after "(" become arguments except "," and the ")" that ends the list,
					// so DECIMAL(10,2) gives 10 and 2. A Terminator token throws.
					while (!tokens.c())
					{
						current = tokens.t();
						if (current.E == htR.Terminator)
						{
							throw huL.t("DialectUtilities", "Invalid data type formatter.", new object[0]);
						}
						if (current.P(","))
						{
							current = tokens.t();
						}
						if (current.P(")"))
						{
							break;
						}
						arguments.Add(current.byr);
					}
				}
				result = new DataTypeSpec(typeName, arguments.r(typeof(string)));
			}
			else
			{
				throw huL.t("DialectUtilities", "Invalid data type formatter.", new object[0]);
			}
			return result;
		}
		public static string FormatDataType(string typeName, string length, string scale)
		{
			string result;
			// Scale is used only alongside a length: ("DECIMAL","10","2") gives "DECIMAL(10,2)".
			if (Vb.hA(length))
			{
				result = typeName;
			}
			else
			{
				if (Vb.hA(scale))
				{
					result = typeName + "(" + length + ")";
				}
				else
				{
					result = string.Concat(new string[]
					{
						typeName, 
						"(", 
						length, 
						",", 
						scale, 
						")"
					});
				}
			}
			return result;
		}
		public static string FormatColumnDefinition(hDz column, hDp dialect)
		{
			RJI builder = new RJI();
			// The output begins with a space, then the name passed through htt.k and dialect.q,
			// then the type.
			builder.DA(" ").DA(dialect.q(htt.k(column.bwu, dialect)));
			builder.DA(" ").DA(DialectUtilities.FormatDataType(column.p, column.bwv, column.L));
			if (column.bwx)
			{
				builder.DA(" PRIMARY KEY");
			}
			if (!Vb.hA(column.X))
			{
				builder.DA(" DEFAULT ").DA(column.X);
			}
			return builder.ToString();
		}
		public static hDz ParseColumnDefinition(hOt tokens, string[] typeNames, Og nameResolver)
		{
			hOO token = tokens.t();
			hDz column = new hDz();
			column.bwu = DialectUtilities.ResolveColumnName(token, nameResolver);
			DataTypeSpec dataType = DialectUtilities.ParseDataType(tokens, typeNames);
			column.p = dataType.GetName();
			// Arguments past the second are dropped.
			if (dataType.GetArguments().Length >= 1)
			{
				column.bwv = dataType.GetArguments()[0];
			}
			if (dataType.GetArguments().Length >= 2)
			{
				column.L = dataType.GetArguments()[1];
			}
			token = tokens.L();
			if (token.P("PRIMARY"))
			{
				tokens.t();
				tokens.M("KEY");
				column.bwx = true;
			}
			return column;
		}
		public static string ResolveColumnName(hOO token, Og nameResolver)
		{
			string resolved = null;
			if (nameResolver != null)
			{
				resolved = nameResolver.JK(token);
			}
			string result;
			// Falls back to the raw token text when there is no resolver or when Vb.hA holds for
			// its result.
			if (Vb.hA(resolved))
			{
				result = token.byr;
			}
			else
			{
				result = resolved;
			}
			return result;
		}
		public static string FormatColumnList(hXs source, hDu formatter)
		{
			RJI builder = new RJI();
			hDQ<hDL> items = source.e();
			string result;
			// An empty source yields null rather than a string.
			if (items.e() == 0)
			{
				result = null;
			}
			else
			{
				builder.DA("-(");
				for (int i = 0; i < items.e(); i++)
				{
					if (i > 0)
					{
						builder.DA(", ");
					}
					builder.DA(formatter.QS(items.u(i)));
				}
				builder.DA(")");
				result = builder.ToString();
			}
			return result;
		}
	}
}
