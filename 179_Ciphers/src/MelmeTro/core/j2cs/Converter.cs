/*
 * Static helpers that mirror common Java string, array and byte-order utilities in C#. They cover
 * null-safe defaults, bounded array copies, joining and splitting strings, ordinal and culture
 * comparisons, and conversions between integers and big- or little-endian byte arrays. The static
 * constructor fills the encoding-name fields before it builds the two byte-array fields, because
 * GetPlatformBytes reads those names. Most methods are independent, but the byte converters pair
 * up: IntToBytes reverses BytesToLong, and LittleEndianIntToBytes reverses
 * LittleEndianBytesToLong.
 */
using System;
using System.Globalization;
using System.Text;
using Ciphers;

namespace MelmeTro.core.j2cs
{
public class Converter : Constant
{
    internal static string SeparatorText;
    internal static string EmptyValue;
    internal static string DefaultEncodingName;
    internal static string FallbackEncodingName;
    internal static string ReferenceTicks;
    internal static string ReferenceKey;
    internal static string ActiveValue;
    internal static string EncodingName;
    internal static byte[] Utf8Bytes;
    internal static byte[] PlatformBytes;

    /// <summary>
    /// ResourceProvider.RegisterResourceResolver runs before any decoding call. DefaultEncodingName
    /// and FallbackEncodingName must be assigned before the last two lines, since GetPlatformBytes
    /// picks one of them to encode. ActiveValue starts as EmptyValue and EncodingName starts as
    /// DefaultEncodingName.
    /// </summary>
    static Converter() {
        ResourceProvider.RegisterResourceResolver();
        SeparatorText = EncodedRecord.DecodeString(null, 2130590399, 5, 12);
        EmptyValue = STRING0;
        DefaultEncodingName = CertificateSlot.ResolveString(5L, 3, 417223841);
        FallbackEncodingName = StringDecoder.DecodeString(657490844, typeof(CipherSettings), 1);
        ReferenceTicks = ConfigWriter.DecodeString(1221375229, 6L, 2);
        ReferenceKey = StringTable.DecodeString(1115151938, 2, null);
        ActiveValue = EmptyValue;
        EncodingName = DefaultEncodingName;
        Utf8Bytes = GetPlatformBytes(SecureBlobLoader.DecodeString(4, 1889559914, '\u007F'));
        PlatformBytes = GetPlatformBytes(StringDecoder.DecodeString(657490789, typeof(SymmetricCipherBase), 7));
    }

    public static long GetCurrentTimeSeconds() {
        // Milliseconds are divided down to whole seconds, and the mask keeps only the low 32 bits,
        // so the result always lies in 0..4294967295.
        long l = GeneralHelpers.GetUnixTimeMilliseconds() / 1000L & 4294967295L;
        return l;
    }

    public static string GetNormalizedString(string value) {
        string string_1;
        if (value != null) {
            string_1 = value;
        } else {
            string_1 = STRING0;
        }
        return string_1;
    }

    /// <summary>
    /// A non-null array is returned as the same reference, not a copy; only null is replaced by
    /// BYTE0.
    /// </summary>
    public static byte[] GetNormalizedRef(byte[] value) {
        byte[] byte_1;
        if (value != null) {
            byte_1 = value;
        } else {
            byte_1 = BYTE0;
        }
        return byte_1;
    }

    public static string GetNormalizedRef(string value) {
        string string_1;
        if (value != null) {
            string_1 = value;
        } else {
            string_1 = STRING0;
        }
        return string_1;
    }

    /// <summary>
    /// Unlike GetNormalizedRef, a non-null input comes back as a new array, so later writes to it
    /// do not reach the caller's array.
    /// </summary>
    public static byte[] GetNormalizedCopy(byte[] value) {
        byte[] byte_1;
        if (value != null) {
            byte_1 = copyOfRange(
                value, 0, value.Length);
        } else {
            byte_1 = BYTE0;
        }
        return byte_1;
    }

