/*
 * Merges comparisons against a SEARCH group into a single TEXT comparison for each rewriter
 * instance. A comparison qualifies when its left side is a GroupExpression whose name matches
 * SEARCH and which has more than one argument; all others go to the base rewriter. The first
 * qualifying comparison becomes a TEXT group around a new literal holding the last argument's
 * value. Each later one appends a space and its value to that literal and returns null.
 */
using System;

namespace ApiScript.Translation {
	internal sealed class TextSearchMerger : QueryRewriter {
		protected internal override Expression2 Rewrite(BinaryExpression comparison) {
			Expression left = comparison.U();
			bool matches = left is GroupExpression;
			if (!matches) {
				Expression2 result = base.Rewrite(comparison);
				return result;
			} else {
				GroupExpression group = (GroupExpression)left;
				matches = StringHelper.SY("SEARCH", ((Document)group).K());
				if (!matches) {
					Expression2 notSearch = base.Rewrite(comparison);
					return notSearch;
				} else {
					matches = group.K().j() > 1;
					if (!matches) {
						Expression2 tooFew = base.Rewrite(comparison);
						return tooFew;
					} else {
						int count = group.K().j();
						Expression last = group.K().c(count - 1);
						// searchLiteral persists across calls on the same instance. With values
						// red and then car, the single literal ends as red car when r returns them
						// as written.
						matches = this.searchLiteral == null;
						if (!matches) {
							TypedValue added = last.Rq();
							TypedValue existing = this.searchLiteral.Rq();
							TypedValue merged = new TypedValue(ValueKind.String, existing.r("") + " " + added.r(""));
							this.searchLiteral.o(merged);
							Expression2 none = null;
							return none;
						} else {
							this.searchLiteral = new LiteralExpression(last.Rq());
							DocumentList<Expression> arguments = new DocumentList<Expression>();
							arguments.Add(this.searchLiteral);
							GroupExpression text = new GroupExpression("TEXT", arguments);
							BinaryExpression rewritten = new BinaryExpression(text, comparison.t(), comparison.o(), comparison.j());
							return rewritten;
						}
					}
				}
			}
		}

		private LiteralExpression searchLiteral = null;
	}
}
