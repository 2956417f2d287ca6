using System;
using System.Globalization;
using System.IO;

namespace AttributeFormatters {
	internal class CeilingFormatter : FormatterBase, IFormatter {
		public string GetDescription() {
			String syntax = "<rsb:info title='[rss:attr | " + ParseHelper.GetFormatterName(this) + "()]' desc='Returns the smallest integer greater than or equal to a numeric attribute value.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><output desc='The smallest integer greater than or equal to the specified attribute value.'/></rsb:info>";
			return syntax;
		}

		///<summary>Returns the smallest integer greater than or equal to a numeric attribute value.</summary>
		///  
		///<param name="javaliştırma">A 
		///            numeric value.</param>
		///<returns>Returns the smallest integer greater than or equal to a 
		///          numeric attribute value.</returns>
		public override string Format(string javaliştırma, string[] parameters) {
			// An attribute that does not parse is treated as 0, so the result is "0".
			String r = ParseHelper.FormatDouble(Math.Ceiling(ParseHelper.ParseDouble(javaliştırma, 0)));
			return r;
		}
	}

	internal class CenterFormatter : FormatterBase, IFormatter {
		public string GetDescription() {
			String syntax = "<rsb:info title='[rss:attr | center(integer_width[, character])]' desc='Returns the attribute value centered in a string of width specified by the first parameter. Padding is done using the fillchar specified by the second parameter.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='width'     desc='The total width of the output string.' required='true'/><input name='character' desc='The optional character used for padding. If not specified this defaults to a space.' default=' ' /><output desc='The centered string.'/></rsb:info>";
			return syntax;
		}
		/// <summary>
		///   <para>The centered string.</para>
		/// </summary>
		/// <param name="javaliştırma">
		///   <para>The string value to center.</para>
		/// </param>
		/// <param name="parameters">  
		///   <para>The first parameter is an integer representation of the total width of the output string. The second parameter is an optional fillchar used for padding. If not specified this defaults to a space.</para>
		/// </param>
		/// <returns>
		///   <para>Returns the attribute value centered in a string of width specified by the first parameter. Padding is done using the fillchar specified by the second parameter.</para>
		/// </returns>
		public override string Format(string javaliştırma, string[] parameters) {
			if (parameters.Length < 1) {
				throw new OperationException(ParseHelper.GetFormatterName(this), "You must set one parameter.");
			}

			char fillChar = ' ';

			if (parameters.Length > 1) {
				// Only the first character of the second parameter is used as the fill character.
				fillChar = parameters[1][0];
			}

			// A width that does not parse becomes 0, so the value comes back unpadded.
			long width = ParseHelper.ParseInt(parameters[0], 0);

			// A value already as wide as width, or wider, is returned unchanged and is never
			// truncated.
			if (javaliştırma.Length < width) {
				String sb = "";
				long i = width - javaliştırma.Length;
				int ii;

				for (ii = 0; ii < i / 2; ii++) {
					sb = sb + (fillChar);
				}

				// When the padding count is odd, the extra fill character goes on the left. For
				// "abc" at width 6 with '*', i is 3 and i/2 is 1, so the result is "**abc*". At
				// width 7, i is 4 and each side gets 2.
				javaliştırma = sb + ((i - i / 2 == i / 2) ? "" : (fillChar).ToString()) + javaliştırma + sb;
			}

			String r = javaliştırma;
			return r;
		}
	}

	internal class DateCompareFormatter : FormatterBase, IFormatter {
		public string GetDescription() {
			String syntax = "<rsb:info title='[rss:attr | " + ParseHelper.GetFormatterName(this) + "([value][, inputformat])]' desc='Returns a signed number indicating the relative values of dates represented by the attribute value and parameter value.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='value' desc='The optional string representation of the date that will be compared with the attribute value. Default is now.'/><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='A signed number that will be less than 0 if date represented by attribute value is after the date represented by parameter value, 0 if they are they same, greater than 0 if  if date represented by attribute value is before the date represented by parameter value.'/></rsb:info>";
			return syntax;
		}

		///<summary>Returns a signed number indicating the relative values of dates 
		///          represented by the in arguments.</summary>
		///  
		///<param name="a">The attribute value</param>
		///<param name="b">The optional string representation of the date that
		///            will be compared with a, and the optional input format.</param>
		///<returns>Returns a signed number indicating the relative values 
		///          of dates represented by a and b. A zero value means a and b represent the same date.</returns>
		public override string Format(string a, string[] b) {
			try {
				DateValue targetDate = DateValue.Now();
				string inputFormat = null;
				// The input format is picked up before b[0] is parsed, so one format is used for
				// both the comparison date and the attribute.
				if (b != null) {
					if (b.Length > 1) {
						inputFormat = b[1];
					}
					// A missing or empty first parameter keeps the comparison date at now.
					if (b.Length > 0 && !ParseHelper.IsNullOrEmpty(b[0])) {
						targetDate = DateValue.ParseWithFormat(b[0], inputFormat);
					}
				}

				DateValue m_sourceDate = ParseHelper.ParseDate(a, DateValue.Now(), inputFormat);

				// The result is the sign-bearing CompareTo value of the attribute date against the
				// comparison date.
				String r = ParseHelper.FormatInt((m_sourceDate).CompareTo(targetDate));

				return r;

			} catch (System.Exception x) {
				throw new OperationException(ParseHelper.GetFormatterName(this), ParseHelper.GetMessage(x));
			}
		}
	}

	internal class ContainsFormatter : FormatterBase, IFormatter {
		public string GetDescription() {
			String syntax = "<rsb:info title='[rss:attr | " + ParseHelper.GetFormatterName(this) + "(value[, ifcontains][, ifnotcontains])]' desc='Returns true (or ifcontains) if the attribute value contains the parameter value, false (or ifnotcontains) otherwise.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='value' desc='The string to find from the attribute value.' required='true' /><input name='ifcontains'    desc='The optional value returned if the attribute value contain the parameter value.' default='true'  /><input name='ifnotcontains' desc='The optional value returned if the attribute value does not contains the parameter value.' default='false' /><output desc='The string true/false or ifcontains/ifnotcontains as described.'/></rsb:info>";
			return syntax;
		}

