using System;
using EvdeFenRaldebexNS.cfi;
using EvdeFenRaldebexNS;

namespace QueryEngine
{
    /// <summary>
    /// This class implements the common bits of code required to execute a query.
    /// </summary>
    /// <see cref="SchemaQueryCommand"/>
    internal abstract class QueryCommandBase
    {
        /// <summary>
        /// The native connection that should be used to execute the operation.
        /// </summary> 
        protected internal DataConnection Connection;
        /// <summary>
        /// The session object that should be used to execute the operation.
        /// </summary>
        protected internal ISessionContext Session;
        protected internal IResultCursor Statement;
        /// <summary>
        /// The handler used to execute the operation.
        /// </summary>
        protected internal IRemoteHandle PreparedHandle;
        protected internal ILogSink2 DialectInfo;
        /// <summary>
        /// The query-specific bookmark type to use.
        /// </summary>
        protected internal int ExecutionMode;
        /// <summary>
        /// The query that we are executing.
        /// </summary>
        protected internal CommandParameter CurrentQuery;
        /// <summary>
        /// The bookmark type; this is used internally.
        /// </summary>
        protected internal int Position;
        protected internal int StatementTimeout;
        protected internal bool TransactionFlag;
        protected internal TableInfo QualifiedName;
        protected internal SyncHashtable<string, ColumnMetadataCollection> ColumnDefinitions;
        /// <summary>
        /// Indicates whether the query is a cacheable query (that is, could it return cached results, if requested to do so).
        /// </summary>
        protected internal bool CacheEnabled;
        /// <summary>
        /// Indicates whether we are in the middle of a method call; if so, we can't re-enter the method, so we need 
        /// to maintain this state to prevent that.
        /// </summary>
        protected internal bool IsPreparing;
        protected internal mGO ProviderInfo;
        protected internal IConnectionSource Binder;
        /// <summary>
        /// The INFORMATION_SCHEMA catalog builder object.
        /// </summary>
        private ColumnAnalyzer metadataAnalyzer;
        /// <summary>
        /// The INFORMATION_SCHEMA cache item.
        /// </summary>
        private SyncHashtable<string, object> schemaCache;
        /// <summary>
        /// Defines the name of the input file loaded into an in-memory database in this execution context.
        /// </summary>
        private string inputFileName;
        internal volatile bool cancelRequested;
        public long LastExecutionTicks;
        protected internal abstract DataReader ExecuteCore();
        protected internal ExecutionContext Parameters = new ExecutionContext();

        protected internal int RetryLimit = 6;
        protected internal bool UseStatementCache = true;
        protected internal bool AutoClose = true;

        /// <summary>
        /// The default constructor for a statement-handler object.
        /// </summary>
        protected internal QueryCommandBase()
        {
            ExecutionMode = 0;
            CacheEnabled = true;
            StatementTimeout = 0;
        }

