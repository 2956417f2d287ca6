/*
 * Rewrites four-argument INSERT(source, start, length, replacement) as CONCAT(head, replacement,
 * tail), where head is SUBSTRING(source, 1, a kind-2 combination of start and 1) and tail starts
 * at a kind-1 combination of start and length; other arities return unchanged.
 */
using ruo220N;

namespace ruo220N
{
	internal sealed class InsertFunctionHandler : SqlFunctionHandler
	{
		private string functionName = "INSERT";

		public InsertFunctionHandler()
		{
			this.m = this.functionName;
		}

		public override RYH nS(RYM expression)
		{
			RYt<RYH> args = ((RwX)expression).s();
			bool flag = args.P() == 4;
			RYH result;
			if (flag)
			{
				RYH source = args.h(0);
				RYH start = args.h(1);
				RYH length = args.h(2);
				RYH replacement = args.h(3);
				RYt<RYH> headArgs = new RYt<RYH>(3);
				headArgs.Add(source);
				headArgs.Add(new RkM((Rke)4, "1"));
				headArgs.Add(new ROX((ROt)2, start, new RkM((Rke)4, "1")));
				RwX head = new RwX("SUBSTRING", headArgs);
				RYt<RYH> tailArgs = new RYt<RYH>(2);
				tailArgs.Add(source);
				tailArgs.Add(new ROX((ROt)1, start, length));
				// tail has no length argument, the two-argument form that SubstringFunctionHandler
				// expands when it is applied.
				RwX tail = new RwX("SUBSTRING", tailArgs);
				RYt<RYH> concatArgs = new RYt<RYH>(3);
				concatArgs.Add(head);
				concatArgs.Add(replacement);
				concatArgs.Add(tail);
				result = new RwX("CONCAT", expression.h(), concatArgs);
			}
			else
			{
				result = base.nS(expression);
			}
			return result;
		}
	}
}
