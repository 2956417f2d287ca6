/*
 * Joins the tables of a multi-table select into one join tree of the configured kind, after its
 * child queries are rewritten. Both sides of a set operation are visited, and statements that are
 * not JobHandle are left alone. The tables are folded from the last back to the first, and the
 * single result replaces the table list while the filter is kept.
 */
using System;

namespace QueryRewriting {
	internal class DirectionalRewriter : RewriterBase {
		private JoinKind joinKind;

		public DirectionalRewriter(RewriterBase parent, CacheList<Exception> errors, JoinKind kind) : base(parent, errors) {
			joinKind = kind;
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
			Builder select = (Builder) statement;
			ChildRewriter rewriter = new ChildRewriter(this, errors, context);
			select.Accept(rewriter);
			if (!QueryShapeChecks.HasMultipleColumns(select)) {
				return;
			}
			ItemList<SqlTable> tables = select.GetTables();
			Condition where = statement.GetForeignKey();
			SqlTable result = tables.Get(tables.Size() - 1);
			for (int num = tables.Size() - 1; num >= 1; num--) {
				SqlTable previous = tables.Get(num - 1);
				bool flag = joinKind == JoinKind.Left || joinKind == JoinKind.Right || joinKind == JoinKind.Full;
				// Example with tables A, B, C and a left join: B is joined to C first. That result
				// already has a join, so it is parenthesized before A is joined to it, giving A
				// LEFT JOIN (B LEFT JOIN C).
				if (result.HasJoin() && flag) {
					result = SqlTable.Wrap(result).Parenthesize();
				}
				result = ExpressionRewriter.AttachJoinPredicate(previous, result, joinKind, false, false, null);
			}
			ItemList<SqlTable> joined = new ItemList<SqlTable>();
			joined.Add(result);
			select.SetTables(joined);
			select.ApplyForeignKey(where);
		}
	}
}
