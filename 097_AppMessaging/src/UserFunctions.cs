/*
 * Implements a family of string formatters, each turning an attribute value and a positional
 * parameter array into a result string. Most pair a GetDescription method with a Format override.
 * GetDescription returns a markup descriptor of title, inputs and defaults. Format reads optional
 * parameters by index and falls back to literal defaults when the array is shorter. The date
 * formatters other than now parse the attribute through FormatHelpers.ParseDate with an optional
 * input format and work on a DateValue, wrapping any failure in a ConnectorException2 tagged with
 * the formatter name. Numeric output uses a fresh en-US culture, and alias subclasses add no
 * members, reusing their base behaviour unchanged.
 */
using System;
using System.IO;
using App.Messaging;
namespace App.Messaging {
	//REGION BEGIN string.center
	internal class CenterFormatter: FormatterBase, IFormatter {

		public string GetDescription() {
			// The descriptor is a fixed literal whose title, inputs and defaults document the
			// parameters that Format reads by position; this one hardcodes the name center instead
			// of calling GetFormatterName.
			string info = "<rsb:info title='[rss:attr | center(integer_width[, character])]' desc='Returns the attribute value centered in a string of width specified by the first parameter. Padding is done using the fillchar specified by the second parameter (default is a space).'>" +
					"<ns prefix=String         name=http://www.formatters.example/formatters/string />" +
					"<input name='width'     desc='The total width of the output string.' required='true'/>" +
					"<input name='character' desc='The optional character used for padding. If not specified this defaults to a space.' default=' ' />" +
					"<output desc='The centered string.'/>" +
 				"</rsb:info>";
			return info;
		}

		/// <summary>
		/// Pads value to width by splitting the shortfall into equal halves on each side, with one
		/// extra fill character on the left when the shortfall is odd. A value already at or over
		/// width is returned unchanged and is never truncated. For value "abc", width 8 and fill
		/// "*", padCount is 5, each half is 2 stars, and the odd remainder adds one more on the
		/// left, giving "***abc**".
		/// </summary>
		public override string Format(string value, string[] parameters) {
			if (parameters.Length < 1) {
				throw new ConnectorException2(FormatHelpers.GetFormatterName(this), "You must set one parameter.");
			}
			char fillChar = ' ';
			if (parameters.Length > 1) {
				// Only the first character of the second parameter is used, so a parameter of "-="
				// pads with "-".
				fillChar = parameters[1][0];
			}
			// Width is parsed by ToInt with 0 as its second argument; a width of 0 or less can
			// never exceed the length, so the value comes back as it is.
			long width = FormatHelpers.ToInt(parameters[0], 0);
			if (value.Length<width) {
				string s = "";
				long padCount = width - value.Length;
				// The loop bound uses integer division, so the odd leftover of padCount is added
				// separately when the pieces are joined below.
				for( int i = 0; i < padCount / 2; i ++ ) {
					s += fillChar;
				}
				value = s + (padCount % 2 == 0 ? "" : fillChar + "") + value + s;
			}
			string result = value;
			return result;
		}
	}
	//REGION END string.center

	//REGION BEGIN date.difference
	internal class DateCompareFormatter: FormatterBase, IFormatter {

		public string GetDescription() {
			string info = "<rsb:info title='[rss:attr | " + FormatHelpers.GetFormatterName(this) + "([value][, inputformat])]' desc='Returns a signed number indicating the relative values of dates represented by the attribute value and parameter value.'>" +
					"<ns prefix='Date'           name=http://www.formatters.example/formatters/date />" +
					"<input name='value' desc='The optional string representation of the date that will be compared with the attribute value. Default is now.'/>" +
					"<input name='inputformat' desc='The optional input format specifier. Default is autodetected.'>" +
					"<output desc='A signed number that will be less than 0 if date represented by attribute value is after the date represented by parameter value, 0 if they are they same, greater than 0 if  if date represented by attribute value is before the date represented by parameter value.'/>" +
 				"</rsb:info>";
			return info;
		}

		/// <summary>
		/// Compares the date from the first parameter, or the current time when that parameter is
		/// absent or empty, against the attribute date and returns the result as a string. Every
		/// failure, parse errors included, surfaces as ConnectorException2 carrying the formatter
		/// name and the original message.
		/// </summary>
		public override string Format(string value, string[] parameters) {
			try {
				DateValue compareDate = DateValue.Now();
				string inputFormat = null;
				if (parameters != null) {
					// The input format is read before the compare date is parsed, so parameters[1]
					// applies both to parameters[0] here and to the attribute value below.
					if (parameters.Length > 1) {
						inputFormat = parameters[1];
					}
					// An empty first parameter is skipped and the current time kept, so "" and a
					// missing parameter behave alike.
					if (parameters.Length > 0 && !FormatHelpers.IsNullOrEmpty(parameters[0])) {
						compareDate = DateValue.Parse(parameters[0], inputFormat);
					}
				}

				// The parameter date is compared with the attribute value; the sign of the result
				// comes from DateValue.CompareTo.
				DateValue date = FormatHelpers.ParseDate(value, DateValue.Now(), inputFormat);
				string result = FormatHelpers.IntToString(compareDate.CompareTo(date));
				return result;
			} catch (System.Exception ex) {
				throw new ConnectorException2(FormatHelpers.GetFormatterName(this), FormatHelpers.GetMessage(ex));
			}
		}
	}
	//REGION END date.difference

	//REGION BEGIN string.contains
	internal class ContainsFormatter : FormatterBase, IFormatter {

		public string GetDescription() {
			string info = "<rsb:info title='[rss:attr | " + FormatHelpers.GetFormatterName(this) + "(value[, ifcontains][, ifnotcontains])]' desc='Returns true(or ifcontains) if the attribute value contains the parameter value, false(or ifnotcontains) otherwise.'>" +
					"<ns prefix=String         name=http://www.formatters.example/formatters/string />" +
					"<input name='value' desc='The string to find from the attribute value.' required='true' />" +
					"<input name='ifcontains'    desc='The optional value returned if the attribute value contains the parameter value.' default='true'  />" +
					"<input name='ifnotcontains' desc='The optional value returned if the attribute value does not contains the parameter value.' default='false' />" +
					"<output desc='The string true/false or ifcontains/ifnotcontains as described.'/>" +
 				"</rsb:info>";
			return info;
		}

