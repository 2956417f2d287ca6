/*
 * Supplies shared string and byte constants for line endings, separators and empty values, plus a
 * tag that names the runtime's major version. NewLine is always CR LF, while LineSeparator and
 * LineSeparatorBytes follow Environment.NewLine. The static field initializers all run before the
 * static constructor body, and that body calls ConfigurationSettings.GetConfig and ignores any
 * exception it throws.
 */
using System;
using System.Configuration;
using System.Runtime;
using System.Data.Entity;
namespace SqlCommandTranslation {
    internal class EncodingConstants {
        public static byte[] EmptyBytes = new byte[0];
        public static char[] EmptyChars = @"".ToCharArray();
        public static string EmptyString = "";
        public static string CarriageReturn = Convert.ToString('\r');
        public static string LineFeed = Convert.ToString('\n');
        public static string Colon = Convert.ToString(':');
        public static string NewLine = CarriageReturn + LineFeed;
        public static byte[] CrBytes = new byte[] {13};
        public static byte[] LfBytes = new byte[] {10};
        public static byte[] SpaceBytes = new byte[] {32};
        public static byte[] TabBytes = new byte[] {9};
        public static byte[] CrLfBytes = new byte[] {13, 0xa};
        public static byte[] DoubleCrLfBytes = new byte[] {13, 0xa, 13, 0xa};
        public static string Backslash = Convert.ToString('\\');
        public static string LineSeparator = GetNewLine();
        /// <summary>
        /// EncodingHelper encodes this with the active default encoding, so the bytes depend on the
        /// platform's default code page.
        /// </summary>
        public static byte[] LineSeparatorBytes = EncodingHelper.GetDefaultBytes(GetNewLine());
        public static string RuntimeVersionTag = GetRuntimeTag();
        /// <summary>
        /// 環境の改行文字列を返します。
        /// </summary>
        public static string GetNewLine() {
            string _ =  Environment.NewLine;
            return _;
        }

        /// <summary>
        /// 実行中のランタイムのメジャーバージョンを含むタグを返します。
        /// </summary>
        public static string GetRuntimeTag() {
            // バージョン番号を吸出
            string verNum = "DN"+Environment.Version.Major;

            // On a runtime whose major version is 4, this yields "DN4".
            return verNum;
        }
        /// <summary>
        /// EncodingConstants クラスのスタティック初期化子。
        /// </summary>
        static EncodingConstants() {
            try {
                ConfigurationSettings.GetConfig("");
            } catch (Exception) {
            }
        }
    }
}
