/*
 * Runs an INSERT through the connection using one of several strategies. Prepare binds and
 * normalizes the statement, validates the target table and columns, and stores an insert mode
 * last. Build then dispatches on that mode: a single planned execution, a bulk path that stages
 * rows in a temporary table and inserts from it with INSERT ... SELECT, a batch command with one
 * parameter set per row, or one parameterized execution per row. When UpdateLastResultInfo is set,
 * outcomes are written as rows of the LastResultInfo state table. Cleanup drops temporary tables
 * and closes any reader that was kept.
 */
using System;

namespace Archiving {
  internal class InsertCommand : CacheStatementBase {
  /// <summary>
  /// Set by ResolveInsertMode: 0 is a single execution, 1 is bulk, and 3 is the batch manager. Any
  /// other value, including 2, runs rows one at a time.
  /// </summary>
  protected internal int insertMode;

  /// <summary>
  /// The setting read by ResolveInsertMode to override the detected mode.
  /// </summary>
  protected internal ContextKey batchModeSetting;

  /// <summary>
  /// Set by the PreBuildBatchParameters option. It makes ExecuteWithBatchManager clear each row's
  /// parameter list after adding it to the batch.
  /// </summary>
  protected internal bool preBuildBatch = false;

  /// <summary>
  /// Fetched once by GetColumns and then reused. It is not refetched if targetTable changes
  /// afterwards.
  /// </summary>
  protected internal ColumnDefinition[] cachedColumns;

  /// <summary>
  /// Kept by CompleteExecution when flag 32 is set; Cleanup closes it and clears it.
  /// </summary>
  protected internal CacheReader pendingResult;

  /// <summary>
  /// Zero means not yet loaded; GetRetryCount fetches the value and stores it on first use.
  /// </summary>
  protected internal int cachedRetryCount = 0;

  /// <summary>
  /// When a metadata lookup throws, this allows building column definitions from the statement's
  /// own clauses instead of rethrowing.
  /// </summary>
  protected internal bool fallbackEnabled = false;

  public InsertCommand() {
insertMode = 0;
this.batchModeSetting = ContextKey.BatchMode;
}

  public override void Initialize() {
base.Initialize();
fallbackEnabled = connection.GetBoolSettingOr(ContextKey.MetadataFallback, false);
string[] options = connection.GetStringArrayOr(ContextKey.Other, null);
if (StringUtil.HasItem(options, "PreBuildBatchParameters")) {
preBuildBatch = true;
}
}

  /// <summary>
  /// Drops the temporary table only for INSERT ... SELECT when dropTempTable is set. Close errors
  /// on the kept reader are ignored so that the base cleanup still runs.
  /// </summary>
  public override void Cleanup() {
if (HasTargetRow() && dropTempTable) {
ConnectionState state = connection.GetSchemaReader();
ObjectName table = this.GetTargetTable();
if (table != null && state.Contains(table)) {
state.Drop(table);
}
}
if (this.pendingResult != null) {
try {
this.pendingResult.Close();
} catch (Exception) {
}
this.pendingResult = null;
}
base.Cleanup();
}

  /// <summary>
  /// Mode 2 and any unrecognized value fall through to ExecuteMultiple.
  /// </summary>
  public override CacheReader Build() {
CacheReader result;
if (this.insertMode == 0) {
result = this.ExecuteSingle();
} else if (this.insertMode == 1) {
result = this.ExecuteBulk();
} else if (this.insertMode == 3) {
result = this.ExecuteWithBatchManager();
} else {
result = ExecuteMultiple();
}

return result;
}

