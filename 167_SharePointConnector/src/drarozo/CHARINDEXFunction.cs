/*
 * Hands the second argument as the text and the first as the pattern, plus an optional third
 * argument, to one static BJE shared by every instance, then turns its string answer into an int
 * with -1 as the fallback.
 */
using drarozo;

namespace drarozo
{
	/// <summary>
	/// Summary description for CharIndexFunction.
	/// </summary>
	internal class CharIndexFunction : ud
	{
		private static BJE index = new BJE();

		public CharIndexFunction()
			: base("CHARINDEX", 11, 2, 3)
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
				string x = ud.E.ln(args[1], null);
				string p = ud.E.ln(args[0], null);

				if (x.Length == 0 || p.Length == 0)
				{
					return -1;
				}
				else
				{
					string idx;
					if (args.Length == 2)
						idx = index.lS(x, new string[] { p });
					else
						idx = index.lS(x, new string[] { p, ud.E.ln(args[2], null) });

					return ud.E.lf(idx, -1);
				}
			}
		}
	}
}
