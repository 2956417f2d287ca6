/*
 * Returns the first argument as text through ValueConverter.pn with an empty-string default. It
 * returns null when AllArgumentsValid returns false, and an empty string when there is no
 * argument.
 */
using QueryRewriting;
using EvdeFen.Sql;

namespace QueryRewriting
{
    internal class ToStringFunction : ScalarFunctionBase
    {
        public ToStringFunction() : base("TOSTRING", 16, 1, 1)
        {
        }

        public override object Invoke(EvaluationContext context, object[] args)
        {
            if(!AllArgumentsValid(args, true))
            {
                return null;
            }

            if(args != null && args.Length > 0)
            {
                return ValueConverter.pn(args[0], "");
            }
            else
            {
                return "";
            }
        }
    }
}
