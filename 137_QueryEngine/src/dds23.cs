/*
 * Reads row changes from SQL Server tables through either change data capture (CdcSourceBase and
 * two query builders) or change tracking (ChangeTrackingSourceBase and two query builders), and
 * adds a Synapse schema provider with its command rewriter. Each change source loads per-table
 * state on first use and caches it under a name built from catalog, schema and table. It then
 * replaces the cursor's request with a query over the change data, bounded by that state, and runs
 * it through the shared DatabaseMetaDataBase context. After the query runs it drops the cached
 * state, so the next fetch reloads it. The sources that emit _cdatasync_start wrap their reader in
 * CdcResultWrapper, which appends a null _cdatasync_end column and, with includeOperation, a
 * _cdatasync_version copy of the position or version column. CheckVersion on each source
 * classifies a caller's stored position against the loaded bounds.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading;
using System.Security.Cryptography;
using System.Data.Odbc;

namespace QueryEngine {
	/// <summary>
	/// Holds the per-table capture cache and the whole fetch flow, and leaves only the SELECT text
	/// to each subclass's BuildSelectQuery. Positions are text of the form 0x followed by hex
	/// digits, produced both by convert(varchar(32), __$start_lsn, 1) in the generated SQL and by
	/// the byte conversion in GetCaptureInfo.
	/// </summary>
	internal abstract class CdcSourceBase : IChangeSource {

		public CdcSourceBase(DatabaseMetaDataBase context) {
			Context = context;
		}

		/// <summary>
		/// Calls sys.sp_cdc_help_change_data_capture only when the qualified name is not cached
		/// yet. Any failure inside the lookup, including a CdcException from GetEndPosition, is
		/// rethrown wrapped as "Get CDC info failed". A table for which the procedure returns no
		/// row ends in the disabled exception after the try block.
		/// </summary>
		public CdcInfo GetCaptureInfo(string catalog, string schema, string table) {
			DataReader reader = null;
			IResultCursor cursor = null;
			
			CdcInfo info = new CdcInfo();
			
			// The key is built from the names exactly as passed in, before the schema adjustment
			// below. Invalidate and GetChanges must therefore use the same spelling to reach the
			// same entry.
			string key = QualifyTableName(catalog, schema, table);

			try {
				if(!captureInfoCache.ContainsKey(key)) {
					// Only a single unambiguous match replaces schema and table with the listed
					// values. With zero or several matches, the caller's values go to the
					// procedure unchanged.
					ITableEntry[] tables = Context.GetTables(catalog, schema, table, new string[] { "table" });

					if(tables != null && tables.Length == 1) {
						//simple tablename do not explicitly have schemaname in them
						schema = tables[0].V();
						table = tables[0].W();
					}

					// The procedure call is rendered through the SQL dialect, and schema and table
					// are bound as the named parameters @source_schema and @source_name rather
					// than written into the statement text.
					ParameterValue procedure = new ParameterValue(null);
					procedure.O("sys.sp_cdc_help_change_data_capture");

					ExecutionContext parameters = new ExecutionContext();
					parameters.Add(new IParameterItem("@source_schema", schema));
					parameters.Add(new IParameterItem("@source_name", table));

					SqlDialect dialect = SqlDialect.U();
					dialect.n(procedure);

					// The cursor and reader opened here are released in the finally block, whether
					// the lookup succeeds or throws.
					cursor = Context.oG(new DbRequest(CommandParameter.A(dialect.C()), 4));
					reader = Context.lu(cursor, parameters, 0);

					// Columns are located by name. Each field below is read only when its index is
					// zero or more and its value is not null, so an absent column simply leaves
					// that part of the info unset.
					ColumnMetadataCollection columns = new ColumnMetadataCollection(reader.GetColumns());
					int startIndex = columns.IndexOfColumnByName("start_lsn", null);
					int endIndex = columns.IndexOfColumnByName("end_lsn", null);
					int instanceIndex = columns.IndexOfColumnByName("capture_instance", null);
					int indexColumnsIndex = columns.IndexOfColumnByName("index_column_list", null);

					// Only the first row of the help procedure is read; when it returns no rows
					// nothing is cached and the lookup below reports the feature disabled.
					if(reader.HasRows()) {
						info.g(true);

						if(instanceIndex >= 0 && reader.GetValue(instanceIndex) != null) {
							info.L((string)reader.GetValue(instanceIndex));
						}

						// The binary LSN is turned to text by StringUtil.wb, upper-cased and given
						// a 0x prefix, which is the form CheckVersion compares and
						// ValidatePosition accepts.
						if(startIndex >= 0 && reader.GetValue(startIndex) != null) {
							info.p("0x" + StringUtil.wb((byte[])reader.GetValue(startIndex)).ToUpper());
						}

						if(endIndex >= 0 && reader.GetValue(endIndex) != null) {
							info.F("0x" + StringUtil.wb((byte[])reader.GetValue(endIndex)).ToUpper());
						} else {
							info.F(GetEndPosition(info.B(), info.L()));
						}

						// The comma-separated index column list is kept and later drives per-key
						// deduplication in the subclass queries.
						if(indexColumnsIndex >= 0 && reader.GetValue(indexColumnsIndex) != null) {
							info.I(StringUtil.wo((string)reader.GetValue(indexColumnsIndex), ","));
						}

						// Only a populated row is cached, so a table without capture is queried
						// again on every call.
						captureInfoCache.R(key, info);
					}
				}
			} catch(System.Exception ex) {
				throw new CdcException("SQLServerCDC", "Get CDC info failed", ex);
			} finally {
				if(reader != null) {
					reader.Close();
				}
				if(cursor != null) {
					cursor.Reset();
				}
			}

			// This check sits outside the try so that the disabled error is not rewrapped as a
			// failed lookup.
			if(!captureInfoCache.ContainsKey(key)) {
				throw new CdcException("SQLServerCDC", "The CDC feature is disabled");
			}
			CdcInfo result = (CdcInfo) captureInfoCache.U(key);

			return result;
		}

		/// <summary>
		/// Returns null when the cursor has no table chain. Otherwise the table's capture info must
		/// report enabled through info.A(), or the disabled exception is thrown. The original
		/// select is swapped for a change-table query built by the subclass, executed, and the
		/// cache entry is then removed so each fetch starts from a fresh procedure call.
		/// </summary>
		public virtual DataReader GetChanges(IResultCursor cursor, ExecutionContext parameters) {
			DataReader result = null;
			if(cursor != null && cursor.GetTable()  != null && cursor.GetTable().C() != null && cursor.GetTable().C().S() != null) {
				TableInfo table = cursor.GetTable().C().S().fu();
				CdcInfo info = GetCaptureInfo(table.I(), table.V(), table.A());

				if(info != null && info.A()) {
					ItemList<string> columnNames = null;
					// Requested column names are gathered in select-list order. The subclass emits
					// them in that same order after its leading position column.
					NodeList<Expression> columns = cursor.GetTable().C().S().fJ();
					if(columns != null && columns.fv() > 0) {
						columnNames = new ItemList<string>(columns.fv());
						IExpressionEnumerator<Expression> enumerator = columns.fr();
						try {
							while(enumerator.MoveNext()) {
								Expression column = enumerator.Current;
								columnNames.Add(column.e());
							}
						} finally {
							if(enumerator != null) {
								enumerator.Dispose();
							}
						}
					}

					// A null index list means the subclass returns every change row; a non-empty
					// one makes it keep only the latest row per key.
					ItemList<string> indexColumns = info.V() == null ? null : StringUtil.jt(info.V());

					// When the query filters on the position column, the bound parameter found for
					// that term is passed to info.p before BuildSelectQuery reads the info.
					CaptureFilter filter = cursor.GetTable().C().S().fw();
					if(filter != null) {
						IParameterItem position = DbUtilities.FindMatchingParameter(parameters, DbUtilities.FindFirstMatch(filter, "position", false));
						info.p(position.O());
					}

					string query = BuildSelectQuery(info, columnNames, indexColumns);

					// Replacing the cursor's request means the original select never runs.
					// NormalizeQuery passes the text through the SQL dialect first.
					cursor.SetTable(new DbRequest(CommandParameter.A(NormalizeQuery(query)), 1));
				} else {
					throw new CdcException("SQLServerCDC", "The CDC feature is disabled");
				}

				// Parameters are null because the bounds are written into the query text itself.
				result = Context.lu(cursor, null, 0);
				// The removal runs only after the query succeeds; if Context.lu throws, the entry
				// stays cached.
				RemoveCaptureInfo(QualifyTableName(table.I(), table.V(), table.A()));
			}

			DataReader changes = result;

			return changes;
		}

		/// <summary>
		/// Shared context for every query, table and column lookup. Its e method is applied to each
		/// identifier the subclasses write into SQL.
		/// </summary>
		protected internal DatabaseMetaDataBase Context;
		/// <summary>
		/// Implementations return the complete SELECT over cdc.&lt;instance&gt;_CT. p1 holds the
		/// requested column names and p2 the index columns, or null when there are none.
		/// </summary>
		protected internal abstract string BuildSelectQuery(CdcInfo p0, ItemList<string> p1, ItemList<string> p2);

		public void OnAcknowledged(object sender, object state) {
		}

		/// <summary>
		/// Both version getters go through GetCaptureInfo, so each may run the help procedure and
		/// throws the disabled exception for a table without capture. The minimum is info.L() and
		/// the current value is info.n(), the same pair the subclass queries use as exclusive lower
		/// and inclusive upper bounds.
		/// </summary>
		public string GetMinVersion(string catalog, string schema, string table) {
			string version = GetCaptureInfo(catalog, schema, table).L();
			return version;
		}

		public string GetCurrentVersion(string catalog, string schema, string table) {
			string version = GetCaptureInfo(catalog, schema, table).n();
			return version;
		}

		/// <summary>
		/// Matches the "position" alias that both CDC query builders give the converted
		/// __$start_lsn.
		/// </summary>
		public string GetVersionColumn(string catalog, string schema, string table) {
			string column = "position";
			return column;
		}

		/// <summary>
		/// Forces the next lookup for this table to run the help procedure again.
		/// </summary>
		public void Invalidate(string catalog, string schema, string table, object state) {
			RemoveCaptureInfo(QualifyTableName(catalog, schema, table));
		}

		public bool SupportsTruncate() {
			bool supported = false;
			return supported;
		}

		public bool SupportsBulkCopy() {
			bool supported = false;
			return supported;
		}

		public bool RequiresKeyColumns() {
			bool required = true;
			return required;
		}

		/// <summary>
		/// Keyed by QualifyTableName output. Entries are added only when the help procedure returns
		/// a row, and removed after each successful GetChanges and on Invalidate.
		/// </summary>
		private ConnectionContext3 captureInfoCache = new ConnectionContext3();

		/// <summary>
		/// A null value returns w. A value below the start returns w, a value at or past the end
		/// returns dra, and anything in between returns dqz. All three strings must start with 0x
		/// or the call throws. The comparison is by string order, so only values of equal hex width
		/// order as numbers. Example: start 0x0A, end 0x0F: 0x0C gives dqz, 0x0F gives dra, 0x05
		/// gives w.
		/// </summary>
		public int CheckVersion(string catalog, string schema, string table, object value) {
			if(value == null) {
				return DatabaseMetaDataBase.w;
			} else {
				string start = GetMinVersion(catalog, schema, table);
				string end = GetCurrentVersion(catalog, schema, table);
				string current = (string) value;
				if(current.StartsWith("0x") && start.StartsWith("0x") && end.StartsWith("0x")) {
					int startComparison = start.CompareTo(current);
					if(startComparison >0) {
						return DatabaseMetaDataBase.w;
					} else {
						int endComparison = current.CompareTo(end);
						if(endComparison >= 0) {
							return DatabaseMetaDataBase.dra;
						} else {
							return DatabaseMetaDataBase.dqz;
						}
					}
				} else {
					throw new CdcException("ReplicationCore", "Unsupported status value");
				}
			}
		}

		public void Reset() {
		}

		private void RemoveCaptureInfo(string key) {
			if(captureInfoCache.ContainsKey(key)) {
				captureInfoCache.Remove(key);
			}
		}

		/// <summary>
		/// Each part goes through Context.e and parts are joined with dots. Catalog and schema are
		/// included only when StringUtil.wF returns false for them. The same builder makes cache
		/// keys and, with schema cdc, the change table names.
		/// </summary>
		protected internal string QualifyTableName(string catalog, string schema, string table) {
			SqlBuilder builder = new SqlBuilder();
			if(!StringUtil.wF(catalog)) {
				builder.Py(Context.e(catalog)).Py(".");
			}
			
			if(!StringUtil.wF(schema)) {
				builder.Py(Context.e(schema)).Py(".");
			}

			builder.Py(Context.e(table));

			string name = builder.ToString();
			return name;
		}

		/// <summary>
		/// Reads the highest __$start_lsn recorded in cdc.&lt;instance&gt;_CT. A null maximum,
		/// which is what an empty change table gives, returns defaultPosition. Failures are
		/// rethrown as CdcException, which GetCaptureInfo then wraps again.
		/// </summary>
		private string GetEndPosition(string captureInstance, string defaultPosition) {
			IResultCursor cursor = null;
			DataReader reader = null;
			
			string position = null;
			
			// Catalog is passed as null, so the change table is named only by the cdc schema and
			// the instance name with the _CT suffix.
			string changeTable = QualifyTableName(null, "cdc", captureInstance + "_CT");
			
			try {
				string query = "SELECT max(__$start_lsn) FROM " + changeTable; 
				cursor = Context.oG(new DbRequest(CommandParameter.A(query), 1));
				reader = Context.lu(cursor, new ExecutionContext(), 0);
				if(reader.HasRows() ) {
					if(reader.GetValue(0) != null) {
						position = "0x" + StringUtil.wb((byte[])reader.GetValue(0)).ToUpper();
					} else {
						position = defaultPosition;
					}
				}
			} catch(System.Exception ex) {
				throw new CdcException("SqlServerCDC", "Failed to get the end position", ex);
			} finally {
				if(reader != null) {
					reader.Close();
				}
				if(cursor != null) {
					cursor.Reset();
				}
			}

			string result = position;

			return result;
		}

		/// <summary>
		/// The returned text replaces the cursor's request. It is the query first wrapped by
		/// CommandParameter.A and then processed by the dialect's mt method.
		/// </summary>
		private string NormalizeQuery(string query) {
			SqlDialect dialect = SqlDialect.U();
			string normalized = dialect.mt((CommandParameter.A(query)).U());
			return normalized;
		}

		/// <summary>
		/// Checks the lower bound before it is spliced into a WHERE clause. A value is accepted
		/// when it is 0x with at least one hex digit, or an integer with an optional minus sign, or
		/// when StringUtil.wF accepts it. For example, 0x0000002A00000100 and -5 pass, while 0x
		/// alone or 12abc throws.
		/// </summary>
		protected internal static string ValidatePosition(string position) {
			if(!StringUtil.wF(position) && !Regex.IsMatch(position, "^(0x[0-9A-Fa-f]+|-?[0-9]+)$")) {
				throw new CdcException("SQLServerCDC", "Invalid position value");
			}
			return position;
		}
	}

	/// <summary>
	/// Returns its reader unwrapped; each row carries position and a _cdatasync_deleted bit in
	/// front of the requested columns.
	/// </summary>
	internal sealed class PlainCdcSource : CdcSourceBase {

		public PlainCdcSource(DatabaseMetaDataBase context) : base(context) {
		}

		/// <summary>
		/// Column order is position, _cdatasync_deleted, then the requested columns. Operation 3,
		/// the before-image of an update, is excluded, so an update appears only as its after-image
		/// row 4. Operation 1, a delete, sets the deleted bit to 1. The range is strictly after
		/// info.L() and up to and including info.n().
		/// </summary>
		protected internal override string BuildSelectQuery(CdcInfo info, ItemList<string> columns, ItemList<string> indexColumns) {
			string changeTable = QualifyTableName(null, "cdc", info.B() + "_CT");
			SqlBuilder builder = new SqlBuilder();
			builder.Py("select convert(varchar(32), __$start_lsn, 1) as ").Py("position").Py(", ");
			builder.Py("cast ((CASE __$operation WHEN 1 THEN 1 else 0 END) as BIT) as ").Py("_cdatasync_deleted").Py(", ");
			
			for(int i = 0; i < columns.CountItems(); i++) {
				builder.Py(Context.e(columns.GetAt(i)));
				if(i != columns.CountItems() - 1) {
					builder.Py(", ");
				}
			}
			builder.Py(" from ");

			// ROW_NUMBER per key, ordered newest first by __$start_lsn and then __$command_id,
			// keeps only the last change in range for each key. For example, an insert followed by
			// two updates to one key yields just the final update row.
			if(indexColumns != null && indexColumns.CountItems() > 0) {
				builder.Py("(select *, ROW_NUMBER() over(partition by ");
				for(int j = 0; j < indexColumns.CountItems(); j++) {
					builder.Py(indexColumns.GetAt(j));
					if(j != indexColumns.CountItems() -1) {
						builder.Py(", ");
					}
				}
				builder.Py(" order by __$start_lsn desc, __$command_id desc) as lastIndex from ").Py(changeTable);
				builder.Py(" where __$operation != 3");
				if(!(StringUtil.wF(info.L()))) {
					builder.Py(" and __$start_lsn > ").Py(ValidatePosition(info.L()));
				}
				if(!(StringUtil.wF(info.n()))) {
					builder.Py(" and __$start_lsn <= ").Py(info.n());
					
				}

				builder.Py(") temp where temp.lastIndex = 1");
			} else {
				builder.Py(changeTable);
				builder.Py(" where __$operation != 3");
				if(!(StringUtil.wF(info.L()))) {
					builder.Py(" and __$start_lsn > ").Py(ValidatePosition(info.L()));
				}
				if(!(StringUtil.wF(info.n()))) {
					builder.Py(" and __$start_lsn <= ").Py(info.n());
					
				}
			}

			string query = builder.ToString();

			return query;
		}
	}

	/// <summary>
	/// Adds time and activity columns to each change row and wraps the reader in CdcResultWrapper,
	/// which appends _cdatasync_end and, with includeOperation, _cdatasync_version.
	/// </summary>
	internal sealed class TimedCdcSource : CdcSourceBase {
		private bool includeOperation;

		public TimedCdcSource(DatabaseMetaDataBase context, bool includeOperation) : base(context) {
			this.includeOperation = includeOperation;
		}

		public override DataReader GetChanges(IResultCursor cursor, ExecutionContext parameters) {
			DataReader reader = base.GetChanges(cursor, parameters);
			reader = new CdcResultWrapper(reader, includeOperation);
			DataReader result = reader;
			return result;
		}

		/// <summary>
		/// Column order is position, the requested columns, the optional _cdatasync_operation, then
		/// _cdatasync_active and _cdatasync_start. The CASE maps operation 1 to D, 2 to I, and 3 or
		/// 4 to U, although rows with operation 3 are filtered out below. _cdatasync_active is 0
		/// only for deletes.
		/// </summary>
		protected internal override string BuildSelectQuery(CdcInfo info, ItemList<string> columns, ItemList<string> indexColumns) {
			string changeTable = QualifyTableName(null, "cdc", info.B() + "_CT");
			SqlBuilder builder = new SqlBuilder();
			builder.Py("select convert(varchar(32), __$start_lsn, 1) as ").Py("position").Py(", ");
			for(int i = 0; i < columns.CountItems(); i++) {
				builder.Py(Context.e(columns.GetAt(i)));
				if(i != columns.CountItems() - 1) {
					builder.Py(", ");
				}
			}

			builder.Py(", ");

			if(includeOperation) {
				builder.Py("cast ((CASE __$operation WHEN 1 THEN 'D' WHEN 2 THEN 'I' WHEN 3 THEN 'U' WHEN 4 THEN 'U' END) as VARCHAR) as ").Py("_cdatasync_operation").Py(", ");
			}
			builder.Py("cast ((CASE __$operation WHEN 1 THEN 0 else 1 END) as BIT) as ").Py("_cdatasync_active").Py(", ");
			// The LSN commit time from sys.fn_cdc_map_lsn_to_time is tagged with the server's UTC
			// offset at query time, taken from SYSDATETIMEOFFSET, not the offset in force when the
			// change was made.
			builder.Py("TODATETIMEOFFSET(sys.fn_cdc_map_lsn_to_time([__$start_lsn]), DATEPART(TZOFFSET, SYSDATETIMEOFFSET())) as ").Py("_cdatasync_start");
			
			builder.Py(" from ");

			if(indexColumns != null && indexColumns.CountItems() > 0) {
				builder.Py("(select *, ROW_NUMBER() over(partition by ");
				for(int j = 0; j < indexColumns.CountItems(); j++) {
					builder.Py(indexColumns.GetAt(j));
					if(j != indexColumns.CountItems() - 1) {
						builder.Py(", ");
					}
				}
				builder.Py(" order by __$start_lsn desc, __$command_id desc) as lastIndex");
				builder.Py(" from ").Py(changeTable);
				// This is an inner join, so only change rows whose start LSN has an entry in
				// cdc.lsn_time_mapping are returned.
				builder.Py(" join cdc.lsn_time_mapping on ").Py(changeTable).Py(".[__$start_lsn]").Py(" = ");
				builder.Py("cdc.lsn_time_mapping.start_lsn");

				builder.Py(" where __$operation != 3");
				if(!(StringUtil.wF(info.L()))) {
					builder.Py(" and __$start_lsn > ").Py(ValidatePosition(info.L()));
				}
				if(!(StringUtil.wF(info.n()))) {
					builder.Py(" and __$start_lsn <= ").Py(info.n());
					
				}
				builder.Py(") temp where temp.lastIndex = 1");
			} else {
				builder.Py(changeTable);
				builder.Py(" join cdc.lsn_time_mapping on ").Py(changeTable).Py(".[__$start_lsn]").Py(" = ");
				builder.Py("cdc.lsn_time_mapping.start_lsn ");
				builder.Py("where __$operation != 3");

				if(!(StringUtil.wF(info.L()))) {
					builder.Py(" and __$start_lsn > ").Py(ValidatePosition(info.L()));
				}
				if(!(StringUtil.wF(info.n()))) {
					builder.Py(" and __$start_lsn <= ").Py(info.n());
					
				}
			}

			string query = builder.ToString();

			return query;
		}
	}

	/// <summary>
	/// Presents the inner reader with extra trailing columns. GetColumns must run before GetValue,
	/// GetMappedValue or IsNull on a real column, because it is what builds columnMap. FieldCount
	/// reports 0 until then, and the built definitions are reused on later calls.
	/// </summary>
	internal sealed class CdcResultWrapper : DataReader {

		public CdcResultWrapper(DataReader reader, bool includeOperation) {
			inner = reader;
			endIndex = -1;
			operationIndex = -1;
			versionIndex = -1;
			this.includeOperation = includeOperation;
		}

		public bool Read() {
			bool result = inner.Read();
			return result;
		}

		public bool HasRows() {
			bool result = inner.HasRows();
			return result;
		}

		public bool IsNull(int index) {
			// _cdatasync_end is always reported null without touching the inner reader; every
			// other index is translated through columnMap.
			bool result = index == endIndex || inner.IsNull(columnMap[index]);
			return result;
		}

		public void Close() {
			inner.Close();
		}

		/// <summary>
		/// Catalog, schema and table for the added columns come from the first inner column, so the
		/// inner reader must report at least one column. Example with includeOperation and inner
		/// columns position, id, _cdatasync_operation, _cdatasync_active: six columns result, with
		/// endIndex 4, versionIndex 5, operationIndex 2 and columnMap [0,1,2,3,-1,0]. Index 5 then
		/// reads inner column 0 and index 4 reads null.
		/// </summary>
		public IColumnInfo[] GetColumns() {
			if(columns == null) {
				IColumnInfo[] source = inner.GetColumns();
				string catalog = source[0].mw();
				string schema = source[0].mK();
				string table = source[0].mc();
				string baseTable = source[0].mq();
				
				int columnCount = 0;
				int mapSize = 0;
				if(includeOperation) {
					columnCount = source.Length + 2;
					mapSize = source.Length + 2;
				} else {
					columnCount = source.Length + 1;
					mapSize = source.Length + 1;
				}

				ColumnDefinition3[] result = new ColumnDefinition3[columnCount];
				columnMap = new int[mapSize];

				if(includeOperation) {
					endIndex = source.Length;
					versionIndex = source.Length + 1;
					for(int i = 0; i < source.Length; i++) {
						result[i] = new ColumnDefinition3(i, source[i].mw(), source[i].mK(), source[i].mc(), source[i].mc(), source[i].mf(), source[i].mf(), source[i].mm(), source[i].mX(), source[i].mr(), source[i].mv(), source[i].mG(), false, false, false, true, false, false, false, source[i].Xs(), source[i].Xh(), ColumnMetadata.O(source[i]));
						columnMap[i] = i;
						// If there is already _cdatasync_operation, just update the index to this
						if(StringUtil.Ay(result[i].mf(), "_cdatasync_operation")) {
							operationIndex = i;
							columnMap[operationIndex] = operationIndex;
						} else {
							// Only select out special Position field
							if(StringUtil.Ay(result[i].mf(), "position") || StringUtil.Ay(result[i].mf(), "version")) {
								// If both a position and a version column exist, the later one
								// wins. If neither appears, the entry keeps its default 0 and
								// _cdatasync_version mirrors inner column 0.
								columnMap[versionIndex] = i;
							}
						}
					}
					columnMap[endIndex] = -1;
					result[endIndex] = new ColumnDefinition3(endIndex, catalog, schema, table, baseTable, "_cdatasync_end", "_cdatasync_end", 6, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null); 
					result[versionIndex] = new ColumnDefinition3(columnMap[versionIndex], catalog, schema, table, baseTable, "_cdatasync_version", "_cdatasync_version", 16, 0, 100, 0, 0, false, false, false, true, false, false, false, null, null, null);
					// The operation column found in the loop gets a fresh definition at its own
					// index, so its place in the output does not move.
					result[operationIndex] = new ColumnDefinition3(columnMap[operationIndex], catalog, schema, table, baseTable, "_cdatasync_operation", "_cdatasync_operation", 16, 0, 100, 0, 0, false, false, false, true, false, false, false, null, null, null);
					columns = result;
				} else {
					for(int i = 0; i < source.Length; i++) {
						result[i] = new ColumnDefinition3(i, source[i].mw(), source[i].mK(), source[i].mc(), source[i].mc(), source[i].mf(), source[i].mf(), source[i].mm(), source[i].mX(), source[i].mr(), source[i].mv(), source[i].mG(), false, false, false, true, false, false, false, source[i].Xs(), source[i].Xh(), ColumnMetadata.O(source[i]));
						columnMap[i] = i;
					}
					// Without includeOperation only _cdatasync_end is added. For example, three
					// inner columns give four output columns and a columnMap of [0,1,2,-1].
					endIndex = source.Length;
					columnMap[endIndex] = -1;
					result[endIndex] = new ColumnDefinition3(endIndex, catalog, schema, table, baseTable, "_cdatasync_end", "_cdatasync_end", 6, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null); 
					columns = result;
				}
			}

			IColumnInfo[] all = columns;
			return all;
		}

		public object GetValue(int index) {
			object value = GetMappedValue(index, -99);
			return value;
		}

		/// <summary>
		/// endIndex returns null for any type. Every other index is mapped through columnMap, which
		/// is how _cdatasync_version returns the inner position or version value.
		/// </summary>
		public object GetMappedValue(int index, int type) {
			if(index == endIndex) {
				return null;
			} else {
				object value = inner.GetMappedValue(columnMap[index], type);
				return value;
			}
		}
		public int FieldCount() {
			if(columns != null) {
				return columns.Length;
			} else {
				return 0;
			}
		}
		public int RowCount() {
			int count = inner.RowCount();
			return count;
		}

		public void ApplyFilter(IVisitor2 visitor) {
			inner.ApplyFilter(visitor);
		}

		
		private ColumnDefinition3[] columns;
		private DataReader inner;
		private int endIndex;
		private int operationIndex;
		private int versionIndex;
		private int[] columnMap;
		private bool includeOperation;
	}

	/// <summary>
	/// Holds per-table tracking state (object id and version bounds) in trackedTables, looked up by
	/// bracketed name and loaded on first use. Subclasses supply only BuildQuery.
	/// </summary>
	internal abstract class ChangeTrackingSourceBase : IChangeSource {
		private DatabaseMetaDataBase context;
		/// <summary>
		/// Entries are created by GetTrackedTable. They are removed after each successful
		/// GetChanges, on Invalidate, and when GetChanges finds the table untracked.
		/// </summary>
		private ItemList<ChangeTrackingSourceBase.TrackedTableInfo> trackedTables = new ItemList<ChangeTrackingSourceBase.TrackedTableInfo>();

		public ChangeTrackingSourceBase(DatabaseMetaDataBase context) {
			this.context = context;
		}

		/// <summary>
		/// p1 holds the resolved table columns in requested order, or every table column when a
		/// wildcard was requested.
		/// </summary>
		protected internal abstract string BuildQuery(ChangeTrackingSourceBase.TrackedTableInfo p0, IColumnInfo[] p1);

		public void OnAcknowledged(object sender, object state) {
		}

		/// <summary>
		/// Both version getters may create and load the entry. An untracked table reports 0 for
		/// each, since the long fields start at 0 and LoadVersions then finds no row.
		/// </summary>
		public string GetMinVersion(string catalog, string schema, string table) {
			string version = StringUtil.mx(GetTrackedTable(catalog, schema, table).MinVersion);
			return version;
		}

		public string GetCurrentVersion(string catalog, string schema, string table) {
			string version = StringUtil.mx(GetTrackedTable(catalog, schema, table).CurrentVersion);
			return version;
		}

		/// <summary>
		/// Matches the "version" alias that both change tracking queries give SYS_CHANGE_VERSION.
		/// </summary>
		public string GetVersionColumn(string catalog, string schema, string table) {
			string column = "version";
			return column;
		}

		/// <summary>
		/// The table needs a positive object id from sys.change_tracking_tables. Otherwise its
		/// entry is dropped, so tracking enabled later is picked up, and the call throws. A version
		/// filter on the query replaces MinVersion through StringUtil.At, given the parameter value
		/// and the current MinVersion; MinVersion then becomes the CHANGETABLE starting version.
		/// </summary>
		public virtual DataReader GetChanges(IResultCursor cursor, ExecutionContext parameters) {
			DataReader result = null;
			if(cursor != null && cursor.GetTable() != null && cursor.GetTable().C() != null && cursor.GetTable().C().S() != null) {
				TableInfo table = cursor.GetTable().C().S().fu();
				ChangeTrackingSourceBase.TrackedTableInfo tracked = GetTrackedTable(table.I(), table.V(), table.A());

				if(tracked != null && tracked.ObjectId > 0) {
					CaptureFilter filter = cursor.GetTable().C().S().fw();
					if(filter != null) {
						IParameterItem version = DbUtilities.FindMatchingParameter(parameters, DbUtilities.FindFirstMatch(filter, "version", false));
						tracked.MinVersion = StringUtil.At(version.O(), tracked.MinVersion);
					}

					NodeList<Expression> requested = cursor.GetTable().C().S().fJ();

					IColumnInfo[] available = context.GetColumns(table.I(), table.V(), table.A(), null);
					IColumnInfo[] selected = new IColumnInfo[requested.fv()];

					// Resolves each requested name against the table's columns. A wildcard is
					// allowed only as the sole item and then selects every column; mixing it with
					// names, such as * and id, throws. A name with no match throws, naming the
					// column and the table.
					for(int i = 0; i < requested.fv(); i++) {
						Expression column = requested.A(i);
						if(column is ProjectionClause) {
							if(requested.fv() > 1) {
								throw new CdcException("SQLServerChangeTracking", "Cannot support replicating both wildcard column and general columns, table: " + table.g());
							} else {
								selected = available;
							}
						} else {
							IColumnInfo[] candidates = available;
							// The loop does not stop at a match, so if several candidates match,
							// the last one is kept.
							for(int j = 0; j < candidates.Length; j++) {
								IColumnInfo candidate = candidates[j];
								// A requested name matching no table column is reported as an error.
								if(StringUtil.Ay(candidate.mf(), column.e())) {
									selected[i] = candidate;
								}
							}
							if(selected[i] == null) {
								throw new CdcException("SQLServerChangeTracking", "The `" + column.e()
									+ "` column does not exist in the table " + table.g() + ".");
							}
						}
					}

					string query = BuildQuery(tracked, selected);
					cursor.SetTable(new DbRequest(CommandParameter.A(query), 1));
				} else {
					RemoveTrackedTable(table.I(), table.V(), table.A());
					throw new CdcException("SQLServerCT", "The feature is disabled");
				}

				// Null parameters are passed because the version is written into the query text.
				// The entry is then removed so the next call reloads the bounds.
				result = context.lu(cursor, null, 0);
				RemoveTrackedTable(table.I(), table.V(), table.A());
			}

			DataReader changes = result;
			return changes;
		}

		/// <summary>
		/// A version from MinVersion up to but not including CurrentVersion returns dqz, exactly
		/// CurrentVersion returns dra, and anything older or newer returns w, as does a null value.
		/// For example, with bounds 5 and 10: 7 gives dqz, 10 gives dra, and 3 or 12 gives w.
		/// </summary>
		public int CheckVersion(string catalog, string schema, string table, object value) {
			if(value == null) {
				return DatabaseMetaDataBase.w;
			} else {
				long minVersion = GetTrackedTable(catalog, schema, table).MinVersion;
				long currentVersion = GetTrackedTable(catalog, schema, table).CurrentVersion;
				long version = StringUtil.At((string) value, -1);
				if(version >= minVersion && version < currentVersion) {
					return DatabaseMetaDataBase.dqz;
				} else if(version == currentVersion) {
					return DatabaseMetaDataBase.dra;
				} else {
					return DatabaseMetaDataBase.w;
				}
			}
		}

		public void Invalidate(string catalog, string schema, string table, object state) {
			RemoveTrackedTable(catalog, schema, table);
		}

		public bool SupportsTruncate() {
			bool supported = false;
			return supported;
		}

		public bool SupportsBulkCopy() {
			bool supported = false;
			return supported;
		}

		public bool RequiresKeyColumns() {
			bool required = false;
			return required;
		}

		public void Reset() {
		}

		/// <summary>
		/// Returns the cached entry with a matching bracketed name, or builds one by looking up the
		/// object id and loading the versions. The new entry is added even when the table is not
		/// tracked, in which case ObjectId stays -1.
		/// </summary>
		private ChangeTrackingSourceBase.TrackedTableInfo GetTrackedTable(string catalog, string schema, string table) {
			string name = FormatTableName(catalog, schema, table);

			if(trackedTables != null && trackedTables.CountItems() > 0) {
				for(int i = 0; i < trackedTables.CountItems(); i++) {
					if(StringUtil.Ay(trackedTables.GetAt(i).TableName, name)) {
						return trackedTables.GetAt(i);
					}
				}
			}

			ChangeTrackingSourceBase.TrackedTableInfo info = new ChangeTrackingSourceBase.TrackedTableInfo();
			info.TableName = name;
			info.ObjectId = GetObjectId(new TableInfo(catalog, schema, table));
			LoadVersions(info);

			trackedTables.Add(info);

			ChangeTrackingSourceBase.TrackedTableInfo result = info;
			return result;
		}

		/// <summary>
		/// Returns the object id when the table appears in sys.change_tracking_tables, otherwise
		/// -1. Query errors go to context.W instead of being thrown, and close or reset failures
		/// are ignored, so a failed lookup also leaves -1.
		/// </summary>
		private int GetObjectId(TableInfo table) {
			DataReader reader = null;
			IResultCursor cursor = null;
			int objectId = -1;

			try {
				// The table name is embedded as a string literal inside OBJECT_ID, so
				// EscapeLiteral doubles each single quote first; for example, a'b becomes a''b.
				SqlBuilder builder = new SqlBuilder("SELECT object_id FROM sys.change_tracking_tables WHERE object_id = OBJECT_ID('");
				builder.Py(EscapeLiteral(table.g())).Py("')");
				
				ParameterValue statement = new ParameterValue(null);
				statement.O(builder.ToString());

				SqlDialect dialect = SqlDialect.U();
				dialect.n(statement);
				cursor = context.oG(new DbRequest(CommandParameter.A(dialect.C()), 1));
				reader = context.lu(cursor, new ExecutionContext(), 0);
				if(reader.HasRows()) {
					objectId = (int) reader.GetMappedValue(0, 11);
				}
			} catch(System.Exception ex) {
				context.W(StringUtil.jE(ex), 2);
			} finally {
				if(reader != null) {
					try {
						reader.Close();
					} catch(System.Exception) {
						;
					}
				}
				if(cursor != null) {
					try {
						cursor.Reset();
					} catch(System.Exception) {
						;
					}
				}
			}

			int result = objectId;
			return result;
		}

		private static string EscapeLiteral(string value) {
			return value == null ? null : value.Replace("'", "''");
		}

		private void LoadVersions(ChangeTrackingSourceBase.TrackedTableInfo info) {
			DataReader reader = null;
			IResultCursor cursor = null;
			
			try {
				ExecutionContext parameters = new ExecutionContext();
				parameters.Add(new IParameterItem("@p1", 11, info.ObjectId));
				// The condition compares object_id with the @p1 placeholder, whose value is bound
				// from the ExecutionContext filled just above.
				ComparisonNode condition = new ComparisonNode(new ColumnExpression("object_id"), CompareOp.Equal, new BoolConstant("@p1"));
				
				NodeList<Expression> columns = new NodeList<Expression>();
				columns.Add(new ColumnExpression("min_valid_version", "MINIMUM_VERSION", null));
				columns.Add(new AggregateTerm("CHANGE_TRACKING_CURRENT_VERSION", "CURRENT_VERSION", new NodeList<Expr>()));
				
				JoinStatement statement = new JoinStatement(null);
				statement.KP(new TableInfo("", "sys", "change_tracking_tables"));
				statement.KX(columns);
				statement.Kr(condition);
				
				SqlDialect dialect = SqlDialect.U();
				dialect.n(statement);
				cursor = context.oG(new DbRequest(CommandParameter.A(dialect.C()), 1));
				reader = context.lu(cursor, parameters, 0);
				ColumnMetadataCollection metadata = new ColumnMetadataCollection(reader.GetColumns());
				
				int minIndex = metadata.IndexOfColumnByName("MINIMUM_VERSION", null);
				int currentIndex = metadata.IndexOfColumnByName("CURRENT_VERSION", null);

				if(reader.HasRows()) {
					if(minIndex > -1) {
						object value = reader.GetMappedValue(minIndex, 12);
						if(value != null) {
							info.MinVersion = (long) value;
						}
					}

					if(currentIndex > -1) {
						object value = reader.GetMappedValue(currentIndex, 12);
						if(value != null) {
							info.CurrentVersion = (long) value;
						}
					}
				}
			} catch(System.Exception ex) {
				context.W(StringUtil.jE(ex), 2);
			} finally {
				if(reader != null) {
					try {
						reader.Close();
					} catch(System.Exception) {
						;
					}
				}
				if(cursor != null) {
					try {
						cursor.Reset();
					} catch(System.Exception) {
						;
					}
				}
			}
		}

		/// <summary>
		/// Wraps each part in square brackets without escaping; for example, catalog db, schema dbo
		/// and table t give [db].[dbo].[t]. This name serves both as the list key and as the table
		/// reference inside CHANGETABLE and the join.
		/// </summary>
		private string FormatTableName(string catalog, string schema, string table) {
			SqlBuilder builder = new SqlBuilder();
			
			if(!StringUtil.wF(catalog)) {
				 builder.Py("[").Py(catalog).Py("].");
			}
			
			if(!StringUtil.wF(schema)) {
				builder.Py("[").Py(schema).Py("].");
			}

			builder.Py("[").Py(table).Py("]");

			string name = builder.ToString();
			return name;
		}

		private void RemoveTrackedTable(string catalog, string schema, string table) {
			string name = FormatTableName(catalog, schema, table);

			if(trackedTables != null && trackedTables.CountItems() > 0) {
				for(int i = 0; i < trackedTables.CountItems(); i++) {
					if(StringUtil.Ay(trackedTables.GetAt(i).TableName, name)) {
						trackedTables.DeleteAt(i);
					}
				}
			}
		}

		/// <summary>
		/// ObjectId is -1 for a table without change tracking. MinVersion is the version after
		/// which CHANGETABLE reports changes.
		/// </summary>
		public sealed class TrackedTableInfo {
			public string TableName;
			public int ObjectId;
			public long MinVersion;
			public long CurrentVersion;
		}
	}

	/// <summary>
	/// Returns its reader unwrapped. Each row carries version and a _cdatasync_deleted bit that is
	/// 1 when SYS_CHANGE_OPERATION is D.
	/// </summary>
	internal sealed class ChangeTrackingSource : ChangeTrackingSourceBase {

		public ChangeTrackingSource(DatabaseMetaDataBase context) : base(context) {
		}

		/// <summary>
		/// Columns whose Xy() is true are read from the change set [B] and also form the equality
		/// join to the base table [A]; all other columns come from [A]. CHANGETABLE returns only
		/// the tracked table's primary key columns, so only those can be read from [B]. The LEFT
		/// OUTER JOIN keeps deleted rows, whose [A] columns come back null. For example, with id
		/// marked and name not, the join is ON [A].[id] = [B].[id] and name is read as [A].[name].
		/// </summary>
		protected internal override string BuildQuery(ChangeTrackingSourceBase.TrackedTableInfo table, IColumnInfo[] columns) {
			SqlBuilder joinCondition = new SqlBuilder();
			SqlBuilder query = new SqlBuilder();

			query.Py ("SELECT [B].[SYS_CHANGE_VERSION] AS ").Py("version").Py(", ");
			query.Py ("CAST ((CASE [B].[SYS_CHANGE_OPERATION] WHEN 'D' THEN 1 ELSE 0 END) AS BIT) AS ").Py("_cdatasync_deleted").Py(", ");
			for(int i = 0; i < columns.Length; i++) {
				if(columns[i].Xy()) {
					query.Py("[B].[").Py(columns[i].mf()).Py("], ");
					if(joinCondition.C() > 0) {
						joinCondition.Py(" AND ");
					}
					joinCondition.Py("[A].[").Py(columns[i].mf());
					joinCondition.Py("] = [B].[").Py(columns[i].mf()).Py("]");
				} else {
					query.Py("[A].[").Py(columns[i].mf()).Py("], ");
				}
			}
			query.W(query.C() - 2);
			query.Py (" FROM CHANGETABLE(CHANGES ");
			query.Py (table.TableName).Py(", ").Py (table.MinVersion).Py(") AS [B]");
			query.Py (" LEFT OUTER JOIN ").Py (table.TableName).Py(" AS [A]");
			query.Py (" ON ").Py (joinCondition);

			string result = query.ToString();
			return result;
		}
	}

	/// <summary>
	/// Emits the same _cdatasync_active and _cdatasync_start columns as TimedCdcSource, plus the
	/// optional _cdatasync_operation, and wraps its reader in CdcResultWrapper.
	/// </summary>
	internal sealed class ChangeTrackingCommitSource : ChangeTrackingSourceBase, IChangeSource {
		private bool includeOperation;

		public ChangeTrackingCommitSource(DatabaseMetaDataBase context, bool includeOperation) : base(context) {
			this.includeOperation = includeOperation;
		}

		public override DataReader GetChanges(IResultCursor cursor, ExecutionContext parameters) {
			DataReader reader = base.GetChanges(cursor, parameters);
			reader = new CdcResultWrapper(reader, includeOperation);
			DataReader result = reader;
			return result;
		}

		/// <summary>
		/// The change set is joined to sys.dm_tran_commit_table on SYS_CHANGE_VERSION = commit_ts
		/// to get each change's commit_time, which is emitted as _cdatasync_start with offset 0.
		/// _cdatasync_active is 0 only for deletes. With includeOperation, SYS_CHANGE_OPERATION (I,
		/// U or D) is passed through unchanged as _cdatasync_operation.
		/// </summary>
		protected internal override string BuildQuery(ChangeTrackingSourceBase.TrackedTableInfo table, IColumnInfo[] columns) {
			SqlBuilder joinCondition = new SqlBuilder();
			SqlBuilder query = new SqlBuilder();
			query.Py("SELECT [B].[SYS_CHANGE_VERSION] AS ").Py("version").Py(", ");
			for(int i = 0; i < columns.Length; i++) {
				if(columns[i].Xy()) {
					query.Py("[B].[").Py(columns[i].mf()).Py("], ");
					if(joinCondition.C() > 0) {
						joinCondition.Py(" AND ");
					}
					joinCondition.Py("[A].[").Py(columns[i].mf());
					joinCondition.Py("] = [B].[").Py(columns[i].mf()).Py("]");
				} else {
					query.Py("[A].[").Py(columns[i].mf()).Py("], ");
				}
			}

			query.Py("CAST ((CASE [B].[SYS_CHANGE_OPERATION] WHEN 'D' THEN 0 ELSE 1 END) AS BIT) AS ").Py("_cdatasync_active").Py(", ");
			if(includeOperation) {
				query.Py("[B].[SYS_CHANGE_OPERATION] AS ").Py("_cdatasync_operation").Py(", ");
			}
			query.Py("TODATETIMEOFFSET([B].[commit_time], 0) AS ").Py("_cdatasync_start");

			query.Py(" FROM (SELECT * FROM CHANGETABLE(CHANGES ");
			query.Py(table.TableName).Py(", ").Py(table.MinVersion).Py(") AS [C] JOIN sys.dm_tran_commit_table AS [D] ON [C].[SYS_CHANGE_VERSION] = [D].[commit_ts]) AS [B]");
			query.Py(" LEFT OUTER JOIN ").Py(table.TableName).Py(" AS [A]");
			query.Py(" ON ").Py(joinCondition);

			string result = query.ToString();
			return result;
		}
	}

	internal class SynapseProvider : SqlSchemaProvider {

		public SynapseProvider(IResultSource source) : base(source) {
		}

		public override ConnectionContext GetCapabilities() {
			ConnectionContext capabilities = base.GetCapabilities();
			capabilities.d = false;
			ConnectionContext result = capabilities;
			return result;
		}

		/// <summary>
		/// Counts the incoming columns whose Xy() is true before the base preparation runs. With
		/// more than one, a zero options.N is raised to 1 and a non-zero N is kept. For example,
		/// two such columns with N 0 give N 1, while one such column leaves N at 0.
		/// </summary>
		public override TableAlterResult PrepareSync(DataReader reader, TableInfo table, SyncOptions options) {
			int keyCount = 0;
			IColumnInfo[] columns = reader.GetColumns();
			IColumnInfo column;

			if(columns != null) {
				IColumnInfo[] items = columns;
				for(int i = 0; i < items.Length; i++) {
					column = items[i];
					if(column.Xy()) {
						keyCount++;
					}
				}
			}
			
			if(keyCount > 1) {
				if(options.N == 0) {
					options.N = 1;
				}
			}
			
			TableAlterResult result = base.PrepareSync(reader, table, options);
			return result;
		}

		public override string GetProviderName() {
			string name = "CDATASynapse";
			return name;
		}

		/// <summary>
		/// Supplies SynapseCommandBuilder with both rename flags set to true as the rewriter for
		/// this provider.
		/// </summary>
		protected internal override SchemaRenamingRewriter CreateTypeMapper() {
			SchemaRenamingRewriter rewriter = new SynapseCommandBuilder(this, true, true);
			return rewriter;
		}

		public override string GetSuffix(bool value) {
			string suffix = "";
			return suffix;
		}

		/// <summary>
		/// Returns false whenever StringUtil.wF accepts the value. Otherwise the result is true
		/// when StringUtil.AC matches the value against either of the two marker strings.
		/// </summary>
		public static bool IsSynapse(string value) {
			bool result = !StringUtil.wF(value) && (StringUtil.AC(value, "synapse") || StringUtil.AC(value, "System.Data.CData.AzureSynapse"));
			return result;
		}
	}

	/// <summary>
	/// Rewriter that lets at most one column definition per visited node keep its e flag set.
	/// </summary>
	internal sealed class SynapseCommandBuilder : SchemaRenamingRewriter {

		public SynapseCommandBuilder(DatabaseMetaDataBase context, bool renameSchemas, bool renameTables) : base(context, renameSchemas, renameTables) {
		}

		/// <summary>
		/// Clearing columnSeen at the start of each visited node makes the one-column limit apply
		/// per node rather than across the whole rewrite.
		/// </summary>
		protected override bool VisitNode(DbObject node) {
			columnSeen = false;
			bool result = base.VisitNode(node);
			return result;
		}

		/// <summary>
		/// The first column with e set keeps it and sets columnSeen; later columns in the same node
		/// have e cleared before the base rewrite. For example, columns with e true, true, false
		/// come out true, false, false.
		/// </summary>
		protected override ColumnDefinition Rewrite(ColumnDefinition column) {
			if(column.e) {
				if(columnSeen) {
					column.e = false;
				} else {
					columnSeen = true;
				}
			}
	
			ColumnDefinition result = base.Rewrite(column);
			return result;
		}

		internal static char[] TrimChars;
		private bool columnSeen = false;
	}
}
