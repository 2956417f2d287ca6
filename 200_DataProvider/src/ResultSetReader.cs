using System;
using System.Text;
using System.Data;

namespace DataProvider
{
    /// <summary>
    /// A self-designed datatable.
    /// </summary>
    internal class ResultSetReader
    {
        /// <summary>
        /// The real data table ...
        /// </summary>
        private DataTable table = null;
        /// <summary>
        /// the set of column names.
        /// </summary>
        private RecordList2<string> columnNames = null;
        /// <summary>
        /// The cursor's position.
        /// </summary>
        private int cursor = -1;

        /// <summary>
        /// Loads and creates the self-designed DataTable object.
        /// </summary>
        public ResultSetReader(System.Data.Common.DbDataReader reader)
        {
            // The whole result set is copied into memory here, so the cursor can move only forward
            // and the source reader can be released at once.
            this.table = new DataTable();
            try
            {
                // A ConstraintException from Load is swallowed, so rows that break keys or
                // constraints inferred from the reader's schema may be dropped or partly loaded
                // without error.
                this.table.Load(reader);
            }
            catch (ConstraintException)
            {
                /* ignore it */
            }

            // Column names are captured after Load, so they match the columns the reader actually
            // produced.
            this.LoadColumnNames();
            // This constructor closes and disposes the reader it was given; callers must not use
            // the reader afterwards.
            reader.Close();
            reader.Dispose();
        }

        /// <summary>
        /// Loads and creates the self-designed DataTable object.
        /// </summary>
        public ResultSetReader(DataTable source)
        {
            // The table is used as given, not copied, so later changes to it are visible through
            // this reader.
            this.table = source;
            this.LoadColumnNames();
        }

        /// <summary>
        /// To initialize the self-designed DataTable object.
        /// </summary>
        private void LoadColumnNames()
        {
            this.columnNames = new RecordList2<string>();
            foreach (DataColumn dc in this.table.Columns)
            {
                this.columnNames.Add(dc.ColumnName);
            }
        }

        /// <summary>
        /// Same as the ResultSet.Next() method.
        /// </summary>
        public bool Read()
        {
            // The cursor starts at -1, so the first call moves to row 0; as with a JDBC ResultSet,
            // Read must be called before any getter.
            this.cursor++;
            return this.cursor < this.table.Rows.Count;
        }

        /// <summary>
        /// does nothing.
        /// </summary>
        public void Close()
        {
        }

        /// <summary>
        /// Gets the specific column value on the current row by the provided
        /// column label.
        /// </summary>
        public string GetString(string columnName)
        {
            return this.GetStringOr(columnName, (string)null);
        }

        /// <summary>
        /// Gets the specific column value on the current row by the provided
        /// column label.
        /// </summary>
        public string GetStringOr(string columnName, string defaultValue)
        {
            // An unknown or empty name resolves to null, and the default is then returned instead
            // of an exception.
            columnName = this.ResolveColumnName(columnName);
            return StringUtil.vO(columnName) ? defaultValue : DataAccessBase.vW(this.table.Rows[this.cursor][columnName], defaultValue);
        }

        /// <summary>
        /// Same as the ResultSet.GetBoolean(...) method
        /// </summary>
        public bool GetBool(string columnName)
        {
            return this.GetBoolOr(columnName, false);
        }

        /// <summary>
        /// Same as the ResultSet.GetBoolean(...) method
        /// </summary>
        public bool GetBoolOr(string columnName, bool defaultValue)
        {
            columnName = this.ResolveColumnName(columnName);
            return StringUtil.vO(columnName) ? defaultValue : DataAccessBase.vx(this.table.Rows[this.cursor][columnName], defaultValue);
        }

        /// <summary>
        /// Same as the ResultSet.GetInt(...) method.
        /// </summary>
        public int GetInt(string columnName)
        {
            return this.GetIntOr(columnName, -1);
        }

        /// <summary>
        /// Same as the ResultSet.GetInt(...) method.
        /// </summary>
        public int GetIntOr(string columnName, int defaultValue)
        {
            columnName = this.ResolveColumnName(columnName);
            return StringUtil.vO(columnName) ? defaultValue : DataAccessBase.vv(this.table.Rows[this.cursor][columnName], defaultValue);
        }

        /// <summary>
        /// Same as the ResultSet.GetShort(...) method.
        /// </summary>
        public short GetShort(string columnName)
        {
            return this.GetShortOr(columnName, (short)-1);
        }

        /// <summary>
        /// Same as the ResultSet.GetShort(...) method.
        /// </summary>
        public short GetShortOr(string columnName, short defaultValue)
        {
            columnName = this.ResolveColumnName(columnName);
            return StringUtil.vO(columnName) ? defaultValue : DataAccessBase.vD(this.table.Rows[this.cursor][columnName], defaultValue);
        }

        /// <summary>
        /// Same as the ResultSet.GetString(...) method.
        /// </summary>
        public string GetString(int index)
        {
            return this.GetStringOr(index, (string)null);
        }

        /// <summary>
        /// Same as the ResultSet.GetString(...) method.
        /// </summary>
        public string GetStringOr(int index, string defaultValue)
        {
            // Indexes are 1-based as in JDBC: index 1 reads column 0, and 0 or any index past the
            // column count returns the default.
            if (this.IsOutOfRange(index))
                return defaultValue;
            index--;
            return DataAccessBase.vW(this.table.Rows[this.cursor][index], defaultValue);
        }

        /// <summary>
        /// Same as the ResultSet.GetBoolean(...) method.
        /// </summary>
        public bool GetBool(int index)
        {
            return this.GetBoolOr(index, false);
        }

        /// <summary>
        /// Same as the ResultSet.GetBoolean(...) method.
        /// </summary>
        public bool GetBoolOr(int index, bool defaultValue)
        {
            if (this.IsOutOfRange(index))
                return defaultValue;
            index--;
            return DataAccessBase.vx(this.table.Rows[this.cursor][index], defaultValue);
        }

        /// <summary>
        /// Same as the ResultSet.GetInt(...) method
        /// </summary>
        public int GetInt(int index)
        {
            return this.GetIntOr(index, -1);
        }

        /// <summary>
        /// Same as the ResultSet.GetInt(...) method
        /// </summary>
        public int GetIntOr(int index, int defaultValue)
        {
            if (this.IsOutOfRange(index))
                return defaultValue;
            index--;
            return DataAccessBase.vv(this.table.Rows[this.cursor][index], defaultValue);
        }

        /// <summary>
        /// Gets the colume list.
        /// </summary>
        public RecordList2<string> GetColumnNames()
        {
            return this.columnNames;
        }

        /// <summary>
        /// Gets the real column name.
        /// </summary>
        private string ResolveColumnName(string columnName)
        {
            // Returns null when no column list is loaded or the name is empty, and callers then
            // fall back to their default.
            if (this.columnNames == null || StringUtil.vO(columnName))
                return null;

            // An exact match is tried first; otherwise the scan below returns the first column
            // that the StringUtil.tN comparison accepts.
            if (this.columnNames.Contains(columnName))
                return columnName;

            for (int x = 0; x < this.columnNames.Length(); x++)
            {
                if (StringUtil.tN(this.columnNames.GetAt(x), columnName))
                    return this.columnNames.GetAt(x);
            }

            return null;
        }

        /// <summary>
        /// Does validate the provided column index / lable.
        /// </summary>
        private bool IsOutOfRange(int index)
        {
            return index <= 0 || index > this.columnNames.Length();
        }
    }
}
