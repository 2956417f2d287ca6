/*
 * Produces readers over a table's row history between two SCN bounds, plus two driver dialect
 * classes. FlashbackTableProvider keeps a per-table cache of enablement and minimum/maximum
 * versions_startscn. CreateReader rewrites the incoming statement through a subclass's BuildQuery,
 * runs it on the executor, and wraps the result in MappedDataReader, which rebuilds the column
 * metadata with table-level values. VersionQueryBuilder adds a CdcDataReader on top, which
 * reshapes that schema into a change layout with start, active, end, operation and version columns
 * and maps each output index back to a wrapped column. The reader's GetColumns must run before any
 * value is read.
 */
using System;
using System.Text;

namespace DataProvider
{
    /// <summary>
    /// Wraps a ResultSet and supplies its own column metadata. Values are still read from the
    /// wrapped result; only the schema and the type argument used by GetColumnValue come from the
    /// rebuilt entries.
    /// </summary>
    internal sealed class MappedDataReader : ResultSet
    {
        /// <summary>
        /// Every value read, HasError and Close go to this result.
        /// </summary>
        private ResultSet _basePago;
        /// <summary>
        /// Holds one entry per wrapped column, in the same order, so position i here is position i
        /// in the wrapped result.
        /// </summary>
        private ExtendedSettings[] _drivedSchema;
        private ValueConverter3 _converter;

        /// <summary>
        /// drivedSchema must hold at least one entry, because its first entry supplies the catalog,
        /// schema, table and display values stamped onto every column. The wrapped result must be
        /// non-null, because its columns are read at once.
        /// </summary>
        public MappedDataReader(ResultSet pago, ConnectionSettings5[] drivedSchema)
        {
            _basePago = pago;

            _converter = ValueConverter3.Default.Clone();

            // The wrapped result's columns decide how many entries the rebuilt schema has and
            // their order, not drivedSchema.
            ConnectionSettings5[] newSchema = _basePago.GetColumns();
            _drivedSchema = new ExtendedSettings[newSchema.Length];

            for (int schemaIndex = 0; schemaIndex < newSchema.Length; schemaIndex++)
            {
                // The first pass builds every entry with CreateColumnFor. This pass alone applies
                // the fixed port and timeout for the deleted-flag column.
                _drivedSchema[schemaIndex] = CreateColumnFor(newSchema[schemaIndex], drivedSchema[0].GetHost(), drivedSchema[0].GetDatabase(), drivedSchema[0].GetUsername(), drivedSchema[0].GetDisplayName());
                // The entry is then replaced with CreateColumn of the first drivedSchema entry
                // whose GetPassword value StringUtil.tA accepts against it. A column with no
                // accepted entry keeps its first-pass form, including the table-level values from
                // drivedSchema[0].
                for (int k = 0; k < drivedSchema.Length; k++)
                {
                    if (StringUtil.tA(_drivedSchema[schemaIndex].GetPassword(), drivedSchema[k].GetPassword()))
                    {
                        _drivedSchema[schemaIndex] = CreateColumn(drivedSchema[k]);
                        break;
                    }
                }
            }
        }

        public bool AtEnd()
        {
            bool ret = false;
            return ret;
        }

        public bool HasError()
        {
            bool ret = _basePago.HasError();
            return ret;
        }

        public bool IsNullAt(int index)
        {
            bool ret = false;
            return ret;
        }

        public void Close()
        {
            if (_basePago != null)
            {
                _basePago.Close();
            }
        }

        /// <summary>
        /// Returns the internal array itself through array covariance, so callers such as
        /// CdcDataReader share the same ExtendedSettings objects. Storing a ConnectionSettings5
        /// that is not an ExtendedSettings into the returned array throws
        /// ArrayTypeMismatchException.
        /// </summary>
        public ConnectionSettings5[] GetColumns()
        {
            ConnectionSettings5[] ret = _drivedSchema;
            return ret;
        }

        public object GetColumnValue(int index)
        {
            // The type argument comes from the rebuilt entry's GetPort value. For example, if
            // entry 2 has GetPort() of 6, this calls the wrapped GetRawValue(2, 6). A deleted-flag
            // column that kept its first-pass form passes 3 here.
            object ret = _basePago.GetRawValue(index, _drivedSchema[index].GetPort());
            return ret;
        }

        public object GetRawValue(int index, int type)
        {
            // Unlike GetColumnValue, this passes the caller's type through unchanged and ignores
            // the rebuilt schema.
            object ret = _basePago.GetRawValue(index, type);
            return ret;
        }

        public int GetDepth()
        {
            int ret = 0;
            return ret;
        }

        public int GetRecordsAffected()
        {
            int ret = 0;
            return ret;
        }

        public void SetFilter(IConnectionHandler token)
        {
        }

        /// <summary>
        /// Copies the column's own catalog, schema and table values. GetUsername fills two slots
        /// and GetPassword fills two slots. The flag pattern false, false, false, true, false,
        /// false, false is shared with every other ExtendedSettings built in this document. It is
        /// protected internal so CdcDataReader can build identical entries.
        /// </summary>
        protected internal ExtendedSettings CreateColumn(ConnectionSettings5 column)
        {
            ExtendedSettings ret = new ExtendedSettings(column.GetId(), column.GetHost(), column.GetDatabase(), column.GetUsername(), column.GetUsername(), column.GetPassword(), column.GetPassword(), column.GetPort(), column.GetTimeout(), column.GetRetryCount(), column.GetRetryDelay(), column.GetPoolSize(), false, false, false, true, false, false, false, column.GetCharset(), column.GetCollation(), OptionListHelpers.GetOptionsOf(column));
            return ret;
        }

        /// <summary>
        /// Same shape as CreateColumn, except that the four leading string slots take the supplied
        /// values instead of the column's own. Callers pass GetDisplayName into the parameter named
        /// isNullable.
        /// </summary>
        protected internal ExtendedSettings CreateColumnFor(ConnectionSettings5 column, string tableCatalog, string tableSchema, string tableName, string isNullable)
        {
            ExtendedSettings ret;
            // When StringUtil.tA accepts the column's GetPassword value against the deleted-flag
            // alias that DeleteVersionQueryBuilder emits, port and timeout are both set to 3
            // instead of being copied.
            if (StringUtil.tA(column.GetPassword(), "_cdatasync_deleted"))
            {
                ret = new ExtendedSettings(column.GetId(), tableCatalog, tableSchema, tableName, isNullable, column.GetPassword(), column.GetPassword(), 3, 3, column.GetRetryCount(), column.GetRetryDelay(), column.GetPoolSize(), false, false, false, true, false, false, false, column.GetCharset(), column.GetCollation(), OptionListHelpers.GetOptionsOf(column));
            }
            else
            {
                ret = new ExtendedSettings(column.GetId(), tableCatalog, tableSchema, tableName, isNullable, column.GetPassword(), column.GetPassword(), column.GetPort(), column.GetTimeout(), column.GetRetryCount(), column.GetRetryDelay(), column.GetPoolSize(), false, false, false, true, false, false, false, column.GetCharset(), column.GetCollation(), OptionListHelpers.GetOptionsOf(column));
            }
            return ret;
        }
    }

