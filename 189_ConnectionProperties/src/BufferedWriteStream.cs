/*
 * Collects written bytes in a 4096-byte buffer and hands each full or flushed buffer to one of two
 * sinks chosen by the constructor: a ByteStream, through its MA, or an ArchiveFileStream, through
 * its D. Every flush also feeds the same bytes into a running CRC and, when a callback is set,
 * passes them to the callback's fb. Write and WriteByte only fill the buffer and count bytes. Data
 * reaches the sink on the next overflow, on Flush or on Close, so callers must Flush or Close
 * before reading the checksum through GetDiskNumber.
 */
using System;

namespace ConnectionProperties
{
    internal sealed class BufferedWriteStream : System.IO.Stream, IOutStreamInfo
    {
        /// <summary>
        /// Selects the sink in Flush: true sends to target, false to archiveFile. Only the
        /// constructors set it.
        /// </summary>
        private bool writesToStream = false;
        private ArchiveFileStream archiveFile = null;
        private ByteStream target = null;
        /// <summary>
        /// Changed only through SetPosition and reported as Length; writing never moves it.
        /// </summary>
        private long position = 0;
        /// <summary>
        /// Counts every byte accepted by Write and WriteByte, including bytes still waiting in the
        /// buffer; reported as Position.
        /// </summary>
        private long bytesWritten = 0;
        private Crc32 crc = new Crc32();
        private byte[] singleByte = new byte[1];

        private IArchiveCallback callback = null;

        private byte[] buffer = new byte[4096];
        private int bufferCount = 0;



        public BufferedWriteStream(ArchiveFileStream file, IArchiveCallback SO)
        {
            this.archiveFile = file;
            this.writesToStream = false;
            callback = SO;
        }
        public BufferedWriteStream(ByteStream target_, IArchiveCallback SO)
        {
            this.target = target_;
            this.writesToStream = true;
            callback = SO;
        }
        public long GetPosition()
        {
            long s = this.position;
            return s;
        }
        public void SetPosition(long value)
        {
            this.position = value;
        }
        public ByteStream AsStreamInterface()
        {
            ByteStream me = this;
            return me;
        }
        public int GetDiskNumber()
        {
            // Returns the CRC over the bytes flushed so far; bytes still in the buffer are left
            // out until the next Flush.
            int clock = (int)crc.Finish();
            return clock;
        }

        public long GetBytesWritten()
        {
            long vptr_pos = bytesWritten;
            return vptr_pos;
        }


        public void WriteBufferedByte(int value)
        {
            bytesWritten++;
            // The buffer is emptied lazily: a full buffer is flushed only when another byte
            // arrives, so after exactly 4096 bytes nothing has reached the sink yet.
            if (bufferCount >= 4096)
            {
                this.Flush();
            }
            // Only the low 8 bits of value are stored.
            buffer[bufferCount] = (byte)(value & 255);
            bufferCount++;
        }
        public override void Write(byte[] buf, int offset, int len)
        {
            bytesWritten += len;
            int ofs = offset;
            while (len > 0)
            {
                if (bufferCount >= 4096)
                {
                    this.Flush();
                }

                // Copies no more than the free space; e.g. with 4000 bytes buffered and len 200,
                // the first pass copies 96, and the next pass flushes and copies the remaining
                // 104.
                int n = 4096 - bufferCount;
                int copyBytes = (n < len) ? n : len;
                for (int i = 0; i < copyBytes; ++i)
                {
                    buffer[bufferCount + i] = buf[ofs + i];
                }

                ofs += copyBytes;
                bufferCount += copyBytes;
                len -= copyBytes;
            }
        }

        public override void WriteByte(byte b)
        {
            this.WriteBufferedByte(b);
        }

        public override void Close()
        {
            // flush data
            this.Flush();
        }
        public override void Flush()
        {
            try
            {
                // With a null target in stream mode the bytes are still checksummed, passed to the
                // callback and then dropped.
                if (this.writesToStream)
                {
                    if (this.target != null)
                    {
                        this.target.MA(buffer, 0, bufferCount);
                    }
                }
                else
                {
                    this.archiveFile.D(buffer, 0, bufferCount);
                }
                crc.Update(buffer, 0, (uint)bufferCount);
                if (this.callback != null)
                {
                    this.callback.fb(buffer, 0, bufferCount);
                }
                // Reached only when sink, CRC and callback all returned; if any of them throws,
                // the count is kept and a later Flush sends the same bytes again.
                bufferCount = 0;
            }
            catch (System.IO.IOException e)
            {
                throw new EdiException(e);
            }
        }
        public override bool CanRead
        {
            get
            {
                bool r;
                r = false;
                return r;
            }
        }
        public override bool CanSeek
        {
            get
            {
                bool r;
                r = false;
                return r;
            }
        }
        public override bool CanWrite
        {
            get
            {
                bool r;
                r = true;
                return r;
            }
        }
        public override long Length
        {
            get
            {
                long r;
                r = this.GetPosition();
                return r;
            }
        }
        public override long Position
        {
            get
            {
                long r;
                r = this.GetBytesWritten();
                return r;
            }
            // Assigning Position does nothing; the getter always reports bytes written.
            set
            {
            }
        }
        public override long Seek(long offset, System.IO.SeekOrigin origin)
        {
            throw new System.NotSupportedException("no need to implement");
        }
        public override void SetLength(long value)
        {
            throw new System.NotSupportedException("no need to implement");
        }
        public override int Read(byte[] buffer, int offset, int count)
        {
            throw new System.NotSupportedException("no need to implement");
        }
    }
}
