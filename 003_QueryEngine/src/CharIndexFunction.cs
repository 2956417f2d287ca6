/*
 * Implements CHARINDEX with two or three arguments, and the first two must be non-null. The shared
 * static StringFinder's LN is called with the second argument's text first, then an array holding
 * the first argument's text, plus the third argument's text when present. The string that LN
 * returns goes through converter.a, with -1 as second argument, to become the int result.
 */
using QueryEngine;
namespace QueryEngine
{
	internal class CharIndexFunction : FixedArityFunction
	{
		private static StringFinder finder = new StringFinder();

		public CharIndexFunction() : base("CHARINDEX", 11, 2, 3)
		{
		}

		public override object Invoke(object[] parameters)
		{
			base.ValidateArguments(parameters);
			bool flag = parameters[0] == null || parameters[1] == null;
			if (flag)
			{
				throw ErrorFactory3.w("Function", ErrorFactory3.a("The parameter is not a valid value.", new object[0]), new object[0]);
			}
			string text;
			// Exactly two arguments use the two-element array. A third argument takes the else
			// branch, which reads parameters[2].
			bool flag2 = parameters.Length == 2;
			if (flag2)
			{
				text = CharIndexFunction.finder.LN(FixedArityFunction.converter.h(parameters[1], null), new string[]
				{
					FixedArityFunction.converter.h(parameters[0], null)
				});
			}
			else
			{
				text = CharIndexFunction.finder.LN(FixedArityFunction.converter.h(parameters[1], null), new string[]
				{
					FixedArityFunction.converter.h(parameters[0], null),
					FixedArityFunction.converter.h(parameters[2], null)
				});
			}
			return FixedArityFunction.converter.a(text, -1);
		}
	}
}
