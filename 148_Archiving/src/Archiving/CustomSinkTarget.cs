/*
 * Forwards each log entry, with its level, to the LogSink given at construction, taking no lock.
 * When that sink is null, entries are dropped; opening and closing do nothing.
 */
namespace Archiving
{
	internal sealed class CustomSinkTarget : LogTarget
	{
		private LogSink sink;

		public CustomSinkTarget(string logId, string location, CookieCollection parameters, LogSink logSink) : base(logId, location, parameters)
		{
			this.sink = logSink;
		}

		protected internal override void Write(int level, string message, bool flush)
		{
			bool flag = this.sink != null;
			if (flag)
			{
				this.sink.D(level, message);
			}
		}

		protected internal override void Close()
		{
		}

		protected internal override void Open()
		{
		}
	}
}
