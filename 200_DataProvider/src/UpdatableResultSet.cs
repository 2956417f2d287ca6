/*
 * Stages column edits for the current row of a ResultSet and writes them back to the table.
 * SetColumnValue fills a pending CachedRow whose slots follow the order of the array stmt.Rc()
 * returns. ApplyUpdate turns the set slots into a parameterized UPDATE keyed on the table's key
 * columns and runs it; FetchRow then re-selects that row into a RowCache at cacheRowIndex. Reads
 * go through getOrFetchValue, which prefers the cached copy at the cursor and otherwise falls back
 * to the live ResultSet. MoveNext and SetCursor move the cursor, and Reset drops the cache, the
 * pending row and the statement.
 */
namespace DataProvider
{
using System;

    internal class UpdatableResultSet
    {
        /// <summary>
        /// Rows re-read after updates, keyed by cacheRowIndex; inset creates it on first store.
        /// </summary>
        private RowCache cache;
        /// <summary>
        /// Pending edits: null until SetColumnValue first runs, and null again after a successful
        /// ApplyUpdate or ClearPendingRow.
        /// </summary>
        private CachedRow insertRow;
        private int cacheRowIndex;

        // convenience to hold the stmt;
        private ResultSet stmt;
        private readonly ConnectionContext conn;

        // used to maintain the wasNull state
        private bool wasNull;

        /// <summary>
        /// Initialize a new instance with the specified connection and
        /// the result set that is being edited.
        /// </summary>
        public UpdatableResultSet(ConnectionContext inConn, ResultSet inStmt)
        {
            conn = inConn;
            stmt = inStmt;
            // Starts before the first row, so the first MoveNext lands on 0.
            cacheRowIndex = -1;
            wasNull = false;
        }

        /// <summary>
        /// Free internal stated (such as the cache). 
        /// </summary>
        public void Reset()
        {
            // After Reset, stmt is null, and nothing in this class assigns it again.
            cacheRowIndex = -1;
            cache = null;
            insertRow = null;
            wasNull = false;
            stmt = null;
        }

        ///////////////////////////////////////////////
        // methods for row and cursor movement
        //////////////////////////////////////////////
        /// <summary>
        /// Move to the next row in the result set. 
        /// </summary>
        public void MoveNext()
        {
            // Advancing also clears wasNull; the cursor is not checked against any bound.
            cacheRowIndex++;
            wasNull = false;
        }

        /// <summary>
        /// Set the cache row index.
        /// @param curRowIndex 
        /// </summary>
        public void SetCursor(int curRowIndex)
        {
            cacheRowIndex = curRowIndex;
        }

        /// <summary>
        /// Get the cache row index
        /// @return 
        /// </summary>
        public int GetCursor()
        {
            int iRow = cacheRowIndex;
            return iRow;
        }

        /// <summary>
        /// Is the cache row index positioned at a result?
        /// @return 
        /// </summary>
        public bool HasCachedRow()
        {

            // True only when a cache exists and holds an entry at the cursor; otherwise reads fall
            // back to the live ResultSet.
            bool bInCache = cache != null && cache.ContainsRow(cacheRowIndex);

            return bInCache;
        }

        ////////////////////////////////////////////////////
        // methods for getting and setting values in cache
        ////////////////////////////////////////////////////

        /// <summary>
        /// Clear the current insert row.
        /// </summary>
        public void ClearPendingRow()
        {
            insertRow = null;
        }

        /// <summary>
        /// Insert an object in the insert row.
        /// @param colIndex The column being set.
        /// @param inObj The object to set in the insert row.
        /// </summary>
        public void SetColumnValue(int colIndex, object inObj)
        {

            // On first use the pending row is sized to the array stmt.Rc() returns, or to zero
            // slots when that is null; CachedRow.SetValue ignores an index outside that size.
            if (insertRow == null)
            {
                ConnectionSettings5[] cols = null;
                try
                {
                    cols = stmt.Rc();
                }
                catch (System.Exception e)
                {
                }
                int ncols = (cols == null) ? 0 : cols.Length;
                insertRow = new CachedRow(null, new object[ncols]);

            }
            insertRow.SetValue(colIndex, inObj);
        }

