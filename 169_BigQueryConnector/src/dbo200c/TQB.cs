/*
 * Rewrites a query by walking it one character at a time and putting parameter values in place of
 * markers, passing every other character to builder. o() picks a reader from the current
 * character: '@' and '?' go to BindParameter. Backtick identifiers, quoted strings and comments
 * are copied whole by their own readers, so markers inside them are left alone. All readers share
 * position and builder, and each moves position past what it took. Unterminated strings,
 * identifiers or block comments throw Bu.
 */
namespace dbo200c {
	internal class TqB
	{
		private string query;
		/// <summary>
		/// Index of the next unread character of query. AtEnd tests equality with query.Length, so
		/// no reader may move it past the end.
		/// </summary>
		private int position;
		/// <summary>
		/// Name used for the next '?' marker. It starts at 1 and grows by one per marker, so the
		/// first '?' is matched by DZ.tn against "1", the second against "2".
		/// </summary>
		private int parameterIndex;
		private fJk builder;
		private NJL parameters;
		/// <summary>
		/// When true, values whose w() is 16 are written as they are, with no quotes or escaping.
		/// </summary>
		private bool rawValues;

		public TqB(string query, NJL parameters, bool rawValues)
		{
			this.query = query;
			position = 0;
			this.parameterIndex = 1;
			builder = new fJk();
			this.parameters = parameters;
			this.rawValues = rawValues;
		}

		public string o()
		{
			string result = null;
			char current;
			// With parameters null or E() zero, the query comes back unchanged. No scan runs then,
			// so an unterminated string does not throw.
			if (parameters != null && parameters.E() != 0)
			{
				// Each case consumes at least one character, so the loop always ends. Readers that
				// do not find their second character, such as a lone '-' or '/', still take the
				// first.
				while (!AtEnd())
				{
					current = query[position];

					switch (current)
					{
						case '@':
							this.ReadNamedParameter();
							break;
						case '?':
							this.ReadPositionalParameter();
							break;
						case '`':
							this.ReadQuotedIdentifier();
							break;
						case '"':
							this.ReadString('"');
							break;
						case '\'':
							this.ReadString('\'');
							break;
						case '/':
							this.ReadBlockComment();
							break;
						case '-':
							this.ReadDashComment();
							break;
						case '#':
							this.ReadHashComment();
							break;
						default:
							position = position + 1;
							builder.ii(current);
							break;
					}
				}
				result = builder.ToString();
			}
			else
			{
				result = query;
			}
			return result;
		}

