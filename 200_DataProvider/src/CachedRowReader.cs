/*
 * Wraps another ResultSet and passes reads through. As rows are advanced, it keeps the largest
 * value seen in one marker column and, in read-only mode, a key string built from named key
 * columns. The constructor resolves the marker column and the key column positions once from the
 * inner column list. Advance then updates both for each row, and GetCachedValue and GetCacheKey
 * expose them. When the marker column is hidden, every index-based call shifts visible indexes
 * past it, so callers never see that column.
 */
using System;

namespace DataProvider
{
    internal class CachedRowReader : ResultSet
    {
        private QueryOptions options;
        private ResultSet inner;
        private ConnectionSettings5[] columns;
        private bool hideCursorColumn;
        /// <summary>
        /// Largest marker value read so far; stays null until the first row whose marker value is
        /// non-null.
        /// </summary>
        private object maxCursorValue;
        private string[] keyColumnNames;
        /// <summary>
        /// Inner column index for each entry of keyColumnNames, filled by ResolveKeyColumns in the
        /// same order.
        /// </summary>
        private int[] keyColumnIndexes;
        /// <summary>
        /// Holds the key of the most recently advanced row; it is cleared and rebuilt on each
        /// Advance, so GetCacheKey reflects only the last row read.
        /// </summary>
        private SqlBuilder keyBuilder;
        /// <summary>
        /// -1 means no column matched options.Suffix, and every marker-related branch checks for
        /// that value.
        /// </summary>
        private int cursorColumnIndex = -1;
        /// <summary>
        /// Type code passed to GetRawValue for the marker column, which TrackCursorValue also uses
        /// to pick how values are compared. ResolveCursorType replaces it in read-only mode or when
        /// the column is found.
        /// </summary>
        private int cursorColumnType = 6;
        private bool trackKeys = false;

        public CachedRowReader(ResultSet inner, QueryOptions options, bool hideCursorColumn)
        {
            this.inner = inner;
            this.options = options;
            this.hideCursorColumn = hideCursorColumn;
            // Key tracking needs read-only options, a visible marker column and a non-empty
            // Columns list together; otherwise keyBuilder stays null and GetCacheKey returns null.
            if (this.options.ReadOnly && !this.hideCursorColumn && options.Columns != null && options.Columns.Length > 0)
            {
                keyColumnNames = options.Columns;
                keyColumnIndexes = new int[keyColumnNames.Length];
                keyBuilder = new SqlBuilder();
                ResolveKeyColumns();
                trackKeys = true;
            }
            // Must run before ResolveCursorType, which reads cursorColumnIndex to look up the
            // column's type.
            FindCursorColumn();
            ResolveCursorType();
        }

        public bool IsAtEnd()
        {
            return inner.IsAtEnd();
        }

        public bool Advance()
        {
            // The inner row is advanced first, and marker and key values are read only when it
            // produced a row, so reaching the end leaves the tracked maximum and the last key
            // untouched.
            bool hasRow = inner.Advance();
            if (cursorColumnIndex > -1 && hasRow)
            {
                // Reads the inner index directly rather than through this class's shifting
                // GetRawValue, because cursorColumnIndex is an inner position.
                object value = inner.GetRawValue(cursorColumnIndex, cursorColumnType);
                TrackCursorValue(value);
            }
            if (trackKeys && hasRow)
            {
                // Each row rebuilds the key from scratch; with key values "A" and "B" the key
                // becomes "A,,B".
                keyBuilder.SetLength(0);
                for (int i = 0; i < keyColumnIndexes.Length; i++)
                {
                    // Key values are read with type code 16 and cast to string.
                    keyBuilder.Append((string)inner.GetRawValue(keyColumnIndexes[i], 16));
                    if (i < keyColumnIndexes.Length - 1)
                    {
                        keyBuilder.Append(",,");
                    }
                }
            }
            return hasRow;
        }

        public bool IsNullAt(int index)
        {
            return inner.IsNullAt(index);
        }

        public void Close()
        {
            inner.Close();
        }

        public ConnectionSettings5[] GetColumns()
        {
            if (columns == null)
            {
                if (hideCursorColumn)
                {
                    ConnectionSettings5[] all = inner.GetColumns();
                    // Leaves out the marker column, if it was found.
                    int visibleCount = (cursorColumnIndex > -1) ? all.Length - 1 : all.Length;
                    ConnectionSettings5[] visible = new ConnectionSettings5[visibleCount];
                    int count = 0;
                    // Copies every column except the marker and keeps their order; with inner
                    // columns a, m, b and the marker at 1, the visible list is a, b.
                    for (int i = 0; i < all.Length; i++)
                    {
                        if (i != cursorColumnIndex)
                        {
                            visible[count++] = all[i];
                        }
                    }
                    columns = visible;
                }
                else
                {
                    columns = inner.GetColumns();
                }
            }
            return columns;
        }

        public object GetValueAt(int index)
        {
            // Maps visible indexes to inner ones: with the marker at inner index 2, visible 0 and
            // 1 pass through and visible 2 reads inner 3.
            if (hideCursorColumn && cursorColumnIndex > -1 && index >= cursorColumnIndex)
            {
                index++;
            }
            return inner.GetValueAt(index);
        }

        public object GetRawValue(int index, int type)
        {
            if (hideCursorColumn && cursorColumnIndex > -1 && index >= cursorColumnIndex)
            {
                index++;
            }
            return inner.GetRawValue(index, type);
        }

        /// <summary>
        /// Returns the inner count, less a hidden marker column.
        /// </summary>
        public int ColumnCount()
        {
            if (hideCursorColumn && cursorColumnIndex > -1)
            {
                return inner.ColumnCount() - 1;
            }
            return inner.ColumnCount();
        }

