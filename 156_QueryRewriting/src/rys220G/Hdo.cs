/*
 * Extends the HRJ sender with callbacks forwarded to djf when it is set, a reset of I, dje and H
 * before the HRJ reset, and a stricter check before sending. gJ goes on to HRJ.gJ only when
 * segments exist, H is empty and U of dje.T() is not positive. Otherwise it throws HdA 847, so
 * this message replaces HRJ's empty-record error.
 */
using rys220G;

namespace rys220G {
    internal partial class Hdo : HRJ, HdH, HRs {
        public override void Og(int code, string message) {
            if (djf != null) {
                djf.Og(code, message);
            }
        }

        public override void Qt(string message) {
            if (djf != null) {
                djf.Qt(message);
            }
        }

        public override void QE(string message) {
            if (djf != null) {
                djf.QE(message);
            }
        }

        public override void P(byte[] data, string name, string type, string value, bool[] flags) {
            if (djf != null) {
                djf.P(data, name, type, value, flags);
            }
        }

        public override void Ql(byte[] data) {
            if (djf != null) {
                djf.Ql(data);
            }
        }

        public void Ed(int code, string text, int number) {
            if (djf != null) {
                djf.Ed(code, text, number);
            }
        }

        private void ResetDocumentState() {
            I = 0;
            dje.Y();
            this.H.Clear();
        }

        public override int gy() {
            ResetDocumentState();
            return base.gy();
        }

        public override void gJ() {
            if (!(Y() != 0 && this.H.G() <= 0 && ((HRx)this).U(dje.T()) <= 0)) {
                throw new HdA(847, "Invalid document structure. Verify all open segments are closed and call EndIDoc before attempting this operation.");
            }
            base.gJ();
        }
    }
}
