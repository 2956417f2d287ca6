/*
 * Implements DATEADD(part, amount, date). The part name is lowercased and looked up in a static
 * alias map that the static constructor builds once, and the matching index picks which Add method
 * runs on a copy of the date. A null amount or null date returns null before the part is checked.
 * Unknown parts, microsecond and nanosecond all throw.
 */
using System;

namespace QueryEngine
{
	internal class DateAddFunction : FunctionBase
	{
		/// <summary>
		/// GetArgumentTypes returns this array, and all instances share it.
		/// </summary>
		private static int[] argumentTypes;
		/// <summary>
		/// Maps each accepted lowercase alias to a part index used by the switch in Evaluate;
		/// several aliases share one index.
		/// </summary>
		private static HeaderCollection datePartMap;

		public DateAddFunction() : base("DATEADD", 6, 3, 3)
		{
		}

		public override int[] GetArgumentTypes()
		{
			return argumentTypes;
		}

		public override object Evaluate(EvaluationContextBase context, object[] args)
		{
			CheckArguments(args);
			if (IsNull(args[1]) || IsNull(args[2]))
			{
				return null;
			}
			long amount = ValueCast.ToLong(args[1], 0L);
			DateTimeValue result;
			// Copying through the ticks lets the in-place Add calls below leave the caller's
			// DateTimeValue unchanged.
			if (args[2] is DateTimeValue)
			{
				result = new DateTimeValue(((DateTimeValue)args[2]).GetTicks());
			}
			else
			{
				result = ValueCast.ToDateTimeValue(args[2], new DateTimeValue());
			}
			if (IsNull(args[0]))
			{
				string message = ResourceMessages2.FormatMessage("The first parameter of function [{0}] is invalid, please make sure the first parameter is quoted.", new object[0]);
				throw ResourceMessages2.CreateException("Function", message, new object[] { GetName() });
			}
			// Lowercasing lets "YEAR" or "Yy" match the lowercase keys; an unlisted name keeps
			// index -1 and reaches the default error.
			string datePart = ValueCast.ToStringValue(args[0], "").ToLower();
			int partIndex = -1;
			if (datePartMap.ContainsKey(datePart))
			{
				partIndex = (int)datePartMap.Get(datePart);
			}
			switch (partIndex)
			{
			// Units up to minutes cast the amount to int, which truncates values outside the int
			// range; seconds and milliseconds take the full long.
			case 0:
				result.AddYears((int)amount);
				break;
			case 1:
				// A quarter is three months, so an amount of 2 adds 6 months.
				result.AddMonths((int)amount * 3);
				break;
			case 2:
				result.AddMonths((int)amount);
				break;
			// Day of year, day and weekday all add plain days.
			case 3:
			case 4:
			case 6:
				result.AddDays((int)amount);
				break;
			// Each week adds seven days, so an amount of -3 moves back 21 days.
			case 5:
				result.AddDays(7 * (int)amount);
				break;
			case 7:
				result.AddHours((int)amount);
				break;
			case 8:
				result.AddMinutes((int)amount);
				break;
			case 9:
				result.AddSeconds(amount);
				break;
			case 10:
				result.AddMilliseconds(amount);
				break;
			case 11:
				throw ResourceMessages2.CreateException("Function", ResourceMessages2.FormatMessage("Microsecond is not yet supported.", new object[0]), new object[0]);
			case 12:
				throw ResourceMessages2.CreateException("Function", ResourceMessages2.FormatMessage("Nanosecond is not yet supported.", new object[0]), new object[0]);
			default:
				throw ResourceMessages2.CreateException("Function", ResourceMessages2.FormatMessage("Invalid date part string [{0}],", new object[] { datePart }), new object[0]);
			}
			return result;
		}

		static DateAddFunction()
		{
			argumentTypes = new int[] { -99, -99, 6 };
			datePartMap = new HeaderCollection();
			datePartMap.Add("year", 0);
			datePartMap.Add("yy", 0);
			datePartMap.Add("yyyy", 0);
			datePartMap.Add("quarter", 1);
			datePartMap.Add("qq", 1);
			datePartMap.Add("q", 1);
			datePartMap.Add("month", 2);
			datePartMap.Add("mm", 2);
			datePartMap.Add("m", 2);
			datePartMap.Add("dayofyear", 3);
			datePartMap.Add("dy", 3);
			datePartMap.Add("y", 3);
			datePartMap.Add("day", 4);
			datePartMap.Add("dd", 4);
			datePartMap.Add("d", 4);
			datePartMap.Add("week", 5);
			datePartMap.Add("wk", 5);
			datePartMap.Add("ww", 5);
			datePartMap.Add("weekday", 6);
			datePartMap.Add("dw", 6);
			datePartMap.Add("hour", 7);
			datePartMap.Add("hh", 7);
			datePartMap.Add("minute", 8);
			datePartMap.Add("mi", 8);
			datePartMap.Add("n", 8);
			datePartMap.Add("second", 9);
			datePartMap.Add("ss", 9);
			datePartMap.Add("s", 9);
			datePartMap.Add("millisecond", 10);
			datePartMap.Add("ms", 10);
			datePartMap.Add("microsecond", 11);
			datePartMap.Add("mcs", 11);
			datePartMap.Add("nanosecond", 12);
			datePartMap.Add("ns", 12);
		}
	}
}
