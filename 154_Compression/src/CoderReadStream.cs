/*
 * Read-only System.IO.Stream view of a CoderStream, so stream-based engines can read what a coder
 * produced. Read, Length and Position pass straight through. Seeking, resizing and writing throw
 * NotSupportedException, the Position setter does nothing, and Flush has no effect.
 */
using System;

namespace Compression
{
    internal sealed class CoderReadStream: System.IO.Stream
    {
        private CoderStream lzmaout = null;
        internal CoderReadStream(CoderStream strm)
        {
            this.lzmaout = strm;
        }
        
        /// <summary>
        /// CoderStream.Read reports end of data as 0, never as -1, which matches the Stream
        /// contract.
        /// </summary>
        public override int Read(byte[] buf,int offset, int count)
        {
            int tmp = this.lzmaout.Read(buf,offset,count);
            return tmp;
        }

        public override bool CanRead
        {
            get {
                bool tmp = true;
                return tmp;
            }
        }

        public override bool CanSeek
        {
            get {
                bool tmp = false;
                return tmp;
            }
        }

        public override bool CanWrite
        {
            get {
                bool tmp = false;
                return tmp;
            }
        }

        public override void Flush()
        {
        }

        /// <summary>
        /// The declared size from SetSize if one was given, otherwise the number of bytes written
        /// so far.
        /// </summary>
        public override long Length
        {
            get {
                long tmp = this.lzmaout.GetSize();
                return tmp;
            }
        }

        public override long Position
        {
            get {
                // Bytes read so far from the underlying CoderStream.
                long tmp =this.lzmaout.GetPosition();
                return tmp;
            }
            set {
            }
        }

        public override long Seek(long offset, System.IO.SeekOrigin origin)
        {
            throw new System.NotSupportedException("Not Support seek");
        }

        public override void SetLength(long value)
        {
            throw new System.NotSupportedException("Not Support set length");
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new System.NotSupportedException("Not Support write");
        }
    }
}
