/*
 * Routes incoming datagrams to per-peer ServerConnection sessions keyed by a host:port string, and
 * creates a session the first time a peer is seen. Outgoing packets are sent by pointing the
 * channel at a peer before each send. HandleResponse does the lookup-or-create step, and
 * GetConnection does the plain lookup, throwing 1008 when the key is absent.
 */
namespace ConnectionProperties {
    internal sealed class ConnectionRouter : RelayChannel {
        public override void HandleResponse(byte[] data, string host, int port) {
            string connectionId = host + ":" + port;
            lock (syncRoot) {
                if (!connections.ContainsKey((object) connectionId)) {
                    // A first datagram from an unknown peer that is shorter than 1200 bytes is
                    // reported with code 1009 and dropped, so no session is created for it.
                    if (data.Length < 1200) {
                        ReportError(1009, "Ignore the QUIC initial packets that length < " + 1200);
                        return;
                    }

                    ServerConnection connection = CreateConnection(connectionId);
                    bool[] accept = new bool[] { true };
                    ValidateConnection(host, port, accept);
                    // The new connection is stored only if ValidateConnection leaves accept[0]
                    // true; a rejected one is discarded without being registered.
                    if (!accept[0]) {
                        return;
                    }

                    SystemUtil.SyncSet((System.Collections.IDictionary) connections, (object) connectionId, (object) connection);
                    connection.HandleResponse(data, host, port);
                } else {
                    this.GetConnection(connectionId).HandleResponse(data, host, port);
                }
            }
        }

        protected internal override string ProcessQuery(SettingEntry entry) {
            return base.ProcessQuery(entry);
        }

        protected internal ServerConnection GetConnection(string connectionId) {
            object connection = SystemUtil.SyncGet(connections, connectionId);
            if (connection == null) {
                throw new PgpException(1008, "Invalid connectionID.");
            }

            return (ServerConnection) connection;
        }

        private ServerConnection CreateConnection(string connectionId) {
            return new ServerConnection(null, new object(), this, connectionId);
        }

        public void ProcessPacket(byte[] data, string host, int port) {
            // Host, port and data are set and sent under one lock, so concurrent callers cannot
            // send their data to another caller's peer.
            lock (sendLock) {
                this.SetRemoteHost(host);
                this.SetRemotePort(port);
                this.SendData(data);
            }
        }

        private readonly object sendLock = new object();

        public void ValidateConnection(string host, int port, bool[] accept) {
        }
    }
}
