using System;
using System.Data;
using System.Data.Common;
namespace CodeMessages
{
    class SchemaReader
    {
        /// <summary>
        /// Filled once by LoadSchema; columnOrder holds indexes into this list.
        /// </summary>
        private ItemList<ColumnInfo> columns;
	private ConnectionWrapper connection;
	/// <summary>
	/// Read from the wrapper at construction and false without one; in ReadValues it decides
	/// between cutting long strings and only warning about them.
	/// </summary>
	private bool truncateValues;
	private IDataReader dataReader;
	private ItemList<ColumnData> values;
	private string tableName;
	/// <summary>
	/// Maps each incoming field position to an index in columns, or -1. It is built on the first
	/// ReadValues call and reused afterwards, so later readers must present their fields in the
	/// same order.
	/// </summary>
	private int[] columnOrder;
	private ResultReader resultReader;
	private DbConnection schemaConnection;

        public SchemaReader(ResultReader reader, ConnectionWrapper wrapper, string table) : this(null, reader, wrapper, null, table)
        {
        }

        /// <summary>
        /// Set by any schema row seen, including rows that are not added, and decides whether
        /// LoadColumnsFromResult runs as a fallback.
        /// </summary>
        private bool columnsFound = false;
	/// <summary>
	/// Column names already warned about while truncating, so that warning is given once per column
	/// for each instance.
	/// </summary>
	private ColumnDictionary<string, int> truncationWarnings = null;

