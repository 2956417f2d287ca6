/*
 * Produces, on read, one encoded structure whose content is the compressed form of another stream.
 * The constructor encodes the outer wrapper once with an empty content and splits it into header
 * and trailer bytes. FillBuffer then steps through a small state machine. It emits the header, an
 * optional chunk built from the name, and each deflated chunk of the source framed with an
 * octet-string header, then finally the trailer. ReadNextByte and ReadInto drain the current
 * buffer and call FillBuffer whenever it runs out, so reading is what drives the compression.
 */
using System;
using System.Runtime.CompilerServices;

namespace DataProvider
{
    internal sealed class CompressedDataStream : StreamWrapper
    {
        /// <summary>
        /// Count of valid bytes in buffer; FillBuffer sets it to -1 once the trailer has been
        /// consumed, and both readers treat that as end of stream.
        /// </summary>
        int bufferLength;

        private StreamWrapper source = null;

        private byte[] buffer = new byte[0];

        private int bufferPos = 0;

        private byte[] headerBytes = null;

        private byte[] trailerBytes = null;

        /// <summary>
        /// 0 header, 1 name chunk, 2 compressing the source, 3 trailer, 4 end; FillBuffer only ever
        /// moves it forward.
        /// </summary>
        private int state = 0;

        private string name = "";

        private Deflater deflater = null;

        private Logger logger = null;

        internal CompressedDataStream(StreamWrapper sink, string dcName, Logger cmdLog)
        {
            source = sink;
            name = dcName;
            logger = cmdLog;

            SignedContent prefix = new SignedContent();
            prefix.ContentType.S.fsl = "1.2.840.113549.1.9.16.3.8";
            prefix.ContentType.I.U(false); // = Null
            prefix.Content.ContentField.k = new BerOctetStream();
            prefix.Content.ContentTypeField.fsl = "1.2.840.113549.1.7.1";

            ContentInfoDecoder suffix = new ContentInfoDecoder();
            suffix.ContentField.k = prefix;
            suffix.ContentTypeField.fsl = "1.2.840.113549.1.9.16.1.9";

            // The wrapper is encoded with an empty content; combined.p marks the split, so bytes
            // before it become headerBytes and the rest trailerBytes, with the streamed chunks
            // written between them.
            EncodedBlob combined = suffix.E();

            headerBytes = StringHelper.yV(combined.I, 0, combined.p);
            trailerBytes = StringHelper.yV(combined.I, combined.p, combined.I.Length - combined.p);

            deflater = new Deflater();
        }

        public override int ReadNextByte()
        {
            // A loop rather than a single fill, because a fill can yield zero bytes, for example
            // when the name chunk or a compressed chunk comes out empty.
            while (this.bufferPos >= this.bufferLength)
            {
                this.FillBuffer();
                if (this.bufferLength < 0)
                    return -1;
            }
            return buffer[this.bufferPos++];
        }

        public override int ReadBuffer(byte[] b)
        {
            int result = this.ReadInto(b, 0, b.Length);
            return result;
        }

        public override int ReadInto(byte[] b, int off, int len)
        {
            int totalCopied = 0;
            while (totalCopied < len)
            {
                if (this.bufferPos >= this.bufferLength)
                    this.FillBuffer();
                // A length of -1 stops the copy with whatever has been gathered; a zero-byte fill
                // just makes copied 0 and the loop fills again.
                if (bufferLength < 0)
                {
                    break;
                }
                int copied = System.Math.Min(len - totalCopied, this.bufferLength - bufferPos);
                IoUtil.CopyRange(buffer, this.bufferPos, b, off + totalCopied, copied);
                totalCopied += copied;
                this.bufferPos += copied;
            }
            int result = totalCopied;
            return result;
        }

        public override int RemainingLength()
        {
            // Counts unread buffered bytes plus the source's uncompressed remainder; after the end
            // bufferLength is -1, so the sum can go negative and is clamped to 0.
            int databytes = (this.bufferLength - bufferPos) + source.RemainingLength();
            int databytes2 = databytes > 0 ? databytes : 0;
            return databytes2;
        }

