/*
 * Implements ATN2: both arguments must be non-null. The first is used as y and the second as x in
 * Math.Atan2, so (1, 1) gives about 0.785 radians and (1, -1) about 2.356.
 */
using System;

using QueryEngine;
namespace QueryEngine
{
	internal class Atan2Function : FixedArityFunction
	{
		public Atan2Function() : base("ATN2", 8, 2, 2)
		{
		}

		public override object Invoke(object[] parameters)
		{
			base.ValidateArguments(parameters);
			bool flag = parameters[0] == null || parameters[1] == null;
			object result;
			if (flag)
			{
				throw ErrorFactory3.w("Function", ErrorFactory3.a("The parameter is not a valid value.", new object[0]), new object[0]);
			}
			double @double = FixedArityFunction.converter.r(parameters[0], 0.0);
			double double2 = FixedArityFunction.converter.r(parameters[1], 0.0);
			double num = Math.Atan2(@double, double2);
			result = num;
			return result;
		}
	}
}
