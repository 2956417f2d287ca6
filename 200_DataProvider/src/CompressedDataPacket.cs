/*
 * Handles a compressed data packet, tag 8, whose body is an algorithm byte followed by compressed
 * bytes, and it works in two modes. In memory, Compress and Decompress convert whole arrays and
 * keep the result in data, which WriteBody and OnBodyComplete serialise and parse. When streaming,
 * FillBuffer lazily builds a decoder over a CompressedDataReader that pulls body bytes through
 * ReadPacketData. FlushCompressedBlock lazily builds an encoder over a CompressionOutputSink that
 * returns compressed bytes through WriteChunked. Once made, the decoder or encoder is kept, so the
 * algorithm must be settled before the first streaming call.
 */
using System;

using SystemIO = System.IO;

namespace DataProvider
{
    /// <remarks>
    /// Implements the compressed data packet (Tag 8) - section 5.6
    /// </remarks>
    internal sealed class CompressedDataPacket : BufferedPacketStream
    {

        /// <summary>
        /// Compressed bytes for the in-memory mode; GetRawData and GetIsDirectory expose its buffer
        /// and length.
        /// </summary>
        private TextBuilder data = new TextBuilder();
        private byte algorithm;
        /// <summary>
        /// Level handed to the encoders; EnsureAvailable sets it.
        /// </summary>
        private int level;

        /// <summary>
        /// Made on the first read or write and reused for the rest of the stream.
        /// </summary>
        internal StreamWrapper decompressor = null;
        internal StreamWrapper compressor = null;

        public CompressedDataPacket()
        {
            // SetTag also puts the packet in write state, so the first BuildBytes runs WriteBody.
            SetTag(8);
            this.algorithm = 1;
            this.level = 4;
        }

        /// <summary>
        /// Acces the compression algorithm.
        /// Available options so far are : UNCOMPRESSED, ZIP, ZLIB and BZIP2.
        /// </summary>
        /// <returns></returns>
        public byte IsCritical() { this.CompletePacket(); byte a = this.algorithm; return a; }

        public void SetAlgorithm(byte a)
        {
            bool t;

            // Parses any pending body first so a later OnBodyComplete can't overwrite the new
            // value; a changed value clears the body so BuildBytes rebuilds it.
            this.CompletePacket();
            t = this.algorithm == a;
            if (!t)
            {
                this.algorithm = a;
                this.BeginWrite();
            }
        }

        /// <summary>
        /// Doesn't take care of the body information
        /// </summary>
        /// <returns></returns>
        public byte[] GetRawData() { this.CompletePacket(); byte[] a = this.data.GetBuffer(); return a; }

        /// <summary>
        /// Length of the compressed data, not the read offset that the hidden PacketBase member of
        /// the same name returns.
        /// </summary>
        public int GetIsDirectory() { this.CompletePacket(); int a = this.data.GetLength(); return a; }

        public void SetRawData(byte[] a, int t)
        {
            // Replaces data and marks the body for rebuilding.
            this.CompletePacket();
            this.data.SetBytes(a, t);
            this.BeginWrite();
        }

        public void EnsureAvailable(int a)
        {
            // Only sets the level; PacketBase's bounds-checking EnsureAvailable is hidden for
            // callers of this class, but PacketBase's read helpers still bind to their own
            // version.
            this.level = a;
        }

        /// <summary>
        /// Uncossible to set this to zero.
        /// </summary>
        /// <returns></returns>
        public override int GetFormatVersion() { int a = 1; return a; }

