/*
 * Void callbacks for a file-transfer session: listings, connect and disconnect codes, errors,
 * commands with replies, progress with totals, certificates, logs and raw data. A handler can
 * write into the accept array of OnCertificate.
 */
namespace QueryRewriting {
	internal interface ITransferEvents
	{
		void OnListEntry(string name, bool isDirectory, long size, string time);

		void OnConnected(int code);

		void OnError(int code, string description);

		void OnCommand(int code, string command, string reply);

		void OnTransfer(int direction, long transferred, long total, int percent);

		void OnCertificate(byte[] certificate, string subject, string issuer, string status, bool[] accept);

		void OnLog(string message);

		void OnDisconnected(int code);

		void OnData(int direction, long bytes, int percent, byte[] data);
	}
}
