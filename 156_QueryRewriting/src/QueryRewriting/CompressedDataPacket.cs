/*
 * Builds and reads OpenPGP compressed data packets (tag 8) in two ways. In memory, Compress and
 * Decompress move whole byte arrays into or out of the payload, and ParseBody and WriteBody map
 * the body as one algorithm byte followed by that payload. When streaming, the
 * BufferedPacketStream machinery calls FillBuffer and FlushBuffer. These create a decompressor
 * over CompressedDataInput or a compressor over CompressedDataOutput on first use and keep it for
 * the rest of the packet. Algorithm 1 uses Zip streams, 2 uses Zlib, 3 uses Bzip2, and 0 passes
 * bytes through unchanged.
 */
#region Using

using System.IO;

#endregion

namespace QueryRewriting
{
    /// <summary>
    /// An OpenPGP <b>compression</b> packet.
    /// </summary>
    internal sealed class CompressedDataPacket : BufferedPacketStream
    {
        private byte algorithm;
        private TextBuilder2 payload = new TextBuilder2();
        /// <summary>
        /// Passed to SetLevel for Zip and Zlib and to the Bzip2OutputStream constructor; the
        /// default is 4.
        /// </summary>
        private int level;
        /// <summary>
        /// Created on the first FillBuffer and reused until the packet ends.
        /// </summary>
        internal CmsContent Decompressor;
        /// <summary>
        /// Created on the first FlushBuffer and reused until the packet ends.
        /// </summary>
        internal CmsContent Compressor;

        public CompressedDataPacket()
        {
            SetTag(8);

            algorithm = 1;
            level = 4;
            Decompressor = null;
            Compressor = null;
        }

        /// <summary>
        /// The cast reaches Packet.Parse, which parses a received body on first access.
        /// BufferedPacketStream hides Parse with a bool method that only reads a flag.
        /// </summary>
        public byte GetAlgorithm()
        {
            ((Packet) this).Parse();

            byte result = algorithm;

            return result;
        }

        public void SetAlgorithm(byte value)
        {
            ((Packet) this).Parse();
            // Only a real change clears the cached body, so that GetBytes rebuilds it.
            if (algorithm != value)
            {
                algorithm = value;
                StartWriting();
            }
        }

        public byte[] GetPayload()
        {
            ((Packet) this).Parse();

            byte[] result = payload.GetBuffer();

            return result;
        }

        public int GetPayloadLength()
        {
            ((Packet) this).Parse();

            int result = payload.GetLength();

            return result;
        }

        public void SetPayload(byte[] value, int length)
        {
            ((Packet) this).Parse();
            payload.SetData(value, length);
            StartWriting();
        }

        public void SetBufferSize(int value)
        {
            level = value;
        }

        public override int GetPacketLength()
        {
            int result = 1;

            return result;
        }

        /// <summary>
        /// Wraps the payload in a stream, stacks the decompressor for the algorithm on top, and
        /// appends 65536-byte reads until Read returns 0 or less. For any algorithm not listed, the
        /// payload is copied unchanged.
        /// </summary>
        public void Decompress(TextBuilder2 output)
        {
            CmsContent input = new CmsContentInfo(GetPayload());
            try
            {
                int count;
                byte[] chunk = new byte[65536];

                switch (GetAlgorithm())
                {
                    case 1:
                        input = new ZipInputStream(input);
                        break;
                    case 2:
                        input = new ZlibInputStream(input);
                        break;
                    case 3:
                        input = new Bzip2InputStream(input, new Bzip2Decoder(), 4096, (byte) 0x00, false);
                        break;
                }

                while ((count = input.Read(chunk, 0, chunk.Length)) > 0)
                {
                    output.Append(chunk, count);
                }

                input.Finish();
            }
            catch (IOException ex)
            {
                throw new PgpException(ex, 132, "Decompress data failed.");
            }
        }

        /// <summary>
        /// Does nothing for null data or a length of 0 or less. Algorithms 1 to 3 compress into a
        /// memory stream whose bytes become the payload; any other algorithm stores the data as it
        /// is.
        /// </summary>
        public void Compress(byte[] data, int length)
        {
            if ((data == null) || length <= 0)
                return;

            CmsAttributeSet output = new CmsAttributeSet();

            CmsContent stream = null;

            try
            {
                switch (GetAlgorithm())
                {
                    case 1:
                        stream = new ZipOutputStream(output);
                        ((ZipOutputStream) stream).SetLevel(level);
                        break;
                    case 2:
                        stream = new ZlibOutputStream(output);
                        ((ZlibOutputStream) stream).SetLevel(level);
                        break;
                    case 3:
                        stream = new Bzip2OutputStream(output, level, null);
                        break;
                    default:
                        SetPayload(data, length);
                        return;
                }

                stream.Write(data, 0x00, length);
                // Finish must come before ToArray so the stream's last bytes are already in
                // output.
                stream.Finish();

                byte[] compressed = output.ToArray();

                SetPayload(compressed, compressed.Length);
            }
            catch (IOException ex)
            {
                throw new PgpException(ex, 133, "Decompress data failed.");
            }
        }

