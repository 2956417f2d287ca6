namespace owo240q
{
	/*========================================================================
	 *	This class replaces CHAR_LENGTH and CHARACTER_LENGTH with LENGTH.
	 *=======================================================================*/
	internal sealed class RYL : eDX
	{
		
		//	This method makes the equivalent function.
		public eYO Hk(eYf expression)
		{
			eYu call = (eYu)expression;
			eYO result;

			if (expression.m())
			{
				result = new eYu("LENGTH", call.b(), call.q());
			}
			else
			{
				result = new eYu("LENGTH", call.q());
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

				// Either name with exactly one argument is rewritten, and the argument is kept as
				// it is.
				matches = (JQ.IM("CHAR_LENGTH", call.T()) ||  JQ.IM("CHARACTER_LENGTH", call.T())) && 1 == call.q().R();
			}

			return matches;
		}
	}
}
