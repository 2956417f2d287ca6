/*
 * Adds authentication and retry to a query source, and covers value conversion, provider settings,
 * a time-limited design-time metadata file, paging query execution and ExecSP procedure calls.
 * RetryingWrapper wraps an inner IQuerySource. Most calls first authenticate for Metadata or
 * Execute, then forward to the inner source. When a call throws a LogException that ShouldRetry
 * accepts, the call runs again. QueryExecutor3 takes a query from a request row, runs it through
 * the "dataaccess" source, writes schema rows and data rows, and adds the next-page token it
 * receives through Post. ExecProcedureCommand turns an ExecSP table-valued call into a CALL
 * statement with positional parameters, or builds only its column schema when mode is 2.
 */
using System;
using System.Data.Common;
using System.Data.Odbc;
using System.IO;

namespace QueryRewriting {
    /// <summary>
    /// Decorator over an inner query source. A retried call re-enters the same public method, so
    /// authentication runs again on every attempt.
    /// </summary>
    internal sealed class RetryingWrapper : OAuthManager, IQuerySource, IMessageSink, IResolver, IActivator {
        /// <summary>
        /// Wrapped source. When it is null, forwarding methods return fixed defaults: true, -1,
        /// empty arrays or null.
        /// </summary>
        private IQuerySource inner;
        public RetryingWrapper(IConnectionHost host, IQuerySource inner) : base(host) {
            this.inner = inner;
        }
        /// <summary>
        /// Walks the chain of sources from the connection handle and returns the first
        /// RetryingWrapper found, or null once Clone yields null. Clone on this class returns its
        /// inner source, so one step moves one layer inward.
        /// </summary>
        public static RetryingWrapper FindWrapper(Connection connection) {
            IQuerySource source = connection.GetConnectionHandle();
            while (source != null) {
                if (source is RetryingWrapper) {
                    RetryingWrapper wrapper = (RetryingWrapper)source;
                    return wrapper;
                }
                source = source.Clone();
            }
            return null;
        }
        /// <summary>
        /// A retry is allowed only when ExceptionConverter finds a connection error inside the
        /// exception and the initiate mode is nonzero. In that case a token refresh is marked
        /// pending before the caller repeats its call, so the repeated call's AuthenticateWithMode
        /// runs after the mark.
        /// </summary>
        private bool ShouldRetry(LogException error) {
            if (ExceptionConverter.FindConnectionError(error) != null && this.GetInitiateMode() != 0) {
                this.MarkRefreshPending();
                return true;
            }
            return false;
        }
        /// <summary>
        /// Marks the refresh before authenticating for Execute, the same order a retried call
        /// follows after ShouldRetry.
        /// </summary>
        public void ActivateItem() {
            this.MarkRefreshPending();
            AuthenticateWithMode(ActionKind.Execute);
        }
        /// <summary>
        /// With no inner source the wrapper reports itself open. A retry returns the result of the
        /// repeated call.
        /// </summary>
        public bool IsOpen() {
            AuthenticateWithMode(ActionKind.Metadata);
            try {
                if (this.inner != null) {
                    return this.inner.IsOpen();
                }
            } catch (LogException error) {
                if (ShouldRetry(error)) {
                    return IsOpen();
                }
                throw;
            }
            return true;
        }
        /// <summary>
        /// Void forwarders like this one swallow the first LogException only when ShouldRetry
        /// accepts it; the repeated call's own exception then propagates normally.
        /// </summary>
        public void SetReadOnly(bool readOnly) {
            AuthenticateWithMode(ActionKind.Metadata);
            try {
                if (this.inner != null) {
                    this.inner.SetReadOnly(readOnly);
                }
            } catch (LogException error) {
                if (ShouldRetry(error)) {
                    this.SetReadOnly(readOnly);
                }
                else {
                    throw;
                }
            }
        }
        public void Rollback() {
            AuthenticateWithMode(ActionKind.Metadata);
            try {
                if (this.inner != null) {
                    this.inner.Rollback();
                }
            } catch (LogException error) {
                if (ShouldRetry(error)) {
                    Rollback();
                }
                else {
                    throw;
                }
            }
        }
        public void Lock() {
            AuthenticateWithMode(ActionKind.Metadata);
            try {
                if (this.inner != null) {
                    this.inner.Lock();
                }
            } catch (LogException error) {
                if (ShouldRetry(error)) {
                    this.Lock();
                }
                else {
                    throw;
                }
            }
        }
        public void Unlock() {
            AuthenticateWithMode(ActionKind.Metadata);
            try {
                if (this.inner != null) {
                    this.inner.Unlock();
                }
            } catch (LogException error) {
                if (ShouldRetry(error)) {
                    this.Unlock();
                }
                else {
                    throw;
                }
            }
        }
        /// <summary>
        /// Returns the wrapped source rather than a copy. FindWrapper and QueryExecutor3.ApplyKey
        /// rely on this to step through layers.
        /// </summary>
        public IQuerySource Clone() {
            return this.inner;
        }
        /// <summary>
        /// Returns -1 when there is no inner source.
        /// </summary>
        public int GetVersion() {
            AuthenticateWithMode(ActionKind.Metadata);
            try {
                if (this.inner != null) {
                    return this.inner.GetVersion();
                }
            } catch (LogException error) {
                if (ShouldRetry(error)) {
                    return this.GetVersion();
                }
                throw;
            }
            return -1;
        }
        public void SetLevel(int level) {
            AuthenticateWithMode(ActionKind.Metadata);
            try {
                if (this.inner != null) {
                    this.inner.SetLevel(level);
                }
            } catch (LogException error) {
                if (ShouldRetry(error)) {
                    this.SetLevel(level);
                }
                else {
                    throw;
                }
            }
        }
        /// <summary>
        /// Forwarded without authentication or retry, like GetTriggers, GetRestrictions, GetItem,
        /// GetItemInfo and Begin.
        /// </summary>
        public void SetItem(CacheRequest request) {
            if (this.inner != null) {
                this.inner.SetItem(request);
            }
        }
        /// <summary>
        /// Does nothing and does not reach the inner source.
        /// </summary>
        public void Commit() {
        }
        /// <summary>
        /// The metadata getters below all follow one pattern: authenticate for Metadata, forward,
        /// retry on an accepted error, and return an empty array when there is no inner source.
        /// </summary>
        public CatalogInfo[] GetSchemas() {
            AuthenticateWithMode(ActionKind.Metadata);
            try {
                if (this.inner != null) {
                    return this.inner.GetSchemas();
                }
            } catch (LogException error) {
                if (ShouldRetry(error)) {
                    return GetSchemas();
                }
                throw;
            }
            return new CatalogInfo[0];
        }
        public SessionInfo[] GetTables(string catalog) {
            AuthenticateWithMode(ActionKind.Metadata);
            try {
                if (this.inner != null) {
                    return this.inner.GetTables(catalog);
                }
            } catch (LogException error) {
                if (ShouldRetry(error)) {
                    return GetTables(catalog);
                }
                throw;
            }
            return new SessionInfo[0];
        }
        public TableInfo[] GetViews(string catalog, string schema, string name, string[] types) {
            AuthenticateWithMode(ActionKind.Metadata);
            try {
                if (this.inner != null) {
                    return this.inner.GetViews(catalog, schema, name, types);
                }
            } catch (LogException error) {
                if (ShouldRetry(error)) {
                    return this.GetViews(catalog, schema, name, types);
                }
                throw;
            }
            return new TableInfo[0];
        }
        public ColumnInfo2[] GetProcedures(string catalog, string schema, string name, string filter) {
            AuthenticateWithMode(ActionKind.Metadata);
            try {
                if (this.inner != null) {
                    return this.inner.GetProcedures(catalog, schema, name, filter);
                }
            } catch (LogException error) {
                if (ShouldRetry(error)) {
                    return this.GetProcedures(catalog, schema, name, filter);
                }
                throw;
            }
            return new ColumnInfo2[0];
        }
        /// <summary>
        /// Unlike the other metadata getters, this returns null rather than an empty array when
        /// there is no inner source.
        /// </summary>
        public ConnectionDescriptor2[] GetTriggers(string catalog, string schema, string name) {
            if (this.inner != null) {
                return this.inner.GetTriggers(catalog, schema, name);
            }
            return null;
        }
        public ConnectionOptions2[] GetRestrictions(string catalog, string schema, string name, int kind) {
            if (this.inner != null) {
                return this.inner.GetRestrictions(catalog, schema, name, kind);
            }
            return null;
        }
        public ExtendedConnectionOptions[] GetForeignKeys(string catalog, string schema, string name) {
            AuthenticateWithMode(ActionKind.Metadata);
            try {
                if (this.inner != null) {
                    return this.inner.GetForeignKeys(catalog, schema, name);
                }
            } catch (LogException error) {
                if (ShouldRetry(error)) {
                    return this.GetForeignKeys(catalog, schema, name);
                }
                throw;
            }
            return new ExtendedConnectionOptions[0];
        }
        public ProcedureInfo[] GetIndexes(string catalog, string schema, string name) {
            AuthenticateWithMode(ActionKind.Metadata);
            try {
                if (this.inner != null) {
                    return this.inner.GetIndexes(catalog, schema, name);
                }
            } catch (LogException error) {
                if (ShouldRetry(error)) {
                    return this.GetIndexes(catalog, schema, name);
                }
                throw;
            }
            return new ProcedureInfo[0];
        }
        public ProcedureParameterInfo[] GetColumns(string catalog, string schema, string name) {
            AuthenticateWithMode(ActionKind.Metadata);
            try {
                if (this.inner != null) {
                    return this.inner.GetColumns(catalog, schema, name);
                }
            } catch (LogException error) {
                if (ShouldRetry(error)) {
                    return this.GetColumns(catalog, schema, name);
                }
                throw;
            }
            return new ProcedureParameterInfo[0];
        }
        public ProcedureInfo[] GetKeys(string catalog, string schema, string name) {
            AuthenticateWithMode(ActionKind.Metadata);
            try {
                if (this.inner != null) {
                    return this.inner.GetKeys(catalog, schema, name);
                }
            } catch (LogException error) {
                if (ShouldRetry(error)) {
                    return this.GetKeys(catalog, schema, name);
                }
                throw;
            }
            return new ProcedureInfo[0];
        }
        public ProcedureParameterInfo[] GetParameters(string catalog, string schema, string name) {
            AuthenticateWithMode(ActionKind.Metadata);
            try {
                if (this.inner != null) {
                    return this.inner.GetParameters(catalog, schema, name);
                }
            } catch (LogException error) {
                if (ShouldRetry(error)) {
                    return this.GetParameters(catalog, schema, name);
                }
                throw;
            }
            return new ProcedureParameterInfo[0];
        }
        public CacheRequest GetItem(ConnectionSource source) {
            if (this.inner != null) {
                return this.inner.GetItem(source);
            }
            return null;
        }
        public ResultMetadata GetItemInfo(CacheRequest request) {
            if (this.inner != null) {
                return this.inner.GetItemInfo(request);
            }
            return null;
        }
        /// <summary>
        /// Authenticates for Execute and registers this wrapper on the returned collection through
        /// AddItem. Registration happens only for a non-null result, and a retried call registers
        /// on its own result.
        /// </summary>
        public IItemCollection GetItemOptions(CacheRequest request, BindParameterList parameters, int mode) {
            AuthenticateWithMode(ActionKind.Execute);
            try {
                if (this.inner != null) {
                    IItemCollection result = this.inner.GetItemOptions(request, parameters, mode);
                    if (result != null) {
                        result.AddItem(this);
                    }
                    return result;
                }
            } catch (LogException error) {
                if (ShouldRetry(error)) {
                    return GetItemOptions(request, parameters, mode);
                }
                throw;
            }
            return null;
        }
        /// <summary>
        /// True only while the nested retry inside Open runs. It stops a second nested retry, and
        /// the finally clears it even when the retry throws, so a later Open can retry again.
        /// </summary>
        private bool openRetrying;
        /// <summary>
        /// A failed open is retried only once; if the retry fails again, that error is thrown.
        /// </summary>
        public void Open() {
            AuthenticateWithMode(ActionKind.Execute);
            try {
                if (this.inner != null) {
                    this.inner.Open();
                }
            } catch (LogException error) {
                if (!this.openRetrying && ShouldRetry(error)) {
                    this.openRetrying = true;
                    try {
                        this.Open();
                    } finally {
                        this.openRetrying = false;
                    }
                }
                else {
                    throw;
                }
            }
        }
        /// <summary>
        /// Uses EnsureAuthenticated instead of AuthenticateWithMode, but retries on the same errors
        /// as the other calls.
        /// </summary>
        public void Close() {
            this.EnsureAuthenticated();
            try {
                if (this.inner != null) {
                    this.inner.Close();
                }
            } catch (LogException error) {
                if (ShouldRetry(error)) {
                    Close();
                }
                else {
                    throw;
                }
            }
        }
        public void Begin() {
            if (this.inner != null) {
                this.inner.Begin();
            }
        }
        /// <summary>
        /// Authenticates immediately when the "_nextpage_ensureoauth" setting passes
        /// StringUtil2.uD; true is passed as that call's default.
        /// </summary>
        public void Receive(object message) {
            if (StringUtil2.uD(this.GetSetting("_nextpage_ensureoauth"), true)) {
                this.AuthenticateNow();
            }
        }
        /// <summary>
        /// Ignores posted values.
        /// </summary>
        public void Post(TextValue value) {
        }
        /// <summary>
        /// The three resolve methods authenticate for Execute, then forward only when the inner
        /// source also implements IResolver. They have no retry; otherwise ResolveFirst and
        /// ResolveSecond return null.
        /// </summary>
        public IItemCollection ResolveFirst(string name) {
            AuthenticateWithMode(ActionKind.Execute);
            if (this.inner is IResolver) {
                return ((IResolver)this.inner).ResolveFirst(name);
            }
            return null;
        }
        public IItemCollection ResolveSecond(string name) {
            AuthenticateWithMode(ActionKind.Execute);
            if (this.inner is IResolver) {
                return ((IResolver)this.inner).ResolveSecond(name);
            }
            return null;
        }
        public void ResolveDispose(string name) {
            AuthenticateWithMode(ActionKind.Execute);
            if (this.inner is IResolver) {
                ((IResolver)this.inner).ResolveDispose(name);
            }
        }
    }
    internal sealed class TypeCodeTable {
        /// <summary>
        /// Scans the precedence table from the start, and whichever of the two codes appears first
        /// decides. If left is met first, the result is false; if right is met first, true; if
        /// neither occurs, false. For example, left 8 and right 17 give true, because 17 is at
        /// index 1 and 8 at index 2. Equal codes give false because left is checked first.
        /// </summary>
        public static bool MatchesTypeCode(int left, int right) {
            int count = precedence.Length;
            for (int index = 0; index < count; ++index) {
                int code = precedence[index];
                if (code == left) {
                    return false;
                }
                if (code == right) {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Order matters here: a code's position, not its value, decides MatchesTypeCode. The
        /// repeated 1 entries add nothing beyond the first.
        /// </summary>
        private static readonly int[] precedence = new int[] { 5, 17, 8, 15, 7, 21, 20, 12, 19, 11, 18, 10, 2, 14, 3, 16, 6, 1, 1, 1, 1, 9 };
    }
    /// <summary>
    /// Converts column values through the connection's resolved input and output converters.
    /// </summary>
    internal class TypedValueConverter : ComputedValueBase {
        /// <summary>
        /// Throws when conn is null. The explicit-conversion flag comes from the connection option
        /// ExplicitConversion and defaults to false.
        /// </summary>
        public static TypedValueConverter Create(ConnectionBase conn, ColumnInfo2 column) {
            if (conn == null) {
                throw new System.ArgumentException("Parameter conn is null");
            }
            ValueConverter2 input = ComputedValueBase.ResolveInput(conn);
            ValueConverter2 output = ComputedValueBase.ResolveOutput(conn);
            TypedValueConverter converter = new TypedValueConverter();
            converter.SetIsExplicit(conn.GetBoolOptionOr(OptionKey.ExplicitConversion, false));
            converter.Initialize(column, input, output);
            TypedValueConverter result = converter;
            return result;
        }
        /// <summary>
        /// For types 16 and 23, the column's own type (Request.m) decides the conversion. Other
        /// types are formatted directly with the given size.
        /// </summary>
        public override object ComputeValue(object value, int type, int size) {
            if (type == 16 || type == 23) {
                int targetType = Request.m();
                bool isUnsigned = StringUtil2.uN(Request.ResolveText("IsUnsigned"), false);
                // When the column's "IsUnsigned" text is true, the target type is remapped through
                // TypeMapper.D before the checks below.
                if (isUnsigned) {
                    targetType = global::TypeMapper.D(targetType);
                }
                // A target of 1, 16 or 23 needs no formatting, so the value is returned unchanged.
                if (targetType == 1) {
                    return value;
                }
                if (targetType == 16 || targetType == 23) {
                    return value;
                }
                int length = size;
                // A size of -1 means no explicit size was given, so the column's own length from
                // Request.U is used instead.
                if (size == -1) {
                    length = Request.U();
                }
                // The value is formatted to the target type, then turned back into text by the
                // input converter.
                object formatted = Output.Format(value, targetType, length);
                object result = Input.ToText(formatted);
                return result;
            }
            return Output.Format(value, type, size);
        }
    }
    /// <summary>
    /// Supplies the connection, converters, evaluator and settings to the query engine. The
    /// metadata descriptor is a plain field set and read by callers.
    /// </summary>
    public abstract class ProviderContext {
        private TypeDescriptor metadata;
        public abstract bool IsCaseSensitive();
        public abstract IConnectionHost GetConnection();
        public abstract IValueEvaluator GetSchemaCache();
        public abstract IValueConverter2 GetReadStore();
        public abstract IValueConverter2 GetWriteStore();
        public abstract IFormatter GetSettings();
        /// <summary>
        /// Reads the setting from the connection host. Returns null when there is no host.
        /// </summary>
        public virtual object GetSetting(string name) {
            IConnectionHost host = GetConnection();
            if (host == null) {
                return null;
            }
            return host.GetSettingString(name);
        }
        public TypeDescriptor GetMetadata() {
            TypeDescriptor result = metadata;
            return result;
        }
        public void SetMetadata(TypeDescriptor value) {
            metadata = value;
        }
    }
    /// <summary>
    /// Context built from one ConnectionBase. Every part except GetSettings is created once in the
    /// constructor.
    /// </summary>
    internal class DefaultProviderContext : ProviderContext {
        private readonly ConnectionBase connection;

        private readonly IValueEvaluator evaluator;

        private readonly ValueConverter3 writeStore;

        private readonly ValueConverter3 readStore;

        private readonly bool caseSensitive;

        private readonly int defaultColumnSize;

        /// <summary>
        /// The mode check uses StringUtil2.uQ against "CaseSensitive". Any other value, or a
        /// missing one, leaves case sensitivity off.
        /// </summary>
        public DefaultProviderContext(ConnectionBase conn) {
            this.connection = conn;
            string mode = this.connection.GetSettingString("QueryEngineMode");
            if (StringUtil2.uQ(mode, "CaseSensitive")) {
                this.caseSensitive = true;
            }
            else {
                this.caseSensitive = false;
            }
            // The first element of the TypeMapper.S result for type code 16 is stored. GetSetting
            // serves it under "defaultcolumnsize".
            this.defaultColumnSize = TypeMapper.S(this.connection, 16, null, null, false)[0];
            // The write store uses a regular command. The read store and the evaluator each get a
            // separate bulk command from their own CreateBulkCommand call.
            this.writeStore = new ValueConverter3(conn.CreateCommand());
            this.readStore = new ValueConverter3(conn.CreateBulkCommand());
            this.evaluator = new ComparisonEvaluator(conn.CreateBulkCommand(), this.caseSensitive);
        }

        public override bool IsCaseSensitive() {
            bool result = this.caseSensitive;
            return result;
        }

        /// <summary>
        /// Handles "defaultcolumnsize" locally and returns the stored integer. Every other name
        /// goes to the base lookup on the connection host.
        /// </summary>
        public override object GetSetting(string name) {
            object value;
            if (StringUtil2.uQ("defaultcolumnsize", name)) {
                value = this.defaultColumnSize;
            }
            else {
                value = base.GetSetting(name);
            }
            return value;
        }

        public override IConnectionHost GetConnection() {
            IConnectionHost result = this.connection;
            return result;
        }

        public override IValueEvaluator GetSchemaCache() {
            IValueEvaluator result = this.evaluator;
            return result;
        }

        public override IValueConverter2 GetReadStore() {
            IValueConverter2 result = this.readStore;
            return result;
        }

        public override IValueConverter2 GetWriteStore() {
            IValueConverter2 result = this.writeStore;
            return result;
        }

        /// <summary>
        /// Creates a fresh default command on each call rather than caching one.
        /// </summary>
        public override IFormatter GetSettings() {
            IFormatter result = this.connection.CreateDefaultCommand();
            return result;
        }
    }
    /// <summary>
    /// Holds a session together with a metadata file path. The file is removed once it has not been
    /// accessed for more than 30 minutes.
    /// </summary>
    internal class DesignTimeMetadataCache {
        private IDatabaseSession session;
        private string path;
        public DesignTimeMetadataCache(string path) {
            this.path = path;
        }
        /// <summary>
        /// If the file was last accessed more than 30 minutes ago, it is deleted between session.nw
        /// and session.nx. For example, a last access 45 minutes ago deletes it, while 20 minutes
        /// only refreshes the timestamp. Afterwards, a file that still exists gets its access time
        /// set to now, so each check keeps a recent file alive.
        /// </summary>
        public void ExpireStaleFile(IDatabaseSession session, string path) {
            System.IO.FileInfo file = new System.IO.FileInfo(path);
            if (file.Exists) {
                System.DateTime now = System.DateTime.Now;
                System.TimeSpan age = now.Subtract(file.LastAccessTime);
                if (age.TotalMinutes > (double)30) {
                    // The session argument may be null; the nw and nx calls are then skipped.
                    if (session != null) {
                        session.nw();
                    }
                    // If Delete fails, the error is rethrown as a general driver error carrying
                    // the original message; the session's nx call still runs.
                    try {
                        file.Delete();
                    }
                    catch (System.Exception ex) {
                        throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.General, "The metadata used for additional design-time integration could not be loaded.", new object[] { ex.Message });
                    }
                    finally {
                        if (session != null) {
                            session.nx();
                        }
                    }
                }
            }
            // The FileInfo is created again so the existence check sees the state after a possible
            // delete, not the cached state from before it.
            file = new System.IO.FileInfo(path);
            if (file.Exists) {
                file.LastAccessTime = System.DateTime.Now;
            }
        }
        public void SetSession(IDatabaseSession session) {
            this.session = session;
        }
        /// <summary>
        /// Every read of the session first runs the expiry check against the stored path.
        /// </summary>
        public IDatabaseSession GetSession() {
            this.ExpireStaleFile(this.session, this.path);
            IDatabaseSession result = this.session;
            return result;
        }
    }
    /// <summary>
    /// Runs one query request and streams its schema and rows into the request context. Post
    /// receives the next-page token, which ProcessResults writes into the extra rows@next column.
    /// </summary>
    internal sealed class QueryExecutor3 : IKeyProvider2, IMessageSink {
        /// <summary>
        /// Set by Post and read by ProcessResults. It stays null until a value is posted.
        /// </summary>
        private string nextPageToken;

        /// <summary>
        /// Turns non-string cell values into text. ApplyKey sets it before any results are read.
        /// </summary>
        private ValueConverter2 converter;

        /// <summary>
        /// Always returns an empty string.
        /// </summary>
        public string GetKeyText() {
            string result = "";
            return result;
        }

        /// <summary>
        /// Two input paths. When the row's "query" text parses, it is used with an empty parameter
        /// list. Otherwise the prepared command, parameters and query id come from the context, and
        /// every row field is copied into the source's properties. The query runs either way, and
        /// its results are always cleaned up.
        /// </summary>
        public void ApplyKey(RequestContext context) {
            ResultRow row = context.eh();
            string queryText = row.Br("query");
            // ParseQuery returns null for empty text. That null selects the prepared-command path
            // below.
            ICommandText command = QueryExecutor3.ParseQuery(context, queryText);
            ConnectionSource source;
            string nextPage = context.aa("rows@next");
            BindParameterList parameters;
            // A Connection in the context supplies its own converter. Otherwise a clone of the
            // default converter is used, so the shared default is not changed.
            if (context.Bn("connection") is Connection) {
                this.converter = ((Connection)context.Bn("connection")).CreateCommand();
            }
            else {
                this.converter = ValueConverter2.Default.Clone();
            }
            parameters = new BindParameterList();
            // Without a prepared "query" object in the context there is nothing to run, so the
            // method returns quietly.
            if (command == null) {
                command = (ICommandText)context.Bn("query");
                if (command == null) {
                    return;
                }
                parameters = (BindParameterList)context.Bn("parameters");
                string queryId = (string)context.Bn("queryid");
                // The second argument is 4 when the command's c() is null and 1 otherwise. The
                // same rule applies in the text path below.
                source = new ConnectionSource(command, command.c() == null ? 4 : 1, queryId);
                PropertyDictionary<string, object> properties = new PropertyDictionary<string, object>();
                source.R(properties);
                // Fields with several values become a string array. For example, a key with count
                // 3 becomes {v0, v1, v2}, while a single value stays a plain string.
                for (int index = 0; index < row.xj().Length; ++index) {
                    string key = row.xj()[index];
                    int count = row.Bs(key);
                    object value;
                    if (count > 1) {
                        string[] values = new string[count];
                        for (int position = 0; position < count; ++position) {
                            values[position] = row.sh(key, position);
                        }
                        value = values;
                    }
                    else {
                        value = row.Br(key);
                    }
                    properties.W(key, value);
                }
                // A non-empty rows@next token is passed on as a TextValue and marks this run as a
                // continuation, so ProcessResults skips the schema rows.
                if (nextPage != null && nextPage.Length > 0) {
                    properties.W("rows@next", (object)new TextValue(nextPage));
                    this.isContinuation = true;
                }
            } else {
                source = new ConnectionSource(command, command.c() == null ? 4 : 1);
            }
            if (command == null) {
                return;
            }
            // When the data-access source exposes an inner source through Clone, the call goes to
            // that inner source. For a RetryingWrapper, this skips its authentication and retry
            // layer.
            IQuerySource dataAccess = (IQuerySource)context.Bn("dataaccess");
            CacheRequest request = null;
            IItemCollection results = null;
            try {
                IQuerySource inner = dataAccess.Clone();
                if (inner != null) {
                    request = inner.GetItem(source);
                    results = inner.GetItemOptions(request, parameters, 0);
                }
                else {
                    request = dataAccess.GetItem(source);
                    results = dataAccess.GetItemOptions(request, parameters, 0);
                }
                // Registers this executor on the result collection, just as
                // RetryingWrapper.GetItemOptions registers itself.
                results.AddItem(this);
                this.ProcessResults(context, results);
            }
            catch (System.Exception ex) {
                throw ExceptionConverter.ConvertWithContext(ex, ErrorCode.General);
            }
            finally {
                // Cleanup errors are swallowed so they cannot replace an exception already thrown
                // from the try block.
                if (results != null) {
                    try {
                        results.ClearItems();
                    }
                    catch (System.Exception) {
                    }
                }
                if (request != null) {
                    try {
                        request.ReleaseNode();
                    }
                    catch (System.Exception) {
                    }
                }
            }
        }

        /// <summary>
        /// First builds a column map, then writes one schema row per column unless continuing, then
        /// appends one ResultSource per data row to the context's request builder.
        /// </summary>
        public void ProcessResults(RequestContext context, IItemCollection results) {
            FPS columns = new FPS();
            ColumnInfo2[] items = results.GetAllItems();
            if (items == null) {
                return;
            }
            // Keys in the map are lowercased display names, or base names when there is no display
            // name, mapped to their ordinal. For columns A, B and C this gives a→0, b→1, c→2.
            int index = 0;
            while (index < items.Length) {
                ColumnInfo2 column = items[index];
                string name = column.GetDisplayName() != null ? column.GetDisplayName() : column.J();
                columns.b(name.ToLower(), (object)index);
                index++;
            }
            // The token column is added after the real columns, at index items.Length (3 in the
            // example above). Its cells stay unset unless a token is written.
            columns.b("rows@next", (object)items.Length);
            // Each schema row is a set of rw fields followed by ew. Continuation pages leave these
            // rows out.
            if (!this.isContinuation) {
                index = 0;
                while (index < items.Length) {
                    ColumnInfo2 column = items[index];
                    context.rw("Ordinal", string.Concat((object)index));
                    context.rw("@isschema", "true");
                    context.rw("IsKey", column.SS() ? "true" : "false");
                    context.rw("NumericScale", string.Concat((object)column.U()));
                    context.rw("NumericPrecision", string.Concat((object)column.H()));
                    context.rw("ColumnSize", string.Concat((object)column.l()));
                    context.rw("DataTypeName", TypeMapper.J(column.m()));
                    context.rw("Description", column.Sk());
                    context.rw("IsAutoIncrement", column.Sc() ? "true" : "false");
                    context.rw("BaseCatalogName", column.c());
                    context.rw("BaseSchemaName", column.k());
                    context.rw("BaseTableName", column.Y());
                    context.rw("TableName", column.GetTypeName());
                    context.rw("BaseColumnName", column.J());
                    context.rw("ColumnName", column.GetDisplayName());
                    context.ew();
                    index++;
                }
            }
            // The loop runs as long as results.IsReadOnly() returns true. Each pass reads one
            // row's cells, requesting each with type code 16.
            RequestBuilder builder = ((IExecutionHost)context).t();
            RowValues values = null;
            bool tokenWritten = false;
            while (results.IsReadOnly()) {
                values = new RowValues(columns.D());
                values.R(columns.D());
                index = 0;
                while (index < items.Length) {
                    // Strings are stored as they are. Any other value goes through the converter's
                    // ToText.
                    object value = results.GetItemPair(index, 16);
                    if (!(value is string)) {
                        values.W(index, (object)this.converter.ToText(value));
                    }
                    else {
                        values.W(index, (object)(string)value);
                    }
                    index++;
                }
                // The token goes into the first row written after it becomes available, and only
                // once.
                if (!tokenWritten && this.nextPageToken != null) {
                    values.W((int)columns.S("rows@next"), (object)this.nextPageToken);
                    tokenWritten = true;
                }
                RowSource page = new RowSource(false, columns, values, (RowValues)null);
                ResultSource resultSource = new ResultSource((string)null, page);
                builder.Ag(resultSource);
            }
            // Handles a token that arrives only after the last row was read. It is written into
            // the last row's values object, which was already passed to the builder.
            if (!tokenWritten && this.nextPageToken != null && values != null) {
                values.W((int)columns.S("rows@next"), (object)this.nextPageToken);
            }
        }

        /// <summary>
        /// Parses the request text into a command and rewrites it with the context's "parameters".
        /// Empty text returns null.
        /// </summary>
        private static ICommandText ParseQuery(RequestContext context, string text) {
            if (StringUtil2.CZ(text)) {
                return null;
            }
            ICommandText command = ICommandText.J(text);
            // A parse without a c() part but with an X() message counts as a failed parse, and
            // that message is thrown as a general error.
            if (command.c() == null && command.X() != null) {
                throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.General, StringUtil2.xq(command.X()), new object[0]);
            }
            // Errors raised while rewriting with the bound parameters are converted to general
            // errors with context.
            try {
                BindParameterList parameters = (BindParameterList)context.Bn("parameters");
                ColumnMapRewriter.F(command, parameters, SqlValue.cgx);
            }
            catch (System.Exception ex) {
                throw ExceptionConverter.ConvertWithContext(ex, ErrorCode.General);
            }
            return command;
        }

        public void Receive(object message) {
        }

        /// <summary>
        /// Stores the posted text as the next-page token for ProcessResults.
        /// </summary>
        public void Post(TextValue value) {
            this.nextPageToken = value.GetText();
        }

        /// <summary>
        /// True when the request carried a rows@next token. ProcessResults then skips the schema
        /// rows.
        /// </summary>
        private bool isContinuation = false;
    }
    /// <summary>
    /// Base for procedure commands. Callers set the parameters and the request before calling Run.
    /// </summary>
    internal abstract class ProcedureCommandBase {
        protected internal Connection connection;

