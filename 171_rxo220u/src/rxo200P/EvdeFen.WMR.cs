using EvdeFen;

using System;
using System.Data.Common;
using System.Data.SqlTypes;

using rmz715.rO159;

namespace rxo200P
{
    /// <summary>
    /// Buffer storage that add row by row dynamically in memory.
    /// </summary>
    internal class WMR : WMT, RO
    {
        /* @category Member declarations */
        /// <summary>
        /// in memory buffer.
        /// </summary>
        private Oy p_memoryBuf = new Oy();

        /* @category constructors */
        /// <summary>
        /// Create a basic instance for a buffered storage.
        /// </summary>
        public WMR()
        {
        }

        /* @category Access to characteristics */
        /// <summary>
        /// Check if you can go back to the start of the data
        /// </summary>
        /// <returns>	Returns always false.</returns >
        public bool Oq()
        {
            // The buffer keeps no read position, so going back to the start is not offered.
            bool result = false;
            return result;
        }

        /// <summary>
        /// Check if this storage supports the (desside) method.
        /// </summary>
        /// <returns>Returns always false.</returns >
        public bool OC()
        {
            // Reported as unsupported for this storage.
            bool result = false;
            return result;
        }

        /// <summary>
        /// Check if the data can be cached.
        /// </summary>
        /// <returns>  Returns always true.</returns >
        public bool OM()
        {
            // The whole content stays in memory, so it can be cached.
            bool result = true;
            return result;
        }

        /// <summary>
        /// Check if this storage can be the source.
        /// </summary>
        /// <returns>Returns always false.</returns >
        public bool OL()
        {
            // The storage only collects bytes and gives nothing back through ia/aa, so it cannot
            // act as a source.
            bool result = false;
            return result;
        }

        /// <summary>
        /// Check if you can write to this type of storage.
        /// </summary>
        /// <returns>Returns always false.</returns >
        public bool Ob()
        {
            // This flag is false even though iD and aD append bytes; callers use the flag and not
            // whether writes work.
            bool result = false;
            return result;
        }

        /* @category Access business operations */
        /// <summary>
        /// Not used. 
		/// moves to a new position that is relative to the current location.
        /// </summary>
        /// <exception cref="System.IO.IOException">I/O error occurred.</exception>
        public void GG(long offset, WMg origin)
        {
        }

        /* @category Stream methods */
        /// <summary>
        /// Not used.
		/// Reads a block of bytes from the stream and writes the data in a given buffer.
        /// </summary>
        /// <param name="buffer">Buffer to retrieve the data to.</param>
        /// <returns>.Returns always -1</returns>
        /// <exception cref="System.IO.IOException">I/O error occurred.</exception>
        public int ia(byte[] buffer)
        {
            // -1 means no data; callers read the content through ToString() instead.
            int result = -1;
            return result;
        }

        /* @category Stream methods */
        /// <summary>
        /// Not used.
		/// Reads a block of bytes from the stream and writes the data in a given buffer.
        /// </summary> 
        /// <param name="buffer">Buffer to retrieve the data to.</param>
        /// <param name="offset">Offset of the first byte to retrieve.</param>
        /// <param name="count">Number of bytes to retrieve.</param>
        /// <returns>Returns always -1</returns> 
        /// <exception cref="System.IO.IOException">I/O error occurred.</exception>
        public int aa(byte[] buffer, int offset, int count)
        {
            // Returns -1 for the same reason as ia: reads are not served from the buffer.
            int result = -1;
            return result;
        }

        /* @category Stream methods */
        /// <summary>
        /// Writes given contents into the in-memory buffer.
        /// </summary>
        /// <param name="buffer">Array of bytes to write from.</param>
        /// <exception cref="System.IO.IOException">I/O error occurred.</exception>
        public void iD(byte[] buffer)
        {
            // Errors from the buffer are swallowed, so a failed append leaves the buffer short
            // without the caller knowing.
            try
            {
                p_memoryBuf.I(buffer);
            }
            catch (HB) { }
        }

        /* @category Stream methods */
        /// <summary>
        /// Writes a length-specified block of bytes into the in-memory buffer.
        /// </summary>
        /// <param name="buffer">Array of bytes to write from.</param>
        /// <param name="offset">Offset in the byte array to start transferring data.</param>
        /// <param name="count">Number of bytes to copy from the buffer.</param>
        /// <exception cref="System.IO.IOException">I/O error occurred.</exception>
        public void aD(byte[] buffer, int offset, int count)
        {
            // As with iD, an HB thrown while appending is dropped and the caller is not told.
            try
            {
                p_memoryBuf.o(buffer, offset, count);
            }
            catch (HB)
            {
            }
        }

        /// <summary>
        /// Forwards consumed stream of some number of bytes. Not used.
        /// </summary>
        /// <param name="len">Number of bytes to forward.</param>
        /// <exception cref="System.IO.IOException">I/O error occurred.</exception>
        public void iR(long len)
        {
        }

        /// <summary>
        /// Adjust pointer position back by this number of bytes. Not used.
        /// </summary>
        /// <param name="len">Number of bytes to push back.</param>
        /// <exception cref="System.IO.IOException">I/O error occurred.</exception>
        public void iP(long len)
        {
        }

        /// <summary>
        /// Moves to a position that is relative to the current position. Not used.
        /// </summary>
        /// <param name="pos">Position offset within data.</param>
        /// <exception cref="System.IO.IOException">I/O error occurred.</exception>
        public void iG(int pos)
        {
        }

        /// <summary>
        /// Resets the stream.
        /// </summary>
        /// <exception cref="System.IO.IOException">I/O error occurred.</exception>
        public void OK()
        {
            // Clears the buffer, so after a reset the storage is empty rather than rewound.
            p_memoryBuf.Ha();
        }

        /// <summary>
        /// Flushes any un-read portion of the storage. Not used.
        /// </summary>
        public void Pa()
        {
        }

        /// <summary>
        /// Finalizes any writes to the storage. Not used.
        /// </summary>
        public void ON()
        {
        }

        /// <summary>
        /// Return the remaining length available within the limit.
        /// <returns>Always returns -1. Remaining length is dependent on the in-memory buffer, which can change over time.</returns>
        /// </summary>
        public long Oi()
        {
            // -1 means the length is unknown; callers must not treat it as a byte count.
            long result = -1;
            return result;
        }

        /* @category Blob methods */
        /// <summary>
        /// Returns a string representation of the stream.
        /// </summary>
        /// <returns>Object as a string.</returns>
        public override string ToString()
        {
            // The buffered bytes are returned as a string; this is how the collected content is
            // read back.
            string result = p_memoryBuf.HG();
            return result;
        }
    }
}
