/*
 * Manages bulk-row tables and the LastResultInfo table, sending each table either to a cached
 * store or to a statement-builder connection. Every public table operation first passes its
 * qualified name through ResolveTarget, which may strip a trailing # suffix and picks the
 * connection. Operations then branch on whether that connection is a BulkStore or IRowFinder and
 * work on the cached table directly. Otherwise they build SQL text with bracketed names and run it
 * through CreateTableHandle and CreateTable, releasing the result set and then the statement in a
 * finally block. The result-info column list is built once and then kept in a public field.
 */
using System;
using System.Collections;

namespace DataProvider
{
	/// <summary>
	/// Encapsulates functionality for the [LastResultInfo] Table in the provider schema.
	/// </summary>
	internal class BulkRowsTableManager
	{
		/// <summary>
		/// Filled by GetResultInfoColumns on first use and reused after that; since the field is
		/// public, setting it to null makes the next call rebuild it, and any non-null list placed
		/// here is returned as it is.
		/// </summary>
		public RecordList2<ConnectionSettings5> ResultInfoColumns;
		private ConnectionContext context;

		public BulkRowsTableManager(ConnectionContext connectionContext)
		{
			context = connectionContext;
		}

		/// <summary>
		/// Builds the list only once: the five fixed columns Success, ErrorStatusCode,
		/// ErrorMessage, ErrorDescription and AffectedRows come first at positions 0 to 4, followed
		/// by extra columns from the context. Later calls return the same list, so a change to the
		/// override or to the BatchOperation setting after the first call is not picked up.
		/// </summary>
		public RecordList2<ConnectionSettings5> GetResultInfoColumns()
		{
			if (ResultInfoColumns == null) {
				ResultInfoColumns = new RecordList2<ConnectionSettings5>();
				
				ResultInfoColumns.Add(new ConnectionSettings5(0, null, null, "LastResultInfo", "Success", 3, 1, 1, 0, false, false, false, true, false, false, false, null, null, null));
				
				ResultInfoColumns.Add(new ConnectionSettings5(1, null, null, "LastResultInfo", "ErrorStatusCode", 16, 10, 10, 0, false, false, false, true, false, false, false, null, null, null));
				
				ResultInfoColumns.Add(new ConnectionSettings5(2, null, null, "LastResultInfo", "ErrorMessage", 16, 2000, 2000, 0, false, false, false, true, false, false, false, null, null, null));
				
				ResultInfoColumns.Add(new ConnectionSettings5(3, null, null, "LastResultInfo", "ErrorDescription", 16, 2000, 2000, 0, false, false, false, true, false, false, false, null, null, null));
				
				ResultInfoColumns.Add(new ConnectionSettings5(4, null, null, "LastResultInfo", "AffectedRows", 11, 10, 11, 0, false, false, false, true, false, false, false, null, null, null));

				// The secondary override takes precedence: when it is non-null, the BatchOperation
				// setting is never read, even if the override yields no columns.
				IColumnList columnList = context.GetSecondaryOverride();
				if (columnList != null) {
					ConnectionSettings5[] extraColumns = columnList.I();
					
					if (extraColumns != null) {
						for (int i = 0; i < extraColumns.Length; i++) {
							ResultInfoColumns.Add(extraColumns[i]);
						}
					}
				} else {
					// The raw setting may be an array of column definitions, which are appended as
					// they are, or an array of names, each turned into a column built with 16 and
					// 255. Any other value, including null, adds nothing.
					object device = context.GetRawSetting(ConnectionOption.BatchOperation);
					
					if (device is ConnectionSettings5[]) {
						ConnectionSettings5[] extraColumns = (ConnectionSettings5[])device;
						
						for (int i = 0; i < extraColumns.Length; i++) {
							ResultInfoColumns.Add(extraColumns[i]);
						}
					} else if (device is string[]) {
						string[] names = (string[])device;
						
						for (int i = 0; i < names.Length; i++) {
							ResultInfoColumns.Add(new ConnectionSettings5(names[i], 16, 255));
						}
					}
				}
			}

			return ResultInfoColumns;
		}

