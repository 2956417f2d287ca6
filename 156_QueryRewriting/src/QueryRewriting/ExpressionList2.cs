/*
 * A CompositeExpression that passes its kind and item list to the base constructor and adds no
 * behavior of its own.
 */
namespace QueryRewriting
{
    internal class ExpressionList2 : CompositeExpression
    {
        public ExpressionList2(CompositeKind kind, QueryRewriting.ExpressionList<QueryRewriting.Expression2> items) : base(kind, items)
        {}
    }
}
