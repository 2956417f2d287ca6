using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
namespace fi200n
{
	/// <summary>
	/// Result set over Hive rows held column by column. V is the cursor within the current batch g,
	/// E is the row count of that batch, and rows beyond it are fetched from the server on demand
	/// through the operation handle R.
	/// </summary>
	internal abstract class Wbj : bO
	{
		#region Fields

        /// <summary>
        /// The schema of the table.
        /// </summary>
        protected internal TTableSchema cti;
        /// <summary>
        /// The session associated with the resultset.
        /// </summary>
        protected internal VbN s;
        /// <summary>
        /// Set of result record columns.
        /// </summary>
        protected internal VAW[] c;
        /// <summary>
        /// The position of the column in the current row.
        /// </summary>
        protected internal int V;
        /// <summary>
        /// The end point of records in the result set.
        /// </summary>
        protected internal int E;
        /// <summary>
        /// The number of columns in the result set.
        /// </summary>
        protected internal int N;
        /// <summary>
        /// DateTimeTypesParser implementes parsing date and time row 
        /// </summary>
        protected internal sM ctj;
        /// <summary>
        /// The maximum number of retrieve.
        /// </summary>
        protected internal int i;
        /// <summary>
        /// The column metadata resource.
        /// </summary>
        protected internal WLV J;
        /// <summary>
        /// The handle of the remote operation.
        /// </summary>
        protected internal TOperationHandle R;
        /// <summary>
        /// The map of column label names to respective indexes.
        /// </summary>
        protected internal iOk p;
        /// <summary>
        /// The connection properties
        /// </summary>
        protected internal Lj j;
        protected internal bool ctk;
        /// <summary>
        /// The result set set retrieves.
        /// </summary>
        protected internal TRowSet g = null;
        private object syncRoot = new object();

        #endregion

        /// <summary>
        /// Returns the value at the cursor row for the given column. A dataType of -99 means no
        /// type was requested, and the column's own type is used instead.
        /// </summary>
        public abstract object ww(int columnIndex, int dataType);
        #region Constructors