    /// <summary>
    /// Presents a MappedDataReader under a reshaped schema. Output column i reads wrapped column
    /// _columnMap[i]. The end column has no source and always reads as null. The schema and map are
    /// built on the first GetColumns call.
    /// </summary>
    internal sealed class CdcDataReader : ResultSet
    {
        private MappedDataReader _dummyPago;
        /// <summary>
        /// Stays null until GetColumns first runs, and is then reused. Because _columnMap is
        /// created at the same moment, IsNullAt, GetColumnValue and GetRawValue throw
        /// NullReferenceException for any non-negative index if GetColumns was never called.
        /// </summary>
        private ExtendedSettings[] _modifiedSchema = null;
        /// <summary>
        /// Maps an output position to a wrapped position. The end slot holds -1. The version slot
        /// holds the position of the SCN or check column.
        /// </summary>
        private int[] _columnMap;
        /// <summary>
        /// When both flags are set, _withOperation decides the layout in GetColumns and _withStats
        /// is ignored there.
        /// </summary>
        private bool _withStats = false, _withOperation = false;

        /// <summary>
        /// These are the output positions of the marker columns. Each stays -1 until GetColumns
        /// sets it, and any marker that a layout does not use keeps -1.
        /// </summary>
        internal int activeIndex = -1, startIndex = -1, endIndex = -1, operationIndex = -1, versionIndex = -1;
        public CdcDataReader(MappedDataReader dummyPago, bool withStats, bool withOperation)
        {
            _withStats = withStats;
            _withOperation = withOperation;
            _dummyPago = dummyPago;
        }

        public bool AtEnd()
        {
            bool ret = _dummyPago.AtEnd();
            return ret;
        }

        public bool HasError()
        {
            bool ret = _dummyPago.HasError();
            return ret;
        }

        public bool IsNullAt(int index)
        {
            // The end column has no wrapped counterpart, so it reports null here before the map is
            // consulted.
            bool ret = index == endIndex || _dummyPago.IsNullAt(_columnMap[index]);
            return ret;
        }

        public void Close()
        {
            if (_dummyPago != null)
            {
                _dummyPago.Close();
            }
        }

