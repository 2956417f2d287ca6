/*
 * Runs INSERT statements with cache support. When no key info is requested, or IgnoreKeyInfo is
 * set, CreatePlan executes the insert directly through BuildPlan. Otherwise it looks up the target
 * table's key columns and returns an empty CachedResultReader over a query that selects those
 * keys. PrepareCaching prepares the statement before initializing the cache.
 */
using System;

namespace Compression {
internal sealed class InsertStatement : CacheableQueryBase {
#region InsertStatement : Public
protected internal override void PrepareCaching() {
this.PrepareStatement();
this.InitializeCache();
}
protected internal override IResultReader CreatePlan() {
bool keyInfo = BehaviorFlags.HasKeyInfo(this.Behavior);
QueryOperation query;
UriResolver table;
LookupTable<string, ColumnFilter> keyColumns;
ColumnRequest request;
ColumnInfo[] columns;
IExpressionList<EntityProperty> keys;
int index;
ExpandExpression expand;
CachedResultReader cachedReader;
IResultReader reader;
bool check = !keyInfo || this.Connection.GetBool(ColumnKind.IgnoreKeyInfo, false);
if (check) {
reader = this.BuildPlan();
}
else {
query = this.Query;
table = this.ResolveTable();
keyColumns = new LookupTable<string, ColumnFilter>();
check = table!=null && table.GetName()!=null;
if (check) {
request = new ColumnRequest();
request.IncludeHidden = false;
// Columns are fetched without the cache and without hidden, alias or virtual columns, and only
// those whose IsKey is true become keys.
request.UseCache = false;
request.IncludeAliases = false;
request.IncludeVirtual = false;
columns = this.Connection.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName(), request);
keys = new IExpressionList<EntityProperty>();
index=0;
while(index<columns.Length) {
check=columns[index].IsKey()==true;
if (check) {
keys.Add(new EntityTypeMarker(columns[index].GetName()));
}
index++;
}
// When the table has no key columns, or cannot be resolved, the original query and an empty key
// map are used.
check = keys.Size()>0;
if (check) {
expand = new ExpandExpression(null);
expand.SetColumns(keys);
expand.SetTable(this.Table);
query = new QueryOperation(expand);
// The key map is indexed by the lower-cased table name and holds every fetched column, not only
// the keys.
keyColumns.Set(table.GetName().ToLower(), new ColumnFilter(columns));
}
}
cachedReader = new CachedResultReader(this.Connection, query.GetOperation(), new RowList<BatchResponse>());
cachedReader.SetKeyColumns(keyColumns);
reader=cachedReader;
}
return reader;
}
public override void ApplyQuery(QueryOperation query) {
}
protected internal override IResultReader BuildPlan() {
ConnectionHandle handle = this.GetConnectionHandle();
IStatementOptions options = new IStatementOptions(this.Query, this.GetStatementFlags(), null, null);
int behavior = this.GetBehavior();
this.Statement = handle.Prepare(options);
IResultReader reader = handle.Execute(this.Statement, this.Parameters, behavior);
return reader;
}
#endregion
}
}
