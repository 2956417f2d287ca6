/*
 * Runs insert statements for the data provider by choosing one of four execution strategies and
 * then reducing the outcome to a records-affected count. InitializeParameters binds, rewrites and
 * validates the query, then stores the strategy from CreateSchema in InsertMode. BuildResult
 * dispatches on that value to a single-statement path, a bulk path that stages rows in a session
 * table and copies them with INSERT ... SELECT, a per-row path, or a batch-queue path. WrapResult
 * passes the result to the change tracker, can write rows to the session's result-info table, and
 * returns a result that carries only the affected count. Column metadata is cached in
 * CachedColumns on first use, and the result-info table is dropped and recreated by GetHandle
 * before each use.
 */
using System;

namespace DataProvider
{
	internal class SqlInsertCommand : DataStatement
	{
		/// <summary>
		/// Strategy read by BuildResult: 0 runs one statement, 1 uses bulk staging, 3 uses the
		/// batch queue, and any other value runs one statement per row. The constructor sets it to
		/// 0 and InitializeParameters overwrites it with CreateSchema's value.
		/// </summary>
		protected internal int InsertMode;
		
		/// <summary>
		/// Connection option whose string value CreateSchema reads to override the computed
		/// strategy; BatchMode unless changed.
		/// </summary>
		protected internal ConnectionOption ModeSetting;
		
		/// <summary>
		/// Set to true by RefreshSchema when the Other option list contains
		/// "PreBuildBatchParameters" in any letter case. Nothing in this class sets it back to
		/// false. It makes ExecuteWithBatchQueue clear each row's parameter list after queuing it.
		/// </summary>
		protected internal bool BatchParametersPrebuilt = false;
		
		/// <summary>
		/// 0 means not yet computed; GetBatchSize fills it on first use.
		/// </summary>
		protected internal int BatchSize = 0;
		
		/// <summary>
		/// Taken from AllowMissingMetadata. When true, the three multi-row paths build column
		/// descriptions from the statement's own columns if the metadata lookup throws; otherwise
		/// that lookup error is rethrown.
		/// </summary>
		protected internal bool AllowNormalizeBit = false;
		
		/// <summary>
		/// Table metadata loaded on the first GetColumnMetadata call and reused by every later
		/// call, whatever provider is passed.
		/// </summary>
		protected internal ConnectionSettings5[] CachedColumns;
		
		/// <summary>
		/// Result set kept by WrapResult when flag 32 is set in ExecutionMode2; Release closes it
		/// and clears the field.
		/// </summary>
		private ResultSet retainedResult;
		
		public SqlInsertCommand()
		{
			this.InsertMode = 0;
			this.ModeSetting = ConnectionOption.BatchMode;
		}
		
		/// <summary>
		/// Reruns the base refresh, then rereads the two connection settings that steer the batch
		/// paths.
		/// </summary>
		public override void RefreshSchema()
		{
			base.RefreshSchema();
			this.AllowNormalizeBit = Database.GetBoolSetting(ConnectionOption.AllowMissingMetadata, false);
			string[] otherOptions;
			otherOptions = Database.GetStringArraySetting(ConnectionOption.Other, null);
			if (!(!StringUtil.ContainsIgnoreCase(otherOptions, "PreBuildBatchParameters")))
			{
				this.BatchParametersPrebuilt = true;
			}
		}
		
		/// <summary>
		/// For INSERT ... SELECT with caching on, drops the session table named after the source
		/// table. It then closes any retained result and hands over to base.Release.
		/// </summary>
		public override void Release()
		{
			BulkRowsTableManager manager;
			QualifiedName table;
			if (HasSourceTable())
			{
				if (UseCache)
				{
					manager = Database.GetSessionInfo();
					table = GetTableReference();
					// The existence check avoids dropping a table that was never created or was
					// already dropped by the finally block in ExecuteWithLogging.
					if (table != null && manager.TableExists(table))
					{
						manager.DropTable(table);
					}
				}
			}
			if (this.retainedResult != null)
			{
				// Close errors are swallowed so that the field is still cleared and base.Release
				// still runs.
				try
				{
					this.retainedResult.Close();
				}
				catch (Exception)
				{
				}
				this.retainedResult = null;
			}
			base.Release();
		}
		
		/// <summary>
		/// Example: InsertMode 2, or any value other than 0, 1 and 3, ends in ExecuteMultiple.
		/// </summary>
		protected internal override ResultSet BuildResult()
		{
			ResultSet result;
			if (this.InsertMode == 0)
			{
				result = this.ExecuteWithLogging();
			}
			else
			{
				if (this.InsertMode == 1)
				{
					result = this.ExecuteBulk();
				}
				else
				{
					if (this.InsertMode == 3)
					{
						result = this.ExecuteWithBatchQueue();
					}
					else
					{
						result = this.ExecuteMultiple();
					}
				}
			}
			return result;
		}
		
		/// <summary>
		/// Reuses PreparedCommand when both it and CommandHandle exist; otherwise rebuilds
		/// SchemaInfo and prepares a new command from the query, options and cursor name. On
		/// failure it can record a failure row before rethrowing. On success it removes the table's
		/// metadata cache entry before returning the result.
		/// </summary>
		protected internal ResultSet ExecuteWithLogging()
		{
			IStatementBuilder builder = this.GetCommandFactory();
			ResultSet result;
			NamedItem item;
			Exception error;
			BulkRowsTableManager manager;
			int columnCount;
			TypeMappingList values;
			QualifiedName table;
			try
			{
				if (this.PreparedCommand != null && this.CommandHandle != null)
				{
					result = builder.CreateTable(this.PreparedCommand, this.Parameters2, this.ExecutionMode2);
				}
				else
				{
					// SchemaInfo is refreshed here because InvalidateCache later reads the table
					// name from it.
					this.SchemaInfo = base.CreateSchema();
					item = new NamedItem(this.Query, this.Options, null, this.GetCursorName());
					this.PreparedCommand = this.CreateCommand(builder, item);
					result = builder.CreateTable(this.PreparedCommand, this.Parameters2, this.ExecutionMode2);
				}
			}
			catch (Exception ex)
			{
				error = ex;
				// Failure row: "false", null, the exception message, null and "0", then one null
				// per remaining result-info column so the row width matches. Example: 8 columns
				// give the 5 fixed values plus 3 nulls. GetHandle recreates the table first, so it
				// holds only this row.
				if (Database.GetBoolValue("UpdateLastResultInfo", false))
				{
					if (!HasSourceTable())
					{
						manager = Database.GetSessionInfo();
						this.GetHandle();
						columnCount = manager.GetResultInfoColumns().Length();
						values = new TypeMappingList();
						values.Add("false");
						values.Add(null);
						values.Add(StringUtil.GetExceptionMessage(error));
						values.Add(null);
						values.Add("0");
						for (int index = 5; index < columnCount; index++)
						{
							values.Add(null);
						}
						manager.AlterTable(BulkRowsTableManager.ResultInfoTableName, values);
					}
				}
				// A bare throw keeps the original exception and its stack trace.
				throw;
			}
			finally
			{
				// Runs on both success and failure, so the session copy of an INSERT ... SELECT
				// source table is dropped either way.
				if (this.UseCache)
				{
					if (HasSourceTable())
					{
						manager = Database.GetSessionInfo();
						table = GetTableReference();
						if (table != null && manager.TableExists(table))
						{
							manager.DropTable(table);
						}
					}
				}
			}
			try
			{
				this.InvalidateCache();
			}
			catch (Exception)
			{
				// The caller never receives the result on this path, so it is closed here before
				// the error is rethrown.
				if (result != null)
				{
					try
					{
						result.Close();
					}
					catch (Exception)
					{
					}
				}
				throw;
			}
			return result;
		}
		
