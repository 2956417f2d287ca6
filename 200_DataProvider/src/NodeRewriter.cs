/*
 * Replaces references to select-list aliases with the aliased expression itself, in one clause
 * chosen by the mode given at construction. Rewrite recurses into compound sides, skips statements
 * without a source table, runs a SubtreeWalker and returns early when the target clause is empty.
 * It then hands the aliased select items to a NameMatchingRewriter and runs it over the group by
 * items, the order by expressions or the having predicate.
 */
using System;

namespace DataProvider
{
	internal sealed class NodeRewriter : RewriteStage
	{
		private readonly RewriteMode mode;
		private readonly NameMatchingRewriter matcher;

		public NodeRewriter(RewriteStage next, RecordList2<Exception> errors, RewriteMode mode)
			: base(next, errors)
		{
			this.mode = mode;
			matcher = new NameMatchingRewriter(this.mode);
		}

		public override void Rewrite(ColumnSchemaRow node, ILookupProvider context)
		{
			if (!(node is SelectStatement)) return;
			if (node is CompoundSource)
			{
				Rewrite(((CompoundSource)node).GetLeft(), context);
				Rewrite(((CompoundSource)node).GetRight(), context);
				return;
			}
			var select = (DerivedTable)node;
			if (select.GetSourceTable() == null) return;
			var walker = new SubtreeWalker(this, Errors, context);
			node.Accept(walker);
			if (mode == RewriteMode.GroupBy && select.GetGroupBy().GetCount() == 0) return;
			if (mode == RewriteMode.OrderBy && select.GetAnnotations().GetCount() == 0) return;
			if (mode == RewriteMode.Having && select.GetHaving() == null) return;

			// Only items with an alias can be targets; the list is rebuilt on each call, so the
			// matcher never sees another statement's names.
			var aliased = new ItemList2<SqlNode>();
			foreach (var column in select.GetColumns())
			{
				if (column.HasAlias())
					aliased.Add(column);
			}
			matcher.SetRowNames(aliased);

			if (mode == RewriteMode.GroupBy)
			{
				var groupBy = select.GetGroupBy();
				for (int i = 0; i < groupBy.GetCount(); i++)
				{
					var rewritten = ExpressionTreeUtil.RewriteWithMatcher(groupBy.GetAt(i), null, matcher);
					if (!ReferenceEquals(rewritten, groupBy.GetAt(i)))
						groupBy.SetAt(i, rewritten);
				}
				select.SetGroupBy(groupBy, select.GetGroupByOption());
			}
			if (mode == RewriteMode.OrderBy)
			{
				var ordering = select.GetAnnotations();
				for (int i = 0; i < ordering.GetCount(); i++)
				{
					var item = ordering.GetAt(i);
					var expression = item.GetExpression();
					var rewritten = ExpressionTreeUtil.RewriteWithMatcher(expression, null, matcher);
					if (!ReferenceEquals(rewritten, expression))
						ordering.SetAt(i, new AliasedExpression(rewritten, item.GetAlias(), item.HasAlias(), item.IsHidden()));
				}
				select.SetAnnotations(ordering);
			}
			if (mode == RewriteMode.Having)
			{
				var having = select.GetHaving();
				having = (Predicate)ExpressionTreeUtil.RewriteWithMatcher(having, null, matcher);
				select.SetHaving(having);
			}
		}

		internal sealed class NameMatchingRewriter : IOrderer
		{
			private ItemList2<SqlNode> rows;
			private readonly RewriteMode mode;

			public NameMatchingRewriter(RewriteMode mode)
			{
				this.mode = mode;
			}

			public void SetRowNames(ItemList2<SqlNode> rows)
			{
				this.rows = rows;
			}

			public bool ShouldReplace(Expression node, Expression parent)
			{
				// The && binds tighter than ||, so in group by mode only a top-level item is
				// matched, while in order by and having modes a column nested anywhere is. The
				// column's label, not its name, is compared.
				if (node is ColumnExpression
					&& (parent == null && mode == RewriteMode.GroupBy || mode == RewriteMode.OrderBy || mode == RewriteMode.Having))
				{
					var label = ((ColumnExpression)node).GetLabel();
					foreach (var row in rows)
					{
						if (StringUtil.EqualsIgnoreCase(row.GetLabel(), label))
							return true;
					}
				}
				return false;
			}

			/// <summary>
			/// Example: with SELECT a + b AS s, ORDER BY s becomes ORDER BY a + b, built without an
			/// alias. When labels repeat, the first matching row wins.
			/// </summary>
			public Expression ReplaceNode(Expression node, Expression parent)
			{
				var label = ((ColumnExpression)node).GetLabel();
				foreach (var row in rows)
				{
					if (StringUtil.EqualsIgnoreCase(row.GetLabel(), label))
					{
						var builder = new ExpressionBuilder();
						return builder.WithExpression(row).WithAlias(null).Build();
					}
				}
				return node;
			}
		}
	}
}
