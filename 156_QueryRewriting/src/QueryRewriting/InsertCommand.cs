/*
 * Runs an INSERT or other change statement using one of four strategies held in BatchMode. Mode 0
 * sends a single prepared statement. Mode 1 loads a staging table and then runs INSERT ... SELECT.
 * Mode 3 feeds rows through a batch writer, and mode 2 or any other value executes one
 * parameterized statement per row. PrepareExecution binds, rewrites and validates the query and
 * chooses the mode last; CreatePlan then dispatches on it. When the UpdateLastResultInfo setting
 * is on, outcomes are written as rows into a results table in the data source's table cache, and
 * ExecuteNonQuery reads that table back to count affected rows and surface failures. Column
 * metadata is loaded once into Columns, and preparedStatement is shared and replaced by the
 * execution paths.
 */
namespace QueryRewriting {
    internal class InsertCommand : QueryExecutor2 {
        /// <summary>
        /// Holds 0, 1, 2 or 3 as set by GetBatchMode; CreatePlan treats any other value like 2.
        /// </summary>
        protected internal int BatchMode;
        protected internal OptionKey BatchModeOption;
        /// <summary>
        /// Filled on the first GetRowTypes call and returned unchanged afterwards.
        /// </summary>
        protected internal ColumnInfo2[] Columns;
        /// <summary>
        /// Kept only when execution flag 32 asks for a secondary cursor; ReleaseNode clears it.
        /// </summary>
        protected internal IItemCollection BatchHandle;
        /// <summary>
        /// When true, each row's bind list is emptied right after the batch writer takes it.
        /// </summary>
        protected internal bool ClearParameters = false;
        /// <summary>
        /// Zero means not loaded yet.
        /// </summary>
        protected internal int CachedBatchSize = 0;
        protected internal bool UseFallbackSchema = false;
        public InsertCommand() {
            BatchMode = 0;
            BatchModeOption = OptionKey.BatchInsertMode;
        }
        public override void RefreshObjectName() {
            base.RefreshObjectName();
            UseFallbackSchema = dataSource.GetBoolOptionOr(OptionKey.FallbackSchema, false);
            string[] flags = dataSource.GetStringArrayOptionOr(OptionKey.DriverFlags, null);
            // This only ever turns the flag on; nothing here turns it back off.
            if (StringUtil2.Contains(flags, "PreBuildBatchParameters")) {
                ClearParameters = true;
            }
        }
        public override void ReleaseNode() {
            // Batch-wrapped or deferred commands that return rows own a table in the cache, which
            // is dropped here.
            if (this.IsBatchWrapped() || this.IsDeferred()) {
                if (returnsRows) {
                    BulkRowsManager tables = dataSource.GetTableCache();
                    SelectQuery owner = GetOwnerTable();
                    if (owner != null && tables.TableExists(owner)) {
                        tables.DropTable(owner);
                    }
                }
            }
            if (BatchHandle != null) {
                try {
                    // Errors while clearing are ignored, so the handle is still dropped and base
                    // cleanup still runs.
                    BatchHandle.ClearItems();
                } catch (System.Exception) {
                }
                BatchHandle = null;
            }
            base.ReleaseNode();
        }
        public override IItemCollection CreatePlan() {
            if (BatchMode == 0) {
                return this.GetQuery();
            }
            if (BatchMode == 1) {
                return ExecuteBulk();
            }
            if (BatchMode == 3) {
                return ExecuteWithBatchWriter();
            }
            return this.ExecuteRowByRow();
        }
        protected internal IItemCollection GetQuery() {
            IQuerySource source = this.GetStatementFactory();
            IItemCollection result;
            BulkRowsManager tables;
            try {
                // An existing statement is reused only if a cursor is also present; otherwise a
                // fresh one is built from the current query, and objectName is refreshed first.
                if (this.preparedStatement != null && this.cursor != null) {
                    result = source.GetItemOptions(this.preparedStatement, base.boundParameters, executionFlags);
                } else {
                    objectName = this.GetObjectNameValue();
                    ConnectionSource request = new ConnectionSource(query, timeout, (string)null, this.GetStatementId());
                    this.preparedStatement = CreatePreparedStatement(source, request);
                    result = source.GetItemOptions(this.preparedStatement, base.boundParameters, executionFlags);
                }
            } catch (System.Exception ex) {
                // On failure, a row is recorded with Success "false", the error message in slot 2
                // and "0" in slot 4. It is padded with nulls to the results table's column count,
                // and then the original exception is rethrown.
                if (dataSource.GetSettingBool("UpdateLastResultInfo", false)) {
                    if (!(this.IsBatchWrapped() || this.IsDeferred())) {
                        tables = dataSource.GetTableCache();
                        ClearResultInfo();
                        int columnCount = tables.GetResultColumns().Count();
                        RowValues row = new RowValues();
                        row.Add("false");
                        row.Add((object)null);
                        row.Add(StringUtil2.GetMessage(ex));
                        row.Add((object)null);
                        row.Add("0");
                        while (row.Count() < columnCount) {
                            row.Add((object)null);
                        }
                        tables.AppendRow(BulkRowsManager.ResultsTableName, row);
                    }
                }
                throw;
            } finally {
                // Runs whether execution succeeded or failed, so the owner table never outlives
                // this call.
                if (returnsRows && (this.IsBatchWrapped() || this.IsDeferred())) {
                    tables = dataSource.GetTableCache();
                    SelectQuery owner = GetOwnerTable();
                    if (owner != null && tables.TableExists(owner)) {
                        tables.DropTable(owner);
                    }
                }
            }
            try {
                InvalidateCache();
                return result;
            } catch (System.Exception) {
                if (result != null) {
                    try {
                        // On failure the collection is cleared before the exception is rethrown,
                        // so its items are not left open.
                        result.ClearItems();
                    } catch (System.Exception) {
                    }
                }
                throw;
            }
        }
        protected internal override void TrackUsage() {
            if (useSchemaCache && (this.IsBatchWrapped() || this.IsDeferred())) {
                // Recreates an empty results table before usage is tracked for batch-wrapped or
                // deferred commands that use the schema cache.
                ClearResultInfo();
            }
            base.TrackUsage();
        }
        protected internal override void OnInitialize() {
            if (!dataSource.ReadLeadingFlag()) {
                BindParameters();
            }
        }
        /// <summary>
        /// The order matters. Binding precedes the rewrite, validation sees the rewritten query,
        /// and the batch mode is chosen last so it counts the value rows of the final query.
        /// </summary>
        public override void PrepareExecution() {
            if (!dataSource.ReadLeadingFlag()) {
                BindParameters();
                if (TryRewriteQuery()) {
                    objectName = this.GetObjectNameValue();
                }
                // The statement info check rejects views and tables whose metadata forbids the
                // operation. It runs only when validation is not skipped and the command closes on
                // completion.
                if (!dataSource.GetConnectionStringBuilder().SkipsValidation() && closeOnCompletion) {
                    this.GetStatementInfo();
                }
                string[] checks = dataSource.GetStringArrayOptionOr(OptionKey.ColumnValidation, null);
                if (!dataSource.GetConnectionStringBuilder().SkipsValidation() && checks != null && checks.Length > 0) {
                    ValidateColumns(query.GetInsertTarget(), this.GetRowTypes(this.GetBinder()), checks);
                }
                BatchMode = this.GetBatchMode();
            }
        }
        public override void ValidateQuery() {
            base.ValidateQuery();
            if (this.isPassThrough && query.GetInsertTarget() != null) {
                CheckReadOnly(TraceFlags.Insert, "INSERT");
            }
            if (!dataSource.ReadLeadingFlag()) {
                ApplyCatalogFilter();
                // A batch-wrapped command without bulk insert support fails here rather than at
                // execution.
                if (this.IsBatchWrapped() && !this.UsesBulkInsert()) {
                    throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidOperation, "Batch operations are not supported.", new object[0]);
                }
            }
        }
        protected internal override IItemCollection WrapPlan(IItemCollection plan) {
            plan = base.WrapPlan(plan);
            ResultState state = dataSource.GetViewCache();
            // The view cache is initialized with the plan first, because the result rows and
            // positions read below come from it.
            state.Initialize(objectName, query, plan);
            if (dataSource.GetSettingBool("UpdateLastResultInfo", false)) {
                if (!(this.IsBatchWrapped() || this.IsDeferred())) {
                    ClearResultInfo();
                    BulkRowsManager tables = dataSource.GetTableCache();
                    ResultList<ResultRow> lastResults = state.GetLastResults();
                    // Each last-result row is written with Success "true", three nulls and the
                    // result position in slot 4. Data values follow from result column 5 onward,
                    // looked up by column name.
                    for (int rowIndex = 0; rowIndex < lastResults.Count(); rowIndex++) {
                        ResultRow lastRow = lastResults.Get(rowIndex);
                        RowValues row = new RowValues();
                        row.Add("true");
                        row.Add((object)null);
                        row.Add((object)null);
                        row.Add((object)null);
                        row.Add(string.Concat(state.GetResultPosition()));
                        ResultList<ColumnInfo2> resultColumns = tables.GetResultColumns();
                        for (int columnIndex = 5; columnIndex < resultColumns.Count(); columnIndex++) {
                            row.Add(lastRow.GetValue(resultColumns.Get(columnIndex).GetName()));
                        }
                        tables.AppendRow(BulkRowsManager.ResultsTableName, row);
                    }
                }
            }
            // The count is read before the plan may be cleared below.
            int affected = plan.GetItemCapacity();
            if ((executionFlags & 32) > 0) {
                BatchHandle = state.GetSecondaryCursor();
            } else {
                plan.ClearItems();
            }
            // The caller receives only the affected count, not the rows.
            return new ResultSetBuilder(dataSource, null).CreateSizedResult(affected).GetResult();
        }
        /// <summary>
        /// Each step is OR-ed into changed, so every step runs even after an earlier one reports a
        /// change. The steps run in this order: normalization, subquery rewrite, rewrite rules,
        /// base rewrite, and then column filling for inserts.
        /// </summary>
        public override bool TryRewriteQuery() {
            if (!dataSource.ReadLeadingFlag()) {
                NormalizeRewriter normalizer = new NormalizeRewriter(dataSource);
                if (dataSource.GetSettingBool("AllowNormalizeBitAsBool", false)) {
                    normalizer.SetColumns(this.GetRowTypes(this.GetBinder()));
                }
                if (normalizer.VisitStatement(query)) {
                    SetQueryAndBind(query);
                }
            }
            bool changed = GetFlags();
            // Rules are taken from the session only when parameter arrays are supported; otherwise
            // an empty rule set is applied.
            string[] rules = this.SupportsParameterArray() ? (string[])session.GetRawOption(OptionKey.RewriteRules) : ArrayFactory.EmptyRules;
            ArrayFactory factory = ArrayFactory.FromRules(rules);
            this.ApplyRules(query, factory);
            changed |= factory.HasChanges();
            changed |= base.TryRewriteQuery();
            if (query.GetOperation() == ChangeOperation.Insert) {
                UpdateQuery target = query.GetInsertTarget();
                // Column names are filled in from table metadata only for inserts that have no
                // column list and no source query, and only when validation is not skipped.
                if (!(dataSource.GetConnectionStringBuilder().SkipsValidation() || target.GetColumns().Count() != 0 || target.GetSourceQuery() != null)) {
                    changed |= InsertValueConstructor(target);
                }
            }
            return changed;
        }
        protected internal virtual bool IsBatchWrapped() {
            return false;
        }
        protected internal virtual SelectQuery GetOwnerTable() {
            return null;
        }
        protected internal virtual bool UsesBulkInsert() {
            // True when the API type is "General" or the bulk operation names for the root include
            // BULK_INSERT.
            return StringUtil2.EqualsIgnoreCase("General", dataSource.GetStringOption(OptionKey.ApiType)) || StringUtil2.Contains(dataSource.GetBulkOperationNames(query.GetRoot()), "BULK_INSERT");
        }
        protected internal virtual bool IsDeferred() {
            return false;
        }
        /// <summary>
        /// Example: target T with columns A, B produces INSERT INTO T (A, B) SELECT A, B FROM
        /// followed by the staging table name derived from T.
        /// </summary>
        protected internal virtual string BuildInsertSelectSql(ExpressionList<Expression2> columns, ColumnInfo2[] columnInfos) {
            Printer printer = Printer.GetDefault();
            string columnList = printer.FormatColumnList(columns);
            TextBuilder sql = new TextBuilder();
            sql.Append("INSERT INTO ").Append(printer.FormatTable(objectName)).Append(" (").Append(columnList).Append(") ").Append("SELECT ").Append(columnList).Append(" FROM " + printer.FormatTable(NameNormalizer.ToStagingTable(objectName)));
            return sql.ToString();
        }
        protected internal int GetBatchMode() {
            if (this.IsBatchWrapped()) {
                return 0;
            }
            // The mode computed from the query acts as the default. A non-empty option of NONE,
            // BULK, MULTIPLE or BATCH_MANAGER overrides it with 0, 1, 2 or 3, and any other text
            // leaves the default in place.
            int mode = GetBatchModeFor(this.GetBinder(), query.GetRoot());
            string setting = dataSource.GetStringOption(BatchModeOption);
            if (!StringUtil2.IsNullOrEmpty(setting)) {
                if (StringUtil2.EqualsIgnoreCase(setting, "NONE")) {
                    mode = 0;
                } else if (StringUtil2.EqualsIgnoreCase(setting, "BULK")) {
                    mode = 1;
                } else if (StringUtil2.EqualsIgnoreCase(setting, "MULTIPLE")) {
                    mode = 2;
                } else if (StringUtil2.EqualsIgnoreCase(setting, "BATCH_MANAGER")) {
                    mode = 3;
                }
            }
            return mode;
        }
        protected internal virtual int GetBatchModeFor(IDataSource source, QueryNode node) {
            if (node is UpdateQuery) {
                UpdateQuery insert = (UpdateQuery)node;
                ExpressionList<Expression[]> rows = insert.GetValueRows();
                // Zero or one value row always executes as a single statement.
                if (rows.Count() <= 1) {
                    return 0;
                }
                if (StringUtil2.EqualsIgnoreCase("General", dataSource.GetStringOption(OptionKey.ApiType))) {
                    return 3;
                }
                if (this.UsesBulkInsert()) {
                    return 1;
                }
                return 2;
            }
            return 0;
        }
        protected internal void GetStatementInfo() {
            if (objectName != null) {
                IFormatter3 formatter = (IFormatter3)dataSource.GetRawOption(OptionKey.ErrorFormatter);
                string details = formatter == null ? null : formatter.Format(dataSource, query, query.GetOperation());
                TableInfo[] tables;
                // Views are rejected outright whenever modifying them is not allowed and the view
                // lookup returns anything.
                if (!dataSource.GetBoolOption(OptionKey.AllowViewModification)) {
                    tables = this.GetTableMetadata(this.GetBinder(), "VIEW");
                    if (tables != null && tables.Length > 0) {
                        throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidOperation, AppendDetails("Views cannot be inserted, updated or deleted.", details), new object[0]);
                    }
                }
                tables = this.GetTableMetadata(this.GetBinder(), "TABLE");
                // The per-operation permission is checked only when exactly one table matches. A
                // missing property or one ToBool cannot read falls back to true, which allows the
                // operation.
                if (tables != null && tables.Length == 1) {
                    string operation = null;
                    string property = null;
                    if (query.GetOperation() == ChangeOperation.Insert) {
                        property = "IsInsertable";
                        operation = "INSERT";
                    } else if (query.GetOperation() == ChangeOperation.Update) {
                        property = "IsUpdateable";
                        operation = "UPDATE";
                    } else if (query.GetOperation() == ChangeOperation.Delete) {
                        property = "IsDeletable";
                        operation = "DELETE";
                    } else if (query.GetOperation() == ChangeOperation.Upsert) {
                        property = "IsUpsertable";
                        operation = "UPSERT";
                    }
                    if (!(property == null || StringUtil2.ToBool(tables[0].ResolveText(property), true))) {
                        string message = StringUtil2.Format("Unable to perform '{0}' operation on '{1}' table.", new string[] { operation, objectName.GetName() });
                        throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidOperation, AppendDetails(message, details), new object[0]);
                    }
                }
            }
        }
        /// <summary>
        /// An empty message gets a generic text. Both parts are trimmed and joined with one space,
        /// and the details are dropped when empty.
        /// </summary>
        private string AppendDetails(string message, string details) {
            if (StringUtil2.IsNullOrEmpty(message)) {
                message = "An unknown exception occurred.";
            }
            message = message.Trim();
            if (StringUtil2.IsNullOrEmpty(details)) {
                return message;
            }
            details = details.Trim();
            return message + " " + details;
        }
        protected internal virtual int GetBatchSize() {
            if (CachedBatchSize == 0) {
                // A result of 0 is not cached, so the lookup repeats on the next call.
                CachedBatchSize = QueryValidator2.GetNullHandlingFlags(dataSource, 1);
            }
            return CachedBatchSize;
        }
        protected internal override ColumnInfo2[] GetRowTypes(IDataSource source) {
            if (Columns == null) {
                // Once loaded, the same array is returned even if a different source is passed
                // later.
                Columns = source.LoadColumns(objectName.GetCatalog(), objectName.GetSchema(), objectName.GetName());
            }
            return Columns;
        }
        protected internal IItemCollection ExecuteStatement(ICommandText command, BindParameterList parameters) {
            QueryNode root = command.GetRoot();
            // The root is printed and parsed again, so the statement that runs reflects every tree
            // change made so far. A new prepared statement then replaces the shared one.
            command = ICommandText.Parse(Printer.GetDefault().Format(root));
            this.ApplyOptions(command);
            if (parameters != null && parameters.Count() > 0) {
                BindParameterValues(command, parameters, session.GetServerOptions());
            }
            IQuerySource source = this.GetStatementFactory();
            ConnectionSource request = new ConnectionSource(command, this.GetTimeout(), (string)null, (string)null);
            this.preparedStatement = CreatePreparedStatement(source, request);
            return source.GetItemOptions(this.preparedStatement, parameters, base.GetFlags());
        }
        protected internal void ClearResultInfo() {
            BulkRowsManager tables = dataSource.GetTableCache();
            if (tables.TableExists(BulkRowsManager.ResultsTableName)) {
                tables.DropTable(BulkRowsManager.ResultsTableName);
            }
            tables.CreateResultsTable();
        }
        protected internal IItemCollection ExecuteNonQuery(ICommandText command, BindParameterList parameters) {
            // The results table is emptied first so that only rows from this execution are
            // counted.
            ClearResultInfo();
            ExecuteStatement(command, parameters).ClearItems();
            BulkRowsManager tables = dataSource.GetTableCache();
            ResultReaderBase reader = tables.OpenReader(BulkRowsManager.ResultsTableName);
            try {
            int affected = 0;
            int successOrdinal = reader.GetOrdinal("Success");
            int affectedRowsOrdinal = reader.GetOrdinal("AffectedRows");
            int messageOrdinal = reader.GetOrdinal("ErrorMessage");
            int statusCodeOrdinal = reader.GetOrdinal("ErrorStatusCode");
            while (reader.Advance()) {
                // An AffectedRows value that is missing or unreadable counts as 1, and so does a
                // negative one. For example, successful rows reporting 3 and -1 add up to 4.
                int rows = StringUtil2.ToInt(reader.GetStringValue(affectedRowsOrdinal), 1);
                bool success = StringUtil2.ToBool(reader.GetStringValue(successOrdinal), false);
                if (success) {
                    affected += rows >= 0 ? rows : 1;
                } else {
                    // The first failed row stops the loop and throws, with "BatchException" used
                    // as the code when none is recorded.
                    string code = StringUtil2.DefaultIfEmpty(reader.GetStringValue(statusCodeOrdinal), "BatchException");
                    string message = reader.GetStringValue(messageOrdinal);
                    throw ExceptionConverter.WrapRecord(new EvdeFen.Sql.ErrorRecord.ErrorRecordBuilder().WithSource(ErrorCode.BatchFailure).WithMessage(StringUtil2.IsNullOrEmpty(message) ? "An unknown exception occurred." : message).WithPropertyIfValid("exception.code", code).Complete());
                }
            }
            return new ResultSetBuilder(dataSource, null).CreateSizedResult(affected).GetResult();
            } finally {
                reader.Close();
            }
        }
        protected internal TableInfo[] GetTableMetadata(IDataSource source, string tableType) {
            if (objectName == null) {
                return null;
            }
            string catalog;
            string schema;
            // A name part that is absent falls back to the session default, and an empty default
            // is passed on as null.
            if (!StringUtil2.IsNullOrEmpty(objectName.GetCatalog())) {
                catalog = objectName.GetCatalog();
            } else {
                catalog = session.GetDefaultCatalog();
                if (catalog != null && catalog.Length == 0) {
                    catalog = null;
                }
            }
            if (!StringUtil2.IsNullOrEmpty(objectName.GetSchema())) {
                schema = objectName.GetSchema();
            } else {
                schema = session.GetDefaultSchema();
                if (schema != null && schema.Length == 0) {
                    schema = null;
                }
            }
            // "TABLE" loads through LoadParameters; any other type loads through LoadForeignKeys.
            if (StringUtil2.EqualsIgnoreCase(tableType, "TABLE")) {
                return source.LoadParameters(catalog, schema, objectName.GetName());
            }
            return source.LoadForeignKeys(catalog, schema, objectName.GetName());
        }
        protected internal bool GetFlags() {
            bool changed = false;
            QueryNode root = query.GetRoot();
            if (root is UpdateQuery && ((UpdateQuery)root).GetSourceQuery() != null) {
                if (((UpdateQuery)root).GetSourceQuery().RequiresRewrite()) {
                    ICommandText source = new ICommandText((QueryNode)((UpdateQuery)root).GetSourceQuery());
                    ICommandText rewritten = SubqueryRewriter.Rewrite(source, this);
                    // The source query is replaced only when the rewritten select no longer
                    // requires rewriting; otherwise the original stays and changed remains false.
                    changed = !rewritten.GetSelectNode().RequiresRewrite();
                    if (changed) {
                        ((UpdateQuery)query.GetRoot()).SetSourceQuery(rewritten.GetSelectNode());
                    }
                }
            }
            return changed;
        }
        private IItemCollection ExecuteWithBatchWriter() {
            IBatchWriter writer = dataSource.CreateOperation(query.GetRoot());
            QualifiedTarget target;
            if (query.GetOperation() != ChangeOperation.Insert) {
                target = query.GetUpdateTarget();
            } else {
                target = query.GetInsertTarget();
            }
            ExpressionList<Expression2> columns = target.GetColumns();
            ColumnInfo2[] columnInfos = null;
            // When metadata cannot be loaded and the fallback schema option is set, column types
            // are taken from the values themselves; otherwise the failure propagates.
            try {
                columnInfos = this.GetRowTypes(this.GetBinder());
            } catch (System.Exception) {
                if (UseFallbackSchema) {
                    columnInfos = this.BuildColumnsFromValues(target.GetColumns());
                } else {
                    throw;
                }
            }
            ColumnInfo2[] matched = this.MatchColumns(columns, columnInfos);
            ExpressionList<Expression[]> rows = target.GetValueRows();
            TextBuilder sql = new TextBuilder();
            Printer printer = Printer.GetDefault();
            sql.Append(ColumnMapRewriter.GetVerb(query.GetOperation())).Append(" INTO ").Append(objectName.Render()).Append(" (").Append(printer.FormatColumnList(columns)).Append(") VALUES (");
            // Placeholders are numbered by position, so three columns give @p0, @p1, @p2; each
            // row's values bind to them in the same order.
            for (int index = 0; index < columns.Count(); index++) {
                if (index != 0) {
                    sql.Append(", ");
                }
                sql.Append("@p" + index);
            }
            sql.Append(")");
            ICommandText command = ICommandText.Parse(sql.ToString());
            int affected = 0;
            int rowCount = rows.Count();
            for (int rowIndex = 0; rowIndex < rowCount; rowIndex++) {
                BindParameterList parameters = new BindParameterList(rowCount);
                Expression[] values = rows.Get(rowIndex);
                for (int valueIndex = 0; valueIndex < values.Length; valueIndex++) {
                    // Each parameter takes its type from the matched column at the same index, so
                    // matched must line up with the value positions.
                    SqlValue value = values[valueIndex].GetValue();
                    if (value.GetKind() == ValueKind.Null) {
                        parameters.Add(new BindParameter("@p" + valueIndex, matched[valueIndex].GetDataType(), (object)null));
                    } else {
                        parameters.Add(new BindParameter("@p" + valueIndex, matched[valueIndex].GetDataType(), value.GetObject()));
                    }
                }
                // The prepared statement is created once, through a separate executor, for the
                // first row and reused for every later row.
                if (this.preparedStatement == null) {
                    QueryExecutor2 executor = GetDataSource().CreateStatus().CreateExecutor(dataSource, command);
                    this.preparedStatement = executor.GetPreparedStatement();
                }
                writer.WriteBatchWithOptions(this.preparedStatement, command, parameters);
                // Each row's expressions are released as soon as the writer has them, and the
                // whole list is emptied after the loop.
                rows.Set(rowIndex, (Expression[])null);
                if (ClearParameters) {
                    parameters.Clear();
                }
            }
            rows.Clear();
            try {
                // Per-batch counts are summed, and the first batch that reports an error throws.
                // Flush runs even when that happens.
                int[] counts = writer.GetCounts();
                if (counts != null) {
                    for (int index = 0; index < counts.Length; index++) {
                        System.Exception error = writer.GetError(index);
                        if (error != null) {
                            throw error;
                        }
                        affected += counts[index];
                    }
                }
            } finally {
                writer.Flush();
            }
            return new ResultSetBuilder(dataSource, null).CreateSizedResult(affected).GetResult();
        }
        private IItemCollection ExecuteBulk() {
            QualifiedTarget target;
            if (query.GetOperation() != ChangeOperation.Insert) {
                target = query.GetUpdateTarget();
            } else {
                target = query.GetInsertTarget();
            }
            SelectQuery table = objectName;
            ExpressionList<Expression2> columns = target.GetColumns();
            BulkRowsManager tables = dataSource.GetTableCache();
            ColumnInfo2[] columnInfos;
            try {
                columnInfos = this.GetRowTypes(this.GetBinder());
            } catch (System.Exception) {
                if (UseFallbackSchema) {
                    columnInfos = this.BuildColumnsFromValues(columns);
                } else {
                    throw;
                }
            }
            try {
                // A staging table named after the target is created with the matched columns and
                // filled with the rows. INSERT ... SELECT then copies it into the target, and the
                // finally block always drops the staging table and releases the cache.
                tables.CreateTableWithColumns(table, this.MatchColumns(columns, columnInfos));
                DialectReader reader = dataSource.GetTransport().GetDialectReader();
                ResultTable stagingTable = reader.OpenTable(table, false);
                BulkRowWriter rowWriter = new BulkRowWriter(dataSource, stagingTable);
                rowWriter.SetColumns(columns, columnInfos);
                rowWriter.InsertRows(columns, target.GetValueRows(), base.boundParameters);
                return ExecuteNonQuery(ICommandText.Parse(BuildInsertSelectSql(columns, null)), (BindParameterList)null);
            } finally {
                tables.DropTable(table);
                tables.Release();
            }
        }
        private IItemCollection ExecuteRowByRow() {
            QualifiedTarget target;
            if (query.GetOperation() != ChangeOperation.Insert) {
                target = query.GetUpdateTarget();
            } else {
                target = query.GetInsertTarget();
            }
            ExpressionList<Expression2> columns = target.GetColumns();
            ColumnInfo2[] columnInfos = null;
            try {
                columnInfos = this.MatchColumns(columns, this.GetRowTypes(this.GetBinder()));
            } catch (System.Exception) {
                if (UseFallbackSchema) {
                    columnInfos = this.BuildColumnsFromValues(columns);
                } else {
                    throw;
                }
            }
            ExpressionList<Expression[]> rows = target.GetValueRows();
            TextBuilder sql = new TextBuilder();
            Printer printer = Printer.GetDefault();
            sql.Append(ColumnMapRewriter.GetVerb(query.GetOperation())).Append(" INTO ").Append(printer.FormatTable(objectName)).Append(" (").Append(printer.FormatColumnList(columns)).Append(") VALUES (");
            for (int index = 0; index < columns.Count(); index++) {
                if (index != 0) {
                    sql.Append(", ");
                }
                sql.Append("@p" + index);
            }
            sql.Append(")");
            int affected = 0;
            // The SQL text is parsed again for every row, and each result is cleared even when
            // execution fails. The affected total sums each result's item capacity.
            for (int rowIndex = 0; rowIndex < rows.Count(); rowIndex++) {
                Expression[] values = rows.Get(rowIndex);
                BindParameterList parameters = new BindParameterList();
                for (int valueIndex = 0; valueIndex < values.Length; valueIndex++) {
                    SqlValue value = values[valueIndex].GetValue();
                    if (value.GetKind() == ValueKind.Null) {
                        parameters.Add(new BindParameter("@p" + valueIndex, columnInfos[valueIndex].GetDataType(), (object)null));
                    } else {
                        parameters.Add(new BindParameter("@p" + valueIndex, columnInfos[valueIndex].GetDataType(), value.GetObject()));
                    }
                }
                IItemCollection result = null;
                try {
                    result = ExecuteStatement(ICommandText.Parse(sql.ToString()), parameters);
                    affected += result.GetItemCapacity();
                } finally {
                    if (result != null) {
                        result.ClearItems();
                    }
                }
            }
            return new ResultSetBuilder(dataSource, null).CreateSizedResult(affected).GetResult();
        }
        /// <summary>
        /// For each target column in order, every metadata entry whose name matches
        /// case-insensitively is added, so a column can contribute none, one or several entries.
        /// With SkipColumnMetadata, entries come from the column's own name and type instead.
        /// </summary>
        private ColumnInfo2[] MatchColumns(ExpressionList<Expression2> columns, ColumnInfo2[] columnInfos) {
            bool skipMetadata = dataSource.GetBoolOptionOr(OptionKey.SkipColumnMetadata, false);
            ColumnList2 matched = new ColumnList2();
            using (ListEnumerator<Expression2> enumerator = columns.GetEnumerator()) {
                while (enumerator.MoveNext()) {
                    Expression2 column = enumerator.Current;
                    if (!skipMetadata) {
                        foreach (ColumnInfo2 info in columnInfos) {
                            if (StringUtil2.EqualsIgnoreCase(column.GetName(), info.GetName())) {
                                matched.AddItem(info);
                            }
                        }
                    } else {
                        matched.AddItem(new ColumnInfo2(column.GetName(), column.GetDataType()));
                    }
                }
            }
            return matched.ToArray();
        }
        private ColumnInfo2[] BuildColumnsFromValues(ExpressionList<Expression2> columns) {
            ColumnList2 result = new ColumnList2();
            MetadataReaderBase metadata = dataSource.GetConnectionCache();
            for (int index = 0; index < columns.Count(); index++) {
                Expression2 column = columns.Get(index);
                SqlValue value = column.GetValueExpression().GetValue();
                string tableName = column.GetTableName();
                string columnName = column.GetName();
                // The table name fills both table fields and the column name fills both name
                // fields. Type and decimal digits come from the value's SQL type.
                result.AddItem(new ColumnInfo2(tableName, tableName, columnName, columnName, value.GetSqlType(), metadata.GetDecimalDigits(value.GetSqlType())));
            }
            return result.ToArray();
        }
        /// <summary>
        /// Drops the upper-cased object name from the session holder. A failure is logged at level
        /// 4 and never thrown.
        /// </summary>
        private void InvalidateCache() {
            try {
                SessionHolder holder = dataSource.GetTransport().GetSessionHolder(false);
                if (holder != null) {
                    holder.Remove(StringUtil2.ToUpper(objectName.GetName()));
                }
            } catch (System.Exception ex) {
                dataSource.LogMessage(4, LogCategory.MetaCache, LogMessages.Format("Cache failed: {0}", new object[] { StringUtil2.GetMessage(ex) }), new object[0]);
            }
        }
        protected internal static void ValidateColumns(UpdateQuery insert, ColumnInfo2[] columnInfos, string[] checks) {
            if (insert != null && columnInfos != null) {
                // Each check is enabled by its exact name appearing in checks.
                bool checkReadOnly = StringUtil2.IndexOf(checks, "ReadOnly") > -1;
                bool checkNullable = StringUtil2.IndexOf(checks, "Nullable") > -1;
                bool checkExists = StringUtil2.IndexOf(checks, "NotExists") > -1;
                using (ListEnumerator<Expression2> enumerator = insert.GetColumns().GetEnumerator()) {
                    while (enumerator.MoveNext()) {
                        Expression2 column = enumerator.Current;
                        bool found = false;
                        foreach (ColumnInfo2 info in columnInfos) {
                            if (StringUtil2.EqualsIgnoreCase(column.GetName(), info.GetName())) {
                                found = true;
                                if (checkReadOnly && info.IsReadOnly()) {
                                    throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidOperation, "Column [{0}] could not be inserted. This column is read-only.", new object[] { column.GetName() });
                                }
                                if (checkNullable && !info.IsNullable()) {
                                    // The nullable check fires only when the literal value is the
                                    // very same instance that SqlValue.GetNull returns.
                                    if (column.GetValueExpression() != null && column.GetValueExpression().IsLiteral() && (object)column.GetValueExpression().GetValue() == (object)SqlValue.GetNull()) {
                                        throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidOperation, "Column [{0}] could not be inserted. This column can`t be null.", new object[] { column.GetName() });
                                    }
                                }
                            }
                        }
                        if (checkExists && !found) {
                            throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidOperation, "Column [{0}] could not be inserted. This column doesn't exist.", new object[] { column.GetName() });
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns true for columns that are neither auto-increment nor read-only; these are the
        /// only columns given names or values below.
        /// </summary>
        protected internal static bool IsComputedColumn(ColumnInfo2 column) {
            return !column.IsAutoIncrement() && !column.IsReadOnly();
        }
        protected internal virtual bool InsertValueConstructor(UpdateQuery insert) {
            ExpressionList<Expression2> columns = new ExpressionList<Expression2>();
            bool singleRow = true;
            ExpressionList<Expression[]> rows = insert.GetValueRows();
            // For several rows, every row must have the first row's width, and values are then not
            // paired with columns.
            if (rows.Count() > 1) {
                int width = rows.Get(0).Length;
                for (int rowIndex = 0; rowIndex < rows.Count(); rowIndex++) {
                    if (rows.Get(rowIndex).Length != width) {
                        throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidOperation, "The number of columns for each row in a table value constructor must be the same.", new object[0]);
                    }
                }
                singleRow = false;
            }
            // Example with columns Id (auto-increment), Name and Age and the single row ('Bob',
            // 30): Id is skipped, Name gets 'Bob' and Age gets 30. Two values and two names, with
            // every column visited, means the list is accepted. One value stops early at Age and
            // throws.
            if (rows.Get(0).Length > 0) {
                ColumnInfo2[] columnInfos = this.GetRowTypes(this.GetBinder());
                Expression[] values = rows.Get(0);
                int valueIndex = 0;
                int columnIndex = 0;
                for (; columnIndex < columnInfos.Length; columnIndex++) {
                    // Stops when the values run out and a writable column remains. A single row pairs
                    // values with columns, while multiple rows add names only, so valueIndex never advances.
                    if (valueIndex >= values.Length && IsComputedColumn(columnInfos[columnIndex])) {
                        break;
                    }
                    ColumnInfo2 info = columnInfos[columnIndex];
                    if (IsComputedColumn(info)) {
                        string name = info.GetName();
                        if (singleRow) {
                            columns.Add(new ColumnReference(name, values[valueIndex++]));
                        } else {
                            columns.Add(new ColumnReference(name));
                        }
                    }
                }
                // Both conditions must hold: every value used, and every metadata column visited.
                // Three values for two writable columns leave a count mismatch, which throws.
                if (values.Length == columns.Count() && columnIndex == columnInfos.Length) {
                    insert.SetColumns(columns);
                    return true;
                }
                throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidOperation, "Column name or number of supplied values does not match table definition.", new object[0]);
            }
            // An empty first row leaves the insert unchanged.
            return false;
        }
    }
}