        /// <summary>
        /// Reads up to 131072 decompressed bytes into the shared buffer. A negative count marks the
        /// end: the decompressor is finished and bufferCount stays 0, so ReadByte returns -1.
        /// </summary>
        protected internal override void FillBuffer()
        {
            try
            {
                if (Decompressor == null)
                {
                    CompressedDataInput input = new CompressedDataInput(this);

                    switch (GetAlgorithm())
                    {
                        case 1:
                            Decompressor = new ZipInputStream(input);
                            break;
                        case 2:
                            Decompressor = new ZlibInputStream(input);
                            break;
                        case 3:
                            Decompressor = new Bzip2InputStream(input, new Bzip2Decoder(), 4096, (byte) 0x00, false);
                            break;
                        case 0:
                            Decompressor = input;
                            break;
                        default:
                            throw new PgpException(132, "Unsupported compression algorithm.");
                    }
                }

                readOffset = 0;
                bufferCount = 0;

                int count = Decompressor.Read(buffer, 0, 131072);
                if (count > 0)
                {
                    bufferCount = count;
                }
                else if (count < 0)
                {
                    Decompressor.Finish();
                }
            }
            catch (IOException ex)
            {
                throw new PgpException(ex, 132, "Decompress data failed.");
            }
        }

        /// <summary>
        /// The compressor writes into CompressedDataOutput, which goes on to WriteChunked.
        /// Compressed chunks can therefore leave while plain data is still arriving.
        /// </summary>
        protected internal override void FlushBuffer()
        {
            try
            {
                if (Compressor == null)
                {
                    CompressedDataOutput output = new CompressedDataOutput(this);

                    switch (GetAlgorithm())
                    {
                        case 1:
                            Compressor = new ZipOutputStream(output);
                            ((ZipOutputStream) Compressor).SetLevel(level);
                            break;
                        case 2:
                            Compressor = new ZlibOutputStream(output);
                            ((ZlibOutputStream) Compressor).SetLevel(level);
                            break;
                        case 3:
                            Compressor = new Bzip2OutputStream(output, level, null);
                            break;
                        case 0:
                            Compressor = output;
                            break;
                        default:
                            throw new PgpException(133, "Unsupported compression algorithm.");
                    }
                }

                Compressor.Write(buffer, 0, bufferCount);
                bufferCount = 0;
            }
            catch (IOException ex)
            {
                throw new PgpException(ex, 133, "Decompress data failed.");
            }
        }

        /// <summary>
        /// Close calls FlushOutput first, and its FlushBuffer creates Compressor, so Compressor
        /// exists by the time this runs.
        /// </summary>
        protected internal override void FinishChunk()
        {
            try
            {
                Compressor.Finish();
            }
            catch (IOException ex)
            {
                throw new PgpException(ex, 133, "Decompress data failed.");
            }
        }

        /// <summary>
        /// When an output is attached (ResetState here is BufferedPacketStream's test for that),
        /// only the algorithm byte is written, because WriteChunked sends the compressed body
        /// afterwards. Without an output, an empty payload throws 131.
        /// </summary>
        protected internal override void WriteBody(TextBuilder2 output)
        {
            Packet.WriteUInt(output, algorithm, 1);

            if (ResetState())
                return;

            if (payload.GetLength() <= 0)
                throw new PgpException(131, PgpHelpers.GetErrorText(131));

            output.Append(payload.GetBuffer(), payload.GetLength());
        }

        /// <summary>
        /// Reads one algorithm byte; everything after it (length -1) becomes the payload.
        /// </summary>
        protected internal override void ParseBody()
        {
            algorithm = (byte) ReadUInt(1);

            payload.Clear();
            ReadFixedBytes(payload, -1);
        }

        /// <summary>
        /// base.ToString fills descriptionBuffer through Describe, and this method extends it. An
        /// attached stream is shown as a placeholder, followed by the bytes left in the current
        /// chunk when reading; otherwise the payload bytes are encoded.
        /// </summary>
        public override string ToString()
        {
            base.ToString();

            descriptionBuffer.Append("\r\n\tCompression Algorithm: ");
            descriptionBuffer.Append(PgpHelpers.GetCompressionName(GetAlgorithm()));

            descriptionBuffer.Append("\r\n\tCompressed Data: ");
            if (StartReading() || ResetState())
            {
                descriptionBuffer.Append("[Dynamic Data]");
                if (StartReading())
                {
                    descriptionBuffer.Append(", len = ");
                    descriptionBuffer.AppendLong(IsCritical());
                }
            }
            else
            {
                PgpHelpers.AppendEncodedBytes(GetPayload(), GetPayloadLength(), descriptionBuffer);
            }

            string result = descriptionBuffer.GetText();

            return result;
        }
    }
}
