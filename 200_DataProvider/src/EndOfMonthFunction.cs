using System;

namespace DataProvider {
  /// <summary>
  /// This class will return the last date of the month
  /// for a given date and an optional month argument.  If the
  /// optional month is not given, it will just return the last
  /// day of the month for the given date.
  /// </summary>
  class EndOfMonthFunction : ScalarFunction {
    public EndOfMonthFunction()
      : base("EOMONTH", 5, 1, 2) {
    }

    override public object Evaluate(FormulaContext evaluator, object[] parms) {
      this.ValidateArguments(parms);

      if (this.IsTrueValue(parms[0])) {
        return null;
      }

      string dateArg = Functions.makeString(parms[0], null);
      string monthArg = "";

      if (parms.Length > 1) {
        monthArg = Functions.makeString(parms[1], null);
      }

      int monthN = 0;

      if (dateArg == null || dateArg.Length == 0) {
        throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("The value for start_date is not a valid date.", new object[0]), new object[0]);
      }

      DateValue date;

      try {
        // Conversion failures are rethrown as a uniform start_date error.
        date = Functions.makeDate(dateArg, new DateValue(0L));
      }
      catch (Exception) {
        throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("The value for start_date is not a valid date.", new object[0]), new object[0]);
      }

      if (monthArg != null && monthArg.Length > 0) {
        try {
          // A non-numeric month offset is reported as an integer error rather than treated as 0.
          monthN = Functions.makeInt(monthArg, 0);
        }
        catch (Exception) {
          throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("The value for month_to_add must be an integer.", new object[0]), new object[0]);
        }
      }

      // Moves one month past the target month, then its first day minus one gives the target's
      // last day, e.g. 2024-01-15 with offset 1: March 1 minus one day is 2024-02-29.
      date.setMonth(monthN + 1);
      DateValue dDate = new DateValue(date.getYear(), date.getMonth(), 1);
      dDate.adjustDays(-1);
      return dDate;
    }
  }
}
