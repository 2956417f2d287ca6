/*
 * Static helpers that parse and format SQL column definitions. ParseColumnDefinition reads a
 * column name, then calls ParseDataType for the type name and its parenthesised arguments, then
 * reads an optional PRIMARY KEY. FormatColumnDefinition and FormatTypeName turn the same fields
 * back into text. All parsing consumes tokens from the shared SqlText cursor, so each step starts
 * where the previous one stopped.
 */
namespace QueryEngine {
	internal class DialectUtilities {
		/// <summary>
		/// Reads the type's first token. With null typeNames, any token is accepted as the name;
		/// otherwise it must match a listed name case-insensitively, and the listed spelling is
		/// returned. Throws if nothing matches.
		/// </summary>
		public static TypeSpecifier ParseDataType(SqlText text, string[] typeNames) {
			ParameterToken token = text.Next();
			string matched = null;
			ParameterToken next;
			string singleMatch;
			string multiMatch;
			int index;
			int spaces;
			ParameterToken[] following;
			string joined;
			int skip;
			TypeSpecifier result;
			if (typeNames != null) {
				next = text.Peek();
				singleMatch = null;
				multiMatch = null;
				for (index = 0; index < typeNames.Length; index++) {
					string typeName = typeNames[index];
					spaces = DialectUtilities.CountChar(typeName, ' ');
					// A listed name with n spaces is compared against the current token plus the
					// next n peeked tokens. For "DOUBLE PRECISION", one token is peeked; on a
					// match it is consumed and the search ends, so the first multi-word match
					// wins.
					if (spaces > 0) {
						following = text.PeekAhead(spaces);
						joined = DialectUtilities.JoinTokens(following);
						if (StringUtil.EqualsIgnoreCase(typeName, token.Text + " " + joined)) {
							multiMatch = typeName;
							for (skip = 0; skip < spaces; skip++) {
								text.Next();
							}

							break;
						}
					} else if (StringUtil.EqualsIgnoreCase(token.Text, typeName)) {
						singleMatch = typeName;
					}
				}

				if (multiMatch != null || singleMatch != null) {
					matched = ((multiMatch != null) ? multiMatch : singleMatch);
				}
			} else {
				matched = token.Text;
			}

			if (matched != null) {
				token = text.Peek();
				ItemList<string> arguments = new ItemList<string>();
				// Arguments are optional. Commas are skipped and ')' ends the list, so "(10, 2)"
				// yields ["10", "2"]. If the text ends before ')', the loop stops without an
				// error.
				if (token.Is("(")) {
					text.Next();
					while (!text.AtEnd()) {
						token = text.Next();
						if (token.Kind == TokenKind.Error) {
							throw ExceptionFactory3.Create("DialectUtilities", "Invalid data type formatter.");
						}

						if (token.Is(",")) {
							token = text.Next();
						}

						if (token.Is(")")) {
							break;
						}

						arguments.Add(token.Text);
					}
				}

				result = new TypeSpecifier(matched, arguments.ToArrayOf(typeof(string)));
			} else {
				throw ExceptionFactory3.Create("DialectUtilities", "Invalid data type formatter.");
			}

			return result;
		}

		/// <summary>
		/// Scale is used only when length is present: ("DECIMAL","10","2") gives DECIMAL(10,2),
		/// while ("INT","","2") gives INT.
		/// </summary>
		public static string FormatTypeName(string name, string length, string scale) {
			string result;
			bool hasLength = !StringUtil.IsNullOrEmpty(length);
			if (!hasLength) {
				result = name;
			} else {
				hasLength = !StringUtil.IsNullOrEmpty(scale);
				if (!hasLength) {
					result = name + "(" + length + ")";
				} else {
					string[] array = new string[6];
					array[0] = name;
					array[1] = "(";
					array[2] = length;
					array[3] = ",";
					array[4] = scale;
					array[5] = ")";
					result = string.Concat(array);
				}
			}

			return result;
		}