        /// <summary>
        /// Send the values of the insert row to the database and refresh the cached row.
        /// @param query 
        /// </summary>
        public void ApplyUpdate(QualifiedName query)
        {

            // Nothing happens without both a pending row and a table name.
            CachedRow rowCache = getInsertRow();
            if (rowCache == null || query == null)
            {
                return;
            }

            // conn.GetIndexes describes the table's columns. Those with AllowBatch() true form the
            // WHERE key in both buildUpdate and buildSelect.
            ConnectionSettings5[] cols = conn.GetIndexes(query.GetCatalog(), query.GetSchema(), query.GetName());

            // build a parameterized update for the columns set in the insert row
            string sql = buildUpdate(query.GetName(), cols, stmt.Rc(), getInsertRow());

            // create a prepared statement
            DataStatement stmtInsert = new StatementFactory().CreateStatement(conn, 1, sql);
            ResultSet preparedStmt = null;
            try
            {

                // setup the prepared statement with entries from the insert row.

                TypedValueList insertParms = getUpdateParms(rowCache, cols, stmt.Rc());

                // The parameter order must match the placeholders in sql: first the set slots in
                // column order, then the key columns in GetIndexes order.
                preparedStmt = stmtInsert.Execute(insertParms);

                // execute the update
                if (preparedStmt != null && preparedStmt.RS() > 0)
                {
                    // Refresh the cached row, then clear the insert row
                    FetchRow(query, rowCache);
                    // The pending row is cleared only after FetchRow has used it, because key
                    // values edited in it are what locate the updated row. When preparedStmt is
                    // null or its RS() is not positive, neither step runs and the edits stay
                    // pending.
                    ClearPendingRow();
                }
            }
            finally
            {
                // Each cleanup step has its own try, so a failure while closing the result still
                // lets the statement be released.
                try
                {
                    if (preparedStmt != null)
                    {
                        preparedStmt.RP();
                    }
                }
                catch (System.Exception e1)
                {
                }
                try
                {
                    if (stmtInsert != null)
                    {
                        stmtInsert.Release();
                    }
                }
                catch (System.Exception e1)
                {
                }
            }
        }

        /// <summary>
        /// Read the row identified by the key columns from the database into the cache.
        /// @param cachedRow The cachedRow holding changed key values.
        /// </summary>
        public void FetchRow(QualifiedName query, CachedRow cachedRow)
        {

            // Without a table name the cache is left unchanged.
            if (null == query)
            {
                return;
            }

            ConnectionSettings5[] cols = conn.GetIndexes(query.GetCatalog(), query.GetSchema(), query.GetName());
            ConnectionSettings5[] mdColumns = stmt.Rc();

            // build a parameterized select on the key columns
            string sql = buildSelect(query.GetName(), cols, mdColumns);

            // create a prepared statement
            DataStatement stmtUpdate = new StatementFactory().CreateStatement(conn, 1, sql);
            ResultSet stmtPrepared = null;

            try
            {
                // Key parameters prefer values set in cachedRow and otherwise read the current
                // row, in the order buildSelect wrote the key placeholders.
                TypedValueList updateParms = getInsertParms(cachedRow, cols, mdColumns);
                stmtPrepared = stmtUpdate.Execute(updateParms);
                // When stmtPrepared.Ri() is true, every column from stmt.Rc() is read by position
                // with Ve and stored at cacheRowIndex, replacing any older copy. Otherwise the
                // cached entry is dropped, so reads at this cursor go back to the live ResultSet.
                if (stmtPrepared.Ri())
                {
                    int ncols = (mdColumns == null) ? 0 : mdColumns.Length;
                    object[] vals = new object[ncols];
                    for (int v = 0; v < ncols; v++)
                    {
                        vals[v] = stmtPrepared.Ve(v);
                    }
                    inset(vals);
                }
                else
                {
                    // remove the cached row at this positon.
                    remove();
                }
            }
            finally
            {
                try
                {
                    if (stmtPrepared != null)
                    {
                        stmtPrepared.RP();
                    }
                }
                catch (System.Exception e)
                {
                }
                try
                {
                    if (stmtUpdate != null)
                    {
                        stmtUpdate.Release();
                    }
                }
                catch (System.Exception e)
                {

                }
            }
        }

        /// <summary>
        /// Get the current cached row.
        /// @return 
        /// </summary>
        public CachedRow GetCachedRow()
        {
            CachedRow currentRow;

            if (HasCachedRow())
            {
                currentRow = cache.GetRow(cacheRowIndex);
            }
            else
            {
                currentRow = null;
            }

            return currentRow;
        }

        /// <summary>
        /// This method returns the value of the cached row if the cursor is
        /// positioned at one, otherwise it reads the value from the result set.
        /// 
        /// @param iCol 
        /// @param type 
        /// @return 
        /// </summary>
        private object getOrFetchValue(int colIndex, int type)
        {
            // A failing read in either branch leaves the value null instead of raising. In the
            // cached branch, type -99 returns the stored object unconverted.
            object value = null;
            if (HasCachedRow()) {
                CachedRow currentRow = GetCachedRow();
                try {
                  value = currentRow.GetValue(colIndex, type);
                } catch(System.Exception e) {
                }
            } else {
              try {
                value = stmt.eP(colIndex, type);
              } catch(System.Exception e) {
              }
            }
            return value;
        }

