/*
 * Row source reporting a count fixed at construction; GetCount returns it unchanged, including
 * zero or negatives.
 */
namespace QueryRewriting {
    internal sealed class FixedRowSource : RowSource {
        private int count = 0;

        public FixedRowSource(int count) {
            this.count = count;
        }

        public override int GetCount() {
            int result = this.count;
            return result;
        }
    }
}
