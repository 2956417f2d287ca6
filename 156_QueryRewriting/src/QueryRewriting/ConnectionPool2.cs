/*
 * Hands out connections for a connection string plus options. When the merged options turn pooling
 * on, one ConnectionPool3 per pool key is created and cached in a static map shared by the
 * singleton. Otherwise a new ProviderConnection is built, configured and opened on every call.
 * ApplyQueryResult hands a connection back to its pool or closes it. RunQueryByName and ResetQuery
 * shut pools down. A factory set through SetFactory reaches only pools and connections created
 * after the call.
 */
namespace QueryRewriting {
internal  class ConnectionPool2 : IQueryRunner {
private static readonly System.String PoolingKey = "useconnectionpooling";
private static readonly ConnectionPool2 instance = new ConnectionPool2();
private static readonly System.Object syncRoot = new System.Object();
/// <summary>
/// The map is replaced by a filled copy when a pool is added, so the unlocked lookup in
/// CreateOrGetConnection reads a map that is not mid-insert.
/// </summary>
private static PropertyDictionary<System.String, ConnectionPool3> pools = new PropertyDictionary<System.String, ConnectionPool3>();
private ILogEventWriter tracer;
public static ConnectionPool2 GetInstance() {
ConnectionPool2 result = instance;
return result;
}
public static ConnectionPool2 SetFactory(IItemStore2 store) {
lock (syncRoot) {
instance.factory = store;
}
ConnectionPool2 result = instance;
return result;
}
public ConnectionPool3 FindEntry(System.String key) {
// A null key or an unknown key gives null instead of throwing.
ConnectionPool3 result = key == null || !pools.ContainsKey(key) ? null : pools.Y(key);
return result;
}
public IConnectionHost RunQuery(System.String name, System.String connectionString) {
IConnectionHost result = this.RunQueryWithOptions(name, connectionString, null);
return result;
}
public IConnectionHost RunQueryWithOptions(System.String name, System.String connectionString, FPS options) {
IConnectionHost result = CreateOrGetConnection(name, connectionString, options, null);
return result;
}
public IConnectionHost CreateOrGetConnection(System.String name, System.String connectionString, FPS options, FPS settings) {
System.String poolKey = BuildPoolKey(connectionString, options);
ConnectionPool3 pool = null;
// Fast path without the lock, then a second check under syncRoot so two callers racing on a new
// key build only one pool.
if (pools.ContainsKey(poolKey)) {
pool = pools.Y(poolKey);
}
 else {
lock (syncRoot) {
if (pools.ContainsKey(poolKey)) {
pool = pools.Y(poolKey);
}
 else {
FPS merged = ParseConnectionString(connectionString);
merged = MergeOptions(merged, options);
// Pooling is decided by the useconnectionpooling entry of the merged options; when it is off,
// nothing is cached and pool stays null.
System.Boolean pooling = StringUtil2.uD((System.String)merged.S(PoolingKey), false);
if (pooling) {
pool = new ConnectionPool3(name, poolKey, connectionString, merged);
if (factory != null) {
pool.SetConnectionFactory(factory);
}
if (this.tracer != null) {
pool.SetTracer(this.tracer);
}
PropertyDictionary<System.String, ConnectionPool3> copy = new PropertyDictionary<System.String, ConnectionPool3>();
Cursor keys = pools.G();
while (keys.xi()) {
System.String key = (System.String)keys.xC();
copy.W(key, pools.Y(key));
}
copy.W(poolKey, pool);
pools = copy;
// Initialize runs inside the lock, after the pool is already published in the map.
pool.Initialize();
}
}
}
}
IIndexWriter logSink = null;
// An IIndexWriter passed under "_logsinkevent" becomes the trace of both pooled and unpooled
// connections; keys starting with "_" are left out of the pool key, so this option does not split
// pools.
if (options != null && options.ContainsKey("_logsinkevent")) {
System.Object sink = options.S("_logsinkevent");
if (sink != null && sink is IIndexWriter) {
logSink = (IIndexWriter)sink;
}
}
ProviderConnection connection = null;
// Unpooled path: every merged option is copied onto the connection as a property, and the
// connection is stored with the factory before Open; settings is used only here.
if (pool == null) {
FPS merged = ParseConnectionString(connectionString);
merged = MergeOptions(merged, options);
if (factory == null) {
connection = new ProviderConnection(name);
}
 else {
connection = factory.Find(name);
}
if (logSink != null) {
connection.SetTrace(logSink);
}
connection.SetTraceFile(connectionString);
connection.SetLogFile(poolKey);
System.Boolean configOnly = StringUtil2.uD((System.String)merged.S("DriverConfigOnly".ToLower()), false);
if (configOnly) {
connection.GetConnectionStringBuilder().F(true);
}
Cursor keys = merged.I();
while (keys.xi()) {
System.String key = (System.String)keys.xC();
System.Object value = merged.S(key);
connection.SetConnectionProperty(key, value);
}
connection.SetSettingsSource(settings);
if (factory != null) {
factory.Store(connection);
}
connection.Open();
return connection;
}
 else {
if (!pool.IsShuttingDown()) {
connection = pool.GetConnection();
}
// If the pool is shutting down and gave no connection, the call starts over with null settings; a
// null from a live pool is returned as is.
if (connection == null && pool.IsShuttingDown()) {
return CreateOrGetConnection(name, connectionString, options, null);
}
 else {
if (logSink != null && connection != null) {
connection.SetTrace(logSink);
}
return connection;
}
}
}
public void ApplyQueryResult(IConnectionHost host) {
// A null host returns at once; a host of another type fails the cast.
ProviderConnection connection = (ProviderConnection)(host);
if (connection == null) {
 return ;
}
 else {
// Connections that came from a pool carry it and are released back; the others are closed.
ConnectionPool3 pool = connection.GetSettings();
if (pool != null) {
pool.Release(connection);
}
 else {
connection.Close();
}
}
}
public void ResetQuery() {
lock (pools) {
Cursor keys = pools.G();
while (keys.xi()) {
System.String key = (System.String)keys.xC();
RunQueryByName(key);
}
}
}
public void RunQueryByName(System.String key) {
if (key == null) {
 return ;
}
 else {
lock (syncRoot) {
if (pools.ContainsKey(key)) {
ConnectionPool3 pool = pools.Y(key);
pool.Shutdown();
pools.W(key);
}
}
}
}
/// <summary>
/// With no options the key is the connection string itself. Otherwise string-valued options,
/// skipping null, empty and "_"-prefixed ones, feed the builder whose output is appended, so the
/// same string with different options maps to different pools.
/// </summary>
private static System.String BuildPoolKey(System.String connectionString, FPS options) {
if (options == null || options.D() == 0) {
return connectionString;
}
QQv builder = new QQv();
Cursor keys = options.I();
while (keys.xi()) {
System.String key = (System.String)keys.xC();
System.Object value = options.S(key);
if (value == null || "".Equals(value) || key.StartsWith("_")) {
continue;
}
if (value is System.String) {
builder.A(key);
builder.A((System.String)value);
}
}
System.String result = connectionString + builder.b();
return result;
}
/// <summary>
/// Keys already in baseOptions win: base {timeout:"30"} with extra {timeout:"5", user:"x"} keeps
/// timeout "30" and gains user "x". A null extraOptions returns baseOptions itself, not a copy.
/// </summary>
private FPS MergeOptions(FPS baseOptions, FPS extraOptions) {
if (extraOptions == null) {
FPS result = baseOptions;
return result;
}
 else {
Cursor keys = extraOptions.I();
FPS merged = new FPS(baseOptions);
while (keys.xi()) {
System.String key = (System.String)keys.xC();
if (!baseOptions.ContainsKey(key)) {
merged.b(key, extraOptions.S(key));
}
}
FPS result = merged;
return result;
}
}
private static FPS ParseConnectionString(System.String connectionString) {
FPS options = new FPS();
FPS parsed = ColumnMapRewriter.X(connectionString, true);
Cursor keys = parsed.I();
while (keys.xi()) {
System.String key = (System.String)keys.xC();
System.Object value = parsed.S(key);
// Spaces are stripped from keys, so "Max Pool Size" is stored as "MaxPoolSize".
key = key.Replace(" ", System.String.Empty);
options.b(key, value);
}
FPS result = options;
return result;
}
/// <summary>
/// When set, connections come from factory.Find and are registered with factory.Store instead of
/// being constructed directly.
/// </summary>
private IItemStore2 factory = null;
}
}
