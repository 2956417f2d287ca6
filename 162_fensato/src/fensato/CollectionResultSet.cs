/*
 * Buffers one page of output rows at a time and exposes them through a forward-only cursor. JA
 * walks the buffer and calls FetchPage, which runs the query on connection and, while a page
 * reports more to come, requests the next. Each source row read is handed to the abstract AddRows,
 * whose subclasses turn it into zero or more output rows by using mapping. Jt and Wi then read
 * columns of the current row.
 */
using fensato;

namespace fensato {
    internal abstract class CollectionResultSet {
        protected internal readonly ColumnMapping mapping;
        private Vzb[] columns;
        private readonly EIy schema;
        private readonly string query;
        private readonly EUW connection;
        /// <summary>
        /// Last fetched page; null until the first fetch, and its j() decides whether another page
        /// is requested.
        /// </summary>
        private EdJ page;
        protected internal abstract void AddRows(VJI<object[]> rows, object[] source);
        private readonly zy converter = zy.i;
        /// <summary>
        /// Output rows of the current page only; rowIndex points into it and is -1 before the first
        /// JA and after each page change.
        /// </summary>
        private VJI<object[]> rows = new VJI<object[]>();
        private int rowIndex = -1;
        protected internal CollectionResultSet(EUW connection, ColumnMapping mapping, string query, EIy schema) {
            this.connection = connection;
            this.mapping = mapping;
            this.schema = schema;
            this.query = query;
        }
        public bool JE() {
            return false;
        }
        /// <summary>
        /// Uses the buffered page first; once it is used up, pages are fetched until one yields
        /// rows, so empty pages in between are skipped. Returns false once a fetch reports no rows
        /// and no further pages.
        /// </summary>
        public bool JA() {
            if (rows.dH() > 0 && rowIndex + 1 < rows.dH()) {
                rowIndex++;
                return true;
            }
            while (FetchPage()) {
                if (rows.dH() > 0) {
                    rowIndex++;
                    return true;
                }
            }
            return false;
        }
        private bool FetchPage() {
            if (page == null) {
                page = connection.D(query, null);
                ReadRows(page, rows);
                // A page counts as progress if it had rows or more pages follow, which keeps JA
                // looping past empty pages that are not the last.
                return page.X() > 0 || page.j();
            }
            if (!page.j()) {
                return false;
            }
            // The next page is requested with page.o() from the previous one; the buffer is
            // cleared and rowIndex reset so indices refer to the new page only.
            page = connection.r(query, page.o(), (QueryParameters)null);
            rows.Clear();
            rowIndex = -1;
            ReadRows(page, rows);
            return page.X() > 0 || page.j();
        }
        private void ReadRows(EdJ source, VJI<object[]> target) {
            while (source.Q()) {
                AddRows(target, source.T());
            }
        }
        public bool Ju(int row) {
            return false;
        }
        /// <summary>
        /// Drops the buffered rows without refetching; the next JA moves on to the page after the
        /// current one.
        /// </summary>
        public void JB() {
            rowIndex = -1;
            rows.Clear();
        }
        public Vzb[] Jd() {
            if (columns == null) {
                columns = schema.yF(null);
            }
            return columns;
        }
        public object Jt(int column) {
            int type = Jd()[column].I();
            return Wi(column, type);
        }
        /// <summary>
        /// Reads rows[rowIndex], so JA must have returned true first. Values passing EIO.r become
        /// text through EIO.e; all others are converted from the mapping's data type to the
        /// requested type.
        /// </summary>
        public object Wi(int column, int type) {
            object value = rows.AR(rowIndex)[column];
            if (EIO.r(value)) {
                return EIO.e(value, false, connection.c().dfy);
            }
            return EUM.V(converter, value, mapping.GetDataType(column), type);
        }
        /// <summary>
        /// Stays 0 until Jd has loaded the columns.
        /// </summary>
        public int JH() {
            return columns != null ? columns.Length : 0;
        }
        public int JR() {
            return -1;
        }
        public void JW(zL listener) {
        }
    }
}
