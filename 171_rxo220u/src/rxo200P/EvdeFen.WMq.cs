using EvdeFen;

using System;
using System.Data.Common;
using System.Data.SqlTypes;

using rmz715.rO159;

namespace rxo200P
{
    /// <summary>
    /// Storage that writes its data to a stream or a file.
    /// </summary>
    internal class WMq : WMT, RO
    {
        /* @category Member declarations */
        private System.IO.Stream g_stream;

        /* @category constructors */
        /// <summary>
        /// Open the given file for appending.
        /// </summary>
        /// <param name="fileName">File name.</param>
        public WMq(string fileName) : this(fileName, true)
        {
        }

        /// <summary>
        /// Open the given file for writing.
        /// </summary>
        /// <param name="fileName">File name.</param>
        /// <param name="append">True to append, false to create the file anew.</param>
        public WMq(string fileName, bool append)
        {
            // Append creates the file if it is missing and keeps existing bytes; Create truncates.
            if (append)
            {
                // The default constructor uses append mode, so writing twice to one file name adds
                // to it.
                g_stream = new System.IO.FileStream(fileName, System.IO.FileMode.Append);
            }
            else
            {
                g_stream = new System.IO.FileStream(fileName, System.IO.FileMode.Create);
            }
        }

        /// <summary>
        /// Write to the given stream.
        /// </summary>
        /// <param name="stream">Target stream.</param>
        public WMq(System.IO.Stream stream)
        {
            // The given stream is used as is; Pa() closes it, which also affects the caller's
            // copy.
            g_stream = stream;
        }

        /* @category Access to characteristics */
        /// <summary>
        /// Returns always false.
        /// </summary>
        public bool Oq()
        {
            // The writer cannot rewind.
            bool result = false;
            return result;
        }

        /// <summary>
        /// Returns always false.
        /// </summary>
        public bool OC()
        {
            bool result = false;
            return result;
        }

        /// <summary>
        /// Returns always true.
        /// </summary>
        public bool OM()
        {
            // Reported as cacheable, like the in-memory buffer.
            bool result = true;
            return result;
        }

        /// <summary>
        /// Returns always false.
        /// </summary>
        public bool OL()
        {
            bool result = false;
            return result;
        }

        /// <summary>
        /// Returns always false.
        /// </summary>
        public bool Ob()
        {
            bool result = false;
            return result;
        }

        /// <summary>
        /// Not used.
        /// </summary>
        public void GG(long offset, WMg origin)
        {
        }

        /* @category Stream methods */
        /// <summary>
        /// Not used, returns always -1.
        /// </summary>
        public int ia(byte[] buffer)
        {
            // -1 tells callers this storage cannot be read.
            int result = -1;
            return result;
        }

        /// <summary>
        /// Not used, returns always -1.
        /// </summary>
        public int aa(byte[] buffer, int offset, int count)
        {
            int result = -1;
            return result;
        }

        /// <summary>
        /// Writes the given contents to the stream.
        /// </summary>
        /// <param name="buffer">Array of bytes to write from.</param>
        public void iD(byte[] buffer)
        {
            // Writing a whole array uses the same path as a block write.
            aD(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Writes a length-specified block of bytes to the stream.
        /// </summary>
        /// <param name="buffer">Array of bytes to write from.</param>
        /// <param name="offset">Offset in the byte array to start transferring data.</param>
        /// <param name="count">Number of bytes to copy from the buffer.</param>
        public void aD(byte[] buffer, int offset, int count)
        {
            // Writes go straight to the stream; nothing reaches disk until ON() or Pa().
            g_stream.Write(buffer, offset, count);
        }

        /// <summary>
        /// Not used.
        /// </summary>
        public void iR(long len)
        {
        }

        /// <summary>
        /// Not used.
        /// </summary>
        public void iP(long len)
        {
        }

        /// <summary>
        /// Not used.
        /// </summary>
        public void iG(int pos)
        {
        }

        /// <summary>
        /// Not used.
        /// </summary>
        public void OK()
        {
        }

        /// <summary>
        /// Closes the stream.
        /// </summary>
        public void Pa()
        {
            // Close also flushes, so calling ON() first is not needed.
            g_stream.Close();
        }

        /// <summary>
        /// Flushes the stream.
        /// </summary>
        public void ON()
        {
            // Pushes buffered bytes to the stream without closing it.
            g_stream.Flush();
        }

        /// <summary>
        /// Returns always -1.
        /// </summary>
        public long Oi()
        {
            // -1 means the remaining length is unknown for a writer.
            long result = -1L;
            return result;
        }
    }
}
