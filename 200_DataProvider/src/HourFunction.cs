/*
 * Implements HOUR for one argument. When IsTrueValue holds the result is null; otherwise Ew is
 * read from the date that Functions.wb returns, with a new DateTimeParser passed as its fallback.
 */
namespace DataProvider {
    internal class HourFunction : ScalarFunction {
        public HourFunction() : base("HOUR", 11, 1, 1) { }

        public override object Evaluate(FormulaContext context, object[] args) {
            ValidateArguments(args);
            if (IsTrueValue(args[0])) return null;
            DateTimeParser date = Functions.wb(args[0], new DateTimeParser());
            return date.Ew();
        }
    }
}