        protected internal Wbj(TTableSchema schema, TRowSet rowSet, WLW labels, xj connection)
            : base()
        {
            // This constructor gets all rows at once and has no operation handle, so the fetch
            // size here is never sent to the server.
            this.i = 10000;
            this.cti = schema;
            this.g = rowSet;
            // E is derived from whichever typed vector the first column carries, so E is 0 when
            // the row set has no columns and no rows.
            this.E = n(this.g);
            if (connection != null)
            {
                this.ctk = connection.Fp();
            }
            // BuildColumns reads the ctk flag, so ctk must be set before this call. The row-set
            // constructor leaves s null, so no statement columns are used there.
            this.c = this.BuildColumns(this.s, this.cti, labels);
            this.N = this.cti.R().Count;
            // The cursor starts before the first row, and Qr must be called before any value can
            // be read.
            this.V = -1;
            this.ctj = sM.ayj.m();
            if (connection != null)
            {
                // The date and time parser gets the connection's UTC setting. Without a connection
                // it keeps its defaults.
                this.ctj.T(connection.DZ(VOM.UTC, true));
            }
        }
        /// <summary>
        /// Streaming constructor: g starts null and E starts 0, so the first Qr call goes straight
        /// to a server fetch.
        /// </summary>
        protected internal Wbj(VbN statement, TTableSchema schema, TOperationHandle operationHandle, WLV client, int fetchSize, WLW labels, xj connection)
            : base()
        {
            this.cti = schema;
            this.s = statement;
            this.J = client;
            this.i = fetchSize;
            this.R = operationHandle;
            if (connection != null)
            {
                // The connection properties j are needed by BuildColumn, so they must be set
                // before the columns are built. When j is null, column sizes fall back to type
                // defaults.
                this.j = connection.QS();
            }
            if (connection != null)
            {
                this.ctk = connection.Fp();
            }
            this.c = this.BuildColumns(this.s, this.cti, labels);
            this.N = this.cti.R().Count;
            this.V = -1;
            this.ctj = sM.ayj.m();
            if (connection != null)
            {
                this.ctj.T(connection.DZ(VOM.UTC, true));
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reads the previous row of the result set.
        /// </summary>
        /// <returns>true if the previous row is valid, false if there are no more rows.</returns>
        public bool QQ()
        {
            bool result;
            // At row 0 or before the first row, the cursor stays where it is.
            if (this.V <= 0)
            {
                result = false;
            }
            else
            {
                this.V--;
                result = true;
            }
            return result;
        }
        /// <summary>
        /// Reads the next row of the result set. Retrieves more rows after finishing prefetched records.
        /// </summary>
        /// <returns>true if the next row is valid, false if there are no more rows.</returns>
        public bool Qr()
        {
            bool result = false;
            // The loop moves within the current batch first and only fetches when the batch is
            // used up. A batch that comes back null or empty ends iteration with false.
            while (true)
            {
                if (this.V < this.E - 1)
                {
                    this.V++;
                    result = true;
                    break;
                }
                bool lockTaken = false;
                bool fetched = false;
                try
                {
                    Monitor.Enter(this.syncRoot, ref lockTaken);
                    try
                    {
                        TRowSet rowSet = this.FetchNextRowSet();
                        if (rowSet != null && n(rowSet) != 0)
                        {
                            this.g = rowSet;
                            this.E = n(this.g);
                            // After a fetch the cursor is reset to -1 so that the next loop pass
                            // moves it to row 0 of the new batch.
                            this.V = -1;
                            fetched = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        // If a fetch fails, the result set is closed, and the server operation
                        // with it, before the exception is rethrown.
                        this.QV();
                        throw ex;
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this.syncRoot);
                    }
                }
                if (!fetched)
                {
                    break;
                }
            }
            return result;
        }
        /// <summary>
        /// Moves resultset to the given row number, if the new row is valid. The first row number is 0.
        /// </summary>
        /// <param name="row">Row number to move</param>
        /// <returns>true if the new row is valid, false if it is not.</returns>
        public bool NL(int row)
        {
            bool result;
            // The requested row must lie within the current batch, otherwise the cursor stays
            // where it is and the call returns false.
            if (row <= -1 || row >= this.E)
            {
                result = false;
            }
            else
            {
                this.V = row;
                result = true;
            }
            return result;
        }
        /// <summary>
        /// Closes resultset.
        /// </summary>
        public void QV()
        {
            // Clearing the schema's column list also makes later column counts taken from the
            // schema 0.
            this.cti.R().Clear();
            this.V = -1;
            if (this.g != null)
            {
                this.g = null;
            }
            // The close request is sent only while the client is still connected and an operation
            // handle is held. CloseOperation then clears the handle, so a second close sends
            // nothing.
            if (this.J != null && this.J.ew() && this.R != null)
            {
                this.CloseOperation();
            }
        }
        /// <summary>
        /// Get columns information of the result set.
        /// </summary>
        /// <returns>Column set of the result set.</returns>
        public VOP[] QY()
        {
            VOP[] result = this.c;
            return result;
        }
        /// <summary>
        /// Get value from the result set of the given column index as an object.
        /// </summary>
        /// <param name="columnIndex">Column index.</param>
        /// <returns>Value of the given column.</returns>
        public object Ni(int columnIndex)
        {
            object result = this.ww(columnIndex, -99);
            return result;
        }
        /// <summary>
        /// Gets the number of columns in the result set.
        /// </summary>
        /// <returns>Number of columns.</returns>
        public int Qo()
        {
            int result = this.N;
            return result;
        }
        /// <summary>
        /// Gets the total count of records.
        /// </summary>
        /// <returns>-1 when there are columns, otherwise 0.</returns>
        public int QA()
        {
            // The total row count is unknown while streaming, so -1 is returned whenever columns
            // exist.
            int result = (this.c.Length > 0) ? (-1) : (0);
            return result;
        }
        public void NP(sj encoding)
        {
        }
        /// <summary>
        /// Map a label name of a column to its index.
        /// </summary>
        /// <param name="columnName">Name of the column is searched by.</param>
        /// <returns>Index of the column with the given name.</returns>
        public int b(string columnName)
        {
            int index;
            VAW column;
            string label;
            int result;
            if (this.c == null)
            {
                result = (-1);
            }
            else
            {
                // The label map is built lazily on first lookup and cached in p. Keys are
                // lower-case labels, so lookups ignore case.
                if (this.p == null)
                {
                    this.p = new iOk();
                    index = 0;
                    while (index < this.c.Length)
                    {
                        column = this.c[index];
                        label = column.G().ToLower();
                        // When several columns share a label, the first one wins. Its value is the
                        // column's position, so for labels a, b, a the map is {a:0, b:1}.
                        if (!this.p.ContainsKey(label))
                        {
                            this.p.j(label, index);
                        }
                        index++;
                    }
                }
                if (this.p.ContainsKey(columnName.ToLower()))
                {
                    result = (int)this.p.F(columnName.ToLower());
                }
                else
                {
                    result = (-1);
                }
            }
            return result;
        }

        #region Internal Methods

        /// <summary>
        /// Get converted data type from the client-assigned type and the server-assigned type.
        /// </summary>
        /// <param name="dataType">Data type which the client assigned.</param>
        /// <param name="columnIndex">Column's index</param>
        /// <returns>Proper data type for a value in the result set.</returns>
        protected internal int T(int dataType, int columnIndex)
        {
            int result;
            if (dataType == -99)
            {
                // -99 stands for "no type requested", and it resolves to the type the server
                // assigned to the column.
                result = this.c[columnIndex].c();
            }
            else
            {
                result = dataType;
            }
            return result;
        }
        /// <summary>
        /// Converts a value into the given data type.
        /// </summary>
        /// <param name="value">Value to convert</param>
        /// <param name="dataType">New data type</param>
        /// <returns>Converted value</returns>
        protected internal object v(object value, int dataType)
        {
            object result;
            if (value == null)
            {
                result = null;
            }
            else
            {
                // Type 16 goes through the parser's own conversion. The other listed types are
                // parsed from the value's string form, and any type not listed is returned
                // unchanged.
                switch (dataType)
                {
                    case 16:
                        result = this.ctj.fd(value);
                        break;
                    case 11:
                        result = this.ctj.x(value.ToString(), 11, 0);
                        break;
                    case 12:
                        result = this.ctj.x(value.ToString(), 12, 0);
                        break;
                    case 3:
                        result = this.ctj.x(value.ToString(), 3, 0);
                        break;
                    case 1:
                        result = this.ctj.x(value.ToString(), 1, 0);
                        break;
                    case 5:
                        result = this.ctj.x(value.ToString(), 5, 0);
                        break;
                    case 7:
                        result = this.ctj.x(value.ToString(), 7, 0);
                        break;
                    case 8:
                        result = this.ctj.x(value.ToString(), 8, 0);
                        break;
                    case 15:
                        result = this.ctj.x(value.ToString(), 15, 0);
                        break;
                    case 10:
                        result = this.ctj.x(value.ToString(), 10, 0);
                        break;
                    case 17:
                        result = this.ctj.x(value.ToString(), 17, 0);
                        break;
                    case 6:
                        result = this.ctj.x(value.ToString(), 6, 0);
                        break;
                    case 2:
                        result = this.ctj.x(value.ToString(), 2, 0);
                        break;
                    default:
                        result = value;
                        break;
                }
            }
            return result;
        }

        #endregion Internal Methods
        #endregion

        #region private functions
        /// <summary>
        /// Parse column identifiers in a result set.
        /// </summary>
        /// <param name="statement">The context in which columns are located.</param>
        /// <param name="schema">The table which the result set indicates.</param>
        /// <param name="labels">database lable list information received from back-end</param>
        /// <returns>Array of result columns</returns>
        private VAW[] BuildColumns(VbN statement, TTableSchema schema, WLW labels)
        {
            Vtt<VAW> columns = new Vtt<VAW>();
            iOk statementColumns = null;
            // Statement column names are consulted only when the ctk flag is set and the statement
            // has parsed column metadata. Entries of type VLN are left out of the name set.
            bool hasStatementColumns = this.ctk && statement != null && statement.d() != null;
            if (hasStatementColumns)
            {
                statementColumns = new iOk();
                Vki<Vkk> statementColumnList = statement.d().Af();
                int index = 0;
                while (index < statementColumnList.n())
                {
                    if (!(statementColumnList.n(index) is VLN))
                    {
                        statementColumns.j(statementColumnList.n(index).d().ToLower(), statementColumnList.n(index));
                    }
                    index++;
                }
            }
            Vtt<TColumnDesc> columnDescs = (Vtt<TColumnDesc>)schema.R();
            int ordinal = 0;
            while (ordinal < columnDescs.At())
            {
                TColumnDesc columnDesc = columnDescs.oN(ordinal);
                if (statementColumns == null)
                {
                    columns.Add(this.BuildColumn(ordinal, null, columnDesc, statement, labels));
                }
                else
                {
                    // A server column whose name matches a statement column is labelled through
                    // the server-label map. Any other name loses its "table." prefix.
                    if (statementColumns.ContainsKey(columnDesc.y().ToLower()))
                    {
                        columns.Add(this.BuildColumn(ordinal, null, columnDesc, statement, labels));
                    }
                    else
                    {
                        columns.Add(this.BuildColumn(ordinal, this.StripTablePrefix(columnDesc.y()), columnDesc, statement, labels));
                    }
                }
                ordinal++;
            }
            VAW[] result = columns.k();
            return result;
        }
        /// <summary>
        /// Get lable name of a column
        /// </summary>
        /// <param name="name">Column name which would dealed in this method</param>
        /// <returns>formatted column name</returns>
        private string StripTablePrefix(string name)
        {
            string result;
            // Only the text up to the first dot is dropped, so "t.a.b" becomes "a.b".
            if (name.Contains("."))
            {
                result = iOs.p(name, name.IndexOf(".") + 1);
            }
            else
            {
                result = name;
            }
            return result;
        }
        /// <summary>
        /// Constructs column set.
        /// </summary>
        /// <param name="ordinal">The column ordinal</param>
        /// <param name="label">The label name of a column</param>
        /// <param name="columnDesc">The current Thrift column</param>
        /// <param name="statement">The table metadata</param>
        /// <param name="labels">database lable list information received from back-end</param>
        /// <returns>The constructed column</returns>
        private VAW BuildColumn(int ordinal, string label, TColumnDesc columnDesc, VbN statement, WLW labels)
        {
            string catalog = null;
            string schemaName = null;
            string tableName = null;
            string baseTableName = null;
            string columnName;
            int dataType;
            object sizeQualifier, scaleQualifier;
            Vtt<TTypeEntry> typeEntries;
            TTypeEntry typeEntry;
            TPrimitiveTypeEntry primitiveEntry;
            TTypeQualifiers qualifiers;
            IDictionary<string, TTypeQualifierValue> qualifierMap;
            IEnumerator<KeyValuePair<string, TTypeQualifierValue>> enumerator;
            KeyValuePair<string, TTypeQualifierValue> qualifier;
            Vki<Vkk> statementColumns;
            Vkk statementColumn;
            Vbc table;
            int dotIndex;
            iOi viewNames;
            string viewName, comment;
            VEs sizeInfo;
            int columnSize, bufferLength, decimalDigits;
            VAW result;
            if (label == null)
            {
                if (labels != null)
                {
                    columnName = labels.H(columnDesc.y());
                }
                else
                {
                    columnName = columnDesc.y();
                }
            }
            else
            {
                columnName = label;
            }
            // Type 16 is the default when the type description is not a single primitive entry, as
            // with nested types.
            dataType = 16;
            sizeQualifier = null;
            scaleQualifier = null;
            typeEntries = (Vtt<TTypeEntry>)columnDesc.c().p();
            if (typeEntries.At() == 1)
            {
                typeEntry = typeEntries.oN(0);
                if (typeEntry.__isset.primitiveEntry)
                {
                    primitiveEntry = typeEntry.v();
                    dataType = WLR.k(primitiveEntry.W());
                    qualifiers = primitiveEntry.E();
                    if (qualifiers != null)
                    {
                        qualifierMap = qualifiers.E();
                        enumerator = qualifierMap.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            qualifier = enumerator.Current;
                            // For type 7, precision and scale are read from the qualifiers. For
                            // every other type only characterMaximumLength is read. Qualifier key
                            // names are compared with Ec.FP.
                            if (dataType == 7)
                            {
                                if (Ec.FP(qualifier.Key, "precision"))
                                {
                                    sizeQualifier = qualifier.Value;
                                }
                                if (Ec.FP(qualifier.Key, "scale"))
                                {
                                    scaleQualifier = qualifier.Value;
                                }
                            }
                            else
                            {
                                if (Ec.FP(qualifier.Key, "characterMaximumLength"))
                                {
                                    sizeQualifier = qualifier.Value;
                                }
                            }
                        }
                    }
                }
            }
            if (statement != null)
            {
                statementColumns = statement.d().Af();
                statementColumn = null;
                table = null;
                // Statement columns are matched to server columns by position, not by name.
                if (ordinal < statementColumns.n())
                {
                    statementColumn = statement.d().Af().n(ordinal);
                    if (!(statementColumn is VLN))
                    {
                        table = statementColumn.JQ();
                        // A column with no table of its own takes the statement's table.
                        if (statementColumn.JQ() == null)
                        {
                            table = statement.d().AU();
                        }
                    }
                }
                if (table != null)
                {
                    catalog = table.b();
                    schemaName = table.k();
                    if (labels != null)
                    {
                        tableName = labels.F(table.y());
                        baseTableName = labels.F(table.G());
                    }
                    else
                    {
                        tableName = table.y();
                        baseTableName = table.G();
                    }
                }
                else
                {
                    dotIndex = columnName.IndexOf('.');
                    // When no table is known, any text before the first dot becomes the table
                    // name. A name starting with a dot is ignored because the dot index must be
                    // above 0.
                    if (dotIndex > 0)
                    {
                        tableName = iOs.O(columnName, 0, dotIndex);
                        baseTableName = tableName;
                    }
                }
                // For unmatched or VLN columns, the view-name prefix is stripped from the label
                // and the view is mapped back to its real table name. The first view name that
                // matches is used.
                if (statementColumn == null || statementColumn is VLN)
                {
                    if (labels != null)
                    {
                        viewNames = labels.r.n();
                        while (viewNames.CQ())
                        {
                            viewName = (string)viewNames.CN();
                            if (columnName.ToLower().StartsWith(viewName.ToLower() + "."))
                            {
                                columnName = iOs.p(columnName, viewName.Length + 1);
                                tableName = labels.F(viewName);
                                baseTableName = labels.F(viewName);
                                break;
                            }
                        }
                    }
                    else
                    {
                        if (tableName != null && columnName.ToLower().StartsWith(tableName.ToLower() + "."))
                        {
                            columnName = iOs.p(columnName, tableName.Length + 1);
                        }
                    }
                }
            }
            comment = columnDesc.d();
            if (this.j == null)
            {
                columnSize = xt.n(dataType);
                bufferLength = xt.b(dataType, columnSize);
                decimalDigits = xt.O(dataType);
                result = new VAW(ordinal, catalog, schemaName, tableName, baseTableName, columnName, columnName, dataType, 0, columnSize, bufferLength, decimalDigits, false, false, false, true, false, false, false, comment, null, null);
            }
            else
            {
                sizeInfo = null;
                try
                {
                    if (sizeQualifier != null && sizeQualifier is TTypeQualifierValue)
                    {
                        sizeQualifier = ((TTypeQualifierValue)sizeQualifier).j();
                    }
                    if (scaleQualifier != null && scaleQualifier is TTypeQualifierValue)
                    {
                        scaleQualifier = ((TTypeQualifierValue)scaleQualifier).j();
                    }
                    sizeInfo = this.GetColumnSizeInfo(dataType, sizeQualifier, scaleQualifier);
                }
                catch (Exception ex)
                {
                    // A failure while working out the size is rethrown with only its message, not
                    // the original exception.
                    throw new NW("RSBException", ex.Message);
                }
                result = new VAW(ordinal, catalog, schemaName, tableName, baseTableName, columnName, columnName, dataType, 0, sizeInfo.e, sizeInfo.w, sizeInfo.C, false, false, false, true, false, false, false, comment, null, null);
            }
            return result;
        }
        #region static
        /// <summary>
        /// Checks whether the value given by a client is null or not.
        /// </summary>
        /// <param name="index">The index of a fetched value</param>
        /// <param name="nulls">Null field value of a current row.</param>
        /// <returns>true if given field value is null; false if the field value is not null.</returns>
        protected internal static bool F(int index, byte[] nulls)
        {
            // The null bitmap holds 8 rows per byte, with the lowest bit first. Row 10 is checked
            // as bit mask 4 of byte 1. Rows beyond the end of the bitmap count as not null.
            int bitCount = nulls.Length * 8;
            bool result;
            if (index >= bitCount)
            {
                result = false;
            }
            else
            {
                if ((nulls[index / 8] & Wbj.bitMasks[index % 8]) != 0)
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
            }
            return result;
        }
        /// <summary>
        /// Returns the number of rows in the given row set.
        /// </summary>
        /// <param name="rowSet">Row set to count. It is not null.</param>
        /// <returns>Total rows from the given row set.</returns>
        protected internal static int n(TRowSet rowSet)
        {
            TColumn firstColumn;
            int count;
            // The row count comes from the length of the first column's typed vector. Row-oriented
            // row sets fall back to their row list, and 0 rows are counted when that list is null.
            if (rowSet.x() != null && rowSet.x().Count > 0)
            {
                firstColumn = rowSet.x()[0];
                if (firstColumn.__isset.stringVal)
                {
                    count = firstColumn.O().u().Count;
                }
                else
                {
                    if (firstColumn.__isset.binaryVal)
                    {
                        count = firstColumn.c().k().Count;
                    }
                    else
                    {
                        if (firstColumn.__isset.boolVal)
                        {
                            count = firstColumn.s().v().Count;
                        }
                        else
                        {
                            if (firstColumn.__isset.byteVal)
                            {
                                count = firstColumn.d().O().Count;
                            }
                            else
                            {
                                if (firstColumn.__isset.doubleVal)
                                {
                                    count = firstColumn.R().T().Count;
                                }
                                else
                                {
                                    if (firstColumn.__isset.i16Val)
                                    {
                                        count = firstColumn.n().R().Count;
                                    }
                                    else
                                    {
                                        if (firstColumn.__isset.i32Val)
                                        {
                                            count = firstColumn.v().s().Count;
                                        }
                                        else
                                        {
                                            if (firstColumn.__isset.i64Val)
                                            {
                                                count = firstColumn.k().O().Count;
                                            }
                                            else
                                            {
                                                count = 0;
                                            }
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
            }
            else
            {
                count = ((rowSet.c() == null) ? (0) : (rowSet.c().Count));
            }
            return count;
        }
        #endregion
        /// <summary>
        /// Retrieves a result set from the result's offset information.
        /// </summary>
        /// <returns>Retrieved result set.</returns>
        private TRowSet FetchNextRowSet()
        {
            bool lockTaken = false;
            TRowSet result = null;
            try
            {
                Monitor.Enter(this.syncRoot, ref lockTaken);
                if (this.R != null)
                {
                    // Each fetch asks for at most i rows. The first constructor sets i to 10000.
                    TFetchResultsReq request = new TFetchResultsReq(this.R, default(WbV), (long)this.i);
                    TFetchResultsResp response = this.J.eD().gr(request);
                    result = response.a();
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this.syncRoot);
                }
            }
            return result;
        }
        /// <summary>
        /// Closes an operation that is created in a place like execution.
        /// </summary>
        private void CloseOperation()
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this.syncRoot, ref lockTaken);
                if (this.R != null)
                {
                    this.J.eD().gN(new TCloseOperationReq(this.R));
                    this.R = null;
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this.syncRoot);
                }
            }
        }
        /// <summary>
        /// Parse and convert a column's size and precision according to its type.
        /// </summary>
        /// <param name="dataType">A column's data type</param>
        /// <param name="size">A column's Maximum length in the case of character or Precision in the case of decimal and timestamp type</param>
        /// <param name="scale">A column's precision in the case of decimal type or Scale in the case of timestamp type </param>
        /// <returns>Converted size and precision for timestamp type, or simply each of them.</returns>
        private VEs GetColumnSizeInfo(int dataType, object size, object scale)
        {
            VEs info = null;
            VEs result;
            switch (dataType)
            {
                case 2:
                case 8:
                case 10:
                case 11:
                case 12:
                case 15:
                    // Different types take the server qualifiers in different argument positions.
                    // Type 7 uses precision and scale, type 6 uses scale only, and types 1 and 16
                    // pass the size as the first argument.
                    info = this.j.p(dataType, null, size, null);
                    break;
                case 7:
                    info = this.j.p(dataType, null, size, scale);
                    break;
                case 6:
                    info = this.j.p(dataType, null, null, scale);
                    break;
                case 1:
                case 16:
                    info = this.j.p(dataType, size, null, null);
                    break;
                case 3:
                case 5:
                    info = this.j.p(dataType, null, null, null);
                    break;
                default:
                    info = this.j.p(dataType, null, null, null);
                    break;
            }
            result = info;
            return result;
        }

        #endregion
        private static sbyte[] bitMasks = new sbyte[]
		{
			1,
			2,
			4,
			8,
			16,
			32,
			64,
			-128
		};
	}
}