		/// <summary>
		/// With TrackChanges on, an INSERT ... SELECT first gets a fresh, empty result-info table
		/// before base tracking runs.
		/// </summary>
		protected internal override void TrackStatement()
		{
			if (this.TrackChanges)
			{
				if (HasSourceTable())
				{
					this.GetHandle();
				}
			}
			base.TrackStatement();
		}
		
		/// <summary>
		/// With passthrough enabled the query text is sent as is, so no parameter binding takes
		/// place.
		/// </summary>
		protected internal override void OnStart()
		{
			if (!Database.IsPassthroughEnabled())
			{
				this.BindQueryParameters();
			}
		}
		
		/// <summary>
		/// The order is bind, rewrite, permission check, constraint and type validation,
		/// column-count check, then strategy choice. Validation reads the rewritten statement, so
		/// the steps must stay in this order. With passthrough enabled all of them are skipped.
		/// </summary>
		protected internal override void InitializeParameters()
		{
			string[] validations;
			SqlLiteralValue statement;
			if (!Database.IsPassthroughEnabled())
			{
				this.BindQueryParameters();
				// A rewrite can change the statement's target, so SchemaInfo is rebuilt from the
				// new query.
				if (this.ApplyRewrites())
				{
					this.SchemaInfo = base.CreateSchema();
				}
				if (!Database.GetSettings().IsQueryPassthrough())
				{
					if (this.Enabled)
					{
						// GetQuery does the view and permission checks and throws when the target
						// refuses the operation.
						this.GetQuery();
					}
				}
				validations = Database.GetStringArraySetting(ConnectionOption.InsertValidation, null);
				if (!Database.GetSettings().IsQueryPassthrough())
				{
					if (validations != null && validations.Length > 0)
					{
						// The recognized entries are ReadOnly, Nullable and NotExists; other
						// entries in the list have no effect.
						SqlInsertCommand.ValidateColumnConstraints(this.Query.AsWhere(), this.GetColumnMetadata(this.GetProvider()), validations);
					}
				}
				if (!Database.GetSettings().IsQueryPassthrough())
				{
					if (Database.GetBoolSetting(ConnectionOption.ValidateInsertValues, false))
					{
						// Type checking runs only when a parameter list exists and is empty. A
						// null Parameters2 skips it as well.
						if (this.Parameters2 != null && this.Parameters2.GetCount() == 0)
						{
							SqlInsertCommand.ValidateColumnTypes(this.Query.AsWhere(), this.GetColumnMetadata(this.GetProvider()));
						}
					}
				}
				if (HasSourceTable())
				{
					statement = this.Query.AsWhere();
					// Example: INSERT INTO t (a, b) SELECT x FROM s lists 2 columns but selects 1,
					// so it throws. Without a column list the check is skipped.
					if (statement.GetColumns().GetCount() > 0)
					{
						if (statement.GetColumns().GetCount() != statement.GetSourceQuery().GetColumns().GetCount())
						{
							throw ErrorFactory5.Create("Core", "Column count does not match value count.");
						}
					}
				}
				// CreateSchema returns the strategy number, not a schema.
				this.InsertMode = this.CreateSchema();
			}
		}
		
		/// <summary>
		/// With pass-through allowed and InsertFlag absent, any statement with an insert node is
		/// rejected as read-only. Outside passthrough mode, INSERT ... SELECT is accepted only when
		/// IsBulkInsert holds.
		/// </summary>
		protected internal override void ValidatePassThrough()
		{
			base.ValidatePassThrough();
			if (this.AllowPassThrough)
			{
				if (!Database.HasFlag(ScriptingOptions.InsertFlag))
				{
					if (this.Query.AsWhere() != null)
					{
						throw this.CreateReadOnlyError("InsertStatement", "INSERT");
					}
				}
			}
			if (!Database.IsPassthroughEnabled())
			{
				if (HasSourceTable())
				{
					if (!this.IsBulkInsert())
					{
						throw ErrorFactory5.Create(string.Empty, ErrorFactory5.Localize("Batch operations are not supported."));
					}
				}
			}
		}
		
		protected internal override ResultSet WrapResult(ResultSet result)
		{
			// The base wrapper runs first; the tracker then records the schema, query and result.
			result = base.WrapResult(result);
			ChangeTracker tracker;
			tracker = Database.GetCursor();
			tracker.Track(this.SchemaInfo, this.Query, result);
			BulkRowsTableManager manager;
			RecordList2<AttributeCollection2> records;
			AttributeCollection2 record;
			TypeMappingList values;
			RecordList2<ConnectionSettings5> columns;
			int affected;
			ResultSet wrapped;
			// Writes one success row per tracked record: "true", three nulls, the tracker's
			// affected-row count as text (the same in every row), then the record's value for each
			// result-info column from index 5 on. Those values are looked up by the column's
			// GetPassword value.
			if (Database.GetBoolValue("UpdateLastResultInfo", false))
			{
				if (!HasSourceTable())
				{
					this.GetHandle();
					manager = Database.GetSessionInfo();
					records = tracker.GetRecords();
					for (int recordIndex = 0; recordIndex < records.Length(); recordIndex++)
					{
						record = records.GetAt(recordIndex);
						values = new TypeMappingList();
						values.Add("true");
						values.Add(null);
						values.Add(null);
						values.Add(null);
						values.Add(string.Concat(tracker.GetAffectedRows()));
						columns = manager.GetResultInfoColumns();
						for (int columnIndex = 5; columnIndex < columns.Length(); columnIndex++)
						{
							values.Add(record.GetValue(columns.GetAt(columnIndex).GetPassword()));
						}
						manager.AlterTable(BulkRowsTableManager.ResultInfoTableName, values);
					}
				}
			}
			// The count is read before the result is closed, because only the count survives into
			// the returned result.
			affected = result.GetRecordsAffected();
			// With flag 32 set, the tracker's result set is kept for Release to close; otherwise
			// the result is closed here.
			if ((this.ExecutionMode2 & 32) > 0)
			{
				this.retainedResult = tracker.GetResultSet();
			}
			else
			{
				result.Close();
			}
			// The caller gets a fresh result that carries only the affected-row count.
			wrapped = new QueryBuilder(this.Database, null).WithRecordsAffected(affected).Build();
			return wrapped;
		}
		
