/*
 * Turns a BulkRows table name into a store and a normalized name, then creates, fills, reads,
 * clears and drops that table. The last '#' segment of the name selects the store, and any other
 * name falls to the connection's temp store. BulkStore stores are handled through their in-memory
 * table objects. Other stores get generated SQL that is prepared and executed on the store, and
 * the result and command are released afterwards. The class also builds the LastResultInfo column
 * layout: five fixed columns followed by provider or caller columns. It opens readers on either a
 * BulkRows table or an ordinary query run through the connection's command factory.
 */
namespace QueryRewriting {
using System;

/// <content>
/// Maps the BulkRows virtual tables to a backing data store.
///
/// - Notes:
/// 1. Table name:
///     - BulkRows#TEMP - the table is kept in the temporary store of the connection
///     - BulkRows#CACHE - the table is kept in the cache store of the connection
///
///  Example: INSERT INTO [bulkrows#temp] ([Col1], [Col2]) VALUES (1, 'One');
/// 2. BulkRows interface is also used for processing LastResultInfo table.
///
/// </content>
internal sealed class BulkRowsTable
{
	/// <summary>
	/// Cache for GetResultColumns; it stays null until the first call and is then reused, so
	/// provider columns are read only once.
	/// </summary>
	internal ValueList<ColumnDescriptor> ResultColumns;

	private DataConnection connection;

	internal BulkRowsTable(DataConnection connection)
	{
		this.connection = connection;
	}

	/// <summary>
	/// Output of ResolveLocation: the chosen store, the table name with its store suffix removed,
	/// and that name's qualified form.
	/// </summary>
	private sealed class TableLocation
	{
		internal readonly IDataSource Store;

		internal readonly MappingSpec Name;

		internal readonly string Alias;

		internal TableLocation(IDataSource store, MappingSpec name, string alias)
		{
			this.Store = store;
			this.Name = name;
			this.Alias = alias;
		}
	}

	/// <summary>
	/// Holds an exception so that FormatMessage can be passed to the logger as a LogEntry, with the
	/// text built through ErrorMessages.
	/// </summary>
	private sealed class ErrorContext
	{
		internal System.Exception Error;

		internal ErrorContext()
		{
		}

		internal string FormatMessage()
		{
			string message = ErrorMessages.Format(this.Error);
			return message;
		}
	}

	/// <summary>
	/// Normalized name of the result table; RecreateResultTable reaches the same table by parsing
	/// the text "LastResultInfo".
	/// </summary>
	internal static MappingSpec ResultTableName = MappingSpec.Parse("LastResultInfo").Normalize();

	/// <summary>
	/// Returns the schema of the LastResultInfo table.
	/// </summary>
	///
	/// <returns>The ValueList&lt; ColumnDescriptor&gt; </returns>
	internal ValueList<ColumnDescriptor> GetResultColumns()
	{
		// Built on the first call: five fixed columns at positions 0 to 4, then any columns the
		// provider handler returns, appended in its order.
		if (this.ResultColumns == null)
		{
			this.ResultColumns = new ValueList<ColumnDescriptor>();
			this.ResultColumns.Add(new ColumnDescriptor(0, (string)null, (string)null, "LastResultInfo", "Success", 3, 1, 1, 0, false, false, false, true, false, false, false, (string)null, (string)null, (System.Collections.Hashtable)null));
			this.ResultColumns.Add(new ColumnDescriptor(1, (string)null, (string)null, "LastResultInfo", "ErrorStatusCode", 16, 10, 10, 0, false, false, false, true, false, false, false, (string)null, (string)null, (System.Collections.Hashtable)null));
			this.ResultColumns.Add(new ColumnDescriptor(2, (string)null, (string)null, "LastResultInfo", "ErrorMessage", 16, 2000, 2000, 0, false, false, false, true, false, false, false, (string)null, (string)null, (System.Collections.Hashtable)null));
			this.ResultColumns.Add(new ColumnDescriptor(3, (string)null, (string)null, "LastResultInfo", "ErrorDescription", 16, 2000, 2000, 0, false, false, false, true, false, false, false, (string)null, (string)null, (System.Collections.Hashtable)null));
			this.ResultColumns.Add(new ColumnDescriptor(4, (string)null, (string)null, "LastResultInfo", "AffectedRows", 11, 10, 11, 0, false, false, false, true, false, false, false, (string)null, (string)null, (System.Collections.Hashtable)null));
			ProviderHandler handler = this.connection.GetProviderHandler();
			if (handler != null)
			{
				ColumnDescriptor[] extraColumns = handler.GetResultColumns();
				if (extraColumns != null)
				{
					for (int i = 0; i < extraColumns.Length; i++)
					{
						this.ResultColumns.Add(extraColumns[i]);
					}
				}
			}
		}
		ValueList<ColumnDescriptor> columns = this.ResultColumns;
		return columns;
	}

