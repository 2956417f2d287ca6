/*
 * Runs INSERT statements on a provider connection in one of four ways: direct execution, staging
 * the rows in a table on the connection handle and copying them with INSERT ... SELECT, a batch
 * executor, or one parameterized command per row. Validate prepares the statement, applies request
 * rewrites through ApplyTableUpdates, checks the target table and values, and stores a mode from
 * GetBatchMode that RunByMode later dispatches on. The table schema is read once through
 * GetColumns and cached; when FallbackOnFailure is set, a schema built from the insert columns
 * replaces it if reading fails. With the named option "UpdateLastResultInfo" on, outcomes are
 * written as rows to the handle's LastResultInfo table, which ExecuteAndCollectResults also reads
 * to total affected rows. Release drops the source query's table when DropTempTable is set and
 * closes any result kept in insertResult.
 */
using System;
using System.Text;
using System.IO;
using System.Data;

namespace ConnectionProperties {
  ///<summary>Base class for executing INSERT statements.</summary>
  internal class InsertCommand2 : AdoStatement {
    /// <summary>Execution mode chosen for the statement.</summary>
    protected internal int ExecutionMode;

    /// <summary>Option that holds the configured batch mode.</summary>
    protected internal ProviderOption BatchModeSetting;

    /// <summary>Key columns schema of target table of the INSERT statement</summary>
    protected internal ColumnInfo[] Columns;

    /// <summary>Result kept from the insertion when the caller asks for it.</summary>
    private ResultSet insertResult;

    /// <summary>True if the batch parameters are cleared once they are added to the batch.</summary>
    protected internal bool PreBuildBatch = false;

    /// <summary>Cached maximum batch size.</summary>
    protected internal int BatchSize = 0;

    /// <summary>True if the column schema is built from the insert columns when the table schema can't be read.</summary>
    protected internal bool FallbackOnFailure = false;

    /// <summary>Initializes a new instance of the class.</summary>
    public InsertCommand2() {
      // Start in mode 0, so RunByMode executes directly unless Validate later picks another mode;
      // the batch mode is read from the InsertBatchMode option unless a derived class assigns
      // another option.
      ExecutionMode = 0;
      BatchModeSetting = ProviderOption.InsertBatchMode;
    }

    /// <summary>Used to initialize the state before calling Execute.</summary>
    public override void Initialize() {
      // The base state is set up first, then options are read from the connection.
      // FallbackOnFailure is read here and used by the three non-direct execution paths when the
      // schema lookup throws.
      base.Initialize();

      FallbackOnFailure = Connection.GetBool(ProviderOption.FallbackToInsertColumns, false);

      string[] batchOptions = Connection.GetStrings(ProviderOption.BatchOptions, null);
      // PreBuildBatch only becomes true here, when the BatchOptions list contains
      // "PreBuildBatchParameters"; ExecuteBatchManagerInsert then clears each row's parameters
      // after adding them to the batch.
      bool notPreBuilt = !PropertyNameValidator.Contains(batchOptions, "PreBuildBatchParameters");
      if (!notPreBuilt) {
        PreBuildBatch = true;
      } else {
      }
    }

    /// <summary>Releases all resources used by this statement.</summary>
    public override void Release() {
      ConnectionHandle handle;
      TableName table;
      // The source query's table is dropped only when the insert has a source query, DropTempTable
      // is set, the table name resolves and the handle still has that table, so a table already
      // dropped by ExecuteDirect is not dropped twice.
      bool skip = !HasResultSet();
      if (!skip) {
        skip = !DropTempTable;
        if (!skip) {
          handle = Connection.GetHandle();
          table = GetResultTable();
          skip = table == null || !handle.HasTable(table);
          if (!skip) {
            handle.DropTable(table);
          }
        }
      } else {
      }

      skip = insertResult == null;
      if (!skip) {
        // Errors while closing the kept result are swallowed so that base.Release still runs.
        try {
          insertResult.Close();
        } catch (System.Exception) {
        }

        // Clearing the field makes a second Release skip the close.
        insertResult = null;
      } else {
      }
      base.Release();
    }

    /// <summary>Executes the statement in the chosen execution mode.</summary>
    protected internal override ResultSet RunByMode() {
      ResultSet result;

      // Mode 0 runs directly, 1 stages rows and copies them, 3 uses the batch manager; 2 and any
      // other value run one command per row.
      if (ExecutionMode == 0) {
        result = ExecuteDirect();
      } else {
        if (ExecutionMode == 1) {
          // through a temporary table
          result = ExecuteTempTableInsert();
        } else {
          if (ExecutionMode == 3) {
            // using batch manager 
            result = ExecuteBatchManagerInsert();
          } else {
            result = ExecuteRowByRow();
          }
        }
      }
      return result;
    }

    /// <summary>Performs the execution.</summary>
    protected internal ResultSet ExecuteDirect() {
      WarningNode executor = base.GetExecutor();
      ResultSet result;
      try {
        // The target table is resolved and the native command prepared only on the first run;
        // later runs reuse NativeCommand with the current Parameters.
        bool firstCall = NativeCommand == null || CommandState == null;
        if (firstCall) {
          TargetTable = this.ResolveTargetTable();
          CommandRequest request = new CommandRequest(base.Request, base.QueryOptions, (string)null, this.GetRequestId());
          NativeCommand = this.PrepareCommand(executor, request);
          result = executor.Execute(NativeCommand, Parameters, Behavior);
        } else {
          result = executor.Execute(NativeCommand, Parameters, Behavior);
        }
      } catch (System.Exception error) {
        // On failure with "UpdateLastResultInfo" on and no source query, one failure row replaces
        // the result info: "false", null, the error message, null, "0", then nulls up to the
        // table's column count. The error is always rethrown.
        bool skip = !Connection.GetNamedBool("UpdateLastResultInfo", false);
        if (!skip) {
          if (!HasResultSet()) {
            ConnectionHandle handle = Connection.GetHandle();
            ResetResultInfo();
            int columnCount = handle.GetResultInfoColumns().GetCount();
            ItemList row = new ItemList();
            row.Add("false");
            row.Add(null);
            row.Add(PropertyNameValidator.GetMessage(error));
            row.Add(null);
            row.Add("0");
            while (row.GetCount() < columnCount) {
              row.Add(null);
            }
            handle.InsertRow(ConnectionHandle.LastResultInfo, row);
          }
        }
        throw;
      } finally {
        // The source query's table is dropped whether execution succeeded or threw, with the same
        // existence checks as Release.
        bool dropTable = DropTempTable && HasResultSet();
        if (dropTable) {
          ConnectionHandle handle = Connection.GetHandle();
          TableName table = GetResultTable();
          dropTable = table != null && handle.HasTable(table);
          if (dropTable) {
            handle.DropTable(table);
          }
        }
      }

      try {
        // ClearQueryCache logs its own failures; if anything else throws here, the open result is
        // closed before rethrowing so it is not left open.
        ClearQueryCache();
        return result;
      } catch (System.Exception) {
        if (result != null) {
          try {
            result.Close();
          } catch (System.Exception) {
          }
        }
        throw;
      }
    }

