using System;

namespace SecureStorage
{
	/// <summary>
	/// Query model for one SELECT statement; a parenthesised SELECT in the FROM list is held in
	/// Subquery as its own instance.
	/// </summary>
	internal class QueryBuilder2 : QueryBuilder
	{
		public QueryBuilder2 Subquery;

		public bool Distinct = false;

		public QueryBuilder2()
		{
		}

		/// <summary>
		///Parses a SELECT query string from the given tokenizer. </summary>
		/// <param name="q"> The tokenizer parsed from the user's SELECT query.
		///         The SELECT keyword should be the current token of the given tokenizer. </param>
		public QueryBuilder2(SqlTokenizer q)
		{
			ParseClauses(q, false);
		}

		public QueryBuilder2(SqlTokenizer q, bool isSubselect)
		{
			ParseClauses(q, isSubselect);
		}

		/// <summary>
		/// Parses a SELECT query string from the given tokenizer. </summary>
		/// <param name="q"> The tokenizer which contains the SELECT query to parse.
		///         The SELECT keyword should be the current token of the given tokenizer. </param>
		protected internal virtual void ParseClauses(SqlTokenizer q, bool isSubselect)
		{
			// Check for flags.
			ParseModifiers(q);

			// Parse the select list up to FROM.
			ParseColumnList(q, "FROM");

			// An empty current token after the select list means there is no FROM, so the query
			// keeps only its modifiers and columns.
			if (!q.CurrentToken().IsEmpty())
			{
				// Parse the FROM and JOIN clauses
				ParseFrom(q);

				ParseWhereClause(q, false, isSubselect);

				bool orderByParsed = false;
				bool groupByParsed = false;
				// ORDER BY and GROUP BY may come in either order, but each is taken at most once;
				// a repeated clause ends the loop and is left for the checks below.
				while (true)
				{
					if ((q.CurrentToken().Equals("ORDER")) && !(orderByParsed))
					{
						ParseOrderBy(q, isSubselect);
						orderByParsed = true;
					}
					else if ((q.CurrentToken().Equals("GROUP")) && !(groupByParsed))
					{
						parseGroupByClause(q, isSubselect);
						groupByParsed = true;
					}
					else
					{
						break;
					}
				}

				if (q.CurrentToken().Equals("HAVING"))
				{
					parseHavingClause(q);
					if (q.CurrentToken().Equals("ORDER") && !(orderByParsed))
					{
						ParseOrderBy(q, isSubselect);
						orderByParsed = true;
					}
				}
				if (q.CurrentToken().Equals("LIMIT"))
				{
					parseLimitClause(q);
				}
				// Runs last so the group columns are collected only after every clause that can
				// name them has been read.
				CollectGroupColumns(q);
			}
		}

		/// <summary>
		/// Copies only Distinct and a clone of Subquery; the rest of the state is left for the base
		/// class to fill in.
		/// </summary>
		protected internal override QueryBuilder CreateEmpty()
		{
			QueryBuilder2 selectClone = new QueryBuilder2();
			selectClone.Distinct = this.Distinct;
			if (Subquery != null)
			{
				selectClone.Subquery = (QueryBuilder2)Subquery.Clone();
			}
			return selectClone;
		}

