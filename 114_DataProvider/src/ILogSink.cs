/*
 * Leveled logging with one method per level, plus Log taking an int level first.
 */
namespace DataProvider
{
	internal interface ILogSink
	{
		void LogInfo(string message);
		void LogWarning(string message);
		void Log(int level, string message);
		void LogDebug(string message);
		void LogError(string message);
		void LogTrace(string message);
	}
}
