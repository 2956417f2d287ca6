using System;
using System.Runtime.CompilerServices;

namespace fi220i
{
    /// <summary>
    /// Class defining a Buffer to hold Bytes of Unlimited size.
    /// </summary>

    internal sealed class GrowableBuffer
    {
        protected byte[] buffer;
        private int length;
        #region Method
        protected int Length { get { return length; } private set { length = value; } }
        /// <summary>
        /// Create a Buffer with 32 bytes of size.
        /// </summary>
        public GrowableBuffer() : this(32) { }
        /// <summary>
        /// Construct the buffer with the given size.
        /// </summary>
        /// <param name="capacity"></param>
        public GrowableBuffer(int capacity) { if(capacity > 0) { buffer = new byte[capacity]; } else { throw new System.ArgumentException(); } }
        /// <summary>
        /// Push the byte of data as many as the length specified in bytes starting from the start position into the buffer.
        /// If the size is insufficient, increase the size of the buffer based on the required size.
        /// </summary>
        /// <param name="data">byte data</param>
        /// <param name="offset">Start position</param>
        /// <param name="count">length</param>
        public void Write(byte[] data, int offset, int count) {
            // The checks reject negative and overflowing ranges; offset + count < 0 catches int
            // overflow.
            int size; byte[] grown; if(offset < 0 || offset > data.Length || count < 0 || offset + count > data.Length || offset + count < 0) { throw new System.IndexOutOfRangeException(); } if(count == 0) { return; }
            // Capacity at least doubles, so many small appends copy the old bytes only a
            // logarithmic number of times; for example 32 bytes plus 40 grows to 72.
            size = Length + count; if(size > buffer.Length) { grown = new byte[System.Math.Max(buffer.Length << 1, size)]; System.Array.Copy(buffer, 0, grown, 0, Length); buffer = grown; } System.Array.Copy(data, offset, buffer, Length, count); Length = size;
        }
        /// <summary>
        /// Resets the position of buffer data to 0.
        /// </summary>
        public void Reset() { Length = 0; }
        /// <summary>
        /// Returns byte data arrays pushed into the buffer.
        /// </summary>
        /// <returns>byte[]</returns>
        public byte[] ToArray() { byte[] copy = new byte[Length]; System.Array.Copy(buffer, 0, copy, 0, Length); return copy; }
        /// <summary>
        /// Returns the length of data pushed in the buffer in bytes.
        /// </summary>
        /// <returns></returns>
        public int Count() { return Length; }
        #endregion
    }
}