		/// <summary>
		/// Parameter 0 is the search string, and parameters 1 and 2 override the returned strings.
		/// String.IndexOf(string) compares with the current culture, and an empty search string
		/// matches at position 0, so contains("") yields ifTrue for any non-null value.
		/// </summary>
		public override string Format(string value, string[] parameters) {
			string ifTrue = "true";
			string ifFalse = "false";
			if (parameters.Length < 1) {
				throw new ConnectorException2(FormatHelpers.GetFormatterName(this), "You must set at least one parameter.");
			}
			if (parameters.Length > 1) {
				ifTrue=parameters[1];
			}
			if (parameters.Length > 2) {
				ifFalse=parameters[2];
			}
			
			string result = value.IndexOf(parameters[0]) >= 0 ? ifTrue : ifFalse;
			return result;
		}
	}
	//REGION END string.contains

	internal class PlaceholderFormatter {
	}

	//REGION BEGIN misc.count
	internal class CountFormatter: FormatterBase, IFormatter {

		public string GetDescription() {
			string info = "<rsb:info title='[rss:attr | count(substring)]' desc='Returns the number of occurrences of a substring specified by the first parameter, in the attribute value.'>" +
					"<ns prefix=String         name=http://www.formatters.example/formatters/string />" +
					"<input name='substring' desc='The substring to search for in the attribute value.' required='true' />" +
					"<output desc='The number of occurrences of the substring.'/>" +
 				"</rsb:info>";
			return info;
		}

		/// <summary>
		/// Counts non-overlapping occurrences by resuming each search just past the previous match.
		/// For value "aaaa" and substring "aa", matches at 0 and 2 move index to 2 and then 4, the
		/// third search returns -1, and the result is 2, not 3.
		/// </summary>
		public override string Format(string value, string[] parameters) {
			if (parameters.Length < 1) {
				throw new ConnectorException2(FormatHelpers.GetFormatterName(this), "You must set at least one parameter.");
			}
			string substring = parameters[0];
			int count = 0;
			int index = 0;
			// The emptiness check ends the loop at once for an empty substring; without it IndexOf
			// would keep finding "" at the same index, index would never advance and the loop
			// would not end.
			while (! FormatHelpers.IsNullOrEmpty(substring) && !((index = value.IndexOf(substring, index)) == -1)) {
				index+=substring.Length;
				count++;
			}

			string result = FormatHelpers.IntToString(count);
			return result;
		}
	}
	//REGION END misc.count

	//REGION BEGIN currency
	internal class CurrencyFormatter: FormatterBase, IFormatter {

		public string GetDescription() {
			string info = "<rsb:info title='[rss:attr | currency([integer_count])]' desc='Returns the numeric value formatted as currency.'>" +
					"<ns prefix=String         name=http://www.formatters.example/formatters/string />" +
					"<input name='count' desc='The optional number specifying of how many places to the right of the decimal are displayed.' default='2'/>" +
					"<output desc='The original value, formatted as currency.'/>" +
 				"</rsb:info>";
			return info;
		}

		/// <summary>
		/// Formats with the "C" specifier against a new en-US culture built with user overrides
		/// off, so machine currency settings do not change the symbol or separators. For "1234.5"
		/// the default 2 digits give "$1,234.50", and parameter "1" gives "$1,234.5".
		/// </summary>
		public override string Format(string value, string[] parameters) {
			int digits = 2;
			if (parameters != null && parameters.Length > 0) {
				digits = FormatHelpers.ToInt(parameters[0], 2);
			}
			double number = FormatHelpers.ToDouble(value, 0);
			// A new CultureInfo is created on every call, so its NumberFormat is writable and
			// changing CurrencyDecimalDigits affects only this call.
			System.Globalization.NumberFormatInfo numberFormat = new System.Globalization.CultureInfo("en-US", false).NumberFormat;
			// A negative digit count is not applied and the culture's own currency digits stay in
			// force; NumberFormatInfo rejects counts above 99 with an ArgumentOutOfRangeException.
			if (digits >= 0) {
				numberFormat.CurrencyDecimalDigits = digits;
			}
			string result = number.ToString("C", numberFormat);
			return result;
		}
	}
	//REGION END currency

	//REGION BEGIN datetime.now
	internal class NowFormatter: DefaultingFormatterBase, IFormatter {

		public string GetDescription() {
			// The title lower-cases the name that GetFormatterName(this) reports, so the same
			// method describes both this class and its alias under whatever name each instance
			// gives.
			string info = "<rsb:info title='[rss:attr | " + FormatHelpers.GetFormatterName(this).ToLower() + "([outputformat])]' desc='Returns the current system date and time in the format specified by the parameter if one was provided.'>" +
					"<ns prefix='Date'           name=http://www.formatters.example/formatters/date />" +
					"<input name='outputformat' desc='The optional format specifier. Valid specifiers include d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern), g (general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T long time pattern), file (windows file time), \'MM/dd/yy\', etc.' default=' ' />" +
					"<output desc='The current system date fromatted as specified.'/>" +
 				"</rsb:info>";
			return info;
		}

		/// <summary>
		/// The attribute value is ignored: the result depends only on the current time and on
		/// parameters[0], which is passed as the output format, or null when it is absent.
		/// </summary>
		public override string Format(string value, string[] parameters) {
			string result = DateValue.Now().ToString(parameters != null && parameters.Length>0?parameters[0]:null);
			return result;
		}
	}
	//REGION END datetime.now

	//REGION BEGIN date.now
	internal class NowFormatterAlias: NowFormatter {
	}
	//REGION END date.now

