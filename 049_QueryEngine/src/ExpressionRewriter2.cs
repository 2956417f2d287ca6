/*
 * Base class for rewriters, with defaults that match nothing and return null. It includes
 * context-aware variants that take a RewriteContext.
 */
namespace QueryEngine {
    internal abstract class ExpressionRewriter2 : IRouteMatcher {
        public virtual ExpressionBase Resolve(ColumnBase column) {
            return null;
        }
        public virtual bool Matches(ColumnBase column) {
            return false;
        }
        public virtual ExpressionBase TryRewriteWithContext(ColumnBase column, RewriteContext context) {
            return null;
        }
        public virtual bool CanRewriteWithContext(ColumnBase column, RewriteContext context) {
            return false;
        }
    }
}
