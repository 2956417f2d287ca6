/*
 * Reads a MySQL binary log file one event at a time through an 8 MiB sliding buffer, and turns
 * each event's bytes into typed event objects, with rows events also decoded into arrays of column
 * values. NextEvent runs a small state machine: it checks the file's leading bytes, reads the
 * first header to settle the binlog version, and then alternates between reading a header and
 * decoding a body chosen by event type. Every primitive read moves bufferOffset (the place in the
 * buffer) and position (the offset in the file) together. Event bodies find their end by comparing
 * position with eventEndPosition. Table map events are kept by table id so that later rows events
 * can look up column types and metadata, and Open must run before NextEvent.
 */
using System;
using System.Globalization;
using System.IO;

namespace Compression {
    /// <summary>
    /// All decoding state lives in instance fields, so an instance follows one file from front to
    /// back through repeated NextEvent calls.
    /// </summary>
    internal class BinlogReader {
        /// <summary>
        /// Compared byte by byte with the first four bytes of the file before any event is read; a
        /// mismatch throws.
        /// </summary>
        private static byte[] BinlogMagic = new byte[] { 254, 98, 105, 110 };

        private static object[] ColumnTypes = new object[] {
            0, 2, "DECIMAL",
            1, 0, "TINY",
            2, 0, "SHORT",
            3, 0, "LONG",
            4, 1, "FLOAT",
            5, 1, "DOUBLE",
            6, 0, "NULL",
            7, 0, "TIMESTAMP",
            8, 0, "LONGLONG",
            9, 0, "INT24",
            10, 0, "DATE",
            11, 0, "TIME",
            12, 0, "DATETIME",
            13, 0, "YEAR",
            14, 0, "NEWDATE",
            15, 2, "VARCHAR",
            16, 0, "BIT",
            17, 0, "TIMESTAMP2",
            18, 0, "DATETIME2",
            19, 0, "TIME2",
            245, 1, "JSON",
            246, 2, "NEWDECIMAL",
            247, 2, "ENUM",
            248, 2, "SET",
            249, 0, "TINY_BLOB",
            250, 0, "MEDIUM_BLOB",
            251, 0, "LONG_BLOB",
            252, 1, "BLOB",
            253, 2, "VAR_STRING",
            254, 2, "STRING",
            255, 0, "GEOMETRY"
        };

        /// <summary>
        /// File offset of the next unread byte. It starts at 0 in Open and moves with bufferOffset
        /// on every read or skip, so it can be compared with eventEndPosition.
        /// </summary>
        private int position;
        /// <summary>
        /// File offset to jump to once the format description event has been read; a value of 4 or
        /// less means no jump.
        /// </summary>
        private int startPosition;
        private int timestamp;
        private int eventType;
        private int serverId;
        private int eventSize;
        /// <summary>
        /// File offset where the current event ends. For the first header it comes from the header
        /// itself; for later headers it is the header's start plus eventSize.
        /// </summary>
        private int eventEndPosition;
        private int eventFlags;
        /// <summary>
        /// Table map events keyed by table id, filled by ReadTableMapEvent and read by rows events
        /// and GetTableMap.
        /// </summary>
        private LookupTable<long, TableMapEvent> tableMaps = new LookupTable<long, TableMapEvent>();
        private StreamReader2 reader = null;
        private bool endOfFile = false;
        /// <summary>
        /// Working buffer of 8388608 bytes; any single read larger than this throws in
        /// EnsureAvailable.
        /// </summary>
        private byte[] buffer = new byte[8388608];
        /// <summary>
        /// Number of valid bytes in buffer, counted from index 0.
        /// </summary>
        private int bufferLength = 0;
        /// <summary>
        /// Index in buffer of the next unread byte; bytes before it are dropped when FillBuffer
        /// compacts.
        /// </summary>
        private int bufferOffset = 0;
        /// <summary>
        /// NextEvent step: 0 start, 1 check leading bytes, 2 first header, 3 later headers, 4 event
        /// body; any other value (set to -1) means finished.
        /// </summary>
        private int state = 0;
        /// <summary>
        /// Set by the first header (to 1, 3 or 4) and by a start event; versions above 1 carry an
        /// end position and flags in each header.
        /// </summary>
        private int binlogVersion = 1;
        private FormatDescriptionEvent formatDescription = null;
        /// <summary>
        /// Rows event most recently begun by ReadRowsEvent; ReadRowsData fills this object.
        /// </summary>
        private RowsEvent rowsEvent = null;
        /// <summary>
        /// When true, ReadRowsEvent returns after the table id and leaves the row bytes unread.
        /// </summary>
        private bool skipRowData = false;
        /// <summary>
        /// Whether each event ends in a 4-byte checksum; set by ReadFormatDescriptionEvent and
        /// subtracted from lengths that run to the event end.
        /// </summary>
        private bool hasChecksum = true;
        /// <summary>
        /// Chooses the packed layouts for column types 17, 18 and 19 over the older ones; set from
        /// the server version string.
        /// </summary>
        internal bool isNewTimeFormat = true;
        /// <summary>
        /// Whether the format description event carries a checksum-type byte and 4 trailing bytes;
        /// set from the server version string.
        /// </summary>
        internal bool supportsChecksum = true;

        /// <summary>
        /// Opens the file and loads the first chunk, up to the whole buffer. It throws unless both
        /// checks on the file pass, and also throws if nothing could be read. startPosition is only
        /// acted on later, after the format description event.
        /// </summary>
        public void Open(string path, int startPosition) {
            FileSource file = new FileSource(path);
            if (!(file.Q() && file.LC())) {
                throw new Exception("File not found, path: " + path);
            }
            reader = new StreamReader2(file);
            int read = reader.P(buffer, 0, buffer.Length);
            // A short first read means the whole file is already buffered, so FillBuffer must not
            // read again.
            if (read < buffer.Length) {
                endOfFile = true;
            }
            if (read <= 0) {
                throw new Exception("This file is empty, path: " + path);
            }
            bufferLength = read;
            position = 0;
            this.startPosition = startPosition;
        }

