/*
 * Reads a binary replication log file forward through an 8 MiB sliding buffer and turns each
 * record into an event object: start, format description, query, rotate, table map or row change,
 * with all other known types skipped. Open fills the buffer, and ReadEvent is then called
 * repeatedly as a state machine. It first checks a 4-byte file prefix, then reads the first
 * header, then alternates between decoding a body and reading the next header until a rotate event
 * or the end of the data, after which it returns null. Two cursors, bufferPosition and
 * filePosition, advance together on every read. Table maps are kept by id so that later row events
 * can decode column values using each column's type and metadata.
 */
using System;
using System.Globalization;
using System.IO;
using System.Security;

namespace DataProvider
{
    /// <summary>
    /// Not thread-safe: every read mutates the shared cursor fields, and ReadEvent depends on the
    /// event header fields left by the previous call.
    /// </summary>
    class BinlogReader
    {
        /// <summary>
        /// Must be called before ReadEvent; it loads the first chunk of the file and records where
        /// event reading should resume. Only the cursor, buffer and start position are reset, so
        /// state, tableMaps and version fields keep whatever values they already hold.
        /// </summary>
        public void Open(string path, int position)
        {
            FilePath file = new FilePath(path);
            // Both checks on the path must pass; if either fails, the path is reported as not
            // found.
            bool emptyArg = file.o() && file.z();

            if (emptyArg == false)
            {
                throw new Exception("File not found, path: " + path);
            }

            // The reader stays open until Close; FillBuffer pulls later chunks from it.
            this.reader = new FileStreamReader(file);
            int num = this.reader.U(this.buffer, 0, this.buffer.Length);
            // num is the count returned by reader.U for a request of buffer.Length bytes; anything
            // shorter means the whole file fit, so later FillBuffer calls must not ask for more.
            emptyArg = (num < this.buffer.Length);
            if (emptyArg == true)
            {
                this.endOfFile = true;
            }
            // A zero count leaves nothing to parse, so an empty file is rejected here instead of
            // failing later on the magic check.
            emptyArg = (num > 0);
            if (emptyArg == true)
            {
                this.bufferLength = num;
            }
            else
            {
                throw new Exception("This file is empty, path: " + path);
            }
            // filePosition counts bytes consumed from the start of the file. startPosition is only
            // acted on after the format description event has been read, where bytes are skipped
            // until filePosition reaches it.
            this.filePosition = 0;
            this.startPosition = position;
        }

        /// <summary>
        /// Called after each event so that a long file keeps at least 8192 bytes of free room ahead
        /// of the cursor; once endOfFile is set it does nothing.
        /// </summary>
        private void RefillIfNeeded()
        {
            bool emptyArg;
            int num;
            emptyArg = (this.endOfFile == true);
            if (emptyArg == false)
            {
                // Measured against buffer.Length, not bufferLength: for example, with
                // bufferPosition at 8,385,000 only 3,608 bytes of capacity remain, so a refill is
                // triggered.
                num = (this.buffer.Length - this.bufferPosition);
                emptyArg = (num < 8192);
                if (emptyArg == true)
                {
                    this.FillBuffer();
                }
            }
        }

        /// <summary>
        /// Shifts the unread tail to the front and appends fresh file data behind it. It throws if
        /// the file was already fully read, which is how EnsureAvailable reports truncated events.
        /// </summary>
        private void FillBuffer()
        {
            bool emptyArg;
            int num;
            int num2;
            int num3;
            emptyArg = (this.endOfFile == true);
            if (emptyArg == true)
            {
                throw new IOException("Unexpected EOF while parsing");
            }
            // num is the unread tail. After the Clock.U call over that range, the tail becomes
            // bytes 0..num-1 of the buffer.
            num = (this.bufferLength - this.bufferPosition);
            Clock.U(this.buffer, this.bufferPosition, this.buffer, 0, num);
            this.bufferLength = num;
            this.bufferPosition = 0;
            // num2 is the free capacity after the tail. For example, a 100-byte tail leaves
            // 8,388,508 bytes to request.
            num2 = (this.buffer.Length - num);
            num3 = this.reader.U(this.buffer, num, num2);
            // A short read means the file is exhausted; endOfFile then stops RefillIfNeeded and
            // makes the next FillBuffer throw.
            emptyArg = (num3 < num2);
            if (emptyArg == true)
            {
                this.endOfFile = true;
            }
            // bufferLength grows only by what was actually read, so the cursor can never be moved
            // onto bytes that were never filled.
            emptyArg = num3 > 0;
            if (emptyArg == true)
            {
                this.bufferLength = this.bufferLength + num3;
            }
        }

        /// <summary>
        /// With skip set, ReadRowsEvent returns after the table id. The caller must then call
        /// ReadRowsBody or SkipEventTail before the next ReadEvent, because the next header is read
        /// from wherever the cursor stands.
        /// </summary>
        public void SetSkipEventBody(bool skip)
        {
            this.skipEventBody = skip;
        }

        /// <summary>
        /// Returns the file offset at which the current event ends, as set from the header (first
        /// event) or from header start plus eventSize (later events).
        /// </summary>
        public int GetEndPosition()
        {
            int i = this.eventEnd;
            return i;
        }

        /// <summary>
        /// Looks up a table map stored by ReadTableMapEvent under its table id; a later map with
        /// the same id replaces the earlier one.
        /// </summary>
        public TableMapEvent GetTableMap(long tableId)
        {
            TableMapEvent tableMap = this.tableMaps.j(tableId);
            return tableMap;
        }


        /// <summary>
        /// Does nothing when Open never created a reader.
        /// </summary>
        public void Close()
        {
            bool emptyArg = (this.reader != null);
            if (emptyArg == true)
            {
                this.reader.Oe();
            }
        }

        /// <summary>
        /// Guarantees that count unread bytes sit at bufferPosition before a fixed-size read. Only
        /// one refill is attempted, and a request larger than the whole buffer fails immediately.
        /// </summary>
        private void EnsureAvailable(int count)
        {
            int num = (this.bufferLength - this.bufferPosition);
            bool emptyArg = (num < count);

            if (emptyArg == false)
            {
                return;
            }

            // A request bigger than the 8 MiB buffer could never be satisfied by refilling, so it
            // is rejected up front; the skip loop in ReadEvent caps its step at buffer.Length for
            // this reason.
            emptyArg = (this.buffer.Length >= count);
            if (emptyArg == false)
            {
                throw new DetailedException(null, "Insufficient incoming buffer to read.");
            }

            // The loop body runs exactly once; if one FillBuffer still leaves fewer than count
            // bytes, the event is treated as truncated and an exception is thrown.
            do
            {
                this.FillBuffer();
                num = (this.bufferLength - this.bufferPosition);
                emptyArg = (num >= count);
                if (emptyArg == false)
                {
                    throw new DetailedException(null, "Unread file size is " + num + ", but required size is " + count);
                }
            }
            while (false);
        }

        /// <summary>
        /// Consumes one byte that the caller does not need, going through Skip so that the byte is
        /// first ensured.
        /// </summary>
        private void SkipByte()
        {
            this.Skip(1);
        }

        /// <summary>
        /// Decodes the value at the cursor with ByteReader.j, then moves both cursors 4 bytes.
        /// </summary>
        private int ReadInt32()
        {
            this.EnsureAvailable(4);

            int result;

            try
            {
                result = ByteReader.j(this.buffer, this.bufferPosition);
            }
            finally
            {
                // Inside finally, so the cursors move past the 4 bytes even if decoding throws,
                // keeping filePosition aligned with event boundaries.
                this.bufferPosition += 4;
                this.filePosition += 4;
            }
            return result;

        }

        /// <summary>
        /// Reads one byte at the cursor through ByteReader.n and advances by 1. This is also the
        /// building block of ReadLittleEndian and the length prefixes.
        /// </summary>
        private int ReadByte()
        {
            this.EnsureAvailable(1);

            int result;

            try
            {
                result = ByteReader.n(this.buffer, this.bufferPosition);

            }
            finally
            {
                this.bufferPosition += 1;
                this.filePosition += 1;
            }
            return result;

        }

        /// <summary>
        /// Decodes a 2-byte field with ByteReader.x and advances by 2; used for flags, error codes
        /// and 16-bit length prefixes.
        /// </summary>
        private int ReadInt16()
        {
            this.EnsureAvailable(2);

            int result;

            try
            {
                result = ByteReader.x(this.buffer, this.bufferPosition);
            }
            finally
            {
                this.bufferPosition += 2;
                this.filePosition += 2;
            }
            return result;
        }

        /// <summary>
        /// Assembles 3 bytes with the lowest address as the least significant byte.
        /// </summary>
        private int ReadInt24()
        {
            this.EnsureAvailable(3);

            int result;

            try
            {
                // For example, bytes 01 02 03 give 0x030201 = 197121. Because the bytes are
                // widened to int without sign extension, the result is always between 0 and
                // 16,777,215.
                result = ((int)this.buffer[this.bufferPosition + 2] << 16 | (int)this.buffer[this.bufferPosition + 1] << 8 | (int)this.buffer[this.bufferPosition]);
            }
            finally
            {
                this.bufferPosition += 3;
                this.filePosition += 3;
            }
            return result;
        }