		/// <summary>
		/// Applies the read normalizer (outside passthrough), the source-query permission rewrite,
		/// pseudo-column handling and the base rewrites. It then fills in columns for an INSERT
		/// that lists none and has no SELECT source. Returns true when any step reports a change.
		/// </summary>
		public override bool ApplyRewrites()
		{
			ReadNormalizer normalizer;
			bool changed;
			string[] pseudoColumns;
			ColumnNames columnNames;
			SqlLiteralValue statement;
			bool result;
			if (!Database.IsPassthroughEnabled())
			{
				normalizer = new ReadNormalizer(this.Database);
				// With AllowNormalizeBitAsBool the normalizer receives table metadata, which also
				// fills CachedColumns early.
				if (Database.GetBoolValue("AllowNormalizeBitAsBool", false))
				{
					normalizer.SetColumns(this.GetColumnMetadata(this.GetProvider()));
				}
				if (normalizer.Apply(this.Query))
				{
					this.UpdateQuery(this.Query);
				}
			}
			changed = this.RewriteSourceQuery();
			if (this.SupportsParameters())
			{
				// The session's raw setting is cast to string[]; when parameters are unsupported,
				// an empty name list is used instead.
				pseudoColumns = (string[]) base.Session.GetRawSetting(ConnectionOption.PseudoColumns);
			}
			else
			{
				pseudoColumns = ColumnNames.Empty;
			}
			columnNames = ColumnNames.Create(pseudoColumns);
			this.ApplyColumns(this.Query, columnNames);
			changed |= columnNames.HasChanges();
			changed |= base.ApplyRewrites();
			// Example: INSERT INTO t VALUES (1, 2) has no column list, so column names are taken
			// from table metadata in ExpandImplicitColumns.
			if (this.Query.GetKind() == CommandKind.Insert)
			{
				statement = this.Query.AsWhere();
				if (!Database.GetSettings().IsQueryPassthrough())
				{
					if (statement.GetColumns().GetCount() == 0)
					{
						if (statement.GetSourceQuery() == null)
						{
							changed |= this.ExpandImplicitColumns(statement);
						}
					}
				}
			}
			result = changed;
			return result;
		}
		
		/// <summary>
		/// True only when Query, its AsWhere node and that node's source query are all non-null,
		/// which is the INSERT ... SELECT form.
		/// </summary>
		protected internal virtual bool HasSourceTable()
		{
			bool result = this.Query != null && this.Query.AsWhere() != null && this.Query.AsWhere().GetSourceQuery() != null;
			return result;
		}
		
		/// <summary>
		/// Returns the source table of an INSERT ... SELECT, or null. Release and
		/// ExecuteWithLogging use it as the session table to drop.
		/// </summary>
		protected internal virtual QualifiedName GetTableReference()
		{
			SelectStatement source;
			QualifiedName table;
			if (this.Query != null && this.Query.AsWhere() != null && this.Query.AsWhere().GetSourceQuery() != null)
			{
				source = this.Query.AsWhere().GetSourceQuery();
				table = source.GetSourceTable();
			}
			else
			{
				table = null;
			}
			return table;
		}
		
		/// <summary>
		/// True when BatchStrategy is "General" in any letter case, or when the batch types
		/// reported for the node include BULK_INSERT.
		/// </summary>
		protected internal virtual bool IsBulkInsert()
		{
			bool result = StringUtil.EqualsIgnoreCase("General", Database.GetStringSetting(ConnectionOption.BatchStrategy)) || StringUtil.ContainsIgnoreCase(this.Database.GetBatchTypes(this.Query.GetNode()), "BULK_INSERT");
			return result;
		}
		
		/// <summary>
		/// Example: columns a, b with target t give INSERT INTO t (a, b) SELECT a, b FROM, followed
		/// by the table name that MakeTempColumn derives from SchemaInfo. The same column list is
		/// used on both sides, so the copy is positional.
		/// </summary>
		protected internal virtual string BuildInsertSelectSql(ItemList2<SqlNode> columns, ConnectionSettings5[] metadata)
		{
			IdentifierFormatter formatter;
			formatter = IdentifierFormatter.GetInstance();
			string columnList = formatter.FormatColumnList(columns);
			SqlBuilder sql = new SqlBuilder();
			sql.Append("INSERT INTO ").Append(formatter.FormatTable(this.SchemaInfo)).Append(" (").Append(columnList).Append(") ").Append("SELECT ").Append(columnList).Append(" FROM " + formatter.FormatTable(SqlTypeMapper.MakeTempColumn(this.SchemaInfo)));
			string text = sql.ToString();
			return text;
		}
		
		/// <summary>
		/// INSERT ... SELECT always gets 0. Otherwise ResolveInsertKind picks a value, and a
		/// non-empty ModeSetting of NONE, BULK, MULTIPLE or BATCH_MANAGER replaces it with 0 to 3.
		/// Example: a 3-row VALUES with bulk support gives 1, but NONE forces 0; an unrecognized
		/// setting keeps the computed value.
		/// </summary>
		protected internal int CreateSchema()
		{
			int mode;
			string setting;
			int result;
			if (HasSourceTable())
			{
				result = 0;
			}
			else
			{
				mode = this.ResolveInsertKind(this.GetProvider(), this.Query.GetNode());
				setting = this.Database.GetStringSetting(this.ModeSetting);
				if (!StringUtil.IsNullOrEmpty(setting))
				{
					if (StringUtil.EqualsIgnoreCase(setting, "NONE"))
					{
						mode = 0;
					}
					else
					{
						if (StringUtil.EqualsIgnoreCase(setting, "BULK"))
						{
							mode = 1;
						}
						else
						{
							if (StringUtil.EqualsIgnoreCase(setting, "MULTIPLE"))
							{
								mode = 2;
							}
							else
							{
								if (StringUtil.EqualsIgnoreCase(setting, "BATCH_MANAGER"))
								{
									mode = 3;
								}
							}
						}
					}
				}
				result = mode;
			}
			return result;
		}
		
