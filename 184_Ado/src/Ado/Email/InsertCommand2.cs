/*
 * Runs an INSERT-style statement through one of four execution paths and reports how many rows it
 * affected. BindParameters checks the parsed statement against the target table's columns and
 * permissions, then stores a mode in BatchMode. CreateReader reads that mode and dispatches to a
 * single prepared execution, a bulk load through a buffer table and INSERT ... SELECT, a queued
 * batch, or one execution per row. ExecuteSingle's cursor goes through BuildResult, which fills
 * the result cache and can write status rows into the ResponseBuffer. Cleanup later removes buffer
 * tables and closes any cursor that BuildResult kept.
 */
using System;
namespace Ado.Email
{
    /// <summary>
    /// The execution mode is meant to be resolved during binding, before CreateReader runs. Schema
    /// columns and the batch size are fetched once per instance and then reused.
    /// </summary>
    internal class InsertCommand2 : CommandBase
    {
        /// <summary>
        /// Execution mode set by BindParameters from ResolveBatchMode and read by CreateReader: 0
        /// is a single statement, 1 is bulk, 2 is one execution per row, 3 is a queued batch. The
        /// value stays 0 until binding has run.
        /// </summary>
        protected internal int BatchMode;

        /// <summary>
        /// Connection option that ResolveBatchMode reads for an explicit mode name; the constructor
        /// sets it to yW, and it is an overridable field rather than a constant.
        /// </summary>
        protected internal ConnectionOption BatchModeKey;

        /// <summary>
        /// Column list filled on the first GetColumns call and returned by every later call,
        /// whatever schema those calls pass.
        /// </summary>
        protected internal ColumnInfo[] cachedColumns;

        /// <summary>
        /// Cursor that BuildResult keeps when bit 32 of bzn is set; Cleanup closes it and clears
        /// the field.
        /// </summary>
        private DataCursor retainedCursor;

        /// <summary>
        /// Set by Initialize when the yc option list contains "PreBuildBatchParameters";
        /// ExecuteBatch then clears each row's parameter list once that row has been queued.
        /// </summary>
        protected internal bool preBuildParameters = false;

        /// <summary>
        /// Zero means "not fetched yet"; GetBatchSize replaces it with the value from
        /// SequenceProvider.P on first use.
        /// </summary>
        protected internal int cachedBatchSize = 0;

        /// <summary>
        /// When true, the batch, bulk and per-row paths build column metadata from the statement
        /// itself if the schema lookup throws.
        /// </summary>
        protected internal bool useFallbackColumns = false;

        public InsertCommand2() {
            BatchMode = 0;
            BatchModeKey = ConnectionOption.yW;
        }

        /// <summary>
        /// Base initialization runs first, so the option reads below see the state it sets up.
        /// </summary>
        public override void Initialize() {
            base.Initialize();
            useFallbackColumns = this.D.Di(ConnectionOption.yX, false);
            string[] options = this.D.DG(ConnectionOption.yc, null);
            // skip is true when the option list does not contain the name, so preBuildParameters
            // only moves from its false default to true.
            bool skip = !StringUtil2.Do(options, "PreBuildBatchParameters");
            if (!skip) {
                preBuildParameters = true;
            }
        }

        /// <summary>
        /// Releases per-execution resources before base cleanup. The target table is removed from
        /// the ResponseBuffer only when bzu is set and that buffer actually holds the table.
        /// </summary>
        public override void Cleanup() {
            ResponseBuffer buffer;
            TableRef table;
            bool skip = !HasTarget();
            if (!skip) {
                skip = !bzu;
                if (!skip) {
                    buffer = this.D.cj();
                    table = GetTargetTable();
                    skip = table == null || !buffer.J(table);
                    if (!skip) {
                        buffer.z(table);
                    }
                }
            }
            // Any error from closing the retained cursor is swallowed, so cleanup continues and
            // the field is still reset to null.
            skip = retainedCursor == null;
            if (!skip) {
                try {
                    retainedCursor.CloseAll();
                }
                catch (System.Exception) {
                }
                retainedCursor = null;
            }
            base.Cleanup();
        }

        /// <summary>
        /// Dispatches on BatchMode: 0 runs ExecuteSingle, 1 runs ExecuteBulk, 3 runs ExecuteBatch.
        /// Any other value, including 2, falls through to ExecuteMultiple.
        /// </summary>
        protected internal override DataCursor CreateReader() {
            DataCursor cursor;
            bool skip = !(BatchMode == 0);
            if (!skip) {
                cursor = ExecuteSingle();
            }
            else {
                skip = !(BatchMode == 1);
                if (!skip) {
                    cursor = ExecuteBulk();
                }
                else {
                    skip = !(BatchMode == 3);
                    if (!skip) {
                        cursor = this.ExecuteBatch();
                    }
                    else {
                        cursor = this.ExecuteMultiple();
                    }
                }
            }
            return cursor;
        }