        /// <summary>
        /// Executes the operation.
        /// </summary>
        /// <param name="parameters">Any parameter information that should be used during query execution.</param>
        /// <returns>The result of query execution.</returns>
        public virtual DataReader Execute(ExecutionContext parameters)
        {
            // The logger is read again on every execution, so a change to the session logger
            // between runs is picked up here.
            DialectInfo = ((IResultSource)Session).GetLogger();
            Parameters = parameters;
            // Clears any cancel flag left over from a previous run, so a cancel affects only the
            // execution that is in progress.
            cancelRequested = false;
            // Taken before logging and preparation, so the executed-query log entry covers the
            // whole call, including parameter formatting.
            long startTime = ByteCopy.R();
            // Parameter text is built only at log level 2 or higher, which keeps string building
            // off the normal execution path.
            if (ProviderInfo.A() >= 2)
            {
                string queryText = (DialectInfo != null) ? DbUtilities.DescribeStatement(CurrentQuery) : CurrentQuery.M();
                DbUtilities.LogQueryParsed(Session, queryText, ExecutionMode);
                if ((Parameters != null) && (Parameters.fv() > 0))
                {
                    SqlBuilder builder = new SqlBuilder();
                    for (int index = 0; index < Parameters.fv(); index++)
                    {
                        IParameterItem parameter = Parameters.A(index);
                        if (index != 0)
                        {
                            builder.Py(", ");
                        }
                        // A parameter with no name is logged by its position; with no names, three
                        // values come out as "0 = ..., 1 = ..., 2 = ...".
                        builder.Py((parameter.Q() == null) ? "" + index : parameter.Q());
                        builder.Py(" = ");
                        object value = parameter.j();
                        if (value == null)
                        {
                            builder.Py("null");
                        }
                        else if (value is TimeValueBox)
                        {
                            TimeValueBox timeValue = (TimeValueBox)value;
                            // A TimeValueBox whose Jl() is 1 is logged as a date alone; any other
                            // kind uses the StringUtil.dpr format.
                            builder.Py(timeValue.oK((timeValue.Jl() == 1) ? "yyyy-MM-dd" : StringUtil.dpr));
                        }
                        else
                        {
                            builder.Py(value);
                        }
                    }
                    Session.WriteLog(MessageFormatter.F("Parameter: {0}", builder.ToString()), 2, "EXEC", "Parsed");
                }
            }
            try
            {
                // Setup runs only when no prepared cursor exists, so a command that went through
                // Prepare() is not validated, bound or rewritten again.
                if (Statement == null)
                {
                    ValidateQuery();
                    PrepareSession();
                    PrepareQuery();
                }
                // Tracking happens before ExecuteCore, so the statement counts and
                // LastExecutionTicks are recorded even when execution then fails.
                TrackExecution();
                DataReader result = ExecuteCore();
                if (result == null)
                {
                    // A null reader is treated as an unsupported operation type rather than an
                    // empty result.
                    throw ErrorFactory2.g("ExecuteException", "The query cannot be executed: {0} is not supported.", CurrentQuery.p());
                }
                try
                {
                    // If wrapping throws, the raw reader is closed before the exception is
                    // rethrown, so no open result is leaked to a caller that never receives it.
                    result = WrapResult(result);
                }
                catch (System.Exception)
                {
                    if (result != null)
                    {
                        try
                        {
                            result.Close();
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                    throw;
                }
                // A cached result skips the executed-query log entry.
                if (!IsCachedResult(result))
                {
                    if (ProviderInfo.A() >= 1)
                    {
                        DbUtilities.LogQueryExecuted(Session, CurrentQuery, ExecutionMode, -1L, startTime);
                    }
                }
                return result;
            }
            catch (System.Exception ex)
            {
                // CurrentQuery can be null here when failure happens before a query is set, so a
                // placeholder goes into the log instead.
                String failedQuery = (CurrentQuery == null) ? "<NULL>" : CurrentQuery.M();
                Session.WriteLog("Query Failed: [" + failedQuery + "]. Error: " + ExceptionFormatter.k(ex), 1, "SQL ", "Messag");
                // The stack lines are written at level 5, so they appear only at the most detailed
                // logging setting.
                string[] stackTrace = StringUtil.U(6);
                for (int i = 0; i < stackTrace.Length; i++) {
                	String line = stackTrace[i];
                	Session.WriteLog(line, 5, "SQL ", "Messag");
                }
                Session.iw(ex, 2);
                // An existing CdcException is rethrown unchanged; any other exception is wrapped
                // once, so callers always receive a CdcException.
                if (ex is CdcException)
                {
                    throw;
                }
                throw new CdcException("EvdeFenStatement", ExceptionFormatter.k(ex), ex);
            }
        }

        /// <summary>
        /// Prepares the operation for any future executions that will be performed.
        /// </summary>
        /// <returns>The prepared statement cursor.</returns>
        public virtual IResultCursor Prepare()
        {
            // IsPreparing is set so that ApplyBindings, called during PrepareQuery, skips binding
            // values while the statement is being prepared.
            IsPreparing = true;
            try
            {
                IExecutionSource factory = this.GetCommandFactory();
                // When AllowPreparedStatement is off, nothing is prepared and the current
                // Statement, possibly null, is returned as it is.
                if (StringUtil.Ax(Session.GetOptionString("AllowPreparedStatement"), false))
                {
                    ValidateQuery();
                    PrepareSession();
                    PrepareQuery();
                    DbRequest request = new DbRequest(CurrentQuery, Position, null, null);
                    this.Statement = CreateStatement(factory, request);
                    // The parameters passed to SetRows are the ones current at prepare time; ones
                    // set later reach the cursor only through Execute.
                    this.Statement.SetRows(GetParameters());
                    PreparedHandle = factory.oP(this.Statement);
                }
                return this.Statement;
            }
            finally
            {
                // Reset in finally so that a failed prepare does not leave binding switched off
                // for later executions.
                IsPreparing = false;
            }
        }

        /// <summary>
        /// Returns the handler used for query execution.
        /// </summary>
        /// <returns>The handler that should be used for executing this query.</returns>
        public IRemoteHandle GetPreparedHandle()
        {
            IRemoteHandle handle = PreparedHandle;
            return handle;
        }

        /// <summary>
        /// Returns the low-level connection object created for this query.
        /// </summary>
        /// <returns>The low-level connection used for this query.</returns>
        public DataConnection GetConnection()
        {
            DataConnection connection = Connection;
            return connection;
        }

        /// <summary>
        /// Sets the low-level connection object used for this query.
        /// </summary>
        /// <param name="connection">The low-level connection that should be used to execute this query.</param>
        public void Initialize(DataConnection connection)
        {
            Connection = connection;
            // The same object serves as both the connection and the session context, so both
            // references must be set together.
            Session = connection;
            // Must be called before Execute, which reads ProviderInfo before anything else.
            ProviderInfo = connection.CreateMetadataHelper();
        }

        /// <summary>
        /// Returns the parsed query for this execution.
        /// </summary>
        /// <returns>The query object.</returns>
        public CommandParameter GetQuery()
        {
            CommandParameter query = CurrentQuery;
            return query;
        }

        public virtual void SetQuery(CommandParameter query)
        {
            CurrentQuery = query;
        }

        /// <summary>
        /// Returns the bookmark type used for query execution. This is a query-independent bookmark type.
        /// </summary>
        /// <returns>The bookmark type, such as BOOKMARK_ALL.</returns>
        public int GetPosition()
        {
            int position = Position;
            return position;
        }

        /// <summary>
        /// Sets the bookmark type to generically represent (i.e. ALL, ZERO, NONE).
        /// </summary>
        /// <param name="position">The bookmark type to use.</param>
        public void SetPosition(int position)
        {
            Position = position;
        }

        /// <summary>
        /// Sets the query timeout for query execution.
        /// </summary>
        /// <param name="timeout">The timeout, in seconds.</param>
        public void SetTimeout(int timeout)
        {
            StatementTimeout = timeout;
            if (Statement != null)
            {
                // An already prepared cursor is given the new timeout right away; otherwise it is
                // applied later when CreateStatement makes the cursor.
                Statement.SetPosition(timeout);
            }
        }

        /// <summary>
        /// Returns the query-specific cursor type for the query.
        /// </summary>
        /// <returns>The cursor type, such as CURSOR_FORWARD_ONLY.</returns>
        public int GetFlags()
        {
            int flags = ExecutionMode;
            return flags;
        }

        /// <summary>
        /// Sets the cursor type to be used for the query.
        /// </summary>
        /// <param name="flags">The cursor type to use, such as CURSOR_FORWARD_ONLY.</param>
        public void SetFlags(int flags)
        {
            ExecutionMode = flags;
        }

        /// <summary>
        /// Returns the parameters of the query.
        /// </summary>
        /// <returns>The parameters defined for the query.</returns>
        public ExecutionContext GetParameters()
        {
            ExecutionContext parameters = Parameters;
            return parameters;
        }

        /// <summary>
        /// Adjust dates to local time
        /// </summary>
        public void SetParameters(ExecutionContext parameters)
        {
            // A null set is stored as it is, with no date adjustment.
            if (parameters != null)
            {
                IExpressionEnumerator<IParameterItem> enumerator = parameters.fr();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        IParameterItem parameter = (IParameterItem)enumerator.Current;
                        // Only parameters whose A() is 5 or 6 and whose value is a DateTime are
                        // converted. UTC values are first moved to local time, and each value is
                        // then replaced by its string form.
                        if (
                            (parameter.A() == 5 || parameter.A() == 6) && parameter.j() is DateTime)
                        {
                            try
                            {
                                DateTime date = (DateTime)parameter.j();
                                string datestr = "";
                                // Values that are not UTC are written out as they stand, without
                                // any time zone change.
                                if (date.Kind == DateTimeKind.Utc)
                                    datestr = date.ToLocalTime().ToString();
                                else
                                    datestr = date.ToString();
                                parameter.B(datestr);
                            }
                            catch (System.Exception ex)
                            {
                                // The error message template uses "{0]}" as its placeholder.
                                throw new CdcException("Error", ErrorFactory2.x("Error parsing date value in parameter [{0]}]", parameter.Q()), ex);
                            }
                        }
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        ((System.IDisposable)enumerator).Dispose();
                    }
                }
            }
            Parameters = parameters;
        }

