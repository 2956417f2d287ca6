using System;
using System.Runtime.CompilerServices;
using System.Collections;
using System.Collections.Generic;
using EvdeFen.Apache.Thrift.Transport;
using EvdeFen.ODBC.apachehive.Implementation;
using EvdeFen.Sqlg.BDATo.QRY3;

namespace fi220i
{
    /// <summary>
    /// Parent class of all result set classes. It defines basic methods for accessing table data.
    /// The execution result is received through the row set or the operation handle passed to the constructor.
    /// Depending on how the server returns the query result, the data is read from Arrow batches
    /// or directly from a row data buffer.
    /// </summary>
    internal abstract class Qdj : Pe
    {
        #region Constructor
        /// <summary>
        /// This constructor takes a row set already in hand, with no client or operation handle, so
        /// FetchNextRowSet returns null and navigation ends once the buffered rows are used up.
        /// </summary>
        protected internal Qdj(TTableSchema schema, TRowSet rows, Qdw properties, yG settings) {
            // rowPosition starts at -1 so the first call to mP lands on row 0; rowsFetched is
            // taken from the first column's value list, not from the schema.
            fetchSize = 10000; tableSchema = schema; rowSet = rows; rowsFetched = GetRowCount(rowSet);
            if(settings != null) { typeInfoProvider = settings.vr(); }
            if(settings != null) { resolveColumnAliases = settings.yt(); }
            columns = BuildColumns(connection, tableSchema, properties);
            // The converter is built even when settings is null; only the optional settings calls
            // are guarded.
            columnCount = tableSchema.Y().Count; rowPosition = -1; conv = id.x((No)settings);
            if(settings != null) { conv.t(settings.BN((oiw)108, true)); }
        }
        /// <summary>
        /// This constructor leaves rowSet null and rowsFetched at 0, so the first mP call fetches
        /// from the server before any row can be read.
        /// </summary>
        protected internal Qdj(oyB conn, TTableSchema schema, TOperationHandle handle, Qde hiveClient, int size, Qdw properties, yG settings) {
            tableSchema = schema; connection = conn; client = hiveClient; fetchSize = size; operationHandle = handle;
            if(settings != null) { typeInfoProvider = settings.vr(); }
            if(settings != null) { resolveColumnAliases = settings.yt(); }
            columns = BuildColumns(connection, tableSchema, properties);
            columnCount = tableSchema.Y().Count; rowPosition = -1; conv = id.x((No)settings);
            if(settings != null) { conv.t(settings.BN((oiw)108, true)); }
        }
        #endregion
        #region Member Functions
        /// <summary>
        /// Moves to the previous row of the rows stored in the current buffer.
        /// </summary>
        /// <returns>If the previous row does not exist, it returns false, otherwise it returns true.</returns>
        public bool my() { if(rowPosition <= 0) return false; rowPosition--; return true; }
        /// <summary>
        /// Moves to the next row, fetching the next row set from the server when the buffer is exhausted.
        /// </summary>
        public virtual bool mP() {
            while(true) {
                // Rows are served from the buffer first; the server is asked for more only after
                // the last buffered row has been passed.
                if(rowPosition < rowsFetched - 1) { rowPosition++; return true; }
                lock(lockObject) {
                    try {
                        TRowSet next = FetchNextRowSet();
                        // A null or empty row set ends the result; the operation is left open here
                        // and is only closed by mE.
                        if(next == null || GetRowCount(next) == 0) { return false; }
                        // Resetting to -1 makes the next loop pass advance to row 0 of the new
                        // buffer.
                        rowSet = next; rowsFetched = GetRowCount(rowSet); rowPosition = -1;
                    }
                    catch(System.Exception ex) { mE(); throw ex; }
                }
            }
        }
        /// <summary>
        /// Moves the current row position to the given row when that row lies within the buffered rows.
        /// </summary>
        /// <param name="row">Row number</param>
        /// <returns>Returns true if the position was moved, otherwise returns false.</returns>
        public bool mm(int row) {
            // The guard checks the requested row against the buffered rows.
            bool moved; if(row < 0 || row > rowsFetched - 1) { return false; } rowPosition = row; moved = true; return moved;
        }
        /// <summary>
        /// Clears the buffer and closes the operation on the server.
        /// </summary>
        public void mE() {
            // Clearing the schema's column list also affects mH-independent callers that read
            // tableSchema afterwards; columnCount keeps its old value.
            tableSchema.Y().Clear(); rowPosition = -1; if(rowSet != null) { rowSet = null; }
            // The server operation is closed only while the client reports true from wN and a
            // handle is still held; CloseOperation nulls the handle, so a second mE does not close
            // it twice.
            if(client != null && client.wN() && operationHandle != null) { CloseOperation(); }
        }
        /// <summary>
        /// Returns a list containing information about the table's schema.
        /// </summary>
        /// <returns></returns>
        public oiC[] mw() { oiC[] result = columns; return result; }
        /// <summary>
        /// Returns the value of the given column in the current row.
        /// </summary>
        /// <param name="columnIndex">Column index</param>
        /// <returns></returns>
        public object mN(int columnIndex) { object value = cH(columnIndex, -99); return value; }
        /// <summary>
        /// Returns the total number of columns in the table.
        /// </summary>
        /// <returns></returns>
        public int mH() { int count = columnCount; return count; }
        /// <summary>
        /// Returns -1 when the table has columns, otherwise 0.
        /// </summary>
        /// <returns></returns>
        public int ma() { int result = columns.Length > 0 ? -1 : 0; return result; }
        /// <summary>
        /// Intentionally has no effect.
        /// </summary>
        public void mv(ii value) { }
        /// <summary>
        /// Returns the column index that refers to the column name of the schema information about the table.
        /// The first column index is 0.
        /// </summary>
        /// <param name="columnName">Column Name</param> <returns></returns>
        public int f(string columnName) {
            int index; oik column; string key; int result; if(columns == null) { result = -1; return result; }
            // The lookup table is built lazily on first use and keyed by the lower-cased column
            // name, so lookups are case-insensitive.
            if(columnNameToIndex == null) { columnNameToIndex = new MkN(); index = 0; while(index < columns.Length) { column = columns[index];
                    // With duplicate names only the first column is kept; the value stored is the
                    // column's index.
                    key = column.b().ToLower(); if(!columnNameToIndex.ContainsKey(key)) { columnNameToIndex.R(key, index); } index++; } }
            if(columnNameToIndex.ContainsKey(columnName.ToLower())) { result = (int)columnNameToIndex.n(columnName.ToLower()); } else { result = -1; } return result;
        }
        #endregion
        #region Member Functions
        /// <summary>
        /// Returns the column's own data type when no target type is requested, otherwise the requested type.
        /// </summary>
        /// <param name="targetType">Requested type, -99 when none</param>
        /// <param name="columnIndex">Column number</param>
        /// <returns>The data type to convert to.</returns>
        protected internal int ResolveTargetType(int targetType, int columnIndex) { int result; if(targetType == -99) { result = columns[columnIndex].U(); } else { result = targetType; } return result; }
        /// <summary>
        /// Converts the object to the given database type and returns it.
        /// </summary>
        /// <param name="value">Original object</param>
        /// <param name="dataType">Database type</param>
        /// <returns>Converted object</returns>
        protected internal object ConvertValue(object value, int dataType) { object result; if(value == null) { result = null; return result; }
            // Every case except 16 converts from the value's string form, so the converter sees
            // text regardless of the source type; unknown types pass through unchanged.
            switch(dataType){
            case 16: result = conv.xY(value); break;
            case 11: result = conv.R(value.ToString(), 11, 0); break;
            case 12: result = conv.R(value.ToString(), 12, 0); break;
            case 3: result = conv.R(value.ToString(), 3, 0); break;
            case 1: result = conv.R(value.ToString(), 1, 0); break;
            case 5: result = conv.R(value.ToString(), 5, 0); break;
            case 7: result = conv.R(value.ToString(), 7, 0); break;
            case 8: result = conv.R(value.ToString(), 8, 0); break;
            case 15: result = conv.R(value.ToString(), 15, 0); break;
            case 10: result = conv.R(value.ToString(), 10, 0); break;
            case 17: result = conv.R(value.ToString(), 17, 0); break;
            case 6: result = conv.R(value.ToString(), 6, 0); break;
            case 2: result = conv.R(value.ToString(), 2, 0); break; default: result = value; break; } return result;
        }
        private oik[] BuildColumns(oyB conn, TTableSchema schema, Qdw properties) {
            otM<oik> result = new otM<oik>(); MkN selectedNames = null; owx<owj> selectColumns; int index; otM<TColumnDesc> descs; TColumnDesc desc; oik[] array;
            // Alias resolution needs the parsed query from the connection; without it every column
            // is built with its name as received.
            if(resolveColumnAliases && conn != null && conn.FE() != null) { selectedNames = new MkN(); selectColumns = conn.FE().SD(); index = 0; while(index < selectColumns.s()) {
                    // Entries of type oLF and entries without a name are left out, so such columns
                    // count as not selected and get their table prefix stripped.
                    if(!(selectColumns.W(index) is oLF) && selectColumns.W(index).Q() != null) { selectedNames.R(selectColumns.W(index).Q().ToLower(), selectColumns.W(index)); } index++; } }
            descs = (otM<TColumnDesc>)schema.Y(); index = 0; while(index < descs.Sy()) { desc = descs.Ly(index);
                // A column whose name is not among the selected names is built with stripTableName
                // true.
                if(selectedNames == null) { result.Add(BuildColumn(index, false, desc, conn, properties)); } else if(selectedNames.ContainsKey(desc.O().ToLower())) { result.Add(BuildColumn(index, false, desc, conn, properties)); } else { result.Add(BuildColumn(index, true, desc, conn, properties));
                } index++; } array = result.O(); return array;
        }
        private string StripTablePrefix(string name) {
            // Only the part before the first dot is removed; "t.a.b" becomes "a.b".
            string result; if(name.Contains(".")) { result = MkG.Q(name, name.IndexOf(".") + 1); } else { result = name; }
            return result;
        }
        /// <summary>
        /// Builds the column information from the column description and the parsed query.
        /// </summary>
        /// <param name="index">Column Index</param>
        /// <param name="stripTableName">Remove the table prefix from the column name?</param>
        /// <param name="desc">Column schema information</param>
        /// <param name="conn">Connection holding the parsed query</param>
        /// <param name="properties">Name mapping properties</param>
        /// <returns></returns>
        private oik BuildColumn(int index, bool stripTableName, TColumnDesc desc, oyB conn, Qdw properties) {
            string catalog = null; string schemaName = null; string tableName = null; string tableAlias = null; string columnName; int dataType; string displayType; object length, scale; otM<TTypeEntry> types; TTypeEntry entry; TPrimitiveTypeEntry primitive; TTypeQualifiers qualifiers; System.Collections.Generic.IDictionary<string, TTypeQualifierValue> qualifierMap; System.Collections.Generic.IEnumerator<System.Collections.Generic.KeyValuePair<string, TTypeQualifierValue>> qualifierEnum; System.Collections.Generic.KeyValuePair<string, TTypeQualifierValue> qualifier; owx<owj> selectColumns; owj selectColumn; oyv table; int dotIndex; Mka tableNames; string prefix, remarks; oNU typeInfo; otM<string> extraProperties; int defaultSize, defaultPrecision, defaultScale; oik column;
            // The type defaults to 16 with no length or scale when the column type is not a single
            // primitive entry.
            if(properties != null) { columnName = properties.I(desc.O()); } else { columnName = desc.O(); } dataType = 16; displayType = null; length = null; scale = null; types = (otM<TTypeEntry>)desc.W().p(); if(types.Sy() == 1) { entry = types.Ly(0); if(entry.__isset.primitiveEntry) {
                    // For type 7 precision is stored as the length along with the scale; for all
                    // other types only characterMaximumLength is read.
                    primitive = entry.e(); dataType = Qds.l(primitive.W()); displayType = Qds.Q(primitive.W()); qualifiers = primitive.C(); if(qualifiers != null) { qualifierMap = qualifiers.x(); qualifierEnum = qualifierMap.GetEnumerator(); while(qualifierEnum.MoveNext()) { qualifier = qualifierEnum.Current; if(dataType == 7) { if(Fe.iy(qualifier.Key, "precision")) { length = qualifier.Value; } if(Fe.iy(qualifier.Key, "scale")) { scale = qualifier.Value; } } else { if(Fe.iy(qualifier.Key, "characterMaximumLength")) { length = qualifier.Value; } } } } } } if(conn != null && conn.FE() != null) {
                selectColumns = conn.FE().SD(); selectColumn = null; table = null; if(index < selectColumns.s()) {
                    // A select item without its own table falls back to the query's main table
                    // from Sa.
                    selectColumn = conn.FE().SD().W(index); if(!(selectColumn is oLF)) { table = selectColumn.FG(); if(selectColumn.FG() == null) { table = conn.FE().Sa(); } } } if(table != null) {
                    catalog = table.x(); schemaName = table.M();
                    if(properties != null) { tableName = properties.n(table.Q()); tableAlias = properties.n(table.j()); } else { tableName = table.Q(); tableAlias = table.j(); } } else {
                    // Without table information the part before the first dot is taken as both
                    // table name and alias; a leading dot at index 0 is ignored.
                    dotIndex = columnName.IndexOf('.'); if(dotIndex > 0) { tableName = MkG.O(columnName, 0, dotIndex); tableAlias = tableName; } } if(selectColumn == null || selectColumn is oLF) {
                    // Only the first matching prefix is stripped, compared case-insensitively
                    // against the lower-cased name plus a dot.
                    if(properties != null) { tableNames = properties.a.p(); while(tableNames.qw()) { prefix = (string)tableNames.qE(); if(columnName.ToLower().StartsWith(prefix.ToLower() + ".")) { columnName = MkG.Q(columnName, prefix.Length + 1); tableName = properties.n(prefix); tableAlias = properties.n(prefix); break; } } } else { if(tableName != null && columnName.ToLower().StartsWith(tableName.ToLower() + ".")) { columnName = MkG.Q(columnName, tableName.Length + 1); } } } }
            if(stripTableName) { columnName = StripTablePrefix(columnName); }
            // Qualifier values are unwrapped before the type info is built; any failure there is
            // rethrown as jt carrying only the message.
            remarks = desc.R(); if(typeInfoProvider != null) { typeInfo = null; try { if(length is TTypeQualifierValue) { length = ((TTypeQualifierValue)length).O(); } if(scale is TTypeQualifierValue) { scale = ((TTypeQualifierValue)scale).O(); } typeInfo = CreateTypeInfo(dataType, length, scale); } catch(System.Exception ex) { throw new jt("RSBException", ex.Message); } extraProperties = null; if(Fe.Da(displayType) == false) { extraProperties = new otM<string>(); extraProperties.O(0, "displayDataType"); extraProperties.O(1, displayType); } column = new oik(index, catalog, schemaName, tableName, tableAlias, columnName, columnName, dataType, 0, typeInfo.e, typeInfo.h, typeInfo.r, false, false, false, true, false, false, false, remarks, null, extraProperties); } else { defaultSize = yQ.t(dataType); defaultPrecision = yQ.h(dataType, defaultSize); defaultScale = yQ.g(dataType); column = new oik(index, catalog, schemaName, tableName, tableAlias, columnName, columnName, dataType, 0, defaultSize, defaultPrecision, defaultScale, false, false, false, true, false, false, false, remarks, null, null); } return column; }
        /// <summary>
        /// Returns true when the bit for the given row is set in the null bitmap.
        /// </summary>
        protected internal static bool IsNullAt(int row, byte[] nulls) {
            // Rows past the end of the bitmap read as not null. Bits run low-order first: row 10
            // checks byte 1 against mask 4.
            int bitCount = nulls.Length * 8; if(row >= bitCount) { return false; } if((nulls[row / 8] & NullBitMasks[row % 8]) != 0) { return true; } return false;
        }
        protected internal static int GetRowCount(TRowSet rows) {
            // The row count comes from the first column's value list; when there are no columns
            // the row-based list from U is counted, and null gives 0.
            TColumn first; int count; if(rows.d() != null && rows.d().Count > 0) { first = rows.d()[0]; if(first.__isset.stringVal) { count = first.e().x().Count; } else if(first.__isset.binaryVal) { count = first.n().x().Count; } else if(first.__isset.boolVal) { count = first.O().x().Count; } else if(first.__isset.byteVal) { count = first.l().x().Count; } else if(first.__isset.doubleVal) { count = first.Y().p().Count; } else if(first.__isset.i16Val) { count = first.j().C().Count; } else if(first.__isset.i32Val) { count = first.U().x().Count; } else if(first.__isset.i64Val) { count = first.h().A().Count; } else { count = 0; } } else { count = rows.U() == null ? 0 : rows.U().Count; } return count;
        }
        protected internal TRowSet FetchNextRowSet() {
            TRowSet result;
            lock(lockObject) {
                // Each request asks the server for at most fetchSize rows; the call is made under
                // the client's own lock so other users of the same client are not interleaved with
                // it.
                if(operationHandle != null && client != null) { object clientLock = client.wv(); TFetchResultsReq request = new TFetchResultsReq(operationHandle, (QLs)0, fetchSize); TFetchResultsResp response; lock(clientLock) { response = client.wm().PH(request); } result = response.Q(); } else { result = null; }
            }
            return result;
        }
        private void CloseOperation() {
            lock(lockObject) {
                // The handle is cleared after the close request, so later fetches return null.
                if(operationHandle != null && client != null) { object clientLock = client.wv(); lock(clientLock) { client.wm().PE(new TCloseOperationReq(operationHandle)); } operationHandle = null; }
            }
        }
        private oNU CreateTypeInfo(int dataType, object length, object scale) {
            oNU info = null; oNU result;
            switch(dataType) {
            case 2:
            case 8:
            case 10:
            case 11:
            case 12:
            // Character and length-bound types pass length as the third argument, type 7 also
            // passes scale, and types 1 and 16 pass length as the second argument.
            case 15: info = typeInfoProvider.e(dataType, null, length, null); break;
            case 7: info = typeInfoProvider.e(dataType, null, length, scale); break;
            case 6: info = typeInfoProvider.e(dataType, null, null, scale); break;
            case 1:
            case 16: info = typeInfoProvider.e(dataType, length, null, null); break;
            case 3:
            case 5: info = typeInfoProvider.e(dataType, null, null, null); break;
            default: info = typeInfoProvider.e(dataType, null, null, null); break; } result = info; return result;
        }
        #endregion
        #region Member Variable
        /// <summary>
        /// One mask per bit position 0 through 7; -128 is the signed form of the top bit 0x80.
        /// </summary>
        private static sbyte[] NullBitMasks = new sbyte[]{1, 2, 4, 8, 16, 32, 64, -128};
        #endregion
        #region Abstract Member Functions
        public abstract object cH(int p0, int p1);
        #endregion
        #region Member Variable
        protected internal TRowSet rowSet = null;
        protected internal object lockObject = new object();
        protected internal TTableSchema tableSchema;
        protected internal oyB connection;
        protected internal oik[] columns;
        protected internal int rowPosition;
        protected internal int rowsFetched;
        protected internal int columnCount;
        protected internal id conv;
        protected internal int fetchSize;
        protected internal Qde client;
        protected internal TOperationHandle operationHandle;
        protected internal MkN columnNameToIndex;
        protected internal UG typeInfoProvider;
        protected internal bool resolveColumnAliases;
        #endregion
    }
}
