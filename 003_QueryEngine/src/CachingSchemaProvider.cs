/*
 * Serves table, view, column, procedure and parameter metadata from cache tables reached through
 * CacheStore, and falls back to the wrapped submodule when the cache has nothing. Each metadata
 * method opens a cursor on the connection's schema cache and lets existsCacheTable check and query
 * one sys_ table. The rows are read with a SchemaRowMapper; if the read is empty or fails, the
 * method asks the submodule and passes its answer to addTableAndFill, closing the cursor in a
 * finally block. The other interface members forward to the submodule when one is set and
 * otherwise return neutral defaults.
 */
using System;

namespace QueryEngine {
/// <summary>
/// Metadata module that serves metadata from local cache tables. When no cached
/// metadata is available it asks the submodule and stores the result in cache tables.
/// </summary>
internal class CachingSchemaProvider : IExecutionContext, INode {

	/// <summary>
	/// Cast to ConnectionBase in the constructor and in SetConnection, so passing any other
	/// ITableStore throws InvalidCastException there; it supplies the schema cache, the
	/// identifier-case settings and ConnectionInfo.
	/// </summary>
	private ConnectionBase contextProvider;
	private IExecutionContext submodule;
	/// <summary>
	/// Only stored and returned by SetSuccessor and GetSuccessor; nothing else in this class reads
	/// it.
	/// </summary>
	private INode listener = null;

	public CachingSchemaProvider(ITableStore contextProvider, IExecutionContext submodule) {
		this.contextProvider = (ConnectionBase)contextProvider;
		this.submodule = submodule;
	}

	public void SetSuccessor(INode listener) {
		this.listener = listener;
	}

	public INode GetSuccessor() {
		return listener;
	}

	public ConnectionInfo GetState() {
		ConnectionInfo parser = contextProvider.CreateConnectionInfo();
		return parser;
	}

	public void SetConnection(ITableStore provider) {
		this.contextProvider = (ConnectionBase)provider;
	}

	/// <summary>
	/// With no submodule the provider reports ready, and the other forwarding members below
	/// likewise return 0, empty arrays or null, or do nothing.
	/// </summary>
	public bool IsReady() {
		if (submodule != null) {
			return submodule.IsReady();
		}
		return true;
	}

	public void SetReady(bool flag) {
		if (submodule != null) {
			submodule.SetReady(flag);
		}
	}

	public void Begin() {
		if (submodule != null) {
			submodule.Begin();
		}
	}

	public void Commit() {
		if (submodule != null) {
			submodule.Commit();
		}
	}

	public void Rollback() {
		if (submodule != null) {
			submodule.Rollback();
		}
	}

	public int GetRowCount() {
		if (submodule != null) {
			return submodule.GetRowCount();
		}
		return 0;
	}

	public void SetRowCount(int saveableMask) {
		if (submodule != null) {
			submodule.SetRowCount(saveableMask);
		}
	}

	public String[] GetColumnNames() {
		if (submodule != null) {
			return submodule.GetColumnNames();
		}
		return new String[0];
	}

	public AttributeSet[] GetFields(String value) {
		if (submodule != null) {
			return submodule.GetFields(value);
		}
		return new AttributeSet[0];
	}

	/// <summary>
	/// Catalog and schema reach only the submodule; a cache hit returns every row of sys_tables. If
	/// getCursor failed, cursor is null, the check reports no cache, and the submodule's answer is
	/// returned without being stored. On a miss the submodule is called without a null check, so a
	/// miss needs one.
	/// </summary>
	public SchemaObject[] GetTables(String catalog, String schema) {
		CacheManager db = contextProvider.GetSchemaCache();
		ParameterBinder cursor = getCursor(db.GetProviderName(), db.GetConnectionString());

		SchemaObject[] tables = null;
		try {
			SchemaRowMapper fmt = new TablesRowMapper();

			if (existsCacheTable(cursor, "sys_tables", null)) {
				tables = readTables(cursor, fmt);
			}

			// readTables gives null both for an empty table and for a read error, so either case
			// counts as a miss and triggers a refill.
			if (tables == null) {
				tables = submodule.GetTables(catalog, schema);

				addTableAndFill(cursor, "sys_tables", fmt, tables);
			}
		} finally {
			if (cursor != null) cursor.Close();
		}

		return tables;
	}

