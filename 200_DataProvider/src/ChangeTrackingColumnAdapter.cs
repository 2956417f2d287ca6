/*
 * Wraps a result set and appends synthetic change-tracking columns after its own: in normal mode
 * an active flag plus start and end times, optionally followed by an operation code and a version
 * label, and in history mode an operation, a version and a start time. GetColumns builds and
 * caches the widened column array and records where each synthetic column landed. GetValueAt then
 * answers those ordinals with generated values and forwards every other ordinal to the wrapped
 * set. Reset clears the cache, so the next GetColumns rebuilds the layout from the wrapped set's
 * current columns.
 */
using System;

namespace DataProvider
{
    internal sealed class ChangeTrackingColumnAdapter : ResultSet
    {
        private ResultSet inner;
        /// <summary>
        /// Widened column array built by GetColumns; it is null before the first call and after
        /// Reset, and GetFieldCount reports 0 while it is null.
        /// </summary>
        private ConnectionSettings5[] columns;
        /// <summary>
        /// Maps each output ordinal to the wrapped set's ordinal; source columns map to themselves,
        /// because next always equals the loop index.
        /// </summary>
        private int[] ordinalMap;
        /// <summary>
        /// Output ordinals of the synthetic columns; -1 means the column is absent in the current
        /// mode or GetColumns has not run yet, so no real ordinal matches it in GetValueAt.
        /// </summary>
        private int activeOrdinal;
        private int startOrdinal;
        private int endOrdinal;
        private int operationOrdinal;
        private int versionOrdinal;
        /// <summary>
        /// Ordinal in the wrapped set of the column named by startColumnName, or -1 when no name
        /// matches; it is read only when useSourceStart is set.
        /// </summary>
        private int startColumnOrdinal;
        private bool trackChanges;
        private bool historyMode;
        /// <summary>
        /// Value returned for the version column; it stays null until SetLabel is called.
        /// </summary>
        private string label;
        /// <summary>
        /// The initializer is always overwritten by the constructor.
        /// </summary>
        private bool useSourceStart = false;

        public ChangeTrackingColumnAdapter(ResultSet inner, bool trackChanges, string startColumnName, bool caseSensitive, bool useSourceStart, bool historyMode)
        {
            this.inner = inner;
            activeOrdinal = -1;
            this.startOrdinal = -1;
            this.endOrdinal = -1;
            operationOrdinal = -1;
            this.versionOrdinal = -1;

            startColumnOrdinal = -1;
            this.trackChanges = trackChanges;
            this.useSourceStart = useSourceStart;
            this.historyMode = historyMode;
            // The start column is located once here, against the wrapped columns, using unit names
            // where present and otherwise the GetPassword names.
            startColumnOrdinal = ChangeTrackingColumnAdapter.FindColumnIndex(this.inner.GetColumns(), startColumnName, caseSensitive);
        }

        public void SetLabel(string value)
        {
            label = value;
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
            // Ordinals inside the wrapped column range are checked on the wrapped set; synthetic
            // ordinals are null only when their generated value is, which is the end column, a
            // version column with no label, or a source start value that is itself null.
            bool result = ordinal < inner.GetColumns().Length ? inner.IsNullAt(ordinal) : GetValueAt(ordinal, GetColumns()[ordinal].GetPort()) == null;
            return result;
        }

        public void Reset()
        {
            inner.Reset();
            // Dropping the cache makes the next GetColumns rebuild the layout, including the
            // synthetic ordinals.
            columns = null;
        }

