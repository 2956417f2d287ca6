/*
 * Turns an integer code from 0 to 255 into a one-character string, e.g. 65 gives "A"; codes
 * outside that range give null.
 */
using drarozo;

namespace drarozo
{
	/// <summary>
	/// Summary description for CharFunction.
	/// </summary>
	internal class CharFunction : ud
	{
		public CharFunction()
			: base("CHAR", 16, 1, 1)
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
				int d = ud.E.lf(args[0], -1);

				if (d < 0 || d > 255)
				{
					return null;
				}
				else
				{
					return ((char)d).ToString();
				}
			}
		}
	}
}
