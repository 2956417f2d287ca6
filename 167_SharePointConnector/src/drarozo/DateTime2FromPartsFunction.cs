/*
 * Builds an fT from eight arguments: year, month, day, hour, minute, second, fraction and
 * precision. Each is read through lf in its own try, so a failure throws that part's message. The
 * fraction is then scaled to precision digits as text, and all parts are range-checked before the
 * fT is built and given the fraction through x.
 */
using System;

using drarozo;

namespace drarozo
{
	/// <summary>
	/// Summary description for DateTime2FromPartsFunction.
	/// </summary>
	internal class DateTime2FromPartsFunction : ud
	{
		public DateTime2FromPartsFunction()
			: base("DATETIME2FROMPARTS", 6, 8, 8)
		{
		}

		public override object Ha(GBr driver, object[] args)
		{
			o(args);
			int year = -1;
			try
			{
				year = ud.E.lf(args[0], 0);
			}
			catch (Exception)
			{
				throw ABB.w("Function", ABB.D("Year is not a valid value.", new object[0]), new object[0]);
			}
			int month = -1;
			try
			{
				month = ud.E.lf(args[1], 0);
			}
			catch (Exception)
			{
				throw ABB.w("Function", ABB.D("Month is not a valid value.", new object[0]), new object[0]);
			}
			int day = -1;
			try
			{
				day = ud.E.lf(args[2], 0);
			}
			catch (Exception)
			{
				throw ABB.w("Function", ABB.D("Day is not a valid value.", new object[0]), new object[0]);
			}
			int hour = -1;
			try
			{
				hour = ud.E.lf(args[3], 0);
			}
			catch (Exception)
			{
				throw ABB.w("Function", ABB.D("Hour is not a valid value.", new object[0]), new object[0]);
			}
			int minute = -1;
			try
			{
				minute = ud.E.lf(args[4], 0);
			}
			catch (Exception)
			{
				throw ABB.w("Function", ABB.D("Minutes is not a valid value.", new object[0]), new object[0]);
			}
			int second = -1;
			try
			{
				second = ud.E.lf(args[5], 0);
			}
			catch (Exception)
			{
				throw ABB.w("Function", ABB.D("Seconds is not a valid value.", new object[0]), new object[0]);
			}
			int fraction = -1;
			try
			{
				fraction = ud.E.lf(args[6], 0);
			}
			catch (Exception)
			{
				throw ABB.w("Function", ABB.D("Fraction is not valid.", new object[0]), new object[0]);
			}
			int precision = -1;
			try
			{
				precision = ud.E.lf(args[7], 0);
			}
			catch (Exception)
			{
				throw ABB.w("Function", ABB.D("Precision parameter is not valid.", new object[0]), new object[0]);
			}

			// Negative precision is rejected here, so the precision <= 0 branch below only ever
			// sees 0.
			if (precision < 0)
			{
				throw ABB.w("Function", ABB.D("Precision parameter is not valid.", new object[0]), new object[0]);
			}

			String frac = "" + fraction;
			// The fraction text is padded with zeros or cut to exactly precision digits: fraction
			// 5 with precision 3 gives "500", fraction 12345 with precision 2 gives "12", and
			// precision 0 gives an empty string.
			if (precision > frac.Length)
			{
				int prec = precision - frac.Length;
				// The body runs before the test; this branch needs precision above the length, so
				// prec starts at 1 or more and exactly prec zeros are appended.
				while (true)
				{
					frac += "0";
					prec--;
					if (!(prec > 0)) break;
				}
			}
			else if (precision <= 0)
				frac = "";
			else
				frac = frac.Substring(0, precision);

			long fraction2 = 0;
			// Any error converting the scaled text leaves fraction2 at 0.
			try
			{
				fraction2 = ud.E.lf(frac, 0);
			}
			catch (Exception)
			{
			}

			// Range checks come after the fraction work, so a bad precision is reported before a
			// bad month or day.
			if (year < 0)
			{
				throw ABB.w("Function", ABB.D("Year is not a valid value.", new object[0]), new object[0]);
			}

			if (month < 1 || month > 12)
			{
				throw ABB.w("Function", ABB.D("Month is not a valid value.", new object[0]), new object[0]);
			}

			if (day < 1 || day > 31)
			{
				throw ABB.w("Function", ABB.D("Day is not a valid value.", new object[0]), new object[0]);
			}

			if (hour < 0 || hour > 23)
			{
				throw ABB.w("Function", ABB.D("Hour is not a valid value.", new object[0]), new object[0]);
			}

			if (minute < 0 || minute > 59)
			{
				throw ABB.w("Function", ABB.D("Minutes is not a valid value.", new object[0]), new object[0]);
			}

			if (second < 0 || second > 59)
			{
				throw ABB.w("Function", ABB.D("Seconds is not a valid value.", new object[0]), new object[0]);
			}

			if (fraction2 < 0)
			{
				throw ABB.w("Function", ABB.D("Fraction is not valid.", new object[0]), new object[0]);
			}

			fT dt = new fT(year, month, day, hour, minute, second);
			dt.x(fraction2);

			return dt;
		}
	}
}
