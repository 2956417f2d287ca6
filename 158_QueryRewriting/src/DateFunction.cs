/*
 * Reduces a date argument to a new value built from three of its parts. An argument that is
 * already a DateTimeParameterValue is used as is; anything else goes through ValueConverter.pb.
 * Any exception from that conversion is swallowed, so the function returns null instead of
 * throwing.
 */
using QueryRewriting;
using System;

namespace QueryRewriting
{
    internal class DateFunction : ScalarFunctionBase
    {
        public DateFunction() : base("DATE", 5, 1, 1)
        {
        }

        public override object Invoke(EvaluationContext context, object[] args)
        {
            ValidateArgumentCount(args);
            DateTimeParameterValue date = null;
            object result;
            bool flag = !(args[0] is DateTimeParameterValue);
            if (!flag)
            {
                date = (DateTimeParameterValue)args[0];
            }
            else
            {
                try
                {
                    date = ScalarFunctionBase.ValueConverter.pb(args[0], null);
                }
                catch (Exception)
                {
                }
            }
            flag = (date == null);
            if (flag)
            {
                result = null;
            }
            else
            {
                // The returned object is always a new one, built from u(), v() and o() with Nc(1)
                // applied; it is never the argument object itself.
                date = new DateTimeParameterValue(date.u(), date.v(), date.o());
                date.Nc(1);
                result = date;
            }
            return result;
        }
    }
}
