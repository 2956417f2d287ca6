namespace QueryEngine {
	/// <summary>
	/// Extends IHttp3Connection with fault, error and log reporting, plus stream notifications
	/// keyed by a 64-bit stream id. Stream data arrives as an offset and count into the caller's
	/// buffer rather than as a copied array.
	/// </summary>
	internal interface ConnectionHandler : IHttp3Connection {
		void NotifyFault(int code, string message);
		void LogEvent(string name, int code, string message);
		void CloseWithError(int code, string message);
		void LogError(int code, string message);
		void LogQuicMessage(int level, string message, string logType);
		void OnStreamFinished(long streamId);
		void OnStreamReadable(long streamId);
		void ReceiveStreamData(long streamId, byte[] buffer, int offset, int count);
		void HandleStreamClosed(long streamId);
	}
}