        /// <summary>
        /// Indicates whether the query handler should fetch all results for the query that is being executed.
        /// </summary>
        /// <param name="value">Fetch all indicator.</param>
        public void SetUseStatementCache(bool value)
        {
            UseStatementCache = value;
        }
        
        /// <summary>
        /// Whether or not to throw an exception if unknown metadata is encountered.
        /// </summary>
        /// <param name="value">Flag.</param>
        public void SetAutoClose(bool value)
        {
            AutoClose = value;
        }

        /// <summary>
        /// Closes the query operation.
        /// </summary>
        public virtual void Cancel()
        {
            cancelRequested = true;
            // The flag is set before the factory is asked to stop the cursor, so IsCancelled()
            // already reports true while that call is running.
            GetCommandFactory().ba(Statement);
        }

        /// <summary>
        /// Closes the prepared query operation.
        /// </summary>
        public virtual void Release()
        {
            if (Statement != null)
            {
                // The cursor is reset before the reference is dropped, so the next Execute goes
                // through the full validate, bind and rewrite path again.
                Statement.Reset();
                Statement = null;
            }
            if (schemaCache != null)
            {
                schemaCache = null;
            }
        }

        /// <summary>
        /// Parses the query.
        /// </summary>
        public virtual void RefreshResultName()
        {
            QualifiedName = GetResultName();
        }

