/*
 * Implements JSON_ESCAPE: a string argument is passed to StringUtil.Fb with false and that result
 * is returned. A true IsValidArgument gives null, and any other argument type raises a function
 * error.
 */
namespace QueryRewriting
{
    /// <summary>Expression JSON_ESCAPE implementation.</summary>
    internal class JsonEscapeFunction : ScalarFunctionBase
    {
        public JsonEscapeFunction()
            : base("JSON_ESCAPE", 16, 1, 1)
        {
        }

        public override object Invoke(EvaluationContext ctx, object[] args)
        {
            this.ValidateArgumentCount(args);

            if (this.IsValidArgument(args[0]))
            {
                return null;
            }

            if (args[0] is string)
            {
                return StringUtil.Fb((string)args[0], false);
            }

            throw FunctionErrors.CreateException("Function", "Function '{0}': The parameter is not a valid value.", this.GetName());
        }
    }
}
