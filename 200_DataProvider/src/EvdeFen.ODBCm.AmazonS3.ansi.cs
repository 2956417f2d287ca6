/*
 * Several internal helpers of the provider live here. Two comparers order attribute records by
 * fixed key fields. A metadata proxy wraps each catalog lookup in a named activity logger. A
 * parallel page reader gives read jobs to a worker pool and pulls the pages they produce from a
 * shared paged cache, with worker callbacks reporting completion and failure back to it. A wrapper
 * forwards statement-builder calls to an optional inner builder after authenticating. A schema
 * provider dispatches numbered calls, and an error chain renders its stacked diagnostic entries.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace DataProvider {
/// <summary>
/// Sorts records by Category, then by Name, using culture-sensitive String.CompareTo on the values
/// Lf returns; a null record on either side compares as equal.
/// </summary>
internal class DescriptorComparer : DescriptorList<AttributeCollection2> {
public override Int32 Compare(AttributeCollection2 left, AttributeCollection2 right)
{
String[] keys;
Int32 result,
index;
String leftValue,
rightValue;
Int32 outcome;
if (!((left == null) || (right == null)))
{
String[] names = {
			"Category", 
			"Name"};
keys = names;
result = 0;
try {
// Keys are tried in order and the first nonzero result wins. For example, Category "A" against "A"
// gives 0, so Name decides: "x" against "y" gives a negative result and the loop stops.
for (index = 0; (index < keys.Length); index ++ ){
leftValue = left.Lf(keys[index]);
rightValue = right.Lf(keys[index]);
result = leftValue.CompareTo(rightValue);
if ((result != 0))
{
break;
}
}
}
catch (DetailedException)
{
}
// If Lf throws, result is still 0, because the loop only reaches a later key when every earlier
// comparison was 0. A missing key therefore makes the two records compare equal.
outcome = result;
}
else 
{
outcome = 0;
}
return outcome;
}
/// <summary>
/// Gives the record's Name value, or an empty string when Lf throws a DetailedException.
/// </summary>
protected internal override string GetName(AttributeCollection2 record)
{
String name;
try {
name = record.Lf("Name");
}
catch (DetailedException)
{
name = "";
}
return name;
}
/// <summary>
/// Formats the index into the message with ErrorFactory5.q and throws a DetailedException under the
/// category "SqlException"; this method never returns normally.
/// </summary>
protected internal override void ThrowInvalidIndex(Int32 index)
{
String category = "SqlException",
         format = "Invalid porperty index [{0}].",
         message;
Object[] args = {
		index};
message = ErrorFactory5.q(format, args);
throw new DetailedException(category, message);
}
protected internal override void ThrowInvalidName(String name)
{
String category = "SqlException",
         format = "Invalid property name '{0}'.",
         message;
Object[] args = {
		name};
message = ErrorFactory5.q(format, args);
throw new DetailedException(category, message);
}
/// <summary>
/// The eighteen property keys are assigned once by the static constructor below.
/// </summary>
private static String[] PropertyNames;
static DescriptorComparer(){
String[] names = {
			"Name", 
			"ShortDescription", 
			"Type", 
			"Values", 
			"Default", 
			"Category", 
			"Required", 
			"Value", 
			"IsSessionProperty", 
			"Sensitivity", 
			"PropertyName", 
			"Ordinal", 
			"CatOrdinal", 
			"Hierarchy", 
			"alias", 
			"display", 
			"placeholder", 
			"usercredential"};
PropertyNames = names;
}
}
}

namespace DataProvider {
/// <summary>
/// Every override opens a logger whose name matches its call, records the filter arguments under
/// "db.metadata.*" keys and then delegates to the base class. The finally block disposes the logger
/// whether the base call returns or throws.
/// </summary>
internal class MetadataProxy : DelegatingConnection{
public override ProviderEntry[] GetDatabases()
{
// CreateLogger runs before the try, so the finally block only covers failures in Open, Record or
// the base call.
ActivityLogger logger = WorkerFactory.Instance.CreateLogger(CatalogsLog);
try {
logger.Open();
return base.GetDatabases();
}
finally 
{
if (((logger != null)))
{
logger.Dispose();
}
}
}
public override FieldGroup[] GetSchemas(String catalog)
{
ActivityLogger logger = WorkerFactory.Instance.CreateLogger(SchemasLog);
try {
logger.Open();
logger.Record("db.metadata.catalog", catalog);
return base.GetSchemas(catalog);
}
finally 
{
if (((logger != null)))
{
logger.Dispose();
}
}
}
/// <summary>
/// Only catalog, schema and table are recorded; the types array is passed through without being
/// logged.
/// </summary>
public override ColumnKey[] GetTables(String catalog, String schema, String table, String[] types)
{
ActivityLogger logger = WorkerFactory.Instance.CreateLogger(TablesLog);
try {
logger.Open();
logger.Record("db.metadata.catalog", catalog);
logger.Record("db.metadata.schema", schema);
logger.Record("db.metadata.table", table);
return base.GetTables(catalog, schema, table, types);
}
finally 
{
if (((logger != null)))
{
logger.Dispose();
}
}
}
/// <summary>
/// The column filter is passed to the base call but is not recorded.
/// </summary>
public override ConnectionSettings5[] GetColumns(String catalog, String schema, String table, String column)
{
ActivityLogger logger = WorkerFactory.Instance.CreateLogger(ColumnsLog);
try {
logger.Open();
logger.Record("db.metadata.catalog", catalog);
logger.Record("db.metadata.schema", schema);
logger.Record("db.metadata.table", table);
return base.GetColumns(catalog, schema, table, column);
}
finally 
{
if (((logger != null)))
{
logger.Dispose();
}
}
}
public override SchemaEntry[] GetSequences(String catalog, String schema, String name)
{
ActivityLogger logger = WorkerFactory.Instance.CreateLogger(ProceduresLog);
try {
logger.Open();
logger.Record("db.metadata.catalog", catalog);
logger.Record("db.metadata.schema", schema);
return base.GetSequences(catalog, schema, name);
}
finally 
{
if (((logger != null)))
{
logger.Dispose();
}
}
}
public override ColumnInfo2[] GetConstraints(String catalog, String schema, String procedure)
{
ActivityLogger logger = WorkerFactory.Instance.CreateLogger(ProcedureParamsLog);
try {
logger.Open();
logger.Record("db.metadata.catalog", catalog);
logger.Record("db.metadata.schema", schema);
logger.Record("db.metadata.procedure", procedure);
return base.GetConstraints(catalog, schema, procedure);
}
finally 
{
if (((logger != null)))
{
logger.Dispose();
}
}
}
public override ConnectionDescriptor[] GetIndexes(String catalog, String schema, String table)
{
ActivityLogger logger = WorkerFactory.Instance.CreateLogger(PrimaryKeysLog);
try {
logger.Open();
logger.Record("db.metadata.catalog", catalog);
logger.Record("db.metadata.schema", schema);
logger.Record("db.metadata.table", table);
return base.GetIndexes(catalog, schema, table);
}
finally 
{
if (((logger != null)))
{
logger.Dispose();
}
}
}
public override ColumnDescriptor3[] GetProcedures(String catalog, String schema, String table, Int32 flags)
{
ActivityLogger logger = WorkerFactory.Instance.CreateLogger(ForeignKeysLog);
try {
logger.Open();
logger.Record("db.metadata.catalog", catalog);
logger.Record("db.metadata.schema", schema);
logger.Record("db.metadata.table", table);
return base.GetProcedures(catalog, schema, table, flags);
}
finally 
{
if (((logger != null)))
{
logger.Dispose();
}
}
}
public override SchemaEntry[] GetTriggers(String catalog, String schema, String function)
{
ActivityLogger logger = WorkerFactory.Instance.CreateLogger(FunctionsLog);
try {
logger.Open();
logger.Record("db.metadata.catalog", catalog);
logger.Record("db.metadata.schema", schema);
logger.Record("db.metadata.function", function);
return base.GetTriggers(catalog, schema, function);
}
finally 
{
if (((logger != null)))
{
logger.Dispose();
}
}
}
public override ColumnInfo2[] GetUniqueKeys(String catalog, String schema, String function)
{
ActivityLogger logger = WorkerFactory.Instance.CreateLogger(FunctionParamsLog);
try {
logger.Open();
logger.Record("db.metadata.catalog", catalog);
logger.Record("db.metadata.schema", schema);
logger.Record("db.metadata.function", function);
return base.GetUniqueKeys(catalog, schema, function);
}
finally 
{
if (((logger != null)))
{
logger.Dispose();
}
}
}
/// <summary>
/// The static constructor builds each name once by appending a suffix to
/// S3Constants.S3ProviderName, such as the provider name plus ".metadata.tables".
/// </summary>
internal static readonly string CatalogsLog;
internal static readonly string SchemasLog;
internal static readonly string TablesLog;
internal static readonly string ColumnsLog;
internal static readonly string ProceduresLog;
internal static readonly string ProcedureParamsLog;
internal static readonly string PrimaryKeysLog;
internal static readonly string ForeignKeysLog;
internal static readonly string FunctionsLog;
internal static readonly string FunctionParamsLog;
static MetadataProxy(){
CatalogsLog = (S3Constants.S3ProviderName + ".metadata.catalogs");
SchemasLog = (S3Constants.S3ProviderName + ".metadata.schemas");
TablesLog = (S3Constants.S3ProviderName + ".metadata.tables");
ColumnsLog = (S3Constants.S3ProviderName + ".metadata.columns");
ProceduresLog = (S3Constants.S3ProviderName + ".metadata.procedures");
ProcedureParamsLog = (S3Constants.S3ProviderName + ".metadata.procedureparams");
PrimaryKeysLog = (S3Constants.S3ProviderName + ".metadata.primarykeys");
ForeignKeysLog = (S3Constants.S3ProviderName + ".metadata.foreignkeys");
FunctionsLog = (S3Constants.S3ProviderName + ".metadata.functions");
FunctionParamsLog = (S3Constants.S3ProviderName + ".metadata.functionparams");
}
}
}



namespace DataProvider {
internal partial class ParallelPageReader : PageProviderBase, ISessionLog{
/// <summary>
/// Returns false before reading has started (no pool) and rethrows any failure a worker stored.
/// Otherwise it polls the page cache until a page arrives, or until every job has completed and no
/// page remains.
/// </summary>
public override Boolean WaitForNextRows()
{
Int32 pageNumber;
Boolean allDone;
Int64 startTicks;
Boolean completed,
hasRows;
if ((workerPool == null))
{
hasRows = false;
}
else 
{
if ((failure != null))
{
throw failure;
}
else 
{
allDone = false;
if ((Logger != null))
{
pageNumber = pageCache.CurrentPageIndex();
// These values are only logged. For example, page 120 with a buffer size of 50 gives slot 20 in
// round 2.
Int32 slot = pageNumber % pageBufferSize;
Int32 round = pageNumber / pageBufferSize;
Logger.WriteLog(2, LogEntry.ExecPageLog, "[Read] prepare read page [{0}, {1}/{2}].)", new object[] { pageNumber, slot, round });
}
// One start time is taken per call and passed to every FetchPage attempt in the loop below.
startTicks = Clock.r();
while (true)
{
// Completion is read before the fetch, so pages stored by the last job are still read.
// completedJobs is incremented with Interlocked from worker threads.
completed = ((Volatile.Read(ref completedJobs) == jobs.Length()));
CachedRows = pageCache.FetchPage(startTicks);
if ((CachedRows == null))
{
if (completed)
{
Logger.WriteLog(2, LogEntry.SqlTranscriptLog, "All the query job completed. Jobs count [{0}]", new object[] { jobs.Length() });
allDone = true;
break;
}
lock (PendingNames)
{
ThreadHelper.U(PendingNames, 20);
}
}
if ((CachedRows != null))
{
// rowsRead counts every row handed out across all pages, and GetToken converts this running total
// into its token.
rowsRead += CachedRows.Length();
break;
}
}
if ((CachedRows == null))
{
if (allDone)
{
// The pool is shut down here only when all jobs are done and nothing is left to read; Close also
// shuts it down.
workerPool.Shutdown();
}
hasRows = false;
}
else 
{
hasRows = true;
}
}
}
return hasRows;
}
public override String GetToken()
{
String token = StringUtil.vx(rowsRead);
return token;
}
/// <summary>
/// The first call starts reading, which also loads CachedRows from the loader's first query. When
/// jobs exist, later calls return whatever page WaitForNextRows last set. When there are no jobs,
/// workerPool stays null and each call runs StartReading again.
/// </summary>
protected internal override RecordList2<AttributeCollection2> FetchBatch()
{
if ((workerPool == null))
{
StartReading();
}
return CachedRows;
}
/// <summary>
/// Copies the state parameters, sets "rows@next" to the given text and queues a ReadJob for it. Any
/// exception goes into failure, and WaitForNextRows rethrows it only after a pool exists.
/// </summary>
public override void SetCommandText(String text)
{
try {
AttributeCollection2 parameters = StateStore.OQ();
StringUtil.Uk(StateStore.OR(), parameters, false);
parameters.XP("rows@next", text);
ReadJob job = new ReadJob(text, parameters);
Enqueue(job);
}
catch (Exception ex)
{
failure = ex;
}
}
/// <summary>
/// Creates the job list on first use. Only jobs already in the list when StartReading runs are
/// passed to the worker pool, but the completion check compares against the list's current length.
/// </summary>
public void Enqueue(ReadJob job)
{
if ((jobs == null))
{
jobs = new RecordList2<IErrorSink>();
}
jobs.Add(job);
}
/// <summary>
/// Both fields are set to null, so a second call does nothing and WaitForNextRows then returns
/// false.
/// </summary>
public override void Close()
{
if ((workerPool != null))
{
workerPool.Shutdown();
workerPool = null;
}
if ((pageCache != null))
{
pageCache.ClearValue();
pageCache = null;
Logger.WriteLog(2, LogEntry.SqlMessageLog, "Parallel page provider closed.", new object[0]);
}
}
/// <summary>
/// Sets Timestamp only if it is still 0, runs the first query through the loader, and builds the
/// pool and page cache only when jobs were queued.
/// </summary>
private void StartReading()
{
IEntryLoader loader;
Int32 parallelLevel,
pageMode;
ICacheEntry stateCache;
SelectStatement select;
if ((Timestamp == 0))
{
Timestamp = Clock.r();
}
loader = Connection.W(StateStore, Owner, Parameters);
ValidateResults(Logger, loader);
CachedRows = loader.ExecuteQueryWithRetry();
if ((jobs != null))
{
// Falls back to 50 when PageBufferSize is not set. ParallelLevel falls back to the integer
// setting, and that in turn falls back to 2.
pageBufferSize = StringUtil.tk(Logger.GetConnectionOption("PageBufferSize"), 50);
parallelLevel = StringUtil.tk(Logger.GetConnectionOption("ParallelLevel"), Logger.GetIntSetting(ConnectionOption.ParallelLevel, 2));
pageMode = 2;
stateCache = (ICacheEntry)StateStore.Lk("statestore");
select = Statement.r().d();
if ((select != null))
{
if ((select.tu().E() > 0))
{
// pageMode is 1 when select.tu().E() is positive, and 2 otherwise, including when there is no
// select.
pageMode = 1;
}
}
workerPool = new WorkerPool(this, parallelLevel);
pageCache = new PagedCache<AttributeCollection2>(pageBufferSize, pageMode, Logger);
// The page cache is stored in the same state object that OnQueued hands to each executor under
// "statestore", so executors can reach it through ChunkBufferKey.
stateCache.Store(ChunkBufferKey, pageCache);
Int32 index;
for (index = 0; (index < jobs.Length()); index ++ ){
workerPool.Enqueue(jobs.GetAt(index));
}
}
}
/// <summary>
/// Builds a ReadContext for each queued item by copying this reader's settings. Each executor also
/// gets the state store and this reader as "pageprovider". If a DetailedException occurs, it is
/// stored in failure, and the context is attached to the holder anyway.
/// </summary>
public void OnQueued(IValueHolder holder)
{
ReadContext context = new ReadContext();
context.Owner = Owner;
context.Statement = Statement;
context.Logger = Logger;
context.Mode = Mode;
context.Settings = requestSettings;
context.Access = AccessMode.Read;
context.Provider = Connection.W();
try {
ExecutionRequest request = new ExecutionRequest(Command, context.Statement, context.Logger, context.Mode, context.Owner, context.Settings, context.Access, null);
context.Executor = context.Provider.Y(request, (IErrorSink)null);
context.Executor.XD("statestore", StateStore.Lk("statestore"));
context.Executor.XD("pageprovider", this);
}
catch (DetailedException ex)
{
failure = ex;
}
holder.SetState(context);
}
public void OnStarted(IValueHolder holder)
{
}
public void OnFinished(IValueHolder holder)
{
}
/// <summary>
/// Only ReadJob instances are handled; other job types pass through unchanged.
/// </summary>
public void OnStarted(IValueHolder holder, IErrorSink job)
{
if ((job is ReadJob))
{
((ReadJob)job).U(Logger);
}
}
/// <summary>
/// The Interlocked increment pairs with the Volatile.Read in WaitForNextRows. When the count
/// reaches jobs.Length(), reading is treated as complete.
/// </summary>
public void OnFinished(IValueHolder holder, IErrorSink job)
{
Logger.WriteLog(2, LogEntry.SqlMessageLog, "Job [{0}] completed.", new object[] { job.GetJobName() });
Interlocked.Increment(ref completedJobs);
}
/// <summary>
/// Only the most recent failure is kept, and the next WaitForNextRows call rethrows it.
/// </summary>
public void OnFailed(IValueHolder holder, IErrorSink job, Exception error)
{
failure = error;
}
static ParallelPageReader()
{
// This key is where StartReading stores the page cache in the state cache.
ChunkBufferKey = "chunkbuffer";
}
internal sealed partial class ReadContext
{
public ReadContext()
{
}
}
}
}



namespace DataProvider {
internal sealed partial class DelegatingWrapper : OAuthTokenManager,IStatementBuilder{
/// <summary>
/// Methods that return a value throw "Feature is not supported." when Inner is null, while void
/// methods such as SetAutoCommit quietly do nothing in that case.
/// </summary>
public Boolean IsRoot()
{
Boolean result;
if ((Inner != null))
{
result = Inner.IsRoot();
}
else 
{
throw new DetailedException("", ErrorFactory5.q("Feature is not supported.", new object[0]));
}
return result;
}
public void SetAutoCommit(Boolean enabled)
{
if ((Inner != null))
{
Inner.SetAutoCommit(enabled);
}
}
public void BeginTransaction()
{
if ((Inner != null))
{
Inner.BeginTransaction();
}
}
public void Commit()
{
if ((Inner != null))
{
Inner.Commit();
}
}
public void Rollback()
{
if ((Inner != null))
{
Inner.Rollback();
}
}
/// <summary>
/// May return null; callers must check before using the result.
/// </summary>
public IStatementBuilder GetInner()
{
IStatementBuilder result;
result = Inner;
return result;
}
public Int32 GetTransactionDepth()
{
if ((Inner != null))
{
return Inner.GetTransactionDepth();
}
throw new DetailedException("", ErrorFactory5.q("Feature is not supported.", new object[0]));
}
public void SetTimeout(Int32 seconds)
{
if ((Inner != null))
{
Inner.SetTimeout(seconds);
}
}
public void Attach(EvdeFenStatement statement)
{
if ((Inner != null))
{
Inner.Attach(statement);
}
}
/// <summary>
/// Has an empty body.
/// </summary>
public void Reset3()
{
}
public ProviderEntry[] GetDatabases()
{
ProviderEntry[] result;
if ((Inner != null))
{
result = Inner.GetDatabases();
}
else 
{
throw new DetailedException("", ErrorFactory5.q("Feature is not supported.", new object[0]));
}
return result;
}
public FieldGroup[] GetSchemas(String catalog)
{
FieldGroup[] result;
if ((Inner != null))
{
result = Inner.GetSchemas(catalog);
}
else 
{
throw new DetailedException("", ErrorFactory5.q("Feature is not supported.", new object[0]));
}
return result;
}
public ColumnKey[] GetTables(String catalog, String schema, String table, String[] types)
{
ColumnKey[] result;
if ((Inner != null))
{
result = Inner.GetTables(catalog, schema, table, types);
}
else 
{
throw new DetailedException("", ErrorFactory5.q("Feature is not supported.", new object[0]));
}
return result;
}
public ConnectionSettings5[] GetColumns(String catalog, String schema, String table, String column)
{
ConnectionSettings5[] result;
if ((Inner != null))
{
result = Inner.GetColumns(catalog, schema, table, column);
}
else 
{
throw new DetailedException("", ErrorFactory5.q("Feature is not supported.", new object[0]));
}
return result;
}
public ConnectionDescriptor[] GetIndexes(String catalog, String schema, String table)
{
ConnectionDescriptor[] result;
if ((Inner != null))
{
result = Inner.GetIndexes(catalog, schema, table);
}
else 
{
throw new DetailedException("", ErrorFactory5.q("Feature is not supported.", new object[0]));
}
return result;
}
public ColumnDescriptor3[] GetProcedures(String catalog, String schema, String table, Int32 flags)
{
ColumnDescriptor3[] result;
if ((Inner != null))
{
result = Inner.GetProcedures(catalog, schema, table, flags);
}
else 
{
throw new DetailedException("", ErrorFactory5.q("Feature is not supported.", new object[0]));
}
return result;
}
public ParameterDescriptor[] GetKeys(String catalog, String schema, String table)
{
ParameterDescriptor[] result;
if ((Inner != null))
{
result = Inner.GetKeys(catalog, schema, table);
}
else 
{
throw new DetailedException("", ErrorFactory5.q("Feature is not supported.", new object[0]));
}
return result;
}
public SchemaEntry[] GetSequences(String catalog, String schema, String name)
{
SchemaEntry[] result;
if ((Inner != null))
{
result = Inner.GetSequences(catalog, schema, name);
}
else 
{
throw new DetailedException("", ErrorFactory5.q("Feature is not supported.", new object[0]));
}
return result;
}
public ColumnInfo2[] GetConstraints(String catalog, String schema, String name)
{
ColumnInfo2[] result;
if ((Inner != null))
{
result = Inner.GetConstraints(catalog, schema, name);
}
else 
{
throw new DetailedException("", ErrorFactory5.q("Feature is not supported.", new object[0]));
}
return result;
}
public SchemaEntry[] GetTriggers(String catalog, String schema, String name)
{
SchemaEntry[] result;
if ((Inner != null))
{
result = Inner.GetTriggers(catalog, schema, name);
}
else 
{
throw new DetailedException("", ErrorFactory5.q("Feature is not supported.", new object[0]));
}
return result;
}
public ColumnInfo2[] GetUniqueKeys(String catalog, String schema, String name)
{
ColumnInfo2[] result;
if ((Inner != null))
{
result = Inner.GetUniqueKeys(catalog, schema, name);
}
else 
{
throw new DetailedException("", ErrorFactory5.q("Feature is not supported.", new object[0]));
}
return result;
}
public EvdeFenStatement CreateTableHandle(NamedItem item)
{
EvdeFenStatement result;
if ((Inner != null))
{
result = Inner.CreateTableHandle(item);
}
else 
{
throw new DetailedException("", ErrorFactory5.q("Feature is not supported.", new object[0]));
}
return result;
}
public DescriptorSet BeginScope(EvdeFenStatement statement)
{
DescriptorSet result;
if ((Inner != null))
{
result = Inner.BeginScope(statement);
}
else 
{
throw new DetailedException("", ErrorFactory5.q("Feature is not supported.", new object[0]));
}
return result;
}
public ResultSet CreateTable(EvdeFenStatement statement, TypedValueList values, Int32 count)
{
ResultSet result;
if ((Inner != null))
{
result = Inner.CreateTable(statement, values, count);
}
else 
{
throw new DetailedException("", ErrorFactory5.q("Feature is not supported.", new object[0]));
}
return result;
}
/// <summary>
/// Set only while Open is retrying itself, which limits each outer Open to one retry.
/// </summary>
private bool openRetrying;
/// <summary>
/// Authenticates for read access before opening the inner builder, and does so even when Inner is
/// null.
/// </summary>
public void Open()
{
AuthenticateWithMode(AccessMode.Read);
try {
if ((Inner != null))
{
Inner.Open();
}
}
catch (DetailedException ex)
{
// A retry happens only when StringUtil.CU matches the error against ConnectorException,
// GetInitiateOAuthMode() is nonzero and no retry is already running. In every other case the
// original exception is rethrown with its stack intact.
if ((StringUtil.CU(ex, typeof(ConnectorException)) && (GetInitiateOAuthMode() != 0) && !openRetrying))
{
// Setting "oauthexpiresin" to "1" marks the current token as about to expire. The recursive Open
// then authenticates again before it retries the inner Open once; if that fails again, the error
// is thrown.
Connection.SetConnectionProperty("oauthexpiresin", "1");
openRetrying = true;
try {
Open();
}
finally {
// The flag is cleared even when the retry throws, so a later Open can retry again.
openRetrying = false;
}
}
else 
{
throw ;
}
}
}
/// <summary>
/// Authenticate runs first and always, while the inner Initialize runs only when Inner exists.
/// </summary>
public void Initialize()
{
Authenticate();
if ((Inner != null))
{
Inner.Initialize();
}
}
public void Close()
{
if ((Inner != null))
{
Inner.Close();
}
}
}
}



namespace DataProvider {
internal class SchemaProvider2 : MethodDispatcher, SchemaBase{
/// <summary>
/// Never throws: a non-List result or any exception gives an empty list. When can is set, the
/// exception is also logged as a level-3 warning.
/// </summary>
public RecordList2<String> ListSchemas()
{
Object result;
System.Collections.Generic.List<String> names;
RecordList2<String> schemas;
try {
EnsureInitialized();
result = K(0, new object[0]);
if ((result is System.Collections.Generic.List<String>))
{
names = (System.Collections.Generic.List<String>)result;
schemas = new RecordList2<String>(names);
}
else 
{
schemas = new RecordList2<String>();
}
}
catch (Exception ex)
{
if ((can != null))
{
can.a(3, LogEntry.MetaSchemaLog.WithMessage("ListSchemas"), LocalizedMessages2.Format("Warning: {0}", new object[] { StringUtil.xB(ex) }), new object[0]);
}
schemas = new RecordList2<String>();
}
return schemas;
}
/// <summary>
/// Any failure gives null, including a cast failure when K returns something other than a String.
/// </summary>
public String GetSchema(String name)
{
String schema;
try {
EnsureInitialized();
schema = (String)K(1, new object[] { name });
}
catch (Exception ex)
{
if ((can != null))
{
can.a(3, LogEntry.MetaSchemaLog.WithMessage("GetSchema"), LocalizedMessages2.Format("Warning: {0}", new object[] { StringUtil.xB(ex) }), new object[0]);
}
schema = null;
}
return schema;
}
/// <summary>
/// Uses double-checked locking on c. P is set before the F calls, so setup runs at most once even
/// if one of those calls throws.
/// </summary>
private void EnsureInitialized()
{
if (P)
{
return ;
}
lock (c)
{
if (P)
{
return ;
}
P = true;
// Slot 0 ("listSchemas", no parameters) and slot 1 ("getSchema", one String) are the slot numbers
// that ListSchemas and GetSchema pass to K.
F(0, "listSchemas", new Type[0]);
F(1, "getSchema", new Type[] { typeof(String) });
}
}
}
}



namespace DataProvider {
/// <summary>
/// Works the same way as DescriptorComparer but orders records by ColumnName alone. Null records,
/// and records where Lf throws, compare as equal.
/// </summary>
internal class ColumnNameComparer : DescriptorList<AttributeCollection2> {
public override Int32 Compare(AttributeCollection2 left, AttributeCollection2 right)
{
String[] keys;
Int32 result,
index;
String leftValue,
rightValue;
Int32 outcome;
if (!((left == null) || (right == null)))
{
String[] names = {
			"ColumnName"};
keys = names;
result = 0;
try {
for (index = 0; (index < keys.Length); index ++ ){
leftValue = left.Lf(keys[index]);
rightValue = right.Lf(keys[index]);
result = leftValue.CompareTo(rightValue);
if ((result != 0))
{
break;
}
}
}
catch (DetailedException)
{
}
outcome = result;
}
else 
{
outcome = 0;
}
return outcome;
}
protected internal override string GetName(AttributeCollection2 record)
{
String name;
try {
// Gives the ColumnName value, or an empty string when Lf throws a DetailedException.
name = record.Lf("ColumnName");
}
catch (DetailedException)
{
name = "";
}
return name;
}
}
}



namespace DataProvider {
internal partial class ErrorChain : DetailedException{
/// <summary>
/// Returns the entry at Length() - 1, which is the newest entry and the one Render prints first.
/// </summary>
public DiagnosticMessage GetLastEntry()
{
DiagnosticMessage entry;
entry = entries.GetAt(((entries.Length() - 1)));
return entry;
}
/// <summary>
/// Writes the full rendered chain at level 1, but only when logger is not null and logger.bf(1,
/// entry) returns true.
/// </summary>
public void LogTo(Logger logger, IStringBuilderChain entry)
{
if (((logger == null) || (!logger.bf(1, entry))))
{
return ;
}
logger.a(1, entry, Render(false), new object[0]);
}
/// <summary>
/// With lastOnly set, writes only the newest entry with flag false. Otherwise it walks from newest
/// to oldest with flag true and puts CRLF before every entry except the first. For example, three
/// entries are written as 2, CRLF, 1, CRLF, 0.
/// </summary>
public String Render(Boolean lastOnly)
{
SqlBuilder builder = new SqlBuilder();
Int32 index;
String text;
if (lastOnly)
{
GetLastEntry().WriteTo(builder, false);
}
else 
{
for (index = ((entries.Length() - 1)); (index >= 0); index -- ){
if ((index < (entries.Length() - 1)))
{
builder.NM("\r\n");
}
entries.GetAt(index).WriteTo(builder, true);
}
}
text = builder.ToString();
return text;
}
/// <summary>
/// Shows only the newest entry; LogTo uses Render(false) to output the whole chain.
/// </summary>
public override String ToString()
{
String text = Render(true);
return text;
}
}
}
