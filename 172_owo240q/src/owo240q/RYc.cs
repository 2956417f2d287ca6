namespace owo240q
{
	/*========================================================================
	 *	This class replaces NOW() with CURRENT_TIMESTAMP.
	 *=======================================================================*/
	internal sealed class RYc : eDX
	{
		
		//	This method makes the equivalent function.
		public eYO Hk(eYf expression)
		{
			eYu call = (eYu)expression;
			eYO result;

			if (expression.m())
			{
				result = new eYu("CURRENT_TIMESTAMP", call.b(), call.q());
			}
			else
			{
				result = new eYu("CURRENT_TIMESTAMP", call.q());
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

				// Only NOW() with no arguments is matched, and the name check ignores case.
				matches = JQ.IM("NOW", call.T()) && 0 == call.q().R();
			}

			return matches;
		}
	}
}
