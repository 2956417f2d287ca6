/*
 * Passes the first argument to Math.Atan2 as y and the second as x, so ATN2(1, 1) gives π/4, about
 * 0.785, before F.
 */
using System;

using drarozo;

namespace drarozo
{
	/// <summary>
	/// Summary description for ATN2Function.
	/// </summary>
	internal class Atn2Function : ud
	{
		public Atn2Function()
			: base("ATN2", 8, 2, 2)
		{
		}

		public override object Ha(GBr driver, object[] args)
		{
			o(args);
			if (U(args[0]) || U(args[1]))
			{
				return null;
			}
			else
			{
				double x = ud.E.lv(args[0], 0);
				double y = ud.E.lv(args[1], 0);

				return F(Math.Atan2(x, y));
			}
		}
	}
}
