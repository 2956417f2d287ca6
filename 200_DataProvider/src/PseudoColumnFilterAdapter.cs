/*
 * Wraps a result set, removes pseudo columns that were not explicitly selected, and maps each
 * remaining output ordinal back to its wrapped ordinal. GetColumns builds both the kept
 * descriptors and the ordinal map once and caches them. IsNullAt, GetValue and GetValueAt index
 * that map, so GetColumns must run before any value is read, and Reset does not clear the cache.
 */
using System.Data;

namespace DataProvider
{
    internal sealed class PseudoColumnFilterAdapter : ResultSet
    {
        private readonly ResultSet inner;
        private readonly ColumnInfoCollection columnInfo;
        private Logger logger;
        private ConnectionSettings5[] columns;
        /// <summary>
        /// Output ordinal to wrapped ordinal; for wrapped columns A, P and B where only P is a
        /// pseudo column, the output is A and B and this holds 0 and 2.
        /// </summary>
        private int[] ordinals;
        /// <summary>
        /// Names checked with StringUtil.tm against each column's GetPassword name; a match keeps
        /// the column whatever its info says.
        /// </summary>
        private readonly string[] selectedColumns;

        public PseudoColumnFilterAdapter(ResultSet inner, ColumnInfoCollection columnInfo, string[] selectedColumns, Logger logger)
        {
            this.inner = inner;
            this.columnInfo = columnInfo;
            this.selectedColumns = selectedColumns;
            this.logger = logger;
        }

        public bool IsClosed()
        {
            bool result = inner.IsClosed();
            return result;
        }

        public bool Read()
        {
            bool result = inner.Read();
            return result;
        }

        public bool IsNullAt(int ordinal)
        {
            int sourceOrdinal = this.ordinals[ordinal];
            bool result = inner.IsNullAt(sourceOrdinal);
            return result;
        }

        public void Reset()
        {
            inner.Reset();
        }

        public ConnectionSettings5[] GetColumns()
        {
            if (columns == null)
            {
                ConnectionSettings5[] source = inner.GetColumns();
                RecordList2<ConnectionSettings5> kept = new RecordList2<ConnectionSettings5>();
                RecordList2<int> keptOrdinals = new RecordList2<int>();
                for (int index = 0; index < source.Length; index++)
                {
                    ConnectionSettings5 column = source[index];
                    // AllowBatch columns and selected ones are kept unchanged, without consulting
                    // the column info.
                    bool keep = column.AllowBatch() || StringUtil.tm(this.selectedColumns, column.GetPassword());
                    if (keep)
                    {
                        kept.Add(column);
                        keptOrdinals.Add(index);
                    }
                    else
                    {
                        bool isPseudo = false;
                        try
                        {
                            // If the lookup or the flag read throws DetailedException the column
                            // is treated as ordinary and kept; the IsPseudoColumn value defaults
                            // to false through StringUtil.tX.
                            ConnectionSettings5 info = columnInfo.GetRowByName(column.GetPassword());
                            isPseudo = StringUtil.tX(info.ResolveName("IsPseudoColumn"), false);
                        }
                        catch (DetailedException)
                        {
                        }

                        // Discarded pseudo columns get no entry in the ordinal map, which is what
                        // shifts later ordinals down.
                        if (isPseudo)
                        {
                            if (this.logger != null)
                            {
                                this.logger.a(DataAccessBase.aux, LogEntry.MetaCacheLog, "Discard the pseudo column: " + column.GetPassword(), new object[0]);
                            }
                        }
                        else
                        {
                            // Kept ordinary columns lose their ForceEncryption flag: a copy is
                            // made with it false and everything else, including the flattened
                            // options, carried over.
                            if (column.ForceEncryption())
                            {
                                ConnectionSettings5 copy = new ExtendedSettings(
                                    column.GetId(), column.GetHost(), column.GetDatabase(), column.GetUsername(), column.GetDisplayName(), column.GetPassword(), column.GetUnitName(), column.GetPort(), column.GetTimeout(), column.GetRetryCount(), column.GetRetryDelay(), column.GetPoolSize(), column.AllowNulls(), column.IsPooled(), column.UseCache(), column.TrackChanges(), false, column.AllowBatch(), column.LogQueries(), column.GetCharset(), column.GetCollation(), OptionListHelpers.Flatten(column)
                                );
                                kept.Add(copy);
                                keptOrdinals.Add(index);
                            }
                            else
                            {
                                kept.Add(column);
                                keptOrdinals.Add(index);
                            }
                        }
                    }
                }

                // The kept wrapped ordinals are copied into a plain array so reads can index it
                // directly.
                columns = kept.ToTypedArray(typeof(ConnectionSettings5));
                this.ordinals = new int[keptOrdinals.Length()];
                for (int index = 0; index < keptOrdinals.Length(); index++)
                {
                    this.ordinals[index] = keptOrdinals.GetAt(index);
                }
            }

            return columns;
        }

        public object GetValue(int ordinal)
        {
            int sourceOrdinal = this.ordinals[ordinal];
            object value = inner.GetValue(sourceOrdinal);
            return value;
        }

        public object GetValueAt(int ordinal, int dataType)
        {
            int sourceOrdinal = this.ordinals[ordinal];
            object value = inner.GetValueAt(sourceOrdinal, dataType);
            return value;
        }

        /// <summary>
        /// Reports the filtered count, and 0 until GetColumns has run.
        /// </summary>
        public int GetFieldCount()
        {
            int count;
            bool empty = columns == null;
            if (!empty)
            {
                count = columns.Length;
            }
            else
            {
                count = 0;
            }

            return count;
        }

        public int GetRecordCount()
        {
            int result = inner.GetRecordCount();
            return result;
        }

        public void SetCallback(IConnectionHandler handler)
        {
            inner.SetCallback(handler);
        }
    }
}
