/*
 * Logging contract for input and output byte ranges, an enabled check, a level query and leveled
 * text messages.
 */
namespace QueryEngine {
	internal interface CmsLogger {
		void LogInput(string label, byte[] data, int offset, int count);
		bool IsEnabled();
		void LogOutput(string label, byte[] data, int offset, int count);
		int GetLevel();
		void Log(int level, string message, string logType);
	}

}
