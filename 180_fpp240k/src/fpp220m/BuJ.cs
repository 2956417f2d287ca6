/*
 * Reads an overall format byte, a 2-byte column count and one 2-byte format per column from a
 * payload of type Bwg.Y.
 */
namespace fpp220m {
    internal sealed class BuJ : BCK {
        private int overallFormat;

        private int[] columnFormats;

        private int columnCount;

        public override BwF SZ() {
            BwF type = Bwg.Y;
            return type;
        }

        protected internal override byte[] gm(byte[] data, Bum context) {
            int offset = 0;
            overallFormat = data[offset];
            offset++;
            columnCount = BTr.L(data, offset);
            this.columnFormats = new int[columnCount];
            // Offset moves by 2 before each read. Example: with 2 columns the count is read at
            // offset 1 and the formats at offsets 3 and 5.
            for (int index = 0; index < columnCount; index++) {
                offset += 2;
                this.columnFormats[index] = BTr.L(data, offset);
            }
            return data;
        }
    }
}
