/*
 * Rewrites TRUNC(x) or TRUNC(x, d) as ROUND(x, d, 1), with 0 for a missing d; SQL Server's ROUND
 * truncates when its third argument is nonzero, so TRUNC(2.78) becomes ROUND(2.78, 0, 1), giving
 * 2.00. Other arities return unchanged.
 */
using ruo220N;

namespace ruo220N
{
	internal sealed class TruncFunctionHandler : SqlFunctionHandler
	{
		private string functionName = "TRUNC";

		public TruncFunctionHandler()
		{
			this.m = this.functionName;
		}

		public override RYH nS(RYM expression)
		{
			RYt<RYH> args = ((RwX)expression).s();
			bool flag = args.P() == 1 || args.P() == 2;
			RYH result;
			if (flag)
			{
				RYt<RYH> newArgs = new RYt<RYH>(args.P());
				newArgs.Add(args.h(0));
				flag = (args.P() == 1);
				if (flag)
				{
					newArgs.Add(new RkM((Rke)4, "0"));
				}
				else
				{
					newArgs.Add(args.h(1));
				}
				newArgs.Add(new RkM((Rke)4, "1"));
				result = new RwX("ROUND", expression.h(), newArgs);
			}
			else
			{
				result = base.nS(expression);
			}
			return result;
		}
	}
}
