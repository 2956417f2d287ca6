/*
 * Holds decoding state: a 256-byte buffer, a position that starts at -1, a finished flag set to
 * false, a charset name and two static mask fields.
 */
namespace SqlCommandTranslation {
    internal class Utf8Decoder {
        private byte[] buffer;
        private int position;
        public Utf8Decoder() {
            buffer = new byte[256];
            position = -1;
        }

        private string charset = "utf-8";
        private bool finished = false;
        public static byte[] EmptyBytes = new byte[0];
        private static byte leadByteMask = 0xc0;
        private static byte[] leadByteMasks = new byte[] {0xc0, 0xe0, 0xf0, 0xf8, 0xfc};
    }
}
