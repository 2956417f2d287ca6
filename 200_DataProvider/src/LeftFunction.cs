/*
 * Returns the leading part of the first argument, using the count from the second, or null when
 * IsTrueValue holds for either argument.
 */
using System;

namespace DataProvider
{
	internal class LeftFunction : ScalarFunction
	{
		public LeftFunction() : base("LEFT", 16, 2, 2) {}

		public override object Evaluate(FormulaContext executionContext, object[] arg)
		{
			ValidateArguments(arg);
			object result;

			if (IsTrueValue(arg[0]) || IsTrueValue(arg[1]))
			{
				result = null;
			}
			else
			{
				string value = Functions.VN(arg[0], null);
				int length = -1;
				length = Functions.Vi(arg[1], 0);
				// A negative count throws. A count past the end is capped at the length, so "abc"
				// with a count of 5 passes 3.
				if (length < 0)
				{
					throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("The count value requires a positive number.", new object[0]), new object[0]);
				}
				result = StringSlicer.g(value, 0, Math.Min(value.Length, length));
			}

			return result;
		}
	}
}
