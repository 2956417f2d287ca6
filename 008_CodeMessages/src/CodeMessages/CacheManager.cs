/*
 * Stores one row per table name in a status table that holds a last-modified time, a last-run
 * time, a status text and an info text, over a DbConnection made by a CacheFactory picked from the
 * provider string. The constructor calls EnsureOpen, which creates the factory and connection,
 * passes the table and column names through the factory's C().K, and creates the table if
 * TableExists can't query it. Upsert runs EnsureOpen again and asks FindStatus whether the row
 * exists. It then builds an INSERT of all five values or an UPDATE of the non-null ones and hands
 * it to ExecuteStatement, which binds values as p1, p2, … in list order. FindStatus rebuilds a
 * SyncStatus through ReadStatus and GetColumnValue, and the static helpers rewrite a Pooling entry
 * of the connection string to False before the first connection attempt.
 */
using System;
using System.Data;
using System.Data.Common;
namespace CodeMessages
{
    class SyncStatusTable
    {
	private CacheFactory cacheFactory;

	private DbConnection cacheConnection;

	private string cacheProvider;
	private string connectionString;

	private string parameterFormat;
	/// <summary>
	/// Set only from the connection state right after Open, and makes EnsureOpen return true at
	/// once on later calls; Close leaves it unchanged.
	/// </summary>
	private bool isOpen;

	/// <summary>
	/// EnsureOpen replaces all six with the text returned by C().K, and the SQL built in this class
	/// uses the replaced values, while ReadStatus looks columns up by the literal defaults.
	/// </summary>
	private string statusTable = "";
	private string tableNameColumn = "TableName";
	private string lastModColumn = "LastModTime";
	private string lastRunColumn = "LastRunTime";
	private string statusColumn = "Status";
	private string infoColumn = "Info";

	/// <summary>
	/// Because EnsureOpen runs here, construction throws when no connection can be made, and
	/// otherwise leaves the status table created if it was missing.
	/// </summary>
	public SyncStatusTable(string provider, string connection)
	{
		this.cacheProvider = provider;
		connectionString = connection;
		isOpen = false;
		EnsureOpen();
	}

	/// <summary>
	/// Returns true at once when already open; otherwise it builds the factory and connection,
	/// resolves the names and returns what EnsureStatusTable returns.
	/// </summary>
	private bool EnsureOpen()
	{
	    bool result;
	    bool skip = !isOpen;
		if (!skip)
		{
		    result = true;
		}
		else
		{
	    skip = StringUtil.SB(this.cacheProvider);
			if (!skip)
			{
				// When U gives no factory for the provider, a CacheKind._TEMP_EXCEL factory is
				// made instead and given the provider string through B.
				this.cacheFactory = CacheFactory.U(this.cacheProvider);
			    skip = !(this.cacheFactory == null);
				if (!skip)
				{
					this.cacheFactory = CacheFactory.i(CacheKind._TEMP_EXCEL);
					this.cacheFactory.B(this.cacheProvider);
				}
			}
		// A connection is attempted only with both a factory and a connection string that SB
		// reports false for; otherwise cacheConnection stays unset and the check below throws.
		skip = this.cacheFactory == null || StringUtil.SB(connectionString);
		if (!skip)
		{
			// The first attempt uses the connection string with its Pooling entry set to False; if
			// rewriting the string or creating the connection throws, the unchanged string is used
			// instead.
			try
			{
				cacheConnection = this.cacheFactory.po(SetQueryParameter(connectionString, "Pooling", "False"));
			}
			catch (Exception)
			{
				cacheConnection = this.cacheFactory.po(connectionString);
			}

			// Failures to open are not caught here and leave EnsureOpen by exception.
			cacheConnection.Open();
			isOpen = cacheConnection.State == ConnectionState.Open;
		}
		skip = cacheConnection != null && this.cacheFactory != null;
		if (!skip)
		{
			throw new Exception("Couldn't create a cache connection, please make sure you have set the cache settings properly.");
		}

		// This has to be set before any statement is built, since FormatParameter formats every
		// placeholder name with it.
		parameterFormat = this.cacheFactory.ch();

		statusTable = this.cacheFactory.C().K("EVDEFEN_SYNC_STATUS");
			tableNameColumn = this.cacheFactory.C().K(tableNameColumn);
			lastModColumn = this.cacheFactory.C().K(lastModColumn);
			lastRunColumn = this.cacheFactory.C().K(lastRunColumn);
			statusColumn = this.cacheFactory.C().K(statusColumn);
			infoColumn = this.cacheFactory.C().K(infoColumn);
			result = EnsureStatusTable();
		}
	    return result;
	}

