/*
 * Returns a day number for a date: the result of G against the fixed calendar start, cast to int,
 * plus DayOffset. A null from ValueConverter.pb gives null, and dates before the calendar start
 * throw.
 */
using QueryRewriting;
using EvdeFen.Sql;

namespace QueryRewriting
{
    internal class ToDaysFunction : ScalarFunctionBase
    {
        public ToDaysFunction() : base("TO_DAYS", 11, 1, 1)
        {
        }

        public override object Invoke(EvaluationContext context, object[] args)
        {
            ValidateArgumentCount(args);

            DateTimeParameterValue date = ValueConverter.pb(args[0], null);
            if(date == null)
                return null;
            if(date.x() < CalendarStart.x())
            {
                throw FunctionErrors.CreateException("Function", "Function '{0}': The parameter '{1}' shouldn't be earlier than 1582-10-15, since for date earlier than 1582-10-15, the function is not reliable.", new object[] { GetName(), date.ToString() });
            }

            return (int)date.G(CalendarStart, 0) + DayOffset;
        }

        /// <summary>
        /// Both fields are static and shared by every call; CalendarStart is midnight on the
        /// earliest accepted date.
        /// </summary>
        static DateTimeParameterValue CalendarStart = new DateTimeParameterValue(1582, 10, 15, 0, 0, 0);
        static int DayOffset = 578101;
    }
}