        /// <summary>
        /// Tops up the buffer before the next event when fewer than 8192 bytes of buffer space lie
        /// beyond bufferOffset and the file still has data.
        /// </summary>
        private void RefillIfNeeded() {
            if (!endOfFile && buffer.Length - bufferOffset < 8192) {
                FillBuffer();
            }
        }

        /// <summary>
        /// Moves the unread tail to the start of the buffer, then reads into the free space after
        /// it. Example: with bufferLength 100 and bufferOffset 90, 10 bytes move to index 0 and up
        /// to 8388598 new bytes are read. A read shorter than the free space sets endOfFile, and
        /// calling again after that throws.
        /// </summary>
        private void FillBuffer() {
            if (endOfFile) {
                throw new IOException("Unexpected EOF while parsing");
            }
            int remaining = bufferLength - bufferOffset;
            ArrayCopier2.P(buffer, bufferOffset, buffer, 0, remaining);
            bufferLength = remaining;
            bufferOffset = 0;
            int free = buffer.Length - remaining;
            int read = reader.P(buffer, remaining, free);
            if (read < free) {
                endOfFile = true;
            }
            if (read > 0) {
                bufferLength += read;
            }
        }

        /// <summary>
        /// Must be set before NextEvent reaches a rows event to take effect for that event.
        /// </summary>
        public void SetSkipRowData(bool skip) {
            skipRowData = skip;
        }

        public int GetEventEndPosition() {
            return eventEndPosition;
        }

        /// <summary>
        /// Returns what the lookup table holds for the id, as stored by ReadTableMapEvent.
        /// </summary>
        public TableMapEvent GetTableMap(long tableId) {
            return tableMaps.X(tableId);
        }

        /// <summary>
        /// Does nothing when Open never created a reader.
        /// </summary>
        public void Close() {
            if (reader != null) {
                reader.MO();
            }
        }

        /// <summary>
        /// Makes sure count unread bytes sit in the buffer, refilling at most once. A count above
        /// the whole buffer size throws at once. If the file ends before enough bytes arrive, it
        /// throws with the available and required sizes.
        /// </summary>
        private void EnsureAvailable(int count) {
            int available = bufferLength - bufferOffset;
            if (available < count) {
                if (buffer.Length < count) {
                    throw new CodedException(null, "Insufficient incoming buffer to read.");
                }
                FillBuffer();
                available = bufferLength - bufferOffset;
                if (available < count) {
                    throw new CodedException(null, "Unread file size is " + available + ", but required size is " + count);
                }
            }
        }

        private void SkipByte() {
            Skip(1);
        }

        /// <summary>
        /// Like the other fixed-width readers, this one advances the offsets in finally, so the
        /// cursor moves past the field even if conversion throws.
        /// </summary>
        private int ReadInt32() {
            EnsureAvailable(4);
            try {
                return ByteConverter.P(buffer, bufferOffset);
            } finally {
                bufferOffset += 4;
                position += 4;
            }
        }

        private int ReadByte() {
            EnsureAvailable(1);
            try {
                return ByteConverter.u(buffer, bufferOffset);
            } finally {
                bufferOffset += 1;
                position += 1;
            }
        }

        private int ReadUInt16() {
            EnsureAvailable(2);
            try {
                return ByteConverter.k(buffer, bufferOffset);
            } finally {
                bufferOffset += 2;
                position += 2;
            }
        }

        /// <summary>
        /// Three bytes, least significant first: bytes 01 02 03 give 0x030201.
        /// </summary>
        private int ReadInt24() {
            EnsureAvailable(3);
            try {
                return buffer[bufferOffset + 2] << 16 | buffer[bufferOffset + 1] << 8 | buffer[bufferOffset];
            } finally {
                bufferOffset += 3;
                position += 3;
            }
        }

        /// <summary>
        /// Builds a value from count bytes, least significant first, through ReadByte, which
        /// advances the offsets itself. Example: count 2 with bytes 0x34 0x12 gives 0x1234.
        /// </summary>
        private long ReadLittleEndian(int count) {
            EnsureAvailable(count);
            long value = 0L;
            for (int i = 0; i < count; i++) {
                value |= (long)ReadByte() << (i << 3);
            }
            return value;
        }

        /// <summary>
        /// Uses Advance without a second check because EnsureAvailable has already run.
        /// </summary>
        private long ReadInt64() {
            EnsureAvailable(8);
            try {
                return ByteConverter.m(buffer, bufferOffset);
            } finally {
                Advance(8, false);
            }
        }

        /// <summary>
        /// Byte count of a packed decimal run: 4 bytes for each full group of 9 digits, plus 1 to 4
        /// bytes for the leftover digits. Example: 12 digits make one group of 4 bytes and 3
        /// leftover digits of 2 bytes, so 6.
        /// </summary>
        private int GetDecimalByteCount(int digits) {
            int fullBytes = digits / 9 * 4;
            int leftoverBytes = 0;
            switch (digits % 9) {
                case 1:
                case 2:
                    leftoverBytes = 1;
                    break;
                case 3:
                case 4:
                    leftoverBytes = 2;
                    break;
                case 5:
                case 6:
                    leftoverBytes = 3;
                    break;
                case 7:
                case 8:
                    leftoverBytes = 4;
                    break;
            }
            return fullBytes + leftoverBytes;
        }

        /// <summary>
        /// Appends the digits of value, left-padded with zeros to width when pad is set. A zero
        /// without padding appends nothing and returns false, which drops leading zero groups of an
        /// integer part.
        /// </summary>
        private bool AppendDigits(DecimalBuilder builder, int width, int value, bool pad) {
            if (value == 0 && !pad) {
                return false;
            }
            string digits = StringUtil.Pk(value);
            if (pad) {
                for (int i = 0; i < width - digits.Length; i++) {
                    builder.dt("0");
                }
            }
            builder.dt(digits);
            return true;
        }

