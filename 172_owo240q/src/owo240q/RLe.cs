namespace owo240q
{
	/*========================================================================
	 *	This class replaces LOCATE with POSITION.
	 *=======================================================================*/
	internal sealed class RLe : eDX
	{
		
		//	This method makes the equivalent function.
		public eYO Hk(eYf expression)
		{
			eYu call = (eYu)expression;
			eYO result;

			if (expression.m())
			{
				result = new eYu("POSITION", call.b(), call.q());
			}
			else
			{
				result = new eYu("POSITION", call.q());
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

				// Two or three arguments are accepted, and they are passed to POSITION in the same
				// order.
				matches = JQ.IM("LOCATE", call.T()) && (2 == call.q().R() || 3 == call.q().R());
			}

			return matches;
		}
	}
}
