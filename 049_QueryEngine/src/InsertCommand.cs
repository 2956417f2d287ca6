/*
 * Executes an INSERT statement using one of four strategies, chosen by the integer BatchMode: a
 * single prepared execution, a staged bulk load followed by an INSERT ... SELECT, a batch object
 * that queues one parameter set per VALUES row, or one execution per row. LoadBatchMode sets
 * BatchMode from the BatchInsertMode setting, or from the row count and provider capabilities, and
 * ExecuteByMode dispatches on it. If LoadBatchMode leaves it alone, BatchMode keeps the 0 set by
 * the constructor and ExecuteSingle runs. Column metadata is loaded once into Columns and matched
 * to the statement's columns by name, with an optional fallback built from the column expressions.
 * Several paths write outcome rows into the diagnostics entry Diagnostics2.y, and
 * ExecuteAndCountRows reads those rows back to total the affected rows.
 */
using System;
using System.Data.Common;

namespace QueryEngine
{
    internal class InsertCommand : StatementBase
    {
        /// <summary>
        /// Strategy selector read by ExecuteByMode: 0 runs ExecuteSingle, 1 runs ExecuteBulk, 3
        /// runs ExecuteBatchManager, and 2 (MULTIPLE) or any other value runs ExecuteRowByRow.
        /// </summary>
        protected internal int BatchMode;

        /// <summary>
        /// Lazily filled by GetColumns on first use and then returned as is, so later calls ignore
        /// their context argument.
        /// </summary>
        protected internal ColumnMetadata[] Columns;

        /// <summary>
        /// Set by ConfigureOptions when the BatchOptions setting matches "PreBuildBatchParameters";
        /// ExecuteBatchManager then clears each row's parameter collection after queuing it on the
        /// batch.
        /// </summary>
        protected internal bool ClearParametersEachRow = false;

        /// <summary>
        /// Zero means "not computed yet"; GetBatchSize fills it from
        /// BatchRules.GetNullHandlingFlags and reuses it. If that call returns 0, it is recomputed
        /// on every call.
        /// </summary>
        protected internal int BatchSize = 0;

        /// <summary>
        /// When true, a failed column metadata lookup in the three multi-row paths falls back to
        /// BuildColumnsFromExpressions. If the fallback also throws, the original lookup exception
        /// is rethrown instead.
        /// </summary>
        protected internal bool AllowColumnFallback = false;

        public InsertCommand()
        {
            this.BatchMode = 0;
        }

        public override void ConfigureOptions()
        {
            base.ConfigureOptions();

            // Read after the base options so these insert-specific settings are applied on top of
            // whatever the base configured.
            this.AllowColumnFallback = j.Gy(SettingKey.AllowColumnFallback, false);

            string[] batchOptions = j.GT(SettingKey.BatchOptions, null);
            if (StringUtil.QI(batchOptions, "PreBuildBatchParameters"))
            {
                ClearParametersEachRow = true;
            }
        }

        public override void ReleaseSession()
        {
            // Only when HasConnection is true and epw is set: the transaction handle's diagnostics
            // entry is passed to t before the base session is released. The W check ensures t runs
            // only for a handle the diagnostics object reports.
            if (this.HasConnection() && epw)
            {
                Diagnostics2 diagnostics = j.Ks();
                QueryField handle = GetTransactionHandle();
                if (handle != null && diagnostics.W(handle))
                {
                    diagnostics.t(handle);
                }
            }
            base.ReleaseSession();
        }

        protected internal override DbConnection2 ExecuteByMode()
        {
            DbConnection2 result;
            // Modes 0, 1 and 3 are matched explicitly; every other value, including 2, falls
            // through to ExecuteRowByRow.
            if (BatchMode == 0)
            {
                result = ExecuteSingle();
            }
            else if (BatchMode == 1)
            {
                result = ExecuteBulk();
            }
            else if (BatchMode == 3)
            {
                result = this.ExecuteBatchManager();
            }
            else
            {
                result = ExecuteRowByRow();
            }
            return result;
        }

