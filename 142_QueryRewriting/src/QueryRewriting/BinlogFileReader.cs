/*
 * Parses a MySQL binary log file into event objects, reading through one large buffer that is
 * refilled from a ChunkReader as parsing moves forward. A caller runs OpenFile once and then calls
 * ReadEvent repeatedly. A small state number carries each call from the magic check to the first
 * event header, then to each later header and body, and ends by returning null. The format
 * description event sets the post-header length table, the checksum flag and the temporal-format
 * flag that later parsing depends on. Table map events are cached by table id so rows events can
 * decode their columns. When row parsing is deferred, the caller must call ParseRowData or
 * FinishEventBody before the next ReadEvent, because both continue from the shared buffer
 * position.
 */
using System;
using System.Globalization;
using System.Linq;
using System.IO;

namespace QueryRewriting {
    /// <summary>Binlog文件读取器</summary>
    internal class BinlogFileReader {
        // 当前文件位置
        private int position;
        // 起始读取位置
        private int startPosition;
        // 事件头
        private int eventTimestamp;
        /// <summary>
        /// Type byte of the current event header. The body dispatch, ReadTableId and ParseRowData
        /// all branch on it, so it must not change between ReadEvent returning a rows event and a
        /// deferred ParseRowData call.
        /// </summary>
        private int eventType;
        private int serverId;
        /// <summary>
        /// Total event size taken from the header. It gives nextPosition for every event after the
        /// first and sizes the variable parts of rotate and format description events.
        /// </summary>
        private int eventSize;
        /// <summary>
        /// Absolute file offset where the current event ends. RemainingEventBytes, SkipToEventEnd
        /// and SkipEvent all measure against it. For the first event it comes straight from the
        /// header; for later events it is computed.
        /// </summary>
        private int nextPosition;
        private int eventFlags;

        /// <summary>
        /// Table map events collected so far, stored under their table id. ParseRowData and
        /// GetTableMap look them up there, and entries stay for the life of the reader.
        /// </summary>
        private ContextVariableDictionary<long, TableMapEvent> tableMaps = new ContextVariableDictionary<long, TableMapEvent>();
        // 输入模块        
        private ChunkReader source = null;
        /// <summary>
        /// Becomes true once the source returns fewer bytes than were requested. After that
        /// EnsureBufferSpace does nothing and FillBuffer throws, so only bytes already loaded can
        /// still be parsed.
        /// </summary>
        private bool endOfFile = false;
        /// <summary>
        /// An 8 MiB buffer. No single EnsureAvailable request can be larger than this, and the
        /// start-position skip loop advances in steps no longer than this.
        /// </summary>
        private byte[] buffer = new byte[8 * 1024 * 1024];
        /// <summary>
        /// Count of valid bytes in buffer; the bytes from bufferOffset up to bufferLength have not
        /// been read yet.
        /// </summary>
        private int bufferLength = 0;
        /// <summary>
        /// Read offset inside buffer. Every read advances it together with position, so the two
        /// always move by the same amount.
        /// </summary>
        private int bufferOffset = 0;
        // 读取状态
        private int state = 0;
        // Binlog文件版本
        private int binlogVersion = 1;
        // FormatDescription事件数据
        private FormatDescriptionEvent formatDescription = null;
        // Rows事件数据
        private RowsEvent rowsEvent = null;
        // 延迟解析行数据，需要在读取后调用ParseRowData
        private bool deferRowParsing = false;
        // 校验的事件会在末尾包含一个4字节校验
        private bool checksumEnabled = true;

        // 新的时间类型格式
        internal bool newTemporalFormat = true;
        // FormatDescription事件包含校验算法描述
        internal bool hasChecksum = true;

        /// <summary>
        /// Four bytes that state 1 compares, one by one, with the first four bytes of the file.
        /// </summary>
        private static byte[] BinlogMagic = {
            0xfe, 0x62, 0x69, 0x6e
        };

        private static object[] ColumnTypes = new object[] {
            0,     2, "DECIMAL",
            1,     0, "TINY",
            2,     0, "SHORT",
            3,     0, "LONG",
            4,     1, "FLOAT",
            5,     1, "DOUBLE",
            6,     0, "NULL",
            7,     0, "TIMESTAMP",
            8,     0, "LONGLONG",
            9,     0, "INT24",
            10,    0, "DATE",
            11,    0, "TIME",
            12,    0, "DATETIME",
            13,    0, "YEAR",
            14,    0, "NEWDATE",
            15,    2, "VARCHAR",
            16,    0, "BIT",
            17,    0, "TIMESTAMP2",
            18,    0, "DATETIME2",
            19,    0, "TIME2",
            245,   1, "JSON",
            246,   2, "NEWDECIMAL",
            247,   2, "ENUM",
            248,   2, "SET",
            249,   0, "TINY_BLOB",
            250,   0, "MEDIUM_BLOB",
            251,   0, "LONG_BLOB",
            252,   1, "BLOB",
            253,   2, "VAR_STRING",
            254,   2, "STRING",
            255,   0, "GEOMETRY"
        };

        public BinlogFileReader() {
        }

        /// <summary>
        /// Must run before ReadEvent. It does the first fill of the buffer. startPos is an absolute
        /// file offset, and it is only used after the format description event has been read.
        /// </summary>
        public void OpenFile(string path, int startPos) {
            LocalFileSource file = new LocalFileSource(path);
            int count;

            // If either check on the file fails, opening stops here, before any source is created.
            if (!file.b() || !file.S()) {
                throw new Exception("File not found, path: " + path);
            }

            source = new ChunkReader(file);
            // The first read tries to fill the whole buffer. A short read means the entire file is
            // already loaded, so endOfFile is set at once.
            count = source.S(buffer, 0, buffer.Length);
            if (count < buffer.Length) {
                endOfFile = true;
            }
            // A file that yields zero bytes is rejected here. Otherwise bufferOffset stays 0 and
            // parsing starts at the first byte.
            if (count > 0) {
                bufferLength = count;
            } else {
                throw new Exception("This file is empty, path: " + path);
            }
            this.position = 0;
            startPosition = startPos;
        }

        // 判断是否需要继续读取数据到输入缓冲区内
        private void EnsureBufferSpace() {
            // After end of file there is nothing left to load, so the unread bytes already in the
            // buffer must be enough.
            if (endOfFile) {
                return;
            }

            int freeSpace;

            // Measures the room between the read offset and the end of the array, not the unread
            // byte count. With the 8 MiB buffer, a refill happens once bufferOffset passes 8388608
            // - 8192 = 8380416.
            freeSpace = buffer.Length - bufferOffset;
            if (freeSpace < 8192) {
                this.FillBuffer();
            }
        }

