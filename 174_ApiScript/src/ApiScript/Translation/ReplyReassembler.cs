namespace ApiScript.Translation {

        /**
	 * Collects the received data and hands each reply to the stream registered for its request.
	 */
    internal class ReplyReassembler : IDataSink {
        /**
         * Remaining size of the current response message (excluding the header).
         */
        private int remainingLength;

        /**
         * Response streams by request ID.
         */
        private ColumnMap<string, ByteStreamBase> streams = new ColumnMap<string, ByteStreamBase>();

        /**
         * Header of the response being read.
         */
        private TimeoutSettings header = null;

        /**
         * Holds data that arrived before a whole header could be read.
         */
        private MemoryStreamBuffer pending = new MemoryStreamBuffer();

        /**
         * Response stream being filled.
         */
        private ByteStreamBase currentStream = null;

        /**
         * Constructor
         */
        public ReplyReassembler() {
            // Starts expecting a new header.
            this.ResetHeader();
        }

        /**
	     * Registers the stream receiving the reply to a request.
	     */
        public void RegisterReply(int requestId, ByteStreamBase stream) {
            streams.j(requestId + "", stream);
        }

        // Removes the stream registered for a request.
        public void UnregisterReply(int requestId) {
            // This call form removes the key from the map.
            streams.j(requestId + "");
        }

        /**
         * Reads the header of the response message and passes the data to the stream of its request.
         * @return Number of bytes consumed
         */
        private int ReadChunk(byte[] data, int offset, int length) {
            int consumed = 0;
            if (null == header) {
                // Fewer than 16 bytes cannot hold a header; they are kept and 0 is returned, which
                // ends the Dispatch loop.
                if (length < 16) { // Does not include the entire header -> wait for the next buffer.
                    pending.E(data, offset, length);
                    return consumed;
                }

                header = ProtocolConstants.ReadHeader(data, offset);

                // Get the stream of the target request.
                if (streams.ContainsKey(header.GetWriteTimeout() + "")) {
                    currentStream = streams.U(header.GetWriteTimeout() + "");
                } else {
                    // A reply whose request ID is not registered stops the dispatch with an error.
                    ResetHeader();
                    throw ErrorMessages.CreateException("ResponseDispatcher", "Unable to find the requestID {0}.", header.GetWriteTimeout());
                }

                // The stream is given the full message length before any bytes are written.
                currentStream.SetReadPosition(header.GetConnectTimeout());

                byte[] headerBytes = new byte[16];
                BufferUtility.v(data, offset, headerBytes, 0, headerBytes.Length);
                currentStream.WriteBytes(headerBytes, 0, headerBytes.Length);

                // The header counts toward the total length; a 100-byte message leaves 84 bytes to
                // transfer.
                remainingLength = (header.GetConnectTimeout() - headerBytes.Length);
                consumed += headerBytes.Length;
                offset += headerBytes.Length;
                length -= headerBytes.Length;
            }

            // The rest of the message fits in this chunk, so the header is reset for the next
            // message in the same buffer.
            if (remainingLength <= length) {
                // Transfer the rest of the response message to its stream.
                byte[] rest = new byte[remainingLength];
                BufferUtility.v(data, offset, rest, 0, remainingLength);
                currentStream.WriteBytes(rest, 0, rest.Length);
                consumed += rest.Length;

                // Initialize for the next response message.
                this.ResetHeader();
            } else {
                // With offset 0 the whole array is written without copying; this assumes length
                // covers the whole array.
                if (0 == offset) {
                    currentStream.WriteBytes(data, 0, length);
                    remainingLength -= length;
                    consumed += length;
                } else {
                    // Transfer the part of the response message in the data to its stream.
                    byte[] part = new byte[length];
                    BufferUtility.v(data, offset, part, 0, part.Length);
                    currentStream.WriteBytes(part, 0, part.Length);
                    remainingLength -= part.Length;
                    consumed += part.Length;
                }
            }
            return consumed;
        }

        /**
         * Distributes received data over the response streams.
         */
        public bool Dispatch(byte[] data, int offset, int length) {
            byte[] buffer;
            int consumed;

            // Held bytes come first so that a split header can be read whole.
            if (pending.o() > 0) {
                // Prepend the data held from the previous call.
                pending.E(data, offset, length);
                buffer = pending.c();
                offset = 0;
                length = buffer.Length;
                pending.t();
            } else {
                buffer = data;
            }

            // Stops when a chunk consumes nothing or all data has been used.
            while ((consumed = this.ReadChunk(buffer, offset, length)) > 0) {
                offset += consumed;
                length -= consumed;
                if (length == 0) {
                    break;
                }
            }
            return true;
        }

        /*
         * Initializes the header of the response message.
         */
        private void ResetHeader() {
            header = null;
            remainingLength = 0;
        }
    }
}
