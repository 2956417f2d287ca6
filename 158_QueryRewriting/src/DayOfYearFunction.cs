/*
 * Returns GetDayOfYear for a date converted through ValueConverter; an argument for which
 * IsValidArgument is true gives null.
 */
namespace QueryRewriting {
    class DayOfYearFunction : ScalarFunctionBase {
        public DayOfYearFunction() : base("DAYOFYEAR", 11, 1, 1) { }
        public override object Invoke(EvaluationContext context, object[] args) {
            ValidateArgumentCount(args);
            if (this.IsValidArgument(args[0]))
                return null;
            DateTimeParameterValue date = ScalarFunctionBase.ValueConverter.ToDateTime(args[0], new DateTimeParameterValue());
            return date.GetDayOfYear();
        }
    }
}
