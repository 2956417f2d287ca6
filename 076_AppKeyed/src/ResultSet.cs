/*
 * Holds one named result, either buffered as a list of FilterItem rows or streamed from an
 * execution handle. Buffered rows are read by row and column index through GetRowValue. In stream
 * mode the caller advances with MoveNext and reads the current row by passing row -1 to GetValue.
 * Values come back as text formatted by SqlTypeConverter, and read failures become null instead of
 * exceptions. Close releases the handle and drops columns and rows, after which GetColumnCount
 * throws and GetRowCount returns 0.
 */
using System;

namespace App.Keyed
{
    internal sealed class ResultSet
    {
        /// <summary>
        /// Set and read by callers through SetFetching and IsFetching; nothing else in this class
        /// reads it.
        /// </summary>
        private bool fetching;
        private string name;

        private ColumnDefinition[] columns;

        /// <summary>
        /// Null in stream mode; IsStreamMode depends on this being null while a handle is set.
        /// </summary>
        private ValueList rows;

        private IExecutionHandle handle;

        public ResultSet(string name, ColumnDefinition[] columns)
        {
            this.name = name;
            this.columns = columns;
            rows = new ValueList();
            fetching = false;
        }

        /// <summary>
        /// Wraps the single row in a new list, giving a one-row buffered result.
        /// </summary>
        public ResultSet(string name, ColumnDefinition[] columns, FilterItem row)
        {
            this.name = name;
            this.columns = columns;
            rows = new ValueList();
            rows.Add((object) row);
            fetching = false;
        }

        public ResultSet(string name, ColumnDefinition[] columns, ValueList rows)
        {
            this.name = name;
            this.columns = columns;
            this.rows = rows;
            fetching = false;
        }

        /// <summary>
        /// Stream-mode constructor: rows stays null and every value comes from the handle.
        /// </summary>
        public ResultSet(string name, ColumnDefinition[] columns, IExecutionHandle handle)
        {
            this.name = name;
            this.columns = columns;
            rows = null;
            this.handle = handle;
            fetching = false;
        }

        /// <summary>
        /// Errors from closing the handle are swallowed so the fields are always cleared. A second
        /// Close skips the handle because it is already null.
        /// </summary>
        public void Close()
        {
            bool noHandle = this.handle == null;
            if (!noHandle)
            {
                try
                {
                    this.handle.Close();
                }
                catch (Exception)
                {
                }
            }
            columns = null;
            rows = null;
            this.handle = null;
        }

        public bool IsStreamMode()
        {
            bool streaming = rows == null && this.handle != null;
            return streaming;
        }

        /// <summary>
        /// Only stream mode reads ahead. A buffered result always returns false, and an exception
        /// from the handle also ends reading with false instead of propagating.
        /// </summary>
        public bool MoveNext()
        {
            bool result;
            bool notStreaming = !IsStreamMode();
            if (!notStreaming)
            {
                try
                {
                    result = this.handle.Read();
                }
                catch (Exception)
                {
                    result = false;
                }
            }
            else
            {
                result = false;
            }
            return result;
        }

        public bool IsFetching()
        {
            bool result = fetching;
            return result;
        }

        public void SetFetching(bool value)
        {
            fetching = value;
        }

        public int GetColumnCount()
        {
            int count = columns.Length;
            return count;
        }

        /// <summary>
        /// A streamed or closed result reports 0 because rows is null.
        /// </summary>
        public int GetRowCount()
        {
            int count;
            if (rows == null)
            {
                count = 0;
            }
            else
            {
                count = rows.GetCount();
            }
            return count;
        }

        public ColumnDefinition GetColumn(int index)
        {
            ColumnDefinition column;
            if (index > -1 && index < GetColumnCount())
            {
                column = columns[index];
            }
            else
            {
                int code = 3;
                string message = "The index '{0}' is out of range.";
                object[] args = new object[1];
                args[0] = index;
                throw new RemotingException(code, ErrorMessages2.FormatMessage(message, args));
            }
            return column;
        }

        /// <summary>
        /// Row -1 selects the handle's current row in stream mode; any other row goes to the
        /// buffered list with formatting on.
        /// </summary>
        public string GetValue(int row, int column)
        {
            string value;
            if (row == -1)
            {
                value = GetStreamValue(column);
            }
            else
            {
                value = this.GetRowValue(row, column, true);
            }
            return value;
        }

