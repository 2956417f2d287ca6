/*
 * Receives error codes plus named values, either as text with a description or as raw bytes.
 */
namespace QueryEngine {
	internal interface ErrorReporter {
		void OnError(int code, string message);
		void OnLog(string name, string value, string section, string description);
		void OnData(string name, string value, string section, byte[] data);
	}
}
