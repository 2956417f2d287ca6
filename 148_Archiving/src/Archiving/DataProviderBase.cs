/*
 * Turns parsed SQL plans into readers over rows fetched through script-driven page providers, and
 * leaves connection control, transactions and catalog queries to subclasses through abstract
 * members. CreateReader works out an operation code from the statement kind and can split the
 * plan. It gets a page provider from CreateQuery, which picks a reader class from a configured
 * factory type or from the paging-mode flags. CreateStatement then reads rows or a first page,
 * builds column metadata and wraps everything in an executor and the final reader. The
 * MetadataStore, the ignored-type list, the schema writer and the script catalog are built on
 * first use and then reused from fields. BuildParameters gathers procedure arguments into a
 * ConnectionSettings keyed by parameter name.
 */
using System;

namespace Archiving {
    /// <summary>
    /// Subclasses implement the abstract members for connection state, transactions and catalog
    /// lookups. The concrete members below are the query plumbing that all providers share.
    /// </summary>
    internal abstract class DataProviderBase : ConnectionCore, CreateProvider {
        public abstract bool IsConnected();

        public abstract void SetAutoCommit(bool p0);

        public abstract void Open();

        public abstract void Close();

        public abstract void Commit();

        public abstract int GetTransactionLevel();

        public abstract void SetIsolationLevel(int p0);

        public abstract void Rollback();

        public abstract NamedValueSet[] GetProcedures();

        public abstract RoutineInfo[] GetTables(string p0);

        public abstract TableInfo[] GetColumns(string p0, string p1, string p2, string[] p3);

        public abstract ColumnDefinition[] GetIndexes(string p0, string p1, string p2, string p3);

        public abstract KeyInfo[] GetPrimaryKeys(string p0, string p1, string p2);

        public abstract ColumnMetadata2[] GetForeignKeys(string p0, string p1, string p2, int p3);

        public abstract TableSchema[] GetViews(string p0, string p1, string p2);

        public abstract ProcedureInfo[] GetProcedureColumns(string p0, string p1, string p2);

        public abstract ParameterInfo2[] GetTablePrivileges(string p0, string p1, string p2);

        public abstract ProcedureInfo[] GetColumnPrivileges(string p0, string p1, string p2);

        public abstract ParameterInfo2[] GetSpecialColumns(string p0, string p1, string p2);

        public abstract CacheReader CreateCommand(QueryRequest p0, CommandParameterList p1, int p2);

        public abstract void BeginTransaction();

        public abstract void Flush();

        public abstract void Reset();

        /// <summary>
        /// Stays null until FilterIgnoredTypes first runs. After that it holds the lower-cased
        /// entries of the "ignoretypes" setting, which is read only once, so later changes to that
        /// setting are not seen by this instance.
        /// </summary>
        private ItemList2<string> ignoredTypes = null;

        /// <summary>
        /// Created on demand by GetQueryRunner and then shared by schema queries, selects and every
        /// page provider this class builds.
        /// </summary>
        private MetadataStore metadataStore = null;

        /// <summary>
        /// Filled once by GetDatabaseKind and returned from then on.
        /// </summary>
        private ScriptCatalog scriptCatalog;

        protected internal ConnectionCore parentSource;

        protected internal ConnectionBase2 options;

        protected internal EvdeFenConnection connection;

        /// <summary>
        /// Comes from the "defaultlongvarcharcolumnsize" setting, with int.MaxValue passed as the
        /// default.
        /// </summary>
        protected internal int defaultLongVarCharSize;

        /// <summary>
        /// Set on first use by GetSchemaWriter and kept for the life of the instance.
        /// </summary>
        internal SchemaWriter schemaWriter;

        /// <summary>
        /// The working connection is taken from options.GetSelf(). parentSource may be null, and in
        /// that case the session, session-info and release methods fall back to local behavior.
        /// </summary>
        protected internal DataProviderBase(ConnectionBase2 options, ConnectionCore parentSource) {
            this.options = options;
            this.connection = options.GetSelf();
            defaultLongVarCharSize = options.GetIntSetting("defaultlongvarcharcolumnsize", int.MaxValue);
            this.parentSource = parentSource;
        }

        /// <summary>
        /// Replaces the connection used by every later call. The cast throws InvalidCastException
        /// when value is not an EvdeFenConnection.
        /// </summary>
        public virtual void BY(DbConnection2 value) {
            this.connection = (EvdeFenConnection) value;
        }

        public ConnectionCore GetSource() {
            return parentSource;
        }

        /// <summary>
        /// Asks the parent source first. A new IProcedureAware over this connection is built only
        /// when there is no parent or the parent returns null.
        /// </summary>
        public virtual QueryRequest CreateSession(PlanOwner plan) {
            QueryRequest request = null;
            if (parentSource != null) {
                request = parentSource.CreateSession(plan);
            }
            if (request == null) {
                request = new IProcedureAware(this.connection, plan);
            }
            return request;
        }

        /// <summary>
        /// Without a parent source there is no session information, so null is returned.
        /// </summary>
        public virtual QueryResult GetSessionInfo(QueryRequest request) {
            if (parentSource != null) {
                return parentSource.GetSessionInfo(request);
            }
            return null;
        }

