/*
 * Logs one message at an integer level.
 */
namespace QueryEngine {
	internal interface ILogSink {
		void Log(string message, int level);
	}
}