	/// <summary>
	/// LoadSchema runs here, so a failed schema read surfaces as a CacheException from the
	/// constructor.
	/// </summary>
	public SchemaReader(IDataReader reader, ResultReader result, ConnectionWrapper wrapper, DbConnection dbConnection, string table)
	{
	    bool noWrapper = wrapper == null;
	    if (!noWrapper)
	    {
	        truncateValues = wrapper.M().q();
	    }
		this.connection = wrapper;
		resultReader = result;
		dataReader = reader;
		tableName = table;
		truncationWarnings = new ColumnDictionary<string, int>();
	    schemaConnection = dbConnection;
	    this.LoadSchema();
	}
	private void LoadSchema()
	{
		columns = new ItemList<ColumnInfo>();
	    string columnName = null;
	    Exception error = null;
	    values = new ItemList<ColumnData>();
	    System.Text.StringBuilder query;
	    string schemaTable, nameColumn, lengthColumn, typeColumn, tableColumn;
	    bool acquired;
	    IDataReader reader;
	    string name;
	    int size, parsedSize;
	    bool include;
	    string typeName;
	    DbType dbType;
	    ColumnInfo column;
	    bool ownsConnection;
	    DataTable schema;
	    DataRow row;
	    object length;
	    string message;
	    // Without a table name, the wrapper's N() supplies one.
	    bool skip = !(tableName == null);
		if (!skip)
		{
			tableName = this.connection.N();
		}
		// BulkDialect connections skip the catalog query and use GetSchema further down.
		skip = this.connection == null || tableName == null || this.connection.B().CI() is BulkDialect;
		if (!skip)
		{
			query = new System.Text.StringBuilder();
		    schemaTable = "INFORMATION_SCHEMA.COLUMNS";
		    nameColumn = "COLUMN_NAME";
		    lengthColumn = "CHARACTER_MAXIMUM_LENGTH";
		    typeColumn = "DATA_TYPE";
		    tableColumn = "TABLE_NAME";
		    // Oracle reads USER_TAB_COLS, whose length column is DATA_LENGTH, with an upper-cased
		    // table name; MySQL gets lower-case catalog names.
		    skip = !(this.connection.B().CI() is OracleProvider);
			if (!skip)
			{
				tableName = tableName.ToUpper();
				schemaTable = "USER_TAB_COLS";
				lengthColumn = "DATA_LENGTH";
			}
			else
			{
			    skip = !(this.connection.B().CI() is MySqlProvider);
				if (!skip)
				{
					schemaTable = this.connection.B().H(schemaTable.ToLower());
					tableColumn = tableColumn.ToLower();
				}
				else
				{
					schemaTable = this.connection.B().H(schemaTable);
				}
			}
		    skip = !(this.connection.B().CI() is SqliteDialect);
			if (!skip)
			{
				query.Append("PRAGMA table_info('").Append(tableName.Replace("'", "''")).Append("')");
				nameColumn = "NAME";
				typeColumn = "TYPE";
			}
			else
			{
				query.Append("SELECT * FROM ").Append(schemaTable).Append(" WHERE ").Append(this.connection.B().H(tableColumn)).Append(" = '").Append(tableName.Replace("'", "''")).Append("'");
			}
		    acquired = false;
		    reader = null;
		    try
		    {
		        // F is called in the finally only when q ran, so the two stay paired even when the
		        // query throws.
		        skip = !this.connection.B().g();
		        if (!skip)
		        {
		            this.connection.q();
		            acquired = true;
		        }
		        reader = this.connection.t(query.ToString(), CommandBehavior.SingleResult, new ItemList<ParameterValue>());
		        while (reader.Read())
		        {
		            columnsFound = true;
		            name = (string) reader[nameColumn];
		            columnName = name;
					// A positive long up to int.MaxValue is used as the size; SQLite, NULL, or a
					// long of 0, below 0 or above int.MaxValue gives int.MaxValue, as does text
					// that int.TryParse rejects. For example, a long 255 gives 255 and a long -1
					// gives int.MaxValue.
					skip = !(this.connection.B().CI() is SqliteDialect) && reader[lengthColumn] != DBNull.Value && reader[lengthColumn] != null && (!(reader[lengthColumn] is long) || (long) reader[lengthColumn] <= 2147483647L && (long) reader[lengthColumn] > 0L);
					if (!skip)
					{
						size = int.MaxValue;
					}
					else
					{
						size = int.TryParse(reader[lengthColumn].ToString(), out parsedSize) ? parsedSize : -1;
					    skip = !(size == -1);
						if (!skip)
						{
							size = int.MaxValue;
						}
					}
				    // For MySQL, rows whose table_schema is information_schema are not added,
				    // though they still set columnsFound.
				    include = !(this.connection.B().CI() is MySqlProvider) || !reader["table_schema"].ToString().ToLower().Equals("information_schema");
				    typeName = (string) reader[typeColumn];
				    dbType = ParseDbType(this.connection, typeName);
				    // The type code is the ParseDbType result cast to int, so the code and the
				    // DbType come from the same value.
				    column = new ColumnInfo(name, (int) dbType, size, null);
				    column.SetDbType(dbType);
				    skip = !include;
					if (!skip)
					{
						columns.Add(column);
					}
		        }
		    }
		    catch (Exception ex)
		    {
		        // The error is kept instead of thrown so the fallbacks can still run; it is
		        // reported at the end unless the ResultReader fallback succeeds.
		        error = ex;
		    }
		    finally
		    {
		        try
		        {
		            skip = reader == null;
		            if (!skip)
		            {
		                reader.Dispose();
		            }
		        }
		        catch (Exception)
		        {
		        }
		        try
		        {
		            skip = !acquired;
		            if (!skip)
		            {
		                this.connection.F();
		            }
		        }
		        catch (Exception)
		        {
		        }
		    }
		}
		// A DbConnection made here is closed in the finally; one passed to the constructor is
		// opened if closed but left open.
		ownsConnection = schemaConnection == null;
		skip = this.connection == null || !(this.connection.B().CI() is BulkDialect);
		string[] args;
		if (!skip)
		{
		    skip = !(schemaConnection == null);
		    if (!skip)
		    {
		        schemaConnection = CacheFactory.U(this.connection.B().R()).po(this.connection.B().C() + " ");
		    }
		    skip = !(schemaConnection.State == ConnectionState.Closed);
		    if (!skip)
		    {
		        schemaConnection.Open();
		    }

		    try
		    {
		        DbConnection target = schemaConnection;
		        string collection = "Columns";
		        // Only restriction slot 2, the table name, is set; null slots don't restrict the
		        // GetSchema result.
		        args = new string[4];
		        args[2] = tableName;
		        schema = target.GetSchema(collection, args);
				// Rows are read back through a view sorted by ORDINAL_POSITION, so columns are
				// added in table order.
				schema.DefaultView.Sort = "ORDINAL_POSITION ASC";
				schema = schema.DefaultView.ToTable();
				System.Collections.IEnumerator rows = schema.Rows.GetEnumerator();
				try
				{
					while (rows.MoveNext())
					{
						row = (DataRow) rows.Current;
				        columnsFound = true;
				        name = row["COLUMN_NAME"].ToString();
				        columnName = name;
						length = row["CHARACTER_MAXIMUM_LENGTH"];
						// Same size rule as the catalog query: NULL, 0 or below, or above
						// int.MaxValue becomes int.MaxValue.
						skip = length != DBNull.Value && length != null && (long) length > 0L && !((long) length > 2147483647L);
						if (!skip)
						{
							length = int.MaxValue;
						}
					    length = Convert.ToInt32(length);
				        // DATA_TYPE is a numeric code here, and ToDbType supplies both the type
				        // code and the DbType.
				        column = new ColumnInfo(name, ToDbTypeCode(int.Parse(row["DATA_TYPE"].ToString())), (int) length, null);
				        column.SetDbType(this.ToDbType(int.Parse(row["DATA_TYPE"].ToString())));
				        columns.Add(column);
					}
				}
				finally
				{
					IDisposable disposable = rows as IDisposable;
					skip = disposable == null;
					if (!skip)
					{
						disposable.Dispose();
					}
				}
		    }
		    catch (Exception ex)
		    {
		        error = ex;
		    }
		    finally
		    {
		        skip = !ownsConnection || schemaConnection == null;
		        if (!skip)
		        {
		            schemaConnection.Close();
		        }
		    }
		}
		// The ResultReader's columns are used only when no schema row was seen; success clears any
		// earlier error, and failure replaces it.
		skip = columnsFound || resultReader == null;
		if (!skip)
		{
		    try
		    {
		        this.LoadColumnsFromResult();
		        error = null;
		    }
		    catch (Exception ex)
		    {
		        error = ex;
		    }
		}
		skip = error == null;
		if (!skip)
		{
		    // When a column name was read, the message names the last one, showing where reading
		    // stopped.
		    skip = columnName == null || columnName.Equals("");
		    if (!skip)
		    {
		        string columnFormat = "Failed to read schema for table: [{0}]. Source column: [{1}]. Details: {2}";
		        args = new string[3];
		        args[0] = tableName;
		        args[1] = columnName;
		        args[2] = StringUtil.Th(error);
		        message = StringUtil.Ce(columnFormat, args);
		    }
		    else
		    {
		        string tableFormat = "Failed to read schema for table: [{0}]. Details: {1}";
		        args = new string[2];
		        args[0] = tableName;
		        args[1] = StringUtil.Th(error);
		        message = StringUtil.Ce(tableFormat, args);
		    }
		    throw new CacheException("500", message);
		}
	}
	/// <summary>
	/// Returns the same list that ReadValues clears and refills, not a copy.
	/// </summary>
	public ItemList<ColumnData> GetResults()
	{
	    ItemList<ColumnData> result = values;
		return result;
	}
	public void ReadFrom(ResultReader reader)
	{
		this.ReadValues(reader, null);
	}
	/// <summary>
	/// Does nothing unless a ResultReader is given or the IDataReader is open, and the ResultReader
	/// is used when both are passed. Each call clears values and adds one ColumnData per matched
	/// field, in field order.
	/// </summary>
	public void ReadValues(ResultReader result, IDataReader reader)
	{
	    bool skip = result != null || reader != null && !reader.IsClosed;
	    int count;
	    DbType dbType;
	    int index;
	    ColumnInfo column;
	    int position;
	    string fieldName;
	    int field;
	    ColumnInfo current;
	    object value, fieldValue;
	    if (!skip)
		{
			return;
		}

	    values.Clear();
		// count bounds the first mapping; later calls stop at whichever is smaller, count or the
		// stored map's length.
		count = result != null ? ReaderHelper.H(result) : GetFieldCount(reader);
	    dbType = DbType.String;
		// Each column claims only the first field with its name, and a later column with the same
		// name takes over that field.
		skip = !(columnOrder == null);
		if (!skip)
		{
			columnOrder = new int[count];
			for (position = 0; position < count; position++)
			{
				columnOrder[position] = -1;
			}

		    index = 0;
			ItemEnumerator<ColumnInfo> enumerator = columns.U();
			try
			{
				while (enumerator.MoveNext())
				{
					column = enumerator.Current;

				    // Names match case-insensitively. A field with no matching column keeps -1 in
				    // columnOrder and is skipped.
				    for (position = 0; position < count; position++)
				    {
				        // GetColumnName is 1-based, hence position + 1.
				        fieldName = result == null ? GetColumnName(reader, position + 1) : result.kT()[position].O();
				        skip = !column.GetName().ToLower().Equals(fieldName.ToLower());
				        if (!skip)
				        {
				            columnOrder[position] = index;
				            break;
				        }
				    }

					index++;
				}
			}
			finally
			{
				skip = enumerator == null;
				if (!skip)
				{
					((IDisposable) enumerator).Dispose();
				}
			}
		}

	    for (field = 0; field < columnOrder.Length; field++)
	    {
			skip = columnOrder[field] < 0;
			if (skip)
			{
				continue;
			}
			current = columns.pr(columnOrder[field]);
			dbType = current.GetDbType();

		    skip = !(field < count);
		    if (skip)
			{
				break;
			}

		    value = "";
		    skip = result == null;
			if (!skip)
			{
				// When ks throws, the value and a DbType come from ReaderHelper.w and j instead,
				// and that DbType is used for the conversion below.
				try
				{
					value = result.ks(field);

				    skip = !(value is DateParser);
					if (!skip)
					{
						value = ((DateParser) value).F();
					}
				}
				catch (Exception)
				{
					value = ReaderHelper.w(result, field);
				    dbType = ReaderHelper.j(result, field);
				}
			}

		    fieldValue = result != null ? value : GetFieldValue(reader, field + 1);
		    // A DateTime value goes through the dialect's oL with the current DbType only when a
		    // wrapper exists and its M().YR() is true.
		    skip = this.connection == null || !this.connection.M().YR() || fieldValue == null || !(fieldValue is DateTime);
			if (!skip)
			{
			    fieldValue = this.connection.B().CI().oL(fieldValue, dbType);
			}
		    current.SetValue(fieldValue);

		    // Applies to string-type columns whose text is longer than the size. With
		    // truncateValues the value is cut to size, and the first overflow per column is
		    // reported through the wrapper's X. Without it, a "may be truncated" warning goes
		    // through X for every such value when a wrapper exists. Example: size 10 and a
		    // 14-character value keep the first 10 characters and report size '14'.
		    skip = !(IsStringType(current.GetTypeCode())) || current.GetValue() == null || !(current.GetValue().ToString().Length > current.GetSize());
			if (!skip)
			{
			    int dataLength = current.GetValue().ToString().Length;
			    skip = !truncateValues;
				if (!skip)
				{
					current.SetValue(current.GetValue().ToString().Substring(0, current.GetSize()));
				    skip = truncationWarnings.ContainsKey(current.GetName());
					if (!skip)
					{
					    ConnectionWrapper log = this.connection;
					    log.X(
					        "Warning: The size of data for the column '" + current.GetName() + "' with size '" + dataLength +
					        "' is too large for this column and will be truncated.'", 3);
						truncationWarnings.U(current.GetName(), dataLength);
					}
				}
				else if (this.connection != null)
				{
				    ConnectionWrapper log = this.connection;
				    log.X(
				        "Warning: The size of data for the column '" + current.GetName() + "' with size '" + dataLength +
				        "' is too large for this column and may be truncated.'", 3);
				}
			}

			// ColumnData takes the column's own DbType, not the fallback DbType from
			// ReaderHelper.j.
			values.Add(new ColumnData(current.GetDbType(), current.GetValue()));
	    }
	}

