namespace reo230i {
    /// <summary>
    /// Most members hand the call straight to P; only DY and Cmm do extra work around it.
    /// </summary>
    sealed class jIG : jaz, jIK {
        public void Cmb(bool enabled) {
            P.Cmb(enabled);
        }

        public void CmG(bool enabled) {
            P.CmG(enabled);
        }

        public override void DY() {
            base.DY();
            P.DY();
        }

        public void Cmm(jaQ source) {
            // A zero lrp means nothing is pending, so a value of zero can never be flushed.
            bool noPending = lrp == 0L;

            if (!noPending) {
                lrn.o(lrp);
                g.M(lrp);
                P.CmW(lrp);
                P.g();
                // Resetting lrp to zero after the flush keeps a later Cmm call from replaying the
                // same value.
                lrp = 0L;
            }

            // P.Cmm runs only after any pending flush, so P receives the pending value before the
            // new source.
            P.Cmm(source);
        }

        public void Un(byte[] buffer, int offset, int count) {
            P.Un(buffer, offset, count);
        }

        public void jU(int value) {
            P.jU(value);
        }

        public void CmU(int value) {
            P.CmU(value);
        }

        public void CbD() {
            P.CbD();
        }

        public void CbZ() {
            P.CbZ();
        }

        public void Cmq(string text) {
            P.Cmq(text);
        }

        public void CmW(long position) {
            P.CmW(position);
        }
    }
}