		/// <summary>
		/// Wraps the plain name in a QualifiedName and hands it to GetConnection.
		/// </summary>
		public IStatementBuilder GetConnectionByName(string name)
		{
			IStatementBuilder r = GetConnection(QualifiedName.Begin(name).U());
			
			return r;
		}

		public IStatementBuilder GetConnection(QualifiedName table)
		{
			TableTarget target = ResolveTarget(table);
			
			if (target != null) {
				return target.Connection;
			} else {
				return null;
			}
		}

		/// <summary>
		/// Builds SELECT * FROM followed by the bracketed table name and returns the prepared
		/// handle from the target connection without executing or releasing it, unlike the other
		/// SQL paths here, which release in finally.
		/// </summary>
		public EvdeFenStatement QueryAllRows(QualifiedName table)
		{
			context.GetEventLog().a(3, LogEntry.SqlBulkLog, "Query data from BulkRows table:" + table.GetQualifiedName());
			
			TableTarget target = ResolveTarget(table);
			
			SqlBuilder q = new SqlBuilder();
			
			q.NM("SELECT * FROM ")
						.NM(FormatTableName(target));

			NamedItem cmd = new NamedItem(ParsedStatement.ParseSingle(q.ToString()), 1);
			EvdeFenStatement l = target.Connection.CreateTableHandle(cmd);
			
			return l;
		}

		public AttributeCollection2[] ReadRowsByName(string name)
		{
			AttributeCollection2[] rows = ReadRows(QualifiedName.Begin(name).U());
			
			return rows;
		}

		/// <summary>
		/// Requires the resolved connection to be a BulkStore, or the cast throws
		/// InvalidCastException; rows come from the store itself and no SQL is built.
		/// </summary>
		public AttributeCollection2[] ReadRows(QualifiedName table)
		{
			TableTarget target = ResolveTarget(table);

			context.GetEventLog().a(3, LogEntry.SqlBulkLog, "Query data from BulkRows table:" + table.GetQualifiedName());
			
			BulkStore store = (BulkStore) target.Connection;
			
			AttributeCollection2[] rows = store.q(target.Table);
			
			return rows;
		}

		/// <summary>
		/// For a BulkStore, the reader wraps what store.U returns for the table. For any other
		/// connection, SELECT * FROM the bracketed table is prepared, executed on that same
		/// connection with no parameters, and both the handle and the result set are given to the
		/// reader.
		/// </summary>
		public DataReaderBase OpenReader(QualifiedName table)
		{
			TableTarget target = ResolveTarget(table);
			
			DataReaderBase r;
			if (target.Connection is BulkStore) {
				context.GetEventLog().a(3, LogEntry.SqlBulkLog, "Query data from BulkRows table:" + table.GetQualifiedName());
				
				BulkStore store = (BulkStore) target.Connection;

				r = new CursorDataReader(store.U(target.Table, false));
			}
			else {
				context.GetEventLog().a(3, LogEntry.SqlBulkLog, "Query data from BulkRows table:" + table.GetQualifiedName());

				EvdeFenStatement ds = target.Connection.CreateTableHandle(new NamedItem(ParsedStatement.ParseSingle("SELECT * FROM " + FormatTableName(target)), 1));

				// The result set is read through the same connection that produced it.
				IStatementBuilder connection = target.Connection;

				ResultSet idr = connection.CreateTable(ds, null, 0);
				
				r = new ResultSetDataReader(ds, idr);
			}

			return r;
		}

		/// <summary>
		/// Only IRowFinder connections are handled: the cached table for the resolved name receives
		/// the values. A missing table and any other connection type both raise DetailedException.
		/// </summary>
		public void AlterTable(QualifiedName table, TypeMappingList values)
		{			
			TableTarget target = ResolveTarget(table);

			if (target.Connection is IRowFinder) {
				IRowFinder finder = (IRowFinder) target.Connection;
				
				CachedTable cached = finder.ht(target.Table);

                if (cached == null) {
					throw new DetailedException("",
								ErrorFactory5.q("The table [{0}] does not exist.", table.GetName()));
                }

                cached.H(values);
			} else {
				throw new DetailedException("", ErrorFactory5.q("Feature is not supported."));
			}
		}