        /// <summary>
        /// Requires stream mode and a column index below the column count, otherwise throws
        /// RemotingException. The switch value 7, 10, 11 or 12 reads the raw object and formats it
        /// through FormatDate. Any other value reads text and passes it through
        /// SqlTypeConverter.FormatValue. Any exception during reading or formatting yields null.
        /// </summary>
        private string GetStreamValue(int index)
        {
            ColumnDefinition column;
            int type;
            object value;
            string text;
            object raw;
            string result;
            if (!IsStreamMode())
            {
                throw new RemotingException(3, ErrorMessages2.FormatMessage("The stream mode is expected.", new object[0]));
            }
            if (index < -1 || index >= GetColumnCount())
            {
                int code = 3;
                string message = "The index '{0}' is out of range.";
                object[] args = new object[1];
                args[0] = index;
                throw new RemotingException(code, ErrorMessages2.FormatMessage(message, args));
            }
            try
            {
                column = columns[index];
                type = column.GetDecimals();
                switch (type)
                {
                    case 7:
                    case 10:
                    case 11:
                    case 12:
                        {
                            value = ReadObject(this.handle, index);
                            result = FormatDate(type, value);
                            break;
                        }

                    default:
                        {
                            try
                            {
                                // If the typed string read fails, the raw object is read instead
                                // and converted with ToText, which gives null for null or DBNull.
                                text = ReadString(this.handle, index);
                            }
                            catch (Exception)
                            {
                                raw = ReadObject(this.handle, index);
                                text = ToText(raw, null);
                            }
                            result = SqlTypeConverter.FormatValue(column.GetDecimals(), text);
                            break;
                        }
                }
            }
            catch (Exception)
            {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Validates row and column against the current counts, then looks the value up in the row
        /// item by the column's label, not its name. A missing row item or column definition, or a
        /// ConnectorException from the lookup, gives null. With format true the text goes through
        /// SqlTypeConverter.FormatValue.
        /// </summary>
        private string GetRowValue(int row, int column, bool format)
        {
            FilterItem item;
            ColumnDefinition definition;
            string value, result;
            if (row < -1 || row >= GetRowCount())
            {
                int code = 3;
                string message = "The index '{0}' is out of range.";
                object[] args = new object[1];
                args[0] = row;
                throw new RemotingException(code, ErrorMessages2.FormatMessage(message, args));
            }
            if (column < -1 || column >= GetColumnCount())
            {
                int code = 3;
                string message = "The index '{0}' is out of range.";
                object[] args = new object[1];
                args[0] = column;
                throw new RemotingException(code, ErrorMessages2.FormatMessage(message, args));
            }
            item = (FilterItem) rows.GetItem(row);
            definition = columns[column];
            if (item != null && definition != null)
            {
                try
                {
                    value = item.GetValue(definition.GetLabel());
                    if (format)
                    {
                        result = SqlTypeConverter.FormatValue(definition.GetDecimals(), value);
                    }
                    else
                    {
                        result = value;
                    }
                }
                catch (ConnectorException)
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

        /// <summary>
        /// Casts the result of GetValueAs(index, 16) to string. A non-string result throws
        /// InvalidCastException, which the caller's catch turns into the object-read fallback.
        /// </summary>
        private static string ReadString(IExecutionHandle handle, int index)
        {
            try
            {
                return (string) handle.GetValueAs(index, 16);
            }
            catch (ConnectorException ex)
            {
                throw ex;
            }
        }

        private static object ReadObject(IExecutionHandle handle, int index)
        {
            try
            {
                return handle.GetObject(index);
            }
            catch (ConnectorException ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Null and DBNull give null; otherwise the value must be a DateFormatter. Type 10 gets the
        /// date-only pattern and every other type the date-and-time pattern. A value of another
        /// type throws InvalidCastException, which GetStreamValue turns into null.
        /// </summary>
        private static string FormatDate(int type, object value)
        {
            DateFormatter date;
            string result;
            if (value == null)
            {
                result = null;
            }
            else
            {
                if (value == System.DBNull.Value)
                {
                    result = null;
                }
                else
                {
                    date = (DateFormatter) value;
                    if (type == 10)
                    {
                        result = date.Format("yyyy-MM-dd");
                    }
                    else
                    {
                        result = date.Format("yyyy-MM-dd HH:mm:ss");
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns defaultValue for both null and DBNull; GetStreamValue passes null as the
        /// default.
        /// </summary>
        private static string ToText(object value, string defaultValue)
        {
            string result;
            if (value == null)
            {
                result = defaultValue;
            }
            else
            {
                if (value == System.DBNull.Value)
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
