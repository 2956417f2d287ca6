/*
 * Wraps another ITransaction, the data source, and decides per command whether to run it itself or
 * pass it on. SELECT requests not delegated to an inner ExecModelBase are analysed by a
 * ConditionAnalyzer and then generated or read through a CursorReader, unless the data source
 * reports them unsupported. Bulk updates with source tables are emulated as a select followed by
 * one UPDATE per row. ExecuteQuery stores a record loader and clause in fields that
 * CreateCommandWith and ExecuteTraced read during the call, while transaction and metadata members
 * go through virtual hooks that forward to the data source. Static flags drive console tracing of
 * nested contexts.
 */
using System;

namespace QueryEngine
{
    internal class ExecModel : ExecModelBase, ITransaction
    {
        private ITransaction dataSource;
        private IConnectionContext connection;
        /// <summary>
        /// Set once in the constructor; together with ShouldDelegate it sends non-join specs to the
        /// inner model's BuildNode and keeps them from local handling.
        /// </summary>
        private bool sourceIsExecModel;
        private CacheSettings cacheSettings;
        /// <summary>
        /// Set only while ExecuteQuery runs; ExecuteTraced passes it to the CursorReader.
        /// </summary>
        private IQueryClause currentClause;
        private static int instanceCounter;
        /// <summary>
        /// Uses the shared CacheSettings.Default, so the page size InitializePageSize writes is
        /// shared by every model built this way.
        /// </summary>
        public ExecModel(IConnectionContext connection, ITransaction source)
            : this(connection, source, CacheSettings.Default)
        {
        }
        private StateManager state = new StateManager();
        /// <summary>
        /// One-shot loader: ExecuteQuery sets it, and the next CreateCommandWith takes it and
        /// clears it.
        /// </summary>
        private IRecordLoader recordLoader = null;
        /// <summary>
        /// Used only in the trace context text.
        /// </summary>
        private int instanceId = instanceCounter++;
        public ExecModel(IConnectionContext connection, ITransaction source, CacheSettings settings)
        {
            this.connection = connection;
            this.dataSource = source;
            // The data source must exist and be another object, because every forwarding hook
            // calls it.
            Check.L(this.dataSource != null, "You should pass data source instance to ExecModel c-tor");
            Check.L((object)this.dataSource != this, "When class is inherited, you cannot use 'this' instance as argument value in c-tor. You should override ExecModel methods instead.");
            this.sourceIsExecModel = this.dataSource is ExecModelBase;
            this.RegisterConverters();
            // cacheSettings must be assigned before InitializePageSize, which writes the page size
            // into it.
            this.cacheSettings = settings;
            this.InitializePageSize();
        }
        public IConnectionContext GetConnection()
        {
            IConnectionContext result = this.connection;
            return result;
        }
        public CacheSettings GetCacheSettings()
        {
            CacheSettings result = this.cacheSettings;
            return result;
        }
        public ITransaction GetExecutor()
        {
            // Begins a new transaction on the connection on each call; the connection must
            // implement IProviderContext or the cast throws.
            ITransaction result = ((IProviderContext)this.GetConnection()).BeginTransaction();
            return result;
        }
        public virtual IStatementContext BuildNode(ColumnSpec spec, IQueryClause clause, FeatureKind2 kind)
        {
            // Only non-join specs go to the inner model when it is an ExecModelBase; joins are
            // always built here.
            IStatementContext result = this.ShouldDelegate(spec) ? ((ExecModelBase)this.dataSource).BuildNode(spec, clause, kind) : this.CreateStatementContext(spec, clause, kind);
            return result;
        }
        public void LogQuery(string query)
        {
            IConnectionContext context = this.GetConnection();
            IErrorLogger logger = context.CreateLogger();
            // Nothing is logged without a logger; otherwise the value resolved for
            // "_userconnection" is logged with the formatted query at level 3.
            bool noLogger = logger == null;
            if (!noLogger)
            {
                string user = context.ResolveConnection("_userconnection");
                string message = MessageFormatter.y("Executing query: [{0}].", new object[] { query });
                logger.LogList(3, "", "[Connection: {0}]\t{1}", new string[] { user, message });
            }
        }
        /// <summary>
        /// Reads the page-size source mode, "Other" by default, from the ConnectionBase settings or
        /// from ConfigurationLookup, then derives the size. "Fixed" and "ConnectionString" multiply
        /// the configured size by 5 and require a positive result: size 1000 gives 5000, while an
        /// unset size of -1 gives -5 and throws. Any other mode uses SQLEngineCacheSize as it is
        /// and may be missing; -1 is then ignored by SetPageSize, and the 150000 default stays.
        /// </summary>
        private void InitializePageSize()
        {
            string mode = "Other";
            int unset;
            int size;
            int pageSize;
            bool required;
            Exception error;
            bool notProvider = !(this.connection is ConnectionBase);
            if (!notProvider)
            {
                mode = ((ConnectionBase)this.connection).GetStringSetting(SettingKey.PageSizeSource, mode);
            }
            else
            {
                mode = ConfigurationLookup.v.o(SettingKey.PageSizeSource, mode);
            }
            unset = -1;
            required = true;
            if (StringUtil2.d(mode, "Fixed"))
            {
                if (this.connection is ConnectionBase)
                {
                    size = ((ConnectionBase)this.connection).S(SettingKey.PageSize, unset);
                }
                else
                {
                    size = ConfigurationLookup.v.U(SettingKey.PageSize, unset);
                }
                // A size of 30000 gives 150000, which passes the check below, but SetPageSize
                // rejects it and the previous page size stays.
                pageSize = 5 * size;
            }
            else if (StringUtil2.d(mode, "ConnectionString"))
            {
                size = unset;
                string value = this.connection.ResolveConnection("PageSize");
                if (value != null)
                {
                    try
                    {
                        // A parse failure is only logged; size stays -1, and the check below then
                        // throws.
                        size = int.Parse(value);
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                        if (ExecutionContext2.IsLogging())
                        {
                            ExecutionContext2.WriteLog(string.Concat(new string[] { "Wrong connection property 'PageSize' value: ", value, "[", error.Message, "]" }), 2);
                        }
                    }
                }
                else
                {
                    if (ExecutionContext2.IsLogging())
                    {
                        ExecutionContext2.WriteLog("Connection property 'PageSize' is not initialized", 2);
                    }
                }
                pageSize = 5 * size;
            }
            else
            {
                int cacheSize = -1;
                required = false;
                string value = this.connection.ResolveConnection("SQLEngineCacheSize");
                if (value != null)
                {
                    try
                    {
                        cacheSize = int.Parse(value);
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                        if (ExecutionContext2.IsLogging())
                        {
                            ExecutionContext2.WriteLog(string.Concat(new string[] { "Wrong connection property 'SQLEngineCacheSize' (default value will be used): ", value, "[", error.Message, "]" }), 2);
                        }
                    }
                }
                pageSize = cacheSize;
            }
            // Throws only in the two required modes; mode Other with no cache size passes with -1.
            bool valid = pageSize > 0 || !required;
            if (!valid)
            {
                throw new Exception("Page size is either wrong or not assigned.");
            }
            this.cacheSettings.SetPageSize(pageSize);
        }
        private IStatementContext CreateStatementContext(ColumnSpec spec, IQueryClause clause, FeatureKind2 kind)
        {
            IStatementContext result;
            // Joins get an OXU context and everything else an Ovy; both share this model's
            // StateManager.
            if (spec is IReferenceJoin)
            {
                IReferenceJoin join = (IReferenceJoin)spec;
                result = new OXU(this.dataSource, this, join, kind, this.state);
            }
            else
            {
                result = new Ovy(this.dataSource, this, clause, kind, this.state);
            }
            return result;
        }
        public static void EnterTraceContext(string context)
        {
            // Each context gets the next counter value and is pushed with its name, so
            // ExitTraceContext can report it.
            if (ExecModel.tracingEnabled)
            {
                ExecModel.contextCounter++;
                Console.Out.WriteLine(string.Format("<< Entering context #{0} [{1}] >>", ExecModel.contextCounter, context));
                ExecModel.traceStack.Add(new object[] { context, ExecModel.contextCounter });
            }
        }
        public static void ExitTraceContext(Exception error, IResultSet result)
        {
            object[] context;
            ColumnDefinition[] columns;
            string line;
            int column, row;
            object value;
            if (!ExecModel.tracingEnabled)
            {
                return;
            }
            if (ExecModel.traceStack.S() == 0)
            {
                return;
            }
            // Takes the most recent context, records its id in lastContextId and pops it.
            context = ExecModel.traceStack.PQ(ExecModel.traceStack.S() - 1);
            if (ExecModel.lastContextId == (int)context[1])
            {
                return;
            }
            ExecModel.lastContextId = (int)context[1];
            ExecModel.traceStack.RemoveAt(ExecModel.traceStack.S() - 1);
            if (error != null)
            {
                Console.Out.WriteLine(string.Format("<< Exception while getting context #{0} [{1}] result ({2})>>", context[1], context[0], error));
                return;
            }
            Console.Out.WriteLine(string.Format("<< Getting context #{0} [{1}] result >>", context[1], context[0]));
            // Only the context whose id equals rootContextId gets its result printed.
            if (!(context != null && (int)context[1] == ExecModel.rootContextId))
            {
                return;
            }
            columns = result.GetColumns();
            line = string.Format("#{0:d5} ", 0);
            for (column = 0; column < columns.Length; column++)
            {
                line = line + "| " + columns[column].H() + " ";
            }
            Console.Out.WriteLine(line);
            try
            {
                row = 0;
                while (result.IsClosed())
                {
                    line = string.Format("#{0:d5} ", ++row);
                    for (column = 0; column < columns.Length; column++)
                    {
                        value = result.GetValueAt(column);
                        line = line + "|" + ((value == null) ? "<NULL>" : value);
                    }
                    Console.Out.WriteLine(line);
                }
            }
            catch (Exception ex)
            {
                // Any failure while printing is rethrown as a new Exception that carries only the
                // original message.
                throw new Exception("[Tracing info] Getting resultset has been interrupted by exception: " + ex.Message);
            }
        }
        /// <summary>
        /// Runs the query through a new CursorReader and returns that reader as the result. The
        /// trace context is entered before the run and always exited, with the caught exception if
        /// the run failed; that exception is then rethrown.
        /// </summary>
        private IResultSet ExecuteTraced(ColumnDef query, ParameterList parameters, int timeout, ConditionAnalyzer analyzer, IRecordLoader loader, string context)
        {
            CursorReader reader = new CursorReader(this.connection, this);
            Exception error = null;
            try
            {
                ExecModel.EnterTraceContext(context);
                reader.W(query, parameters, timeout, analyzer, loader, this.currentClause);
            }
            catch (Exception ex)
            {
                error = ex;
                throw;
            }
            finally
            {
                ExecModel.ExitTraceContext(error, reader);
            }
            IResultSet result = reader;
            return result;
        }
        private IResultSet ExecuteBulkUpdate(IBulkUpdate update, ParameterList parameters, int timeout)
        {
            IQueryClause target = update.vK();
            IReferenceList<IQueryClause> sources = update.F();
            IReferenceList<INode> setItems = update.vv();
            IReferenceList<INode> selectItems = new IReferenceList<INode>();
            IReferenceEnumerator<INode> setEnumerator = setItems.S();
            try
            {
                while (setEnumerator.MoveNext())
                {
                    INode item = setEnumerator.get_Current();
                    // Each SET item's term is wrapped alone in an IGroupTerm with DistinctNode.V.
                    IReferenceList<ITerm> terms = new IReferenceList<ITerm>();
                    terms.Add(item.vT());
                    IGroupTerm term = new IGroupTerm(DistinctNode.V, terms);
                    selectItems.Add(term);
                }
            }
            finally
            {
                if (setEnumerator != null)
                {
                    ((IDisposable)setEnumerator).Dispose();
                }
            }
            selectItems.Add(new NameAdapter(target));
            IReferenceGroup select = new IReferenceGroup(selectItems, null, update.vP(), null, null, false, sources, update.vR(), false, null, null, true, update.vA());
            IResultSet rows = this.ExecuteTraced((ColumnDef)select, parameters, 0, new ConditionAnalyzer(update, this.GetConnection(), this.cacheSettings), null, "select for update");
            TextBuilder updateText = new TextBuilder("UPDATE ");
            ErrorFormatter2 formatter = ErrorFormatter2.B();
            updateText.Ys(formatter.Qo(target)).Ys(" SET ");
            ParameterList updateParameters = new ParameterList();
            ColumnDefinition[] columns = rows.GetColumns();
            int index;
            QueryParameter2 parameter;
            for (index = 0; index < columns.Length; index++)
            {
                // Parameters are named by 1-based position, one per result column, WHERE columns
                // included.
                string name = (index + 1).ToString();
                parameter = new QueryParameter2(name, columns[index].G(), null);
                updateParameters.Add(parameter);
                // Only the first setItems.H() columns appear in SET; the rest are used in WHERE.
                if (index < setItems.H())
                {
                    if (index > 0)
                    {
                        updateText.Ys(", ");
                    }
                    updateText.Ys("[").Ys(setItems.r(index).C()).Ys("]");
                    updateText.Ys("=@").Ys(name);
                }
            }
            int affected = 0;
            // All row statements run on one transaction from GetExecutor, not on the data source.
            ITransaction executor = this.GetExecutor();
            while (rows.IsClosed())
            {
                TextBuilder statement = new TextBuilder().Ys(updateText).Ys(" WHERE ");
                for (index = 0; index < columns.Length; index++)
                {
                    parameter = updateParameters.r(index);
                    object value = rows.GetValueAt(index);
                    // Every parameter gets the row's value, even the ones for WHERE columns
                    // written as IS NULL.
                    parameter.C(value);
                    if (index >= setItems.H())
                    {
                        // The first WHERE column has no leading AND.
                        if (index > setItems.H())
                        {
                            statement.Ys(" AND ");
                        }
                        statement.Ys("[").Ys(columns[index].H()).Ys("]");
                        // A null value needs IS NULL, because an equality test against NULL is
                        // never true in SQL.
                        if (value == null)
                        {
                            statement.Ys(" IS NULL");
                        }
                        else
                        {
                            statement.Ys("=@").Ys(parameter.e());
                        }
                    }
                }
                this.LogQuery(statement.ToString());
                IResultSet result = executor.CreateCommandWith(new DbCommandRequest(ColumnCheck.n(statement.ToString()), 1), updateParameters, timeout);
                // The affected count adds up GetFieldCount of each command result and is returned
                // in a CountCursor.
                affected += result.GetFieldCount();
            }
            IResultSet count = new CountCursor(affected);
            return count;
        }
        /// <summary>
        /// Only IReferenceGroup and IReferenceJoin queries are accepted. The loader and clause stay
        /// in fields only for this call, so CreateCommandWith and ExecuteTraced on this instance
        /// can use them. The finally block clears them even when execution throws.
        /// </summary>
        public virtual IResultSet ExecuteQuery(ColumnDef query, ParameterList parameters, int timeout, IRecordLoader loader, IQueryClause clause)
        {
            ITransaction executor;
            IResultSet result;
            bool supported = ExecModel.QueryChecks.IsSupported(query);
            if (!supported)
            {
                throw new Exception("Provider doesn't support query: " + ErrorFormatter2.B().Qv(query));
            }
            executor = this.GetExecutor();
            this.recordLoader = loader;
            this.currentClause = clause;
            try
            {
                if (ExecModel.tracingEnabled)
                {
                    Console.Out.WriteLine("*** Executing via IDataAccess chain top entry *** " + query);
                }
                this.LogQuery(query.vO());
                ColumnCheck command = new ColumnCheck((ColumnSpec)query);
                result = executor.CreateCommandWith(new DbCommandRequest(command, 1), parameters, timeout);
            }
            finally
            {
                this.recordLoader = null;
                this.currentClause = null;
            }
            return result;
        }
        public virtual void Rollback()
        {
            this.dataSource.Rollback();
            // After the data source rolls back, ExecutionContext2.Configure is applied to the
            // connection.
            ExecutionContext2.Configure(this.connection);
        }
        public virtual void Savepoint()
        {
            this.dataSource.Savepoint();
        }
        public virtual ITransaction Begin()
        {
            ITransaction result = this.dataSource;
            return result;
        }
        /// <summary>
        /// Offline connections go straight to the data source. Non-SELECT and delegated requests
        /// also go there, except bulk updates with sources, which are emulated. The remaining
        /// SELECTs are analysed and run here.
        /// </summary>
        public IResultSet CreateCommandWith(DbCommandRequest request, ParameterList parameters, int timeout)
        {
            bool offline;
            if (this.connection is ConnectionBase)
            {
                offline = ((ConnectionBase)this.connection).IsOffline();
            }
            else
            {
                offline = StringHelper.mg(this.connection.ResolveConnection(""), false);
            }
            if (offline)
            {
                return this.dataSource.CreateCommandWith(request, parameters, timeout);
            }
            // The loader is taken and cleared first, so it applies to this one request only, even
            // when the request is then forwarded.
            IRecordLoader loader = this.recordLoader;
            this.recordLoader = null;
            // Local handling needs a SELECT that ShouldDelegate does not send to an inner
            // ExecModelBase; a join is never delegated.
            bool handleLocally = ExecModel.QueryChecks.IsFilterQuery(request) && !this.ShouldDelegate(request.M().U());
            if (!handleLocally)
            {
                if (this.dataSource == null)
                {
                    throw new Exception("Provider doesn't support query: " + request.M().H());
                }
                ColumnSpec spec = request.M().U();
                if (spec is IBulkUpdate)
                {
                    IBulkUpdate update = (IBulkUpdate)spec;
                    IReferenceList<IQueryClause> sources = update.F();
                    if (sources != null && sources.H() > 0)
                    {
                        return this.ExecuteBulkUpdate(update, parameters, timeout);
                    }
                }
                return this.dataSource.CreateCommandWith(request, parameters, timeout);
            }
            string context = null;
            if (ExecModel.tracingEnabled)
            {
                context = "Execmodel(" + this.instanceId + " instance).executeQuery()";
                Console.Out.WriteLine(context + " -> " + request.M().U());
            }
            ColumnDef query = request.M().i();
            if (query == null)
            {
                // Without a query object, the request's stored cyi exception is thrown, or a
                // generic one when there is none.
                Exception error = request.M().cyi;
                if (error == null)
                {
                    error = new Exception("Wrong query object");
                }
                throw error;
            }
            this.State().L();
            ConditionAnalyzer analyzer = new ConditionAnalyzer(query, this.GetConnection(), this.cacheSettings);
            // Evaluation by the factory happens only with no loader and a data source implementing
            // ITransactionFactory. Otherwise the analyzer is used without Analyze, and the query
            // goes to ExecuteTraced.
            bool useFactory = loader == null && this.dataSource is ITransactionFactory;
            if (useFactory)
            {
                long started = Clock.F();
                IRecordInfo info = ((ITransactionFactory)this.dataSource).CreateTransaction(request);
                Mode mode = info.GetRecordKind();
                if (ExecModel.tracingEnabled)
                {
                    string elapsed = string.Format(" (evaluated in {0} msec)", Clock.F() - started);
                    Console.Out.WriteLine("Evaluation result -> " + mode + elapsed);
                }
                // Unsupported skips local execution entirely. Full analyzes with false, and
                // Partial or any other mode analyzes with true.
                switch (mode)
                {
                    case Mode.Unsupported:
                        IResultSet bypassed = null;
                        Exception bypassError = null;
                        try
                        {
                            ExecModel.EnterTraceContext("Execmodel bypassed");
                            bypassed = this.dataSource.CreateCommandWith(request, parameters, timeout);
                        }
                        catch (Exception ex)
                        {
                            bypassError = ex;
                            throw;
                        }
                        finally
                        {
                            ExecModel.ExitTraceContext(bypassError, bypassed);
                        }
                        return bypassed;
                    case Mode.Full:
                        analyzer.Analyze(info, false);
                        break;
                    case Mode.Partial:
                    default:
                        analyzer.Analyze(info, true);
                        break;
                }
                if (ExecModel.logOperators)
                {
                    this.PrintUnsupportedFeatures(info.GetRecordValues());
                }
                // A null from Generate falls through to the traced CursorReader path.
                IResultSet generated = analyzer.Generate(query, parameters, timeout, this, this.connection);
                if (generated != null)
                {
                    return generated;
                }
            }
            return this.ExecuteTraced(query, parameters, timeout, analyzer, loader, context);
        }
        /// <summary>
        /// Prints one console line per feature, formatted by its type; QueryValidator2.Sentinel is
        /// matched by reference and printed as WHERE (partial only).
        /// </summary>
        private void PrintUnsupportedFeatures(Off<object> features)
        {
            if (features != null)
            {
                ItemEnumerator<object> enumerator = features.d();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        object feature = enumerator.get_Current();
                        string line = "not supported: ";
                        if (feature is ISpanTerm)
                        {
                            line = line + " operator " + ((ISpanTerm)feature).i();
                        }
                        else if (feature is INode)
                        {
                            line += ((INode)feature).C();
                        }
                        else if (feature is IQueryClause)
                        {
                            line += ((IQueryClause)feature).a();
                        }
                        else if (feature == QueryValidator2.Sentinel)
                        {
                            line += " WHERE (partial only)";
                        }
                        else
                        {
                            line = line + feature;
                        }
                        Console.Out.WriteLine(line);
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
            }
        }
        /// <summary>
        /// True only when the data source is itself an ExecModelBase and the spec is not a join.
        /// </summary>
        private bool ShouldDelegate(ColumnSpec spec)
        {
            bool result = this.sourceIsExecModel && !(spec is IReferenceJoin);
            return result;
        }
        /// <summary>
        /// Registers eleven new option objects on the connection each time a model is built;
        /// nothing is registered without a connection.
        /// </summary>
        private void RegisterConverters()
        {
            if (this.connection != null)
            {
                this.connection.SetOptionsValue(new Ovh());
                this.connection.SetOptionsValue(new Ovl());
                this.connection.SetOptionsValue(new OvA());
                this.connection.SetOptionsValue(new OvG());
                this.connection.SetOptionsValue(new Ovs());
                this.connection.SetOptionsValue(new Ovb());
                this.connection.SetOptionsValue(new OvU());
                this.connection.SetOptionsValue(new Ovw());
                this.connection.SetOptionsValue(new OvD());
                this.connection.SetOptionsValue(new Ovf());
                this.connection.SetOptionsValue(new Ovr());
            }
        }
        public IResultSet CreateCommand(DbCommandRequest request)
        {
            IResultSet result = null;
            return result;
        }
        /// <summary>
        /// Each ITransaction member from here on calls a virtual hook or method whose name differs
        /// from the member. Unless overridden, that hook calls an ITransaction member on the data
        /// source: Commit reaches dataSource.Commit through ResetState, and Detach reaches
        /// dataSource.Detach through OnBeginTransaction.
        /// </summary>
        public TypeMap GetTransactionInfo() {
            return this.OnGetDbOption();
        }
        public MetadataRecord[] GetKeyList(string catalog, string schema, string name) {
            MetadataRecord[] result = this.GetViews(catalog, schema, name);
            return result;
        }
        public CatalogInfo[] GetLocks() {
            return this.GetIndexes();
        }
        public CatalogItem[] GetProcedureList(string catalog) {
            return this.GetProcedureList2(catalog);
        }
        public void Commit() {
            this.ResetState();
        }
        public bool IsActive() {
            return this.GetAutoCommitCore();
        }
        public void SetReadOnly(bool value) {
            this.SetAutoCommitCore(value);
        }
        public void Detach() {
            this.OnBeginTransaction();
        }
        public void Suspend() {
            this.OnCommitTransaction();
        }
        public void Resume() {
            this.OnRollbackTransaction();
        }
        public int GetIsolationLevel() {
            return this.OnGetIsolationLevel();
        }
        public void SetTimeout(int value) {
            this.OnSetIsolationLevel(value);
        }
        public void ReleaseSavepoint() {
        }
        public MetadataRecord[] GetIndexList(string catalog, string schema, string name) {
            MetadataRecord[] result = this.OnGetTables(catalog, schema, name);
            return result;
        }
        public ColumnDefinition[] GetColumnList(string catalog, string schema, string name) {
            return this.OnGetColumns(catalog, schema, name);
        }
        public IndexSchemaRow[] GetConstraintList(string catalog, string schema, string name) {
            return this.OnGetIndexes(catalog, schema, name);
        }
        public ProcedureInfo[] GetPrivilegeList(string catalog, string schema, string name) {
            return this.OnGetProcedures(catalog, schema, name);
        }
        public ProcedureParameterInfo[] GetSequenceList(string catalog, string schema, string name) {
            return this.OnGetProcedureParameters(catalog, schema, name);
        }
        public void Dispose2()
        {
            this.State().S();
        }
        protected StateManager State() {
            StateManager result = state;
            return result;
        }
        protected virtual TypeMap OnGetDbOption()
        {
            Check.L(this.dataSource != null, "You should override the method: onGetDbOption");
            TypeMap result = this.dataSource.GetTransactionInfo();
            return result;
        }
        protected virtual bool GetAutoCommitCore()
        {
            Check.L(this.dataSource != null, "You should override the method: onGetAutoCommit");
            bool result = this.dataSource.IsActive();
            return result;
        }
        protected virtual void SetAutoCommitCore(bool value)
        {
            Check.L(this.dataSource != null, "You should override the method: onSetAutoCommit");
            this.dataSource.SetReadOnly(value);
        }
        protected virtual void OnBeginTransaction()
        {
            Check.L(this.dataSource != null, "You should override the method: onBeginTransaction");
            this.dataSource.Detach();
        }
        protected virtual void OnCommitTransaction()
        {
            Check.L(this.dataSource != null, "You should override the method: onCommitTransaction");
            this.dataSource.Suspend();
        }
        protected virtual void OnRollbackTransaction()
        {
            Check.L(this.dataSource != null, "You should override the method: onRollbackTransaction");
            this.dataSource.Resume();
        }
        protected virtual int OnGetIsolationLevel()
        {
            Check.L(this.dataSource != null, "You should override the method: onGetIsolationLevel");
            int result = this.dataSource.GetIsolationLevel();
            return result;
        }
        protected virtual void OnSetIsolationLevel(int value)
        {
            Check.L(this.dataSource != null, "You should override the method: onSetIsolationLevel");
            this.dataSource.SetTimeout(value);
        }
        protected virtual MetadataRecord[] OnGetTables(string catalog, string schema, string name)
        {
            Check.L(this.dataSource != null, "You should override the method: onGetTables");
            MetadataRecord[] result = this.dataSource.GetIndexList(catalog, schema, name);
            return result;
        }
        protected virtual ColumnDefinition[] OnGetColumns(string catalog, string schema, string name)
        {
            Check.L(this.dataSource != null, "You should override the method: onGetColumns");
            ColumnDefinition[] result = this.dataSource.GetColumnList(catalog, schema, name);
            return result;
        }
        protected IndexSchemaRow[] OnGetIndexes(string catalog, string schema, string name)
        {
            Check.L(this.dataSource != null, "You should override the method: onGetIndexes");
            IndexSchemaRow[] result = this.dataSource.GetConstraintList(catalog, schema, name);
            return result;
        }
        protected virtual ProcedureInfo[] OnGetProcedures(string catalog, string schema, string name)
        {
            Check.L(this.dataSource != null, "You should override the method: onGetProcedures");
            ProcedureInfo[] result = this.dataSource.GetPrivilegeList(catalog, schema, name);
            return result;
        }
        protected virtual ProcedureParameterInfo[] OnGetProcedureParameters(string catalog, string schema, string name)
        {
            Check.L(this.dataSource != null, "You should override the method: onGetProcedureParameters");
            ProcedureParameterInfo[] result = this.dataSource.GetSequenceList(catalog, schema, name);
            return result;
        }
        public virtual MetadataRecord[] GetViews(string catalog, string schema, string name)
        {
            Check.L(this.dataSource != null, "You should override the method: onGetViews");
            MetadataRecord[] result = this.dataSource.GetKeyList(catalog, schema, name);
            return result;
        }
        /// <summary>
        /// This and the next two methods have no Check.L guard and rely on the constructor's check
        /// of the data source.
        /// </summary>
        public virtual CatalogInfo[] GetIndexes()
        {
            CatalogInfo[] result = this.dataSource.GetLocks();
            return result;
        }
        public virtual CatalogItem[] GetProcedureList2(string catalog)
        {
            CatalogItem[] result = this.dataSource.GetProcedureList(catalog);
            return result;
        }
        public virtual void ResetState()
        {
            this.dataSource.Commit();
        }
        public static bool isTraceOn = false;
        public static bool tracingEnabled = false;
        /// <summary>
        /// Id of the context whose result rows ExitTraceContext prints.
        /// </summary>
        public static int rootContextId = 0;
        /// <summary>
        /// Copied once at type initialisation, so setting tracingEnabled later does not change it.
        /// </summary>
        public static bool logOperators = ExecModel.tracingEnabled;
        /// <summary>
        /// Entries are { context name, id } pairs pushed by EnterTraceContext.
        /// </summary>
        public static Off<object[]> traceStack = new Off<object[]>();
        private static int contextCounter = 0;
        private static int lastContextId = 0;
        private sealed class QueryChecks
        {
            public static bool IsFilterQuery(DbCommandRequest request)
            {
                bool result = request.M().F().CompareTo(ColumnKind.Select) == 0;
                return result;
            }

            public static bool IsSupported(ColumnSpec spec)
            {
                bool result = spec is IReferenceGroup || spec is IReferenceJoin;
                return result;
            }
        }
    }
}
