/*
 * Reads incremental row changes from SQL Server for replication in two ways: change data capture
 * (CDC) readers query a capture instance's cdc.<instance>_CT table between two log sequence
 * numbers (LSNs), and change tracking readers query CHANGETABLE(CHANGES ...) from a minimum
 * version. In both, ReadChanges looks up per-table position info cached under a quoted table name
 * and takes the resume position from the _cdatasync_checkcolumn parameter in the statement's
 * condition. It then asks the subclass's BuildQuery for SQL, puts that SQL into the caller's
 * statement, runs it and drops the cached entry so the next read reloads it. The timed CDC and
 * commit-time change tracking subclasses add operation, active and time columns and wrap their
 * results in ChangeRowSetAdapter, which appends synthetic end and version columns. ComparePosition
 * sorts a saved position against the table's current start and end into one of three
 * DataAccessBase codes.
 */
using System;

namespace DataProvider
{
	/// <summary>
	/// Shared CDC logic for position lookup, column validation and query substitution; subclasses
	/// supply only the SQL text through BuildQuery.
	/// </summary>
	internal abstract class CdcReaderBase : ChangeSyncStrategy
	{
		/// <summary>
		/// Used for table and column metadata, identifier quoting, and running both the
		/// capture-info queries and the final change query.
		/// </summary>
		protected internal DataAccessBase Connection;

		/// <summary>
		/// Maps the name from BuildTableName to the TableMapping read for that table. The
		/// TableMapping fields hold CDC data under other names: Suffix is the capture instance,
		/// Name the start LSN, Prefix the end LSN, Columns the index column list and Keys the
		/// captured column list.
		/// </summary>
		private CookieJar captureInfoCache = new CookieJar();

		/// <summary>
		/// Receives the mapping, whose Name may already hold the caller's resume LSN, the captured
		/// column names in selection order (null when none were selected), and the index column
		/// names, or null when the capture instance lists none.
		/// </summary>
		protected internal abstract string BuildQuery(TableMapping mapping, RecordList2<string> columns, RecordList2<string> keyColumns);

		public CdcReaderBase(DataAccessBase connection)
		{
			Connection = connection;
		}

		/// <summary>
		/// Returns the cached mapping, first loading it from sys.sp_cdc_help_change_data_capture on
		/// a cache miss. A failure while loading is wrapped as "Get CDC info failed". A table with
		/// no capture instance row is reported as disabled instead.
		/// </summary>
		public TableMapping GetCaptureInfo(string catalog, string schema, string table)
		{
			ResultSet result = null;
			EvdeFenStatement statement = null;
			TableMapping mapping = new TableMapping();
			// The key is built from the names as passed, before GetTables may replace schema and
			// table, so later calls with the same arguments find the same entry.
			string key = BuildTableName(catalog, schema, table);

			try
			{
				if (!captureInfoCache.ContainsKey(key))
				{
					ColumnKey[] tables = Connection.GetTables(catalog, schema, table, new string[] { "table" });
					// When exactly one table matches, its stored schema and table names go to the
					// procedure in place of the caller's spelling; zero or several matches leave
					// the arguments unchanged.
					if (tables != null && tables.Length == 1) {
						schema = tables[0].GetSchema();
						table = tables[0].GetTable();
					}

					// The procedure name goes in as raw text rendered by the formatter, while
					// schema and table are bound as the named parameters @source_schema and
					// @source_name.
					RawStatement procedure = new RawStatement((SqlDialect)null);
					procedure.SetRemainder("sys.sp_cdc_help_change_data_capture");
					TypedValueList parameters = new TypedValueList();
					parameters.Add(new TypedValue("@source_schema", (object)schema));
					parameters.Add(new TypedValue("@source_name", (object)table));
					IdentifierFormatter formatter = IdentifierFormatter.I();
					formatter.q(procedure);
					statement = Connection.CreateTableHandle(new NamedItem(ParsedStatement.ParseSingle(formatter.j()), 4));
					result = Connection.CreateTable(statement, parameters, 0);
					// Each ordinal is -1 when the procedure returns no such column, and every read
					// below checks that and a null value, leaving the matching mapping field
					// unset.
					ColumnInfoCollection columns = new ColumnInfoCollection(result.GetColumns());
					int startLsnIndex = columns.FindOrdinal("start_lsn", null);
					int endLsnIndex = columns.FindOrdinal("end_lsn", null);
					int captureInstanceIndex = columns.FindOrdinal("capture_instance", null);
					int indexColumnsIndex = columns.FindOrdinal("index_column_list", null);
					int capturedColumnsIndex = columns.FindOrdinal("captured_column_list", null);

					// Only the first row returned by the procedure is read, and mapping is cached
					// only when that row exists. Otherwise nothing is cached, and the end of the
					// method reports the feature disabled.
					if (result.IsEmpty()) {
						// The mapping is marked active whenever the procedure yields a row,
						// whatever the other fields hold.
						mapping.SetIsActive(true);

						if (captureInstanceIndex >= 0 && result.GetValue(captureInstanceIndex) != null) {
							mapping.SetSuffix((string)result.GetValue(captureInstanceIndex));
						}
						if (startLsnIndex >= 0 && result.GetValue(startLsnIndex) != null) {
							// The start LSN is stored as text that starts with 0x, the prefix
							// ComparePosition demands of all three positions.
							mapping.SetName("0x" + StringUtil.IM((byte[])result.GetValue(startLsnIndex)).ToUpper());
						}
						if (endLsnIndex >= 0 && result.GetValue(endLsnIndex) != null) {
							mapping.SetPrefix("0x" + StringUtil.IM((byte[])result.GetValue(endLsnIndex)).ToUpper());
						} else {
							// A null end_lsn is replaced by the highest __$start_lsn now in the
							// change table. If that table is empty, the start LSN just read is
							// used, so the range is empty: nothing is both above and at or below
							// the same LSN.
							mapping.SetPrefix(GetMaxStartLsn(mapping.GetSuffix(), mapping.GetName()));
						}
						if (indexColumnsIndex >= 0 && result.GetValue(indexColumnsIndex) != null) {
							mapping.SetColumns(StringUtil.UX((string)result.GetValue(indexColumnsIndex), ","));
						}
						if (capturedColumnsIndex >= 0 && result.GetValue(capturedColumnsIndex) != null) {
							// The captured column list is kept as text; ReadChanges tests each
							// selected name against it wrapped in square brackets.
							mapping.SetKeys(StringUtil.UX((string)result.GetValue(capturedColumnsIndex), ","));
						}
						captureInfoCache.U(key, mapping);
					}
				}
			}
			catch (System.Exception ex)
			{
				// Every loading failure, including the one GetMaxStartLsn already wraps, is
				// rewrapped here with the original exception as its cause.
				throw new DetailedException("SQLServerCDC", "Get CDC info failed", ex);
			}
			finally
			{
				if (result != null) {
					result.Close();
				}
				if (statement != null) {
					statement.wh();
				}
			}

			if (!captureInfoCache.ContainsKey(key)) {
				throw new DetailedException("SQLServerCDC", "The CDC feature is disabled");
			}
			return (TableMapping)captureInfoCache.Y(key);
		}

