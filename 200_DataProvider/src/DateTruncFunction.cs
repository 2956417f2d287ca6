/*
 * Implements DATE_TRUNC. It takes the date first and an optional format-style part code second,
 * defaulting to "DD", and returns the date with all finer fields set to zero. The static table
 * maps several codes to each DatePart. Evaluate looks up the code exactly as given, without
 * changing its case, and a switch builds a new DateValue. The week cases first shift the parsed
 * date in place with adjustDays and then copy its fields.
 */
namespace DataProvider {
  class DateTruncFunction : ScalarFunction {
    /// <summary>
    /// Codes are stored in upper case, and several spellings share one DatePart; for example, seven
    /// codes map to YEAR.
    /// </summary>
    static private KeyValueMap<string, DatePart> SUPPORTED_DATEPART = new KeyValueMap<string, DatePart>();
    public DateTruncFunction()
      : base("DATE_TRUNC", 6, 1, 2) {
    }

    static DateTruncFunction() {
      // Century
      SUPPORTED_DATEPART.put("CC", DatePart.CENTURY_START);
      SUPPORTED_DATEPART.put("SCC", DatePart.CENTURY_START);

      // Year
      SUPPORTED_DATEPART.put("SYYYY", DatePart.YEAR);
      SUPPORTED_DATEPART.put("YYYY", DatePart.YEAR);
      SUPPORTED_DATEPART.put("YEAR", DatePart.YEAR);
      SUPPORTED_DATEPART.put("SYEAR", DatePart.YEAR);
      SUPPORTED_DATEPART.put("YYY", DatePart.YEAR);
      SUPPORTED_DATEPART.put("YY", DatePart.YEAR);
      SUPPORTED_DATEPART.put("Y", DatePart.YEAR);

      // Quarter
      SUPPORTED_DATEPART.put("Q", DatePart.QUARTER);

      // Month
      SUPPORTED_DATEPART.put("MONTH", DatePart.MONTH);
      SUPPORTED_DATEPART.put("MON", DatePart.MONTH);
      SUPPORTED_DATEPART.put("MM", DatePart.MONTH);
      SUPPORTED_DATEPART.put("RM", DatePart.MONTH);

      // Week
      SUPPORTED_DATEPART.put("WW", DatePart.WEEKOFYEAR);
      SUPPORTED_DATEPART.put("W", DatePart.WEEKOFMONTH);

      // Day
      SUPPORTED_DATEPART.put("DDD", DatePart.DAY);
      SUPPORTED_DATEPART.put("DD", DatePart.DAY);
      SUPPORTED_DATEPART.put("J", DatePart.DAY);
      SUPPORTED_DATEPART.put("DAY", DatePart.DAYOFWEEK);
      SUPPORTED_DATEPART.put("DY", DatePart.DAYOFWEEK);
      SUPPORTED_DATEPART.put("D", DatePart.DAYOFWEEK);

      // Hours
      SUPPORTED_DATEPART.put("HH", DatePart.HOUR);
      SUPPORTED_DATEPART.put("HH12", DatePart.HOUR);
      SUPPORTED_DATEPART.put("HH24", DatePart.HOUR);

      // minutes
      SUPPORTED_DATEPART.put("MI", DatePart.MINUTE);
    }


    override public object Evaluate(FormulaContext evaluator, object[] parms) {
      this.ValidateArguments(parms);


      // A date that passes IsTrueValue yields null before the part code is read.
      if (this.IsTrueValue(parms[0])) {
        return null;
      }

      DateValue date = Functions.makeDate(parms[0], new DateValue());

      string datepart = null;

      if (parms.Length > 1) {
        datepart = Functions.makeString(parms[1], null);
      }
      else {
        // default is DAY
        datepart = "DD";
      }

      // convert the part string to the enum.
      DatePart partPart = 0;
      // Unlike DATE_TRUNC2, the code is not lowercased, so the map's own comparison decides
      // whether 'dd' matches. A missing key leaves partPart at 0.
      if (SUPPORTED_DATEPART.ContainsKey(datepart)) {
        partPart = SUPPORTED_DATEPART.get(datepart);
      }

      switch (partPart) {
        case DatePart.CENTURY_START: {
            int year = date.getYear();
            // Centuries here start at year 1. For 2024, (2023 / 100) * 100 + 1 = 2001, and for
            // 2000 the result is 1901. Years up to 99 are kept unchanged.
            if (year > 99) {
              int cents = (year - 1) / 100;
              year = cents * 100 + 1;
            }
            return new DateValue(year, 1, 1, 0, 0, 0);
          }
        case DatePart.YEAR: {
            return new DateValue(date.getYear(), 1, 1, 0, 0, 0);
          }
        case DatePart.QUARTER: {
            int month = date.getMonth();
            // month - (month - 1) % 3 maps months 7, 8 and 9 to 7. For month 8, (8 - 1) % 3 = 1,
            // so 8 - 1 = 7.
            return new DateValue(date.getYear(), month - (month - 1) % 3, 1, 0, 0, 0);
          }
        case DatePart.MONTH: {
            return new DateValue(date.getYear(), date.getMonth(), 1, 0, 0, 0);
          }
        case DatePart.WEEKOFYEAR: {
            // Steps back to the most recent day with the same weekday as January 1 of the date's
            // year. If January 1 is a Wednesday (3) and the date is a Monday (1), the step is (1 -
            // 3 + 7) % 7 = 5 days. Adding 7 keeps the left operand of % non-negative.
            DateValue dWithWeek = new DateValue(date.getYear(), 1, 1, 0, 0, 0);
            date.adjustDays(-((date.getDayOfWeek() - dWithWeek.getDayOfWeek() + 7) % 7));
            return new DateValue(date.getYear(), date.getMonth(), date.getDay(), 0, 0, 0);
          }
        case DatePart.WEEKOFMONTH: {
            // Same rule as WEEKOFYEAR, but anchored on the first day of the date's month.
            DateValue dWithWeek = new DateValue(date.getYear(), date.getMonth(), 1, 0, 0, 0);
            date.adjustDays(-((date.getDayOfWeek() - dWithWeek.getDayOfWeek() + 7) % 7));
            return new DateValue(date.getYear(), date.getMonth(), date.getDay(), 0, 0, 0);
          }
        case DatePart.DAY: {
            return new DateValue(date.getYear(), date.getMonth(), date.getDay(), 0, 0, 0);
          }
        case DatePart.DAYOFWEEK: {
            // Moves back by the full getDayOfWeek count to day 0, the day DAYNAME calls Sunday,
            // then drops the time.
            date.adjustDays(-date.getDayOfWeek());
            return new DateValue(date.getYear(), date.getMonth(), date.getDay(), 0, 0, 0);
          }
        case DatePart.HOUR: {
            return new DateValue(date.getYear(), date.getMonth(), date.getDay(), date.getHour(), 0, 0);
          }
        case DatePart.MINUTE: {
            return new DateValue(date.getYear(), date.getMonth(), date.getDay(), date.getHour(), date.getMinute(), 0);
          }
        default:
          throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("Invalid date-part string.", new object[0]), new object[0]);
      }
    }
  }
}
