using System;

using evdefen.util;
using evdefen.util.charset;

using evdefen.ado.codegen;

namespace ljo230d {
    /// <summary>
    /// Rows are stored per cursor index; storing to an index already present replaces the earlier
    /// row.
    /// </summary>
    internal class CDH {
        //map of cached rows keyed by row index
        private uav<int, CDB> rows;
        private uYl converter;
        public CDH() {
            rows = new uav<int, CDB>();
        }
        /// <summary>
        /// Null value arrays are ignored, leaving any existing entry at that index in place.
        /// </summary>
        public void N(int index, object[] values) {
            if (values != null) {
                CDB cache;
                if (this.K(index)) {
                    this.V(index);
                }
                cache = new CDB(this, values);
                rows.K(index, cache);
            }
        }
        public void V(int index) {
            if (this.K(index)) {
                rows.s(index);
            }
        }
        public bool K(int index) {
            if (rows.ContainsKey(index)) {
                return true;
            } else {
                return false;
            }
        }
        public CDB B(int index) {
            if (this.K(index)) {
                return rows.o(index);
            } else {
                return null;
            }
        }
        /// <summary>
        /// The converter is created lazily and shared by all rows of this cache.
        /// </summary>
        internal uYl N() {
            if (converter == null) {
                converter = new uYl();
            }
            return converter;
        }
    }
    /// <summary>
    /// A row of values plus a per-column flag recording which columns were explicitly set, so a
    /// deliberately stored null can be told apart from an untouched column.
    /// </summary>
    internal class CDB {
        private object[] values;
        //used to track "null" value
        private byte[] setFlags;
        private CDH owner;
        public CDB(CDH owner, object[] values) {
            this.owner = owner;
            this.values = values;
            // All flags start at zero, meaning nothing set; values passed to the constructor are
            // not marked as set.
            setFlags = new byte[values.Length];
        }
        public bool c(int column) {
            if (column >= 0 && column < setFlags.Length) {
                return (setFlags[column] == 1);
            }
            return (false);
        }
        /// <summary>
        ///  Returns the Object value of the indicated column in the current row.
        /// </summary>
        /// <param name="column">The index of the column.</param>
        /// <param name="type">The type constant to convert the value to, or -99 for the stored value.</param>
        /// <returns>
        /// The value of the indicated column as an Object. If the value is SQL NULL the value returned is null. 
        /// </returns>
        public object c(int column, int type) {
            object cacheObj;
            if (column > -1 && column < setFlags.Length) {
                cacheObj = values[column];
                if (cacheObj == null || type == -99) {
                    return cacheObj;
                }
                // A row built with no owner, as pending rows are, has no converter, so it must
                // only be read with -99 or for null values.
                uYl ncc = owner.N();
                switch (type) {
                    case 3:
                        return ncc.tO(cacheObj, false);
                    case 2:
                        return ncc.tA(cacheObj, 0);
                    case 10:
                        return ncc.tS(cacheObj, 0);
                    case 11:
                        return ncc.th(cacheObj, 0);
                    case 12:
                        return ncc.tM(cacheObj, (long)(0));
                    case 8:
                        return ncc.tn(cacheObj, (double)(0));
                    case 15:
                        return ncc.tD(cacheObj, (float)(0));
                    case 16:
                        return ncc.tX(cacheObj, null);
                    case 5:
                        return ncc.tG(cacheObj, null);
                    default:
                        return cacheObj;
                }
            } else {
                // The reported range starts at 1 although indexes here are zero-based.
                throw new Fa("ResultSetCacheRow", CNC.P("Index out of range: The index must be between 1 and {0}.", column));
            }
        }
        /// <summary>
        /// Sets the indicated column to the given Object value.
        /// </summary>
        /// <param name="column">The index of the column.</param>
        /// <param name="value">Value to be placed in the cache</param>
        public void i(int column, object value) {
            if (-1 < column && column < values.Length) {
                values[column] = value;
                setFlags[column] = 1;//set cache as non-null
            }
        }
    }
}
