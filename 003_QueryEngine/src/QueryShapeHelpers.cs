/*
 * Static predicates and walkers over query shapes. They match select-list columns, flatten chains
 * of joined tables into lists, classify single-column aggregate queries, and decide whether a join
 * chain can be reduced. A table reference carries two links, a parent link and a join clause that
 * points to the next joined table, and most of these methods recurse along one or both. The join
 * checks build on IsColumnEquality and on the table-name comparisons in IsJoinOnKeys and
 * MatchesColumns.
 */
using System;

namespace QueryEngine
{
	internal sealed class QueryShapeHelpers
	{

		public QueryShapeHelpers()
		{
		}

		/// <summary>
		/// A star matches the first candidate. Any other column matches the first candidate whose
		/// alias, not its name, equals the column's name. Returns null when nothing matches or the
		/// list is empty.
		/// </summary>
		protected internal static NamedExpression FindColumnMatch(NamedExpression column, ExpressionList<NamedExpression> columns)
		{
			NamedExpression match = null;
			ListEnumerator<NamedExpression> iter = columns.CreateEnumerator();
			try
			{
				while (iter.MoveNext())
				{
					NamedExpression candidate = iter.Current;
					if (column is StarColumn)
					{
						match = candidate;
						break;
					}
					if (MetadataHelper.NamesEqual(column.Name(), candidate.Alias()))
					{
						match = candidate;
						break;
					}
				}
			}
			finally
			{
				if (iter != null)
				{
					((IDisposable)iter).Dispose();
				}
			}
			NamedExpression result = match;
			return result;
		}

		/// <summary>
		/// Appends the table and everything reached from it. A subquery source is added as is; a
		/// table with a parent is added only when HasDifferentAlias is true, and then its parent is
		/// walked; a plain table is copied with its name, plus its alias when that differs. The
		/// join clause is followed last, so plain A joined to plain B yields a copy of A, then a
		/// copy of B.
		/// </summary>
		protected internal static void CollectTables(ExpressionList<TableReference2> tables, TableReference2 table)
		{
			if (table.HasSubquery())
			{
				tables.Add(table);
			}
			else if (table.HasParent())
			{
				if (table.HasDifferentAlias())
				{
					tables.Add(table);
				}
				CollectTables(tables, table.GetParent());
			}
			else if (table.HasDifferentAlias())
			{
				tables.Add(new TableReference2(table.GetTableName(), table.GetAlias()));
			}
			else
			{
				tables.Add(new TableReference2(table.GetTableName()));
			}
			if (table.HasJoinClause())
			{
				CollectTables(tables, table.GetJoinClause().GetTable());
			}
		}

		protected internal static ExpressionList<TableReference2> FlattenSources(IQueryTarget target)
		{
			ExpressionList<TableReference2> tables = new ExpressionList<TableReference2>();
			// A select with more than one source has every source walked; otherwise only the first
			// source is walked.
			if (IsCompound(target))
			{
				ExpressionList<TableReference2> sources = ((SelectQuery)target).GetSources();
				ListEnumerator<TableReference2> iter = sources.CreateEnumerator();
				try
				{
					while (iter.MoveNext())
					{
						TableReference2 source = iter.Current;
						CollectTables(tables, source);
					}
				}
				finally
				{
					if (iter != null)
					{
						((IDisposable)iter).Dispose();
					}
				}
			}
			else
			{
				CollectTables(tables, target.FirstSource());
			}
			ExpressionList<TableReference2> result = tables;
			return result;
		}

		protected internal static bool IsCompound(IQueryTarget target)
		{
			bool compound = false;
			if (target is SelectQuery)
			{
				SelectQuery query = (SelectQuery)target;
				if (query.GetSources().Size() > 1)
				{
					compound = true;
				}
			}
			bool result = compound;
			return result;
		}

		/// <summary>
		/// True for a single select column that is either AVG, MIN or MAX over one
		/// ColumnDefinition2 argument, or a ColumnExpression in a query with no source or with the
		/// NO_TABLE_QUERY_TABLE table name. MAX with one ColumnDefinition2 argument gives true;
		/// COUNT or SUM with the same argument gives false, and so does any select list with two
		/// columns.
		/// </summary>
		protected internal static bool IsSimpleAggregate(IQueryTarget target)
		{
			bool simple = false;
			ExpressionList<NamedExpression> columns = target.GetColumns();
			if (1 == columns.Size())
			{
				NamedExpression first = columns.GetAt(0);
				if (first is FunctionCall2)
				{
					FunctionCall2 function = (FunctionCall2)first;
					string name = function.Name();
					string normalized = MetadataHelper.NormalizeName(name);
					// SUM and COUNT are excluded even though IsAggregateFunction accepts them,
					// which leaves AVG, MIN and MAX.
					bool isSumOrCount = MetadataHelper.EqualsIgnoreCase("SUM", normalized) || MetadataHelper.EqualsIgnoreCase("COUNT", normalized);
					if (IsAggregateFunction(name) && !isSumOrCount)
					{
						ExpressionList<SqlExpression> args = function.GetArguments();
						if (1 == args.Size() && args.GetAt(0) is ColumnDefinition2)
						{
							simple = true;
						}
					}
				}
				else if (first is ColumnExpression)
				{
					if (target.FirstSource() == null || MetadataHelper.EqualsIgnoreCase("NO_TABLE_QUERY_TABLE", target.GetTableName()))
					{
						simple = true;
					}
				}
			}
			bool result = simple;
			return result;
		}

