/*
 * Callback contract extending IDriveConfigurable. Each member returns void and reports an event
 * through integer codes, text or transfer counters.
 */
namespace QueryRewriting {
	internal interface IApiSession : IDriveConfigurable
	{
		void OnConnected(int code);

		void OnError(int code, string description);

		void OnHeader(string field, string value);

		void OnCommand(int code, string command, string reply);

		void OnProgress(int direction, long transferred, long total, int percent);

		void OnDisconnected(int code);

		/// <summary>
		/// Unlike OnProgress, this callback also carries the raw byte array next to its counts.
		/// </summary>
		void OnData(int direction, long bytes, int percent, byte[] data);
	}
}