	/// <summary>
	/// Only these listed codes count as text for the length check in ReadValues.
	/// </summary>
	private bool IsStringType(int typeCode)
	{
	    bool isString;
		switch(typeCode)
		{
		case 12:
		case 16:
		case -9:
		case -16:
		case -1:
		case -15:
			isString = true;
			break;
		default:
			isString = false;
			break;
		}
		return isString;
	}

	/// <summary>
	/// Non-positive sizes are widened to int.MaxValue. No SetDbType call is made, so these columns
	/// keep default(DbType), which is DbType.AnsiString. An empty column list throws, and
	/// LoadSchema catches that and reports it in its CacheException.
	/// </summary>
	private void LoadColumnsFromResult()
	{
	    global::CodeMessages.ColumnInfo[] resultColumns = resultReader.kT();
		columnsFound = resultColumns.Length > 0;
	    bool skip = !columnsFound;
		if (!skip)
		{
		    int index, size;
		    ColumnInfo column;
			for (index = 0; index < resultColumns.Length; index++)
			{
				size = resultColumns[index].F();
			    skip = size > 0;
				if (!skip)
				{
					size = int.MaxValue;
				}
				column = new ColumnInfo(resultColumns[index].V(), resultColumns[index].S(), size, null);
				columns.Add(column);
			}
		}
		else
		{
			throw new CacheException("500", "Unable to find table: [" + tableName + "].");
		}
	}

