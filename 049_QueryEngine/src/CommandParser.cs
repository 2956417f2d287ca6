/*
 * Declares the internal contracts the query engine's components are written against, with no
 * implementations here, so all behaviour lives in the implementing classes. Several contracts
 * repeat a get-and-set shape over one value: IScopeProvider and IContextHolder both do this for
 * AdapterOptions, and ICatalogProvider does it for each metadata kind. IVisitor and IVisitable
 * form a double-dispatch pair, and IRanker only accepts item types that implement IVisitable. Call
 * order, threading and null handling are left to each implementation.
 */
namespace QueryEngine
{
    using System;

    /// <summary>
    /// Tests a column with Matches and maps a column to an ExpressionBase with Resolve; nothing in
    /// the contract ties the two calls together.
    /// </summary>
    internal interface IRouteMatcher
    {
        ExpressionBase Resolve(ColumnBase column);
        bool Matches(ColumnBase column);
    }

    /// <summary>
    /// Yields a left and a right IMappingSource for one SessionContext, and holds AdapterOptions
    /// through the same accessor pair that IContextHolder declares.
    /// </summary>
    internal interface IScopeProvider
    {
        IMappingSource ResolveLeft(SessionContext context);
        IMappingSource ResolveRight(SessionContext context);
        AdapterOptions GetContext();
        void SetContext(AdapterOptions options);
    }

    internal interface IItemSource
    {
        ColumnMetadata[] GetItems();
    }

    /// <summary>
    /// Exposes one source in several shapes: a CacheDecision kind, a target context, a flat value
    /// list, lists grouped by ExecutionLevel, and object-to-object pairs.
    /// </summary>
    internal interface IMappingSource
    {
        CacheDecision GetKind();
        SessionContext GetTarget();
        TypedList<object> GetValues();
        SynchronizedTable<ExecutionLevel, TypedList<object>> GetMap();
        SynchronizedTable<object, object> GetPairs();
    }

    /// <summary>
    /// HasEntry and Process are both addressed by a column and an int index, and Process returns an
    /// object for the value passed in.
    /// </summary>
    internal interface IEntryHandler
    {
        void SetName(string name);
        DataTypeInfo[] GetEntries();
        string GetName(ColumnMetadata column);
        bool HasEntry(ColumnMetadata column, int index);
        object Process(object value, ColumnMetadata column, int index);
    }

    internal interface IResultSource
    {
        void Start();
        TypedList<ColumnSpec2> GetResults();
    }

    internal interface IHandler
    {
        void Handle(ColumnResolver4 resolver, LeafExpression expression);
    }

    internal interface IPlugin
    {
        string GetIdentifier();
        void Attach(JobHandle job);
    }

    internal interface IContextHolder
    {
        void SetContext(AdapterOptions options);
        AdapterOptions GetContext();
    }

    internal interface IProducer
    {
        DriverConstants Create();
    }

    internal interface IValidator
    {
        bool Validate(AdapterOptions options);
        ICommand GetFirst();
        ICommand GetSecond();
    }

    internal interface IConverter<TResult>
    {
        TResult Convert(IConnectionSettings settings);
    }

    /// <summary>
    /// The job-level events take only the JobHandle, while OnBegin, OnEnd and OnFailure also name
    /// the IPlugin involved, and OnFailure carries the exception as well.
    /// </summary>
    internal interface ILifecycleListener
    {
        void OnOpen(JobHandle job);
        void OnClose(JobHandle job);
        void OnAbort(JobHandle job);
        void OnBegin(JobHandle job, IPlugin plugin);
        void OnEnd(JobHandle job, IPlugin plugin);
        void OnFailure(JobHandle job, IPlugin plugin, System.Exception error);
    }

    internal interface IExecutor
    {
        void Execute(CacheKey key);
        void Dispatch(QueryField field, ColumnMetadata[] columns);
        void Close();
        void Reset();
        void Cancel(QueryField field);
    }

    internal interface IResultAcceptor
    {
        void Accept(ColumnSpec2 row);
    }

    internal interface IStringStore
    {
        string Lookup(string key);
        void Store(string key, string value);
        void StoreInt(string key, int value);
        void Remove(string key);
        bool Contains(string key);
    }

