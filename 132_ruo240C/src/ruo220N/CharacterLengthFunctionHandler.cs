/*
 * Rewrites a one-argument CHARACTER_LENGTH call into LEN(REPLACE(arg, SPACE(1), CHAR(95))) with
 * the original h(); any other argument count falls through to the base, which returns the node as
 * given.
 */
using ruo220N;

namespace ruo220N
{
	internal sealed class CharacterLengthFunctionHandler : SqlFunctionHandler
	{
		private string functionName = "CHARACTER_LENGTH";

		public CharacterLengthFunctionHandler()
		{
			this.m = this.functionName;
		}

		public override RYH nS(RYM expression)
		{
			RYt<RYH> args = ((RwX)expression).s();
			bool flag = args.P() == 1;
			RYH result;
			if (flag)
			{
				// LEN(REPLACE(s, SPACE(1), CHAR(95))) counts characters, trailing blanks included,
				// where DATALENGTH counts bytes.
				RYt<RYH> spaceArgs = new RYt<RYH>(1);
				// For a value such as 'ab  ', each trailing blank becomes CHAR(95) before LEN
				// runs, so the result is 4 and not 2.
				spaceArgs.Add(new RkM((Rke)4, "1"));
				RYt<RYH> charArgs = new RYt<RYH>(1);
				charArgs.Add(new RkM((Rke)4, "95"));
				RYt<RYH> replaceArgs = new RYt<RYH>(3);
				replaceArgs.Add(args.h(0));
				replaceArgs.Add(new RwX("SPACE", spaceArgs));
				replaceArgs.Add(new RwX("CHAR", charArgs));
				RYt<RYH> lengthArgs = new RYt<RYH>(1);
				lengthArgs.Add(new RwX("REPLACE", replaceArgs));
				result = new RwX("LEN", expression.h(), lengthArgs);
			}
			else
			{
				result = base.nS(expression);
			}
			return result;
		}
	}
}