        /// <summary>
        /// Any state that is not an iOb is ignored. When the holder yields a page provider, that
        /// provider's token is stored under "NextPageToken" in a new config and passed to M on the
        /// holder's Td() result. The holder must also be a FilterWrapper, or the cast throws.
        /// </summary>
        public virtual void ApplyPagingToken(object state) {
            if (!(state is iOb)) {
                return;
            }
            iOb holder = (iOb) state;
            IPageProvider provider = holder.D();
            if (provider != null) {
                IConfigSource config = ConnectionFactory2.CreateConnection();
                config.Sl("NextPageToken", provider.GetToken());
                ((iOG) (object) ((FilterWrapper) holder).Td()).M(config);
            }
        }

        /// <summary>
        /// Deliberately does nothing; there is no per-state cleanup at this level.
        /// </summary>
        public void ClearState(FCy state) {}

        public ItemList2<IConfigSource> ExecuteSchemaQuery(string name, bool isScript) {
            ConnectionSettings settings = new ConnectionSettings();
            settings.V("@info", "1");
            string path = BuildSchemaPath(name, isScript);
            PlanBuilder builder = PlanBuilder.hz(path, settings);
            MetadataStore store = this.GetQueryRunner();
            BatchCollector collector = new BatchCollector();
            RequestInfo2 info = store.X((string) builder.V());
            if (info != null) {
                IConnectionContext context = store.t(builder, collector);
                store.M(context, info);
            }
            return collector.TakeItems();
        }

        public DbConnection2 GetConnection() {
            return this.connection;
        }

        /// <summary>
        /// Only forwards the release to the parent source; without one this is a no-op.
        /// </summary>
        public void Release(QueryRequest request) {
            if (parentSource != null) {
                parentSource.Release(request);
            }
        }

        /// <summary>
        /// The choice is made on the first call and cached. When DefaultSchemaWriter.Wi() is
        /// non-null, a new writer is built whose path is the "FileLockLocation" setting with
        /// "GenerateSchemaFiles" appended directly, with no separator. Otherwise the shared static
        /// DefaultSchemaWriter is used.
        /// </summary>
        protected internal SchemaWriter GetSchemaWriter() {
            if (this.schemaWriter == null) {
                if (DefaultSchemaWriter.Wi() != null) {
                    this.schemaWriter = new SchemaWriter(1, this.connection.GetStringSetting("FileLockLocation") + "GenerateSchemaFiles");
                }
                else {
                    this.schemaWriter = DefaultSchemaWriter;
                }
            }
            return this.schemaWriter;
        }

        /// <summary>
        /// A name that contains a dot counts as already carrying its extension and is only joined.
        /// Otherwise ".rsd" is added for scripts and ".rsb" for other schemas. Example: default
        /// schema "schemas", name "Orders", isScript true gives "schemas/Orders.rsd"; name
        /// "Orders.rsb" gives "schemas/Orders.rsb".
        /// </summary>
        protected internal string BuildSchemaPath(string name, bool isScript) {
            if (name.IndexOf('.') >= 0) {
                return JoinPath(this.connection.GetDefaultSchema(), name);
            }
            return JoinPath(this.connection.GetDefaultSchema(), name) + (isScript ? ".rsd" : ".rsb");
        }

        protected internal RequestInfo2 LookupEntry(string name, int index) {
            return this.GetQueryRunner().X(name, index);
        }

        /// <summary>
        /// For kind 4 the name is taken in this order: the insert target, the truncate target, then
        /// the H() value of the plan's "SpName" entry, which is used only when its y() array has at
        /// least three elements. If none applies, an empty string is returned. For other kinds the
        /// statement node's name is used, or an empty string when there is no node.
        /// </summary>
        protected internal static string GetCallerName(PlanOwner plan, int kind) {
            SqlStatement statement = plan.O();
            if (kind == 4) {
                if (statement.AsInsert() != null) {
                    return statement.AsInsert().Qd();
                }
                if (statement.AsTruncate() != null) {
                    return statement.AsTruncate().t();
                }
                if (plan.L() != null && plan.L().ContainsKey("SpName")) {
                    ObjectName procedureName = (ObjectName) plan.L().e("SpName");
                    if (procedureName.y().Length >= 3) {
                        return procedureName.H();
                    }
                }
                return "";
            }
            if (statement.GetNode() != null) {
                return statement.GetNode().t();
            }
            return "";
        }

        /// <summary>
        /// Returns null to tell the caller to skip the type, and otherwise returns typeName
        /// unchanged. The setting and the input are both lower-cased, so matching ignores case, and
        /// "*" ignores every type. Example: with ignoretypes "date,time", "DATE" gives null and
        /// "int" gives "int". An empty or missing setting leaves the list empty, so every type
        /// passes.
        /// </summary>
        protected internal string FilterIgnoredTypes(string typeName) {
            string result = typeName;
            if (ignoredTypes == null) {
                ignoredTypes = new ItemList2<string>();
                string value = this.connection.GetStringSetting("ignoretypes");
                if (value != null && !value.Equals("")) {
                    value = value.ToLower();
                    try {
                        string[] types = StringUtil.WB(value, ',');
                        for (int i = 0; i < types.Length; i++) {
                            ignoredTypes.Add(types[i]);
                        }
                    }
                    catch (Exception ex) {
                        // A failure while splitting the setting is rethrown as a generic error
                        // that quotes the lower-cased value.
                        throw ErrorFactory3.f(ErrorCode.Generic, ex, "Incorrect value for the connection property Ignore Types. It must be a comma-separated string of types. The following value was provided: [{0}].", new object[] { value });
                    }
                }
            }
            if (ignoredTypes.GetLength() > 0) {
                if (ignoredTypes.Contains("*") || ignoredTypes.Contains(typeName.ToLower())) {
                    result = null;
                }
            }
            return result;
        }

