/*
 * Implements sYb by forwarding each call to an sDs stream.
 */
using EvdeFen.Ck361B0C;

namespace sybeLio {
    internal class sDT : sYb {
        private sDs stream;

        public override void gn() {
            this.stream.u();
        }

        public override void gg() {
            this.stream.x();
        }

        public override void nj(int value) {
            this.stream.U(value);
        }

        public override int gp() {
            return this.stream.Q();
        }

        /// <summary>
        /// True when stream.Q() is above zero, the same value gp returns.
        /// </summary>
        public override bool gl() {
            return this.stream.Q() > 0;
        }

        /// <summary>
        /// A new buffer of count bytes is passed to stream.C and then discarded.
        /// </summary>
        public override void nb(int count) {
            byte[] buffer = new byte[count];
            this.stream.C(buffer, count);
        }

        public override int Hu(byte[] buffer, int offset, int count) {
            return this.stream.u(buffer, offset, count);
        }
    }
}
