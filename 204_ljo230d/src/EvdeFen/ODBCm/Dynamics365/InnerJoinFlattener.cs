/*
 * For a select whose joins are all inner, moves the comparisons in ON clauses that
 * QueryRewriteUtil.IsJoinCondition rejects into the WHERE clause, and rebuilds the join chain
 * around the trimmed conditions. Rewrite handles set operations branch by branch, rewrites
 * subqueries first and then calls Flatten. Flatten walks the chain from the FROM table, has
 * ExtractConditions strip each rejected ON condition, and relinks copies of the tables from the
 * last back to the first. Afterwards the select columns are passed through the
 * TableReferenceRewriter field, which is first set to a table named by the FROM table's alias.
 */
using System;
using System.Collections.Generic;

namespace EvdeFen.ODBCm.Dynamics365
{
	/// <summary>
	/// Moves the conditions of chained inner joins that are not join conditions into the WHERE clause.
	/// </summary>
	internal sealed class InnerJoinFlattener : TranslationRewriter
	{
		/// <summary>
		/// A single instance serves every call; Rewrite sets its table before each use.
		/// </summary>
		private TableReferenceRewriter tableRewriter = new TableReferenceRewriter();

		public InnerJoinFlattener(TranslationRewriter next, IList<Exception> exceptions) : base(next, exceptions)
		{
		}

		public override void Rewrite(QueryStatement statement, RewriteContext context)
		{
			if (!(statement is QueryExpression))
			{
				return;
			}
			if (statement is SetOperation)
			{
				Rewrite(((SetOperation)statement).GetLeft(), context);
				Rewrite(((SetOperation)statement).GetNext(), context);
				return;
			}

			SelectStatement select = (SelectStatement)statement;
			select.Accept(new SubqueryRewriter(this, Exceptions, context));
			QueryList<SelectColumn> columns = select.GetColumns();
			Condition where = select.GetWhere();
			TableReference table = select.GetTable();
			QueryList<Join> joins = select.GetJoins();
			bool allInner = true;
			// A null join list counts as all inner, and the HasNoJoin check below then decides
			// whether anything is done.
			if (joins != null)
			{
				foreach (Join join in joins)
				{
					if (join.GetJoinType() != JoinType.Inner)
					{
						allInner = false;
						break;
					}
				}
			}
			// Nothing is done when any join is not inner, when there is no FROM table, or when the
			// FROM table has no join.
			if (!allInner || table == null || QueryInspector.HasNoJoin(table.GetJoin()))
			{
				return;
			}

			// Flatten replaces both local copies. The returned where keeps the original WHERE and
			// ANDs the moved comparisons after it.
			TableReference flattened = table;
			Flatten(ref flattened, ref where);
			tableRewriter.SetTable(new TableReference(table.GetAlias()));
			for (int i = 0; i < columns.Size(); i++)
			{
				SelectColumn column = columns.Get(i);
				SelectColumn rewritten = (SelectColumn)QueryRewriteUtil.Transform(column, null, tableRewriter);
				if (!ReferenceEquals(rewritten, column))
				{
					columns.Set(i, rewritten);
				}
			}
			select.SetColumns(columns);
			select.SetWhere(where);
			select.SetTable(flattened);
		}

