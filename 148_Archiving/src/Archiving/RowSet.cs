/*
 * A hash set of rows that turns every input into a RowCollection before adding or testing it, so
 * RowCollection decides row equality. Rows read from a CacheReader become constant values carrying
 * each column's precision. ReadFiltered deduplicates on a projection chosen by a column mask but
 * returns the full row when the projection is new. TakeFirst removes and returns whichever row
 * enumeration yields first.
 */
using System.Collections.Generic;

namespace Archiving {
    internal sealed class RowSet : HashSet<IRow> {
		private QueryContext context;
		public RowSet(QueryContext a) {
			context = a;
		} 
		
		private RowCollection CreateRow(CacheReader a, int[] c) {
            ColumnDefinition[] meta = a.GetColumns();
            RowCollection b = new RowCollection(context);
            if (c == null) b.c(meta.Length);
            for (int i = 0; i < meta.Length; i++) {
                // A 0 at index i drops column i; columns past the mask's end are kept. Example:
                // mask {1, 0} over three columns keeps columns 0 and 2.
                if (c != null && i < c.Length && c[i] == 0) continue;
			    IValue d = new ConstantValue(a.GetValue(i), meta[i].Precision(), context.xm());
                b.Jg(d);
            }
            return b;
        }

        private RowCollection ToRowCollection(IRow a) {
            // An existing RowCollection is used as the same object; any other row is rebuilt value
            // by value.
            if (a is RowCollection) return (RowCollection)a;
            RowCollection b = new RowCollection(context);
            foreach (IValue i in a) b.Add(i);            
            return b;
        }

        private bool TryAdd(RowCollection a) {
            int c = Count;
            // A new row is detected by the count growing; a duplicate leaves the count unchanged.
            Add(a);
            return c < Count;
        }

        internal IRow BuildFullRow(CacheReader a) {
            return CreateRow(a, null);
        }
		
        internal IRow ReadFiltered(CacheReader a, int[] c) {
            RowCollection d = CreateRow(a, c);
            // The set stores the masked projection, but the caller receives a freshly read full
            // row; a duplicate projection returns null.
            IRow f = TryAdd(d) ? c == null ? d : CreateRow(a, null) : null;
            return f;
        }
		
		internal bool AddRow(IRow a) {
            RowCollection b = ToRowCollection(a);
            return TryAdd(b);
        }
		
		internal bool ContainsRow(IRow a) {
			RowCollection b = ToRowCollection(a); 
			return Contains(b);
		}

        internal IRow TakeFirst() {
            IRow a = null;
			IEnumerator<IRow> c = GetEnumerator();
			if (c.MoveNext()) {
				a = c.Current;
			}
			if (a != null) {
			    Remove(a);
			}
			return a;
        }
    }
}
