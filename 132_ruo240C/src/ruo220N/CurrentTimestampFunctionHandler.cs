/*
 * Replaces a zero-argument CURRENT_TIMESTAMP with an RYa node pairing h() with a kind-0 literal of
 * the bare name; calls with arguments pass through unchanged.
 */
using ruo220N;

namespace ruo220N
{
	internal sealed class CurrentTimestampFunctionHandler : SqlFunctionHandler
	{
		private string functionName = "CURRENT_TIMESTAMP";

		public CurrentTimestampFunctionHandler()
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
				result = new RYa(expression.h(), new RkM((Rke)0, this.functionName));
			}
			else
			{
				result = base.nS(expression);
			}
			return result;
		}
	}
}