    /// <summary>
    /// The range is clamped rather than rejected. For length 10, offset 8 and length 5, the length
    /// shrinks to 2 and bytes 8..9 are copied. A negative offset becomes 0 and a negative length
    /// becomes 0.
    /// </summary>
    public static byte[] GetNormalizedCopy(byte[] value, int offset, int length) {
        byte[] byte_1;
        if (value != null) {
            if (offset < 0) {
                offset = 0;
            }
            if (offset > value.Length) {
                offset = value.Length;
            }
            if (length < 0) {
                length = 0;
            }
            if (offset + length > value.Length) {
                length = value.Length - offset;
            }
            byte_1 = copyOfRange(value, offset, length);
        } else {
            byte_1 = BYTE0;
        }
        return byte_1;
    }

    /// <summary>
    /// There are no bounds checks here, so Array.Copy throws on a bad range; GetNormalizedCopy
    /// clamps its arguments before calling.
    /// </summary>
    private static byte[] copyOfRange(byte[] b, int offset, int length) {
        byte[] ab = new byte[length];
        Array.Copy(b, offset, ab, 0, length);
        return ab as byte[];
    }

    /// <summary>
    /// This moves val up to the next multiple of modulus. For example, 10 and 4 give 10 % 4 = 2,
    /// then 10 + (4 - 2) = 12. A modulus of zero throws DivideByZeroException.
    /// </summary>
    public static int Round(int val, int modulus) {
        int j = val + (modulus - val % modulus);
        return j;
    }

    public static string Join(string separator, string[] values) {
        return Join(separator, values, 0,
            values != null ? values.Length : 0) as string;
    }

    public static string Join(string separator, string[] values, int offset, int length) {
        string result;

        if (values != null) {
            // After this line, length holds the exclusive end index, not a count. For 5 values,
            // offset 1 and length 10, the end becomes 1 + min(10, 4) = 5, so values 1..4 are
            // joined.
            length = offset + Math.Min(length, values.Length - offset);
            int start = offset;
            ByteBuffer stringbuffer = new ByteBuffer();

            while (offset < length) {
                // The separator goes before every item except the first one in the range.
                if (offset != start) {
                    stringbuffer.Append(separator);
                }

                stringbuffer.Append(values[offset]);
                offset++;
            }

            result = stringbuffer.ToString();
        } else {
            result = STRING0;
        }

        return result;
    }

    /// <summary>
    /// Every character of delims is a separate delimiter, and cb marks where the current piece
    /// starts. With "a, ,b", delimiter "," and trimming on, the pieces are "a", "" and "b". The
    /// empty middle piece is kept only when returnEmptyTokens is true. If str ends with a
    /// delimiter, cb reaches the end, so no trailing empty token is added.
    /// </summary>
    public static string[] Split(string str, string delims, bool trimWhiteSpaces, bool returnEmptyTokens) {
        string[] as1;
        if (str != null) {
            if (str.Length != 0)
            {
                char[] ac = str.ToCharArray();
                char[] ac1 = delims.ToCharArray();
                JavaVector vector = new JavaVector();
                int cb = 0;

                for (int i = 0; i < ac.Length; i++) {
                    for (int j = 0; j < ac1.Length; j++) {
                        if (ac[i] == ac1[j]) {
                            int k = cb, l = i;
                            if (trimWhiteSpaces) {
                                // Trimming only moves the k and l bounds inward, so the substring
                                // is taken once after both ends are settled.
                                while (k < l && Char.IsWhiteSpace(ac[k])) {
                                    k++;
                                }
                                while (l > k && Char.IsWhiteSpace(ac[l - 1])) {
                                    l--;
                                }
                            }
                            if (k != l || returnEmptyTokens) {
                                vector.Add(GetSubstring(str, k, l));
                            }
                            cb = i + 1;
                            break;
                        }
                    }
                }

                // The text after the last separator is trimmed and kept or dropped like the earlier
                // pieces.
                if (cb < ac.Length) {
                    string last = GetSubstring(str, cb);
                    if (trimWhiteSpaces) {
                        last = last.Trim();
                    }
                    if (last.Length != 0 || returnEmptyTokens) {
                        vector.Add(last);
                    }
                }

                as1 = (String[])vector.ToArray(typeof(String));
            } else {
                as1 = new string[0];
            }
        } else {
            as1 = new string[0];
        }

        return as1;
    }

    public static string[] Split(string str, string delims, bool trimWhiteSpaces) {
        return Split(str, delims, trimWhiteSpaces, false) as string[];
    }

