/*
 * Maps incoming rows onto the columns of a cache table for building cache updates. The constructor
 * reads each column's name, .NET type, DbType and size from a schema-only query. Bind matches each
 * incoming column, from either a DataReaderResult or an IDataReader, to a table column by
 * case-insensitive name, caching that mapping on the first call. It then stores each value, after
 * conversion and possible truncation, both in its ColumnInfo and as a CacheParameter in reader
 * order. GetParameters, ReadValues and GetTrace expose the result of the latest Bind.
 */
using System;
using System.Data;
using System.Data.Common;

namespace TwitterConnector
{
    class DataTableMapper
    {
        /// <summary>
        /// Table columns in schema order; each ColumnInfo also holds the value from the latest
        /// Bind.
        /// </summary>
        private List2<ColumnInfo> columns;
        private ConnectionHost host;
        private bool truncate;
        private List2<CacheParameter> parameters;
        private ITableNameRef table;

        /// <summary>
        /// columnOrder[j] is the index in columns of the table column matched by reader column j.
        /// It is built on the first Bind and reused for every later row.
        /// </summary>
        private int[] columnOrder;
        private bool firstRowAsHeader;

        StringBuilderList trace;

        /// <summary>
        /// Records which column names have already been warned about for oversized values, so each
        /// column is warned about only once.
        /// </summary>
        private Dictionary2<string, int> truncatedColumns = null;

        public DataTableMapper(ConnectionHost editor, ITableNameRef table) : base()
        {
            // truncate is read from editor.d().X(), and TruncateValue uses it to decide whether
            // oversized strings are cut or only reported.
            this.truncate = editor.d().X();
            firstRowAsHeader = editor.d().i() || TwitterOperationRegistry.ConfigProperties.p(ConfigKey.Database_Cache_Set_First_Row_As_Header);
            this.host = editor;
            this.table = table;
            truncatedColumns = new Dictionary2<string, int>();
            LoadColumns();
        }

