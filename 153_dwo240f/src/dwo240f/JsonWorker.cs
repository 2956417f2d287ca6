/*
 * Builds the metadata rows for a file-backed data source: one operation lists tables, another
 * lists their columns, and a helper manages one local output file. VNV picks a column source from
 * the TypeDetectionScheme input. It either generates ColN names, reads column names from one
 * sampled row, or feeds sampled values to an EJ detector that later reports names and types. VNW
 * either pushes a single AggregatedFiles view, a single streamed table, or one table per listed
 * file, skipping archives. VNO keeps a mutable path that S resolves, n renames and y deletes.
 */
namespace dwo240f {
internal class VNJ : W {
/// <summary>
/// Keyed by the English message text; the constructor registers three keys, each with an empty
/// string value.
/// </summary>
private DPL<string, string> translations = null;
protected internal VNJ() {
translations = new DPL<string, string>();
translations.e("Column '{0}' is required.", "");
translations.e("Operator '{0}' not supported.", "");
translations.e("The IncludeFile property supports glob patterns. For example, if you want to specify the .csv file, you need to set the property as '*.csv' to avoid errors in future versions.", "");
}
/// <summary>
/// Passes the shared dvy instance, with the code, message and format args, to EE.M and returns what
/// it builds.
/// </summary>
public static MelmeTro.RSBException b(string code, string message, params object[] args) {
MelmeTro.RSBException exception = EE.M(dvy, code, message, args);
return exception;
}
/// <summary>
/// Starts from the untranslated text and replaces it only when culture equals EE.s and LA.Gh
/// rejects the looked-up value.
/// </summary>
public string s(string culture, string text) {
string result = text;
if (culture.Equals(EE.s)) {
string translated = translations.S(text);
if (!LA.Gh(translated)) {
result = translated;
}
}
return result;
}
/// <summary>
/// Static initializer creates the single instance that b hands to EE.M.
/// </summary>
public static VNJ dvy = new VNJ();
}
internal class VNV : MelmeTro.RSBOperation {
/// <summary>
/// Created only on the RowScan path; PushColumns and SampleRows call it only when type detection is
/// active.
/// </summary>
private EJ typeDetector = null;
private VNE settings = null;
private string detectionScheme;
private gEA<string> columnNames = new gEA<string>();
/// <summary>
/// Set on the None path so SampleRows records names and reads a single row instead of feeding the
/// detector.
/// </summary>
private bool skipTypeDetection = false;
public void Exec(MelmeTro.RSBContext context) {
// Settings must be built first, because ReadColumns, AddResourceColumns and PushColumns all read
// it.
settings = VNE.i(context, context.GetInputItem(), ((fk)context.GetObject("connection")).BL());
EV options = new EV();
options.y(context.GetInput("ignoreTypes"));
string dateFormats = context.GetInput("PreferredDateFormats");
if (!LA.Gh(dateFormats)) {
// Both format inputs are split on semicolons into lists for the detector options.
options.Q = LA.oj(dateFormats, true, ";");
}
string timeFormats = context.GetInput("PreferredTimeFormats");
if (!LA.Gh(timeFormats)) {
options.X = LA.oj(timeFormats, true, ";");
}
string culture = context.GetInput("culture");
if (!LA.Gh(culture)) {
options.u = culture;
}
detectionScheme = context.GetInput("TypeDetectionScheme");
// RowScan is passed to LA.LU as the fallback scheme before the result is compared, here with None.
if (LA.NL(LA.LU(detectionScheme, "RowScan"), "None")) {
skipTypeDetection = true;
ReadColumns(context);
}
else if (LA.NL(LA.LU(detectionScheme, "RowScan"), "ColumnCount")) {
int count = LA.LQ(context.GetInput("ColumnCount"), 10);
for (int index = 0; index < count; index++) {
columnNames.Add("Col" + index);
}
AddResourceColumns();
}
else {
typeDetector = new EJ(options);
ReadColumns(context);
// Replaces the collected list with the detector's own column list after all sampled values are fed
// in.
columnNames = typeDetector.w();
}
PushColumns(context, columnNames, context.GetInput("tablename"));
}
private void AddResourceColumns() {
// Resource columns are appended after the generated names, _ResourceURI before RowNumber.
if (settings.R) {
columnNames.Add("_ResourceURI");
}
if (settings.dwi) {
columnNames.Add("RowNumber");
}
}
private void ReadColumns(MelmeTro.RSBContext context) {
// Fails with the ListColumns error naming the requested table when LA.jR accepts settings.W.
if (LA.jR(settings.W)) {
throw hN.w("ListColumns", "A table could not be found that matches {0}.", new object[] { context.GetInput("tablename") });
}
// Predefined rows in settings.H are pushed directly as output items, and no names are added to
// columnNames on this path.
if (settings.H != null && settings.H.c().Lq() > 0) {
gEA<MelmeTro.RSBItem> rows = settings.H.c();
fk connection = (fk)context.GetObject("connection");
JAf<MelmeTro.RSBItem> enumerator = rows.H();
try {
while (enumerator.MoveNext()) {
MelmeTro.RSBItem source = enumerator.Current;
MelmeTro.RSBItem output = context.GetOutputItem();
// Clears the reused output item so attributes from the previous row don't carry over.
output.ClearAttrs("*");
foreach (string attribute in source.ListAttrs()) {
output.SetAttr(attribute, source.GetAttr(attribute));
}
output.SetAttr("TableName", context.GetInput("TableName"));
output.SetAttr("BaseSchemaName", connection.WJ());
output.SetAttr("BaseCatalogName", connection.WD());
context.PushItem();
}
} finally {
if (enumerator != null) {
((System.IDisposable)enumerator).Dispose();
}
}
}
else {
SampleRows(context, new VNL());
}
}
private void SampleRows(MelmeTro.RSBContext context, VNL operation) {
MelmeTro.RSBItem input = context.CreateItem();
LA.bP(context.GetInputItem(), input, false);
input.SetAttr("pushempty", "true");
// The sample size comes from settings.s only while detecting types; name-only reading needs just
// one row.
if (settings.s > 0 && !skipTypeDetection) {
input.SetAttr("limit", string.Concat((object)settings.s));
}
else if (skipTypeDetection) {
input.SetAttr("limit", "1");
}
MelmeTro.RSBItem[] items = context.GetFeed(operation, input);
foreach (MelmeTro.RSBItem item in items) {
// Visits value positions in order and finds the key mapped to each, so names come out in column
// order. Example: key index {b:1, a:0} yields a, then b.
for (int position = 0; position < item.GetValues().Count; position++) {
foreach (object key in item.GetKeyIndex().Keys) {
string name = (string)key;
int index = (int)item.GetKeyIndex()[name];
if (index == position) {
if (skipTypeDetection) {
columnNames.Add(name);
}
else {
typeDetector.i(name, (string)item.GetValues()[index]);
}
}
}
}
}
}
private void PushColumns(MelmeTro.RSBContext context, gEA<string> names, string tableName) {
// Only the RowScan scheme consults the detector; the other paths leave typeDetector null and type
// every column as string.
bool detectTypes = LA.NL(LA.LU(detectionScheme, "RowScan"), "RowScan");
bool includeResourceColumns = LA.LS(context.GetInput("IncludeResourceColumns"), false);
fk connection = (fk)context.GetObject("connection");
string schemaName = LA.LU(context.GetInput("SchemaName"), connection.WJ());
JAf<string> enumerator = names.H();
try {
while (enumerator.MoveNext()) {
string name = enumerator.Current;
if (LA.Gh(name)) {
continue;
}
context.GetOutputItem().ClearAttrs("*");
// settings.l selects the LA.Gn form for ColumnName, while other:internalname keeps the raw name.
string columnName = settings.l ? LA.Gn(name) : name;
context.SetOutput("ColumnName", columnName);
context.SetOutput("TableName", tableName);
context.SetOutput("BaseSchemaName", schemaName);
context.SetOutput("BaseCatalogName", connection.WD());
// RowNumber is the only column flagged as a key.
context.SetOutput("IsKey", LA.NL(name, "RowNumber") ? "true" : "false");
string dataType = detectTypes ? typeDetector.S(name) : "string";
// Detector results unknown and currency are reported as string and decimal.
if (LA.NL(dataType, "unknown")) {
dataType = "string";
}
if (LA.NL(dataType, "currency")) {
dataType = "decimal";
}
context.SetOutput("DataTypeName", dataType);
context.SetOutput("Description", "This is a generated column, no description is available.");
context.SetOutput("other:uri", context.GetInput("other:uri"));
context.SetOutput("other:internalname", name);
// With IncludeResourceColumns, _ResourceURI is marked as schema, optional and read-only, and its
// generic description is overwritten.
if (includeResourceColumns && LA.NL("_ResourceURI", name)) {
context.SetOutput("@isschema", "true");
context.SetOutput("Required", "false");
context.SetOutput("IsReadOnly", "true");
context.SetOutput("Description", "The URI of the CSV Resource.");
}
context.PushItem();
}
} finally {
if (enumerator != null) {
((System.IDisposable)enumerator).Dispose();
}
}
}
public string Info() {
return null;
}
}
internal class VNW : MelmeTro.RSBOperation {
/// <summary>
/// Accumulates names across the PushTable calls of one Exec when hidden aliases are off, passed to
/// LA.j with each new name.
/// </summary>
private readonly gEA<string> tableNames = new gEA<string>();
private bool addHiddenAliases;
public void Exec(MelmeTro.RSBContext context) {
fk connection = (fk)context.GetObject("connection");
VNE settings = VNE.i(context, context.GetInputItem(), connection.BL());
// Aggregated mode pushes one AggregatedFiles view pointing at settings.W and ends without listing
// files.
if (settings.a) {
if (!IO.QH(context)) {
return;
}
MelmeTro.RSBItem output = context.GetOutputItem();
output.SetAttr("BaseCatalogName", connection.WD());
output.SetAttr("BaseSchemaName", connection.WJ());
output.SetAttr("BaseTableName", "AggregatedFiles");
output.SetAttr("TableName", "AggregatedFiles");
output.SetAttr("TableType", "VIEW");
output.SetAttr("other:uri", settings.W);
context.PushItem();
return;
}
if (!IO.Qr(context)) {
return;
}
MelmeTro.RSBItem input = context.CreateItem();
LA.bP(context.GetInputItem(), input, false);
IO.a(input, connection);
VVI.x(context, input, connection);
string uri = input.GetAttr("URI");
string baseUri = VVI.t(uri);
VVg sourceType = VVq.K(uri, connection);
string tableName = context.GetInput("TableName");
// Hidden aliases are added only when settings.y is off, which is also when RemoveExtension keeps
// extensions.
addHiddenAliases = !settings.y;
try {
// Http, Https and InputStream sources are not listed; they produce one table named streamedtable.
if (sourceType == VVg.Http || sourceType == VVg.Https || sourceType == VVg.InputStream) {
PushTable(context, uri, "streamedtable", settings);
}
else {
VVO options = new VVO(context, input);
VgD client = VVW.w().n(options);
// IncludeFiles is applied to the options after the client is obtained but before the listing call.
options.H("IncludeFiles", settings.Y);
string folder = options.t();
gEA<VVD> files = client.Tk(new VVD(options.H(), folder));
client.Ag();
if (files.Lq() == 0) {
// An empty listing yields a table only when VVI.n reports a single file. Its name comes from the
// TableName input, then the connection's TableName, then LA.i(uri).
if (VVI.n(uri, context, input) == VVD.tP.File) {
tableName = LA.LU(tableName, connection.Wu("TableName"));
string name = !LA.Gh(tableName) ? tableName : LA.i(uri);
PushTable(context, string.Concat(baseUri, folder), name, settings);
}
}
else {
JAf<VVD> enumerator = files.H();
try {
while (enumerator.MoveNext()) {
VVD file = enumerator.Current;
bool isArchive = IsArchive(file.IM());
// Entries for which IP() is false, and .tar.gz, .tar or .zip names, are skipped.
if (!file.IP() || isArchive) {
continue;
}
string path = file.Iu();
// Drops the folder prefix from the path. When VVI.j accepts the result, one more character is
// dropped unless the entry is a root type and the folder is empty or ends with a slash.
string name = JqD.H(path, folder.Length);
if (VVI.j(name)) {
bool isRootType = VVq.a(file.IT());
if (!isRootType || (folder.Length > 0 && !folder.EndsWith("/"))) {
name = JqD.H(name, 1);
}
}
PushTable(context, string.Concat(baseUri, path), name, file.Ik(), settings);
}
} finally {
if (enumerator != null) {
((System.IDisposable)enumerator).Dispose();
}
}
}
}
} catch (System.IO.IOException) {
}
}
public string Info() {
return null;
}
private void PushTable(MelmeTro.RSBContext context, string uri, string name, VNE settings) {
PushTable(context, uri, name, null, settings);
}
private void PushTable(MelmeTro.RSBContext context, string uri, string name, JAC attributes, VNE settings) {
// The name is passed through LA.ot twice, for the platform separator and for "/", with
// settings.dwn as the third argument; extensions are then removed only if settings.y is set.
string normalized = LA.ot(LA.ot(name, JAE.Q(), settings.dwn), "/", settings.dwn);
string tableName = RemoveExtension(normalized, settings.y);
if (addHiddenAliases) {
// In alias mode each table yields two items: a hidden alias first, then the visible table.
PushTableItem(context, uri, GetAliasName(tableName), attributes, true);
}
else {
tableName = LA.j((System.Collections.Generic.IList<string>)tableNames, tableName, true);
}
PushTableItem(context, uri, tableName, attributes, false);
}
private void PushTableItem(MelmeTro.RSBContext context, string uri, string name, JAC attributes, bool hidden) {
context.SetOutput("BaseTableName", name);
context.SetOutput("TableName", name);
fk connection = (fk)context.GetObject("connection");
context.SetOutput("BaseSchemaName", connection.WJ());
context.SetOutput("BaseCatalogName", connection.WD());
context.SetOutput("TableType", "TABLE");
context.SetOutput("IsHidden", LA.Gi(hidden));
if (attributes != null) {
JAN enumerator = LA.hv(attributes);
while (enumerator.Tq()) {
string key = (string)enumerator.TA();
// An extra attribute is written only where LA.Gh accepts the output item's current value for that
// key.
if (LA.Gh(context.GetOutputItem().GetAttr(key))) {
string value = (string)attributes.S(key);
context.SetOutput(key, value);
}
}
}
context.SetOutput("other:uri", uri);
context.PushItem();
}
private string RemoveExtension(string name, bool strip) {
string result = name;
if (strip) {
// Any failure while stripping leaves the name unchanged.
try {
result = LA.o(result);
} catch (System.Exception) {
}
}
return result;
}
private bool IsArchive(string name) {
// The suffix test is case-sensitive, so a name ending in .ZIP is not treated as an archive.
return name.EndsWith(".tar.gz") || name.EndsWith(".tar") || name.EndsWith(".zip");
}
private string GetAliasName(string name) {
// When LA.a gives an empty string, .csv is appended; otherwise the LA.a part is cut off the end,
// so a name and its alias differ in the extension.
if (LA.a(name).Length == 0) {
return name + ".csv";
}
return StripExtension(name);
}
private string StripExtension(string name) {
// Keeps the first name.Length minus LA.a(name).Length characters.
return JqD.Q(name, 0, name.Length - LA.a(name).Length);
}
}
internal class VNO {
private string path;
private readonly string mode;
private readonly fk connection;
public VNO(string path, string mode, fk connection) {
this.path = path;
this.mode = mode;
this.connection = connection;
}
/// <summary>
/// Returns false and leaves path untouched unless it ends with the platform separator or LA.a gives
/// an empty string. Otherwise it resolves the path against baseDirectory and either appends a
/// separator or creates an empty file. Errors from file creation and from LA.v are swallowed.
/// </summary>
public bool S(string baseDirectory) {
bool isFolder = path.EndsWith(JAE.Q()) || !(LA.a(path).Length > 0);
if (!isFolder) {
return false;
}
path = LA.K(path, baseDirectory, false);
if (LA.jR(path)) {
if (!path.EndsWith("/") && !path.EndsWith("\\")) {
path += JAE.Q();
}
}
else {
try {
if (!System.IO.File.Exists(path)) {
System.IO.FileStream stream = System.IO.File.Create(path);
stream.Close();
}
} catch (System.Exception) {
}
}
try {
LA.v(path);
} catch (MelmeTro.RSBException) {
}
return true;
}
public void y() {
connection.G(hD.W, "DeleteLocalFile");
// In FilePerBatch mode, .csv files in the batch folder under the parent directory are deleted. The
// folder is removed only if every entry was a .csv file and LA.Lw returns nothing.
if (LA.NL(mode, "FilePerBatch")) {
try {
string name = LA.o(path);
string parent = LA.jY(path);
string batchFolder = LA.LL(parent, name);
if (LA.jR(batchFolder)) {
bool removeFolder = true;
foreach (string file in LA.LB(batchFolder, "*")) {
if (file.EndsWith(".csv")) {
LA.jx(LA.LL(batchFolder, file));
}
else {
removeFolder = false;
}
}
if (removeFolder && LA.Lw(batchFolder, "*").Length > 0) {
removeFolder = false;
}
if (removeFolder && LA.Q(batchFolder)) {
LA.jl(batchFolder);
}
}
} catch (System.Exception) {
}
}
// Deletes the path itself when LA.Q accepts it and LA.jR does not.
if (LA.Q(path) && !LA.jR(path)) {
LA.jx(path);
}
}
public void n(string newName) {
connection.G(hD.W, "RenameLocalFile");
// A new name for which LA.a gives a value that LA.Gh accepts gets .csv appended.
if (LA.Gh(LA.a(newName))) {
newName += ".csv";
}
JAE source = new JAE(path);
string folder = LA.F(path);
JAE target = new JAE(LA.LL(folder, newName));
// The target stays in the current folder; on failure a 500 error is thrown and path keeps its old
// value.
if (!source.U(target)) {
throw new MelmeTro.RSBException("500", LA.EV("File couldn't be renamed to {0}.", new string[] { newName }));
}
path = target.v();
}
}
}
