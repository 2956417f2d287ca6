/*
 * Logging contract for certificates with subject, issuer and serial number, server certificates
 * with a status and accept value, connection events, errors, status text and leveled messages.
 */
namespace QueryEngine {
	internal interface ICertLogger {
		void LogCertificate(byte[] data, string subject, string issuer, string serialNumber, int index, int count);
		void LogServerCertificate(byte[] data, string subject, string issuer, string status, bool accept);
		void LogConnection(string eventName, int code, string description, int detail);
		void LogError(int code, string message);
		void LogStatus(string message);
		void LogMessage(int level, string message, string logType);
	}

}
