/*
 * Maps incoming datagrams to QUIC connections keyed by "host:port". RoutePacket runs under the
 * shared syncRoot lock: known sources go to their connection, while new sources must send at least
 * 1200 bytes and pass ValidateInitialPacket before a connection is registered and given the
 * packet. Connections are created with a null owner, their own sync object and this dispatcher.
 */
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace ConnectionProperties {
	internal sealed class ConnectionDispatcher : QuicListenerBase {
		// override
		public override void RoutePacket(byte[] packet, string host, int port) {
			string key = host + ":" + port;
			Monitor.Enter(syncRoot);
			try {
				QuicConnection connection = null;
				// Size and validation checks apply only to a source's first packet; later packets
				// from a registered key are routed unchecked.
				if (connections.ContainsKey(key)) {
					GetConnection(key).RoutePacket(packet, host, port);
				} else {
					if (packet.Length < 1200) {
						ReportMessage(1009, "Ignore the QUIC initial packets that length < " + 1200);
						return;
					}

					// The connection exists before validation, but a rejected one is never stored
					// and is dropped.
					connection = CreateConnection(key);
					bool[] accepted = new bool[] { true };
					// The method has an empty body, so accepted stays true and every large enough
					// first packet is accepted.
					ValidateInitialPacket(host, port, accepted);
					if (!accepted[0]) {
						return;
					}

					// Registered before the first packet is routed, so later packets from the same
					// host and port find this connection.
					CollectionUtil.Put(connections, key, connection);
					connection.RoutePacket(packet, host, port);
				}
			} finally {
				Monitor.Exit(syncRoot);
			}
		}

		// override
		protected internal override string ResolveCredentials(ChannelRequest request) {
			string value = base.ResolveCredentials(request);
			return value;
		}

		protected internal QuicConnection GetConnection(string key) {
			object value = CollectionUtil.Get(connections, key);
			if (value == null) {
				// An unknown key is an error here rather than a null result.
				throw new EdiException(1008, "Invalid connectionID.");
			}

			QuicConnection connection = (QuicConnection)value;
			return connection;
		}

		private QuicConnection CreateConnection(string key) {
			QuicConnection created = new QuicConnection(null, new object(), this, key);
			QuicConnection connection = created;
			return connection;
		}

		public void HandleIncomingPacket(byte[] packet, string host, int port) {
			// The lock keeps the remote host, port and data of one packet together while it is
			// processed, so concurrent calls cannot interleave.
			lock (sendLock) {
				SetRemoteHost(host);
				SetRemotePort(port);
				ProcessData(packet);
			}
		}

		private readonly object sendLock = new object();

		public void ValidateInitialPacket(string host, int port, bool[] accepted) {
		}
	}

	internal sealed class QuicConnection : QuicConnectionBase {
		private string connectionId;

		public QuicConnection(object owner, object syncRoot, ConnectionDispatcher dispatcher, string id) : base(owner, syncRoot, dispatcher) {
			connectionId = "";
			connectionId = id;
		}
	}
}