        /// <summary>
        /// Returns the query cursor type for the query execution. This takes into account whether the query itself has any special requirements
        /// pertaining to optimizing query execution.
        /// </summary>
        /// <returns>The proposed cursor type, such as CURSOR_FORWARD_ONLY.</returns>
        public virtual int GetRetryLimit()
        {
            int limit = RetryLimit;
            return limit;
        }

        public virtual bool SupportsNamedParameters()
        {
            bool supported = true;
            return supported;
        }

        /// <summary>
        /// Defines the name of the input file loaded into an in-memory database in this execution context.
        /// </summary>
        /// <param name="tag">The input file name.</param>
        public void SetTag(string tag)
        {
            inputFileName = tag;
        }

        /// <summary>
        /// Returns the name of the input file loaded into an in-memory database in this execution context.
        /// </summary>
        /// <returns>The input file name.</returns>
        public string GetTag()
        {
            string tag = inputFileName;
            return tag;
        }

        /// <summary>
        /// Indicates whether the current query has been closed by the application.
        /// </summary>
        /// <returns>If the query has been closed, true; else false.</returns>
        public bool IsCancelled()
        {
            bool cancelled = cancelRequested;
            return cancelled;
        }

        /// <summary>
        /// A utility method that retrieves the dynamic function calls for a particular factory (appropriate for the connection). This allows us to enforce
        /// the use of a particular factory type for query execution, if required (allowing for flexibility during query execution).
        /// </summary>
        /// <returns>The dynamic table function methods.</returns>
        public IExecutionSource GetCommandFactory()
        {
            IExecutionSource factory = Session.GetExecutorWithViews();
            return factory;
        }

        /// <summary>
        /// Initializes the metadata gateway object used for this query, creating it on first use.
        /// </summary>
        /// <returns>The metadata gateway object.</returns>
        internal IConnectionSource GetBinder()
        {
            if (this.Binder == null)
            {
                // The gateway is created once per command, and its kind depends on the
                // UseMetadataCache option at the time of first use. Later changes to the option
                // have no effect on this command.
                if (Connection.GetOptionBool(ConnectionOption.UseMetadataCache, false))
                {
                    this.Binder = new CachingMetadataGateway(Connection);
                }
                else
                {
                    this.Binder = new MetadataGateway(Connection);
                }
            }
            IConnectionSource binder = this.Binder;
            return binder;
        }

        /// <summary>
        /// Parses a query, taking into account whether words are quoted, or are not.
        /// </summary>
        /// <param name="session">The statement owner.</param>
        /// <param name="query">The query to be parsed.</param>
        /// <param name="position">The bookmark type.</param>
        /// <returns>The parsed query.</returns>
        public static TableInfo BuildQualifiedName(ISessionContext session, CommandParameter query, int position)
        {
            TableInfo result;
            // With no parsed query, an empty TableInfo is returned rather than null.
            if (query.U() == null)
            {
                result = new TableInfo("");
            }
            else if (session.CreateMetadataHelper().I())
            {
                if (query.U() != null)
                {
                    result = query.U().fu();
                }
                else
                {
                    result = new TableInfo("");
                }
            }
            else if (position == 1 || query.BF() != null)
            {
                TableInfo name = query.U().fu();
                if (name != null)
                {
                    // This is the only branch that passes the name through z(), and it applies
                    // when Position is 1 or the query has a BF() part. This branch can return null
                    // when fu() is null.
                    name = name.z();
                }
                result = name;
            }
            else if (query.BC() != null)
            {
                result = query.U().fu();
            }
            else
            {
                result = new TableInfo("");
            }
            return result;
        }

        /// <summary>
        /// Initializes an SQL dialect based upon the connection options.
        /// </summary>
        /// <returns>The SQL dialect to use.</returns>
        protected internal static SqlDialect CreateDbFactory()
        {
            object dialect;
            try
            {
                dialect = OperationRegistry.OptionMap.x(ConnectionOption.SqlDialect);
                // When no SqlDialect option is set, the Sqlite dialect is used.
                if (null == dialect)
                {
                    return SqlDialect.F("Sqlite");
                }
                if (dialect is EmptyDialect)
                {
                    return SqlDialect.j((EmptyDialect)dialect);
                }
                return SqlDialect.F((String)dialect);
            }
            catch (System.Exception e)
            {
                // Any failure while resolving the dialect, including a value that is not a string,
                // is raised as a CdcException.
                throw new CdcException("", ExceptionFormatter.k(e), e);
            }
        }

