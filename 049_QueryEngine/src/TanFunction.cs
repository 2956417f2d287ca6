/*
 * Returns the tangent of the argument, read by Math.Tan as radians and passed through S.
 */
using System;

namespace QueryEngine
{
	internal class TanFunction : FunctionBase
	{
		public TanFunction() : base("TAN", 8, 1, 1)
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
			return S(System.Math.Tan(num));
		}
	}
}
