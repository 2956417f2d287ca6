/*
 * Rewrites TRUNCATE with one or two elements in the R() list into ROUND(value FVm.D (0.5 FVm.F
 * POWER(10, digits)), digits); other counts keep the call.
 */
using lko230y;

namespace lko230y
{
	internal sealed class TruncateFunctionRewriter : FunctionRewriter
	{
		private string name = "TRUNCATE";

		public TruncateFunctionRewriter()
		{
			this.FunctionName = this.name;
		}

		public override Fcl Yf(FcT call)
		{
			FcD<Fcl> args = ((FQk)call).R();
			bool target = args.h() != 2 && !(args.h() == 1);
			Fcl result;
			if (!target)
			{
				Fcl value = args.m(0);
				// With h() of 1, digits is the literal 0, so the built POWER(10, 0) is 1 and ROUND
				// gets 0 as its second argument.
				Fcl digits = (args.h() == 1) ? new FiF(FiB.S, "0") : args.m(1);
				FcD<Fcl> powerArgs = new FcD<Fcl>(2);
				powerArgs.Add(new FiF(FiB.S, "10"));
				powerArgs.Add(digits);
				FQk power = new FQk("POWER", powerArgs);
				FVk shifted = new FVk(FVm.D, value, new FVk(FVm.F, new FiF(FiB.S, "0.5"), power));
				FcD<Fcl> roundArgs = new FcD<Fcl>(2);
				roundArgs.Add(shifted);
				roundArgs.Add(digits);
				result = new FQk("ROUND", call.F(), roundArgs);
			}
			else
			{
				result = base.Yf(call);
			}
			return result;
		}
	}
}