        /// <summary>
        /// Insert a row into the cache.
        /// @param values 
        /// </summary>
        private void inset(object[] values)
        {
            // The cache is created lazily, so HasCachedRow stays false until the first stored row.
            if (cache == null)
            {
                cache = new RowCache();
            }

            // StoreRow replaces any row already at this index and ignores a null array.
            cache.StoreRow(cacheRowIndex, values);
        }

        /// <summary>
        /// Remove the cached value at cacheRowIndex.
        /// </summary>
        private void remove()
        {
            if (cache != null)
            {
                // Removing an index that is not cached has no effect.
                cache.RemoveRow(cacheRowIndex);
            }
        }

        /// <summary>
        /// Return the insert row.
        /// @return 
        /// </summary>
        private CachedRow getInsertRow()
        {
            CachedRow ins = insertRow;
            return ins;
        }

        private TypedValueList getUpdateParms(CachedRow cachedRow, ConnectionSettings5[] cols, ConnectionSettings5[] mdCols)
        {
            TypedValueList parmList = new TypedValueList();
            // Numbering starts at 1 and runs on through both loops, so the key parameters follow
            // the SET ones. Example: with columns id, name and age, name and age set, and id as
            // the key, the parameters are 1=name, 2=age, 3=id.
            int parmNum = 1;

            // add the SET parms
            for (int i = 0; i < mdCols.Length; i++)
            {
                if (cachedRow.IsSet(i))
                {
                    // -99 keeps the staged object as given; it is typed with the GetPort code of
                    // the matching column.
                    object objValue = cachedRow.GetValue(i, -99);
                    parmList.Add(new TypedValue((parmNum++).ToString(), mdCols[i].GetPort(), objValue));
                }
            }

            // add the WHERE parms
            for (int iCol = 0; iCol < cols.Length; iCol++)
            {
                ConnectionSettings5 col = cols[iCol];

                if (col.AllowBatch())
                {
                    // Key columns are matched to result positions by name. A key that is missing
                    // from the result throws, since the row cannot be addressed.
                    int mdCol = findResultSetColumn(mdCols, col.GetPassword());

                    if (mdCol == -1)
                    {
                        throw ErrorFactory5.d("", ErrorFactory5.q("The Result Set is not updatable. The result must be created with ResultSet.CONCUR_UPDATABLE. The primary keys are required and the query must contains only one table without functions and must select all primary keys from that table.", new object[0]), new object[0]);
                    }
                    // The key value comes from the cached row at the cursor if there is one,
                    // otherwise from the live row, and never from the pending edits.
                    object objValue = getOrFetchValue(mdCol, -99);

                    parmList.Add(new TypedValue((parmNum++).ToString(), col.GetPort(), objValue));
                }
            }

            return parmList;
        }

        private TypedValueList getInsertParms(CachedRow cachedRow, ConnectionSettings5[] cols, ConnectionSettings5[] mdCols)
        {
            TypedValueList parmList = new TypedValueList();
            int parmNum = 1;

            for (int i = 0; i < cols.Length; i++)
            {
                ConnectionSettings5 col = cols[i];

                if (col.AllowBatch())
                {
                    int mdCol = findResultSetColumn(mdCols, col.GetPassword());

                    if (mdCol == -1)
                    {
                        throw ErrorFactory5.d("", ErrorFactory5.q("The Result Set is not updatable. The result must be created with ResultSet.CONCUR_UPDATABLE. The primary keys are required and the query must contains only one table without functions and must select all primary keys from that table.", new object[0]), new object[0]);
                    }

                    // Unlike getUpdateParms, a key value edited in cachedRow takes priority over
                    // the current one.
                    object objValue = cachedRow != null && cachedRow.IsSet(mdCol) ? cachedRow.GetValue(mdCol, -99) : getOrFetchValue(mdCol, -99);



                    parmList.Add(new TypedValue((parmNum++).ToString(), col.GetPort(), objValue));
                }
            }
            return parmList;
        }

