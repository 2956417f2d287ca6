/*
 * Renames one-argument UCASE to UPPER with the same arguments and h(); m makes nb match UCASE, and
 * other arities pass back unchanged.
 */
using ruo220N;

namespace ruo220N
{
	internal sealed class UpperFunctionHandler : SqlFunctionHandler
	{
		private string functionName = "UCASE";

		public UpperFunctionHandler()
		{
			this.m = this.functionName;
		}

		public override RYH nS(RYM expression)
		{
			RYt<RYH> args = ((RwX)expression).s();
			bool flag = args.P() == 1;
			RYH result;
			if (flag)
			{
				result = new RwX("UPPER", expression.h(), args);
			}
			else
			{
				result = base.nS(expression);
			}
			return result;
		}
	}
}
