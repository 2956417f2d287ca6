/*
 * Rewrites INSERT when h() of the R() list is 4 into a CONCAT of three parts and keeps calls with
 * any other h().
 */
using lko230y;

namespace lko230y
{
	internal sealed class InsertFunctionRewriter : FunctionRewriter
	{
		private string name = "INSERT";

		public InsertFunctionRewriter()
		{
			this.FunctionName = this.name;
		}

		public override Fcl Yf(FcT call)
		{
			FcD<Fcl> args = ((FQk)call).R();
			bool target = !(args.h() == 4);
			Fcl result;
			if (!target)
			{
				Fcl source = args.m(0);
				Fcl start = args.m(1);
				Fcl length = args.m(2);
				Fcl replacement = args.m(3);
				FcD<Fcl> headArgs = new FcD<Fcl>(3);
				headArgs.Add(source);
				headArgs.Add(new FiF(FiB.S, "1"));
				// The first part is SUBSTR of the first element from literal 1 over FVm.D of the
				// second element and 1; the fourth element follows, then SUBSTR from FVm.K of the
				// second and third.
				headArgs.Add(new FVk(FVm.D, start, new FiF(FiB.S, "1")));
				FQk head = new FQk("SUBSTR", headArgs);
				FcD<Fcl> tailArgs = new FcD<Fcl>(2);
				// The same first-element object is placed in both SUBSTR lists, so it appears
				// twice in the result tree.
				tailArgs.Add(source);
				tailArgs.Add(new FVk(FVm.K, start, length));
				FQk tail = new FQk("SUBSTR", tailArgs);
				FcD<Fcl> concatArgs = new FcD<Fcl>(3);
				concatArgs.Add(head);
				concatArgs.Add(replacement);
				concatArgs.Add(tail);
				result = new FQk("CONCAT", call.F(), concatArgs);
			}
			else
			{
				result = base.Yf(call);
			}
			return result;
		}
	}
}
