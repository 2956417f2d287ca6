/*
 * Reads changed rows from database tables with flashback version queries (VERSIONS BETWEEN SCN)
 * and hands them to the sync pipeline. FlashbackReaderBase keeps a per-table TableState cache
 * keyed by the quoted table name. The first lookup of a table checks DBA_FLASHBACK_ARCHIVE_TABLES
 * to see whether the table is enabled, then loads the table's minimum and maximum
 * versions_startscn. CreateReader maps the session's requested columns to metadata and may raise
 * MinScn from a bound "version" parameter. It then runs the subclass's BuildQuery SQL and drops
 * the cached state, so the next read reloads it. ActiveRowsReader emits an active flag and start
 * time, and DeletedRowsReader emits a deleted flag.
 */
using System;

namespace QueryEngine {
	internal abstract class FlashbackReaderBase : ICdcSource {
		/// <summary>
		/// Used for column metadata, for running the generated and lookup queries, and for logging.
		/// </summary>
		private RealDbConnectionBase connection;

		/// <summary>
		/// Entries are created by GetTableState and removed after each CreateReader or by
		/// ForgetTable.
		/// </summary>
		private TypedList<TableState> tableStates = new TypedList<TableState>();

		public FlashbackReaderBase(RealDbConnectionBase connection) {
			this.connection = connection;
		}

		/// <summary>
		/// Receives the state whose MinScn and MaxScn bound the version range, plus the selected
		/// columns; the returned SQL replaces the session's query text.
		/// </summary>
		protected internal abstract string BuildQuery(TableState state, ColumnMetadata[] columns);

		public void NoOpHandler(object sender, object args) {
		}

		/// <summary>
		/// MinScn and MaxScn stay 0 when the range lookup fails or returns nulls; IsEnabled stays
		/// false unless the archive check matches.
		/// </summary>
		public sealed class TableState {
			public string TableName;

			public long MinScn;

			public long MaxScn;

			public bool IsEnabled = false;
		}

		/// <summary>
		/// Returns the cached MinScn as text; the first call for a table triggers both database
		/// lookups in GetTableState.
		/// </summary>
		public string GetMinVersion(string catalog, string schema, string table) {
			return StringUtil.LongToString(GetTableState(catalog, schema, table).MinScn);
		}

		public string GetMaxVersion(string catalog, string schema, string table) {
			return StringUtil.LongToString(GetTableState(catalog, schema, table).MaxScn);
		}

		/// <summary>
		/// Matches the "version" alias both BuildQuery implementations give versions_startscn, and
		/// the name CreateReader searches for in the having condition.
		/// </summary>
		public string GetVersionColumnName(string catalog, string schema, string table) {
			return "version";
		}

		public virtual DbConnection2 CreateReader(ConnectionHandle handle, DataValueCollection parameters) {
			DbConnection2 reader = null;
			ColumnMetadata[] allColumns = null;
			// If any link from handle to query block is null, no query runs, and a
			// SyncColumnMapper over a null reader and null columns is returned.
			if (handle != null && handle.GetContext() != null && handle.GetContext().GetSession() != null && handle.GetContext().GetSession().GetQueryBlock() != null) {
				QueryField table = handle.GetContext().GetSession().GetQueryBlock().GetPrimaryField();
				// The field's schema, table and column names fill the catalog, schema and table
				// slots of the cache key, in that order.
				TableState state = GetTableState(table.GetSchemaName(), table.GetTableName(), table.GetColumnName());
				if (state != null && state.IsEnabled) {
					allColumns = connection.GetColumns(table.GetSchemaName(), table.GetTableName(), table.GetColumnName());
					ColumnList<ColumnBase> columns = handle.GetContext().GetSession().GetQueryBlock().GetTableSources();
					ColumnMetadata[] selectedColumns = new ColumnMetadata[columns.Count()];
					for (int i = 0; i < columns.Count(); i++) {
						ColumnBase column = columns.GetItem(i);
						// A ColumnProjection entry is accepted only as the sole entry; it then
						// replaces the whole selection with every column of the table.
						if (column is ColumnProjection) {
							if (columns.Count() > 1) {
								throw new SinkException("OracleFlashback", "Cannot support replicating both wildcard column and general columns, table: " + table.GetQualifiedName());
							}

							selectedColumns = allColumns;
							break;
						}

						// Matching is by display name; an unmatched name leaves its slot null, and
						// if several columns match, the last one is kept.
						ColumnMetadata[] candidates = allColumns;
						foreach (ColumnMetadata metadata in candidates) {
							if (StringUtil.AreEqual(metadata.GetDisplayName(), column.GetName())) {
								selectedColumns[i] = metadata;
							}
						}
					}

					// A bound "version" value raises the lower bound, for example "1500" gives
					// MinScn 1500; a value that does not parse keeps the current MinScn.
					Expression condition = handle.GetContext().GetSession().GetQueryBlock().GetHavingCondition();
					if (condition != null) {
						DataValue value = ColumnBinder.FindValue(parameters, (ColumnRef)ColumnBinder.FindReference(condition, "version", false));
						state.MinScn = StringUtil.ParseLong(value.ToText(), state.MinScn);
					}

					string query = BuildQuery(state, selectedColumns);
					// Swapping the context makes ExecuteQuery run the generated flashback SQL
					// instead of the caller's query.
					handle.SetContext(new SessionContext(SqlText.Create(query), 1));
				} else {
					throw new SinkException("OracleFlashBack", "The feature is disabled");
				}

				reader = connection.ExecuteQuery(handle, null, 0);
				// Removing the state after execution makes the next read re-check the enabled flag
				// and reload the version range.
				RemoveTableState(table.GetSchemaName(), table.GetTableName(), table.GetColumnName());
			}

			return new SyncColumnMapper(reader, allColumns);
		}

