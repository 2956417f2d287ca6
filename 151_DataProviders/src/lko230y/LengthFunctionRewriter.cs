/*
 * Rewrites LENGTH when h() of the R() list is 1 into LENGTH(RTRIM(x)), so trailing spaces don't
 * count: 'ab  ' gives 2, not 4. Other calls are returned unchanged.
 */
using lko230y;

namespace lko230y
{
	internal sealed class LengthFunctionRewriter : FunctionRewriter
	{
		private string name = "LENGTH";

		public LengthFunctionRewriter()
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
				FQk value = new FQk("RTRIM", args);
				FcD<Fcl> lengthArgs = new FcD<Fcl>(1);
				lengthArgs.Add(value);
				result = new FQk("LENGTH", call.F(), lengthArgs);
			}
			else
			{
				result = base.Yf(call);
			}
			return result;
		}
	}
}