        protected internal DbConnection2 ExecuteSingle()
        {
            BaseProvider provider = base.v();
            DbConnection2 result;
            try
            {
                try
                {
                    // The prepared command in Q is reused across calls and rebuilt only when Q or
                    // epp is missing, recomputing ept and creating a fresh session from F, epr and
                    // i().
                    if (this.Q == null || epp == null)
                    {
                        ept = this.a();
                        SessionContext session = new SessionContext(F, epr, (string)null, i());
                        this.Q = Gb(provider, session);
                    }
                    result = provider.yj(this.Q, epo, G);
                }
                catch (Exception ex)
                {
                    // On failure, with UpdateLastResultInfo enabled and no connection, a failure
                    // row is written: "false" for success, the error text in the third cell and
                    // "0" in the fifth. The exception is then rethrown unchanged.
                    if (j.Vz("UpdateLastResultInfo", false) && !this.HasConnection())
                    {
                        Diagnostics2 diagnostics = j.Ks();
                        this.ResetSuccessFlag();
                        int columnCount = diagnostics.C().CountItems();
                        CellBatch cells = new CellBatch();
                        cells.Add("false");
                        cells.Add(null);
                        cells.Add(StringUtil.vb(ex));
                        cells.Add(null);
                        cells.Add("0");
                        // Pads the row with nulls to the diagnostics column count; for example,
                        // with 8 diagnostics columns the 5 fixed cells are followed by 3 nulls.
                        while (cells.u() < columnCount)
                        {
                            cells.Add(null);
                        }
                        diagnostics.J(Diagnostics2.y, cells);
                    }
                    throw;
                }
            }
            finally
            {
                // Runs on success and on failure, releasing the transaction handle's diagnostics
                // entry in the same way as ReleaseSession.
                if (epw && this.HasConnection())
                {
                    Diagnostics2 diagnostics = j.Ks();
                    QueryField handle = GetTransactionHandle();
                    if (handle != null && diagnostics.W(handle))
                    {
                        diagnostics.t(handle);
                    }
                }
            }

            try
            {
                // The cache refresh runs only after a successful execution. If this step throws,
                // the result is closed before rethrowing, and any error from closing is swallowed
                // so that the refresh error is the one that surfaces.
                RefreshCache();
                return result;
            }
            catch (Exception)
            {
                if (result != null)
                {
                    try
                    {
                        result.HH();
                    }
                    catch (Exception)
                    {
                    }
                }
                throw;
            }
        }

        protected internal override void CleanupState()
        {
            // The diagnostics reset is tied to HasConnection; without a connection the
            // Diagnostics2.y rows are left for the base cleanup.
            if (this.HasConnection())
            {
                this.ResetSuccessFlag();
            }
            base.CleanupState();
        }

        protected internal override void LoadBatchMode()
        {
            // When j.sO() is true, the method returns before anything else runs: no base setup, no
            // column options, no view or read-only checks, and BatchMode is not changed.
            if (j.sO())
            {
                return;
            }

            base.B();
            // ApplyColumnOptions may rewrite the statement, so ept is recomputed from the updated
            // statement when it reports a change.
            if (ApplyColumnOptions())
            {
                ept = this.a();
            }
            if (base.y)
            {
                this.EnsureNotView();
            }
            if (j.Gy(SettingKey.ValidateReadOnlyColumns, false))
            {
                CheckReadOnlyColumns(F.cT(), GetColumns(W()));
            }
            // BatchMode is chosen only when HasConnection is false; with a connection it keeps its
            // current value, which is 0 unless set elsewhere.
            if (!this.HasConnection())
            {
                if (!StringUtil.yv(j.xu(SettingKey.BatchInsertMode)))
                {
                    string mode = j.xu(SettingKey.BatchInsertMode);
                    // Each recognised setting value maps to a fixed mode. A non-empty value that
                    // matches none of the four leaves BatchMode unchanged.
                    if (StringUtil.Qn(mode, "NONE"))
                    {
                        BatchMode = 0;
                    }
                    else if (StringUtil.Qn(mode, "BULK"))
                    {
                        BatchMode = 1;
                    }
                    else if (StringUtil.Qn(mode, "MULTIPLE"))
                    {
                        BatchMode = 2;
                    }
                    else if (StringUtil.Qn(mode, "BATCH_MANAGER"))
                    {
                        BatchMode = 3;
                    }
                }
                else
                {
                    // With no explicit setting, ResolveBatchMode picks the mode from the row count
                    // and the provider capabilities.
                    BatchMode = ResolveBatchMode(W(), F.B());
                }
            }
        }