		/// <summary>
		/// Rewrites the caller's statement into a CDC query and runs it. A statement lacking the
		/// ww().r().d() chain is left untouched and null is returned. The capture info is removed
		/// again after the query runs, so each call starts from fresh LSN bounds.
		/// </summary>
		public virtual ResultSet ReadChanges(EvdeFenStatement statement, TypedValueList parameters)
		{
			ResultSet result = null;

			if (statement != null && statement.ww() != null && statement.ww().r() != null && statement.ww().r().d() != null)
			{
				QualifiedName tableName = statement.ww().r().d().GX();
				// GetCaptureInfo throws the disabled error itself when the table has no capture
				// instance.
				TableMapping mapping = GetCaptureInfo(tableName.GetCatalog(), tableName.GetSchema(), tableName.GetName());
				if (mapping != null && mapping.GetIsActive())
				{
					string schema = null;
					string table = null;
					RecordList2<string> selectedColumns = null;
					ItemList2<SqlNode> columns = statement.ww().r().d().Ga();
					// Unlike in GetCaptureInfo, an unresolved or ambiguous name is an error here,
					// because the column metadata below needs the exact schema and table.
					ColumnKey[] tables = Connection.GetTables(tableName.GetCatalog(), tableName.GetSchema(), tableName.GetName(), new string[] { "table" });

					if (tables != null && tables.Length == 1) {
						schema = tables[0].GetSchema();
						table = tables[0].GetTable();
					} else {
						throw new DetailedException("[SQLServer CDC]", StringUtil.ro("The table {0} does not exist.", tableName.GetName()));
					}

					ConnectionSettings5[] tableColumns = Connection.GetColumns(null, schema, table, null);
					// A lone * is expanded into one ColumnExpression per current table column,
					// named by GetPassword, so that wildcard and explicit selections go through
					// the same captured-column check.
					bool isWildcard = columns.GetCount() == 1 && columns.GetAt(0) is WildcardSource;
					if (isWildcard)
					{
						columns.Clear();
						foreach (ConnectionSettings5 column in tableColumns)
						{
							columns.Add(new ColumnExpression(column.GetPassword()));
						}
					}
					// selectedColumns stays null when the statement names no columns, and
					// BuildQuery then receives null.
					if (columns.GetCount() > 0)
					{
						selectedColumns = new RecordList2<string>(columns.GetCount());
						foreach (SqlNode column in columns)
						{
							// The name is q() when that is non-null, otherwise l().
							string name = ((column.q() == null) ? column.l() : column.q());
							// A column missing from the captured list is handled by how it was
							// selected. After wildcard expansion it is logged as a level 5 warning
							// and left out of the query. An explicitly named one throws, since the
							// change table holds no values for it.
							if (StringUtil.tJ(mapping.GetKeys(), "[" + name + "]") == -1)
							{
								if (isWildcard) {
									Connection.x("SQLServerCDC WARNING: The `" + name + "` column is a new column that does not exist in the SQLServer CDC captured columns.", 5);
								} else {
									throw new DetailedException("SQLServerCDC", "The `" + name + "` column is a new column that does not exist in the SQLServer CDC captured columns. Please remove it from the selection statement or add DropExisting option to ReplicateOptions.");
								}
							}
							else
							{
								selectedColumns.Add(name);
							}
						}
					}

					// The index column list, when present, supplies the partition keys that
					// CdcBasicReader uses to keep one change per row.
					RecordList2<string> keyColumns = (mapping.GetColumns() == null) ? null : StringUtil.Iw(mapping.GetColumns());
					Predicate condition = statement.ww().r().d().Gy();
					if (condition != null)
					{
						// The resume position is the parameter bound to the _cdatasync_checkcolumn
						// reference in the statement's condition.
						TypedValue checkValue = ConnectionHelper.FindParameterByName(parameters, (ValueExpression)ConnectionHelper.FindFirstByType(condition, "_cdatasync_checkcolumn", false));
						string position = checkValue.ToText();
						// BuildQuery writes this value straight into the SQL text, so it must
						// either pass StringUtil.vO or match IsLsnLiteral. For example
						// "0x0000002A000001B80003" is accepted and "0x12G4" is rejected with
						// "Unsupported status value".
						if (!StringUtil.vO(position) && !IsLsnLiteral(position)) {
							throw new DetailedException("SQLServerCDC", "Unsupported status value. Position: " + position);
						}
						// This overwrites the start LSN on the cached mapping object itself; the
						// entry is removed once the query has run.
						mapping.SetName(position);
					}
					string query = BuildQuery(mapping, selectedColumns, keyColumns);
					// The generated SQL replaces the caller's statement; Reformat first passes it
					// through the parser and formatter, and it is parsed once more here.
					statement.Vi(new NamedItem(ParsedStatement.ParseSingle(Reformat(query)), 1));
				}
				else
				{
					throw new DetailedException("SQLServerCDC", "The CDC feature is disabled");
				}

				result = Connection.CreateTable(statement, null, 0);
				// Dropping the entry after each read makes the next GetCaptureInfo query the
				// bounds again, including a newer end position.
				RemoveCaptureInfo(BuildTableName(tableName.GetCatalog(), tableName.GetSchema(), tableName.GetName()));
			}

			return result;
		}

		/// <summary>
		/// Does nothing; this reader keeps no state tied to acknowledged rows.
		/// </summary>
		public void Acknowledge(RecordList2<object> rows, object position) {}

		/// <summary>
		/// The start position is the mapping's Name: the capture instance's start_lsn as
		/// 0x-prefixed text.
		/// </summary>
		public string GetStartPosition(string catalog, string schema, string table)
		{
			string b = GetCaptureInfo(catalog, schema, table).GetName();
			return b;
		}

		/// <summary>
		/// The end position is the mapping's Prefix: end_lsn, or the highest change-table LSN when
		/// end_lsn is null.
		/// </summary>
		public string GetEndPosition(string catalog, string schema, string table)
		{
			string b = GetCaptureInfo(catalog, schema, table).GetPrefix();
			return b;
		}

		/// <summary>
		/// The same name is used for every table; it is the alias BuildQuery gives the LSN column
		/// and the parameter name ReadChanges looks up.
		/// </summary>
		public string GetCheckColumnName(string catalog, string schema, string table)
		{
			string b = "_cdatasync_checkcolumn";
			return b;
		}

