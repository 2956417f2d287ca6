/*
 * Implements ABS: a null first argument raises an error, and otherwise the number that converter.r
 * yields is passed through Math.Abs and returned as a boxed double, so -3.5 gives 3.5.
 */
using System;

using QueryEngine;
namespace QueryEngine
{
	internal class AbsFunction : FixedArityFunction
	{
		public AbsFunction() : base("ABS", 8, 1, 1)
		{
		}

		public override object Invoke(object[] parameters)
		{
			base.ValidateArguments(parameters);
			bool flag = parameters[0] == null;
			object result;
			if (flag)
			{
				throw ErrorFactory3.w("Function", ErrorFactory3.a("You must set one parameter.", new object[0]), new object[0]);
			}
			double @double = FixedArityFunction.converter.r(parameters[0], 0.0);
			double num = Math.Abs(@double);
			result = num;
			return result;
		}
	}
}
