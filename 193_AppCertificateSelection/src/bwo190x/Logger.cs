using System;
using System.Diagnostics;

namespace bwo190x
{
	/// <summary>
	/// The server's log: messages go to the trace listeners (the log file, the window) when the
	/// log level set by SetLevel lets them through.
	/// </summary>
	internal static class Logger
	{
		static TraceLevel _level = TraceLevel.Info;

		public static void SetLevel(TraceLevel level)
		{
			_level = level;
		}

		public static void Error(string message)
		{
			Write(TraceLevel.Error, message);
		}

		public static void Error(string message, Exception exc)
		{
			Write(TraceLevel.Error, message + " " + exc.Message);
		}

		public static void Info(string message)
		{
			Write(TraceLevel.Info, message);
		}

		static void Write(TraceLevel level, string message)
		{
			if (level <= _level)
				Trace.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " [" + level + "] " + message);
		}
	}
}