	/// <summary>
	/// Returns the data store that holds the named table.
	/// </summary>
	///
	/// <returns>An object of the IDataSource type</returns>
	internal IDataSource GetTableByName(string name)
	{
		// The text is parsed and normalized before the store lookup, so a suffixed name resolves
		// as in ResolveLocation.
		IDataSource store = this.ResolveStore(MappingSpec.Parse(name).Normalize());
		return store;
	}

	/// <summary>
	/// Returns the data store that holds the table.
	/// </summary>
	///
	/// <returns>An object of the IDataSource type</returns>
	internal IDataSource ResolveStore(MappingSpec table)
	{
		BulkRowsTable.TableLocation location = this.ResolveLocation(table);
		IDataSource store;
		if (location != null)
		{
			store = location.Store;
		}
		else
		{
			store = null;
		}
		IDataSource result = store;
		return result;
	}

	/// <summary>
	/// Retrieve data from BulkRows table.
	/// </summary>
	///
	/// <returns>An object of the ISqlContext type</returns>
	internal ISqlContext SelectAll(MappingSpec table)
	{
		this.LogInfo("Query data from BulkRows table:", table);
		BulkRowsTable.TableLocation location = this.ResolveLocation(table);
		TextBuilder sql = new TextBuilder();
		// The SELECT is only prepared here; the caller executes it on the same store and releases
		// the command.
		sql.Append("SELECT * FROM ").Append(BulkRowsTable.QuoteName(location));
		IOptions options = new IOptions(QueryDefinition.FromText(sql.ToString()), 1);
		ISqlContext command = location.Store.Prepare(options);
		ISqlContext result = command;
		return result;
	}

	/// <summary>
	/// Get the named "BulkRows" table's content.
	/// </summary>
	///
	/// <returns>The IStringList[] </returns>
	internal IStringList[] ReadRowsByName(string name)
	{
		IStringList[] rows = this.ReadRows(MappingSpec.Parse(name).Normalize());
		return rows;
	}

	/// <summary>
	/// Get "BulkRows" table's content.
	/// </summary>
	///
	/// <returns>The IStringList[] </returns>
	internal IStringList[] ReadRows(MappingSpec table)
	{
		BulkRowsTable.TableLocation location = this.ResolveLocation(table);
		this.LogInfo("Query data from BulkRows table:", table);
		// The cast requires a BulkStore; for any other store kind it throws InvalidCastException.
		BulkStore store = (BulkStore)location.Store;
		IStringList[] rows = store.ReadRows(location.Name);
		return rows;
	}

	/// <summary>
	/// Execute general SELECT query without counting its rows.
	/// </summary>
	///
	/// <returns>An object of the RecordReaderBase type</returns>
	internal RecordReaderBase OpenReader(SourceItem item)
	{
		RecordReaderBase reader = this.OpenCursor(item, false);
		return reader;
	}

	/// <summary>
	/// Execute general SELECT query.
	/// </summary>
	///
	/// <returns>An object of the RecordReaderBase type</returns>
	internal RecordReaderBase OpenCursor(SourceItem item, bool countRows)
	{
		RecordReaderBase reader;
		// BulkRows tables are read directly from their store, and any other query goes through the
		// command factory.
		if (this.IsBulkRowsQuery(item))
		{
			reader = this.OpenTableReader(item.GetIdentifier());
		}
		else
		{
			int num = -1;
			if (countRows)
			{
				// Counting runs the query once and reads every row, so the query executes twice.
				// When no count is asked for, -1 is handed to the reader.
				num = this.CountRows(item);
			}
			QueryCommandBase command = this.connection.GetCommandFactory().CreateCommand(this.connection, new QueryDefinition(item));
			DataReaderWrapper result = command.Execute(null);
			reader = new ReaderAdapter(command, result, num);
		}
		RecordReaderBase readerResult = reader;
		return readerResult;
	}

