/*
 * Reads and writes text-armored blocks whose kinds GetBlockTitle names, either from and to a whole
 * TextBuffer (DecodeTextBlock, WriteArmoredBlock) or as a stream over ByteStream objects. Every
 * parse goes line by line through ProcessLine, a state machine kept in the state field: 0 before
 * BEGIN, 1 in headers, 2 in clear text, 3 in the body, 4 after the checksum line and 5 after END.
 * For streaming reads, InitializeReader consumes the BEGIN and header lines, then ReadBlock and
 * ReadNextByte drain buffer, which FillBuffer refills by pulling lines through ReadLine,
 * transforming the body with k() and checking a running CRC. For streaming writes,
 * InitializeWriter emits the header, the Write methods fill buffer (body) or lineBuffer (clear
 * text), FlushBuffer escapes, encodes and wraps them, and FinishWrite emits the rest, the checksum
 * and the END line. When the first input byte fails ERR.T, or blockKind is 99, bytes pass through
 * with no armor.
 */
using System;
using System.IO;

namespace Compression
{
    /// <summary>
    /// Holds the state of one block at a time: Reset clears headers, bodies, cursors and the CRC,
    /// and both DecodeTextBlock and InitializeReader call it, so starting a new parse discards
    /// everything read or set before.
    /// </summary>
    internal sealed class ArmoredStream : AmqpEndpoint, IArmorReader, IArmorWriter
    {
        /// <summary>
        /// Index passed to GetBlockTitle: 0 to 6 select a title, 3 and 4 share the "PART" title and
        /// differ only in whether the part number held a "/", and 99 marks raw input or output with
        /// no armor at all.
        /// </summary>
        private int blockKind;

        /// <summary>
        /// Parser position used by ProcessLine and by the writer: 0 before BEGIN, 1 headers, 2
        /// clear text, 3 body, 4 checksum seen, 5 END seen; FillBuffer and DecodeTextBlock stop
        /// once it reaches 5.
        /// </summary>
        private int state;

        /// <summary>
        /// Width used both to wrap header lines in WriteHeader and to cut encoded body text into
        /// lines in FlushBuffer; Reset sets it to 64.
        /// </summary>
        private int lineLength;

        /// <summary>
        /// True until the first clear-text line is stored, so line breaks go only between
        /// clear-text lines; ProcessLine also uses it after END to report a clear-signed block as
        /// kind 6.
        /// </summary>
        private bool firstClearLine;

        /// <summary>
        /// When true, WriteHeader splits header lines longer than lineLength; Reset sets it back to
        /// true.
        /// </summary>
        private bool wrapHeaders;

        /// <summary>
        /// Read cursor into buffer; bytes from here up to bufferLength are still unread.
        /// </summary>
        private int readPosition;

        /// <summary>
        /// Number of valid bytes in buffer; in writer mode this is the count of body bytes waiting
        /// for FlushBuffer.
        /// </summary>
        private int bufferLength;

        /// <summary>
        /// Cursor into lineBuffer while ReadLine splits raw input into lines.
        /// </summary>
        private int lineReadPosition;

        /// <summary>
        /// Number of valid bytes in lineBuffer; for reading it is whatever the last input read
        /// returned, for writing it is the clear text waiting to be escaped.
        /// </summary>
        private int lineBufferLength;

        /// <summary>
        /// Running checksum carried across FillBuffer or FlushBuffer calls, so every body chunk in
        /// a stream feeds one value that is compared or written once at the end.
        /// </summary>
        private int crc;

        private ByteStream input;

        private ByteStream output;

        private IPgpOptions progressListener;

        /// <summary>
        /// headerNames and headerValues are parallel lists: entry i of each forms one header, so
        /// both must be grown and set together.
        /// </summary>
        private CertificateInfo headerNames = new CertificateInfo();

        private CertificateInfo headerValues = new CertificateInfo();

        /// <summary>
        /// Body bytes collected by DecodeTextBlock, or supplied through SetBinaryData for
        /// WriteArmoredBlock to write and checksum.
        /// </summary>
        private TextBuffer binaryData = new TextBuffer();

        /// <summary>
        /// Values of "Hash" headers from a clear-signed block, joined by commas when the header
        /// occurs more than once.
        /// </summary>
        private TextBuffer hashHeader = new TextBuffer();

        private TextBuffer clearText = new TextBuffer();

        /// <summary>
        /// Body buffer for reading and writing; every capacity check in this class uses the literal
        /// 1572864, so resizing this array means changing those checks too.
        /// </summary>
        private byte[] buffer = new byte[1572864];

        /// <summary>
        /// Shared carry-over: in reading, decoded text that did not fit into buffer; in writing, an
        /// unterminated clear-text line or encoded body characters short of a full line.
        /// FinishWrite and FillBuffer both drain it.
        /// </summary>
        private TextBuffer pending = new TextBuffer();

        /// <summary>
        /// Raw input chunk that ReadLine splits into lines when reading; when writing, clear text
        /// that FlushBuffer escapes line by line.
        /// </summary>
        private byte[] lineBuffer = new byte[1572864];

        public ArmoredStream()
        {
            Reset();
            // A "Version" header is added only when ArrayUtilities.iV returns false for the string
            // from ERR.j(), so a new instance may start with zero or one header.
            string version = ERR.j();
            bool empty = ArrayUtilities.iV(version);
            if (!empty)
            {
                headerNames.B("Version");
                headerValues.B(version);
            }
            readPosition = 0;
            bufferLength = 0;
            lineReadPosition = 0;
            lineBufferLength = 0;
            crc = 0;
            input = null;
            output = null;
            progressListener = null;
        }