        /// <summary>
        /// Runs the statement as one request. It reuses the compiled request in bzm when both bzm
        /// and base.r exist, and otherwise compiles a new one and stores it in bzm for later calls.
        /// On failure it can record a failure row in the ResponseBuffer before rethrowing. In every
        /// case it removes the target table from the buffer if bzu is set. It returns the open
        /// cursor, which callers pass to BuildResult.
        /// </summary>
        protected internal DataCursor ExecuteSingle() {
            SessionContext session = base.P();
            DataCursor cursor;
            CommandRequest request;
            System.Exception error;
            ResponseBuffer buffer;
            int columnCount;
            RowValues row;
            TableRef table;
            DataCursor result;
            bool flag;
            try {
                try {
                    // Reuse needs both the cached request and base.r. If either is null, the
                    // target is resolved again through CD() and a new CommandRequest is built and
                    // compiled.
                    flag = bzm == null || base.r == null;
                    if (!flag) {
                        cursor = session.kh(bzm, base.i, bzn);
                    }
                    else {
                        bzr = this.CD();
                        request = new CommandRequest(bzo, bzp, null, b());
                        bzm = cQ(session, request);
                        cursor = session.kh(bzm, base.i, bzn);
                    }
                }
                catch (System.Exception ex) {
                    error = ex;
                    // A failure row is written only when the "UpdateLastResultInfo" flag is on and
                    // the insert has no source table. Either way the original exception is
                    // rethrown unchanged.
                    flag = !this.D.DD("UpdateLastResultInfo", false);
                    if (!flag) {
                        flag = HasTarget();
                        if (!flag) {
                            buffer = this.D.cj();
                            // Clears the previous result rows first, so the buffer holds only this
                            // failure. The row sets "false" in its first field, the error text in
                            // its third and "0" in its fifth, then pads with nulls up to the
                            // buffer's column count. For example, with 8 buffer columns, three
                            // nulls are appended after the five fixed values.
                            this.ResetState();
                            columnCount = buffer.g().hG();
                            row = new RowValues();
                            row.Add("false");
                            row.Add(null);
                            row.Add(StringUtil2.UE(error));
                            row.Add(null);
                            row.Add("0");
                            while (row.n() < columnCount) {
                                row.Add(null);
                            }
                            buffer.P(ResponseBuffer.p, row);
                        }
                    }
                    throw;
                }
            }
            finally {
                // Runs on success and on failure alike, so a source table loaded into the buffer
                // never outlives this execution when bzu is set.
                flag = !bzu || !HasTarget();
                if (!flag) {
                    buffer = this.D.cj();
                    table = GetTargetTable();
                    flag = table == null || !buffer.J(table);
                    if (!flag) {
                        buffer.z(table);
                    }
                }
            }

            // The cache refresh comes after execution. If it throws, the open cursor is closed
            // before rethrowing, so the caller never receives a cursor it cannot use.
            try {
                this.RefreshCache();
                result = cursor;
            }
            catch (System.Exception ex) {
                error = ex;
                flag = cursor == null;
                if (!flag) {
                    try {
                        cursor.CloseAll();
                    }
                    catch (System.Exception) {
                    }
                }
                throw;
            }
            return result;
        }

        /// <summary>
        /// When bzv is set and the insert has a source table, clears the ResponseBuffer result
        /// table before the base flush.
        /// </summary>
        protected internal override void Flush() {
            bool skip = !bzv || !HasTarget();
            if (!skip) {
                this.ResetState();
            }
            base.Flush();
        }

        /// <summary>
        /// Only calls CC() when SK() is false; with SK() true preparation does nothing here.
        /// </summary>
        protected internal override void PrepareStatement() {
            bool skip = this.D.SK();
            if (!skip) {
                this.CC();
            }
        }

        /// <summary>
        /// Binding order matters. Columns are resolved first, because that can change the statement
        /// and target, and bzr is refreshed when it does. Permission, rule and value checks then
        /// run against the final column list. BatchMode is chosen last, from the validated
        /// statement. The whole step is skipped when SK() is true.
        /// </summary>
        protected internal override void BindParameters() {
            string[] rules;
            InsertSource source;
            bool skip = this.D.SK();
            if (!skip) {
                this.CC();
                skip = !ResolveColumns();
                if (!skip) {
                    bzr = this.CD();
                }
                // Each validation below is skipped when SS().X() is true.
                skip = this.D.SS().X() || !bzw;
                if (!skip) {
                    ValidatePermissions();
                }
                // The eG option lists which CheckColumnRules rules apply; a null or empty list
                // skips the check entirely.
                rules = this.D.DG(ConnectionOption.eG, null);
                skip = this.D.SS().X() || rules == null || !(rules.Length > 0);
                if (!skip) {
                    CheckColumnRules(bzo.Pq(), GetColumns(L()), rules);
                }
                // Value-type checks need the eI flag and a base.i that is non-null with v() equal
                // to 0.
                skip = this.D.SS().X() || !this.D.Di(ConnectionOption.eI, false) || base.i == null || base.i.v() != 0;
                if (!skip) {
                    ValidateValues(bzo.Pq(), GetColumns(L()));
                }
                // For an insert with a source table, an explicit column list must have as many
                // entries as the source's column list. An empty explicit list is accepted. For
                // example, 3 named columns against a 2-column source throws.
                skip = !HasTarget();
                if (!skip) {
                    source = bzo.Pq();
                    skip = source.Wp().v() <= 0 || source.Wp().v() == source.g().Wp().v();
                    if (!skip) {
                        throw ErrorFactory2.y("Core", "Column count does not match value count.");
                    }
                }

                BatchMode = this.ResolveBatchMode();
            }
        }

        /// <summary>
        /// After base validation it rejects the statement when bzx is set, OptionKey.t is off and
        /// an insert source exists. Unless SK() is true, it also throws for an insert with a source
        /// table unless IsBulkInsert reports a bulk insert.
        /// </summary>
        protected internal override void ValidateInsert() {
            base.ValidateInsert();
            bool skip = !bzx || this.D.qD(OptionKey.t) || bzo.Pq() == null;
            if (!skip) {
                throw q("InsertStatement", "INSERT");
            }

            skip = this.D.SK();
            if (!skip) {
                skip = !HasTarget() || IsBulkInsert();
                if (!skip) {
                    throw ErrorFactory2.y("", ErrorFactory2.P("Batch operations are not supported."));
                }
            }
        }

        /// <summary>
        /// Stores the cursor in the result cache under the target and statement. When
        /// "UpdateLastResultInfo" is on and there is no source table, it writes one "true" row per
        /// cached item into the ResponseBuffer. It then returns an ExecutionResult that carries
        /// only the affected count.
        /// </summary>
        protected internal override DataCursor BuildResult(DataCursor cursor) {
            cursor = base.BuildResult(cursor);
            ResultCache cache = this.D.cB();
            cache.S(bzr, bzo, cursor);
            ResponseBuffer buffer;
            ResultList<RowItem> items;
            int itemIndex;
            RowItem item;
            RowValues row;
            ResultList<ColumnInfo> bufferColumns;
            int columnIndex, affected;
            DataCursor result;
            bool flag = !this.D.DD("UpdateLastResultInfo", false);
            if (!flag) {
                flag = HasTarget();
                if (!flag) {
                    // Old rows are cleared first. Each new row has "true", three nulls and
                    // cache.C() as its first five fields. Every buffer column from index 5 onward
                    // is then filled by name from the cached item, so those columns must match
                    // item field names.
                    this.ResetState();
                    buffer = this.D.cj();
                    items = cache.I();
                    for (itemIndex = 0; itemIndex < items.hG(); itemIndex++) {
                        item = items.VB(itemIndex);
                        row = new RowValues();
                        row.Add("true");
                        row.Add(null);
                        row.Add(null);
                        row.Add(null);
                        row.Add(cache.C().ToString());
                        bufferColumns = buffer.g();
                        for (columnIndex = 5; columnIndex < bufferColumns.hG(); columnIndex++) {
                            row.Add(item.aZ(bufferColumns.VB(columnIndex).S()));
                        }
                        buffer.P(ResponseBuffer.p, row);
                    }
                }

            }

            // The affected count is read before the cursor may be closed below.
            affected = cursor.GetDepth();
            // Bit 32 of bzn keeps the cache's cursor alive in retainedCursor until Cleanup.
            // Without that bit the cursor is closed at once.
            flag = (bzn & 32) <= 0;
            if (!flag) {
                retainedCursor = cache.J();
            }
            else {
                cursor.CloseAll();
            }
            result = new ExecutionResult(this.D, null).J(affected).m();
            return result;
        }