	/// <summary>
	/// Probes with a WHERE 0=1 query, which returns no rows, so only whether the query runs
	/// matters; any exception, whatever its cause, counts as a missing table. Returns false when no
	/// connection exists.
	/// </summary>
	private bool TableExists(string table)
	{
	    string sql;
	    bool exists;
	    DbDataReader reader;
	    DbCommand command;
	    bool result;
	    bool skip = cacheConnection != null && this.cacheFactory != null;
		if (!skip)
		{
		    result = false;
		}
	    else
	    {
		    table = this.cacheFactory.C().K(table);
	
		    sql = "SELECT * FROM " + table + " WHERE 0=1";
	
		    reader = null;
		    try {
		        command = cacheConnection.CreateCommand();
		        command.CommandText = sql;
		        reader = command.ExecuteReader();
		        exists = true;
		    }
		    catch (Exception)
		    {
		        exists = false;
		    }
		    finally
		    {
		        skip = reader == null;
		        if (!skip)
		        {
		            reader.Close();
		        }
		    }
		    result = exists;
		}
	    return result;
	}

	private bool EnsureStatusTable()
	{
		string sql;
	    bool result;
	    bool skip = cacheConnection != null && this.cacheFactory != null;
		if (!skip)
		{
		    result = false;
		}
		else
		{
			skip = TableExists("EVDEFEN_SYNC_STATUS");
			if (!skip)
			{
				// {4} to {8} are the resolved column names and {0} to {3} the type text from
				// pb(250), pQ(), pb(1) and pZ(); both time columns share {1}, and the name column
				// is the primary key, so there is one row per table name.
				sql = "CREATE TABLE " + statusTable + " ({4} {0}, {5} {1}, {6} {1}, {7} {2}, {8} {3}, PRIMARY KEY ({4}))";
				string format = sql;
				string[] args = new string[9];
				args[0] = this.cacheFactory.pb(250);
				args[1] = this.cacheFactory.pQ();
				args[2] = this.cacheFactory.pb(1);
				args[3] = this.cacheFactory.pZ();
				args[4] = tableNameColumn;
				args[5] = lastModColumn;
				args[6] = lastRunColumn;
				args[7] = statusColumn;
				args[8] = infoColumn;
				sql = StringUtil.Ce(format, args);
				result = ExecuteStatement(sql, new ItemList<ColumnValue>());
			}
			else
			{
				result = true;
			}
		}
		return result;
	}

	/// <summary>
	/// Binds parameters in list order as p1, p2, … through FormatParameter, so the placeholders in
	/// the SQL must be numbered by list position. It returns true or throws; a failure is rethrown
	/// as a plain Exception carrying the SQL text and the original message.
	/// </summary>
	private bool ExecuteStatement(string sql, ItemList<ColumnValue> parameters)
	{
		DbCommand command;
	    DbParameter parameter;
	    bool result;
	    try
		{
		    command = cacheConnection.CreateCommand();
			command.CommandText = sql;
			for (int index = 0; index < parameters.Count; index++)
			{
				parameter = command.CreateParameter();
				parameter.ParameterName = this.FormatParameter("p" + (index + 1));
			    bool isDate = parameters[index].Value is DateParser;
				if (isDate)
				{
					// The DateParser is replaced inside the ColumnValue itself, so the caller's
					// list holds the F() result afterwards; a null value is bound as DBNull.Value.
					parameters[index].Value = (parameters[index].Value as DateParser).F();
				}
				parameter.Value = parameters[index].Value == null ? DBNull.Value : parameters[index].Value;
				ParameterBinder.S(this.cacheFactory, parameter);
				command.Parameters.Add(parameter);
			}
			command.ExecuteNonQuery();
		    result = true;
		}
		catch (Exception ex)
		{
			throw new Exception("Query: [" + sql + "] failed. Details: " + ex.Message);
		}

	    return result;
	}

