using System;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Security;
using System.Web;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Transactions;
namespace App.Events
{
    internal sealed class MemoryTransport : Transport
    {

        private byte[] buffer;

        // Pos to read from the buffer
        private int position;

        // End position of the data in the buffer
        private int limit;

        public MemoryTransport()
        {
        }
        public void SetBuffer(byte[] buf)
        {
            this.SetBufferRange(buf, 0, buf.Length);
        }


        /// <summary>
        /// Wrap the specified byte array into a memory buffer by pointers.
        /// The pointers are corresponding to the specific positions and length in the data. No data copy.
        /// </summary>
        /// <param name="buf">The data source.</param>
        /// <param name="off">The starting position to wrap.</param>
        /// <param name="len">The length of data should be wrapped in.</param>
        public void SetBufferRange(byte[] buf, int off, int len)
        {
            buffer = buf;
            position = off;
            this.limit = off + len;
        }

        #region TTransport Members

        /// <summary>
        /// Close a memory transport, clear nothing.
        /// </summary>
        public override void Close()
        {
        }

        /// <summary>
        /// Check whether the memory buffer can be accessed easily.
        /// Always returns true.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public override bool IsOpen()
        {
            return true;
        }

        /// <summary>
        /// Open the memory when it is in unknown status, always after construction or close.
        /// </summary>
        public override void Open()
        {
        }


        /// <summary>
        /// Attempt to read at most the specified number of bytes of data from memory buffer, 
        /// place it into buf, begin from the specified offset.
        /// </summary>
        /// <param name="buf">The buffer to store the data.</param>
        /// <param name="off">The location in buffer to store them.</param>
        /// <param name="len">The maximum number of bytes would be read.</param>
        public override int Read(byte[] buf, int off, int len)
        {
            int available = this.AvailableBytes();
            int iRead = len > available ? available : len;

            if (iRead > 0)
            {
                Array.Copy(buffer, position, buf, off, iRead);
                this.Advance(iRead);
            }

            return iRead;
        }

        /// <summary>
        /// Write the specified length of data into the memory buffer, 
        /// starts from the specified offset.
        /// </summary>
        /// <param name="buf">The data to write.</param>
        /// <param name="off">The start position of the data.</param>
        /// <param name="len">The length of the data to write.</param>
        public override void Write(byte[] buf, int off, int len)
        {
            // Not supported.
        }


        /// <summary>
        /// Get the bytes in the memory.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public int AvailableBytes()
        {
            return this.limit - position;
        }


        /// <summary>
        /// Move the position of the input stream location.
        /// </summary>
        /// <param name="offset">The specific movement of the stream.</param>
        public void Advance(int offset)
        {
            position += offset;
        }

        protected override void Dispose(bool disposing)
        {
            Dispose();
        }
        #endregion
    };
}