		/// <summary>
		/// Returns 0 for a non-SqlLiteralValue node or for at most one row. More rows give 3 for
		/// the General strategy, 1 when IsBulkInsert holds, and 2 otherwise. General is tested
		/// first because IsBulkInsert is also true for it.
		/// </summary>
		protected internal virtual int ResolveInsertKind(ILookupProvider provider, ColumnSchemaRow node)
		{
			SqlLiteralValue statement;
			ItemList2<Expression[]> rows;
			int kind;
			if (node is SqlLiteralValue)
			{
				statement = (SqlLiteralValue) node;
				rows = statement.GetRows();
				if (rows.GetCount() <= 1)
				{
					kind = 0;
				}
				else
				{
					if (StringUtil.EqualsIgnoreCase("General", Database.GetStringSetting(ConnectionOption.BatchStrategy)))
					{
						kind = 3;
					}
					else
					{
						if (this.IsBulkInsert())
						{
							kind = 1;
						}
						else
						{
							kind = 2;
						}
					}
				}
			}
			else
			{
				kind = 0;
			}
			return kind;
		}
		
		/// <summary>
		/// Despite its name, this method performs checks: views are rejected unless
		/// AllowViewModification is set, and a single matching table must allow the statement kind.
		/// </summary>
		protected internal void GetQuery()
		{
			ColumnKey[] objects;
			string operation, permission;
			if (this.SchemaInfo != null)
			{
				if (!Database.GetBoolSetting(ConnectionOption.AllowViewModification))
				{
					objects = this.GetObjectsByType(this.GetProvider(), "VIEW");
					if (objects != null && objects.Length > 0)
					{
						throw ErrorFactory5.Create("Statement", "Views cannot be inserted, updated or deleted.");
					}
				}
				objects = this.GetObjectsByType(this.GetProvider(), "TABLE");
				// The permission test runs only when the lookup returns exactly one table; zero or
				// several matches skip it.
				if (objects != null && objects.Length == 1)
				{
					operation = null;
					permission = null;
					if (this.Query.GetKind() == CommandKind.Insert)
					{
						permission = "IsInsertable";
						operation = "INSERT";
					}
					else
					{
						if (this.Query.GetKind() == CommandKind.Update)
						{
							permission = "IsUpdateable";
							operation = "UPDATE";
						}
						else
						{
							if (this.Query.GetKind() == CommandKind.Delete)
							{
								permission = "IsDeletable";
								operation = "DELETE";
							}
							else
							{
								if (this.Query.GetKind() == CommandKind.Upsert)
								{
									permission = "IsUpsertable";
									operation = "UPSERT";
								}
							}
						}
					}
					if (permission != null)
					{
						// The permission property is read from the table entry and given to
						// ToBoolean with true as the fallback; only a false result throws.
						if (!StringUtil.ToBoolean(objects[0].ResolveName(permission), true))
						{
							throw ErrorFactory5.Create("ExecutionException", "Unable to perform '{0}' operation on '{1}' table.", operation, this.SchemaInfo.GetName());
						}
					}
				}
			}
		}

		/// <summary>
		/// Computed once from the database and cached in BatchSize; if Calculate returns 0, it is
		/// recomputed on the next call.
		/// </summary>
		protected internal virtual int GetBatchSize()
		{
			int size;
			if (this.BatchSize == 0)
			{
				this.BatchSize = BatchSizeCalculator.Calculate(this.Database, 1);
			}
			size = this.BatchSize;
			return size;
		}
		
		/// <summary>
		/// The provider is used only on the first call; later calls return CachedColumns unchanged.
		/// </summary>
		protected internal override ConnectionSettings5[] GetColumnMetadata(ILookupProvider provider)
		{
			ConnectionSettings5[] columns;
			if (this.CachedColumns == null)
			{
				this.CachedColumns = provider.GetPrimaryRows(this.SchemaInfo.GetCatalog(), this.SchemaInfo.GetSchema(), this.SchemaInfo.GetName());
			}
			columns = this.CachedColumns;
			return columns;
		}
		
		/// <summary>
		/// The node is formatted to SQL text and parsed again. The result gets fields applied and
		/// values bound when any are given, then replaces PreparedCommand before executing.
		/// </summary>
		protected internal ResultSet ExecuteSql(ParsedStatement statement, TypedValueList parameters)
		{
			ColumnSchemaRow node;
			node = statement.GetNode();
			statement = ParsedStatement.ParseSingle(IdentifierFormatter.GetInstance().Format(node));
			this.ApplyFields(statement);
			if (parameters != null && parameters.GetCount() > 0)
			{
				this.BindParameterValues(statement, parameters, base.Session.GetTypeInfo());
			}
			IStatementBuilder builder;
			builder = this.GetCommandFactory();
			NamedItem item;
			item = new NamedItem(statement, this.GetOptions(), null, null);
			this.PreparedCommand = this.CreateCommand(builder, item);
			ResultSet result;
			result = builder.CreateTable(this.PreparedCommand, parameters, base.ExecutionMode());
			return result;
		}
		
		/// <summary>
		/// Drops and recreates the result-info table, so each run starts with an empty table.
		/// </summary>
		protected internal void GetHandle()
		{
			BulkRowsTableManager manager;
			manager = Database.GetSessionInfo();
			if (manager.TableExists(BulkRowsTableManager.ResultInfoTableName))
			{
				manager.DropTable(BulkRowsTableManager.ResultInfoTableName);
			}
			manager.CreateResultsTable();
		}
		
