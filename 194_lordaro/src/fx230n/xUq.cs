/*
 * Forwards bytes to an xGL writer as non-final chunks; ZR sends an empty final chunk and, when
 * requested at construction, then calls Su on the writer.
 */
namespace fx230n {
    internal sealed class xUq : bNa {

        private xGL target;

        private bool closeTarget = false;

        public xUq(xGL writer, bool closeWriter) {
            target = writer;
            this.closeTarget = closeWriter;
        }

        public override void XL(int value) {
            // Keeps only the low byte, so 300 is written as 44.
            this.YH(new byte[] {
                        ((byte)(value))}, 0, 1);
        }

        public override void YH(byte[] buffer, int offset, int count) {
            target.x(buffer, offset, count, false);
        }

        public override void ZR() {
            try {
                target.x(HKt.epm, 0, 0, true);
            } catch (System.Exception exc) {
                throw new xaR(exc);
            } finally {
                // Runs even when the final call throws, in which case that exception is rethrown
                // wrapped in xaR.
                if (closeTarget) {
                    target.Su();
                }
            }
        }
    }
}
