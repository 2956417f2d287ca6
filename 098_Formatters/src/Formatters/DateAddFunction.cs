/*
 * Applies a signed integer amount to a parsed ValueNormalizer date through a call chosen by date
 * part, then returns the date's text. A static table built once gives each lower-case date-part
 * alias an integer code, and Evaluate switches on that code; quarter and week reuse the month and
 * day calls with the amount scaled. Microsecond and nanosecond are known aliases but raise errors,
 * and unknown aliases reach the default case.
 */
using System;

namespace Formatters
{
	internal class DateAddFunction : IFunction, IFormatter
	{
		/// <summary>
		/// Filled once in the static constructor and only read afterwards; every alias is lower
		/// case because Evaluate lower-cases its lookup key.
		/// </summary>
		private static NameMap datePartCodes;

		static DateAddFunction()
		{
			datePartCodes = new NameMap();
			datePartCodes.K("year", 0);
			datePartCodes.K("yy", 0);
			datePartCodes.K("yyyy", 0);
			datePartCodes.K("quarter", 1);
			datePartCodes.K("qq", 1);
			datePartCodes.K("q", 1);
			datePartCodes.K("month", 2);
			datePartCodes.K("mm", 2);
			datePartCodes.K("m", 2);
			datePartCodes.K("dayofyear", 3);
			datePartCodes.K("dy", 3);
			datePartCodes.K("y", 3);
			datePartCodes.K("day", 4);
			datePartCodes.K("dd", 4);
			datePartCodes.K("d", 4);
			datePartCodes.K("week", 5);
			datePartCodes.K("wk", 5);
			datePartCodes.K("ww", 5);
			datePartCodes.K("weekday", 6);
			datePartCodes.K("dw", 6);
			datePartCodes.K("hour", 7);
			datePartCodes.K("hh", 7);
			datePartCodes.K("minute", 8);
			datePartCodes.K("mi", 8);
			datePartCodes.K("n", 8);
			datePartCodes.K("second", 9);
			datePartCodes.K("ss", 9);
			datePartCodes.K("s", 9);
			datePartCodes.K("millisecond", 10);
			datePartCodes.K("ms", 10);
			datePartCodes.K("microsecond", 11);
			datePartCodes.K("mcs", 11);
			datePartCodes.K("nanosecond", 12);
			datePartCodes.K("ns", 12);
		}

		public string Describe()
		{
			string result = "<rsb:info title='DATEADD (datepart , integer_number , date [, dateformat])' desc='Returns the datetime value that results from adding the specified number (a signed integer) to the specified date part of the date.'><ns prefix=SqlDate         name=http://www.formatters.example/formatters/string /><input name='datepart' desc='The part of the date to add the specified number to. The valid values and abbreviations are year (yy, yyyy), quarter (qq, q), month (mm, m), dayofyear (dy, y), day (dd, d), week (wk, ww), weekday (dw), hour (hh), minute (mi, n), second (ss, s), and millisecond (ms).' req=true/><input name='number' desc='The number to be added.' req=true/><input name='date' desc='The expression of the datetime data type.' /><input name='dateformat' desc='The optional output date format.' /><output desc='The new date.' xs:type='date'/></rsb:info>";
			return result;
		}

		public override string Evaluate(string[] args)
		{
			// Three or four arguments are accepted: date part, amount, date and an optional output
			// format.
			if (args.Length < 3)
			{
				throw ErrorFactory.L(HttpUtil.pL(this), "You must set one parameter.");
			}
			if (args.Length > 4)
			{
				throw ErrorFactory.L(HttpUtil.pL(this), "You must set one parameter.");
			}
			int amount = 0;
			try
			{
				// A non-integer amount such as "1.5", or a null one, ends in the error that quotes
				// the given text.
				amount = int.Parse(args[1]);
			}
			catch (Exception)
			{
				throw ErrorFactory.L(HttpUtil.pL(this), "You must provide an integer. Provided [{0}].", new object[1] { args[1] });
			}
			ValueNormalizer date;
			try
			{
				date = ValueNormalizer.s(args[2]);
			}
			catch (Exception)
			{
				throw ErrorFactory.L(HttpUtil.pL(this), "The value is not a valid datetime. Provided [{0}].", new object[1] { args[2] });
			}
			string format = null;
			if (args.Length > 3)
			{
				format = args[3];
			}
			// A null date part becomes "", which is not in the table, so code stays -1 and the
			// default case raises the invalid-date-part error.
			string datePart = (args[0] == null) ? "" : args[0].ToLower();
			int code = -1;
			if (datePartCodes.ContainsKey(datePart))
			{
				code = (int)datePartCodes.h(datePart);
			}
			switch (code)
			{
			case 0:
				date.sk(amount);
				break;
			case 1:
				// A quarter is three months, so DATEADD(q, 2, ...) passes 6 to the same call as
				// the month case.
				date.Y(amount * 3);
				break;
			case 2:
				date.Y(amount);
				break;
			case 3:
			// Day of year and day share one case; both pass the amount to O unchanged.
			case 4:
				date.O(amount);
				break;
			case 5:
				// A week is seven days, so an amount of -2 passes -14 to O.
				date.O(7 * amount);
				break;
			case 6:
				// Weekday uses the same call with the same amount as day.
				date.O(amount);
				break;
			case 7:
				date.G(amount);
				break;
			case 8:
				date.h(amount);
				break;
			case 9:
				date.si(amount);
				break;
			case 10:
				date.C(amount);
				break;
			case 11:
				throw ErrorFactory.L("dateadd", "Microsecond is not yet supported.");
			case 12:
				throw ErrorFactory.L("dateadd", "Nanosecond is not yet supported.");
			default:
				throw ErrorFactory.L("dateadd", "Invalid date part string [{0}].", new object[1] { datePart });
			}
			string result;
			// Without a fourth argument the date's own ToString is used; otherwise sT receives the
			// given format.
			if (format == null)
			{
				result = date.ToString();
			}
			else
			{
				result = date.sT(format);
			}
			return result;
		}
	}
}
