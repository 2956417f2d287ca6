/*
 * Parses and represents MERGE INTO target USING source ON condition, followed by WHEN MATCHED THEN
 * UPDATE or DELETE and WHEN NOT MATCHED THEN INSERT branches. The constructor reads the target and
 * source table references, each with an optional AS alias that defaults to the table name. It then
 * reads the ON condition, then the branches in order into clauses. Branch parsing uses Prepend to
 * give sub-parsers the keywords they expect, and the lookahead helpers put the reader back where
 * they found it.
 */
using System;

namespace QueryEngine
{
	internal class MergeStatement2 : IQueryNode
	{
		public MergeStatement2(SqlDialect2 dialect)	: base(dialect)
		{
		}

		public MergeStatement2(TokenReader reader, SqlDialect2 dialect)	: base(dialect)
		{
			if (reader.HasMoreTokens())
			{
				throw reader.CreateError(ErrorFactory2.FormatMessage("Empty statement.", new object[]
				{
					reader.HasMoreTokens()
				}));
			}
			// Skips the leading token. Prepending INTO lets ParseTableReference read the target
			// the same way it does for INSERT.
			reader.ReadToken();
			reader.Prepend("INTO");
			QueryField target = NodeParser.ParseTableReference(reader, this.dialect);
			this.schema = target.GetColumnName();
			// The target keeps its column name as schema and uses the AS alias, or the name when
			// no alias is given. Example: MERGE INTO t AS x gives alias x, and MERGE INTO t gives
			// alias t.
			this.table = new QueryField(target.GetSchemaName(), target.GetTableName(), target.GetColumnName(), MergeStatement2.ReadAlias(reader, target.GetColumnName()));
			if (StringUtil.IsNullOrEmpty(this.table.GetColumnName()))
			{
				throw reader.CreateError(ErrorFactory2.FormatMessage("Expected table name but statement ended prematurely.", new object[0]));
			}
			reader.Prepend("USING");
			QueryField using2 = NodeParser.ParseTableReference(reader, this.dialect);
			// The source gets the same treatment: its alias comes from AS or defaults to its name,
			// and an empty name is an error.
			this.source = new QueryField(using2.GetSchemaName(), using2.GetTableName(), using2.GetColumnName(), MergeStatement2.ReadAlias(reader, using2.GetColumnName()));
			if (StringUtil.IsNullOrEmpty(this.source.GetColumnName()))
			{
				throw reader.CreateError(ErrorFactory2.FormatMessage("Expected table name but statement ended prematurely.", new object[0]));
			}
			reader.Prepend("ON");
			// The ON condition is turned into an Expression by ParseOnCondition before any branch
			// is read.
			this.onCondition = MergeStatement2.ParseOnCondition(reader, this);
			this.ParseClauses(reader);
		}

		public void SetClauses(ColumnList<MergeClause> clauses)
		{
			this.clauses = clauses;
		}

		public QueryField GetSource()
		{
			return this.source;
		}

		public Expression GetOnCondition()
		{
			return this.onCondition;
		}

		public ColumnList<MergeClause> GetClauses()
		{
			return this.clauses;
		}

		/// <summary>
		/// Visits the source, then the condition, then the columns of each UPDATE and INSERT
		/// branch; DELETE branches add nothing.
		/// </summary>
		public override void Accept(IVisitor visitor)
		{
			this.source.Accept(visitor);
			this.onCondition.Accept(visitor);
			using (ItemSequence<MergeClause> enumerator = this.clauses.GetItemEnumerator())
			{
				while (enumerator.MoveNext())
				{
					MergeClause clause = enumerator.Current;
					ColumnList<ColumnBase> columns = null;
					if (clause is UpdateClause)
					{
						columns = ((UpdateClause)clause).GetAssignments();
					}
					else if (clause is InsertClause)
					{
						columns = ((InsertClause)clause).GetValues();
					}
					if (columns != null)
					{
						using (ItemSequence<ColumnBase> enumerator2 = columns.GetItemEnumerator())
						{
							while (enumerator2.MoveNext())
							{
								enumerator2.Current.Accept(visitor);
							}
						}
					}
				}
			}
		}

		public override object GetValue()
		{
			object obj = new MergeStatement2(null);
			((MergeStatement2)obj).CopyFrom(this);
			return obj;
		}