	/// <summary>
	/// Same flow as GetTables against sys_views, reusing TablesRowMapper for the row layout.
	/// </summary>
	public SchemaObject[] GetViews(String catalog, String schema) {
		CacheManager db = contextProvider.GetSchemaCache();
		ParameterBinder cursor = getCursor(db.GetProviderName(), db.GetConnectionString());

		SchemaObject[] views = null;
		try {
			SchemaRowMapper fmt = new TablesRowMapper();

			if (existsCacheTable(cursor, "sys_views", null)) {
				views = readTables(cursor, fmt);
			}

			if (views == null) {
				views = submodule.GetViews(catalog, schema);

				addTableAndFill(cursor, "sys_views", fmt, views);
			}
		} finally {
			if (cursor != null) cursor.Close();
		}

		return views;
	}

	public ColumnInfo[] GetRows(String catalog, String schema, String table) {
		CacheManager db = contextProvider.GetSchemaCache();
		ParameterBinder cursor = getCursor(db.GetProviderName(), db.GetConnectionString());

		ColumnInfo[] columns = null;
		try {
			SchemaRowMapper fmt = new TableColumnsRowMapper();
			string query = null;
			// The filter is SQL text with single quotes doubled: a table named O'Neil gives
			// LOWER(tablename) = 'o''neil'. With a null table there is no filter and the whole
			// cache table is read.
			if (table != null) query = "LOWER(tablename) = '" + table.ToLower().Replace("'", "''") + "'";
			if (existsCacheTable(cursor, "sys_tablecolumns", query)) {
				columns = readColumns(cursor, fmt);
			}

			if (columns == null) {
				columns = submodule.GetRows(catalog, schema, table);

				// Rows are appended to the single sys_tablecolumns table, so it collects the
				// columns of each table requested; a later call for another table misses on the
				// filter and adds that table's rows.
				addTableAndFill(cursor, "sys_tablecolumns", fmt, columns);
			}
		} finally {
			if (cursor != null) cursor.Close();
		}

		return columns;		
	}

	public TableReference[] GetProcedures(String catalog, String schema) {
		CacheManager db = contextProvider.GetSchemaCache();
		ParameterBinder cursor = getCursor(db.GetProviderName(), db.GetConnectionString());

		TableReference[] procs = null;
		try {
			SchemaRowMapper fmt = new ProceduresRowMapper();

			if (existsCacheTable(cursor, "sys_sps", null)) {
				procs = readProcedures(cursor, fmt);
			}

			if (procs == null) {
				procs = submodule.GetProcedures(catalog, schema);

				addTableAndFill(cursor, "sys_sps", fmt, procs);
			}
		} finally {
			if (cursor != null) cursor.Close();
		}

		return procs;
	}

	public ColumnSpec[] GetParameters(String catalog, String schema, String procedure) {
		CacheManager db = contextProvider.GetSchemaCache();
		ParameterBinder cursor = getCursor(db.GetProviderName(), db.GetConnectionString());

		ColumnSpec[] prms = null;
		try {
			SchemaRowMapper fmt = new ProcedureParametersRowMapper();
			string query = null;
			if (procedure != null) query = "LOWER(procedurename) = '" + procedure.ToLower().Replace("'", "''") + "'";
			if (existsCacheTable(cursor, "sys_spparams", query)) {
				prms = readParameters(cursor, fmt);
			}

			if (prms == null) {
				prms = submodule.GetParameters(catalog, schema, procedure);

				addTableAndFill(cursor, "sys_spparams", fmt, prms);
			}
		} finally {
			if (cursor != null) cursor.Close();
		}

		return prms;	
	}

	public IRowSet CreateReader(ExpressionContext eds) {
		if (submodule != null) {
			return submodule.CreateReader(eds);
		}
		return null;
	}

	public IRowSet CreateWriter(ExpressionContext filter, ResultList<QueryParameter> ordering, int limit) {
		if (submodule != null) {
			return submodule.CreateWriter(filter, ordering, limit);
		}
		return null;
	}