    /// <summary>Finishes the execution of this statement.</summary>
    protected internal override void FinishExecution() {
      // Result info is reset only when ClearResultInfo is set and the insert has a source query.
      bool keep = !ClearResultInfo || !HasResultSet();
      if (!keep) {
        ResetResultInfo();
      } else {
      }
      base.FinishExecution();
    }

    /// <summary>Prepares the statement before it is executed.</summary>
    protected internal override void PrepareExecution() {
      // Metadata-only connections skip statement preparation.
      bool metadataOnly = Connection.IsMetadataOnly();
      if (!metadataOnly) {
        base.PrepareStatement();
      }
    }

    /// <summary>Used to validate the statement before it is executed.</summary>
    protected internal override void Validate() {
      // Validation runs in this order: prepare, rewrite through ApplyTableUpdates, target and
      // permission checks, column and value checks, the column count check for INSERT ... SELECT,
      // and finally the mode choice. A metadata-only connection skips all of it and keeps the
      // current ExecutionMode.
      bool skip = Connection.IsMetadataOnly();
      if (!skip) {
        base.PrepareStatement();
        // TargetTable is resolved again only when ApplyTableUpdates reports that the request
        // changed.
        skip = !ApplyTableUpdates();
        if (!skip) {
          TargetTable = this.ResolveTargetTable();
        }
        // The view and insertable-property checks need the live catalog, so they are skipped
        // offline or when CheckPermissions is off.
        skip = Connection.GetRuntime().IsOffline() || !CheckPermissions;
        if (!skip) {
          ValidateTargetTable();
        }
        string[] validation = Connection.GetStrings(ProviderOption.ColumnValidation, null);
        // ColumnValidation holds the names of checks ("ReadOnly", "Nullable", "NotExists"); a null
        // or empty list disables them.
        skip = Connection.GetRuntime().IsOffline() || validation == null || !(validation.Length > 0);
        if (!skip) {
          ValidateColumnConstraints(base.Request.GetInsertQuery(), GetColumns(GetScope()), validation);
        }
        // Value type checks run only online, with ValidateValueTypes on and a Parameters
        // collection that is present and empty.
        skip = Connection.GetRuntime().IsOffline() || !Connection.GetBool(ProviderOption.ValidateValueTypes, false) || Parameters == null || Parameters.GetCount() != 0;
        if (!skip) {
          ValidateValues((ParameterSetSource)base.Request.GetInsertQuery(), GetColumns(GetScope()));
        }
        skip = !HasResultSet();
        if (!skip) {
          NativeQuery query = base.Request.GetInsertQuery();
          // For INSERT ... SELECT, a non-empty column list must match the source's column count.
          // For example, INSERT INTO t (a, b) SELECT x FROM s gives 2 against 1 and throws; an
          // empty column list passes.
          skip = query.GetColumns().GetCount() <= 0 || query.GetColumns().GetCount() == query.GetSource().GetColumns().GetCount();
          if (skip) {
          } else {
            throw MessageFormatter.CreateException("Core", "Column count does not match value count.", new object[0]);
          }
        }

        // Choose the batch execution mode.
        ExecutionMode = this.GetBatchMode();
      } else {
      }
    }

    /// <summary>
    /// The base checks run first. After the feature check, a connection that is not metadata-only
    /// accepts an insert with a source query only when IsBulkInsert is true.
    /// </summary>
    protected internal override void CheckInsertable() {
      base.CheckInsertable();
      // When feature checks are on, any INSERT needs Feature.InsertSelect, the provider's insert feature.
      bool allowed = !this.CheckFeatures || Connection.Supports(Feature.InsertSelect) || base.Request.GetInsertQuery() == null;
      if (!allowed) {
        throw this.CreateNotSupportedException("InsertStatement", "INSERT");
      } else {
      }
      allowed = Connection.IsMetadataOnly();
      if (!allowed) {
        allowed = !HasResultSet() || IsBulkInsert();
        if (allowed) {
        } else {
          throw MessageFormatter.CreateException("", MessageFormatter.Format("Batch operations are not supported.", new object[0]), new object[0]);
        }
      }
    }

    /// <summary>
    /// The result is tracked against the target table before it is replaced by a result that
    /// carries only the affected row count.
    /// </summary>
    protected internal override ResultSet WrapResult(ResultSet result) {
      result = base.WrapResult(result);
      ResultTracker tracker = Connection.GetResultTracker();
      tracker.Track(TargetTable, base.Request, result);

      // With "UpdateLastResultInfo" on and no source query, the result info is rebuilt with one
      // success row per tracked item.
      if (Connection.GetNamedBool("UpdateLastResultInfo", false)) {
        if (!HasResultSet()) {
          ResetResultInfo();

          ConnectionHandle handle = Connection.GetHandle();
          ItemList2<IItem> items = tracker.GetItems();
          for (int n = 0; n < items.GetCount(); n++) {
            IItem item = items.Get(n);
            ItemList row = new ItemList();
            row.Add("true");
            row.Add(null);
            row.Add(null);
            row.Add(null);
            // The first five cells are fixed: "true", three nulls and the tracker's row count as
            // text, for example 3 becomes "3". Result-info columns from index 5 on are filled from
            // the item by column name.
            row.Add(string.Concat(tracker.GetRowCount()));

            ItemList2<ColumnInfo> resultColumns = handle.GetResultInfoColumns();
            for (int x = 5; x < resultColumns.GetCount(); x++) {
              row.Add(item.GetValue(resultColumns.Get(x).GetName()));
            }

            handle.InsertRow(ConnectionHandle.LastResultInfo, row);
          }
        }
      }

      // The count is read before the result may be closed below.
      int affected = result.GetAffectedRows();
      // When bit 32 of Behavior is set, the tracker's result is kept in insertResult for Release
      // to close and result is left open; otherwise result is closed here.
      if ((Behavior & 32) > 0) {
        insertResult = tracker.GetResult();
      } else {
        result.Close();
      }
      ResultSet wrapped = new ResultBuilder(Connection, null).SetAffectedRows(affected).Build();

      return wrapped;
    }

