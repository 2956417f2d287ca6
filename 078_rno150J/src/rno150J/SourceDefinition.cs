/*
 * Holds a named result source made of column definitions plus either a buffered XAZ list of XCW
 * rows or an He reader read row by row. The first three constructors give buffered mode and the
 * last gives stream mode, which IsStreamMode detects from rows being null while reader is set.
 * GetValue chooses the path: a row index of -1 reads the reader's current row through
 * GetStreamValue, and any other index reads a buffered row through GetRowValue. Both paths
 * normalize text through ColumnTypeHelper.NormalizeValue. ReadNext moves the reader, Close
 * releases everything, and completed changes only through SetCompleted.
 */
namespace rno150J
{
    using System;

    internal sealed class SourceDefinition
    {
        private ColumnDefinition[] columns;
        private XAZ rows;
        /// <summary>
        /// Starts false in every constructor; nothing in this class reads it except IsCompleted.
        /// </summary>
        private bool completed;
        private string name;
        private He reader;

        public SourceDefinition(string name, ColumnDefinition[] columns)
        {
            this.name = name;
            this.columns = columns;
            rows = new XAZ();
            completed = false;
        }

        public SourceDefinition(string name, ColumnDefinition[] columns, XCW row)
        {
            this.name = name;
            this.columns = columns;
            rows = new XAZ();
            // The single row is added to a fresh list owned by this source.
            rows.Add(row);
            completed = false;
        }

        public SourceDefinition(string name, ColumnDefinition[] columns, XAZ rows)
        {
            this.name = name;
            this.columns = columns;
            // The caller's list is kept by reference, not copied, so rows added to it later are
            // visible here.
            this.rows = rows;
            completed = false;
        }

        public SourceDefinition(string name, ColumnDefinition[] columns, He reader)
        {
            this.name = name;
            this.columns = columns;
            // A null rows field is what marks stream mode. GetRowCount then returns 0, and
            // GetRowValue rejects every index that GetValue passes it.
            rows = null;
            this.reader = reader;
            completed = false;
        }

        /// <summary>
        /// Errors from reader.eB are swallowed, so Close always goes on to drop columns, rows and
        /// reader. Afterwards IsStreamMode and ReadNext return false and GetRowCount returns 0.
        /// GetColumnCount and GetColumn throw NullReferenceException, and GetValue raises XZS.
        /// </summary>
        public void Close()
        {
            bool noReader = reader == null;
            if (!noReader)
            {
                try
                {
                    reader.eB();
                }
                catch (System.Exception)
                {
                }
            }
            columns = null;
            rows = null;
            reader = null;
        }

        public bool IsStreamMode()
        {
            bool streamMode = rows == null && reader != null;
            return streamMode;
        }

        /// <summary>
        /// Advances only in stream mode. In buffered mode, after Close, or when reader.eh throws,
        /// it returns false, so a failing reader looks the same as a false result from reader.eh.
        /// </summary>
        public bool ReadNext()
        {
            bool hasRow;
            bool notStream = !IsStreamMode();
            if (!notStream)
            {
                try
                {
                    hasRow = reader.eh();
                }
                catch (System.Exception)
                {
                    hasRow = false;
                }
            }
            else
            {
                hasRow = false;
            }
            return hasRow;
        }

        public string GetName()
        {
            string result = name;
            return result;
        }

        public bool IsCompleted()
        {
            bool result = completed;
            return result;
        }

        public void SetCompleted(bool value)
        {
            completed = value;
        }

        public int GetColumnCount()
        {
            int count = columns.Length;
            return count;
        }

        /// <summary>
        /// A null list, as in stream mode or after Close, counts as 0 rows instead of throwing.
        /// </summary>
        public int GetRowCount()
        {
            int count;
            bool hasRows = !(rows == null);
            if (!hasRows)
            {
                count = 0;
            }
            else
            {
                count = rows.c();
            }
            return count;
        }

        public XAZ GetRows()
        {
            XAZ result = rows;
            return result;
        }

        public ColumnDefinition GetColumn(int index)
        {
            ColumnDefinition column;
            bool outOfRange = index <= -1 || !(index < GetColumnCount());
            if (!outOfRange)
            {
                column = columns[index];
            }
            else
            {
                int errorCode = 3;
                string message = "The index '{0}' is out of range.";
                object[] args = new object[1];
                args[0] = index;
                throw new XZS(errorCode, XSY.p(message, args));
            }
            return column;
        }

        /// <summary>
        /// A rowIndex of -1 stands for the reader's current position; any other index selects a
        /// buffered row, which is always normalized for its column type. Example: in a buffered
        /// row, a type 12 column whose text does not parse comes back as DefaultDate's date-time
        /// string, not null.
        /// </summary>
        public string GetValue(int rowIndex, int columnIndex)
        {
            string value;
            bool hasRowIndex = !(rowIndex == -1);
            if (!hasRowIndex)
            {
                value = GetStreamValue(columnIndex);
            }
            else
            {
                value = GetRowValue(rowIndex, columnIndex, true);
            }
            return value;
        }

