using System;

namespace owo240q
{
	/*========================================================================
	 *	This class replaces UCASE with UPPER.
	 *=======================================================================*/
	internal sealed class RLB : eDX
	{
		private static String functionName = "UCASE";

		
		//	This method makes the equivalent function.
		public eYO Hk(eYf expression)
		{
			eYu call = (eYu)expression;
			eYO result;

			if (expression.m())
			{
				result = new eYu("UPPER", call.b(), call.q());
			}
			else
			{
				result = new eYu("UPPER", call.q());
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

				// Only UCASE with exactly one argument matches, compared against the static name
				// without regard to case.
				matches = JQ.IM(functionName, call.T()) && 1 == call.q().R();
			}

			return matches;
		}
	}
}