		/// <summary>
		/// Only drops the cached capture info for the table; position is not used.
		/// </summary>
		public void InvalidateCache(string catalog, string schema, string table, object position)
		{
			RemoveCaptureInfo(BuildTableName(catalog, schema, table));
		}

		public bool RequiresTableLock()
		{
			bool flag = false;

			return flag;
		}

		/// <summary>
		/// CdcTimedReader overrides this to true, since its rows carry a _cdatasync_start time.
		/// </summary>
		public virtual bool UsesCommitTime()
		{
			bool flag = false;

			return flag;
		}

		/// <summary>
		/// True here, whereas ChangeTrackingReaderBase returns false.
		/// </summary>
		public bool SupportsIncremental()
		{
			bool flag = true;

			return flag;
		}

		/// <summary>
		/// A null position, or one before the start, gives avc. A position from the start up to but
		/// not including the end gives avb, and one at or past the end gives avd. The three are
		/// compared as strings with CompareTo, so the result follows numeric order only when they
		/// have equal length. For start 0x0A and end 0x1F, 0x05 gives avc, 0x10 gives avb and 0x1F
		/// gives avd.
		/// </summary>
		public int ComparePosition(string catalog, string schema, string table, object position)
		{
			int result;

			if (position == null) {
				result = DataAccessBase.avc;
			} else {
				string start = GetStartPosition(catalog, schema, table);
				string end = GetEndPosition(catalog, schema, table);
				string current = (string)position;

				// A value without the 0x prefix, such as a plain version number, is rejected.
				if (current.StartsWith("0x") && start.StartsWith("0x") && end.StartsWith("0x")) {
					int num = start.CompareTo(current);
					if (num > 0) {
						result = DataAccessBase.avc;
					} else {
						int num2 = current.CompareTo(end);
						if (num2 >= 0) {
							result = DataAccessBase.avd;
						} else {
							result = DataAccessBase.avb;
						}
					}
				} else {
					throw new DetailedException("ReplicationCore", "Unsupported status value. Position: " + position);
				}
			}

			return result;
		}

		/// <summary>
		/// Removing a key that is not cached does nothing.
		/// </summary>
		private void RemoveCaptureInfo(string key)
		{
			if (captureInfoCache.ContainsKey(key)) {
				captureInfoCache.Remove(key);
			}
		}

		/// <summary>
		/// Joins the parts, each passed through Connection.bC, with dots, skipping an empty catalog
		/// or schema. The result serves as the cache key and as the cdc.&lt;instance&gt;_CT table
		/// name in queries.
		/// </summary>
		protected internal string BuildTableName(string catalog, string schema, string table)
		{
			SqlBuilder builder = new SqlBuilder();

			if (!StringUtil.vO(catalog)) {
				builder.NM(Connection.bC(catalog)).NM(".");
			}
			if (!StringUtil.vO(schema)) {
				builder.NM(Connection.bC(schema)).NM(".");
			}
			builder.NM(Connection.bC(table));

			return builder.ToString();
		}

		/// <summary>
		/// Accepts one or more hex digits with an optional 0x or 0X prefix: "0x1A2B" and "1a2b"
		/// match, while "0x" and an empty string do not.
		/// </summary>
		private static bool IsLsnLiteral(string value)
		{
			return System.Text.RegularExpressions.Regex.IsMatch(value, "^(0[xX])?[0-9A-Fa-f]+$");
		}

		/// <summary>
		/// Returns the highest __$start_lsn in the capture instance's change table as upper-cased
		/// text with a 0x prefix. It returns defaultPosition when that table has no rows, since MAX
		/// over no rows still yields one row holding null. It returns null when IsEmpty reports
		/// false.
		/// </summary>
		private string GetMaxStartLsn(string captureInstance, string defaultPosition)
		{
			EvdeFenStatement statement = null;
			ResultSet result = null;
			string position = null;
			string changeTable = BuildTableName(null, "cdc", captureInstance + "_CT");

			try
			{
				string str = "SELECT max(__$start_lsn) FROM " + changeTable;
				statement = Connection.CreateTableHandle(new NamedItem(ParsedStatement.ParseSingle(str), 1));
				result = Connection.CreateTable(statement, new TypedValueList(), 0);
				if (result.IsEmpty())
				{
					if (result.GetValue(0) != null) {
						position = "0x" + StringUtil.IM((byte[])result.GetValue(0)).ToUpper();
					} else {
						position = defaultPosition;
					}
				}
			}
			catch (System.Exception ex)
			{
				// Wrapped here and again by GetCaptureInfo's handler when called from there.
				throw new DetailedException("SqlServerCDC", "Failed to get the end position", ex);
			}
			finally
			{
				if (result != null) {
					result.Close();
				}
				if (statement != null) {
					statement.wh();
				}
			}

			return position;
		}

		/// <summary>
		/// Parses the built SQL and renders its node back to text through IdentifierFormatter.
		/// </summary>
		private string Reformat(string query)
		{
			IdentifierFormatter formatter = IdentifierFormatter.I();
			string formatted = formatter.Ak(ParsedStatement.ParseSingle(query).GetNode());

			return formatted;
		}
	}

	/// <summary>
	/// Produces change rows with a deleted flag and no time columns, keeping only the latest change
	/// per key when index columns are known.
	/// </summary>
	internal sealed class CdcBasicReader : CdcReaderBase
	{
		public CdcBasicReader(DataAccessBase connection) : base(connection) {}

