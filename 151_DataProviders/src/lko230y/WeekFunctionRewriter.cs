/*
 * Renames WEEK calls whose R() list has h() of 1 to WEEKOFYEAR, keeping call.F() and the same
 * list; calls with any other h() are returned unchanged.
 */
using lko230y;

namespace lko230y
{
	internal sealed class WeekFunctionRewriter : FunctionRewriter
	{
		private string name = "WEEK";

		public WeekFunctionRewriter()
		{
			this.FunctionName = this.name;
		}

		public override Fcl Yf(FcT call)
		{
			FcD<Fcl> args = ((FQk)call).R();
			bool target = !(args.h() == 1);
			Fcl result;
			if (!target)
			{
				result = new FQk("WEEKOFYEAR", call.F(), args);
			}
			else
			{
				result = base.Yf(call);
			}
			return result;
		}
	}
}