		/// <summary>
		/// With min 100 and max 200: null gives SecondaryIsolation, "150" gives SecondaryIsolation,
		/// while "99", "200" or unparsable text (-1) give DefaultIsolation.
		/// </summary>
		public int GetVersionState(string catalog, string schema, string table, object version) {
			if (version == null) {
				return RealDbConnectionBase.SecondaryIsolation;
			}

			// Each GetTableState call scans the cache, and the first one may create the entry by
			// querying the database.
			long minVersion = GetTableState(catalog, schema, table).MinScn;
			long maxVersion = GetTableState(catalog, schema, table).MaxScn;
			long current = StringUtil.ParseLong((string)version, -1L);
			if (current < minVersion || current >= maxVersion) {
				return RealDbConnectionBase.DefaultIsolation;
			}

			if (current == maxVersion) {
				return RealDbConnectionBase.TertiaryIsolation;
			}

			return RealDbConnectionBase.SecondaryIsolation;
		}

		/// <summary>
		/// The version argument is ignored; only the cached state is dropped.
		/// </summary>
		public void ForgetTable(string catalog, string schema, string table, object version) {
			RemoveTableState(catalog, schema, table);
		}

		public bool SupportsParallelRead() {
			return false;
		}

		public bool SupportsDeleteTracking() {
			return false;
		}

		public bool SupportsVersions() {
			return true;
		}

		public void Release() {
		}

		//TableState lookup for table data
		private TableState GetTableState(string catalog, string schema, string table) {
			// This is a linear scan by exact quoted name, for example "HR"."EMP" for schema HR and
			// table EMP.
			string text = QuoteTableName(catalog, schema, table);
			if (tableStates != null && tableStates.CountItems() > 0) {
				int num = 0;
				while (num < tableStates.CountItems()) {
					if (StringUtil.AreEqual(tableStates.GetAt(num).TableName, text)) {
						return tableStates.GetAt(num);
					}

					num++;
				}
			}

			// On a cache miss the enabled check receives the raw table name, while the range query
			// uses the quoted name.
			TableState state = new TableState();
			state.TableName = text;
			state.IsEnabled = IsFlashbackEnabled(table);
			LoadVersionRange(state);
			tableStates.Add(state);
			return state;
		}

		//CHECK IF FEATURE IS ENABLED - feature must be enabled in order to begin capturing data
		private bool IsFlashbackEnabled(string table) {
			DbConnection2 reader = null;
			ConnectionHandle handle = null;
			string value = "";
			try {
				// The table name and the status text are passed as parameters @p1 and @p2 rather
				// than embedded in the SQL.
				DataValueCollection pars = new DataValueCollection();
				pars.Add(new DataValue("@p1", 16, (object)table));
				pars.Add(new DataValue("@p2", 16, (object)"ENABLED"));
				LeafExpression left = new LeafExpression(new ResultColumn("TABLE_NAME"), AtomKind.Equal, new ColumnRef("@p1"));
				LeafExpression right = new LeafExpression(new ResultColumn("STATUS"), AtomKind.Equal, new ColumnRef("@p2"));
				BinaryExpression where = new BinaryExpression(left, Connective.And, right);
				ColumnList<ColumnBase> columns = new ColumnList<ColumnBase>();
				columns.Add(new ResultColumn("TABLE_NAME", "TABLE_NAME", null));
				QueryBlock block = new QueryBlock(null);
				block.SetPrimaryField(new QueryField("", "", "DBA_FLASHBACK_ARCHIVE_TABLES"));
				block.SetTableSources(columns);
				block.AddCondition(where);
				FormulaPrinter printer = FormulaPrinter.Create();
				printer.Write(block);
				handle = connection.CreateQueryExecutor(new SessionContext(SqlText.Create(printer.GetText()), 1));
				reader = connection.ExecuteQuery(handle, pars, 0);
				// Only the first column of the first row is read.
				if (reader.HasRows()) {
					value = (string)reader.GetValueConverted(0, 16);
				}
			} catch (Exception ex) {
				// Errors are logged at level 2 and not rethrown, so a failed lookup is not
				// reported to the caller.
				connection.LogInfo(StringUtil.GetErrorMessage(ex), 2);
			} finally {
				// Reader and handle are closed separately, and close errors are ignored, so a
				// failing close never skips the other one.
				if (reader != null) {
					try {
						reader.Close();
					} catch (Exception) {
					}
				}

				if (handle != null) {
					try {
						handle.Close();
					} catch (Exception) {
					}
				}
			}

			// The table counts as enabled only when the returned TABLE_NAME equals the name
			// exactly as it was passed in.
			return StringUtil.AreEqual(value, table);
		}

