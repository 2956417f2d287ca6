/*
 * Implements DAY: converts the single argument to a DateValue and returns its day of the month as
 * an int. It returns null when IsTrueValue holds for the argument.
 */
namespace DataProvider {
  class DayFunction : ScalarFunction {
    public DayFunction()
      : base("DAY", 11, 1, 1) {
    }

    override public object Evaluate(FormulaContext evaluator, object[] parms) {
      this.ValidateArguments(parms);

      if (this.IsTrueValue(parms[0])) {
        return null;
      }

      DateValue date = Functions.makeDate(parms[0], new DateValue());

      return date.getDay();
    }
  }
}
