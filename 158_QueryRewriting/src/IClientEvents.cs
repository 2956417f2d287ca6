/*
 * Event callback contract extending IDriveConfigurable. Every member returns void and carries
 * codes, text or transfer data, and OnTransfer adds a done flag after the payload.
 */
namespace QueryRewriting {
	internal interface IClientEvents : IDriveConfigurable
	{
		void OnStatus(string source, int code, string description);

		void OnHeader(string field, string value);

		void OnCommand(int code, string command, int status);

		void OnError(int code, string description);

		void OnConnected(int code);

		void OnTransfer(int direction, long bytes, int percent, byte[] data, bool done);

		void OnDisconnected(int code);

		void OnLog(int level, string message);
	}
}
