/*
 * Implements CONTAINS: a second argument must be present and non-null. The result is 1 when
 * String.IndexOf finds the second text inside the first, and 0 otherwise, so an empty second text
 * always gives 1.
 */
using System;

using QueryEngine;
namespace QueryEngine
{
	internal class ContainsFunction : FixedArityFunction
	{
		public ContainsFunction() : base("CONTAINS", 11, 1, 3)
		{
		}

		public override object Invoke(object[] parameters)
		{
			base.ValidateArguments(parameters);
			bool flag = parameters.Length < 2 || parameters[1] == null;
			if (flag)
			{
				throw ErrorFactory3.w("CONTAINS", ErrorFactory3.a("The parameter is not a valid value.", new object[0]), new object[0]);
			}
			object result = (FixedArityFunction.converter.h(parameters[0], null).IndexOf(FixedArityFunction.converter.h(parameters[1], null)) >= 0) ? 1 : 0;
			return result;
		}
	}
}
