/*
 * Receives a status, body bytes and an exception, or an error message alone.
 */
namespace QueryEngine {
	internal interface ResponseHandler {
		void OnResponse(int status, byte[] body, QueryEngine.CdcException error);
		void OnError(string message);
	}

}
