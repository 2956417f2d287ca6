/*
 * Rewrites query expressions only in Parameters or Full mode and otherwise defers to the base
 * rewriter. A parameter marker whose F() is false is replaced by a new marker named from the
 * shared parameter collection. Each element of an array term is rewritten in place. Full mode
 * rebuilds a column expression when its inner term changes. Span order specs in a date or
 * date-time category are kept as they are.
 */
using System;

namespace QueryEngine {
    internal class ExpressionRewriter : QueryRewriter {
        protected override ITerm RewriteExpression(ITerm c) {
            if (this.cjq != RewriteMode.Parameters && this.cjq != RewriteMode.Full) return base.RewriteExpression(c);
            if (c is ParameterMarker) {
                var e = (ParameterMarker)c;
                if (!e.F()) {
                    // The new name is one more than H() on the collection, so if H() returns 2 the
                    // marker is named "@3".
                    var g = "@" + (this.cjr.vR().H() + 1);
                    var j = new ParameterMarker(g, e.vR());
                    this.cjr.vR().Add(j);
                    return j;
                }
            } else if (c is IArrayTerm) {
                var m = ((IArrayTerm)c).C();

                for (var n = 0; n < m.Length; n++) {
                    var o = m[n];
                    m[n] = RewriteExpression(o);
                }

                return c;
            }

            return base.RewriteExpression(c);
        }

        protected override INode RewriteExpression(INode c) {
            if (this.cjq == RewriteMode.Full && c is ColumnExpr) {
                var e = (ColumnExpr)c;

                if (e.vT() != null) {
                    var g = this.RewriteExpression(e.vT());

                    if (g != e.vT())
                        return new ColumnExpr(e.C(), g);
                }
            }

            return base.RewriteExpression(c);
        }

        protected override OrderSpec RewriteExpression(OrderSpec c) {
            if (c is ISpanTerm) {
                var e = (ISpanTerm)c;

                if (ColumnCategory.DateTime == e.r() || ColumnCategory.Date == e.r())
                    return c;
            }

            return base.RewriteExpression(c);
        }
    }
}
