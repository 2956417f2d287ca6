/*
 * Replaces GROUP BY, ORDER BY or HAVING expressions that repeat an aliased select-list function
 * call with a reference to that alias. Each instance handles one clause, chosen by the mode. For
 * example, SELECT SUM(x) AS s ... ORDER BY SUM(x) gets ORDER BY s. VisitNode collects the aliased
 * columns into OuterRefMap and passes each clause expression to
 * ExpressionTreeUtil.RewriteWithMatcher with the map as its matcher.
 */
using System;
using System.Data;

namespace DataProvider {
	internal sealed class QueryNodeRewriter : RewriteStage {
		private readonly RewriteMode mode;

		private readonly QueryNodeRewriter.OuterRefMap refMap = new QueryNodeRewriter.OuterRefMap();

		public QueryNodeRewriter(RewriteStage parent, RecordList2<System.Exception> errors, RewriteMode mode) : base(parent, errors) {
			this.mode = mode;
		}

		public override void VisitNode(ColumnSchemaRow node, ILookupProvider lookup) {
			if (!(node is SelectStatement)) {
				return;
			}

			if (node is CompoundSource) {
				VisitNode(((CompoundSource)node).GetLeft(), lookup);
				VisitNode(((CompoundSource)node).GetRight(), lookup);
				return;
			}

			DerivedTable select = (DerivedTable)node;

			// A select without a source table is left as is.
			if (select.GetSourceTable() == null) {
				return;
			}

			SubtreeWalker walker = new SubtreeWalker(this, Errors, lookup);
			// The walk runs before the mode checks below, so it takes place even when this
			// statement has no clause to rewrite.
			node.Accept(walker);

			if (mode == RewriteMode.GroupBy && select.GetGroupByItems().GetCount() == 0) {
				return;
			}

			if (mode == RewriteMode.OrderBy && select.GetAnnotations().GetCount() == 0) {
				return;
			}

			if (mode == RewriteMode.Having && select.GetHaving() == null) {
				return;
			}

			ItemList2<SqlNode> aliasedColumns = new ItemList2<SqlNode>();

			foreach (SqlNode column in select.GetColumns()) {
				if (column.HasAlias()) {
					aliasedColumns.Add(column);
				}
			}

			// Capture replaces both of the map's lists on each call, so the shared map holds only
			// this statement's aliased columns while its clauses are rewritten.
			refMap.Capture(aliasedColumns);

			Expression replaced;

			if (mode == RewriteMode.GroupBy) {
				ItemList2<Expression> groupBy = select.GetGroupByItems();

				for (int index = 0; index < groupBy.GetCount(); index++) {
					replaced = ExpressionTreeUtil.RewriteWithMatcher(groupBy.GetAt(index), null, refMap);

					if (replaced != groupBy.GetAt(index)) {
						groupBy.SetAt(index, replaced);
					}
				}

				select.SetGroupBy(groupBy, select.GetGroupByOption());
			}

			if (mode == RewriteMode.OrderBy) {
				ItemList2<AliasedExpression> orderBy = select.GetAnnotations();

				for (int index = 0; index < orderBy.GetCount(); index++) {
					AliasedExpression item = orderBy.GetAt(index);
					Expression expression = item.GetExpression();
					replaced = ExpressionTreeUtil.RewriteWithMatcher(expression, null, refMap);

					if (replaced != expression) {
						// The ORDER BY item is rebuilt around the new expression and keeps its
						// alias, alias flag and hidden flag.
						orderBy.SetAt(index, new AliasedExpression(replaced, item.GetAlias(), item.HasAlias(), item.IsHidden()));
					}
				}

				select.SetAnnotations(orderBy);
			}

			if (mode == RewriteMode.Having) {
				Predicate having = select.GetHaving();
				// HAVING is rewritten as a whole and must still be a predicate afterwards for the
				// cast to hold.
				having = (Predicate)ExpressionTreeUtil.RewriteWithMatcher(having, null, refMap);
				select.SetHaving(having);
			}
		}

		/// <summary>
		/// Matches expressions by their formatted text. Keys line up with the captured columns by
		/// index. A column that is not a function call, or whose formatting throws, gets a null key
		/// and is never matched. If the formatter cannot be created, nothing matches and every node
		/// is returned unchanged.
		/// </summary>
		internal sealed class OuterRefMap : IOrderer {
			private ItemList2<SqlNode> columns;
			private RecordList2<string> keys;
			private IdentifierFormatter formatter;

			public OuterRefMap() {
				try {
					formatter = IdentifierFormatter.Create();
				} catch (System.Exception) {
				}
			}

			public void Capture(ItemList2<SqlNode> items) {
				columns = items;
				keys = new RecordList2<string>();

				foreach (SqlNode item in items) {
					bool added = false;

					try {
						if (formatter != null && (item is FunctionCall)) {
							keys.Add(formatter.Format(item));
							added = true;
						}
					} catch (System.Exception) {
					}

					if (!added) {
						keys.Add(null);
					}
				}
			}

			public bool ShouldReplace(Expression node, Expression parent) {
				if (formatter == null || !(node is FunctionCall)) {
					return false;
				}

				string key;

				try {
					key = formatter.Format(node);
				} catch (System.Exception) {
					return false;
				}

				for (int index = 0; index < columns.GetCount(); index++) {
					string candidate = keys.GetAt(index);

					if (StringUtil.IsNullOrEmpty(candidate)) {
						continue;
					}

					if (key.Equals(candidate)) {
						return true;
					}
				}

				return false;
			}

			public Expression ReplaceNode(Expression node, Expression parent) {
				if (formatter == null || !(node is FunctionCall)) {
					return node;
				}

				string key;

				try {
					key = formatter.Format(node);
				} catch (System.Exception) {
					return node;
				}

				// The first column whose key equals the node's text wins, and the node becomes a
				// bare reference to that column's alias.
				for (int index = 0; index < columns.GetCount(); index++) {
					SqlNode column = columns.GetAt(index);
					string candidate = keys.GetAt(index);

					if (StringUtil.IsNullOrEmpty(candidate)) {
						continue;
					}

					if (key.Equals(candidate)) {
						return new ColumnExpression(column.GetAlias());
					}
				}

				return node;
			}
		}
	}
}
