namespace owo240q
{
	/*========================================================================
	 *	This class replaces CURTIME() with CURRENT_TIME.
	 *=======================================================================*/
	internal sealed class RYY : eDX
	{
		
		//	This method makes the equivalent function.
		public eYO Hk(eYf expression)
		{
			eYu call = (eYu)expression;
			eYO result;

			if (expression.m())
			{
				result = new eYu("CURRENT_TIME", call.b(), call.q());
			}
			else
			{
				result = new eYu("CURRENT_TIME", call.q());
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

				// Only zero-argument CURTIME matches. With any argument it is left unchanged.
				matches = JQ.IM("CURTIME", call.T()) && 0 == call.q().R();
			}

			return matches;
		}
	}
}