  protected internal CacheReader ExecuteSingle() {
ConnectionCore core = this.GetConnectionCore();
CacheReader result;
try {
try {
// Reuses the existing plan only when both the plan and the cached statement are present. Otherwise
// it resolves the table again and builds a new plan.
if (this.executionPlan == null || base.cachedStatement == null) {
this.targetTable = ResolveTargetTable();
PlanOwner owner = new PlanOwner(this.statement, base.cacheOptions, (string)null, this.GetPlanName());
this.executionPlan = this.CreatePlan(core, owner);
}
result = core.Execute(executionPlan, this.parameters, this.flags);
} catch (Exception ex) {
// For a VALUES insert, records a failed LastResultInfo row and then rethrows. The row holds false,
// null, the error message, null and 0, padded with nulls to the table's column count.
if (connection.GetBoolSetting("UpdateLastResultInfo", false) && !HasTargetRow()) {
ConnectionState state = connection.GetSchemaReader();
ClearResultInfo();
int columnCount = state.GetColumns().GetLength();
CookieCollection row = new CookieCollection();
row.Add("false");
row.Add(null);
row.Add(StringUtil.GetExceptionMessage(ex));
row.Add(null);
row.Add("0");
while (row.GetCount() < columnCount) {
row.Add(null);
}
state.AddRow(ConnectionState.LastResultInfo, row);
}
throw;
}
} finally {
// Runs whether or not execution succeeded, so the temporary source of an INSERT ... SELECT is
// removed even after an error.
if (dropTempTable && HasTargetRow()) {
ConnectionState state = connection.GetSchemaReader();
ObjectName table = GetTargetTable();
if (table != null && state.Contains(table)) {
state.Drop(table);
}
}
}
try {
this.InvalidateCache();
} catch (Exception) {
if (result != null) {
try {
result.Close();
} catch (Exception) {
}
}

throw;
}
return result;
}

  protected internal override void BeginExecution() {
if (this.resetResultInfo && HasTargetRow()) {
this.ClearResultInfo();
}

base.BeginExecution();
}

  protected internal override void EnsureReady() {
if (!this.connection.HasCachedFlag()) {
Analyze();
}
}

  /// <summary>
  /// Runs only without the cached flag. The target table is resolved after ProcessValues has
  /// changed the statement, and validation then uses it.
  /// </summary>
  public override void Prepare() {
if (!connection.HasCachedFlag()) {
this.Analyze();
if (ProcessValues()) {
this.targetTable = this.ResolveTargetTable();
}
if (!this.connection.GetSettings().IsOffline() && this.validateOperation) {
ValidateTableOperation();
}
string[] checks = this.connection.GetStringArrayOr(ContextKey.ColumnValidation, null);
if (!this.connection.GetSettings().IsOffline() && checks != null && checks.Length > 0) {
ValidateColumns(this.statement.AsDelete(), GetColumns(GetVisitContext()), checks);
}
if (HasTargetRow()) {
InsertStatement2 insert = this.statement.AsDelete();
// An explicit column list must match the select list in count; for example, 3 columns with a
// 2-item select list is rejected.
if (insert.GetColumns().GetCount() > 0 && insert.GetColumns().GetCount() != insert.GetSelect().GetSelectList().GetCount()) {
throw ErrorFactory3.Create(ErrorCode.NotSupported, "Column count does not match value count.", new object[0]);
}
}
this.insertMode = ResolveInsertMode();
}
}

  public override void Validate() {
base.Validate();
// A restricted command needs operation flag Bit1 to insert. Without the cached flag, INSERT ...
// SELECT is rejected unless IsBulkInsert is true.
if (this.restricted && !connection.HasOperationFlag(OperationFlags.Bit1) && statement.AsDelete() != null) {
throw CreateUnsupportedException("InsertStatement","INSERT");
}
if (!connection.HasCachedFlag()) {
if (HasTargetRow() && !IsBulkInsert()) {
throw ErrorFactory3.Create(ErrorCode.NotSupported, "Batch operations are not supported.", new object[0]);
}
}
}

