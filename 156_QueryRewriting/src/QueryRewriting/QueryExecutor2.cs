/*
 * Base lifecycle for statement execution. ExecuteStatement opens a tracing span and optionally
 * logs the query and parameters with sensitive values masked. When there is no prepared statement
 * yet, it runs OnInitialize and then ValidateQuery, OnBeforeExecute and PrepareExecution. Every
 * call then runs TrackUsage, the subclass's CreatePlan and WrapPlan, and errors are logged and
 * rethrown as query errors. PrepareExecution binds parameter values into the query's variables,
 * then applies custom, type, reprint and projection rewriters and an optional MaxRows limit.
 * Shared state is dataSource and session, set together by SetDataSource, plus query,
 * boundParameters and preparedStatement. The nested SchemaNameFilter rejects catalog or schema
 * names that do not match the session defaults.
 */
namespace QueryRewriting
{
    using System;
    using System.Data;

    internal abstract class QueryExecutor2 : IDisposableNode
    {
        /// <summary>
        /// SetDataSource assigns the same connection to both dataSource and session. It also
        /// creates capabilities, which ExecuteStatement and ValidateQuery read, so it must be
        /// called before either.
        /// </summary>
        protected internal Connection dataSource;
        protected internal ConnectionBase session;
        /// <summary>
        /// When non-null, ExecuteStatement skips validation and preparation. ReleaseNode releases
        /// it and sets it back to null.
        /// </summary>
        protected internal CacheRequest preparedStatement;
        protected internal ResultMetadata cursor;
        protected internal IOutputSink logger;
        /// <summary>
        /// Zero by default. TryRewriteQuery adds the MaxRows limit only when this is zero, and
        /// BindParameters skips binding when CacheFlagTests.HasBitTwo reports true for it.
        /// </summary>
        protected internal int executionFlags;
        protected internal ICommandText query;
        protected internal int timeout;
        protected internal int fetchSize;
        protected internal bool trackChanges;
        /// <summary>
        /// Updated by PrepareExecution only when a rewrite took place, and by RefreshObjectName.
        /// While it is null, the base GetSchemaCache returns null instead of loading.
        /// </summary>
        protected internal SelectQuery objectName;
        /// <summary>
        /// Loaded from the session on the first GetSchemaCache call that has an object name, and
        /// never reloaded afterwards.
        /// </summary>
        protected internal PropertyDictionary<string, ColumnList2> schemaCache;
        protected internal bool isPassThrough;
        /// <summary>
        /// True only while GetPreparedStatement runs, so that BindParameters leaves the query's
        /// variables unbound during preparation.
        /// </summary>
        protected internal bool isPreparing;
        protected internal ConnectionSettings5 capabilities;
        protected internal IDataSource binder;
        private SchemaLoader schemaLoader;
        private PropertyDictionary<string, object> properties;
        private string statementId;
        private PropertyDictionary<string, string> bindValues;
        /// <summary>
        /// Volatile so that a Cancel call from another thread is seen by readers. It is reset to
        /// false at the start of each ExecuteStatement.
        /// </summary>
        internal volatile bool isCancelled;
        /// <summary>
        /// Created lazily by EnsureMasker, and it stays null until verbose logging, an error, or
        /// GetParameterMap needs it.
        /// </summary>
        private SensitiveDataMasker masker;
        /// <summary>
        /// Set by TrackUsage after the limits update, whether or not telemetry is disabled.
        /// </summary>
        public long startTicks;
        public abstract IItemCollection CreatePlan();
        protected internal BindParameterList boundParameters;
        protected internal int defaultFetchSize;
        protected internal bool returnsRows;
        protected internal bool useSchemaCache;
        protected internal bool closeOnCompletion;
        /// <summary>
        /// The fetch size starts at 0, and the default of 6 is only what GetDefaultFetchSize
        /// reports.
        /// </summary>
        protected internal QueryExecutor2()
        {
            this.boundParameters = new BindParameterList();
            this.defaultFetchSize = (int)6;
            this.returnsRows = (bool)true;
            this.useSchemaCache = (bool)true;
            this.closeOnCompletion = (bool)true;
            executionFlags = 0;
            this.isPassThrough = true;
            this.fetchSize = (int)0;
        }

