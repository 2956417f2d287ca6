/*
 * Static helpers that measure zero-terminated or length-bounded native strings and convert .NET
 * UTF-16 text into 4-byte units in native buffers. The length routines walk raw pointers until a
 * zero unit, so callers must pass memory that holds a terminator or a valid bound. WriteUCS4 fills
 * the caller's buffer as far as it fits, returns the rest in a managed byte array, and uses
 * UTF16_To_UTF32 for each code point. UTF32_To_UTF8 encodes a single code point into 1 to 6 bytes.
 */
using System;

namespace ZenraRa
{
    internal sealed class OdbcEncoding
    {
        public const int UCS2_SIZE = 2;
        public const int UCS4_SIZE = 4;
        public const int UTF8_VAR_MAX_SIZE = 6;
        
        public static bool IsUnicode(int codepage)
        {
            // True only for codepages -4, -1 and -2.
            bool ret = (codepage == -4) || (codepage == -1) || (codepage == -2);
            return ret;
        }
        
        /// <summary>
        /// Counts 4-byte units before the first zero unit, not bytes: three units followed by a
        /// zero give 3.
        /// </summary>
        public unsafe static int GetCharCountUCS4(IntPtr srcPtr)
        {
            uint* s = (uint*)(void*)srcPtr;

            while (*s != 0)
            {
                s++;
            }
            int ret = (int)(s - (uint*)(void*)srcPtr);
            return ret;
        }

        /// <summary>
        /// Counts 2-byte units before a zero unit, so a surrogate pair counts as 2.
        /// </summary>
        public unsafe static int GetCharCountUCS2(IntPtr srcPtr)
        {
            ushort* s = (ushort*)(void*)srcPtr;

            while (*s != '\0')
            {
                s++;
            }
            int ret = (int)(s - (ushort*)(void*)srcPtr);
            return ret;
        }

        public unsafe static int GetCharCountUTF8(IntPtr lpszUTF8, int length)
        {
            int ret = GetCharCountUTF8((byte*)lpszUTF8.ToPointer(), length);
            return ret;
        }
        
        /// <summary>
        /// cch adds each sequence's size, so the result is a byte count: "é" encoded as C3 A9
        /// yields 2. The lead byte alone sets the size: below 128 one byte, 192–223 two, 224–239
        /// three, 240–247 four, 248–251 five and 252–253 six. Continuation bytes are skipped
        /// unchecked, and a lead byte in 128–191 or 254–255 ends the scan with the count so far.
        /// </summary>
        public unsafe static int GetCharCountUTF8(byte* lpszUTF8, int length)
        {
            int cch = 0;
            int size = 0;
            byte* next, p;
            next = p = lpszUTF8;
            // A length of -3 selects zero-terminated scanning with no bound.
            if (0xFFFFFFFD == (uint)length)
            {
                byte c = *next;

                while (c != '\0')
                {
                    if (c < 128)
                        size = 1;
                    else if (c < 192 || c > 253)
                        return cch;
                    else if (c < 224)
                        size = 2;
                    else if ((c) < 240)
                        size = 3;
                    else if (c < 248)
                        size = 4;
                    else if (c < 252)
                        size = 5;
                    else
                        size = 6;

                    next += size;
                    cch += size;

                    c = *next;
                }
            }
            else
            {
                byte c = *next;

                // The bound is tested only before each lead byte, so a sequence that starts inside
                // it is counted whole: length 1 over C3 A9 returns 2.
                while (c != '\0' && ((next - p) < length))
                {
                    if (c < 128)
                        size = 1;
                    else if (c < 192 || c > 253)
                        return cch;
                    else if (c < 224)
                        size = 2;
                    else if ((c) < 240)
                        size = 3;
                    else if (c < 248)
                        size = 4;
                    else if (c < 252)
                        size = 5;
                    else
                        size = 6;

                    next += size;
                    cch += size;

                    c = *next;
                }
            }
            return cch;
        }

        /// <summary>
        /// Counts single bytes before the first zero byte.
        /// </summary>
        public unsafe static int GetCharCountA(IntPtr srcPtr)
        {
            byte* s = (byte*)(void*)srcPtr;

            while (*s != 0)
            {
                s++;
            }
            int ret = (int)(s - (byte*)(void*)srcPtr);
            return ret;
        }

