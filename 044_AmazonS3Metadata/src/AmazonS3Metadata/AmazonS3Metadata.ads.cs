/*
 * Reads and writes one long, kept in a field when g is null and otherwise through g at v plus 8,
 * and steps v in units of 12.
 */
namespace AmazonS3Metadata {
    internal sealed class EntryCursor : AddressedBlock {
        private long value;

        public EntryCursor(BlockContext context, int offset) : base(context, offset) {
        }

        public EntryCursor() {
        }

        public long ReadValue() {
            long r;
            if (this.g == null) {
                r = this.value;
            } else {
                r = this.g.P(this.v + 8);
            }
            return r;
        }

        public void WriteValue(long x) {
            if (this.g == null) {
                this.value = x;
            } else {
                this.g.B(this.v + 8, x);
            }
        }

        public static BlockRef CreateRef(EntryCursor x) {
            // Only g and v are passed, so a value held in the field is not carried over.
            return new BlockRef(x.g, x.v);
        }

        public int Advance(int n) {
            // With n of 3, v grows by 36 and that new v is returned.
            this.v += n * 12;
            return this.v;
        }
    }
}