        public ConnectionSettings5[] GetColumns()
        {
            bool cached = !(columns == null);
            if (!cached)
            {
                ConnectionSettings5[] source = inner.GetColumns();
                int columnCount;
                int mapCount;

                // History mode adds 3 columns, tracking without a source start adds 5, and
                // anything else adds 3; for example 4 wrapped columns with trackChanges true,
                // useSourceStart false and historyMode false give 9.
                if (historyMode)
                {
                    columnCount = source.Length + 3;
                    mapCount = source.Length + 3;
                }
                else if (trackChanges && !useSourceStart)
                {
                    columnCount = source.Length + 5;
                    mapCount = source.Length + 5;
                }
                else
                {
                    columnCount = source.Length + 3;
                    mapCount = source.Length + 3;
                }

                ConnectionSettings5[] result = new ConnectionSettings5[columnCount];
                this.ordinalMap = new int[mapCount];
                int next = 0;
                for (int i = 0; i < source.Length; i++)
                {
                    // Columns flagged by AllowBatch are replaced by a fresh descriptor that keeps
                    // only the ordinal, the GetPassword name in both name slots, the type and the
                    // GetTimeout, GetRetryCount, GetRetryDelay and GetPoolSize values, with every
                    // flag cleared.
                    if (source[i].AllowBatch())
                    {
                        result[i] = new ExtendedSettings(
                            next, "", "", "", "", source[i].GetPassword(), source[i].GetPassword(), source[i].GetPort(), source[i].GetTimeout(), source[i].GetRetryCount(), source[i].GetRetryDelay(), source[i].GetPoolSize(),
                            false, false, false, false, false, false, false, null, null, null
                        );
                        this.ordinalMap[i] = next;
                        next++;
                        continue;
                    }

                    // Indexing by next instead of i reads the same column here, because next is
                    // incremented once per iteration and so equals i.
                    result[next] = source[next];
                    this.ordinalMap[i] = next;
                    next++;
                }

                // With 4 wrapped columns this places active at 4, start at 5 and end at 6; history
                // mode instead places operation at 4, version at 5 and start at 6, leaving active
                // and end at -1.
                if (!historyMode)
                {

                    ExtendedSettings active = new ExtendedSettings(
                        next, "", "", "", "", "_cdatasync_active", "_cdatasync_active", 3, 0, 2, 0, 0,
                        false, false, false, true, false, false, false, null, null, null
                    );

                    ExtendedSettings start = new ExtendedSettings(
                        next + 1, "", "", "", "", "_cdatasync_start", "_cdatasync_start", 6, 0, 20, 0, 0,
                        false, false, false, true, false, false, false, null, null, null
                    );

                    ExtendedSettings end = new ExtendedSettings(
                        next + 2, "", "", "", "", "_cdatasync_end", "_cdatasync_end", 6, 0, 20, 0, 0,
                        false, false, false, true, false, false, false, null, null, null
                    );

                    result[next] = active;
                    activeOrdinal = next;
                    ordinalMap[activeOrdinal] = next;

                    result[next + 1] = start;
                    startOrdinal = next + 1;
                    ordinalMap[this.startOrdinal] = next + 1;
                    result[next + 2] = end;
                    endOrdinal = next + 2;
                    ordinalMap[endOrdinal] = next + 2;
                    columns = result;
                }
                else
                {
                    ExtendedSettings operation = new ExtendedSettings(
                        next, "", "", "", "", "_cdatasync_operation", "_cdatasync_operation", 16, 0, 100, 0, 0,
                        false, false, false, true, false, false, false, null, null, null
                    );

                    ExtendedSettings version = new ExtendedSettings(
                        next + 1, "", "", "", "", "_cdatasync_version", "_cdatasync_version", 16, 0, 100, 0, 0,
                        false, false, false, true, false, false, false, null, null, null
                    );

                    ExtendedSettings start = new ExtendedSettings(
                        next + 2, "", "", "", "", "_cdatasync_start", "_cdatasync_start", 6, 0, 20, 0, 0,
                        false, false, false, true, false, false, false, null, null, null
                    );

                    result[next] = operation;
                    operationOrdinal = next;
                    ordinalMap[operationOrdinal] = next;
                    result[next + 1] = version;
                    versionOrdinal = next + 1;
                    ordinalMap[versionOrdinal] = next + 1;
                    result[next + 2] = start;
                    startOrdinal = next + 2;
                    ordinalMap[this.startOrdinal] = next + 2;
                    columns = result;
                }

                // Operation and version follow the end column only in non-history tracking without
                // a source start, which is why that mode reserved 5 extra slots; in the example
                // above they land at 7 and 8.
                bool addTracking = trackChanges && !useSourceStart && !historyMode;
                if (addTracking)
                {
                    ExtendedSettings operation = new ExtendedSettings(
                        next + 3, "", "", "", "", "_cdatasync_operation", "_cdatasync_operation", 16, 0, 100, 0, 0,
                        false, false, false, true, false, false, false, null, null, null
                    );

                    ExtendedSettings version = new ExtendedSettings(
                        next + 4, "", "", "", "", "_cdatasync_version", "_cdatasync_version", 16, 0, 100, 0, 0,
                        false, false, false, true, false, false, false, null, null, null
                    );

                    result[next + 3] = operation;
                    operationOrdinal = next + 3;
                    ordinalMap[operationOrdinal] = next + 3;
                    result[next + 4] = version;
                    versionOrdinal = next + 4;
                    ordinalMap[versionOrdinal] = next + 4;
                    columns = result;
                }
            }

            ConnectionSettings5[] current = columns;
            return current;
        }

