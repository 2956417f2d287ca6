/*
 * Gathers, into a caller-supplied list, the value expressions of visited columns that a filter
 * accepts; NullParameterFilter accepts only parameters whose value is null. Tables, statements,
 * conditions and order items are ignored.
 */
namespace ellalix
{
    internal sealed class ExpressionCollector : ISqlNodeVisitor
    {
        private readonly NodeList<SqlExpression> expressions;

        private readonly IExpressionFilter filter;

        public ExpressionCollector(NodeList<SqlExpression> expressions, IExpressionFilter filter)
        {
            this.expressions = expressions;
            this.filter = filter;
        }

        public void Visit(SqlTable table)
        {
        }

        public void Visit(SqlStatement statement)
        {
        }

        public void Visit(SqlColumn column)
        {
            SqlExpression expression = column.GetExpression();

            if (expression == null)
            {
                return; // do nothing
            }

            // Accepted expressions are appended to the shared list in visit order, so an
            // expression visited twice is added twice.
            if (this.filter.Accept(expression))
            {
                expressions.Add(expression);
            }
        }

        public void Visit(SqlCondition condition)
        {
        }

        public void Visit(SqlOrderItem item)
        {
        }
    }

    internal sealed class NullParameterFilter : IExpressionFilter
    {
        /// <summary>
        /// Accepts an expression only when it is a SqlValue that is a parameter and whose value
        /// info has the Null kind.
        /// </summary>
        public bool Accept(SqlExpression expression)
        {
            if (!(expression is SqlValue))
            {
                return false;
            }

            var value = (SqlValue)expression;

            if (!value.IsParameter())
            {
                return false;
            }

            ValueInfo info = value.GetValueInfo();
            return info.GetKind() == ValueKind.Null;
        }
    }
}