        /// <summary>
        /// Logs the query.
        /// </summary>
        protected internal virtual void TrackExecution()
        {
            // The timestamp is recorded before the early return, so it is kept even when
            // statistics are not tracked.
            LastExecutionTicks = ByteCopy.R();
            if (ProviderInfo.U())
            {
                return;
            }
            SchemaDescriptor tracker = QueryEngine.ProviderInfo.GetDefaultSettings();
            if (tracker != null)
            {
                if (CurrentQuery != null)
                {
                    OperationType type = CurrentQuery.p();
                    if (OperationType.SELECT == type)
                    {
                        // SELECT statements are counted under category 1. INSERT, UPDATE and
                        // DELETE are counted under category 2, and other statement types are not
                        // counted.
                        tracker.A((IResultSource)Session, 1, 1);
                    }
                    else if (OperationType.INSERT == type || OperationType.UPDATE == type ||
                        OperationType.DELETE == type)
                    {
                        tracker.A((IResultSource)Session, 2, 1);
                    }
                }
            }
        }

        /// <summary>
        /// Performs any post-execution processing; this includes logging operations, execution blocking, returning the row count...
        /// </summary>
        /// <param name="result">The query result to be tracked in some manner.</param>
        /// <returns>The query result.</returns>
        protected internal virtual DataReader WrapResult(DataReader result)
        {
            if (ProviderInfo.U())
            {
                return result;
            }
            SchemaDescriptor tracker = QueryEngine.ProviderInfo.GetDefaultSettings();
            if (tracker != null)
            {
                int rowCount = 0;
                if (result != null)
                {
                    try
                    {
                        // The row count is read on a best-effort basis; if reading it throws, the
                        // count is taken as 0 and nothing is recorded.
                        rowCount = result.RowCount();
                    }
                    catch (System.Exception)
                    {
                    }
                }
                if (rowCount > 0)
                {
                    tracker.A((IResultSource)Session, 4, rowCount);
                }
                // The combined check must come before the two single checks; otherwise a reader
                // that is both kinds would get only one of the two wrappers.
                if ((result is IMultiResult) && (result is IRowReader))
                {
                    return new ForwardingOutputResultSet(Session, result, tracker);
                }
                if (result is IMultiResult)
                {
                    return new CursorForwardingResultSet(Session, result, tracker);
                }
                if (result is IRowReader)
                {
                    return new OutputParameterResultSet(Session, result, tracker);
                }
                if (result != null)
                {
                    return new ForwardingResultSet(Session, result, tracker);
                }
            }
            // With no tracker the reader is returned unwrapped.
            return result;
        }

        /// <summary>
        /// Initializes the operation.
        /// </summary>
        protected internal virtual void PrepareQuery()
        {
            // Parameters are bound before the rewrite, so optimizers and pre-evaluation work on a
            // query that already holds its bound values.
            ApplyBindings();
            if (RewriteQuery())
            {
                QualifiedName = GetResultName();
            }
        }

        /// <summary>
        /// Performs any additional initial initialization processing.
        /// </summary>
        protected internal virtual void PrepareSession()
        {
        }

        /// <summary>
        /// Performs any additional pre-optimization processing.
        /// </summary>
        protected internal virtual void ValidateQuery()
        {
        }

        /// <summary>
        /// Performs any query optimization.
        /// </summary>
        /// <returns>Whether the query was optimized.</returns>
        public virtual bool RewriteQuery()
        {
            bool rewritten = false;
            if (!ProviderInfo.I() && CurrentQuery.U() != null)
            {
                // A configured optimizer is passed through mfP.x; when that gives null, a default
                // optimizer is used instead.
                mfP optimizer = mfP.x((mfP)Session.GetOptionObject(ConnectionOption.QueryOptimizer));
                if (optimizer == null)
                {
                     optimizer = new mfP();
                }
                optimizer.R(Session);
                rewritten = rewritten | optimizer.Dl(CurrentQuery);
                if (Session.GetOptionBool(ConnectionOption.RewriteSubqueries, false))
                {
                    Gvf rewriter = new Gvf(Session);
                    rewritten = rewritten | rewriter.Dl(CurrentQuery);
                }
                if (Session.GetOptionBool(ConnectionOption.TranslateToDialect, false))
                {
                    string translated = CreateDbFactory().mt(CurrentQuery.U());
                    // Translation replaces the whole query object, and ReplaceQuery binds the
                    // parameters again onto the new tree.
                    ReplaceQuery(new CommandParameter(translated, (DbObject)CurrentQuery.U().fq(), CurrentQuery.p()));
                    rewritten = true;
                }
                // Checked again because translation may have replaced the query, and
                // pre-evaluation needs a parsed tree.
                if (CurrentQuery.U() != null)
                {
                    rewritten = rewritten | PreEvaluate();
                }
            }
            // A missing or unparseable MaxRows value becomes -1, which disables the limit. A value
            // of 0 still applies a limit.
            int maxRows = StringUtil.Aq(Session.GetOptionString("MaxRows"), -1);
            // The row limit is added only for plain SELECTs with execution mode 0, when F() is
            // false and the provider's I() is false.
            if (ExecutionMode == 0 && !CurrentQuery.F() && !ProviderInfo.I() && CurrentQuery.p() == OperationType.SELECT && maxRows >= 0)
            {
                ColumnSet columns = CurrentQuery.S();
                // A limit is added only when the query does not already have one.
                if (columns.L() <= 0)
                {
                    msK limitCheck = new msK();
                    limitCheck.Dl(CurrentQuery);
                    if (limitCheck.Q())
                    {
                        ColumnSet target = CurrentQuery.S();
                        // The limit is stored as a constant whose text is the number; MaxRows=100
                        // adds the literal "100".
                        target.U(new BoolConstant(DataKind.CONSTANT, "" + maxRows));
                        rewritten = true;
                    }
                }
            }
            return rewritten;
        }