        /// <summary>
        /// Uses "MySQL" when UseDefaultCatalog is set or when the connection's schema value is
        /// blank. Otherwise that schema value names the provider. The resulting catalog is cached
        /// in scriptCatalog.
        /// </summary>
        protected internal ScriptCatalog GetDatabaseKind() {
            if (scriptCatalog == null) {
                string provider;
                if (this.connection.GetBoolSetting(ContextKey.UseDefaultCatalog)) {
                    provider = "MySQL";
                }
                else {
                    provider = this.connection.GetSchema();
                    if (StringUtil.IsBlank(provider)) {
                        provider = "MySQL";
                    }
                }
                scriptCatalog = ScriptCatalog.ForProvider(provider);
            }
            return scriptCatalog;
        }

        /// <summary>
        /// Only kind-4 plans and command statements carry procedure arguments; for anything else an
        /// empty settings object is returned. The method first resolves the procedure name, then
        /// loads parameter metadata when the caller passed none. It fills the result from one of
        /// three sources: EXEC clauses, CALL arguments, or the supplied command parameters.
        /// </summary>
        protected internal ConnectionSettings BuildParameters(PlanOwner plan, CommandParameterList parameters, ParameterCollection2 procedureParameters) {
            SqlStatement statement = plan.O();
            ConnectionSettings result = new ConnectionSettings();
            if (plan.q() != 4 && !statement.IsCommand()) {
                return result;
            }
            ObjectName procedureName = null;
            // Insert and truncate statements take the name straight from the statement node
            // instead of parsing the source text.
            if (statement.AsInsert() != null || statement.AsTruncate() != null) {
                procedureName = statement.GetNode().NN();
            }
            else {
                ObjectName parsedName = null;
                string text = statement.GetSourceText();
                try {
                    parsedName = CallParser.L(new SqlTokenizer(text));
                }
                catch (Exception) {
                    // If the call syntax can't be parsed, the whole source text is used as the
                    // name. procedureName is then non-null, so the parsed-name branch below is
                    // skipped.
                    procedureName = ObjectName.U(text).QT();
                }
                if (procedureName == null) {
                    procedureName = ObjectName.O(parsedName.V(), parsedName.n(), parsedName.H()).QT();
                }
            }
            if (procedureParameters == null) {
                try {
                    // The metadata lookup uses the three parts of the resolved name. Any failure
                    // is written to the tracer and then rethrown with the original message.
                    ParameterInfo2[] infos = this.connection.Wu(procedureName.V(), procedureName.n(), procedureName.H());
                    procedureParameters = new ParameterCollection2(infos);
                }
                catch (Exception ex) {
                    this.connection.GetTracer().dh(0, LogEntry.InfoGeneral, ex);
                    throw ErrorFactory3.f(ErrorCode.Generic, ex, "Getting ProcedureParameters failed. Error:{0}", new object[] { StringUtil.GetExceptionMessage(ex) });
                }
            }
            // These two caches are passed to AddNamedParameter, which uses them to round-trip
            // string values of certain data types.
            DataValue reader = this.connection.GetReadCache();
            DataValue writer = this.connection.GetWriteCache();
            if (plan.O().GetNode() != null) {
                if (plan.O().GetKind() == StatementKind.Exec) {
                    // EXEC clauses with a name are matched by that name after StringUtil.lH is
                    // applied with '@'. Unnamed clauses are matched by their position i. A named
                    // clause with no metadata match is still added, with info null, so
                    // AddNamedParameter's defaults apply.
                    BufferList<Clause> clauses = plan.O().GetNode().NQ();
                    for (int i = 0; i < clauses.L(); i++) {
                        Clause clause = clauses.w(i);
                        object value = ((ParameterExpression) (object) clause.Na()).K();
                        string name = clause.D();
                        ParameterInfo2 info;
                        if (name != null) {
                            name = StringUtil.lH(name, '@');
                            info = FindParameter(procedureParameters, name);
                        }
                        else {
                            info = procedureParameters.GetParameter(i);
                        }
                        AddNamedParameter(result, name, value, info, reader, writer);
                    }
                }
                else if (plan.O().GetKind() == StatementKind.Call) {
                    // Named CALL arguments are matched by name. Positional ones are matched by
                    // index and take their value from Nx().Cg(null) instead of K().
                    BufferList<ParameterExpression> arguments = plan.O().GetNode().U();
                    for (int i = 0; i < arguments.L(); i++) {
                        ParameterExpression argument = arguments.w(i);
                        object value = argument.K();
                        ParameterInfo2 info;
                        if (argument.U()) {
                            string name = argument.w();
                            if (name != null) {
                                name = StringUtil.lH(name, '@');
                            }
                            info = FindParameter(procedureParameters, name);
                        }
                        else {
                            value = argument.Nx().Cg(null);
                            info = procedureParameters.GetParameter(i);
                        }
                        // Unlike the EXEC path, a CALL argument with no matching metadata stops
                        // the build. The error reports the argument's name, or its index when it
                        // is positional.
                        if (info == null) {
                            if (argument.U()) {
                                throw ErrorFactory3.I(ErrorCode.Generic, "The parameter '{0}' does not exist.", new object[] { argument.w() });
                            }
                            throw ErrorFactory3.I(ErrorCode.Generic, "The parameter '{0}' does not exist.", new object[] { i });
                        }
                        AddParameter(result, value, info, reader, writer);
                    }
                }
                else {
                    // A parsed node that is neither EXEC nor CALL can't supply arguments, so the
                    // build fails and the error quotes the source text.
                    throw ErrorFactory3.I(ErrorCode.Generic, string.Concat("Retrieving SP args is failed. Query: ", plan.O().GetSourceText()), new object[]{});
                }
            }
            else if (parameters != null) {
                BufferEnumerator<CommandParameter> enumerator = parameters.M();
                try {
                    while (enumerator.MoveNext()) {
                        CommandParameter parameter = enumerator.Current;
                        string name = parameter.e();
                        int hashIndex = name.IndexOf("#");
                        ParameterInfo2 info;
                        if (hashIndex > 0) {
                            info = FindParameter(procedureParameters, parameter.e().Substring(0, hashIndex));
                        }
                        else {
                            info = FindParameter(procedureParameters, parameter.e());
                        }
                        object value = parameter.A();
                        AddNamedParameter(result, name, value, info, reader, writer);
                    }
                }
                finally {
                    // The enumerator is disposed even when a lookup or AddNamedParameter throws.
                    if (enumerator != null) {
                        ((IDisposable) enumerator).Dispose();
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Builds a bit mask from the comma-separated "rsb:methods" value: get 1, post 2, merge 4,
        /// delete 8, getdeleted 16. Because of the else-if chain, each entry sets at most one bit,
        /// the first test it matches. Example: "get,delete" gives 1 | 8 = 9. A missing value gives
        /// 0.
        /// </summary>
        protected internal int GetHttpMethodFlags(IConfigSource config) {
            string[] methods = StringUtil.dT(config.pi("rsb:methods"), true, ",", true);
            int flags = 0;
            if (methods != null) {
                foreach (string method in methods) {
                    if (StringUtil.ContainsItem(method, "get")) {
                        flags |= 1;
                    }
                    else if (StringUtil.ContainsItem(method, "post")) {
                        flags |= 2;
                    }
                    else if (StringUtil.ContainsItem(method, "merge")) {
                        flags |= 4;
                    }
                    else if (StringUtil.ContainsItem(method, "delete")) {
                        flags |= 8;
                    }
                    else if (StringUtil.ContainsItem(method, "getdeleted")) {
                        flags |= 16;
                    }
                }
            }
            return flags;
        }

        /// <summary>
        /// When allowed is exactly 1, statements seen by AsDelete, AsCreateTable, AsDropTable or
        /// AsUpdate are rejected. When allowed is 0, everything passes. Otherwise bit 2 permits
        /// AsDelete statements, bit 4 AsDropTable and bit 8 AsUpdate. Example: allowed 10 (2|8)
        /// lets AsDelete and AsUpdate statements through but rejects AsDropTable ones. Statements
        /// that match none of these checks always pass.
        /// </summary>
        protected internal void ValidateDml(SqlStatement statement, int allowed) {
            bool isWrite = statement.AsDelete() != null || statement.AsCreateTable() != null || statement.AsDropTable() != null || statement.AsUpdate() != null;
            if (isWrite && allowed == 1) {
                throw ErrorFactory3.I(ErrorCode.Generic, "Views cannot be updated.", new object[]{});
            }
            if (allowed == 0) {
                return;
            }
            if (statement.AsDelete() != null) {
                if ((allowed & 2) == 0) {
                    throw ErrorFactory3.I(ErrorCode.Generic, "Unable to perform '{0}' operation on '{1}' table.", new object[] { "INSERT", statement.GetNode().t() });
                }
            }
            else if (statement.AsDropTable() != null) {
                if ((allowed & 4) == 0) {
                    throw ErrorFactory3.I(ErrorCode.Generic, "Unable to perform '{0}' operation on '{1}' table.", new object[] { "UPDATE", statement.GetNode().t() });
                }
            }
            else if (statement.AsUpdate() != null) {
                if ((allowed & 8) == 0) {
                    throw ErrorFactory3.I(ErrorCode.Generic, "Unable to perform '{0}' operation on '{1}' table.", new object[] { "DELETE", statement.GetNode().t() });
                }
            }
        }

        /// <summary>
        /// The operation code passed down is 2 for insert or upsert, 1 for select or select-into, 3
        /// for update and 4 for delete. It is 0 for any other kind and for kind-4 or command plans.
        /// The plan is rewritten with the connection's extension columns. If a splitter type is
        /// configured and yields parts, a FallbackPageProvider runs over those parts; otherwise one
        /// query is built. CreateStatement receives the original plan, not the rewritten one.
        /// </summary>
        protected virtual CacheReader CreateReader(QueryRequest request, PlanOwner plan, CommandParameterList parameters, int mode, string callerName, ConnectionSettings settings) {
            int operation = 0;
            int kind = plan.q();
            SqlStatement statement = plan.O();
            if (kind != 4 && !statement.IsCommand()) {
                StatementKind statementKind = statement.GetKind();
                if (statementKind == StatementKind.Insert || statementKind == StatementKind.Upsert) {
                    operation = 2;
                }
                else if (statementKind == StatementKind.Select || statementKind == StatementKind.SelectInto) {
                    operation = 1;
                }
                else if (statementKind == StatementKind.Update) {
                    operation = 3;
                }
                else if (statementKind == StatementKind.Delete) {
                    operation = 4;
                }
            }
            IPageProvider provider = null;
            try {
                ColumnCollection extensionColumns = this.connection.GetExtensionColumns();
                PlanOwner rewritten = ConnectionFactory3.n(plan, extensionColumns);
                Type splitterType = (Type) this.connection.GetSetting(ContextKey.QuerySplitterType);
                iii splitter = splitterType == null ? null : (iii) Activator.CreateInstance(splitterType);
                if (splitter == null) {
                    provider = CreateQuery(request, rewritten, parameters, mode, operation, callerName, settings);
                }
                else {
                    PlanOwner[] parts = splitter.m(this.connection, rewritten);
                    if (parts != null && parts.Length > 0) {
                        provider = new FallbackPageProvider(this, request, parts, parameters, mode, operation, callerName, settings);
                    }
                    else {
                        provider = CreateQuery(request, rewritten, parameters, mode, operation, callerName, settings);
                    }
                }
                return this.CreateStatement(plan, mode, provider);
            }
            catch (Exception) {
                if (provider != null) {
                    provider.Close();
                }
                throw;
            }
        }

        /// <summary>
        /// Fetches the first page or the row batch, then works out the affected count and the
        /// column metadata. It returns either a special executor directly or a reader built by
        /// CommandResultBuilder. Provider errors do not throw here. They replace the rows with an
        /// empty list and are left for the reader built at the end.
        /// </summary>
        protected internal CacheReader CreateStatement(PlanOwner plan, int mode, IPageProvider provider) {
            SqlStatement statement = plan.O();
            bool schemaOnly = false;
            // When ConnectionFactory3.G approves the plan, a MultiResultReader is returned at
            // once, except for a PageReader provider. In that case processing goes on in
            // schema-only mode, so that column metadata can come from rows flagged "@isschema".
            if (ConnectionFactory3.G(plan, this.connection)) {
                MultiResultReader multiReader = new MultiResultReader(this.connection, provider, plan);
                multiReader.Initialize();
                if (!(provider is PageReader)) {
                    return multiReader;
                }
                schemaOnly = true;
            }
            ObjectName target = ResolveTargetName(statement, plan.q());
            int affected = -1;
            if (target == null) {
                target = ObjectName.U("DUMMY").QT();
            }
            ItemList2<IConfigSource> rows = null;
            ikP page = null;
            // Cursor-style providers deliver a page. Row batches are read only when a PageReader
            // produced no page and reported no error. Any other provider is read as a plain row
            // batch.
            if (provider is PageCursorBase) {
                if (provider.FetchPage()) {
                    page = ((PageCursorBase) provider).CurrentPage();
                }
                if (page == null && provider.GetError() == null && provider is PageReader) {
                    rows = provider.ReadRows();
                }
            }
            else {
                rows = provider.ReadRows();
            }
            Exception error = provider.GetError();
            if (error != null) {
                rows = new ItemList2<IConfigSource>();
                // Failed drop, delete or update statements report 0 affected rows. Every other
                // failed statement keeps -1.
                if (statement.GetNode() != null && (statement.AsDropTable() != null || statement.AsDelete() != null || statement.AsUpdate() != null)) {
                    affected = 0;
                }
            }
            xx counter = this.CreateRowCounter();
            // A temp-table result ends processing early, so the provider is closed here, because
            // no reader will own it.
            iOG executor = this.TryCreateTempResult(plan, target, counter);
            if (executor != null) {
                provider.Close();
                return executor;
            }
            ItemList2<IConfigSource> schemaRows = provider.LastRows();
            if (schemaOnly) {
                // In schema-only mode a further batch is read, and only its rows with a non-blank
                // "@isschema" value supply the schema.
                ItemList2<IConfigSource> batch = provider.ReadRows();
                schemaRows = new ItemList2<IConfigSource>();
                for (int i = 0; i < batch.GetLength(); i++) {
                    if (!StringUtil.IsBlank(batch.GetItem(i).pi("@isschema"))) {
                        schemaRows.Add(batch.GetItem(i));
                    }
                }
            }
            // The affected count is taken from the counter only when rows came back; otherwise it
            // stays -1, or 0 from the error case above.
            if (rows != null && rows.GetLength() > 0) {
                affected = counter.WF(this.connection, plan, rows);
            }
            KeyedStore<string, ColumnCollection> referenceMap = null;
            bool preserveOrder = this.connection.GetBoolSettingOr(ContextKey.PreserveColumnOrder, false);
            QueryBlock query;
            CacheResolverBase resolver;
            // Schema rows, when present, define the columns directly. Otherwise the query shape
            // comes from the statement itself.
            if (schemaRows != null && schemaRows.GetLength() > 0) {
                ColumnDefinition[] columns = FieldFactory.f(this.connection, target.H(), schemaRows);
                query = FieldFactory.q(columns, target, false, statement.GetNode());
                resolver = new IndexedResolver(query.NQ(), columns);
            }
            else {
                if (statement.AsQueryBlock() != null) {
                    referenceMap = this.connection.GetReferenceMap(statement.GetNode());
                    if (statement.AsQueryBlock().HasValidSyntax()) {
                        query = xl.P(statement, referenceMap, null, this.connection.GetPseudoColumnSet()).AsQueryBlock();
                    }
                    else {
                        query = statement.AsQueryBlock();
                    }
                }
                else if (statement.AsUse() != null) {
                    // Column order is forced on for this branch. The first row's "DELETEBY" list
                    // becomes a bracket-quoted SELECT, with any "]" doubled. Example: a column
                    // named a]b becomes [a]]b].
                    preserveOrder = true;
                    referenceMap = this.connection.GetReferenceMap(statement.GetNode());
                    HtmlWriter columnList = new HtmlWriter();
                    // rows may be null here when the provider returned a page, in which case no
                    // DELETEBY columns are read.
                    if (rows != null && rows.GetLength() > 0) {
                        string deleteBy = rows.GetItem(0).pi("DELETEBY");
                        if (!StringUtil.IsBlank(deleteBy)) {
                            foreach (string column in StringUtil.Wk(deleteBy, true, ',')) {
                                if (columnList.al() > 0) {
                                    columnList.pF(", ");
                                }
                                columnList.pF("[").pF(column.Replace("]", "]]")).pF("]");
                            }
                        }
                    }
                    string tableName = target.H();
                    if (columnList.al() > 0) {
                        query = SqlStatement.Parse("SELECT " + columnList.ToString() + " FROM [" + tableName.Replace("]", "]]") + "]").AsQueryBlock();
                    }
                    else {
                        // With no DELETEBY columns, the columns come from the reference-map entry
                        // for the lower-cased table name.
                        query = FieldFactory.w(referenceMap.e(tableName.ToLower()), tableName, true, statement.GetNode()).AsQueryBlock();
                    }
                }
                else {
                    // Any other statement kind produces no result set. Its rows are cached under
                    // the target and plan.D(), the provider is closed, and a bare executor that
                    // carries only the affected count is returned without a CommandResultBuilder.
                    this.StoreResults(target, rows, affected, plan.D());
                    provider.Close();
                    executor = new CachedExecutor(this.connection, null, null);
                    executor.b(affected);
                    executor.H(new BufferList<Clause>());
                    return executor;
                }
                resolver = new ResourceResolver(this.connection, query, referenceMap, preserveOrder);
            }
            // A fetched page is served through iON. Rows are served through a CachedExecutor, with
            // StrictTypes defaulting to false and ConvertValues to true.
            if (page != null) {
                executor = new iON(this.connection, query, page);
            }
            else {
                CachedExecutor cached = new CachedExecutor(this.connection, query, rows);
                bool strictTypes = this.connection.GetBoolSettingOr(ContextKey.StrictTypes, false);
                bool convertValues = this.connection.GetBoolSettingOr(ContextKey.ConvertValues, true);
                cached.uS(strictTypes);
                cached.uB(convertValues);
                cached.ul(statement.GetNode() != null && statement.GetNode().Nu());
                executor = cached;
            }
            executor.U(resolver);
            executor.b(affected);
            executor.G(this.connection.GetStringSetting("ignoretypeerrors"));
            executor.ug(referenceMap);
            // The retry count stays -1 unless ArgumentChecks.M accepts the mode, in which case
            // MaxRetries is used, defaulting to 5.
            int retryCount = -1;
            if (ArgumentChecks.M(mode)) {
                retryCount = this.connection.GetIntSettingOr(ContextKey.MaxRetries, 5);
            }
            CacheReader reader = new CommandResultBuilder(this.connection, executor).V(provider, retryCount).O();
            reader.lo(this);
            return reader;
        }

        /// <summary>
        /// Applies only when ConnectionFactory3.ee accepts the statement node; otherwise it returns
        /// null and CreateStatement continues. The affected count comes from the counter's iz. The
        /// session's temp table contents are cached under the target and plan.D(), and the returned
        /// executor carries only that count.
        /// </summary>
        private CachedExecutor TryCreateTempResult(PlanOwner plan, ObjectName target, xx counter) {
            if (plan == null || plan.O() == null || !ConnectionFactory3.ee(plan.O().GetNode())) {
                return null;
            }
            CachedExecutor executor = new CachedExecutor(this.connection, null, null);
            int affected = counter.iz(this.connection, plan);
            executor.b(affected);
            StatementDispatcher dispatcher = this.connection.GetSessionState().RW();
            TempTable table = dispatcher.n(ConnectionState.D, false);
            this.StoreResults(target, table.I(), affected, plan.D());
            return executor;
        }

        /// <summary>
        /// For kind 4 the call name is parsed from the source text, and parse failures are
        /// swallowed. The parsed H() value is used only when its y() array has three or more
        /// elements; otherwise the result is "DUMMY". For other kinds with a node, the node's name
        /// is returned even if null, which is why CreateStatement checks for null again.
        /// </summary>
        private ObjectName ResolveTargetName(SqlStatement statement, int kind) {
            if (kind == 4) {
                ObjectName name = null;
                try {
                    name = CallParser.L(new SqlTokenizer(statement.GetSourceText()));
                }
                catch (Exception) {
                }
                if (name != null && name.y().Length >= 3) {
                    return ObjectName.U(name.H()).QT();
                }
            }
            else if (statement.GetNode() != null) {
                return statement.GetNode().NN();
            }
            return ObjectName.U("DUMMY").QT();
        }

        private void StoreResults(ObjectName target, ItemList2<IConfigSource> rows, int affected, string key) {
            ResultSet cache = this.connection.GetMetadataCache();
            cache.Wh(target, key, rows, affected);
        }

        /// <summary>
        /// Runs a select synchronously through a RetryPolicy instead of a page provider. If any
        /// errors were collected, the first one is thrown; otherwise the request context's Tp()
        /// result is returned. CreateSelect is virtual, so subclasses decide which request context
        /// actually runs.
        /// </summary>
        protected internal ItemList2<IConfigSource> ExecuteSelect(QueryRequest request, PlanOwner plan, CommandParameterList parameters, int mode, object state, ConnectionSettings settings, int operation, AuthRequestMode requestMode) {
            BatchCollector collector = new BatchCollector();
            PlanBuilder builder = new PlanBuilder(request, plan, parameters, mode, state, operation, requestMode, settings);
            IConnectionContext context = this.GetQueryRunner().t(builder, collector);
            IRequestContext requestContext = CreateSelect(context, state, settings);
            RetryPolicy retry = new RetryPolicy((DbConnection2) this.connection, requestContext);
            retry.Run();
            ItemList2<LogException> errors = retry.GetErrors();
            if (errors.GetLength() > 0) {
                throw errors.GetItem(0);
            }
            return requestContext.Tp();
        }

        /// <summary>
        /// Returns the argument, or the connection's catalog when the argument is null.
        /// </summary>
        protected internal string GetDefaultSchema(string catalog) {
            if (catalog == null) {
                catalog = this.connection.GetCatalog();
            }
            return catalog;
        }

        /// <summary>
        /// Returns the argument, or the connection's schema when the argument is null.
        /// </summary>
        protected internal string GetDefaultSource(string schema) {
            if (schema == null) {
                schema = this.connection.GetSchema();
            }
            return schema;
        }

        /// <summary>
        /// Before joining, a trailing "/" and then a trailing "db.rsc" are cut from the base. A
        /// path that starts with "/" is appended directly, and a blank base returns the path alone.
        /// Example: base "schemas" with path "Orders.rsb" gives "schemas/Orders.rsb".
        /// </summary>
        protected internal static string JoinPath(string basePath, string path) {
            if (basePath.EndsWith("/")) {
                basePath = StringHelper.b(basePath, 0, basePath.Length - 1);
            }
            if (basePath.EndsWith("db.rsc")) {
                basePath = StringHelper.b(basePath, 0, basePath.Length - "db.rsc".Length);
            }
            if (path.StartsWith("/")) {
                return basePath + path;
            }
            if (!StringUtil.IsBlank(basePath)) {
                return basePath + "/" + path;
            }
            return path;
        }

        /// <summary>
        /// The list stores keys and values side by side as key, value pairs. A blank key or value
        /// is ignored. An existing key, matched without regard to case, has its value at index+1
        /// replaced. Example: ["Host","a"] with ("host","b") becomes ["Host","b"].
        /// </summary>
        protected internal static void AddKeyValue(ItemList2<string> list, string key, string value) {
            if (StringUtil.IsBlank(key) || StringUtil.IsBlank(value)) {
                return;
            }
            if (list == null) {
                list = new ItemList2<string>();
            }
            int index = IndexOfKey(list, key);
            if (index > -1) {
                list.SetItem(index + 1, value);
            }
            else {
                list.Add(key);
                list.Add(value);
            }
        }

        /// <summary>
        /// Only even indexes are checked, so a stored value is never mistaken for a key. The result
        /// is the key's index, or -1 when the key is absent.
        /// </summary>
        protected internal static int IndexOfKey(ItemList2<string> list, string key) {
            int count = list.GetLength();
            for (int i = 0; i < count; i += 2) {
                string item = list.GetItem(i);
                if (key.Equals(item, StringComparison.OrdinalIgnoreCase)) {
                    return i;
                }
            }
            return -1;
        }

        public virtual IRequestContext CreateSelect(IConnectionContext context, object state, ConnectionSettings settings) {
            return new RequestHandler(this.GetQueryRunner(), context, state, settings);
        }

        /// <summary>
        /// The "StreamRows" setting, default false, picks iPW. Otherwise iPT is used, and only iPT
        /// also receives the plan.
        /// </summary>
        internal virtual IRequestContext CreateRowReader(IConnectionContext context, object state, PlanOwner plan, ConnectionSettings settings, iOk options) {
            if (this.connection.GetBoolSettingOr(ContextKey.StreamRows, false)) {
                return new iPW(this.GetQueryRunner(), context, state, settings, options);
            }
            return new iPT(this.GetQueryRunner(), context, state, settings, plan, options);
        }

        /// <summary>
        /// With the Single flag, a ParallelPageReader gets a context built without a collector. In
        /// every other case a SequentialPageReader gets a context with its own new collector.
        /// </summary>
        internal IPageProvider CreateQueue(int flags, PlanBuilder builder) {
            IConnectionContext context;
            if ((flags & FetchMode.Single) > 0) {
                context = this.GetQueryRunner().t(builder, (BatchCollector) null);
                return new ParallelPageReader(this, this.connection, context, builder.f(), builder.r(), builder.G(), builder.V(), builder.D());
            }
            BatchCollector collector = new BatchCollector();
            context = this.GetQueryRunner().t(builder, collector);
            return new SequentialPageReader(this, this.connection, context, builder.f(), builder.r(), builder.G(), builder.V(), builder.D());
        }

        /// <summary>
        /// A configured PageProviderType factory is tried first. Exceptions from it are rethrown
        /// only when ExceptionFactory treats them as wrapped; otherwise they are swallowed and the
        /// flag-based choice follows. The flags are tested in order — Parallel, Deferred, Cached —
        /// so the first bit that is set wins, and the remaining cases go to CreateQueue. Each
        /// provider is given its own context from the query runner.
        /// </summary>
        public IPageProvider CreateQuery(QueryRequest request, PlanOwner plan, CommandParameterList parameters, int mode, int operation, string callerName, ConnectionSettings settings) {
            PlanBuilder builder = new PlanBuilder(request, plan, parameters, mode, callerName, operation, AuthRequestMode.Paged, settings);
            IConnectionContext context;
            try {
                Type providerType = (Type) this.connection.GetRawSetting(ContextKey.PageProviderType);
                iyP factory = providerType == null ? null : (iyP) Activator.CreateInstance(providerType);
                if (factory != null) {
                    context = this.GetQueryRunner().t(builder, new BatchCollector());
                    return factory.m(this, this.connection, context, builder.f(), builder.r(), builder.G(), builder.V(), builder.D());
                }
            }
            catch (Exception ex) {
                if (ExceptionFactory.IsWrappedException(ex)) {
                    throw ExceptionFactory.WrapException(ex);
                }
            }
            FetchMode fetchMode = (FetchMode) this.connection.GetSettingOr(ContextKey.PagingMode, (object) FetchMode.DefaultMode);
            int flags = fetchMode.ComputeFlags(this.connection, request);
            if ((flags & FetchMode.Parallel) > 0) {
                context = this.GetQueryRunner().t(builder, new BatchCollector());
                return new PageReader(this, this.connection, context, builder.f(), builder.r(), builder.G(), builder.V(), builder.D());
            }
            if ((flags & FetchMode.Deferred) > 0) {
                // The Deferred case pairs a queue reader, built with FetchMode.None rather than
                // the computed flags, with a ParallelPageReader. The two run over separate
                // contexts.
                PageProviderBase first = (PageProviderBase) this.CreateQueue(FetchMode.None, builder);
                context = this.GetQueryRunner().t(builder, (BatchCollector) null);
                PageProviderBase second = new ParallelPageReader(this, this.connection, context, builder.f(), builder.r(), builder.G(), builder.V(), builder.D());
                return new DualPageProvider(this.connection, first, second);
            }
            if ((flags & FetchMode.Cached) > 0) {
                context = this.GetQueryRunner().t(builder, new BatchCollector());
                // Under the Cached flag, plans that ConnectionFactory3.G accepts get a
                // SequentialPageReader, and all others get a PageCursor.
                if (ConnectionFactory3.G(plan, this.connection)) {
                    return new SequentialPageReader(this, this.connection, context, builder.f(), builder.r(), builder.G(), builder.V(), builder.D());
                }
                return new PageCursor(this, this.connection, context, builder.f(), builder.r(), builder.G(), builder.V(), builder.D());
            }
            return this.CreateQueue(flags, builder);
        }

        /// <summary>
        /// Uses the configured RowCounterType when it is set and can be created. Any failure while
        /// creating it is swallowed, and a new xs instance is returned instead.
        /// </summary>
        private xx CreateRowCounter() {
            try {
                Type counterType = (Type) this.connection.GetRawSetting(ContextKey.RowCounterType);
                if (counterType != null) {
                    return (xx) Activator.CreateInstance(counterType);
                }
            }
            catch (Exception) {}
            return new xs();
        }

        /// <summary>
        /// Built once with this instance's options, then reused by all query paths.
        /// </summary>
        public MetadataStore GetQueryRunner() {
            if (this.metadataStore == null) {
                this.metadataStore = new MetadataStore(options, this);
            }
            return this.metadataStore;
        }

        /// <summary>
        /// A static writer that every provider instance shares; GetSchemaWriter hands it out when
        /// it does not build a per-connection writer.
        /// </summary>
        public static SchemaWriter DefaultSchemaWriter = new SchemaWriter(1, "GenerateSchemaFiles");

        /// <summary>
        /// Passing a null name makes AddNamedParameter use the metadata's own parameter name from
        /// info.M().
        /// </summary>
        private void AddParameter(ConnectionSettings settings, object value, ParameterInfo2 info, DataValue reader, DataValue writer) {
            AddNamedParameter(settings, (string) null, value, info, reader, writer);
        }

        /// <summary>
        /// Null values are skipped. Without metadata the data type defaults to 16 and the scale to
        /// 0, and the caller's name is used as given. String values of data types 7, 8, 15 and 6
        /// are converted with the writer and rendered back with the reader; if conversion returns
        /// null, the original text is kept.
        /// </summary>
        private void AddNamedParameter(ConnectionSettings settings, string name, object value, ParameterInfo2 info, DataValue reader, DataValue writer) {
            if (value == null) {
                return;
            }
            int dataType = 16;
            string parameterName = name;
            int scale = 0;
            if (info != null) {
                dataType = info.V();
                scale = info.y();
                if (name == null) {
                    parameterName = info.M();
                }
            }
            if (value is string) {
                string text;
                if (dataType == 7 || dataType == 8 || dataType == 15 || dataType == 6) {
                    object converted = writer.iW((string) value, dataType, scale);
                    if (converted != null) {
                        text = reader.BC(converted);
                    }
                    else {
                        text = (string) value;
                    }
                }
                else {
                    text = (string) value;
                }
                settings.V(parameterName, text);
            }
            else if (value is IConfigSource) {
                IConfigSource item = (IConfigSource) value;
                // Array values are spread over numbered keys that start at 1. Example: "ids" with
                // three elements gives ids#1, ids#2 and ids#3, the form BuildParameters resolves
                // back to "ids" when it splits at "#".
                int count = item.pg("array_value");
                for (int i = 0; i < count; i++) {
                    settings.V(string.Concat(parameterName, "#", i + 1), item.ST("array_value", i));
                }
            }
            else if (value is ByteBlob) {
                // Binary values are stored as objects, not as text; every other type is rendered
                // with the reader.
                settings.V(parameterName, value);
            }
            else {
                string text = reader.BC(value);
                settings.V(parameterName, text);
            }
        }

        /// <summary>
        /// Returns null whenever the collection reports a negative index, so callers can tell a
        /// missing parameter from a found one.
        /// </summary>
        private ParameterInfo2 FindParameter(ParameterCollection2 parameters, string name) {
            int index = parameters.FindParameterIndex(name);
            return index > -1 ? parameters.f(index) : null;
        }
    }
}