    public static string[] Split(string str, string delims) {
        return Split(str, delims, false) as string[];
    }

    /// <summary>
    /// Equals is called on obj, so a null obj throws; a null entry in objs is simply not matched.
    /// The first matching position is returned.
    /// </summary>
    public static int IndexOf(object[] objs, object obj) {
        for (int i = 0; i < objs.Length; i++) {
            if (!obj.Equals(objs[i])) {
                continue;
            }
            return i;
        }

        return -1;
    }

    public static bool Contains(object[] objs, object obj) {
        return IndexOf(objs, obj) >= 0;
    }

    /// <summary>
    /// objs2 is searched only when obj is not found in objs1.
    /// </summary>
    public static bool Match(object[] objs1, object[] objs2, object obj) {
        bool flag;
        if (Contains(objs1, obj)) {
            flag = true;
        } else {
            flag = Contains(objs2, obj);
        }
        return flag;
    }

    /// <summary>
    /// Casing uses the current culture. An empty input throws, because the first substring asks for
    /// one character.
    /// </summary>
    public static string GetFirstToUpper(string input) {
        string s = GetSubstring(input, 0, 1);
        s = s.ToUpper();
        s = s + GetSubstring(input, 1);
        return s;
    }

    public static long ParseNumber(string number) {
        return ParseNumber(number, 10);
    }

    public static long ParseNumber(string number, int radix) {
        // Radix 16 selects hexadecimal parsing, which takes no "0x" prefix. Any other radix is
        // parsed as a decimal integer, not in that radix.
        return Int64.Parse(number, radix == 16 ? NumberStyles.HexNumber : NumberStyles.Integer);
    }

    public static char GetCharAt(ByteBuffer strbuf, int beginIndex) {
        return strbuf.CharAt(beginIndex);
    }

    /// <summary>
    /// The Java-style begin and end indices become a start and a length, so 2 and 5 give three
    /// characters starting at 2.
    /// </summary>
    public static string GetSubstring(ByteBuffer strBuf, int beginIndex, int endIndex) {
        return strBuf.Substring(beginIndex, endIndex - beginIndex);
    }

    public static string GetSubstring(ByteBuffer strBuf, int beginIndex) {
        return GetSubstring(strBuf, beginIndex, strBuf.Length);
    }

    public static string GetSubstring(string str, int beginIndex) {
        return str.Substring(beginIndex);
    }

    public static string GetSubstring(string str, int beginIndex, int endIndex) {
        return str.Substring(beginIndex, endIndex - beginIndex);
    }

    public static bool GetEqualsIgnoreCase(string str1, string str2) {
        return GetCompareToIgnoreCase(str1, str2) == 0;
    }

    /// <summary>
    /// String.Compare without options is culture-sensitive, while the ignore-case variant below
    /// compares ordinally.
    /// </summary>
    public static int GetCompareTo(string str1, string str2) {
        return String.Compare(str1, str2);
    }

    public static int GetCompareToIgnoreCase(string str1, string str2) {
        return String.Compare(str1, str2, StringComparison.OrdinalIgnoreCase);
    }

    internal static Encoding GetDefaultEncoding() {
        return Encoding.GetEncoding(0);
    }

    /// <summary>
    /// A null or empty encoding name falls back to GetUtf8Bytes, which encodes with the encoding
    /// returned for code page 0.
    /// </summary>
    internal static byte[] GetBytesWithEncoding(string b, string c) {
        byte[] ab;

        if (c != null && c.Length != 0) {
            ab = Encoding.GetEncoding(c).GetBytes(b);
        } else {
            ab = GetUtf8Bytes(b);
        }

        return ab;
    }

    internal static byte[] GetUtf8Bytes(string b) {
        byte[] ac = GetDefaultEncoding().GetBytes(b);
        return ac;
    }

    internal static byte[] GetPlatformBytes(string b) {
        byte[] ab;
        // Windows CE uses DefaultEncodingName, and every other platform uses FallbackEncodingName.
        if (Environment.OSVersion.Platform != PlatformID.WinCE) {
            ab = GetBytesWithEncoding(b, FallbackEncodingName);
        } else {
            ab = GetBytesWithEncoding(b, DefaultEncodingName);
        }

        return ab;
    }

