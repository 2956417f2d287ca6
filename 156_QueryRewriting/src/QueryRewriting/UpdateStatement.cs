/*
 * Parses and holds an UPDATE statement. The constructor reads the target table, then takes one of
 * two forms. One form is a column=value list followed by optional from-clause, FROM tables, WHERE
 * and hints. The other is a parenthesised column list that may be filled from a SELECT. The parsed
 * parts live in private fields that override QueryNode's assignment and condition accessors;
 * Accept walks them in a fixed order, and Clone deep-copies them through CopyFrom.
 */
using System;

namespace QueryRewriting
{
	public class UpdateStatement : QueryNode
	{
		private ColumnSetNode sourceSelect;

		private ExpressionList<Expression2> assignments;

		private PredicateNode condition;

		private FromClause fromClause;

		/// <summary>
		/// Starts as an empty list and is replaced only when a FROM table list is parsed.
		/// </summary>
		private ExpressionList<SelectQuery> fromTables = new ExpressionList<SelectQuery>();

		public UpdateStatement(ConnectionOptions options) : base(options)
		{
		}

		public FromClause GetFromClause()
		{
			FromClause result = this.fromClause;
			return result;
		}

		public UpdateStatement(TokenCursor cursor, ConnectionOptions options) : base(options)
		{
			// Consumes the leading statement keyword so that ParseTableName starts at the table
			// reference.
			cursor.NextToken();
			this.ParseTableName(cursor);
			Token token = cursor.PeekToken();
			// After SET, a "(" chooses the column-list form; anything else is read as column=value
			// pairs.
			bool flag = token.Matches("SET");
			if (flag)
			{
				cursor.NextToken();
				token = cursor.PeekToken();
				flag = token.Matches(Token.OpenParen.Text);
				if (flag)
				{
					this.ParseColumnListAssignment(cursor, options);
				}
				else
				{
					this.ParseAssignments(cursor);
					// The order matters: from-clause, optional FROM tables, WHERE, then hints,
					// each reading from where the previous one stopped.
					this.fromClause = ColumnBinding.ParseFromClause(cursor, this);
					token = cursor.PeekToken();
					flag = token.Matches("FROM");
					if (flag)
					{
						cursor.NextToken();
						// A throwaway SelectNode is used only to collect the parsed FROM tables
						// through ParseTableList; just its table list is kept.
						SelectNode selectNode = new SelectNode(null);
						ColumnBinding.ParseTableList(options, selectNode, cursor);
						this.fromTables = selectNode.GetTables();
					}
					this.condition = ColumnBinding.ParseWhere(cursor, this);
					ColumnBinding.ParseHints(this, cursor);
				}
			}
			else
			{
				// Without SET, only the parenthesised column-list form is accepted; any other
				// token raises a syntax error that quotes the token's text.
				flag = token.Matches(Token.OpenParen.Text);
				if (flag)
				{
					this.ParseColumnListAssignment(cursor, options);
				}
				else
				{
					TokenCursor errorCursor = cursor;
					string format = "Incorrect syntax near '{0}'.";
					object[] array = new object[1];
					array[0] = token.Text;
					throw errorCursor.CreateError(SqlErrors.FormatMessage(format, array));
				}
			}
		}