  /// <summary>
  /// First updates the metadata cache with the result. For a VALUES insert with
  /// UpdateLastResultInfo set, it writes one success row per cached row: five fixed leading values,
  /// with the remaining columns filled by alias from the row source starting at index 5.
  /// </summary>
  protected internal override CacheReader CompleteExecution(CacheReader reader) {
reader = base.CompleteExecution(reader);
ResultSet cache = connection.GetMetadataCache();
cache.Update(this.targetTable, statement, reader);
if (connection.GetBoolSetting("UpdateLastResultInfo", false) && !HasTargetRow()) {
ClearResultInfo();
ConnectionState state = connection.GetSchemaReader();
ItemList2<IConfigSource> rows = cache.GetRows();
for (int i = 0; i < rows.GetLength(); i++) {
IConfigSource source = rows.GetItem(i);
CookieCollection row = new CookieCollection();
row.Add("true");
row.Add(null);
row.Add(null);
row.Add(null);
row.Add(string.Concat(cache.GetAffectedCount()));
ItemList2<ColumnDefinition> columns = state.GetColumns();
for (int column = 5; column < columns.GetLength(); column++) {
row.Add(source.GetValue(columns.GetItem(column).AliasName()));
}
state.AddRow(ConnectionState.LastResultInfo, row);
}
}
// The affected count is read before the reader may be closed. With flag 32, the cache's reader is
// kept in pendingResult instead.
int affected = reader.GetAffectedRows();
if ((this.flags & 32) > 0) {
this.pendingResult = cache.GetReader();
} else {
reader.Close();
}

return new CommandResultBuilder(connection, null).SetAffectedRows(affected).Build();
}

  /// <summary>
  /// The result reflects subquery rewriting, normalization changes, the base pass and column
  /// expansion. Binding only triggers a reparse and is not counted.
  /// </summary>
  public override bool ProcessValues() {
if (!connection.HasCachedFlag()) {
StatementBinder binder = new StatementBinder(connection);
if (connection.GetBoolSetting("AllowNormalizeBitAsBool", false)) {
binder.SetColumns(GetColumns(GetVisitContext()));
}
if (binder.Bind(statement)) {
Reparse(statement);
}
}
bool changed = this.RewriteSubquery();
// Custom rules come from the parent connection's raw setting; otherwise the default rule set is
// used.
string[] rules = HasCustomNormalization() ? (string[])parentConnection.GetRawSetting(ContextKey.NormalizationRules) : NormalizationRules.Default;
NormalizationRules normalization = NormalizationRules.Create(rules);
this.Normalize(statement, normalization);
changed |= normalization.HasChanges();
changed |= base.ProcessValues();
if (statement.GetKind() == StatementKind.Insert) {
InsertStatement2 insert = statement.AsDelete();
// The column list is filled from table metadata only when online and only for a VALUES insert that
// has no column list.
if (!connection.GetSettings().IsOffline() && insert.GetColumns().GetCount() == 0 && insert.GetSelect() == null) {
changed |= ExpandDefaultColumns(insert);
}
}
return changed;
}

  protected internal virtual bool HasTargetRow() {
return statement != null && statement.AsDelete() != null && statement.AsDelete().GetSelect() != null;
}

  protected internal virtual ObjectName GetTargetTable() {
ObjectName table;
if (statement != null && statement.AsDelete() != null && statement.AsDelete().GetSelect() != null) {
QueryBlock select = statement.AsDelete().GetSelect();
table = select.GetSource();
} else {
table = null;
}

return table;
}

  /// <summary>
  /// True when the batch manager type is General or the driver lists BULK_INSERT for this
  /// statement's node.
  /// </summary>
  protected internal virtual bool IsBulkInsert() {
return StringUtil.ContainsItem("General", connection.GetStringSetting(ContextKey.BatchManagerType)) || StringUtil.HasItem(connection.GetSupportedOperations(statement.GetNode()), "BULK_INSERT");
}

  /// <summary>
  /// For columns a and b on table T, this produces INSERT INTO T (a, b) SELECT a, b FROM followed
  /// by T's temp-table name. The driver provider formats the names.
  /// </summary>
  protected internal virtual string BuildInsertSelectSql(BufferList<Clause> columns, ColumnDefinition[] definitions) {
DriverProvider provider = DriverProvider.GetInstance();
string columnList = provider.FormatColumnList(columns);
HtmlWriter sql = new HtmlWriter();
sql.Append("INSERT INTO ").Append(provider.FormatTableName(this.targetTable)).Append(" (").Append(columnList).Append(") ").Append("SELECT ")
.Append(columnList).Append(" FROM "+ provider.FormatTableName(NameValidator.GetTempTableName(targetTable)));
return sql.ToString();
}

