using System;
using System.Collections.Generic;

namespace EvdeFen.ODBCm.Dynamics365
{
	/// <summary>
	/// Replaces SELECT DISTINCT with a GROUP BY over the selected columns.
	/// </summary>
	internal sealed class DistinctToGroupBy : TranslationRewriter
	{
		public DistinctToGroupBy(TranslationRewriter next, IList<Exception> exceptions) : base(next, exceptions)
		{
		}

		public override void Rewrite(QueryStatement statement, RewriteContext context)
		{
			if (statement is SetOperation)
			{
				Rewrite(((SetOperation)statement).GetLeft(), context);
				Rewrite(((SetOperation)statement).GetNext(), context);
				return;
			}

			statement.Accept(new SubqueryRewriter(this, Exceptions, context));
			SelectStatement select = statement as SelectStatement;
			if (select == null || select.GetTable() == null)
			{
				return;
			}

			// Aggregates and DISTINCT cannot simply share one GROUP BY, so the original select
			// becomes a derived table and the outer query groups by each column's alias, or by the
			// column itself when it has none.
			if (select.IsDistinct() && QueryInspector.HasAggregates(select.GetColumns()))
			{
				QueryList<SelectColumn> outerColumns = new QueryList<SelectColumn>();
				QueryList<SelectColumn> innerColumns = new QueryList<SelectColumn>();
				foreach (SelectColumn column in select.GetColumns())
				{
					innerColumns.Add(column);
					// A column with an alias is referenced by that alias, and one without is
					// referenced by its own expression.
					string alias = column.GetAlias();
					outerColumns.Add(!string.IsNullOrEmpty(alias) ? new ColumnReference(alias) : column);
				}
				QueryList<QueryNode> groupBy = new QueryList<QueryNode>();
				foreach (SelectColumn column in outerColumns)
				{
					groupBy.Add(column);
				}

				// The inner select keeps WHERE, ORDER BY, LIMIT and similar clauses and has its
				// DISTINCT flag off.
				SelectStatement inner = new SelectStatement(innerColumns, select.GetTop(), select.GetWhere(), select.GetOrderBy(), select.GetGroupBy(), select.HasRollup(), select.GetTable(), select.GetHints(), select.GetHaving(), select.GetLimit(), select.GetOffset(), false, select.GetNext());
				TableReference derived = new TableReference((QueryExpression)inner, select.GetTable().GetAlias());
				select.SetColumns(outerColumns);
				select.SetGroupBy(groupBy, select.HasRollup());
				select.SetTable(derived);
				select.SetDistinct(false);
				// The WHERE is now applied inside the derived table and is cleared on the outer
				// select so it does not run twice.
				select.SetWhere(null);
			}
			else if (select.IsDistinct() && select.GetGroupBy().Size() == 0 && !QueryInspector.HasWildcard(select.GetColumns()))
			{
				QueryList<QueryNode> groupBy = select.GetGroupBy();
				foreach (SelectColumn column in select.GetColumns())
				{
					// A column with an alias is grouped by that alias, and one without is grouped
					// by its own expression.
					if (column.HasAlias())
					{
						groupBy.Add(new ColumnReference(column.GetAlias()));
					}
					else
					{
						groupBy.Add(column);
					}
				}
				select.SetDistinct(false);
				select.SetGroupBy(groupBy, select.HasRollup());
			}
		}
	}
}