        public void Decompress(TextBuilder a)
        {
            StreamWrapper t;

            // Works on the whole stored data at once; IsCritical here returns the algorithm byte,
            // and values 1, 2 and 3 get a decoder while any other value, 0 included, copies the
            // data through unchanged.
            t = new BufferStream(this.GetRawData());

            try
            {
                int aa;
                byte[] ab;
                switch (IsCritical())
                {
                    case 1:
                        {
                            t = new CompressedWriterBase(t);
                            break;
                        }
                    case 2:
                        {
                            t = new ZlibInputStream(t);
                            break;
                        }
                    case 3:
                        {
                            t = new Bzip2InputStream(t, new Bzip2Decoder(), 4096, 0, false);
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }

                aa = 0;
                // Reads 65536-byte blocks until ReadInto returns 0 or less, appending each block
                // to a.
                ab = new byte[65536];

                while ((aa = t.ReadInto(ab, 0, ab.Length)) > 0)
                {
                    a.AppendBytes(ab, aa);
                }

                t.CloseStream();
            }
            catch (SystemIO.IOException ac)
            {
                throw new ArchiveException(ac, 132, "Decompress data failed.");
            }
        }

        public void Compress(byte[] a, int t)
        {
            MemoryOutputStream aa;
            StreamWrapper ab;
            byte[] ac;

            // Null or empty input leaves the stored data as it was.
            if (!(a != null && t > 0))
            {
                return;
            }

            aa = new MemoryOutputStream();
            ab = null;

            try
            {
                switch (IsCritical())
                {
                    case 1:
                        {
                            ab = new DeflateEncoder(aa);

                            ((DeflateEncoder)ab).SetLevel(level);

                            break;
                        }
                    case 2:
                        {
                            ab = new ZlibOutputStream(aa);

                            ((ZlibOutputStream)ab).SetLevel(level);
                            break;
                        }
                    case 3:
                        {
                            ab = new BlockedWriter(aa, level, null);
                            break;
                        }
                    default:
                        {
                            // An algorithm without an encoder here stores the input as it is.
                            SetRawData(a, t);
                            return;
                        }
                }

                ab.WriteRange(a, 0, t);
                // Closing writes the encoder's final bytes into aa before they are taken out.
                ab.CloseStream();

                ac = aa.ToArray();
                SetRawData(ac, ac.Length);
            }
            catch (SystemIO.IOException ae)
            {
                throw new ArchiveException(ae, 133, "Decompress data failed.");
            }
        }

        protected internal override void FillBuffer()
        {
            try
            {
                bool t;
                // Created once per stream; algorithm 0 reads body bytes directly and an unknown
                // value fails with 132.
                t = !(decompressor == null);
                if (!t)
                {
                    CompressedDataReader a;
                    a = new CompressedDataReader(this);

                    switch (IsCritical())
                    {
                        case 1:
                            {
                                decompressor = new CompressedWriterBase(a);
                                break;
                            }
                        case 2:
                            {
                                decompressor = new ZlibInputStream(a);
                                break;
                            }
                        case 3:
                            {
                                decompressor = new Bzip2InputStream(a, new Bzip2Decoder(), 4096, 0, false);
                                break;
                            }
                        case 0:
                            {
                                decompressor = a;
                                break;
                            }
                        default:
                            {
                                throw new ArchiveException(132, "Unsupported compression algorithm.");
                            }
                    }
                }

                // ReadBufferedByte calls this only when the previous block is used up, so the
                // buffer is reset before refilling.
                this.ReadPosition = 0;
                this.BufferLength = 0;

                int count;
                count = decompressor.ReadInto(this.DataBuffer, 0, 131072);

                // A positive count becomes the new BufferLength; a negative one closes the decoder
                // and leaves BufferLength at 0, which readers take as end of data.
                bool a_th_ap = count > 0;
                if (a_th_ap)
                {
                    this.BufferLength = count;
                }
                else if (count < 0)
                {
                    decompressor.CloseStream();
                }
            }
            catch (SystemIO.IOException ab)
            {
                throw new ArchiveException(ab, 132, "Decompress data failed.");
            }
        }

        protected internal override void FlushCompressedBlock()
        {
            try
            {
                bool t;
                // The encoder writes into a CompressionOutputSink, whose flushes come back through
                // WriteChunked.
                t = !(compressor == null);
                if (!t)
                {
                    CompressionOutputSink a;

                    a = new CompressionOutputSink(this);

                    switch (IsCritical())
                    {
                        case 1:
                            {
                                compressor = new DeflateEncoder(a);
                                ((DeflateEncoder)compressor).SetLevel(level);
                                break;
                            }
                        case 2:
                            {
                                compressor = new ZlibOutputStream(a);
                                ((ZlibOutputStream)compressor).SetLevel(level);
                                break;
                            }
                        case 3:
                            {
                                compressor = new BlockedWriter(a, level, null);
                                break;
                            }
                        case 0:
                            {
                                compressor = a;
                                break;
                            }
                        default:
                            {
                                throw new ArchiveException(133, "Unsupported compression algorithm.");
                            }
                    }
                }

                // Feeds the uncompressed buffer to the encoder and empties it; WriteBuffered
                // relies on this reset.
                this.compressor.WriteRange(this.DataBuffer, 0, this.BufferLength);
                this.BufferLength = 0;
            }
            catch (SystemIO.IOException ab)
            {
                throw new ArchiveException(ab, 133, "Decompress data failed.");
            }
        }

        protected internal override void FlushFinal()
        {
            try
            {
                // Closing the encoder emits its remaining bytes; FinishOutput calls FlushBuffer
                // first, which creates compressor before this runs.
                this.compressor.CloseStream();
            }
            catch (SystemIO.IOException t)
            {
                throw new ArchiveException(t, 133, "Decompress data failed.");
            }
        }

        protected internal override void WriteBody(TextBuilder a)
        {
            PacketBase.WriteNumber(a, this.algorithm, 1);

            // With an output attached, the compressed bytes travel through WriteChunked, so the
            // body is only the algorithm byte; otherwise data must be non-empty or error 131 is
            // thrown.
            bool t = this.GetPath();
            if (!t)
            {
                t = this.data.GetLength() > 0;
                if (!t)
                {
                    throw new ArchiveException(131, PgpUtility.GetErrorMessage(131));
                }
                a.AppendBytes(this.data.GetBuffer(), this.data.GetLength());
            }
        }

        protected internal override void OnBodyComplete()
        {
            // One algorithm byte, then everything left (-1) as compressed data.
            this.algorithm = (byte)this.ReadNumber(1);

            data.Clear();
            this.CopyBytesTo(data, -1);
        }

        public override String ToString()
        {
            String a;
            // Called for its effect: it fills descriptionBuffer with the general packet line,
            // which is then extended.
            base.ToString();

            this.descriptionBuffer.AppendText("\r\n\tCompression Algorithm: ");
            this.descriptionBuffer.AppendText(PgpUtility.GetCompressionName(this.IsCritical()));

            this.descriptionBuffer.AppendText("\r\n\tCompressed Data: ");

            // Streaming packets show a placeholder, plus the bytes left in the current input chunk
            // when reading; in-memory ones show their data bytes.
            bool t = !this.HasInput() && !this.GetPath();
            if (!t)
            {
                this.descriptionBuffer.AppendText("[Dynamic Data]");
                t = !this.HasInput();
                if (!t)
                {
                    this.descriptionBuffer.AppendText(", len = ");

                    this.descriptionBuffer.AppendNumber(this.IsComplete());
                }
            }
            else
            {
                PgpUtility.AppendEncodedBytes(GetRawData(), GetIsDirectory(), this.descriptionBuffer);
            }

            a = this.descriptionBuffer.ToText();
            return a;
        }

    }
}
