using System;

namespace QueryRewriting {
    /*Function DAY(date_expr)

The DAY() function returns the day of the month of date_expr as an int.

The input can also be a String.
*/
    class DayFunction : ScalarFunctionBase {
        public DayFunction() : base("DAY", 11, 1, 1) { }
        public override object Invoke(EvaluationContext context, object[] args) {
            ValidateArgumentCount(args);
            // Get an arg.
            if (this.IsValidArgument(args[0]))
                return null;
            // Try to convert to a date value.
            DateTimeParameterValue date = ScalarFunctionBase.ValueConverter.ToDateTime(args[0], new DateTimeParameterValue());
            return date.GetDay();
        }
    }
}