	//REGION BEGIN datetime.eval
	internal class DateAddFormatter: FormatterBase, IFormatter {

		public string GetDescription() {
			string info = "<rsb:info title='[rss:attr | " + FormatHelpers.GetFormatterName(this) + "([interval][, integer_value][, outputformat][, inputformat])]' desc='Returns a string value of the datetime that results from adding the specified number interval (a signed integer) to the specified date part of the date.'>" +
					"<ns prefix='Date'           name=http://www.formatters.example/formatters/date />" +
					"<input name='interval' desc='The optional interval you want to add.  Specify Year, Month, Day, Hour, Minute, second, millisecond.' default='Minute' values='Year,Month,Day,Hour,Minute,Second,Millisecond'/>" +
					"<input name='value' desc='The optional number of intervals you want to add. Can either be positive for dates in the future or negative for dates in the past.' default='1'/>" +
					"<input name='outputformat' desc='The optional output format specifier. Valid specifiers include d(short date pattern), D(long date pattern), f(long date/short time pattern), F(long date/time pattern), g(general short date/time pattern), G(general short date/long time pattern), r or R(RFC1123 pattern), s(sortable date/time pattern), t(short time pattern), T(long time pattern), file(windows file time), \'MM/dd/yy\', etc.' />" +
					"<input name='inputformat' desc='The optional input format specifier. Default is autodetected.'>" +
					"<output desc='String representation of the modified date and time.'/>" +
 				"</rsb:info>";
			return info;
		}

		/// <summary>
		/// Parses the attribute date, shifts it by amount units of the named interval and formats
		/// it. With no parameters it moves one minute forward; parameters ("Day", "-3") move three
		/// days back. Interval names are matched case-insensitively after ToLower.
		/// </summary>
		public override string Format(string value, string[] parameters) {
			try {
				string interval="Minute";
				int amount=1;
				string outputFormat=null;
				string inputFormat=null;
				if (parameters != null) {
					if (parameters.Length > 0) {
						interval = FormatHelpers.ValueOrDefault(parameters[0], "Minute");
					}
					if ( parameters.Length > 1) {
						amount = FormatHelpers.ToInt(parameters[1], 1);
					}
					if ( parameters.Length > 2) {
						outputFormat = parameters[2];
					}
					if ( parameters.Length > 3) {
						inputFormat = parameters[3];
					}
					// With no output format the input format is reused, so a date read in a given
					// pattern is written back in that same pattern.
					if (FormatHelpers.IsNullOrEmpty(outputFormat)) {
						outputFormat = inputFormat;
					}
				}
				DateValue date = FormatHelpers.ParseDate(value, DateValue.Now(), inputFormat);
				interval=interval.ToLower();
				if (interval.Equals("year")) {
					date.AddYears(amount);
				} else if (interval.Equals("month")) {
					date.AddMonths(amount);
				} else if (interval.Equals("day")) {
					date.AddDays(amount);
				} else if (interval.Equals("hour")) {
					date.AddHours(amount);
				} else if (interval.Equals("minute")) {
					date.AddMinutes(amount);
				} else if (interval.Equals("second")) {
					date.AddSeconds(amount);
				} else if (interval.Equals("millisecond")) {
					date.AddMilliseconds(amount);
				} else {
					// An interval outside the seven names fails here, and because this is inside
					// the try, the catch below wraps it a second time in another
					// ConnectorException2 built from its message.
					throw new ConnectorException2(FormatHelpers.GetFormatterName(this), "Wrong interval specified.");
				}

				string result = date.ToString(outputFormat);
				return result;
			} catch (System.Exception ex) {
				throw new ConnectorException2(FormatHelpers.GetFormatterName(this), FormatHelpers.GetMessage(ex));
			}
		}
	}
	//REGION END datetime.eval

	//REGION BEGIN date.diff
	internal class DateDiffFormatter : FormatterBase, IFormatter {

		public string GetDescription() {
			string info = "<rsb:info title='[rss:attr | " + FormatHelpers.GetFormatterName(this)+ "([interval][, value][, inputformat])]' desc='Returns the difference (in units specified by the first parameter) between now and the date specified by the second parameter.'>" +
					"<ns prefix='Date'           name=http://www.formatters.example/formatters/date />" +
					"<input name='interval' desc='The optional interval you want the result in. Specify day, hour, minute, second, or millisecond.' default='Minute' values='Day,Hour,Minute,Second,Millisecond'/>" +
					"<input name='value' desc='The optional string representation of the date to compare with attribute value. Default is now.'/>" +
					"<input name='inputformat' desc='The optional input format specifier. Default is autodetected.'>" +
					"<output desc='The difference between the two dates.'/>" +
 				"</rsb:info>";
			return info;
		}

		/// <summary>
		/// Returns the attribute date's Difference from a compare date, in the unit chosen by the
		/// first parameter. The compare date is the current time unless the second parameter
		/// supplies one.
		/// </summary>
		public override string Format(string value, string[] parameters) {
			try {
				string interval="Minute";
				DateValue compareDate = DateValue.Now();
				string inputFormat=null;
				if (parameters != null) {
					if (parameters.Length > 0) {
						interval = FormatHelpers.ValueOrDefault(parameters[0], "Minute");
					}
					// The input format in parameters[2] is read before parameters[1] is parsed, so
					// it applies to the compare date as well as to the attribute value.
					if ( parameters.Length>2) {
						inputFormat=parameters[2];
					}
					// Unlike the compare formatter, a present but empty second parameter is still
					// passed to Parse instead of being replaced by the current time.
					if ( parameters.Length > 1) {
						compareDate = DateValue.Parse(parameters[1], inputFormat);
					}
				}
				interval=interval.ToLower();
				// Unit codes run from 0 for day through 4 for millisecond; an unrecognised
				// interval leaves -1, which is passed on to Difference without any error raised in
				// this method.
				int unit=- 1;
				if (interval.Equals("day")) {
					unit = 0;
				} else if (interval.Equals("hour")) {
					unit = 1;
				} else if (interval.Equals("minute")) {
					unit = 2;
				} else if (interval.Equals("second")) {
					unit = 3;
				} else if (interval.Equals("millisecond")) {
					unit = 4;
				}
				DateValue date = FormatHelpers.ParseDate(value, DateValue.Now(), inputFormat);
				// Difference is called on the attribute date with the compare date as its
				// argument, and its long result is formatted with LongToString.
				string result = FormatHelpers.LongToString(date.Difference(compareDate, unit));
				return result;
			} catch (System.Exception ex) {
				throw new ConnectorException2(FormatHelpers.GetFormatterName(this), FormatHelpers.GetMessage(ex));
			}
		}
	}
	//REGION END date.diff