        // 重用缓冲区中的空间，读取数据填满缓冲区内剩余空间
        private void FillBuffer() {
            // Reaching this at end of file means a read needed more bytes than the file holds, so
            // it fails with IOException rather than ImportException.
            if (endOfFile) {
                throw new IOException("Unexpected EOF while parsing");
            }
            int remaining, space, count;

            // The unread tail is moved to the front of the array and the offsets are reset. This
            // frees the rest of the array for new data without dropping bytes that have not been
            // parsed.
            remaining = bufferLength - bufferOffset;
            ArrayCopier.S(buffer, bufferOffset, buffer, 0, remaining);
            bufferLength = remaining;
            bufferOffset = 0;

            space = buffer.Length - remaining;
            // Loads new data after the moved tail. A short count marks end of file, and only a
            // positive count extends bufferLength.
            count = source.S(buffer, remaining, space);
            if (count < space) {
                endOfFile = true;
            }
            if (count > 0) {
                bufferLength += count;
            }
        }

        /// <summary>
        /// When true, ReadRowsEvent stops after the table id. The caller must then call
        /// ParseRowData or FinishEventBody before the next ReadEvent, or the next header would be
        /// read from the middle of the body.
        /// </summary>
        public void SetDeferRowParsing(bool defer) {
            deferRowParsing = defer;
        }

        /// <summary>
        /// Absolute offset where the last event returned by ReadEvent ends.
        /// </summary>
        public int GetNextPosition() {
            int next = nextPosition;
            return next;
        }

        /// <summary>
        /// Gives back whatever tableMaps holds for the id. Only table map events that have already
        /// been read can be found.
        /// </summary>
        public TableMapEvent GetTableMap(long tableId) {
            TableMapEvent map = tableMaps.m(tableId);
            return map;
        }

        #region Breader

        /// <summary>
        /// Does nothing if OpenFile never created a source.
        /// </summary>
        public void CloseSource() {
            if (source != null) {
                source.Bf();
            }
        }

        // 保证缓冲区内有足够长度
        private void EnsureAvailable(int required) {
            // Makes sure at least required unread bytes are in the buffer. It refills at most
            // once, then checks again.
            if (required < 0) {
                throw new ImportException(null, "Invalid required size " + required);
            }

            // Fast path: enough unread bytes are already loaded.
            int available = bufferLength - bufferOffset;
            if (available >= required) {
                return;
            }

            // A request larger than the whole array could never be met, even after compacting.
            if (buffer.Length < required) {
                throw new ImportException(null, "Insufficient incoming buffer to read.");
            }
            // At end of file FillBuffer throws IOException here. Otherwise a short result after
            // the one refill raises the ImportException below.
            this.FillBuffer();

            available = bufferLength - bufferOffset;
            if (available < required) {
                throw new ImportException(null, "Unread file size is " + available + ", but required size is " + required);
            }
        }

        // 跳过1byte，读取输入缓冲区
        private void SkipByte() {
            Skip(1);
        }

        // 读取4字节整数
        private int ReadInt32() {
            // The finally block advances offset and position after the value is taken. If
            // EnsureAvailable throws, the try is never entered and nothing moves.
            EnsureAvailable(4);

            try {
                return LittleEndianDecoder.U(buffer, bufferOffset);
            } finally {
                bufferOffset += 4;
                this.position += 4;
            }
        }

        private int ReadUInt8() {
            EnsureAvailable(1);

            try {
                return LittleEndianDecoder.w(buffer, bufferOffset);
            } finally {
                bufferOffset += 1;
                this.position += 1;
            }
        }

        private int ReadUInt16() {
            EnsureAvailable(2);

            try {
                return LittleEndianDecoder.O(buffer, bufferOffset);
            } finally {
                bufferOffset += 2;
                this.position += 2;
            }
        }

        private int ReadUInt24() {
            EnsureAvailable(3);

            try {
                // Assembles three bytes with the lowest byte first. For example, bytes 0x01 0x02
                // 0x03 give 0x030201 = 197121.
                return buffer[bufferOffset + 2] << 16 | buffer[bufferOffset + 1] << 8 | buffer[bufferOffset];
            } finally {
                bufferOffset += 3;
                this.position += 3;
            }
        }

        /// <summary>
        /// Reads length bytes one at a time through ReadUInt8, so position advances as it goes;
        /// byte i is shifted left by 8*i. For example, 0x34 0x12 gives 0x1234 = 4660. ReadTableId
        /// uses it with lengths 4 and 6.
        /// </summary>
        private long ReadLittleEndian(int length) {
            EnsureAvailable(length);

            long value = 0;
            for (int i = 0; i < length; i++) {
                value |= ((long)ReadUInt8()) << (i << 3);
            }
            return value;
        }

        /// <summary>
        /// Availability was already ensured above, so the skip in finally is told not to check
        /// again.
        /// </summary>
        private long ReadInt64() {
            EnsureAvailable(8);

            try {
                return LittleEndianDecoder.A(buffer, bufferOffset);
            } finally {
                Skip(8, false);
            }
        }

