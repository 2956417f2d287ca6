/*
 * Produces a gzip or deflate compressed byte stream on demand from an initial byte array followed
 * by whatever a source CipherStream yields. The constructor creates the compressor and feeds it
 * the initial bytes. Each Read drains the current compressed block. When the block runs out,
 * FillBuffer pulls up to 256 KiB from the source, compresses and flushes it into the ByteBuffer3,
 * and takes the result as the next block. Once the source is exhausted the compressor is closed,
 * so its final bytes are served last, and reads then return 0.
 */
using QueryRewriting;
using System.Security.Cryptography.X509Certificates;

namespace QueryRewriting
{
    internal sealed class CompressedReadStream : CipherStream
    {
        private CipherStream source = null;
        /// <summary>
        /// Sink the compressor writes into; it is emptied each time its contents become the next
        /// block.
        /// </summary>
        private ByteBuffer3 compressed = new ByteBuffer3();
        /// <summary>
        /// Block being served; only its first currentLength bytes count, and readPosition marks how
        /// many of them were already returned.
        /// </summary>
        private byte[] current = EmptyArrays.Bytes;
        private byte[] singleByte = new byte[1];
        private int currentLength = 0;
        private int readPosition = 0;
        /// <summary>
        /// Null if creation failed and after the final block, which makes FillBuffer return with
        /// nothing.
        /// </summary>
        private System.IO.Stream compressor = null;

        public CompressedReadStream(string encoding, byte[] data, CipherStream source)
        {
            this.source = source;
            // Any exception while creating the compressor or writing the initial data is
            // swallowed; if creation failed the compressor stays null and every read returns 0.
            try
            {
                // Only "deflate", in any case, selects DeflateStream; null or any other encoding
                // gets gzip.
                if (encoding != null && StringHelper.EqualsIgnoreCase(encoding, "deflate"))
                {
                    this.compressor = new System.IO.Compression.DeflateStream(this.compressed, System.IO.Compression.CompressionMode.Compress);
                }
                else
                {
                    this.compressor = new System.IO.Compression.GZipStream(this.compressed, System.IO.Compression.CompressionMode.Compress);
                }
                if (data != null && data.Length > 0)
                {
                    this.compressor.Write(data, 0, data.Length);
                }
            }
            catch (System.Exception)
            {
            }
        }

        public override int ReadByte()
        {
            int result;
            // A result of 0 from ReadInto means the data is finished, and it is reported as -1 in
            // the same way as Stream.ReadByte.
            if (ReadInto(this.singleByte) == 0)
            {
                result = -1;
            }
            else
            {
                result = this.singleByte[0] & 255;
            }
            return result;
        }

        public override int ReadInto(byte[] buffer)
        {
            int result = Read(buffer, 0, buffer.Length);
            return result;
        }

        /// <summary>
        /// Keeps copying until count bytes are done or FillBuffer produces nothing more, so a short
        /// result means the stream is finished.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            int total = 0;
            while (total < count)
            {
                if (Remaining() == 0)
                {
                    this.FillBuffer();
                }
                if (Remaining() == 0)
                {
                    break;
                }
                int length = System.Math.Min(count - total, Remaining());
                ArrayCopier.Copy(this.current, this.readPosition, buffer, offset + total, length);
                total += length;
                this.readPosition += length;
            }
            return total;
        }

        public override int AvailableBytes()
        {
            // Adds the compressed bytes still buffered to the raw bytes the source still holds,
            // and clamps the sum at 0.
            int available = Remaining() + this.source.AvailableBytes();
            int result = available > 0 ? available : 0;
            return result;
        }

        /// <summary>
        /// Passes the release on and drops the reference; FillBuffer reads from the source, so no
        /// reads may follow this call.
        /// </summary>
        public override void ReleaseSource()
        {
            this.source.ReleaseSource();
            this.source = null;
        }

        private void FillBuffer()
        {
            // Resets the block first, so that if nothing is produced Remaining() is 0 and Read
            // stops.
            this.currentLength = 0;
            this.readPosition = 0;
            if (this.compressor == null)
            {
                return;
            }
            // A source read may yield no compressed output, so this keeps reading until a block
            // appears or the source is finished. A read of 0 while the source still reports
            // available bytes simply loops again.
            while (Remaining() == 0)
            {
                byte[] block = new byte[262144];
                int read = this.source.Read(block, 0, block.Length);
                if (read > 0)
                {
                    this.compressor.Write(block, 0, read);
                    this.compressor.Flush();
                    if (this.compressed.Size() > 0L)
                    {
                        this.current = this.compressed.ToArray();
                        this.currentLength = this.current.Length;
                        this.compressed.Clear();
                    }
                }
                else if (this.source.AvailableBytes() == 0)
                {
                    // Closing makes the compressor write its final bytes; setting it to null makes
                    // every later FillBuffer call return at once, which ends the stream.
                    this.compressor.Flush();
                    this.compressor.Close();
                    this.compressor = null;
                    byte[] rest = this.compressed.ToArray();
                    if (rest.Length > 0)
                    {
                        this.current = rest;
                        this.currentLength = rest.Length;
                    }
                    break;
                }
            }
        }

        private int Remaining()
        {
            int result = this.currentLength - this.readPosition;
            return result;
        }
    }
}