        /// <summary>
        /// Returns true if any step changed the statement. The steps, in order, are: optional
        /// normalization of columns, rewriting an INSERT ... SELECT source, option-driven
        /// processing in P, base resolution, and expanding an insert that names no columns into the
        /// table's insertable columns.
        /// </summary>
        public override bool ResolveColumns() {
            ColumnNormalizer normalizer;
            bool changed;
            string[] options;
            StringSet optionSet;
            InsertSource source;
            bool result;
            bool skip = this.D.SK();
            if (!skip) {
                normalizer = new ColumnNormalizer(this.D);
                // Bit-to-bool normalization needs the table's columns, so it is only applied when
                // "AllowNormalizeBitAsBool" is on.
                skip = !this.D.DD("AllowNormalizeBitAsBool", false);
                if (!skip) {
                    normalizer.U(GetColumns(L()));
                }
                skip = !normalizer.fh(bzo);
                if (!skip) {
                    this.y(bzo);
                }
            }

            changed = RewriteSelectSource();
            // Without xV() an empty option set from StringSet.cdi is used. P may then update the
            // set, and II() on it reports whether that counts as a change.
            options = xV() ? (string[])base.W.cx(ConnectionOption.iz) : StringSet.cdi;
            optionSet = StringSet.hj(options);
            this.P(bzo, optionSet);
            changed |= optionSet.II();
            changed |= base.ResolveColumns();
            // Expansion only happens for statement kind EP with no explicit column list and no
            // source table, and not when SS().X() is true.
            skip = !(bzo.C() == StatementKind.EP);
            if (!skip) {
                source = bzo.Pq();
                skip = this.D.SS().X() || source.Wp().v() != 0 || source.g() != null;
                if (!skip) {
                    changed |= ExpandImplicitColumns(source);
                }
            }

            result = changed;
            return result;
        }

        /// <summary>
        /// True only when the statement, its insert part Pq() and that part's source g() are all
        /// non-null. Much of the class treats this as "insert with a source table".
        /// </summary>
        protected internal virtual bool HasTarget() {
            bool result = bzo != null && bzo.Pq() != null && bzo.Pq().g() != null;
            return result;
        }

        /// <summary>
        /// Returns the source's table reference, or null under the same null conditions that make
        /// HasTarget false.
        /// </summary>
        protected internal virtual TableRef GetTargetTable() {
            TableSource source;
            TableRef table;
            bool skip = bzo == null || bzo.Pq() == null || bzo.Pq().g() == null;
            if (!skip) {
                source = bzo.Pq().g();
                table = source.Wi();
            }
            else {
                table = null;
            }

            return table;
        }

        /// <summary>
        /// True when the aN option equals "General" or the qW options for this statement contain
        /// "BULK_INSERT".
        /// </summary>
        protected internal virtual bool IsBulkInsert() {
            bool result = StringUtil2.Dy("General", this.D.qT(ConnectionOption.aN)) || StringUtil2.Do(this.D.qW(bzo.b()), "BULK_INSERT");
            return result;
        }

        /// <summary>
        /// Builds "INSERT INTO &lt;bzr&gt; (&lt;cols&gt;) SELECT &lt;cols&gt; FROM
        /// &lt;JJ(bzr)&gt;", using the same PP column list on both sides so positions line up.
        /// ExecuteBulk uses this to copy its loaded buffer table into the target.
        /// </summary>
        protected internal virtual string BuildInsertSelect(ColumnCollection<ColumnDefinition> columns, ColumnInfo[] tableColumns) {
            NameFormatter formatter = NameFormatter.m();
            string columnList = formatter.PP(columns);
            SqlBuilder builder = new SqlBuilder();
            builder.Ra("INSERT INTO ").Ra(formatter.PC(bzr)).Ra(" (").Ra(columnList).Ra(") ").Ra("SELECT ").Ra(columnList).Ra(" FROM " + formatter.PC(ParameterCollector.JJ(bzr)));
            string sql = builder.ToString();
            return sql;
        }

