/*
 * Maps LOCATE with two or three arguments to CHARINDEX, passing the arguments in their given order
 * with the original h(); any other count returns the node as it came.
 */
using ruo220N;

namespace ruo220N
{
	internal sealed class LocateFunctionHandler : SqlFunctionHandler
	{
		private string functionName = "LOCATE";

		public LocateFunctionHandler()
		{
			this.m = this.functionName;
		}

		public override RYH nS(RYM expression)
		{
			RYt<RYH> args = ((RwX)expression).s();
			bool flag = args.P() == 2 || args.P() == 3;
			RYH result;
			if (flag)
			{
				result = new RwX("CHARINDEX", expression.h(), args);
			}
			else
			{
				result = base.nS(expression);
			}
			return result;
		}
	}
}
