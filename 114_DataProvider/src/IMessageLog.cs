/*
 * Leveled log with per-level methods plus Log taking an int level first, matching ILogSink under
 * shorter names.
 */
namespace DataProvider
{
	internal interface IMessageLog
	{
		void Log(int level, string message);
		void Info(string message);
		void Warn(string message);
		void Error(string message);
		void Debug(string message);
		void Trace(string message);
	}
}
