using System;

namespace QueryEngine
{
	/// <summary>
	/// Utility methods for reading and writing column definitions.
	/// </summary>
	internal class SqlColumnHelper
	{
		/// <summary>
		/// Reads a data type, with its optional arguments, from the specified reader.
		/// </summary>
		/// <param name="reader">The token reader.</param>
		/// <param name="columnTypes">Array of known column types or null.</param>
		/// <returns>The data type.</returns>
		public static NameWithAliases ParseDataType(TokenReader reader, string[] columnTypes)
		{
			SqlToken token = reader.ReadToken();
			string typeName = null;
			if (columnTypes != null)
			{
				SqlToken next = reader.PeekToken();
				string singleMatch = null;
				string pairMatch = null;
				for (int index = 0; index < columnTypes.Length; index++)
				{
					string candidate = columnTypes[index];
					// A candidate with a space after its first character is compared with this
					// token plus the peeked next one. A match consumes that second token and stops
					// the search, so a two-word type beats any one-word match.
					if (candidate.IndexOf(" ") > 0)
					{
						if (StringUtil.EqualsIgnoreCase(candidate, token.text + " " + next.text))
						{
							pairMatch = candidate;
							reader.ReadToken();
							break;
						}
					}
					else if (StringUtil.EqualsIgnoreCase(token.text, candidate))
					{
						// A one-word match does not stop the loop, so a later two-word match still
						// takes precedence.
						singleMatch = candidate;
					}
				}
				if (pairMatch != null || singleMatch != null)
				{
					typeName = (pairMatch == null ? singleMatch : pairMatch);
				}
			}
			else
			{
				// Without a type list, any token's text is accepted as the type name.
				typeName = token.text;
			}
			if (typeName != null)
			{
				token = reader.PeekToken();
				TypedList<string> arguments = new TypedList<string>();
				if (token.TextEquals("("))
				{
					reader.ReadToken();
					while (!reader.HasMoreTokens())
					{
						token = reader.ReadToken();
						if (token.kind == TokenKind.End)
						{
							throw ErrorFactory2.CreateError("DialectUtilities", "Invalid data type formatter.", new object[] {});
						}
						if (token.TextEquals(","))
						{
							// A comma is skipped, and the token after it is then checked for ")"
							// or stored.
							token = reader.ReadToken();
						}
						if (token.TextEquals(")"))
						{
							break;
						}
						arguments.Add(token.text);
					}
				}

				return new NameWithAliases(typeName, arguments.ToTypedArray(typeof(string)));
			}
			// Reached only when a type list is given and no entry matches.
			throw ErrorFactory2.CreateError("DialectUtilities", "Invalid data type formatter.", new object[] {});
		}

		/// <summary>
		/// Helpers to create a type literal from type, length and precision components.
		/// </summary>
		public static string FormatSizedType(string typeName, string length, string scale)
		{
			// A scale given without a length is dropped.
			if (StringUtil.IsNullOrEmpty(length))
			{
				return typeName;
			}
			if (StringUtil.IsNullOrEmpty(scale))
			{
				return typeName + "(" + length + ")";
			}
			// For example, ("DECIMAL", "10", "2") gives "DECIMAL(10,2)".
			string[] parts = new string[] {typeName, "(", length, ",", scale, ")"};
			return string.Concat(parts);
		}

		/// <summary>
		/// Transforms a column definition into its create statement.
		/// </summary>
		public static string ColumnSql(ColumnDefinition2 column, ReplacementTemplate template)
		{
			TextBuilder builder = new TextBuilder();
			builder.Append(" ").Append(template.QuoteWhole(DialectRegistry.NormalizeName(column.qualifier, template)));
			builder.Append(" ").Append(FormatSizedType(column.sqlType, column.prefix, column.alias));
			if (column.isPrimaryKey)
			{
				builder.Append(" PRIMARY KEY");
			}
			if (!StringUtil.IsNullOrEmpty(column.description))
			{
				builder.Append(" DEFAULT ").Append(column.description);
			}
			return builder.ToString();
		}

		/// <summary>
		/// Reads a column definition from the specified reader.
		/// </summary>
		public static ColumnDefinition2 ParseColumnDefinition(TokenReader reader, string[] columnTypes, SqlDialect2 dialect)
		{
			SqlToken token = reader.ReadToken();
			ColumnDefinition2 column = new ColumnDefinition2();
			column.qualifier = ResolveColumnName(token, dialect);
			NameWithAliases dataType = ParseDataType(reader, columnTypes);
			column.sqlType = dataType.GetName();
			// The first argument becomes prefix and the second alias; ColumnSql passes them as
			// length and scale. Any further arguments are ignored.
			if (dataType.GetAliases().Length >= 1)
			{
				column.prefix = dataType.GetAliases()[0];
			}
			if (dataType.GetAliases().Length >= 2)
			{
				column.alias = dataType.GetAliases()[1];
			}
			token = reader.PeekToken();
			if (token.TextEquals("PRIMARY"))
			{
				reader.ReadToken();
				reader.Prepend("KEY");
				column.isPrimaryKey = true;
			}
			return column;
		}

		/// <summary>
		/// Transforms the specified name with the dialect, falling back to the token's text.
		/// </summary>
		public static string ResolveColumnName(SqlToken token, SqlDialect2 dialect)
		{
			string name = null;
			if (dialect != null)
			{
				name = dialect.RenderType(token);
			}
			// A null or empty dialect result falls back to the raw token text.
			if (StringUtil.IsNullOrEmpty(name))
			{
				return token.text;
			}
			return name;
		}

		/// <summary>
		/// Returns a string like "-(a, b)" listing the routine's arguments, or null when there are none.
		/// </summary>
		public static string FormatArguments(RoutineReference routine, FormulaPrinter printer)
		{
			TextBuilder builder = new TextBuilder();
			ColumnList<ExpressionBase> arguments = routine.GetArguments();
			int index;
			string result;
			// No arguments yields null, not an empty string.
			if (arguments.GetCount() == 0)
			{
				result = null;
			}
			else
			{
				builder.Append("-(");
				for (index = 0; index < arguments.GetCount(); index++)
				{
					if (index > 0)
					{
						builder.Append(", ");
					}
					builder.Append(printer.FormatElement(arguments.GetItemAt(index)));
				}
				builder.Append(")");
				result = builder.ToString();
			}
			return result;
		}
	}
}