        protected internal override void ValidateOperation()
        {
            base.ValidateOperation();
            // Rejects the insert on a data source flagged "readonly", unless j.sO() holds.
            if (j.Vz("readonly", false) && !j.sO())
            {
                throw ErrorFactory.q("ExecuteException", "The read-only data source supports only SELECT queries.", new object[0]);
            }
            // When D is set, the InsertFlag permission is absent and the statement parses as an
            // InsertStatement, the operation is refused.
            if (this.D && !j.xb(CacheOperationFlags.InsertFlag) && F.cT() != null)
            {
                string code = "InsertStatement";
                string message = "The provider does not allow the \"{0}\" operation.";
                object[] args = new object[1];
                args[0] = "INSERT";
                throw ErrorFactory.q(code, message, args);
            }
            if (!j.sO())
            {
                // With a connection present, the provider must report bulk insert support (see
                // IsBulkInsertSupported).
                if (this.HasConnection() && !IsBulkInsertSupported())
                {
                    throw ErrorFactory.q("", ErrorFactory.R("Batch operations are not supported.", new object[0]), new object[0]);
                }
            }
        }

        protected internal override DbConnection2 BuildResult(DbConnection2 results)
        {
            results = base.BuildResult(results);
            ExtraProperties properties = j.KG();
            // properties.J receives ept, the statement and the raw results before the results are
            // read. The rows it exposes through u() are then used to write the success rows.
            properties.J(ept, F, results);
            if (j.Vz("UpdateLastResultInfo", false) && !this.HasConnection())
            {
                this.ResetSuccessFlag();
                Diagnostics2 diagnostics = j.Ks();
                TypedList<ColumnSpec2> rows = properties.u();
                // One success row is written per entry: "true", three nulls, then properties.S()
                // in the fifth cell. These are the same first five positions the failure row in
                // ExecuteSingle fills.
                for (int rowIndex = 0; rowIndex < rows.CountItems(); rowIndex++)
                {
                    ColumnSpec2 row = rows.GetAt(rowIndex);
                    CellBatch cells = new CellBatch();
                    cells.Add("true");
                    cells.Add(null);
                    cells.Add(null);
                    cells.Add(null);
                    cells.Add(string.Concat(properties.S()));
                    TypedList<ColumnMetadata> resultColumns = diagnostics.C();
                    // Starts at index 5 because the first five diagnostics columns are the fixed
                    // cells above. Each remaining column is filled by looking up its display name
                    // in the row.
                    for (int columnIndex = 5; columnIndex < resultColumns.CountItems(); columnIndex++)
                    {
                        cells.Add(row.eo(resultColumns.GetAt(columnIndex).GetDisplayName()));
                    }
                    diagnostics.J(Diagnostics2.y, cells);
                }
            }

            int affectedRows;
            try
            {
                // The affected-row count is read before closing, and the finally block closes the
                // results even if reading the count throws.
                affectedRows = results.Hm();
            }
            finally
            {
                results.HH();
            }
            // The caller receives a fresh result that carries only the affected-row count, not the
            // original results.
            return new ResultSetBuilder(j, null).ApplyLimit(affectedRows).GetResultSet();
        }

