/*
 * Extends lyc with h, which writes a string as its UTF-8 bytes followed by a zero byte, the
 * C-string form lND uses for names.
 */
namespace dgp220H {

    /// <summary>
    /// Overwrite writeCString(String str) for encoding string.
    /// </summary>
    internal sealed class lNi : lyc {
        public lNi() {
        }

        public lNi(int size) : base(size) {
        }

        public void h(string s) {
            byte[] strBytes = G(s);
            yt(strBytes);
            yA(0);
        }

        static internal byte[] G(string v) {
            byte[] tmp_byteStrBytes = aKX.S(v, "utf-8");

            return tmp_byteStrBytes;
        }
    }
}
