/*
 * Returns the argument's text upper-cased with the current culture, or null when this.g flags the
 * argument.
 */
using System;

namespace QueryEngine
{
	internal class UpperFunction : FunctionBase
	{
		public UpperFunction() : base("UPPER", 16, 1, 1)
		{
		}

		public override object Go(EvaluationContextBase b, object[] d)
		{
			L(d);
			if (this.g(d[0]))
			{
				return null;
			}
			string text = FunctionBase.ValueCast.ll(d[0], "");
			return text.ToUpper();
		}
	}
}