		public override string FormatName(IdentifierQuoter quoter)
		{
			SqlTextBuilder sql = new SqlTextBuilder();
			sql.Append("SELECT ");
			if (Distinct)
			{
				sql.Append("DISTINCT ");
			}
			if (isAggregate)
			{
				sql.Append("_LAST_ ");
			}

			// topCount below zero means no TOP or LIMIT was parsed. A dialect that takes TOP gets
			// it here and clears useLimit, so the count is never written twice.
			bool useLimit = topCount >= 0;
			if (useLimit && quoter.IsEscaped())
			{
				sql.Append(" TOP ").Append(topCount).Append(" ");
				useLimit = false;
			}

			AppendSelectList(sql, quoter);

			// With no FROM table the text stops after the select list, and any WHERE, GROUP BY,
			// ORDER BY or LIMIT is not written.
			if (keyword == null || keyword.Length == 0)
			{
				return sql.ToString();
			}

			sql.Append(" FROM ").Append(quoter.QuoteIdentifier(keyword));
			if (!string.IsNullOrEmpty(sourceTable))
			{
				sql.Append(" AS " + quoter.QuoteIdentifier(sourceTable));
			}

			if (joinClauses != null)
			{
				for (int i = 0; i < joinClauses.Size(); i++)
				{
					JoinClause join = joinClauses.Get(i);
					// A NATURAL entry stands for a table listed after a comma, so it is written
					// back as a comma list item rather than as a JOIN.
					if (join.m_joinType.Equals("NATURAL"))
					{
						sql.Append(", ");
					}
					else
					{
						sql.Append(" " + join.m_joinType + " JOIN ");
					}
					sql.Append(quoter.QuoteIdentifier(join.m_tableName));
					if (!string.IsNullOrEmpty(join.m_tableAlias))
					{
						sql.Append(" AS " + quoter.QuoteIdentifier(join.m_tableAlias));
					}
					if (join.m_condition != null)
					{
						ComparisonCondition on = join.m_condition as ComparisonCondition;
						// Only a single comparison is written as ON; any other condition kind is
						// dropped from the output.
						if (on != null)
						{
							sql.Append(" ON " + quoter.QuoteIdentifier(on.LeftOperand.Text) + " " + on.Operator + " " + quoter.QuoteIdentifier(on.RightOperand.Text));
						}
					}
				}
			}

			if (base.whereCondition != null)
			{
				sql.Append(" WHERE ");
				AppendTo(sql, quoter);
			}

			// orderByItems holds the GROUP BY columns (filled by parseGroupByClause), which is why
			// this writes GROUP BY.
			if (orderByItems.Size() > 0)
			{
				sql.Append(" GROUP BY ");
				for (int i = 0; i < orderByItems.Size(); i++)
				{
					if (i > 0)
					{
						sql.Append(", ");
					}
					sql.Append(quoter.QuoteIdentifier(orderByItems.Get(i).Text));
				}
			}

			// tableReferences holds the ORDER BY items (filled by ParseOrderBy).
			if (tableReferences.Size() > 0)
			{
				sql.Append(" ORDER BY ");
				for (int i = 0; i < tableReferences.Size(); i++)
				{
					if (i > 0)
					{
						sql.Append(", ");
					}
					sql.Append(quoter.QuoteIdentifier(tableReferences.Get(i).m_name)).Append(" ").Append(DirectionText(tableReferences.Get(i).m_direction));
				}
			}

			if (useLimit && quoter.IsWrapped())
			{
				sql.Append(" LIMIT ");
				// The offset goes before the count, as in "LIMIT 10,5" for offsetCount 10 and
				// topCount 5; -1 means no offset.
				if (offsetCount != -1 && quoter.IsTrimmed())
				{
					sql.Append(offsetCount + ",");
				}
				sql.Append(topCount);
			}
			return sql.ToString();
		}

		private string DirectionText(SortDirection direction)
		{
			if (direction == SortDirection.DESCENDING)
			{
				return "DESC";
			}
			return "ASC";
		}

		/// <summary>
		/// Takes a tokenizer containing an optional flag (_LAST_, TOP or DISTINCT)
		/// to the SELECT statement and sets the query's flags accordingly.
		/// </summary>
		/// <param name="q"> -- the query's tokenizer.
		///   Expects the tokenizer's current token to be the keyword SELECT. </param>
		public void ParseModifiers(SqlTokenizer q)
		{
			// Only the first modifier is recognised, so "SELECT DISTINCT TOP 5" sets Distinct and
			// leaves TOP to the column list.
			Token selTok = q.PeekToken();

			// _LAST_ means this query should return the last modified/inserted row
			if (selTok.IsKeyword("_LAST_"))
			{
				q.ReadToken();
				isAggregate = true;
			}
			else if (selTok.IsKeyword("TOP"))
			{
				q.ReadToken();
				ParseTop(q);
			}
			else if (selTok.IsKeyword("DISTINCT"))
			{
				q.ReadToken();
				Distinct = true;
			}
		}

