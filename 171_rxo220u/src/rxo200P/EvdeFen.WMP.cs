using EvdeFen;

using System;
using System.Data.Common;
using System.Data.SqlTypes;

using rmz715.rO159;

namespace rxo200P
{
    /// <summary>
    /// Storage that reads its data from a stream or a file.
    /// </summary>
    internal class WMP : WMT, RO
    {
        /* @category Member declarations */
        protected internal System.IO.Stream p_stream;
        /// <summary>
        /// Stored but not checked by any read here; Oi() works from the stream length instead.
        /// </summary>
        protected internal int p_limit;
        /// <summary>
        /// Tracked separately from the stream so iR/iP/iG can move relative to what has been read.
        /// </summary>
        protected internal long p_position = 0L;

        /* @category constructors */
        /// <summary>
        /// Open the given file for reading.
        /// </summary>
        /// <param name="fileName">File name.</param>
        public WMP(string fileName)
        {
            // The file must exist (FileMode.Open); other readers may open it, but writers may not.
            System.IO.Stream stream = System.IO.File.Open(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
            // int.MaxValue means no practical limit.
            Init(stream, int.MaxValue);
        }

        /// <summary>
        /// Open the given file for reading with a limit.
        /// </summary>
        /// <param name="fileName">File name.</param>
        /// <param name="limit">Limit of the storage.</param>
        public WMP(string fileName, int limit)
        {
            System.IO.Stream stream = System.IO.File.Open(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
            Init(stream, limit);
        }

        /// <summary>
        /// Read from the given stream.
        /// </summary>
        /// <param name="stream">Source stream.</param>
        public WMP(System.IO.Stream stream)
        {
            Init(stream, int.MaxValue);
        }

        /// <summary>
        /// Shared by all constructors; it takes the stream without copying or opening anything
        /// else.
        /// </summary>
        private void Init(System.IO.Stream stream, int limit)
        {
            this.p_stream = stream;
            p_limit = limit;
        }

        /* @category Access to characteristics */
        /// <summary>
        /// Check if you can go back to the start of the data.
        /// </summary>
        /// <returns>True if the stream can seek.</returns>
        public bool Oq()
        {
            // Rewinding depends on the underlying stream; network streams usually cannot seek.
            bool result = this.p_stream.CanSeek;
            return result;
        }

        /// <summary>
        /// Returns always true.
        /// </summary>
        public bool OC()
        {
            bool result = true;
            return result;
        }

        /// <summary>
        /// Check if the data can be cached.
        /// </summary>
        /// <returns>Returns always false.</returns>
        public bool OM()
        {
            bool result = false;
            return result;
        }

        /// <summary>
        /// Check if this storage can be the source.
        /// </summary>
        /// <returns>Returns always true.</returns>
        public bool OL()
        {
            bool result = true;
            return result;
        }

        /// <summary>
        /// Returns always true.
        /// </summary>
        public bool Ob()
        {
            bool result = true;
            return result;
        }

        /* @category Access business operations */
        /// <summary>
        /// Moves to a new position relative to the given origin.
        /// </summary>
        /// <exception cref="System.IO.IOException">Seeking is not supported.</exception>
        public void GG(long offset, WMg origin)
        {
            // Origins outside the three listed are ignored without error.
            if (this.Oq())
            {
                switch (origin)
                {
                    case WMg.Current:
                        this.p_stream.Seek(offset, System.IO.SeekOrigin.Current);
                        break;
                    case WMg.Begin:
                        this.p_stream.Seek(offset, System.IO.SeekOrigin.Begin);
                        break;
                    case WMg.End:
                        this.p_stream.Seek(offset, System.IO.SeekOrigin.End);
                        break;
                }
                p_position = this.p_stream.Position;
            }
            else
            {
                // Thrown only when the stream cannot seek, never for an unknown origin.
                throw new System.IO.IOException("Seek/reset is not supported.");
            }
        }

        /* @category Stream methods */
        /// <summary>
        /// Reads bytes from the stream into the given buffer.
        /// </summary>
        /// <param name="buffer">Buffer to retrieve the data to.</param>
        /// <returns>Number of bytes read.</returns>
        public int ia(byte[] buffer)
        {
            // Stream.Read returns 0 at the end, never -1, so the -1 guard only matters for a
            // nonstandard stream.
            int read = this.p_stream.Read(buffer, 0, buffer.Length);
            // Example: reading 4096 bytes at position 1000 leaves p_position at 5096.
            p_position += read == -1 ? 0 : read;
            return read;
        }

        /// <summary>
        /// Reads a block of bytes from the stream into the given buffer.
        /// </summary>
        /// <param name="buffer">Buffer to retrieve the data to.</param>
        /// <param name="offset">Offset of the first byte to retrieve.</param>
        /// <param name="count">Number of bytes to retrieve.</param>
        /// <returns>Number of bytes read.</returns>
        public int aa(byte[] buffer, int offset, int count)
        {
            // Reads may return fewer than count bytes; callers must loop until 0.
            int read = this.p_stream.Read(buffer, offset, count);
            p_position += read == -1 ? 0 : read;
            return read;
        }

        /// <summary>
        /// Not used.
        /// </summary>
        public void iD(byte[] buffer)
        {
        }

        /// <summary>
        /// Not used.
        /// </summary>
        public void aD(byte[] buffer, int offset, int count)
        {
        }

        /// <summary>
        /// Forwards the position by some number of bytes.
        /// </summary>
        /// <param name="len">Number of bytes to forward.</param>
        public void iR(long len)
        {
            // Setting Position needs a seekable stream; on one that cannot seek this throws
            // NotSupportedException.
            p_position += len;
            this.p_stream.Position = p_position;
        }

        /// <summary>
        /// Moves the position back by some number of bytes.
        /// </summary>
        /// <param name="len">Number of bytes to push back.</param>
        public void iP(long len)
        {
            // A len larger than p_position makes the position negative, and the stream throws on
            // the Position assignment.
            p_position -= len;
            this.p_stream.Position = p_position;
        }

        /// <summary>
        /// Moves to the given position.
        /// </summary>
        /// <param name="pos">Position within data.</param>
        public void iG(int pos)
        {
            // Example: at 500, iG(200) moves back by 300; iG(800) moves forward by 300.
            if (pos <= p_position)
            {
                this.iP(p_position - pos);
            }
            else
            {
                this.iR(pos - p_position);
            }
        }

        /// <summary>
        /// Resets the stream to the start.
        /// </summary>
        public void OK()
        {
            // Rewinds by setting Position, so it only works on seekable streams.
            iG(0);
        }

        /// <summary>
        /// Closes the stream.
        /// </summary>
        public void Pa()
        {
            // After closing, every other member that touches the stream throws.
            this.p_stream.Close();
        }

        /// <summary>
        /// Not used.
        /// </summary>
        public void ON()
        {
        }

        /// <summary>
        /// Return the remaining length of the stream.
        /// </summary>
        public long Oi()
        {
            // Needs a stream that reports Length; non-seekable streams throw here. Example: length
            // 10000 at position 2500 gives 7500.
            long result = this.p_stream.Length - p_position;
            return result;
        }
    }
}
