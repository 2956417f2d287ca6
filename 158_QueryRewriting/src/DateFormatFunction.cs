/*
 * Formats a date as text by walking a format string in which a percent sign starts a one-character
 * specifier, and a switch maps each specifier to a piece of the date. The date argument must be a
 * string that DateTimeParameterValue.Parse accepts, or a DateTimeParameterValue. Other input
 * types, parse failures and an empty format all return null instead of raising an error. Week
 * specifiers call the nested WeekCalculator, whose mode bits choose the first day of the week,
 * whether early-January days roll back into the previous year, and where week 1 starts. A caller
 * that also wants the year the week belongs to passes a one-element array.
 */
using System;
using System.Globalization;

namespace QueryRewriting {
    class DateFormatFunction : ScalarFunctionBase {
        /*Function DATE_FORMAT(Datetime, Format)

The DATE_FORMAT() function formats the Datetime based on Format.
		*/
        public DateFormatFunction() : base("DATE_FORMAT", 16, 2, 2) {}
        public override object Invoke(EvaluationContext context, object[] args) {
            ValidateArgumentCount(args);
            {
                // When IsValidArgument reports true for the date argument, the call returns null
                // before the format is read.
                if (this.IsValidArgument(args[0]))
                    return null;
            }
            string format;
            {
                format = ScalarFunctionBase.ValueConverter.ToStringValue(args[1], null);
                // A null or empty format gives null, not an empty string.
                if (StringUtil.IsNullOrEmpty(format))
                    return null;
            }
            object value = args[0];
            DateTimeParameterValue date = null;
            
            // Strings are parsed here, and any exception from Parse is swallowed, so bad text
            // reaches the null return below; values of any other type also leave date null.
            if (value is String) {
                try {
                    date = DateTimeParameterValue.Parse((String) value);
                }
                catch (Exception) {
                }
            } else if (value is DateTimeParameterValue) {
                date = (DateTimeParameterValue) value;
            }
            if (date == null)
                return null;
            TextBuilder builder = new TextBuilder();
            // inSpecifier is true only for the single character right after an unescaped percent
            // sign and is reset after that character whatever it was; a percent sign at the very
            // end of the format is dropped, because the loop ends while still waiting for its
            // specifier.
            bool inSpecifier = false;
            // Example: for "%Y-%m %x", Y goes to date.Format("yyyy"), the hyphen is copied, m goes
            // to date.Format("MM"), the space is copied, and x gives the week-based year from
            // WeekCalculator mode 3.
            for (int i = 0; i < format.Length; i++) {
                char ch = format[i];
                if (ch == '%' && !inSpecifier) {
                    inSpecifier = true;
                    continue;
                }
                if (inSpecifier) {
                    switch (ch) {
                        case 'a':
                            builder.Append(date.Format("ddd")); 
                            break;
                        case 'b':
                            builder.Append(date.Format("MMM")); 
                            break;
                        case 'c':
                            // %c is the month number from GetMonth, appended without padding,
                            // unlike %m.
                            builder.Append(date.GetMonth()); 
                            break;
                        // %D and %M raise an error instead of producing output.
                        case 'D':
                        {
                            throw FunctionErrors.CreateException("Function", 
                                         "Function '{0}': The format '{1}' is not yet supported.",
                                         this.GetName(),
                                         "%D");
                        }
                        case 'd':
                            builder.Append(date.Format("dd")); 
                            break;
                        case 'e':
                            // %e is the day of the month from GetDay, with no padding.
                            builder.Append(date.GetDay()); 
                            break;
                        case 'f':
                            // Fractional seconds come from the .NET DateTime, and the six-f
                            // pattern always gives six digits, e.g. 0.25 s gives 250000.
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
                        {
                            int dayOfYear = date.GetDayOfYear();
                            // The day of the year is padded to three digits: day 32 becomes 032.
                            builder.Append(String.Format("{0:000}", dayOfYear));
                            break;
                        }
                        case 'k':
                            // %k is the hour straight from GetHour, without padding.
                            builder.Append( date.GetHour() ); 
                            break;
                        case 'l':
                            // The % prefix makes .NET read h as a custom pattern, a 12-hour clock
                            // with no leading zero, so 15:00 gives 3.
                            builder.Append( date.ToDateTime().ToString("%h") ); 
                            break;
                        case 'M':
                        {
                            
                            throw FunctionErrors.CreateException("Function", 
                                         "Function '{0}': The format '{1}' is not yet supported.",
                                         this.GetName(),
                                         "%M");
                        }
                        case 'm':
                            builder.Append(date.Format("MM")); 
                            break;
                        case 'p':
                        {
                            // Hours 12 and above give PM, so noon is PM and midnight is AM.
                            if (date.GetHour() >= 12) {
                                builder.Append("PM");
                            }
                            else {
                                builder.Append("AM");
                            }
                            break;
                        }
                        case 'r':
                            // %r appends whatever Format returns for an empty pattern, then
                            // applies the same AM/PM rule as %p with a leading space.
                            builder.Append(date.Format(""));
                            if (date.GetHour() >= 12) {
                                builder.Append(" PM");
                            }
                            else {
                                builder.Append(" AM");
                            }
                            break;
                        // %S gives exactly the same output as %s.
                        case 'S':
                            builder.Append( date.Format("ss") ); 
                            break;
                        case 's':
                            builder.Append( date.Format("ss")); 
                            break;
                        case 'T':
                            builder.Append( date.Format("")); 
                            break;
                        case 'U':
                        {
                            // Mode 4 uses Sunday-first indexes, no roll into the previous year,
                            // and week 1 starting on the first day with weekday index 0; January
                            // days before that day give week 0. The result is padded to two
                            // digits.
                            int week = DateFormatFunction.WeekCalculator.WeekOfYear(date.GetYear(), date.GetMonth(), date.GetDay(), 4, null);
                            builder.Append(String.Format("{0:00}", week));
                            break;
                        }
                        case 'u':
                        {
                            // %u and %v use the current culture's calendar with FirstFullWeek and
                            // Monday as the first day; %u is that number minus one.
                            int week = DateTimeFormatInfo.CurrentInfo.Calendar.GetWeekOfYear(date.ToDateTime(), CalendarWeekRule.FirstFullWeek, DayOfWeek.Monday) - 1;
                            builder.Append(String.Format("{0:00}", week));
                            break;
                        }
                        case 'V':
                        {
                            // %V takes the week number from DateTimeParameterValue itself, padded
                            // to two digits.
                            int week = date.GetWeekOfYear();
                            builder.Append(String.Format("{0:00}", week));
                            break;
                        }
                        case 'v':
                        {
                            int week = DateTimeFormatInfo.CurrentInfo.Calendar.GetWeekOfYear(date.ToDateTime(), CalendarWeekRule.FirstFullWeek, DayOfWeek.Monday);
                            builder.Append(String.Format("{0:00}", week));
                            break;
                        }
                        case 'W':
                            builder.Append( date.Format("dddd") );
                            break;
                        case 'w':
                            // %w appends GetDayOfWeek unchanged.
                            builder.Append( date.GetDayOfWeek() );
                            break;
                        case 'X':
                        {
                            int[] weekYear = new int[1];
                            // %X and %x use only the week-based year written into weekYear[0],
                            // padded to four digits; mode 6 is Sunday-first with week 1 starting
                            // on the first index-0 day, and mode 3 is Monday-first with the
                            // below-4 rule described at WeekOfYear.
                            DateFormatFunction.WeekCalculator.WeekOfYear(date.GetYear(), date.GetMonth(), date.GetDay(), 6, weekYear);
                            builder.Append(String.Format("{0:0000}", weekYear[0]));
                            break;
                        }
                        case 'x':
                        {
                            int[] weekYear = new int[1];
                            DateFormatFunction.WeekCalculator.WeekOfYear(date.GetYear(), date.GetMonth(), date.GetDay(), 3, weekYear);
                            builder.Append(String.Format("{0:0000}", weekYear[0]));
                            break;
                        }
                        case 'Y':
                            builder.Append( date.Format("yyyy") ); 
                            break;
                        case 'y':
                            builder.Append( date.Format("yy") ); 
                            break;
                        // %% writes one literal percent sign.
                        case '%':
                            builder.Append('%');
                            break;
                        default:
                            // Unknown specifiers are copied as the bare character without the
                            // percent sign, so %q gives q.
                            builder.Append(ch);
                            break;
                    }
                    inSpecifier = false;
                } else {
                    builder.Append(ch);
                }
            }
            return builder.ToString();
        }
        