        public int HeaderCount()
        {
            int count = headerNames.a();
            return count;
        }

        /// <summary>
        /// Sets both lists to the given count, so names and values stay paired.
        /// </summary>
        public void RemoveHeader(int index)
        {
            headerNames.y(index);
            headerValues.y(index);
        }

        public string GetHeaderName(int index)
        {
            string name = headerNames.w(index);
            return name;
        }

        /// <summary>
        /// For a new header the slot must already exist; ProcessLine creates it through
        /// RemoveHeader before calling this.
        /// </summary>
        public void SetHeaderName(int index, string name)
        {
            headerNames.P(index, name);
        }

        public string GetHeaderValue(int index)
        {
            string value = headerValues.w(index);
            return value;
        }

        public void SetHeaderValue(int index, string value)
        {
            headerValues.P(index, value);
        }

        public int GetBlockKind()
        {
            int kind = blockKind;
            return kind;
        }

        public void SetBlockKind(int kind)
        {
            blockKind = kind;
        }

        /// <summary>
        /// Reset sets this back to true, so a value set before DecodeTextBlock or InitializeReader
        /// does not survive them; InitializeWriter does not reset it.
        /// </summary>
        public void SetWrapHeaders(bool wrap)
        {
            wrapHeaders = wrap;
        }

        public string GetClearText()
        {
            string text = clearText.e();
            return text;
        }

        public void SetClearText(string text)
        {
            clearText.o(text);
        }

        public string GetHashHeader()
        {
            string hash = hashHeader.e();
            return hash;
        }

        public void SetHashHeader(string hash)
        {
            hashHeader.o(hash);
        }

        public byte[] GetBinaryData()
        {
            byte[] data = binaryData.w();
            return data;
        }

        public int GetBinaryLength()
        {
            int length = binaryData.a();
            return length;
        }

        public void SetBinaryData(byte[] data, int length)
        {
            binaryData.v(data, length);
        }

        public int GetDefaultCount()
        {
            int count = 0;
            return count;
        }

        /// <summary>
        /// Parses a whole armored block held in text, feeding each "\n"-separated line to
        /// ProcessLine and gathering clear text and body from what it decodes. With partial true,
        /// text may also hold no block at all, and the consumed lines are removed from its front so
        /// the caller can parse the next block from the remainder.
        /// </summary>
        public void DecodeTextBlock(TextBuffer text, bool partial)
        {
            TextBuffer line;
            TextBuffer decoded;
            int end;
            int start;
            string source;
            // An empty input is rejected with code 101 before any state is reset.
            bool flag = text.a() > 0;
            if (!flag)
            {
                throw new PgpException(101, ERR.xQ(101));
            }
            Reset();
            line = new TextBuffer();
            decoded = new TextBuffer();
            end = 0;
            start = 0;
            source = text.e();
            do
            {
                // Each pass takes the slice from start up to the next "\n", or to the end when
                // none is left; for "a\nb" (length 3) the lines are "a" (end becomes 2) and then
                // "b" (end becomes 4, which stops the loop).
                start = end;
                end = source.IndexOf("\n", start, System.StringComparison.Ordinal);
                end = (end < 0) ? text.a() : end;
                line.o(ArrayUtilities.k(source, start, end));
                // ERR.xP is applied to each line before ProcessLine sees it, as ReadLine does when
                // streaming.
                ERR.xP(line);
                decoded.D();
                ProcessLine(line, decoded);
                // The switch reads the state after ProcessLine, so on the checksum line state is
                // already 4 and decoded holds the four characters after "=".
                switch (state)
                {
                    case 2:
                        clearText.e(decoded.w(), decoded.a());
                        break;
                    case 3:
                        binaryData.e(decoded.w(), decoded.a());
                        break;
                    case 4:
                        TextBuffer checksum = new TextBuffer();
                        // The collected body is transformed in place by k() before its CRC is
                        // taken, and the CRC, encoded by ComputeChecksum, must equal the four
                        // checksum characters or code 103 is thrown.
                        binaryData.k();
                        ComputeChecksum(binaryData, checksum);
                        flag = checksum.u(decoded.e());
                        if (!flag)
                        {
                            throw new PgpException(103, ERR.xQ(103));
                        }
                        break;
                    default:
                        break;
                }
                end++;
                // Parsing also stops as soon as the END line moves state to 5, even if text goes
                // on.
                flag = end <= text.a() && !(state == 5);
            } while (flag);
            // A complete block must reach state 5; with partial, input holding only blank lines
            // (state still 0) is also accepted.
            flag = state == 5 || (partial && state == 0);
            if (!flag)
            {
                throw new PgpException(101, ERR.xQ(101));
            }
            flag = !partial;
            if (!flag)
            {
                // Drops everything up to and including the last line read, leaving text that
                // follows the END line.
                text.gf(end);
            }
        }

