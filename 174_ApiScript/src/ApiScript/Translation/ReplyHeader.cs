namespace ApiScript.Translation {
    using System.IO;

    /**
     * Operation reply message.
     */
    internal abstract class ReplyHeader {
        private const int OP_MSG = 2013;
        private const int OP_COMMAND_REPLY = 2012;

        /**
         * Header information read from the reply.
         */
        protected internal readonly TimeoutSettings Connection;

        /**
         * Constructor.
         *
         * @param header The header read from the reply.
         */
        protected internal ReplyHeader(TimeoutSettings header) {
            this.Connection = header;
        }

        /**
         * Gets the header information read from the reply message.
         * @return The header information read from the reply message.
         */
        public TimeoutSettings GetConnection() {
            TimeoutSettings header = Connection;
            return header;
        }

        /**
         * Reads the header of a reply and creates the reply object matching the message type.
         * @param stream The reply's input stream.
         * @return The reply object.
         */
        public static ReplyHeader Read(ByteStreamBase stream) {
            // The 16-byte standard message header is read first; its length and opcode decide how
            // much of the body follows.
            byte[] bArray = new byte[16]; // MsgHeader -> 16 bytes = 4*4
            stream.ReleaseBuffer(bArray);

            TimeoutSettings header = ProtocolConstants.ReadHeader(bArray, 0);
            ReplyHeader reply = null;
            try {
                // The opcode is exposed under the name GetWaitTimeout; it selects which reply
                // class is built.
                if (header.GetWaitTimeout() == OP_MSG) {

                    // flagBits
                    byte[] bufSP = new byte[5]; // 4 bytes + payload type (1 byte)
                    stream.ReleaseBuffer(bufSP);
                    // Only the first four bytes and the byte at offset 4 are read here; the five
                    // bytes are consumed from the stream either way.
                    int flagBits = BinaryHelper.d(bufSP, 0);
                    int payloadType = BinaryHelper.d(bufSP, 4);

                    reply = new SimpleReply(header, payloadType);
                }
                else if (header.GetWaitTimeout() == OP_COMMAND_REPLY) {
                    // Message "CommandReply"
                    byte[] bufSP = new byte[9];
                    stream.ReleaseBuffer(bufSP);
                    // The nine bytes after the header are two 4-byte values and one flag byte read
                    // at offset 8.
                    int metadataValue = BinaryHelper.U(bufSP, 0);
                    int replyValue = BinaryHelper.U(bufSP, 4);
                    int flags = BinaryHelper.d(bufSP, 8);

                    // The command data length is the whole message length minus the 9 fixed bytes
                    // and the 16-byte header; for a 125-byte message this gives 100.
                    int commandDataBytesLength = header.GetConnectTimeout() - 9 - 16/*headerLen*/;

                    reply = new PagedReply(header, metadataValue, replyValue, commandDataBytesLength, flags);
                } else {
                    // "Message"
                    byte[] msgBy = new byte[20];
                    stream.ReleaseBuffer(msgBy);

                    int index = 0;
                    int responseFlags = BinaryHelper.U(msgBy, 0);
                    index += 4;

                    long cursorId = BinaryHelper.w(msgBy, index);
                    index += 8;

                    int startingFrom = BinaryHelper.U(msgBy, index);
                    index += 4;

                    int numberReturned = BinaryHelper.U(msgBy, index);
                    reply = new CursorReply(header, responseFlags, cursorId, startingFrom, numberReturned);
                }
                return reply;
            } catch (IOException) {
                // An I/O failure is reported with the value from GetReadTimeout of the header
                // already read, so the header itself must have been read successfully.
                throw ErrorMessages.CreateException("readHeader", "Unable to read the header of reply message response to {0}.", header.GetReadTimeout());
            }
        }

        /// <summary>
        /// The base class reports no documents, so a reply without a cursor counts as returning
        /// zero rows.
        /// </summary>
        public virtual int ReturnedCount() {
            int num = 0;
            return num;
        }

        /// <summary>
        /// Returning 0 tells CursorFetcher that no further batch is requested.
        /// </summary>
        public virtual long CursorId() {
            long num = 0L;
            return num;
        }

        public virtual bool IsExhausted() {
            bool flag = false;
            return flag;
        }

    }
}