		/// <summary>
		/// A BulkStore target goes to InsertIntoCache. Any other connection is asked for the
		/// table's columns, and one parameterised INSERT is built that covers every returned
		/// column, with each value looked up in the record by column name.
		/// </summary>
		public void InsertRows(QualifiedName table, AttributeCollection2 record)
		{
			context.GetEventLog().a(3, LogEntry.SqlBulkLog, "Insert data to BulkRows table:" + table.GetQualifiedName());

			TableTarget target = ResolveTarget(table);
			
			if (target.Connection is BulkStore) {
				this.InsertIntoCache(target, record);
			} else {
				ConnectionSettings5[] columns;
				try {
					columns = target.Connection.GetColumns(target.Table.GetCatalog(), target.Table.GetSchema(), target.Table.GetName(), null);
				} catch (System.Exception ex) {
                    // Metadata failures are rewrapped as DetailedException with the original kept
                    // as the inner exception.
                    throw new DetailedException("", ExceptionFormatter.T(ex), ex);
				}

				if ((columns != null) && (columns.Length > 0)) {
					SqlBuilder names = new SqlBuilder();
					SqlBuilder tokens = new SqlBuilder();
					
					TypedValueList dp = new TypedValueList();

					foreach (ConnectionSettings5 cn in columns) {
						
						// Both builders get the separator together, so the column list and the
						// placeholder list stay in step.
						if (names.I() > 0) {
							names.NM(", ");
							tokens.NM(", ");
						}

						string cname = cn.GetPassword();

						names.NM("[" + cname + "]");

						// The token is taken from dp before this column's TypedValue is added, and
						// that same token names both the @ placeholder and the bound parameter.
						string token = string.Concat(dp.E());
						
						tokens.NM("@" + token);

						int type = cn.GetPort();

						// Only type code 3 is converted, to a bool; every other code passes the
						// record's string through unchanged.
						object parameterValue = this.ConvertValue(record.Lf(cname), type, 0);

						dp.Add(new TypedValue(token, cn.GetPort(), parameterValue));
					}

					string update = "INSERT INTO " + FormatTableName(target) + " (" + names.ToString() + ") VALUES (" + tokens.ToString() + ")";

					ParsedStatement commandExecution = ParsedStatement.ParseSingle(update);
					
					EvdeFenStatement r = null;
					
					ResultSet ir = null;
					
					// On failure the exception is logged and rethrown unchanged; in both cases the
					// finally block releases the result set before the statement.
					try {
						ConnectionHelper.BindParameters(commandExecution, dp, this.context.GetTypeInfo());
					    
						r = target.Connection.CreateTableHandle(new NamedItem(commandExecution, 1));
						
						ir = target.Connection.CreateTable(r, dp, -100);
					} catch (System.Exception ex) {
						context.GetEventLog().a(3, LogEntry.SqlBulkLog, ExceptionFormatter.T(ex));
						throw;
					} finally {
						if (ir != null) {
							ir.RP();
						}
						if (r != null) {
							r.wh();
						}
					}
				} else {
                    // A null or empty column list means the table could not be described, so no
                    // INSERT is attempted.
                    throw ErrorFactory5.d("", "Unable to retrieve columns for table [{0}].", target.Table.GetQualifiedName());
				}
			}
		}

		public void CreateTableByName(string name, ConnectionSettings5[] columns)
		{
			this.CreateTable(QualifiedName.Begin(name).U(), columns);
		}

		/// <summary>
		/// Shared qualified name of the result-info table, used by CreateResultsTable,
		/// ResolveTarget callers and CreateTableWrapper.
		/// </summary>
		public static QualifiedName ResultInfoTableName = QualifiedName.Begin("LastResultInfo").U();