	//REGION BEGIN date.day
	internal class DayOfMonthFormatter : FormatterBase, IFormatter {

		public string GetDescription() {
			string info = "<rsb:info title='[rss:attr | " + FormatHelpers.GetFormatterName(this)+ "([inputformat])]' desc='Returns the day component, expressed as a value between 1 and 31, of the date represented by the attribute value.'>" +
					"<ns prefix='Date'           name=http://www.formatters.example/formatters/date />" +
					"<input name='inputformat' desc='The optional input format specifier. Default is autodetected.'>" +
					"<output desc='The number representation of the day of the month.'/>" +
 				"</rsb:info>";
			return info;
		}

		/// <summary>
		/// Here parameters[0] is the input format, not a date; the attribute is parsed with it and
		/// its day number returned as a string.
		/// </summary>
		public override string Format(string value, string[] parameters) {
			try {
				string inputFormat=null;
				if (parameters != null) {
					if (parameters.Length > 0) {
						inputFormat=parameters[0];
					}
				}
				DateValue date = FormatHelpers.ParseDate(value, DateValue.Now(), inputFormat);
				string result = FormatHelpers.IntToString(date.GetDay());
				return result;
			} catch (System.Exception ex) {
				throw new ConnectorException2(FormatHelpers.GetFormatterName(this), FormatHelpers.GetMessage(ex));
			}
		}
	}
	//REGION END date.day

	//REGION BEGIN date.dayofweek
	internal class DayOfWeekFormatter : FormatterBase, IFormatter {

		public string GetDescription() {
			string info = "<rsb:info title='[rss:attr | " + FormatHelpers.GetFormatterName(this) + "([inputformat])]' desc='Returns the day of week for the date represented by attribute value.'>" +
					"<ns prefix='Date'           name=http://www.formatters.example/formatters/date />" +
					"<input name='inputformat' desc='The optional input format specifier. Default is autodetected.'>" +
					"<output desc='The day of the week.' />" +
 				"</rsb:info>";
			return info;
		}

		/// <summary>
		/// Maps the parsed date's GetDayOfWeek value to a fixed English day name that does not vary
		/// with culture.
		/// </summary>
		public override string Format(string value, string[] parameters) {
			try {
				string inputFormat = null;
				if (parameters != null) {
					if (parameters.Length > 0) {
						inputFormat = parameters[0];
					}
				}
				DateValue date = FormatHelpers.ParseDate(value, DateValue.Now(), inputFormat);

				// Subtracting one maps 1 to Monday through 7 to Sunday. A value of 0, or anything
				// below it, gives a negative index that is moved to 6, so 0 and 7 both give
				// Sunday. A value above 7 reaches the default case.
				int dayIndex =date.GetDayOfWeek() - 1;
				if (dayIndex < 0) {
					dayIndex = 6;
				}

				string result;

				switch (dayIndex) {
					case 0:
						result="Monday";
						break;
					case 1:
						result="Tuesday";
						break;
					case 2:
						result="Wednesday";
						break;
					case 3:
						result="Thursday";
						break;
					case 4:
						result="Friday";
						break;
					case 5:
						result="Saturday";
						break;
					case 6:
						result="Sunday";
						break;
					default:
						// The exception thrown here is caught by the enclosing catch and rethrown,
						// wrapped in a new ConnectorException2.
						throw new ConnectorException2(FormatHelpers.GetFormatterName(this), "Unknown day of week.");
				}
				return result;
			} catch (System.Exception ex) {
				throw new ConnectorException2(FormatHelpers.GetFormatterName(this), FormatHelpers.GetMessage(ex));
			}
		}
	}
	//REGION END date.dayofweek

	//REGION BEGIN date.dayofyear
	internal class DayOfYearFormatter : FormatterBase, IFormatter {

		public string GetDescription() {
			string info = "<rsb:info title='[rss:attr | " + FormatHelpers.GetFormatterName(this) + "([inputformat])]' desc='Returns the day of year for the date represented by the attribute value expressed as a value between 1 and 366.'>" +
					"<ns prefix='Date'           name=http://www.formatters.example/formatters/date />" +
					"<input name='inputformat' desc='The optional input format specifier. Default is autodetected.'>" +
					"<output desc='The number representation of the day of the year.' />" +
 				"</rsb:info>";
			return info;
		}

		/// <summary>
		/// As with the other date readers, parameters[0] is only the input format; the day number
		/// comes from GetDayOfYear.
		/// </summary>
		public override string Format(string value, string[] parameters) {
			try {
				string inputFormat = null;
				if (parameters != null) {
					if (parameters.Length > 0) {
						inputFormat = parameters[0];
					}
				}
				DateValue date = FormatHelpers.ParseDate(value, DateValue.Now(), inputFormat);
				string result = FormatHelpers.IntToString(date.GetDayOfYear());
				return result;
			} catch (System.Exception ex) {
				throw new ConnectorException2(FormatHelpers.GetFormatterName(this), FormatHelpers.GetMessage(ex));
			}
		}
	}
	//REGION END date.dayofyear

	//REGION BEGIN decimal
	internal class DecimalFormatter: FormatterBase, IFormatter {