        public virtual void BuildSelectColumns(CommandParameter query)
        {
            // The PseudoColumns option is used only when named parameters are supported; otherwise
            // the fixed ColumnFilter2.epx list applies.
            string[] columns = SupportsNamedParameters() ? (string[])Session.GetOptionObject(ConnectionOption.PseudoColumns) : ColumnFilter2.epx;
            ColumnFilter2 filter = ColumnFilter2.KX(columns);
            CommandParameter.W(query, (IResultSource)Session, GetBinder(), filter);
        }

        protected internal void WriteQueryColumns(CommandParameter query, ColumnFilter2 filter)
        {
            CommandParameter.W(query, (IResultSource)Session, GetBinder(), filter);
        }

        /// <summary>
        /// Binds the parameter values that exist within the query being executed. This will ensure that all parameters
        /// are properly filled in for the query.
        /// </summary>
        public void ApplyBindings()
        {
            // Binding is skipped while preparing and for execution modes that PageOps.M accepts.
            if (!IsPreparing && !PageOps.M(ExecutionMode))
            {
                BindParameters(CurrentQuery, Parameters, Session.GetDefaultNames());
            }
        }

        /// <summary>
        /// Parses the query, if required.
        /// </summary>
        /// <returns>The parsed query.</returns>
        protected internal TableInfo GetResultName()
        {
            TableInfo name = BuildQualifiedName(Session, CurrentQuery, Position);
            return name;
        }

        /// <summary>
        /// Retrieves the schema for the underlying query.
        /// </summary>
        /// <returns>The schema for the entire query.</returns>
        protected internal virtual SyncHashtable<string, ColumnMetadataCollection> GetColumnDefinitions()
        {
            SyncHashtable<string, ColumnMetadataCollection> definitions;
            // The definitions are fetched only once, and only after QualifiedName has been set.
            // Until then this returns whatever ColumnDefinitions holds, possibly null.
            if (!(ColumnDefinitions != null || QualifiedName == null))
            {
                ColumnDefinitions = Session.GetViewStores(CurrentQuery.U());
            }
            definitions = ColumnDefinitions;
            return definitions;
        }

        /// <summary>
        /// Replaces the string query with a new, updated one.
        /// </summary>
        /// <param name="query">The replacement query.</param>
        protected internal void ReplaceQuery(CommandParameter query)
        {
            CurrentQuery = query;
            // A replaced query is bound again at once, so its markers carry the current parameter
            // values.
            ApplyBindings();
        }

        /// <summary>
        /// Validates that a column is updatable.
        /// </summary>
        /// <param name="connection">The connection being used; allows read-only enforcement to be overridden (for updatable tables).</param>
        /// <param name="column">The column being checked.</param>
        /// <param name="columns">The schema entry being checked.</param>
        protected internal static void CheckReadOnlyColumn(DataConnection connection, Expression column, ColumnMetadataCollection columns)
        {
            bool allowReadOnly = connection.GetBoolOption("allowreadonlycolumnsinupdate", false);
            // A column is blocked only when U() is true for its name and the name is unique in the
            // collection. The allowreadonlycolumnsinupdate option lifts the block.
            bool readOnly = columns.U(column.e()) && columns.IsUniqueByName(column.e());
            bool allowed = readOnly ? allowReadOnly : true;
            if (!allowed)
            {
                throw ErrorFactory2.g("ReadOnlyException", "Column [{0}] could not be updated. This column is read-only.", column.e());
            }
        }

        /// <summary>
        /// Evaluates any functions that can be evaluated separately from the query.
        /// </summary>
        /// <returns>Whether or not functions were evaluated.</returns>
        protected internal bool PreEvaluate()
        {
            mfQ evaluator = new mfQ(this.GetConnection());
            try
            {
                return evaluator.Dl(CurrentQuery);
            }
            catch (System.Exception e)
            {
                // Any failure during pre-evaluation is raised as a CdcException with the source
                // "preEvaluate".
                throw new CdcException("preEvaluate", StringUtil.jE(e), e);
            }
        }