		/// <summary>
		/// Does nothing when ReplicationTableHelper reports that the table exists, so a second call
		/// with the same name leaves the existing columns unchanged. Otherwise each definition
		/// becomes a ColumnSpec3: the name from GetPassword, the SQL type name mapped from the
		/// GetPort code, and the GetRetryCount and GetPoolSize numbers stored as strings.
		/// </summary>
		public void CreateTable(QualifiedName table, ConnectionSettings5[] columns)
		{
			context.GetEventLog().a(3, LogEntry.SqlBulkLog, "Create BulkRows table:" + table.GetQualifiedName());
			
			TableTarget target = ResolveTarget(table);
			
			if (!ReplicationTableHelper.TableExists(target.Connection, target.Table))
			{
				InsertBuilder ct = new InsertBuilder((SqlDialect)null);
				ct.yu(target.Table);

				ItemList2<ColumnSpec3> specs = new ItemList2<ColumnSpec3>();
				foreach (ConnectionSettings5 column in columns)
				{
					ColumnSpec3 col = new ColumnSpec3();
					
					col.Label = column.GetPassword();
					col.SqlType = SqlTypeMapper.TypeNameFromCode(column.GetPort());
					col.Alias = column.GetRetryCount().ToString();
					col.DefaultValue = column.GetPoolSize().ToString();
					
					specs.Add(col);
				}

				ct.m(specs);

				ParsedStatement commandExecution = ParsedStatement.ParseSingle(IdentifierFormatter.I().Ak(ct));
				
				EvdeFenStatement r = null;
				
				ResultSet ir = null;
				
				try {
					r = target.Connection.CreateTableHandle(new NamedItem(commandExecution, 1));
					
					ir = target.Connection.CreateTable(r, null, 0);
				} catch (System.Exception ex) {
					context.GetEventLog().a(3, LogEntry.SqlBulkLog, ExceptionFormatter.T(ex));
					throw;
				} finally {
					if (ir != null) {
						ir.RP();
					}
					if (r != null) {
						r.wh();
					}
				}
			}
		}
        
		/// <summary>
		/// Goes through GetResultInfoColumns, so the created table also has any override or
		/// BatchOperation columns present at the first build.
		/// </summary>
		public void CreateResultsTable()
		{
			context.GetEventLog().a(3, LogEntry.SqlBulkLog, "Create BulkRows Results table.");

			RecordList2<ConnectionSettings5> columns = this.GetResultInfoColumns();
			this.CreateTable(BulkRowsTableManager.ResultInfoTableName, columns.ToTypedArray(typeof(ConnectionSettings5)));
		}

		/// <summary>
		/// Rebuilds the five fixed result columns on each call, without the cached field, and
		/// appends the caller's columns in order; a null argument gives just the five.
		/// </summary>
		public ConnectionSettings5[] BuildResultColumns(ConnectionSettings5[] extraColumns)
		{
			RecordList2<ConnectionSettings5> columns = new RecordList2<ConnectionSettings5>();
				
			columns.Add(new ConnectionSettings5(0, null, null, "LastResultInfo", "Success", 3, 1, 1, 0, false, false, false, true, false, false, false, null, null, null));
			
			columns.Add(new ConnectionSettings5(1, null, null, "LastResultInfo", "ErrorStatusCode", 16, 10, 10, 0, false, false, false, true, false, false, false, null, null, null));
			
			columns.Add(new ConnectionSettings5(2, null, null, "LastResultInfo", "ErrorMessage", 16, 2000, 2000, 0, false, false, false, true, false, false, false, null, null, null));
			
			columns.Add(new ConnectionSettings5(3, null, null, "LastResultInfo", "ErrorDescription", 16, 2000, 2000, 0, false, false, false, true, false, false, false, null, null, null));
			
			columns.Add(new ConnectionSettings5(4, null, null, "LastResultInfo", "AffectedRows", 11, 10, 11, 0, false, false, false, true, false, false, false, null, null, null));
			
			if (extraColumns != null) {
				foreach (ConnectionSettings5 cts in extraColumns) {
					columns.Add(cts);
				}
			}

			ConnectionSettings5[] ctss = columns.ToTypedArray(typeof(ConnectionSettings5));

			return ctss;
		}

