/*
 * Rewrites parsed query trees. ApplyPseudoColumnFilter runs a ProjectionVisitor over a clone,
 * turning each star item into the columns a ColumnCollector accepts. RewriteSecurity replaces
 * qualified stars with the columns a Result policy lists for their table. RewriteMapped expands
 * stars from per-table FieldSource mappings: ExpandSource walks sources, joins and subqueries,
 * filling an alias-to-columns map and an ordered alias list that RewriteQuery then reads.
 * NeedsRewrite gates the last two, and ColumnPair queries are handled by rewriting both branches
 * and rebuilding the pair.
 */
namespace QueryRewriting {
internal sealed class QueryRewriter2 {
/// <summary>
/// A null query returns the command; otherwise only a clone is rewritten and returned, leaving the
/// argument as it was.
/// </summary>
public static CommandText ApplyPseudoColumnFilter(CommandText command, Query query) {
if (query == null) {
return command;
}
VisitorContext context = new VisitorContext((ConnectionParams)query.q, null);
// When TT reports flag 153, the context is switched to VS.x before the visitor is built on it.
bool flagSet = query.q.TT((ColumnFlag)153, false);
if (flagSet) {
context.p(VisitorContext.VS.x);
}
ProjectionVisitor visitor = new ProjectionVisitor(context);
visitor.SetPolicy(query.q.ib());
CommandText copy = (CommandText)command.Clone();
visitor.RewriteNode(copy);
return copy;
}
/// <summary>
/// ApplySecurity hands back the same instance when no rewrite is needed, so a reference check
/// decides whether a new CommandText marked ColumnKind 1 is built.
/// </summary>
public static CommandText RewriteSecurity(CommandText command, Result policy) {
JobHandle rewritten = ApplySecurity(command.Position(), policy);
if (rewritten != command.Position()) {
return new CommandText(command.V(), rewritten, (ColumnKind)1);
}
return command;
}
/// <summary>
/// Null and trees NeedsRewrite rejects return unchanged; any other select is rebuilt even if no
/// star ends up replaced.
/// </summary>
private static JobHandle ApplySecurity(JobHandle query, Result policy) {
if (query == null || !NeedsRewrite(query)) {
return query;
}
// For a pair, both branches are rewritten and combined again with the pair's operator (I).
if (query is ColumnPair) {
ColumnPair pair = (ColumnPair)query;
JobHandle left = ApplySecurity(pair.n(), policy);
JobHandle right = ApplySecurity(pair.k(), policy);
ColumnPair rewrittenPair = new ColumnPair(left, pair.GetDialect());
rewrittenPair.k(pair.I());
rewrittenPair.H(right);
return rewrittenPair;
}

Builder select = (Builder)query;
ItemList<ColumnReference2> columns = select.GetColumns();
ItemList<ColumnReference2> items = new ItemList<ColumnReference2>();
foreach (ColumnReference2 column in columns)
{
items.Add(column);
}


// count is adjusted by hand on each removal and insertion, since the loop both shrinks and grows
// items.
int count = items.V();
// explicitItems holds only the non-star items to the left of the current star; policy columns they
// already name are not added again.
CacheList<ColumnReference2> explicitItems = new CacheList<ColumnReference2>();
int i = 0;
while (i < count) {
ColumnReference2 item = items.d(i);
if (!(item is AllColumnsRef)) {
explicitItems.Add(item);
i++;
continue;
}
SqlTable table = item.GetTable();
// An unqualified star becomes one qualified star per table TableHelper.m returns, or vanishes if
// there are none; i stays put so the next pass expands the first of them.
if (table == null) {
ItemList<SqlTable> tables = TableHelper.m(select, new RewriteRules());
items.RemoveAt(i);
count--;
for (int j = 0; j < tables.V(); j++) {
items.p(i + j, new AllColumnsRef(tables.d(j)));
count++;
}
continue;
}
SqlTable source = table;
CacheList<Column> allowed = new CacheList<Column>();
Column[] policyColumns = policy.Sw();
// Only policy columns whose fS(), or A() when fS() is null, passes Compare.sm against the star
// table's A() are considered.
foreach (Column policyColumn in policyColumns)
{
string tableName = source.A();
string columnTable = policyColumn.fS() != null ? policyColumn.fS() : policyColumn.A();
if (!Compare.sm(tableName, columnTable)) {
continue;
}

bool found = false;
// Scanning from the end, an explicit item whose alias, or name when it has no alias, matches the
// policy column's fE() or c() stops the search; its index is passed to explicitItems.c.
for (int j = explicitItems.Yq()-1; j >= 0; j--) {
ColumnReference2 existing = explicitItems.ai(j);
string existingName = existing.GetAlias() != null ? existing.GetAlias() : existing.GetName();
string policyName = policyColumn.fE() != null ? policyColumn.fE() : policyColumn.c();
if (Compare.sm(existingName, policyName)) {
explicitItems.c(j);
found = true;
break;
}
}

if (!found) {
foreach (Column added in allowed)
{
string addedName = added.fE() != null ? added.fE() : added.c();
string policyName = policyColumn.fE() != null ? policyColumn.fE() : policyColumn.c();
if (Compare.sm(addedName, policyName)) {
found = true;
break;
}
}
}

if (!found) {
allowed.Add(policyColumn);
}

}



if (allowed.Yq() == 0) {
i++;
continue;
}

// Example: items [a, t.*, b] with policy t.a, t.c, t.d, where Compare.sm matches a to t.a: t.*
// becomes t.c, t.d, giving [a, t.c, t.d, b], and i goes from 1 to 3, onto b.
items.RemoveAt(i);
count--;
for (int j = 0; j < allowed.Yq(); j++) {
Column allowedColumn = allowed.ai(j);
items.p(i + j, new ColumnReference(source, allowedColumn.fE() != null ? allowedColumn.fE() : allowedColumn.c()));
count++;
}

i += allowed.Yq();
continue;
}


Builder rewritten = new Builder(items, select.H(), select.GetForeignKey(), select.lh(), select.fo(), select.fP(), select.d(), select.GetOptions(), select.lZ(), select.x(), select.O(), select.GetTableName(), select.GetDialect());
rewritten.y(select.e());
JobHandle result = rewritten;
return result;

}

/// <summary>
/// Runs RewriteMapped with skipPseudoColumns true, so fields flagged IsPseudoColumn stay out of
/// star expansion.
/// </summary>
public static CommandText RewriteWithMappings(CommandText command, KeyedMap<string, FieldSource> mappings, Query query) {
return RewriteMapped(command, mappings, query, true);
}

public static CommandText RewriteMapped(CommandText command, KeyedMap<string, FieldSource> mappings, Query query, bool skipPseudoColumns) {
if (command.Position() != null && NeedsRewrite(command.Position())) {
JobHandle rewritten = RewriteQuery(command.Position(), mappings, query, skipPseudoColumns);
return new CommandText(command.V(), rewritten, command.A());
}

return command;
}

/// <summary>
/// True when a select, or either branch of a ColumnPair at any depth, needs work; every other node
/// type gives false.
/// </summary>
private static bool NeedsRewrite(JobHandle query) {
if (query is Builder) {
return SelectNeedsRewrite((Builder)query);
}
if (query is ColumnPair) {
return NeedsRewrite(((ColumnPair)query).n()) || NeedsRewrite(((ColumnPair)query).k());
}

return false;

}

/// <summary>
/// Checked in order: JobHandle.H() on the select itself, its source and joins, then the queries
/// inside GetForeignKey() and H().
/// </summary>
private static bool SelectNeedsRewrite(Builder select) {
if (((JobHandle)select).H()) {
return true;
}

if (SourceNeedsRewrite(select.GetTable())) {
return true;
}

if (ConditionNeedsRewrite(select.GetForeignKey())) {
return true;
}

if (ConditionNeedsRewrite(select.H())) {
return true;
}

return false;

}

/// <summary>
/// A subquery source is tested recursively; failing that, the join chain behind SF() is walked,
/// recursing into each joined table until one is true. A null source gives false.
/// </summary>
private static bool SourceNeedsRewrite(SqlTable source) {
bool found = false;
if (source != null) {
if (source.SH()) {
found = NeedsRewrite(source.F());
}
if (!found) {
while (source.SF()) {
SqlTable joined = source.c().V();
found = SourceNeedsRewrite(joined);
if (found) {
break;
}
source = joined;
}
}
}



bool result = found;
return result;

}

private static bool ConditionNeedsRewrite(Condition condition) {
bool found = false;
if (condition is Parameter) {
Parameter parameter = (Parameter)condition;
found = NeedsRewrite(parameter.c());
} else if (condition is Wrapper) {
Wrapper wrapper = (Wrapper)condition;
found = NeedsRewrite(wrapper.lh());
}

bool result = found;
return result;

}

/// <summary>
/// Returns the source, rebuilt where a subquery or join changed, and records per alias the columns
/// a star over it expands to, keyed in expansions and listed in order in aliases.
/// </summary>
private static SqlTable ExpandSource(SqlTable source, KeyedMap<string, FieldSource> mappings, Query query, KeyedMap<string, ItemList<ColumnReference2>> expansions, CacheList<string> aliases, bool skipPseudoColumns) {
SqlTable result = source;
if (source.SH()) {
JobHandle subquery = source.F();
subquery = RewriteQuery(subquery, mappings, query, skipPseudoColumns);
string alias = Compare.yU(source.A());
ItemList<ColumnReference2> columns = new ItemList<ColumnReference2>();
foreach (ColumnReference2 column in subquery.GetColumns())
{
string tableName = result.A();
SqlTable table = SqlTable.W(tableName).k();
columns.Add(new ColumnReference(table, column.GetAlias()));
}


aliases.Add(alias);
expansions.c(alias, columns);
result = SqlTable.k(null, null, source.V()).W(source.A()).A(source.c()).V(source.n()).F(subquery).b(source.y()).x(source.z()).z(source.Sd()).k();
}
else if (source.SV()) {
// SV() sources only expand the inner n() source for the entries it records; its return value is
// dropped and this source is kept.
ExpandSource(source.n(), mappings, query, expansions, aliases, skipPseudoColumns);
}
else {
string tableName = Compare.yU(source.V());
if (null == mappings) {
if (query != null) {
mappings = query.BM();
}
}

if (mappings != null && mappings.ContainsKey(tableName)) {
FieldSource fields = mappings.c(tableName);
ItemList<ColumnReference2> columns = new ItemList<ColumnReference2>();
for (int w = 0; w < fields.d(); w++) {
// InternalTableName falls back to fields.c(w) when Compare.yO accepts it; a name not matching this
// table gives way to source.V(), and Sx() sources use their A() name instead.
string internalTable = fields.Tj(w, "InternalTableName");
if (skipPseudoColumns && Compare.sm(fields.Tj(w, "IsPseudoColumn"), "true")) {
continue;
}

if (Compare.yO(internalTable)) {
internalTable = fields.c(w);
}

if (!Compare.sm(internalTable, tableName)) {
internalTable = source.V();
}

if (source.Sx()) {
internalTable = source.A();
}

ColumnReference column = new ColumnReference(SqlTable.W(internalTable).k(), fields.b(w));
columns.Add(column);
}
aliases.Add(Compare.yU(source.A()));
expansions.c(Compare.yU(source.A()), columns);
AddScopeColumns(source, expansions, aliases);
}
}

// The joined table is expanded into its own maps, then its aliases are merged in order; an alias
// already present keeps its existing columns.
if (source.SF()) {
SqlJoin joinItem = source.c();
SqlTable joined = joinItem.V();
KeyedMap<string, ItemList<ColumnReference2>> joinedExpansions = new KeyedMap<string, ItemList<ColumnReference2>>();
CacheList<string> joinedAliases = new CacheList<string>();
SqlTable expanded = ExpandSource(joined, mappings, query, joinedExpansions, joinedAliases, skipPseudoColumns);
joinItem = new SqlJoin(joinItem.d(), expanded, joinItem.A(), joinItem.c(), joinItem.n());
result = SqlTable.k(result.d(), result.H(), result.V()).W(result.A()).A(joinItem).V(result.n()).F(result.F()).b(result.y()).x(result.z()).z(result.Sd()).k();
if (joinedExpansions.s() > 0) {
foreach (string joinedAlias in joinedAliases)
{
ItemList<ColumnReference2> joinedColumns = joinedExpansions.c(joinedAlias);
if (!expansions.ContainsKey(joinedAlias)) {
expansions.c(joinedAlias, joinedColumns);
aliases.Add(joinedAlias);
}

}
}

}
return result;
}

/// <summary>
/// Walks the ScopeNode chain from source.z() through V() until null, adding one entry per node
/// keyed yU(node.H()), holding the node's definitions as columns of its c() table.
/// </summary>
private static void AddScopeColumns(SqlTable source, KeyedMap<string, ItemList<ColumnReference2>> expansions, CacheList<string> aliases) {
ScopeNode node = source.z();
while (node != null) {
AddScopeNodeColumns(node, expansions, aliases);
node = node.V();
}

}

private static void AddScopeNodeColumns(ScopeNode node, KeyedMap<string, ItemList<ColumnReference2>> expansions, CacheList<string> aliases) {
SqlTable table = node.c();
ItemList<ColumnReference2> columns = new ItemList<ColumnReference2>();
ColumnReference2 column;
foreach (ColumnDefinition2 definition in node.A())
{
column = new ColumnReference(table, definition.V);
columns.Add(column);
}


aliases.Add(Compare.yU(node.H()));
expansions.c(Compare.yU(node.H()), columns);
}

/// <summary>
/// Selects needing work get their sources expanded, stars replaced from the recorded entries and
/// condition subqueries rewritten; ColumnPair branches are rewritten separately; everything else
/// returns as is.
/// </summary>
private static JobHandle RewriteQuery(JobHandle query, KeyedMap<string, FieldSource> mappings, Query context, bool skipPseudoColumns) {
if (query is Builder && NeedsRewrite(query)) {
Builder select = (Builder)query;
ItemList<ColumnReference2> columns = select.GetColumns();
Condition primaryCondition = select.H();
Condition secondaryCondition = select.GetForeignKey();
ItemList<AliasedExpression> projections = select.lh();
ItemList<Expression> expressions = select.fo();
ItemList<SqlTable> sources = select.d();
ItemList<Literal> options = select.GetOptions();
bool flag = select.lZ();
Expression firstExpression = select.x();
Expression secondExpression = select.O();
ItemList<ColumnReference2> newColumns = new ItemList<ColumnReference2>();
ItemList<SqlTable> newSources = new ItemList<SqlTable>();
KeyedMap<string, ItemList<ColumnReference2>> expansions = new KeyedMap<string, ItemList<ColumnReference2>>();
CacheList<string> aliases = new CacheList<string>();
if (mappings == null) {
if (context != null) {
mappings = context.BM();
}
}

// Without mappings from the argument or context.BM(), or when mappings.s() is not positive, the
// query returns unchanged before any source is touched.
if (mappings == null || mappings.s() <= 0) {
return query;
}
foreach (SqlTable source in sources)
{
SqlTable expanded = ExpandSource(source, mappings, context, expansions, aliases, skipPseudoColumns);
newSources.Add(expanded);
}

for (int index = 0; index < columns.V(); index++) {
ColumnReference2 column = columns.d(index);
if (column is AllColumnsRef) {
SqlTable table = column.GetTable();
if (table != null) {
string alias = Compare.yU(table.A());
// An unknown qualifier is retried as the A() name of the table query.MatchTable finds; if neither
// is recorded, the star adds no columns.
if (!expansions.ContainsKey(alias)) {
alias = Compare.yU(query.MatchTable(alias).A());
}

if (expansions.ContainsKey(alias)) {
ItemList<ColumnReference2> expandedColumns = expansions.c(alias);
foreach (ColumnReference2 expandedColumn in expandedColumns)
newColumns.Add(expandedColumn);


}
}
else {
// An unqualified star expands every alias in recorded order, so FROM x JOIN y yields x's columns,
// then y's.
if (expansions.s() > 0) {
foreach (string alias in aliases)
{
string key = alias;
ItemList<ColumnReference2> expandedColumns = expansions.c(key);
foreach (ColumnReference2 expandedColumn in expandedColumns)
newColumns.Add(expandedColumn);


}
}
}
}
else {
newColumns.Add(column);
}
}

// Queries inside both conditions are rewritten with the same mappings and rewrapped; other
// condition types pass through.
if (secondaryCondition is Parameter) {
Parameter parameter = (Parameter)secondaryCondition;
secondaryCondition = new Parameter(RewriteQuery(parameter.c(), mappings, context, skipPseudoColumns));
}
else if (secondaryCondition is Wrapper) {
Wrapper wrapper = (Wrapper)secondaryCondition;
secondaryCondition = new Wrapper(wrapper.s(), RewriteQuery(wrapper.lh(), mappings, context, skipPseudoColumns), wrapper.lZ(), wrapper.V());
}

if (primaryCondition is Parameter) {
Parameter parameter = (Parameter)primaryCondition;
primaryCondition = new Parameter(RewriteQuery(parameter.c(), mappings, context, skipPseudoColumns));
}
else if (primaryCondition is Wrapper) {
Wrapper wrapper = (Wrapper)primaryCondition;
primaryCondition = new Wrapper(wrapper.s(), RewriteQuery(wrapper.lh(), mappings, context, skipPseudoColumns), wrapper.lZ(), wrapper.V());
}

Builder rewritten = new Builder(newColumns, primaryCondition, secondaryCondition, projections, expressions, select.fP(), newSources, options, flag, firstExpression, secondExpression, query.GetTableName(), query.GetDialect());
rewritten.y(select.e());
JobHandle result = rewritten;
return result;

} else if (query is ColumnPair && NeedsRewrite(query)) {
ColumnPair pair = (ColumnPair)query;
JobHandle left = RewriteQuery(pair.n(), mappings, context, skipPseudoColumns);
JobHandle right = RewriteQuery(pair.k(), mappings, context, skipPseudoColumns);
ColumnPair rewrittenPair = new ColumnPair(left, pair.GetDialect());
rewrittenPair.k(pair.I());
rewrittenPair.H(right);
JobHandle result = rewrittenPair;
return result;

} else {
return query;

}
}

private sealed class RewriteRules : IExpressionVisitor {
/// <summary>
/// Kinds 0 and 1 build through SqlTable.H and SqlTable.p; kinds 2, 3 and any other take the same
/// SqlTable.W path.
/// </summary>
public SqlTable Transform(SqlTable table, ExpressionKind kind) {
if ((ExpressionKind)2 == kind) {
return SqlTable.W(table.V()).W(table.A()).k();
}
else if ((ExpressionKind)0 == kind) {
return SqlTable.H(table.n()).A(table.A()).fT();
}
else if ((ExpressionKind)1 == kind) {
return SqlTable.p(table.F()).d(table.A()).d();
}
else if ((ExpressionKind)3 == kind) {
return SqlTable.W(table.V()).W(table.A()).k();
}

return SqlTable.W(table.V()).W(table.A()).k();

}

public bool ShouldKeep(SqlTable table, ExpressionKind kind) {
return ((ExpressionKind)5 != kind);
}

public bool ShouldSkip(SqlTable table, ExpressionKind kind) {
bool skip = false;
return skip;

}
}

/// <summary>
/// Visitor for ApplyPseudoColumnFilter: nested selects run under a child context, and a
/// ColumnCollector turns stars into explicit columns.
/// </summary>
private sealed class ProjectionVisitor : QueryRewriter {
private VisitorContext context;
private ColumnCollector collector;
public ProjectionVisitor(VisitorContext context) {
this.context = context;
this.collector = new ColumnCollector();
}
public void SetPolicy(ColumnFilter filter) {
this.collector.SetFilter(filter);
}
/// <summary>
/// Each star goes to context.u with the collector, whose shared list is copied into result before
/// Reset clears it; null rewrites are dropped. With no change and no star, the input list object
/// itself is returned.
/// </summary>
protected override ItemList<T> RewriteList<T>(ItemList<T> items) {
ItemList<T> result = new ItemList<T>();
bool changed = false;
foreach (T item in items)
{
T rewritten = this.RewriteAny<T>(item);
if ((object)item != (object)rewritten) {
changed = true;
}
if (item is AllColumnsRef) {
changed = true;
this.context.u((ColumnReference2)(object)item, (IColumnHandler)this.collector);
ItemList<ColumnReference2> collected = this.collector.GetCollected();
foreach (ColumnReference2 column in collected)
{
result.Add((T)(object)column);
}

this.collector.Reset();
}
else if (rewritten != null) {
result.Add(rewritten);
}
}

ItemList<T> output = changed ? result : items;
return output;
}
/// <summary>
/// A PlaceholderItem is visited under a child context from context.u() given the group's y(), and
/// the outer context is restored afterwards so later items see it again.
/// </summary>
protected override ColumnReference2 RewriteTableSource(ColumnReference2 item) {
ColumnReference2 rewritten, result;
if (item is PlaceholderItem) {
PlaceholderItem placeholder = (PlaceholderItem)item;
GroupExpression group = (GroupExpression)placeholder.GetChild();
VisitorContext saved = this.context;
this.context = this.context.u();
this.context.H(group.y());
rewritten = base.RewriteTableSource(item);
this.context = saved;
} else {
rewritten = base.RewriteTableSource(item);
}

result = rewritten;
return result;
}
/// <summary>
/// Subquery sources likewise run base rewriting in a child context set to the subquery, then the
/// outer context is put back.
/// </summary>
protected override SqlTable RewriteSelectCoreSource(SqlTable source) {
SqlTable rewritten;
if (source.SH()) {
VisitorContext saved = this.context;
this.context = this.context.u();
this.context.H(source.F());
rewritten = base.RewriteSelectCoreSource(source);
this.context = saved;
} else {
rewritten = base.RewriteSelectCoreSource(source);
}

SqlTable result = rewritten;
return result;
}
protected override bool RewriteNode(TableStatement statement) {
this.context.H(statement);
bool result = base.RewriteNode(statement);
return result;
}
}

private sealed class ColumnCollector : IColumnHandler {
private ItemList<ColumnReference2> columns;
private ColumnFilter filter;
public ColumnCollector() {
this.columns = new ItemList<ColumnReference2>();
}
public void Reset() {
this.columns.Clear();
}
public ItemList<ColumnReference2> GetCollected() {
ItemList<ColumnReference2> result = this.columns;
return result;
}
public void SetFilter(ColumnFilter filter) {
this.filter = filter;
}
/// <summary>
/// The qualifier is the table's A() when a table is given, else the column's A(). Pseudo columns
/// drop only when a filter is set and filter.c rejects them; columns whose Sd() holds always drop.
/// </summary>
public void CollectColumn(ColumnContext columnContext, SqlTable table, ColumnReference2 item, Column column) {
string tableName = column.A();
string columnName = column.c();
if (table != null) {
tableName = table.A();
}

bool isPseudo = Compare.sc(column.BY("IsPseudoColumn"), false);
bool skip = false;
if (isPseudo && filter != null && !filter.c(tableName, columnName)) {
skip = true;
} else if (column.Sd()) {
skip = true;
}

if (!skip) {
this.columns.Add(new ColumnReference(table, column.c()));
}
}
public void CollectSkipped(ColumnContext columnContext, SqlTable table, ColumnReference2 item, ConnectorException error, bool[] flags) {
}
}
}
}