		///<summary>Returns true if a contains its first parameter.</summary>
		///  
		///<param name="a">A string must pass to the formatter.</param>
		///<param name="sr">The parameters.</param>
		///<returns>Returns true if a contains its first parameter, false 
		///          otherwise.</returns>
		public override string Format(string a, string[] sr) {
			String isf = "true";
			String deĞil = "false";

			if (sr.Length < 1) {
				throw new OperationException(ParseHelper.GetFormatterName(this), "You must set at least one parameter.");
			} else {
				if (sr.Length > 1) {
					isf = sr[1];
				}

				if (sr.Length > 2) {
					deĞil = sr[2];
				}
			}

			// IndexOf(string) is culture-sensitive, and an empty search string always counts as
			// contained.
			String t = a.IndexOf(sr[0]) >= 0 ? isf : deĞil;

			return t;
		}
	}

	internal class NullFormatter {
	}

	internal class CountFormatter : FormatterBase, IFormatter {
		public string GetDescription() {
			String syntax = "<rsb:info title='[rss:attr | count(substring)]' desc='Returns the number of occurrences in the attribute value of a substring specified by the first parameter.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='substring' desc='The substring to search for in the attribute value.' required='true' /><output desc='The number of occurrences of the substring.'/></rsb:info>";
			return syntax;
		}
		///<summary>Returns the number of occurrences of its first parameter in 
		///          the attribute value.</summary>
		///  
		///<param name="a">The string to search.</param>
		///<param name="b">The first parameter is the string to search for.</param>
		///<returns>Returns the number of occurrences of its first parameter in 
		///          the attribute value.</returns>
		public override string Format(string a, string[] b) {
			if (b.Length < 1) {
				throw new OperationException(ParseHelper.GetFormatterName(this), "You must set at least one parameter.");
			}
			String ms = b[0];
			int ct = 0;
			int ind = 0;

			// Matches are counted without overlap because the search restarts after the end of
			// each match. "aaaa" with "aa" gives 2, not 3. An empty search string gives 0.
			while (!ParseHelper.IsNullOrEmpty(ms) && (ind = a.IndexOf(ms, ind)) != -1) {
				// Skipping the whole match length is what keeps the count non-overlapping.
				ind += ms.Length;
				ct++;
			}

			String r = ParseHelper.FormatInt(ct);
			return r;
		}
	}

	internal class CurrencyFormatter : FormatterBase, IFormatter {
		public string GetDescription() {
			String syntax = "<rsb:info title='[rss:attr | currency([integer_count])]' desc='Returns the numeric value formatted as currency.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='count' desc='The optional number specifying how many places to the right of the decimal are displayed. The default is 2.' default='2'/><output desc='The original value, formatted as currency.'/></rsb:info>";
			return syntax;
		}

		///<summary>Returns the original value, formatted as currency.</summary>
		///  
		///<returns>Returns its native string input formatted according to the 
		///          specified currency format. By default two decimal places are displayed.</returns>
		public override string Format(string a, string[] parameters) {
			int count = 2;
			if (parameters != null && parameters.Length > 0) {
				// A count that does not parse falls back to 2.
				count = ParseHelper.ParseInt(parameters[0], 2);
			}
			double value = ParseHelper.ParseDouble(a, 0.0);

			// Passing false for useUserOverride keeps the en-US symbols and separators fixed
			// regardless of the machine's regional settings. 1234.5 with count 2 gives
			// "$1,234.50".
			NumberFormatInfo myNumberFormatInfo = new CultureInfo("en-US", false).NumberFormat;
			// A negative count leaves the culture's default number of decimal places in place.
			if (count >= 0) {
				myNumberFormatInfo.CurrencyDecimalDigits = count;
			}

			String r = value.ToString("C", myNumberFormatInfo);

			return r;
		}
	}

	/// <summary>
	///   <para>Returns the current system date and time in the format specified by its first parameter.</para>
	/// </summary>
	internal class NowFormatter : ContextFormatterBase, IFormatter {
		public string GetDescription() {
			String syntax = "<rsb:info title='[rss:attr | " + ParseHelper.GetFormatterName(this).ToLower() + "([outputformat])]' desc='Returns the current system date and time in the format specified by the parameter if one was provided.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='outputformat' desc='The optional format specifier. Valid specifiers include d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern), g (general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T long time pattern), file (Windows file time), MM/dd/yy, etc.' default=' ' /><output desc='The current system date formatted as specified.'/></rsb:info>";
			return syntax;
		}

		///<summary>Returns a string value of the current system datetime formatted 
		///          using a specified format.</summary>
		///  
		///<param name="b">The optional output format.</param>
		///<returns>Returns the current system date in the specified format. The
		///          parameter specifies the format.</returns>
		public override string Format(string a, string[] b) {
			// With no parameter, a null format is passed on, so DateValue.Format decides the
			// default layout.
			String r = DateValue.Now().Format(b != null && b.Length > 0 ? b[0] : null);
			return r;
		}
	}

	/// <summary>
	///   <para>Returns the current system date and time.</para>
	/// </summary>
	internal class NowDateFormatter : NowFormatter {
	}