		//GET MIN AND MAX VERSIONS FROM REAL-TIME TABLE -  SELECT MIN(VERSIONS_STARTSCN) AS MINIMUM_VERSION, MAX(VERSIONS_STARTSCN) AS CURRENT_VERSION FROM F_TABLE_NAME VERSIONS BETWEEN SCN MINVALUE AND MAXVALUE;
		private void LoadVersionRange(TableState state) {
			DbConnection2 reader = null;
			ConnectionHandle handle = null;
			try {
				TextBuilder sql = new TextBuilder();
				sql.Append("SELECT MIN(versions_startscn) AS MINIMUM_VERSION, MAX(versions_startscn) AS CURRENT_VERSION FROM ");
				// The quoted name from the state is concatenated into the SQL, so the aggregate
				// spans every stored version of that table.
				sql.Append(state.TableName);
				sql.Append(" versions between SCN MINVALUE AND MAXVALUE");
				LiteralNode node = new LiteralNode(new TokenReader(sql.ToString()), null);
				FormulaPrinter printer = FormulaPrinter.Create();
				printer.Write(node);
				handle = connection.CreateQueryExecutor(new SessionContext(SqlText.Create(printer.GetText()), 1));
				reader = connection.ExecuteQuery(handle, null, 0);
				// IndexOfColumn returns -1 for a missing alias, and that bound is then left unset.
				ColumnCollection2 resultColumns = new ColumnCollection2(reader.GetColumns());
				int num = resultColumns.IndexOfColumn("MINIMUM_VERSION", null);
				int num2 = resultColumns.IndexOfColumn("CURRENT_VERSION", null);
				if (reader.HasRows()) {
					if (num > -1) {
						// A null aggregate, such as on a table with no versions, leaves the field
						// unchanged, which is 0 for a new state.
						object obj = reader.GetValueConverted(num, 12);
						if (obj != null) {
							state.MinScn = (long)obj;
						}
					}

					if (num2 > -1) {
						object obj2 = reader.GetValueConverted(num2, 12);
						if (obj2 != null) {
							state.MaxScn = (long)obj2;
						}
					}
				}
			} catch (Exception ex) {
				// Failures are logged and swallowed, so the state keeps whatever bounds it already
				// had.
				connection.LogInfo(StringUtil.GetErrorMessage(ex), 2);
			} finally {
				if (reader != null) {
					try {
						reader.Close();
					} catch (Exception) {
					}
				}

				if (handle != null) {
					try {
						handle.Close();
					} catch (Exception) {
					}
				}
			}
		}

		//BUILD TABLE NAME WITH QUOTES
		private string QuoteTableName(string catalog, string schema, string table) {
			TextBuilder sql = new TextBuilder();
			// Empty or null catalog and schema parts are omitted, and embedded double quotes are
			// doubled: schema HR with table MY"T gives "HR"."MY""T".
			if (!StringUtil.IsNullOrEmpty(catalog)) {
				sql.Append("\"").Append(catalog.Replace("\"", "\"\"")).Append("\".");
			}

			if (!StringUtil.IsNullOrEmpty(schema)) {
				sql.Append("\"").Append(schema.Replace("\"", "\"\"")).Append("\".");
			}

			sql.Append("\"").Append(table == null ? null : table.Replace("\"", "\"\"")).Append("\"");
			return sql.ToString();
		}