		/// <summary>
		/// Compares the name, ignoring case, against the five aggregate names; null gives false.
		/// </summary>
		protected internal static bool IsAggregateFunction(string name)
		{
			bool aggregate = false;
			string[] functions = new string[]
			{
				"AVG",
				"SUM",
				"MIN",
				"MAX",
				"COUNT"
			};
			if (name != null)
			{
				string[] candidates = functions;
				for (int i = 0; i < candidates.Length; i++)
				{
					string text = candidates[i];
					if (StringUtil2.EqualsIgnoreCase(text, name))
					{
						aggregate = true;
						break;
					}
				}
			}
			bool result = aggregate;
			return result;
		}

		/// <summary>
		/// Follows the join chain and returns true once a table with a parent is found; a chain
		/// with no parent anywhere gives false.
		/// </summary>
		protected internal static bool ContainsJoin(TableReference2 table)
		{
			bool contains = false;
			if (table.HasParent())
			{
				contains = true;
			}
			else if (table.HasJoinClause())
			{
				AliasRef join = table.GetJoinClause();
				contains = ContainsJoin(join.GetTable());
			}
			bool result = contains;
			return result;
		}

		/// <summary>
		/// A chain is reducible when its parent chain is reducible and each join is not outer and
		/// joins on a single column pair linking its two sides. The left side is this table, or the
		/// last table in the parent's join chain. The right side is the topmost parent of the
		/// joined table, and that right table is then checked in turn.
		/// </summary>
		protected internal static bool IsReducibleJoin(TableReference2 table)
		{
			bool reducible = false;
			if (table.HasParent())
			{
				reducible = IsReducibleJoin(table.GetParent());
			}
			else
			{
				reducible = true;
			}
			if (reducible)
			{
				if (table.HasJoinClause())
				{
					AliasRef join = table.GetJoinClause();
					TableReference2 left = table;
					if (table.HasParent())
					{
						left = FindLastJoinedTable(table.GetParent());
					}
					TableReference2 right = FindRootTable(join.GetTable());
					bool onKeys = IsJoinOnKeys(join.GetCondition(), left, right);
					// A single failing join makes the whole chain irreducible, and the right table
					// is recursed into only after this join passes.
					bool notOuter = join.GetJoinType() != CursorOptions.Outer;
					if (notOuter && onKeys)
					{
						reducible = true;
					}
					else
					{
						reducible = false;
					}
					if (reducible)
					{
						reducible = IsReducibleJoin(right);
					}
				}
				else
				{
					reducible = true;
				}
			}
			bool result = reducible;
			return result;
		}

		/// <summary>
		/// Only a single comparison of two columns qualifies, so an AND of several column pairs
		/// gives false. The columns' table names must equal the left and right display names,
		/// ignoring case, in either order: a.id = b.id and b.id = a.id both pass for left a and
		/// right b.
		/// </summary>
		protected internal static bool IsJoinOnKeys(Condition condition, TableReference2 left, TableReference2 right)
		{
			bool onKeys = false;
			if (condition is ComparisonCondition)
			{
				if (IsColumnEquality(condition))
				{
					CommandType leftColumn = (CommandType)((ComparisonCondition)condition).Left();
					CommandType rightColumn = (CommandType)((ComparisonCondition)condition).Right();
					bool direct = MetadataHelper.EqualsIgnoreCase(left.GetDisplayName(), leftColumn.TableNameText()) && MetadataHelper.EqualsIgnoreCase(right.GetDisplayName(), rightColumn.TableNameText());
					bool swapped = MetadataHelper.EqualsIgnoreCase(left.GetDisplayName(), rightColumn.TableNameText()) && MetadataHelper.EqualsIgnoreCase(right.GetDisplayName(), leftColumn.TableNameText());
					if (direct || swapped)
					{
						onKeys = true;
					}
				}
			}
			bool result = onKeys;
			return result;
		}