	public void Open() {
		if (submodule != null) {
			submodule.Open();
		}
	}

	public void Close() {
		if (submodule != null) {
			submodule.Close();
		}
	}

	public void Dispose2() {
		if (submodule != null) {
			submodule.Dispose2();
		}
	}

	/// <summary>
	/// Returns the wrapped submodule itself, not a new CachingSchemaProvider.
	/// </summary>
	public IExecutionContext Clone() {
		return submodule;
	}

	/// <summary>
	/// Any failure opening the cursor yields null, which makes the calling metadata method skip the
	/// cache and go straight to the submodule.
	/// </summary>
	private ParameterBinder getCursor(string dbname, string connId) {
		try {
			CacheManager db = contextProvider.GetSchemaCache();
			return CacheStore.OpenCursor(dbname, connId, db.GetOptions());
		} catch (Exception) {
			return null;
		}
	}

	/// <summary>
	/// Returns true only once the table exists and the SELECT over it has run, leaving the cursor
	/// before its first row for the read methods. A null or empty path or a null cursor gives
	/// false.
	/// </summary>
	private bool existsCacheTable(ParameterBinder cursor, string path, string where) {
		if (path == null || path.Length == 0 || cursor == null) {
			return false;
		}

		if (where == null) where = "";
		if (contextProvider.GetBoolSetting("StoresUpperCaseIdentifiers",false)) {
			path = path.ToUpper();
			// Only the part before the first quote is upper-cased, so the literal keeps its
			// lowercase value to match LOWER(...): LOWER(tablename) = 'o''neil' becomes
			// LOWER(TABLENAME) = 'o''neil'.
			int quote = where.IndexOf('\'');
			where = quote < 0 ? where.ToUpper() : where.Substring(0, quote).ToUpper() + where.Substring(quote);
		} else if (contextProvider.GetBoolSetting("StoresLowerCaseIdentifiers",false)) {
			path = path.ToLower();
			where = where.ToLower();
		}

		try {
			if (CacheStore.TableExists(cursor, path)) {
			string query = null;
				query = CacheStore.BuildSelectAll(cursor, path, where);
				cursor.Execute(query, false);
				cursor.MoveBeforeFirst();

				return true;
			}
		} catch (Exception) {
			// A failed query drops the table unless its name starts with sys_. Every caller in
			// this class passes a sys_ name, so these tables are kept, and the false result sends
			// the caller to the submodule.
			try {
				if (!path.ToLower().StartsWith("sys_"))
					CacheStore.DropTable(cursor, path);
			} catch (Exception) {
			}
		}

		return false;
	}

	/// <summary>
	/// Reads from the cursor's current position to the end, one object per row via the mapper. Zero
	/// rows and any exception both give null, which callers treat as a miss; readColumns,
	/// readProcedures and readParameters follow the same rules.
	/// </summary>
	private SchemaObject[] readTables(ParameterBinder cursor, SchemaRowMapper fmt) {		
		ResultList<SchemaObject> list;
		SchemaObject obj;
		SchemaObject[] ret;
		try {
		list = new ResultList<SchemaObject>();
		while (cursor.MoveNext()) {
			obj = (SchemaObject)fmt.ReadRow(cursor);
			list.Add(obj);
		}

		if (list.GetCount() > 0) {
				ret = (SchemaObject[])list.ToTypedArray(typeof(SchemaObject));
		} else {
			ret = null;
			}
		} catch (Exception) {
			ret = null;
		}

		return ret;
	}

	private ColumnInfo[] readColumns(ParameterBinder cursor, SchemaRowMapper fmt) {		
		ResultList<ColumnInfo> list;
		ColumnInfo obj;
		ColumnInfo[] ret;
		try {
        list = new ResultList<ColumnInfo>();
		while (cursor.MoveNext()) {
			obj = (ColumnInfo)fmt.ReadRow(cursor);
			list.Add(obj);
		}

		if (list.GetCount() > 0) {
				ret = (ColumnInfo[])list.ToTypedArray(typeof(ColumnInfo));
		} else {
				ret = null;
			}
		} catch (Exception) {
			ret = null;
		}

		return ret;
	}