	/// <summary>
	/// Doubles each single quote so the value can sit inside a '...' literal; null stays null.
	/// </summary>
	private static string EscapeLiteral(string value)
	{
	    return value == null ? null : value.Replace("'", "''");
	}

	/// <summary>
	/// When StringUtil.SB(tableName) is true the WHERE clause is left out and every row of the
	/// status table is deleted. EnsureOpen is not called here.
	/// </summary>
	public bool DeleteStatus(string tableName)
	{
	    string sql;
	    bool result;
	    string statement;
	    if (!StringUtil.SB(tableName))
	    {
			string[] parts = new string[7];
			parts[0] = "DELETE FROM ";
			parts[1] = statusTable;
			parts[2] = " WHERE ";
			parts[3] = tableNameColumn;
			parts[4] = " = '";
			parts[5] = EscapeLiteral(tableName);
			parts[6] = "'";
			statement = string.Concat(parts);
		}
		else
		{
			statement = "DELETE FROM " + statusTable;
		}

	    sql = statement;
	    result = ExecuteStatement(sql, new ItemList<ColumnValue>());
	    return result;
	}

	private void AppendAssignment(TextBuilder builder, ItemList<ColumnValue> parameters, string column, object value)
	{
	    AppendAssignment(builder, parameters, column, value, false);
	}

	/// <summary>
	/// A null value adds nothing, so in an UPDATE a null field keeps its stored value. A comma is
	/// placed before the pair only when builder.E() is above zero and noSeparator is false. The
	/// placeholder number is parameters.a() read after the add, and it has to match
	/// ExecuteStatement's position-based p1, p2, … naming.
	/// </summary>
	private void AppendAssignment(TextBuilder builder, ItemList<ColumnValue> parameters, string column, object value, bool noSeparator)
	{
	    bool skip = value == null;
	    if (!skip)
	    {
	        skip = builder.E() <= 0 ? true : noSeparator;
	        if (!skip)
	        {
	            builder.Ic(",");
	        }

	        parameters.Add(new ColumnValue(column, value));
	        builder.Ic(column).Ic("=").Ic(this.FormatParameter("p" + parameters.a()));
	    }
	}

	/// <summary>
	/// Inserts when FindStatus finds no row for the name and updates otherwise. The lookup always
	/// runs, but the write runs only when hasData is true; otherwise it returns false without
	/// writing.
	/// </summary>
	public bool Upsert(SyncStatus status)
	{
	    string sql;
	    bool hasData;
	    ItemList<ColumnValue> parameters;
	    string placeholders, insert;
	    TextBuilder update;
	    bool result;
	    bool opened = EnsureOpen();
		if (!opened)
		{
		    result = false;
		}
		else
		{
			sql = "";
		    // True only when SB is false for the table name and at least one of the other four
		    // fields is set; for example, a name with only StatusText set passes.
		    hasData = (status.LastModified != null || status.LastRun != null || !StringUtil.SB(status.StatusText) || !StringUtil.SB(status.InfoText)) && !StringUtil.SB(status.TableName);

		    parameters = new ItemList<ColumnValue>();
			bool exists = !(FindStatus(status.TableName) == null);
			// The insert always binds all five values, so null times and texts become DBNull.Value
			// in the new row.
			if (!exists)
			{
				string[] parts = new string[9];
				parts[0] = this.FormatParameter("p1");
				parts[1] = ",";
				parts[2] = this.FormatParameter("p2");
				parts[3] = ",";
				parts[4] = this.FormatParameter("p3");
				parts[5] = ",";
				parts[6] = this.FormatParameter("p4");
				parts[7] = ",";
				parts[8] = this.FormatParameter("p5");
				placeholders = string.Concat(parts);
				parts = new string[15];
				parts[0] = "INSERT INTO ";
				parts[1] = statusTable;
				parts[2] = " (";
				parts[3] = tableNameColumn;
				parts[4] = ", ";
				parts[5] = lastModColumn;
				parts[6] = ", ";
				parts[7] = lastRunColumn;
				parts[8] = ", ";
				parts[9] = statusColumn;
				parts[10] = ", ";
				parts[11] = infoColumn;
				parts[12] = ") VALUES (";
				parts[13] = placeholders;
				parts[14] = ")";
				insert = string.Concat(parts);
				parameters.Add(new ColumnValue(tableNameColumn, status.TableName));
				parameters.Add(new ColumnValue(lastModColumn, status.LastModified));
				parameters.Add(new ColumnValue(lastRunColumn, status.LastRun));
				parameters.Add(new ColumnValue(statusColumn, status.StatusText));
				parameters.Add(new ColumnValue(infoColumn, status.InfoText));

				sql = insert;
			}
			else
			{
			    // Example: with LastRun and StatusText set and LastModified and InfoText null, the
			    // list receives LastRun, StatusText, then TableName, bound as p1, p2 and p3.
			    update = new TextBuilder();
				AppendAssignment(update, parameters, lastModColumn, status.LastModified);
				AppendAssignment(update, parameters, lastRunColumn, status.LastRun);
				AppendAssignment(update, parameters, statusColumn, status.StatusText);
				AppendAssignment(update, parameters, infoColumn, status.InfoText);
				update.Ic(" WHERE ");
				// noSeparator keeps a comma out between " WHERE " and the key pair.
				AppendAssignment(update, parameters, tableNameColumn, status.TableName, true);
				update.N(0, "UPDATE " + statusTable + " SET ");
			    sql = update.ToString();
			}

		    // hasData is tested first, so ExecuteStatement is not reached when it is false.
		    result = hasData && ExecuteStatement(sql, parameters);
		}
	    return result;
	}