        protected internal BindParameterList parameters;

        protected internal ConnectionSource request;

        /// <summary>
        /// The mode value is interpreted by each subclass. ExecProcedureCommand treats 2 as a
        /// schema-only request.
        /// </summary>
        public abstract IItemCollection Run(int mode);
        public ProcedureCommandBase(Connection connection) {
            this.connection = connection;
        }
        public void SetParameters(BindParameterList parameters) {
            this.parameters = parameters;
        }
        public void SetRequest(ConnectionSource request) {
            this.request = request;
        }
    }
    /// <summary>
    /// Handles ExecSP. The first argument names the procedure, and each later argument becomes a
    /// positional parameter.
    /// </summary>
    internal class ExecProcedureCommand : ProcedureCommandBase {
        private SelectQuery procedure;

        private string procedureName;

        private ExpressionList<Expression> arguments;

        public ExecProcedureCommand(Connection connection) : base(connection) {
        }

        /// <summary>
        /// Prepare must run first, because it fills procedure, procedureName and arguments. In mode
        /// 2, a non-null schema result is returned without running the procedure. A null result
        /// falls through to a real execution.
        /// </summary>
        public override IItemCollection Run(int mode) {
            this.Prepare();
            if (mode == 2) {
                IItemCollection schemaResult = ExecProcedureCommand.ExecuteSchemaOnly(this.connection, this.request.q(), this.procedure);
                if (schemaResult != null) {
                    return schemaResult;
                }
            }
            // The new source copies the original request's W, V and R values but uses the
            // generated CALL command.
            ICommandText command = this.BuildCallCommand();
            ConnectionSource source = new ConnectionSource(command, this.request.W(), this.request.V(), this.request.R());
            // This replaces any list given through SetParameters with values built from the ExecSP
            // arguments.
            this.parameters = this.BuildParameters();
            ProcedureParameterCollection collection = new ProcedureParameterCollection();
            collection.D(this.connection);
            collection.iu(source.q());
            collection.I(1);
            collection.KK();
            IItemCollection result = collection.iy(this.parameters);
            return result;
        }