	/// <summary>
	/// Execute general SELECT query over BulkRows table.
	/// </summary>
	///
	/// <returns>An object of the RecordReaderBase type</returns>
	internal RecordReaderBase OpenTableReader(MappingSpec table)
	{
		BulkRowsTable.TableLocation location = this.ResolveLocation(table);
		RecordReaderBase reader;
		// BulkStore tables are read from memory. Other stores get a SELECT * on the table, which
		// is executed on the store resolved again from the same name.
		if (location.Store is BulkStore)
		{
			this.LogInfo("Query data from BulkRows table:", table);
			BulkStore store = (BulkStore)location.Store;
			reader = new CachedDataReader(store.OpenReader(location.Name, false));
		}
		else
		{
			ISqlContext command = this.SelectAll(table);
			IDataSource source = this.ResolveStore(table);
			DataReaderWrapper result = source.Execute(command, null, 0);
			reader = new ReaderAdapter(command, result);
		}
		RecordReaderBase readerResult = reader;
		return readerResult;
	}

	/// <summary>
	/// Add a record to the "BulkRows" table of a store that keeps its rows itself.
	/// </summary>
	internal void SaveRecord(MappingSpec table, StringList2 record)
	{
		BulkRowsTable.TableLocation location = this.ResolveLocation(table);
		// Only a RowStore is accepted here; other stores get a not-supported error, and a missing
		// table gets its own error.
		if (!(location.Store is RowStore))
		{
			throw CacheErrorFactory.Create(ErrorCode.GeneralError, "Feature is not supported.", new object[0]);
		}
		RowStore store = (RowStore)location.Store;
		ReaderSource source = store.FindTable(location.Name);
		if (source == null)
		{
			throw CacheErrorFactory.Create(ErrorCode.GeneralError, "The table [{0}] does not exist.", new object[] { table.GetName() });
		}
		source.AddRow(record);
	}

	/// <summary>
	/// Add a row to the named "BulkRows" table.
	/// </summary>
	internal void InsertRowsByName(string name, IStringList row)
	{
		// The name is parsed and normalized, then handled as in InsertRows.
		this.InsertRows(MappingSpec.Parse(name).Normalize(), row);
	}

	/// <summary>
	/// Add a row to the "BulkRows" table.
	/// </summary>
	internal void InsertRows(MappingSpec table, IStringList row)
	{
		this.LogInfo("Insert data to BulkRows table:", table);
		BulkRowsTable.TableLocation location = this.ResolveLocation(table);
		// BulkStore rows go through AppendRow; other stores get a parameterised INSERT over every
		// column the store reports.
		if (location.Store is BulkStore)
		{
			this.AppendRow(location, row);
			return;
		}
		ColumnDescriptor[] columns;
		try
		{
			// A failure while reading the schema is wrapped as a general error.
			columns = location.Store.GetColumns(location.Name.GetCatalog(), location.Name.GetSchema(), location.Name.GetName(), null);
		}
		catch (System.Exception t)
		{
			System.Exception exception = t;
			throw ExceptionFactory.Wrap(exception, ErrorCode.GeneralError);
		}
		if (columns != null && columns.Length > 0)
		{
			TextBuilder columnList = new TextBuilder();
			TextBuilder valueList = new TextBuilder();
			CommandParameters parameters = new CommandParameters();
			for (int i = 0; i < columns.Length; i++)
			{
				ColumnDescriptor column = columns[i];
				if (columnList.GetLength() > 0)
				{
					columnList.Append(", ");
					valueList.Append(", ");
				}
				string text = column.GetNativeTypeName();
				// Column names come from GetNativeTypeName, and parameters are numbered by their
				// count so far. Example: columns A and B give ([A], [B]) VALUES (@0, @1), with
				// each value looked up in the row by column name.
				columnList.Append("[" + text + "]");
				string text2 = string.Concat(parameters.GetCount());
				valueList.Append("@" + text2);
				int num = column.GetColumnSize();
				// The GetColumnSize value serves as the type for ConvertValue and for the
				// parameter.
				object value = this.ConvertValue(row.GetValue(text), num, 0);
				parameters.Add(new DbParameter2(text2, column.GetColumnSize(), value));
			}
			string text3 = "INSERT INTO " + BulkRowsTable.QuoteName(location) + " (" + columnList.ToString() + ") VALUES (" + valueList.ToString() + ")";
			QueryDefinition query = QueryDefinition.FromText(text3);
			ISqlContext command = null;
			DataReaderWrapper result = null;
			try
			{
				// Errors in binding, preparing or executing are logged and rethrown. The finally
				// block closes the result and releases the command on both paths.
				DataTypeConverter.BindParameterTypes(query, parameters, this.connection.GetTypeSettings());
				command = location.Store.Prepare(new IOptions(query, 1));
				result = location.Store.Execute(command, parameters, -100);
				return;
			}
			catch (System.Exception t)
			{
				System.Exception exception2 = t;
				this.LogError(exception2);
				throw;
			}
			finally
			{
				if (result != null)
				{
					result.Close();
				}
				if (command != null)
				{
					command.Release();
				}
			}
		}
		// Reached only when the store reports no columns, so no row has been inserted.
		throw CacheErrorFactory.Create(ErrorCode.GeneralError, "Unable to retrieve columns for table [{0}].", new object[] { location.Name.GetQualifiedName() });
	}

