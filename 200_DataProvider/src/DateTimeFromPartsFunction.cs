/*
 * Implements DATETIMEFROMPARTS from seven arguments: year, month, day, hour, minute, second and
 * millisecond. Each argument is converted to int with its own error message, range-checked, and
 * passed straight to the DateTimeParser constructor. This function has no IsTrueValue check, so it
 * never returns null.
 */
using System;

namespace DataProvider {
  
  
  internal class DateTimeFromPartsFunction : ScalarFunction {
    
    public DateTimeFromPartsFunction() :
        base("DATETIMEFROMPARTS", 6, 7, 7) {
    }
    
    public override object Evaluate(FormulaContext context, object[] args) {
      ValidateArguments(args);
      int year;
      int month;
      int day;
      int hour;
      int minute;
      int second;
      int millisecond;
      // Each conversion is wrapped on its own so that a failure reports the argument it came from,
      // taken in order from year to millisecond.
      try {
        year = Functions.ToInt(args[0], 0);
      }
      catch (Exception) {
        throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("Year is not a valid value.", new object[0]), new object[0]);
      }
      try {
        month = Functions.ToInt(args[1], 0);
      }
      catch (Exception) {
        throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("Month is not a valid value.", new object[0]), new object[0]);
      }
      try {
        day = Functions.ToInt(args[2], 0);
      }
      catch (Exception) {
        throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("Day is not a valid value.", new object[0]), new object[0]);
      }
      try {
        hour = Functions.ToInt(args[3], 0);
      }
      catch (Exception) {
        throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("Hour is not a valid value.", new object[0]), new object[0]);
      }
      try {
        minute = Functions.ToInt(args[4], 0);
      }
      catch (Exception) {
        throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("Minutes is not a valid value.", new object[0]), new object[0]);
      }
      try {
        second = Functions.ToInt(args[5], 0);
      }
      catch (Exception) {
        throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("Seconds is not a valid value.", new object[0]), new object[0]);
      }
      try {
        millisecond = Functions.ToInt(args[6], 0);
      }
      catch (Exception) {
        throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("Milliseconds are not a valid value.", new object[0]), new object[0]);
      }
      object result;
      // The range checks run in argument order, and the first failure throws. Day is limited to 1
      // to 31 without regard to the month.
      bool ok = year >= 0;
      if (!ok) {
        throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("Year is not a valid value.", new object[0]), new object[0]);
      }
      ok = month >= 1 && ((month <= 12));
      if (!ok) {
        throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("Month is not a valid value.", new object[0]), new object[0]);
      }
      ok = day >= 1 && ((day <= 31));
      if (!ok) {
        throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("Day is not a valid value.", new object[0]), new object[0]);
      }
      ok = hour >= 0 && ((hour <= 23));
      if (!ok) {
        throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("Hour is not a valid value.", new object[0]), new object[0]);
      }
      ok = minute >= 0 && ((minute <= 59));
      if (!ok) {
        throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("Minutes is not a valid value.", new object[0]), new object[0]);
      }
      ok = second >= 0 && ((second <= 59));
      if (!ok) {
        throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("Seconds is not a valid value.", new object[0]), new object[0]);
      }
      // Milliseconds must be between 0 and 999, which keeps the value within one second.
      ok = (millisecond >= 0) && ((millisecond <= 999));
      if (!ok) {
        throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("Milliseconds are not a valid value.", new object[0]), new object[0]);
      }
      // The millisecond value is given to the constructor directly, with no fraction or precision
      // step.
      result = new DateTimeParser(year, month, day, hour, minute, second, millisecond);
      return result;
    }
  }
}