        /// <summary>
        /// Appends one complete armored block to target, built from blockKind, the headers,
        /// clearText, hashHeader and binaryData. A clear-signed block (kind 6) becomes a "SIGNED
        /// MESSAGE" header with only the Hash header, the dash-escaped clear text, and then a
        /// signature block.
        /// </summary>
        public void WriteArmoredBlock(TextBuffer target)
        {
            TextBuffer checksum = new TextBuffer();
            int kind = blockKind;
            bool flag = !(kind == 6);
            if (!flag)
            {
                WriteHeader(kind, target, true);
                int lineEnd = 0;
                int lineStart = 0;
                do
                {
                    // clearText is split on "\n" just as DecodeTextBlock splits input, and each
                    // piece goes through EscapeLine, which prefixes "- " to lines starting with
                    // "-" and terminates them.
                    lineStart = lineEnd;
                    lineEnd = clearText.k("\n", lineStart);
                    lineEnd = (lineEnd < 0) ? clearText.a() : lineEnd;
                    TextBuffer line = new TextBuffer();
                    line.h(clearText.gs(lineStart), lineEnd - lineStart);
                    EscapeLine(line);
                    target.w(line.e());
                    lineEnd++;
                    flag = lineEnd <= clearText.a();
                }
                while (flag);
                // From here on the clear-signed block is written as a signature block, so the
                // header, body and END line use the kind 5 title.
                kind = 5;
            }
            WriteHeader(kind, target, false);
            // binaryData is written as is; a line terminator is added only when it does not
            // already end with "\n", so the checksum line always starts a new line.
            target.tt(binaryData.w(), binaryData.a());
            flag = target.gu(target.a() - 1) == '\n';
            if (!flag)
            {
                target.w(DefaultBytes.J);
            }
            target.w("=");
            // The checksum is taken over binaryData exactly as stored, with the same seed
            // ComputeChecksum always uses.
            ComputeChecksum(binaryData, checksum);
            target.w(checksum.e());
            target.w(DefaultBytes.J);
            target.w("-----END ");
            target.w(GetBlockTitle(kind));
            target.w("-----");
            target.w(DefaultBytes.J);
        }

        /// <summary>
        /// Returns the index of the first header whose name equals name by case-sensitive ordinal
        /// comparison, or -1 when none matches or when ERR.xv(name) is false.
        /// </summary>
        public int FindHeaderIndex(string name)
        {
            int index;
            int result;
            bool flag = !ERR.xv(name);
            if (!flag)
            {
                result = -1;
            }
            else
            {
                result = -1;
                for (index = 0; index < HeaderCount(); index++)
                {
                    flag = !name.Equals(GetHeaderName(index));
                    if (!flag)
                    {
                        result = index;
                        break;
                    }
                }
            }
            return result;
        }

        public void SetProgressListener(IPgpOptions listener)
        {
            progressListener = listener;
        }

        /// <summary>
        /// Prepares streaming reads from source: it reads one byte to decide between armored and
        /// raw input, then consumes the BEGIN and header lines so that the next ReadBlock returns
        /// body or clear-text bytes. With allowEmpty false, an empty source throws code 141.
        /// </summary>
        public void InitializeReader(ByteStream source, bool allowEmpty)
        {
            Reset();
            input = source;
            // Seeds the running CRC with the same value ComputeChecksum uses, so FillBuffer can
            // compare the streamed total with the checksum line.
            crc = 11994318;
            byte[] first = new byte[1];
            try
            {
                int read = input.Cq(first, 0, 1);
                bool flag = allowEmpty || !(read < 1);
                if (!flag)
                {
                    throw new PgpException(141, ERR.xQ(141));
                }
                ReportProgress(read);
                // When the first byte fails ERR.T, or nothing was read, the stream is treated as
                // raw (kind 99), and a byte that was read is kept in buffer so the first ReadBlock
                // still returns it.
                flag = read >= 1 && ERR.T((byte)(first[0] & 255));
                if (!flag)
                {
                    if (read >= 1)
                    {
                        byte[] target = buffer;
                        int position = bufferLength++;
                        target[position] = (byte)(first[0] & 255);
                    }
                    blockKind = 99;
                    return;
                }
            }
            catch (System.IO.IOException ex)
            {
                throw new PgpException(115, "An I/O exception has occurred: " + PgpException.o(ex));
            }
            TextBuffer line = new TextBuffer();
            // The byte already consumed starts the first line, and ReadLine appends the rest of
            // that line to it.
            line.v(first, 1);
            TextBuffer decoded = new TextBuffer();
            bool reading;
            do
            {
                int length = 0;
                length = ReadLine(line);
                reading = length >= 0;
                if (!reading)
                {
                    throw new PgpException(101, ERR.xQ(101));
                }
                ProcessLine(line, decoded);
                line.D();
                decoded.D();
                // Header parsing ends once ProcessLine reaches clear text, body or checksum state;
                // hitting end of input before that throws code 101.
                reading = state != 2 && state != 3 && !(state == 4);
            }
            while (reading);
        }

        public int ReadBlock(byte[] data, int count)
        {
            int read = ReadBlockInternal(data, count, false);
            return read;
        }

        /// <summary>
        /// Fills data with up to count bytes and returns how many were stored, or -1 when nothing
        /// is left. count must be at least 1, since the first byte is stored before the loop.
        /// </summary>
        public int ReadBlockInternal(byte[] data, int count, bool clearTextOnly)
        {
            // Fetching the first byte through ReadNextByteInternal gives the end-of-data check and
            // the first refill in one place.
            int total = ReadNextByteInternal(clearTextOnly);
            bool flag = total == -1;
            int chunk;
            int result;
            if (flag)
            {
                result = total;
            }
            else
            {
                data[0] = (byte)total;
                total = 1;
                count--;
                while (count > 0)
                {
                    flag = readPosition >= bufferLength;
                    if (flag)
                    {
                        this.FillBuffer(clearTextOnly);
                        flag = bufferLength != 0;
                        if (!flag)
                        {
                            return total;
                        }
                    }
                    // Copies whatever part of the request the buffer can satisfy: asking for 10
                    // with 4 bytes left after the first yields total 5 and a refill; if that
                    // refill brings nothing, 5 is returned.
                    chunk = ((count < bufferLength - readPosition) ? count : (bufferLength - readPosition));
                    ERR.y(buffer, readPosition, data, total, chunk);
                    count -= chunk;
                    readPosition += chunk;
                    total += chunk;
                }
                result = total;
            }
            return result;
        }

