/*
 * Cosine of one argument in radians; unlike the other trigonometric functions here it returns
 * Math.Cos directly without passing through F.
 */
using System;

using drarozo;

namespace drarozo
{
	/// <summary>
	/// Summary description for CosFunction.
	/// </summary>
	internal class CosFunction : ud
	{
		public CosFunction()
			: base("COS", 8, 1, 1)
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

				return Math.Cos(dblValue);
			}
		}
	}
}
