/*
 * Reports sent and received byte ranges for one connection to an optional ConnectionLogger, tagged
 * with the connection name. With no logger set, both report methods do nothing.
 */
namespace Archiving {
    internal sealed class TraceLogger : ILogSink {
        /// <summary>
        /// Calls dd at level 3 with the length, then passes the raw range to z at level 5, both
        /// under the TcpReceive category; LogSend does the same under TcpSend.
        /// </summary>
        public void LogDataIn(byte[] buf, int offset, int length) {
            if (this.logger != null) {
                this.logger.dd(3, LogEntry.TcpReceive.WithNode(this.connectionName), "DataIn, Length: " + length, new object[0]);
                this.logger.z(5, LogEntry.TcpReceive.WithNode(this.connectionName), buf, offset, length);
            }
        }

        public void LogSend(byte[] buf, int offset, int length) {
            if (this.logger != null) {
                this.logger.dd(3, LogEntry.TcpSend.WithNode(this.connectionName), "Send Begin - Length: " + length, new object[0]);
                this.logger.z(5, LogEntry.TcpSend.WithNode(this.connectionName), buf, offset, length);
            }
        }
        public void SetLogger(ConnectionLogger ctx) {
            this.logger = ctx;
        }

        public void SetConnectionName(string cid) {
            this.connectionName = cid;
        }
        private ConnectionLogger logger = null;
        private string connectionName = null;
    }
}