        public int ReadNextByte()
        {
            int value = ReadNextByteInternal(false);
            return value;
        }

        /// <summary>
        /// Returns the next byte as 0 to 255, refilling buffer when it is exhausted, or -1 when
        /// FillBuffer produces no bytes.
        /// </summary>
        public int ReadNextByteInternal(bool clearTextOnly)
        {
            int value = -1;
            bool flag = readPosition >= bufferLength;
            if (flag)
            {
                this.FillBuffer(clearTextOnly);
                flag = bufferLength != 0;
                if (!flag)
                {
                    return value;
                }
            }
            byte[] source = buffer;
            int position = readPosition++;
            value = (source[position] & 255);
            return value;
        }

        /// <summary>
        /// Starts streaming output to target using the headers and blockKind already set, without
        /// calling Reset. For kind 99 nothing is written here; otherwise the BEGIN and header lines
        /// go out at once and state becomes 2 for a clear-signed block or 3 otherwise.
        /// </summary>
        public void InitializeWriter(ByteStream target)
        {
            output = target;
            pending.D();
            readPosition = 0;
            bufferLength = 0;
            lineReadPosition = 0;
            lineBufferLength = 0;
            // Same seed as the reader and ComputeChecksum, so a block written here carries the
            // checksum the readers expect.
            crc = 11994318;
            bool armored = !(blockKind == 99);
            if (!armored)
            {
                return;
            }
            state = ((blockKind == 6) ? 2 : 3);
            TextBuffer header = new TextBuffer();
            WriteHeader(blockKind, header, blockKind == 6);
            WriteOutput(header.w(), 0, header.a());
        }

        /// <summary>
        /// Ends a streamed armored block: it flushes the buffered data, writes any encoded
        /// characters short of a full line, then the "=" checksum line and the END line. Nothing is
        /// written for kind 99.
        /// </summary>
        public void FinishWrite(bool final)
        {
            bool flag = !(blockKind == 99);
            if (!flag)
            {
                return;
            }
            // FlushBuffer(false) also emits the signature header when the writer is still in
            // clear-text state, so a clear-signed stream with no body written still gets its
            // signature block opened.
            FlushBuffer(false);
            flag = pending.a() > 0;
            if (flag)
            {
                pending.w(DefaultBytes.J);
                WriteOutput(pending.w(), 0, pending.a());
                pending.D();
            }
            TextBuffer footer = new TextBuffer();
            TextBuffer checksum = new TextBuffer();
            footer.w("=");
            EncodeCrc(crc, checksum);
            footer.w(checksum.e());
            footer.w(DefaultBytes.J);
            footer.w("-----END ");
            // A clear-signed stream ends with the signature title because its body is the
            // signature.
            footer.w(GetBlockTitle((blockKind == 6) ? 5 : blockKind));
            footer.w("-----");
            footer.w(DefaultBytes.J);
            WriteOutput(footer.w(), 0, footer.a());
            state = 5;
        }

        public void WriteBlock(byte[] data, int count)
        {
            WriteBlockInternal(data, count, false);
        }

        /// <summary>
        /// Queues count bytes from data for armored output: clear text goes to lineBuffer, body
        /// bytes to buffer, and a full buffer is flushed before more is copied. In kind 99 the
        /// bytes go straight to output.
        /// </summary>
        public void WriteBlockInternal(byte[] data, int count, bool asClearText)
        {
            bool flag;
            int offset, chunk;
            flag = (blockKind != 99);
            if (!flag)
            {
                WriteOutput(data, 0, count);
            }
            else
            {
                offset = 0;
                while (count > 0)
                {
                    // A flush happens only when the target buffer is completely full, so partial
                    // data stays queued until more arrives or FinishWrite runs.
                    flag = (((asClearText ? lineBufferLength : bufferLength) >= 1572864));
                    if (flag)
                    {
                        FlushBuffer(asClearText);
                    }
                    chunk = ERR.PO(count, 1572864 - (asClearText ? lineBufferLength : bufferLength));
                    ERR.y(data, offset, (asClearText ? lineBuffer : buffer), (asClearText ? lineBufferLength : bufferLength), chunk);
                    flag = !asClearText;
                    if (!flag)
                    {
                        lineBufferLength += chunk;
                    }
                    else
                    {
                        bufferLength += chunk;
                    }
                    offset += chunk;
                    count -= chunk;
                }
            }
        }

        public void WriteSingleByte(int value)
        {
            WriteSingleByteInternal(value, false);
        }

        /// <summary>
        /// Single-byte form of WriteBlockInternal with the same routing by blockKind and
        /// asClearText.
        /// </summary>
        public void WriteSingleByteInternal(int value, bool asClearText)
        {
            bool flag = !(blockKind == 99);
            if (!flag)
            {
                WriteOutputByte(value);
                return;
            }
            flag = (((asClearText ? lineBufferLength : bufferLength) >= 1572864));
            if (flag)
            {
                FlushBuffer(asClearText);
            }
            flag = !asClearText;
            if (!flag)
            {
                byte[] target = lineBuffer;
                int position = lineBufferLength++;
                target[position] = (byte)value;
            }
            else
            {
                byte[] target = buffer;
                int position = bufferLength++;
                target[position] = (byte)value;
            }
        }

