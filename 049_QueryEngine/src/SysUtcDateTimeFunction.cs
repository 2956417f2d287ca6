/*
 * Returns the result of calling lD on the value DateTimeValue.S produces, taking no arguments.
 */
namespace QueryEngine
{
	internal class SysUtcDateTimeFunction : FunctionBase
	{
		public SysUtcDateTimeFunction() : base("SYSUTCDATETIME", 6, 0, 0)
		{
		}

		public override object Go(EvaluationContextBase b, object[] d)
		{
			L(d);
			object result = DateTimeValue.S().lD();
			return result;
		}
	}
}
