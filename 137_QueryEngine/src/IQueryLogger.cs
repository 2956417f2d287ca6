/*
 * Logs queries, warnings, info, debug text and leveled messages.
 */
namespace QueryEngine {
	internal interface IQueryLogger {
		void LogQuery(string sql);
		void LogWarning(string sql);
		void Log(int level, string message);
		void LogInfo(string sql);
		void LogDebug(string message);
	}

}
