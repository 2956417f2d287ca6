/*
 * Copies values into caller-provided native memory and prepares values for such copies.
 * CopyToBuffer writes narrow-character, wide-character or binary data, truncating it and adding
 * terminators. It returns the byte count or ErrorStatus, and records failures in a
 * DiagnosticRecord that GetStatus exposes. The private helpers split oversized data into a copied
 * part and a remainder, format dates and other values as text, encode text to bytes, and convert
 * boolean column values to numeric targets. The output, offset and total-length setters only store
 * their values.
 */
using System;

using System.Text;

namespace QueryEngine
{
    internal sealed class ValueWriter {
        private System.Text.Encoding narrowEncoding;
        private System.Text.Encoding wideEncoding;
        private System.IFormatProvider formatProvider;
        private DiagnosticRecord status;
        private System.Text.StringBuilder output;
        private ValueWriter.CharBuffer charBuffer;
        private ulong offset;
        private ulong totalLength;
        public ValueWriter(System.Text.Encoding narrow, System.Text.Encoding wide, int narrowCode, int wideCode, System.IFormatProvider provider) {
            narrowEncoding = narrow;
            wideEncoding = wide;
            formatProvider = provider;
            output = null;
            charBuffer = new ValueWriter.CharBuffer(1024);
            this.offset = 0ul;
            totalLength = 0ul;
        }
        public void SetOutput(System.Text.StringBuilder target) {
            output = target;
        }
        public void SetOffset(ulong value) {
            this.offset = value;
        }
        public void SetTotalLength(ulong value) {
            totalLength = value;
        }
        /// <summary>
        /// Returns the number of data bytes written, excluding any terminator. It returns
        /// ErrorStatus for a null target, an unknown target type, or any exception thrown while
        /// copying. Status is assigned only on these failures, so after a successful call GetStatus
        /// still returns the most recent failure's record.
        /// </summary>
        public unsafe int CopyToBuffer(byte* source, int sourceLength, int targetType, byte* target, long targetLength) {
            int limit, copied, charWidth, result;
            if (target == null) {
                status = ErrorCatalog.NullPointerUse;
                result = ErrorStatus;
            } else {
                try {
                    switch (targetType) {
                    // Narrow text reserves one byte for the terminator: with targetLength 10 and
                    // sourceLength 20, it copies 9 bytes, writes 0 at offset 9 and returns 9. A
                    // target of 1 byte or less gets nothing written and returns 0.
                    case 1:
                        if (targetLength > 1L) {
                            limit = (int)targetLength - 1;
                            copied = sourceLength < limit ? sourceLength : limit;
                            NativeMarshal.CopyMemory(target, source, copied);
                            target[copied] = 0;
                            result = copied;
                        } else {
                            result = 0;
                        }
                        break;
                    case -8:
                        // The terminator width follows the wide encoding: 2 bytes for UTF-16, 4
                        // for UTF-32, and 1 for UTF-8 or any other encoding.
                        charWidth = 1;
                        if (System.Text.Encoding.Unicode.Equals((object)wideEncoding)) {
                            charWidth = 2;
                        } else if (System.Text.Encoding.UTF32.Equals((object)wideEncoding)) {
                            charWidth = 4;
                        } else if (System.Text.Encoding.UTF8.Equals((object)wideEncoding)) {
                            charWidth = 1;
                        }
                        // Room for one terminator of that width is reserved. With UTF-16,
                        // targetLength 10 and sourceLength 20, it copies 8 bytes, zeroes bytes 8
                        // and 9 and returns 8. The limit is counted in bytes.
                        if (targetLength > charWidth) {
                            limit = (int)targetLength - charWidth;
                            copied = sourceLength < limit ? sourceLength : limit;
                            NativeMarshal.CopyMemory(target, source, copied);
                            if (charWidth == 2) {
                                *(short*)(target + copied) = 0;
                            } else if (charWidth == 4) {
                                *(int*)(target + copied) = 0;
                            } else {
                                target[copied] = 0;
                            }
                            result = copied;
                        } else {
                            result = 0;
                        }
                        break;
                    // Binary data gets no terminator and is truncated to the target length.
                    case -2:
                        copied = sourceLength < targetLength ? sourceLength : (int)targetLength;
                        NativeMarshal.CopyMemory(target, source, copied);
                        result = copied;
                        break;
                    default:
                        status = ErrorCatalog.InvalidSqlType;
                        result = ErrorStatus;
                        break;
                    }
                } catch (System.Exception ex) {
                    status = ErrorCatalog.GeneralError.WithMessage(ex.Message);
                    result = ErrorStatus;
                }
            }
            return result;
        }
        public DiagnosticRecord GetStatus() {
            return status;
        }
        /// <summary>
        /// Copies as much of the source as fits and returns the rest in a new array. With
        /// sourceLength 10 and targetLength 4, it copies 4 bytes and returns a 6-byte remainder.
        /// When everything fits, the remainder stays null. A targetLength of 0 or less copies
        /// nothing and returns 0.
        /// </summary>
        private unsafe int SplitCopy(byte* source, int sourceLength, byte* target, int targetLength, out byte[] remainder) {
            remainder = null;
            int copied = 0;
            int restLength;
            if (targetLength > 0) {
                restLength = sourceLength - targetLength;
                if (restLength > 0) {
                    copied = targetLength;
                    NativeMarshal.CopyMemory(target, source, targetLength);
                    byte[] rest = new byte[restLength];
                    fixed (byte* restPtr = rest) {
                        NativeMarshal.CopyMemory(restPtr, source + targetLength, restLength);
                    }
                    remainder = rest;
                } else {
                    copied = sourceLength;
                    NativeMarshal.CopyMemory(target, source, sourceLength);
                }
            }
            return copied;
        }
        /// <summary>
        /// Strings pass through unchanged, and DateTimeValue wrappers are unwrapped first. SQL type
        /// 5 is formatted as a date only, 17 as a time, and any other type as a full timestamp.
        /// Fractional seconds are added only when milliseconds are above 0, and FFF drops trailing
        /// zeros, so 120 ms prints as .12. Other values go through Convert.ToString. Any exception
        /// returns false with null text.
        /// </summary>
        private static bool TryFormatAsString(object value, int sqlType, System.IFormatProvider provider, out string text) {
            System.DateTime date;
            if (value is string) {
                text = (string)value;
                return true;
            }
            if (value is DateTimeValue) {
                value = ((DateTimeValue)value).GetValue();
            }
            try {
                if (value is System.DateTime) {
                    date = (System.DateTime)value;
                    if (sqlType == 5) {
                        text = date.ToString("yyyy-MM-dd", provider);
                    } else if (sqlType == 17) {
                        if (date.Millisecond > 0) {
                            text = date.ToString("HH:mm:ss.FFF", provider);
                        } else {
                            text = date.ToString("HH:mm:ss", provider);
                        }
                    } else {
                        if (date.Millisecond > 0) {
                            text = date.ToString("yyyy-MM-dd HH:mm:ss.FFF", provider);
                        } else {
                            text = date.ToString("yyyy-MM-dd HH:mm:ss", provider);
                        }
                    }
                } else {
                    text = System.Convert.ToString(value, provider);
                }
                return true;
            } catch {
                text = null;
                return false;
            }
        }
        /// <summary>
        /// A byte array is returned as the same instance. DateTime and TimeSpan values are
        /// formatted as text first, and strings are encoded with the encoding selected by
        /// encodingCode. Any other type, or a formatting or encoding exception, returns false with
        /// null bytes.
        /// </summary>
        private static bool TryConvertToBytes(object value, int sqlType, System.IFormatProvider provider, int encodingCode, out byte[] bytes) {
            string text;
            System.Text.Encoding encoding;
            if (value is byte[]) {
                bytes = (byte[])value;
                return true;
            }
            try {
                if (value is System.DateTime || value is System.TimeSpan) {
                    if (TryFormatAsString(value, sqlType, provider, out text)) {
                        value = text;
                    }
                }
                if (value is string) {
                    encoding = NativeMarshal.GetEncodingByCode(encodingCode);
                    bytes = encoding.GetBytes(value as string);
                    return true;
                }
                bytes = null;
                return false;
            } catch {
                bytes = null;
                return false;
            }
        }
        /// <summary>
        /// When the column's precision is 3, the value is first read as type 3, and a null read
        /// returns null. A boolean result becomes 1 or 0 in the target's width: target 3 keeps the
        /// bool, 2 gives a byte, 12 gives 1L for true, and 8, 7 or 21 give a double. Targets 4, 5,
        /// 6, 9, 13 and 14, any unlisted code, and non-boolean values fall through to a second read
        /// with the requested target type.
        /// </summary>
        private static object GetConvertedValue(DbConnection2 reader, int index, int targetType, ColumnMetadata column) {
            object value;
            if (3 == column.GetPrecision()) {
                value = reader.GetValueAs(index, 3);
                if (value == null) {
                    return null;
                }
                if (value is bool) {
                    switch (targetType) {
                    case 4:
                        break;
                    case 5:
                        break;
                    case 6:
                        break;
                    case 9:
                        break;
                    case 13:
                        break;
                    case 14:
                        break;
                    case 3:
                        return (bool)value;
                    case 2:
                        return (bool)value ? (byte)1 : (byte)0;
                    case 10:
                        return (bool)value ? (short)1 : (short)0;
                    case 11:
                        return (bool)value ? 1 : 0;
                    case 12:
                        return (bool)value ? 1L : 0L;
                    case 15:
                        return (bool)value ? 1f : 0f;
                    case 8:
                        return (bool)value ? 1d : 0d;
                    case 7:
                    case 21:
                        return (bool)value ? 1d : 0d;
                    }
                }
            }
            return reader.GetValueAs(index, targetType);
        }
        /// <summary>
        /// Sentinel that CopyToBuffer returns on failure. GetStatus then holds the reason.
        /// </summary>
        public static readonly int ErrorStatus = -10000;
        /// <summary>
        /// Growable character buffer. Reset only clears the length and keeps the array, so capacity
        /// never shrinks.
        /// </summary>
        private sealed class CharBuffer {
            public char[] chars;
            public int capacity;
            public int length;
            public CharBuffer(int initialCapacity) {
                this.length = 0;
                capacity = initialCapacity;
                chars = new char[initialCapacity];
            }
            public void Reset() {
                this.length = 0;
            }
            /// <summary>
            /// Doubles the capacity, for example from 1024 to 2048 chars, and copies the old
            /// contents. The byte count is capacity times 2 because each char is two bytes.
            /// </summary>
            public unsafe void Grow() {
                char[] old = chars;
                int newCapacity = capacity * 2;
                chars = new char[newCapacity];
                fixed (char* source = old) {
                    fixed (char* target = chars) {
                        NativeMarshal.CopyMemory((byte*)target, (byte*)source, capacity * 2);
                    }
                }
                capacity = newCapacity;
            }
        }
    }
}