		/// <summary>
		/// Executes, closes the statement's own result, then reads the result-info rows. Success
		/// rows add their AffectedRows, where a negative count counts as 1. The first failed row
		/// throws with its status code, or "BatchException", and its message, or a generic text.
		/// Example: rows (true, 3) and (true, -1) give 4.
		/// </summary>
		protected internal ResultSet ExecuteAndCollectResults(ParsedStatement statement, TypedValueList parameters)
		{
			this.GetHandle();
			this.ExecuteSql(statement, parameters).Close();
			BulkRowsTableManager manager;
			manager = Database.GetSessionInfo();
			DataReaderBase reader;
			reader = manager.OpenReader(BulkRowsTableManager.ResultInfoTableName);
			try {
			int affected;
			affected = 0;
			int successOrdinal, affectedOrdinal, messageOrdinal, statusOrdinal;
			successOrdinal = reader.GetOrdinal("Success");
			affectedOrdinal = reader.GetOrdinal("AffectedRows");
			messageOrdinal = reader.GetOrdinal("ErrorMessage");
			statusOrdinal = reader.GetOrdinal("ErrorStatusCode");
			while (reader.Read())
			{
				int rowCount;
				// An AffectedRows value that ToInt32 cannot turn into a number falls back to 1.
				rowCount = StringUtil.ToInt32(reader.GetString(affectedOrdinal), 1);
				if (StringUtil.ToBoolean(reader.GetString(successOrdinal), false))
				{
					affected += (rowCount >= 0 ? rowCount : 1);
				}
				else
				{
					string errorCode, message;
					errorCode = StringUtil.DefaultIfEmpty(reader.GetString(statusOrdinal), "BatchException");
					message = reader.GetString(messageOrdinal);
					if (StringUtil.IsNullOrEmpty(message))
					{
						throw ErrorFactory5.Create(errorCode, "An unknown exception occurred.");
					}
					else
					{
						throw ErrorFactory5.Create(errorCode, message);
					}
				}
			}
			ResultSet result;
			result = new QueryBuilder(Database, null).WithRecordsAffected(affected).Build();
			return result;
			} finally {
				// The reader is closed on every exit, including when a failure row throws.
				reader.Close();
			}
		}
		
		/// <summary>
		/// An empty catalog or schema in SchemaInfo is replaced by the session's server or database
		/// name, and an empty session value becomes null. "TABLE" queries GetSecondaryRows; any
		/// other type queries GetTertiaryRows. Returns null without SchemaInfo.
		/// </summary>
		protected internal ColumnKey[] GetObjectsByType(ILookupProvider provider, string objectType)
		{
			string catalog, schema;
			ColumnKey[] objects;
			if (this.SchemaInfo == null)
			{
				objects = null;
			}
			else
			{
				if (!StringUtil.IsNullOrEmpty(this.SchemaInfo.GetCatalog()))
				{
					catalog = this.SchemaInfo.GetCatalog();
				}
				else
				{
					catalog = base.Session.GetServerName();
					if (catalog != null && catalog.Length == 0)
					{
						catalog = null;
					}
				}
				if (!StringUtil.IsNullOrEmpty(this.SchemaInfo.GetSchema()))
				{
					schema = this.SchemaInfo.GetSchema();
				}
				else
				{
					schema = base.Session.GetDatabaseName();
					if (schema != null && schema.Length == 0)
					{
						schema = null;
					}
				}
				if (StringUtil.EqualsIgnoreCase(objectType, "TABLE"))
				{
					objects = provider.GetSecondaryRows(catalog, schema, this.SchemaInfo.GetName());
				}
				else
				{
					objects = provider.GetTertiaryRows(catalog, schema, this.SchemaInfo.GetName());
				}
			}
			return objects;
		}
		
		/// <summary>
		/// Builds one parameterized statement and queues it once per row with that row's values. It
		/// then runs the queue in a single ExecuteBatch call and sums the per-entry counts; the
		/// first entry with an error is thrown. The queue is closed in the finally block.
		/// </summary>
		private ResultSet ExecuteWithBatchQueue()
		{
			BatchState queue = this.Database.CreateCommandHandler(this.Query.GetNode());
			ColumnNode target;
			// Non-insert kinds take their columns and rows from AsTableRef, inserts from AsWhere.
			if (this.Query.GetKind() != CommandKind.Insert)
			{
				target = this.Query.AsTableRef();
			}
			else
			{
				target = this.Query.AsWhere();
			}
			ColumnNode node = target;
			ItemList2<SqlNode> columns = node.GetColumns();
			ConnectionSettings5[] metadata = null;
			Exception error;
			try
			{
				metadata = this.GetColumnMetadata(this.GetProvider());
			}
			catch (Exception ex)
			{
				error = ex;
				if (this.AllowNormalizeBit)
				{
					try
					{
						metadata = this.BuildColumnsFromValues(node.GetColumns());
					}
					catch (Exception)
					{
						throw error;
					}
				}
				else
				{
					throw error;
				}
			}
			ConnectionSettings5[] matched;
			// Parameter i takes its type from matched[i], so each value lines up with a type only
			// when every listed column matches exactly one metadata entry.
			matched = this.MatchColumns(columns, metadata);
			ItemList2<Expression[]> rows;
			rows = node.GetRows();
			SqlBuilder sql;
			sql = new SqlBuilder();
			IdentifierFormatter formatter;
			formatter = IdentifierFormatter.GetInstance();
			// Example: table t with columns a, b gives the statement kind's name followed by INTO
			// t (a, b) VALUES (@p0, @p1).
			sql.Append(ConnectionHelper.StatementTypeName(this.Query.GetKind())).Append(" INTO ").Append(this.SchemaInfo.GetQualifiedName()).Append(" (").Append(formatter.FormatColumnList(columns)).Append(") VALUES (");
			for (int index = 0; index < columns.GetCount(); index++)
			{
				if (index != 0)
				{
					sql.Append(", ");
				}
				sql.Append("@p" + index);
			}
			sql.Append(")");
			ParsedStatement statement;
			statement = ParsedStatement.ParseSingle(sql.ToString());
			int affected;
			affected = 0;
			int rowCount;
			rowCount = rows.GetCount();
			for (int rowIndex = 0; rowIndex < rowCount; rowIndex++)
			{
				TypedValueList parameters;
				// The list's constructor receives the total row count, while the list itself holds
				// one row's values.
				parameters = new TypedValueList(rowCount);
				Expression[] values;
				values = rows.GetAt(rowIndex);
				for (int valueIndex = 0; valueIndex < values.Length; valueIndex++)
				{
					object value;
					// The literal's raw value is sent as is, typed by the matched entry's GetPort
					// code.
					value = values[valueIndex].GetValue().GetRawValue();
					parameters.Add(new TypedValue("@p" + valueIndex, matched[valueIndex].GetPort(), value));
				}
				queue.Add(null, statement, parameters);
				// Each row slot is nulled once queued, and the row list is cleared after the loop,
				// so the statement node no longer holds the values.
				rows.SetAt(rowIndex, null);
				if (this.BatchParametersPrebuilt)
				{
					parameters.Clear();
				}
			}
			rows.Clear();
			try
			{
				int[] counts;
				counts = queue.ExecuteBatch();
				// A null counts array leaves the affected count at 0.
				if (counts != null)
				{
					for (int countIndex = 0; countIndex < counts.Length; countIndex++)
					{
						error = queue.GetError(countIndex);
						if (error == null)
						{
							affected += counts[countIndex];
						}
						else
						{
							throw error;
						}
					}
				}
			}
			finally
			{
				queue.Close();
			}
			ResultSet result;
			result = new QueryBuilder(this.Database, null).WithRecordsAffected(affected).Build();
			return result;
		}
		
