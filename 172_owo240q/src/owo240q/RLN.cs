using System;

namespace owo240q
{
	/*========================================================================
	 *	This class replaces LOG10(x) with LOG(10, x).
	 *=======================================================================*/
	internal sealed class RLN : eDX
	{
		private static String functionName = "LOG10";

		
		//	This method makes the equivalent function.
		public eYO Hk(eYf expression)
		{
			eYu call = (eYu)expression;
			eYi<eYO> arguments = new eYi<eYO>();

			// The base 10 goes first, so LOG10(x) becomes LOG(10, x). Hg guarantees exactly one
			// argument at index 0.
			arguments.Add(new mBc(mBY.INTEGER, "10"));
			arguments.Add(call.q().J(0));

			eYO result;

			if (expression.m())
			{
				result = new eYu("LOG", call.b(), arguments);
			}
			else
			{
				result = new eYu("LOG", arguments);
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

				matches = JQ.IM(functionName, call.T()) && 1 == call.q().R();
			}

			return matches;
		}
	}
}