		protected override void CopyFrom(IQueryNode other)
		{
			base.CopyFrom(other);
			MergeStatement2 merge = (MergeStatement2)other;
			// Source and condition are cloned directly. Each branch is rebuilt by kind with a
			// cloned column list and appended to the new instance's list, which starts empty.
			this.source = (QueryField)merge.source.GetValue();
			this.onCondition = (Expression)merge.onCondition.GetValue();
			using (ItemSequence<MergeClause> enumerator = merge.clauses.GetItemEnumerator())
			{
				while (enumerator.MoveNext())
				{
					MergeClause clause = enumerator.Current;
					MergeClause copy = null;
					if (clause.GetKind() == ClauseKind.Update)
					{
						ColumnList<ColumnBase> assignments = ((UpdateClause)clause).GetAssignments();
						copy = new UpdateClause((ColumnList<ColumnBase>)assignments.GetValue());
					}
					else if (clause.GetKind() == ClauseKind.Insert)
					{
						ColumnList<ColumnBase> values = ((InsertClause)clause).GetValues();
						copy = new InsertClause((ColumnList<ColumnBase>)values.GetValue());
					}
					else if (clause.GetKind() == ClauseKind.Delete)
					{
						copy = new DeleteClause();
					}
					this.clauses.Add(copy);
				}
			}
		}

		/// <summary>
		/// Order matters: aliases are checked before table names, and the source before the target,
		/// all ignoring case. Example: with source s AS t and target t, the name t returns the
		/// source. Names that match nothing go to the base lookup.
		/// </summary>
		public override QueryField FindTableRef(string name)
		{
			QueryField source = this.GetSource();
			QueryField target = this.GetTable();
			QueryField result;
			if (StringUtil.EqualsIgnoreCase(source.GetAlias(), name))
			{
				result = source;
			}
			else if (StringUtil.EqualsIgnoreCase(target.GetAlias(), name))
			{
				result = target;
			}
			else if (StringUtil.EqualsIgnoreCase(source.GetColumnName(), name))
			{
				result = source;
			}
			else if (StringUtil.EqualsIgnoreCase(target.GetColumnName(), name))
			{
				result = target;
			}
			else
			{
				result = base.FindTableRef(name);
			}
			return result;
		}

		private void ParseClauses(TokenReader reader)
		{
			// Loops until the next token is empty. Each pass must start a WHEN MATCHED THEN or
			// WHEN NOT MATCHED THEN branch, otherwise a syntax error is raised.
			while (!reader.PeekToken().IsEmpty())
			{
				if (MergeStatement2.IsWhenMatched(reader))
				{
					// Consumes WHEN, MATCHED and THEN; the fourth token must be DELETE or UPDATE.
					reader.ReadToken();
					reader.ReadToken();
					reader.ReadToken();
					SqlToken token = reader.ReadToken();
					if (token.TextEquals("DELETE"))
					{
						this.clauses.Add(new DeleteClause());
					}
					else
					{
						if (!token.TextEquals("UPDATE"))
						{
							throw reader.CreateError(ErrorFactory2.FormatMessage("Syntax error near [{0}]", new object[]
							{
								reader.GetPosition()
							}));
						}
						// The assignments after UPDATE are parsed as a comma-separated list of
						// column = value pairs.
						reader.Prepend("SET");
						ColumnList<ColumnBase> assignments = MergeStatement2.ParseAssignments(reader, this);
						this.clauses.Add(new UpdateClause(assignments));
					}
				}
				else
				{
					if (!MergeStatement2.IsWhenNotMatched(reader))
					{
						throw reader.CreateError(ErrorFactory2.FormatMessage("Syntax error near [{0}]", new object[]
						{
							reader.GetPosition()
						}));
					}
					// Consumes WHEN, NOT, MATCHED and THEN, then prepends tokens so the column
					// list and the values parse as parenthesized lists. The values are written
					// into the column entries rather than stored separately.
					reader.ReadToken();
					reader.ReadToken();
					reader.ReadToken();
					reader.ReadToken();
					reader.Prepend("INSERT");
					reader.Prepend("(");
					ColumnList<ColumnBase> columns = NodeParser.ParseColumnList(reader, this);
					reader.Prepend(")");
					reader.Prepend("VALUES");
					reader.Prepend("(");
					MergeStatement2.ParseInsertValues(reader, columns, this);
					reader.Prepend(")");
					this.clauses.Add(new InsertClause(columns));
				}
			}
		}

		/// <summary>
		/// Returns the token after AS and consumes both tokens; without AS it returns defaultAlias
		/// and consumes nothing.
		/// </summary>
		private static string ReadAlias(TokenReader reader, string defaultAlias)
		{
			string result;
			if (reader.PeekToken().TextEquals("AS"))
			{
				reader.ReadToken();
				result = reader.ReadToken().text;
			}
			else
			{
				result = defaultAlias;
			}
			return result;
		}