		/// <summary>
		/// Creates a session table named after SchemaInfo with the matched columns and writes each
		/// row into it. It then copies the rows into the target with the INSERT ... SELECT from
		/// BuildInsertSelectSql, run through ExecuteAndCollectResults. The staging table is dropped
		/// and the manager state cleared in finally, even when a row fails.
		/// </summary>
		private ResultSet ExecuteBulk()
		{
			ColumnNode target;
			if (this.Query.GetKind() != CommandKind.Insert)
			{
				target = this.Query.AsTableRef();
			}
			else
			{
				target = this.Query.AsWhere();
			}
			ColumnNode node = target;
			QualifiedName table = this.SchemaInfo;
			ItemList2<SqlNode> columns = node.GetColumns();
			BulkRowsTableManager manager = this.Database.GetSessionInfo();
			ValueConverter3 converter = this.Database.GetStatistics();
			ConnectionSettings5[] metadata = null;
			Exception error;
			try
			{
				metadata = this.GetColumnMetadata(this.GetProvider());
			}
			catch (Exception ex)
			{
				error = ex;
				if (this.AllowNormalizeBit)
				{
					try
					{
						metadata = this.BuildColumnsFromValues(node.GetColumns());
					}
					catch (Exception)
					{
						throw error;
					}
				}
				else
				{
					throw error;
				}
			}
			ResultSet result;
			try
			{
				manager.CreateTable(table, this.MatchColumns(node.GetColumns(), metadata));
				ItemList2<Expression[]> rows;
				rows = node.GetRows();
				for (int rowIndex = 0; rowIndex < rows.GetCount(); rowIndex++)
				{
					Expression[] values;
					values = rows.GetAt(rowIndex);
					TypeMappingList row;
					row = new TypeMappingList();
					for (int valueIndex = 0; valueIndex < values.Length; valueIndex++)
					{
						if (values[valueIndex] is ValueExpression)
						{
							SqlValue value;
							value = values[valueIndex].GetValue();
							if (LiteralKind.Null == value.GetKind())
							{
								// SQL NULL literals are written as a placeholder sized by
								// GetBatchSize.
								row.Add(BatchSizeCalculator.CreatePlaceholder(null, this.GetBatchSize()));
							}
							else
							{
								// DataStream values are stored unchanged; every other value is
								// stored as text from the converter's ToText.
								if (value.GetRawValue() is DataStream)
								{
									row.Add(value.GetRawValue());
								}
								else
								{
									row.Add(converter.ToText(value.GetRawValue()));
								}
							}
						}
						else
						{
							// Only plain value expressions are accepted. Example: an expression in
							// the second VALUES position throws, naming the second listed column.
							throw ErrorFactory5.Create("Core", "Invalid value for the insert column '{0}'", columns.GetAt(valueIndex).GetName());
						}
					}
					manager.AlterTable(table, row);
				}
				result = this.ExecuteAndCollectResults(ParsedStatement.ParseSingle(this.BuildInsertSelectSql(columns, null)), null);
			}
			finally
			{
				manager.DropTable(table);
				manager.ClearState();
			}
			return result;
		}
		
		/// <summary>
		/// Executes the statement once per row through ExecuteSql and sums each row's affected
		/// count. A failing row stops the loop after earlier rows have already been sent.
		/// </summary>
		private ResultSet ExecuteMultiple()
		{
			ColumnNode target;
			if (this.Query.GetKind() != CommandKind.Insert)
			{
				target = this.Query.AsTableRef();
			}
			else
			{
				target = this.Query.AsWhere();
			}
			ColumnNode node = target;
			ItemList2<SqlNode> columns = node.GetColumns();
			ConnectionSettings5[] metadata = null;
			Exception error;
			try
			{
				// Unlike the other paths, column matching is inside the try, so a matching error
				// also triggers the fallback.
				metadata = this.MatchColumns(columns, this.GetColumnMetadata(this.GetProvider()));
			}
			catch (Exception ex)
			{
				error = ex;
				if (this.AllowNormalizeBit)
				{
					try
					{
						metadata = this.BuildColumnsFromValues(columns);
					}
					catch (Exception)
					{
						throw error;
					}
				}
				else
				{
					throw error;
				}
			}
			ItemList2<Expression[]> rows;
			rows = node.GetRows();
			SqlBuilder sql;
			sql = new SqlBuilder();
			IdentifierFormatter formatter;
			formatter = IdentifierFormatter.GetInstance();
			sql.Append(ConnectionHelper.StatementTypeName(this.Query.GetKind())).Append(" INTO ").Append(this.SchemaInfo.GetQualifiedName()).Append(" (").Append(formatter.FormatColumnList(columns)).Append(") VALUES (");
			for (int index = 0; index < columns.GetCount(); index++)
			{
				if (index != 0)
				{
					sql.Append(", ");
				}
				sql.Append("@p" + index);
			}
			sql.Append(")");
			int affected;
			affected = 0;
			for (int rowIndex = 0; rowIndex < rows.GetCount(); rowIndex++)
			{
				Expression[] values;
				values = rows.GetAt(rowIndex);
				TypedValueList parameters;
				parameters = new TypedValueList();
				for (int valueIndex = 0; valueIndex < values.Length; valueIndex++)
				{
					object value;
					value = values[valueIndex].GetValue().GetRawValue();
					parameters.Add(new TypedValue("@p" + valueIndex, metadata[valueIndex].GetPort(), value));
				}
				ResultSet rowResult;
				rowResult = null;
				try
				{
					// The SQL text is parsed again for every row, and ExecuteSql replaces
					// PreparedCommand each time.
					rowResult = this.ExecuteSql(ParsedStatement.ParseSingle(sql.ToString()), parameters);
					affected += rowResult.GetRecordsAffected();
				}
				finally
				{
					// Each row's result is closed even when reading its count throws.
					if (rowResult != null)
					{
						rowResult.Close();
					}
				}
			}
			ResultSet result;
			result = new QueryBuilder(this.Database, null).WithRecordsAffected(affected).Build();
			return result;
		}
		
