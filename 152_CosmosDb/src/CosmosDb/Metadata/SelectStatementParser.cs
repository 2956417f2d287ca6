/*
 * Parses SELECT statements with two additions over the base parser. The first is a column written
 * as inline JSON markup, which becomes a FunctionColumn holding the markup text. The second is a
 * FROM table followed by JOIN alias IN path clauses. ParseSelect tries its own path first and
 * rewinds to the statement start to fall back when the shape doesn't fit, while INTO, DISTINCT or
 * a missing FROM make it return null. JsonMarkupBuffer tracks brace depth and string state so
 * ParseColumn knows where the markup ends.
 */
using System;

namespace CosmosDb.Metadata
{
	internal class SelectStatementParser : ServiceHandle
	{

		public override ExpressionNode ParseColumn(TokenReader reader)
		{
			Token token = reader.Peek();
			SelectStatementParser.JsonMarkupBuffer buffer;
			Token part;
			char character;
			string alias;
			ParameterNode parameter;
			ExpressionNode result;
			bool flag = !token.Is("{");
			if (!flag)
			{
				// The { token is still unread, so the loop feeds it and every later token to the
				// buffer character by character. Quoted tokens are wrapped in double quotes again,
				// so tokens {, quoted a, :, 1, } build {"a":1}.
				buffer = new SelectStatementParser.JsonMarkupBuffer();
				while (!reader.IsAtEnd())
				{
					part = reader.Read();
					try
					{
						this.AppendQuote(buffer, part);
						char[] characters = part.Text.ToCharArray();
						for (int index = 0; index < characters.Length; index++)
						{
							character = characters[index];
							buffer.AppendChar(character);
						}
						this.AppendQuote(buffer, part);
					}
					catch (Exception)
					{
						// AppendChar signals the closing brace by throwing, which ends the loop;
						// that brace is already in the buffer.
						break;
					}
				}
				// Markup that runs to the end of input, leaving no token for an alias, is
				// rejected.
				flag = !reader.IsAtEnd();
				if (!flag)
				{
					throw reader.CreateError("Invalid JSON Markup.");
				}
				token = reader.Peek();
				flag = token.IsQuoted || !token.Is("AS");
				if (!flag)
				{
					reader.Read();
				}
				// Without AS, an unquoted comma or FROM where the alias belongs raises an error;
				// otherwise the next token becomes the alias.
				flag = (token.IsQuoted || !token.Is(",")) && (token.IsQuoted || !token.Text.Equals("FROM"));
				if (!flag)
				{
					throw reader.CreateError("Expected alias name found " + token.Text + ".");
				}
				alias = reader.Read().Text;
				parameter = new ParameterNode(ValueKind.String, buffer.ToText());
				result = new FunctionColumn(alias, parameter);
			}
			else
			{
				result = base.ParseColumn(reader);
			}
			return result;
		}

		private void AppendQuote(SelectStatementParser.JsonMarkupBuffer buffer, Token token)
		{
			bool flag = !token.IsQuoted;
			if (!flag)
			{
				buffer.AppendChar('"');
			}
		}

		public override ParserMode GetParserMode()
		{
			ParserMode mode = ParserMode.Extended;
			return mode;
		}

