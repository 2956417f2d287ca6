/*
 * Evaluates a function that takes no arguments: once ValidateArgumentCount accepts the empty
 * argument list, it returns whatever DateTimeParameterValue.s() yields and never reads the
 * context.
 */
using QueryRewriting;

namespace QueryRewriting
{
    internal class CurrentTimestampFunction : ScalarFunctionBase
    {
        public CurrentTimestampFunction() : base("CURRENT_TIMESTAMP", 6, 0, 0)
        {
        }

        public override object Invoke(EvaluationContext context, object[] args)
        {
            ValidateArgumentCount(args);
            object now = DateTimeParameterValue.s();
            return now;
        }
    }
}