		/// <summary>
		/// Only a link whose condition IsJoinCondition rejects is changed: ExtractConditions moves
		/// its non-join comparisons into where, and a new Join carrying the trimmed condition takes
		/// the link's place. Each table that has a join is copied into chain together with its
		/// possibly new join. The last table has no join, so it is never added to chain.
		/// </summary>
		private static void Flatten(ref TableReference table, ref Condition where)
		{
			TableReference result = table;
			Condition originalWhere = where;
			where = null;
			TableReference current = table;
			NodeList<TableReference> chain = new NodeList<TableReference>();
			Join join = current.GetJoin();
			while (join != null)
			{
				Condition condition = join.GetCondition();
				if (!QueryRewriteUtil.IsJoinCondition(condition))
				{
					ExtractConditions(ref condition, ref where);
					join = new Join(join.GetJoinType(), join.GetTable(), condition, join.IsNatural(), join.IsLateral());
				}
				// The copy's join still points at the original next table, not at its copy, which
				// is why the chain is relinked below.
				current = new TableReference(current.GetCatalog(), current.GetSchema(), current.GetTableName(), current.GetAlias(), join, current.GetParent(), current.GetSubquery(), current.GetColumnAliases(), current.GetIndexHints(), current.GetTableHints());
				chain.Add(current);
				current = join.GetTable();
				join = current.GetJoin();
			}

			if (chain.Size() > 0)
			{
				result = chain.Get(0);
				TableReference next = chain.Get(chain.Size() - 1);
				// The tables are relinked from the end. Example: for A join B join C, chain holds
				// copies A' and B'. The single pass rebuilds A' with a join to B', and B' keeps
				// its join to C.
				for (int i = chain.Size() - 1; i >= 1; i--)
				{
					TableReference previous = chain.Get(i - 1);
					Join previousJoin = previous.GetJoin();
					previous = new TableReference(previous.GetCatalog(), previous.GetSchema(), previous.GetTableName(), previous.GetAlias(), new Join(previousJoin.GetJoinType(), next, previousJoin.GetCondition(), previousJoin.IsNatural(), previousJoin.IsLateral()), previous.GetParent(), previous.GetSubquery(), previous.GetColumnAliases(), previous.GetIndexHints(), previous.GetTableHints());
					next = previous;
					result = previous;
				}
			}

			table = result;
			// The original WHERE comes first. Example: with WHERE p and moved comparisons q and
			// then r, the result is p AND (q AND r). With no original WHERE, the result holds only
			// the moved comparisons, or null.
			if (originalWhere != null)
			{
				if (where != null)
				{
					where = new CompoundCondition(originalWhere, LogicalOperator.And, where);
				}
				else
				{
					where = originalWhere;
				}
			}
		}

		/// <summary>
		/// Splits AND compounds, moving their non-join comparisons into where; any other compound stays whole in
		/// condition, which becomes null when nothing is left.
		/// </summary>
		private static void ExtractConditions(ref Condition condition, ref Condition where)
		{
			// A side that IsJoinCondition accepts is kept untouched. A rejected side is recursed
			// into and marked as moved even if the recursion kept it, which only causes the
			// compound to be rebuilt. Both sides are cast to Condition.
			if (condition is CompoundCondition && ((CompoundCondition)condition).GetOperator() == LogicalOperator.And)
			{
				CompoundCondition compound = (CompoundCondition)condition;
				Condition left = (Condition)compound.GetLeft();
				bool leftMoved = false;
				bool rightMoved = false;
				if (!QueryRewriteUtil.IsJoinCondition(left))
				{
					ExtractConditions(ref left, ref where);
					leftMoved = true;
				}
				Condition right = (Condition)compound.GetRight();
				if (!QueryRewriteUtil.IsJoinCondition(right))
				{
					ExtractConditions(ref right, ref where);
					rightMoved = true;
				}
				if (leftMoved || rightMoved)
				{
					// Whatever is left on either side becomes the new condition. When both sides
					// were emptied, condition is null and Flatten builds the Join without a
					// condition.
					if (left != null && right != null)
					{
						condition = new CompoundCondition(left, compound.GetOperator(), right);
					}
					else if (left != null)
					{
						condition = left;
					}
					else if (right != null)
					{
						condition = right;
					}
					else
					{
						condition = null;
					}
				}
			}
			else if (condition is Comparison)
			{
				Comparison comparison = (Comparison)condition;
				// A rejected comparison is appended to where with a left-deep AND and removed from
				// condition; a comparison that IsJoinCondition accepts stays where it is.
				if (!QueryRewriteUtil.IsJoinCondition(comparison))
				{
					condition = null;
					if (where != null)
					{
						where = new CompoundCondition(where, LogicalOperator.And, comparison);
					}
					else
					{
						where = comparison;
					}
				}
			}
		}
	}
}