		public override QueryContext ParseSelect(TokenReader reader)
		{
			QueryContext context = null;
			DocumentSource source = new DocumentSource(new SelectStatementParser());
			// Start position used by every rewind below.
			int start = reader.GetPosition();
			Token token = reader.Peek();
			Token next;
			Token tableToken;
			string tableName;
			string alias;
			PartitionKeyRef tableRef;
			PartitionKeyRangeList rangeList;
			bool flag = !token.Is("SELECT");
			if (!flag)
			{
				reader.Read();
				token = reader.Peek();
				flag = token.IsQuoted || !token.Is("TOP");
				if (!flag)
				{
					reader.Read();
					source.SetTop(new ParameterNode(ValueKind.Integer, reader.Read().Text));
				}
				// token still holds the word after SELECT, or TOP when present. SCOPE_IDENTITY
				// skips the custom path, leaving context null for the standard parser below.
				flag = token.Is("SCOPE_IDENTITY");
				if (!flag)
				{
					source.SetColumns(SelectClauseParser.ParseColumns(reader, source));
					// INTO or DISTINCT after the column list, or a missing FROM, rewinds and
					// returns null instead of falling back.
					flag = !reader.Peek().Is("INTO");
					if (!flag)
					{
						reader.Seek(start);
						return null;
					}
					flag = !reader.Peek().Is("DISTINCT");
					if (!flag)
					{
						reader.Seek(start);
						return null;
					}
					flag = reader.Peek().Is("FROM");
					if (!flag)
					{
						reader.Seek(start);
						return null;
					}
					reader.Read("FROM");
					tableToken = reader.Read();
					token = reader.Peek();
					tableName = tableToken.Text;
					alias = tableName;
					flag = !token.Is("AS") || token.IsQuoted;
					if (!flag)
					{
						reader.Read();
						token = reader.Peek();
					}
					// A non-keyword token after the table, or after AS, is the alias; otherwise
					// the alias equals the table name.
					flag = token.Kind == TokenKind.Keyword;
					if (!flag)
					{
						tableToken = reader.Read();
						alias = tableToken.Text;
						token = reader.Peek();
					}
					tableRef = new PartitionKeyRef(null, null, tableName, alias);
					flag = token.IsQuoted || !token.Is("JOIN");
					if (!flag)
					{
						// Consumes JOIN and the join alias so IN can be checked; ParseJoins later
						// recovers that alias through Previous().
						reader.Read();
						reader.Read();
						token = reader.Peek();
						flag = token.Is("IN");
						if (!flag)
						{
							// Only JOIN ... IN is handled here; any other JOIN, or no JOIN at all,
							// rewinds to the statement start and reparses with the base parser.
							reader.Seek(start);
							return base.ParseSelect(reader);
						}
						source.AddSource(tableRef);
					}
					else
					{
						reader.Seek(start);
						return base.ParseSelect(reader);
					}
					// The range list becomes the returned context and takes joins, WHERE, GROUP
					// BY, HAVING and ORDER BY in that order.
					rangeList = new PartitionKeyRangeList(source, PartitionKeyRangeList.CollectRanges(source));
					context = rangeList;
					this.ParseJoins(rangeList, reader);
					rangeList.SetFilter(SelectClauseParser.ParseWhere(reader, rangeList));
					SelectClauseParser.ParseGroupBy(rangeList, reader);
					token = reader.Peek();
					flag = !token.Is("HAVING");
					if (!flag)
					{
						reader.Read();
						rangeList.SetHaving((ConditionNode)SelectClauseParser.ParseCondition(reader, rangeList));
					}
					SelectClauseParser.ParseOrderBy(rangeList, reader);
				}
				flag = !(context == null);
				if (!flag)
				{
					// Context is null only after SCOPE_IDENTITY, so the statement is reparsed from
					// its start with StandardParser.
					reader.Seek(start);
					context = SelectClauseParser.Parse(reader, new StandardParser()).GetQuery();
				}
				next = reader.Peek();
				// A statement end right here is consumed; otherwise tokens are read and dropped
				// until one is.
				flag = !next.Equals(Token.StatementEnd);
				if (!flag)
				{
					reader.Read();
				}
				else
				{
					do
					{
						flag = !reader.Read().Equals(Token.StatementEnd);
					}
					while (flag);
				}
			}
			return context;
		}

