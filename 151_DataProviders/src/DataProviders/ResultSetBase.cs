/*
 * Base for result sets built from a server row-set response. It turns the table schema into
 * ColumnDefinition objects, keeps a cursor over the current row set, and can pull further row sets
 * through an OperationManager. Constructors set the context, type resolver and qualifier stripping
 * before building columns, since column building reads them. MoveNext moves rowIndex through
 * currentRowSet and replaces the set when it is used up, and Close clears state and ends the
 * server operation. Subclasses provide GetValue, while helpers here handle name lookup, type-code
 * conversion, null bitmaps and row counting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace DataProviders {
    internal abstract class ResultSetBase : IBlockReader {
        protected internal TRowSet currentRowSet = null;

        protected internal DatabaseContext context;
        protected internal TTableSchema schema;
        protected internal ExecuteCommand statement;
        protected internal ColumnDefinition[] columns;
        /// <summary>
        /// rowIndex is -1 before the first row of the current set. rowCount is the size of
        /// currentRowSet and bounds rowIndex.
        /// </summary>
        protected internal int rowIndex, rowCount, columnCount;
        protected internal ValueCodec valueConverter;
        protected internal ISessionContext sessionClient;
        protected internal TOperationHandle operationHandle;
        /// <summary>
        /// Built lazily by FindColumnIndex, mapping lowercased column names to positions.
        /// </summary>
        protected internal RetryPolicy columnIndexMap;
        protected internal ColumnTypeResolver typeInfoFactory;

        protected internal bool stripQualifiers, httpTestFileEnabled;
        /// <summary>
        /// Created only when a constructor's resetCursor flag is set. Null means no further row
        /// sets can be fetched.
        /// </summary>
        protected internal OperationManager fetcher;
        protected internal object syncRoot = new object();

        public abstract object GetValue(int ordinal, int desiredType);

        protected internal ResultSetBase(TTableSchema tableSchema, TRowSet resultSet, NameResolver parsedColumnList, DatabaseContext props) : this(null, tableSchema, resultSet, parsedColumnList, props) { }

        /// <summary>
        /// CountRows reads resultSet directly, so this constructor expects a non-null row set. It
        /// never creates a fetcher, so MoveNext stops at the end of this set.
        /// </summary>
        protected internal ResultSetBase(ExecuteCommand statement, TTableSchema tableSchema, TRowSet resultSet, NameResolver parsedColumnList, DatabaseContext props) {
            this.statement = statement;
            this.schema = tableSchema;
            this.currentRowSet = resultSet;
            this.rowCount = CountRows(this.currentRowSet);

            // context and typeInfoFactory must be in place before BuildColumns, which picks its
            // metadata path by whether typeInfoFactory is set.
            if (props != null) {
                this.context = props;
                this.typeInfoFactory = props.GetColumnTypeResolver();
            }

            if (props != null) {
                this.stripQualifiers = props.StripColumnQualifiers();
            }

            this.columns = BuildColumns(this.statement, this.schema, parsedColumnList);
            this.columnCount = this.schema.GetColumns().Count;
            this.rowIndex = -1;

            this.valueConverter = ValueCodec.Create(props);
            if (props != null) {
                // NativeTypeConversion defaults to true when the property is missing.
                this.valueConverter.SetFlag(props.GetBoolean(ConfigKey.NativeTypeConversion, true));
            }
        }

        protected internal ResultSetBase(ExecuteCommand statement, TTableSchema tableSchema, TOperationHandle opHandle, ISessionContext connection, int batchSize, int asyncExecTimeout, NameResolver parsedColumnList, DatabaseContext props) : this(statement, tableSchema, (TRowSet)null, opHandle, true, connection, batchSize, asyncExecTimeout, parsedColumnList, props) { }

        protected internal ResultSetBase(ExecuteCommand statement, TTableSchema tableSchema, TRowSet resultSet, TOperationHandle opHandle, ISessionContext connection, int batchSize, int asyncExecTimeout, NameResolver parsedColumnList, DatabaseContext props) : this(statement, tableSchema, resultSet, opHandle, true, connection, batchSize, asyncExecTimeout, parsedColumnList, props) { }

        protected internal ResultSetBase(ExecuteCommand statement, TTableSchema tableSchema, TRowSet resultSet, TOperationHandle opHandle, bool resetCursor, ISessionContext connection, int batchSize, int asyncExecTimeout, NameResolver parsedColumnList, DatabaseContext props) {
            this.schema = tableSchema;
            // resultSet is optional here. Without it rowCount stays 0, and the first MoveNext goes
            // straight to the fetcher.
            if (resultSet != null) {
                this.currentRowSet = resultSet;
                this.rowCount = CountRows(this.currentRowSet);
            }
            this.statement = statement;
            this.sessionClient = connection;
            this.operationHandle = opHandle;
            if (props != null) {
                this.context = props;
                this.typeInfoFactory = props.GetColumnTypeResolver();
            }

            if (props != null) {
                this.stripQualifiers = props.StripColumnQualifiers();
            }

            this.columns = BuildColumns(this.statement, this.schema, parsedColumnList);
            this.columnCount = this.schema.GetColumns().Count;
            this.rowIndex = -1;

            this.valueConverter = ValueCodec.Create(props);
            if (props != null) {
                this.valueConverter.SetFlag(props.GetBoolean(ConfigKey.NativeTypeConversion, true));
            }
            this.httpTestFileEnabled = false;
            // Either HTTPTestFile or GenerateHTTPTestFile being non-empty sets the flag, which
            // makes Close skip the direct close request. props is read without a null check here,
            // so it is required.
            if (!(KeywordValidator.IsNullOrEmpty(props.GetProperty("HTTPTestFile")) && KeywordValidator.IsNullOrEmpty(props.GetProperty("GenerateHTTPTestFile")))) {
                this.httpTestFileEnabled = true;
            }

            // The fetcher is given the operation handle here, before any MoveNext asks it for
            // results.
            if (resetCursor) {
                this.fetcher = new OperationManager(batchSize, asyncExecTimeout, props, connection);
                this.fetcher.Submit(this.operationHandle);
            }
        }

        public bool MovePrevious() {
            // Stops at row 0 and moves only within the current row set; earlier row sets are not
            // kept.
            if (this.rowIndex <= 0) {
                return false;
            } else {
                this.rowIndex--;
                return true;
            }
        }

        public virtual bool MoveNext() {
            while (true) {
                // With rowCount 3, rowIndex steps through 0, 1 and 2. At 2 the test fails and the
                // next row set is fetched.
                if (this.rowIndex < this.rowCount - 1) {
                    this.rowIndex++;
                    return true;
                }

                if (fetcher == null) return false;
                // An error recorded by the fetcher is rethrown before asking for more rows.
                if (fetcher.GetLastError() != null)
                    throw fetcher.GetLastError();

                TRowSet rowSet = fetcher.FetchResults(operationHandle);

                // A null or empty row set ends iteration. Otherwise rowIndex is reset to -1, so
                // the next loop pass lands on row 0.
                if (rowSet == null || CountRows(rowSet) == 0) return false;
                this.currentRowSet = rowSet;
                this.rowCount = CountRows(currentRowSet);
                this.rowIndex = -1;
            }
        }

        public bool TrySetRowIndex(int rowNum) {
            // The check tests rowNum, so only a row inside the current row set is accepted.
            if ((rowNum <= -1) || (rowNum >= rowCount)) return false;
            else {
                this.rowIndex = rowNum;
                return true;
            }
        }

        public virtual void Close() {
            // Clears the column list of the schema object itself, so anything else holding the
            // same schema sees it empty.
            schema.GetColumns().Clear();
            rowIndex = -1;
            if (this.currentRowSet != null) {
                currentRowSet = null;
            }

            // Both the fetcher and the direct request may close the operation. The direct one is
            // skipped when an HTTP test file is configured.
            if (operationHandle != null && fetcher != null) {
                fetcher.CloseOperation(operationHandle);
            }

            if (!httpTestFileEnabled && sessionClient != null && operationHandle != null) {
                this.CloseOperation(sessionClient, operationHandle);
            }
        }

        private void CloseOperation(ISessionContext session, TOperationHandle handle) {
            Object mon = session.GetSyncRoot();
            // lockTaken records whether Monitor.Enter succeeded, so the finally block only exits a
            // lock it holds.
            bool lockTaken = false;
            try {
                Monitor.Enter(mon, ref lockTaken);
                session.GetClient().CloseOperation(new TCloseOperationReq(handle));
            } catch (Exception e) {
                if (context.GetLogger() != null) {
                    context.GetLogger().ReportError(3, LogLevel.Default, KeywordValidator.Format("Close operation {0} failed. Exception: {1}.", new string[] { handle.ToString(), KeywordValidator.GetMessage(e) }), new object[0]);
                }
            } finally {
                if (lockTaken) { Monitor.Exit(mon); }
            }
        }

        public ColumnInfo[] GetColumns() {
            // The internal array itself is returned, so changes made by callers show up in this
            // result set.
            ColumnInfo[] _Columns = this.columns;
            return _Columns;
        }

        public object GetColumnValue(int columnIndex) {
            object _retval = GetValue(columnIndex, -99);
            return _retval;
        }

        public int GetColumnCount() {
            int _count = this.columnCount;
            return _count;
        }

        public int GetInitialRowIndex() {
            // -1 when there are columns, 0 for a result with no columns.
            int _int = (this.columns.Length > 0) ? -1 : 0;
            return _int;
        }

        public void SetOptions(FetchDirection directionOfFetch) {
            // Noop
        }

        /// <summary>
        /// Lookup is case-insensitive through ToLower on both sides, and with duplicate names the
        /// first column wins. For columns Id and ID, id gives 0; an unknown name, or no columns,
        /// gives -1.
        /// </summary>
        public int FindColumnIndex(string str) {
            int _retval;
            if (this.columns == null) {
                _retval = -1;
            } else {
                if (columnIndexMap == null) {
                    columnIndexMap = new RetryPolicy();
                    for (int l = 0; l < this.columns.Length; l++) {
                        ColumnDefinition _Column = this.columns[l];
                        string _ColumnName = _Column.GetColumnName().ToLower();
                        if (!columnIndexMap.ContainsKey(_ColumnName)) {
                            // The value stored is the column position.
                            columnIndexMap.Put(_ColumnName, l);
                        }
                    }
                }

                _retval = columnIndexMap.ContainsKey(str.ToLower()) ? (int)columnIndexMap.Get(str.ToLower()) : -1;
            }

            return _retval;
        }

        protected internal int ResolveLength(int desiredType, int i) {
            // Returns a type code: -99 becomes the column's own type, and anything else passes
            // through.
            int _retval = (desiredType == -99) ? this.columns[i].GetDataType() : desiredType;
            return _retval;
        }


        protected internal object ConvertValue(object o, int type, int scale) {
            object _retval;
            if (o == null) {
                _retval = null;
            } else {
                // Type 16 is formatted by the codec, and each other listed type is converted from
                // the value's text with the given scale. Unlisted types return the value
                // unchanged.
                switch (type) {
                    case 16:
                        _retval = valueConverter.FormatValue(o);
                        break;
                    case 11:
                        _retval = valueConverter.ConvertValue(o.ToString(), 11, scale);
                        break;
                    case 12:
                        _retval = valueConverter.ConvertValue(o.ToString(), 12, scale);
                        break;
                    case 3:
                        _retval = valueConverter.ConvertValue(o.ToString(), 3, scale);
                        break;
                    case 1:
                        _retval = valueConverter.ConvertValue(o.ToString(), 1, scale);
                        break;
                    case 5:
                        _retval = valueConverter.ConvertValue(o.ToString(), 5, scale);
                        break;
                    case 7:
                        _retval = valueConverter.ConvertValue(o.ToString(), 7, scale);
                        break;
                    case 8:
                        _retval = valueConverter.ConvertValue(o.ToString(), 8, scale);
                        break;
                    case 15:
                        _retval = valueConverter.ConvertValue(o.ToString(), 15, scale);
                        break;
                    case 10:
                        _retval = valueConverter.ConvertValue(o.ToString(), 10, scale);
                        break;
                    case 17:
                        _retval = valueConverter.ConvertValue(o.ToString(), 17, scale);
                        break;
                    case 6:
                        _retval = valueConverter.ConvertValue(o.ToString(), 6, scale);
                        break;
                    case 14:
                        _retval = valueConverter.ConvertValue(o.ToString(), 14, scale);
                        break;
                    default:
                        _retval = o;
                        break;
                }
            }

            return _retval;
        }

        private ColumnDefinition[] BuildColumns(ExecuteCommand command, TTableSchema tableSchema, NameResolver resolver) {
            ItemList<ColumnDefinition> _retval;
            int i = 0;
            _retval = new ItemList<ColumnDefinition>();
            // One ColumnDefinition per schema column, in schema order, with the position as its
            // index.
            ItemList<TColumnDesc> _Columns = (ItemList<TColumnDesc>)tableSchema.GetColumns();
            for (; i < _Columns.CountItems(); i++) {
                TColumnDesc tColumnDesc = _Columns.GetItemAt(i);
                _retval.Add(this.BuildColumn(i, stripQualifiers, tColumnDesc, command, resolver));
            }

            return _retval.ToArray();
        }

        private string StripQualifier(string o) {
            string _retval;
            // Drops everything up to the first dot: t.col gives col, and a.b.c gives b.c.
            if (o.Contains(".")) {
                _retval = SqlFormatter.Substring(o, o.IndexOf(".") + 1);
            } else {
                _retval = o;
            }

            return _retval;
        }

        private ColumnDefinition BuildColumn(int columnIndex, bool stripTable, TColumnDesc columnDesc, ExecuteCommand command, NameResolver resolver) {

            string _schemaName = null;
            string _tableName = null;
            string _tableAlias = null;
            string _Column = null;

            // The display name is the resolver's alias when a resolver is given, otherwise the
            // server's column name.
            string presentation_ColumnName = (resolver != null) ? resolver.GetAlias(columnDesc.GetColumnName()) : columnDesc.GetColumnName();

            // Type 16 is the fallback when the column does not have exactly one primitive type
            // entry.
            int type = 16;
            string sqlType = null;
            object prec = null;
            object scale = null;

            ItemList<TTypeEntry> entries = (ItemList<TTypeEntry>)columnDesc.GetTypeDesc().GetTypes();
            if (entries.CountItems() == 1) {
                TTypeEntry typeEntry = entries.GetItemAt(0);
                if (typeEntry.__isset.primitiveEntry) {
                    TPrimitiveTypeEntry primitiveEntry = typeEntry.GetPrimitiveEntry();

                    type = TypeCodeMapper.ToColumnTypeCode(primitiveEntry.GetTypeId());
                    sqlType = TypeCodeMapper.ToTypeName(primitiveEntry.GetTypeId());
                    TTypeQualifiers _qualifiers = primitiveEntry.GetTypeQualifiers();

                    if (_qualifiers != null) {
                        System.Collections.Generic.IDictionary<string, TTypeQualifierValue> _typeQualifiers = _qualifiers.GetQualifiers();
                        IEnumerator<KeyValuePair<string, TTypeQualifierValue>> it = _typeQualifiers.GetEnumerator();

                        while (it.MoveNext()) {
                            KeyValuePair<string, TTypeQualifierValue> typeQualifiersPair = it.Current;

                            // Type 7 takes the precision and scale qualifiers; every other type
                            // takes characterMaximumLength as prec. Keys match regardless of case.
                            if (type == 7) {
                                if (KeywordValidator.EqualsIgnoreCase(typeQualifiersPair.Key, "precision")) {
                                    prec = typeQualifiersPair.Value;
                                }
                                if (KeywordValidator.EqualsIgnoreCase(typeQualifiersPair.Key, "scale")) {
                                    scale = typeQualifiersPair.Value;
                                }
                            } else {
                                if (KeywordValidator.EqualsIgnoreCase(typeQualifiersPair.Key, "characterMaximumLength")) {
                                    prec = typeQualifiersPair.Value;
                                }
                            }
                        }
                    }
                }
            }

            // Table details come only from a parsed select statement; without one, all table
            // fields stay null.
            if (command != null && command.GetSelectStatement() != null) {
                ExprList<ExprNode> _SchemaTableColumns = command.GetSelectStatement().GetColumns();
                ExprNode _SchemaTableColumn = null;
                TableReference _SchemaTable = null;

                // The select-list item at the same position gives the table: its own table, or the
                // statement's table when it has none. Pseudo columns, and positions past the end
                // of the select list, give no table.
                if (columnIndex < _SchemaTableColumns.GetCount()) {
                    _SchemaTableColumn = command.GetSelectStatement().GetColumns().GetItem(columnIndex);
                    if (!(_SchemaTableColumn is PseudoColumnNode)) {
                        _SchemaTable = _SchemaTableColumn.GetTable();
                        if (_SchemaTableColumn.GetTable() == null) {
                            _SchemaTable = command.GetSelectStatement().GetTable();
                        }
                    }
                }

                if (_SchemaTable != null) {
                    // _schemaName takes the reference's raw text, _tableName its alias, _Column
                    // its table name and _tableAlias its schema name, mapped back through the
                    // resolver when one is present.
                    _schemaName = _SchemaTable.GetRawText();
                    _tableName = _SchemaTable.GetAliasName();

                    if (resolver != null) {
                        _Column = resolver.GetOriginalName(_SchemaTable.GetTableName());
                        _tableAlias = resolver.GetOriginalName(_SchemaTable.GetSchemaName());
                    } else {
                        _Column = _SchemaTable.GetTableName();
                        _tableAlias = _SchemaTable.GetSchemaName();
                    }
                } else {
                    // Without a table reference, a dotted name supplies the qualifier: orders.id
                    // sets _Column and _tableAlias to orders. A dot at index 0 is ignored.
                    var dotInd = presentation_ColumnName.IndexOf('.');
                    if (dotInd > 0) {
                        _Column = SqlFormatter.Substring(presentation_ColumnName, 0, dotInd);
                        _tableAlias = _Column;
                    }
                }

                // For pseudo or unmatched columns, the table prefix is removed from the display
                // name. With a resolver, the first reverse name followed by a dot that matches in
                // any case is removed; without one, the qualifier found above is removed, so
                // orders.id becomes id.
                if (_SchemaTableColumn == null || _SchemaTableColumn is PseudoColumnNode) {
                    if (resolver != null) {
                        KeyEnumerator tablenames = resolver.ReverseNames.GetKeys();

                        while (tablenames.MoveNext()) {
                            string t = (string)tablenames.GetCurrent();

                            if (presentation_ColumnName.ToLower().StartsWith(t.ToLower() + ".")) {
                                presentation_ColumnName = SqlFormatter.Substring(presentation_ColumnName, t.Length + 1);
                                _Column = resolver.GetOriginalName(t);
                                _tableAlias = resolver.GetOriginalName(t);
                                break;
                            }
                        }
                    } else {
                        if (_Column != null && presentation_ColumnName.ToLower().StartsWith(_Column.ToLower() + ".")) {
                            presentation_ColumnName = SqlFormatter.Substring(presentation_ColumnName, _Column.Length + 1);
                        }
                    }
                }
            }

            // Qualifier stripping runs last, so after the prefix removal above only the remaining
            // text is cut at its first dot.
            if (stripTable)
                presentation_ColumnName = StripQualifier(presentation_ColumnName);

            string _comment = columnDesc.GetComment();

            if (this.typeInfoFactory != null) {
                ColumnSchema _temp1 = null;
                try {
                    // Qualifier objects are unwrapped to their values before the resolver sees
                    // them.
                    if (prec != null && prec is TTypeQualifierValue) {
                        prec = ((TTypeQualifierValue)prec).GetValue();
                    }
                    if (scale != null && scale is TTypeQualifierValue) {
                        scale = ((TTypeQualifierValue)scale).GetValue();
                    }
                    _temp1 = GetTypeData(type, prec, scale);
                } catch (Exception e) {
                    // Any resolver failure is rethrown as NotSupportedException2 with RSBException
                    // as its first argument and the original message.
                    throw new NotSupportedException2("RSBException", e.Message);
                }

                ItemList<string> displayDataType = null;
                // When a type name is known, it is passed as a two-item list: the key
                // displayDataType followed by the name.
                if (KeywordValidator.IsNullOrEmpty(sqlType) == false) {
                    displayDataType = new ItemList<string>();
                    displayDataType.InsertItem(0, "displayDataType");
                    displayDataType.InsertItem(1, sqlType);
                }

                return new ColumnDefinition(columnIndex, _schemaName, _tableName, _Column, _tableAlias, presentation_ColumnName, presentation_ColumnName, type, 0, _temp1.ColumnSize, _temp1.Precision, _temp1.Scale, false, false, false, true, false, false, false, _comment, null, displayDataType);
            } else {
                // Without a type resolver, size, precision and scale come from SqlTypeInfo for the
                // type alone, and the qualifiers read above are not used.
                int _temp1 = SqlTypeInfo.GetColumnSize(type),
                    _temp2 = SqlTypeInfo.GetPrecision(type, _temp1),
                    _temp3 = SqlTypeInfo.GetScale(type);

                return new ColumnDefinition(columnIndex, _schemaName, _tableName, _Column, _tableAlias, presentation_ColumnName, presentation_ColumnName, type, 0, _temp1, _temp2, _temp3, false, false, false, true, false, false, false, _comment, null, null);
            }
        }

        /// <summary>
        /// Bits are read low bit first within each byte, so i 10 checks byte 1 with mask 4. An
        /// index past the end of the bitmap counts as not null.
        /// </summary>
        protected internal static bool IsNull(int i, byte[] nulls) {
            int _nullBit = (nulls.Length * 8);
            if (i >= _nullBit) {
                return false;
            } else {
                // The byte is promoted to int, so mask -128 still matches the top bit: a byte of
                // 128 gives 128 & -128 = 128, which is non-zero.
                if ((nulls[(i / 8)] & BitMasks[i % 8]) != 0) {
                    return true;
                } else {
                    return false;
                }
            }
        }

        private static sbyte[] BitMasks = new sbyte[] { 1, 2, 4, 8, 16, 32, 64, -128 };

        protected internal static int CountRows(TRowSet resultSet) {
            // Columnar row sets are counted by the values of the first column's set variant, and
            // row-based sets by their row list, or 0 when that list is null. A first column with
            // no known variant counts as 0.
            if (resultSet.GetColumns() != null && resultSet.GetColumns().Count > 0) {
                TColumn column = resultSet.GetColumns()[0];
                if (column.__isset.stringVal) {
                    return column.GetStringVal().GetValues().Count;
                } else if (column.__isset.binaryVal) {
                    return column.GetBinaryVal().GetValues().Count;
                } else if (column.__isset.boolVal) {
                    return column.GetBoolVal().GetValues().Count;
                } else if (column.__isset.byteVal) {
                    return column.GetByteVal().GetValues().Count;
                } else if (column.__isset.doubleVal) {
                    return column.GetDoubleVal().GetValues().Count;
                } else if (column.__isset.i16Val) {
                    return column.GetI16Val().GetValues().Count;
                } else if (column.__isset.i32Val) {
                    return column.GetI32Val().GetValues().Count;
                } else if (column.__isset.i64Val) {
                    return column.GetI64Val().GetValues().Count;
                }
            } else {
                return (resultSet.GetRows() == null) ? 0 : resultSet.GetRows().Count;
            }

            return 0;
        }

        private ColumnSchema GetTypeData(int type, object prec, object scale) {
            ColumnSchema _retval = null;
            // The type decides which qualifiers reach the resolver. Type 7 gets prec and scale, 6
            // only scale, and 1 and 16 get prec as the second argument. The listed types get prec
            // as the third argument, and all others get nothing.
            switch (type) {
                case 8:
                case 10:
                case 11:
                case 12:
                case 14:
                case 15:
                    _retval = typeInfoFactory.Resolve(type, null, prec, null);
                    break;
                case 7:
                    _retval = typeInfoFactory.Resolve(type, null, prec, scale);
                    break;
                case 6:
                    _retval = typeInfoFactory.Resolve(type, null, null, scale);
                    break;
                case 1:
                case 16:
                    _retval = typeInfoFactory.Resolve(type, prec, null, null);
                    break;
                case 3:
                case 5:
                    _retval = typeInfoFactory.Resolve(type, null, null, null);
                    break;
                default:
                    _retval = typeInfoFactory.Resolve(type, null, null, null);
                    break;
            }

            return _retval;
        }

    }
}