        /// <summary>
        /// Any insert with a source table gets mode 0. Otherwise ComputeBatchMode gives a default,
        /// and a non-empty BatchModeKey setting can override it. For example, 10 value rows would
        /// compute 2, but a setting of "BULK" returns 1. A setting that matches none of the four
        /// names keeps the computed mode.
        /// </summary>
        protected internal int ResolveBatchMode() {
            int mode;
            string setting;
            int result;
            bool skip = !HasTarget();
            if (!skip) {
                result = 0;
            }
            else {
                mode = ComputeBatchMode(L(), bzo.b());
                setting = this.D.qT(BatchModeKey);
                skip = StringUtil2.DZ(setting);
                if (!skip) {
                    skip = !StringUtil2.Dy(setting, "NONE");
                    if (!skip) {
                        mode = 0;
                    }
                    else {
                        skip = !StringUtil2.Dy(setting, "BULK");
                        if (!skip) {
                            mode = 1;
                        }
                        else {
                            skip = !StringUtil2.Dy(setting, "MULTIPLE");
                            if (!skip) {
                                mode = 2;
                            }
                            else {
                                skip = !StringUtil2.Dy(setting, "BATCH_MANAGER");
                                if (!skip) {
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
        /// Statements that are not an InsertSource, and inserts with at most one value row, get
        /// mode 0. With more rows, an aN option of "General" gives 3, otherwise a bulk insert gives
        /// 1, and anything else gives 2. For example, 4 rows with aN "Other" and no BULK_INSERT
        /// option give 2.
        /// </summary>
        protected internal virtual int ComputeBatchMode(SchemaSource schema, ProcedureMetadata statement) {
            InsertSource source;
            ColumnCollection<RowData[]> rows;
            int mode;
            bool skip = !(statement is InsertSource);
            if (!skip) {
                source = (InsertSource)statement;
                rows = source.P();
                skip = rows.v() > 1;
                if (!skip) {
                    mode = 0;
                }
                else {
                    skip = !StringUtil2.Dy("General", this.D.qT(ConnectionOption.aN));
                    if (!skip) {
                        mode = 3;
                    }
                    else {
                        skip = !IsBulkInsert();
                        if (!skip) {
                            mode = 1;
                        }
                        else {
                            mode = 2;
                        }
                    }
                }
            }
            else {
                mode = 0;
            }
            return mode;
        }

        /// <summary>
        /// Does nothing when no target table is resolved. Unless the hh option is set, it rejects a
        /// target that also matches a view. When exactly one table matches, it reads that table's
        /// property for the statement kind (insertable, updateable, deletable or upsertable) and
        /// throws if StringUtil2.Da, given true as its fallback, does not accept it.
        /// </summary>
        protected internal void ValidatePermissions() {
            TableMetadata[] tables;
            string operation, property;
            bool skip = bzr == null;
            if (!skip) {
                skip = this.D.qg(ConnectionOption.hh);
                if (!skip) {
                    tables = this.LookupSchema(L(), "VIEW");
                    skip = tables == null || !(tables.Length > 0);
                    if (!skip) {
                        throw ErrorFactory2.y("Statement", "Views cannot be inserted, updated or deleted.");
                    }
                }
                tables = this.LookupSchema(L(), "TABLE");
                // Zero or several matching tables skip the property check, so the check only runs
                // when the table lookup is unambiguous.
                skip = tables == null || !(tables.Length == 1);
                if (!skip) {
                    operation = null;
                    property = null;
                    skip = !(bzo.C() == StatementKind.EP);
                    if (!skip) {
                        property = "IsInsertable";
                        operation = "INSERT";
                    }
                    else {
                        skip = !(bzo.C() == StatementKind.EN);
                        if (!skip) {
                            property = "IsUpdateable";
                            operation = "UPDATE";
                        }
                        else {
                            skip = !(bzo.C() == StatementKind.qS);
                            if (!skip) {
                                property = "IsDeletable";
                                operation = "DELETE";
                            }
                            else {
                                skip = !(bzo.C() == StatementKind.vi);
                                if (!skip) {
                                    property = "IsUpsertable";
                                    operation = "UPSERT";
                                }
                            }
                        }
                    }

                    // Statement kinds other than the four listed leave property null and pass
                    // without a check.
                    skip = property == null || StringUtil2.Da(tables[0].xV(property), true);
                    if (!skip) {
                        string category = "ExecutionException";
                        string format = "Unable to perform '{0}' operation on '{1}' table.";
                        object[] args = new object[2];
                        args[0] = operation;
                        args[1] = bzr.C();
                        throw ErrorFactory2.y(category, format, args);
                    }
                }
            }
        }

        /// <summary>
        /// The batch size is fetched once and cached. If SequenceProvider.P returns 0, the cache
        /// stays empty and the next call asks again.
        /// </summary>
        protected internal virtual int GetBatchSize() {
            int size;
            bool skip = !(cachedBatchSize == 0);
            if (!skip) {
                cachedBatchSize = SequenceProvider.P(this.D, 1);
            }

            size = cachedBatchSize;
            return size;
        }

        /// <summary>
        /// The first call's schema decides the result for the lifetime of this instance. The lookup
        /// uses the catalog, schema and name parts of bzr.
        /// </summary>
        protected internal override ColumnInfo[] GetColumns(SchemaSource schema) {
            ColumnInfo[] columns;
            bool skip = !(cachedColumns == null);
            if (!skip) {
                cachedColumns = schema.lQ(bzr.y(), bzr.F(), bzr.C());
            }

            columns = cachedColumns;
            return columns;
        }

        /// <summary>
        /// Prints the parsed statement back to text with NameFormatter and parses it again before
        /// hs sees it, so execution uses the normalized form. Parameters are bound only when the
        /// list is non-empty. The compiled request replaces bzm.
        /// </summary>
        protected internal DataCursor ExecuteWithParameters(SqlParser parser, ParameterCache parameters) {
            ProcedureMetadata statement = parser.b();
            parser = SqlParser.U(NameFormatter.m().PD(statement));
            hs(parser);
            SessionContext session;
            CommandRequest request;
            DataCursor cursor;
            bool skip = parameters == null || !(parameters.v() > 0);
            if (!skip) {
                this.y(parser, parameters, base.W.cV());
            }

            session = base.P();
            request = new CommandRequest(parser, t(), null, null);
            bzm = cQ(session, request);
            cursor = session.kh(bzm, parameters, J());
            return cursor;
        }

        /// <summary>
        /// Removes the ResponseBuffer.p table if it exists, then calls buffer.q(). Callers use it
        /// so status rows from an earlier execution are not read as this one's.
        /// </summary>
        protected internal void ResetState() {
            ResponseBuffer buffer = this.D.cj();
            bool skip = !buffer.J(ResponseBuffer.p);
            if (!skip) {
                buffer.z(ResponseBuffer.p);
            }

            buffer.q();
        }

        /// <summary>
        /// Runs the statement and closes its cursor. It then reads the status rows left in
        /// ResponseBuffer.p by column name and sums AffectedRows, with 1 as the fallback and any
        /// negative count treated as 1. For example, rows reporting 3 and -1 give 4. The first row
        /// whose Success is not true throws with its status code, or "BatchException" as the
        /// fallback.
        /// </summary>
        protected internal DataCursor ExecuteAndCount(SqlParser parser, ParameterCache parameters) {
            this.ResetState();
            this.ExecuteWithParameters(parser, parameters).CloseAll();
            ResponseBuffer buffer = this.D.cj();
            RowReader reader = buffer.C(ResponseBuffer.p);
            int affected = 0;
            int successIndex = reader.GN("Success");
            int affectedIndex = reader.GN("AffectedRows");
            int messageIndex = reader.GN("ErrorMessage");
            int statusIndex = reader.GN("ErrorStatusCode");
            while (reader.GZ()) {
                int rowsAffected = StringUtil2.DU(reader.Gu(affectedIndex), 1);
                bool success = StringUtil2.Da(reader.Gu(successIndex), false);
                if (!success) {
                    string code = StringUtil2.Dn(reader.Gu(statusIndex), "BatchException");
                    string message = reader.Gu(messageIndex);
                    // An empty error message is replaced by a generic text, so the thrown error
                    // always has a message.
                    if (StringUtil2.DZ(message)) {
                        throw ErrorFactory2.y(code, "An unknown exception occurred.");
                    }
                    throw ErrorFactory2.y(code, message);
                }

                affected += (rowsAffected >= 0 ? rowsAffected : 1);
            }

            DataCursor result = new ExecutionResult(this.D, null).J(affected).m();
            return result;
        }

        /// <summary>
        /// Returns null when no target is resolved. Missing catalog or schema parts fall back to
        /// the connection defaults from fZ() and cY(). A default that is an empty string becomes
        /// null, so the lookup gets null rather than "". A kind of "TABLE" queries lO and any other
        /// kind queries lN.
        /// </summary>
        protected internal TableMetadata[] LookupSchema(SchemaSource schema, string kind) {
            string catalog, schemaName;
            TableMetadata[] tables;
            bool skip = !(bzr == null);
            if (!skip) {
                tables = null;
            }
            else {
                skip = StringUtil2.DZ(bzr.y());
                if (!skip) {
                    catalog = bzr.y();
                }
                else {
                    catalog = base.W.fZ();
                    skip = catalog == null || catalog.Length != 0;
                    if (!skip) {
                        catalog = null;
                    }
                }

                skip = StringUtil2.DZ(bzr.F());
                if (!skip) {
                    schemaName = bzr.F();
                }
                else {
                    schemaName = base.W.cY();
                    skip = schemaName == null || schemaName.Length != 0;
                    if (!skip) {
                        schemaName = null;
                    }
                }

                skip = !StringUtil2.Dy(kind, "TABLE");
                if (!skip) {
                    tables = schema.lO(catalog, schemaName, bzr.C());
                }
                else {
                    tables = schema.lN(catalog, schemaName, bzr.C());
                }
            }

            return tables;
        }


        /// <summary>
        /// Mode 3. It builds one parameterized statement and queues it once per value row on the
        /// TableSchema from qu. It then sums the per-entry counts from lZ() and throws the first
        /// per-entry error that Dx reports. lj() runs in a finally block, so the queue is released
        /// even when an entry failed.
        /// </summary>
        private DataCursor ExecuteBatch() {
            TableSchema schema = this.D.qu(bzo.b());
            StatementSource selected;
            if (bzo.C() != StatementKind.EP) {
                selected = bzo.PC();
            }
            else {
                selected = bzo.Pq();
            }

            StatementSource source = selected;
            ColumnCollection<ColumnDefinition> columns = source.Wp();
            ColumnInfo[] tableColumns = null;
            System.Exception error;
            ColumnInfo[] matched;
            ColumnCollection<RowData[]> rows;
            SqlBuilder sql;
            NameFormatter formatter;
            int index;
            SqlParser statement;
            int affected, rowCount;
            ParameterCache parameters;
            RowData[] values;
            int valueIndex;
            object value;
            int[] counts;
            DataCursor result;
            bool flag;
            // If the schema lookup fails and fallback is enabled, column types are taken from the
            // statement's own values. If the fallback also fails, the original lookup error is
            // thrown instead of the fallback's.
            try {
                tableColumns = GetColumns(L());
            }
            catch (System.Exception ex) {
                error = ex;
                flag = !useFallbackColumns;
                if (!flag) {
                    try {
                        tableColumns = this.BuildFallbackColumns(source.Wp());
                    }
                    catch (System.Exception) {
                        throw error;
                    }
                }
                else {
                    throw error;
                }

            }

            matched = MatchColumns(columns, tableColumns);
            rows = source.P();
            sql = new SqlBuilder();
            formatter = NameFormatter.m();
            // The verb comes from TypeMapper.Qe for the statement kind, followed by numbered
            // placeholders. For columns (a, b) the text ends "INTO <table> (a, b) VALUES (@p0,
            // @p1)".
            sql.Ra(TypeMapper.Qe(bzo.C())).Ra(" INTO ").Ra(bzr.J()).Ra(" (").Ra(formatter.PP(columns)).Ra(") VALUES (");
            for (index = 0; index < columns.v(); index++) {
                flag = index == 0;
                if (!flag) {
                    sql.Ra(", ");
                }

                sql.Ra("@p" + index);
            }

            sql.Ra(")");
            statement = SqlParser.U(sql.ToString());
            affected = 0;
            rowCount = rows.v();
            for (index = 0; index < rowCount; index++) {
                parameters = new ParameterCache(rowCount);
                values = rows.g(index);
                for (valueIndex = 0; valueIndex < values.Length; valueIndex++) {
                    value = values[valueIndex].WM().t();
                    // Parameter i takes its type code from the i-th entry of the matched column
                    // list, so that list's order must follow the statement columns.
                    parameters.Add(new Parameter("@p" + valueIndex, matched[valueIndex].L(), value));
                }

                schema.kW(null, statement, parameters);
                // Each row is cleared once queued, and the whole row list is cleared after the
                // loop, so the source no longer holds the values when counts are collected.
                rows.P(index, null);
                flag = !preBuildParameters;
                if (!flag) {
                    parameters.Clear();
                }

            }

            rows.Clear();
            try {
                counts = schema.lZ();
                flag = counts == null;
                if (!flag) {
                    for (index = 0; index < counts.Length; index++) {
                        error = schema.Dx(index);
                        flag = !(error == null);
                        if (!flag) {
                            affected += counts[index];
                        }
                        else {
                            throw error;
                        }

                    }
                }
            }
            finally {
                schema.lj();
            }

            result = new ExecutionResult(this.D, null).J(affected).m();
            return result;
        }

        /// <summary>
        /// Mode 1. It loads every value row into a ResponseBuffer table keyed by the target, then
        /// copies them into the target with one INSERT ... SELECT whose status rows ExecuteAndCount
        /// sums. The finally block removes that buffer table and calls d() whether or not the copy
        /// succeeded.
        /// </summary>
        private DataCursor ExecuteBulk() {
            StatementSource selected;
            if (bzo.C() != StatementKind.EP) {
                selected = bzo.PC();
            }
            else {
                selected = bzo.Pq();
            }

            StatementSource source = selected;
            TableRef table = bzr;
            ColumnCollection<ColumnDefinition> columns = source.Wp();
            ResponseBuffer buffer = this.D.cj();
            ValueFormatter formatter = this.D.ch();
            ColumnInfo[] tableColumns = null;
            ColumnCollection<RowData[]> rows;
            int rowIndex;
            RowData[] values;
            RowValues row;
            int valueIndex;
            DataTypeInfo valueInfo;
            DataCursor result;
            bool flag;
            try {
                tableColumns = GetColumns(L());
            }
            catch (System.Exception ex) {
                flag = !useFallbackColumns;
                if (!flag) {
                    try {
                        tableColumns = this.BuildFallbackColumns(source.Wp());
                    }
                    catch (System.Exception) {
                        throw ex;
                    }
                }
                else {
                    throw ex;
                }

            }

            try {
                buffer.C(table, MatchColumns(source.Wp(), tableColumns));
                rows = source.P();
                for (rowIndex = 0; rowIndex < rows.v(); rowIndex++) {
                    values = rows.g(rowIndex);
                    row = new RowValues();
                    for (valueIndex = 0; valueIndex < values.Length; valueIndex++) {
                        // Only parameter values are accepted. Any other value throws and names the
                        // column at the same position.
                        flag = !(values[valueIndex] is ParameterValue);
                        if (!flag) {
                            valueInfo = values[valueIndex].WM();
                            // Values with type code jL are replaced by SequenceProvider.F with the
                            // cached batch size. Stream values are stored as they are, and
                            // everything else goes through the connection's ValueFormatter.
                            flag = !(TypeCode.jL == valueInfo.q());
                            if (!flag) {
                                row.Add(SequenceProvider.F(null, GetBatchSize()));
                            }
                            else {
                                flag = !(valueInfo.t() is StreamValue);
                                if (!flag) {
                                    row.Add(valueInfo.t());
                                }
                                else {
                                    row.Add(formatter.ic(valueInfo.t()));
                                }
                            }
                        }
                        else {
                            string category = "Core";
                            string format = "Invalid value for the insert column '{0}'";
                            object[] args = new object[1];
                            args[0] = columns.g(valueIndex).q();
                            throw ErrorFactory2.y(category, format, args);
                        }

                    }

                    buffer.P(table, row);
                }

                result = ExecuteAndCount(SqlParser.U(BuildInsertSelect(columns, null)), null);
            }
            finally {
                buffer.z(table);
                buffer.d();
            }

            return result;
        }

        /// <summary>
        /// Mode 2, and the default for any unknown mode. It builds the same statement text as
        /// ExecuteBatch and runs it once per row through ExecuteWithParameters, summing each
        /// cursor's GetDepth(). Each cursor is closed in a finally block, so a failing row does not
        /// leave earlier cursors open.
        /// </summary>
        private DataCursor ExecuteMultiple() {
            StatementSource selected;
            if (bzo.C() != StatementKind.EP) {
                selected = bzo.PC();
            }
            else {
                selected = bzo.Pq();
            }

            StatementSource source = selected;
            ColumnCollection<ColumnDefinition> columns = source.Wp();
            ColumnInfo[] matched = null;
            ColumnCollection<RowData[]> rows;
            SqlBuilder sql;
            NameFormatter formatter;
            int index, affected;
            RowData[] values;
            ParameterCache parameters;
            int valueIndex;
            object value;
            DataCursor cursor, result;
            bool flag;
            try {
                matched = MatchColumns(columns, GetColumns(L()));
            }
            catch (System.Exception ex) {
                flag = !useFallbackColumns;
                if (!flag) {
                    try {
                        matched = this.BuildFallbackColumns(columns);
                    }
                    catch (System.Exception) {
                        throw ex;
                    }
                }
                else {
                    throw ex;
                }

            }

            rows = source.P();
            sql = new SqlBuilder();
            formatter = NameFormatter.m();
            sql.Ra(TypeMapper.Qe(bzo.C())).Ra(" INTO ").Ra(bzr.J()).Ra(" (").Ra(formatter.PP(columns)).Ra(") VALUES (");
            for (index = 0; index < columns.v(); index++) {
                flag = index == 0;
                if (!flag) {
                    sql.Ra(", ");
                }

                sql.Ra("@p" + index);
            }

            sql.Ra(")");
            affected = 0;
            for (index = 0; index < rows.v(); index++) {
                values = rows.g(index);
                parameters = new ParameterCache();
                for (valueIndex = 0; valueIndex < values.Length; valueIndex++) {
                    value = values[valueIndex].WM().t();
                    parameters.Add(new Parameter("@p" + valueIndex, matched[valueIndex].L(), value));
                }

                cursor = null;
                try {
                    cursor = this.ExecuteWithParameters(SqlParser.U(sql.ToString()), parameters);
                    affected += cursor.GetDepth();
                }
                finally {
                    flag = cursor == null;
                    if (!flag) {
                        cursor.CloseAll();
                    }
                }

            }

            result = new ExecutionResult(this.D, null).J(affected).m();
            return result;
        }

        /// <summary>
        /// Maps statement columns to table column metadata in statement order. With the eN flag on,
        /// each entry is built from the statement column's own name and r(). Otherwise, each table
        /// column whose name matches is added, so a statement column with no match adds nothing.
        /// </summary>
        private ColumnInfo[] MatchColumns(ColumnCollection<ColumnDefinition> columns, ColumnInfo[] tableColumns) {
            bool useStatementColumns = this.D.Di(ConnectionOption.eN, false);
            ColumnListBuilder builder = new ColumnListBuilder();
            ColumnDefinition column;
            ColumnInfo candidate;
            ColumnInfo[] result;
            RowEnumerator<ColumnDefinition> enumerator = columns.A();
            bool flag;
            try {
                while (enumerator.MoveNext()) {
                    column = enumerator.Current;
                    flag = useStatementColumns;
                    if (!flag) {
                        ColumnInfo[] candidates = tableColumns;
                        for (int i = 0; i < candidates.Length; i++) {
                            candidate = candidates[i];
                            flag = !StringUtil2.Dy(column.q(), candidate.S());
                            if (!flag) {
                                builder.C(candidate);
                            }
                        }
                    }
                    else {
                        builder.C(new ColumnInfo(column.q(), column.r()));
                    }

                }
            }
            finally {
                // The enumerator is disposed even when matching throws.
                flag = enumerator == null;
                if (!flag) {
                    ((IDisposable)enumerator).Dispose();
                }
            }

            result = builder.m();
            return result;
        }

        /// <summary>
        /// Builds metadata from the statement alone: alias from H(), name from q(), and the type
        /// from the first value's P(), resolved through the connection's TypeResolver.
        /// </summary>
        private ColumnInfo[] BuildFallbackColumns(ColumnCollection<ColumnDefinition> columns) {
            ColumnListBuilder builder = new ColumnListBuilder();
            TypeResolver resolver = this.D.Gs();
            for (int index = 0; index < columns.v(); index++) {
                ColumnDefinition column = columns.g(index);
                DataTypeInfo typeInfo = column.We().WM();
                string alias = column.H();
                string name = column.q();
                builder.C(new ColumnInfo(alias, alias, name, name, typeInfo.P(), resolver.X(typeInfo.P())));
            }

            ColumnInfo[] result = builder.m();
            return result;
        }

        /// <summary>
        /// Updates the cache entry from w(false) using bzr's name, if one exists. Any failure is
        /// only logged at level 4 under LogLevel.DU, so a cache problem never fails the insert.
        /// </summary>
        private void RefreshCache() {
            try {
                CacheEntry entry = this.D.cG().w(false);
                bool skip = entry == null;
                if (!skip) {
                    entry.A(StringUtil2.DJ(bzr.C()));
                }
            }
            catch (System.Exception ex) {
                CommandHost host = this.D;
                int level = 4;
                LogLevel category = LogLevel.DU;
                string format = "Cache failed: {0}";
                object[] args = new object[1];
                args[0] = StringUtil2.UE(ex);
                host.kG(level, category, MessageFormatter.P(format, args));
            }
        }

        /// <summary>
        /// Only applies when the insert has a source g() and g().y() is true. It parses that
        /// source, passes it through ColumnMatcher.n, and replaces the source when the match
        /// result's A().y() is false. It returns whether that replacement happened.
        /// </summary>
        private bool RewriteSelectSource() {
            bool rewritten = false;
            ProcedureMetadata statement = bzo.b();
            SqlParser parser, matched;
            bool result;
            bool skip = !(statement is InsertSource) || ((InsertSource)statement).g() == null;
            if (!skip) {
                skip = !((InsertSource)statement).g().y();
                if (!skip) {
                    parser = new SqlParser((ProcedureMetadata)((InsertSource)statement).g());
                    matched = ColumnMatcher.n(parser, this);
                    rewritten = !matched.A().y();
                    skip = !rewritten;
                    if (!skip) {
                        ((InsertSource)bzo.b()).H(matched.A());
                    }
                }
            }

            result = rewritten;
            return result;
        }

        /// <summary>
        /// Applies the optional rules named in the list: "ReadOnly" rejects columns whose Pm() is
        /// true, "Nullable" rejects a value of DataTypeInfo.m() for a column whose J() is false,
        /// and "NotExists" rejects columns with no table match. Nothing is checked when the source
        /// or table columns are null.
        /// </summary>
        private static void CheckColumnRules(InsertSource source, ColumnInfo[] tableColumns, string[] rules) {
            bool checkReadOnly, checkNullable, checkExists;
            ColumnDefinition column;
            bool found;
            ColumnInfo candidate;
            bool flag;
            flag = !(source != null && tableColumns != null);
            if (!flag) {
                checkReadOnly = StringUtil2.DJ(rules, "ReadOnly") > -1;
                checkNullable = StringUtil2.DJ(rules, "Nullable") > -1;
                checkExists = StringUtil2.DJ(rules, "NotExists") > -1;
                RowEnumerator<ColumnDefinition> enumerator = source.Wp().A();
                try {
                    while (enumerator.MoveNext()) {
                        column = enumerator.Current;
                        found = false;
                        object[] args;
                        ColumnInfo[] candidates = tableColumns;
                        for (int i = 0; i < candidates.Length; i++) {
                            candidate = candidates[i];
                            flag = !StringUtil2.Dy(column.q(), candidate.S());
                            if (!flag) {
                                found = true;
                                flag = !checkReadOnly || !candidate.Pm();
                                if (!flag) {
                                    string readOnlyCategory = "ReadOnlyException";
                                    string readOnlyFormat = "Column [{0}] could not be inserted. This column is read-only.";
                                    args = new object[1];
                                    args[0] = column.q();
                                    throw ErrorFactory2.y(readOnlyCategory, readOnlyFormat, args);
                                }

                                // The value check is a reference comparison, so only the exact
                                // instance returned by DataTypeInfo.m() fails it.
                                flag = !checkNullable || candidate.J() || !object.ReferenceEquals(column.We().WM(), DataTypeInfo.m());
                                if (!flag) {
                                    string nullableCategory = "NullableException";
                                    string nullableFormat = "Column [{0}] could not be inserted. This column can`t be null.";
                                    args = new object[1];
                                    args[0] = column.q();
                                    throw ErrorFactory2.y(nullableCategory, nullableFormat, args);
                                }

                            }

                        }

                        flag = !checkExists || found;
                        if (!flag) {
                            string missingCategory = "NotExistsException";
                            string missingFormat = "Column [{0}] could not be inserted. This column doesn't exist.";
                            args = new object[1];
                            args[0] = column.q();
                            throw ErrorFactory2.y(missingCategory, missingFormat, args);
                        }

                    }
                }
                finally {
                    flag = enumerator == null;
                    if (!flag) {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// For each statement column, only the first table column with a matching name is checked.
        /// The value's type code must fall in a fixed set of column type codes for that kind, or an
        /// error naming the value, column and TimeConstants.t(sqlType) is thrown. Type codes jL, Oe
        /// and any kind not listed are accepted for every column.
        /// </summary>
        protected internal static void ValidateValues(ProcedureMetadata statement, ColumnInfo[] tableColumns) {
            ColumnDefinition column;
            ColumnInfo candidate;
            RowData data;
            DataTypeInfo valueInfo;
            TypeCode kind;
            int sqlType;
            bool flag = statement != null && tableColumns != null;
            if (flag) {
                RowEnumerator<ColumnDefinition> enumerator = statement.Wp().A();
                try {
                    while (enumerator.MoveNext()) {
                        column = enumerator.Current;
                        ColumnInfo[] candidates = tableColumns;
                        for (int i = 0; i < candidates.Length; i++) {
                            candidate = candidates[i];
                            flag = !StringUtil2.Dy(column.q(), candidate.S());
                            if (!flag) {
                                data = column.We();
                                valueInfo = data.WM();
                                kind = valueInfo.q();
                                sqlType = candidate.L();
                                TypeCode current = kind;
                                object[] args;
                                switch (current) {
                                    case TypeCode.NZ: {
                                        // NZ values are accepted outright for four column type
                                        // codes. Otherwise they are accepted only when
                                        // BlobChecker.m(data) is true and the column is one of
                                        // three other codes. Any other combination throws.
                                        flag = 16 == sqlType || 23 == sqlType || 9 == sqlType || 13 == sqlType;
                                        if (!flag) {
                                            flag = BlobChecker.m(data);
                                            if (!flag) {
                                                flag = 17 != sqlType && 5 != sqlType && 6 != sqlType;
                                                if (!flag) {
                                                    break;
                                                }
                                            }
                                            string category = "";
                                            string format = "Can not insert or update the illegal value '{0}' to the column '{1}({2})'.";
                                            args = new object[3];
                                            args[0] = valueInfo.q(null);
                                            args[1] = candidate.S();
                                            args[2] = TimeConstants.t(sqlType);
                                            throw ErrorFactory2.y(category, format, args);
                                        } else {
                                            break;
                                        }
                                    }
                                    case TypeCode.Oa: {
                                        flag = 3 == sqlType || 13 == sqlType;
                                        if (!flag) {
                                            string category = "";
                                            string format = "Can not insert or update the illegal value '{0}' to the column '{1}({2})'.";
                                            args = new object[3];
                                            args[0] = valueInfo.q(null);
                                            args[1] = candidate.S();
                                            args[2] = TimeConstants.t(sqlType);
                                            throw ErrorFactory2.y(category, format, args);
                                        }
                                        break;
                                    }
                                    case TypeCode.Ob: {
                                        flag = (TimeConstants.q(sqlType) || TimeConstants.g(sqlType)) || 13 == sqlType;
                                        if (!flag) {
                                            string category = "";
                                            string format = "Can not insert or update the illegal value '{0}' to the column '{1}({2})'.";
                                            args = new object[3];
                                            args[0] = valueInfo.q(null);
                                            args[1] = candidate.S();
                                            args[2] = TimeConstants.t(sqlType);
                                            throw ErrorFactory2.y(category, format, args);
                                        }
                                        break;
                                    }
                                    case TypeCode.Oc: {
                                        flag = 17 == sqlType || 5 == sqlType || 6 == sqlType || 13 == sqlType;
                                        if (!flag) {
                                            string category = "";
                                            string format = "Can not insert or update the illegal value '{0}' to the column '{1}({2})'.";
                                            args = new object[3];
                                            args[0] = valueInfo.q(null);
                                            args[1] = candidate.S();
                                            args[2] = TimeConstants.t(sqlType);
                                            throw ErrorFactory2.y(category, format, args);
                                        }
                                        break;
                                    }
                                    case TypeCode.Od: {
                                        flag = 1 == sqlType || 1 == sqlType || 1 == sqlType || 1 == sqlType || 13 == sqlType;
                                        if (!flag) {
                                            string category = "";
                                            string format = "Can not insert or update the illegal value '{0}' to the column '{1}({2})'.";
                                            args = new object[3];
                                            args[0] = valueInfo.q(null);
                                            args[1] = candidate.S();
                                            args[2] = TimeConstants.t(sqlType);
                                            throw ErrorFactory2.y(category, format, args);
                                        }
                                        break;
                                    }
                                    case TypeCode.jL:
                                        break;
                                    case TypeCode.Oe:
                                        break;
                                }

                                // Stops scanning table columns after the first match, so a
                                // duplicate column name is checked only once.
                                break;
                            }

                        }

                    }
                }
                finally {
                    flag = enumerator == null;
                    if (!flag) {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Fills in the column list for an insert that names no columns. With several value rows,
        /// every row must have the same width. Non-insertable table columns are skipped. A single
        /// row pairs each insertable column with its value, while multiple rows get names only. The
        /// expansion succeeds only if every table column was scanned and the number of columns
        /// equals the row width. It returns false, changing nothing, when the first row is empty.
        /// </summary>
        private bool ExpandImplicitColumns(InsertSource source) {
            ColumnCollection<ColumnDefinition> columns = new ColumnCollection<ColumnDefinition>();
            bool singleRow = true;
            ColumnCollection<RowData[]> rows = source.P();
            int width, rowIndex;
            RowData[] values;
            ColumnInfo[] tableColumns;
            int valueIndex, columnIndex;
            ColumnInfo column;
            string name;
            bool result;
            bool flag = rows.v() <= 1;
            if (!flag) {
                width = rows.g(0).Length;
                for (rowIndex = 0; rowIndex < rows.v(); rowIndex++) {
                    values = rows.g(rowIndex);
                    flag = values.Length == width;
                    if (!flag) {
                        throw ErrorFactory2.y("", ErrorFactory2.P("The number of columns for each row in a table value constructor must be the same."));
                    }

                }

                // singleRow stays true only for a single value row. With several rows, valueIndex
                // never advances, so every insertable column is listed.
                singleRow = false;
            }

            flag = rows.g(0).Length <= 0;
            if (!flag) {
                tableColumns = GetColumns(L());
                values = rows.g(0);
                for (valueIndex = 0, columnIndex = 0; columnIndex < tableColumns.Length; columnIndex++) {
                    // Stops at the first insertable column that has no value left. For example,
                    // table columns A, B (not insertable), C and the single row (1) give A=1, skip
                    // B, then stop at C. columnIndex is then 2, not 3, so the mismatch error is
                    // thrown.
                    flag = valueIndex < values.Length || !IsInsertableColumn(tableColumns[columnIndex]);
                    if (!flag) {
                        break;
                    }
                    column = tableColumns[columnIndex];
                    flag = !IsInsertableColumn(column);
                    if (!flag) {
                        name = column.S();
                        flag = !singleRow;
                        if (!flag) {
                            columns.Add(new ColumnValue(name, values[valueIndex++]));
                        }
                        else {
                            columns.Add(new ColumnValue(name));
                        }

                    }

                }

                // Both counts must agree. For example, A, B (not insertable), C with values (1, 2,
                // 3) pair A=1 and C=2, but 3 values against 2 columns throws.
                flag = values.Length != columns.v() || !(columnIndex == tableColumns.Length);
                if (!flag) {
                    source.hj(columns);
                    result = true;
                }
                else {
                    throw ErrorFactory2.y("", ErrorFactory2.P("Column name or number of supplied values does not match table definition."));
                }

            }
            else {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// A column can take a value only when both PF() and Pm() are false. Pm() is the same flag
        /// CheckColumnRules reports as read-only.
        /// </summary>
        private static bool IsInsertableColumn(ColumnInfo column) {
            bool result = !column.PF() && !column.Pm();
            return result;
        }
    }
}