	/// <summary>
	/// Depends on EnsureOpen having set parameterFormat; the name is the only format argument given
	/// to StringUtil.Ce.
	/// </summary>
	public string FormatParameter(string name)
	{
	    string format = parameterFormat;
	    string result;
	    string[] args = new string[1];
	    args[0] = name;
	    result = StringUtil.Ce(format, args);
	    return result;
	}

	/// <summary>
	/// Reads only the first matching row, or returns null when there is none. It uses
	/// cacheConnection without calling EnsureOpen, and errors propagate after the reader is closed.
	/// </summary>
	public SyncStatus FindStatus(string tableName)
	{
		SyncStatus status;
	    string sql;
		DbDataReader reader;
	    SyncStatus result;
	    string[] parts = new string[7];
	    parts[0] = "SELECT * FROM ";
	    parts[1] = statusTable;
	    parts[2] = " WHERE ";
	    parts[3] = tableNameColumn;
	    parts[4] = " ='";
	    parts[5] = EscapeLiteral(tableName);
	    parts[6] = "'";
	    sql = string.Concat(parts);
	    reader = null;
	    bool skip;
	    try {
			reader = SchemaReader.ExecuteReader(cacheConnection, sql);
			skip = !reader.Read();
			if (!skip)
		    {
		        status = this.ReadStatus(reader);
		    }
		    else
			{
				status = null;
			}
		}
		finally
		{
		    skip = reader == null;
		    if (!skip)
		    {
		        reader.Close();
		    }
		}

	    result = status;
	    return result;
	}

	/// <summary>
	/// A NULL or empty time comes back from GetColumnValue as default(DateTime), so LastRun and
	/// LastModified are never null in the result.
	/// </summary>
	private SyncStatus ReadStatus(DbDataReader reader)
	{
	    SyncStatus status = new SyncStatus();
	    string info = (string) this.GetColumnValue(reader, "Info", false);
	    string statusText = (string) this.GetColumnValue(reader, "Status", false);
	    DateTime lastRun = (DateTime) this.GetColumnValue(reader, "LastRunTime", true);
	    DateTime lastModified = (DateTime) this.GetColumnValue(reader, "LastModTime", true);
	    string tableName = (string) this.GetColumnValue(reader, "TableName", false);

		status.InfoText = info;
		status.StatusText = statusText;
		status.LastRun = new DateParser(lastRun);
		status.LastModified = new DateParser(lastModified);
		status.TableName = tableName;
	    SyncStatus result = status;
		return result;
	}


	/// <summary>
	/// Returns false only when closing throws; with no connection it returns true.
	/// </summary>
	public bool Close()
	{
	    bool result;
	    bool skip = cacheConnection == null;
		if (!skip)
		{
			try
			{
				cacheConnection.Close();
			}
			catch (Exception)
			{
				return false;
			}
		}

	    result = true;
	    return result;
	}