        /// <summary>
        /// Static week arithmetic on day counts measured from a fixed origin; the private
        /// constructor blocks instances.
        /// </summary>
        public sealed class WeekCalculator {
            private WeekCalculator() {}
                         /// <summary>
                         /// Mode bit 1 selects Monday-first weekday indexes. Bit 2 lets
                         /// early-January days belong to the previous year's last week and
                         /// late-December days to next year's week 1. Bit 4 makes week 1 start on
                         /// the first index-0 day; without it, the first partial week counts as
                         /// week 1 only when Jan 1's index is below 4. weekYear may be null,
                         /// otherwise its first element receives the year of the returned week.
                         /// </summary>
                         public static int WeekOfYear(int year, int month, int day, int mode, int[] weekYear) {
                bool mondayFirst = (mode & 1) != 0;
                bool isWeekYear = (mode & 2) != 0;
                bool firstWeekday = (mode & 4) != 0;
                long dayNumber = DayNumber(year, month, day);
                long firstDayNumber = DayNumber(year, 1, 1);
                // weekday is Jan 1's index, from 0 to 6.
                int weekday = Weekday(firstDayNumber, !mondayFirst);
                int daysInYear;
                long days;
                // True when the date falls before January's first index-0 day, i.e. in the year's
                // first partial week.
                if (month == 1 && day <= 7 - weekday) {
                    // Without bit 2, a partial week that does not count as week 1 gives week 0 of
                    // the current year.
                    if (!isWeekYear && ((!firstWeekday && weekday >= 4) || (firstWeekday && weekday > 0))) {
                        if (weekYear != null) {
                            weekYear[0] = year;
                        }
                        return 0;
                    }
                    // This point is reached in week-year mode, or when the partial week counts as
                    // week 1. Both cases are measured from the previous year, and setting
                    // isWeekYear lets the year-end check below turn the result back into week 1 of
                    // the following year.
                    isWeekYear = true;
                    // Steps back one year: the previous Jan 1 is found by subtracting that year's
                    // length, and adding 371, a multiple of 7, keeps the sum positive. Example:
                    // index 2 and a 365-day year give (2 + 371 - 365) % 7 = 1.
                    daysInYear = DaysInYear(--year);
                    firstDayNumber -= daysInYear;
                    weekday = (int)(((weekday + 371L - daysInYear) % 7));
                }
                // Week 1 starts at the next index-0 day when the first partial week does not
                // count, and otherwise weekday days before Jan 1; days is the date's offset from
                // that start.
                if ((firstWeekday && weekday > 0) || (!firstWeekday && weekday >= 4)) {
                    days = dayNumber - (firstDayNumber + (7 - weekday));
                } else {
                    days = dayNumber - (firstDayNumber - weekday);
                }
                // From 52 weeks on, the date may lie in next year's week 1: the next Jan 1 index
                // is this year's index plus the year length, mod 7. If that partial week counts,
                // the method returns 1 and reports year + 1.
                if (isWeekYear && days >= 52 * 7) {
                    weekday = (weekday + DaysInYear(year)) % 7;
                    if ((!firstWeekday && weekday < 4) || (firstWeekday && weekday == 0)) {
                        if (weekYear != null) {
                            weekYear[0] = year + 1;
                        }
                        return 1;
                    }
                }
                if (weekYear != null) {
                    weekYear[0] = year;
                }
                // Example: a date 10 days after week 1 begins gives 10 / 7 + 1 = 2.
                return (int)(days / 7 + 1);
            }
            private static int DaysInYear(int year) {
                // Applies the Gregorian leap rule, with (year & 3) == 0 as the divisible-by-4
                // test, so 2000 and 2024 give 366 and 1900 gives 365; year 0 is fixed at 365.
                return year == 0 ? 365 : ((((year & 3) == 0) && (((year % 100) != 0) || ((year % 400) == 0) && (year != 0))) ? 366 : 365);
            }
            private static long DayNumber(int year, int month, int day) {
                // Year 0 together with month 0 is day number 0.
                if (year == 0 && month == 0)
                    return 0;
                // Counts every month as 31 days first, and from March on the subtraction trims
                // that back. Example for March: 62 - (3 * 4 + 23) / 10 = 59, which is 31 + 28
                // days.
                long dayCount = 365 * year + 31 * (month - 1) + day;
                int adjustedYear = year;
                // January and February count leap days only up to the previous year, so the
                // current year's 29 February is not added before it occurs.
                if (month <= 2) {
                    adjustedYear--;
                } else {
                    dayCount -= (month * 4L + 23) / 10;
                }
                // Removes the century years that are not leap years. Example: adjustedYear 1999
                // gives (19 + 1) * 3 / 4 = 15.
                int centuryCorrection = ((adjustedYear / 100) + 1) * 3 / 4;
                long result = dayCount + (adjustedYear / 4) - centuryCorrection;
                return result;
            }
            private static int Weekday(long dayNumber, bool sundayFirst) {
                // The extra 1 for Sunday-first shifts every index by one day relative to
                // Monday-first; the result is always 0 to 6 for non-negative day numbers.
                int weekday = (int)((dayNumber + 5 + (sundayFirst ? 1 : 0)) % 7);
                return weekday;
            }
        }
    }
}