	private TableReference[] readProcedures(ParameterBinder cursor, SchemaRowMapper fmt) {		
		ResultList<TableReference> list;
		TableReference obj;
		TableReference[] ret;
		try {
		list = new ResultList<TableReference>();
		while (cursor.MoveNext()) {
			obj = (TableReference)fmt.ReadRow(cursor);
			list.Add(obj);
		}

		if (list.GetCount() > 0) {
				ret = (TableReference[])list.ToTypedArray(typeof(TableReference));
		} else {
				ret = null;
			}
		} catch (Exception) {
			ret = null;
		}

		return ret;
	}

	private ColumnSpec[] readParameters(ParameterBinder cursor, SchemaRowMapper fmt) {		
		ResultList<ColumnSpec> list;
		ColumnSpec obj;
		ColumnSpec[] ret;
		try {
		list = new ResultList<ColumnSpec>();
		while (cursor.MoveNext()) {
			obj = (ColumnSpec)fmt.ReadRow(cursor);
			list.Add(obj);
		}

		if (list.GetCount() > 0) {
				ret = (ColumnSpec[])list.ToTypedArray(typeof(ColumnSpec));
		} else {
				ret = null;
			}
		} catch (Exception) {
			ret = null;
		}

		return ret;
	}

	/// <summary>
	/// The path is cased before the early-return check, the same way existsCacheTable cases it. A
	/// null or empty list is never written, so an empty submodule answer is asked for again on the
	/// next call.
	/// </summary>
	private void addTableAndFill(ParameterBinder cursor, string path, SchemaRowMapper fmt, object[] list) {
		if (contextProvider.GetBoolSetting("StoresUpperCaseIdentifiers",false)) {
			path = path.ToUpper();
		} else if (contextProvider.GetBoolSetting("StoresLowerCaseIdentifiers",false)) {
			path = path.ToLower();
		}

		string ppref = cursor != null ? cursor.GetParameterPrefix() : null;
		int pc = 0;

		if (cursor == null || list == null || list.Length == 0 || path == null || path.Equals(""))
			return;

		try {
		SqlBuilder b1 = new SqlBuilder();
		SqlBuilder b2 = new SqlBuilder();
		SqlBuilder b3 = new SqlBuilder();

		ObjectKindList plist = new ObjectKindList();
		ColumnDescriptor[] flds = fmt.GetDescriptors();
		for(int i=0;i<flds.Length;i++) {
			ColumnDescriptor f = flds[i];
			// b2 is empty only before the first descriptor, so a comma precedes every entry but
			// the first in all three lists.
			if (b2.GetLength() > 0) {
				b1.Append(",");
				b2.Append(",");
				b3.Append(",");
			}

			plist.Add(f.Name);

			b1.Append(cursor.QuoteIdentifier(f.Name)).Append(" ").Append(cursor.GetTypeName(f.DataTypeName,f.Size)); 
			b2.Append(cursor.QuoteIdentifier(f.Name));
			// Each placeholder is the cursor's parameter prefix plus p0, p1 and so on. With the
			// eight TablesRowMapper descriptors this gives p0 through p7, in the same order as the
			// column names in b2.
			b3.Append(ppref + "p" + pc++);
		}


		string iq = "INSERT INTO " + cursor.QuoteIdentifier(path) + " (" + b2.ToString() + ") VALUES (" + b3.ToString() + ")";
		string q = "CREATE TABLE " + cursor.QuoteIdentifier(path) + " (" + b1.ToString() + ")";				
		
		// The table is created only when missing; existing rows are never cleared, so each refill
		// appends.
		if (!CacheStore.TableExists(cursor, path)) {
			CacheStore.Execute(cursor, q);
		}
		
		object s;
		ObjectKindList data;
		for(int i=0;i<list.Length;i++) {
			s = list[i];
			data = fmt.ToRow(s);
			CacheStore.Insert(cursor, iq, data);
		}
		} catch (Exception) {
			if (cursor != null) {
				CacheStore.DropTable(cursor, path);
			}
		}
	}
}

}