    public override bool ApplyTableUpdates() {
      ColumnNormalizer normalizer;
      bool changed;
      string[] mappings;
      ColumnMap map;
      NativeQuery query;
      bool result;
      // Bit normalization happens only when the connection is not metadata-only; the schema is
      // passed to the normalizer only when "AllowNormalizeBitAsBool" is on.
      bool skip = Connection.IsMetadataOnly();
      if (!skip) {
        normalizer = new ColumnNormalizer(Connection);
        skip = !Connection.GetNamedBool("AllowNormalizeBitAsBool", false);
        if (!skip) {
          normalizer.SetSchema(GetColumns(GetScope()));
        }

        skip = !normalizer.NeedsNormalization(base.Request);
        if (!skip) {
          NormalizeRequest(base.Request);
        }
      }
      // Subquery inlining and column mapping run even on metadata-only connections.
      changed = this.TryInlineSelectSource();
      // With column mapping off, an empty map is applied, so the map reports no changes.
      mappings = UseColumnMapping() ? (string[])Settings.GetOption(ProviderOption.ColumnMappings) : ColumnMap.Empty;
      map = ColumnMap.Create(mappings);
      ApplyColumnMap(base.Request, map);
      // The non-short-circuit | keeps every step running, so base.ApplyTableUpdates is called even
      // when an earlier step already reported a change.
      changed = changed | map.HasChanges();
      changed = changed | base.ApplyTableUpdates();
      skip = !(base.Request.GetKind() == SqlNodeKind.Insert);
      if (!skip) {
        query = base.Request.GetInsertQuery();
        // The column list is filled from the table schema only for an online INSERT ... VALUES
        // that has no column list and no source query.
        skip = Connection.GetRuntime().IsOffline() || query.GetColumns().GetCount() != 0 || query.GetSource() != null;
        if (!skip) {
          changed |= this.CheckValuesColumns(query);
        }
      }
      result = changed;
      return result;
    }

    /// <summary>Determines whether the inserted rows come from a query.</summary>    
    protected internal virtual bool HasResultSet() {
      // True only when the request holds an insert query with a source query, as in INSERT ...
      // SELECT; an insert with VALUES gives false.
      bool result = base.Request != null && base.Request.GetInsertQuery() != null && base.Request.GetInsertQuery().GetSource() != null;
      return result;
    }

    /// <summary>Gets the table of the source query.</summary>    
    protected internal virtual TableName GetResultTable() {
      TableName result;
      // Returns null whenever HasResultSet would be false; otherwise returns the source query's
      // table.
      bool missing = base.Request == null || base.Request.GetInsertQuery() == null || base.Request.GetInsertQuery().GetSource() == null;
      if (!missing) {
        ElementNode source = base.Request.GetInsertQuery().GetSource();
        result = source.GetTable();

      } else {
        result = null;
      }
      return result;
    }

    /// <summary>Checks whether the insert uses bulk insertion.</summary>    
    protected internal virtual bool IsBulkInsert() {
      // Bulk insert is on when BulkInsertMode is "General" in any letter case, or when the
      // statement carries a "BULK_INSERT" hint.
      bool result = PropertyNameValidator.EqualsIgnoreCase("General", Connection.GetString(ProviderOption.BulkInsertMode)) || PropertyNameValidator.Contains(Connection.GetHints(base.Request.GetStatement()), "BULK_INSERT");
      return result;
    }

    /// <summary>Builds an INSERT ... SELECT statement that copies the rows from the temporary table.</summary>    
    protected internal virtual string BuildSelectIntoSql(ColumnCollection<ColumnDefinition2> columns, ColumnInfo[] schema) {
      // The same formatted column list is used on both sides. For target t with columns a and b,
      // the text has the form INSERT INTO t (a, b) SELECT a, b FROM, followed by the table name
      // that ParameterBinder gives for t.
      SqlFormatter2 formatter = SqlFormatter2.GetDefault();
      string columnList = formatter.FormatColumns(columns);
      SqlTextBuilder sql = new SqlTextBuilder();
      sql.Append("INSERT INTO ").Append(formatter.FormatTable(TargetTable)).Append(" (").Append(columnList).Append(") ").Append("SELECT ").Append(columnList).Append(" FROM " + formatter.FormatTable(ParameterBinder.GetTempTable(TargetTable)));
      string result = sql.ToString();
      return result;
    }