        /// <summary>
        /// Encodes the body buffer only when it is full, so up to a full buffer of queued body
        /// bytes and any pending characters stay unwritten until FinishWrite; then output.ZZ() is
        /// called.
        /// </summary>
        public void FlushOutput()
        {
            bool full = (bufferLength >= 1572864);
            if (full)
            {
                FlushBuffer(false);
            }
            try
            {
                output.ZZ();
            }
            catch (System.IO.IOException ex)
            {
                TextBuffer message = new TextBuffer();
                message.o("An I/O exception has occurred: ");
                message.w(PgpException.o(ex));
                throw new PgpException(ex, 116, message.e());
            }
        }

        /// <summary>
        /// Clears every parsed or queued value and restores defaults: kind 0, state 0, 64-character
        /// lines, header wrapping on, CRC 0.
        /// </summary>
        private void Reset()
        {
            headerNames.c();
            headerValues.c();
            binaryData.D();
            hashHeader.D();
            clearText.D();
            blockKind = 0;
            state = 0;
            lineLength = 64;
            firstClearLine = true;
            wrapHeaders = true;
            pending.D();
            readPosition = 0;
            bufferLength = 0;
            lineReadPosition = 0;
            lineBufferLength = 0;
            crc = 0;
        }

        /// <summary>
        /// Refills buffer for the reader. Raw mode reads a chunk straight from input. Armored mode
        /// first moves carried-over pending text in, then decodes further lines until buffer is
        /// full, the block ends, or the stream moves into a section the caller did not ask for,
        /// then transforms and checksums what it gathered.
        /// </summary>
        private void FillBuffer(bool clearTextOnly)
        {
            readPosition = 0;
            bufferLength = 0;
            bool flag = blockKind != 99;
            if (!flag)
            {
                try
                {
                    // Raw reads are capped at 101 bytes per refill, and a negative count from the
                    // source is treated as end of data.
                    bufferLength = input.Cq(buffer, 0, 101);
                    flag = bufferLength >= 0;
                    if (!flag)
                    {
                        bufferLength = 0;
                    }
                    ReportProgress(bufferLength);
                }
                catch (System.IO.IOException ex)
                {
                    throw new PgpException(115, "An I/O exception has occurred: " + PgpException.o(ex));
                }
            }
            else
            {
                flag = input == null;
                if (flag)
                {
                    throw new PgpException(101, ERR.xQ(101));
                }
                // When pending holds at least a full buffer, only a buffer's worth is moved and
                // the rest stays in pending for the next refill.
                flag = pending.a() >= 1572864;
                if (!flag)
                {
                    flag = pending.a() > 0;
                    if (flag)
                    {
                        ERR.y(pending.w(), 0, buffer, bufferLength, pending.a());
                        bufferLength += pending.a();
                        pending.D();
                    }
                }
                else
                {
                    ERR.y(pending.w(), 0, buffer, bufferLength, 1572864);
                    bufferLength += 1572864;
                    pending.gf(bufferLength);
                }
                TextBuffer line = new TextBuffer();
                TextBuffer decoded = new TextBuffer();
                TextBuffer checksum = new TextBuffer();
                while (state != 5 && bufferLength < 1572864)
                {
                    // Reading body bytes stops at clear text and reading clear text stops at the
                    // body, so each kind of caller only receives its own section's bytes.
                    flag = ((state == 3 || state == 2) && state != (clearTextOnly ? 2 : 3));
                    if (flag)
                    {
                        break;
                    }
                    line.D();
                    decoded.D();
                    int length = 0;
                    length = ReadLine(line);
                    flag = length >= 0;
                    if (!flag)
                    {
                        // Running out of input is an error unless the END line has already been
                        // read.
                        flag = state == 5;
                        if (!flag)
                        {
                            throw new PgpException(101, ERR.xQ(101));
                        }
                        break;
                    }
                    ProcessLine(line, decoded);
                    flag = state == 3 || state == 2;
                    int available;
                    if (!flag)
                    {
                        flag = state == 4;
                        if (flag)
                        {
                            // The checksum line's four characters are kept and compared after this
                            // chunk's CRC is added.
                            checksum.gr(decoded);
                        }
                    }
                    else
                    {
                        // Decoded text beyond the free space goes to pending: with 10 bytes free
                        // and a 30-byte line, 10 go to buffer and 20 wait for the next refill.
                        available = 1572864 - bufferLength;
                        flag = decoded.a() > available;
                        if (flag)
                        {
                            pending.v(decoded.gc(available), decoded.a() - available);
                        }
                        else
                        {
                            available = decoded.a();
                        }
                        ERR.y(decoded.w(), 0, buffer, bufferLength, available);
                        bufferLength += available;
                    }
                }
                // Body chunks, not clear text, are transformed in place by k() and added to the
                // running CRC, and the transformed bytes replace buffer, whose length becomes the
                // transformed length.
                flag = clearTextOnly || bufferLength <= 0;
                if (!flag)
                {
                    TextBuffer data = new TextBuffer();
                    data.v(buffer, bufferLength);
                    data.k();
                    crc = UpdateCrc(data, crc);
                    ERR.y(data.w(), 0, buffer, 0, data.a());
                    bufferLength = data.a();
                }
                // When the checksum line was reached in this refill, the CRC over all body chunks
                // so far must match it, otherwise code 103 is thrown.
                flag = checksum.a() > 0;
                if (flag)
                {
                    TextBuffer expected = new TextBuffer();
                    EncodeCrc(crc, expected);
                    flag = checksum.u(expected.e());
                    if (!flag)
                    {
                        throw new PgpException(103, ERR.xQ(103));
                    }
                }
            }
        }

