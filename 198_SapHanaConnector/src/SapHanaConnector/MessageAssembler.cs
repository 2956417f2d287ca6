/*
 * Reassembles incoming reply chunks and routes each message to the ResponseStream registered for
 * its message number. Callers must register a stream with CreateMessage before its reply arrives.
 * Receive parses the 32-byte header once enough bytes exist, appends exactly header-plus-payload
 * bytes to that stream, and feeds any surplus into the next message.
 */
namespace SapHanaConnector {
    internal sealed class MessageAssembler : IDataSink {
        private MessageHeader header;
        private SocketChannel channel;
        private System.Exception error = null;
        private int expectedLength = -1;
        private int receivedLength = 0;
        private LookupMap<int, ResponseStream> streams = new LookupMap<int, ResponseStream>();
        private ByteQueue pending = new ByteQueue();
        public MessageAssembler(int bufferSize) {
            channel = new SocketChannel(bufferSize, 130000, 130000);
        }
        public ResponseStream CreateMessage(int messageNumber) {
            ResponseStream stream = new ResponseStream(messageNumber, channel);
            streams.I(messageNumber, stream);
            return stream;
        }
        public bool Receive(byte[] buffer, int offset, int count) {
            try {
                if (header == null) {
                    // Below 32 bytes the header cannot be parsed, so the chunk is handed to
                    // pending.N and the call returns without parsing.
                    if (pending.Y() + count < 32L) {
                        pending.N(buffer, offset, count);
                        return true;
                    }
                    if (pending.Y() > 0L) {
                        pending.N(buffer, offset, count);
                        buffer = pending.d();
                        offset = 0;
                        count = buffer.Length;
                        pending.p();
                    }
                    header = MessageHeader.Parse(buffer, offset, count);
                    // A reply whose number has no registered stream raises an error. Every failure
                    // in this block is stored in error before it is rethrown.
                    if (!streams.ContainsKey(header.MessageNumber)) {
                        throw ResourceLocalizer.CreateException("", "The response message number {0} is invalid.", header.MessageNumber);
                    }
                    expectedLength = header.PayloadLength + 32;
                }
            } catch (System.Exception ex) {
                error = ex;
                throw;
            }
            ResponseStream stream = streams.d(header.MessageNumber);
            int remaining = expectedLength - receivedLength;
            // For example, when 100 bytes are expected, 60 have arrived and a 70-byte chunk comes
            // in, 40 bytes finish this message. The other 30 go back through Receive, where they
            // begin the next header.
            if (remaining <= count) {
                stream.Append(buffer, offset, remaining);
                this.ResetMessage();
                if (remaining == count) {
                    return true;
                }
                return Receive(buffer, offset + remaining, count - remaining);
            }
            stream.Append(buffer, offset, count);
            receivedLength += count;
            return true;
        }
        private void ResetMessage() {
            header = null;
            receivedLength = 0;
            expectedLength = 0;
            pending.p();
        }
    }
}
