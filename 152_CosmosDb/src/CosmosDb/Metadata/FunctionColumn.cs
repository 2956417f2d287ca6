/*
 * Wraps a ParameterNode as a named column. The constructor passes the name as both base arguments
 * and caches the parameter's m() text, which GetExpressionText returns. aU, aQ and ad all answer
 * from the wrapped parameter, and CF clones the column with the same name and the same parameter
 * object.
 */
namespace CosmosDb.Metadata
{
    internal sealed class FunctionColumn : IdentifierNode
    {
        private readonly ParameterNode parameter;
        private string expressionText = null;

        public FunctionColumn(string name, ParameterNode parameter) : base(name, name)
        {
            this.parameter = parameter;
            // The text is cached once here, so later changes seen through parameter.m() are not
            // reflected. The parameter must be non-null at construction because m() is called on
            // it.
            this.expressionText = this.parameter.m();
        }

        public string GetExpressionText()
        {
            string result = this.expressionText;
            return result;
        }

        public override ExpressionNode aU()
        {
            ExpressionNode result = parameter;
            return result;
        }

        public override bool Equals(string value)
        {
            bool result;
            // When ConnectionStringUtil.cI(value) holds, the result is false and PathHelper.q is
            // never called.
            if (!ConnectionStringUtil.cI(value))
            {
                result = PathHelper.q(value, R());
            }
            else
            {
                result = false;
            }
            
            return result;
        }

        public override object CF()
        {
            // The clone shares the same ParameterNode instance instead of copying it.
            FunctionColumn result = new FunctionColumn(this.E(), parameter);
            result.Ja(this);

            return result;
        }

        public override bool aQ()
        {
            bool result = !(parameter == null);
            return result;
        }

        public override RJe ad()
        {
            RJe result;
            if (parameter != null)
            {
                result = parameter.ad();
            }
            else
            {
                result = RJe.s();
            }

            return result;
        }

        public override bool aJ()
        {
            bool result = !(this.E() == null);
            return result;
        }
    }
}
