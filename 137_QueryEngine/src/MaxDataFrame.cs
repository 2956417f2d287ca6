/*
 * Represents a MAX_DATA frame of type 16 that carries one connection-level limit, MaxData, written
 * as a varint after the type and read back the same way.
 */
namespace QueryEngine
{
    /// <summary>
    /// This class handles the MaxData frame.
    /// </summary>
    internal sealed class MaxDataFrame : Frame
    {
        /// <summary>
        /// The data offset.
        /// </summary>
        public long MaxData;

        internal static char[] CharBuffer;

        /// <summary>
        /// Initializes the MaxData frame.
        /// </summary>
        public MaxDataFrame()
        {
            this.frameType = 16;
        }

        /// <summary>
        /// Initializes the MaxData frame.
        /// </summary>
        /// <param name="maxData">The data offset.</param>
        public MaxDataFrame(long maxData)
        {
            this.frameType = 16;
            this.MaxData = maxData;
        }

        /// <summary>
        /// Parses the frame from given buffer.
        /// </summary>
        /// <param name="buffer">The input buffer.</param>
        public override void Read(QuicBuffer buffer)
        {
            // One varint is the whole body; Write must keep emitting exactly this field for the
            // two to stay in step.
            this.MaxData = buffer.ReadVarInt();
        }

        /// <summary>
        /// Encodes with given buffer.
        /// </summary>
        /// <param name="buffer">The output buffer.</param>
        public override void Write(QuicBuffer buffer)
        {
            // The type written is the fixed 16, not this.frameType.
            buffer.k(16);
            buffer.WriteVarInt(this.MaxData);
        }

        /// <summary>
        /// Gets a string that formats the information about this frame.
        /// </summary>
        public override string ToString()
        {
            string str = "MAX_DATA: (MaxData: " + this.MaxData + ")";
            return str;
        }
    }
}