		// remove entry from data bucket
		private void RemoveTableState(string catalog, string schema, string table) {
			// The key is built the same way as in GetTableState, so it finds the entry that method
			// cached.
			string text = QuoteTableName(catalog, schema, table);
			if (tableStates != null && tableStates.CountItems() > 0) {
				int i = 0;
				while (i < tableStates.CountItems()) {
					if (StringUtil.AreEqual(tableStates.GetAt(i).TableName, text)) {
						tableStates.RemoveAtPosition(i);
					}

					int num = i + 1;
					i = num;
				}
			}
		}
	}

	/// <summary>
	/// Reads current row versions and deletes, and marks each one active or inactive.
	/// </summary>
	internal sealed class ActiveRowsReader : FlashbackReaderBase {
		public ActiveRowsReader(RealDbConnectionBase connection) : base(connection) {
		}

		public override DbConnection2 CreateReader(ConnectionHandle handle, DataValueCollection parameters) {
			// The cast holds because the base CreateReader returns a SyncColumnMapper on every
			// path that does not throw.
			return new SyncColumnResultSet((SyncColumnMapper)base.CreateReader(handle, parameters));
		}

		protected internal override string BuildQuery(TableState state, ColumnMetadata[] columns) {
			TextBuilder sql = new TextBuilder();
			// With MinScn 100, MaxScn 200 and columns ID, NAME, this builds: SELECT
			// versions_startscn AS "version", "ID", "NAME", <active flag>, <start time> FROM
			// "HR"."EMP" VERSIONS BETWEEN SCN 100 AND 200 where ... AND versions_startscn > 100.
			sql.Append("SELECT versions_startscn AS \"").Append("version").Append("\", ");
			for (int i = 0; i < columns.Length; i++) {
				sql.Append("\"").Append(columns[i].GetDisplayName().Replace("\"", "\"\"")).Append("\"");
				if (i < columns.Length - 1) {
					sql.Append(", ");
				}
			}

			sql.Append(", ");
			// Delete versions get 0 and all other operations get 1, so the destination can close
			// rows that were removed.
			sql.Append("CASE versions_operation when 'D' THEN 0 ELSE 1 END AS \"").Append("_cdatasync_active").Append("\", ");
			// The start time is formatted with HH24, a 24-hour clock, before it is converted to UTC.
			sql.Append("TO_UTC_TIMESTAMP_TZ(TO_CHAR(versions_starttime,'yyyy-mm-dd\"T\"HH24:MI:SS')) AS \"").Append("_cdatasync_start")
				.Append("\"");
			sql.Append(" FROM ").Append(state.TableName).Append(" VERSIONS BETWEEN SCN ");
			sql.Append(state.MinScn).Append(" AND ").Append(state.MaxScn);
			// Keeps open-ended, transaction-produced, non-delete versions plus every delete
			// version.
			sql.Append(" where  ((versions_endscn IS NULL AND versions_xid IS NOT NULL AND versions_operation != 'D') or ");
			sql.Append(" (versions_operation = 'D')) ");
			// The strict comparison excludes versions that start exactly at MinScn.
			sql.Append(" AND versions_startscn > ").Append(state.MinScn);
			return sql.ToString();
		}
	}

	/// <summary>
	/// Uses the inherited CreateReader unchanged; its query puts a deleted flag (1 for 'D') before
	/// the data columns and has no start-time column.
	/// </summary>
	internal sealed class DeletedRowsReader : FlashbackReaderBase {
		public DeletedRowsReader(RealDbConnectionBase connection) : base(connection) {
		}

		protected internal override string BuildQuery(TableState state, ColumnMetadata[] columns) {
			TextBuilder sql = new TextBuilder();
			sql.Append("SELECT versions_startscn AS \"").Append("version").Append("\", ");
			// This flag is the inverse of ActiveRowsReader's: deletes give 1 and other operations
			// give 0.
			sql.Append("CASE versions_operation when 'D' THEN 1 ELSE 0 END AS \"").Append("_cdatasync_deleted").Append("\", ");
			for (int i = 0; i < columns.Length; i++) {
				sql.Append("\"").Append(columns[i].GetDisplayName().Replace("\"", "\"\"")).Append("\"");
				if (i < columns.Length - 1) {
					sql.Append(", ");
				}
			}

			sql.Append(" FROM ").Append(state.TableName).Append(" VERSIONS BETWEEN SCN ");
			sql.Append(state.MinScn).Append(" AND ").Append(state.MaxScn);
			// Uses the same row filter as ActiveRowsReader, including the strict lower bound on
			// MinScn.
			sql.Append(" where  ((versions_endscn IS NULL AND versions_xid IS NOT NULL AND versions_operation != 'D') or ");
			sql.Append(" (versions_operation = 'D')) ");
			sql.Append(" AND versions_startscn > ").Append(state.MinScn);
			return sql.ToString();
		}
	}
}
