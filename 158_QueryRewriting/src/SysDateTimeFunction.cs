/*
 * Delegates to a new CurrentTimestampFunction on each call, passing the same context and args, and
 * returns its result unchanged.
 */
using QueryRewriting;
using EvdeFen.Sql;

namespace QueryRewriting
{
    internal class SysDateTimeFunction : ScalarFunctionBase
    {
        public SysDateTimeFunction() : base("SYSDATETIME", 6, 0, 0)
        {
        }

        public override object Invoke(EvaluationContext context, object[] args)
        {
            ValidateArgumentCount(args);
            CurrentTimestampFunction function = new CurrentTimestampFunction();
            object ret = function.Invoke(context, args);
            return ret;
        }
    }
}
