/*
 * Returns the absolute value of its argument, keeping int, double, long and float in their own
 * type; any other value goes through ud.E.lv to a double.
 */
using System;

using drarozo;

namespace drarozo
{
	/// <summary>
	/// Summary description for ABSFunction.
	/// </summary>
	internal class AbsFunction : ud
	{
		public AbsFunction()
			: base("ABS", -99, 1, 1)
		{
		}

		public override object Ha(GBr driver, object[] args)
		{
			o(args);
			if (U(args[0]))
			{
				return null;
			}
			else
			{
				object o = args[0];

				if (o is int)
				{
					// Math.Abs throws OverflowException on int.MinValue.
					return Math.Abs((int)o);
				}
				else if (o is double)
				{
					return Math.Abs((double)o);
				}
				else if (o is long)
				{
					return Math.Abs((long)o);
				}
				else if (o is float)
				{
					return Math.Abs((float)o);
				}
				else
				{
					double x = ud.E.lv(args[0], 0);
					return Math.Abs(x);
				}
			}
		}
	}
}