        /// <summary>
        /// The table falls back to host.R() when none was given. When host.Q().K() is true,
        /// host.Q().a() is called before the schema query and host.Q().X() after it in the finally
        /// block, and any exception from X() is ignored.
        /// </summary>
        private void LoadColumns()
        {
            this.columns = new List2<ColumnInfo>();
            bool rp = false;
            this.parameters = new List2<CacheParameter>();
            if (this.table == null)
            {
                this.table = this.host.R();
            }
            if (host != null && table != null)
            {
                IDataReader reader = null;
                try
                {
                    rp = this.host.Q().K();
                    if (rp)
                    {
                        this.host.Q().a();
                    }
                    // WHERE 0=1 combined with CommandBehavior.SchemaOnly returns column metadata
                    // without any row data.
                    string query = "SELECT * FROM " + this.host.Q().g(this.table) + " WHERE 0=1";
                    reader = this.host.c(query, CommandBehavior.SchemaOnly, null, 4);
                    int cols = reader.FieldCount;

                    DataTable dt;
                    dt = reader.GetSchemaTable();

                    // iterate the columns
                    for (int colIndex = 0; colIndex < cols; colIndex++)
                    {
                        // column name
                        string name = dt.Rows[colIndex]["ColumnName"] as String;

                        // data type
                        Type type = (Type)dt.Rows[colIndex]["DataType"];
                        DbType dbType = ConnectionHelper2.j(type);
                        string dataTypeName = type.Name;

                        // ColumnName, DataType and ColumnSize are standard columns of the ADO.NET
                        // schema table. ColumnSize later becomes the limit that TruncateValue
                        // checks against.
                        int size = (int)dt.Rows[colIndex]["ColumnSize"];

                        // typeCode stores the numeric value of the mapped DbType.
                        int intDbType = (int)dbType;
                        ColumnInfo column = new ColumnInfo(name, intDbType, size, null);
                        column.SetTypeName(dataTypeName);
                        column.SetDbType(dbType);
                        this.columns.Add(column);

                    }// end of for
                }
                finally
                {
                    if (reader != null)
                    {
                        reader.Close();
                    }
                    if (rp)
                    {
                        try
                        {
                            this.host.Q().X();
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }// end of if
        }

        /// <summary>
        /// Returns the live list, which the next Bind clears and refills, so copy it if it must
        /// outlive that call.
        /// </summary>
        public List2<CacheParameter> GetParameters()
        {
            List2<CacheParameter> ret = this.parameters;
            return ret;
        }

        public DataTableMapper.ColumnInfo GetColumn(int colIndex)
        {
            ColumnInfo column = columns.yA(colIndex);
            return column;
        }

        public int GetColumnCount()
        {
            int ret = columns.g();
            return ret;
        }

        public void BindRow(DataReaderResult dataReader)
        {
            Bind(dataReader, null);
        }

        public void BindReader(IDataReader reader)
        {
            Bind(null, reader);
        }

        private void Bind(DataReaderResult dataReader, IDataReader reader)
        {
            trace = new StringBuilderList();
            // With no usable source, this returns before the clear below, so parameters still hold
            // the previous row's values while the trace is already empty.
            if (dataReader == null && (reader == null || reader.IsClosed))
            {
                return;
            }

            parameters.Clear();

            // computer the columns in the reader.
            int cols = dataReader != null ? dataReader.Ix() : DataTableMapper.GetFieldCount(reader);
            DbType dbType = DbType.String;

            // the matched columns in the reader order by the columns from table.
            if (this.columnOrder == null)
            {
                // computer the real order of columns in the reader.
                this.columnOrder = new int[cols];
                // Example: table columns Id, Name and Date with reader columns name and id give
                // columnOrder [1, 0]; Date has no matching reader column. A reader column that
                // matches no table column keeps the default 0 and so maps to the first table
                // column.
                int index = 0;
                IEnumeratorGeneric<ColumnInfo> iter = columns.S();
                try
                {
                    while (iter.MoveNext())
                    {
                        ColumnInfo column = iter.Current;
                        for (int j = 0; j < cols; j++)
                        {
                            string colName;
                            // GetFieldName takes a 1-based index, hence j + 1.
                            colName = dataReader == null ? DataTableMapper.GetFieldName(reader, j + 1) : dataReader.Ix(j).p();
                            if (column.GetName().ToLower().Equals(colName.ToLower()))
                            {
                                columnOrder[j] = index;
                                break;
                            }
                        }
                        index += 1;
                    }
                }
                finally
                {
                    if (iter != null)
                    {
                        ((IDisposable)iter).Dispose();
                    }
                }
            }

            DbProvider itemProcessor = host.Q().gS();
            // Each reader position i supplies its value to table column columnOrder[i], so
            // parameters come out in reader order.
            for (int i = 0; i < this.columnOrder.Length; i++)
            {
                ColumnInfo column = this.columns.yA(this.columnOrder[i]);
                dbType = column.GetDbType();

                // if is out of bounds then stop
                if (i >= cols)
                {
                    // columnOrder keeps its length from the first Bind, so this break only matters
                    // when a later row has fewer columns.
                    break;
                }

                /**
                 * Get the value from the reader.
                 */
                Object val = "";
                if (dataReader != null)
                {
                    try
                    {
                        // For DataReaderResult input, ExcelDate values are unwrapped with GH(),
                        // then passed with the column's DbType to itemProcessor.Dk.
                        val = dataReader.er(i);
                        if (val is ExcelDate)
                        {
                            val = ((ExcelDate)val).GH();
                        }
                        val = itemProcessor.Dk(val, dbType);
                    }
                    catch (Exception)
                    {
                        // Any exception while reading or passing through Dk is reported through
                        // host.X and turns the value into DBNull, so the rest of the row is still
                        // bound.
                        this.host.X("The value [" + dataReader.Ix(i, 16) + "] for column [" + column.GetName() + "] is not suitable for type: [" + dataReader.eD()[i].fN() + "].", 1);
                        val = DBNull.Value;
                    }
                }
                // IDataReader values are taken as they are from 1-based position i + 1, with no
                // ExcelDate unwrapping and no Dk call.
                object value = dataReader != null ? val : DataTableMapper.GetFieldValue(reader, i + 1);

                // prepare for cache update SQL.
                object safeValue = this.TruncateValue(column, value);
                // The stored value, possibly truncated, is what ReadValues later returns.
                column.SetValue(safeValue);

                // add to insert values
                this.parameters.Add(new CacheParameter(dbType, safeValue));

                if (this.trace.O() > 0)
                {
                    this.trace.Cn(", ");
                }
                // The trace lists each bound column's name, numeric DbType and stored value,
                // separated by commas; GetTrace returns it.
                this.trace.Cn("[Parameter Column:" + column.GetName() + ", DataType:" + column.GetTypeCode() + ", Value:" + safeValue + "]");

            }// end of for.
        }

        public string GetTrace()
        {
            string ret = this.trace.ToString();
            return ret;
        }

        /// <summary>
        /// truncate the value when the length of the value is gr than the length of column.
        /// </summary>
        private Object TruncateValue(ColumnInfo colInfo, Object value)
        {
            Object ret;

            // Only string DbTypes with a non-null value longer than the column size are affected,
            // and only when provider yy() is true. Example: with size 10 and a 15-character value,
            // truncate keeps the first 10 characters; otherwise the full value is kept and only
            // the warning is issued.
            if (this.IsStringType(colInfo.GetDbType()) && value != null && this.host.Q().gS().yy() && value.ToString().Length > colInfo.GetSize())
            {
                value = this.truncate ? value.ToString().Substring(0, colInfo.GetSize()) : value;
                // The warning is sent once per column name; later oversized values for that column
                // produce no new warning.
                if (!this.truncatedColumns.ContainsKey(colInfo.GetName()))
                {
                    host.X("Warning: The size of data for the column '" + colInfo.GetName() + "' with size '" + value.ToString().Length + "' is too large for this column and " + (this.truncate ? "is" : "may be") + " truncated.'", 3);
                    this.truncatedColumns.j(colInfo.GetName(), value.ToString().Length);
                }
            }

            ret = value;

            return ret;
        }// end of method.

        private bool IsStringType(DbType dbType)
        {
            bool ret;
            switch (dbType)
            {
                case System.Data.DbType.AnsiString:
                case System.Data.DbType.AnsiStringFixedLength:
                case System.Data.DbType.String:
                case System.Data.DbType.StringFixedLength:
                    ret = true;
                    break;
                default:
                    ret = false;
                    break;
            }
            return ret;
        }

        /// <summary>
        /// The caller owns the returned reader and has to close it.
        /// </summary>
        public static DbDataReader ExecuteReader(DbConnection connection, string sql)
        {
            DbCommand command = connection.CreateCommand();
            command.CommandText = sql;
            DbDataReader ret = command.ExecuteReader();
            return ret;
        }

        public object[] GetValues()
        {
            object[] ret = ReadValues(-1);
            return ret;
        }

        /// <summary>
        /// return a copy of currentRow
        /// </summary>
        public object[] ReadValues(int cols)
        {
            // cols of -1 means all columns; a larger cols leaves trailing slots null, and a
            // smaller one stops early. After a Bind, values follow reader order through
            // columnOrder; before any Bind, they follow table order. The array is new, but the
            // value objects in it are shared.
            object[] ret;
            if (this.columns == null)
            {
                return null;
            }

            // compute the number of cols
            object[] values = new object[cols == -1 ? this.columns.g() : cols];
            int index = 0;
            if (columnOrder != null)
            {
                values = new object[cols == -1 ? this.columnOrder.Length : cols];
                foreach (int colIndex in this.columnOrder)
                {
                    if (cols != -1 && index >= cols)
                    {
                        break;
                    }
                    values[index++] = this.columns.yA(colIndex).GetValue();
                }
            }
            else
            {
                IEnumeratorGeneric<ColumnInfo> iter = this.columns.S();
                try
                {
                    while (iter.MoveNext())
                    {
                        ColumnInfo column = iter.Current;
                        values[index++] = column.GetValue();
                        if (cols != -1 && index >= cols)
                        {
                            break;
                        }
                    }
                }
                finally
                {
                    if (iter != null)
                    {
                        ((IDisposable)iter).Dispose();
                    }
                }
            }

            ret = values;

            return ret;
        }

        /// <summary>
        /// return the field value
        /// </summary>
        public static object GetFieldValue(IDataReader reader, int i)
        {
            // the given index starts with 1.
            i--;
            object strings = reader[i];
            return strings;
        }

        /// <summary>
        /// get the column name
        /// </summary>
        public static string GetFieldName(IDataReader reader, int i)
        {
            // the given index starts with 1.
            i--;
            string name = reader.GetName(i);
            return name;
        }

        /// <summary>
        /// return the column count
        /// </summary>
        public static int GetFieldCount(IDataReader reader)
        {
            int ret = reader.FieldCount;
            return ret;
        }

        /// <summary>
        /// model of column in cache table
        /// </summary>
        public sealed class ColumnInfo
        {
            private string name;
            /// <summary>
            /// Numeric form of the DbType; GetTypeCode returns it and the trace prints it.
            /// </summary>
            private int typeCode;
            private int size;
            private Object value;
            private string typeName;
            private DbType dbType;

            public string GetTypeName()
            {
                string ret = this.typeName;
                return ret;
            }

            public void SetTypeName(string value)
            {
                this.typeName = value;
            }

            public DbType GetDbType()
            {
                DbType ret = this.dbType;
                return ret;
            }

            public void SetDbType(DbType value)
            {
                this.dbType = value;
            }

            public string GetName()
            {
                string ret = this.name;
                return ret;
            }

            public int GetTypeCode()
            {
                int ret = this.typeCode;
                return ret;
            }


            public int GetSize()
            {
                int ret = this.size;
                return ret;
            }

            public object GetValue()
            {
                object ret = this.value;
                return ret;
            }

            public void SetValue(object value)
            {
                this.value = value;
            }


            public ColumnInfo(string name, int typeCode, int size, object value)
            {
                this.name = name;
                this.typeCode = typeCode;
                this.size = size;
                this.value = value;
            }
        }// end of model
    }// end of DataTableMapper
}// end of namesapce
