/*
 * Provides one shared CommandContext that discards everything. Its level is 0, IsEnabled returns
 * false for every level and category, and each Report method does nothing.
 */
using System;
namespace QueryRewriting
{
	internal class NullLogger : CommandContext
	{
		/// <summary>
		/// Created once at type load; the private constructor keeps other code from making more
		/// instances.
		/// </summary>
		private static NullLogger instance = new NullLogger();
		private NullLogger()
		{
		}
		public static NullLogger GetInstance()
		{
			return instance;
		}
		public int GetLevel()
		{
			int level = 0;
			return level;
		}
		public bool IsEnabled(int level, ErrorCategory category)
		{
			bool enabled = false;
			return enabled;
		}
		public void Report(int level, ErrorCategory category, LogEntry entry)
		{
		}
		public void ReportFormatted(int level, ErrorCategory category, string format, params object[] arguments)
		{
		}
		public void ReportBytes(int level, ErrorCategory category, byte[] data, int offset, int count)
		{
		}
		public void Report(int level, ErrorCategory category, Exception exception)
		{
		}
	}
}
