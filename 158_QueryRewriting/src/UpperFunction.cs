/*
 * Returns the argument in upper case with String.ToUpper, which follows the current culture; when
 * IsValidArgument returns true, the result is null.
 */
using System;

using QueryRewriting;
using EvdeFen.Sql;

namespace QueryRewriting
{
    internal class UpperFunction : ScalarFunctionBase
    {
        public UpperFunction() : base("UPPER", 16, 1, 1)
        {
        }

        public override object Invoke(EvaluationContext context, object[] args)
        {
            ValidateArgumentCount(args);

            if(IsValidArgument(args[0]))
                return null;

            string text = ValueConverter.pn(args[0], "");
            return text.ToUpper();
        }
    }
}
