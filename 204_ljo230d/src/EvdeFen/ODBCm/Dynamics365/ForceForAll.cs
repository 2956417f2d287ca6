/*
 * Replaces a FROM list of several tables with one nested join of all of them. Every link uses the
 * join type given to the constructor and has no join condition. Set operations go branch by
 * branch, and subqueries go through a SubqueryRewriter first; a select that HasMultipleTables
 * rejects is left alone. The WHERE clause is read before the tables are replaced and set again
 * afterwards.
 */
using System;
using System.Collections.Generic;
using EvdeFen.ODBCm;

namespace EvdeFen.ODBCm.Dynamics365
{
	/// <summary>
	/// Chains all tables of a FROM list with one given join type.
	/// </summary>
	internal sealed class ForceForAll : TranslationRewriter {
		private JoinType joinType;

		public ForceForAll(TranslationRewriter next, IList<Exception> exceptions, JoinType joinType) : base(next, exceptions) {
			this.joinType = joinType;
		}

		public override void Rewrite(QueryStatement statement, RewriteContext context)
		{
			if (!(statement is QueryExpression)) {
				return;
			}
			if (statement is SetOperation) {
				Rewrite(((SetOperation)statement).GetLeft(), context);
				Rewrite(((SetOperation)statement).GetNext(), context);
				return;
			}

			SelectStatement select = (SelectStatement)statement;
			select.Accept(new SubqueryRewriter(this, Exceptions, context));
			if (!QueryInspector.HasMultipleTables(select)) {
				return;
			}

			QueryList<TableReference> tables = select.GetTables();
			Condition where = statement.GetWhere();
			TableReference joined = tables.Get(tables.Size() - 1);
			// The chain is built from the right. For tables A, B and C it first joins B with C,
			// then joins A with that result, giving A join (B join C).
			for (int i = tables.Size() - 1; i >= 1; i--) {
				TableReference left = tables.Get(i - 1);
				bool outer = joinType == JoinType.Left || joinType == JoinType.Right || joinType == JoinType.Full;
				// For left, right or full joins, a right side that already carries a join is
				// wrapped in a new TableReference with a null name before it is joined.
				if (joined.HasJoin() && outer) {
					joined = new TableReference((string)null, joined);
				}
				joined = QueryRewriteUtil.Join(left, joined, joinType, false, false, null);
			}

			QueryList<TableReference> result = new QueryList<TableReference>();
			result.Add(joined);
			select.SetTables(result);
			select.SetWhere(where);
		}
	}
}
