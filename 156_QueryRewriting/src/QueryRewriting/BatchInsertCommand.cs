/*
 * Runs INSERT statements whose rows can come from a source query, using one of four strategies
 * chosen by BatchMode: mode 0 runs the statement as planned, mode 1 stages rows in a cache table
 * and copies each batch with one INSERT ... SELECT, mode 3 queues parameterised inserts on a batch
 * writer, and any other value runs one parameterised insert per row. PrepareExecution binds
 * parameters, rewrites the query through TryRewriteQuery, checks column counts and then sets
 * BatchMode, so it must run before CreatePlan. The non-zero modes first read every source row
 * through ExecuteBulkSource, which requires a temp-table source. Each strategy returns a sized
 * result holding its affected-row total.
 */
using System;
using EvdeFen.Sql;

namespace QueryRewriting {
    internal class BatchInsertCommand: InsertCommand {
        /// <summary>
        /// Rows per flush, read from the BatchSize setting each time RefreshObjectName runs. The
        /// default is -1, and any value of zero or less means nothing is flushed until all source
        /// rows have been read.
        /// </summary>
        private int batchSize;

        public override void RefreshObjectName() {
            base.RefreshObjectName();
            batchSize = dataSource.GetSettingInt("BatchSize", -1);
        }

        /// <summary>
        /// Branches on the BatchMode that PrepareExecution stored. Mode 0 needs no source rows. The
        /// other modes read the rows from ExecuteBulkSource, and the finally block clears that
        /// collection even when an insert throws.
        /// </summary>
        public override IItemCollection CreatePlan() {
            IItemCollection rows;
            IItemCollection result;

            if (BatchMode == 0) {
                result = GetQuery();
            } else {
                rows = null;
                try {
                    rows = ExecuteBulkSource();
                    if (BatchMode == 1) {
                        result = InsertViaBulkTable(rows);
                    } else if (BatchMode == 3) {
                        result = InsertViaBatchWriter(rows);
                    } else {
                        // Mode 2 from GetBatchModeFor ends up here, and so does any other value
                        // that is not 0, 1 or 3.
                        result = InsertRowByRow(rows, null);
                    }
                } finally {
                    if (rows != null) {
                        rows.ClearItems();
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// When dataSource.ReadLeadingFlag() is true, nothing is prepared and BatchMode keeps its
        /// earlier value. Otherwise the order matters: parameters are bound before the rewrite,
        /// objectName is re-read only if the rewrite changed something, and the checks below run
        /// against the rewritten query.
        /// </summary>
        public override void PrepareExecution() {
            if (!dataSource.ReadLeadingFlag()) {
                BindParameters();
                if (TryRewriteQuery()) {
                    objectName = GetObjectNameValue();
                }
                if (!dataSource.GetConnectionStringBuilder().IsPassThrough() && closeOnCompletion) {
                    GetStatementInfo();
                }
                // Read-only column validation is skipped when the option is unset or empty, and
                // also on pass-through connections.
                string[] readOnlyColumns = dataSource.GetStringArrayOptionOr(OptionKey.ReadOnlyColumns, null);
                if (!dataSource.GetConnectionStringBuilder().IsPassThrough() && readOnlyColumns != null && readOnlyColumns.Length > 0) {
                    InsertCommand.ValidateColumns(query.GetUpdate(), GetRowTypes(GetBinder()), readOnlyColumns);
                }
                UpdateQuery update = query.GetUpdate();
                // An empty column list is not checked. An explicit list must match the source's
                // column count, so INSERT INTO t (a, b) SELECT x, y, z throws because 2 does not
                // equal 3.
                if (update.GetColumns().GetCount() > 0 && update.GetColumns().GetCount() != update.GetSource().GetColumns().GetCount()) {
                    throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidArgument, "Column count does not match value count.");
                }

                BatchMode = GetBatchMode();
            }
        }

        /// <summary>
        /// Returns true if any stage changed the query. The stages are the starting value from
        /// GetFlags, the normalizer (which rebinds the query on change), the optimizer rules, the
        /// base rewrite and, for plain inserts, the implicit column list. As in PrepareExecution,
        /// the normalizer stage is skipped when ReadLeadingFlag is set.
        /// </summary>
        public override bool TryRewriteQuery() {
            NormalizeRewriter normalizer;
            bool rewritten;
            string[] ruleNames;
            ArrayFactory rules;
            UpdateQuery update;

            if (!dataSource.ReadLeadingFlag()) {
                normalizer = new NormalizeRewriter(dataSource);
                // The normalizer receives the row column types only when AllowNormalizeBitAsBool
                // is on; it defaults to false.
                if (dataSource.GetSettingBool("AllowNormalizeBitAsBool", false)) {
                    normalizer.SetColumns(GetRowTypes(GetBinder()));
                }
                if (normalizer.VisitStatement(query)) {
                    SetQueryAndBind(query);
                }
            }

            rewritten = GetFlags();
            // Commands that support parameter arrays take their rule names from the session's
            // OptimizerRules setting; others use ArrayFactory.DefaultRules.
            if (SupportsParameterArray()) {
                ruleNames = (string[])session.GetSettingValue(OptionKey.OptimizerRules);
            } else {
                ruleNames = ArrayFactory.DefaultRules;
            }
            rules = ArrayFactory.Create(ruleNames);

            ApplyRules(query, rules);

            rewritten |= rules.WasApplied();

            rewritten |= base.TryRewriteQuery();
            if (query.GetOperation() == ChangeOperation.Insert) {
                update = query.GetUpdate();
                // An insert without a column list gets one from InsertValueConstructor. The list
                // is left empty when inserts are deferred or when the source reads a temp table.
                if (!UseDeferredInserts() && !IsBatchWrapped() && update.GetColumns().GetCount() == 0) {
                    rewritten |= InsertValueConstructor(update);
                }
            }
            return rewritten;
        }

        protected internal override bool IsBatchWrapped() {
            bool wrapped = IsBulkTarget();
            return wrapped;
        }

        /// <summary>
        /// Returns the source query's FROM only when that source names a temp table. It returns
        /// null for any other table name, and when the query, the update or the source is missing.
        /// </summary>
        protected internal override SelectQuery GetOwnerTable() {
            ColumnSetNode source;
            string tableName;
            if (query != null && query.GetUpdate() != null && query.GetUpdate().GetSource() != null) {
                source = query.GetUpdate().GetSource();
                tableName = ((QueryNode)source).GetTableName();
                if (tableName != null && NameNormalizer.IsTempTableName(tableName)) {
                    return source.GetFrom();
                }
            }
            return null;
        }

        protected internal override bool IsDeferred() {
            // Deferred only when DeferInserts is on and the source is not a temp table, so a
            // staged bulk insert is never deferred.
            bool deferred = !IsBulkTarget() && UseDeferredInserts();
            return deferred;
        }

        /// <summary>
        /// Checked in priority order: DeferInserts gives 0, then InsertMode equal to "General"
        /// (case-insensitive) gives 3, then bulk insert support gives 1, and anything else gives 2.
        /// CreatePlan branches on these same values.
        /// </summary>
        protected internal override int GetBatchModeFor(IDataSource source, QueryNode node) {
            int mode;
            if (UseDeferredInserts()) {
                mode = 0;
            } else if (StringUtil2.EqualsIgnoreCase("General", dataSource.GetStringOption(OptionKey.InsertMode))) {
                mode = 3;
            } else if (UsesBulkInsert()) {
                mode = 1;
            } else {
                mode = 2;
            }
            return mode;
        }

        /// <summary>
        /// Builds the statement that copies a staged batch into the target. For target columns a, b
        /// and source columns displayed as X and Y, it yields INSERT INTO T (a, b) SELECT [X], [Y]
        /// FROM the temp-table form of T, with both table names rendered by Printer.
        /// </summary>
        protected internal override string BuildInsertSelectSql(ExpressionList<Expression2> columns, ColumnInfo2[] sourceColumns) {
            Printer printer = Printer.Create();
            string columnList = printer.PrintList(columns);
            TextBuilder sql = new TextBuilder();
            for (int i = 0; i < sourceColumns.Length; i++) {
                if (i > 0) {
                    sql.Append(", ");
                }
                ColumnInfo2 column = sourceColumns[i];
                // Each source column is bracketed, using its plain name when the display name is
                // null or empty.
                sql.Append("[").Append(!StringUtil2.IsNullOrEmpty(column.GetDisplayName()) ? column.GetDisplayName() : column.GetName()).Append("]");
            }
            string selectList = sql.ToString();
            // The same builder is emptied and reused for the full statement once the select list
            // has been captured.
            sql.SetLength(0);
            sql.Append("INSERT INTO ").Append(printer.PrintTable(objectName)).Append(StringUtil2.IsNullOrEmpty(columnList) ? "" : " (" + columnList + ") ").Append("SELECT ").Append(selectList).Append(" FROM " + printer.PrintTable(NameNormalizer.ToTempTable(objectName)));
            string result = sql.ToString();
            return result;
        }

        /// <summary>
        /// Fills the update's column list with a ColumnReference for each row-type column that
        /// InsertCommand.IsComputedColumn accepts, in row-type order. It always reports a rewrite,
        /// even when no column qualifies and the list stays empty.
        /// </summary>
        protected internal override bool InsertValueConstructor(UpdateQuery update) {
            ExpressionList<Expression2> columns = new ExpressionList<Expression2>();
            ColumnInfo2[] rowTypes = GetRowTypes(GetBinder());
            for (int i = 0; i < rowTypes.Length; i++) {
                ColumnInfo2 column = rowTypes[i];
                if (InsertCommand.IsComputedColumn(column)) {
                    string name = column.GetName();
                    columns.Add(new ColumnReference(name));
                }
            }
            update.SetColumns(columns);
            return true;
        }

        /// <summary>
        /// True when the insert's source has a table name that NameNormalizer treats as a temp
        /// table. False when the query, update or source is null, or when the source has no table
        /// name.
        /// </summary>
        private bool IsBulkTarget() {
            if (query != null && query.GetUpdate() != null && query.GetUpdate().GetSource() != null) {
                ColumnSetNode source = query.GetUpdate().GetSource();
                string tableName = ((QueryNode)source).GetTableName();
                bool isBulk = tableName != null && NameNormalizer.IsTempTableName(tableName);
                return isBulk;
            }
            return false;
        }

        /// <summary>
        /// Runs the source query with the command's bound parameters and hands back its rows. The
        /// caller owns the collection and must clear it, as CreatePlan does in its finally block.
        /// </summary>
        private IItemCollection ExecuteBulkSource() {
            if (!IsBulkTarget()) {
                throw new LogException("Insert", "The bulk operation should be executed directly!");
            }
            ColumnSetNode source = query.GetUpdate().GetSource();
            IItemCollection rows = base.ExecuteStatement(new ICommandText((QueryNode)source), boundParameters);
            return rows;
        }

        /// <summary>
        /// Creates a cache table named after the target, using the source columns, fills it row by
        /// row and moves each batch into the target with one INSERT ... SELECT. The finally block
        /// drops the table and releases the cache on every path, including errors.
        /// </summary>
        private IItemCollection InsertViaBulkTable(IItemCollection rows) {
            UpdateQuery update = query.GetUpdate();
            ExpressionList<Expression2> targetColumns = update.GetColumns();
            BulkRowsManager tables = dataSource.GetTableCache();
            try {
                ColumnInfo2[] columns = rows.GetAllItems();
                tables.CreateTableWithColumns(objectName, columns);
                ValueConverter2 converter = dataSource.CreateBulkCommand();
                ColumnIndexMap columnIndex = BuildColumnIndex(columns);
                // Holds the unconverted values of the latest row only, because it is cleared at
                // the start of each row. The single-row path after the loop replays it.
                ResultList<object> lastValues = new ResultList<object>();
                ICommandText insertSelect = null;
                int affected = 0;
                int pending = 0;
                // Loops while rows.IsReadOnly() returns true, reading the current row's values by
                // ordinal through GetItemAt.
                while (rows.IsReadOnly()) {
                    lastValues.Clear();
                    ResultRow row = RowFactory.CreateRow();
                    row.SetNew(true);
                    RowValues values = new RowValues();
                    for (int i = 0; i < rows.GetItemCount(); i++) {
                        object value = rows.GetItemAt(i);
                        lastValues.Add(value);
                        // Staged values are stored as text produced by the bulk converter, while
                        // lastValues keeps the original objects.
                        string text = converter.ToText(value);
                        values.Add(text);
                    }
                    row.SetColumnIndex(columnIndex);
                    row.SetValues(values);
                    tables.InsertRows(objectName, row);
                    pending++;
                    // With batchSize 100 and 250 rows, flushes happen after rows 100 and 200, and
                    // the last 50 rows are flushed after the loop. With the default -1, the loop
                    // never flushes.
                    if (batchSize > 0 && batchSize == pending) {
                        pending = 0;
                        // The INSERT ... SELECT text is built on first use and reused for every
                        // later flush.
                        if (insertSelect == null) {
                            insertSelect = ICommandText.FromText(BuildInsertSelectSql(targetColumns, columns));
                        }
                        affected += FlushBulkBatch(insertSelect, tables);
                    }
                }
                if (pending > 0) {
                    bool isBulk = StringUtil2.EqualsIgnoreCase(dataSource.GetStringOption(BulkModeKey), "BULK");
                    // Exactly one pending row, for example 101 rows with batchSize 100, skips the
                    // copy unless the bulk mode option equals "BULK" (case-insensitive). In that
                    // case the cache table is dropped and the row is inserted directly from its
                    // raw values by InsertRowByRow.
                    if (pending == 1 && !isBulk) {
                        tables.DropTable(objectName);
                        InsertRowByRow(rows, lastValues);
                        affected++;
                    } else {
                        if (insertSelect == null) {
                            insertSelect = ICommandText.FromText(BuildInsertSelectSql(targetColumns, columns));
                        }
                        affected += FlushBulkBatch(insertSelect, tables);
                    }
                }
                // The affected count is returned as a sized result rather than as rows.
                IItemCollection result = new ResultSetBuilder(dataSource, null).CreateSizedResult(affected).GetResult();
                return result;
            } finally {
                tables.DropTable(objectName);
                tables.Release();
            }
        }

        /// <summary>
        /// Runs the INSERT ... SELECT and empties the staging table even if that fails, so the next
        /// batch starts clean. It then reads each record's outcome from the results table and sums
        /// the affected counts.
        /// </summary>
        private int FlushBulkBatch(ICommandText insertSelect, BulkRowsManager tables) {
            base.ClearResultInfo();
            try {
                base.ExecuteStatement(insertSelect, null);
            } finally {
                tables.ClearTable(objectName);
            }
            ResultReaderBase reader = tables.OpenReader(BulkRowsManager.ResultsTableName);
            int total = 0;
            int successOrdinal = reader.GetOrdinal("Success");
            int affectedOrdinal = reader.GetOrdinal("AffectedRows");
            int messageOrdinal = reader.GetOrdinal("ErrorMessage");
            int statusOrdinal = reader.GetOrdinal("ErrorStatusCode");
            while (reader.Advance()) {
                // ToInt gets 1 as its fallback, and a negative count on a successful record is
                // also counted as 1, so successful records with 5, -1 and 3 give 9.
                int affectedRows = StringUtil2.ToInt(reader.GetStringValue(affectedOrdinal), 1);
                bool success = StringUtil2.ToBool(reader.GetStringValue(successOrdinal), false);
                if (success) {
                    total += affectedRows >= 0 ? affectedRows : 1;
                } else {
                    // The first failed record throws a batch error carrying its status code, or
                    // "BatchException" when the code is empty, and its message. Because of the
                    // throw, the clear of the results table below does not run.
                    string code = StringUtil2.DefaultIfEmpty(reader.GetStringValue(statusOrdinal), "BatchException");
                    string message = reader.GetStringValue(messageOrdinal);
                    throw ExceptionConverter.WrapRecord(new ErrorRecord.ErrorRecordBuilder().WithSource(ErrorCode.BatchError).WithMessage(StringUtil2.IsNullOrEmpty(message) ? "An unknown exception occurred." : message).WithPropertyIfValid("exception.code", code).Complete());
                }
            }
            // Reached only after every outcome has been read without a failure.
            tables.ClearTable(BulkRowsManager.ResultsTableName);
            return total;
        }

        private IItemCollection InsertViaBatchWriter(IItemCollection rows) {
            IBatchWriter writer = dataSource.CreateOperation(query.GetNode());
            UpdateQuery update = query.GetUpdate();
            ExpressionList<Expression2> targetColumns = update.GetColumns();
            ColumnInfo2[] columns = rows.GetAllItems();
            int columnCount = columns.Length;
            TextBuilder sql = new TextBuilder();
            Printer printer = Printer.Create();
            sql.Append(ColumnMapRewriter.GetVerb(query.GetOperation())).Append(" INTO ").Append(objectName.Render()).Append(targetColumns.GetCount() == 0 ? "" : " (" + printer.PrintList(targetColumns) + ")").Append(" VALUES (");
            for (int i = 0; i < columnCount; i++) {
                if (i > 0) {
                    sql.Append(", ");
                }
                sql.Append("@p" + i);
            }
            sql.Append(")");
            ICommandText command = ICommandText.FromText(sql.ToString());
            int affected = 0;
            ValueConverter2 converter = dataSource.CreateCommand();
            int pending = 0;
            while (rows.IsReadOnly()) {
                BindParameterList parameters = new BindParameterList(columnCount);
                for (int i = 0; i < columnCount; i++) {
                    object value = rows.GetItemAt(i);
                    int dataType = columns[i].GetDataType();
                    // Each value is formatted for its source column's data type and scale before
                    // it is bound.
                    parameters.Add(new BindParameter("@p" + i, dataType, converter.Format(value, dataType, columns[i].GetScale())));
                }
                if (preparedStatement == null) { // avoid creating a statement for every execute
                    QueryExecutor2 executor = GetDataSource().GetNodeFactory().CreateFor(dataSource, command);
                    preparedStatement = executor.GetPreparedStatement();
                }
                writer.WriteBatchWithOptions(preparedStatement, command, parameters);
                pending++;
                // When ClearParameters is set, the list is emptied after the writer has been given
                // it.
                if (ClearParameters) {
                    parameters.Clear();
                }
                // Uses the same flush rule as the bulk path: counts are collected every batchSize
                // rows and for the remainder after the loop.
                if (batchSize > 0 && batchSize == pending) {
                    affected += SumBatchCounts(writer);
                    pending = 0;
                }
            }
            if (pending > 0) {
                affected += SumBatchCounts(writer);
            }
            IItemCollection result = new ResultSetBuilder(dataSource, null).CreateSizedResult(affected).GetResult();
            return result;
        }

        /// <summary>
        /// Adds up the writer's per-command counts and rethrows the first stored error, checking
        /// commands in order. The writer is flushed in the finally block either way. A null count
        /// array gives 0, and counts 1, 1, 1 with no errors give 3.
        /// </summary>
        private int SumBatchCounts(IBatchWriter writer) {
            int total = 0;
            try {
                int[] counts = writer.GetCounts();
                if (counts != null) {
                    for (int i = 0; i < counts.Length; i++) {
                        Exception error = writer.GetError(i);
                        if (error != null) {
                            throw error;
                        }
                        total += counts[i];
                    }
                }
            } finally {
                writer.Flush();
            }
            return total;
        }

        /// <summary>
        /// Runs the same parameterised statement once per remaining source row, adding each
        /// result's GetItemCapacity to the total and clearing each result in finally. When
        /// lastValues is given, it is bound once more after the loop without converter formatting;
        /// this is how the bulk path's single pending row gets inserted.
        /// </summary>
        private IItemCollection InsertRowByRow(IItemCollection rows, ResultList<object> lastValues) {
            UpdateQuery update = query.GetUpdate();
            ExpressionList<Expression2> targetColumns = update.GetColumns();
            ColumnInfo2[] columns = rows.GetAllItems();
            int columnCount = columns.Length;
            TextBuilder sql = new TextBuilder();
            Printer printer = Printer.Create();
            sql.Append(ColumnMapRewriter.GetVerb(query.GetOperation())).Append(" INTO ").Append(objectName.Render()).Append(targetColumns.GetCount() == 0 ? "" : " (" + printer.PrintList(targetColumns) + ")").Append(" VALUES (");
            for (int i = 0; i < columnCount; i++) {
                if (i > 0) {
                    sql.Append(", ");
                }
                sql.Append("@p" + i);
            }
            sql.Append(")");
            int affected = 0;
            ValueConverter2 converter = dataSource.CreateCommand();
            BindParameterList parameters;
            IItemCollection result;
            while (rows.IsReadOnly()) {
                parameters = new BindParameterList(columnCount);
                for (int i = 0; i < columnCount; i++) {
                    object value = rows.GetItemAt(i);
                    int dataType = columns[i].GetDataType();
                    parameters.Add(new BindParameter("@p" + i, dataType, converter.Format(value, dataType, columns[i].GetScale())));
                }

                result = null;
                try {
                    // The command text is taken from the same builder for every row; the builder
                    // does not change inside the loop.
                    result = base.ExecuteStatement(ICommandText.FromText(sql.ToString()), parameters);
                    affected += result.GetItemCapacity();
                } finally {
                    if (result != null) {
                        result.ClearItems();
                    }
                }
            }
            if (lastValues != null) {
                parameters = new BindParameterList(columnCount);
                for (int i = 0; i < columnCount; i++) {
                    object value = lastValues.Get(i);
                    parameters.Add(new BindParameter("@p" + i, columns[i].GetDataType(), value));
                }

                result = null;
                try {
                    result = base.ExecuteStatement(ICommandText.FromText(sql.ToString()), parameters);
                    affected += result.GetItemCapacity();
                } finally {
                    if (result != null) {
                        result.ClearItems();
                    }
                }
            }
            IItemCollection summary = new ResultSetBuilder(dataSource, null).CreateSizedResult(affected).GetResult();
            return summary;
        }

        /// <summary>
        /// Maps each lower-cased column name to its ordinal so staged row values can be found by
        /// name. A null array gives an empty map.
        /// </summary>
        private ColumnIndexMap BuildColumnIndex(ColumnInfo2[] columns) {
            ColumnIndexMap index = new ColumnIndexMap();
            if (columns != null) {
                for (int i = 0; i < columns.Length; i++) {
                    ColumnInfo2 column = columns[i];
                    index.Put(column.GetName().ToLower(), i);
                }
            }
            return index;
        }

        /// <summary>
        /// DeferInserts, false when unset. It decides batch mode 0, IsDeferred, and whether
        /// TryRewriteQuery adds a column list.
        /// </summary>
        private bool UseDeferredInserts() {
            return dataSource.GetBoolOptionOr(OptionKey.DeferInserts, false);
        }
    }
}
