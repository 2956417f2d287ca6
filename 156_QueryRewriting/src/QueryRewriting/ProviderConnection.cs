/*
 * A Connection that carries pool bookkeeping: the owning ConnectionPool3, openedAt and lastUsed
 * stamps from ArrayCopier.E, a timeout value and a finalized flag. ApplySettings ties it to a
 * pool. LoadConfiguration applies the pool's options: the first connection builds the pool's
 * shared active options, and later ones load that snapshot directly.
 */
namespace QueryRewriting {
internal  class ProviderConnection : Connection, IFinalizer {
public static readonly System.Int32 PrimaryMode = 0;
public static readonly System.Int32 SecondaryMode = 1;
private System.Int32 timeout;
private System.Int64 lastUsed;
private System.Int64 openedAt;
private System.Boolean finalized;
private ConnectionPool3 pool;
public ProviderConnection(System.String name) : base(name) {
openedAt = ArrayCopier.E();
}
public override INodeFactory CreateStatus() {
INodeFactory result = new DefaultConnectionResult();
return result;
}
public System.Boolean IsDisposed() {
System.Boolean result = this.finalized;
return result;
}
public System.Int64 GetOpenedAt() {
System.Int64 result = openedAt;
return result;
}
/// <summary>
/// Returns the value stored by SetTimeout.
/// </summary>
public System.Int32 GetCredentials() {
System.Int32 result = timeout;
return result;
}
public void SetTimeout(System.Int32 value) {
timeout = value;
}
public System.Int64 GetLastUsed() {
System.Int64 result = lastUsed;
return result;
}
public void SetLastUsed(System.Int64 value) {
lastUsed = value;
}
/// <summary>
/// Null unless ApplySettings has run; ConnectionPool2.ApplyQueryResult uses that null to close a
/// connection rather than release it.
/// </summary>
public ConnectionPool3 GetSettings() {
ConnectionPool3 result = pool;
return result;
}
public void ApplySettings(ConnectionPool3 owner) {
pool = owner;
this.SetLastUsed(ArrayCopier.E());
SetTraceFile(owner.GetPoolKey());
SetLogFile(owner.GetConnectionString());
}
public void LoadConfiguration(ConnectionPool3 owner) {
FPS active = owner.GetActiveOptions();
// First connection for this pool: options are applied one at a time, then the resulting properties
// are copied into a snapshot that the pool keeps as its active options.
if (active == null) {
FPS source = owner.GetConnectionOptions();
Cursor keys = source.I();
while (keys.xi()) {
System.String key = (System.String)keys.xC();
SetConnectionProperty(key, source.S(key));
}
active = new FPS();
keys = properties.G();
while (keys.xi()) {
System.String key = (System.String)keys.xC();
active.b(key, properties.Y(key));
}
owner.SetActiveOptions(active);
}
 else {
// Later connections replace their properties wholesale with the pool's snapshot.
this.LoadProperties(active);
}
System.String configOnlyValue = (System.String)owner.GetConnectionOptions().S("DriverConfigOnly".ToLower());
System.Boolean configOnly = StringUtil2.uN(configOnlyValue, false);
if (configOnly) {
this.GetConnectionStringBuilder().F(true);
}
}
public void LoadProperties(FPS values) {
// Cleared first so no property from earlier use survives alongside the snapshot.
properties.Clear();
Cursor keys = values.I();
while (keys.xi()) {
System.String key = (System.String)keys.xC();
properties.W(key, values.S(key));
}
}
public void Finalize() {
// Only sets the flag that IsDisposed reports; nothing is released here.
this.finalized = true;
}
}
}