    public static short BytesToInt16(byte[] bytes, int offset) {
        // The cast keeps only the low 16 bits, so the bytes FF FE give 0xFFFE and then -2.
        return (short)BytesToLong(bytes, offset, 2);
    }

    public static short BytesToInt16(byte[] bytes) {
        return BytesToInt16(bytes, 0);
    }

    public static int BytesToInt32(byte[] bytes, int offset) {
        return (int)BytesToLong(bytes, offset, 4);
    }

    public static int BytesToInt32(byte[] bytes) {
        return BytesToInt32(bytes, 0);
    }

    public static long BytesToInt64(byte[] bytes, int offset) {
        return BytesToLong(bytes, offset, 8);
    }

    public static long BytesToInt64(byte[] bytes) {
        return BytesToInt64(bytes, 0);
    }

    /// <summary>
    /// This reads big-endian: the bytes 01 02 give 0x0102 = 258. Reading stops at the array end, so
    /// a short array yields a value built only from the bytes that exist.
    /// </summary>
    public static long BytesToLong(byte[] bytes, int offset, int length) {
        long l = 0L;

        while (length > 0 && offset < bytes.Length) {
            l = (l << 8) | (bytes[offset++] & 0xFF);
            length--;
        }

        return l;
    }

    public static long LittleEndianBytesToLong(byte[] bytes, int offset, int length) {
        long l = 0L;

        // This reads from the last byte of the range backward, so 01 02 give 0x0201 = 513. If the
        // range runs past the array end at the start, the loop never runs and the result is 0.
        while (length > 0 && (offset + length) <= bytes.Length) {
            l = (l << 8) | (bytes[offset + length - 1] & 0xFF);
            length--;
        }

        return l;
    }

    public static byte[] Int16ToBytes(short uint16) {
        return LongToBytes(uint16, 2) as byte[];
    }

    public static byte[] Int32ToBytes(int uint32) {
        return LongToBytes(uint32, 4);
    }

    public static byte[] Int64ToBytes(long uint64) {
        return LongToBytes(uint64, 8) as byte[];
    }

    public static byte[] LongToBytes(long uinteger, int length) {
        byte[] ab;
        IntToBytes(uinteger, ab = new byte[length], 0, length);
        return ab;
    }

    public static byte[] LittleEndianLongToBytes(long uinteger, int length) {
        byte[] ab;
        LittleEndianIntToBytes(uinteger, ab = new byte[length], 0, length);
        return ab as byte[];
    }

    public static void Int16ToBytes(short uint16, byte[] bytes, int offset) {
        IntToBytes(uint16, bytes, offset, 2);
    }

    public static void Int32ToBytes(int uint32, byte[] bytes, int offset) {
        IntToBytes(uint32, bytes, offset, 4);
    }

    public static void Int64ToBytes(long uint64, byte[] bytes, int offset) {
        IntToBytes(uint64, bytes, offset, 8);
    }

    /// <summary>
    /// The low byte goes to the last position, so 258 with length 2 writes 01 02. Bytes above
    /// length are dropped.
    /// </summary>
    public static void IntToBytes(long uinteger, byte[] bytes, int offset, int length) {
        int i = offset + length - 1;
        while (i >= offset) {
            bytes[i] = (byte)(uinteger & 0xFF);
            i--;
            uinteger >>= 8;
        }
    }

    /// <summary>
    /// The low byte goes to the first position, so 258 with length 2 writes 02 01.
    /// </summary>
    public static void LittleEndianIntToBytes(long uinteger, byte[] bytes, int offset, int length) {
        int i = offset;
        int j = offset + length - 1;
        while (i <= j) {
            bytes[i] = (byte)(uinteger & 0xFF);
            i++;
            uinteger >>= 8;
        }
    }

    public static string Join(string[] strs, string delim) {
        ByteBuffer stringbuffer = new ByteBuffer();

        for (int i = 0; i < strs.Length; i++) {
            // Each item except the last gets delim appended, and the last gets STRING0. A null
            // strs throws.
            stringbuffer.Append(strs[i] + (i < strs.Length - 1 ? delim : STRING0));
        }

        return stringbuffer.ToString();
    }
}
}