		/// <summary>
		/// With UseStatementColumnTypes, descriptions are built from the statement's own column
		/// names and types. Otherwise each column adds every metadata entry whose GetPassword value
		/// equals its name, ignoring case. Example: columns (b, a) against metadata (a, b, c) give
		/// (b, a). An unmatched column adds nothing, and a name matched twice adds both entries.
		/// </summary>
		private ConnectionSettings5[] MatchColumns(ItemList2<SqlNode> columns, ConnectionSettings5[] metadata)
		{
			bool useStatementTypes = Database.GetBoolSetting(ConnectionOption.UseStatementColumnTypes, false);
			ColumnInfoCollection matched = new ColumnInfoCollection();
			foreach (SqlNode column in columns)
			{
				if (!useStatementTypes)
				{
					ConnectionSettings5[] candidates;
					candidates = metadata;
					for (int index = 0; index < candidates.Length; index++)
					{
						ConnectionSettings5 candidate = candidates[index];
						if (StringUtil.EqualsIgnoreCase(column.GetName(), candidate.GetPassword()))
						{
							matched.Add(candidate);
						}
					}
				}
				else
				{
					matched.Add(new ConnectionSettings5(column.GetName(), column.GetDataType()));
				}
			}
			ConnectionSettings5[] result;
			result = matched.ToArray();
			return result;
		}
		
		/// <summary>
		/// Describes each column from its value alone: the qualifier and name each appear twice,
		/// the type code comes from the value, and the size is the provider's default for that
		/// code.
		/// </summary>
		private ConnectionSettings5[] BuildColumnsFromValues(ItemList2<SqlNode> columns)
		{
			ColumnInfoCollection built = new ColumnInfoCollection();
			TypeDescriptorFactory descriptors = this.Database.GetMetadataProvider();
			for (int index = 0; index < columns.GetCount(); index++)
			{
				SqlNode column = columns.GetAt(index);
				SqlValue value = column.GetValueExpression().GetValue();
				string qualifier, name;
				qualifier = column.GetQualifier();
				name = column.GetName();
				built.Add(new ConnectionSettings5(qualifier, qualifier, name, name, value.GetTypeCode(), descriptors.GetDefaultSize(value.GetTypeCode())));
			}
			ConnectionSettings5[] result;
			result = built.ToArray();
			return result;
		}
		
		/// <summary>
		/// Removes the normalized table name from the metadata cache when a cache exists; any error
		/// is logged at level 4 and not thrown.
		/// </summary>
		private void InvalidateCache()
		{
			try
			{
				ConnectionHolder cache = this.Database.GetTableMetadata().GetCache(false);
				if (cache != null)
				{
					cache.RemoveParameter(StringUtil.NormalizeKey(this.SchemaInfo.GetName()));
				}
			}
			catch (Exception ex)
			{
				this.Database.WriteLog(4, LogEntry.MetaCacheLog, LocalizedMessages2.Format("Cache failed: {0}", StringUtil.GetExceptionMessage(ex)), new object[0]);
			}
		}
		
		/// <summary>
		/// Applies permission rewriting to the SELECT source of an insert that needs it. It reports
		/// a change and swaps in the rewritten SELECT only when the result no longer requires a
		/// rewrite.
		/// </summary>
		private bool RewriteSourceQuery()
		{
			bool changed = false;
			ColumnSchemaRow node = this.Query.GetNode();
			if (node is SqlLiteralValue)
			{
				if (((SqlLiteralValue) node).GetSourceQuery() != null)
				{
					if (((SqlLiteralValue) node).GetSourceQuery().RequiresRewrite())
					{
						ParsedStatement source, rewritten;
						source = new ParsedStatement((ColumnSchemaRow) ((SqlLiteralValue) node).GetSourceQuery());
						rewritten = QueryRewriter.ApplyPermissions(source, this);
						changed = !rewritten.AsSelect().RequiresRewrite();
						if (changed)
						{
							((SqlLiteralValue) this.Query.GetNode()).SetSourceQuery(rewritten.AsSelect());
						}
					}
				}
			}
			bool result = changed;
			return result;
		}
		
		/// <summary>
		/// Does nothing when either the statement or the metadata is null. Every metadata entry
		/// matching a column's name is checked: ReadOnly rejects entries whose ForceEncryption is
		/// true, and Nullable rejects a null value where TrackChanges is false. NotExists rejects a
		/// column with no match at all.
		/// </summary>
		private static void ValidateColumnConstraints(SqlLiteralValue statement, ConnectionSettings5[] metadata, string[] validations)
		{
			bool checkReadOnly, checkNullable, checkExists;
			if (statement != null && metadata != null)
			{
				checkReadOnly = (StringUtil.IndexOfIgnoreCase(validations, "ReadOnly") > -1);
				checkNullable = (StringUtil.IndexOfIgnoreCase(validations, "Nullable") > -1);
				checkExists = (StringUtil.IndexOfIgnoreCase(validations, "NotExists") > -1);
				foreach (SqlNode column in statement.GetColumns())
				{
					bool found = false;
					ConnectionSettings5[] candidates = metadata;
					for (int index = 0; index < candidates.Length; index++)
					{
						ConnectionSettings5 candidate = candidates[index];
						if (StringUtil.EqualsIgnoreCase(column.GetName(), candidate.GetPassword()))
						{
							found = true;
							if (checkReadOnly)
							{
								if (candidate.ForceEncryption())
								{
									throw ErrorFactory5.Create("ReadOnlyException", "Column [{0}] could not be inserted. This column is read-only.", column.GetName());
								}
							}
							if (checkNullable && !candidate.TrackChanges())
							{
								// The value is compared by reference against the object returned
								// by SqlValue.GetNullValue.
								if (column.GetValueExpression().GetValue() == SqlValue.GetNullValue())
								{
									throw ErrorFactory5.Create("NullableException", "Column [{0}] could not be inserted. This column can`t be null.", column.GetName());
								}
							}
						}
					}
					if (checkExists)
					{
						if (!found)
						{
							throw ErrorFactory5.Create("NotExistsException", "Column [{0}] could not be inserted. This column doesn't exist.", column.GetName());
						}
					}
				}
			}
		}
		
