/*
 * Builds and runs Salesforce SOQL queries for the connector. SoqlQueryCommand either resumes a
 * paged request or builds SOQL from the parsed statement, or hands raw SOQL through, and picks a
 * standard, query-more, bulk or passthrough operation. It receives each row back through
 * ProcessRecord. OrderItemsRest is a special table: OrderItemsRestQuery makes one REST call to
 * collect order and item URLs, then fetches each URL in turn. The per-query state in
 * SoqlQueryCommand (join, aggregate and event flags, row writer, column map) is set while the
 * operation is built and read while rows arrive, so CreateStandardOperation must run before
 * ProcessRecord.
 */
using System;

namespace SalesforceConnector {

class SoqlQueryCommand : SalesforceCommand, IOperation, IQueryProgress {
/// <summary>
/// Set only when rows are buffered (bulk v1 or OrderItemsRest in bulk mode). When it is null,
/// ProcessRecord hands each row straight to the context instead.
/// </summary>
private QueryPageRowWriter rowWriter;
/// <summary>
/// Taken from the first record when friendly names are on, and remapped once so that later records
/// reuse it.
/// </summary>
private ColumnDictionary columnMap;
/// <summary>
/// Recorded only when PhantomTables is set; ProcessRecord then maps columns against this one table
/// instead of every source in the query.
/// </summary>
private string phantomTableName;
/// <summary>
/// Continuation token read from the "rows@next" context value. It is passed on as rows@next for
/// bulk runs and as querylocator for query-more paging.
/// </summary>
private string nextRowsToken;
public string GetDescription() {
return "";
}
/// <summary>
/// Passing this object as the IQueryProgress means every fetched record comes back through
/// ProcessRecord. A null operation (schema-only passthrough or OrderItemsRest) skips base.Execute
/// entirely.
/// </summary>
public void Execute(IExecutionContext ctx) {
Initialize(ctx);
this.nextRowsToken = context.AX("rows@next");
this.LoadIterator();
// A request already loaded by LoadIterator means this is a follow-up call. One branch resumes from
// the numeric offset in the token. The other flushes buffered rows and closes the iterator.
if (currentRequest != null) {
if (currentRequest.IP()) {
int offset = SafeStringUtil.yk(this.nextRowsToken, 0);
FetchNextPage(offset);
}
else {
PageBuffer buffer = (PageBuffer) context.Ar("QueryPageBuffer");
// On this path a header row of the selected field names is written at index 0 before the buffer's
// alias is handed back.
if (!buffer.R()) {
EnumerableList<FieldDescriptor> fields = query.i().PB();
string[] columns = new string[fields.U()];
for (int index = 0; index < columns.Length; index++) {
columns[index] = fields.E(index).R();
}
buffer.NZ(0, columns);
}
ObjectAlias alias = buffer.lA();
buffer.Ch(alias);
CloseIterator();
}
}
else {
IStatement statement = (IStatement) ctx.Ar("statement");
bool isPrepared = statement.VM();
// Passthrough is forced on by a connection setting; otherwise it follows the statement's VM flag.
bool passthrough = SafeStringUtil.yf(connection.sG(""), false)?true:isPrepared;
// The queryable check runs only when ExposeNonQueryable is set, and never for passthrough SOQL,
// which is not tied to one described table.
if (((ConfigProvider)connection).Yh("ExposeNonQueryable", false) && !passthrough) {
if (query == null) {
query = (ExecutionResult) ctx.Ar("query");
}
IQueryObject source = query.i();
if (source != null && !source.PM() && source.PN() != null && !source.PN().c()) {
IFieldDescription description = MetadataHelper.c(connection, SalesforceCommand.ResolveConceptualName(useFriendlyNames, connection, query.i().b()), false);
if (!(SafeStringUtil.yH(description.FM("queryable"), true))) {
throw new ConfigurationError("","The object [" + description.t() + "] is not queryable.");
}
}
}
// Defaults to including binary values, so excludeBinary stays false unless
// IncludeBinaryFieldValues says otherwise.
this.excludeBinary = !(SafeStringUtil.yH(connection.sG("IncludeBinaryFieldValues"), true));
IOperation operation = (passthrough)?this.CreatePassthroughOperation(ctx):CreateStandardOperation(ctx);
if (!(operation==null)) {
bool enhancedSql = SafeStringUtil.yH(connection.sG("SupportEnhancedSQL"), true);
try {
base.Execute(operation, (IQueryProgress)this);
}
catch (ConfigurationError e) {
// ThrowQueryError turns known Salesforce messages into a QueryError. Only when it returns without
// throwing does the enhanced-SQL check below run.
string message = SafeStringUtil.qP(e);
ThrowQueryError(message);
if (enhancedSql) {
string lowerMessage = message.ToLower();
// With SupportEnhancedSQL on, an invalid-ID-field error ends the query with no rows instead of
// failing. Any other error is rethrown unchanged.
if (lowerMessage.Contains("invalid id field:") || lowerMessage.Contains("invalid_id_field")) {
return;
}
throw e;}
else {
throw e;}
}
finally {
// Runs on success and on failure, so rows that are still buffered are flushed either way.
if (!(rowWriter==null)) rowWriter.Complete();}
}
}
}
/// <summary>
/// Produces the request options and the operation for a non-passthrough query. It may return null
/// once it has run the OrderItemsRest query itself.
/// </summary>
private IOperation CreateStandardOperation(IExecutionContext ctx) {
bool useBulk = SafeStringUtil.yH(connection.sG("usebulkapi"), false);
// Bulk v2 needs usebulkapi plus BulkAPIVersion v2. Example: usebulkapi=true with v2 gives
// useBulk=false and useBulkV2=true, so bufferRows stays false. Any other version leaves
// useBulk=true, so bufferRows becomes true.
bool useBulkV2 = useBulk && SafeStringUtil.yA(connection.sG("BulkAPIVersion"), "v2");
bool bufferRows = false;
if (useBulkV2) {
useBulk = false;
}
bufferRows = useBulk;
if (query.W() == DmlAction.View || query.W() == DmlAction.StoredProcedure) {
throw ErrorMessages.CreateException("300", "Only Tables can be used as DDL targets.", new object[0]);
}
string soql = ctx.AX("SOQL");
// A SOQL value in the query metadata overrides the SOQL value from the context.
if (query != null && !(SafeStringUtil.Pd(MetadataHelper.XR(query.L().Ph(), "SOQL")))) {
soql = MetadataHelper.XR(query.L().Ph(), "SOQL");
}
string tableName = query.i().b();
// Tables with this prefix are renamed to their underlying entity's name when one is present.
if (tableName.StartsWith("mj1234567890")) {
EntityDefinition entity = query.i().PN().S();
if (entity != null && entity.U() != null) {
tableName = entity.U();
}
}
// OrderItemsRest is run here by its own command. The null return tells Execute there is nothing
// left to run.
if (SafeStringUtil.yA(tableName, "OrderItemsRest")) {
if (bufferRows) {
ColumnListBuilder orderColumns = MetadataHelper.XP(ctx, "OrderItemsRest");
string[] orderColumnNames = new string[orderColumns.a()];
for (int index = 0; index < orderColumnNames.Length; index++) {
orderColumnNames[index] = orderColumns.S(index);
}
// In bulk mode its rows go through a row writer with pages of 2000. The writer is completed here
// and again in Execute's finally block.
rowWriter = new QueryPageRowWriter(context, orderColumnNames, 2000);
ctx.NM(new OrderItemsRestQuery(), requestOptions, (IQueryProgress) rowWriter);
rowWriter.Complete();
}
else {
ctx.sC(new OrderItemsRestQuery(), requestOptions);
}
return null;
}
if (SafeStringUtil.yf(connection.sG("PhantomTables"), false)) {
try {
// A lookup failure is swallowed, so the query still runs, just without ArchiveMode.
IFieldDescription[] descriptions = connection.eY(connection.TY(), connection.TN(), tableName);
if (descriptions.Length > 0) {
if (SafeStringUtil.yH(descriptions[0].FM("other:usequeryall"), false)) {
requestOptions.Ts("ArchiveMode", "true");
}
}
} catch (Exception) {
}
phantomTableName = tableName;
}
// Must run before the SELECT list is read: AddAllDayEventField can add IsAllDayEvent to the
// builder's field list.
eventEntity = this.FindEventEntity();
if (eventEntity != null) {
this.AddAllDayEventField();
}
isJoin = base.HasMoreRecords();
if (isJoin) {
isInnerJoin = queryBuilder.i();
}
string columnsText = queryBuilder.U();
string aliasMap = queryBuilder.O();
if (isJoin) {
tableName = SafeStringUtil.yi(queryBuilder.LK(), tableName);
requestOptions.Ts("IsJoin", "true");
requestOptions.Ts("IsC2pInnerJoin", "" + isInnerJoin);
string joinTables = queryBuilder.R();
requestOptions.Ts("JoinTables", joinTables);
((ConfigProvider) connection).YN("Parsing State: JoinRelations='" + joinTables + "'AliasMap='" + aliasMap + "'IsC2pInnerJoin='" + isInnerJoin + "'", 4);
} else {
((ConfigProvider) connection).YN("Parsing State: AliasMap='" + aliasMap + "'", 4);
requestOptions.Ts("IsJoin", "false");
}
string filterScope = connection.sG("FilterScope");
string objectName = tableName;
// From here tableName is the name that goes into the FROM clause, while objectName keeps the
// earlier name for metadata lookups.
tableName = SafeStringUtil.yi(ctx.AX("originaltablename"), SalesforceCommand.ResolveConceptualName(useFriendlyNames, connection, tableName));
string soqlText = "SELECT " + columnsText + " FROM " + tableName;
// A raw SOQL clause replaces every builder clause and is appended after the scope. Builder-side
// aggregate detection and LIMIT are skipped on this path.
if (soql != null && !(soql.Equals(""))) {
soqlText = AppendScope(soqlText, null, filterScope);
soqlText = soqlText + " " + soql;
}
else {
string where = queryBuilder.L();
string orderBy = queryBuilder.d();
string groupBy = queryBuilder.S();
string having = queryBuilder.m();
string limit = this.GetOffsetText();
// Clauses are added in SOQL order: USING SCOPE, WHERE, GROUP BY, HAVING, ORDER BY, then LIMIT.
soqlText = AppendScope(soqlText, queryBuilder.Lq(), filterScope);
if (where != null && !(where.Equals(""))) {
soqlText = soqlText + " WHERE " + where;
}
if (groupBy != null && !(groupBy.Equals(""))) {
soqlText = soqlText + " GROUP BY " + groupBy;
}
if (having != null && !(having.Equals(""))) {
soqlText = soqlText + " HAVING " + having;
}
if (orderBy != null && !(orderBy.Equals(""))) {
soqlText = soqlText + " ORDER BY " + orderBy;
}
bool hasAggregate = false;
string upperText = soqlText.ToUpper();
string[] functionNames = SalesforceProviderSetup.AggregateFunctionNames;string functionName;
for (int functionIndex = 0; functionIndex < functionNames.Length; ++functionIndex) {
functionName = functionNames[functionIndex];
// These two functions wrap values rather than aggregate them, so they never mark the query as
// aggregate.
if (functionName.Equals("CONVERTCURRENCY") || functionName.Equals("TOLABEL")) {
continue;
}
// A match needs the upper-cased function name directly followed by "(" anywhere in the text built
// so far.
if (upperText.Contains("" + functionName + "(")) {
hasAggregate = true;
break;
}
}
// isAggregate is forced true whenever the Pd test on the joined GROUP BY and HAVING text fails;
// otherwise it takes the result of the scan.
isAggregate = !SafeStringUtil.Pd(groupBy + having)?true:hasAggregate;
if (!(SafeStringUtil.Pd(limit))) {
// LIMIT is left out only when an aggregate function was found and the Pd test on the GROUP BY text
// holds.
if (!(hasAggregate && SafeStringUtil.Pd(groupBy))) {
soqlText = soqlText + " LIMIT " + limit;
}
}
// Chunking is allowed only when the Pd test holds for WHERE, ORDER BY and limit text joined
// together. Otherwise it stays at the value set here.
this.supportsChunking = SafeStringUtil.Pd(where + orderBy + limit);
ColumnListBuilder objectColumns = MetadataHelper.Xe(connection, objectName);
string idField = SalesforceCommand.GetIdFieldName(useFriendlyNames, objectColumns);
bool aggregatable = SafeStringUtil.yH(objectColumns.E(idField).FM("aggregatable"), false);
// A Count() query on an object whose Id field is not marked aggregatable gets its repeat path set
// to the SOAP query result element.
if (hasAggregate && SafeStringUtil.yS(soqlText, "Count()", true) && !aggregatable) {
requestOptions.Ts("RepeatElementPath", "/Envelope/Body/queryResponse/result");
}
}
requestOptions.Ts("batchsize", "2000");
requestOptions.Ts("query", soqlText);
if (!(SafeStringUtil.Pd(aliasMap))) {
requestOptions.Ts("aliasmapping", aliasMap);
}
ColumnListBuilder columnMetadata = MetadataHelper.XP(ctx, objectName);
WriteAggregatedFields(columnMetadata, requestOptions, "xmlcompoundfieldname", "xmlaggregatedfields");
if (aggregateCompoundFields) {
WriteAggregatedFields(columnMetadata, requestOptions, "compoundfieldname", "aggregatedfields");
}
// Bulk is dropped if any selected entity field is base64Binary while binary values are included.
// Joins and aggregates never reach the bulk path anyway.
if (!this.excludeBinary && (useBulk || useBulkV2) && !isJoin && !isAggregate) {
ItemEnumerator<FieldDescriptor> binaryCheck = query.i().PB().n();
try {
while (binaryCheck.MoveNext()) {
FieldDescriptor field = binaryCheck.Current;
if (field is EntityFieldDescriptor) {
int columnIndex = columnMetadata.K(field.j(), field.R());
if (columnIndex > -1 && SafeStringUtil.yA(columnMetadata.L(columnIndex).FM("int_DSType"), "xsd:base64Binary")) {
useBulk = false;
useBulkV2 = false;
break;
}
}
}
} finally {
if (binaryCheck != null) ((System.IDisposable) binaryCheck).Dispose();}
}
if (useDisplayNames || stripCustomSuffix) {
requestOptions.Ts("aliasmapping", BuildAliasMapping(aliasMap, ColumnResolver.CollectSources(queryBuilder.Lp()), connection));
}
// Bulk v1 gets chunking, parallelism and a download folder and returns BulkQueryOperation. Bulk v2
// only passes the continuation token and returns BulkQueryJob.
if ((useBulk || useBulkV2) && !isJoin && !isAggregate) {
if (useBulk) {
requestOptions.Ts("chunksize", connection.sG("ChunkSize"));
requestOptions.Ts("rows@next", this.nextRowsToken);
requestOptions.Ts("objectname", tableName);
requestOptions.Ts("bulkQuerySupportsChunking", ""+this.supportsChunking);
if (this.excludeBinary) {
ItemList<int> dummyFields = queryBuilder.Ld();
for (int fieldIndex = 0; fieldIndex < dummyFields.Pk(); fieldIndex++) {
requestOptions.NX("bulkquerydummyfields", "" + dummyFields.lM(fieldIndex), fieldIndex);
}
}
bool hasOrdering = query.L() != null && query.L().PG() != null && query.L().PG().U() > 0;
// Parallel batches are turned off when the query has ordering, since batches that finish out of
// order would break it.
requestOptions.Ts("allowparallel", hasOrdering?"false":"true");
string tempDirectory = connection.sG("temporarydirectory");
if (SafeStringUtil.Pd(tempDirectory)) {
tempDirectory = SafeStringUtil.t();
}
string downloadDirectory = SafeStringUtil.n(tempDirectory, "evdefen-sf-" + SafeStringUtil.c());
requestOptions.Ts("batchdownloaddir", downloadDirectory);
SafeStringUtil.MM(downloadDirectory);
return new BulkQueryOperation();
}
requestOptions.Ts("rows@next", this.nextRowsToken);
return new BulkQueryJob();
}
// Only bulk v1 reaches this point with buffering on. Join columns are named source.field, and
// other columns use the field's own name.
if (bufferRows) {
EnumerableList<FieldDescriptor> selectedFields = query.i().PB();
string[] columnNames = new string[selectedFields.U()];
int position = 0;
ItemEnumerator<FieldDescriptor> fieldEnumerator = selectedFields.n();
try {
while (fieldEnumerator.MoveNext()) {
FieldDescriptor selected = fieldEnumerator.Current;
if (isJoin && !(SafeStringUtil.Pd(selected.p()))) {
columnNames[position] = selected.p() + "." + selected.j();
}
else {
columnNames[position] = selected.R();
}
++position;
}
} finally {
if (fieldEnumerator != null) ((System.IDisposable) fieldEnumerator).Dispose();}
int batchSize = 2000;
if (!(SafeStringUtil.Pd(connection.sG("batchsize")))) {
batchSize = SafeStringUtil.yk(connection.sG("batchsize"), batchSize);
}
rowWriter = new QueryPageRowWriter(context, columnNames, batchSize);
}
// A continuation token switches to query-more paging; otherwise the first page is fetched with
// QueryOperation2.
if (this.nextRowsToken != null) {
requestOptions.Ts("querylocator", this.nextRowsToken);
return new QueryMoreStep();
}
return new QueryOperation2();
}
/// <summary>
/// Parses the raw SOQL to describe its output columns and emits them as schema rows. It then binds
/// parameters and sets passthrough request options.
/// </summary>
private IOperation CreatePassthroughOperation(IExecutionContext ctx) {
int behavior = (int) ctx.Ar("behavior");
bool schemaOnly = BehaviorFlags.L(behavior);
string soql = query.y();
bool firstPage = SafeStringUtil.Pd(this.nextRowsToken);
SoqlSchemaResolver resolver = new SoqlSchemaResolver();
SoqlQuery parsedQuery = resolver.ParseQuery(soql);
if (metadataCache != null) {
metadataCache.er(2, "[Salesforce] ", "Extracted projection from input SOQL.");
metadataCache.er(2, "[Salesforce] ", "Input: " + soql);
metadataCache.er(2, "[Salesforce] ", "Output: " + parsedQuery);
}
ProjectionContext projection = new ProjectionContext((ConfigProvider) connection);
ItemList<CountMarker> outputs = resolver.DescribeOutputs(parsedQuery, projection);
QueryParameters parameters = (QueryParameters) ctx.Ar("parameters");
soql = resolver.BindParameters(soql, parsedQuery, parameters);
bool archiveMode = resolver.HasFlaggedRootSource(parsedQuery);
bool selfContained = parsedQuery.IsSelfContained();
// A query whose only output is a count yields a single schema column named COUNT of type long.
if (outputs.Pk() == 1 && outputs.lM(0).IsCount()) {
requestOptions.Ts("passthroughbasiccount", "true");
ctx.su("@isschema", "true");
ctx.su("ColumnName", "COUNT");
ctx.su("DataTypeName", "long");
ctx.IM();
}
else {
int position = 0;
ItemCursor<CountMarker> cursor = outputs.S();
try {
while (cursor.MoveNext()) {
CountMarker output = cursor.Current;
// Schema rows are written only on the first page. The output column list is sent on every page.
if (firstPage) {
ctx.su("@isschema", "true");
ctx.su("ColumnName", output.Value);
ctx.su("DataTypeName", output.Label);
if (output.Source != null) {
// Key and generated flags are reported only when the parsed query is not self-contained.
if (!selfContained) {
ctx.su("IsKey", "" + (output.Source.jr()?"true":"false"));
ctx.su("IsDBGenerated", "" + (output.Source.c()?"true":"false"));
}
if (!(SafeStringUtil.Pd(output.Source.jb()))) {
ctx.su("Description", output.Source.jb());
}
ctx.su("NumericPrecision", "" + output.Source.t());
ctx.su("NumericScale", "" + output.Source.a());
ctx.su("ColumnSize", "" + output.Source.d());
}
ctx.IM();
}
requestOptions.NX("passthroughoutputcols", output.Value, position);
++position;
}
} finally {
if (cursor != null) ((System.IDisposable) cursor).Dispose();}
}
// Schema-only calls stop after the schema rows, and Execute runs nothing.
if (schemaOnly) {
return null;
}
if (archiveMode) {
requestOptions.Ts("ArchiveMode", "true");
}
requestOptions.Ts("query", soql);
requestOptions.Ts("batchsize", "2000");
requestOptions.Ts("querypassthrough", "true");
if (!(SafeStringUtil.Pd(this.nextRowsToken))) {
requestOptions.Ts("querylocator", this.nextRowsToken);
return new QueryMoreStep();
}
return new QueryOperation2();
}
/// <summary>
/// Called once per fetched record. It fixes column names, trims all-day event dates, then either
/// writes the row to the context or buffers it.
/// </summary>
public void ProcessRecord(IOptionBag record) {
EntityDefinition source;
if (useFriendlyNames && columnMap == null) {
columnMap = (ColumnDictionary) record.Il();
// Without a phantom table every source in the query is mapped. Keys are qualified with the
// source's n() value when the query is a join.
if (SafeStringUtil.Pd(phantomTableName)) {
ItemEnumerator<EntityDefinition> sources = ColumnResolver.CollectSources(queryBuilder.Lp()).n();
try {
while (sources.MoveNext()) {
source = sources.Current;
MapColumnNames(columnMap, MetadataHelper.Xe(connection, source.U()), "internal", isJoin, source.n());
}
} finally {
if (sources != null) ((System.IDisposable) sources).Dispose();}
}
else {
MapColumnNames(columnMap, MetadataHelper.Xe(connection, phantomTableName), "internal", isJoin, phantomTableName);
}
}
if (eventEntity != null) {
// The unqualified field is checked first. The qualified name is used only when the unqualified one
// is not "true", as in joins.
if ("true".Equals(record.Gk("IsAllDayEvent"))) {
TruncateToDate(record, "StartDateTime");
TruncateToDate(record, "EndDateTime");
} else {
if ("true".Equals(record.Gk(eventEntity.n() + ".IsAllDayEvent"))) {
TruncateToDate(record, eventEntity.n() + ".StartDateTime");
TruncateToDate(record, eventEntity.n() + ".EndDateTime");
}
}
}
if (rowWriter == null) {
context.IM();
return;
}
rowWriter.ProcessRow(record);
}
/// <summary>
/// The scope given in the query wins over the FilterScope default. A scope of NONE adds no USING
/// SCOPE clause.
/// </summary>
private static string AppendScope(string soql, string scope, string defaultScope) {
string effectiveScope = SafeStringUtil.yi(scope, defaultScope);
if (!(SafeStringUtil.Pd(effectiveScope) || SafeStringUtil.yA(effectiveScope, "NONE"))) {
soql = soql + " USING SCOPE " + effectiveScope;
}
return soql;
}
/// <summary>
/// Keeps only the text before the first 'T' and writes it back in yyyy-MM-dd form. For example, a
/// value of the form date T time keeps just the date part.
/// </summary>
private static void TruncateToDate(IOptionBag record, string fieldName) {
string value = record.Gk(fieldName);
if (!(SafeStringUtil.Pd(value))) {
string datePart = ColumnPathHelper.d(value, 0, value.IndexOf('T'));
record.Ts(fieldName, DateFormatter.U(datePart, "yyyy-MM-dd", false).ToString());
}
}
/// <summary>
/// Extends the alias map with internal=name pairs for each source column whose internal name
/// differs from its name. A ';' is inserted first if the existing map does not already end in one.
/// </summary>
private static string BuildAliasMapping(string aliasMap, EnumerableList<EntityDefinition> sources, IConnection conn) {
QueryTextBuilder builder = new QueryTextBuilder(aliasMap);
if (builder.p() > 0 && builder.x(builder.p() - 1) != ';') {
builder.GD(";");
}
ItemEnumerator<EntityDefinition> sourceEnumerator = sources.n();
try {
while (sourceEnumerator.MoveNext()) {
EntityDefinition source = sourceEnumerator.Current;
ColumnDescriptor[] columns = MetadataHelper.Xe(conn, source.U()).XY();
for (int index = 0; index < columns.Length; index++) {
ColumnDescriptor column = columns[index];
string internalName = SalesforceCommand.GetInternalName(column);
if (!(SafeStringUtil.Pd(internalName) || SafeStringUtil.yA(column.Q(), internalName))) {
builder.GD(internalName).GD("=").GD(column.Q()).GD(";");
}
}
}
} finally {
if (sourceEnumerator != null) ((System.IDisposable) sourceEnumerator).Dispose();}
string mapping;
if (builder.p() > 0) {
// The result stops one character before the builder's end, which drops the ';' after the last
// pair.
mapping = ColumnPathHelper.E(builder, 0, builder.p() - 1);
}
else {
mapping = "";
}
return mapping;
}
/// <summary>
/// Gathers each column's value for attributeName as keys in a map that share one marker object. It
/// writes them as name; pairs under optionName, and sets nothing when no column has the attribute.
/// </summary>
private static void WriteAggregatedFields(ColumnListBuilder columns, IOptionBag options, string attributeName, string optionName) {
QueryTextBuilder builder = new QueryTextBuilder();
ConnectorTypeMap<string, object> names = new ConnectorTypeMap<string, object>();
object marker = new object();
ColumnDescriptor[] descriptors = columns.XY();
for (int index = 0; index < descriptors.Length; index++) {
ColumnDescriptor column = descriptors[index];
if (!(SafeStringUtil.Pd(column.FM(attributeName)))) {
names.hA(column.FM(attributeName), marker);
}
}
if (names.d() > 0) {
DictionaryCursor cursor = SafeStringUtil.qt<string, object>(names);
while (cursor.oJ()) {
string name = (string) cursor.ow();
builder.GD(name).GD(";");
}
options.Ts(optionName, builder.ToString());
}
}
/// <summary>
/// Looks for the Event object in order: the root table, then the entity behind a prefixed table,
/// then related entities. It returns null when none is found.
/// </summary>
private EntityDefinition FindEventEntity() {
DescribeProvider source = (DescribeProvider) query.i();
EntityDefinition entity;
RelatedEntity related;
if (SafeStringUtil.yA(((IQueryObject) source).b(), "event")) {
return source.PN();
}
if (((IQueryObject) source).b().StartsWith("mj1234567890")) {
entity = source.PN().S();
if (entity != null && SafeStringUtil.yA(entity.U(), "event")) {
return entity;
}
}
ItemEnumerator<RelatedEntity> relatedEnumerator = source.Po().n();
try {
while (relatedEnumerator.MoveNext()) {
related = relatedEnumerator.Current;
if (SafeStringUtil.yA(related.S().U(), "event")) {
return related.S();
}
}
} finally {
if (relatedEnumerator != null) ((System.IDisposable) relatedEnumerator).Dispose();}
return null;
}
/// <summary>
/// Renames map keys from a column's attribute value to its lower-cased column name, qualified with
/// the prefix when asked. When the target name already exists, the rename is held back.
/// </summary>
public static void MapColumnNames(ColumnDictionary columnMap, ColumnListBuilder columns, string attributeName, bool qualify, string prefix) {
string columnName;
int position;
ConnectorTypeMap<string, int> pending = new ConnectorTypeMap<string, int>();
ColumnDescriptor[] descriptors = columns.XY();
for (int index = 0; index < descriptors.Length; index++) {
ColumnDescriptor column = descriptors[index];
columnName = column.Q().ToLower();
string key = (qualify ? prefix + "." : "") + SafeStringUtil.ym(column.FM(attributeName), "/", "_");
if (!(SafeStringUtil.Pd(key))) {
key = key.ToLower();
// The old key is removed only when the target is free. In the held-back case both keys remain.
if (columnMap.ContainsKey(key)) {
position = (int) columnMap.U(key);
string target = (qualify ? SafeStringUtil.PM(prefix) + "." : "") + columnName;
if (!(columnMap.ContainsKey(target))) {
columnMap.Remove(key);
columnMap.d(target, (object) position);
}
else {
pending.hA(target, position);
}
}
}
}
// Held-back entries are written only after the scan, so they cannot change the ContainsKey checks
// made for later columns.
DictionaryCursor cursor = pending.v();
while (cursor.oJ()) {
columnName = (string) cursor.ow();
position = pending.U(columnName);
columnMap.d(columnName, (object) position);
}
}
/// <summary>
/// IsAllDayEvent is added only when Event metadata has that column and the query selects
/// StartDateTime or EndDateTime. Otherwise eventEntity is cleared, which turns off date trimming in
/// ProcessRecord.
/// </summary>
private void AddAllDayEventField() {
ColumnListBuilder eventColumns = MetadataHelper.XP(context, "event");
int allDayIndex = eventColumns.K("IsAllDayEvent", (string[]) null);
if (allDayIndex > -1) {
string[] dateFields = new string[2];
dateFields[0] = "StartDateTime";
dateFields[1] = "EndDateTime";
EnumerableList<FieldDescriptor> fields = queryBuilder.Lp().PB();
bool selectsDates = false;
ItemEnumerator<FieldDescriptor> fieldEnumerator = fields.n();
try {
while (fieldEnumerator.MoveNext()) {
FieldDescriptor field = fieldEnumerator.Current;
if (field is EntityFieldDescriptor && SafeStringUtil.yy(dateFields, field.j(), true)) {
selectsDates = true;
break;
}
}
} finally {
if (fieldEnumerator != null) ((System.IDisposable) fieldEnumerator).Dispose();}
if (selectsDates) {
queryBuilder.Lp().PB().Add(new EntityFieldDescriptor(eventEntity, "IsAllDayEvent"));
} else {
eventEntity = null;
}
} else {
eventEntity = null;
}
}
/// <summary>
/// Throws a QueryError naming the required columns when the message matches a known pattern.
/// Otherwise it returns and the caller decides what to do.
/// </summary>
private void ThrowQueryError(string message) {
int malformedIndex = message.IndexOf("[sf:MALFORMED_QUERY]");
int unsupportedIndex = message.IndexOf("[sf:EXTERNAL_OBJECT_UNSUPPORTED_EXCEPTION]");
if (malformedIndex >= 0) {
int position = message.IndexOf("column is required");
if (position >= 0) {
string requiredColumns = ColumnPathHelper.TP(message, position);
requiredColumns = ColumnPathHelper.d(requiredColumns, requiredColumns.IndexOf("[") + 1, requiredColumns.IndexOf("]"));
throw new QueryError("500", SafeStringUtil.kf(requiredColumns, ","));
}
if (SafeStringUtil.yS(message, "Implementation restriction: When querying the Vote object, you must filter using the following syntax", true)) {
throw new QueryError("500", new string[] { "ParentId", "ParentType", "Id" });
}
} else {
if (unsupportedIndex >= 0) {
int position = message.IndexOf("Where clauses should contain");
if (position >= 0) {
// The offset of 29 skips the 28-character phrase plus one more character. The end stops two
// characters short of the message end.
string requiredFields = ColumnPathHelper.d(message, position + 29, message.Length - 2);
throw new QueryError("500", SafeStringUtil.kf(requiredFields, ","));
}
position = message.IndexOf("The WHERE clause must contain a ");
if (position >= 0) {
// The offset of 32 is exactly the length of the phrase "The WHERE clause must contain a ".
string requiredExpression = ColumnPathHelper.d(message, position + 32, message.IndexOf("field expression"));
throw new QueryError("500", SafeStringUtil.kf(requiredExpression, ","));
}
}
}
}
/// <summary>
/// supportsChunking starts true but is reset while the SOQL is built from the query builder.
/// </summary>
private bool isJoin = false, isAggregate = false, excludeBinary = false, supportsChunking = true, isInnerJoin = false;
private EntityDefinition eventEntity = null;
}

/// <summary>
/// Reads an order and its items over the REST commerce API. The first request collects URLs, and
/// each URL is then fetched.
/// </summary>
class OrderItemsRestQuery : SalesforceCommand, IOperation, IResponseHandler {
public void Execute(IExecutionContext ctx) {
Initialize(ctx);
string orderId = MetadataHelper.XR(query.L().Ph(), "OrderId");
// The order id must come from the query metadata; without it nothing is requested.
if (SafeStringUtil.Pd(orderId)) {
throw ErrorMessages.CreateException("", "OrderId is required when executing SELECT statements against the OrderItemsRest table.", new object[0]);
}
string apiVersion = SafeStringUtil.yi(connection.sG("ApiVersion"), "56.0");
SendRequest(ctx, SafeStringUtil.yi(requestOptions.Gk("ServerUrl"), "/services/.*", "/services/data/v" + apiVersion + "/commerce/sale/order/") + orderId);
// Switching the flag changes both the record path in SendRequest and the handling in
// ProcessOrderItems for every later request.
collectingUrls = false;
ItemCursor<string> cursor = itemUrls.S();
try {
while (cursor.MoveNext()) {
string itemUrl = cursor.Current;
SendRequest(ctx, SafeStringUtil.yi(requestOptions.Gk("ServerUrl"), "/services/.*", itemUrl));
}
} finally {
if (cursor != null) ((System.IDisposable) cursor).Dispose();}
}
/// <summary>
/// Works in three stages, switched by flags. First it collects the order's own URL and its item
/// URLs. The next response becomes the header values, and every response after that becomes a row.
/// </summary>
public void ProcessOrderItems(IExecutionContext ctx) {
int index;
if (collectingUrls) {
itemUrls.Add(ctx.IN().Gk("attributes.url"));
// Item URLs are read by index until the Pd test on the next index's URL fails.
for (index = 0; !(SafeStringUtil.Pd(ctx.IN().Gk("orderitems.records." + index + ".attributes.url"))); index++) {
itemUrls.Add(ctx.IN().Gk("orderitems.records." + index + ".attributes.url"));
}
}
else {
if (readingHeader) {
string[] keys = ctx.IN().IX();
for (index = 0; index < keys.Length; index++) {
headerValues.Add(keys[index]);
headerValues.Add(ctx.IN().Gk(keys[index]));
}
readingHeader = false;
}
else {
// headerValues holds key and value pairs, hence the step of two. Example: keys Id and Status are
// stored as [Id, v1, Status, v2], which writes OrderId=v1 and OrderStatus=v2 on every item row.
for (index = 0; index < headerValues.Pk(); ++index, ++index) {
ctx.su("Order" + headerValues.lM(index), headerValues.lM(index + 1));
}
ctx.IM();
}
}
}
public string GetDescription() {
return null;
}
/// <summary>
/// Sends one JSON GET with a bearer session header. This object is registered with the reader to
/// handle responses. Records are read from /json/records while collecting URLs and from /json
/// afterwards.
/// </summary>
private void SendRequest(IExecutionContext ctx, string url) {
HttpRequest request = new HttpRequest(requestOptions);
request.XN(url);
request.II("Bearer " + requestOptions.Gk("SessionId"));
request.Ib("application/json");
request.m("application/json");
ConnectorTypeMap<string, string[]> errorPaths = new ConnectorTypeMap<string, string[]>();
errorPaths.hA("errorcodepath", new string[] { "/json/errorCode" });
errorPaths.hA("errormessagepath", new string[] { "/json/message" });
ErrorPathConfig errorConfig = new ErrorPathConfig(errorPaths);
JsonReader reader = new JsonReader(ctx);
ItemList<string> recordPaths = new ItemList<string>();
if (collectingUrls) {
recordPaths.Add("/json/records");
} else {
recordPaths.Add("/json");
}
reader.hl(recordPaths);
reader.n((IResponseHandler) this);
reader.c(errorConfig);
try {
new BulkHttpRequest(request, reader, SalesforceCommand.GetDecoderReplacement(ctx)).Get();
} catch (ConfigurationError) {
ConfigurationError error = errorConfig.g();
if (error != null) {
string message = SafeStringUtil.qP(error);
// This one message becomes OrderItemException. Other errors found through the error paths are
// rethrown as found, and failures without one rethrow the original.
if (message.Contains("[INVALID_FILTER_VALUE] No records return for given filter criteria and Order Id")) {
throw new OrderItemException(message);
}
throw error;
}
throw; }
}
private readonly ItemList<string> itemUrls = new ItemList<string>();
private readonly ItemList<string> headerValues = new ItemList<string>();
private bool collectingUrls = true, readingHeader = true;
}

/// <summary>
/// Three option flags, all off by default.
/// </summary>
class ExecutionFlags {
public bool useBulkApi = false, useQueryAll = false, usePhantomTables = false;
}

partial class QueryState {
QueryOperation operation;
QueryState.QueryPhase phase;
public string primaryObject;
public string secondaryObject;
public string fieldName;
public string primaryField;
public string secondaryField;
public string objectName;
public string alias;
public string label;
public string description;
public bool hasPendingChanges = false;
/// <summary>
/// The starting phase IN is none of EQ, IS or GT, so all three phase checks return false until
/// SetPhase is called.
/// </summary>
public QueryState() {
operation = QueryOperation.CallSp;
phase = QueryState.QueryPhase.IN;
}
public bool IsInitialPhase() { return phase == QueryState.QueryPhase.EQ; }
public bool IsActivePhase() { return phase == QueryState.QueryPhase.IS; }
public bool IsCompletePhase() { return phase == QueryState.QueryPhase.GT; }
public QueryOperation GetOperation() { return operation; }
/// <summary>
/// Matches only for a Select operation whose object and field equal the secondary pair.
/// </summary>
public bool MatchesSecondaryTarget() { return operation == QueryOperation.Select && SafeStringUtil.yA(objectName, secondaryObject) && SafeStringUtil.yA(fieldName, secondaryField); }
public bool MatchesPrimaryTarget() { return SafeStringUtil.yA(objectName, primaryObject) && SafeStringUtil.yA(fieldName, primaryField); }
public void SetOperation(QueryOperation value) { operation = value; }
public void SetPhase(QueryState.QueryPhase value) { phase = value; }
public bool MatchesAnyTarget() { return MatchesSecondaryTarget() || MatchesPrimaryTarget(); }
}
}
