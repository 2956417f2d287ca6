/*
 * Rewrites a CURTIME call into a CURRENT_TIME call. fY accepts only an OLB that A matches, or one
 * named CURTIME whose D().B() is 0. ft builds the new OLB from the old one's D(), and adds L()
 * when k() is true.
 */
namespace fi240Q
{
	internal sealed class COA : FOQ , OAI
	{
		public OYx ft(OYZ expression)
		{
			OLB function = (OLB)expression;
			OYx replacement;
			bool plain = !function.k();
			if (!plain)
			{
				replacement = new OLB("CURRENT_TIME", function.L(), function.D());
			}
			else
			{
				replacement = new OLB("CURRENT_TIME", function.D());
			}
			return replacement;
		}

		public bool fY(OYZ expression)
		{
			OLB function;
			bool matches;
			bool isFunction = expression is OLB;
			if (!isFunction)
			{
				matches = false;
			}
			else
			{
				function = (OLB)expression;
				matches = A("CURTIME", expression) || (jF.on(function.C(), "CURTIME") && function.D().B() == 0);
			}
			return matches;
		}
	}
}
