/*
 * Cotangent as cosine over sine, passed through F; at 0 the sine is 0, so the quotient is positive
 * infinity.
 */
using System;

using drarozo;

namespace drarozo
{
	/// <summary>
	/// Summary description for CotFunction.
	/// </summary>
	internal class CotFunction : ud
	{
		public CotFunction()
			: base("COT", 8, 1, 1)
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
				double dblValue = ud.E.lv(args[0], 0);

				return F(Math.Cos(dblValue) / Math.Sin(dblValue));
			}
		}
	}
}
