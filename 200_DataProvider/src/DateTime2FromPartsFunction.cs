/*
 * Implements DATETIME2FROMPARTS from eight arguments: year, month, day, hour, minute, second,
 * fraction and precision. Each argument is converted to int with its own error message. The
 * fraction's digits are padded or cut to the precision, and at most three of them become
 * milliseconds. Calendar and clock ranges are checked before the date is built and the
 * milliseconds are added. This function has no IsTrueValue check, so it never returns null.
 */
using System;

namespace DataProvider {
  
  
  internal class DateTime2FromPartsFunction : ScalarFunction {
    
    public DateTime2FromPartsFunction() :
        base("DATETIME2FROMPARTS", 6, 8, 8) {
    }
    
    public override object Evaluate(FormulaContext context, object[] args) {
      ValidateArguments(args);
      int year;
      int month;
      int day;
      int hour;
      int minute;
      int second;
      int fraction;
      int precision;
      // A conversion failure in any argument becomes a "Function" exception that names that
      // argument. The order of these blocks sets which argument is reported first.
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
        fraction = Functions.ToInt(args[6], 0);
      }
      catch (Exception) {
        throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("Fraction is not valid.", new object[0]), new object[0]);
      }
      try {
        precision = Functions.ToInt(args[7], 0);
      }
      catch (Exception) {
        throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("Precision parameter is not valid.", new object[0]), new object[0]);
      }
      string fractionText;
      int padding;
      long fractionValue;
      DateTimeParser date;
      object result;
      // A negative precision is rejected before the fraction is processed.
      bool ok = precision >= 0;
      if (!ok) {
        throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("Precision parameter is not valid.", new object[0]), new object[0]);
      }
      // The decimal text of the fraction is padded or cut to the precision. Fraction 5 with
      // precision 3 becomes "005", which is 5 ms. Fraction 5 with precision 1 stays "5", which
      // becomes 500 ms.
      fractionText = Convert.ToString(fraction);
      ok = precision <= fractionText.Length;
      if (!ok) {
        padding = (precision - fractionText.Length);
        while (padding > 0) {
          fractionText = "0" + fractionText;
          padding = (padding - 1);
        }
      } else {
        ok = precision > 0;
        if (!ok) {
          fractionText = "";
        } else {
          // Only leading digits are kept: fraction 12345 with precision 3 becomes "123", and
          // precision 0 gives an empty string, which means 0 ms.
          fractionText = fractionText.Substring(0, precision);
        }
      }
      fractionValue = 0L;
      // If the conversion fails, the exception is swallowed and fractionValue stays 0.
      try {
        // The first three digits of the fraction are its milliseconds.
        fractionValue = Functions.ToInt((fractionText + "000").Substring(0, 3), 0);
      }
      catch (Exception) {
      }
      // The ranges are checked only after the fraction step, so a bad precision is reported before
      // a bad year. Day is checked as 1 to 31 without regard to the month.
      ok = year >= 0;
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
      // Processing a negative fraction can produce a negative fractionValue, for example "-50"
      // from fraction -5 at precision 2, and it is rejected here.
      ok = fractionValue >= 0;
      if (!ok) {
        throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("Fraction is not valid.", new object[0]), new object[0]);
      }
      // The date is built to the second first, and the milliseconds are then added to it.
      date = new DateTimeParser(year, month, day, hour, minute, second);
      date.AddMilliseconds(fractionValue);
      result = date;
      return result;
    }
  }
}
