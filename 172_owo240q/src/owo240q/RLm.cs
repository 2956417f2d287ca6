using System;

namespace owo240q
{
	/*========================================================================
	 *	This class replaces CEILING with CEIL.
	 *=======================================================================*/
	internal sealed class RLm : eDX
	{
		private static String functionName = "CEILING";

		
		//	This method makes the equivalent function.
		public eYO Hk(eYf expression)
		{
			eYu call = (eYu)expression;
			eYO result;

			if (expression.m())
			{
				result = new eYu("CEIL", call.b(), call.q());
			}
			else
			{
				result = new eYu("CEIL", call.q());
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

				// Only single-argument CEILING matches, and its argument carries over unchanged
				// into CEIL.
				matches = JQ.IM(functionName, call.T()) && 1 == call.q().R();
			}

			return matches;
		}
	}
}
