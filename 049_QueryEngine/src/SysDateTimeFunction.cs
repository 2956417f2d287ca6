/*
 * Returns whatever a new CurrentTimestampFunction yields for the same context and arguments.
 */
namespace QueryEngine
{
	internal class SysDateTimeFunction : FunctionBase
	{
		public SysDateTimeFunction() : base("SYSDATETIME", 6, 0, 0)
		{
		}

		public override object Go(EvaluationContextBase b, object[] d)
		{
			L(d);
			CurrentTimestampFunction current = new CurrentTimestampFunction();
			object result = current.Go(b, d);
			return result;
		}
	}
}
