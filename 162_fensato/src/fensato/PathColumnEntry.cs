/*
 * Stores a one-step path (field name, tuple position, map slot or null) that is applied to the
 * fetched value to produce the column.
 */
using fensato;

namespace fensato {
    internal sealed class PathColumnEntry : ColumnEntry {
        public PathColumnEntry(int sourceIndex, int dataType, object step) : base(sourceIndex, dataType) {
            path = new object[] { step };
        }
    }
}
