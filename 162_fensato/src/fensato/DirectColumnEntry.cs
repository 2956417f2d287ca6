/*
 * Marks a column read straight from a fetched column, keeping the empty path of ColumnEntry.
 */
using fensato;

namespace fensato {
    internal sealed class DirectColumnEntry : ColumnEntry {
        public DirectColumnEntry(int sourceIndex, int dataType) : base(sourceIndex, dataType) {
        }
    }
}
