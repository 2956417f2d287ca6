/*
 * Keeps a 64-bit position in a local field when w is null, or otherwise reads and writes it at D +
 * 8 through w, and can move D forward in steps of 12.
 */
namespace SalesforceConnector {
    internal sealed class RecordCursor : RecordBase2 {
        private long position;
        public RecordCursor(BinaryStore store, int offset) : base(store, offset) {
        }
        public RecordCursor() {
        }
        public long GetPosition() {
            long result;
            bool hasStore = !(w == null);
            if (!hasStore) {
                result = position;
            } else {
                result = w.y(D + 8);
            }
            return result;
        }
        public void SetPosition(long value) {
            bool hasStore = !(w == null);
            if (!hasStore) {
                position = value;
            } else {
                w.f(D + 8, value);
            }
        }
        public static RecordReader CreateReader(RecordCursor cursor) {
            RecordReader reader = new RecordReader(cursor.w, cursor.D);
            return reader;
        }
        /// <summary>
        /// Multiplies count by 12 and adds it to D, so with D at 24, Advance(2) gives 48 and
        /// returns it.
        /// </summary>
        public int Advance(int count) {
            D += count * 12;
            int offset = D;
            return offset;
        }
    }
}
