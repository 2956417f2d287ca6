/*
 * Turns calls to Write into a reflection call of the target's public WriteLog(int, string).
 * WriteLogIndex has no initializer, so it is 0, the single slot that base(target, 1) makes room
 * for.
 */
namespace QueryRewriting
{
	internal class LogBridge : MethodInvoker
	{
		private static readonly int WriteLogIndex;
		public LogBridge(object target) : base(target, 1)
		{
			Bind(WriteLogIndex, "writeLog", new []
			{
				MethodInvoker.IntType,
				MethodInvoker.StringType
			});
		}
		public void Write(int level, string message)
		{
			Invoke2(WriteLogIndex, new object[]
			{
				level,
				message
			});
		}
	}
}
