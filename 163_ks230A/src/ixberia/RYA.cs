/*
 * Forwards written bytes to an RHX target through G, passing false as the last argument for data
 * and true for the final zero-length call that ZX makes.
 */
namespace ixberia {
    using System;

    internal sealed class RYA : dcV {
        private RHX target;
        private bool closeTarget = false;

        public RYA(RHX writer, bool closeWriter) {
            target = writer;
            closeTarget = closeWriter;
        }

        public override void MI(int value) {
            // The cast keeps only the low eight bits, so a value of 0x1FF writes 0xFF.
            byte[] buffer = new byte[]{(byte)value};
            wM(buffer, 0, 1);
        }

        public override void wM(byte[] buffer, int offset, int count) {
            target.G(buffer, offset, count, false);
        }

        public override void ZX() {
            try {
                try {
                    target.G(IFc.efz, 0, 0, true);
                } catch (Exception error) {
                    throw new RIc(error);
                }
            } finally {
                // GY runs even if the final call throws, but only when closeWriter was true.
                if (closeTarget) {
                    target.GY();
                }

            }
        }
    }
}