		/// <summary>
		/// Writes the value of the first parameter whose I() matches name under DZ.tn, then
		/// returns. The enumerator is disposed before either that return or the throw. If no
		/// parameter matches, Bu is thrown, so every marker outside strings and comments needs a
		/// parameter.
		/// </summary>
		private void BindParameter(string name)
		{
			NPw<NJg> enumerator;
			enumerator = parameters.o();
			try
			{
				while (enumerator.MoveNext())
				{
					NJg parameter = enumerator.Current;
					if (DZ.tn(name, parameter.I()))
					{
						// A u() of null is written as bare null, with no quotes, whatever w() is.
						if (parameter.u() == null)
						{
							builder.ii("null");
						}
						else
						{
							string value = parameter.v();
							if (rawValues && parameter.w() == 16)
							{
								builder.ii(value);
							}
							else
							{
								switch (parameter.w())
								{
									case 2:
									case 3:
									case 8:
									case 10:
									case 11:
									case 12:
									case 15:
										// numeric values/Boolean
										builder.ii(value);
										break;
									// Cases 6, 5 and 17 each pass the value through BA.T with
									// "UNIX". They differ only in the format used, and the result
									// goes between single quotes without the escaping of the
									// default case.
									case 6:
										// Logical date values/datetime offset
										BA dateTimeValue = BA.T(value, "UNIX");
										builder.ii("'");
										builder.ii(dateTimeValue.S("", true));
										builder.ii("'");
										break;
									case 5:
										// Logical date values
										BA dateValue = BA.T(value, "UNIX");
										builder.ii("'");
										builder.ii(dateValue.Ae("yyyy-MM-dd"));
										builder.ii("'");
										break;
									case 17:
										// Logical time values
										BA timeValue = BA.T(value, "UNIX");
										builder.ii("'");
										builder.ii(timeValue.Ae(""));
										builder.ii("'");
										break;
									// Backslashes are doubled before quotes get a backslash, so
									// it's becomes 'it\'s'. In the other order the added backslash
									// would itself be doubled, giving 'it\\'s', which closes the
									// string early.
									default:
										builder.ii("'");
										builder.ii(value.Replace("\\", "\\\\").Replace("'", "\\'"));
										builder.ii("'");
										break;
								}
							}
						}
						return;
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((System.IDisposable)enumerator).Dispose();
				}
			}

			throw new Bu("BigQuery", "Could not bind parameter " + name + " in passthrough query");
		}

		/// <summary>
		/// A '@' at the very end of query is written as is.
		/// </summary>
		private void ReadNamedParameter()
		{
			position++;
			if (AtEnd())
			{
				builder.ii('@');
			}
			else
			{
				char current = ' ';
				fJk nameBuilder = new fJk();
				// The name ends at the first character that is not a letter or digit. For example,
				// "@p_1" binds "p" and leaves "_1" to the main loop.
				while (!AtEnd())
				{
					current = query[position];
					if (!char.IsLetterOrDigit(current))
					{
						break;
					}
					nameBuilder.ii(current);
					position++;
				}
				string param = nameBuilder.ToString();
				// When no letter or digit follows '@', '@' and current are written and nothing is
				// bound.
				if (DZ.Kn(param))
				{
					builder.ii("@");
					builder.ii(current);
				} else
				{
					BindParameter(param);
				}
			}
		}

		/// <summary>
		/// For "a = ? AND b = ?", the first marker binds "1" and the second binds "2".
		/// </summary>
		private void ReadPositionalParameter()
		{
			position++;
			BindParameter(parameterIndex.ToString());
			parameterIndex += 1;
		}

		/// <summary>
		/// Copies a quoted string unchanged so that markers and comment signs inside it are not
		/// treated as such. A backslash makes the next character copied without testing it as a
		/// closing quote, so 'it\'s' ends only at the last quote.
		/// </summary>
		private void ReadString(char quote)
		{
			position++;
			builder.ii(quote);

			string doubled = quote + "" + quote;
			string doubleEscape = quote + "" + quote + "" + quote;

			// Two more quotes right after the opener make a triple-quoted string that only three
			// quotes in a row close. An empty '' followed by other text stays an ordinary string,
			// since doubled needs two quotes after the opener.
			bool dq = false;
			if (Accept(doubled))
			{
				dq = true;
				builder.ii(doubled);
			}
			bool backslash = false;
			while (!AtEnd())
			{
				if (backslash)
				{
					backslash = false;
					CopyChar();
					continue;
				}
				if (dq && Accept(doubleEscape))
				{
					builder.ii(doubleEscape);
					return;
				}
				if (!dq && Accept(quote))
				{
					builder.ii(quote);
					return;
				}
				if (Accept('\\'))
				{
					builder.ii("\\");
					backslash = true;
					continue;
				}
				CopyChar();
			}

			throw new Bu("BigQuery", "Could not process passthrough query: string was not terminated before query ended");
		}

		/// <summary>
		/// No escape is handled inside identifiers, so the first backtick after the opener ends it.
		/// </summary>
		private void ReadQuotedIdentifier()
		{
			position++;
			builder.ii('`');
			while (!AtEnd())
			{
				if (Accept('`'))
				{
					builder.ii('`');
					return;
				}
				CopyChar();
			}
			throw new Bu("BigQuery", "Could not process passthrough query: quoted identifier was not terminated before query ended");
		}

		/// <summary>
		/// A single '-' is copied and the method returns, so a minus sign passes through. Only "--"
		/// starts a line comment.
		/// </summary>
		private void ReadDashComment()
		{
			position++;
			builder.ii("-");
			if (!Accept('-'))
			{
				return;
			}
			builder.ii("-");
			// The line break ending the comment is copied as well. After \r only \r is taken, and
			// a following \n is copied by the main loop. Reaching the end of query also ends the
			// comment, without error.
			while (!AtEnd())
			{
				if (Accept('\r'))
				{
					builder.ii('\r');
					break;
				}
				if (Accept('\n'))
				{
					builder.ii('\n');
					break;
				}
				CopyChar();
			}
		}

		/// <summary>
		/// Works like the "--" case, but one '#' is enough to start the comment.
		/// </summary>
		private void ReadHashComment()
		{
			position++;
			builder.ii("#");
			while (!AtEnd())
			{
				if (Accept('\r'))
				{
					builder.ii('\r');
					break;
				}
				if (Accept('\n'))
				{
					builder.ii('\n');
					break;
				}
				CopyChar();
			}
		}

		private void ReadBlockComment()
		{
			position++;
			builder.ii('/');
			if (!Accept('*'))
			{
				return;
			}
			builder.ii("*");

			while (!AtEnd())
			{
				if (Accept("*/"))
				{
					builder.ii("*/");
					return;
				}
				CopyChar();
			}
			throw new Bu("BigQuery", "Could not process passthrough query: block comment was not terminated before end of query");
		}

		private void CopyChar()
		{
			char current = query[position];
			builder.ii(current);
			position++;
		}

		private bool AtEnd()
		{
			return position == query.Length;
		}

		private bool Accept(char expected)
		{
			if (!AtEnd() && query[position] == expected)
			{
				position++;
				return true;
			}
			return false;
		}

		private bool Accept(string expected)
		{
			int n = position;
			for (int i = 0; i < expected.Length; i++)
			{
				if (n >= query.Length)
				{
					return false;
				}
				if (expected[i] != query[n])
				{
					return false;
				}
				n++;
			}
			position = n;
			return true;
		}
	}
}