	internal class DateAddFormatter : FormatterBase, IFormatter {
		public string GetDescription() {
			String syntax = "<rsb:info title='[rss:attr | " + ParseHelper.GetFormatterName(this) + "([interval][, integer_value][, outputformat][, inputformat])]' desc='Returns a string value of the datetime that results from adding the specified number interval (a signed integer) to the specified date part of the date.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='interval' desc='The optional interval you want to add.  Specify year, month, day, hour, minute, second, or millisecond.' default='Minute' values='Year,Month,Day,Hour,Minute,Second,Millisecond'/><input name='value' desc='The optional number of intervals you want to add. Can either be positive for dates in the future or negative for dates in the past.' default='1'/><input name='outputformat' desc='The optional output format specifier. Valid specifiers include d(short date pattern), D(long date pattern), f(long date/short time pattern), F(long date/time pattern), g(general short date/time pattern), G(general short date/long time pattern), r or R(RFC1123 pattern), s(sortable date/time pattern), t(short time pattern), T(long time pattern), file(Windows file time), MM/dd/yy, etc.' /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='String representation of the modified date and time.'/></rsb:info>";
			return syntax;
		}

		///<summary>Returns a string value of the datetime that results from adding 
		///          the specified number interval (a signed integer) to their 
		///          specified date part of their specified date.</summary>
		///  
		///<param name="a">The optional date value.</param>
		///<param name="parameters">The optional interval, number of intervals, 
		///            output format and input format.</param>
		///<returns>Returns a string value of the datetime that results from adding 
		///          the specified number interval (a signed integer) to their 
		///          specified date part of their specified date.</returns>
		public override string Format(string a, string[] parameters) {
			try {
				String datePart = "Minute";
				// One interval is added when no count is given. A count that does not parse also
				// falls back to 1.
				int dayValue = 1;
				String outputStringFormat = null;
				String inputFormat = null;
				if (parameters != null) {
					if (parameters.Length > 0) {
						datePart = ParseHelper.DefaultIfEmpty(parameters[0], "Minute");
					}
					if (parameters.Length > 1) {
						dayValue = ParseHelper.ParseInt(parameters[1], 1);
					}
					if (parameters.Length > 2) {
						outputStringFormat = parameters[2];
					}
					if (parameters.Length > 3) {
						inputFormat = parameters[3];
					}

					// When no output format is given, the input format is reused, so the result
					// keeps the layout it was read in. This fallback only runs when parameters
					// were passed.
					if (ParseHelper.IsNullOrEmpty(outputStringFormat)) {
						outputStringFormat = inputFormat;
					}
				}
				DateValue date = ParseHelper.ParseDate(a, DateValue.Now(), inputFormat);

				// Lowering the case makes the interval match case-insensitive, so "Month" and
				// "MONTH" both add months.
				datePart = datePart.ToLower();
				if (datePart.Equals("year")) {
					date.AddYears(dayValue);
				} else if (datePart.Equals("month")) {
					date.AddMonths(dayValue);
				} else if (datePart.Equals("day")) {
					date.AddDays(dayValue);
				} else if (datePart.Equals("hour")) {
					date.AddHours(dayValue);
				} else if (datePart.Equals("minute")) {
					date.AddMinutes(dayValue);
				} else if (datePart.Equals("second")) {
					date.AddSeconds(dayValue);
				} else if (datePart.Equals("millisecond")) {
					date.AddMilliseconds(dayValue);
				} else {
					// This exception is raised inside the try block, so it is wrapped a second
					// time by the catch below.
					throw new OperationException(ParseHelper.GetFormatterName(this), "Wrong interval specified.");
				}

				String r = date.Format(outputStringFormat);

				return r;
			} catch (System.Exception e) {
				throw new OperationException(ParseHelper.GetFormatterName(this), ParseHelper.GetMessage(e));
			}
		}
	}

	internal class DateDiffFormatter : FormatterBase, IFormatter {
		public string GetDescription() {
			String syntax = "<rsb:info title='[rss:attr | " + ParseHelper.GetFormatterName(this) + "([interval][, value][, inputformat])]' desc='Returns the difference (in units specified by the first parameter) between now and the date specified by the second parameter.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='interval' desc='The optional interval you want the result in. Specify day, hour, minute, second, or millisecond.' default='Minute' values='Day,Hour,Minute,Second,Millisecond'/><input name='value' desc='The optional string representation of the date to compare with attribute value. Default is now.'/><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The difference between the two dates.'/></rsb:info>";
			return syntax;
		}

		public override string Format(string a, string[] parameters) {
			try {
				String interval = "Minute";
				String inputFormat = null;
				DateValue compareTo = DateValue.Now();
				if (parameters != null) {
					if (parameters.Length > 0) {
						interval = ParseHelper.DefaultIfEmpty(parameters[0], "Minute");
					}
					// The input format is read before the comparison date is parsed, so parameter
					// three governs how parameter two is parsed.
					if (parameters.Length > 2) {
						inputFormat = parameters[2];
					}
					if (parameters.Length > 1) {
						compareTo = DateValue.ParseWithFormat(parameters[1], inputFormat);
					}
				}

				// Interval names are matched case-insensitively, so "Day" and "DAY" both select 0.
				interval = interval.ToLower();
				// An interval name outside the five listed stays at -1 and is passed on to
				// DifferenceIn as is. No exception is raised here, unlike in the date-add
				// formatter.
				int intervalType = -1;
				if (interval.Equals("day")) {
					intervalType = 0;
				} else if (interval.Equals("hour")) {
					intervalType = 1;
				} else if (interval.Equals("minute")) {
					intervalType = 2;
				} else if (interval.Equals("second")) {
					intervalType = 3;
				} else if (interval.Equals("millisecond")) {
					intervalType = 4;
				}

				// The attribute is parsed with the same input format as the comparison date, and
				// an unparsable attribute falls back to now.
				DateValue sourceDate = ParseHelper.ParseDate(a, DateValue.Now(), inputFormat);

				String r = ParseHelper.FormatLong(sourceDate.DifferenceIn(compareTo, intervalType));

				return r;

			} catch (System.Exception e) {
				throw new OperationException(ParseHelper.GetFormatterName(this), ParseHelper.GetMessage(e));
			}
		}
	}

