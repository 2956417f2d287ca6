/*
 * Returns 1 if the second argument's text occurs in the first, else 0; U on the first gives 0, a
 * missing second throws.
 */
using System;

using drarozo;

namespace drarozo
{
	/// <summary>
	/// Summary description for ContainsFunction.
	/// </summary>
	internal class ContainsFunction : ud
	{
		public ContainsFunction()
			: base("CONTAINS", 11, 1, 3)
		{
		}
		public override object Ha(GBr driver, object[] args)
		{
			o(args);
			if (U(args[0]))
			{
				return 0;
			}
			else
			{
				if (args.Length < 2 || U(args[1]))
				{
					throw ABB.w("Function", ABB.D("The parameter is not a valid value.", new object[0]), new object[0]);
				}
				string s = ud.E.ln(args[0], null);
				string p = ud.E.ln(args[1], null);

				// An empty pattern gives IndexOf 0, so the result is 1.
				return (s.IndexOf(p) < 0) ? 0 : 1;
			}
		}
	}
}