        /// <summary>
        /// Appends bytes from input to line up to and including the next newline, refilling
        /// lineBuffer as needed, and returns the line length after ERR.xP. At end of input it
        /// returns the length of a final unterminated line, or -1 when no bytes remain.
        /// </summary>
        private int ReadLine(TextBuffer line)
        {
            int result = -1;
            while (true)
            {
                for (; lineReadPosition < lineBufferLength; lineReadPosition++)
                {
                    line.s(lineBuffer[lineReadPosition]);
                    bool newline = lineBuffer[lineReadPosition] == 10;
                    if (newline)
                    {
                        break;
                    }
                }
                bool found = lineReadPosition < lineBufferLength;
                if (found)
                {
                    // Skips past the newline so the next call starts on the following line.
                    lineReadPosition++;
                    ERR.xP(line);
                    result = line.a();
                    return result;
                }
                // lineBuffer is used up, so the whole array is refilled from input; each read
                // count is also reported to the progress listener.
                lineReadPosition = 0;
                lineBufferLength = 1572864;
                try
                {
                    lineBufferLength = input.Cq(lineBuffer, 0, lineBufferLength);
                    ReportProgress(lineBufferLength);
                }
                catch (System.IO.IOException ex)
                {
                    throw new PgpException(115, "An I/O exception has occurred: " + PgpException.o(ex));
                }
                bool more = lineBufferLength > 0;
                if (!more)
                {
                    more = line.a() > 0;
                    if (more)
                    {
                        result = line.a();
                    }
                    return result;
                }
            }
        }

