using System.IO;

namespace dgp220H
{
    /// <summary>
    /// Defines the header information in the reply message.
    /// </summary>
    internal abstract class lqF
    {
        /// <summary>
        /// The MongoDB message header information.
        /// </summary>
        protected internal readonly MessageHeader W;

        /// <summary>
        /// Initializes a new instance of the <see cref="lqF"/> class.
        /// </summary>
        protected internal lqF(MessageHeader header)
        {
            this.W = header;
        }

        /// <summary>
        /// Returns the header information on the reply message.
        /// </summary>
        /// <returns>the header information on the reply message.</returns>
        public MessageHeader w()
        {
            MessageHeader header = this.W;
            return header;
        }

        /// <summary>
        /// Reads the reply message's header information from the given server results buffer.
        /// </summary>
        /// <param name="buffer">the <see cref="lmi"/> instance with the wire protocol result of the MongoDB.</param>
        /// <param name="originRequestId">The origin request ID for representation message.</param>
        /// <returns>The header information of the response packet.</returns>
        public static lqF Q(lmi buffer, int originRequestId)
        {
            // Reads the default header with 16 bytes.
            byte[] header = new byte[16];
            // The standard header is 16 bytes. A read of zero bytes or fewer means no reply
            // arrived.
            int readHeader = buffer.Wx(header);
            if (readHeader <= 0)
            {
                throw lNg.X("readHeader", "Unable to read the header of reply message response to {0}.", originRequestId);
            }
            MessageHeader ordinaryHeader = lND.o(header, 0);

            // Retrieves the content of the response after the default header.
            lqF replyHeader = null;
            try
            {
                // OP_MSG
                if (ordinaryHeader.v() == 2013)
                {
                    // For an OP_MSG reply (operation code 2013), 5 more bytes are read and given
                    // to lqP.
                    byte[] bitFlagsAndCursorId = new byte[5];
                    int readBitFlag = buffer.Wx(bitFlagsAndCursorId);
                    if (readBitFlag <= 0)
                    {
                        throw lNg.X("readHeader", "Unable to read the header of reply message response to {0}.", originRequestId);
                    }
                    int bitFlag = lyu.B(bitFlagsAndCursorId, 0);
                    // Only 5 bytes were read, so an int read at offset 4 goes past the buffer
                    // unless lyu.B handles that.
                    int cursorId = lyu.B(bitFlagsAndCursorId, 4);
                    replyHeader = new lqP(ordinaryHeader, cursorId);
                }
                else
                {
                    // Any other operation code is read as a 20-byte legacy reply header: flags (4
                    // bytes), cursor ID (8), then two 4-byte ints.
                    byte[] bitFlagsAndCursorId = new byte[20];
                    int readBitFlag = buffer.Wx(bitFlagsAndCursorId);
                    if (readBitFlag <= 0)
                    {
                        throw lNg.X("readHeader", "Unable to read the header of reply message response to {0}.", originRequestId);
                    }
                    int containerOffset = 0;
                    int responseFlags = lyu.D(bitFlagsAndCursorId, containerOffset);
                    containerOffset += 4;
                    long cursorId = lyu.T(bitFlagsAndCursorId, containerOffset);
                    containerOffset += 8;
                    int column = lyu.D(bitFlagsAndCursorId, containerOffset);
                    containerOffset += 4;
                    int offset = lyu.D(bitFlagsAndCursorId, containerOffset);
                    replyHeader = new lqc(ordinaryHeader, responseFlags, cursorId, column, offset);
                }
                return replyHeader;
            }
            catch (System.IO.IOException ie)
            {
                // I/O errors are rethrown as the same header-read failure, with the request ID
                // included.
                throw lNg.X("readHeader", "Unable to read the header of reply message response to {0}.", originRequestId);
            }
        }

        /// <summary>
        /// Returns the metadata information on the reply message.
        /// </summary>
        /// <returns>the metadata information on the reply message that begins at 16th byte in the reply message.</returns>
        public virtual int HM()
        {
            // These defaults return 0 or false; subclasses that carry reply details override them.
            int startingFrom = 0;
            return startingFrom;
        }

        /// <summary>
        /// Return the cursor ID on the reply message.
        /// </summary>
        /// <returns>the cursor ID in long type (8) that begins at 20th byte in the reply message.</returns>
        public virtual long HN()
        {
            long cursorID = 0L;
            return cursorID;
        }

        /// <summary>
        /// returns whether there is another Get More request to execute.
        /// </summary>
        public virtual bool T()
        {
            bool hasMore = false;
            return hasMore;
        }
    }
}
