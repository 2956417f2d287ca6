/*
 * Implements FDWEEK. It steps the date back by getDayOfWeek to day 0, the day DAYNAME calls
 * Sunday, then moves seven days per optional week count. It returns that day without the time;
 * DateValue.now() is makeDate's fallback.
 */
namespace DataProvider {
  class FirstDayOfWeekFunction : ScalarFunction {
    public FirstDayOfWeekFunction()
      : base("FDWEEK", 5, 1, 2) {
    }

    override public object Evaluate(FormulaContext evaluator, object[] parms) {
      this.ValidateArguments(parms);

      DateValue date = Functions.makeDate(parms[0], DateValue.now());
      date.adjustDays(-date.getDayOfWeek());

      if (parms.Length >= 2) {
        int weeks = Functions.makeInt(parms[1], 0);
        date.adjustDays(7 * weeks);
      }

      return new DateValue(date.getYear(), date.getMonth(), date.getDay());
    }
  }
}
