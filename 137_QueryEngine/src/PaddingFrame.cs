/*
 * Represents a run of PADDING as a count of zero bytes. Read counts consecutive zeros and Write
 * emits PaddingLength zeros, with no separate type or length field, because the padding type value
 * is itself zero.
 */
namespace QueryEngine
{
    /// <summary>
    /// This class handles the padding frame.
    /// </summary>
    internal sealed class PaddingFrame : Frame
    {
        /// <summary>
        /// Padding Length
        /// </summary>
        public int PaddingLength;

        /// <summary>
        /// Initializes the padding.
        /// </summary>
        public PaddingFrame()
        {
            // The default instance stands for a single zero byte.
            PaddingLength = 1;
            this.frameType = 0;
        }

        /// <summary>
        /// Initializes the padding.
        /// </summary>
        /// <param name="length">The padding length.</param>
        public PaddingFrame(int length)
        {
            PaddingLength = length;
            this.frameType = 0;
        }

        /// <summary>
        /// Determines whether this frame is ack-eliciting.
        /// </summary>
        public override bool IsAckEliciting()
        {
            bool b = false;
            return b;
        }

        /// <summary>
        /// Parses the frame from given buffer.
        /// </summary>
        /// <param name="buffer">The input buffer.</param>
        public override void Read(QuicBuffer buffer)
        {
            int start = ((IBufferCursor)buffer).W();
            int i = start;
            // The scan runs from the position W() gives up to C() and stops at the first non-zero
            // byte; for example, three zeros followed by a 0x06 byte give PaddingLength 3.
            while(i < ((IBufferCursor)buffer).C() && buffer.W(i) == 0)
            {
                i++;
            }
            // The index of the first non-zero byte, or C() if the zeros reach it, is passed to
            // buffer.g.
            buffer.g(i);
            PaddingLength = i - start;
        }

        /// <summary>
        /// Encodes with given buffer.
        /// </summary>
        /// <param name="buffer">The output buffer.</param>
        public override void Write(QuicBuffer buffer)
        {
            // A new byte array is already zero-filled; a PaddingLength of 0 writes nothing, and a
            // negative one makes the array creation throw OverflowException.
            byte[] temp = new byte[PaddingLength];
            for (int i = 0; i < temp.Length; i++)
            {
                temp[i] = 0;
            }
            buffer.x(temp);
        }

        /// <summary>
        /// Gets a string that formats the information about this frame.
        /// </summary>
        public override string ToString()
        {
            string str = "PADDING: (" + this.PaddingLength + ")";
            return str;
        }
    }
}
