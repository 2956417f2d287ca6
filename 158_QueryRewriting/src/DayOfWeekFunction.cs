/*
 * Returns GetDayOfWeek plus one, so index 0 gives 1 and index 6 gives 7; a date for which
 * IsValidArgument is true gives null.
 */
namespace QueryRewriting {
    class DayOfWeekFunction : ScalarFunctionBase {
        public DayOfWeekFunction() : base("DAYOFWEEK", 11, 1, 1) { }
        public override object Invoke(EvaluationContext context, object[] args) {
            ValidateArgumentCount(args);
            if (this.IsValidArgument(args[0]))
                return null;
            DateTimeParameterValue date = ScalarFunctionBase.ValueConverter.ToDateTime(args[0], new DateTimeParameterValue());
            return date.GetDayOfWeek() + 1;
        }
    }
}
