/*
 * Derives from RiF: gy accepts any RwX whose name matches MOD through Sc.Cf, and gT turns two
 * arguments into a kind-5 ROX inside an ROU, passing null instead of h() when context.u is (ReV)3;
 * other arities go to base.nS.
 */
using ruo220N;

namespace ruo220N
{
	internal sealed class ModFunctionHandler : RiF
	{
		private string functionName = "MOD";

		public override RYH gT(RYM expression, RiY context)
		{
			RYt<RYH> args = ((RwX)expression).s();
			bool flag = args.P() == 2;
			RYH result;
			if (flag)
			{
				ROX modulo = new ROX((ROt)5, args.h(0), args.h(1));
				result = new ROU((context.u == (ReV)3) ? null : expression.h(), modulo);
			}
			else
			{
				result = base.nS(expression);
			}
			return result;
		}

		public override bool gy(RYM expression, RiY context)
		{
			bool result;
			bool flag = expression is RwX;
			if (flag)
			{
				result = Sc.Cf(expression.G(), this.functionName);
			}
			else
			{
				result = false;
			}
			return result;
		}
	}
}