	internal class DayOfMonthFormatter : FormatterBase, IFormatter {
		public string GetDescription() {
			String syntax = "<rsb:info title='[rss:attr | " + ParseHelper.GetFormatterName(this) + "([inputformat])]' desc='Returns the day component, expressed as a value between 1 and 31, of the date represented by the attribute value.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The number representation of the day of the month.'/></rsb:info>";
			return syntax;
		}

		///<summary>Returns the day component, expressed as a value between 1 and 
		///          31, of the date represented by a.</summary>
		///  
		///<param name="a">The native string input.</param>
		///<param name="b">The optional input format specifier.</param>
		///<returns>Returns the day component, expressed as a value between 1 
		///          and 31, of the specified date.</returns>
		public override string Format(string a, string[] b) {
			try {
				String inputFormat = null;
				if (b != null && b.Length > 0) {
					inputFormat = b[0];
				}

				DateValue m_sourceDate = ParseHelper.ParseDate(a, DateValue.Now(), inputFormat);

				String r = ParseHelper.FormatInt(m_sourceDate.GetDay());
				return r;
			} catch (System.Exception e) {
				throw new OperationException(ParseHelper.GetFormatterName(this), ParseHelper.GetMessage(e));
			}
		}
	}

	internal class DayOfWeekFormatter : FormatterBase, IFormatter {
		public string GetDescription() {
			String syntax = "<rsb:info title='[rss:attr | " + ParseHelper.GetFormatterName(this) + "([inputformat])]' desc='Returns the day of week for the date represented by the attribute value.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The day of the week.' /></rsb:info>";
			return syntax;
		}

		///<summary>Returns the name of the day of the week for the date 
		///          represented by its parameter.</summary>
		///  
		///<param name="a">The native string input.</param>
		///<param name="b">The optional input format specifier.</param>
		///<returns>Returns the name of the day of the week, Monday to Sunday, 
		///          for the specified date.</returns>
		public override string Format(string a, string[] b) {
			try {
				String inputFormat = null;
				if (b != null && b.Length > 0) {
					inputFormat = b[0];
				}

				DateValue m_sourceDate = ParseHelper.ParseDate(a, DateValue.Now(), inputFormat);
				// This shift makes a GetDayOfWeek value of 1 map to Monday. A value of 0 goes
				// negative and is moved to 6, which is Sunday. A value of 7 also lands on Sunday.
				int r = m_sourceDate.GetDayOfWeek() - 1;
				if (r < 0) {
					r = 6;
				}
				switch (r) {
				case 0:
					return "Monday";
				case 1:
					return "Tuesday";
				case 2:
					return "Wednesday";
				case 3:
					return "Thursday";
				case 4:
					return "Friday";
				case 5:
					return "Saturday";
				case 6:
					return "Sunday";
				default:
					// Any value above 7 reaches this branch. The resulting exception is caught
					// below and wrapped again with the formatter name.
					throw new OperationException(ParseHelper.GetFormatterName(this), "Unknown day of week.");
				}
			} catch (System.Exception e) {
				throw new OperationException(ParseHelper.GetFormatterName(this), ParseHelper.GetMessage(e));
			}
		}
	}

	internal class DayOfYearFormatter : FormatterBase, IFormatter {
		public string GetDescription() {
			String syntax = "<rsb:info title='[rss:attr | " + ParseHelper.GetFormatterName(this) + "([inputformat])]' desc='Returns the day of year expressed as a value between 1 and 366 for the date represented by the attribute value.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The number representation of the day of the year.' /></rsb:info>";
			return syntax;
		}

		///<summary>Returns the day of the year of the date represented by its parameter.</summary>
		///  
		///<param name="a">The native string input.</param>
		///<param name="b">The optional input format specifier.</param>
		///<returns>Returns the day of the year, between 1 and 366.</returns>
		public override string Format(string a, string[] b) {
			try {
				String inputFormat = null;
				if (b != null && b.Length > 0) {
					inputFormat = b[0];
				}

				// An unparsable date falls back to now, so the result is today's day of the year.
				DateValue m_sourceDate = ParseHelper.ParseDate(a, DateValue.Now(), inputFormat);

				String r = ParseHelper.FormatInt(m_sourceDate.GetDayOfYear());
				return r;
			} catch (System.Exception e) {
				throw new OperationException(ParseHelper.GetFormatterName(this), ParseHelper.GetMessage(e));
			}
		}
	}

	internal class DecimalFormatter : FormatterBase, IFormatter {
		public string GetDescription() {
			String syntax = "<rsb:info title='[rss:attr | decimal([integer_count])]' desc='Returns the numeric value formatted as a decimal number.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='count' desc='The optional number that indicates how many places to the right of the decimal are displayed. Default is 2.' default='2'/><output desc='The original value formated as decimal.'/></rsb:info>";
			return syntax;
		}

		public override string Format(string a, string[] parameters) {
			int count = 2;
			if (parameters != null && parameters.Length > 0) {
				count = ParseHelper.ParseInt(parameters[0], 2);
			}

			double value = ParseHelper.ParseDouble(a, 0);
			// Passing false for useUserOverride fixes the group separator and decimal point to
			// en-US. 1234.5 with count 2 gives "1,234.50", and with count 0 gives "1,235".
			NumberFormatInfo myNumberFormatInfo = new CultureInfo("en-US", false).NumberFormat;
			// A negative count leaves the culture's default number of decimal places in place.
			if (count >= 0) {
				myNumberFormatInfo.NumberDecimalDigits = count;
			}

			String r = value.ToString("N", myNumberFormatInfo);

			return r;
		}
	}

