/*
 * Case-insensitive prefix test returning 1 or 0: both strings are upper-cased first, and a flagged
 * argument on either side gives 0 rather than null.
 */
using System;

namespace QueryEngine
{
	internal class StartsWithFunction : FunctionBase
	{
		public StartsWithFunction() : base("STARTSWITH", 11, 2, 2)
		{
		}

		public override object Go(EvaluationContextBase b, object[] d)
		{
			L(d);
			if (this.g(d[0]) || this.g(d[1]))
			{
				return 0;
			}
			string text = FunctionBase.ValueCast.ll(d[0], "").ToUpper();
			string text2 = FunctionBase.ValueCast.ll(d[1], "").ToUpper();
			return text.StartsWith(text2) ? 1 : 0;
		}
	}
}