        /// <summary>
        /// The parameters passed here replace boundParameters directly, so they skip the date
        /// conversion done by SetParameters. Exceptions thrown in the verbose logging block occur
        /// outside the inner try, so they are not logged or wrapped.
        /// </summary>
        public virtual IItemCollection ExecuteStatement(BindParameterList parameters)
        {
            // The span is disposed in the outer finally on every path, including rethrows.
            ServiceChannel span = ServiceLocator.Tracer.StartSpan(ServiceNames.Root + ".statement");
            try
            {
                // Dereferences query before any validation, so a null query fails here rather than
                // in ValidateQuery.
                span.SetTag("db.operation.name", ((object)query.GetOperation()).ToString());
                // The raw text is tagged first, and at verbosity 2 or higher it is replaced by the
                // formatted form.
                span.SetTag("db.query.text", query.GetText());
                // Replaced on every call. TrackUsage, WrapPlan and ValidateSyntax log through this
                // value later in the same call.
                logger = session.GetClientIdentity();
                boundParameters = parameters;
                isCancelled = false;
                long started = ArrayCopier.GetTimestamp();
                {
                    // Detailed query and parameter logging happens only at verbosity level 2 or
                    // higher.
                    bool verbose = this.capabilities.GetVerbosity() >= 2;
                    if (verbose)
                    {
                        this.EnsureMasker();
                        // The logger was just set, so the formatted query text is used whenever
                        // the session returned a client identity.
                        string queryText = ((logger != null) ? ColumnMapRewriter.FormatQueryText(query) : query.GetText());
                        span.SetTag("db.query.text", queryText);
                        ColumnMapRewriter.LogQuery(session, masker.Mask(queryText, "parameter"), executionFlags);
                        bool hasParameters = boundParameters != null && boundParameters.Count() > 0;
                        if (hasParameters)
                        {
                            TextBuilder builder = new TextBuilder();
                            {
                                int index = 0;
                                for (; index < boundParameters.Count(); index++)
                                {
                                    BindParameter parameter = boundParameters.GetAt(index);
                                    if (parameter == null)
                                    {
                                        continue;
                                    }

                                    {
                                        bool notFirst = index != 0;
                                        if (notFirst)
                                        {
                                            builder.Append(", ");
                                        }
                                    }

                                    // An unnamed parameter is shown under a name generated from
                                    // its index.
                                    string name = (parameter.GetName() == null) ? StringUtil2.ParameterName(index) : parameter.GetName();
                                    builder.Append(name);
                                    builder.Append(" = ");
                                    object value = parameter.GetValue();
                                    string lookupName = name;
                                    {
                                        // For Execute and Call, a positional name is replaced by
                                        // the declared procedure parameter name at the same index.
                                        // This lets the masker match sensitive parameters by their
                                        // declared names.
                                        bool isProcedureCall = query.GetOperation() == ChangeOperation.Execute || query.GetOperation() == ChangeOperation.Call;
                                        if (isProcedureCall)
                                        {
                                            bool positional = StringUtil2.IsPositionalName(name) && ((ProcedureParameterCollection)(object)this).GetParameterInfo().Count() > index;
                                            if (positional)
                                            {
                                                ProcedureParameterCollection procedure = (ProcedureParameterCollection)(object)this;
                                                lookupName = procedure.GetParameterInfo().GetNameAt(index);
                                            }
                                        }
                                        else
                                        {
                                            // For BatchInsert, the lookup name becomes the column
                                            // at the same index in the values node. Example: with
                                            // INSERT columns (user, pwd), parameter index 1 is
                                            // checked as "pwd".
                                            bool fromValues = query.GetOperation() == ChangeOperation.BatchInsert && index < query.GetValuesNode().GetColumns().Count();
                                            if (fromValues)
                                            {
                                                lookupName = query.GetValuesNode().GetColumns().GetAt(index).GetName();
                                            }
                                        }
                                    }

                                    {
                                        // Strips a single leading "@", so "@pwd" is checked as
                                        // "pwd".
                                        bool prefixed = lookupName.StartsWith("@");
                                        if (prefixed)
                                        {
                                            lookupName = StringHelper.Substring(lookupName, 1);
                                        }
                                    }

                                    {
                                        // Only the logged value is masked, and the name shown
                                        // stays as it was. The parameter object itself is not
                                        // changed.
                                        bool sensitive = masker.IsSensitive("parameter", lookupName);
                                        if (sensitive)
                                        {
                                            value = "******";
                                        }
                                    }

                                    {
                                        bool isNull = value == null;
                                        if (isNull)
                                        {
                                            builder.Append("null");
                                        }
                                        else
                                        {
                                            bool isDate = value is DateValue;
                                            if (isDate)
                                            {
                                                DateValue date = (DateValue)value;
                                                // A DateValue of kind 1 is printed with the
                                                // date-only pattern, and any other kind uses
                                                // StringUtil2.DateTimeFormat.
                                                builder.Append(date.Format((date.GetKind() == 1) ? "yyyy-MM-dd" : StringUtil2.DateTimeFormat));
                                            }
                                            else
                                            {
                                                builder.Append(value);
                                            }
                                        }
                                    }
                                }
                            }

                            ConnectionBase parameterSink = session;
                            int parameterLevel = (int)2;
                            LogCategory parameterCategory = LogCategory.ExecParsed;
                            string parameterFormat = "Parameter: {0}";
                            object[] parameterArgs = new object[1];
                            parameterArgs[(int)0] = builder.ToString();
                            // The message is formatted before the call, so an empty argument array
                            // is passed.
                            parameterSink.LogMessage(parameterLevel, parameterCategory, LogMessages.Format(parameterFormat, parameterArgs), new object[0]);
                        }
                    }
                }

                try
                {
                    span.Activate();
                    // Runs on every execution, including executions with an existing prepared
                    // statement. The base hook does nothing.
                    OnInitialize();
                    {
                        // A statement prepared earlier, for example by GetPreparedStatement, skips
                        // validation, the pre-execute hook and preparation here.
                        bool notPrepared = this.preparedStatement == null;
                        if (notPrepared)
                        {
                            ValidateQuery();
                            this.OnBeforeExecute();
                            this.PrepareExecution();
                        }
                    }

                    // Runs before CreatePlan, so a limit error thrown by TrackUsage stops
                    // execution before any plan is built.
                    TrackUsage();
                    IItemCollection plan = CreatePlan();
                    {
                        // A subclass that returns null is reported as not supporting the
                        // operation, and the message names the operation.
                        bool missing = plan == null;
                        if (missing)
                        {
                            ErrorCode code = ErrorCode.QueryError;
                            string format = "The query cannot be executed: {0} is not supported.";
                            object[] args = new object[1];
                            args[(int)0] = ColumnMapRewriter.GetOperationName(query.GetOperation());
                            throw SqlExceptionFactory.CreateExceptionForInstance(code, format, args);
                        }
                    }

                    // If WrapPlan throws, plan still holds the unwrapped plan because the
                    // assignment never completed. Its items are cleared, with any errors ignored,
                    // and the original exception is rethrown.
                    try
                    {
                        plan = WrapPlan(plan);
                    }
                    catch (Exception)
                    {
                        {
                            bool hasPlan = plan != null;
                            if (hasPlan)
                            {
                                try
                                {
                                    plan.ClearItems();
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }

                        throw;
                    }

                    {
                        bool verbose = this.capabilities.GetVerbosity() >= 2;
                        if (verbose)
                        {
                            // -1 is passed as the row count when logging completion.
                            ColumnMapRewriter.LogCompletion(session, query, executionFlags, -1, started, masker);
                        }
                    }

                    IItemCollection result = plan;
                    return result;
                }
                catch (Exception error)
                {
                    span.RecordError(error);
                    this.EnsureMasker();
                    // The masker is created here if needed, because verbose logging may never have
                    // created it.
                    string maskedQuery = (query == null) ? "<NULL>" : masker.Mask(query.GetText(), "parameter");
                    string message = ExceptionText.Describe(error);
                    string maskedMessage = masker.Mask(message, "parameter");
                    ConnectionBase errorSink = session;
                    int errorLevel = (int)1;
                    LogCategory errorCategory = LogCategory.SqlMessage;
                    string errorFormat = "Query Failed: [{0}]. Error: {1}";
                    object[] errorArgs = new object[2];
                    errorArgs[(int)0] = maskedQuery;
                    errorArgs[(int)1] = maskedMessage;
                    errorSink.LogMessage(errorLevel, errorCategory, errorFormat, errorArgs);
                    // Each line returned for a depth argument of 6 is logged separately at level
                    // 5.
                    string[] stackLines = StringUtil2.GetStackLines(6);
                    foreach (var line in stackLines)
                    {
                        session.LogMessage((int)5, LogCategory.SqlMessage, line, new object[0]);
                    }

                    dataSource.GetClientIdentity().Log(2, (IChainBuilder)LogCategory.ExecGeneral, error);
                    {
                        bool isLogException = error is LogException;
                        if (isLogException)
                        {
                            throw;
                        }
                        else
                        {
                            throw SqlExceptionFactory.WrapException(ErrorCode.QueryError, error, message, new object[0]);
                        }
                    }
                }
            }
            finally
            {
                {
                    bool hasSpan = span != null;
                    if (hasSpan)
                    {
                        ((IDisposable)span).Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Prepares only when the session setting AllowPreparedStatement parses as true, with false
        /// passed as the fallback. Otherwise it returns the existing preparedStatement, which may
        /// be null. isPreparing is reset in finally even if preparation throws.
        /// </summary>
        public virtual CacheRequest GetPreparedStatement()
        {
            isPreparing = true;
            try
            {
                // GetStatementFactory asks the session for a new view provider on each call.
                IQuerySource source = this.GetStatementFactory();
                bool allowPrepared = StringUtil2.ParseBool(session.GetSettingString("AllowPreparedStatement"), false);
                if (allowPrepared)
                {
                    ValidateQuery();
                    this.OnBeforeExecute();
                    // Runs while isPreparing is true, so BindParameters inside PrepareExecution
                    // does not bind values into the query.
                    this.PrepareExecution();
                    ConnectionSource request = new ConnectionSource(query, timeout, (string)null, (string)null);
                    // The statement comes straight from the source rather than through
                    // CreatePreparedStatement, so stored bind values are not applied and the
                    // session id key is not updated.
                    this.preparedStatement = source.GetItem(request);
                    this.preparedStatement.SetWorkspaceSize(this.fetchSize);
                    // The current bound parameters are stored as the statement's workspace state.
                    this.preparedStatement.SetWorkspaceState(GetParameters());
                    this.cursor = source.GetItemInfo(this.preparedStatement);
                }

                CacheRequest result = this.preparedStatement;
                return result;
            }
            finally
            {
                isPreparing = false;
            }
        }

        public ResultMetadata GetCursor()
        {
            ResultMetadata result = this.cursor;
            return result;
        }

        public Connection GetDataSource()
        {
            Connection result = dataSource;
            return result;
        }

        /// <summary>
        /// Also rebuilds capabilities from the new connection, so any verbosity, telemetry or
        /// pass-through settings read later come from this connection.
        /// </summary>
        public void SetDataSource(Connection connection)
        {
            dataSource = connection;
            session = connection;
            this.capabilities = connection.CreateMetadataReader();
        }

        public ICommandText GetQuery()
        {
            ICommandText result = query;
            return result;
        }

        public virtual void SetQuery(ICommandText command)
        {
            query = command;
        }

        public int GetTimeout()
        {
            int result = timeout;
            return result;
        }

        public void SetTimeout(int value)
        {
            timeout = value;
        }

        /// <summary>
        /// The size is stored for statements created later and also pushed to an existing prepared
        /// statement at once.
        /// </summary>
        public void SetFetchSize(int size)
        {
            this.fetchSize = size;
            {
                bool hasStatement = this.preparedStatement != null;
                if (hasStatement)
                {
                    this.preparedStatement.SetWorkspaceSize(size);
                }
            }
        }

        public int GetFlags()
        {
            int result = executionFlags;
            return result;
        }

        public void SetFlags(int flags)
        {
            executionFlags = flags;
        }

        public BindParameterList GetParameters()
        {
            BindParameterList result = boundParameters;
            return result;
        }

        /// <summary>
        /// Parameters whose size is 5 or 6 and whose value is a DateTime get a string value
        /// instead. UTC values are converted to local time first and then formatted with the
        /// current culture. The BindParameter objects in the caller's list are changed in place. A
        /// null list is stored as null.
        /// </summary>
        public void SetParameters(BindParameterList parameters)
        {
            {
                bool hasParameters = parameters != null;
                if (hasParameters)
                {
                    ListEnumerator<BindParameter> enumerator = parameters.Iterate();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            BindParameter parameter = enumerator.Current;
                            {
                                // Both conditions must hold: a DateTime value of any other size is
                                // passed through unchanged.
                                bool isDateTime = (parameter.GetSize() == 6 || parameter.GetSize() == 5) && parameter.GetValue() is DateTime;
                                if (isDateTime)
                                {
                                    try
                                    {
                                        DateTime date = (DateTime)parameter.GetValue();
                                        string text = "";
                                        {
                                            bool isUtc = date.Kind == DateTimeKind.Utc;
                                            if (isUtc)
                                            {
                                                // Example: 12:00 UTC on a machine two hours ahead of
                                                // UTC becomes the local 14:00 text.
                                                text = date.ToLocalTime().ToString();
                                            }
                                            else
                                            {
                                                text = date.ToString();
                                            }
                                        }

                                        parameter.SetValue((object)text);
                                    }
                                    catch (Exception error)
                                    {
                                        ErrorCode code = ErrorCode.QueryError;
                                        Exception inner = error;
                                        string format = "Error parsing date value in parameter [{0]}]";
                                        object[] args = new object[1];
                                        args[0] = parameter.GetName();
                                        throw SqlExceptionFactory.WrapException(code, inner, format, args);
                                    }
                                }
                            }
                        }
                    }
                    finally
                    {
                        {
                            bool hasEnumerator = enumerator != null;
                            if (hasEnumerator)
                            {
                                ((IDisposable)enumerator).Dispose();
                            }
                        }
                    }
                }
            }

            boundParameters = parameters;
        }

        public void SetReturnsRows(bool value)
        {
            returnsRows = value;
        }

        public void SetTrackChanges(bool value)
        {
            useSchemaCache = value;
        }

        public void SetCloseOnCompletion(bool value)
        {
            closeOnCompletion = value;
        }

        /// <summary>
        /// Sets the flag first, so readers see the cancellation before the current prepared
        /// statement is handed to a newly created statement factory.
        /// </summary>
        public virtual void Cancel()
        {
            isCancelled = true;
            this.GetStatementFactory().SetItem(this.preparedStatement);
        }

        /// <summary>
        /// After this call, preparedStatement is null, so the next ExecuteStatement validates and
        /// prepares the query again.
        /// </summary>
        public virtual void ReleaseNode()
        {
            {
                bool hasStatement = this.preparedStatement != null;
                if (hasStatement)
                {
                    this.preparedStatement.ReleaseNode();
                    this.preparedStatement = null;
                }
            }

            {
                bool hasProperties = properties != null;
                if (hasProperties)
                {
                    properties = null;
                }
            }
        }

        public virtual void RefreshObjectName()
        {
            objectName = this.GetObjectNameValue();
        }

        public virtual int GetDefaultFetchSize()
        {
            int result = defaultFetchSize;
            return result;
        }

        public virtual bool SupportsParameterArray()
        {
            bool result = true;
            return result;
        }

        public ConnectionSource GetStatementInfo()
        {
            // Returns null when nothing has been prepared.
            ConnectionSource result = (this.preparedStatement != null) ? this.preparedStatement.GetWorkspaceOptions() : (ConnectionSource)null;
            return result;
        }

        public void SetStatementId(string id)
        {
            statementId = id;
        }

        public string GetStatementId()
        {
            string result = statementId;
            return result;
        }

        public bool IsCancelled()
        {
            bool result = isCancelled;
            return result;
        }

        public IQuerySource GetStatementFactory()
        {
            IQuerySource result = session.CreateViewProvider();
            return result;
        }

        /// <summary>
        /// Stored values are applied by CreatePreparedStatement to statements created later, and
        /// applied right away to an existing prepared statement. Passing null clears the stored
        /// values but leaves values already set on that statement.
        /// </summary>
        public void SetBindValues(PropertyDictionary<string, string> values)
        {
            bindValues = values;
            {
                bool canApply = this.preparedStatement != null && values != null;
                if (canApply)
                {
                    Cursor keys = values.GetKeys();
                    while (keys.MoveNext())
                    {
                        string key = (string)keys.GetCurrent();
                        string value = values.Get(key);
                        this.preparedStatement.SetWorkspaceValue(key, value);
                    }
                }
            }
        }

        /// <summary>
        /// Created once on first use, wrapping the dataSource current at that moment.
        /// </summary>
        public IDataSource GetBinder()
        {
            bool missing = binder == null;
            if (missing)
            {
                binder = new ConnectionDataSource(dataSource);
            }

            IDataSource result = binder;
            return result;
        }

        /// <summary>
        /// Goes through EnsureMasker, so procedure executors also get their sensitive parameter
        /// names registered.
        /// </summary>
        public SensitiveDataMasker GetParameterMap()
        {
            bool missing = masker == null;
            if (missing)
            {
                this.EnsureMasker();
            }

            SensitiveDataMasker result = masker;
            return result;
        }

        /// <summary>
        /// Chooses the object name by branch. With no root, it returns a query built from an empty
        /// name. In pass-through mode, it returns the root's target table. For mode 1 or when a
        /// values node exists, it returns the target table's root query, or null when there is no
        /// target table. When a source node exists, it returns the root's target table, and
        /// otherwise an empty-named query.
        /// </summary>
        public static SelectQuery ResolveObjectName(ConnectionBase connection, ICommandText command, int mode)
        {
            SelectQuery result;
            {
                bool noRoot = command.GetRoot() == null;
                if (noRoot)
                {
                    result = SelectQuery.StartBuilder("").Render();
                    return result;
                }
            }

            {
                bool passthrough = connection.CreateMetadataReader().GetQueryPassthrough();
                if (passthrough)
                {
                    {
                        bool hasRoot = command.GetRoot() != null;
                        if (hasRoot)
                        {
                            result = command.GetRoot().GetTargetTable();
                            return result;
                        }
                        else
                        {
                            result = SelectQuery.StartBuilder("").Render();
                            return result;
                        }
                    }
                }
            }

            {
                // Example: mode 0, no values node and a source node leads to the last block, which
                // returns the root's target table.
                bool useRootQuery = mode == 1 || command.GetValuesNode() != null;
                if (useRootQuery)
                {
                    SelectQuery table = command.GetRoot().GetTargetTable();
                    {
                        bool found = table != null;
                        if (found)
                        {
                            table = table.GetRootQuery();
                        }
                    }

                    result = table;
                    return result;
                }
            }

            {
                bool hasSource = command.GetSourceNode() != null;
                if (hasSource)
                {
                    result = command.GetRoot().GetTargetTable();
                    return result;
                }
                else
                {
                    result = SelectQuery.StartBuilder("").Render();
                    return result;
                }
            }
        }

        /// <summary>
        /// Reads the global QueryDialect option. When it is absent, the "Sqlite" printer is used. A
        /// ConnectionOptions value builds the printer from those options, and any other value is
        /// cast to a printer name. Any exception, including a failed cast, is converted to a
        /// QueryError.
        /// </summary>
        protected internal static Printer CreateDialect()
        {
            try
            {
                object option = SapCommandRegistry.ConfigurationOptions.GetOption(OptionKey.QueryDialect);
                bool hasOption = !Object.ReferenceEquals(null, option);
                if (hasOption == false)
                {
                    Printer printer = Printer.ForName("Sqlite");
                    return printer;
                }

                bool isOptions = option is ConnectionOptions;
                if (isOptions)
                {
                    Printer printer = Printer.FromOptions((ConnectionOptions)option);
                    return printer;
                }

                Printer namedPrinter = Printer.ForName((string)option);
                return namedPrinter;
            }
            catch (Exception error)
            {
                throw QueryRewriting.ExceptionConverter.ConvertWithContext(error, ErrorCode.QueryError);
            }
        }

        /// <summary>
        /// Updates the result sink's limits first. A LogException whose code equals "262148" is
        /// rethrown, and other LogExceptions are logged as a level 2 message. The start time is
        /// then recorded. Unless telemetry is disabled, license usage is recorded: Select records
        /// category 1, while Update, Delete and Insert record category 2. Other operations record
        /// nothing.
        /// </summary>
        protected internal virtual void TrackUsage()
        {
            try
            {
                {
                    bool hasSink = GetDataSource().GetResultSink() != null;
                    if (hasSink)
                    {
                        GetDataSource().GetResultSink().UpdateLimits();
                    }
                }
            }
            catch (LogException error)
            {
                {
                    // The numeric code is compared as text, so GetCode must return exactly the
                    // string "262148" for the error to propagate.
                    bool isLimitError = error.GetCode().Equals((262148) + string.Empty);
                    if (isLimitError)
                    {
                        throw;
                    }
                }

                logger.Log((int)2, (IChainBuilder)LogCategory.SqlTranscript.ChainText(dataSource.GetProfileName()), "Update API Limit file failed. Message: {0}.", new object[] { StringUtil2.GetMessage(error) });
            }

            // Recorded even when the limits update failed and before the telemetry check, so
            // startTicks is set on every call that does not rethrow.
            startTicks = ArrayCopier.GetTimestamp();
            {
                bool disabled = this.capabilities.IsTelemetryDisabled();
                if (disabled)
                {
                    return;
                }
            }

            {
                LicenseInfo license = QueryRewriting.DriverMetadata.GetLicenseInfo();
                {
                    bool hasLicense = license != null;
                    if (hasLicense)
                    {
                        bool hasQuery = query != null;
                        if (hasQuery)
                        {
                            var operation = query.GetOperation();
                            if (ChangeOperation.Select == operation)
                            {
                                license.RecordUsage((IConnectionHost)session, 1, 1);
                            }
                            else if (ChangeOperation.Update == operation || ChangeOperation.Delete == operation || ChangeOperation.Insert == operation)
                            {
                                license.RecordUsage((IConnectionHost)session, 2, 1);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Repeats the limits update and its error handling. With telemetry disabled, or with no
        /// license, the plan is returned unwrapped. Otherwise a positive item capacity is recorded
        /// under category 4, and the wrapper is chosen by the interfaces the plan implements. A
        /// null plan is returned as null.
        /// </summary>
        protected internal virtual IItemCollection WrapPlan(IItemCollection plan)
        {
            bool check;
            try
            {
                check = GetDataSource().GetResultSink() != null;
                if (check)
                {
                    GetDataSource().GetResultSink().UpdateLimits();
                }
            }
            catch (LogException error)
            {
                bool isLimitError = error.GetCode().Equals((262148) + string.Empty);
                if (isLimitError)
                {
                    throw;
                }

                logger.Log((int)2, (IChainBuilder)LogCategory.SqlTranscript.ChainText(dataSource.GetProfileName()), "Update API Limit file failed. Message: {0}.", new object[] { StringUtil2.GetMessage(error) });
            }

            check = this.capabilities.IsTelemetryDisabled();
            if (check)
            {
                return plan;
            }

            {
                LicenseInfo license = QueryRewriting.DriverMetadata.GetLicenseInfo();
                {
                    bool condition = license != null;
                    if (condition)
                    {
                        int capacity = 0;
                        condition = plan != null;
                        if (condition)
                        {
                            try
                            {
                                // If reading the capacity throws, capacity stays 0 and no usage is
                                // recorded for it.
                                capacity = plan.GetItemCapacity();
                            }
                            catch (Exception)
                            {
                            }
                        }

                        condition = capacity > 0;
                        if (condition)
                        {
                            license.RecordUsage((IConnectionHost)session, 4, capacity);
                        }

                        // The check for both interfaces must come first; otherwise a plan that is
                        // both a bool reader and an object reader would get only the narrower
                        // wrapper.
                        condition = plan is IBoolReader && plan is IObjectReader;
                        if (condition)
                        {
                            IItemCollection wrapped = new FullScriptWrapper(session, plan, license);
                            return wrapped;
                        }
                        else
                        {
                            condition = plan is IBoolReader;
                            if (condition)
                            {
                                IItemCollection wrapped = new CheckScriptWrapper(session, plan, license);
                                return wrapped;
                            }
                            else
                            {
                                condition = plan is IObjectReader;
                                if (condition)
                                {
                                    IItemCollection wrapped = new ListingScriptWrapper(session, plan, license);
                                    return wrapped;
                                }
                                else
                                {
                                    condition = plan != null;
                                    if (condition)
                                    {
                                        IItemCollection wrapped = new ScriptWrapperBase(session, plan, license);
                                        return wrapped;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return plan;
        }

        /// <summary>
        /// Binds parameter values before rewriting, so rewriters see variables that already carry
        /// values. objectName changes only when a rewrite was reported, so otherwise it keeps its
        /// earlier value, possibly null.
        /// </summary>
        public virtual void PrepareExecution()
        {
            BindParameters();
            {
                bool rewritten = TryRewriteQuery();
                if (rewritten)
                {
                    objectName = this.GetObjectNameValue();
                }
            }
        }

        protected internal virtual void OnBeforeExecute()
        {
        }

        /// <summary>
        /// The pass-through check runs only when the data source's leading flag is set and
        /// isPassThrough is true. Syntax validation runs in every case.
        /// </summary>
        public virtual void ValidateQuery()
        {
            {
                bool leading = dataSource.ReadLeadingFlag();
                if (leading)
                {
                    leading = this.isPassThrough;
                    if (leading)
                    {
                        CheckReadOnly((uint)QueryRewriting.Connection.Features, "PASSTHROUGH");
                    }
                }
            }

            this.ValidateSyntax();
        }

        protected internal virtual void OnInitialize()
        {
        }

        /// <summary>
        /// Returns whether any step reported a change. Rewriting is skipped in pass-through mode or
        /// when the query has no root. The MaxRows step is evaluated independently of those
        /// rewriters.
        /// </summary>
        public virtual bool TryRewriteQuery()
        {
            bool rewritten = false;
            {
                bool skipRewrite = this.capabilities.GetQueryPassthrough() || query.GetRoot() == null;
                if (!skipRewrite)
                {
                    // The session's custom rewriter is copied, so connection state set on it stays
                    // local to this execution. A fresh CustomRewriter is used when the copy is
                    // null.
                    CustomRewriter rewriter = CustomRewriter.Copy((CustomRewriter)session.GetRawOption(OptionKey.CustomRewriter));
                    {
                        bool missing = rewriter == null;
                        if (missing)
                        {
                            rewriter = new CustomRewriter();
                        }
                    }

                    rewriter.SetConnection(session);
                    // Results are ORed together, so one rewriter that reports a change makes the
                    // whole method report a change.
                    rewritten |= rewriter.VisitStatement(query);
                    {
                        bool rewriteTypes = session.GetBoolOptionOr(OptionKey.RewriteColumnTypes, false);
                        if (rewriteTypes)
                        {
                            ColumnTypeRewriter typeRewriter = new ColumnTypeRewriter(session);
                            rewritten |= typeRewriter.VisitStatement(query);
                        }
                    }

                    {
                        bool reprint = session.GetBoolOptionOr(OptionKey.ReprintQuery, false);
                        if (reprint)
                        {
                            // Reprints the root in the configured dialect and replaces the query
                            // with a new command built from a clone of the root and the same
                            // operation. SetQueryAndBind then binds parameters into the new
                            // query's variables.
                            string text = CreateDialect().Print(query.GetRoot());
                            SetQueryAndBind(new ICommandText(text, (QueryNode)query.GetRoot().Clone(), query.GetOperation()));
                            rewritten = true;
                        }
                    }

                    {
                        bool hasRoot = query.GetRoot() != null;
                        if (hasRoot)
                        {
                            rewritten |= RewriteWithProjection();
                        }
                    }
                }
            }

            {
                // -1 is passed as the fallback value, and the limit step below needs maxRows to be
                // 0 or more.
                int maxRows = StringUtil2.ParseInt(session.GetSettingString("MaxRows"), (-1));
                {
                    // Every condition must hold: zero flags, no limit on the command, no
                    // pass-through, a Select operation, and a MaxRows of 0 or more. Example:
                    // MaxRows "100" adds a limit of 100, and "0" adds a limit of 0.
                    bool applyLimit = executionFlags == 0 && !query.HasLimit() && !this.capabilities.GetQueryPassthrough() && query.GetOperation() == ChangeOperation.Select && maxRows >= 0;
                    if (applyLimit)
                    {
                        ColumnSetNode statement = query.GetStatement();
                        {
                            // A statement that already has a positive limit count keeps it, and
                            // MaxRows is not applied.
                            bool hasLimit = statement.GetLimitCount() > 0;
                            if (hasLimit)
                            {
                                return rewritten;
                            }
                            else
                            {
                                LimitAnalyzer analyzer = new LimitAnalyzer();
                                analyzer.VisitStatement(query);
                                {
                                    bool cannotApply = !analyzer.CanApplyLimit();
                                    if (cannotApply)
                                    {
                                        return rewritten;
                                    }
                                    else
                                    {
                                        ColumnSetNode target = query.GetStatement();
                                        // The limit is stored as a numeric variable expression
                                        // built from the text of maxRows.
                                        target.SetLimit((Expression)new VariableExpression(ValueKind.Number, (maxRows) + string.Empty));
                                        rewritten = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return rewritten;
        }

        /// <summary>
        /// Uses the session's parameter-array rules when SupportsParameterArray is true, which is
        /// always the case in this base class; otherwise it uses an empty rule set.
        /// </summary>
        public virtual void ApplyOptions(ICommandText command)
        {
            string[] rules = this.SupportsParameterArray() ? (string[])session.GetRawOption(OptionKey.ParameterArrayRules) : ArrayFactory.EmptyStrings;
            ArrayFactory ruleSet = ArrayFactory.Create(rules);
            ICommandText.Apply(command, session, ruleSet);
        }

        protected internal void ApplyRules(ICommandText command, ArrayFactory rules)
        {
            ICommandText.Apply(command, session, rules);
        }

        public void BindParameters()
        {
            // Binding is skipped during GetPreparedStatement and when the flag test reports true
            // for executionFlags.
            bool shouldBind = !isPreparing && !CacheFlagTests.HasBitTwo(executionFlags);
            bool skip = !shouldBind;
            if (!skip)
            {
                BindParameterValues(query, boundParameters, session.GetServerOptions());
            }
        }

        public SelectQuery GetObjectNameValue()
        {
            // The timeout field is passed as ResolveObjectName's mode, so a timeout of 1 takes the
            // root-query branch there.
            SelectQuery result = ResolveObjectName(session, query, timeout);
            return result;
        }

        /// <summary>
        /// Returns the existing cache, or null when no object name has been resolved. Otherwise it
        /// loads the cache from the session once and keeps it. ResetSchemaCache does not clear this
        /// field.
        /// </summary>
        public virtual PropertyDictionary<string, ColumnList2> GetSchemaCache()
        {
            {
                bool useExisting = schemaCache != null || objectName == null;
                if (useExisting)
                {
                    PropertyDictionary<string, ColumnList2> result = schemaCache;
                    return result;
                }
                else
                {
                    schemaCache = session.GetResultSets(query.GetRoot());
                    PropertyDictionary<string, ColumnList2> result = schemaCache;
                    return result;
                }
            }
        }

        /// <summary>
        /// Binding runs immediately after the swap, so the new command's variables get the current
        /// parameter values.
        /// </summary>
        protected internal void SetQueryAndBind(ICommandText command)
        {
            query = command;
            this.BindParameters();
        }

        /// <summary>
        /// Any exception from the projection rewrite is converted to a QueryError carrying its
        /// context.
        /// </summary>
        protected internal bool RewriteWithProjection()
        {
            ProjectionRewriter rewriter = new ProjectionRewriter(GetDataSource());
            try
            {
                return rewriter.VisitStatement(query);
            }
            catch (Exception error)
            {
                throw QueryRewriting.ExceptionConverter.ConvertWithContext(error, ErrorCode.QueryError);
            }
        }

        /// <summary>
        /// The validation scope defaults to catalog and schema. The filter is skipped for real
        /// databases, for an empty scope, and when both strict options are on. A strict option, or
        /// a name missing from the scope, turns that check off. Example: scope ["schema"] with
        /// neither strict option checks only schema names.
        /// </summary>
        protected internal void ApplyCatalogFilter()
        {
            ConnectionBase connection = session;
            OptionKey scopeKey = OptionKey.NameValidationScope;
            string[] scope = connection.GetStringArrayOptionOr(scopeKey, new string[] { "catalog", "schema" });
            {
                bool enabled = !this.capabilities.IsRealDb() && scope.Length > 0;
                if (enabled)
                {
                    bool catalogOption = session.GetBoolOptionOr(OptionKey.StrictCatalogNames, false);
                    bool schemaOption = session.GetBoolOptionOr(OptionKey.StrictSchemaNames, false);
                    {
                        bool hasRoot = query != null && query.GetRoot() != null;
                        if (hasRoot)
                        {
                            bool bothSet = catalogOption && schemaOption;
                            if (bothSet)
                            {
                                return;
                            }

                            QueryExecutor2.SchemaNameFilter filter = new QueryExecutor2.SchemaNameFilter(session);
                            bool skipCatalog = catalogOption || !StringUtil2.Contains(scope, "catalog");
                            if (skipCatalog)
                            {
                                filter.SetCheckCatalog(false);
                            }

                            bool skipSchema = schemaOption || !StringUtil2.Contains(scope, "schema");
                            if (skipSchema)
                            {
                                filter.SetCheckSchema(false);
                            }

                            // A fresh SchemaLoader with no root visits the query root and applies
                            // the filter to each table it reaches.
                            new SchemaLoader((IConnectionHost)session, (QueryNode)null).Visit(query.GetRoot(), filter);
                        }
                    }
                }
            }
        }

        protected internal void BindParameterValues(ICommandText command, BindParameterList parameters, FormatOptions formats)
        {
            {
                bool hasRoot = command != null && command.GetRoot() != null;
                if (hasRoot)
                {
                    ExpressionList<VariableExpression> variables = command.GetRoot().GetVariables();
                    {
                        bool hasVariables = variables != null;
                        if (hasVariables)
                        {
                            ListEnumerator<VariableExpression> enumerator = variables.Iterate();
                            try
                            {
                                while (enumerator.MoveNext())
                                {
                                    VariableExpression variable = enumerator.Current;
                                    {
                                        bool unnamed = !variable.HasName();
                                        if (unnamed)
                                        {
                                            continue;
                                        }
                                    }

                                    BindParameter parameter = this.FindParameter(parameters, variable.GetName());
                                    {
                                        bool notFound = parameter == null;
                                        if (notFound)
                                        {
                                            bool allowUserVariables = session.GetSettingBool("AllowUserVariables", false);
                                            if (allowUserVariables == false)
                                            {
                                                ErrorCode code = ErrorCode.QueryError;
                                                string format = "Unable to bind the parameter: {0}.";
                                                object[] args = new object[1];
                                                args[0] = variable.GetName();
                                                throw SqlExceptionFactory.CreateExceptionForInstance(code, format, args);
                                            }
                                        }
                                        else
                                        {
                                            variable.SetScope(new SqlValue(parameter.GetSize(), parameter.GetValue(), formats));
                                        }
                                    }
                                }
                            }
                            finally
                            {
                                {
                                    bool hasEnumerator = enumerator != null;
                                    if (hasEnumerator)
                                    {
                                        ((IDisposable)enumerator).Dispose();
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The fetch size and any stored bind values are applied to each new statement. The session
        /// id is then taken from it when the statement is not null.
        /// </summary>
        protected internal virtual CacheRequest CreatePreparedStatement(IQuerySource source, ConnectionSource request)
        {
            CacheRequest statement = source.GetItem(request);
            {
                bool created = statement != null;
                if (created)
                {
                    statement.SetWorkspaceSize(this.fetchSize);
                    bool hasValues = bindValues != null;
                    if (hasValues)
                    {
                        Cursor keys = bindValues.GetKeys();
                        while (keys.MoveNext())
                        {
                            string key = (string)keys.GetCurrent();
                            string value = bindValues.Get(key);
                            statement.SetWorkspaceValue(key, value);
                        }
                    }
                }
            }

            if (statement != null)
            {
                dataSource.SetSessionIdKey(statement.GetWorkspaceName());
            }
            CacheRequest result = statement;
            return result;
        }

        /// <summary>
        /// Runs "RESET SCHEMA CACHE" through a separate SchemaCommand on the same data source,
        /// using timeout 1 and no parameters, so it goes through the full ExecuteStatement
        /// lifecycle. The returned collection is cleared in finally even if an exception follows.
        /// This executor's schemaCache field is not touched.
        /// </summary>
        protected internal void ResetSchemaCache()
        {
            IItemCollection result = (IItemCollection)null;
            try
            {
                SchemaCommand command = new SchemaCommand();
                command.SetDataSource(dataSource);
                command.SetQuery(ICommandText.Parse("RESET SCHEMA CACHE"));
                command.SetTimeout((int)1);
                result = command.ExecuteStatement(new BindParameterList());
            }
            finally
            {
                {
                    bool hasResult = result != null;
                    if (hasResult)
                    {
                        result.ClearItems();
                    }
                }
            }
        }

        /// <summary>
        /// The template loader is created once, from the connection given on the first call, with
        /// deferred mode when DeferredSchemaLoading is on. Each call returns a copy bound to the
        /// given root, so callers do not share a root, and the connection passed on later calls is
        /// not used.
        /// </summary>
        protected internal SchemaLoader GetSchemaLoader(ConnectionBase connection, QueryNode root)
        {
            bool missing = schemaLoader == null;
            if (missing)
            {
                schemaLoader = new SchemaLoader((IConnectionHost)connection, (QueryNode)null);
                {
                    bool deferred = dataSource.GetBoolOptionOr(OptionKey.DeferredSchemaLoading, false);
                    if (deferred)
                    {
                        schemaLoader.SetMode(SchemaLoader.LoadMode.Deferred);
                    }
                }
            }

            SchemaLoader copy = schemaLoader.Copy();
            copy.SetRoot(root);
            SchemaLoader result = copy;
            return result;
        }

        protected internal virtual ColumnInfo2[] GetRowTypes(IDataSource source)
        {
            // Requires objectName to be set, for example by PrepareExecution after a rewrite or by
            // RefreshObjectName; otherwise the dereference fails.
            ColumnInfo2[] result = source.LoadColumns(objectName.GetCatalog(), objectName.GetSchema(), objectName.GetName());
            return result;
        }

        /// <summary>
        /// A validation failure is rethrown unless the data source's leading flag is set. In that
        /// case it is logged, when a logger exists, and execution continues.
        /// </summary>
        protected internal void ValidateSyntax()
        {
            try
            {
                NameNormalizer.Validate(query.GetRoot());
            }
            catch (Exception)
            {
                {
                    bool lenient = dataSource.ReadLeadingFlag();
                    if (lenient)
                    {
                        bool hasLogger = logger != null;
                        if (hasLogger)
                        {
                            logger.Log((int)2, (IChainBuilder)LogCategory.SqlTranscript.ChainText(dataSource.GetProfileName()), "The query's syntax is invalid, Query: {0}.", new object[] { query.GetText() });
                        }
                    }
                    else
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Returns quietly when the data source has the flag. Without it, a data source whose
        /// "readonly" setting is true rejects the query, and otherwise the event is reported under
        /// the given operation name.
        /// </summary>
        public void CheckReadOnly(uint flag, string operation)
        {
            {
                bool notPermitted = !dataSource.HasFlag(flag);
                if (notPermitted)
                {
                    bool readOnly = dataSource.GetSettingBool("readonly", false);
                    if (readOnly)
                    {
                        throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.QueryError, "The read-only data source supports only SELECT queries.", new object[0]);
                    }
                    else
                    {
                        dataSource.ReportEvent(flag, operation);
                    }
                }
                else
                {
                    return;
                }
            }
        }

        private BindParameter FindParameter(BindParameterList parameters, string name)
        {
            for (int index = 0; index < parameters.Count(); index++)
            {
                BindParameter parameter = parameters.GetAt(index);
                if (parameter == null || parameter.GetName() == null)
                {
                    continue;
                }

                int nameOffset = name.StartsWith("@") ? 1 : 0;
                string parameterName = parameter.GetName();
                int parameterOffset = parameterName.StartsWith("@") ? 1 : 0;
                {
                    bool matches = StringUtil2.EqualsFrom(name, nameOffset, parameterName, parameterOffset);
                    if (matches)
                    {
                        BindParameter found = parameter;
                        return found;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Loads the default patterns once. For procedure executors, it also registers each
        /// declared parameter marked sensitive. Any failure reading the parameter info is ignored,
        /// which leaves only the default patterns.
        /// </summary>
        private void EnsureMasker()
        {
            {
                bool exists = masker != null;
                if (exists)
                {
                    return;
                }
            }

            masker = new SensitiveDataMasker();
            masker.AddPatterns(StringUtil2.SplitList(SensitiveDataMasker.DefaultPatterns));
            {
                bool isProcedure = (object)this is ProcedureParameterCollection;
                if (isProcedure)
                {
                    try
                    {
                        ProcedureParameterInfo[] parameters = ((ProcedureParameterCollection)(object)this).GetParameterInfo().GetAll();
                        foreach (var parameter in parameters)
                        {
                            bool sensitive = parameter.IsSensitive();
                            if (sensitive)
                            {
                                masker.AddName(parameter.GetName());
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Used by ApplyCatalogFilter. A table is checked only when its IsEmpty result is true. A
        /// catalog must equal the session's default catalog, and a schema must equal either the
        /// default schema or the user views schema. The defaults are read lazily and kept for the
        /// life of the filter. caseSensitive is never assigned in this class, so names are compared
        /// ignoring case.
        /// </summary>
        internal sealed class SchemaNameFilter : IInitializer
        {
            private ConnectionBase session;
            private bool checkCatalog;
            private bool checkSchema;
            private bool caseSensitive;
            private string defaultCatalog;
            private string defaultSchema;
            private string userViewsSchema;
            public SchemaNameFilter(ConnectionBase connection)
            {
                session = connection;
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

            public void Initialize(DataRow3 row, SelectQuery table)
            {
                {
                    bool check = table.IsEmpty();
                    if (check)
                    {
                        check = checkCatalog;
                        if (check)
                        {
                            // A table with no catalog always passes; only a given catalog that
                            // differs from the default is rejected.
                            check = table.GetCatalog() != null && NamesEqual(this.GetDefaultCatalog(), table.GetCatalog()) == false;
                            if (check)
                            {
                                ErrorCode code = ErrorCode.QueryError;
                                string format = "The catalog name '{0}' is invalid.";
                                object[] args = new object[1];
                                args[0] = table.GetCatalog();
                                throw SqlExceptionFactory.CreateExceptionForInstance(code, format, args);
                            }
                        }

                        check = checkSchema;
                        if (check)
                        {
                            // A schema passes if it matches either the default schema or the user
                            // views schema, for example "UserViews" when the setting is empty.
                            check = table.GetSchema() != null && NamesEqual(this.GetDefaultSchema(), table.GetSchema()) == false && NamesEqual(this.GetUserViewsSchema(), table.GetSchema()) == false;
                            if (check)
                            {
                                ErrorCode code = ErrorCode.QueryError;
                                string format = "The schema name '{0}' is invalid.";
                                object[] args = new object[1];
                                args[0] = table.GetSchema();
                                throw SqlExceptionFactory.CreateExceptionForInstance(code, format, args);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Two nulls count as equal, and exactly one null counts as different. Example: a null
            /// default catalog with table catalog "main" returns false, so that catalog is
            /// rejected.
            /// </summary>
            private bool NamesEqual(string expected, string actual)
            {
                bool bothSet = expected != null && actual != null;
                bool result;
                if (bothSet == false)
                {
                    result = (expected == null && actual == null);
                    return result;
                }

                bool equal;
                if (caseSensitive)
                {
                    equal = expected != null && expected.Equals(actual);
                }
                else
                {
                    equal = StringUtil2.EqualsIgnoreCase(expected, actual);
                }

                result = equal;
                return result;
            }

            private string GetDefaultCatalog()
            {
                bool missing = defaultCatalog == null;
                if (missing)
                {
                    // Cached only when the session returns a non-null value, so a null default is
                    // requested again on each call.
                    defaultCatalog = session.GetDefaultCatalog();
                }

                string result = defaultCatalog;
                return result;
            }

            private string GetDefaultSchema()
            {
                bool missing = this.defaultSchema == null;
                if (missing)
                {
                    this.defaultSchema = session.GetDefaultSchema();
                }

                string result = this.defaultSchema;
                return result;
            }

            /// <summary>
            /// A null or empty UserViewsSchemaName setting falls back to "UserViews", so after the
            /// first call the cached value is never null and the session is not asked again.
            /// </summary>
            private string GetUserViewsSchema()
            {
                bool missing = this.userViewsSchema == null;
                if (missing)
                {
                    this.userViewsSchema = session.GetSettingString("UserViewsSchemaName");
                    missing = StringUtil2.IsNullOrEmpty(this.userViewsSchema);
                    if (missing)
                    {
                        this.userViewsSchema = "UserViews";
                    }
                }

                string result = this.userViewsSchema;
                return result;
            }
        }
    }
}
