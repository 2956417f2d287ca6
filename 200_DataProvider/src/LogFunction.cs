/*
 * Returns the logarithm of the first argument in an optional base, using change of base with e as
 * the default base.
 */
using System;

namespace DataProvider
{
	internal class LogFunction : ScalarFunction
	{
		public LogFunction() : base("LOG", 8, 1, 2) {}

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
				double b = 2.718281828459045;
				if (arg.Length > 1)
				{
					b = Functions.VS(arg[1], 2.718281828459045);
				}

				// For 8 in base 2, ln 8 / ln 2 gives 3 up to rounding, while a base of 1 divides
				// by zero.
				result = ToNumberOrNull(Math.Log(value)/Math.Log(b));
			}

			return result;
		}
	}
}
