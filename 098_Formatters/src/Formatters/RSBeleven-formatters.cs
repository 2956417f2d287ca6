/*
 * Provides a set of text formatters: each takes an attribute value and string parameters and
 * returns a string. Each also returns, from GetDocumentation, a fixed descriptor of its call
 * syntax, inputs and output. Most derive from FormatterBase or ValueFormatterBase and override
 * Evaluate; ExpressionFormatter implements IFormatter directly. The formatters fall into four
 * groups: string tests and padding, numeric formatting under en-US conventions, date arithmetic
 * through ValueNormalizer and HttpUtil.ParseDate, and path or file queries. The date formatters
 * catch any exception and rethrow it as a ConfigException labelled with
 * HttpUtil.GetFormatterName(this), and argument-count errors use the same exception type. Several
 * empty subclasses reuse a parent's behavior unchanged, and no state is shared between calls.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace Formatters {
    internal class CenterFormatter : FormatterBase, IFormatter {
        /// <summary>
        /// Returns a fixed descriptor string giving the call syntax, the inputs with their defaults
        /// and the output; several other formatters build the title from
        /// HttpUtil.GetFormatterName(this) instead of a literal name.
        /// </summary>
        public string GetDocumentation() {
            return "<mirorel:info title='[rss:attr | center(integer_width[, character])]' desc='Returns the attribute value centered in a string of width specified by the first parameter. Padding is done using the fillchar specified by the second parameter.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='width'     desc='The total width of the output string.' required='true'/><input name='character' desc='The optional character used for padding. If not specified this defaults to a space.' default=' ' /><output desc='The centered string.'/></mirorel:info>";
        }

        /// <summary>
        /// Requires a width as the first parameter; an optional second parameter supplies the fill,
        /// and only its first character is used. A value already at least as wide as the width
        /// comes back unchanged, so the result is never shorter than the input.
        /// </summary>
        public override string Evaluate(string value, string[] parameters) {
            if (parameters.Length < 1) {
                throw new ConfigException(HttpUtil.GetFormatterName(this), "You must set one parameter.");
            }
            char fill = ' ';
            if (parameters.Length > 1) {
                fill = parameters[1][0];
            }
            // The width is held as a long, so the subtraction and halving below happen in long
            // arithmetic; a width of zero or below leaves every value unchanged.
            long width = HttpUtil.ParseInt(parameters[0], 0);
            if (value.Length < width) {
                string padding = "";
                // total is the number of fill characters to add; half of it, rounded down, goes on
                // each side.
                long total = width - value.Length;
                for (int i = 0; i < total / 2L; i++) {
                    padding += fill;
                }
                // When total is odd, the leftover fill character goes on the left. For example,
                // value ab with width 7 and fill * gives total 5: two fills per side plus one
                // extra on the left, so ***ab**. With width 6, total is 4, the halves match, and
                // the result is **ab**.
                value = padding + (total - total / 2L == total / 2L ? "" : fill.ToString()) + value + padding;
            }
            return value;
        }
    }

    internal class DateCompareFormatter : FormatterBase, IFormatter {
        public string GetDocumentation() {
            return "<mirorel:info title='[rss:attr | " + HttpUtil.GetFormatterName(this) + "([value][, inputformat])]' desc='Returns a signed number indicating the relative values of dates represented by the attribute value and parameter value.'><ns prefix='Date'           name=http://www.formatters.example/formatters/date /><input name='value' desc='The optional string representation of the date that will be compared with the attribute value. Default is now.'/><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='A signed number that will be less than 0 if date represented by attribute value is after the date represented by parameter value, 0 if they are they same, greater than 0 if  if date represented by attribute value is before the date represented by parameter value.'/></mirorel:info>";
        }

        /// <summary>
        /// Compares the attribute date with a reference date taken from the first parameter, or
        /// with the current time when that parameter is missing or empty. The optional second
        /// parameter is the input format used to parse both dates. Any failure, including a parse
        /// failure, is rethrown as a ConfigException carrying this formatter's name and the
        /// original message.
        /// </summary>
        public override string Evaluate(string value, string[] parameters) {
            try {
                ValueNormalizer other = ValueNormalizer.Now();
                string inputFormat = null;
                if (parameters != null) {
                    // The input format is read before the first parameter is parsed, because that
                    // parse needs it.
                    if (parameters.Length > 1) {
                        inputFormat = parameters[1];
                    }
                    if (parameters.Length > 0 && !HttpUtil.IsNullOrEmpty(parameters[0])) {
                        other = ValueNormalizer.Parse(parameters[0], inputFormat);
                    }
                }
                // The attribute value goes through HttpUtil.ParseDate, which also receives the
                // current time as a second argument, while the reference date is parsed with
                // ValueNormalizer.Parse directly.
                ValueNormalizer date = HttpUtil.ParseDate(value, ValueNormalizer.Now(), inputFormat);
                // The reference date is the receiver of CompareTo and the attribute date is its
                // argument, so the sign of the result follows that order.
                return HttpUtil.IntToString(other.CompareTo(date));
            } catch (Exception ex) {
                throw new ConfigException(HttpUtil.GetFormatterName(this), HttpUtil.GetMessage(ex));
            }
        }
    }

    internal class ContainsFormatter : FormatterBase, IFormatter {
        public string GetDocumentation() {
            return "<mirorel:info title='[rss:attr | " + HttpUtil.GetFormatterName(this) + "(value[, ifcontains][, ifnotcontains])]' desc='Returns true (or ifcontains) if the attribute value contains the parameter value, false (or ifnotcontains) otherwise.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='value' desc='The string to find from the attribute value.' required='true' /><input name='ifcontains'    desc='The optional value returned if the attribute value contain the parameter value.' default='true'  /><input name='ifnotcontains' desc='The optional value returned if the attribute value does not contains the parameter value.' default='false' /><output desc='The string true/false or ifcontains/ifnotcontains as described.'/></mirorel:info>";
        }

        /// <summary>
        /// The first parameter is the text to search for and is required; the optional second and
        /// third parameters replace the default true and false results. The search uses
        /// String.IndexOf(string), which is culture-sensitive and case-sensitive. An empty search
        /// text always counts as found, because IndexOf returns 0 for it.
        /// </summary>
        public override string Evaluate(string value, string[] parameters) {
            string ifContains = "true";
            string ifNotContains = "false";
            if (parameters.Length < 1) {
                throw new ConfigException(HttpUtil.GetFormatterName(this), "You must set at least one parameter.");
            }
            if (parameters.Length > 1) {
                ifContains = parameters[1];
            }
            if (parameters.Length > 2) {
                ifNotContains = parameters[2];
            }
            return value.IndexOf(parameters[0]) >= 0 ? ifContains : ifNotContains;
        }
    }

    internal class FormatterStub {
    }

    internal class CountFormatter : FormatterBase, IFormatter {
        public string GetDocumentation() {
            return "<mirorel:info title='[rss:attr | count(substring)]' desc='Returns the number of occurrences in the attribute value of a substring specified by the first parameter.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='substring' desc='The substring to search for in the attribute value.' required='true' /><output desc='The number of occurrences of the substring.'/></mirorel:info>";
        }

        /// <summary>
        /// Counts non-overlapping occurrences, because after each match the search resumes just
        /// past it. For example, value aaaa with substring aa matches at 0 and 2 and yields 2, not
        /// 3.
        /// </summary>
        public override string Evaluate(string value, string[] parameters) {
            if (parameters.Length < 1) {
                throw new ConfigException(HttpUtil.GetFormatterName(this), "You must set at least one parameter.");
            }
            string substring = parameters[0];
            int count = 0;
            int index = 0;
            // The emptiness guard keeps the loop finite. IndexOf finds an empty string at the
            // start index every time, and adding a length of zero would never move index forward;
            // with the guard, an empty substring counts as 0.
            while (!HttpUtil.IsNullOrEmpty(substring) && (index = value.IndexOf(substring, index)) != -1) {
                index += substring.Length;
                count++;
            }
            return HttpUtil.IntToString(count);
        }
    }

    internal class CurrencyFormatter : FormatterBase, IFormatter {
        public string GetDocumentation() {
            return "<mirorel:info title='[rss:attr | currency([integer_count])]' desc='Returns the numeric value formatted as currency.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='count' desc='The optional number specifying how many places to the right of the decimal are displayed. The default is 2.' default='2'/><output desc='The original value, formatted as currency.'/></mirorel:info>";
        }

        /// <summary>
        /// Parses the attribute as a double and formats it with the C specifier under en-US
        /// conventions. The optional first parameter sets the number of decimal places, and a
        /// negative count keeps the culture's own currency digits. For example, 1234.56 gives
        /// $1,234.56 with the default of 2 and $1,235 with 0.
        /// </summary>
        public override string Evaluate(string value, string[] parameters) {
            int digits = 2;
            if (parameters != null && parameters.Length > 0) {
                digits = HttpUtil.ParseInt(parameters[0], 2);
            }
            double number = HttpUtil.ParseDouble(value, 0d);
            // A new CultureInfo built with useUserOverride false gives a writable NumberFormatInfo
            // belonging to this call alone. Changing its digit count here therefore affects no
            // other formatting, and user overrides of the machine settings are ignored.
            NumberFormatInfo format = new CultureInfo("en-US", false).NumberFormat;
            if (digits >= 0) {
                format.CurrencyDecimalDigits = digits;
            }
            return number.ToString("C", format);
        }
    }

    internal class NowFormatter : ValueFormatterBase, IFormatter {
        public string GetDocumentation() {
            return "<mirorel:info title='[rss:attr | " + HttpUtil.GetFormatterName(this).ToLower() + "([outputformat])]' desc='Returns the current system date and time in the format specified by the parameter if one was provided.'><ns prefix='Date'           name=http://www.formatters.example/formatters/date /><input name='outputformat' desc='The optional format specifier. Valid specifiers include d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern), g (general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T long time pattern), file (Windows file time), MM/dd/yy, etc.' default=' ' /><output desc='The current system date formatted as specified.'/></mirorel:info>";
        }

        /// <summary>
        /// Ignores the attribute value and formats the current time. The first parameter, if any,
        /// is the output format; when there is none, null is passed to ValueNormalizer.Format.
        /// </summary>
        public override string Evaluate(string value, string[] parameters) {
            return ValueNormalizer.Now().Format(parameters != null && parameters.Length > 0 ? parameters[0] : null);
        }
    }

    /// <summary>
    /// Adds nothing to NowFormatter; all behavior is inherited.
    /// </summary>
    internal class NowFormatterAlias : NowFormatter {
    }

    internal class DateAddFormatter : FormatterBase, IFormatter {
        public string GetDocumentation() {
            return "<mirorel:info title='[rss:attr | " + HttpUtil.GetFormatterName(this) + "([interval][, integer_value][, outputformat][, inputformat])]' desc='Returns a string value of the datetime that results from adding the specified number interval (a signed integer) to the specified date part of the date.'><ns prefix='Date'           name=http://www.formatters.example/formatters/date /><input name='interval' desc='The optional interval you want to add.  Specify year, month, day, hour, minute, second, or millisecond.' default='Minute' values='Year,Month,Day,Hour,Minute,Second,Millisecond'/><input name='value' desc='The optional number of intervals you want to add. Can either be positive for dates in the future or negative for dates in the past.' default='1'/><input name='outputformat' desc='The optional output format specifier. Valid specifiers include d(short date pattern), D(long date pattern), f(long date/short time pattern), F(long date/time pattern), g(general short date/time pattern), G(general short date/long time pattern), r or R(RFC1123 pattern), s(sortable date/time pattern), t(short time pattern), T(long time pattern), file(Windows file time), MM/dd/yy, etc.' /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='String representation of the modified date and time.'/></mirorel:info>";
        }

        /// <summary>
        /// Parameters are, in order, the interval name, the signed amount, the output format and
        /// the input format, each optional, with defaults Minute and 1. The attribute date is
        /// parsed, shifted by the amount in the chosen unit and formatted again. Any exception,
        /// including the one thrown for an unknown interval, is caught and rethrown as a new
        /// ConfigException with this formatter's name and the caught message.
        /// </summary>
        public override string Evaluate(string value, string[] parameters) {
            try {
                string interval = "Minute";
                int amount = 1;
                string outputFormat = null;
                string inputFormat = null;
                if (parameters != null) {
                    if (parameters.Length > 0) {
                        interval = HttpUtil.DefaultIfEmpty(parameters[0], "Minute");
                    }
                    if (parameters.Length > 1) {
                        amount = HttpUtil.ParseInt(parameters[1], 1);
                    }
                    if (parameters.Length > 2) {
                        outputFormat = parameters[2];
                    }
                    if (parameters.Length > 3) {
                        inputFormat = parameters[3];
                    }
                    // When no output format is given, the input format is reused, so a date read
                    // with a custom pattern is written back in the same pattern; if neither format
                    // is given, Format receives null.
                    if (HttpUtil.IsNullOrEmpty(outputFormat)) {
                        outputFormat = inputFormat;
                    }
                }
                ValueNormalizer date = HttpUtil.ParseDate(value, ValueNormalizer.Now(), inputFormat);
                // Matching is on the lower-cased name, so Day, DAY and day are equivalent. For
                // example, interval Day with amount -3 moves the date three days back before it is
                // formatted.
                switch (interval.ToLower()) {
                    case "year":
                        date.AddYears(amount);
                        break;
                    case "month":
                        date.AddMonths(amount);
                        break;
                    case "day":
                        date.AddDays(amount);
                        break;
                    case "hour":
                        date.AddHours(amount);
                        break;
                    case "minute":
                        date.AddMinutes(amount);
                        break;
                    case "second":
                        date.AddSeconds(amount);
                        break;
                    case "millisecond":
                        date.AddMilliseconds(amount);
                        break;
                    default:
                        throw new ConfigException(HttpUtil.GetFormatterName(this), "Wrong interval specified.");
                }
                return date.Format(outputFormat);
            } catch (Exception ex) {
                throw new ConfigException(HttpUtil.GetFormatterName(this), HttpUtil.GetMessage(ex));
            }
        }
    }

    internal class DateDiffFormatter : FormatterBase, IFormatter {
        public string GetDocumentation() {
            return "<mirorel:info title='[rss:attr | " + HttpUtil.GetFormatterName(this) + "([interval][, value][, inputformat])]' desc='Returns the difference (in units specified by the first parameter) between now and the date specified by the second parameter.'><ns prefix='Date'           name=http://www.formatters.example/formatters/date /><input name='interval' desc='The optional interval you want the result in. Specify day, hour, minute, second, or millisecond.' default='Minute' values='Day,Hour,Minute,Second,Millisecond'/><input name='value' desc='The optional string representation of the date to compare with attribute value. Default is now.'/><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The difference between the two dates.'/></mirorel:info>";
        }

        /// <summary>
        /// Parameters are the interval, the date to compare against and the input format. The
        /// format comes third here, unlike the date-compare formatter where it is second. The
        /// reference date defaults to now, and the attribute date is parsed with the same input
        /// format.
        /// </summary>
        public override string Evaluate(string value, string[] parameters) {
            try {
                string interval = "Minute";
                string inputFormat = null;
                ValueNormalizer other = ValueNormalizer.Now();
                if (parameters != null) {
                    if (parameters.Length > 0) {
                        interval = HttpUtil.DefaultIfEmpty(parameters[0], "Minute");
                    }
                    // The input format is read before parameters[1] is parsed, so that parse can
                    // use it.
                    if (parameters.Length > 2) {
                        inputFormat = parameters[2];
                    }
                    if (parameters.Length > 1 && !HttpUtil.IsNullOrEmpty(parameters[1])) {
                        // Like the date-compare formatter, an empty parameters[1] keeps the
                        // comparison against now.
                        other = ValueNormalizer.Parse(parameters[1], inputFormat);
                    }
                }
                // The interval name is mapped to a numeric unit code for GetDifference: day 0,
                // hour 1, minute 2, second 3, millisecond 4. Unlike the date-add formatter, there
                // is no year or month, and an unrecognized name does not throw here but passes -1
                // on.
                int unit;
                switch (interval.ToLower()) {
                    case "day":
                        unit = 0;
                        break;
                    case "hour":
                        unit = 1;
                        break;
                    case "minute":
                        unit = 2;
                        break;
                    case "second":
                        unit = 3;
                        break;
                    case "millisecond":
                        unit = 4;
                        break;
                    default:
                        unit = -1;
                        break;
                }
                ValueNormalizer date = HttpUtil.ParseDate(value, ValueNormalizer.Now(), inputFormat);
                // The attribute date is the receiver and the reference date the argument; the
                // numeric result is converted with HttpUtil.NumberToString.
                return HttpUtil.NumberToString(date.GetDifference(other, unit));
            } catch (Exception ex) {
                throw new ConfigException(HttpUtil.GetFormatterName(this), HttpUtil.GetMessage(ex));
            }
        }
    }

    internal class DayOfMonthFormatter : FormatterBase, IFormatter {
        public string GetDocumentation() {
            return "<mirorel:info title='[rss:attr | " + HttpUtil.GetFormatterName(this) + "([inputformat])]' desc='Returns the day component, expressed as a value between 1 and 31, of the date represented by the attribute value.'><ns prefix='Date'           name=http://www.formatters.example/formatters/date /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The number representation of the day of the month.'/></mirorel:info>";
        }

        /// <summary>
        /// The optional first parameter is the input format. The attribute date is parsed and its
        /// day component returned as text, and any failure is rethrown as a ConfigException with
        /// this formatter's name.
        /// </summary>
        public override string Evaluate(string value, string[] parameters) {
            try {
                string inputFormat = null;
                if (parameters != null && parameters.Length > 0) {
                    inputFormat = parameters[0];
                }
                ValueNormalizer date = HttpUtil.ParseDate(value, ValueNormalizer.Now(), inputFormat);
                return HttpUtil.IntToString(date.GetDay());
            } catch (Exception ex) {
                throw new ConfigException(HttpUtil.GetFormatterName(this), HttpUtil.GetMessage(ex));
            }
        }
    }

    internal class DayOfWeekFormatter2 : FormatterBase, IFormatter {
        public string GetDocumentation() {
            return "<mirorel:info title='[rss:attr | " + HttpUtil.GetFormatterName(this) + "([inputformat])]' desc='Returns the day of week for the date represented by the attribute value.'><ns prefix='Date'           name=http://www.formatters.example/formatters/date /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The day of the week.' /></mirorel:info>";
        }

        /// <summary>
        /// Turns the number from GetDayOfWeek into an English day name. The number is shifted down
        /// by one and anything below zero wraps to 6, so 1 gives Monday, 7 gives Sunday, and 0 also
        /// gives Sunday. A raw value above 7 reaches the default branch, whose ConfigException is
        /// caught and rethrown as another ConfigException.
        /// </summary>
        public override string Evaluate(string value, string[] parameters) {
            string dayName;
            try {
                string inputFormat = null;
                if (parameters != null && parameters.Length > 0) {
                    inputFormat = parameters[0];
                }
                ValueNormalizer date = HttpUtil.ParseDate(value, ValueNormalizer.Now(), inputFormat);
                int day = date.GetDayOfWeek() - 1;
                if (day < 0) {
                    day = 6;
                }
                switch (day) {
                    case 0:
                        dayName = "Monday";
                        break;
                    case 1:
                        dayName = "Tuesday";
                        break;
                    case 2:
                        dayName = "Wednesday";
                        break;
                    case 3:
                        dayName = "Thursday";
                        break;
                    case 4:
                        dayName = "Friday";
                        break;
                    case 5:
                        dayName = "Saturday";
                        break;
                    case 6:
                        dayName = "Sunday";
                        break;
                    default:
                        throw new ConfigException(HttpUtil.GetFormatterName(this), "Unknown day of week.");
                }
            } catch (Exception ex) {
                throw new ConfigException(HttpUtil.GetFormatterName(this), HttpUtil.GetMessage(ex));
            }
            // Every path through the try either assigns dayName or throws, which is what lets
            // dayName be returned after the block.
            return dayName;
        }
    }

    internal class DayOfYearFormatter : FormatterBase, IFormatter {
        public string GetDocumentation() {
            return "<mirorel:info title='[rss:attr | " + HttpUtil.GetFormatterName(this) + "([inputformat])]' desc='Returns the day of year expressed as a value between 1 and 366 for the date represented by the attribute value.'><ns prefix='Date'           name=http://www.formatters.example/formatters/date /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The number representation of the day of the year.' /></mirorel:info>";
        }

        /// <summary>
        /// Parses the date the same way as the day-of-month formatter but returns GetDayOfYear
        /// instead.
        /// </summary>
        public override string Evaluate(string value, string[] parameters) {
            try {
                string inputFormat = null;
                if (parameters != null && parameters.Length > 0) {
                    inputFormat = parameters[0];
                }
                ValueNormalizer date = HttpUtil.ParseDate(value, ValueNormalizer.Now(), inputFormat);
                return HttpUtil.IntToString(date.GetDayOfYear());
            } catch (Exception ex) {
                throw new ConfigException(HttpUtil.GetFormatterName(this), HttpUtil.GetMessage(ex));
            }
        }
    }

    internal class DecimalFormatter : FormatterBase, IFormatter {
        public string GetDocumentation() {
            return "<mirorel:info title='[rss:attr | decimal([integer_count])]' desc='Returns the numeric value formatted as a decimal number.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='count' desc='The optional number that indicates how many places to the right of the decimal are displayed. Default is 2.' default='2'/><output desc='The original value formated as decimal.'/></mirorel:info>";
        }

        /// <summary>
        /// Works like the currency formatter but uses the N specifier, which adds group separators
        /// and no currency symbol. For example, 1234.567 becomes 1,234.57 with the default of 2
        /// places and 1,235 with 0; a negative count keeps the culture's default number digits.
        /// </summary>
        public override string Evaluate(string value, string[] parameters) {
            int digits = 2;
            if (parameters != null && parameters.Length > 0) {
                digits = HttpUtil.ParseInt(parameters[0], 2);
            }
            double number = HttpUtil.ParseDouble(value, 0d);
            // Uses the same private, writable en-US format as the currency formatter, so setting
            // NumberDecimalDigits does not carry over to other calls.
            NumberFormatInfo format = new CultureInfo("en-US", false).NumberFormat;
            if (digits >= 0) {
                format.NumberDecimalDigits = digits;
            }
            return number.ToString("N", format);
        }
    }

    internal class DefaultFormatter : ValueFormatterBase, IFormatter {
        public string GetDocumentation() {
            return "<mirorel:info title='[rss:attr | def([notexists][, exists])]' desc='Checks for the existence of an attribute and returns the specified parameter value if it does not.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='notexists'    desc='The optional value to return if the attribute value does not exist.' default=''/><input name='exists' desc='The optional value to return if the original attribute exists. If not specified, the original value of the attribute is returned.'/><output desc='Returns the first parameter if the attribute does not exist, the second parameter if it does.'/></mirorel:info>";
        }

        /// <summary>
        /// Only a null value counts as missing, and an empty string is treated as existing. When
        /// the value is missing, the first parameter is returned, or an empty string if there is
        /// none. When it is present, the second parameter is returned, or the value itself if there
        /// is none. For example, a null value with parameters n/a and yes gives n/a, while an empty
        /// value with the same parameters gives yes.
        /// </summary>
        public override string Evaluate(string value, string[] parameters) {
            // ifExists is computed up front but is only returned when the value is non-null.
            string ifExists = parameters.Length < 2 ? value : parameters[1];
            if (value == null) {
                return parameters.Length < 1 ? "" : parameters[0];
            }
            return ifExists;
        }
    }

    internal class DirectoryNameFormatter : FormatterBase, IFormatter {
        public string GetDocumentation() {
            return "<mirorel:info title='[rss:attr | " + HttpUtil.GetFormatterName(this) + "()]' desc='Returns the directory name from the path represented by the attribute value.'><ns prefix='Path'           name='http://www.formatters.example/formatters/path' /><output desc='The directory name.'/></mirorel:info>";
        }

        /// <summary>
        /// Empty input yields an empty string. HttpUtil.GetDirectoryName is tried first; if it
        /// throws for any reason, the directory part is cut out by hand.
        /// </summary>
        public override string Evaluate(string value, string[] parameters) {
            if (HttpUtil.IsNullOrEmpty(value)) {
                return "";
            }
            try {
                return HttpUtil.GetDirectoryName(value);
            } catch (Exception) {
                // Takes whichever separator, backslash or forward slash, occurs last, so mixed
                // separators work. For example, a/b\c.txt has its last separator at index 3 and
                // yields a/b; a value with no separator is kept whole.
                int index = Math.Max(value.LastIndexOf("\\"), value.LastIndexOf("/"));
                string directory = value;
                if (index >= 0) {
                    directory = StringUtil.Substring(value, 0, index);
                }
                // A bare . or .. left over, such as .. from ../x or a separator-free value of .,
                // is reported as no directory.
                if (directory.Equals("..") || directory.Equals(".")) {
                    return "";
                }
                return directory;
            }
        }
    }

    /// <summary>
    /// Adds nothing; all behavior comes from DirectoryNameFormatter.
    /// </summary>
    internal class DirectoryFormatter : DirectoryNameFormatter {
    }

    internal class DirectoryExistsFormatter : FormatterBase, IFormatter {
        public string GetDocumentation() {
            return "<mirorel:info title='[rss:attr | direxists([ifexist][, ifnotexist])]' desc='Returns true (or ifexist) if the directory exists, false (or ifnotexist) otherwise.'><ns prefix='Path'           name='http://www.formatters.example/formatters/path' /><input name='ifexist' desc='The optional value returned if the directory exists.' default= 'true' /><input name='ifnotexist' desc='The optional value returned if the directory does not exist.' default= 'false' /><output desc='The string true/false or ifexist/ifnotexist as described.'/></mirorel:info>";
        }

        /// <summary>
        /// Parameters are optional and may be null; the first replaces true and the second replaces
        /// false. To yield ifExist, the value must be non-empty and pass both HttpUtil.IsDirectory
        /// and HttpUtil.PathExists, checked in that order; once one check fails, the later ones are
        /// skipped.
        /// </summary>
        public override string Evaluate(string value, string[] parameters) {
            string ifExist = parameters != null && parameters.Length > 0 ? parameters[0] : "true";
            string ifNotExist = parameters != null && parameters.Length > 1 ? parameters[1] : "false";
            if (!HttpUtil.IsNullOrEmpty(value) && HttpUtil.IsDirectory(value) && HttpUtil.PathExists(value)) {
                return ifExist;
            }
            return ifNotExist;
        }
    }

    internal class DivideFormatter : FormatterBase, IFormatter {
        public string GetDocumentation() {
            return "<mirorel:info title='[rss:attr | " + HttpUtil.GetFormatterName(this) + "([value])]' desc='Returns the result of dividing the numeric attribute value by the specified value of the parameter.'><ns prefix=Math             name=http://www.formatters.example/formatters/math /><input name='value' desc='The optional numeric value to divide the numeric attribute value by. Default is 2.' default='2'/><output desc='The results of dividing the numeric attribute value with the specified parameter value.'/></mirorel:info>";
        }

        /// <summary>
        /// Divides the attribute value, parsed as a double, by the first parameter, or by 2 when
        /// there is none. Because this is floating-point division, a zero divisor produces
        /// infinity, or NaN when the dividend is also zero, rather than an exception, and that
        /// value goes to HttpUtil.DoubleToString. For example, 7 with no parameter gives 3.5.
        /// </summary>
        public override string Evaluate(string value, string[] parameters) {
            double dividend = HttpUtil.ParseDouble(value, 0d);
            double divisor = 2d;
            if (parameters != null && parameters.Length > 0) {
                divisor = HttpUtil.ParseDouble(parameters[0], 2d);
            }
            return HttpUtil.DoubleToString(dividend / divisor);
        }
    }

    /// <summary>
    /// Adds nothing; all behavior comes from DivideFormatter.
    /// </summary>
    internal class DivideAliasFormatter : DivideFormatter {
    }

    internal class EmptyValueFormatter : FormatterBase, IFormatter {
        public string GetDocumentation() {
            return "<mirorel:info title='[rss:attr | empty(value)]' desc='Returns the specified value if the attribute value is empty, otherwise the original attribute value.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='value'      desc='The value that will be used if the attribute is empty.' required='true' /><output desc='The result of the empty comparison.'/></mirorel:info>";
        }

        /// <summary>
        /// Only a zero-length value is replaced by the required first parameter; whitespace-only
        /// values are returned as they are.
        /// </summary>
        public override string Evaluate(string value, string[] parameters) {
            if (parameters.Length < 1) {
                throw new ConfigException(HttpUtil.GetFormatterName(this), "You must set one parameter.");
            }
            return value.Length > 0 ? value : parameters[0];
        }
    }

    internal class EndsWithFormatter : FormatterBase, IFormatter {
        public string GetDocumentation() {
            return "<mirorel:info title='[rss:attr | endswith(substring[, iftrue][, iffalse])]' desc='Determines whether the attribute value ends with the specified parameter. Returns true (or iftrue) if the attribute ends with the value and false (or iffalse) if not.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='substring' desc='The string expected at the end.' required='true' /><input name='iftrue' desc='The optional value returned if the attribute value ends with the parameter value.' default= 'true' /><input name='iffalse' desc='The optional value returned if the attribute value does not end with the parameter value.' default= 'false' /><output desc='The string true/false or iftrue/iffalse as described.'/></mirorel:info>";
        }

        /// <summary>
        /// The first parameter is the required suffix; the second and third replace true and false.
        /// String.EndsWith(string) compares using the current culture, and an empty suffix always
        /// matches.
        /// </summary>
        public override string Evaluate(string value, string[] parameters) {
            if (parameters.Length < 1) {
                throw new ConfigException(HttpUtil.GetFormatterName(this), "You must set at least one parameter.");
            }
            string ifTrue = parameters != null && parameters.Length > 1 ? parameters[1] : "true";
            string ifFalse = parameters != null && parameters.Length > 2 ? parameters[2] : "false";
            return value.EndsWith(parameters[0]) ? ifTrue : ifFalse;
        }
    }

    internal class EqualsFormatter : FormatterBase, IFormatter {
        public string GetDocumentation() {
            return "<mirorel:info title='[rss:attr | " + HttpUtil.GetFormatterName(this) + "(value[, ifequals][, ifnotequals])]' desc='Compares the attribute value with the first parameter value and returns true (or ifequals) if they are equal and false (or ifnotequals) if they are not.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='value' desc='The string to compare with the attribute value.' required='true' /><input name='ifequals' desc='The optional value returned if the attribute value equals the value represented by the first parameter.' default= 'true' /><input name='ifnotequals' desc='The optional value returned if the attribute value does not equal the value represented by the first parameter.' default= 'false' /><output desc='The string true/false or equals/notequals as described.'/></mirorel:info>";
        }

        /// <summary>
        /// String.Equals is an ordinal, case-sensitive comparison, so ABC and abc are not equal,
        /// and no trimming is done.
        /// </summary>
        public override string Evaluate(string value, string[] parameters) {
            string ifEquals = "true";
            string ifNotEquals = "false";
            if (parameters.Length < 1) {
                throw new ConfigException(HttpUtil.GetFormatterName(this), "You must set at least one parameter.");
            }
            if (parameters.Length > 1) {
                ifEquals = parameters[1];
            }
            if (parameters.Length > 2) {
                ifNotEquals = parameters[2];
            }
            return value.Equals(parameters[0]) ? ifEquals : ifNotEquals;
        }
    }

    internal class EscapeCharacterFormatter : FormatterBase, IFormatter {
        public string GetDocumentation() {
            return "<mirorel:info title='[rss:attr | escapecharacter(toescape, escapewith)]' desc='Escapes toescape with escapewith.'><ns prefix=HTML             name=http://www.formatters.example/formatters/html /><input name='toescape' desc='The character to escape.' required='true' /><input name='escapewith' desc='The character to escape the character.' required='true' /><output desc='The escaped string.'/></mirorel:info>";
        }

        /// <summary>
        /// Both parameters are required and must be non-empty. Only the first character of each is
        /// used: the first is the character to escape and the second is the escape prefix.
        /// </summary>
        public override string Evaluate(string value, string[] parameters) {
            if (parameters.Length < 2) {
                throw new ConfigException(HttpUtil.GetFormatterName(this), "You passed an incorrect number of arguments to " + HttpUtil.GetFormatterName(this));
            }
            if (parameters[0].Length <= 0 || parameters[1].Length <= 0) {
                throw new ConfigException(HttpUtil.GetFormatterName(this), "You passed incorrect arguments to " + HttpUtil.GetFormatterName(this));
            }
            StringBuilder result = new StringBuilder();
            char toEscape = parameters[0][0];
            char escapeWith = parameters[1][0];
            // A doubled toEscape is collapsed to a single copy and left unescaped, unless escapeWith
            // is toEscape, when both copies stay. A lone one is prefixed with escapeWith. For
            // example, with ' and \, the value a'b''c becomes a\'b'c.
            for (int i = 0; i < value.Length; i++) {
                char current = value[i];
                if (current == toEscape) {
                    if (i + 1 < value.Length && value[i + 1] == toEscape) {
                        result.Append(current);
                        // When both parameters are the same character, a lone occurrence becomes a
                        // doubled one and a doubled one is kept, so with ' for both, a'b and a''b
                        // both come out as a''b.
                        if (escapeWith == toEscape) {
                            result.Append(current);
                        }
                        // Skips the second copy of the pair so it is not examined again. In a run
                        // of three, the third is then treated as a lone one: with ' and \, a'''b
                        // becomes a'\'b.
                        i++;
                    } else {
                        result.Append(escapeWith);
                        result.Append(current);
                    }
                } else {
                    result.Append(current);
                }
            }
            return result.ToString();
        }
    }

    internal class ExtendTabsFormatter : FormatterBase, IFormatter {
        public string GetDocumentation() {
            return "<mirorel:info title='[rss:attr | extendtabs([integer_width])]' desc='Replaces all tab characters found in the attribute value with spaces. If the tab size specified by the parameter is not given, a default tab size of 8 characters is used.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='width' desc='The optional tab width, defaults to 8 if not specified.' default='8' /><output desc='The original string value with tabs replaced by space characters.'/></mirorel:info>";
        }

        /// <summary>
        /// Every tab becomes the same fixed run of spaces regardless of its column. For example, a
        /// followed by a tab and b, with width 4, becomes a, four spaces and b, rather than padding
        /// to the next tab stop. A width of zero or less builds an empty run, which removes tabs
        /// altogether.
        /// </summary>
        public override string Evaluate(string value, string[] parameters) {
            int width = 8;
            if (parameters != null && parameters.Length > 0) {
                width = HttpUtil.ParseInt(parameters[0], 8);
            }
            string spaces = "";
            for (int i = 0; i < width; i++) {
                spaces += " ";
            }
            return value.Replace("\t", spaces);
        }
    }

    internal class ExpressionFormatter : IFormatter {
        public string GetDocumentation() {
            return "<mirorel:info title='[rss:attr | expr(expression)]' desc='Evaluates the mathematical expression.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='expression' desc='The expression.'/><output desc='The value of the expression.'/></mirorel:info>";
        }

        /// <summary>
        /// Unlike the other formatters, this one implements IFormatter directly and takes an array
        /// of values that it does not read. The result depends only on the first parameter, which
        /// is parsed and evaluated by Expression with a null argument. A null or empty expression
        /// is returned unchanged without parsing.
        /// </summary>
        public string Evaluate(string[] values, string[] parameters) {
            if (parameters.Length < 1) {
                throw new ConfigException(HttpUtil.GetFormatterName(this), "You must set one parameter.");
            }
            string expression = parameters[0];
            if (HttpUtil.IsNullOrEmpty(expression)) {
                return expression;
            }
            try {
                return Expression.Parse(expression).Evaluate(null);
            } catch (ExpressionSyntaxException ex) {
                string message = "Invalid expression syntax.";
                // When a position is known, the expression is echoed on its own line with a caret
                // under it. The caret is preceded by position minus one spaces, treating the
                // position as one-based: position 5 gives four spaces, placing ^ under the fifth
                // character. A position of zero or less leaves only the first sentence.
                if (ex.GetPosition() > 0) {
                    message = message + HttpUtil.NewLine + expression + HttpUtil.NewLine;
                    for (int i = 0; i < ex.GetPosition() - 1; i++) {
                        message += " ";
                    }
                    message += "^";
                }
                throw new ConnectorException(message);
            }
        }
    }

    internal class FileCreationTimeFormatter : FormatterBase, IFormatter {
        public string GetDocumentation() {
            return "<mirorel:info title='[rss:attr | " + HttpUtil.GetFormatterName(this) + "()]' desc='Returns the creation time of the file represented by the attribute value.'><ns prefix='Path'           name='http://www.formatters.example/formatters/path' /><output desc='The creation time of a file.'/></mirorel:info>";
        }

        /// <summary>
        /// Returns an empty string for an empty value or for a path that HttpUtil.PathExists
        /// rejects. Otherwise the creation time, which FileInfo reports in local time, is wrapped
        /// in a ValueNormalizer and formatted with the s specifier.
        /// </summary>
        public override string Evaluate(string value, string[] parameters) {
            if (HttpUtil.IsNullOrEmpty(value)) {
                return "";
            }
            FileInfo file = new FileInfo(value);
            if (!HttpUtil.PathExists(value)) {
                return "";
            }
            ValueNormalizer created = new ValueNormalizer(file.CreationTime);
            return created.Format("s");
        }
    }

    /// <summary>
    /// Adds nothing; all behavior comes from FileCreationTimeFormatter.
    /// </summary>
    internal class FileCreationTimeAliasFormatter : FileCreationTimeFormatter {
    }

    internal class FileExistsFormatter : FormatterBase, IFormatter {
        public string GetDocumentation() {
            return "<mirorel:info title='[rss:attr | fileexists([ifexist][, ifnotexist])]' desc='Returns true (or ifexist) if the file exists, false (or ifnotexist) otherwise.'><ns prefix='Path'           name='http://www.formatters.example/formatters/path' /><input name='ifexist' desc='The optional value returned if the file exists.' default= 'true' /><input name='ifnotexist' desc='The optional value returned if the file does not exist.' default= 'false' /><output desc='The string true/false or ifexist/ifnotexist as described.'/></mirorel:info>";
        }

        /// <summary>
        /// Handles parameters the same way as the directory-exists formatter but has no IsDirectory
        /// test, so for a non-empty value the result depends only on HttpUtil.PathExists.
        /// </summary>
        public override string Evaluate(string value, string[] parameters) {
            string ifExist = parameters != null && parameters.Length > 0 ? parameters[0] : "true";
            string ifNotExist = parameters != null && parameters.Length > 1 ? parameters[1] : "false";
            if (!HttpUtil.IsNullOrEmpty(value) && HttpUtil.PathExists(value)) {
                return ifExist;
            }
            return ifNotExist;
        }
    }

    internal class FileExtensionFormatter : FormatterBase, IFormatter {
        public string GetDocumentation() {
            return "<mirorel:info title='[rss:attr | " + HttpUtil.GetFormatterName(this) + "()]' desc='Returns the file extension from the path represented by the attribute value.'><ns prefix='Path'           name='http://www.formatters.example/formatters/path' /><output desc=\"The extension of the file; i.e., '.htm'.\"/></mirorel:info>";
        }

        /// <summary>
        /// Path.GetExtension returns the last extension including its period: a/b.txt gives .txt,
        /// a.tar.gz gives .gz, and a name without a period gives an empty string.
        /// </summary>
        public override string Evaluate(string value, string[] parameters) {
            if (HttpUtil.IsNullOrEmpty(value)) {
                return "";
            }
            return Path.GetExtension(value);
        }
    }

    /// <summary>
    /// Adds nothing; all behavior comes from FileExtensionFormatter.
    /// </summary>
    internal class FileExtensionAliasFormatter : FileExtensionFormatter {
    }

    internal class FileModifiedTimeFormatter : FormatterBase, IFormatter {
        public string GetDocumentation() {
            return "<mirorel:info title='[rss:attr | " + HttpUtil.GetFormatterName(this) + "()]' desc='Returns the last modification time of the file represented by the attribute value.'><ns prefix='Path'           name='http://www.formatters.example/formatters/path' /><output desc='The last modification time of a file.'/></mirorel:info>";
        }

        /// <summary>
        /// Mirrors the creation-time formatter but reads LastWriteTime, which FileInfo also reports
        /// in local time, and formats it with the s specifier.
        /// </summary>
        public override string Evaluate(string value, string[] parameters) {
            if (HttpUtil.IsNullOrEmpty(value)) {
                return "";
            }
            FileInfo file = new FileInfo(value);
            if (!HttpUtil.PathExists(value)) {
                return "";
            }
            ValueNormalizer modified = new ValueNormalizer(file.LastWriteTime);
            return modified.Format("s");
        }
    }

    /// <summary>
    /// Adds nothing; all behavior comes from FileModifiedTimeFormatter.
    /// </summary>
    internal class FileModifiedTimeAliasFormatter : FileModifiedTimeFormatter {
    }

    internal class FileNameFormatter : FormatterBase, IFormatter {
        public string GetDocumentation() {
            return "<mirorel:info title='[rss:attr | " + HttpUtil.GetFormatterName(this) + "()]' desc='Returns the file name from the path represented by the attribute value.'><ns prefix='Path'           name='http://www.formatters.example/formatters/path' /><output desc='The name of the file including the file extension.'/></mirorel:info>";
        }

        /// <summary>
        /// Values that HttpUtil.IsDirectory accepts give an empty string before Path.GetFileName is
        /// reached. Otherwise the text after the last directory separator is returned with its
        /// extension, so a/b.txt gives b.txt and a path ending in a separator gives an empty
        /// string.
        /// </summary>
        public override string Evaluate(string value, string[] parameters) {
            if (HttpUtil.IsNullOrEmpty(value) || HttpUtil.IsDirectory(value)) {
                return "";
            }
            return Path.GetFileName(value);
        }
    }

    /// <summary>
    /// Adds nothing; all behavior comes from FileNameFormatter.
    /// </summary>
    internal class FileNameAliasFormatter : FileNameFormatter {
    }

    internal class FileSizeFormatter : FormatterBase, IFormatter {
        public string GetDocumentation() {
            return "<mirorel:info title='[rss:attr | " + HttpUtil.GetFormatterName(this) + "()]' desc='Returns the file size from the path represented by the attribute value.'><ns prefix='Path'           name='http://www.formatters.example/formatters/path' /><output desc='The size of the file.'/></mirorel:info>";
        }

        /// <summary>
        /// Reads the file length in bytes through FileInfo and returns it as plain digits from
        /// long.ToString, with no group separators. An empty value returns an empty string without
        /// touching the file system.
        /// </summary>
        public override string Evaluate(string value, string[] parameters) {
            if (HttpUtil.IsNullOrEmpty(value)) {
                return "";
            }
            FileInfo file = new FileInfo(value);
            return file.Length.ToString();
        }
    }
}
