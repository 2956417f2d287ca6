/*
 * Implements DAYOFYEAR: returns getDayOfYear for the argument converted to a DateValue, or null
 * when IsTrueValue holds for the argument.
 */
namespace DataProvider {
  class DayOfYearFunction : ScalarFunction {
    public DayOfYearFunction()
      : base("DAYOFYEAR", 11, 1, 1) {
    }

    override public object Evaluate(FormulaContext evaluator, object[] parms) {
      this.ValidateArguments(parms);

      if (this.IsTrueValue(parms[0])) {
        return null;
      }

      DateValue date = Functions.makeDate(parms[0], new DateValue());

      return date.getDayOfYear();
    }
  }
}
