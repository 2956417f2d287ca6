namespace Archiving {
    /// <summary>
    /// Rewriter that includes every statement.
    /// </summary>
    internal sealed class AcceptAllFilter : ExpressionRewriter2 {
        
        /// <summary>
        /// Every statement is included, so the rewriter visits and rewrites all of them.
        /// </summary>
        protected override bool ShouldInclude(SqlStatement2 statement) {
            bool include = true;
            return include;
        }
    }
}
