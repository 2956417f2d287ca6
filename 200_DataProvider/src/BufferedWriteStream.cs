/*
 * Write-only stream that gathers bytes in a 4096-byte buffer and, on each Flush, sends the
 * buffered block to one of two destinations chosen by the constructor: the StreamWrapper target
 * when writesToStream is true, otherwise the FileSink. Each flushed block is also passed to crc.Y
 * and, when a sink was given, to sink.yb. Position counts every byte accepted by Write or
 * WriteByte, whether flushed or not. Length reports writtenLength, which only SetWrittenLength
 * changes. Close only flushes, so buffered bytes reach the destinations through Flush or Close.
 */
using System;
using System.IO;

namespace DataProvider
{
    internal sealed class BufferedWriteStream : Stream, IDataSink2
    {
        private bool writesToStream = false;
        private FileSink fileSink = null;
        private StreamWrapper targetStream = null;
        private long writtenLength = 0L;
        private long position = 0L;
        /// <summary>
        /// The checksum object only sees bytes inside Flush, so bytes still in the buffer have not
        /// been passed to it when GetCrcValue is called.
        /// </summary>
        private Crc322 crc = new Crc322();
        private byte[] singleByte = new byte[1];
        private IDataSink sink = null;
        private byte[] buffer = new byte[4096];
        private int bufferCount = 0;

        public BufferedWriteStream(FileSink fileSink, IDataSink sink) {
            this.fileSink = fileSink;
            writesToStream = false;
            this.sink = sink;
        }
        public BufferedWriteStream(StreamWrapper targetStream, IDataSink sink) {
            this.targetStream = targetStream;
            writesToStream = true;
            this.sink = sink;
        }
        public long GetWrittenLength() {
            long length = writtenLength;
            return length;
        }
        public void SetWrittenLength(long length) {
            writtenLength = length;
        }
        public StreamWrapper AsCprHandle() {
            StreamWrapper handle = (StreamWrapper)(Stream)this;
            return handle;
        }
        public int GetCrcValue() {
            int result = (int)crc.U();
            return result;
        }
        public long GetPosition() {
            long n = position;
            return n;
        }
        /// <summary>
        /// Flushes only when the buffer is already full before storing. A byte that fills the last
        /// slot therefore stays buffered until the next write or Flush.
        /// </summary>
        public void WriteSingleByte(int value) {
            position += 1L;
            if (bufferCount >= 4096) {
                Flush();
            }
            buffer[bufferCount] = (byte)(value & 255);
            bufferCount++;
        }
        /// <summary>
        /// Copies in chunks no larger than the free space. With 4000 bytes buffered and count 200,
        /// 96 bytes fill the buffer. The next pass flushes all 4096, and the remaining 104 start a
        /// new block.
        /// </summary>
        public override void Write(byte[] data, int offset, int count) {
            // Position advances by the whole count up front, before any flush inside the loop can
            // throw.
            position += (long)count;
            int num = offset;
            while (count > 0) {
                if (bufferCount >= 4096) {
                    Flush();
                }
                int num2 = 4096 - bufferCount;
                int num3 = num2 < count ? num2 : count;
                int num4 = 0;
                while (num4 < num3) {
                    buffer[bufferCount + num4] = data[num + num4];
                    num4++;
                }
                num += num3;
                bufferCount += num3;
                count -= num3;
            }
        }
        public override void WriteByte(byte value) {
            WriteSingleByte((int)value);
        }
        public override void Close() {
            Flush();
        }
        public override void Flush() {
            try {
                // With writesToStream set but targetStream null, the block is not written
                // anywhere. It is still passed to the checksum and sink, and the buffer is still
                // emptied.
                if (writesToStream) {
                    if (targetStream != null) {
                        targetStream.WriteRange(buffer, 0, bufferCount);
                    }
                } else {
                    fileSink.m(buffer, 0, bufferCount);
                }
                crc.Y(buffer, 0u, (uint)bufferCount);
                if (sink != null) {
                    sink.yb(buffer, 0, bufferCount);
                }
                // Reached only after every consumer returned, so an IOException leaves bufferCount
                // as it was and the same block is offered again on the next Flush.
                bufferCount = 0;
            } catch (IOException innerException) {
                // Only IOException is wrapped as ArchiveException; other exceptions pass through
                // unchanged.
                throw new ArchiveException(innerException);
            }
        }
        public override bool CanRead {
            get {
                return false;
            }
        }
        public override bool CanSeek {
            get {
                return false;
            }
        }
        public override bool CanWrite {
            get {
                return true;
            }
        }
        public override long Length {
            get {
                return GetWrittenLength();
            }
        }
        public override long Position {
            get {
                return GetPosition();
            }
            // Assignments are ignored; the stream cannot seek.
            set {
            }
        }
        public override long Seek(long offset, SeekOrigin origin) {
            throw new NotSupportedException("no need to implement");
        }
        public override void SetLength(long value) {
            throw new NotSupportedException("no need to implement");
        }
        public override int Read(byte[] buffer, int offset, int count) {
            throw new NotSupportedException("no need to implement");
        }
    }
}
