/*
 * Read side of one reply message, filled by Append from the network and consumed by parsers that
 * may wait on it. Append parses the header from the first chunk and sizes a buffer for the header
 * plus the payload. Read, Skip and WaitForRange loop on sync until enough bytes arrive, the shared
 * Timeout expires, or an error is set. Positions use a -1 base: position names the last byte
 * consumed, so the next read starts at position + 1.
 */
namespace SapHanaConnector {
    internal sealed class ResponseStream : ValueReader, IMessageStream {
        private MessageHeader header;
        private SocketChannel channel;
        private BufferWriter writer;
        private int messageNumber;
        private readonly object sync = new object();
        private System.Exception error = null;
        private int position = -1;
        private int received = 0;
        public ResponseStream(int messageNumber, SocketChannel channel) {
            this.messageNumber = messageNumber;
            this.channel = channel;
        }
        public void Append(byte[] buffer, int offset, int count) {
            // The first chunk must hold the whole 32-byte header, or Parse throws.
            if (header == null) {
                header = MessageHeader.Parse(buffer, offset, count);
                writer = channel.Y(header.PayloadLength + 32);
            }
            // received is updated under the lock so that waiting readers see the new count when
            // they check again.
            lock (sync) {
                received += count;
                writer.Y(buffer, offset, count);
                SettingMatcher.qz(sync);
            }
        }
        private bool HasBytes(int count) {
            // True when bytes position+1 through position+count are present. Starting from
            // position -1, a 4-byte read needs received to be at least 4.
            int end = position + count;
            lock (sync) {
                return end < received;
            }
        }
        private bool HasRange(int start, int length) {
            int end = start + length;
            lock (sync) {
                return end < received;
            }
        }
        public override void Save() {
            throw new System.IO.IOException(ResourceLocalizer.Format("It doesn't support {0}", "save"));
        }
        public override void Restore() {
            throw new System.IO.IOException(ResourceLocalizer.Format("It doesn't support {0}", "restore"));
        }
        /// <summary>
        /// -1 is allowed and rewinds to before the first byte.
        /// </summary>
        public override void Seek(int offset) {
            if (offset < -1) {
                throw new System.IO.IOException("Invalid seek position:" + offset);
            }
            position = offset;
        }
        public override int Remaining() {
            throw new System.IO.IOException(ResourceLocalizer.Format("It doesn't support {0}", "remains"));
        }
        public override bool HasMore() {
            // Before any chunk arrives, it reports more data because the total length is not yet
            // known.
            return header == null || position + 1 < header.PayloadLength + 32;
        }
        public override void Skip(int count) {
            this.WaitForRange(position, count);
            position += count;
        }
        public override int Read(byte[] buffer, int offset, int count) {
            long now = BufferHelper.N();
            long deadline = -1L;
            if (Timeout > 0) {
                deadline = now + Timeout;
            }
            // Waits through SettingMatcher.qp(sync, 100) and checks again after each wait. A
            // Timeout of zero or less means there is no deadline.
            while (error == null && !this.HasBytes(count) && (deadline < 0L || now < deadline)) {
                lock (sync) {
                    SettingMatcher.qp(sync, 100);
                    now = BufferHelper.N();
                }
            }
            if (error != null) {
                throw new System.IO.IOException(SettingMatcher.qv(error), error);
            }
            // If bytes are still missing, the error is a timeout when the deadline passed, and
            // "Not enough bytes" otherwise.
            if (!this.HasBytes(count)) {
                if (deadline > 0L && now > deadline) {
                    throw new System.IO.IOException(ResourceLocalizer.Format("Failed to parse the reply packet, {0}", "Timeout"));
                }
                throw new System.IO.IOException(ResourceLocalizer.Format("Failed to parse the reply packet, {0}", "Not enough bytes."));
            }
            BufferHelper.G(writer.o(), position + 1, buffer, offset, count);
            position += count;
            return count;
        }
        public void ReleaseBuffer() {
            if (writer != null) {
                writer.d();
            }
        }
        /// <summary>
        /// Works like the wait in Read but for an absolute range. ColumnReader uses it before
        /// copying straight from GetBuffer, and it does not move position.
        /// </summary>
        public void WaitForRange(int start, int length) {
            long now = BufferHelper.N();
            long deadline = -1L;
            if (Timeout > 0) {
                deadline = now + Timeout;
            }
            while (error == null && !this.HasRange(start, length) && (deadline < 0L || now <= deadline)) {
                lock (sync) {
                    SettingMatcher.qp(sync, 100);
                    now = BufferHelper.N();
                }
            }
            if (error != null) {
                throw new System.IO.IOException(SettingMatcher.qv(error), error);
            }
            if (!this.HasRange(start, length)) {
                if (deadline > 0L && now > deadline) {
                    throw new System.IO.IOException(ResourceLocalizer.Format("Failed to parse the reply packet, {0}", "Timeout"));
                }
                throw new System.IO.IOException(ResourceLocalizer.Format("Failed to parse the reply packet, {0}", "Not enough bytes."));
            }
        }
        public int GetPosition() {
            return position;
        }
        public byte[] GetBuffer() {
            return writer.o();
        }
        /// <summary>
        /// Static, so a change affects every stream, starting from each one's next wait call.
        /// </summary>
        public static int Timeout = 60000;
    }
}
