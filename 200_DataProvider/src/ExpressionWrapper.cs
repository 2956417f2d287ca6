/*
 * Adapts a BinaryExpression to a SqlNode, passing an optional name to the base as both of its
 * first two arguments. The wrapper counts as resolved only when the wrapped expression exists and
 * is constant. Only then does Evaluate delegate to it; otherwise evaluation yields the null value.
 */
namespace DataProvider
{
    internal sealed class ExpressionWrapper : SqlNode, IAcceptor
    {
        private readonly BinaryExpression expression;

        public ExpressionWrapper(BinaryExpression expression)
            : base(null, null, false)
        {
            this.expression = expression;
        }

        /// <summary>
        /// The named flag follows whether a name was given, so a null name produces an unnamed
        /// wrapper.
        /// </summary>
        public ExpressionWrapper(string name, BinaryExpression expression)
            : base(name, name, name != null)
        {
            this.expression = expression;
        }

        public ExpressionWrapper(string name, BinaryExpression expression, bool named)
            : base(name, name, named)
        {
            this.expression = expression;
        }

        public override Expression GetExpression()
        {
            return expression;
        }

        /// <summary>
        /// Comparison against a string never matches for this node type.
        /// </summary>
        public override bool Equals(string other)
        {
            return false;
        }

        public override bool IsResolved()
        {
            return expression != null && expression.IsConstant();
        }

        public override SqlValue Evaluate()
        {
            SqlValue value;
            if (IsResolved())
            {
                value = expression.Evaluate();
            }
            else
            {
                value = SqlValue.GetNullValue();
            }
            return value;
        }

        /// <summary>
        /// The copy keeps the same BinaryExpression instance and carries over the name and named
        /// flag. CopyFrom then copies the base state.
        /// </summary>
        public override object Clone()
        {
            ExpressionWrapper copy = new ExpressionWrapper(GetName(), expression, HasName());
            copy.CopyFrom(this);
            return copy;
        }
    }
}