        private static string buildUpdate(string tbl, ConnectionSettings5[] cols, ConnectionSettings5[] mdCols, CachedRow insertRow)
        {
            NameCaseOptions ident = getIdentifier();
            var setClause = new SqlBuilder();

            for (int i = 0; i < mdCols.Length; i++)
            {
                // Only slots set through SetColumnValue appear in SET, in column order, matching
                // getUpdateParms.
                if (insertRow.IsSet(i))
                {
                    if (setClause.I() > 0)
                    {
                        setClause.NM(", ");
                    }

                    setClause.NM(ident.n(mdCols[i].GetPassword())).NM(" = ").NM("?");
                }
            }

            var whereClause = new SqlBuilder();

            bool bAddedAFilter = false;

            for (int iCol = 0; iCol < cols.Length; iCol++)
            {
                ConnectionSettings5 col = cols[iCol];

                if (col.AllowBatch())
                {
                    if (whereClause.I() > 0)
                    {
                        whereClause.NM(" AND ");
                    }
                    // Each key yields a parenthesized equality with one placeholder, and the
                    // equalities are joined by AND; the column name goes through ident.n.
                    whereClause.NM("(").NM(ident.n(col.GetPassword())).NM(" = ").NM("?").NM(")");
                    bAddedAFilter = true;
                }
            }

            // A table with no key column cannot be narrowed to one row, so building throws instead
            // of producing an unfiltered UPDATE.
            if (!bAddedAFilter)
            {
                throw ErrorFactory5.d("", ErrorFactory5.q("No primary key found for table '{0}'.", tbl), new object[0]);
            }

            var sqlBld = new SqlBuilder();

            sqlBld.NM("UPDATE ");
            sqlBld.NM(ident.n(tbl));
            sqlBld.NM(" SET ");
            sqlBld.NM(setClause);
            sqlBld.NM(" WHERE ");
            sqlBld.NM(whereClause);

            string sql = sqlBld.ToString();

            return sql;
        }

        private static string buildSelect(string tbl, ConnectionSettings5[] cols, ConnectionSettings5[] mdCols)
        {
            NameCaseOptions ident = getIdentifier();
            var colClause = new SqlBuilder();
            var valuesClause = new SqlBuilder();

            ConnectionSettings5 col;
            // The select list is every column of the array in order, which is the order FetchRow
            // reads the values back by position.
            for (int i = 0; i < mdCols.Length; i++)
            {
                col = mdCols[i];

                if (colClause.I() > 0)
                {
                    colClause.NM(", ");
                }

                colClause.NM(ident.n(col.GetPassword()));
            }

            bool bAddedAFilter = false;

            for (int iCol = 0; iCol < cols.Length; iCol++)
            {
                col = cols[iCol];

                if (col.AllowBatch())
                {
                    if (valuesClause.I() > 0)
                    {
                        valuesClause.NM(" AND ");
                    }
                    valuesClause.NM("(").NM(ident.n(col.GetPassword())).NM(" = ").NM("?").NM(")");
                    bAddedAFilter = true;
                }
            }

            if (!bAddedAFilter)
            {
                throw ErrorFactory5.d("", ErrorFactory5.q("No primary key found for table '{0}'.", tbl), new object[0]);
            }

            var sqlBld = new SqlBuilder();

            sqlBld.NM("SELECT ");
            sqlBld.NM(colClause);
            sqlBld.NM(" FROM ");
            sqlBld.NM(ident.n(tbl));
            sqlBld.NM(" WHERE ");
            sqlBld.NM(valuesClause);

            string sql = sqlBld.ToString();

            return sql;
        }

        private static int findResultSetColumn(ConnectionSettings5[] mdCols, string columnName)
        {
            if (mdCols == null || columnName == null)
            {
                return -1;
            }
            for (int c = 0; c < mdCols.Length; c++)
            {
                string cName = mdCols[c].GetPassword();
                // Returns the first position whose name StringSlicer.I matches; a null array or
                // name gives -1.
                if (cName != null && StringSlicer.I(columnName, cName))
                {
                    return c;
                }
            }
            return -1;
        }

        private static NameCaseOptions getIdentifier()
        {
            NameCaseOptions identifier = NameCaseOptions.P;
            string begQ = OperationRegistry.FormatOptions.r(ConnectionOption.IdentifierQuotePrefix, null);
            string endQ = OperationRegistry.FormatOptions.r(ConnectionOption.IdentifierQuoteSuffix, null);

            // Both quote options must be set, and a prefix alone is ignored. With [ and ], for
            // example, the pattern becomes [%s].
            if ((begQ != null) && (endQ != null))
            {
                identifier = new NameCaseOptions(begQ + "%s" + endQ, "@", true, false, true, false, false);
            }
            else
            {
                // Otherwise the Dialect option decides: a SqlDialect supplies its GetDefaultSchema
                // value when that is non-null, and a string goes through IdentifierFormatter.A.
                // Any exception keeps the default.
                try
                {
                    object ident = OperationRegistry.FormatOptions.o(ConnectionOption.Dialect);
                    if (ident is SqlDialect)
                    {
                        SqlDialect general = (SqlDialect)ident;

                        if (general.GetDefaultSchema() != null)
                        {
                            identifier = general.GetDefaultSchema();
                        }
                    }
                    else if (ident != null)
                    {
                        identifier = IdentifierFormatter.A(((string)ident)).s();
                    }
                }
                catch (System.Exception e)
                {
                }
            }
            return identifier;
        }
    }
}