        /// <summary>
        /// Validates that the underlying catalog and schema of the query match the currently used catalog and schema.
        /// </summary>
        protected internal void ApplyCatalogFilter()
        {
            string[] names = Session.GetOptionListOrDefault(ConnectionOption.NameValidation, "catalog", "schema");
            // With the default list, both catalog and schema names are checked unless the include
            // options turn them off.
            if (ProviderInfo.V() || names.Length > 0)
            {
                bool includeCatalog = Session.GetOptionBool(ConnectionOption.IncludeCatalog, false);
                bool includeSchema = Session.GetOptionBool(ConnectionOption.IncludeSchema, false);
                // When both the IncludeCatalog and IncludeSchema options are on, nothing is
                // checked.
                if (CurrentQuery != null && CurrentQuery.U() != null && (!includeCatalog || !includeSchema))
                {
                    CatalogSchemaFilter filter = new CatalogSchemaFilter(Session);
                    if (includeCatalog || !StringUtil.AH(names, "catalog"))
                    {
                        filter.SetCheckCatalog(false);
                    }
                    if (includeSchema || !StringUtil.AH(names, "schema"))
                    {
                        filter.SetCheckSchema(false);
                    }
                    new ColumnAnalyzer((IResultSource)Session, null).Analyze(CurrentQuery.U(), filter);
                }
            }
        }

