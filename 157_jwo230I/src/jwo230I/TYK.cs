/*
 * Passes every call through to the wrapped object A, except that Zw also resets the base class and
 * uFd first flushes a pending value held in d.
 */
namespace jwo230I {
    internal sealed class TYK : TYN, TYb {
        public void uFB(bool value) {
            this.A.uFB(value);
        }

        public void uFK(bool value) {
            this.A.uFK(value);
        }

        public override void Zw() {
            // The base class runs Zw before A does.
            base.Zw();
            this.A.Zw();
        }

        /// <summary>
        /// A nonzero d goes to kuc.t, s.f and A.uFT, then A.l runs and d is reset to 0, so that
        /// value is emitted once, ahead of the item. When d is 0, only the item is forwarded.
        /// </summary>
        public void uFd(TYU item) {
            var nothingPending = d == 0L;
            if (!nothingPending) {
                kuc.t(d);
                s.f(d);
                this.A.uFT(d);
                this.A.l();
                d = 0L;
            }

            this.A.uFd(item);
        }

        public void GN(byte[] buffer, int offset, int count) {
            this.A.GN(buffer, offset, count);
        }

        public void ro(int value) {
            this.A.ro(value);
        }

        public void uFo(int value) {
            this.A.uFo(value);
        }

        public void uFx() {
            this.A.uFx();
        }

        public void uFP() {
            this.A.uFP();
        }

        public void uFj(string text) {
            this.A.uFj(text);
        }

        public void uFT(long value) {
            this.A.uFT(value);
        }
    }
}
