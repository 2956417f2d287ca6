/*
 * Reads a list of type ids from a payload, a 2-byte count followed by one 4-byte id per entry, and
 * returns them through s.
 */
namespace fpp220m {
    internal sealed class BCy : BCK {
        private long[] typeOids;

        public override BwF SZ() {
            BwF type = Bwg.P;
            return type;
        }

        protected internal override byte[] gm(byte[] data, Bum context) {
            int offset = 0;
            // Example: a count of 3 places the ids at offsets 2, 6 and 10, and the payload uses 14
            // bytes.
            int count = BTr.L(data, offset);
            typeOids = new long[count];
            offset += 2;
            for (int index = 0; index < count; index++) {
                long oid = BTr.f(data, offset);
                typeOids[index] = oid;
                offset += 4;
            }
            return data;
        }

        public long[] s() {
            return typeOids;
        }

        public override string ToString() {
            return base.ToString() + " (Count = " + typeOids.Length + ")";
        }
    }
}