		/// <summary>
		/// Consumes "(", reads the columns and requires ")"; the "=" after it is optional. When a
		/// SELECT follows, its column count must equal the list's, e.g. (a, b) = SELECT x FROM t
		/// fails with one column against two. No position in either list may be "*". Nothing after
		/// the SELECT, such as WHERE, is read here.
		/// </summary>
		private void ParseColumnListAssignment(TokenCursor cursor, ConnectionOptions options)
		{
			cursor.NextToken();
			this.assignments = ColumnBinding.ParseColumnList(cursor, this);
			cursor.ExpectText(Token.CloseParen.Text);
			bool flag = cursor.PeekToken().Matches("=");
			if (flag)
			{
				cursor.NextToken();
			}
			flag = ColumnBinding.IsSelectAhead(cursor);
			if (flag)
			{
				this.sourceSelect = ColumnBinding.ParseSelect(cursor, options);
				flag = (this.sourceSelect.GetAssignments().Size() != this.assignments.Size());
				if (flag)
				{
					throw cursor.CreateError(SqlErrors.FormatMessage("SQL column count does not match.", new object[0]));
				}
				int index = 0;
				while (true)
				{
					flag = (index < this.assignments.Size());
					if (!flag)
					{
						break;
					}
					// Checks both lists position by position, so a "*" on either side at the same
					// index raises an error.
					flag = (!this.assignments.Get(index).GetName().Equals("*") && !this.sourceSelect.GetAssignments().Get(index).GetName().Equals("*"));
					if (!flag)
					{
						throw SqlErrors.CreateException("Column name '*' cannot be used for UPDATE-SELECT query.", new object[0]);
					}
					index++;
				}
			}
		}