		/// <summary>
		/// Output starts with a space and follows the order name, type, PRIMARY KEY, DEFAULT; the
		/// default text is appended as given.
		/// </summary>
		public static string FormatColumnDefinition(ColumnDefinition column, ReplParamTemplate dialect) {
			SqlBuilder builder = new SqlBuilder();
			builder.Append(" ").Append(dialect.QuoteIdentifier(TextHelper.NormalizeIdentifier(column.Name, dialect)));
			builder.Append(" ").Append(DialectUtilities.FormatTypeName(column.TypeName, column.Length, column.Scale));
			bool check = column.IsPrimaryKey;
			if (check) {
				builder.Append(" PRIMARY KEY");
			}

			check = StringUtil.IsNullOrEmpty(column.DefaultValue);
			if (!check) {
				builder.Append(" DEFAULT ").Append(column.DefaultValue);
			}

			string result = builder.ToString();
			return result;
		}

		public static ColumnDefinition ParseColumnDefinition(SqlText text, string[] typeNames, EmptyDialect dialect) {
			ParameterToken token = text.Next();
			ColumnDefinition column = new ColumnDefinition();
			column.Name = DialectUtilities.ResolveTypeName(token, dialect);
			TypeSpecifier typeSpec = DialectUtilities.ParseDataType(text, typeNames);
			column.TypeName = typeSpec.GetName();
			// Only the first two type arguments are kept, as length and scale; any further ones
			// are dropped.
			bool check = typeSpec.GetArguments().Length >= 1;
			if (check) {
				column.Length = typeSpec.GetArguments()[0];
			}

			check = typeSpec.GetArguments().Length >= 2;
			if (check) {
				column.Scale = typeSpec.GetArguments()[1];
			}

			token = text.Peek();
			check = token.Is("PRIMARY");
			// PRIMARY must be followed by KEY, which Expect enforces on the next token.
			if (check) {
				text.Next();
				text.Expect("KEY");
				column.IsPrimaryKey = true;
			}

			return column;
		}

		/// <summary>
		/// Prefers the dialect's resolved name and falls back to the raw token text when the
		/// dialect is null or resolves to null or empty.
		/// </summary>
		public static string ResolveTypeName(ParameterToken token, EmptyDialect dialect) {
			string text = null;
			bool check = dialect != null;
			if (check) {
				text = dialect.ResolveName(token);
			}

			check = StringUtil.IsNullOrEmpty(text);
			string result;
			if (check) {
				result = token.Text;
			} else {
				result = text;
			}

			return result;
		}

		/// <summary>
		/// Returns null when there are no arguments; otherwise each argument is formatted by the
		/// dialect and the results are joined with commas inside "-(" and ")", e.g. -(a, b).
		/// </summary>
		public static string FormatNegatedList(AggregateTerm term, SqlDialect dialect) {
			SqlBuilder builder = new SqlBuilder();
			NodeList<Expr> arguments = term.GetArguments();
			bool empty = arguments.Size() == 0;
			string result;
			if (empty) {
				result = null;
			} else {
				builder.Append("-(");
				for (int i = 0; i < arguments.Size(); i++) {
					if (i > 0) {
						builder.Append(", ");
					}

					builder.Append(dialect.FormatExpression(arguments.Get(i)));
				}

				builder.Append(")");
				result = builder.ToString();
			}

			return result;
		}

		/// <summary>
		/// Returns 0 for null text.
		/// </summary>
		private static int CountChar(string text, char character) {
			int count = 0;
			int result;
			if (text != null) {
				for (int i = 0; i < text.Length; i++) {
					if (character == text[i]) {
						count++;
					}
				}

				result = count;
			} else {
				result = count;
			}

			return result;
		}

		/// <summary>
		/// Joins token texts with single spaces, matching how multi-word type names are written;
		/// null or empty input gives an empty string.
		/// </summary>
		private static string JoinTokens(ParameterToken[] tokens) {
			string result;
			if (tokens == null || tokens.Length == 0) {
				result = "";
			} else {
				SqlBuilder builder = new SqlBuilder();
				for (int i = 0; i < tokens.Length; i++) {
					if (i > 0) {
						builder.Append(" ");
					}

					builder.Append(tokens[i].Text);
				}

				result = builder.ToString();
			}

			return result;
		}
	}
}
