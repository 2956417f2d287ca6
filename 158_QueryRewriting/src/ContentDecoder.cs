/*
 * Decodes gzip- or deflate-encoded content chunk by chunk, and separately builds compressed output
 * streams. Configure picks the encoding and creates either an InflateBuffer or a Decompressor.
 * DecompressChunk buffers incoming bytes until the gzip header, or an optional zlib header, can be
 * parsed and stripped. It then inflates the rest into a reusable output buffer that callers read
 * through GetOutput, OutputLength or ReadOutput. CreateStream compresses data with the configured
 * encoding, either lazily through CompressedReadStream or eagerly into a ByteBufferStream, and
 * Reset clears per-message state.
 */
using QueryRewriting;
using System.Security.Cryptography.X509Certificates;

namespace QueryRewriting
{
    internal sealed class ContentDecoder
    {
        /// <summary>
        /// Clears per-message state but keeps chunk, useDefaultInflater and completed; Configure
        /// must run again before the next DecompressChunk, since the inflaters are dropped here.
        /// </summary>
        public void Reset()
        {
            this.decompressor = null;
            this.inflateBuffer = null;
            this.gzipHeader = null;
            if (this.output != null)
            {
                this.output.Clear();
            }
            this.encoding = null;
            this.stream = null;
            this.zlibHeader = null;
        }

        /// <summary>
        /// True selects InflateBuffer and false selects Decompressor; Configure reads this value,
        /// so it must be set before Configure is called.
        /// </summary>
        public bool UseDefaultInflater()
        {
            bool result = this.useDefaultInflater;
            return result;
        }

        public void SetUseDefaultInflater(bool value)
        {
            this.useDefaultInflater = value;
        }

        public string ContentEncoding()
        {
            string result = this.encoding;
            return result;
        }

        /// <summary>
        /// encoding must be non-null and is matched case-sensitively; any value other than "gzip"
        /// or "deflate" leaves all state unchanged.
        /// </summary>
        public void Configure(string encoding)
        {
            if (encoding.Equals("gzip") || encoding.Equals("deflate"))
            {
                // Exactly one header buffer is created, and that choice tells DecompressChunk
                // which header to expect.
                this.gzipHeader = encoding.Equals("gzip") ? new BufferUtils() : null;
                this.zlibHeader = encoding.Equals("deflate") ? new BufferUtils() : null;
                // The 64 KiB chunk and output buffers are allocated once and then reused across
                // messages.
                if (this.chunk == null)
                {
                    this.chunk = new byte[65536];
                }
                if (this.output == null)
                {
                    this.output = new BufferUtils(65536);
                }
                else
                {
                    this.output.Clear();
                }
                if (this.useDefaultInflater)
                {
                    this.inflateBuffer = new InflateBuffer();
                }
                else
                {
                    this.decompressor = new Decompressor();
                }
                this.encoding = encoding;
            }
        }

        /// <summary>
        /// Returns false while more bytes are needed to finish the header. Those bytes stay
        /// buffered and are parsed again with the next call, so callers just pass each chunk as it
        /// arrives. Returns true once data has been inflated into the output buffer.
        /// </summary>
        public bool DecompressChunk(byte[] data, int offset, int count)
        {
            if (this.gzipHeader != null)
            {
                // The header is re-parsed from the start of all accumulated bytes on every call,
                // which is why position always begins at 0.
                this.gzipHeader.Append(data, offset, count);
                int position = 0;
                byte[] header = this.gzipHeader.ToArray();
                if (position + 3 > header.Length)
                {
                    return false;
                }
                // These are the gzip magic bytes and the deflate method byte; a mismatch throws at
                // once instead of waiting for more data.
                if (header[position++] != 31 || header[position++] != 139 || header[position++] != 8)
                {
                    throw new As4Exception(102, "The GZIP header is invalid.");
                }
                // The flags byte and six fixed bytes (modification time, extra flags and OS) must
                // all be present before any optional field is read.
                if (position + 7 > header.Length)
                {
                    return false;
                }
                int flags = header[position++];
                // The reserved flag bits must be zero.
                if ((flags & 224) != 0)
                {
                    throw new As4Exception(102, "The GZIP header is invalid.");
                }
                position += 6;
                // Extra field: a little-endian 16-bit length followed by that many bytes. For
                // example, length bytes 5 and 1 give 5 + 256 = 261.
                if ((flags & 4) != 0)
                {
                    if (position + 2 > header.Length)
                    {
                        return false;
                    }
                    int low = header[position++];
                    int high = header[position++];
                    int extraLength = low + (high << 8);
                    if (position + extraLength > header.Length)
                    {
                        return false;
                    }
                    position += extraLength;
                }
                // The file name and the comment are zero-terminated. If the scan reaches the end
                // of the buffered bytes, even when the terminator was the last of them, the call
                // waits for more data.
                if ((flags & 8) != 0)
                {
                    while (position < header.Length && header[position++] != 0)
                    {
                    }
                    if (position >= header.Length)
                    {
                        return false;
                    }
                }
                if ((flags & 16) != 0)
                {
                    while (position < header.Length && header[position++] != 0)
                    {
                    }
                    if (position >= header.Length)
                    {
                        return false;
                    }
                }
                // Header CRC: its two bytes are skipped without being checked.
                if ((flags & 2) != 0)
                {
                    if (position + 2 > header.Length)
                    {
                        return false;
                    }
                    position += 2;
                }
                // Everything after the header is compressed data. For example, a header with flags
                // 0 ends at position 10, and the rest of the buffer is inflated in this call.
                // Clearing both header buffers sends later calls straight to inflation.
                data = StringHelper.Slice(header, position, header.Length - position);
                count = data.Length;
                offset = 0;
                this.gzipHeader = null;
                this.zlibHeader = null;
            }
            if (this.zlibHeader != null)
            {
                this.zlibHeader.Append(data, offset, count);
                // With fewer than two bytes buffered the call waits, because both bytes are needed
                // to recognise a zlib header.
                if (this.zlibHeader.Count() < 2)
                {
                    return false;
                }
                int first = this.zlibHeader.ByteAt(0) & 255;
                int second = this.zlibHeader.ByteAt(1) & 255;
                // A recognised zlib header is stripped so the raw deflate inflater sees only
                // compressed data; otherwise every buffered byte is treated as raw deflate.
                bool hasZlibHeader = first == 120 && (second == 1 || second == 94 || second == 156 || second == 218);
                if (hasZlibHeader)
                {
                    data = this.zlibHeader.ToArrayFrom(2);
                }
                else
                {
                    data = this.zlibHeader.ToArray();
                }
                count = data.Length;
                offset = 0;
                this.zlibHeader = null;
            }
            int read = 0;
            this.output.Rewind();
            if (this.useDefaultInflater)
            {
                this.inflateBuffer.FeedInput(data, offset, count);
                // Feeds all the input once, then reads 64 KiB at a time until a read returns 0,
                // which is the point where InflateBuffer.AvailableBytes drops to 0.
                do
                {
                    read = this.inflateBuffer.ReadInflated(this.chunk, 0, this.chunk.Length);
                    this.output.Append(this.chunk, 0, read);
                }
                while (this.inflateBuffer.AvailableBytes() > 0);
            }
            else
            {
                this.decompressor.SetInput(data, offset, count);
                // Runs the same loop over the Decompressor, ending when it reports no input left.
                do
                {
                    read = this.decompressor.Inflate(this.chunk, 0, this.chunk.Length);
                    this.output.Append(this.chunk, 0, read);
                }
                while (this.decompressor.RemainingInput() > 0);
            }
            return true;
        }

