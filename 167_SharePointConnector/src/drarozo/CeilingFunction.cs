/*
 * Rounds its argument up to the next whole number and returns it as an int via lf, e.g. 2.1 gives
 * 3 and -2.1 gives -2.
 */
using System;

using drarozo;

namespace drarozo
{
	/// <summary>
	/// Summary description for CeilingFunction.
	/// </summary>
	internal class CeilingFunction : ud
	{
		public CeilingFunction()
			: base("CEILING", 11, 1, 255)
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

				return ud.E.lf(Math.Ceiling(x), 0);
			}
		}
	}
}
