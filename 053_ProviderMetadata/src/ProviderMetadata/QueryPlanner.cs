/*
 * Plan splits a SELECT into one lookup request per key value found in its WHERE clause. It returns
 * null when connection.Ni() holds, when the query is not a SELECT, or when no values are found.
 * For a SELECT, it lower-cases the table name and clears the shared maps, then applies the field
 * filter to the query copy from IJ(). Next, RegisterColumns lets a subclass fill ColumnMap with
 * key columns per table, and the lookup requests are built. The maps and pending list are instance
 * state, cleared at the start and end of each call.
 */
using System;
using System.Data.Common;

namespace ProviderMetadata
{
internal abstract class QueryPlanner : xwx
{
protected internal ConnectionSettings Settings;

public ExecutionRequest[] Plan(IConnectionFacade connection, ExecutionRequest request)
{
if (connection.Ni()) {
return null;
}
Settings = connection;
SqlQuery query = request.X();
ExecutionRequest[] requests = null;
if (query.O() == QueryKind.SELECT) {
this.TableName = query.t().n().ToLower();
this.pendingRequests.Clear();
this.ColumnMap.Clear();
this.FieldMap.Clear();
this.ApplyFieldFilter((SqlQuery)query.IJ());
this.RegisterColumns();
this.AddKeyLookupRequests(request);
if (this.pendingRequests.IE() > 0) {
requests = this.pendingRequests.t(typeof(ExecutionRequest));
this.pendingRequests.Clear();
}
this.ColumnMap.Clear();
this.FieldMap.Clear();
}
return requests;
}
private ItemList<ExecutionRequest> pendingRequests = new ItemList<ExecutionRequest>();
public abstract void RegisterColumns();
protected internal string TableName = null;
protected internal KeyedList<string, string[]> ColumnMap = new KeyedList<string, string[]>();
private void AddKeyLookupRequests(ExecutionRequest request)
{
SqlQuery query = request.X();
if (this.HasColumnMap(TableName)) {
FilterNode filter = query.K().pv();
if (filter != null) {
string[] keyColumns = ColumnMap.h(TableName);
foreach (string keyColumn in keyColumns) {
ItemList<string> values = new ItemList<string>();
// A positive ExpansionDepth uses the depth-aware extractor; the default of -1 uses
// ConnectorUtil.AO.
if (this.ExpansionDepth > 0) {
ConnectorUtil.i(filter, values, keyColumn, this.ExpansionDepth);
}
else
{
ConnectorUtil.AO(filter, values, keyColumn);
}
if (values.IE() > 0) {
using (var enumerator = values.X())
{
while (enumerator.MoveNext())
{
string value = enumerator.get_Current();
try {
KeyLookupFilter lookup = new KeyLookupFilter(keyColumn, value, this.ExpansionDepth);
// Each lookup works on its own query copy from xU(), so the original query is left unchanged.
SqlQuery lookupQuery = query.xU();
lookup.Fk(lookupQuery);
this.pendingRequests.Add(new ExecutionRequest(lookupQuery, 1));
}
catch (System.Exception ex) {
// Any failure while building a lookup is rethrown as a JsonStreamException with the message from
// StringHelper.DV.
throw new JsonStreamException("", StringHelper.DV(ex));
}
}
}

// Only the first key column that yields values produces requests. For example, with key columns
// [id, code] and id values 1 and 2, two requests are made and code is ignored.
break;
}
}
}
}
}
protected internal KeyedList<string, FieldMapping> FieldMap = new KeyedList<string, FieldMapping>();
protected internal int ExpansionDepth = -1;
private bool HasColumnMap(string tableName)
{
bool result = ColumnMap.ContainsKey(tableName);
return result;
}
private void ApplyFieldFilter(SqlQuery query)
{
KeyLookupFilter filter = new KeyLookupFilter(this.FieldMap);
try {
filter.Fk(query);
}
catch (System.Exception ex) {
throw new JsonStreamException("", StringHelper.DV(ex));
}
}
}
}