    /// <summary>
    /// Every getter has a setter that takes the same key parameters followed by the array, so the
    /// pairs line up one to one. GetSchemas and SetSchemas take no key, and GetColumns and
    /// SetColumns take a single name.
    /// </summary>
    internal interface ICatalogProvider
    {
        TypeNameKey[] GetSchemas();
        NamedDescriptor[] GetColumns(string name);
        CacheKey[] GetForeignKeys(string catalog, string schema, string table, string[] columns);
        ModuleDescriptor[] GetTriggers(string catalog, string schema, string table);
        ColumnMetadata[] GetRoutines(string catalog, string schema, string table);
        ScanSettings[] GetConstraints(string catalog, string schema, string table);
        ColumnSpec[] GetChecks(string catalog, string schema, string table);
        IndexDefinition[] GetUsers(string catalog, string schema, string table);
        /// <summary>
        /// Privileges are keyed by an extra int kind beyond catalog, schema and table, and
        /// SetPrivileges takes the same kind.
        /// </summary>
        FieldDefinition[] GetPrivileges(string catalog, string schema, string table, int kind);
        void SetSchemas(TypeNameKey[] schemas);
        void SetColumns(string name, NamedDescriptor[] columns);
        void SetForeignKeys(string catalog, string schema, string table, string[] columns, CacheKey[] keys);
        void SetTriggers(string catalog, string schema, string table, ModuleDescriptor[] triggers);
        void SetRoutines(string catalog, string schema, string table, ColumnMetadata[] routines);
        void SetConstraints(string catalog, string schema, string table, ScanSettings[] constraints);
        void SetChecks(string catalog, string schema, string table, ColumnSpec[] checks);
        void SetUsers(string catalog, string schema, string table, IndexDefinition[] users);
        void SetPrivileges(string catalog, string schema, string table, int kind, FieldDefinition[] privileges);
    }

    /// <summary>
    /// Pairs with IVisitable.Accept in the visitor pattern, with one method per node kind: request,
    /// hint, route and fault.
    /// </summary>
    internal interface IVisitor
    {
        void VisitRequest(QueryField field);
        void VisitHint(IQueryNode node);
        void VisitRoute(ColumnBase column);
        void VisitFault(Expression expression);
    }

    internal interface IVisitable
    {
        void Accept(IVisitor visitor);
    }

    internal interface IFactory
    {
        ColumnMeta Create(ExpressionBase expression);
    }

    internal interface IValueSource
    {
        object GetValue();
    }

    /// <summary>
    /// Declares a getter and a setter for each of four values: a name, a ColumnBinder.RuntimeState,
    /// a ColumnMetadata item and a list of names.
    /// </summary>
    internal interface IRecordHeader
    {
        string GetName();
        ColumnBinder.RuntimeState GetState();
        ColumnMetadata GetItem();
        TypedList<string> GetNames();
        void SetName(string name);
        void SetState(ColumnBinder.RuntimeState state);
        void SetItem(ColumnMetadata item);
        void SetNames(TypedList<string> names);
    }

    internal interface IHasCount
    {
        int GetCount();
    }

    /// <summary>
    /// Every overload takes an int level and a source string first. They differ in payload: plain
    /// text, raw bytes, a byte range given by offset and count, a string list, or an exception. The
    /// Detail and Full forms add detail and extra strings.
    /// </summary>
    internal interface ILogSink
    {
        void LogText(int level, string source, string message);
        void LogDetail(int level, string source, string message, string detail, string extra);
        void LogBytes(int level, string source, byte[] data);
        void LogBytesDetail(int level, string source, byte[] data, string detail, string extra);
        void LogBytesRange(int level, string source, byte[] data, int offset, int count);
        void LogFull(int level, string source, byte[] data, int offset, int count, string detail, string extra);
        void LogList(int level, string source, string message, string[] items);
        void LogListDetail(int level, string source, string message, string[] items, string detail, string extra);
        void LogError(int level, string source, System.Exception error);
    }

    internal interface IStateSink
    {
        void Receive(object state);
        void Apply(ValueWrapper value);
    }

    internal interface INameResolver
    {
        string Resolve(string name);
    }

    internal interface IDelayable
    {
        void Pause(int milliseconds);
    }

    internal interface INotifier
    {
        void Notify(RequestContext3 context, ResponseMessage message);
    }

    internal interface IFieldReader
    {
        bool IsEmpty();
        object ReadValue(DbConnection2 connection, int index);
        string ReadText(DbConnection2 connection);
        ColumnMetadata GetField();
    }

    internal interface IOptionSet
    {
        void SetEnabled(bool enabled);
        bool IsEnabled();
        bool IsReady();
        string Format(string text);
        ColumnDefinition2 Build(ColumnBase column);
        bool Accepts(NameScope scope);
    }

    /// <summary>
    /// Exposes a low and a high bound, with a setter only for the low one, plus a membership test
    /// and three state queries.
    /// </summary>
    internal interface ICounter
    {
        bool Contains(int value);
        int GetLow();
        void SetLow(int value);
        int GetHigh();
        bool IsActive();
        bool IsPaused();
        bool IsDone();
    }

    internal interface IPositioned
    {
        int GetPosition();
    }

    /// <summary>
    /// Split takes the separator and the quote marker as strings rather than chars, so each may be
    /// longer than one character.
    /// </summary>
    internal interface ISplitter
    {
        string[] Split(string text, string separator, string quote);
    }

    internal interface IValueComparer
    {
        bool Compare(object left, object right, AtomKind kind);
    }

    /// <summary>
    /// Rank2222 maps one visitable item to an int; the where clause rejects item types that do not
    /// implement IVisitable at compile time.
    /// </summary>
    internal interface IRanker<TItem> where TItem : IVisitable
    {
        int Rank2222(TItem item);
    }

    internal interface IProvider
    {
        ColumnMetadata GetItem();
        ColumnMeta GetHandle();
    }
}
