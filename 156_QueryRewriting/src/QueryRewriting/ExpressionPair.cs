/*
 * Pairs a column definition with an expression and cannot be changed after construction; GetKey
 * and GetValue return exactly what the constructor received, null included.
 */
namespace QueryRewriting
{
    /// <summary>Represent a column in a table.</summary>
    public sealed class ExpressionPair
    {
        private readonly ColumnDefinition column;
        private readonly QueryRewriting.Expression value;

        public ExpressionPair(ColumnDefinition column, QueryRewriting.Expression value)
        {
            this.column = column;
            this.value = value;
        }

        public ColumnDefinition GetKey()
        {
            ColumnDefinition result = this.column;
            return result;
        }

        public QueryRewriting.Expression GetValue()
        {
            QueryRewriting.Expression result = value;
            return result;
        }
    }
}
