/*
 * Immutable pairing of a CHl and a CQt fixed at construction; U returns the CHl and d returns the
 * CQt.
 */
namespace ljo230d {
    public sealed class CHF {
        private readonly CHl first;
        private readonly CQt second;

        public CHF(CHl b, CQt c) {
            this.first = b;
            this.second = c;
        }

        public CHl U() {
            CHl value = this.first;
            return value;
        }

        public CQt d() {
            CQt value = this.second;
            return value;
        }
    }
}