		/// <summary>
		/// Visit order: the operation itself, the target table, each assignment, the condition,
		/// each FROM table, then the source SELECT. Visitors that depend on order see the SET
		/// expressions before the WHERE clause.
		/// </summary>
		public override void Accept(IVisitor visitor)
		{
			visitor.VisitOperation(this);
			visitor.VisitQuery(base.targetTable);
			ListEnumerator<Expression2> enumerator = this.assignments.Enumerate();
			bool flag;
			try
			{
				while (true)
				{
					flag = enumerator.MoveNext();
					if (!flag)
					{
						break;
					}
					Expression2 current = enumerator.Current;
					visitor.VisitNode(current);
				}
			}
			finally
			{
				// Enumerators are disposed in finally, so a visitor that throws still releases
				// them.
				flag = (enumerator != null);
				if (flag)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			visitor.VisitClause(this.condition);
			flag = (this.fromTables != null);
			if (flag)
			{
				ListEnumerator<SelectQuery> tableEnumerator = this.fromTables.Enumerate();
				try
				{
					while (true)
					{
						flag = tableEnumerator.MoveNext();
						if (!flag)
						{
							break;
						}
						SelectQuery table = tableEnumerator.Current;
						visitor.VisitQuery(table);
					}
				}
				finally
				{
					flag = (tableEnumerator != null);
					if (flag)
					{
						((IDisposable)tableEnumerator).Dispose();
					}
				}
			}
			flag = (this.sourceSelect != null);
			if (flag)
			{
				this.sourceSelect.Accept(visitor);
			}
		}

		/// <summary>
		/// Falls back to QueryNode's own list until an assignment list has been parsed or set.
		/// </summary>
		public override ExpressionList<Expression2> GetAssignments()
		{
			ExpressionList<Expression2> result;
			bool flag = this.assignments != null;
			if (flag)
			{
				result = this.assignments;
			}
			else
			{
				result = base.GetAssignments();
			}
			return result;
		}

		public override void SetAssignments(ExpressionList<Expression2> value)
		{
			this.assignments = value;
		}

		public override PredicateNode GetCondition()
		{
			PredicateNode result = this.condition;
			return result;
		}

		public override void SetCondition(PredicateNode value)
		{
			this.condition = value;
		}

		/// <summary>
		/// Combines with AND, keeping the existing condition on the left. With "a = 1" already set,
		/// adding "b = 2" gives LogicalCondition(a = 1, And, b = 2).
		/// </summary>
		public override void AddCondition(PredicateNode value)
		{
			bool flag = this.condition == null;
			if (flag)
			{
				this.condition = value;
			}
			else
			{
				this.condition = new LogicalCondition(this.condition, LogicalOperator.And, value);
			}
		}

		public ColumnSetNode GetSourceSelect()
		{
			ColumnSetNode result = this.sourceSelect;
			return result;
		}

		public ExpressionList<SelectQuery> GetFromTables()
		{
			ExpressionList<SelectQuery> result = this.fromTables;
			return result;
		}

		public override object Clone()
		{
			// Passes null options; CopyFrom then fills the base state and this class's fields from
			// the source.
			UpdateStatement statement = new UpdateStatement(null);
			statement.CopyFrom(this);
			object result = statement;
			return result;
		}

		protected override void CopyFrom(QueryNode node)
		{
			base.CopyFrom(node);
			UpdateStatement other = (UpdateStatement)node;
			// Each part is cloned so the copy can be rewritten without touching the original;
			// nulls stay null.
			this.sourceSelect = ((other.sourceSelect == null) ? null : ((ColumnSetNode)other.sourceSelect.Clone()));
			this.assignments = ((other.assignments == null) ? null : ((ExpressionList<Expression2>)other.assignments.Clone()));
			this.condition = ((other.condition == null) ? null : ((PredicateNode)other.condition.Clone()));
			this.fromTables = (ExpressionList<SelectQuery>)other.fromTables.Clone();
			this.fromClause = ((other.fromClause == null) ? null : ((FromClause)other.fromClause.Clone()));
		}

		/// <summary>
		/// Only catalog, schema and name are kept from the parsed reference; the target is rebuilt
		/// through the builder, so its alias defaults to the table name. An empty or missing name
		/// is treated as premature end of the statement.
		/// </summary>
		private void ParseTableName(TokenCursor cursor)
		{
			SelectQuery table = ColumnBinding.ParseTableReference(cursor, base.options);
			bool flag = StringUtil2.IsNullOrEmpty(table.GetName());
			if (flag)
			{
				throw cursor.CreateError(SqlErrors.FormatMessage("Expected table name but statement ended prematurely.", new object[0]));
			}
			base.tableName = table.GetName();
			base.targetTable = SelectQuery.StartQualified(table.GetCatalog(), table.GetSchema(), base.tableName).Build();
		}

		private void ParseAssignments(TokenCursor cursor)
		{
			this.assignments = new ExpressionList<Expression2>();
			while (true)
			{
				// The token is peeked before parsing so that an error can quote where the bad
				// expression began.
				Token token = cursor.PeekToken();
				Expression expression = ColumnBinding.ParseExpression(cursor, this);
				// Each item must be a binary expression with a column on the left, and its
				// operator must be Equal, so "a > 1" fails with the operator's text.
				bool flag = !(expression is BinaryExpression) || !(((BinaryExpression)expression).GetLeft() is ColumnReference);
				if (flag)
				{
					TokenCursor errorCursor = cursor;
					string format = "Expected column=value expression but found '{0}'.";
					object[] array = new object[1];
					array[0] = token.Text;
					throw errorCursor.CreateError(SqlErrors.FormatMessage(format, array));
				}
				flag = (((BinaryExpression)expression).GetOperator() != ConditionOperator.Equal);
				if (flag)
				{
					TokenCursor errorCursor2 = cursor;
					string format2 = "Expected '=' but found '{0}'.";
					object[] array2 = new object[1];
					array2[0] = ((BinaryExpression)expression).GetOperatorText();
					throw errorCursor2.CreateError(SqlErrors.FormatMessage(format2, array2));
				}
				BinaryExpression binary = (BinaryExpression)expression;
				ColumnReference column = (ColumnReference)binary.GetLeft();
				// Rebuilds the pair as a ColumnReference that carries the right-hand side as its
				// value, keeping the column's table qualifier.
				ColumnReference assignment = new ColumnReference(column.GetTableName(), column.GetName(), binary.GetRight());
				this.assignments.Add(assignment);
				token = cursor.PeekToken();
				// The loop continues only past a comma. For "a = 1, b = 2 WHERE ...", the result
				// is two assignments and the cursor stops at WHERE.
				flag = !token.Matches(",");
				if (flag)
				{
					break;
				}
				cursor.NextToken();
			}
		}
	}
}