		/// <summary>
		/// A false boolean literal becomes a False leaf. A true literal, like any other
		/// non-Expression, is wrapped as a predicate compared with true.
		/// </summary>
		private static Expression ParseOnCondition(TokenReader reader, IQueryNode node)
		{
			ExpressionBase expression = NodeParser.ParseExpression(reader, node);
			if (expression is ColumnRef && expression.GetToken().GetKind() == ValueKind2.Boolean)
			{
				if (!expression.GetToken().ToBool(true))
				{
					expression = new LeafExpression(null, AtomKind.False, null);
				}
			}
			if (!(expression is Expression))
			{
				expression = new LeafExpression(expression, AtomKind.Predicate, "PREDICT TRUE", new ColumnRef(ColumnMeta.GetTrue()));
			}
			return (Expression)expression;
		}

		/// <summary>
		/// Each assignment is parsed as a whole expression. It must be a LeafExpression of kind
		/// Equal whose left side is a ResultColumn, and it is stored as a ResultColumn with that
		/// column's table and alias holding the right side. Example: a = 1, b = c yields two
		/// entries. Error text uses the token peeked before parsing.
		/// </summary>
		private static ColumnList<ColumnBase> ParseAssignments(TokenReader reader, IQueryNode node)
		{
			ColumnList<ColumnBase> assignments = new ColumnList<ColumnBase>();
			SqlToken token;
			for (;;)
			{
				token = reader.PeekToken();
				ExpressionBase expression = NodeParser.ParseExpression(reader, node);
				if (!(expression is LeafExpression) || !(((LeafExpression)expression).GetLeft() is ResultColumn))
				{
					throw reader.CreateError(ErrorFactory2.FormatMessage("Expected a column name or ','. Found '{0}' instead.", new object[]
					{
						token.text
					}));
				}
				if (((LeafExpression)expression).GetKind() != AtomKind.Equal)
				{
					throw reader.CreateError(ErrorFactory2.FormatMessage("Expected '=' but found '{0}'.", new object[]
					{
						((LeafExpression)expression).GetOperatorText()
					}));
				}
				ResultColumn column = (ResultColumn)((LeafExpression)expression).GetLeft();
				ExpressionBase rhs = ((LeafExpression)expression).GetRight();
				assignments.Add(new ResultColumn(column.GetTable(), column.GetAlias(), rhs));
				if (!reader.PeekToken().TextEquals(","))
				{
					break;
				}
				reader.ReadToken();
			}
			return assignments;
		}

		/// <summary>
		/// Assigns values to the columns by position, replacing each entry with a ResultColumn that
		/// holds its value. More values than columns raise the mismatch error, and an empty column
		/// list fails on the first value. Fewer values leave the remaining entries unchanged.
		/// </summary>
		private static void ParseInsertValues(TokenReader reader, ColumnList<ColumnBase> columns, IQueryNode node)
		{
			int num = 0;
			for (;;)
			{
				if (num >= columns.GetCount())
				{
					throw reader.CreateError(ErrorFactory2.FormatMessage("VALUES clause does not match with columns list.", new object[0]));
				}
				ExpressionBase value = NodeParser.ParseExpression(reader, node);
				if (value == null)
				{
					throw reader.CreateError(ErrorFactory2.FormatMessage("Expected value but statement ended prematurely.", new object[0]));
				}
				if (columns.GetCount() > 0)
				{
					ResultColumn column = (ResultColumn)columns.GetItemAt(num);
					column = new ResultColumn(column.GetTable(), column.GetAlias(), value);
					columns.SetItemAt(num, column);
				}
				num++;
				if (!reader.PeekToken().TextEquals(","))
				{
					break;
				}
				reader.ReadToken();
			}
		}

		/// <summary>
		/// When it reads ahead, it restores the saved position afterward, so the reader is left
		/// where it was whatever the result.
		/// </summary>
		private static bool IsWhenMatched(TokenReader reader)
		{
			bool result = false;
			if (reader != null && !reader.HasMoreTokens())
			{
				int position = reader.GetPosition();
				if (reader.ReadToken().TextEquals("WHEN") && reader.ReadToken().TextEquals("MATCHED") && reader.ReadToken().TextEquals("THEN"))
				{
					result = true;
				}
				reader.SetPosition(position);
			}
			return result;
		}

		/// <summary>
		/// Same lookahead as IsWhenMatched with one more token, NOT; the position is restored the
		/// same way.
		/// </summary>
		private static bool IsWhenNotMatched(TokenReader reader)
		{
			bool result = false;
			if (reader != null && !reader.HasMoreTokens())
			{
				int position = reader.GetPosition();
				if (reader.ReadToken().TextEquals("WHEN") && reader.ReadToken().TextEquals("NOT") && reader.ReadToken().TextEquals("MATCHED") && reader.ReadToken().TextEquals("THEN"))
				{
					result = true;
				}
				reader.SetPosition(position);
			}
			return result;
		}

		private QueryField source;

		private Expression onCondition;

		/// <summary>
		/// Starts empty; the parser and CopyFrom append to it.
		/// </summary>
		private ColumnList<MergeClause> clauses = new ColumnList<MergeClause>();
	}
}