        public byte[] GetOutput()
        {
            byte[] result = this.output.GetBuffer();
            return result;
        }

        public int OutputLength()
        {
            int result = this.output.Count();
            return result;
        }

        public byte[] ReadOutput()
        {
            byte[] result = this.output.ToArray();
            return result;
        }

        /// <summary>
        /// Caller-maintained flag; Reset does not clear it.
        /// </summary>
        public bool IsCompleted()
        {
            bool result = this.completed;
            return result;
        }

        public void SetCompleted(bool value)
        {
            this.completed = value;
        }

        public CipherStream GetOutputStream()
        {
            CipherStream result = this.stream;
            return result;
        }

        /// <summary>
        /// Replaces any earlier stream. With streaming, data is compressed lazily as the returned
        /// stream is read. Otherwise data and the whole of source are compressed now, so source is
        /// drained before this returns.
        /// </summary>
        public CipherStream CreateStream(byte[] data, CipherStream source, bool streaming)
        {
            this.stream = null;
            CipherStream result;
            if (streaming)
            {
                this.stream = new CompressedReadStream(this.encoding, data, source);
                result = this.stream;
            }
            else
            {
                ByteBuffer3 buffer = new ByteBuffer3();
                System.IO.Stream compressor = null;
                // Here "deflate" is compared ordinally, ignoring case; null or any other encoding
                // falls back to gzip, the same as in CompressedReadStream.
                if (this.encoding != null && this.encoding.Equals("deflate", System.StringComparison.OrdinalIgnoreCase))
                {
                    compressor = new System.IO.Compression.DeflateStream(buffer, System.IO.Compression.CompressionMode.Compress);
                }
                else
                {
                    compressor = new System.IO.Compression.GZipStream(buffer, System.IO.Compression.CompressionMode.Compress);
                }
                if (data != null && data.Length > 0)
                {
                    compressor.Write(data, 0, data.Length);
                }
                if (source != null)
                {
                    int read = 0;
                    byte[] block = new byte[4096];
                    while ((read = source.Read(block, 0, block.Length)) > 0)
                    {
                        compressor.Write(block, 0, read);
                    }
                }
                // Closing completes the compressed data before the bytes are taken; bytes taken
                // earlier would lack the final block.
                compressor.Close();
                this.stream = new ByteBufferStream(buffer.ToArray());
                result = this.stream;
            }
            return result;
        }

        private bool useDefaultInflater = true;

        private Decompressor decompressor = null;

        private InflateBuffer inflateBuffer = null;

        /// <summary>
        /// Non-null only while a gzip header is still being collected.
        /// </summary>
        private BufferUtils gzipHeader = null;

        private BufferUtils output = null;

        private byte[] chunk = null;

        private string encoding = null;

        private CipherStream stream = null;

        private bool completed = false;

        /// <summary>
        /// Non-null only while the first two bytes of deflate data are being collected.
        /// </summary>
        private BufferUtils zlibHeader = null;
    }
}