		/// <summary>
		/// Walks the join chain starting at this join. A null join, which marks the end of the
		/// chain, counts as supported.
		/// </summary>
		protected internal static bool AllConditionsSupported(AliasRef join)
		{
			bool supported = true;
			if (join != null)
			{
				supported = IsColumnEquality(join.GetCondition());
				if (supported)
				{
					supported = AllConditionsSupported(join.GetTable().GetJoinClause());
				}
			}
			bool result = supported;
			return result;
		}

		/// <summary>
		/// True when both sides of a comparison are columns; the operator itself is not inspected.
		/// An OR counts as true without its sides being examined, an AND needs both sides to pass,
		/// and any other condition gives true.
		/// </summary>
		protected internal static bool IsColumnEquality(Condition condition)
		{
			bool equality = true;
			if (condition is ComparisonCondition)
			{
				ComparisonCondition comparison = (ComparisonCondition)condition;
				SqlExpression left = comparison.Left();
				SqlExpression right = comparison.Right();
				if (!(left is CommandType && right is CommandType))
				{
					equality = false;
				}
			}
			else if (condition is LogicalCondition)
			{
				LogicalCondition logical = (LogicalCondition)condition;
				if (LogicalOperator.Or == logical.GetOperator())
				{
					equality = true;
				}
				else
				{
					equality = IsColumnEquality((Condition)logical.Left());
					if (equality)
					{
						equality = IsColumnEquality((Condition)logical.Right());
					}
				}
			}
			bool result = equality;
			return result;
		}

		/// <summary>
		/// Checks a single comparison, or the two direct parts of a top-level AND (the left part
		/// first, the right part only if the left part did not match), against the two tables'
		/// aliases. Nested ANDs are not descended, and any other condition gives false.
		/// </summary>
		protected internal static bool MatchesJoinCondition(Condition condition, TableReference2 left, TableReference2 right)
		{
			bool matches = false;
			if (condition is LogicalCondition)
			{
				LogicalCondition logical = (LogicalCondition)condition;
				if (logical.GetOperator() == LogicalOperator.And)
				{
					SqlExpression leftPart = logical.Left();
					SqlExpression rightPart = logical.Right();
					if (leftPart is ComparisonCondition && IsColumnEquality((ComparisonCondition)leftPart))
					{
						ComparisonCondition comparison = (ComparisonCondition)leftPart;
						matches = MatchesColumns(comparison, left.GetAlias(), right.GetAlias());
					}
					if (!matches && rightPart is ComparisonCondition && IsColumnEquality((ComparisonCondition)rightPart))
					{
						ComparisonCondition comparison = (ComparisonCondition)rightPart;
						matches = MatchesColumns(comparison, left.GetAlias(), right.GetAlias());
					}
				}
			}
			else if (condition is ComparisonCondition)
			{
				matches = MatchesColumns((ComparisonCondition)condition, left.GetAlias(), right.GetAlias());
			}
			bool result = matches;
			return result;
		}

		/// <summary>
		/// Both sides are cast to NamedExpression, so callers must pass comparisons of columns.
		/// Table qualifiers are compared with NamesEqual in either order.
		/// </summary>
		protected internal static bool MatchesColumns(ComparisonCondition comparison, string leftAlias, string rightAlias)
		{
			bool matches = false;
			NamedExpression leftColumn = (NamedExpression)comparison.Left();
			NamedExpression rightColumn = (NamedExpression)comparison.Right();
			if (MetadataHelper.NamesEqual(leftAlias, leftColumn.TableNameText()) && MetadataHelper.NamesEqual(rightAlias, rightColumn.TableNameText()))
			{
				matches = true;
			}
			else if (MetadataHelper.NamesEqual(leftAlias, rightColumn.TableNameText()) && MetadataHelper.NamesEqual(rightAlias, leftColumn.TableNameText()))
			{
				matches = true;
			}
			bool result = matches;
			return result;
		}

		/// <summary>
		/// Follows join clauses to the final table of the chain.
		/// </summary>
		private static TableReference2 FindLastJoinedTable(TableReference2 table)
		{
			TableReference2 last = table;
			if (table.HasJoinClause())
			{
				AliasRef join = table.GetJoinClause();
				TableReference2 next = join.GetTable();
				last = FindLastJoinedTable(next);
			}
			TableReference2 result = last;
			return result;
		}

		/// <summary>
		/// Follows parent links up to the topmost table.
		/// </summary>
		private static TableReference2 FindRootTable(TableReference2 table)
		{
			TableReference2 root = table;
			if (table.HasParent())
			{
				TableReference2 parent = table.GetParent();
				root = FindRootTable(parent);
			}
			TableReference2 result = root;
			return result;
		}
	}
}
