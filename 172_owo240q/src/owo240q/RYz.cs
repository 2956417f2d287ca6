namespace owo240q
{
	/*========================================================================
	 *	This class replaces LCASE with LOWER.
	 *=======================================================================*/
	internal sealed class RYz : eDX
	{
		
		//	This method makes the equivalent function.
		public eYO Hk(eYf expression)
		{
			eYu call = (eYu)expression;
			eYO result;

			if (expression.m())
			{
				result = new eYu("LOWER", call.b(), call.q());
			}
			else
			{
				result = new eYu("LOWER", call.q());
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

				// Only the one-argument LCASE is matched. Other arities are left for the database
				// to reject or handle.
				matches = JQ.IM("LCASE", call.T()) && 1 == call.q().R();
			}

			return matches;
		}
	}
}