	internal class DefaultFormatter : ContextFormatterBase, IFormatter {
		public string GetDescription() {
			String syntax = "<rsb:info title='[rss:attr | def([notexists][, exists])]' desc='Checks for the existence of an attribute and returns the specified parameter value if it does not.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='notexists'    desc='The optional value to return if the attribute value does not exist.' default=''/><input name='exists' desc='The optional value to return if the original attribute exists. If not specified, the original value of the attribute is returned.'/><output desc='Returns the first parameter if the attribute does not exist, the second parameter if it does.'/></rsb:info>";
			return syntax;
		}
		/// <summary>
		///   <para>Returns the first parameter if the attribute value does not exist, otherwise the second parameter, or the attribute value if no second parameter is given.</para>
		/// </summary>
		/// <param name="javaliştırma">
		///   <para>The attribute value, or null if the attribute does not exist.</para>
		/// </param>
		/// <param name="parameters">  
		///   <para>The optional first parameter is the value to return if the attribute does not exist. The optional second parameter is the value to return if the attribute exists. If not specified, the original value of the attribute is returned.</para>
		/// </param>
		/// <returns>
		///   <para>Returns the first parameter if the attribute does not exist, the second parameter if it does.</para>
		/// </returns>
		public override string Format(string javaliştırma, string[] parameters) {
			// Only null means the attribute is missing. An empty string counts as existing and is
			// returned as is, or replaced by the second parameter.
			String exists = (parameters.Length < 2) ? javaliştırma : parameters[1];

			String result;

			if (javaliştırma == null) {
				// With no parameters at all, a missing attribute yields an empty string.
				result = (parameters.Length < 1) ? "" : parameters[0];
			} else {
				result = exists;
			}

			return result;
		}
	}

	internal class DirectoryNameFormatter : FormatterBase, IFormatter {
		public string GetDescription() {
			String syntax = "<rsb:info title='[rss:attr | " + ParseHelper.GetFormatterName(this) + "()]' desc='Returns the directory name from the path represented by the attribute value.'><ns prefix='Path'           name='http://www.melmetro.com/formatters/path' /><output desc='The directory name.'/></rsb:info>";
			return syntax;
		}

		public override string Format(string javaliştırma, string[] parameters) {
			string r;
			if (ParseHelper.IsNullOrEmpty((javaliştırma))) {
				r = ("");
			} else {
				int index;
				// When GetDirectoryName throws, the path is split by hand at the last forward or
				// back slash.
				try {
					r = (ParseHelper.GetDirectoryName(javaliştırma));
				} catch (System.Exception) {
					// Both separators are checked, so mixed paths split at whichever slash comes
					// last. "dir/sub\file.txt" gives "dir/sub".
					index = Math.Max(javaliştırma.LastIndexOf("\\"), javaliştırma.LastIndexOf("/"));
					string possibleDir = javaliştırma;

					// With no separator, the whole value is taken as the directory candidate.
					if (index >= 0) {
						possibleDir = NameMatcher.Substring(javaliştırma, 0, index);
					}

					// A bare "." or ".." yields an empty string instead of a relative marker.
					if (possibleDir.Equals("..") || possibleDir.Equals(".")) {
						return "";
					} else {
						r = (possibleDir);
					}
				}
			}

			return r;
		}
	}

	internal class DirectoryNameCopyFormatter : DirectoryNameFormatter {
	}

	internal class DirectoryExistsFormatter : FormatterBase, IFormatter {
		public string GetDescription() {
			String syntax = "<rsb:info title='[rss:attr | direxists([ifexist][, ifnotexist])]' desc='Returns true (or ifexist) if the directory exists, false (or ifnotexist) otherwise.'><ns prefix='Path'           name='http://www.melmetro.com/formatters/path' /><input name='ifexist' desc='The optional value returned if the directory exists.' default= 'true' /><input name='ifnotexist' desc='The optional value returned if the directory does not exist.' default= 'false' /><output desc='The string true/false or ifexist/ifnotexist as described.'/></rsb:info>";
			return syntax;
		}
		public override string Format(string javaliştırma, string[] parameters) {
			String ifexist = (parameters != null && parameters.Length > 0) ? parameters[0] : "true";
			String ifnotexist = (parameters != null && parameters.Length > 1) ? parameters[1] : "false";

			string r;
			// Both checks must pass, so an existing path that is not a directory returns
			// ifnotexist.
			if (ParseHelper.IsNullOrEmpty(javaliştırma) || !ParseHelper.IsDirectory(javaliştırma) || !ParseHelper.Exists(javaliştırma)) {
				r = (ifnotexist);
			} else {
				r = (ifexist);
			}

			return r;
		}
	}

	internal class DivideFormatter : FormatterBase, IFormatter {
		public string GetDescription() {
			String syntax = "<rsb:info title='[rss:attr | " + ParseHelper.GetFormatterName(this) + "([value])]' desc='Returns the result of dividing the numeric attribute value by the specified value of the parameter.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><input name='value' desc='The optional numeric value to divide the numeric attribute value by. Default is 2.' default='2'/><output desc='The results of dividing the numeric attribute value with the specified parameter value.'/></rsb:info>";
			return syntax;
		}
		///<summary>Divides its native string input by its first parameter and 
		///          returns the result.</summary>
		///  
		///<param name="javaliştırma">The native input string must be a numeric string.</param>
		///<param name="parameters">The optional first parameter must be a numeric 
		///            string. Default is 2.</param>
		///<returns>Returns the result of dividing the numeric attribute value 
		///          with the specified parameter value.</returns>
		public override string Format(string javaliştırma, string[] parameters) {
			double a = ParseHelper.ParseDouble(javaliştırma, 0.0);
			double divider = 2.0;
			if (parameters != null && parameters.Length > 0) {
				// A divisor that does not parse falls back to 2. An unparsable attribute counts as
				// 0, so the result is 0.
				divider = ParseHelper.ParseDouble(parameters[0], 2);
			}

			// Dividing by zero does not throw, because this is double division and gives an
			// infinity or NaN.
			string r = ParseHelper.FormatDouble((a / divider));

			return r;
		}
	}

	/// <summary>
	///   <para>Divides its native string input by its first parameter and returns the result.</para>
	/// </summary>
	internal class DivideCopyFormatter : DivideFormatter {
	}