		/// <summary>
		/// Because CreateTable skips a table that already exists, extraColumns have no effect once
		/// LastResultInfo has been created.
		/// </summary>
		public void WriteResultInfo(ConnectionSettings5[] extraColumns)
		{
			this.CreateTableByName("LastResultInfo", this.BuildResultColumns(extraColumns));
		}

		public bool TableExistsByName(string name)
		{
			bool ex = TableExists(QualifiedName.Begin(name).U());
			
			return ex;
		}

		/// <summary>
		/// Any exception from the metadata call, and a null or empty column list, both count as the
		/// table not existing.
		/// </summary>
		public bool TableExists(QualifiedName table)
		{
			TableTarget co = ResolveTarget(table);
			
			ConnectionSettings5[] columns;
			
			try {
				columns = co.Connection.GetColumns(co.Table.GetCatalog(), co.Table.GetSchema(), co.Table.GetName(), null);
			} catch (System.Exception) {
				return false;
			}

			if ((columns != null) && (columns.Length > 0))
			{
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// For a BulkStore, a cached table that is not found is silently ignored. For other
		/// connections, DROP TABLE is run on the bracketed name, and failures are logged and
		/// rethrown.
		/// </summary>
		public void DropTable(QualifiedName table)
		{
			context.GetEventLog().a(3, LogEntry.SqlBulkLog, "Drop BulkRows table:" + table.GetQualifiedName());

			TableTarget target = ResolveTarget(table);
			
			if (target.Connection is BulkStore) {
				BulkStore cache = (BulkStore)target.Connection;
				CachedTable cb = cache.ht(target.Table);
				
				if (cb != null) {
					cache.l(cb);
				}
			} else {
				string cts = "DROP TABLE " + FormatTableName(target);

				ResultSet ir = null;
				
				EvdeFenStatement r = null;
				
				try {
					r = target.Connection.CreateTableHandle(new NamedItem(ParsedStatement.ParseSingle(cts), 1));
					
					ir = target.Connection.CreateTable(r, null, 0);
				} catch (System.Exception ex) {
					context.GetEventLog().a(3, LogEntry.SqlBulkLog, ExceptionFormatter.T(ex));
					throw;
				} finally {
					if (ir != null) {
						ir.RP();
					}
					if (r != null) {
						r.wh();
					}
				}				
			}
		}

		public void ClearState()
		{
		}

		/// <summary>
		/// Returns a wrapper only when the resolved connection is an IRowFinder; it first copies
		/// the result-info columns from the session's manager into the cached table when it has
		/// none. Other connections get null, and any exception inside becomes a DetailedException.
		/// </summary>
		public bpC CreateTableWrapper()
		{
			try {
				TableTarget target = ResolveTarget(BulkRowsTableManager.ResultInfoTableName);

				if (target.Connection is IRowFinder) {
					
					CachedTable cb = ((BulkStore)target.Connection).U(BulkRowsTableManager.ResultInfoTableName, true);
					
					if (cb.x() == null) // no column definition
					{
						BulkRowsTableManager manager = this.context.GetSessionInfo();
						RecordList2<ConnectionSettings5> columns = manager.GetResultInfoColumns();
						int count = columns.Length();
						for (int i = 0; i < count; i++) {
							cb.Y(columns.GetAt(i));
						}
					}
					
					return new bpC(cb);
				}
			} catch (System.Exception ex) {
                throw new DetailedException("", StringUtil.xB(ex), ex);
			}
			
			return null;
		}

		#region Utils

		/// <summary>
		/// Outcome of ResolveTarget: the chosen connection, the qualified name with any suffix
		/// removed, and that name's qualified string form.
		/// </summary>
		private sealed class TableTarget
		{
			public readonly IStatementBuilder Connection;
			
			public readonly QualifiedName Table;

			public readonly string TableKey;
			
			public TableTarget(IStatementBuilder connection, QualifiedName baseTableName, string tableName)
			{
				this.Connection = connection;
				this.Table = baseTableName;
				this.TableKey = tableName;
			}
		}

		/// <summary>
		/// Only the text after the last # is examined. A suffix that passes the CACHE check, as in
		/// Orders#CACHE, gives table Orders on the context's command handle. A TEMP suffix is
		/// stripped but keeps the default store from the table metadata. Any other suffix leaves
		/// the full name, # included, on the default store.
		/// </summary>
		private TableTarget ResolveTarget(QualifiedName table)
		{
		    string tableName = table.GetName();

			int pos = tableName.LastIndexOf("#");
			
			IStatementBuilder connection = null;
			
			if (pos > -1)
			{
				string suffix = StringSlicer.j(tableName, pos + 1);
				
				if (StringUtil.tN(suffix, "TEMP")) {
					tableName = StringSlicer.g(tableName, 0, pos);
				}
				else if (StringUtil.tA(suffix, "CACHE")) {
					
					connection = context.GetCommandHandle(false);
					
					tableName = StringSlicer.g(tableName, 0, pos);
				}
			}

			if (connection == null) {
				connection = context.GetTableMetadata().GetStore();
			}

			// Catalog and schema are taken unchanged from the input; only the name part is
			// replaced.
			QualifiedName cName = QualifiedName.BeginWithParts(table.GetCatalog(), table.GetSchema(), tableName).U();
			
			string tName = cName.GetQualifiedName();

			TableTarget r = new TableTarget(connection, cName, tName);
			
			return r;
		}

		/// <summary>
		/// Requires target.Connection to implement IRowFinder. In both branches, every column name
		/// of the record is passed to b.U before the value list is created from b.v(), and each
		/// value is then set at the position b.j returns for its name.
		/// </summary>
		private void InsertIntoCache(TableTarget target, AttributeCollection2 record)
		{
			IRowFinder finder = (IRowFinder)target.Connection;
			
			CachedTable b = finder.ht(target.Table);
			
			if (b == null) {
				throw new DetailedException("", ErrorFactory5.q("The table [{0}] does not exist.", target.Table.GetName()));
			}

			if (record.OJ()) {
				// In this branch the record supplies a map from column name to index, and values
				// are read by that index; the other branch reads them by column name.
				Hashtable positions = record.OM();

				foreach (object key in positions.Keys) {
					b.U((string) key);
				}

				TypeMappingList values = new TypeMappingList(b.v());
				values.j(b.v());

				foreach (object key in positions.Keys) {
					string colName = (string) key;

					int position = b.j(colName);
                 
					values.C(position, record.Lf((int) positions[key]));
				}
			
				b.H(values);
			}
			else {
				/**
				 * Use columns describe row.
				 * Get the cache row define.
				 */
				string[] columns = record.Ot();

				foreach (string cln in columns) {
					b.U(cln);
				}
				
				TypeMappingList values = new TypeMappingList(b.v());
				values.j(b.v());

				foreach (string cln in columns) {
					
					int position = b.j(cln);

					values.C(position, record.Lf(cln));
				}
				
				b.H(values);

			}
		}

		/// <summary>
		/// Passes square brackets to BuildQualifiedName for all the SQL text built in this class.
		/// </summary>
		private static string FormatTableName(TableTarget target)
		{
			return target.Table.BuildQualifiedName('[', ']');
		}

		/// <summary>
		/// For code 3, the value "1" and values passing StringSlicer.I against y, yes, true or T
		/// return true, and anything else returns false. Other codes return the string itself, and
		/// timeZone is not consulted.
		/// </summary>
		private object ConvertValue(string value, int ctype, int timeZone)
		{
			int bType = ctype;

			if (bType == 3) {
				if (value.Equals("1") || StringSlicer.I(value, "y") || StringSlicer.I(value, "yes") || StringSlicer.I(value, "true") || StringSlicer.I(value, "T")) {
					return true;
				}
				else {
					return false;
				}
			}
			else {
				return value;
			}
		}

		#endregion
	}
}
