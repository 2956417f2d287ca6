/*
 * Base for connection layers that forward each IQuerySource call to an optional inner layer.
 * Without an inner layer, actions do nothing, IsOpen reports true and GetVersion 0. Listing
 * methods then return empty arrays, except GetTriggers, GetRestrictions and the item methods,
 * which return null. Subclasses override the virtual members to act before or instead of
 * forwarding.
 */
namespace QueryRewriting {
internal abstract  class DelegatingConnection2 : IQuerySource, IDisposableNode {
protected IConnectionHost connection;
protected IQuerySource innerLayer = null;
/// <summary>
/// Either argument may be null; every forwarding member checks innerLayer before use.
/// </summary>
public DelegatingConnection2(IConnectionHost host, IQuerySource inner) : base() {
connection = host;
innerLayer = inner;
}
public virtual System.Boolean IsOpen() {
// A layer with no inner layer counts as open, so callers that check IsOpen before use proceed.
return innerLayer == null ? true : innerLayer.IsOpen();
}
public virtual void SetReadOnly(System.Boolean readOnly) {
if (innerLayer != null) {
innerLayer.SetReadOnly(readOnly);
}
}
public virtual void Rollback() {
if (innerLayer != null) {
innerLayer.Rollback();
}
}
public virtual void Lock() {
if (innerLayer != null) {
innerLayer.Lock();
}
}
public virtual void Unlock() {
if (innerLayer != null) {
innerLayer.Unlock();
}
}
public virtual System.Int32 GetVersion() {
// Zero stands for the version when there is nothing to ask.
return innerLayer == null ? 0 : innerLayer.GetVersion();
}
public virtual void SetLevel(System.Int32 level) {
if (innerLayer != null) {
innerLayer.SetLevel(level);
}
}
public virtual void Commit() {
}
public virtual CatalogInfo[] GetSchemas() {
return innerLayer == null ? new CatalogInfo[0] : innerLayer.GetSchemas();
}
public virtual SessionInfo[] GetTables(System.String catalog) {
return innerLayer == null ? new SessionInfo[0] : innerLayer.GetTables(catalog);
}
public virtual TableInfo[] GetViews(System.String catalog, System.String schema, System.String name, System.String[] types) {
return innerLayer == null ? new TableInfo[0] : innerLayer.GetViews(catalog, schema, name, types);
}
public virtual ColumnInfo2[] GetProcedures(System.String catalog, System.String schema, System.String procedure, System.String column) {
return innerLayer == null ? new ColumnInfo2[0] : innerLayer.GetProcedures(catalog, schema, procedure, column);
}
public virtual ExtendedConnectionOptions[] GetForeignKeys(System.String catalog, System.String schema, System.String table) {
return innerLayer == null ? new ExtendedConnectionOptions[0] : innerLayer.GetForeignKeys(catalog, schema, table);
}
public virtual ConnectionDescriptor2[] GetTriggers(System.String catalog, System.String schema, System.String table) {
// Unlike the other listing methods this returns null, not an empty array, when there is no inner
// layer, so callers must check for null; GetRestrictions below does the same.
return innerLayer == null ? null : innerLayer.GetTriggers(catalog, schema, table);
}
public virtual ConnectionOptions2[] GetRestrictions(System.String catalog, System.String schema, System.String table, System.Int32 kind) {
return innerLayer == null ? null : innerLayer.GetRestrictions(catalog, schema, table, kind);
}
public virtual ProcedureInfo[] GetIndexes(System.String catalog, System.String schema, System.String table) {
return innerLayer == null ? new ProcedureInfo[0] : innerLayer.GetIndexes(catalog, schema, table);
}
public virtual ProcedureParameterInfo[] GetColumns(System.String catalog, System.String schema, System.String table) {
return innerLayer == null ? new ProcedureParameterInfo[0] : innerLayer.GetColumns(catalog, schema, table);
}
public virtual ProcedureInfo[] GetKeys(System.String catalog, System.String schema, System.String table) {
return innerLayer == null ? new ProcedureInfo[0] : innerLayer.GetKeys(catalog, schema, table);
}
public virtual ProcedureParameterInfo[] GetParameters(System.String catalog, System.String schema, System.String procedure) {
return innerLayer == null ? new ProcedureParameterInfo[0] : innerLayer.GetParameters(catalog, schema, procedure);
}
public virtual CacheRequest GetItem(ConnectionSource source) {
// The item methods also return null without an inner layer; a caller that chains GetItem into
// GetItemInfo passes that null along.
return innerLayer == null ? null : innerLayer.GetItem(source);
}
public virtual ResultMetadata GetItemInfo(CacheRequest request) {
return innerLayer == null ? null : innerLayer.GetItemInfo(request);
}
public virtual IItemCollection GetItemOptions(CacheRequest request, BindParameterList parameters, System.Int32 flags) {
return innerLayer == null ? null : innerLayer.GetItemOptions(request, parameters, flags);
}
public virtual void Open() {
if (innerLayer != null) {
innerLayer.Open();
}
}
public virtual void Close() {
if (innerLayer != null) {
innerLayer.Close();
}
}
public virtual void Begin() {
if (innerLayer != null) {
innerLayer.Begin();
}
}
/// <summary>
/// Returns the inner layer itself rather than a new wrapper, so the result skips this layer's
/// overrides; it is null when there is no inner layer.
/// </summary>
public virtual IQuerySource Clone() {
IQuerySource result = innerLayer;
return result;
}
public virtual void SetItem(CacheRequest request) {
if (innerLayer != null) {
innerLayer.SetItem(request);
}
}
public virtual void ReleaseNode() {
// Forwarded only when the inner layer implements IDisposableNode; a null inner layer fails the
// type test and nothing happens.
if (innerLayer is IDisposableNode) {
((IDisposableNode)(innerLayer)).ReleaseNode();
}
}
}
}