        /// <summary>
        /// Builds an unsigned integer of count bytes, least significant byte first, for example
        /// count 2 with bytes 0x34 0x12 gives 0x1234. count 0 returns 0 without consuming input,
        /// and counts above 8 shift past the width of a long.
        /// </summary>
        private long ReadLittleEndian(int count)
        {
            this.EnsureAvailable(count);

            long num = 0L;
            int num2 = 0;
            while (num2 < count)
            {
                // num2 << 3 is the bit offset of byte num2, so each byte lands 8 bits above the
                // previous one; each ReadByte also advances both cursors.
                num |= (long)this.ReadByte() << (num2 << 3);
                num2++;
            }
            long result = num;
            return result;
        }

        /// <summary>
        /// Decodes 8 bytes with ByteReader.l; used for 64-bit table ids in rotate events, packed
        /// integers with prefix 254, and BIGINT and packed DATETIME columns.
        /// </summary>
        private long ReadInt64()
        {
            this.EnsureAvailable(8);

            long result;

            try
            {
                result = ByteReader.l(this.buffer, this.bufferPosition);
            }
            finally
            {
                // ensure is false because EnsureAvailable(8) already ran above; the 8-byte advance
                // happens even when decoding throws.
                this.Advance(8, false);
            }
            return result;
        }

