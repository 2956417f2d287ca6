/*
 * Event contract for certificates, server certificates, errors, connection status, leveled log
 * lines and status text.
 */
namespace QueryEngine {
	internal interface ICertificateEvents {
		void OnCertificate(byte[] data, string subject, string issuer, string serialNumber, int index, int count);
		/// <summary>
		/// accept is a plain bool, so a handler cannot pass a decision back through it.
		/// </summary>
		void OnServerCertificate(byte[] data, string subject, string issuer, string status, bool accept);
		void OnError(int code, string message);
		void OnConnectionStatus(string eventName, int code, string description, int detail);
		void OnLog(int level, string message, string logType);
		void OnStatus(string message);
	}
}
