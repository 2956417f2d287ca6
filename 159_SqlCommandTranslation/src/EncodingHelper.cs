/*
 * Adds encoding helpers and case-insensitive comparison helpers to EncodingConstants. Text becomes
 * bytes through a named charset; when the name is null or empty, it uses the encoding for code
 * page 0, which .NET maps to the platform default. Static fields initialize in textual order, so
 * the charset names are set before the certificate marker bytes that use them.
 */
using System;
using System.Security.Cryptography;
using System.Text;
namespace SqlCommandTranslation {
    internal class EncodingHelper : EncodingConstants {
        public static bool AreEqualIgnoreCase(string first, string second) {
            bool _ =  EncodingHelper.CompareIgnoreCase(first, second) == 0;
            return _;
        }

        public static int CompareIgnoreCase(string first, string second) {
            // The comparison is ordinal and culture-independent and ignores case, so "select" and
            // "SELECT" compare as 0.
            int _ =  String.Compare(first, second, StringComparison.OrdinalIgnoreCase);
            return _;
        }

        internal static Encoding GetActiveEncoding() {
            Encoding _ =  Encoding.GetEncoding(0);
            return _;
        }

        internal static byte[] GetBytesWithCharset(string text, string charset) {
            byte[] _;
            if ((charset == null) || (charset.Length == 0)) {
                _ = GetDefaultBytes(text);
            } else {
                // An unknown charset name makes Encoding.GetEncoding throw ArgumentException.
                _ = Encoding.GetEncoding(charset).GetBytes(text);
            }

            return _;
        }

        internal static byte[] GetDefaultBytes(string text) {
            byte[] _ =  GetActiveEncoding().GetBytes(text);
            return _;
        }

        internal static byte[] GetPlatformBytes(string text) {
            byte[] _;
            // Windows CE uses US-ASCII; every other platform uses ISO-8859-1.
            if (Environment.OSVersion.Platform == PlatformID.WinCE) {
                _ = GetBytesWithCharset(text, AsciiCharset);
            } else {
                _ = GetBytesWithCharset(text, Latin1Charset);
            }

            return _;
        }
        internal static string Utf8Charset = "UTF-8";
        internal static string EmptyCharset = EncodingConstants.EmptyString;
        internal static string AsciiCharset = "US-ASCII";
        internal static string Latin1Charset = "ISO-8859-1";
        internal static string Iso2022JpCharset = "ISO-2022-JP";
        internal static string ShiftJisCharset = "SJIS";
        internal static string DefaultCharset = EmptyCharset;
        internal static string DefaultAsciiCharset = AsciiCharset;
        /// <summary>
        /// If these moved above AsciiCharset or Latin1Charset, GetPlatformBytes would see a null
        /// charset and fall back to the default encoding.
        /// </summary>
        internal static byte[] BeginCertificateBytes = GetPlatformBytes("-----BEGIN CERTIFICATE-----");
        internal static byte[] EndCertificateBytes = GetPlatformBytes("-----END CERTIFICATE-----");
    }
}