		/// <summary>
		/// Parses a sequence of JOIN clauses, each with an optional join type and ON condition. </summary>
		public void ParseJoin(SqlTokenizer q, ExpressionStack<Token> foundTables, ExpressionStack<string> tableAlias, bool[] commaParsedAfterFrom)
		{
			while (true)
			{
				Token tok = q.PeekToken();
				bool joinTypeParsed = false;
				string joinType = "";

				// A leading FULL, LEFT, RIGHT or CROSS may be followed by INNER or OUTER, giving a
				// type such as "LEFT OUTER"; any parsed type must then be followed by JOIN.
				if (tok.Equals("FULL") || tok.Equals("LEFT") || tok.Equals("RIGHT") || tok.Equals("CROSS"))
				{
					joinType += tok.Text.ToUpper();
					q.ReadToken();
					tok = q.PeekToken();
					joinTypeParsed = true;
				}

				if (tok.Equals("INNER") || tok.Equals("OUTER"))
				{
					if (joinTypeParsed)
					{
						joinType += " ";
					}
					joinType += tok.Text.ToUpper();
					q.ReadToken();
					tok = q.PeekToken();
					joinTypeParsed = true;
				}

				if (joinTypeParsed)
				{
					q.ExpectKeyword("JOIN");
				}
				else if (tok.Equals("JOIN"))
				{
					// A bare JOIN is stored as INNER.
					joinType = "INNER";
					q.ReadToken();
				}
				else
				{
					break;
				}

				ParseTableSource(q, foundTables, tableAlias, commaParsedAfterFrom);

				JoinClause join = new JoinClause();
				join.m_joinType = joinType;
				// The joined table is the one ParseTableSource last pushed; an empty stack gives
				// an empty name and alias.
				join.m_operandTable = (foundTables.Count() > 0 ? foundTables.Last() : Token.Empty);
				join.m_tableName = join.m_operandTable.Equals(Token.Empty) ? "" : join.m_operandTable.Text;
				join.m_tableAlias = (tableAlias.Count() > 0 ? tableAlias.Last() : "");

				if (q.PeekToken().Equals("ON"))
				{
					q.ExpectKeyword("ON");
					join.m_condition = ParseCriteria(q);
				}
				joinClauses.Add(join);
			}
		}

		/// <summary>
		/// Parses the FROM clause of a SQL query. Expects the parsed
		/// FROM token to be the current token in the given tokenizer. </summary>
		/// <param name="q"> -- the tokenizer from the query. </param>
		public void ParseFrom(SqlTokenizer q)
		{
			Token tok = q.CurrentToken();
			if (!tok.Equals("FROM"))
			{
				throw q.CreateError(ErrorFactory.FormatMessage("Expected FROM. Found: {0}", new object[] { q.CurrentToken() }));
			}

			ExpressionStack<Token> foundTables = new ExpressionStack<Token>();
			ExpressionStack<string> tableAlias = new ExpressionStack<string>();

			// A new one-slot array lets the nested calls report whether a comma was read before
			// the current table.
			ParseTableSource(q, foundTables, tableAlias, new bool[1]);

			if (foundTables.Count() > 0)
			{
				defaultKind = foundTables.Last();
				keyword = defaultKind.Text;
				sourceTable = tableAlias.Count() > 0 ? tableAlias.Last() : "";
			}

			// Fails when no table was registered in tableAliases, as with "FROM" followed directly
			// by WHERE.
			if (tableAliases.EntryCount() <= 0)
			{
				throw q.CreateError(ErrorFactory.FormatMessage("Syntax error near [{0}]", new object[] { q.CurrentToken() }));
			}
		}

