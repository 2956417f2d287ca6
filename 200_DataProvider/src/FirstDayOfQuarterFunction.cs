/*
 * Implements FDQUARTER. It converts the date with DateValue.now() as makeDate's fallback, moves it
 * by three months per optional quarter, then moves it back to the first month of its quarter. It
 * returns the first day of that month.
 */
namespace DataProvider {
  class FirstDayOfQuarterFunction : ScalarFunction {
    public FirstDayOfQuarterFunction()
      : base("FDQUARTER", 5, 1, 2) {
    }

    override public object Evaluate(FormulaContext evaluator, object[] parms) {
      this.ValidateArguments(parms);

      DateValue date = Functions.makeDate(parms[0], DateValue.now());

      // adjust months
      if (parms.Length >= 2) {
        int quarters = Functions.makeInt(parms[1], 0);
        date.setMonth(quarters * 3);
      }

      // adjust to first quarter day
      date.setMonth(((date.getMonth() - 1) % 3) * -1);
      return new DateValue(date.getYear(), date.getMonth(), 1);
    }
  }
}
