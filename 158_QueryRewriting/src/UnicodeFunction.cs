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
            // An empty string has no first character, so it yields null.
            string text = ValueConverter.pn(args[0], null);
            return text.Length > 0 ? (object)(int)text[0] : null;
        }
    }
}
