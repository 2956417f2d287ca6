/*
 * Runs one parsed statement for a request and hands the result to a subclass. Accept first pulls
 * the connection, query and parameters out of the request context and runs the OnBeforeExecute
 * hook. It then creates any referenced table that ReplicationTableHelper reports missing, and
 * finally executes the query and passes the result to ProcessResult. Subclasses pick
 * ProcessResultSet, which streams rows into the request output, or ProcessAffectedRows. Failures
 * are rethrown as DetailedException tagged Core, and the result and statement handle are released
 * in finally blocks.
 */
using System;

namespace DataProvider {
	internal abstract class QueryExecutorBase : IIdentified {
		protected internal RequestContext context;
		protected internal ConnectionContext connection;
		protected internal ParsedStatement query;
		protected internal TypedValueList parameters;
		protected internal IStatementBuilder statement;
		protected internal CachedSchemaProvider metadataClient;
		protected internal abstract void ProcessResult(ResultSet result);
		public string GetIdentifier() {
			string result = null;
			return result;
		}
		/// <summary>
		/// Order matters: the later steps read the fields that InitializeContext sets, and tables
		/// must exist before the query runs.
		/// </summary>
		public void Accept(RequestContext requestContext) {
			InitializeContext(requestContext);
			OnBeforeExecute();
			ProcessRows();
			EvdeFenStatement handle = null;
			ResultSet result = null;
			try {
				NamedItem item = new NamedItem(query, 1);
				handle = statement.CreateTableHandle(item);
				result = statement.CreateTable(handle, parameters, 0);
				ProcessResult(result);
			} catch (Exception ex) {
				throw new DetailedException("Core", StringUtil.xB(ex), ex);
			} finally {
				// The result is released before its handle, and errors from either release are
				// swallowed so they never replace an exception already leaving the try.
				if (result != null) {
					try {
						result.RP();
					} catch (Exception) {
					}
				}
				if (handle != null) {
					try {
						handle.wh();
					} catch (Exception) {
					}
				}
			}
		}
		protected internal virtual void OnBeforeExecute() {
		}
		protected internal void InitializeContext(RequestContext requestContext) {
			context = requestContext;
			// Direct casts: a value of another type under these keys throws InvalidCastException
			// before any work is done.
			connection = (ConnectionContext) requestContext.Lk("connection");
			query = (ParsedStatement) requestContext.Lk("query");
			parameters = (TypedValueList) requestContext.Lk("parameters");
			metadataClient = new CachedSchemaProvider(connection, null);
			try {
				statement = connection.GetCommandHandle(false);
			} catch (Exception ex) {
				throw new DetailedException("Core", StringUtil.xB(ex), ex);
			}
		}
		protected internal void ProcessRows() {
			ColumnSchemaRow node = query.GetNode();
			// A DerivedTable may name several tables, and each one is checked; any other node
			// yields one table from GX.
			if (node is DerivedTable) {
				ItemList2<QualifiedName> tables = ((DerivedTable) node).r();
				foreach (QualifiedName table in tables) {
					EnsureTableExists(table);
				}
			} else {
				EnsureTableExists(node.GX());
			}
		}
		protected internal void ProcessResultSet(ResultSet result) {
			if (result == null) {
				return;
			}
			ConnectionSettings5[] columns = result.Rc();
			if (columns == null) {
				return;
			}
			// Ordinals are keyed by lower-cased column name, e.g. columns Id and Name map id to 0
			// and name to 1.
			CookieJar ordinals = new CookieJar();
			for (int i = 0; i < columns.Length; i++) {
				string name = columns[i].GetUnitName().ToLower();
				ordinals.U(name, (object) i);
			}
			AttributeCollection2 output = context.OV();
			output.Ne(true);
			while (result.Ri()) {
				TypeMappingList row = new TypeMappingList(ordinals.d());
				row.j(ordinals.d());
				output.ND(ordinals);
				for (int i = 0; i < columns.Length; i++) {
					// Every value is read through eP with 16 and cast to string, and Oh is called
					// after each row is added to the output.
					string value = (string) result.eP(i, 16);
					row.C(i, value);
				}
				output.NR(row);
				context.Oh();
			}
		}
		protected internal void ProcessAffectedRows(ResultSet result) {
			if (result != null) {
				int affected = result.RS();
				// The count is stored as text, e.g. 3 becomes "3".
				context.hS("@affectedrows", string.Concat(affected));
				context.Oh();
			}
		}
		private void EnsureTableExists(QualifiedName table) {
			// An existing table is left alone; only a missing one is created from metadata.
			if (ReplicationTableHelper.TableExists(statement, table)) {
				return;
			}
			EvdeFenStatement handle = null;
			ResultSet result = null;
			try {
				// Column metadata comes through the cached schema provider for the connection's
				// server and database names, with no column filter.
				ConnectionSettings5[] columns = metadataClient.GetColumns(connection.GetServerName(), connection.GetDatabaseName(), table.GetName(), null);
				ParsedStatement create = ParsedStatement.ParseSingle(BuildCreateTableSql(table, columns));
				handle = statement.CreateTableHandle(new NamedItem(create, 1));
				result = statement.CreateTable(handle, null, 0);
			} catch (Exception ex) {
				throw new DetailedException("Core", StringUtil.xB(ex), ex);
			} finally {
				if (result != null) {
					try {
						result.RP();
					} catch (Exception) {
					}
				}
				if (handle != null) {
					try {
						handle.wh();
					} catch (Exception) {
					}
				}
			}
		}
		private static string BuildCreateTableSql(QualifiedName table, ConnectionSettings5[] columns) {
			IdentifierFormatter formatter = IdentifierFormatter.I();
			formatter.I(new InsertBuilder((SqlDialect) null));
			formatter.r(table);
			ItemList2<ColumnSpec3> specs = new ItemList2<ColumnSpec3>();
			for (int i = 0; i < columns.Length; i++) {
				ConnectionSettings5 column = columns[i];
				ColumnSpec3 spec = new ColumnSpec3();
				spec.Label = column.GetPassword();
				spec.Alias = string.Concat(column.GetRetryCount());
				spec.DefaultValue = string.Concat(column.GetPoolSize());
				spec.SqlType = SqlTypeMapper.TypeNameFromCode(column.GetPort());
				spec.Unsigned = column.AllowBatch();
				spec.Nullable = column.TrackChanges();
				specs.Add(spec);
			}
			formatter.s(specs);
			string sql = formatter.j();
			return sql;
		}
	}
}