        /// <summary>
        /// Reads the first argument's value as a name and parses it as a possibly qualified
        /// identifier. Then rebuilds a query from its catalog, schema and name parts.
        /// </summary>
        public static SelectQuery BuildProcedure(Expression expression) {
            SqlValue value = expression.Ta();
            string name = value.c((string)null);
            if (StringUtil2.CZ(name)) {
                throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.General, "The first parameter of TabelValueFunction ExecSP should be the procedure name.", new object[0]);
            }
            TokenCursor cursor = new TokenCursor(name);
            SelectQuery parsed = ColumnBinding.m(cursor);
            SelectQuery result = SelectQuery.StartQualified(parsed.GetCatalog(), parsed.GetSchema(), parsed.GetName()).S();
            return result;
        }

        /// <summary>
        /// Returns a schema-only result built from the procedure's parameters that match the
        /// selected columns.
        /// </summary>
        public static IItemCollection ExecuteSchemaOnly(Connection connection, ICommandText command, SelectQuery procedure) {
            ColumnSetNode node = command.l();
            ExpressionList<Expression2> selected = node.Th();
            ColumnList2 columns = ExecProcedureCommand.BuildColumns(connection, procedure, selected);
            // Zero matching columns throws unless EnableExecSpSchemaOnlyQuery is set. When it is
            // set, null is returned, so Run executes the procedure instead.
            if (columns.Count() == 0) {
                if (!connection.GetSettingBool("EnableExecSpSchemaOnlyQuery", false)) {
                    throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.General, "The procedure '{0}' is dynamic and must be executed multiple times to determine its outputs. Enable the '{1}' connection property if you want to allow this.", new object[] { procedure.GetName(), "EnableExecSpSchemaOnlyQuery" });
                }
                else {
                    return null;
                }
            }
            return new ResultSetBuilder(connection, null).CreateFromParameters(columns, null, procedure);
        }