        public override bool ApplyColumnOptions()
        {
            if (!j.sO())
            {
                AliasVisitor visitor = new AliasVisitor(j);
                if (j.Vz("AllowNormalizeBitAsBool", false))
                {
                    // Passing GetColumns here also triggers the lazy metadata load.
                    visitor.v(GetColumns(W()));
                }
                if (visitor.Hl(F))
                {
                    R(F);
                }
            }
            // The ColumnOptions setting is used only when mG() is true; otherwise the defaults in
            // Configuration.i are used.
            string[] options = mG() ? (string[])V.HN(SettingKey.ColumnOptions) : Configuration.i;
            Configuration configuration = Configuration.u(options);
            S(F, configuration);
            bool modified = configuration.cd();
            // Uses |= instead of || so base.ApplyColumnOptions always runs, even when the
            // configuration already reported a change.
            modified |= base.ApplyColumnOptions();
            return modified;
        }

        protected internal virtual bool HasConnection()
        {
            // True only when F, F.cT() and F.cT().a() are all non-null. Several other methods
            // depend on this exact chain.
            return F != null && F.cT() != null && F.cT().a() != null;
        }

        protected internal virtual QueryField GetTransactionHandle()
        {
            // Follows the same null chain as HasConnection and returns null whenever any link is
            // missing.
            if (F == null || F.cT() == null || F.cT().a() == null)
            {
                return null;
            }
            ColumnSource source = F.cT().a();
            return source.bs();
        }

        protected internal virtual bool IsBulkInsertSupported()
        {
            // The "General" provider type counts as supporting bulk insert regardless of the
            // capability list for the statement.
            return StringUtil.Qn("General", j.xu(SettingKey.ProviderType)) || StringUtil.QI(j.xJ(F.B()), "BULK_INSERT");
        }

        /// <summary>
        /// Builds the statement run by ExecuteBulk: the same printed column list appears twice, as
        /// in "INSERT INTO T (id, name) SELECT id, name FROM S". Here T is the printed ept and S is
        /// the printed name from DataTypeMapper.h(ept).
        /// </summary>
        protected internal virtual string BuildInsertSelect(ColumnList<ColumnBase> columns, ColumnMetadata[] metadata)
        {
            FormulaPrinter printer = FormulaPrinter.C();
            string columnList = printer.MD(columns);
            TextBuilder sql = new TextBuilder();
            sql.NV("INSERT INTO ").NV(printer.MR(ept)).NV(" (").NV(columnList).NV(") ").NV("SELECT ").NV(columnList).NV(" FROM " + printer.MR(DataTypeMapper.h(ept)));
            return sql.ToString();
        }

        protected internal virtual int ResolveBatchMode(Context context, IQueryNode node)
        {
            int mode;
            // Anything that is not an InsertStatement resolves to mode 0.
            InsertStatement insert = node as InsertStatement;
            if (insert != null)
            {
                ColumnList<ExpressionBase[]> rows = insert.n();
                // A single VALUES row (or none) always uses the single execution path.
                if (!(rows.C() > 1))
                {
                    mode = 0;
                }
                else if (StringUtil.Qn("General", j.xu(SettingKey.ProviderType)))
                {
                    mode = 3;
                }
                else if (IsBulkInsertSupported())
                {
                    mode = 1;
                }
                else
                {
                    mode = 2;
                }
            }
            else
            {
                mode = 0;
            }
            return mode;
        }

        protected internal void EnsureNotView()
        {
            // Providers with the SupportsViewWrites setting skip the check entirely.
            if (j.xw(SettingKey.SupportsViewWrites))
            {
                return;
            }
            if (ept != null)
            {
                CacheKey[] views = GetTableDescriptors(W());
                // Any non-empty descriptor array returned for the target counts as a view and
                // rejects the statement.
                if (views != null && views.Length > 0)
                {
                    throw ErrorFactory.q("Statement", "Views cannot be inserted, updated or deleted.", new object[0]);
                }
            }
        }

        protected internal virtual int GetBatchSize()
        {
            if (BatchSize == 0)
            {
                // Computed once and cached in BatchSize; ExecuteBulk passes it to the null
                // handling for each null value.
                BatchSize = BatchRules.GetNullHandlingFlags(j, 1);
            }
            return BatchSize;
        }

