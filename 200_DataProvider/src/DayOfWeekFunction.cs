/*
 * Implements DAYOFWEEK by returning getDayOfWeek plus one, so Sunday 0 to Saturday 6 becomes 1 to
 * 7. It returns null when IsTrueValue holds for the argument.
 */
namespace DataProvider {
  class DayOfWeekFunction : ScalarFunction {
    public DayOfWeekFunction()
      : base("DAYOFWEEK", 11, 1, 1) {
    }

    override public object Evaluate(FormulaContext evaluator, object[] parms) {
      this.ValidateArguments(parms);

      if (this.IsTrueValue(parms[0])) {
        return null;
      }

      DateValue date = Functions.makeDate(parms[0], new DateValue());

      return date.getDayOfWeek() + 1;
    }
  }
}
