/*
 * Routes incoming datagrams to per-peer QuicConnection2 objects, kept in O under a host:port key.
 * A peer gets a connection when its first acceptable initial packet arrives. Lookup, creation and
 * dispatch in ProcessInitialPacket all happen under a lock on lg, while outgoing sends are
 * serialized separately by sendLock.
 */
using EvdeFen.Raldebex.System.IO;
using EvdeFen.Raldebex.System.Data;
using EvdeFen.Raldebex.System.Data.Common;
using EvdeFen.Raldebex;
using EvdeFen.Raldebex.System;
using uip4;
using gic;
using dds230s;
using dds230n;
using QueryEngine;
using dds230x;
using EvdeFen.Raldebex.System.Reflection;
namespace QueryEngine {
	internal sealed class QuicConnectionRouter : ConnectionBase {
		// Methods
		public override void ProcessInitialPacket(byte[] data, string host, int port) {
			// For example, host a and port 443 give the key a:443.
			string key = host + ":" + port;
			QuicConnection2 connection;
			bool[] accepted;
			bool lockTaken = false;
			object syncRoot = default(object);
			bool flag;
			try {
				System.Threading.Monitor.Enter(syncRoot = this.lg, ref lockTaken);
				connection = null;
				flag = this.O.ContainsKey(key);
				if (!flag) {
					// A new peer's first datagram must be at least 1200 bytes, the QUIC minimum
					// for datagrams that carry Initial packets. Shorter ones are reported through
					// a with code 1009 and dropped without creating state.
					flag = data.Length >= 1200;
					if (!flag) {
						this.a(1009, "Ignore the QUIC initial packets that length < " + 1200);
						return;
					}

					// The connection is built before CheckAddress runs, and CheckAddress gets a
					// one-element array preset to true. If accepted[0] is cleared, the new
					// connection is discarded without being stored.
					connection = this.CreateConnection(key);
					bool[] result = new bool[1];
					result[0] = true;
					accepted = result;
					this.CheckAddress(host, port, accepted);
					flag = accepted[0];
					if (!flag) {
						return;
					}

					SystemUtils.SyncSet(this.O, key, connection);
					connection.ProcessDatagram(data, host, port);
				} else {
					connection = this.GetConnection(key);
					connection.ProcessDatagram(data, host, port);
				}
			} finally {
				flag = !lockTaken;
				if (!flag) {
					System.Threading.Monitor.Exit(syncRoot);
				}
			}
		}
		protected internal override string DescribeRequest(AttributeSource request) {
			string result = base.DescribeRequest(request);
			return result;
		}
		protected internal QuicConnection2 GetConnection(string key) {
			object value = SystemUtils.SyncGet(this.O, key);
			QuicConnection2 connection;
			bool found = !(value == null);
			if (!found) {
				throw new CertificateException(1008, "Invalid connectionID.");
			}

			connection = (QuicConnection2) value;
			return connection;
		}
		private QuicConnection2 CreateConnection(string key) {
			// Each connection starts with no owner, its own sync object and this router.
			QuicConnection2 created = new QuicConnection2(null, new object(), this, key);
			QuicConnection2 connection = created;
			return connection;
		}
		public void RouteDatagram(byte[] data, string host, int port) {
			// The host, port and data calls run as one unit, so datagrams sent from different
			// threads cannot pick up each other's destination.
			lock (sendLock) {
				this.mc(host);
				this.mt(port);
				this.Y(data);
			}
		}
		private readonly object sendLock = new object();
		public void CheckAddress(string host, int port, bool[] accepted) {
		}
	}
}