    /// <summary>Gets the batch execution mode used by this statement.</summary>     
    protected internal int GetBatchMode() {
      int result;
      // An insert with a source query always runs directly. Otherwise the kind comes from the
      // statement and the batch-mode option can override it: NONE gives 0, BULK 1, MULTIPLE 2,
      // BATCH_MANAGER 3, in any letter case.
      bool hasSource = HasResultSet();
      if (hasSource) {
        result = 0;
      } else {
        result = GetBatchKind(GetScope(), base.Request.GetStatement());
        string setting = Connection.GetString(BatchModeSetting);
        // An empty option, or a value other than the four names, keeps the kind computed from the
        // statement.
        bool skip = PropertyNameValidator.IsNullOrEmpty(setting);
        if (!skip) {
          skip = !PropertyNameValidator.EqualsIgnoreCase(setting, "NONE");
          if (!skip) {
            result = 0;
          } else {
            skip = !PropertyNameValidator.EqualsIgnoreCase(setting, "BULK");
            if (!skip) {
              result = 1;
            } else {
              skip = !PropertyNameValidator.EqualsIgnoreCase(setting, "MULTIPLE");
              if (!skip) {
                result = 2;
              } else {
                skip = !PropertyNameValidator.EqualsIgnoreCase(setting, "BATCH_MANAGER");
                if (!skip) {
                  result = 3;
                }
              }
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Only a NativeQuery with more than one VALUES row leaves direct mode. Example: three rows
    /// with BulkInsertMode "General" give 3; with only a BULK_INSERT hint they give 1; with neither
    /// they give 2.
    /// </summary>
    protected internal virtual int GetBatchKind(ScopeContext scope, ParameterSetSource statement) {
      int result;
      bool skip;
      bool isQuery = statement is NativeQuery;
      if (isQuery) {
        // INSERT with VALUES: one or many rows?
        NativeQuery query = (NativeQuery)statement;
        ColumnCollection<FilterNode[]> rows = query.GetRows();
        skip = rows.GetCount() > 1;
        if (!skip) {
          result = 0;
        } else {
          skip = !PropertyNameValidator.EqualsIgnoreCase("General", Connection.GetString(ProviderOption.BulkInsertMode));
          if (!skip) {
            result = 3;
          } else {
            bool bulk = IsBulkInsert();
            if (bulk) {
              result = 1;
            } else {
              result = 2;
            }
          }
        }
      } else {
        result = 0;
      }
      return result;
    }

    /// <summary>
    /// Nothing is checked without a target table. Unless AllowViewWrites is on, a view with the
    /// target's name causes a throw.
    /// </summary>
    protected internal void ValidateTargetTable() {
      TableInfo[] tables;
      string operation;
      string property;
      bool skip = TargetTable == null;
      if (!skip) {
        skip = Connection.IsEnabled(ProviderOption.AllowViewWrites);
        if (!skip) {
          tables = FindTableObjects(this.GetScope(), "VIEW");
          skip = tables == null || !(tables.Length > 0);
          if (!skip) {
            throw MessageFormatter.CreateException("Statement", "Views cannot be inserted, updated or deleted.", new object[0]);
          } else {
          }
        }
        tables = FindTableObjects(this.GetScope(), "TABLE");
        // The insertable-style property is checked only when exactly one table matches the name;
        // no match or several matches skip the check.
        if (tables == null || !(tables.Length == 1)) {
        } else {
          operation = null;
          property = null;
          skip = !(base.Request.GetKind() == SqlNodeKind.Insert);
          if (!skip) {
            property = "IsInsertable";
            operation = "INSERT";
          } else {
            skip = !(base.Request.GetKind() == SqlNodeKind.Update);
            if (!skip) {
              property = "IsUpdateable";
              operation = "UPDATE";
            } else {
              skip = !(base.Request.GetKind() == SqlNodeKind.Delete);
              if (!skip) {
                property = "IsDeletable";
                operation = "DELETE";
              } else {
                skip = !(base.Request.GetKind() == SqlNodeKind.Upsert);
                if (!skip) {
                  property = "IsUpsertable";
                  operation = "UPSERT";
                }
              }
            }
          }

          // Request kinds other than the four listed leave property null and skip the check; a
          // property with no value counts as true because true is passed as ToBool's default.
          // Example: an INSERT into orders whose IsInsertable is "false" throws "Unable to perform
          // 'INSERT' operation on 'orders' table."
          skip = property == null || PropertyNameValidator.ToBool(tables[0].GetProperty(property), true);
          if (skip) {
          } else {
            string category = "ExecutionException";
            string message = "Unable to perform '{0}' operation on '{1}' table.";
            object[] args = new object[2];
            args[0] = operation;
            args[1] = TargetTable.GetName();
            throw MessageFormatter.CreateException(category, message, args);
          }
        }
      }
    }

    /// <summary>
    /// BatchSize 0 means not yet read; the first call stores the connection's maximum batch size.
    /// If that maximum is itself 0, it is queried again on each call.
    /// </summary>
    protected internal virtual int GetBatchSize() {
      int result;
      bool known = !(BatchSize == 0);
      if (!known) {
        BatchSize = BatchUtil.GetMaxBatchSize(Connection, 1);
      }
      result = BatchSize;
      return result;
    }

    /// <summary>
    /// The key columns are read on the first call and cached in Columns, so the scope passed to
    /// later calls is not used. A null lookup result is not cached and is read again next time.
    /// </summary>
    protected internal override ColumnInfo[] GetColumns(ScopeContext scope) {
      ColumnInfo[] result;
      bool known = !(Columns == null);
      if (!known) {
        Columns = scope.GetKeyColumns(TargetTable.GetCatalog(), TargetTable.GetSchema(), TargetTable.GetName());
      }
      result = Columns;
      return result;
    }

    protected internal ResultSet ExecuteWithParameters(SqlParser request, ParameterCache parameters) {
      // The statement tree is formatted back to SQL text and parsed again, and that new request
      // replaces the current one through SetRequest before binding.
      ParameterSetSource statement = request.GetStatement();
      request = SqlParser.Parse(SqlFormatter2.GetDefault().FormatStatement(statement));
      SetRequest(request);
      bool hasParameters = parameters != null && parameters.GetCount() > 0;
      if (hasParameters) {
        // Parameters are bound only when at least one is supplied.
        this.BindParameters(request, parameters, Settings.GetParameterStyle());
      }
      WarningNode executor = base.GetExecutor();
      CommandRequest commandRequest = new CommandRequest(request, GetQueryOptions(), (string)null, (string)null);
      // A new native command is prepared on each call and overwrites NativeCommand, including the
      // one ExecuteDirect reuses.
      NativeCommand = this.PrepareCommand(executor, commandRequest);
      ResultSet result = executor.Execute(NativeCommand, parameters, base.GetExecuteOptions());
      return result;
    }

    protected internal void ResetResultInfo() {
      // Dropping and recreating the LastResultInfo table leaves it empty with the handle's current
      // result-info columns.
      ConnectionHandle handle = Connection.GetHandle();
      bool missing = !handle.HasTable(ConnectionHandle.LastResultInfo);
      if (!missing) {
        handle.DropTable(ConnectionHandle.LastResultInfo);
      } else {
      }
      handle.CreateResultInfoTable();
    }

    protected internal ResultSet ExecuteAndCollectResults(SqlParser request, ParameterCache parameters) {
      // The result info is cleared first, so only rows written by this execution are read back;
      // the execution's own result is closed right away.
      ResetResultInfo();
      ExecuteWithParameters(request, parameters).Close();
      ConnectionHandle handle = Connection.GetHandle();
      BatchRequest reader = handle.OpenReader(ConnectionHandle.LastResultInfo);
      int affected = 0;
      int successIndex = reader.GetOrdinal("Success");
      int affectedIndex = reader.GetOrdinal("AffectedRows");
      int messageIndex = reader.GetOrdinal("ErrorMessage");
      int statusIndex = reader.GetOrdinal("ErrorStatusCode");
      // Successful rows add their AffectedRows value, with 1 passed as ToInt's fallback and any
      // negative count counted as 1. Example: (true, 5) and (true, -1) give 6. The first failed
      // row throws with its status code, or "BatchException" when that is empty.
      while (reader.Read()) {
        int rows = PropertyNameValidator.ToInt(reader.GetString(affectedIndex), 1);
        bool success = PropertyNameValidator.ToBool(reader.GetString(successIndex), false);
        if (success) {
          affected += rows >= 0 ? rows : 1;
        } else {
          string code = PropertyNameValidator.DefaultIfEmpty(reader.GetString(statusIndex), "BatchException");
          string message = reader.GetString(messageIndex);
          bool hasMessage = !PropertyNameValidator.IsNullOrEmpty(message);
          if (!hasMessage) {
            throw MessageFormatter.CreateException(code, "An unknown exception occurred.", new object[0]);
          } else {
            throw MessageFormatter.CreateException(code, message, new object[0]);
          }
        }
      }
      ResultSet result = new ResultBuilder(Connection, null).SetAffectedRows(affected).Build();
      return result;
    }

    protected internal TableInfo[] FindTableObjects(ScopeContext scope, string tableType) {
      string catalog, schema;
      TableInfo[] result;
      // Returns null without a target table. Otherwise the lookup is by the target's name, with a
      // catalog or schema missing from TargetTable taken from the Settings defaults.
      bool hasTable = !(TargetTable == null);
      if (!hasTable) {
        result = null;
      } else {
        bool empty = PropertyNameValidator.IsNullOrEmpty(TargetTable.GetCatalog());
        if (!empty) {
          catalog = TargetTable.GetCatalog();
        } else {
          catalog = Settings.GetDefaultCatalog();
          empty = catalog == null || catalog.Length != 0;
          if (!empty) {
            catalog = null;
          } else {
          }
        }

        empty = PropertyNameValidator.IsNullOrEmpty(TargetTable.GetSchema());
        if (!empty) {
          schema = TargetTable.GetSchema();
        } else {
          schema = Settings.GetDefaultSchema();
          empty = schema == null || schema.Length != 0;
          if (!empty) {
            schema = null;
          } else {
          }
        }

        // Any tableType other than "TABLE", in any letter case, looks up views.
        bool isTable = PropertyNameValidator.EqualsIgnoreCase(tableType, "TABLE");
        if (isTable) {
          result = scope.GetTables(catalog, schema, TargetTable.GetName());
        } else {
          result = scope.GetViews(catalog, schema, TargetTable.GetName());
        }
      }

      return result;
    }

    private ResultSet ExecuteBatchManagerInsert() {

      // A batch is created from the statement. Each VALUES row becomes one entry that runs the
      // same parameterized INSERT text, and the per-entry counts are summed into the affected row
      // total.
      BatchExecutor batch = Connection.CreateBatch(base.Request.GetStatement());
      LiteralNode source;
      // Kinds other than INSERT, such as upsert, read their columns and rows from the write query,
      // and TypeMapper supplies the matching keyword for the SQL text.
      if (base.Request.GetKind() != SqlNodeKind.Insert) {
        source = base.Request.GetWriteQuery();
      } else {
        source = base.Request.GetInsertQuery();
      }
      LiteralNode query = source;
      ColumnCollection<ColumnDefinition2> columns = query.GetColumns();
      ColumnInfo[] keyColumns = null;
      // If the schema cannot be read and FallbackOnFailure is set, columns built from the insert
      // are used instead. If that also fails, the original schema error is rethrown, not the
      // fallback's.
      try {
        keyColumns = this.GetColumns(this.GetScope());
      } catch (System.Exception schemaError) {
        if (FallbackOnFailure) {
          try {
            keyColumns = this.BuildColumnsFromInsert(columns);
          } catch (System.Exception) {
            throw schemaError;
          }
        } else {
          throw schemaError;
        }
      }

      // Parameter types are taken from matched by position, so matched[x] lines up with value x
      // only when each insert column matches exactly one schema column.
      ColumnInfo[] matched = this.MatchColumns(columns, keyColumns);
      ColumnCollection<FilterNode[]> rows = query.GetRows();
      SqlTextBuilder sql = new SqlTextBuilder();
      SqlFormatter2 formatter = SqlFormatter2.GetDefault();
      sql.Append(TypeMapper.GetKeyword(base.Request.GetKind())).Append(" INTO ").Append(TargetTable.GetQuotedName()).Append(" (").Append(formatter.FormatColumns(columns))
        .Append(") VALUES (");
      // Placeholders are numbered by column position; for three columns the text ends with VALUES
      // (@p0, @p1, @p2).
      for (int n = 0; n < columns.GetCount(); n++) {
        if (n != 0) {
          sql.Append(", ");
        }
        sql.Append("@p" + n);
      }
      sql.Append(")");

      SqlParser request = SqlParser.Parse(sql.ToString());
      int affected = 0;
      int rowCount = rows.GetCount();
      for (int n = 0; n < rowCount; n++) {
        ParameterCache parameters = new ParameterCache(rowCount);
        FilterNode[] values = rows.Get(n);
        for (int x = 0; x < values.Length; x++) {
          object value = values[x].GetOperand().GetValue();
          parameters.Add(new ParameterDefinition("@p" + x, matched[x].GetDataType(), value));
        }
        batch.AddBatch(null, request, parameters);
        // Each row is cleared from the query once its parameters are added, so the parsed values
        // can be released while later rows are still processed.
        rows.Set(n, null);

        if (PreBuildBatch) {
          parameters.Clear();
        }
      }
      rows.Clear(); // release the memory immediately

      try {
        // A null count array leaves affected at 0. The first entry with an error is rethrown, and
        // counts summed before it are discarded; the batch is closed either way.
        int[] counts = batch.ExecuteBatch();
        if (counts != null) {
          for (int n = 0; n < counts.Length; n++) {
            Exception error = batch.GetError(n);
            if (error == null) {
              affected += counts[n];
            } else {
              throw error;
            }
          }
        }
      } finally {
        batch.Close();
      }


      ResultSet result = new ResultBuilder(Connection, null).SetAffectedRows(affected).Build();
      return result;
    }

    /// <summary>
    /// Rows are written into a table created on the connection handle, then copied with the INSERT
    /// ... SELECT text from BuildSelectIntoSql; the affected rows are totalled from the result
    /// info.
    /// </summary>
    private ResultSet ExecuteTempTableInsert() {

      LiteralNode source;
      if (base.Request.GetKind() != SqlNodeKind.Insert) {
        source = base.Request.GetWriteQuery();
      } else {
        source = base.Request.GetInsertQuery();
      }

      LiteralNode query = source;
      TableName table = TargetTable;
      ColumnCollection<ColumnDefinition2> columns = query.GetColumns();
      ConnectionHandle handle = Connection.GetHandle();
      ValueEncoder encoder = Connection.GetEncoder();
      ColumnInfo[] keyColumns = null;
      try {
        keyColumns = this.GetColumns(this.GetScope());
      } catch (System.Exception schemaError) {
        if (FallbackOnFailure) {
          try {
            keyColumns = BuildColumnsFromInsert(columns);
          } catch (System.Exception) {
            throw schemaError;
          }
        } else {
          throw schemaError;
        }
      }

      try {
        // The table is created with the schema columns that match the insert columns, in
        // insert-column order.
        handle.CreateTable(table, this.MatchColumns(columns, keyColumns));

        ColumnCollection<FilterNode[]> rows = query.GetRows();
        for (int n = 0; n < rows.GetCount(); n++) {
          FilterNode[] values = rows.Get(n);
          ItemList row = new ItemList();
          for (int x = 0; x < values.Length; x++) {
            FilterOperand operand;
            // Every value must be a ColumnDefinition; any other node throws, naming the insert
            // column at the same position.
            if (values[x] is ColumnDefinition) {
              operand = values[x].GetOperand();
              // NULL operands become the value BatchUtil creates from the batch size, StreamValue
              // operands are passed through unchanged, and all other values go through the
              // connection's encoder.
              if (FilterOperator.Null == operand.GetKind()) {
                row.Add(BatchUtil.CreateNullValue((object)null, GetBatchSize()));
              } else {
                if (operand.GetValue() is StreamValue) {
                  row.Add(operand.GetValue());
                } else {
                  row.Add(encoder.Encode(operand.GetValue()));
                }
              }
            } else {
              string message = "Invalid value for the insert column '{0}'";
              object[] args = new object[1];
              args[0] = columns.Get(x).GetName();
              throw MessageFormatter.CreateException("Core", message, args);
            }
          }
          handle.InsertRow(table, row);
        }
        // No schema is passed because BuildSelectIntoSql builds its text only from the column list
        // and the target table.
        ResultSet result = this.ExecuteAndCollectResults(SqlParser.Parse(this.BuildSelectIntoSql(columns, null)), null);
        return result;
      } finally {
        // The created table is dropped and the handle flushed whether the copy succeeded or threw.
        handle.DropTable(table);
        handle.Flush();
      }
    }

    /// <summary>
    /// The same parameterized INSERT text used by the batch manager path is run once per row, and
    /// each row's affected count is added to the total.
    /// </summary>
    private ResultSet ExecuteRowByRow() {
      LiteralNode source;
      if (base.Request.GetKind() != SqlNodeKind.Insert) {
        source = base.Request.GetWriteQuery();
      } else {
        source = base.Request.GetInsertQuery();
      }

      LiteralNode query = source;
      ColumnCollection<ColumnDefinition2> columns = query.GetColumns();
      ColumnInfo[] matched = null;
      try {
        // Unlike the other two paths, the fallback columns here are used directly as the matched
        // list, without passing through MatchColumns.
        matched = this.MatchColumns(columns, this.GetColumns(this.GetScope()));
      } catch (System.Exception schemaError) {
        if (FallbackOnFailure) {
          try {
            matched = BuildColumnsFromInsert(columns);
          } catch (System.Exception) {
            throw schemaError;
          }
        } else {
          throw schemaError;
        }
      }

      ColumnCollection<FilterNode[]> rows = query.GetRows();
      SqlTextBuilder sql = new SqlTextBuilder();
      SqlFormatter2 formatter = SqlFormatter2.GetDefault();
      sql.Append(TypeMapper.GetKeyword(base.Request.GetKind())).Append(" INTO ").Append(TargetTable.GetQuotedName()).Append(" (").Append(formatter.FormatColumns(columns))
        .Append(") VALUES (");
      for (int n = 0; n < columns.GetCount(); n++) {
        if (n != 0) {
          sql.Append(", ");
        }
        sql.Append("@p" + n);
      }
      sql.Append(")");

      int affected = 0;
      for (int n = 0; n < rows.GetCount(); n++) {
        FilterNode[] values = rows.Get(n);
        ParameterCache parameters = new ParameterCache();

        for (int x = 0; x < values.Length; x++) {
          object value = values[x].GetOperand().GetValue();
          parameters.Add(new ParameterDefinition("@p" + x, matched[x].GetDataType(), value));
        }

        ResultSet rowResult = null;
        try {
          // The text is parsed again for each row because ExecuteWithParameters reformats and
          // replaces the request; each row's result is closed even if reading its count throws.
          rowResult = ExecuteWithParameters(SqlParser.Parse(sql.ToString()), parameters);
          affected += rowResult.GetAffectedRows();
        } finally {
          if (rowResult != null) {
            rowResult.Close();
          }
        }
      }

      ResultSet result = new ResultBuilder(Connection, null).SetAffectedRows(affected).Build();
      return result;
    }

    private ColumnInfo[] MatchColumns(ColumnCollection<ColumnDefinition2> insertColumns, ColumnInfo[] schema) {
      // With UseInsertColumnSchema on, each insert column's own name and type are used and the
      // schema is ignored. Otherwise, for each insert column, every schema column with the same
      // name in any letter case is appended. A name with no match adds nothing and a repeated name
      // adds several entries. Example: insert columns (B, a) and schema [a, b, c] give [b, a].
      bool useInsertSchema = Connection.GetBool(ProviderOption.UseInsertColumnSchema, false);
      DataSource matched = new DataSource();
      foreach (ColumnDefinition2 insertColumn in insertColumns) {
        if (!useInsertSchema) {
          foreach (ColumnInfo column in schema) {
            bool same = PropertyNameValidator.EqualsIgnoreCase(insertColumn.GetName(), column.GetName());
            if (same) {
              matched.Add(column);
            }
          }
        } else {
          matched.Add(new ColumnInfo(insertColumn.GetName(), insertColumn.GetDataType()));
        }
      }
      ColumnInfo[] result = matched.ToArray();
      return result;
    }

    private ColumnInfo[] BuildColumnsFromInsert(ColumnCollection<ColumnDefinition2> insertColumns) {
      // Each column takes its source name and name from the insert column, and its type code from
      // the value's operand; the connection's converter turns that code into a type name.
      DataSource built = new DataSource();
      TypeConverter converter = Connection.GetTypeConverter();
      for (int n = 0; n < insertColumns.GetCount(); n++) {
        ColumnDefinition2 column = insertColumns.Get(n);
        FilterOperand operand = column.GetValue().GetOperand();
        string sourceName = column.GetSourceName();
        string name = column.GetName();
        built.Add(new ColumnInfo(sourceName, sourceName, name, name, operand.GetTypeCode(), converter.GetTypeName(operand.GetTypeCode())));
      }  // for all columns in insert operation
      ColumnInfo[] result = built.ToArray();
      return result;
    }

    /// <summary>Clears the cached queries of the target table.</summary>
    private void ClearQueryCache() {
      // The cached queries keyed by the target table's name are invalidated. A missing cache is
      // skipped, and any failure is logged as a warning in category 4 rather than thrown, so an
      // insert that already ran is not reported as failed.
      try {
        QueryCache cache = Connection.GetCacheManager().GetQueryCache(false);
        bool missing = cache == null;
        if (!missing) {
          cache.Invalidate(PropertyNameValidator.ToKey(TargetTable.GetName()));
        }
      } catch (System.Exception error) {
        SchemaConnection connection = Connection;
        int category = 4;
        LogLevel level = LogLevel.Warning;
        string message = "Cache failed: {0}";
        object[] args = new object[1];
        args[0] = PropertyNameValidator.GetMessage(error);
        connection.Log(category, level, MessageFormatter2.Format(message, args), new object[0]);
      }
    }

    /// <summary>Rewrites a subquery that feeds the insert when it can be inlined.</summary>
    private bool TryInlineSelectSource() {
      // Only a NativeQuery whose source is a subquery is rewritten, and the source is replaced
      // only when the rewritten select is no longer a subquery; the return value says whether that
      // replacement happened.
      bool result = false;
      ParameterSetSource statement = base.Request.GetStatement();
      bool hasSource = statement is NativeQuery && ((NativeQuery)statement).GetSource() != null;
      if (hasSource) {
        bool isSubquery = ((NativeQuery)statement).GetSource().IsSubquery();
        if (isSubquery) {
          SqlParser source = new SqlParser((ParameterSetSource)((NativeQuery)statement).GetSource());
          SqlParser rewritten = SubqueryRewriter.Rewrite(source, this);
          result = !rewritten.GetSelect().IsSubquery();
          if (result) {
            ((NativeQuery)base.Request.GetStatement()).SetSource(rewritten.GetSelect());
          }
        }
      }
      return result;
    }

    /// <summary>Validates the insert columns against the constraints configured for the connection.</summary>    
    private static void ValidateColumnConstraints(NativeQuery query, ColumnInfo[] columns, string[] checks) {
      // Null query or columns skip all checks. Each check runs only when its name, "ReadOnly",
      // "Nullable" or "NotExists", is in the list.
      bool checkReadOnly, checkNullable, checkExists;
      bool found;
      bool check = query != null && columns != null;
      if (!check) {
        return;
      }

      checkReadOnly = PropertyNameValidator.IndexOf(checks, "ReadOnly") > -1;
      checkNullable = PropertyNameValidator.IndexOf(checks, "Nullable") > -1;
      checkExists = PropertyNameValidator.IndexOf(checks, "NotExists") > -1;

      // Insert columns are matched to schema columns by name in any letter case. A matched
      // read-only column, or a non-nullable column given the null operand, throws; a column that
      // matches nothing throws only when "NotExists" is checked.
      foreach (ColumnDefinition2 insertColumn in query.GetColumns()) {
        found = false;
        foreach (ColumnInfo column in columns) {
          check = !(PropertyNameValidator.EqualsIgnoreCase(insertColumn.GetName(), column.GetName()));
          if (!check) {
            found = true;
            if (checkReadOnly && column.IsReadOnly()) {
              string category = "ReadOnlyException";
              string message = "Column [{0}] could not be inserted. This column is read-only.";
              object[] args = new object[1];
              args[0] = insertColumn.GetName();
              throw MessageFormatter.CreateException(category, message, args);
            }
            if (checkNullable && !(column.IsNullable()) && (insertColumn.GetValue().GetOperand() == FilterOperand.Null())) {
              string category = "NullableException";
              string message = "Column [{0}] could not be inserted. This column can`t be null.";
              object[] args = new object[1];
              args[0] = insertColumn.GetName();
              throw MessageFormatter.CreateException(category, message, args);
            }
          }
        }

        check = checkExists && !found;
        if (check) {
          string category = "NotExistsException";
          string message = "Column [{0}] could not be inserted. This column doesn't exist.";
          object[] args = new object[1];
          args[0] = insertColumn.GetName();
          throw MessageFormatter.CreateException(category, message, args);
        }
      }
    }

    /// <summary>Checks that the values of the insert columns suit the column types.</summary>
    protected internal static void ValidateValues(ParameterSetSource source, ColumnInfo[] columns) {
      FilterNode value;
      FilterOperand operand;
      FilterOperator kind;
      int dataType;
      // Null source or columns skip validation. Each insert column is checked against the first
      // schema column with the same name only, because of the break after the switch.
      bool check = source != null && columns != null;
      if (!check) {
        return;
      }

      foreach (ColumnDefinition2 insertColumn in source.GetColumns()) {
        foreach (ColumnInfo column in columns) {
          check = !(PropertyNameValidator.EqualsIgnoreCase(insertColumn.GetName(), column.GetName()));
          if (!check) {
            value = insertColumn.GetValue();
            operand = value.GetOperand();
            kind = operand.GetKind();
            dataType = column.GetDataType();
            // Type code 13 is accepted by every checked operand kind. Object and Null operands are
            // not checked, and insert columns with no matching schema column are ignored.
            switch (kind) {
              case FilterOperator.String:
              // A string fits type codes 16, 23, 9 and 13. For codes 17, 5 and 6, which also
              // accept DateTime operands, it fits only when IsNonDateValue is false; any other
              // code throws.
              check = 16 == dataType || 23 == dataType || 9 == dataType || 13 == dataType;
              if (!check) {
                check = ObjectLookup.IsNonDateValue(value);
                if (!check) {
                  check = !(17 == dataType || 5 == dataType || 6 == dataType);
                }
                if (check) {
                  throw MessageFormatter.CreateException("", "Can not insert or update the illegal value '{0}' to the column '{1}({2})'.", new object[] { operand.Format(null), column.GetName(), DateOffset.GetTypeName(dataType) });
                }
              }
              break;
              case FilterOperator.Boolean:
              check = 3 == dataType || 13 == dataType;
              if (!check) {
                throw MessageFormatter.CreateException("", "Can not insert or update the illegal value '{0}' to the column '{1}({2})'.", new object[] { operand.Format(null), column.GetName(), DateOffset.GetTypeName(dataType) });
              }
              break;
              case FilterOperator.Integer:
              // Integer literals fit any type code that DateOffset reports as integer or decimal,
              // as well as code 13.
              check = (DateOffset.IsInteger(dataType) || DateOffset.IsDecimal(dataType)) || 13 == dataType;
              if (!check) {
                throw MessageFormatter.CreateException("", "Can not insert or update the illegal value '{0}' to the column '{1}({2})'.", new object[] { operand.Format(null), column.GetName(), DateOffset.GetTypeName(dataType) });
              }
              break;
              case FilterOperator.DateTime:
              check = 17 == dataType || 5 == dataType || 6 == dataType || 13 == dataType;
              if (!check) {
                throw MessageFormatter.CreateException("", "Can not insert or update the illegal value '{0}' to the column '{1}({2})'.", new object[] { operand.Format(null), column.GetName(), DateOffset.GetTypeName(dataType) });
              }
              break;
              case FilterOperator.Decimal:
              check = 1 == dataType || 1 == dataType || 1 == dataType || 1 == dataType
                || 13 == dataType;
              if (!check) {
                throw MessageFormatter.CreateException("", "Can not insert or update the illegal value '{0}' to the column '{1}({2})'.", new object[] { operand.Format(null), column.GetName(), DateOffset.GetTypeName(dataType) });
              }
              break;
              case FilterOperator.Object:
              break;
              case FilterOperator.Null:
              break;
            }
            break;
          }
        }
      }
    }

    /// <summary>Assigns the table columns to an INSERT with VALUES but no column list,
    /// checking the number of values in each row.</summary>
    private bool CheckValuesColumns(NativeQuery query) {
      // For an INSERT ... VALUES with no column list, the schema's writable columns are assigned
      // to the values in order; the return value is true once the column list is set.
      ColumnCollection<ColumnDefinition2> resolved = new ColumnCollection<ColumnDefinition2>();
      bool singleRow = true;
      bool result;

      ColumnCollection<FilterNode[]> rows = query.GetRows();
      // With several rows, every row must have the width of the first, and the resolved columns
      // get names only, not values.
      if (rows.GetCount() > 1) {
        int width = rows.Get(0).Length;
        for (int n = 0; n < rows.GetCount(); n++) {
          FilterNode[] row = rows.Get(n);
          bool sameWidth = row.Length == width;
          if (!sameWidth) {
            throw MessageFormatter.CreateException("", MessageFormatter.Format("The number of columns for each row in a table value constructor must be the same.", new object[0]), new object[0]);
          }
        }
        singleRow = false;
      }
      // An empty first row leaves the query unchanged and returns false.
      bool hasValues = rows.Get(0).Length > 0;
      if (!hasValues) {
        result = false;
        return result;
      }

      ColumnInfo[] columns = GetColumns(this.GetScope());
      FilterNode[] values = rows.Get(0);
      int valueIndex = 0, columnIndex = 0;
      for (; columnIndex < columns.Length; columnIndex++) {
        // The walk stops at the first writable column left without a value. In the multi-row case
        // valueIndex stays 0, so every writable column is named.
        if (!(valueIndex < values.Length) && IsWritableColumn(columns[columnIndex])) {
          break;
        }
        ColumnInfo column = columns[columnIndex];
        if (!IsWritableColumn(column)) {
          continue;
        }
        string name = column.GetName();
        if (singleRow) {
          resolved.Add(new EntityReference(name, values[valueIndex++]));
        } else {
          resolved.Add(new EntityReference(name));
        }
      }
      // Example: schema (id auto-increment, name, age) with VALUES ('x', 3) skips id, assigns name
      // and age, and passes with 2 resolved columns and index 3 of 3. VALUES ('x') stops at age
      // with index 2 and throws; VALUES ('x', 3, 4) resolves 2 of 3 values and throws.
      bool matches = values.Length == resolved.GetCount() && columnIndex == columns.Length;
      if (matches) {
        query.SetColumns(resolved);   // reset the table columns state
        result = true;
      } else {
        throw MessageFormatter.CreateException("", MessageFormatter.Format("Column name or number of supplied values does not match table definition.", new object[0]), new object[0]);
      }

      return result;
    }

    /// <summary>
    /// Auto-increment and read-only columns are never given values from a VALUES list without
    /// columns.
    /// </summary>
    private static bool IsWritableColumn(ColumnInfo column) {
      bool result;
      result = !column.IsAutoIncrement() && !column.IsReadOnly();
      return result;
    }

  }
}
