/*
 * Declares the contracts the program's components use to reach one another: event callback
 * interfaces for sessions and transfers, a query planning and evaluation model built from plan
 * operators, value nodes and value sequences, metadata caching, a script engine with its items and
 * feeds, and binary, settings, logging and formatting services. Interfaces carry only signatures,
 * so every behavior comes from implementing types; the file fixes names, parameter shapes and
 * inheritance. Several callback interfaces come in pairs where one derives from IProtocolCallback
 * and the other declares the same members plus OnServerKey and OnLog without that base. Types link
 * across interfaces, for example IScriptEngine.Open returns an IScriptItemFeed whose Attach takes
 * an IScriptEngine back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Text;
using System.Transactions;
using System.Windows.Forms;
using System.Linq;
namespace frp240r {
    /// <summary>
    /// Single-member handler contract; IOperationLifecycle derives from it, so any lifecycle
    /// implementation must also supply Handle, which receives both the context and an
    /// OperationResult.
    /// </summary>
    internal interface IOperationHandler {
        void Handle(OperationContext context, OperationResult result);
    }

    /// <summary>
    /// Typed getters for booleans and integers take a caller-chosen fallback, but GetString has
    /// none, so what a string lookup returns for an unknown name is up to the implementer.
    /// TakeSnapshot yields the SettingsSnapshot type that IScriptSourceProvider.Accepts consumes.
    /// </summary>
    internal interface ISettingsStore {
        string GetString(string name);
        bool GetBoolean(string name, bool defaultValue);
        int GetInt32(string name, int defaultValue);
        void SetString(string name, string value);
        SettingsSnapshot TakeSnapshot();
    }

    /// <summary>
    /// Stream events on top of IProtocolCallback; an implementer must also satisfy every member of
    /// that base interface.
    /// </summary>
    internal interface IStreamCallback : IProtocolCallback {
        void OnOpen(string host, int port, string description);
        void OnStatus(int code, string message);
        void OnError(int code, string message);
        void OnClosed(int code);
        /// <summary>
        /// Offset is a long while length is an int, so one call can describe data at a position
        /// beyond 2,147,483,647 bytes but never a chunk longer than int.MaxValue.
        /// </summary>
        void OnData(int channel, long offset, int length, byte[] data);
        void OnEnd(int channel);
    }

    internal interface INodeBinder {
        void Bind(SqlTableReference table, NodeContext context);
    }

    /// <summary>
    /// Pairs an equality test with a merge that produces a new SqlLiteral from two inputs; both
    /// work on SqlLiteral only, which is also the input type of IDataTypeResolver.Resolve.
    /// </summary>
    internal interface ILiteralComparer {
        bool AreEqual(SqlLiteral left, SqlLiteral right);
        SqlLiteral Merge(SqlLiteral left, SqlLiteral right);
    }

    /// <summary>
    /// Declares the same twelve members as IServerSessionCallback except OnServerKey and OnLog,
    /// and, unlike that interface, also derives from IProtocolCallback; an object of one type
    /// cannot be passed where the other is expected.
    /// </summary>
    internal interface IConnectionCallback : IProtocolCallback {
        void OnStatus(int code, string message);
        void OnConnected(string host, int port, string description);
        void OnWarning(int code, string message);
        void OnDisconnected(int code);
        void OnError(int code, string message);
        void OnRedirect(string location, string reason);
        void OnResponse(int code, string status, string headers);
        /// <summary>
        /// Arrays are reference types, so a handler that writes into an element of flags changes
        /// the array the caller still holds and can read after the call returns.
        /// </summary>
        void OnHeader(string header, bool[] flags);
        /// <summary>
        /// Every argument, including trusted, is passed by value, so nothing a handler does to
        /// these parameters reaches the caller.
        /// </summary>
        void OnCertificate(string subject, string issuer, string serialNumber, string fingerprint, string encoded, bool trusted);
        void OnProxy(string host, int port, string user);
        void OnFinished(int code);
        void OnData(int channel, long offset, int length, byte[] data);
    }

    internal interface IDataTypeResolver {
        DataTypeInfo Resolve(SqlLiteral literal);
    }

    /// <summary>
    /// Entry point for the SQL visitor; ISqlVisitor offers one Visit overload per node type.
    /// </summary>
    internal interface ISqlVisitable {
        void Accept(ISqlVisitor visitor);
    }

    /// <summary>
    /// Writes accept a string or an int through SetInt32, but the only read is Get, which returns
    /// string.
    /// </summary>
    internal interface IPropertyStore {
        string Get(string name);
        void Set(string name, string value);
        void SetInt32(string name, int value);
        void Remove(string name);
        bool Contains(string name);
    }

    /// <summary>
    /// Invoke works on runtime object values, while ResolveReturnType works on IFunctionArgument
    /// descriptors that expose a ColumnInfo and a DataTypeInfo instead of values, so the return
    /// type can be resolved before any row exists. The public visibility lets code outside the
    /// assembly supply functions to an IFunctionRegistry.
    /// </summary>
    public interface IScalarFunction {
        object Invoke(FunctionContext context, object[] arguments);
        IFunctionArgument ResolveReturnType(IFunctionArgument[] arguments);
        string GetName();
        int GetMinArguments();
        int GetMaxArguments();
        int GetFlags();
        bool IsDeterministic();
        bool IsAggregate();
        bool IsPushdownSupported();
    }

    /// <summary>
    /// Accepts takes the SettingsSnapshot produced by ISettingsStore.TakeSnapshot; the two getters
    /// hand back separate ScriptSource objects for input and output.
    /// </summary>
    internal interface IScriptSourceProvider {
        bool Accepts(SettingsSnapshot snapshot);
        ScriptSource GetInputSource();
        ScriptSource GetOutputSource();
    }

    /// <summary>
    /// The Visit overload is chosen from the argument's compile-time type, so an Accept
    /// implementation must pass itself with its own static type to reach the matching overload
    /// rather than a base-typed one.
    /// </summary>
    public interface ISqlVisitor {
        void Visit(SqlQuery query);
        void Visit(SqlTableReference table);
        void Visit(SqlExpression expression);
        void Visit(SqlColumnReference column);
        void Visit(SqlFunctionCall function);
    }

    internal interface INameTranslator {
        string Translate(string name);
    }

    /// <summary>
    /// Descriptor handed to IScalarFunction.ResolveReturnType; it carries column and type
    /// information, not a value.
    /// </summary>
    public interface IFunctionArgument {
        ColumnInfo GetColumn();
        DataTypeInfo GetDataType();
    }

    /// <summary>
    /// Every getter has a setter with the same key parameters followed by the array to store,
    /// eleven pairs in all, so an implementation can key each cached array on exactly the arguments
    /// its getter receives.
    /// </summary>
    internal interface IMetadataCache {
        CatalogInfo[] GetCatalogs();
        SchemaInfo[] GetSchemas(string catalog);
        /// <summary>
        /// The key includes the tableTypes array, so two calls with equal catalog, schema and table
        /// but different type lists are distinct lookups.
        /// </summary>
        TableInfo[] GetTables(string catalog, string schema, string table, string[] tableTypes);
        KeyInfo[] GetPrimaryKeys(string catalog, string schema, string table);
        KeyInfo[] GetForeignKeys(string catalog, string schema, string table);
        ColumnInfo[] GetColumns(string catalog, string schema, string table);
        RoutineInfo[] GetProcedures(string catalog, string schema, string procedure);
        RoutineInfo[] GetFunctions(string catalog, string schema, string function);
        IndexInfo[] GetIndexes(string catalog, string schema, string table);
        PrivilegeInfo[] GetPrivileges(string catalog, string schema, string table);
        /// <summary>
        /// The int scope joins the three names as part of the key, matching the scope argument of
        /// SetSpecialColumns.
        /// </summary>
        SpecialColumnInfo[] GetSpecialColumns(string catalog, string schema, string table, int scope);
        void SetCatalogs(CatalogInfo[] catalogs);
        void SetSchemas(string catalog, SchemaInfo[] schemas);
        void SetTables(string catalog, string schema, string table, string[] tableTypes, TableInfo[] tables);
        void SetPrimaryKeys(string catalog, string schema, string table, KeyInfo[] keys);
        void SetForeignKeys(string catalog, string schema, string table, KeyInfo[] keys);
        void SetColumns(string catalog, string schema, string table, ColumnInfo[] columns);
        void SetProcedures(string catalog, string schema, string procedure, RoutineInfo[] procedures);
        void SetFunctions(string catalog, string schema, string function, RoutineInfo[] functions);
        void SetIndexes(string catalog, string schema, string table, IndexInfo[] indexes);
        void SetPrivileges(string catalog, string schema, string table, PrivilegeInfo[] privileges);
        void SetSpecialColumns(string catalog, string schema, string table, int scope, SpecialColumnInfo[] columns);
    }

    /// <summary>
    /// Two lookups keyed by the same four-part column path, one returning a value and one a default
    /// value, both as object.
    /// </summary>
    internal interface IValueLookup {
        object GetValue(string catalog, string schema, string table, string column);
        object GetDefaultValue(string catalog, string schema, string table, string column);
    }

    /// <summary>
    /// Resolve works from a FunctionCall, while Find works from a name, an argument count and a
    /// schema, so overloads sharing a name can be told apart by arity. Register accepts the
    /// IScalarFunction type that both lookups return.
    /// </summary>
    public interface IFunctionRegistry {
        IScalarFunction Resolve(FunctionCall call);
        IScalarFunction Find(string name, int argumentCount, string schema);
        void Register(IScalarFunction function);
        bool CanPushDown(SqlQuery query, FunctionCall call);
    }

    internal interface IProgressReporter {
        void Report(string message, int percent);
    }

    /// <summary>
    /// Base of IShellCallback; its three members reappear with identical signatures in
    /// IAuthPromptCallback, which does not derive from it.
    /// </summary>
    internal interface IAuthCallback {
        /// <summary>
        /// Because accept is an array, a handler can set one of its elements and the caller sees
        /// the new value after the call.
        /// </summary>
        void OnHostKey(string host, byte[] key, string algorithm, string fingerprint, string hash, bool[] accept);
        void OnBanner(string message, string language);
        /// <summary>
        /// Several arrays are passed together; as arrays are references, entries a handler writes
        /// into responses are visible to the caller once the call returns.
        /// </summary>
        void OnKeyboardInteractive(string name, string instruction, string language, int[] echo, string[] prompts, string[] responses, string[] defaults);
    }

    /// <summary>
    /// Update has a whole-array overload and a ranged overload; no member returns a value, so any
    /// digest has to be obtained through the implementing type.
    /// </summary>
    internal interface IHashAlgorithm {
        void Update(byte[] data);
        void Update(byte[] data, int offset, int count);
        void Reset();
        void Complete();
    }

    /// <summary>
    /// Single write method with the buffer, offset and count shape of Stream.Write, so a
    /// Stream-backed implementation can forward the three arguments directly.
    /// </summary>
    internal interface IDataSink {
        void Write(byte[] buffer, int offset, int count);
    }

    /// <summary>
    /// The With methods return IUrlBuilder so calls chain, as in
    /// builder.WithScheme(s).WithHost(h).WithPort(443). Fragment and user info have getters but no
    /// With setter.
    /// </summary>
    public interface IUrlBuilder {
        IUrlBuilder WithScheme(string scheme);
        IUrlBuilder WithHost(string host);
        /// <summary>
        /// The port goes in as a long but GetPort returns a string.
        /// </summary>
        IUrlBuilder WithPort(long port);
        IUrlBuilder WithPath(string path);
        IUrlBuilder WithQuery(string query);
        string GetScheme();
        string GetHost();
        string GetPort();
        string GetPath();
        string GetQuery();
        string GetFragment();
        string GetUserInfo();
        /// <summary>
        /// Writes into a StringBuilder supplied by the caller instead of returning a new string, so
        /// several values can be assembled into one buffer.
        /// </summary>
        void AppendTo(StringBuilder builder);
    }

    internal interface ILogWriter {
        void Write(string message);
    }

    internal interface INotificationListener {
        void Notify(Notification notification);
    }

    /// <summary>
    /// Settings for a bulk load arrive through separate setters for the transaction, query and
    /// columns before Load receives a DataTable; Flush takes no arguments.
    /// </summary>
    internal interface IBulkLoader {
        void SetTransaction(DbTransaction transaction);
        void SetQuery(SqlQuery query);
        void SetColumns(ColumnInfo[] columns);
        string GetTableName();
        void Load(DataTable table);
        void Flush();
    }

    /// <summary>
    /// OnData and OnError both carry an int id, so one listener can tell apart several outstanding
    /// responses; the last flag marks the final chunk for that id.
    /// </summary>
    internal interface IResponseListener {
        void OnStart();
        void OnData(int id, byte[] data, bool last);
        void OnError(int id, Exception error);
    }

    /// <summary>
    /// Credentials are exposed as separate string getters plus two flags, and the interface is
    /// consumed by IAuthenticatingConnector.
    /// </summary>
    internal interface ICredentialSource {
        bool HasCredentials();
        string GetUser();
        string GetPassword();
        bool IsIntegrated();
    }

    internal interface IConnectionSettingsFactory {
        ConnectionSettings Create(DriverContext context, int timeout);
    }

    /// <summary>
    /// WithContext returns IConnector so it can chain straight into Connect, which needs an
    /// IExecutionScope.
    /// </summary>
    internal interface IConnector {
        IConnector WithContext(DriverContext context);
        ConnectionHandle Connect(IExecutionScope scope);
    }

    /// <summary>
    /// Adds four credential operations on top of IConnector, each taking an ICredentialSource;
    /// Authenticate and Login also take a realm and an interactive flag.
    /// </summary>
    internal interface IAuthenticatingConnector : IConnector {
        void Authenticate(ICredentialSource credentials, string realm, SecurityOptions options, bool interactive);
        void Login(ICredentialSource credentials, string realm, bool interactive);
        void Logout(ICredentialSource credentials);
        void Refresh(ICredentialSource credentials);
    }

    /// <summary>
    /// Prepare combines raw SQL text with options, a timeout, ConnectionSettings and the
    /// IExecutionScope that IConnector.Connect also uses.
    /// </summary>
    internal interface IStatementFactory {
        StatementHandle Prepare(string sql, QueryOptions options, int timeout, ConnectionSettings settings, IExecutionScope scope);
    }

    /// <summary>
    /// Public pair of members: GetValue returns the value and IsCreated reports a bool state
    /// without needing to call GetValue.
    /// </summary>
    public interface ILazyValue {
        object GetValue();
        bool IsCreated();
    }

    /// <summary>
    /// Derives from IOperationHandler, so an implementation supplies Handle in addition to Begin,
    /// Execute and End, all of which take an OperationContext.
    /// </summary>
    internal interface IOperationLifecycle : IOperationHandler {
        void Begin(OperationContext context);
        void Execute(OperationContext context, ScriptBlock block);
        void End(OperationContext context);
    }

    /// <summary>
    /// Splits a request into method, content type, URL and body, each computed separately from the
    /// same IScriptItem.
    /// </summary>
    internal interface IRequestFormatter {
        string FormatBody(IScriptItem item, string[] fields);
        string FormatUrl(IScriptItem item);
        string GetContentType();
        string GetMethod();
    }

    /// <summary>
    /// The three Call overloads differ in their second parameter: parallel name and value arrays,
    /// an IScriptItem, or a plain input string.
    /// </summary>
    internal interface IScriptFunctions {
        void Remove(string name);
        void Define(string name, string value, string type);
        string Call(string name, string[] names, string[] values);
        string Call(string name, IScriptItem item, string[] arguments);
        string Call(string name, string input, string[] arguments);
        IScriptItem GetItem(string name);
        void SetItem(string name, IScriptItem item);
    }

    /// <summary>
    /// Write takes ScriptOutput and GetResult returns a string; IOutputLifecycle passes an
    /// IOutputWriter into each of its three methods.
    /// </summary>
    internal interface IOutputWriter {
        void Begin(OperationContext context);
        void Write(ScriptOutput output);
        string GetResult();
    }

    /// <summary>
    /// Five log levels including Verbose; ILogCallback has the same shape with Trace instead of
    /// Verbose, and ITraceListener declares all six plus Start and Stop.
    /// </summary>
    internal interface ITraceLog {
        void Info(string message);
        void Debug(string message);
        void Error(int code, string message);
        void Verbose(string message);
        void Warn(string message);
    }

    internal interface IQueryFormatter {
        string Format(IScriptItem item, string[] fields);
        string GetName();
    }

    /// <summary>
    /// Accepts an exception, a plain message, or a message with a separate detail string.
    /// </summary>
    internal interface IErrorReporter {
        void Report(Exception error);
        void Report(string message);
        void ReportDetail(string message, string detail);
    }

    internal interface IStatusCallback {
        void OnStatus(int code, string message);
        void OnComplete(int code);
    }

    internal interface ILogCallback {
        void Info(string message);
        void Debug(string message);
        void Error(int code, string message);
        void Trace(string message);
        void Warn(string message);
    }

    /// <summary>
    /// Matches IServerSessionCallback except for OnData, whose signature here is a buffer with
    /// offset and count instead of a long offset, length and array.
    /// </summary>
    internal interface ISessionCallback {
        void OnStatus(int code, string message);
        void OnConnected(string host, int port, string description);
        void OnWarning(int code, string message);
        void OnError(int code, string message);
        void OnRedirect(string location, string reason);
        void OnResponse(int code, string status, string headers);
        void OnHeader(string header, bool[] flags);
        void OnCertificate(string subject, string issuer, string serialNumber, string fingerprint, string encoded, bool trusted);
        void OnServerKey(byte[] key, string algorithm, string fingerprint, string hash, bool[] accept);
        void OnLog(string message);
        void OnDisconnected(int code);
        void OnFinished(int code);
        void OnProxy(string host, int port, string user);
        /// <summary>
        /// The parameter order is buffer, offset, count, so an implementation forwarding to a
        /// Stream can pass them unchanged.
        /// </summary>
        void OnData(int channel, byte[] buffer, int offset, int count);
    }

    /// <summary>
    /// Readers for each primitive type in two sets, one with and one without the LittleEndian
    /// suffix; several 8- and 16-bit readers return int rather than a narrower type.
    /// </summary>
    internal interface IBinaryReader {
        bool ReadBoolean();
        int ReadByte();
        int ReadInt16();
        /// <summary>
        /// Returning int leaves room for the full unsigned range 0 through 65535, which a short
        /// could not hold.
        /// </summary>
        int ReadUInt16();
        int ReadInt32();
        long ReadInt64();
        float ReadSingle();
        double ReadDouble();
        /// <summary>
        /// Little-endian puts the least significant byte first, so the bytes 0x01 0x02 read as
        /// 0x0201, which is 513.
        /// </summary>
        int ReadInt16LittleEndian();
        int ReadUInt16LittleEndian();
        int ReadInt32LittleEndian();
        long ReadInt64LittleEndian();
        float ReadSingleLittleEndian();
        double ReadDoubleLittleEndian();
        /// <summary>
        /// Reads a count of raw bytes; ReadString instead takes a length and an Encoding.
        /// </summary>
        byte[] ReadBytes(int count);
        string ReadString(int length, Encoding encoding);
    }

    /// <summary>
    /// Value type, so assigning or passing it copies all six fields, and a default instance has
    /// null strings, a null ClrType and a Size of 0.
    /// </summary>
    internal struct ColumnDescriptor {
        public string Name;
        public string Label;
        public string TypeName;
        public int Size;
        public Type ClrType;
        public string Format;
    }

    /// <summary>
    /// Mirrors IBinaryReader: the same primitives in suffixed and unsuffixed sets; the 16-bit
    /// writers take int, so values up to 65535 can be passed without a cast.
    /// </summary>
    internal interface IBinaryWriter {
        void WriteByte(int value);
        void WriteInt16(int value);
        void WriteUInt16(int value);
        void WriteInt32(int value);
        void WriteInt64(long value);
        void WriteSingle(float value);
        void WriteDouble(double value);
        void WriteInt16LittleEndian(int value);
        void WriteUInt16LittleEndian(int value);
        void WriteInt32LittleEndian(int value);
        void WriteInt64LittleEndian(long value);
        void WriteSingleLittleEndian(float value);
        void WriteDoubleLittleEndian(double value);
        void WriteBytes(byte[] data);
        /// <summary>
        /// Unlike the other writers, WriteString returns an int, and it takes the Encoding used to
        /// produce the bytes.
        /// </summary>
        int WriteString(string value, Encoding encoding);
    }

    internal delegate void OperationCallback(OperationContext context);

    /// <summary>
    /// Exposes named values, items and state, and runs operations either by name or by ScriptSource
    /// through Call, Push, CallAll and Open.
    /// </summary>
    internal interface IScriptEngine {
        IScriptItem GetInput();
        IScriptItem GetOutput();
        IScriptItem GetParameters();
        int GetCount(string name);
        string GetValue(string name);
        string GetValue(string name, int index);
        void SetValue(string name, string value);
        void SetValue(string name, string value, int index);
        void RemoveValue(string name);
        IScriptItem CreateItem();
        void ClearItems();
        void SetVariable(string name, string value);
        string Evaluate(string expression);
        /// <summary>
        /// The named Call overloads add one parameter at a time: input, then an ItemCallback, then
        /// an output item, then an error item, for five shapes in all.
        /// </summary>
        void Call(string operation);
        void Call(string operation, IScriptItem input);
        void Call(string operation, IScriptItem input, ItemCallback callback);
        void Call(string operation, IScriptItem input, ItemCallback callback, IScriptItem output);
        void Call(string operation, IScriptItem input, ItemCallback callback, IScriptItem output, IScriptItem error);
        /// <summary>
        /// Push has the same five parameter shapes as the named Call overloads.
        /// </summary>
        void Push(string operation);
        void Push(string operation, IScriptItem input);
        void Push(string operation, IScriptItem input, ItemCallback callback);
        void Push(string operation, IScriptItem input, ItemCallback callback, IScriptItem output);
        void Push(string operation, IScriptItem input, ItemCallback callback, IScriptItem output, IScriptItem error);
        /// <summary>
        /// CallAll returns an array of items instead of taking a callback.
        /// </summary>
        IScriptItem[] CallAll(string operation, IScriptItem input);
        IScriptItem[] CallAll(string operation, IScriptItem input, IScriptItem output);
        object GetObject(string name);
        /// <summary>
        /// The ScriptSource overloads stop at four shapes; none takes an error item.
        /// </summary>
        void Call(ScriptSource source);
        void Call(ScriptSource source, IScriptItem input);
        void Call(ScriptSource source, IScriptItem input, ItemCallback callback);
        void Call(ScriptSource source, IScriptItem input, ItemCallback callback, IScriptItem output);
        IScriptItem[] CallAll(ScriptSource source, IScriptItem input);
        IScriptItem[] CallAll(ScriptSource source, IScriptItem input, IScriptItem output);
        object GetState(string name);
        void SetState(string name, object value);
        /// <summary>
        /// Open returns an IScriptItemFeed, whose Attach method accepts an IScriptEngine.
        /// </summary>
        IScriptItemFeed Open(ScriptSource source, IScriptItem input);
        IScriptItemFeed Open(string operation, IScriptItem input);
    }

    /// <summary>
    /// Returns bool from a ScriptBlock and an OperationContext, making it usable as a filter over
    /// blocks.
    /// </summary>
    internal delegate bool BlockPredicate(ScriptBlock block, OperationContext context);

    internal interface IScriptRenderer {
        string Render(IScriptEngine engine);
    }

    /// <summary>
    /// Directory events on top of ITransferCallback; IProtocolCallback is also listed, which
    /// ITransferCallback already brings in.
    /// </summary>
    internal interface IDirectoryCallback : ITransferCallback, IProtocolCallback {
        void OnEntry(string path, string name, string type, string owner);
        void OnAttribute(string name, string value);
        void OnFile(string path, string name, string type, long size, string modified, string owner, string group, string permissions, string link, bool isDirectory, bool isHidden);
        void OnLink(string source, string target);
    }

    /// <summary>
    /// Listing ITransferCallback and IProtocolCallback again alongside IDirectoryCallback adds no
    /// members, since IDirectoryCallback already derives from both.
    /// </summary>
    internal interface IRemoteFileCallback : IDirectoryCallback, ITransferCallback, IProtocolCallback {
        void OnConfirm(int code, int option, bool[] accept);
        void OnListEntry(int channel, string path, string name, long size, string modified, string owner, string permissions);
    }

    internal interface ITransferCallback : IProtocolCallback {
        void OnClosed(int code);
        void OnError(int code, string message);
        void OnMessage(string text, string detail);
        void OnResponse(int code, string status, string detail);
        /// <summary>
        /// Transferred and total are long, so sizes beyond 2 GB fit, while percent is an int
        /// computed by the implementer.
        /// </summary>
        void OnProgress(int channel, long transferred, long total, int percent);
        void OnFinished(int code);
        void OnData(int channel, long offset, int length, byte[] data);
    }

    /// <summary>
    /// Shares OnClosed, OnError, OnResponse, OnProgress, OnFinished and OnData with
    /// ITransferCallback but does not derive from it, lacks OnMessage and adds OnStart, OnServerKey
    /// and OnLog.
    /// </summary>
    internal interface IUploadCallback {
        void OnStart(string path, bool append, long size, string mode);
        void OnClosed(int code);
        void OnError(int code, string message);
        void OnResponse(int code, string status, string detail);
        void OnProgress(int channel, long transferred, long total, int percent);
        void OnServerKey(byte[] key, string algorithm, string fingerprint, string hash, bool[] accept);
        void OnLog(string message);
        void OnFinished(int code);
        void OnData(int channel, long offset, int length, byte[] data);
    }

    /// <summary>
    /// Initialize comes with no arguments and Create returns a fresh ITransport.
    /// </summary>
    internal interface ITransportFactory {
        void Initialize();
        ITransport Create();
    }

    /// <summary>
    /// Takes service, host, an input byte array and a mechanism name, and returns a token as bytes.
    /// </summary>
    internal interface ITokenProvider {
        byte[] GetToken(string service, string host, byte[] input, string mechanism);
    }

    /// <summary>
    /// Clone and WithOption return IExecutionScope, while SetCatalog changes the scope in place;
    /// GetOption reads back the ScopeOption.
    /// </summary>
    internal interface IExecutionScope {
        ProviderOptions GetOptions();
        string GetSchema();
        IExecutionScope Clone();
        IExecutionScope WithOption(ScopeOption option);
        bool Supports(IDataProvider provider);
        bool IsReadOnly();
        int GetTimeout();
        void SetCatalog(string catalog);
        string GetCatalog();
        bool IsAutoCommit();
        bool IsCancelled();
        ScopeOption GetOption();
    }

    /// <summary>
    /// GetChannel returns an ISecureChannel, whose Renew in turn returns another ISecureChannel.
    /// </summary>
    internal interface ITransport {
        void Open();
        void Close();
        void Flush();
        string GetAddress();
        ISecureChannel GetChannel();
        bool IsOpen();
        int GetTimeout();
    }

    internal interface ISecureChannel {
        HttpRequestInfo GetRequest();
        string GetProtocol();
        bool IsEncrypted();
        bool IsAuthenticated();
        ISecureChannel Renew();
        void Close();
        bool IsValid();
    }

    /// <summary>
    /// GetColumnMap takes a short type code, a count, a table name and a columns string and returns
    /// an int array.
    /// </summary>
    internal interface IStatementInfo {
        int[] GetColumnMap(short type, int count, string table, string columns);
        int GetParameterIndex(string name);
        bool HasResults();
        void Apply(ConnectionSettings settings);
    }

    /// <summary>
    /// Store and Get take an OperationContext while Invalidate takes a string key.
    /// </summary>
    internal interface IScriptCacheManager {
        void Invalidate(string key);
        void Store(OperationContext context, bool persist);
        ScriptCache Get(OperationContext context);
    }

    internal interface IScriptEventListener {
        void OnEvent(ScriptEvent scriptEvent);
    }

    /// <summary>
    /// Child returns another ICacheScope, so scopes nest by name; Get needs both a key and an int
    /// version.
    /// </summary>
    internal interface ICacheScope {
        ICacheScope Child(string name);
        CacheEntry Get(string key, int version);
    }

    internal interface ICacheWriter {
        void Put(string scope, string key, string value);
        CacheEntry Get(string key, int version);
    }

    /// <summary>
    /// Adds GetStore to ICacheScope, so code holding this type can reach the CacheStore behind the
    /// scope.
    /// </summary>
    internal interface ICacheStoreScope : ICacheScope {
        CacheStore GetStore();
    }

    internal interface ILogFormatter {
        void Format(LogRecord record, LogSink sink);
    }

    /// <summary>
    /// Combines IServerCallback and IServerSessionCallback and adds OnMessage.
    /// </summary>
    internal interface IServerMessageCallback : IServerCallback, IServerSessionCallback {
        void OnMessage(string text, string detail);
    }

    /// <summary>
    /// Request settings, body, raw byte writes and the response text all go through one object;
    /// SetResponse takes a code and status string.
    /// </summary>
    internal interface IHttpClient {
        void SetHeader(string name, string value);
        void AddParameter(string name, string value);
        void Reset();
        void SetResponse(int code, string status);
        bool IsSecure();
        void SetTimeout(int timeout);
        int GetTimeout();
        void SetMethod(string method);
        void SetUrl(string url);
        void SetBody(string body);
        void Write(byte[] buffer, int offset, int count);
        void SetFollowRedirects(bool follow);
        string GetResponse();
    }

    /// <summary>
    /// GetConfig returns IScriptConfig, GetHttpClient returns IHttpClient and GetHeaders returns
    /// IHeaderCollection; Execute runs an operation by name and returns an OperationResult.
    /// </summary>
    internal interface IScriptRuntime {
        string GetName();
        IScriptConfig GetConfig();
        IHttpClient GetHttpClient();
        IHeaderCollection GetHeaders();
        string GetVersion();
        bool IsDebug();
        bool HasProperty(string name);
        string GetProperty(string name);
        object GetObject(string name);
        void SetObject(string name, object value);
        OperationResult Execute(string operation, OperationContext context);
    }

    internal interface IScriptHost {
        ScriptEnvironment GetEnvironment();
        void Run(OperationContext context);
    }

    internal interface IHeaderCollection {
        string[] GetNames();
        string Get(string name);
        void Set(string name, string value);
    }

    /// <summary>
    /// Read-only accessors only; every member is a getter or a query, none takes a value to store.
    /// </summary>
    internal interface IScriptConfig {
        bool IsEnabled();
        bool IsEnabled(string name);
        string GetUrl();
        string[] GetUrls();
        string GetUrl(string name);
        string GetUser();
        string[] GetScopes();
        string GetOption(string name);
        string GetPassword();
        string GetAuthScheme();
        string GetTenant();
        string GetHeader(string name);
        string[] GetHeaderNames();
        int GetTimeout();
        string GetProxyServer();
        string GetProxyUser();
        string GetProxyPassword();
        string[] GetValues(string name);
        string GetClientId();
        SecurityOptions GetSecurityOptions();
        string GetSetting(string name);
        string[] GetSettingNames();
        string[] GetList(string name);
        string GetPath(string name);
        string GetParameter(string name);
        string[] GetTables();
        string[] GetViews();
        string GetClientSecret();
        string GetCallbackUrl();
        string GetLocation();
    }

    /// <summary>
    /// Six parameterless or exception-taking notifications; the two failure events receive the
    /// Exception.
    /// </summary>
    internal interface IConnectionEvents {
        void OnOpening();
        void OnOpened();
        void OnOpenFailed(Exception error);
        void OnCloseFailed(Exception error);
        void OnClosing();
        void OnClosed();
    }

    internal interface IResultSetFactory {
        IResultSet Create(ConnectionSettings settings, IExecutionScope scope, QueryOptions options, int timeout);
    }

    /// <summary>
    /// Matches IMailboxCallback member for member plus OnServerKey and OnLog, without deriving from
    /// IProtocolCallback.
    /// </summary>
    internal interface IMessageStoreCallback {
        void OnClosed(int code);
        void OnStatus(int code, string message);
        void OnConnected(string host, int port, string description);
        void OnError(int code, string message);
        void OnReply(int code, string text, string detail, bool last);
        void OnWarning(int code, string message);
        /// <summary>
        /// accept is an array, so a handler can set an element and the caller reads it afterwards.
        /// </summary>
        void OnAuthenticate(string user, string mechanism, string challenge, string response, bool[] accept);
        void OnMessageInfo(string id, string subject, string from, string to, int size, string date, string flags, string cc, string replyTo, string messageId);
        void OnCommand(int code, string command);
        void OnFolder(string name, string delimiter, string flags, int count, string path);
        void OnIdle();
        void OnServerKey(byte[] key, string algorithm, string fingerprint, string hash, bool[] accept);
        void OnLog(string message);
        void OnHeaders(int index, string id, string subject, string from, string to, string[] headers, string date, long size, bool[] flags);
        void OnRedirect(string location, string reason, bool[] follow);
        void OnEnd();
        void OnData(int index, string id, string part, long offset, int length, byte[] data, bool[] flags);
    }

    /// <summary>
    /// Every method receives both the OperationContext and the IOutputWriter; Process also gets a
    /// ScriptBlock.
    /// </summary>
    internal interface IOutputLifecycle {
        void Begin(OperationContext context, IOutputWriter writer);
        void End(OperationContext context, IOutputWriter writer);
        void Process(OperationContext context, IOutputWriter writer, ScriptBlock block);
    }

    /// <summary>
    /// OpenRead and OpenWrite take a directory path plus a name and a binary flag, whereas Move,
    /// Delete and the rest take a single path.
    /// </summary>
    internal interface IFileSystem {
        Stream OpenRead(string path, string name, bool binary);
        Stream OpenWrite(string path, string name, bool binary);
        void Move(string source, string target);
        void Delete(string path);
        void CreateDirectory(string path);
        string GetFullPath(string path);
        long GetLength(string path);
    }

    internal interface IAuthorizer {
        bool Authorize(AuthRequest request, string resource);
    }

    /// <summary>
    /// Derives from IFileSystem, adding listing, existence checks, renaming, permissions and Upload
    /// from a local path.
    /// </summary>
    internal interface IRemoteFileSystem : IFileSystem {
        void Copy(string path, string source, string target);
        void Rename(string source, string target);
        void SetPermissions(string path, string permissions);
        FileEntry[] List(string path, string pattern, string filter);
        bool Exists(string path, string name);
        string Resolve(string path, string name);
        string GetParent(string path);
        void Upload(string localPath, string remotePath, string mode);
    }

    /// <summary>
    /// Connect takes host, user, password and a secure flag, while SetUser and SetPassword set
    /// those values separately.
    /// </summary>
    internal interface IServerCommands {
        void SetUser(string user);
        void SetPassword(string password);
        void Connect(string host, string user, string password, bool secure);
        void ChangeDirectory(string path);
        void SendCommand(int code, string command);
        void SendLines(string command, string[] lines);
        void MakeDirectory(string path);
        void RemoveDirectory(string path);
        void DeleteFile(string path);
        void RenameFile(string source, string target);
        void Transfer(string source, string target, string mode, bool append);
        void SetOption(string name, string value);
    }

    /// <summary>
    /// Values can be addressed by name or by position, and each name or position can hold several
    /// values selected by index.
    /// </summary>
    internal interface IScriptItem {
        string GetAttribute(string name);
        void SetAttribute(string name, string value);
        string GetValue(string name);
        string GetValue(string name, int index);
        int GetCount(string name);
        string[] GetNames();
        string[] GetValues(string name);
        void AddValue(string name, string value);
        void InsertValue(string name, string value, int index);
        void AddValue(int position, string value);
        void InsertValue(int position, string value, int index);
        void Remove(string name);
        void CopyFrom(IScriptItem item);
        void SetReadOnly(bool readOnly);
        bool IsReadOnly();
        /// <summary>
        /// Attributes travel as a non-generic Hashtable and the ordering as a non-generic
        /// ArrayList, so entries come back as object and need casting.
        /// </summary>
        Hashtable GetAttributes();
        void SetAttributes(Hashtable attributes);
        ArrayList GetOrder();
        void SetOrder(ArrayList order);
        int IndexOf(string name);
        void Rename(string name, string newName);
        void SetValues(string name, ArrayList values);
        string GetValue(int position);
        string GetValue(int position, int index);
        int GetCount(int position);
    }

    /// <summary>
    /// Implements IEnumerable&lt;IScriptItem&gt;, so foreach works over it, and adds paging through
    /// three getter and setter pairs for page size, offset and limit.
    /// </summary>
    internal interface IScriptItemFeed : IEnumerable<IScriptItem>, IEnumerable {
        bool HasMore();
        bool Skip(int count);
        IScriptItem GetCurrent();
        IScriptItem GetNext();
        void Attach(IScriptEngine engine);
        void Close();
        void SetFilter(ScriptBlock block);
        IScriptItem GetLast();
        bool IsClosed();
        int GetPageSize();
        void SetPageSize(int pageSize);
        int GetOffset();
        void SetOffset(int offset);
        int GetLimit();
        void SetLimit(int limit);
    }

    /// <summary>
    /// OnStarted and OnCompleted each have a job-only overload and a job-and-step overload; only
    /// OnFailed carries an Exception.
    /// </summary>
    internal interface IJobListener {
        void OnQueued(Job job);
        void OnStarted(Job job);
        void OnCompleted(Job job);
        void OnStarted(Job job, JobStep step);
        void OnCompleted(Job job, JobStep step);
        void OnFailed(Job job, JobStep step, Exception error);
    }

    /// <summary>
    /// Handler delegates for hierarchy and graph events; each takes one PairEvent or SplitEvent
    /// whose two type arguments name the objects involved.
    /// </summary>
    internal delegate void NodeBranchHandler(PairEvent<HierarchyNode, HierarchyBranch> e);
    internal delegate void LeafRootSplitHandler(SplitEvent<HierarchyLeaf, HierarchyRoot> e);
    internal delegate void NodeRootSplitHandler(SplitEvent<HierarchyNode, HierarchyRoot> e);
    internal delegate void VertexEdgeHandler(PairEvent<GraphVertex, GraphEdge> e);
    internal delegate void BranchMarkerHandler(PairEvent<HierarchyBranch, HierarchyMarker> e);
    internal delegate void LeafKeyHandler(PairEvent<HierarchyLeaf, HierarchyKey> e);
    internal delegate string BranchLabeler(HierarchyBranch branch);
    internal delegate void KeyMarkerHandler(PairEvent<HierarchyKey, HierarchyMarker> e);

    internal interface IRowSink {
        void Add(object row);
        void AddBuffer(RowBuffer buffer);
    }

    /// <summary>
    /// Public; the second Parse overload adds a strict flag to the type and scale parameters, and
    /// the second Format overload adds a format string.
    /// </summary>
    public interface IValueFormatter {
        object Parse(string text, int type, int scale);
        object Parse(string text, int type, int scale, bool strict);
        string Format(object value);
        string Format(object value, string format);
    }

    internal interface ICountSource {
        int GetCount();
    }

    /// <summary>
    /// Analyze returns SqlExpressionInfo for an expression and Supports answers for a
    /// SqlFunctionExpression; Rewrite maps SQL text to SQL text.
    /// </summary>
    internal interface IPushdownPolicy {
        void SetEnabled(bool enabled);
        bool IsEnabled();
        bool IsStrict();
        string Rewrite(string sql);
        SqlExpressionInfo Analyze(SqlExpression expression);
        bool Supports(SqlFunctionExpression function);
    }

    /// <summary>
    /// Four properties expressed as getter and setter pairs: name, ExpressionParser.Mode, column
    /// and aliases.
    /// </summary>
    internal interface IColumnBinding {
        string GetName();
        ExpressionParser.Mode GetMode();
        ColumnInfo GetColumn();
        ItemList<string> GetAliases();
        void SetName(string name);
        void SetMode(ExpressionParser.Mode mode);
        void SetColumn(ColumnInfo column);
        void SetAliases(ItemList<string> aliases);
    }

    internal interface IResultReader {
        bool Read();
        object GetValue(IResultSet resultSet, int ordinal);
        string GetText(IResultSet resultSet);
        ColumnInfo GetColumn();
    }

    /// <summary>
    /// Queue of IValueSequence items that also allows Remove of a specific item, not only Dequeue
    /// from the front.
    /// </summary>
    internal interface ISequenceQueue {
        void Enqueue(IValueSequence sequence);
        void Remove(IValueSequence sequence);
        IValueSequence Dequeue();
        int GetCount();
        void Clear();
    }

    internal interface ISizeProvider {
        int GetSize();
    }

    /// <summary>
    /// Matches ITlsCallback member for member plus OnServerKey and OnLog, without the
    /// IProtocolCallback base.
    /// </summary>
    internal interface IHandshakeCallback {
        void OnStatus(int code, string message);
        void OnConnected(string host, int port, string description);
        void OnData(byte[] data, bool last);
        void OnError(int code, string message);
        void OnWarning(int code, string message);
        void OnReady();
        void OnServerKey(byte[] key, string algorithm, string fingerprint, string hash, bool[] accept);
        void OnLog(string message);
    }

    /// <summary>
    /// Extends IValueNode; WithPosition returns IPositionedValue so the call can chain.
    /// </summary>
    internal interface IPositionedValue : IValueNode {
        IPositionedValue WithPosition(int position);
        int GetPosition();
        bool IsFixed();
    }

    /// <summary>
    /// Visit receives both the visitable target and an item of type TItem, and returns TResult.
    /// </summary>
    internal interface IVisitor<TResult, TItem> {
        TResult Visit(IVisitable<TItem> target, TItem item);
    }

    /// <summary>
    /// Compare follows the IComparer contract of a negative, zero or positive result;
    /// GetEnvironment returns the same IQueryEnvironment type that supplies this comparer through
    /// GetSortComparer.
    /// </summary>
    internal interface ISortKeyComparer : IComparer<SortKey> {
        IQueryEnvironment GetEnvironment();
    }

    /// <summary>
    /// Join takes left and right sequences plus an int kind; SetJoinKind takes the same int form.
    /// </summary>
    internal interface IJoinOperator : IPlanOperator, IPlanElement {
        ItemList<IPlanOperator> Reorder(ItemList<IPlanOperator> operators);
        IValueNode Join(IValueSequence left, IValueSequence right, int kind);
        void AddInput(IValueSequence input, int position);
        ItemList<IValueSequence> GetInputs(IQueryEnvironment environment);
        void SetJoinKind(int kind);
        bool IsOuter();
    }

    internal interface IAliasMap {
        string Resolve(string alias);
        string[] GetAliases();
    }

    /// <summary>
    /// Paired with IChannelCallback, which declares these members plus OnServerKey and OnLog but
    /// lacks the IProtocolCallback base.
    /// </summary>
    internal interface ICommandCallback : IProtocolCallback {
        void OnConnected(string host, int port, string description);
        void OnMessage(string text, string detail);
        void OnResponse(int code, string status, int length);
        void OnError(int code, string message);
        void OnClosed(int code);
        /// <summary>
        /// The trailing last flag lets one data event mark the final chunk, unlike the OnData of
        /// ITransferCallback.
        /// </summary>
        void OnData(int channel, long offset, int length, byte[] data, bool last);
        void OnFinished(int code);
        void OnStatus(int code, string message);
    }

    /// <summary>
    /// Superset of IConnectionCallback's members by OnServerKey and OnLog.
    /// </summary>
    internal interface IServerSessionCallback {
        void OnStatus(int code, string message);
        void OnConnected(string host, int port, string description);
        void OnWarning(int code, string message);
        void OnFinished(int code);
        void OnError(int code, string message);
        void OnRedirect(string location, string reason);
        void OnResponse(int code, string status, string headers);
        void OnHeader(string header, bool[] flags);
        void OnCertificate(string subject, string issuer, string serialNumber, string fingerprint, string encoded, bool trusted);
        void OnServerKey(byte[] key, string algorithm, string fingerprint, string hash, bool[] accept);
        void OnLog(string message);
        void OnDisconnected(int code);
        void OnProxy(string host, int port, string user);
        void OnData(int channel, long offset, int length, byte[] data);
    }

    /// <summary>
    /// Combines IOperand, IPlanOperator, IPlanElement and IValueNode; blocks link outward through
    /// SetOuterBlock and GetOuterBlock and produce children through CreateChild with an
    /// AggregateKind.
    /// </summary>
    internal interface IQueryBlock : IOperand, IPlanOperator, IPlanElement, IValueNode {
        SqlQuery GetQuery();
        void SetQuery(SqlQuery query);
        string GetQueryName();
        SqlLiteral GetLimit();
        SqlLiteral GetOffset();
        bool IsDistinct();
        void SetDepth(int depth);
        int GetDepth();
        void SetColumn(int ordinal, ColumnInfo column);
        void SetSource(IPlanOperator source);
        void SetOuterBlock(IQueryBlock block);
        void SetDistinct(bool distinct);
        IQueryBlock GetOuterBlock();
        IQueryBlock CreateChild(int ordinal, AggregateKind kind);
        int GetChildCount();
        AggregateKind GetAggregateKind();
        ExpressionRewriter SetRewriter(ExpressionRewriter rewriter);
    }

    internal interface ITlsCallback : IProtocolCallback {
        void OnStatus(int code, string message);
        void OnConnected(string host, int port, string description);
        void OnData(byte[] data, bool last);
        void OnError(int code, string message);
        void OnWarning(int code, string message);
        void OnReady();
    }

    /// <summary>
    /// Fields are readonly, so their values cannot change once construction finishes.
    /// </summary>
    internal sealed class TypeMetrics {
        public readonly string Name;
        public readonly int Precision;
        public readonly int Scale;
        public readonly int Size;
        public readonly int Radix;
        public readonly int Flags;
        public readonly bool Nullable;
    }

    /// <summary>
    /// GetByteSize returns long while the other estimates return int.
    /// </summary>
    internal interface ICostEstimates {
        int GetRowCount(string table);
        long GetByteSize(string table);
        int GetPageCount(string table);
        int GetIndexCount(string table);
    }

    internal interface ISequenceProvider {
        ItemList<IValueSequence> GetSequences();
    }

    internal interface ICostSource {
        ICostEstimates GetCostEstimates();
    }

    /// <summary>
    /// Derives from ICostSource; SetStreaming and SetCaching return bool and SetInputs returns a
    /// list of sequences.
    /// </summary>
    internal interface IExecutionNode : ICostSource {
        void SetBounds(int first, int last, int offset, int limit);
        ISequenceProvider GetSequenceProvider();
        int GetId();
        void Prepare(PlanStage stage, int ordinal, ColumnInfo[] columns);
        void SetBuffered(bool buffered);
        void Link(IExecutionNode node);
        bool SetStreaming(bool streaming);
        ItemList<IValueSequence> SetInputs(ItemList<IValueSequence> inputs);
        ItemList<IValueSequence> GetInputs();
        int GetColumnCount();
        ColumnInfo[] GetColumns();
        bool SetCaching(bool caching);
        bool IsBuffered();
        bool IsStreaming();
        void SetSink(IRowSink sink);
        IValueSequence Wrap(IValueSequence sequence);
        void SetQuery(SqlQuery query);
        JoinType GetJoinType();
    }

    /// <summary>
    /// Shares OnConnected, OnClosed, OnStatus, OnError, OnServerKey, OnLog and OnFinished with
    /// IDataCallback, but adds OnMessage and OnResponse and a last flag on OnData.
    /// </summary>
    internal interface IChannelCallback {
        void OnConnected(string host, int port, string description);
        void OnClosed(int code);
        void OnStatus(int code, string message);
        void OnMessage(string text, string detail);
        void OnResponse(int code, string status, int length);
        void OnError(int code, string message);
        void OnServerKey(byte[] key, string algorithm, string fingerprint, string hash, bool[] accept);
        void OnLog(string message);
        void OnFinished(int code);
        void OnData(int channel, long offset, int length, byte[] data, bool last);
    }

    /// <summary>
    /// Two TraceStep overloads accept either an IQueryContext or a SqlTableReference; GetLog
    /// returns the collected text and Clear empties it.
    /// </summary>
    internal interface IExecutionTracer {
        void TraceStart(IQueryContext context, string sql, bool prepared, int timeout);
        void TraceStep(IQueryContext context, string step);
        void TraceRows(IQueryContext context, string step, int rows);
        void TraceStep(SqlTableReference table, string step);
        void TraceMessage(string message);
        void TraceError(Exception error, IResultSet resultSet);
        void TraceWarning(string message, ErrorInfo error);
        void TraceWarning(int code, string message);
        void TracePlan(ExecutionPlan plan, PlanStatistics statistics);
        void TraceEnd(IQueryContext context);
        void Flush();
        string GetLog();
        void Clear();
    }

    /// <summary>
    /// Each converter takes the input as object together with a caller-chosen value of the target
    /// type; ConvertToBytes also takes an Encoding.
    /// </summary>
    public interface IValueConverter {
        string ConvertToString(object value, string defaultValue);
        long ConvertToInt64(object value, long defaultValue);
        int ConvertToInt32(object value, int defaultValue);
        short ConvertToInt16(object value, short defaultValue);
        byte ConvertToByte(object value, byte defaultValue);
        byte[] ConvertToBytes(object value, Encoding encoding, byte[] defaultValue);
        bool ConvertToBoolean(object value, bool defaultValue);
        double ConvertToDouble(object value, double defaultValue);
        float ConvertToSingle(object value, float defaultValue);
        decimal ConvertToDecimal(object value, decimal defaultValue);
        IntervalValue ConvertToInterval(object value, IntervalValue defaultValue);
        object ConvertTo(object value, int type, int scale, object defaultValue);
    }

    internal interface IWarningCollection {
        List<WarningInfo> GetWarnings();
        void Clear();
    }

    internal interface ICellSource {
        object GetCell(int row, int column);
    }

    internal interface IQueryContextSource {
        IQueryContext GetQueryContext();
    }

    /// <summary>
    /// Declares the same signatures as IShellCallback together with IAuthCallback but derives from
    /// neither, so an object implementing one does not satisfy the other.
    /// </summary>
    internal interface IAuthPromptCallback {
        void OnConnected(string host, int port, string description);
        void OnConfirm(string message, int option, bool[] accept);
        void OnKey(string name, byte[] key, bool accepted);
        void OnStatus(string host, int code, string message);
        void OnError(string host, int code, string message);
        void OnLog(string message);
        void OnHostKey(string host, byte[] key, string algorithm, string fingerprint, string hash, bool[] accept);
        void OnKeyboardInteractive(string name, string instruction, string language, int[] echo, string[] prompts, string[] responses, string[] defaults);
        void OnBanner(string message, string language);
    }

    /// <summary>
    /// Extends IQueryContext; GetState returns a map keyed by object whose values are maps keyed by
    /// string.
    /// </summary>
    internal interface IStatementContext : IQueryContext {
        void SetParameters(QueryParameters parameters);
        QueryParameters GetParameters();
        bool IsPrepared();
        void SetQuery(SqlQuery query);
        SqlQuery GetQuery();
        void RegisterTable(string name, ITempTable table);
        ITempTable GetTable(string name);
        IQueryContext GetParent();
        /// <summary>
        /// Two-level map: the outer key is any object and the inner key a string.
        /// </summary>
        KeyedMap<object, KeyedMap<string, object>> GetState();
        void SetLimit(SqlQuery query, SqlLiteral limit);
        SqlLiteral GetLimit(SqlQuery query);
    }

    /// <summary>
    /// Adds SetTarget to the full IQueryBlock surface.
    /// </summary>
    internal interface IUpdateBlock : IQueryBlock, IOperand, IPlanOperator, IPlanElement, IValueNode {
        void SetTarget(SqlQuery query);
    }

    /// <summary>
    /// Extends IDataProvider; CreateContext takes a parent IQueryContext and returns
    /// IStatementContext, the type Execute then consumes.
    /// </summary>
    internal interface ISqlQueryProvider : IDataProvider {
        IExecutionNode CreateNode(SqlTableReference table, IQueryEnvironment environment, SqlQuery query, JoinType joinType);
        IResultSet Execute(IStatementContext context, int timeout, bool prepareOnly);
        DriverContext GetDriverContext();
        ExecutionPlan GetPlan(IQueryContext context);
        IDataProvider GetInner();
        void Release(IQueryContext context);
        PlanBuilder GetPlanBuilder();
        IStatementContext CreateContext(IQueryContext parent, ProviderOptions options, QueryOptions queryOptions, QueryParameters parameters);
    }

    /// <summary>
    /// Accept is generic in TResult, so one visitable accepts visitors with different result types;
    /// Copy returns a new IVisitable of the same item type.
    /// </summary>
    internal interface IVisitable<TItem> {
        void Accept<TResult>(IVisitor<TResult, TItem> visitor);
        IVisitable<TItem> Copy();
    }

    /// <summary>
    /// Derives from IProtocolCallback; IMessageStoreCallback repeats these members and adds
    /// OnServerKey and OnLog.
    /// </summary>
    internal interface IMailboxCallback : IProtocolCallback {
        void OnConnected(string host, int port, string description);
        void OnStatus(int code, string message);
        void OnError(int code, string message);
        void OnIdle();
        void OnWarning(int code, string message);
        void OnCommand(int code, string command);
        void OnMessageInfo(string id, string subject, string from, string to, int size, string date, string flags, string cc, string replyTo, string messageId);
        void OnFolder(string name, string delimiter, string flags, int count, string path);
        void OnRedirect(string location, string reason, bool[] follow);
        void OnAuthenticate(string user, string mechanism, string challenge, string response, bool[] accept);
        void OnEnd();
        void OnClosed(int code);
        void OnHeaders(int index, string id, string subject, string from, string to, string[] headers, string date, long size, bool[] flags);
        void OnData(int index, string id, string part, long offset, int length, byte[] data, bool[] flags);
        void OnReply(int code, string text, string detail, bool last);
    }

    /// <summary>
    /// The only log contract in this file with Start and Stop members.
    /// </summary>
    internal interface ITraceListener {
        void Info(string message);
        void Start();
        void Debug(string message);
        void Error(int code, string message);
        void Warn(string message);
        void Verbose(string message);
        void Stop();
        void Trace(string message);
    }

    /// <summary>
    /// Extends IAuthCallback, so host key, banner and keyboard prompts come with it.
    /// </summary>
    internal interface IShellCallback : IAuthCallback {
        void OnConnected(string host, int port, string description);
        void OnConfirm(string message, int option, bool[] accept);
        void OnKey(string name, byte[] key, bool accepted);
        void OnStatus(string host, int code, string message);
        void OnError(string host, int code, string message);
        void OnLog(string message);
    }

    /// <summary>
    /// Base of IPlanOperator; Contains is overloaded for a single object and for an ItemList of
    /// objects.
    /// </summary>
    internal interface IPlanElement {
        void Attach(object owner);
        bool Contains(object item);
        bool Contains(ItemList<object> items);
    }

    /// <summary>
    /// Nine Is methods classify an operator, and Evaluate and EvaluateFirst turn an input
    /// IValueSequence into an IValueNode.
    /// </summary>
    internal interface IPlanOperator : IPlanElement {
        string GetName();
        IPlanOperator GetParent();
        void Replace(IOperand oldOperand, IOperand newOperand);
        ItemList<IOperand> GetOperands();
        bool IsLeaf();
        bool IsJoin();
        bool IsAggregate();
        bool IsSort();
        bool IsFilter();
        bool IsProjection();
        bool IsUnion();
        bool IsLimit();
        bool IsScan();
        void SetColumnMap(IColumnMap map);
        string GetDescription();
        string GetAlias();
        int GetLevel();
        void SetLevel(int level);
        int GetCost();
        void SetCost(int cost);
        ColumnInfo GetColumn(int source, int ordinal);
        void Bind(IQueryEnvironment environment);
        IValueNode Evaluate(IValueSequence input);
        IValueNode EvaluateFirst(IValueSequence input);
        IPlanOperator[] GetChildren();
        bool IsEquivalent(IPlanOperator other, IQueryEnvironment environment);
        void SetResult(IValueNode result);
        IValueNode GetResult();
        void Reset();
    }

    /// <summary>
    /// Merge takes a raw object next to SetValue, and CompareTo needs an IQueryEnvironment to
    /// compare two nodes.
    /// </summary>
    internal interface IValueNode {
        object GetValue();
        void SetValue(object value);
        void Merge(object value);
        bool IsNull();
        int CompareTo(IValueNode other, IQueryEnvironment environment);
        int GetWidth();
        int GetKind();
    }

    /// <summary>
    /// Extends IResultSet, with columns and rows supplied through separate setters.
    /// </summary>
    internal interface ITempTable : IResultSet {
        void SetColumns(ColumnInfo[] columns);
        void SetRows(ItemList<IValueSequence> rows);
        bool IsLoaded();
        void Reset();
    }

    /// <summary>
    /// GetComparerSource and GetConverter each take a bool choosing case-sensitive or strict
    /// variants.
    /// </summary>
    internal interface IQueryEnvironment {
        IStatementContext GetStatementContext();
        DriverContext GetDriverContext();
        QueryOptions GetOptions();
        int GetTimeout();
        CompilerOptions GetCompilerOptions();
        QueryParameters GetParameters();
        TableDefinition GetTable(string name);
        SqlQuery GetQuery();
        CostModel GetCostModel();
        PlanBuilder GetPlanBuilder();
        ComparerSource GetComparerSource(bool caseSensitive);
        IValueConverter GetConverter(bool strict);
        bool IsCaseSensitive();
        TempStorage GetTempStorage();
        ISortKeyComparer GetSortComparer();
        bool IsReadOnly();
        bool IsCancelled();
        void SetCancelled(bool cancelled);
        void SetVariable(string name, VariableKind kind, VariableValue value);
        bool HasVariable(string name);
        void RemoveVariable(string name);
        bool IsVariableSet(string name);
    }

    /// <summary>
    /// Adds Add, Find, IsEmpty and RemoveAll on top of IMultiMap's Put and Get for ColumnKey to
    /// IColumnGroup.
    /// </summary>
    internal interface IColumnMap : IMultiMap<ColumnKey, IColumnGroup> {
        void Add(ColumnKey key, IColumnGroup group);
        IColumnGroup Find(ColumnKey key);
        bool IsEmpty();
        void RemoveAll(ItemList<ColumnKey> keys);
    }

    /// <summary>
    /// Advance takes a target row plus inclusive and forward flags.
    /// </summary>
    internal interface IRowCursor {
        bool IsOpen();
        IValueSequence GetCurrent();
        bool Advance(IValueSequence row, bool inclusive, bool forward);
        bool IsAtEnd();
    }

    internal interface IMultiMap<TKey, TValue> {
        void Put(TKey key, TValue value);
        TValue Get(TKey key);
        ICollection<TValue> GetValues();
        ICollection<TKey> GetKeys();
        void Clear();
    }

    /// <summary>
    /// Extends IList&lt;IValueNode&gt;, so nodes are reachable by index and by foreach.
    /// </summary>
    internal interface IValueRow : IValueSequence, IList<IValueNode>, ICollection<IValueNode>, IEnumerable<IValueNode>, IEnumerable {
        int CompareTo(IValueRow other, IQueryEnvironment environment);
        IValueRow Copy();
        void CopyFrom(IValueRow other);
    }

    /// <summary>
    /// ICostSource is listed again though IExecutionNode already derives from it.
    /// </summary>
    internal interface ITempTableNode : IExecutionNode, ICostSource {
        void SetTable(ITempTable table);
    }

    /// <summary>
    /// Extends IColumnGroup; GetMembers returns the member sequences as a list.
    /// </summary>
    internal interface IColumnGroupSet : IColumnGroup, IValueSequence, IList<IValueNode>, ICollection<IValueNode>, IEnumerable<IValueNode>, IEnumerable {
        ItemList<IValueSequence> GetMembers();
    }

    /// <summary>
    /// Like IValueRow, an IList&lt;IValueNode&gt;, with a key sequence and a bucket number.
    /// </summary>
    internal interface IHashedRow : IValueSequence, IList<IValueNode>, ICollection<IValueNode>, IEnumerable<IValueNode>, IEnumerable {
        void Reset();
        IValueSequence GetKey();
        void SetKey(IValueSequence key);
        /// <summary>
        /// Declares GetHashCode; any class overriding object.GetHashCode satisfies this member.
        /// </summary>
        int GetHashCode();
        int GetBucket();
    }

    /// <summary>
    /// A list of IValueNode with a ColumnKey and a sort state; the IColumnMap values are of this
    /// type.
    /// </summary>
    internal interface IColumnGroup : IValueSequence, IList<IValueNode>, ICollection<IValueNode>, IEnumerable<IValueNode>, IEnumerable {
        bool IsSorted();
        void Sort();
        ColumnKey GetKey();
    }

    internal interface IQueryBlockList {
        int GetCount();
        void RemoveAt(int index);
        void Add(IQueryBlock block);
        ItemList<IQueryBlock> GetItems();
    }

    /// <summary>
    /// Connection and data events without a base interface; OnData has no last flag.
    /// </summary>
    internal interface IDataCallback {
        void OnConnected(string host, int port, string description);
        void OnClosed(int code);
        void OnStatus(int code, string message);
        void OnError(int code, string message);
        void OnServerKey(byte[] key, string algorithm, string fingerprint, string hash, bool[] accept);
        void OnLog(string message);
        void OnFinished(int code);
        void OnData(int channel, long offset, int length, byte[] data);
    }
}