        // 计算指定位数的十进制数字所占的字节数，每9位占4字节，剩余位数按位数占1到4字节
        private int GetDecimalBinarySize(int digits) {
            // Returns the stored byte size of a decimal digit group. For example, 20 digits give 2
            // full words (8 bytes) plus 2 leftover digits (1 byte), 9 bytes in total. 0 digits
            // give 0 bytes.
            int fullWords = digits / 9;
            int size = fullWords * 4;
            int leftover = digits % 9;
            int leftoverBytes = 0;
            switch (leftover) {
                case 0:
                    break;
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

            int total = size + leftoverBytes;
            return total;
        }
        #endregion

        #region Types
        /// <summary>
        /// Adds the digit string of value to builder. With padZeros it is left-padded with "0" to
        /// width, so value 5 with width 9 gives "000000005". With padZeros false and value 0
        /// nothing is added and false is returned, which is how leading zero groups of the integer
        /// part are dropped.
        /// </summary>
        private bool AppendDigits(CharBuffer builder, int width, int value, bool padZeros) {
            bool appended = false;
            if (value != 0 || padZeros) {
                string text;
                text = ImportHelpers.dN(value);

                if (padZeros) {
                    int length = text.Length;
                    if (width > length) {
                        for (int i = 0; i < width - length; i++) {
                            builder.pI("0");
                        }
                    }
                }
                builder.pI(text);
                appended = true;
            }

            return appended;
        }

        /// <summary>
        /// Adds the digits of one half of a stored decimal and returns how many characters it
        /// added; ReadDecimal treats that count as the digit count. In the integer half the
        /// leftover group comes first and then the full words. In the fraction half the full words
        /// come first and the leftover group sits after them. Empty data adds nothing and returns
        /// 0.
        /// </summary>
        private int AppendDecimalPart(CharBuffer builder, byte[] data, int digits, bool isIntegerPart) {
            int startLength = builder.y();
            if (data == null || data.Length == 0) {
                return 0;
            }

            int words, leftover, leftoverBytes, offset, i, value;

            words = digits / 9;
            leftover = digits % 9;

            leftoverBytes = 0;
            offset = 0;
            // Every full fraction word is padded to nine digits, so zeros inside the fraction
            // survive; for example, a word value of 5 becomes "000000005".
            if (!isIntegerPart) {
                for (i = 0; i < words; i++) {
                    value = LittleEndianDecoder.D(data, i * 4);
                    AppendDigits(builder, 9, value, true);
                    offset += 4;
                }
            }

            // The leftover group takes 1 to 4 bytes, following the same digit-to-byte rule as
            // GetDecimalBinarySize. Its offset is 0 for the integer half and comes after the full
            // words for the fraction half.
            if (leftover > 0) {
                value = 0;
                switch (leftover) {
                    case 1:
                    case 2:
                        leftoverBytes = 1;
                        value = LittleEndianDecoder.w(data, offset);
                        break;
                    case 3:
                    case 4:
                        leftoverBytes = 2;
                        value = LittleEndianDecoder.y(data, offset);
                        break;
                    case 5:
                    case 6:
                        leftoverBytes = 3;
                        value = LittleEndianDecoder.S(data, offset);
                        break;
                    case 7:
                    case 8:
                        leftoverBytes = 4;
                        value = LittleEndianDecoder.D(data, offset);
                        break;
                }
                // The integer leftover is not padded, so its leading zeros drop. The fraction
                // leftover is padded to its digit count, so with scale 2 a value of 5 becomes
                // "05".
                AppendDigits(builder, leftover, value, !isIntegerPart);
            }

            if (isIntegerPart) {
                // started is true only if the leftover group produced digits. After that every
                // word is padded to nine digits. For example, 12 integer digits holding 1000000000
                // give a leftover value of 1 and a word value of 0, producing "1" and then
                // "000000000".
                bool started = builder.y() > startLength ? true : false;
                for (i = 0; i < words; i++) {
                    value = LittleEndianDecoder.D(data, leftoverBytes + i * 4);
                    started = AppendDigits(builder, 9, value, started);
                }
            }

            int appendedLength = builder.y() - startLength;

            return appendedLength;
        }

        /// <summary>
        /// Decodes a packed DECIMAL/NEWDECIMAL value of the given precision and scale. It builds
        /// the text form from the integer and fraction halves and converts that text to
        /// System.Decimal.
        /// </summary>
        private decimal ReadDecimal(int precision, int scale) {
            // The integer half holds precision - scale digits. For DECIMAL(10,2) that is 8 digits
            // taking 4 bytes, plus 2 fraction digits taking 1 byte, so 5 bytes are consumed.
            int integerSize = this.GetDecimalBinarySize(precision - scale);
            int fractionSize = this.GetDecimalBinarySize(scale);

            EnsureAvailable(integerSize + fractionSize);

            decimal decResult;
            try {
                bool negative = false;
                // Both halves are copied out so the sign inversion and bit clearing below change
                // the copies and not the shared buffer.
                byte[] integerBytes = new byte[integerSize];
                ArrayCopier.S(buffer, bufferOffset, integerBytes, 0, integerSize);
                byte[] fractionBytes = new byte[fractionSize];
                ArrayCopier.S(buffer, bufferOffset + integerSize, fractionBytes, 0, fractionSize);

                // 小于0，读取时取反
                byte[] signBytes = integerSize > 0 ? integerBytes : fractionBytes;
                // A clear top bit in the first stored byte marks a negative value. In that case
                // every byte of both halves is inverted to recover the magnitude.
                if ((signBytes[0] & 0x80) == 0) {
                    negative = true;
                    for (int i = 0; i < integerBytes.Length; i++) {
                        integerBytes[i] = (byte)~integerBytes[i];
                    }
                    for (int i = 0; i < fractionBytes.Length; i++) {
                        fractionBytes[i] = (byte)~fractionBytes[i];
                    }
                }
                // After any inversion the sign bit is set for both signs, so masking it off leaves
                // only the magnitude. signBytes is the same array that AppendDecimalPart later
                // reads.
                signBytes[0] = (byte)(signBytes[0] & 0x7F);

                // The minus sign goes in first. AppendDecimalPart measures only what it adds, so
                // integerLength never counts the sign.
                CharBuffer text = new CharBuffer(negative ? "-" : "");

                int integerLength = AppendDecimalPart(text, integerBytes, precision - scale, true);
                // With no integer digits (zero integer width, or an all-zero integer part) a "0"
                // is added, so the text always has an integer part before ".".
                if (integerLength == 0) {
                    text.pI("0");
                } else if (integerLength > 28) {
                    bool outOfRange = false;
                    if (integerLength == 29) {
                        // The minus sign is removed first so the comparison sees digits only.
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

                // The "." and the fraction digits are added only when scale is above zero.
                if (scale > 0) {
                    text.pI(".");
                    int fractionLength = AppendDecimalPart(text, fractionBytes, scale, false);
                }

                // The invariant culture makes "." the decimal separator whatever the current
                // thread culture is.
                decResult = Convert.ToDecimal(text.ToString(), CultureInfo.InvariantCulture);
            } finally {
                // The field bytes are always skipped, including when decoding throws, because the
                // reads above worked only on copies.
                Skip(integerSize + fractionSize, false);
            }

            return decResult;
        }

        /// <summary>
        /// The length is a byte count, so offset and position advance by length bytes whatever the
        /// number of characters produced.
        /// </summary>
        private string ReadString(int length) {
            EnsureAvailable(length);

            try {
                return ImportHelpers.F(buffer, bufferOffset, length, "utf-8");
            } finally {
                bufferOffset += length;
                this.position += length;
            }
        }

        // 获取lenenc字节数和对应的整数
        private long ReadLengthEncoded() {
            long value = this.ReadLengthEncodedInteger(false);
            return value;
        }

        /// <summary>
        /// Decodes a length-encoded integer. A first byte below 251 is the value itself; 252, 253
        /// and 254 are followed by 2, 3 or 8 bytes. For example, 0xFC 0x10 0x27 gives 10000. A
        /// first byte of 251 or 255 throws.
        /// </summary>
        private long ReadLengthEncodedInteger(bool unused) {
            int first = ReadUInt8();
            if (first < 251) {
                return first;
            }
            if (first == 252) {
                return ReadUInt16();
            }
            if (first == 253) {
                return this.ReadUInt24();
            }
            if (first == 254) {
                return ReadInt64();
            }

            throw new Exception("Invalid length-encoded integer");
        }

        // 读取lenenc整数作为数量，并保证缓冲区内有对应字节数
        private int ReadByteCount() {
            // Rejects counts outside the int range, then loads that many bytes ahead so the
            // per-byte loops that follow have them available.
            long value = ReadLengthEncoded();
            if (value < 0 || value > int.MaxValue) {
                throw new ImportException(null, "Invalid length-encoded count " + value);
            }
            EnsureAvailable((int)value);
            return (int)value;
        }

        // 读取变长字符串
        private string ReadShortString() {
            // One length byte followed by that many string bytes, so these names are at most 255
            // bytes long.
            int length = ReadUInt8();
            string text = this.ReadString(length);
            return text;
        }

        // 读取字节数
        private byte[] ReadBytes(int length) {
            // A zero length returns an empty array without calling EnsureAvailable, so it still
            // works when every loaded byte has been consumed.
            if (length == 0) {
                return new byte[0];
            }

            EnsureAvailable(length);

            try {
                byte[] bytes = new byte[length];
                ArrayCopier.S(buffer, bufferOffset, bytes, 0, length);
                return bytes;
            } finally {
                bufferOffset += length;
                this.position += length;
            }
        }

        // 位置挪移
        private void Skip(int length) {
            Skip(length, true);
        }

        /// <summary>
        /// ensure=false is only passed by readers that already called EnsureAvailable for the same
        /// length.
        /// </summary>
        private void Skip(int length, bool ensure) {
            if (ensure) {
                EnsureAvailable(length);
            }
            bufferOffset += length;
            this.position += length;
        }

        // 读取获取事件
        public BinlogEvent ReadEvent() {
            // 状态变更
            byte[] magic;
            // Moves through states within a single call by calling itself: 0 goes to 1 (magic
            // check), 1 to 2 (first header), then 4 (body). Later calls go 3 (header) to 4 (body).
            // State 4 returns the event and sets 3, or -1 to stop. Any other state returns null.
            int i, eventStart;
            BinlogEvent result;
            switch (state) {
                case 0:
                    state = 1;
                    return ReadEvent();
                // 校验文件头
                case 1:
                    // The first four bytes of the file must match BinlogMagic, otherwise reading
                    // stops.
                    magic = this.ReadBytes(4);
                    for (i = 0; i < BinlogMagic.Length; i++) {
                        if (magic[i] != BinlogMagic[i]) {
                            throw new Exception("This is not a Binlog file.");
                        }
                    }
                    state = 2;
                    return ReadEvent();
                case 2:
                    // The common header starts with 4 + 1 + 4 + 4 = 13 bytes: timestamp, type,
                    // server id and event size.
                    eventTimestamp = ReadInt32();
                    eventType = ReadUInt8();
                    serverId = ReadInt32();
                    eventSize = ReadInt32();

                    // The first event decides the format version. Type 1 with size 69 means
                    // version 1, type 1 with size 75 means version 3, and type 15 means version 4.
                    // Any other first event throws.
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

                    // Headers after version 1 add a 4-byte next position and 2-byte flags, making
                    // 19 bytes. The first event takes its end offset from that field.
                    if (binlogVersion > 1) {
                        nextPosition = ReadInt32();
                        eventFlags = ReadUInt16();
                    }
                    state = 4;
                    return ReadEvent();
                // 分析事件
                case 3:
                    // The start offset is taken before the header is read so the end can be
                    // computed. For example, an event at 120 with size 65 ends at 185. The
                    // header's own next-position field is read and discarded.
                    eventStart = this.position;
                    eventTimestamp = ReadInt32();
                    eventType = ReadUInt8();
                    serverId = ReadInt32();
                    eventSize = ReadInt32();

                    if (binlogVersion > 1) {
                        ReadInt32();
                        nextPosition = eventStart + eventSize;
                        eventFlags = ReadUInt16();
                    }
                    state = 4;
                    return ReadEvent();
                case 4:
                    result = null;
                    // Types with their own parser are decoded. Types handled only by SkipEvent
                    // produce a bare BinlogEvent. Unknown types throw.
                    if (eventType == 1) {
                        result = ReadStartEvent();
                    } else if (eventType == 2) {
                        result = ReadQueryEvent();
                    } else if (eventType == 3) {
                        result = SkipEvent();
                    } else if (eventType == 4) {
                        result = ReadRotateEvent();
                    } else if (eventType == 5) {
                        result = SkipEvent();
                    } else if (eventType == 6) {
                        result = SkipEvent();
                    } else if (eventType == 7) {
                        result = SkipEvent();
                    } else if (eventType == 8) {
                        result = SkipEvent();
                    } else if (eventType == 9) {
                        result = SkipEvent();
                    } else if (eventType == 10) {
                        result = SkipEvent();
                    } else if (eventType == 11) {
                        result = SkipEvent();
                    } else if (eventType == 12) {
                        result = SkipEvent();
                    } else if (eventType == 13) {
                        result = SkipEvent();
                    } else if (eventType == 14) {
                        result = SkipEvent();
                    } else if (eventType == 15) {
                        result = ReadFormatDescriptionEvent();
                        // 保存FormatDescription事件
                        formatDescription = (FormatDescriptionEvent)result;
                        // 位置挪移
                        if (startPosition > 4) {
                            // After the format description the reader jumps forward to
                            // startPosition, which must be the offset of an event header because
                            // state 3 reads a header there next. Each step is limited to
                            // buffer.Length so EnsureAvailable can satisfy it.
                            while (this.position < startPosition) {
                                Skip(Math.Min(startPosition - this.position, buffer.Length));
                            }
                        }
                    } else if (eventType == 16) {
                        result = SkipEvent();
                    } else if (eventType == 17) {
                        result = SkipEvent();
                    } else if (eventType == 18) {
                        result = SkipEvent();
                    } else if (eventType == 19) {
                        result = ReadTableMapEvent();
                    } else if (eventType == 20) {
                        result = ReadRowsEvent();
                    } else if (eventType == 21) {
                        result = ReadRowsEvent();
                    } else if (eventType == 22) {
                        result = ReadRowsEvent();
                    } else if (eventType == 23) {
                        result = ReadRowsEvent();
                    } else if (eventType == 24) {
                        result = ReadRowsEvent();
                    } else if (eventType == 25) {
                        result = ReadRowsEvent();
                    } else if (eventType == 26) {
                        result = SkipEvent();
                    } else if (eventType == 27) {
                        result = SkipEvent();
                    } else if (eventType == 28) {
                        result = SkipEvent();
                    } else if (eventType == 29) {
                        result = SkipEvent();
                    } else if (eventType == 30) {
                        result = ReadRowsEvent();
                    } else if (eventType == 31) {
                        result = ReadRowsEvent();
                    } else if (eventType == 32) {
                        result = ReadRowsEvent();
                    } else if (eventType == 33) {
                        result = SkipEvent();
                    } else if (eventType == 34) {
                        result = SkipEvent();
                    } else if (eventType == 35) {
                        result = SkipEvent();
                    } else {
                        throw new Exception("Unknown event type " + eventType);
                    }

                    // Server id and timestamp are copied onto every returned event, skipped ones
                    // included.
                    result.S = serverId;
                    result.P = eventTimestamp;

                    // 读取事件数据时，需要保证输入缓冲区有8192以上
                    this.EnsureBufferSpace();

                    // 遇到Rotate事件或缓冲区数据已读完时，修改状态，不读取下一个事件
                    if (eventType == 4 || bufferOffset >= bufferLength) {
                        // -1 sends every later call to the default branch, which returns null.
                        // After a rotate event nothing more is read from this file.
                        state = -1;
                    } else {
                        // The next call starts with a new event header.
                        state = 3;
                    }

                    return result;
                default:
                    // Reached once reading has finished (state -1).
                    return null;
            }
        }

        // Rotate_event
        private BinlogEvent ReadRotateEvent() {
            // Version 4 and 3 rotate events start with an 8-byte position; the rest of the event
            // is the next file name.
            RotateEvent rotate = new RotateEvent();

            if (binlogVersion > 1) {
                rotate.l = ReadInt64();
            }

            // For version 4 the name length is the event size minus the 19-byte header and the
            // 8-byte position. With a checksum, 4 more bytes come off; for example, size 48 gives
            // 48 - 19 - 8 - 4 = 17 name bytes.
            int nameLength = eventSize - ((binlogVersion > 1) ? 19 : 16) - ((binlogVersion > 1) ? 8 : 0);
            if (checksumEnabled) {
                // 数据验证
                nameLength -= 4;
                // When checksums are on, the trailing 4 bytes after the name are read into
                // rotate.K.
                rotate.L = this.ReadString(nameLength);
                rotate.K = ReadInt32();
            } else {
                rotate.L = this.ReadString(nameLength);
            }

            return rotate;
        }

        private BinlogEvent SkipEvent() {
            // Skipping relies on nextPosition, which version 1 headers do not carry.
            if (binlogVersion <= 1) {
                throw new Exception("This binlog version does not support skipping event " + eventType);
            }

            BinlogEvent skipped = new BinlogEvent(eventType);

            // Moves to the event end with Skip, so the body bytes are never decoded.
            Skip(nextPosition - position);
            return skipped;
        }

        // Start_event_v3
        private BinlogEvent ReadStartEvent() {
            // Start events hold a 2-byte format version, a 50-byte server version string and a
            // 4-byte field. The event's own version then replaces binlogVersion.
            StartEvent start = new StartEvent();

            start.j = ReadUInt16();
            start.e = this.ReadString(50);
            start.M = ReadInt32();

            binlogVersion = start.j;

            return start;
        }

        /// <summary>
        /// Reads the format description event, sets newTemporalFormat, hasChecksum and
        /// checksumEnabled, and keeps the post-header length table for GetPostHeaderLength.
        /// </summary>
        private BinlogEvent ReadFormatDescriptionEvent() {
            // Format_description_event
            FormatDescriptionEvent description = new FormatDescriptionEvent();

            description.S = ReadUInt16();
            description.Y = this.ReadString(50);

            // The dot-separated parts of the version string are compared in turn with 5, 6 and 4.
            // The first part that differs decides. For example, parts 5,7 set both flags true.
            // Parts 5,6,2 clear newTemporalFormat but leave hasChecksum as it was, and parts 5,6,0
            // clear both. A string without "." leaves the flags unchanged.
            if (description.Y.IndexOf('.') > 0) {
                string[] parts = description.Y.Split('.');
                for (int i = 0; i < parts.Length; i++) {
                    int number = ImportHelpers.Cq(parts[i], 0);
                    if (i == 0) {
                        if (number > 5) {
                            newTemporalFormat = true;
                            hasChecksum = true;
                            break;
                        } else if (number < 5) {
                            newTemporalFormat = false;
                            hasChecksum = false;
                            break;
                        }
                    }
                    else if (i == 1) {
                        if (number > 6) {
                            newTemporalFormat = true;
                            hasChecksum = true;
                            break;
                        } else if (number < 6) {
                            newTemporalFormat = false;
                            hasChecksum = false;
                            break;
                        }
                    }
                    else if (i == 2) {
                        if (number >= 4) {
                            hasChecksum = true;
                            newTemporalFormat = true;
                        } else if (number < 4) {
                            if (number < 1) {
                                hasChecksum = false;
                            }
                            newTemporalFormat = false;
                            break;
                        }
                    }
                }
            }

            description.f = ReadInt32();
            description.y = ReadUInt8();
            if (hasChecksum) {
                // Whatever remains after the common header length y and the fixed fields (2 + 50 +
                // 4 + 1), minus the checksum-type byte and the 4 checksum bytes, is the
                // post-header length table. For example, size 121 with y = 19 leaves 121 - 19 - 2
                // - 50 - 4 - 1 - 1 - 4 = 40 bytes.
                description.s = ReadBytes(eventSize - description.y - 2 - 50 - 4 - 1 - 1 - 4);
                int checksumType = ReadUInt8();
                // The algorithm byte must equal FormatDescriptionEvent.L (checksums off) or
                // FormatDescriptionEvent.K (checksums on); any other value throws. This decides
                // whether later events end with 4 checksum bytes.
                if (checksumType == FormatDescriptionEvent.L) {
                    checksumEnabled = false;
                } else if (checksumType == FormatDescriptionEvent.K) {
                    checksumEnabled = true;
                } else {
                    throw new Exception("Unknown binlog checksum " + checksumType);
                }

                // Consumes the format description's own trailing 4 bytes.
                int checksum = ReadInt32();
            } else {
                // Without the checksum-type byte, events are taken to carry no checksum, and the
                // whole remainder is the length table.
                checksumEnabled = false;
                description.s = ReadBytes(eventSize - description.y - 2 - 50 - 4 - 1);
            }

            return description;
        }

        // Query_event
        private BinlogEvent ReadQueryEvent() {
            // Reads the fixed query fields, skips the status variables entirely, then reads the
            // schema name, a single skipped byte, and the statement text. The text runs to the
            // event end minus the checksum bytes.
            QueryEvent query = new QueryEvent();

            query.l = ReadInt32();
            query.o = ReadInt32();

            int schemaLength = ReadUInt8();
            query.R = ReadUInt16();

            int statusLength = 0;
            if (binlogVersion >= 4) {
                statusLength = ReadUInt16();
            }
            Skip(statusLength);

            query.j = this.ReadString(schemaLength);
            this.SkipByte();
            query.T = this.ReadString(RemainingEventBytes() - (checksumEnabled ? 4 : 0));

            // Consumes the checksum bytes that follow the statement text.
            this.SkipToEventEnd();

            return query;
        }

        /// <summary>
        /// A post-header length of 6 means a 4-byte table id; anything else, including the -1
        /// returned before any format description, reads 6 bytes.
        /// </summary>
        private long ReadTableId() {
            int postHeaderLength = this.GetPostHeaderLength(eventType);
            long tableId;
            if (postHeaderLength == 6) {
                // Table ID is 4 bytes
                tableId = ReadLittleEndian(4);
            } else {
                // Table ID is 6 bytes
                tableId = ReadLittleEndian(6);
            }

            return tableId;
        }

        // Table_map_event
        private BinlogEvent ReadTableMapEvent() {
            // The layout is: table id, 2-byte E, length-prefixed schema and table names each
            // followed by one skipped byte, a length-encoded column count with one type byte per
            // column, a length-encoded metadata block, and a nullability bitmap. For example, 10
            // columns use a 2-byte bitmap.
            TableMapEvent map = new TableMapEvent();

            map.a = ReadTableId();
            map.E = ReadUInt16();
            map.L = ReadShortString();
            this.SkipByte();
            map.r = ReadShortString();
            this.SkipByte();

            // Number of columns
            int columnCount = ReadByteCount();
            map.ber = new int[columnCount];
            for (int i = 0; i < map.ber.Length; i++) {
                map.ber[i] = ReadUInt8();
            }

            int metadataLength = ReadByteCount();
            map.bes = new int[metadataLength];
            for (int i = 0; i < metadataLength; i++) {
                map.bes[i] = ReadUInt8();
            }

            int bitmapLength = (columnCount + 7) / 8;
            map.bet = this.ReadBytes(bitmapLength);
            // Any optional trailing data and the checksum are skipped so the next header starts at
            // nextPosition.
            this.SkipToEventEnd();

            // The map must be stored before any rows event that uses this table id, otherwise
            // ParseRowData throws.
            tableMaps.D(map.a, map);

            return map;
        }

        // Write_rows_event_v1, Delete_rows_event_v1, Update_rows_event_v1
        private BinlogEvent ReadRowsEvent() {
            // Replaces the shared rowsEvent and reads only the table id. With deferral, the rest
            // of the body stays unread for ParseRowData.
            rowsEvent = new RowsEvent(eventType);

            rowsEvent.h = ReadTableId();
            if (!deferRowParsing) {
                ParseRowData();
            }

            return rowsEvent;
        }

        /// <summary>
        /// Continues the most recent rows event from the current buffer position. It must run right
        /// after ReadEvent returned that event and before the next ReadEvent. It fills rows.L with
        /// row images and, for update types, rows.r with the matching after images.
        /// </summary>
        public void ParseRowData() {
            RowsEvent rows = rowsEvent;

            rows.L = new ItemList<object[]>();
            rows.r = new ItemList<object[]>();

            rows.U = ReadUInt16();

            // Version 2 rows events carry an extra data block whose 2-byte length counts itself,
            // so 2 means an empty block and 10 means 8 bytes.
            if (eventType == 30 || eventType == 32 || eventType == 31) {
                int extraLength = ReadUInt16();
                rows.n = ReadBytes(extraLength - 2);
            }

            long columnCountValue = ReadLengthEncoded();
            TableMapEvent map = tableMaps.m(rows.h);
            if (map == null || map.ber == null) {
                throw new ImportException(null, "Table map not found for table id " + rows.h);
            }
            // The event's column count may not exceed the count given in the table map, since type
            // and metadata are looked up from the map.
            if (columnCountValue < 0 || columnCountValue > map.ber.Length) {
                throw new ImportException(null, "Invalid column count " + columnCountValue);
            }
            int columnCount = (int)columnCountValue;

            // 需要读取的列
            byte[] columnsPresent = this.ReadBytes((columnCount + 7) / 8);
            byte[] columnsPresentAfter = null;
            if (eventType == 24 || eventType == 31) {
                columnsPresentAfter = this.ReadBytes((columnCount + 7) / 8);
            }

            int column, metadataLength, metadataOffset;
            bool hasMoreRows;
            // For each row a null bitmap is read, then a value for every column that is not null.
            // metadataOffset advances by every column's metadata length, null or not. For example,
            // VARCHAR, LONG and DOUBLE columns read their metadata at offsets 0, 2 and 2.
            do {
                byte[] nullBitmap = this.ReadBytes((columnCount + 7) / 8);
                object[] row = new object[columnCount];
                metadataOffset = 0;

                for (column = 0; column < columnCount; column++) {
                    metadataLength = this.GetMetadataLength(map.ber[column]);
                    if (IsNull(nullBitmap, column)) {
                        metadataOffset += metadataLength;
                        continue;
                    }

                    row[column] = ReadColumnValue(map.ber[column], map.bes, metadataOffset);
                    metadataOffset += metadataLength;
                }
                rows.L.Add(row);

                // For update types the after image follows its before image directly, so rows.L[i]
                // pairs with rows.r[i].
                if (eventType == 24 || eventType == 31) {
                    nullBitmap = this.ReadBytes((columnCount + 7) / 8);
                    object[] afterRow = new object[columnCount];
                    metadataOffset = 0;
                    for (column = 0; column < columnCount; column++) {
                        metadataLength = this.GetMetadataLength(map.ber[column]);
                        if (IsNull(nullBitmap, column)) {
                            metadataOffset += metadataLength;
                            continue;
                        }

                        afterRow[column] = ReadColumnValue(map.ber[column], map.bes, metadataOffset);
                        metadataOffset += metadataLength;
                    }

                    rows.r.Add(afterRow);
                }

                // Rows keep coming while more bytes remain than the trailing checksum. For
                // example, with checksums on and exactly 4 bytes left, the loop stops. As a
                // do-while it always reads at least one row.
                hasMoreRows = (RemainingEventBytes() > (checksumEnabled ? 4 : 0)) ? true : false;
            }
            while (hasMoreRows);

            // Consumes the checksum so the reader sits on the next header.
            this.SkipToEventEnd();
        }

        /// <summary>
        /// Lets a caller that deferred parsing discard the rest of a rows body by moving to
        /// nextPosition.
        /// </summary>
        public void FinishEventBody() {
            this.SkipToEventEnd();
        }

        // double
        private double ReadDouble() {
            EnsureAvailable(8);
            try {
                return LittleEndianDecoder.K(buffer, bufferOffset);
            } finally {
                Skip(8);
            }

        }

        // float
        private float ReadFloat() {
            EnsureAvailable(4);
            try {
                return LittleEndianDecoder.m(buffer, bufferOffset);
            } finally {
                Skip(4);
            }
        }

        /// <summary>
        /// Byte count each column type takes in the table map metadata block. It must match how
        /// ReadColumnValue reads metadata[offset] and metadata[offset + 1]. Types not listed take 0
        /// bytes.
        /// </summary>
        private int GetMetadataLength(int columnType) {
            int length;
            switch (columnType) {
                case 0: // MYSQL_TYPE_DECIMAL
                    length = 2;
                    break;
                case 4: // MYSQL_TYPE_FLOAT
                case 5: // MYSQL_TYPE_DOUBLE
                    length = 1;
                    break;
                case 15: // MYSQL_TYPE_VARCHAR
                case 253: // MYSQL_TYPE_VAR_STRING
                case 254: // MYSQL_TYPE_STRING
                    length = 2;
                    break;
                case 252: // MYSQL_TYPE_BLOB
                case 255: // MYSQL_TYPE_GEOMETRY
                    length = 1;
                    break;
                case 245: // MYSQL_TYPE_JSON
                    length = 1;
                    break;
                case 16: // MYSQL_TYPE_BIT
                    length = 2;
                    break;
                case 246: // MYSQL_TYPE_NEWDECIMAL
                    length = 2;
                    break;
                case 247: // MYSQL_TYPE_ENUM
                case 248: // MYSQL_TYPE_SET
                    length = 2;
                    break;
                case 17: // MYSQL_TYPE_TIMESTAMP2
                case 18: // MYSQL_TYPE_DATETIME2
                case 19: // MYSQL_TYPE_TIME2
                    length = 1;
                    break;
                case 13: // MYSQL_TYPE_YEAR
                case 14: // MYSQL_TYPE_NEWDATE
                case 249: // MYSQL_TYPE_TINY_BLOB
                case 250: // MYSQL_TYPE_MEDIUM_BLOB
                case 251: // MYSQL_TYPE_LONG_BLOB
                    length = 0;
                    break;
                default:
                    length = 0;
                    break;
            }

            return length;
        }

        /// <summary>
        /// Decodes one non-null column value, consuming exactly its stored bytes. metadata[offset]
        /// is the first metadata byte for this column.
        /// </summary>
        private object ReadColumnValue(int columnType, int[] metadata, int offset) {
            int maxLength = 0;
            long length;
            byte[] bytes;
            int year, month, day, hour, minute, second, fraction, packed;
            bool positive;

            if (columnType == 254) {
                // 字段长度大于0xff
                if ((metadata[offset] & 0x30) != 0x30) {
                    columnType = metadata[offset] | 0x30;
                    maxLength = (((metadata[offset] & 0x30 ^ 0x30) << 4) | metadata[offset + 1]);
                }
            }

            switch (columnType) {
                case 253: // MYSQL_TYPE_VAR_STRING
                case 254: // MYSQL_TYPE_STRING
                    // A first metadata byte of 0xf7 or 0xf8 marks ENUM or SET stored under STRING.
                    // The value is then an integer whose width is the second metadata byte.
                    if (metadata[offset] == 0xf7 || metadata[offset] == 0xf8) {
                        return this.ReadLittleEndian(metadata[offset + 1]);
                    }

                    // A maximum length under 256 means a 1-byte length prefix; otherwise the
                    // prefix is 2 bytes.
                    if (maxLength < 256) {
                        length = ReadUInt8();
                    } else {
                        length = ReadUInt16();
                    }
                    return this.ReadString((int)length);
                case 255: // MYSQL_TYPE_GEOMETRY
                    // The metadata byte gives the width of the length prefix; the value bytes that
                    // follow are returned as a string.
                    length = this.ReadLittleEndian(metadata[offset]);
                    return this.ReadString((int)length);
                case 247: // MYSQL_TYPE_ENUM
                case 248: // MYSQL_TYPE_SET
                    return this.ReadLittleEndian(metadata[offset + 1]);
                case 15: // MYSQL_TYPE_VARCHAR
                    // The declared maximum length comes from the two metadata bytes. For example,
                    // a maximum of 300 requires a 2-byte length prefix.
                    byte[] lengthBytes = new byte[2];
                    lengthBytes[0] = (byte)metadata[offset];
                    lengthBytes[1] = (byte)metadata[offset + 1];
                    long declaredLength = LittleEndianDecoder.O(lengthBytes, 0);
                    if (declaredLength < 256) {
                        length = ReadUInt8();
                    } else {
                        length = ReadUInt16();
                    }
                    return this.ReadString((int)length);
                case 252: // MYSQL_TYPE_BLOB
                    // The metadata byte is the width of the length prefix, and the raw bytes are
                    // returned unchanged.
                    length = this.ReadLittleEndian(metadata[offset]);
                    return this.ReadBytes((int)length);
                case 245: // MYSQL_TYPE_JSON
                    // Same prefix scheme as BLOB. The bytes are converted to a string by
                    // Utf8Decoder.S directly from the buffer, and then Skip moves past them.
                    length = this.ReadLittleEndian(metadata[offset]);
                    EnsureAvailable((int)length);
                    string json = Utf8Decoder.S(buffer, bufferOffset, (int)length, "utf-8");
                    this.Skip((int)length, true);
                    return json;
                case 16: // MYSQL_TYPE_BIT
                    // The second metadata byte counts whole bytes, and any leftover bits in the
                    // first byte add one more. For example, metadata 2, 1 reads 2 bytes.
                    int bitBytes = (metadata[offset] > 0) ? 1 : 0;
                    bitBytes = metadata[offset + 1] + bitBytes;
                    return this.ReadBytes(bitBytes);
                case 0: // MYSQL_TYPE_DECIMAL
                case 246: // MYSQL_TYPE_NEWDECIMAL
                    return this.ReadDecimal(metadata[offset], metadata[offset + 1]);
                case 1: // MYSQL_TYPE_TINY
                    return this.ReadUInt8();
                case 2: // MYSQL_TYPE_SHORT
                    return this.ReadUInt16();
                case 9: // MYSQL_TYPE_INT24
                    return this.ReadUInt24();
                case 3: // MYSQL_TYPE_LONG
                    return this.ReadInt32();
                case 8: // MYSQL_TYPE_LONGLONG
                    return this.ReadInt64();
                case 5: // MYSQL_TYPE_DOUBLE
                    return this.ReadDouble();
                case 4: // MYSQL_TYPE_FLOAT
                    return this.ReadFloat();
                case 13: // MYSQL_TYPE_YEAR
                    // One byte counted from 1900, so 123 gives 2023 and 0 gives 1900.
                    return this.ReadUInt8() + 1900;
                case 10: // MYSQL_TYPE_DATE
                    // Three bytes with the lowest first: the day is in the low 5 bits, the month
                    // in the next 4, and the year in the remaining 15. For example, 0xB1 0xCE 0x0F
                    // decode as day 17, month 5, year 1920 + 103 = 2023.
                    bytes = this.ReadBytes(3);
                    year = ((bytes[2] & 255) << 7) + ((bytes[1] & 254) >> 1);
                    month = ((bytes[1] & 1) << 3) + ((bytes[0] & 224) >> 5);
                    day = bytes[0] & 31;
                    return new DateTimeValue(year, month, day, 0, 0, 0, 0);
                case 7: // MYSQL_TYPE_TIMESTAMP
                case 12: // MYSQL_TYPE_DATETIME
                    year = 0;
                    month = 0;
                    day = 0;
                    hour = 0;
                    minute = 0;
                    second = 0;
                    fraction = 0;

                    // TIMESTAMP is a 4-byte epoch second count, DATETIME an 8-byte YYYYMMDDhhmmss.
                    if (columnType == 7) {
                        return new Timestamp2Value(this.ReadInt32(), 0);
                    }
                    // For example, 20230517143005 splits into 20230517 and 143005, giving
                    // 2023-05-17 14:30:05. A stored 0 returns DateTimeValue.beq.
                    long packedDateTime = this.ReadInt64();
                    if (packedDateTime == 0) {
                        return DateTimeValue.beq;
                    }
                    long datePart = packedDateTime / 1000000;
                    long timePart = packedDateTime % 1000000;
                    year = (int)(datePart / 10000);
                    month = (int)((datePart % 10000) / 100);
                    day = (int)(datePart % 100);
                    hour = (int)(timePart / 10000);
                    minute = (int)((timePart % 10000) / 100);
                    second = (int)(timePart % 100);
                    return new DateTimeValue(year, month, day, hour, minute, second, fraction);
                case 18: // MYSQL_TYPE_DATETIME2
                    if (newTemporalFormat) {
                        // The bits in the four bytes in this DATETIME type are laid out as follows:
                        // 1 bit  sign           (used when on disk)
                        // 17 bits year*13+month  (year 0-9999, month 0-12)
                        // 5 bits day            (0-31)
                        // 5 bits hour           (0-23)
                        // 6 bits minute         (0-59)
                        // 6 bits second         (0-59)
                        // ---------------------------
                        // 40 bits = 5 bytes
                        bytes = this.ReadBytes(5);
                        // For example, a packed value of 26304 gives 26304 / 13 = 2023 and 26304 %
                        // 13 = 5. Fractional seconds follow the five bytes, sized by the metadata
                        // precision.
                        positive = ((bytes[0] & 0x80) >> 7) == 0;
                        packed = ((bytes[0] & 0x7f) << 10) + ((bytes[1] & 0xff) << 2) + ((bytes[2] & 0xc0) >> 6);
                        year = packed / 13;
                        month = packed % 13;
                        day = (bytes[2] & 0x3e) >> 1;
                        hour = ((bytes[2] & 0x01) << 4) + ((bytes[3] & 0xf0) >> 4);
                        minute = ((bytes[3] & 0x0f) << 2) + ((bytes[4] & 0xc0) >> 6);
                        second = bytes[4] & 0x3f;
                        fraction = ReadFractionalSeconds(metadata[offset]);
                        return new DateTimeValue(year, month, day, hour, minute, second, fraction);
                    } else {
                        // The older layout stores a 4-byte YYYYMMDD number and then a 4-byte
                        // hhmmss number. For example, 20230517 and 143005 give 2023-05-17
                        // 14:30:05.
                        packed = ReadUInt8() + (ReadUInt8() << 8) + (ReadUInt8() << 16) + (ReadUInt8() << 24);

                        day = packed % 100;
                        month = (packed % 10000) / 100;
                        year = packed / 10000;

                        int timePacked = ReadUInt8() + (ReadUInt8() << 8) + (ReadUInt8() << 16) + (ReadUInt8() << 24);

                        second = timePacked % 100;
                        minute = (timePacked % 10000) / 100;
                        hour = timePacked / 10000;

                        return new DateTimeValue(year, month, day, hour, minute, second, 0);
                    }
                case 17: // MYSQL_TYPE_TIMESTAMP2
                    bytes = this.ReadBytes(4);
                    if (!newTemporalFormat) {
                        // time is little-endian, swap network-order (big-endian)
                        byte swap;
                        swap = bytes[0]; bytes[0] = bytes[3]; bytes[3] = swap;
                        swap = bytes[1]; bytes[1] = bytes[2]; bytes[2] = swap;
                    }
                    // Bytes are assembled most significant first into a seconds count, and
                    // fractional seconds follow according to the metadata precision.
                    packed = ((bytes[0] & 0xFF) << 24) + ((bytes[1] & 0xFF) << 16) + ((bytes[2] & 0xFF) << 8) + (bytes[3] & 0xFF);
                    fraction = ReadFractionalSeconds(metadata[offset]);
                    return new Timestamp2Value(packed, fraction);
                case 11: //MYSQL_TYPE_TIME
                    int days = 0;
                    positive = true;
                    hour = 0;
                    minute = 0;
                    second = 0;
                    fraction = 0;
                    // A length byte of 0 returns TimeValue.N. Otherwise 8 or 12 bytes follow:
                    // 4-byte days, a sign byte where 0 means positive, hour, minute, second, and
                    // with 12 bytes a 4-byte fraction.
                    length = this.ReadUInt8();
                    if (length == 0) {
                        return TimeValue.N;
                    }
                    if (length != 8 && length != 12) {
                        throw new Exception("Invalid binary length for type " + columnType);
                    }

                    days = this.ReadInt32();
                    int sign = (this.ReadUInt8() == 0) ? 1 : 0;
                    positive = (sign == 1) ? true : false;
                    hour = this.ReadUInt8();
                    minute = this.ReadUInt8();
                    second = this.ReadUInt8();
                    if (length == 12) {
                        fraction = this.ReadInt32();
                    }
                    return new TimeValue(days, positive, hour, minute, second, fraction);
                case 19: // MYSQL_TYPE_TIME2
                    if (newTemporalFormat) {
                        bytes = this.ReadBytes(3);
                        // The top bit set means positive, the next bit is ignored, then come 10
                        // bits of hour and 6 each of minute and second. For example, 0x80 0xE7
                        // 0x85 gives +14:30:05.
                        positive = ((bytes[0] & 0x80) >> 7) != 0;
                        hour = ((bytes[0] & 0x3f) << 4) + ((bytes[1] & 0xf0) >> 4);
                        minute = ((bytes[1] & 0x0f) << 2) + ((bytes[2] & 0xc0) >> 6);
                        second = bytes[2] & 0x3f;
                        fraction = ReadFractionalSeconds(metadata[offset]);
                        return new TimeValue(0, positive, hour, minute, second, fraction);
                    } else {
                        // The older layout is a 3-byte seconds count. For example, 90061 gives 1
                        // day, 1 hour, 1 minute and 1 second.
                        int packedTime = ReadUInt8() + (ReadUInt8() << 8) + (ReadUInt8() << 16);
                        second = packedTime % 60;
                        minute = (packedTime % 3600) / 60;
                        hour = (packedTime % 86400) / 3600;
                        day = packedTime / 86400;

                        return new TimeValue(day, false, hour, minute, second, 0);
                    }
                default:
                    throw new Exception("Unknown MySQL data type " + columnType);
            }
        }

        /// <summary>
        /// Precision 1-2 reads 1 byte, 3-4 reads 2, and 5-6 reads 3, with the most significant byte
        /// first. Any other precision reads nothing and returns 0. Odd precisions are divided by
        /// 10; for example, precision 3 with bytes 0x04 0xD2 gives 1234 / 10 = 123.
        /// </summary>
        private int ReadFractionalSeconds(int precision) {
            int byteCount = 0;
            if (precision == 1 || precision == 2) {
                byteCount = 1;
            } else if (precision == 3 || precision == 4) {
                byteCount = 2;
            } else if (precision == 5 || precision == 6) {
                byteCount = 3;
            }
            byte[] bytes = this.ReadBytes(byteCount);
            int value = 0;
            for (int i = 0; i < bytes.Length; i++) {
                byte current = bytes[i];
                value += (current & 255) << (bytes.Length - 1 - i) * 8;
            }
            if (precision % 2 == 1) {
                value /= 10;
            }
            return value;
        }

        #endregion

        // 判断是否读取空值
        private static bool IsNull(byte[] bitmap, int column) {
            // Column n maps to bit n % 8 of byte n / 8, least significant bit first, and a set bit
            // means null. For example, column 10 is mask 0x04 in byte 1.
            int mask = 1 << (column % 8);
            return ((bitmap[column / 8] & 255 & mask) != 0) ? true : false;
        }

        private void SkipToEventEnd() {
            // Moves position to nextPosition; with nothing left it skips 0 bytes.
            int remaining = nextPosition - position;
            Skip(remaining);
        }

        private int RemainingEventBytes() {
            // The count includes any trailing checksum, which is why callers subtract 4 when
            // checksums are on.
            int remaining = nextPosition - position;
            return remaining;
        }

        // 事件类型对应的事件头后长度
        private int GetPostHeaderLength(int type) {
            // Returns -1 until a format description has been read; afterwards the stored table is
            // indexed directly by the event type number.
            if (formatDescription != null) {
                return formatDescription.s[type];
            }

            return -1;
        }
    }
}
