/*
 * Computes the cotangent as cosine over sine and passes it through NormalizeDouble; a null
 * argument gives null.
 */
using System;

namespace QueryEngine
{
	internal class CotangentFunction : FunctionBase
	{
		public CotangentFunction() : base("COT", 8, 1, 1)
		{
		}

		public override object Evaluate(EvaluationContextBase context, object[] args)
		{
			CheckArguments(args);
			if (IsNull(args[0]))
			{
				return null;
			}
			double angle = ValueCast.ToDouble(args[0], 0d);
			// At angle 0 this is 1 / 0, positive infinity, before NormalizeDouble sees it.
			return NormalizeDouble(Math.Cos(angle) / Math.Sin(angle));
		}
	}
}
