/*
 * Turns each source row into exactly one output row, as the AddRows step of CollectionResultSet.
 * Paths are applied to the whole collection value rather than to its elements, and _index columns
 * take a running count.
 */
using fensato;

namespace fensato {
    internal sealed class CollectionRowResultSet : CollectionResultSet, SN {
        /// <summary>
        /// Counts over the whole result, not per page or collection: nothing resets it, even JB, so
        /// the third source row gets _index 3.
        /// </summary>
        private int rowNumber = 0;
        public CollectionRowResultSet(EUW connection, ColumnMapping mapping, string query, EIy schema) : base(connection, mapping, query, schema) {
        }
        protected internal override void AddRows(VJI<object[]> rows, object[] source) {
            int collectionIndex = mapping.GetCollectionIndex();
            object[] row = new object[mapping.Count()];
            object collection = source[collectionIndex];
            for (int column = 0; column < row.Length; column++) {
                int sourceIndex = mapping.GetSourceIndex(column);
                object[] path = mapping.GetPath(column);
                object value;
                if (sourceIndex == ColumnMapping.RowNumber) {
                    value = rowNumber = rowNumber + 1;
                } else if (path.Length == 0) {
                    value = source[sourceIndex];
                } else {
                    value = EIO.b(path, collection);
                }
                row[column] = value;
            }
            rows.Add(row);
        }
    }
}
