/*
 * Returns the base-10 logarithm of the argument, or null when IsTrueValue holds for it.
 */
using System;

namespace DataProvider
{
	internal class Log10Function : ScalarFunction
	{
		public Log10Function() : base("LOG10", 8, 1, 1) {}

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
				double value = Functions.VS(arg[0], 1d);
				// Math.Log10 gives negative infinity for 0 and NaN for negatives, and both go
				// through ToNumberOrNull.
				result = ToNumberOrNull(Math.Log10(value));
			}

			return result;
		}
	}
}
