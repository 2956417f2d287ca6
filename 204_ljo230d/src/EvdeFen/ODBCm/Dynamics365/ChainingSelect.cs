/*
 * Turns a FROM table plus a list of inner or cross joins into one nested chain of inner joins,
 * taking for each link a column-to-column comparison from the WHERE clause. Set operations are
 * handled branch by branch, and subqueries are first passed to a SubqueryRewriter built with this
 * rewriter. Any join that is not inner or cross, or whose table is derived, leaves the statement
 * as it was. TakeComparison removes each comparison it returns from the shared list, and the
 * comparisons left unused go back into the WHERE clause after the other conditions.
 */
using System;
using System.Collections.Generic;

namespace EvdeFen.ODBCm.Dynamics365 {

	/// <summary>
	/// Rebuilds inner and cross joins as a chain of inner joins, taking the column comparisons
	/// of the WHERE clause as join conditions.
	/// </summary>
	internal sealed class ChainingSelect : TranslationRewriter {
		public ChainingSelect(TranslationRewriter next, IList<Exception> exceptions) : base(next, exceptions) { }

		public override void Rewrite(QueryStatement statement, RewriteContext context) {
			if (statement is SetOperation) {
				Rewrite(((SetOperation)statement).GetLeft(), context);
				Rewrite(((SetOperation)statement).GetNext(), context);
				return;
			}

			SelectStatement select = statement as SelectStatement;
			if (select == null || select.GetTable() == null) {
				return;
			}
			select.Accept(new SubqueryRewriter(this, Exceptions, context));

			bool chainable = true;
			QueryList<Join> joins = select.GetJoins();
			QueryList<TableReference> tables = new QueryList<TableReference>();
			TableReference table = select.GetTable();
			// Each table is copied without its join or parent, so the chain can be rebuilt from
			// plain tables. The FROM table is index 0 and the table of join i is index i + 1, with
			// join i's own condition at index i of joinConditions.
			tables.Add(new TableReference(table.GetCatalog(), table.GetSchema(), table.GetTableName(), table.GetAlias(), (Join)null, (TableReference)null, table.GetSubquery(), table.GetColumnAliases(), table.GetIndexHints(), table.GetTableHints()));
			QueryList<Condition> joinConditions = new QueryList<Condition>();
			foreach (Join join in joins) {
				bool innerOrCross = join.GetJoinType() == JoinType.Inner || join.GetJoinType() == JoinType.Cross;
				// The loop stops at the first outer join or derived table, and the return below
				// then discards the tables already collected.
				if (!innerOrCross || join.GetTable().IsDerived()) {
					chainable = false;
					break;
				}
				TableReference joined = join.GetTable();
				tables.Add(new TableReference(joined.GetCatalog(), joined.GetSchema(), joined.GetTableName(), joined.GetAlias(), (Join)null, (TableReference)null, joined.GetSubquery(), joined.GetColumnAliases(), joined.GetIndexHints(), joined.GetTableHints()));
				joinConditions.Add(join.GetCondition());
			}
			if (!chainable) {
				return;
			}

			QueryList<Comparison> comparisons = new QueryList<Comparison>();
			QueryList<Condition> others = new QueryList<Condition>();
			QueryRewriteUtil.SplitConditions(statement.GetWhere(), comparisons, others);
			// Nothing is chained unless there are at least two tables and at least one comparison,
			// so a single table, or a WHERE with no comparisons, keeps its original joins.
			if (tables.Size() < 2 || comparisons.Size() == 0) {
				return;
			}

			TableReference chained = tables.Get(0);
			for (int i = 0; i < tables.Size() - 1; i++) {
				// For link i the comparison may pair any table from 0 to i with table i + 1.
				// Example: for tables A, B and C, the second link looks for a comparison of A or B
				// with C. When none matches, condition is null before being combined with the
				// join's own condition.
				Condition condition = FindComparison(comparisons, 0, i, i + 1, tables);
				condition = (Condition)QueryRewriteUtil.CombineConditions(joinConditions.Get(i), condition);
				// The chain grows to the right with chained as the left side, so A, B, C become
				// ((A join B) join C).
				chained = QueryRewriteUtil.Join(chained, tables.Get(i + 1), JoinType.Inner, false, false, condition);
			}

			Condition where = null;
			// Comparisons that no link used stay in the WHERE clause, after the other conditions.
			foreach (Comparison comparison in comparisons) {
				others.Add(comparison);
			}
			// Conditions are ANDed left-deep in list order. When the list is empty, where stays
			// null and the WHERE clause is removed.
			foreach (Condition condition in others) {
				if (where == null) {
					where = condition;
				} else {
					where = new CompoundCondition(where, LogicalOperator.And, condition);
				}
			}
			statement.SetTable(chained);
			statement.SetWhere(where);
		}

		/// <summary>
		/// Searches tables first through last in order and returns the first comparison linking one
		/// of them to the target table, removing it from comparisons. Returns null when none
		/// matches.
		/// </summary>
		private Comparison FindComparison(QueryList<Comparison> comparisons, int first, int last, int target, QueryList<TableReference> tables) {
			TableReference targetTable = tables.Get(target);
			for (int i = first; i <= last; i++) {
				Comparison comparison = TakeComparison(comparisons, tables.Get(i), targetTable);
				if (comparison != null) {
					return comparison;
				}
			}
			return null;
		}

		private Comparison TakeComparison(QueryList<Comparison> comparisons, TableReference first, TableReference second) {
			int index = -1;
			for (int i = 0; i < comparisons.Size(); i++) {
				// Both operands are cast to ColumnReference, so every entry in comparisons must
				// compare two columns. Matching is done on table aliases, case-insensitively, and
				// in either order.
				TableReference leftTable = ((ColumnReference)comparisons.Get(i).GetLeftOperand()).GetTable();
				TableReference rightTable = ((ColumnReference)comparisons.Get(i).GetRightOperand()).GetTable();
				if (StringUtil.EqualsIgnoreCase(leftTable.GetAlias(), first.GetAlias()) && StringUtil.EqualsIgnoreCase(rightTable.GetAlias(), second.GetAlias())) {
					index = i;
					break;
				}
				if (StringUtil.EqualsIgnoreCase(leftTable.GetAlias(), second.GetAlias()) && StringUtil.EqualsIgnoreCase(rightTable.GetAlias(), first.GetAlias())) {
					index = i;
					break;
				}
			}

			Comparison found = null;
			if (index != -1) {
				found = comparisons.Get(index);
				comparisons.RemoveAt(index);
			}
			return found;
		}
	}
}
