/*
 * Builds an fT from year, month and day, returning null if U holds for any of them and throwing on
 * a negative year, a month outside 1 to 12 or a day outside 1 to 31.
 */
using drarozo;

namespace drarozo
{
	/// <summary>
	/// Summary description for DateFromPartsFunction.
	/// </summary>
	internal class DateFromPartsFunction : ud
	{
		public DateFromPartsFunction()
			: base("DATEFROMPARTS", 5, 3, 3)
		{
		}

		public override object Ha(GBr driver, object[] args)
		{
			o(args);
			if (U(args[0]) || U(args[1]) || U(args[2]))
			{
				return null;
			}
			else
			{
				int year = ud.E.lf(args[0], 0);
				int month = ud.E.lf(args[1], 0);
				int day = ud.E.lf(args[2], 0);

				if (year < 0)
				{
					throw ABB.w("Function", ABB.D("Year is not a valid value.", new object[0]), new object[0]);
				}

				if (month < 1 || month > 12)
				{
					throw ABB.w("Function", ABB.D("Month is not a valid value.", new object[0]), new object[0]);
				}

				// Day is checked only against 1 to 31, not against the length of the month.
				if (day < 1 || day > 31)
				{
					throw ABB.w("Function", ABB.D("Day is not a valid value.", new object[0]), new object[0]);
				}

				return new fT(year, month, day);
			}
		}
	}
}
