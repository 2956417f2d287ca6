/*
 * Static helpers for native string buffers: measuring the length of null-terminated UCS-2, UCS-4,
 * single-byte and UTF-8 data, and converting between UTF-16, UTF-32 and UTF-8 one code point at a
 * time. WriteUCS4 writes a managed string into a fixed-size UCS-4 buffer. Any code points that do
 * not fit are returned in a separate byte array, and the returned byte count covers both parts.
 */
using System;
using System.Data.Common;
using System.Data.Odbc;

namespace ZenraRa
{
    sealed internal class OdbcEncoding
    {
        /// <summary>
        /// Byte widths of one UCS-2 and one UCS-4 unit. UTF8_VAR_MAX_SIZE matches the longest
        /// sequence handled below, six bytes.
        /// </summary>
        public const int UCS2_SIZE = 2;
        public const int UCS4_SIZE = 4;
        public const int UTF8_VAR_MAX_SIZE = 6;

        /// <summary>
        /// Three codepage values are treated as Unicode; any other value is not.
        /// </summary>
        public static bool IsUnicode(int codepage)
        {
            return codepage == -4 || codepage == -1 || codepage == -2;
        }
        public unsafe static int GetCharCountUCS4(IntPtr srcPtr)
        {
            char* src = (char*)srcPtr.ToPointer();
            // Steps two chars (four bytes) at a time until a zero 32-bit unit, then halves the
            // char distance to get the count of 32-bit units.
            while (*(uint*)src != 0)
            {
                src += 2;
            }
            return (int)((src - (char*)srcPtr.ToPointer()) / 2L);
        }
        public unsafe static int GetCharCountUCS2(IntPtr srcPtr)
        {
            char* src = (char*)srcPtr.ToPointer();
            while (*src != 0)
            {
                src++;
            }
            // Counts UTF-16 units before the zero unit, not code points, so a surrogate pair
            // counts as two.
            return (int)((src - (char*)srcPtr.ToPointer()) / 1L);
        }
        public unsafe static int GetCharCountUTF8(IntPtr lpszUTF8, int length)
        {
            return OdbcEncoding.GetCharCountUTF8((byte*)lpszUTF8.ToPointer(), length);
        }
        public unsafe static int GetCharCountUTF8(byte* lpszUTF8, int length)
        {
            int num = 0;
            int num2;
            byte* ptr;
            // A length of -3 scans up to the zero byte only; any other length also stops once the
            // scan position reaches length bytes.
            if (length == -3)
            {
                ptr = lpszUTF8;
                byte* ptr2 = ptr;
                byte b = *ptr2;
                while (b != 0)
                {
                    // The lead byte sets the sequence size: below 128 is one byte, and lead bytes
                    // from 192 up to 253 give 2 to 6 bytes. Bytes 128 to 191 or above 253 end the
                    // scan and return what has been counted so far.
                    if (b < 128)
                    {
                        num2 = 1;
                    }
                    else
                    {
                        if (b < 192 || b > 253)
                        {
                            return num;
                        }
                        if (b < 224)
                        {
                            num2 = 2;
                        }
                        else if (b < 240)
                        {
                            num2 = 3;
                        }
                        else if (b < 248)
                        {
                            num2 = 4;
                        }
                        else if (b < 252)
                        {
                            num2 = 5;
                        }
                        else
                        {
                            num2 = 6;
                        }
                    }
                    ptr2 += num2;
                    // The total is a sum of sequence sizes in bytes. For example, "A" followed by
                    // a lead byte 0xC3 gives 1 + 2 = 3.
                    num += num2;
                    b = *ptr2;
                }
            }
            else
            {
                ptr = lpszUTF8;
                byte* ptr3 = ptr;
                byte b2 = *ptr3;
                // The limit is checked only at lead bytes, so a sequence that starts inside the
                // limit is counted whole. With length 2, the bytes 'A' and 0xE2 give 1 + 3 = 4.
                while (b2 != 0 && ptr3 - ptr < length)
                {
                    if (b2 < 128)
                    {
                        num2 = 1;
                    }
                    else
                    {
                        if (b2 < 192 || b2 > 253)
                        {
                            return num;
                        }
                        if (b2 < 224)
                        {
                            num2 = 2;
                        }
                        else if (b2 < 240)
                        {
                            num2 = 3;
                        }
                        else if (b2 < 248)
                        {
                            num2 = 4;
                        }
                        else if (b2 < 252)
                        {
                            num2 = 5;
                        }
                        else
                        {
                            num2 = 6;
                        }
                    }
                    ptr3 += num2;
                    num += num2;
                    b2 = *ptr3;
                }
            }
            return num;
        }
        public unsafe static int GetCharCountA(IntPtr srcPtr)
        {
            byte* src = (byte*)srcPtr.ToPointer();
            while (*src != 0)
            {
                src++;
            }
            // Counts single bytes up to the zero terminator.
            return (int)((src - (byte*)srcPtr.ToPointer()) / 1L);
        }
        public unsafe static int WriteUCS4(string src, IntPtr targetPtr, int maximumBytes, out byte[] remained)
        {
            remained = null;
            int result2 = 0;
            // Reserves four bytes for the terminator and rounds the rest down to a multiple of
            // four. For example, maximumBytes 14 gives 10, then 8, which is room for two code
            // points.
            int num = maximumBytes - 4;
            if (num > 0)
            {
                int num2 = num % 4;
                if (num2 > 0)
                {
                    num -= num2;
                }
            }
            if (num < 0)
            {
                num = 0;
            }
            fixed (char* ptr = src)
            {
                int num4;
                int result;
                char* ptr4 = ptr;
                uint* ptrUtf = (uint*)targetPtr.ToPointer();
                uint* ptr5 = ptrUtf + num / 4;
                int num3;
                // Stops at the string's terminating char, or early when an unpaired high surrogate
                // makes the conversion return 0.
                for (; *ptr4 > '\0'; ptr4 += num3)
                {
                    if (ptrUtf < ptr5)
                    {
                        num3 = OdbcEncoding.UTF16_To_UTF32(ptr4, ptrUtf);
                        ptrUtf++;
                        result2++;
                    }
                    else
                    {
                        // Sized for the worst case, four bytes per remaining char, and trimmed to
                        // the actual count once the overflow loop ends.
                        remained = new byte[(src.Length - result2) * 4];
                        break;
                    }
                    if (num3 == 0)
                    {
                        break;
                    }
                }
                // The terminator goes right after the last written code point. A buffer under four
                // bytes gets neither data nor a terminator.
                if (maximumBytes >= 4)
                {
                    *(int*)ptrUtf = 0;
                }
                num4 = 0;
                if (remained != null)
                {
                    fixed (byte* ptr3 = remained)
                    {
                        ptrUtf = (uint*)ptr3;
                        while (*ptr4 != '\0')
                        {
                            char* ptr6 = ptr4;
                            ptr4 += (num3 = OdbcEncoding.UTF16_To_UTF32(ptr6, ptrUtf++));
                            result2++;
                            num4++;
                            if (num3 == 0)
                            {
                                break;
                            }
                        }
                    }
                }
                // The result counts code points written to the buffer and to remained together,
                // times four, and excludes the terminator.
                result = result2 * 4;
                if (remained != null && remained.Length > num4 * 4)
                {
                    Array.Resize<byte>(ref remained, num4 * 4);
                }
                return result;
            }
        }
        private unsafe static int UTF16_To_UTF32(char* ptrUtf16Data, uint* ptrUtf32Data)
        {
            char c = *ptrUtf16Data;
            // A high surrogate is combined only with a following low surrogate. For example, D83D
            // DE00 gives (0x3D << 10) + 0x200 + 0x10000 = 0x1F600, and two UTF-16 units are
            // consumed. Any other char, including a lone low surrogate, is copied as it is.
            if (c >= '\ud800' && c <= '\udbff')
            {
                char c2 = *(char*)((byte*)ptrUtf16Data + 2);
                if (c2 >= '\udc00' && c2 <= '\udfff')
                {
                    *ptrUtf32Data = (uint)((c2 & '\u03ff') + 65536 + ((c & 1023) << 10));
                    return 2;
                }
                // A high surrogate without a following low one writes nothing and returns 0, which
                // callers treat as the end of the input.
                return 0;
            }
            else
            {
                *ptrUtf32Data = c;
                return 1;
            }
        }
        private unsafe static int UTF32_To_UTF8(uint* lpwUTF32, byte* lpcUTF8)
        {
            int result = 0;
            uint num = *lpwUTF32;
            byte b;
            // Thresholds pick the sequence length and the marker bits of the lead byte. Values of
            // 2^31 and above return 0 and write nothing.
            if (num < 128u)
            {
                result = 1;
                b = 0;
            }
            else if (num < 2048u)
            {
                result = 2;
                b = 192;
            }
            else if (num < 65536u)
            {
                result = 3;
                b = 224;
            }
            else if (num < 2097152u)
            {
                result = 4;
                b = 240;
            }
            else if (num < 67108864u)
            {
                result = 5;
                b = 248;
            }
            else
            {
                if (num >= 2147483648u)
                {
                    return 0;
                }
                result = 6;
                b = 252;
            }
            // Continuation bytes are filled from the end, six bits each, and the leftover high
            // bits go into the lead byte. For example, 233 becomes 0xC3 0xA9.
            for (int num2 = result - 1; num2 > 0; num2--)
            {
                lpcUTF8[num2] = (byte)(num & 63u | 128u);
                num >>= 6;
            }
            *lpcUTF8 = (byte)(num | b);
            return result;
        }
    }

}
