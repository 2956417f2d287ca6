/*
 * Receives connection events: status, connection status, disconnects, transfer start and end,
 * errors, header fields, log lines, redirects, cookies, TLS server certificate checks, status
 * lines and received data.
 */
namespace QueryEngine {
	internal interface ConnectionSettings {
		void OnStatus(int code, string description);
		void OnConnectionStatus(string eventName, int code, string description);
		void OnDisconnected(int code, string description);
		void OnEndTransfer(int direction);
		void OnError(int code, string description);
		void ReadHeader(string field, string value);
		void OnLog(int level, string message, string logType);
		/// <summary>
		/// accept is an array, so a handler that sets an element passes a decision back to the
		/// caller, unlike the plain bool secure in OnSetCookie.
		/// </summary>
		void OnRedirect(string location, bool[] accept);
		void OnSetCookie(string name, string value, string expires, string domain, string path, bool secure);
		void OnSslServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
		void OnSslStatus(string message);
		void OnStartTransfer(int direction);
		void OnStatusLine(string httpVersion, int statusCode, string description);
		/// <summary>
		/// The received bytes come with a direction, a 64-bit byte count and a percentage.
		/// </summary>
		void OnDataReceived(int direction, long bytesTransferred, int percentDone, byte[] text);
	}
}
