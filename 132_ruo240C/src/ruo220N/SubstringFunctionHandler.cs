/*
 * Rewrites two-argument SUBSTRING(s, start) to SUBSTRING(s, start, LEN(s)), placing the same
 * first-argument node inside LEN and first; SUBSTRING('hello', 3) becomes SUBSTRING('hello', 3,
 * 5), giving 'llo'. Other arities return unchanged.
 */
using ruo220N;

namespace ruo220N
{
	internal sealed class SubstringFunctionHandler : SqlFunctionHandler
	{
		private string functionName = "SUBSTRING";

		public SubstringFunctionHandler()
		{
			this.m = this.functionName;
		}

		public override RYH nS(RYM expression)
		{
			RYt<RYH> args = ((RwX)expression).s();
			bool flag = args.P() == 2;
			RYH result;
			if (flag)
			{
				RYt<RYH> newArgs = new RYt<RYH>(3);
				RYt<RYH> lengthArgs = new RYt<RYH>(1);
				lengthArgs.Add(args.h(0));
				RwX length = new RwX("LEN", lengthArgs);
				newArgs.Add(args.h(0));
				newArgs.Add(args.h(1));
				newArgs.Add(length);
				result = new RwX("SUBSTRING", expression.h(), newArgs);
			}
			else
			{
				result = base.nS(expression);
			}
			return result;
		}
	}
}
