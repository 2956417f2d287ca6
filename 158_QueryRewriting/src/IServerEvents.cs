/*
 * Void callback contract for a server-side exchange. It covers status, errors, warnings,
 * connections, requests, headers, redirects, listings, transfers, progress and logs.
 */
namespace QueryRewriting {
	internal interface IServerEvents : IDriveConfigurable
	{
		void OnStatus(string source, int code, string description);

		void OnError(int code, string description);

		void OnWarning(int code, string description);

		void OnEndTransfer();

		void OnConnected(int code, string description);

		void OnDisconnected(int code, string description);

		void OnEntry(string name, string type, string owner, string group, int size, string created, string modified, string accessed, string permissions, string path);

		void OnRequest(string method, string url, string version, int length, string body);

		/// <summary>
		/// OnHeader, OnRedirect and OnListItem take an accept array that a handler can write into,
		/// since arrays are passed by reference; OnTransfer does the same with cancel.
		/// </summary>
		void OnHeader(string field, string value, bool[] accept);

		void OnRedirect(string location, string method, string url, string version, bool[] accept);

		void OnStartTransfer();

		void OnProgress(int percent);

		void OnListItem(int index, string name, string type, string owner, string group, string[] attributes, string modified, long size, bool[] accept);

		void OnTransfer(int direction, string name, string path, long bytes, int percent, byte[] data, bool[] cancel);

		void OnLog(int level, string message, string category, bool verbose);
	}
}
