/*
 * Per output column, records where its value comes from and with which data type; builders fill
 * the slots and record the collection column's index, and the result sets read them back for every
 * row.
 */
using fensato;

namespace fensato {
    internal sealed class ColumnMapping {
        private ColumnEntry[] entries;
        /// <summary>
        /// None (-1) until a builder calls SetCollectionIndex.
        /// </summary>
        private int collectionIndex = None;
        public ColumnMapping(int count) {
            entries = new ColumnEntry[count];
        }
        public void SetColumn(int column, int sourceIndex, int dataType) {
            entries[column] = new DirectColumnEntry(sourceIndex, dataType);
        }
        public void SetField(int column, int sourceIndex, string field, int dataType) {
            entries[column] = new PathColumnEntry(sourceIndex, dataType, field);
        }
        /// <summary>
        /// The position must be an integer string, so "1" gives path {1}; int.Parse throws for
        /// anything else.
        /// </summary>
        public void SetTupleIndex(int column, int sourceIndex, string position, int dataType) {
            entries[column] = new PathColumnEntry(sourceIndex, dataType, int.Parse(position));
        }
        public void SetMapKey(int column, int sourceIndex, int dataType) {
            entries[column] = new PathColumnEntry(sourceIndex, dataType, 0);
        }
        public void SetMapValue(int column, int sourceIndex, int dataType) {
            entries[column] = new PathColumnEntry(sourceIndex, dataType, 1);
        }
        /// <summary>
        /// Unset slots report None here, an empty path and data type 13, instead of failing on a
        /// null entry.
        /// </summary>
        public int GetSourceIndex(int column) {
            ColumnEntry entry = entries[column];
            return entry != null ? entry.GetSourceIndex() : None;
        }
        public int GetCollectionIndex() {
            return collectionIndex;
        }
        public void SetCollectionIndex(int index) {
            collectionIndex = index;
        }
        public object[] GetPath(int column) {
            ColumnEntry entry = entries[column];
            return entry != null ? entry.GetPath() : new object[0];
        }
        public int GetDataType(int column) {
            ColumnEntry entry = entries[column];
            return entry != null ? entry.GetDataType() : 13;
        }
        public int Count() {
            return entries.Length;
        }
        /// <summary>
        /// RowNumber is int.MinValue, which no array index can equal, so it can mark _index
        /// columns.
        /// </summary>
        public static readonly int RowNumber = -2147483648;
        public static readonly int None = -1;
    }
}
