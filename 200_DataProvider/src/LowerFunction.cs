/*
 * Returns the argument's text lowercased with string.ToLower, which follows the current culture,
 * or null when IsTrueValue holds for it.
 */
using System;

namespace DataProvider
{
	internal class LowerFunction : ScalarFunction
	{
		public LowerFunction() : base("LOWER", 16, 1, 1) {}

		public override object Evaluate(FormulaContext executionContext, object[] arg)
		{
			ValidateArguments(arg);
			object result;
			if (IsTrueValue(arg[0]))
			{
				result = null;
			}
			else
			{
				result = Functions.VN(arg[0], "").ToLower();
			}

			return result;
		}
	}
}
