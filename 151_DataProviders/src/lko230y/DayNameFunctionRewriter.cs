/*
 * Rewrites DAYNAME when h() of the R() list is 1 into DATE_FORMAT of that element and 'EEEE', the
 * Spark datetime pattern for the full weekday name; other calls are kept.
 */
namespace lko230y
{
	internal sealed class DayNameFunctionRewriter : FunctionRewriter
	{
		private string name = "DAYNAME";

		public DayNameFunctionRewriter()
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
				formatArgs.Add(new FiF(FiB.N, "EEEE"));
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
