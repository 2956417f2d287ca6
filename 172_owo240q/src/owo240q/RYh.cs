namespace owo240q
{
	/*========================================================================
	 *	This class replaces CURDATE() with CURRENT_DATE.
	 *=======================================================================*/
	internal sealed class RYh : eDX
	{
		
		//	This method makes the equivalent function.
		public eYO Hk(eYf expression)
		{
			eYu call = (eYu)expression;
			eYO result;

			// The m() flag decides whether b() is passed on with the arguments. This pattern is
			// shared by all the function rewrites.
			if (expression.m())
			{
				result = new eYu("CURRENT_DATE", call.b(), call.q());
			}
			else
			{
				result = new eYu("CURRENT_DATE", call.q());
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

				// Only the zero-argument form is replaced.
				matches = JQ.IM("CURDATE", call.T()) && 0 == call.q().R();
			}

			return matches;
		}
	}
}