        protected internal ColumnMetadata[] GetColumns(Context context)
        {
            if (Columns == null)
            {
                // The first call's context decides the metadata; the lookup uses ept's schema,
                // table and column names.
                Columns = context.Vr(ept.GetSchemaName(), ept.GetTableName(), ept.GetColumnName());
            }
            return Columns;
        }

        protected internal DbConnection2 ExecuteStatement(SqlText statement, DataValueCollection parameters)
        {
            IQueryNode node = statement.B();
            // The statement is normalised by parsing it and printing the parsed node back to SQL
            // text before it is passed to ow.
            statement = SqlText.g(FormulaPrinter.C().MW(node));
            ow(statement);
            if (parameters != null && parameters.C() > 0)
            {
                // Parameters are bound only when the collection is non-null and non-empty.
                k(statement, parameters, V.KA());
            }
            BaseProvider provider = base.v();
            SessionContext session = new SessionContext(statement, E(), (string)null, (string)null);
            // Overwrites Q with a command built for this statement and a new session, replacing
            // any command prepared earlier by ExecuteSingle.
            this.Q = Gb(provider, session);
            return provider.yj(this.Q, parameters, R());
        }

        protected internal void ResetSuccessFlag()
        {
            Diagnostics2 diagnostics = j.Ks();
            // If the Diagnostics2.y entry exists it is cleared with C; otherwise B is called on
            // the diagnostics object.
            if (diagnostics.W(Diagnostics2.y))
            {
                diagnostics.C(Diagnostics2.y);
            }
            else
            {
                diagnostics.B();
            }
        }

        protected internal DbConnection2 ExecuteAndCountRows(SqlText statement, DataValueCollection parameters)
        {
            // The diagnostics are reset first so that only rows produced by this execution are
            // counted.
            this.ResetSuccessFlag();
            // The execution result is closed straight away; the count comes from the diagnostics
            // rows, not from the result.
            ExecuteStatement(statement, parameters).HH();
            Diagnostics2 diagnostics = j.Ks();
            ResultReader reader = diagnostics.E(Diagnostics2.y);
            int affectedRows = 0;
            try
            {
                int successIndex = reader.oo("Success");
                int affectedIndex = reader.oo("AffectedRows");
                while (reader.oQ())
                {
                    // A row counts only when its Success cell parses as true; an AffectedRows
                    // value of 0 or less, or one that does not parse (default 1), counts as 1. For
                    // example, rows (true,3), (false,5) and (true,0) give 3 + 1 = 4.
                    int count = StringUtil.Qj(reader.os(affectedIndex), 1);
                    bool success = StringUtil.QX(reader.os(successIndex), false);
                    if (success)
                    {
                        affectedRows += count > 0 ? count : 1;
                    }
                }
            }
            finally
            {
                // The reader is closed even when a cell fails to parse.
                reader.HH();
            }
            return new ResultSetBuilder(j, null).ApplyLimit(affectedRows).GetResultSet();
        }

        protected internal CacheKey[] GetTableDescriptors(Context context)
        {
            // Returns null when no target has been resolved yet; EnsureNotView treats null as no
            // view.
            if (ept == null)
            {
                return null;
            }

            string schema;
            string table;
            // An empty schema on ept falls back to the adapter's Hb() value, and an empty fallback
            // becomes null so the lookup is unscoped.
            if (!StringUtil.yv(ept.GetSchemaName()))
            {
                schema = ept.GetSchemaName();
            }
            else
            {
                schema = ((AdapterOptions)V).Hb();
                if (schema != null && schema.Length == 0)
                {
                    schema = null;
                }
            }
            // The table name follows the same rule with Hw(). The column name always comes from
            // ept.
            if (!StringUtil.yv(ept.GetTableName()))
            {
                table = ept.GetTableName();
            }
            else
            {
                table = ((AdapterOptions)V).Hw();
                if (table != null && table.Length == 0)
                {
                    table = null;
                }
            }
            return context.VH(schema, table, ept.GetColumnName());
        }

