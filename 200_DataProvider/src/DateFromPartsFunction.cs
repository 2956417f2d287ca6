/*
 * Implements DATEFROMPARTS, which builds a date from year, month and day arguments after simple
 * range checks. If IsTrueValue reports true for any of the three, the result is null.
 */
namespace DataProvider {
  internal class DateFromPartsFunction : ScalarFunction {
    
    public DateFromPartsFunction() :
        base("DATEFROMPARTS", 5, 3, 3) {
    }
    
    public override object Evaluate(FormulaContext context, object[] args) {
      ValidateArguments(args);
      int year;
      int month;
      int day;
      object result;
      // All three parts are checked first, and any one that gives true from IsTrueValue makes the
      // result null without validation.
      bool ok = !IsTrueValue(args[0]) && !IsTrueValue(args[1]) && !IsTrueValue(args[2]);
      if (!ok) {
        result = null;
      } else {
        year = Functions.ToInt(args[0], 0);
        month = Functions.ToInt(args[1], 0);
        day = Functions.ToInt(args[2], 0);
        ok = year >= 0;
        if (!ok) {
          throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("Year is not a valid value.", new object[0]), new object[0]);
        }
        ok = month >= 1 && ((month <= 12));
        if (!ok) {
          throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("Month is not a valid value.", new object[0]), new object[0]);
        }
        // The day range is 1 to 31 whatever the month, so 31 passes this check for every month and
        // reaches the DateTimeParser constructor.
        ok = day >= 1 && ((day <= 31));
        if (!ok) {
          throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("Day is not a valid value.", new object[0]), new object[0]);
        }
        result = new DateTimeParser(year, month, day);
      }
      return result;
    }
  }
}
