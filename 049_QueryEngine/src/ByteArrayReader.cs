/*
 * Reads from an in-memory byte array. position holds the index of the last byte consumed, so the
 * next byte is always at position + 1. MarkPosition and ResetPosition save and restore that index,
 * and SetPosition, Skip and ReadRaw move it. The remaining-count checks compare position + 1
 * against length.
 */
namespace QueryEngine
{
    /// <summary>
    /// Read from an byte[] input stream.
    /// </summary>
    internal class ByteArrayReader : BinaryReaderBase
    {
        private static byte[] Empty = new byte[0];
        private byte[] data;
        /// <summary>
        /// Index of the last byte read; the next read starts at position + 1.
        /// </summary>
        int position;
        int length;
        /// <summary>
        /// Saved position; ResetPosition sets it to -1 once used.
        /// </summary>
        int mark;
        public override void MarkPosition()
        {
            this.mark = this.position;
        }

        public override void ResetPosition()
        {
            // A reset consumes the mark, so a second reset without a new MarkPosition leaves
            // position unchanged.
            if (this.mark > -1)
                this.position = this.mark;
            this.mark = -1;
        }

        public override void SetPosition(int newPosition)
        {
            // Stores one less than the target so the next read takes index newPosition;
            // SetPosition(0) makes position -1.
            this.position = newPosition - 1;
        }

        /// <summary>
        /// Returns how many bytes remain to be read.
        /// </summary>
        public override int GetRemainingCount()
        {
            // With length 10 and position 3, bytes 0..3 are consumed and 6 remain.
            int toReturn = (this.length - (this.position + 1));
            return toReturn;
        }

        public override bool HasRemaining()
        {
            bool toReturn = this.position + 1 < this.length;
            return toReturn;
        }

        /// <summary>
        /// Moves position by offset, and a negative offset moves it back.
        /// </summary>
        public override void Skip(int offset)
        {
            this.position += offset;
        }

        public override int ReadRaw(byte[] bytes, int offset, int count)
        {
            // The copy starts at position + 1. position then advances by count, and count itself
            // is returned.
            Clock.Copy(data, position + 1, bytes, offset, count);
            position += count;
            int toReturn = count;
            return toReturn;
        }

        public override int ReadByte()
        {
            // Pre-increments position and reads that index directly, bypassing the shared buffer
            // of the base class.
            int toReturn = (this.data[this.position = this.position + 1] & 0xff);
            return toReturn;
        }
    }
}