		/// <summary>
		/// For each statement column, only the first metadata entry with a matching name is
		/// checked, and the check depends on the literal kind. Example: a Boolean literal passes
		/// for type codes 3 and 13 and throws for any other code. Unknown and Null literals always
		/// pass.
		/// </summary>
		protected internal static void ValidateColumnTypes(ColumnSchemaRow statement, ConnectionSettings5[] metadata)
		{
			Expression expression;
			SqlValue value;
			LiteralKind kind;
			int typeCode;
			if (statement != null && metadata != null)
			{
				foreach (SqlNode column in statement.GetColumns())
				{
					ConnectionSettings5[] candidates = metadata;
					for (int index = 0; index < candidates.Length; index++)
					{
						ConnectionSettings5 candidate = candidates[index];
						if (StringUtil.EqualsIgnoreCase(column.GetName(), candidate.GetPassword()))
						{
							expression = column.GetValueExpression();
							value = expression.GetValue();
							kind = value.GetKind();
							typeCode = candidate.GetPort();
							switch (kind)
							{
								case LiteralKind.String:
									// String literals pass for codes 16, 23, 9 and 13. Codes 17, 5
									// and 6 pass unless NameRules flags the expression as illegal,
									// and every other code throws.
									if (16 != typeCode)
									{
										if (23 != typeCode)
										{
											if (9 != typeCode)
											{
												if (13 != typeCode)
												{
													if (NameRules.IsIllegalValue(expression) || (17 != typeCode && 5 != typeCode && 6 != typeCode))
													{
														throw ErrorFactory5.Create("", "Can not insert or update the illegal value '{0}' to the column '{1}({2})'.", value.FormatOrDefault((string) null), candidate.GetPassword(), DataTypeNames.GetName(typeCode));
													}
												}
											}
										}
									}
									break;
								case LiteralKind.Boolean:
									if (3 != typeCode)
									{
										if (13 != typeCode)
										{
											throw ErrorFactory5.Create("", "Can not insert or update the illegal value '{0}' to the column '{1}({2})'.", value.FormatOrDefault((string) null), candidate.GetPassword(), DataTypeNames.GetName(typeCode));
										}
									}
									break;
								case LiteralKind.Number:
									// Numbers need an integer or decimal column, or type code 13,
									// which the other literal kinds accept as well.
									if ((!DataTypeNames.IsInteger(typeCode) && !DataTypeNames.IsDecimal(typeCode)) && 13 != typeCode)
									{
										throw ErrorFactory5.Create("", "Can not insert or update the illegal value '{0}' to the column '{1}({2})'.", value.FormatOrDefault((string) null), candidate.GetPassword(), DataTypeNames.GetName(typeCode));
									}
									break;
								case LiteralKind.DateTime:
									if (17 != typeCode)
									{
										if (5 != typeCode)
										{
											if (6 != typeCode)
											{
												if (13 != typeCode)
												{
													throw ErrorFactory5.Create("", "Can not insert or update the illegal value '{0}' to the column '{1}({2})'.", value.FormatOrDefault((string) null), candidate.GetPassword(), DataTypeNames.GetName(typeCode));
												}
											}
										}
									}
									break;
								case LiteralKind.Binary:
									if (1 != typeCode)
									{
										if (13 != typeCode)
										{
											throw ErrorFactory5.Create("", "Can not insert or update the illegal value '{0}' to the column '{1}({2})'.", value.FormatOrDefault((string) null), candidate.GetPassword(), DataTypeNames.GetName(typeCode));
										}
									}
									break;
								case LiteralKind.Unknown:
									break;
								case LiteralKind.Null:
									break;
							}
							// Leaves the metadata scan after the first name match, so duplicate
							// entries are never checked.
							break;
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Fills in the column list of an INSERT without one from writable table columns. With
		/// several rows, all rows must be the same width and the columns get names only, leaving
		/// the values in the rows; a single row pairs each name with its value. An empty first row
		/// returns false.
		/// </summary>
		private bool ExpandImplicitColumns(SqlLiteralValue statement)
		{
			ItemList2<SqlNode> columns = new ItemList2<SqlNode>();
			bool explicitValues = true;
			ItemList2<Expression[]> rows;
			rows = statement.GetRows();
			if (rows.GetCount() > 1)
			{
				int width;
				width = rows.GetAt(0).Length;
				for (int index = 0; index < rows.GetCount(); index++)
				{
					Expression[] row;
					row = rows.GetAt(index);
					if (row.Length != width)
					{
						throw ErrorFactory5.Create("", ErrorFactory5.Localize("The number of columns for each row in a table value constructor must be the same."));
					}
				}
				explicitValues = false;
			}
			if (rows.GetAt(0).Length > 0)
			{
				ConnectionSettings5[] metadata;
				metadata = this.GetColumnMetadata(this.GetProvider());
				Expression[] firstRow;
				firstRow = rows.GetAt(0);
				int valueIndex, columnIndex;
				valueIndex = 0;
				// Table columns are paired with values in metadata order, and non-writable columns
				// are skipped without using up a value. The loop stops once every value has a
				// column and a writable column remains.
				for (columnIndex = 0; columnIndex < metadata.Length; columnIndex++)
				{
					if (valueIndex >= firstRow.Length && SqlInsertCommand.IsWritableColumn(metadata[columnIndex]))
					{
						break;
					}
					ConnectionSettings5 column = metadata[columnIndex];
					if (SqlInsertCommand.IsWritableColumn(column))
					{
						string name = column.GetPassword();
						if (explicitValues)
						{
							columns.Add(new ColumnExpression(name, firstRow[valueIndex++]));
						}
						else
						{
							columns.Add(new ColumnExpression(name));
						}
					}
				}
				// Success needs one column per first-row value and a scan that reached the end of
				// the metadata. Example: metadata (id not writable, a, b) with row (1, 2) gives
				// a=1, b=2. Metadata (a, b, c) with row (1, 2) stops at c and throws.
				if (firstRow.Length == columns.GetCount() && columnIndex == metadata.Length)
				{
					statement.SetColumns(columns);
					return true;
				}
				else
				{
					throw ErrorFactory5.Create("", ErrorFactory5.Localize("Column name or number of supplied values does not match table definition."));
				}
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// A column counts as writable when both LogQueries and ForceEncryption are false.
		/// </summary>
		private static bool IsWritableColumn(ConnectionSettings5 column)
		{
			bool result = !column.LogQueries() && !column.ForceEncryption();
			return result;
		}
	}
}