        private DbConnection2 ExecuteBatchManager()
        {
            // The batch object is obtained for this statement; rows are queued on it and executed
            // together below.
            BatchBase batch = j.xE(F.B());
            InsertStatement insert = F.cT();
            ColumnList<ColumnBase> columns = insert.bF();
            ColumnMetadata[] metadata = null;
            try
            {
                // Only the metadata lookup is guarded; a failure inside MatchColumns below is not
                // covered by the fallback.
                metadata = GetColumns(W());
            }
            catch (Exception ex)
            {
                if (!this.AllowColumnFallback)
                {
                    throw ex;
                }
                try
                {
                    metadata = BuildColumnsFromExpressions(insert.bF());
                }
                catch (Exception)
                {
                    throw ex;
                }
            }

            // Parameters read matched[valueIndex], so this relies on each column having exactly
            // one name-matched metadata entry, keeping positions aligned with the columns.
            ColumnMetadata[] matched = this.MatchColumns(columns, metadata);
            ColumnList<ExpressionBase[]> rows = insert.n();
            TextBuilder sql = new TextBuilder();
            FormulaPrinter printer = FormulaPrinter.C();
            // For columns id and name this produces "INSERT INTO <qualified name> (<column list>)
            // VALUES (@id, @name)". Placeholder names are the column names, which are also the
            // parameter names.
            sql.NV("INSERT INTO ").NV(ept.GetQualifiedName()).NV(" (").NV(printer.MD(columns)).NV(") VALUES (");
            for (int index = 0; index < columns.C(); index++)
            {
                if (index != 0)
                {
                    sql.NV(", ");
                }
                sql.NV("@" + columns.t(index).h());
            }
            sql.NV(")");
            SqlText statement = SqlText.g(sql.ToString());

            int affectedRows = 0;
            int rowCount = rows.C();
            for (int rowIndex = 0; rowIndex < rowCount; rowIndex++)
            {
                // A new parameter collection is built for each row, and every value is bound with
                // the precision of its matched column.
                DataValueCollection parameters = new DataValueCollection(rowCount);
                ExpressionBase[] values = rows.t(rowIndex);
                for (int valueIndex = 0; valueIndex < values.Length; valueIndex++)
                {
                    object value = values[valueIndex].be().O();
                    parameters.Add(new DataValue(columns.t(valueIndex).h(), matched[valueIndex].GetPrecision(), value));
                }
                batch.VT(statement, parameters);
                // Each row slot is nulled once queued and the list is cleared afterwards, so the
                // statement's rows are consumed by this call.
                rows.J(rowIndex, null);
                if (ClearParametersEachRow)
                {
                    parameters.Clear();
                }
            }
            rows.Clear();

            try
            {
                // Runs the queued rows. The first row reporting an error through Pr is thrown, and
                // counts after it are not added.
                int[] counts = batch.rw();
                if (counts != null)
                {
                    for (int index = 0; index < counts.Length; index++)
                    {
                        Exception error = batch.Pr(index);
                        if (error != null)
                        {
                            throw error;
                        }
                        affectedRows += counts[index];
                    }
                }
            }
            finally
            {
                // The batch is released whether execution succeeds or throws.
                batch.rb();
            }
            return new ResultSetBuilder(j, null).ApplyLimit(affectedRows).GetResultSet();
        }

