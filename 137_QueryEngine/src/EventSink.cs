/*
 * Extends IHttp3Connection with request events: status codes, errors, headers, warnings with
 * detail, progress with a total byte count, request start and payload bytes.
 */
namespace QueryEngine {
	internal interface EventSink : QueryEngine.IHttp3Connection {
		void OnStatus(int code);
		void OnError(int code, string message);
		void OnHeader(string field, string value);
		void OnWarning(int code, string message, string detail);
		void OnProgress(int direction, long bytesTransferred, long totalBytes, int percentDone);
		void OnRequestStarted(int direction);
		void OnPayload(int direction, long bytesTransferred, int percentDone, byte[] data);
	}

}
