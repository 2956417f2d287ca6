/*
 * Implements FDMONTH: converts the first argument with DateValue.now() as makeDate's fallback and
 * applies the optional month count through setMonth. It returns the first day of the resulting
 * month, without the time.
 */
namespace DataProvider {
  class FirstDayOfMonthFunction : ScalarFunction {
    public FirstDayOfMonthFunction()
      : base("FDMONTH", 5, 1, 2) {
    }

    override public object Evaluate(FormulaContext evaluator, object[] parms) {
      this.ValidateArguments(parms);

      DateValue date = Functions.makeDate(parms[0], DateValue.now());

      if (parms.Length >= 2) {
        int months = Functions.makeInt(parms[1], 0);
        date.setMonth(months);
      }

      return new DateValue(date.getYear(), date.getMonth(), 1);
    }
  }
}
