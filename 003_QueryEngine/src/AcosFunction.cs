/*
 * Implements ACOS: a null argument raises an error, and otherwise the arccosine in radians of the
 * number that converter.r yields is returned as a boxed double.
 */
using System;

using QueryEngine;
namespace QueryEngine
{
	internal class AcosFunction : FixedArityFunction
	{
		public AcosFunction() : base("ACOS", 8, 1, 1)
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
			double @double = FixedArityFunction.converter.r(parameters[0], -2.0);
			// -2.0 is the second argument to r above. Any value outside [-1, 1], such as 1.5 or
			// that -2.0, returns null here instead of the NaN that Math.Acos would give.
			bool flag2 = -1.0 > @double || @double > 1.0;
			if (flag2)
			{
				result = null;
			}
			else
			{
				result = Math.Acos(@double);
			}
			return result;
		}
	}
}
