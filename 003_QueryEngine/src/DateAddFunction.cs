/*
 * Implements DATEADD(part, count, date). The part name is lower-cased and looked up in a static
 * map of names and abbreviations to codes 0 to 12, and the code picks which DateTimeValue method
 * receives the count. The count is read as a long and the date through converter.k, with a new
 * DateTimeValue as second argument.
 */
using System;

using QueryEngine;
namespace QueryEngine
{
	internal class DateAddFunction : FixedArityFunction
	{
		/// <summary>
		/// Filled by the static constructor before any instance is used. The keys are stored in
		/// lower case to match the ToLower on the input.
		/// </summary>
		private static ColumnOptions datePartMap;

		public DateAddFunction() : base("DATEADD", 5, 3, 3)
		{
		}

		public override object Invoke(object[] parameters)
		{
			base.ValidateArguments(parameters);
			long num = FixedArityFunction.converter.l(parameters[1], 0L);
			DateTimeValue date = FixedArityFunction.converter.k(parameters[2], new DateTimeValue());
			// A null part becomes "", which has no map entry and so ends in the invalid-part
			// error.
			string text = (parameters[0] == null) ? "" : FixedArityFunction.converter.h(parameters[0], "").ToLower();
			int num2 = -1;
			bool flag = DateAddFunction.datePartMap.ContainsKey(text);
			if (flag)
			{
				num2 = (int)DateAddFunction.datePartMap.a(text);
			}
			int num3 = num2;
			// Most cases cast the long count to int, which in an unchecked context keeps only the
			// low 32 bits. The second and millisecond cases pass the long unchanged.
			switch (num3)
			{
			case 0:
				date.AT((int)num);
				break;
			case 1:
				// A quarter is three months, so a count of 2 passes 6 to h, the same call the
				// month case makes.
				date.h((int)num * 3);
				break;
			case 2:
				date.h((int)num);
				break;
			case 3:
				date.v((int)num);
				break;
			case 4:
				date.v((int)num);
				break;
			case 5:
				// Weeks go to v, the method the day cases use, with the count times 7, so 3 weeks
				// become 21.
				date.v(7 * (int)num);
				break;
			case 6:
				date.v((int)num);
				break;
			case 7:
				date.f((int)num);
				break;
			case 8:
				date.w((int)num);
				break;
			case 9:
				date.An(num);
				break;
			case 10:
				date.x(num);
				break;
			case 11:
				// Microsecond and nanosecond are in the map but have no calculation here, so they
				// throw instead of reaching the invalid-part default.
				throw ErrorFactory3.w("Function", ErrorFactory3.a("Microsecond is not yet supported.", new object[0]), new object[0]);
			case 12:
				throw ErrorFactory3.w("Function", ErrorFactory3.a("Nanosecond is not yet supported.", new object[0]), new object[0]);
			default:
				throw ErrorFactory3.w("Function", ErrorFactory3.a("Invalid date part string [{0}],", new object[]
				{
					text
				}), new object[0]);
			}
			// The return values of the calls above are discarded, and date itself is returned.
			return date;
		}

		static DateAddFunction()
		{
			DateAddFunction.datePartMap = new ColumnOptions();
			DateAddFunction.datePartMap.r("year", 0);
			DateAddFunction.datePartMap.r("yy", 0);
			DateAddFunction.datePartMap.r("yyyy", 0);
			DateAddFunction.datePartMap.r("quarter", 1);
			DateAddFunction.datePartMap.r("qq", 1);
			DateAddFunction.datePartMap.r("q", 1);
			DateAddFunction.datePartMap.r("month", 2);
			DateAddFunction.datePartMap.r("mm", 2);
			DateAddFunction.datePartMap.r("m", 2);
			DateAddFunction.datePartMap.r("dayofyear", 3);
			DateAddFunction.datePartMap.r("dy", 3);
			DateAddFunction.datePartMap.r("y", 3);
			DateAddFunction.datePartMap.r("day", 4);
			DateAddFunction.datePartMap.r("dd", 4);
			DateAddFunction.datePartMap.r("d", 4);
			DateAddFunction.datePartMap.r("week", 5);
			DateAddFunction.datePartMap.r("wk", 5);
			DateAddFunction.datePartMap.r("ww", 5);
			DateAddFunction.datePartMap.r("weekday", 6);
			DateAddFunction.datePartMap.r("dw", 6);
			DateAddFunction.datePartMap.r("hour", 7);
			DateAddFunction.datePartMap.r("hh", 7);
			DateAddFunction.datePartMap.r("minute", 8);
			DateAddFunction.datePartMap.r("mi", 8);
			DateAddFunction.datePartMap.r("n", 8);
			DateAddFunction.datePartMap.r("second", 9);
			DateAddFunction.datePartMap.r("ss", 9);
			DateAddFunction.datePartMap.r("s", 9);
			DateAddFunction.datePartMap.r("millisecond", 10);
			DateAddFunction.datePartMap.r("ms", 10);
			DateAddFunction.datePartMap.r("microsecond", 11);
			DateAddFunction.datePartMap.r("mcs", 11);
			DateAddFunction.datePartMap.r("nanosecond", 12);
			DateAddFunction.datePartMap.r("ns", 12);
		}
	}
}