		protected internal override string BuildQuery(TableMapping mapping, RecordList2<string> columns, RecordList2<string> keyColumns)
		{
			string changeTable = BuildTableName(null, "cdc", mapping.GetSuffix() + "_CT");
			SqlBuilder builder = new SqlBuilder();

			// Style 1 renders the binary LSN as 0x-prefixed hex, so check column values have the
			// same form as stored positions and pass IsLsnLiteral when fed back as the next start.
			builder.NM("select convert(varchar(32), __$start_lsn, 1) as ").NM("_cdatasync_checkcolumn").NM(", ");
			// Operation 1 (delete) sets _cdatasync_deleted; inserts and update after-images clear
			// it.
			builder.NM("cast ((CASE __$operation WHEN 1 THEN 1 else 0 END) as BIT) as ").NM("_cdatasync_deleted").NM(", ");

			for (int j = 0; j < columns.Length(); j++)
			{
				// columns is iterated without a null check, so a caller must pass a list here.
				builder.NM(Connection.bC(columns.GetAt(j)));
				if (j != columns.Length() - 1) {
					builder.NM(", ");
				}
			}

			builder.NM(" from ");
			// With key columns, ROW_NUMBER per key ordered newest first by LSN and then command id
			// keeps only each key's last change in range. For example, a key inserted at LSN 0x10
			// and updated at 0x20 yields only the 0x20 row with deleted 0; if it is deleted at
			// 0x30, only the 0x30 row with deleted 1 remains.
			if (keyColumns != null && keyColumns.Length() > 0)
			{
				builder.NM("(select *, ROW_NUMBER() over(partition by ");

				for (int i = 0; i < keyColumns.Length(); i++)
				{
					// Key column names are appended as they appear in the index column list,
					// without going through bC.
					builder.NM(keyColumns.GetAt(i));
					if (i != keyColumns.Length() - 1) {
						builder.NM(", ");
					}
				}

				builder.NM(" order by __$start_lsn desc, __$command_id desc) as lastIndex from ").NM(changeTable);
				// Operation 3 rows (update before-images) are filtered out inside the subquery, so
				// the ranking sees only deletes, inserts and after-images.
				builder.NM(" where __$operation != 3");
				if (!StringUtil.vO(mapping.GetName())) {
					// The lower bound is exclusive and the upper inclusive, so a row exactly at
					// the resume LSN is not returned again while one at the end LSN is.
					builder.NM(" and __$start_lsn > ").NM(mapping.GetName());
				}
				if (!StringUtil.vO(mapping.GetPrefix())) {
					builder.NM(" and __$start_lsn <= ").NM(mapping.GetPrefix());
				}
				builder.NM(") temp where temp.lastIndex = 1");
			}
			else
			{
				// Without key columns, every change in range other than a before-image is
				// returned.
				builder.NM(changeTable);
				builder.NM(" where __$operation != 3");
				if (!StringUtil.vO(mapping.GetName())) {
					builder.NM(" and __$start_lsn > ").NM(mapping.GetName());
				}
				if (!StringUtil.vO(mapping.GetPrefix())) {
					builder.NM(" and __$start_lsn <= ").NM(mapping.GetPrefix());
				}
			}

			return builder.ToString();
		}
	}

	/// <summary>
	/// Returns every change row in range with an active flag, a change time and an optional
	/// operation code, wrapped so callers also see end and version columns.
	/// </summary>
	internal sealed class CdcTimedReader : CdcReaderBase
	{
		/// <summary>
		/// Both flags are handed to ChangeRowSetAdapter, and either one also adds
		/// _cdatasync_operation to the query.
		/// </summary>
		private bool trackHistory;
		private bool trackVersions;

		public CdcTimedReader(DataAccessBase connection, bool history, bool versions) : base(connection)
		{
			trackHistory = history;
			trackVersions = versions;
		}

		/// <summary>
		/// The adapter finds the operation and check columns by the aliases this class's BuildQuery
		/// emits.
		/// </summary>
		public override ResultSet ReadChanges(EvdeFenStatement statement, TypedValueList parameters)
		{
			ResultSet result = base.ReadChanges(statement, parameters);
			result = new ChangeRowSetAdapter(result, trackHistory, trackVersions);

			return result;
		}

		protected internal override string BuildQuery(TableMapping mapping, RecordList2<string> columns, RecordList2<string> keyColumns)
		{
			string changeTable = BuildTableName(null, "cdc", mapping.GetSuffix() + "_CT");
			SqlBuilder builder = new SqlBuilder();
			builder.NM("select convert(varchar(32), __$start_lsn, 1) as ").NM("_cdatasync_checkcolumn").NM(", ");

			for (int j = 0; j < columns.Length(); j++)
			{
				builder.NM(Connection.bC(columns.GetAt(j)));

				if (j != columns.Length() - 1) {
					builder.NM(", ");
				}
			}

			builder.NM(", ");
			if (trackHistory || trackVersions) {
				// Operation codes map 1 to D, 2 to I, and both 3 and 4 to U.
				builder.NM("cast ((CASE __$operation WHEN 1 THEN 'D' WHEN 2 THEN 'I' WHEN 3 THEN 'U' WHEN 4 THEN 'U' END) as VARCHAR) as ").NM("_cdatasync_operation").NM(", ");
			}
			// Active is the inverse of the basic reader's deleted flag: 0 for deletes, 1
			// otherwise.
			builder.NM("cast ((CASE __$operation WHEN 1 THEN 0 else 1 END) as BIT) as ").NM("_cdatasync_active").NM(", ");
			// sys.fn_cdc_map_lsn_to_time returns a datetime without an offset, so it is tagged
			// with the server's current offset from SYSDATETIMEOFFSET.
			builder.NM("TODATETIMEOFFSET(sys.fn_cdc_map_lsn_to_time([__$start_lsn]), DATEPART(TZOFFSET, SYSDATETIMEOFFSET())) as ").NM("_cdatasync_start");
			builder.NM(" from ");
			builder.NM(changeTable);
			// The inner join with cdc.lsn_time_mapping drops change rows whose LSN has no mapping
			// row.
			builder.NM(" join cdc.lsn_time_mapping on ").NM(changeTable).NM(".[__$start_lsn]").NM(" = ");
			builder.NM("cdc.lsn_time_mapping.start_lsn ");
			builder.NM("where __$operation != 3");
			if (!StringUtil.vO(mapping.GetName())) {
				builder.NM(" and __$start_lsn > ").NM(mapping.GetName());
			}
			if (!StringUtil.vO(mapping.GetPrefix())) {
				builder.NM(" and __$start_lsn <= ").NM(mapping.GetPrefix());
			}

			return builder.ToString();
		}

		public override bool UsesCommitTime()
		{
			bool flag = true;

			return flag;
		}
	}

	/// <summary>
	/// Presents an inner result with extra synthetic columns by mapping each outer index to an
	/// inner ordinal. columns and ordinals are built in GetColumns, so GetColumns must run before
	/// GetValue, GetTypedValue or IsNullAt, and GetColumnCount reports 0 until it has.
	/// </summary>
	internal sealed class ChangeRowSetAdapter : ResultSet
	{
		/// <summary>
		/// Outer column metadata, built once on the first GetColumns call.
		/// </summary>
		private ExtendedSettings[] columns;
		private ResultSet inner;
		/// <summary>
		/// Outer index of the always-null _cdatasync_end column; it stays -1 when versions are
		/// tracked, so no index is treated as the end column then.
		/// </summary>
		private int endIndex;
		/// <summary>
		/// Outer index of the inner _cdatasync_operation column, whose metadata is rebuilt in the
		/// two tracking modes.
		/// </summary>
		private int operationIndex;
		/// <summary>
		/// Outer index of _cdatasync_version, a column that repeats the check column's value.
		/// </summary>
		private int versionIndex;
		/// <summary>
		/// ordinals[i] is the inner column read for outer column i, and -1 marks the end column,
		/// which has no inner counterpart.
		/// </summary>
		private int[] ordinals;
		private bool trackHistory;
		private bool trackVersions;

