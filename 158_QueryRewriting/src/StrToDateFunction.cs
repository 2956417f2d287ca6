/*
 * Parses the first argument as a date-time, using the second as its format, through
 * DateTimeParameterValue.u. Any exception from that call turns into null instead of an error. Only
 * the first argument goes through IsValidArgument, and when it returns true the result is null.
 */
using System;
using QueryRewriting;
using EvdeFen.Sql;

namespace QueryRewriting
{
    internal class StrToDateFunction : ScalarFunctionBase
    {
        public StrToDateFunction() : base("STRTODATE", 6, 2, 2)
        {
        }

        public override object Invoke(EvaluationContext context, object[] args)
        {
            ValidateArgumentCount(args);

            if(IsValidArgument(args[0]))
                return null;

            string text = ValueConverter.pn(args[0], "");
            string format = ValueConverter.pn(args[1], "");

            DateTimeParameterValue value;
            try
            {
                value = DateTimeParameterValue.u(text, format);
                return value;
            }
            catch(Exception e)
            {
                return null;
            }
        }
    }
}
