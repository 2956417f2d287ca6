/*
 * Relays remote-server events to a RemotingDaemonBase. Connect, disconnect, request and response
 * events touch the client's cache entry, and only a disconnect passes true. Most events also
 * produce a formatted report.
 */
namespace App.Keyed
{
	internal sealed class ServerEventForwarder : IRemoteHandler
	{
		private RemotingDaemonBase daemon;

		public ServerEventForwarder(RemotingDaemonBase daemon)
		{
			this.daemon = daemon;
		}

		public void OnConnected(string address, int port, string detail)
		{
			daemon.TouchCacheEntry(address, false);
			daemon.ReportError(address, port, "[{0}] Connected ({1})", new string[]
			{
				address,
				detail
			});
		}

		public void OnDisconnected(string address, int port, string detail)
		{
			daemon.TouchCacheEntry(address, true);
			daemon.ReportError(address, port, "[{0}] Disconnected ({1})", new string[]
			{
				address,
				detail
			});
		}

		/// <summary>
		/// Errors go through ReportInfo, unlike the connection events, and leave the cache entry
		/// untouched.
		/// </summary>
		public void OnError(string address, int port, string detail)
		{
			daemon.ReportInfo(address, port, "[{0}] Error ({1})", new string[]
			{
				address,
				detail
			});
		}

		public void ApproveConnection(string address, byte[] data, string user, string password, string database, bool[] accept)
		{
			accept[0] = true;
		}

		public void OnIncomingRequest(string address, int port, bool[] accept)
		{
			daemon.ReportError(RemotingMessages.FormatMessage("Incoming connection request from {0}:{1}.", new object[]
			{
				address,
				port
			}));
		}

		public void OnRequestReceived(string address, byte[] data)
		{
			daemon.TouchCacheEntry(address, false);
		}

		public void OnResponseSent(string address, byte[] data)
		{
			daemon.TouchCacheEntry(address, false);
		}

		/// <summary>
		/// Locks this instance so concurrent messages build and report their text one at a time.
		/// Data is appended as hex when present, and null args become an empty array.
		/// </summary>
		public void OnMessage(int level, string source, int code, string message, string[] args, byte[] data)
		{
			lock (this)
			{
				string text = "[" + source + "] " + message;
				if (data != null)
				{
					text = text + " " + RemotingDaemonBase.ToHexString(data);
				}
				daemon.ReportError(source, 0, text, (args == null) ? new string[0] : args);
			}
		}
	}
}