	/// <summary>
	/// Remove all data from the "BulkRows" table.
	/// </summary>
	internal void ClearRows(MappingSpec table)
	{
		this.LogInfo("Clear data from BulkRows table:", table);
		BulkRowsTable.TableLocation location = this.ResolveLocation(table);
		if (location.Store is BulkStore)
		{
			// A missing in-memory table is left alone rather than reported.
			ReaderSource source = ((BulkStore)location.Store).FindTable(location.Name);
			if (source != null)
			{
				source.Clear();
			}
			return;
		}
		string text = "DELETE FROM " + BulkRowsTable.QuoteName(location);
		ISqlContext command = null;
		DataReaderWrapper result = null;
		try
		{
			command = location.Store.Prepare(new IOptions(QueryDefinition.FromText(text), 1));
			result = location.Store.Execute(command, null, 0);
		}
		catch (System.Exception t)
		{
			System.Exception exception = t;
			// Unlike create and drop, a failing DELETE is only logged and not rethrown.
			this.LogError(exception);
		}
		finally
		{
			if (result != null)
			{
				result.Close();
			}
			if (command != null)
			{
				command.Release();
			}
		}
	}

	/// <summary>
	/// Create the "BulkRows" virtual table.
	/// </summary>
	internal void CreateTableByName(string name, ColumnDescriptor[] columns)
	{
		this.CreateTable(MappingSpec.Parse(name).Normalize(), columns);
	}

	/// <summary>
	/// Create the "BulkRows" virtual table.
	/// </summary>
	internal void CreateTable(MappingSpec table, ColumnDescriptor[] columns)
	{
		this.LogInfo("Create BulkRows table:", table);
		BulkRowsTable.TableLocation location = this.ResolveLocation(table);
		// An existing table is kept unchanged, even when its columns differ from those given.
		if (!StoreUtil.TableExists(location.Store, location.Name))
		{
			CreateTableQuery createQuery = new CreateTableQuery(null);
			createQuery.SetIdentifier(location.Name);
			ColumnCollection<ColumnSpec> columnSpecs = new ColumnCollection<ColumnSpec>();
			for (int i = 0; i < columns.Length; i++)
			{
				ColumnDescriptor column = columns[i];
				ColumnSpec spec = new ColumnSpec();
				// Each descriptor feeds one column spec: the name from GetNativeTypeName, the SQL
				// type from GetColumnSize via ToSqlTypeName, the scale from GetScale and the size
				// from GetOffset.
				spec.Name = column.GetNativeTypeName();
				spec.TypeName = SqlHelpers.ToSqlTypeName(column.GetColumnSize());
				spec.Scale = string.Concat(column.GetScale());
				spec.Size = string.Concat(column.GetOffset());
				columnSpecs.Add(spec);
			}
			createQuery.SetColumns(columnSpecs);
			// The CREATE TABLE text is rendered by the default code context, then prepared and run
			// on the resolved store; errors are logged and rethrown.
			QueryDefinition query = QueryDefinition.FromText(CodeContext.GetDefault().ToSql(createQuery));
			ISqlContext command = null;
			DataReaderWrapper result = null;
			try
			{
				command = location.Store.Prepare(new IOptions(query, 1));
				result = location.Store.Execute(command, null, 0);
			}
			catch (System.Exception t)
			{
				System.Exception exception = t;
				this.LogError(exception);
				throw;
			}
			finally
			{
				if (result != null)
				{
					result.Close();
				}
				if (command != null)
				{
					command.Release();
				}
			}
		}
	}

