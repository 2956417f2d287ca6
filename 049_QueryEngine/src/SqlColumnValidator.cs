/*
 * Checks result columns in a query block against the fields of that block. VisitHint resets the
 * shared field list and runs every field of a QueryBlock through two TableCollectors built over
 * that same list, one using ParentColumnRule and one using ConditionColumnRule. VisitRoute and
 * ValidateItem then check columns against the list, recursing through routine arguments and
 * BinaryExpression2 operands. They throw an Unknown column error when nothing matches. Because the
 * list is instance state, VisitHint has to run before columns are checked.
 */
using System;
namespace QueryEngine
{
	internal sealed class SqlColumnValidator : IVisitor
	{
		private readonly ColumnList<QueryField> fields = new ColumnList<QueryField>();
		private readonly TableCollector parentCollector;
		private readonly TableCollector conditionCollector;
		public SqlColumnValidator()
		{
			this.parentCollector = new TableCollector(this.fields, new SqlColumnValidator.ParentColumnRule());
			this.conditionCollector = new TableCollector(this.fields, new SqlColumnValidator.ConditionColumnRule());
		}
		public void VisitRequest(QueryField field)
		{
		}
		public void VisitHint(IQueryNode node)
		{
			bool isBlock = node is QueryBlock;
			if (isBlock)
			{
				ColumnList<QueryField> fieldList = ((QueryBlock)node).GetFieldList();
				// Clearing first keeps fields from a previously visited block out of this block's
				// checks.
				this.fields.Clear();
				using (ItemSequence<QueryField> enumerator = fieldList.GetItemEnumerator())
				{
					QueryField field;
					while (enumerator.MoveNext())
					{
						field = enumerator.Current;
						try
						{
							field.Accept(this.parentCollector);
							field.Accept(this.conditionCollector);
						}
						catch (System.Exception ex)
						{
							throw new SinkException("SqlColumnSourceChecker", StringUtil.vb(ex));
						}
					}
				}
			}
		}
		public void ValidateSelect(RoutineReference routine)
		{
			ColumnList<ExpressionBase> arguments = routine.GetArguments();
			using (ItemSequence<ExpressionBase> enumerator = arguments.GetItemEnumerator())
			{
				ExpressionBase argument;
				while (enumerator.MoveNext())
				{
					argument = enumerator.Current;
					this.ValidateItem(argument);
				}
			}
		}
		public void ValidateItem(ExpressionBase item)
		{
			// ColumnBase is tested first, and any other Expression goes to the empty VisitFault.
			// BinaryExpression2 operands are checked recursively only when the item is neither of
			// those; anything else is ignored.
			bool matches = item is ColumnBase;
			if (matches)
			{
				this.VisitRoute((ColumnBase)item);
			}
			else
			{
				matches = item is Expression;
				if (matches)
				{
					this.VisitFault((Expression)item);
				}
				else
				{
					matches = item is BinaryExpression2;
					if (matches)
					{
						BinaryExpression2 binary = (BinaryExpression2)item;
						this.ValidateItem(binary.LeftOperand());
						this.ValidateItem(binary.RightOperand());
					}
				}
			}
		}
		public void VisitRoute(ColumnBase column)
		{
			bool condition = column is RoutineReference;
			if (condition)
			{
				this.ValidateSelect((RoutineReference)column);
			}
			else
			{
				condition = column is ColumnProjection;
				if (!condition)
				{
					condition = column is ResultColumn;
					if (!condition)
					{
						return;
					}
					ResultColumn resultColumn = (ResultColumn)column;
					ColumnList<QueryField> candidates = new ColumnList<QueryField>();
					using (ItemSequence<QueryField> enumerator = this.fields.GetItemEnumerator())
					{
						QueryField field;
						while (enumerator.MoveNext())
						{
							field = enumerator.Current;
							// A wildcard field accepts the column at once.
							condition = field.IsWildcard();
							if (condition)
							{
								return;
							}
						}
					}
					// With a table set, the fields, the empty candidates list and a
					// ColumnNameMatcher for the table's alias are handed to DataTypeMapper.L.
					// Without a table, candidates is the shared field list itself.
					condition = resultColumn.GetTable() != null;
					if (condition)
					{
						DataTypeMapper.L<QueryField>(this.fields, candidates, new SqlColumnValidator.ColumnNameMatcher<QueryField>(resultColumn.GetTable().GetAlias()));
					}
					else
					{
						candidates = this.fields;
					}
					ColumnList<ColumnBase> matches = new ColumnList<ColumnBase>();
					using (ItemSequence<QueryField> enumerator2 = candidates.GetItemEnumerator())
					{
						QueryField candidate;
						while (enumerator2.MoveNext())
						{
							candidate = enumerator2.Current;
							// A plain-field candidate accepts the column immediately, and fields
							// without a nested query are skipped. Otherwise the nested query's
							// columns are matched against the column's alias with
							// SourceNameMatcher, and the loop stops at the first candidate that
							// leaves matches non-empty.
							condition = candidate.IsPlainField();
							if (condition)
							{
								return;
							}
							condition = !candidate.HasNestedQuery();
							if (condition)
							{
								continue;
							}
							DataTypeMapper.L<ColumnBase>(candidate.GetNestedQuery().GetColumns(), matches, new SqlColumnValidator.SourceNameMatcher<ColumnBase>(resultColumn.GetAlias()));
							condition = matches.GetCount() > 0;
							if (condition)
							{
								break;
							}
						}
					}
					// Reaching here with no matches, for example when every candidate lacks a
					// nested query, raises the Unknown column error with the column's name rather
					// than its alias.
					condition = 0 == matches.GetCount();
					if (condition)
					{
						string message = "Unknown column '{0}'.";
						object[] args = new object[1];
						args[0] = resultColumn.GetName();
						throw ErrorFactory2.L(null, message, args);
					}
				}
			}
		}
		public void VisitFault(Expression expression)
		{
		}
		private sealed class ParentColumnRule : ColumnFilter
		{
			/// <summary>
			/// Walks up from the field's parent to the first ancestor with a nested query, and
			/// pairs that query with the field's alias. With no such ancestor it falls back to the
			/// field's own nested query.
			/// </summary>
			public QueryField Gs(QueryField field, RefKind kind)
			{
				bool condition = field.HasParent();
				QueryField result;
				if (condition)
				{
					QueryField parent = field.GetParentField();
					while (true)
					{
						condition = parent != null;
						if (!condition)
						{
							break;
						}
						condition = parent.HasNestedQuery();
						if (condition)
						{
							result = new QueryField(parent.GetNestedQuery(), field.GetAlias());
							return result;
						}
						condition = parent.HasParent();
						if (!condition)
						{
							break;
						}
						parent = parent.GetParentField();
					}
				}
				result = new QueryField(field.GetNestedQuery(), field.GetAlias());
				return result;
			}
			/// <summary>
			/// From references always pass. Select references pass only if the parent chain reaches
			/// a nested query before an ancestor that has a table reference or no parent. Every
			/// other kind fails.
			/// </summary>
			public bool GF(QueryField field, RefKind kind)
			{
				bool result;
				bool condition = RefKind.From == kind;
				if (condition)
				{
					result = true;
				}
				else
				{
					condition = RefKind.Select == kind;
					if (condition)
					{
						QueryField parent = field.GetParentField();
						while (true)
						{
							condition = null != parent;
							if (!condition)
							{
								break;
							}
							condition = parent.HasNestedQuery();
							if (condition)
							{
								result = true;
								return result;
							}
							condition = parent.HasParent() && !parent.HasTableRef();
							if (!condition)
							{
								break;
							}
							parent = parent.GetParentField();
						}
					}
					result = false;
				}
				return result;
			}
			public bool Gx(QueryField field, RefKind kind)
			{
				bool condition = RefKind.Select == kind;
				bool result;
				if (condition)
				{
					result = true;
				}
				else
				{
					result = false;
				}
				return result;
			}
		}
		private sealed class ConditionColumnRule : ColumnFilter
		{
			public QueryField Gs(QueryField field, RefKind kind)
			{
				// Keeps only the column name and alias, leaving the first two constructor
				// arguments null.
				QueryField result = new QueryField(null, null, field.GetColumnName(), field.GetAlias());
				return result;
			}
			public bool GF(QueryField field, RefKind kind)
			{
				// Only Where, JoinOn and Having references pass this rule.
				return RefKind.Where == kind || RefKind.JoinOn == kind || RefKind.Having == kind;
			}
			public bool Gx(QueryField field, RefKind kind)
			{
				bool condition = kind == RefKind.Select;
				bool result;
				if (condition)
				{
					result = true;
				}
				else
				{
					result = false;
				}
				return result;
			}
		}
		private sealed class ColumnNameMatcher<T> : IRanker<T> where T : IVisitable
		{
			private readonly string name;
			public ColumnNameMatcher(string name)
			{
				this.name = name;
			}
			/// <summary>
			/// Ranks 0 when StringUtil.Qn holds for the stored name and the field's alias, and -1
			/// for null or otherwise. The cast requires each item to be a QueryField at run time.
			/// </summary>
			public int Rank2222(T item)
			{
				int result;
				bool condition = null == item;
				if (condition)
				{
					result = -1;
				}
				else
				{
					condition = StringUtil.Qn(this.name, ((QueryField)(object)item).GetAlias());
					if (condition)
					{
						result = 0;
					}
					else
					{
						result = -1;
					}
				}
				return result;
			}
		}
		private sealed class SourceNameMatcher<T> : IRanker<T> where T : ColumnBase
		{
			private readonly string name;
			public SourceNameMatcher(string name)
			{
				this.name = name;
			}
			public int Rank2222(T item)
			{
				int result;
				bool condition = null == item;
				if (condition)
				{
					result = -1;
				}
				else
				{
					// A ColumnProjection ranks 0 even when its name differs, so any projection in
					// a nested query counts as a match.
					condition = StringUtil.Qn(this.name, item.GetName());
					if (condition)
					{
						result = 0;
					}
					else
					{
						condition = item is ColumnProjection;
						if (condition)
						{
							result = 0;
						}
						else
						{
							result = -1;
						}
					}
				}
				return result;
			}
		}
	}
}
