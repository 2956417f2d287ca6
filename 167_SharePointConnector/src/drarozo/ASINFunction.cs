/*
 * Arc sine of one argument, passed through F; Math.Asin yields NaN for values outside [-1, 1], and
 * that NaN reaches F unchanged.
 */
using System;

using drarozo;

namespace drarozo
{
	/// <summary>
	/// Summary description for ASINFunction.
	/// </summary>
	internal class AsinFunction : ud
	{
		public AsinFunction()
			: base("ASIN", 8, 1, 1)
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
				double x = ud.E.lv(args[0], 0);

				return F(Math.Asin(x));
			}
		}
	}
}