	/// <summary>
	/// Create the "LastResultInfo" virtual table.
	/// </summary>
	internal void CreateResultsTable()
	{
		this.LogInfo("Create BulkRows Results table.", null);
		// Uses the cached layout, so the provider's columns follow the fixed five.
		ValueList<ColumnDescriptor> columns = this.GetResultColumns();
		this.CreateTable(ResultTableName, columns.ToArray(typeof(ColumnDescriptor)));
	}

	/// <summary>
	/// Create an array of ColumnDescriptor from passed collection of ColumnDescriptor's
	/// and the "LastResultInfo" query output columns.
	/// </summary>
	///
	/// <returns>The ColumnDescriptor[] </returns>
	internal ColumnDescriptor[] BuildColumnList(ColumnDescriptor[] extraColumns)
	{
		// Same fixed five columns as GetResultColumns, but the extra columns come from the caller
		// and the list is built fresh on each call.
		ValueList<ColumnDescriptor> columns = new ValueList<ColumnDescriptor>();
		columns.Add(new ColumnDescriptor(0, (string)null, (string)null, "LastResultInfo", "Success", 3, 1, 1, 0, false, false, false, true, false, false, false, (string)null, (string)null, (System.Collections.Hashtable)null));
		columns.Add(new ColumnDescriptor(1, (string)null, (string)null, "LastResultInfo", "ErrorStatusCode", 16, 10, 10, 0, false, false, false, true, false, false, false, (string)null, (string)null, (System.Collections.Hashtable)null));
		columns.Add(new ColumnDescriptor(2, (string)null, (string)null, "LastResultInfo", "ErrorMessage", 16, 2000, 2000, 0, false, false, false, true, false, false, false, (string)null, (string)null, (System.Collections.Hashtable)null));
		columns.Add(new ColumnDescriptor(3, (string)null, (string)null, "LastResultInfo", "ErrorDescription", 16, 2000, 2000, 0, false, false, false, true, false, false, false, (string)null, (string)null, (System.Collections.Hashtable)null));
		columns.Add(new ColumnDescriptor(4, (string)null, (string)null, "LastResultInfo", "AffectedRows", 11, 10, 11, 0, false, false, false, true, false, false, false, (string)null, (string)null, (System.Collections.Hashtable)null));
		if (extraColumns != null)
		{
			for (int i = 0; i < extraColumns.Length; i++)
			{
				ColumnDescriptor column = extraColumns[i];
				columns.Add(column);
			}
		}
		ColumnDescriptor[] columnArray = columns.ToArray(typeof(ColumnDescriptor));
		return columnArray;
	}

	/// <summary>
	/// Create the "LastResultInfo" virtual table.
	/// </summary>
	internal void RecreateResultTable(ColumnDescriptor[] extraColumns)
	{
		// This goes through CreateTable, which does nothing when LastResultInfo already exists, so
		// the extra columns only take effect for a new table.
		this.CreateTableByName("LastResultInfo", this.BuildColumnList(extraColumns));
	}

	/// <summary>
	/// Check if the "BulkRows" virtual table exists.
	/// </summary>
	///
	/// <returns>The bool </returns>
	internal bool TableExistsByName(string name)
	{
		bool exists = this.TableExists(MappingSpec.Parse(name).Normalize());
		return exists;
	}

	/// <summary>
	/// Check if the "BulkRows" virtual table exists.
	/// </summary>
	///
	/// <returns>The bool </returns>
	internal bool TableExists(MappingSpec table)
	{
		BulkRowsTable.TableLocation location = this.ResolveLocation(table);
		bool flag;
		try
		{
			// A table counts as present only when the store returns at least one column; a null,
			// empty or throwing lookup counts as absent.
			ColumnDescriptor[] columns = location.Store.GetColumns(location.Name.GetCatalog(), location.Name.GetSchema(), location.Name.GetName(), null);
			if (columns == null || !(columns.Length > 0))
			{
				flag = false;
			}
			else
			{
				flag = true;
			}
		}
		catch (System.Exception)
		{
			flag = false;
		}
		bool flag1 = flag;
		return flag1;
	}

