/*
 * Formats a date using %-prefixed specifiers. A string input is parsed, and a parse failure gives
 * null. A DateTimeValue is used as it is, and any other type, a null first argument or an empty
 * format also gives null. A one-flag scanner copies plain characters and turns each % plus the
 * character after it into one piece of output.
 */
using System;
using System.Globalization;

namespace QueryEngine
{
	internal class DateFormatFunction : FunctionBase
	{
		public DateFormatFunction() : base("DATE_FORMAT", 16, 2, 2)
		{
		}

		public override object Evaluate(EvaluationContextBase context, object[] args)
		{
			CheckArguments(args);
			if (IsNull(args[0]))
			{
				return null;
			}
			string format = ValueCast.ToStringValue(args[1], null);
			if (StringUtil.IsNullOrEmpty(format))
			{
				return null;
			}
			object input = args[0];
			DateTimeValue value = null;
			if (input is string)
			{
				try
				{
					value = DateTimeValue.Parse((string)input);
				}
				catch (Exception)
				{
				}
			}
			else if (input is DateTimeValue)
			{
				value = (DateTimeValue)input;
			}
			if (value == null)
			{
				return null;
			}
			// The week numbers for %u, %v and %x come from the current culture's calendar, so they
			// follow the thread culture; Monday starts the week and week 1 is the first full week.
			Calendar calendar = DateTimeFormatInfo.CurrentInfo.Calendar;
			TextBuilder builder = new TextBuilder();
			// True just after a %, so the next character is read as a specifier; a % that ends the
			// format is dropped.
			bool pendingSpecifier = false;
			for (int index = 0; index < format.Length; index++)
			{
				char c = format[index];
				if (!pendingSpecifier)
				{
					if (c == '%')
					{
						pendingSpecifier = true;
					}
					else
					{
						builder.Append(c);
					}
					continue;
				}
				pendingSpecifier = false;
				switch (c)
				{
				case 'a':
					builder.Append(value.Format("ddd"));
					break;
				case 'b':
					builder.Append(value.Format("MMM"));
					break;
				case 'c':
					// %c, %e, %k and %w append plain numbers with no padding, so month 3 gives
					// "3", while %m formats with "MM".
					builder.Append(value.GetMonth());
					break;
				case 'D':
					throw ResourceMessages2.CreateException("Function",
						ResourceMessages2.FormatMessage("The format '{0}' in DATE_FORMAT function is not yet supported.", new object[] { "%D" }),
						new object[0]);
				case 'd':
					builder.Append(value.Format("dd"));
					break;
				case 'e':
					builder.Append(value.GetDay());
					break;
				case 'f':
					// Six digits of fractional seconds, taken from the .NET DateTime.
					builder.Append(value.ToDateTime().ToString("ffffff"));
					break;
				case 'H':
					builder.Append(value.Format("HH"));
					break;
				case 'h':
				case 'I':
					builder.Append(value.Format("hh"));
					break;
				case 'i':
					builder.Append(value.Format("mm"));
					break;
				case 'j':
					// Day of year padded to three digits: day 5 gives "005".
					builder.Append(string.Format("{0:000}", value.GetDayOfYear()));
					break;
				case 'k':
					builder.Append(value.GetHour());
					break;
				case 'l':
					// The leading % makes "h" a single-specifier custom format: the 12-hour clock
					// without a leading zero.
					builder.Append(value.ToDateTime().ToString("%h"));
					break;
				case 'M':
					throw ResourceMessages2.CreateException("Function",
						ResourceMessages2.FormatMessage("The format '{0}' in DATE_FORMAT function is not yet supported.", new object[] { "%M" }),
						new object[0]);
				case 'm':
					builder.Append(value.Format("MM"));
					break;
				case 'p':
					// Hours 0 through 11 give AM and hours 12 through 23 give PM.
					builder.Append(value.GetHour() < 12 ? "AM" : "PM");
					break;
				case 'r':
					builder.Append(value.Format(""));
					builder.Append(value.GetHour() < 12 ? " AM" : " PM");
					break;
				case 'S':
				case 's':
					builder.Append(value.Format("ss"));
					break;
				case 'T':
					builder.Append(value.Format(""));
					break;
				case 'U':
					// %U is one less than GetWeekOfYear, padded to two digits; %V uses the same
					// value without the subtraction.
					builder.Append(string.Format("{0:00}", value.GetWeekOfYear() - 1));
					break;
				case 'u':
					builder.Append(string.Format("{0:00}", calendar.GetWeekOfYear(value.ToDateTime(), CalendarWeekRule.FirstFullWeek, DayOfWeek.Monday) - 1));
					break;
				case 'V':
					builder.Append(string.Format("{0:00}", value.GetWeekOfYear()));
					break;
				case 'v':
					builder.Append(string.Format("{0:00}", calendar.GetWeekOfYear(value.ToDateTime(), CalendarWeekRule.FirstFullWeek, DayOfWeek.Monday)));
					break;
				case 'W':
					builder.Append(value.Format("dddd"));
					break;
				case 'w':
					builder.Append(value.GetDayOfWeek());
					break;
				case 'X':
					builder.Append(string.Format("{0:0000}", value.GetWeekOfYear()));
					break;
				case 'x':
					builder.Append(string.Format("{0:0000}", calendar.GetWeekOfYear(value.ToDateTime(), CalendarWeekRule.FirstFullWeek, DayOfWeek.Monday)));
					break;
				case 'Y':
					builder.Append(value.Format("yyyy"));
					break;
				case 'y':
					builder.Append(value.Format("yy"));
					break;
				case '%':
					builder.Append("%");
					break;
				// An unknown specifier emits only its own character, so "%Q" gives "Q".
				default:
					builder.Append(c);
					break;
				}
			}
			return builder.ToString();
		}
	}
}
