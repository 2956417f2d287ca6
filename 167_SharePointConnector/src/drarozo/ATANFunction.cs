/*
 * AtanFunction returns the arc tangent of one argument through F, while Atan2Function takes two
 * arguments and hands them unchanged to an Atn2Function it creates in its constructor, returning
 * that result.
 */
using System;

using drarozo;

namespace drarozo
{
	/// <summary>
	/// Summary description for ATANFunction.
	/// </summary>
	internal class AtanFunction : ud
	{
		public AtanFunction()
			: base("ATAN", 8, 1, 1)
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

				return F(Math.Atan(x));
			}
		}
	}
	/// <summary>
	/// Summary description for ATAN2Function.
	/// </summary>
	internal class Atan2Function : ud
	{
		private Atn2Function atn2;
		public Atan2Function()
			: base("ATAN2", 8, 2, 2)
		{
			atn2 = new Atn2Function();
		}

		public override object Ha(GBr driver, object[] args)
		{
			object o = atn2.Ha(driver, args);
			return o;
		}
	}
}
