/*
 * Holds one result item: an expression plus its kind and two flags, all fixed at construction.
 * GetName derives a name from the expression, and Clone makes a shallow copy that shares the
 * expression.
 */
namespace QueryEngine
{
    // Holds a column name in a query
    internal class IOrderItem : IValueHolder
    {
        private readonly SqlExpression expression;
        private readonly ExpressionKind kind;
        private readonly bool derived;
        private readonly bool isExplicit;

        public IOrderItem(SqlExpression b, ExpressionKind c, bool d, bool e)
        {
            this.expression = b;
            this.kind = c;
            this.derived = d;
            this.isExplicit = e;
        }

        /// <summary>
        /// A NamedExpression gives its own name, and a ColumnDefinition2 gives its evaluated text,
        /// with "" passed to GetText. Any other expression, or null, gives null.
        /// </summary>
        public string GetName()
        {
            string b;
            if (this.expression is NamedExpression)
            {
                b = ((NamedExpression)this.expression).Name();
            }
            else
            {
                if (this.expression is ColumnDefinition2)
                {
                    b = ((ColumnDefinition2)this.expression).Evaluate().GetText("");
                }
                else
                {
                    b = null;
                }
            }
            return b;
        }

        public ExpressionKind GetAlias()
        {
            ExpressionKind b = this.kind;
            return b;
        }

        public SqlExpression GetExpression()
        {
            SqlExpression b = this.expression;
            return b;
        }

        public bool IsDerived()
        {
            bool b = this.derived;
            return b;
        }

        public bool IsExplicit()
        {
            bool b = this.isExplicit;
            return b;
        }

        public object Clone()
        {
            object b = new IOrderItem(this.expression, this.kind, this.derived, this.isExplicit);
            return b;
        }
    }
}