        /// <summary>
        /// Returns r*4, the byte size of every code point converted, whether written to targetPtr
        /// or placed in remained, not counting the terminator.
        /// </summary>
        public unsafe static int WriteUCS4(string src, IntPtr targetPtr, int maximumBytes, out byte[] remained)
        {
            remained = null;
            int r = 0;
            // Four bytes are reserved for the terminator and the rest is rounded down to whole
            // units. For example, maximumBytes 18 leaves 14, then 12, which is room for 3 code
            // points; anything below 4 leaves 0.
            int maximumChars = maximumBytes - UCS4_SIZE;

            if (maximumChars > 0)
            {
                int remainder = maximumChars % UCS4_SIZE;

                if (remainder > 0)
                {
                    maximumChars -= remainder;
                }
            }

            if (maximumChars < 0)
            {
                maximumChars = 0;
            }

            fixed (char* pSrc = src)
            {
                ushort* ptrUtf16Data = (ushort*)pSrc;
                uint* ptrUtf32Data = (uint*)(void*)targetPtr;
                uint* maxBuf = ptrUtf32Data + maximumChars / UCS4_SIZE;

                // Stops at the string's terminating null or an embedded zero char, and also when a
                // high surrogate lacks its low partner (charCnt 0).
                while (*ptrUtf16Data > 0)
                {
                    int charCnt;

                    if (ptrUtf32Data < maxBuf)
                    {
                        charCnt = UTF16_To_UTF32(ptrUtf16Data, ptrUtf32Data);
                        ptrUtf32Data += 1;
                        ++r;
                    }
                    else
                    {
                        // Sized from the UTF-16 units left, which is at least the number of code
                        // points left, so it is trimmed to n*4 afterwards.
                        remained = new byte[(src.Length - r) * 4];
                        break;
                    }

                    if (charCnt == 0)
                    {
                        break;
                    }

                    ptrUtf16Data += charCnt;
                }

                // The terminator goes right after the last written unit, inside the reserved 4
                // bytes; with maximumBytes below 4 no terminator is written.
                if (maximumBytes >= UCS4_SIZE)
                {
                    *ptrUtf32Data = 0;
                }

                int n = 0;

                if (remained != null)
                {
                    fixed (byte* pRemained = remained)
                    {
                        uint* ptrUtf32RemainedData = (uint*)pRemained;

                        while (*ptrUtf16Data > 0)
                        {
                            int charCnt = UTF16_To_UTF32(ptrUtf16Data, ptrUtf32RemainedData++);
                            ++r;
                            ++n;

                            if (charCnt == 0)
                            {
                                break;
                            }

                            ptrUtf16Data += charCnt;
                        }
                    }
                }

                int count = r * 4;

                if ((remained != null) && (remained.Length > (n * 4)))
                {
                    Array.Resize(ref remained, n * 4);
                }
                
                return count;
            }
        }

        /// <summary>
        /// Returns the UTF-16 units consumed. A unit that is not a high surrogate gives 1,
        /// including a lone low surrogate, which is copied as is. A valid pair gives 2, and a high
        /// surrogate without a following low one gives 0 with nothing written. Example: D83D DE00
        /// gives (0x3D &lt;&lt; 10) + 0x200 + 0x10000 = 0x1F600.
        /// </summary>
        private unsafe static int UTF16_To_UTF32(ushort* ptrUtf16Data, uint* ptrUtf32Data)
        {
            ushort u1 = *ptrUtf16Data;

            if ((u1 >= 0xD800) && (u1 <= 0xDBFF))
            {
                // At the end of a string this reads the terminator, which fails the low-surrogate
                // test.
                ushort u2 = *(ushort*)(ptrUtf16Data + 1);

                if ((u2 >= 0xDC00) && (u2 <= 0xDFFF))
                {
                    *ptrUtf32Data = (uint)((u2 & 0x3FF) + (((u1 & 0x3FF) << 10) + 0x10000));
                    return 2;
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                *ptrUtf32Data = u1;
                return 1;
            }
        }
        
        /// <summary>
        /// Writes 1 to 6 bytes for one code point and returns the count, or returns 0 with nothing
        /// written for values from 0x80000000 up.
        /// </summary>
        private unsafe static int UTF32_To_UTF8(uint* lpwUTF32, byte* lpcUTF8)
        {
            int retSize = 0;
            byte b;
            uint w = *lpwUTF32;
            if (w < 0x80)
            {
                retSize = 1;
                b = 0;
            }
            else if (w < 0x800)
            {
                retSize = 2;
                b = 0xC0;
            }
            else if (w < 0x10000)
            {
                retSize = 3;
                b = 0xE0;
            }
            else if (w < 0x200000)
            {
                retSize = 4;
                b = 0xF0;
            }
            else if (w < 0x4000000)
            {
                retSize = 5;
                b = 0xF8;
            }
            else if (w < 0x80000000)
            {
                retSize = 6;
                b = 0xFC;
            }
            else
                return 0;

            // Continuation bytes are filled from the end, six bits each, and then the lead byte
            // takes the leftover bits with the size marker b: 0xE9 gives A9 and then C3.
            for (int i = retSize - 1; i > 0; i--)
            {
                lpcUTF8[i] = (byte)(0xff & ((w & 0x3F) | 0x80));
                w >>= 6;
            }
            *lpcUTF8 = (byte)(0xff & (w | b));
            return retSize;
        }
    }
}
