/*
 * Rewrites CURTIME calls: when h() of the R() list is 0, the call becomes an FQE of call.F() and
 * the literal from CurrentTimeFunctionRewriter.CurrentTimeLiteral; otherwise it is kept.
 */
namespace lko230y
{
	internal sealed class CurTimeFunctionRewriter : FunctionRewriter
	{
		private string name = "CURTIME";

		public CurTimeFunctionRewriter()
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
				result = new FQE(call.F(), CurrentTimeFunctionRewriter.CurrentTimeLiteral());
			}
			else
			{
				result = base.Yf(call);
			}
			return result;
		}
	}
}
