/*
 * Implements DATE_TRUNC2. It takes a date-part name first, a date second and an optional
 * week-start day name third, and returns a new DateValue with every field below the chosen part
 * reset. The static table maps lowercase part names to DatePart values. Evaluate lowercases the
 * requested name, looks it up, and a switch builds the truncated value from the date's getters.
 * The millennium, century and decade cases cut the year down to a whole multiple, truncating
 * toward zero.
 */
using System;

namespace DataProvider {
  class DateTrunc2Function : ScalarFunction {
    /// <summary>
    /// Keys are lowercase, and Evaluate lowercases the requested part before the lookup, so names
    /// match regardless of case. The static constructor fills the table once.
    /// </summary>
    static private KeyValueMap<string, DatePart> SUPPORTED_DATEPART = new KeyValueMap<string, DatePart>();
    public DateTrunc2Function()
      : base("DATE_TRUNC2", 6, 2, 3) {
    }

    static DateTrunc2Function() {
      SUPPORTED_DATEPART.put("millennium", DatePart.MILLENNIUM);
      SUPPORTED_DATEPART.put("century", DatePart.CENTURY);
      SUPPORTED_DATEPART.put("decade", DatePart.DECADE);
      SUPPORTED_DATEPART.put("year", DatePart.YEAR);

      SUPPORTED_DATEPART.put("quarter", DatePart.QUARTER);

      SUPPORTED_DATEPART.put("month", DatePart.MONTH);
      SUPPORTED_DATEPART.put("week", DatePart.WEEK);

      // dayofyear, weekday and day are aliases that all truncate to the start of the day.
      SUPPORTED_DATEPART.put("dayofyear", DatePart.DAY);
      SUPPORTED_DATEPART.put("weekday", DatePart.DAY);
      SUPPORTED_DATEPART.put("day", DatePart.DAY);

      SUPPORTED_DATEPART.put("hour", DatePart.HOUR);
      SUPPORTED_DATEPART.put("minute", DatePart.MINUTE);
      SUPPORTED_DATEPART.put("second", DatePart.SECOND);
    }


    override public object Evaluate(FormulaContext evaluator, object[] parms) {
      this.ValidateArguments(parms);

      // cannot truncate null
      if (this.IsTrueValue(parms[0]) ||
          Functions.makeString(parms[0], null).Length == 0) {
        // A part that passes IsTrueValue or converts to an empty string raises an error rather
        // than giving null, unlike a date that passes IsTrueValue just below.
        throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("The date part cannot be null.", new object[0]), new object[0]);
      }

      // A date that passes IsTrueValue yields null rather than an error.
      if (this.IsTrueValue(parms[1])) {
        return null;
      }

      // This is the week start for the WEEK case, from 0 for Sunday to 6 for Saturday. It stays 0
      // when the third argument is absent, passes IsTrueValue, or names no day. Day names match
      // without regard to case.
      int weekdayType = 0;
      if (parms.Length > 2 && !this.IsTrueValue(parms[2])) {
        string weekdaytext = Functions.makeString(parms[2], null);
        if (StringUtil2.equalsIgnoreCase(weekdaytext, "sunday")) {
          weekdayType = 0;
        }
        else if (StringUtil2.equalsIgnoreCase(weekdaytext, "monday")) {
          weekdayType = 1;
        }
        else if (StringUtil2.equalsIgnoreCase(weekdaytext, "tuesday")) {
          weekdayType = 2;
        }
        else if (StringUtil2.equalsIgnoreCase(weekdaytext, "wednesday")) {
          weekdayType = 3;
        }
        else if (StringUtil2.equalsIgnoreCase(weekdaytext, "thursday")) {
          weekdayType = 4;
        }
        else if (StringUtil2.equalsIgnoreCase(weekdaytext, "friday")) {
          weekdayType = 5;
        }
        else if (StringUtil2.equalsIgnoreCase(weekdaytext, "saturday")) {
          weekdayType = 6;
        }
      }

      DateValue date = Functions.makeDate(parms[1], new DateValue());
      DatePart partPart = 0;
      string sDate = Functions.makeString(parms[0], null).ToLower();
      // A name that is not in the table leaves partPart at 0.
      if (SUPPORTED_DATEPART.ContainsKey(sDate)) {
        partPart = SUPPORTED_DATEPART.get(sDate.ToLower());
      }

      switch (partPart) {
        case DatePart.MILLENNIUM: {
            // Example: year 2024 gives 2.024, which truncates to 2, so the result is 2000-01-01.
            // The century and decade cases repeat this with 100 and 10.
            int millenniumYear = Convert.ToInt32(Math.Truncate(date.getYear() / 1000d)) * 1000;
            return new DateValue(millenniumYear, 1, 1);
          }

        case DatePart.CENTURY: {
            int centuryYear = Convert.ToInt32(Math.Truncate(date.getYear() / 100d)) * 100;
            return new DateValue(centuryYear, 1, 1);
          }

        case DatePart.DECADE: {
            int decadeYear = Convert.ToInt32(Math.Truncate(date.getYear() / 10d)) * 10;
            return new DateValue(decadeYear, 1, 1);
          }

        case DatePart.YEAR: {
            return new DateValue(date.getYear(), 1, 1);
          }

        case DatePart.QUARTER: {
            // Integer division gives the zero-based quarter. Month 8 gives 7 / 3 = 2, so the
            // result starts in month 2 * 3 + 1 = 7.
            int quarter = (date.getMonth() - 1) / 3;
            return new DateValue(date.getYear(), (quarter * 3) + 1, 1);
          }

        case DatePart.MONTH: {
            return new DateValue(date.getYear(), date.getMonth(), 1);
          }

        case DatePart.WEEK: {
            // getDayOfWeek counts from 0 on the same scale as weekdayType, so the difference is
            // the number of days since the last week-start day.
            int currDay = date.getDayOfWeek();

            int adjustDays = 0;
            // With Monday (1) as the start, a Wednesday (3) steps back 2 days. With Friday (5) as
            // the start, 3 is below 5, so it steps back 3 - 5 + 7 = 5 days to the prior Friday. A
            // date already on the start day stays put.
            if (currDay > weekdayType) {
              adjustDays = (currDay - weekdayType);
            }
            else if (currDay < weekdayType) {
              adjustDays = (currDay - weekdayType) + 7;
            }

            // A fresh copy built from year, month and day is shifted, so the parsed date is left
            // unchanged and the time of day is dropped.
            DateValue nextDate = new DateValue(date.getYear(), date.getMonth(), date.getDay());
            nextDate.adjustDays(-adjustDays);

            return nextDate;
          }

        case DatePart.DAY: {
            return new DateValue(date.getYear(), date.getMonth(), date.getDay());
          }

        case DatePart.HOUR: {
            return new DateValue(date.getYear(), date.getMonth(), date.getDay(), date.getHour(), 0, 0);
          }

        case DatePart.MINUTE: {
            return new DateValue(date.getYear(), date.getMonth(), date.getDay(), date.getHour(), date.getMinute(), 0);
          }

        // SECOND keeps every field the getters expose, down to seconds.
        case DatePart.SECOND: {
            return new DateValue(date.getYear(), date.getMonth(), date.getDay(), date.getHour(), date.getMinute(), date.getSecond());
          }

        default:
          throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("Invalid date-part string.", new object[0]), new object[0]);
      }
    }
  }
}