	/// <summary>
	/// Drop the "BulkRows" virtual table.
	/// </summary>
	internal void DropTable(MappingSpec table)
	{
		this.LogInfo("Drop BulkRows table:", table);
		BulkRowsTable.TableLocation location = this.ResolveLocation(table);
		if (location.Store is BulkStore)
		{
			// In-memory tables are removed from their store when found; a missing one is ignored.
			BulkStore store = (BulkStore)location.Store;
			ReaderSource source = store.FindTable(location.Name);
			if (source != null)
			{
				store.RemoveTable(source);
			}
			return;
		}
		string text = "DROP TABLE " + BulkRowsTable.QuoteName(location);
		DataReaderWrapper result = null;
		ISqlContext command = null;
		try
		{
			command = location.Store.Prepare(new IOptions(QueryDefinition.FromText(text), 1));
			result = location.Store.Execute(command, null, 0);
		}
		catch (System.Exception t)
		{
			System.Exception exception = t;
			this.LogError(exception);
			// A failing DROP is logged and rethrown, after the finally block has released the
			// resources.
			throw;
		}
		finally
		{
			if (result != null)
			{
				result.Close();
			}
			if (command != null)
			{
				command.Release();
			}
		}
	}

	internal void Empty()
	{
	}

	private BulkRowsTable.TableLocation ResolveLocation(MappingSpec table)
	{
		string name = table.GetName();
		// Only the text after the last '#' is checked. Example: Rows#temp becomes Rows on the temp
		// store, and Rows#CACHE becomes Rows on a cache store. Rows#X keeps the whole name and
		// goes to the temp store.
		int num = name.LastIndexOf("#");
		IDataSource store = null;
		if (num > -1)
		{
			string suffix = StringSlice.SubstringFrom(name, num + 1);
			if (StringUtil.EqualsIgnoreCase(suffix, "TEMP"))
			{
				name = StringSlice.Substring(name, 0, num);
			}
			else if (StringUtil.MatchesIgnoreCase(suffix, "CACHE"))
			{
				// BuildCacheOptions(false) supplies the store for cache-suffixed names.
				store = this.connection.BuildCacheOptions(false);
				name = StringSlice.Substring(name, 0, num);
			}
		}
		if (store == null)
		{
			store = this.connection.GetCacheConfig().GetTempStore();
		}
		// The catalog and schema of the given name are kept, and only the table part changes.
		MappingSpec resolved = MappingSpec.Create(table.GetCatalog(), table.GetSchema(), name).Normalize();
		string alias = resolved.GetQualifiedName();
		BulkRowsTable.TableLocation location = new BulkRowsTable.TableLocation(store, resolved, alias);
		return location;
	}

	private void AppendRow(BulkRowsTable.TableLocation location, IStringList row)
	{
		RowStore store = (RowStore)location.Store;
		ReaderSource source = store.FindTable(location.Name);
		if (source == null)
		{
			throw CacheErrorFactory.Create(ErrorCode.GeneralError, "The table [{0}] does not exist.", new object[] { location.Name.GetName() });
		}
		// With a column map, each mapped column is registered on the table. Each value is read by
		// its mapped position in the row and written at the table's index for that column.
		if (row.HasColumnMap())
		{
			System.Collections.Hashtable hashtable = row.GetColumnMap();
			foreach (object str in hashtable.Keys)
			{
				source.AddColumn((string)str);
			}
			// The record is sized to every column the table now has, so columns the row does not
			// supply stay unset.
			StringList2 record = new StringList2(source.GetColumnCount());
			record.SetCount(source.GetColumnCount());
			foreach (object str1 in hashtable.Keys)
			{
				string columnName = (string)str1;
				int index = source.GetColumnIndex(columnName);
				string text = row.GetValue((int)hashtable[str1]);
				record.SetValue(index, text);
			}
			source.AddRow(record);
			return;
		}
		// Without a map, the row's own names are used the same way, and values are read by name.
		string[] names = row.GetNames();
		foreach (string str2 in names)
		{
			source.AddColumn(str2);
		}
		StringList2 record1 = new StringList2(source.GetColumnCount());
		record1.SetCount(source.GetColumnCount());
		foreach (string str3 in names)
		{
			int num = source.GetColumnIndex(str3);
			string text1 = row.GetValue(str3);
			record1.SetValue(num, text1);
		}
		source.AddRow(record1);
	}

