/*
 * Receives an error code and message.
 */
namespace QueryEngine {
	internal interface SeedSource {
		void OnError(int code, string message);
	}

}
