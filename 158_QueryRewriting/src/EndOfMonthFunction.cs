/*
 * Returns the last day of the month that lies a given number of months from a start date, with the
 * count defaulting to 0. The start is taken as text and converted back to a date. An empty or
 * unconvertible start, or a count that fails integer conversion, raises an error instead of
 * returning null.
 */
using System;

namespace QueryRewriting {
    class EndOfMonthFunction : ScalarFunctionBase {
        public EndOfMonthFunction() : base("EOMONTH", 5, 1, 2) { }
        public override object Invoke(EvaluationContext context, object[] args) {
            ValidateArgumentCount(args);
            if (this.IsValidArgument(args[0]))
                return null;
            String startText = ScalarFunctionBase.ValueConverter.ToStringValue(args[0], null);
            String monthsText = "";
            if (args.Length > 1) {
                monthsText = ScalarFunctionBase.ValueConverter.ToStringValue(args[1], null);
            }
            int monthsToAdd = 0;
            // An empty start is rejected with the same message as a start that fails conversion
            // below.
            if (startText == null || startText.Length <= 0) {
                throw FunctionErrors.CreateException("Function",
                             "Function '{0}': The value for start_date is not a valid date.",
                             this.GetName());
            }
            DateTimeParameterValue start;
            try {
                start = ScalarFunctionBase.ValueConverter.ToDateTime(startText, new DateTimeParameterValue(0L));
            } catch (Exception) {
                throw FunctionErrors.CreateException("Function",
                             "Function '{0}': The value for start_date is not a valid date.",
                             this.GetName());
            }
            // A missing or empty count keeps monthsToAdd at 0.
            if (monthsText != null && monthsText.Length > 0) {
                try {
                    monthsToAdd = ScalarFunctionBase.ValueConverter.ToInt32(monthsText, 0);
                } catch (Exception) {
                    throw FunctionErrors.CreateException("Function",
                                 "Function '{0}': The value for month_to_add must be an integer.",
                                 this.GetName());
                }
            }
            // Goes one month past the target, takes the 1st of that month and subtracts a day, so
            // month lengths never have to be known. Example: 2024-02-10 with 0 becomes 2024-03-10,
            // then 2024-03-01, then 2024-02-29.
            start.AddMonths(monthsToAdd + 1);
            DateTimeParameterValue end = new DateTimeParameterValue(start.GetYear(), start.GetMonth(), 1);
            end.AddDays(-1);
            return end;
        }
    }
}
