/*
 * Implements DATE_FORMAT, which renders a date through a format string of literal text and
 * percent-prefixed specifiers. The date argument is used as is when it is a DateTimeParser, parsed
 * when it is a string, and otherwise gives null. The format is walked one character at a time with
 * a single escape flag. After a '%', the next character picks a rendering from the date's own
 * formatting and getters, .NET DateTime formatting or the current culture's calendar. Everything
 * else is copied through unchanged, and the text built up in the SqlBuilder is the result.
 */
using System;

namespace DataProvider {
  
  
  internal class DateFormatFunction : ScalarFunction {
    
    public DateFormatFunction() :
        base("DATE_FORMAT", 16, 2, 2) {
    }
    
    /// <summary>
    /// Reads args[0] as the date value and args[1] as the format text.
    /// </summary>
    public override object Evaluate(FormulaContext context, object[] args) {
      ValidateArguments(args);
      string format;
      object value;
      DateTimeParser date;
      SqlBuilder builder;
      object result;
      // If IsTrueValue reports true for the date argument, the result is null before the format is
      // read.
      bool ok = !IsTrueValue(args[0]);
      if (!ok) {
        result = null;
      } else {
        format = Functions.ToText(args[1], null);
        ok = !StringUtil.IsNotEmpty(format);
        if (!ok) {
          result = null;
        } else {
          value = args[0];
          date = null;
          ok = !(value is string);
          // For a string, a parse failure is swallowed and date stays null, so the function
          // returns null instead of throwing.
          if (!ok) {
            try {
              date = DateTimeParser.Parse(((string)(value)));
            }
            catch (Exception) {
            }
          } else {
            // A DateTimeParser is used directly. Values of any other type leave date null, which
            // gives a null result.
            ok = !(value is DateTimeParser);
            if (!ok) {
              date = ((DateTimeParser)(value));
            }
          }
          ok = !(date == null);
          if (!ok) {
            result = null;
          } else {
            builder = new SqlBuilder();
            // escaped is true only for the character that follows an unescaped '%'. It is the only
            // state carried between loop iterations.
            bool escaped = false;
            int index = 0;
            for (; index < format.Length; index++) {
              var ch = format[index];
              // An unescaped '%' only raises the flag and emits nothing. So a '%' at the very end
              // of the format is dropped.
              ok = (ch != '%') || escaped;
              if (!ok) {
                escaped = true;
                continue;
              }
              // While escaped, the character is a specifier. Otherwise it is copied as it is.
              ok = !escaped;
              if (!ok) {
                switch (ch) {
                  case 'a':
                    builder.Append(date.Format("ddd"));
                    break;
                  case 'b':
                    builder.Append(date.Format("MMM"));
                    break;
                  case 'c':
                    // %c appends GetMonth() with no padding, while %m below pads to two digits.
                    builder.Append(date.GetMonth());
                    break;
                  case 'D':
                    // %D and %M are recognised but throw a not-supported exception instead of
                    // rendering.
                    throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("The format \'{0}\' in DATE_FORMAT function is not yet supported.", new object[1] {
                                "%D"}), new object[0]);
                  case 'd':
                    builder.Append(date.Format("dd"));
                    break;
                  case 'e':
                    builder.Append(date.GetDay());
                    break;
                  case 'f':
                    // %f takes six fractional-second digits from the .NET DateTime.
                    builder.Append(date.ToDateTime().ToString("ffffff"));
                    break;
                  case 'H':
                    builder.Append(date.Format("HH"));
                    break;
                  case 'h':
                    builder.Append(date.Format("hh"));
                    break;
                  case 'I':
                    builder.Append(date.Format("hh"));
                    break;
                  case 'i':
                    builder.Append(date.Format("mm"));
                    break;
                  case 'j':
                    // The day of year is zero-padded to three digits, so day 5 becomes "005".
                    builder.Append(String.Format("{0:000}", date.GetDayOfYear()));
                    break;
                  case 'k':
                    builder.Append(date.GetHour());
                    break;
                  case 'l':
                    // In .NET a lone custom specifier needs the '%' prefix, so "%h" gives the
                    // 12-hour hour without padding.
                    builder.Append(date.ToDateTime().ToString("%h"));
                    break;
                  case 'M':
                    throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("The format \'{0}\' in DATE_FORMAT function is not yet supported.", new object[1] {
                                "%M"}), new object[0]);
                  case 'm':
                    builder.Append(date.Format("MM"));
                    break;
                  case 'p':
                    // Hours 0 to 11 give "AM" and hours 12 to 23 give "PM", so hour 12 gives "PM".
                    ok = date.GetHour() < 12;
                    if (!ok) {
                      builder.Append("PM");
                    } else {
                      builder.Append("AM");
                    }
                    break;
                  case 'r':
                    builder.Append(date.Format(""));
                    ok = date.GetHour() < 12;
                    if (!ok) {
                      builder.Append(" PM");
                    } else {
                      builder.Append(" AM");
                    }
                    break;
                  case 'S':
                    builder.Append(date.Format("ss"));
                    break;
                  case 's':
                    builder.Append(date.Format("ss"));
                    break;
                  case 'T':
                    builder.Append(date.Format(""));
                    break;
                  case 'U':
                    // %U is GetWeekNumber() minus one and %V is GetWeekNumber(). Both are
                    // zero-padded to two digits, so 3 becomes "03" for %V and "02" for %U.
                    builder.Append(String.Format("{0:00}", (date.GetWeekNumber() - 1)));
                    break;
                  case 'u':
                    // %u, %v and %x use the current culture's calendar with the FirstFullWeek rule
                    // and Monday as the first day, so their output can change with the thread
                    // culture.
                    builder.Append(String.Format("{0:00}", (System.Globalization.DateTimeFormatInfo.CurrentInfo.Calendar.GetWeekOfYear(date.ToDateTime(), System.Globalization.CalendarWeekRule.FirstFullWeek, System.DayOfWeek.Monday) - 1)));
                    break;
                  case 'V':
                    builder.Append(String.Format("{0:00}", date.GetWeekNumber()));
                    break;
                  case 'v':
                    builder.Append(String.Format("{0:00}", System.Globalization.DateTimeFormatInfo.CurrentInfo.Calendar.GetWeekOfYear(date.ToDateTime(), System.Globalization.CalendarWeekRule.FirstFullWeek, System.DayOfWeek.Monday)));
                    break;
                  case 'W':
                    builder.Append(date.Format("dddd"));
                    break;
                  case 'w':
                    builder.Append(date.GetDayOfWeek());
                    break;
                  case 'X':
                    builder.Append(String.Format("{0:0000}", date.GetWeekNumber()));
                    break;
                  case 'x':
                    builder.Append(String.Format("{0:0000}", System.Globalization.DateTimeFormatInfo.CurrentInfo.Calendar.GetWeekOfYear(date.ToDateTime(), System.Globalization.CalendarWeekRule.FirstFullWeek, System.DayOfWeek.Monday)));
                    break;
                  case 'Y':
                    builder.Append(date.Format("yyyy"));
                    break;
                  case 'y':
                    builder.Append(date.Format("yy"));
                    break;
                  // "%%" emits one literal percent sign.
                  case '%':
                    builder.Append("%");
                    break;
                  // An unknown specifier emits only the character itself, so "%q" becomes "q".
                  default:
                    builder.Append(ch);
                    break;
                }
              } else {
                builder.Append(ch);
              }
              // The flag is cleared after each emitted character, so an escape covers exactly one
              // character.
              escaped = false;
            }
            result = builder.ToString();
          }
        }
      }
      return result;
    }
  }
}