		public void ParseTableSource(SqlTokenizer q, ExpressionStack<Token> foundTables, ExpressionStack<string> tableAlias, bool[] commaParsedAfterFrom)
		{
			Token tok = q.PeekToken();

			// An opening brace skips three tokens (the brace and the next two), so the table read
			// next comes after them.
			if (tok.Equals(Token.OpenBrace))
			{
				q.ReadToken();
				q.ReadToken();
				tok = q.ReadToken();
			}

			// A parenthesis opens either a subquery, which the nested instance parses, or a group
			// of tables that goes into the same stacks.
			if (tok.Equals("("))
			{
				q.ReadToken();
				tok = q.PeekToken();
				if (tok.Equals("SELECT"))
				{
					q.ReadToken();
					Subquery = new QueryBuilder2(q, true);
				}
				else
				{
					parseJoinedTable(q, foundTables, tableAlias, commaParsedAfterFrom);
				}
				if (q.PeekToken().Equals(")"))
				{
					q.ReadToken();
				}
			}

			//  need to be able to distinguish between FROM table1 INNER JOIN table2 and FROM table1,  table2
			while (ParseSelectItem(q, foundTables, tableAlias, commaParsedAfterFrom))
			{
				// A table reached through a comma is recorded as a NATURAL join; the flag is
				// cleared after every table so the next one is judged alone.
				if (commaParsedAfterFrom[0])
				{
					JoinClause join = new JoinClause();

					join.m_joinType = "NATURAL";
					join.m_operandTable = (foundTables.Count() > 0 ? foundTables.Last() : Token.Empty);
					join.m_tableName = join.m_operandTable.Equals(Token.Empty) ? "" : join.m_operandTable.Text;
					join.m_tableAlias = (tableAlias.Count() > 0 ? tableAlias.Last() : "");
					joinClauses.Add(join);
				}
				commaParsedAfterFrom[0] = false;
			}
		}

		private void parseJoinedTable(SqlTokenizer q, ExpressionStack<Token> foundTables, ExpressionStack<string> tableAlias, bool[] commaParsedAfterFrom)
		{
			// ParseCount tracks the parenthesis depth: raised on entry and lowered only when the
			// matching ")" is read.
			q.ParseCount++;
			while (true)
			{
				ParseTableSource(q, foundTables, tableAlias, commaParsedAfterFrom);
				Token t = q.PeekToken();
				// Running out of tokens before ")" means the group was never closed.
				if (t.IsEmpty())
				{
					throw q.CreateError(ErrorFactory.FormatMessage("Missing closing parenthesis.", new object[0]));
				}
				if (t.Equals(")"))
				{
					q.ReadToken();
					q.ParseCount--;
					break;
				}
			}
		}

		/// <summary>
		/// Parses one table of the FROM list with its optional alias. </summary>
		/// <returns> true if a table was parsed; false at the end of the table list </returns>
		public bool ParseSelectItem(SqlTokenizer q, ExpressionStack<Token> foundTables, ExpressionStack<string> tableAlias, bool[] commaParsedAfterFrom)
		{
			Token tok = q.PeekToken();

			if (IsJoinType(tok))
			{
				ParseJoin(q, foundTables, tableAlias, commaParsedAfterFrom);
				tok = q.PeekToken();
			}

			if (tok.Equals(","))
			{
				q.ReadToken();
				tok = q.PeekToken();
				commaParsedAfterFrom[0] = true;

				// A comma must be followed by another table; "FROM a," or "FROM a, WHERE" is
				// rejected.
				if (tok.IsEmpty() || IsClauseEnd(tok))
				{
					throw q.CreateError(ErrorFactory.FormatMessage("Syntax error near [{0}]", new object[] { tok }));
				}
			}

			if (IsClauseEnd(tok))
			{
				return false;
			}

			if (tok.Equals(Token.CloseBrace))
			{
				q.ReadToken();
				return false;
			}

			Token table = tok;
			string alias = "";
			q.ReadToken();
			tok = q.PeekToken();
			if (tok.Equals("AS"))
			{
				q.ReadToken();
				tok = q.PeekToken();
			}
			// The token after the table is an alias unless it is a comma, a clause end or a join
			// keyword. It must be an identifier or a string.
			if (!(tok.Equals(",")) && !(IsClauseEnd(tok)) && !(IsJoinType(tok)))
			{
				if (IsValidIdentifier(tok) == false)
				{
					throw q.CreateError(ErrorFactory.FormatMessage("Syntax error near [{0}]", new object[] { q.CurrentToken() }));
				}
				alias = tok.Text;
				q.ReadToken();
			}

			// Catches an AS that was read as the alias itself, as in "a AS AS".
			if (q.CurrentToken().Equals("AS"))
			{
				throw q.CreateError(ErrorFactory.FormatMessage("Syntax error near [{0}]", new object[] { q.CurrentToken() }));
			}
			tok = q.PeekToken();

			// After a table and optional alias only a comma, a clause end or a join may follow, so
			// "FROM a b c" fails here.
			if (!(tok.Equals(",")) && !(IsClauseEnd(tok)) && !(IsJoinType(tok)))
			{
				throw q.CreateError(ErrorFactory.FormatMessage("Syntax error near [{0}]", new object[] { tok }));
			}

			// Keyed by table name, so a table listed twice keeps only its last alias.
			tableAliases.Put(table.Text, alias);
			aliasExpressions.Put(table.Text, table);
			if (!string.IsNullOrEmpty(alias))
			{
				this.columnAliases.Put(alias, table.Text);
			}
			tableAlias.Push(alias);
			foundTables.Push(table);
			return true;
		}

