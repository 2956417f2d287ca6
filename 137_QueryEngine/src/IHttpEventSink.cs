/*
 * HTTP event callbacks: status and connection changes, disconnects, errors, headers, log lines,
 * redirects, cookies, TLS server checks, transfer start and end, status lines, and transferred
 * bytes given as an offset and count into an array.
 */
namespace QueryEngine {
	internal interface IHttpEventSink {
		void OnStatus(int code, string description);
		void OnConnectionStatus(string eventName, int code, string description);
		void OnDisconnected(int code, string description);
		void OnError(int code, string description);
		void OnHeader(string field, string value);
		void OnLog(int level, string message, string logType);
		/// <summary>
		/// Redirect and certificate checks take bool arrays, so a handler can write a decision that
		/// the caller reads back.
		/// </summary>
		void OnRedirect(string location, bool[] accept);
		void OnSetCookie(string name, string value, string expires, string domain, string path, bool secure);
		void OnSslServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
		void OnSslStatus(string message);
		void OnStartTransfer(int direction);
		void OnEndTransfer(int direction);
		void OnStatusLine(string httpVersion, int statusCode, string description);
		void OnTransfer(int direction, byte[] text, int offset, int count);
	}
}
