/*
 * Implements DATEDIFF, which counts the units of a named date part between two dates. Both dates
 * are converted with Functions.ToDate, and the part name is lower-cased and resolved through a
 * static alias map. The answer is endDate.Difference(startDate, code), where each part chooses its
 * own integer code. If IsTrueValue reports true for either date, the result is null. An unquoted
 * part name, microsecond, nanosecond and any unhandled part throw a "Function" exception.
 */
using System;

namespace DataProvider {
  
  
  internal class DateDiffFunction : ScalarFunction {
    
    /// <summary>
    /// Shared alias map from lower-case part names to DatePart, filled once by the static
    /// constructor.
    /// </summary>
    private static KeyValueMap<string, DatePart> DateParts;
    
    public DateDiffFunction() :
        base("DATEDIFF", 12, 3, 3) {
    }
    
    /// <summary>
    /// Uses the same alias set as DATEADD, so "y" is day of year here too. Keys stay lower case
    /// because the lookup lower-cases its input.
    /// </summary>
    static DateDiffFunction() {
      DateParts = new KeyValueMap<string, DatePart>();
      DateParts.Add("year", DatePart.year);
      DateParts.Add("yy", DatePart.year);
      DateParts.Add("yyyy", DatePart.year);
      DateParts.Add("quarter", DatePart.quarter);
      DateParts.Add("qq", DatePart.quarter);
      DateParts.Add("q", DatePart.quarter);
      DateParts.Add("month", DatePart.month);
      DateParts.Add("mm", DatePart.month);
      DateParts.Add("m", DatePart.month);
      DateParts.Add("dayofyear", DatePart.dayofyear);
      DateParts.Add("dy", DatePart.dayofyear);
      DateParts.Add("y", DatePart.dayofyear);
      DateParts.Add("day", DatePart.day);
      DateParts.Add("dd", DatePart.day);
      DateParts.Add("d", DatePart.day);
      DateParts.Add("week", DatePart.week);
      DateParts.Add("wk", DatePart.week);
      DateParts.Add("ww", DatePart.week);
      DateParts.Add("weekday", DatePart.weekday);
      DateParts.Add("dw", DatePart.weekday);
      DateParts.Add("hour", DatePart.hour);
      DateParts.Add("hh", DatePart.hour);
      DateParts.Add("minute", DatePart.minute);
      DateParts.Add("mi", DatePart.minute);
      DateParts.Add("n", DatePart.minute);
      DateParts.Add("second", DatePart.second);
      DateParts.Add("ss", DatePart.second);
      DateParts.Add("s", DatePart.second);
      DateParts.Add("millisecond", DatePart.millisecond);
      DateParts.Add("ms", DatePart.millisecond);
      DateParts.Add("microsecond", DatePart.microsecond);
      DateParts.Add("mcs", DatePart.microsecond);
      DateParts.Add("nanosecond", DatePart.nanosecond);
      DateParts.Add("ns", DatePart.nanosecond);
    }
    
    /// <summary>
    /// Reads args[0] as the part name, args[1] as the start date and args[2] as the end date.
    /// </summary>
    public override object Evaluate(FormulaContext context, object[] args) {
      ValidateArguments(args);
      DateTimeParser startDate;
      DateTimeParser endDate;
      string partName;
      DatePart part;
      object result;
      // If either date gives true from IsTrueValue, the result is null before the part name is
      // examined.
      bool ok = !IsTrueValue(args[1]) && !IsTrueValue(args[2]);
      if (!ok) {
        result = null;
      } else {
        // Both dates are converted before the part-name check, so a conversion problem in a date
        // shows up before a bad part name does.
        startDate = Functions.ToDate(args[1], new DateTimeParser(0L));
        endDate = Functions.ToDate(args[2], new DateTimeParser(0L));
        // A part argument that gives true from IsTrueValue is reported as an unquoted first
        // parameter, with the function name as the exception argument.
        ok = !IsTrueValue(args[0]);
        object[] messageArgs;
        if (!ok) {
          string category = "Function";
          string message = ErrorMessages2.FormatMessage("The first parameter of function [{0}] is invalid, please make sure the first parameter is quoted.", new object[0]);
          messageArgs = new object[1] {
                GetName()};
          throw ErrorMessages2.CreateException(category, message, messageArgs);
        } else {
          partName = Functions.ToText(args[0], "").ToLower();
          part = default(DatePart);
          // An unknown name leaves part at default(DatePart), and the switch then acts on that
          // value.
          ok = !DateParts.ContainsKey(partName);
          if (!ok) {
            part = DateParts.Get(partName);
          }
          DatePart selected = part;
          // The receiver is the end date and the argument is the start date. Swapping them changes
          // the reference point of every result. Each unit passes its own fixed code to
          // Difference.
          switch (selected) {
            case DatePart.year:
              result = endDate.Difference(startDate, 8);
              break;
            case DatePart.quarter:
              result = endDate.Difference(startDate, 7);
              break;
            case DatePart.month:
              result = endDate.Difference(startDate, 6);
              break;
            // Day of year, day and weekday all use code 0, so they give the same count.
            case DatePart.dayofyear:
            case DatePart.day:
            case DatePart.weekday:
              result = endDate.Difference(startDate, 0);
              break;
            case DatePart.week:
              result = endDate.Difference(startDate, 5);
              break;
            case DatePart.hour:
              result = endDate.Difference(startDate, 1);
              break;
            case DatePart.minute:
              result = endDate.Difference(startDate, 2);
              break;
            case DatePart.second:
              result = endDate.Difference(startDate, 3);
              break;
            case DatePart.millisecond:
              result = endDate.Difference(startDate, 4);
              break;
            // Microsecond and nanosecond are mapped but not supported, so they throw instead of
            // computing a difference.
            case DatePart.microsecond:
              throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("Microsecond is not yet supported.", new object[0]), new object[0]);
            case DatePart.nanosecond:
              throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("Nanosecond is not yet supported.", new object[0]), new object[0]);
            // Any other part value throws, and the lower-cased name is embedded in the message.
            default:
              {
                string category = "Function";
                string message = "Invalid date part string [{0}],";
                messageArgs = new object[1] {
                        partName};
                throw ErrorMessages2.CreateException(category, ErrorMessages2.FormatMessage(message, messageArgs), new object[0]);
              }
          }
        }
      }
      return result;
    }
  }
}