	/// <summary>
	/// The caller owns the returned reader and must close it, as FindStatus does.
	/// </summary>
	public static DbDataReader ExecuteReader(DbConnection dbConnection, string sql)
	{
		DbCommand command = dbConnection.CreateCommand();
		command.CommandText = sql;
		DbDataReader reader = command.ExecuteReader();
		return reader;
	}

	public object[] GetAllValues()
	{
	    object[] result = GetValues(-1);
		return result;
	}
	/// <summary>
	/// A count of -1 sizes the array from the stored map or, without one, the column list. With a
	/// map, values come out in field order with unmatched fields skipped, so trailing slots stay
	/// null; without one, columns go in list order and stop after count. Returns null when columns
	/// is null.
	/// </summary>
	public object[] GetValues(int count)
	{
	    object[] result;
	    int index, position;
	    ColumnInfo column;
	    object[] output;
	    bool condition = !(columns == null);
		if (!condition)
		{
		    output = null;
		}
		else
		{
			result = new object[count == -1 ? columns.a() : count];
		    index = 0;
		    condition = columnOrder == null;
			if (!condition)
			{
				result = new object[count == -1 ? columnOrder.Length : count];
				int[] order = columnOrder;
				for (int i = 0; i < order.Length; i++)
				{
				    position = order[i];
				    condition = position < 0;
				    if (condition)
				    {
				        continue;
				    }
				    result[index++] = columns.pr(position).GetValue();
				}
			}
			else
			{
				ItemEnumerator<ColumnInfo> enumerator = columns.U();
				try
				{
					while (enumerator.MoveNext())
					{
						column = enumerator.Current;
					    result[index++] = column.GetValue();
					    condition = count == -1 || index < count;
					    if (!condition)
					    {
					        break;
					    }
					}
				}
				finally
				{
					condition = enumerator == null;
					if (!condition)
					{
						((IDisposable) enumerator).Dispose();
					}
				}
			}
		    output = result;
		}
		return output;
	}

