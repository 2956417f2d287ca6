namespace cjo240E {
    /// <summary>
    /// Forwards writes to the sink with a false flag. mFF then makes one last empty call with the
    /// flag set to true.
    /// </summary>
    internal sealed class EoU : tbS {
        private RQE target;
        /// <summary>
        /// When true, mFF closes the sink in its finally block, even if the final call threw.
        /// </summary>
        private bool closeTarget = false;
        public EoU(RQE sink, bool ownsSink) {
            target = sink;
            closeTarget = ownsSink;
        }
        public override void IF(int value) {
            EoU self = this;
            byte[] buffer = new byte[1];
            // The cast keeps only the low 8 bits, so 256 is written as 0.
            buffer[0] = (byte)value;
            self.JK(buffer, 0, 1);
        }
        public override void JK(byte[] buffer, int offset, int count) {
            target.q(buffer, offset, count, false);
        }
        public override void mFF() {
            try {
                try {
                    // This is a zero-length final call. Any exception it raises is rethrown
                    // wrapped in EIJ.
                    target.q(tUJ.ehi, 0, 0, true);
                } catch (System.Exception error) {
                    throw new EIJ(error);
                }
            } finally {
                bool keepOpen = !closeTarget;
                if (!keepOpen) {
                    target.KG();
                }
            }
        }
    }
}
