/*
 * Receives errors, headers with section and description, and data with raw bytes.
 */
namespace QueryEngine {
	internal interface IResponseEvents {
		void OnError(int code, string message);
		void OnHeader(string name, string value, string section, string description);
		void OnData(string name, string value, string section, byte[] data);
	}
}