        /// <summary>
        /// Computes how many bytes a packed decimal part with the given number of digits occupies:
        /// each full group of 9 digits takes 4 bytes, and leftover digits take 1 to 4 bytes in
        /// pairs.
        /// </summary>
        private int GetDecimalByteCount(int digits)
        {
            // For example, 14 digits give 1 full group (4 bytes) plus 5 leftover digits (3 bytes),
            // 7 bytes in all. 0 digits give 0 bytes.
            int num = digits / 9;
            int num2 = num * 4;
            int num3 = digits % 9;
            int result = num2;
            int num4 = num3;
            // Leftover 0 matches no case, so result stays num2; this is the exact-multiple-of-9
            // case, for example 18 digits needing 8 bytes.
            switch (num4)
            {
                case 1:
                case 2:
                    result = num2 + 1;
                    break;
                case 3:
                case 4:
                    result = num2 + 2;
                    break;
                case 5:
                case 6:
                    result = num2 + 3;
                    break;
                case 7:
                case 8:
                    result = num2 + 4;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Appends one digit group to the builder and returns whether anything was written. A zero
        /// group without padding is dropped so that leading zero groups of the integer part
        /// disappear.
        /// </summary>
        private bool AppendDigits(TextBuilder builder, int width, int value, bool pad)
        {
            bool result;

            // Returning false here tells AppendDecimalDigits that no digit has been emitted yet,
            // so the next group is still unpadded.
            if ((value == 0) && (pad == false))
            {
                result = false;
            }
            else
            {
                string text = StringUtil2.vx(value);
                // Padding fills with "0" up to width. For example, width 9 and value 42 give seven
                // zeros and then "42", keeping inner and fractional groups at their fixed digit
                // count.
                if (pad == true)
                {
                    int length = text.Length;
                    if (width > length)
                    {
                        for (int j = 0; j < width - length; j++)
                        {
                            builder.NM("0");
                        }
                    }
                }
                builder.NM(text);
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Writes the digits of one decimal part from its raw bytes and returns how many characters
        /// it added, measured as the change in builder.I(). The integer part is laid out with the
        /// short leftover group first; the fraction with the full groups first.
        /// </summary>
        private int AppendDecimalDigits(TextBuilder builder, byte[] data, int digits, bool integerPart)
        {
            int result;
            // num marks the starting point, so a "-" already in the builder is not counted in the
            // returned length.
            int num = builder.I();
            if ((data == null) || (data.Length == 0))
            {
                result = 0;
            }
            else
            {
                int num2 = digits / 9;
                int num3 = digits % 9;
                int num4 = 0;
                int num5 = 0;
                // Fractional part: each full 9-digit group is 4 bytes from the start, padded to 9
                // digits; num5 tracks the byte offset, so the short group that follows is read
                // after them.
                if (integerPart == false)
                {
                    for (int j = 0; j < num2; j++)
                    {
                        int s2 = ByteReader.d(data, j * 4);
                        this.AppendDigits(builder, 9, s2, true);
                        num5 += 4;
                    }
                }
                // The leftover digits use 1 to 4 bytes, as in GetDecimalByteCount. num4 records
                // that size so that the integer part's full groups can start right after it.
                if (num3 > 0)
                {
                    int s3 = 0;
                    int num6 = num3;
                    switch (num6)
                    {
                        case 1:
                        case 2:
                            num4 = 1;
                            s3 = ByteReader.n(data, num5);
                            break;
                        case 3:
                        case 4:
                            num4 = 2;
                            s3 = ByteReader.Y(data, num5);
                            break;
                        case 5:
                        case 6:
                            num4 = 3;
                            s3 = ByteReader.H(data, num5);
                            break;
                        case 7:
                        case 8:
                            num4 = 4;
                            s3 = ByteReader.d(data, num5);
                            break;
                    }
                    // In the fraction the short group is padded to its digit count, so 0.05 at
                    // scale 2 keeps "05". In the integer part it is unpadded, so a leading "007"
                    // prints as "7".
                    this.AppendDigits(builder, num3, s3, !integerPart);
                }
                // Integer part: full groups follow the leftover group. flag starts as true only if
                // the leftover group wrote something, so zero groups before the first nonzero
                // digit are skipped and later ones are zero-padded.
                if (integerPart == true)
                {
                    // builder.I() is compared before and after the leftover group to learn whether
                    // any digit was written.
                    bool flag = builder.I() > num;
                    for (int j = 0; j < num2; j++)
                    {
                        int s4 = ByteReader.d(data, num4 + j * 4);
                        flag = this.AppendDigits(builder, 9, s4, flag);
                    }
                }
                // Zero means the integer part contributed no digits; ReadDecimal then writes "0"
                // itself.
                result = builder.I() - num;
            }
            return result;
        }

        /// <summary>
        /// Decodes a packed DECIMAL whose integer and fractional byte lengths come from precision
        /// and scale. It builds a decimal string and converts it, advancing past the value even
        /// when conversion throws.
        /// </summary>
        private decimal ReadDecimal(int precision, int scale)
        {
            // For example, precision 10 and scale 2 give 8 integer digits (4 bytes) and 2 fraction
            // digits (1 byte), so 5 bytes are required.
            int num = this.GetDecimalByteCount(precision - scale);
            int num2 = this.GetDecimalByteCount(scale);
            this.EnsureAvailable(num + num2);

            decimal result;

            try
            {
                bool flag = false;
                // The parts are copied out of the buffer because the sign handling below modifies
                // bytes in place.
                byte[] array = new byte[num];
                Clock.U(this.buffer, this.bufferPosition, array, 0, num);
                byte[] array2 = new byte[num2];
                Clock.U(this.buffer, this.bufferPosition + num, array2, 0, num2);
                // The sign lives in the top bit of the first stored byte, which belongs to the
                // integer part, or to the fraction when there are no integer bytes.
                byte[] array3 = (num > 0 ? array : array2);
                // A clear top bit marks a negative value, stored as the bitwise complement of
                // every byte, so all bytes of both parts are inverted back.
                bool flag2 = (array3[0] & 128) == 0;
                if (flag2 == true)
                {
                    flag = true;
                    for (int j = 0; j < array.Length; j++)
                    {
                        array[j] = (byte)(~array[j]);
                    }
                    for (int j = 0; j < array2.Length; j++)
                    {
                        array2[j] = (byte)(~array2[j]);
                    }
                }
                // The sign bit is removed only after inversion, so it never leaks into the first
                // digit group.
                array3[0] = (byte)(array3[0] & 127);
                // The builder starts with "-" for negatives; AppendDecimalDigits measures from
                // after this prefix.
                TextBuilder builder = new TextBuilder(flag ? "-" : "");
                int num3 = this.AppendDecimalDigits(builder, array, precision - scale, true);
                // A value such as 0.25 has no integer digits, so "0" is written to keep a valid
                // number before the point.
                flag2 = (num3 == 0);
                if (flag2 == true)
                {
                    builder.NM("0");
                }
                else
                {
                    // System.Decimal holds at most 29 integer digits: more than 29 always fails,
                    // and exactly 29 fails only above the decimal maximum.
                    flag2 = (num3 > 28);
                    if (flag2 == true)
                    {
                        bool flag3 = false;
                        // Equal-length digit strings compare in numeric order, so a string
                        // comparison against the 29-digit maximum is enough.
                        flag2 = (num3 == 29);
                        if (flag2 == true)
                        {
                            // The leading "-" is stripped before comparing so that only the
                            // magnitude is checked.
                            string text = flag ? builder.ToString().Substring(1) : builder.ToString();
                            flag2 = (text.CompareTo("79228162514264337593543950335") > 0);
                            if (flag2 == true)
                            {
                                flag3 = true;
                            }
                        }
                        else
                        {
                            flag3 = true;
                        }
                        flag2 = flag3;
                        if (flag2 == true)
                        {
                            throw new Exception("The Decimal value is out of range, value: " + builder.ToString());
                        }
                    }
                }
                // Scale 0 means an integer-valued decimal: there is no point and no fraction
                // bytes.
                flag2 = (scale > 0);
                if (flag2 == true)
                {
                    builder.NM(".");
                    this.AppendDecimalDigits(builder, array2, scale, false);
                }
                // The invariant culture makes "." the decimal separator regardless of the
                // machine's locale.
                result = Convert.ToDecimal(builder.ToString(), CultureInfo.InvariantCulture);
            }
            finally
            {
                // Both parts are consumed whether or not parsing succeeded; ensure is false
                // because EnsureAvailable already covered num + num2.
                this.Advance(num + num2, false);
            }
            return result;
        }

        /// <summary>
        /// Decodes length bytes at the cursor as UTF-8 through StringUtil2.N, then moves both
        /// cursors by length.
        /// </summary>
        private string ReadString(int length)
        {
            this.EnsureAvailable(length);

            string result;

            try
            {
                result = StringUtil2.N(this.buffer, this.bufferPosition, length, "utf-8");
            }
            finally
            {
                this.bufferPosition += length;
                this.filePosition += length;
            }
            return result;
        }

        /// <summary>
        /// Overload with the default flag; both paths run the same decoding.
        /// </summary>
        private long ReadPackedInteger()
        {
            long num = this.ReadPackedInteger(false);
            return num;
        }

        /// <summary>
        /// Decodes a length-encoded integer whose first byte selects the width: below 251 the byte
        /// is the value; 252, 253 and 254 introduce 2-, 3- and 8-byte values; 251 and 255 throw.
        /// </summary>
        private long ReadPackedInteger(bool i)
        {
            int num = this.ReadByte();
            long result2;
            // For example, prefix 0xFC (252) followed by 2 bytes yields ReadInt16's value, so 3
            // bytes are consumed in all.
            bool flag = (num < 251);
            if (flag == true)
            {
                result2 = (long)num;
            }
            else
            {
                flag = (num == 252);
                if (flag == true)
                {
                    result2 = (long)this.ReadInt16();
                }
                else
                {
                    flag = (num == 253);
                    if (flag == true)
                    {
                        result2 = (long)this.ReadInt24();
                    }
                    else
                    {
                        flag = (num == 254);
                        if (flag == true)
                        {
                            result2 = this.ReadInt64();
                        }
                        else
                        {
                            throw new Exception("Invalid length-encoded integer");
                        }
                    }
                }
            }
            return result2;
        }

        /// <summary>
        /// Reads a one-byte length and then that many UTF-8 bytes, so the string is at most 255
        /// bytes long.
        /// </summary>
        private string ReadShortString()
        {
            int num = this.ReadByte();
            string result = this.ReadString(num);
            return result;
        }

        /// <summary>
        /// Copies count bytes out of the buffer into a new array, so callers may keep the result
        /// after the buffer is refilled.
        /// </summary>
        private byte[] ReadBytes(int count)
        {
            // Zero is handled without touching the buffer, which lets callers pass a computed
            // length of 0, for example ReadFractionalSeconds at precision 0.
            bool flag = (count == 0);
            byte[] result;
            if (flag == true)
            {
                result = new byte[0];
            }
            else
            {
                this.EnsureAvailable(count);

                try
                {
                    byte[] array = new byte[count];
                    Clock.U(this.buffer, this.bufferPosition, array, 0, count);
                    result = array;
                }
                finally
                {
                    this.bufferPosition += count;
                    this.filePosition += count;
                }
            }
            return result;
        }

        /// <summary>
        /// A checked skip: the bytes must already be in the buffer or obtainable with one refill,
        /// and no more than buffer.Length can be skipped at once.
        /// </summary>
        private void Skip(int count)
        {
            this.Advance(count, true);
        }

        /// <summary>
        /// Moves bufferPosition and filePosition together. Callers pass ensure false only when they
        /// already ran EnsureAvailable for the same count.
        /// </summary>
        private void Advance(int count, bool ensure)
        {
            bool flag = (ensure == true);
            if (flag == true)
            {
                this.EnsureAvailable(count);
            }
            this.bufferPosition += count;
            this.filePosition += count;
        }

        /// <summary>
        /// Returns the next event, or null once the file has ended or after a rotate event. The
        /// states are: 0 start, 1 magic check, 2 first header, 3 later header, 4 body, -1 done.
        /// States 0 to 3 recurse so that one call always ends with a decoded body.
        /// </summary>
        public BinlogEvent ReadEvent()
        {
            byte[] array;
            int num;
            bool flag;

            switch (this.state)
            {
                // State 0 only moves on to the magic check; a fresh reader starts here.
                case 0:
                    this.state = 1;
                    return this.ReadEvent();

                // The first four bytes of the file must equal BinlogMagic byte for byte, or the
                // file is rejected.
                case 1:
                    array = this.ReadBytes(4);
                    num = 0;
                    while (num < BinlogReader.BinlogMagic.Length)
                    {
                        flag = (array[num] != BinlogReader.BinlogMagic[num]);
                        if (flag == true)
                        {
                            throw new Exception("This is not a Binlog file.");
                        }
                        num++;
                    }
                    this.state = 2;
                    return this.ReadEvent();

                // The first header decides the format version: a type-1 start event of size 69 or
                // 75 means version 1 or 3, a type-15 event means version 4, and anything else is
                // rejected.
                case 2:
                    {
                        this.eventTimestamp = this.ReadInt32();
                        this.eventType = this.ReadByte();
                        this.nextPosition = this.ReadInt32();
                        this.eventSize = this.ReadInt32();
                        // The header fields read above are timestamp, type, a 32-bit field stored
                        // as nextPosition, and eventSize, in that order.
                        flag = (this.eventType == 1);
                        if (flag == true)
                        {
                            flag = (this.eventSize == 69);
                            if (flag == true)
                            {
                                this.binlogVersion = 1;
                            }
                            else
                            {
                                flag = (this.eventSize == 75);
                                if (flag == true)
                                {
                                    this.binlogVersion = 3;
                                }
                                else
                                {
                                    throw new Exception("Invalid event size " + this.eventSize);
                                }
                            }
                        }
                        else
                        {
                            flag = (this.eventType == 15);
                            if (flag == true)
                            {
                                this.binlogVersion = 4;
                            }
                            else
                            {
                                throw new Exception("Unexpected first event " + this.eventType);
                            }
                        }
                        // Version 1 headers stop here. Later versions carry an end offset that is
                        // stored directly as eventEnd, followed by a 16-bit flags field.
                        flag = (this.binlogVersion > 1);
                        if (flag == true)
                        {
                            this.eventEnd = this.ReadInt32();
                            this.eventFlags = this.ReadInt16();
                        }
                        this.state = 4;
                        return this.ReadEvent();
                    }

                // Every header after the first: the fields are read in the same order as in state
                // 2, but eventEnd is computed instead of read.
                case 3:
                    {
                        // num2 captures the file offset of the header's first byte, before any of
                        // its fields are consumed.
                        long num2 = (long)this.filePosition;
                        this.eventTimestamp = this.ReadInt32();
                        this.eventType = this.ReadByte();
                        this.nextPosition = this.ReadInt32();
                        this.eventSize = this.ReadInt32();
                        flag = (this.binlogVersion > 1);
                        if (flag == true)
                        {
                            // For versions above 1 this 32-bit field is consumed and discarded;
                            // eventEnd is taken from the header start instead.
                            this.ReadInt32();
                            // For example, a header starting at offset 120 with eventSize 65 gives
                            // eventEnd 185, the offset that SkipEvent and SkipToEventEnd move to.
                            this.eventEnd = (int)num2 + this.eventSize;
                            this.eventFlags = this.ReadInt16();
                        }
                        this.state = 4;
                        return this.ReadEvent();
                    }

                // Decodes the body of the event whose header was just read, records position and
                // timestamp on it, and picks the next state.
                case 4:
                    {
                        BinlogEvent ext = null;
                        // Routing: 1 start, 2 query, 4 rotate, 15 format description, 19 table
                        // map, 20 to 25 and 30 to 32 rows. Types 3, 5 to 14, 16 to 18, 26 to 29
                        // and 33 to 35 are skipped whole, and any other type throws.
                        flag = (this.eventType == 1);
                        if (flag == true)
                        {
                            ext = this.ReadStartEvent();
                        }
                        else
                        {
                            flag = (this.eventType == 2);
                            if (flag == true)
                            {
                                ext = this.ReadQueryEvent();
                            }
                            else
                            {
                                flag = (this.eventType == 3);
                                if (flag == true)
                                {
                                    ext = this.SkipEvent();
                                }
                                else
                                {
                                    flag = (this.eventType == 4);
                                    if (flag == true)
                                    {
                                        ext = this.ReadRotateEvent();
                                    }
                                    else
                                    {
                                        flag = (this.eventType == 5);
                                        if (flag == true)
                                        {
                                            ext = this.SkipEvent();
                                        }
                                        else
                                        {
                                            flag = (this.eventType == 6);
                                            if (flag == true)
                                            {
                                                ext = this.SkipEvent();
                                            }
                                            else
                                            {
                                                flag = (this.eventType == 7);
                                                if (flag == true)
                                                {
                                                    ext = this.SkipEvent();
                                                }
                                                else
                                                {
                                                    flag = (this.eventType == 8);
                                                    if (flag == true)
                                                    {
                                                        ext = this.SkipEvent();
                                                    }
                                                    else
                                                    {
                                                        flag = (this.eventType == 9);
                                                        if (flag == true)
                                                        {
                                                            ext = this.SkipEvent();
                                                        }
                                                        else
                                                        {
                                                            flag = (this.eventType == 10);
                                                            if (flag == true)
                                                            {
                                                                ext = this.SkipEvent();
                                                            }
                                                            else
                                                            {
                                                                flag = (this.eventType == 11);
                                                                if (flag == true)
                                                                {
                                                                    ext = this.SkipEvent();
                                                                }
                                                                else
                                                                {
                                                                    flag = (this.eventType == 12);
                                                                    if (flag == true)
                                                                    {
                                                                        ext = this.SkipEvent();
                                                                    }
                                                                    else
                                                                    {
                                                                        flag = (this.eventType == 13);
                                                                        if (flag == true)
                                                                        {
                                                                            ext = this.SkipEvent();
                                                                        }
                                                                        else
                                                                        {
                                                                            flag = (this.eventType == 14);
                                                                            if (flag == true)
                                                                            {
                                                                                ext = this.SkipEvent();
                                                                            }
                                                                            else
                                                                            {
                                                                                flag = (this.eventType == 15);
                                                                                if (flag == true)
                                                                                {
                                                                                    // The format description is kept because ReadTableId
                                                                                    // needs its post-header lengths, and because it
                                                                                    // fixes checksumEnabled and the time format flags
                                                                                    // for all later events.
                                                                                    ext = this.ReadFormatDescriptionEvent();
                                                                                    this.formatDescription = (FormatDescriptionEvent)ext;
                                                                                    // A startPosition of 4 or less means reading
                                                                                    // continues directly after the format description;
                                                                                    // larger values jump forward to a later event
                                                                                    // boundary.
                                                                                    flag = (this.startPosition > 4);
                                                                                    if (flag == true)
                                                                                    {
                                                                                        while (this.filePosition < this.startPosition)
                                                                                        {
                                                                                            // Skips at most one buffer's worth per pass because
                                                                                            // EnsureAvailable refuses larger requests. For
                                                                                            // example, a startPosition 20 MB ahead takes several
                                                                                            // passes, each refilling once.
                                                                                            this.Skip(Math.Min(this.startPosition - this.filePosition, this.buffer.Length));
                                                                                        }
                                                                                    }
                                                                                }
                                                                                else
                                                                                {
                                                                                    flag = (this.eventType == 16);
                                                                                    if (flag == true)
                                                                                    {
                                                                                        ext = this.SkipEvent();
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        flag = (this.eventType == 17);
                                                                                        if (flag == true)
                                                                                        {
                                                                                            ext = this.SkipEvent();
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            flag = (this.eventType == 18);
                                                                                            if (flag == true)
                                                                                            {
                                                                                                ext = this.SkipEvent();
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                flag = (this.eventType == 19);
                                                                                                if (flag == true)
                                                                                                {
                                                                                                    ext = this.ReadTableMapEvent();
                                                                                                }
                                                                                                else
                                                                                                {
                                                                                                    flag = (this.eventType == 20);
                                                                                                    if (flag == true)
                                                                                                    {
                                                                                                        ext = this.ReadRowsEvent();
                                                                                                    }
                                                                                                    else
                                                                                                    {
                                                                                                        flag = (this.eventType == 21);
                                                                                                        if (flag == true)
                                                                                                        {
                                                                                                            ext = this.ReadRowsEvent();
                                                                                                        }
                                                                                                        else
                                                                                                        {
                                                                                                            flag = (this.eventType == 22);
                                                                                                            if (flag == true)
                                                                                                            {
                                                                                                                ext = this.ReadRowsEvent();
                                                                                                            }
                                                                                                            else
                                                                                                            {
                                                                                                                flag = (this.eventType == 23);
                                                                                                                if (flag == true)
                                                                                                                {
                                                                                                                    ext = this.ReadRowsEvent();
                                                                                                                }
                                                                                                                else
                                                                                                                {
                                                                                                                    flag = (this.eventType == 24);
                                                                                                                    if (flag == true)
                                                                                                                    {
                                                                                                                        ext = this.ReadRowsEvent();
                                                                                                                    }
                                                                                                                    else
                                                                                                                    {
                                                                                                                        flag = (this.eventType == 25);
                                                                                                                        if (flag == true)
                                                                                                                        {
                                                                                                                            ext = this.ReadRowsEvent();
                                                                                                                        }
                                                                                                                        else
                                                                                                                        {
                                                                                                                            flag = (this.eventType == 26);
                                                                                                                            if (flag == true)
                                                                                                                            {
                                                                                                                                ext = this.SkipEvent();
                                                                                                                            }
                                                                                                                            else
                                                                                                                            {
                                                                                                                                flag = (this.eventType == 27);
                                                                                                                                if (flag == true)
                                                                                                                                {
                                                                                                                                    ext = this.SkipEvent();
                                                                                                                                }
                                                                                                                                else
                                                                                                                                {
                                                                                                                                    flag = (this.eventType == 28);
                                                                                                                                    if (flag == true)
                                                                                                                                    {
                                                                                                                                        ext = this.SkipEvent();
                                                                                                                                    }
                                                                                                                                    else
                                                                                                                                    {
                                                                                                                                        flag = (this.eventType == 29);
                                                                                                                                        if (flag == true)
                                                                                                                                        {
                                                                                                                                            ext = this.SkipEvent();
                                                                                                                                        }
                                                                                                                                        else
                                                                                                                                        {
                                                                                                                                            flag = (this.eventType == 30);
                                                                                                                                            if (flag == true)
                                                                                                                                            {
                                                                                                                                                ext = this.ReadRowsEvent();
                                                                                                                                            }
                                                                                                                                            else
                                                                                                                                            {
                                                                                                                                                flag = (this.eventType == 31);
                                                                                                                                                if (flag == true)
                                                                                                                                                {
                                                                                                                                                    ext = this.ReadRowsEvent();
                                                                                                                                                }
                                                                                                                                                else
                                                                                                                                                {
                                                                                                                                                    flag = (this.eventType == 32);
                                                                                                                                                    if (flag == true)
                                                                                                                                                    {
                                                                                                                                                        ext = this.ReadRowsEvent();
                                                                                                                                                    }
                                                                                                                                                    else
                                                                                                                                                    {
                                                                                                                                                        flag = (this.eventType == 33);
                                                                                                                                                        if (flag == true)
                                                                                                                                                        {
                                                                                                                                                            ext = this.SkipEvent();
                                                                                                                                                        }
                                                                                                                                                        else
                                                                                                                                                        {
                                                                                                                                                            flag = (this.eventType == 34);
                                                                                                                                                            if (flag == true)
                                                                                                                                                            {
                                                                                                                                                                ext = this.SkipEvent();
                                                                                                                                                            }
                                                                                                                                                            else
                                                                                                                                                            {
                                                                                                                                                                flag = (this.eventType == 35);
                                                                                                                                                                if (flag == true)
                                                                                                                                                                {
                                                                                                                                                                    ext = this.SkipEvent();
                                                                                                                                                                }
                                                                                                                                                                else
                                                                                                                                                                {
                                                                                                                                                                    throw new Exception("Unknown event type " + this.eventType);
                                                                                                                                                                }
                                                                                                                                                            }
                                                                                                                                                        }
                                                                                                                                                    }
                                                                                                                                                }
                                                                                                                                            }
                                                                                                                                        }
                                                                                                                                    }
                                                                                                                                }
                                                                                                                            }
                                                                                                                        }
                                                                                                                    }
                                                                                                                }
                                                                                                            }
                                                                                                        }
                                                                                                    }
                                                                                                }
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }                        
                        // LogPosition is the header's third 32-bit field, and Timestamp is its
                        // first.
                        ext.LogPosition = this.nextPosition;
                        ext.Timestamp = this.eventTimestamp;
                        // Keeps room ahead of the cursor for the next header before deciding
                        // whether any data remains.
                        this.RefillIfNeeded();
                        // A rotate event (type 4) always ends this reader, as does running out of
                        // buffered data; either way later calls return null via state -1.
                        flag = ((this.eventType == 4) || (this.bufferPosition >= this.bufferLength));
                        if (flag == true)
                        {
                            this.state = -1;
                        }
                        else
                        {
                            this.state = 3;
                        }
                        return ext;
                    }

                // Terminal state: each further call returns null without reading.
                case -1:
                    return null;
            }
            return null;
        }

        /// <summary>
        /// Reads the rotate event body: an 8-byte position for versions above 1, then the next
        /// file's name filling the rest of the event, minus a trailing 4-byte field when checksums
        /// are on.
        /// </summary>
        private BinlogEvent ReadRotateEvent()
        {
            RotateEvent rotate = new RotateEvent();
            bool flag = (this.binlogVersion > 1);
            if (flag == true)
            {
                rotate.Position = this.ReadInt64();
            }
            // The name length is eventSize minus the header (19 bytes, or 16 in version 1) and
            // minus 8 for the position. For example, eventSize 47 at version 4 gives 20 bytes, or
            // 16 with checksums on.
            int num = this.eventSize - ((this.binlogVersion > 1) ? 19 : 16) - ((this.binlogVersion > 1) ? 8 : 0);
            // With checksums on, the last 4 bytes are read into ReservedFlags, so the cursor ends
            // exactly at the event's end.
            flag = (this.checksumEnabled == true);
            if (flag == true)
            {
                num -= 4;
                rotate.NextFileName = this.ReadString(num);
                rotate.ReservedFlags = this.ReadInt32();
            }
            else
            {
                rotate.NextFileName = this.ReadString(num);
            }
            return rotate;
        }

        /// <summary>
        /// Skips an event whose content is not decoded and returns a bare event carrying only its
        /// type. It depends on eventEnd, which only headers of version 2 and later provide.
        /// </summary>
        private BinlogEvent SkipEvent()
        {
            // Version 1 headers carry no end offset, so there would be no way of knowing how far
            // to skip.
            bool flag = (this.binlogVersion <= 1);
            if (flag == true)
            {
                throw new Exception("This binlog version does not support skipping event " + this.eventType);
            }
            BinlogEvent extt = new BinlogEvent(this.eventType);
            // Jumps from the current cursor to eventEnd. Because Skip ensures the whole distance,
            // an event longer than the buffer cannot be skipped.
            this.Skip(this.eventEnd - this.filePosition);
            
            return extt;
        }

        /// <summary>
        /// Reads a start event: a 16-bit version, a fixed 50-byte server version string and a
        /// 32-bit creation time.
        /// </summary>
        private BinlogEvent ReadStartEvent()
        {
            StartEvent startEvent = new StartEvent();
            startEvent.BinlogVersion = this.ReadInt16();
            startEvent.ServerVersion = this.ReadString(50);
            startEvent.CreateTimestamp = this.ReadInt32();
            // The version stored in the body replaces the one guessed from the header size, so
            // later header parsing follows it.
            this.binlogVersion = startEvent.BinlogVersion;

            BinlogEvent result = startEvent;
            return result;
        }

        /// <summary>
        /// Reads a format description event and sets the shared flags checksumEnabled,
        /// IsLegacyTimeFormat and HasChecksum from its server version string and trailing bytes.
        /// </summary>
        private BinlogEvent ReadFormatDescriptionEvent()
        {
            FormatDescriptionEvent formatEvent = new FormatDescriptionEvent();
            formatEvent.BinlogVersion = this.ReadInt16();
            formatEvent.ServerVersion = this.ReadString(50);
            // Without a "." in the version string, both flags keep their current values, true by
            // default.
            bool flag = formatEvent.ServerVersion.IndexOf('.') > 0;
            if (flag == true)
            {
                string[] array = formatEvent.ServerVersion.Split(new char[]
                {
                    '.'
                });
                // Each dot-separated piece is compared in turn and the first decisive piece wins.
                // With pieces 5, 6, 4 both flags become true; with 5, 5 both become false; with 5,
                // 6, 2 only IsLegacyTimeFormat becomes false.
                for (int i = 0; i < array.Length; i++)
                {
                    int num = StringUtil2.tk(array[i], 0);
                    flag = (i == 0);
                    if (flag == true)
                    {
                        flag = (num > 5);
                        if (flag == true)
                        {
                            this.IsLegacyTimeFormat = true;
                            this.HasChecksum = true;
                            break;
                        }
                        flag = (num < 5);
                        if (flag == true)
                        {
                            this.IsLegacyTimeFormat = false;
                            this.HasChecksum = false;
                            break;
                        }
                    }
                    else
                    {
                        flag = (i == 1);
                        if (flag == true)
                        {
                            flag = (num > 6);
                            if (flag == true)
                            {
                                this.IsLegacyTimeFormat = true;
                                this.HasChecksum = true;
                                break;
                            }
                            flag = (num < 6);
                            if (flag == true)
                            {
                                this.IsLegacyTimeFormat = false;
                                this.HasChecksum = false;
                                break;
                            }
                        }
                        else
                        {
                            // The third piece is only consulted when the first two are exactly 5
                            // and 6: below 4 the time format becomes false, below 1 checksum is
                            // also off, and otherwise both are true.
                            flag = (i != 2);
                            if (flag == false)
                            {
                                flag = (num < 4);
                                if (flag == true)
                                {
                                    flag = (num < 1);
                                    if (flag == true)
                                    {
                                        this.HasChecksum = false;
                                    }
                                    this.IsLegacyTimeFormat = false;
                                    break;
                                }
                                this.HasChecksum = true;
                                this.IsLegacyTimeFormat = true;
                            }
                        }
                    }
                }
            }
            // Creation time and the common header length follow the 50-byte version string.
            formatEvent.CreateTimestamp = this.ReadInt32();
            formatEvent.HeaderLength = this.ReadByte();
            // HasChecksum decides whether the event ends with a 1-byte checksum algorithm id and a
            // 4-byte checksum after the post-header length table.
            flag = (this.HasChecksum == true);
            BinlogEvent result = null;
            if (flag == true)
            {
                // The table size is whatever is left once the header, version (2), server string
                // (50), timestamp (4), header-length byte (1), algorithm byte (1) and checksum (4)
                // are taken out. For example, eventSize 119 with header 19 leaves 38 bytes.
                formatEvent.PostHeaderLengths = this.ReadBytes(this.eventSize - formatEvent.HeaderLength - 2 - 50 - 4 - 1 - 1 - 4);
                byte b = (byte)this.ReadByte();
                // Only the two algorithm ids FormatDescriptionEvent defines are accepted; each
                // later event's last 4 bytes are then treated as checksum or not.
                flag = (b == FormatDescriptionEvent.ChecksumNone);
                if (flag == true)
                {
                    this.checksumEnabled = false;
                }
                else
                {
                    flag = (b == FormatDescriptionEvent.ChecksumCrc32);
                    if (flag == true)
                    {
                        this.checksumEnabled = true;
                    }
                    else
                    {
                        throw new Exception("Unknown binlog checksum " + (int)b);
                    }
                }
                // The event's own trailing 4 bytes are consumed so the cursor ends at the event
                // boundary; their value is not checked.
                int num2 = this.ReadInt32();
            }
            else
            {
                this.checksumEnabled = false;
                // Without checksum bytes, only the algorithm byte and checksum are left out of the
                // size computation.
                formatEvent.PostHeaderLengths = this.ReadBytes(this.eventSize - formatEvent.HeaderLength - 2 - 50 - 4 - 1);
            }
            result = formatEvent;
            return result;
        }

        /// <summary>
        /// Reads a query event: thread id, execution time, schema length, error code, a status
        /// block for version 4 and later (skipped), the schema, one separator byte, then the SQL
        /// text up to the checksum.
        /// </summary>
        private BinlogEvent ReadQueryEvent()
        {
            QueryEvent queryEvent = new QueryEvent();
            queryEvent.ThreadId = this.ReadInt32();
            queryEvent.ExecutionSeconds = this.ReadInt32();
            // The schema length comes before the error code but is used only after the status
            // block has been skipped.
            int num = this.ReadByte();
            queryEvent.ErrorCode = this.ReadInt16();
            int num2 = 0;
            // Older versions have no status block, so num2 stays 0 and the Skip below consumes
            // nothing.
            bool flag = this.binlogVersion >= 4;
            if (flag == true)
            {
                num2 = this.ReadInt16();
            }
            this.Skip(num2);
            queryEvent.Schema = this.ReadString(num);
            // The single byte between the schema and the SQL is consumed and ignored.
            this.SkipByte();
            // The SQL length is whatever remains until eventEnd, less 4 checksum bytes when
            // checksums are on.
            queryEvent.Sql = this.ReadString(this.GetRemaining() - (this.checksumEnabled ? 4 : 0));
            // Realigns the cursor to eventEnd, which also consumes the checksum bytes.
            this.SkipToEventEnd();
            BinlogEvent extw = queryEvent;
            return extw;
        }

        /// <summary>
        /// Reads a table id whose width depends on the post-header length recorded for this event
        /// type: 4 bytes when that length is 6, otherwise 6 bytes.
        /// </summary>
        private long ReadTableId()
        {
            // Without a format description GetPostHeaderLength returns -1, which selects the
            // 6-byte form.
            int num = this.GetPostHeaderLength(this.eventType);
            bool flag = num == 6;
            long result;
            if (flag == true)
            {
                result = this.ReadLittleEndian(4);
            }
            else
            {
                result = this.ReadLittleEndian(6);
            }
            return result;
        }

        /// <summary>
        /// Reads a table map: id, flags, schema and table names, column types, the column metadata
        /// bytes and a null bitmap. It stores the map so that later row events with this id can
        /// decode their columns.
        /// </summary>
        private BinlogEvent ReadTableMapEvent()
        {
            TableMapEvent tableMap = new TableMapEvent();
            // Fields are read in wire order; each of the two SkipByte calls consumes the byte
            // following a name.
            tableMap.TableId = this.ReadTableId();
            tableMap.Flags = this.ReadInt16();
            tableMap.SchemaName = this.ReadShortString();
            this.SkipByte();
            tableMap.TableName = this.ReadShortString();
            this.SkipByte();
            // The column count cannot exceed the bytes left in the event, since each column needs
            // at least one type byte; this also keeps the array allocation bounded.
            long num = this.ReadPackedInteger();
            if (num < 0L || num > (long)this.GetRemaining())
            {
                throw new Exception("Invalid column count " + num);
            }
            // Each entry is one type code; GetMetadataLength then tells ReadRowsBody how many
            // metadata bytes each type owns.
            tableMap.ColumnTypes = new int[num];
            int num2 = 0;
            while (num2 < tableMap.ColumnTypes.Length)
            {
                tableMap.ColumnTypes[num2] = this.ReadByte();
                num2++;
            }
            // ColumnMetadata stores raw bytes, one per int, and ReadColumnValue indexes into it
            // with a running offset.
            long num5 = this.ReadPackedInteger();
            if (num5 < 0L || num5 > (long)this.GetRemaining())
            {
                throw new Exception("Invalid column metadata length " + num5);
            }
            int num3 = (int)num5;
            tableMap.ColumnMetadata = new int[num3];
            num2 = 0;
            while (num2 < num3)
            {
                tableMap.ColumnMetadata[num2] = this.ReadByte();
                num2++;
            }
            // The bitmap length is (columns + 8) / 7, for example 10 columns give 2 bytes.
            int num4 = ((int)num + 8) / 7;
            tableMap.NullBitmap = this.ReadBytes(num4);
            // Anything left before eventEnd, including the checksum, is skipped so the next header
            // starts at the boundary.
            this.SkipToEventEnd();
            // The map is passed with its id to tableMaps.I; ReadRowsBody and GetTableMap look it
            // up by the same id through tableMaps.j.
            this.tableMaps.I(tableMap.TableId, tableMap);
            BinlogEvent extx = tableMap;
            return extx;
        }

        /// <summary>
        /// Starts a rows event with its type and table id. The rows are decoded right away unless
        /// SetSkipEventBody(true) was called, in which case the caller must finish the body itself.
        /// </summary>
        private BinlogEvent ReadRowsEvent()
        {
            this.currentRowsEvent = new RowsEvent(this.eventType);
            this.currentRowsEvent.TableId = this.ReadTableId();
            // currentRowsEvent stays set after this call, which is what lets a deferred
            // ReadRowsBody find the event.
            bool flag = !this.skipEventBody;
            BinlogEvent result;
            if (flag == true)
            {
                this.ReadRowsBody();
            }
            result = this.currentRowsEvent;
            return result;
        }

        /// <summary>
        /// Decodes all rows of currentRowsEvent, which ReadRowsEvent must have set with the cursor
        /// just after the table id. For types 24 and 31 each row is followed by a second image
        /// stored in ChangedRows.
        /// </summary>
        public void ReadRowsBody()
        {
            RowsEvent rowsEvent = this.currentRowsEvent;
            rowsEvent.Rows = new RecordList2<object[]>();
            rowsEvent.ChangedRows = new RecordList2<object[]>();
            rowsEvent.Flags = this.ReadInt16();
            // Types 30 to 32 carry an extra block whose 2-byte length includes the length field
            // itself, hence num - 2 bytes.
            bool flag = this.eventType == 31 || this.eventType == 30 || this.eventType == 32;
            if (flag == true)
            {
                int num = this.ReadInt16();
                rowsEvent.NullBitmap = this.ReadBytes(num - 2);
            }
            // num2 is the column count for this event; each column bitmap takes (num2 + 7) / 8
            // bytes, for example 10 columns need 2 bytes.
            long num2 = this.ReadPackedInteger();
            // The first column-presence bitmap is consumed but not consulted; every column up to
            // num2 is decoded.
            byte[] array = this.ReadBytes(((int)num2 + 7) / 8);
            byte[] array2 = null;
            // Types 24 and 31 have a second presence bitmap for the after image.
            flag = (this.eventType == 24 || this.eventType == 31);
            if (flag == true)
            {
                array2 = this.ReadBytes(((int)num2 + 7) / 8);
            }
            // Row bytes cannot be interpreted without a type and metadata for each column, so a
            // missing or incomplete map is fatal.
            TableMapEvent tableMap = this.tableMaps.j(rowsEvent.TableId);
            if (tableMap == null || tableMap.ColumnTypes == null || tableMap.ColumnMetadata == null)
            {
                throw new Exception("No table map for table id " + rowsEvent.TableId);
            }
            // A column count above the map's column count would index past ColumnTypes, so it is
            // rejected.
            if (num2 < 0L || num2 > (long)tableMap.ColumnTypes.Length)
            {
                throw new Exception("Invalid column count " + num2 + " for table id " + rowsEvent.TableId);
            }
            // At least one row is always decoded; the loop then repeats while more than the
            // checksum's 4 bytes (or 0 bytes) remain before eventEnd.
            do
            {
                // Per-row null bitmap: bit i set means column i is NULL and its array slot stays
                // null.
                byte[] array3 = this.ReadBytes(((int)num2 + 7) / 8);
                object[] array4 = new object[(int)num2];
                int num3 = 0;
                int num4 = 0;
                while (num4 < (int)num2)
                {
                    // The metadata offset must advance even for NULL columns, otherwise every
                    // later column would read the wrong metadata bytes.
                    int num5 = this.GetMetadataLength(tableMap.ColumnTypes[num4]);
                    // IsBitSet takes bits least significant first within each byte, so column 10
                    // is bit 2 of byte 1.
                    flag = BinlogReader.IsBitSet(array3, num4);
                    if (flag == true)
                    {
                        num3 += num5;
                    }
                    else
                    {
                        array4[num4] = this.ReadColumnValue(tableMap.ColumnTypes[num4], tableMap.ColumnMetadata, num3);
                        num3 += num5;
                    }
                    num4++;
                }
                // The row array is added even when every column was NULL.
                rowsEvent.Rows.Add(array4);
                // The after image repeats the same layout of bitmap, then values, with the
                // metadata offset restarting at 0.
                flag = (this.eventType == 24 || this.eventType == 31);
                if (flag == true)
                {
                    byte[] array5 = this.ReadBytes(((int)num2 + 7) / 8);
                    object[] array6 = new object[(int)num2];
                    num3 = 0;
                    num4 = 0;
                    while (num4 < (int)num2)
                    {
                        int num6 = this.GetMetadataLength(tableMap.ColumnTypes[num4]);
                        flag = BinlogReader.IsBitSet(array5, num4);
                        if (flag == true)
                        {
                            num3 += num6;
                        }
                        else
                        {
                            array6[num4] = this.ReadColumnValue(tableMap.ColumnTypes[num4], tableMap.ColumnMetadata, num3);
                            num3 += num6;
                        }
                        num4++;
                    }
                    rowsEvent.ChangedRows.Add(array6);
                }
            }
            while (this.GetRemaining() > (this.checksumEnabled ? 4 : 0));
            // Moves to eventEnd past any trailing checksum so the next header lines up.
            this.SkipToEventEnd();
        }

        /// <summary>
        /// For callers that deferred a rows event body and now want to drop it; the next ReadEvent
        /// then reads the following header.
        /// </summary>
        public void SkipEventTail()
        {
            this.SkipToEventEnd();
        }

        /// <summary>
        /// Decodes an 8-byte floating-point column value through ByteReader.q.
        /// </summary>
        private double ReadDouble()
        {
            this.EnsureAvailable(8);

            double result;
            try
            {
                result = ByteReader.q(this.buffer, this.bufferPosition);
            }
            finally
            {
                // Skip re-runs EnsureAvailable, which is already satisfied, and then advances both
                // cursors by 8 even when decoding threw.
                this.Skip(8);
            }
            return result;
        }

        /// <summary>
        /// Decodes a 4-byte floating-point column value through ByteReader.A and advances by 4 in
        /// the same guarded way as ReadDouble.
        /// </summary>
        private float ReadFloat()
        {
            this.EnsureAvailable(4);

            float result;

            try
            {
                result = ByteReader.A(this.buffer, this.bufferPosition);
            }
            finally
            {
                this.Skip(4);
            }
            return result;
        }

        /// <summary>
        /// Returns how many table-map metadata bytes a column type owns: 2, 1 or 0. ReadRowsBody
        /// adds this to the running offset so each column's metadata is found.
        /// </summary>
        private int GetMetadataLength(int type)
        {
            int result;
            switch (type)
            {
                case 0:
                case 15:
                case 16:
                case 246:
                case 247:
                case 248:
                case 253:
                case 254:
                    result = 2;
                    break;
                case 4:
                case 5:
                case 17:
                case 18:
                case 19:
                case 245:
                case 252:
                case 255:
                    result = 1;
                    break;
                default:
                    result = 0;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Decodes one column value at the cursor using its type code and the metadata bytes
        /// starting at offset. Strings, blobs and JSON use a length prefix; fixed-width types read
        /// their fixed size; unknown codes throw.
        /// </summary>
        private object ReadColumnValue(int type, int[] metadata, int offset)
        {
            int num = 0;
            // For type 254 the real type and maximum length may be packed into the two metadata
            // bytes.
            bool flag = type == 254;
            if (flag == true)
            {
                // When bits 0x30 of the first metadata byte are not both set, the real type is
                // that byte with 0x30 added. The complement of those bits supplies two extra high
                // bits of the length.
                flag = ((metadata[offset] & 48) != 48);
                if (flag == true)
                {
                    type = metadata[offset] | 48;
                    // For example, a first byte of 0xCE and a second of 0x2C give type 0xFE and a
                    // length of 0x2C | (0x30 << 4) = 812. Since 812 is not below 256, the length
                    // prefix below is 2 bytes.
                    num = (metadata[offset + 1] | (metadata[offset] & 48 ^ 48) << 4);
                }
            }
            switch (type)
            {
                case 253:
                case 254:
                    {
                        long num2;
                        // If the first metadata byte is 247 or 248, the value is read as an
                        // unsigned integer whose width in bytes is the second metadata byte.
                        flag = (metadata[offset] == 247 || metadata[offset] == 248);
                        if (flag == true)
                        {
                            return this.ReadLittleEndian(metadata[offset + 1]);
                        }
                        // The length prefix is 1 byte for a maximum length below 256 and 2 bytes
                        // otherwise; for type 253, num stays 0, so the prefix is always 1 byte.
                        flag = (num < 256);
                        if (flag == true)
                        {
                            num2 = (long)this.ReadByte();
                        }
                        else
                        {
                            num2 = (long)this.ReadInt16();
                        }
                        return this.ReadString((int)num2);
                    }
                // The first metadata byte gives the width of the length prefix, and that many
                // bytes of UTF-8 text follow.
                case 255:
                    {
                        long num2 = this.ReadLittleEndian(metadata[offset]);
                        return this.ReadString((int)num2);
                    }
                case 247:
                case 248:
                    // The second metadata byte is the width of the stored integer; as with types
                    // 253 and 254 above, an integer is returned, not a string.
                    return this.ReadLittleEndian(metadata[offset + 1]);
                // The two metadata bytes are combined through ByteReader.x into the declared
                // maximum, which decides whether the prefix is 1 or 2 bytes.
                case 15:
                    {
                        long num2 = (long)ByteReader.x(new byte[]
                        {
                            (byte)metadata[offset],
                            (byte)metadata[offset + 1]
                        }, 0);
                        int i2 = 0;
                        flag = (num2 < 256L);
                        if (flag == true)
                        {
                            i2 = this.ReadByte();
                        }
                        else
                        {
                            i2 = this.ReadInt16();
                        }
                        return this.ReadString(i2);
                    }
                // Like type 255, but the content is returned as raw bytes, not decoded as text.
                case 252:
                    {
                        long num2 = this.ReadLittleEndian(metadata[offset]);
                        return this.ReadBytes((int)num2);
                    }
                // The document's size is read with the width from metadata. EnsureAvailable makes
                // the whole document contiguous in the buffer before JsonbDecoder reads it in
                // place, so documents larger than the buffer fail.
                case 245:
                    {
                        int i2 = (int)this.ReadLittleEndian(metadata[offset]);
                        this.EnsureAvailable(i2);
                        string result = JsonbDecoder.DecodeToJson(this.buffer, this.bufferPosition, i2, "utf-8");
                        this.Advance(i2, true);
                        return result;
                    }
                // Byte count is the second metadata byte, plus one more byte when the first
                // metadata byte is nonzero.
                case 16:
                    {
                        int i2 = ((metadata[offset] > 0) ? 1 : 0) + metadata[offset + 1];
                        return this.ReadBytes(i2);
                    }
                // Metadata supplies precision and scale, in that order, for ReadDecimal.
                case 0:
                case 246:
                    return this.ReadDecimal(metadata[offset], metadata[offset + 1]);
                case 1:
                    return this.ReadByte();
                case 2:
                    return this.ReadInt16();
                case 9:
                    return this.ReadInt24();
                case 3:
                    return this.ReadInt32();
                case 8:
                    return this.ReadInt64();
                case 5:
                    return this.ReadDouble();
                case 4:
                    return this.ReadFloat();
                // One byte counted from 1900, so 124 becomes 2024.
                case 13:
                    return (int)this.ReadByte() + 1900;
                // A 3-byte packed date: low 5 bits day, next 4 bits month, remaining 15 bits year.
                // Time fields are zero.
                case 10:
                    {
                        byte[] array = this.ReadBytes(3);
                        // For example, bytes 111, 208, 15 give year 15 * 128 + 104 = 2024, month 3
                        // and day 15.
                        int year = ((array[2] & 255) << 7) + ((array[1] & 254) >> 1);
                        int month = ((int)(array[1] & 1) << 3) + ((array[0] & 224) >> 5);
                        int day = (int)(array[0] & 31);
                        return new DateTimeValue(year, month, day, 0, 0, 0, 0);
                    }
                case 7:
                case 12:
                    {
                        int year = 0;
                        int month = 0;
                        int day = 0;
                        int hour = 0;
                        int minute = 0;
                        int second = 0;
                        int microsecond = 0;
                        // Type 7 is a 32-bit count handed to TimeStampValue without fractional
                        // seconds.
                        flag = (type == 7);
                        if (flag == true)
                        {
                            return new TimeStampValue(this.ReadInt32(), 0);
                        }
                        // Type 12 stores the date and time as decimal digits YYYYMMDDhhmmss in one
                        // 64-bit integer; 0 maps to DateTimeValue.Zero.
                        long packedValue = this.ReadInt64();
                        flag = (packedValue == 0);
                        if (flag == true)
                        {
                            return DateTimeValue.Zero;
                        }
                        // For example, 20240315123045 splits into 20240315 and 123045, giving
                        // 2024-03-15 12:30:45; microseconds are always 0 here.
                        long datePart = packedValue / 1000000;
                        long timePart = packedValue % 1000000;
                        year = (int)(datePart / 10000);
                        month = (int)((datePart % 10000) / 100);
                        day = (int)(datePart % 100);
                        hour = (int)(timePart / 10000);
                        minute = (int)((timePart % 10000) / 100);
                        second = (int)(timePart % 100);
                        return new DateTimeValue(year, month, day, hour, minute, second, microsecond);
                    }
                // Decoding depends on IsLegacyTimeFormat, which ReadFormatDescriptionEvent set
                // from the server version.
                case 18:
                    {
                        flag = this.IsLegacyTimeFormat;
                        if (flag == true)
                        {
                            byte[] array = this.ReadBytes(5);
                            // With the flag set, 5 bytes are read; num3 packs year * 13 + month,
                            // so 26315 gives year 2024 and month 3. Day, hour, minute and second
                            // come from the following bit fields, and fractional seconds follow
                            // with metadata as precision.
                            int num3 = ((array[0] & 127) << 10) + ((int)array[1] << 2) + ((array[2] & 192) >> 6);
                            int year = num3 / 13;
                            int month = num3 % 13;
                            int day = (int)((array[2] & 62) >> 1);
                            int hour = ((int)(array[2] & 1) << 4) + ((array[3] & 240) >> 4);
                            int minute = ((int)(array[3] & 15) << 2) + ((array[4] & 192) >> 6);
                            int second = (int)(array[4] & 63);
                            int microsecond = this.ReadFractionalSeconds((int)metadata[offset]);
                            return new DateTimeValue(year, month, day, hour, minute, second, microsecond);
                        }
                        else
                        {
                            // Without the flag, two 4-byte little-endian integers hold YYYYMMDD
                            // and hhmmss as decimal digits, for example 20240315 and 123045.
                            int num4 = (int)this.ReadByte() + ((int)this.ReadByte() << 8) + ((int)this.ReadByte() << 16) + ((int)this.ReadByte() << 24);
                            int day = num4 % 100;
                            int month = num4 % 10000 / 100;
                            int year = num4 / 10000;
                            int num5 = (int)this.ReadByte() + ((int)this.ReadByte() << 8) + ((int)this.ReadByte() << 16) + ((int)this.ReadByte() << 24);
                            int second = num5 % 100;
                            int minute = num5 % 10000 / 100;
                            int hour = num5 / 10000;
                            return new DateTimeValue(year, month, day, hour, minute, second, 0);
                        }
                    }
                // A 4-byte seconds count plus optional fractional seconds. Byte order depends on
                // IsLegacyTimeFormat.
                case 17:
                    {
                        byte[] array2 = this.ReadBytes(4);
                        // Without the flag the four bytes are reversed first, so the big-endian
                        // assembly below effectively reads them little-endian.
                        flag = !this.IsLegacyTimeFormat;
                        if (flag == true)
                        {
                            byte b = array2[0];
                            array2[0] = array2[3];
                            array2[3] = b;
                            b = array2[1];
                            array2[1] = array2[2];
                            array2[2] = b;
                        }
                        // The bytes combine most significant first, for example 00 00 01 00 gives
                        // 256.
                        int num6 = ((int)array2[0] & 255) << 24;
                        num6 += ((int)array2[1] & 255) << 16;
                        num6 += ((int)array2[2] & 255) << 8;
                        num6 += ((int)array2[3] & 255);
                        // The metadata byte is the fractional precision, which decides whether 0
                        // to 3 more bytes are read.
                        int microsecond = this.ReadFractionalSeconds((int)metadata[offset]);
                        return new TimeStampValue(num6, microsecond);
                    }
                // A length byte of 0 yields TimeValue.Zero; lengths 8 and 12 are accepted and
                // anything else throws.
                case 11:
                    {
                        int hour = 0;
                        bool positive = true;
                        int day = 0;
                        int minute = 0;
                        int second = 0;
                        int microsecond = 0;
                        // With length 8: a 4-byte field, a sign byte (0 means positive) and four
                        // single bytes. Length 12 appends a 4-byte microsecond field.
                        int num7 = this.ReadByte();
                        flag = (num7 == 0);
                        if (flag == true)
                        {
                            return TimeValue.Zero;
                        }
                        flag = (num7 == 8 || num7 == 12);
                        if (flag == false)
                        {
                            throw new Exception("Invalid binary length for type " + type);
                        }
                        hour = this.ReadInt32();
                        positive = ((int)this.ReadByte() == 0);
                        day = (int)this.ReadByte();
                        minute = (int)this.ReadByte();
                        second = (int)this.ReadByte();
                        flag = (num7 == 12);
                        if (flag == true)
                        {
                            microsecond = (int)this.ReadInt32();
                        }
                        return new TimeValue(hour, positive, day, minute, second, microsecond);
                    }
                // As with types 17 and 18, the layout depends on IsLegacyTimeFormat.
                case 19:
                    {
                        flag = this.IsLegacyTimeFormat;
                        if (flag == true)
                        {
                            byte[] array = this.ReadBytes(3);
                            // With the flag set, 3 packed bytes hold a sign bit at 0x80 of the
                            // first byte followed by bit fields, assigned to locals named as
                            // shown, and fractional seconds follow.
                            bool positive = ((array[0] & 128) >> 7 != 0);
                            int day = ((array[0] & 63) << 4) + ((array[1] & 240) >> 4);
                            int hour = ((array[1] & 15) << 2) + ((array[2] & 192) >> 6);
                            int minute = (int)(array[2] & 63);
                            int microsecond = this.ReadFractionalSeconds((int)metadata[offset]);
                            return new TimeValue(0, positive, day, hour, minute, microsecond);
                        }
                        else
                        {
                            // Without the flag, a 3-byte little-endian count is split by 60, 3600
                            // and 86400. For example, 90061 gives 1, 1, 1 and 1 for the locals
                            // named minute, hour, day and year.
                            int num6 = (int)this.ReadByte() + ((int)this.ReadByte() << 8) + ((int)this.ReadByte() << 16);
                            int minute = num6 % 60;
                            int hour = num6 % 3600 / 60;
                            int day = num6 % 86400 / 3600;
                            int year = num6 / 86400;
                            return new TimeValue(year, false, day, hour, minute, 0);
                        }
                    }
                // Any type code not listed, including codes GetMetadataLength knows, stops
                // decoding of the whole event.
                default:
                    throw new Exception("Unknown MySQL data type " + type);
            }
        }

        /// <summary>
        /// Reads the fractional-second bytes whose count depends on precision: 1-2 give 1 byte, 3-4
        /// give 2, 5-6 give 3, and anything else gives none. The bytes are assembled most
        /// significant first.
        /// </summary>
        private int ReadFractionalSeconds(int precision)
        {
            int num = 0;
            // Precision 0 or any out-of-range value leaves num at 0, so no bytes are read and the
            // result is 0.
            bool flag = precision == 1 || precision == 2;
            if (flag == true)
            {
                num = 1;
            }
            else
            {
                flag = (precision == 3 || precision == 4);
                if (flag == true)
                {
                    num = 2;
                }
                else
                {
                    flag = (precision == 5 || precision == 6);
                    if (flag == true)
                    {
                        num = 3;
                    }
                }
            }
            // ReadBytes(0) returns an empty array without touching the buffer, so the loop below
            // does not run.
            byte[] array = this.ReadBytes(num);
            int num2 = 0;
            int j = 0;
            while (j < array.Length)
            {
                byte b = array[j];
                // Each byte is shifted into place from the front, so 0x04 0xD2 gives 1234.
                num2 += ((int)b & 255) << (array.Length - 1 - j) * 8;
                j++;
            }
            // Odd precisions store one extra digit, which is dropped by dividing by 10, so 1234 at
            // precision 3 becomes 123.
            flag = (precision % 2 == 1);
            if (flag == true)
            {
                num2 /= 10;
            }
            return num2;
        }

        /// <summary>
        /// Tests bit index in a bitmap where bit 0 is the lowest bit of byte 0. For example, index
        /// 10 reads byte 1 with mask 4; the caller must pass an index inside the array.
        /// </summary>
        private static bool IsBitSet(byte[] bitmap, int index)
        {
            int num = 1 << index % 8;
            bool result = ((int)bitmap[index / 8] & 255 & num) != 0;
            return result;
        }

        /// <summary>
        /// Consumes the rest of the current event, including a checksum, by skipping eventEnd -
        /// filePosition bytes. It relies on both being file offsets.
        /// </summary>
        private void SkipToEventEnd()
        {
            int num = this.eventEnd - this.filePosition;
            this.Skip(num);
        }

        /// <summary>
        /// Bytes left before eventEnd; callers subtract the 4 checksum bytes themselves when
        /// checksumEnabled is set.
        /// </summary>
        private int GetRemaining()
        {
            int result = this.eventEnd - this.filePosition;
            return result;
        }

        /// <summary>
        /// Returns the byte stored for this type in the format description's post-header length
        /// table, or -1 before any format description has been read.
        /// </summary>
        private int GetPostHeaderLength(int type)
        {
            int result;
            bool flag = this.formatDescription != null;
            if (flag == true)
            {
                // The table is indexed directly by the type code, and a code past its end throws.
                result = (int)this.formatDescription.PostHeaderLengths[type];
            }
            else
            {
                result = -1;
            }
            return result;
        }

        /// <summary>
        /// Absolute file offset of the cursor, advanced together with bufferPosition. eventEnd and
        /// startPosition are compared against it.
        /// </summary>
        private int filePosition;

        /// <summary>
        /// Target offset from Open; after the format description event, reading jumps here when it
        /// is greater than 4.
        /// </summary>
        private int startPosition;

        /// <summary>
        /// First field of the current header, copied onto each event as Timestamp.
        /// </summary>
        private int eventTimestamp;

        /// <summary>
        /// Type code of the current event; it selects both the body reader and row-format details
        /// such as extra blocks and after images.
        /// </summary>
        private int eventType;

        /// <summary>
        /// Third header field of the current event, copied onto each event as LogPosition.
        /// </summary>
        private int nextPosition;

        /// <summary>
        /// Total size of the current event; rotate and format description bodies derive their
        /// lengths from it.
        /// </summary>
        private int eventSize;

        /// <summary>
        /// File offset just past the current event, which GetRemaining, SkipEvent and
        /// SkipToEventEnd measure against.
        /// </summary>
        private int eventEnd;

        /// <summary>
        /// Flags from the current header, stored only for versions above 1.
        /// </summary>
        private int eventFlags;

        /// <summary>
        /// Table maps by table id, filled by ReadTableMapEvent and required by ReadRowsBody.
        /// </summary>
        private KeyValueMap<long, TableMapEvent> tableMaps = new KeyValueMap<long, TableMapEvent>();

        /// <summary>
        /// Source of file data, created in Open and released in Close.
        /// </summary>
        private FileStreamReader reader = null;

        /// <summary>
        /// Set once a read returns fewer bytes than requested; after that FillBuffer throws instead
        /// of reading.
        /// </summary>
        private bool endOfFile = false;

        /// <summary>
        /// 8 MiB working buffer; no single value, skip step or JSON document can exceed this size.
        /// </summary>
        private byte[] buffer = new byte[8388608];

        /// <summary>
        /// Number of valid bytes in the buffer; bytes from bufferPosition up to bufferLength are
        /// unread.
        /// </summary>
        private int bufferLength = 0;

        /// <summary>
        /// Next unread byte in the buffer, reset to 0 whenever FillBuffer shifts the tail to the
        /// front.
        /// </summary>
        private int bufferPosition = 0;

        /// <summary>
        /// ReadEvent state: 0 start, 1 magic check, 2 first header, 3 later header, 4 body, -1
        /// done.
        /// </summary>
        private int state = 0;

        /// <summary>
        /// Format version taken from the first header and updated by a start event. It controls
        /// header length and whether end offsets exist.
        /// </summary>
        private int binlogVersion = 1;

        /// <summary>
        /// Set when a type-15 event is read, and consulted for table id widths.
        /// </summary>
        private FormatDescriptionEvent formatDescription = null;

        /// <summary>
        /// Rows event being built; ReadRowsBody works on it, so it must be set before a deferred
        /// ReadRowsBody call.
        /// </summary>
        private RowsEvent currentRowsEvent = null;

        /// <summary>
        /// When true, ReadRowsEvent stops after the table id; set through SetSkipEventBody.
        /// </summary>
        private bool skipEventBody = false;

        /// <summary>
        /// True when events end with 4 checksum bytes; ReadFormatDescriptionEvent replaces the
        /// default with what the file declares.
        /// </summary>
        private bool checksumEnabled = true;

        /// <summary>
        /// Chooses between the two layouts for types 17, 18 and 19; ReadFormatDescriptionEvent sets
        /// it from the server version.
        /// </summary>
        internal bool IsLegacyTimeFormat = true;

        /// <summary>
        /// Tells ReadFormatDescriptionEvent whether a checksum algorithm byte and checksum follow
        /// the post-header length table.
        /// </summary>
        internal bool HasChecksum = true;

        /// <summary>
        /// Expected first four bytes of every file, compared byte by byte in ReadEvent's state 1.
        /// </summary>
        private static byte[] BinlogMagic = new byte[]
       {
            254,
            98,
            105,
            110
       };

        private static object[] ColumnTypeInfo = new object[]
        {
            0,
            2,
            "DECIMAL",
            1,
            0,
            "TINY",
            2,
            0,
            "SHORT",
            3,
            0,
            "LONG",
            4,
            1,
            "FLOAT",
            5,
            1,
            "DOUBLE",
            6,
            0,
            "NULL",
            7,
            0,
            "TIMESTAMP",
            8,
            0,
            "LONGLONG",
            9,
            0,
            "INT24",
            10,
            0,
            "DATE",
            11,
            0,
            "TIME",
            12,
            0,
            "DATETIME",
            13,
            0,
            "YEAR",
            14,
            0,
            "NEWDATE",
            15,
            2,
            "VARCHAR",
            16,
            0,
            "BIT",
            17,
            0,
            "TIMESTAMP2",
            18,
            0,
            "DATETIME2",
            19,
            0,
            "TIME2",
            245,
            1,
            "JSON",
            246,
            2,
            "NEWDECIMAL",
            247,
            2,
            "ENUM",
            248,
            2,
            "SET",
            249,
            0,
            "TINY_BLOB",
            250,
            0,
            "MEDIUM_BLOB",
            251,
            0,
            "LONG_BLOB",
            252,
            1,
            "BLOB",
            253,
            2,
            "VAR_STRING",
            254,
            2,
            "STRING",
            255,
            0,
            "GEOMETRY"
        };
    }
}
