/*
 * Returns the UTF-16 code of the first character of its argument as an int, e.g. "AB" gives 65 and
 * an empty string gives 0.
 */
using drarozo;

namespace drarozo
{
	/// <summary>
	/// Summary description for AsciiFunction.
	/// </summary>
	internal class AsciiFunction : ud
	{
		public AsciiFunction()
			: base("ASCII", 11, 1, 1)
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
				string s = ud.E.ln(args[0], "\0");

				return (s.Length > 0) ? s[0] : 0;
			}
		}
	}
}
