/*
 * Relays QUIC connection events to an owning HTTP/3 connection. The constructor keeps a typed
 * reference only when the owner is an Http3ConnectionBase; for any other owner the reference stays
 * null and every notification becomes a no-op. Most events map to the matching On* handler, while
 * topic and message notifications go to the connection's header and body writers.
 */
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;

namespace ConnectionProperties {
    internal sealed class ForwardingHandler : QuicConnectionBase {
		private Http3ConnectionBase connection;

		/// <summary>
		/// The base receives null as its third argument, so this handler is built without a
		/// listener.
		/// </summary>
		public ForwardingHandler(object owner, object syncRoot) : base(owner, syncRoot, null) {
			connection = null;
			// Type test rather than a direct cast, so a non-HTTP/3 owner gives a handler that
			// ignores events instead of throwing.
			bool notHttp3 = !(owner is Http3ConnectionBase);
			if (!notHttp3) {
				connection = (Http3ConnectionBase)owner;
			}
		}

		// override
		public override void NotifyAck(int code, string message) {
			if (connection != null) {
				connection.OnAck(code, message);
			}
		}

		// override
		public override void NotifyConnect(string host, int port, string protocol) {
			if (connection != null) {
				connection.OnConnect(host, port, protocol);
			}
		}

		// override
		public override void NotifyPublish(int id, string topic) {
			if (connection != null) {
				connection.OnPublish(id, topic);
			}
		}

		// override
		public override void NotifyStatus(int code, string message) {
			if (connection != null) {
				connection.OnStatus(code, message);
			}
		}

		// override
		public override void NotifyHeader(int id, string name, string value) {
			if (connection != null) {
				connection.OnHeader(id, name, value);
			}
		}

		// override
		public override void NotifyWindowOpen(long streamId) {
			if (connection != null) {
				connection.OnWindowOpen(streamId);
			}
		}

		// override
		public override void NotifyWindowClose(long streamId) {
			if (connection != null) {
				connection.OnWindowClose(streamId);
			}
		}

		// override
		public override void NotifyData(long streamId, byte[] data, int offset, int count) {
			if (connection != null) {
				connection.OnData(streamId, data, offset, count);
			}
		}

		// override
		public override void NotifyReset(long streamId) {
			if (connection != null) {
				connection.OnReset(streamId);
			}
		}

		// override
		public override void NotifyTopic(string topic) {
			// Topic notifications become header writes and message notifications become body
			// writes, unlike the On* mapping above.
			if (connection != null) {
				connection.WriteHeader(topic);
			}
		}

		// override
		public override void NotifyMessage(byte[] data, string topic, string id, string info, bool[] handled) {
			if (connection != null) {
				connection.WriteBody(data, topic, id, info, handled);
			}
		}
	}
}