  /// <summary>
  /// INSERT ... SELECT always uses mode 0. Otherwise a non-blank batch mode setting overrides the
  /// detected mode, checked in the order NONE, BULK, MULTIPLE, BATCH_MANAGER. An unmatched value
  /// keeps the detected mode.
  /// </summary>
  protected internal int ResolveInsertMode() {
int result;
if (HasTargetRow()) {
result = 0;
} else {
int mode = DetermineInsertMode(GetVisitContext(), statement.GetNode());
string setting = connection.GetStringSetting(batchModeSetting);
if (!StringUtil.IsBlank(setting)) {
if (StringUtil.ContainsItem(setting, "NONE")) {
mode = 0;
} else if (StringUtil.ContainsItem(setting, "BULK")) {
mode = 1;
} else if (StringUtil.ContainsItem(setting, "MULTIPLE")) {
mode = 2;
} else if (StringUtil.ContainsItem(setting, "BATCH_MANAGER")) {
mode = 3;
}
}
result = mode;
}

return result;
}

  /// <summary>
  /// Zero or one value row runs as a single statement. With more rows, a General batch manager type
  /// wins over bulk support, and otherwise rows run one by one. For example, 5 rows with
  /// BULK_INSERT supported and another manager type give mode 1.
  /// </summary>
  protected internal virtual int DetermineInsertMode(IVisitContext context, SqlStatement2 node) {
int mode;
if (node is InsertStatement2) {
InsertStatement2 insert = (InsertStatement2)node;
BufferList<Expression[]> rows = insert.GetValueRows();
if (rows.GetCount() <= 1) {
mode = 0;
} else if (StringUtil.ContainsItem("General", connection.GetStringSetting(ContextKey.BatchManagerType))) {
mode = 3;
} else if (this.IsBulkInsert()) {
mode = 1;
} else {
mode = 2;
}
} else {
mode = 0;
}

return mode;
}

  /// <summary>
  /// Unless view updates are allowed, any matching view rejects the statement. Then, only when
  /// exactly one table matches, the table's property for this statement kind is checked; a missing
  /// value parses as true.
  /// </summary>
  protected internal void ValidateTableOperation() {
if (targetTable != null) {
if (!connection.GetBoolSetting(ContextKey.AllowViewUpdates)) {
TableInfo[] views = GetTableMetadata(GetVisitContext(), "VIEW");
if (views != null && views.Length > 0) {
throw ErrorFactory3.Create(ErrorCode.NotSupported, "Views cannot be inserted, updated or deleted.", new object[0]);
}
}
TableInfo[] tables = GetTableMetadata(GetVisitContext(), "TABLE");
if (tables != null && tables.Length == 1) {
string operation = null;
string property = null;
if (statement.GetKind() == StatementKind.Insert) {
property = "IsInsertable";
operation = "INSERT";
} else if (statement.GetKind() == StatementKind.Update) {
property = "IsUpdateable";
operation = "UPDATE";
} else if (statement.GetKind() == StatementKind.Delete) {
property = "IsDeletable";
operation = "DELETE";
} else if (statement.GetKind() == StatementKind.Upsert) {
property = "IsUpsertable";
operation = "UPSERT";
}
if (property != null && !StringUtil.ParseBool(tables[0].LookupValue(property), true)) {
throw ErrorFactory3.Create(ErrorCode.NotSupported, "Unable to perform \'{0}\' operation on \'{1}\' table.", new object[] { operation, targetTable.GetName() });
}
}
}
}

  protected internal virtual int GetRetryCount() {
if (cachedRetryCount == 0) {
this.cachedRetryCount = ValueHelper.GetRetryCount(this.connection, 1);
}

return this.cachedRetryCount;
}

  protected internal override ColumnDefinition[] GetColumns(IVisitContext context) {
if (cachedColumns == null) {
cachedColumns = context.GetColumns(this.targetTable.GetCatalog(), this.targetTable.GetSchema(), this.targetTable.GetName());
}

return cachedColumns;
}