        public override void CloseStream()
        {
            source.CloseStream();
        }

        private void FillBuffer()
        {
            // Each fill starts empty, so a state that produces nothing leaves bufferLength at 0
            // and the calling loop moves on to the next state.
            this.bufferLength = this.bufferPos = 0;
            switch (state)
            {
                case 0:
                    buffer = StringHelper.q(headerBytes);
                    this.bufferLength = buffer.Length;
                    if (name.Length > 0)
                        state = 1;
                    else
                        state = 2;
                    return;

                case 1:
                    state = 2;
                    // State is already 2, so an empty result from r simply skips this chunk.
                    byte[] dcname = deflater.r(StringHelper.rZ(name));
                    if (dcname.Length > 0)
                    {
                        // Six spare bytes cover the longest header WriteOctetStringHeader writes:
                        // one tag byte, one length-count byte and up to four length bytes.
                        buffer = new byte[dcname.Length + 6];
                        int length_offset = WriteOctetStringHeader(buffer, dcname.Length);
                        IoUtil.CopyRange(dcname, 0, buffer, length_offset, dcname.Length);
                        this.bufferLength = dcname.Length + length_offset;
                    }
                    return;

                case 2:
                    byte[] csmbuf = new byte[65536];
                    // Reads up to 65536 bytes; a positive count is compressed with U(buf, 0, len),
                    // while zero or less calls U() with no input to finish and moves on to the
                    // trailer.
                    int csmbufLen = source.ReadBuffer(csmbuf);
                    byte[] compressedText = null;
                    if (csmbufLen > 0)
                        compressedText = deflater.U(csmbuf, 0, csmbufLen);
                    else
                    {
                        compressedText = deflater.U();
                        state = 3;
                    }
                    if (compressedText.Length > 0)
                    {
                        buffer = new byte[compressedText.Length + 6];
                        int length_offset = WriteOctetStringHeader(buffer, compressedText.Length);
                        IoUtil.CopyRange(compressedText, 0, buffer, length_offset, compressedText.Length);
                        this.bufferLength = compressedText.Length + length_offset;
                    }
                    return;

                case 3:
                    buffer = StringHelper.q(trailerBytes);
                    this.bufferLength = buffer.Length;
                    state = 4;
                    return;

                case 4:
                    buffer = new byte[0];
                    // Terminal state: -1 tells both readers there is nothing more, and later calls
                    // land here again.
                    this.bufferLength = -1;
                    Log(logger, 1, "Compression complete", "INFO");
                    return;

                default:
                    return;
            }
        }

        /// <summary>
        /// Writes tag 4 and a BER length, returning the header size. Below 128 the length is one
        /// byte; otherwise 0x80 plus the count of length bytes, then the length big-endian.
        /// Example: 300 is 0x012C, the loop finds two non-zero bytes, the header is 04 82 01 2C and
        /// 4 is returned.
        /// </summary>
        private static int WriteOctetStringHeader(byte[] buf, int len)
        {
            int bufpos = 0;
            buf[bufpos++] = 4;
            if (len < 128)
                buf[bufpos++] = (byte)len;
            else
            {
                int numlenbytes = 0;
                for (int i = 0; i < 4; i++)
                {
                    if ((len >> 8 * i) != 0)
                        numlenbytes = i + 1;
                }
                buf[bufpos++] = (byte)(numlenbytes | 128);
                for (int i = numlenbytes; i > 0; i--)
                {
                    buf[bufpos++] = (byte)((len >> (8 * i - 8)) & 255);
                }
            }
            int result = bufpos;
            return result;
        }

        private static void Log(Logger log, int level, string message, string category)
        {
            // Writes only when a logger is set, its bVZ() is at least level and bVS() is true.
            if (log != null && log.bVZ() >= level && log.bVS())
                log.hN(level, message, category);
        }
    }
}
