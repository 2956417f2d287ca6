/*
 * Implements ASIN: a null argument raises an error, and otherwise Math.Asin of the number is
 * returned in radians. Unlike ACOS there is no range test here, so inputs outside [-1, 1] give
 * NaN.
 */
using System;

using QueryEngine;
namespace QueryEngine
{
	internal class AsinFunction : FixedArityFunction
	{
		public AsinFunction() : base("ASIN", 8, 1, 1)
		{
		}

		public override object Invoke(object[] parameters)
		{
			base.ValidateArguments(parameters);
			bool flag = parameters[0] == null;
			object result;
			if (flag)
			{
				throw ErrorFactory3.w("Function", ErrorFactory3.a("The parameter is not a valid value.", new object[0]), new object[0]);
			}
			double @double = FixedArityFunction.converter.r(parameters[0], 0.0);
			double num = Math.Asin(@double);
			result = num;
			return result;
		}
	}
}
