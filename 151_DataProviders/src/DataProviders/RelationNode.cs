/*
 * Base for nodes that hold an ordered list of child queries and have no primary item of their own.
 */
namespace DataProviders {
    internal abstract class RelationNode : QueryNode {
        private ItemList<QueryNode> children = new ItemList<QueryNode>();
        protected RelationNode() : base((Mid)null) {
        }
        public void AddChild(QueryNode child) {
            this.children.Add(child);
        }
        public ItemList<QueryNode> GetChildren() {
            ItemList<QueryNode> result = this.children;
            return result;
        }
        /// <summary>
        /// Sort keys are not kept: setting them does nothing, and reading them always gives null.
        /// </summary>
        public override void SetSortKeys(ExprList<OrderItem> keys) {
        }
        public override ExprList<OrderItem> GetSortKeys() {
            ExprList<OrderItem> keys = null;
            return keys;
        }
        public override void VisitChildren(IVisitorSink sink) {
            QueryNode child;
            using (TextEnumerator<QueryNode> enumerator = children.GetItemEnumerator()) {
                while (enumerator.MoveNext()) {
                    child = enumerator.Current;
                    // The sink is passed to each child's VisitChildren in list order; this node
                    // itself is never handed to the sink.
                    child.VisitChildren(sink);
                }
            }
        }
    }
}
