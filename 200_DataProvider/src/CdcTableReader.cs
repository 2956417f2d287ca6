/*
 * Wraps a CdcResultSet and exposes its columns, except the source's last one, followed by
 * synthetic _cdatasync_ columns chosen by two flags. Moving between rows, skipping, closing and
 * row counts go straight to the wrapped source. GetColumns must run first: it builds and caches
 * both the column array and columnMap, and GetValue and GetValueAt read them with no null check.
 * GetValueAt answers each synthetic index from the source's event data. Every other index,
 * including the version column, is read through columnMap from the source row.
 */
namespace DataProvider {
    internal sealed class CdcTableReader : ResultSet {
        /// <summary>
        /// Built once by GetColumns and cached; null until then, so GetColumnCount reports 0 and
        /// GetValue fails before that call.
        /// </summary>
        private ExtendedSettings[] columns;
        private CdcResultSet source;

        /// <summary>
        /// When true and eventMode is false, _cdatasync_operation and _cdatasync_version are added
        /// after the active, start and end columns.
        /// </summary>
        private bool withOperation;

        /// <summary>
        /// Takes precedence over withOperation and yields only start, operation and version
        /// columns, with no active or end column.
        /// </summary>
        private bool eventMode;

        /// <summary>
        /// Maps an output index to the source column to read; every entry is its own index except
        /// versionIndex, which points at the log_pos column.
        /// </summary>
        private int[] columnMap;

        /// <summary>
        /// This index and the four below give the synthetic columns' output positions; -1 marks a
        /// column the current mode does not add, and since no valid index equals -1, GetValueAt
        /// never takes that column's branch.
        /// </summary>
        internal int activeIndex;

        internal int startIndex;

        internal int endIndex;

        internal int operationIndex;

        internal int versionIndex;

        /// <summary>
        /// Only stores the flags; every synthetic index stays -1 until GetColumns assigns it for
        /// the chosen mode.
        /// </summary>
        public CdcTableReader(CdcResultSet resultSet, bool withOperation, bool eventMode) {
            this.source = resultSet;
            this.activeIndex = -1;
            this.startIndex = -1;
            this.endIndex = -1;
            this.operationIndex = -1;
            this.versionIndex = -1;
            this.withOperation = withOperation;
            this.eventMode = eventMode;
        }

        public bool IsAtEnd() {
            bool result = this.source.IsFinished();
            return result;
        }

        public bool HasNext() {
            bool result = this.source.MoveNext();
            return result;
        }

        public bool SkipTo(int count) {
            bool result = this.source.CanSkip(count);
            return result;
        }

        public void Rewind() {
            this.source.Close();
        }

        public void SetHandler(IConnectionHandler handler) {
            this.source.SetOptions(handler);
        }

        /// <summary>
        /// Uses the cached column's GetPort value as the conversion type, so GetColumns must
        /// already have run.
        /// </summary>
        public object GetValue(int index) {
            object result = this.GetValueAt(index, this.columns[index].GetPort());
            return result;
        }

