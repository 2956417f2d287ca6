/*
 * A column reference with the fixed text "*", either bare or bound to a query, that never carries
 * a scope.
 */
namespace QueryRewriting
{
    /// <summary>Indicates nondelimited wildcard.</summary>
    internal sealed class WildcardExpression : QueryRewriting.ColumnReference, QueryRewriting.IVisitorTarget
    {
        public WildcardExpression() : base("*")
        {}

        public WildcardExpression(QueryRewriting.SelectQuery query) : base(query, "*")
        {}

        /// <summary>{@inheritDoc}</summary>
        public override bool Equals(string text)
        {
            // Only the exact text "*" matches; null and empty strings return false before Equals
            // is called on them.
            bool result;
            bool empty = QueryRewriting.StringUtil2.IsNullOrEmpty(text);
            if (!empty)
            {
                result = text.Equals("*");
            }
            else
            {
                result = false;
            }
            return result;
        }

        public override bool HasScope()
        {
            bool result = false;
            return result;
        }

        public override QueryRewriting.SqlValue GetScope()
        {
            // A new empty value is made on each call, in keeping with HasScope returning false.
            QueryRewriting.SqlValue result = QueryRewriting.SqlValue.CreateEmpty();
            return result;
        }

        public override object Clone()
        {
            // The copy is bound to the same Table as this node before CopyFrom fills in the rest.
            QueryRewriting.WildcardExpression copy = new QueryRewriting.WildcardExpression(this.Table);
            copy.CopyFrom(this);
            object result = copy;
            return result;
        }
    }
}
