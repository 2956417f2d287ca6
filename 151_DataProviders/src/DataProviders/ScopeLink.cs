/*
 * A SqlExpr that wraps one QueryNode, is never a wildcard, and takes LiteralFactory.W() as its
 * descriptor.
 */
namespace DataProviders
{
	internal sealed class ScopeLink : SqlExpr
    {
        private readonly QueryNode scope;
        public ScopeLink(QueryNode scope)
        {
            this.scope = scope;
        }
        public QueryNode GetScope()
        {
            QueryNode result = this.scope;
            return result;
        }
        public override bool IsWildcard()
        {
            bool result = false;
            return result;
        }
        public override LiteralFactory GetDescriptor()
        {
            LiteralFactory result = LiteralFactory.W();
            return result;
        }
        /// <summary>
        /// Wraps the result of the node's Clone() in a new ScopeLink. CopyState is empty because
        /// the constructor already sets the only field.
        /// </summary>
        public override object Mk()
        {
            object result = new ScopeLink((QueryNode)this.scope.Clone());
            return result;
        }
        protected override void CopyState(SqlExpr other)
        {
        }
    }
}
