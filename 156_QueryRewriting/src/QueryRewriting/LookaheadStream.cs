/*
 * Wraps another stream and, once AllocateBuffer is called, keeps the next bytes read from it in a
 * fixed-size buffer so they can be read again. Read fills the buffer to capacity from the inner
 * stream and serves bytes from it. ResetBufferPosition, or setting Position inside the buffered
 * window, rewinds within those bytes. When a read runs past a full buffer, or Position moves
 * outside the window, the buffer is dropped and later reads go straight to the inner stream.
 * Position is reported relative to the inner stream, adjusted for buffered bytes not yet read.
 */
using System.IO;

namespace QueryRewriting
{
    internal sealed class LookaheadStream : Stream
    {
        private Stream inner;
        private byte[] buffer;
        private int bufferLength; // number of bytes read into the buffer
        private int bufferPosition; // current position in the buffer

        public override bool CanRead
        {
            get
            {
                return inner.CanRead;
            }
        }

        public override bool CanSeek
        {
            get
            {
                return inner.CanSeek;
            }
        }

        public override bool CanWrite
        {
            get
            {
                return inner.CanWrite;
            }
        }

        public override void Flush()
        {
            inner.Flush();
        }

        public override long Length
        {
            get
            {
                return inner.Length;
            }
        }

        public override long Position
        {
            get
            {
                long val;
                if (buffer != null)
                {
                    // The inner stream sits bufferLength bytes past the buffer's start. For
                    // example, 16 bytes buffered from position 100 leave inner at 116, and with
                    // bufferPosition 4 this reports 104.
                    val = inner.Position - bufferLength + bufferPosition;
                }
                else
                {
                    val = inner.Position;
                }
                return val;
            }
            set
            {
                if (buffer != null)
                {
                    // Start of the window the buffer covers. FillBuffer advances inner.Position
                    // and bufferLength by the same amount, so start stays valid after the call
                    // below.
                    long start = inner.Position - bufferLength;
                    if (value >= start && value < (start + buffer.Length))
                    {
                        FillBuffer();
                        // The target is inside the window but beyond what the inner stream could
                        // supply, because it ended before the buffer filled, so the buffer cannot
                        // reach it.
                        if (value < (start + bufferLength))
                        {
                            bufferPosition = (int)(value - start);
                            return;
                        }
                        else
                        {
                            throw new System.Exception("Cannot set position");
                        }
                    }
                    else
                    {
                        // The target is outside the window, so the buffered bytes are abandoned
                        // and the inner stream is positioned directly.
                        buffer = null;
                    }
                }
                inner.Position = value;
            }
        }

        public override int Read(byte[] data, int offset, int size)
        {
            int readCount;
            if (buffer == null)
            {
                readCount = inner.Read(data, offset, size);
            }
            else
            {
                // Tops the buffer up to capacity first, so the first read after AllocateBuffer may
                // pull more bytes from inner than were requested.
                FillBuffer();
                int size1 = System.Math.Min(size, bufferLength - bufferPosition);
                System.Array.Copy(buffer, bufferPosition, data, offset, size1);
                bufferPosition += size1;
                offset += size1;
                size -= size1;
                // The buffer is dropped in favour of direct reads only once it is full. For
                // example, an 8-byte buffer and a 20-byte request copy 8 bytes, drop the buffer
                // and read the other 12 from inner. If inner could not fill the buffer, only the
                // buffered bytes are returned, and the next Read tries to fill it again.
                if (bufferLength >= buffer.Length && size != 0)
                {
                    buffer = null;
                    readCount = inner.Read(data, offset, size) + size1;
                }
                else
                {
                    readCount = size1;
                }
            }
            return readCount;
        }

        public override long Seek(long offset, SeekOrigin val)
        {
            return inner.Seek(offset, val);
        }

        public override void SetLength(long value)
        {
            inner.SetLength(value);
        }

        public override void Write(byte[] data, int offset, int size)
        {
            inner.Write(data, offset, size);
        }

        public void AllocateBuffer(int buffersize)
        {
            if (buffersize <= 0)
            {
                //pointless to buffer if allocated buffer is too small
                return;
            }

            // Replaces any earlier buffer and discards its bytes; capture starts at the inner
            // stream's current position.
            buffer = new byte[buffersize];
            bufferLength = bufferPosition = 0;
        }

        public void ResetBufferPosition()
        {
            // Rewinds to the first buffered byte; this affects reads only while buffer is
            // non-null.
            bufferPosition = 0;
        }

        private void FillBuffer()
        {
            if (buffer != null && bufferLength < buffer.Length)
            {
                int readCount = inner.Read(buffer, bufferLength, buffer.Length - bufferLength);
                bufferLength += readCount;
            }
        }

        public override void Close()
        {
            base.Close();
            // inner is set to null afterwards, so a repeated Close does not close it again.
            if (inner != null)
            {
                inner.Close(); //close the underlying stream
                inner = null;
            }
        }
    }
}
