/*
 * Forwards each call to the inner object X; vcZ first flushes any nonzero pending value jkn
 * through w, c and X, and fZ runs the base class's fZ before X's.
 */
using fbo230O.d5;

namespace fbo230O {
    internal sealed class wSQ : wyK, wSv {
        public void vcf(bool value) {
            this.X.vcf(value);
        }
        public void veY(bool value) {
            this.X.veY(value);
        }
        public override void fZ() {
            base.fZ();
            this.X.fZ();
        }
        public void vcZ(wyo item) {
            // Zero marks nothing pending; setting jkn back to zero after the flush stops a later
            // vcZ from sending the same value again.
            bool nothingPending = this.jkn == 0L;
            if (!nothingPending) {
                this.w.b(this.jkn);
                this.c.j(this.jkn);
                this.X.veu(this.jkn);
                this.X.j();
                this.jkn = 0L;
            }
            this.X.vcZ(item);
        }
        /// <summary>
        /// Buffer, offset and count pass to X unchanged.
        /// </summary>
        public void aI(byte[] buffer, int offset, int count) {
            this.X.aI(buffer, offset, count);
        }
        public void Ot(int value) {
            this.X.Ot(value);
        }
        public void vct(int value) {
            this.X.vct(value);
        }
        public void vcw() {
            this.X.vcw();
        }
        public void vcB() {
            this.X.vcB();
        }
        public void vev(string text) {
            this.X.vev(text);
        }
        public void veu(long value) {
            this.X.veu(value);
        }
    }
}