        public object GetValue(int ordinal)
        {
            object value;
            // An ordinal equal to the wrapped field count returns false directly; other ordinals
            // take their type from the cached columns field, so GetColumns must have run before
            // this is called.
            bool isLast = ordinal == inner.GetFieldCount();
            if (isLast)
            {
                value = false;
            }
            else
            {
                value = GetValueAt(ordinal, columns[ordinal].GetPort());
            }

            return value;
        }

        /// <summary>
        /// Synthetic ordinals yield generated values: active is true, end is null, operation is the
        /// literal "I" and version is the label. The two branches differ only for start, which
        /// comes from the wrapped start column when useSourceStart is set and from
        /// DateTimeParser.E() otherwise.
        /// </summary>
        public object GetValueAt(int ordinal, int dataType)
        {
            object value;
            if (useSourceStart)
            {
                if (ordinal == activeOrdinal)
                {
                    value = true;
                }
                else if (ordinal == startOrdinal)
                {
                    value = inner.GetValueAt(startColumnOrdinal, dataType);
                }
                else if (ordinal == endOrdinal)
                {
                    value = null;
                }
                else if (ordinal == operationOrdinal)
                {
                    value = "I";
                }
                else if (ordinal == versionOrdinal)
                {
                    value = label;
                }
                else
                {
                    // Remaining ordinals are translated through ordinalMap, which needs GetColumns
                    // to have built it.
                    value = inner.GetValueAt(ordinalMap[ordinal], dataType);
                }
            }
            else
            {
                if (ordinal == activeOrdinal)
                {
                    value = true;
                }
                else if (ordinal == startOrdinal)
                {
                    value = DateTimeParser.E();
                }
                else if (ordinal == endOrdinal)
                {
                    value = null;
                }
                else if (ordinal == operationOrdinal)
                {
                    value = "I";
                }
                else if (ordinal == versionOrdinal)
                {
                    value = label;
                }
                else
                {
                    value = inner.GetValueAt(ordinalMap[ordinal], dataType);
                }
            }

            return value;
        }

        /// <summary>
        /// Counts the widened columns, not the wrapped ones, and returns 0 until GetColumns has
        /// built them.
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

        /// <summary>
        /// The case-sensitive comparison treats two nulls as equal and a null against a non-null as
        /// unequal; the insensitive path is left entirely to StringUtil.tA.
        /// </summary>
        public static bool ColumnNameEquals(string name, string other, bool caseSensitive)
        {
            bool result;
            if (caseSensitive)
            {
                result = (name == null) ? (other == null) : name.Equals(other);
            }
            else
            {
                result = StringUtil.tA(name, other);
            }

            return result;
        }

        /// <summary>
        /// Returns the position of the first column whose unit name, or GetPassword name when the
        /// unit name is null, equals name, and -1 when none does. For example, a case-sensitive
        /// search for "id" in columns named "Id" and "id" returns 1.
        /// </summary>
        public static int FindColumnIndex(ConnectionSettings5[] columns, string name, bool caseSensitive)
        {
            int index = 0;
            ConnectionSettings5[] list = columns;
            for (int n = 0; n < list.Length; n++)
            {
                ConnectionSettings5 column = list[n];
                if (column.GetUnitName() != null)
                {
                    if (ChangeTrackingColumnAdapter.ColumnNameEquals(name, column.GetUnitName(), caseSensitive))
                    {
                        return index;
                    }
                }
                else
                {
                    if (ChangeTrackingColumnAdapter.ColumnNameEquals(name, column.GetPassword(), caseSensitive))
                    {
                        return index;
                    }
                }

                index++;
            }

            return -1;
        }
    }
}