	/// <summary>
	/// Case is adjusted by the factory's ck() and then cm(), so when both are true the lower-case
	/// form wins. DBNull prints as an empty string, so NULL and "" are both replaced: by "" for
	/// text and by default(DateTime) for dates.
	/// </summary>
	private object GetColumnValue(DbDataReader reader, string column, bool isDate)
	{
	    object value;
	    object result;
	    bool skip = !this.cacheFactory.ck();
		if (!skip)
		{
			column = column.ToUpper();
		}
		skip = !this.cacheFactory.cm();
		if (!skip)
		{
			column = column.ToLower();
		}
		skip = reader[column] != null && !reader[column].ToString().Equals("");
		if (!skip)
		{
			value = "";
			skip = !isDate;
			if (!skip)
			{
				value = default(DateTime);
			}
		}
		else
		{
		    value = reader[column];
		}

	    result = value;
		return result;
	}

	/// <summary>
	/// Walks the keys of values in enumerator order, swapping newValue in for the key that matches
	/// case-insensitively and dropping that key when newValue is null or empty; a key not present
	/// in values is never added. With a base, base "u", values Server=s then Pooling=true, key
	/// "pooling" and newValue "False" give "u?Server=s&amp;Pooling=False". Without a base, each
	/// value passes through StringUtil.f into a ParameterMap, and its N() is returned.
	/// </summary>
	public static string BuildQuery(KeyValueStore values, string baseUrl, string key, string newValue)
	{
	    bool hasBase = !(baseUrl == null);
	    TextBuilder query = new TextBuilder(hasBase ? baseUrl : "");
	    ParameterMap parameters = new ParameterMap();
	    KeyEnumerator keys = values.C();
	    bool first = true;
	    string result;
		while (keys.vJ())
		{
			string name = keys.vb().ToString();
		    string value = name.ToLower().Equals(key.ToLower()) ? newValue : (string) values.U(name);
		    bool remove = name.ToLower().Equals(key.ToLower()) && (newValue == null || newValue.Equals(""));
			if (!remove)
			{
			    if (hasBase)
				{
				    query.Ic(first ? "?" : "&").Ic(name).Ic("=").Ic(value);
					first = false;
				}
				else
				{
					parameters.D(name, StringUtil.f(value, "^\"|\"$|^'|'$", ""));
				}
			}
		}
		result = hasBase ? query.ToString() : parameters.N();
		return result;
	}

	/// <summary>
	/// ParseUri always leaves the base null, so this always takes BuildQuery's ParameterMap path.
	/// </summary>
	public static string SetQueryParameter(string connection, string key, string value)
	{
	    string[] baseUrl = new string[1];
	    KeyValueStore values = ParseUri(connection, baseUrl);
	    string result = BuildQuery(values, baseUrl[0], key, value);
	    return result;
	}

	/// <summary>
	/// baseUrl is a one-slot out array, and this always writes null into it.
	/// </summary>
	public static KeyValueStore ParseUri(string connection, string[] baseUrl)
	{
	    KeyValueStore values = TableResolver.g(connection);
	    baseUrl[0] = null;
	    KeyValueStore result = values;
		return result;
	}


	/// <summary>
	/// Value can be replaced in place by ExecuteStatement when it holds a DateParser.
	/// </summary>
	internal sealed class ColumnValue
	{
		public string ColumnName;
		public object Value;

		public ColumnValue(string columnName, object value)
		{
		    ColumnName = columnName;
		    Value = value;
		}
	}
	public sealed class SyncStatus
	{
		public string TableName;
		public DateParser LastModified;
		public DateParser LastRun;
		public string StatusText;
		public string InfoText;

        /// <summary>
        /// Empty name and texts with null times.
        /// </summary>
        public SyncStatus() : this("", null, null, "", "")
        {
        }

        public SyncStatus(string tableName, DateParser lastModified, DateParser lastRun, string statusText, string infoText)
		{
			this.TableName = tableName;
			this.LastModified = lastModified;
			LastRun = lastRun;
			StatusText = statusText;
			InfoText = infoText;
		}
	}
}
}
