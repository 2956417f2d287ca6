/*
 * Turns each source row into one output row per element of its collection column, as the AddRows
 * step that CollectionResultSet runs for every row read from a page. Lists and sets, maps and
 * plain arrays are first brought to one object array. Each mapped column is then filled from the
 * row number, the source row, or a path into the element.
 */
using fensato;
using System;

namespace fensato {
    internal sealed class CollectionElementResultSet : CollectionResultSet, SN {
        public CollectionElementResultSet(EUW connection, ColumnMapping mapping, string query, EIy schema) : base(connection, mapping, query, schema) {
        }
        protected internal override void AddRows(VJI<object[]> rows, object[] source) {
            int collectionIndex = mapping.GetCollectionIndex();
            object[] elements = null;
            // Lists and sets come as DecodedSet, maps as EEV, and anything else is treated as an object
            // array.
            if (source[collectionIndex] is DecodedSet) {
                elements = ((DecodedSet)source[collectionIndex]).e;
            } else if (source[collectionIndex] is EEV) {
                EEV map = (EEV)source[collectionIndex];
                // Each map entry becomes a two-item array {key, value}, so the one-step paths 0
                // and 1 set by ColumnMapping.SetMapKey and SetMapValue line up with the key and
                // value positions.
                elements = new object[map.X()];
                int count = 0;
                EOX keys = map.c();
                while (keys.qN()) {
                    object key = keys.qW();
                    object value = map.b(key);
                    elements[count++] = new object[] { key, value };
                }
            } else {
                elements = (object[])source[collectionIndex];
            }
            // A null collection leaves elements null, so that source row adds no rows; an empty
            // one adds none either.
            for (int position = 0; elements != null && position < elements.Length; position++) {
                object[] row = new object[mapping.Count()];
                object element = elements[position];
                for (int column = 0; column < row.Length; column++) {
                    int sourceIndex = mapping.GetSourceIndex(column);
                    object[] path = mapping.GetPath(column);
                    object value;
                    if (sourceIndex == ColumnMapping.RowNumber) {
                        // Numbering restarts for every source row: a three-element list gives 1,
                        // 2, 3.
                        value = position + 1;
                    } else if (path.Length == 0) {
                        value = source[sourceIndex];
                    } else {
                        value = EIO.b(path, element);
                    }
                    row[column] = value;
                }
                rows.Add(row);
            }
        }
    }
}
