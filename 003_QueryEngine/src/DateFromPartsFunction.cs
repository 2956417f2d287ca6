/*
 * Implements DATEFROMPARTS: all three arguments must be non-null, and each is read as an int
 * through converter.a with 0 as second argument. The method returns E() of the DateTimeValue built
 * from year, month and day.
 */
using QueryEngine;
namespace QueryEngine
{
	internal class DateFromPartsFunction : FixedArityFunction
	{
		public DateFromPartsFunction() : base("DATEFROMPARTS", 16, 3, 3)
		{
		}

		public override object Invoke(object[] parameters)
		{
			base.ValidateArguments(parameters);
			bool flag = parameters[0] == null || parameters[1] == null || parameters[2] == null;
			if (flag)
			{
				throw ErrorFactory3.w("Function", ErrorFactory3.a("The parameter is not a valid value.", new object[0]), new object[0]);
			}
			int year = FixedArityFunction.converter.a(parameters[0], 0);
			int month = FixedArityFunction.converter.a(parameters[1], 0);
			int day = FixedArityFunction.converter.a(parameters[2], 0);
			object result = new DateTimeValue(year, month, day).E();
			return result;
		}
	}
}