  /// <summary>
  /// Round-trips the node through SQL text to get a freshly parsed statement and makes it the
  /// current statement. It applies parameters only when some are given and executes a new plan; the
  /// caller must close the returned reader.
  /// </summary>
  protected internal CacheReader ExecuteQuery(SqlStatement query, CommandParameterList values) {
SqlStatement2 node = query.GetNode();
query = SqlStatement.Parse(DriverProvider.GetInstance().ToSql(node));
this.SetStatement(query);
if (values != null && values.GetCount() > 0) {
ApplyParameters(query, values, parentConnection.GetConnectionInfo());
}
ConnectionCore core = this.GetConnectionCore();
PlanOwner owner = new PlanOwner(query, this.GetCacheOptions(), (string)null, (string)null);
this.executionPlan = this.CreatePlan(core, owner);
return core.Execute(executionPlan, values, GetExecuteFlags());
}

  protected internal void ClearResultInfo() {
ConnectionState state = connection.GetSchemaReader();
if (state.Contains(ConnectionState.LastResultInfo)) {
state.Drop(ConnectionState.LastResultInfo);
}

state.CreateResultInfo();
}

  /// <summary>
  /// Resets LastResultInfo, runs the query, and sums the affected counts from the resulting rows,
  /// where each negative count adds 1; counts 3 and -1 sum to 4. The first failed row throws with
  /// its message and status code, using BatchException when the code is missing.
  /// </summary>
  protected internal CacheReader ExecuteBatch(SqlStatement query, CommandParameterList values) {
this.ClearResultInfo();
this.ExecuteQuery(query, values).Close();
ConnectionState state = connection.GetSchemaReader();
TableReader reader = state.Open(ConnectionState.LastResultInfo);
int affected = 0;
int successColumn = reader.GetOrdinal("Success");
int affectedColumn = reader.GetOrdinal("AffectedRows");
int messageColumn = reader.GetOrdinal("ErrorMessage");
int statusColumn = reader.GetOrdinal("ErrorStatusCode");
while (reader.Read()) {
int rows = StringUtil.ParseInt(reader.GetString(affectedColumn), 1);
bool success = StringUtil.ParseBool(reader.GetString(successColumn), false);
if (success) {
affected += rows >= 0 ? rows : 1;
} else {
string code = StringUtil.Coalesce(reader.GetString(statusColumn), "BatchException");
string message = reader.GetString(messageColumn);
throw ExceptionFactory.CreateDefaultError(new ErrorReport.ErrorReportBuilder().SetCategory(ErrorCode.ExecutionFailed).SetMessage(StringUtil.IsBlank(message) ? "An unknown exception occurred." : message).AddDetailIfNotEmpty("exception.code", code).GetReport());
}
}
return new CommandResultBuilder(connection, null).SetAffectedRows(affected).Build();
}

  /// <summary>
  /// A blank catalog or schema on the target falls back to the parent connection's value, and an
  /// empty string there becomes null. Type TABLE queries tables; any other type queries views.
  /// </summary>
  protected internal TableInfo[] GetTableMetadata(IVisitContext context, string type) {
TableInfo[] tables;
if (targetTable == null) {
tables = null;
} else {
string catalog;
if (!StringUtil.IsBlank(targetTable.GetCatalog())) {
catalog = targetTable.GetCatalog();
} else {
catalog = parentConnection.GetCatalog();
if (catalog != null && catalog.Length == 0) {
catalog = null;
}
}
string schema;
if (!StringUtil.IsBlank(targetTable.GetSchema())) {
schema = targetTable.GetSchema();
} else {
schema = parentConnection.GetSchema();
if (schema != null && schema.Length == 0) {
schema = null;
}
}
if (StringUtil.ContainsItem(type, "TABLE")) {
tables = context.GetTables(catalog, schema, targetTable.GetName());
} else {
tables = context.GetViews(catalog, schema, targetTable.GetName());
}
}

return tables;
}