		public string GetDescription() {
			string info = "<rsb:info title='[rss:attr | decimal([integer_count])]' desc='Returns the numeric value formatted as a decimal number.'>" +
					"<ns prefix=String         name=http://www.formatters.example/formatters/string />" +
					"<input name='count' desc='The optional number that indicates how many places to the right of the decimal are displayed.' default='2'/>" +
					"<output desc='The original value formated as decimal.'/>" +
 				"</rsb:info>";
			return info;
		}

		/// <summary>
		/// Formats with the "N" specifier in en-US, which adds group separators: "1234.5" becomes
		/// "1,234.50" by default and "1,234.5000" with parameter "4".
		/// </summary>
		public override string Format(string value, string[] parameters) {
			int digits = 2;
			if (parameters != null && parameters.Length > 0) {
				digits = FormatHelpers.ToInt(parameters[0], 2);
			}
			double number = FormatHelpers.ToDouble(value, 0);
			System.Globalization.NumberFormatInfo numberFormat = new System.Globalization.CultureInfo("en-US", false).NumberFormat;
			// Negative counts keep the en-US default number of decimals, and the per-call culture
			// object keeps the change local to this call.
			if (digits >= 0) {
				numberFormat.NumberDecimalDigits = digits;
			}
			string result = number.ToString("N", numberFormat);
			return result;
		}
	}
	//REGION END decimal

	//REGION BEGIN def
	internal class DefaultValueFormatter: DefaultingFormatterBase, IFormatter {

		public string GetDescription() {
			string info = "<rsb:info title='[rss:attr | def([notexists][, exists])]' desc='Checks for the existence of an attribute and returns the specified parameter value if it does not.'>" +
					"<ns prefix=String         name=http://www.formatters.example/formatters/string />" +
					"<input name='notexists'    desc='The optional value to return if the attribute value does not exist.' default=''/>" +
					"<input name='exists' desc='The optional value to return if the original attribute exists. If not specified, the original value of the attribute is returned.'/>" +
					"<output desc='Returns the first parameter if the attribute does not exist, the second parameter if it does.'/>" +
 				"</rsb:info>";
			return info;
		}

		/// <summary>
		/// Only a null attribute counts as missing. Null yields parameters[0], or "" when there is
		/// none; any other value, the empty string included, yields parameters[1] or the value
		/// itself. So def("none") on "" returns "", while def("none", "set") on "x" returns "set".
		/// </summary>
		public override string Format(string value, string[] parameters) {
			string existsValue = parameters.Length < 2 ? value : parameters[1];
			string result;
			if (value == null) {
				result = parameters.Length < 1 ? "" : parameters[0];
			} else {
				result = existsValue;
			}
			return result;
		}
	}
	//REGION END def

	//REGION BEGIN path.dirname
	internal class DirectoryNameFormatter: FormatterBase, IFormatter {

		public string GetDescription() {
			string info = "<rsb:info title='[rss:attr | " + FormatHelpers.GetFormatterName(this) + "()]' desc='Returns the directory name from the path represented by the attribute value.'>" +
					"<ns prefix='Path'           name=http://www.formatters.example/formatters/path />" +
					"<output desc='The directory name.'/>" +
 				"</rsb:info>";
			return info;
		}

		/// <summary>
		/// Null or empty paths give "" at once; otherwise the FormatHelpers result is used, and any
		/// exception from it switches to a manual split on the last slash or backslash.
		/// </summary>
		public override string Format(string value, string[] parameters) {
			string result;
			if (FormatHelpers.IsNullOrEmpty(value)) {
				result="";
			} else {
				try{
					result=FormatHelpers.GetDirectoryName(value);
				} catch (System.Exception) {
					int separatorIndex = Math.Max(value.LastIndexOf("\\"),value.LastIndexOf("/"));
						// With no separator found the whole value is kept, so "file" comes back as
						// "file". Since the start is 0, the Substring call means the same whether
						// its third argument is read as a length or as an end index.
						string directory = value;
					if (separatorIndex >= 0) {
						directory=StringHelper.Substring(value, 0, separatorIndex);
					}
					// A bare relative marker left after the split, such as the ".." from ..\x, is
					// reported as no directory.
					if (directory.Equals("..") || directory.Equals(".")) {
						result = "";
					} else {
						result = directory;
					}
				}
			}
			return result;
		}
	}
	//REGION END path.dirname

	//REGION BEGIN path.dir
	internal class DirectoryNameFormatterAlias: DirectoryNameFormatter {
	}
	//REGION END path.dir

	//REGION BEGIN direxists
	internal class DirectoryExistsFormatter: FormatterBase, IFormatter {

		public string GetDescription() {
			string info = "<rsb:info title='[rss:attr | direxists([ifexist][, ifnotexist])]' desc='Returns true (or ifexist) if the directory exists, false (or ifnotexist) otherwise.'>" +
					"<ns prefix='Path'           name=http://www.formatters.example/formatters/path />" +
					"<input name='ifexist' desc='The optional value returned if the directory exists.' default= 'true' />" +
					"<input name='ifnotexist' desc='The optional value returned if the directory does not exists.' default= 'false' />" +
					"<output desc='The string true/false or ifexist/ifnotexist as described.'/>" +
 				"</rsb:info>";
			return info;
		}

		/// <summary>
		/// Here the first two parameters are the returned strings, not a search value as in
		/// contains. An empty value goes to ifFalse before any file-system check, and both
		/// IsDirectory and Exists must hold for ifTrue.
		/// </summary>
		public override string Format(string value, string[] parameters) {
			string ifTrue = parameters != null && parameters.Length>0 ? parameters[0] : "true";
			string ifFalse = parameters != null && parameters.Length>1 ? parameters[1] : "false";
			string result;
			if (!FormatHelpers.IsNullOrEmpty(value) && FormatHelpers.IsDirectory(value) && FormatHelpers.Exists(value) ) {
				result = ifTrue;
			} else {
				result = ifFalse;
			}
			return result;
		}
	}
	//REGION END direxists

