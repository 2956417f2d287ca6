/*
 * Copies one column value from native memory into a caller's buffer, choosing the copy rule by a
 * numeric type code, and holds helpers that turn column values into strings or encoded bytes and
 * read typed values from a ResultSet. GetData is the entry point. It picks a copy length from the
 * value size and the buffer length, adds a zero terminator for types 1 and -8, and records a
 * failure in the state field that GetStatus hands back later. The static helpers and Copy read no
 * instance fields. CharBuffer is a growable char array created once per instance.
 */
using System;
using System.Text;

namespace DataProvider
{
    internal sealed class OutputBinder
    {
        public OutputBinder(Encoding enc, Encoding dec, int max, int connect, IFormatProvider fmt)
        {
            this.encoder = enc;
            this.decoder = dec;
            this.output_builder = null;
            // The char buffer starts at 1024 chars and only changes size through CharBuffer.Grow,
            // which doubles it.
            this.char_buffer = new CharBuffer(1024);
            this.char_offset = 0;
            // Offset and limit stay zero until SetCharOffset and SetLengthLimit are called.
            this.length_limit = 0;
            this.provider = fmt;
        }

        /// <summary>
        /// The builder reference is stored as given, null included, and nothing is checked.
        /// </summary>
        public void SetOutputBuilder(StringBuilder detail)
        {
            output_builder = detail;
        }

        public void SetCharOffset(ulong offset)
        {
            char_offset = offset;
        }

        public void SetLengthLimit(ulong limit)
        {
            length_limit = limit;
        }

