/*
 * Implements DAYNAME, which returns the English weekday name for a date. It returns null for an
 * argument that passes IsTrueValue or converts to an empty string. A DateValue argument is used
 * directly, and any other value goes through Functions.makeDate.
 */
using System;

namespace DataProvider {
  class DayNameFunction : ScalarFunction {
    private static String[] DAYS = { "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday", "Sunday" };

    public DayNameFunction()
      : base("DAYNAME", 16, 1, 1) {
    }

    override public object Evaluate(FormulaContext evaluator, object[] parms) {
      if (this.IsTrueValue(parms[0]) || Functions.makeString(parms[0], null).Length == 0) {
        return null;
      }
      else {
        DateValue date;

        if (parms[0] is DateValue) {
          date = (DateValue)parms[0];
        }
        else {
          date = Functions.makeDate(parms[0], new DateValue());
        }

        int monday = 1;
        int dayOfWeek = date.getDayOfWeek();

        // getDayOfWeek counts Sunday as 0, so values 1 to 6 index Monday to Saturday, and 0 gives
        // DAYS[6 - 0], Sunday.
        if (dayOfWeek >= monday) {
          return DAYS[dayOfWeek - monday];
        }
        else {
          return DAYS[6 - dayOfWeek];
        }
      }
    }
  }
}