        private DbConnection2 ExecuteBulk()
        {
            InsertStatement insert = F.cT();
            QueryField table = ept;
            ColumnList<ColumnBase> columns = insert.bF();
            Diagnostics2 cache = j.Ks();
            DataValueConverter converter = j.KT();
            ColumnMetadata[] metadata = null;
            DbConnection2 result;
            try
            {
                metadata = GetColumns(W());
            }
            catch (Exception ex)
            {
                if (!this.AllowColumnFallback)
                {
                    throw ex;
                }
                try
                {
                    metadata = BuildColumnsFromExpressions(insert.bF());
                }
                catch (Exception)
                {
                    throw ex;
                }
            }

            try
            {
                // The matched metadata is registered under the target so the staged rows below
                // have a schema.
                cache.O(table, this.MatchColumns(insert.bF(), metadata));
                HeaderCollection headers = new HeaderCollection();
                int position = 0;
                using (ItemSequence<ColumnBase> sequence = columns.n())
                {
                    while (sequence.MoveNext())
                    {
                        ColumnBase column = sequence.Current;
                        // Header keys are lowercased and mapped to the column's position in the
                        // statement.
                        headers.C(column.h().ToLower(), position++);
                    }
                }

                ColumnList<ExpressionBase[]> rows = insert.n();
                for (int rowIndex = 0; rowIndex < rows.C(); rowIndex++)
                {
                    ExpressionBase[] values = rows.t(rowIndex);
                    CellBatch cells = new CellBatch();
                    for (int valueIndex = 0; valueIndex < values.Length; valueIndex++)
                    {
                        // Only ColumnRef values produce a cell. Null values go through
                        // BatchRules.ApplyNullHandling with the batch size, and other values are
                        // formatted as text by the converter.
                        if (values[valueIndex] is ColumnRef)
                        {
                            ColumnMeta valueInfo = values[valueIndex].be();
                            if (ValueKind.Null == valueInfo.n())
                            {
                                cells.Add(BatchRules.ApplyNullHandling(null, this.GetBatchSize()));
                            }
                            else
                            {
                                cells.Add(converter.FormatValue(valueInfo.O()));
                            }
                        }
                    }
                    ColumnSpec2 row = SchemaFactory.CreateReader();
                    row.eb(true);
                    row.ew(headers);
                    row.eD(cells);
                    // Each row becomes a reader carrying the headers and cells and is added to the
                    // target's staged data. The INSERT ... SELECT below then reads the staged
                    // rows.
                    cache.i(table, row);
                }
                // Affected rows are totalled from the diagnostics rows by ExecuteAndCountRows, not
                // from the provider's result.
                result = ExecuteAndCountRows(SqlText.g(BuildInsertSelect(columns, null)), (DataValueCollection)null);
            }
            finally
            {
                // The staged data for the target is removed in finally so it is not left behind
                // when the insert fails.
                cache.t(table);
                cache.d();
            }
            return result;
        }

        private DbConnection2 ExecuteRowByRow()
        {
            InsertStatement insert = F.cT();
            ColumnList<ColumnBase> columns = insert.bF();
            ColumnMetadata[] metadata = null;
            try
            {
                // Unlike the other paths, MatchColumns is inside the try, so a matching failure
                // also triggers the fallback.
                metadata = this.MatchColumns(columns, GetColumns(W()));
            }
            catch (Exception ex)
            {
                if (!this.AllowColumnFallback)
                {
                    throw ex;
                }
                try
                {
                    metadata = BuildColumnsFromExpressions(columns);
                }
                catch (Exception)
                {
                    throw ex;
                }
            }

            ColumnList<ExpressionBase[]> rows = insert.n();
            TextBuilder sql = new TextBuilder();
            FormulaPrinter printer = FormulaPrinter.C();
            sql.NV("INSERT INTO ").NV(ept.GetQualifiedName()).NV(" (").NV(printer.MD(columns)).NV(") VALUES (");
            for (int index = 0; index < columns.C(); index++)
            {
                if (index != 0)
                {
                    sql.NV(", ");
                }
                sql.NV("@" + columns.t(index).h());
            }
            sql.NV(")");

            int affectedRows = 0;
            // Each row runs as its own statement and its affected count is added to the total; for
            // example, three rows each reporting 1 return 3. An exception stops the loop, and rows
            // already run are not undone here.
            for (int rowIndex = 0; rowIndex < rows.C(); rowIndex++)
            {
                ExpressionBase[] values = rows.t(rowIndex);
                DataValueCollection parameters = new DataValueCollection();
                for (int valueIndex = 0; valueIndex < values.Length; valueIndex++)
                {
                    object value = values[valueIndex].be().O();
                    parameters.Add(new DataValue(columns.t(valueIndex).h(), metadata[valueIndex].GetPrecision(), value));
                }
                DbConnection2 result = null;
                try
                {
                    result = ExecuteStatement(SqlText.g(sql.ToString()), parameters);
                    affectedRows += result.Hm();
                }
                finally
                {
                    // Each per-row result is closed even when reading its count throws.
                    if (result != null)
                    {
                        result.HH();
                    }
                }
            }
            return new ResultSetBuilder(j, null).ApplyLimit(affectedRows).GetResultSet();
        }

