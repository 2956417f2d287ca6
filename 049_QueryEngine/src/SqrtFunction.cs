/*
 * Returns the square root of the argument, read as a double and passed through S; Math.Sqrt turns
 * a negative input into NaN.
 */
using System;

namespace QueryEngine
{
	internal class SqrtFunction : FunctionBase
	{
		public SqrtFunction() : base("SQRT", 8, 1, 1)
		{
		}

		public override object Go(EvaluationContextBase b, object[] d)
		{
			L(d);
			if (this.g(d[0]))
			{
				return null;
			}
			double num = FunctionBase.ValueCast.lm(d[0], 0d);
			return S(System.Math.Sqrt(num));
		}
	}
}
