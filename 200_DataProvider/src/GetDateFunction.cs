/*
 * Implements GETDATE with no arguments: after validation the call is handed to a new
 * CurrentTimestampFunction and its result is returned unchanged.
 */
namespace DataProvider {
    internal class GetDateFunction : ScalarFunction {
        public GetDateFunction() : base("GETDATE", 6, 0, 0) { }

        public override object Evaluate(FormulaContext context, object[] args) {
            ValidateArguments(args);
            CurrentTimestampFunction current = new CurrentTimestampFunction();
            return current.Evaluate(context, args);
        }
    }
}