  private CacheReader ExecuteWithBatchManager() {
BatchCommand command = connection.CreateCommand(statement.GetNode());
ModifyStatement insert;
if (statement.GetKind() != StatementKind.Insert) {
insert = statement.AsCreateTable();
} else {
insert = statement.AsDelete();
}
BufferList<Clause> columns = insert.GetColumns();
ColumnDefinition[] definitions = null;
try {
definitions = GetColumns(GetVisitContext());
} catch (Exception) {
if (!this.fallbackEnabled) {
throw;
}
definitions = this.CreateColumnsFromClauses(insert.GetColumns());
}
// matched is indexed by value position, and MatchColumns adds definitions in column-list order.
ColumnDefinition[] matched = MatchColumns(columns, definitions);
BufferList<Expression[]> rows = insert.GetValueRows();
HtmlWriter sql = new HtmlWriter();
DriverProvider provider = DriverProvider.GetInstance();
sql.Append(ConnectionFactory3.GetKeyword(statement.GetKind())).Append(" INTO ").Append(this.targetTable.GetQualifiedName()).Append(" (").Append(provider.FormatColumnList(columns))
.Append(") VALUES (");
for (int i = 0; i < columns.GetCount(); i++) {
if (i != 0) {
sql.Append(", ");
}
sql.Append(string.Concat("@p", i));
}
sql.Append(")");
SqlStatement query = SqlStatement.Parse(sql.ToString());
int affected = 0;
int rowCount = rows.GetCount();
for (int row = 0; row < rowCount; row++) {
CommandParameterList values = new CommandParameterList(rowCount);
Expression[] rowValues = rows.Get(row);
for (int i = 0; i < rowValues.Length; i++) {
object value = rowValues[i].Evaluate().GetValue();
values.Add(new CommandParameter(string.Concat("@p", i), matched[i].Precision(), value));
}
command.AddBatch(null, query, values);
rows.Set(row, null);
if (preBuildBatch) {
values.Clear();
}
}
rows.Clear();
try {
int[] counts = command.ExecuteBatch();
if (counts != null) {
for (int i = 0; i < counts.Length; i++) {
Exception error = command.GetError(i);
if (error != null) {
throw error;
}
affected += counts[i];
}
}
} finally {
command.Close();
}

return new CommandResultBuilder(connection, null).SetAffectedRows(affected).Build();
}

  /// <summary>
  /// Creates a state table named after the target with the matched columns and has the dispatcher
  /// create a temp table for it. It binds all value rows into that table, then inserts from it
  /// through ExecuteBatch. The state table is dropped and committed even on failure.
  /// </summary>
  private CacheReader ExecuteBulk() {
ModifyStatement insert;
if (statement.GetKind() != StatementKind.Insert) {
insert = statement.AsCreateTable();
} else {
insert = statement.AsDelete();
}
ObjectName table = targetTable;
BufferList<Clause> columns = insert.GetColumns();
ConnectionState state = connection.GetSchemaReader();
ColumnDefinition[] definitions;
try {
definitions = GetColumns(GetVisitContext());
} catch (Exception) {
if (!this.fallbackEnabled) {
throw;
}
definitions = this.CreateColumnsFromClauses(columns);
}
CacheReader result;
try {
state.Create(table, MatchColumns(columns, definitions));
StatementDispatcher dispatcher = connection.GetSessionState().GetDispatcher();
TempTable tempTable = dispatcher.CreateTempTable(table, false);
ParameterBinder binder = new ParameterBinder(connection, tempTable);
binder.Initialize(columns, definitions);
binder.BindParameters(columns, insert.GetValueRows(), this.parameters);
result = ExecuteBatch(SqlStatement.Parse(BuildInsertSelectSql(columns, null)), null);
} finally {
state.Drop(table);
state.Commit();
}

return result;
}

