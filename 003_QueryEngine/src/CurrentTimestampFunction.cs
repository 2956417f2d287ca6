/*
 * Implements CURRENT_TIMESTAMP by returning DateTimeValue.r() as it is, the same value that
 * CURRENT_DATE cuts down to three parts.
 */
using QueryEngine;
namespace QueryEngine
{
	internal class CurrentTimestampFunction : FixedArityFunction
	{
		public CurrentTimestampFunction() : base("CURRENT_TIMESTAMP", 6, 0, 0)
		{
		}

		public override object Invoke(object[] parameters)
		{
			base.ValidateArguments(parameters);
			return DateTimeValue.r();
		}
	}
}