		public ChangeRowSetAdapter(ResultSet source, bool history, bool versions)
		{
			inner = source;
			endIndex = -1;
			operationIndex = -1;
			versionIndex = -1;
			trackHistory = history;
			trackVersions = versions;
		}

		public bool MoveNext()
		{
			bool flag = inner.MoveNext();

			return flag;
		}

		public bool IsEmpty()
		{
			bool flag = inner.IsEmpty();

			return flag;
		}

		/// <summary>
		/// The end column always reports null; other indexes defer to the inner column they map to.
		/// </summary>
		public bool IsNullAt(int index)
		{
			bool flag = index == endIndex || inner.IsNullAt(ordinals[index]);

			return flag;
		}

		public void Close()
		{
			inner.Close();
		}

		/// <summary>
		/// Copies each inner column's metadata and appends synthetic columns by mode. Versions take
		/// precedence whatever history is: they add one _cdatasync_version column. History alone
		/// adds _cdatasync_end and then _cdatasync_version, and neither flag adds only
		/// _cdatasync_end. The first inner column supplies host, database, user and display name
		/// for the new columns, so the inner result needs at least one column.
		/// </summary>
		public ConnectionSettings5[] GetColumns()
		{
			if (columns == null)
			{
				ConnectionSettings5[] source = inner.GetColumns();
				string host = source[0].GetHost();
				string database = source[0].GetDatabase();
				string user = source[0].GetUsername();
				string displayName = source[0].GetDisplayName();
				int length;
				int num;

				if (trackVersions)
				{
					// Example: 5 inner columns give 6 outer columns with versions, 7 with history
					// alone and 6 with neither.
					length = source.Length + 1;
					num = source.Length + 1;
				} else if (trackHistory)
				{
					length = source.Length + 2;
					num = source.Length + 2;
				} else
				{
					length = source.Length + 1;
					num = source.Length + 1;
				}

				ExtendedSettings[] array = new ExtendedSettings[length];
				ordinals = new int[num];

				if (trackVersions)
				{
					versionIndex = length - 1;
					for (int index = 0; index < source.Length; index++)
					{
						array[index] = new ExtendedSettings(index, source[index].GetHost(), source[index].GetDatabase(), source[index].GetUsername(), source[index].GetUsername(), source[index].GetPassword(), source[index].GetPassword(), source[index].GetPort(), source[index].GetTimeout(), source[index].GetRetryCount(), source[index].GetRetryDelay(), source[index].GetPoolSize(), false, false, false, true, false, false, false, source[index].GetCharset(), source[index].GetCollation(), OptionListHelpers.GetOptionsOf(source[index]));
						ordinals[index] = index;
						if (StringUtil.tA(array[index].GetPassword(), "_cdatasync_operation"))
						{
							operationIndex = index;
							ordinals[operationIndex] = operationIndex;
						} else if (StringUtil.tA(array[index].GetPassword(), "_cdatasync_checkcolumn") || StringUtil.tA(array[index].GetPassword(), "_cdatasync_checkcolumn"))
						{
							// The version column reads from the check column's inner position,
							// index 0 for both wrapping readers, which emit the check column
							// first.
							ordinals[versionIndex] = index;
						}
					}

					array[versionIndex] = new ExtendedSettings(ordinals[versionIndex], host, database, user, displayName, "_cdatasync_version", "_cdatasync_version", 16, 0, 100, 0, 0, false, false, false, true, false, false, false, null, null, null);
					// The operation column's copied metadata is replaced by fixed settings under
					// its own name.
					array[operationIndex] = new ExtendedSettings(ordinals[operationIndex], host, database, user, displayName, "_cdatasync_operation", "_cdatasync_operation", 16, 0, 100, 0, 0, false, false, false, true, false, false, false, null, null, null);
				} else if (trackHistory)
				{
					// With 5 inner columns, the end column is outer index 5 and the version column
					// outer index 6.
					endIndex = source.Length;
					versionIndex = source.Length + 1;

					for (int index = 0; index < source.Length; index++)
					{
						array[index] = new ExtendedSettings(index, source[index].GetHost(), source[index].GetDatabase(), source[index].GetUsername(), source[index].GetUsername(), source[index].GetPassword(), source[index].GetPassword(), source[index].GetPort(), source[index].GetTimeout(), source[index].GetRetryCount(), source[index].GetRetryDelay(), source[index].GetPoolSize(), false, false, false, true, false, false, false, source[index].GetCharset(), source[index].GetCollation(), OptionListHelpers.GetOptionsOf(source[index]));
						ordinals[index] = index;
						if (StringUtil.tA(array[index].GetPassword(), "_cdatasync_operation"))
						{
							operationIndex = index;
							ordinals[operationIndex] = operationIndex;
						}
						else if (StringUtil.tA(array[index].GetPassword(), "_cdatasync_checkcolumn") || StringUtil.tA(array[index].GetPassword(), "_cdatasync_checkcolumn"))
						{
							ordinals[versionIndex] = index;
						}
					}

					// The -1 ordinal is never passed to inner, because GetTypedValue and IsNullAt
					// test endIndex first.
					ordinals[endIndex] = -1;
					array[endIndex] = new ExtendedSettings(endIndex, host, database, user, displayName, "_cdatasync_end", "_cdatasync_end", 6, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
					array[versionIndex] = new ExtendedSettings(ordinals[versionIndex], host, database, user, displayName, "_cdatasync_version", "_cdatasync_version", 16, 0, 100, 0, 0, false, false, false, true, false, false, false, null, null, null);
					array[operationIndex] = new ExtendedSettings(ordinals[operationIndex], host, database, user, displayName, "_cdatasync_operation", "_cdatasync_operation", 16, 0, 100, 0, 0, false, false, false, true, false, false, false, null, null, null);
				}
				else
				{
					for (int index = 0; index < source.Length; index++)
					{
						array[index] = new ExtendedSettings(index, source[index].GetHost(), source[index].GetDatabase(), source[index].GetUsername(), source[index].GetUsername(), source[index].GetPassword(), source[index].GetPassword(), source[index].GetPort(), source[index].GetTimeout(), source[index].GetRetryCount(), source[index].GetRetryDelay(), source[index].GetPoolSize(), false, false, false, true, false, false, false, source[index].GetCharset(), source[index].GetCollation(), OptionListHelpers.GetOptionsOf(source[index]));
						ordinals[index] = index;
					}

					endIndex = source.Length;
					ordinals[endIndex] = -1;
					array[endIndex] = new ExtendedSettings(endIndex, host, database, user, displayName, "_cdatasync_end", "_cdatasync_end", 6, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
				}
				columns = array;
			}

			return columns;
		}

		public object GetValue(int index)
		{
			object obj = GetTypedValue(index, -99);

			return obj;
		}

		/// <summary>
		/// Indexes other than endIndex are translated through ordinals; for example, outer index 6
		/// in history mode reads the inner check column.
		/// </summary>
		public object GetTypedValue(int index, int type)
		{
			object obj;

			if (index == endIndex)
			{
				obj = null;
			}
			else
			{
				obj = inner.GetTypedValue(ordinals[index], type);
			}

			return obj;
		}

		/// <summary>
		/// Counts outer columns, synthetic ones included, once GetColumns has built them.
		/// </summary>
		public int GetColumnCount()
		{
			int result;

			if (columns != null) {
				result = columns.Length;
			} else {
				result = 0;
			}

			return result;
		}

		public int GetRowCount()
		{
			int num = inner.GetRowCount();

			return num;
		}

		public void ApplyOptions(IConnectionHandler handler)
		{
			inner.ApplyOptions(handler);
		}
	}

	/// <summary>
	/// Change tracking counterpart of CdcReaderBase: positions are version numbers read from
	/// sys.change_tracking_tables and cached per table in trackingInfos under BuildKey.
	/// </summary>
	internal abstract class ChangeTrackingReaderBase : ChangeSyncStrategy
	{
		private DataAccessBase dataSource;

		/// <summary>
		/// By the time this is called, info.MinVersion holds the resume version, and columns holds
		/// table column metadata in selection order.
		/// </summary>
		protected internal abstract string BuildQuery(ChangeTrackingReaderBase.TableTrackingInfo info, ConnectionSettings5[] columns);

		/// <summary>
		/// Looked up by a linear scan on Key; ReadChanges and InvalidateCache remove entries.
		/// </summary>
		private RecordList2<ChangeTrackingReaderBase.TableTrackingInfo> trackingInfos = new RecordList2<ChangeTrackingReaderBase.TableTrackingInfo>();

		public ChangeTrackingReaderBase(DataAccessBase source)
		{
			dataSource = source;
		}

		public void Acknowledge(RecordList2<object> rows, object position) {}

		/// <summary>
		/// MinVersion and CurrentVersion stay 0 when LoadVersions could not read them.
		/// </summary>
		public string GetStartPosition(string catalog, string schema, string table)
		{
			string b = StringUtil.vk(GetTrackingInfo(catalog, schema, table).MinVersion);

			return b;
		}

		public string GetEndPosition(string catalog, string schema, string table)
		{
			string b = StringUtil.vk(GetTrackingInfo(catalog, schema, table).CurrentVersion);

			return b;
		}

		public string GetCheckColumnName(string catalog, string schema, string table)
		{
			string b = "_cdatasync_checkcolumn";

			return b;
		}

		/// <summary>
		/// Same flow as the CDC reader: look up tracking info, take the resume version from the
		/// check column parameter, build and substitute the query, run it, then drop the cached
		/// info. Returns null without touching the statement when the ww().r().d() chain is
		/// incomplete.
		/// </summary>
		public virtual ResultSet ReadChanges(EvdeFenStatement statement, TypedValueList parameters)
		{
			ResultSet result = null;

			if (statement != null && statement.ww() != null && statement.ww().r() != null && statement.ww().r().d() != null)
			{
				QualifiedName tableName = statement.ww().r().d().GX();
				ChangeTrackingReaderBase.TableTrackingInfo info = GetTrackingInfo(tableName.GetCatalog(), tableName.GetSchema(), tableName.GetName());

				// ObjectId is -1 when the table is not in sys.change_tracking_tables or the lookup
				// failed. The cached entry is removed before the disabled error is thrown, so a
				// later call looks the table up again.
				if (info != null && info.ObjectId > 0) {
					Predicate condition = statement.ww().r().d().Gy();

					if (condition != null)
					{
						TypedValue checkValue = ConnectionHelper.FindParameterByName(parameters, (ValueExpression)ConnectionHelper.FindFirstByType(condition, "_cdatasync_checkcolumn", false));
						// This updates the cached info object, which BuildQuery then reads as the
						// CHANGETABLE starting version.
						info.MinVersion = StringUtil.tH(checkValue.ToText(), info.MinVersion);
					}

					ItemList2<SqlNode> columns = statement.ww().r().d().Ga();

					ConnectionSettings5[] tableColumns = dataSource.GetColumns(tableName.GetCatalog(), tableName.GetSchema(), tableName.GetName(), null);
					// Each explicitly named column is matched to table metadata by name. A name
					// that matches nothing is reported as an error.
					ConnectionSettings5[] selected = new ConnectionSettings5[columns.GetCount()];

					for (int i = 0; i < columns.GetCount(); i++)
					{
						SqlNode column = columns.GetAt(i);

						// A wildcard must be the only column; it then takes every table column in
						// metadata order.
						if (column is WildcardSource) {
							if (columns.GetCount() > 1) {
								throw new DetailedException("SQLServerChangeTracking", "Cannot support replicating both wildcard column and general columns, table: " + tableName.GetQualifiedName());
							}

							selected = tableColumns;
						} else {
							// When several metadata entries match, the last one wins.
							foreach (ConnectionSettings5 k in tableColumns) {
								if (StringUtil.tA(k.GetPassword(), column.q())) {
									selected[i] = k;
								}
							}
							if (selected[i] == null) {
								throw new DetailedException("SQLServerChangeTracking", "The `" + column.q()
									+ "` column does not exist in the table " + tableName.GetQualifiedName() + ".");
							}
						}
					}
					string query = BuildQuery(info, selected);
					statement.Vi(new NamedItem(ParsedStatement.ParseSingle(query), 1));
				} else {
					RemoveTrackingInfo(tableName.GetCatalog(), tableName.GetSchema(), tableName.GetName());
					throw new DetailedException("SQLServerCT", "The feature is disabled");
				}

				result = dataSource.CreateTable(statement, null, 0);
				// Removing the entry after the read makes the next call reload both versions from
				// the server.
				RemoveTrackingInfo(tableName.GetCatalog(), tableName.GetSchema(), tableName.GetName());
			}

			return result;
		}

		/// <summary>
		/// Versions are compared as numbers. With MinVersion 5 and CurrentVersion 12, "7" gives avb
		/// and "12" gives avd, while "3", "20" or null give avc. Both bounds come from the same
		/// cached info, which is loaded on first use.
		/// </summary>
		public int ComparePosition(string catalog, string schema, string table, object position)
		{
			int result;

			if (position == null) {
				result = DataAccessBase.avc;
			} else {
				long minVersion = GetTrackingInfo(catalog, schema, table).MinVersion;
				long currentVersion = GetTrackingInfo(catalog, schema, table).CurrentVersion;
				long num = StringUtil.tH((string)position, -1L);

				if (num >= minVersion && num < currentVersion) {
					result = DataAccessBase.avb;
				} else if (num == currentVersion) {
					result = DataAccessBase.avd;
				} else {
					result = DataAccessBase.avc;
				}
			}

			return result;
		}

		public void InvalidateCache(string catalog, string schema, string table, object position)
		{
			RemoveTrackingInfo(catalog, schema, table);
		}

		public bool RequiresTableLock()
		{
			bool flag = false;

			return flag;
		}

		public virtual bool UsesCommitTime()
		{
			bool flag = false;

			return flag;
		}

		public bool SupportsIncremental()
		{
			bool flag = false;

			return flag;
		}

		/// <summary>
		/// Returns the cached entry for the bracketed key, or creates, loads and caches a new one.
		/// An untracked table is cached too, with ObjectId -1 and zero versions, until ReadChanges
		/// or InvalidateCache removes it.
		/// </summary>
		private ChangeTrackingReaderBase.TableTrackingInfo GetTrackingInfo(string catalog, string schema, string table)
		{
			string key = BuildKey(catalog, schema, table);
			if (trackingInfos != null && trackingInfos.Length() > 0)
			{
				for (int j = 0; j < trackingInfos.Length(); j++)
				{
					if (StringUtil.tA(trackingInfos.GetAt(j).Key, key)) {
						return trackingInfos.GetAt(j);
					}
				}
			}

			ChangeTrackingReaderBase.TableTrackingInfo info = new ChangeTrackingReaderBase.TableTrackingInfo();
			info.Key = key;
			info.ObjectId = GetObjectId(QualifiedName.BeginWithParts(catalog, schema, table).U());

			LoadVersions(info);
			trackingInfos.Add(info);

			return info;
		}

		/// <summary>
		/// Returns the table's object_id when it appears in sys.change_tracking_tables, otherwise
		/// -1. Errors are passed to dataSource.x at level 2 instead of being thrown, and errors
		/// while closing are ignored.
		/// </summary>
		private int GetObjectId(QualifiedName name)
		{
			ResultSet reader = null;
			EvdeFenStatement statement = null;
			int result = -1;

			try
			{
				SqlBuilder sql = new SqlBuilder("SELECT object_id FROM sys.change_tracking_tables WHERE object_id = OBJECT_ID(@p1)");
				TypedValueList parameters = new TypedValueList();
				// The qualified name is bound as a parameter and resolved on the server by
				// OBJECT_ID.
				parameters.Add(new TypedValue("@p1", (object)name.GetQualifiedName()));
				RawStatement raw = new RawStatement((SqlDialect)null);
				raw.SetRemainder(sql.ToString());
				IdentifierFormatter formatter = IdentifierFormatter.I();
				formatter.q(raw);
				statement = dataSource.CreateTableHandle(new NamedItem(ParsedStatement.ParseSingle(formatter.j()), 1));
				reader = dataSource.CreateTable(statement, parameters, 0);
				if (reader.IsEmpty()) {
					result = (int)reader.GetTypedValue(0, 11);
				}
			}
			catch (System.Exception ex)
			{
				dataSource.x(StringUtil.xB(ex), 2);
			}
			finally {
				if (reader != null) {
					try {
						reader.Close();
					} catch (System.Exception) {}
				}

				if (statement != null) {
					try {
						statement.wh();
					} catch (System.Exception) {}
				}
			}

			return result;
		}

		/// <summary>
		/// Sets MinVersion from min_valid_version and CurrentVersion from
		/// CHANGE_TRACKING_CURRENT_VERSION() for info.ObjectId, leaving either unchanged when its
		/// column or value is missing. Errors are logged, not thrown.
		/// </summary>
		private void LoadVersions(ChangeTrackingReaderBase.TableTrackingInfo info)
		{
			ResultSet reader = null;
			EvdeFenStatement statement = null;

			try
			{
				TypedValueList parameters = new TypedValueList();
				parameters.Add(new TypedValue("@p1", 11, (object)info.ObjectId));
				// The query is built as a tree of column, function call and filter, and then
				// rendered by IdentifierFormatter.
				ComparePredicate condition = new ComparePredicate(new ColumnExpression("object_id"), ComparisonKind.Equal, new ValueExpression("@p1"));
				ItemList2<SqlNode> columns = new ItemList2<SqlNode>();
				columns.Add(new ColumnExpression("min_valid_version", "MINIMUM_VERSION", (Expression)null));
				columns.Add(new FunctionCall("CHANGE_TRACKING_CURRENT_VERSION", "CURRENT_VERSION", new ItemList2<Expression>()));
				DerivedTable select = new DerivedTable((SqlDialect)null);
				select.yu(QualifiedName.BeginWithParts("", "sys", "change_tracking_tables").U());
				select.ac(columns);
				select.af(condition);
				IdentifierFormatter formatter = IdentifierFormatter.I();
				formatter.q(select);
				statement = dataSource.CreateTableHandle(new NamedItem(ParsedStatement.ParseSingle(formatter.j()), 1));
				reader = dataSource.CreateTable(statement, parameters, 0);
				ColumnInfoCollection info2 = new ColumnInfoCollection(reader.GetColumns());
				int minIndex = info2.FindOrdinal("MINIMUM_VERSION", null);
				int currentIndex = info2.FindOrdinal("CURRENT_VERSION", null);

				if (reader.IsEmpty())
				{
					if (minIndex > -1) {
						object obj = reader.GetTypedValue(minIndex, 12);
						if (obj != null) {
							info.MinVersion = (long)obj;
						}
					}

					if (currentIndex > -1) {
						object obj = reader.GetTypedValue(currentIndex, 12);
						if (obj != null) {
							info.CurrentVersion = (long)obj;
						}
					}
				}
			}
			catch (System.Exception ex)
			{
				dataSource.x(StringUtil.xB(ex), 2);
			}
			finally {
				if (reader != null) {
					try {
						reader.Close();
					} catch (System.Exception) {}
				}

				if (statement != null) {
					try {
						statement.wh();
					} catch (System.Exception) {}
				}
			}
		}

		/// <summary>
		/// Brackets each part and doubles any ] inside it, skipping an empty catalog or schema:
		/// schema dbo and table a]b give [dbo].[a]]b]. The same text names the table inside
		/// CHANGETABLE and in the join built by BuildQuery.
		/// </summary>
		private string BuildKey(string catalog, string schema, string table)
		{
			SqlBuilder S = new SqlBuilder();

			if (!StringUtil.vO(catalog)) {
				S.NM("[").NM(EscapeIdentifier(catalog)).NM("].");
			}
			if (!StringUtil.vO(schema)) {
				S.NM("[").NM(EscapeIdentifier(schema)).NM("].");
			}
			S.NM("[").NM(EscapeIdentifier(table)).NM("]");

			return S.ToString();
		}

		private static string EscapeIdentifier(string name)
		{
			return name == null ? null : name.Replace("]", "]]");
		}

		private void RemoveTrackingInfo(string catalog, string schema, string table)
		{
			string text = BuildKey(catalog, schema, table);
			if (trackingInfos != null && trackingInfos.Length() > 0)
			{
				for (int j = 0; j < trackingInfos.Length(); j++)
				{
					if (StringUtil.tA(trackingInfos.GetAt(j).Key, text))
					{
						trackingInfos.RemoveAtPosition(j);
					}
				}
			}
		}

		/// <summary>
		/// Key is the BuildKey text and ObjectId the tracked table's id or -1. MinVersion is the
		/// version CHANGETABLE starts after, and CurrentVersion the end bound used by
		/// ComparePosition.
		/// </summary>
		public sealed class TableTrackingInfo
		{
			public string Key;

			public int ObjectId;

			public long MinVersion;

			public long CurrentVersion;
		}
	}

	internal sealed class ChangeTrackingBasicReader : ChangeTrackingReaderBase
	{
		public ChangeTrackingBasicReader(DataAccessBase dbSource) : base(dbSource) {}

		/// <summary>
		/// Selects the change version as the check column, a deleted flag and each requested
		/// column. CHANGETABLE(CHANGES t, v) lists changes made after version v and carries only
		/// primary key columns. Columns with AllowBatch() are therefore read from [B] and form the
		/// join, and the rest come from the current row [A]. The LEFT OUTER JOIN keeps deleted
		/// rows, whose [A] columns are then null.
		/// </summary>
		protected internal override string BuildQuery(ChangeTrackingReaderBase.TableTrackingInfo info, ConnectionSettings5[] columns)
		{
			SqlBuilder joinCondition = new SqlBuilder();
			SqlBuilder query = new SqlBuilder();

			query.NM("SELECT [B].[SYS_CHANGE_VERSION] AS ").NM("_cdatasync_checkcolumn").NM(", ");
			query.NM("CAST ((CASE [B].[SYS_CHANGE_OPERATION] WHEN 'D' THEN 1 ELSE 0 END) AS BIT) AS ").NM("_cdatasync_deleted").NM(", ");

			for (int j = 0; j < columns.Length; j++)
			{
				if (columns[j].AllowBatch())
				{
					query.NM("[B].[").NM(columns[j].GetPassword()).NM("], ");
					// AND goes before every key pair but the first, giving for example [A].[id] =
					// [B].[id] AND [A].[region] = [B].[region].
					if (joinCondition.I() > 0) {
						joinCondition.NM(" AND ");
					}
					joinCondition.NM("[A].[").NM(columns[j].GetPassword());
					joinCondition.NM("] = [B].[").NM(columns[j].GetPassword()).NM("]");
				} else {
					query.NM("[A].[").NM(columns[j].GetPassword()).NM("], ");
				}
			}

			query.W(query.I() - 2);

			query.NM(" FROM CHANGETABLE(CHANGES ");
			// MinVersion is written into the SQL text as a number rather than bound as a
			// parameter.
			query.NM(info.Key).NM(", ").NM((object)info.MinVersion).NM(") AS [B]");
			query.NM(" LEFT OUTER JOIN ").NM(info.Key).NM(" AS [A]");
			query.NM(" ON ").NM(joinCondition);

			return query.ToString();
		}
	}

	/// <summary>
	/// Like ChangeTrackingBasicReader, but rows carry an active flag, an optional operation code
	/// and the commit time, and are wrapped in ChangeRowSetAdapter.
	/// </summary>
	internal sealed class ChangeTrackingCommitReader : ChangeTrackingReaderBase, ChangeSyncStrategy
	{
		private bool trackHistory;

		private bool trackVersions;

		public ChangeTrackingCommitReader(DataAccessBase source, bool history, bool versions) : base(source)
		{
			trackHistory = history;
			trackVersions = versions;
		}

		public override bool UsesCommitTime()
		{
			bool flag = true;

			return flag;
		}

		/// <summary>
		/// The adapter finds the operation and check columns by the aliases this class's BuildQuery
		/// emits.
		/// </summary>
		public override ResultSet ReadChanges(EvdeFenStatement statement, TypedValueList parameters)
		{
			ResultSet result = base.ReadChanges(statement, parameters);
			result = new ChangeRowSetAdapter(result, trackHistory, trackVersions);

			return result;
		}

		protected internal override string BuildQuery(ChangeTrackingReaderBase.TableTrackingInfo info, ConnectionSettings5[] columns)
		{
			SqlBuilder joinCondition = new SqlBuilder();
			SqlBuilder query = new SqlBuilder();

			query.NM("SELECT [B].[SYS_CHANGE_VERSION] AS ").NM("_cdatasync_checkcolumn").NM(", ");
			for (int j = 0; j < columns.Length; j++)
			{
				if (columns[j].AllowBatch())
				{
					query.NM("[B].[").NM(columns[j].GetPassword()).NM("], ");
					if (joinCondition.I() > 0) {
						joinCondition.NM(" AND ");
					}
					joinCondition.NM("[A].[").NM(columns[j].GetPassword());
					joinCondition.NM("] = [B].[").NM(columns[j].GetPassword()).NM("]");
				} else {
					query.NM("[A].[").NM(columns[j].GetPassword()).NM("], ");
				}
			}
			// Active is 0 for 'D' and 1 for inserts and updates.
			query.NM("CAST ((CASE [B].[SYS_CHANGE_OPERATION] WHEN 'D' THEN 0 ELSE 1 END) AS BIT) AS ").NM("_cdatasync_active").NM(", ");

			if (trackHistory || trackVersions) {
				// SYS_CHANGE_OPERATION passes through as its I, U or D letter.
				query.NM("[B].[SYS_CHANGE_OPERATION] AS ").NM("_cdatasync_operation").NM(", ");
			}

			// commit_time is tagged with offset zero.
			query.NM("TODATETIMEOFFSET([B].[commit_time], 0) AS ").NM("_cdatasync_start");
			query.NM(" FROM (SELECT * FROM CHANGETABLE(CHANGES ");
			query.NM(info.Key).NM(", ").NM((object)info.MinVersion).NM(") AS [C] JOIN ");
			// ROW_NUMBER per commit_ts, highest xdes_id first, keeps a single commit row for each
			// version (RowNum = 1), so the join yields at most one row per change.
			query.NM("(SELECT commit_ts, xdes_id, commit_time, ROW_NUMBER() OVER (PARTITION BY commit_ts ORDER BY xdes_id DESC) AS RowNum FROM sys.dm_tran_commit_table) AS [D]");
			query.NM("ON [C].[SYS_CHANGE_VERSION] = [D].[commit_ts] WHERE [D].RowNum = 1) AS [B]");
			query.NM(" LEFT OUTER JOIN ").NM(info.Key).NM(" AS [A]");
			query.NM(" ON ").NM(joinCondition);

			return query.ToString();
		}
	}
}
