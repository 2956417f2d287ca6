using System;

namespace owo240q
{
	/*========================================================================
	 *	This class replaces RAND() with RANDOM().
	 *=======================================================================*/
	internal sealed class RLG : eDX
	{
		private static String functionName = "RAND";

		
		//	This method makes the equivalent function.
		public eYO Hk(eYf expression)
		{
			eYu call = (eYu)expression;
			eYO result;

			if (expression.m())
			{
				result = new eYu("RANDOM", call.b(), call.q());
			}
			else
			{
				result = new eYu("RANDOM", call.q());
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

				// Only argument-free RAND matches. A seeded RAND(n) is not rewritten.
				matches = JQ.IM(functionName, call.T()) && 0 == call.q().R();
			}

			return matches;
		}
	}
}