        /// <summary>
        /// Advances the state machine by one line, storing headers, hashHeader and blockKind on
        /// this instance and appending any body or clear-text content to decoded. Format errors
        /// throw code 101, an unknown block title 102, and a non-Hash header or non-signature block
        /// inside a clear-signed message 104.
        /// </summary>
        private void ProcessLine(TextBuffer line, TextBuffer decoded)
        {
            bool flag;
            int separator, index;
            TextBuffer name, value;
            flag = state == 2;
            if (!flag)
            {
                // Every line except clear text goes through line.h(), so clear-text lines reach
                // decoded without that change.
                line.h();
            }
            switch (state)
            {
                case 0:
                    // Blank lines before BEGIN are ignored; any other line that does not start
                    // with "-----BEGIN " is an error.
                    flag = line.a() > 0;
                    if (!flag)
                    {
                        break;
                    }
                    flag = line.X("-----BEGIN ");
                    if (!flag)
                    {
                        throw new PgpException(101, ERR.xQ(101));
                    }
                    line.c(ERR.xB("-----BEGIN "));
                    blockKind = 0;
                    while (blockKind < 7)
                    {
                        // Titles are tried from 0 up, and "PGP MESSAGE" is skipped when the line
                        // also starts with the "PART " title, because the shorter title is a
                        // prefix of the longer one.
                        flag = !line.X(GetBlockTitle(blockKind)) || (blockKind == 0 && line.X(GetBlockTitle(3)));
                        if (!flag)
                        {
                            flag = blockKind == 3 || blockKind == 4;
                            if (flag)
                            {
                                // The two "PART" kinds share one title: "PART 2/5" gives kind 3
                                // and "PART 2" gives kind 4.
                                blockKind = ((line.gw("/") > 0) ? 3 : 4);
                            }
                            break;
                        }
                        blockKind++;
                    }
                    flag = blockKind < 7;
                    if (!flag)
                    {
                        throw new PgpException(102, ERR.xQ(102));
                    }
                    state = 1;
                    break;
                case 1:
                    flag = line.a() > 0;
                    if (!flag)
                    {
                        // A blank line ends the headers; clear-signed blocks continue with clear
                        // text, all others with the body.
                        state = ((blockKind == 6) ? 2 : 3);
                        break;
                    }
                    separator = line.gw(": ");
                    flag = separator >= 0;
                    if (!flag)
                    {
                        throw new PgpException(101, ERR.xQ(101));
                    }
                    name = new TextBuffer();
                    value = new TextBuffer();
                    // The name is the text before the first ": " and the value everything after
                    // it; a header line without ": " is an error.
                    name.h(line.e(), separator);
                    value.o(line.gs(separator + 2));
                    flag = blockKind != 6;
                    if (!flag)
                    {
                        // Inside a clear-signed message only "Hash" headers are allowed, and their
                        // values are joined into hashHeader with commas.
                        flag = name.u("Hash");
                        if (!flag)
                        {
                            throw new PgpException(104, ERR.xQ(104));
                        }
                        flag = hashHeader.a() > 0;
                        if (flag)
                        {
                            hashHeader.w(",");
                        }
                        hashHeader.w(value.e());
                        break;
                    }
                    index = FindHeaderIndex(name.e());
                    flag = index < 0;
                    if (!flag)
                    {
                        // A repeated header name appends its value to the earlier value directly,
                        // with no separator, so continued lines join into one header.
                        TextBuffer combined = new TextBuffer();
                        combined.o(GetHeaderValue(index));
                        combined.w(value.e());
                        value.o(combined.e());
                    }
                    else
                    {
                        // A new header takes the next index, after both lists are grown by one
                        // slot.
                        index = HeaderCount();
                        RemoveHeader(index + 1);
                    }
                    SetHeaderName(index, name.e());
                    SetHeaderValue(index, value.e());
                    break;
                case 2:
                    flag = blockKind != 6;
                    if (flag)
                    {
                        throw new PgpException(101, ERR.xQ(101));
                    }
                    // A BEGIN line inside clear text must open a signature block; it switches to
                    // kind 5 and back to header parsing, so the signature's own headers and body
                    // follow.
                    flag = !line.X("-----BEGIN ");
                    if (!flag)
                    {
                        line.c(ERR.xB("-----BEGIN "));
                        flag = line.X(GetBlockTitle(5));
                        if (!flag)
                        {
                            throw new PgpException(104, ERR.xQ(104));
                        }
                        blockKind = 5;
                        state = 1;
                    }
                    else
                    {
                        flag = !line.X("- ");
                        if (flag)
                        {
                            flag = !firstClearLine;
                            if (flag)
                            {
                                // A line break is added before every clear-text line but the
                                // first, so decoded holds the lines joined without a trailing
                                // break; a leading "- " is removed from dash-escaped lines.
                                decoded.w(DefaultBytes.J);
                            }
                            else
                            {
                                firstClearLine = false;
                            }
                            decoded.e(line.w(), line.a());
                        }
                        else
                        {
                            line.c(ERR.xB("- "));
                            flag = !firstClearLine;
                            if (flag)
                            {
                                decoded.w(DefaultBytes.J);
                            }
                            else
                            {
                                firstClearLine = false;
                            }
                            decoded.e(line.w(), line.a());
                        }
                    }
                    break;
                case 3:
                    // Only a line of exactly five characters starting with "=" counts as the
                    // checksum line; its last four characters go to decoded and state moves to 4.
                    flag = line.X("=") && (line.a() == 5);
                    if (!flag)
                    {
                        decoded.e(line.w(), line.a());
                    }
                    else
                    {
                        decoded.e(line.gc(1), 4);
                        state = 4;
                    }
                    break;
                case 4:
                    // After the checksum, blank lines are skipped and the next line must be END
                    // with the title of the current kind.
                    flag = line.a() > 0;
                    if (!flag)
                    {
                        break;
                    }
                    flag = line.X("-----END ");
                    if (!flag)
                    {
                        throw new PgpException(101, ERR.xQ(101));
                    }
                    line.c(ERR.xB("-----END "));
                    flag = line.X(GetBlockTitle(blockKind));
                    if (!flag)
                    {
                        throw new PgpException(101, ERR.xQ(101));
                    }
                    state = 5;
                    // When clear text was seen, the block is reported as kind 6 again after the
                    // signature's END line.
                    flag = !firstClearLine;
                    if (flag)
                    {
                        blockKind = 6;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Appends the BEGIN line for kind, then either just the Hash header (hashOnly) or every
        /// header, then the blank line that ends the header section.
        /// </summary>
        private void WriteHeader(int kind, TextBuffer target, bool hashOnly)
        {
            target.w("-----BEGIN ");
            target.w(GetBlockTitle(kind));
            target.w("-----");
            target.w(DefaultBytes.J);
            bool flag;
            if (!hashOnly)
            {
                for (int index = 0; index < HeaderCount(); index++)
                {
                    TextBuffer name = new TextBuffer();
                    TextBuffer value = new TextBuffer();
                    name.o(GetHeaderName(index));
                    value.o(GetHeaderValue(index));
                    // Long headers are repeated over several lines, each carrying the name, ": "
                    // and the part of the value that fits in lineLength minus the name and the
                    // ERR.xB(": ") width; the last piece is written in the ordinary way below.
                    flag = wrapHeaders && value.a() + name.a() + ERR.xB(": ") > lineLength;
                    while (flag)
                    {
                        target.w(name.e());
                        target.w(": ");
                        target.m(value.e(), lineLength - name.a() - ERR.xB(": "));
                        flag = target.gu(target.a() - 1) == '\n';
                        if (!flag)
                        {
                            target.w(DefaultBytes.J);
                        }
                        value.c(lineLength - name.a() - ERR.xB(": "));
                        flag = wrapHeaders && value.a() + name.a() + ERR.xB(": ") > lineLength;
                    }
                    target.w(name.e());
                    target.w(": ");
                    target.w(value.e());
                    flag = target.gu(target.a() - 1) == '\n';
                    if (!flag)
                    {
                        target.w(DefaultBytes.J);
                    }
                }
            }
            else
            {
                // With hashOnly and no Hash value, no header line is written, only the BEGIN line
                // and the blank line.
                flag = hashHeader.a() <= 0;
                if (!flag)
                {
                    target.w("Hash");
                    target.w(": ");
                    target.w(hashHeader.e());
                    flag = target.gu(target.a() - 1) == '\n';
                    if (!flag)
                    {
                        target.w(DefaultBytes.J);
                    }
                }
            }
            target.w(DefaultBytes.J);
        }

        /// <summary>
        /// Wraps I/O failures from the output stream in PgpException with code 116, keeping the
        /// original exception.
        /// </summary>
        private void WriteOutput(byte[] data, int offset, int count)
        {
            try
            {
                output.CK(data, offset, count);
            }
            catch (System.IO.IOException ex)
            {
                TextBuffer message = new TextBuffer();
                message.o("An I/O exception has occurred: ");
                message.w(PgpException.o(ex));
                throw new PgpException(ex, 116, message.e());
            }
        }

        private void WriteOutputByte(int value)
        {
            try
            {
                output.LL(value);
            }
            catch (System.IO.IOException ex)
            {
                TextBuffer message = new TextBuffer();
                message.o("An I/O exception has occurred: ");
                message.w(PgpException.o(ex));
                throw new PgpException(ex, 116, message.e());
            }
        }

        /// <summary>
        /// Writes queued output. Clear text in lineBuffer is escaped and written line by line, with
        /// a final unterminated line kept in pending for clear-text flushes. Queued body bytes are
        /// added to the CRC, encoded through ArrayUtilities.G and written in lineLength pieces.
        /// </summary>
        private void FlushBuffer(bool asClearText)
        {
            TextBuffer line;
            int index, remaining;
            byte[] encoded;
            bool flag = lineBufferLength > 0;
            if (flag)
            {
                line = new TextBuffer();
                // A clear-text line held in pending from the previous flush is continued by the
                // new bytes.
                line.gr(pending);
                pending.D();
                for (index = 0; index < lineBufferLength; index++)
                {
                    line.s(lineBuffer[index]);
                    flag = lineBuffer[index] == 10;
                    if (!flag)
                    {
                        continue;
                    }
                    EscapeLine(line);
                    WriteOutput(line.w(), 0, line.a());
                    line.D();
                }
                lineBufferLength = 0;
                flag = line.a() > 0;
                if (!flag)
                {
                    flag = asClearText;
                    if (!flag)
                    {
                        // When the clear text ended exactly on a newline and the body follows, the
                        // two bytes of DefaultBytes.e are written after it.
                        WriteOutput(DefaultBytes.e, 0, 2);
                    }
                }
                else
                {
                    flag = !asClearText;
                    if (!flag)
                    {
                        pending.gr(line);
                    }
                    else
                    {
                        EscapeLine(line);
                        WriteOutput(line.w(), 0, line.a());
                    }
                }
            }
            // The first body flush after clear text opens the signature block and moves state to
            // 3, so this header is written only once.
            flag = !asClearText && state == 2;
            if (flag)
            {
                TextBuffer header = new TextBuffer();
                WriteHeader(5, header, false);
                WriteOutput(header.w(), 0, header.a());
                state = 3;
            }
            flag = bufferLength > 0;
            if (!flag)
            {
                return;
            }
            crc = ComputeCrc(buffer, bufferLength, crc);
            pending.T(ArrayUtilities.G(buffer, 0, bufferLength, false));
            bufferLength = 0;
            index = 0;
            remaining = pending.a();
            encoded = pending.w();
            // Only full lines are written, each followed by the two bytes of DefaultBytes.e; with
            // lineLength 64 and 130 characters queued, two lines go out and 2 characters stay in
            // pending.
            while (remaining >= lineLength)
            {
                WriteOutput(encoded, index, lineLength);
                WriteOutput(DefaultBytes.e, 0, 2);
                index += lineLength;
                remaining -= lineLength;
            }
            pending.gf(index);
        }

        /// <summary>
        /// Prefixes "- " to a line that starts with "-", after ERR.xP, and always adds a line
        /// terminator.
        /// </summary>
        private void EscapeLine(TextBuffer line)
        {
            ERR.xP(line);
            bool flag = !line.X("-");
            if (!flag)
            {
                TextBuffer escaped = new TextBuffer();
                escaped.o("- ");
                escaped.w(line.e());
                line.o(escaped.e());
            }
            line.w(DefaultBytes.J);
        }

        /// <summary>
        /// Forwards each read count to the listener, if one is set.
        /// </summary>
        private void ReportProgress(long count)
        {
            bool flag = progressListener != null;
            if (!flag)
            {
                return;
            }
            progressListener.qCC(count);
        }

        /// <summary>
        /// Kinds 3 and 4 return the same text, and any other value, including 99, gives an empty
        /// title.
        /// </summary>
        private static string GetBlockTitle(int kind)
        {
            string title;
            int value = kind;
            switch (value)
            {
                case 0:
                    title = "PGP MESSAGE";
                    break;
                case 1:
                    title = "PGP PUBLIC KEY BLOCK";
                    break;
                case 2:
                    title = "PGP PRIVATE KEY BLOCK";
                    break;
                case 3:
                case 4:
                    title = "PGP MESSAGE, PART ";
                    break;
                case 5:
                    title = "PGP SIGNATURE";
                    break;
                case 6:
                    title = "PGP SIGNED MESSAGE";
                    break;
                default:
                    title = "";
                    break;
            }
            return title;
        }

        private static int UpdateCrc(TextBuffer data, int seed)
        {
            int value = ComputeCrc(data.w(), data.a(), seed);
            return value;
        }

        /// <summary>
        /// Table-driven CRC: for each byte, the top byte of the 24-bit register is XORed with it to
        /// pick an ERR.E entry, and the register is shifted left by 8 and XORed with that entry;
        /// bits above 24 are discarded later by EncodeCrc. A count of 0 returns the seed unchanged.
        /// </summary>
        private static int ComputeCrc(byte[] data, int count, int seed)
        {
            int value = seed;
            bool flag = count > 0;
            int result;
            if (!flag)
            {
                result = value;
            }
            else
            {
                for (int index = 0; index < count; index++)
                {
                    value = value << 8 ^ ERR.E[(value >> 16 ^ data[index]) & 255];
                }
                result = value;
            }
            return result;
        }

        private static void EncodeCrc(int value, TextBuffer target)
        {
            // Only the low 24 bits are kept and written as 3 bytes through ERR.w; target is
            // cleared first, so it holds the encoded checksum alone.
            value &= 16777215;
            TextBuffer encoded = new TextBuffer();
            ERR.w(encoded, value, 3);
            target.D();
            target.tt(encoded.w(), 3);
        }

        /// <summary>
        /// Checksums a whole buffer in one call with the same seed the streaming reader and writer
        /// use, so its result matches their running CRC over the same bytes.
        /// </summary>
        private static void ComputeChecksum(TextBuffer data, TextBuffer target)
        {
            int value = ComputeCrc(data.w(), data.a(), 11994318);
            EncodeCrc(value, target);
        }
    }
} // Compression
