/*
 * Produces quoted-printable text lazily from a source ByteStream. FillBuffer pulls source bytes
 * one at a time and escapes them into the line buffer, and FlushLine moves lines into encoded with
 * a CRLF, adding soft breaks to keep lines short. Read and ReadByte serve encoded until it is
 * empty and then refill it. A byte read ahead when encoded is nearly full waits in pushback for
 * the next refill.
 */
namespace Compression
{
    /// <summary>
    /// Quoted-printable encoder that reads from an underlying stream.
    /// </summary>
    internal sealed class QuotedPrintableEncoder : ByteStream
    {
        /// <summary>
        /// Output buffer; available counts the unread bytes starting at readPos.
        /// </summary>
        private byte[] encoded = new byte[16384];
        private int readPos = 0;
        private int available = 0;
        /// <summary>
        /// Indexed by a 4-bit value to give the two digits of an escape.
        /// </summary>
        private static byte[] HexDigits = new byte[] {0x30, 0x31, 0x32, 0x33, 0x34, 0x35,
        0x36, 0x37, 0x38, 0x39, 0x41, 0x42, 0x43, 0x44, 0x45, 0x46};

        /// <summary>
        /// A byte already read from source but not yet encoded, or -1 for none.
        /// </summary>
        private int pushback = -1;
        /// <summary>
        /// Holds at most 79 bytes, since it is flushed once longer than 76 and one input byte adds
        /// at most 3.
        /// </summary>
        private byte[] line = new byte[128];
        private int lineLength = 0;
        private ByteStream source = null;

        public QuotedPrintableEncoder(ByteStream source)
        {
            this.source = source;
        }

        /// <summary>
        /// Reads a number of bytes from the current stream
        /// and returns them quoted-printable encoded.
        /// </summary>
        /// <returns>The number of bytes read, or -1 at the end of the stream.</returns>
        public override int Read(byte[] buffer, int offset, int count)
        {
            // Returns -1 at end of stream and otherwise at most what is currently buffered, so a
            // call may return fewer bytes than count.
            if (this.available == 0)
            {
                this.readPos = 0;
                this.FillBuffer();
                if (this.available == 0)
                    return -1;
            }

            int i = (this.available > count) ? count : this.available;
            ArrayCopier.m(this.encoded, this.readPos, buffer, offset, i);

            this.readPos += i;
            this.available -= i;

            return (i);
        }

        public override int Read(byte[] buffer)
        {
            return Read(buffer, 0, buffer.Length);
        }

        public override int ReadByte()
        {
            if (this.available == 0)
            {
                this.readPos = 0;
                this.FillBuffer();
                if (this.available == 0)
                    return -1;
            }
            this.available--;
            return (int) this.encoded[this.readPos++] & 0xff;
        }

        public override void Flush()
        {
            this.source.Flush();
        }

        private void FlushLine()
        {
            int breakAt = 75;

            // Over 76 bytes, the line is split at 75, or earlier at an '=' from index 73 on, so a
            // three-byte escape is never cut. A literal '=' is always escaped, so every '=' here
            // starts an escape. For example, 78 bytes with an escape at 74 emit 74 bytes, a soft
            // break and CRLF, leaving 4 bytes.
            if (this.lineLength > 76)
            {
                // avoid splitting an escape sequence at the soft line break
                int scan = 73;
                while (scan < this.lineLength - 2)
                {
                    if (this.line[scan] == '=')
                    {
                        breakAt = scan;
                        break;
                    }
                    scan++;
                }

                ArrayCopier.m(this.line, 0, this.encoded, this.available, breakAt);
                this.available += breakAt;
                this.lineLength = this.lineLength - breakAt;
                this.encoded[this.available++] = (byte) '=';
                ArrayCopier.m(this.line, breakAt, this.line, 0, this.lineLength);
            }
            else if (this.lineLength > 0)
            {
                ArrayCopier.m(this.line, 0, this.encoded, this.available, this.lineLength);
                this.available += this.lineLength;
                this.lineLength = 0;

                // trailing whitespace must be encoded
                byte last = this.encoded[this.available - 1];
                if (last == ' ' || last == '\t')
                {
                    this.encoded[this.available - 1] = (byte) '=';
                    this.encoded[this.available++] = HexDigits[(last >> 4) & 0x0F];
                    this.encoded[this.available++] = HexDigits[last & 0x0F];
                }
            }

            // Every flush ends with CRLF, whether after a soft break or after a complete line.
            this.encoded[this.available++] = (byte) '\r';
            this.encoded[this.available++] = (byte) '\n';
        }

        private void FillBuffer()
        {
            int a = -1;
            int d = -1;

            if (this.pushback == -1)
                a = this.source.ReadByte();
            else
            {
                a = this.pushback;
                this.pushback = -1;
            }

            while (a != -1)
            {
                // A CR followed by LF is a hard line break. A lone CR falls through to be escaped,
                // and the byte read after it is kept in d and handled next.
                if (a == '\r')
                {
                    if ((d = this.source.ReadByte()) == '\n')
                    {
                        this.FlushLine();

                        d = -1;
                        a = this.source.ReadByte();
                        if (this.available > 16284)   // buffer nearly full
                        {
                            this.pushback = a;
                            break;
                        }
                        else
                            continue;               // proceed to next end-of-line marker  
                    }
                }

                // Tab and printable ASCII except '=' pass through; anything else becomes '=' and
                // two digits, so 0xE9 uses digits 14 and 9.
                if ((a >= 0x20 && a <= 0x3c) ||
                    (a >= 0x3E && a <= 0x7e) || a == 0x09)
                    this.line[this.lineLength++] = (byte) a;
                else
                {
                    this.line[this.lineLength++] = 0x3d;      // '='
                    this.line[this.lineLength++] = HexDigits[(a >> 4) & 0x0F];
                    this.line[this.lineLength++] = HexDigits[a & 0x0F];
                }

                if (this.lineLength > 76)
                    this.FlushLine();

                if (d == -1)
                    a = this.source.ReadByte();
                else
                {
                    a = d;
                    d = -1;
                }

                // Stops 100 bytes short of the 16384-byte buffer so a following flush still fits.
                if (this.available > 16284)   // buffer nearly full
                {
                    this.pushback = a;
                    break;
                }
            }

            // At end of source the last partial line is emitted without CRLF, with a trailing
            // space or tab escaped first.
            if (this.pushback == -1 && this.lineLength > 0)
            {
                // trailing whitespace must be encoded
                byte last = this.line[this.lineLength - 1];
                if (last == ' ' || last == '\t')
                {
                    this.line[this.lineLength - 1] = (byte) '=';
                    this.line[this.lineLength++] = HexDigits[(last >> 4) & 0x0F];
                    this.line[this.lineLength++] = HexDigits[last & 0x0F];
                    if (this.lineLength > 76)
                        this.FlushLine();
                }
                ArrayCopier.m(this.line, 0, this.encoded, this.available, this.lineLength);
                this.available += this.lineLength;
                this.lineLength = 0;
            }
        }
    }
}