	public int ToDbTypeCode(int typeCode)
	{
	    int result = (int) this.ToDbType(typeCode);
		return result;
	}

	/// <summary>
	/// Codes not listed keep the starting DbType.String.
	/// </summary>
	public DbType ToDbType(int typeCode)
	{
	    DbType dbType = DbType.String;
	    DbType result;
		switch(typeCode)
		{
		case 202:
		case 200:
		case 201:
		case 203:
		case 129:
		case 130:
			dbType = DbType.String;
			break;
		case 2:
		case 3:
			dbType = DbType.Int32;
			break;
		case 20:
			dbType = DbType.Int64;
			break;
		case 5:
		case 4:
			dbType = DbType.Double;
			break;
		case 6:
			dbType = DbType.Currency;
			break;
		case 7:
			dbType = DbType.Date;
			break;
		case 135:
			dbType = DbType.DateTime;
			break;
		case 11:
			dbType = DbType.Boolean;
			break;
		case 14:
		case 131:
			dbType = DbType.Decimal;
			break;
		case 204:
		case 205:
			dbType = DbType.Binary;
			break;
		case 17:
			dbType = DbType.Byte;
			break;
		}
		result = dbType;
		return result;
	}
	/// <summary>
	/// ordinal is 1-based like GetColumnName's; ReadValues passes field + 1.
	/// </summary>
	public static object GetFieldValue(IDataReader reader, int ordinal)
	{
		ordinal--;
	    object value = reader[ordinal];
		return value;
	}
	/// <summary>
	/// Takes a 1-based ordinal. The name comes from the reader's field at that index.
	/// </summary>
	public static string GetColumnName(IDataReader reader, int ordinal)
	{
		ordinal--;
	    string name = reader.GetName(ordinal);
		return name;
	}
	public static int GetFieldCount(IDataReader reader)
	{
	    int count = reader.FieldCount;
		return count;
	}
	/// <summary>
	/// Compares the lower-cased name with any "(...)" suffix dropped, so "VARCHAR(50)" matches
	/// "varchar" and gives String, and "NUMBER(10,2)" gives Int32. "timestamp" gives DateTime only
	/// for an Oracle wrapper and Int32 otherwise; unlisted names give Object.
	/// </summary>
	public static DbType ParseDbType(ConnectionWrapper wrapper, string typeName)
	{
	    string name = typeName.ToLower();
	    bool isOracle = wrapper != null && wrapper.B().CI() is OracleProvider;
	    DbType result;
		if (name.Contains("("))
		{
			name = name.Substring(0, name.IndexOf("("));
		}

		if (name.Equals("int16") || name.Equals("tinyint") || name.Equals("smallint"))
		{
			result = DbType.Int16;
		}
		else if (name.Equals("int32") || name.Equals("mediumint") || name.Equals("int") || (!isOracle && name.Equals("timestamp")) || name.Equals("number"))
		{
			result = DbType.Int32;
		}
		else if (name.Equals("int64") || name.Equals("bigint"))
		{
			result = DbType.Int64;
		}
		else if (name.Equals("uint16"))
		{
			result = DbType.UInt16;
		}
		else if (name.Equals("uint32"))
		{
			result = DbType.UInt32;
		}
		else if (name.Equals("uint64"))
		{
			result = DbType.UInt64;
		}
		else if (name.Equals("single"))
		{
			result = DbType.Single;
		}
		else if (name.Equals("double") || name.Equals("float"))
		{
			result = DbType.Double;
		}
		else if (name.Equals("decimal"))
		{
			result = DbType.Decimal;
		}
		else if (name.Equals("datetime") || name.Equals("date") || name.Equals("smalldatetime") || (isOracle && name.Equals("timestamp")))
		{
			result = DbType.DateTime;
		}
		else if (name.Equals("datetime2"))
		{
			result = DbType.DateTime2;
		}
		else if (name.Equals("time"))
		{
			result = DbType.Time;
		}
		else if (name.Equals("boolean") || name.Equals("bit"))
		{
			result = DbType.Boolean;
		}
		else if (name.Equals("nvarchar") || name.Equals("tinytext") || name.Equals("text") || name.Equals("longtext") || name.Equals("mediumtext") || name.Equals("ntext") || name.Equals("character varying") || name.Equals("varchar2") || name.Equals("varchar") || name.Equals("clob"))
		{
			result = DbType.String;
		}
		else if (name.Equals("binary") || name.Equals("varbinary") || name.Equals("image"))
		{
			result = DbType.Binary;
		}
		else if (name.Equals("currency"))
		{
			result = DbType.Currency;
		}
		else if (name.Equals("guid"))
		{
			result = DbType.Guid;
		}
		else if (name.Equals("xml"))
		{
			result = DbType.Xml;
		}
		else
		{
			result = DbType.Object;
		}
		return result;
	}
	/// <summary>
	/// Holds a column's schema data and the current row's value; typeCode is fixed by the
	/// constructor, while dbType comes only from SetDbType.
	/// </summary>
	public sealed class ColumnInfo
	{
		public DbType GetDbType()
		{
		    DbType result = dbType;
			return result;
		}
		public void SetDbType(DbType value)
		{
		    dbType = value;
		}

		private string name;

		public string GetName()
		{
		    string result = name;
			return result;
		}
		private int typeCode;
		public int GetTypeCode()
		{
		    int result = typeCode;
			return result;
		}
		private int size;
		public int GetSize()
		{
		    int result = this.size;
			return result;
		}
		private object value;
		public object GetValue()
		{
		    object result = this.value;
			return result;
		}
		public void SetValue(object newValue)
		{
			this.value = newValue;
		}
	    private DbType dbType;

        public ColumnInfo(string columnName, int columnTypeCode, int columnSize, object columnValue)
		{
			name = columnName;
			typeCode = columnTypeCode;
			this.size = columnSize;
			value = columnValue;
		}
	}
}
}
