/*
 * Implements EXTRACT, which takes a part name and a date and returns one integer field of that
 * date. The part name is lowercased and looked up in a static table of six parts. A DateValue date
 * is used directly; any other date is converted from its string form. A null or empty part is an
 * error, while a date that passes IsTrueValue or is blank gives null.
 */
using System;

namespace DataProvider {
  /// <summary>
  /// This function will return the value of a requested date part for a
  /// given function value.
  /// </summary>
  class ExtractFunction : ScalarFunction {
    /// <summary>
    /// Keys are lowercase to match the lowercased part name, so 'YEAR' and 'year' both work.
    /// </summary>
    static private KeyValueMap<string, DatePart> SUPPORTED_DATEPART = new KeyValueMap<string, DatePart>();

    public ExtractFunction()
      : base("EXTRACT", 11, 2, 2) {
    }

    static ExtractFunction() {
      SUPPORTED_DATEPART.put("year", DatePart.YEAR);
      SUPPORTED_DATEPART.put("month", DatePart.MONTH);
      SUPPORTED_DATEPART.put("day", DatePart.DAY);
      SUPPORTED_DATEPART.put("hour", DatePart.HOUR);
      SUPPORTED_DATEPART.put("minute", DatePart.MINUTE);
      SUPPORTED_DATEPART.put("second", DatePart.SECOND);
    }

    override public object Evaluate(FormulaContext evaluator, object[] parms) {
      this.ValidateArguments(parms);

      if (this.IsTrueValue(parms[0]) ||
          Functions.makeString(parms[0], null).Length == 0) {
        throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("The date part cannot be null.", new object[0]), new object[0]);
      }

      // Only a null or empty part fails before the date is checked. An unknown part with a null or
      // blank date still returns null, because the table lookup comes later.
      string part = Functions.makeString(parms[0], null).ToLower();

      if (this.IsTrueValue(parms[1])) {
        return null;
      }
      else {
        DateValue date;

        if (parms[1] is DateValue) {
          date = (DateValue)parms[1];
        }
        else {
          string d = Functions.makeString(parms[1], null);

          // A blank date string gives null instead of a parse attempt.
          if (StringUtil2.isNullOrWhiteSpace(d)) {
            return null;
          }

          date = Functions.makeDate(d, new DateValue());
        }

        if (SUPPORTED_DATEPART.ContainsKey(part)) {
          DatePart partPart = SUPPORTED_DATEPART.get(part);

          switch (partPart) {
            case DatePart.YEAR: {
                return date.getYear();
              }

            case DatePart.MONTH: {
                return date.getMonth();
              }

            case DatePart.DAY: {
                return date.getDay();
              }

            case DatePart.HOUR: {
                return date.getHour();
              }

            case DatePart.MINUTE: {
                return date.getMinute();
              }

            case DatePart.SECOND: {
                return date.getSecond();
              }

            default:
              throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("Invalid date-part string.", new object[0]), new object[0]);
          }
        }
        else {
          // An unknown part is reported by its lowercased name.
          throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("The parameter '{0}' is not supported!", new object[] { part }), new object[0]);
        }
      };
    }
  }
}
