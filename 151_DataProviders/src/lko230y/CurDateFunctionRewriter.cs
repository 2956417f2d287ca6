/*
 * Rewrites CURDATE calls: when h() of the R() list is 0, the call becomes an FQk named
 * CURRENT_DATE with the same call.F() and list; otherwise the call is returned unchanged.
 */
using lko230y;

namespace lko230y
{
	internal sealed class CurDateFunctionRewriter : FunctionRewriter
	{
		private string name = "CURDATE";

		public CurDateFunctionRewriter()
		{
			this.FunctionName = this.name;
		}

		public override Fcl Yf(FcT call)
		{
			FcD<Fcl> args = ((FQk)call).R();
			bool target = !(args.h() == 0);
			Fcl result;
			if (!target)
			{
				result = new FQk("CURRENT_DATE", call.F(), args);
			}
			else
			{
				result = base.Yf(call);
			}
			return result;
		}
	}
}