	private static string QuoteName(BulkRowsTable.TableLocation location)
	{
		// Brackets quote the parts of the resolved name, with the suffix already removed.
		string text = location.Name.Quote('[', ']');
		return text;
	}

	/// <summary>
	/// Convert a text value to the value passed as parameter for the column type.
	/// </summary>
	///
	/// <returns> object </returns>
	private object ConvertValue(string value, int type, int flags)
	{
		object converted;
		// Only type 3 is converted: "1", or y, yes, true or T in any letter case, become true, and
		// any other text becomes false. Other types return the text unchanged.
		if (type == 3 && (value.Equals("1") || StringSlice.EqualsIgnoreCase(value, "y") || StringSlice.EqualsIgnoreCase(value, "yes") || StringSlice.EqualsIgnoreCase(value, "true") || StringSlice.EqualsIgnoreCase(value, "T")))
		{
			converted = true;
		}
		else if (type == 3)
		{
			converted = false;
		}
		else
		{
			converted = value;
		}
		object obj = converted;
		return obj;
	}

	/// <summary>
	/// Returns true if the query names a table and the analyzer accepts it as a query
	/// over that table, and false otherwise.
	/// </summary>
	///
	/// <returns>Returns true if the query reads a BulkRows table, and false
	/// otherwise.</returns>
	private bool IsBulkRowsQuery(SourceItem item)
	{
		MappingSpec table = item.GetIdentifier();
		bool flag;
		if (table == null)
		{
			// A query without a table identifier is never treated as a BulkRows query.
			flag = false;
		}
		else
		{
			QueryAnalyzer analyzer = new QueryAnalyzer();
			analyzer.SetConnection(this.connection);
			EvaluationContext evaluation = analyzer.Analyze(new IOptions(new QueryDefinition(item), 1));
			// Any analyzer result other than Success sends the query down the ordinary command
			// path.
			flag = evaluation.GetResultCode() == ResultCode.Success;
		}
		bool flag1 = flag;
		return flag1;
	}

	/// <summary>
	/// Get the number of rows in the result set.
	/// </summary>
	///
	/// <returns>An Integer representing the count.</returns>
	private int CountRows(SourceItem item)
	{
		QueryCommandBase command = this.connection.GetCommandFactory().CreateCommand(this.connection, new QueryDefinition(item));
		DataReaderWrapper result = null;
		int num;
		try
		{
			result = command.Execute(null);
			int i = 0;
			// Every row is read just to count it.
			while (result.Read())
			{
				i++;
			}
			int num1 = i;
			num = num1;
		}
		finally
		{
			// Close and release errors are swallowed, so the count, or the query's own exception,
			// is what leaves the method.
			try
			{
				if (result != null)
				{
					result.Close();
				}
			}
			catch (System.Exception)
			{
			}
			try
			{
				command.Release();
			}
			catch (System.Exception)
			{
			}
		}
		return num;
	}

	private void LogInfo(string message, MappingSpec table)
	{
		CommandContext logger = this.connection.GetLogger();
		// Logs at level 3 only when that level is enabled for SqlBulk, and appends the table's
		// qualified name when one is given.
		if (logger != null && logger.IsEnabled(3, LogCategory.SqlBulk))
		{
			logger.Log(3, LogCategory.SqlBulk, (table == null ? message : message + table.GetQualifiedName()), new object[0]);
		}
	}

	private void LogError(System.Exception error)
	{
		BulkRowsTable.ErrorContext context = new BulkRowsTable.ErrorContext();
		context.Error = error;
		CommandContext logger = this.connection.GetLogger();
		if (logger != null)
		{
			// The message is passed as a delegate over the stored exception rather than as built
			// text.
			logger.LogDeferred(3, LogCategory.SqlBulk, new LogEntry(context.FormatMessage));
		}
	}
}
}
