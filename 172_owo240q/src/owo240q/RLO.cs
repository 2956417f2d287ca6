using System;

namespace owo240q
{
	/*========================================================================
	 *	This class replaces one-argument DATE_TRUNC(x) with DATE_TRUNC('day', x).
	 *=======================================================================*/
	internal sealed class RLO : eDX
	{
		private static String functionName = "DATE_TRUNC";

		
		//	This method makes the equivalent function.
		public eYO Hk(eYf expression)
		{
			eYu call = (eYu)expression;
			eYi<eYO> arguments = call.q();
			eYi<eYO> newArguments = new eYi<eYO>();

			newArguments.Add(new ezB("day"));
			newArguments.Add(arguments.J(0));

			// The name and other properties are kept, and only the arguments change. So
			// DATE_TRUNC(x) becomes DATE_TRUNC('day', x).
			eYO result = new eYu(call.T(), call.b(), newArguments, ((eYf)call).m(), call.w());

			return result;
		}

		//	This method tests to see if a FunctionCall object represents the
		//	specific function that is being targeted.
		public bool Hg(eYf expression)
		{
			bool matches;

			// Exactly one argument is required. The two-argument form already has its unit.
			if (!(expression is eYu) || !JQ.IM(functionName, expression.T()) || !(((eYu)expression).q().R() == 1))
			{
				matches = false;
			}
			else
			{
				matches = true;
			}

			return matches;
		}
	}
}
