/*
 * Holds two segments and a 32-character buffer; the constructor calls W on each segment, first
 * then second.
 */
namespace QueryRewriting {
    internal class ScratchBuffers {
        private Segment firstSegment = new Segment();
        private Segment secondSegment = new Segment();
        private char[] charBuffer = new char[32];

        public ScratchBuffers() {
            this.firstSegment.W();
            this.secondSegment.W();
        }
    }
}
