/*
 * A zero-argument CURRENT_DATE becomes CAST(GETDATE() AS date): GETDATE reuses the empty argument
 * list, the target type is a kind-0 literal, and h() is kept; calls with arguments return
 * unchanged.
 */
using ruo220N;

namespace ruo220N
{
	internal sealed class CurrentDateFunctionHandler : SqlFunctionHandler
	{
		private string functionName = "CURRENT_DATE";

		public CurrentDateFunctionHandler()
		{
			this.m = this.functionName;
		}

		public override RYH nS(RYM expression)
		{
			RYt<RYH> args = ((RwX)expression).s();
			bool flag = args.P() == 0;
			RYH result;
			if (flag)
			{
				RYt<RYH> newArgs = new RYt<RYH>(2);
				newArgs.Add(new RwX("GETDATE", args));
				newArgs.Add(new RkM((Rke)0, "date"));
				result = new RwX("CAST", expression.h(), newArgs);
			}
			else
			{
				result = base.nS(expression);
			}
			return result;
		}
	}
}
