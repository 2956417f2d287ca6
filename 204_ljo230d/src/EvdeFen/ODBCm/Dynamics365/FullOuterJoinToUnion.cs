using System;
using System.Collections.Generic;

namespace EvdeFen.ODBCm.Dynamics365
{
	/// <summary>
	/// Emulates a FULL OUTER JOIN with the UNION of a left and a right outer join.
	/// </summary>
	internal sealed class FullOuterJoinToUnion : TranslationRewriter
	{
		/// <summary>
		/// Each rewrite gets a fresh derived-table alias: q0, q1, and so on for every instance.
		/// </summary>
		private int aliasCounter = 0;

		public FullOuterJoinToUnion(TranslationRewriter next, IList<Exception> exceptions) : base(next, exceptions)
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

			SelectStatement select = statement as SelectStatement;
			if (select == null || select.GetTable() == null)
			{
				return;
			}
			select.Accept(new SubqueryRewriter(this, Exceptions, context));
			// Only a FULL join on the first table triggers the rewrite; a FULL join later in the
			// chain is left as it is.
			if (!select.GetTable().HasJoin() || select.GetTable().GetJoin().GetJoinType() != JoinType.Full)
			{
				return;
			}

			QueryList<Join> joins = select.GetJoins();
			// Every FULL join of the chain becomes LEFT in one branch and RIGHT in the other; other
			// joins keep their type.
			TableReference leftJoined = JoinAll(select.GetTable(), joins, JoinType.Left);
			TableReference rightJoined = JoinAll(select.GetTable(), joins, JoinType.Right);
			// The default UNION removes the rows that both branches return, namely the matched
			// pairs, which gives full outer join semantics.
			SetOperation union = new SetOperation(CopySelect(leftJoined, select), statement.GetNext());
			union.SetOperator(SetOperatorType.Union);
			union.SetRight(CopySelect(rightJoined, select));

			// Postincrement: the first alias is q0.
			TableReference derived = new TableReference((QueryExpression)union, "q" + aliasCounter++);
			TableWildcard allColumns = new TableWildcard(new TableReference(derived.GetAlias()));
			QueryList<SelectColumn> columns = new QueryList<SelectColumn>();
			columns.Add(allColumns);
			select.SetColumns(columns);
			select.SetTable(derived);
			// GROUP BY and WHERE were copied into each branch, so they are cleared here to avoid
			// applying them twice. TOP, ORDER BY, LIMIT and OFFSET stay here so they apply once to
			// the whole union.
			select.SetGroupBy(new QueryList<QueryNode>(), false);
			select.SetWhere(null);
		}

		private TableReference JoinAll(TableReference table, QueryList<Join> joins, JoinType joinType)
		{
			TableReference result = new TableReference(table.GetQualifiedName(), table.GetTableName(), table.GetAlias(), (Join)null, table.GetParent(), table.GetSubquery(), table.GetColumnAliases(), table.GetIndexHints(), table.GetTableHints());
			foreach (Join join in joins)
			{
				result = QueryRewriteUtil.Join(result, join.GetTable(),
					join.GetJoinType() == JoinType.Full ? joinType : join.GetJoinType(),
					join.IsLateral(), join.IsNatural(), join.GetCondition());
			}
			return result;
		}

		private SelectStatement CopySelect(TableReference table, SelectStatement source)
		{
			// Both branches share the source's column and GROUP BY lists instead of getting copies
			// of them.
			SelectStatement copy = new SelectStatement((ParseContext)null);
			copy.SetColumns(source.GetColumns());
			copy.SetTable(table);
			copy.SetTop(null);
			copy.SetGroupBy(source.GetGroupBy(), source.HasRollup());
			copy.SetWhere(source.GetWhere());
			copy.SetLimit(null);
			((QueryExpression)copy).SetOffset(null);
			copy.SetOrderBy(new QueryList<OrderItem>());
			return copy;
		}
	}
}
