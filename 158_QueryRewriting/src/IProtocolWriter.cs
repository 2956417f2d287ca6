/*
 * Void callback contract for a request and response exchange. It covers connection, status,
 * errors, headers, redirects, cookies, certificates, log text, and transfer start, end and data.
 */
namespace QueryRewriting {
	internal interface IProtocolWriter
	{
		void OnConnected(int code, string description);

		void OnStatus(string source, int code, string description);

		void OnDisconnected(int code, string description);

		void OnError(int code, string description);

		void OnHeader(string field, string value);

		void OnRedirect(int code, string location, string description);

		/// <summary>
		/// OnLocation and OnCertificate take bool arrays that a handler can write into, as arrays
		/// are passed by reference.
		/// </summary>
		void OnLocation(string url, bool[] accept);

		void OnSetCookie(string name, string value, string expires, string domain, string path, bool secure);

		void OnCertificate(byte[] certificate, string subject, string issuer, string status, bool[] accept);

		void OnLog(string message);

		void OnStartTransfer(int direction);

		void OnEndTransfer(int direction);

		void OnResponse(string source, int code, string description);

		void OnTransfer(int direction, byte[] data, int offset, int count);
	}
}
