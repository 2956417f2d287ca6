/*
 * A query node that holds a name string alongside the connection options kept by its base.
 */
namespace QueryRewriting
{
    /// <summary>AST Node that represents source of a column.</summary>
    public class NamedExpression : QueryRewriting.QueryNode
    {
        private string name;

        public NamedExpression(string name, QueryRewriting.ConnectionOptions options) : base(options)
        {
            this.name = name;
        }

        /// <summary>
        /// Used only by Clone, which then fills the base state and the name through CopyFrom.
        /// </summary>
        private NamedExpression(QueryRewriting.ConnectionOptions options) : base(options)
        {}

        public string Name()
        {
            string result = name;
            return result;
        }

        public override void Accept(QueryRewriting.IVisitor visitor)
        {}

        public override object Clone()
        {
            QueryRewriting.NamedExpression copy = new QueryRewriting.NamedExpression(null);
            copy.CopyFrom(this);
            object result = copy;
            return result;
        }

        protected override void CopyFrom(QueryRewriting.QueryNode source)
        {
            base.CopyFrom(source);
            // The cast throws InvalidCastException when source is not a NamedExpression, so only
            // nodes of this type can be copied in.
            QueryRewriting.NamedExpression other = (QueryRewriting.NamedExpression)source;
            name = other.name;
        }
    }
}