        /// <summary>
        /// Synthetic indexes are tested in the order active, start, end, operation. activeIndex
        /// equals the number of copied columns, which is the index of the source's last column. So
        /// the active value is that last source column, converted, cast to bool and negated. Start
        /// yields the source's event time, end is always null and operation yields the source's
        /// operation.
        /// </summary>
        public object GetValueAt(int index, int type) {
            object result;
            bool flag = index == this.activeIndex;
            if (flag) {
                result = !(bool)this.source.ConvertValue(index, type);
            } else {
                flag = (index == this.startIndex);
                if (flag) {
                    result = this.source.GetEventTime();
                } else {
                    flag = (index == this.endIndex);
                    if (flag) {
                        result = null;
                    } else {
                        flag = (index == this.operationIndex);
                        if (flag) {
                            result = this.source.GetOperation();
                        } else {
                            // Any other index, versionIndex included, goes through columnMap; for
                            // example, with log_pos at output position 2, the version column reads
                            // source column 2.
                            object value = this.source.ConvertValue(this.columnMap[index], type);
                            result = value;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Builds the list on the first call only and then returns the cached array. The source
        /// must report at least one column, because the synthetic columns take their host,
        /// database, user and display name from its first entry.
        /// </summary>
        public ConnectionSettings5[] GetColumns() {
            bool flag = this.columns == null;
            if (flag) {
                ConnectionSettings5[] array = this.source.GetColumns();
                string host = array[0].GetHost();
                string databaseName = array[0].GetDatabase();
                string userName = array[0].GetUsername();
                string displayName = array[0].GetDisplayName();
                // Sizes the list as the source count plus 2 in plain or event mode, or plus 4 with
                // operation. Since the copy loops skip the last source column, a 5-column source
                // gives 4 copied columns and 7 or 9 output columns.
                flag = !this.eventMode;
                int columnCount;
                int mapSize;
                if (flag) {
                    flag = !this.withOperation;
                    if (flag) {
                        columnCount = array.Length + 2;
                        mapSize = array.Length + 2;
                    } else {
                        columnCount = array.Length + 4;
                        mapSize = array.Length + 4;
                    }
                } else {
                    columnCount = array.Length + 2;
                    mapSize = array.Length + 2;
                }
                ExtendedSettings[] array2 = new ExtendedSettings[columnCount];
                this.columnMap = new int[mapSize];
                int position = 0;
                flag = this.eventMode;
                if (flag) {
                    // Version always takes the last slot. Its source is a copied column whose
                    // GetPassword value satisfies StringUtil.tA against "log_pos"; if none does,
                    // its columnMap entry keeps the array default 0, so version reads source
                    // column 0.
                    this.versionIndex = columnCount - 1;
                    for (int i = 0; i < array.Length - 1; i++) {
                        array2[position] = new ExtendedSettings(position, array[i].GetHost(), array[i].GetDatabase(), array[i].GetUsername(), array[i].GetUsername(), array[i].GetPassword(), array[i].GetPassword(), array[i].GetPort(), array[i].GetTimeout(), array[i].GetRetryCount(), array[i].GetRetryDelay(), array[i].GetPoolSize(), false, false, false, true, false, false, false, array[i].GetCharset(), array[i].GetCollation(), OptionListHelpers.GetOptionsOf(array[i]));
                        this.columnMap[i] = position;
                        flag = StringUtil.tA(array2[position].GetPassword(), "log_pos");
                        if (flag) {
                            this.columnMap[this.versionIndex] = position;
                        }
                        position++;
                    }
                    // With 5 source columns in event mode: start is 4, operation 5, version 6.
                    this.startIndex = position;
                    this.columnMap[this.startIndex] = position;
                    this.operationIndex = position + 1;
                    this.columnMap[this.operationIndex] = position + 1;
                    array2[this.startIndex] = new ExtendedSettings(this.columnMap[this.startIndex], host, databaseName, userName, displayName, "_cdatasync_start", "_cdatasync_start", 6, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
                    array2[this.operationIndex] = new ExtendedSettings(this.columnMap[this.operationIndex], host, databaseName, userName, displayName, "_cdatasync_operation", "_cdatasync_operation", 16, 0, 100, 0, 0, false, false, false, true, false, false, false, null, null, null);
                    array2[this.versionIndex] = new ExtendedSettings(this.columnMap[this.versionIndex], host, databaseName, userName, displayName, "_cdatasync_version", "_cdatasync_version", 16, 0, 100, 0, 0, false, false, false, true, false, false, false, null, null, null);
                } else {
                    flag = this.withOperation;
                    if (flag) {
                        // Same version slot and log_pos lookup as in event mode.
                        this.versionIndex = columnCount - 1;
                        for (int i = 0; i < array.Length - 1; i++) {
                            array2[position] = new ExtendedSettings(position, array[i].GetHost(), array[i].GetDatabase(), array[i].GetUsername(), array[i].GetUsername(), array[i].GetPassword(), array[i].GetPassword(), array[i].GetPort(), array[i].GetTimeout(), array[i].GetRetryCount(), array[i].GetRetryDelay(), array[i].GetPoolSize(), false, false, false, true, false, false, false, array[i].GetCharset(), array[i].GetCollation(), OptionListHelpers.GetOptionsOf(array[i]));
                            this.columnMap[i] = position;
                            flag = StringUtil.tA(array2[position].GetPassword(), "log_pos");
                            if (flag) {
                                this.columnMap[this.versionIndex] = position;
                            }
                            position++;
                        }
                        // With 5 source columns: active 4, start 5, end 6, operation 7, version 8.
                        this.activeIndex = position;
                        this.columnMap[this.activeIndex] = position;
                        this.startIndex = position + 1;
                        this.columnMap[this.startIndex] = position + 1;
                        this.endIndex = position + 2;
                        this.columnMap[this.endIndex] = position + 2;
                        this.operationIndex = position + 3;
                        this.columnMap[this.operationIndex] = position + 3;
                        array2[this.activeIndex] = new ExtendedSettings(this.columnMap[this.activeIndex], host, databaseName, userName, displayName, "_cdatasync_active", "_cdatasync_active", 3, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
                        array2[this.startIndex] = new ExtendedSettings(this.columnMap[this.startIndex], host, databaseName, userName, displayName, "_cdatasync_start", "_cdatasync_start", 6, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
                        array2[this.endIndex] = new ExtendedSettings(this.columnMap[this.endIndex], host, databaseName, userName, displayName, "_cdatasync_end", "_cdatasync_end", 6, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
                        array2[this.operationIndex] = new ExtendedSettings(this.columnMap[this.operationIndex], host, databaseName, userName, displayName, "_cdatasync_operation", "_cdatasync_operation", 16, 0, 100, 0, 0, false, false, false, true, false, false, false, null, null, null);
                        array2[this.versionIndex] = new ExtendedSettings(this.columnMap[this.versionIndex], host, databaseName, userName, displayName, "_cdatasync_version", "_cdatasync_version", 16, 0, 100, 0, 0, false, false, false, true, false, false, false, null, null, null);
                    } else {
                        for (int i = 0; i < array.Length - 1; i++) {
                            array2[position] = new ExtendedSettings(position, array[i].GetHost(), array[i].GetDatabase(), array[i].GetUsername(), array[i].GetUsername(), array[i].GetPassword(), array[i].GetPassword(), array[i].GetPort(), array[i].GetTimeout(), array[i].GetRetryCount(), array[i].GetRetryDelay(), array[i].GetPoolSize(), false, false, false, true, false, false, false, array[i].GetCharset(), array[i].GetCollation(), OptionListHelpers.GetOptionsOf(array[i]));
                            this.columnMap[i] = position;
                            position++;
                        }
                        // No version column here, so versionIndex stays -1 and no log_pos lookup
                        // happens; 5 source columns give active 4, start 5, end 6.
                        this.activeIndex = position;
                        this.columnMap[this.activeIndex] = position;
                        this.startIndex = position + 1;
                        this.columnMap[this.startIndex] = position + 1;
                        this.endIndex = position + 2;
                        this.columnMap[this.endIndex] = position + 2;
                        array2[this.activeIndex] = new ExtendedSettings(this.columnMap[this.activeIndex], host, databaseName, userName, displayName, "_cdatasync_active", "_cdatasync_active", 3, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
                        array2[this.startIndex] = new ExtendedSettings(this.columnMap[this.startIndex], host, databaseName, userName, displayName, "_cdatasync_start", "_cdatasync_start", 6, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
                        array2[this.endIndex] = new ExtendedSettings(this.columnMap[this.endIndex], host, databaseName, userName, displayName, "_cdatasync_end", "_cdatasync_end", 6, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
                    }
                }
                this.columns = array2;
            }
            ConnectionSettings5[] result = this.columns;
            return result;
        }

        /// <summary>
        /// Reports 0 until GetColumns has built the list, without asking the source.
        /// </summary>
        public int GetColumnCount() {
            bool flag = this.columns != null;
            int result;
            if (flag) {
                result = this.columns.Length;
            } else {
                result = 0;
            }
            return result;
        }

        public int GetRowIndex() {
            int result = this.source.GetRowsMatched();
            return result;
        }
    }
}