        /// <summary>
        /// Selects procedure parameters whose W() equals 3, reading them from connection.QueryRows.
        /// A wildcard adds all of them, while a named column must match one of them.
        /// </summary>
        private static ColumnList2 BuildColumns(Connection connection, SelectQuery procedure, ExpressionList<Expression2> selected) {
            ParameterList parameters = connection.QueryRows(procedure.GetCatalog(), procedure.GetSchema(), procedure.GetName());
            ColumnList2 columns = new ColumnList2();
            ListEnumerator<Expression2> enumerator = selected.c();
            try {
                while (enumerator.MoveNext()) {
                    Expression2 item = enumerator.Current;
                    // A wildcard adds the matching parameters in Sort() order, numbered 0, 1, 2…
                    // among the matches only.
                    if (item is WildcardExpression) {
                        int ordinal = 0;
                        ProcedureParameterInfo[] all = parameters.Sort();
                        for (int index = 0; index < all.Length; ++index) {
                            ProcedureParameterInfo parameter = all[index];
                            // For wildcard columns, the parameter's X() value serves as both the
                            // name and the alias.
                            if (parameter.W() == 3) {
                                columns.AddItem((ColumnInfo2)new ColumnInfo3(ordinal++, parameter.c(), parameter.l(), parameter.N(), parameter.N(), parameter.X(), parameter.X(), parameter.E(), 0, parameter.m(), parameter.ut(), parameter.uk(), false, false, false, true, true, false, false, null, null, null));
                            }
                        }
                    }
                    else {
                        // For a named column, the ordinal is the parameter's position in the full
                        // list. For example, a match at list index 4 gets ordinal 4 even when it
                        // is the first column added.
                        string name = item.t();
                        string alias = item.t();
                        bool found = false;
                        for (int index = 0; index < parameters.Count(); ++index) {
                            ProcedureParameterInfo parameter = ((NamedItemList<ProcedureParameterInfo>)parameters).GetItemAt(index);
                            if (parameter.W() == 3 && StringUtil2.uQ(parameter.X(), name)) {
                                columns.AddItem((ColumnInfo2)new ColumnInfo3(index, parameter.c(), parameter.l(), parameter.N(), parameter.N(), name, alias, parameter.E(), 0, parameter.m(), parameter.ut(), parameter.uk(), false, false, false, true, true, false, false, null, null, null));
                                found = true;
                                break;
                            }
                        }
                        // A name with no matching parameter throws "does not exist".
                        if (!found) {
                            throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.General, "The column [{0}] does not exist.", new object[] { name });
                        }
                    }
                }
            }
            finally {
                if (enumerator != null) {
                    ((System.IDisposable)enumerator).Dispose();
                }
            }
            return columns;
        }

        /// <summary>
        /// Reads the arguments of the table-valued function in the request's query. The first
        /// argument must yield a non-empty procedure name. The rendered name and the full argument
        /// list are kept for building the call.
        /// </summary>
        private void Prepare() {
            SelectQuery query = this.request.q().l().Tv();
            ExpressionList<Expression> arguments = query.GetSource().S();
            if (arguments.l() < 1) {
                throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.General, "There are no parameters specified in the ExecSP TableValueFunction.", new object[0]);
            }
            string name = arguments.t(0).Ta().c((string)null);
            if (StringUtil2.CZ(name)) {
                throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.General, "The first parameter of TableValueFunction ExecSP should be the procedure name.", new object[0]);
            }
            // BuildProcedure reads the same first argument again to parse the qualified name.
            this.procedure = ExecProcedureCommand.BuildProcedure(arguments.t(0));
            this.procedureName = this.procedure.Render();
            this.arguments = arguments;
        }

        /// <summary>
        /// Emits one placeholder per argument after the name. ExecSP('p', 1, 'x') gives "CALL p (?,
        /// ?)", and a call with only the name gives "CALL p ()".
        /// </summary>
        private ICommandText BuildCallCommand() {
            TextBuilder builder = new TextBuilder();
            builder.Md("CALL ");
            builder.Md(this.procedureName);
            builder.Md(" (");
            // Starts at 1 because argument 0 is the procedure name.
            int index = 1;
            while (index < this.arguments.l()) {
                if (index != 1) {
                    builder.Md(", ");
                }
                builder.Md("?");
                index++;
            }
            builder.Md(")");
            TokenCursor cursor = new TokenCursor(builder.ToString());
            // The command text is parsed against the connection state and tagged as a Call
            // operation.
            ICommandText command = new ICommandText(builder.ToString(), (QueryNode)new TableBase(cursor, this.connection.GetConnectionState()), ChangeOperation.Call);
            return command;
        }

        /// <summary>
        /// Binds each argument after the first, named by its position: "1", "2" and so on, matching
        /// the placeholders from BuildCallCommand.
        /// </summary>
        private BindParameterList BuildParameters() {
            ParameterList declared = this.LoadParameters(this.procedure.GetCatalog(), this.procedure.GetSchema(), this.procedure.GetName());
            // Extra arguments beyond the declared parameters are rejected. The message counts the
            // name too: with 2 declared parameters, 3 arguments after the name throw "no more than
            // 3".
            if (this.arguments.l() - 1 > declared.Count()) {
                throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.General, "Invalid parameters. The table value function '{0}' should have no more than {1} parameters.", new object[] { this.procedure.GetName(), declared.Count() + 1 });
            }
            BindParameterList list = new BindParameterList();
            for (int index = 1; index < this.arguments.l(); ++index) {
                Expression argument = this.arguments.t(index);
                SqlValue value = argument.Ta();
                // Arguments whose value kind is Null are bound as null. All others use the value's
                // k().
                object data = value.c() == ValueKind.Null ? null : value.k();
                BindParameter parameter = new BindParameter(string.Concat((object)index), data);
                parameter.SetFormats(this.connection.GetServerOptions());
                list.Add(parameter);
            }
            return list;
        }

        /// <summary>
        /// Uses QueryRowsSingle, while BuildColumns reads parameters through QueryRows.
        /// </summary>
        private ParameterList LoadParameters(string catalog, string schema, string name) {
            ParameterList result = this.connection.QueryRowsSingle(catalog, schema, name);
            return result;
        }
    }
}