        /// <summary>
        /// Returns the count handed to HandleOps.U, which excludes any terminator, or NoTotalValue
        /// when the call fails. The count is the smaller of value_size and the usable buffer
        /// length, so an oversized value is cut short and no error is raised for it. The state
        /// field is written only on the failure paths, so a successful call leaves the previous
        /// failure in place for GetStatus.
        /// </summary>
        public unsafe int GetData(byte* value, int value_size, int value_type, byte* buffer, long buffer_length)
        {
            int result;
            // A null buffer writes nothing, sets the state to ReturnCodes.I and returns
            // NoTotalValue.
            if (buffer == null)
            {
                state = ReturnCodes.I;
                result = NoTotalValue;
            }
            else
            {
                try
                {
                    // Type -2 gets no terminator, so the whole buffer is usable. With value_size
                    // 10 and buffer_length 4, copy is 4 and 4 is returned.
                    if (value_type == (-2))
                    {
                        int copy = (value_size < buffer_length) ? value_size : (int)buffer_length;
                        HandleOps.U(buffer, value, copy);
                        result = copy;
                    }
                    else
                    {
                        if (value_type == 1)
                        {
                            // A buffer of one byte or less has no room for data after the
                            // terminator. It returns 0, writes nothing and leaves the state
                            // unchanged.
                            if (buffer_length <= 1)
                            {
                                result = 0;
                            }
                            else
                            {
                                // One byte is kept back for the zero terminator. With value_size
                                // 10 and buffer_length 4, copyable is 3, copy is 3, buffer[3]
                                // becomes 0, and 3 is returned.
                                int copyable = (int)buffer_length - 1;
                                int copy = (value_size < copyable) ? value_size : copyable;
                                HandleOps.U(buffer, value, copy);
                                buffer[copy] = 0;
                                result = copy;
                            }
                        }
                        else
                        {
                            if (value_type == (-8))
                            {
                                // The terminator width follows the decoder's code unit: 2 for
                                // UTF-16, 4 for UTF-32, and 1 for UTF-8 or any decoder not matched
                                // here.
                                int stride = 1;
                                if (Encoding.Unicode.Equals(this.decoder))
                                {
                                    stride = 2;
                                }
                                else
                                {
                                    if (Encoding.UTF32.Equals(this.decoder))
                                    {
                                        stride = 4;
                                    }
                                    else
                                    {
                                        if (Encoding.UTF8.Equals(this.decoder))
                                        {
                                            stride = 1;
                                        }
                                    }
                                }
                                // The buffer must be larger than one terminator, or 0 is returned
                                // with nothing written.
                                if (buffer_length <= stride)
                                {
                                    result = 0;
                                }
                                else
                                {
                                    // With a UTF-16 decoder, buffer_length 10 and value_size 20,
                                    // copyable is 8 and copy is 8. Bytes 8 and 9 get the two-byte
                                    // zero, and 8 is returned.
                                    int copyable = (int)buffer_length - stride;
                                    int copy = (value_size < copyable) ? value_size : copyable;
                                    HandleOps.U(buffer, value, copy);
                                    if (stride == 2)
                                    {
                                        *((short*)(buffer + copy)) = 0;
                                    }
                                    else
                                    {
                                        if (stride == 4)
                                        {
                                            *((int*)(buffer + copy)) = 0;
                                        }
                                        else
                                        {
                                            buffer[copy] = 0;
                                        }
                                    }
                                    result = copy;
                                }
                            }
                            else
                            {
                                // Any type code other than -2, 1 or -8 fails with ReturnCodes.y.
                                state = ReturnCodes.y;
                                result = NoTotalValue;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any exception during the copy becomes a state built by ReturnCodes.llo.U
                    // from its message, and NoTotalValue is returned.
                    state = ReturnCodes.llo.U(e.Message);
                    result = NoTotalValue;
                }
            }
            return result;
        }

        /// <summary>
        /// Reports the state from the most recent failing GetData. It is not cleared by successful
        /// calls.
        /// </summary>
        public OdbcErrorInfo GetStatus()
        {
            OdbcErrorInfo r = state;
            return r;
        }

        /// <summary>
        /// Splits buffer at ptr_length. The first part goes to the HandleOps.U call with ptr, and
        /// any remainder is put in a new array. With buffer_length 20 and ptr_length 16, 16 is
        /// returned and version_column_value gets 4 bytes taken from buffer + 16. When
        /// buffer_length is 16 or less, buffer_length is returned and the array stays null. A
        /// ptr_length of zero or less returns 0 with nothing handed on.
        /// </summary>
        private unsafe int Copy(byte* buffer, int buffer_length, byte* ptr, int ptr_length, out byte[] version_column_value)
        {
            version_column_value = null;
            int result = 0;
            if (ptr_length > 0)
            {
                int uuid_length = buffer_length - ptr_length;
                if (uuid_length > 0)
                {
                    result = ptr_length;
                    HandleOps.U(ptr, buffer, ptr_length);
                    version_column_value = new byte[uuid_length];
                    fixed (byte* ptr1 = version_column_value)
                    {
                        HandleOps.U(ptr1, (buffer + ptr_length), uuid_length);
                    }
                }
                else
                {
                    result = buffer_length;
                    HandleOps.U(ptr, buffer, buffer_length);
                }
            }
            return result;
        }

        /// <summary>
        /// Strings pass through unchanged. DateTimeParser values are first replaced by what Es()
        /// returns. DateTime values are formatted by value_type, and everything else goes through
        /// Convert.ToString with the provider. Returns false with null when a conversion throws.
        /// </summary>
        private static bool ConvertToString(object o, int value_type, IFormatProvider provider, out string converted)
        {
            bool result;
            if (o is string)
            {
                converted = (string)o;
                result = true;
                return result;
            }
            if (o is DateTimeParser)
            {
                o = ((DateTimeParser)o).Es();
            }
            try
            {
                if (o is DateTime)
                {
                    DateTime value = (DateTime)o;
                    // Type 5 yields a date only and type 17 a time only. Any other type code
                    // yields date and time together.
                    if (value_type == 5)
                    {
                        converted = value.ToString("yyyy-MM-dd", provider);
                    }
                    else
                    {
                        if (value_type == 17)
                        {
                            // The fraction is added only when the millisecond part is non-zero,
                            // and "FFF" drops trailing zeros. 12:30:45.500 gives "12:30:45.5",
                            // while 12:30:45.000 gives "12:30:45".
                            if (value.Millisecond > 0)
                            {
                                converted = value.ToString("HH:mm:ss.FFF", provider);
                            }
                            else
                            {
                                converted = value.ToString("HH:mm:ss", provider);
                            }
                        }
                        else
                        {
                            if (value.Millisecond > 0)
                            {
                                converted = value.ToString("yyyy-MM-dd HH:mm:ss.FFF", provider);
                            }
                            else
                            {
                                converted = value.ToString("yyyy-MM-dd HH:mm:ss", provider);
                            }
                        }
                    }
                }
                else
                {
                    converted = Convert.ToString(o, provider);
                }
                result = true;
            }
            catch
            {
                converted = null;
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Byte arrays are returned as the same reference. DateTime and TimeSpan values are first
        /// rendered as strings, and strings are encoded with the Encoding that HandleOps.H gives
        /// for code_page. Any other type, or a date the string step cannot format, returns false
        /// with null.
        /// </summary>
        private static bool ConvertToBytes(object o, int value_type, IFormatProvider provider, int code_page, out byte[] converted)
        {
            bool result;
            if (o is byte[])
            {
                converted = (byte[])o;
                result = true;
            }
            else
            {
                try
                {
                    // The output of ConvertToString replaces the value only when that call
                    // succeeds. Otherwise the value stays a DateTime or TimeSpan and reaches the
                    // false result below.
                    if (o is DateTime || o is TimeSpan)
                    {
                        string out1;
                        if (ConvertToString(o, value_type, provider, out out1))
                        {
                            o = out1;
                        }
                    }
                    if (o is string)
                    {
                        Encoding enc = HandleOps.H(code_page);
                        converted = enc.GetBytes((string)o);
                        result = true;
                        return result;
                    }
                    converted = null;
                    result = false;
                }
                catch
                {
                    converted = null;
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Reads the value for the row argument as type src_type. The exception is a column whose
        /// GetPort() is 3: then the value is read as type 3 first, and a bool is widened to 1 or 0
        /// in the numeric form src_type asks for.
        /// </summary>
        private static object Read(ResultSet result_set, int row, int src_type, ConnectionSettings5 column)
        {
            object result;
            if (3 == column.GetPort())
            {
                object ov_v = result_set.GetTypedValue(row, 3);
                // A null under type 3 returns null at once and skips the src_type read.
                if (ov_v == null)
                {
                    result = null;
                    return result;
                }
                if (ov_v is bool)
                {
                    bool bool_v = (bool)ov_v;
                    switch (src_type)
                    {
                        case 3:
                            result = bool_v;
                            return result;
                        case 14:
                            result = (bool_v ? (byte)1 : (byte)0);
                            return result;
                        case 10:
                            result = (bool_v ? (short)1 : (short)0);
                            return result;
                        case 11:
                            result = (bool_v ? 1 : 0);
                            return result;
                        case 12:
                            result = (bool_v ? 1L : 0L);
                            return result;
                        case 15:
                            result = (bool_v ? 1f : 0f);
                            return result;
                        case 8:
                            result = (bool_v ? 1d : 0d);
                            return result;
                        // Codes 7 and 21 also receive a double, the same as code 8.
                        case 7:
                        case 21:
                            result = (bool_v ? 1d : 0d);
                            return result;
                    }
                }
            }
            // Reached for other columns, for non-bool values under type 3, and for any src_type
            // not in the switch. The value is then read again with src_type.
            result = result_set.GetTypedValue(row, src_type);
            return result;
        }

        private Encoding encoder;
        private Encoding decoder;
        private IFormatProvider provider;
        private OdbcErrorInfo state;
        private StringBuilder output_builder;
        private CharBuffer char_buffer;
        private ulong char_offset;
        private ulong length_limit;

        /// <summary>
        /// Sentinel that GetData returns on every failure path, distinct from any copy count since
        /// counts are never negative.
        /// </summary>
        public static readonly int NoTotalValue = (-10000);
        
        /// <summary>
        /// Growable char storage. Length counts the chars in use and Capacity is the array size.
        /// </summary>
        private sealed class CharBuffer
        {
            public CharBuffer(int initial_size)
            {
                Length = 0;
                Capacity = initial_size;
                Chars = new char[initial_size];
            }
            
            /// <summary>
            /// Only the in-use count is reset, and the old chars stay in the array.
            /// </summary>
            public void Reset()
            {
                Length = 0;
            }

            /// <summary>
            /// Doubles the array and keeps the old contents. The count passed to HandleOps.U is the
            /// old Capacity times two, which is the old array's size in bytes because each char
            /// takes two bytes. Going from 1024 to 2048 chars passes 2048.
            /// </summary>
            public unsafe void Grow()
            {
                char[] old_chars = Chars;
                int new_size = Capacity * 2;
                Chars = new char[new_size];
                fixed (char* old_buffer_fixed = old_chars)
                {
                    fixed (char* new_buffer_fixed = Chars)
                    {
                        HandleOps.U((byte*)new_buffer_fixed, (byte*)old_buffer_fixed, (Capacity * 2));
                    }
                }
                // Capacity is updated last because the byte count above depends on the old value.
                Capacity = new_size;
            }

            public char[] Chars;
            public int Capacity;
            public int Length;
        }
    }
}