        public ConnectionSettings5[] GetColumns()
        {
            if (_modifiedSchema == null)
            {
                ConnectionSettings5[] oldSchema = _dummyPago.GetColumns();
                // Table-level values come from the first wrapped column, so the wrapped schema
                // must not be empty.
                string cat = oldSchema[0].GetHost();
                string schem = oldSchema[0].GetDatabase();
                string tablename = oldSchema[0].GetUsername();
                string nullable = oldSchema[0].GetDisplayName();

                int newSchemaLength;
                int newMappedLength;
                // Layout sizes: the operation layout adds one slot for version; the stats layout
                // adds two, for end and then version; the plain layout adds one for end. For
                // example, with 5 wrapped columns and stats, the result has 7 entries: 0 to 4
                // mirror the wrapped columns, 5 is end and 6 is version.
                if (this._withOperation)
                {
                    newSchemaLength = oldSchema.Length + 1;
                    newMappedLength = oldSchema.Length + 1;
                }
                else
                {
                    if (this._withStats)
                    {
                        newSchemaLength = oldSchema.Length + 2;
                        newMappedLength = oldSchema.Length + 2;
                    }
                    else
                    {
                        newSchemaLength = oldSchema.Length + 1;
                        newMappedLength = oldSchema.Length + 1;
                    }
                }
                _modifiedSchema = new ExtendedSettings[newSchemaLength];
                _columnMap = new int[newMappedLength];

                if (this._withOperation)
                {
                    // The version column is always the last slot. Here it directly follows the
                    // wrapped columns.
                    versionIndex = newSchemaLength - 1;
                    for (int schemaIndex = 0; schemaIndex < oldSchema.Length; schemaIndex++)
                    {
                        _modifiedSchema[schemaIndex] = CreateColumnFor(oldSchema[schemaIndex], cat, schem, tablename, nullable);
                        // Only the positions are recorded in this pass. The entries at these
                        // positions are overwritten with fixed definitions after the loop.
                        if (StringUtil.tA(_modifiedSchema[schemaIndex].GetPassword(), "_cdatasync_start"))
                        {
                            startIndex = schemaIndex;
                        }
                        else if (StringUtil.tA(_modifiedSchema[schemaIndex].GetPassword(), "_cdatasync_operation"))
                        {
                            operationIndex = schemaIndex;
                        }
                        else if (StringUtil.tA(_modifiedSchema[schemaIndex].GetPassword(), LogMinerCdcBase.ScnColumn) || StringUtil.tA(_modifiedSchema[schemaIndex].GetPassword(), "_cdatasync_checkcolumn"))
                        {
                            // The version slot of the map points at the wrapped SCN or check
                            // column, so reading the version column returns that column's value.
                            _columnMap[versionIndex] = schemaIndex;
                        }
                        // Finds the first wrapped column whose GetPassword value StringUtil.tA
                        // accepts, maps this output slot to it and rebuilds the entry with
                        // CreateColumn. If none is accepted, the map slot keeps the int default 0
                        // and the entry keeps its CreateColumnFor form.
                        for (int columnIndex = 0; columnIndex < oldSchema.Length; columnIndex++)
                        {
                            if (StringUtil.tA(_modifiedSchema[schemaIndex].GetPassword(), oldSchema[columnIndex].GetPassword()))
                            {
                                _columnMap[schemaIndex] = columnIndex;
                                _modifiedSchema[schemaIndex] = CreateColumn(oldSchema[columnIndex]);
                                break;
                            }
                        }
                    }
                    // The wrapped schema must contain both the start and the operation columns.
                    // Otherwise startIndex or operationIndex is still -1 and these assignments
                    // throw IndexOutOfRangeException.
                    _modifiedSchema[startIndex] = new ExtendedSettings(startIndex, cat, schem, tablename, nullable, "_cdatasync_start", "_cdatasync_start", 6, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
                    _modifiedSchema[operationIndex] = new ExtendedSettings(operationIndex, cat, schem, tablename, nullable, "_cdatasync_operation", "_cdatasync_operation", 16, 0, 100, 0, 0, false, false, false, true, false, false, false, null, null, null);
                    // The version entry takes as its id the wrapped position it reads from, while
                    // the other fixed entries take their own output position.
                    _modifiedSchema[versionIndex] = new ExtendedSettings(_columnMap[versionIndex], cat, schem, tablename, nullable, "_cdatasync_version", "_cdatasync_version", 16, 0, 100, 0, 0, false, false, false, true, false, false, false, null, null, null);
                }
                else
                {
                    if (this._withStats)
                    {
                        // In the stats layout, end and version occupy the two slots directly after
                        // the wrapped columns. Both indexes are set before the loop so that the
                        // version map slot can be written inside it.
                        endIndex = oldSchema.Length;
                        versionIndex = oldSchema.Length + 1;
                        for (int schemaIndex = 0; schemaIndex < oldSchema.Length; schemaIndex++)
                        {
                            _modifiedSchema[schemaIndex] = CreateColumnFor(oldSchema[schemaIndex], cat, schem, tablename, nullable);
                            if (StringUtil.tA(_modifiedSchema[schemaIndex].GetPassword(), "_cdatasync_start"))
                            {
                                startIndex = schemaIndex;
                            }
                            else if (StringUtil.tA(_modifiedSchema[schemaIndex].GetPassword(), "_cdatasync_active"))
                            {
                                activeIndex = schemaIndex;
                            }
                            else if (StringUtil.tA(_modifiedSchema[schemaIndex].GetPassword(), "_cdatasync_operation"))
                            {
                                operationIndex = schemaIndex;
                            }
                            else if (StringUtil.tA(_modifiedSchema[schemaIndex].GetPassword(), LogMinerCdcBase.ScnColumn) || StringUtil.tA(_modifiedSchema[schemaIndex].GetPassword(), "_cdatasync_checkcolumn"))
                            {
                                // Same as the operation layout: the version slot is pointed at the
                                // wrapped SCN or check column.
                                _columnMap[versionIndex] = schemaIndex;
                            }
                            for (int columnIndex = 0; columnIndex < oldSchema.Length; columnIndex++)
                            {
                                if (StringUtil.tA(_modifiedSchema[schemaIndex].GetPassword(), oldSchema[columnIndex].GetPassword()))
                                {
                                    _columnMap[schemaIndex] = columnIndex;
                                    _modifiedSchema[schemaIndex] = CreateColumn(oldSchema[columnIndex]);
                                    break;
                                }
                            }
                        }
                        // -1 is never used to index the wrapped reader, because every read checks
                        // endIndex first.
                        _columnMap[endIndex] = -1;
                        // Active, start and operation must all have been found in the wrapped
                        // schema. A missing one leaves its index at -1, and its assignment throws.
                        _modifiedSchema[activeIndex] = new ExtendedSettings(activeIndex, cat, schem, tablename, nullable, "_cdatasync_active", "_cdatasync_active", 3, 0, 5, 0, 0, false, false, false, true, false, false, false, null, null, null);
                        _modifiedSchema[startIndex] = new ExtendedSettings(startIndex, cat, schem, tablename, nullable, "_cdatasync_start", "_cdatasync_start", 6, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
                        _modifiedSchema[endIndex] = new ExtendedSettings(endIndex, cat, schem, tablename, nullable, "_cdatasync_end", "_cdatasync_end", 6, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
                        _modifiedSchema[operationIndex] = new ExtendedSettings(operationIndex, cat, schem, tablename, nullable, "_cdatasync_operation", "_cdatasync_operation", 16, 0, 100, 0, 0, false, false, false, true, false, false, false, null, null, null);
                        _modifiedSchema[versionIndex] = new ExtendedSettings(_columnMap[versionIndex], cat, schem, tablename, nullable, "_cdatasync_version", "_cdatasync_version", 16, 0, 100, 0, 0, false, false, false, true, false, false, false, null, null, null);
                    }
                    else
                    {
                        // The plain layout has no operation or version column, so only start and
                        // active are located.
                        for (int schemaIndex = 0; schemaIndex < oldSchema.Length; schemaIndex++)
                        {
                            _modifiedSchema[schemaIndex] = CreateColumnFor(oldSchema[schemaIndex], cat, schem, tablename, nullable);
                            if (StringUtil.tA(_modifiedSchema[schemaIndex].GetPassword(), "_cdatasync_start"))
                            {
                                startIndex = schemaIndex;
                            }
                            else if (StringUtil.tA(_modifiedSchema[schemaIndex].GetPassword(), "_cdatasync_active"))
                            {
                                activeIndex = schemaIndex;
                            }
                            for (int columnIndex = 0; columnIndex < oldSchema.Length; columnIndex++)
                            {
                                if (StringUtil.tA(_modifiedSchema[schemaIndex].GetPassword(), oldSchema[columnIndex].GetPassword()))
                                {
                                    _columnMap[schemaIndex] = columnIndex;
                                    _modifiedSchema[schemaIndex] = CreateColumn(oldSchema[columnIndex]);
                                    break;
                                }
                            }
                        }
                        // Here endIndex is set only after the loop, since nothing inside the loop
                        // needs it in this layout.
                        endIndex = oldSchema.Length;
                        _columnMap[endIndex] = -1;
                        // Start and active must both be present in the wrapped schema, as in the
                        // other layouts.
                        _modifiedSchema[activeIndex] = new ExtendedSettings(activeIndex, cat, schem, tablename, nullable, "_cdatasync_active", "_cdatasync_active", 3, 0, 5, 0, 0, false, false, false, true, false, false, false, null, null, null);
                        _modifiedSchema[startIndex] = new ExtendedSettings(startIndex, cat, schem, tablename, nullable, "_cdatasync_start", "_cdatasync_start", 6, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
                        _modifiedSchema[endIndex] = new ExtendedSettings(endIndex, cat, schem, tablename, nullable, "_cdatasync_end", "_cdatasync_end", 6, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
                    }
                }
            }
            // Later calls return this same cached array, and the index fields keep the values set
            // on the first call.
            return _modifiedSchema;
        }

        public object GetColumnValue(int index)
        {
            // The end column returns null without touching the wrapped reader. Every other index
            // is translated first. For example, in the stats layout with 5 wrapped columns, index
            // 6 reads the wrapped column recorded in _columnMap[6].
            object ret = index == endIndex ? (null) : _dummyPago.GetColumnValue(_columnMap[index]);
            return ret;
        }

        public object GetRawValue(int index, int type)
        {
            // Same translation as GetColumnValue, with the caller's type passed through to the
            // wrapped reader.
            object ret = index == endIndex ? (null) : _dummyPago.GetRawValue(_columnMap[index], type);
            return ret;
        }

        public int GetDepth()
        {
            // Reports the output column count, which is 0 until GetColumns has built the schema.
            int ret;
            if (_modifiedSchema != null)
            {
                ret = _modifiedSchema.Length;
            }
            else
            {
                ret = 0;
            }
            return ret;
        }

        public int GetRecordsAffected()
        {
            int ret = _dummyPago.GetRecordsAffected();
            return ret;
        }

        public void SetFilter(IConnectionHandler token)
        {
            _dummyPago.SetFilter(token);
        }

        private ExtendedSettings CreateColumn(ConnectionSettings5 column)
        {
            // Delegates to the wrapped reader so that entries in both readers are built
            // identically.
            ExtendedSettings ret = _dummyPago.CreateColumn(column);
            return ret;
        }

        private ExtendedSettings CreateColumnFor(ConnectionSettings5 column, string tableCatalog, string tableSchema, string tableName, string isNullable)
        {
            ExtendedSettings ret = _dummyPago.CreateColumnFor(column, tableCatalog, tableSchema, tableName, isNullable);
            return ret;
        }
    }

    /// <summary>
    /// Shared base for the version-query strategies. It resolves the target table from a statement,
    /// checks and caches the table's version range, has the subclass build the replacement SQL,
    /// executes it, and drops the cache entry afterwards.
    /// </summary>
    internal abstract class FlashbackTableProvider : ChangeSyncStrategy
    {
        /// <summary>
        /// Used both for the metadata lookups (columns, enablement, SCN range) and for running the
        /// rewritten statement.
        /// </summary>
        private DataAccessBase _directExecutor;
        /// <summary>
        /// Holds cached table entries keyed by the quoted name from composeTableName. GetTableInfo
        /// fills it and RemoveTableInfo empties it one table at a time.
        /// </summary>
        private RecordList2<FlashbackTableProvider.TableVersionInfo> _tableInfoList = new RecordList2<FlashbackTableProvider.TableVersionInfo>();

        public FlashbackTableProvider(DataAccessBase directExecutor)
        {
            _directExecutor = directExecutor;
        }

        /// <summary>
        /// Returns the full SQL text that replaces the caller's statement. It receives the cached
        /// range and the columns selected by the caller.
        /// </summary>
        protected internal abstract string BuildQuery(FlashbackTableProvider.TableVersionInfo tableInfo, ConnectionSettings5[] tablecolumns);

        public void OnChanged(RecordList2<object> changes, object state)
        { }

        public string GetMinScn(string catalog, string schma, string tableName)
        {
            // Loads and caches the table's range on a cache miss, then passes MinScn through
            // StringUtil.vk.
            string ret = StringUtil.vk(GetTableInfo(catalog, schma, tableName).MinScn);
            return ret;
        }

        public string GetMaxScn(string catalog, string schma, string tableName)
        {
            string ret = StringUtil.vk(GetTableInfo(catalog, schma, tableName).MaxScn);
            return ret;

        }

        /// <summary>
        /// Matches the alias that both BuildQuery overrides give versions_startscn, so callers can
        /// refer to the version value by this name.
        /// </summary>
        public string GetCheckColumnName(string catalog, string schma, string tableName)
        {
            string ret = "_cdatasync_checkcolumn";
            return ret;
        }

        public virtual ResultSet CreateReader(CDataStatement token, TypedValueList sqlParameters)
        {
            ResultSet innerPago = null;
            ConnectionSettings5[] tbCols = null;
            // If any link in this chain is null, nothing is rewritten or executed, and
            // MappedDataReader is constructed with both innerPago and tbCols still null.
            if (token != null &&
                token.ww() != null &&
                token.ww().r() != null &&
                token.ww().r().d() != null)
            {
                QualifiedName tdf = token.ww().r().d().GX();
                TableVersionInfo tableInfo = GetTableInfo(tdf.GetCatalog(), tdf.GetSchema(), tdf.GetName());

                // A table whose enablement check failed cannot be read here and raises
                // DetailedException instead.
                if (tableInfo != null && tableInfo.IsEnabled)
                {
                    // The table's full column list serves as the source for the select list and
                    // also as the schema passed to MappedDataReader.
                    tbCols = _directExecutor.GetColumns(tdf.GetCatalog(), tdf.GetSchema(), tdf.GetName(), null);
                    //Compose the select column list
                    ItemList2<SqlNode> selectBinding = token.ww().r().d().Ga();
                    // Has one slot per select item, in the caller's order, so BuildQuery emits
                    // columns in that order.
                    ConnectionSettings5[] filteredCols = new ConnectionSettings5[selectBinding.GetCount()];
                    for (int i = 0; i < selectBinding.GetCount(); i++)
                    {
                        SqlNode column = selectBinding.GetAt(i);
                        // A wildcard is accepted only as the sole select item. For example,
                        // selecting only the wildcard takes every table column, while a wildcard
                        // plus a named column throws.
                        if (column is WildcardSource)
                        {
                            if (selectBinding.GetCount() > 1)
                            {
                                throw new DetailedException("OracleFlashback", "Cannot support replicating both wildcard column and general columns, table: " + tdf.GetQualifiedName());
                            }
                            else
                            {
                                filteredCols = tbCols;
                            }
                        }
                        else
                        {
                            // Each table column whose GetPassword value StringUtil.tA accepts
                            // against the item's q() value is stored in slot i, so when more than
                            // one is accepted the last one is kept. If none is accepted, slot i
                            // stays null.
                            foreach (ConnectionSettings5 col in tbCols)
                            {
                                if (StringUtil.tA(col.GetPassword(), column.q()))
                                {
                                    filteredCols[i] = col;
                                }
                            }
                        }
                    }
                    // When the statement carries this predicate, the parameter bound to the check
                    // column supplies the new lower bound. StringUtil.tH receives the parameter
                    // text and the current MinScn.
                    Predicate xpathClause = token.ww().r().d().Gy();
                    if (xpathClause != null)
                    {
                        TypedValue column = ConnectionHelper.FindParameterByName(sqlParameters, (ValueExpression)ConnectionHelper.FindFirstByType(xpathClause, "_cdatasync_checkcolumn", false));
                        tableInfo.MinScn = StringUtil.tH(column.ToText(), tableInfo.MinScn);//re assign the minimum version
                    }
                    // This runs after any MinScn change, so the SQL uses the caller's last version
                    // as its lower bound.
                    string selectQuery = BuildQuery(tableInfo, filteredCols);
                    token.Vi(new NamedItem(ParsedStatement.ParseSingle(selectQuery), 1));
                }
                else
                {
                    throw new DetailedException("OracleFlashBack", "The feature is disabled");
                }
                // Once the statement has run, the table's cache entry is dropped. The next call
                // for the table therefore repeats the enablement check and reloads the range, and
                // the MinScn overwrite above does not persist.
                innerPago = _directExecutor.CreateTable(token, null, 0);
                this.RemoveTableInfo(tdf.GetCatalog(), tdf.GetSchema(), tdf.GetName());
            }
            // The result is always a MappedDataReader, which VersionQueryBuilder relies on when it
            // casts.
            ResultSet ret = new MappedDataReader(innerPago, tbCols);
            return ret;
        }

        public int CompareVersion(string catalog, string schma, string tableName, object lastVersion)
        {
            int ret;
            // Three outcomes are possible: avc when there is no version or it lies outside the
            // range, avb when it lies inside, and avd when it equals the current maximum.
            if (lastVersion == null)
            {
                ret = DataAccessBase.avc;
            }
            else
            {
                long min = this.GetTableInfo(catalog, schma, tableName).MinScn;
                long max = this.GetTableInfo(catalog, schma, tableName).MaxScn;
                // The stored version text is converted with StringUtil.tH, with -1 passed as its
                // second argument.
                long cmpd = StringUtil.tH((string)lastVersion, -1L);
                // The range is half-open, from min inclusive to max exclusive. For example, with
                // min 100 and max 200: "150" gives avb, "200" gives avd, and "99" or "250" gives
                // avc.
                if (cmpd < min || cmpd >= max)
                {
                    if (cmpd == max)
                    {
                        ret = DataAccessBase.avd;
                    }
                    else
                    {
                        ret = DataAccessBase.avc;
                    }
                }
                else
                {
                    ret = DataAccessBase.avb;
                }
            }
            return ret;
        }

        public void Invalidate(string catalog, string schma, string tableName, object lastVersion)
        {
            // Drops the cached range whatever lastVersion holds, so the next lookup queries the
            // database again.
            this.RemoveTableInfo(catalog, schma, tableName);
        }

        public bool SupportsDeletes()
        {
            bool ret = false;
            return ret;
        }

        public bool SupportsActiveRows()
        {
            bool ret = false;
            return ret;
        }

        public bool SupportsTimeTravel()
        {
            bool ret = true;
            return ret;
        }

        /// <summary>
        /// Finds the cached entry by composed name, or builds a new one, and never returns null.
        /// reloadTableNew rethrows its errors, so a failed load caches nothing and the next call
        /// tries again.
        /// </summary>
        private TableVersionInfo GetTableInfo(string catalog, string schma, string tableName)
        {
            string combinedTableName = composeTableName(catalog, schma, tableName);
            if (_tableInfoList != null)
            {
                for (int i = 0; i < _tableInfoList.Length(); i++)
                {
                    if (StringUtil.tA(_tableInfoList.GetAt(i).Name, combinedTableName))
                    {
                        return _tableInfoList.GetAt(i);
                    }
                }
            }
            TableVersionInfo newInfo = new TableVersionInfo();
            newInfo.Name = combinedTableName;
            // The enablement check uses the bare table name only, without catalog or schema.
            newInfo.IsEnabled = this.IsFlashbackEnabled(tableName);
            reloadTableNew(newInfo);
            _tableInfoList.Add(newInfo);
            return newInfo;
        }

        /// <summary>
        /// Queries the flashback archive view for a row with this table name and status ENABLED,
        /// and compares the first returned column with the name.
        /// </summary>
        private bool IsFlashbackEnabled(string tableName)
        {
            ResultSet checkedPago = null;
            CDataStatement prepareToken = null;
            string returnStr = "";
            try
            {
                TypedValueList prepareSQLParams = new TypedValueList();
                // The parameter names match the value expressions in the predicates below, which
                // bind the name and the status literal.
                prepareSQLParams.Add(new TypedValue("@p1", 16, tableName));
                prepareSQLParams.Add(new TypedValue("@p2", 16, "ENABLED"));

                // The statement is assembled as a syntax tree, passed through IdentifierFormatter
                // and parsed back into a statement for the executor.
                ComparePredicate compare1 = new ComparePredicate(new ColumnExpression(@"TABLE_NAME"), ComparisonKind.Equal, new ValueExpression(@"@p1"));
                ComparePredicate compare2 = new ComparePredicate(new ColumnExpression(@"STATUS"), ComparisonKind.Equal, new ValueExpression(@"@p2"));
                BinaryPredicate whereClause = new BinaryPredicate(compare1, CompareOperator.And, compare2);

                ItemList2<SqlNode> columns = new ItemList2<SqlNode>();
                columns.Add(new ColumnExpression(@"TABLE_NAME", @"TABLE_NAME", null));

                DerivedTable selectStmt = new DerivedTable(null);
                selectStmt.yu(QualifiedName.BeginWithParts(@"", @"", @"DBA_FLASHBACK_ARCHIVE_TABLES").GetAlias());
                selectStmt.ac(columns);
                selectStmt.aS(whereClause);

                IdentifierFormatter rootNode = IdentifierFormatter.I();
                rootNode.q(selectStmt);

                prepareToken = _directExecutor.CreateTableHandle(new NamedItem(ParsedStatement.ParseSingle(rootNode.j()), 1));
                checkedPago = _directExecutor.CreateTable(prepareToken, prepareSQLParams, 0);
                // The first column is read only when HasError returns true. Otherwise returnStr
                // keeps its initial value for the comparison at the end.
                if (checkedPago.HasError())
                {
                    returnStr = (string)checkedPago.GetRawValue(0, 16);
                }
            }
            catch (System.Exception e)
            {
                // Errors are passed to the executor's x method and are not rethrown, so a failed
                // check still reaches the final comparison.
                _directExecutor.x(StringUtil.xB(e), 2);
            }
            finally
            {
                // Each cleanup step has its own try, so a failure closing the result still lets
                // the statement be released and does not replace the method's return value.
                if (checkedPago != null)
                {
                    try
                    {
                        checkedPago.Close();
                    }
                    catch (System.Exception) { }
                }
                if (prepareToken != null)
                {
                    try
                    {
                        prepareToken.wh();
                    }
                    catch (System.Exception) { }
                }
            }
            return StringUtil.tA(returnStr, tableName);
        }

        /// <summary>
        /// Fills MinScn and MaxScn from the minimum and maximum versions_startscn across the
        /// table's whole version history. A missing column or a null value leaves the field
        /// unchanged, which for a new entry means 0.
        /// </summary>
        private void reloadTableNew(TableVersionInfo tableInfo)
        {
            ResultSet result = null;
            CDataStatement manualToken = null;
            try
            {
                //get the SQL to retrieve the minimum_version and version information
                StringBuilder versionInfoOperatorSql = new StringBuilder();
                versionInfoOperatorSql.Append(@"SELECT MIN(versions_startscn) AS MINIMUM_VERSION, MAX(versions_startscn) AS CURRENT_VERSION FROM ");
                // Name is the quoted name from composeTableName, with embedded double quotes
                // already doubled, and is appended directly into the SQL text.
                versionInfoOperatorSql.Append(tableInfo.Name);
                versionInfoOperatorSql.Append(@" versions between SCN MINVALUE AND MAXVALUE");
                RawStatement sqlCmd = new RawStatement(new TokenStream(versionInfoOperatorSql.ToString()), null);
                IdentifierFormatter rootNode = IdentifierFormatter.I();
                rootNode.q(sqlCmd);
                manualToken = _directExecutor.CreateTableHandle(new NamedItem(ParsedStatement.ParseSingle(rootNode.j()), 1));
                result = _directExecutor.CreateTable(manualToken, null, 0);
                ColumnInfoCollection versionInfoPago = new ColumnInfoCollection(result.GetColumns());
                // Columns are located by ordinal lookup rather than by position, and -1 skips a
                // column that was not found.
                int minIndex = versionInfoPago.FindOrdinal("MINIMUM_VERSION", null);
                int versionIndex = versionInfoPago.FindOrdinal("CURRENT_VERSION", null);
                if (result.HasError())
                {
                    if (minIndex > -1)
                    {
                        object objVersion = result.GetRawValue(minIndex, 12);
                        if (objVersion != null)
                        {
                            // This unboxing cast succeeds only when the boxed value is exactly a
                            // long. Any other numeric type throws InvalidCastException, which the
                            // catch below logs and rethrows.
                            tableInfo.MinScn = (long)objVersion;
                        }
                    }
                    if (versionIndex > -1)
                    {
                        object objVersion = result.GetRawValue(versionIndex, 12);
                        if (objVersion != null)
                        {
                            tableInfo.MaxScn = (long)objVersion;
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // Unlike IsFlashbackEnabled, failures here are rethrown after logging, so
                // GetTableInfo never caches a half-loaded entry.
                _directExecutor.x(StringUtil.xB(e), 2);
                throw;
            }
            finally
            {
                if (result != null)
                {
                    try
                    {
                        result.Close();
                    }
                    catch (System.Exception) { }
                }
                if (manualToken != null)
                {
                    try
                    {
                        manualToken.wh();
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Builds a double-quoted, dot-separated name. Catalog and schema are left out when
        /// StringUtil.vO returns true for them. For example, with the catalog left out, schema HR
        /// and table My"T give "HR"."My""T".
        /// </summary>
        private string composeTableName(string catalog, string schma, string tableName)
        {
            System.Text.StringBuilder tableConnector = new StringBuilder();

            if (!StringUtil.vO(catalog))
            {
                tableConnector.Append(@"""").Append(EscapeIdentifier(catalog)).Append(@""".");
            }
            if (!StringUtil.vO(schma))
            {
                tableConnector.Append(@"""").Append(EscapeIdentifier(schma)).Append(@""".");
            }
            tableConnector.Append(@"""").Append(EscapeIdentifier(tableName)).Append(@"""");

            string ret = tableConnector.ToString();
            return ret;
        }

        private static string EscapeIdentifier(string name)
        {
            // Doubling each embedded double quote keeps the identifier inside its quotes. A null
            // name stays null, and StringBuilder.Append of a null string appends nothing.
            string ret = name == null ? null : name.Replace(@"""", @"""""");
            return ret;
        }

        /// <summary>
        /// Removes the cached entries whose composed name StringUtil.tA accepts against the target
        /// name.
        /// </summary>
        private void RemoveTableInfo(string catalog, string schma, string tableName)
        {
            string aimName = this.composeTableName(catalog, schma, tableName);
            if (_tableInfoList != null && _tableInfoList.Length() > 0)
            {
                for (int i = 0; i < _tableInfoList.Length(); i++)
                {
                    if (StringUtil.tA(_tableInfoList.GetAt(i).Name, aimName))
                    {
                        _tableInfoList.RemoveAtPosition(i);
                    }
                }
            }
        }

        /// <summary>
        /// One cache entry per table. Name is both the lookup key and the text placed in the
        /// generated SQL, and MinScn and MaxScn become the VERSIONS BETWEEN SCN bounds.
        /// </summary>
        public sealed class TableVersionInfo
        {
            public string Name;
            public long MinScn;
            public long MaxScn;
            public bool IsEnabled = false;
        }
    }

    /// <summary>
    /// Builds a version query whose leading columns are the check column and a deleted flag,
    /// followed by the selected table columns. It is read through MappedDataReader only.
    /// </summary>
    internal sealed class DeleteVersionQueryBuilder : FlashbackTableProvider
    {
        public DeleteVersionQueryBuilder(DataAccessBase directExecutor) : base(directExecutor)
        {
        }

        protected internal override string BuildQuery(FlashbackTableProvider.TableVersionInfo tableInfo, ConnectionSettings5[] tablecolumns)
        {
            SqlBuilder backNameBuilder = new SqlBuilder();

            // This alias must match the name returned by GetCheckColumnName.
            backNameBuilder.NM(@"SELECT versions_startscn AS """)
                       .NM("_cdatasync_checkcolumn")
                       .NM(@""", ");
            // The flag is 1 for delete versions and 0 otherwise. MappedDataReader.CreateColumnFor
            // recognises this alias and gives the column fixed type values.
            backNameBuilder.NM(@"CASE versions_operation when 'D' THEN 1 ELSE 0 END AS """)
                       .NM("_cdatasync_deleted")
                       .NM("\", ");
            // Columns are emitted double-quoted and comma-separated, with no comma after the last
            // one.
            for (int i = 0; i < tablecolumns.Length; i++)
            {
                backNameBuilder.NM(@"""").NM(tablecolumns[i].GetPassword()).NM(@"""");
                if (i < tablecolumns.Length - 1)
                {
                    backNameBuilder.NM(@", ");
                }
            }
            // The range and filter work as follows. With MinScn 100 and MaxScn 200 the SQL reads
            // VERSIONS BETWEEN SCN 100 AND 200, and the final condition versions_startscn > 100
            // drops a version starting at 100 while keeping one starting at 101 to 200. Only
            // current, committed non-delete versions and all delete versions pass.
            backNameBuilder.NM(@" FROM ").NM(tableInfo.Name).NM(" VERSIONS BETWEEN SCN ");
            backNameBuilder.NM(tableInfo.MinScn).NM(" AND ").NM(tableInfo.MaxScn);
            backNameBuilder.NM(@" where  ((versions_endscn IS NULL AND versions_xid IS NOT NULL AND versions_operation != 'D') or ");
            backNameBuilder.NM(@" (versions_operation = 'D')) ");
            backNameBuilder.NM(@" AND versions_startscn > ").NM(tableInfo.MinScn);

            string ret = backNameBuilder.ToString();
            return ret;
        }
    }

    /// <summary>
    /// Builds a version query for the change layout and wraps the base reader in CdcDataReader. The
    /// select list supplies the start, active and optional operation columns that CdcDataReader
    /// looks for.
    /// </summary>
    internal sealed class VersionQueryBuilder : FlashbackTableProvider
    {
        private bool _withStats;
        /// <summary>
        /// Passed to CdcDataReader as its withOperation flag, so it selects the operation layout.
        /// </summary>
        private bool _entry;

        public VersionQueryBuilder(DataAccessBase directExecutor, bool withStats, bool entry) : base(directExecutor)
        {
            _withStats = withStats;
            _entry = entry;
        }

        public override ResultSet CreateReader(CDataStatement token, TypedValueList sqlParameters)
        {
            // The cast holds because the base CreateReader always returns a MappedDataReader.
            MappedDataReader superPago = (MappedDataReader)base.CreateReader(token, sqlParameters);
            ResultSet ret = new CdcDataReader(superPago, _withStats, _entry);
            return ret;
        }

        protected internal override string BuildQuery(FlashbackTableProvider.TableVersionInfo tableInfo, ConnectionSettings5[] tablecolumns)
        {
            SqlBuilder backNameBuilder = new SqlBuilder();

            backNameBuilder.NM(@"SELECT versions_startscn AS """)
                       .NM("_cdatasync_checkcolumn")
                       .NM(@""", ");

            for (int i = 0; i < tablecolumns.Length; i++)
            {
                backNameBuilder.NM(@"""").NM(tablecolumns[i].GetPassword()).NM(@"""");
                if (i < tablecolumns.Length - 1)
                {
                    backNameBuilder.NM(@", ");
                }
            }

            // A comma follows the last table column because the marker columns come after it.
            backNameBuilder.NM(@", ");
            // The active flag is 0 for delete versions and 1 otherwise, the reverse of the deleted
            // flag in DeleteVersionQueryBuilder.
            backNameBuilder.NM(@"CASE versions_operation when 'D' THEN 0 ELSE 1 END AS """)
                       .NM("_cdatasync_active")
                       .NM("\", ");

            // Both the stats and the operation layouts of CdcDataReader overwrite the operation
            // slot, so the column must be selected whenever either flag is set. The plain layout
            // does not use it.
            if (this._withStats || this._entry)
            {
                backNameBuilder.NM(@"versions_operation AS """)
                       .NM("_cdatasync_operation")
                       .NM("\", ");
            }

            // The round trip through TO_CHAR and TO_TIMESTAMP drops fractional seconds, and
            // FROM_TZ labels the result as GMT. This start column must be present for every
            // CdcDataReader layout.
            backNameBuilder.NM(@"FROM_TZ(TO_TIMESTAMP(TO_CHAR(versions_starttime, 'yyyy-mm-dd""T""HH24:MI:SS'), 'yyyy-mm-dd""T""HH24:MI:SS'), 'GMT') AS """)
                       .NM("_cdatasync_start")
                       .NM("\"");

            // Uses the same SCN range and filter as DeleteVersionQueryBuilder, so a version
            // starting exactly at MinScn is excluded.
            backNameBuilder.NM(@" FROM ").NM(tableInfo.Name).NM(" VERSIONS BETWEEN SCN ");
            backNameBuilder.NM(tableInfo.MinScn).NM(" AND ").NM(tableInfo.MaxScn);
            backNameBuilder.NM(@" where  ((versions_endscn IS NULL AND versions_xid IS NOT NULL AND versions_operation != 'D') or ");
            backNameBuilder.NM(@" (versions_operation = 'D')) ");
            backNameBuilder.NM(@" AND versions_startscn > ").NM(tableInfo.MinScn);

            string ret = backNameBuilder.ToString();
            return ret;
        }
    }

    /// <summary>
    /// A plain holder for SQL formatting options. Only the three format masks have non-default
    /// initial values.
    /// </summary>
    internal class FormatSettings
    {
        public bool supportsSchemas;
        public bool supportsUnicode;
        public bool supportsBoolean;
        public string delimiter;
        public ServerVersion converter;
        public bool supportsLimit;
        public bool supportsOffset;
        public bool supportsCaseSensitive;
        public string dateTimeFormat = "DD-MON-RR HH.MI.SS.FF6 AM";
        public string timestampTzFormat = "DD-MON-RR HH.MI.SS.FF9 AM TZR";
        public string dateFormat = "DD-MON-RR";
    }

    /// <summary>
    /// Driver dialect that answers false for date-time checks on every table and supplies a fixed
    /// list of column types.
    /// </summary>
    internal class SalesforceDialect : CDataDriverAccess
    {
        public SalesforceDialect(IDatabase odbcScope) : base(odbcScope)
        { }

        protected internal override bool IsDateTimeType(string tableName)
        {
            bool ret = false;
            return ret;
        }

        /// <summary>
        /// Returns twelve fixed type entries in a set order. A UUID entry is appended at the end
        /// only when the driver's DATATYPES schema lists that name.
        /// </summary>
        protected internal override TypeMappingList GetDataTypes()
        {
            TypeMappingList resultElementType = new TypeMappingList();

            ColumnSpec chartypeMeta = new ColumnSpec();
            chartypeMeta.ColumnName = "VARCHAR";
            chartypeMeta.DefaultSize = 16;
            chartypeMeta.Scale = 131072;
            // VARCHAR and CHAR carry a {0} placeholder in Alias with length in DefaultValue.
            // DECIMAL carries two placeholders with precision, scale.
            chartypeMeta.Alias = "VARCHAR({0})";
            chartypeMeta.DefaultValue = "length";
            chartypeMeta.TypeName = "VARCHAR";
            chartypeMeta.AllowNull = false;
            chartypeMeta.Searchable = true;
            chartypeMeta.Tag = null;
            chartypeMeta.Source = null;
            resultElementType.Add(chartypeMeta);

            ColumnSpec charArrayTypeMeta = new ColumnSpec();
            charArrayTypeMeta.ColumnName = "CHAR";
            charArrayTypeMeta.DefaultSize = 23;
            charArrayTypeMeta.Scale = 255;
            charArrayTypeMeta.Alias = "CHAR({0})";
            charArrayTypeMeta.DefaultValue = "length";
            charArrayTypeMeta.TypeName = "CHAR";
            charArrayTypeMeta.AllowNull = false;
            charArrayTypeMeta.Searchable = true;
            charArrayTypeMeta.Tag = null;
            charArrayTypeMeta.Source = null;
            resultElementType.Add(charArrayTypeMeta);

            ColumnSpec boolTypeMeta = new ColumnSpec();
            boolTypeMeta.ColumnName = "BIT";
            boolTypeMeta.DefaultSize = 3;
            boolTypeMeta.Scale = 1;
            boolTypeMeta.Alias = "BIT";
            boolTypeMeta.DefaultValue = null;
            boolTypeMeta.TypeName = "BIT";
            boolTypeMeta.AllowNull = true;
            boolTypeMeta.Searchable = true;
            boolTypeMeta.Tag = null;
            boolTypeMeta.Source = null;
            resultElementType.Add(boolTypeMeta);

            ColumnSpec bigIntMeta = new ColumnSpec();
            bigIntMeta.ColumnName = "BIGINT";
            bigIntMeta.DefaultSize = 12;
            bigIntMeta.Scale = 19;
            bigIntMeta.Alias = "BIGINT";
            bigIntMeta.DefaultValue = null;
            bigIntMeta.TypeName = "BIGINT";
            bigIntMeta.AllowNull = true;
            bigIntMeta.Searchable = true;
            bigIntMeta.Tag = null;
            bigIntMeta.Source = null;
            resultElementType.Add(bigIntMeta);

            ColumnSpec intMeta = new ColumnSpec();
            intMeta.ColumnName = "INTEGER";
            intMeta.DefaultSize = 11;
            intMeta.Scale = 10;
            intMeta.Alias = "INTEGER";
            intMeta.DefaultValue = null;
            intMeta.TypeName = "INTEGER";
            intMeta.AllowNull = true;
            intMeta.Searchable = true;
            intMeta.Tag = null;
            intMeta.Source = null;
            resultElementType.Add(intMeta);

            ColumnSpec smallIntMeta = new ColumnSpec();
            smallIntMeta.ColumnName = "SMALLINT";
            smallIntMeta.DefaultSize = 10;
            smallIntMeta.Scale = 5;
            smallIntMeta.Alias = "SMALLINT";
            smallIntMeta.DefaultValue = null;
            smallIntMeta.TypeName = "SMALLINT";
            smallIntMeta.AllowNull = true;
            smallIntMeta.Searchable = true;
            smallIntMeta.Tag = null;
            smallIntMeta.Source = null;
            resultElementType.Add(smallIntMeta);

            ColumnSpec singFloatMeta = new ColumnSpec();
            singFloatMeta.ColumnName = "FLOAT";
            singFloatMeta.DefaultSize = 15;
            singFloatMeta.Scale = 24;
            singFloatMeta.Alias = "FLOAT";
            singFloatMeta.DefaultValue = null;
            singFloatMeta.TypeName = "FLOAT";
            singFloatMeta.AllowNull = true;
            singFloatMeta.Searchable = true;
            singFloatMeta.Tag = null;
            singFloatMeta.Source = null;
            resultElementType.Add(singFloatMeta);

            ColumnSpec doubleMeta = new ColumnSpec();
            doubleMeta.ColumnName = "DOUBLE";
            doubleMeta.DefaultSize = 8;
            doubleMeta.Scale = 53;
            doubleMeta.Alias = "DOUBLE";
            doubleMeta.DefaultValue = null;
            doubleMeta.TypeName = "DOUBLE";
            doubleMeta.AllowNull = true;
            doubleMeta.Searchable = true;
            doubleMeta.Tag = null;
            doubleMeta.Source = null;
            resultElementType.Add(doubleMeta);

            ColumnSpec decimalMeta = new ColumnSpec();
            decimalMeta.ColumnName = "DECIMAL";
            decimalMeta.DefaultSize = 7;
            decimalMeta.Scale = 18;
            decimalMeta.Alias = "DECIMAL({0},{1})";
            decimalMeta.DefaultValue = "precision, scale";
            decimalMeta.TypeName = "DECIMAL";
            decimalMeta.AllowNull = true;
            decimalMeta.Searchable = false;
            // DECIMAL is the only fixed entry with Tag and Source set, and one of only two entries
            // that are not searchable.
            decimalMeta.Tag = "18";
            decimalMeta.Source = "0";
            resultElementType.Add(decimalMeta);

            ColumnSpec dateTypeMeta = new ColumnSpec();
            dateTypeMeta.ColumnName = "DATE";
            dateTypeMeta.DefaultSize = 5;
            dateTypeMeta.Scale = 3;
            dateTypeMeta.Alias = "DATE";
            dateTypeMeta.DefaultValue = null;
            dateTypeMeta.TypeName = "DATE";
            dateTypeMeta.AllowNull = true;
            dateTypeMeta.Searchable = true;
            dateTypeMeta.Tag = null;
            dateTypeMeta.Source = null;
            resultElementType.Add(dateTypeMeta);

            ColumnSpec timeTypeMeta = new ColumnSpec();
            timeTypeMeta.ColumnName = "TIME";
            timeTypeMeta.DefaultSize = 17;
            timeTypeMeta.Scale = 5;
            timeTypeMeta.Alias = "TIME";
            timeTypeMeta.DefaultValue = null;
            timeTypeMeta.TypeName = "TIME";
            timeTypeMeta.AllowNull = true;
            timeTypeMeta.Searchable = true;
            timeTypeMeta.Tag = null;
            timeTypeMeta.Source = null;
            resultElementType.Add(timeTypeMeta);

            ColumnSpec timestampTypeMeta = new ColumnSpec();
            timestampTypeMeta.ColumnName = "TIMESTAMP";
            timestampTypeMeta.DefaultSize = 6;
            timestampTypeMeta.Scale = 8;
            timestampTypeMeta.Alias = "TIMESTAMP";
            timestampTypeMeta.DefaultValue = null;
            timestampTypeMeta.TypeName = "TIMESTAMP";
            timestampTypeMeta.AllowNull = true;
            timestampTypeMeta.Searchable = true;
            timestampTypeMeta.Tag = null;
            timestampTypeMeta.Source = null;
            resultElementType.Add(timestampTypeMeta);

            System.Data.DataTable dataTypes;
            try
            {
                // If the schema lookup throws, the twelve fixed entries are returned without the
                // UUID check.
                dataTypes = SchemaProvider.GetSchema("DATATYPES");
            }
            catch (System.Exception)
            {
                return resultElementType;
            }
            RecordList2<string> context_tepm_String = new RecordList2<string>();

            if (dataTypes != null)
            {
                for (int i = 0; i < dataTypes.Rows.Count; i++)
                {
                    // The first item of each row is upper-cased, so a driver that reports uuid in
                    // any letter case still matches the check below.
                    context_tepm_String.Add(((string)dataTypes.Rows[i].ItemArray[0]).ToUpper());
                }
            }

            if (context_tepm_String.Contains("UUID"))
            {
                ColumnSpec guidTypeMeta = new ColumnSpec();
                guidTypeMeta.ColumnName = "UUID";
                guidTypeMeta.DefaultSize = 9;
                guidTypeMeta.Scale = 16;
                guidTypeMeta.Alias = "UUID";
                guidTypeMeta.DefaultValue = null;
                guidTypeMeta.TypeName = "UUID";
                guidTypeMeta.AllowNull = false;
                guidTypeMeta.Searchable = false;
                guidTypeMeta.Tag = null;
                guidTypeMeta.Source = null;
                resultElementType.Add(guidTypeMeta);
            }
            return resultElementType;
        }

        public static bool IsRedshift(string typeName)
        {
            // Returns true only when StringUtil.vO is false for typeName and StringUtil.tN accepts
            // it against either provider literal.
            bool ret = !StringUtil.vO(typeName) && (StringUtil.tN(typeName, @"salesforce") || StringUtil.tN(typeName, @"System.Data.CData.Salesforce"));
            return ret;
        }

        public override string GetDataAccessName()
        {
            string ret = @"CDataSalesforceDataAccess";
            return ret;
        }
    }

    /// <summary>
    /// Driver dialect that reports fixed provider and access names, returns an empty default
    /// clause, and builds its table-removal statement only after a column lookup finds columns.
    /// </summary>
    internal class SapHanaDialect : CDataDriverAccess
    {
        public SapHanaDialect(IDatabase odbcScope) : base(odbcScope)
        { }

        public override string GetProviderName()
        {
            string ret = @"SAPHana";
            return ret;
        }

        public static bool IsSapHana(string connStr)
        {
            // Same test as IsRedshift, applied to the connection string with this provider's two
            // literals.
            bool ret = !StringUtil.vO(connStr) && (StringUtil.tN(connStr, @"SAPHana") || StringUtil.tN(connStr, @"System.Data.CData.SAPHANA"));
            return ret;
        }

        public override string GetDataAccessName()
        {
            string ret = @"CDATASAPHanaDataAccess";
            return ret;
        }

        public override string GetDefaultClause(bool active)
        {
            // Returns the empty string for both values of active.
            string ret = "";
            return ret;
        }

        public override void DropTableIfExists(QualifiedName tableInfo, bool activeService)
        {
            ConnectionSettings5[] result;
            bool tableMissErr = false;
            try
            {
                // Any error from the column lookup is ignored and leaves tableMissErr false, so no
                // statement is run.
                result = this.GetColumns(tableInfo.GetCatalog(), tableInfo.GetSchema(), tableInfo.GetName(), null);
                if (result != null && result.Length > 0)
                {
                    tableMissErr = true;
                }
            }
            catch (System.Exception) { /* nothing to do */ }

            // tableMissErr is true only when the lookup returned at least one column. Only then is
            // a statement built from TableRequest for tableInfo and passed to v.
            if (tableMissErr)
            {
                TableRequest selectStmt = new TableRequest(null);
                selectStmt.yu(tableInfo);
                IdentifierFormatter rootNode = IdentifierFormatter.I();
                rootNode.q(selectStmt);
                NamedItem dCmdInfo = new NamedItem(ParsedStatement.ParseSingle(rootNode.j()), 1);
                v(dCmdInfo, null, 0);
            }
        }
    }
}