        /// <summary>
        /// Writes one side of a decimal and returns the number of characters it added. The integer
        /// side holds its leftover digits first, unpadded, then the 9-digit groups. The fraction
        /// side holds the groups first, then the leftover digits padded to their width, so 5 in a
        /// 2-digit leftover reads 05. Empty data returns 0 without reading.
        /// </summary>
        private int AppendDecimalPart(DecimalBuilder builder, byte[] data, int digits, bool integerPart) {
            int start = builder.j();
            if (data == null || data.Length == 0) {
                return 0;
            }
            int groups = digits / 9;
            int leftover = digits % 9;
            int leftoverBytes = 0;
            int offset = 0;
            if (!integerPart) {
                for (int i = 0; i < groups; i++) {
                    int group = ByteConverter.w(data, i * 4);
                    AppendDigits(builder, 9, group, true);
                    offset += 4;
                }
            }
            // Leftover widths of 1 to 8 digits take 1 to 4 bytes, the same split
            // GetDecimalByteCount uses to size the field.
            if (leftover > 0) {
                int value = 0;
                switch (leftover) {
                    case 1:
                    case 2:
                        leftoverBytes = 1;
                        value = ByteConverter.u(data, offset);
                        break;
                    case 3:
                    case 4:
                        leftoverBytes = 2;
                        value = ByteConverter.o(data, offset);
                        break;
                    case 5:
                    case 6:
                        leftoverBytes = 3;
                        value = ByteConverter.y(data, offset);
                        break;
                    case 7:
                    case 8:
                        leftoverBytes = 4;
                        value = ByteConverter.w(data, offset);
                        break;
                }
                AppendDigits(builder, leftover, value, !integerPart);
            }
            if (integerPart) {
                // started is true when leftover digits are already present. From that
                // point, later groups pad to 9 digits so that inner zeros are kept.
                bool started = builder.j() > start;
                for (int i = 0; i < groups; i++) {
                    int group = ByteConverter.w(data, leftoverBytes + i * 4);
                    started = AppendDigits(builder, 9, group, started);
                }
            }
            return builder.j() - start;
        }

        /// <summary>
        /// Decodes a packed decimal of precision digits, scale of them after the point, by
        /// rebuilding it as text and parsing that with the invariant culture. Example: precision 5
        /// and scale 2 give 3 integer digits in 2 bytes and 2 fraction digits in 1 byte, so 3 bytes
        /// in all.
        /// </summary>
        private decimal ReadDecimal(int precision, int scale) {
            int intSize = GetDecimalByteCount(precision - scale);
            int fracSize = GetDecimalByteCount(scale);
            EnsureAvailable(intSize + fracSize);
            try {
                bool negative = false;
                byte[] intBytes = new byte[intSize];
                ArrayCopier2.P(buffer, bufferOffset, intBytes, 0, intSize);
                byte[] fracBytes = new byte[fracSize];
                ArrayCopier2.P(buffer, bufferOffset + intSize, fracBytes, 0, fracSize);
                // The sign lives in the top bit of the first byte, which is in the fraction bytes
                // when there is no integer part.
                byte[] signBytes = intSize > 0 ? intBytes : fracBytes;
                // A clear top bit marks a negative value; its bytes are inverted so the digit
                // groups read as magnitudes.
                if ((signBytes[0] & 128) == 0) {
                    negative = true;
                    for (int i = 0; i < intBytes.Length; i++) {
                        intBytes[i] = (byte)~intBytes[i];
                    }
                    for (int i = 0; i < fracBytes.Length; i++) {
                        fracBytes[i] = (byte)~fracBytes[i];
                    }
                }
                // Clears the sign bit in both cases so it does not leak into the first digit
                // group.
                signBytes[0] = (byte)(signBytes[0] & 127);
                DecimalBuilder text = new DecimalBuilder(negative ? "-" : "");
                int intDigits = AppendDecimalPart(text, intBytes, precision - scale, true);
                // Gives values below one a leading 0, as in 0.5.
                if (intDigits == 0) {
                    text.dt("0");
                } else if (intDigits > 28) {
                    bool outOfRange = false;
                    if (intDigits == 29) {
                        string digits = negative ? text.ToString().Substring(1) : text.ToString();
                        if (digits.CompareTo("79228162514264337593543950335") > 0) {
                            outOfRange = true;
                        }
                    } else {
                        outOfRange = true;
                    }
                    if (outOfRange) {
                        throw new Exception("The Decimal value is out of range, value: " + text.ToString());
                    }
                }
                if (scale > 0) {
                    text.dt(".");
                    AppendDecimalPart(text, fracBytes, scale, false);
                }
                return Convert.ToDecimal(text.ToString(), CultureInfo.InvariantCulture);
            } finally {
                Advance(intSize + fracSize, false);
            }
        }

        private string ReadString(int length) {
            EnsureAvailable(length);
            try {
                return StringUtil.l(buffer, bufferOffset, length, "utf-8");
            } finally {
                bufferOffset += length;
                position += length;
            }
        }

        private long ReadPackedLength() {
            return ReadLengthEncoded(false);
        }

        /// <summary>
        /// Length-encoded integer: a first byte below 251 is the value itself. A first byte of 252,
        /// 253 or 254 announces a following 2-, 3- or 8-byte value, and 251 or 255 throws.
        /// </summary>
        private long ReadLengthEncoded(bool unused) {
            int first = ReadByte();
            long value;
            if (first < 251) {
                value = first;
            } else if (first == 252) {
                value = ReadUInt16();
            } else if (first == 253) {
                value = ReadInt24();
            } else if (first == 254) {
                value = ReadInt64();
            } else {
                throw new Exception("Invalid length-encoded integer");
            }
            return value;
        }

