/*
 * Rewrites MONTHNAME when h() of the R() list is 1 into DATE_FORMAT of that element and 'MMMM',
 * the Spark datetime pattern for the full month name; other calls are kept.
 */
using lko230y;

namespace lko230y
{
	internal sealed class MonthNameFunctionRewriter : FunctionRewriter
	{
		private string name = "MONTHNAME";

		public MonthNameFunctionRewriter()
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
				FcD<Fcl> formatArgs = new FcD<Fcl>(2);
				formatArgs.Add(args.m(0));
				formatArgs.Add(new FiF(FiB.N, "MMMM"));
				result = new FQk("DATE_FORMAT", call.F(), formatArgs);
			}
			else
			{
				result = base.Yf(call);
			}
			return result;
		}
	}
}
