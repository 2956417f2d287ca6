using System;

namespace owo240q
{
	/*========================================================================
	 *	This class replaces one-argument LOG with LN.
	 *=======================================================================*/
	internal sealed class RLR : eDX
	{
		private static String functionName = "LOG";

		
		//	This method makes the equivalent function.
		public eYO Hk(eYf expression)
		{
			eYu call = (eYu)expression;
			eYO result;

			if (expression.m())
			{
				result = new eYu("LN", call.b(), call.q());
			}
			else
			{
				result = new eYu("LN", call.q());
			}

			return result;
		}

		//	This method tests to see if a FunctionCall object represents the
		//	specific function that is being targeted.
		public bool Hg(eYf expression)
		{
			bool matches;

			if (!(expression is eYu))
			{
				matches = false;
			}
			else
			{
				eYu call = (eYu)expression;

				// Only one-argument LOG is natural log here. The two-argument form is left as it
				// is, because its meaning already matches.
				matches = JQ.IM(functionName, call.T()) && 1 == call.q().R();
			}

			return matches;
		}
	}
}
