namespace QueryEngine {
    /// <summary>
    /// This is an collector walker to collect the variables list from the parse tree.
    /// </summary>
    internal sealed class StatementDispatcher : SqlTreeRewriter {
        private EventSink eventSink;
        /// <summary>
        /// Creates a new instance of the StatementDispatcher class.
        /// </summary>
        public StatementDispatcher(EventSink sink) {
            this.eventSink = sink;
        }

        /// <summary>
        /// Walks the specified parse tree node.
        /// </summary>
        /// <param name="node">The parse tree node.</param>
        public void Visit(IQueryNode node) {
            // Sets the phase to Collect before every walk, so the base rewriter runs in that mode.
            this.currentPhase = ResolveMode.Collect;
            if(node is QueryBlock) {
                QueryBlock block = (QueryBlock)node;
                this.Rewrite<QueryField>(block.GetFieldList());
            }
            else if(node.bs() != null) {
                this.Rewrite(node.bs());
            }
        }

        /// <summary>
        /// Executes pre-set action on the specified parse tree node.
        /// </summary>
        /// <param name="node">The parse tree node to be processed.</param>
        /// <returns>The new tree node that will replace the old one.</returns>
        protected override QueryField Rewrite(QueryField node) {
            // Every field is reported to the sink before its children are rewritten.
            this.eventSink.Gw(null, node);
            QueryField result = base.Rewrite(node);
            return result;
        }
    }
}
