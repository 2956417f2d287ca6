/*
 * Write-only System.IO.Stream view of a CoderStream, so engines can write coder output through the
 * standard stream interface. Writes are forwarded, Length reports the declared or written size,
 * and Position reports bytes written. Reading, seeking and resizing throw NotSupportedException,
 * while setting Position and Flush do nothing.
 */
using System;

namespace Compression
{
    internal sealed class CoderWriteStream: System.IO.Stream
    {
        private CoderStream lzmaout = null;
        internal CoderWriteStream(CoderStream strm)
        {
            lzmaout = strm;
        }        
        
        /// <summary>
        /// Each write also advances the CoderStream's byte total and CRC.
        /// </summary>
        public override void Write(byte[] buffer,int offset,int count)
        {
            lzmaout.Write(buffer, offset, count);
        }

        public override bool CanRead
        {
            get {
                bool t = false;
                return t;
            }
        }

        public override bool CanSeek
        {
            get {
                bool t = false;
                return t;
            }
        }

        public override bool CanWrite
        {
            get {
                bool t = true;
                return t;
            }
        }

        public override void Flush()
        {
        }

        public override long Length
        {
            get {
                long t = this.lzmaout.GetSize();
                return t;
            }
        }

        public override long Position
        {
            get {
                long t = this.lzmaout.GetProcessedSize();
                return t;
            }
            set {
            }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            throw new System.NotSupportedException("Not support read");
        }

        public override long Seek(long offset, System.IO.SeekOrigin origin)
        {
            throw new System.NotSupportedException("Not support seek");
        }

        public override void SetLength(long value)
        {
            throw new System.NotSupportedException("Not support set length");
        }
		
    }
}
