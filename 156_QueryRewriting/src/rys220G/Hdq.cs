/*
 * Forwards callbacks to djl when it is set, with Og going to Y and Qt to D, keeps a result EOL
 * value in g, and clears Q and p before the base reset.
 */
using rys220G;

namespace rys220G {
    internal partial class Hdq : HRl {
        public override void Og(int code, string message) {
            if (djl != null) {
                djl.Y(code, message);
            }
        }

        public override void Qt(string message) {
            if (djl != null) {
                djl.D(message);
            }
        }

        public override void QE(string message) {
            if (djl != null) {
                djl.QE(message);
            }
        }

        public override void P(byte[] data, string name, string type, string value, bool[] flags) {
            if (djl != null) {
                djl.P(data, name, type, value, flags);
            }
        }

        public int j() {
            return g;
        }

        /// <summary>
        /// Accepts only 0, 1 or 2 and returns 0. Any other value throws HdA 822 and leaves g
        /// unchanged.
        /// </summary>
        public int K(int eol) {
            if (eol < 0 || eol > 2) {
                throw new HdA(822, "Invalid EOL value for the result line .");
            }
            g = eol;
            return 0;
        }

        private void ResetResultState() {
            Q.gx();
            p.gx();
        }

        public override int gy() {
            ResetResultState();
            return base.gy();
        }

        /// <summary>
        /// ResultEOL reads g as text or sets it through K, so an out-of-range setting value throws
        /// as well.
        /// </summary>
        protected internal override string Qy(HdN setting) {
            if (setting.D("ResultEOL")) {
                if (setting.N()) {
                    return j() + "";
                }
                K(setting.b());
            } else {
                return base.Qy(setting);
            }
            return "";
        }
    }
}