  /// <summary>
  /// Executes the same parameterized INSERT once per row and sums the affected rows, closing each
  /// reader. A failure stops at that row, and earlier rows have already executed.
  /// </summary>
  private CacheReader ExecuteMultiple() {
ModifyStatement insert;
if (statement.GetKind() != StatementKind.Insert) {
insert = statement.AsCreateTable();
} else {
insert = statement.AsDelete();
}
BufferList<Clause> columns = insert.GetColumns();
ColumnDefinition[] definitions = null;
try {
definitions = MatchColumns(columns, GetColumns(GetVisitContext()));
} catch (Exception) {
if (!fallbackEnabled) {
throw;
}
definitions = this.CreateColumnsFromClauses(columns);
}
BufferList<Expression[]> rows = insert.GetValueRows();
HtmlWriter sql = new HtmlWriter();
DriverProvider provider = DriverProvider.GetInstance();
sql.Append(ConnectionFactory3.GetKeyword(statement.GetKind())).Append(" INTO ").Append(targetTable.GetQualifiedName()).Append(" (").Append(provider.FormatColumnList(columns))
.Append(") VALUES (");
for (int i = 0; i < columns.GetCount(); i++) {
if (i != 0) {
sql.Append(", ");
}
sql.Append(string.Concat("@p", i));
}
sql.Append(")");
int affected = 0;
for (int row = 0; row < rows.GetCount(); row++) {
Expression[] rowValues = rows.Get(row);
CommandParameterList values = new CommandParameterList();
for (int i = 0; i < rowValues.Length; i++) {
object value = rowValues[i].Evaluate().GetValue();
values.Add(new CommandParameter(string.Concat("@p", i), definitions[i].Precision(), value));
}
CacheReader reader = null;
try {
reader = ExecuteQuery(SqlStatement.Parse(sql.ToString()), values);
affected += reader.GetAffectedRows();
} finally {
if (reader != null) {
reader.Close();
}
}
}
return new CommandResultBuilder(connection, null).SetAffectedRows(affected).Build();
}

  /// <summary>
  /// For each listed column, adds every definition whose alias name matches, or nothing when none
  /// match. With IgnoreColumnMetadata set, it builds a definition from the column's own name and
  /// alias instead.
  /// </summary>
  private ColumnDefinition[] MatchColumns(BufferList<Clause> columns, ColumnDefinition[] definitions) {
bool skipMetadata = connection.GetBoolSettingOr(ContextKey.IgnoreColumnMetadata, false);
ColumnCollection matched = new ColumnCollection();
foreach (Clause column in columns) {
if (!skipMetadata) {
foreach (ColumnDefinition definition in definitions) {
if (StringUtil.ContainsItem(column.GetName(), definition.AliasName())) {
matched.Add(definition);
}
}
} else {
matched.Add(new ColumnDefinition(column.GetName(), column.GetAlias()));
}
}

return matched.GetAllColumns();
}

  /// <summary>
  /// Takes each definition's type from evaluating the column's expression and gets its type name
  /// from the connection's mapping.
  /// </summary>
  private ColumnDefinition[] CreateColumnsFromClauses(BufferList<Clause> columns) {
ColumnCollection definitions = new ColumnCollection();
ITypeMapping mapping = connection.GetEventSink();
for (int i = 0; i < columns.GetCount(); i++) {
Clause column = columns.Get(i);
AggregateCall value = column.GetExpression().Evaluate();
string fullName = column.GetFullName();
string name = column.GetName();
definitions.Add(new ColumnDefinition(fullName, fullName, name, name, value.GetDataType(), mapping.GetTypeName(value.GetDataType())));
}
return definitions.GetAllColumns();
}

  /// <summary>
  /// Removes the target table's entry, keyed by normalized name, from the session query cache.
  /// Failures are logged at level 4 and not rethrown.
  /// </summary>
  private void InvalidateCache() {
try {
QueryCache cache = connection.GetSessionState().GetCache(false);
if (cache != null) {
cache.Invalidate(StringUtil.NormalizeKey(this.targetTable.GetName()));
}
} catch (Exception ex) {
connection.WriteLog(4, LogEntry.MetaCache, MessageTemplates.Format("Cache failed: {0}", new object[] { StringUtil.GetExceptionMessage(ex) }), new object[0]);
}
}

  /// <summary>
  /// Applies only to INSERT ... SELECT whose select has valid syntax. The select is replaced when
  /// the rewriter's result no longer reports valid syntax, and that is also the returned flag.
  /// </summary>
  private bool RewriteSubquery() {
bool rewritten = false;
SqlStatement2 node = statement.GetNode();
if (node is InsertStatement2 && ((InsertStatement2)node).GetSelect() != null) {
if (((InsertStatement2)node).GetSelect().HasValidSyntax()) {
SqlStatement select = new SqlStatement(((InsertStatement2)node).GetSelect());
SqlStatement result = SubqueryRewriter.Rewrite(select, this);
rewritten = !result.AsQueryBlock().HasValidSyntax();
if (rewritten) {
((InsertStatement2)statement.GetNode()).SetSelect(result.AsQueryBlock());
}
}
}

return rewritten;
}

