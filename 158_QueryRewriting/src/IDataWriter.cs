/*
 * Void callback contract for connection status, errors, log text, send readiness and incoming
 * data. OnCertificate takes a bool array, which a handler can write into because arrays are passed
 * by reference.
 */
namespace QueryRewriting {
	internal interface IDataWriter
	{
		void OnStatus(string source, int code, string description);

		void OnConnected(int code);

		void OnError(int code, string description);

		void OnDisconnected(int code, string description);

		void OnCertificate(byte[] certificate, string subject, string issuer, string status, bool[] accept);

		void OnLog(string message);

		void OnReadyToSend(int count);

		void OnDataIn(int direction, long bytes, int percent, byte[] data);
	}
}
