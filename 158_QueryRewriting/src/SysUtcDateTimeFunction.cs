/*
 * Reads no argument after the count check and returns the value of
 * DateTimeParameterValue.s().VS(); the context is not used.
 */
using QueryRewriting;
using EvdeFen.Sql;

namespace QueryRewriting
{
    internal class SysUtcDateTimeFunction : ScalarFunctionBase
    {
        public SysUtcDateTimeFunction() : base("SYSUTCDATETIME", 6, 0, 0)
        {
        }

        public override object Invoke(EvaluationContext context, object[] args)
        {
            ValidateArgumentCount(args);
            object ret = DateTimeParameterValue.s().VS();
            return ret;
        }
    }
}