  /// <summary>
  /// Checks are enabled by name. ReadOnly rejects hidden columns, and Nullable, for VALUES inserts
  /// only, rejects a null value where IsUnique is false. NotExists rejects a column with no
  /// matching definition.
  /// </summary>
  private static void ValidateColumns(InsertStatement2 insert, ColumnDefinition[] definitions, string[] checks) {
if (insert == null || definitions == null) {
return;
}
bool checkReadOnly = StringUtil.IndexOf(checks, "ReadOnly") > -1;
bool checkNullable = insert.GetSelect() == null && StringUtil.IndexOf(checks, "Nullable") > -1;
bool checkExists = StringUtil.IndexOf(checks, "NotExists") > -1;
foreach (Clause column in insert.GetColumns()) {
bool found = false;
foreach (ColumnDefinition definition in definitions) {
if (StringUtil.ContainsItem(column.GetName(), definition.AliasName())) {
found = true;
if (checkReadOnly && definition.IsHidden()) {
throw ErrorFactory3.Create(ErrorCode.NotSupported, "Column [{0}] could not be inserted. This column is read-only.", new object[] { column.GetName() });
}
if (checkNullable && !definition.IsUnique() && ReferenceEquals(column.GetExpression().Evaluate(), AggregateCall.GetNull())) {
throw ErrorFactory3.Create(ErrorCode.NotSupported, "Column [{0}] could not be inserted. This column can`t be null.", new object[] { column.GetName() });
}
}
}
if (checkExists && !found) {
throw ErrorFactory3.Create(ErrorCode.NotSupported, "Column [{0}] could not be inserted. This column doesn\'t exist.", new object[] { column.GetName() });
}
}
}

  /// <summary>
  /// Builds an explicit column list from the writable table columns in table order. With one row,
  /// each column carries its value; several rows must all have the same width, and only names are
  /// added. Returns false when the first row is empty.
  /// </summary>
  private bool ExpandDefaultColumns(InsertStatement2 insert) {
BufferList<Clause> columns = new BufferList<Clause>();
bool useValues = true;
BufferList<Expression[]> rows = insert.GetValueRows();
if (rows.GetCount() > 1) {
int width = rows.Get(0).Length;
for (int i = 0; i < rows.GetCount(); i++) {
if (rows.Get(i).Length != width) {
throw ErrorFactory3.Create(ErrorCode.NotSupported, "The number of columns for each row in a table value constructor must be the same.", new object[0]);
}
}
useValues = false;
}
if (rows.Get(0).Length <= 0) {
return false;
}
ColumnDefinition[] definitions = this.GetColumns(GetVisitContext());
Expression[] values = rows.Get(0);
int valueIndex = 0;
int definitionIndex = 0;
// Non-writable columns are skipped without using a value. For columns id (an expression), a, b
// with the values (1), a gets 1 and the loop stops at b, so definitionIndex 2 of 3 throws. With
// several rows valueIndex never advances, so every writable column is listed.
for (; definitionIndex < definitions.Length; definitionIndex++) {
if (valueIndex >= values.Length && IsWritable(definitions[definitionIndex])) {
break;
}
ColumnDefinition definition = definitions[definitionIndex];
if (IsWritable(definition)) {
string name = definition.AliasName();
if (useValues) {
columns.Add(new ColumnExpression(name, values[valueIndex++]));
} else {
columns.Add(new ColumnExpression(name));
}
}
}
if (values.Length != columns.GetCount() || definitionIndex != definitions.Length) {
throw ErrorFactory3.Create(ErrorCode.NotSupported, "Column name or number of supplied values does not match table definition.", new object[0]);
}
insert.SetColumns(columns);
return true;
}

  private static bool IsWritable(ColumnDefinition definition) {
return !definition.IsExpression() && !definition.IsHidden();
}
  }
}
