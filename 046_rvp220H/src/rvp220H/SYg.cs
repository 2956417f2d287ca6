/*
 * Buffers a query result in a DataTable and exposes it as a forward-only cursor. T() advances
 * rowIndex, and the getters read the current row by column name or by 1-based index. A getter
 * returns its default when the column cannot be found or the index is out of range. Name lookups
 * go through FindColumn against columnNames, which LoadColumnNames builds once per instance. T()
 * must be called, and must return true, before any getter reads a row.
 */
using System;
using System.Data;
using System.Data.Common;
using static rvp220H.Shu;


namespace rvp220H
{
    class SYg
    {

        private DataTable table = null;
        private eKe<string> columnNames = null;
        /// <summary>
        /// rowIndex starts at -1, before the first row, so a getter that finds its column before
        /// any T() call indexes row -1 and throws.
        /// </summary>
        private int rowIndex = -1;

        /// <summary>
        /// Construct an instance from a data reader
        /// </summary>
        public SYg(DbDataReader dataReader)
        {
            table = new DataTable();
            try
            {
                // Load reads every row into memory before the reader is closed, so later reads
                // never touch the connection. Even when a ConstraintException is swallowed, the
                // constructor still caches the column names and closes the reader.
                table.Load(dataReader);
            }
            catch (ConstraintException)
            {
                /*
                 * ignore the exception for duplicate entries in PrimaryKeys meta data
                 */
            }
            LoadColumnNames();
            dataReader.Close();
            dataReader.Dispose();
        }

        /// <summary>
        /// Construct an instance from a data table
        /// </summary>
        public SYg(DataTable dataTable)
        {
            // Keeps a reference to the given table rather than a copy.
            this.table = dataTable;
            LoadColumnNames();
        }

        private void LoadColumnNames()
        {
            columnNames = new eKe<string>();
            foreach (DataColumn column in table.Columns)
            {
                columnNames.Add(column.ColumnName);
            }
        }

        /// <summary>
        ///  could be called outside this class
        /// </summary>
        /// <returns></returns>
        public bool T()
        {
            // Each call moves one row forward. After the last row it returns false but keeps
            // incrementing, and nothing resets it, so a second pass needs a new instance.
            rowIndex++;
            return rowIndex < table.Rows.Count;
        }

        /// <summary>
        ///  could be called outside this class
        /// </summary>

        public void K()
        { }

        public string F(string columnName)
        {
            return u(columnName, null);
        }

        public string u(string columnName, string defaultValue)
        {
            // An exact name match wins, otherwise FindColumn's first ShP.yK match is used. A null
            // or empty name, or no match, returns defaultValue without touching the row.
            columnName = FindColumn(columnName);
            if (ShP.wL(columnName))
            {
                return defaultValue;
            }
            else
            {
                return Qs(table.Rows[rowIndex][columnName], defaultValue);
            }
        }

        public bool l(string columnName)
        {
            return n(columnName, false);
        }

        public bool n(string columnName, bool defaultValue)
        {
            columnName = FindColumn(columnName);
            if (ShP.wL(columnName))
            {
                return defaultValue;
            }
            else
            {
                return Shu.QD(table.Rows[rowIndex][columnName], defaultValue);
            }
        }

        public int J(string columnName)
        {
            return D(columnName, -1);
        }

        public int D(string columnName, int defaultValue)
        {
            columnName = FindColumn(columnName);
            if (ShP.wL(columnName))
            {
                return defaultValue;
            }
            else
            {
                return QC(table.Rows[rowIndex][columnName], defaultValue);
            }
        }

        public short T(string columnName)
        {
            // The (short) cast selects the J(string, short) overload rather than the int-returning
            // J(string), so a missing column yields -1 as a short.
            return J(columnName, (short)-1);
        }

        public short J(string columnName, short defaultValue)
        {
            columnName = FindColumn(columnName);
            if (ShP.wL(columnName))
            {
                return defaultValue;
            }
            else
            {
                return Shu.Ql(table.Rows[rowIndex][columnName], defaultValue);
            }
        }

        public string C(int columnIndex)
        {
            return y(columnIndex, null);
        }

        public string y(int columnIndex, string defaultValue)
        {
            // Indices are 1-based: with three columns, 3 reads Rows[r][2], while 0 or 4 return
            // defaultValue.
            if (IsOutOfRange(columnIndex))
            {
                return defaultValue;
            }
            else
            {
                columnIndex--;
                return Qs(table.Rows[rowIndex][columnIndex], defaultValue);
            }
        }

        public bool o(int columnIndex)
        {
            return I(columnIndex, false);
        }

        public bool I(int columnIndex, bool defaultValue)
        {
            if (IsOutOfRange(columnIndex))
            {
                return defaultValue;
            }
            else
            {
                columnIndex--;
                return Shu.QD(table.Rows[rowIndex][columnIndex], defaultValue);
            }
        }

        public int W(int columnIndex)
        {
            return W(columnIndex, -1);
        }

        public int W(int columnIndex, int defaultValue)
        {
            if (IsOutOfRange(columnIndex))
            {
                return defaultValue;
            }
            else
            {   // JDBC's column index starts from 1
                columnIndex--;
                return QC(table.Rows[rowIndex][columnIndex], defaultValue);
            }
        }

        public eKe<string> u()
        {
            // Returns the list that LoadColumnNames built, in the table's column order.
            return columnNames;
        }

        private string FindColumn(string columnName)
        {
            if (columnNames == null || ShP.wL(columnName))
            {
                return null;
            }
            else
            {
                if (columnNames.Contains(columnName))
                {
                    return columnName;
                }
                else
                {
                    for (int index = 0; index < columnNames.Gs(); index++)
                    {
                        // DB2 could return columns of different case
                        if (ShP.yK(columnNames.GL(index), columnName))
                        {
                            return columnNames.GL(index);
                        }
                    }
                    return null;
                }
            }
        }

        private bool IsOutOfRange(int columnIndex)
        {
            // Valid indices run from 1 to the column count inclusive; the callers decrement only
            // after this check passes.
            return columnIndex <= 0 || columnIndex > columnNames.Gs();
        }
    }
}