	internal class EmptyFormatter : FormatterBase, IFormatter {
		public string GetDescription() {
			String syntax = "<rsb:info title='[rss:attr | empty(value)]' desc='Returns the specified value if the attribute value is empty, otherwise the original attribute value.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='value'      desc='The value that will be used if the attribute is empty.' required='true' /><output desc='The result of the empty comparison.'/></rsb:info>";
			return syntax;
		}

		/// <summary>
		///   <para>Returns the specified parameter if the input is empty, otherwise the input is returned.</para>
		/// </summary>
		/// <param name="c">
		///   <para>The attribute value.</para>
		/// </param>
		/// <param name="parameters">  
		///   <para>The first parameter represents the value that will be used to replace the input if it is empty.</para>
		/// </param>
		/// <returns>
		///   <para>Returns the specified value if the attribute value is empty, otherwise the original attribute value.</para>
		/// </returns>
		public override string Format(string c, string[] parameters) {
			if (parameters.Length < 1) {
				throw new OperationException(ParseHelper.GetFormatterName(this), "You must set one parameter.");
			}

			string result;

			// Only a zero-length value is replaced. Whitespace counts as content.
			if (c.Length <= 0) {
				result = (parameters[0]);
			} else {
				result = (c);
			}

			return result;
		}
	}

	internal class EndsWithFormatter : FormatterBase, IFormatter {
		public string GetDescription() {
			String syntax = "<rsb:info title='[rss:attr | endswith(substring[, iftrue][, iffalse])]' desc='Determines whether the attribute value ends with the specified parameter. Returns true (or iftrue) if the attribute ends with the value and false (or iffalse) if not.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='substring' desc='The string expected at the end.' required='true' /><input name='iftrue' desc='The optional value returned if the attribute value ends with the parameter value.' default= 'true' /><input name='iffalse' desc='The optional value returned if the attribute value does not end with the parameter value.' default= 'false' /><output desc='The string true/false or iftrue/iffalse as described.'/></rsb:info>";
			return syntax;
		}
		/// <summary>
		///   <para>Returns true if a contains its first parameter at the end, false otherwise. Either true, false, or any other user specified values can be returned.</para>
		/// </summary>
		/// <param name="a">
		///   <para>The attribute value.</para>
		/// </param>
		/// <param name="parameters">  
		///   <para>The first parameter represents the string expected at the end of a. The second parameter is an optional return value expected when the string ends with the value of the first parameter. The third parameter is an optional return value expected when a does not end with the first parameter.</para>
		/// </param>
		/// <returns>
		///   <para>Returns true if a ends with its first parameter, false otherwise. If the second parameter is given it is returned instead of true; if the third parameter is given it is returned instead of false.</para>
		/// </returns>
		public override string Format(string a, string[] parameters) {
			// The null checks in the next two lines never matter, because Length is read here
			// first.
			if (parameters.Length < 1) {
				throw new OperationException(ParseHelper.GetFormatterName(this), "You must set at least one parameter.");
			}
			String iftrue = (parameters != null && parameters.Length > 1) ? parameters[1] : "true";
			String iffalse = (parameters != null && parameters.Length > 2) ? parameters[2] : "false";

			// EndsWith(string) is culture-sensitive, and an empty suffix always matches.
			String result = a.EndsWith(parameters[0]) ? iftrue : iffalse;
			return result;
		}
	}

	internal class EqualsFormatter : FormatterBase, IFormatter {
		public string GetDescription() {
			String syntax = "<rsb:info title='[rss:attr | " + ParseHelper.GetFormatterName(this) + "(value[, ifequals][, ifnotequals])]' desc='Compares the attribute value with the first parameter value and returns true (or ifequals) if they are equal and false (or ifnotequals) if they are not.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='value' desc='The string to compare with the attribute value.' required='true' /><input name='ifequals' desc='The optional value returned if the attribute value equals the value represented by the first parameter.' default= 'true' /><input name='ifnotequals' desc='The optional value returned if the attribute value does not equal the value represented by the first parameter.' default= 'false' /><output desc='The string true/false or equals/notequals as described.'/></rsb:info>";
			return syntax;
		}

		///<summary>Returns true if a is equal to its first parameter, false 
		///          otherwise.</summary>
		///  
		///<param name="a">A string must pass to the formatter.</param>
		///<param name="parameters">The parameters.</param>
		///<returns>Returns true if a is equal to its first parameter, false 
		///          otherwise.</returns>
		public override string Format(string a, string[] parameters) {
			String ifequals = "true";
			String ifnotequals = "false";
			if (parameters.Length < 1) {
				throw new OperationException(ParseHelper.GetFormatterName(this), "You must set at least one parameter.");
			} else {
				if (parameters.Length > 1) {
					ifequals = parameters[1];
				}

				if (parameters.Length > 2) {
					ifnotequals = parameters[2];
				}
			}

			// String.Equals is an ordinal, case-sensitive comparison.
			string result = a.Equals(parameters[0]) ? ifequals : ifnotequals;

			return result;
		}
	}

