/*
 * Rewrites CURRENT_TIME the same way CurTimeFunctionRewriter does and holds CurrentTimeLiteral,
 * the literal builder both rewriters share.
 */
namespace lko230y
{
	internal sealed class CurrentTimeFunctionRewriter : FunctionRewriter
	{
		private string name = "CURRENT_TIME";

		public CurrentTimeFunctionRewriter()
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

		public static FiF CurrentTimeLiteral()
		{
			// The namespace qualifier is needed because inside this class the inherited method YE
			// would hide the type YE.
			YE provider = lko230y.YE.B();
			string value = provider.sp("");
			FiF result = new FiF(FiB.N, value);
			return result;
		}
	}
}