		/// <summary>
		/// Each pass reads IN, a source token and any dotted continuation. For JOIN c IN f.children
		/// it records alias c, path f.children and partition key text JOIN c IN f.children. A
		/// following JOIN and its alias are consumed and the loop repeats; any other token is
		/// rewound so the caller sees it.
		/// </summary>
		private void ParseJoins(PartitionKeyRangeList rangeList, TokenReader reader)
		{
			int position = reader.GetPosition();
			NodeList<PartitionKeyRange> ranges = new NodeList<PartitionKeyRange>();
			Token aliasToken;
			StringAccumulator joinText;
			Token sourceToken;
			StringAccumulator path;
			PartitionKeyRange range;
			Token next;
			bool flag;
			while (!reader.IsAtEnd())
			{
				try
				{
					aliasToken = reader.Previous();
					joinText = new StringAccumulator();
					reader.Read();
					sourceToken = reader.Read();
					path = new StringAccumulator(sourceToken.Text);
					while (reader.Peek().Kind == TokenKind.Dot)
					{
						path.Append(reader.Read().Text).Append(reader.Read().Text);
					}
					joinText.Append("JOIN ").Append(aliasToken.Text).Append(" IN ").Append(path);
					range = new PartitionKeyRange(aliasToken.Text, path.ToString());
					rangeList.AddJoin(new PartitionKeyRef(path.ToString(), aliasToken.Text));
					range.SetPartitionKey(joinText.ToString());
					ranges.Add(range);
					position = reader.GetPosition();
					next = reader.Read();
					flag = !next.Is("JOIN");
					if (!flag)
					{
						reader.Read();
					}
					else
					{
						reader.Seek(position);
						break;
					}
				}
				catch (Exception)
				{
					// After a failure the reader rewinds to the last good position and the loop
					// ends.
					reader.Seek(position);
					break;
				}
			}
			rangeList.SetRanges(ranges);
		}

		public SelectStatementParser() : base()
		{
		}

		/// <summary>
		/// Starts in Structure at depth 0, so the first character must be {. Any other first
		/// character leaves depth at 0 and ends the markup at once.
		/// </summary>
		private sealed class JsonMarkupBuffer
		{

			public void AppendChar(char value)
			{
				SelectStatementParser.JsonMarkupBuffer.ParseState current = this.state;
				bool flag;
				switch (current)
				{
					case SelectStatementParser.JsonMarkupBuffer.ParseState.InString:
					{
						flag = !(value == '\\');
						if (!flag)
						{
							this.state = SelectStatementParser.JsonMarkupBuffer.ParseState.Escape;
						}
						else
						{
							flag = !(value == '"');
							if (!flag)
							{
								this.state = SelectStatementParser.JsonMarkupBuffer.ParseState.Structure;
							}
						}
						break;
					}
					case SelectStatementParser.JsonMarkupBuffer.ParseState.Escape:
					{
						// previousState holds the state before the backslash, InString, so the
						// escaped character is kept without closing the string.
						this.state = this.previousState;
						break;
					}
					case SelectStatementParser.JsonMarkupBuffer.ParseState.Structure:
					{
						flag = !(value == '"');
						if (!flag)
						{
							this.state = SelectStatementParser.JsonMarkupBuffer.ParseState.InString;
						}
						else
						{
							flag = !(value == '{');
							if (!flag)
							{
								this.depth++;
							}
							else
							{
								flag = !(value == '}');
								if (!flag)
								{
									this.depth--;
								}
							}
						}
						break;
					}
				}
				this.text.Append(value);
				flag = !(this.depth == 0);
				if (!flag)
				{
					// The return to depth 0 is signalled after the character is appended, and
					// ParseColumn treats this exception as the end of the markup.
					throw new ConnectorException("200", "Done.");
				}
				this.previousState = current;
			}

			public string ToText()
			{
				string result = this.text.ToString();
				return result;
			}
			private int depth = 0;
			private SelectStatementParser.JsonMarkupBuffer.ParseState state = SelectStatementParser.JsonMarkupBuffer.ParseState.Structure;
			private SelectStatementParser.JsonMarkupBuffer.ParseState previousState = SelectStatementParser.JsonMarkupBuffer.ParseState.Structure;
			private StringAccumulator text = new StringAccumulator();

			private enum ParseState
			{
				InString = 0,
				Literal = 1,
				Structure = 2,
				Escape = 3
			}
		}
	}
}