        /// <summary>
        /// Binds the parameters in the query. Parameter values are only bound if the query derives from
        /// CommandParameter directly (indicating that it probably is a local implementation).
        /// </summary>
        /// <param name="query">The parsed query.</param>
        /// <param name="parameters">The queries parameter information.</param>
        /// <param name="alias">The default names used when binding values.</param>
        protected internal void BindParameters(CommandParameter query, ExecutionContext parameters, Alias alias)
        {
            if (query != null && query.U() != null)
            {
                NodeList<BoolConstant> markers = query.U().Q();
                if (markers != null)
                {
                    IExpressionEnumerator<BoolConstant> enumerator = markers.fr();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            BoolConstant marker = (BoolConstant)enumerator.Current;
                            // Only markers for which I() is true are bound; all others are left as
                            // they are.
                            if (!marker.I())
                            {
                                continue;
                            }
                            IParameterItem parameter = FindParameter(parameters, marker.S());
                            if (parameter == null)
                            {
                                // An unmatched marker is an error unless AllowUserVariables is
                                // set, in which case the marker is left unbound.
                                if (!Session.GetBoolOption("AllowUserVariables", false))
                                {
                                    throw new CdcException("EvdeFenStatement", ErrorFactory2.x("Unable to bind the parameter: {0}.", marker.S()));
                                }
                            }
                            else
                            {
                                marker.U(new MarkerStyle(parameter.A(), parameter.j(), alias));
                            }
                        }
                    }
                    finally
                    {
                        if (enumerator != null)
                        {
                            ((System.IDisposable)enumerator).Dispose();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Prepares an operation encapsulated by a generater query specification.
        /// </summary>
        /// <param name="factory">The factory object to use to prepare the operation.</param>
        /// <param name="request">The specification to execute.</param>
        /// <returns>The generic connection handler to use.</returns>
        protected internal virtual IResultCursor CreateStatement(IExecutionSource factory, DbRequest request)
        {
            IResultCursor cursor = factory.oG(request);
            IResultCursor result;
            if (cursor != null)
            {
                // The stored timeout is applied to each new cursor, so a value set before the
                // cursor existed still takes effect.
                cursor.SetPosition(StatementTimeout);
            }
            result = cursor;
            return result;
        }

        /// <summary>
        /// This method clears the schema cache.
        /// </summary>
        protected internal void ResetSchemaCache()
        {
            DataReader result = null;
            try
            {
                CreateStatement command = new CreateStatement();
                command.Initialize(Connection);
                // Runs as a separate command on the same connection with Position 1, and its
                // reader is always closed, including when execution throws.
                command.SetQuery(CommandParameter.A("RESET SCHEMA CACHE"));
                command.SetPosition(1);
                result = command.Execute(new ExecutionContext());
            }
            finally
            {
                if (result != null)
                {
                    result.Close();
                }
            }
        }

        /// <summary>
        /// This method sets up an INFORMATION_SCHEMA catalog object
        /// </summary>
        protected internal ColumnAnalyzer GetMetadataReader(ISessionContext session, DbObject source)
        {
            if (metadataAnalyzer == null)
            {
                metadataAnalyzer = new ColumnAnalyzer((IResultSource)session, null);
                bool caseInsensitive = Connection.GetOptionBool(ConnectionOption.CaseInsensitiveMetadata, false);
                if (caseInsensitive)
                {
                    metadataAnalyzer.SetFlags(ColumnAnalyzer.AnalyzeFlags.CaseInsensitive);
                }
            }
            // Each caller gets a clone with its own source, so the shared template, including its
            // case-insensitive flag, stays unchanged.
            ColumnAnalyzer analyzer = metadataAnalyzer.Clone();
            analyzer.SetSource(source);
            ColumnAnalyzer result = analyzer;
            return result;
        }

        /// <summary>
        /// This call wraps the calls to get catalogs/schema collection arrays.
        /// </summary>
        protected internal virtual IColumnInfo[] MapParameterValues(IConnectionSource source)
        {
            IColumnInfo[] rows = source.GetTableRows(QualifiedName.I(), QualifiedName.V(), QualifiedName.A());
            return rows;
        }

        /// <summary>
        /// Determines whether an operation can have its results cached or have cached results returned. An example of such an operation would be SELECT * FROM T1
        /// (which never returns an update count).
        /// </summary>
        /// <param name="result">The operation to be examined.</param>
        /// <returns>Whether the operation can have its results cached.</returns>
        private static bool IsCachedResult(DataReader result)
        {
            if (result is ForwardingResultSet)
            {
                // Only one layer of forwarding wrapper is removed before the check.
                result = ((ForwardingResultSet)result).U();
            }
            if (result is IBitSet && ((IBitSet)result).IsValid())
            {
                return true;
            }
            return false;
        }

        private IParameterItem FindParameter(ExecutionContext parameters, String name)
        {
            for (int i = 0; i < parameters.fv(); i++)
            {
                IParameterItem parameter = parameters.A(i);
                if (parameter == null || parameter.Q() == null)
                {
                    continue;
                }
                // A leading "@" is ignored on both sides, so "@id" and "id" refer to the same
                // parameter. Null entries are skipped, and the first match wins.
                int nameOffset = name.StartsWith("@") ? 1 : 0;
                string parameterName = parameter.Q();
                int parameterOffset = parameterName.StartsWith("@") ? 1 : 0;
                if (StringUtil.Eu(name, nameOffset, parameterName, parameterOffset))
                {
                    return parameter;
                }
            }
            return null;
        }
        internal sealed class CatalogSchemaFilter : GWh
        {
            private ISessionContext session;
            private bool checkCatalog;
            private bool checkSchema;
            private bool caseSensitive;
            private String catalogName;
            private String schemaName;
            private String userViewsSchema;
            public CatalogSchemaFilter(ISessionContext sessionContext)
            {
                session = sessionContext;
                checkCatalog = true;
                checkSchema = true;
            }
            public void SetCheckCatalog(bool value)
            {
                checkCatalog = value;
            }
            public void SetCheckSchema(bool value)
            {
                checkSchema = value;
            }
            public void VerifyNames(ProcedureParameterReader reader, TableInfo table)
            {
                // Names for which IC() is true are never checked.
                if (!table.IC())
                {
                    if (checkCatalog)
                    {
                        if (table.I() != null && !NamesMatch(GetCatalog(), table.I()))
                        {
                            throw ErrorFactory2.g("Verification", ErrorFactory2.x("The catalog name '{0}' is invalid.", table.I()));
                        }
                    }
                    if (checkSchema)
                    {
                        // A schema name is accepted when it matches either the session schema or
                        // the user-views schema.
                        if (table.V() != null && !NamesMatch(GetSchema(), table.V()) && !NamesMatch(GetUserViewsSchema(), table.V()))
                        {
                            throw ErrorFactory2.g("Verification", ErrorFactory2.x("The schema name '{0}' is invalid.", table.V()));
                        }
                    }
                }
            }
            private bool NamesMatch(string expected, String actual)
            {
                bool matches;
                // Two nulls count as a match, but a null on only one side does not.
                if (expected == null || actual == null)
                {
                    matches = expected == null && actual == null;
                }
                else if (caseSensitive)
                {
                    matches = expected.Equals(actual);
                }
                else
                {
                    matches = StringUtil.Ay(expected, actual);
                }
                return matches;
            }
            private String GetCatalog()
            {
                // The catalog name is fetched once and cached, but a null result is fetched again
                // on each call.
                if (catalogName == null)
                {
                    catalogName = ((IResultSource)session).GetCatalogName();
                }
                string name = catalogName;
                return name;
            }
            private String GetSchema()
            {
                if (schemaName == null)
                {
                    schemaName = ((IResultSource)session).GetSchemaName();
                }
                string name = schemaName;
                return name;
            }
            private String GetUserViewsSchema()
            {
                if (userViewsSchema == null)
                {
                    userViewsSchema = session.GetOptionString("UserViewsSchemaName");
                    // When the UserViewsSchemaName option is not set, "UserViews" is used.
                    if (StringUtil.wF(userViewsSchema))
                    {
                        userViewsSchema = "UserViews";
                    }
                }
                string name = userViewsSchema;
                return name;
            }
        }
    }
}
