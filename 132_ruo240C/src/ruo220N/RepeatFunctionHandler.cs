/*
 * Renames two-argument REPEAT to REPLICATE, passing the argument list and h() through; m lets nb
 * match REPEAT, and other arities return unchanged.
 */
using ruo220N;

namespace ruo220N
{
	internal sealed class RepeatFunctionHandler : SqlFunctionHandler
	{
		private string functionName = "REPEAT";

		public RepeatFunctionHandler()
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
				result = new RwX("REPLICATE", expression.h(), args);
			}
			else
			{
				result = base.nS(expression);
			}
			return result;
		}
	}
}
