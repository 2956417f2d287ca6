/*
 * Formats a date by a format string made of '%' specifiers and literal characters. The date may be
 * a string, parsed by FH.ParseMySQLDateTime, or an FH value. Any other type, or a failed parse,
 * gives null. The format is scanned one character at a time: a '%' marks the next character as a
 * specifier, each specifier appends a piece of the date, and everything else is copied as is.
 */
using EvdeFen.EpicorERP;
using System;
using System.Data;

namespace ue240u
{
  class Function_DATE_FORMAT : ue240u.Clr
  {
    public Function_DATE_FORMAT() : base("DATE_FORMAT", 16, 2, 2)
    {
    }

    public override object Evaluate(CNH a_ConnectionNativeHandle, object[] a_args)
    {
      Validate(a_args);
      // A null date returns null before the format is read. A null or empty format also returns
      // null.
      if (IsArgNull(a_args[0])) {
        return null;
      }
      String format = K.StringValue(a_args[1], null);
      if (System.String.IsNullOrEmpty(format)) {
        return null;
      }
      Object date = a_args[0];
      FH fh = null;
      if (date is System.String) {
        try {
          // A parse exception is swallowed, leaving fh null, so an unparsable string yields null
          // rather than an error.
          fh = FH.ParseMySQLDateTime((String) date);
        } catch (Exception) {
        }
      } else if (date is FH) {
        fh = (FH) date;
      }

      if (fh == null) {
        return null;
      }

      StrBuilder result = new StrBuilder();

      // percentFound is set by a '%' and cleared after the next character is handled. So "%%"
      // emits one '%', and a trailing lone '%' emits nothing.
      bool percentFound = false;
      for (int i = 0; i < format.Length; i++) {
        char c = format[i];
        if (c == '%' && !percentFound) {
          // Start next sequence;
          percentFound = true;
          continue;
        }
        if (percentFound) {
          switch (c) {
            case 'a':
		result.append(fh.ToString("ddd"));
              break;
            case 'b':
              result.append(fh.ToString("MMM"));
              break;
            case 'c':
              result.append(fh.GetMonth());
              break;
            case 'D':
              throw Res.CreateException("Function", Res.GetString("The format '{0}' in DATE_FORMAT function is not yet supported.", new object[] { "%D" }), new object[0]);
            case 'd':
              result.append(fh.ToString("dd"));
              break;
            case 'e':
              result.append(fh.GetDay());
              break;
            case 'f':
              result.append(fh.GetDotNetDateTime().ToString("ffffff"));
              break;
            case 'H':
              result.append(fh.ToString("HH"));
              break;
            case 'h':
              result.append(fh.ToString("hh"));
              break;
            case 'I':
              result.append(fh.ToString("hh"));
              break;
            case 'i':
              result.append(fh.ToString("mm"));
              break;
            case 'j':
              // The day of year is padded to three digits, so 5 becomes "005".
              result.append(System.String.Format("{0:000}", fh.GetDayOfYear()));
              break;
            case 'k':
              result.append(fh.GetHour());
              break;
            case 'l':
              result.append(fh.GetDotNetDateTime().ToString("%h"));
              break;
            case 'M':
              throw Res.CreateException("Function", Res.GetString("The format '{0}' in DATE_FORMAT function is not yet supported.", new object[] { "%M" }), new object[0]);
            case 'm':
              result.append(fh.ToString("MM"));
              break;
            case 'p':
              // Hour 12 and later print PM, and hours 0 through 11 print AM.
              if (fh.GetHour() >= 12) {
                result.append("PM");
              } else {
                result.append("AM");
              }
              break;
            case 'r':
              // %r and %T both start from the empty-pattern text of the value, and %r then appends
              // the AM/PM suffix.
              result.append(fh.ToString(""));
              if (fh.GetHour() >= 12) {
                result.append(" PM");
              } else {
                result.append(" AM");
              }
              break;
            case 'S':
              result.append(fh.ToString("ss"));
              break;
            case 's':
              result.append(fh.ToString("ss"));
              break;
            case 'T':
              result.append(fh.ToString(""));
              break;
            case 'U':
              // %U subtracts one from GetWeekOfYear and pads the result to two digits, so week 1
              // prints "00".
              result.append(System.String.Format("{0:00}", fh.GetWeekOfYear()-1));
              break;
            case 'u':
              // The %u, %v and %x specifiers use the current culture's calendar with the
              // FirstFullWeek rule and Monday as the first day. %u subtracts one, %v pads to two
              // digits and %x pads to four.
              result.append(System.String.Format("{0:00}", System.Globalization.DateTimeFormatInfo.CurrentInfo.Calendar.GetWeekOfYear(fh.GetDotNetDateTime(), System.Globalization.CalendarWeekRule.FirstFullWeek, DayOfWeek.Monday)-1));
              break;
            case 'V':
              result.append(System.String.Format("{0:00}", fh.GetWeekOfYear()));
              break;
            case 'v':
              result.append(System.String.Format("{0:00}", System.Globalization.DateTimeFormatInfo.CurrentInfo.Calendar.GetWeekOfYear(fh.GetDotNetDateTime(), System.Globalization.CalendarWeekRule.FirstFullWeek, DayOfWeek.Monday)));
              break;
            case 'W':
              result.append(fh.ToString("dddd"));
              break;
            case 'w':
              result.append(fh.GetDayOfWeek());
              break;
            case 'X':
              result.append(System.String.Format("{0:0000}", fh.GetWeekOfYear()));
              break;
            case 'x':
              result.append(System.String.Format("{0:0000}", System.Globalization.DateTimeFormatInfo.CurrentInfo.Calendar.GetWeekOfYear(fh.GetDotNetDateTime(), System.Globalization.CalendarWeekRule.FirstFullWeek, DayOfWeek.Monday)));
              break;
            case 'Y':
              result.append(fh.ToString("yyyy"));
              break;
            case 'y':
              result.append(fh.ToString("yy"));
              break;
            case '%':
              result.append("%");
              break;
            default:
              // An unrecognized specifier emits the character alone and drops the '%', so "%Q"
              // yields "Q".
              result.append(c);
              break;
          }
          percentFound = false;
        } else {
          result.append(c);
        }
      }
      return result.ToString();
    }
  }
}
