/*
 * Gives a select that has no table the named dummy table as its source, after its child queries
 * are rewritten. Both sides of a set operation are visited, and statements that are not JobHandle
 * are skipped.
 */
using System;

namespace QueryRewriting {
	internal sealed class DummyTableInserter : RewriterBase {
		private static readonly string DummyTableName = "#DUMMY";

		public DummyTableInserter(RewriterBase parent, CacheList<Exception> errors) : base(parent, errors) {
		}

		public override void Visit(TableStatement statement, VisitContext context) {
			if (!(statement is JobHandle)) {
				return;
			}
			if (statement is ColumnPair) {
				Visit(((ColumnPair) statement).GetLeft(), context);
				Visit(((ColumnPair) statement).GetRight(), context);
				return;
			}
			ChildRewriter rewriter = new ChildRewriter(this, errors, context);
			statement.Accept(rewriter);
			Builder select = (Builder) statement;
			// Any ordering or grouping on such a select is replaced by an empty list before the
			// dummy table is set.
			if (select.GetTable() == null) {
				if (select.GetOrderBy() != null && select.GetOrderBy().Size() > 0) {
					select.SetOrderBy(new ItemList<AliasedExpression>());
				}
				if (select.GetGroupBy() != null && select.GetGroupBy().Size() > 0) {
					select.SetGroupBy(new ItemList<Expression>(), false);
				}
				select.SetTable(SqlTable.Named(DummyTableName).Build());
			}
		}
	}
}
