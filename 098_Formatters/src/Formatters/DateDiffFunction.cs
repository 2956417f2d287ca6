/*
 * Parses a start and an end date and returns, as text, the result of N on the end date for the
 * start date and a unit selector. Date-part aliases are lower-cased and looked up in a static
 * table of integer codes. Only day, hour, minute, second and millisecond produce a result, with
 * selectors 0 to 4 in that order; every other known alias raises a not-supported error, and
 * unknown ones raise the invalid-date-part error.
 */
using System;

namespace Formatters
{
	internal class DateDiffFunction : IFunction, IFormatter
	{
		/// <summary>
		/// Built once by the static constructor; its codes 0 to 12 are laid out as in
		/// DateAddFunction and match the switch cases in Evaluate.
		/// </summary>
		private static NameMap datePartCodes;

		static DateDiffFunction()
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
			string result = "<rsb:info title='DATEDIFF ( datepart , startdate , enddate )' desc='Returns the difference (a signed integer) of the specified time interval between the specified start date and end date.'><ns prefix=SqlDate         name=http://www.formatters.example/formatters/string /><input name='datepart' desc='The part of the date that is the time interval of the difference between the start date and end date. The valid values and abbreviations are day (dd, d), hour (hh), minute (mi, n), second (ss, s), and millisecond (ms).' req=true/><input name='startdate' desc='The datetime expression of the start date.' req=true/><input name='enddate' desc='The datetime expression of the end date.' req=true/><output desc='The difference (integer).' xs:type='int'/></rsb:info>";
			return result;
		}

		public override string Evaluate(string[] args)
		{
			// Exactly three arguments are required: date part, start date and end date.
			if (args.Length != 3)
			{
				throw ErrorFactory.L(HttpUtil.pL(this), "You must set three parameters.");
			}
			ValueNormalizer startDate;
			try
			{
				// Both dates are parsed before the date part is checked, so a bad date is reported
				// even when the date part is also invalid.
				startDate = ValueNormalizer.s(args[1]);
			}
			catch (Exception)
			{
				throw ErrorFactory.L(HttpUtil.pL(this), "The value is not a valid datetime. Provided [{0}].", new object[1] { args[1] });
			}
			ValueNormalizer endDate;
			try
			{
				endDate = ValueNormalizer.s(args[2]);
			}
			catch (Exception)
			{
				throw ErrorFactory.L(HttpUtil.pL(this), "The value is not a valid datetime. Provided [{0}].", new object[1] { args[2] });
			}
			// A null date part is treated as "", which is not a key, so it reaches the default
			// case.
			string datePart = (args[0] == null) ? "" : args[0].ToLower();
			int code = -1;
			if (datePartCodes.ContainsKey(datePart))
			{
				code = (int)datePartCodes.h(datePart);
			}
			string result;
			switch (code)
			{
			case 0:
				throw ErrorFactory.L("datediff", "Year is not yet supported.");
			case 1:
				throw ErrorFactory.L("datediff", "Quarter is not yet supported.");
			case 2:
				throw ErrorFactory.L("datediff", "Month is not yet supported.");
			case 3:
				throw ErrorFactory.L("datediff", "Dayofyear is not yet supported.");
			case 4:
				// The receiver is the end date and the argument is the start date, so swapping
				// args[1] and args[2] would hand N the dates the other way round.
				result = string.Concat(endDate.N(startDate, 0));
				break;
			case 5:
				throw ErrorFactory.L("datediff", "Week is not yet supported.");
			case 6:
				throw ErrorFactory.L("datediff", "Weekday is not yet supported.");
			case 7:
				// Hour, minute, second and millisecond differ from the day case only in the
				// selector passed: 1, 2, 3 and 4.
				result = string.Concat(endDate.N(startDate, 1));
				break;
			case 8:
				result = string.Concat(endDate.N(startDate, 2));
				break;
			case 9:
				result = string.Concat(endDate.N(startDate, 3));
				break;
			case 10:
				result = string.Concat(endDate.N(startDate, 4));
				break;
			case 11:
				throw ErrorFactory.L("datediff", "Microsecond is not yet supported.");
			case 12:
				throw ErrorFactory.L("datediff", "Nanosecond is not yet supported.");
			default:
				throw ErrorFactory.L("DataException", "Invalid date part string [{0}].", new object[1] { datePart });
			}
			return result;
		}
	}
}