	internal class EscapeCharacterFormatter : FormatterBase, IFormatter {
		public string GetDescription() {
			String syntax = "<rsb:info title='[rss:attr | escapecharacter(toescape, escapewith)]' desc='Escapes toescape with escapewith.'><ns prefix=HTML             name=http://www.melmetro.com/formatters/html /><input name='toescape' desc='The character to escape.' required='true' /><input name='escapewith' desc='The character to escape the character.' required='true' /><output desc='The escaped string.'/></rsb:info>";
			return syntax;
		}
		/// <summary>Escapes the specified character in the attribute. If the specified character occurs twice in a row
		/// it is written once and not escaped, or twice when it is also the escape character.</summary>
		///<param name="a">The string to escape characters in.</param>
		///<param name="b">String 1: Character to escape, String 2: Character used to escape.</param>
		public override string Format(string a, string[] b) {
			if (b.Length < 2) {
				throw new OperationException(ParseHelper.GetFormatterName(this), "You passed an incorrect number of arguments to " + ParseHelper.GetFormatterName(this));
			}

			// Both arguments must be non-empty, because only their first characters are read
			// below.
			if (b[0].Length <= 0 || b[1].Length <= 0) {
				throw new OperationException(ParseHelper.GetFormatterName(this), "You passed incorrect arguments to " + ParseHelper.GetFormatterName(this));
			}

			String oTo = "";
			char to_escape = b[0][0];
			char to_escape_with = b[1][0];

			// A run of two escape characters is written as one character and not escaped, or as both
			// when the escape character is the same. A single one gets the escape character in front.
			// With ' and \, "a'b" becomes "a\'b" and "a''b" becomes "a'b"; with ' and ', "a''b" stays.
			for (int x = 0; x < a.Length; x++) {
				if (a[x] == to_escape && (x + 1) < a.Length) {
					if (a[x + 1] != to_escape) {
						oTo += to_escape_with;
						oTo += a[x];
					} else {
						//Only append it once, unless it is its own escape character.
						oTo += a[x];
						if (to_escape_with == to_escape) {
							oTo += a[x + 1];
						}
						// The second character of the pair is consumed here, so the loop does not
						// look at it again.
						x += 1;
					}
				} else if (a[x] == to_escape && (x + 1 >= a.Length)) {
					oTo += to_escape_with;
					oTo += a[x];
				} else {
					oTo += a[x];
				}
			}

			return oTo;
		}
	}

	internal class ExtendTabsFormatter : FormatterBase, IFormatter {
		public string GetDescription() {
			String syntax = "<rsb:info title='[rss:attr | extendtabs([integer_width])]' desc='Replaces all tab characters found in the attribute value with spaces. If the tab size specified by the parameter is not given, a default tab size of 8 characters is used.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='width' desc='The optional tab width, defaults to 8 if not specified.' default='8' /><output desc='The original string value with tabs replaced by space characters.'/></rsb:info>";
			return syntax;
		}

		/// <summary>Returns its first parameter with all tabs replaced by spaces.</summary>
		///<param name="javaliştırma">The native value must be string with tabs.</param>
		///<param name="parameters">Optional parameters, such as number of spaces that a
		///            tab must be replaced by.</param>
		///<returns>Returns the its first parameter with all tabs replaced by spaces.</returns>
		public override string Format(string javaliştırma, string[] parameters) {
			int length = 8;
			if (parameters != null && parameters.Length > 0) {
				// A width that does not parse falls back to 8.
				length = ParseHelper.ParseInt(parameters[0], 8);
			}

			// Every tab becomes the same fixed run of spaces and is not aligned to tab stops.
			// "a\tb" with width 4 gives "a    b". A width of 0 or less removes the tabs.
			string appendage = "";
			for (int i = 0; i < length; i++) {
				appendage += " ";
			}

			string r = javaliştırma.Replace("\t", appendage);

			return r;
		}
	}

	/// <summary>
	///   <para>Evaluates the specified expression and displays the result. Examples include, addition, subtration, multiplication or division.</para>
	/// </summary>
	internal class ExpressionFormatter : IFormatter {
		public string GetDescription() {
			String syntax = "<rsb:info title='[rss:attr | expr(expression)]' desc='Evaluates the mathematical expression.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='expression' desc='The expression.'/><output desc='The value of the expression.'/></rsb:info>";
			return syntax;
		}

		///<summary>
		///<para>
		///Evaluates an expression and returns the result.
		///</para>
		///</summary>
		///
		///<param name="a">Not used.</param>
		///<param name="b">
		///<para>
		///Your expression, for example <b>3 * 2</b>, <b>MAX(2, 3) + ROUND(3.45)</b>, etc.
		///</para>
		///</param>
		///<returns>
		///<para>
		///Returns the result of your expression.
		///</para>
		///</returns>
		public string Evaluate(string[] a, string[] b) {
			if (b.Length < 1) {
				throw new OperationException(ParseHelper.GetFormatterName(this), "You must set one parameter.");
			}
			String parameter = b[0];

			// A null or empty expression is returned as is without being parsed.
			if (ParseHelper.IsNullOrEmpty(parameter)) {
				return parameter;
			}

			try {
				// The expression is evaluated with no context, so it can only use literals and
				// functions.
				return (ExpressionParser.Parse(parameter).Evaluate(null));
			} catch (ExpressionSyntaxException x) {
				String q = "Invalid expression syntax.";
				// The caret line is added only when the parser reports a position above 0. With
				// position 3, two spaces come before "^", which puts it under the third character.
				if (x.GetPosition() > 0) {
					q = q + ParseHelper.NewLine + (parameter) + ParseHelper.NewLine;
					for (int i = 0; i < x.GetPosition() - 1; i++) {
						q += " ";
					}

					q += ("^");
				}
				// Only syntax errors are rewritten here. Other exceptions from Parse or Evaluate
				// propagate unchanged.
				throw new EvaluationException(q);
			}
		}
	}

	/// <summary>
	///   <para>Returns the creation time of the specified file.</para>
	/// </summary>
	internal class FileCreationTimeFormatter : FormatterBase, IFormatter {
		public string GetDescription() {
			String syntax = "<rsb:info title='[rss:attr | " + ParseHelper.GetFormatterName(this) + "()]' desc='Returns the creation time of the file represented by the attribute value.'><ns prefix='Path'           name='http://www.melmetro.com/formatters/path' /><output desc='The creation time of a file.'/></rsb:info>";
			return syntax;
		}
		///<summary>
		///<para>
		///Returns the creation time of the specified file.
		///</para>
		///</summary>
		///<param name="a">
		///<para>
		///The name of the file.
		///</para>
		///</param>
		///<param name="parameters">Not used.</param><returns>
		///<para>
		///Returns the creation time of the specified file.
		///</para>
		///</returns>
		public override string Format(string a, string[] parameters) {
			if (ParseHelper.IsNullOrEmpty(a)) {
				return "";
			}

			// An empty or null path returns "" before the FileInfo is built.
			System.IO.FileInfo fileInfo = new System.IO.FileInfo(a);
			DateValue d = new DateValue(fileInfo.CreationTime);
			// The "s" format gives a sortable date and time string, so results order correctly as
			// text.
			return d.Format("s");
		}
	}