        /// <summary>
        /// One length byte followed by that many bytes of text, so at most 255 bytes.
        /// </summary>
        private string ReadShortString() {
            int length = ReadByte();
            return ReadString(length);
        }

        /// <summary>
        /// A zero count returns an empty array without touching the buffer; otherwise the bytes are
        /// copied out and the offsets advance.
        /// </summary>
        private byte[] ReadBytes(int count) {
            if (count == 0) {
                return new byte[0];
            }
            EnsureAvailable(count);
            try {
                byte[] data = new byte[count];
                ArrayCopier2.P(buffer, bufferOffset, data, 0, count);
                return data;
            } finally {
                bufferOffset += count;
                position += count;
            }
        }

        private void Skip(int count) {
            Advance(count, true);
        }

        /// <summary>
        /// Passing false for ensure is for callers that have already checked availability.
        /// </summary>
        private void Advance(int count, bool ensure) {
            if (ensure) {
                EnsureAvailable(count);
            }
            bufferOffset += count;
            position += count;
        }

        /// <summary>
        /// Returns the next event, or null once the reader has finished. States 0 to 3 set the next
        /// state and recurse until state 4 decodes one body, so each call returns at most one
        /// event.
        /// </summary>
        public BinlogEvent NextEvent() {
            BinlogEvent result;
            switch (state) {
                case 0:
                    state = 1;
                    result = NextEvent();
                    break;
                case 1: {
                    byte[] magic = ReadBytes(4);
                    for (int i = 0; i < BinlogMagic.Length; i++) {
                        if (magic[i] != BinlogMagic[i]) {
                            throw new Exception("This is not a Binlog file.");
                        }
                    }
                    state = 2;
                    result = NextEvent();
                    break;
                }
                // First header after the leading bytes. A type 1 event gives version 1 or 3 by its
                // size, 69 or 75; a type 15 event gives version 4; anything else throws.
                case 2:
                    timestamp = ReadInt32();
                    eventType = ReadByte();
                    serverId = ReadInt32();
                    eventSize = ReadInt32();
                    if (eventType == 1) {
                        if (eventSize == 69) {
                            binlogVersion = 1;
                        } else if (eventSize == 75) {
                            binlogVersion = 3;
                        } else {
                            throw new Exception("Invalid event size " + eventSize);
                        }
                    } else if (eventType == 15) {
                        binlogVersion = 4;
                    } else {
                        throw new Exception("Unexpected first event " + eventType);
                    }
                    // Only versions above 1 carry the 4-byte end position and 2-byte flags, so
                    // version 1 leaves eventEndPosition unset.
                    if (binlogVersion > 1) {
                        eventEndPosition = ReadInt32();
                        eventFlags = ReadUInt16();
                    }
                    state = 4;
                    result = NextEvent();
                    break;
                // Later headers: the header's own end-position field is read and dropped, and the
                // end is worked out from where this header began as counted by position.
                case 3: {
                    int eventStart = position;
                    timestamp = ReadInt32();
                    eventType = ReadByte();
                    serverId = ReadInt32();
                    eventSize = ReadInt32();
                    if (binlogVersion > 1) {
                        ReadInt32();
                        eventEndPosition = eventStart + eventSize;
                        eventFlags = ReadUInt16();
                    }
                    state = 4;
                    result = NextEvent();
                    break;
                }
                // Dispatches the body by event type. The listed types without a reader are passed
                // over through SkipEvent, and types not listed throw.
                case 4: {
                    BinlogEvent evt;
                    switch (eventType) {
                        case 1:
                            evt = ReadStartEvent();
                            break;
                        case 2:
                            evt = ReadQueryEvent();
                            break;
                        case 4:
                            evt = ReadRotateEvent();
                            break;
                        case 15:
                            evt = ReadFormatDescriptionEvent();
                            // formatDescription must be set before any table id is read, because
                            // ReadTableId picks 4 or 6 bytes from its post-header lengths.
                            formatDescription = (FormatDescriptionEvent)evt;
                            // After the format description, the reader skips ahead to
                            // startPosition, moving bufferOffset and position together.
                            if (startPosition > 4) {
                                while (position < startPosition) {
                                    Skip(Math.Min(startPosition - position, buffer.Length));
                                }
                            }
                            break;
                        case 19:
                            evt = ReadTableMapEvent();
                            break;
                        case 20:
                        case 21:
                        case 22:
                        case 23:
                        case 24:
                        case 25:
                        case 30:
                        case 31:
                        case 32:
                            evt = ReadRowsEvent();
                            break;
                        case 3:
                        case 5:
                        case 6:
                        case 7:
                        case 8:
                        case 9:
                        case 10:
                        case 11:
                        case 12:
                        case 13:
                        case 14:
                        case 16:
                        case 17:
                        case 18:
                        case 26:
                        case 27:
                        case 28:
                        case 29:
                        case 33:
                        case 34:
                        case 35:
                            evt = SkipEvent();
                            break;
                        default:
                            throw new Exception("Unknown event type " + eventType);
                    }
                    // Copies the header's server id and timestamp onto the event.
                    evt.g = serverId;
                    evt.L = timestamp;
                    // Refills before deciding whether data is left, so a buffer that has only run
                    // dry is not taken as the end of the file.
                    RefillIfNeeded();
                    // Stops after a rotate event (type 4) or when no unread bytes remain; later
                    // calls return null.
                    if (eventType != 4 && bufferOffset < bufferLength) {
                        state = 3;
                    } else {
                        state = -1;
                    }
                    result = evt;
                    break;
                }
                default:
                    result = null;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Rotate body: for versions above 1, an 8-byte value comes first, then a name filling the
        /// rest of the event less the 19-byte header and, with checksums, the 4-byte tail. Example:
        /// eventSize 47 with a checksum leaves 47 - 19 - 8 - 4 = 16 name bytes.
        /// </summary>
        private BinlogEvent ReadRotateEvent() {
            RotateEvent evt = new RotateEvent();
            if (binlogVersion > 1) {
                evt.w = ReadInt64();
            }
            int nameLength = eventSize - (binlogVersion > 1 ? 19 : 16) - (binlogVersion > 1 ? 8 : 0);
            if (hasChecksum) {
                nameLength -= 4;
                evt.a = ReadString(nameLength);
                evt.s = ReadInt32();
            } else {
                evt.a = ReadString(nameLength);
            }
            return evt;
        }

        /// <summary>
        /// Skips the body by jumping to eventEndPosition. Version 1 headers have no end position,
        /// so it throws there.
        /// </summary>
        private BinlogEvent SkipEvent() {
            if (binlogVersion <= 1) {
                throw new Exception("This binlog version does not support skipping event " + eventType);
            }
            BinlogEvent evt = new BinlogEvent(eventType);
            Skip(eventEndPosition - position);
            return evt;
        }

        /// <summary>
        /// Reads a 2-byte version, a 50-byte string and a 4-byte value, and takes the version as
        /// binlogVersion for later headers.
        /// </summary>
        private BinlogEvent ReadStartEvent() {
            StartEvent evt = new StartEvent();
            evt.W = ReadUInt16();
            evt.G = ReadString(50);
            evt.t = ReadInt32();
            binlogVersion = evt.W;
            return evt;
        }

        /// <summary>
        /// Reads the format description and sets isNewTimeFormat, supportsChecksum and hasChecksum
        /// from it. The 50-byte version string is split on dots and checked part by part. A major
        /// above 5, or a minor above 6 with major 5, turns both flags on; lower values turn both
        /// off; with major 5 and minor 6 the third part decides.
        /// </summary>
        private BinlogEvent ReadFormatDescriptionEvent() {
            FormatDescriptionEvent evt = new FormatDescriptionEvent();
            evt.Q = ReadUInt16();
            evt.X = ReadString(50);
            if (evt.X.IndexOf('.') > 0) {
                string[] parts = evt.X.Split('.');
                for (int i = 0; i < parts.Length; i++) {
                    int number = StringUtil.Hi(parts[i], 0);
                    if (i == 0) {
                        if (number > 5) {
                            isNewTimeFormat = true;
                            supportsChecksum = true;
                            break;
                        }
                        if (number < 5) {
                            isNewTimeFormat = false;
                            supportsChecksum = false;
                            break;
                        }
                    } else if (i == 1) {
                        if (number > 6) {
                            isNewTimeFormat = true;
                            supportsChecksum = true;
                            break;
                        }
                        if (number < 6) {
                            isNewTimeFormat = false;
                            supportsChecksum = false;
                            break;
                        }
                    } else if (i == 2) {
                        if (number < 4) {
                            if (number < 1) {
                                supportsChecksum = false;
                            }
                            isNewTimeFormat = false;
                            break;
                        }
                        supportsChecksum = true;
                        isNewTimeFormat = true;
                    }
                }
            }
            evt.y = ReadInt32();
            evt.s = ReadByte();
            if (supportsChecksum) {
                // The rest of the event, less the header, the fields just read, the checksum-type
                // byte and the 4-byte checksum, is the table of post-header lengths per event
                // type. Example: eventSize 119 with header length 19 gives 119 - 19 - 2 - 50 - 4 -
                // 1 - 1 - 4 = 38 bytes.
                evt.i = ReadBytes(eventSize - evt.s - 2 - 50 - 4 - 1 - 1 - 4);
                int checksumType = ReadByte();
                // The checksum byte must match one of two FormatDescriptionEvent constants: the
                // first clears hasChecksum and the second sets it. Any other value throws, and the
                // 4 bytes after it are read and dropped.
                if (checksumType == FormatDescriptionEvent.W) {
                    hasChecksum = false;
                } else if (checksumType == FormatDescriptionEvent.t) {
                    hasChecksum = true;
                } else {
                    throw new Exception("Unknown binlog checksum " + checksumType);
                }
                ReadInt32();
            } else {
                // Without checksum support the table runs to the end of the event, and no checksum
                // tail is expected in later events.
                hasChecksum = false;
                evt.i = ReadBytes(eventSize - evt.s - 2 - 50 - 4 - 1);
            }
            return evt;
        }

        /// <summary>
        /// Reads two 4-byte fields, the database name length, a 2-byte field and, from version 4, a
        /// status block that is skipped. Then come the database name, one skipped byte and the
        /// statement text up to the checksum tail. SkipToEventEnd leaves the cursor at the event
        /// end.
        /// </summary>
        private BinlogEvent ReadQueryEvent() {
            QueryEvent evt = new QueryEvent();
            evt.i = ReadInt32();
            evt.V = ReadInt32();
            int databaseLength = ReadByte();
            evt.d = ReadUInt16();
            int statusLength = 0;
            if (binlogVersion >= 4) {
                statusLength = ReadUInt16();
            }
            Skip(statusLength);
            evt.a = ReadString(databaseLength);
            SkipByte();
            evt.c = ReadString(RemainingInEvent() - (hasChecksum ? 4 : 0));
            SkipToEventEnd();
            return evt;
        }

        /// <summary>
        /// Table ids take 4 bytes when the post-header length for this event type is 6, and 6 bytes
        /// otherwise. That includes the case before any format description, where the length is -1.
        /// </summary>
        private long ReadTableId() {
            int postHeaderLength = GetPostHeaderLength(eventType);
            if (postHeaderLength == 6) {
                return ReadLittleEndian(4);
            }
            return ReadLittleEndian(6);
        }

        /// <summary>
        /// Decodes a table map and stores it under its table id for later rows events. Column types
        /// are one byte each and the metadata is a counted byte run. The nullable bitmap uses one
        /// bit per column, so 10 columns need 2 bytes.
        /// </summary>
        private BinlogEvent ReadTableMapEvent() {
            TableMapEvent evt = new TableMapEvent();
            evt.U = ReadTableId();
            evt.R = ReadUInt16();
            evt.W = ReadShortString();
            SkipByte();
            evt.t = ReadShortString();
            SkipByte();
            int columnCount = ReadCountInEvent();
            evt.g = new int[columnCount];
            for (int i = 0; i < evt.g.Length; i++) {
                evt.g[i] = ReadByte();
            }
            int metadataLength = ReadCountInEvent();
            evt.j = new int[metadataLength];
            for (int i = 0; i < metadataLength; i++) {
                evt.j[i] = ReadByte();
            }
            int nullBitmapLength = (columnCount + 7) / 8;
            evt.r = ReadBytes(nullBitmapLength);
            SkipToEventEnd();
            tableMaps.T(evt.U, evt);
            return evt;
        }

        /// <summary>
        /// A packed count is rejected when it exceeds the bytes left in the event, which bounds the
        /// arrays sized from it.
        /// </summary>
        private int ReadCountInEvent() {
            long count = ReadPackedLength();
            if (count < 0 || count > RemainingInEvent()) {
                throw new Exception("Invalid count " + count + " in event " + eventType);
            }
            return (int)count;
        }

        /// <summary>
        /// Starts a rows event. With skipRowData set only the table id is read, so the caller must
        /// call ReadRowsData or FinishRows before the next NextEvent, which reads the following
        /// header from the current position.
        /// </summary>
        private BinlogEvent ReadRowsEvent() {
            rowsEvent = new RowsEvent(eventType);
            rowsEvent.w = ReadTableId();
            if (!skipRowData) {
                ReadRowsData();
            }
            return rowsEvent;
        }

        /// <summary>
        /// Fills the current rows event using its table map. The metadata of column i starts after
        /// the metadata of all earlier columns, each sized by GetMetadataLength.
        /// </summary>
        public void ReadRowsData() {
            RowsEvent evt = rowsEvent;
            evt.B = new RowList<object[]>();
            evt.D = new RowList<object[]>();
            evt.d = ReadUInt16();
            // Types 30 to 32 carry an extra-data block whose 2-byte length counts itself, so 2
            // fewer bytes follow.
            if (eventType == 30 || eventType == 31 || eventType == 32) {
                int extraLength = ReadUInt16();
                evt.K = ReadBytes(extraLength - 2);
            }
            long packedColumnCount = ReadPackedLength();
            TableMapEvent table = tableMaps.X(evt.w);
            if (table == null || table.g == null || table.j == null) {
                throw new Exception("No table map for table id " + evt.w);
            }
            // A rows event may not name more columns than its table map has.
            if (packedColumnCount < 0 || packedColumnCount > table.g.Length) {
                throw new Exception("Invalid column count " + packedColumnCount + " for table id " + evt.w);
            }
            int columnCount = (int)packedColumnCount;
            // Column-present bitmap, read and dropped; types 24 and 31 carry a second one.
            ReadBytes((columnCount + 7) / 8);
            if (eventType == 24 || eventType == 31) {
                ReadBytes((columnCount + 7) / 8);
            }
            // Reads rows until only the 4-byte checksum tail, if any, remains. At least one row
            // is always read.
            do {
                byte[] nullBitmap = ReadBytes((columnCount + 7) / 8);
                object[] row = new object[columnCount];
                int metadataOffset = 0;
                for (int column = 0; column < columnCount; column++) {
                    int metadataLength = GetMetadataLength(table.g[column]);
                    if (metadataOffset + metadataLength > table.j.Length) {
                        throw new Exception("Invalid column metadata for table id " + evt.w);
                    }
                    // A set bit in the row's null bitmap leaves the value null and reads no bytes
                    // for that column.
                    if (!IsBitSet(nullBitmap, column)) {
                        row[column] = ReadColumnValue(table.g[column], table.j, metadataOffset);
                    }
                    metadataOffset += metadataLength;
                }
                evt.B.Add(row);
                // Types 24 and 31 store a second row image after each row; it goes into D in step
                // with B.
                if (eventType == 24 || eventType == 31) {
                    byte[] afterNullBitmap = ReadBytes((columnCount + 7) / 8);
                    object[] afterRow = new object[columnCount];
                    metadataOffset = 0;
                    for (int column = 0; column < columnCount; column++) {
                        int metadataLength = GetMetadataLength(table.g[column]);
                        if (metadataOffset + metadataLength > table.j.Length) {
                            throw new Exception("Invalid column metadata for table id " + evt.w);
                        }
                        if (!IsBitSet(afterNullBitmap, column)) {
                            afterRow[column] = ReadColumnValue(table.g[column], table.j, metadataOffset);
                        }
                        metadataOffset += metadataLength;
                    }
                    evt.D.Add(afterRow);
                }
            } while (RemainingInEvent() > (hasChecksum ? 4 : 0));
            SkipToEventEnd();
        }

        /// <summary>
        /// Moves to the event end, so a caller that skipped the row data can leave a rows event.
        /// </summary>
        public void FinishRows() {
            SkipToEventEnd();
        }

        private double ReadDouble() {
            EnsureAvailable(8);
            try {
                return ByteConverter.c(buffer, bufferOffset);
            } finally {
                Skip(8);
            }
        }

        private float ReadFloat() {
            EnsureAvailable(4);
            try {
                return ByteConverter.i(buffer, bufferOffset);
            } finally {
                Skip(4);
            }
        }

        /// <summary>
        /// Number of metadata bytes a column type takes in a table map. Types not listed take none,
        /// which keeps the offsets of later columns aligned.
        /// </summary>
        private int GetMetadataLength(int type) {
            int length;
            switch (type) {
                case 0:
                case 15:
                case 16:
                case 246:
                case 247:
                case 248:
                case 253:
                case 254:
                    length = 2;
                    break;
                case 4:
                case 5:
                case 17:
                case 18:
                case 19:
                case 245:
                case 252:
                case 255:
                    length = 1;
                    break;
                default:
                    length = 0;
                    break;
            }
            return length;
        }

        /// <summary>
        /// Decodes one column value of the given type from the row data, using the column's
        /// metadata bytes at offset.
        /// </summary>
        private object ReadColumnValue(int type, int[] metadata, int offset) {
            int maxLength = 0;
            // A type-254 column whose first metadata byte lacks both 48 bits holds its real type
            // in that byte with those bits forced on. The missing bits, inverted and shifted up by
            // 4, extend the maximum length. Example: first byte 206 and second byte 10 give type
            // 254 and maxLength 10 | 768 = 778, so a 2-byte length follows.
            if (type == 254 && (metadata[offset] & 48) != 48) {
                type = metadata[offset] | 48;
                maxLength = metadata[offset + 1] | ((metadata[offset] & 48) ^ 48) << 4;
            }
            switch (type) {
                case 253:
                case 254: {
                    // A first metadata byte of 247 or 248 means the value is an integer whose byte
                    // width is the second metadata byte.
                    if (metadata[offset] == 247 || metadata[offset] == 248) {
                        return ReadLittleEndian(metadata[offset + 1]);
                    }
                    long length;
                    // Maximum lengths below 256 use a 1-byte length prefix; longer ones use a
                    // 2-byte prefix.
                    if (maxLength < 256) {
                        length = ReadByte();
                    } else {
                        length = ReadUInt16();
                    }
                    return ReadString((int)length);
                }
                case 255: {
                    // The first metadata byte gives how many bytes the length prefix takes.
                    long length = ReadLittleEndian(metadata[offset]);
                    return ReadString((int)length);
                }
                case 247:
                case 248:
                    return ReadLittleEndian(metadata[offset + 1]);
                // The two metadata bytes form the declared maximum length, which again picks a 1-
                // or 2-byte prefix.
                case 15: {
                    byte[] lengthBytes = new byte[2];
                    lengthBytes[0] = (byte)metadata[offset];
                    lengthBytes[1] = (byte)metadata[offset + 1];
                    long maxVarcharLength = ByteConverter.k(lengthBytes, 0);
                    long length;
                    if (maxVarcharLength < 256L) {
                        length = ReadByte();
                    } else {
                        length = ReadUInt16();
                    }
                    return ReadString((int)length);
                }
                case 252: {
                    long length = ReadLittleEndian(metadata[offset]);
                    return ReadBytes((int)length);
                }
                // JSON payload: a length prefix sized by the metadata, then the payload turned
                // into a string straight from the buffer before Advance moves past it.
                case 245: {
                    long length = ReadLittleEndian(metadata[offset]);
                    EnsureAvailable((int)length);
                    string json = StringDecoder.D(buffer, bufferOffset, (int)length, "utf-8");
                    Advance((int)length, true);
                    return json;
                }
                case 16: {
                    // Bit field: the second metadata byte counts whole bytes, and any nonzero
                    // first byte adds one more; first 3 and second 2 give 3 bytes.
                    int length = (metadata[offset] > 0 ? 1 : 0) + metadata[offset + 1];
                    return ReadBytes(length);
                }
                case 0:
                case 246:
                    return ReadDecimal(metadata[offset], metadata[offset + 1]);
                case 1:
                    return ReadByte();
                case 2:
                    return ReadUInt16();
                case 9:
                    return ReadInt24();
                case 3:
                    return ReadInt32();
                case 8:
                    return ReadInt64();
                case 5:
                    return ReadDouble();
                case 4:
                    return ReadFloat();
                case 13:
                    // One byte as an offset from 1900, so 0 gives 1900.
                    return ReadByte() + 1900;
                case 10: {
                    // Three bytes as 24 bits, least significant first: the day sits in the low 5
                    // bits, the month in the next 4, the year in the top 15.
                    byte[] data = ReadBytes(3);
                    int year = ((data[2] & 255) << 7) + ((data[1] & 254) >> 1);
                    int month = ((data[1] & 1) << 3) + ((data[0] & 224) >> 5);
                    int day = data[0] & 31;
                    return new MySqlDateTime(year, month, day, 0, 0, 0, 0);
                }
                case 7:
                case 12: {
                    // TIMESTAMP is a 4-byte epoch second count, DATETIME an 8-byte YYYYMMDDhhmmss.
                    if (type == 7) {
                        return new FractionalTimestamp(ReadInt32(), 0);
                    }
                    // An all-zero value returns a shared static value. Otherwise packed / 1000000
                    // gives the YYYYMMDD digits and the remainder gives the hhmmss digits.
                    long packed = ReadInt64();
                    if (packed == 0) {
                        return MySqlDateTime.bcq;
                    }
                    long datePart = packed / 1000000;
                    long timePart = packed % 1000000;
                    int year = (int)(datePart / 10000);
                    int month = (int)((datePart % 10000) / 100);
                    int day = (int)(datePart % 100);
                    int hour = (int)(timePart / 10000), minute = (int)((timePart % 10000) / 100), second = (int)(timePart % 100), fraction = 0;
                    return new MySqlDateTime(year, month, day, hour, minute, second, fraction);
                }
                case 18: {
                    // Packed layout: 5 bytes with a top bit, then 17 bits holding year*13+month, 5
                    // bits day, 5 hour, 6 minute and 6 second, followed by fraction bytes sized by
                    // the metadata precision.
                    if (isNewTimeFormat) {
                        byte[] data = ReadBytes(5);
                        int yearMonth = ((data[0] & 127) << 10) + ((data[1] & 255) << 2) + ((data[2] & 192) >> 6);
                        int year = yearMonth / 13;
                        int month = yearMonth % 13;
                        int day = (data[2] & 62) >> 1;
                        int hour = ((data[2] & 1) << 4) + ((data[3] & 240) >> 4);
                        int minute = ((data[3] & 15) << 2) + ((data[4] & 192) >> 6);
                        int second = data[4] & 63;
                        int fraction = ReadFractionalSeconds(metadata[offset]);
                        return new MySqlDateTime(year, month, day, hour, minute, second, fraction);
                    } else {
                        // Older layout: two 4-byte little-endian integers holding the YYYYMMDD and
                        // hhmmss digits.
                        int date = ReadByte() + (ReadByte() << 8) + (ReadByte() << 16) + (ReadByte() << 24);
                        int day = date % 100;
                        int month = date % 10000 / 100;
                        int year = date / 10000;
                        int time = ReadByte() + (ReadByte() << 8) + (ReadByte() << 16) + (ReadByte() << 24);
                        int second = time % 100;
                        int minute = time % 10000 / 100;
                        int hour = time / 10000;
                        return new MySqlDateTime(year, month, day, hour, minute, second, 0);
                    }
                }
                case 17: {
                    byte[] data = ReadBytes(4);
                    // Seconds are read most significant byte first; in the older layout the four
                    // bytes are reversed first, so they are stored little-endian there.
                    if (!isNewTimeFormat) {
                        byte swap = data[0];
                        data[0] = data[3];
                        data[3] = swap;
                        swap = data[1];
                        data[1] = data[2];
                        data[2] = swap;
                    }
                    int seconds = ((data[0] & 255) << 24) + ((data[1] & 255) << 16) + ((data[2] & 255) << 8) + (data[3] & 255);
                    int fraction = ReadFractionalSeconds(metadata[offset]);
                    return new FractionalTimestamp(seconds, fraction);
                }
                case 11: {
                    // A length byte of 0 returns a shared static value. A length of 8 gives days,
                    // a sign byte (0 is positive), hour, minute and second, and 12 adds a 4-byte
                    // fraction; other lengths throw.
                    int length = ReadByte();
                    if (length == 0) {
                        return TimeOfDay.bcr;
                    }
                    if (length != 8 && length != 12) {
                        throw new Exception("Invalid binary length for type " + type);
                    }
                    int days = ReadInt32();
                    bool positive = ReadByte() == 0;
                    int hour = ReadByte();
                    int minute = ReadByte();
                    int second = ReadByte();
                    int fraction = 0;
                    if (length == 12) {
                        fraction = ReadInt32();
                    }
                    return new TimeOfDay(days, positive, hour, minute, second, fraction);
                }
                case 19: {
                    // Packed layout: 3 bytes with a flag in the top bit, 10 bits of hour from the
                    // low 6 bits of the first byte and the top 4 of the second, then 6 bits each
                    // of minute and second, followed by fraction bytes by precision.
                    if (isNewTimeFormat) {
                        byte[] data = ReadBytes(3);
                        bool positive = (data[0] & 128) >> 7 != 0;
                        int hour = ((data[0] & 63) << 4) + ((data[1] & 240) >> 4);
                        int minute = ((data[1] & 15) << 2) + ((data[2] & 192) >> 6);
                        int second = data[2] & 63;
                        int fraction = ReadFractionalSeconds(metadata[offset]);
                        return new TimeOfDay(0, positive, hour, minute, second, fraction);
                    } else {
                        // Older layout: a 3-byte little-endian count of seconds split into days,
                        // hours, minutes and seconds; 90061 gives 1 day, 1 hour, 1 minute and 1
                        // second.
                        int time = ReadByte() + (ReadByte() << 8) + (ReadByte() << 16);
                        int second = time % 60;
                        int minute = time % 3600 / 60;
                        int hour = time % 86400 / 3600;
                        int days = time / 86400;
                        return new TimeOfDay(days, false, hour, minute, second, 0);
                    }
                }
                default:
                    throw new Exception("Unknown MySQL data type " + type);
            }
        }

        /// <summary>
        /// Fraction bytes by precision: 1 or 2 use 1 byte, 3 or 4 use 2, and 5 or 6 use 3, read
        /// most significant first. Other precisions read nothing and give 0. Odd precisions drop
        /// the spare digit: precision 3 with bytes 04 D2 gives 1234, then 123.
        /// </summary>
        private int ReadFractionalSeconds(int precision) {
            int length = 0;
            if (precision == 1 || precision == 2) {
                length = 1;
            } else if (precision == 3 || precision == 4) {
                length = 2;
            } else if (precision == 5 || precision == 6) {
                length = 3;
            }
            byte[] data = ReadBytes(length);
            int value = 0;
            for (int i = 0; i < data.Length; i++) {
                value += (data[i] & 255) << (data.Length - 1 - i) * 8;
            }
            if (precision % 2 == 1) {
                value /= 10;
            }
            return value;
        }

        /// <summary>
        /// Bits run least significant first within each byte: index 10 tests mask 4 in byte 1.
        /// </summary>
        private static bool IsBitSet(byte[] bitmap, int index) {
            int mask = 1 << index % 8;
            return (bitmap[index / 8] & 255 & mask) != 0;
        }

        /// <summary>
        /// Skips whatever is left of the current event, including any checksum tail.
        /// </summary>
        private void SkipToEventEnd() {
            int remaining = eventEndPosition - position;
            Skip(remaining);
        }

        /// <summary>
        /// Bytes left in the current event, measured by file offset.
        /// </summary>
        private int RemainingInEvent() {
            return eventEndPosition - position;
        }

        /// <summary>
        /// Returns -1 before a format description has been read; otherwise returns that event's
        /// table entry for the type.
        /// </summary>
        private int GetPostHeaderLength(int type) {
            if (formatDescription == null) {
                return -1;
            }
            return formatDescription.i[type];
        }
    }
}
