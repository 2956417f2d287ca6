/*
 * Tracks edits to the current row of a result set and writes them back to one table. P collects
 * new column values into a pending row sized to the result set's columns. B(table) turns the set
 * columns into an UPDATE keyed on the primary key columns and runs it through a transport from HF.
 * If the returned result reports a count above zero, it re-reads the row with K and drops the
 * pending edits. K selects the row by key and stores it in a CDH cache under the current position,
 * or removes the cache entry when no row comes back. Value reads prefer that cached copy over the
 * underlying result set, and the caller keeps the position in step through B() and U(int).
 */
using System;

using evdefen.util;
using evdefen.util.charset;
using evdefen.util.data2;

using evdefen.ado.codegen;
using evdefen.ado.sqlbase;

namespace ljo230d {
    internal class CDo {
        private CDH rowCache;
        private CDB pendingRow;
        private int position;
        private GI resultSet;
        /// <summary>
        /// Used both to look up the table's key columns through pW and to create the transports
        /// that run the generated SQL.
        /// </summary>
        private readonly oC connection;
        private bool modified;
        public CDo(oC connection, GI resultSet) {
            this.connection = connection;
            this.resultSet = resultSet;
            position = (-1);
            modified = false;
        }
        /// <summary>
        /// Drops every piece of state, including the result set reference.
        /// </summary>
        public void U() {
            position = (-1);
            rowCache = null;
            pendingRow = null;
            modified = (false);
            resultSet = null;
        }
        /// <summary>
        /// Advances to the next row; pending edits are not cleared here, so i() must be called to
        /// drop them.
        /// </summary>
        public void B() {
            position++;
            modified = (false);
        }
        public void U(int newPosition) {
            position = newPosition;
        }
        public int H() {
            int current = position;
            return current;
        }
        /// <summary>
        /// True only when a re-read copy of the current row is cached, which a() and
        /// GetCurrentValue rely on to choose their source.
        /// </summary>
        public bool N() {
            bool cached = rowCache != null && rowCache.K(position);
            return cached;
        }
        public void i() {
            pendingRow = null;
        }
        /// <summary>
        /// The first call sizes the pending row to the result set's column count. If EW throws, the
        /// count is 0 and CDB.i then ignores every column index.
        /// </summary>
        public void P(int column, object value) {
            uNu[] columns;
            int cnt;
            if (null == pendingRow) {
                columns = null;
                try {
                    columns = resultSet.EW();
                } catch (Exception) {
                }
                cnt = (columns == null) ? 0 : columns.Length;
                pendingRow = new CDB(null, new object[cnt]);
            }
            pendingRow.i(column, value);
        }
        /// <summary>
        /// Does nothing without a pending row or a table. Edits stay pending when the result
        /// reports no rows. Errors while closing the result and the transport are swallowed so
        /// cleanup cannot replace the outcome.
        /// </summary>
        public void B(Col table) {
            CDB currentRow = GetPendingRow();
            if ((null == currentRow) || (null == table)) {
                return;
            }
            uNu[] keys = connection.pW(table.e(), table.g(), table.U());
            // The SQL and the parameters are built from the same pending row and column order, so
            // the SET values come first and the key values follow, matching the placeholders.
            String sql = BuildUpdateSql(table.U(), resultSet.EW(), GetPendingRow());
            BF valueTransport = new HF().pn(connection, 1, sql);
            uCN qp = BuildUpdateParameters(currentRow, keys, resultSet.EW());
            GI resultSetXml = valueTransport.Rq(qp);
            if (resultSetXml != null && resultSetXml.EM() > 0) {
                this.K(table, currentRow);
                i();
            }
            try {
                if (resultSetXml != null) {
                    resultSetXml.Ek();
                }
            } catch (Exception) {
            }
            try {
                if (valueTransport != null) {
                    valueTransport.vp();
                }
            } catch (Exception) {
            }
        }
        /// <summary>
        /// After an update the pending row is passed in, so an edited key value is used to find the
        /// row again.
        /// </summary>
        public void K(Col table, CDB row) {
            if (null == table) {
                return;
            }
            uNu[] keys = connection.pW(table.e(), table.g(), table.U());
            uNu[] cols = resultSet.EW();
            String sql = BuildSelectSql(table.U(), cols);
            BF valueTransport = new HF().pn(connection, 1, sql);
            uCN qp = this.BuildKeyParameters(row, keys, cols);
            GI resultSetXml = valueTransport.Rq(qp);
            try {
                // A returned row is copied column by column into the cache at the current
                // position; no row means the cached copy is removed.
                if (resultSetXml.El()) {
                    int sz = (cols == null) ? 0 : cols.Length;
                    object[] newRow = new object[sz];
                    for (int x = 0; x < sz; x += 1) {
                        newRow[x] = resultSetXml.EC(x);
                    }
                    CacheRow(newRow);
                } else {
                    RemoveCachedRow();
                }
            } finally {
                try {
                    if (resultSetXml != null) {
                        resultSetXml.Ek();
                    }
                } catch (Exception) {
                }
                try {
                    if (valueTransport != null) {
                        valueTransport.vp();
                    }
                } catch (Exception) {
                }
            }
        }
        public CDB a() {
            CDB row;
            if (this.N()) {
                row = rowCache.B(position);
            } else {
                row = null;
            }
            return row;
        }
        /// <summary>
        /// Conversion or read errors are swallowed and yield null.
        /// </summary>
        private object GetCurrentValue(int column, int type) {
            object val = null;
            if (this.N()) {
                CDB cachedRow = this.a();
                try {
                    val = cachedRow.c(column, type);
                } catch (Exception) {
                }
            } else {
                try {
                    val = resultSet.pA(column, type);
                } catch (Exception) {
                }
            }
            return val;
        }
        private void CacheRow(object[] values) {
            if (rowCache == null) {
                rowCache = new CDH();
            }
            rowCache.N(position, values);
        }
        private void RemoveCachedRow() {
            if (rowCache != null) {
                rowCache.V(position);
            }
        }
        private CDB GetPendingRow() {
            CDB storedRow = pendingRow;
            return storedRow;
        }
        private uCN BuildUpdateParameters(CDB row, uNu[] keys, uNu[] columns) {
            uCN cns = new uCN();
            int desiredColumnLen = 1;
            //Build from the results of the query first
            for (int x = 0; x < columns.Length; x++) {
                if (row.c(x)) {
                    object o = row.c(x, -99);
                    cns.Add(new uNz("@" + (desiredColumnLen++), columns[x].r(), o));
                }
            }
            //Pk columns must be set
            for (int x = 0; x < keys.Length; x++) {
                uNu col = keys[x];
                // Every key must appear in the selected columns or the update is refused; the next loop binds
                // the key values in column order, matching the WHERE clause of BuildUpdateSql.
                if (col.hA()) {
                    int num = FindColumn(columns, col.c());
                    if (num == (-1)) {
                        throw CNC.P("", CNC.P("The Result Set is not updatable. The result must be created with ResultSet.CONCUR_UPDATABLE. The primary keys are required and the query must contains only one table without functions and must select all primary keys from that table."));
                    }
                }
            }
            for (int x = 0; x < columns.Length; x++) {
                if (columns[x].hA()) {
                    cns.Add(new uNz("@" + (desiredColumnLen++), columns[x].r(), GetCurrentValue(x, -99)));
                }
            }
            return cns;
        }
        /// <summary>
        /// Same key check as for updates, but an edited key value in the given row wins over the
        /// current one. With key B edited to 7, the SELECT looks for B = 7.
        /// </summary>
        private uCN BuildKeyParameters(CDB currentRow, uNu[] keys, uNu[] columns) {
            uCN val = new uCN();
            int desiredColumnLen = 1;
            //Pk columns must be set
            for (int x = 0; x < keys.Length; x += 1) {
                uNu col = keys[x];
                if (col.hA()) {
                    int num = FindColumn(columns, col.c());
                    if (num == (-1)) {
                        throw CNC.P("", CNC.P("The Result Set is not updatable. The result must be created with ResultSet.CONCUR_UPDATABLE. The primary keys are required and the query must contains only one table without functions and must select all primary keys from that table."));
                    }
                }
            }
            for (int x = 0; x < columns.Length; x++) {
                if (columns[x].hA()) {
                    object pk;
                    if ((currentRow != null) && currentRow.c(x)) {
                        pk = currentRow.c(x, -99);
                    } else {
                        pk = GetCurrentValue(x, -99);
                    }
                    val.Add(new uNz("@" + (desiredColumnLen++), columns[x].r(), pk));
                }
            }
            return val;
        }