        private ColumnMetadata[] MatchColumns(ColumnList<ColumnBase> columns, ColumnMetadata[] metadata)
        {
            // Walks the statement's columns in order and appends every metadata entry whose
            // display name matches. A column with two matches adds both, and a column with none
            // adds nothing. For example, columns (b, a) against metadata (a, b, c) give (b, a).
            ColumnCollection2 matched = new ColumnCollection2();
            using (ItemSequence<ColumnBase> sequence = columns.n())
            {
                while (sequence.MoveNext())
                {
                    ColumnBase column = sequence.Current;
                    foreach (ColumnMetadata candidate in metadata)
                    {
                        if (StringUtil.Qn(column.h(), candidate.GetDisplayName()))
                        {
                            matched.M(candidate);
                        }
                    }
                }
            }
            return matched.GetAllColumns();
        }

        private ColumnMetadata[] BuildColumnsFromExpressions(ColumnList<ColumnBase> columns)
        {
            ColumnCollection2 result = new ColumnCollection2();
            DataTypeMapper2 typeMapper = j.oG();
            for (int index = 0; index < columns.C(); index++)
            {
                ColumnBase column = columns.t(index);
                // The column's type comes from its bound expression, and the size is the type
                // mapper's default for that type.
                ColumnMeta valueInfo = column.bU().be();
                string tableName = column.C();
                string columnName = column.h();
                // The column's table name fills both table fields and its name fills both name
                // fields.
                result.M(new ColumnMetadata(tableName, tableName, columnName, columnName, valueInfo.X(), typeMapper.GetDefaultColumnSize(valueInfo.X())));
            }
            return result.GetAllColumns();
        }

        private void RefreshCache()
        {
            try
            {
                // Only if a cache handle exists is it refreshed with the target's column name.
                CacheHandle handle = j.HU().d(false);
                if (handle != null)
                {
                    handle.t(StringUtil.cH(ept.GetColumnName()));
                }
            }
            catch (Exception ex)
            {
                DataConnection connection = j;
                string format = "Cache failed: {0}";
                object[] args = new object[1];
                args[0] = StringUtil.vb(ex);
                // Refresh errors are logged at level 4 under "META" instead of being thrown, so
                // the insert result stands.
                connection.Tl(LogFormat.k(format, args), 4, "META", "Cache ");
            }
        }

        private static void CheckReadOnlyColumns(InsertStatement insert, ColumnMetadata[] metadata)
        {
            // When either argument is null, no check is made.
            if (insert == null || metadata == null)
            {
                return;
            }

            using (ItemSequence<ColumnBase> sequence = insert.bF().n())
            {
                while (sequence.MoveNext())
                {
                    ColumnBase column = sequence.Current;
                    foreach (ColumnMetadata candidate in metadata)
                    {
                        // Throws for the first inserted column whose name-matched metadata reports
                        // IsIndexed(), naming that column in the message.
                        if (StringUtil.Qn(column.h(), candidate.GetDisplayName()) && candidate.IsIndexed())
                        {
                            string code = "ReadOnlyException";
                            string message = "Column [{0}] could not be inserted. This column is read-only.";
                            object[] args = new object[1];
                            args[0] = column.h();
                            throw ErrorFactory.q(code, message, args);
                        }
                    }
                }
            }
        }
    }

}
