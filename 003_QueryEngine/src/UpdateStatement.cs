/*
 * Parses and holds an UPDATE statement in its token constructor. The target table comes first.
 * Then comes either a parenthesized column list assigned from a subquery, or a list of column =
 * expression assignments followed by WHERE handling. Clone deep-copies the parsed columns, the
 * optional source query and the WHERE condition.
 */
using System;
namespace QueryEngine
{
	internal class UpdateStatement : ISqlExpression
	{
		private IQueryTarget sourceQuery;

		private ExpressionList<NamedExpression> columns;

		private Condition whereClause;

		public UpdateStatement(IQueryTranslator translator) : base(translator)
		{
		}

		public UpdateStatement(AggregateFormatter tokens, IQueryTranslator translator) : base(translator)
		{
			tokens.y();
			ParseTableName(tokens);
			SqlToken token = tokens.I();
			// SET is optional; the next token decides between the two forms.
			if (token.Equals("SET"))
			{
				tokens.y();
				token = tokens.I();
			}
			if (token.Equals("("))
			{
				tokens.y();
				columns = ParameterKind.y(tokens, this);
				tokens.E(SqlToken.CloseParen.Text);
				if (tokens.I().Equals("="))
				{
					tokens.y();
				}
				// Without a subquery after the column list, sourceQuery stays null and only the
				// columns are kept. This form parses no WHERE clause.
				if (ParameterKind.G(tokens))
				{
					sourceQuery = ParameterKind.D(tokens, translator);
					// The lists must line up by position. For example, (a, b) = SELECT x FROM t
					// fails here with 1 column against 2, and a "*" at any position on either side
					// is rejected below.
					if (sourceQuery.GetColumns().r() != columns.r())
					{
						throw tokens.Di(ErrorFactory2.v("SQL column count does not match.", new object[0]));
					}
					for (int i = 0; i < columns.r(); i++)
					{
						if (columns.E(i).Name().Equals("*") || sourceQuery.GetColumns().E(i).Name().Equals("*"))
						{
							throw ErrorFactory2.I("QueryException", "Column name '*' cannot be used for UPDATE-SELECT query.", new object[0]);
						}
					}
				}
			}
			else
			{
				ParseAssignments(tokens);
				whereClause = ParameterKind.a(tokens, this);
				ParameterKind.q(this, tokens);
			}
		}

		public override void Accept(IVisitor visitor)
		{
		}

		public override ExpressionList<NamedExpression> GetColumns()
		{
			ExpressionList<NamedExpression> result;
			if (columns != null)
			{
				result = columns;
			}
			else
			{
				// Falls back to the inherited column list when none was parsed or set.
				result = base.GetColumns();
			}
			return result;
		}

		public override void SetColumns(ExpressionList<NamedExpression> columnList)
		{
			columns = columnList;
		}

		public override Condition GetWhereClause()
		{
			return whereClause;
		}

		public override void SetWhereClause(Condition condition)
		{
			whereClause = condition;
		}

		public override void AddWhereCondition(Condition condition)
		{
			if (whereClause == null)
			{
				whereClause = condition;
				return;
			}
			whereClause = new LogicalCondition(whereClause, LogicalOperator.And, condition);
		}

		public IQueryTarget GetSourceQuery()
		{
			return sourceQuery;
		}

		public override object Clone()
		{
			UpdateStatement copy = new UpdateStatement(null);
			copy.CopyFrom(this);
			return copy;
		}

		protected override void CopyFrom(ISqlExpression other)
		{
			base.CopyFrom(other);
			UpdateStatement obj = (UpdateStatement)other;
			sourceQuery = ((obj.sourceQuery != null) ? ((IQueryTarget)obj.sourceQuery.Clone()) : null);
			columns = ((obj.columns != null) ? ((ExpressionList<NamedExpression>)obj.columns.Clone()) : null);
			whereClause = ((obj.whereClause != null) ? ((Condition)obj.whereClause.Clone()) : null);
		}

		private void ParseTableName(AggregateFormatter tokens)
		{
			string[] array = ParameterKind.B(tokens);
			// Index 2 of ParameterKind.B's result is the table name, and an Hs hit on it raises
			// the premature-end error. Indices 0 and 1 fill the catalog and schema slots, and the
			// name doubles as the alias.
			if (MetadataHelper.Hs(array[2]))
			{
				throw tokens.Di(ErrorFactory2.v("Expected table name but statement ended prematurely.", new object[0]));
			}
			bmu = array[2];
			bmv = new TableReference2(array[0], array[1], bmu, bmu);
		}

		private void ParseAssignments(AggregateFormatter tokens)
		{
			columns = new ExpressionList<NamedExpression>();
			// Each pass reads a column name, requires "=", parses the value and wraps both in a
			// CommandType; a following "," continues the loop. SET a = 1, b = 2 yields two
			// entries.
			while (true)
			{
				string columnName = tokens.y().Text;
				tokens.E("=");
				SqlExpression value = ParameterKind.U(tokens, this);
				CommandType assignment = new CommandType(columnName, value);
				columns.Add(assignment);
				SqlToken token = tokens.I();
				if (!token.Equals(","))
				{
					break;
				}
				tokens.y();
			}
		}
	}
}
