/*
 * Converts between integers, doubles, strings and byte arrays or unmanaged memory, with no state
 * of its own. The integer readers pass the first bytes of an array to EncodingHelper.c, then
 * FixShortOrder or FixIntOrder apply byte swapping when the order argument is 1. The ToBytes
 * methods do the same swapping with Array.Reverse. The pointer helpers copy bytes one at a time
 * with Marshal.ReadByte. The string helpers use UTF-16LE (Encoding.Unicode) when unicode is set
 * and EncodingHelper otherwise, and the trim helpers cut trailing spaces or NULs.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace QueryRewriting
{
    internal class ByteConverter
    {
        /// <summary>
        /// Exchanges the two bytes of a 16-bit value: 0x1234 gives 0x3412, because (0x1234 &amp;
        /// 255) &lt;&lt; 8 is 0x3400 and (0x1234 &gt;&gt; 8) &amp; 255 is 0x12. The final mask also
        /// drops the sign bits that the arithmetic shift brings in for negative input.
        /// </summary>
        private static short SwapBytes(short value)
        {
            return (short)((value & 255) << 8 | value >> 8 & 255);
        }

        /// <summary>
        /// Moves the low 16 bits to the top and the high 16 bits to the bottom, and byte-swaps each
        /// half unless keepHalves is set. For 0x11223344 the result is 0x44332211, a full reversal,
        /// when keepHalves is false, and 0x33441122, with only the halves exchanged, when it is
        /// true.
        /// </summary>
        private static int SwapInt(int value, bool keepHalves)
        {
            short low = keepHalves ? (short)value : SwapBytes((short)value);
            short high = keepHalves ? (short)(value >> 16) : SwapBytes((short)(value >> 16));
            return (low & 65535) << 16 | high & 65535;
        }

        /// <summary>
        /// Array.Reverse works in place, so the returned array is the same object that was passed
        /// in.
        /// </summary>
        private static byte[] Reverse(byte[] bytes, int index, int length)
        {
            Array.Reverse(bytes, index, length);
            return bytes;
        }

        public static short FixShortOrder(short value, int order, bool keep)
        {
            // Any order other than 1, or a set keep flag, returns the value unchanged.
            if (order == 1 && !keep)
            {
                return SwapBytes(value);
            }
            return value;
        }

        public static int FixIntOrder(int value, int order, bool keepHalves)
        {
            if (order == 1)
            {
                return SwapInt(value, keepHalves);
            }
            return value;
        }

        public static int ReadInt32(byte[] bytes, int order, bool keepHalves)
        {
            // Only offset 0 and count 4 are passed to EncodingHelper.c, so bytes past the fourth
            // are ignored; FixIntOrder then applies the swap rule.
            int value = EncodingHelper.c(bytes, 0, 4, true);
            return FixIntOrder(value, order, keepHalves);
        }

        public static int ReadInt16(byte[] bytes, int order, bool keep)
        {
            // The cast to short keeps only the low 16 bits before FixShortOrder applies the swap
            // rule.
            short value = (short)EncodingHelper.c(bytes, 0, 2, true);
            return FixShortOrder(value, order, keep);
        }

        public static int ReadByte(byte[] bytes)
        {
            return (byte)EncodingHelper.c(bytes, 0, 1, true);
        }

        public static double ReadDouble(byte[] bytes)
        {
            // BitConverter uses the machine's byte order and takes no order argument, so
            // ReadDouble and ToBytesDouble agree only between machines of the same endianness.
            return BitConverter.ToDouble(bytes, 0);
        }

        public static int ReadIntFromPointer(IntPtr pointer, int offset, int order, bool keepHalves)
        {
            byte[] bytes = new byte[4];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = Marshal.ReadByte(pointer, offset + i);
            }
            return ReadInt32(bytes, order, keepHalves);
        }

        public static char ReadCharFromPointer(IntPtr pointer, int offset, bool unicode)
        {
            // In the non-unicode case the byte is widened directly, so 0–255 map to U+0000–U+00FF
            // without any code page.
            if (!unicode)
            {
                return (char)Marshal.ReadByte(pointer, offset);
            }
            char result = '\0';
            byte[] bytes = new byte[2];
            bytes[0] = Marshal.ReadByte(pointer, offset);
            bytes[1] = Marshal.ReadByte(pointer, offset + 1);
            // The two bytes are decoded as one UTF-16LE unit; if decoding yields no characters,
            // the method returns '\0'.
            char[] chars = Encoding.Unicode.GetChars(bytes, 0, bytes.Length);
            if (chars.Length != 0)
            {
                result = chars[0];
            }
            return result;
        }

        public static IntPtr StringToUnmanaged(string text, bool unicode)
        {
            if (unicode)
            {
                // Both calls allocate COM task memory, which the caller must release with
                // Marshal.FreeCoTaskMem.
                return Marshal.StringToCoTaskMemUni(text);
            }
            return Marshal.StringToCoTaskMemAnsi(text);
        }

        public static string PtrToStringFixed(IntPtr pointer, int length, bool unicode)
        {
            if (unicode)
            {
                return Marshal.PtrToStringUni(pointer, length);
            }
            return Marshal.PtrToStringAnsi(pointer, length);
        }

        public static string ReadStringFromPointer(IntPtr pointer, int offset, int length, bool unicode)
        {
            // length counts bytes, not characters: in unicode mode 6 bytes give 3 characters. When
            // length is zero or less, the pointer is never read.
            if (length <= 0)
            {
                return "";
            }
            byte[] bytes = new byte[length];
            for (int i = 0; i < length; i++)
            {
                bytes[i] = Marshal.ReadByte(pointer, i + offset);
            }
            return BytesToString(bytes, 0, length, unicode);
        }

        public static byte[] ToBytesInt32(int value, int order, bool swapHalves)
        {
            byte[] bytes = new byte[4];
            StringUtil2.YW(value, bytes, 0, 4);
            if (order == 1)
            {
                // With order 1, bytes [A,B,C,D] become [D,C,B,A], and when swapHalves is set they
                // become [C,D,A,B].
                bytes = Reverse(bytes, 0, 4);
                if (swapHalves)
                {
                    bytes = Reverse(bytes, 0, 2);
                    bytes = Reverse(bytes, 2, 2);
                }
            }
            return bytes;
        }

        public static byte[] ToBytesInt16(short value, int order, bool keep)
        {
            byte[] bytes = new byte[2];
            StringUtil2.YW(value, bytes, 0, 2);
            if (order == 1 && !keep)
            {
                bytes = Reverse(bytes, 0, 2);
            }
            return bytes;
        }

        public static byte[] ToBytesDouble(double value)
        {
            return BitConverter.GetBytes(value);
        }

        public static byte[] StringToBytes(string text, bool unicode)
        {
            if (unicode)
            {
                return Encoding.Unicode.GetBytes(text);
            }
            return EncodingHelper.W(text);
        }

        public static string BytesToString(byte[] bytes, int index, int count, bool unicode)
        {
            if (unicode)
            {
                return Encoding.Unicode.GetString(bytes, index, count);
            }
            return EncodingHelper.W(bytes, index, count);
        }

        public static string BytesToTrimmedString(byte[] bytes, int index, int count, bool unicode)
        {
            string text = BytesToString(bytes, index, count, unicode);
            // Only the index of the first NUL is passed to StringHelper.Y, because of the break; a
            // string without NUL comes back as decoded.
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '\0')
                {
                    text = StringHelper.Y(text, 0, i);
                    break;
                }
            }
            return text;
        }

        public static int GetByteLength(string text, bool unicode)
        {
            // The non-unicode case counts one byte per character, so "abc" gives 3, or 6 in
            // unicode mode.
            int length = text.Length;
            if (unicode)
            {
                length *= 2;
            }
            return length;
        }

        public static string TrimRight(string text)
        {
            return text.TrimEnd();
        }

        public static byte[] TrimTrailingSpaceBytes(byte[] bytes)
        {
            return TrimTrailingSpaceCount(bytes, bytes.Length);
        }

        public static byte[] TrimTrailingSpaceCount(byte[] bytes, int length)
        {
            // Steps back over trailing 0x20 bytes: [0x41,0x20,0x20] with length 3 ends at length
            // 1, and an all-space array ends at 0.
            while (length > 0 && bytes[length - 1] == 32)
            {
                length--;
            }
            return ArrayHelper.N(bytes, 0, length);
        }

        public static byte[] TrimTrailingNullPairs(byte[] bytes, int length)
        {
            while (length > 0)
            {
                // Removes UTF-16LE spaces (0x20 0x00) two bytes at a time: 41 00 20 00 drops to
                // length 2, then stops because byte 0 is 0x41 and not 0x20.
                if (bytes[length - 1] != 0 || bytes[length - 2] != 32)
                {
                    break;
                }
                length -= 2;
            }
            return ArrayHelper.N(bytes, 0, length);
        }

        public static string BytesToStringTrimNull(byte[] bytes)
        {
            string text = EncodingHelper.E(bytes);
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '\0')
                {
                    text = StringHelper.Y(text, 0, i);
                    break;
                }
            }
            return text;
        }

        public static byte[] GetBytesFromBuffer(Segment buffer)
        {
            return EncodingHelper.H(buffer.R());
        }

        public static int ReadBigEndianInt32(byte[] bytes, int offset)
        {
            // Reads big-endian whatever the machine order: 00 00 01 02 gives 258. A first byte of
            // 0x80 or above gives a negative result.
            return bytes[offset] << 24 | bytes[offset + 1] << 16 | bytes[offset + 2] << 8 | bytes[offset + 3];
        }
    }
}
