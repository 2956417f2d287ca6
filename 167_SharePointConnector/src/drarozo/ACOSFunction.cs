/*
 * Arc cosine of one argument, returned through F; inputs outside [-1, 1] give null instead of the
 * NaN Math.Acos would yield.
 */
using System;

using drarozo;

namespace drarozo
{
	/// <summary>
	/// Summary description for ACOSFunction.
	/// </summary>
	internal class AcosFunction : ud
	{
		public AcosFunction()
			: base("ACOS", 8, 1, 1)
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
				double x = ud.E.lv(args[0], -2);

				if (-1 > x || x > 1)
				{
					return null;
				}
				else
				{
					return F(Math.Acos(x));
				}
			}
		}
	}
}