		private bool IsJoinType(Token tok)
		{
			return tok.IsKeyword("JOIN") || tok.IsKeyword("INNER") || tok.IsKeyword("OUTER") || tok.IsKeyword("LEFT") || tok.IsKeyword("RIGHT") || tok.IsKeyword("CROSS") || tok.IsKeyword("FULL");
		}

		private bool IsClauseEnd(Token tok)
		{
			// ON and ")" also end a table, so a join condition or the close of a subquery or group
			// stops the table list.
			return tok.IsEmpty() || tok.IsKeyword("WHERE") || tok.IsKeyword("LIMIT") || tok.Kind == TokenKind.SEMI || tok.IsKeyword("GROUP") || tok.IsKeyword("ORDER") || tok.IsKeyword("HAVING") || tok.Equals("ON") || tok.Equals(")");
		}

		/// <summary>
		/// Determines if the given token can be used as a table alias. </summary>
		/// <param name="t">        The token to examine </param>
		/// <returns> true if the token is an identifier or a string; false otherwise </returns>
		private bool IsValidIdentifier(Token t)
		{
			return t.Kind == TokenKind.IDENTIFIER || t.Kind == TokenKind.STRING;
		}

		/// <summary>
		/// Parses an (optional) ORDER BY clause. This clause is composed of a list of
		/// columns and order directions (i.e. colname [direction], colname2 [direction], ...)
		/// </summary>
		/// <param name="q">        The tokenizer for the current query. </param>
		public void ParseOrderBy(SqlTokenizer q, bool isSubselect)
		{
			// ORDER BY tok
			Token tok = q.CurrentToken();

			// Ignore no ORDER BY.
			if (tok.IsEmpty())
			{
				return;
			}
			else if (!tok.Equals("ORDER"))
			{
				throw q.CreateError(ErrorFactory.FormatMessage("Expected ORDER. Found: {0}", new object[] { tok }));
			}
			else
			{
				// Parse "BY".
				q.ExpectKeyword("BY");

				// Make sure that we have an identifier.
				Token sortCol = q.ReadToken();
				if (sortCol.IsEmpty())
				{
					throw q.CreateError(ErrorFactory.FormatMessage("Expected identifier but found {0} with value {1} instead.", new object[] { sortCol.Kind, sortCol.Text }));
				}

				bool starPresent = false;

				// Check to see that we have a star, if we do, then no requirement to check the list
				Enumerator2<ColumnAssignment> selectFields = selectItems.GetIterator();
				try
				{
					while (selectFields.MoveNext())
					{
						ColumnAssignment selectField = selectFields.Current;
						if (selectField.ColumnName != null && selectField.ColumnName.Equals("*"))
						{
							starPresent = true;
							break;
						}
					}
				}
				finally
				{
					if (selectFields != null)
					{
						((IDisposable)selectFields).Dispose();
					}
				}

				OrderItem tempSortField;

				// Get a list of sorts.
				while (true)
				{
					tempSortField = ParseOrderableItemReExpanded(q);

					// A numeric sort key names a select-list column by position, starting at 1:
					// "ORDER BY 2" with three columns sorts by the second. With "*" the position
					// cannot be resolved and stays as written.
					if (tempSortField.m_token != null && tempSortField.m_token.Kind == TokenKind.NUMBER && starPresent == false)
					{
						// A number refers to a column of the select list by its position.
						bool[] isvalidint = new bool[1];
						int index = ParseInt(tempSortField.m_token, isvalidint);
						if (isvalidint[0] == false)
						{
							throw q.CreateError(ErrorFactory.FormatMessage("Expected a number or ','. Found '{0}' instead.", new object[] { tempSortField.m_token.Text }));
						}

						if (index > 0 && index <= selectItems.Size())
						{
							ColumnAssignment tempNewColRef = selectItems.Get(index - 1);
							tempSortField.m_name = tempNewColRef.ColumnName;
						}
						else
						{
							throw q.CreateError(ErrorFactory.FormatMessage("Index out of range: The index must be between 1 and {0}.", new object[] { selectItems.Size() }));
						}
					}

					tableReferences.Add(tempSortField);

					// Check for the next ','
					tok = q.CurrentToken();
					if (tok.IsEmpty())
					{
						break;
					}

					string tempTokenValue = tok.Text;
					if (StringHelper.EqualsIgnoreCase(tempTokenValue, ","))
					{
						q.ReadToken();
					}

					// Stop parsing the order clause?
					else if (!(StringHelper.EqualsIgnoreCase(tempTokenValue, "GROUP") && tok.Quoted == false) && !(StringHelper.EqualsIgnoreCase(tempTokenValue, "LIMIT") && tok.Quoted == false) && !(isSubselect && StringHelper.EqualsIgnoreCase(tempTokenValue, ")") && tok.Quoted == false) && !((tok.Kind) == TokenKind.SEMI))
					{
						// No...what'cha got here.
						throw q.CreateError(ErrorFactory.FormatMessage("Expected a column name or ','. Found '{0}' instead.", new object[] { tok }));
					}
					else
					{
						break;
					}
				}
			}
		}