	//REGION BEGIN math.divide
	internal class DivideFormatter: FormatterBase, IFormatter {

		public string GetDescription() {
			string info = "<rsb:info title='[rss:attr | " + FormatHelpers.GetFormatterName(this)+ "([value])]' desc='Returns the result of dividing the numeric attribute value with the specified value of the parameter.'>" +
					"<ns prefix=Math             name=http://www.formatters.example/formatters/math />" +
					"<input name='value' desc='The optional numeric value to devide the numeric attribute value by. Default is 2.' default='2'/>" +
					"<output desc='The results of dividing the numeric attribute value with the specified parameter value.'/>" +
 				"</rsb:info>";
			return info;
		}

		/// <summary>
		/// Divides in double precision with a default divisor of 2, so "7" gives 3.5 before
		/// DoubleToString formats it. A zero divisor raises no exception: floating-point division
		/// gives infinity, or NaN for 0 divided by 0.
		/// </summary>
		public override string Format(string value, string[] parameters) {
			double dividend = FormatHelpers.ToDouble(value, 0);
			double divisor = 2;
			if (parameters != null && parameters.Length>0) {
				divisor=FormatHelpers.ToDouble(parameters[0], 2);
			}
			string result = FormatHelpers.DoubleToString(dividend / divisor);
			return result;
		}
	}
	//REGION END math.divide

	//REGION BEGIN math.div
	internal class DivideFormatterAlias: DivideFormatter {
	}
	//REGION END math.div

	//REGION BEGIN string.empty
	internal class EmptyFormatter: FormatterBase, IFormatter {

		public string GetDescription() {
			string info = "<rsb:info title='[rss:attr | empty(value)]' desc='Returns the specified value if the attribute value is empty, otherwise the original attribute value.'>" +
					"<ns prefix=String         name=http://www.formatters.example/formatters/string />" +
					"<input name='value'      desc='The value that will be used if the attribute is empty.' required='true' />" +
					"<output desc='The result of the empty comparison.'/>" +
 				"</rsb:info>";
			return info;
		}

		/// <summary>
		/// Only a zero-length value is replaced; a value made of spaces has a length above 0 and is
		/// returned unchanged.
		/// </summary>
		public override string Format(string value, string[] parameters) {
			if (parameters.Length < 1) {
				throw new ConnectorException2(FormatHelpers.GetFormatterName(this), "You must set one parameter.");
			}
			string result;
			if (value.Length < 1) {
				result = parameters[0];
			} else {
				result = value;
			}
			return result;
		}
	}
	//REGION END string.empty

	//REGION BEGIN string.endswith
	internal class EndsWithFormatter: FormatterBase, IFormatter {

		public string GetDescription() {
			string info = "<rsb:info title='[rss:attr | endswith(substring[, iftrue][, iffalse])]' desc='Determines whether the attribute values starts with the specified parameter.'>" +
					"<ns prefix=String         name=http://www.formatters.example/formatters/string />" +
					"<input name='substring' desc='The string expected at the end.' required='true' />" +
					"<input name='iftrue' desc='The optional value returned if the attribute value ends with the parameter value.' default= 'true' />" +
					"<input name='iffalse' desc='The optional value returned if the attribute value does not ends with the parameter value.' default= 'false' />" +
					"<output desc='The string true/false or iftrue/iffalse as described.'/>" +
 				"</rsb:info>";
			return info;
		}

		/// <summary>
		/// String.EndsWith(string) compares with the current culture, and every string ends with
		/// "", so an empty first parameter yields ifTrue.
		/// </summary>
		public override string Format(string value, string[] parameters) {
			if (parameters.Length < 1) {
				throw new ConnectorException2(FormatHelpers.GetFormatterName(this), "You must set at least one parameter.");
			}
			string ifTrue = parameters != null && parameters.Length>1?parameters[1]:"true";
			string ifFalse = parameters != null && parameters.Length>2?parameters[2]:"false";
			string result;
			if (value.EndsWith(parameters[0])) {
				result = ifTrue;
			} else {
				result = ifFalse;
			}
			return result;
		}
	}
	//REGION END string.endswith

	//REGION BEGIN string.equals
	internal class EqualsFormatter: FormatterBase, IFormatter {

		internal static byte[] CachedBytes;

		public string GetDescription() {
			string info = "<rsb:info title='[rss:attr | " + FormatHelpers.GetFormatterName(this) + "(value[, ifequals][, ifnotequals])]' desc='Compares the attribute value with the first parameter value and returns true (or ifequals) if it they are equal and false (or ifnotequals) if they are not.'>" +
					"<ns prefix=String         name=http://www.formatters.example/formatters/string />" +
					"<input name='value' desc='The string to compare with the attribute value.' required='true' />" +
					"<input name='ifequals' desc='The optional value returned if attribute value equals the value represented by the first parameter.' default= 'true' />" +
					"<input name='ifnotequals' desc='The optional value returned if attribute value does not equal the value represented by the first parameter.' default= 'false' />" +
					"<output desc='The string true/false or equals/notequals as described.'/>" +
 				"</rsb:info>";
			return info;
		}

		/// <summary>
		/// String.Equals(string) is an ordinal, case-sensitive comparison, so "Yes" compared with
		/// "yes" gives ifFalse.
		/// </summary>
		public override string Format(string value, string[] parameters) {
			string ifTrue = "true";
			string ifFalse = "false";
			if (parameters.Length < 1) {
				throw new ConnectorException2(FormatHelpers.GetFormatterName(this), "You must set at least one parameter.");
			}
			if (parameters.Length > 1) {
				ifTrue=parameters[1];
			}
			if (parameters.Length > 2) {
				ifFalse=parameters[2];
			}
			
			string result = (value.Equals(parameters[0])) ? ifTrue : ifFalse;
			return result;
		}
	}
	//REGION END string.equals

	//REGION BEGIN html.escapecharacter
	internal class EscapeCharacterFormatter: FormatterBase, IFormatter {