	/// <summary>
	///   <para>Returns the creation time of its native input, which is a file.</para>
	/// </summary>
	internal class FileCreationTimeCopyFormatter : FileCreationTimeFormatter {
	}

	/// <summary>
	///   <para>Returns true if the file exists.</para>
	/// </summary>
	internal class FileExistsFormatter : FormatterBase, IFormatter {
		public string GetDescription() {
			String syntax = "<rsb:info title='[rss:attr | fileexists([ifexist][, ifnotexist])]' desc='Returns true (or ifexist) if the file exists, false (or ifnotexist) otherwise.'><ns prefix='Path'           name='http://www.melmetro.com/formatters/path' /><input name='ifexist' desc='The optional value returned if the file exists.' default= 'true' /><input name='ifnotexist' desc='The optional value returned if the file does not exist.' default= 'false' /><output desc='The string true/false or ifexist/ifnotexist as described.'/></rsb:info>";
			return syntax;
		}
		public override string Format(string javaliştırma, string[] parameters) {
			String ifexist = (parameters != null && parameters.Length > 0) ? parameters[0] : "true";
			String ifnotexist = (parameters != null && parameters.Length > 1) ? parameters[1] : "false";

			string r;
			// Any existing path passes here, including a directory, because no IsDirectory check
			// is made.
			if (ParseHelper.IsNullOrEmpty(javaliştırma) || !ParseHelper.Exists(javaliştırma)) {
				r = (ifnotexist);
			} else {
				r = (ifexist);
			}

			return r;
		}
	}

	/// <summary>
	///   <para>Returns the extension of the file.</para>
	/// </summary>
	internal class FileExtensionFormatter : FormatterBase, IFormatter {
		public string GetDescription() {
			String syntax = "<rsb:info title='[rss:attr | " + ParseHelper.GetFormatterName(this) + "()]' desc='Returns the file extension from the path represented by the attribute value.'><ns prefix='Path'           name='http://www.melmetro.com/formatters/path' /><output desc=\"\"The extension of the file; i.e., '.htm'.\"\"/></rsb:info>";
			return syntax;
		}

		///<summary>Returns the extension of the file.</summary>
		///  
		///<param name="javaliştırma">The fully qualified file name or file 
		///            name.</param>
		///<returns>Returns the extension of the file.</returns>
		public override string Format(string javaliştırma, string[] parameters) {
			string r;
			if (ParseHelper.IsNullOrEmpty(javaliştırma)) {
				r = ("");
			} else {
				// GetExtension includes the leading dot, so "x.htm" gives ".htm" and a name
				// without a dot gives "".
				r = (System.IO.Path.GetExtension(javaliştırma));
			}

			return r;
		}
	}

	/// <summary>
	///   <para>Gets the extension part of the file. Returns an empty string if there is no extension.</para>
	/// </summary>
	internal class FileExtensionCopyFormatter : FileExtensionFormatter {
	}

	/// <summary>
	///   <para>Returns the last modified time of the specified file.</para>
	/// </summary>
	internal class FileModifiedTimeFormatter : FormatterBase, IFormatter {
		public string GetDescription() {
			String syntax = "<rsb:info title='[rss:attr | " + ParseHelper.GetFormatterName(this) + "()]' desc='Returns the last modification time of the file represented by the attribute value.'><ns prefix='Path'           name='http://www.melmetro.com/formatters/path' /><output desc='The last modification time of a file.'/></rsb:info>";
			return syntax;
		}
		/// <summary>Returns the last modified time of the specified file.</summary>
		///<param name="a">The file to return the last modified time of.</param>
		///<returns>Returns the last modified time of the specified file.</returns>
		public override string Format(string a, string[] parameters) {
			if (ParseHelper.IsNullOrEmpty(a)) {
				return "";
			}

			System.IO.FileInfo fileInfo = new System.IO.FileInfo(a);
			DateValue d = new DateValue(fileInfo.LastWriteTime);
			// The "s" format gives a sortable date and time string, the same as the creation-time
			// formatter.
			return d.Format("s");
		}
	}

	/// <summary>
	///   <para>Returns the last modified time of its native input, a file.</para>
	/// </summary>
	internal class FileModifiedTimeCopyFormatter : FileModifiedTimeFormatter {
	}

	/// <summary>
	///   <para>Returns the name of the file.</para>
	/// </summary>
	internal class FileNameFormatter : FormatterBase, IFormatter {
		public string GetDescription() {
			String syntax = "<rsb:info title='[rss:attr | " + ParseHelper.GetFormatterName(this) + "()]' desc='Returns the file name from the path represented by the attribute value.'><ns prefix='Path'           name='http://www.melmetro.com/formatters/path' /><output desc='The name of the file including the file extension.'/></rsb:info>";
			return syntax;
		}

		/// <summary>Returns the name of the file from a fully qualified file name.</summary>
		///<param name="javaliştırma">The file to parse for the filename.</param>
		///<returns>Returns the name of the file from its native input. If its not
		///          a file, returns an empty string.</returns>
		public override string Format(string javaliştırma, string[] parameters) {
			string file;
			// A path that names a directory gives an empty string, not its last segment.
			if (ParseHelper.IsNullOrEmpty(javaliştırma) || ParseHelper.IsDirectory(javaliştırma)) {
				file = ("");
			} else {
				// GetFileName keeps the extension, so "c:\a\b.txt" gives "b.txt".
				file = (System.IO.Path.GetFileName((javaliştırma)));
			}

			return file;
		}
	}

	/// <summary>
	///   <para>Returns the name of the file.</para>
	/// </summary>
	internal class FileNameCopyFormatter : FileNameFormatter {
	}
}