		private OrderItem ParseOrderableItemReExpanded(SqlTokenizer q)
		{
			Token column = q.CurrentToken();
			SortDirection sortOrderDirection = SortDirection.ASCENDING;
			// Reads past the column; the direction keyword is read past only when present, so the
			// current token is then whatever follows the item.
			Token direction = q.ReadToken();

			if (direction.Equals("ASC"))
			{
				sortOrderDirection = SortDirection.ASCENDING;
				q.ReadToken();
			}
			else if (direction.Equals("DESC"))
			{
				sortOrderDirection = SortDirection.DESCENDING;
				q.ReadToken();
			}
			// else no direction specified by the user (for example, FROM CSUSERS ORDER BY userName)

			return new OrderItem(column, sortOrderDirection);
		}

		/// <summary>
		/// Parses a SQL SELECT query's TOP clause from the given tokenizer.
		/// Expects a query of the form [TOP (x)] where x is an integer
		/// representing the operand to the TOP operator. This is only
		/// applicable for SELECT queries.
		/// </summary>
		/// <param name="q"> The tokenizer to pull TOP out of. Expects to begin
		///   processing at a TOP token, exactly. </param>
		private void ParseTop(SqlTokenizer q)
		{
			ParseNumber(q, "TOP");
		}

		/// <summary>
		/// Parses a SQL SELECT query's LIMIT clause from the given tokenizer.
		/// Expects a query of the form [LIMIT x [, y]] where x and y are
		/// integer constants. This is only applicable for SELECT queries.
		/// </summary>
		/// <param name="q"> The tokenizer to pull LIMIT out of. Expects to begin
		///   processing at a LIMIT token. </param>
		private void parseLimitClause(SqlTokenizer q)
		{
			ParseNumber(q, "LIMIT");
		}

