/*
 * Implements CURRENT_DATE: it takes DateTimeValue.r() and rebuilds a value from only its l(), C()
 * and f() parts, using the three-int constructor that DATEFROMPARTS calls with year, month and
 * day.
 */
using QueryEngine;
namespace QueryEngine
{
	internal class CurrentDateFunction : FixedArityFunction
	{
		public CurrentDateFunction() : base("CURRENT_DATE", 5, 0, 0)
		{
		}

		public override object Invoke(object[] parameters)
		{
			base.ValidateArguments(parameters);
			DateTimeValue now = DateTimeValue.r();
			return new DateTimeValue(now.l(), now.C(), now.f());
		}
	}
}
