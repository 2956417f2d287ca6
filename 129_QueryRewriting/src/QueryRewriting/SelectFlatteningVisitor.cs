/*
 * After child queries are rewritten, a select that has a table, passes GetTableName and returns
 * exactly one NamedItem column loses DISTINCT and is limited to one row. Set operations are
 * visited on both sides.
 */
using System;

namespace QueryRewriting {
	internal sealed class SelectFlatteningVisitor : RewriterBase {
		/// <summary>
		/// One shared literal 1 is used as the limit for every rewritten select.
		/// </summary>
		private static readonly Literal LimitOne = new Literal(new ConstantInfo(LiteralKind.Integer, "1"));

		public SelectFlatteningVisitor(RewriterBase parent, CacheList<Exception> errors) : base(parent, errors) {
		}

		public override void Visit(TableStatement statement, VisitContext context) {
			if (statement is ColumnPair) {
				Visit(((ColumnPair) statement).GetLeft(), context);
				Visit(((ColumnPair) statement).GetRight(), context);
			} else {
				ChildRewriter rewriter = new ChildRewriter(this, errors, context);
				statement.Accept(rewriter);
				Builder select = (Builder) statement;
				if (select.GetTable() == null) {
					return;
				}
				if (select.GetTableName() && select.GetColumns().Size() == 1 && select.GetColumns().Get(0) is NamedItem) {
					select.SetDistinct(false);
					select.SetLimit(LimitOne);
				}
			}
		}
	}
}