		public string GetDescription() {
			string info = "<rsb:info title='[rss:attr | escapecharacter(toescape, escapewith)]' desc='Escapes toescape with escapewith.'>" +
					"<ns prefix=HTML             name=http://www.formatters.example/formatters/html />" +
					"<input name='toescape' desc='The character to escape.' required='true' />" +
					"<input name='escapewith' desc='The character to escape the character.' required='true' />" +
					"<output desc='The escaped string.'/>" +
 				"</rsb:info>";
			return info;
		}

		/// <summary>
		/// Puts escapeWith before each lone occurrence of the toEscape character and copies
		/// everything else unchanged; for toEscape ' and escapeWith \, "it's" becomes "it\'s".
		/// </summary>
		public override string Format(string value, string[] parameters) {
			if (parameters.Length < 2) {
				throw new ConnectorException2(FormatHelpers.GetFormatterName(this), "You passed an incorrect number of arguments to " + FormatHelpers.GetFormatterName(this));
			}
			// Empty parameters are rejected because the next lines read the first character of
			// each; a longer parameter contributes only that first character.
			if (parameters[0].Length <= 0 || parameters[1].Length <= 0) {
				throw new ConnectorException2(FormatHelpers.GetFormatterName(this), "You passed incorrect arguments to " + FormatHelpers.GetFormatterName(this));
			}

			string escaped="";
			char toEscape=parameters[0][0];
			char escapeWith = parameters[1][0];

			for( int i = 0; i < value.Length; i ++ ) {
				// A doubled toEscape character is treated as already escaped: both are skipped
				// past and only one is copied, or both when escapeWith is toEscape, so "a''b" with
				// toEscape ' becomes "a'b", or stays "a''b" when escapeWith is ' too.
				if (value[i] == toEscape) {
					// A toEscape character in the last position has nothing after it to pair with,
					// so it is escaped, as the else branch below shows.
					if (i + 1 < value.Length) {
						if (value[i + 1] != toEscape) {
							escaped += escapeWith;
							escaped += value[i];
						} else {
							escaped+=value[i];
							if (escapeWith == toEscape) {
								escaped+=value[i + 1];
							}
							i++;
						}
					} else {
						escaped+=escapeWith;
						escaped+=value[i];
					}
				} else {
					escaped+=value[i];
				}
			}

			string result = escaped;
			return result;
		}
	}
	//REGION END html.escapecharacter

	//REGION BEGIN misc.extendtabs
	internal class ExtendTabsFormatter: FormatterBase, IFormatter {

		public string GetDescription() {
			string info = "<rsb:info title='[rss:attr | extendtabs([integer_width])]' desc='Replaces all tab characters found in the attribute value with spaces. If the tabsize specified by the parameter is not given, a default tab size of 8 characters is used.'>" +
					"<ns prefix=String         name=http://www.formatters.example/formatters/string />" +
					"<input name='width' desc='The optional tab width, defaults to 8 if not specified.' default='8' />" +
					"<output desc='The original string value with tabs replaced by space characters.'/>" +
 				"</rsb:info>";
			return info;
		}

		/// <summary>
		/// Each tab becomes a fixed run of tabWidth spaces, not padding to the next tab stop. So
		/// "ab", a tab and "c" with width 4 gets four spaces after "ab", not two.
		/// </summary>
		public override string Format(string value, string[] parameters) {
			int tabWidth = 8;
			if (parameters != null && parameters.Length>0) {
				tabWidth = FormatHelpers.ToInt(parameters[0], 8);
			}
			// A width of 0 or less leaves spaces empty, so every tab is removed outright.
			string spaces="";
			for( int h = 0; h < tabWidth; h ++ ) {
				spaces+=" ";
			}
			string result= value.Replace("\t", spaces);
			return result;
		}
	}
	//REGION END misc.extendtabs

	//REGION BEGIN math.expr
	internal class ExpressionFormatter: IFormatter {

		public string GetDescription() {
			string info = "<rsb:info title='[rss:attr | expr(expression)]' desc='Evaluates the mathematical expression.'>" +
					"<ns prefix=String         name=http://www.formatters.example/formatters/string />" +
					"<input name='expression' desc='The expression'/>" +
					"<output desc='The value of the expression.'/>" +
 				"</rsb:info>";
			return info;
		}
		/// <summary>
		/// Unlike the other formatters, this class implements Evaluate over a values array instead
		/// of overriding Format. A null or empty expression is returned as it is; otherwise
		/// ExpressionParser parses it and evaluates it with a null argument.
		/// </summary>
		public string Evaluate(string[] values, string[] parameters) {
			if (parameters.Length < 1) {
				throw new ConnectorException2(FormatHelpers.GetFormatterName(this), "You must set one parameter.");
			}
			string expression = parameters[0];
			if (FormatHelpers.IsNullOrEmpty(expression)) {
				return expression;
			}
			string result;
			try {
				result=ExpressionParser.Parse(expression).Evaluate(null);
			} catch (ExpressionSyntaxException ex) {
				string message = "Invalid expression syntax.";
				// The position is read as 1-based: the expression is printed on its own line and
				// the caret follows position minus one spaces, so position 3 puts it under the
				// third character. Position 0 or below gives the bare message.
				if (ex.GetPosition() > 0) {
					message+=FormatHelpers.NewLine + expression + FormatHelpers.NewLine;
					for( int i = 0; i < ex.GetPosition() - 1; i ++ ) {
						message+=" ";
					}
					message+="^";
				}
				throw new ConnectorException(message);
			}
			return result;
		}
	}
	//REGION END math.expr

	//REGION BEGIN file.creationtime
	internal class FileCreatedFormatter: FormatterBase, IFormatter {

		public string GetDescription() {
			string info = "<rsb:info title='[rss:attr | " + FormatHelpers.GetFormatterName(this) + "()]' desc='Returns the creation time of the file represented by the attribute value.'>" +
					"<ns prefix='Path'           name=http://www.formatters.example/formatters/path />" +
					"<output desc='The creation time of a file.'/>" +
 				"</rsb:info>";
			return info;
		}