        //returns sql update statement for updating from a results set
        private static string BuildUpdateSql(string tableName, uNu[] columns, CDB currentRow) {
            CEW quoter = GetQuoter();
            Imm setters = new Imm();
            for (int x = 0; x < columns.Length; x++) {
                if (currentRow.c(x)) {
                    if (setters.K() > 0) {
                        setters.OG(", ");
                    }
                    setters.OG(quoter.x(columns[x].c())).OG(" = ").OG("?");
                }
            }
            Imm wheres = new Imm();
            for (int x = 0; x < columns.Length; x++) {
                uNu col = columns[x];
                if (col.hA()) {
                    if (wheres.K() > 0) {
                        wheres.OG(" AND ");
                    }
                    wheres.OG("(").OG(quoter.x(col.c())).OG(" = ").OG("?").OG(")");
                }
            }
            Imm sb = new Imm();
            sb.OG("UPDATE ");
            sb.OG(quoter.x(tableName));
            sb.OG(" SET ");
            sb.OG(setters);
            sb.OG(" WHERE ");
            sb.OG(wheres);
            return sb.ToString();
        }

        /// <summary>
        /// Selects every result set column in result set order so K can copy the fetched values by
        /// index into the cache.
        /// </summary>
        private static string BuildSelectSql(string tableName, uNu[] columns) {
            CEW quoter = GetQuoter();
            Imm arguments = new Imm();
            Imm selectClause = new Imm();
            for (int x = 0; x < columns.Length; x++) {
                uNu col = columns[x];
                if (arguments.K() > 0) {
                    arguments.OG(", ");
                }
                arguments.OG(quoter.x(col.c()));
            }
            for (int x = 0; x < columns.Length; x++) {
                uNu col = columns[x];
                if (col.hA()) {
                    if (selectClause.K() > 0) {
                        selectClause.OG(" AND ");
                    }
                    selectClause.OG("(").OG(quoter.x(col.c())).OG(" = ").OG("?").OG(")");
                }
            }
            Imm sb = new Imm();
            sb.OG("SELECT ");
            sb.OG(arguments);
            sb.OG(" FROM ");
            sb.OG(quoter.x(tableName));
            sb.OG(" WHERE ");
            sb.OG(selectClause);
            return sb.ToString();
        }
        //finds the index of a column name within uNu[]
        //returns -1 if not found
        private static int FindColumn(uNu[] cols, String val) {
            if (cols != null && val != null) {
                for (int x = 0; x < cols.Length; x++) {
                    string name = cols[x].c();
                    if (name != null && ImN.r(val, name)) {
                        return x;
                    }
                }
            }
            return -1;
        }
        /// <summary>
        /// Start and end literals from IBI.O take priority and build a CEW around the pattern start
        /// + "%s" + end. Otherwise the QUOTEIDENTIFIER setting is used, either an EF whose tI() is
        /// not null or a string passed to CQl.s. CEW.p remains when neither applies or the lookup
        /// throws.
        /// </summary>
        private static CEW GetQuoter() {
            CEW sl = CEW.p;
            String l_start = IBI.O.L(uNv.ESCAPE_CHARACTER_START_LITERAL, null);
            String l_end = IBI.O.L(uNv.ESCAPE_CHARACTER_END_LITERAL, null);
            if (l_start != null && l_end != null) {
                sl = new CEW(l_start + "%s" + l_end, "@", true, false, true, false, false);
            } else {
                try {
                    object f = IBI.O.N(uNv.QUOTEIDENTIFIER);
                    if (f is EF) {
                        EF ndst = (EF)f;
                        if (ndst.tI() != null) {
                            sl = ndst.tI();
                        }
                    } else if (f != null) {
                        sl = CQl.s((string)f).o();
                    }
                } catch (Exception) {
                }
            }
            return sl;
        }
    }
}
