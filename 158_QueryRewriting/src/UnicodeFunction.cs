using QueryRewriting;
using EvdeFen.Sql;

namespace QueryRewriting
{
    internal class UnicodeFunction : ScalarFunctionBase
    {
        public UnicodeFunction() : base("UNICODE", 11, 1, 1)
        {
        }

        public override object Invoke(EvaluationContext context, object[] args)
        {
            if(!AllArgumentsValid(args, true))
            {
                return null;
            }

            // Returns only the first UTF-16 code unit; for a surrogate pair this is the high
            // surrogate.
            return (int)ValueConverter.pn(args[0], null)[0];
        }
    }
}
