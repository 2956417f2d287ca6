/*
 * Keeps one text, read from the payload start up to the byte before the position v returns, and
 * returns it through p.
 */
namespace fpp220m {
    internal sealed class BCu : BCK {
        private string text;

        public override BwF SZ() {
            BwF type = Bwg.r;
            return type;
        }

        protected internal override byte[] gm(byte[] data, Bum context) {
            int start = 0;
            int end = this.v(data, start);
            text = W(data, start, end - start - 1);
            return data;
        }

        public string p() {
            return text;
        }
    }
}
