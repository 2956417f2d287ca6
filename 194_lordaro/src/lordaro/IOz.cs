namespace lordaro {
    /// <summary>
    /// Flush, not Close, is what ends the transfer here.
    /// </summary>
    internal sealed class IOz : WKT {
        // Stream of our parent inner FTP class
        private IpU ftpStrm;
        // Whether to disconnect the data stream on close
        // (true for files, false for directories (listings))
        private bool disconnectOnClose = false;

        /// <summary>Initialize a new network data stream class.</summary>
        /// <param name="strm">Stream of our parent inner FTP class</param>
        /// <param name="disconnect">If true disconnect the control stream if the
        /// data stream is closed.</param>
        public IOz(IpU strm, bool disconnect) {
            this.ftpStrm = strm;
            this.disconnectOnClose = disconnect;
        }
        /// <summary>Writes a byte to the stream.</summary>
        public override void WriteByte(int b) {
            byte[] buf = new byte[1];
            buf[0] = (byte)b;
            Write(buf, 0, 1);
        }

        /// <summary>Writes a number of bytes to the stream.</summary>
        public override void Write(byte[] buf, int offset, int count) {
            // Every ordinary write passes false as the last argument; only Flush passes true.
            ftpStrm.Write(buf, offset, count, false);
        }

        /// <summary>Flushes all remaining bytes to the stream.</summary>
        public override void Flush() {
            try {
                // Flush out any remaining bytes first
                ftpStrm.Write(WNK.Empty, 0, 0, true);
            } catch (System.Exception e) {
                // Any failure from the flush, of whatever type, is rethrown wrapped in IgK.
                throw new IgK(e);
            } finally {
                // The finally block runs even when the flush throws, so a stream built with
                // disconnect set always drops the connection on flush, whether or not the pending
                // bytes went out.
                if (disconnectOnClose) {
                    // Close the socket on flush
                    ftpStrm.Disconnect();
                }
            }
        }
    }
}