		private void ParseNumber(SqlTokenizer q, string strtoken)
		{
			// LIMIT tok
			Token tok = q.CurrentToken();

			// Expect a limit/top clause.
			if (tok.IsEmpty())
			{
				// There's no limit, return.
				return;
			}
			else if (!tok.Equals(strtoken))
			{
				// BAIL: Expected a limit/top clause.
				throw q.CreateError(ErrorFactory.FormatMessage("Expected {0}. Found: {1}", new object[] { strtoken, tok.Text }));
			}

			// Parse: number
			Token first = q.ReadToken();

			// Also takes the count in parentheses, as in "TOP (5)".
			if (first.Kind == TokenKind.SYMBOL && first.Equals("("))
			{
				first = q.ReadToken();
				q.ExpectToken(")");
			}

			bool[] isvalidint = new bool[1];
			int top = ParseInt(first, isvalidint);

			int actualTop = top;
			if (isvalidint[0] == false)
			{
				throw q.CreateError(ErrorFactory.FormatMessage("Expected a number or ','. Found '{0}' instead.", new object[] { first.Text }));
			}

			// The position is saved so that when no ", number" follows, the extra token is given
			// back for the next clause.
			int savePosition = q.GetPosition();
			Token second = q.ReadToken();
			// Parse: , number
			if (second.Equals(","))
			{
				first = q.ReadToken();
				actualTop = ParseInt(first, isvalidint);
				if (isvalidint[0] == false)
				{
					throw q.CreateError(ErrorFactory.FormatMessage("Expected a number or ','. Found '{0}' instead.", new object[] { first.Text }));
				}
				// With two numbers the first is the offset and the second the count: "LIMIT 10, 5"
				// gives offsetCount 10 and topCount 5.
				offsetCount = top;
			}
			else
			{
				while (q.GetPosition() > savePosition)
				{
					q.Backtrack();
				}
			}
			topCount = actualTop;
		}

		/// <summary>
		/// Parse the given token for an integer value </summary>
		/// <param name="input"> The input to parse </param>
		/// <param name="isvalidint"> A reference boolean that this value is true if the input specified was in fact a valid int </param>
		/// <returns> a int specified by the input; -1 if an invalid input is given </returns>
		private int ParseInt(Token input, bool[] isvalidint)
		{
			// Returns -1 with the flag false for a non-number or unparsable text, for example a
			// value past int range, which throws OverflowException rather than FormatException.
			int retVal = -1;
			isvalidint[0] = false;
			try
			{
				if (input.Kind == TokenKind.NUMBER)
				{
					retVal = int.Parse(input.Text);
					isvalidint[0] = true;
				}
			}
			catch (FormatException)
			{
			}
			return retVal;
		}

		/// <summary>
		/// Parses a "HAVING" clause in the given tokenizer. </summary>
		/// <param name="q"> - The tokenizer to parse a HAVING clause from. </param>
		private void parseHavingClause(SqlTokenizer q)
		{
			Token tok = q.CurrentToken();
			if (!tok.Equals("HAVING"))
			{
				throw ErrorFactory.CreateException("QueryException", "Expected HAVING. Found: {0}", new object[] { tok });
			}
			havingCondition = ParseCriteria(q);
		}

		/// <summary>
		/// Parses a GROUP BY clause. This looks like the following:
		/// [GROUP BY colName (, colName)*]
		/// </summary>
		/// <param name="q">        The tokenizer to parse from. </param>
		private void parseGroupByClause(SqlTokenizer q, bool isSubselect)
		{
			Token tok = q.CurrentToken();

			if (tok.IsEmpty())
			{
				return;
			}
			else if (!tok.Equals("GROUP"))
			{
				throw q.CreateError(ErrorFactory.FormatMessage("Expected GROUP. Found: {0}", new object[] { tok }));
			}
			q.ExpectKeyword("BY");

			while (true)
			{
				// Each GROUP BY item must be a single identifier; expressions are not accepted.
				orderByItems.Add(q.ReadIdentifier());
				tok = q.ReadToken();
				if (tok.IsEmpty())
				{
					break;
				}
				else if (tok.Equals(","))
				{
					continue;
				}
				// Stop parsing the group clause?
				else
				{
					// Unquoted ORDER, HAVING, LIMIT, or ")" in a subselect end the list; a
					// semicolon ends it even when quoted.
					bool colParseFinished = (isSubselect && tok.Equals(")")) || tok.Equals("LIMIT") || tok.Equals("HAVING") || tok.Equals("ORDER");
					colParseFinished = colParseFinished && tok.Quoted == false;
					colParseFinished = colParseFinished || (tok.Kind == TokenKind.SEMI);
					if (colParseFinished)
					{
						break;
					}
					else
					{
						throw q.CreateError(ErrorFactory.FormatMessage("Expected a column name or ','. Found '{0}' instead.", new object[] { tok }));
					}
				}
			}
		}
	}
}