		/// <summary>
		/// Null or empty paths give "". Otherwise FileInfo supplies CreationTime in local time,
		/// which is wrapped in a DateValue and written with the "s" format. FileInfo does not check
		/// existence here, so a missing file reports a fixed default time instead of throwing.
		/// </summary>
		public override string Format(string value, string[] parameters) {
			string result;
			if (FormatHelpers.IsNullOrEmpty(value)) {
				result="";
			} else {
				System.IO.FileInfo fileInfo=new System.IO.FileInfo(value);
				DateValue created = new DateValue(fileInfo.CreationTime);
				result=created.ToString("s");
			}
			return result;
		}
	}
	//REGION END file.creationtime

	//REGION BEGIN file.ctime
	internal class FileCreatedFormatterAlias: FileCreatedFormatter {
	}
	//REGION END file.ctime

	//REGION BEGIN fileexists
	internal class FileExistsFormatter: FormatterBase, IFormatter {

		public string GetDescription() {
			string info = "<rsb:info title='[rss:attr | fileexists([ifexist][, ifnotexist])]' desc='Returns true (or ifexist) if the file exists, false (or ifnotexist) otherwise.'>" +
					"<ns prefix='Path'           name=http://www.formatters.example/formatters/path />" +
					"<input name='ifexist' desc='The optional value returned if the file exists.' default= 'true' />" +
					"<input name='ifnotexist' desc='The optional value returned if the file does not exist.' default= 'false' />" +
					"<output desc='The string true/false or ifexist/ifnotexist as described.'/>" +
 				"</rsb:info>";
			return info;
		}

		/// <summary>
		/// Uses the same parameter layout as direxists, but only Exists is checked, with no
		/// IsDirectory test.
		/// </summary>
		public override string Format(string value, string[] parameters) {
			string ifTrue = parameters != null && parameters.Length>0 ? parameters[0] : "true";
			string ifFalse = parameters != null && parameters.Length>1 ? parameters[1] : "false";
			string result;
			if (!FormatHelpers.IsNullOrEmpty(value) && FormatHelpers.Exists(value) ) {
				result = ifTrue;
			} else {
				result = ifFalse;
			}
			return result;
		}
	}
	//REGION END fileexists

	//REGION BEGIN path.extension
	internal class FileExtensionFormatter: FormatterBase, IFormatter {

		public string GetDescription() {
			string info = "<rsb:info title='[rss:attr | " + FormatHelpers.GetFormatterName(this)+ "()]' desc='Returns the file extension from the path represented by the attribute value.'>" +
					"<ns prefix='Path'           name=http://www.formatters.example/formatters/path />" +
					"<output desc=\"\"The extension of the file; i.e., \'.htm\'.\"\"/>" +
 				"</rsb:info>";
			return info;
		}

		/// <summary>
		/// Path.GetExtension returns the part from the last period, period included, so
		/// "archive.tar.gz" gives ".gz" and a name with no period gives "".
		/// </summary>
		public override string Format(string value, string[] parameters) {
			string result;
			if (FormatHelpers.IsNullOrEmpty(value)) {
				result="";
			} else {
				result=System.IO.Path.GetExtension(value);
			}
			return result;
		}
	}
	//REGION END path.extension

	//REGION BEGIN path.ext
	internal class FileExtensionFormatterAlias: FileExtensionFormatter {
	}
	//REGION END path.ext

	//REGION BEGIN file.lastmodified
	internal class FileModifiedFormatter: FormatterBase, IFormatter {

		public string GetDescription() {
			string info = "<rsb:info title='[rss:attr | " + FormatHelpers.GetFormatterName(this) + "()]' desc='Returns the last modification time of the file represented by the attribute value.'>" +
					"<ns prefix='Path'           name=http://www.formatters.example/formatters/path />" +
					"<output desc='The last modification time of a file.'/>" +
 				"</rsb:info>";
			return info;
		}

		/// <summary>
		/// Mirrors the creation-time formatter but reads LastWriteTime, also in local time, and
		/// writes it with the same "s" format.
		/// </summary>
		public override string Format(string value, string[] parameters) {
			string result;
			if (FormatHelpers.IsNullOrEmpty(value)) {
				result="";
			} else {
				System.IO.FileInfo fileInfo=new System.IO.FileInfo(value);
				DateValue modified = new DateValue(fileInfo.LastWriteTime);
				result=modified.ToString("s");
			}
			return result;
		}
	}
	//REGION END file.lastmodified

	//REGION BEGIN file.mtime
	internal class FileModifiedFormatterAlias: FileModifiedFormatter {
	}
	//REGION END file.mtime

	//REGION BEGIN path.name
	internal class FileNameFormatter: FormatterBase, IFormatter {

		public string GetDescription() {
			string info = "<rsb:info title='[rss:attr | " + FormatHelpers.GetFormatterName(this) + "()]' desc='Returns the file name from the path represented by the attribute value.'>" +
					"<ns prefix='Path'           name=http://www.formatters.example/formatters/path />" +
					"<output desc='The name of the file including the file extension.'/>" +
 				"</rsb:info>";
			return info;
		}

		/// <summary>
		/// Paths that IsDirectory reports as directories give "" rather than their last segment.
		/// Otherwise Path.GetFileName returns the text after the last directory separator, so
		/// "logs/app.txt" gives "app.txt" and a path ending in a separator gives "".
		/// </summary>
		public override string Format(string value, string[] parameters) {
			string result;
			if (FormatHelpers.IsNullOrEmpty(value) ||FormatHelpers.IsDirectory(value)) {
				result="";
			} else {
				result=System.IO.Path.GetFileName(value);
			}
			return result;
		}
	}
	//REGION END path.name

	//REGION BEGIN path.filename
	internal class FileNameFormatterAlias: FileNameFormatter {
	}
	//REGION END path.filename
}