        /// <summary>
        /// Reads column columnIndex of the reader's current row and converts it to text. Any
        /// exception during the read or conversion gives null instead of propagating; only the mode
        /// and index checks throw XZS.
        /// </summary>
        private string GetStreamValue(int columnIndex)
        {
            ColumnDefinition column;
            int type;
            object rawValue;
            string text;
            object fallbackValue;
            string result;
            bool valid = IsStreamMode();
            if (!valid)
            {
                throw new XZS(3, XSY.p("The stream mode is expected.", new object[0]));
            }
            valid = columnIndex >= -1 && columnIndex < GetColumnCount();
            if (!valid)
            {
                int errorCode = 3;
                string message = "The index '{0}' is out of range.";
                object[] args = new object[1];
                args[0] = columnIndex;
                throw new XZS(errorCode, XSY.p(message, args));
            }
            try
            {
                column = columns[columnIndex];
                type = column.GetDataType();
                {
                    int selector = type;
                    switch (selector)
                    {
                        // Date and time codes read the raw object and format it directly. Code 11
                        // therefore gets the full date-time pattern, and an unconvertible value
                        // gives null rather than DefaultDate.
                        case 7:
                        case 10:
                        case 11:
                        case 12:
                            rawValue = ReadRawValue(reader, columnIndex);
                            result = FormatDateValue(type, rawValue);
                            break;
                        case 8:
                        case 9:
                        default:
                            // Other codes first try the value as a string. If that throws, the
                            // value is read again raw and converted with ToString. The text is
                            // then normalized by the column's type, so empty text and code 16
                            // behave as in buffered rows.
                            try
                            {
                                text = ReadStringValue(reader, columnIndex);
                            }
                            catch (System.Exception)
                            {
                                fallbackValue = ReadRawValue(reader, columnIndex);
                                text = ToStringOrDefault(fallbackValue, null);
                            }
                            result = ColumnTypeHelper.NormalizeValue(column.GetDataType(), text);
                            break;
                    }
                }
            }
            catch (System.Exception)
            {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Reads a buffered row value. GetValue sends -1 to the stream path, so indexes arriving
        /// from it are 0 or more and must be below the row and column counts; otherwise XZS with
        /// code 3 names the bad index.
        /// </summary>
        private string GetRowValue(int rowIndex, int columnIndex, bool normalize)
        {
            XCW row;
            ColumnDefinition column;
            string rawText, result;
            bool valid = rowIndex >= -1 && rowIndex < this.GetRowCount();
            object[] args;
            if (!valid)
            {
                int rowErrorCode = 3;
                string rowMessage = "The index '{0}' is out of range.";
                args = new object[1];
                args[0] = rowIndex;
                throw new XZS(rowErrorCode, XSY.p(rowMessage, args));
            }
            valid = columnIndex >= -1 && columnIndex < GetColumnCount();
            if (!valid)
            {
                int columnErrorCode = 3;
                string columnMessage = "The index '{0}' is out of range.";
                args = new object[1];
                args[0] = columnIndex;
                throw new XZS(columnErrorCode, XSY.p(columnMessage, args));
            }
            row = (XCW)rows.K(rowIndex);
            column = columns[columnIndex];
            // A null row or a null column entry gives null instead of an exception.
            valid = row == null || column == null;
            if (!valid)
            {
                try
                {
                    // The lookup uses the column's name, not its label, so a copy made with
                    // CopyWithName looks up its new name. An XeW here gives null, and other
                    // exceptions pass to the caller.
                    rawText = row.LP(column.GetName());
                    valid = !normalize;
                    if (!valid)
                    {
                        result = ColumnTypeHelper.NormalizeValue(column.GetDataType(), rawText);
                    }
                    else
                    {
                        result = rawText;
                    }
                }
                catch (XeW)
                {
                    result = null;
                }
            }
            else
            {
                result = null;
            }
            return result;
        }

        private static object ReadRawValue(He reader, int index)
        {
            object value = reader.hn(index);
            return value;
        }

        private static string ReadStringValue(He reader, int index)
        {
            string value = ToStringOrDefault(reader.hn(index), null);
            return value;
        }

        /// <summary>
        /// Null, DBNull, and any value that System.Convert.ToDateTime rejects give null. Type 10 is
        /// formatted through XbS with the date-only pattern, and every other date type with the
        /// date-time pattern.
        /// </summary>
        private static string FormatDateValue(int type, object value)
        {
            XbS dateValue;
            string result;
            bool hasValue = !(value == null);
            if (!hasValue)
            {
                result = null;
            }
            else
            {
                hasValue = !(value == System.DBNull.Value);
                if (!hasValue)
                {
                    result = null;
                }
                else
                {
                    try
                    {
                        dateValue = new XbS(System.Convert.ToDateTime(value));
                    }
                    catch (System.Exception)
                    {
                        return null;
                    }
                    if (type == 10)
                    {
                        result = dateValue.X("yyyy-MM-dd");
                    }
                    else
                    {
                        result = dateValue.X("yyyy-MM-dd HH:mm:ss");
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Treats both null and DBNull.Value as missing and returns defaultValue for them; every
        /// other value uses its own ToString.
        /// </summary>
        private static string ToStringOrDefault(object value, string defaultValue)
        {
            string result;
            bool hasValue = !(value == null);
            if (!hasValue)
            {
                result = defaultValue;
            }
            else
            {
                hasValue = !(value == System.DBNull.Value);
                if (!hasValue)
                {
                    result = defaultValue;
                }
                else
                {
                    result = value.ToString();
                }
            }
            return result;
        }
    }
}