        public int RecordsAffected()
        {
            return inner.RecordsAffected();
        }

        public void BindParameters(IConnectionHandler handler)
        {
            inner.BindParameters(handler);
        }

        public object GetCachedValue()
        {
            // Null if no row had a non-null marker value or no marker column was found.
            return maxCursorValue;
        }

        public string GetCacheKey()
        {
            if (keyBuilder == null)
            {
                return null;
            }
            return keyBuilder.ToString();
        }

        private void ResolveCursorType()
        {
            // Read-only mode forces type code 16, whose values TrackCursorValue compares as
            // strings, even when no column matched. Otherwise the found column's GetPort value is
            // used, and with no match the initial 6 remains.
            if (options.ReadOnly)
            {
                cursorColumnType = 16;
            }
            else if (cursorColumnIndex > -1)
            {
                cursorColumnType = inner.GetColumns()[cursorColumnIndex].GetPort();
            }
        }

        private void FindCursorColumn()
        {
            ConnectionSettings5[] all = inner.GetColumns();
            for (int i = 0; i < all.Length; i++)
            {
                // The first column whose GetUnitName or GetPassword equals options.Suffix,
                // ignoring case, becomes the marker; GetUnitName is checked only when it is
                // non-null.
                if (all[i].GetUnitName() != null && StringUtil.EqualsIgnoreCase(options.Suffix, all[i].GetUnitName()))
                {
                    cursorColumnIndex = i;
                    break;
                }
                if (StringUtil.EqualsIgnoreCase(options.Suffix, all[i].GetPassword()))
                {
                    cursorColumnIndex = i;
                    break;
                }
            }
        }

        private void TrackCursorValue(object value)
        {
            if (value == null)
            {
                return;
            }
            // Normalises the value before comparing. Under type code 5 a DateTimeParser becomes a
            // DateValue; otherwise a plain DateTime is wrapped in a DateTimeParser so type code 6
            // can compare it.
            if (cursorColumnType == 5)
            {
                DateTimeParser timestamp = (DateTimeParser)value;
                value = DateValue.FromDateTime(timestamp.ToDateTime());
            }
            else if (value is DateTime)
            {
                value = new DateTimeParser((DateTime)value);
            }

            // The first non-null value becomes the maximum without any comparison.
            if (maxCursorValue == null)
            {
                maxCursorValue = value;
                return;
            }

            if (cursorColumnType == 6)
            {
                if (((DateTimeParser)value).CompareTo((DateTimeParser)maxCursorValue) > 0)
                {
                    maxCursorValue = value;
                }
            }
            else if (cursorColumnType == 5)
            {
                if (((DateValue)value).CompareTo((DateValue)maxCursorValue) > 0)
                {
                    maxCursorValue = value;
                }
            }
            else if (cursorColumnType == 12)
            {
                if ((long)value > (long)maxCursorValue)
                {
                    maxCursorValue = value;
                }
            }
            else if (cursorColumnType == 11)
            {
                if ((int)value > (int)maxCursorValue)
                {
                    maxCursorValue = value;
                }
            }
            else if (cursorColumnType == 16)
            {
                string current = (string)value;
                string previous = (string)maxCursorValue;
                // Strings starting with "0x" replace the maximum only when both have equal length
                // and the new one compares greater; a length difference never replaces it.
                if (current.StartsWith("0x") && previous.StartsWith("0x"))
                {
                    if (current.Length == previous.Length && current.CompareTo(previous) > 0)
                    {
                        maxCursorValue = value;
                    }
                }
                else if (current.StartsWith("mysql_cdc") && previous.StartsWith("mysql_cdc"))
                {
                    // When both strings carry the second prefix, split field 1 decides first. Only
                    // on a tie is field 2 parsed as an int (0 when unparsable), and the larger
                    // position wins; for example, equal field 1 with positions 10 then 12 replaces
                    // the maximum.
                    string[] previousParts = CdcResultSet.SplitFields(previous);
                    string[] currentParts = CdcResultSet.SplitFields(current);
                    int comparison = currentParts[1].CompareTo(previousParts[1]);
                    if (comparison == 0)
                    {
                        int previousPosition = StringUtil.ToInt(previousParts[2], 0);
                        int currentPosition = StringUtil.ToInt(currentParts[2], 0);
                        if (currentPosition > previousPosition)
                        {
                            maxCursorValue = value;
                        }
                    }
                    else if (comparison > 0)
                    {
                        maxCursorValue = value;
                    }
                }
                else if (StringUtil.IsNumeric(current) && StringUtil.IsNumeric(previous))
                {
                    // Both strings must be numeric, and an unparsable value becomes long.MinValue.
                    // A pair of strings of different kinds matches no branch and leaves the
                    // maximum unchanged.
                    if (StringUtil.ToLong(current, long.MinValue) > StringUtil.ToLong(previous, long.MinValue))
                    {
                        maxCursorValue = value;
                    }
                }
            }
        }

        private void ResolveKeyColumns()
        {
            ConnectionSettings5[] all = inner.GetColumns();
            // Each key name takes the first column whose GetPassword matches it, ignoring case.
            for (int i = 0; i < keyColumnNames.Length; i++)
            {
                for (int j = 0; j < all.Length; j++)
                {
                    if (StringUtil.EqualsIgnoreCase(keyColumnNames[i], all[j].GetPassword()))
                    {
                        keyColumnIndexes[i] = j;
                        break;
                    }
                }
            }
        }
    }
}
