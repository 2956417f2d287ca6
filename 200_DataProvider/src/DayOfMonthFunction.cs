/*
 * Implements DAYOFMONTH by passing its arguments unchanged to its own DayFunction instance, so the
 * checks, null handling and result are those of DAY.
 */
namespace DataProvider {
  class DayOfMonthFunction : ScalarFunction {
    private DayFunction day;

    public DayOfMonthFunction()
      : base("DAYOFMONTH", 11, 1, 1) {
      this.day = new DayFunction();
    }

    override public object Evaluate(FormulaContext evaluator, object[] parms) {
      object result = this.day.Evaluate(evaluator, parms);

      return result;
    }
  }
}
