/*
 * Turns a two-argument ATAN2 call into ATN2 with the same h() value and arguments; m is set so nb
 * matches ATAN2, and other arities come back unchanged.
 */
using ruo220N;

namespace ruo220N
{
	internal sealed class Atan2FunctionHandler : SqlFunctionHandler
	{
		private string functionName = "ATAN2";

		public Atan2FunctionHandler()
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
				result = new RwX("ATN2", expression.h(), args);
			}
			else
			{
				result = base.nS(expression);
			}
			return result;
		}
	}
}
