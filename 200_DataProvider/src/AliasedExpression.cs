/*
 * Pairs an expression with an alias value and two flags, and derives a display name from the
 * wrapped expression. Nothing changes after construction, so Clone2 just builds a new instance
 * over the same four values.
 */
namespace DataProvider
{
    public class AliasedExpression : IProvider
    {
        private readonly Expression expression;
        private readonly Direction alias;
        private readonly bool hasAlias;
        private readonly bool hidden;

        public AliasedExpression(Expression expression, Direction alias, bool hasAlias, bool hidden)
        {
            this.expression = expression;
            this.alias = alias;
            this.hasAlias = hasAlias;
            this.hidden = hidden;
        }

        /// <summary>
        /// The name depends on the runtime type. A SqlNode supplies its own name, a ValueExpression
        /// is formatted with an empty string as the fallback, and any other expression yields null.
        /// </summary>
        public string GetName()
        {
            string name;
            if (expression is SqlNode)
            {
                name = ((SqlNode)expression).GetName();
            }
            else if (expression is ValueExpression)
            {
                name = ((ValueExpression)expression).GetValue()
                    .FormatOrDefault("");
            }
            else
            {
                name = null;
            }
            return name;
        }

        public Direction GetAlias()
        {
            return alias;
        }

        public Expression GetExpression()
        {
            return expression;
        }

        public bool HasAlias()
        {
            return hasAlias;
        }

        public bool IsHidden()
        {
            return hidden;
        }

        /// <summary>
        /// The copy refers to the same Expression object rather than a cloned one.
        /// </summary>
        public object Clone2()
        {
            return new AliasedExpression(expression, alias, hasAlias, hidden);
        }
    }
}
